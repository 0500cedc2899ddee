using System.Collections.Generic;

using ElvaRo.RenderingDefinitions;

using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    #region position changed event args

    /// <summary>
    /// Position changed event args.
    /// </summary>
    public class PositionChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// True if event handler wants to cancel normal draw.
        /// </summary>
        public bool CancelRendering;
        /// <summary>
        /// Cursor which position is changed.
        /// </summary>
        public LineSeriesCursor Cursor;

        /// <summary>
        /// New cursor value.
        /// </summary>
        public double NewValue = double.NaN;
    }

    #endregion

    #region before panning event args

    /// <summary>
    /// Before panning event args.
    /// </summary>
    public class BeforePanningXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// True if event handler wants to cancel panning
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// List of X ranges that are changed, when panning is done.
        /// </summary>
        public List<RangeChangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that are changed, when panning is done.
        /// </summary>
        public List<RangeChangeInfo> YRanges;
    }

    #endregion

    #region before zooming event args

    /// <summary>
    /// Before zooming event args.
    /// </summary>
    public class BeforeZoomingXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// True if zooming is invoked by mouse wheel.
        /// </summary>
        public bool ByWheel;

        /// <summary>
        /// True if event handler wants to cancel zooming.
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// List of X ranges that are changed, when zooming is done.
        /// </summary>
        public List<RangeChangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that are changed, when zooming is done.
        /// </summary>
        public List<RangeChangeInfo> YRanges;
    }

    #endregion

    #region zoomed event args

    /// <summary>
    /// Zoomed event args.
    /// </summary>
    public class ZoomedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// True if event handler wants to cancel normal graph drawing.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// List of X ranges that are changed, when zooming is done.
        /// </summary>
        public List<RangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that are changed, when zooming is done.
        /// </summary>
        public List<RangeInfo> YRanges;
    }

    #endregion

    #region panned event args

    /// <summary>
    /// Panned event args.
    /// </summary>
    public class PannedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of X ranges that are changed, when panning is done.
        /// </summary>
        public List<RangeInfo> XRanges;

        /// <summary>
        /// List of Y ranges that are changed, when panning is done.
        /// </summary>
        public List<RangeInfo> YRanges;
    }

    #endregion


    #region series title device moved

    /// <summary>
    /// Series title device moved event args.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Title containing device that was moved.
        /// </summary>
        public SeriesBaseXY Series;
    }

    #endregion

    #region Y-axis-gap-changed-eventargs

    /// <summary>
    /// Y axis gap change event args.
    /// </summary>
    public class YAxisGapChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// New averaged height.
        /// </summary>
        public double AveragedHeight;
    }

    #endregion

    #region image layer progress

    /// <summary>
    /// Image layer progress event args.
    /// </summary>
    public class ImageLayerProgressEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Layer index
        /// </summary>
        public int LayerIndex;

        /// <summary>
        /// Layer image count.
        /// </summary>
        public int LayerImageCount;

        /// <summary>
        /// If true, image layer operation is finished.
        /// </summary>
        public bool Finished;
    }

    #endregion
}
