using System.Globalization;
using System.Linq;

namespace ElvaRo.SvgNet.SvgTypes
{
	/// <summary>
	/// An SVG list of numbers, written separated by spaces.
	/// </summary>
	internal class SvgNumList
	{
		public SvgNumList(params float[] numbers)
		{
			Numbers = numbers ?? new float[0];
		}

		public float[] Numbers { get; set; }

		public override string ToString()
		{
			return string.Join(" ", Numbers.Select(n => n.ToString(CultureInfo.InvariantCulture)));
		}
	}
}
