/*
 * Holds integer counters for drawn line segments, mesh segments, points, meshes, point and data
 * sets, bar and spline series, plus a draw count.
 */
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
internal struct DrawStatistics {
    public int LineSegmentCount;
    public int MeshLineSegmentCount;
    public int PointCount;
    public int SurfaceMeshCount;
    public int PointSetCount;
    public int DataSetCount;
    public int BarSeriesCount;
    public int SplineSeriesCount;
    public int DrawCount;
    /// <summary>
    /// Sets all nine counters back to zero.
    /// </summary>
    public void Reset() {
        LineSegmentCount = 0;
        MeshLineSegmentCount = 0;
        PointCount = 0;
        SurfaceMeshCount = 0;
        PointSetCount = 0;
        DataSetCount = 0;
        BarSeriesCount = 0;
        DrawCount = 0;
        SplineSeriesCount = 0;
    }
}
