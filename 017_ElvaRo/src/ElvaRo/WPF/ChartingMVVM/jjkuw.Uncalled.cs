// Out of the build: the first-commit class PointShapeStyleData of jjkuw.cs, moved here verbatim. Nothing in 017/018 uses it
// (008 holds its own copy), and it is written on TextureHolder and ColorTools, which no part declares.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Internal data of a point shape style.
    /// </summary>
    internal class PointShapeStyleData
    {
        /// <summary>
        /// The WPF Color fields mirror the ColorRD fields. Only the parameterless constructor fills
        /// them in. The other constructors leave them at default(Color) and do not sync them with
        /// the RD values.
        /// </summary>
        internal Color m_color1;
        internal Color m_color2;
        internal Color m_color3;
        internal double m_angle;
        internal double m_borderWidth;
        internal Color m_shadowColor;
        internal Shape m_shape;
        [NonSerialized]
        internal TextureHolder m_bitmapHolder;
        internal Color m_bitmapTintColor;
        internal int m_bitmapWidth;
        internal int m_bitmapHeight;
        /// <summary>
        /// Default size is 5 by 5 when a constructor does not supply one.
        /// </summary>
        internal double m_width = 5d;
        internal double m_height = 5d;
        [NonSerialized]
        internal ColorRD m_color1RD = ColorRD.White;
        [NonSerialized]
        internal ColorRD m_color2RD = ColorRD.Gray;
        [NonSerialized]
        internal ColorRD m_color3RD = ColorRD.Black;
        internal Direction m_gradientDirection = Direction.Down;
        internal GradientFillPoint m_gradientFill = GradientFillPoint.Edge;
        [NonSerialized]
        internal ColorRD m_shadowColorRD = ColorRD.FromArgb(128, ColorRD.Black);
        internal int m_bitmapAlpha = 255;
        [NonSerialized]
        internal ColorRD m_bitmapTintColorRD = ColorRD.White;
        internal bool m_showBorder = true;
        internal bool m_antialiasing = true;
        internal double m_sizeScale = 1d;

        public PointShapeStyleData()
        {
            m_color1 = ColorTools.ToWpfColor(m_color1RD);
            m_color2 = ColorTools.ToWpfColor(m_color2RD);
            m_color3 = ColorTools.ToWpfColor(m_color3RD);
        }

        public PointShapeStyleData(double width, double height, ColorRD color1, ColorRD color2, ColorRD color3, double angle,
            Direction gradientDirection, GradientFillPoint gradientFill, double borderWidth, ColorRD shadowColor, Shape shape,
            TextureHolder bitmapHolder, int bitmapAlpha, ColorRD bitmapTintColor, bool showBorder, bool antialiasing, double sizeScale)
        {
            m_width = width;
            m_height = height;
            m_color1RD = color1;
            m_color2RD = color2;
            m_color3RD = color3;
            m_angle = angle;
            m_gradientDirection = gradientDirection;
            m_gradientFill = gradientFill;
            m_borderWidth = borderWidth;
            m_shadowColorRD = shadowColor;
            m_shape = shape;
            m_bitmapHolder = bitmapHolder;
            m_bitmapAlpha = bitmapAlpha;
            m_bitmapTintColorRD = bitmapTintColor;
            m_showBorder = showBorder;
            m_antialiasing = antialiasing;
            m_sizeScale = sizeScale;
        }

        /// <summary>
        /// Values not passed here keep the field initializers: white, gray and black colors, border
        /// shown, antialiasing on, and scale 1.
        /// </summary>
        public PointShapeStyleData(ColorRD color1, GradientFillPoint gradientFill, Shape shape, double width, double height)
        {
            m_color1RD = color1;
            m_gradientFill = gradientFill;
            m_shape = shape;
            m_width = width;
            m_height = height;
        }
    }
}
