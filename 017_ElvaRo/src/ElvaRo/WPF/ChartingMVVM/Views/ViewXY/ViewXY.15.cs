namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using ElvaRo.WPF.ChartingMVVM;
    using ElvaRo.WPF.ChartingMVVM.AndOr;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using System.ComponentModel;
    using System.Windows.Media.Media3D;

    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// The delegate to use for handlers that receive the BeforePanning event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments object.</param>
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the BeforeZooming event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments object.</param>
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the Panned event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments object.</param>
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the YAxisGapChanged event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments object.</param>
        [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
        public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the Zoomed event.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments object.</param>
        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);

        /// <summary>
        /// Events management.
        /// </summary>
        internal enum EventType
        {
            /// <summary>
            /// No events assigned.
            /// </summary>
            NoEvents = 0,

            /// <summary>
            /// Repaint is needed.
            /// </summary>
            Repaint = 1,

            /// <summary>
            /// The viewport has been enlarged.
            /// </summary>
            Enlarged = 2,

        }

    }

    /// <summary>
    /// Collection of <see cref="YAxisSegment">YAxisSegments</see>.
    /// </summary>
    public class SegmentCollection : ChildObjectCollection<YAxisSegment>
    {
    }
}
