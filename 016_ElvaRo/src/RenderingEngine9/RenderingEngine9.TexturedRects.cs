/*
 * Builds Direct3D 9 geometry for textured and solid-colour rectangles and either draws it at once
 * or returns it as reusable draw data. The rectangle-based DrawRotatedTexturedRect turns a target
 * rectangle into a centre anchor, location and size, trims off-screen whole tiles for the Tile
 * layout, and then calls the anchor-based overload. That overload binds the texture, picks one of
 * four fill layouts, rotates the corner positions about the location, and sends pre-transformed
 * vertices to the device. It then resets the vertex declaration and unbinds the texture for later
 * colour drawing. ShiftDrawData2D and MakeRectListDrawData instead produce DrawDataDirectX objects
 * holding vertex arrays for a later draw.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SharpDX.Direct3D9;
using SharpDX.DXGI;
using D3D = SharpDX.Direct3D9;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using TextureAddress = SharpDX.Direct3D9.TextureAddress;

namespace ElvaRo.RenderingEngine9
{
	internal partial class RenderingEngine9 : RenderingEngineBase
	{
		#region Coordinates and coordinate transformation objects (DirectX 9)

		/// <summary>
		/// Draws a textured rectangle which texture can be tiled if coord width and height is larger than that of the picture.
		/// Actual size of the picture is known by the rendering engine. It is also cached to graphics memory usually. 
		/// Texture rectangle is rotated around the given location.
		/// </summary>
		/// <param name="textureID">Texture ID</param>
		/// <param name="bitmapTintColor">background color. You can use semi. transparent colors. Drawing the rectangle multiple times
		/// with background images having alpha channel will act as a light source effect combining bgColor and texel value.</param>
		/// <param name="angle">rotating angle in clock-wise direction (-180...180)</param>
		public override bool DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, int textureID, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
		{
			// The result stays false only on the early exit below; once drawing starts, each
			// layout branch leaves it true except the Tile branch, which returns false by itself
			// when there is nothing to tile.
			bool bOK = false;
			if (textureID < 0 || m_dxDevice == null)
				return bOK;
			bOK = true;

			// Alpha blending is switched on so that a semi-transparent tint colour and texture
			// alpha both blend with what is already on screen.
			m_dxDevice.SetRenderState(D3D.RenderState.AlphaBlendEnable, true);

			float fWidth = size.Width;
			float fHeight = size.Height;
			// Degrees become radians, and the sign flip turns the caller's clockwise angle into
			// the rotation RotationZ applies; for example, angle 90 gives -PI/2.
			float fAngleInRad = (float)(System.Math.PI / 180.0 * (-angle));
			SharpDX.Vector2 ptCenter = new SharpDX.Vector2(location.X, location.Y);

			// The texture entry carries the device texture and m_fU/m_fV, the largest texture
			// coordinates the image fills, which stay below 1 when the image sits inside a larger
			// power-of-two texture.
			TextureUV uvTemp = m_TextureUVContainer.GetItem(textureID) as TextureUV;
			m_dxDevice.SetTexture(0, uvTemp.m_texture);
			// PositionRhw marks the vertices as already in screen pixels, so no world, view or
			// projection transform is applied to them.
			m_dxDevice.VertexFormat = D3D.VertexFormat.PositionRhw | D3D.VertexFormat.Diffuse | D3D.VertexFormat.Texture1;
			TransformedColoredTextured[] arrayOfVertecies = null;

			float fImageWidth = srcImageWidth;
			float fImageHeight = srcImageHeight;
			int iDrawPrimCount = 0;
			// Every vertex built below gets this packed ARGB tint as its diffuse colour, and the
			// texture is modulated by it.
			int iTintColor = bitmapTintColor.ToArgb();

			// A negative inset is clamped to zero; only the Center layout uses the inset.
			if (borderInset < 0)
				borderInset = 0;

			switch (layout)
			{
				case BitmapFillLayout.Center:
					{ // ---------------------------------- Center layout ----------------------------------
						// The quad is the smaller of image and target on each axis, so the image
						// is never stretched. Example: a 200x100 image in a 150x300 target gives a
						// 150x100 quad.
						float w = Math.Min(fImageWidth, fWidth);
						float h = Math.Min(fImageHeight, fHeight);

						SharpDX.Vector2[] arrayOfOriginalPositions = new SharpDX.Vector2[4];
						// Corners run top-left, top-right, bottom-right, bottom-left relative to
						// the anchor, where anchor (0.5, 0.5) centres the quad on the location;
						// the inset pulls each edge inward.
						arrayOfOriginalPositions[0].X = (-anchor.X) * w + borderInset;
						arrayOfOriginalPositions[0].Y = (-anchor.Y) * h + borderInset;

						arrayOfOriginalPositions[1].X = (1.0f - anchor.X) * w - borderInset;
						arrayOfOriginalPositions[1].Y = (-anchor.Y) * h + borderInset;

						arrayOfOriginalPositions[2].X = (1.0f - anchor.X) * w - borderInset;
						arrayOfOriginalPositions[2].Y = (1.0f - anchor.Y) * h - borderInset;

						arrayOfOriginalPositions[3].X = (-anchor.X) * w + borderInset;
						arrayOfOriginalPositions[3].Y = (1.0f - anchor.Y) * h - borderInset;

						// Rotation happens about the origin, which is the anchor point, and the
						// translation then moves that point to location; the array is transformed
						// in place.
						SharpDX.Matrix m = SharpDX.Matrix.RotationZ(fAngleInRad) * SharpDX.Matrix.Translation(ptCenter.X, ptCenter.Y, 0);
						SharpDX.Vector2.TransformCoordinate(arrayOfOriginalPositions, ref m, arrayOfOriginalPositions);

						float fulb = 0.0f, fllb = uvTemp.m_fU, fvtb = 0.0f, fvbb = uvTemp.m_fV;

						// With non-power-of-two textures, the starting U and V are pushed inward
						// by the image's extent divided by its size plus one, so linear filtering
						// does not pick up texels beyond the image edge.
						if (!m_bRequirePowerOf2TextureSize)
						{	// Compensate for the fact that textutres are really not in the middle of the power-of-two sized texture....
							// Some copmuters allow NPOT textures and then this should make sure that linear filter does not make texture to look fuzzy on borders...
							if (fllb != 1.0f)
								fulb = (fllb / (float)(srcImageWidth + 1.0f));
							if (fvbb != 1.0f)
								fvtb = (fvbb / (float)(srcImageHeight + 1.0f));
						}
						// When the target is narrower than the image, equal margins are cut from
						// both sides. Example: image 200, target 150, m_fU 1 gives U from 0.125 to
						// 0.875, the middle 150 pixels; this replaces any inward shift set above.
						if (fWidth < fImageWidth)
						{
							fulb = uvTemp.m_fU * (fImageWidth - fWidth) / (2.0f * fImageWidth);
							fllb = uvTemp.m_fU - fulb;
						}
						if (fHeight < fImageHeight)
						{
							fvtb = uvTemp.m_fV * (fImageHeight - fHeight) / (2.0f * fImageHeight);
							fvbb = uvTemp.m_fV - fvtb;
						}

						iDrawPrimCount = 2;
						// Strip order is top-left, top-right, bottom-left, bottom-right, which
						// makes two triangles, and the 0.5 subtraction is the Direct3D 9
						// half-pixel offset that lines texels up with pixels.
						arrayOfVertecies = new TransformedColoredTextured[4];
						arrayOfVertecies[0] = new TransformedColoredTextured((arrayOfOriginalPositions[0].X - 0.5f), (arrayOfOriginalPositions[0].Y - 0.5f), 0.0f, 1.0f, iTintColor, fulb, fvtb);
						arrayOfVertecies[2] = new TransformedColoredTextured((arrayOfOriginalPositions[3].X - 0.5f), (arrayOfOriginalPositions[3].Y - 0.5f), 0.0f, 1.0f, iTintColor, fulb, fvbb);
						arrayOfVertecies[1] = new TransformedColoredTextured((arrayOfOriginalPositions[1].X - 0.5f), (arrayOfOriginalPositions[1].Y - 0.5f), 0.0f, 1.0f, iTintColor, fllb, fvtb);
						arrayOfVertecies[3] = new TransformedColoredTextured((arrayOfOriginalPositions[2].X - 0.5f), (arrayOfOriginalPositions[2].Y - 0.5f), 0.0f, 1.0f, iTintColor, fllb, fvbb);

						m_dxDevice.DrawUserPrimitives<TransformedColoredTextured>(D3D.PrimitiveType.TriangleStrip, iDrawPrimCount, arrayOfVertecies); break; }
				case BitmapFillLayout.Stretch:
					{ // --------------------------------------- Stretch layout ---------------------------------

						// Same anchor-relative corners as Center, but using the full target size
						// so that the whole texture range is stretched over it.
						SharpDX.Vector2[] arrayOfOriginalPositions = new SharpDX.Vector2[4];
						arrayOfOriginalPositions[0].X = (-anchor.X) * fWidth;
						arrayOfOriginalPositions[0].Y = (-anchor.Y) * fHeight;

						arrayOfOriginalPositions[1].X = (1.0f - anchor.X) * fWidth;
						arrayOfOriginalPositions[1].Y = (-anchor.Y) * fHeight;

						arrayOfOriginalPositions[2].X = (1.0f - anchor.X) * fWidth;
						arrayOfOriginalPositions[2].Y = (1.0f - anchor.Y) * fHeight;

						arrayOfOriginalPositions[3].X = (-anchor.X) * fWidth;
						arrayOfOriginalPositions[3].Y = (1.0f - anchor.Y) * fHeight;

						float fulx = 0.0f, fuly = 0.0f, fllx = uvTemp.m_fU, flly = uvTemp.m_fV;
						TextureAddress taU = TextureAddress.Wrap;
						TextureAddress taV = TextureAddress.Wrap;
						bool bFixWraping = false;
						// Sampler address modes are read back only on a Direct3D Ex device;
						// otherwise Wrap is assumed as the value to restore.
						if (m_bDirect3DIsEx)
						{
							taU = (TextureAddress)(m_dxDevice.GetSamplerState(0, D3D.SamplerState.AddressU));
							taV = (TextureAddress)(m_dxDevice.GetSamplerState(0, D3D.SamplerState.AddressV));
						}

						// An unrotated quad that reaches more than one back-buffer width and
						// height past every screen edge is replaced by a quad covering only the
						// back buffer inside the margins. The test uses the anchor-relative
						// corners from above, before translation.
						if (angle == 0 && arrayOfOriginalPositions[0].X < -m_iBackBufferW && m_iBackBufferW * 2 < arrayOfOriginalPositions[2].X && arrayOfOriginalPositions[0].Y < -m_iBackBufferH && m_iBackBufferH * 2 < arrayOfOriginalPositions[2].Y)
						{
							float fOrigX = location.X - fWidth / 2;
							float fOrigY = location.Y - fHeight / 2;
							arrayOfOriginalPositions[0].X = m_iMarginLeft;
							arrayOfOriginalPositions[0].Y = m_iMarginTop;
							arrayOfOriginalPositions[1].X = m_iBackBufferW - m_iMarginRight;
							arrayOfOriginalPositions[1].Y = m_iMarginTop;
							arrayOfOriginalPositions[2].X = m_iBackBufferW - m_iMarginRight;
							arrayOfOriginalPositions[2].Y = m_iBackBufferH - m_iMarginBottom;
							arrayOfOriginalPositions[3].X = m_iMarginLeft;
							arrayOfOriginalPositions[3].Y = m_iBackBufferH - m_iMarginBottom;

							// The texture coordinates become the visible slice as a fraction of
							// the target. Example: width 10000 centred at x 500 gives fOrigX
							// -4500; with left margin 0 and a 1000-pixel back buffer, U runs from
							// 0.45 to 0.55.
							fulx = (m_iMarginLeft - fOrigX) / fWidth;
							fuly = (m_iMarginTop - fOrigY) / fHeight;
							fllx = fulx + (m_iBackBufferW - (m_iMarginLeft + m_iMarginRight)) / fWidth;
							flly = fuly + (m_iBackBufferH - (m_iMarginTop + m_iMarginBottom)) / fHeight;

							// The replacement corners are already in screen coordinates, so the
							// translation is cancelled; Border addressing keeps coordinates that
							// fall past the texture edge from repeating.
							ptCenter = new SharpDX.Vector2(0.0f, 0.0f);
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressU, TextureAddress.Border);
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressV, TextureAddress.Border);
							bFixWraping = true;
						}

						SharpDX.Matrix m = SharpDX.Matrix.RotationZ(fAngleInRad) * SharpDX.Matrix.Translation(ptCenter.X, ptCenter.Y, 0);
						SharpDX.Vector2.TransformCoordinate(arrayOfOriginalPositions, ref m, arrayOfOriginalPositions);

						iDrawPrimCount = 2;
						arrayOfVertecies = new TransformedColoredTextured[4];
						// Strip order here is bottom-left, top-left, bottom-right, top-right; no
						// half-pixel offset is applied in this layout.
						arrayOfVertecies[1] = new TransformedColoredTextured(arrayOfOriginalPositions[0].X, arrayOfOriginalPositions[0].Y, 0.0f, 1.0f, iTintColor, fulx, fuly);
						arrayOfVertecies[0] = new TransformedColoredTextured(arrayOfOriginalPositions[3].X, arrayOfOriginalPositions[3].Y, 0.0f, 1.0f, iTintColor, fulx, flly);
						arrayOfVertecies[3] = new TransformedColoredTextured(arrayOfOriginalPositions[1].X, arrayOfOriginalPositions[1].Y, 0.0f, 1.0f, iTintColor, fllx, fuly);
						arrayOfVertecies[2] = new TransformedColoredTextured(arrayOfOriginalPositions[2].X, arrayOfOriginalPositions[2].Y, 0.0f, 1.0f, iTintColor, fllx, flly);

						m_dxDevice.DrawUserPrimitives<TransformedColoredTextured>(D3D.PrimitiveType.TriangleStrip, iDrawPrimCount, arrayOfVertecies);
						// The address modes are put back only when the enlarged-quad case changed
						// them.
						if (bFixWraping)
						{
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressU, taU);
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressV, taV);
						}
						break; }
				case BitmapFillLayout.Tile:
					{ // ---------------------------------- Tile layout ------------------------------------

						// Tile counts round up, so a partly covered last row or column still
						// counts. Example: width 250 with a 100-pixel image gives 3 columns; a
						// zero image size leaves the count at 1.
						int iHorizDraws = 1;
						if (srcImageWidth > 0)
							iHorizDraws = (int)Math.Ceiling(fWidth / srcImageWidth);

						int iVertDraws = 1;
						if (srcImageHeight > 0)
							iVertDraws = (int)Math.Ceiling(fHeight / srcImageHeight);

						// Each tile takes two triangles, and the position array holds four corners
						// per tile for the rotated path.
						iDrawPrimCount = iVertDraws * iHorizDraws * 2;
						int iPrimCount = iHorizDraws * iVertDraws;
						SharpDX.Vector2[] arrayOfOriginalPositions = new SharpDX.Vector2[4 * Math.Max(iPrimCount, 0)];

						int iVertexCount = 0;

						// A zero or negative target size gives zero tiles; the texture is unbound
						// and false is returned before any draw, so the vertex declaration below
						// is not reset on this path.
						if (iDrawPrimCount < 1)
						{
							m_dxDevice.SetTexture(0, null);
							return false;
						}

						// Starting corner relative to the anchor, shifted half a pixel.
						float fsx = (-anchor.X) * fWidth + 0.5f; ;
						float fsy = (-anchor.Y) * fHeight + 0.5f; ;

						TextureAddress taU = TextureAddress.Wrap;
						TextureAddress taV = TextureAddress.Wrap;
						if (m_bDirect3DIsEx)
						{
							taU = (TextureAddress)(m_dxDevice.GetSamplerState(0, D3D.SamplerState.AddressU));
							taV = (TextureAddress)(m_dxDevice.GetSamplerState(0, D3D.SamplerState.AddressV));
						}

						if (angle != 0)
						{
							arrayOfVertecies = new TransformedColoredTextured[iDrawPrimCount * 3];
							int iArrayOfVerticesIndex = 0;

							float fizx, fizy, fise, fiye, fihx, fihy, fire, fibe;
							// Per-tile texture range; fur and fvb are overwritten per tile, while
							// fuw and fvt keep any non-power-of-two inward shift.
							float fuw = 0, fur = uvTemp.m_fU, fvt = 0, fvb = uvTemp.m_fV;
							if (!m_bRequirePowerOf2TextureSize)
							{    // Compensate for the fact that textures are really not in the middle of the power-of-two sized texture....
								// Some computers allow NPOT textures and then this should make sure that linear filter does not make texture to look fuzzy on borders...
								if (fur != 1.0f)
									fuw = (fur / (float)(srcImageWidth + 1.0f));
								if (fvb != 1.0f)
									fvt = (fvb / (float)(srcImageHeight + 1.0f));
							}

							// The outer loop walks columns, stepping X by the image width, and the
							// inner loop walks rows, stepping Y by the image height, despite the
							// loop variable names.
							for (int ry = 0; ry < iHorizDraws; ry++)
							{
								for (int rx = 0; rx < iVertDraws; rx++)
								{
									fizx = fsx + srcImageWidth * ry;
									fizy = fsy + srcImageHeight * rx;
									// The last column ends at the target's right edge, and its U
									// is scaled to the covered part. Example: width 250, image
									// 100, last column from 200 to 250 gives fur = m_fU * 0.5.
									if (ry == iHorizDraws - 1)
									{
										fise = fsx + fWidth;
										fur = uvTemp.m_fU * (fise - fizx) / srcImageWidth;
									}
									else
									{
										fise = fizx + srcImageWidth;
										fur = uvTemp.m_fU;
									}
									// Same truncation for the bottom row, scaling V to the part of
									// the image still inside the target.
									if (rx == iVertDraws - 1)
									{
										fiye = fsy + fHeight;
										fvb = uvTemp.m_fV * (fiye - fizy) / srcImageHeight;
									}
									else
									{
										fiye = fizy + srcImageHeight;
										fvb = uvTemp.m_fV;
									}

									// Order: LeftTop, RightTop, RightBottom, LeftBottom
									fihx = fizy;
									fihy = fizx;
									fire = fise;
									fibe = fiye;
									// uvTemp.m_fU, uvTemp.m_fV are the maximum uv coords for each tile
									arrayOfOriginalPositions[iVertexCount].X = (int)fizx;
									arrayOfOriginalPositions[iVertexCount++].Y = (int)fizy;
									arrayOfOriginalPositions[iVertexCount].X = (int)fise;
									arrayOfOriginalPositions[iVertexCount++].Y = (int)fihx;
									arrayOfOriginalPositions[iVertexCount].X = (int)fire;
									arrayOfOriginalPositions[iVertexCount++].Y = (int)fibe;

									arrayOfOriginalPositions[iVertexCount].X = (int)fihy;
									arrayOfOriginalPositions[iVertexCount++].Y = (int)fiye;

									// 0
									arrayOfVertecies[iArrayOfVerticesIndex++] = new TransformedColoredTextured(-1.0f, -1.0f, 0.0f, 1.0f, iTintColor, fuw, fvt);
									// 1
									arrayOfVertecies[iArrayOfVerticesIndex++] = new TransformedColoredTextured(-1.0f, -1.0f, 0.0f, 1.0f, iTintColor, fur, fvt);
									// 2
									arrayOfVertecies[iArrayOfVerticesIndex++] = new TransformedColoredTextured(-1.0f, -1.0f, 0.0f, 1.0f, iTintColor, fuw, fvb);

									// 3
									arrayOfVertecies[iArrayOfVerticesIndex++] = new TransformedColoredTextured(-1.0f, -1.0f, 0.0f, 1.0f, iTintColor, fuw, fvb);
									// 4
									arrayOfVertecies[iArrayOfVerticesIndex++] = new TransformedColoredTextured(-1.0f, -1.0f, 0.0f, 1.0f, iTintColor, fur, fvt);
									// 5
									arrayOfVertecies[iArrayOfVerticesIndex++] = new TransformedColoredTextured(-1.0f, -1.0f, 0.0f, 1.0f, iTintColor, fur, fvb);
								}
							}

							// All tile corners are rotated together about the anchor and
							// translated to the location, so the tiled area turns as one piece.
							SharpDX.Matrix m = SharpDX.Matrix.RotationZ(fAngleInRad) * SharpDX.Matrix.Translation(ptCenter.X, ptCenter.Y, 0);
							SharpDX.Vector2.TransformCoordinate(arrayOfOriginalPositions, ref m, arrayOfOriginalPositions);


							iArrayOfVerticesIndex = 0;
							// Each tile's two triangles use corners 0, 1, 3 and 3, 1, 2, matching
							// the texture coordinate order set in the loop above.
							for (int i = 0; i < iPrimCount; i++)
							{
								arrayOfVertecies[iArrayOfVerticesIndex].X = arrayOfOriginalPositions[i * 4].X;
								arrayOfVertecies[iArrayOfVerticesIndex++].Y = arrayOfOriginalPositions[i * 4].Y;
								arrayOfVertecies[iArrayOfVerticesIndex].X = arrayOfOriginalPositions[i * 4 + 1].X;
								arrayOfVertecies[iArrayOfVerticesIndex++].Y = arrayOfOriginalPositions[i * 4 + 1].Y;
								arrayOfVertecies[iArrayOfVerticesIndex].X = arrayOfOriginalPositions[i * 4 + 3].X;
								arrayOfVertecies[iArrayOfVerticesIndex++].Y = arrayOfOriginalPositions[i * 4 + 3].Y;

								arrayOfVertecies[iArrayOfVerticesIndex].X = arrayOfOriginalPositions[i * 4 + 3].X;
								arrayOfVertecies[iArrayOfVerticesIndex++].Y = arrayOfOriginalPositions[i * 4 + 3].Y;
								arrayOfVertecies[iArrayOfVerticesIndex].X = arrayOfOriginalPositions[i * 4 + 1].X;
								arrayOfVertecies[iArrayOfVerticesIndex++].Y = arrayOfOriginalPositions[i * 4 + 1].Y;
								arrayOfVertecies[iArrayOfVerticesIndex].X = arrayOfOriginalPositions[i * 4 + 2].X;
								arrayOfVertecies[iArrayOfVerticesIndex++].Y = arrayOfOriginalPositions[i * 4 + 2].Y;
							}
							// Primitive count is the vertex count over three, which is one
							// triangle per three list entries.
							m_dxDevice.DrawUserPrimitives<TransformedColoredTextured>(D3D.PrimitiveType.TriangleList, arrayOfVertecies.Length / 3, arrayOfVertecies);

						}
						else
						{	// ANGLE 0
							// If no texture wrapping is needed then this approach will be MUCH faster than drawing using TriangleStrip per image...
							// Not minding texture wrapping this is almost exactly same as the TriangleStrip stuff in "else" section
							// Also handling GDI clipping when check if no angles chosen for TILE...
							RectangleRD rectGdi = GetClipRect();
							// The clip rectangle covers the target in screen pixels, one pixel up
							// and left of the first tile; it is intersected with any existing clip
							// so tiles never draw outside either.
							RectangleRD rectTexture = new RectangleRD((float)((int)(fsx + location.X - 1)), (float)((int)(fsy + location.Y - 1)), (float)((int)size.Width), (float)((int)size.Height));
							if (rectGdi != RectangleRD.Empty)
								rectTexture.Intersect(rectGdi);
							// An empty intersection means nothing is visible, so nothing is drawn
							// and the clip is left as it was.
							if (rectTexture != RectangleRD.Empty)
							{
								SetClipRect(rectTexture);

								// When wrapping is supported, one quad covers every tile, and Wrap
								// addressing repeats the texture by letting U and V reach the tile
								// counts.
								if (m_bSupportTextureWrappingWhenTiled)
								{
									arrayOfVertecies = new TransformedColoredTextured[6];
									for (int i = 0; i < 6; ++i)
										arrayOfVertecies[i].Rhw = 1;
									float x0 = (int)(fsx + location.X);
									float y0 = (int)(fsy + location.Y);
									// The quad ends on whole-tile multiples. Example: width 250
									// with a 100-pixel image gives x1 = x0 + 299.5 and u1 = 3, and
									// the clip rectangle set above trims the overrun to 250.
									float x1 = x0 + iHorizDraws * srcImageWidth - 0.5f;
									float y1 = y0 + iVertDraws * srcImageHeight - 0.5f;
									float u1 = iHorizDraws;
									float v1 = iVertDraws;
									// A target smaller than one image has fewer than one tile, so
									// the quad ends exactly at the target and U covers only that
									// fraction of the image.
									if (size.Width < srcImageWidth)
									{
										u1 = (size.Width / srcImageWidth);
										x1 = x0 + size.Width;
									}
									if (size.Height < srcImageHeight)
									{
										v1 = (size.Height / srcImageHeight);
										y1 = y0 + size.Height;
									}
									arrayOfVertecies[0].X = x0;
									arrayOfVertecies[0].Y = y0;
									arrayOfVertecies[0].Tu = 0;	// u0;
									arrayOfVertecies[0].Tv = 0; // v0;
									arrayOfVertecies[0].Color = iTintColor;

									arrayOfVertecies[1].X = x1;
									arrayOfVertecies[1].Y = y0;
									arrayOfVertecies[1].Tu = u1;
									arrayOfVertecies[1].Tv = 0; // v0;
									arrayOfVertecies[1].Color = iTintColor;

									arrayOfVertecies[2].X = x1;
									arrayOfVertecies[2].Y = y1;
									arrayOfVertecies[2].Tu = u1;
									arrayOfVertecies[2].Tv = v1;
									arrayOfVertecies[2].Color = iTintColor;

									// second triangle
									arrayOfVertecies[3].X = x0;
									arrayOfVertecies[3].Y = y0;
									arrayOfVertecies[3].Tu = 0;	// u0;
									arrayOfVertecies[3].Tv = 0; // v0;
									arrayOfVertecies[3].Color = iTintColor;

									arrayOfVertecies[4].X = x1;
									arrayOfVertecies[4].Y = y1;
									arrayOfVertecies[4].Tu = u1;
									arrayOfVertecies[4].Tv = v1;
									arrayOfVertecies[4].Color = iTintColor;

									arrayOfVertecies[5].X = x0;
									arrayOfVertecies[5].Y = y1;
									arrayOfVertecies[5].Tu = 0; // u0;
									arrayOfVertecies[5].Tv = v1;
									arrayOfVertecies[5].Color = iTintColor;
									m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressU, TextureAddress.Wrap);
									m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressV, TextureAddress.Wrap);
									m_dxDevice.DrawUserPrimitives<TransformedColoredTextured>(D3D.PrimitiveType.TriangleList, arrayOfVertecies.Length / 3, arrayOfVertecies);
								}
								else
								{
									// Without wrapping support, each tile is drawn as its own
									// two-triangle strip, starting at the half-pixel-shifted
									// origin.
									float fstx = (float)(int)(fsx + location.X) - 0.5f;
									float fsty = (float)(int)(fsy + location.Y) - 0.5f;
									arrayOfVertecies = new TransformedColoredTextured[4];
									iVertexCount = 2;

									iHorizDraws = (int)Math.Ceiling(fWidth / srcImageWidth);
									iVertDraws = (int)Math.Ceiling(fHeight / srcImageHeight);
									arrayOfVertecies = new TransformedColoredTextured[4];
									for (int i = 0; i < 4; i++)
									{
										arrayOfVertecies[i].Color = iTintColor;
										arrayOfVertecies[i].Rhw = 1;
										arrayOfVertecies[i].Z = 0;
									}
									float ftemp1 = 1.0f;
									float ftemp2 = 1.0f;
									// When textures must be power-of-two sized, the image fills
									// only part of the texture, and the helper returns the largest
									// U and V it covers; otherwise 1 covers the whole texture.
									if (m_bRequirePowerOf2TextureSize) // only newer PC's allow NPOT textures. In that case this is unnecessary...
									{
										TextureCoordinateMaxForNonPow2(srcImageWidth, srcImageHeight, out ftemp1, out ftemp2);
									}
									arrayOfVertecies[0].Tu = 0;
									arrayOfVertecies[0].Tv = 0;
									arrayOfVertecies[1].Tu = ftemp1;
									arrayOfVertecies[1].Tv = 0;
									arrayOfVertecies[2].Tu = 0;
									arrayOfVertecies[2].Tv = ftemp2;
									arrayOfVertecies[3].Tu = ftemp1;
									arrayOfVertecies[3].Tv = ftemp2;
									float fx = fstx;
									// Whole tiles are drawn even at the last row and column; the
									// clip rectangle set earlier cuts off the part outside the
									// target.
									for (int i = 0; i < iHorizDraws; i++)
									{
										float fxe = fx + srcImageWidth;
										arrayOfVertecies[0].X = fx;
										arrayOfVertecies[1].X = fxe;
										arrayOfVertecies[2].X = fx;
										arrayOfVertecies[3].X = fxe;
										float fy = fsty;
										for (int j = 0; j < iVertDraws; j++)
										{
											float fye = fy + srcImageHeight;
											arrayOfVertecies[0].Y = fy;
											arrayOfVertecies[1].Y = fy;
											arrayOfVertecies[2].Y = fye;
											arrayOfVertecies[3].Y = fye;
											// iVertexCount is 2 here, and it serves as the
											// primitive count: two triangles from the four-vertex
											// strip.
											m_dxDevice.DrawUserPrimitives<TransformedColoredTextured>(D3D.PrimitiveType.TriangleStrip, iVertexCount, arrayOfVertecies);
											fy += srcImageHeight;
										}
										fx += srcImageWidth;
									}
								}
								// The caller's clip rectangle is restored after the tiles, even
								// when it was empty.
								SetClipRect(rectGdi);
							}
						}
						//Reset the samplers back to initial.
						if (m_bDirect3DIsEx)
						{
							// On Direct3D Ex devices, the address modes read before tiling are
							// restored, since the wrapping path may have forced them to Wrap.
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressU, taU);
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressV, taV);
						}
						break; }
				case BitmapFillLayout.Fit:
					{ // ---------------------------------- Scale to keep aspect ratio ----------------------
						SharpDX.Vector2[] arrayOfOriginalPositions = new SharpDX.Vector2[4];
						arrayOfOriginalPositions[0].X = (-anchor.X) * fWidth;
						arrayOfOriginalPositions[0].Y = (-anchor.Y) * fHeight;

						arrayOfOriginalPositions[1].X = (1.0f - anchor.X) * fWidth;
						arrayOfOriginalPositions[1].Y = (-anchor.Y) * fHeight;

						arrayOfOriginalPositions[2].X = (1.0f - anchor.X) * fWidth;
						arrayOfOriginalPositions[2].Y = (1.0f - anchor.Y) * fHeight;

						arrayOfOriginalPositions[3].X = (-anchor.X) * fWidth;
						arrayOfOriginalPositions[3].Y = (1.0f - anchor.Y) * fHeight;

						// The full texture range starts out spanning the whole target, and the
						// helper then adjusts these four values by reference for the target size
						// and the texture entry's own image size.
						float fulx = 0.0f, fuly = 0.0f, fllx = uvTemp.m_fU, flly = uvTemp.m_fV;
						// ZoomToFit will change original texture coords to match target size
						UpdateTextureCoordinatesForFit(fWidth, fHeight,
								ref fulx, ref fuly, ref fllx, ref flly,
								uvTemp.m_iWidth, uvTemp.m_iHeight);

						TextureAddress taU = TextureAddress.Wrap;
						TextureAddress taV = TextureAddress.Wrap;
						int iSetRestore = 0; // NO NEED
						if (m_bDirect3DIsEx)
						{
							taU = (TextureAddress)(m_dxDevice.GetSamplerState(0, D3D.SamplerState.AddressU));
							taV = (TextureAddress)(m_dxDevice.GetSamplerState(0, D3D.SamplerState.AddressV));
						}

						SharpDX.Matrix m = SharpDX.Matrix.RotationZ(fAngleInRad) * SharpDX.Matrix.Translation(ptCenter.X, ptCenter.Y, 0);
						SharpDX.Vector2.TransformCoordinate(arrayOfOriginalPositions, ref m, arrayOfOriginalPositions);

						iDrawPrimCount = 2;
						arrayOfVertecies = new TransformedColoredTextured[4];
						arrayOfVertecies[1] = new TransformedColoredTextured(arrayOfOriginalPositions[0].X, arrayOfOriginalPositions[0].Y, 0.0f, 1.0f, iTintColor, fulx, fuly);
						arrayOfVertecies[0] = new TransformedColoredTextured(arrayOfOriginalPositions[3].X, arrayOfOriginalPositions[3].Y, 0.0f, 1.0f, iTintColor, fulx, flly);
						arrayOfVertecies[3] = new TransformedColoredTextured(arrayOfOriginalPositions[1].X, arrayOfOriginalPositions[1].Y, 0.0f, 1.0f, iTintColor, fllx, fuly);
						arrayOfVertecies[2] = new TransformedColoredTextured(arrayOfOriginalPositions[2].X, arrayOfOriginalPositions[2].Y, 0.0f, 1.0f, iTintColor, fllx, flly);

						m_dxDevice.DrawUserPrimitives<TransformedColoredTextured>(D3D.PrimitiveType.TriangleStrip, iDrawPrimCount, arrayOfVertecies);
						if (iSetRestore != 0)
						{
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressU, taU);
							m_dxDevice.SetSamplerState(0, D3D.SamplerState.AddressV, taV);
						}
						break; }
			}

			// The colour-vertex declaration is restored and the texture unbound, so later
			// untextured drawing starts from a known state.
			m_dxDevice.VertexDeclaration = m_vdColored2DVertex;
			m_dxDevice.SetTexture(0, null);
			return bOK;
		}

		#endregion

		/// <summary>
		/// Converts a target rectangle into the anchor form: a centre anchor, the rectangle's
		/// centre as location and its size, then forwards every other argument unchanged.
		/// </summary>
		public override bool DrawRotatedTexturedRect(RectangleRD rectVisible, RectangleRD rectTarget, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
		{
			PointFloat anchor = new PointFloat(0.5f, 0.5f);
			PointFloat location = new PointFloat(rectTarget.X + rectTarget.Width / 2, rectTarget.Y + rectTarget.Height / 2);
			SizeFloat size = new SizeFloat(rectTarget.Width, rectTarget.Height);
			if (layout == BitmapFillLayout.Tile)
			{
				// Avoid rendering un-visible content for improved performance!
				if (rectTarget.Left < -srcImageWidth || rectTarget.Top < -srcImageHeight || rectVisible.Right < rectTarget.Right - srcImageWidth || rectVisible.Bottom < rectTarget.Bottom - srcImageHeight)
				{	// If drawing needs to be cropped, tile drawing can be shortened to start exactly from visible on-screen location and end to exactly where it is no longer visible...
					float left = rectTarget.Left;
					float top = rectTarget.Top;
					float right = rectTarget.Right;
					float bottom = rectTarget.Bottom;
					if (left < rectVisible.Left - srcImageWidth)
					{	// Clip from left
						// Only whole tiles are removed, so the pattern stays aligned with the
						// uncropped target. Example: left -1050, visible left 0, image 100 removes
						// 10 tiles and leaves left at -50.
						left += (srcImageWidth * (int)(((rectVisible.Left - left) / srcImageWidth)));
					}
					if (top < rectVisible.Top - srcImageHeight)
					{	// Clip from top
						top += (srcImageHeight * (int)(((rectVisible.Top - top) / srcImageHeight)));
					}
					if (rectVisible.Right < right + srcImageWidth)
					{	// Clip from right
						// The right edge is pulled back by whole tiles beyond the visible edge.
						// Example: right 1500, visible right 800, image 100 removes 7 tiles,
						// giving 800; the guard keeps the quotient above -1, so truncation never
						// extends the edge.
						right -= (srcImageWidth * (int)(((right - rectVisible.Right) / srcImageWidth)));
					}
					if (rectVisible.Bottom < bottom + srcImageHeight)
					{	// ClipRect from bottom
						bottom -= (srcImageHeight * (int)(((bottom - rectVisible.Bottom) / srcImageHeight)));
					}
					// The new centre and size describe the cropped rectangle, and the centre
					// anchor above stays correct for it.
					location = new PointFloat(left + (right - left) / 2, top + (bottom - top) / 2);
					size = new SizeFloat(right - left, bottom - top);
				}
			}

			return DrawRotatedTexturedRect(anchor, location, size, texture, layout, srcImageWidth, srcImageHeight, bitmapTintColor, angle, borderInset);
		}

		/// <summary>
		/// Returns null for draw data that is not DirectX data or fails IsValid(false); otherwise
		/// the offset is applied to the object returned by Copy, so dd is not changed.
		/// </summary>
		public override DrawData ShiftDrawData2D(DrawData dd, float shiftX, float shiftY)
		{
			DrawDataDirectX dd2 = dd as DrawDataDirectX;
			if (dd2 == null)
				return null;
			if (!dd2.IsValid(false))
				return null;
			DrawDataDirectX dd3 = (DrawDataDirectX)dd2.Copy();
			// A zero offset skips the vertex walk and returns the copy as it is.
			if (shiftX != 0 || shiftY != 0)
				ShiftDrawDataXY(dd3, shiftX, shiftY);
			return dd3;
		}
		/// <summary>
		/// Only the first non-null vertex array is shifted, checked in the order fast vertices,
		/// primitive vertices, texture vertices, matching the one array a draw data object is
		/// expected to fill.
		/// </summary>
		void ShiftDrawDataXY(DrawDataDirectX dd, float shiftX, float shiftY)
		{
			if (dd.FastPrimitiveVertices != null)
			{
				int len = dd.FastPrimitiveVertices.Length;
				for (int i = 0; i < len; i++)
				{
					dd.FastPrimitiveVertices[i].X += shiftX;
					dd.FastPrimitiveVertices[i].Y += shiftY;
				}
			}
			else if (dd.PrimitiveVertices != null)
			{
				int len = dd.PrimitiveVertices.Length;
				for (int i = 0; i < len; i++)
				{
					dd.PrimitiveVertices[i].X += shiftX;
					dd.PrimitiveVertices[i].Y += shiftY;
				}
			}
			else if (dd.TextureVertices != null)
			{
				int len = dd.TextureVertices.Length;
				for (int i = 0; i < len; i++)
				{
					dd.TextureVertices[i].X += shiftX;
					dd.TextureVertices[i].Y += shiftY;
				}
			}
		}


		/// <summary>
		/// Builds a triangle list for all rectangles in one vertex array: two triangles per fill
		/// and, when borderWidth is positive, eight more forming four border strips inside each
		/// rectangle.
		/// </summary>
		public override DrawData MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor)
		{	// returns rectangle list
			DrawDataType dt = DrawDataType.TriangleListPrimitives;
			FastColored2DVertexDirectX[] arrayOfFastVertecies = null;
			int iRectCount = rectangles.Length;
			// Space is reserved for the worst case: 6 fill vertices per rectangle plus 24 per
			// rectangle for borders. Example: 3 bordered rectangles reserve 18 + 72 = 90 vertices.
			int iVertCount = iRectCount * 2 * 3;
			bool bAddBorder = false;
			if (borderWidth > 0)
			{
				bAddBorder = true;
				iVertCount += iRectCount * 4 * 2 * 3;
			}
			arrayOfFastVertecies = new FastColored2DVertexDirectX[iVertCount];

			int iColor = color.ToArgb();
			int iColor2 = colorGradient.ToArgb();
			if (gradientDirection == Direction.None)
				iColor2 = iColor;
			// Corner colours are iC1 top-left, iC2 bottom-left, iC3 top-right and iC4
			// bottom-right; directions not matched below keep this top-to-bottom arrangement.
			int iC1 = iColor;
			int iC2 = iColor2;
			int iC3 = iColor;
			int iC4 = iColor2;
			if (gradientDirection == Direction.Down || gradientDirection == Direction.Vertical)
			{
				iC1 = iColor;
				iC2 = iColor2;
				iC3 = iColor;
				iC4 = iColor2;
			}
			else if (gradientDirection == Direction.Up)
			{
				// Up swaps the two colours, so the gradient colour is at the top and the base
				// colour at the bottom.
				iC1 = iColor2;
				iC2 = iColor;
				iC3 = iColor2;
				iC4 = iColor;
			}
			else if (gradientDirection == Direction.Right || gradientDirection == Direction.Horizontal)
			{
				// Right and Horizontal put the base colour on the left corners and the gradient
				// colour on the right corners; Left reverses this.
				iC1 = iColor;
				iC2 = iColor;
				iC3 = iColor2;
				iC4 = iColor2;
			}
			else if (gradientDirection == Direction.Left)
			{
				iC1 = iColor2;
				iC2 = iColor2;
				iC3 = iColor;
				iC4 = iColor;
			}
			int k = 0;
			for (int i = 0; i < iRectCount; i++)
			{
				RectangleRD rect = rectangles[i];
				// Rectangles with zero width or height add no vertices; the array is trimmed to
				// the used length afterwards.
				if (rect.Width != 0 && rect.Height != 0)
				{
					// Fill triangles: top-left, top-right, bottom-left, then top-right,
					// bottom-right, bottom-left.
					arrayOfFastVertecies[k].X = rect.X;
					arrayOfFastVertecies[k].Y = rect.Y;
					arrayOfFastVertecies[k].Color = iC1;
					k++;
					arrayOfFastVertecies[k].X = rect.X + rect.Width;
					arrayOfFastVertecies[k].Y = rect.Y;
					arrayOfFastVertecies[k].Color = iC3;
					k++;
					arrayOfFastVertecies[k].X = rect.X;
					arrayOfFastVertecies[k].Y = rect.Y + rect.Height;
					arrayOfFastVertecies[k].Color = iC2;
					k++;

					arrayOfFastVertecies[k].X = rect.X + rect.Width;
					arrayOfFastVertecies[k].Y = rect.Y;
					arrayOfFastVertecies[k].Color = iC3;
					k++;
					arrayOfFastVertecies[k].X = rect.X + rect.Width;
					arrayOfFastVertecies[k].Y = rect.Y + rect.Height;
					arrayOfFastVertecies[k].Color = iC4;
					k++;
					arrayOfFastVertecies[k].X = rect.X;
					arrayOfFastVertecies[k].Y = rect.Y + rect.Height;
					arrayOfFastVertecies[k].Color = iC2;
					k++;

					if (bAddBorder)
					{
						int iCb = borderColor.ToArgb();
						// All 24 border vertices get the border colour before their positions are
						// written, since the position block below sets only X and Y.
						for (int pp = 0; pp < (2 * 4 * 3); pp++)
							arrayOfFastVertecies[k + pp].Color = iCb;
						{
							// Strips in order: top and bottom, each borderWidth tall at full
							// width; then left and right, borderWidth wide between them, so the
							// corners are not drawn twice.
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y;
							k++;
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;

							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;

							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height;
							k++;

							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height;
							k++;
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height;
							k++;

							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + borderWidth;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;

							arrayOfFastVertecies[k].X = rect.X + borderWidth;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + borderWidth;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;

							arrayOfFastVertecies[k].X = rect.X + rect.Width - borderWidth;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width - borderWidth;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;

							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;
							arrayOfFastVertecies[k].X = rect.X + rect.Width - borderWidth;
							arrayOfFastVertecies[k].Y = rect.Y + rect.Height - borderWidth;
							k++;
						}
					}
				}
			}
			// When no rectangle produced vertices, including an empty input array, null is
			// returned instead of empty draw data.
			if (0 < k)
			{
				// The array is trimmed to the vertices actually written, which differs from the
				// reserved size when rectangles were skipped.
				if (arrayOfFastVertecies.Length != k)
					Array.Resize(ref arrayOfFastVertecies, k);
				if (dt == DrawDataType.TriangleListPrimitives)
				{
					DrawDataDirectX m_drawDataLineFast = new DrawDataDirectX(this);
					m_drawDataLineFast.Type = DrawDataType.TriangleListPrimitives;
					// Devices without fast vertex support get the same triangles converted to the
					// regular vertex format.
					if (m_bFastVerticesSupported)
					{
						m_drawDataLineFast.FastPrimitiveVertices = arrayOfFastVertecies;
					}
					else
						m_drawDataLineFast.PrimitiveVertices = ConvertFastVerticesToVertices(arrayOfFastVertecies);
					return m_drawDataLineFast;
				}
			}
			return null;
		}

	} // class RenderingEngine9
} // namespace ElvaRo.RenderingEngine9
