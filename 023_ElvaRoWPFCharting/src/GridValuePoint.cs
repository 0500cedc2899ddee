/*
 * Holds an X, Y and value triple, either set directly or copied field by field from an
 * IntensityPoint or an lnexf.
 */
namespace ElvaRo.WPF.Charting
{
	internal class GridValuePoint
	{
		internal double X;

		internal double Y;

		internal double Value;

		internal GridValuePoint(double x, double y, double value)
		{
			X = x;
			Y = y;
			Value = value;
		}

		internal GridValuePoint(IntensityPoint point)
		{
			X = point.X;
			Y = point.Y;
			Value = point.Value;
		}

		internal GridValuePoint(lnexf point)
		{
			X = point.wgcao;
			Y = point.wgcap;
			Value = point.Value;
		}
	}
}
