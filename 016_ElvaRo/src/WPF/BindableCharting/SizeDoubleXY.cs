using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// 2D size.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("2D size.")]
    public class SizeDoubleXY : ChartNode
    {
        /// <summary>
        /// Fields mirror the Width and Height dependency properties, and the change callbacks keep
        /// them in step.
        /// </summary>
        internal double m_dWidth;
        internal double m_dHeight;

        /// <summary>
        /// New instance of SizeDoubleXY.
        /// </summary>
        /// <param name="owner">Owner object in hierarchy. Null if none.</param>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        public SizeDoubleXY(IChartNode owner, double width, double height) : base(owner)
        {
            // Negative input is raised to 0. For example, (-5, 3) is stored as (0, 3).
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_dWidth = width;
            m_dHeight = height;
            // The fields are set first, so the callbacks fired by this push see equal values and
            // raise no change notice.
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeDoubleXY.
        /// </summary>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        public SizeDoubleXY(double width, double height)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_dWidth = width;
            m_dHeight = height;
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeDoubleXY.
        /// </summary>
        public SizeDoubleXY()
        {
            // No push is needed here, because 0 already matches the registered defaults.
            m_dWidth = 0;
            m_dHeight = 0;
        }
        static SizeDoubleXY()
        {
        }
        /// <summary>
        /// Releases the depending objects attached to this object. Should only be invoked by owner object's Dispose method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets value(s) to the members of this object.
        /// </summary>
        public void SetValues(double width, double height)
        {
            if (width < 0) width = 0;
            m_dWidth = width;
            if (height < 0) height = 0;
            m_dHeight = height;
            RaiseDependenciesInternally();
            // This reports the whole update once, even if neither value changed. The push above
            // stays silent because the fields were written first.
            InvalidateChart(0u, "");
        }
        public override string ToString()
        {
            return "";
        }

        #region DependencyPropertyChangedCallbacks
        internal static void WidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeDoubleXY thisIntance = (SizeDoubleXY)d;
            double newValue = (double)e.NewValue;
            // This skips the notice when the field already holds the value, as it does after
            // RaiseDependenciesInternally.
            if (thisIntance.m_dWidth == newValue) return;
            thisIntance.m_dWidth = newValue;
            thisIntance.InvalidateChart(0u, null);
        }
        internal static void HeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeDoubleXY thisIntance = (SizeDoubleXY)d;
            double newValue = (double)e.NewValue;
            if (thisIntance.m_dHeight == newValue) return;
            thisIntance.m_dHeight = newValue;
            thisIntance.InvalidateChart(0u, null);
        }
        #endregion
        #region ValidateValueCallbacks
        internal static object ValidateWidthValue(DependencyObject d, object value)
        {
            // Negative values become 0, so -2.5 gives 0. NaN passes through, since NaN < 0 is
            // false.
            double toBeCoerced = (double)value;
            if (toBeCoerced < 0) toBeCoerced = 0;
            return toBeCoerced;
        }
        internal static object ValidateHeightValue(DependencyObject d, object value)
        {
            double toBeCoerced = (double)value;
            if (toBeCoerced < 0) toBeCoerced = 0;
            return toBeCoerced;
        }
        #endregion
        /// <summary> The name the annotations call this push by (as PointDoubleXY.UpdateDPValues). </summary>
        internal void UpdateDPValues()
        {
            RaiseDependenciesInternally();
        }

        internal void RaiseDependenciesInternally()
        {
            // SetCurrentValue keeps any binding on the property in place instead of replacing it
            // with a local value.
            SetCurrentValue(WidthProperty, m_dWidth);
            SetCurrentValue(HeightProperty, m_dHeight);
        }

        /// <summary>
        /// Gets or sets Width value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Width value. This is a dependency property.")]
        [DefaultValue(0)]
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        public static readonly DependencyProperty WidthProperty = RegisterDependencyProperty<double, SizeDoubleXY>("Width", 0, WidthPropertyChanged, ValidateWidthValue);
        /// <summary>
        /// Gets or sets Height value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Height value. This is a dependency property.")]
        [DefaultValue(0)]
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        public static readonly DependencyProperty HeightProperty = RegisterDependencyProperty<double, SizeDoubleXY>("Height", 0, HeightPropertyChanged, ValidateHeightValue);
        protected override Freezable CreateInstanceCore()
        {
            // Clones start without an owner. The copied property values then reach the fields
            // through the change callbacks.
            return new SizeDoubleXY();
        }
    }
} // end of namespace
