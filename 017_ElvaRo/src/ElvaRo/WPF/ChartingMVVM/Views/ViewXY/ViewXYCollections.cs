using System.Windows;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region Auto generation
    // THIS PART IS CREATED BY TOOL. If you edit this part, you may need to manually create new compatible constructors or XAML serialization schema code. Best is not to edit outside method definitions.
    // #AUTOGENERATION_START

    /// <summary>
    /// Strongly typed collection for LiteFreeformLineSeries.
    /// </summary>
    public class LiteFreeformLineSeriesCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.LiteFreeformLineSeries>
    {
        /// <summary>
        /// Items are restricted to LiteFreeformLineSeries.
        /// </summary>
        public LiteFreeformLineSeriesCollection() { }
    }

    /// <summary>
    /// Strongly typed collection for FreeformPointLineSeries.
    /// </summary>
    public class FreeformPointLineSeriesCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.FreeformPointLineSeries>
    {
        /// <summary>
        /// Items are restricted to FreeformPointLineSeries.
        /// </summary>
        public FreeformPointLineSeriesCollection() { }
    }

    /// <summary>
    /// Strongly typed collection for HighLowSeries.
    /// </summary>
    public class HighLowSeriesCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeries>
    {
        /// <summary>
        /// Items are restricted to HighLowSeries.
        /// </summary>
        public HighLowSeriesCollection() { }
    }

    /// <summary>
    /// Strongly typed collection for IntensityGridSeries.
    /// </summary>
    public class IntensityGridSeriesCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries>
    {
        /// <summary>
        /// Items are restricted to IntensityGridSeries.
        /// </summary>
        public IntensityGridSeriesCollection() { }
    }

    /// <summary>
    /// Strongly typed collection for IntensityMeshSeries.
    /// </summary>
    public class IntensityMeshSeriesCollection : ChildObjectCollection<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries>
    {
        /// <summary>
        /// Items are restricted to IntensityMeshSeries.
        /// </summary>
        public IntensityMeshSeriesCollection() { }
    }

    /// <summary>
    /// Strongly typed collection for LegendBoxXY.
    /// </summary>
    public class LegendBoxXYCollection : ChildObjectCollection<LegendBoxXY>
    {
        /// <summary>
        /// Items are restricted to LegendBoxXY.
        /// </summary>
        public LegendBoxXYCollection() { }
    }

    // #AUTOGENERATION_END
    #endregion
}
