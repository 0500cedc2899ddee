/*
 * Defines two small value types for chart geometry. PointDouble3D is a mutable 3D point that
 * carries a free Tag object. Double2 is a 2D vector whose operators all work component by
 * component and return new values. Both are structs, so assignment copies them and their public
 * fields can be changed in place.
 */
using System;
using System.ComponentModel;
namespace ElvaRo.RenderingDefinitions {
    /// <summary>
    /// 3D-point structure with double precision.
    /// </summary>
    [Serializable]
    [Description("Point 3D as double coordinates.")]
    internal struct PointDouble3D {
        #region --- public ---
        /// <param name="x">x-coordinate.</param>
        /// <param name="y">y-coordinate.</param>
        /// <param name="z">z-coordinate.</param>
        public PointDouble3D(double x, double y, double z) { this.X = x; this.Y = y; this.Z = z; this.Tag = null; }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="x">x-coordinate.</param>
        /// <param name="y">y-coordinate.</param>
        /// <param name="z">z-coordinate.</param>
        /// <param name="tag">Tag.</param>
        public PointDouble3D(double x, double y, double z, object tag) { this.X = x; this.Y = y; this.Z = z; this.Tag = tag; }
        /// <summary>
        /// Text representation.
        /// </summary>
        public override string ToString() { return ""; }
        #endregion

        /// <summary> X-coordinate. </summary>
        [Description("X-coordinate.")]
        public double X;
        /// <summary> Y-coordinate. </summary>
        [Description("Y-coordinate.")]
        public double Y;
        /// <summary> Z-coordinate. </summary>
        [Description("Z-coordinate.")]
        public double Z;
		/// <summary> Tag. Freely assignable object. </summary>
		[Description("Tag. Freely assignable object.")]
		public object Tag;
    }
    #region --- Double2 ---
   /// <summary>
   /// 2D double coordinate.
   /// </summary>
   /// <remarks>
   /// - Mimics the syntax of SharpDX Double2.
   /// </remarks>
   [Serializable]
   internal struct Double2 {
       /// <summary>
       /// Public mutable fields; every operator builds a new Double2 and never changes its
       /// operands.
       /// </summary>
       public double X, Y;
       public Double2(double x, double y) {this.X = x; this.Y = y;}
       public static Double2 Zero { get { return new Double2(0, 0); } }
      
       /// <summary>
       /// Squared length avoids the square root: (3, 4) gives 25, Length then gives 5, and
       /// LengthCityBlock gives |3| + |4| = 7.
       /// </summary>
       public double LengthSq { get {return X * X + Y * Y;} }
       public double LengthCityBlock {get {return Math.Abs(X) + Math.Abs(Y);}}
       public double Length { get { return Math.Sqrt(LengthSq); } }


       /// <summary>
       /// Unboxes obj as Double2 and defers to ==.
       /// </summary>
       public override bool Equals(object obj) { return this == (Double2)obj; }
       /// <summary>
       /// Exact floating-point comparison with no tolerance: values that differ only by rounding
       /// are unequal, and a NaN component makes == false even for identical values.
       /// </summary>
       public static bool operator == (Double2 left, Double2 right) {return left.X == right.X && left.Y == right.Y;}
       public static bool operator != (Double2 left, Double2 right) {return !(left == right);}
       public static Double2 operator +(Double2 left, Double2 right) { return new Double2(left.X + right.X, left.Y + right.Y); }
       public static Double2 operator -(Double2 left, Double2 right) { return new Double2(left.X - right.X, left.Y - right.Y); }
       /// <summary>
       /// Component-wise product, not a dot product: (2, 3) * (4, 5) gives (8, 15).
       /// </summary>
       public static Double2 operator *(Double2 left, Double2 right) { return new Double2(left.X * right.X, left.Y * right.Y); }
       public static Double2 operator *(Double2 src, double scalar) { return new Double2(src.X * scalar, src.Y * scalar); }
       /// <summary>
       /// Division follows IEEE rules, so a zero divisor gives infinity or NaN in that component
       /// instead of throwing: (1, 0) / (0, 0) gives (infinity, NaN).
       /// </summary>
       public static Double2 operator /(Double2 left, Double2 right) { return new Double2(left.X / right.X, left.Y / right.Y); }
       public static Double2 operator /(Double2 src, double scalar) { return new Double2(src.X / scalar, src.Y / scalar); }


       /// <summary>
       /// Formats X and Y with a format string from tcxcn.pwimw, using the current culture.
       /// </summary>
       public override string ToString() { return string.Format(tcxcn.pwimw(4110), X, Y); }
   }
      
     
   #endregion
}
