/*
 * Declares a named collection type for PointLineSeries3D items, adding nothing to its
 * ChildObjectCollection base.
 */
namespace ElvaRo.WPF.BindableCharting.Series3D
{
	public class PointLineSeries3DCollection : ChildObjectCollection<PointLineSeries3D>
	{
		public PointLineSeries3DCollection() { }
	}
}
