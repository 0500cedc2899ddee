using System.Globalization;

namespace ElvaRo.SvgNet.SvgTypes
{
	/// <summary>
	/// An SVG length attribute value: a number in user units.
	/// </summary>
	internal class SvgLength
	{
		public SvgLength(float value)
		{
			Value = value;
		}

		public float Value { get; set; }

		public static implicit operator SvgLength(float value)
		{
			return new SvgLength(value);
		}

		public override string ToString()
		{
			return Value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
