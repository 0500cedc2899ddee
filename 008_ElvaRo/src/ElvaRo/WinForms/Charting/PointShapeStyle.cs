using System;
using System.Drawing;
using RD = ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Shape style.")]
    public class PointShapeStyle : PointShapeStyleBase<Shape>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PointShapeStyle(IChartNode owner, Shape shape,
            Color color1, Color color2, Color color3, Color borderColor,
            double width, double height, double borderWidth, double angle, double bodyThickness,
            GradientFillPoint gradientFill, Direction linearGradientDirection, System.Drawing.Image bitmapImage)
            : base(owner, shape,
            color1, color2, color3, borderColor,
            width, height, borderWidth, angle, bodyThickness,
            gradientFill, linearGradientDirection, bitmapImage)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointShapeStyle() : this(null)
        {
            // Define default shape.
            this.m_enumShape = ElvaRo.WinForms.Charting.Shape.Rectangle;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointShapeStyle(IChartNode parent) : base(parent)
        {
            // Define default shape.
            this.m_enumShape = ElvaRo.WinForms.Charting.Shape.Rectangle;
        }
    }
}
