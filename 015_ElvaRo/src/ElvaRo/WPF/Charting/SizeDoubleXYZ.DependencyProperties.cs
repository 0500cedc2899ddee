// SizeDoubleXYZ: the dependency-property form that the 3D views call (SetCurrentValue(SizeDoubleXYZ.WidthProperty,
// ...) in PointStyle3D, PointStyleBasic3D, View3DBase).
using ElvaRo.WPF.Charting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// 3D size.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D size.")]
    public class SizeDoubleXYZ : ChartNode
    {
        /// <summary>
        /// Fields mirror the Width, Height and Depth dependency properties, and the change
        /// callbacks keep them in step.
        /// </summary>
        internal double m_dWidth;
        internal double m_dHeight;
        internal double m_dDepth;

        /// <summary>
        /// New instance of SizeDoubleXYZ.
        /// </summary>
        /// <param name="owner">Owner object in hierarchy. Null if none.</param>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        /// <param name="depth">Depth value.</param>
        public SizeDoubleXYZ(IChartNode owner, double width, double height, double depth) : base(owner)
        {
            // Both public constructors pass through here, and the ownerless one passes null.
            // Negative input is raised to 0. For example, (2, -1, 4) is stored as (2, 0, 4).
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            if (depth < 0) depth = 0;
            m_dWidth = width;
            m_dHeight = height;
            m_dDepth = depth;
            // The fields are set before this push, so the callbacks it fires see equal values and
            // raise no change notice during construction.
            RaiseDependenciesInternally();
        }
        /// <summary>
        /// New instance of SizeDoubleXYZ. 
        /// </summary>
        /// <param name="width">Width value.</param>
        /// <param name="height">Height value.</param>
        /// <param name="depth">Depth value.</param>
        public SizeDoubleXYZ(double width, double height, double depth) : this(null, width, height, depth)
        {
        }
        /// <summary>
        /// New instance of SizeDoubleXYZ.
        /// </summary>
        public SizeDoubleXYZ()
        {
            // No push is needed here, because 0 already matches the registered defaults of all
            // three properties.
            m_dWidth = 0;
            m_dHeight = 0;
            m_dDepth = 0;
        }
        static SizeDoubleXYZ()
        {
        }
        /// <summary>
        /// Releases the depending objects attached to this object. Should only be invoked by owner object's Dispose method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This type holds no resources of its own, so all release work is in the base.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets value(s) to the members of this object.
        /// </summary>
        public void SetValues(double width, double height, double depth)
        {
            // All three fields are written before the push so that its callbacks stay silent. The
            // call below then reports the update once, even if nothing changed.
            if (width < 0) width = 0;
            m_dWidth = width;
            if (height < 0) height = 0;
            m_dHeight = height;
            if (depth < 0) depth = 0;
            m_dDepth = depth;
            RaiseDependenciesInternally();
            OnPropertyChanged(this, this, 0, "");
        }
        public override string ToString()
        {
            return "";
        }
        #region DependencyPropertyChangedCallbacks
        internal static void WidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeDoubleXYZ thisIntance = (SizeDoubleXYZ)d;
            double newValue = (double)e.NewValue;
            // Equal values return early, which keeps a push from RaiseDependenciesInternally from
            // being reported a second time.
            if (thisIntance.m_dWidth == newValue) return;
            thisIntance.m_dWidth = newValue;
            thisIntance.SetProperty(0, null);
        }
        internal static void HeightPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeDoubleXYZ thisIntance = (SizeDoubleXYZ)d;
            double newValue = (double)e.NewValue;
            if (thisIntance.m_dHeight == newValue) return;
            thisIntance.m_dHeight = newValue;
            thisIntance.SetProperty(0, null);
        }
        internal static void DepthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SizeDoubleXYZ thisIntance = (SizeDoubleXYZ)d;
            double newValue = (double)e.NewValue;
            if (thisIntance.m_dDepth == newValue) return;
            thisIntance.m_dDepth = newValue;
            thisIntance.SetProperty(0, null);
        }
        #endregion
        #region ValidateValueCallbacks
        internal static object ValidateWidthValue(DependencyObject d, object value)
        {
            // Negative values become 0, so -0.5 gives 0. NaN passes through, since NaN < 0 is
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
        internal static object ValidateDepthValue(DependencyObject d, object value)
        {
            double toBeCoerced = (double)value;
            if (toBeCoerced < 0) toBeCoerced = 0;
            return toBeCoerced;
        }
        #endregion
        internal void RaiseDependenciesInternally()
        {
            // SetCurrentValue leaves an existing binding on each property in place rather than
            // replacing it.
            SetCurrentValue(WidthProperty, m_dWidth);
            SetCurrentValue(HeightProperty, m_dHeight);
            SetCurrentValue(DepthProperty, m_dDepth);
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
        public static readonly DependencyProperty WidthProperty = RegisterDependencyProperty<double, SizeDoubleXYZ>("Width", 0, WidthPropertyChanged, ValidateWidthValue);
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
        public static readonly DependencyProperty HeightProperty = RegisterDependencyProperty<double, SizeDoubleXYZ>("Height", 0, HeightPropertyChanged, ValidateHeightValue);
        /// <summary>
        /// Gets or sets Depth value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Depth value. This is a dependency property.")]
        [DefaultValue(0)]
        public double Depth
        {
            get { return (double)GetValue(DepthProperty); }
            set { SetValue(DepthProperty, value); }
        }
        public static readonly DependencyProperty DepthProperty = RegisterDependencyProperty<double, SizeDoubleXYZ>("Depth", 0, DepthPropertyChanged, ValidateDepthValue);

        protected override Freezable CreateInstanceCore()
        {
            // Clones start without an owner. Freezable copying then sets the property values, and
            // the callbacks fill the fields.
            return new SizeDoubleXYZ();
        }
    }
} // end of namespace
