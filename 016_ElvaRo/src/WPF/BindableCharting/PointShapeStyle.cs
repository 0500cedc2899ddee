using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Shape style, usually gets its value(s) from parent and slots (for some parameters)
    /// </summary>
    [
        System.ComponentModel.TypeConverter(typeof(TypeConverters.GeneralTypeConverter)),
        System.Serializable,
        System.ComponentModel.Description("Shape style.")
    ]
    public class PointShapeStyle : PointShapeStyleBase<ElvaRo.WPF.BindableCharting.Shape>
    {
        #region Construction & Destruction

        /// <summary>
        /// Instance constructor
        /// </summary>
        public PointShapeStyle() : this(null)
        {
            Construct();
        }

        /// <summary>
        /// Instance constructor
        /// </summary>
        /// <param name="parent">Parent</param>
        public PointShapeStyle(IChartNode parent) : base(parent)
        {
            Construct();
        }

        /// <summary>
        /// Static constructor to suppress default value
        /// </summary>
        static PointShapeStyle()
        {
            // The static constructor runs once per type, which OverrideMetadata requires.
            // Rectangle becomes the Shape default only for PointShapeStyle, and the base
            // ShapeChanged callback is kept.
            PointShapeStyleBase<ElvaRo.WPF.BindableCharting.Shape>.ShapeProperty.OverrideMetadata(typeof(ElvaRo.WPF.BindableCharting.PointShapeStyle), new System.Windows.PropertyMetadata(
                ElvaRo.WPF.BindableCharting.Shape.Rectangle,
                new System.Windows.PropertyChangedCallback(PointShapeStyleBase<ElvaRo.WPF.BindableCharting.Shape>.ShapeChanged)));
        }
        #endregion

        #region Shape
        /// <summary>
        /// Every constructor calls this after its base constructor. It puts Rectangle into both the
        /// field and the Shape property.
        /// </summary>
        private void Construct()
        {
            // The field is assigned first so field and property hold the same shape once the
            // property is written.
            m_enumShape = ElvaRo.WPF.BindableCharting.Shape.Rectangle;

            // Suppress the default value for Shape so we don't need to store its value (as two values) in series styles
            this.SetCurrentValue(ShapeProperty, m_enumShape);
        }
        #endregion

        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="owner">Owner node</param>
        /// <param name="shape">Shape</param>
        /// <param name="color1">Color for lower half of gradient</param>
        /// <param name="color2">Color for upper half of gradient</param>
        /// <param name="color3">Color for middle of gradient</param>
        /// <param name="borderColor">Border color</param>
        /// <param name="width">Relative width, from 0.0 to 1.0</param>
        /// <param name="height">Relative height, from 0.0 to 1.0</param>
        /// <param name="borderWidth">Border width in pixels</param>
        /// <param name="angle">Angle in degrees</param>
        /// <param name="bodyThickness">Body thickness, from 0.0 to 1.0</param>
        /// <param name="gradientFill">Gradient fill</param>
        /// <param name="linearGradientDirection">Direction of a linear gradient</param>
        /// <param name="bitmapImage">BitmapFrame</param>
        public PointShapeStyle(
            IChartNode owner,
            Shape shape,
            System.Windows.Media.Color color1,
            System.Windows.Media.Color color2,
            System.Windows.Media.Color color3,
            System.Windows.Media.Color borderColor,
            double width,
            double height,
            double borderWidth,
            double angle,
            double bodyThickness,
            GradientFillPoint gradientFill,
            Direction linearGradientDirection,
            System.Windows.Media.Imaging.BitmapFrame bitmapImage) :
            base(owner, shape, color1, color2, color3, borderColor, width, height, borderWidth, angle, bodyThickness, gradientFill, linearGradientDirection, bitmapImage) { Construct(); m_enumShape = shape; this.SetCurrentValue(ShapeProperty, shape); }
    }
}
