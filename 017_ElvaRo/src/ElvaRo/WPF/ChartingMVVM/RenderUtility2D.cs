using System;
using System.ComponentModel;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Static tools for 2D handling. 
	/// </summary>
	[Description("Static tools for 2D handling.")]
	internal class RenderUtility2D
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

		#endregion // Const

		#region 2D Text operations

		/// <summary>
		/// Rotates the aligned point around the given point and translates it there.
		/// </summary>
		/// <param name="size"></param>
		/// <param name="p"></param>
		/// <param name="origin"></param>
		/// <param name="alignmentHorizontal"></param>
		/// <param name="alignmentVertical"></param>
		/// <param name="dRotation"></param>
		/// <param name="pixelOffset"></param>
		/// <param name="pTransformed"></param>
		/// <param name="pOrigin01"></param>
		internal static void PointRotate(
			ElvaRo.RenderingDefinitions.SizeFloat size,
			ElvaRo.RenderingDefinitions.PointFloat p,
			ElvaRo.RenderingDefinitions.PointFloat origin,
			AlignmentHorizontal alignmentHorizontal,
			AlignmentVertical alignmentVertical,
			double dRotation,
			int pixelOffset,
			out ElvaRo.RenderingDefinitions.PointFloat pTransformed,
			out ElvaRo.RenderingDefinitions.PointFloat pOrigin01)
		{
			float w = size.Width;
			float h = size.Height;

			// Degrees are converted to radians and negated, so a positive angle turns the opposite
			// way to RotationZ's positive direction.
			float dRotationRD = -(float)(System.Math.PI / 180.0 * dRotation);
			SharpDX.Vector2 ov = new SharpDX.Vector2(p.X, p.Y);

			SharpDX.Vector2 op;

			// op is the anchor offset from the rotation pivot before rotation; for Left with
			// origin.X 0.5 and width 100 it is -50 + pixelOffset.
			if (alignmentHorizontal == AlignmentHorizontal.Left)
			{
				pOrigin01.X = 0;
				op.X = -origin.X * w + pixelOffset;
			}
			else if (alignmentHorizontal == AlignmentHorizontal.Center)
			{
				pOrigin01.X = .5f;
				op.X = -origin.X * w + w / 2;
			}
			else // Right
			{
				pOrigin01.X = 1;
				op.X = (1 - origin.X) * w - pixelOffset;
			}

			if (alignmentVertical == AlignmentVertical.Top)
			{
				pOrigin01.Y = 0;
				op.Y = -origin.Y * h + pixelOffset;
			}
			else if (alignmentVertical == AlignmentVertical.Center)
			{
				pOrigin01.Y = .5f;
				op.Y = -origin.Y * h + h / 2;
			}
			else // Bottom
			{
				pOrigin01.Y = 1;
				op.Y = (1 - origin.Y) * h - pixelOffset;
			}

			SharpDX.Matrix tm = SharpDX.Matrix.RotationZ(dRotationRD) * SharpDX.Matrix.Translation(ov.X, ov.Y, 0);
			op = SharpDX.Vector2.TransformCoordinate(op, tm);

			// Rounds half up by adding 0.5 and truncating; for negative coordinates truncation
			// goes toward zero, so -2.7 becomes -2.
			pTransformed = new ElvaRo.RenderingDefinitions.PointFloat((int)((op.X) + .5f), (int)((op.Y) + .5f));
		}



		#endregion // 2D Text operations


		#region Miscellaneous

		/// <summary>
		/// Determines the projection of one vector on another. 
		/// </summary>
		/// <param name="a">The vector.</param>
		/// <param name="n">The vector on which the projection is required.</param>
		/// <returns></returns>
		internal static float Projection(SharpDX.Vector2 a, SharpDX.Vector2 n)
		{
			// A zero-length n divides by zero and yields NaN or infinity.
			return SharpDX.Vector2.Dot(a, n) / SharpDX.Vector2.Dot(n, n);
		}


		/// <summary>
		/// Converts vector coordinates into PointFloat array. 
		/// </summary>
		/// <param name="s">Asource array of vectors.</param>
		/// <returns>Destination array of PointFloat structures.</returns>
		internal static ElvaRo.RenderingDefinitions.PointFloat[] Convert(SharpDX.Vector2[] s)
		{
			if (s == null)
			{
				return null;
			}

			int iLength = s.Length;
			ElvaRo.RenderingDefinitions.PointFloat[] pf = new ElvaRo.RenderingDefinitions.PointFloat[iLength];
			for (int i = 0; i < iLength; ++i)
			{
				pf[i].X = s[i].X;
				pf[i].Y = s[i].Y;
			}

			return pf;
		}        
		
		
		#region Triangles       

        /// <summary>
		/// Tells if the screen coordinates are inside the triangle p0: x, y, z0; p1: x1, y1, z1; and p2.
		/// The screen coordinates are considered 3D coordinates. 
		/// </summary>
		/// <param name="pp0">Triangle point 0</param>
		/// <param name="pp1">Triangle point 1</param>
		/// <param name="pp2">Triangle point 2</param>
		/// <param name="pScreen">Point on the screen.</param>
		/// <returns>True if the screen coordinates are inside the triangle, otherwise false.</returns>
		internal static bool TriangleContainsPoint(SharpDX.Vector3 pp0, SharpDX.Vector3 pp1, SharpDX.Vector3 pp2, SharpDX.Vector3 pScreen)
		{
			float x = pScreen.X;
			float y = pScreen.Y;

			float s0 = (x - pp0.X) * (pp1.Y - pp0.Y) - (y - pp0.Y) * (pp1.X - pp0.X);
			float s1 = (x - pp1.X) * (pp2.Y - pp1.Y) - (y - pp1.Y) * (pp2.X - pp1.X);
			float s2 = (x - pp2.X) * (pp0.Y - pp2.Y) - (y - pp2.Y) * (pp0.X - pp2.X);

			// The point is inside when all three edge cross products share a sign, so either
			// winding order works; points on an edge give zero and count as outside.
			return (s0 * s1 > 0) && (s0 * s2 > 0);
		}

		/// <summary>
		/// Tells if the screen coordinates are inside the triangle p0: x, y, z0; p1: x1, y1, z1; and p2.
		/// The screen coordinates are considered to have the size iCorners x iCorners pixels. 
		/// </summary>
		/// <param name="pp0">Triangle point 0</param>
		/// <param name="pp1">Triangle point 1</param>
		/// <param name="pp2">Triangle point 2</param>
		/// <param name="pScreen">Point on the screen.</param>
		/// <param name="iCorners">Pick height.</param>
		/// <returns>True if the screen coordinates are inside the triangle, otherwise false.</returns>
		internal static bool TriangleContainsPoint(SharpDX.Vector3 pp0, SharpDX.Vector3 pp1, SharpDX.Vector3 pp2, SharpDX.Vector3 pScreen, float iCorners)
		{
			// Each vertex is pushed away from the centroid by iCorners on every axis, enlarging
			// the triangle so near misses still hit.
			if (iCorners != 0)
			{
				SharpDX.Vector3 pc;
				pc.X = (pp0.X + pp1.X + pp2.X) / 3;
				pc.Y = (pp0.Y + pp1.Y + pp2.Y) / 3;
				pc.Z = (pp0.Z + pp1.Z + pp2.Z) / 3;

				if (pp0.X < pc.X)
				{
					pp0.X -= iCorners;
				}
				else
				{
					pp0.X += iCorners;
				}

				if (pp0.Y < pc.Y)
				{
					pp0.Y -= iCorners;
				}
				else
				{
					pp0.Y += iCorners;
				}

				if (pp0.Z < pc.Z)
				{
					pp0.Z -= iCorners;
				}
				else
				{
					pp0.Z += iCorners;
				}

				if (pp1.X < pc.X)
				{
					pp1.X -= iCorners;
				}
				else
				{
					pp1.X += iCorners;
				}

				if (pp1.Y < pc.Y)
				{
					pp1.Y -= iCorners;
				}
				else
				{
					pp1.Y += iCorners;
				}

				if (pp1.Z < pc.Z)
				{
					pp1.Z -= iCorners;
				}
				else
				{
					pp1.Z += iCorners;
				}

				if (pp2.X < pc.X)
				{
					pp2.X -= iCorners;
				}
				else
				{
					pp2.X += iCorners;
				}

				if (pp2.Y < pc.Y)
				{
					pp2.Y -= iCorners;
				}
				else
				{
					pp2.Y += iCorners;
				}

				if (pp2.Z < pc.Z)
				{
					pp2.Z -= iCorners;
				}
				else
				{
					pp2.Z += iCorners;
				}
			}
			return TriangleContainsPoint(pp0, pp1, pp2, pScreen);
		}

		#endregion // Triangles

		/// <summary>
		/// Converts quad vertices to line vertices. 
		/// </summary>
		/// <param name="source">Input vertices</param>
		/// <returns>Output vertices</returns>
		internal static ElvaRo.RenderingDefinitions.PointFloat[] ConvertQuadsToLines(ElvaRo.RenderingDefinitions.PointFloat[] source)
		{
			if (source == null)
			{
				return null;
			}

			int len = source.Length;
			if (len == 0)
			{
				return new ElvaRo.RenderingDefinitions.PointFloat[0];
			}
			else if (len == 1)
			{
				// A single point cannot form a segment and is returned as a one-element copy.
				return new ElvaRo.RenderingDefinitions.PointFloat[1] { source[0] };
			}
			else
			{
				// Each neighbouring pair becomes one segment, so N points give 2(N-1) vertices;
				// four points give six.
				int n = len - 1;
				ElvaRo.RenderingDefinitions.PointFloat[] vertices = new ElvaRo.RenderingDefinitions.PointFloat[n * 2];
				for (int i = 0; i < n; ++i)
				{
					vertices[i * 2] = source[i];
					vertices[i * 2 + 1] = source[i + 1];
				}

				return vertices;
			}
		}

		/// <summary>
		/// Converts quad vertices to line vertices. 
		/// </summary>
		/// <param name="source">Input vertices</param>
		/// <returns>Output vertices</returns>
		internal static int[] ConvertQuadsToLines(int[] source)
		{
			if (source == null)
			{
				return null;
			}

			int len = source.Length;
			if (len == 0)
			{
				return new int[0];
			}
			else if (len == 1)
			{
				return new int[1] { source[0] };
			}
			else
			{
				// Same pairing as the PointFloat overload: indices 0,1,2 become 0,1,1,2.
				int n = len - 1;
				int[] vertices = new int[n * 2];
				for (int i = 0; i < n; ++i)
				{
					vertices[i * 2] = source[i];
					vertices[i * 2 + 1] = source[i + 1];
				}

				return vertices;
			}
		}
    #endregion Miscellaneous
    }
}
