/*
 * Routes a DrawData object to the matching Direct3D 9 draw call and hands 3D draw data to a
 * separate inner routine. DrawWithDrawData checks that a device exists and tells the 2D and 3D
 * draw-data types apart. It validates the 2D data, then switches on its DrawDataType to pick a
 * vertex array, a primitive type and, when indices are set, 16-bit or 32-bit indexed drawing. Line
 * types go either through the slicing helpers or through the shared m_dxLine object between Begin
 * and End. Several cases swap vertex declarations or textures on m_dxDevice and rebuild the shared
 * declaration fields afterwards, so later draws find the layout they expect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Windows; 
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Resources;


using System.Drawing;
using System.Drawing.Imaging;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;


using SharpDX.Direct3D9;
using SharpDX;
using SharpDX.Mathematics.Interop;





namespace ElvaRo.RenderingEngine9
{
	partial class RenderingEngine9 : RenderingEngineBase
	{
		#region Public
		/// <summary>
		/// Draws one item. Without a device, or with null drawData, it does nothing. 3D data is
		/// forwarded to DrawWith3DDrawData, and any other unexpected type is only logged. Any
		/// exception thrown inside the switch is caught and dropped, so the call returns normally
		/// and the item may be left partly drawn or not drawn.
		/// </summary>
		public override void DrawWithDrawData(DrawData drawData)
		{
			// All later steps use m_dxDevice, so with no device the call returns at once and
			// nothing is drawn or logged.
			if(m_dxDevice == null)
				return;
			
			if(drawData != null)
			{
				// The 2D type is tried first; the 3D type is only tried when the cast to
				// DrawDataDirectX gives null.
				DrawDataDirectX dd = drawData as DrawDataDirectX;
				if(dd == null)
				{
					DrawData3DDirectX dd3d = drawData as DrawData3DDirectX;
					if(dd3d != null)
					{
						DrawWith3DDrawData(dd3d);
					}
					else
					Debug.WriteLine("Wrong type of DrawData in RE9 DrawWithDrawData. Type of the object is "+drawData.GetType().Name+", expected DrawDataDirectX");
				}
				else
				{
					// Invalid data is logged with the stack recorded at its creation, when one
					// exists, and is then skipped without drawing.
					if(!dd.IsValid(true))
					{
						Debug.WriteLine("DD is not valid in RE9 DrawWithDrawData. Type of the object is "+drawData.GetType().Name+", expected DrawDataDirectX. Stack: "+(drawData.m_DebugCreateStackTrace!=null?drawData.m_DebugCreateStackTrace.ToString():""));
					}
					else
					{
						try
						{
							switch(dd.Type)
							{
								case DrawDataType.LineListPrimitives:
								{
									// The current anti-alias state is saved here and restored
									// after the draw. Line anti-aliasing is turned on only when
									// the item asks for LineAntialias.Normal.
									bool bPrevAa = m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled;
									EnableAntiAlias(dd.LineAntiAliasing == LineAntialias.Normal);
									// A line list needs at least two vertices. Fast vertices are
									// used only when the device supports them. Otherwise the plain
									// coloured array is tried, then the textured array, and only
									// the first non-empty one is drawn.
									if(m_bFastVerticesSupported && dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length > 1)
									{
										SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.LineList, dd.FastPrimitiveVertices, true);
									}
									else if(dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 1)
									{
										SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.LineList, dd.PrimitiveVertices, true);
									}
									else if (dd.TextureVertices != null && dd.TextureVertices.Length > 1)
									{
										SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.LineList, dd.TextureVertices, true);
									}
									
									// Restores the state saved before the draw, so this item's
									// line setting does not leak into later items.
									EnableAntiAlias(bPrevAa);
								}
									break;
								case DrawDataType.LineStripPrimitives:
								{
									bool bPrevAa = m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled;
									EnableAntiAlias(dd.LineAntiAliasing == LineAntialias.Normal);
									// Unlike the line list case, there is no cross-fallback here.
									// When fast vertices are supported, only FastPrimitiveVertices
									// is considered and a filled PrimitiveVertices array is
									// ignored. Textured vertices are never drawn as a strip.
									if(m_bFastVerticesSupported)
									{
										if(dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length > 1)
										{
											SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.LineStrip, dd.FastPrimitiveVertices,  true);
										}
									}
									else
									{
										if(dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 1)
										{
											SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.LineStrip, dd.PrimitiveVertices, true);
										}
									}
									
									EnableAntiAlias(bPrevAa);
								}
									break;
								case DrawDataType.Dots:
								{
									// A single point is enough for a point list, so the minimum
									// length is 1 rather than the 2 used for lines. The array is
									// chosen in the same order as in the line list case, and
									// anti-aliasing is not touched.
									if(m_bFastVerticesSupported && dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length > 0)
									{
										SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.PointList, dd.FastPrimitiveVertices, true);
									}
									else if (dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length > 0)
									{
										SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.PointList, dd.PrimitiveVertices, true);
									}
									else if (dd.TextureVertices != null && dd.TextureVertices.Length > 0)
									{
										SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.PointList, dd.TextureVertices, true);
									}
								}
									break;
								case DrawDataType.LinesDxLine:
								{
									// Draws separate segments with the shared m_dxLine object,
									// using width, pattern and pattern scale from the item.
									if(dd.DxLineVertices != null)
									{
										int nCount = dd.DxLineVertices.Length;
										m_dxLine.Width = dd.LineWidth;
										m_dxLine.Pattern = (int)dd.LinePattern;
										m_dxLine.PatternScale = (float)dd.LinePatternScale;
										// The line object's anti-aliasing follows the engine's
										// current state, not the item's LineAntiAliasing setting.
										m_dxLine.Antialias = (RawBool)(m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled);
										RawVector2[] sc_v2 = new RawVector2[2];
										// The item's single line colour is the default for every
										// segment; it is replaced per segment only when per-vertex
										// colours are given.
										ColorBGRA clrSc = new ColorBGRA(dd.LineColor.ToArgb());
										// must be called before using Line-object 
										m_dxLine.Begin();
										
										int nDelta = 2;
										if(dd.DxLineVerticesColors != null)
											nDelta = 1;
										
										// With per-vertex colours the step is 1, so each vertex
										// starts a segment to the next one and takes that vertex's
										// colour; without colours the step is 2, so vertices pair
										// into separate segments. The bound nCount-1 keeps
										// n+1 inside the array in both cases, e.g. 5 vertices with
										// step 1 draw segments 0-1 to 3-4, and 6 vertices with
										// step 2 draw 0-1, 2-3, 4-5.
										for(int n = 0; n < nCount-1; n+=nDelta)
										{
											sc_v2[0] = dd.DxLineVertices[n];
											sc_v2[1] = dd.DxLineVertices[n+1];
											if(dd.DxLineVerticesColors != null)
												clrSc = dd.DxLineVerticesColors[n];
											m_dxLine.Draw(sc_v2, clrSc);
										}
										// must be finalized using End()
										m_dxLine.End();
									}
								}
									break;
								case DrawDataType.LineStripDxLine:
								{
									// Draws the whole vertex array as one connected polyline in a
									// single Draw call, so 4 vertices give 3 joined segments. The
									// colour is the same for all of them.
									if(dd.DxLineVertices != null && dd.DxLineVertices.Length > 1)
									{
										m_dxLine.Width = dd.LineWidth;
										m_dxLine.Pattern = (int)dd.LinePattern;
										m_dxLine.PatternScale = (float)dd.LinePatternScale;
										m_dxLine.Antialias = (RawBool)(m_AntiAliasState == RenderingEngineBase.AntialiasState.Enabled);
										// The BGRA colour is filled channel by channel from the
										// item's line colour, with alpha included.
										RawColorBGRA clr;
										clr = new RawColorBGRA();
										clr.A = (byte)dd.LineColor.A;
										clr.B = (byte)dd.LineColor.B;
										clr.G = (byte)dd.LineColor.G;
										clr.R = (byte)dd.LineColor.R;
										// must be called before using Line-object 
										m_dxLine.Begin();
										
										m_dxLine.Draw(dd.DxLineVertices, clr);
										// must be finalized using End()
										m_dxLine.End();
									}
								}
									break;
								case DrawDataType.TriangleListPrimitives:
								{
									// Triangle cases need at least three vertices. Fast vertices
									// are tried first here without checking
									// m_bFastVerticesSupported. In every branch, 16-bit indices
									// win over 32-bit ones, and with neither set the vertices are
									// drawn unindexed in array order.
									if(dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length >= 3)
									{
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dd.FastPrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dd.FastPrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleList, dd.FastPrimitiveVertices, true);
									}
									else if(dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length >= 3)
									{
										// The shared coloured declaration is replaced by one that
										// reads 12 bytes of transformed position followed by a
										// single float, fed through the colour usage instead of a
										// packed colour.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											if(m_vdColored2DVertex != null)
												m_vdColored2DVertex.Dispose();
											m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, new[]
											                                            {
											                                            	new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
											                                            	new VertexElement(0, 12, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
											                                            	VertexElement.VertexDeclarationEnd
											                                            }
											                                           );
										}
										
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dd.PrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dd.PrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleList, dd.PrimitiveVertices, true);
										
										// Disposes the temporary declaration and rebuilds
										// m_vdColored2DVertex from the standard
										// Colored2DVertexDirectX layout, so later coloured draws
										// get the usual format.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											m_vdColored2DVertex.Dispose();
											m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, Colored2DVertexDirectX.VertexElements);
									}
									}
									else if(dd.FastPalettedPrimitiveVertices != null && dd.FastPalettedPrimitiveVertices.Length >= 3)
									{
										// Paletted fast vertices are the last choice and are drawn
										// only when neither coloured array has three or more
										// vertices.
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dd.FastPalettedPrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, uint>(PrimitiveType.TriangleList, dd.FastPalettedPrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<FastPaletted2DVertexDirectX>(PrimitiveType.TriangleList, dd.FastPalettedPrimitiveVertices, true);
									}
								}
									break;
								case DrawDataType.TriangleStripPrimitives:
								{
									if(dd.FastPrimitiveVertices != null && dd.FastPrimitiveVertices.Length >= 3)
									{
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, ushort>(PrimitiveType.TriangleStrip, dd.FastPrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<FastColored2DVertexDirectX, uint>(PrimitiveType.TriangleStrip, dd.FastPrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<FastColored2DVertexDirectX>(PrimitiveType.TriangleStrip, dd.FastPrimitiveVertices, true);
									}
									else if(dd.PrimitiveVertices != null && dd.PrimitiveVertices.Length >= 3)
									{
										// This builds the same temporary float-colour layout as
										// the triangle list case. Here it is also set on the
										// device right away.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											if(m_vdColored2DVertex != null)
												m_vdColored2DVertex.Dispose();
											m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, new[]
											                                            {
											                                            	new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.PositionTransformed, 0),
											                                            	new VertexElement(0, 12, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.Color, 0),
											                                            	VertexElement.VertexDeclarationEnd
											                                            }
											                                           );
											m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
										}
										
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, ushort>(PrimitiveType.TriangleStrip, dd.PrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<Colored2DVertexDirectX, uint>(PrimitiveType.TriangleStrip, dd.PrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<Colored2DVertexDirectX>(PrimitiveType.TriangleStrip, dd.PrimitiveVertices, true);
										
										// Puts back the standard coloured layout in the shared
										// field after the strip is drawn.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											m_vdColored2DVertex.Dispose();
											m_vdColored2DVertex = new VertexDeclaration(m_dxDevice, Colored2DVertexDirectX.VertexElements);
										}
									}
									else if(dd.FastPalettedPrimitiveVertices != null && dd.FastPalettedPrimitiveVertices.Length >= 3)
									{
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, ushort>(PrimitiveType.TriangleStrip, dd.FastPalettedPrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, uint>(PrimitiveType.TriangleStrip, dd.FastPalettedPrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<FastPaletted2DVertexDirectX>(PrimitiveType.TriangleStrip, dd.FastPalettedPrimitiveVertices, true);
									}
								}
									break;
								case DrawDataType.TexturedTriangleListPrimitives:
								{
									// The texture is bound only when it exists and has not been
									// disposed; it is cast to TextureUV to reach its Direct3D
									// texture for stage 0.
									if(dd.TextureVertices != null &&
									   dd.TextureVertices.Length >= 3 &&
									   dd.Texture != null &&
									   !dd.Texture.IsDisposed)
									{
										m_dxDevice.SetTexture(0, (dd.Texture as TextureUV).m_texture);
										// Setting the fixed vertex format replaces the device's
										// current vertex declaration. That is why the shared
										// coloured declaration is set again after drawing.
										m_dxDevice.VertexFormat = TransformedColoredTextured.Format;
										
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, ushort>(PrimitiveType.TriangleList, dd.TextureVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, uint>(PrimitiveType.TriangleList, dd.TextureVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.TriangleList, dd.TextureVertices, true);
										
										m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
										// Unbinds the texture so the next untextured draw does not
										// sample it.
										m_dxDevice.SetTexture(0, null);
									}
									else if(dd.TextureVertices != null && dd.TextureVertices.Length >= 3)
									{
										// With no usable texture, the same textured vertices are
										// still drawn, but no texture is bound by this call.
										m_dxDevice.VertexFormat = TransformedColoredTextured.Format;
										
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, ushort>(PrimitiveType.TriangleList, dd.TextureVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<TransformedColoredTextured, uint>(PrimitiveType.TriangleList, dd.TextureVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<TransformedColoredTextured>(PrimitiveType.TriangleList, dd.TextureVertices, true);
										
										m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
									}
								}
									break;
								case DrawDataType.TriangleListPrimitivesValue:
								{
									// Paletted vertices take priority here, and the not-coloured
									// array is used only when they are missing or too short.
									if(dd.FastPalettedPrimitiveVertices != null && dd.FastPalettedPrimitiveVertices.Length >= 3)
									{
										// The temporary layout reads an untransformed two-float
										// position followed by one float in the point-size slot.
										// The fixed format is set first and the declaration after
										// it, so the custom declaration is the one in effect.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											if(m_vdPalettedFastColored2DVertex != null)
												m_vdPalettedFastColored2DVertex.Dispose();
											m_vdPalettedFastColored2DVertex = new VertexDeclaration(m_dxDevice, new[]
											                                                        {
											                                                        	new VertexElement(0, 0, DeclarationType.Float2, DeclarationMethod.Default, DeclarationUsage.Position, 0),
											                                                        	new VertexElement(0, 8, DeclarationType.Float1, DeclarationMethod.Default, DeclarationUsage.PointSize, 0),
											                                                        	VertexElement.VertexDeclarationEnd
											                                                        }
											                                                       );
											m_dxDevice.VertexFormat = NotColored2DVertexDirectX.Format;
											m_dxDevice.VertexDeclaration = m_vdPalettedFastColored2DVertex;
										}
										
										// When not-coloured vertices are also present, they are
										// drawn with the 32-bit indices instead of the paletted
										// vertices, and Indices16 is not checked on this path.
										if (dd.NotColoredPrimitiveVertices != null)
										{
											SlicingDrawIndexedUserPrimitives<NotColored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dd.NotColoredPrimitiveVertices, dd.Indices32);
										}
										else
										{
											if(dd.Indices16 != null)
												SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dd.FastPalettedPrimitiveVertices, dd.Indices16);
											else if(dd.Indices32 != null)
												SlicingDrawIndexedUserPrimitives<FastPaletted2DVertexDirectX, uint>(PrimitiveType.TriangleList, dd.FastPalettedPrimitiveVertices, dd.Indices32);
											else
												SlicingDrawUserPrimitives<FastPaletted2DVertexDirectX>(PrimitiveType.TriangleList, dd.FastPalettedPrimitiveVertices, true);
										}
										
										// Rebuilds m_vdPalettedFastColored2DVertex from the
										// standard FastPaletted2DVertexDirectX layout after
										// drawing.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											m_vdPalettedFastColored2DVertex.Dispose();
											m_vdPalettedFastColored2DVertex = new VertexDeclaration(m_dxDevice, FastPaletted2DVertexDirectX.VertexElements);
										}
									}
									else if(dd.NotColoredPrimitiveVertices != null && dd.NotColoredPrimitiveVertices.Length >= 3)
									{
										// This position-only declaration is created once and kept
										// in its field. It is not disposed and rebuilt per call
										// like the other temporary layouts.
										if(m_IsPrimitiveVerticesPalettedByValue)
										{
											if (m_vdNotColored2DVertexNotTransformed == null)
												m_vdNotColored2DVertexNotTransformed = new VertexDeclaration(m_dxDevice, new[]
											                                                   {
											                                                   	new VertexElement(0, 0, DeclarationType.Float3, DeclarationMethod.Default, DeclarationUsage.Position, 0),
											                                                   	VertexElement.VertexDeclarationEnd
											                                                   }
											                                                  );
											
											m_dxDevice.VertexDeclaration = m_vdNotColored2DVertexNotTransformed;
										}
										
										if(dd.Indices16 != null)
											SlicingDrawIndexedUserPrimitives<NotColored2DVertexDirectX, ushort>(PrimitiveType.TriangleList, dd.NotColoredPrimitiveVertices, dd.Indices16);
										else if(dd.Indices32 != null)
											SlicingDrawIndexedUserPrimitives<NotColored2DVertexDirectX, uint>(PrimitiveType.TriangleList, dd.NotColoredPrimitiveVertices, dd.Indices32);
										else
											SlicingDrawUserPrimitives<NotColored2DVertexDirectX>(PrimitiveType.TriangleList, dd.NotColoredPrimitiveVertices, true);
									}
								}
									break;
							}
						}
						catch(System.Exception)
						{
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws 3D data. It returns without effect when there is no device or the object is not
		/// DrawData3DDirectX.
		/// </summary>
		public override void DrawWith3DDrawData(DrawData drawData)
		{
			if(m_dxDevice == null)
				return;
			
			DrawData3DDirectX dd3d = drawData as DrawData3DDirectX;
			if(dd3d == null)
			{
				return;
			}
			
			// The second argument to the inner routine is true only when no instance positions are
			// set.
			if(dd3d.Instance3DPos == null)
			{
				// Simple non-looping drawing
				DrawWith3DDrawDataInner(dd3d, true);
			}
			else
			{
				DrawWith3DDrawDataInner(dd3d, false);
			}
		}
		#endregion
	}
}
