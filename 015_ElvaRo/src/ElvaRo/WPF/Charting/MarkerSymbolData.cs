/*
 * Holds the settings that describe one marker symbol: size, three fill colors with gradient
 * direction and fill point, angle, border width and color, shape, an optional bitmap with alpha,
 * tint and sizing options, antialiasing and body thickness. The ColorRD and bitmap fields are
 * marked NonSerialized, while each color also has an unmarked SWM.Color copy. The parameterless
 * constructor fills only the first three SWM.Color copies, from the default fill colors. The other
 * constructors set the rendering fields and leave every SWM.Color copy at its default value.
 */
using System;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using SWM = System.Windows.Media;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// The class is only for serialization/deserialization purposes. This class
    /// does not implement the IDispose/IDestroy interfaces.
    /// </summary>
    internal class MarkerSymbolData
    {
        internal double m_dWidth = 5;
        internal double m_dHeight = 5;
        [NonSerialized]
        internal ColorRD m_color1 = ColorRD.White;
        [NonSerialized]
        internal ColorRD m_color2 = ColorRD.Gray;
        [NonSerialized]
        internal ColorRD m_color3 = ColorRD.Black;
        internal double m_dAngle = 0;
        internal Direction m_enumLinearGradientDirection = Direction.Down;
        internal GradientFillPoint m_enumGradientFill = GradientFillPoint.Edge;
        internal double m_dBorderWidth = 0;
        [NonSerialized]
        internal ColorRD m_colorBorder = ColorRD.FromArgb(0x80, ColorRD.Black);
        /// <summary>
        /// Has no initializer, so the parameterless constructor leaves the shape at the enum's
        /// default value.
        /// </summary>
        internal Shape m_enumShape;
        [NonSerialized]
        internal IBitmapData m_bitmapImage = null;
        internal int m_iBitmapAlphaLevel = 255;
        [NonSerialized]
        internal ColorRD m_colorBitmapImageTint = ColorRD.White;
        internal bool m_bUseImageSize = true;
        internal SWM.Color m_color1UI;
        internal SWM.Color m_color2UI;
        internal SWM.Color m_color3UI;
        internal SWM.Color m_colorBorderUI;
        internal bool m_bAntialiasing = true;
        internal SWM.Color m_colorBitmapImageTintUI;
        /// <summary>
        /// The bitmap width and height are never set by any constructor here and stay 0 unless a
        /// caller assigns them.
        /// </summary>
        internal int m_iBitmapImageWidth;
        internal int m_iBitmapImageHeight;
        internal double m_dBodyThickness = 1;
        /// <summary>
        /// Only color1 to color3 are converted; the border and tint UI colors stay at
        /// default(SWM.Color) even though their ColorRD fields have initial values.
        /// </summary>
        public MarkerSymbolData()
        {
            m_color1UI = m_color1.ToPlatColor();
            m_color2UI = m_color2.ToPlatColor();
            m_color3UI = m_color3.ToPlatColor();
        }
        /// <summary>
        /// Copies every rendering setting from the arguments. The image reference is stored, not
        /// copied, and it is not released by this class.
        /// </summary>
        public MarkerSymbolData(double width, double height,
                                ElvaRo.RenderingDefinitions.ColorRD color1,
                                ElvaRo.RenderingDefinitions.ColorRD color2,
                                ElvaRo.RenderingDefinitions.ColorRD color3,
                                double angle,
                                Direction direction,
                                GradientFillPoint gradientFillPoint,
                                double borderWidth,
                                ElvaRo.RenderingDefinitions.ColorRD colorBorder,
                                Shape shape,
                                IBitmapData image,
                                int alphaLevel,
                                ElvaRo.RenderingDefinitions.ColorRD colorBitmapTint,
                                bool useImageSize,
                                bool useAA,
                                double bodyThickness)
        {
            m_dWidth = width;
            m_dHeight = height;
            m_color1 = color1;
            m_color2 = color2;
            m_color3 = color3;
            m_dAngle = angle;
            m_enumLinearGradientDirection = direction;
            m_enumGradientFill = gradientFillPoint;
            m_dBorderWidth = borderWidth;
            m_colorBorder = colorBorder;
            m_enumShape = shape;
            m_bitmapImage = image;
            m_iBitmapAlphaLevel = alphaLevel;
            m_colorBitmapImageTint = colorBitmapTint;
            m_bUseImageSize = useImageSize;
            m_bAntialiasing = useAA;
            m_dBodyThickness = bodyThickness;
        }
        /// <summary>
        /// Sets only color, fill point, shape and size. Every other field keeps its initializer,
        /// for example white and gray as color2 and color3, zero border width, alpha 255 and
        /// antialiasing on.
        /// </summary>
        public MarkerSymbolData(ColorRD color1, 
                                GradientFillPoint gradientFillPoint,
                                Shape shape, double width, double height)
        {
            m_color1 = color1;
            m_enumGradientFill = gradientFillPoint;
            m_enumShape = shape;
            m_dWidth = width;
            m_dHeight = height;
        }
    }

}
