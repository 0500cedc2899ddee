// DrawIntensitySeriesGDI, called from LanneRen.MapsGdi and LightningChart.XAxisAreas. Names: client size rbixd/rbixc, device context
// rbjfw, the GPU intensity pass DrawIntensitySeriesOfAxisX (same 7 leading parameters). The SVG branch uses
// SvgGraphics.DrawImage(image, dest, source, unit), the core's only overload taking a source rectangle.
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.SeriesXY;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        /// <summary>
        /// Draws intensity series on the software drawing path. They are first rendered on the GPU
        /// into an offscreen texture, which is captured to a bitmap and copied into the graph area
        /// of the output.
        /// </summary>
        void DrawIntensitySeriesGDI(
            Axes.AxisX axisX,
            double xAxisMin,
            double xAxisMax,
            int sweepPageIndex,
            double firstValueToDraw,
            int pageCount,
            bool hasOverlappingExcludeRange
            )
        {
            // The GPU renderer and the XY view are both needed to make the offscreen image, so
            // nothing is drawn without them.
            if (m_rd == null || m_viewXY == null)
                return;

            // Only sweep page 0 or 1 is accepted. Any other index draws nothing.
            if (sweepPageIndex < 0 || sweepPageIndex > 1)
                return;

            IList<IntensitySeriesBase> listIntensitySelection = m_viewXY.GetIntensitySeriesOfAxisX(axisX);
            if (listIntensitySelection.Count < 1)
                return;

            // If every series on this X axis is hidden, the code returns here, before any render
            // target is made or client size changed.
            bool bHasVisibleSeries = false;
            foreach (IntensitySeriesBase intensitySeries in listIntensitySelection)
            {
                if (intensitySeries.m_bVisible == true)
                {
                    bHasVisibleSeries = true;
                    break;
                }
            }
            if (bHasVisibleSeries == false)
                return;

            // The current target and its surface size are kept. The surface size becomes the
            // offscreen drawing size, and the target is set back at the end.
            int iCurrentRenderTarget = m_rd.GetRenderTarget();
            ElvaRo.RenderingDefinitions.PointInt pnSizeSavedRenderingBounds = m_rd.GetSurfaceSize(iCurrentRenderTarget);

            // Create temporary render target.
            int rtid = m_rd.CreateRenderTargetTexture(rbixd, rbixc);

            // The RenderingEngine11 renderer must be inside its own WPF render and frame scope to
            // draw. The begin and end calls are paired around the drawing.
            bool bIsRD11 = m_rd is global::ElvaRo.RenderingEngine11.RenderingEngine11;
            if (bIsRD11)
            {
                m_rd.BeginRenderWPF(pnSizeSavedRenderingBounds.X, pnSizeSavedRenderingBounds.Y);
                m_rd.StartDrawingFrame(false);
            }

            // All later drawing goes to the temporary texture. It is cleared to transparent so
            // that only the series pixels are kept.
            m_rd.SetRenderTarget(0, ref rtid, true);
            ElvaRo.RenderingDefinitions.ColorRD transparentColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
            m_rd.Clear(transparentColor, 0, 0);

            foreach (IntensitySeriesBase intensitySeries in listIntensitySelection)
            {
                // Cached geometry is freed so it is built again for the new client size set below.
                intensitySeries.FreeDrawData(false);
            }

            // Save clientsize.
            int iSavedClientSizeW = rbixd;
            int iSavedClientSizeH = rbixc;
            // Set temporary bitmap size.
            rbixd = pnSizeSavedRenderingBounds.X;
            rbixc = pnSizeSavedRenderingBounds.Y;

            int iSeriesCount = listIntensitySelection.Count;
            // Mouse highlight is switched off while drawing so it does not show up in exported or
            // printed output. The values are saved by index and put back after the draw. The Y
            // axis top and height cache is reset so it is worked out again at the swapped size.
            Highlight[] highlights = new Highlight[iSeriesCount];
            for (int i = 0; i < iSeriesCount; i++)
            {
                IntensitySeriesBase intensitySeries = listIntensitySelection[i];
                highlights[i] = intensitySeries.m_mouseHighlight;
                intensitySeries.m_mouseHighlight = Highlight.None;
                intensitySeries.m_axisY.m_bCachedTopAndHeight = false;
            }

            DrawIntensitySeriesOfAxisX(
                axisX,
                xAxisMin,
                xAxisMax,
                sweepPageIndex,
                firstValueToDraw,
                pageCount,
                hasOverlappingExcludeRange
                );

            // The highlights are put back by index, so the series list must not change during the
            // draw.
            for (int i = 0; i < iSeriesCount; i++)
            {
                listIntensitySelection[i].m_mouseHighlight = highlights[i];
            }

            if (bIsRD11)
            {
                // The frame is closed before the capture, so the texture holds the finished image.
                m_rd.EndDrawingFrame(true, false);
                m_rd.EndRenderWPF();
            }

            // bitmap to get items from
            System.Drawing.Bitmap drawingBitmap = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(rtid));
            // The clear color is turned into GDI transparency. Because alpha is dropped, any
            // series pixel whose RGB matches the clear color also turns transparent.
            drawingBitmap.MakeTransparent(System.Drawing.Color.FromArgb(transparentColor.R, transparentColor.G, transparentColor.B));

            // The source is the graph area of the offscreen image, and the destination is the same
            // area at the saved client size. This lets the image scale when the two sizes differ.
            // The one-pixel inset on each side (hence the minus 2) stops the copy from covering
            // the graph border.
            RectangleRD rdSource = new RectangleRD
                (
                m_viewXY.m_iMarginLeft + 1,
                m_viewXY.m_iMarginTop + 1,
                rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                rbixc - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2
                );
            RectangleRD rdDest = new RectangleRD
                (
                m_viewXY.m_iMarginLeft + 1,
                m_viewXY.m_iMarginTop + 1,
                iSavedClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                iSavedClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2
                );

            // When printing, a wider source is taken, starting one pixel outside the margins, and
            // mapped to a destination that begins at the top margin.
            if (rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.Print)
            {
                rdSource = new RectangleRD
                (
                m_viewXY.m_iMarginLeft - 1,
                m_viewXY.m_iMarginTop - 1,
                rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight + 1,
                rbixc - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1
                );
                rdDest = new RectangleRD
                (
                m_viewXY.m_iMarginLeft - 1,
                m_viewXY.m_iMarginTop,
                iSavedClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                iSavedClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom
                );
            }

            // SVG export has its own graphics object. All other destinations draw on the GDI
            // graphics in pixel units.
            if (rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                m_rdGDI.m_graphicsSVG.DrawImage(
                    drawingBitmap,
                    rdDest.ToRectangle(),
                    rdSource.ToRectangle(),
                    System.Drawing.GraphicsUnit.Pixel
                    );
            else
                m_rdGDI.m_graphics.DrawImage(
                    drawingBitmap,
                    rdDest.ToRectangle(),
                    rdSource.ToRectangle(),
                    System.Drawing.GraphicsUnit.Pixel
                    );

            drawingBitmap.Dispose();

            // Restore clientsize.
            rbixd = iSavedClientSizeW;
            rbixc = iSavedClientSizeH;

            // Set back the rendertarget
            m_rd.SetRenderTarget(
                0,
                ref iCurrentRenderTarget,
                bIsRD11
                );
        }
    }
}
