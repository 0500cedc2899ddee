namespace ElvaRo.WinForms.Charting.CustomControls
{
    /// <summary>
    /// Invalidated series type.
    /// </summary>
    public enum InvalidateSeries
    {
        /// <summary>
        /// Implicit numbering from 0; AllSeries is last, so adding a series kind before it shifts
        /// its value.
        /// </summary>
        PointlineSeries,
        AreaSeries,
        HighlowSeries,
        FreeformPointlineSeries,
        ChartEventMarker,
        LineCollections,
        SampleDataBlockSeries,
        SampleDataSeries,
        DigitallineSeries,
        StockSeries,
        BarSeries,
        IntensityGridSeries,
        IntensityMeshSeries,
        PolygonSeries,
        LiteFreeFormLineSeries,
        LiteLineSeries,
        AllSeries
    }
}
