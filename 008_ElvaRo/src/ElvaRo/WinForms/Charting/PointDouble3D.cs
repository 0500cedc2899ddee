// PointDouble3D: the WinForms chart's public members take this type; the core's one is internal.
using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point 3D as double coordinates.
    /// </summary>
    [Serializable]
    [Description("Point 3D as double coordinates.")]
    public struct PointDouble3D
    {
        /// <summary>
        /// X-coordinate.
        /// </summary>
        [Description("X-coordinate.")]
        public double X;
 
        /// <summary>
        /// Y-coordinate.
        /// </summary>
        [Description("Y-coordinate.")]
        public double Y;
 
        /// <summary>
        /// Z-coordinate.
        /// </summary>
        [Description("Z-coordinate.")]
        public double Z;

        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [Description("Tag. Freely assignable object.")]
        public object Tag;
        
        // Constructors:
        public PointDouble3D(double newX, double newY, double newZ)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            // Tag is a reference field, so it must be set explicitly here; every field of a struct
            // has to be assigned before a constructor returns.
            Tag=null;
        }

        /// <summary>
        /// The Tag is stored as given and may be null. It travels with the point but takes no part
        /// in its coordinates.
        /// </summary>
        public PointDouble3D(double newX, double newY, double newZ, object newTag)
        {
            this.X = newX;
            this.Y = newY;
            this.Z = newZ;
            this.Tag = newTag;
        }
		/// <summary>
		/// Point with all coordinates NaN: "no point".
		/// </summary>
		public static PointDouble3D NaN
		{
			get { return new PointDouble3D(double.NaN, double.NaN, double.NaN); }
		}

		/// <summary>
		/// Same as <see cref="NaN"/>.
		/// </summary>
		public static PointDouble3D Empty
		{
			get { return NaN; }
		}

		/// <summary>
		/// Overrides the default ToString() Method.
		/// </summary>
        public override string ToString()
        {
        // Always returns an empty string, so coordinates never appear in debugger text or logs.
        return string.Empty;
        }
    }
}
