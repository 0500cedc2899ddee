/*
 * Builds vertex data for lines, a single rectangle and lists of small 2D rectangles, and packs
 * each result into a DrawData11 with topology, vertex array, stride and active vector source.
 * Hairline lines are written as line-list or line-strip vertices. Other lines are rebuilt as one
 * cylinder per segment; each cylinder is rotated and translated into place, and the pieces are
 * merged with CombineDrawData. The private overload reuses the colour-based line builder to carry
 * per-vertex scalars: it stores each vertex index in the colour slot, then replaces each colour
 * with the value it indexes. The rectangle builder either refills an existing DrawData11 or
 * creates one that holds a texture reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SharpDX;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.Mathematics;
using ElvaRo.RenderingEngine;
using DebugProcs;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine.Events;
using LCMath = System.Math;
using Buffer = SharpDX.Direct3D11.Buffer;


namespace ElvaRo.RenderingEngine11
{
	internal partial class RenderingEngine11 : RenderingEngineBase, IDebugRE
	{
		/// <summary>
		/// Produces line geometry whose vertices carry a scalar from aValues instead of a colour.
		/// aValues needs at least as many entries as aCoordsW, because the builder pairs colour i
		/// with coordinate i.
		/// </summary>
		private DrawData MakeLineDrawData3D(Vector3[] aCoordsW, bool separateLines, float lineWidth, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias normal, float[] aValues)
		{
			ColorRD[] aColors = new ColorRD[aValues.Length];
			// Each colour is just the index ip packed as an ARGB int. The vertex Color field is
			// read back below as an index into aValues, so this relies on ToArgb returning the int
			// that FromArgb received.
			for (int ip = 0; ip < aColors.Length; ip++) aColors[ip] = ColorRD.FromArgb(ip);
			DrawData11 dd = (DrawData11)MakeLineDrawData3D(aCoordsW, separateLines, lineWidth, lineOptimization, linePattern, patternScale, normal, aColors, LineJointMitering.Mitered);

			// Hairline output carries position and colour only. Its values go into V3V, the
			// 16-byte position-and-value layout the wireframe builders use for hairlines.
			if (dd.V3NCI == null && dd.V3CI != null)
			{
				dd.V3V = new Vector3Value[dd.V3CI.Length];
				for (int i = 0; i < dd.V3CI.Length; i++)
				{
					dd.V3V[i].Position = dd.V3CI[i].Position;
					// A vertex whose colour came from index 3 gets Value = aValues[3].
					dd.V3V[i].Value = aValues[dd.V3CI[i].Color];
				}
				// Clearing V3CI and switching CurrentVectorSource makes V3V the only vertex array
				// left; MarkVertexDataDirty flags the data as changed.
				dd.V3CI = null;
				dd.VertexStride = 16;
				dd.CurrentVectorSource = DrawData11.VectorSource.V3V;
				dd.MarkVertexDataDirty();
				return dd;
			}

			// Otherwise the vertices also carry normals, so the values go into V3NV next to
			// position and normal; the stride of 28 is 12 bytes of position, 12 of normal and 4 of
			// value.
			dd.V3NV = new Vector3Normal3Value[dd.V3NCI.Length];
			for (int i = 0; i < dd.V3NCI.Length; i++)
			{
				dd.V3NV[i].Position = dd.V3NCI[i].Position;
				dd.V3NV[i].Normal = dd.V3NCI[i].Normal;
				dd.V3NV[i].Value = aValues[dd.V3NCI[i].Color];
			}

			dd.V3NCI = null;
			dd.VertexStride = 28;
			dd.MarkVertexDataDirty();
			return dd;
		}


		public override DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering)
		{
			// Null or empty input returns null, not an empty DrawData.
			if (coordsW == null || coordsW.Length < 1) return null;

			DrawDataType3D type = DrawDataType3D.LineStripPrimitives;

			// Hairline selects GPU line primitives, and any other optimisation builds cylinder
			// meshes; separateLines chooses independent point pairs over one connected strip.
			if (separateLines)
			{
				if (lineOptimization == LineOptimization.Hairline)
				{
					type = DrawDataType3D.LineListPrimitives;
				}
				else
				{
					type = DrawDataType3D.LinesDxLine;
				}
			}
			else
			{
				if (lineOptimization == LineOptimization.Hairline)
				{
					type = DrawDataType3D.LineStripPrimitives;
				}
				else
				{
					type = DrawDataType3D.LineStripDxLine;
				}
			}

			DrawData11 dd = new DrawData11(this);
			int cCount = coordsW.Length;
			if (type == DrawDataType3D.LineListPrimitives || type == DrawDataType3D.LineStripPrimitives)
			{
				#region prepare without Line3D (fast)
				// Solid hairlines copy coordinates directly into vertices, so aColors must have at
				// least coordsW.Length entries. Each parallel iteration writes only slot i.
				if (linePattern == LinePattern.Solid)
				{
					dd.PrimitiveTopology = separateLines ? SharpDX.Direct3D.PrimitiveTopology.LineList : SharpDX.Direct3D.PrimitiveTopology.LineStrip;
					Vector3ColorInt[] aPrimitiveVertices = new Vector3ColorInt[cCount];
					Parallel.For(0, cCount, SM.DefaultParallelOptions, i => {
						aPrimitiveVertices[i].Position = coordsW[i];
						aPrimitiveVertices[i].Color = aColors[i].ToArgb();
					});

					dd.V3CI = aPrimitiveVertices;
					dd.VertexCount = cCount;
					dd.VertexStride = 16;
					dd.CurrentVectorSource = DrawData11.VectorSource.V3CI;
				}
				else
				{                    
					// Patterned hairlines always use LineList, even when separateLines is false.
					// cCount is taken from aColors here, and MakePatternedHairLine3D receives dd
					// and coordsW by ref.
					dd.PrimitiveTopology = SharpDX.Direct3D.PrimitiveTopology.LineList;
					cCount = aColors.Length;
					int[] icolors = new int[cCount];
					for (int i = 0; i < cCount; i++)
						icolors[i] = aColors[i].ToArgb();
					MakePatternedHairLine3D(ref dd, ref coordsW, icolors, linePattern, patternScale, separateLines);
				}
				#endregion
			}
			else if (type == DrawDataType3D.LineStripDxLine)
			{
				dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
				List<DrawData> lDrawDatas = new List<DrawData>(cCount);
				// The slice count grows with width: width 0.5 gives 10 slices, while width 0.1
				// gives 2, which is raised to the minimum of 3.
				int iSlices = (int)(20f * width);

				if (iSlices < 3) iSlices = 3;

				if (linePattern == LinePattern.Solid)
				{
					// One cylinder per consecutive pair of points, so n points give n-1 segments,
					// each shaded from its start colour to its end colour.
					DrawData[] aDD = new DrawData[cCount - 1];
					for (int i = 0; i < cCount - 1; i++)
					{
						Vector3 pos = coordsW[i];
						Vector3 scale = coordsW[i + 1] - coordsW[i];
						int c1, c2;
						c1 = aColors[i].ToArgb();
						c2 = aColors[i + 1].ToArgb();
						// Both radii are width and the height is the segment length; the cylinder
						// is built on its own axis, then rotated and moved to the segment
						// midpoint.
						DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, scale.Length(), iSlices, 1, c1, c2);
						Matrix mTranslate = Matrix.Translation(pos + scale / 2.0f);
						Vector3 vDir = new Vector3(scale.X, scale.Y, scale.Z);
						vDir.Normalize();
						// theta is the yaw from atan2(x, z): direction (1,0,0) gives atan2(1,0) =
						// π/2. phi is the direction's angle from +Y, offset by PI_Per2Double.
						float theta = (float)LCMath.Atan2(vDir.X, vDir.Z);
						float phi = (float)(LCMath.Acos(vDir.Y) + PI_Per2Double); //from Y
						Matrix mRotate = Matrix.RotationYawPitchRoll(theta, phi, 0.0f);
						Matrix mTransform = mRotate * mTranslate;
						// ApplyTransform receives the rotation and the translation as separate
						// matrices.
						ApplyTransform(ref dd2, ref mRotate, ref mTranslate);
						aDD[i] = dd2;
					}

					// The placeholder dd is disposed and replaced by the merged mesh of all
					// segment cylinders.
					DrawData.Dispose(dd);
					dd = (DrawData11)CombineDrawData(new List<DrawData>(aDD), false, true);
				}
				else
				{
					cCount = aColors.Length;
					int[] icolors = new int[cCount];
					for (int i = 0; i < cCount; i++)
						icolors[i] = aColors[i].ToArgb();
					// The patterned points are read in pairs (2i, 2i+1), with one cylinder per
					// pair.
					Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, icolors);
					cCount = aCoords.Length;
					// With fewer than two points no cylinder is built, and dd stays the
					// placeholder with only TriangleList set.
					if (1 < cCount)
					{
					DrawData[] aDD = new DrawData[cCount - 1];
					// Each iteration writes only its own aDD slot, so parallel iterations never
					// write the same slot.
					Parallel.For(0, cCount / 2, SM.DefaultParallelOptions, i => {
						Vector3 pos = aCoords[i * 2].Position;
						Vector3 scale = aCoords[i * 2 + 1].Position - aCoords[i * 2].Position;
						int c1 = aCoords[i * 2].Color;
						int c2 = aCoords[i * 2 + 1].Color;
						DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, scale.Length(), iSlices, 1, c1, c2);
						Matrix mTranslate = Matrix.Translation(pos + scale / 2.0f);
						Vector3 vDir = new Vector3(scale.X, scale.Y, scale.Z);
						vDir.Normalize();
						float theta = (float)LCMath.Atan2(vDir.X, vDir.Z);
						float phi = (float)(LCMath.Acos(vDir.Y) + PI_Per2Double); //from Y
						Matrix mRotate = Matrix.RotationYawPitchRoll(theta, phi, 0.0f);
						Matrix mTransform = mRotate * mTranslate;
						ApplyTransform(ref dd2, ref mRotate, ref mTranslate);
						aDD[i] = dd2;
					});
					DrawData.Dispose(dd);
					dd = (DrawData11)CombineDrawData(new List<DrawData>(aDD), false, true);
					}
				}
			}
			else if (type == DrawDataType3D.LinesDxLine)
			{
				dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
				int iSlices = (int)(20f * width);
				if (iSlices < 3) iSlices = 3;
				List<DrawData> lDrawDatas = new List<DrawData>(cCount);

				if (linePattern == LinePattern.Solid)
				{
					// Stepping by 2 treats coordsW as independent pairs; with an odd count the
					// last point is ignored, so 5 points give segments 0-1 and 2-3.
					for (int i = 0; i < cCount - 1; i += 2)
					{
						Vector3 pos = coordsW[i];
						Vector3 scale = coordsW[i + 1] - coordsW[i];
						DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, scale.Length(), iSlices, 1, aColors[i].ToArgb(), aColors[i + 1].ToArgb());
						Matrix mTranslate = Matrix.Translation(pos + scale / 2.0f);
						pos = pos + scale;
						Vector3 vDir = scale;
						vDir.Normalize();
						float theta = (float)LCMath.Atan2(vDir.X, vDir.Z);
						float phi = (float)(LCMath.Acos(vDir.Y) + PI_Per2Double); //from Y
						Matrix mRotate = Matrix.RotationYawPitchRoll(theta, phi, 0.0f);
						ApplyTransform(ref dd2, ref mRotate, ref mTranslate);
						lDrawDatas.Add(dd2);
					}
				}
				else
				{
					cCount = aColors.Length;
					int[] icolors = new int[cCount];
					for (int i = 0; i < cCount; i++)
						icolors[i] = aColors[i].ToArgb();
					Vector3ColorInt[] aCoords = CreatePatterned3DHairLine(coordsW, null, separateLines, linePattern, patternScale, icolors);
					// Same pairing as the solid case, applied to the pattern output points with
					// their own colours.
					for (int i = 0; i < aCoords.Length - 1; i += 2)
					{
						Vector3 pos = aCoords[i].Position;
						Vector3 scale = aCoords[i + 1].Position - aCoords[i].Position;
						DrawData11 dd2 = (DrawData11)CreateCylinder(width, width, scale.Length(), iSlices, 1, aCoords[i].Color, aCoords[i + 1].Color);
						Matrix mTranslate = Matrix.Translation(pos + scale / 2.0f);
						pos = pos + scale;
						Vector3 vDir = scale;
						vDir.Normalize();
						float theta = (float)LCMath.Atan2(vDir.X, vDir.Z);
						float phi = (float)(LCMath.Acos(vDir.Y) + PI_Per2Double); //from Y
						Matrix mRotate = Matrix.RotationYawPitchRoll(theta, phi, 0.0f);
						ApplyTransform(ref dd2, ref mRotate, ref mTranslate);
						lDrawDatas.Add(dd2);
					}
				}
				// The placeholder is disposed and the list of cylinders merged into the returned
				// mesh.
				DrawData.Dispose(dd);
				dd = (DrawData11)CombineDrawData(lDrawDatas, false, true);
			}


			return dd;
		}

		public override void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, int tileCountWidth, int tileCountHeight, Material material, Vector3 cameraLocation, ref int textureID, ref DrawData dd)
		{
			DrawData11 dd2 = null;
			// An existing DrawData11 is refilled in place and keeps its TextureID; textureID and
			// image are not used on this path.
			if (dd is DrawData11)
			{
				dd2 = dd as DrawData11;
				dd2.MarkVertexDataDirty();
			}
			else
			{
				// A negative textureID means no texture exists yet. The new ID is written back
				// through ref so later calls reuse it, and the new DrawData11 takes a reference on
				// it in m_TextureUVContainer before being returned through dd.
				if (textureID < 0)
				{
					textureID = CreateTexture(image, imageAlpha);
				}
				dd2 = new DrawData11(this);
				dd2.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
				dd2.TextureID = textureID;
				if (dd2.TextureID >= 0)
					m_TextureUVContainer.AddRef(dd2.TextureID, 1);
				dd = dd2;
			}

			// The rectangle is centred on the origin in the XZ plane at y = 0, with width along X
			// and height along Z: width 4 and height 2 give x in ±2 and z in ±1.
			float halfHeight = (float)(height / 2.0);
			float halfWidth = (float)(width / 2.0);

			float left = -halfWidth;
			float top = halfHeight;
			float right = halfWidth;
			float bottom = -halfHeight;

			// The order (left,bottom), (left,top), (right,bottom), (right,top) makes two triangles
			// as a TriangleStrip.
			Vector3[] vertices = new Vector3[]
            {
                new Vector3(left, 0, bottom),
                new Vector3(left, 0, top),
                new Vector3(right, 0, bottom),
                new Vector3(right, 0, top)
            };

			int color = material.m_diffuseColor.ToArgb();

			if (useImage)
			{
				// Non-tiled layouts map the texture once over 0..1; Tile uses the tile counts as
				// UV extents, so tileCountWidth 3 gives U from 0 to 3.
				float tileCountW = 1.0f;
				float tileCountH = 1.0f;

				if (fillLayout == BitmapFillLayout.Tile)
				{
					tileCountW = tileCountWidth;
					tileCountH = tileCountHeight;
				}


				PointFloat[] textCoords = new PointFloat[]
				{
					// Using BottomLeft UV origin
					// V is normalized 0 - 1
					new PointFloat(0f, tileCountH),     // 0, 1
					new PointFloat(0f, 0f),  // 0, 0
					new PointFloat(tileCountW, tileCountH), //1, 1
					new PointFloat(tileCountW, 0f), // 1, 0
				};

				// Using texture coordinated

				dd2.TV3 = new TextureVector3[4];
				// Each UV pairs with the vertex at the same index, so the bottom edge gets V =
				// tileCountH and the top edge V = 0.
				for (int i = 0; i < 4; i++)
				{
					dd2.TV3[i].Position.X = vertices[i].X;
					dd2.TV3[i].Position.Y = vertices[i].Y;
					dd2.TV3[i].Position.Z = vertices[i].Z;

					dd2.TV3[i].Tuv.X = textCoords[i].X;
					dd2.TV3[i].Tuv.Y = textCoords[i].Y;
					dd2.TV3[i].Color = color;
				}

				dd2.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
				CalculateNormalsPositionNormalTextured(dd2.TV3, true, false);
				Vector3 vPos = new Vector3(dd2.TV3[0].Position.X, dd2.TV3[0].Position.Y, dd2.TV3[0].Position.Z);
				// vPos - cameraLocation points from the camera to the quad, so the normal's
				// direction is fixed by cameraLocation when the data is built.
				if (CalcAngleBetweenVectors(dd2.TV3[0].Normal, vPos - cameraLocation) < PI_Per2Double) //if normal is turned away from camera position...
				{
					FlipNormals(ref dd2.TV3);
				}
				dd2.VertexCount = dd2.TV3.Length;
				dd2.VertexStride = 36; //Vector3NormalColorTexture.SizeOf                    
				dd2.CurrentVectorSource = DrawData11.VectorSource.TV3;

			}
			else
			{
				dd2.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
				dd2.V3NCI = new Vector3Normal3ColorInt[4];
				for (int i = 0; i < 4; i++)
				{
					dd2.V3NCI[i].Position.X = vertices[i].X;
					dd2.V3NCI[i].Position.Y = vertices[i].Y;
					dd2.V3NCI[i].Position.Z = vertices[i].Z;

					dd2.V3NCI[i].Color = color;
				}

				// The last argument evaluates to false here because the topology was just set to
				// TriangleStrip.
				CalculateNormalsForNonIndexedTriangles<Vector3Normal3ColorInt>(dd2.V3NCI, true, dd2.PrimitiveTopology == PrimitiveTopology.TriangleList);
				Vector3 vPos = new Vector3(dd2.V3NCI[0].Position.X, dd2.V3NCI[0].Position.Y, dd2.V3NCI[0].Position.Z);
				if (CalcAngleBetweenVectors(dd2.V3NCI[0].Normal, vPos - cameraLocation) < PI_Per2Double) //if normal is turned away from camera position...
				{
					FlipNormals(ref dd2.V3NCI);
				}
				dd2.VertexCount = dd2.V3NCI.Length;
				dd2.VertexStride = 28; //Vector3NormalColor.SizeOf
				dd2.CurrentVectorSource = DrawData11.VectorSource.V3NCI;
				// Only the untextured path uploads its vertex buffer here.
				UpdateVertexBuffer(ref dd2, false);

			}
		}

		/// <summary>
		/// Builds one TriangleList of 2D rectangles, one per centre point, all with the same size
		/// and rotation. primaryColors[i] is each rectangle's main colour, so it needs at least
		/// centerPoints.Length entries.
		/// </summary>
		public override DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD colorBorder, int[] primaryColors)
		{
			int iPts = centerPoints.Length;
			int iVertices;

			iVertices = 4; // Rectangle

			Vector2[] aModel = new Vector2[iVertices];
			Vector2ColorInt[] aAllPoints;

			Vector2 vScale = new Vector2(1.0f, -1.0f);
			// The unit-square corners (±1, ±1) are scaled to half width and half height, then
			// rotated by -angle converted to radians, so angle 90 rotates by -π/2.
			Matrix mScale2 = Matrix.Scaling(width / 2.0f, height / 2.0f, 0.0f);
			Matrix mRotateZ2 = Matrix.RotationZ(-angle * (float)Math.PI / 180.0f);

			// Rectangle
			aModel[0].X = 1.0f;
			aModel[0].Y = -1.0f;
			aModel[1].X = 1.0f;
			aModel[1].Y = 1.0f;
			aModel[2].X = -1.0f;
			aModel[2].Y = 1.0f;
			aModel[3].X = -1.0f;
			aModel[3].Y = -1.0f;

			for (int i = 0; i < iVertices; i++)
			{
				aModel[i] = Vector2.TransformCoordinate(aModel[i], mScale2 * mRotateZ2);
			}

			// Solid fills, linear fills and equal colours use two corner-coloured triangles per
			// rectangle; the remaining case uses a radial fan.
			if (gradientFill == GradientFillPoint.Solid || gradientFill == GradientFillPoint.Linear || color1 == color2)
			{
				// iQuadSides - one quad made of 2 triangles
				int iQuadSides = 2; // Rectangle specific
				aAllPoints = new Vector2ColorInt[centerPoints.Length * iQuadSides * 3]; // 12
				int idx = 0;

				// Rectangle
				float aLeftTop1X = aModel[3].X;
				float aLeftTop2X = aModel[0].X;
				float aLeftTop3X = aModel[2].X;
				float aLeftTop1Y = aModel[3].Y;
				float aLeftTop2Y = aModel[0].Y;
				float aLeftTop3Y = aModel[2].Y;

				float aRightBottom1X = aModel[0].X;
				float aRightBottom2X = aModel[1].X;
				float aRightBottom3X = aModel[2].X;
				float aRightBottom1Y = aModel[0].Y;
				float aRightBottom2Y = aModel[1].Y;
				float aRightBottom3Y = aModel[2].Y;

				int idxPrim;

				// The condition below does not depend on i, so either every rectangle blends
				// toward color2 or every rectangle is single-coloured.
				int colorSecondary = color2.ToArgb();

				for (int i = 0; i < iPts; i++)
				{

					idxPrim = primaryColors[i];


					//***If gradientFill is linear and gradient direction is from Left to Right or gradientFill is solid make second color equal first so primary and secondary vertices are the same
					if ((gradientFill == GradientFillPoint.Linear &&
					   linearGradientDirection == Direction.Right) || gradientFill == GradientFillPoint.Solid)
					{
						colorSecondary = idxPrim;
					}

					int colorCorner3 = idxPrim;
					int colorCorner2 = colorSecondary;
					int colorCorner0 = idxPrim;
					int colorCorner1 = colorSecondary;

					// In model space corners 0 and 3 lie on y = -1 and corners 1 and 2 on y = +1.
					// Down and Vertical put the primary colour on the y = -1 edge, and Up reverses
					// this. Right and Horizontal put it on the x = -1 edge (corners 2, 3), and
					// Left reverses this. Horizontal with red primary and blue color2 runs from
					// red at x = -1 to blue at x = +1 before rotation.
					if (linearGradientDirection == Direction.Down ||
						linearGradientDirection == Direction.Vertical)
					{
						colorCorner3 = idxPrim;
						colorCorner2 = colorSecondary;
						colorCorner0 = idxPrim;
						colorCorner1 = colorSecondary;
					}

					else if (linearGradientDirection == Direction.Up)
					{
						colorCorner3 = colorSecondary;
						colorCorner2 = idxPrim;
						colorCorner0 = colorSecondary;
						colorCorner1 = idxPrim;
					}

					else if (linearGradientDirection == Direction.Right ||
							linearGradientDirection == Direction.Horizontal)
					{
						colorCorner3 = idxPrim;
						colorCorner2 = idxPrim;
						colorCorner0 = colorSecondary;
						colorCorner1 = colorSecondary;
					}

					else if (linearGradientDirection == Direction.Left)
					{
						colorCorner3 = colorSecondary;
						colorCorner2 = colorSecondary;
						colorCorner0 = idxPrim;
						colorCorner1 = idxPrim;
					}

					aAllPoints[idx].X = centerPoints[i].X + aLeftTop1X;
					aAllPoints[idx].Y = centerPoints[i].Y + aLeftTop1Y;
					aAllPoints[idx].Color = colorCorner3;
					idx++;
					aAllPoints[idx].X = centerPoints[i].X + aLeftTop2X;
					aAllPoints[idx].Y = centerPoints[i].Y + aLeftTop2Y;
					aAllPoints[idx].Color = colorCorner0;
					idx++;
					aAllPoints[idx].X = centerPoints[i].X + aLeftTop3X;
					aAllPoints[idx].Y = centerPoints[i].Y + aLeftTop3Y;
					aAllPoints[idx].Color = colorCorner2;
					idx++;
					aAllPoints[idx].X = centerPoints[i].X + aRightBottom1X;
					aAllPoints[idx].Y = centerPoints[i].Y + aRightBottom1Y;
					aAllPoints[idx].Color = colorCorner0;
					idx++;
					aAllPoints[idx].X = centerPoints[i].X + aRightBottom2X;
					aAllPoints[idx].Y = centerPoints[i].Y + aRightBottom2Y;
					aAllPoints[idx].Color = colorCorner1;
					idx++;
					aAllPoints[idx].X = centerPoints[i].X + aRightBottom3X;
					aAllPoints[idx].Y = centerPoints[i].Y + aRightBottom3Y;
					aAllPoints[idx].Color = colorCorner2;
					idx++;
				}

			}
			else              // gradientFill radial
			{

				// Radial fill fans four triangles from the centre, in the primary colour, to each
				// pair of adjacent corners in color2, which gives 12 vertices per rectangle.
				int colorOuter = color2.ToArgb();
				aAllPoints = new Vector2ColorInt[iPts * iVertices * 3];
				int idx = 0;

				for (int i = 0; i < iPts; i++)
				{
					int colorCenter = primaryColors[i];

					float xx = centerPoints[i].X;
					float yy = centerPoints[i].Y;
					for (int j = 0; j < iVertices; j++)
					{
						aAllPoints[idx].X = xx;
						aAllPoints[idx].Y = yy;
						aAllPoints[idx].Color = colorCenter;
						idx++;

						aAllPoints[idx].X = xx + aModel[j].X;
						aAllPoints[idx].Y = yy + aModel[j].Y;
						aAllPoints[idx].Color = colorOuter;
						idx++;

						int jAdd = j + 1;
						// The last side wraps around: j = 3 joins corner 3 to corner 0.
						if (j == iVertices - 1)
							jAdd = 0;
						aAllPoints[idx].X = xx + aModel[jAdd].X;
						aAllPoints[idx].Y = yy + aModel[jAdd].Y;
						aAllPoints[idx].Color = colorOuter;
						idx++;
					}
				}
			}

			// An empty centerPoints array yields an empty vertex array and a VertexCount of 0.
			DrawData11 dd = new DrawData11(this);

			dd.PrimitiveTopology = PrimitiveTopology.TriangleList;
			dd.V2CI = aAllPoints;
			dd.VertexCount = aAllPoints.Length;
			dd.VertexStride = 12; //Vector2ColorInt.SizeOf
			dd.CurrentVectorSource = DrawData11.VectorSource.V2CI;

			return dd;
		}
	}
}
