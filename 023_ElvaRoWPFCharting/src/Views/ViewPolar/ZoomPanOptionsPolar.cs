/*
 * Holds zoom and pan settings for the polar view, adding two choices to the inherited round-view
 * options: what a device wheel does on the amplitude axis and on the circumference. The public
 * properties read and write internal fields directly, with no checks or change notification, so
 * other code must read them to apply a new value.
 */
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.TypeConverters;
using System;
using System.ComponentModel;


namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
    /// <summary>
    /// Zoom, pan options for <see cref="ViewPolar"/>.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        #region --- members ---
        /// <summary>
        /// Defaults to Pan in both constructors; being internal, code in the same assembly can read
        /// or set it without going through AxisWheelAction.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;
        /// <summary>
        /// Backs WheelRotateAction and defaults to Rotate.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;
        #endregion


        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsPolar() : base()
        {
        }

        #region --- .ctor ---
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner) : base(owner)
        {
        }
        #endregion
        #region --- PUBLIC PROPERTIES ---
        #region AxisWheelAction
        /// <summary>
        /// Device wheel action on amplitude axis.
        /// </summary>
        [Description("Device wheel action on amplitude axis.")]
        public AxisWheelAction AxisWheelAction
        {
            get
            {
                return m_axisMouseWheelAction;
            }
            set
            {
                m_axisMouseWheelAction = value;
            }
        }
        #endregion
        #region WheelRotateAction
        /// <summary>
        /// Device wheel action on circumference.
        /// </summary>
        [Description("Device wheel action on circumference.")]
        public PolarAxisRotateAction WheelRotateAction
        {
            get
            {
                return m_axisRotateAction;
            }
            set
            {
                // Any enum value is stored as given, even one outside the defined members, since
                // nothing validates it.
                m_axisRotateAction = value;
            }
        }
        #endregion
        #endregion
    }
}
