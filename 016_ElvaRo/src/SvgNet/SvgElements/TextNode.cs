namespace ElvaRo.SvgNet.SvgElements
{
	/// <summary>
	/// The text content of an SVG element, written with the XML special characters escaped.
	/// </summary>
	internal class TextNode : SvgElement
	{
		public TextNode(string s)
		{
			Text = s;
		}

		public string Text { get; set; }

		public override string Name => "#text";

		public override string WriteSVGString()
		{
			return Escape(Text);
		}

		internal static string Escape(string s)
		{
			return (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}
	}
}
