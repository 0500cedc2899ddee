using ElvaRo.WinForms.Charting.SeriesXY;

internal struct SeriesInfo
{
    internal PointLineSeries Series;
    internal bool IsVisible;
    internal int Index;
    internal double MinValue;
    internal double MaxValue;
    internal int PointCount;
}
