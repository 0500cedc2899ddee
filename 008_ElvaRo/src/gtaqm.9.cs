/*
 * Builds renderable primitives: a ring sector (part of a ring around the vertical axis) whose
 * cross-section is a rectangle with rounded corners, plus 2D and 3D point lists. The ring-sector
 * builder traces the rounded profile once in the X-Y plane. It then rotates copies of that profile
 * around the Y axis and stitches neighbouring copies into triangles, closing both ends with flat
 * caps. Every method fills a vertex array and wraps it in a gtaqf created with this engine,
 * setting topology, vertex data, vertex count and a kind value. The point-list builders switch to
 * Parallel.For above a size threshold.
 */
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using Vector3 = SharpDX.Vector3;
using Matrix = SharpDX.Matrix;
using PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology;

internal partial class gtaqm : RenderingEngineBase, gtast
{
		/// <summary>
		/// Returns a TriangleList primitive for the sector from startAngle to endAngle, split into
		/// segmentCount slices, with every vertex carrying the same packed color. Through the out
		/// parameters it also reports the mid-angle point halfway between the radii and two side
		/// points at the outer radius. The vertex array is sized exactly in advance, so any change
		/// to the emitted triangles must be matched in the size formula below.
		/// </summary>
		public override gtanv xwzgo(float outerRadius, float innerRadius, float height, float cornerRadius, int segmentCount, int cornerSegments, double startAngle, double endAngle, Vector3 position, ColorRD color, out Vector3 centerPoint, out Vector3 startSidePoint, out Vector3 endSidePoint)
		{
			// The packed color is computed once and passed by ref into every vertex, so all
			// triangles share one color.
			int argb = color.ivhfw();
			// Example: with height 1 and cornerRadius 3, 1 < 1.5 holds and the radius becomes 0.5.
			if(height < cornerRadius / 2)
			{
				// Limit the radius of circle curves to height/2
				cornerRadius = height / 2;
			}

			// At least one step per quarter-circle keeps the profile arrays and the fan loops
			// non-empty.
			if(cornerSegments < 1){ cornerSegments = 1; }

			// The profile is centred vertically on position.Y, so top - bottom equals height.
			float bottom = position.Y - height / 2f;
			float top = position.Y + height / 2f;
			// This second clamp covers what the first one misses. Example: height 4 and
			// cornerRadius 3 pass the first test (4 < 1.5 is false), but here 2 < 3 holds and the
			// radius becomes 2, so the two corner arcs on a side just meet.
			if((top - bottom) / 2f < cornerRadius)
			{
				// Limit the radius of circle curves to height/2
				cornerRadius = (top - bottom) / 2f;
			}

			// Y of the centres of the lower and upper corner arcs, each inset by the corner radius
			// from the bottom or top face.
			float bottomArcY = (float)(bottom + cornerRadius);
			float topArcY = (float)(top - cornerRadius);
			float offsetX = position.X;
			float offsetZ = position.Z;
			// Angle covered by one slice around Y. Example: a half ring (0 to PI) with
			// segmentCount 10 gives PI/10 per slice.
			var segmentAngleStep = (endAngle - startAngle) / segmentCount;	// segment angle step
			// Each corner is a quarter circle split into cornerSegments steps. Example:
			// cornerSegments 2 gives a step of PI/4.
			var cornerAngleStep = Math.PI / cornerSegments / 2d;
			// Four arcs of cornerSegments + 1 points each. With cornerSegments 2 this is 12
			// points: indices 0-2 inner bottom, 3-5 outer bottom, 6-8 outer top, 9-11 inner top.
			Vector3[] profile = new Vector3[((cornerSegments + 1) * 4)];
			float px = 0;
			float py = 0;
			int profileCount = 0;
			// Arc centre and the point on the bottom face directly below it, both at the inner
			// side. The caps use them to fill the corner fans and the flat middle of the
			// cross-section.
			Vector3 innerBottomArcCenter = new Vector3(position.X + innerRadius + cornerRadius, bottomArcY, offsetZ),
				innerBottomEdge = new Vector3(position.X + innerRadius + cornerRadius, bottom, offsetZ);
			
			// Inner bottom corner: sweeps from PI (pointing toward the inner radius) to 3PI/2
			// (pointing down).
			double angle = Math.PI;
			for(int i = 0; i < cornerSegments + 1; i++)
			{
				// The last point is set to the exact end angle rather than the accumulated sum.
				// This keeps the arc end exactly on the next flat face despite rounding in the
				// repeated additions.
				if(i == cornerSegments)
				{
					angle = Math.PI + Math.PI / 2;
				}

				px = position.X + innerRadius + cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
				py = bottomArcY + (float)(Math.Sin(angle) * cornerRadius);
				profile[profileCount++] = new Vector3(px, py, offsetZ);
				angle += cornerAngleStep;
			}

			// Outer bottom corner, centred cornerRadius inside the outer radius, sweeping from
			// straight down (3PI/2) to straight outward (0).
			Vector3 outerBottomArcCenter = new Vector3(position.X + outerRadius - cornerRadius, bottomArcY, offsetZ),
				outerBottomEdge = new Vector3(position.X + outerRadius - cornerRadius, bottom, offsetZ);
			// The first point of this arc lies at the same height as the last inner-bottom point,
			// so the pair spans the flat bottom face.
			angle = Math.PI + Math.PI / 2;
			for(int i = 0; i < cornerSegments + 1; i++)
			{
				if(i == cornerSegments)
				{
					angle = 0;
				}

				px = position.X + outerRadius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
				py = bottomArcY + (float)(Math.Sin(angle) * cornerRadius);
				profile[profileCount++] = new Vector3(px, py, offsetZ);
				angle += cornerAngleStep;
			}

			// These recompute the same values as before the first arc, so they do not change the
			// profile.
			bottomArcY = (float)(bottom + cornerRadius);
			topArcY = (float)(top - cornerRadius);
			Vector3 outerTopArcCenter = new Vector3(position.X + outerRadius - cornerRadius, topArcY, offsetZ),
				outerTopEdge = new Vector3(position.X + outerRadius - cornerRadius, top, offsetZ);
		
			// Outer top corner: from outward (0) to up (PI/2). Its first point sits straight above
			// the last outer-bottom point, spanning the outer vertical face.
			angle = 0;
			for(int i = 0; i < cornerSegments + 1; i++)
			{
				if(i == cornerSegments)
				{
					angle = Math.PI / 2;
				}

				px = position.X + outerRadius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
				py = topArcY + (float)(Math.Sin(angle) * cornerRadius);
				profile[profileCount++] = new Vector3(px, py, offsetZ);
				angle += cornerAngleStep;
			}

			// Inner top corner, from up (PI/2) back to inward (PI). Its last point sits straight
			// above profile[0], which closes the loop along the inner vertical face.
			Vector3 innerTopArcCenter = new Vector3(position.X + innerRadius + cornerRadius, topArcY, offsetZ),
				innerTopEdge = new Vector3(position.X + innerRadius + cornerRadius, top, offsetZ);
			
			angle = Math.PI / 2;
			for(int i = 0; i < cornerSegments + 1; i++)
			{
				if(i == cornerSegments)
				{
					angle = Math.PI;
				}

				px = position.X + innerRadius + cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
				py = topArcY + (float)(Math.Sin(angle) * cornerRadius);
				profile[profileCount++] = new Vector3(px, py, offsetZ);
				angle += cornerAngleStep;
			}

			// Circular bar matrix
			double currentAngle = startAngle;
			// current holds the profile rotated about the Y axis through the origin to startAngle.
			// It is the leading edge for the first slice and the outline of the start cap.
			Matrix rotation = Matrix.RotationY((float)currentAngle);
			Vector3[] current = new Vector3[profile.Length];
			Vector3.TransformCoordinate(profile, ref rotation, current);
			// The four arc centres and four face points follow the same order as the profile arcs:
			// inner bottom, outer bottom, outer top, inner top. The cap code indexes them 0-3 in
			// that order.
			Vector3[] arcCenters = new Vector3[] { innerBottomArcCenter, outerBottomArcCenter, outerTopArcCenter, innerTopArcCenter };
			Vector3[] edgePoints = new Vector3[] { innerBottomEdge, outerBottomEdge, outerTopEdge, innerTopEdge };
			Vector3[] startArcCenters = new Vector3[arcCenters.Length];
			Vector3.TransformCoordinate(arcCenters, ref rotation, startArcCenters);
			Vector3[] startEdgePoints = new Vector3[edgePoints.Length];
			Vector3.TransformCoordinate(edgePoints, ref rotation, startEdgePoints);
			// The end cap uses centres and face points rotated to endAngle, to match the final
			// profile produced by the slice loop.
			Matrix endRotation = Matrix.RotationY((float)(endAngle));
			Vector3[] endArcCenters = new Vector3[arcCenters.Length];
			Vector3.TransformCoordinate(arcCenters, ref endRotation, endArcCenters);
			Vector3[] endEdgePoints = new Vector3[edgePoints.Length];
			Vector3.TransformCoordinate(edgePoints, ref endRotation, endEdgePoints);
			// The sum of the angles is cast to float before the division, and centerPoint is
			// rotated by this mid angle.
			Matrix midRotation = Matrix.RotationY((float)(startAngle + endAngle) / 2f);
			// sideReference lies at the outer radius and mid-height. It is turned a quarter turn
			// back from startAngle for startSidePoint and a quarter turn past endAngle for
			// endSidePoint.
			Matrix startSideRotation = Matrix.RotationY((float)(startAngle - Math.PI / 2));
			Vector3 sideReference = new Vector3(position.X + outerRadius, (top + bottom) / 2f, 0);
			Vector3.TransformCoordinate(ref sideReference, ref startSideRotation, out startSidePoint);
			Matrix endSideRotation = Matrix.RotationY((float)(endAngle + Math.PI / 2));
			Vector3.TransformCoordinate(ref sideReference, ref endSideRotation, out endSidePoint);
			// centerPoint starts halfway between innerRadius and outerRadius at mid-height with Z
			// 0. Like the side points, it gets no offsetX/offsetZ added after rotation, unlike the
			// vertices.
			centerPoint = new Vector3(position.X + innerRadius + (outerRadius - innerRadius) / 2f, (bottom + top) / 2f, 0);
			Vector3.TransformCoordinate(ref centerPoint, ref midRotation, out centerPoint);

			// Each cap needs 12 vertices per corner step for the four fans plus 18 for three
			// rectangles. Each slice needs 6 vertices per quad: 4 flat quads and 4*cornerSegments
			// corner quads. Example: cornerSegments 2 and segmentCount 10 give 2*(24+18) +
			// 10*(24+48) = 804.
			gtamz[] vertices = new gtamz[2 * (cornerSegments * 4 * 3 + 18) + segmentCount * (4 * 6 + cornerSegments * 4 * 6)];
			// idx is the shared write cursor for the whole array. pointIndex walks the profile.
			int idx = 0;
			int pointIndex= 0;
			// Caps
			for(int i = 0; i < cornerSegments; i++)
			{
				// Start cap, first fan: triangles from the inner-bottom arc centre to consecutive
				// profile points 0..cornerSegments. The later fans use arc centres 1-3 in the same
				// way.
				vertices[idx++]= new gtamz(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				pointIndex++;
			}
			// Skips the flat-face step between arcs, so the next fan starts at the first point of
			// the following arc (index k*(cornerSegments+1)).
			pointIndex++;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				pointIndex++;
			}
			pointIndex++;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(startArcCenters[2].X + offsetX, startArcCenters[2].Y, startArcCenters[2].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				pointIndex++;
			}
			pointIndex++;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(startArcCenters[3].X + offsetX, startArcCenters[3].Y, startArcCenters[3].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				pointIndex++;
			}
			// The last profile point and point 0 lie on the inner vertical face. With arc centres
			// 0 and 3 they form the rectangle between the inner face and the inner arc centres.
			pointIndex = profileCount - 1;
			vertices[idx++] = new gtamz(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startArcCenters[3].X + offsetX, startArcCenters[3].Y, startArcCenters[3].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[0].X + offsetX, current[0].Y, current[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startArcCenters[0].X + offsetX, startArcCenters[0].Y, startArcCenters[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			// Rectangle between the bottom and top face points, spanning from the inner arc
			// centres to the outer ones. It covers the middle of the cross-section that the fans
			// and side strips leave open.
			vertices[idx++] = new gtamz(startEdgePoints[0].X + offsetX, startEdgePoints[0].Y, startEdgePoints[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startEdgePoints[1].X + offsetX, startEdgePoints[1].Y, startEdgePoints[1].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startEdgePoints[2].X + offsetX, startEdgePoints[2].Y, startEdgePoints[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startEdgePoints[0].X + offsetX, startEdgePoints[0].Y, startEdgePoints[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startEdgePoints[2].X + offsetX, startEdgePoints[2].Y, startEdgePoints[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startEdgePoints[3].X + offsetX, startEdgePoints[3].Y, startEdgePoints[3].Z + offsetZ, ref argb);
			// Index 2*cornerSegments+1 is the last point of the outer-bottom arc and the next
			// index is the first of the outer-top arc. With arc centres 1 and 2 they fill the
			// outer strip.
			pointIndex = cornerSegments * 2 + 1;
			vertices[idx++] = new gtamz(startArcCenters[1].X + offsetX, startArcCenters[1].Y, startArcCenters[1].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startArcCenters[2].X + offsetX, startArcCenters[2].Y, startArcCenters[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(startArcCenters[2].X + offsetX, startArcCenters[2].Y, startArcCenters[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
			// Bar
			Vector3[] next = new Vector3[profile.Length];
			// Each slice joins the profile at the current angle to the profile one step further
			// on. It emits quads in the profile's order, starting with the closing edge between
			// the last point and point 0.
			for(int segment = 0; segment < segmentCount; segment++)
			{
				// On the last slice the angle is reset so the next rotation lands exactly on
				// endAngle, whatever rounding has built up in currentAngle.
				if(segment == segmentCount - 1)
				{
					currentAngle = endAngle - segmentAngleStep;
				}
				// next is overwritten in place each slice, so only two profile buffers are used
				// regardless of segmentCount.
				rotation = Matrix.RotationY((float)(currentAngle + segmentAngleStep));
				Vector3.TransformCoordinate(profile, ref rotation, next);

				pointIndex = 0;
				// Quad across the inner vertical face, from the last profile point to point 0,
				// split into two triangles.
				vertices[idx++]= new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[profileCount-1].X + offsetX, next[profileCount-1].Y, next[profileCount-1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[profileCount-1].X + offsetX, current[profileCount-1].Y, current[profileCount-1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[profileCount-1].X + offsetX, next[profileCount-1].Y, next[profileCount-1].Z + offsetZ, ref argb);
				// Quads along the inner-bottom arc, pairing point i with i+1 on both the current
				// and next profiles.
				for(int i = 0; i < cornerSegments; i++)
				{
					vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
					pointIndex++;
				}
				// pointIndex now equals cornerSegments, the end of the inner-bottom arc. This quad
				// to the next index forms the flat bottom face.
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);

				// pointIndex is advanced before each quad here, unlike the first arc loop, because
				// the previous flat quad left it on the arc's first point.
				for(int i = 0; i < cornerSegments; i++)
				{
					pointIndex++;
					vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				}
				// Flat quad joining the outer-bottom and outer-top arcs: the outer vertical face.
				pointIndex++;
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				for(int i = 0; i < cornerSegments; i++)
				{
					pointIndex++;
					vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				}
				// Flat quad joining the outer-top and inner-top arcs: the top face. The inner-top
				// loop after it ends with pointIndex+1 at profileCount-1.
				pointIndex++;
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
				for(int i = 0; i < cornerSegments; i++)
				{
					pointIndex++;
					vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex].X + offsetX, next[pointIndex].Y, next[pointIndex].Z + offsetZ, ref argb);
					vertices[idx++] = new gtamz(next[pointIndex+1].X + offsetX, next[pointIndex+1].Y, next[pointIndex+1].Z + offsetZ, ref argb);
				}

				// swap points
				var temp = current;
				// After the swap, current holds the profile just reached, so it becomes the
				// leading edge of the next slice. Once the loop ends, it is the end-angle profile
				// used by the end cap.
				current = next;
				next = temp;
				currentAngle += segmentAngleStep;
			}
			// End cap: the same fans and rectangles as the start cap, but with each triangle's
			// last two vertices swapped. This gives the triangles the opposite winding, so this
			// cap faces the other way.
			pointIndex = 0;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				pointIndex++;
			}
			pointIndex++;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				pointIndex++;
			}
			pointIndex++;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(endArcCenters[2].X + offsetX, endArcCenters[2].Y, endArcCenters[2].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				pointIndex++;
			}
			pointIndex++;
			for(int i = 0; i < cornerSegments; i++)
			{
				vertices[idx++] = new gtamz(endArcCenters[3].X + offsetX, endArcCenters[3].Y, endArcCenters[3].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex + 1].X + offsetX, current[pointIndex + 1].Y, current[pointIndex + 1].Z + offsetZ, ref argb);
				vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
				pointIndex++;
			}
			// Inner strip of the end cap, using the same points as at the start but in reversed
			// order.
			pointIndex = profileCount - 1;
			vertices[idx++] = new gtamz(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endArcCenters[3].X + offsetX, endArcCenters[3].Y, endArcCenters[3].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[0].X + offsetX, current[0].Y, current[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endArcCenters[0].X + offsetX, endArcCenters[0].Y, endArcCenters[0].Z + offsetZ, ref argb);
			// Middle rectangle of the end cap, emitted as 0,2,1 and 0,3,2 where the start cap used
			// 0,1,2 and 0,2,3.
			vertices[idx++] = new gtamz(endEdgePoints[0].X + offsetX, endEdgePoints[0].Y, endEdgePoints[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endEdgePoints[2].X + offsetX, endEdgePoints[2].Y, endEdgePoints[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endEdgePoints[1].X + offsetX, endEdgePoints[1].Y, endEdgePoints[1].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endEdgePoints[0].X + offsetX, endEdgePoints[0].Y, endEdgePoints[0].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endEdgePoints[3].X + offsetX, endEdgePoints[3].Y, endEdgePoints[3].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endEdgePoints[2].X + offsetX, endEdgePoints[2].Y, endEdgePoints[2].Z + offsetZ, ref argb);
			// Outer strip of the end cap, again on profile indices 2*cornerSegments+1 and
			// 2*cornerSegments+2.
			pointIndex = cornerSegments * 2 + 1;
			vertices[idx++] = new gtamz(endArcCenters[1].X + offsetX, endArcCenters[1].Y, endArcCenters[1].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endArcCenters[2].X + offsetX, endArcCenters[2].Y, endArcCenters[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(endArcCenters[2].X + offsetX, endArcCenters[2].Y, endArcCenters[2].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex+1].X + offsetX, current[pointIndex+1].Y, current[pointIndex+1].Z + offsetZ, ref argb);
			vertices[idx++] = new gtamz(current[pointIndex].X + offsetX, current[pointIndex].Y, current[pointIndex].Z + offsetZ, ref argb);

			// The primitive is bound to this engine and gets the full vertex array. Its vertex
			// count is the array length, which equals idx only while the size formula matches the
			// emitting code.
			gtaqf primitive = new gtaqf(this);
			primitive.apflr = PrimitiveTopology.TriangleList;
			primitive.apfmp = vertices;
			// The value set on apflp differs with the vertex type: 28 here for gtamz, 12 for gtanh
			// and 16 for gtant below.
			primitive.apflp = 28;
			primitive.apfmj = gtaqf.okowx.yffdr;
			primitive.apflo = vertices.Length;
			// ceihd receives the finished vertex array, true, and whether the topology is
			// TriangleList, which is true here.
			ceihd(primitive.apfmp, true, primitive.apflr == PrimitiveTopology.TriangleList);
			return primitive;
		}

		/// <summary>
		/// Builds a PointList primitive from 2D points with one color per point. colors must have
		/// at least as many entries as points. If points is null, the primitive is returned with
		/// only its topology set.
		/// </summary>
		public override gtanv xwzgp(PointFloat[] points, ColorRD[] colors)
		{
			// Points, colors and the output array are stored on data before the branch, so the
			// parallel delegate and the plain loop both work from this one object.
			var data = new eavfe();
			data.ecjpe = points;
			data.ecjpf = colors;
			gtaqf primitive = new gtaqf(this);
			primitive.apflr = PrimitiveTopology.PointList;
			if(data.ecjpe != null)
			{
				var count = data.ecjpe.Length;
				bool bufferFlag;
				// The vertex array comes from ceihz for this primitive and count rather than from
				// a new allocation.
				data.ecjpg = ceihz(primitive, count, out bufferFlag);
				// Above 100000 points the fill is spread over threads by Parallel.For, using the
				// options in gtami.bsasj and data.snmck as the body for each index.
				if(count > 100000)
				{
					System.Threading.Tasks.Parallel.For(0, count, gtami.bsasj, data.snmck);
				}
				else
				{
					for(int i = 0; i < count; i++)
					{
						// The element is taken by ref so the writes go into the array slot itself,
						// not into a copy of the struct.
						ref gtanh vertex = ref data.ecjpg[i];
						
						vertex.dvaep = data.ecjpe[i].X;
						vertex.dvaeq = data.ecjpe[i].Y;
						vertex.dvaer = data.ecjpf[i].ivhfw();
					}
				}

				primitive.apfmm = data.ecjpg;
				primitive.apfmg = count;
				primitive.apflo = count;
				primitive.apflp = 12;
				primitive.apfmj = gtaqf.okowx.yffdo;
			}

			return primitive;
		}
		/// <summary>
		/// Builds a 3D PointList primitive with one shared color. The output array is sized to
		/// points.Length but only the first count entries are filled, so count must not exceed
		/// points.Length.
		/// </summary>
		public override gtanv xwzgs(PointFloat3DWithIndex[] points, ColorRD color, int count)
		{
			var data = new eavff();
			data.eihed = points;
			gtaqf primitive = new gtaqf(this);
			primitive.apflr = PrimitiveTopology.PointList;
			var pointCount = data.eihed.Length;
			data.eiheb = new gtant[pointCount];
			// The color is packed once and copied into every vertex, unlike the overload below,
			// which packs a color per point.
			data.eihec = color.ivhfw();
			// The threshold here is RenderingEngineBase.c_ParallelForMinCount and is compared
			// against count, whereas the 2D overload uses a fixed 100000.
			if(RenderingEngineBase.c_ParallelForMinCount < count)
			{
				System.Threading.Tasks.Parallel.For(0, count, gtami.bsasj, data.rfqdv);
			}
			else
			{
				for(int i = 0; i < count; i++)
				{
					data.eiheb[i].ebhwe = data.eihec;
					data.eiheb[i].ebhwd.X = data.eihed[i].X;
					data.eiheb[i].ebhwd.Y = data.eihed[i].Y;
					data.eiheb[i].ebhwd.Z = data.eihed[i].Z;
				}
			}

			primitive.apfmo = data.eiheb;
			// The vertex count is count, not the array length, so any trailing entries beyond
			// count stay unused.
			primitive.apflo = count;
			primitive.apflp = 16;
			primitive.apfmj = gtaqf.okowx.yffdq;
			return primitive;
		}
		/// <summary>
		/// Same as the single-color overload except each point takes its own color. The output
		/// array is sized to count, and both points and colors must have at least count entries.
		/// </summary>
		public override gtanv xwzgs(PointFloat3DWithIndex[] points, ColorRD[] colors, int count)
		{
			var data = new eavfg();
			data.ygerd = colors;
			data.ygere = points;
			gtaqf primitive = new gtaqf(this);
			primitive.apflr = PrimitiveTopology.PointList;
			data.ygerc = new gtant[count];
			if(RenderingEngineBase.c_ParallelForMinCount < count)
			{
				System.Threading.Tasks.Parallel.For(0, count, gtami.bsasj, data.xgwyp);
			}
			else
			{
				for(int i = 0; i < count; i++)
				{
					// The color is packed from colors[i] per point, so the work per element is
					// higher than in the single-color overload.
					data.ygerc[i].ebhwe = data.ygerd[i].ivhfw();
					data.ygerc[i].ebhwd.X = data.ygere[i].X;
					data.ygerc[i].ebhwd.Y = data.ygere[i].Y;
					data.ygerc[i].ebhwd.Z = data.ygere[i].Z;
				}
			}

			primitive.apfmo = data.ygerc;
			primitive.apflo = count;
			primitive.apflp = 16;
			primitive.apfmj = gtaqf.okowx.yffdq;
			return primitive;
		}
	}
