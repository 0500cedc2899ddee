/*
 * Models an SVG tspan element. X, Y, DX, DY, Rotate, TextLength and LengthAdjust map to entries of
 * the inherited _atts table keyed by SVG attribute names. Name returns "tspan", and the text sits
 * in a child TextNode.
 */
using System.Drawing.Drawing2D;
using ElvaRo.SvgNet.SvgTypes;

namespace ElvaRo.SvgNet.SvgElements
{
	internal class SvgTspanElement : SvgStyledTransformedElement, IElementWithText
	{
		public SvgTspanElement()
		{
		}
		
		public SvgTspanElement(string s) {
			TextNode tnode = new TextNode(s);
			AddChild(tnode);
		}
		
		/// <summary>
		/// The text node goes in first, making it child 0 for Text, and x and y are then set as
		/// attributes.
		/// </summary>
		public SvgTspanElement(string s, float x, float y) {
			TextNode tnode = new TextNode(s);
			AddChild(tnode);
			X = x;
			Y = y;
		}

		public override string Name {
			get {return "tspan";}
		}

		public SvgLength DX
		{
			get {return (SvgLength) _atts["dx"];}
			set {_atts["dx"] = value;}
		}

		public SvgLength DY
		{
			get {return (SvgLength) _atts["dy"];}
			set {_atts["dy"] = value;}
		}

		public SvgLength X
		{
			get {return (SvgLength) _atts["x"];}
			set {_atts["x"] = value;}
		}

		public SvgLength Y
		{
			get {return (SvgLength) _atts["y"];}
			set {_atts["y"] = value;}
		}


		public SvgNumList Rotate {
			get {return (SvgNumList)_atts["rotate"];}
			set {_atts["rotate"] = value;}
		}

		public SvgLength TextLength {
			set {_atts["textLength"] = value;}
			get {return (SvgLength)_atts["textLength"];}
		}

		public string LengthAdjust {
			set {_atts["lengthAdjust"] = value;}
			get {return (string)_atts["lengthAdjust"];}
		}

		/// <summary>
		/// Casts child 0 to TextNode; after the parameterless constructor no such child exists
		/// until one is added.
		/// </summary>
		public string Text {
			get {
				return ((TextNode)_children[0]).Text;
			}
			set {
				((TextNode)_children[0]).Text = value;
			}
		}
	}
}
