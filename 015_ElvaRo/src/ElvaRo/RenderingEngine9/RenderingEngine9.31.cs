/*
 * Picks the nearest triangle under a mouse ray, pans 2D vertex arrays, builds rotated textured
 * quads, draws text, and moves pixel bytes into and out of Direct3D 9 textures and surfaces. Text
 * takes one of two paths. The DirectX path draws through Direct3D fonts that are cached per font
 * and rendered via shared sprites. The GDI path rasterizes each string into a pooled square
 * bitmap, copies it into a texture with SetTextureBytes and draws that texture. Most drawing
 * helpers return early while m_dxDevice is null, and the device texture list is guarded by
 * m_lockListDeviceTextures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo.ChartThemes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using Font = ElvaRo.RenderingDefinitions.SharedFont;

namespace ElvaRo.RenderingEngine9
{
	partial class RenderingEngine9 : RenderingEngineBase
	{
		#region --------------------------------- private methods -----------------------------------
		/// <summary>
		/// Tests every triangle against the ray in parallel and keeps the nearest hit. That
		/// triangle's first index position is turned into a grid cell, assuming each cell uses 6
		/// indices (two triangles) and each row uses indicesPerRow. If nothing is hit, col and row
		/// stay -1 and distance stays float.MaxValue.
		/// </summary>
		private void DetectMouseHitCell(PositionNormalValue[] vertices, uint[] indices, Ray pickRay, int indicesPerRow, out int mouseHitCol, out int mouseHitRow, out float distance)
		{
			mouseHitCol = -1;
			mouseHitRow = -1;

			distance = float.MaxValue;

			// With an index buffer, the triangle count comes from the index count, otherwise from
			// the vertex count; a remainder that is not a multiple of 3 is ignored by the division
			// below.
			int verticesLength = vertices.Length;
			if (indices != null)
				verticesLength = indices.Length;

			int hitCol = -1;
			int hitRow = -1;

			float fMinDist = float.MaxValue;
			int iMinIndex = -1;

			// The spin lock serialises the compare-and-store of the shared minimum, so the
			// distance and the index stay a matching pair across parallel iterations.
			SpinLock lockMaxMin = new SpinLock();
			
			if (indices != null)
			{
				Parallel.For(0, verticesLength / 3, SM.DefaultParallelOptions, i =>
				{
					int vertexIndex = i * 3;
					bool bHit = pickRay.Intersects(ref vertices[(int)indices[vertexIndex]].Position, ref vertices[(int)indices[vertexIndex + 1]].Position, ref vertices[(int)indices[vertexIndex + 2]].Position, out Vector3 hitPoint);
					if (bHit)
					{
						float fDistance = Vector3.Distance(pickRay.Position, hitPoint);

						bool lockTaken = false;
						lockMaxMin.Enter(ref lockTaken);
						if (fDistance < fMinDist)
						{
							fMinDist = fDistance;
							iMinIndex = vertexIndex;
						}
						if (lockTaken) lockMaxMin.Exit(false);
					}
				});
			}
			else
			{
				// Without indices the vertices form a plain triangle list, so k is both the vertex
				// position and the value used for the cell math.
				Parallel.For(0, verticesLength / 3, SM.DefaultParallelOptions, i =>
				{
					int k = i * 3;
					bool bHit = pickRay.Intersects(ref vertices[k].Position, ref vertices[k + 1].Position, ref vertices[k + 2].Position, out Vector3 hitPoint);
					if (bHit)
					{
						float fDistance = Vector3.Distance(pickRay.Position, hitPoint);

						bool lockTaken = false;
						lockMaxMin.Enter(ref lockTaken);
						if (fDistance < fMinDist)
						{
							fMinDist = fDistance;
							iMinIndex = k;
						}
						if (lockTaken) lockMaxMin.Exit(false);
					}
				});
			}

			//find minimum distance column and row where mouse hits
			if (iMinIndex >= 0)
			{
				// Example: indicesPerRow 60 (10 cells) and iMinIndex 135 give row 135/60 = 2, rest
				// 135 - 120 = 15, col 15/6 = 2.
				hitRow = iMinIndex / indicesPerRow;
				int rest = iMinIndex - hitRow * indicesPerRow;
				hitCol = rest / 6;
			}

			distance = fMinDist;
			mouseHitCol = hitCol;
			mouseHitRow = hitRow;
		}

		#endregion 
		#region-------------------------------- neutral abstract overrides -----------------------------

		/// <summary>
		/// Offsets every 2D vertex by (panX, panY) into a new array that replaces the old one, so
		/// any other holder of the old array keeps the unpanned positions. Only the fast vertex
		/// array is panned when it exists; otherwise the plain primitive array is panned. dd must
		/// be a DrawDataDirectX.
		/// </summary>
		public override void PanDrawData(DrawData dd, float panX, float panY)
		{
			DrawDataDirectX ddx = dd as DrawDataDirectX;
			if (ddx.FastPrimitiveVertices != null)
			{
				int length = ddx.FastPrimitiveVertices.Length;
				FastColored2DVertexDirectX[] fastVert = ddx.FastPrimitiveVertices;
				FastColored2DVertexDirectX[] fastVertNew = new FastColored2DVertexDirectX[length];
				for (int j = 0; j < length; ++j)
				{
					fastVertNew[j].X = fastVert[j].X + panX;
					fastVertNew[j].Y = fastVert[j].Y + panY;
					fastVertNew[j].Color = fastVert[j].Color;
				}
				ddx.FastPrimitiveVertices = fastVertNew;
			}
			else if (ddx.PrimitiveVertices != null)
			{
				int length = ddx.PrimitiveVertices.Length;
				Colored2DVertexDirectX[] vert = ddx.PrimitiveVertices;
				Colored2DVertexDirectX[] vertNew = new Colored2DVertexDirectX[length];
				for (int j = 0; j < length; ++j)
				{
					vertNew[j].X = vert[j].X + panX;
					vertNew[j].Y = vert[j].Y + panY;
					vertNew[j].Color = vert[j].Color;
				}
				ddx.PrimitiveVertices = vertNew;
			}
		}

		public override void SetForceRecreateDeviceOnResize(bool value)
		{
			m_bForceRecreateDeviceOnResize = value;
		}

		public override bool CurrentEffectLoaded()
		{
			return m_currentEffect != null && !m_currentEffect.IsDisposed;
		}

		/// <summary>
		/// Builds two triangles (6 vertices) per center point, all sharing one tint and one rotated
		/// quad shape. Example: 3 centers give 3 * 2 * 3 = 18 vertices.
		/// </summary>
		private TransformedColoredTextured[] TriangulateTexturedRectList(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, int colorBitmapTint)
		{
			int iColor = colorBitmapTint;
			TransformedColoredTextured[] vertices = null;
			//create vertices for all barrels
			int barrelsCount = centerPoints.Length;
			int vertPerBoard = 4;

			// Scales the unit square (corners at ±1) to half width and half height, then rotates
			// it by -angle after converting degrees to radians.
			Matrix transformMatrix = Matrix.Scaling(width / 2f, height / 2f, 0f) * Matrix.RotationZ(-angle * (float)Math.PI / 180);

			Vector2[] vectors = new Vector2[vertPerBoard];
			vectors[0].X = 1.0f; vectors[0].Y = -1.0f;
			vectors[1].X = 1.0f; vectors[1].Y = 1.0f;
			vectors[2].X = -1.0f; vectors[2].Y = 1.0f;
			vectors[3].X = -1.0f; vectors[3].Y = -1.0f;

			for (int v = 0; v < vertPerBoard; ++v)
			{ vectors[v] = Vector2.TransformCoordinate(vectors[v], transformMatrix); }
			// The corner offsets are truncated to whole pixels, so every quad has the same integer
			// shape. Example: width 10, height 4, angle 0 give corners (5,-2), (5,2), (-5,2),
			// (-5,-2).
			float topx = (int)vectors[3].X;
			float topy = (int)vectors[3].Y;

			float botlx = (int)vectors[0].X;
			float botly = (int)vectors[0].Y;

			float botrx = (int)vectors[2].X;
			float botry = (int)vectors[2].Y;

			float toprx = (int)vectors[1].X;
			float topry = (int)vectors[1].Y;
			
			int trisPerBoard = 2;
			int pointForEveryTri = 3;

			vertices = new TransformedColoredTextured[centerPoints.Length * trisPerBoard * pointForEveryTri];
			int counter = 0;
			float u1 = 0, u2 = 1, v1 = 0, v2 = 1;

			for (int i = 0; i < barrelsCount; ++i)
			{
				// The half-pixel shift is applied to each center before the fixed corner offsets
				// are added.
				float cx = centerPoints[i].X + 0.5f;
				float cy = centerPoints[i].Y - 0.5f;
				// Texture coordinates follow the vectors, not the variable names: vectors[3] gets
				// (0,0), vectors[0] gets (1,0), vectors[2] gets (0,1) and vectors[1] gets (1,1).
				vertices[counter++] = new TransformedColoredTextured(cx + topx, cy + topy, 0, 1, iColor, u1, v1);
				vertices[counter++] = new TransformedColoredTextured(cx + botlx, cy + botly, 0, 1, iColor, u2, v1);
				vertices[counter++] = new TransformedColoredTextured(cx + botrx, cy + botry, 0, 1, iColor, u1, v2);

				vertices[counter++] = new TransformedColoredTextured(cx + botlx, cy + botly, 0, 1, iColor, u2, v1);
				vertices[counter++] = new TransformedColoredTextured(cx + toprx, cy + topry, 0, 1, iColor, u2, v2);
				vertices[counter++] = new TransformedColoredTextured(cx + botrx, cy + botry, 0, 1, iColor, u1, v2);
			}

			return vertices;
		} 

		/// <summary>
		/// This engine produces no intensity pixel texture; both the result and preserveTexture are
		/// null.
		/// </summary>
		public override TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols,
			int iRows, IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData,
			ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue,
			out TextureUVBase preserveTexture)
		{
			preserveTexture = null;
			return null;
		}


		public override PointFloat[] RemoveSubsequentDuplicatePoints(PointFloat[] points)
		{
			return RemoveSubsequentDuplicatePointsInner(points);
		}
		#endregion
		#region --------------------------------abstract overrides ------------------------------------
		/// <summary>
		/// Returns the Direct3D font cached for this font, creating and storing one on first use. A
		/// cached entry that is null (created while no device existed) or disposed is rebuilt and
		/// replaces the old entry. Throws EngineException for a null font.
		/// </summary>
		private SharpDX.Direct3D9.Font GetDXFont(Font font)
		{
			if (font == null)
			{
				throw new EngineException(EngineMessageType.InvalidPropertySetting, "Font is null", DateTime.Now, null);
			}

			SharpDX.Direct3D9.Font result;
			if (m_fontBuffers.FontBuffers.ContainsKey(font) == false)
			{
				result = CreateDxFont(m_dxDevice, font);
				m_fontBuffers.FontBuffers.Add(font, result);
			}
			else
			{
				result = m_fontBuffers.FontBuffers[font];
			}

			if (result == null || result.IsDisposed)
			{
				result = CreateDxFont(m_dxDevice, font);
				m_fontBuffers.FontBuffers[font] = result;
			}

			return result;
		}

		private SharpDX.Direct3D9.Font CreateDxFont(SharpDX.Direct3D9.Device dxDevice, Font font)
		{
			//dxDevice can be null in some special cases until recreated in InitializeGraphics
			if (m_dxDevice == null) return null;

			SharpDX.Direct3D9.FontWeight fontWeight = (font.Weight);
			SharpDX.Direct3D9.FontQuality fontQuality = SharpDX.Direct3D9.FontQuality.Default;

			// Converts the font height by the DPI factor and the point-to-pixel constant; the
			// later int cast truncates the result.
			float emSize = font.Height *  m_sizeDpiFactor.Height * cEMFactor96_72;

			// Only Low changes the quality (to Antialiased); Mid and High keep Default.
			switch (m_fontsQuality)
			{
				case FontsRenderingQuality.Low:
					fontQuality = SharpDX.Direct3D9.FontQuality.Antialiased;
					break;

				case FontsRenderingQuality.Mid:
					break;

				case FontsRenderingQuality.High:
					break;
			}

			// Any style other than Regular passes true for the italic argument.
			return new SharpDX.Direct3D9.Font(dxDevice,
				(int)emSize,
				0,
				fontWeight,
				0, //mip levels
				font.Style != FontStyle.Regular,
				SharpDX.Direct3D9.FontCharacterSet.Default,
				SharpDX.Direct3D9.FontPrecision.Default,
				fontQuality,
				SharpDX.Direct3D9.FontPitchAndFamily.Default,
				font.Family);
		}

		private float GetDXTextRenderingScaling()
		{
			// A WPF host draws text unscaled; otherwise the scale is the constant ratio divided by
			// the horizontal DPI factor.
			return m_bIsWPFControl ? 1.0f : cEMFactor72_96 / m_sizeDpiFactor.Width;
		}

		private void DrawStringDirectX(string text, PointFloat location, Font font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign)
		{
			if (m_dxDevice == null) return;

			SharpDX.Direct3D9.Font dxFont = GetDXFont(font);
			// A zero-size rectangle at the location, with NoClip, lets the alignment flags place
			// the text relative to that single point.
			RawRectangle fontRect = new RawRectangle((int)(location.X), (int)(location.Y), 0, 0);
			fontRect.Right = fontRect.Left;
			fontRect.Bottom = fontRect.Top;

			int format = (int)FontDrawFlags.NoClip;

			//the main drawflags tells how the bounding box is interpreted relative to the location
			if (horizontalAlign == Alignment.Near)
				format |= (int)FontDrawFlags.Right;
			else if (horizontalAlign == Alignment.Center)
				format |= (int)FontDrawFlags.Center;
			else if (horizontalAlign == Alignment.Far)
				format |= (int)FontDrawFlags.Left;
			// Vertical flags are mapped the same inverted way: Near maps to Bottom and Far maps to
			// Top.
			if (verticalAlign == Alignment.Near)
				format |= (int)FontDrawFlags.Bottom;
			else if (verticalAlign == Alignment.Center)
				format |= (int)FontDrawFlags.VerticalCenter;
			else if (verticalAlign == Alignment.Far)
				format |= (int)FontDrawFlags.Top;

			if(dxFont != null)
			{
				RawColorBGRA fontColor;
				fontColor.A = color.A;
				fontColor.B = color.B;
				fontColor.G = color.G;
				fontColor.R = color.R;

				float textRenderingScaling = 1.0f;
				if (m_bIsWPFControl)
				{
					//do nothing
				}
				else
				{
					// The sprite scales everything by textRenderingScaling, so the rectangle is
					// divided by it first to land back on the location. Example: scale 0.5 and
					// location x 100 give rect x 200, which the sprite scales back to 100.
					textRenderingScaling = GetDXTextRenderingScaling();

					Matrix scalingFinal = Matrix.Scaling(textRenderingScaling, textRenderingScaling, 0f);
					fontRect.Left = (int)(fontRect.Left / textRenderingScaling);
					fontRect.Top = (int)(fontRect.Top / textRenderingScaling);
					fontRect.Right = fontRect.Left;
					fontRect.Bottom = fontRect.Top;

					m_spriteText.Transform = scalingFinal;
				}

				// Begin, then blend state, then DrawText, then Flush, then End; the blend state is
				// set after Begin so it holds for this sprite batch.
				m_spriteText.Begin(SpriteFlags.AlphaBlend);
				SetAlphaBlend();
				dxFont.DrawText(m_spriteText, text, fontRect, (FontDrawFlags)format, fontColor);
				m_spriteText.Flush();
				m_spriteText.End();
			}
		}

		/// <summary>
		/// Draws one unrotated string through the GDI batch path and disposes the temporary item
		/// afterwards.
		/// </summary>
		private void DrawStringGDI(string text, PointFloat location, Font font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign)
		{
			RectangleRD rectTextMeasured = default(RectangleRD);
			BatchTextDrawItem item = new BatchTextDrawItem(null, null,
				text, location, font, color, horizontalAlign, verticalAlign, 0, ref rectTextMeasured);
			DrawRotatedStringBatchGDI(new List<BatchTextDrawItem>() { item });
			item.Dispose();
			item = null;
		}

		/// <summary>
		/// For each item, renders the text with GDI into a pooled bitmap large enough for the
		/// rotated bounds. The bitmap is copied into its Direct3D texture and drawn at the item's
		/// location, shifted by the alignment. The texture collection is created lazily from the
		/// back-buffer size.
		/// </summary>
		private void DrawRotatedStringBatchGDI(List<BatchTextDrawItem> listItems)
		{
			//don't render to an invalid device
			if (m_dxDevice == null) return;

			if (listItems == null || listItems.Count == 0) return;

			if (m_textRenderingTextureCollection == null)
				m_textRenderingTextureCollection = new TextRenderingTextureCollection(m_iBackBufferW, m_iBackBufferH, this);

			foreach (BatchTextDrawItem item in listItems)
			{
				System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(item.m_color.Color));
				// An empty measured rectangle means the text has not been measured yet; the
				// measured size is stored in the item for reuse.
				if (item.m_rectFTextMeasured == RectangleRD.Empty && item.m_strText != null)
				{
					item.m_rectFTextMeasured = MeasureString(item.m_strText, item.m_font);
				}
				float textWidth = item.m_rectFTextMeasured.Width;
				float textHeight = item.m_rectFTextMeasured.Height;

				//calculate rotated rectangle bounds
				float angle = -(float)(Math.PI / 180.0 * (double)item.m_dAngle);

				float xx1; float yy1;
				float xx2; float yy2;

				// The rotated corners yield the extents; xx1 - xx2 and yy1 - yy2 below are taken
				// as the rotated width and height.
				RotateRect(textWidth, textHeight, angle, out xx1, out xx2, out yy1, out yy2);

				float offsetX = 0; float offsetY = 0;

				// Center alignment leaves the offset at 0, so the texture stays centered on the
				// location.
				if (item.m_enumHorizontalAlign == Alignment.Near)
				{ offsetX = -xx1; }
				else if (item.m_enumHorizontalAlign == Alignment.Far)
				{ offsetX = -xx2; }
				if (item.m_enumVerticalAlign == Alignment.Near)
				{ offsetY = -yy1; }
				else if (item.m_enumVerticalAlign == Alignment.Far)
				{ offsetY = -yy2; }

				int rotatedWidth = (int)Math.Ceiling(xx1 - xx2);
				int rotatedHeight = (int)Math.Ceiling(yy1 - yy2);

				TextRenderingBitmapTextureInfo optimalTextTexture =
					m_textRenderingTextureCollection.GetOptimalToSize(rotatedWidth, rotatedHeight, m_sizeDpiFactor.Width);
				var graphics = optimalTextTexture.GraphicsContext;

				// The pooled bitmap is reused, so it is cleared first to keep pixels of a previous
				// string from showing through.
				graphics.Clear(System.Drawing.Color.Transparent);

				// Integer division happens before the conversion to float. Example: a rotated
				// width of 7 gives an offset of 3.
				float dXOffset = rotatedWidth / 2;
				float dYOffset = rotatedHeight / 2;
				graphics.SetClip(new System.Drawing.RectangleF(0, 0, (float)(rotatedWidth * 2), (float)(rotatedHeight * 2)));

				System.Drawing.Drawing2D.Matrix oldTransform = graphics.Transform;
				// Rotation is applied first and the translation is appended after it, so the text
				// rotates about its own center and then moves to the center of the rotated box.
				graphics.RotateTransform((float)(-1.0 * item.m_dAngle));
				graphics.TranslateTransform(dXOffset, dYOffset, System.Drawing.Drawing2D.MatrixOrder.Append);

				graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
				float textRenderingScaling = ScalingFactor(m_GDIMeasureOnly);

				// The draw rectangle is centered on the origin, which is the rotation pivot.
				System.Drawing.RectangleF gdiFontMeasureRect = new System.Drawing.RectangleF(-textWidth / 2,
					-textHeight / 2, textWidth * textRenderingScaling, textHeight * textRenderingScaling);

				System.Drawing.Font state = Extensions.ToPlatFont(item.m_font, ScalingFactorFont(graphics));

				graphics.DrawString(
							   item.m_strText,
							   state,
							   brush,
							   gdiFontMeasureRect);

				// The whole square bitmap is locked and uploaded, not just the rotated area, and
				// it is unlocked right after the copy.
				BitmapData tbitmapData = optimalTextTexture.Bitmap.LockBits(new System.Drawing.Rectangle(0, 0, optimalTextTexture.Size, optimalTextTexture.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

				TextureUV texture = m_TextureUVContainer.GetItem(optimalTextTexture.Texture) as TextureUV;
				SetTextureBytes(texture.m_texture, tbitmapData.Scan0, optimalTextTexture.Size, optimalTextTexture.Size, optimalTextTexture.Size * optimalTextTexture.Size * 4);
				optimalTextTexture.Bitmap.UnlockBits(tbitmapData);

				// Adding 0.5 before the int cast rounds the top-left corner to the nearest pixel.
				DrawTexture(texture,
					(int)(item.m_pnLocation.X + offsetX - rotatedWidth / 2f + 0.5f),
					(int)(item.m_pnLocation.Y + offsetY - rotatedHeight / 2f + 0.5f),
					optimalTextTexture.Size - 1,
					optimalTextTexture.Size - 1);

				// Restores the transform taken before rotating, so the pooled graphics context
				// starts untransformed for the next item.
				optimalTextTexture.GraphicsContext.Transform = oldTransform;

			}
		}

		/// <summary>
		/// Draws a single centered string at the given angle through the GDI batch path.
		/// </summary>
		private void DrawRotatedStringGDI(string text, PointFloat location, PointFloat anchor, Font font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
		{
			BatchTextDrawItem item = new BatchTextDrawItem(null, null,
				text, location, font, color, Alignment.Center, Alignment.Center, angle, ref rectTextMeasured);
			DrawRotatedStringBatchGDI(new List<BatchTextDrawItem>() { item });
			item.Dispose();
		}

		/// <summary>
		/// Creates a sprite on the current device when the reference is null or disposed, replacing
		/// it through ref.
		/// </summary>
		private void CreateSpriteIfNull(ref SharpDX.Direct3D9.Sprite sprite)
		{
			if (sprite != null && !sprite.IsDisposed) return;
			sprite = new SharpDX.Direct3D9.Sprite(m_dxDevice);
		}

		/// <summary>
		/// Wraps all items in one sprite Begin/End with alpha blending and draws each non-empty
		/// text through DrawRotatedStringDirectX. Passing the item's measured rectangle by ref
		/// stores the measurement in the item for later calls.
		/// </summary>
		private void DrawRotatedStringBatchDirectX(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
		{
			//don't render to an invalid device
			if (m_dxDevice == null) return;

			if (listItems == null || listItems.Count == 0) return;
			CreateSpriteIfNull(ref m_spriteTextBatch);

			m_spriteTextBatch.Begin(SpriteFlags.AlphaBlend);
			SetAlphaBlend();

			if (bRecreateStencilState) m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilEnable, true);

			foreach (BatchTextDrawItem item in listItems)
			{
				if (string.IsNullOrEmpty(item.m_strText)) continue;
				DrawRotatedStringDirectX(item.m_strText, item.m_pnLocation, item.m_pnAnchor,
					item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_font, item.m_color, item.m_dAngle, ref item.m_rectFTextMeasured);
			}
			m_spriteTextBatch.End();
		}

		/// <summary>
		/// Mostly clone of batch rotated string to draw with rect offset, which is far from ideal
		/// </summary>
		private void DrawRotatedContourStringBatchDirectX(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
		{
			//don't render to an invalid device
			if (m_dxDevice == null) return;

			if (listItems == null || listItems.Count == 0) return;

			// Unlike the plain batch, a copy of the measured rectangle is passed, so the item's
			// cached size is not updated. The 20% offset is read from that copy before the call,
			// so it is 0 for a still unmeasured item.
			CreateSpriteIfNull(ref m_spriteTextBatch);

			m_spriteTextBatch.Begin(SpriteFlags.AlphaBlend);

			SetAlphaBlend();
			//safe, toggling below only necessary after a device lost event.
			if (bRecreateStencilState) m_dxDevice.SetRenderState(SharpDX.Direct3D9.RenderState.StencilEnable, true);

			foreach (BatchTextDrawItem item in listItems)
			{
				if (string.IsNullOrEmpty(item.m_strText)) continue;
				RectangleRD newRect = item.m_rectFTextMeasured;

				DrawRotatedStringDirectX(item.m_strText, item.m_pnLocation, item.m_pnAnchor,
					item.m_enumHorizontalAlign, item.m_enumVerticalAlign, item.m_font, item.m_color, item.m_dAngle, ref newRect, newRect.Height * 0.2f);
			}
			m_spriteTextBatch.End();
		}

		/// <summary>
		/// Draws one string on the shared batch sprite, rotated by angle degrees about its anchor
		/// and translated to the location. Near and Far alignments shift the rotated bounding box
		/// by its max or min corner. The sprite transform is reset to identity afterwards so later
		/// draws on the same sprite are unaffected.
		/// </summary>
		private void DrawRotatedStringDirectX(string text, PointFloat location, PointFloat anchor, Alignment horizontalAlign, Alignment verticalAlign, Font font, ColorRD color, double angle, ref RectangleRD rectTextMeasured, float offset = 0)
		{
			if (string.IsNullOrEmpty(text)) return;

			SharpDX.Direct3D9.Font dxFont = GetDXFont(font);

			//alignment flags for rotated or not
			int format = (int)FontDrawFlags.NoClip;

			//the main drawflags tells how the bounding box is interpreted relative to the location
			if (horizontalAlign == Alignment.Near)
				format |= (int)FontDrawFlags.Right;
			else if (horizontalAlign == Alignment.Center)
				format |= (int)FontDrawFlags.Center;
			else if (horizontalAlign == Alignment.Far)
				format |= (int)FontDrawFlags.Left;
			if (verticalAlign == Alignment.Near)
				format |= (int)FontDrawFlags.Bottom;
			else if (verticalAlign == Alignment.Center)
				format |= (int)FontDrawFlags.VerticalCenter;
			else if (verticalAlign == Alignment.Far)
				format |= (int)FontDrawFlags.Top;

			CreateSpriteIfNull(ref m_spriteTextBatch);

			//rotation precalculations, string size dependent
			if (rectTextMeasured == RectangleRD.Empty && text != null)
			{
				rectTextMeasured = MeasureString(text, font);
			}
			float textWidth = rectTextMeasured.Width;
			float textHeight = rectTextMeasured.Height;

			// Rotates the four corners of the measured rectangle about its center to get the
			// axis-aligned bounds of the rotated text.
			float angleRadians = (float)(Math.PI / 180.0 * angle);
			Matrix rotationMatrix = Matrix.RotationZ(-angleRadians);

			int verticesCount = 4;
			Vector2[] vectors = new Vector2[verticesCount];
			vectors[0].X = -textWidth / 2;
			vectors[0].Y = -textHeight / 2;
			vectors[1].X = textWidth / 2;
			vectors[1].Y = -textHeight / 2;
			vectors[2].X = textWidth / 2;
			vectors[2].Y = textHeight / 2;
			vectors[3].X = -textWidth / 2;
			vectors[3].Y = textHeight / 2;

			for (int v = 0; v < verticesCount; ++v)
				vectors[v] = Vector2.TransformCoordinate(vectors[v], rotationMatrix);

			//do same to the bounding rect for bounding rectangle coords
			float maxX = float.MinValue; float minX = float.MaxValue;
			float maxY = float.MinValue; float minY = float.MaxValue;
			for (int v = 0; v < verticesCount; ++v)
			{
				if (vectors[v].X > maxX) maxX = vectors[v].X;
				if (vectors[v].X < minX) minX = vectors[v].X;

				if (vectors[v].Y > maxY) maxY = vectors[v].Y;
				if (vectors[v].Y < minY) minY = vectors[v].Y;
			}

			float offsetX = 0; float offsetY = 0;
			if (horizontalAlign == Alignment.Near)
			{ offsetX = -maxX; }
			else if (horizontalAlign == Alignment.Far)
			{ offsetX = -minX; }
			if (verticalAlign == Alignment.Near)
			{ offsetY = -maxY; }
			else if (verticalAlign == Alignment.Far)
			{ offsetY = -minY; }

			// The translation is truncated to whole pixels.
			SharpDX.Matrix translation = Matrix.Translation((int)(location.X + offsetX), (int)(location.Y + offsetY), 0);

			if (dxFont != null)
			{
				// The anchor is a fraction of the text size. Example: anchor (0.5, 0.5) with width
				// 40 and height 12 gives left -20 and top -6, which centers the text on the
				// rotation pivot.
				int rectLeft = RoundToInt(-anchor.X * textWidth);
				int rectTop = RoundToInt(-anchor.Y * textHeight);
				float rectWidth = rectTextMeasured.Width;
				float rectHeight = rectTextMeasured.Height;
				// The measured width and height are passed in the right and bottom positions of
				// the rectangle.
				SharpDX.Mathematics.Interop.RawRectangle fontRect = new SharpDX.Mathematics.Interop.RawRectangle((int)rectLeft, (int)rectTop, (int)rectWidth, (int)rectHeight);

				RawColorBGRA fontColor;
				fontColor.A = color.A;
				fontColor.B = color.B;
				fontColor.G = color.G;
				fontColor.R = color.R;

				if (m_bIsWPFControl)
				{
					m_spriteTextBatch.Transform = rotationMatrix * translation;
				}
				else
				{
					float textRenderingScaling = GetDXTextRenderingScaling();

					//rotationmatrix applied to coordinates before scaled... so unscale coordinates;...
					m_spriteTextBatch.Transform = rotationMatrix * Matrix.Scaling(textRenderingScaling, textRenderingScaling, 0f) * translation;

					// The rectangle is rescaled, then collapsed to zero size at its new top-left
					// corner.
					fontRect.Left = (int)(fontRect.Left / textRenderingScaling);
					fontRect.Top = (int)(fontRect.Top / textRenderingScaling);
					fontRect.Right = fontRect.Left;
					fontRect.Bottom = fontRect.Top;
				}
				//offseting by adjusting the y,bottom, only works for sharpness of the glyph bottoms.
				fontRect.Top -= (int)offset;
				fontRect.Bottom -= (int)offset;

				dxFont.DrawText(m_spriteTextBatch, text, fontRect, FontDrawFlags.NoClip, fontColor);
			}
			//after every rotated string, reset the transform to identity
			m_spriteTextBatch.Transform = Matrix.Identity;
		}

		/// <summary>
		/// Copies 32-bit ARGB pixels from unmanaged memory into mip level 0 of the texture. A null
		/// or disposed texture, or a zero dimension, is skipped without locking.
		/// </summary>
		private static void SetTextureBytes(SharpDX.Direct3D9.Texture texture, IntPtr bytes, int width, int height, int sizeInBytes)
		{
			if (texture == null || texture.IsDisposed || width == 0 || height == 0)
			{
			}
			else
			{
				SharpDX.DataStream d3dDataStream = null;
				SharpDX.DataRectangle rect = texture.LockRectangle(0, SharpDX.Direct3D9.LockFlags.None, out d3dDataStream);

				if (d3dDataStream != null)
				{
					int offset, size, pitch;

					offset = 0;
					size = 4 * width; //NUMBER OF BYTES = VALUES * BYTES PER VALUE: ARGB is 4 bytes 

					pitch = rect.Pitch;
					// When the row pitch differs, each source row is written and then padded with
					// zero bytes up to the pitch. Example: width 50 gives size 200, and pitch 256
					// leaves pad 56.
					if (size != pitch)
					{
						//have to align each row of sizeInBytes within, applies to textures less than 256 px wide, 
						//since pitch is multiple of 256, (resolution of coordinates in video memory)
						int pad = pitch - size;
						byte[] arr = new byte[pad];

						for (var row = 0; row < height; row++)
						{
							d3dDataStream.Write(bytes, offset, size);
							d3dDataStream.Write(arr, 0, pad);
							offset += size;
						}
					}
					else
						d3dDataStream.Write(bytes, 0, sizeInBytes);

					d3dDataStream.Dispose();
				}

				// The level is unlocked even when no stream was returned, matching the lock taken
				// above.
				texture.UnlockRectangle(0);
			}
		}

		/// <summary>
		/// Reads the device's render target 0 when texture is negative, otherwise the render-target
		/// surface of that texture. The surface is wrapped as bitmap data, and the source surface
		/// is disposed before returning.
		/// </summary>
		private IBitmapData CaptureRenderTargetToImageFormat(SharpDX.Direct3D9.ImageFileFormat format, int texture = -1)
		{
			SharpDX.Direct3D9.Surface surf = null;
			IBitmapData bd; // class that implements IBitmapData

			if (0 > texture)
			{
				surf = m_dxDevice.GetRenderTarget(0);
			}
			else
			{
				TextureUVBase tuvb = m_TextureUVContainer.GetItem(texture);
				surf = tuvb.GetRenderTargetSurface() as Surface;
			}

			// GetRenderTargetData needs a non-multisampled source, so only that case copies into a
			// system-memory surface of the same size and format; a multisampled target is wrapped
			// directly.
			if (m_pp.MultiSampleType == SharpDX.Direct3D9.MultisampleType.None)
			{
				SharpDX.Direct3D9.Surface scratch = SharpDX.Direct3D9.Surface.CreateOffscreenPlain(m_dxDevice, surf.Description.Width, surf.Description.Height, surf.Description.Format, SharpDX.Direct3D9.Pool.SystemMemory);
				m_dxDevice.GetRenderTargetData(surf, scratch);
				bd = new BitmapDataD9(scratch);
				scratch.Dispose();
			}
			else
			{
				bd = new BitmapDataD9(surf);
			}

			surf.Dispose();

			return bd;
		}

		#endregion
		#region private helper functions for abstract implementations
		/// <summary>
		/// Byte-array variant of the upload. With a palette each pixel is one byte per row,
		/// otherwise four. Example: width 100 with a palette gives size 100, and a pitch of 128
		/// leaves pad 28.
		/// </summary>
		private static void SetTextureBytes(SharpDX.Direct3D9.Texture texture, byte[] bytes, int width, int height, ColorRD[] palette = null)
		{
			if (texture == null || texture.IsDisposed || bytes == null || width == 0 || height == 0)
			{
			}
			else
			{
				SharpDX.DataStream d3dDataStream = null;
				SharpDX.DataRectangle rect = texture.LockRectangle(0, SharpDX.Direct3D9.LockFlags.None, out d3dDataStream);

				if (d3dDataStream != null)
				{
					int offset, size, pitch;

					offset = 0;
					size = palette != null ? width : 4 * width; //NUMBER OF BYTES = VALUES * BYTES PER VALUE: ARGB is 4 bytes 

					pitch = rect.Pitch;
					if (size != pitch)
					{
						//have to align each row of sizeInBytes within, applies to textures less than 256 px wide, 
						//since pitch is multiple of 256, (resolution of coordinates in video memory)
						int pad = pitch - size;
						byte[] arr = new byte[pad];

						for (var row = 0; row < height; row++)
						{
							d3dDataStream.Write(bytes, offset, size);
							d3dDataStream.Write(arr, 0, pad);
							offset += size;
						}
					}
					else
						d3dDataStream.Write(bytes, 0, bytes.Length);

					d3dDataStream.Dispose();
				}

				texture.UnlockRectangle(0);
			}
		}

		/// <summary>
		/// Runs under the same lock as additions; a null list is tolerated here, while
		/// AddTextureToList needs it to exist.
		/// </summary>
		private void RemoveTextureFromList(TextureUV texture)
		{
			lock (m_lockListDeviceTextures)
			{
				if (m_listDevicesTextures != null)
				{
					m_listDevicesTextures.Remove(texture);
				}
			}
		}

		private void AddTextureToList(TextureUVBase texture)
		{
			lock (m_lockListDeviceTextures)
			{
				m_listDevicesTextures.Add(texture);
				// Gives each TextureUV a delegate back to RemoveTextureFromList, so the texture
				// can take itself out of the device list.
				if (texture is TextureUV)
					(texture as TextureUV).m_dRemoveTexture = new TextureRemovalDelegate(RemoveTextureFromList);
			}
		}


		/// <summary>
		/// Scales the fourth byte of every 4-byte pixel (alpha) in level 0 by alphaLevel / 255.
		/// Example: alpha 200 with level 128 gives 25600 / 255 = 100.
		/// </summary>
		private static void SetTextureAlpha(SharpDX.Direct3D9.Texture texture, int alphaLevel)
		{
			if (texture != null && !texture.IsDisposed)
			{
				SharpDX.DataStream d3dDataStream = null;
				SharpDX.DataRectangle rect = texture.LockRectangle(0, SharpDX.Direct3D9.LockFlags.None, out d3dDataStream);

				if (d3dDataStream != null)
				{
					int dataLength = (int)(d3dDataStream.Length);

					//collect data
					byte[] bytes = new byte[d3dDataStream.Length];
					d3dDataStream.ReadRange<byte>(bytes, 0, dataLength);
					for (int i = 3; i < dataLength; i += 4) //take one out of four bytes, alpha
					{
						bytes[i] =
						   (byte)((uint)(bytes[i] * alphaLevel) / 255);
					}
					// The read advanced the stream to its end, so the position is reset to 0 to
					// overwrite the same bytes.
					d3dDataStream.Position = 0;
					//write it back
					d3dDataStream.WriteRange<byte>(bytes);

					d3dDataStream.Dispose();
				}

				texture.UnlockRectangle(0);
			}
		}

		#endregion
	}
}
