/*
 * Builds a solid of revolution: a cylinder whose top and bottom edges are rounded by
 * quarter-circle arcs. A half-profile is sampled in the XY plane: an axis point, the top corner
 * arc, the bottom corner arc and a second axis point. That profile is rotated about Y once per
 * sector, and each pair of neighbouring rotations is stitched into triangles. The result is a
 * non-indexed triangle list of Vector3Normal3ColorInt vertices, all with one color, whose normals
 * are then computed over the finished array.
 */
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngine.RenderingEngineBase, RenderingDefinitions.IDebugRE
	{
		/// <summary>
		/// Returns sectorCount × (12·roundCount + 12) vertices, e.g. 16 sectors with 2 rounds give
		/// 16 × 36 = 576.
		/// </summary>
		public override RenderingEngine.DrawData MakeRoundedCylinderDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, Vector3 center, RenderingDefinitions.ColorRD color)
		{
			int acolor = color.ToArgb();

			// Clamp cornerRadius.
			if(radius < cornerRadius)
				cornerRadius = radius;

			// Verify round settings.
			if(roundCount < 1)
				roundCount = 1;

			// top is the smaller Y and bottom the larger, and both already include center.Y, so
			// later vertices add only centerx and centerz. cornerRadius has been capped to radius
			// and is next capped to half the height: radius 1, height 1, cornerRadius 2 ends as
			// 0.5, so topInt equals bottomInt and the side wall has zero height.
			float top = center.Y - height / 2;
			float bottom = center.Y + height / 2;

			// Clamp cornerRadius.
			if((bottom - top) / 2 < cornerRadius)
				cornerRadius = (bottom - top) / 2;

			// Centres of the two corner arcs, e.g. center.Y 0, height 4, cornerRadius 0.5 give top
			// −2, topInt −1.5, bottomInt 1.5, bottom 2.
			float topInt = (float)(top + cornerRadius);
			float bottomInt = (float)(bottom - cornerRadius);

			float centerx = center.X;
			float centerz = center.Z;

			// Calc slice angle.
			double sectorAngle = System.Math.PI / sectorCount * 2;
			// sectorAngle is a full turn divided by sectorCount (16 sectors give 22.5°), and
			// roundAngle is a quarter turn divided by roundCount (3 rounds give 30° steps).
			double roundAngle = System.Math.PI / roundCount / 2;

			// The points.
			int roundPoints = 1 + (roundCount + 1) * 2 + 1;
			// Holds 2·roundCount + 4 points. For roundCount 2 that is 8: index 0 is the top axis
			// point, 1–3 the top arc, 4–6 the bottom arc and 7 the bottom axis point.
			Vector3[] points = new Vector3[roundPoints];
			// The axis points have x = 0, so rotating about Y leaves them on the axis, where they
			// serve as the centres of the two cap fans.
			points[0] = new Vector3(0, top, 0);	// Center
			points[roundPoints - 1] = new Vector3(0, bottom, 0);	// Center

			// Calc original sample.
			float x = 0.0f;
			float y = 0.0f;

			// Arc samples are written from slot 1 because slot 0 holds the top axis point.
			int index = 1;

			// Calc circles.
			// Start from layt position.
			double angle = 270f * MathHelp.PI_Over_180;

			// Top cap.
			for(int i = 0; i < roundCount + 1; i++)
			{
				// The last sample is pinned to angle 0 instead of the summed steps, so the arc
				// ends exactly at x = radius, y = topInt. The first sample, at 270°, gives cos 0
				// and sin −1, so x = radius − cornerRadius and y = topInt − cornerRadius = top.
				if(i == roundCount)
				{
					angle = 0;
				}

				// Get position.
				x = (float)radius - (float)cornerRadius + (float)(System.Math.Cos(angle) * cornerRadius);
				y = (float)topInt + (float)(System.Math.Sin(angle) * cornerRadius);

				// Set position.
				points[index].X = x;
				points[index].Y = y;
				// Z stays 0, so the profile lies in the XY plane before it is rotated.
				points[index++].Z = 0;

				// Increase angle.
				angle += roundAngle;
			}

			// Bottom cap.
			angle = 0.0f;
			// The bottom arc starts at angle 0 (x = radius, y = bottomInt), so its first point
			// lines up with the last top-arc point to form the straight wall. Its final sample is
			// pinned to PI_Per2Double instead of the summed steps.
			for(int i = 0; i < roundCount + 1; i++)
			{
				if(i == roundCount)
				{
					angle = PI_Per2Double;
				}

				// Get position.
				x = (float)radius - (float)cornerRadius + (float)(System.Math.Cos(angle) * cornerRadius);
				y = (float)bottomInt + (float)(System.Math.Sin(angle) * cornerRadius);

				// Set position.
				points[index].X = x;
				points[index].Y = y;
				points[index++].Z = 0;

				// Increase angle.
				angle += roundAngle;
			}


			// Vertices for one rotation. Set to layt position.
			double currAngle = 0.0f;
			// Two buffers hold the profile at the previous and the current sector angle. They are
			// swapped after each sector, so every rotation is computed once.
			Vector3[] currVertices = new Vector3[points.Length];
			Vector3[] prevVertices = new Vector3[points.Length];

			Matrix m;
			// The starting rotation is zero, so prevVertices begins as a copy of the unrotated
			// profile.
			m = Matrix.RotationY((float)currAngle);
			Vector3.TransformCoordinate(points, ref m, prevVertices);

			// Normalized normal and color vertex container.
			Vector3Normal3ColorInt[] vncis = new Vector3Normal3ColorInt[sectorCount * ((roundCount * 2) * 6 + 6 + 6)];

			// Generate vertices.
			// Start from layt position.
			// Set the index to zero.
			int curVert = 0;
			// Each sector writes 3 (top fan) + 6·roundCount (top arc) + 6 (wall) + 6·roundCount
			// (bottom arc) + 3 (bottom fan) vertices. This matches the size of vncis, so curVert
			// ends equal to its length.
			for(int thid = 0; thid < sectorCount; thid++)
			{
				// Rotate new 3D position.
				m = Matrix.RotationY((float)(currAngle + sectorAngle));
				// The wedge between prevVertices and currVertices is one sector. Its first
				// triangle joins the top axis point with sample 1 at both angles.
				Vector3.TransformCoordinate(points, ref m, currVertices);

				// Set top CAPS.

				// 1st triangle.
				vncis[curVert].Position.X = prevVertices[0].X + centerx;
				vncis[curVert].Position.Y = prevVertices[0].Y;
				vncis[curVert].Position.Z = prevVertices[0].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = currVertices[1].X + centerx;
				vncis[curVert].Position.Y = currVertices[1].Y;
				vncis[curVert].Position.Z = currVertices[1].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = prevVertices[1].X + centerx;
				vncis[curVert].Position.Y = prevVertices[1].Y;
				vncis[curVert].Position.Z = prevVertices[1].Z + centerz;
				vncis[curVert++].Color = acolor;

				int currIndex = 0;
				// Each arc step joins samples currIndex and currIndex + 1 across the two angles as
				// two triangles sharing prev[currIndex + 1] and curr[currIndex].
				for(int i = 0; i < roundCount; i++)
				{
					currIndex = i + 1;
					// 1st triangle.
					vncis[curVert].Position.X = prevVertices[currIndex].X + centerx;
					vncis[curVert].Position.Y = prevVertices[currIndex].Y;
					vncis[curVert].Position.Z = prevVertices[currIndex].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = currVertices[currIndex].X + centerx;
					vncis[curVert].Position.Y = currVertices[currIndex].Y;
					vncis[curVert].Position.Z = currVertices[currIndex].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
					vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
					vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
					vncis[curVert++].Color = acolor;

					// 2nd triangle.
					vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
					vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
					vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = currVertices[currIndex].X + centerx;
					vncis[curVert].Position.Y = currVertices[currIndex].Y;
					vncis[curVert].Position.Z = currVertices[currIndex].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = currVertices[currIndex + 1].X + centerx;
					vncis[curVert].Position.Y = currVertices[currIndex + 1].Y;
					vncis[curVert].Position.Z = currVertices[currIndex + 1].Z + centerz;
					vncis[curVert++].Color = acolor;
				}
				// After the loop, currIndex equals roundCount, because roundCount ≥ 1 makes the
				// loop run at least once. Incrementing it gives the last top-arc sample, and the
				// quad below joins it to the first bottom-arc sample: the straight side wall. For
				// roundCount 2 that is indices 3 and 4.
				currIndex++;

				// Last one.
				vncis[curVert].Position.X = prevVertices[currIndex + 0].X + centerx;
				vncis[curVert].Position.Y = prevVertices[currIndex + 0].Y;
				vncis[curVert].Position.Z = prevVertices[currIndex + 0].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = currVertices[currIndex + 0].X + centerx;
				vncis[curVert].Position.Y = currVertices[currIndex + 0].Y;
				vncis[curVert].Position.Z = currVertices[currIndex + 0].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
				vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
				vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
				vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
				vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = currVertices[currIndex + 0].X + centerx;
				vncis[curVert].Position.Y = currVertices[currIndex + 0].Y;
				vncis[curVert].Position.Z = currVertices[currIndex + 0].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = currVertices[currIndex + 1].X + centerx;
				vncis[curVert].Position.Y = currVertices[currIndex + 1].Y;
				vncis[curVert].Position.Z = currVertices[currIndex + 1].Z + centerz;
				vncis[curVert++].Color = acolor;

				// Set rounds.
				for(int i = 0; i < roundCount; i++)
				{
					// currIndex runs from roundCount + 2 to 2·roundCount + 1, each joined to the
					// next sample. For roundCount 2 this gives quads 4–5 and 5–6.
					currIndex++;
					// 1st triangle.
					vncis[curVert].Position.X = prevVertices[currIndex + 0].X + centerx;
					vncis[curVert].Position.Y = prevVertices[currIndex + 0].Y;
					vncis[curVert].Position.Z = prevVertices[currIndex + 0].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = currVertices[currIndex + 0].X + centerx;
					vncis[curVert].Position.Y = currVertices[currIndex + 0].Y;
					vncis[curVert].Position.Z = currVertices[currIndex + 0].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
					vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
					vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
					vncis[curVert++].Color = acolor;

					// 2nd triangle.
					vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
					vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
					vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = currVertices[currIndex + 0].X + centerx;
					vncis[curVert].Position.Y = currVertices[currIndex + 0].Y;
					vncis[curVert].Position.Z = currVertices[currIndex + 0].Z + centerz;
					vncis[curVert++].Color = acolor;

					vncis[curVert].Position.X = currVertices[currIndex + 1].X + centerx;
					vncis[curVert].Position.Y = currVertices[currIndex + 1].Y;
					vncis[curVert].Position.Z = currVertices[currIndex + 1].Z + centerz;
					vncis[curVert++].Color = acolor;
				}

				// currIndex becomes 2·roundCount + 2, the last bottom-arc sample, and currIndex +
				// 1 is the bottom axis point (roundPoints − 1), e.g. 6 and 7. That closes the
				// bottom fan.
				currIndex++;

				// 1st triangle.
				vncis[curVert].Position.X = prevVertices[currIndex + 1].X + centerx;
				vncis[curVert].Position.Y = prevVertices[currIndex + 1].Y;
				vncis[curVert].Position.Z = prevVertices[currIndex + 1].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = prevVertices[currIndex + 0].X + centerx;
				vncis[curVert].Position.Y = prevVertices[currIndex + 0].Y;
				vncis[curVert].Position.Z = prevVertices[currIndex + 0].Z + centerz;
				vncis[curVert++].Color = acolor;

				vncis[curVert].Position.X = currVertices[currIndex + 0].X + centerx;
				vncis[curVert].Position.Y = currVertices[currIndex + 0].Y;
				vncis[curVert].Position.Z = currVertices[currIndex + 0].Z + centerz;
				vncis[curVert++].Color = acolor;

				// Exchange rotations.
				Vector3[] t = prevVertices;
				// The current ring becomes the previous one without copying. The old array is
				// overwritten by TransformCoordinate in the next sector.
				prevVertices = currVertices;
				currVertices = t;

				// After sectorCount steps the accumulated angle is a full turn.
				currAngle += sectorAngle;
			}

			// Generate draw data.
			DrawData11 dd = new DrawData11(this);
			dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.TriangleList;
			dd.V3NCI = vncis;
			dd.VertexCount = curVert;
			// 28 bytes per Vector3Normal3ColorInt vertex.
			dd.VertexStride = 28;
			// The loops write only positions and colors. Normals are left to
			// CalculateNormalsForNonIndexedTriangles, which runs on the finished array before dd
			// is returned.
			dd.CurrentVectorSource = DrawData11.VectorSource.V3NCI;

			// Normals can be set only for stars of triangles and indexed triangles.
			// Otherwise no lightning.
			CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd.V3NCI, true, dd.PrimitiveTopology == SharpDX.Direct3D.PrimitiveTopology.TriangleList);

			return dd;
		}
	}
}
