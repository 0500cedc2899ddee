namespace ElvaRo.SvgNet.SvgElements
{
	/// <summary>
	/// Base of the SVG elements that take the "style" and "transform" attributes.
	/// </summary>
	internal abstract class SvgStyledTransformedElement : SvgElement
	{
		public string Style
		{
			get => (string) _atts["style"];
			set => _atts["style"] = value;
		}

		public string Transform
		{
			get => (string) _atts["transform"];
			set => _atts["transform"] = value;
		}
	}
}
