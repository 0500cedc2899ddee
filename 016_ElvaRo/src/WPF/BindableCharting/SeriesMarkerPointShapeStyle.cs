namespace ElvaRo.WPF.BindableCharting
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.ComponentModel;

    using RenderingDefinitions;
    using TypeConverters;

    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Shape style.")]
    public class SeriesMarkerPointShapeStyle : PointShapeStyleBase<SeriesMarkerPointShape>
    {
        #region Constructors

        /// <summary>
        /// Gives this type a Rectangle default shape and its own shape change handler.
        /// </summary>
        static SeriesMarkerPointShapeStyle()
        {
            PointShapeStyleBase<SeriesMarkerPointShape>.ShapeProperty.OverrideMetadata(typeof(SeriesMarkerPointShapeStyle), new PropertyMetadata(SeriesMarkerPointShape.Rectangle, new PropertyChangedCallback(ShapeChanged)));
        }

        public SeriesMarkerPointShapeStyle()
          : this(null)
        {
        }
        /// <summary>
        /// The field is set first and Init then copies it into ShapeProperty, so the field and the
        /// property agree from the start.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode owner)
          : base(owner)
        {
            m_enumShape = SeriesMarkerPointShape.Rectangle;
            Init();
        }

        /// <summary>
        /// Sizes, angle and thickness arrive as float and are widened to double for the base class.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode owner, SeriesMarkerPointShape shape, System.Windows.Media.Color color1, System.Windows.Media.Color color2, System.Windows.Media.Color color3, System.Windows.Media.Color borderColor, float width, float height, float borderWidth, 
            float angle, float bodyThickness, 
            GradientFillPoint gradientFill, Direction linearGradientDirection, System.Windows.Media.Imaging.BitmapFrame bitmapImage)
            : base(owner, shape, color1, color2, color3, borderColor, (double)width, (double)height, (double)borderWidth, (double)angle, (double)bodyThickness, gradientFill, linearGradientDirection, bitmapImage)
        {
            Init();
        }

        #endregion Constructors

        private void Init()
        {
            SetCurrentValue(ShapeProperty, m_enumShape);
        }
    }
}
