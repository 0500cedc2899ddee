// Uncalled members of LanneRen.24.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (RenderConversions, RenderGradientDirection, RenderBitmapLayout, FillRectAlt, DrawBitmapInRect, BitmapFill m_bitmap/m_iTextureIndex/m_imageTint/m_mirrorStyle/m_tileScale, m_clrFirst/m_clrSecond).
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

    }
}
