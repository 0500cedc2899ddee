namespace ElvaRo.WinForms.Charting
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Point, double format.
    /// </summary>
    [Serializable()]
    [Description("Point, double format.")]
    public struct PointDouble2D
    {

        internal double m_X;

        internal double m_Y;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointDouble2D(double x, double y)
        {
            // Every constructor has to assign Tag as well, because a struct constructor must set
            // all fields.
            this.m_X = x;
            this.m_Y = y;
            this.Tag = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PointDouble2D(double x, double y, object tag)
        {
            this.m_X = x;
            this.m_Y = y;
            this.Tag = tag;
        }

        #region Properties (PUBLIC)

        /// <summary>
        /// X value.
        /// </summary>
        [Description("X value.")]
        public double X
        {
            get { return m_X; }
            set
            {
                m_X = value;
            }
        }

        /// <summary>
        /// Y value.
        /// </summary>
        [Description("Y value.")]
        public double Y
        {
            get { return m_Y; }
            set
            {
                m_Y = value;
            }
        }

        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        #endregion

        #region Conversions

        /// <summary>
        /// Conversion from native 2DPointDouble to PointDouble2D.
        /// </summary>
        internal PointDouble2D(ElvaRo.RenderingDefinitions.PointDouble2D point2D)
        {
            this.m_X = point2D.X;
            this.m_Y = point2D.Y;
            this.Tag = "";
        }

        #endregion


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
