using System;

namespace ElvaRo.RenderingDefinitions {
   /// <summary>
   /// 2D double coordinate.
   /// </summary>
   /// <remarks>
   /// - Mimics the syntax of SharpDX Double2.
   /// </remarks>
   [Serializable]
   internal struct Double2 {
       public double X, Y;
       public Double2(double x, double y) {this.X = x; this.Y = y;}
       public static Double2 Zero { get { return new Double2(0, 0); } }
       public static implicit operator Double2(PointFloat p) { return new Double2(p.X, p.Y); }

       public double LengthSq { get {return X * X + Y * Y;} }
       public double LengthCityBlock {get {return Math.Abs(X) + Math.Abs(Y);}}
       public double Length { get { return Math.Sqrt(LengthSq); } }

       public override bool Equals(object obj) { return obj is Double2 && this == (Double2)obj; }
       public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
       public static bool operator == (Double2 left, Double2 right) {return left.X == right.X && left.Y == right.Y;}
       public static bool operator != (Double2 left, Double2 right) {return !(left == right);}
       public static Double2 operator +(Double2 left, Double2 right) { return new Double2(left.X + right.X, left.Y + right.Y); }
       public static Double2 operator -(Double2 left, Double2 right) { return new Double2(left.X - right.X, left.Y - right.Y); }
       public static Double2 operator *(Double2 left, Double2 right) { return new Double2(left.X * right.X, left.Y * right.Y); }
       public static Double2 operator *(Double2 src, double scalar) { return new Double2(src.X * scalar, src.Y * scalar); }
       public static Double2 operator /(Double2 left, Double2 right) { return new Double2(left.X / right.X, left.Y / right.Y); }
       public static Double2 operator /(Double2 src, double scalar) { return new Double2(src.X / scalar, src.Y / scalar); }
   }
}
