/*
 * Defines a shape style for series markers by fixing PointShapeStyleBase to the
 * SeriesMarkerPointShape shape set; storage and behavior come from that base. The parameterless
 * constructor passes a null owner to the owner constructor, which sets Rectangle as the default
 * marker shape. The full constructor sends every setting to the base, widening width, height and
 * angle from float to double on the way.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    [Serializable]
    [System.ComponentModel.Description("Shape style.")]
    public class SeriesMarkerPointShapeStyle : PointShapeStyleBase<SeriesMarkerPointShape>
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal int themeColorIndex;

        public SeriesMarkerPointShapeStyle()
            : this(null)
        {
        }

        public SeriesMarkerPointShapeStyle(IChartNode owner) : base(owner)
        {
            // Set after the base constructor has run, so Rectangle is the shape that both short
            // constructors leave in place; the full constructor uses its shape argument instead.
            m_enumShape = SeriesMarkerPointShape.Rectangle;
            Initialize();
        }

        private void Initialize()
        {

        }

        /// <summary>
        /// The full constructor does not go through the owner constructor, so neither the Rectangle
        /// default nor Initialize runs on this path.
        /// </summary>
        public SeriesMarkerPointShapeStyle(IChartNode owner,
                                           SeriesMarkerPointShape shape,
                                           System.Windows.Media.Color color1,
                                           System.Windows.Media.Color color2,
                                           System.Windows.Media.Color color3,
                                           System.Windows.Media.Color borderColor,
                                           float width,
                                           float height,
                                           float borderWidth,
                                           float angle,
                                           float bodyThickness,
                                           GradientFillPoint gradientFill,
                                           Direction linearGradientDirection,
                                           BitmapFrame bitmapImage)
            : base(owner,
                   shape,
                   color1,
                   color2,
                   color3,
                   borderColor,
                   (double)width,
                   (double)height,
                   borderWidth,
                   (double)angle,
                   bodyThickness,
                   gradientFill,
                   linearGradientDirection,
                   bitmapImage)
        {
        }
    }
}
