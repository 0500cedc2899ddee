using System;
using System.Collections.Generic;
using System.Windows;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region Auto generation
    // THIS PART IS CREATED BY TOOL. If you edit this part, you may need to manually create new compatible constructors or XAML serialization schema code. Best is not to edit outside method definitions.
    // #AUTOGENERATION_START

    /// <summary>
    /// Before panning event args.
    /// </summary>
    public class BeforePanningXYEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// Intended panning range defined as X value range.
        /// </summary>
        public System.Collections.Generic.List<RangeChangeInfo> XRanges;

        /// <summary>
        /// Intended panning range defined as Y value range.
        /// </summary>
        public System.Collections.Generic.List<RangeChangeInfo> YRanges;

        /// <summary>
        /// Defaults to false; a handler sets it to true to cancel the pan. XRanges and YRanges are
        /// plain public lists that nothing here creates, so they stay null until assigned.
        /// </summary>
        public bool Cancel;

        #endregion
    }

    /// <summary>
    /// Before zooming event args. Gives access to intended zooming ranges.
    /// </summary>
    public class BeforeZoomingXYEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// Intended zooming range defined as X value range.
        /// </summary>
        public System.Collections.Generic.List<RangeChangeInfo> XRanges;

        /// <summary>
        /// Intended zooming range defined as Y value range.
        /// </summary>
        public System.Collections.Generic.List<RangeChangeInfo> YRanges;

        /// <summary>
        /// True when the zooming was initiated with mouse wheel.
        /// </summary>
        public bool ByWheel;

        /// <summary>
        /// Defaults to false; a handler sets it to true to cancel the zoom. ByWheel separates wheel
        /// zooming from other zooming, and the range lists stay null until assigned.
        /// </summary>
        public bool Cancel;

        #endregion
    }

    /// <summary>
    /// Zooming event args.
    /// </summary>
    public class ZoomedXYEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// Defaults to false. Like the panned event's fields, XRanges and YRanges hold the
        /// resulting ranges, not the intended ones.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// The new X ranges.
        /// </summary>
        public System.Collections.Generic.List<RangeInfo> XRanges;

        /// <summary>
        /// The new Y ranges.
        /// </summary>
        public System.Collections.Generic.List<RangeInfo> YRanges;

        #endregion
    }

    /// <summary>
    /// Panning event args.
    /// </summary>
    public class PannedXYEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// The new X ranges.
        /// </summary>
        public System.Collections.Generic.List<RangeInfo> XRanges;

        /// <summary>
        /// The new Y ranges.
        /// </summary>
        public System.Collections.Generic.List<RangeInfo> YRanges;

        #endregion
    }

    /// <summary>
    /// <see cref="ViewXY.SeriesTitleDeviceMoved"/> event args.
    /// </summary>
    public class SeriesTitleDeviceMovedEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// Series whose title got moved.
        /// </summary>
        public ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY Series;

        #endregion
    }

    /// <summary>
    /// <see cref="ViewXY.YAxisGapChanged"/> event args.
    /// </summary>
    public class YAxisGapChangedEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// The axis gap between axes newly averaged to the height of X-axis.
        /// </summary>
        public double AveragedHeight;

        #endregion
    }

    /// <summary>
    /// Progress event argument for <see cref="ViewXY.ImageLayerProgress"/>.
    /// </summary>
    public class ImageLayerProgressEventArgs : ChartEventArgs
    {
        #region Class fields

        /// <summary>
        /// Layer's index which is in link with <see cref="ViewXY.ImageLayers"/>.
        /// </summary>
        public int LayerIndex;

        /// <summary>
        /// Number of images that are registered in this layer to display.
        /// Value zero refers to an empty layer, but it is still rendered.
        /// </summary>
        public int LayerImageCount;

        /// <summary>
        /// Gets set to true when all currently registered images in the <see cref="ViewXY.ImageLayers"/> have
        /// been rendered to the layer. Value can be true with <see cref="LayerImageCount"/> set to zero if the layer
        /// is empty.
        /// </summary>
        public bool Finished;

        #endregion
    }

    // #AUTOGENERATION_END
    #endregion
}
