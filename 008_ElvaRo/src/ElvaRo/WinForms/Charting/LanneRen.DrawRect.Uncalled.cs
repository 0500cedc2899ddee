// Uncalled members of LanneRen.DrawRect.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (RenderConversions, RenderGradientDirection, RenderBitmapLayout, FillRectAlt, DrawBitmapInRect, BitmapFill m_bitmap/m_iTextureIndex/m_imageTint/m_mirrorStyle/m_tileScale, m_clrFirst/m_clrSecond). DrawRect: the first-commit body of the method (the built DrawRect is a method-level join from 016, see LanneRen.LegendBoxSeriesItem.cs).
using System;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable	{
    {
		/// <summary>
		/// Fills an event marker with a two-color gradient and an optional bitmap. The clip
		/// rectangle comes from the view cache, not from a parameter.
		/// </summary>
		private void DrawRectFillLinearGradient(PointInt anchorPointAbsolute, RenderingDefinitions.PointFloat anchorPointRelative, SizeInt rectAbsoluteSize, EventMarkerFill markerFill, bool useClip, double rotateDegrees, BorderType borderType, float lineWidthDIP, ColorRD clLine, ColorRD clBorder) {
			// With no m_rd nothing is drawn, whatever the style.
			if (m_rd == null) return;

			//! if no fill style selected, and no border selected, then no painting:
			if (markerFill.m_enumStyle == RectFillStyle.None) {
				if (borderType == BorderType.None || lineWidthDIP <= 0.0f) return;
			}

			RectangleRD rectClipRenderEngine = RectangleRD.Empty;
			if (useClip) {
				rectClipRenderEngine = m_rd.GetClipRect();
				m_rd.SetClipRect(m_viewXY.m_rectCache4);
			}

			ColorRD clrA = markerFill.m_clrFirst;
			ColorRD clrB = markerFill.m_clrSecond;
			Direction direction = markerFill.m_enumGradientDirection;
			// With no fill style, the first color becomes transparent and the gradient is turned
			// off, so only the border shows.
			if (markerFill.m_enumStyle == RectFillStyle.None) {
				clrA = ColorRD.Transparent;
				direction = Direction.None;
			}
			PointInt m_ptiAnchor = new PointInt(anchorPointAbsolute.X, anchorPointAbsolute.Y);
			SizeInt m_ptiSize = new SizeInt(rectAbsoluteSize.Width, rectAbsoluteSize.Height);
			RenderingDefinitions.PointFloat pointAnchorRel = new RenderingDefinitions.PointFloat(anchorPointRelative.X, anchorPointRelative.Y);
			// ColorOverBitmap skips this first fill and paints it after the bitmap instead.
			if (markerFill.m_enumStyle != RectFillStyle.ColorOverBitmap) {
				m_rd.FillRectAlt(pointAnchorRel, (RenderingDefinitions.PointFloat) m_ptiAnchor, (SizeFloat) m_ptiSize, clrA, clrB, (RenderGradientDirection) direction, rotateDegrees, RenderConversions.ConvertBorderType(borderType), lineWidthDIP, clLine, clBorder);
			}

			if (useClip) {
				m_rd.SetClipRect(rectClipRenderEngine);
			}

			if (markerFill.m_enumStyle == RectFillStyle.Bitmap || markerFill.m_enumStyle == RectFillStyle.ColorOverBitmap) {
				//! background bitmap:
				RectangleRD rectClipRenderEngine2 = RectangleRD.Empty;
				if (useClip) {
					rectClipRenderEngine2 = m_rd.GetClipRect();
					m_rd.SetClipRect(m_viewXY.m_rectCache4);
				}

                // Same texture rule as in DrawRect: create on a negative index or a lost texture,
                // then keep the index in the fill.
                if (markerFill.m_bitmapFill.m_iTextureIndex < 0 || m_rd.IsTextureLost(markerFill.m_bitmapFill.m_iTextureIndex)) {
                    markerFill.m_bitmapFill.m_iTextureIndex = m_rd.CreateTexture( markerFill.m_bitmapFill.m_bitmap,  markerFill.m_bitmapFill.m_iImageAlpha);
				}

				float thicknessDipPx = 0;
			    // The bitmap is inset by the line width only for an inner border.
			    if (borderType == BorderType.Inner) thicknessDipPx = lineWidthDIP;
				lmtfh = m_rd.DrawBitmapInRect(pointAnchorRel, new RenderingDefinitions.PointFloat(m_ptiAnchor.X, m_ptiAnchor.Y), new SizeFloat(m_ptiSize.Width, m_ptiSize.Height), markerFill.m_bitmapFill.m_iTextureIndex, 
			        (RenderBitmapLayout) markerFill.m_bitmapFill.m_enumLayout, markerFill.m_bitmapFill.m_mirrorStyle, markerFill.m_bitmapFill.m_tileScale, markerFill.m_bitmapFill.m_imageTint, rotateDegrees, thicknessDipPx);
				
				if (useClip) {
					m_rd.SetClipRect(rectClipRenderEngine2);
				}
			}

			if (markerFill.m_enumStyle == RectFillStyle.ColorOverBitmap) {
				// Color and border over the bitmap. Here the border comes with the fill call, so
				// ColorOverBitmap draws its border only once.
				m_rd.FillRectAlt(pointAnchorRel, (RenderingDefinitions.PointFloat) m_ptiAnchor, (SizeFloat) m_ptiSize, clrA, clrB, (RenderGradientDirection) direction, rotateDegrees, RenderConversions.ConvertBorderType(borderType), lineWidthDIP, clLine, clBorder);
			}
		}

            /// <summary>
        /// Paints one rectangle in order: fill, then the bitmap, then color over the bitmap, then
        /// the border. Each layer that uses the clip saves the previous clip and puts it back.
        /// </summary>
        internal void DrawRect(RectangleRD rectRelative, RenderingDefinitions.PointFloat anchorPointRelative, Fill fill, bool useClip, RectangleRD rectClip, double rotateDegrees, BorderType borderType, float lineWidthDIP, ColorRD clLine, ColorRD clBorder, bool bEnableAA, bool bUseGDI = false) {
			//! if no fill style selected, and no border selected, then no painting:
			if (fill.m_enumStyle == RectFillStyle.None) {
				// With no fill, painting goes on only if there is a border with a positive width.
				// A zero or negative width counts as no border.
				if (borderType == BorderType.None || lineWidthDIP <= 0.0f) return;
			}

		    if (bUseGDI)
		    {
		        // With the GDI path chosen, a null lmtlq means nothing is drawn. Without GDI, m_rd
		        // must be non-null instead.
		        if (lmtlq == null)
		            return;
		    }
		    else
		    {
                if (m_rd == null)
                    return;
            }

			// Holds the previous clip so it can be put back after the fill. It stays Empty when
			// useClip is false.
			RectangleRD rectClipRenderEngine = RectangleRD.Empty;
			if (useClip) {
			    if (bUseGDI)
			    {
			        rectClipRenderEngine = lmtlq.dyckz();
			        lmtlq.dycla(rectClip);
			    }
			    else
			    {
                    rectClipRenderEngine = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectClip);
                }
			}

			// The border later uses this copy of the incoming rectangle.
			RectangleRD rectOne_tmp = rectRelative;
			SizeFloat rectRelSizeF = new SizeFloat(rectRelative.Width, rectRelative.Height);

            // On the engine path, pixel snapping (the second flag) is on only when anti-aliasing
            // is off. On the GDI path it is always off.
            DrawRectImpl(rectRelative, anchorPointRelative, rotateDegrees, fill, true, !bUseGDI && !bEnableAA, bUseGDI);
			if (useClip) {
			    if (bUseGDI)
			    {
			        lmtlq.dycla(rectClipRenderEngine);
			    }
			    else
			    {
			        m_rd.SetClipRect(rectClipRenderEngine);
			    }
			}

			// Bitmap and ColorOverBitmap both draw the bitmap. ColorOverBitmap paints its color
			// again afterwards, so the color ends up on top.
			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap) {
				//! background bitmap:
				if (fill.m_bitmapFill != null) {
					// A separate saved clip for the bitmap layer, restored after the bitmap is
					// drawn.
					RectangleRD rectClipRenderEngine2 = RectangleRD.Empty;
					if (useClip) {
					    if (bUseGDI)
					    {
					        rectClipRenderEngine2 = lmtlq.dyckz();
					        lmtlq.dycla(rectClipRenderEngine);
					    }
					    else
					    {
					        rectClipRenderEngine2 = m_rd.GetClipRect();
					        m_rd.SetClipRect(rectClip);
					    }
					}

				    if (bUseGDI)
				    {
				        float thicknessDipPx = 0;
				        // GDI takes the inner border width in pixels, so the DIP width is
				        // converted here. The engine path passes DIP unchanged. An inner border
				        // gives the bitmap this thickness; other border types give 0.
				        if (borderType == BorderType.Inner) thicknessDipPx = DpiHelper.DipToPx(lineWidthDIP,true);
				        if (fill.m_bitmapFill.m_enumLayout == FillStyleBitmap.LayoutStyle.Centered)
				        {

				            // For Centered layout the bitmap is drawn at its own center, so the
				            // anchor is moved to the rotated rectangle's center. Example: anchor
				            // (0,0) on a 100x40 rect gives offset (50,-20). At 0 degrees the drawn
				            // center moves +50 in X and +20 in Y, because Y is subtracted.
				            RenderingDefinitions.PointFloat anchorPointAbsolute = new RenderingDefinitions.PointFloat(rectRelative.X + rectRelative.Width/2.0f, rectRelative.Y + rectRelative.Height/2.0f);
				            PointFloat offsetFromCenter = new PointFloat((0.5f - anchorPointRelative.X)*rectRelative.Width, (anchorPointRelative.Y - 0.5f)*rectRelative.Height);


				            PointFloat result = MathRoutines.Rotate(new PointFloat(offsetFromCenter.X, offsetFromCenter.Y),
				                MathRoutines.DegreesAsRadians(rotateDegrees));

				            // The int casts truncate toward zero, so 12.7 becomes 12. The moved
				            // anchor stays on whole pixels.
				            anchorPointAbsolute.X += (int) result.X;
				            anchorPointAbsolute.Y -= (int) result.Y;
				            lmtlq.DrawBitmapInRect(new RenderingDefinitions.PointFloat(0.5f, 0.5f), anchorPointAbsolute, rectRelSizeF,
				                fill.m_bitmapFill, rotateDegrees, thicknessDipPx);
				        }
				        else
				        {

				            RenderingDefinitions.PointFloat anchorPointAbsolute = new RenderingDefinitions.PointFloat(rectRelative.X + rectRelative.Width/2.0f,
				                rectRelative.Y + rectRelative.Height/2.0f);
				            lmtlq.DrawBitmapInRect(anchorPointRelative, anchorPointAbsolute, rectRelSizeF,
				                fill.m_bitmapFill, rotateDegrees, thicknessDipPx);
				        }

				        if (useClip)
				        {
				            lmtlq.dycla(rectClipRenderEngine2);
				        }

				    }
				    else
				    {
                        // A texture is created when there is none yet (negative index) or when the
                        // existing one was lost. The new index is stored back into the fill, so
                        // later calls reuse it.
                        if (fill.m_bitmapFill.m_iImageSurfaceIx < 0 || m_rd.IsTextureLost(fill.m_bitmapFill.m_iImageSurfaceIx)) {
                            fill.m_bitmapFill.m_iImageSurfaceIx = m_rd.CreateTexture( fill.m_bitmapFill.m_bitmap, fill.m_bitmapFill.m_iImageAlpha);
				        }

				        // Smoothing is applied only when the fill asks for a filter and
				        // anti-aliasing is on. Otherwise sampling uses Point.
				        if (fill.m_bitmapSmoothingFilter != RectFillStyleBitmap.SmoothingFilter.None &&
				            m_renderOptions.m_uiAntiAliasLevel != 0) {
				            m_rd.SetSamplerState(0, SamplerState.MinFilter, (TextureFilter) fill.m_bitmapSmoothingFilter);
				            m_rd.SetSamplerState(0, SamplerState.MagFilter, (TextureFilter) fill.m_bitmapSmoothingFilter);
				        } else {
				            m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Point);
				            m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Point);
				        }

				        float thicknessDipPx = 0;
				        if (borderType == BorderType.Inner) thicknessDipPx = lineWidthDIP;
				        if (fill.m_bitmapFill.m_enumLayout == FillStyleBitmap.LayoutStyle.Centered) {

				            RenderingDefinitions.PointFloat anchorPointAbsolute = new RenderingDefinitions.PointFloat(rectRelative.X + rectRelative.Width/2.0f, rectRelative.Y + rectRelative.Height/2.0f);
				            RenderingDefinitions.PointFloat offsetFromCenter = new RenderingDefinitions.PointFloat((0.5f - anchorPointRelative.X) * rectRelative.Width, (anchorPointRelative.Y - 0.5f) * rectRelative.Height);
				            RenderingDefinitions.PointFloat result = MathRoutines.RotateOffset(offsetFromCenter,
				            MathRoutines.DegreesAsRadians(rotateDegrees));

				            anchorPointAbsolute.X += (int) result.X;
				            anchorPointAbsolute.Y -= (int) result.Y;
				            lmtfh = m_rd.DrawBitmapInRect(new RenderingDefinitions.PointFloat(0.5f, 0.5f), anchorPointAbsolute, rectRelSizeF,
				                fill.m_bitmapFill.m_iImageSurfaceIx, (RenderBitmapLayout) fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_mirrorStyle, fill.m_bitmapFill.m_tileScale, fill.m_bitmapFill.m_imageTint, rotateDegrees, thicknessDipPx);
				        } else {

				            RenderingDefinitions.PointFloat anchorPointAbsolute = new RenderingDefinitions.PointFloat(rectRelative.X + rectRelative.Width/2.0f, rectRelative.Y + rectRelative.Height/2.0f);
				            lmtfh = m_rd.DrawBitmapInRect(new RenderingDefinitions.PointFloat(anchorPointRelative.X,anchorPointRelative.Y), anchorPointAbsolute, rectRelSizeF,
				                fill.m_bitmapFill.m_iImageSurfaceIx, (RenderBitmapLayout) fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_mirrorStyle, fill.m_bitmapFill.m_tileScale, fill.m_bitmapFill.m_imageTint, rotateDegrees, thicknessDipPx);
				        }

				        // This resets the sampler only in the case that set a smoothing filter
				        // above. The Point case is left as set.
				        if (fill.m_bitmapSmoothingFilter != RectFillStyleBitmap.SmoothingFilter.None &&
				            m_renderOptions.m_uiAntiAliasLevel != 0) {
				            m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
				            m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
				        }

				        if (useClip) {
				            m_rd.SetClipRect(rectClipRenderEngine2);
				        }
				    }
				}
			}

			//! color over bitmap:
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap) {
				// Second pass of ColorOverBitmap, painted after the bitmap.
				DrawRectImpl(rectRelative, anchorPointRelative, rotateDegrees, fill, true, !bEnableAA, false);
			}

			//! border:
			if (!(borderType == BorderType.None) && 0.0f < lineWidthDIP) {
			    if (bUseGDI)
			    {
			        lmtlq.dyclb(rectOne_tmp, new RenderingDefinitions.PointFloat(anchorPointRelative.X, anchorPointRelative.Y),
			            rotateDegrees, RenderConversions.ConvertBorderType(borderType),
			            lineWidthDIP, clLine, clBorder);
			    }
			    else
			    {
			        m_rd.DrawRect(rectOne_tmp, new RenderingDefinitions.PointFloat(anchorPointRelative.X, anchorPointRelative.Y), rotateDegrees,
			            RenderConversions.ConvertBorderType(borderType),
			            lineWidthDIP, clLine, clBorder);
			    }
			}
		}

}
}
