/*
 * Mirrors the text element for an SVG tspan. It uses the same attribute keys and the same casts on
 * read, and its string constructors add the same single TextNode child.
 */
using ElvaRo.SvgNet.SvgTypes;

namespace ElvaRo.SvgNet.SvgElements
{
	internal class SvgTspanElement : SvgStyledTransformedElement, IElementWithText
	{
		#region Constructors

		public SvgTspanElement()
		{
		}

		public SvgTspanElement(string s)
		{
			var tn = new TextNode(s);
			AddChild(tn);
		}

		public SvgTspanElement(string s, float x, float y)
		{
			var tn = new TextNode(s);
			AddChild(tn);
			// The coordinates are stored through the X and Y properties in the x and y attributes.
			X = x;
			Y = y;
		}

		#endregion

		#region Properties

		public override string Name => "tspan";

		public SvgLength DX
		{
			get => (SvgLength) _atts["dx"];
			set => _atts["dx"] = value;
		}

		public SvgLength DY
		{
			get => (SvgLength) _atts["dy"];
			set => _atts["dy"] = value;
		}

		public SvgLength X
		{
			get => (SvgLength) _atts["x"];
			set => _atts["x"] = value;
		}

		public SvgLength Y
		{
			get => (SvgLength) _atts["y"];
			set => _atts["y"] = value;
		}

		public SvgNumList Rotate
		{
			get => (SvgNumList) _atts["rotate"];
			set => _atts["rotate"] = value;
		}

		public SvgLength TextLength
		{
			get => (SvgLength) _atts["textLength"];
			set => _atts["textLength"] = value;
		}

		public string LengthAdjust
		{
			get => (string) _atts["lengthAdjust"];
			set => _atts["lengthAdjust"] = value;
		}

		/// <summary>
		/// Relies on a TextNode at child index 0, present only after a string constructor or a
		/// later AddChild.
		/// </summary>
		public string Text
		{
			get => ((TextNode) _children[0]).Text;
			set => ((TextNode) _children[0]).Text = value;
		}

		#endregion
	}
}
