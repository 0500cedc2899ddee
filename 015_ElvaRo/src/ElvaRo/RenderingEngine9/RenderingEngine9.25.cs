/*
 * Turns chart point markers and polylines into Direct3D 9 vertex arrays, loads effects from
 * embedded resources, and lays out shader constant registers through macros. MakeShapeListDrawData
 * picks which of four colour slots takes a per-point colour array, reuses or creates a
 * DrawDataDirectX, and hands the points to a shape-specific builder. Bordered shapes and hexagons
 * are built once as a template whose vertex colours hold the slot codes 0, 1 or 2.
 * CombineShapeVerticesWithOffsetAndColors then copies that template to every centre point and
 * swaps each code for that point's real colour. Results are stored as fast vertices or converted
 * ones, depending on m_bFastVerticesSupported.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using lcLib = ElvaRo.WPF.Charting;

/// Dx9

namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngineBase
	{
		/// <summary>
		/// Fills ref_dd with vertex data for one marker per centre point. A bitmap shape gives
		/// textured rectangles, tiny unbordered shapes (or forced ones) give one dot vertex per
		/// point, and every other shape gives triangle or line lists. An existing DrawDataDirectX
		/// in ref_dd is reused and a new one is created otherwise. On empty input the existing data
		/// is released and ref_dd is set to null.
		/// </summary>
		public override void MakeShapeListDrawData(ref RenderingEngine.DrawData ref_dd,
			PointFloat[] centerPoints, PointShapeData psd, bool allowDotData, bool forceDotData,
			int[] colorInts = null, lcLib.PointColoringTarget colorsSelector = lcLib.PointColoringTarget.Off)
		{
			#region check for nulls and empties
			// With no points there is nothing to draw, so any earlier draw data is disposed rather
			// than left holding an old shape.
			if (centerPoints == null || centerPoints.Length < 1)
			{
				RenderingEngine.DrawData.DisposeAndNull(ref ref_dd);
				return;
			}
			#endregion

			var shape = psd.shape;
			var textureID = psd.textureID;
			var antialiasing = psd.antialiasing;
			var width = psd.width;
			var height = psd.height;
			var angle = psd.angle;
			var borderWidth = psd.borderWidth;
			var color1 = psd.color1;
			var color2 = psd.color2;
			var color3 = psd.color3;
			var colorBitmapTint = psd.colorBitmapTint;
			var colorBorder = psd.colorBorder;
			var gradientFillPoint = psd.gradientFillPoint;
			var gradientDirection = psd.gradientDirection;
			var bodyThickness = psd.bodyThickness;

			bool useArrayForColors = false;


			/// prepare color ArgbColorArray depending on colorsSelector
			ArgbColorArray act1 = color1;
			ArgbColorArray act2 = color2;
			ArgbColorArray act3 = color3;
			ArgbColorArray actb = colorBorder;
			// A per-point array replaces just the one slot named by colorsSelector; the other
			// slots keep the single colours from psd. An Off selector, or a null or empty
			// colorInts, leaves all four slots unchanged.
			bool colorArr = colorsSelector != lcLib.PointColoringTarget.Off && colorInts != null && colorInts.Length > 0;
			if (colorArr)
			{
				switch (colorsSelector)
				{
					case lcLib.PointColoringTarget.Color1:
						act1 = colorInts;
						break;
					case lcLib.PointColoringTarget.Color2:
						act2 = colorInts;
						break;
					case lcLib.PointColoringTarget.Color3:
						act3 = colorInts;
						break;
					case lcLib.PointColoringTarget.BorderColor:
						actb = colorInts;
						break;
				}
			}

			DrawDataDirectX dd = null;
			// The existing object is reused so its TextureID survives between calls, which the
			// texture reference counting below relies on. A new object is written back to ref_dd
			// at once.
			if (ref_dd is DrawDataDirectX)
				dd = ref_dd as DrawDataDirectX;
			else
			{
				dd = new DrawDataDirectX(this);
				ref_dd = dd;
			}


			// The lookup happens before the branch because the non-bitmap builders also take tuv.
			TextureUV tuv = m_TextureUVContainer.GetItem(textureID) as TextureUV;
			if (shape == Shape.Bitmap)
			{
				dd.Type = DrawDataType.TexturedTriangleListPrimitives;
				dd.TextureVertices = TriangulateTexturedRectList(centerPoints, width, height,
					borderWidth, angle, colorBitmapTint);
				if (tuv != null && tuv.m_texture != null)
				{
					// On a texture change, the reference on the old ID is released before the new
					// ID is adopted and referenced. An unchanged ID adds no reference, so calling
					// this repeatedly keeps the container counts level. Without a loaded texture,
					// dd keeps the Texture and TextureID it already had.
					if (dd.TextureID != textureID)
					{
						m_TextureUVContainer.DisposeItem(dd.TextureID);
						dd.TextureID = textureID;
						tuv.ID = textureID;
						m_TextureUVContainer.AddRef(textureID);
					}
					dd.Texture = tuv;
				}
			}
			else
			{
				#region shape data handling
				int centerPointsCount = centerPoints.Length;

				// Example: width 1, height 1, borderWidth 0 and allowDotData true give Dots, while
				// width 2 gives triangles. forceDotData gives dots whatever the size. Each dot
				// vertex takes its colour from act1 at the point's index.
				if (((borderWidth <= 0 && width <= 1 && height <= 1) && allowDotData) || forceDotData)
				{
					dd.Type = DrawDataType.Dots;
					FastColored2DVertexDirectX[] verts = new FastColored2DVertexDirectX[centerPointsCount];
					for (int cvIx = 0; cvIx < centerPointsCount; cvIx++)
					{
						verts[cvIx].Color = act1[cvIx];
						verts[cvIx].X = centerPoints[cvIx].X;
						verts[cvIx].Y = centerPoints[cvIx].Y;
					}
					// Devices that support the fast vertex format take the array as it is; other
					// devices get it converted.
					if (m_bFastVerticesSupported)
						dd.FastPrimitiveVertices = verts;
					else
						dd.PrimitiveVertices = ConvertFastVerticesToVertices(verts);

				}
				else
				{
					DrawDataType dtype = DrawDataType.TriangleListPrimitives;
					FastColored2DVertexDirectX[] vShape = null;

					// This is the outer size, with the border on both sides. Example: width 10 and
					// borderWidth 2 give 14.
					float defHeight = height + 2 * borderWidth;
					float defWidth = width + 2 * borderWidth;
					float defAngle = angle;

					// This value is provisional; the switch after the shape builders sets the
					// final type from the shape.
					dd.Type = dtype;

					switch (shape)
					{
						case Shape.Rectangle:
							{
								// For a bordered rectangle, the wall is built once around a single
								// default centre at the outer size. The wall builder also outputs
								// shapeAngles, which the inner fill needs for its gradient. The
								// inner fill uses colour codes 1 and 2, and the combine step
								// replicates both parts per point and resolves the codes.
								if (borderWidth > 0)
								{
									/// Brush wall
									PointFloat[] center = new PointFloat[1];
									Vector2[] shapeAngles;
									FastColored2DVertexDirectX[] vWall = TriangulateRectBorderList(center, shape,
										tuv, antialiasing, defWidth, defHeight,
										borderWidth, defAngle, out shapeAngles, 0);

									/// Brush Inner
									/// Requires prepared wall to create double-sided gradient fill
									FastColored2DVertexDirectX[] vInner = TriangulateRectListInner(center, 1, 2,
										gradientFillPoint, gradientDirection, shapeAngles);

									/// Combine verices to final version and return
									vShape = CombineShapeVerticesWithOffsetAndColors(centerPoints, act1, act2, actb, vWall, vInner);
								}
								else
									vShape = TriangulateRectList(centerPoints, shape,
										tuv, antialiasing, width, height,
										borderWidth, angle, act1, act2, gradientFillPoint, gradientDirection);
							}
							break;

						// The circle's wall builder gets both the inner and the outer size. The
						// inner circle is built with colour codes 1 and 2 so that the combine step
						// can colour it per point.
						case Shape.Circle:
							{
								if (borderWidth > 0)
								{
									/// Brush wall
									PointFloat[] center = new PointFloat[1];
									Vector2[] shapeAngles;
									FastColored2DVertexDirectX[] vWall = TriangulateSector(center,
										width, height, defWidth, defHeight, angle, 0, out shapeAngles);

									/// Brush Inner
									/// Requires prepared wall to create double-sided gradient fill
									FastColored2DVertexDirectX[] vInner = TriangulateCircleList(center, shape,
										tuv, antialiasing, width, height,
										borderWidth, angle, 1, 2, gradientFillPoint);

									/// Combine verices to final version and return
									vShape = CombineShapeVerticesWithOffsetAndColors(centerPoints, act1, act2, actb, vWall, vInner);
								}
								else
									vShape = TriangulateCircleList(centerPoints, shape,
										tuv, antialiasing, width, height, borderWidth, angle, act1, act2, gradientFillPoint);
							}
							break;

						// Cross and CrossAim take the colour arrays directly and build vertices
						// for every centre point in one call, with no template step.
						case Shape.Cross:
							vShape = TriangulateCrossList(centerPoints, width, height, borderWidth, angle, act1, act2, actb, gradientFillPoint);
							break;
						case Shape.CrossAim:
							vShape = TriangulateCrossAimList(centerPoints, shape,
								tuv, antialiasing, width, height,
								borderWidth, actb, angle, act1, act2, gradientFillPoint);
							break;
						case Shape.Triangle:
							{
								if (borderWidth > 0)
								{
									/// Brush wall
									PointFloat[] center = new PointFloat[1];
									Vector2[] shapeAngles;
									FastColored2DVertexDirectX[] vWall = TriangulateTriangleList(center, shape,
										tuv, antialiasing, defWidth, defHeight,
										borderWidth, defAngle, out shapeAngles, 0);

									/// Brush Inner
									/// Requires prepared wall to create double-sided gradient fill
									FastColored2DVertexDirectX[] vInner = TriangulateTriangleListInner(center, shape,
										tuv, antialiasing, width, height,
										borderWidth, defAngle, shapeAngles, 1, 2, gradientFillPoint, gradientDirection);

									/// Combine verices to final version and return
									vShape = CombineShapeVerticesWithOffsetAndColors(centerPoints, act1, act2, actb, vWall, vInner);
								}
								else
									vShape = TriangulateTriangleList(centerPoints, shape,
										tuv, antialiasing, width, height, borderWidth,
										angle, act1, act2, gradientFillPoint, gradientDirection);
							}
							break;

						// The flag builder works on one point at a time. Its coloured points are
						// collected, then copied field by field into the vertex struct used by the
						// draw data.
						case Shape.Flag:
							{
								List<PointFloatColored> vl = new List<PointFloatColored>();
								for (int cpIx = 0; cpIx < centerPoints.Length; cpIx++)
								{
									PointFloatColored[] vthis = RenderingEngineBase.TriangulateFlagList(centerPoints[cpIx], shape,
										width, height, borderWidth, angle, act1, act2, act3, actb, bodyThickness);
									vl.AddRange(vthis);
								}
								PointFloatColored[] va = vl.ToArray();
								int vl_count = va.Length;
								vShape = new FastColored2DVertexDirectX[vl_count];
								for (int vIx = 0; vIx < vl_count; vIx++)
								{
									vShape[vIx].X = va[vIx].X;
									vShape[vIx].Y = va[vIx].Y;
									vShape[vIx].Color = va[vIx].Color;
								}
							}
							break;

						// Uses the same builder and copying as Flag; only the shape value passed
						// in differs.
						case Shape.FlagLightning:
							{
								List<PointFloatColored> vl = new List<PointFloatColored>();
								for (int cpIx = 0; cpIx < centerPoints.Length; cpIx++)
								{
									PointFloatColored[] vthis = RenderingEngineBase.TriangulateFlagList(centerPoints[cpIx], shape,
										width, height, borderWidth, angle, act1, act2, act3, actb, bodyThickness);
									vl.AddRange(vthis);
								}
								PointFloatColored[] va = vl.ToArray();
								int vl_count = va.Length;
								vShape = new FastColored2DVertexDirectX[vl_count];
								for (int vIx = 0; vIx < vl_count; vIx++)
								{
									vShape[vIx].X = va[vIx].X;
									vShape[vIx].Y = va[vIx].Y;
									vShape[vIx].Color = va[vIx].Color;
								}
							}
							break;

						// Each cursor builder gets the single colour1 from psd, not act1.
						// useArrayForColors marks the result for the stride recolouring that
						// follows the switch.
						case Shape.HollowBasicActive:
							vShape = CreateBasicActiveCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.HollowBasic:
							vShape = CreateBasicCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.HollowTailedActive:
							vShape = CreateTailedActiveCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.HollowTailed:
							vShape = CreateTailedCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.HollowHarmonic:
							vShape = CreateHarmonicCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.HollowActiveSideband:
							vShape = CreateActiveSidebandCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.HollowSideband:
							vShape = CreateSidebandCursor(centerPoints, shape,
								width, height, angle, color1);
							useArrayForColors = true;
							break;

						case Shape.Hexagon:
							vShape = CreateHexagons(centerPoints, width, height, angle, act1, act2, borderWidth, actb, gradientFillPoint, gradientDirection);
							break;
					}

					/// Colors with color behavior - only relevant to basic cursors
					if (vShape != null & useArrayForColors == true)
					{
						// Per-point colours reach the cursor shapes only when the selector targets
						// Color1. In that case each point's run of vertices is recoloured from
						// act1.
						if (colorsSelector == lcLib.PointColoringTarget.Color1)
						{
							if (act1.Length > 0)
								SetColorsWitStaticStride(ref vShape, centerPointsCount, act1);
						}
					}
					// Storing the result does not depend on the shape; only the primitive type
					// chosen below does.
					if (m_bFastVerticesSupported)
						dd.FastPrimitiveVertices = vShape;
					else
						dd.PrimitiveVertices = ConvertFastVerticesToVertices(vShape);
					// Every hollow cursor shape is drawn as a line list, so its vertices are read
					// in pairs of endpoints. Every other shape is a triangle list.
					switch (shape)
					{
						case Shape.HollowBasicActive:
						case Shape.HollowBasic:
						case Shape.HollowTailed:
						case Shape.HollowTailedActive:
						case Shape.HollowHarmonic:
						case Shape.HollowActiveSideband:
						case Shape.HollowSideband:
							dd.Type = DrawDataType.LineListPrimitives;
							break;
						default:
							dd.Type = DrawDataType.TriangleListPrimitives;
							break;
					}
				}
				#endregion
			}

			ref_dd = dd;
		}

		/// <summary>
		/// Builds a single hexagon at the origin as an indexed triangle strip, using colour codes 1
		/// and 2. The strip is unrolled into plain triangles because the combine step copies
		/// vertices without using an index. No separate border part is passed, so the border colour
		/// is reached only through vertices that carry code 0.
		/// </summary>
		private FastColored2DVertexDirectX[] CreateHexagons(PointFloat[] centerPoints,
			float width, float height, float angle, ArgbColorArray color1, ArgbColorArray color2, float borderWidth, ArgbColorArray colorBorder,
			GradientFillPoint gradientFillPoint, Direction gradientDirection)
		{
			/// Triangle Strip is the most suitable way for hexagon rendering
			UInt32[] index = null;
			FastColored2DVertexDirectX[] vTriangleStrip = CreateHexagon(new PointFloat(0f, 0f), width, height, angle, 1, 2, borderWidth, 0, gradientFillPoint, gradientDirection, out index);

			FastColored2DVertexDirectX[] vertices = ConvertIndexedTriangleStripToNonIndexedTriangleList(vTriangleStrip, index);

			return CombineShapeVerticesWithOffsetAndColors(centerPoints, color1, color2, colorBorder, null, vertices);
		}

		/// <summary>
		/// Unrolls an indexed strip into a plain triangle list. The three indices ending at each
		/// position i from 2 upward form one triangle. On odd i the first two vertices are swapped
		/// so that every triangle keeps the same winding. Example: index [0,1,2,3] gives triangles
		/// 0,1,2 and 2,1,3. Triangles that repeat an index are skipped, so the output can be
		/// shorter than the capacity.
		/// </summary>
		private FastColored2DVertexDirectX[] ConvertIndexedTriangleStripToNonIndexedTriangleList(FastColored2DVertexDirectX[] aVertices, UInt32[] index)
		{
			// The index must hold at least two entries, because a smaller one makes this capacity
			// negative.
			List<FastColored2DVertexDirectX> nonDuplivatedVerticeList = new List<FastColored2DVertexDirectX>((index.Length - 2) * 3);
			for (int i = 2; i < index.Length; i++)
			{
				UInt32 a = index[i - 2];
				UInt32 b = index[i - 1];
				UInt32 c = index[i];

				//Checks for degenerated triangle
				if (a == b || a == c || b == c)
					continue;

				// Parity is taken from the position in the index list, not from the count of
				// triangles kept, so skipped degenerate triangles do not shift the winding.
				if (i % 2 == 0)
				{
					nonDuplivatedVerticeList.Add(new FastColored2DVertexDirectX(aVertices[a].X, aVertices[a].Y, aVertices[a].Color));
					nonDuplivatedVerticeList.Add(new FastColored2DVertexDirectX(aVertices[b].X, aVertices[b].Y, aVertices[b].Color));
				}
				else
				{
					nonDuplivatedVerticeList.Add(new FastColored2DVertexDirectX(aVertices[b].X, aVertices[b].Y, aVertices[b].Color));
					nonDuplivatedVerticeList.Add(new FastColored2DVertexDirectX(aVertices[a].X, aVertices[a].Y, aVertices[a].Color));
				}
				nonDuplivatedVerticeList.Add(new FastColored2DVertexDirectX(aVertices[c].X, aVertices[c].Y, aVertices[c].Color));
			}
			return nonDuplivatedVerticeList.ToArray();
		}

		/// <summary>
		/// Places a copy of the template for each centre point, with the border part first and the
		/// shape part after it, both moved by the point's coordinates. Border vertices always take
		/// the border colour of their point. Shape vertices whose colour is 0, 1 or 2 take the
		/// border, colour1 or colour2 of their point, and any other value is kept. Every colour
		/// array is read at the centre index.
		/// </summary>
		private FastColored2DVertexDirectX[] CombineShapeVerticesWithOffsetAndColors(PointFloat[] centerPoints,
			ArgbColorArray aiColor1, ArgbColorArray aiColor2, ArgbColorArray aiColorBorder,
			FastColored2DVertexDirectX[] aBorder, FastColored2DVertexDirectX[] aShape)
		{
			// Example: 3 points with 12 border vertices and 18 shape vertices give 3 × 30 = 90
			// vertices.
			FastColored2DVertexDirectX[] verts = new FastColored2DVertexDirectX[centerPoints.Length *
				((aBorder != null ? aBorder.Length : 0) + aShape.Length)];
			int count = 0;
			for (int centerIx = 0; centerIx < centerPoints.Length; centerIx++)
			{
				if (aBorder != null)
				{
					aBorder.CopyTo(verts, count);
					/// apply offset and color
					for (int vIx = count; vIx < count + aBorder.Length; vIx++)
					{
						verts[vIx].X += centerPoints[centerIx].X;
						verts[vIx].Y += centerPoints[centerIx].Y;
						verts[vIx].Color = aiColorBorder[centerIx];
					}
					count += aBorder.Length;
				}
				// CopyTo copies the template structs into the output, so moving and recolouring
				// them here leaves the template untouched for the next point.
				aShape.CopyTo(verts, count);
				/// apply offset
				for (int vIx = count; vIx < count + aShape.Length; vIx++)
				{
					verts[vIx].X += centerPoints[centerIx].X;
					verts[vIx].Y += centerPoints[centerIx].Y;

					/// Multi color support
					switch (verts[vIx].Color)
					{
						case 0: // Use border color
							verts[vIx].Color = aiColorBorder[centerIx];
							break;
						case 1: // Use color1
							verts[vIx].Color = aiColor1[centerIx];
							break;
						case 2: // Use color2
							verts[vIx].Color = aiColor2[centerIx];
							break;
						default:
							//already colored
							break;
					}
				}
				count += aShape.Length;
			}
			return verts;
		}

		/// Precondition: aVertices is color stride based, meaning that first 1/ColorCount part of elements
		/// use 1st ArgbColor, second part use 2nd ArgbColor.
		private void SetColorsWitStaticStride(ref FastColored2DVertexDirectX[] aVertices, int iCount, ArgbColorArray aiColor1)
		{
			// Example: 40 vertices for 4 points give stride 10, so vertices 0 to 9 take colour 0,
			// 10 to 19 take colour 1, and so on.
			int aCount = aVertices.Length;
			/// /point count
			int stride = aCount / iCount;
			// iCount must not be zero. Vertices equal to TransparentColor keep that colour, so
			// gaps in a cursor stay see-through.
			for (int stIx = 0; stIx < aCount; stIx++)
			{
				/// No throught space color assigning
				if (aVertices[stIx].Color != TransparentColor)
					aVertices[stIx].Color = aiColor1[stIx / stride];
			}
		}


		/// <summary>
		/// Finds the effect resource in the executing assembly, under a name built from the chart
		/// type's namespace plus a fixed path. It either loads a precompiled effect or compiles the
		/// source with the given macros. The stream the effect was built from is returned through
		/// effectStreamFXO. compileErrors is always empty here.
		/// </summary>
		private SharpDX.Direct3D9.Effect EffectFromResource(string resourceName, out string compileErrors, SharpDX.Direct3D9.Macro[] macros,
			out System.IO.Stream effectStreamFXO, bool canUsePrecompiledEffect, string preCompiledEffectResourceName)
		{
			compileErrors = string.Empty;
			effectStreamFXO = null;
			SharpDX.Direct3D9.ShaderFlags flags = 0;
			flags |= SharpDX.Direct3D9.ShaderFlags.EnableBackwardsCompatibility;
			string nameSpace = m_chart.GetType().Namespace;

			// The precompiled stream is not disposed here; the caller receives it through
			// effectStreamFXO.
			if (canUsePrecompiledEffect)
			{
				string resFullName = nameSpace + ".RenderingEngines.RenderingEngine9." + preCompiledEffectResourceName;
				System.IO.Stream effectStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resFullName);
				SharpDX.Direct3D9.Effect eff = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, effectStream, null, null, null, flags);
				effectStreamFXO = effectStream;
				return eff;
			}
			else
			{
				// The source stream is closed after compiling, but the compiled stream is handed
				// back to the caller. A missing resource or a null compile result gives null.
				string resFullName = nameSpace + ".RenderingEngines.RenderingEngine9." + resourceName;
				using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resFullName))
				{
					if (stream != null)
					{
						using (SharpDX.Direct3D9.EffectCompiler ec = SharpDX.Direct3D9.EffectCompiler.FromStream(stream, macros, null, flags))
						{
							effectStreamFXO = ec.CompileEffect(flags);
						}
						if (effectStreamFXO != null)
						{
							SharpDX.Direct3D9.Effect eff = SharpDX.Direct3D9.Effect.FromStream(m_dxDevice, effectStreamFXO, null, null, null, flags);
							return eff;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns true only if every required count is no larger than the existing count at the
		/// same position. Null on either side gives false, and an empty required table gives true.
		/// The existing table must be at least as long as the required one.
		/// </summary>
		private bool EnoughEffectAllocation(int[] existingTable, int[] requiredTable)
		{
			if (existingTable == null || requiredTable == null)
				return false;

			// The loop runs over the required table's length, so extra entries in the existing
			// table are ignored.
			int tableLength = requiredTable.Length;
			for (int tIx = 0; tIx < tableLength; tIx++)
			{
				if (requiredTable[tIx] > existingTable[tIx])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gives each table a run of consecutive shader constant registers and passes the layout to
		/// the effect compiler as macros. tableAllocCounts must hold at least three entries:
		/// contour entries, directional lights and point lights. Example with counts [4,2,3]:
		/// contour end values start at c34 and colours at c38. Light directions, diffuse and
		/// specular colours start at c42, c44 and c46. Point positions, diffuse, specular and
		/// attenuation start at c48, c51, c54 and c57.
		/// </summary>
		private SharpDX.Direct3D9.Macro[] MakeBasicEffectMacros(int[] tableAllocCounts)
		{
			SharpDX.Direct3D9.Macro[] effMacros = {
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
														  new SharpDX.Direct3D9.Macro(),
													  };

			/// 34 = 2 used for banding, c[34] is first free
			int regIx = 34;
			int entryCount;
			entryCount = tableAllocCounts[0];
			// A count below 1 is raised to 1, so each array in the shader is declared with at
			// least one entry.
			if (entryCount < 1)
				entryCount = 1;
			effMacros[0].Name = "CONTOUR_ENTRY_COUNT";
			effMacros[0].Definition = entryCount.ToString();
			effMacros[1].Name = "CONTOUR_PALETTE_ENTRY_ENDVALUE_REG_START";
			effMacros[1].Definition = "c" + regIx.ToString();
			regIx += entryCount;
			effMacros[2].Name = "CONTOUR_PALETTE_ENTRY_COLOR_REG_START";
			effMacros[2].Definition = "c" + regIx.ToString();
			regIx += entryCount;


			int lightCount;
			lightCount = tableAllocCounts[1];
			if (lightCount < 1)
				lightCount = 1;
			effMacros[3].Name = "DIRECTIONAL_LIGHT_MAX_COUNT";
			effMacros[3].Definition = lightCount.ToString();
			effMacros[4].Name = "DIRECTIONAL_LIGHT_DIRECTION_REG_START";
			effMacros[4].Definition = "c" + regIx.ToString();
			regIx += lightCount;
			effMacros[5].Name = "DIRECTIONAL_LIGHT_DIFFUSECOLOR_REG_START";
			effMacros[5].Definition = "c" + regIx.ToString();
			regIx += lightCount;
			effMacros[6].Name = "DIRECTIONAL_LIGHT_SPECULARCOLOR_REG_START";
			effMacros[6].Definition = "c" + regIx.ToString();
			regIx += lightCount;

			int pointLightCount;
			pointLightCount = tableAllocCounts[2];
			if (pointLightCount < 1)
				pointLightCount = 1;
			effMacros[7].Name = "POINT_LIGHT_MAX_COUNT";
			effMacros[7].Definition = pointLightCount.ToString();
			effMacros[8].Name = "POINT_LIGHT_POSITION_REG_START";
			effMacros[8].Definition = "c" + regIx.ToString();
			regIx += pointLightCount;
			effMacros[9].Name = "POINT_LIGHT_DIFFUSECOLOR_REG_START";
			effMacros[9].Definition = "c" + regIx.ToString();
			regIx += pointLightCount;
			effMacros[10].Name = "POINT_LIGHT_SPECULARCOLOR_REG_START";
			effMacros[10].Definition = "c" + regIx.ToString();
			regIx += pointLightCount;
			effMacros[11].Name = "POINT_LIGHT_ATTN_REG_START";
			effMacros[11].Definition = "c" + regIx.ToString();
			regIx += pointLightCount;

			return effMacros;
		}

		/// <summary>
		/// Draws a polyline as one quad per segment, two triangles of one colour each. The quad's
		/// sides are offset by half the width on either side of the segment, at cfPI_Per2 from its
		/// direction. Each pass also works out the quad for the following segment, and the next
		/// pass reuses it unless that segment has to be restarted. With colors given, each segment
		/// takes the colour at its own index.
		/// </summary>
		private FastColored2DVertexDirectX[] TriangulatePolyLineThin(PointFloat[] polyLinePoints, float width,
			LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering lineJointMetering, int color, int[] colors = null)
		{
			#region drawPolyline preprocess

			int pointCount = polyLinePoints.Length;

			// A polyline needs at least two points to have a segment.
			if (pointCount < 2)
				return null;

			/// Determined by algorithm
			int segmentCount = pointCount - 1;

			/// Globals
			int vertexCountEntrada = segmentCount * 2;
			// Each segment writes exactly six vertices, two triangles of three.
			int vertexCountTotal = vertexCountEntrada * 3;

			FastColored2DVertexDirectX[] polylineFaceThinVertices = new FastColored2DVertexDirectX[vertexCountTotal];
			#endregion

			#region triangulize
			PointFloat segStart, segEnd, nextStart, nextEnd;
			segStart = new PointFloat();
			segEnd = new PointFloat();
			nextStart = new PointFloat();
			nextEnd = new PointFloat();
			PointFloat bl, br, tl, tr;
			bl = new PointFloat();
			br = new PointFloat();
			tl = new PointFloat();
			tr = new PointFloat();
			PointFloat n_bl, n_br, n_tl, n_tr;
			n_bl = new PointFloat();
			n_br = new PointFloat();
			n_tl = new PointFloat();
			n_tr = new PointFloat();
			float angleToNext = 0;
			float angleFromLast = 0;
			float widthHalf = width / 2;
			bool lastSegment = false;
			float multX, multY;

			int Ix = 0; // vertex index counter

			const float intmetricZoomRatio = 1;

			PointFloat lastCached;
			lastCached = new PointFloat();
			bool restartSegment = false;
			// Example with points (0,0), (10,0), (10.5,0) and (20,0): passes 0 and 1 draw
			// (0,0)–(10,0) and (10,0)–(10.5,0). On pass 2, (10.5,0) lies within 1 of the kept
			// point (10,0), so that pass restarts and draws (10,0)–(20,0).
			for (int pIx = 0; pIx < segmentCount; pIx++)
			{
				if (pIx == 0)
				{
					lastCached = polyLinePoints[0];
				}
				else
				{
					// A point within 1 unit in both X and Y of the last kept point does not start a
					// segment; the segment starts at the last kept point instead.
					if (polyLinePoints[pIx].X >= lastCached.X - intmetricZoomRatio && polyLinePoints[pIx].X <= lastCached.X + intmetricZoomRatio &&
						polyLinePoints[pIx].Y >= lastCached.Y - intmetricZoomRatio && polyLinePoints[pIx].Y <= lastCached.Y + intmetricZoomRatio)
						restartSegment = true;
					else
						lastCached = polyLinePoints[pIx];
				}

				lastSegment = (pIx == segmentCount - 1) ? true : false;
				// A start point equal to the end point leaves angleToNext at its last value, which
				// is 0 on the first pass, so no direction is computed from a zero-length segment.
				if (pIx == 0 || restartSegment)
				{
					segStart = lastCached;
					segEnd = polyLinePoints[pIx + 1];
					restartSegment = false;
					if (segStart.X != segEnd.X || segStart.Y != segEnd.Y)
						angleToNext = CalcAngleOfLineVectorFloat(segStart.X, segStart.Y, segEnd.X, segEnd.Y);

					/* Start perpendicular segment Blue*/
					multX = widthHalf * (float)System.Math.Cos(angleToNext - cfPI_Per2);
					multY = widthHalf * (float)System.Math.Sin(angleToNext - cfPI_Per2);
					br.X = segStart.X + multX;
					br.Y = segStart.Y + multY;
					tr.X = segEnd.X + multX;
					tr.Y = segEnd.Y + multY;

					multX = widthHalf * (float)System.Math.Cos(angleToNext + cfPI_Per2);
					multY = widthHalf * (float)System.Math.Sin(angleToNext + cfPI_Per2);
					bl.X = segStart.X + multX;
					bl.Y = segStart.Y + multY;
					tl.X = segEnd.X + multX;
					tl.Y = segEnd.Y + multY;
					/* End perpendicular segment */
				}
				else
				{
					/* Previous iteration values */
					angleToNext = angleFromLast;
					// These carry over the quad that the previous pass worked out for this
					// segment.
					segStart = nextStart; segEnd = nextEnd;
					bl = n_bl; br = n_br; tl = n_tl; tr = n_tr;
				}
				// The last segment has no next segment, so nothing is worked out ahead.
				if (!lastSegment)
				{
					/* Calc perpendicular segment to the next */
					nextStart = segEnd;
					nextEnd = polyLinePoints[pIx + 2];
					// A zero-length next segment keeps the current angle.
					if (nextEnd.X == nextStart.X && nextStart.Y == nextEnd.Y)
						angleFromLast = angleToNext;
					else
						angleFromLast = CalcAngleOfLineVectorFloat(nextStart.X, nextStart.Y, nextEnd.X, nextEnd.Y);
					multX = widthHalf * (float)System.Math.Cos(angleFromLast - cfPI_Per2);
					multY = widthHalf * (float)System.Math.Sin(angleFromLast - cfPI_Per2);
					n_br.X = nextStart.X + multX;
					n_br.Y = nextStart.Y + multY;
					n_tr.X = nextEnd.X + multX;
					n_tr.Y = nextEnd.Y + multY;

					multX = widthHalf * (float)System.Math.Cos(angleFromLast + cfPI_Per2);
					multY = widthHalf * (float)System.Math.Sin(angleFromLast + cfPI_Per2);
					n_bl.X = nextStart.X + multX;
					n_bl.Y = nextStart.Y + multY;
					n_tl.X = nextEnd.X + multX;
					n_tl.Y = nextEnd.Y + multY;
				}

				// colors must hold at least one entry per segment.
				if (colors != null)
					color = colors[pIx];

				/* Fill rect*/
				// Triangle 1
				polylineFaceThinVertices[Ix].X = br.X;
				polylineFaceThinVertices[Ix].Y = br.Y;
				polylineFaceThinVertices[Ix].Color = color;
				Ix++;
				polylineFaceThinVertices[Ix].X = tl.X;
				polylineFaceThinVertices[Ix].Y = tl.Y;
				polylineFaceThinVertices[Ix].Color = color;
				Ix++;
				polylineFaceThinVertices[Ix].X = bl.X;
				polylineFaceThinVertices[Ix].Y = bl.Y;
				polylineFaceThinVertices[Ix].Color = color;
				Ix++;

				// Triangle 2
				polylineFaceThinVertices[Ix].X = br.X;
				polylineFaceThinVertices[Ix].Y = br.Y;
				polylineFaceThinVertices[Ix].Color = color;
				Ix++;
				polylineFaceThinVertices[Ix].X = tr.X;
				polylineFaceThinVertices[Ix].Y = tr.Y;
				polylineFaceThinVertices[Ix].Color = color;
				Ix++;
				polylineFaceThinVertices[Ix].X = tl.X;
				polylineFaceThinVertices[Ix].Y = tl.Y;
				polylineFaceThinVertices[Ix].Color = color;
				Ix++;
				#endregion
			}
			// Every pass writes six vertices, so Ix equals the buffer's size here.
			Array.Resize(ref polylineFaceThinVertices, Ix);
			return polylineFaceThinVertices;
		}
	}
}
