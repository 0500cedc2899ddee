using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    #region PositionChangedEventArgs

    /// <summary>
    /// Carries a new axis value for a cursor position change. NewValue stays NaN until it is set.
    /// </summary>
    public class PositionChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// New axis pixel value.
        /// </summary>
        public double NewValue = double.NaN;
        /// <summary>
        /// If true the triggering of the event occurred when rendering cursor line - and changing its position will not have any effect before next rendering.
        /// </summary>
        public bool CancelRendering = false;
        /// <summary>
        /// Line Series cursor instance if mouse movements are on the shadow area of the cursor.
        /// Rendering is paused no matter what.
        /// </summary>
        public LineSeriesCursor Cursor = null;

        public PositionChangedEventArgs()
        {
        }
    }

    #endregion

    #region BeforePanningXYEventArgs

    /// <summary>
    /// Event arguments for views BeforePanning event.
    /// </summary>
    public class BeforePanningXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of ranges about to be used. Assigning the panned bounds in the event handler will prevent the intended range change.
        /// </summary>
        public List<RangeChangeInfo> XRanges;

        /// <summary>
        /// List of ranges about to be used. Assigning the panned bounds in the event handler will prevent the intended range change.
        /// </summary>
        public List<RangeChangeInfo> YRanges;

        /// <summary>
        /// Set this to true to prevent panning.
        /// </summary>
        public bool Cancel = false;

        public BeforePanningXYEventArgs()
        {
        }
    }

    #endregion

    #region BeforeZoomingXYEventArgs

    /// <summary>
    /// Event arguments for views BeforeZooming event.
    /// </summary>
    public class BeforeZoomingXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of ranges about to be used. Assigning the zoomed bounds in the event handler will prevent the intended zoom.
        /// </summary>
        public List<RangeChangeInfo> XRanges;

        /// <summary>
        /// List of ranges about to be used. Assigning the zoomed bounds in the event handler will prevent the intended zoom.
        /// </summary>
        public List<RangeChangeInfo> YRanges;

        /// <summary>
        /// Set this to true to prevent zooming.
        /// </summary>
        public bool Cancel = false;

        /// <summary>
        /// Indicated whether the zooming was triggered using either Mouse Wheel or Z and X keys (for major axis zooming) (or using some other mouse button) - or not (using either zoom buttons or calling Axis SetRange, etc methods).
        /// </summary>
        public bool ByWheel = false;

        public BeforeZoomingXYEventArgs()
        {
        }
    }

    #endregion

    #region ZoomedXYEventArgs

    public class ZoomedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of current X axis ranges. Calling SetRange within this event will cause infinite recursion.
        /// </summary>
        public List<RangeInfo> XRanges;

        /// <summary>
        /// List of current Y axis ranges. Calling SetRange within this event will cause infinite recursion.
        /// </summary>
        public List<RangeInfo> YRanges;

        /// <summary>
        /// If true, the triggering of the event was the first pause of the rendering for the frame - and the zoomed bounds will not be shown until the next frame.
        /// </summary>
        public bool CancelRendering = false;


        public ZoomedXYEventArgs()
        {
        }
    }

    #endregion

    #region PannedXYEventArgs

    public class PannedXYEventArgs : ChartEventArgs
    {
        /// <summary>
        /// List of current X axis ranges. Calling SetRange within this event will cause infinite recursion.
        /// </summary>
        public List<RangeInfo> XRanges;

        /// <summary>
        /// List of current Y axis ranges. Calling SetRange within this event will cause infinite recursion.
        /// </summary>
        public List<RangeInfo> YRanges;

        public PannedXYEventArgs()
        {
        }
    }

    #endregion

    #region SeriesTitleDeviceMovedEventArgs

    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// XY series whose title was moved.
        /// </summary>
        public SeriesBaseXY Series;

        public SeriesTitleDeviceMovedEventArgs()
        {
        }
    }

    #endregion

    #region YAxisGapChanged

    /// <summary>
    /// Carries the averaged height for a Y axis gap change.
    /// </summary>
    public class YAxisGapChangedEventArgs : ChartEventArgs
    {
		public double AveragedHeight;

        public YAxisGapChangedEventArgs()
        {
        }
    }

    #endregion

    #region ImageLayerProgress

    /// <summary>
    /// Reports image layer loading progress. Finished marks the last report for the layer.
    /// </summary>
    public class ImageLayerProgressEventArgs : ChartEventArgs
    {
        public int LayerIndex;

        public int LayerImageCount;

        public bool Finished;

        public ImageLayerProgressEventArgs()
        {
        }
    }
    #endregion
}
