/// <summary>
/// Keeps drawing data for each point of a series as parallel arrays, all allocated together with
/// count entries. The three coordinate arrays hold two values per point in a count-by-2 layout. A
/// count of 0 gives empty arrays, and a negative count makes array creation throw
/// OverflowException. ShadingValid starts true and HasHighlights false, while ShadingBrush and
/// ShadeColor keep their default values.
/// </summary>
internal class SeriesPointMap {
    public ElvaRo.RenderingDefinitions.ColorRD[] PointColors;
    public float[] PointSizes;
    public double[,] DataCoordinates;
    public double[,] ScreenCoordinates;
    public double[,] ProjectedCoordinates;
    public int[] PointStates;
    public int[] PointStyles;
    public int[] PointIndices;
    public int[] ConnectedToNext;
    public int[] ConnectedToPrevious;
    public int[] SegmentVisible;
    public int[] StepSegmentVisible;
    public int[] SegmentFlags;
    public bool[] PointVisible;
    public ElvaRo.RenderingDefinitions.RectangleRD[] PointRectangles;
    public object[] PointTags;
    public int[] GroupIndices;
    public int[] LogicalIndices;
    public bool ShadingValid;
    public object ShadingBrush;
    public ElvaRo.RenderingDefinitions.ColorRD ShadeColor;
    public bool HasHighlights;
    public bool[] PointHighlighted;
    public SeriesPointMap(int count) {
        PointColors = new ElvaRo.RenderingDefinitions.ColorRD[count];
        PointSizes = new float[count];
        DataCoordinates = new double[count,2];
        ScreenCoordinates = new double[count,2];
        ProjectedCoordinates = new double[count,2];
        PointStates = new int[count];
        PointStyles = new int[count];
        PointIndices = new int[count];
        ConnectedToNext = new int[count];
        ConnectedToPrevious = new int[count];
        SegmentVisible = new int[count];
        StepSegmentVisible = new int[count];
        SegmentFlags = new int[count];
        PointVisible = new bool[count];
        PointRectangles = new ElvaRo.RenderingDefinitions.RectangleRD[count];
        PointTags = new object[count];
        GroupIndices = new int[count];
        LogicalIndices = new int[count];
        ShadingValid = true;
        HasHighlights = false;
        PointHighlighted = new bool[count];
    }
}
