/*
 * Holds one data point of a series, with separate error amounts on each side of X and Y, an
 * optional tag and an optional color. The color is packed into an ARGB int. PointColor converts
 * that int to and from System.Drawing.Color, and the explicit IColorPointInt member hands out the
 * raw int. Every constructor assigns every field, using 0.0 errors, a null tag and color 0
 * wherever a value is not passed.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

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
        /// Packed ARGB produced by Color.ToArgb. Constructors store 0 when no color is given, and
        /// Color.Empty also packs to 0, so both cases hold the same value.
        /// </summary>
        int m_iColor;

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
        /// Coloring color of the point. Set to Color.Empty to disable colors.
        /// </summary>
        public Color PointColor
        {
            // Unpacks the int through ColorRD and builds a new Color from its alpha, red, green
            // and blue. The getter therefore returns a fresh value built from the channels, not
            // the instance that was assigned.
            get
            {
                ElvaRo.RenderingDefinitions.ColorRD color = new ElvaRo.RenderingDefinitions.ColorRD( m_iColor );
                return Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            // Assigning Color.Empty stores 0, the same value as a point built without a color.
            set { m_iColor = value.ToArgb(); }
        }

        /// <summary>
        /// An explicit interface member, reachable only through IColorPointInt. It returns the
        /// packed int without any conversion.
        /// </summary>
        int IColorPointInt.ColorInt { get { return m_iColor; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus )
        {
            // A struct constructor must assign every field. That is why each overload also sets
            // Tag and the color even when they are not among its parameters.
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = errorXMinus;
            this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = null;
            this.m_iColor = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, System.Drawing.Color color )
        {
            // Same as the first overload, except that the given color is packed with ToArgb.
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = errorXMinus;
            this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = null;
            this.m_iColor = color.ToArgb();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, object tag )
        {
            // Only the reference to the tag is stored, so copies of this struct share the same tag
            // object.
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = errorXMinus;
            this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = tag;
            this.m_iColor = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, double errorXMinus, double errorXPlus, double errorYMinus, double errorYPlus, object tag, System.Drawing.Color color )
        {
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = errorXMinus;
            this.ErrorXPlus = errorXPlus;
            this.ErrorYMinus = errorYMinus;
            this.ErrorYPlus = errorYPlus;
            this.Tag = tag;
            this.m_iColor = color.ToArgb();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y )
        {
            // The overloads without error amounts set all four errors to 0.0, so the point has no
            // error extent.
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = 0.0;
            this.ErrorXPlus = 0.0;
            this.ErrorYMinus = 0.0;
            this.ErrorYPlus = 0.0;
            this.Tag = null;
            this.m_iColor = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, System.Drawing.Color color )
        {
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = 0.0;
            this.ErrorXPlus = 0.0;
            this.ErrorYMinus = 0.0;
            this.ErrorYPlus = 0.0;
            this.Tag = null;
            this.m_iColor = color.ToArgb();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, object tag )
        {
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = 0.0;
            this.ErrorXPlus = 0.0;
            this.ErrorYMinus = 0.0;
            this.ErrorYPlus = 0.0;
            this.Tag = tag;
            this.m_iColor = 0;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesErrorPoint(double x, double y, object tag, System.Drawing.Color color )
        {
            this.X = x;
            this.Y = y;
            this.ErrorXMinus = 0.0;
            this.ErrorXPlus = 0.0;
            this.ErrorYMinus = 0.0;
            this.ErrorYPlus = 0.0;
            this.Tag = tag;
            this.m_iColor = color.ToArgb();
        }

        /// <summary>
        /// Convert to human readable string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            string ret = "";

            return ret;
        }
    }
}
