/*
 * Builds triangle-list vertex buffers for two chart primitives. RenderPointRectangles puts one
 * scaled, rotated rectangle at each data point. It uses either two triangles with per-corner
 * gradient colors, or a four-triangle fan that fades from the point color at the center to the
 * border color at the edges. RenderCapsuleSector sweeps a capsule cross-section (a band with a
 * rounded outer end) around a Y-parallel axis through the position, from astart to aend, and
 * closes both ends with caps. Each returns a DeviceRenderData that records the vertices, stride
 * and topology.
 */
using System;
using SharpDX;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace CoreChart
{
    partial class DirectXRenderingEngine : RenderingEngineBase, IRenderingEngine
    {
        /// <summary>
        /// Each point takes its color from pointarrColor at the same index, so pointarrColor needs
        /// at least points.Length entries. The color parameter is only compared with
        /// outerboardercolor to choose the geometry.
        /// </summary>
        public override RenderData RenderPointRectangles(PointFloat[] points, float width, float height, float radius, float angle , ShapeAxis axis, PointShape shape, GradientDirection detail, ColorRD color, ColorRD outerboardercolor, ColorRD innerboardercolor, ColorRD edgeColor, int[] pointarrColor)
        {
            int pointsLength = points.Length;
            int vertexCount = 4;

            // Scaling comes before rotation, so the unit square's half-extents become width/2 and
            // height/2 before it turns by the negated angle in degrees about Z. For example, width
            // 10, height 4 and angle 0 map corner (1,-1) to (5,-2).
            Matrix matTrans = Matrix.Scaling(width / 2f, height / 2f, 0);
            Matrix matRot = Matrix.RotationZ((float)(-angle * (Math.PI / 180.0)));

            // The corner offsets are computed once and added to every point, so all rectangles
            // share size and rotation. Consecutive corners are adjacent, which lets the fan branch
            // walk the edges in order.
            Vector2[] rectpt = new Vector2[vertexCount];
            rectpt[0].X = 1f;
            rectpt[0].Y = -1f;
            rectpt[1].X = 1f;
            rectpt[1].Y = 1f;
            rectpt[2].X = -1f;
            rectpt[2].Y = 1f;
            rectpt[3].X = -1f;
            rectpt[3].Y = -1f;
            for (int i = 0; i < vertexCount; i++)
            {
                rectpt[i] = Vector2.TransformCoordinate(rectpt[i], matTrans * matRot);
            }

            Vertex2D[] vertices ;
			// Two-triangle branch: each point becomes triangles (corner 3, 0, 2) and (0, 1, 2),
			// which is 6 vertices per point; the shared diagonal runs from corner 0 to corner 2.
			if (shape == PointShape.Rectangle || shape == PointShape.None || color == outerboardercolor)
			{
				float rectb1x = rectpt[3].X;
				float rectb2x = rectpt[0].X;
				float rectb3x = rectpt[2].X;
				float rectb1y = rectpt[3].Y;
				float rectb2y = rectpt[0].Y;
				float rectb3y = rectpt[2].Y;

				float rectm1x = rectpt[0].X;
				float rectm2x = rectpt[1].X;
				float rectm3x = rectpt[2].X;
				float rectm1y = rectpt[0].Y;
				float rectm2y = rectpt[1].Y;
				float rectm3y = rectpt[2].Y;
				int triangleNumber = 2;
				int vertexnumberPerTriangle = 3;
				vertices = new Vertex2D[points.Length * triangleNumber * vertexnumberPerTriangle];
				int vnt1 = 0;

				int colorint;
                int outerboardercolorint;
                outerboardercolorint = outerboardercolor.ToARGB();
				for (int i = 0; i < pointsLength; i++)
				{
                    colorint = pointarrColor[i];
					// For a solid rectangle, or no shape, the border color becomes the point's own
					// color, so all corners match and the fill is flat.
					if (shape == PointShape.Rectangle && detail == GradientDirection.Solid || shape == PointShape.None)
					{
                        outerboardercolorint = colorint;
                    }

					// colorint1 belongs to corner (-1,-1), colorint2 to (1,-1), colorint3 to
					// (-1,1) and colorint4 to (1,1). A direction not matched below keeps these
					// defaults, the same as BottomUp.
					int colorint1 = colorint;
					int colorint2 = colorint;
					int colorint3 = outerboardercolorint;
					int colorint4 = outerboardercolorint;
					if (detail == GradientDirection.BottomUp || detail == GradientDirection.Vertical)
					{
						colorint1 = colorint;
						colorint2 = colorint;
						colorint3 = outerboardercolorint;
						colorint4 = outerboardercolorint;
					}
					else if (detail == GradientDirection.TopDown)
					{
						colorint1 = outerboardercolorint;
						colorint2 = outerboardercolorint;
						colorint3 = colorint;
						colorint4 = colorint;
					}
					else if (detail == GradientDirection.LeftRight || detail == GradientDirection.Horizontal)
					{
						colorint1 = colorint;
						colorint2 = outerboardercolorint;
						colorint3 = colorint;
						colorint4 = outerboardercolorint;
					}
					else if (detail == GradientDirection.RightLeft)
					{
						colorint1 = outerboardercolorint;
						colorint2 = colorint;
						colorint3 = outerboardercolorint;
						colorint4 = colorint;
					}

					vertices[vnt1].X = points[i].X + rectb1x;
					vertices[vnt1].Y = points[i].Y + rectb1y;
					vertices[vnt1].Color = colorint1;
					vnt1++;

					vertices[vnt1].X = points[i].X + rectb2x;
					vertices[vnt1].Y = points[i].Y + rectb2y;
					vertices[vnt1].Color = colorint2;
					vnt1++;

					vertices[vnt1].X = points[i].X + rectb3x;
					vertices[vnt1].Y = points[i].Y + rectb3y;
					vertices[vnt1].Color = colorint3;
					vnt1++;

					// Corners 0 and 2 repeat with the same colors, so the two halves blend without
					// a seam along the diagonal.
					vertices[vnt1].X = points[i].X + rectm1x;
					vertices[vnt1].Y = points[i].Y + rectm1y;
					vertices[vnt1].Color = colorint2;
					vnt1++;

					vertices[vnt1].X = points[i].X + rectm2x;
					vertices[vnt1].Y = points[i].Y + rectm2y;
					vertices[vnt1].Color = colorint4;
					vnt1++;

					vertices[vnt1].X = points[i].X + rectm3x;
					vertices[vnt1].Y = points[i].Y + rectm3y;
					vertices[vnt1].Color = colorint3;
					vnt1++;
				}
			}
			else
			{
				// Fan branch: four triangles per point, each running from the center to one edge,
				// which is 12 vertices per point.
				int triangleNumber;
				int outerboardercolorint = outerboardercolor.ToARGB();
				triangleNumber = vertexCount;

				vertices = new Vertex2D[points.Length * triangleNumber * 3];
				int vnt = 0;

				int colorint;
				for (int i = 0; i < pointsLength; i++)
				{
					colorint = pointarrColor[i];
					float x = points[i].X;
					float y = points[i].Y;

					for (int rectj = 0; rectj < vertexCount; rectj++)
					{
						vertices[vnt].X = x;
						vertices[vnt].Y = y;
						vertices[vnt].Color = colorint;
						vnt++;

						vertices[vnt].X = x + rectpt[rectj].X;
						vertices[vnt].Y = y + rectpt[rectj].Y;
						vertices[vnt].Color = outerboardercolorint;
						vnt++;

						// After the last corner the edge wraps back to corner 0 to close the
						// outline.
						int j2 = rectj + 1;
						if (rectj == vertexCount - 1)
						{
                            j2 = 0;
						}

						vertices[vnt].X = x + rectpt[j2].X;
						vertices[vnt].Y = y + rectpt[j2].Y;
						vertices[vnt].Color = outerboardercolorint;
						vnt++;
					}
				}
			}
			// Both branches fill the array exactly, so VertexCount equals its length; each 2D
			// vertex takes 12 bytes.
			DeviceRenderData dataObj = new DeviceRenderData(this);
			dataObj.Topology = PrimitiveTopology.TriangleList;
			dataObj.Vertices2D = vertices;
			dataObj.VertexCount = vertices.Length;
			dataObj.VertexStride = 12;
			dataObj.Source = DeviceRenderData.VertexSource.Vertices2D;
			return dataObj;
		}

		public override RenderData RenderCapsuleSector(float len, float width, float radius, int circlesegment, int heighsegment, double astart, double aend, Vector3 position, ColorRD color, out Vector3 textureDir1, out Vector3 textureDir2, out Vector3 textureDir3)
		{
			int colorint = color.ToARGB();

			// radius is clamped to half the width so the two quarter arcs fit inside the band.
			// Example: width 10 with radius 8 passes the first test (10 < 4 is false), but the
			// second test sets radius to 5, and the arcs then meet at mid-height with no straight
			// side.
			if (width < radius / 2.0f) { radius = width / 2.0f; }

			// At least one step per quarter arc keeps circlerot finite and the arrays non-empty.
			if (heighsegment < 1) { heighsegment = 1; }

			float bottomCirCauleEdge = position.Y - width / 2.0f;
			float topCirCauleEdge = position.Y + width / 2.0f;
			if ((topCirCauleEdge - bottomCirCauleEdge) / 2 < radius)
			{ radius = (topCirCauleEdge - bottomCirCauleEdge) / 2.0f; }
			float bottomHalfCircEdge = bottomCirCauleEdge + radius;
			float topHalfCircEdge = topCirCauleEdge - radius;

			float positionx = position.X;
			float positionz = position.Z;

			// circlerot splits a quarter turn into heighsegment steps; the profile holds
			// heighsegment+1 points for each of the two arcs.
			double circlerot = Math.PI / heighsegment / 2;
			Vector3[] oricircle1 = new Vector3[(heighsegment + 1) * 2];

			float x = 0;
			float y = 0;

			int index = 0;

			Vector3 topcenter = new Vector3(position.X, bottomCirCauleEdge, positionz);
			Vector3 neckcenter = new Vector3(position.X + len - radius, bottomHalfCircEdge, positionz);

			Vector3 topmiddlecenter;
			// The lower arc runs from 3π/2 up to 0 around neckcenter, and its last angle is set
			// exactly so repeated additions cannot leave it short. With heighsegment 2 the angles
			// are 3π/2, 7π/4 and 0.
			double a = 3 * Math.PI / 2;
			for (int i = 0; i < heighsegment + 1; i++)
			{
				if (i == heighsegment)
				{
					a = 0;
				}
				x = position.X + len - radius + (float)(Math.Cos(a) * radius);
				y = bottomHalfCircEdge + (float)(Math.Sin(a) * radius);

				oricircle1[index++] = new Vector3(x, y, positionz);

				a = a + circlerot;
			}
			bottomHalfCircEdge = bottomCirCauleEdge + radius;
			topHalfCircEdge = topCirCauleEdge - radius;
			topmiddlecenter = new Vector3(position.X + len - radius, topHalfCircEdge, positionz);

			// The upper arc runs from 0 around topmiddlecenter, and its last angle is forced to
			// PI_Per2Double. The gap between the two arcs is the outer straight side.
			a = 0;
			for (int i = 0; i < heighsegment + 1; i++)
			{
				if (i == heighsegment)
				{
					a = PI_Per2Double;
				}
				x = position.X + len - radius + (float)(Math.Cos(a) * radius);
				y = topHalfCircEdge + (float)(Math.Sin(a) * radius);

				oricircle1[index++] = new Vector3(x, y, positionz);

				a = a + circlerot;
			}

			// topcenter and bottomcenter lie on the rotation axis, so they stay unrotated and
			// serve as inner corners of every cap and face. topcenter sits at the lower band edge
			// and bottomcenter at the upper one.
			Vector3 bottomcenter = new Vector3(position.X, topCirCauleEdge, positionz);
			a = astart;
			// To rotate about the axis through the position, the points are translated to the
			// origin, rotated, and translated back; circle1 is the profile at astart.
			Matrix roaMatrix = Matrix.Translation(-positionx, 0, -positionz) * Matrix.RotationY((float)a) * Matrix.Translation(positionx, 0, positionz);
			Vector3[] circle2 = new Vector3[oricircle1.Length];
			Vector3[] circle1 = new Vector3[oricircle1.Length];
			Vector3.TransformCoordinate(oricircle1, ref roaMatrix, circle1);

			Vector3[] midoricircle1 = new Vector3[] { neckcenter, topmiddlecenter };
			Vector3[] midcircle1 = new Vector3[midoricircle1.Length];
			Vector3.TransformCoordinate(midoricircle1, ref roaMatrix, midcircle1);

			Matrix roaMatrixtarget = Matrix.Translation(-positionx, 0, -positionz) * Matrix.RotationY((float)aend) * Matrix.Translation(positionx, 0, positionz);
			Vector3[] midcircle2 = new Vector3[midoricircle1.Length];
			Vector3.TransformCoordinate(midoricircle1, ref roaMatrixtarget, midcircle2);

			// These three rotations turn about the Y axis through the origin, not through the
			// position.
			Matrix midroaMatrixtarget = Matrix.RotationY((float)(astart - PI_Per2Double));
			Vector3 centertag = new Vector3(position.X + len / 2, (topCirCauleEdge + bottomCirCauleEdge) / 2, 0);
			Vector3.TransformCoordinate(ref centertag, ref midroaMatrixtarget, out textureDir2);

			Matrix midroaMatrixtarget1 = Matrix.RotationY((float)(aend + PI_Per2Double));
			Vector3.TransformCoordinate(ref centertag, ref midroaMatrixtarget1, out textureDir3);

			Matrix midroaMatrixtarget2 = Matrix.RotationY((float)(astart + aend) / 2);
			textureDir1 = new Vector3(topmiddlecenter.X / 2, (bottomCirCauleEdge + topCirCauleEdge) / 2, 0);
			Vector3.TransformCoordinate(ref textureDir1, ref midroaMatrixtarget2, out textureDir1);

			// The size is exact: each cap needs 6·heighsegment + 12 vertices and each sweep step
			// 12·heighsegment + 12. With heighsegment 2 and circlesegment 3 that gives 2·24 + 3·36
			// = 156.
			Vertex3D[] verticeslist = new Vertex3D[2 * (heighsegment * 2 * 3 + 12) + circlesegment * (12 + heighsegment * 2 * 6)];

			int vncnt = 0;
			int vncircle1cnt = 0;

			void addVertex(Vector3 point)
			{
				verticeslist[vncnt] = new Vertex3D(point.X, point.Y, point.Z, ref colorint);
				vncnt++;
			}

			// The start cap fans from neckcenter over lower-arc points 0..heighsegment, then skips
			// one index so the next fan begins at the upper arc.
			for (int i = 0; i < heighsegment; i++)
			{
				addVertex(midcircle1[0]);
				addVertex(circle1[vncircle1cnt]);
				addVertex(circle1[vncircle1cnt + 1]);
				vncircle1cnt++;
			}

			vncircle1cnt++;

			for (int i = 0; i < heighsegment; i++)
			{
				addVertex(midcircle1[1]);
				addVertex(circle1[vncircle1cnt]);
				addVertex(circle1[vncircle1cnt + 1]);
				vncircle1cnt++;
			}

			// The first two triangles fill the outer strip between the arcs, and the last two fill
			// the flat rectangle between the axis and the arc ends.
			addVertex(midcircle1[0]);
			addVertex(circle1[heighsegment]);
			addVertex(midcircle1[1]);

			addVertex(midcircle1[1]);
			addVertex(circle1[heighsegment]);
			addVertex(circle1[heighsegment + 1]);

			addVertex(bottomcenter);
			addVertex(topcenter);
			addVertex(circle1[0]);

			addVertex(bottomcenter);
			addVertex(circle1[0]);
			addVertex(circle1[index - 1]);

			// one is the angle per step. The last step sets a to aend - one so the final ring
			// lands exactly on aend.
			double one = (aend - astart) / circlesegment;
			for (int j = 0; j < circlesegment; j++)
			{
				if (j == circlesegment - 1)
				{
					a = aend - one;
				}
				roaMatrix = Matrix.Translation(-positionx, 0, -positionz) * Matrix.RotationY((float)(a + one)) * Matrix.Translation(positionx, 0, positionz);
				Vector3.TransformCoordinate(oricircle1, ref roaMatrix, circle2);

				int icircle = 0;

				// Each step joins ring circle1 to the next ring circle2 with the lower flat face,
				// the lower-arc quads, the outer side quad, the upper-arc quads and the upper flat
				// face.
				addVertex(topcenter);
				addVertex(circle2[icircle]);
				addVertex(circle1[icircle]);

				for (int i = 0; i < heighsegment; i++)
				{
					addVertex(circle1[icircle]);
					addVertex(circle2[icircle]);
					addVertex(circle1[icircle + 1]);

					addVertex(circle1[icircle + 1]);
					addVertex(circle2[icircle]);
					addVertex(circle2[icircle + 1]);
					icircle++;
				}

				addVertex(circle1[icircle]);
				addVertex(circle2[icircle]);
				addVertex(circle1[icircle + 1]);

				addVertex(circle1[icircle + 1]);
				addVertex(circle2[icircle]);
				addVertex(circle2[icircle + 1]);

				for (int i = 0; i < heighsegment; i++)
				{
					icircle++;
					addVertex(circle1[icircle]);
					addVertex(circle2[icircle]);
					addVertex(circle1[icircle + 1]);

					addVertex(circle1[icircle + 1]);
					addVertex(circle2[icircle]);
					addVertex(circle2[icircle + 1]);
				}
				icircle++;

				addVertex(bottomcenter);
				addVertex(circle1[icircle]);
				addVertex(circle2[icircle]);

				// Swapping makes the new ring the start of the next step, so each ring is
				// transformed only once.
				Vector3[] temp = circle1;
				circle1 = circle2;
				circle2 = temp;

				a = a + one;
			}

			// circle1 now holds the ring at aend. The end cap repeats the start cap around
			// midcircle2, with vertex order reversed so it faces the other way.
			vncircle1cnt = 0;

			for (int i = 0; i < heighsegment; i++)
			{
				addVertex(midcircle2[0]);
				addVertex(circle1[vncircle1cnt + 1]);
				addVertex(circle1[vncircle1cnt]);
				vncircle1cnt++;
			}

			vncircle1cnt++;

			for (int i = 0; i < heighsegment; i++)
			{
				addVertex(midcircle2[1]);
				addVertex(circle1[vncircle1cnt + 1]);
				addVertex(circle1[vncircle1cnt]);
				vncircle1cnt++;
			}

			addVertex(midcircle2[0]);
			addVertex(midcircle2[1]);
			addVertex(circle1[heighsegment]);

			addVertex(midcircle2[1]);
			addVertex(circle1[heighsegment + 1]);
			addVertex(circle1[heighsegment]);

			addVertex(bottomcenter);
			addVertex(circle1[0]);
			addVertex(topcenter);

			addVertex(bottomcenter);
			addVertex(circle1[index - 1]);
			addVertex(circle1[0]);

			// Each 3D vertex takes 28 bytes.
			DeviceRenderData dataObj = new DeviceRenderData(this);
			dataObj.Topology = PrimitiveTopology.TriangleList;
			dataObj.Vertices3D = verticeslist;
			dataObj.VertexStride = 28;
			dataObj.Source = DeviceRenderData.VertexSource.Vertices3D;
			dataObj.VertexCount = verticeslist.Length;
			this.copyToHostMem<Vertex3D>(dataObj.Vertices3D, true, dataObj.Topology == PrimitiveTopology.TriangleList);
			return dataObj;
		}      
	}
}
