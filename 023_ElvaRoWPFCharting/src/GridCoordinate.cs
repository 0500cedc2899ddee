/*
 * Holds a mutable pair of double coordinates, X and Y.
 */
namespace ElvaRo.WPF.Charting
{
	internal class GridCoordinate
	{
		internal double X;

		internal double Y;
	}
}
