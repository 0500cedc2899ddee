/*
 * Draws the XY view's map in two layer ranges, one before and one after each X axis's intensity
 * series. It also draws the auto-placed series labels and the chart title. RenderMapAndXAxes stops
 * at the first missing view, axis list, map or map data, setting lmtjv to true on every such early
 * return; a map of type Off ends it without touching lmtjv. The map pass calls UpdateMapData
 * several times and restores lmtct and lmtcs around one of those calls. Sweeping X axes whose
 * scroll position has entered the gap at the right end are drawn as two segments, each with its
 * own rectangle.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows.Forms;
using ElvaRo.WinForms;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using System.Linq;
using ElvaRo.Common;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region methods
        /// <summary>
        /// Drawing order is map layers 0 to m_iRenderIntensitySeriesBeforeLayerIndex - 1, then
        /// every X axis's intensity series, then the remaining layers. renderOption is only passed
        /// through to DrawIntensitySeriesGdi.
        /// </summary>
        private void RenderMapAndXAxes(bool renderOption)
        {
            if (this.m_viewXY == null)
            {
                this.lmtjv = true;
                return;
            }

            if (this.lmtlq == null || this.lmtlq.hjsyz == null)
            {
                this.lmtjv = true;
                return;
            }

            if (this.m_viewXY.m_listXAxes == null)
            {
                this.lmtjv = true;
                return;
            }

            if (this.m_viewXY.m_listYAxes == null)
            {
                this.lmtjv = true;
                return;
            }

            var map = m_viewXY.m_map;
            if (map == null)
            {
                this.lmtjv = true;
                return;
            }
            if (map.m_mapType == ElvaRo.WinForms.Charting.Maps.Map.MapType.Off)
            {
                return;
            }
            // Tracks whether UpdateMapData already ran because naupq was null, so that exactly one
            // call happens before the remaining checks and drawing.
            bool bFirstIteration = false;
            if (map.naupq == null)
            {
                this.lmtjv = true;
                bFirstIteration = true;
                this.UpdateMapData();
            }

            if (map.naupq == null)
            {
                this.lmtjv = true;
                return;
            }
            if (map.natwa == null)
            {
                this.lmtjv = true;
                return;
            }
            if (map.natwb == null)
            {
                this.lmtjv = true;
                return;
            }

            if (bFirstIteration == false)
            {
                this.lmtjv = true;
                this.UpdateMapData();
            }

            int iSerieseBeforeLayerIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
            bool bContinue = map.m_mapType != Maps.Map.MapType.Off && map.naupq != null;
            if (bContinue)
            {
                this.lmtlq.dycla(this.m_viewXY.natrc);
                this.DrawMapToCurrentSurfaceGdi(map, 0, iSerieseBeforeLayerIndex - 1);
                this.lmtlq.dycla(this.m_viewXY.natrc);
                // lmtct and lmtcs are saved before the UpdateMapData call below. They are written
                // back after it, so whatever values that call leaves there are replaced, and natrb
                // and natqy are computed again from the restored values.
                int ipre = this.lmtct, jpre = this.lmtcs;

              this.lmtcu = this.lmtct;
                this.lmtcv = this.lmtcs;
              this.m_viewXY.natrb = this.m_viewXY.anabg();
              this.m_viewXY.natqy = this.m_viewXY.GetGraphSegmentInfo();

              this.lmtjv = true;
              this.UpdateMapData();
              this.lmtct = ipre;
              this.lmtcs = jpre;
              this.lmtcu = this.lmtct;
              this.lmtcv = this.lmtcs;
              this.m_viewXY.natrb = this.m_viewXY.anabg();
              this.m_viewXY.natqy = this.m_viewXY.GetGraphSegmentInfo();
            }
            if (this.m_viewXY.m_listXAxes != null)
            {
                foreach (var xaxis in this.m_viewXY.m_listXAxes)
                {
                    // Sweeping mode, for example minimum 0, maximum 100 and a 10 percent gap: w =
                    // 100 and dExtraSweeping = 10. A scroll position of 95 is above 90, so iidx
                    // becomes 2 and two segments are drawn. At 80 a single segment over the whole
                    // graph area is drawn.
                    if (xaxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        int iidx = 1;
                        var w = xaxis.m_dMaximum - xaxis.m_dMinimum;
                        var dExtraSweeping = (xaxis.m_dSweepingGapPercents * w) / 100.0;
                        if (xaxis.m_dScrollPos > xaxis.m_dMaximum - dExtraSweeping)
                        {
                            iidx = 2;
                        }
                        if (iidx == 1)
                        {
                            xaxis.navbl = m_viewXY.natrc;
                            this.lmtlq.dycla(xaxis.navbl);
                            DrawIntensitySeriesGdi(xaxis, xaxis.m_dMinimum, xaxis.m_dMaximum, 0, xaxis.m_dMinimum, iidx, renderOption);
                            this.lmtlq.dycla(this.lmtlu);
                        }
                        else
                        {
                            // With the numbers above, d0 = 95 - 100 + 10 = 5. The first segment
                            // starts at the coordinate of value 5 and extends to lmtct minus the
                            // right margin minus one pixel.
                            double d0 = xaxis.m_dScrollPos - w + dExtraSweeping;
                            xaxis.navbl.X = MathRoutines.RoundToInt(xaxis.ValueToCoord(d0, true));
                            xaxis.navbl.Y = m_viewXY.natrc.Y;
                            xaxis.navbl.Height = m_viewXY.natrc.Height;

                            xaxis.navbl.Width = this.lmtct - (m_viewXY.m_iMarginRight) - xaxis.navbl.X - 1;
                            // A segment that starts at or beyond the right margin has zero or
                            // negative width and is skipped. The later changes to navbl's Y,
                            // Height and Width only happen after drawing.
                            if (xaxis.navbl.Width > 0)
                            {
                                this.lmtlq.dycla(xaxis.navbl);
                                this.DrawIntensitySeriesGdi(xaxis, xaxis.m_dMinimum, xaxis.m_dMaximum, 0, d0, iidx, renderOption);

                                xaxis.navbl.Y = 0;
                                xaxis.navbl.Height = this.lmtcs;
                                xaxis.navbl.Width = this.lmtct - xaxis.navbl.X;
                                this.lmtlq.dycla(this.lmtlu);
                            }

                            RectangleRD svalue = m_viewXY.natrc;
                            xaxis.navbm.X = svalue.X;
                            xaxis.navbm.Y = svalue.Y;
                            xaxis.navbm.Height = svalue.Height;

                            // i0 is the pixel coordinate of the scroll position moved back by one
                            // full range. i1 is the gap width in pixels, for example (600 - 50 -
                            // 50) * 10 / 100 = 50.
                            int i0 = MathRoutines.RoundToInt(xaxis.ValueToCoord(xaxis.m_dScrollPos - w, true));
                            int i1 = MathRoutines.RoundToInt((this.lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * xaxis.m_dSweepingGapPercents / 100.0);
                            // When i0 plus the gap would pass the right edge of the graph, the
                            // second segment's left edge moves right by the overflow. This keeps
                            // the gap inside the plot.
                            if (i0 + i1 > this.lmtct - m_viewXY.m_iMarginRight)
                            {
                                xaxis.navbm.X += (i0 + i1) - (this.lmtct - m_viewXY.m_iMarginRight);
                            }

                            xaxis.navbm.Width = i0 - xaxis.navbm.X;
                            if (xaxis.navbm.Width > 0)
                            {
                                this.lmtlq.dycla(xaxis.navbm);
                                // The second segment is drawn with the axis range shifted up by w,
                                // for example 100 to 200. It uses segment index 1, while the first
                                // segment uses 0.
                                this.DrawIntensitySeriesGdi(xaxis, xaxis.m_dMinimum + w, xaxis.m_dMaximum + w, 1, xaxis.m_dMinimum + w, iidx, renderOption);
                                xaxis.navbm.Height = this.lmtcs;
                                this.lmtlq.dycla(this.lmtlu);
                            }
                        }
                    }
                    else
                    {
                        // Non-sweeping axes draw their intensity series once, over the whole natrc
                        // rectangle, with segment index 1.
                        xaxis.navbl = m_viewXY.natrc;
                        this.lmtlq.dycla(xaxis.navbl);
                        DrawIntensitySeriesGdi(xaxis, xaxis.m_dMinimum, xaxis.m_dMaximum, 0, xaxis.m_dMinimum, 1, renderOption);
                        this.lmtlq.dycla(this.lmtlu);
                    }
                }
            }
            if (bContinue)
            {
                this.lmtlq.dycla(this.m_viewXY.natrc);
                this.lmtjv = true;
                this.UpdateMapData();
                // Draws the map layers from the threshold index to the last entry of naupq, over
                // the series drawn above.
                this.DrawMapToCurrentSurfaceGdi(map, iSerieseBeforeLayerIndex, map.naupq.Length - 1);
            }
        }

        /// <summary>
        /// Runs only when series title auto-placement is enabled and at least one title location is
        /// registered.
        /// </summary>
        private void RenderAutoPlacedLabels()
        {
            if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
            {
                if (0 < this.m_viewXY.m_autoLabelLocator.m_seriesTitleLocations.Count)
                {
                    // Any exception from CalculateLocations is discarded, so HandleRendering still
                    // runs with whatever locations are stored.
                    try
                    {
                        this.m_viewXY.m_autoLabelLocator.CalculateLocations();
                    }
                    catch (Exception)
                    {
                    }

                    // The value from dyckz is kept and passed back to dycla after HandleRendering.
                    // natrc applies only while the labels are drawn.
                    ElvaRo.RenderingDefinitions.RectangleRD oldClipping = this.lmtlq.dyckz();
                    this.lmtlq.dycla(this.m_viewXY.natrc);

                    this.m_viewXY.m_autoLabelLocator.HandleRendering();

                    this.lmtlq.dycla(oldClipping);
                }
            }
        }

        /// <summary>
        /// Draws nothing unless a title exists and is visible. The title's m_rectText is
        /// overwritten with a fresh measurement while drawing and put back afterwards, and
        /// m_titlePosition is cleared at the end.
        /// </summary>
        private void RenderChartTitle(ElvaRo.WinForms.Charting.Views.ViewBase view)
        {
            if (this.m_title != null && this.m_title.m_bVisible)
            {
                this.lmtlq.dycla(this.lmtlu);
                var titlePosition = new ChartTitlePosition();
                // The position is computed with the lmtgt delegate, which also measures the title
                // text below.
                m_titlePosition = GetChartTitlePosition(view, lmtgt, true);
                titlePosition.Location = new ElvaRo.RenderingDefinitions.PointFloat(m_titlePosition.Location.X, m_titlePosition.Location.Y);
                titlePosition.TextHorizAlign = m_titlePosition.TextHorizAlign;
                titlePosition.TextVertAlign = m_titlePosition.TextVertAlign;
                List<BatchTextDrawItem> textItems = new List<BatchTextDrawItem>();
                ElvaRo.RenderingDefinitions.RectangleRD prevTextRect = m_title.m_rectText;
                m_title.m_rectText = lmtgt.Invoke(m_title.m_strTitleText, m_title.m_font);
                BatchTextDrawItem titleText = new BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText, m_titlePosition.Location, m_title.m_font, m_title.m_color, (ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextHorizAlign, (ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextVertAlign, m_title.m_dAngle, ref m_title.m_rectText);
                titleText.m_rectFTextMeasured = m_title.m_rectText;
                // The fill and border rectangle is centered on the point ibimb returns and sized
                // to the measured text. With (0.5, 0.5) as the pivot, it rotates by m_dAngle about
                // its own center.
                ElvaRo.RenderingDefinitions.PointFloat titleCenter = ibimb(titleText, lmtgt);
                ElvaRo.RenderingDefinitions.RectangleRD titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(titleCenter.X - m_title.m_rectText.Width / 2F, titleCenter.Y - m_title.m_rectText.Height / 2F, m_title.m_rectText.Width, m_title.m_rectText.Height);
                this.DrawRectFillRotatedBorderedGDI(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5F, 0.5F),
                              m_title.m_fill,
                              false,
                              ElvaRo.RenderingDefinitions.RectangleRD.Empty,
                              m_title.m_dAngle,
                              ChartExtensions.ToBorderKind(m_title.m_border.m_style),
                              (float)m_title.m_border.m_dWidth,
                              m_title.m_border.m_color1,
                              m_title.m_border.m_color2);


                // Shadow items are added before the title text. The list passed to dyckv then has
                // the shadows first and the text last.
                textItems.AddRange(m_title.m_shadow.CreateShadowStackItems(titleText));
                textItems.Add(titleText);

                this.lmtlq.dyckv(textItems);
                m_title.m_rectText = prevTextRect;
                this.m_titlePosition = null;
            }
        }
        #endregion methods
    }
}
