#region
using System;
using System.ComponentModel;
using SharpDX;
#endregion

namespace ElvaRo.WPF.ChartingMVVM
{
	#region Description
	/// <summary>
	/// Static tools for 3D handling. 
	/// </summary>
	[Description("Static tools for 3D handling.")]
	internal class RenderUtility3D
	#endregion Description
	{
		#region Const

		/// <summary>
		/// PI / 2 ~ 1.570796
		/// </summary>
		internal const float fPI2F = (float)(System.Math.PI / 2.0);

		/// <summary>
		/// PI / 2 .
		/// </summary>
		internal const double dPI2 = System.Math.PI / 2.0;

		internal const float fEpsilon = 0.01f;
		#endregion // Const

		#region Methods
		/// <summary>
		/// Calculates the maximal extent of rectangle in world space.
		/// This is used to size 2D objects in 3D space.
		/// </summary>
		/// <param name="r">Rectangle in world space.</param>
		/// <param name="dRotationDegrees">Rotation.</param>
		/// <param name="v">Axis.</param>
		/// <returns>Maximal extent of the rectangle.</returns>
		internal static float RectMaxExtent(ElvaRo.RenderingDefinitions.RectangleRD r, double dRotationDegrees, SharpDX.Vector2 v)
		{
			SharpDX.Vector2 axis = v;
			// The axis is rotated only for non-zero angles; RotationZ takes radians, hence the
			// conversion.
			if (dRotationDegrees != 0)
			{
				axis = SharpDX.Vector2.TransformCoordinate(v, SharpDX.Matrix.RotationZ((float)(dRotationDegrees * System.Math.PI / 180.0)));
			}

			// The two half-diagonals of the rectangle; the longer projection onto the axis is the
			// extent.
			SharpDX.Vector2 tln = new SharpDX.Vector2(r.Width, r.Height);
			SharpDX.Vector2 bln = new SharpDX.Vector2(r.Width, -r.Height);

			SharpDX.Vector2 proj1 = RenderUtility2D.Projection(tln, axis) * axis;
			SharpDX.Vector2 proj2 = RenderUtility2D.Projection(bln, axis) * axis;

			float d1 = proj1.Length();
			float d2 = proj2.Length();

			if (d1 > d2)
			{
				return d1;
			}

			return d2;
		}

		/// <summary>
		/// Finds the closest points of two line segments when they meet within both segments.
		/// </summary>
		/// <param name="p1">First segment start.</param>
		/// <param name="p2">First segment end.</param>
		/// <param name="p3">Second segment start.</param>
		/// <param name="p4">Second segment end.</param>
		/// <param name="pIntersect1">Intersection point.</param>
		/// <param name="pIntersect2">Intersection point.</param>
		/// <returns></returns>
		public static bool FindIntersection(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 pIntersect1, out Vector3 pIntersect2)
		{
			pIntersect1 = new Vector3();
			pIntersect2 = new Vector3();
			Vector3 A = p1;
			Vector3 B = p2;
			Vector3 C = p3;
			Vector3 D = p4;
			Vector3 E = A - C;
			Vector3 F = D - C;
			float a = F.LengthSquared();
			// float.Epsilon is the smallest positive float, so only exactly zero-length segments
			// are rejected.
			float epsilon = float.Epsilon;
			if (a < epsilon) // Second segment is a point
				return false;
			Vector3 G = B - A;
			if (G.LengthSquared() < epsilon)// First segment is a point
				return false;
			// The dot products are formed in double to reduce cancellation error when the segments
			// are nearly parallel.
			double H = (double)E.X * F.X + (double)E.Y * F.Y + (double)E.Z * F.Z;
			double I = (double)F.X * G.X + (double)F.Y * G.Y + (double)F.Z * G.Z;
			double J = (double)E.X * G.X + (double)E.Y * G.Y + (double)E.Z * G.Z;
			double K = (double)F.X * F.X + (double)F.Y * F.Y + (double)F.Z * F.Z;
			double L = ((double)G.X * G.X + (double)G.Y * G.Y + (double)G.Z * G.Z) * K - I * I;
			// A near-zero determinant means the segments are parallel and have no single closest
			// pair.
			if (System.Math.Abs(L) < epsilon)
				return false;
			double s = (H * I - J * K) / L;
			double t = (H + I * s) / K;
			// Closest points beyond either segment end count as no intersection.
			if (s < 0 || s > 1 || t < 0 || t > 1)
				return false;
			pIntersect1.X = (float)(A.X + s * G.X);
			pIntersect1.Y = (float)(A.Y + s * G.Y);
			pIntersect1.Z = (float)(A.Z + s * G.Z);

			pIntersect2.X = (float)(C.X + t * F.X);
			pIntersect2.Y = (float)(C.Y + t * F.Y);
			pIntersect2.Z = (float)(C.Z + t * F.Z);
			return true;
		}

		/// <summary>
		/// Calculates angle between lines. The result is in radians and is symmetric.
		/// </summary>
		/// <param name="v1">Line 1</param>
		/// <param name="v2">Line 2</param>
		/// <returns>Angle between lines in radians.</returns>
		internal static double LineAngle(SharpDX.Vector3 v1, SharpDX.Vector3 v2)
		{
			// The cosine is clamped against rounding past ±1; a zero-length vector divides by zero
			// and gives NaN, which is reported as 0.
			double d = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, (double)(SharpDX.Vector3.Dot(v1, v2) / (v1.Length() * v2.Length())))));

			// Guard against NaN.
			if (Double.IsNaN(d))
			{
				return 0;
			}
			return d;
		}
		#endregion // Methods
	}	
}
