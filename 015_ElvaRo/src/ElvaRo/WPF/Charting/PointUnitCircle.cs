using System;
using System.Windows;
using System.Windows.Media.Media3D;

using ElvaRo.WPF.Charting.TypeConverters;
using RenderingPointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("UnitCircle coordinate point.")]
    public class PointUnitCircle : PointRound, IPointUnitCircle
    {
        /// <summary>
        /// Point on the unit-circle chart; X and Y are cached in m_X and m_Y, and the dependency
        /// properties mirror them.
        /// </summary>
        public PointUnitCircle(IChartNode owner = null)
           : this(0, 0, owner) { }
        public PointUnitCircle(double X, double Y, IChartNode owner = null)
            : base(X, Y, owner) { }
        internal PointUnitCircle(PointFloat src) : this(src.X, src.Y) { }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        public override void SetValues(double X, double Y)
        {
            m_Y = Y;
            m_X = X;
            SyncDependencyProperties();
            OnPropertyChanged(this, this, 0u, null);
        }
        /// <summary>
        /// Copies only the coordinates from src; the owner of this point is kept.
        /// </summary>
        public void SetValues(PointUnitCircle src)
        {
            m_Y = src.m_Y;
            m_X = src.m_X;
            SyncDependencyProperties();
            OnPropertyChanged(this, this, 0u, null);
        }

        /// <summary>
        /// Same copy as SetValues but without notifying clients, so no redraw is triggered.
        /// </summary>
        internal void Init(PointUnitCircle src)
        {
            m_Y = src.m_Y;
            m_X = src.m_X;
            SyncDependencyProperties();
        }
        public override string ToString()
        {
            return m_X.ToString() + "; " + m_Y.ToString();
        }
        /// <summary>
        /// This overload separates with a comma, while ToString() uses a semicolon and a space.
        /// </summary>
        public string ToString(string format)
        {
            return m_X.ToString(format) + ", " + m_Y.ToString(format);
        }

        /// <summary>
        /// Reads through the dependency properties and narrows to float, so precision beyond single
        /// precision is lost.
        /// </summary>
        internal RenderingPointFloat ToPointFloat_Internal()
        {
            return new RenderingPointFloat((float)X, (float)Y);
        }

        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(PointUnitCircle), new PropertyMetadata(0.0, OnXPropertyChanged));
        internal static void OnXPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (PointUnitCircle)d;
            var value = (double)e.NewValue;
            // Equal values return early so a sync from the fields does not cause another redraw.
            if (pt.m_X == value)
            {
                return;
            }
            pt.m_X = value;
            pt.SetProperty(0u, null);

        }

        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(PointUnitCircle), new PropertyMetadata(0.0, OnYPropertyChanged));
        internal static void OnYPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pt = (PointUnitCircle)d;
            var value = (double)e.NewValue;
            if (pt.m_Y == value)
            {
                return;
            }
            pt.m_Y = value;
            pt.SetProperty(0u, null);
        }

        internal override void SyncDependencyProperties()
        {
            SetCurrentValue(XProperty, m_X);
            SetCurrentValue(YProperty, m_Y);
        }
        [Description("Gets or sets Y value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double Y
        {
            get
            {
                return (double)GetValue(YProperty);
            }
            set
            {
                SetValue(YProperty, value);
            }
        }
        [Description("Gets or sets X value. This is a dependency property.")]
        [DefaultValue(typeof(double), "0")]
        public double X
        {
            get
            {
                return (double)GetValue(XProperty);
            }
            set
            {
                SetValue(XProperty, value);
            }
        }
        protected override Freezable CreateInstanceCore()
        {
            return new PointUnitCircle();
        }
    }
}
