/*
 * Adds two polar-only mouse-wheel settings to the round view's zoom/pan options: what the wheel
 * does on the amplitude axis and what it does on the circumference. They default to pan and rotate
 * and are plain fields that their properties read and write directly, with no change notification.
 * The parameterless constructor and the owner constructor pass straight to the round base class.
 */
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Views.ViewRound;

#pragma warning disable 1591


namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
	/// <summary>
	/// Zoom, pan options for Polar view.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter)), Serializable]
    [Description("Zoom, pan options for Polar view.")]
	public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        #region Fields and default values

        #region Default values
        /// <summary>
        /// Default wheel action on the amplitude axis: pan.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;

        /// <summary>
        /// Default wheel action on the circumference: rotate.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;
        #endregion
        #endregion

        public ZoomPanOptionsPolar()
            : base()
        {
        }

        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner)
            : base(owner)
        {

        }

        #region Interfaces

        /// <summary>
        /// Device wheel action on amplitude axis.
        /// </summary>
        [Description("Device wheel action on amplitude axis.")]
        public AxisWheelAction AxisWheelAction
        {
            // Setting either property only stores the value; no property change is raised, so the
            // view does not redraw on its own.
            get
            {
                return m_axisMouseWheelAction;
            }

            set
            {
                m_axisMouseWheelAction = value;
            }
        }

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
                m_axisRotateAction = value;
            }
        }

        #endregion
	}
}
