/*
 * Stores cell counts and positions, chart width and height, and an untyped CellSizes object.
 */
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct ResolutionInfo {
    public long BestCell;
    public long FirstCell;
    public long ChartWidth;
    public long ChartHeight;
    public long TotalCells;
    public long LastCell;
    public object CellSizes;
    /// <summary>
    /// Every field of the unassigned local must be set before it can be returned; the result is all
    /// zeros with a null CellSizes.
    /// </summary>
    public static ResolutionInfo CreateEmpty() {
        ResolutionInfo Result;
        Result.BestCell = 0;
        Result.FirstCell = 0;
        Result.LastCell = 0;
        Result.ChartWidth = 0;
        Result.ChartHeight = 0;
        Result.TotalCells = 0;
        Result.CellSizes = null;
        return Result;
    }
}
