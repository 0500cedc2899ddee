using System.Windows;

using ElvaRo.WPF.BindableCharting.SeriesPolar;


namespace ElvaRo.WPF.BindableCharting.SeriesSmith
{
    /// <summary>
    /// Point implementation for smith series.
    /// </summary>
    /// 
    public class SmithSeriesPoint : RoundSeriesPoint, IPointSmith, IPointRound
    {
        #region Dependency Properties
        /// <summary>
        /// The properties are registered under the names ImgValue and RealValue, which bindings
        /// must use, not the field names.
        /// </summary>
        public static readonly DependencyProperty ImgProperty =
            DependencyProperty.Register("ImgValue", typeof(double), typeof(SmithSeriesPoint), new PropertyMetadata(0.0));
        public static readonly DependencyProperty RealProperty =
            DependencyProperty.Register("RealValue", typeof(double), typeof(SmithSeriesPoint), new PropertyMetadata(0.0));
        /// <summary>
        /// Tag is registered separately on this type; both parts of the value default to 0.0 and
        /// Tag defaults to null.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(SmithSeriesPoint), new PropertyMetadata(null));



        /// <summary>
        /// Gets or sets imaginary part of value. This is a dependency property.
        /// </summary>
        public double ImgValue
        {
            get { return (double)GetValue(ImgProperty); }
            set { SetValue(ImgProperty, value); }
        }



        /// <summary>
        /// Gets or sets real part of value. This is a dependency property.
        /// </summary>
        public double RealValue
        {
            get { return (double)GetValue(RealProperty); }
            set { SetValue(RealProperty, value); }
        }



        /// <summary>
        /// Gets or sets tag of value. This is a dependency property.
        /// </summary>
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        #endregion

        #region Construction Methods



        /// <summary>
        /// Constructor for SmithSeriesPoint
        /// </summary>
        public SmithSeriesPoint()
            : base()
        {
            // NOP
        }
        #endregion



        #region Overrides

        /// <summary>
        /// Freezable cloning relies on this to create a SmithSeriesPoint.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new SmithSeriesPoint();
        }
        #endregion
    }
}
