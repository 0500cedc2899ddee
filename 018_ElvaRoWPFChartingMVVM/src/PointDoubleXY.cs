using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Xaml;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Defines XY point.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter)), Description("XY point.")]
    public class PointDoubleXY : ChartNode
    {
        #region Constructor

        /// <summary>Creates new XY point.</summary>
        public PointDoubleXY(IChartNode owner, double x, double y) : base(owner) 
        {
            m_dX = x;
            m_dY = y;

            // Syncs the dependency properties to the given coordinates; the callbacks see equal
            // fields and do not invalidate.
            UpdateDPValues();
        }

        /// <summary>Creates new XY point.</summary>
        public PointDoubleXY(double x, double y)
        {
            m_dX = x;
            m_dY = y;

            UpdateDPValues();
        }

        /// <summary>Creates new XY point.</summary>
        public PointDoubleXY()
        {
            // No sync is needed here because the dependency property defaults are already 0.
            m_dX = 0;
            m_dY = 0;
        }
        #endregion Constructor

        /// <summary>Disposes resources of this object.</summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets both coordinates with a single chart notification instead of one invalidation per
        /// coordinate.
        /// </summary>
        public void SetValues(double x, double y)
        {
            m_dX = x;
            m_dY = y;

            UpdateDPValues();
            ChildPropertyChanged(this, this, 0, "");
        }

        /// <summary>Returns an empty string.</summary>
        public override string ToString()
        {
            return "";
        }

        #region Dependency Properties

        /// <summary>Dependency property for property X</summary>
        public readonly static DependencyProperty XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(PointDoubleXY),
            new PropertyMetadata((double)0, new PropertyChangedCallback(XChanged)));
        /// <summary>Dependency property for property Y</summary>
        public readonly static DependencyProperty YProperty = DependencyProperty.Register(nameof(Y), typeof(double), typeof(PointDoubleXY),
            new PropertyMetadata((double)0, new PropertyChangedCallback(YChanged)));

        internal static void XChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointDoubleXY p = (PointDoubleXY)d;
            double newV = (double )e.NewValue;
            // The equality guard ignores echoes from UpdateDPValues. Because NaN never equals NaN,
            // a NaN value always invalidates.
            if (newV == p.m_dX)
                return;

            p.m_dX = newV;
            p.InvalidateChart();
        }
        internal static void YChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointDoubleXY p = (PointDoubleXY)d;
            double newV = (double)e.NewValue;
            if (newV == p.m_dY)
                return;

            p.m_dY = newV;
            p.InvalidateChart();
        }

        internal void UpdateDPValues()
        {
            // Keeps any binding on X or Y active while pushing the field values.
            SetCurrentValue(XProperty, m_dX);
            SetCurrentValue(YProperty, m_dY);
        }

        /// <summary>Gets or sets X value. This is a dependency property.</summary>
        [Description("Gets or sets X value. This is a dependency property.")]
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set {  SetValue(XProperty, value); }
        }
        /// <summary>Gets or sets Y value. This is a dependency property.</summary>
        [Description("Gets or sets Y value. This is a dependency property.")]
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }
        #endregion

        #region Freezable

        /// <summary>Implements Freezable.CreateInstanceCore.</summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointDoubleXY();
        }

        #endregion Freezable
        /// <summary>
        /// Internal backing values; writing them directly skips the dependency property sync and
        /// the chart refresh.
        /// </summary>
        internal double m_dX;
        internal double m_dY;
    }
}
