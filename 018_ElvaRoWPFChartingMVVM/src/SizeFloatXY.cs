using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// 2D size.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("2D size.")]
    public class SizeFloatXY : ChartNode
    {
        /// <summary>
        /// Single-precision fields mirror the Width and Height dependency properties, which are
        /// also float.
        /// </summary>
        internal float m_fWidth;
        internal float m_fHeight;

        /// <summary>
        /// New instance of SizeFloatXY.
        /// </summary>
        /// <param name="owner">Owner object in hierarchy. Null if none.</param>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        public SizeFloatXY(IChartNode owner, float width, float height) : base(owner)
        {
            m_fWidth = width;
            m_fHeight = height;
            // The fields are written before this push, so the callbacks it fires stay silent.
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeFloatXY. 
        /// </summary>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        public SizeFloatXY(float width, float height)
        {
            // Negative input is raised to 0. For example, (-1.5f, 2f) is stored as (0, 2f).
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_fWidth = width;
            m_fHeight = height;
            // This runs after the fields are set, so the callbacks it fires find equal values and
            // raise no change notice.
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeFloatXY.
        /// </summary>
        public SizeFloatXY()
        {
            // No push is needed here, because 0 already matches the registered defaults.
            m_fWidth = 0;
            m_fHeight = 0;
        }
        static SizeFloatXY()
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
        public void SetValues(float width, float height)
        {
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            m_fWidth = width;
            m_fHeight = height;
            RaiseDependenciesInternally();
            // This reports the update once, even if neither value changed.
            ChildPropertyChanged(this, this, 0, "");
        }
        public override string ToString()
        {
            return "";
        }

        #region DependencyPropertyChangedCallbacks
        internal static void WidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeFloatXY thisIntance = (SizeFloatXY)d;
            float newValue = (float)e.NewValue;
            // This is an exact float comparison, and an equal value returns without a notice.
            if (thisIntance.m_fWidth == newValue) return;
            thisIntance.m_fWidth = newValue;
            thisIntance.InvalidateChart(0, null);
        }
        internal static void HeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeFloatXY thisIntance = (SizeFloatXY)d;
            float newValue = (float)e.NewValue;
            if (thisIntance.m_fHeight == newValue) return;
            thisIntance.m_fHeight = newValue;
            thisIntance.InvalidateChart(0, null);
        }
        #endregion
        #region ValidateValueCallbacks
        internal static object ValidateWidthValue(DependencyObject d, object value)
        {
            // The value is unboxed as float, so it must be a boxed float. Negatives become 0, so
            // -3f gives 0.
            float toBeCoerced = (float)value;
            if (toBeCoerced < 0) toBeCoerced = 0;
            return toBeCoerced;
        }
        internal static object ValidateHeightValue(DependencyObject d, object value)
        {
            float toBeCoerced = (float)value;
            if (toBeCoerced < 0) toBeCoerced = 0;
            return toBeCoerced;
        }
        #endregion
        internal void RaiseDependenciesInternally()
        {
            // SetCurrentValue keeps any binding on the property in place.
            SetCurrentValue(WidthProperty, m_fWidth);
            SetCurrentValue(HeightProperty, m_fHeight);
        }

        /// <summary>
        /// Gets or sets Width value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Width value. This is a dependency property.")]
        [DefaultValue(0)]
        public float Width
        {
            get { return (float)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        public static readonly DependencyProperty WidthProperty = RegisterDependencyProperty<float, SizeFloatXY>("Width", 0, WidthPropertyChanged, ValidateWidthValue);
        /// <summary>
        /// Gets or sets Height value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Height value. This is a dependency property.")]
        [DefaultValue(0)]
        public float Height
        {
            get { return (float)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        public static readonly DependencyProperty HeightProperty = RegisterDependencyProperty<float, SizeFloatXY>("Height", 0, HeightPropertyChanged, ValidateHeightValue);
        protected override Freezable CreateInstanceCore()
        {
            // Clones start without an owner. The copied property values reach the fields through
            // the change callbacks.
            return new SizeFloatXY();
        }
    }
} // end of namespace
