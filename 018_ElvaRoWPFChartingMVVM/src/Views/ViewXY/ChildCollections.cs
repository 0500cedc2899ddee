/*
 * Declares typed collections that close the generic ChildObjectCollection over specific marker,
 * line, series and legend box types, plus event argument classes that carry their data as public
 * fields. Each collection adds nothing beyond a parameterless constructor, so all of its behavior
 * comes from the base class. The event argument classes have no constructors, so any field without
 * an initializer keeps its default value until a caller assigns it.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using ElvaRo.WPF.ChartingMVVM.EventMarkers;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using System.Collections.Generic;

    /// <summary>
    /// Collection that keeps ChartEventMarker objects added to ChartXY object
    /// </summary>
    public class ChartEventMarkerCollection : ChildObjectCollection<ChartEventMarker>
    {
        /// <summary>
        /// Constructor of the object
        /// </summary>
        public ChartEventMarkerCollection()
        {

        }
    }

    /// <summary>
    /// Collection that keeps ConstantLine objects added to ChartXY object
    /// </summary>
    public class ConstantLineCollection : ChildObjectCollection<ConstantLine>
    {
        /// <summary>
        /// Constructor of the object
        /// </summary>
        public ConstantLineCollection()
        {
            
        }
    }

    /// <summary>
    /// Collection that keeps DigitalLineSeries objects added to ChartXY object
    /// </summary>
    public class DigitalLineSeriesCollection : ChildObjectCollection<DigitalLineSeries>
    {
        /// <summary>
        /// Constructor of the object
        /// </summary>
        public DigitalLineSeriesCollection()
        {

        }
    }

    public class PositionChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Starts as NaN rather than 0, so an unset value can be told apart from a real zero; test
        /// it with double.IsNaN, because NaN == NaN is false.
        /// </summary>
        public double NewValue = double.NaN;
        /// <summary>
        /// Defaults to false, so rendering goes ahead unless a handler sets this.
        /// </summary>
        public bool CancelRendering;
        public LineSeriesCursor Cursor;
    }

    public class BeforePanningXYEventArgs : ChartEventArgs
    {
        public bool Cancel;
        /// <summary>
        /// Both lists are null until assigned, so code reading them must check for null before
        /// iterating.
        /// </summary>
        public List<RangeChangeInfo> XRanges, YRanges;
    }

    public class BeforeZoomingXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Both flags default to false when the object is created.
        /// </summary>
        public bool Cancel, ByWheel;
        public List<RangeChangeInfo> XRanges, YRanges;
    }

    public class ZoomedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Null until assigned, like the range lists in the panning and zooming arguments.
        /// </summary>
        public List<RangeInfo> XRanges, YRanges;
        public bool CancelRendering;
    }

    public class PannedXYEventArgs : ChartEventArgs
    {
        public List<RangeInfo> XRanges, YRanges;
    }

    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        public SeriesBaseXY Series;
    }

    public class YAxisGapChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Defaults to 0 until set.
        /// </summary>
        public double AveragedHeight;
    }



    /// <summary>
    /// Like the collections above, this only fixes the element type; its empty constructor adds no
    /// setup.
    /// </summary>
    public class FreeformPointLineSeriesCollection : ChildObjectCollection<FreeformPointLineSeries>
    {
        public FreeformPointLineSeriesCollection() { }
    }

    public class HighLowSeriesCollection : ChildObjectCollection<HighLowSeries>
    {
        public HighLowSeriesCollection() { }
    }

    public class IntensityGridSeriesCollection : ChildObjectCollection<IntensityGridSeries>
    {
        public IntensityGridSeriesCollection() { }
    }

    public class IntensityMeshSeriesCollection : ChildObjectCollection<IntensityMeshSeries>
    {
        public IntensityMeshSeriesCollection() { }
    }

    public class LegendBoxXYCollection : ChildObjectCollection<LegendBoxXY>
    {
        public LegendBoxXYCollection() { }
    }
}
