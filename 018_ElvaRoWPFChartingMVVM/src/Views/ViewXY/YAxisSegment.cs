using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Drawing.Text;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Y-axis segment.
    /// </summary>
    [Serializable(), TypeConverter(typeof(GeneralTypeConverter)),
    Description("Y-axis segment.")]
    public class YAxisSegment : ChartNode
    {
        internal int m_iPixelHeight = 0;
        internal int m_iTop = 0;

        /// <summary>
        /// Gets or sets segment relative space. This is a dependency property.
        /// </summary>
        [DefaultValue(1.0), Description("Gets or sets segment relative space. This is a dependency property.")]
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// The default of 1.0 matches the initial m_dHeight, so both start out in agreement.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register(tastd.anfys(116), typeof(double), typeof(YAxisSegment), new PropertyMetadata(1.0, OnPropertyChanged));

        /// <summary>
        /// The axis index range is derived at run time and is not serialized with the segment.
        /// </summary>
        [NonSerialized]
        internal int m_iStartAxisIndex;
        [NonSerialized]
        internal int m_iEndAxisIndex;

        /// <summary>
        /// This field mirrors HeightProperty. OnPropertyChanged compares against it to skip updates
        /// that change nothing.
        /// </summary>
        internal double m_dHeight = 1;

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="YAxisSegment"/> object.
        /// </summary>
        public YAxisSegment()
        {
            Initialize();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="YAxisSegment"/> object with given owner chart.
        /// </summary>
        /// <param name="owner">The owner chart object.</param>
        public YAxisSegment(IChartNode owner)
            : base(owner)
        {
            Initialize();
        }

        #endregion

        #region Methods
        private void Initialize()
        {
            // SetCurrentValue pushes the mirrored height into the property without replacing any
            // binding or style value that may be set on it.
            this.SetCurrentValue(YAxisSegment.HeightProperty, m_dHeight);
        }
        #endregion


        internal static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            YAxisSegment apiProperties = (YAxisSegment)sender;
            double newValue = (double)e.NewValue;
            // An exact equality check means that setting the same height again does not trigger a
            // chart update.
            if (apiProperties.m_dHeight == newValue)
            {
                return;
            }
            apiProperties.m_dHeight = newValue;
            // The chart is asked to update only after the mirror field holds the new height, so
            // the update reads the current value.
            apiProperties.InvalidateChart(0U, null);
        }
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance. It is created without an owner and starts
            // with the default height.
            return new YAxisSegment();
        }
    }

    /// <summary>
    /// Represents a strongly typed collection of YAxisSegment objects.
    /// </summary>
    public class SegmentCollection : ChildObjectCollection<YAxisSegment>
    {
        public SegmentCollection()
        {
        }
    }

}
