/*
 * Turns point lists into triangle-list vertex arrays for wide lines by pushing each segment's
 * centre line halfWidth out to each side and filling the resulting quad with two triangles (six
 * vertices). The rbetn pair joins consecutive points into one polyline and drops points that fall
 * within one unit of the last kept point. The rbeto pair draws separate segments from points 0–1,
 * 2–3 and so on. Each of these pairs comes in a variant that stores an int colour and a variant
 * that stores a float value per vertex. rbetp and rbetq add circular triangle fans of radius
 * halfWidth at segment ends and blend per-point colours along each quad. Every method returns null
 * when fewer than two points are given.
 */
using ltrdc;
using System;

namespace ElvaRo.RenderingEngine.DirectX9
{
	internal partial class tavsu : RenderingEngineBase
	{
		/// <summary>
		/// Builds a connected polyline and stores a colour per vertex. Each segment's edges are
		/// derived from the angle rbidw gives for its start and end. While drawing a segment, the
		/// method also builds the edges of the following segment. The next iteration picks those up
		/// unless a skip forces it to rebuild them.
		/// </summary>
		private tavsw[] rbetn(RenderingDefinitions.PointFloat[] points, float lineWidth, tavvz lineStyle, int styleValue, tavwa styleOptions, tavwd renderOptions, int color, int[] colors = null)
		{
			int pointCount = points.Length;
			// A single point or an empty array yields null rather than an empty array, so callers
			// must check for null before using the result.
			if (pointCount < 2)
			{
				return null;
			}
			int segmentCount = pointCount - 1;
			// Capacity for the worst case in which every segment is drawn, at six vertices each.
			// The array is trimmed to the count actually written once the loop ends.
			tavsw[] vertices = new tavsw[segmentCount * 2 * 3];
			RenderingDefinitions.PointFloat start = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat end = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStart = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEnd = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStartLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEndLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStartRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEndRight = default(RenderingDefinitions.PointFloat);
			// angle is only reassigned when a segment has nonzero length. A zero-length segment
			// therefore reuses the previous angle, or 0 on the first segment, and its two
			// triangles collapse to zero area.
			float angle = 0f;
			float nextAngle = 0f;
			float halfWidth = lineWidth / 2f;
			float offsetX;
			float offsetY;
			int vertexIndex = 0;
			// Points are compared against a square box of ±1 around lastPoint, not against a
			// circle. For example, (10.9, 9.1) counts as close to (10, 10).
			float tolerance = 1f;
			bool skipped = false;
			RenderingDefinitions.PointFloat lastPoint = default(RenderingDefinitions.PointFloat);
			for (int i = 0; i < segmentCount; i++)
			{
				if (i == 0)
				{
					// Seeds the reference point for the first tolerance test. After that,
					// lastPoint always holds the end of the last drawn segment.
					lastPoint = points[0];
				}
				// A segment whose end lies in the tolerance box of the last kept point is merged
				// into the next one, which then starts at that kept point. The last segment is
				// always drawn.
				if (i < segmentCount - 1 && points[i + 1].X >= lastPoint.X - tolerance && points[i + 1].X <= lastPoint.X + tolerance && points[i + 1].Y >= lastPoint.Y - tolerance && points[i + 1].Y <= lastPoint.Y + tolerance)
				{
					// Setting skipped makes the next drawn segment rebuild its edges from
					// lastPoint. It cannot reuse the precomputed next values, because those belong
					// to the segment that was just dropped. For example, with points (0,0),
					// (0.5,0.5) and (10,0), iteration 0 is skipped, and iteration 1 draws one quad
					// from (0,0) to (10,0).
					skipped = true;
					continue;
				}
				bool isLast = i == segmentCount - 1;
				// The first segment, and the first one after a skipped iteration, computes its
				// edges directly. Every other segment reuses the "next" edges that the previous
				// iteration precomputed.
				if (i == 0 || skipped)
				{
					skipped = false;
					start = lastPoint;
					end = points[i + 1];
					// Skipping the angle for coincident points avoids asking rbidw for the
					// direction of a zero-length vector.
					if (start.X != end.X || start.Y != end.Y)
					{
						angle = RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
					}
					// Each offset has length halfWidth, because cos² + sin² = 1. Turning by
					// cfPI_Per2 in each direction puts the two edges on opposite sides of the
					// centre line, so the quad is lineWidth across.
					offsetX = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(angle - cfPI_Per2);
					startLeft.X = start.X + offsetX;
					startLeft.Y = start.Y + offsetY;
					endLeft.X = end.X + offsetX;
					endLeft.Y = end.Y + offsetY;
					offsetX = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(angle + cfPI_Per2);
					startRight.X = start.X + offsetX;
					startRight.Y = start.Y + offsetY;
					endRight.X = end.X + offsetX;
					endRight.Y = end.Y + offsetY;
				}
				else
				{
					// Reusing the precomputed edges keeps the corners at a shared point identical
					// between this segment and the one before.
					angle = nextAngle;
					start = nextStart;
					end = nextEnd;
					startLeft = nextStartLeft;
					endLeft = nextEndLeft;
					startRight = nextStartRight;
					endRight = nextEndRight;
				}
				// The next tolerance test measures from this segment's end, so a run of
				// near-duplicate points is merged into the segment that follows it.
				lastPoint = end;
				// A zero-length following segment is not precomputed; the next iteration then
				// builds its edges directly.
				skipped = !isLast && points[i + 2].X == end.X && points[i + 2].Y == end.Y;
				// If points[i + 2] equals end and i + 1 is not the last segment, the tolerance
				// test drops it. If i + 1 is the last segment, it is drawn with start equal to
				// end, which produces zero-area triangles at the current angle.
				if (!isLast && !skipped)
				{
					// Precomputes the following segment, which starts where this one ends.
					nextStart = end;
					nextEnd = points[i + 2];
					nextAngle = RenderingEngineBase.rbidw(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
					offsetX = halfWidth * (float)Math.Cos(nextAngle - cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(nextAngle - cfPI_Per2);
					nextStartLeft.X = nextStart.X + offsetX;
					nextStartLeft.Y = nextStart.Y + offsetY;
					nextEndLeft.X = nextEnd.X + offsetX;
					nextEndLeft.Y = nextEnd.Y + offsetY;
					offsetX = halfWidth * (float)Math.Cos(nextAngle + cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(nextAngle + cfPI_Per2);
					nextStartRight.X = nextStart.X + offsetX;
					nextStartRight.Y = nextStart.Y + offsetY;
					nextEndRight.X = nextEnd.X + offsetX;
					nextEndRight.Y = nextEnd.Y + offsetY;
				}
				if (colors != null)
				{
					// Colours are indexed by segment, so colors needs at least segmentCount
					// entries. A merged segment takes the colour at its own (later) index. In the
					// example above, that is colors[1].
					color = colors[i];
				}
				// The two triangles are (startLeft, endRight, startRight) and (startLeft, endLeft,
				// endRight). They share the diagonal from startLeft to endRight and together cover
				// the quad. rbejo receives X and rbejp receives Y.
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startRight.X;
				vertices[vertexIndex].rbejp = startRight.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endLeft.X;
				vertices[vertexIndex].rbejp = endLeft.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
			}
			// When segments were skipped, fewer than 6 × segmentCount vertices were written.
			// Trimming drops the unused tail; in the example above, the array shrinks from 12 to 6
			// vertices.
			Array.Resize(ref vertices, vertexIndex);
			return vertices;
		}

		/// <summary>
		/// Builds the same geometry as the colour overload, with the same skipping and
		/// precomputation, but stores a float Value per vertex instead of a colour.
		/// </summary>
		private tavsx[] rbetn(RenderingDefinitions.PointFloat[] points, float lineWidth, tavvz lineStyle, int styleValue, tavwa styleOptions, tavwd renderOptions, float[] values)
		{
			int pointCount = points.Length;
			if (pointCount < 2)
			{
				return null;
			}
			int segmentCount = pointCount - 1;
			tavsx[] vertices = new tavsx[segmentCount * 2 * 3];
			RenderingDefinitions.PointFloat start = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat end = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStart = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEnd = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStartLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEndLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStartRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEndRight = default(RenderingDefinitions.PointFloat);
			float angle = 0f;
			float nextAngle = 0f;
			float halfWidth = lineWidth / 2f;
			float offsetX;
			float offsetY;
			int vertexIndex = 0;
			float tolerance = 1f;
			bool skipped = false;
			RenderingDefinitions.PointFloat lastPoint = default(RenderingDefinitions.PointFloat);
			for (int i = 0; i < segmentCount; i++)
			{
				if (i == 0)
				{
					lastPoint = points[0];
				}
				// A segment whose end lies in the tolerance box of the last kept point is merged
				// into the next one, which then starts at that kept point. The last segment is
				// always drawn.
				if (i < segmentCount - 1 && points[i + 1].X >= lastPoint.X - tolerance && points[i + 1].X <= lastPoint.X + tolerance && points[i + 1].Y >= lastPoint.Y - tolerance && points[i + 1].Y <= lastPoint.Y + tolerance)
				{
					skipped = true;
					continue;
				}
				bool isLast = i == segmentCount - 1;
				if (i == 0 || skipped)
				{
					skipped = false;
					start = lastPoint;
					end = points[i + 1];
					if (start.X != end.X || start.Y != end.Y)
					{
						angle = RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
					}
					offsetX = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(angle - cfPI_Per2);
					startLeft.X = start.X + offsetX;
					startLeft.Y = start.Y + offsetY;
					endLeft.X = end.X + offsetX;
					endLeft.Y = end.Y + offsetY;
					offsetX = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(angle + cfPI_Per2);
					startRight.X = start.X + offsetX;
					startRight.Y = start.Y + offsetY;
					endRight.X = end.X + offsetX;
					endRight.Y = end.Y + offsetY;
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
				lastPoint = end;
				// As in the colour overload, a following point that coincides exactly with end is
				// not precomputed. The next drawn segment then rebuilds its edges from lastPoint.
				skipped = !isLast && points[i + 2].X == end.X && points[i + 2].Y == end.Y;
				if (!isLast && !skipped)
				{
					nextStart = end;
					nextEnd = points[i + 2];
					nextAngle = RenderingEngineBase.rbidw(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
					offsetX = halfWidth * (float)Math.Cos(nextAngle - cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(nextAngle - cfPI_Per2);
					nextStartLeft.X = nextStart.X + offsetX;
					nextStartLeft.Y = nextStart.Y + offsetY;
					nextEndLeft.X = nextEnd.X + offsetX;
					nextEndLeft.Y = nextEnd.Y + offsetY;
					offsetX = halfWidth * (float)Math.Cos(nextAngle + cfPI_Per2);
					offsetY = halfWidth * (float)Math.Sin(nextAngle + cfPI_Per2);
					nextStartRight.X = nextStart.X + offsetX;
					nextStartRight.Y = nextStart.Y + offsetY;
					nextEndRight.X = nextEnd.X + offsetX;
					nextEndRight.Y = nextEnd.Y + offsetY;
				}
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				// values[i] is read without a null check or fallback, so values must hold at least
				// segmentCount entries. All six vertices of a segment carry the same value.
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = startRight.X;
				vertices[vertexIndex].rbejp = startRight.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = endLeft.X;
				vertices[vertexIndex].rbejp = endLeft.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
			}
			// Trimming drops the slots left unused by merged segments, exactly as in the colour
			// overload.
			Array.Resize(ref vertices, vertexIndex);
			return vertices;
		}

		/// <summary>
		/// Draws independent segments from point pairs (0,1), (2,3) and so on, with no joins
		/// between them. Each segment's edges are computed directly, using the same angle and
		/// offset rules as rbetn.
		/// </summary>
		private tavsw[] rbeto(RenderingDefinitions.PointFloat[] points, float lineWidth, tavvz lineStyle, int styleValue, tavwa styleOptions, tavwd renderOptions, int color, int[] colors = null)
		{
			int pointCount = points.Length;
			if (pointCount < 2)
			{
				return null;
			}
			int segmentCount = pointCount - 1;
			tavsw[] vertices = new tavsw[segmentCount * 2 * 3];
			RenderingDefinitions.PointFloat start = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat end = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endRight = default(RenderingDefinitions.PointFloat);
			float angle = 0f;
			float halfWidth = lineWidth / 2f;
			float offsetX;
			float offsetY;
			int vertexIndex = 0;
			// Stepping by two keeps i + 1 below pointCount. With 4 points, i takes the values 0
			// and 2, which draws 0–1 and 2–3. With 5 points, i again takes 0 and 2, so point 4 is
			// ignored.
			for (int i = 0; i < segmentCount; i += 2)
			{
				start = points[i];
				end = points[i + 1];
				// A pair whose two points coincide keeps the angle of the previous pair, or 0 if
				// it is the first pair.
				if (start.X != end.X || start.Y != end.Y)
				{
					angle = RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
				}
				offsetX = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
				offsetY = halfWidth * (float)Math.Sin(angle - cfPI_Per2);
				startLeft.X = start.X + offsetX;
				startLeft.Y = start.Y + offsetY;
				endLeft.X = end.X + offsetX;
				endLeft.Y = end.Y + offsetY;
				offsetX = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
				offsetY = halfWidth * (float)Math.Sin(angle + cfPI_Per2);
				startRight.X = start.X + offsetX;
				startRight.Y = start.Y + offsetY;
				endRight.X = end.X + offsetX;
				endRight.Y = end.Y + offsetY;
				if (colors != null)
				{
					// colors is indexed by the pair's first point, so only the entries at even
					// indices are read.
					color = colors[i];
				}
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startRight.X;
				vertices[vertexIndex].rbejp = startRight.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endLeft.X;
				vertices[vertexIndex].rbejp = endLeft.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = color;
				vertexIndex++;
			}
			return vertices;
		}

		/// <summary>
		/// This is the value overload of the pair builder. values[i] is read at each pair's first
		/// point index, so values must be at least as long as points minus one.
		/// </summary>
		private tavsx[] rbeto(RenderingDefinitions.PointFloat[] points, float lineWidth, tavvz lineStyle, int styleValue, tavwa styleOptions, tavwd renderOptions, float[] values)
		{
			int pointCount = points.Length;
			if (pointCount < 2)
			{
				return null;
			}
			int segmentCount = pointCount - 1;
			tavsx[] vertices = new tavsx[segmentCount * 2 * 3];
			RenderingDefinitions.PointFloat start = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat end = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endRight = default(RenderingDefinitions.PointFloat);
			float angle = 0f;
			float halfWidth = lineWidth / 2f;
			float offsetX;
			float offsetY;
			int vertexIndex = 0;
			for (int i = 0; i < segmentCount; i += 2)
			{
				start = points[i];
				end = points[i + 1];
				if (start.X != end.X || start.Y != end.Y)
				{
					angle = RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
				}
				offsetX = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
				offsetY = halfWidth * (float)Math.Sin(angle - cfPI_Per2);
				startLeft.X = start.X + offsetX;
				startLeft.Y = start.Y + offsetY;
				endLeft.X = end.X + offsetX;
				endLeft.Y = end.Y + offsetY;
				offsetX = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
				offsetY = halfWidth * (float)Math.Sin(angle + cfPI_Per2);
				startRight.X = start.X + offsetX;
				startRight.Y = start.Y + offsetY;
				endRight.X = end.X + offsetX;
				endRight.Y = end.Y + offsetY;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = startRight.X;
				vertices[vertexIndex].rbejp = startRight.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = endLeft.X;
				vertices[vertexIndex].rbejp = endLeft.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Value = values[i];
				vertexIndex++;
			}
			return vertices;
		}

		/// <summary>
		/// Draws independent point pairs, like rbeto, but adds a circular fan at each pair's start
		/// and one more at the final pair's end. Colours are given per point and blend across each
		/// quad from the start colour to the end colour.
		/// </summary>
		private tavsw[] rbetp(RenderingDefinitions.PointFloat[] points, float lineWidth, tavvz lineStyle, int styleValue, tavwa styleOptions, int lineColor, tavwd renderOptions, int[] colors)
		{
			int pointCount = points.Length;
			int color = lineColor;
			// A colors array of the wrong length is discarded rather than partly used. Every point
			// then gets lineColor.
			if (colors == null || colors.Length != pointCount)
			{
				colors = new int[pointCount];
				for (int i = 0; i < pointCount; i++)
				{
					colors[i] = color;
				}
			}
			float halfWidth = lineWidth / 2f;
			if (pointCount < 2)
			{
				return null;
			}
			// More segments are used for wider lines. lineWidth 2 gives 4 + 2 × (int)√4 = 8
			// segments, and lineWidth 8 gives 4 + 2 × 4 = 12.
			int circleSegments = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
			SharpDX.Vector2 unitVector = new SharpDX.Vector2(1f, 0f);
			SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(halfWidth, halfWidth, 0f);
			SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
			SharpDX.Vector2[] circle = new SharpDX.Vector2[circleSegments];
			// circle[j] is the vector (1, 0) turned by j × 2π / circleSegments and scaled to
			// halfWidth. The rotation for index j is set at the end of the previous iteration, so
			// circle[0] is (halfWidth, 0).
			for (int j = 0; j < circleSegments; j++)
			{
				circle[j] = unitVector;
				circle[j] = SharpDX.Vector2.TransformCoordinate(circle[j], rotation * scaling);
				rotation = SharpDX.Matrix.RotationZ((j + 1) * 2f * (float)Math.PI / (float)circleSegments);
			}
			// With an odd point count, integer division leaves the last point unused.
			int pairCount = pointCount / 2;
			// The array is sized to exactly what the loop writes: for each pair, circleSegments
			// fan triangles plus two quad triangles, and one extra fan at the end. For example, 4
			// points with lineWidth 2 give pairCount 2 and circleSegments 8, so (4 + 24) × 3 = 84
			// vertices.
			tavsw[] vertices = new tavsw[(pairCount * 2 + (pairCount + 1) * circleSegments) * 3];
			RenderingDefinitions.PointFloat start = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat end = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endRight = default(RenderingDefinitions.PointFloat);
			float angle = 0f;
			float offsetX;
			float offsetY;
			int vertexIndex = 0;
			int startColor = 0;
			int endColor = 0;
			for (int k = 0; k < pairCount; k++)
			{
				start = points[k * 2];
				end = points[k * 2 + 1];
				startColor = colors[k * 2];
				endColor = colors[k * 2 + 1];
				// Each fan triangle joins the centre to two neighbouring rim points. Together they
				// form a disc of radius halfWidth under the pair's start.
				for (int s = 0; s < circleSegments; s++)
				{
					vertices[vertexIndex].rbejo = start.X;
					vertices[vertexIndex].rbejp = start.Y;
					vertices[vertexIndex].Color = startColor;
					vertexIndex++;
					vertices[vertexIndex].rbejo = start.X + circle[s].X;
					vertices[vertexIndex].rbejp = start.Y + circle[s].Y;
					vertices[vertexIndex].Color = startColor;
					vertexIndex++;
					int nextSegment = s + 1;
					// Wrapping the last rim index back to 0 closes the disc.
					if (s == circleSegments - 1)
					{
						nextSegment = 0;
					}
					vertices[vertexIndex].rbejo = start.X + circle[nextSegment].X;
					vertices[vertexIndex].rbejp = start.Y + circle[nextSegment].Y;
					vertices[vertexIndex].Color = startColor;
					vertexIndex++;
				}
				// A zero-length pair keeps the previous pair's angle, or 0 if it is the first
				// pair. Its quad then has zero area, and only the start fan is visible.
				if (start.X != end.X || start.Y != end.Y)
				{
					angle = RenderingEngineBase.rbidw(start.X, start.Y, end.X, end.Y);
				}
				offsetX = halfWidth * (float)Math.Cos(angle - cfPI_Per2);
				offsetY = halfWidth * (float)Math.Sin(angle - cfPI_Per2);
				startLeft.X = start.X + offsetX;
				startLeft.Y = start.Y + offsetY;
				endLeft.X = end.X + offsetX;
				endLeft.Y = end.Y + offsetY;
				offsetX = halfWidth * (float)Math.Cos(angle + cfPI_Per2);
				offsetY = halfWidth * (float)Math.Sin(angle + cfPI_Per2);
				startRight.X = start.X + offsetX;
				startRight.Y = start.Y + offsetY;
				endRight.X = end.X + offsetX;
				endRight.Y = end.Y + offsetY;
				// Start corners carry startColor and end corners carry endColor, so the colour
				// blends along the segment's length.
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = startColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = endColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startRight.X;
				vertices[vertexIndex].rbejp = startRight.Y;
				vertices[vertexIndex].Color = startColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = startColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endLeft.X;
				vertices[vertexIndex].rbejp = endLeft.Y;
				vertices[vertexIndex].Color = endColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = endColor;
				vertexIndex++;
				// Only the final pair gets a fan at its end. Earlier pairs show a round shape only
				// at their start.
				if (k == pairCount - 1)
				{
					for (int s = 0; s < circleSegments; s++)
					{
						vertices[vertexIndex].rbejo = end.X;
						vertices[vertexIndex].rbejp = end.Y;
						vertices[vertexIndex].Color = endColor;
						vertexIndex++;
						vertices[vertexIndex].rbejo = end.X + circle[s].X;
						vertices[vertexIndex].rbejp = end.Y + circle[s].Y;
						vertices[vertexIndex].Color = endColor;
						vertexIndex++;
						int nextSegment = s + 1;
						if (s == circleSegments - 1)
						{
							nextSegment = 0;
						}
						vertices[vertexIndex].rbejo = end.X + circle[nextSegment].X;
						vertices[vertexIndex].rbejp = end.Y + circle[nextSegment].Y;
						vertices[vertexIndex].Color = endColor;
						vertexIndex++;
					}
				}
			}
			return vertices;
		}

		/// <summary>
		/// Draws a connected polyline with per-point colours and fills each interior corner with a
		/// fan of radius halfWidth. startCap adds a fan at the first point, and endCap adds one at
		/// the last point. Edges are precomputed one segment ahead, as in rbetn, but no points are
		/// skipped.
		/// </summary>
		private tavsw[] rbetq(RenderingDefinitions.PointFloat[] points, float lineWidth, tavvz lineStyle, int styleValue, tavwa styleOptions, int lineColor, tavwd renderOptions, bool endCap, bool startCap, int[] colors)
		{
			int pointCount = points.Length;
			int color = lineColor;
			// If colors is missing or its length does not match points, every point gets
			// lineColor.
			if (colors == null || colors.Length != points.Length)
			{
				colors = new int[pointCount];
				for (int i = 0; i < pointCount; i++)
				{
					colors[i] = color;
				}
			}
			float halfWidth = lineWidth / 2f;
			if (pointCount < 2)
			{
				return null;
			}
			int circleSegments = 4 + 2 * (int)Math.Sqrt(lineWidth + lineWidth);
			SharpDX.Vector2 unitVector = new SharpDX.Vector2(1f, 0f);
			SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(halfWidth, halfWidth, 0f);
			SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
			SharpDX.Vector2[] circle = new SharpDX.Vector2[circleSegments];
			for (int j = 0; j < circleSegments; j++)
			{
				circle[j] = unitVector;
				circle[j] = SharpDX.Vector2.TransformCoordinate(circle[j], rotation * scaling);
				rotation = SharpDX.Matrix.RotationZ((j + 1) * 2f * (float)Math.PI / (float)circleSegments);
			}
			int segmentCount = pointCount - 1;
			// Without endCap, the count is two triangles per segment plus one fan for each
			// interior point. For example, with 3 points and lineWidth 2, segmentCount is 2 and
			// circleSegments is 8, giving 4 + 8 = 12 triangles. endCap raises this to 4 + 16 = 20,
			// and startCap adds 8 more, for 28 triangles or 84 vertices.
			int triangleCount = segmentCount * 2 + (segmentCount - 1) * circleSegments;
			if (endCap)
			{
				triangleCount = segmentCount * 2 + segmentCount * circleSegments;
			}
			if (startCap)
			{
				triangleCount += circleSegments;
			}
			tavsw[] vertices = new tavsw[triangleCount * 3];
			RenderingDefinitions.PointFloat start = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat startRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEndRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat end = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat endRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStartRight = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStart = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextStartLeft = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEnd = default(RenderingDefinitions.PointFloat);
			RenderingDefinitions.PointFloat nextEndLeft = default(RenderingDefinitions.PointFloat);
			float angle = 0f;
			float nextAngle = 0f;
			bool isLast = false;
			int vertexIndex = 0;
			int startColor = 0;
			int endColor = 0;
			int lastIndex = points.Length - 1;
			bool isClosed = points[0].X == points[lastIndex].X && points[0].Y == points[lastIndex].Y;
			int lastSegment = segmentCount - 1;
			for (int k = 0; k < segmentCount; k++)
			{
				isLast = k == lastSegment;
				// Only the first segment computes its edges here. Every later segment takes the
				// values that the previous iteration stored in the next variables.
				if (k == 0)
				{
					start = points[k];
					end = points[k + 1];
					startColor = colors[k];
					endColor = colors[k + 1];
					if (startCap)
					{
						// The start cap is written before the first quad, so it comes first in the
						// vertex array.
						for (int s = 0; s < circleSegments; s++)
						{
							vertices[vertexIndex].rbejo = start.X;
							vertices[vertexIndex].rbejp = start.Y;
							vertices[vertexIndex].Color = startColor;
							vertexIndex++;
							vertices[vertexIndex].rbejo = start.X + circle[s].X;
							vertices[vertexIndex].rbejp = start.Y + circle[s].Y;
							vertices[vertexIndex].Color = startColor;
							vertexIndex++;
							int nextSegment = s + 1;
							if (s == circleSegments - 1)
							{
								nextSegment = 0;
							}
							vertices[vertexIndex].rbejo = start.X + circle[nextSegment].X;
							vertices[vertexIndex].rbejp = start.Y + circle[nextSegment].Y;
							vertices[vertexIndex].Color = startColor;
							vertexIndex++;
						}
					}
					// This method computes the angle with Math.Atan2 instead of rbidw. A
					// zero-length segment keeps the previous angle, which starts at 0.
					if (start.X != end.X || start.Y != end.Y)
					{
						float deltaX = end.X - start.X;
						angle = (float)Math.Atan2(end.Y - start.Y, deltaX);
					}
					// offsetX is halfWidth * sin(angle) and
					// offsetY is -halfWidth * cos(angle), which is the same left normal
					// as cos/sin(angle - π/2) in the other builders.
					float offsetX = halfWidth * (float)Math.Sin(angle);
					float offsetY = -halfWidth * (float)Math.Cos(angle);
					startLeft.X = start.X + offsetX;
					startLeft.Y = start.Y + offsetY;
					endLeft.X = end.X + offsetX;
					endLeft.Y = end.Y + offsetY;
					// The right edge mirrors the left offset through the centre line, so both
					// sides are exactly halfWidth away.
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
					// The colour at a shared point carries over as the next segment's start
					// colour, so the blend stays continuous across each corner.
					startColor = endColor;
					endColor = colors[k + 1];
				}
				if (!isLast)
				{
					// Looks one segment ahead from end to points[k + 2]. This step only runs when
					// k + 2 is a valid index.
					nextStart = end;
					nextEnd = points[k + 2];
					if (nextStart.X != nextEnd.X || nextStart.Y != nextEnd.Y)
					{
						float deltaX = nextEnd.X - nextStart.X;
						nextAngle = (float)Math.Atan2(nextEnd.Y - nextStart.Y, deltaX);
					}
					float offsetX = halfWidth * (float)Math.Sin(nextAngle);
					float offsetY = -halfWidth * (float)Math.Cos(nextAngle);
					nextStartLeft.X = nextStart.X + offsetX;
					nextStartLeft.Y = nextStart.Y + offsetY;
					nextEndLeft.X = nextEnd.X + offsetX;
					nextEndLeft.Y = nextEnd.Y + offsetY;
					nextStartRight.X = nextStart.X - offsetX;
					nextStartRight.Y = nextStart.Y - offsetY;
					nextEndRight.X = nextEnd.X - offsetX;
					nextEndRight.Y = nextEnd.Y - offsetY;
				}
				// The quad uses the same triangle order as the other builders, with startColor on
				// the start corners and endColor on the end corners.
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = startColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = endColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startRight.X;
				vertices[vertexIndex].rbejp = startRight.Y;
				vertices[vertexIndex].Color = startColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = startLeft.X;
				vertices[vertexIndex].rbejp = startLeft.Y;
				vertices[vertexIndex].Color = startColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endLeft.X;
				vertices[vertexIndex].rbejp = endLeft.Y;
				vertices[vertexIndex].Color = endColor;
				vertexIndex++;
				vertices[vertexIndex].rbejo = endRight.X;
				vertices[vertexIndex].rbejp = endRight.Y;
				vertices[vertexIndex].Color = endColor;
				vertexIndex++;
				// A fan is written at the end of every segment except the last. At the last
				// segment's end, a fan is written only when endCap is set; the isClosed test does
				// not change this outcome.
				if ((!isLast && pointCount != 2) || (isLast && isClosed && endCap) || (isLast && endCap))
				{
					// The disc at the shared point covers the wedge-shaped gaps that open between
					// two quads when the line turns a corner.
					for (int s = 0; s < circleSegments; s++)
					{
						vertices[vertexIndex].rbejo = end.X;
						vertices[vertexIndex].rbejp = end.Y;
						vertices[vertexIndex].Color = endColor;
						vertexIndex++;
						vertices[vertexIndex].rbejo = end.X + circle[s].X;
						vertices[vertexIndex].rbejp = end.Y + circle[s].Y;
						vertices[vertexIndex].Color = endColor;
						vertexIndex++;
						int nextSegment = s + 1;
						if (s == circleSegments - 1)
						{
							nextSegment = 0;
						}
						vertices[vertexIndex].rbejo = end.X + circle[nextSegment].X;
						vertices[vertexIndex].rbejp = end.Y + circle[nextSegment].Y;
						vertices[vertexIndex].Color = endColor;
						vertexIndex++;
					}
				}
			}
			// Vertices are written in the order start cap, then each quad followed by its end fan.
			Array.Resize(ref vertices, vertexIndex);
			return vertices;
		}
	}
}
