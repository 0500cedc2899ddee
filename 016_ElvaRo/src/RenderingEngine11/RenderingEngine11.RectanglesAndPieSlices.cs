/*
 * Builds vertex data for three shapes and packs each into a DrawData11: a flat rectangle in the y
 * = 0 plane (textured or plain), a batch of rotated 2D rectangles with per-rectangle colors, and a
 * 3D pie slice with a rounded outer rim. Each method fills one vertex array (TV3, V3NCI or V2CI)
 * and sets the topology, VertexCount, a VertexStride matching that layout, and CurrentVectorSource
 * naming the live array. The rectangle method can refill a DrawData11 the caller already holds,
 * and takes a texture reference when it creates one. The other two methods return a new object on
 * every call. For the 3D shapes, normals come from the base-class helpers that work on the
 * finished triangles.
 */
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using DX = SharpDX;
using D3D11 = SharpDX.Direct3D11;
using System.Collections.Concurrent;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
		/// <summary>
		/// Fills dd with a width×height quad centered on the origin, stored as a four-vertex
		/// triangle strip. An existing DrawData11 is refilled in place and its TextureID is left
		/// unchanged. Otherwise a new object is created and handed back through the ref parameter,
		/// together with any texture ID created for it.
		/// </summary>
		public override void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, int tileCountWidth, int tileCountHeight, Material material, DX.Vector3 cameraLocation, ref int textureID, ref DrawData dd)
		{
			DrawData11 dd11 = null;
			// Only a DrawData11 can be refilled; a null dd or any other DrawData type is replaced
			// by a new DrawData11.
			if (dd != null && dd is DrawData11)
			{
				dd11 = dd as DrawData11;
				// Every vertex is rewritten below, so the existing data is flagged dirty first.
				dd11.MarkVertexDataDirty();
			}
			else
			{
				if (textureID < 0)
				{
					// Only a negative textureID triggers texture creation, and the new ID goes
					// back to the caller through the ref parameter.
					textureID = CreateTexture(image, imageAlpha);
				}

				dd11 = new DrawData11(this);
				dd11.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
				dd11.TextureID = textureID;

				if (0 <= dd11.TextureID)
				{
					// A non-negative ID registers this draw data as a holder of the texture in
					// m_TextureUVContainer; a negative ID registers nothing.
					m_TextureUVContainer.AddRef(dd11.TextureID);
				}

				dd = dd11;
			}

			// Half extents: width 4 and height 2 give x in [-2, 2] and z in [-1, 1]; the height
			// runs along z.
			float hh = (float)(height / 2.0);
			float hw = (float)(width / 2.0);

			float left = -hw;
			float top = hh;
			float right = hw;
			float bottom = -hh;

			// The order left-bottom, left-top, right-bottom, right-top is the zigzag a triangle
			// strip needs to form the quad's two triangles.
			Vector3[] pos = new Vector3[4]
			{
				new Vector3(left,  0, bottom),
				new Vector3(left,  0, top),
				new Vector3(right,  0, bottom),
				new Vector3(right,  0, top),
			};
			
			// All four vertices share the material's diffuse color.
			int argb = material.m_diffuseColor.ToArgb();

			if (useImage)
			{
				float tctMaxX = 1.0f;
				float tctMaxY = 1.0f;

				// With Tile, the UVs run up to the tile counts (3 × 2 tiles give U 0..3 and V
				// 0..2); any other layout maps the image once over 0..1.
				if (fillLayout == BitmapFillLayout.Tile)
				{
					tctMaxX = tileCountWidth;
					tctMaxY = tileCountHeight;
				}

				// V is at its maximum on the bottom vertices and 0 on the top ones, so texture row
				// 0 lands on the z = hh edge.
				PointFloat[] texCoord = new PointFloat[]
				{
					new PointFloat(0,     tctMaxY),
					new PointFloat(0,     0),
					new PointFloat(tctMaxX, tctMaxY),
					new PointFloat(tctMaxX, 0),
				};

				// A fresh four-element array replaces any previous TV3 on every call.
				dd11.TV3 = new TextureVector3[4];
				for(int i = 0; i < 4; i++)
				{
					dd11.TV3[i].Position.X = pos[i].X;
					dd11.TV3[i].Position.Y = pos[i].Y;
					dd11.TV3[i].Position.Z = pos[i].Z;

					dd11.TV3[i].Tuv.X = texCoord[i].X;
					dd11.TV3[i].Tuv.Y = texCoord[i].Y;

					dd11.TV3[i].Color = argb;
				}

				dd11.PrimitiveTopology = PrimitiveTopology.TriangleStrip;

				// Normals are computed from the strip's geometry; the test below may then reverse
				// them.
				CalculateNormalsPositionNormalTextured(dd11.TV3, true);

				Vector3 v1 = new Vector3(dd11.TV3[0].Position.X, dd11.TV3[0].Position.Y, dd11.TV3[0].Position.Z);
				// v1 - cameraLocation points from the camera to the first corner. When the first
				// normal's angle to it is below PI_Per2Double, every normal is flipped, so this
				// one vertex decides for the whole flat quad.
				if (RenderingEngineBase.CalcAngleBetweenVectors(dd11.TV3[0].Normal, v1 - cameraLocation) < PI_Per2Double)
				{
					FlipNormals(ref dd11.TV3);
				}
				dd11.VertexCount = dd11.TV3.Length;
				// The stride of 36 is tied to the TextureVector3 layout and must change with it.
				dd11.VertexStride = 36;
				dd11.CurrentVectorSource = DrawData11.VectorSource.TV3;
			}
			else
			{
				dd11.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
				dd11.V3NCI = new Vector3Normal3ColorInt[4];
				for (int i = 0; i < 4; i++)
				{
					dd11.V3NCI[i].Position.X = pos[i].X;
					dd11.V3NCI[i].Position.Y = pos[i].Y;
					dd11.V3NCI[i].Position.Z = pos[i].Z;

					dd11.V3NCI[i].Color = argb;
				}
				// The third argument is false here because the topology is a strip, not a list.
				RenderingEngineBase.CalculateNormalsForNonIndexedTriangles(dd11.V3NCI, true, dd11.PrimitiveTopology == PrimitiveTopology.TriangleList);

				Vector3 v1 = new Vector3(dd11.V3NCI[0].Position.X, dd11.V3NCI[0].Position.Y, dd11.V3NCI[0].Position.Z);
				if (RenderingEngineBase.CalcAngleBetweenVectors(dd11.V3NCI[0].Normal, v1 - cameraLocation) < PI_Per2Double)
				{
					FlipNormals(ref dd11.V3NCI);
				}
				dd11.VertexCount = dd11.V3NCI.Length;
				// 28 is the Vector3Normal3ColorInt stride; both V3NCI paths in this file use it.
				dd11.VertexStride = 28;
				dd11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
				// UpdateVertexBuffer receives the finished array after its count, stride and
				// source have been set.
				UpdateVertexBuffer(ref dd11);
			}
		}

		/// <summary>
		/// Builds one 2D triangle list for a batch of identical rectangles, one per center point,
		/// each colored from primaryColors[i]. A Linear or None fill, or color1 equal to color2,
		/// gives two triangles per rectangle with colored corners. Any other fill gives a
		/// four-triangle fan from the center outward. primaryColors must have at least as many
		/// entries as centerPoints.
		/// </summary>
		public override DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, 
			Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, 
			ColorRD color3, ColorRD colorBorder, int[] primaryColors)
		{
			int pCount = centerPoints.Length;
			int vCount = 4;

			// The unit corners (±1, ±1) are scaled by the half sizes, then rotated by the negated
			// angle converted from degrees to radians; width 10, height 4 and angle 0 give corners
			// (±5, ±2).
			DX.Matrix mS = DX.Matrix.Scaling(width / 2, height / 2, 0); //smaller size
			DX.Matrix mRZ = DX.Matrix.RotationZ(-angle * 3.1415927f / 180); //rotation

			// Local corners in order (1,-1), (1,1), (-1,1), (-1,-1); these offsets are computed
			// once and added to every center point.
			DX.Vector2[] v = new DX.Vector2[vCount];
			v[0].X = 1; v[0].Y = -1;
			v[1].X = 1; v[1].Y = 1;
			v[2].X = -1; v[2].Y = 1;
			v[3].X = -1; v[3].Y = -1;

			for (int i = 0; i < vCount; i++)
			{
				v[i] = DX.Vector2.TransformCoordinate(v[i], (mS * mRZ));
			}

			Vector2ColorInt[] vData;
			if (gradientFill == GradientFillPoint.Linear || gradientFill == GradientFillPoint.None || color1 == color2)
			{
				// Triangle 1 uses v[3], v[0], v[2] and triangle 2 uses v[0], v[1], v[2], so the
				// two share the v[0]–v[2] diagonal.
				float left2 = v[3].X;
				float bottom2 = v[3].Y;

				float topLeft2 = v[0].X;
				float top2 = v[0].Y;

				float topRight2 = v[2].X;
				float right2 = v[2].Y;

				float left2R = v[0].X;
				float bottom2R = v[0].Y;

				float topLeft2R = v[1].X;
				float top2R = v[1].Y;

				float topRight2R = v[2].X;
				float right2R = v[2].Y;

				int trianglesPerRect = 2;
				int vertsPerRect = 3;

				// Six vertices per rectangle, so 3 center points give 18.
				vData = new Vector2ColorInt[centerPoints.Length * trianglesPerRect * vertsPerRect];

				int arrayPos = 0;

				int primColor;
				// secondColor starts as color2 and is replaced only when no gradient direction
				// applies.
				int secondColor = color2.ToArgb();

				for (int i = 0; i < pCount; i++)
				{
					primColor = primaryColors[i];

					//For this, set secondColor = primaryColors
					if ((gradientFill == GradientFillPoint.Linear && linearGradientDirection == Direction.Undefined) || gradientFill == GradientFillPoint.None)
					{
						secondColor = primColor;
					}

					// The defaults equal the Down case. v[3] takes bottomColor2, v[0] topColor2,
					// v[1] topColor2R and v[2] bottomColor2R. Down and Vertical put primColor on
					// the y = -1 corners, and Up swaps them. Right and Horizontal put primColor on
					// the x = -1 corners, and Left swaps them.
					int bottomColor2 = primColor;
					int bottomColor2R = secondColor;
					int topColor2 = primColor;
					int topColor2R = secondColor;

					// gradientFill Down, Up, Right, Left
					if (linearGradientDirection == Direction.Down || linearGradientDirection == Direction.Vertical)
					{
						bottomColor2 = primColor;
						bottomColor2R = secondColor;
						topColor2 = primColor;
						topColor2R = secondColor;
					}
					else if (linearGradientDirection == Direction.Up)
					{
						bottomColor2 = secondColor;
						bottomColor2R = primColor;
						topColor2 = secondColor;
						topColor2R = primColor;
					}
					else if (linearGradientDirection == Direction.Right || linearGradientDirection == Direction.Horizontal)
					{
						bottomColor2 = primColor;
						bottomColor2R = primColor;
						topColor2 = secondColor;
						topColor2R = secondColor;
					}
					else if (linearGradientDirection == Direction.Left)
					{
						bottomColor2 = secondColor;
						bottomColor2R = secondColor;
						topColor2 = primColor;
						topColor2R = primColor;
					}
					#region triangle 1
					// Each vertex is the center point plus a rotated corner offset. A color
					// belongs to its corner, so the shared corners v[0] and v[2] get the same
					// color in both triangles.
					vData[arrayPos].X = centerPoints[i].X + left2;
					vData[arrayPos].Y = centerPoints[i].Y + bottom2;
					vData[arrayPos].Color = bottomColor2;
					arrayPos++;
					vData[arrayPos].X = centerPoints[i].X + topLeft2;
					vData[arrayPos].Y = centerPoints[i].Y + top2;
					vData[arrayPos].Color = topColor2;
					arrayPos++;
					vData[arrayPos].X = centerPoints[i].X + topRight2;
					vData[arrayPos].Y = centerPoints[i].Y + right2;
					vData[arrayPos].Color = bottomColor2R;
					arrayPos++;
					#endregion

					#region triangle 2
					vData[arrayPos].X = centerPoints[i].X + left2R;
					vData[arrayPos].Y = centerPoints[i].Y + bottom2R;
					vData[arrayPos].Color = topColor2;
					arrayPos++;
					vData[arrayPos].X = centerPoints[i].X + topLeft2R;
					vData[arrayPos].Y = centerPoints[i].Y + top2R;
					vData[arrayPos].Color = topColor2R;
					arrayPos++;
					vData[arrayPos].X = centerPoints[i].X + topRight2R;
					vData[arrayPos].Y = centerPoints[i].Y + right2R;
					vData[arrayPos].Color = bottomColor2R;
					arrayPos++;
					#endregion
				}
			}
			else
			{
				// Fan branch: four triangles and 12 vertices per rectangle, each from the center
				// (primColor) to two neighboring corners (secondColor), so the color blends from
				// center to edge.
				int trianglesPerRect = 4;
				int vertsPerRect = 3;

				int secondColor = color2.ToArgb();

				vData = new Vector2ColorInt[centerPoints.Length * trianglesPerRect * vertsPerRect];

				int arrayPos = 0;

				int primColor;

				for (int i = 0; i < pCount; i++)
				{
					primColor = primaryColors[i];

					float centerPointx = centerPoints[i].X;
					float centerPointy = centerPoints[i].Y;

					for (int j = 0; j < vCount; j++)
					{
						vData[arrayPos].X = centerPointx;
						vData[arrayPos].Y = centerPointy;
						vData[arrayPos].Color = primColor;

						arrayPos++;
						vData[arrayPos].X = centerPointx + v[j].X;
						vData[arrayPos].Y = centerPointy + v[j].Y;
						vData[arrayPos].Color = secondColor;

						arrayPos++;

						// The next corner index wraps from 3 back to 0, so the last triangle
						// closes the fan on v[3] and v[0].
						int altPos = j + 1;

						if (j == (vCount - 1))
						{
							altPos = 0;
						}

						vData[arrayPos].X = centerPointx + v[altPos].X;
						vData[arrayPos].Y = centerPointy + v[altPos].Y;
						vData[arrayPos].Color = secondColor;

						arrayPos++;
					}
				}
			}
			// The 12-byte stride covers the float X and Y and the int color; no normals are
			// computed for this 2D list.
			DrawData11 dd11 = new DrawData11(this)
			{
				PrimitiveTopology = PrimitiveTopology.TriangleList,
				V2CI = vData,
				VertexCount = vData.Length,
				VertexStride = 12,
				CurrentVectorSource = DrawData11.VectorSource.V2CI
			};
			return dd11;
		}

		/// <summary>
		/// Builds a solid wedge around a vertical axis through center, spanning startAngle to
		/// endAngle in radians about Y, with its top and bottom outer edges rounded by
		/// cornerRadius. A half profile is laid out in the XY plane and rotated to make flat end
		/// caps at both angles, plus sectorCount strips between successive copies. The out vectors
		/// are the slice's middle point and two points rotated by startAngle - PI_Per2Double and
		/// endAngle + PI_Per2Double.
		/// </summary>
		public override ElvaRo.RenderingEngine.DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, 
			double startAngle, double endAngle, 
			DX.Vector3 center, ColorRD color, out DX.Vector3 vectorCenter, 
			out DX.Vector3 vectorDirectionStart, out DX.Vector3 vectorDirectionEnd)
		{
			int argb = color.ToArgb();

			// Clamps cornerRadius to at most half the height: height 4 with cornerRadius 10
			// becomes 2 here, and cornerRadius 6 is cut to 2 by the second check.
			if (height < cornerRadius / 2)
			{
				cornerRadius = height / 2;
			}

			// At least one segment per rounded corner, which also keeps di finite.
			if (roundCount < 1) roundCount = 1;

			DX.Matrix mtxRot;

			// top is center.Y - height/2 and bottom is center.Y + height/2, so bottom - top equals
			// height.
			float top = center.Y - height / 2F;
			float bottom = center.Y + height / 2F;

			if ((bottom - top) / 2 < cornerRadius) cornerRadius = (bottom - top) / 2;

			float y = (float)(top + cornerRadius);
			float y2 = (float)(bottom - cornerRadius);

			float x = center.X;
			float z = center.Z;

			// Angle step for a quarter circle split into roundCount pieces; roundCount 2 gives
			// π/4.
			double di = Math.PI / roundCount / 2;

			// The profile holds roundCount + 1 points per rounded corner. pos ends at
			// 2·(roundCount + 1), so v[pos - 1] is the last profile point.
			DX.Vector3[] v = new DX.Vector3[(roundCount + 1) * 2];
			float px = 0;
			float py = 0;

			int pos = 0;
			// v0 and v3 lie on the axis (x = z = 0) at top and bottom, so rotation leaves them
			// unchanged. v1 and v2 are the centers of the two corner arcs.
			DX.Vector3 v0 = new DX.Vector3(0, top, 0);
			DX.Vector3 v1 = new DX.Vector3(radius - cornerRadius, y, 0);
			// The first arc runs from 3π/2 to 2π around v1, from (radius - cornerRadius, top) to
			// (radius, top + cornerRadius).
			double angle = (3.0 / 2.0) * Math.PI;

			//half round part
			for (int i = 0; i < roundCount + 1; i++)
			{
				// The last point takes angle 0, the same direction as 2π, instead of the summed
				// steps.
				if (i == roundCount) angle = 0;

				px = radius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
				py = y + (float)(Math.Sin(angle) * cornerRadius);

				v[pos++] = new DX.Vector3(px, py, 0);
				angle += di;
			}

			//straight part
			y = (float)(top + cornerRadius);
			y2 = (float)(bottom - cornerRadius);

			DX.Vector3 v2 = new DX.Vector3(radius - cornerRadius, y2, 0);

			// The second arc runs from angle 0 around v2, from (radius, bottom - cornerRadius) to
			// (radius - cornerRadius, bottom); the gap between the two arcs is the straight outer
			// wall.
			angle = 0;
			//half round part
			for (int i = 0; i < roundCount + 1; i++)
			{
				// The last point takes PI_Per2Double directly instead of the summed steps.
				if (i == roundCount) angle = RenderingEngineBase.PI_Per2Double;

				px = radius - cornerRadius + (float)(Math.Cos(angle) * cornerRadius);
				py = y2 + (float)(Math.Sin(angle) * cornerRadius);

				v[pos++] = new DX.Vector3(px, py, 0);
				angle += di;
			}
			DX.Vector3 v3 = new DX.Vector3(0, bottom, 0);

			angle = startAngle;

			// v2T is the profile at startAngle. In the sector loop it always holds the trailing
			// edge of the current strip.
			mtxRot = DX.Matrix.RotationY((float)angle);

			DX.Vector3[] v1T = new DX.Vector3[v.Length];
			DX.Vector3[] v2T = new DX.Vector3[v.Length];

			DX.Vector3.TransformCoordinate(v, ref mtxRot, v2T);
			DX.Vector3[] v1v2 = new DX.Vector3[] { v1, v2 };
			DX.Vector3[] v1v2T = new DX.Vector3[v1v2.Length];
			DX.Vector3.TransformCoordinate(v1v2, ref mtxRot, v1v2T);

			// v1v2Tend holds the arc centers rotated to endAngle and anchors the end-cap fans.
			DX.Matrix mtxRot90S = DX.Matrix.RotationY((float)endAngle);
			DX.Vector3[] v1v2Tend = new DX.Vector3[v1v2.Length];
			DX.Vector3.TransformCoordinate(v1v2, ref mtxRot90S, v1v2Tend);

			// vecCenter sits radius/2 beyond center.X at mid height; rotating it by startAngle -
			// PI_Per2Double and by endAngle + PI_Per2Double gives the two direction outputs.
			DX.Matrix mtxRot90Start = DX.Matrix.RotationY((float)(startAngle - RenderingEngineBase.PI_Per2Double));
			DX.Vector3 vecCenter = new DX.Vector3(center.X + radius / 2F, (bottom + top) / 2F, 0.0f);
			DX.Vector3.TransformCoordinate(ref vecCenter, ref mtxRot90Start, out vectorDirectionStart);

			DX.Matrix mtxRot90End = DX.Matrix.RotationY((float)(endAngle + RenderingEngineBase.PI_Per2Double));
			DX.Vector3.TransformCoordinate(ref vecCenter, ref mtxRot90End, out vectorDirectionEnd);

			// vectorCenter lies (radius - cornerRadius)/2 from the axis at mid height and is
			// turned to the middle angle (startAngle + endAngle)/2.
			DX.Matrix mtx = DX.Matrix.RotationY((float)(startAngle + endAngle) / 2.0f);
			vectorCenter = new DX.Vector3(v1.X / 2F, (bottom + top) / 2F, 0.0f);
			DX.Vector3.TransformCoordinate(ref vectorCenter, ref mtx, out vectorCenter);

			const int rectCount = 2;
			const int triCount = 2;
			const int vertCount = 3;
			int cornerCount = roundCount;
			// Each cap has two corner fans of cornerCount triangles plus 4 filler triangles, that
			// is 6·cornerCount + 12 vertices; the two caps together give 12·cornerCount + 24.
			int triArrayLength =
				rectCount * (
					(cornerCount * 2 * vertCount) + //the round part
					(triCount * 2 * vertCount) //the triangles between
				);

			//sectors
			const int sectorPolyCount = 12;
			// Each sector strip has two wedge triangles at the axis, one quad on the straight wall
			// and one quad per arc segment, that is 12 + 12·cornerCount vertices. With roundCount
			// 2 and sectorCount 10: 48 cap vertices + 360 sector vertices = 408.
			int sectorArrayLength = sectorCount * (sectorPolyCount + cornerCount * 2 * 2 * vertCount);

			Vector3Normal3ColorInt[] triArray = new Vector3Normal3ColorInt[triArrayLength + sectorArrayLength];

			int triArrayPos = 0;
			int roundPosCount = 0;
			// First start-cap fan: triangles from the upper arc center v1v2T[0] to consecutive
			// points v2T[0..cornerCount]. Adding x and z moves every vertex to the center
			// position.
			for (int i = 0; i < cornerCount; i++)//first rect (outer-left)
			{
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2T[0].X + x, v1v2T[0].Y, v1v2T[0].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[roundPosCount].X + x, v2T[roundPosCount].Y, v2T[roundPosCount].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[roundPosCount + 1].X + x, v2T[roundPosCount + 1].Y, v2T[roundPosCount + 1].Z + z, ref argb);

				roundPosCount++;
			}

			// The index becomes cornerCount + 1, the first lower-arc point; the filler triangles
			// cover the straight wall between v2T[cornerCount] and v2T[cornerCount + 1].
			roundPosCount++; //skip the inner(middle) part
			for (int i = 0; i < cornerCount; i++)//second rect (outer-right)
			{
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2T[1].X + x, v1v2T[1].Y, v1v2T[1].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[roundPosCount].X + x, v2T[roundPosCount].Y, v2T[roundPosCount].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[roundPosCount + 1].X + x, v2T[roundPosCount + 1].Y, v2T[roundPosCount + 1].Z + z, ref argb);

				roundPosCount++;
			}

			//1st triangle (outer-left)
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2T[0].X + x, v1v2T[0].Y, v1v2T[0].Z + z, ref argb);
			// The first two filler triangles cover the rectangle between the arc centers and the
			// straight-wall points v2T[cornerCount] and v2T[cornerCount + 1].
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[cornerCount].X + x, v2T[cornerCount].Y, v2T[cornerCount].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2T[1].X + x, v1v2T[1].Y, v1v2T[1].Z + z, ref argb);

			//2nd triangle (inner)
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2T[1].X + x, v1v2T[1].Y, v1v2T[1].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[cornerCount].X + x, v2T[cornerCount].Y, v2T[cornerCount].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[cornerCount + 1].X + x, v2T[cornerCount + 1].Y, v2T[cornerCount + 1].Z + z, ref argb);

			//3rd triangle (outer-right)
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v3.X + x, v3.Y, v3.Z + z, ref argb);
			// The last two filler triangles cover the rectangle from the axis points v3 and v0 out
			// to the profile's first and last points, v2T[0] and v2T[pos - 1].
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v0.X + x, v0.Y, v0.Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[0].X + x, v2T[0].Y, v2T[0].Z + z, ref argb);

			//4th triangle (inner)
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v3.X + x, v3.Y, v3.Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[0].X + x, v2T[0].Y, v2T[0].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[pos - 1].X + x, v2T[pos - 1].Y, v2T[pos - 1].Z + z, ref argb);

			#region sector Creation
			// A 90° slice with sectorCount 3 steps by π/6. A sectorCount of 0 skips the loop, so
			// the end cap is built from the start-edge profile.
			double deltaAngle = (endAngle - startAngle) / sectorCount;
			int triRow;
			for (int j = 0; j < sectorCount; j++)
			{
				// For the last sector, the leading edge is computed as (endAngle - deltaAngle) +
				// deltaAngle, so it lines up with endAngle instead of the summed steps.
				if (j == sectorCount - 1)
				{
					angle = endAngle - deltaAngle;
				}

				mtxRot = DX.Matrix.RotationY((float)((angle) + deltaAngle));
				// v1T is the leading edge at angle + deltaAngle; it is joined to the trailing edge
				// v2T row by row.
				DX.Vector3.TransformCoordinate(v, ref mtxRot, v1T);

				//triangles for sector
				triRow = 0;
				// A top wedge triangle runs from the axis point v0 to row 0 of both edges. It is
				// followed by one quad per upper-arc segment, covering rows 0 to cornerCount.
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v0.X + x, v0.Y, v0.Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);

				for (int i = 0; i < cornerCount; i++)
				{
					//1st
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);
					//2nd
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow + 1].X + x, v1T[triRow + 1].Y, v1T[triRow + 1].Z + z, ref argb);

					triRow++;
				}
				//triangles for sector
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);

				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow + 1].X + x, v1T[triRow + 1].Y, v1T[triRow + 1].Z + z, ref argb);
				//###sector
				for (int i = 0; i < cornerCount; i++)
				{
					// triRow advances before each quad, so the lower arc covers rows cornerCount +
					// 1 to 2·cornerCount + 1.
					triRow++;
					//1st
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);

					//2nd
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
					triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow + 1].X + x, v1T[triRow + 1].Y, v1T[triRow + 1].Z + z, ref argb);
				}
				// triRow becomes 2·cornerCount + 1, the last profile point, for the bottom wedge
				// triangle to the axis point v3.
				triRow++; //skip the middle

				//3rd triangle
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v3.X + x, v3.Y, v3.Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1T[triRow].X + x, v1T[triRow].Y, v1T[triRow].Z + z, ref argb);
				
				// The swap makes the new leading edge the next trailing edge and lets the next
				// iteration overwrite v1T; after the loop, v2T holds the end-edge profile.
				DX.Vector3[] temp = v2T;
				v2T = v1T;
				v1T = temp;

				angle += deltaAngle;
			}
			#endregion

			// The end cap repeats the start cap using the end-edge profile in v2T and the arc
			// centers in v1v2Tend, with each triangle's vertices in the opposite order.
			triRow = 0;
			for (int i = 0; i < cornerCount; i++)
			{
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2Tend[0].X + x, v1v2Tend[0].Y, v1v2Tend[0].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);
				triRow++;
			}
			// Steps over the straight-wall segment to the first lower-arc point, as in the start
			// cap.
			triRow++;
			for (int i = 0; i < cornerCount; i++)
			{
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2Tend[1].X + x, v1v2Tend[1].Y, v1v2Tend[1].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow + 1].X + x, v2T[triRow + 1].Y, v2T[triRow + 1].Z + z, ref argb);
				triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[triRow].X + x, v2T[triRow].Y, v2T[triRow].Z + z, ref argb);
				triRow++;
			}

			// These are the filler triangles in reversed order: the arc-center rectangle first,
			// then the rectangle from the axis out to the profile.
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2Tend[0].X + x, v1v2Tend[0].Y, v1v2Tend[0].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2Tend[1].X + x, v1v2Tend[1].Y, v1v2Tend[1].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[cornerCount].X + x, v2T[cornerCount].Y, v2T[cornerCount].Z + z, ref argb);

			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v1v2Tend[1].X + x, v1v2Tend[1].Y, v1v2Tend[1].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[cornerCount + 1].X + x, v2T[cornerCount + 1].Y, v2T[cornerCount + 1].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[cornerCount].X + x, v2T[cornerCount].Y, v2T[cornerCount].Z + z, ref argb);

			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v3.X + x, v3.Y, v3.Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[0].X + x, v2T[0].Y, v2T[0].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v0.X + x, v0.Y, v0.Z + z, ref argb);

			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v3.X + x, v3.Y, v3.Z + z, ref argb); ;
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[pos - 1].X + x, v2T[pos - 1].Y, v2T[pos - 1].Z + z, ref argb);
			triArray[triArrayPos++] = new Vector3Normal3ColorInt(v2T[0].X + x, v2T[0].Y, v2T[0].Z + z, ref argb);

			// As a list topology, every three consecutive vertices form a separate triangle; the
			// array is filled to exactly triArrayLength + sectorArrayLength entries.
			DrawData11 dd11 = new DrawData11(this);
			dd11.PrimitiveTopology = PrimitiveTopology.TriangleList;
			dd11.V3NCI = triArray;
			dd11.VertexStride = 28;
			dd11.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
			dd11.VertexCount = triArray.Length;

            // Normals are computed from the finished triangles; the third argument is true because
            // the topology is a list.
            CalculateNormalsForNonIndexedTriangles(dd11.V3NCI, true, dd11.PrimitiveTopology == PrimitiveTopology.TriangleList);

			return dd11;
		}
	}
}
