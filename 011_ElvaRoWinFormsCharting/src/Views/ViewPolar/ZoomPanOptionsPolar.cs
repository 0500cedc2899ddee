using System;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using System.Drawing.Design;

namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    /// <summary>
    /// Pan, zoom and scroll options for <see cref="ViewPolar"/>.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        /// <summary>
        /// Must match the DefaultValue on AxisWheelAction, or the designer will treat Pan as a
        /// changed value and write it out explicitly.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;
        /// <summary>
        /// Must match the DefaultValue on WheelRotateAction, or the designer serializes Rotate as
        /// if it had been changed.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;

        /// <summary>
        /// Constructor. Do not use.
        /// </summary>
        public ZoomPanOptionsPolar()
            : base()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Inner view.</param>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner)
            : base(owner)
        {

        }

        #region Properties

        /// <summary>
        /// Gets or sets device wheel action to amplitude axis
        /// </summary>
        [Description("Device wheel action on amplitude axis.")]
        [DefaultValue(AxisWheelAction.Pan)]
        public AxisWheelAction AxisWheelAction
        {
            get
            {
                return this.m_axisMouseWheelAction;
            }
            // Any enum value is stored as given, with no range check and no redraw from this
            // class.
            set
            {
                this.m_axisMouseWheelAction = value;
            }
        }

        /// <summary>
        /// Gets or sets device wheel action to rotation (circumference)
        /// </summary>
        [Description("Device wheel action on circumference.")]
        [DefaultValue(PolarAxisRotateAction.Rotate)]
        public PolarAxisRotateAction WheelRotateAction
        {
            get
            {
                return this.m_axisRotateAction;
            }
            // Any enum value is stored as given, with no range check and no redraw from this
            // class.
            set
            {
                this.m_axisRotateAction = value;
            }
        }
        #endregion
    }
}
