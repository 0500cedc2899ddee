using System;
using System.Windows.Media;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Fast, compact series point.
    /// </summary>
    [Serializable()]
    [Description("Fast, compact series point.")]
    public struct SeriesPoint : IColorPointInt, IColoredPoint
    {
        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public double X;
        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public double Y;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        /// <summary>
        /// The color is kept as a packed int from ToArgb to keep the struct compact. 0 is stored
        /// when no color is given.
        /// </summary>
        private int m_iColor;

        /// <summary>
        /// New instance of SeriesPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public SeriesPoint(double x, double y)
        {
            // A struct constructor must assign every field, so the color and Tag are set even when
            // they are not passed.
            X = x;
            Y = y;
            // new SeriesPoint(0, 0) equals default(SeriesPoint): zero fields, a null Tag and color
            // 0.
            m_iColor = 0;
            Tag = null;
        }
        /// <summary>
        /// New instance of SeriesPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Point color.</param>
        public SeriesPoint(double x, double y, Color color)
        {
            X = x;
            Y = y;
            m_iColor = color.ToArgb();
            Tag = null;
        }
        /// <summary>
        /// New instance of SeriesPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Custom object like string label.</param>
        public SeriesPoint(double x, double y, object tag)
        {
            X = x;
            Y = y;
            m_iColor = 0;
            Tag = tag;
        }
        /// <summary>
        /// New instance of SeriesPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Custom object like string label.</param>
        /// <param name="color">Point color.</param>
        public SeriesPoint(double x, double y, object tag, Color color)
        {
            X = x;
            Y = y;
            m_iColor = color.ToArgb();
            Tag = tag;
        }

        /// <summary>
        /// Color of this point.
        /// </summary>
        public Color PointColor
        {
            get
            {
                // Each read rebuilds the color from the packed int through ColorRD's A, R, G and B
                // channels.
                ElvaRo.RenderingDefinitions.ColorRD rd = new ElvaRo.RenderingDefinitions.ColorRD(m_iColor);
                return Color.FromArgb(rd.A, rd.R, rd.G, rd.B);
            }
            set { m_iColor = value.ToArgb(); }
        }
        /// <summary>
        /// The explicit implementation gives the raw packed int without building a Color.
        /// </summary>
        int IColorPointInt.ColorInt { get { return m_iColor; } }

        public override string ToString()
        {
            return "";
        }
    }
} // end of namespace
