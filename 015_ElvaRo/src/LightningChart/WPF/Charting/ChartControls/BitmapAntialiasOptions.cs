/*
 * Holds three integer settings for bitmap anti-aliasing: blur strength, output resolution divider
 * and blur radius. Each starts at 1, and the class has no logic beyond a ToString that returns an
 * empty string.
 */
using System.Linq;
using System.ComponentModel;

namespace LightningChart.WPF.Charting.ChartControls
{
	[Description(@"Bitmap anti-aliasing options.")]
	internal class BitmapAntialiasOptions
	{
		[Description(@"Use 1 to get high blur effect")]
		public int BlurStrength = 1;

		[Description(@"Use resolutionDivider to divide the output bitmap size.")]
		public int ResolutionDivider = 1;

		[Description(@"Use blur radius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
		public int BlurRadius = 1;

		public override string ToString()
		{
			return "";
		}
	}
}
