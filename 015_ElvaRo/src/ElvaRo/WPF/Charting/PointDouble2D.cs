using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Point, double format.
    /// </summary>
    /// 
    [Serializable]
    [Description("Point, double format.")]
    public struct PointDouble2D
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal double m_X;
        internal double m_Y;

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
        /// 
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        /// <summary>
        /// Constructor.
        /// </summary>
        ///
        /// <param name="x">
        /// X value.
        /// </param>
        /// <param name="y">
        /// Y value.
        /// </param>
        public PointDouble2D(double x, double y) { this.X = x; this.Y = y; this.Tag = null; }
        /// <summary>
        /// Constructor.
        /// </summary>
        ///
        /// <param name="x">
        /// X value.
        /// </param>
        /// <param name="y">
        /// Y value.
        /// </param>
        /// <param name="tag">
        /// Tag. Freely assignable object.
        /// </param>
        public PointDouble2D(double x, double y, object tag) { this.X = x; this.Y = y; this.Tag = tag; }
        /// <summary>
        /// Converting from a rendering point sets Tag to a string instance rather than null, unlike
        /// the public constructors. Code that tests Tag for null will therefore treat converted
        /// points differently from ones built here.
        /// </summary>
        internal PointDouble2D(ElvaRo.RenderingDefinitions.PointDouble2D value) { this.X = value.X; this.Y = value.Y; this.Tag = ""; }

        /// <summary>
        /// Every point yields the same empty text. X, Y and Tag never appear, so this is no use for
        /// telling points apart in logs or bindings.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
}
