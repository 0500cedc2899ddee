/*
 * Declares handler delegate types for the ViewXY chart view's panning, zooming and Y-axis gap
 * events, each taking the sender and an event-specific argument object. It also declares an
 * internal enumeration of interaction modes; the file holds no logic or state.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using ElvaRo.WPF.Charting.Policies;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Drawing;
using Color = System.Windows.Media.Color;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ElvaRo.WPF.Charting.Views.ViewXY {
    public partial class ViewXY : View2D {
        [Description("The delegate to use for handlers that receive the Panned event.")]
        public delegate void PannedEventHandler(object sender, PannedXYEventArgs e);

        #region BeforeZooming

        /// <summary>
        /// The Before delegates take argument types separate from the Panned and Zoomed ones, so
        /// pre-action and post-action handlers have distinct signatures.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeZooming event.")]
        public delegate void BeforeZoomingEventHandler(object sender, BeforeZoomingXYEventArgs e);

        #endregion //BeforeZooming

        #region BeforePanning

        [Description("The delegate to use for handlers that receive the BeforePanning event.")]
        public delegate void BeforePanningEventHandler(object sender, BeforePanningXYEventArgs e);

        #endregion // BeforePanning

        #region YAxisGapChanged

        [Description("The delegate to use for handlers that receive the YAxisGapChanged event.")]
        public delegate void YAxisGapChangedEventHandler(object sender, YAxisGapChangedEventArgs e);

        #endregion // YAxisGapChanged

        #region Zoomed

        [Description("The delegate to use for handlers that receive the Zoomed event.")]
        public delegate void ZoomedEventHandler(object sender, ZoomedXYEventArgs e);

        #endregion // Zoomed

        /// <summary>
        /// None is 0, so a field of this type left at its default reads as None, and int casts map
        /// 0, 1 and 2 to None, Zooming and Panning.
        /// </summary>
        internal enum InteractionMode : int {
            None = 0,
            Zooming = 1,
            Panning = 2,
        }
    }
}
