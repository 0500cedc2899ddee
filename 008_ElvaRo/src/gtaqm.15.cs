/*
 * Turns point lists into triangle-list vertex arrays that draw thick lines. Each segment body
 * becomes a quad of two triangles, and the code can add round caps or joints as fans of triangles
 * around a circle of offsets, built once per call. The gtanh vertices hold a position in
 * dvaep/dvaeq and a per-point color in dvaer; the gtani vertices hold a position in fjwej and a
 * float in fjwek. Points are read either as independent pairs or as a connected polyline. ceifw,
 * ceifx and ceifz take their arrays from a buffer or from ceihz and report how many vertices they
 * wrote, so callers must draw only that many vertices.
 */
using SharpDX;
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
internal partial class gtaqm:
	RenderingEngineBase,
	gtast
{
	/// <summary>
	/// Builds triangles for independent point pairs. Each pair gets a round disc at its start
	/// point, and the last pair also gets one at its end point. Returns null for fewer than two
	/// points.
	/// </summary>
	gtanh[] ceifv(PointFloat[] points, float lineWidth, gtarz style, int styleValue, gtasa styleOptions, int defaultColor, gtasd renderMode, int[] colors)
	{
		int pointCount = points.Length;
		int color = defaultColor;
		// A null colors array, or one whose length differs from the point count, is replaced
		// entirely with defaultColor. For example, 5 colors for 6 points gives all 6 points
		// defaultColor.
		if (colors == null || colors.Length != pointCount)
		{
			colors = new int[pointCount];
			for (int i = 0; i < pointCount; i++)
				colors[i] = color;
		}
		float halfWidth = lineWidth / 2f;
		gtanh[] result;
		if (pointCount < 2)
		{
			result = null;
		}
		else
		{
			// The disc resolution grows with width. lineWidth 8 gives sqrt(16) = 4, so 4 + 2*4 =
			// 12 segments; lineWidth 1 truncates sqrt(2) to 1 and gives 6; lineWidth 0 gives 4.
			int circleSegments = 4 + 2 * (int)Math.Sqrt((double)(lineWidth + lineWidth));
			Vector2 unitX = new Vector2(1f, 0f);
			Matrix scaling = Matrix.Scaling(halfWidth, halfWidth, 0f);
			Matrix rotation = Matrix.Identity;
			Vector2[] circle = new Vector2[circleSegments];
			// circle[i] becomes halfWidth*(cos(2πi/n), sin(2πi/n)). The rotation is updated after
			// its use, so circle[0] is (halfWidth, 0). These values are offsets from a center
			// point.
			for (int i = 0; i < circleSegments; i++)
			{
				circle[i] = unitX;
				circle[i] = Vector2.TransformCoordinate(circle[i], rotation * scaling);
				rotation = Matrix.RotationZ((i + 1) * 2f * 3.1415927f / circleSegments);
			}
			// Points are consumed two at a time, so a trailing odd point is ignored. For example,
			// 5 points give 2 pairs.
			int segmentCount = pointCount / 2;
			// Each pair needs 2 quad triangles plus a start fan of circleSegments triangles, and
			// one extra end fan is added for the last pair, at 3 vertices per triangle. For
			// example, 2 pairs with 12 segments gives (4 + 36)*3 = 120 vertices, which the loop
			// fills exactly.
			gtanh[] vertices = new gtanh[(segmentCount * 2 + (segmentCount + 1) * circleSegments) * 3];
			PointFloat start = default(PointFloat);
			PointFloat startLeft = default(PointFloat);
			PointFloat startRight = default(PointFloat);
			PointFloat end = default(PointFloat);
			PointFloat endLeft = default(PointFloat);
			PointFloat endRight = default(PointFloat);
			float angle = 0f;
			int index = 0;
			int startColor = 0;
			int endColor = 0;
			for (int i = 0; i < segmentCount; i++)
			{
				start = points[i * 2];
				end = points[i * 2 + 1];
				startColor = colors[i * 2];
				endColor = colors[i * 2 + 1];
				// Each fan triangle is the center, circle[j] and circle[j+1]. The last index wraps
				// to 0 so the disc closes.
				for (int j = 0; j < circleSegments; j++)
				{
					vertices[index].dvaep = start.X;
					vertices[index].dvaeq = start.Y;
					vertices[index].dvaer = startColor;
					index++;
					vertices[index].dvaep = start.X + circle[j].X;
					vertices[index].dvaeq = start.Y + circle[j].Y;
					vertices[index].dvaer = startColor;
					index++;
					int next = j + 1;
					if (j == circleSegments - 1)
						next = 0;
					vertices[index].dvaep = start.X + circle[next].X;
					vertices[index].dvaeq = start.Y + circle[next].Y;
					vertices[index].dvaer = startColor;
					index++;
				}
				// For a zero-length pair, angle keeps the previous pair's value, or 0 on the first
				// pair.
				if (start.X != end.X || start.Y != end.Y)
					angle = RenderingEngineBase.hnqdm(start.X, start.Y, end.X, end.Y);
				// The two long edges lie halfWidth away from the points, in the directions angle
				// minus cfPI_Per2 and angle plus cfPI_Per2.
				float offsetX = halfWidth * (float)Math.Cos((double)(angle - cfPI_Per2));
				float offsetY = halfWidth * (float)Math.Sin((double)(angle - cfPI_Per2));
				startLeft.X = start.X + offsetX;
				startLeft.Y = start.Y + offsetY;
				endLeft.X = end.X + offsetX;
				endLeft.Y = end.Y + offsetY;
				offsetX = halfWidth * (float)Math.Cos((double)(angle + cfPI_Per2));
				offsetY = halfWidth * (float)Math.Sin((double)(angle + cfPI_Per2));
				startRight.X = start.X + offsetX;
				startRight.Y = start.Y + offsetY;
				endRight.X = end.X + offsetX;
				endRight.Y = end.Y + offsetY;
				// The triangles (startLeft, endRight, startRight) and (startLeft, endLeft,
				// endRight) cover the quad. Start-side vertices take startColor and end-side
				// vertices take endColor, so the color blends along the segment.
				vertices[index].dvaep = startLeft.X;
				vertices[index].dvaeq = startLeft.Y;
				vertices[index].dvaer = startColor;
				index++;
				vertices[index].dvaep = endRight.X;
				vertices[index].dvaeq = endRight.Y;
				vertices[index].dvaer = endColor;
				index++;
				vertices[index].dvaep = startRight.X;
				vertices[index].dvaeq = startRight.Y;
				vertices[index].dvaer = startColor;
				index++;
				vertices[index].dvaep = startLeft.X;
				vertices[index].dvaeq = startLeft.Y;
				vertices[index].dvaer = startColor;
				index++;
				vertices[index].dvaep = endLeft.X;
				vertices[index].dvaeq = endLeft.Y;
				vertices[index].dvaer = endColor;
				index++;
				vertices[index].dvaep = endRight.X;
				vertices[index].dvaeq = endRight.Y;
				vertices[index].dvaer = endColor;
				index++;
				// Only the final pair gets a disc at its end point; earlier pairs end flat unless
				// the next pair's start disc overlaps them.
				if (i == segmentCount - 1)
					for (int j = 0; j < circleSegments; j++)
					{
						vertices[index].dvaep = end.X;
						vertices[index].dvaeq = end.Y;
						vertices[index].dvaer = endColor;
						index++;
						vertices[index].dvaep = end.X + circle[j].X;
						vertices[index].dvaeq = end.Y + circle[j].Y;
						vertices[index].dvaer = endColor;
						index++;
						int next = j + 1;
						if (j == circleSegments - 1)
							next = 0;
						vertices[index].dvaep = end.X + circle[next].X;
						vertices[index].dvaeq = end.Y + circle[next].Y;
						vertices[index].dvaer = endColor;
						index++;
					}
			}
			result = vertices;
		}
		return result;
	}

	/// <summary>
	/// Writes quads for independent point pairs into the buffer's vertex array and returns how many
	/// vertices were written. The corner positions come from hnqfc, using angles[i] and halfWidth
	/// for each pair.
	/// </summary>
	int ceifw(gtaqf buffer, PointFloat[] points, float[] angles, float lineWidth, gtarz style, int styleValue, gtasa styleOptions, int defaultColor, int[] colors)
	{
		int pointCount = points.Length;
		int color = defaultColor;
		bool singleColor = false;
		// With null colors every vertex uses defaultColor and no array is built. With a length
		// mismatch, a filled array of defaultColor replaces the one given.
		if (colors == null)
			singleColor = true;
		else if (colors.Length != pointCount)
		{
			colors = new int[pointCount];
			for (int i = 0; i < pointCount; i++)
				colors[i] = color;
		}
		float halfWidth = lineWidth / 2f;
		int segmentCount = pointCount / 2;
		int vertexCount = segmentCount * 6;
		gtanh[] vertices = buffer.apfmm;
		// The buffer's existing apfmm array is reused when it exists and apfmg is at least the
		// needed count. Otherwise ceihz supplies the array for this buffer; its reallocated flag
		// is not passed on.
		if (vertices == null || buffer.apfmg < vertexCount)
		{
			bool reallocated;
			vertices = ceihz(buffer, vertexCount, out reallocated);
		}
		PointFloat corner1 = default(PointFloat);
		PointFloat corner2 = default(PointFloat);
		PointFloat corner3 = default(PointFloat);
		PointFloat corner4 = default(PointFloat);
		int startColor = color;
		int endColor = color;
		int startIndex = 0;
		int endIndex = 0;
		int index = 0;
		for (int i = 0; i < segmentCount; i++)
		{
			startIndex = i * 2;
			endIndex = startIndex + 1;
			// angles is indexed by pair, not by point, so it needs at least segmentCount entries.
			RenderingEngineBase.hnqfc(angles[i], halfWidth, points[startIndex], points[endIndex], out corner1, out corner2, out corner3, out corner4);
			if (!singleColor)
			{
				startColor = colors[startIndex];
				endColor = colors[endIndex];
			}
			// Corners 1 and 2 take the start color and corners 3 and 4 the end color. The
			// triangles are (1, 4, 2) and (1, 3, 4).
			vertices[index].dvaep = corner1.X;
			vertices[index].dvaeq = corner1.Y;
			vertices[index].dvaer = startColor;
			index++;
			vertices[index].dvaep = corner4.X;
			vertices[index].dvaeq = corner4.Y;
			vertices[index].dvaer = endColor;
			index++;
			vertices[index].dvaep = corner2.X;
			vertices[index].dvaeq = corner2.Y;
			vertices[index].dvaer = startColor;
			index++;
			vertices[index].dvaep = corner1.X;
			vertices[index].dvaeq = corner1.Y;
			vertices[index].dvaer = startColor;
			index++;
			vertices[index].dvaep = corner3.X;
			vertices[index].dvaeq = corner3.Y;
			vertices[index].dvaer = endColor;
			index++;
			vertices[index].dvaep = corner4.X;
			vertices[index].dvaeq = corner4.Y;
			vertices[index].dvaer = endColor;
			index++;
		}
		// Equals 6 per pair. For example, 7 points give 3 pairs and 18 vertices.
		return index;
	}

	/// <summary>
	/// Builds triangles for either a connected polyline or independent pairs, with optional end
	/// discs (roundJoints) and start discs (roundStart) and per-point colors. The array comes from
	/// ceihz and may be longer than vertexCount, which holds the number actually written.
	/// </summary>
	gtanh[] ceifx(PointFloat[] points, bool separateSegments, float lineWidth, gtarz style, int styleValue, gtasa styleOptions, int defaultColor, gtasd renderMode, bool roundJoints, bool roundStart, int[] colors, out int vertexCount, out bool reallocated)
	{
		vertexCount = 0;
		reallocated = false;
		int pointCount = points.Length;
		int color = defaultColor;
		if (colors == null || colors.Length != points.Length)
		{
			colors = new int[pointCount];
			for (int i = 0; i < pointCount; i++)
				colors[i] = color;
		}
		float halfWidth = lineWidth / 2f;
		gtanh[] result;
		if (pointCount < 2)
		{
			result = null;
		}
		else
		{
			int circleSegments = 4 + 2 * (int)Math.Sqrt((double)(lineWidth + lineWidth));
			Vector2 unitX = new Vector2(1f, 0f);
			Matrix scaling = Matrix.Scaling(halfWidth, halfWidth, 0f);
			Matrix rotation = Matrix.Identity;
			Vector2[] circle = new Vector2[circleSegments];
			for (int i = 0; i < circleSegments; i++)
			{
				circle[i] = unitX;
				circle[i] = Vector2.TransformCoordinate(circle[i], rotation * scaling);
				rotation = Matrix.RotationZ((i + 1) * 2f * 3.1415927f / circleSegments);
			}
			// The triangle budget is sized to match what the loop below emits in each mode.
			int segmentCount = pointCount - 1;
			int triangleCount;
			// In pair mode, pointCount covers 2 triangles per pair, and each requested disc adds
			// circleSegments per pair.
			if (separateSegments)
			{
				triangleCount = pointCount;
				if (roundJoints)
					triangleCount += pointCount / 2 * circleSegments;
				if (roundStart)
					triangleCount += pointCount / 2 * circleSegments;
			}
			else
			{
				// In polyline mode there are 2 triangles per segment plus a disc at each interior
				// point, and roundJoints adds a disc at the last end. For example, 4 points and 12
				// segments give 6 + 2*12 = 30 triangles, or 6 + 3*12 = 42 with roundJoints, plus
				// 12 with roundStart.
				triangleCount = segmentCount * 2 + (segmentCount - 1) * circleSegments;
				if (roundJoints)
					triangleCount = segmentCount * 2 + segmentCount * circleSegments;
				if (roundStart)
					triangleCount += circleSegments;
			}
			int vertexCapacity = triangleCount * 3;
			// With a null buffer, ceihz supplies a fresh array; reallocated is passed back to the
			// caller.
			gtanh[] vertices = ceihz(null, vertexCapacity, out reallocated);
			PointFloat start = default(PointFloat);
			PointFloat startLeft = default(PointFloat);
			PointFloat startRight = default(PointFloat);
			PointFloat end = default(PointFloat);
			PointFloat endLeft = default(PointFloat);
			PointFloat endRight = default(PointFloat);
			PointFloat nextStart = default(PointFloat);
			PointFloat nextStartLeft = default(PointFloat);
			PointFloat nextStartRight = default(PointFloat);
			PointFloat nextEnd = default(PointFloat);
			PointFloat nextEndLeft = default(PointFloat);
			PointFloat nextEndRight = default(PointFloat);
			float angle = 0f;
			float nextAngle = 0f;
			bool isLast = false;
			int index = 0;
			int startColor = 0;
			int endColor = 0;
			int lastPoint = pointCount - 1;
			// The line counts as closed when the first and last points are exactly equal.
			bool closed = points[0].X == points[lastPoint].X && points[0].Y == points[lastPoint].Y;
			int lastSegment = segmentCount - 1;
			// In pair mode isLast is set once here and stays true for every pair.
			if (separateSegments)
				isLast = true;
			int colorCount = colors.Length;
			// In polyline mode, geometry is computed directly only for i == 0; later segments
			// reuse the values prepared on the previous pass. In pair mode, the extra i++ at the
			// bottom steps i by 2, giving pairs (0,1), (2,3) and so on.
			for (int i = 0; i < segmentCount; i++)
			{
				bool computeSegment;
				if (separateSegments)
					computeSegment = true;
				else
				{
					computeSegment = i == 0;
					isLast = i == lastSegment;
				}
				// Stops before colors[i + 1] would be read past the end of the array.
				if (colorCount <= i + 1)
					break;
				if (computeSegment)
				{
					start = points[i];
					end = points[i + 1];
					startColor = colors[i];
					endColor = colors[i + 1];
					// Start discs are drawn on the first segment in polyline mode and on every
					// pair in pair mode. Their vertices use endColor.
					if (roundStart)
						for (int j = 0; j < circleSegments; j++)
						{
							vertices[index].dvaep = start.X;
							vertices[index].dvaeq = start.Y;
							vertices[index].dvaer = endColor;
							index++;
							vertices[index].dvaep = start.X + circle[j].X;
							vertices[index].dvaeq = start.Y + circle[j].Y;
							vertices[index].dvaer = endColor;
							index++;
							int next = j + 1;
							if (j == circleSegments - 1)
								next = 0;
							vertices[index].dvaep = start.X + circle[next].X;
							vertices[index].dvaeq = start.Y + circle[next].Y;
							vertices[index].dvaer = endColor;
							index++;
						}
					// For a zero-length segment, angle keeps its previous value, or 0 at first.
					if (start.X != end.X || start.Y != end.Y)
					{
						float dx = end.X - start.X;
						angle = (float)Math.Atan2((double)(end.Y - start.Y), (double)dx);
					}
					// The offset is (halfWidth*sin, -halfWidth*cos), which is perpendicular to the
					// direction.
					float offsetX = halfWidth * (float)Math.Sin((double)angle);
					float offsetY = -halfWidth * (float)Math.Cos((double)angle);
					// For example, angle 0 with halfWidth 2 gives an offset of (0, -2): startLeft
					// is start + (0, -2) and startRight is start + (0, 2).
					startLeft.X = start.X + offsetX;
					startLeft.Y = start.Y + offsetY;
					endLeft.X = end.X + offsetX;
					endLeft.Y = end.Y + offsetY;
					startRight.X = start.X - offsetX;
					startRight.Y = start.Y - offsetY;
					endRight.X = end.X - offsetX;
					endRight.Y = end.Y - offsetY;
				}
				else
				{
					// Takes the segment prepared on the previous pass. The previous endColor
					// equals colors[i], so it becomes this segment's start color.
					angle = nextAngle;
					start = nextStart;
					end = nextEnd;
					startLeft = nextStartLeft;
					endLeft = nextEndLeft;
					startRight = nextStartRight;
					endRight = nextEndRight;
					startColor = endColor;
					endColor = colors[i + 1];
				}
				// Prepares the following segment only in polyline mode and only before the last
				// segment. A zero-length following segment keeps the prior nextAngle.
				if (!isLast && !separateSegments && i < segmentCount - 1)
				{
					nextStart = end;
					nextEnd = points[i + 2];
					if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
					{
						float nextDx = nextEnd.X - nextStart.X;
						nextAngle = (float)Math.Atan2((double)(nextEnd.Y - nextStart.Y), (double)nextDx);
					}
					float nextOffsetX = halfWidth * (float)Math.Sin(nextAngle);
					float nextOffsetY = -halfWidth * (float)Math.Cos(nextAngle);
					nextStartLeft.X = nextStart.X + nextOffsetX;
					nextStartLeft.Y = nextStart.Y + nextOffsetY;
					nextEndLeft.X = nextEnd.X + nextOffsetX;
					nextEndLeft.Y = nextEnd.Y + nextOffsetY;
					nextStartRight.X = nextStart.X - nextOffsetX;
					nextStartRight.Y = nextStart.Y - nextOffsetY;
					nextEndRight.X = nextEnd.X - nextOffsetX;
					nextEndRight.Y = nextEnd.Y - nextOffsetY;
				}
				// These are the same two quad triangles with the same color split as in ceifv.
				vertices[index].dvaep = startLeft.X;
				vertices[index].dvaeq = startLeft.Y;
				vertices[index].dvaer = startColor;
				index++;
				vertices[index].dvaep = endRight.X;
				vertices[index].dvaeq = endRight.Y;
				vertices[index].dvaer = endColor;
				index++;
				vertices[index].dvaep = startRight.X;
				vertices[index].dvaeq = startRight.Y;
				vertices[index].dvaer = startColor;
				index++;
				vertices[index].dvaep = startLeft.X;
				vertices[index].dvaeq = startLeft.Y;
				vertices[index].dvaer = startColor;
				index++;
				vertices[index].dvaep = endLeft.X;
				vertices[index].dvaeq = endLeft.Y;
				vertices[index].dvaer = endColor;
				index++;
				vertices[index].dvaep = endRight.X;
				vertices[index].dvaeq = endRight.Y;
				vertices[index].dvaer = endColor;
				index++;
				// In effect, a disc is drawn at the end of every polyline segment except the last.
				// The last segment, and every pair in pair mode, gets a disc only when roundJoints
				// is set.
				if (!isLast && pointCount != 2 || (isLast & closed & roundJoints || isLast & roundJoints))
				{
					for (int j = 0; j < circleSegments; j++)
					{
						vertices[index].dvaep = end.X;
						vertices[index].dvaeq = end.Y;
						vertices[index].dvaer = endColor;
						index++;
						vertices[index].dvaep = end.X + circle[j].X;
						vertices[index].dvaeq = end.Y + circle[j].Y;
						vertices[index].dvaer = endColor;
						index++;
						int next = j + 1;
						if (j == circleSegments - 1)
							next = 0;
						vertices[index].dvaep = end.X + circle[next].X;
						vertices[index].dvaeq = end.Y + circle[next].Y;
						vertices[index].dvaer = endColor;
						index++;
					}
				}
				if (separateSegments)
					i++;
			}
			// This is the number of vertices filled, which may be fewer than the array length.
			vertexCount = index;
			result = vertices;
		}
		return result;
	}

	/// <summary>
	/// Same geometry as ceifx, but each vertex carries a float from values instead of a color.
	/// values is read per point and must not be null. The result is trimmed to exactly the vertices
	/// written.
	/// </summary>
	gtani[] ceify(PointFloat[] points, bool separateSegments, float lineWidth, gtarz style, int styleValue, gtasa styleOptions, gtasd renderMode, bool roundJoints, bool roundStart, float[] values)
	{
		int pointCount = points.Length;
		float halfWidth = lineWidth / 2f;
		gtani[] result;
		if (pointCount < 2)
		{
			result = null;
		}
		else
		{
			int circleSegments = 4 + 2 * (int)Math.Sqrt((double)(lineWidth + lineWidth));
			Vector2 unitX = new Vector2(1f, 0f);
			Matrix scaling = Matrix.Scaling(halfWidth, halfWidth, 0f);
			Matrix rotation = Matrix.Identity;
			Vector2[] circle = new Vector2[circleSegments];
			for (int i = 0; i < circleSegments; i++)
			{
				circle[i] = unitX;
				circle[i] = Vector2.TransformCoordinate(circle[i], rotation * scaling);
				rotation = Matrix.RotationZ((i + 1) * 2f * 3.1415927f / circleSegments);
			}
			int segmentCount = pointCount - 1;
			// The end disc of the last segment is budgeted when roundJoints is set or the line is
			// closed. Pair mode adds one more disc, and a second one when there is a single
			// segment.
			int triangleCount = segmentCount * 2 + (segmentCount - 1) * circleSegments;
			if (roundJoints || (points[0].X == points[pointCount - 1].X && points[0].Y == points[pointCount - 1].Y))
				triangleCount = segmentCount * 2 + segmentCount * circleSegments;
			if (roundStart)
				triangleCount += circleSegments;
			if (separateSegments)
			{
				triangleCount += circleSegments;
				if (segmentCount == 1)
					triangleCount += circleSegments;
			}
			gtani[] vertices = new gtani[triangleCount * 3];
			PointFloat start = default(PointFloat);
			PointFloat startLeft = default(PointFloat);
			PointFloat startRight = default(PointFloat);
			PointFloat end = default(PointFloat);
			PointFloat endLeft = default(PointFloat);
			PointFloat endRight = default(PointFloat);
			PointFloat nextStart = default(PointFloat);
			PointFloat nextStartLeft = default(PointFloat);
			PointFloat nextStartRight = default(PointFloat);
			PointFloat nextEnd = default(PointFloat);
			PointFloat nextEndLeft = default(PointFloat);
			PointFloat nextEndRight = default(PointFloat);
			float angle = 0f;
			float nextAngle = 0f;
			bool isLast = false;
			int index = 0;
			int lastPoint = points.Length - 1;
			bool closed = points[0].X == points[lastPoint].X && points[0].Y == points[lastPoint].Y;
			int lastSegment = segmentCount - 1;
			// In pair mode isLast flips on every pair, so pairs alternate: the first is false, the
			// second true, and so on.
			if (separateSegments)
				isLast = true;
			int valueCount = values.Length;
			for (int i = 0; i < segmentCount; i++)
			{
				bool computeSegment;
				if (separateSegments)
				{
					isLast = !isLast;
					computeSegment = true;
				}
				else
				{
					computeSegment = i == 0;
					isLast = i == lastSegment;
				}
				// If values is shorter than points, the line is cut short. For example, 5 points
				// with 3 values draw only segments 0 and 1.
				if (valueCount <= i + 1)
					break;
				if (computeSegment)
				{
					start = points[i];
					end = points[i + 1];
					// Start-disc vertices all take values[i + 1].
					if (roundStart)
						for (int j = 0; j < circleSegments; j++)
						{
							vertices[index].fjwej.X = start.X;
							vertices[index].fjwej.Y = start.Y;
							vertices[index].fjwek = values[i + 1];
							index++;
							vertices[index].fjwej.X = start.X + circle[j].X;
							vertices[index].fjwej.Y = start.Y + circle[j].Y;
							vertices[index].fjwek = values[i + 1];
							index++;
							int next = j + 1;
							if (j == circleSegments - 1)
								next = 0;
							vertices[index].fjwej.X = start.X + circle[next].X;
							vertices[index].fjwej.Y = start.Y + circle[next].Y;
							vertices[index].fjwek = values[i + 1];
							index++;
						}
					if (start.X != end.X || start.Y != end.Y)
					{
						float dx = end.X - start.X;
						angle = (float)Math.Atan2((double)(end.Y - start.Y), (double)dx);
					}
					float offsetX = halfWidth * (float)Math.Sin(angle);
					float offsetY = -halfWidth * (float)Math.Cos(angle);
					startLeft.X = start.X + offsetX;
					startLeft.Y = start.Y + offsetY;
					endLeft.X = end.X + offsetX;
					endLeft.Y = end.Y + offsetY;
					startRight.X = start.X - offsetX;
					startRight.Y = start.Y - offsetY;
					endRight.X = end.X - offsetX;
					endRight.Y = end.Y - offsetY;
				}
				else
				{
					angle = nextAngle;
					start = nextStart;
					end = nextEnd;
					startLeft = nextStartLeft;
					endLeft = nextEndLeft;
					startRight = nextStartRight;
					endRight = nextEndRight;
				}
				if (!isLast && i < segmentCount - 1)
				{
					nextStart = end;
					nextEnd = points[i + 2];
					if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
					{
						float nextDx = nextEnd.X - nextStart.X;
						nextAngle = (float)Math.Atan2((double)(nextEnd.Y - nextStart.Y), (double)nextDx);
					}
					float nextOffsetX = halfWidth * (float)Math.Sin(nextAngle);
					float nextOffsetY = -halfWidth * (float)Math.Cos(nextAngle);
					nextStartLeft.X = nextStart.X + nextOffsetX;
					nextStartLeft.Y = nextStart.Y + nextOffsetY;
					nextEndLeft.X = nextEnd.X + nextOffsetX;
					nextEndLeft.Y = nextEnd.Y + nextOffsetY;
					nextStartRight.X = nextStart.X - nextOffsetX;
					nextStartRight.Y = nextStart.Y - nextOffsetY;
					nextEndRight.X = nextEnd.X - nextOffsetX;
					nextEndRight.Y = nextEnd.Y - nextOffsetY;
				}
				// Start-side vertices take values[i] and end-side vertices take values[i + 1], so
				// the value blends along the segment.
				vertices[index].fjwej.X = startLeft.X;
				vertices[index].fjwej.Y = startLeft.Y;
				vertices[index].fjwek = values[i];
				index++;
				vertices[index].fjwej.X = endRight.X;
				vertices[index].fjwej.Y = endRight.Y;
				vertices[index].fjwek = values[i + 1];
				index++;
				vertices[index].fjwej.X = startRight.X;
				vertices[index].fjwej.Y = startRight.Y;
				vertices[index].fjwek = values[i];
				index++;
				vertices[index].fjwej.X = startLeft.X;
				vertices[index].fjwej.Y = startLeft.Y;
				vertices[index].fjwek = values[i];
				index++;
				vertices[index].fjwej.X = endLeft.X;
				vertices[index].fjwej.Y = endLeft.Y;
				vertices[index].fjwek = values[i + 1];
				index++;
				vertices[index].fjwej.X = endRight.X;
				vertices[index].fjwej.Y = endRight.Y;
				vertices[index].fjwek = values[i + 1];
				index++;
				// An end disc is drawn unless this is the last segment of an open line without
				// roundJoints. In pair mode, the alternating isLast decides which pairs get a
				// disc.
				if (!isLast || closed || roundJoints)
					for (int j = 0; j < circleSegments; j++)
					{
						vertices[index].fjwej.X = end.X;
						vertices[index].fjwej.Y = end.Y;
						vertices[index].fjwek = values[i + 1];
						index++;
						vertices[index].fjwej.X = end.X + circle[j].X;
						vertices[index].fjwej.Y = end.Y + circle[j].Y;
						vertices[index].fjwek = values[i + 1];
						index++;
						int next = j + 1;
						if (j == circleSegments - 1)
							next = 0;
						vertices[index].fjwej.X = end.X + circle[next].X;
						vertices[index].fjwej.Y = end.Y + circle[next].Y;
						vertices[index].fjwek = values[i + 1];
						index++;
					}
				if (separateSegments)
					i++;
			}
			// Trims the budgeted array down to the vertices actually written.
			Array.Resize<gtani>(ref vertices, index);
			result = vertices;
		}
		return result;
	}

	/// <summary>
	/// Builds single-color triangles for a polyline or independent pairs without discs. In polyline
	/// mode, two triangles at each interior point fill the gap between adjacent quads. The array
	/// comes from ceihz, and vertexCount holds the number of vertices written.
	/// </summary>
	gtanh[] ceifz(PointFloat[] points, bool separateSegments, float lineWidth, int color, out int vertexCount, out bool reallocated)
	{
		vertexCount = 0;
		reallocated = false;
		int pointCount = points.Length;
		gtanh[] result;
		if (pointCount < 2)
			result = null;
		else
		{
			int segmentCount = pointCount - 1;
			int capacity;
			// In pair mode the capacity is 6 per pair. In polyline mode it is 6 per segment plus 6
			// per interior joint; for example, 4 points give 3 segments and 2*12 + 6 = 30 = 18 +
			// 12.
			if (separateSegments)
				capacity = pointCount / 2 * 6;
			else
				capacity = (segmentCount - 1) * 12 + 6;
			gtanh[] vertices = ceihz(null, capacity, out reallocated);
			PointFloat start = default(PointFloat);
			PointFloat startLeft = default(PointFloat);
			PointFloat startRight = default(PointFloat);
			PointFloat end = default(PointFloat);
			PointFloat endLeft = default(PointFloat);
			PointFloat endRight = default(PointFloat);
			PointFloat nextStart = default(PointFloat);
			PointFloat nextStartLeft = default(PointFloat);
			PointFloat nextStartRight = default(PointFloat);
			PointFloat nextEnd = default(PointFloat);
			PointFloat nextEndLeft = default(PointFloat);
			PointFloat nextEndRight = default(PointFloat);
			PointFloat joint1 = default(PointFloat);
			PointFloat joint2 = default(PointFloat);
			PointFloat joint3 = default(PointFloat);
			PointFloat joint4 = default(PointFloat);
			PointFloat joint5 = default(PointFloat);
			PointFloat joint6 = default(PointFloat);
			float halfWidth = lineWidth / 2f;
			bool isLast = false;
			int index = 0;
			bool jointPending = false;
			int firstColor = color;
			int secondColor = firstColor;
			int jointColor1 = firstColor;
			int jointColor2 = firstColor;
			if (separateSegments)
				isLast = true;
			int lastSegment = segmentCount - 1;
			for (int i = 0; i < segmentCount; i++)
			{
				bool computeSegment;
				if (separateSegments)
				{
					isLast = !isLast;
					computeSegment = true;
				}
				else
				{
					computeSegment = i == 0;
					isLast = (i == lastSegment);
				}
				// A joint computed on the previous pass is written before this segment's quad,
				// then cleared. Each pending joint is therefore emitted exactly once.
				if (jointPending && !separateSegments)
				{
					vertices[index].dvaep = joint1.X;
					vertices[index].dvaeq = joint1.Y;
					vertices[index].dvaer = jointColor1;
					index++;
					vertices[index].dvaep = joint2.X;
					vertices[index].dvaeq = joint2.Y;
					vertices[index].dvaer = jointColor1;
					index++;
					vertices[index].dvaep = joint3.X;
					vertices[index].dvaeq = joint3.Y;
					vertices[index].dvaer = jointColor1;
					index++;
					vertices[index].dvaep = joint4.X;
					vertices[index].dvaeq = joint4.Y;
					vertices[index].dvaer = jointColor2;
					index++;
					vertices[index].dvaep = joint5.X;
					vertices[index].dvaeq = joint5.Y;
					vertices[index].dvaer = jointColor2;
					index++;
					vertices[index].dvaep = joint6.X;
					vertices[index].dvaeq = joint6.Y;
					vertices[index].dvaer = jointColor2;
					index++;
					jointPending = false;
				}
				// The normal is reset on every pass. A zero-length segment gets a zero offset, so
				// its quad collapses onto the center line.
				Vector2 normal = new Vector2(0f, 0f);
				if (computeSegment)
				{
					start = points[i];
					end = points[i + 1];
					if (start.X != end.X || start.Y != end.Y)
					{
						float dx = end.X - start.X;
						float dy = end.Y - start.Y;
						// For example, (0,0) to (10,0) gives (0, -10), normalized to (0, -1). With
						// halfWidth 3, startLeft is (0, -3).
						normal = new Vector2(dy, -dx);
						normal.Normalize();
					}
					float offsetX = halfWidth * normal.X;
					float offsetY = halfWidth * normal.Y;
					startLeft.X = start.X + offsetX;
					startLeft.Y = start.Y + offsetY;
					endLeft.X = end.X + offsetX;
					endLeft.Y = end.Y + offsetY;
					startRight.X = start.X - offsetX;
					startRight.Y = start.Y - offsetY;
					endRight.X = end.X - offsetX;
					endRight.Y = end.Y - offsetY;
				}
				else
				{
					start = nextStart;
					end = nextEnd;
					startLeft = nextStartLeft;
					endLeft = nextEndLeft;
					startRight = nextStartRight;
					endRight = nextEndRight;
				}
				if (!isLast && !separateSegments && i < segmentCount - 1)
				{
					nextStart = end;
					nextEnd = points[i + 2];
					// If the following segment has zero length, normal keeps what it holds: the
					// current segment's normal on the first pass, or the zero vector on later
					// passes.
					if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
					{
						float nextDx = nextEnd.X - nextStart.X;
						float nextDy = nextEnd.Y - nextStart.Y;
						normal = new Vector2(nextDy, -nextDx);
						normal.Normalize();
					}
					float nextOffsetX = halfWidth * normal.X;
					float nextOffsetY = halfWidth * normal.Y;
					nextStartLeft.X = nextStart.X + nextOffsetX;
					nextStartLeft.Y = nextStart.Y + nextOffsetY;
					nextEndLeft.X = nextEnd.X + nextOffsetX;
					nextEndLeft.Y = nextEnd.Y + nextOffsetY;
					nextStartRight.X = nextStart.X - nextOffsetX;
					nextStartRight.Y = nextStart.Y - nextOffsetY;
					nextEndRight.X = nextEnd.X - nextOffsetX;
					nextEndRight.Y = nextEnd.Y - nextOffsetY;
					// The triangles (endLeft, nextStartLeft, end) and (end, nextStartRight,
					// endRight) cover the wedge between the two quads at their shared point, one
					// on each side.
					joint1 = endLeft;
					joint2 = nextStartLeft;
					joint3 = end;
					joint4 = end;
					joint5 = nextStartRight;
					joint6 = endRight;
					jointPending = true;
				}
				// firstColor and secondColor both equal color, so the whole line is one color.
				vertices[index].dvaep = startLeft.X;
				vertices[index].dvaeq = startLeft.Y;
				vertices[index].dvaer = firstColor;
				index++;
				vertices[index].dvaep = endRight.X;
				vertices[index].dvaeq = endRight.Y;
				vertices[index].dvaer = firstColor;
				index++;
				vertices[index].dvaep = startRight.X;
				vertices[index].dvaeq = startRight.Y;
				vertices[index].dvaer = firstColor;
				index++;
				vertices[index].dvaep = startLeft.X;
				vertices[index].dvaeq = startLeft.Y;
				vertices[index].dvaer = secondColor;
				index++;
				vertices[index].dvaep = endLeft.X;
				vertices[index].dvaeq = endLeft.Y;
				vertices[index].dvaer = secondColor;
				index++;
				vertices[index].dvaep = endRight.X;
				vertices[index].dvaeq = endRight.Y;
				vertices[index].dvaer = secondColor;
				index++;
				if (separateSegments)
					i++;
			}
			// This is the number of vertices filled, which may be fewer than the array length.
			vertexCount = index;
			result = vertices;
		}
		return result;
	}
}
