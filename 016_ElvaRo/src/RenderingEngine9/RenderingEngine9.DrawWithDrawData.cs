/*
 * Draws one prepared draw item on the Direct3D 9 device, choosing the drawing path from the item's
 * type. DrawWithDrawData forwards 3D items to DrawWith3DDrawData and handles 2D items itself. It
 * sends vertex-array items through the slicing draw helpers and line items through the shared
 * m_dxLine object. Several branches briefly change shared device state, such as the anti-alias
 * setting, the vertex declaration, the vertex format or texture stage 0. Those branches put the
 * state back after drawing so later items find the device set up for ordinary coloured 2D
 * vertices.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using Matrix = SharpDX.Matrix;
using RectangleF = System.Drawing.RectangleF;
using Viewport = SharpDX.ViewportF;

namespace ElvaRo.RenderingEngine9
{
		internal partial class RenderingEngine9 : ElvaRo.RenderingEngine.RenderingEngineBase
		{
			#region Drawing

			/// <summary>
			/// Checks the device, the item's type and the item's validity in that order. It then
			/// draws the item through the branch that matches dxData.Type. Types the switch does
			/// not list fall through and draw nothing.
			/// </summary>
			public override void DrawWithDrawData(ElvaRo.RenderingEngine.DrawData drawData)
			{
				// With no device there is nothing to draw on, so the call returns before it looks
				// at the item at all.
				if (m_dxDevice == null) return;

				if (drawData != null)
				{
					// A 2D item is handled here. A 3D item is handed to DrawWith3DDrawData and the
					// call returns. Any other DrawData subtype, or a null cast result, returns
					// without drawing.
					DrawDataDirectX dxData = drawData as DrawDataDirectX;
					if (dxData == null)
					{
						DrawData3DDirectX dxData3 = drawData as DrawData3DDirectX;
						if (dxData3 != null)
						{
							DrawWith3DDrawData(dxData3);
						}
						return;
					}
					// IsValid is called with false. An invalid 2D item is dropped without any
					// drawing or state change.
					if (!dxData.IsValid(false)) return; // Not valid DxData

					// An exception thrown by any branch is caught and discarded, so the call ends
					// without drawing the rest of that item. In that case the restore steps after
					// the failing draw are not run.
					try
					{
						
					// this is where the actual drawing happens
					switch (dxData.Type)
					{
						// Line lists need at least two vertices, which is one segment.
						case DrawDataType.LineListPrimitives:
							// Records whether anti-aliasing is enabled engine-wide. The item's own
							// LineAntiAliasing setting then applies only for this draw. For
							// example, with the engine set to Enabled and the item not Normal,
							// anti-aliasing is off for the draw and back on afterwards.
							bool antiAliasSet = m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.AntialiasState.Enabled;
							EnableAntiAlias(dxData.LineAntiAliasing == LineAntialias.Normal);
						// The vertex arrays are tried in a fixed order: fast vertices (only if the
						// device supports them), then coloured vertices, then textured vertices.
						// Only the first qualifying array is drawn.
						if (m_bFastVerticesSupported && dxData.FastPrimitiveVertices != null && dxData.FastPrimitiveVertices.Length > 1) SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.LineList, dxData.FastPrimitiveVertices, true);
						else if (dxData.PrimitiveVertices != null && dxData.PrimitiveVertices.Length > 1) SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.LineList, dxData.PrimitiveVertices, true);
							else if (dxData.TextureVertices != null && dxData.TextureVertices.Length > 1) SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.LineList, dxData.TextureVertices, true);
							// Restores the anti-alias state recorded before the draw, so the
							// item's setting does not leak to later items.
							EnableAntiAlias(antiAliasSet);
						break;
						// Line strips save and restore anti-aliasing the same way line lists do.
						case DrawDataType.LineStripPrimitives:
							antiAliasSet = m_AntiAliasState == ElvaRo.RenderingEngine.RenderingEngineBase.AntialiasState.Enabled;
							EnableAntiAlias(dxData.LineAntiAliasing == LineAntialias.Normal);
							// When fast vertices are supported, only the fast array is considered
							// here. The coloured array is used only on devices without fast-vertex
							// support. The textured array is never drawn as a strip.
							if (m_bFastVerticesSupported)
							{
								if (dxData.FastPrimitiveVertices != null && dxData.FastPrimitiveVertices.Length > 1) SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.LineStrip, dxData.FastPrimitiveVertices, true);
							}
							else if (dxData.PrimitiveVertices != null && dxData.PrimitiveVertices.Length > 1) SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.LineStrip, dxData.PrimitiveVertices, true);

							EnableAntiAlias(antiAliasSet);
						break;
						// Points need just one vertex, so the length checks are > 0 rather than >
						// 1. Unlike the line cases, points leave the anti-alias state untouched.
						case DrawDataType.Dots:
						if (m_bFastVerticesSupported && dxData.FastPrimitiveVertices != null && dxData.FastPrimitiveVertices.Length > 0) SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.PointList, dxData.FastPrimitiveVertices, true);
						else if (dxData.PrimitiveVertices != null && dxData.PrimitiveVertices.Length > 0) SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.PointList, dxData.PrimitiveVertices, true);
							else if (dxData.TextureVertices != null && dxData.TextureVertices.Length > 0) SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.PointList, dxData.TextureVertices, true);
							break;

						// Draws thick or patterned lines through m_dxLine one segment at a time,
						// so each segment can carry its own colour.
						case DrawDataType.LinesDxLine:
							if (dxData.DxLineVertices != null)
							{
								// nVertices drives the loop bound below. An empty array makes the
								// bound -1 and nothing is drawn, though Begin and End still run.
								int nVertices = dxData.DxLineVertices.Length;
								// Width, pattern, pattern scale and anti-aliasing are set on the
								// line object before Begin, so they apply to every segment in this
								// batch.
								m_dxLine.Width = dxData.LineWidth;
								m_dxLine.Pattern = (int) dxData.LinePattern;
								m_dxLine.PatternScale = dxData.LinePatternScale;
								// Here anti-aliasing follows the engine-wide state. The item's
								// LineAntiAliasing setting is not consulted in this case.
								m_dxLine.Antialias = (RawBool) (m_AntiAliasState ==
								                                ElvaRo.RenderingEngine.RenderingEngineBase.AntialiasState.Enabled);

								// A two-element buffer is reused for every segment instead of a
								// new array per Draw call.
								RawVector2[] vertices = new RawVector2[2];
								// The single line colour goes through its ARGB value into a BGRA
								// colour. It is used for every segment unless per-vertex colours
								// replace it inside the loop.
								ColorBGRA color = new ColorBGRA(dxData.LineColor.ToArgb());

								m_dxLine.Begin();

								// The step through the vertex array depends on whether per-vertex
								// colours exist. Without colours the step is 2 and vertices are
								// read as separate pairs: with 6 vertices the segments are 0-1,
								// 2-3, 4-5 and the bound is 6 - 1 = 5. With colours the step is 1
								// and each vertex joins the next, like a strip: with 6 vertices
								// the bound is 6 - 1 = 5, giving segments 0-1 up to 4-5, each
								// coloured by its first vertex.
								int i = 2;
								if (dxData.DxLineVerticesColors != null)
								{
									i = 1;
								}
								// Draw the lines using only pair of vertices at once
								for (int t = 0; t < nVertices - 1; t += i)
								{
									// With an odd count and no colours the last vertex is left
									// over. For example, with 5 vertices t takes 0 and 2, and t =
									// 4 fails 4 < 4, so vertex 4 is never drawn.
									vertices[0] = dxData.DxLineVertices[t];
									vertices[1] = dxData.DxLineVertices[t + 1];
									
									if(dxData.DxLineVerticesColors != null)
									{
										// The colour array is indexed by t, so it must have at
										// least as many entries as vertices minus one.
										color = dxData.DxLineVerticesColors[t];
									}
									// Draw the line
									m_dxLine.Draw(vertices, (RawColorBGRA)color);
								}

								// End closes the batch opened by Begin. The line's width, pattern
								// and anti-alias settings stay on m_dxLine until the next line
								// item sets them.
								m_dxLine.End();
							}
							break;

						// Draws the whole vertex array as one connected polyline in a single Draw
						// call, with one colour for every segment. At least two vertices are
						// needed.
						case DrawDataType.LineStripDxLine:
							if (dxData.DxLineVertices != null && dxData.DxLineVertices.Length > 1)
							{
								// The line settings are applied here as in LinesDxLine, again
								// taking anti-aliasing from the engine state.
								m_dxLine.Width = dxData.LineWidth;
								m_dxLine.Pattern = (int) dxData.LinePattern;
								m_dxLine.PatternScale = dxData.LinePatternScale;
								m_dxLine.Antialias = (RawBool) (m_AntiAliasState ==
								                                ElvaRo.RenderingEngine.RenderingEngineBase.AntialiasState.Enabled);

								// The colour is built by copying the A, B, G and R bytes one by
								// one from LineColor, rather than through ToArgb as in the
								// per-segment case.
								RawColorBGRA color = new RawColorBGRA();
								color.A = dxData.LineColor.A;
								color.B = dxData.LineColor.B;
								color.G = dxData.LineColor.G;
								color.R = dxData.LineColor.R;

								m_dxLine.Begin();
								// The whole array goes to the device in one call, so no per-vertex
								// colours are possible on this path.
								m_dxLine.Draw(dxData.DxLineVertices, color);
								m_dxLine.End();
							}
							break;

						// At least three vertices are needed for one triangle. Within each vertex
						// array, 16-bit indices are used if present, then 32-bit indices, and
						// otherwise the vertices are drawn without indices.
						case DrawDataType.TriangleListPrimitives:
							if (dxData.FastPrimitiveVertices != null && dxData.FastPrimitiveVertices.Length >= 3)
							{
								// Fast coloured vertices take priority and are drawn with whatever
								// declaration is currently set. Nothing here switches or restores
								// it.
								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dxData.FastPrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dxData.FastPrimitiveVertices, dxData.Indices32);
								else SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleList, dxData.FastPrimitiveVertices, true);
							}
						else if (dxData.PrimitiveVertices != null && dxData.PrimitiveVertices.Length >= 3)
							{
								// When vertices are paletted by value, the declaration is rebuilt
								// so the 4 bytes after the 12-byte transformed position are read
								// as one float value in the colour slot instead of a packed
								// colour. As in the strip case below, this declaration is
								// assigned to the device before drawing.
								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									// The existing coloured declaration is disposed before a new
									// one is created, so only one declaration object is held in
									// m_vdColored2DVertex at a time. This rebuild happens on every
									// paletted-by-value draw.
									if (m_vdColored2DVertex != null) m_vdColored2DVertex.Dispose();
									m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, new[]
									                                                        	{
									                                                        		new VertexElement(
									                                                        			0, // Stream
									                                                        			// All positions for vertices
									                                                        			0, // offset
									                                                        			DeclarationType.Float3,
									                                                        			DeclarationMethod.
									                                                        				Default,
									                                                        			DeclarationUsage.
									                                                        				PositionTransformed,
									                                                        			0), // usage index
									                                                        		new VertexElement(
									                                                        			0, // Stream
									                                                        			// Palette values for vertices
									                                                        			12, // offset
									                                                        			DeclarationType.
									                                                        				Float1,
									                                                        			DeclarationMethod.
									                                                        				Default,
									                                                        			DeclarationUsage.Color,
									                                                        			0), // usage index
									                                                        		VertexElement.
									                                                        			VertexDeclarationEnd
									                                                        	});
								}
								
								// The value layout must be on the device before the draw call, or
								// the colour bytes would be read as packed colour.
								if (m_IsPrimitiveVerticesPalettedByValue) m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dxData.PrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dxData.PrimitiveVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleList, dxData.PrimitiveVertices, true);

								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									// Rebuilds the standard coloured-vertex declaration from
									// Colored2DVertexDirectX.VertexElements and makes it active
									// again. Later coloured draws then read packed colours, not
									// float values.
									m_vdColored2DVertex.Dispose();
									m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, Colored2DVertexDirectX.VertexElements);
									m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
								}
							}
							else if (dxData.FastPalettedPrimitiveVertices != null && dxData.FastPalettedPrimitiveVertices.Length >= 3)
							{
								// Fast paletted vertices are drawn only when neither the fast
								// coloured array nor the coloured array has three or more
								// vertices.
								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dxData.FastPalettedPrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, uint>(PrimitiveType.TriangleList, dxData.FastPalettedPrimitiveVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<FastPaletted2DVertexDirectX>(PrimitiveType.TriangleList, dxData.FastPalettedPrimitiveVertices, true);
							}
							break;
						// Triangle strips use the same priority of vertex arrays and indices as
						// triangle lists.
						case DrawDataType.TriangleStripPrimitives:
							if (dxData.FastPrimitiveVertices != null && dxData.FastPrimitiveVertices.Length >= 3)
							{
								// Strips of fast coloured vertices use the current declaration
								// unchanged, as in the list case.
								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, ushort>(PrimitiveType.TriangleStrip, dxData.FastPrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, uint>(PrimitiveType.TriangleStrip, dxData.FastPrimitiveVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleStrip, dxData.FastPrimitiveVertices, true);
							}
						else if (dxData.PrimitiveVertices != null && dxData.PrimitiveVertices.Length >= 3)
							{
								// Same as the list case: the paletted-by-value declaration is
								// built, with a float value at offset 12 in place of packed
								// colour.
								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									if (m_vdColored2DVertex != null) m_vdColored2DVertex.Dispose();
									m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, new[]
									                                                        	{
									                                                        		new VertexElement(
									                                                        			0, // Stream
									                                                        			// All positions for vertices
									                                                        			0, // offset
									                                                        			DeclarationType.Float3,
									                                                        			DeclarationMethod.
									                                                        				Default,
									                                                        			DeclarationUsage.
									                                                        				PositionTransformed,
									                                                        			0), // usage index
									                                                        		new VertexElement(
									                                                        			0, // Stream
									                                                        			// Palette values for vertices
									                                                        			12, // offset
									                                                        			DeclarationType.
									                                                        				Float1,
									                                                        			DeclarationMethod.
									                                                        				Default,
									                                                        			DeclarationUsage.Color,
									                                                        			0), // usage index
									                                                        		VertexElement.
									                                                        			VertexDeclarationEnd
									                                                        	});
									// Here the declaration is assigned inside the rebuild block,
									// right after it is created.
									m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
								}
								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, ushort>(PrimitiveType.TriangleStrip, dxData.PrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, uint>(PrimitiveType.TriangleStrip, dxData.PrimitiveVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleStrip, dxData.PrimitiveVertices, true);
								
								// Puts back the standard coloured declaration so the value layout
								// does not carry over to the next item.
								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									m_vdColored2DVertex.Dispose();
									m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, Colored2DVertexDirectX.VertexElements);
									m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
								}
							}
						else if (dxData.FastPalettedPrimitiveVertices != null && dxData.FastPalettedPrimitiveVertices.Length >= 3)
							{
								// Fast paletted strips draw only when the two preceding arrays do
								// not qualify, and no declaration change is made for them.
								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, ushort>(PrimitiveType.TriangleStrip, dxData.FastPalettedPrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, uint>(PrimitiveType.TriangleStrip, dxData.FastPalettedPrimitiveVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<FastPaletted2DVertexDirectX>(PrimitiveType.TriangleStrip, dxData.FastPalettedPrimitiveVertices, true);
							}
							break;

						// textured triangle lists.
						case DrawDataType.TexturedTriangleListPrimitives:
							// The texture path needs three or more textured vertices and a texture
							// that exists and is not disposed. Otherwise the next branch draws the
							// same vertices without binding a texture.
							if (dxData.TextureVertices != null && dxData.TextureVertices.Length >= 3 && dxData.Texture != null && !dxData.Texture.IsDisposed)
							{
								// The texture's m_texture is bound to stage 0 through a cast to
								// TextureUV.
								m_dxDevice.SetTexture(0, (dxData.Texture as TextureUV).m_texture);
								// Sets the fixed-function format for pre-transformed position,
								// diffuse colour and one texture coordinate set, which is what the
								// textured vertices are drawn with.
								m_dxDevice.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, ushort>(PrimitiveType.TriangleList, dxData.TextureVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, uint>(PrimitiveType.TriangleList, dxData.TextureVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.TriangleList, dxData.TextureVertices, true);
								
								// Makes the shared coloured declaration active again after the
								// textured draw, so following coloured items do not inherit the
								// textured format.
								m_dxDevice.VertexDeclaration = m_vdColored2DVertex;

								// Clear texture
								m_dxDevice.SetTexture(0, null);
							}
							else if (dxData.TextureVertices != null && dxData.TextureVertices.Length >= 3)
							{
								m_dxDevice.VertexFormat = VertexFormat.PositionRhw | VertexFormat.Diffuse | VertexFormat.Texture1;

								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, ushort>(PrimitiveType.TriangleList, dxData.TextureVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, uint>(PrimitiveType.TriangleList, dxData.TextureVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.TriangleList, dxData.TextureVertices, true);

								// Restores the coloured declaration as in the textured branch.
								m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
							}
							break;

						// Triangle lists whose vertices carry a single value. The fast paletted
						// array is checked first, then the not-coloured array.
						case DrawDataType.TriangleListPrimitivesValue:
							if (dxData.FastPalettedPrimitiveVertices != null && dxData.FastPalettedPrimitiveVertices.Length >= 3)
							{
								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									// The previous paletted declaration is disposed first. The new
									// one reads a Float2 position at offset 0 and a Float1 at
									// offset 8, bound to the point-size usage slot.
									if (m_vdPalettedFastColored2DVertex != null) m_vdPalettedFastColored2DVertex.Dispose();
									m_vdPalettedFastColored2DVertex = new VertexDeclaration(m_dxDevice, new[]
									                                                                    	{
									                                                                    		new VertexElement
									                                                                    			(0, // Stream
									                                                                    			 // All positions for vertices
									                                                                    			 0, // offset
									                                                                    			 DeclarationType.
									                                                                    				Float2,
									                                                                    			 DeclarationMethod
									                                                                    				.Default
									                                                                    			 ,
									                                                                    			 DeclarationUsage.
									                                                                    				Position
									                                                                    			 , 0), // usage index
									                                                                    		new VertexElement
									                                                                    			(0, // Stream
									                                                                    			 // Palette values for vertices
									                                                                    			 8, // offset
									                                                                    			 DeclarationType.
									                                                                    				Float1,
									                                                                    			 DeclarationMethod
									                                                                    				.Default
									                                                                    			 ,
									                                                                    			 DeclarationUsage.
									                                                                    				PointSize,
									                                                                    			 0), // usage index
									                                                                    		VertexElement.
									                                                                    			VertexDeclarationEnd
									                                                                    	});

									// The not-coloured vertex format is assigned and then the
									// paletted declaration. The declaration assigned last is the
									// one the draw uses.
									m_dxDevice.VertexFormat = NotColored2DVertexDirectX.Format;
									m_dxDevice.VertexDeclaration = m_vdPalettedFastColored2DVertex;
								}

								// A non-null not-coloured array takes priority over the fast
								// paletted array here and is always drawn with Indices32. The
								// 16-bit and 32-bit index checks below apply only to the fast
								// paletted vertices.
								if (dxData.NotColoredPrimitiveVertices != null) SlicingDrawIndexedUserPrimitives<NotColored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dxData.NotColoredPrimitiveVertices, dxData.Indices32);
								else if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dxData.FastPalettedPrimitiveVertices, dxData.Indices16);
									else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, uint>(PrimitiveType.TriangleList, dxData.FastPalettedPrimitiveVertices, dxData.Indices32);
										else SlicingDrawUserPrimitives<FastPaletted2DVertexDirectX>(PrimitiveType.TriangleList, dxData.FastPalettedPrimitiveVertices, true);

								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									// Rebuilds the paletted declaration from
									// FastPaletted2DVertexDirectX.VertexElements. The shared
									// coloured declaration is then made active for later items.
									m_vdPalettedFastColored2DVertex.Dispose();
									m_vdPalettedFastColored2DVertex = new VertexDeclaration(m_dxDevice, FastPaletted2DVertexDirectX.VertexElements);
									m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
								}
							}
						else if (dxData.NotColoredPrimitiveVertices != null && dxData.NotColoredPrimitiveVertices.Length >= 3)
							{
								// Reached only when the fast paletted array has fewer than three
								// vertices. The not-coloured array then needs three or more of its
								// own.
								if (m_IsPrimitiveVerticesPalettedByValue)
								{
									// This declaration holds only a Float3 position. It is created
									// once and kept for later calls, unlike the other declarations
									// in this method, which are rebuilt on each draw.
									if (m_vdNotColored2DVertexNotTransformed == null) m_vdNotColored2DVertexNotTransformed = new VertexDeclaration(m_dxDevice, new[]
									                                                        	{
									                                                        		new VertexElement(
									                                                        			0, // Stream
									                                                        			// All positions for vertices
									                                                        			0, // offset
									                                                        			DeclarationType.Float3,
									                                                        			DeclarationMethod.
									                                                        				Default,
									                                                        			DeclarationUsage.
									                                                        				Position,
									                                                        			0), // usage index
									                                                        		VertexElement.
									                                                        			VertexDeclarationEnd
									                                                        	});

									// It is assigned only when vertices are paletted by value.
									// This branch does not restore the previous declaration after
									// drawing.
									m_dxDevice.VertexDeclaration = m_vdNotColored2DVertexNotTransformed;
								}

								if (dxData.Indices16 != null) SlicingDrawIndexedUserPrimitives<NotColored2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dxData.NotColoredPrimitiveVertices, dxData.Indices16);
								else if (dxData.Indices32 != null) SlicingDrawIndexedUserPrimitives<NotColored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dxData.NotColoredPrimitiveVertices, dxData.Indices32);
									else SlicingDrawUserPrimitives<NotColored2DVertexDirectX>(PrimitiveType.TriangleList, dxData.NotColoredPrimitiveVertices, true);
							}
							// No restore follows this case, so the declaration last set here stays
							// active on the device.
							break;
					}
				}
						catch (Exception)
						{

						}
				}
			}

			/// <summary>
			/// Draws a 3D item and returns early when the device is missing or the item is not
			/// DrawData3DDirectX. Both outcomes go to DrawWith3DDrawDataInner, which is passed true
			/// when Instance3DPos is null and false otherwise.
			/// </summary>
			public override void DrawWith3DDrawData(ElvaRo.RenderingEngine.DrawData drawData)
			{
				// The device check is repeated here because this method is also callable directly,
				// not only through DrawWithDrawData.
				if (m_dxDevice == null) return;

				DrawData3DDirectX dxData = drawData as DrawData3DDirectX;
				// A null or non-3D item is ignored, which matches how DrawWithDrawData treats
				// unknown types.
				if (dxData == null) return;

				if (dxData.Instance3DPos == null)
				{
					DrawWith3DDrawDataInner(dxData, true);
				}
				else
				{
					DrawWith3DDrawDataInner(dxData, false);
				}

			}

			#endregion Drawing

		}
}
