using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY {
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D {
        #region Events

        /// <summary>
        /// The delegate to use for handlers that receive the BeforePanning event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the BeforeZooming event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the Panned event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the YAxisGapChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
        public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the Zoomed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);

        #endregion

        internal enum ForceLabelPosition { Auto, Upper, Lower };

    }
}
