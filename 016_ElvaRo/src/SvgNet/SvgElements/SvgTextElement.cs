/*
 * Represents an SVG text element. The string constructors add one TextNode child holding the text.
 * Each property reads or writes one attribute in the inherited _atts table under its SVG name.
 * Getters cast the stored value to the property's type, so a value of another type under that key
 * fails the cast.
 */
using ElvaRo.SvgNet.SvgTypes;

namespace ElvaRo.SvgNet.SvgElements
{
	internal class SvgTextElement : SvgStyledTransformedElement, IElementWithText
	{
		#region Constructors

		public SvgTextElement()
		{
		}

		public SvgTextElement(string s)
		{
			var tn = new TextNode(s);
			AddChild(tn);
		}

		public SvgTextElement(string s, float x, float y)
		{
			var tn = new TextNode(s);
			AddChild(tn);
			// X and Y are set through their properties, so the coordinates land in the x and y
			// attributes.
			X = x;
			Y = y;
		}

		#endregion

		#region Properties

		public override string Name => "text";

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
		/// Treats child 0 as a TextNode. Only the string constructors add one, so after the
		/// parameterless constructor a child must be added before Text is used.
		/// </summary>
		public string Text
		{
			get => ((TextNode) _children[0]).Text;
			set => ((TextNode) _children[0]).Text = value;
		}

		#endregion
	}
}
