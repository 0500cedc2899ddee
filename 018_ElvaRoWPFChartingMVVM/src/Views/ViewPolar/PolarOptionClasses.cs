using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using System.Collections.ObjectModel;
using System;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    /// <summary>
    /// Class representing collection of Point Line Series associated with Polar chart view.
    /// </summary>
    public class PointLineSeriesPolarCollection : PolarCollectionBase<PointLineSeriesPolar>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PointLineSeriesPolarCollection() : base()
        {

        }

        /// <summary>
        /// Overload constructor accepting point line series collection as parameter.
        /// </summary>
        /// <param name="list">Collection object to initialize the container with.</param>
        public PointLineSeriesPolarCollection(IList<PointLineSeriesPolar> list) : base(list)
        {

        }
    }

    /// <summary>
    /// Class representing collection of Area Series associated with Polar chart view.
    /// </summary>
    public class AreaSeriesPolarCollection : PolarCollectionBase<AreaSeriesPolar>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AreaSeriesPolarCollection()
            : base()
        {

        }

        /// <summary>
        /// Overload constructor accepting area series collection as parameter.
        /// </summary>
        /// <param name="list">Collection object to initialize the container with.</param>
        public AreaSeriesPolarCollection(IList<AreaSeriesPolar> list)
            : base(list)
        {

        }
    }

    /// <summary>
    /// Class representing collection of Annotation associated with Polar chart view.
    /// </summary>
    public class AnnotationPolarCollection : PolarCollectionBase<AnnotationPolar>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AnnotationPolarCollection()
            : base()
        {

        }

        /// <summary>
        /// Overload constructor accepting annotation collection as parameter.
        /// </summary>
        /// <param name="list">Collection object to initialize the container with.</param>
        public AnnotationPolarCollection(IList<AnnotationPolar> list)
            : base(list)
        {

        }
    }

    /// <summary>
    /// Base class representing collection of objects associated with Polar chart view.
    /// </summary>
    public class PolarCollectionBase<T> : ChildObjectCollection<T>
         where T : Freezable
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PolarCollectionBase() : base()
        {

        }

        /// <summary>
        /// Overload constructor accepting collection as parameter.
        /// </summary>
        /// <param name="list">Collection object to initialize the container with.</param>
        public PolarCollectionBase(IList<T> list) : base(list)
        {

        }


    }

    /// <summary>
    /// Container class for Zoom, Pan options associated with Chart Polar view.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("Zoom, pan options for Polar view.")]
    public class ZoomPanOptionsPolar : ZoomPanOptionsRound
    {
        /// <summary>
        /// Mirror of AxisWheelActionProperty, kept in step only by OnAxisWheelActionChanged. Its
        /// initializer must match the registered default (Pan), because the callback does not run
        /// for the default value, so a mismatch would leave the field wrong until the property is
        /// first set.
        /// </summary>
        internal AxisWheelAction m_axisMouseWheelAction = AxisWheelAction.Pan;



        /// <summary>
        /// Property-changed callback for AxisWheelActionProperty. The cast assumes the sender is a
        /// ZoomPanOptionsPolar, which holds because the property is registered with that owner
        /// type; registering it on another owner would make the cast throw.
        /// </summary>
        internal static void OnAxisWheelActionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptionsPolar)((object)sender)).m_axisMouseWheelAction = (AxisWheelAction)((object)e.NewValue);
        }


        /// <summary>
        /// Mirror of WheelRotateActionProperty for internal reads without going through GetValue.
        /// Its initializer must stay equal to the registered default (Rotate) for the same reason
        /// as the axis wheel field.
        /// </summary>
        internal PolarAxisRotateAction m_axisRotateAction = PolarAxisRotateAction.Rotate;

        /// <summary>
        /// Property-changed callback for WheelRotateActionProperty. It runs only when the effective
        /// value changes, so setting the same value again leaves the field untouched.
        /// </summary>
        internal static void OnWheelRotateActionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((ZoomPanOptionsPolar)((object)sender)).m_axisRotateAction = (PolarAxisRotateAction)((object)e.NewValue);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ZoomPanOptionsPolar() : base()
        {

        }

        /// <summary>
        /// Overload constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        [Description("Constructor.")]
        public ZoomPanOptionsPolar(ViewRoundBase owner) : base(owner)
        {

        }
        /// <summary>
        /// Dependency Property definition for ZoomPanOptionsPolar.AxisWheelAction
        /// </summary>
        public static readonly DependencyProperty AxisWheelActionProperty = DependencyProperty.Register(
          tastd.anfys(60396), typeof(AxisWheelAction), typeof(ZoomPanOptionsPolar), new PropertyMetadata(AxisWheelAction.Pan, OnAxisWheelActionChanged));


        /// <summary>
        /// Gets or sets pan user interactive device wheel action on axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pan user interactive device wheel action on axis. This is a dependency property.")]
        [DefaultValue(AxisWheelAction.Pan)]
        public AxisWheelAction AxisWheelAction
        {
            get
            {
                // Reads through the dependency property system, so this returns bound, styled or
                // animated values as well. The mirror field sees them only through the change
                // callback.
                return (AxisWheelAction)GetValue(AxisWheelActionProperty);
            }
            set
            {
                // Do not write the mirror field here. Bindings and styles set the value without
                // calling this setter, so the change callback is the only place the field is
                // updated.
                SetValue(AxisWheelActionProperty, value);
            }
        }




        /// <summary>
        /// Dependency Property definition for ZoomPanOptionsPolar.WheelRotateAction
        /// </summary>
        public static readonly DependencyProperty WheelRotateActionProperty = DependencyProperty.Register(
          tastd.anfys(60207), typeof(PolarAxisRotateAction), typeof(ZoomPanOptionsPolar), new PropertyMetadata(PolarAxisRotateAction.Rotate, OnWheelRotateActionChanged));


        /// <summary>
        /// Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.
        /// </summary>
        [Description("Gets or sets pan user interactive device wheel action on circumference. This is a dependency property.")]
        [DefaultValue(PolarAxisRotateAction.Rotate)]
        public PolarAxisRotateAction WheelRotateAction
        {
            get
            {
                // Returns the effective value. With nothing set it is the registered default,
                // Rotate, which also matches the DefaultValue attribute used by designers and
                // serialization.
                return (PolarAxisRotateAction)GetValue(WheelRotateActionProperty);
            }
            set
            {
                // Goes through SetValue so that bindings, change notification and the mirror-field
                // callback all see the new value. Assigning the field directly would bypass all of
                // these.
                SetValue(WheelRotateActionProperty, value);
            }
        }

    }
}
