using System;
using System.Windows.Media;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Series point with error tolerance.
    /// </summary>
    [Serializable()]
    [Description("Series point with error tolerance.")]
    public struct SeriesErrorPoint : IColorPointInt, IColoredPoint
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
        /// The color is kept as a packed int from ToArgb rather than as a Color, which keeps the
        /// struct compact. 0 is stored when no color is given.
        /// </summary>
        private int m_iColor;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        /// <summary>
        /// X amount to X-axis negative direction.
        /// </summary>
        [Description("X amount to X-axis negative direction.")]
        public double ErrorXMinus;
        /// <summary>
        /// X amount to X-axis positive direction.
        /// </summary>
        [Description("X amount to X-axis positive direction.")]
        public double ErrorXPlus;
        /// <summary>
        /// Y amount to Y-axis negative direction.
        /// </summary>
        [Description("Y amount to Y-axis negative direction.")]
        public double ErrorYMinus;
        /// <summary>
        /// Y amount to Y-axis positive direction.
        /// </summary>
        [Description("Y amount to Y-axis positive direction.")]
        public double ErrorYPlus;

        /// <summary>
        /// Color of this point.
        /// </summary>
        public Color PointColor
        {
            get
            {
                // Each read rebuilds the color from the packed int through ColorRD's A, R, G and B
                // channels. Use ColorInt where only the packed value is needed.
                ElvaRo.RenderingDefinitions.ColorRD rd = new ElvaRo.RenderingDefinitions.ColorRD(m_iColor);
                return Color.FromArgb(rd.A, rd.R, rd.G, rd.B);
            }
            // Only the packed int is kept, and the Color value itself is not stored.
            set { m_iColor = value.ToArgb(); }
        }
        /// <summary>
        /// The explicit implementation gives the raw packed int without building a Color.
        /// </summary>
        int IColorPointInt.ColorInt { get { return m_iColor; } }

        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="errorXMinus">X error amount towards X-axis negative direction.</param>
        /// <param name="errorXPlus">X error amount towards X-axis positive direction.</param>
        /// <param name="errorYMinus">Y error amount towards Y-axis negative direction.</param>
        /// <param name="errorYPlus">Y error amount towards Y-axis positive direction.</param>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus)
        {
            // A struct constructor must assign every field, so Tag and the color are set even when
            // they are not passed.
            X = x;
            Y = y;
            // Error amounts are stored as given, with no sign check. Minus and Plus are separate,
            // so a point can be asymmetric: Y = 5 with ErrorYMinus 1 and ErrorYPlus 2 spans 4 to
            // 7.
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = null;
            m_iColor = 0;
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="errorXMinus">X error amount towards X-axis negative direction.</param>
        /// <param name="errorXPlus">X error amount towards X-axis positive direction.</param>
        /// <param name="errorYMinus">Y error amount towards Y-axis negative direction.</param>
        /// <param name="errorYPlus">Y error amount towards Y-axis positive direction.</param>
        /// <param name="color">Point color.</param>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = null;
            // The color is stored in the same packed form the PointColor setter uses.
            m_iColor = color.ToArgb();
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="errorXMinus">X error amount towards X-axis negative direction.</param>
        /// <param name="errorXPlus">X error amount towards X-axis positive direction.</param>
        /// <param name="errorYMinus">Y error amount towards Y-axis negative direction.</param>
        /// <param name="errorYPlus">Y error amount towards Y-axis positive direction.</param>
        /// <param name="tag">Custom object, like string label.</param>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, object tag)
        {
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            // Tag holds whatever object is passed, including null.
            Tag = tag;
            m_iColor = 0;
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="errorXMinus">X error amount towards X-axis negative direction.</param>
        /// <param name="errorXPlus">X error amount towards X-axis positive direction.</param>
        /// <param name="errorYMinus">Y error amount towards Y-axis negative direction.</param>
        /// <param name="errorYPlus">Y error amount towards Y-axis positive direction.</param>
        /// <param name="tag">Custom object, like string label.</param>
        /// <param name="color">Point color.</param>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, object tag, Color color)
        {
            // This is the fullest form, since Tag and the color are both given.
            X = x;
            Y = y;
            ErrorXMinus = errorXMinus;
            ErrorXPlus = errorXPlus;
            ErrorYMinus = errorYMinus;
            ErrorYPlus = errorYPlus;
            Tag = tag;
            m_iColor = color.ToArgb();
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        public SeriesErrorPoint(double x, double y)
        {
            X = x;
            Y = y;
            // Error amounts default to 0 on both axes.
            ErrorXMinus = 0;
            ErrorXPlus = 0;
            ErrorYMinus = 0;
            ErrorYPlus = 0;
            Tag = null;
            // When x and y are 0, these field values match default(SeriesErrorPoint).
            m_iColor = 0;
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value</param>
        /// <param name="color">Point color.</param>
        public SeriesErrorPoint(double x, double y, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = 0;
            ErrorXPlus = 0;
            ErrorYMinus = 0;
            ErrorYPlus = 0;
            Tag = null;
            m_iColor = color.ToArgb();
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Custom object like string label.</param>
        public SeriesErrorPoint(double x, double y, object tag)
        {
            X = x;
            Y = y;
            ErrorXMinus = 0;
            ErrorXPlus = 0;
            ErrorYMinus = 0;
            ErrorYPlus = 0;
            Tag = tag;
            // With a Tag but no color given, the color stays 0, the same as when none is given.
            m_iColor = 0;
        }
        /// <summary>
        /// New instance of SeriesErrorPoint.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="tag">Custom object like string label.</param>
        /// <param name="color">Point color.</param>
        public SeriesErrorPoint(double x, double y, object tag, Color color)
        {
            X = x;
            Y = y;
            ErrorXMinus = 0;
            ErrorXPlus = 0;
            ErrorYMinus = 0;
            ErrorYPlus = 0;
            Tag = tag;
            m_iColor = color.ToArgb();
        }

        public override string ToString()
        {
            return "";
        }
    }
} // end of namespace
