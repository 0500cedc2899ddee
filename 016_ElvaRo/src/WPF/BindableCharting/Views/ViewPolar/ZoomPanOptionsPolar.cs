/*
 * Holds the polar view's mouse wheel options as two WPF dependency properties. Each property has a
 * change callback that copies the new value into an internal field, so internal code can read the
 * current setting without calling GetValue. The fields start at Pan and Rotate, the same values as
 * the registered metadata defaults, so field and property agree before any callback has run.
 */
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{

    /// <summary>
    /// Represents the various panning interaction options in polar view.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        /// <summary>
        /// Updated only by MouseWheelAxisActionChanged; writing this field directly does not change
        /// AxisWheelActionProperty.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;
        /// <summary>
        /// Updated only by MouseWheelRotateActionChanged, in the same way.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;

        /// <summary>
        /// The registered name matches the CLR wrapper AxisWheelAction, which XAML and bindings
        /// rely on.
        /// </summary>
        public static readonly DependencyProperty AxisWheelActionProperty =
            DependencyProperty.Register("AxisWheelAction", typeof(AxisWheelAction), typeof(ZoomPanOptionsPolar), new PropertyMetadata(AxisWheelAction.Pan, MouseWheelAxisActionChanged));

        public static readonly DependencyProperty WheelRotateActionProperty =
            DependencyProperty.Register("WheelRotateAction", typeof(PolarAxisRotateAction), typeof(ZoomPanOptionsPolar), new PropertyMetadata(PolarAxisRotateAction.Rotate, MouseWheelRotateActionChanged));

        /// <summary>
        /// Constructor
        /// </summary>
        public ZoomPanOptionsPolar()
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner) : base(owner)
        {
        }

        /// <summary>
        /// WPF invokes this only when the effective value changes, so setting an equal value leaves
        /// the field as it is.
        /// </summary>
        internal static void MouseWheelAxisActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property's owner type is ZoomPanOptionsPolar.
            ZoomPanOptionsPolar zp = (ZoomPanOptionsPolar)d;
            zp.m_axisMouseWheelAction = (AxisWheelAction)e.NewValue;
        }

        internal static void MouseWheelRotateActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomPanOptionsPolar zp = (ZoomPanOptionsPolar)d;
            zp.m_axisRotateAction = (PolarAxisRotateAction)e.NewValue;
        }

        /// <summary>
        /// Pan user interactive device wheel on Axis action.
        /// </summary>
        [Description("Gets or sets pan user interactive device wheel action on axis. This is a dependency property.")]
        public AxisWheelAction AxisWheelAction
        {
            get { return (AxisWheelAction)GetValue(AxisWheelActionProperty); }
            // SetValue goes through the property system, which raises MouseWheelAxisActionChanged
            // and so refreshes the field.
            set { SetValue(AxisWheelActionProperty, value); }
        }

        /// <summary>
        /// Polar wheel rotate action.
        /// </summary>
        [Description("Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.")]
        public PolarAxisRotateAction WheelRotateAction
        {
            get { return (PolarAxisRotateAction)GetValue(WheelRotateActionProperty); }
            // SetValue raises MouseWheelRotateActionChanged, which keeps m_axisRotateAction equal
            // to this value.
            set { SetValue(WheelRotateActionProperty, value); }
        }
    }
}
