namespace ElvaRo.WinForms.Charting.Titles
{
    internal enum ResourcesRD
    {
        OverlayElementTitle,
        PolarSectorTitle,
        PolygonSeriesTitle
    }
}
