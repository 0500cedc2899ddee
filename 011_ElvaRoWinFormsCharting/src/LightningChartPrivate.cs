/*
 * Renders the XY view when a map is set and draws the chart title. qbuit splits the map layers at
 * m_iRenderIntensitySeriesBeforeLayerIndex into two qbuip passes. Between those passes it calls
 * qbulu once per X-axis, or twice for a sweeping axis near its gap. Each step passes its area to
 * oapkn.atqep first and oapkr afterwards. Missing view data sets oapit and returns early. qbuiu
 * recalculates series title placement inside nvjlz, and qbuiv renders the title with its shadows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Charts;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Charts.ChartEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Debug;
using ElvaRo.WinForms.Charting.Axes;
using System.Collections;
using ElvaRo.WinForms.Charting.Dashboard;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl
    {
        private void qbuit(bool renderOption)
        {
            // Each early exit below sets oapit. A map type of None returns without setting it.
            if (m_viewXY == null)
            {
                oapit = true;
                return;
            }
            if (oapkn == null || oapkn.qwncu == null)
            {
                oapit = true;
                return;
            }
            if (m_viewXY.m_listXAxes == null)
            {
                oapit = true;
                return;
            }
            if (m_viewXY.m_listYAxes == null)
            {
                oapit = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if (map == null)
            {
                oapit = true;
                return;
            }
            if (map.m_mapType == MapsType.None)
            {
                // no maps are set - draw as usually
                return;
            }

            // Ensures qbudo runs exactly once before the map arrays are read. If nvkix is null, it
            // runs here and the flag stops the second call further down.
            bool bTempFirstRenderingDone = false;
            if (map.nvkix == null)
            {
                oapit = true;
                bTempFirstRenderingDone = true;
                qbudo();
            }

            if (map.nvkix == null)
            {
                oapit = true;
                return;
            }
            if (map.nvjql == null)
            {
                oapit = true;
                return;
            }
            if (map.nvjqm == null)
            {
                oapit = true;
                return;
            }

            if (bTempFirstRenderingDone == false)
            {
                oapit = true;
                qbudo();
            }


            int iSerieIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;

            bool bDoExtraSeparateRendering = (map.m_mapType != MapsType.None && map.nvkix != null);

            if (bDoExtraSeparateRendering)
            {
                // Layers from 0 up to, but not including, iSerieIndex are drawn here. The rest are
                // drawn after the axis series, so together the two qbuip calls cover all of nvkix.
                oapkn.atqep(m_viewXY.nvjlz);

                qbuip(map, 0, iSerieIndex - 1);

                oapkn.atqep(m_viewXY.nvjlz);

                // oapci and oapch are saved before qbudo and written back afterwards. nvjly and
                // nvjlv are then recomputed again, so later steps see the saved values rather than
                // whatever qbudo left.
                int tempMarginLeft = oapci;
                int tempMarginRight = oapch;
                oapcj = oapci;
                oapck = oapch;
                m_viewXY.nvjly = m_viewXY.pchis();
                m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
                oapit = true; qbudo();

                oapci = tempMarginLeft;
                oapch = tempMarginRight;
                oapcj = oapci;
                oapck = oapch;
                m_viewXY.nvjly = m_viewXY.pchis();
                m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
            }




            if (m_viewXY.m_listXAxes != null)
            {
                // 2d view one or several X-axes.
                IList<AxisX> tempListAxX = m_viewXY.m_listXAxes;
                foreach (AxisX xAxis in tempListAxX)
                {

                    // scroll mode - sweeping.
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        // Action 1 draws the whole X range in one pass. Action 2 is chosen once
                        // the scroll position enters the trailing gap. Example: min 0, max 100,
                        // gap 10% gives dMaxValueShiftAmountX 10, so a scroll position of 95
                        // (above 90) selects action 2.
                        int currActionType = 1;
                        double dOrigMax = xAxis.m_dMaximum - xAxis.m_dMinimum;
                        double dMaxValueShiftAmountX = (xAxis.m_dSweepingGapPercents * dOrigMax) / 100.0;
                        if (xAxis.m_dScrollPos > (xAxis.m_dMaximum - dMaxValueShiftAmountX))
                        {
                            currActionType = 2;
                        }

                        if (currActionType == 1)
                        {
                            xAxis.nvktx = m_viewXY.nvjlz;
                            oapkn.atqep(xAxis.nvktx);
                            qbulu(xAxis, xAxis.m_dMinimum, xAxis.m_dMaximum, 0, xAxis.m_dMinimum, currActionType, renderOption);
                            oapkn.atqep(oapkr);
                        }
                        else
                        {
                            // shift graph - sweeping - map graph
                            double dShiftAmountX = xAxis.m_dScrollPos - dOrigMax + dMaxValueShiftAmountX; // value min range to calculate pixel range within place the graph.
                            xAxis.nvktx.X = MathRoutines.RoundToInt(xAxis.ValueToCoord(dShiftAmountX, true));
                            xAxis.nvktx.Y = m_viewXY.nvjlz.Y;
                            xAxis.nvktx.Height = m_viewXY.nvjlz.Height;
                            // The extra 1 keeps the width one pixel short of oapci minus the right
                            // margin. A zero or negative width skips this pass.
                            xAxis.nvktx.Width = oapci - m_viewXY.m_iMarginRight - xAxis.nvktx.X - 1;
                            if (xAxis.nvktx.Width > 0)
                            {
                                // using the value range from x-axis this time - the area is not a full x-axis value range - it is partial x-value range (right start).
                                oapkn.atqep(xAxis.nvktx);
                                qbulu(xAxis, xAxis.m_dMinimum, xAxis.m_dMaximum, 0, dShiftAmountX, currActionType, renderOption);
                                // After drawing, nvktx is widened to the full oapch height and to
                                // the right edge at oapci before oapkn.atqep(oapkr) is called.
                                xAxis.nvktx.Y = 0;
                                xAxis.nvktx.Height = oapch;
                                xAxis.nvktx.Width = oapci - xAxis.nvktx.X;
                                oapkn.atqep(oapkr);
                            }

                            RectangleRD cleanRect = m_viewXY.nvjlz;
                            xAxis.nvkty.X = cleanRect.X;
                            xAxis.nvkty.Y = cleanRect.Y;
                            xAxis.nvkty.Height = cleanRect.Height;

                            // The second pass uses the axis range shifted up by one full range
                            // (min + range to max + range). Its right end is the pixel of scroll
                            // position minus range; in the example, that is the coordinate of
                            // value -5.
                            int rightSideBgX = MathRoutines.RoundToInt(xAxis.ValueToCoord(xAxis.m_dScrollPos - dOrigMax, true));

                            // The gap in pixels is the plot width between margins times the gap
                            // percentage. Example: oapci 600, margins 50 and 50, gap 10% gives 50
                            // pixels.
                            int rightSideGapX = MathRoutines.RoundToInt(((oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * xAxis.m_dSweepingGapPercents) / 100.0);
                            // If the right end plus the gap passes oapci minus the right margin,
                            // the left edge moves right by the overflow. Example: 520 + 50 = 570
                            // against a limit of 550 moves X by 20.
                            if ((rightSideBgX + rightSideGapX) > (oapci - m_viewXY.m_iMarginRight))
                            {
                                xAxis.nvkty.X += (rightSideBgX + rightSideGapX) - (oapci - m_viewXY.m_iMarginRight);
                            }

                            // A width of zero or less skips the second pass.
                            xAxis.nvkty.Width = rightSideBgX - xAxis.nvkty.X;
                            if (xAxis.nvkty.Width > 0)
                            {
                                oapkn.atqep(xAxis.nvkty);
                                qbulu(xAxis, xAxis.m_dMinimum + dOrigMax, xAxis.m_dMaximum + dOrigMax, 1, xAxis.m_dMinimum + dOrigMax, currActionType, renderOption);
                                xAxis.nvkty.Height = oapch;
                                oapkn.atqep(oapkr);
                            }
                        }
                    }
                    else
                    {
                        {
                            // Axes that are not sweeping are drawn in a single pass over their
                            // full range with action type 1.
                            xAxis.nvktx = m_viewXY.nvjlz;
                            oapkn.atqep(xAxis.nvktx);
                            qbulu(xAxis, xAxis.m_dMinimum, xAxis.m_dMaximum, 0, xAxis.m_dMinimum, 1, renderOption);
                            oapkn.atqep(oapkr);
                        }
                    }
                }
            }


            // Before the remaining layers are drawn on top, oapit is set and qbudo runs again.
            if (bDoExtraSeparateRendering)
            {
                oapkn.atqep(m_viewXY.nvjlz);

                oapit = true; qbudo();

                qbuip(map, iSerieIndex, map.nvkix.Length - 1);
            }
        }



        private void qbuiu()
        {
            // Runs only when auto-placement is enabled and nvjjp holds at least one entry.
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && 0 < m_viewXY.m_autoLabelLocator.nvjjp.Count)
            {
                try
                {
                    // Ensure that the series locator positionss are continously being calculated again in case of they were dislocated after last calculation...
                    m_viewXY.m_autoLabelLocator.CalculateLocations();
                }
                catch (Exception)
                {
                }

                // The value returned by atqeo is saved and passed back to atqep after onthv, so
                // the change to nvjlz applies only to that call.
                RectangleRD oldRect = oapkn.atqeo();
                oapkn.atqep(m_viewXY.nvjlz);

                m_viewXY.m_autoLabelLocator.onthv();

                oapkn.atqep(oldRect);
            }
        }

        private void qbuiv(ViewBase view)
        {
            if (m_title != null && m_title.m_bVisible)
            {
                oapkn.atqep(oapkr);

                // oapdi's point, nlkdh and nlkdg are copied into a new object. oapdi is replaced
                // with that copy at the end, so changes to the point made while rendering do not
                // carry over.
                tcwzm xyTextRenderAreaSave = new tcwzm();

                // oapdi is built from the view only on first use and kept for later calls.
                if (oapdi == null)
                {
                    oapdi = qbulv(view);
                }

                xyTextRenderAreaSave.nlkdi = new ElvaRo.RenderingDefinitions.PointFloat(oapdi.nlkdi.X, oapdi.nlkdi.Y);
                xyTextRenderAreaSave.nlkdh = oapdi.nlkdh;
                xyTextRenderAreaSave.nlkdg = oapdi.nlkdg;


                List<tcwui> listRSAreaColoring = new List<tcwui>();


                // The title is measured and drawn with nvjet scaled to 0.9 of its lckit.
                tcwut trp = new tcwut(m_title.nvjet, m_title.nvjet.lckit * 0.9f);
                // nvjtv is overwritten with the measured size for this render and set back to its
                // previous value once rendering ends.
                RectangleRD previousRect = m_title.nvjtv;
                m_title.nvjtv = oapfv.Invoke(m_title.m_strTitleText, trp);
                tcwui oRenderScope = new tcwui(m_title, m_title, m_title.m_strTitleText, oapdi.nlkdi, trp,
                    m_title.nvjes, (tcwsy)oapdi.nlkdh, (tcwsy)oapdi.nlkdg, m_title.m_dAngle,
                    ref m_title.nvjtv);

                oRenderScope.fppvw = oapfv.Invoke(m_title.m_strTitleText, trp);
                PointFloat renderOffset = this.qbtxw(oRenderScope, oapfv);

                // The rectangle is centred on renderOffset. Example: offset (200, 30) with size
                // 100 x 20 gives a rectangle at (150, 20).
                RectangleRD rect = new RectangleRD(renderOffset.X - m_title.nvjtv.Width / 2,
                    renderOffset.Y - m_title.nvjtv.Height / 2, m_title.nvjtv.Width, m_title.nvjtv.Height);
                qbukn(rect, new PointFloat(.5f, .5f), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle,
                    m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.nvjel, m_title.m_border.nvjem);

                // Shadow scopes are added before the title scope, so they come first in the list
                // passed to atqen.
                listRSAreaColoring.AddRange(m_title.m_shadow.ufraw(oRenderScope));
                listRSAreaColoring.Add(oRenderScope);
                oapkn.atqen(listRSAreaColoring);

                m_title.nvjtv = previousRect;
                oapdi = xyTextRenderAreaSave;
            }

        }
    }
}
