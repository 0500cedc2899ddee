/*
 * Builds GPU draw data for high-low series and prepares render targets for persistent rendering
 * layers on the chart control. UpdateHighLowSeriesRenderData first resolves the series' axes. It
 * then decides whether to rebuild the whole series, only the newest data, or nothing. Rebuilt data
 * becomes area fills, high and low lines and point markers: drawDataIndex 0 stores them per
 * segment group, and other indexes append them to lists. Scroll shift in pixels is carried between
 * calls through fields on the series, so each call depends on values the previous one left there.
 * BeginPersistentLayerRendering saves and clears the clip rectangle, then passes the layer to the
 * series or intensity variant, which bind the layer's own texture as render target and record the
 * previous target in natpx.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using gtate = ElvaRo.RenderingDefinitions.DrawColumnForArea;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Rebuilds draw data for one high-low series when its points or scroll position call for
        /// it, and otherwise only records the scroll shift. drawDataIndex 0 writes into segment
        /// group slots through jdtsm, and any other index appends to the series' extra lists. The
        /// values the drawing step reads afterwards are left in nauet, naueu, nauev and
        /// m_stat.VisibleXMin.
        /// </summary>
        private void UpdateHighLowSeriesRenderData(HighLowSeriesBase series, int drawDataIndex, double visibleXMin, double visibleXMax, double scaleParameter, int seriesIndex)
        {
            // The series is reattached to this chart's XY view when opjyo returns false for
            // m_viewXY, so the axis lookups below run against m_viewXY.
            if (!series.opjyo(m_viewXY))
            {
                series.ChangeParentChartNode(m_viewXY);
            }
            // Both axis checks throw rather than skip. A series whose axis index does not fit the
            // view stops the whole update with a ChartException, and the X and Y cases use
            // separate message keys.
            if (!m_viewXY.ContainsXAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, LoaderString.GetString("Messages", "InvalidAxisIndexForSeries1"), false);
            }
            if (!m_viewXY.ContainsYAxisIndex(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, LoaderString.GetString("Messages", "InvalidAxisIndexForSeries2"), false);
            }
            // YAxis
            int iYAxisObj = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.IndexOf(series.natkq) : -1;
            // The Y axis index is -1 when the list is missing or does not contain the series'
            // axis. With the default Layered layout it is forced to 0, so only other layouts can
            // reach the early return at -1.
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            if (enumYAxesLayout == YAxesLayout.Layered)
            {
                iYAxisObj = 0;
            }
            if (iYAxisObj < 0)
            {
                return;
            }
            // The X axis is cached on the series in natkp. When natkp is null it is resolved from
            // m_iAssignXAxisIndex, but only if that index is below the list count; otherwise it
            // stays null and the method returns.
            AxisX xaxisObj = series.natkp;
            if (xaxisObj == null)
            {
                if (series.m_iAssignXAxisIndex < ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0))
                {
                    xaxisObj = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
                    series.natkp = xaxisObj;
                }
            }
            // With either axis still missing, no draw data is built and the scroll fields at the
            // end keep their previous values.
            if (xaxisObj == null || series.natkq == null)
            {
                return;
            }
            // nauip is reset before opjyy can set it through ref. A true result ends the update
            // here, leaving the earlier draw data and scroll state unchanged.
            series.nauip = false;
            series.opjyy(ref series.nauip);
            if (series.nauip)
            {
                return;
            }
            // The three rebuild flags mean: the whole series, only the newest data (for a
            // drawDataIndex other than 0), and a forced rebuild that also makes every storage
            // entry below regenerate.
            bool boClearAndRedrawAll = false;
            bool boClearAndRedrawLastPoint = false;
            bool boClearAndRedrawLastPointForced = false;
            // Read from series.natkp, which by this point is the same object as xaxisObj because
            // of the lookup above.
            bool boXAxisReversed = series.natkp.m_bReversed;
            // On a broken X scale with at least one entry in navcc, the main pass (index 0) is
            // treated as if points changed whenever navbn is 0 or more. This makes the whole
            // series redraw.
            if (xaxisObj.IsBrokenScale(drawDataIndex))
            {
                if (xaxisObj.navcc != null && 0 < xaxisObj.navcc.Count)
                {
                    if (drawDataIndex == 0 && 0 <= xaxisObj.navbn)
                    {
                        series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawDataIndex] = true;
                    }
                }
            }
            // Changed points set the scope of the rebuild: index 0 rebuilds everything, and any
            // other index rebuilds only the last point's data.
            if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawDataIndex])
            {
                if (drawDataIndex == 0)
                {
                    boClearAndRedrawAll = true;
                }
                else
                {
                    boClearAndRedrawLastPoint = true;
                }
            }
            // While navbp is set on the X axis, a full rebuild is forced if nauci is below natwq -
            // 1 or nauig differs from visibleXMax. For example, with natwq 500 and nauci 480, 480
            // < 499 forces the rebuild even without new points.
            if ((series.nauci < (series.natwq - 1) && xaxisObj.navbp) || (series.nauig != visibleXMax && xaxisObj.navbp))
            {
                boClearAndRedrawAll = true;
                boClearAndRedrawLastPointForced = true;
            }
            // fScrollShiftX stays 0 unless a branch below computes a shift. Its final value is
            // what ends up in naueu and nauev.
            float fScrollShiftX = 0f;
            bool boVisibleRangeChanged = false;
            // Read once so that atnta and GetDrawGraphArray both receive the same value.
            float fPreviousScrollShiftStreak = series.nauja;
            bool boShiftApplied = false;
            if (boClearAndRedrawAll || boClearAndRedrawLastPoint)
            {
                // Index of the series' current segment group, used for every jdtsm slot written
                // below.
                int iObjectStatIndex = series.GetOrCreateSegmentGroupIndex();
                // Second-level storage index handed to atnta. It is 1 by default and becomes 2
                // only for drawDataIndex 1 while nauee is still empty; the first branch keeps it
                // at 1.
                int iPointStorageData2ndArrayIndex = 1;
                if (drawDataIndex == 0 && series.naued[iObjectStatIndex].paodn.Count == 0 && !series.m_bContinuousOverScaleBreak)
                {
                    iPointStorageData2ndArrayIndex = 1;
                }
                else
                {
                    if (drawDataIndex == 1 && series.nauee.Count == 0)
                    {
                        iPointStorageData2ndArrayIndex = 2;
                    }
                }
                // These values are read before atnta runs. Comparing the saved iMaximumIndex with
                // nauci after the call tells whether atnta moved it, which is treated as a FIFO
                // shift. dXMin and fSShiftX feed the scroll shift below.
                double dXMin = series.nauiy;
                float fSShiftX = series.naucq;
                int iMaximumIndex = series.nauci;
                bool boFifoShift = false;
                List<HighLowSeriesBase.afpuv> listVarWidthStorageArray = series.atnta(visibleXMin, visibleXMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, drawDataIndex, scaleParameter, iPointStorageData2ndArrayIndex, fPreviousScrollShiftStreak);
                boFifoShift = (iMaximumIndex != series.nauci);
                // Taken from IsDataBreakingEnabled. Together with naujo it is one of the three
                // triggers for regenerating a storage entry.
                bool boHeadPointChanged = series.IsDataBreakingEnabled();
                if (xaxisObj.navbp)
                {
                    // A double.MinValue in nauiy is treated as no stored first X, so no shift is
                    // computed and fScrollShiftX stays 0.
                    if (dXMin != double.MinValue)
                    {
                        // The shift is the current pixel of the old first visible X minus the
                        // shift stored at the last build. For example, if xqrne gives 120.0 and
                        // fSShiftX was 100.0, the shift is 20.0. With pixel rounding on, RoundWithCarry
                        // replaces it.
                        fScrollShiftX = xaxisObj.xqrne(dXMin, false, null) - fSShiftX;
                        if (series.m_bScrollModeShiftPixelRounding)
                        {
                            fScrollShiftX = RoundWithCarry(series, fScrollShiftX);
                        }
                        // Marks that the area pass has already set fScrollShiftX, so the point
                        // pass below does not recompute it.
                        boShiftApplied = true;
                    }
                }
                // Each entry returned by atnta carries its own quad array (rvxpk) and gets its own
                // area and line draw data. A null or empty list builds no areas, no lines and no
                // points.
                if (listVarWidthStorageArray != null && 0 < listVarWidthStorageArray.Count)
                {
                    for (int iVarStorageIndex = 0; iVarStorageIndex < listVarWidthStorageArray.Count; iVarStorageIndex++)
                    {
                        gtate[] aquadDrawProgress = listVarWidthStorageArray[iVarStorageIndex].rvxpk;
                        // Tick storage index passed to MakeLineDrawData. It is 0 when rvxpl is
                        // set; otherwise it is 1, but only if nauci is above 0 and the X scale is
                        // not broken for this index.
                        int iStatTickStorageIndex = 0;
                        if (listVarWidthStorageArray[iVarStorageIndex].rvxpl)
                        {
                            // default behaviour
                            iStatTickStorageIndex = 0;
                        }
                        else
                        {
                            // this is a special case for variablewidth storage, calling it delayed
                            if ((series.nauci > 0 && !(xaxisObj.IsBrokenScale(drawDataIndex))))
                            {
                                iStatTickStorageIndex = 1;
                            }
                        }
                        // An entry is regenerated only on a FIFO shift, a forced rebuild, or a
                        // head-point change with naujo set. In every other case its existing draw
                        // data stays and only the shift base is restored.
                        if (boFifoShift || boClearAndRedrawLastPointForced || (boHeadPointChanged && series.naujo))
                        {
                            if (listVarWidthStorageArray[iVarStorageIndex].rvxpk != null)
                            {
                                // Builds the fill draw data for the high and low ends into the two
                                // series fields passed by ref. It uses the reversed-axis flag and
                                // both fill colors, and nauex and nauey are combined into one
                                // flag.
                                m_rd.MakeHighLowAreaStencilDrawData(ref series.D2DBitmap_highend_reverse, aquadDrawProgress, series.naues, series.nauer, boXAxisReversed, series.nauex || series.nauey, series.m_fill.m_color, series.m_fillReverse.m_color, ref series.D2DBitmap_lowend_reverse);
                                // Index 0 stores the results into the segment group slots. Other
                                // indexes append them, skipping null results so the lists hold
                                // only built data.
                                if (drawDataIndex == 0)
                                {
                                    series.naued[iObjectStatIndex].jdtsm(series.D2DBitmap_highend_reverse);
                                    series.nauef[iObjectStatIndex].jdtsm(series.D2DBitmap_lowend_reverse);
                                }
                                else
                                {
                                    if (series.D2DBitmap_highend_reverse != null)
                                    {
                                        series.nauee.Add(series.D2DBitmap_highend_reverse);
                                    }
                                    if (series.D2DBitmap_lowend_reverse != null)
                                    {
                                        series.naueg.Add(series.D2DBitmap_lowend_reverse);
                                    }
                                }
                                // The ref fields are cleared once their contents are stored, so
                                // the next call to MakeHighLowAreaStencilDrawData starts from
                                // null.
                                series.D2DBitmap_highend_reverse = null;
                                series.D2DBitmap_lowend_reverse = null;

                                // Lines are built when either the high or the low line is visible.
                                // The two flags are then passed on separately, so a hidden line is
                                // not drawn.
                                if (series.m_bLineVisible || series.m_bLineVisibleLow)
                                {
                                    m_rd.GetDirectX();
                                    bool boLineVisible = series.m_bLineVisible;
                                    bool boLineVisibleLow = series.m_bLineVisibleLow;
                                    // A highlighted series gets temporary line styles two units
                                    // wider than its own, copying pattern, pattern scale, natjn
                                    // and anti-aliasing. For example, a width of 1.5 becomes 3.5.
                                    // natjj records that highlighted data was built.
                                    if (series.IsHighlighted())
                                    {
                                        series.natjj = true;
                                        LineStyle lsHighlight = new LineStyle(null);
                                        lsHighlight.m_dWidth = (series.m_lineStyle.m_dWidth + 2d);
                                        lsHighlight.m_enumPattern = series.m_lineStyle.m_enumPattern;
                                        lsHighlight.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
                                        lsHighlight.natjn = series.m_lineStyle.natjn;
                                        lsHighlight.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;
                                        // The low highlight style exists only when the series has
                                        // its own low line style.
                                        LineStyle lsHighlightLow = null;
                                        if (series.m_lineStyleLow != null)
                                        {
                                            lsHighlightLow = new LineStyle(null);
                                            lsHighlightLow.m_dWidth = (series.m_lineStyleLow.m_dWidth + 2d);
                                            lsHighlightLow.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
                                            lsHighlightLow.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
                                            lsHighlightLow.natjn = series.m_lineStyleLow.natjn;
                                            lsHighlightLow.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
                                        }
                                        // Blink blends the line colors 50 toward lmtby and
                                        // increments lmtcq on each build. Any other highlight mode
                                        // blends toward DefaultColors.SimpleHighlightGradient
                                        // instead.
                                        if (series.m_mouseHighlight == Highlight.Blink)
                                        {
                                            lmtcq++;
                                            lsHighlight.natja = series.m_lineStyle.natja.CalculateGradient(lmtby, 50d);
                                            if (lsHighlightLow != null)
                                            {
                                                lsHighlightLow.natja = series.m_lineStyleLow.natja.CalculateGradient(lmtby, 50d);
                                            }
                                        }
                                        else
                                        {
                                            lsHighlight.natja = series.m_lineStyle.natja.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50d);
                                            if (lsHighlightLow != null)
                                            {
                                                lsHighlightLow.natja = series.m_lineStyleLow.natja.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50d);
                                            }
                                        }
                                        // MakeLineDrawData takes the low line's settings first and
                                        // the high line's second. It returns a list whose items 0
                                        // and 1 go to naudz/nauea and naueb/nauec respectively.
                                        List<DrawData> lpolyHighlights = null;
                                        // Without a low style, the low-line slot gets false for
                                        // visibility and fixed settings (width 1, solid, no
                                        // anti-aliasing, mitered, color 0), so only the high line
                                        // is drawn.
                                        if (lsHighlightLow != null)
                                        {
                                            lpolyHighlights = m_rd.MakeLineDrawData(aquadDrawProgress, boLineVisibleLow, boLineVisible, false, (float)lsHighlightLow.m_dWidth, ChartExtensions.ToLineDash(lsHighlightLow.m_enumPattern), lsHighlightLow.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)lsHighlightLow.m_enumAntiAliasing, lsHighlightLow.natjn, lsHighlightLow.natja.ToArgb(), (float)lsHighlight.m_dWidth, ChartExtensions.ToLineDash(lsHighlight.m_enumPattern), lsHighlight.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)lsHighlight.m_enumAntiAliasing, lsHighlight.natjn, lsHighlight.natja.ToArgb(), iStatTickStorageIndex);
                                        }
                                        else
                                        {
                                            // lineseries mode ignore
                                            lpolyHighlights = m_rd.MakeLineDrawData(aquadDrawProgress, false, boLineVisible, false, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, 0, (float)lsHighlight.m_dWidth, ChartExtensions.ToLineDash(lsHighlight.m_enumPattern), lsHighlight.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)lsHighlight.m_enumAntiAliasing, lsHighlight.natjn, lsHighlight.natja.ToArgb(), iStatTickStorageIndex);
                                        }
                                        // The temporary styles are disposed as soon as their draw
                                        // data is built; they are not kept on the series.
                                        if (lsHighlight != null)
                                        {
                                            lsHighlight.Dispose();
                                        }
                                        if (lsHighlightLow != null)
                                        {
                                            lsHighlightLow.Dispose();
                                        }
                                        // Same storage rule as for the area data: slots for index
                                        // 0, appended lists otherwise, and null items skipped.
                                        if (drawDataIndex == 0)
                                        {
                                            if (lpolyHighlights[0] != null)
                                            {
                                                series.naudz[iObjectStatIndex].jdtsm(lpolyHighlights[0]);
                                            }
                                            if (lpolyHighlights[1] != null)
                                            {
                                                series.naueb[iObjectStatIndex].jdtsm(lpolyHighlights[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (lpolyHighlights[0] != null)
                                            {
                                                series.nauea.Add(lpolyHighlights[0]);
                                            }
                                            if (lpolyHighlights[1] != null)
                                            {
                                                series.nauec.Add(lpolyHighlights[1]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Not highlighted: natjj is cleared, and the series' own
                                        // line styles are used in the same order, low first and
                                        // high second.
                                        series.natjj = false;
                                        List<DrawData> lpolyLoadings = null;
                                        if (series.m_lineStyleLow != null)
                                        {
                                            lpolyLoadings = m_rd.MakeLineDrawData(aquadDrawProgress, boLineVisibleLow, boLineVisible, false, (float)series.m_lineStyleLow.m_dWidth, ChartExtensions.ToLineDash(series.m_lineStyleLow.m_enumPattern), series.m_lineStyleLow.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyleLow.m_enumAntiAliasing, series.m_lineStyleLow.natjn, series.m_lineStyleLow.natja.ToArgb(), (float)series.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.natjn, series.m_lineStyle.natja.ToArgb(), iStatTickStorageIndex);
                                        }
                                        else
                                        {
                                            // lineseries mode ignore
                                            lpolyLoadings = m_rd.MakeLineDrawData(aquadDrawProgress, false, boLineVisible, false, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, 0, (float)series.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.natjn, series.m_lineStyle.natja.ToArgb(), iStatTickStorageIndex);
                                        }
                                        if (drawDataIndex == 0)
                                        {
                                            if (lpolyLoadings[0] != null)
                                            {
                                                series.naudz[iObjectStatIndex].jdtsm(lpolyLoadings[0]);
                                            }
                                            if (lpolyLoadings[1] != null)
                                            {
                                                series.naueb[iObjectStatIndex].jdtsm(lpolyLoadings[1]);
                                            }
                                        }
                                        else
                                        {
                                            if (lpolyLoadings[0] != null)
                                            {
                                                series.nauea.Add(lpolyLoadings[0]);
                                            }
                                            if (lpolyLoadings[1] != null)
                                            {
                                                series.nauec.Add(lpolyLoadings[1]);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // When the entry is not regenerated, naucq is set back to the value
                            // read before atnta. The next shift is then still measured against the
                            // last rebuild.
                            if (xaxisObj.navbp)
                            {
                                series.naucq = fSShiftX;
                            }
                        }
                    }

                    // Points are built only when a point set is visible and at least one point
                    // style exists. They use their own saved first X (nauif), shift base (nauiz)
                    // and maximum index (nauii), separate from the area values.
                    if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow)
                        && (series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
                    {
                        double dXMinTemp = series.nauif;
                        float fSShiftXTemp = series.nauiz;
                        int iMaximumIndexTemp = series.nauii;
                        int iVarPointIndex = 0;
                        // Point storage index for GetDrawGraphArray: 1 only for a non-zero index
                        // while nauiv is empty, else 0. The index 0 branch checks nauiu's Count
                        // before indexing it, and leaves the value at 0 either way.
                        if (drawDataIndex == 0)
                        {
                            if (0 < series.nauiu.Count && series.nauiu[iObjectStatIndex].paodn.Count == 0)
                            {
                                iVarPointIndex = 0;
                            }
                        }
                        else
                        {
                            if (series.nauiv.Count == 0)
                            {
                                iVarPointIndex = 1;
                            }
                        }

                        RenderingDefinitions.PointFloat[] lowPointDrawArray = null;
                        int[] pointsMeta = null;
                        // Returns the high point array, and through out parameters the low point
                        // array and pointsMeta. pointsMeta is passed as per-point color data
                        // below.
                        var pointDrawArray = series.GetDrawGraphArray(visibleXMin, visibleXMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, drawDataIndex, scaleParameter, iVarPointIndex, out lowPointDrawArray, fPreviousScrollShiftStreak, out pointsMeta);

                        // As with the areas, a change of nauii across the call counts as a FIFO
                        // shift for the points.
                        bool boFifoShiftForPoints = (series.nauii != iMaximumIndexTemp);

                        // Points are rebuilt on that shift or when naujo is set. Otherwise only
                        // their shift base is restored.
                        if (boFifoShiftForPoints || series.naujo)
                        {
                            if (xaxisObj.navbp)
                            {
                                if (dXMin != double.MinValue)
                                {
                                    // The point pass sets fScrollShiftX only in Scrolling mode,
                                    // and only if the area pass did not. The gate tests the area's
                                    // dXMin, while the value uses the point's own saved dXMinTemp
                                    // and fSShiftXTemp.
                                    if (!boShiftApplied && xaxisObj.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                    {
                                        fScrollShiftX = xaxisObj.xqrne(dXMinTemp, false, null) - fSShiftXTemp;
                                        if (series.m_bScrollModeShiftPixelRounding)
                                        {
                                            fScrollShiftX = RoundWithCarry(series, fScrollShiftX);
                                        }
                                    }
                                }
                            }
                            if (pointDrawArray != null)
                            {
                                // Bitmap-shaped markers need a texture. It is created from the
                                // style's bitmap and alpha level when the stored index is negative
                                // or the renderer reports it disposed. The index is written back
                                // so later calls reuse the texture.
                                if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null && series.m_pointStyleHigh.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleHigh.m_iTextureResourceImage < 0 || m_rd.IsTextureDisposed(series.m_pointStyleHigh.m_iTextureResourceImage))
                                    {
                                        series.m_pointStyleHigh.m_iTextureResourceImage = m_rd.CreateTexture(series.m_pointStyleHigh.m_bitmapImageRd, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
                                    }
                                }
                                if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null && series.m_pointStyleLow.m_enumShape == Shape.Bitmap)
                                {
                                    if (series.m_pointStyleLow.m_iTextureResourceImage < 0 || m_rd.IsTextureDisposed(series.m_pointStyleLow.m_iTextureResourceImage))
                                    {
                                        series.m_pointStyleLow.m_iTextureResourceImage = m_rd.CreateTexture(series.m_pointStyleLow.m_bitmapImageRd, series.m_pointStyleLow.m_iBitmapAlphaLevel);
                                    }
                                }
                                // The per-point coloring mode comes from the series through
                                // IPerPointColoredSeries, starting from Off.
                                PointColoringTarget enumPointColoringType = PointColoringTarget.Off;
                                if (series != null)
                                {
                                    enumPointColoringType = ((IPerPointColoredSeries)series).PointColoringTaget;
                                }
                                // Low markers are dropped for AreaSeries even when they are
                                // visible. Each style is null when its point set is hidden, and a
                                // null style skips that set below.
                                PointShapeStyle pstyleLow = series.m_bPointsVisibleLow ? ((series is AreaSeries) ? null : series.m_pointStyleLow) : null;
                                PointShapeStyle pstyleHigh = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;
                                if (series.IsHighlighted())
                                {
                                    // Highlighted markers: the highlight color defaults to
                                    // DefaultColors.SimpleHighlightGradient. For Blink it becomes
                                    // lmtby instead, and lmtcq is incremented.
                                    dgjts pointColors = new dgjts();
                                    series.natjj = true;
                                    pointColors.lsouc = null;
                                    int highlightColor = DefaultColors.SimpleHighlightGradient.ToArgb();
                                    if (series.m_mouseHighlight == Highlight.Blink)
                                    {
                                        lmtcq++;
                                        highlightColor = lmtby.ToArgb();
                                    }
                                    PointShapeStyle highlightStyleHigh = null;
                                    if (pstyleHigh != null)
                                    {
                                        // The high highlight style copies the base shape, border
                                        // and gradient settings. It blends the three colors 50
                                        // toward the highlight color and adds 2 to width and
                                        // height, so a 7 x 7 marker becomes 9 x 9.
                                        highlightStyleHigh = new PointShapeStyle(null, pstyleHigh.m_enumShape, ChartExtensions.ToColor(pstyleHigh.m_color1.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d)), ChartExtensions.ToColor(pstyleHigh.m_color2.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d)), ChartExtensions.ToColor(pstyleHigh.m_color3.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d)), pstyleHigh.BorderColor, pstyleHigh.m_dWidth + 2d, pstyleHigh.m_dHeight + 2d, pstyleHigh.m_dBorderWidth, pstyleHigh.m_dAngle, pstyleHigh.m_dBodyThickness, pstyleHigh.m_enumGradientFill, pstyleHigh.m_enumLinearGradientDirection, null);
                                        // lsouc refers to pointsMeta only when a high style
                                        // exists; otherwise it keeps the null set above. The low
                                        // markers below take their colors from lsouc.
                                        pointColors.lsouc = pointsMeta;
                                        // With per-point coloring on, each packed color is blended
                                        // 50 toward the highlight color and written back into
                                        // pointsMeta itself. Arrays over 100000 entries are handed
                                        // index by index to highColorUpdater.bpqfl through
                                        // Parallel.For with SM.DefaultParallelOptions. Smaller
                                        // arrays are blended on this thread.
                                        if (enumPointColoringType != PointColoringTarget.Off)
                                        {
                                            dgjtt highColorUpdater = new dgjtt();
                                            highColorUpdater.kkjac = pointColors;
                                            highColorUpdater.kkjab = highlightColor;
                                            if (pointsMeta.Length > 100000)
                                            {
                                                Parallel.For(0, pointsMeta.Length, SM.DefaultParallelOptions, highColorUpdater.bpqfl);
                                            }
                                            else
                                            {
                                                for (int pointIndex = 0; pointIndex < pointsMeta.Length; pointIndex++)
                                                {
                                                    highColorUpdater.kkjac.lsouc[pointIndex] = ChartExtensions.BlendPacked(highColorUpdater.kkjac.lsouc[pointIndex], highColorUpdater.kkjab, 50d);
                                                }
                                            }
                                        }
                                        // The copy takes the bitmap image, its width and height and the bitmap handle
                                        // natip from the base style, so it draws with the same
                                        // bitmap.
                                        highlightStyleHigh.m_bAreColorResourcesValid = false;
                                        highlightStyleHigh.m_bitmapImage = pstyleHigh.m_bitmapImage;
                                        highlightStyleHigh.m_iBitmapImageWidth = pstyleHigh.m_iBitmapImageWidth;
                                        highlightStyleHigh.m_iBitmapImageHeight = pstyleHigh.m_iBitmapImageHeight;
                                        highlightStyleHigh.m_iTextureResourceImage = ((PointShapeStyle)pstyleHigh).m_iTextureResourceImage;
                                        highlightStyleHigh.m_colorBitmapImageTint = pstyleHigh.m_colorBitmapImageTint.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d);
                                    }
                                    // lsoud refers to the same pointsMeta array, and the high
                                    // markers below take their colors from it.
                                    pointColors.lsoud = pointsMeta;
                                    PointShapeStyle highlightStyleLow = null;
                                    if (pstyleLow != null)
                                    {
                                        // The low highlight style is built the same way as the
                                        // high one, with its sizes, border width, angle and body
                                        // thickness cast to float.
                                        highlightStyleLow = new PointShapeStyle(null, pstyleLow.m_enumShape, ChartExtensions.ToColor(pstyleLow.m_color1.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d)), ChartExtensions.ToColor(pstyleLow.m_color2.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d)), ChartExtensions.ToColor(pstyleLow.m_color3.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d)), pstyleLow.BorderColor, (float)(pstyleLow.m_dWidth + 2d), (float)(pstyleLow.m_dHeight + 2d), (float)pstyleLow.m_dBorderWidth, (float)pstyleLow.m_dAngle, (float)pstyleLow.m_dBodyThickness, pstyleLow.m_enumGradientFill, pstyleLow.m_enumLinearGradientDirection, null);
                                        // Same 50 blend toward the highlight color and the same
                                        // 100000-entry parallel threshold as above, here through
                                        // lowColorUpdater and its tubkz method.
                                        if (enumPointColoringType != PointColoringTarget.Off)
                                        {
                                            dgjtu lowColorUpdater = new dgjtu();
                                            lowColorUpdater.iwvto = pointColors;
                                            lowColorUpdater.iwvtn = highlightColor;
                                            if (pointsMeta.Length > 100000)
                                            {
                                                Parallel.For(0, pointsMeta.Length, SM.DefaultParallelOptions, lowColorUpdater.tubkz);
                                            }
                                            else
                                            {
                                                for (int pointIndex = 0; pointIndex < pointsMeta.Length; pointIndex++)
                                                {
                                                    lowColorUpdater.iwvto.lsoud[pointIndex] = ChartExtensions.BlendPacked(lowColorUpdater.iwvto.lsoud[pointIndex], lowColorUpdater.iwvtn, 50d);
                                                }
                                            }
                                        }
                                        // Like the high copy, the low copy has its color resources
                                        // marked invalid and takes the base bitmap data and
                                        // texture index, with the tint blended toward the
                                        // highlight color.
                                        highlightStyleLow.m_bAreColorResourcesValid = false;
                                        highlightStyleLow.m_bitmapImage = pstyleLow.m_bitmapImage;
                                        highlightStyleLow.m_iBitmapImageWidth = pstyleLow.m_iBitmapImageWidth;
                                        highlightStyleLow.m_iBitmapImageHeight = pstyleLow.m_iBitmapImageHeight;
                                        highlightStyleLow.m_iTextureResourceImage = ((PointShapeStyle)pstyleLow).m_iTextureResourceImage;
                                        highlightStyleLow.m_colorBitmapImageTint = pstyleLow.m_colorBitmapImageTint.CalculateGradient(ColorRD.FromArgb(highlightColor), 50d);
                                    }
                                    // Low markers go to nauel or nauem, and high markers to nauen
                                    // or naueo: slots for index 0, appended lists otherwise.
                                    // m_bUserInteraction is passed negated.
                                    if (drawDataIndex == 0)
                                    {
                                        if (highlightStyleLow != null)
                                        {
                                            DrawData lowPoints = null;
                                            m_rd.MakeShapeListDrawData(ref lowPoints, lowPointDrawArray, ChartExtensions.ToShapeSettings(highlightStyleLow), !series.m_bUserInteraction, false, pointColors.lsouc, enumPointColoringType);
                                            series.nauel[iObjectStatIndex].jdtsm(lowPoints);
                                        }
                                        if (highlightStyleHigh != null)
                                        {
                                            DrawData highPoints = null;
                                            m_rd.MakeShapeListDrawData(ref highPoints, pointDrawArray, ChartExtensions.ToShapeSettings(highlightStyleHigh), !series.m_bUserInteraction, false, pointColors.lsoud, enumPointColoringType);
                                            series.nauen[iObjectStatIndex].jdtsm(highPoints);
                                        }
                                    }
                                    else
                                    {
                                        if (highlightStyleLow != null)
                                        {
                                            DrawData lowPoints = null;
                                            m_rd.MakeShapeListDrawData(ref lowPoints, lowPointDrawArray, ChartExtensions.ToShapeSettings(highlightStyleLow), !series.m_bUserInteraction, false, pointColors.lsouc, enumPointColoringType);
                                            series.nauem.Add(lowPoints);
                                        }
                                        if (highlightStyleHigh != null)
                                        {
                                            DrawData highPoints = null;
                                            m_rd.MakeShapeListDrawData(ref highPoints, pointDrawArray, ChartExtensions.ToShapeSettings(highlightStyleHigh), !series.m_bUserInteraction, false, pointColors.lsoud, enumPointColoringType);
                                            series.naueo.Add(highPoints);
                                        }
                                    }

                                    // The temporary marker styles are disposed once their draw
                                    // data exists.
                                    if (highlightStyleLow != null)
                                    {
                                        highlightStyleLow.Dispose();
                                    }
                                    if (highlightStyleHigh != null)
                                    {
                                        highlightStyleHigh.Dispose();
                                    }
                                }
                                else
                                {
                                    // Not highlighted: the visible base styles are used directly,
                                    // with pointsMeta as color data for both low and high markers.
                                    series.natjj = false;
                                    if (drawDataIndex == 0)
                                    {
                                        if (pstyleLow != null)
                                        {
                                            DrawData lowPoints = null;
                                            m_rd.MakeShapeListDrawData(ref lowPoints, lowPointDrawArray, ChartExtensions.ToShapeSettings(pstyleLow), !series.m_bUserInteraction, false, pointsMeta, enumPointColoringType);
                                            series.nauel[iObjectStatIndex].jdtsm(lowPoints);
                                        }
                                        if (pstyleHigh != null)
                                        {
                                            DrawData highPoints = null;
                                            m_rd.MakeShapeListDrawData(ref highPoints, pointDrawArray, ChartExtensions.ToShapeSettings(pstyleHigh), !series.m_bUserInteraction, false, pointsMeta, enumPointColoringType);
                                            series.nauen[iObjectStatIndex].jdtsm(highPoints);
                                        }
                                    }
                                    else
                                    {
                                        if (pstyleLow != null)
                                        {
                                            DrawData lowPoints = null;
                                            m_rd.MakeShapeListDrawData(ref lowPoints, lowPointDrawArray, ChartExtensions.ToShapeSettings(pstyleLow), !series.m_bUserInteraction, false, pointsMeta, enumPointColoringType);
                                            series.nauem.Add(lowPoints);
                                        }
                                        if (pstyleHigh != null)
                                        {
                                            DrawData highPoints = null;
                                            m_rd.MakeShapeListDrawData(ref highPoints, pointDrawArray, ChartExtensions.ToShapeSettings(pstyleHigh), !series.m_bUserInteraction, false, pointsMeta, enumPointColoringType);
                                            series.naueo.Add(highPoints);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When points are not rebuilt, nauiz goes back to the value read
                            // before GetDrawGraphArray.
                            if (xaxisObj.navbp)
                            {
                                series.nauiz = fSShiftXTemp;
                            }
                        }
                    }
                }

            }
            else
            {
                // No rebuild this call. In Scrolling mode the shift is the pixel of the previous
                // VisibleXMin minus the pixel of the new visibleXMin, and it is added to naucq
                // before any rounding. For example, pixels 310 and 300 give a shift of 10, so
                // naucq grows by 10.
                if (xaxisObj.navbp)
                {
                    if (xaxisObj.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        fScrollShiftX = xaxisObj.xqrne(series.m_stat.VisibleXMin, false, null) - xaxisObj.xqrne(visibleXMin, false, null);
                        series.naucq += fScrollShiftX;
                        if (series.m_bScrollModeShiftPixelRounding)
                        {
                            fScrollShiftX = RoundWithCarry(series, fScrollShiftX);
                        }
                    }
                }
                // Set on every call that skips the rebuild, whether or not navbp is set.
                boVisibleRangeChanged = true;
            }
            // Stored after it has been used, so the next call's no-rebuild branch measures from
            // this visibleXMin.
            series.m_stat.VisibleXMin = visibleXMin;
            series.nauet = boVisibleRangeChanged;
            // naueu and nauev both receive the same shift, which is 0 when none was computed.
            series.naueu = fScrollShiftX;
            series.nauev = fScrollShiftX;
        }
        /// <summary>
        /// Prepares a persistent layer for drawing, but only when a renderer exists and lmtfr
        /// equals dgjsz.phltk. The current clip rectangle is kept in lmtlo, and the clip is cleared
        /// to RectangleRD.Empty before the layer type is dispatched.
        /// </summary>
        internal void BeginPersistentLayerRendering(PersistentSeriesRenderingLayerBase layer)
        {
            if (m_rd != null && lmtfr == dgjsz.phltk)
            {
                // When GetDirectX() returns 11, a frame is started here with true. The variants
                // start their own frame with false when m_iRenderEngine is 9.
                if (m_rd.GetDirectX() == 11)
                {
                    m_rd.StartDrawingFrame(true);
                }
                lmtlo = m_rd.GetClipRect();
                m_rd.SetClipRect(RectangleRD.Empty);
                // PersistentSeriesRenderingLayer is tested first. A layer of neither type gets no
                // render target change, although the clip has already been cleared by then.
                if (layer is PersistentSeriesRenderingLayer)
                {
                    BeginPersistentSeriesLayerRendering((PersistentSeriesRenderingLayer)layer);
                }
                else
                {
                    if (layer is PersistentSeriesRenderingIntensityLayer)
                    {
                        BeginPersistentIntensityLayerRendering((PersistentSeriesRenderingIntensityLayer)layer);
                    }
                }

            }
        }
        /// <summary>
        /// Redirects drawing into the layer's texture and prepares its contents in one of four
        /// ways: a queued clear, a faded copy of the old texture, a plain copy after recreation, or
        /// a stencil clear.
        /// </summary>
        internal void BeginPersistentSeriesLayerRendering(PersistentSeriesRenderingLayer layer)
        {
            // A negative or disposed texture index is rebuilt through RecreateTexture before
            // anything targets it.
            if ((layer.m_texture < 0 || m_rd.IsTextureDisposed(layer.m_texture)))
            {
                layer.RecreateTexture();
            }
            // None of the steps below run on an invalid device, so the render target stays
            // unchanged in that case.
            if (m_rd.IsValidDevice())
            {
                // natpx stores the render target active at this point. It is fetched only when its
                // stored index is negative or disposed, so later calls made while the layer
                // texture is bound do not replace it.
                if (layer.natpx < 0 || m_rd.IsTextureDisposed(layer.natpx))
                {
                    layer.natpx = m_rd.GetRenderTarget();
                }
                m_rd.SetRenderTarget(0, ref layer.m_texture, false);
                if (m_iRenderEngine == 9)
                {
                    m_rd.StartDrawingFrame(false);
                }
                // boQueuedClear stops the branches below from clearing a second time once the
                // pending clear has run.
                bool boQueuedClear = false;
                if (layer.m_bClearPending)
                {
                    m_rd.Clear(layer.m_sClearColor, 0f, 0);
                    layer.m_bClearPending = false;
                    boQueuedClear = true;
                }
                // Alpha multiply: the target is cleared, then the old texture is drawn through the
                // blur effect with m_fAlphaFactor as its value. Alpha blending is off during the
                // draw, so the drawn pixels replace the cleared ones rather than mixing with them.
                if (layer.m_bAlphaMultiplyPending)
                {
                    if (!boQueuedClear)
                    {
                        m_rd.Clear(layer.m_sClearColor, 0f, 0);
                    }
                    int iBorderOffset = layer.m_iWidth;
                    int iBorderOffset2 = layer.m_iHeight;

                    bool boUseTemporaryTexture = layer.m_bAlphaMultiplyPending;
                    if (boUseTemporaryTexture)
                    {
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                        // If the effect fails to load, the method returns with
                        // m_bAlphaMultiplyPending still true, so the step is tried again on the
                        // next call.
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            return;
                        }
                        m_rd.CurrentEffectSetTechnique("pvbbn");
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectSetValue("fvbaq", layer.m_fAlphaFactor);
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, false);
                    // For engine 9 the copy is drawn one pixel smaller in each direction, so an
                    // 800 x 600 layer is drawn to 799 x 599. Other engines use the full size.
                    if (m_iRenderEngine == 9)
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iBorderOffset - 1, iBorderOffset2 - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iBorderOffset, iBorderOffset2);
                    }
                    // Blending is turned back on for the series drawing that follows.
                    m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                    if (boUseTemporaryTexture)
                    {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }
                    layer.m_bAlphaMultiplyPending = false;
                }
                else
                {
                    // After a texture recreation that asks for a clone, the old texture is copied
                    // once without any effect, using the same engine 9 size rule, and the flag is
                    // cleared.
                    if (layer.m_bTextureRecreatingCloneFromOldTexture)
                    {
                        if (!boQueuedClear)
                        {
                            m_rd.Clear(layer.m_sClearColor, 0f, 0);
                        }
                        m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, false);
                        int iBorderOffset = layer.m_iWidth;
                        int iBorderOffset2 = layer.m_iHeight;
                        if (m_iRenderEngine == 9)
                        {
                            m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iBorderOffset - 1, iBorderOffset2 - 1);
                        }
                        else
                        {
                            m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iBorderOffset, iBorderOffset2);
                        }
                        m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                        layer.m_bTextureRecreatingCloneFromOldTexture = false;
                    }
                    else
                    {
                        // Otherwise only the stencil is cleared to transparent, unless the queued
                        // clear has already run.
                        if (!boQueuedClear)
                        {
                            m_rd.ClearStencil(ColorRD.Transparent, 0);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Binds an lmtct x lmtcs pixel buffer render target for an intensity layer, starts a frame
        /// for engine 9, and clears the buffer to the layer's clear color.
        /// </summary>
        internal void BeginPersistentIntensityLayerRendering(PersistentSeriesRenderingIntensityLayer layer)
        {
            // An invalid layer texture triggers Clear, with natpt switched off for that call and
            // switched back on afterwards.
            if ((layer.m_texture < 0 || m_rd.IsTextureDisposed(layer.m_texture)))
            {
                layer.natpt = false;
                layer.Clear();
                layer.natpt = true;
            }
            // A live target that qodoa reports as not matching lmtct x lmtcs is passed to
            // ChartExtensions.ReleaseRendererObject before the creation check below.
            if (layer.m_iPixelBufferIndexInternal >= 0 && !m_rd.IsTextureDisposed(layer.m_iPixelBufferIndexInternal) && !m_rd.TextureSizeMatch(layer.m_iPixelBufferIndexInternal, this.lmtct, this.lmtcs))
            {
                ChartExtensions.ReleaseRendererObject(this, ref layer.m_iPixelBufferIndexInternal);
            }
            // This check runs after the size check, so a target released there is replaced here if
            // the release left its index at -1 or disposed.
            if (layer.m_iPixelBufferIndexInternal == -1 || m_rd.IsTextureDisposed(layer.m_iPixelBufferIndexInternal))
            {
                layer.m_iPixelBufferIndexInternal = m_rd.CreateNewRenderTarget(this.lmtct, this.lmtcs);
            }
            // As for series layers, natpx records the render target active before the pixel buffer
            // is bound, fetched only when it is -1 or disposed.
            if (layer.natpx == -1 || m_rd.IsTextureDisposed(layer.natpx))
            {
                layer.natpx = m_rd.GetRenderTarget();
            }
            m_rd.SetRenderTarget(0, ref layer.m_iPixelBufferIndexInternal, false);
            // The engine 9 choice is stored on the layer in m_bUseBeginSceneEndScene, and the
            // frame is started here only in that case.
            layer.m_bUseBeginSceneEndScene = (m_iRenderEngine == 9);
            if (layer.m_bUseBeginSceneEndScene)
            {
                m_rd.StartDrawingFrame(false);
            }
            // The pixel buffer is cleared on every call, unlike series layers, whose clear depends
            // on their pending flags.
            m_rd.Clear(layer.m_sClearColor, 0f, 0);
        }
    }
}
