using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Views.ViewRound;

namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
    /// <summary>
    /// Zoom, pan options for Polar view.
    /// </summary>
    [Serializable, Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        /// <summary>
        /// Internal so code elsewhere in the assembly can read and write it directly, bypassing the
        /// property. Defaults to Pan, so wheeling over the amplitude axis moves the range instead
        /// of zooming it.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;

        /// <summary>
        /// Defaults to Rotate, so wheeling over the outer ring turns the view.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsPolar()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner) : base(owner)
        {
        }

        #endregion

        /// <summary>
        /// Device wheel action on amplitude axis.
        /// </summary>
        [Description("Device wheel action on amplitude axis.")]
        public AxisWheelAction AxisWheelAction
        {
            get => m_axisMouseWheelAction;
            // Plain assignment with no change notification, so the new action applies only where
            // the field is next read.
            set => m_axisMouseWheelAction = value;
        }

        /// <summary>
        /// Device wheel action on circumference.
        /// </summary>
        [Description("Device wheel action on circumference.")]
        public PolarAxisRotateAction WheelRotateAction
        {
            get => m_axisRotateAction;
            set => m_axisRotateAction = value;
        }
    }
}
