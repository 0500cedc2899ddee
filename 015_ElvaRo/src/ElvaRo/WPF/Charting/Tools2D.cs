/*
 * Static 2D geometry helpers: placing and hit-testing rotated, anchored boxes, point-in-triangle
 * tests, and conversions between vector, vertex and point arrays. IsPointInRotatedRect computes
 * the rotated corners of the box, splits it into two triangles and passes them to FindTriangle.
 * The array helpers return null for null input and otherwise allocate a new array. None of the
 * methods keeps any state.
 */
using System;
using System.ComponentModel;
using SharpDX;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
	[Description("Static tools for 2D handling.")]
	internal class Tools2D
	{
		// Constants
		internal const float HALFPI_F = 1.5707964f;
		/// <summary>
		/// Pi over two as a double; HALFPI_F holds the same value as a float.
		/// </summary>
		internal const double HALFPI = 1.5707963267948966;
		// end constants

		// Computes the rotated position of a box with the given alignment.
		internal static void ComputeAlignedPosition(RD.SizeFloat size, RD.PointFloat location, RD.PointFloat anchor,
			AlignmentHorizontal alignH, AlignmentVertical alignV, double angle, int margin,
			out RD.PointFloat position, out RD.PointFloat alignFactor)
		{
			float width = size.Width;
			float height = size.Height;
			// Converts degrees to radians with the sign flipped, so a positive angle rotates
			// opposite to SharpDX's RotationZ.
			float angleRad = -(float)(System.Math.PI / 180d * angle);
			Vector2 origin = new Vector2(location.X, location.Y);
			Vector2 offset = new Vector2();

			// alignFactor records 0, 0.5 or 1 per axis, and offset moves the box from its anchor.
			// For Left with width 100, anchor.X 0.5 and margin 4, offset.X = -50 + 4 = -46.
			if (alignH == AlignmentHorizontal.Left)
			{
				alignFactor.X = 0f;
				offset.X = -anchor.X * width + margin;
			}
			else if (alignH == AlignmentHorizontal.Center)
			{
				alignFactor.X = 0.5f;
				// Center ignores the margin: width 100 with anchor.X 0.5 gives 0.
				offset.X = -anchor.X * width + width / 2f;
			}
			else
			{
				// Any value other than Left or Center is treated as right alignment, with the
				// margin subtracted so it pulls inward.
				alignFactor.X = 1f;
				offset.X = (1f - anchor.X) * width - margin;
			}

			// The Y axis follows the same rules: Top, Center, and any other value as bottom.
			if (alignV == AlignmentVertical.Top)
			{
				alignFactor.Y = 0f;
				offset.Y = -anchor.Y * height + margin;
			}
			else if (alignV == AlignmentVertical.Center)
			{
				alignFactor.Y = 0.5f;
				offset.Y = -anchor.Y * height + height / 2f;
			}
			else
			{
				alignFactor.Y = 1f;
				offset.Y = (1f - anchor.Y) * height - margin;
			}

			// SharpDX multiplies row vectors, so the offset is rotated first and then moved by
			// location.
			Matrix transform = Matrix.RotationZ(angleRad) * Matrix.Translation(origin.X, origin.Y, 0f);
			offset = Vector2.TransformCoordinate(offset, transform);
			// Adding 0.5 and truncating rounds non-negative coordinates to the nearest integer;
			// negative ones truncate toward zero, so -45.7 becomes -45.
			position = new RD.PointFloat((int)(offset.X + 0.5f), (int)(offset.Y + 0.5f));
		}

		// Projection factor of a vector onto another vector.
		internal static float ProjectionFactor(Vector2 vector, Vector2 onto)
		{
			// Returns t such that t times onto is the projection of vector; (3,4) onto (2,0) gives
			// 6 / 4 = 1.5. A zero onto divides by zero.
			return Vector2.Dot(vector, onto) / Vector2.Dot(onto, onto);
		}

		internal static RD.PointFloat[] ToPointFloatArray(Vector2[] vectors)
		{
			if (vectors == null)
			{
				return null;
			}
			int count = vectors.Length;
			RD.PointFloat[] points = new RD.PointFloat[count];
			for (int i = 0; i < count; i++)
			{
				points[i].X = vectors[i].X;
				points[i].Y = vectors[i].Y;
			}
			return points;
		}

		// Checks whether the point is inside the triangle in XY plane.
		internal static bool PointInTriangle(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 point)
		{
			float x = point.X;
			float y = point.Y;
			// Each s is the cross product of an edge with the vector from that edge's start to the
			// point, and its sign tells which side of the edge the point is on.
			float s0 = (x - p0.X) * (p1.Y - p0.Y) - (y - p0.Y) * (p1.X - p0.X);
			float s1 = (x - p1.X) * (p2.Y - p1.Y) - (y - p1.Y) * (p2.X - p1.X);
			float s2 = (x - p2.X) * (p0.Y - p2.Y) - (y - p2.Y) * (p0.X - p2.X);
			// The point is inside only when all three signs agree, which works for either winding.
			// A point on an edge or vertex gives zero and counts as outside. Z is ignored.
			return s0 * s1 > 0f && s0 * s2 > 0f;
		}

		// Checks whether the point is inside the triangle, which is expanded by the margin.
		internal static bool PointInTriangle(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 point, float margin)
		{
			// A zero margin skips the expansion; a negative margin shrinks the triangle.
			if (margin != 0f)
			{
				Vector3 center;
				center.X = (p0.X + p1.X + p2.X) / 3f;
				center.Y = (p0.Y + p1.Y + p2.Y) / 3f;
				center.Z = (p0.Z + p1.Z + p2.Z) / 3f;

				// Each coordinate moves away from the centroid by margin on its own axis, and a
				// coordinate equal to the centroid moves the positive way. The vertices are struct
				// copies, so the caller's values stay unchanged.
				if (p0.X < center.X) p0.X -= margin; else p0.X += margin;
				if (p0.Y < center.Y) p0.Y -= margin; else p0.Y += margin;
				if (p0.Z < center.Z) p0.Z -= margin; else p0.Z += margin;

				if (p1.X < center.X) p1.X -= margin; else p1.X += margin;
				if (p1.Y < center.Y) p1.Y -= margin; else p1.Y += margin;
				if (p1.Z < center.Z) p1.Z -= margin; else p1.Z += margin;

				if (p2.X < center.X) p2.X -= margin; else p2.X += margin;
				if (p2.Y < center.Y) p2.Y -= margin; else p2.Y += margin;
				if (p2.Z < center.Z) p2.Z -= margin; else p2.Z += margin;
			}
			return PointInTriangle(p0, p1, p2, point);
		}

		// Returns index of the first triangle containing the point, or -1.
		internal static int FindTriangle(Triangle2D[] triangles, Vector3 point)
		{
			if (triangles == null)
			{
				return -1;
			}
			float x = point.X;
			float y = point.Y;
			// A NaN X returns -1 before any triangle is tested.
			if (float.IsNaN(x))
			{
				return -1;
			}
			int count = triangles.Length;
			for (int i = 0; i < count; i++)
			{
				// The first match wins, so where triangles overlap the lowest index is reported.
				if (triangles[i].Contains(x, y))
				{
					return i;
				}
			}
			return -1;
		}

		// Checks whether the point is inside the rotated rectangle.
		internal static bool IsPointInRotatedRect(PointFloat point, PointFloat location, PointFloat anchor, SizeFloat size, double angle)
		{
			// The anchor is a fraction of the size: anchor (0,0) puts location at the top-left
			// corner and (0.5,0.5) at the centre. With width 100 and anchor.X 0.5, left is -50 and
			// right is 50.
			float left = -size.Width * anchor.X;
			float right = left + size.Width;
			float top = -size.Height * anchor.Y;
			float bottom = top + size.Height;

			Vector3 topLeft = new Vector3(left, top, 0f);
			Vector3 topRight = new Vector3(right, top, 0f);
			Vector3 bottomLeft = new Vector3(left, bottom, 0f);
			Vector3 bottomRight = new Vector3(right, bottom, 0f);

			Matrix transform;
			// A zero angle skips the rotation and only translates.
			if (angle == 0d)
			{
				transform = Matrix.Translation(location.X, location.Y, 0f);
			}
			else
			{
				transform = Matrix.RotationZ((float)MathRoutines.DegreesAsRadians(angle)) * Matrix.Translation(location.X, location.Y, 0f);
			}
			Vector3.TransformCoordinate(ref topLeft, ref transform, out topLeft);
			Vector3.TransformCoordinate(ref topRight, ref transform, out topRight);
			Vector3.TransformCoordinate(ref bottomLeft, ref transform, out bottomLeft);
			Vector3.TransformCoordinate(ref bottomRight, ref transform, out bottomRight);

			// The two triangles share the top-right to bottom-left diagonal and together cover the
			// rectangle.
			Triangle2D[] triangles = new Triangle2D[2];
			triangles[0].X0 = topLeft.X;
			triangles[0].Y0 = topLeft.Y;
			triangles[0].X1 = topRight.X;
			triangles[0].Y1 = topRight.Y;
			triangles[0].X2 = bottomLeft.X;
			triangles[0].Y2 = bottomLeft.Y;
			triangles[1].X0 = bottomLeft.X;
			triangles[1].Y0 = bottomLeft.Y;
			triangles[1].X1 = topRight.X;
			triangles[1].Y1 = topRight.Y;
			triangles[1].X2 = bottomRight.X;
			triangles[1].Y2 = bottomRight.Y;

			return FindTriangle(triangles, new Vector3(point.X, point.Y, 0f)) >= 0;
		}

		// Converts a polyline into pairs of line segment end points.
		internal static RD.PointFloat[] ToLineSegmentPairs(RD.PointFloat[] points)
		{
			if (points == null)
			{
				return null;
			}
			int count = points.Length;
			if (count == 0)
			{
				return new RD.PointFloat[0];
			}
			// A single point is returned as a one-element array, not as a pair.
			if (count == 1)
			{
				return new RD.PointFloat[] { points[0] };
			}
			// Interior points are duplicated: points A, B, C become A, B, B, C, which is 2(n-1)
			// entries, so each segment has its own pair.
			int segmentCount = count - 1;
			RD.PointFloat[] result = new RD.PointFloat[segmentCount * 2];
			for (int i = 0; i < segmentCount; i++)
			{
				result[i * 2] = points[i];
				result[i * 2 + 1] = points[i + 1];
			}
			return result;
		}

		/// <summary>
		/// Copies vertex X and Y into the chart-level PointDouble2D type.
		/// </summary>
		internal static PointDouble2D[] ToPointDouble2DArray(Vertex2D[] vertices)
		{
			if (vertices == null)
			{
				return null;
			}
			int count = vertices.Length;
			PointDouble2D[] points = new PointDouble2D[count];
			for (int i = 0; i < count; i++)
			{
				points[i] = new PointDouble2D(vertices[i].X, vertices[i].Y);
			}
			return points;
		}

		/// <summary>
		/// Same copy, but into the rendering-definitions PointDouble2D.
		/// </summary>
		internal static RD.PointDouble2D[] ToRenderPointDouble2DArray(Vertex2D[] vertices)
		{
			if (vertices == null)
			{
				return null;
			}
			int count = vertices.Length;
			RD.PointDouble2D[] points = new RD.PointDouble2D[count];
			for (int i = 0; i < count; i++)
			{
				points[i] = new RD.PointDouble2D(vertices[i].X, vertices[i].Y);
			}
			return points;
		}

		// Converts index sequence into pairs of line segment end indices.
		internal static int[] ToLineSegmentPairs(int[] indices)
		{
			if (indices == null)
			{
				return null;
			}
			int count = indices.Length;
			if (count == 0)
			{
				return new int[0];
			}
			if (count == 1)
			{
				return new int[] { indices[0] };
			}
			// Same pairing as the point overload: indices 0, 1, 2 become 0, 1, 1, 2.
			int segmentCount = count - 1;
			int[] result = new int[segmentCount * 2];
			for (int i = 0; i < segmentCount; i++)
			{
				result[i * 2] = indices[i];
				result[i * 2 + 1] = indices[i + 1];
			}
			return result;
		}
	}
}
