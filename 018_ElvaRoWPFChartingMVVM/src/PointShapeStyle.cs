using System;
using System.ComponentModel;
using System.Windows;
using System.Resources;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Shape style.")]
    public class PointShapeStyle : PointShapeStyleBase<Shape>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PointShapeStyle()
            : this(null)
        {
            onConstruct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">Parent node</param>
        public PointShapeStyle(IChartNode parent)
            : base(parent)
        {
            onConstruct();
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static PointShapeStyle()
        {
            // This overrides the Shape default to Rectangle for PointShapeStyle only. The static
            // constructor runs once, before the first instance is made.
            ShapeProperty.OverrideMetadata(typeof(PointShapeStyle), new PropertyMetadata(Shape.Rectangle, OnShapeChanged));
        }

        void onConstruct()
        {
            // Field and property are set together so the stored shape matches Shape.
            m_enumShape = Shape.Rectangle;
            // SetCurrentValue keeps an existing binding on Shape.
            SetCurrentValue(ShapeProperty, m_enumShape);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner object</param>
        /// <param name="shape">Shape</param>
        /// <param name="color1">Color 1</param>
        /// <param name="color2">Color 2</param>
        /// <param name="color3">Color 3</param>
        /// <param name="borderColor">Border color</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        /// <param name="borderWidth">Border width</param>
        /// <param name="angle">angle</param>
        /// <param name="bodyThickness">Body thickness</param>
        /// <param name="gradientFill">Gradient fill</param>
        /// <param name="linearGradientDirection">Direction of gradient</param>
        /// <param name="bitmapImage">Bitmap image</param>
        public PointShapeStyle(IChartNode owner, Shape shape, Color color1, Color color2, Color color3, Color borderColor, double width, double height, double borderWidth, double angle, double bodyThickness, GradientFillPoint gradientFill, Direction linearGradientDirection, BitmapFrame bitmapImage)
            : base(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage)
        {
            onConstruct();
            m_enumShape = shape;
            SetCurrentValue(ShapeProperty, shape);
        }
    }
}
