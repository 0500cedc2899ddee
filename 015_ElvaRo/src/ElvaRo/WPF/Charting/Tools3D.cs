/*
 * Static 3D geometry helpers: the extent of a rotated rectangle along a direction, the closest
 * points of two 3D segments, and the angle between two vectors. Every method reads only its
 * arguments and keeps no state.
 */
using System;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
	[Description( "Static tools for 3D handling.")]
	internal class Tools3D
	{
		// Constants
		internal const float HALFPI_F = 1.5707964f;
		internal const double HALFPI = 1.5707963267948966;
		internal const float MINBOXSIZE = (float)0.01; // Minimum size of box
		// end constants

		#region ComputeIntersectionLength

		internal static float ComputeIntersectionLength(RectangleRD rectangle, double angle, SharpDX.Vector2 ray)
		{
			SharpDX.Vector2 dir = ray;
			// Rotates the ray by the angle in degrees; a zero angle uses the ray unchanged.
			if (angle != 0d)
			{
				dir = SharpDX.Vector2.TransformCoordinate(ray, Matrix.RotationZ((float)(angle * System.Math.PI / 180d)));
			}
			// p and q are the rectangle's two diagonals, and the longer of their projections onto
			// dir is its extent in that direction. For a 4 by 2 rectangle at angle 0, ray (1,0)
			// gives 4 and ray (0,1) gives 2. A zero ray divides by zero.
			Vector2 p = new Vector2(rectangle.Width, rectangle.Height);
			Vector2 q = new Vector2(rectangle.Width, -rectangle.Height);
			Vector2 p2 = Vector2.Dot(p, dir) / Vector2.Dot(dir, dir) * dir;
			Vector2 q2 = Vector2.Dot(q, dir) / Vector2.Dot(dir, dir) * dir;
			float dp = p2.Length();
			float dq = q2.Length();
			return (dp > dq) ? dp : dq;
		}

		#endregion

		// Line segment intersection.
		public static bool LineIntersect(
			Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1,
			out Vector3 pnta, out Vector3 pntb
			)
		{
			pnta = new Vector3();
			pntb = new Vector3();

			// e2 runs along segment a and e1 along segment b, so the points are a0 + t1*e2 and b0
			// + t2*e1.
			Vector3 e0 = a0 - b0;
			Vector3 e1 = b1 - b0;
			float len_e1 = e1.LengthSquared();

			// float.Epsilon is the smallest positive float, so this check rejects only segments of
			// zero length.
			float epsilon = float.Epsilon;
			if (len_e1 < epsilon)
			{ 
				// e1 is zero
				return false;
			}

			Vector3 e2 = a1 - a0;
			float len_e2 = e2.LengthSquared();
			if (len_e2 < epsilon)
			{ 
				return false;
			}

			// The dot products are computed in double to limit rounding in det.
			double e0dote1 = (double)e0.X*e1.X + (double)e0.Y*e1.Y + (double)e0.Z*e1.Z;
			double e1dote2 = (double)e1.X*e2.X + (double)e1.Y*e2.Y + (double)e1.Z*e2.Z;
			double e0dote2 = (double)e0.X*e2.X + (double)e0.Y*e2.Y + (double)e0.Z*e2.Z;
			double len_e = (double)e1.X*e1.X + (double)e1.Y*e1.Y + (double)e1.Z*e1.Z;

			double det = ((double)e2.X*e2.X + (double)e2.Y*e2.Y + (double)e2.Z*e2.Z)*len_e - e1dote2*e1dote2;
			if (System.Math.Abs(det) < epsilon)
			{ 
				// parallel lines
				return false;
			}

			double t1, t2;
			// t1 and t2 give the points where the gap between the two lines is shortest. For skew
			// lines pnta and pntb differ, so a true result means both closest points lie within
			// their segments, not that the segments touch.
			t1 = (e0dote1*e1dote2 - e0dote2*len_e) / det;
			t2 = (e0dote1 + e1dote2*t1) / len_e;
			if ((0.0 > t1) || (1.0 < t1) || (0.0 > t2) || (1.0 < t2))
			{ 
				return false;
			}

			pnta.X = (float)(a0.X + t1 * e2.X); 
			pnta.Y = (float)(a0.Y + t1 * e2.Y); 
			pnta.Z = (float)(a0.Z + t1 * e2.Z);

			pntb.X = (float)(b0.X + t2 * e1.X); 
			pntb.Y = (float)(b0.Y + t2 * e1.Y); 
			pntb.Z = (float)(b0.Z + t2 * e1.Z);

			return true;
		}

		// Vector angle..
		internal static double Angle(Vector3 vec0, Vector3 vec1)
		{
			// The ratio can drift slightly beyond ±1 from rounding, so it is clamped before Acos. A
			// zero-length vector gives NaN, which returns 0.
			double ratio = Vector3.Dot(vec0, vec1) / (vec0.Length() * vec1.Length());
			double theta = System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, ratio)));
			if (double.IsNaN(theta)) return 0.0;
			// Radians, from 0 to pi.
			return theta;
		}

	}
}
