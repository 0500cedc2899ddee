/*
 * Rebuilds the cached render geometry for XY point-line series and stock series when a view pass
 * covers the X range minX..maxX. UpdatePointLineSeriesDrawData first runs guard checks and turns
 * per-index change markers, empty lists and scroll state into recalculation flags. It then handles
 * error bars, then line data, then point data. Each section either rebuilds geometry through ycjjc
 * or ycjje and the m_rd renderer, or shifts and merges the existing geometry by a pixel offset.
 * Series fields keep the previous pass's maxX (nvkcd, nvkce, nvkbr), counts and pixel positions,
 * and m_stat.VisibleXMin is written at the end, so each call is measured against the one before
 * it. UpdateStockSeriesDrawData runs a similar guard sequence and then hands the work to qbugq.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting {
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable {

        /// <summary>
        /// Refreshes draw data for one series and one draw-data index. The code treats index 0 and
        /// every other index as two separate sets of lists. Whether geometry is rebuilt or only
        /// shifted depends on how minX and maxX compare with the values stored on the series by the
        /// previous call.
        /// </summary>
        private void UpdatePointLineSeriesDrawData(
            ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase series,
            int drawDataIndex,
            double minX,
            double maxX,
            double auxValue,
            int sweepPageCount,
            bool forNewPoints) {

            // nvkcm is cleared before fofqd receives it by ref, so a true value left from an
            // earlier call cannot skip this one. If fofqd sets it, the whole update is skipped and
            // nothing on the series changes.
            series.nvkcm = false;
            series.fofqd(ref series.nvkcm);
            if (series.nvkcm) {
                return;
            }

            // This check is to avoid going into the update procedure if it's not yet created.
            if (m_rd == null) {
                return;
            }

            // When e.g. disbanding a series from an axis, it can happen that the axes have already been assigned null so
            // trying to update drawdata can cause a crash. It should be OK not to update it in that case since its
            // axes will be attached again before flipping it visible.
            if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0) {
                return;
            }

            // When fofpu reports false for the current view, ysrit is run with that view before
            // any axis validation.
            if (!series.fofpu(m_viewXY)) {
                series.ysrit(m_viewXY);
            }
            // rovpr and rovps check the X and Y axis assignment. A failure throws ChartException,
            // unlike the negative-index test above, which only returns.
            if (!m_viewXY.rovpr(series)) {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(17873));
            }
            // nvjfz is the X axis used for every pixel conversion (ctlmj) below. If it is null,
            // the method returns with no draw data touched.
            AxisX xAxis = series.nvjfz;
            if (xAxis == null || series.m_iAssignXAxisIndex < 0) {
                return;
            }

            if (!m_viewXY.rovps(series)) {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(17939));
            }
            // nvjga is the Y axis object that is later looked up by position in m_listYAxes.
            if (series.nvjga == null || series.m_iAssignYAxisIndex < 0) {
                return;
            }

            {
                // Clear the data only when it's really needed.
                // Otherwise, you get visual artifacts if connecting to the same chart from two locations, for example.
                if (series.nvjeo) {
                    // nvjeo is set at the renderer call further down when the renderer returns a
                    // different float type than was requested. Freeing here, at the start of the
                    // next call, empties the lists so the empty-list checks force a full rebuild.
                    series.nvjeo = false;
                    series.FreeDrawData();
                }
            }

            // recalc1 serves index 0 and recalc2 serves the other index. Only the one matching
            // drawDataIndex can be raised from the change markers, and later tests pair each flag
            // with its index.
            bool recalc1 = false;
            bool recalc2 = false;

            bool recalcScrollMode = false;
            PointLineSeries plSeries = null;
            FreeformPointLineSeries fplSeries = null;
            // This flag is true only when the series is a PointLineSeries or
            // FreeformPointLineSeries that shows X or Y error bars. All other series skip the
            // error-bar section.
            bool bSeriesIsFreeformOrLinear = false;
            if (series is PointLineSeries) {
                plSeries = series as PointLineSeries;
                bSeriesIsFreeformOrLinear = plSeries.m_errorBarSettings.m_bShowXError || plSeries.m_errorBarSettings.m_bShowYError;
            }
            else
            if (series is FreeformPointLineSeries) {
                fplSeries = series as FreeformPointLineSeries;
                bSeriesIsFreeformOrLinear = fplSeries.m_errorBarSettings.m_bShowXError || fplSeries.m_errorBarSettings.m_bShowYError;
            }

            // Check whether it's a call from a live series: forNewPoints == true
            if (forNewPoints && drawDataIndex == 0) {
                // For a live call on index 0, the change marker is raised whenever xAxis.nvktz is
                // zero or more, even if the caller did not mark points as changed.
                if (0 <= xAxis.nvktz) {
                    series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawDataIndex] = true;
                }
            }

            // The per-index change marker is used up here. It is cleared after being turned into a
            // recalc flag, so the next call rebuilds only if points change again.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawDataIndex]) {
                if (drawDataIndex == 0) {
                    recalc1 = true;
                }
                else {
                    recalc2 = true;
                }
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawDataIndex] = false;
            }

            // recalcX records whether the rebuild came from changed points, before the empty-list
            // and scroll checks below can raise recalc1. The scroll test further down uses it so
            // it does not mark a scroll shift on top of a rebuild caused by changed points.
            bool recalcX = recalc1;
            if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && xAxis.ScrollPosition != 0.0) {
                // In scrolling mode with a non-zero ScrollPosition, m_rd.mcrmf is called before
                // any draw data is built.
                m_rd.mcrmf();
            }

            // ycjjh selects which entry of the nvkcn and nvkcr lists this call reads and writes.
            // The point section reads it again after ycjje.
            int iPointListIndex = series.ycjjh();

            // If the selected merged line or point list is empty, for example after FreeDrawData,
            // a rebuild is forced even when no points changed.
            if (series.m_bLineVisible && series.nvkcn != null && series.nvkcn[iPointListIndex].mvwjx.Count == 0 ||
                series.m_bPointsVisible && series.nvkcr != null && series.nvkcr[iPointListIndex].mvwjx.Count == 0) {
                recalc1 = true;
            }

            // A maxX that differs from the stored one (nvkcd for line, nvkce for points, nvkbr for
            // error bars) means the view moved. Since && binds tighter than ||, the error-bar
            // clause needs all of its conditions, including xAxis.nvkub.
            if (series.m_bLineVisible && maxX != series.nvkcd ||
                series.m_bPointsVisible && maxX != series.nvkce ||
                bSeriesIsFreeformOrLinear && plSeries != null && maxX != plSeries.nvkbr && series.nvjwp < series.nvjrc - 1 &&
                xAxis.nvkub) {
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    // nvjww is a one-shot flag. It forces a rebuild together with a scroll shift
                    // and is cleared, so later calls fall into the count-based test instead.
                    if (series.nvjww) {
                        // If adding live points not continously, the next update with constant y value causes shift in monolots.
                        recalcScrollMode = true;
                        recalc1 = true;
                        series.nvjww = false;
                    }
                    else {
                        // Otherwise a shift-and-rebuild happens only while the line count nvjwp or
                        // the point count nvkcf is below nvjrc - 1. For example, with nvjrc = 100,
                        // a count of 98 qualifies but 99 does not.
                        if (series.nvjwp < series.nvjrc - 1 && series.m_bLineVisible || series.nvkcf < series.nvjrc - 1 && series.m_bPointsVisible) {
                            if (!recalcX) {
                                recalcScrollMode = true;
                                recalc1 = true;
                            }
                        }
                    }
                }
            }

            // IndexOf gives -1 when the series' Y axis is not in the list, and the method returns.
            // Under Layered layout the index then collapses to 0, so the position only matters for
            // other layouts.
            int iYAxisIndex = -1;
            if (m_viewXY.m_listYAxes != null) {
                iYAxisIndex = m_viewXY.m_listYAxes.IndexOf(series.nvjga);
            }
            if (iYAxisIndex < 0) {
                return;
            }
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            if (layout == YAxesLayout.Layered)
                iYAxisIndex = 0;

            // monolotRecalcOffset is the pixel shift applied to merged geometry. The point section
            // can still see a value left in it by the line section when it does not assign its
            // own.
            float monolotRecalcOffset = 0;

            float fYValueOffset = 0;
            double dOldEffectiveYValue = 0;
            // xValue is the VisibleXMin written at the end of the previous call. It supplies the
            // old left edge for the line shift when no rebuild happens.
            double xValue = series.m_stat.VisibleXMin;

            // Anything more than Line and Point - eg. Error bars
            // This is to shift the extra information to the new location.
            // Normally, line and points are shifted with SweepingLine, and they are recalculated when freeform or linear
            // values change. Direct drawdata shift applies only to error bars.
            float errorBars_deltaValueOffset;
            // The error-bar section regenerates bars through qbugn when the matching recalc flag
            // is set. Otherwise it shifts the existing nvjxl and nvjxn geometry by the pixel
            // distance between the old and new maxX.
            if (bSeriesIsFreeformOrLinear) {
                int recalcJudgement = 0;

                plSeries = series as PointLineSeries;
                fplSeries = series as FreeformPointLineSeries;
                // & on bools evaluates both sides but gives the same truth value as &&. With index
                // 0 only recalc1 counts, and with any other index only recalc2 counts.
                if (drawDataIndex == 0 & recalc1 || drawDataIndex == 1 & recalc2) {
                    if (plSeries != null) {
                        dOldEffectiveYValue = plSeries.nvkbp;
                        if (drawDataIndex == 0) {
                            if (plSeries.nvjxl.Count == 0)
                                recalcJudgement = 1;
                        }
                        else {
                            if (plSeries.nvjxm.Count == 0)
                                recalcJudgement = 2;
                        }
                    }
                    else
                    if (fplSeries != null) {
                        dOldEffectiveYValue = 0;
                        if (drawDataIndex == 0) {
                            if (fplSeries.nvjxl.Count == 0)
                                recalcJudgement = 1;
                        }
                        else {
                            if (fplSeries.nvjxm.Count == 0)
                                recalcJudgement = 2;
                        }
                    }

                    // Before the rebuild, each of nvjxl and nvjxn is collapsed into a single tcwpc
                    // by mcroy using the offset. For a PointLineSeries, the offset is the pixel of
                    // the previous maxX minus the pixel of the new one: 400 and 410 give -10. A
                    // FreeformPointLineSeries passes 0, so its lists are only merged. A stored
                    // value of double.MinValue skips this step.
                    if (xAxis.nvkub && dOldEffectiveYValue != double.MinValue) {
                        if (plSeries != null) {
                            float deltavalueOffset = xAxis.ctlmj(plSeries.nvkbr, false) - xAxis.ctlmj(maxX, false);
                            tcwpc pf1 = m_rd.mcroy(new List<tcwpc>(plSeries.nvjxl), deltavalueOffset);
                            plSeries.nvjxl.Clear();
                            plSeries.nvjxl.Add(pf1);
                            tcwpc pf2 = m_rd.mcroy(new List<tcwpc>(plSeries.nvjxn), deltavalueOffset);
                            plSeries.nvjxn.Clear();
                            plSeries.nvjxn.Add(pf2);
                        }
                        else
                        if (fplSeries != null) {
                            float deltavalueOffset = 0;
                            tcwpc pf1 = m_rd.mcroy(new List<tcwpc>(fplSeries.nvjxl), deltavalueOffset);
                            fplSeries.nvjxl.Clear();
                            fplSeries.nvjxl.Add(pf1);
                            tcwpc pf2 = m_rd.mcroy(new List<tcwpc>(fplSeries.nvjxn), deltavalueOffset);
                            fplSeries.nvjxn.Clear();
                            fplSeries.nvjxn.Add(pf2);
                        }
                    }

                    // recalcJudgement is 1 when the index-0 list nvjxl is empty, 2 when the other
                    // list nvjxm is empty, and 0 otherwise.
                    qbugn(series, minX, maxX, drawDataIndex, auxValue, iYAxisIndex, recalcJudgement);
                }
                else {
                    // With no rebuild, the old effective value and the shift come from the line's
                    // stored maxX (nvkcd) when the line is visible, and from the points' stored
                    // maxX (nvkce) otherwise.
                    if (series.m_bLineVisible) {
                        dOldEffectiveYValue = series.nvkcv;
                        errorBars_deltaValueOffset = xAxis.ctlmj(series.nvkcd, false) - xAxis.ctlmj(maxX, false);
                    }
                    else {
                        dOldEffectiveYValue = series.nvkcc;
                        errorBars_deltaValueOffset = xAxis.ctlmj(series.nvkce, false) - xAxis.ctlmj(maxX, false);
                    }

                    if (xAxis.nvkub && dOldEffectiveYValue != double.MinValue) {
                        if (plSeries != null) {
                            tcwpc pf1 = m_rd.mcroy(new List<tcwpc>(plSeries.nvjxl), errorBars_deltaValueOffset);
                            plSeries.nvjxl.Clear();
                            plSeries.nvjxl.Add(pf1);
                            tcwpc pf2 = m_rd.mcroy(new List<tcwpc>(plSeries.nvjxn), errorBars_deltaValueOffset);
                            plSeries.nvjxn.Clear();
                            plSeries.nvjxn.Add(pf2);
                        }
                        else
                        if (fplSeries != null) {
                            tcwpc pf1 = m_rd.mcroy(new List<tcwpc>(fplSeries.nvjxl), errorBars_deltaValueOffset);
                            fplSeries.nvjxl.Clear();
                            fplSeries.nvjxl.Add(pf1);
                            tcwpc pf2 = m_rd.mcroy(new List<tcwpc>(fplSeries.nvjxn), errorBars_deltaValueOffset);
                            fplSeries.nvjxn.Clear();
                            fplSeries.nvjxn.Add(pf2);
                        }
                    }
                }
                // nvkbr keeps this maxX for the error-bar comparison in the next call. Only a
                // PointLineSeries records it.
                if (plSeries != null) {
                    plSeries.nvkbr = maxX;

                }
            }



            /*
             * Points and Line
             */

            fYValueOffset = series.nvkcx;
            // fYValueOffset, read from nvkcx, is passed to ycjjc and ycjje and is added to the
            // shift before pixel rounding.
            if (series.m_bLineVisible) {
                // fdmrr receives the working tcwpc nvkcp by ref before the build. nvkcp holds one
                // chunk at a time and is set to null after each chunk is stored.
                tcwpc.fdmrr(ref series.nvkcp);

                bool bLineShifted = false;
                // Snapshot of the line state from the previous call. ycjjc may overwrite these
                // fields, and they are restored when nothing ends up drawn.
                dOldEffectiveYValue = series.nvkcv;
                float fOldEffectiveXValue = series.nvjwx;
                int iOldPointCount = series.nvjwp;
                bool bPointsAddedOutOfArea = false;

                // Evaluated before ycjjc runs, so it uses the old count. A count of -2 in nvjwp
                // also enables the optimized shifting passed to mcrmc.
                bool bPerformOptimizedDrawDataShiftingForAllCombinations = iOldPointCount > 0 || series.nvjwp == -2;

                bool shouldShiftLineForOffsets = series.ycjia();
                bool bFreeformSeriesXModified = series.ycjhy() && series is FreeformPointLineSeries;
                List<int[]> sweepSplit = null;
                // The same recalcJudgement scheme as for error bars: 1 when the selected index-0
                // list is empty, 2 when nvkco is empty, and 0 otherwise.
                if (drawDataIndex == 0 & recalc1 || drawDataIndex == 1 & recalc2) {
                    int recalcJudgement;
                    if (drawDataIndex == 0) {
                        if (series.nvkcn[iPointListIndex].mvwjx.Count == 0) {
                            recalcJudgement = 1;
                        }
                        else {
                            recalcJudgement = 0;
                        }
                    }
                    else {
                        if (series.nvkco.Count == 0) {
                            recalcJudgement = 2;
                        }
                        else {
                            recalcJudgement = 0;
                        }
                    }
                    // ycjjc returns the new line chunks as PointFloat arrays. sweepSplit receives
                    // int arrays matched to those chunks by position, which ycjhz uses below.
                    List<PointFloat[]> lineDrawData = series.ycjjc(minX, maxX, this.oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, drawDataIndex, auxValue, recalcJudgement, fYValueOffset, bFreeformSeriesXModified, out sweepSplit);

                    // A change in nvjwp counts as new points. A FreeformPointLineSeries is always
                    // treated as changed because its values can change while the count stays the
                    // same.
                    bPointsAddedOutOfArea = iOldPointCount != series.nvjwp || series is FreeformPointLineSeries; // it can have new values but same count when FPLS.

                    if (bPointsAddedOutOfArea || shouldShiftLineForOffsets && series.nvkdj) {
                        if (xAxis.nvkub && dOldEffectiveYValue != double.MinValue &&
                            xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                            // The scroll offset here is the pixel of the old effective value minus
                            // the old stored X pixel nvjwx. qbugl rounds it when pixel rounding is
                            // on.
                            monolotRecalcOffset = xAxis.ctlmj(dOldEffectiveYValue, false) - fOldEffectiveXValue;
                            if (series.m_bScrollModeShiftPixelRounding) {
                                monolotRecalcOffset = qbugl(series, monolotRecalcOffset);
                            }
                        }
                    }
                    // nvkcu holds the last X pixel of the previous call's final chunk. It is used
                    // to snap the first point of the new first chunk.
                    float oldXmin = series.nvkcu;
                    if (lineDrawData != null && 0 < lineDrawData.Count) {
                        // ctlmg gives the continuous mode for this index. In that mode, two-point
                        // arrays are drawn even when no points were added.
                        bool bContinuousMode = xAxis.ctlmg(drawDataIndex);
                        // May contain [0] == [1]!
                        bool redrawPerformed = false;

                        for (int ldi = 0; ldi < lineDrawData.Count; ldi++) {
                            PointFloat[] pfarr = lineDrawData[ldi];

                            // An array is redrawn when points were added, or when it has exactly
                            // two points in continuous mode. Skipped arrays restore the old state
                            // when nvkub is set.
                            if (bPointsAddedOutOfArea || bContinuousMode && pfarr.Length == 2) {
                                if (drawDataIndex == 0) {
                                    if (series.nvkcn != null && 0 < series.nvkcn.Count && 0 < series.nvkcn[iPointListIndex].mvwjx.Count) {
                                        tcwpc.fdmrr(ref series.nvkcp);
                                    }
                                }
                                else {
                                    if (series.nvkco != null && 0 < series.nvkco.Count) {
                                        tcwpc.fdmrr(ref series.nvkcp);
                                    }
                                }

                                // Check that this drawdata isn't monolot, since monolot length is usually >= 2
                                if (pfarr != null && 1 < pfarr.Length) {
                                    // Arrays of length 0 or 1 never reach this block, so
                                    // redrawPerformed stays false unless at least one array has
                                    // two or more points.
                                    redrawPerformed = true;

                                    // Only the first chunk, and only when earlier geometry exists
                                    // for this index, is checked against the previous end point.
                                    if (ldi == 0) {
                                        if (drawDataIndex == 0 && series.nvkcn != null && 0 < series.nvkcn.Count && 0 < series.nvkcn[iPointListIndex].mvwjx.Count
                                            || drawDataIndex == 1 && series.nvkco != null && 0 < series.nvkco.Count) {
                                            float deltavalueOffset = 0;
                                            // deltavalueOffset is the pixel of the stored maxX
                                            // minus the pixel of the new maxX. With rounding,
                                            // fYValueOffset is added and the sum is rounded half
                                            // away from zero: 3.4 becomes 3, 2.5 becomes 3, and
                                            // -2.6 becomes -3.
                                            if (xAxis.nvkub && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && dOldEffectiveYValue != double.MinValue) {
                                                deltavalueOffset = xAxis.ctlmj(series.nvkcd, false) - xAxis.ctlmj(maxX, false);
                                                if (series.m_bScrollModeShiftPixelRounding) {
                                                    float absoluteOffset = deltavalueOffset + fYValueOffset;
                                                    if (absoluteOffset >= 0)
                                                        deltavalueOffset = (int)(absoluteOffset + 0.5f);
                                                    else
                                                        deltavalueOffset = (int)(absoluteOffset - 0.5f);
                                                }
                                            }

                                            // If the first X lies within one pixel of the old end
                                            // plus the shift, it is set to exactly that value,
                                            // which removes a sub-pixel gap between chunks. This
                                            // is skipped when nvkdj is set or for live calls.
                                            if (!series.nvkdj && !forNewPoints && Math.Abs(pfarr[0].X - (oldXmin + deltavalueOffset)) < 1f) {
                                                pfarr[0].X = oldXmin + deltavalueOffset;

                                            }
                                        }
                                    }
                                    // The last X of the final chunk is kept in nvkcu for the snap
                                    // check in the next call.
                                    if (ldi == lineDrawData.Count - 1) {
                                        series.nvkcu = pfarr[pfarr.Length - 1].X;
                                    }

                                    bool drawDataCanBeShifted = true;
                                    bool normalizeZero = true;

                                    int[] msweep = null;
                                    // A sweepSplit entry is used only when the list has an element
                                    // at this chunk's position; otherwise msweep stays null.
                                    if (sweepSplit != null && sweepSplit.Count >= ldi + 1)
                                        msweep = sweepSplit[ldi];
                                    // ycjhz may replace pfarr and msweep through ref. A non-null
                                    // result is stored in nvkdh, with msweep in nvkdi. A line
                                    // width above 1 turns opt off, so the array and sweep data
                                    // pass through tcxal.dlsun and dlsuq, and !opt is given to
                                    // mcrmc.
                                    int[] newMSweep = series.ycjhz(ref pfarr, drawDataIndex, drawDataCanBeShifted, normalizeZero, ref msweep);
                                    bool opt = true;
                                    if (newMSweep != null) {
                                        if (series.m_lineStyle.m_dWidth > 1)
                                            opt = false;
                                        series.nvkdh = newMSweep;
                                        series.nvkdi = msweep;
                                    }

                                    // Highlight
                                    float finalLineWidth = (float)series.m_lineStyle.m_dWidth;
                                    // A Blink highlight increments oapcf and blends the line
                                    // colour 50 toward oapbn. A Simple highlight blends toward the
                                    // default highlight gradient. Both widen the line by 2, and
                                    // nvjfa records whether a highlight was applied.
                                    int finalLineColor = series.m_lineStyle.nvjfd;
                                    if (series.IsHighlighted()) {
                                        if (series.m_mouseHighlight == Highlight.Blink) {
                                            oapcf++;
                                            finalLineColor = series.m_lineStyle.nvjes.vhurk(oapbn, 50).vhurj();
                                            finalLineWidth = (float)(series.m_lineStyle.m_dWidth + 2);
                                            series.nvjfa = true;
                                        }
                                        else if (series.m_mouseHighlight == Highlight.Simple) {
                                            finalLineColor = series.m_lineStyle.nvjes.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50).vhurj();
                                            finalLineWidth = (float)(series.m_lineStyle.m_dWidth + 2);
                                            series.nvjfa = true;
                                        }
                                        else {
                                            series.nvjfa = false;
                                        }
                                    }
                                    else {
                                        series.nvjfa = false;
                                    }

                                    // The requested float type comes from the first stored chunk
                                    // through mcrqp. An empty index-0 list gives type 0. For the
                                    // other index with an empty nvkco, apumd is kept.
                                    tcwts lineFloatType = tcwts.apumd;
                                    if (drawDataIndex == 0)
                                        lineFloatType = (tcwts)(0 < series.nvkcn[iPointListIndex].mvwjx.Count ? m_rd.mcrqp(series.nvkcn[iPointListIndex].mvwjx[0]) : 0);
                                    else if (series.nvkco != null && 0 < series.nvkco.Count)
                                        lineFloatType = m_rd.mcrqp(series.nvkco[0]);

                                    // Line data re-calculation
                                    if (m_rd.mcrmc(lineFloatType, ref series.nvkcp, opt ? pfarr : tcxal.dlsun(pfarr), shouldShiftLineForOffsets, finalLineWidth,
                                        (tcwte)series.m_lineStyle.m_enumPattern, series.m_lineStyle.m_iPatternScale, (tcwtf)series.m_lineStyle.m_enumAntiAliasing, finalLineColor, series.m_lineStyle.nvjfe, !opt, bPerformOptimizedDrawDataShiftingForAllCombinations,
                                        opt ? newMSweep : tcxal.dlsuq(newMSweep)) != lineFloatType &&
                                        (int)lineFloatType != 0) {
                                        // This is reached when mcrmc returned a type different
                                        // from the non-zero requested type. Raising nvjeo makes
                                        // the next call free all draw data and rebuild it.
                                        series.nvjeo = true;
                                    }

                                    // The built chunk is appended: through ewjtf on the selected
                                    // entry for index 0, or to nvkco otherwise.
                                    if (drawDataIndex == 0) {
                                        series.nvkcn[iPointListIndex].ewjtf(series.nvkcp);
                                    }
                                    else {
                                        series.nvkco.Add(series.nvkcp);
                                    }

                                    // nvkcp is set to null so the stored chunk is not passed to
                                    // fdmrr or rebuilt by the next chunk.
                                    series.nvkcp = null;
                                }
                            }
                            else if (xAxis.nvkub) {
                                // A skipped array with nvkub set puts back the old X pixel, count
                                // and effective value.
                                series.nvjwx = fOldEffectiveXValue;
                                series.nvjwp = iOldPointCount;
                                series.nvkcv = dOldEffectiveYValue;
                            }
                        }

                        // If no array was drawn and nvkdj is not set, the old line state is
                        // restored and bPointsAddedOutOfArea is cleared, which keeps the merge
                        // step below from running for that reason.
                        if (!redrawPerformed && !series.nvkdj) {
                            series.nvjwp = iOldPointCount;
                            series.nvkcv = dOldEffectiveYValue;
                            series.nvjwx = fOldEffectiveXValue;

                            bPointsAddedOutOfArea = false;
                        }
                    }
                    else if (!series.nvkdj) {
                        series.nvjwp = iOldPointCount;
                        series.nvkcv = dOldEffectiveYValue;
                        series.nvjwx = fOldEffectiveXValue;

                        bPointsAddedOutOfArea = false;
                    }
                }
                else if (xAxis.nvkub) {

                    // With no rebuild, the shift is the pixel distance from the previous
                    // VisibleXMin to the new minX. For example, pixels 120 and 100 give 20.
                    // bLineShifted then selects mcroy in the merge step.
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                        monolotRecalcOffset = xAxis.ctlmj(xValue, false) - xAxis.ctlmj(minX, false);
                        if (series.m_bScrollModeShiftPixelRounding) {
                            monolotRecalcOffset = qbugl(series, monolotRecalcOffset);
                        }
                    }
                    recalcScrollMode = true;
                    bLineShifted = true;
                }

                // The scroll shift is replaced by the pixel of the stored maxX minus the pixel of
                // the new maxX, and nvkcx is written back. The result is also added to nvjwx, and
                // to nvkcu when only one chunk exists.
                if (recalcScrollMode && xAxis.nvkub && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && dOldEffectiveYValue != double.MinValue) {
                    monolotRecalcOffset = xAxis.ctlmj(series.nvkcd, false) - xAxis.ctlmj(maxX, false);

                    series.nvkcx = fYValueOffset; // For shifting purposes.

                    if (series.m_bScrollModeShiftPixelRounding) {
                        monolotRecalcOffset = qbugl(series, monolotRecalcOffset);
                    }
                    series.nvjwx += monolotRecalcOffset;

                    if (series.nvkcn[iPointListIndex].mvwjx.Count == 1) {
                        series.nvkcu += monolotRecalcOffset;
                    }
                }

                // The merge step runs for added points, for a scroll shift, or for an offset shift
                // with nvkdj set.
                if (bPointsAddedOutOfArea || recalcScrollMode || shouldShiftLineForOffsets && series.nvkdj) {
                    if (drawDataIndex == 0) {
                        tcwpc monolot = null;
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                            // In scrolling mode a pure shift uses mcroy. Otherwise mcrgn merges
                            // with the offset, and for lines wider than 1 with nvjfe equal to
                            // fjdce, it also depends on whether data breaking is enabled. ycjie
                            // receives the same offset in both cases.
                            if (bLineShifted) {
                                monolot = m_rd.mcroy(series.nvkcn[iPointListIndex].mvwjx, monolotRecalcOffset);
                                series.ycjie(iPointListIndex, monolotRecalcOffset);
                            }
                            else {
                                if (series.m_lineStyle.nvjfe == tcwti.fjdce && series.m_lineStyle.m_dWidth > 1) {
                                    monolot = m_rd.mcrgn(series.nvkcn[iPointListIndex].mvwjx, monolotRecalcOffset, !series.m_dataBreaking.m_bEnabled);
                                }
                                else {
                                    monolot = m_rd.mcrgn(series.nvkcn[iPointListIndex].mvwjx, monolotRecalcOffset, true);
                                }
                                series.ycjie(iPointListIndex, monolotRecalcOffset);
                            }
                            if (monolot != null) {
                                series.nvkcn[iPointListIndex].ewjtf(monolot);
                                monolot = null;
                            }
                        }
                        else {
                            // In non-scrolling modes, more than one chunk is merged into one, the
                            // list is cleared and the merged chunk is added. Sweeping with a solid
                            // pattern and more than one sweep page then keeps nvkda up to date
                            // through mcrpe, unless mcrkt(rect) is true, in which case nvkda is
                            // released with mcrij and set to null.
                            bool bSweepModeMonolotSweeping = series.m_lineStyle.m_enumPattern == LinePattern.Solid && xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && sweepPageCount > 1;
                            tcwpc rect = null;

                            if (series.nvkcn[iPointListIndex].mvwjx.Count > 1) {
                                monolot = m_rd.mcrgn(series.nvkcn[iPointListIndex].mvwjx, false, true);
                                series.nvkcn[iPointListIndex].mvwjx.Clear();
                                if (monolot != null)
                                    series.nvkcn[iPointListIndex].ewjtf(monolot);
                            }
                            if (series.nvkcn[iPointListIndex].mvwjx.Count > 0) {
                                rect = series.nvkcn[iPointListIndex].mvwjx[0];
                            }

                            if (bSweepModeMonolotSweeping && m_rd.mcrkt(rect)) {
                                bSweepModeMonolotSweeping = false;
                                if (series.nvkda != null) {
                                    m_rd.mcrij(ref series.nvkda);

                                    series.nvkda = null;
                                }
                            }

                            if (bSweepModeMonolotSweeping && series.nvkcn[iPointListIndex].mvwjx.Count > 0) {
                                series.nvkda = m_rd.mcrpe(series.nvkda, rect, true, out series.nvkam);
                            }
                        }
                    }
                    else {
                        // For the other index, nvkco is merged and the result is appended without
                        // clearing the existing items.
                        tcwpc monolot = null;
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                            monolot = m_rd.mcrgn(series.nvkco, monolotRecalcOffset, true);
                        }
                        else {
                            monolot = m_rd.mcrgn(series.nvkco, false, true);
                        }
                        if (monolot != null) {
                            series.nvkco.Add(monolot);
                        }
                    }
                }
                series.nvkcp = null;

                // nvkcd keeps this maxX for the comparisons in the next call.
                series.nvkcd = maxX;
            }

            /*
             * Points
             */

            if (series.m_bPointsVisible) {
                // The point section follows the line section: it takes a snapshot of the point
                // count nvkcf, the shift nvkcw and the effective value nvkcc before rebuilding or
                // shifting.
                bool bIsNewPoint = false;
                bool bPointsShifted = false;
                int iOldPointsCount = series.nvkcf;
                float fPLSOldShiftData = series.nvkcw;
                double dOldEffectiveYValue2 = series.nvkcc;
                bool bAnotherShiftDone = false;
                bool bPointsOnlySeriesChangedXValuesMonolotXdelta = false;

                if (drawDataIndex == 0 & recalc1 || drawDataIndex == 1 & recalc2) {
                    // kerxu carries the per-point colour array lffuo filled by ycjje, the blend
                    // colour lffup, and sekod, which is used as the Parallel.For body.
                    LightningChart.kerxu strc = new LightningChart.kerxu();

                    int recalcJudgement = 0;
                    // An empty list gives recalcJudgement 1 for index 0 and 3 for the other index;
                    // the line section uses 2 for the other index.
                    if (drawDataIndex == 0) {
                        if (series.nvkcr.Count == 0) {
                            recalcJudgement = 1;
                        }
                        else {
                            recalcJudgement = 0;
                        }
                    }
                    else {
                        if (series.nvkcs.Count == 0) {
                            recalcJudgement = 3;
                        }
                        else {
                            recalcJudgement = 0;
                        }
                    }

                    PointFloat[] pointDrawData = series.ycjje(minX, maxX, this.oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, drawDataIndex, auxValue, recalcJudgement, fYValueOffset, out strc.lffuo);
                    // ycjjh is read again after ycjje, and the merge below uses the updated value.
                    iPointListIndex = series.ycjjh();

                    // A count change marks new points. A FreeformPointLineSeries always counts as
                    // new.
                    bIsNewPoint = !(series.nvkcf == iOldPointsCount);
                    if (series is FreeformPointLineSeries) {
                        bIsNewPoint = true;
                    }

                    // With no scroll mode and LotsOfPixels optimization, a non-highlighted series
                    // is drawn through the bitmap branch below instead of mcrnb.
                    if (xAxis.m_enumScrollMode == XAxisScrollMode.None) {
                        bPointsOnlySeriesChangedXValuesMonolotXdelta = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;
                    }

                    if (bIsNewPoint) {
                        // The points-only scroll offset is computed only when the line is hidden,
                        // because a visible line has already set monolotRecalcOffset.
                        if (xAxis.nvkub && dOldEffectiveYValue2 != double.MinValue && !series.m_bLineVisible && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                            monolotRecalcOffset = xAxis.ctlmj(dOldEffectiveYValue2, false) - fPLSOldShiftData;
                            if (series.m_bScrollModeShiftPixelRounding) {
                                monolotRecalcOffset = qbugl(series, monolotRecalcOffset);
                            }
                        }
                        PointColoringTarget finalColoringTarget = PointColoringTarget.Off;
                        if (series is IPerPointColoredSeries) {
                            finalColoringTarget = (series as IPerPointColoredSeries).PointColoringTaget;
                        }

                        if (pointDrawData != null) {
                            // For bitmap shapes, the id in nvjej is rebuilt through mcrhi when it
                            // is negative or when mcrla reports it.
                            if (series.m_pointStyle.m_enumShape == Shape.Bitmap) {
                                if (series.m_pointStyle.nvjej < 0 || m_rd.mcrla(series.m_pointStyle.nvjej)) {
                                    series.m_pointStyle.nvjej = m_rd.mcrhi(series.m_pointStyle.nvjek, series.m_pointStyle.m_iBitmapAlphaLevel);
                                }
                            }

                            tcwpc.fdmrr(ref series.nvkcq);

                            // fastOptedBitmap is true for Pixels, or for LotsOfPixels while the
                            // axis scrolls or sweeps.
                            bool fastOptedBitmap = series.m_pointsOptimization == PointsRenderOptimization.Pixels ||
                                series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels && xAxis.m_enumScrollMode != XAxisScrollMode.None;

                            // When highlighted, the fill and line colours of both style colour
                            // pairs are blended 50 toward the highlight colour, which is oapbn for
                            // Blink (incrementing oapcf) or the default gradient otherwise.
                            if (series.IsHighlighted()) {
                                ColorRD colPCF = series.m_pointStyle.nvjel;
                                ColorRD colPCL = series.m_pointStyle.nvjem;
                                ColorRD colPSF = series.m_pointStyle.nvjgf;
                                ColorRD colPSL = series.m_pointStyle.nvjgg;

                                series.nvjfa = true;
                                ColorRD nevCol;
                                if (series.m_mouseHighlight == Highlight.Blink) {
                                    oapcf++;
                                    nevCol = oapbn;
                                }
                                else {
                                    nevCol = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
                                }
                                colPCF = series.m_pointStyle.nvjel.vhurk(nevCol, 50);
                                colPCL = series.m_pointStyle.nvjem.vhurk(nevCol, 50);
                                colPSF = series.m_pointStyle.nvjgf.vhurk(nevCol, 50);
                                colPSL = series.m_pointStyle.nvjgg.vhurk(nevCol, 50);
                                if (finalColoringTarget != PointColoringTarget.Off) {
                                    strc.lffup = nevCol.vhurj();
                                    // Above 100000 colours, the per-point blend runs through
                                    // Parallel.For with tcwnw.ctisa and strc.sekod. Otherwise each
                                    // colour is blended 50 toward lffup in a plain loop.
                                    if (100000 < strc.lffuo.Length) {
                                        System.Threading.Tasks.Parallel.For(0, strc.lffuo.Length, tcwnw.ctisa, strc.sekod);
                                    }
                                    else {
                                        for (int i = 0; i < strc.lffuo.Length; i = i + 1) {
                                            strc.lffuo[i] = tcwxo.hqdse(strc.lffuo[i], strc.lffup, 50);
                                        }
                                    }
                                }
                                // hqdrq produces a style object from m_pointStyle, and its colour
                                // fields are then overwritten with the blended values before mcrnb
                                // builds nvkcq.
                                tcwus finalPointStyle = tcwxo.hqdrq(series.m_pointStyle);
                                finalPointStyle.nqmct = colPCF.vhurj();
                                finalPointStyle.nqmcu = colPCL.vhurj();
                                finalPointStyle.nqmcv = colPSF.vhurj();
                                m_rd.mcrnb(ref series.nvkcq, pointDrawData, finalPointStyle, !series.m_bUserInteraction,
                                    fastOptedBitmap, strc.lffuo, finalColoringTarget);
                            }
                            else {
                                series.nvjfa = false;
                                // The bitmap path builds a rectangle from the axis's nvktx or
                                // nvkty and the view's nvjlz, enlarged by one pixel in each
                                // direction.
                                if (bPointsOnlySeriesChangedXValuesMonolotXdelta) {
                                    RectangleRD actRect;
                                    if (drawDataIndex == 0) {
                                        actRect = RectangleRD.jowiq(xAxis.nvktx, m_viewXY.nvjlz);
                                    }
                                    else {
                                        actRect = RectangleRD.jowiq(xAxis.nvkty, m_viewXY.nvjlz);
                                    }
                                    actRect.Width += 1;
                                    actRect.Height += 1;

                                    series.nvkde = m_rd.mcrgr(pointDrawData, drawDataIndex, actRect);
                                    // The previous bitmap in nvkcy is passed to hqdqd before mcrhi
                                    // stores a new one. The rectangle width is kept in nvkdf.
                                    tcwxo.hqdqd(this, ref series.nvkcy);
                                    series.nvkcy = m_rd.mcrhi(series.nvkde, series.m_pointStyle.nvjel, actRect);
                                    series.nvkdf = (int)actRect.Width;
                                }
                                else {
                                    m_rd.mcrnb(ref series.nvkcq, pointDrawData, tcwxo.hqdrq(series.m_pointStyle), !series.m_bUserInteraction,
                                        fastOptedBitmap, strc.lffuo, finalColoringTarget);
                                }
                            }
                        }
                    }
                    else if (xAxis.nvkub) {
                        // An unchanged count restores the previous shift value nvkcw.
                        series.nvkcw = fPLSOldShiftData;
                    }
                }
                else if (xAxis.nvkub) {
                    // With no rebuild, a hidden-line series in scrolling mode shifts by the pixel
                    // distance from the previous VisibleXMin to minX. That unrounded distance is
                    // added to nvkcw before any rounding.
                    if (!series.m_bLineVisible && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                        monolotRecalcOffset = xAxis.ctlmj(series.m_stat.VisibleXMin, false) - xAxis.ctlmj(minX, false);
                        series.nvkcw += monolotRecalcOffset;
                        if (series.m_bScrollModeShiftPixelRounding) {
                            monolotRecalcOffset = qbugl(series, monolotRecalcOffset);
                        }
                        bAnotherShiftDone = true;
                    }
                    bPointsShifted = true;
                    recalcScrollMode = true;
                }

                // For points-only scrolling, the shift is the pixel of the stored nvkce minus the
                // pixel of the new maxX, and qbugl is applied here whatever the rounding setting.
                if (recalcScrollMode && xAxis.nvkub && !series.m_bLineVisible && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                    monolotRecalcOffset = xAxis.ctlmj(series.nvkce, false) - xAxis.ctlmj(maxX, false);
                    if (bAnotherShiftDone) {
                        series.nvkcx = fYValueOffset; // For shifting purposes.
                    }
                    monolotRecalcOffset = qbugl(series, monolotRecalcOffset);
                }

                // Recreate the whole monolot if the scaling has changed.
                if (bIsNewPoint | recalcScrollMode && 0 > series.nvkcy) {
                    // The merge runs only while nvkcy is negative, which skips it once the bitmap
                    // branch has stored a bitmap id. | binds tighter than &&, so either a new
                    // point or a scroll shift qualifies.
                    if (drawDataIndex == 0) {
                        tcwpc monolot = null;
                        // The freshly built nvkcq is appended before merging, so it is included in
                        // the merged result.
                        if (series.nvkcq != null) {
                            series.nvkcr[iPointListIndex].ewjtf(series.nvkcq);
                        }
                        // In scrolling mode a pure shift uses mcroy and a rebuild uses mcrgn with
                        // the offset. Other modes merge with mcrgn(…, false, true).
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                            if (bPointsShifted) {
                                monolot = m_rd.mcroy(series.nvkcr[iPointListIndex].mvwjx, monolotRecalcOffset);
                            }
                            else {
                                monolot = m_rd.mcrgn(series.nvkcr[iPointListIndex].mvwjx, monolotRecalcOffset, true);
                            }
                        }
                        else {
                            monolot = m_rd.mcrgn(series.nvkcr[iPointListIndex].mvwjx, false, true);
                        }
                        if (monolot != null) {
                            series.nvkcr[iPointListIndex].ewjtf(monolot);
                        }
                    }
                    else {
                        // For the other index, nvkcs gets the new chunk and then the merged
                        // result, and existing items are not cleared.
                        if (series.nvkcq != null) {
                            series.nvkcs.Add(series.nvkcq);
                        }
                        tcwpc monolot = null;
                        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) {
                            monolot = m_rd.mcrgn(series.nvkcs, monolotRecalcOffset, true);
                        }
                        else {
                            monolot = m_rd.mcrgn(series.nvkcs, false, true);
                        }
                        if (monolot != null) {
                            series.nvkcs.Add(monolot);
                        }
                    }

                    // nvkcq is set to null so the stored chunk is not reused by the next call.
                    series.nvkcq = null;
                }
                // nvkce keeps this maxX for the point comparisons in the next call.
                series.nvkce = maxX;
            }

            // The new left edge is read in the next call as xValue and in the points-only shift.
            // The early returns above leave the old value in place.
            series.m_stat.VisibleXMin = minX;
        }

        /// <summary>
        /// Rebuilds stock series draw data for the given X axis. It returns without change for
        /// hidden series, series on another axis, or a zero nvkej, and otherwise passes to qbugq.
        /// </summary>
        private void UpdateStockSeriesDrawData(
            ElvaRo.WinForms.Charting.SeriesXY.StockSeries series,
            int drawDataIndex,
            AxisX xAxis,
            double minX,
            double maxX,
            double auxValue,
            int sweepPageCount) {

            if (!series.fofpu(m_viewXY)) {
                series.ysrit(m_viewXY);
            }
            // A missing X axis is filled in from m_listXAxes by index. An index at or beyond the
            // count leaves nvjfz null, which then fails the axis match below.
            if (series.nvjfz == null && series.m_iAssignXAxisIndex >= 0) {
                if (series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
                    series.nvjfz = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
            }

            // Only series whose X axis is exactly the xAxis passed in are processed in this call.
            if (!series.m_bVisible || series.nvjfz != xAxis) {
                return;
            }
            if (series.nvkej == 0) {
                return;
            }

            // As in the point-line path, failed axis checks throw ChartException with a message
            // from tcxcn.pwimw.
            if (!m_viewXY.rovpr(series)) {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(18002));
            }
            if (!m_viewXY.rovps(series)) {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(18064));
            }

            // Here Layered layout sets the index to 0 before the negative check, so under Layered
            // a Y axis missing from m_listYAxes does not cause a return.
            int iYAxisIndex = -1;
            if (m_viewXY.m_listYAxes != null) {
                iYAxisIndex = m_viewXY.m_listYAxes.IndexOf(series.nvjga);
            }

            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            if (layout == YAxesLayout.Layered)
                iYAxisIndex = 0;

            if (iYAxisIndex < 0) {
                return;
            }
            // As in the XY path, nvkcm is cleared first, and a flag raised by fofqd skips qbugq
            // for this call.
            if (!series.m_bVisible || series.nvjga == null)
                return;
            series.nvkcm = false;
            series.fofqd(ref series.nvkcm);
            if (series.nvkcm)
                return;

            // qbugq receives the range, index and auxValue; the xAxis and sweepPageCount passed to
            // this method are not forwarded.
            qbugq(series, minX, maxX, drawDataIndex, auxValue);
        }
    }
}
