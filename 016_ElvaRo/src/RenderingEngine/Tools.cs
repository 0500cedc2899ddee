/*
 * Builds flat triangle-list vertex arrays for batches of 2D shapes: elliptical rings, filled fans,
 * crosses, four-spike aim marks and flags, plus two small helpers at the end. Each triangulation
 * method first builds one template shape around the origin, sized from shapeWidth and shapeHeight
 * and turned by -angle degrees about the origin. It then copies that template to every entry of
 * the centre array by adding the centre's X and Y, writing three consecutive vertices per triangle
 * with no index buffer. Output arrays are sized up front from the centre count and the per-shape
 * triangle count, and a single write counter walks them in order. The ring methods return their
 * inner ring through edgePoints, an origin-relative Vector2 array of the kind
 * TriangulateCircleList takes as aEdge, so a ring and the fan filling its hole can share the same
 * edge points.
 */
using System;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.RenderingEngine {
	/// <summary>
	/// Static helpers only: every call allocates and returns a fresh array and nothing is kept
	/// between calls.
	/// </summary>
	class Tools {

		/// <summary>
		/// Builds one elliptical ring of thickness width per centre, with every vertex in the given
		/// colour. The ring is cut into resolution segments, and each segment is a quad of two
		/// triangles between the inner and outer boundary, so the result holds centerPoints.Length
		/// * resolution * 6 vertices.
		/// </summary>
		public static PointColored[] TriangulateSector(PointColored[] centerPoints, float shapeWidth, float shapeHeight, float angle, int color, float width, out Vector2[] edgePoints) {
			
			PointColored[] triangleVertices = null;
			Vector2 origin = new Vector2(1, 0);

			// Segment count grows with the square root of the size: shapeWidth = shapeHeight = 50
			// gives sqrt(100) = 10, so 4 + 20 = 24 segments, while a zero-sized shape still gets
			// 4.
			int resolution = 4 + 2 * (int)Math.Sqrt(shapeHeight + shapeWidth);
			int arcColor = color;

			// The scaling has a Z factor of 0, so only X and Y of the result matter. With
			// shapeWidth 50 and width 5, the outer radius is 25 and the inner radius is (50 - 10)
			// / 2 = 20, so the band is exactly width thick.
			Matrix outerScaling = Matrix.Scaling(shapeWidth / 2, shapeHeight / 2, 0);
			Matrix innerScaling = Matrix.Scaling((shapeWidth - width * 2) / 2, (shapeHeight - width * 2) / 2, 0);
			Matrix stepRotation = Matrix.Identity;
			// Degrees are negated and converted to radians, and this rotation is applied last,
			// about the template origin, before any centre offset is added.
			Matrix rotation = Matrix.RotationZ( -angle * (float)Math.PI / 180 );
			Vector2[] ringOuterVertex = new Vector2[resolution];
			Vector2[] ringInnerVertex = new Vector2[resolution];

			// Create outer and inner boundaries.
			for (int j = 0; j < resolution; ++j) {
				// SharpDX multiplies row vectors, so the unit point (1, 0) is first stepped around
				// the circle, then stretched into the ellipse, then turned by angle. Points are
				// therefore evenly spaced by parameter angle, not by arc length.
				ringInnerVertex[j] = Vector2.TransformCoordinate(origin, stepRotation * innerScaling * rotation);
				ringOuterVertex[j] = Vector2.TransformCoordinate(origin, stepRotation * outerScaling * rotation);
				// The step is rebuilt from j + 1 rather than multiplied onto the previous matrix,
				// so rounding does not build up around the ring. Because j = 0 uses the identity,
				// the first point lies on the +X axis before the final rotation.
				stepRotation = Matrix.RotationZ( (j + 1) * 2 * (float)Math.PI / resolution );
			}

			// The inner-ring array itself is handed out, relative to the origin. Passing it as
			// aEdge to TriangulateCircleList makes that fan's rim meet this ring's inner edge
			// exactly.
			edgePoints = ringInnerVertex;
			
			int gaugeCountLocal = centerPoints.Length;
			// Six vertices per segment per centre. For example, 3 centres with 24 segments need
			// 432 entries. An empty centerPoints gives an empty array, but edgePoints is still
			// filled.
			triangleVertices = new PointColored[gaugeCountLocal * resolution * 3 * 2];
			int vertexIndex = 0;
			float x;
			float y;
			for (int k = 0; k < gaugeCountLocal; ++k) {
				for (int i = 0; i < resolution; ++i) {
					// Only X and Y are read from the centre; its own colour does not reach the
					// output.
					PointColored centerPoint = centerPoints[k];
					int next = i + 1;
					// The last segment wraps back to point 0 to close the ring.
					if (i == resolution - 1)
						next = 0;
					// First triangle of the segment: inner i, outer i, inner next.
					x = centerPoint.X + ringInnerVertex[i].X;
					y = centerPoint.Y + ringInnerVertex[i].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					triangleVertices[vertexIndex].Color = arcColor;
					vertexIndex++;

					x = centerPoint.X + ringOuterVertex[i].X;
					y = centerPoint.Y + ringOuterVertex[i].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					triangleVertices[vertexIndex].Color = arcColor;
					vertexIndex++;

					x = centerPoint.X + ringInnerVertex[next].X;
					y = centerPoint.Y + ringInnerVertex[next].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					triangleVertices[vertexIndex].Color = arcColor;
					vertexIndex++;


					// Second triangle: outer i, outer next, inner next. Together with the first it
					// covers the quad between boundary points i and next.
					x = centerPoint.X + ringOuterVertex[i].X;
					y = centerPoint.Y + ringOuterVertex[i].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					triangleVertices[vertexIndex].Color = arcColor;
					vertexIndex++;

					x = centerPoint.X + ringOuterVertex[next].X;
					y = centerPoint.Y + ringOuterVertex[next].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					triangleVertices[vertexIndex].Color = arcColor;
					vertexIndex++;


					x = centerPoint.X + ringInnerVertex[next].X;
					y = centerPoint.Y + ringInnerVertex[next].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					triangleVertices[vertexIndex].Color = arcColor;
					vertexIndex++;
				}

			}
			return triangleVertices;
		}

		/// <summary>
		/// Same ring geometry, resolution and vertex order as the coloured overload, but only
		/// positions are written. For equal sizes both overloads therefore produce identical
		/// edgePoints.
		/// </summary>
		public static PointFloat[] TriangulateSector(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, int color, float width, out Vector2[] edgePoints) {
			
			PointFloat[] triangleVertices = null;
			Vector2 origin = new Vector2(1, 0);

			// Must stay in step with the coloured overload, since a caller may pair this ring with
			// a fan built from the same edge points.
			int resolution = 4 + 2 * (int)Math.Sqrt(shapeHeight + shapeWidth);
			Matrix outerScaling = Matrix.Scaling(shapeWidth / 2, shapeHeight / 2, 0);
			Matrix innerScaling = Matrix.Scaling((shapeWidth - width * 2) / 2, (shapeHeight - width * 2) / 2, 0);
			Matrix stepRotation = Matrix.Identity;
			Matrix rotation = Matrix.RotationZ( -angle * (float)Math.PI / 180 );
			Vector2[] ringOuterVertex = new Vector2[resolution];
			Vector2[] ringInnerVertex = new Vector2[resolution];

			// Create outer and inner boundaries.
			for (int j = 0; j < resolution; ++j) {
				ringInnerVertex[j] = Vector2.TransformCoordinate(origin, stepRotation * innerScaling * rotation);
				ringOuterVertex[j] = Vector2.TransformCoordinate(origin, stepRotation * outerScaling * rotation);
				stepRotation = Matrix.RotationZ( (j + 1) * 2 * (float)Math.PI / resolution );
			}

			edgePoints = ringInnerVertex;
			
			int gaugeCountLocal = centerPoints.Length;
			// Size rule is the same as the coloured overload: six vertices per segment per centre.
			triangleVertices = new PointFloat[gaugeCountLocal * resolution * 3 * 2];
			int vertexIndex = 0;
			float x;
			float y;
			for (int k = 0; k < gaugeCountLocal; ++k) {
				for (int i = 0; i < resolution; ++i) {
					PointFloat centerPoint = centerPoints[k];
					int next = i + 1;
					if ( i == resolution - 1 )
						next = 0;
					x = centerPoint.X + ringInnerVertex[i].X;
					y = centerPoint.Y + ringInnerVertex[i].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					vertexIndex++;

					x = centerPoint.X + ringOuterVertex[i].X;
					y = centerPoint.Y + ringOuterVertex[i].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					vertexIndex++;

					x = centerPoint.X + ringInnerVertex[next].X;
					y = centerPoint.Y + ringInnerVertex[next].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					vertexIndex++;


					x = centerPoint.X + ringOuterVertex[i].X;
					y = centerPoint.Y + ringOuterVertex[i].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					vertexIndex++;

					x = centerPoint.X + ringOuterVertex[next].X;
					y = centerPoint.Y + ringOuterVertex[next].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					vertexIndex++;


					x = centerPoint.X + ringInnerVertex[next].X;
					y = centerPoint.Y + ringInnerVertex[next].Y;
					triangleVertices[vertexIndex].X = x;
					triangleVertices[vertexIndex].Y = y;
					vertexIndex++;
				}

			}// for all gauges

			return triangleVertices;
		}

		/// <summary>
		/// Fills a fan around each centre, using aEdge as the rim offsets. Each centre gets one
		/// triangle per rim point: the centre, point j and point j + 1 wrapping to 0. The fan is
		/// only as fine as the supplied ring, because no geometry is computed here.
		/// </summary>
		public static PointFloatColored[] TriangulateCircleList(PointFloat[] centers, float shapeWidth, float shapeHeight, float angle, int color1, int color2, float width, GradientFillPoint gradientFillPoint, Vector2[] aEdge) {
			int listLength = centers.Length;
			// Resolution comes from the supplied ring. A 24-point ring with 2 centres gives 2 * 24
			// * 3 = 144 vertices, and an empty aEdge yields an empty array.
			int m_iResolution = aEdge.Length;
			//create vertices
			PointFloatColored[] triangleVertices = new PointFloatColored[listLength * m_iResolution * 3];
			int c1 = color1;
			int c2 = color2;
			// Center makes every vertex colour1 and gives a solid fill. Otherwise the centre gets
			// color1 and the rim gets color2, so the colours blend between middle and edge when
			// interpolated across each triangle.
			if (gradientFillPoint == GradientFillPoint.Center) {
				c2 = c1;
			}
			int listCounter = 0;
			for (int i = 0; i < listLength; ++i) {
				for (int j = 0; j < m_iResolution; ++j) {
					PointFloat tmp1 = centers[i];

					// Apex of the fan triangle at the centre, in the centre colour.
					triangleVertices[listCounter].X = tmp1.X;
					triangleVertices[listCounter].Y = tmp1.Y;
					triangleVertices[listCounter].Color = c1;
					listCounter++;

					triangleVertices[listCounter].X = tmp1.X + aEdge[j].X;
					triangleVertices[listCounter].Y = tmp1.Y + aEdge[j].Y;
					triangleVertices[listCounter].Color = c2;
					listCounter++;

					int next = j + 1;
					// Wraps the last rim point back to the first so the fan closes.
					if (j == m_iResolution - 1)
						next = 0;

					triangleVertices[listCounter].X = tmp1.X + aEdge[next].X;
					triangleVertices[listCounter].Y = tmp1.Y + aEdge[next].Y;
					triangleVertices[listCounter].Color = c2;
					listCounter++;
				}
			}
			return triangleVertices;
		} //TriangulateCircleList()

		public static PointFloatColored[] TriangulateCrossList(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray colorBorder, float borderWidth, GradientFillPoint gradientFill) {

			// Arm thickness is fixed at 3 units, 1.5 either side of the axis, whatever the shape
			// size; only the arm reach scales. With shapeWidth 20 and shapeHeight 30, the arms
			// reach ±10 on X and ±15 on Y.
			float shortDimension = 1.5f;
			float dim1 = shapeHeight / 2;
			float dim2 = shapeWidth / 2;
			ArgbColorArray c1 = color1;
			ArgbColorArray c2 = color2;
			if (gradientFill == GradientFillPoint.Center) {
				c2 = c1;
			}

			// A borderWidth of zero or less means no outline triangles at all, and the array holds
			// only the fill.
			bool drawBorder = borderWidth > 0;

            ArgbColorArray cBorder = colorBorder;
			// The outline is pushed out by the full borderWidth, not half of it.
			float halfWidth = borderWidth;

			int gagueCount = centerPoints.Length;
			PointFloatColored[] triangleVertices = null;

			int verticeCount = 12;
			Vector2[] vertexArray = new Vector2[verticeCount];
			// The 12 corners are listed in order around the cross outline, starting at the inner
			// corner between the negative-Y arm and the negative-X arm. The fan loop below depends
			// on this order, and so does the border index list.
			vertexArray[0].X = -shortDimension; vertexArray[0].Y = -shortDimension;
			vertexArray[1].X = -shortDimension; vertexArray[1].Y = -dim1;
			vertexArray[2].X = shortDimension; vertexArray[2].Y = -dim1;
			vertexArray[3].X = shortDimension; vertexArray[3].Y = -shortDimension;
			vertexArray[4].X = dim2; vertexArray[4].Y = -shortDimension;
			vertexArray[5].X = dim2; vertexArray[5].Y = shortDimension;
			vertexArray[6].X = shortDimension; vertexArray[6].Y = shortDimension;
			vertexArray[7].X = shortDimension; vertexArray[7].Y = dim1;
			vertexArray[8].X = -shortDimension; vertexArray[8].Y = dim1;
			vertexArray[9].X = -shortDimension; vertexArray[9].Y = shortDimension;
			vertexArray[10].X = -dim2; vertexArray[10].Y = shortDimension;
			vertexArray[11].X = -dim2; vertexArray[11].Y = -shortDimension;

			// The rotation is applied once to the template, and the result is reused for every
			// cross.
			Matrix rotation = Matrix.RotationZ( -angle * (float)Math.PI / 180 );
			for (int j = 0; j < verticeCount; j++) {
				vertexArray[j] = Vector2.TransformCoordinate(vertexArray[j], rotation);
			}

			Vector2[] outlineArray = null;
			int outlineVerticeCount = verticeCount;
			if (drawBorder) {
				// Every coordinate, inner corners included, moves outward by borderWidth, so each
				// outline edge runs parallel to its cross edge at that distance. For example, with
				// borderWidth 1 the arm half-thickness grows from 1.5 to 2.5.
				float shortDimension2 = shortDimension + halfWidth;
				float dim3 = dim2 + halfWidth;
				float dim4 = dim1 + halfWidth;
				outlineArray = new Vector2[outlineVerticeCount];
				outlineArray[0].X = -shortDimension2; outlineArray[0].Y = -shortDimension2;
				outlineArray[1].X = -shortDimension2; outlineArray[1].Y = -dim4;
				outlineArray[2].X = shortDimension2; outlineArray[2].Y = -dim4;
				outlineArray[3].X = shortDimension2; outlineArray[3].Y = -shortDimension2;
				outlineArray[4].X = dim3; outlineArray[4].Y = -shortDimension2;
				outlineArray[5].X = dim3; outlineArray[5].Y = shortDimension2;
				outlineArray[6].X = shortDimension2; outlineArray[6].Y = shortDimension2;
				outlineArray[7].X = shortDimension2; outlineArray[7].Y = dim4;
				outlineArray[8].X = -shortDimension2; outlineArray[8].Y = dim4;
				outlineArray[9].X = -shortDimension2; outlineArray[9].Y = shortDimension2;
				outlineArray[10].X = -dim3; outlineArray[10].Y = shortDimension2;
				outlineArray[11].X = -dim3; outlineArray[11].Y = -shortDimension2;
				for (int j = 0; j < outlineVerticeCount; j++) {
					outlineArray[j] = Vector2.TransformCoordinate(outlineArray[j], rotation);
				}
			}

			int verticesPerObject = verticeCount;
			int bufferSize = 0;
			if (drawBorder) {
				// A border adds two triangles for each of the 12 outline edges, 24 in all.
				bufferSize = 12 * 2;
			}
			// Per cross: 12 fill triangles, plus 24 border triangles when a border is drawn. That
			// is 108 vertices with a border and 36 without.
			triangleVertices = new PointFloatColored[gagueCount * (verticesPerObject + bufferSize) * 3];

			int vertexIndex = 0;
			for (int k = 0; k < gagueCount; ++k) {
				if (drawBorder) {
					// The list holds 72 entries, or 24 triangles: two per edge, together covering
					// the quad between each outline edge and the matching cross edge, in order
					// around the shape. Each cross writes its border before its fill.
					Vector2[] a = new Vector2[]{ outlineArray[1], outlineArray[2], vertexArray[2], outlineArray[1], vertexArray[2], vertexArray[1], outlineArray[2], outlineArray[3], vertexArray[2], vertexArray[2], outlineArray[3], vertexArray[3], outlineArray[3], outlineArray[4], vertexArray[4], outlineArray[3], vertexArray[4], vertexArray[3], outlineArray[4], outlineArray[5], vertexArray[4], vertexArray[4], outlineArray[5], vertexArray[5], vertexArray[5], outlineArray[5], outlineArray[6], vertexArray[6], vertexArray[5], outlineArray[6], outlineArray[6], outlineArray[7], vertexArray[7], vertexArray[6], outlineArray[6], vertexArray[7], vertexArray[8], outlineArray[7], outlineArray[8], vertexArray[8], vertexArray[7], outlineArray[7], outlineArray[9], vertexArray[8], outlineArray[8], vertexArray[9], vertexArray[8], outlineArray[9], vertexArray[10], outlineArray[9], outlineArray[10], vertexArray[10], vertexArray[9], outlineArray[9], outlineArray[11], vertexArray[10], outlineArray[10], outlineArray[11], vertexArray[11], vertexArray[10], outlineArray[11], outlineArray[0], vertexArray[11], outlineArray[0], vertexArray[0], vertexArray[11], outlineArray[1], vertexArray[1], outlineArray[0], vertexArray[1], vertexArray[0], outlineArray[0] };
					for (int t = 0; t < a.Length; ++t) {
						triangleVertices[vertexIndex].X = centerPoints[k].X + a[t].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + a[t].Y;
						// All colour arrays are read at the cross's own index k, so each cross can
						// have its own colours.
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;
					}
				}
				// main vertices
				for (int i = 0; i < verticesPerObject; ++i) {
					triangleVertices[vertexIndex].X = centerPoints[k].X;
					triangleVertices[vertexIndex].Y = centerPoints[k].Y;
					triangleVertices[vertexIndex].Color = c1[k];
					vertexIndex++;

					triangleVertices[vertexIndex].X = centerPoints[k].X + vertexArray[i].X;
					triangleVertices[vertexIndex].Y = centerPoints[k].Y + vertexArray[i].Y;
					triangleVertices[vertexIndex].Color = c2[k];
					vertexIndex++;

					int next = i + 1;
					if (i == verticeCount - 1)
						next = 0;

					triangleVertices[vertexIndex].X = centerPoints[k].X + vertexArray[next].X;
					triangleVertices[vertexIndex].Y = centerPoints[k].Y + vertexArray[next].Y;
					triangleVertices[vertexIndex].Color = c2[k];
					vertexIndex++;
				}
			} // for all gauges
			return triangleVertices;
		} //TriangulateCrossList()

		/// <summary>
		/// Draws four narrow spikes per centre. Each spike is a triangle with its apex at the
		/// centre and its 0.7-wide base at unit distance, scaled to the shape's half-size. An
		/// optional border band is added beyond each base.
		/// </summary>
		public static PointFloatColored[] TriangulateCrossAimList(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray colorBorder, float borderWidth, GradientFillPoint gradientFill) {

			ArgbColorArray c1 = color1;
			ArgbColorArray c2 = color2;
			if (gradientFill == GradientFillPoint.Center) {
				c2 = c1;
			}

			ArgbColorArray cBorder = colorBorder;

			const int vertexCount = 4;
			const int verticesPerFan = 3;
			int gagueCount = centerPoints.Length;
			// Border width is expressed as a fraction of the half-height. With shapeHeight 20 and
			// borderWidth 2 this gives 0.2, so the border pairs sit 1.2 times as far out as the
			// spike bases.
			float borderWidthRelative = borderWidth / shapeHeight * 2;
			bool drawBorder = false;
			if (borderWidth > 0) {
				drawBorder = true;
			}

			PointFloatColored[] triangleVertices = null;
			Vector2[] vertices = new Vector2[verticesPerFan];
			// Unit spike template: apex at the origin, base corners at ±0.35 on X and -1 on Y.
			vertices[0].X = 0.0f; vertices[0].Y = 0.0f;
			vertices[1].X = -0.35f; vertices[1].Y = -1.0f;
			vertices[2].X = 0.35f; vertices[2].Y = -1.0f;

			Matrix spikeScaling = Matrix.Scaling(shapeWidth / 2, shapeHeight / 2, 0);
			Matrix stepRotation = Matrix.Identity;
			Matrix rotation = Matrix.RotationZ( -angle * (float)Math.PI / 180 );
			Vector2[] fanVertex = new Vector2[vertexCount * verticesPerFan];
			// Each step turns by a quarter circle, so before the final rotation the spikes lie 90°
			// apart.
			float angleStep = 2 * (float)Math.PI / vertexCount;
			for (int i = 0; i < vertexCount; ++i) {
				fanVertex[i * verticesPerFan] = vertices[0];
				fanVertex[i * verticesPerFan + 1] = vertices[1];
				fanVertex[i * verticesPerFan + 2] = vertices[2];
				// Same matrix order as the rings: step around, then scale to the half-size, then
				// turn by angle.
				fanVertex[i * verticesPerFan] = Vector2.TransformCoordinate(fanVertex[i * verticesPerFan], stepRotation * spikeScaling * rotation);
				fanVertex[i * verticesPerFan + 1] = Vector2.TransformCoordinate(fanVertex[i * verticesPerFan + 1], stepRotation * spikeScaling * rotation);
				fanVertex[i * verticesPerFan + 2] = Vector2.TransformCoordinate(fanVertex[i * verticesPerFan + 2], stepRotation * spikeScaling * rotation);
				stepRotation = Matrix.RotationZ( (i + 1) * angleStep );
			}

			Vector2[] fanVertex2 = null;
			if (drawBorder) {
				// Only the two base corners are scaled up, so each border pair is a wider copy of
				// a spike's base lying further out.
				Matrix borderScaling = Matrix.Scaling(shapeWidth / 2 * (1 + borderWidthRelative), shapeHeight / 2 * (1 + borderWidthRelative), 0);
				const int verticesPerCrossFan = verticesPerFan - 1; // always 2
				fanVertex2 = new Vector2[vertexCount * verticesPerCrossFan];
				// Restarts the step at the first spike. Without it, the border pairs would start
				// from the full-circle rotation left by the previous loop, which matches the
				// identity only up to rounding.
				stepRotation = Matrix.Identity;
				for (int i = 0; i < vertexCount; ++i) {
					fanVertex2[i * verticesPerCrossFan] = vertices[1];
					fanVertex2[i * verticesPerCrossFan + 1] = vertices[2];
					fanVertex2[i * verticesPerCrossFan] = Vector2.TransformCoordinate(fanVertex2[i * verticesPerCrossFan], stepRotation * borderScaling * rotation);
					fanVertex2[i * verticesPerCrossFan + 1] = Vector2.TransformCoordinate(fanVertex2[i * verticesPerCrossFan + 1], stepRotation * borderScaling * rotation);
					stepRotation = Matrix.RotationZ( (i + 1) * angleStep );
				}
			}

			// Each object gets 4 fill triangles, 12 vertices, plus 4 * 2 border triangles, 24
			// vertices, when bordered. So 5 bordered objects need 180 entries.
			int fanVerticesLength = gagueCount * vertexCount * 3;
			if (drawBorder) {
				fanVerticesLength += gagueCount * vertexCount * 2 * 3;
			}
			triangleVertices = new PointFloatColored[fanVerticesLength];

			int vertexIndex = 0;
			for (int k = 0; k < gagueCount; ++k) {
				if (drawBorder) {
					const int verticesPerCrossFan = verticesPerFan - 1;
					// fanVertex holds [apex, left, right] triples and fanVertex2 holds [left,
					// right] pairs. Starting at 1 and stepping by 3 keeps crossVertexIndex on each
					// spike's left base corner while crossVertexIndex2 steps by 2.
					int crossVertexIndex = 1;
					int crossVertexIndex2 = 0;
					for (int i = 0; i < vertexCount; ++i) {
						// Two triangles per spike fill the quad between the enlarged base pair and
						// the real base. Only the far end of a spike is bordered; its sides are
						// not.
						triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex2[crossVertexIndex2 + 0].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex2[crossVertexIndex2 + 0].Y;
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;

						triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex2[crossVertexIndex2 + 1].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex2[crossVertexIndex2 + 1].Y;
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;

						triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex[crossVertexIndex + 1].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex[crossVertexIndex + 1].Y;
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;

						triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex2[crossVertexIndex2 + 0].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex2[crossVertexIndex2 + 0].Y;
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;

						triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex[crossVertexIndex + 1].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex[crossVertexIndex + 1].Y;
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;

						triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex[crossVertexIndex + 0].X;
						triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex[crossVertexIndex + 0].Y;
						triangleVertices[vertexIndex].Color = cBorder[k];
						vertexIndex++;
						crossVertexIndex2 += verticesPerCrossFan;
						crossVertexIndex += verticesPerFan;
					}
				}
				// main vertices
				for (int i = 0; i < vertexCount; ++i) {
					triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex[i * verticesPerFan].X;
					triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex[i * verticesPerFan].Y;
					triangleVertices[vertexIndex].Color = c1[k];
					vertexIndex++;

					triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex[i * verticesPerFan + 1].X;
					triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex[i * verticesPerFan + 1].Y;
					triangleVertices[vertexIndex].Color = c2[k];
					vertexIndex++;

					triangleVertices[vertexIndex].X = centerPoints[k].X + fanVertex[i * verticesPerFan + 2].X;
					triangleVertices[vertexIndex].Y = centerPoints[k].Y + fanVertex[i * verticesPerFan + 2].Y;
					triangleVertices[vertexIndex].Color = c2[k];
					vertexIndex++;
				}
			} // for all gauges
			return triangleVertices;
		} //TriangulateCrossAimList()

		/// <summary>
		/// Builds a flag on a stick for each centre: a stick rectangle, a flag rectangle and,
		/// optionally, a border and a two-triangle lightning bolt. Colours are taken per flag
		/// index: the flag uses color1, the stick color2, the bolt color3 and the border
		/// colorBorder.
		/// </summary>
		public static PointFloatColored[] TriangulateFlagList(PointFloat[] centerPoints, float shapeWidth, float shapeHeight, float angle, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray color3, ArgbColorArray colorBorder, float borderWidth, float stickThickness, Shape enumShape, GradientFillPoint gradientFill) {

			float stickWidth = stickThickness;
			// Despite the name, this counts triangles: 2 for the flag and 2 for the stick, with 14
			// added for a border and 2 for the bolt. It is multiplied by 3 at allocation, so a
			// bordered lightning flag takes 60 vertices.
			int verticesPerObject = 4; // triangles in total for each object

			bool drawLightning = false;
			bool drawBorder = false;

			Vector2 l1 = new Vector2(0, 0);
			Vector2 l2 = new Vector2(0, 0);
			Vector2 l3 = new Vector2(0, 0);
			Vector2 l4 = new Vector2(0, 0);
			Vector2 l5 = new Vector2(0, 0);
			Vector2 l6 = new Vector2(0, 0);
			Vector2 s1 = new Vector2(0, 0);
			Vector2 s2 = new Vector2(0, 0);
			Vector2 s3 = new Vector2(0, 0);
			Vector2 s4 = new Vector2(0, 0);
			Vector2 f2 = new Vector2(0, 0);
			Vector2 f3 = new Vector2(0, 0);
			Vector2 f4 = new Vector2(0, 0);
			Vector2 f1 = new Vector2(0, 0);
			Vector2 sb1 = new Vector2(0, 0);
			Vector2 sb2 = new Vector2(0, 0);
			Vector2 sb3 = new Vector2(0, 0);
			Vector2 sb4 = new Vector2(0, 0);
			Vector2 fb1 = new Vector2(0, 0);
			Vector2 fb2 = new Vector2(0, 0);
			Vector2 fb3 = new Vector2(0, 0);
			Vector2 fb4 = new Vector2(0, 0);

			Vector2 s1_inner = new Vector2();
			Vector2 s2_inner = new Vector2();
			Vector2 s3_inner = new Vector2();
			Vector2 s4_inner = new Vector2();

			Matrix rotation = Matrix.RotationZ( -angle * (float)Math.PI / 180 );

			// flag
			float flagWidth = shapeWidth - stickWidth;
			// The flag starts at the stick's right edge and spans flagWidth, so stick plus flag
			// cover exactly shapeWidth on X. With shapeWidth 20 and a stick 2 thick, the stick
			// runs -1..1 and the flag 1..19. The flag covers the top half of the stick's length.
			float flagHeight = shapeHeight / 2;

			// stick
			s1.X = -stickWidth / 2;
			// The stick runs from the origin to -shapeHeight on Y. The centre point is therefore
			// the stick's foot, and the rotation pivots there.
			s1.Y = -shapeHeight;
			s2.X = stickWidth / 2;
			s2.Y = -shapeHeight;
			s3.X = stickWidth / 2;
			s3.Y = 0;
			s4.X = -stickWidth / 2;
			s4.Y = 0;

			// flag
			f2 = s2;
			// The flag's top edge continues from the stick's top-right corner, f2, which equals
			// s2.
			f3.X = f2.X + flagWidth;
			f3.Y = f2.Y;
			f4.X = f3.X;
			f4.Y = f2.Y + flagHeight;
			f1.X = f2.X;
			f1.Y = f2.Y + flagHeight;

			// Border outlines are built from the unshifted corners, and only afterwards do f2 and
			// f1 move, so this block depends on that order.
			if (borderWidth > 0) {
				verticesPerObject += 14;
				drawBorder = true;

				float bw;
				bw = borderWidth;
				// stick border
				sb1.X = s1.X - bw;
				sb1.Y = s1.Y - bw;
				sb2.X = s2.X + bw;
				sb2.Y = s2.Y - bw;
				sb3.X = s3.X + bw;
				sb3.Y = s3.Y + bw;
				sb4.X = s4.X - bw;
				sb4.Y = s4.Y + bw;

				// flag border
				fb1 = sb2;
				// The flag border extends bw past the flag's far edge, top and bottom, and starts
				// from the enlarged stick's top-right corner.
				fb2.X = f3.X + bw;
				fb2.Y = f3.Y - bw;
				fb3.X = fb2.X;
				fb3.Y = f4.Y + bw;
				fb4.X = fb1.X;
				fb4.Y = fb3.Y;

				// Moves the flag's near edge bw away from the stick. This leaves a gap that the
				// last two border triangles fill, so stick and flag are separated by border
				// colour. The shift must happen before the inner corners are copied and before the
				// bolt centre is taken.
				f2.X += bw;
				f1.X += bw;

				s1_inner.X = s2.X;
				s1_inner.Y = s2.Y;
				s2_inner.X = f2.X;
				s2_inner.Y = f2.Y;
				s3_inner.X = f1.X;
				s3_inner.Y = f1.Y;
				// s4_inner lies on the stick's right edge at the flag's bottom height and closes
				// the gap strip between stick and flag.
				s4_inner.X = s3.X;
				s4_inner.Y = f1.Y;
			}

			// The bolt is drawn only for the lightning shape and only when the flag has positive
			// size on both axes.
			if (enumShape == Shape.FlagLightning && flagWidth > 0 && flagHeight > 0) {
				verticesPerObject += 2;
				drawLightning = true;

				float u;
				float el = 18;
				float er = 28;

				// The bolt's size is set from the flag height in the ratio 18 : 28, about 0.64.
				float scale=el/er;

                u = flagHeight*scale;
				// Clamps the bolt to the flag width so a narrow flag still contains it
				// horizontally.
				if (u > flagWidth) {
					u = flagWidth;
				}
				// Middle of the flag rectangle. When bordered, this uses the shifted near edge.
				Vector2 cent = new Vector2((f2.X+f3.X)/2,(f2.Y+f1.Y)/2);

				// Template units per bolt unit. With flagHeight 28 and flagWidth 30, u = 18 and k
				// = 1, so the bolt spans -8..8 on X and -11..11 on Y around the centre. With
				// flagWidth 9, u = 9 and k = 0.5.
				float k = u / el;
				
				// The second triangle mirrors the first through the flag centre, since l4 = -l1,
				// l5 = -l2 and l6 = -l3 relative to cent. This gives two opposed wedges that meet
				// near the middle.
				l1.X = -0.25f * k;	l1.Y = 1f * k; l1 += cent;
				l2.X = -8.0f * k;	l2.Y = 3.0f * k; l2 += cent;
				l3.X = 2.0f * k;	l3.Y = -11.0f * k; l3 += cent;
				l4.X = 0.25f * k;	l4.Y = -1.0f * k; l4 += cent;
				l5.X = 8.0f * k;	l5.Y = -3.0f * k; l5 += cent;
				l6.X = -2.0f * k;	l6.Y = 11.0f * k; l6 += cent;
			}

			
			ArgbColorArray cTop = color1;
			ArgbColorArray cMid = color2;
			ArgbColorArray cBot = color3;
			ArgbColorArray cBorder = colorBorder;
			int gaugeCount = centerPoints.Length;
			PointFloatColored[] triangleVertices = new PointFloatColored[gaugeCount * verticesPerObject * 3];

			// A zero angle skips the transform because the rotation would be the identity. All
			// points are relative to the stick's foot, and the bolt points already include cent,
			// so one rotation about the origin turns the whole flag rigidly.
			if (angle != 0) {
				s1 = Vector2.TransformCoordinate(s1, rotation);
				s2 = Vector2.TransformCoordinate(s2, rotation);
				s3 = Vector2.TransformCoordinate(s3, rotation);
				s4 = Vector2.TransformCoordinate(s4, rotation);

				f2 = Vector2.TransformCoordinate(f2, rotation);
				f3 = Vector2.TransformCoordinate(f3, rotation);
				f4 = Vector2.TransformCoordinate(f4, rotation);
				f1 = Vector2.TransformCoordinate(f1, rotation);
				if (drawBorder) {
					sb1 = Vector2.TransformCoordinate(sb1, rotation);
					sb2 = Vector2.TransformCoordinate(sb2, rotation);
					sb3 = Vector2.TransformCoordinate(sb3, rotation);
					sb4 = Vector2.TransformCoordinate(sb4, rotation);
					fb1 = Vector2.TransformCoordinate(fb1, rotation);
					fb2 = Vector2.TransformCoordinate(fb2, rotation);
					fb3 = Vector2.TransformCoordinate(fb3, rotation);
					fb4 = Vector2.TransformCoordinate(fb4, rotation);
					
					s1_inner = Vector2.TransformCoordinate(s1_inner, rotation);
					s2_inner = Vector2.TransformCoordinate(s2_inner, rotation);
					s3_inner = Vector2.TransformCoordinate(s3_inner, rotation);
					s4_inner = Vector2.TransformCoordinate(s4_inner, rotation);
				}
				if (drawLightning) {
					l1 = Vector2.TransformCoordinate(l1, rotation);
					l2 = Vector2.TransformCoordinate(l2, rotation);
					l3 = Vector2.TransformCoordinate(l3, rotation);
					l4 = Vector2.TransformCoordinate(l4, rotation);
					l5 = Vector2.TransformCoordinate(l5, rotation);
					l6 = Vector2.TransformCoordinate(l6, rotation);
				}
			}

			// border triangles
			Vector2[] BorderTriangles = null;
			if (drawBorder) {
				// The list holds 14 triangles, or 42 points. The first 12 frame the flag and stick
				// between the outer and inner outlines, and the last two fill the strip between
				// the stick and the shifted flag.
				BorderTriangles = new Vector2[]{ sb1, fb2, f3, sb1, f3, s1, fb2, fb3, f3, f3, fb3, f4, f4, fb3, fb4, s4_inner, f4, fb4, fb4, sb3, s3, s4_inner, fb4, s3, s3, sb3, sb4, s4, s3, sb4, sb1, s4, sb4, sb1, s1, s4, s1_inner, f2, f1, s1_inner, f1, s4_inner };
			}

			int bufferLength = 0;
			if (BorderTriangles != null) {
				bufferLength = BorderTriangles.Length;
			}
			int triangleCount;
	
			int vertexIndex = 0;
			// Per flag, write order is border, then flag, then stick, then bolt, so later parts
			// follow earlier ones in the buffer.
			for (int k = 0; k < gaugeCount; ++k) {
				PointFloat currentCenterPreShifter;
				currentCenterPreShifter.X = centerPoints[k].X;
				currentCenterPreShifter.Y = centerPoints[k].Y;

				if (drawBorder) {
					for (int i = 0; i < bufferLength; i++) {
						triangleVertices[vertexIndex].Color = cBorder[k];
						triangleVertices[vertexIndex].X = currentCenterPreShifter.X + BorderTriangles[i].X;
						triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + BorderTriangles[i].Y;
						vertexIndex++;
					}
				}
				// flag vertices
				triangleCount = 6;
				for (int i = 0; i < triangleCount; ++i) {
					triangleVertices[vertexIndex + i].Color = cTop[k];
				}

				// The flag rectangle is split along its f2–f4 diagonal into (f2, f3, f4) and (f4,
				// f1, f2).
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + f2.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + f2.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + f3.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + f3.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + f4.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + f4.Y;
				vertexIndex++;

				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + f4.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + f4.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + f1.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + f1.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + f2.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + f2.Y;
				vertexIndex++;

				// stick vertices
				for (int i = 0; i < triangleCount; ++i) {
					triangleVertices[vertexIndex + i].Color = cMid[k];
				}

				// The stick rectangle is split along its s1–s3 diagonal into (s1, s2, s3) and (s3,
				// s4, s1).
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + s1.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + s1.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + s2.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + s2.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + s3.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + s3.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + s3.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + s3.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + s4.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + s4.Y;
				vertexIndex++;
				triangleVertices[vertexIndex].X = currentCenterPreShifter.X + s1.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + s1.Y;
				vertexIndex++;

				// The bolt is written after the flag, so it follows the flag in the buffer.
				if (drawLightning) {
					for (int i = 0; i < triangleCount; ++i) {
						triangleVertices[vertexIndex + i].Color = cBot[k];
					}
					triangleVertices[vertexIndex].X = currentCenterPreShifter.X + l1.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + l1.Y;
					vertexIndex++;
					triangleVertices[vertexIndex].X = currentCenterPreShifter.X + l2.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + l2.Y;
					vertexIndex++;
					triangleVertices[vertexIndex].X = currentCenterPreShifter.X + l3.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + l3.Y;
					vertexIndex++;

					triangleVertices[vertexIndex].X = currentCenterPreShifter.X + l4.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + l4.Y;
					vertexIndex++;
					triangleVertices[vertexIndex].X = currentCenterPreShifter.X + l5.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + l5.Y;
					vertexIndex++;
					triangleVertices[vertexIndex].X = currentCenterPreShifter.X + l6.X; triangleVertices[vertexIndex].Y = currentCenterPreShifter.Y + l6.Y;
					vertexIndex++;
				}

			} // for all gauges
			return triangleVertices;
		} //TriangulateFlagList()
		
		/// <summary>
		/// Exchanges the two referenced variables through a temporary copy.
		/// </summary>
		public static void Swap<T>(ref T t1, ref T t2) {
			T tmp = t1;
			t1 = t2;
			t2 = tmp;
		}

		/// <summary>
		/// Counts the entries from beginIndex to endIndex inclusive on a circular range of
		/// totalCount slots. Equal indexes give 1, never 0, and the inputs are not range-checked.
		/// </summary>
		public static int CalculateCountBetweenIndexes(int beginIndex, int endIndex, int totalCount) {
			int count;
			if (beginIndex <= endIndex) {
				// No wrap: begin 2 and end 5 give 4.
				count = endIndex - beginIndex + 1;
			} else {
				// Wraps past the end: begin 8, end 1 and total 10 give 10 - 8 + 1 + 1 = 4,
				// covering slots 8, 9, 0 and 1.
				count = totalCount - beginIndex + endIndex + 1;
			}
			return count;
		}
	}
}
