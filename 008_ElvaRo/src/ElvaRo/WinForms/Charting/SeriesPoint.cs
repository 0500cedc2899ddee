/*
 * Holds one series point as X, Y, a tag and a color packed into an ARGB int, with no error
 * amounts. PointColor converts the packed color to and from System.Drawing.Color, and
 * IColorPointInt exposes the raw int.
 */
namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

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
        /// Packed ARGB. It is 0 when no color is passed, the same value that Color.Empty packs to.
        /// </summary>
        int m_iColor;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesPoint(double x, double y )
        {
            // All four fields are assigned here, as a struct constructor requires, so Tag and the
            // color get explicit defaults.
            this.X = x;
            this.Y = y;
            this.m_iColor = 0;
            this.Tag = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesPoint(double x, double y, System.Drawing.Color color )
        {
            this.X = x;
            this.Y = y;
            this.m_iColor = color.ToArgb();
            this.Tag = null;
        }        

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesPoint(double x, double y, object tag )
        {
            this.X = x;
            this.Y = y;
            this.m_iColor = 0;
            this.Tag = tag;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SeriesPoint( double x, double y, object tag, System.Drawing.Color color )
        {
            this.X = x;
            this.Y = y;
            this.m_iColor = color.ToArgb();
            this.Tag = tag;
        }

        /// <summary>
        /// Point color.
        /// </summary>
        public Color PointColor
        {
            get
            {
                // Unpacks the int through ColorRD into a new Color built from its four channels.
                ElvaRo.RenderingDefinitions.ColorRD color = new ElvaRo.RenderingDefinitions.ColorRD( m_iColor );
                return Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            set
            {
                m_iColor = value.ToArgb();
            }
        }

        /// <summary>
        /// An explicit member, so the raw int is reachable only through the interface.
        /// </summary>
        int IColorPointInt.ColorInt { get { return m_iColor; } }

        /// <summary>
        /// Convert to human readable string.
        /// </summary>
        public override string ToString()
        {
            string ret = "";

            return ret;
        }
    }
}
