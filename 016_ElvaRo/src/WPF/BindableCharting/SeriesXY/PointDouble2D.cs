/*
 * Holds one X/Y point with an optional tag on the SeriesPoint base; m_X and m_Y read and write the
 * base X and Y.
 */
using System.Linq;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
	public class PointDouble2D : SeriesPoint
	{
		// Propagated from duplicate code baseclass

		internal double m_X {  get { return X; } set { X = value; } }
		internal double m_Y { get { return Y; } set { Y = value; } }

		public PointDouble2D()
			:
			base()
		{
		}

		public PointDouble2D(double x, double y, object tag = null)
		{
			X = x;
			Y = y;
			Tag = tag;
		}
	}
}
