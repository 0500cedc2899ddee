/*
 * Holds polar-view interaction options, adding two mouse-wheel settings to the round-view base:
 * one for the wheel over an axis and one for the wheel on the circumference. Each setting is a
 * dependency property with a change callback that copies the new value into an internal field, so
 * code in the assembly can read the field directly instead of calling GetValue. The fields start
 * at the same defaults as the property metadata, because WPF does not raise the callbacks for a
 * default value.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Zoom and panning, mouse rules, etc user interaction control options for polar view.
    /// </summary>
    [Serializable]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ZoomPanOptionsRound
    {
        #region dependency properties
        /// <summary>
        /// This is a dependency property.
        /// </summary>
        /// <DependencyProperty>True</DependencyProperty>
        public static readonly System.Windows.DependencyProperty AxisWheelActionProperty =
            System.Windows.DependencyProperty.Register(nameof(AxisWheelAction),
            typeof(ElvaRo.WPF.ChartingMVVM.AxisWheelAction),
            typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ZoomPanOptionsPolar),
            new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.AxisWheelAction.Pan, AxisWheelActionChanged));


        /// <summary>
        /// This is a dependency property.
        /// </summary>
        /// <DependencyProperty>True</DependencyProperty>
        public static readonly System.Windows.DependencyProperty WheelRotateActionProperty =
            System.Windows.DependencyProperty.Register(nameof(WheelRotateAction),
            typeof(PolarAxisRotateAction),
            typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ZoomPanOptionsPolar),
            new PropertyMetadata(PolarAxisRotateAction.Rotate, WheelRotateActionChanged));
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets pan user interactive device wheel action on axis. This is a dependency property.
        /// </summary>
        /// <DependencyProperty>True</DependencyProperty>
        [Description("Gets or sets pan user interactive device wheel action on axis. This is a dependency property.")]
        public ElvaRo.WPF.ChartingMVVM.AxisWheelAction AxisWheelAction
        {
            get
            {
                // Returns the effective value, which is Pan until something sets it.
                return (ElvaRo.WPF.ChartingMVVM.AxisWheelAction)GetValue(AxisWheelActionProperty);
            }
            set
            {
                // SetValue runs AxisWheelActionChanged only when the effective value changes, so
                // setting the value it already has leaves m_axisMouseWheelAction untouched.
                SetValue(AxisWheelActionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.
        /// </summary>
        /// <DependencyProperty>True</DependencyProperty>
        [Description("Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.")]
        public PolarAxisRotateAction WheelRotateAction
        {
            get
            {
                return (PolarAxisRotateAction)GetValue(WheelRotateActionProperty);
            }
            set
            {
                // Goes through the dependency system so that WheelRotateActionChanged keeps
                // m_axisRotateAction in step with the property.
                SetValue(WheelRotateActionProperty, value);
            }
        }
        #endregion

        #region internal variables
        /// <summary>
        /// Mirrors AxisWheelAction; it starts at Pan to match the registered default, because no
        /// callback fires before the first change.
        /// </summary>
        internal ElvaRo.WPF.ChartingMVVM.AxisWheelAction m_axisMouseWheelAction = ElvaRo.WPF.ChartingMVVM.AxisWheelAction.Pan;
        /// <summary>
        /// Mirrors WheelRotateAction; it starts at Rotate for the same reason.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public ZoomPanOptionsPolar() : base()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase owner) : base(owner)
        {
        }

        /// <summary>
        /// Registered as the change callback of AxisWheelActionProperty, whose owner type is this
        /// class, so d is cast straight to ZoomPanOptionsPolar without a check.
        /// </summary>
        internal static void AxisWheelActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ZoomPanOptionsPolar temp = (ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ZoomPanOptionsPolar)d;
            temp.m_axisMouseWheelAction = (ElvaRo.WPF.ChartingMVVM.AxisWheelAction)e.NewValue;
        }


        internal static void WheelRotateActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ZoomPanOptionsPolar temp = (ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ZoomPanOptionsPolar)d;
            // NewValue can be unboxed as PolarAxisRotateAction because the property is registered
            // with that enum as its type.
            temp.m_axisRotateAction = (PolarAxisRotateAction)e.NewValue;
        }
    }
}
