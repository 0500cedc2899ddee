/*
 * Holds a three-part size (width, height, depth) as a chart node, with float fields mirrored by
 * dependency properties that are typed double. Values flow inward through the constructors and
 * SetValues, which write the floats and then widen them to double in RaiseDependenciesInternally.
 * Values set on the properties flow back through the change callbacks, which narrow them to float,
 * update the field and call InvalidateChart with the property name. The getters read the double
 * property, so a value set there keeps full precision while the field keeps only float precision:
 * for example, 0.1 in Width sits beside about 0.10000000149 in the field.
 */
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// 3D size.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D size.")]
    public class SizeFloatXYZ : ChartNode
    {
        /// <summary>
        /// Float copies of the double properties, written by the constructors, by SetValues and by
        /// the change callbacks.
        /// </summary>
        internal float m_fWidth;
        internal float m_fHeight;
        internal float m_fDepth;

        /// <summary>
        /// New instance of SizeFloatXYZ.
        /// </summary>
        /// <param name="owner">Owner object in hierarchy. Null if none.</param>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        /// <param name="depth">Depth value.</param>
        public SizeFloatXYZ(IChartNode owner, float width, float height, float depth) : base(owner)
        {
            // Unlike the width-height-depth constructor below, this one stores the values as
            // passed without clamping them to zero.
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeFloatXYZ.
        /// </summary>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        /// <param name="depth">Depth value.</param>
        public SizeFloatXYZ(float width, float height, float depth)
        {
            // Negative arguments become zero, e.g. (2, -1, 3) is stored as (2, 0, 3).
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            if (depth < 0) depth = 0;
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
            // Runs after the fields are written, so the change callbacks find equal values and
            // skip InvalidateChart.
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeFloatXYZ.
        /// </summary>
        public SizeFloatXYZ()
        {
            // The properties keep their registered default of 0, which matches these fields, so no
            // push is needed.
            m_fWidth = 0;
            m_fHeight = 0;
            m_fDepth = 0;
        }
        static SizeFloatXYZ()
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
        public void SetValues(float width, float height, float depth)
        {
            // All three are clamped before any field is written; the values are then pushed to the
            // properties and reported once through ChildPropertyChanged.
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            if (depth < 0) depth = 0;
            m_fWidth = width;
            m_fHeight = height;
            m_fDepth = depth;
            RaiseDependenciesInternally();
            ChildPropertyChanged(this, this, 0, "");
        }
        public override string ToString()
        {
            return "";
        }
        #region DependencyPropertyChangedCallbacks
        /// <summary>
        /// The property holds a double, so the float field is widened for the comparison and the
        /// new value is narrowed when stored.
        /// </summary>
        internal static void WidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeFloatXYZ thisIntance = (SizeFloatXYZ)d;
            double newValue = (double)e.NewValue;
            // Example: a push of 1.1f arrives as 1.100000023841858, and the widened field holds
            // the same number, so the callback returns; a direct set of 1.1 differs, so the
            // callback stores 1.1f and invalidates.
            if (thisIntance.m_fWidth == newValue) return;
            thisIntance.m_fWidth = (float)newValue;
            thisIntance.InvalidateChart(0, "Width");
        }
        internal static void HeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeFloatXYZ thisIntance = (SizeFloatXYZ)d;
            double newValue = (double)e.NewValue;
            if (thisIntance.m_fHeight == newValue) return;
            thisIntance.m_fHeight = (float)newValue;
            thisIntance.InvalidateChart(0, "Height");
        }
        internal static void DepthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeFloatXYZ thisIntance = (SizeFloatXYZ)d;
            double newValue = (double)e.NewValue;
            if (thisIntance.m_fDepth == newValue) return;
            thisIntance.m_fDepth = (float)newValue;
            thisIntance.InvalidateChart(0, "Depth");
        }
        #endregion
        #region ValidateValueCallbacks
        /// <summary>
        /// Returns the value with negatives replaced by zero, still as a double, e.g. -0.5 gives
        /// 0.0; Height and Depth use identical copies.
        /// </summary>
        internal static object ValidateWidthValue(DependencyObject d, object value)
        {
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
        internal static object ValidateDepthValue(DependencyObject d, object value)
        {
            double toBeCoerced = (double)value;
            if (toBeCoerced < 0) toBeCoerced = 0;
            return toBeCoerced;
        }
        #endregion
        /// <summary>
        /// Casts to double because the properties are registered as double; a boxed float would not
        /// match that property type and SetCurrentValue would reject it.
        /// </summary>
        internal void RaiseDependenciesInternally()
        {
            SetCurrentValue(WidthProperty, (double)m_fWidth);
            SetCurrentValue(HeightProperty, (double)m_fHeight);
            SetCurrentValue(DepthProperty, (double)m_fDepth);
        }

        /// <summary>
        /// Gets or sets Width value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Width value. This is a dependency property.")]
        [DefaultValue((double)0)]
        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }
        /// <summary>
        /// Registered as double although the field is float, so callers and bindings see double
        /// values.
        /// </summary>
        public static readonly DependencyProperty WidthProperty = RegisterDependencyProperty<double, SizeFloatXYZ>("Width", 0, WidthPropertyChanged, ValidateWidthValue);
        /// <summary>
        /// Gets or sets Height value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Height value. This is a dependency property.")]
        [DefaultValue((double)0)]
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        public static readonly DependencyProperty HeightProperty = RegisterDependencyProperty<double, SizeFloatXYZ>("Height", 0, HeightPropertyChanged, ValidateHeightValue);
        /// <summary>
        /// Gets or sets depth value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets depth value. This is a dependency property.")]
        [DefaultValue((double)0)]
        public double Depth
        {
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }
        public static readonly DependencyProperty DepthProperty = RegisterDependencyProperty<double, SizeFloatXYZ>("Depth", 0, DepthPropertyChanged, ValidateDepthValue);

        /// <summary>
        /// Freezable cloning creates the empty instance here, before the property values are copied
        /// in through the change callbacks.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SizeFloatXYZ();
        }
    }
} // end of namespace
