/*
 * Groups a position, column, row, two value points and a flip flag.
 */
namespace ElvaRo.WPF.Charting
{
	internal class GridTriangle
	{
		internal GridCoordinate Position;

		internal int Column;

		internal int Row;

		internal GridValuePoint Start;

		internal GridValuePoint End;

		internal bool Flipped;
	}
}
