// Uncalled members of LanneRen.WindowMessages.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (width, height, ibjbl, ChartTitle.m_RectangleRD). ibjbw: the first-commit body of the method; the built ibjbw is 016's DrawIntensitySeriesGDI (method-level join;
// its body runs on GetBitmapID, MaskBitmap, ClearBitmap, SetFrameMargin, FramePos, RenderingGL5, declared nowhere).
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Linq;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Places the chart title. It returns the title centre position and its alignment flags. A
        /// missing view or title returns a default geometry.
        /// </summary>
        private OverlayGeometry ibjbx(Views.ViewBase view)
        {
            OverlayGeometry geometry = new OverlayGeometry();
            
            if (view == null || m_title == null)
            {
                return geometry;
            }

            geometry.align = Alignment.Center;

            float leftMargin = 0;
            float rightMargin = 0;
            float topMargin = 0;
            float bottomMargin = 0;

            float topPadding = 0;
            float bottomPadding = 0;
            float leftPadding = 0;
            float rightPadding = 0;

            if (view is Charting.Views.ViewXY.ViewXY)
            {
                var viewXY = view as Views.ViewXY.ViewXY;

                var marginTop = viewXY.m_iMarginTop;
                var marginBottom = viewXY.m_iMarginBottom;
                leftMargin = viewXY.m_iMarginLeft;
                rightMargin = viewXY.m_iMarginRight;

                // Padding is only added when the axis layout adjusts its margins automatically.
                // Views other than ViewXY use zero margins and zero padding.
                topPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingTop : 0;
                bottomPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingBottom : 0;
                leftPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingLeft : 0;
                rightPadding = viewXY.AxisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingRight : 0;
            }

            // Measure the title only when no size is stored yet, including a stored rectangle with
            // zero height.
            if (m_title.m_RectangleRD == RectangleRD.Empty || m_title.m_RectangleRD.Height == 0)
            {
                m_title.m_RectangleRD = MeasureText(m_title.m_strTitleText, m_title.m_font);
            }

            var titleHeight = (Int32)m_title.m_RectangleRD.Height;
            var titleMiddleHeight = (float)titleHeight / 2;
            var titleY = 0f;

            // These checks rely on the enum order: all top alignments lie between TopLeft and
            // TopRight, and all bottom ones between BottomLeft and BottomRight.
            if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.TopLeft
                && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
            {
                // titleY is the vertical centre. With a 20 px title, the top alignments start at
                // 10 and the bottom ones at height - 10.
                titleY = titleMiddleHeight;
            }
            else if ((int)m_title.m_enumAlign >= (int)ChartTitleAlignment.BottomLeft
                     && (int)m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
            {
                titleY = this.height - titleMiddleHeight;
            }
            else
            {
                titleY = this.height / 2f;
            }

            float titleX = 0;
            float borderThicknessTotal = 0;
            BorderType borderType = m_title.m_border.m_style;
            if (borderType != BorderType.None)
            {
                borderThicknessTotal = (float)m_title.m_border.m_dWidth;
            }

            // From this point borderThicknessTotal is 0, so none of the border terms below move
            // the title.
            borderThicknessTotal = 0;

            switch (m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    titleX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + leftPadding;
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.BottomLeft:
                    titleX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + leftPadding;
                    titleY += +m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.TopLeftMargin:
                    titleX = leftMargin + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.BottomLeftMargin:
                    titleX = leftMargin + m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Far;

                    break;

                case ChartTitleAlignment.TopCenter:
                    // Centred titles shift by half the difference of the left and right padding.
                    // With padding 40 and 10, the title moves 15 px to the right of width / 2.
                    titleX = width / 2f + m_title.m_offset.m_iX + leftPadding / 2 - rightPadding / 2;
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Center;
                    break;

                case ChartTitleAlignment.BottomCenter:
                    titleX = width / 2f + m_title.m_offset.m_iX + leftPadding / 2 - rightPadding / 2;
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Center;
                    break;

                case ChartTitleAlignment.TopRightMargin:
                    titleX = width - rightMargin + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.BottomRightMargin:
                    titleX = width - rightMargin + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0);
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.TopRight:
                    titleX = width + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - rightPadding;
                    titleY += borderThicknessTotal + m_title.m_offset.m_iY + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + topPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.BottomRight:
                    titleX = width + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - rightPadding;
                    titleY += m_title.m_offset.m_iY - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - bottomPadding;
                    geometry.verticalAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.LeftCenter:
                    titleX = m_title.m_offset.m_iX + (borderType == BorderType.Outer ? borderThicknessTotal : 0) + leftPadding;
                    titleY += m_title.m_offset.m_iY - bottomPadding / 2 + topPadding / 2;
                    geometry.verticalAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.RightCenter:
                    titleX = this.width + m_title.m_offset.m_iX - (borderType == BorderType.Outer ? borderThicknessTotal : 0) - rightPadding;
                    titleY += m_title.m_offset.m_iY - bottomPadding / 2 + topPadding / 2;
                    geometry.verticalAlign = Alignment.Near;
                    break;
            }

            geometry.offset.X = (int)titleX;
            geometry.offset.Y = (int)titleY;

            // With the 3D effect on, the offset and both alignments are replaced by the result of
            // ibjbl.
            if (m_title.m_bUse3DEffect)
            {
                geometry.offset = ibjbl(m_title, ref geometry.align, ref geometry.verticalAlign);
            }

            return geometry;
        }

            /// <summary>
        /// Draws the intensity series of one X axis into a separate, cleared bitmap, then copies
        /// the plot area of that bitmap onto the chart graphics. iIntensityPoint must be 0 or 1,
        /// otherwise nothing is drawn.
        /// </summary>
        private void ibjbw(Charting.Axes.AxisX axisX, double dX, double dY, int iIntensityPoint, double dIntensity, int iIValueIndex,
                                     bool bDrawIntensityMarker)
        {
            if (m_rd == null) return;
            if (m_viewXY == null) return;

            // Any other point index returns here before any renderer state is touched, so nothing
            // has to be restored.
            if (iIntensityPoint < 0 || iIntensityPoint > 1) return;


            System.Collections.Generic.IList<Charting.SeriesXY.IntensitySeriesBase> _intensitySeriesListOfAxisX = m_viewXY.GetIntensitySeriesOfAxisX(axisX);

            //count visible
            if (_intensitySeriesListOfAxisX.Count < 1)
                return;

            bool _atLeastOneVisible = false;

            // Stop at the first visible series. Rendering the off-screen bitmap is only worth
            // doing when there is something to show.
            foreach (Charting.SeriesXY.IntensitySeriesBase _intSeries in _intensitySeriesListOfAxisX)
            {
                if (_intSeries.m_bVisible)
                {
                    _atLeastOneVisible = true;
                    break;
                }
            }

            if (!_atLeastOneVisible) return;


            // Save the active bitmap and frame position so the renderer can be put back after the
            // off-screen pass. The branch at the end of the method depends on these values.
            Int32 iRenderingBitmapOld = m_rd.GetRenderTarget();
            PointInt iPointOld = m_rd.FramePos(iRenderingBitmapOld);

            int iRenderingBitmap = m_rd.GetBitmapID(width, height);


            bool bGL5 = (m_rd is ElvaRo.DirectX.Graphics3D.RenderingGL5);

            if (bGL5)
                m_rd.CopyBackBufferToDevice(false);

            // Switch to the new bitmap and clear it to fully transparent black. Only pixels drawn
            // by the series then cover the chart when the bitmap is copied.
            m_rd.MaskBitmap(0, ref iRenderingBitmap, true);
            ColorRD colorRd = new ColorRD(0, 0, 0, 0);
            m_rd.ClearBitmap(colorRd, 0);

            m_rd.SetClipRect(m_viewXY.natrc);
            // Drop cached draw data so each series rebuilds it for the new target bitmap.
            foreach (Charting.SeriesXY.IntensitySeriesBase _intSeries in _intensitySeriesListOfAxisX)
                _intSeries.FreeDrawData(false);

            int m_iLwidthOld = width;
            int m_iLhigthOld = height;

            int m_iMarginLeftOld = m_viewXY.m_iMarginLeft;
            int m_iMarginTopOld = m_viewXY.m_iMarginTop;
            int m_iMarginRightOld = m_viewXY.m_iMarginRight;
            int m_iMarginBottomOld = m_viewXY.m_iMarginBottom;

            // The frame margins are saved above and restored after the copy. They must be restored
            // on every path out of this method.
            m_rd.SetFrameMargin(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);

            int _intSeriesCount = _intensitySeriesListOfAxisX.Count;
            Highlight[] _highlightsOfIntensitySeries = new Highlight[_intSeriesCount];

            // Mouse highlights are cleared while drawing so the off-screen copy shows no
            // highlight. They are put back right after the draw call, in the same index order.
            for (int i = 0; i < _intSeriesCount; i++)
            {
                Charting.SeriesXY.IntensitySeriesBase _intSeries = _intensitySeriesListOfAxisX[i];
                _highlightsOfIntensitySeries[i] = _intSeries.m_mouseHighlight;
                _intSeries.m_mouseHighlight = Highlight.None;
                // This flag must be cleared too, otherwise a point highlight would stay in the
                // drawn image.
                _intSeries.natkq.navdt = false; //add! highlight of point won't be removed otherwise
            }

            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lmtke);

            ibiwu(axisX, dX, dY, iIntensityPoint, dIntensity, iIValueIndex, bDrawIntensityMarker, true);

            for (int i = 0; i < _intSeriesCount; i++)
            {
                _intensitySeriesListOfAxisX[i].m_mouseHighlight = _highlightsOfIntensitySeries[i];
            }

            if (bGL5)
                m_rd.FlipGL5Enabled(true, false);


            Bitmap _bmp = global::BitmapDataWinForms.GetImage(m_rd.CaptureRenderTargetToBitmap(iRenderingBitmap));

            //need to crop 1px on top and left to make "margins" same as in "normal renderer"
            RectangleRD rectClip = new RectangleRD((m_viewXY.m_iMarginLeft + 1), (m_viewXY.m_iMarginTop + 1),
                                                     width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                                                     height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);
            RectangleRD rectDest = new RectangleRD((m_viewXY.m_iMarginLeft + 1), (m_viewXY.m_iMarginTop + 1), 
                                                     m_iLwidthOld - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2,
                                                     m_iLhigthOld - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);

            // This renderer mode uses a rectangle 1 px larger on the top and left, and keeps the
            // destination top on the margin itself.
            if (m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.Print)
            {
                rectClip = new RectangleRD(m_viewXY.m_iMarginLeft - 1, m_viewXY.m_iMarginTop - 1,
                    m_iLwidthOld - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight + 1,
                    m_iLhigthOld - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1);

                rectDest = new RectangleRD(m_viewXY.m_iMarginLeft - 1, m_viewXY.m_iMarginTop,
                    width - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight,
                    height - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom);
            }

            if (m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
            {
                lmtlq.hjsza.tquij(_bmp, rectDest.GraphicsRect(),
                                                                     rectClip.GraphicsRect());
            }
            else
            {
                //drawing destination rectangle refers to submbmp and not actual transparent image, thus we change it to Pixel
                lmtlq.hjsyz.DrawImage((Image)_bmp, rectDest.GraphicsRect(), rectClip.GraphicsRect(), GraphicsUnit.Pixel);
            }

            // The bitmap taken from the renderer is only needed for this copy, so it is disposed
            // here.
            _bmp.Dispose();

            m_rd.SetFrameMargin(m_iMarginLeftOld, m_iMarginTopOld, m_iMarginRightOld, m_iMarginBottomOld);


            // A non-negative old id means a bitmap was active before: switch back to it. Otherwise
            // the old frame position is set again and a bitmap id is taken for it.
            if (0 <= iRenderingBitmapOld)
            {
                m_rd.MaskBitmap(0, ref iRenderingBitmapOld, bGL5);
                m_rd.ResetBackground();
                return;
            }
            else
            {
                m_rd.SetFramePos(iPointOld.X, iPointOld.Y, false);

                iRenderingBitmapOld = m_rd.GetBitmapID(iPointOld.X, iPointOld.Y);
                m_rd.MaskBitmap(0, ref iRenderingBitmapOld, bGL5);
                return;
            }

        }

}
}
