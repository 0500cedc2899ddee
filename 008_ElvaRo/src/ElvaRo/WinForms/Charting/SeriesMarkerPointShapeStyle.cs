/*
 * Specializes the generic point shape style for series markers, with the shape set to a rectangle
 * by the owner constructor. The parameterless constructor passes a null owner to that constructor.
 * The full constructor widens its float sizes to double and hands every setting to the base.
 */
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    /// <summary>
    /// Shape style.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Shape style.")]
    public class SeriesMarkerPointShapeStyle : PointShapeStyleBase<SeriesMarkerPointShape>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesMarkerPointShapeStyle()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode
            owner)
            : base(owner)
        {
            // Set after the base constructor has run, so it replaces whatever shape the base
            // chose. The full constructor does not pass through here and keeps the shape it is
            // given.
            m_enumShape = SeriesMarkerPointShape.Rectangle;
            Init();
        }

        /// <summary>
        /// Empty; only the owner constructor calls it.
        /// </summary>
        void Init()
        {

        }
        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode owner, SeriesMarkerPointShape shape, Color color1, Color color2, Color color3,
            Color borderColor, float width, float height, float borderWidth, float angle, float bodyThickness,
            GradientFillPoint gradientFill, Direction linearGradientDirection, Image bitmapImage)
            : base(owner, shape, color1, color2, color3, borderColor, (double)width, (double)height, (double)borderWidth, (double)angle, (double)bodyThickness,
                  gradientFill, linearGradientDirection, bitmapImage)
        {
        }


    }
}
