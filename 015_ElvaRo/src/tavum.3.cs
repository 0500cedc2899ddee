/*
 * Draws textured quads with Direct3D 11 through SharpDX, and renders into textures sized to the
 * back buffer. The main fill routine turns an anchor, position, size, angle and fill mode into
 * vertex arrays. There are four fill modes: a clamped single tile, a stretched quad, a tiled grid,
 * and a quad whose texture coordinates come from a base-class helper. It wraps the vertices in a
 * tavuf primitive, submits it through rbery and rbhme, then resets the blend operation and unbinds
 * pixel shader slot 0. A rectangle overload trims whole tiles outside given bounds and then
 * delegates to that routine. The blit methods reuse cached primitives and call rbhzt on the old
 * texture id and rbhzq on the new one when the id changes.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using System;
using SamplerState = ElvaRo.RenderingDefinitions.SamplerState;

internal partial class tavum : RenderingEngineBase, tavwt
{
	/// <summary>
	/// Returns false when textureId is negative, rbfoz is null, the id does not resolve to a tavur,
	/// or the tiled mode yields no tiles; otherwise true. Each case rotates corners about the
	/// anchor-relative origin, then translates them to position.
	/// </summary>
	public override bool rbhnh(PointFloat anchor, PointFloat position, SizeFloat size, int textureId, tavwc fillMode, int tileWidth, int tileHeight, ColorRD color, double angleDegrees, float inset)
	{
		bool result = false;
		if (textureId < 0 || rbfoz == null)
		{
			return result;
		}
		result = true;
		float width = size.Width;
		float height = size.Height;
		// Converts degrees to radians with the sign flipped, so 90 degrees becomes about -1.5708
		// radians for Matrix.RotationZ.
		float angle = (float)(-0.017453292519943295 * angleDegrees);
		Vector2 center = new Vector2(position.X, position.Y);
		tavur texture = rbhoj.rbhzr(textureId) as tavur;
		if (texture == null)
		{
			return false;
		}
		tavsk[] vertices = null;
		float tileW = tileWidth;
		float tileH = tileHeight;
		int triangleCount = 0;
		int colorValue = color.rbhbh();
		// Only the rbgsk mode reads inset, which pulls all four quad edges inward by that many
		// units.
		if (inset < 0f)
		{
			inset = 0f;
		}
		switch (fillMode)
		{
		// Draws one tile no larger than tileWidth by tileHeight. For example, tileW 64, width 32
		// and anchor 0.5 give corners spanning x from -16 to 16 before inset and rotation.
		case tavwc.rbgsk:
		{
			float clampedWidth = Math.Min(tileW, width);
			float clampedHeight = Math.Min(tileH, height);
			Vector2[] corners = new Vector2[4];
			corners[0].X = (0f - anchor.X) * clampedWidth + inset;
			corners[0].Y = (0f - anchor.Y) * clampedHeight + inset;
			corners[1].X = (1f - anchor.X) * clampedWidth - inset;
			corners[1].Y = (0f - anchor.Y) * clampedHeight + inset;
			corners[2].X = (1f - anchor.X) * clampedWidth - inset;
			corners[2].Y = (1f - anchor.Y) * clampedHeight - inset;
			corners[3].X = (0f - anchor.X) * clampedWidth + inset;
			corners[3].Y = (1f - anchor.Y) * clampedHeight - inset;
			Matrix transform = Matrix.RotationZ(angle) * Matrix.Translation(center.X, center.Y, 0f);
			Vector2.TransformCoordinate(corners, ref transform, corners);
			float texLeft = 0f;
			float texRight = texture.rbiij;
			float texTop = 0f;
			float texBottom = texture.rbiik;
			// A texture extent other than 1 moves the left edge in by one texel-sized step: rbiij
			// 0.5 with tileWidth 63 gives texLeft 0.5/64, about 0.0078. The width check below may
			// overwrite this.
			if (texRight != 1f)
			{
				texLeft = texRight / (float)((double)tileWidth + 1.0);
			}
			if (texBottom != 1f)
			{
				texTop = texBottom / (float)((double)tileHeight + 1.0);
			}
			// A quad narrower than the tile crops the texture equally from both sides: rbiij 1,
			// tileW 64 and width 32 give texLeft 32/128 = 0.25 and texRight 0.75.
			if (width < tileW)
			{
				texLeft = texture.rbiij * (tileW - width) / (float)(2.0 * (double)tileW);
				texRight = texture.rbiij - texLeft;
			}
			if (height < tileH)
			{
				texTop = texture.rbiik * (tileH - height) / (float)(2.0 * (double)tileH);
				texBottom = texture.rbiik - texTop;
			}
			// rbfwe is a cached primitive for this mode. Its four-vertex array is only reallocated
			// when missing or the wrong length, and a reused primitive is passed through rbrfh
			// first.
			if (rbfwe == null)
			{
				rbfwe = new tavuf(this);
				rbfwe.rbfjp = new tavsk[4];
			}
			else
			{
				if (rbfwe.rbfjp == null || rbfwe.rbfjp.Length != 4)
				{
					rbfwe.rbfjp = new tavsk[4];
				}
				rbfwe.rbrfh();
			}
			rbfwe.rbeke = textureId;
			// In this branch rbhzq is called before submission and rbhzt right after it. The other
			// branches instead hand the new primitive to tawbn.rbgkz.
			rbhoj.rbhzq(textureId, 1);
			triangleCount = 2;
			vertices = rbfwe.rbfjp;
			// Vertices go top-left, top-right, bottom-left, bottom-right (corners 0, 1, 3, 2), so
			// the triangle strip's two triangles cover the quad.
			vertices[0] = new tavsk(corners[0].X, corners[0].Y, 0f, 1f, colorValue, texLeft, texTop);
			vertices[1] = new tavsk(corners[1].X, corners[1].Y, 0f, 1f, colorValue, texRight, texTop);
			vertices[2] = new tavsk(corners[3].X, corners[3].Y, 0f, 1f, colorValue, texLeft, texBottom);
			vertices[3] = new tavsk(corners[2].X, corners[2].Y, 0f, 1f, colorValue, texRight, texBottom);
			rbfwe.rbfkj = PrimitiveTopology.TriangleStrip;
			rbfwe.rbfkk = vertices.Length;
			rbfwe.rbfkm = 24;
			rbfwe.rbfjn = tavuf.ppejf.rbfjp;
			rbery(ref rbfwe, false);
			rbhme(rbfwe);
			rbhoj.rbhzt(textureId);
			break;
		}
		// Stretches the whole texture extent over the full size.
		case tavwc.rbgtq:
		{
			Vector2[] corners = new Vector2[4];
			corners[0].X = (0f - anchor.X) * width;
			corners[0].Y = (0f - anchor.Y) * height;
			corners[1].X = (1f - anchor.X) * width;
			corners[1].Y = (0f - anchor.Y) * height;
			corners[2].X = (1f - anchor.X) * width;
			corners[2].Y = (1f - anchor.Y) * height;
			corners[3].X = (0f - anchor.X) * width;
			corners[3].Y = (1f - anchor.Y) * height;
			float texLeft = 0f;
			float texTop = 0f;
			float texRight = texture.rbiij;
			float texBottom = texture.rbiik;
			// When the quad is unrotated and reaches more than a back buffer width and height past
			// every screen edge, it is replaced by the back buffer minus its margins. Texture
			// coordinates are then cut to the visible part. For example, width 4000 at position.X
			// 500 gives originX -1500, so with margin 0 texLeft is 1500/4000 = 0.375. Center
			// becomes zero because these corners are already in screen space.
			if (angle == 0f && corners[0].X < (float)(-m_iBackBufferW) && m_iBackBufferW * 2 < corners[2].X && corners[0].Y < (float)(-m_iBackBufferH) && m_iBackBufferH * 2 < corners[2].Y)
			{
				float originX = position.X - width / 2f;
				float originY = position.Y - height / 2f;
				corners[0].X = m_iMarginLeft;
				corners[0].Y = m_iMarginTop;
				corners[1].X = m_iBackBufferW - m_iMarginRight;
				corners[1].Y = m_iMarginTop;
				corners[2].X = m_iBackBufferW - m_iMarginRight;
				corners[2].Y = m_iBackBufferH - m_iMarginBottom;
				corners[3].X = m_iMarginLeft;
				corners[3].Y = m_iBackBufferH - m_iMarginBottom;
				texLeft = (m_iMarginLeft - originX) / width;
				texTop = (m_iMarginTop - originY) / height;
				texRight = texLeft + (float)(m_iBackBufferW - (m_iMarginLeft + m_iMarginRight)) / width;
				texBottom = texTop + (float)(m_iBackBufferH - (m_iMarginTop + m_iMarginBottom)) / height;
				center = new Vector2(0f, 0f);
				// Only this clipped case changes the stage 0 address modes, to rbgpo.
				rbqxo(0, SamplerState.AddressU, tavvd.rbgpo);
				rbqxo(0, SamplerState.AddressV, tavvd.rbgpo);
			}
			Matrix transform = Matrix.RotationZ(angle) * Matrix.Translation(center.X, center.Y, 0f);
			Vector2.TransformCoordinate(corners, ref transform, corners);
			triangleCount = 2;
			vertices = new tavsk[4];
			vertices[0] = new tavsk(corners[0].X, corners[0].Y, 0f, 1f, colorValue, texLeft, texTop);
			vertices[1] = new tavsk(corners[1].X, corners[1].Y, 0f, 1f, colorValue, texRight, texTop);
			vertices[2] = new tavsk(corners[3].X, corners[3].Y, 0f, 1f, colorValue, texLeft, texBottom);
			vertices[3] = new tavsk(corners[2].X, corners[2].Y, 0f, 1f, colorValue, texRight, texBottom);
			tavuf primitive = new tavuf(this);
			primitive.rbfjp = vertices;
			primitive.rbeke = textureId;
			rbhoj.rbhzq(textureId, 1);
			primitive.rbfkj = PrimitiveTopology.TriangleStrip;
			primitive.rbfkk = vertices.Length;
			primitive.rbfkm = 24;
			primitive.rbfjn = tavuf.ppejf.rbfjp;
			rbery(ref primitive, false);
			rbhme(primitive);
			tawbn.rbgkz(primitive);
			break;
		}
		case tavwc.rbgtr:
		{
			// The column count rounds up, so width 150 with tileWidth 64 gives 3 columns, the last
			// covering 22 units. A non-positive tile size leaves a single row or column.
			int columns = 1;
			if (tileWidth > 0)
			{
				columns = (int)Math.Ceiling((double)width / (double)tileWidth);
			}
			int rows = 1;
			if (tileHeight > 0)
			{
				rows = (int)Math.Ceiling((double)height / (double)tileHeight);
			}
			triangleCount = rows * columns * 2;
			int tileCount = columns * rows;
			Vector2[] tileCorners = new Vector2[4 * Math.Max(tileCount, 0)];
			int cornerIndex = 0;
			// A zero or negative size gives zero or negative rows or columns, and then nothing is
			// drawn.
			if (triangleCount < 1)
			{
				return false;
			}
			// Both start offsets get half a unit added; the unrotated path below truncates
			// positions built from them to whole numbers.
			float startX = (0f - anchor.X) * width + 0.5f;
			float startY = (0f - anchor.Y) * height + 0.5f;
			// A rotated grid cannot use one repeating quad, so each tile gets its own two
			// triangles (six vertices) in a triangle list.
			if (angleDegrees != 0.0)
			{
				vertices = new tavsk[triangleCount * 3];
				int vertexIndex = 0;
				float texLeft = 0f;
				float texRight = texture.rbiij;
				float texTop = 0f;
				float texBottom = texture.rbiik;
				// Same left and top texel inset as in the single-tile mode, applied to every tile.
				if (texRight != 1f)
				{
					texLeft = texRight / (float)((double)tileWidth + 1.0);
				}
				if (texBottom != 1f)
				{
					texTop = texBottom / (float)((double)tileHeight + 1.0);
				}
				// Corners and vertices are both written column by column, then row by row. Tile n
				// therefore owns corners 4n to 4n+3 and vertices 6n to 6n+5, which the copy loop
				// below relies on.
				for (int column = 0; column < columns; column++)
				{
					for (int row = 0; row < rows; row++)
					{
						float left = startX + tileW * (float)column;
						float top = startY + tileH * (float)row;
						float right;
						// The last column ends exactly at the full width and scales texRight to
						// its partial size. With startX 0, width 150 and tileW 64, it spans 128 to
						// 150, so texRight is rbiij times 22/64.
						if (column == columns - 1)
						{
							right = startX + width;
							texRight = texture.rbiij * (right - left) / tileW;
						}
						else
						{
							right = left + tileW;
							texRight = texture.rbiij;
						}
						float bottom;
						if (row == rows - 1)
						{
							bottom = startY + height;
							texBottom = texture.rbiik * (bottom - top) / tileH;
						}
						else
						{
							bottom = top + tileH;
							texBottom = texture.rbiik;
						}
						// Tile corners are truncated to whole numbers before rotation.
						tileCorners[cornerIndex].X = (int)left;
						tileCorners[cornerIndex++].Y = (int)top;
						tileCorners[cornerIndex].X = (int)right;
						tileCorners[cornerIndex++].Y = (int)top;
						tileCorners[cornerIndex].X = (int)right;
						tileCorners[cornerIndex++].Y = (int)bottom;
						tileCorners[cornerIndex].X = (int)left;
						tileCorners[cornerIndex++].Y = (int)bottom;
						// Positions are placeholders here and get filled after rotation. The
						// texture coordinates follow the triangle order top-left, top-right,
						// bottom-left, then bottom-left, top-right, bottom-right.
						vertices[vertexIndex++] = new tavsk(-1f, -1f, 0f, 1f, colorValue, texLeft, texTop);
						vertices[vertexIndex++] = new tavsk(-1f, -1f, 0f, 1f, colorValue, texRight, texTop);
						vertices[vertexIndex++] = new tavsk(-1f, -1f, 0f, 1f, colorValue, texLeft, texBottom);
						vertices[vertexIndex++] = new tavsk(-1f, -1f, 0f, 1f, colorValue, texLeft, texBottom);
						vertices[vertexIndex++] = new tavsk(-1f, -1f, 0f, 1f, colorValue, texRight, texTop);
						vertices[vertexIndex++] = new tavsk(-1f, -1f, 0f, 1f, colorValue, texRight, texBottom);
					}
				}
				// All tile corners are rotated in one call. Each tile's positions are then copied
				// in corner order 0, 1, 3, 3, 1, 2 to match the texture coordinates set above.
				Matrix transform = Matrix.RotationZ(angle) * Matrix.Translation(center.X, center.Y, 0f);
				Vector2.TransformCoordinate(tileCorners, ref transform, tileCorners);
				vertexIndex = 0;
				for (int tile = 0; tile < tileCount; tile++)
				{
					vertices[vertexIndex].rbejo = tileCorners[tile * 4].X;
					vertices[vertexIndex++].rbejp = tileCorners[tile * 4].Y;
					vertices[vertexIndex].rbejo = tileCorners[tile * 4 + 1].X;
					vertices[vertexIndex++].rbejp = tileCorners[tile * 4 + 1].Y;
					vertices[vertexIndex].rbejo = tileCorners[tile * 4 + 3].X;
					vertices[vertexIndex++].rbejp = tileCorners[tile * 4 + 3].Y;
					vertices[vertexIndex].rbejo = tileCorners[tile * 4 + 3].X;
					vertices[vertexIndex++].rbejp = tileCorners[tile * 4 + 3].Y;
					vertices[vertexIndex].rbejo = tileCorners[tile * 4 + 1].X;
					vertices[vertexIndex++].rbejp = tileCorners[tile * 4 + 1].Y;
					vertices[vertexIndex].rbejo = tileCorners[tile * 4 + 2].X;
					vertices[vertexIndex++].rbejp = tileCorners[tile * 4 + 2].Y;
				}
				tavuf primitive = new tavuf(this);
				primitive.rbfjp = vertices;
				primitive.rbeke = textureId;
				rbhoj.rbhzq(textureId, 1);
				primitive.rbfkj = PrimitiveTopology.TriangleList;
				primitive.rbfkk = vertices.Length;
				primitive.rbfkm = 24;
				primitive.rbfjn = tavuf.ppejf.rbfjp;
				rbery(ref primitive, false);
				rbhme(primitive);
				tawbn.rbgkz(primitive);
			}
			else
			{
				// Unrotated tiling draws a single quad with texture coordinates up to the column
				// and row counts, and relies on the rbgpl address mode to repeat the texture.
				// tileRect is intersected with the rectangle from rbhmu when that rectangle is
				// non-empty. Nothing is drawn when the result is empty.
				RectangleRD clipRect = rbhmu();
				RectangleRD tileRect = new RectangleRD((float)(int)(startX + position.X - 1f), (float)(int)(startY + position.Y - 1f), (float)(int)size.Width, (float)(int)size.Height);
				if (clipRect != RectangleRD.Empty)
				{
					tileRect.rbgwu(clipRect);
				}
				if (tileRect != RectangleRD.Empty)
				{
					rbhmv(tileRect);
					vertices = new tavsk[4];
					float x0 = (int)(startX + position.X);
					float y0 = (int)(startY + position.Y);
					// The quad covers whole tiles and can overshoot the size: width 150 with tileW
					// 64 gives a 192-unit quad with uMax 3. The rectangle passed to rbhmv limits
					// what is drawn to the requested size.
					float x1 = x0 + (float)columns * tileW;
					float y1 = y0 + (float)rows * tileH;
					float uMax = columns;
					float vMax = rows;
					// A size smaller than one tile shrinks both the quad and the texture range:
					// width 32 with tileW 64 gives uMax 0.5 and x1 = x0 + 32.
					if (size.Width < tileW)
					{
						uMax = (float)size.Width / tileW;
						x1 = x0 + (float)size.Width;
					}
					if (size.Height < tileH)
					{
						vMax = (float)size.Height / tileH;
						y1 = y0 + (float)size.Height;
					}
					vertices[0].rbejo = x0;
					vertices[0].rbejp = y0;
					vertices[0].rbejq.X = 0f;
					vertices[0].rbejq.Y = 0f;
					vertices[0].Color = colorValue;
					vertices[1].rbejo = x1;
					vertices[1].rbejp = y0;
					vertices[1].rbejq.X = uMax;
					vertices[1].rbejq.Y = 0f;
					vertices[1].Color = colorValue;
					vertices[2].rbejo = x0;
					vertices[2].rbejp = y1;
					vertices[2].rbejq.X = 0f;
					vertices[2].rbejq.Y = vMax;
					vertices[2].Color = colorValue;
					vertices[3].rbejo = x1;
					vertices[3].rbejp = y1;
					vertices[3].rbejq.X = uMax;
					vertices[3].rbejq.Y = vMax;
					vertices[3].Color = colorValue;
					rbqxo(0, SamplerState.AddressU, tavvd.rbgpl);
					rbqxo(0, SamplerState.AddressV, tavvd.rbgpl);
					tavuf primitive = new tavuf(this);
					primitive.rbfjp = vertices;
					primitive.rbeke = textureId;
					rbhoj.rbhzq(textureId, 1);
					primitive.rbfkj = PrimitiveTopology.TriangleStrip;
					primitive.rbfkk = vertices.Length;
					primitive.rbfkm = 24;
					primitive.rbfjn = tavuf.ppejf.rbfjp;
					rbery(ref primitive, false);
					rbhme(primitive);
					tawbn.rbgkz(primitive);
					// Passes rbhmv the rectangle that rbhmu returned before the tiled draw.
					rbhmv(clipRect);
				}
			}
			break;
		}
		// Texture coordinates here are adjusted by rbhni from the quad size and the texture's
		// rbiil and rbiim values, with stage 0 address mode rbgpn.
		case tavwc.rbgts:
		{
			Vector2[] corners = new Vector2[4];
			corners[0].X = (0f - anchor.X) * width;
			corners[0].Y = (0f - anchor.Y) * height;
			corners[1].X = (1f - anchor.X) * width;
			corners[1].Y = (0f - anchor.Y) * height;
			corners[2].X = (1f - anchor.X) * width;
			corners[2].Y = (1f - anchor.Y) * height;
			corners[3].X = (0f - anchor.X) * width;
			corners[3].Y = (1f - anchor.Y) * height;
			float texLeft = 0f;
			float texTop = 0f;
			float texRight = texture.rbiij;
			float texBottom = texture.rbiik;
			RenderingEngineBase.rbhni(width, height, ref texLeft, ref texTop, ref texRight, ref texBottom, texture.rbiil, texture.rbiim);
			Matrix transform = Matrix.RotationZ(angle) * Matrix.Translation(center.X, center.Y, 0f);
			Vector2.TransformCoordinate(corners, ref transform, corners);
			triangleCount = 2;
			vertices = new tavsk[4];
			vertices[0] = new tavsk(corners[0].X, corners[0].Y, 0f, 1f, colorValue, texLeft, texTop);
			vertices[1] = new tavsk(corners[1].X, corners[1].Y, 0f, 1f, colorValue, texRight, texTop);
			vertices[2] = new tavsk(corners[3].X, corners[3].Y, 0f, 1f, colorValue, texLeft, texBottom);
			vertices[3] = new tavsk(corners[2].X, corners[2].Y, 0f, 1f, colorValue, texRight, texBottom);
			rbqxo(0, SamplerState.AddressU, tavvd.rbgpn);
			rbqxo(0, SamplerState.AddressV, tavvd.rbgpn);
			tavuf primitive = new tavuf(this);
			primitive.rbfjp = vertices;
			primitive.rbeke = textureId;
			rbhoj.rbhzq(textureId, 1);
			primitive.rbfkj = PrimitiveTopology.TriangleStrip;
			primitive.rbfkk = vertices.Length;
			primitive.rbfkm = 24;
			primitive.rbfjn = tavuf.ppejf.rbfjp;
			rbery(ref primitive, false);
			rbhme(primitive);
			tawbn.rbgkz(primitive);
			break;
		}
		}
		// Runs after every branch that did not return early: it resets the blend operation and
		// unbinds the texture from pixel shader slot 0.
		rbeta(BlendOperation.Add, daoef.rbgeg, daoef.rbgeh);
		rbfnz.PixelShader.SetShaderResource(0, null);
		return result;
	}

	/// <summary>
	/// Scales each 0-255 channel of a packed ARGB value to 0 through 1, so an alpha of 128 becomes
	/// about 0.502.
	/// </summary>
	internal static Vector4 rbfyu(int argb)
	{
		ColorRD color = new ColorRD(argb);
		return new Vector4((float)color.R / 255f, (float)color.G / 255f, (float)color.B / 255f, (float)color.A / 255f);
	}

	/// <summary>
	/// Centers the quad on the target rectangle with a 0.5 anchor. In the tiled mode, when the
	/// target sticks out, it drops whole tiles from each overhanging side so the remaining tiles
	/// keep their alignment.
	/// </summary>
	public override bool rbhnh(RectangleRD bounds, RectangleRD target, int textureId, tavwc fillMode, int tileWidth, int tileHeight, ColorRD color, double angleDegrees, float inset)
	{
		PointFloat anchor = new PointFloat(0.5f, 0.5f);
		PointFloat center = new PointFloat(target.X + target.Width / 2f, target.Y + target.Height / 2f);
		SizeFloat size = new SizeFloat(target.Width, target.Height);
		if (fillMode == tavwc.rbgtr && (target.Left < (float)(-tileWidth) || target.Top < (float)(-tileHeight) || (float)bounds.Right < target.Right - (float)tileWidth || (float)bounds.Bottom < target.Bottom - (float)tileHeight))
		{
			float left = target.Left;
			float top = target.Top;
			float right = target.Right;
			float bottom = target.Bottom;
			// Moves the left edge by whole tiles. Bounds left 0, target left -300 and tileWidth 64
			// give 64 * (int)(300/64) = 256, leaving left at -44.
			if (left < (float)bounds.Left - (float)tileWidth)
			{
				left += (float)(tileWidth * (int)(((float)bounds.Left - left) / (float)tileWidth));
			}
			if (top < (float)bounds.Top - (float)tileHeight)
			{
				top += (float)(tileHeight * (int)(((float)bounds.Top - top) / (float)tileHeight));
			}
			// When right lies inside the bounds, the quotient is negative but truncates toward
			// zero for small gaps: right 90, bounds 100 and tile 64 give (int)(-0.156) = 0, so
			// nothing changes.
			if ((float)bounds.Right < right + (float)tileWidth)
			{
				right -= (float)(tileWidth * (int)((right - (float)bounds.Right) / (float)tileWidth));
			}
			if ((float)bounds.Bottom < bottom + (float)tileHeight)
			{
				bottom -= (float)(tileHeight * (int)((bottom - (float)bounds.Bottom) / (float)tileHeight));
			}
			center = new PointFloat(left + (right - left) / 2f, top + (bottom - top) / 2f);
			size = new SizeFloat(right - left, bottom - top);
		}
		return rbhnh(anchor, center, size, textureId, fillMode, tileWidth, tileHeight, color, angleDegrees, inset);
	}

	/// <summary>
	/// A negative width or height is turned into a flip. For example, x 100 with width -50 becomes
	/// x 50, width 50 and flipX true. A negative textureId draws nothing.
	/// </summary>
	public override void rberp(int textureId, int x, int y, int width, int height)
	{
		if (textureId < 0)
		{
			return;
		}
		if (width < 0)
		{
			x += width;
		}
		if (height < 0)
		{
			y += height;
		}
		rberp(textureId, x, y, Math.Abs(width), Math.Abs(height), width < 0, height < 0);
	}

	/// <summary>
	/// Draws the texture's full 0-1 range untinted, in white, over the rectangle; the flip flags
	/// swap the u or v ends. It returns without drawing if the texture is missing, its rbgkl is
	/// false, or rbfoz is null.
	/// </summary>
	public override void rberp(int textureId, int x, int y, int width, int height, bool flipX, bool flipY)
	{
		tavur texture = rbhoj.rbhzr(textureId) as tavur;
		if (texture == null || !texture.rbgkl || rbfoz == null)
		{
			return;
		}
		int white = ColorRD.White.rbhbh();
		tavsk[] vertices = new tavsk[4];
		float uLeft = 0f;
		float uRight = 1f;
		float vTop = 0f;
		float vBottom = 1f;
		if (flipX)
		{
			float swap = uRight;
			uRight = uLeft;
			uLeft = swap;
		}
		if (flipY)
		{
			float swap = vTop;
			vTop = vBottom;
			vBottom = swap;
		}
		vertices[0] = new tavsk(x, y, 0f, 1f, white, uLeft, vTop);
		vertices[2] = new tavsk(x, y + height, 0f, 1f, white, uLeft, vBottom);
		vertices[1] = new tavsk(x + width, y, 0f, 1f, white, uRight, vTop);
		vertices[3] = new tavsk(x + width, y + height, 0f, 1f, white, uRight, vBottom);
		// The cached rbfuo is rebuilt when missing or when its rbiai flag is set, keeping its
		// strip topology and vertex count of 4.
		if (rbfuo == null || rbfuo.rbiai)
		{
			rbfuo = new tavuf(this);
			rbfuo.rbfkj = PrimitiveTopology.TriangleStrip;
			rbfuo.rbfkm = 24;
			rbfuo.rbfjn = tavuf.ppejf.rbfjp;
			rbfuo.rbfkk = 4;
		}
		if (rbfuo.rbeke != textureId)
		{
			rbhoj.rbhzt(rbfuo.rbeke);
			rbhoj.rbhzq(textureId, 1);
		}
		rbfuo.rbeke = textureId;
		rbfuo.rbfjp = vertices;
		rbfuo.rbrfh();
		rbery(ref rbfuo, false);
		rbhme(rbfuo);
	}

	/// <summary>
	/// Draws a sub-rectangle of the texture at that rectangle's own coordinates. Texture
	/// coordinates are the region divided by the texture size, so region left 32 with textureWidth
	/// 128 gives u 0.25. Returns false when rbfzx rejects the texture.
	/// </summary>
	public override bool rbqzz(int textureId, int x, int y, int textureWidth, int textureHeight, ref RectangleRD region)
	{
		tavur texture = rbhoj.rbhzr(textureId) as tavur;
		if (rbfzx(texture))
		{
			return false;
		}
		float uLeft = (float)region.Left / (float)textureWidth;
		float vTop = (float)region.Top / (float)textureHeight;
		float uRight = (float)region.Right / (float)textureWidth;
		float vBottom = (float)region.Bottom / (float)textureHeight;
		tavsk[] vertices = new tavsk[4];
		int white = ColorRD.White.rbhbh();
		vertices[0].rbejo = region.Left;
		vertices[0].rbejp = region.Top;
		vertices[0].rbejq.X = uLeft;
		vertices[0].rbejq.Y = vTop;
		vertices[0].Color = white;
		vertices[1].rbejo = region.Right;
		vertices[1].rbejp = region.Top;
		vertices[1].rbejq.X = uRight;
		vertices[1].rbejq.Y = vTop;
		vertices[1].Color = white;
		vertices[2].rbejo = region.Left;
		vertices[2].rbejp = region.Bottom;
		vertices[2].rbejq.X = uLeft;
		vertices[2].rbejq.Y = vBottom;
		vertices[2].Color = white;
		vertices[3].rbejo = region.Right;
		vertices[3].rbejp = region.Bottom;
		vertices[3].rbejq.X = uRight;
		vertices[3].rbejq.Y = vBottom;
		vertices[3].Color = white;
		if (rbfum == null || rbfum.rbiai)
		{
			// The old primitive's rbfho object is detached and disposed before a new primitive
			// replaces it.
			if (rbfum != null && rbfum.rbfho != null)
			{
				tavud oldBuffer = rbfum.rbfho;
				rbfum.rbfho = null;
				((IDisposable)oldBuffer).Dispose();
			}
			rbfum = new tavuf(this);
			rbfum.rbfkj = PrimitiveTopology.TriangleStrip;
			rbfum.rbfkm = 24;
			rbfum.rbfjn = tavuf.ppejf.rbfjp;
			rbfum.rbfkk = 4;
		}
		// A multisampled texture is resolved into a single-sample copy that matches the original
		// description except for array size, sample count and quality. After rbhzt on the old
		// resource, the copy replaces rbfbk, so later calls skip this step.
		if (1 < texture.rbfbk.Description.SampleDescription.Count)
		{
			Texture2DDescription description = texture.rbfbk.Description;
			Texture2DDescription description2 = default(Texture2DDescription);
			description2.ArraySize = 1;
			description2.BindFlags = description.BindFlags;
			description2.CpuAccessFlags = description.CpuAccessFlags;
			description2.Format = description.Format;
			description2.Height = description.Height;
			description2.MipLevels = description.MipLevels;
			description2.OptionFlags = description.OptionFlags;
			description2.SampleDescription.Count = 1;
			description2.SampleDescription.Quality = 0;
			description2.Usage = description.Usage;
			description2.Width = description.Width;
			Texture2D resolvedTexture = new Texture2D(rbfoz, description2);
			rbfnz.ResolveSubresource(texture.rbfbk, 0, resolvedTexture, 0, description.Format);
			rbhzt(ref texture.rbfbk);
			texture.rbfbk = resolvedTexture;
		}
		// On a texture id change, rbhzt gets the old id and rbhzq the new one, and the id is
		// stored.
		if (rbfum.rbeke != textureId)
		{
			rbhoj.rbhzt(rbfum.rbeke);
			rbhoj.rbhzq(textureId, 1);
			rbfum.rbeke = textureId;
		}
		rbfum.rbfjp = vertices;
		rbfum.rbrfh();
		rbery(ref rbfum, false);
		rbhme(rbfum);
		return true;
	}

	/// <summary>
	/// Draws into target's texture, first creating it or recreating it when its size no longer
	/// matches the back buffer. The fields rbfvg, rbfvh and rbfvb record the shader and topology
	/// already set, so the device is only called when they differ.
	/// </summary>
	private void rbfyv(tavuk target)
	{
		rbhnr(tavuz.rbglp, CullMode.Front);
		if (target.rbfmo == null || target.rbfmp == null)
		{
			rbfyw(target);
		}
		else if (target.rbfmo.Description.Width != m_iBackBufferW || target.rbfmo.Description.Height != m_iBackBufferH)
		{
			target.rbfmo.Dispose();
			target.rbfmo = null;
			target.rbfmp.Dispose();
			target.rbfmp = null;
			rbfyw(target);
		}
		rbfnz.OutputMerger.SetRenderTargets(target.rbfmp);
		if (rbfvg != rbfqi)
		{
			rbfnz.PixelShader.Set(rbfqi);
			rbfvg = rbfqi;
		}
		if (rbfvh != null)
		{
			rbfnz.GeometryShader.Set(null);
			rbfvh = null;
		}
		if (rbfvb != PrimitiveTopology.TriangleList)
		{
			rbfnz.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleList;
			rbfvb = PrimitiveTopology.TriangleList;
		}
		if (rbfqa)
		{
			rbfyz();
		}
		// When rbfpz is set, the blend state is rebuilt from rbfpx, bound, recorded in rbfvj, and
		// the flag is cleared.
		if (rbfpz)
		{
			if (rbfpy != null)
			{
				rbfpy.Dispose();
			}
			rbfpy = new BlendState(rbfoz, rbfpx);
			tavul.rbfno(rbfpy, rbfnz);
			rbfnz.OutputMerger.SetBlendState(rbfpy, null, -1);
			rbfvj = rbfpy;
			rbfpz = false;
		}
		// Draws as many indices as target.m_index holds.
		rbfnz.DrawIndexed(target.m_index.Length, 0, 0);
	}

	/// <summary>
	/// Sizes the shared description rbfnr to the back buffer, then replaces the texture, its shader
	/// resource view built with rbfnq, and its render target view, disposing each earlier one.
	/// </summary>
	private void rbfyw(tavuk target)
	{
		rbfnr.Width = m_iBackBufferW;
		rbfnr.Height = m_iBackBufferH;
		if (target.rbfmo != null)
		{
			target.rbfmo.Dispose();
		}
		target.rbfmo = new Texture2D(rbfoz, rbfnr);
		if (target.rbfmn != null)
		{
			target.rbfmn.Dispose();
		}
		target.rbfmn = new ShaderResourceView(rbfoz, target.rbfmo, rbfnq);
		if (target.rbfmp != null)
		{
			target.rbfmp.Dispose();
		}
		target.rbfmp = new RenderTargetView(rbfoz, target.rbfmo);
	}
}
