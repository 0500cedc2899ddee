/*
 * Builds triangle-list vertex arrays for marker shapes drawn at each input point: an elliptical
 * ring with a matching fan fill, a plus-shaped cross, a four-bladed shape, and a flag on a pole,
 * each with an optional border. Each builder first computes one set of shape offsets around the
 * origin and rotates them by the negated angle in degrees. It then writes a translated copy of
 * those offsets for every point, three vertices per triangle. The ring builder returns its inner
 * edge offsets through an out parameter, and passing them to the fan builder fills exactly the
 * area inside the ring. Small helpers swap two values, count a wrapping index range and intersect
 * two segments.
 */
using System;

internal class tawcb
{
	/// <summary>
	/// Create regular polygon.
	/// </summary>
	public static tavwx[] rberg(tavwx[] points, float width, float height, float angle, int color, float borderWidth, out SharpDX.Vector2[] innerVertices)
	{
		// The segment count grows with the square root of the size, so larger shapes get smoother
		// edges: width 30 and height 20 give 4 + 2 * 7 = 18 segments. The count is always even and
		// is at least 4 when width + height is not negative.
		int segments = 4 + 2 * (int)Math.Sqrt(height + width);
		int num = color;
		tavwx[] array = null;
		// Unit vector along +X. Each ring vertex is this vector rotated to its slot, then scaled
		// to the ellipse radii, then turned by the shape angle.
		SharpDX.Vector2 p = new SharpDX.Vector2(1f, 0f);
		SharpDX.Matrix m = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
		// The inner ellipse is inset by borderWidth on every side, so its radii are half of (size
		// - 2 * borderWidth).
		SharpDX.Matrix m2 = SharpDX.Matrix.Scaling((width - borderWidth * 2f) / 2f, (height - borderWidth * 2f) / 2f, 0f);
		SharpDX.Matrix identity = SharpDX.Matrix.Identity;
		// Degrees are converted to radians with the sign flipped, so the shape turns the opposite
		// way to a positive RotationZ of the same angle.
		SharpDX.Matrix m3 = SharpDX.Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		SharpDX.Vector2[] array2 = new SharpDX.Vector2[segments];
		SharpDX.Vector2[] array3 = new SharpDX.Vector2[segments];
		for (int i = 0; i < segments; i++)
		{
			// SharpDX transforms row vectors, so this product applies the slot rotation first,
			// then the ellipse scaling, then the shape angle. Reversing the first two would trace
			// a circle of radius width/2 instead of an ellipse.
			array3[i] = SharpDX.Vector2.TransformCoordinate(p, identity * m2 * m3);
			array2[i] = SharpDX.Vector2.TransformCoordinate(p, identity * m * m3);
			// Prepares the rotation for the next slot, (i+1) steps of 2π/segments. Slot 0 uses the
			// identity, so the first vertex lies on the +X axis before the shape angle is applied.
			identity = SharpDX.Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / (float)segments);
		}
		// Inner offsets are relative to the origin, not to any input point.
		innerVertices = array3;
		int num2 = points.Length;
		// Two triangles per segment per point, three vertices each: 3 points with 18 segments give
		// 3 * 18 * 6 = 324 vertices.
		array = new tavwx[num2 * segments * 3 * 2];
		int num3 = 0;
		for (int j = 0; j < num2; j++)
		{
			for (int k = 0; k < segments; k++)
			{
				tavwx g = points[j];
				int num4 = k + 1;
				// The last segment joins back to vertex 0 so the ring closes.
				if (k == segments - 1)
				{
					num4 = 0;
				}
				// First triangle is inner k, outer k, inner next. Offsets are added to the point's
				// rbejo and rbejp, and every vertex gets the same colour.
				array[num3].rbejo = g.rbejo + array3[k].X;
				array[num3].rbejp = g.rbejp + array3[k].Y;
				array[num3].Color = num;
				num3++;
				array[num3].rbejo = g.rbejo + array2[k].X;
				array[num3].rbejp = g.rbejp + array2[k].Y;
				array[num3].Color = num;
				num3++;
				array[num3].rbejo = g.rbejo + array3[num4].X;
				array[num3].rbejp = g.rbejp + array3[num4].Y;
				array[num3].Color = num;
				num3++;
				// Second triangle is outer k, outer next, inner next. Together with the first it
				// covers the quad between the two ellipses for this segment.
				array[num3].rbejo = g.rbejo + array2[k].X;
				array[num3].rbejp = g.rbejp + array2[k].Y;
				array[num3].Color = num;
				num3++;
				array[num3].rbejo = g.rbejo + array2[num4].X;
				array[num3].rbejp = g.rbejp + array2[num4].Y;
				array[num3].Color = num;
				num3++;
				array[num3].rbejo = g.rbejo + array3[num4].X;
				array[num3].rbejp = g.rbejp + array3[num4].Y;
				array[num3].Color = num;
				num3++;
			}
		}
		return array;
	}

	/// <summary>
	/// Same ring as the overload above, but on PointFloat positions and with no colour. The segment
	/// count, inner offsets and vertex order match it exactly.
	/// </summary>
	public static ElvaRo.RenderingDefinitions.PointFloat[] rberg(ElvaRo.RenderingDefinitions.PointFloat[] points, float width, float height, float angle, int color, float borderWidth, out SharpDX.Vector2[] innerVertices)
	{
		int segments = 4 + 2 * (int)Math.Sqrt(height + width);
		ElvaRo.RenderingDefinitions.PointFloat[] array = null;
		SharpDX.Vector2 p = new SharpDX.Vector2(1f, 0f);
		SharpDX.Matrix m = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
		SharpDX.Matrix m2 = SharpDX.Matrix.Scaling((width - borderWidth * 2f) / 2f, (height - borderWidth * 2f) / 2f, 0f);
		SharpDX.Matrix identity = SharpDX.Matrix.Identity;
		SharpDX.Matrix m3 = SharpDX.Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		SharpDX.Vector2[] array2 = new SharpDX.Vector2[segments];
		SharpDX.Vector2[] array3 = new SharpDX.Vector2[segments];
		for (int i = 0; i < segments; i++)
		{
			array3[i] = SharpDX.Vector2.TransformCoordinate(p, identity * m2 * m3);
			array2[i] = SharpDX.Vector2.TransformCoordinate(p, identity * m * m3);
			identity = SharpDX.Matrix.RotationZ((float)(i + 1) * 2f * (float)Math.PI / (float)segments);
		}
		innerVertices = array3;
		int num = points.Length;
		array = new ElvaRo.RenderingDefinitions.PointFloat[num * segments * 3 * 2];
		int num2 = 0;
		for (int j = 0; j < num; j++)
		{
			for (int k = 0; k < segments; k++)
			{
				ElvaRo.RenderingDefinitions.PointFloat pointFloat = points[j];
				int num3 = k + 1;
				if (k == segments - 1)
				{
					num3 = 0;
				}
				array[num2].X = pointFloat.X + array3[k].X;
				array[num2].Y = pointFloat.Y + array3[k].Y;
				num2++;
				array[num2].X = pointFloat.X + array2[k].X;
				array[num2].Y = pointFloat.Y + array2[k].Y;
				num2++;
				array[num2].X = pointFloat.X + array3[num3].X;
				array[num2].Y = pointFloat.Y + array3[num3].Y;
				num2++;
				array[num2].X = pointFloat.X + array2[k].X;
				array[num2].Y = pointFloat.Y + array2[k].Y;
				num2++;
				array[num2].X = pointFloat.X + array2[num3].X;
				array[num2].Y = pointFloat.Y + array2[num3].Y;
				num2++;
				array[num2].X = pointFloat.X + array3[num3].X;
				array[num2].Y = pointFloat.Y + array3[num3].Y;
				num2++;
			}
		}
		return array;
	}

	/// <summary>
	/// Fills each shape with a triangle fan. For every point and every edge of the given offset
	/// polygon, it writes one triangle from the point itself to two consecutive vertices, with the
	/// last edge wrapping to vertex 0. The centre vertex takes centerColor and both rim vertices
	/// take edgeColor, so the fill blends outward; fillStyle rbgtj uses centerColor everywhere. The
	/// output length is points * vertices.Length * 3.
	/// </summary>
	public static ElvaRo.RenderingDefinitions.PointFloatColored[] rberh(ElvaRo.RenderingDefinitions.PointFloat[] points, float width, float height, float angle, int centerColor, int edgeColor, float borderWidth, tavvv fillStyle, SharpDX.Vector2[] vertices)
	{
		int num = points.Length;
		int num2 = vertices.Length;
		ElvaRo.RenderingDefinitions.PointFloatColored[] array = new ElvaRo.RenderingDefinitions.PointFloatColored[num * num2 * 3];
		int num3 = centerColor;
		int num4 = edgeColor;
		if (fillStyle == tavvv.rbgtj)
		{
			num4 = num3;
		}
		int num5 = 0;
		for (int i = 0; i < num; i++)
		{
			for (int j = 0; j < num2; j++)
			{
				ElvaRo.RenderingDefinitions.PointFloat pointFloat = points[i];
				array[num5].X = pointFloat.X;
				array[num5].Y = pointFloat.Y;
				array[num5].Color = num3;
				num5++;
				array[num5].X = pointFloat.X + vertices[j].X;
				array[num5].Y = pointFloat.Y + vertices[j].Y;
				array[num5].Color = num4;
				num5++;
				int num6 = j + 1;
				if (j == num2 - 1)
				{
					num6 = 0;
				}
				array[num5].X = pointFloat.X + vertices[num6].X;
				array[num5].Y = pointFloat.Y + vertices[num6].Y;
				array[num5].Color = num4;
				num5++;
			}
		}
		return array;
	}

	/// <summary>
	/// Builds a plus-shaped cross for each point, with an optional border frame. The arms are 3
	/// units thick and reach half the height up and down and half the width left and right. For
	/// each point, the border triangles are written before that point's fill triangles.
	/// </summary>
	public static ElvaRo.RenderingDefinitions.PointFloatColored[] rberi(ElvaRo.RenderingDefinitions.PointFloat[] points, float width, float height, float angle, ElvaRo.RenderingDefinitions.ArgbColorArray centerColors, ElvaRo.RenderingDefinitions.ArgbColorArray edgeColors, ElvaRo.RenderingDefinitions.ArgbColorArray borderColors, float borderWidth, tavvv fillStyle)
	{
		// Fixed half-thickness of every arm, independent of width and height.
		float num = 1.5f;
		float num2 = height / 2f;
		float num3 = width / 2f;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors = centerColors;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors2 = edgeColors;
		if (fillStyle == tavvv.rbgtj)
		{
			colors2 = colors;
		}
		// Any positive borderWidth turns on the border; zero or a negative value skips both its
		// offsets and its vertices.
		bool flag = borderWidth > 0f;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors3 = borderColors;
		float num4 = borderWidth;
		int num5 = points.Length;
		ElvaRo.RenderingDefinitions.PointFloatColored[] array = null;
		int num6 = 12;
		// The twelve corners of the cross outline, in order around it. With width 20 and height 10
		// they run from (-1.5,-1.5) to (-1.5,-5), across to (1.5,-5), and so on, with the side
		// arms reaching x = ±10.
		SharpDX.Vector2[] array2 = new SharpDX.Vector2[num6];
		array2[0].X = (0f - num) * 1f;
		array2[0].Y = (0f - num) * 1f;
		array2[1].X = (0f - num) * 1f;
		array2[1].Y = (0f - num2) * 1f;
		array2[2].X = num * 1f;
		array2[2].Y = (0f - num2) * 1f;
		array2[3].X = num * 1f;
		array2[3].Y = (0f - num) * 1f;
		array2[4].X = num3 * 1f;
		array2[4].Y = (0f - num) * 1f;
		array2[5].X = num3 * 1f;
		array2[5].Y = num * 1f;
		array2[6].X = num * 1f;
		array2[6].Y = num * 1f;
		array2[7].X = num * 1f;
		array2[7].Y = num2 * 1f;
		array2[8].X = (0f - num) * 1f;
		array2[8].Y = num2 * 1f;
		array2[9].X = (0f - num) * 1f;
		array2[9].Y = num * 1f;
		array2[10].X = (0f - num3) * 1f;
		array2[10].Y = num * 1f;
		array2[11].X = (0f - num3) * 1f;
		array2[11].Y = (0f - num) * 1f;
		SharpDX.Matrix m = SharpDX.Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		for (int i = 0; i < num6; i++)
		{
			array2[i] = SharpDX.Vector2.TransformCoordinate(array2[i], m);
		}
		SharpDX.Vector2[] array3 = null;
		int num7 = num6;
		if (flag)
		{
			// The border outline pushes every coordinate of the cross outward by borderWidth while
			// keeping the same twelve corners in the same order, so corner i of each array faces
			// corner i of the other.
			float num8 = num + num4;
			float num9 = num3 + num4;
			float num10 = num2 + num4;
			array3 = new SharpDX.Vector2[num7];
			array3[0].X = (0f - num8) * 1f;
			array3[0].Y = (0f - num8) * 1f;
			array3[1].X = (0f - num8) * 1f;
			array3[1].Y = (0f - num10) * 1f;
			array3[2].X = num8 * 1f;
			array3[2].Y = (0f - num10) * 1f;
			array3[3].X = num8 * 1f;
			array3[3].Y = (0f - num8) * 1f;
			array3[4].X = num9 * 1f;
			array3[4].Y = (0f - num8) * 1f;
			array3[5].X = num9 * 1f;
			array3[5].Y = num8 * 1f;
			array3[6].X = num8 * 1f;
			array3[6].Y = num8 * 1f;
			array3[7].X = num8 * 1f;
			array3[7].Y = num10 * 1f;
			array3[8].X = (0f - num8) * 1f;
			array3[8].Y = num10 * 1f;
			array3[9].X = (0f - num8) * 1f;
			array3[9].Y = num8 * 1f;
			array3[10].X = (0f - num9) * 1f;
			array3[10].Y = num8 * 1f;
			array3[11].X = (0f - num9) * 1f;
			array3[11].Y = (0f - num8) * 1f;
			for (int j = 0; j < num7; j++)
			{
				array3[j] = SharpDX.Vector2.TransformCoordinate(array3[j], m);
			}
		}
		// The fill needs 12 triangles, or 36 vertices, per point. The border adds 24 triangles, or
		// 72 vertices, which equals num12 * 3 with num12 = points * 12 * 2.
		int num11 = num5 * num6 * 3;
		int num12 = 0;
		if (flag)
		{
			num12 = num5 * num6 * 2;
		}
		array = new ElvaRo.RenderingDefinitions.PointFloatColored[num11 + num12 * 3];
		int num13 = 0;
		for (int k = 0; k < num5; k++)
		{
			if (flag)
			{
				// Two triangles per outline edge join the inner corners (array2) to the outer
				// corners (array3). The 24 triangles wrap from corner 11 back to corner 0 and
				// cover the whole frame.
				SharpDX.Vector2[] array4 = new SharpDX.Vector2[]
				{
					array3[1],
					array3[2],
					array2[2],
					array3[1],
					array2[2],
					array2[1],
					array3[2],
					array3[3],
					array2[2],
					array2[2],
					array3[3],
					array2[3],
					array3[3],
					array3[4],
					array2[4],
					array3[3],
					array2[4],
					array2[3],
					array3[4],
					array3[5],
					array2[4],
					array2[4],
					array3[5],
					array2[5],
					array2[5],
					array3[5],
					array3[6],
					array2[6],
					array2[5],
					array3[6],
					array3[6],
					array3[7],
					array2[7],
					array2[6],
					array3[6],
					array2[7],
					array2[8],
					array3[7],
					array3[8],
					array2[8],
					array2[7],
					array3[7],
					array3[9],
					array2[8],
					array3[8],
					array2[9],
					array2[8],
					array3[9],
					array2[10],
					array3[9],
					array3[10],
					array2[10],
					array2[9],
					array3[9],
					array3[11],
					array2[10],
					array3[10],
					array3[11],
					array2[11],
					array2[10],
					array3[11],
					array3[0],
					array2[11],
					array3[0],
					array2[0],
					array2[11],
					array3[1],
					array2[1],
					array3[0],
					array2[1],
					array2[0],
					array3[0]
				};
				int num14 = array4.Length;
				for (int l = 0; l < num14; l++)
				{
					array[num13].X = points[k].X + array4[l].X;
					array[num13].Y = points[k].Y + array4[l].Y;
					// Colours are read by point index k, so each point can have its own border,
					// centre and edge colour.
					array[num13].Color = colors3[k];
					num13++;
				}
			}
			// Fan from the point centre. The outline is not convex, but every corner is visible
			// from the centre, so the twelve fan triangles fill the cross without covering area
			// outside it.
			for (int n = 0; n < num6; n++)
			{
				array[num13].X = points[k].X;
				array[num13].Y = points[k].Y;
				array[num13].Color = colors[k];
				num13++;
				array[num13].X = points[k].X + array2[n].X;
				array[num13].Y = points[k].Y + array2[n].Y;
				array[num13].Color = colors2[k];
				num13++;
				int num15 = n + 1;
				if (n == num6 - 1)
				{
					num15 = 0;
				}
				array[num13].X = points[k].X + array2[num15].X;
				array[num13].Y = points[k].Y + array2[num15].Y;
				array[num13].Color = colors2[k];
				num13++;
			}
		}
		return array;
	}

	/// <summary>
	/// Builds four triangular blades per point. Each blade has its apex at the point and its base
	/// at unit distance, is rotated by a quarter turn from the previous one, then scaled by half
	/// the width and height, then turned by the shape angle. An optional border adds a band beyond
	/// the outer base of each blade.
	/// </summary>
	public static ElvaRo.RenderingDefinitions.PointFloatColored[] rberf(ElvaRo.RenderingDefinitions.PointFloat[] points, float width, float height, float angle, ElvaRo.RenderingDefinitions.ArgbColorArray centerColors, ElvaRo.RenderingDefinitions.ArgbColorArray edgeColors, ElvaRo.RenderingDefinitions.ArgbColorArray borderColors, float borderWidth, tavvv fillStyle)
	{
		ElvaRo.RenderingDefinitions.ArgbColorArray colors = centerColors;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors2 = edgeColors;
		if (fillStyle == tavvv.rbgtj)
		{
			colors2 = colors;
		}
		ElvaRo.RenderingDefinitions.ArgbColorArray colors3 = borderColors;
		int num = points.Length;
		int num2 = 4;
		int num3 = 3;
		ElvaRo.RenderingDefinitions.PointFloatColored[] array = null;
		// Border thickness as a fraction of half the height: borderWidth 2 and height 20 give 0.2,
		// so the border's outer edge lies at 1.2 times the blade length. The same fraction is also
		// applied to the width radius.
		float num4 = borderWidth / height * 2f;
		bool flag = false;
		if (borderWidth > 0f)
		{
			flag = true;
		}
		// Unit blade: apex at the origin and a base from (-0.35,-1) to (0.35,-1), pointing along
		// -Y.
		SharpDX.Vector2[] array2 = new SharpDX.Vector2[num3];
		array2[0].X = 0f;
		array2[0].Y = 0f;
		array2[1].X = -0.35f;
		array2[1].Y = -1f;
		array2[2].X = 0.35f;
		array2[2].Y = -1f;
		SharpDX.Matrix m = SharpDX.Matrix.Scaling(width / 2f, height / 2f, 0f);
		SharpDX.Matrix identity = SharpDX.Matrix.Identity;
		SharpDX.Matrix m2 = SharpDX.Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		SharpDX.Vector2[] array3 = new SharpDX.Vector2[num2 * num3];
		// A quarter turn, 2π divided among the four blades.
		float num5 = 6.2831855f / (float)num2;
		for (int i = 0; i < num2; i++)
		{
			array3[i * num3] = array2[0];
			array3[i * num3 + 1] = array2[1];
			array3[i * num3 + 2] = array2[2];
			// The quarter turn is applied before the scaling, so blades 1 and 3 lie along X with
			// length width/2, while blades 0 and 2 have length height/2.
			array3[i * num3] = SharpDX.Vector2.TransformCoordinate(array3[i * num3], identity * m * m2);
			array3[i * num3 + 1] = SharpDX.Vector2.TransformCoordinate(array3[i * num3 + 1], identity * m * m2);
			array3[i * num3 + 2] = SharpDX.Vector2.TransformCoordinate(array3[i * num3 + 2], identity * m * m2);
			identity = SharpDX.Matrix.RotationZ((float)(i + 1) * num5);
		}
		SharpDX.Vector2[] array4 = null;
		if (flag)
		{
			// Only the two base corners are pushed outward, because the border band only needs the
			// blade's outer end.
			SharpDX.Matrix m3 = SharpDX.Matrix.Scaling(width / 2f * (1f + num4), height / 2f * (1f + num4), 0f);
			int num6 = num3 - 1;
			array4 = new SharpDX.Vector2[num2 * num6];
			identity = SharpDX.Matrix.Identity;
			for (int j = 0; j < num2; j++)
			{
				array4[j * num6] = array2[1];
				array4[j * num6 + 1] = array2[2];
				array4[j * num6] = SharpDX.Vector2.TransformCoordinate(array4[j * num6], identity * m3 * m2);
				array4[j * num6 + 1] = SharpDX.Vector2.TransformCoordinate(array4[j * num6 + 1], identity * m3 * m2);
				identity = SharpDX.Matrix.RotationZ((float)(j + 1) * num5);
			}
		}
		// Four fill triangles per point, plus two border triangles per blade when a border is on:
		// 4 * 3 + 4 * 6 = 36 vertices per point.
		int num7 = num * num2 * 3;
		if (flag)
		{
			num7 += num * num2 * 2 * 3;
		}
		array = new ElvaRo.RenderingDefinitions.PointFloatColored[num7];
		int num8 = 0;
		for (int k = 0; k < num; k++)
		{
			if (flag)
			{
				// num9 indexes a blade's first base corner in array3 (1, 4, 7, 10) and num10
				// indexes its outer pair in array4 (0, 2, 4, 6). Both advance by one blade per
				// pass.
				int num9 = 1;
				int num10 = 0;
				for (int l = 0; l < num2; l++)
				{
					// The band between the blade base and its pushed-out copy is split into two
					// triangles: (outer 1, outer 2, base 2) and (outer 1, base 2, base 1).
					array[num8].X = points[k].X + array4[num10].X;
					array[num8].Y = points[k].Y + array4[num10].Y;
					array[num8].Color = colors3[k];
					num8++;
					array[num8].X = points[k].X + array4[num10 + 1].X;
					array[num8].Y = points[k].Y + array4[num10 + 1].Y;
					array[num8].Color = colors3[k];
					num8++;
					array[num8].X = points[k].X + array3[num9 + 1].X;
					array[num8].Y = points[k].Y + array3[num9 + 1].Y;
					array[num8].Color = colors3[k];
					num8++;
					array[num8].X = points[k].X + array4[num10].X;
					array[num8].Y = points[k].Y + array4[num10].Y;
					array[num8].Color = colors3[k];
					num8++;
					array[num8].X = points[k].X + array3[num9 + 1].X;
					array[num8].Y = points[k].Y + array3[num9 + 1].Y;
					array[num8].Color = colors3[k];
					num8++;
					array[num8].X = points[k].X + array3[num9].X;
					array[num8].Y = points[k].Y + array3[num9].Y;
					array[num8].Color = colors3[k];
					num8++;
					num10 += 2;
					num9 += 3;
				}
			}
			for (int n = 0; n < num2; n++)
			{
				// The apex takes the centre colour and both base corners take the edge colour,
				// which equals the centre colour when fillStyle is rbgtj.
				array[num8].X = points[k].X + array3[n * num3].X;
				array[num8].Y = points[k].Y + array3[n * num3].Y;
				array[num8].Color = colors[k];
				num8++;
				array[num8].X = points[k].X + array3[n * num3 + 1].X;
				array[num8].Y = points[k].Y + array3[n * num3 + 1].Y;
				array[num8].Color = colors2[k];
				num8++;
				array[num8].X = points[k].X + array3[n * num3 + 2].X;
				array[num8].Y = points[k].Y + array3[n * num3 + 2].Y;
				array[num8].Color = colors2[k];
				num8++;
			}
		}
		return array;
	}

	/// <summary>
	/// Builds a flag on a pole for each point. The pole is poleWidth thick, centred on the point,
	/// and rises by height toward negative Y before rotation. The flag fills the top half of that
	/// height to the right of the pole and is width - poleWidth wide. A positive borderWidth adds
	/// fourteen border triangles, symbol rbgtb adds two symbol triangles, and each point gets three
	/// vertices per triangle.
	/// </summary>
	public static ElvaRo.RenderingDefinitions.PointFloatColored[] rbidp(ElvaRo.RenderingDefinitions.PointFloat[] points, float width, float height, float angle, ElvaRo.RenderingDefinitions.ArgbColorArray flagColors, ElvaRo.RenderingDefinitions.ArgbColorArray poleColors, ElvaRo.RenderingDefinitions.ArgbColorArray symbolColors, ElvaRo.RenderingDefinitions.ArgbColorArray borderColors, float borderWidth, float poleWidth, tavvw symbol, tavvv fillStyle)
	{
		float num22 = poleWidth;
		// Triangle count per point: two for the flag and two for the pole. The border and symbol
		// branches below raise it before the array is sized.
		int num23 = 4;
		bool flag = false;
		bool flag2 = false;
		SharpDX.Vector2 vector = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector2 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector3 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector4 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector5 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector6 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector7 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector8 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector9 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector10 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector11 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector12 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector13 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector14 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector15 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 vector16 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v2 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v3 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v4 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v5 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v6 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v7 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Vector2 v8 = new SharpDX.Vector2(0f, 0f);
		SharpDX.Matrix m = SharpDX.Matrix.RotationZ((0f - angle) * (float)Math.PI / 180f);
		float num = width - num22;
		float num2 = height / 2f;
		// Pole corners: top-left, top-right, bottom-right and bottom-left, with the bottom edge at
		// y = 0 through the point.
		vector6 = new SharpDX.Vector2((0f - num22) / 2f, (0f - height) * 1f);
		vector7 = new SharpDX.Vector2(num22 / 2f, (0f - height) * 1f);
		vector10 = new SharpDX.Vector2(num22 / 2f, 0f);
		vector11 = new SharpDX.Vector2((0f - num22) / 2f, 0f);
		// The flag corners start at the pole's top-right corner and run along the top edge, down
		// half the height, and back to the pole side.
		vector14 = vector7;
		vector15 = new SharpDX.Vector2(vector14.X + num, vector14.Y);
		vector16 = new SharpDX.Vector2(vector15.X, vector14.Y + num2);
		v2 = new SharpDX.Vector2(vector14.X, vector14.Y + num2);
		if (borderWidth > 0f)
		{
			num23 += 14;
			flag2 = true;
			float pointFloat = borderWidth;
			// The outer border corners sit borderWidth outside the pole and flag corners. vector
			// and v close the border under the flag's far end and where the flag meets the pole.
			v3 = new SharpDX.Vector2(vector6.X - pointFloat, vector6.Y - pointFloat);
			v4 = new SharpDX.Vector2(vector7.X + pointFloat, vector7.Y - pointFloat);
			v5 = new SharpDX.Vector2(vector10.X + pointFloat, vector10.Y + pointFloat);
			v6 = new SharpDX.Vector2(vector11.X - pointFloat, vector11.Y + pointFloat);
			v7 = v4;
			v8 = new SharpDX.Vector2(vector15.X + pointFloat, vector15.Y - pointFloat);
			vector = new SharpDX.Vector2(v8.X, vector16.Y + pointFloat);
			v = new SharpDX.Vector2(v7.X, vector.Y);
			// Shifting the flag's left edge right by borderWidth opens a strip between the pole
			// and the flag. vector2 and vector13 mark the pole side of that strip, and the last
			// two border triangles fill it with the border colour.
			vector14.X += pointFloat;
			v2.X += pointFloat;
			vector2.X = vector7.X;
			vector2.Y = vector7.Y;
			vector13.X = vector10.X;
			vector13.Y = v2.Y;
		}
		// The symbol is added only when the flag has positive width and height.
		if (symbol == tavvw.rbgtb && num > 0f && num2 > 0f)
		{
			num23 += 2;
			flag = true;
			float num3 = 18f;
			float num4 = 28f;
			// The symbol size is 18/28 of the flag's height, capped at the flag's width, and num8
			// is the scale per unit of an 18-unit layout. Height 56 gives 28 * 18 / 28 = 18 and
			// num8 = 1; a flag only 10 wide caps the size at 10, giving num8 ≈ 0.56.
			float num5 = num3 / num4;
			float num6 = num2 * num5;
			if (num6 > num)
			{
				num6 = num;
			}
			// Centre of the flag, measured after any border shift of its left edge.
			SharpDX.Vector2 v9 = new SharpDX.Vector2((vector14.X + vector15.X) / 2f, (vector14.Y + v2.Y) / 2f);
			float num8 = num6 / num3;
			// Two triangles mirrored through the flag centre: each offset of the second triangle
			// is the negation of the matching offset of the first.
			vector3 = new SharpDX.Vector2(-0.25f * num8, 1f * num8) + v9;
			vector4 = new SharpDX.Vector2(-8f * num8, 3f * num8) + v9;
			vector5 = new SharpDX.Vector2(2f * num8, -11f * num8) + v9;
			vector8 = new SharpDX.Vector2(0.25f * num8, -1f * num8) + v9;
			vector12 = new SharpDX.Vector2(8f * num8, -3f * num8) + v9;
			vector9 = new SharpDX.Vector2(-2f * num8, 11f * num8) + v9;
		}
		ElvaRo.RenderingDefinitions.ArgbColorArray colors = flagColors;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors2 = poleColors;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors3 = symbolColors;
		ElvaRo.RenderingDefinitions.ArgbColorArray colors4 = borderColors;
		int num9 = points.Length;
		// With both border and symbol there are 4 + 14 + 2 = 20 triangles, so 60 vertices per
		// point.
		ElvaRo.RenderingDefinitions.PointFloatColored[] array = new ElvaRo.RenderingDefinitions.PointFloatColored[num9 * num23 * 3];
		// Rotation is skipped at angle zero, where it would leave every offset unchanged.
		if (angle != 0f)
		{
			vector6 = SharpDX.Vector2.TransformCoordinate(vector6, m);
			vector7 = SharpDX.Vector2.TransformCoordinate(vector7, m);
			vector10 = SharpDX.Vector2.TransformCoordinate(vector10, m);
			vector11 = SharpDX.Vector2.TransformCoordinate(vector11, m);
			vector14 = SharpDX.Vector2.TransformCoordinate(vector14, m);
			vector15 = SharpDX.Vector2.TransformCoordinate(vector15, m);
			vector16 = SharpDX.Vector2.TransformCoordinate(vector16, m);
			v2 = SharpDX.Vector2.TransformCoordinate(v2, m);
			if (flag2)
			{
				v3 = SharpDX.Vector2.TransformCoordinate(v3, m);
				v4 = SharpDX.Vector2.TransformCoordinate(v4, m);
				v5 = SharpDX.Vector2.TransformCoordinate(v5, m);
				v6 = SharpDX.Vector2.TransformCoordinate(v6, m);
				v8 = SharpDX.Vector2.TransformCoordinate(v8, m);
				vector = SharpDX.Vector2.TransformCoordinate(vector, m);
				v = SharpDX.Vector2.TransformCoordinate(v, m);
				vector2 = SharpDX.Vector2.TransformCoordinate(vector2, m);
				vector13 = SharpDX.Vector2.TransformCoordinate(vector13, m);
			}
			if (flag)
			{
				vector3 = SharpDX.Vector2.TransformCoordinate(vector3, m);
				vector4 = SharpDX.Vector2.TransformCoordinate(vector4, m);
				vector5 = SharpDX.Vector2.TransformCoordinate(vector5, m);
				vector8 = SharpDX.Vector2.TransformCoordinate(vector8, m);
				vector12 = SharpDX.Vector2.TransformCoordinate(vector12, m);
				vector9 = SharpDX.Vector2.TransformCoordinate(vector9, m);
			}
		}
		SharpDX.Vector2[] array2 = null;
		if (flag2)
		{
			// Fourteen triangles. The first twelve form a frame around the combined outline of the
			// pole and flag; the last two fill the gap opened between them.
			array2 = new SharpDX.Vector2[]
			{
				v3,
				v8,
				vector15,
				v3,
				vector15,
				vector6,
				v8,
				vector,
				vector15,
				vector15,
				vector,
				vector16,
				vector16,
				vector,
				v,
				vector13,
				vector16,
				v,
				v,
				v5,
				vector10,
				vector13,
				v,
				vector10,
				vector10,
				v5,
				v6,
				vector11,
				vector10,
				v6,
				v3,
				vector11,
				v6,
				v3,
				vector6,
				vector11,
				vector2,
				vector14,
				v2,
				vector2,
				v2,
				vector13
			};
		}
		// Border vertex count, zero when the border is off, so the loop below writes nothing for
		// it.
		int num10 = (array2 != null) ? array2.Length : 0;
		int num11 = 0;
		for (int i = 0; i < num9; i++)
		{
			ElvaRo.RenderingDefinitions.PointFloat pointFloat2 = default(ElvaRo.RenderingDefinitions.PointFloat);
			pointFloat2.X = points[i].X;
			pointFloat2.Y = points[i].Y;
			if (flag2)
			{
				for (int j = 0; j < num10; j++)
				{
					array[num11].Color = colors4[i];
					array[num11].X = pointFloat2.X + array2[j].X;
					array[num11].Y = pointFloat2.Y + array2[j].Y;
					num11++;
				}
			}
			// Colours for the next six slots are set before their positions are written. The count
			// must match the six vertices that follow.
			for (int k = 0; k < 6; k++)
			{
				array[num11 + k].Color = colors[i];
			}
			// The flag is drawn as two triangles over its four corners.
			array[num11].X = pointFloat2.X + vector14.X;
			array[num11].Y = pointFloat2.Y + vector14.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector15.X;
			array[num11].Y = pointFloat2.Y + vector15.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector16.X;
			array[num11].Y = pointFloat2.Y + vector16.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector16.X;
			array[num11].Y = pointFloat2.Y + vector16.Y;
			num11++;
			array[num11].X = pointFloat2.X + v2.X;
			array[num11].Y = pointFloat2.Y + v2.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector14.X;
			array[num11].Y = pointFloat2.Y + vector14.Y;
			num11++;
			for (int l = 0; l < 6; l++)
			{
				array[num11 + l].Color = colors2[i];
			}
			// The pole is drawn as two triangles over its four corners.
			array[num11].X = pointFloat2.X + vector6.X;
			array[num11].Y = pointFloat2.Y + vector6.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector7.X;
			array[num11].Y = pointFloat2.Y + vector7.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector10.X;
			array[num11].Y = pointFloat2.Y + vector10.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector10.X;
			array[num11].Y = pointFloat2.Y + vector10.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector11.X;
			array[num11].Y = pointFloat2.Y + vector11.Y;
			num11++;
			array[num11].X = pointFloat2.X + vector6.X;
			array[num11].Y = pointFloat2.Y + vector6.Y;
			num11++;
			if (flag)
			{
				// The symbol triangles are written only when the symbol was counted into the array
				// size above.
				for (int n = 0; n < 6; n++)
				{
					array[num11 + n].Color = colors3[i];
				}
				array[num11].X = pointFloat2.X + vector3.X;
				array[num11].Y = pointFloat2.Y + vector3.Y;
				num11++;
				array[num11].X = pointFloat2.X + vector4.X;
				array[num11].Y = pointFloat2.Y + vector4.Y;
				num11++;
				array[num11].X = pointFloat2.X + vector5.X;
				array[num11].Y = pointFloat2.Y + vector5.Y;
				num11++;
				array[num11].X = pointFloat2.X + vector8.X;
				array[num11].Y = pointFloat2.Y + vector8.Y;
				num11++;
				array[num11].X = pointFloat2.X + vector12.X;
				array[num11].Y = pointFloat2.Y + vector12.Y;
				num11++;
				array[num11].X = pointFloat2.X + vector9.X;
				array[num11].Y = pointFloat2.Y + vector9.Y;
				num11++;
			}
		}
		return array;
	}

	/// <summary>
	/// Swap two variables
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="value1">First var</param>
	/// <param name="value2">Second var</param>
	public static void rbiiq<T>(ref T value1, ref T value2)
	{
		T val = value1;
		value1 = value2;
		value2 = val;
	}

	/// <summary>
	/// Returns the number of values from start to end, inclusive, in a range that wraps around after the given length.
	/// <param name="start">First value of the range</param>
	/// <param name="end">Last value of the range</param>
	/// <param name="length">Length of the wrapping range</param>
	/// </summary>
	public static int rbiir(int start, int end, int length)
	{
		// Start 6, end 1 and length 8 count the values 6, 7, 0, 1: 8 - 6 + 1 + 1 = 4. Start equal
		// to end gives 1.
		if (start <= end)
		{
			return end - start + 1;
		}
		return length - start + end + 1;
	}

	/// <summary>
	/// Finds if, and where, the segments given by two pairs of points intersect.
	/// </summary>
	internal static bool rbiei(ElvaRo.RenderingDefinitions.PointFloat a1, ElvaRo.RenderingDefinitions.PointFloat a2, ElvaRo.RenderingDefinitions.PointFloat b1, ElvaRo.RenderingDefinitions.PointFloat b2, out ElvaRo.RenderingDefinitions.PointFloat intersection)
	{
		// Left at its default value whenever the method returns false.
		intersection = default(ElvaRo.RenderingDefinitions.PointFloat);
		// Cross product of the two direction vectors. Zero means the segments are parallel or
		// collinear, so even overlapping collinear segments report no intersection.
		float num = (b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y);
		if (num == 0f)
		{
			return false;
		}
		// num2 and num3 are the numerators of the parameters along a and b. A sign opposite to num
		// means a negative parameter, which the checks below reject before any division.
		float num2 = (b2.X - b1.X) * (a1.Y - b1.Y) - (b2.Y - b1.Y) * (a1.X - b1.X);
		float num3 = (a2.X - a1.X) * (a1.Y - b1.Y) - (a2.Y - a1.Y) * (a1.X - b1.X);
		if (num < 0f && 0f < num2)
		{
			return false;
		}
		if (num2 < 0f && 0f < num)
		{
			return false;
		}
		if (num < 0f && 0f < num3)
		{
			return false;
		}
		if (num3 < 0f && 0f < num)
		{
			return false;
		}
		float num4 = num2 / num;
		float num5 = num3 / num;
		// Both parameters must lie in [0,1] inclusive, so touching at an endpoint counts. Example:
		// a from (0,0) to (2,2) and b from (0,2) to (2,0) give num = -8 and num2 = num3 = -4, so
		// both parameters are 0.5 and the intersection is (1,1).
		if (0f <= num4 && num4 <= 1f && 0f <= num5 && num5 <= 1f)
		{
			intersection = new ElvaRo.RenderingDefinitions.PointFloat(a1.X + num4 * (a2.X - a1.X), a1.Y + num4 * (a2.Y - a1.Y));
			return true;
		}
		return false;
	}
}
