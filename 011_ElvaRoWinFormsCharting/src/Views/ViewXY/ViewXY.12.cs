/*
 * Keeps the Y-axis state of the XY view in line with its axis, segment and annotation lists, and
 * lays out Y-axis tops and heights inside the drawing map. UpdateMainScreen reads the map height
 * and margins and, when legend boxes are auto-spaced, the legend box layout's wanted heights. The
 * Segmented layout is handed to the axis layout object; Layered and Stacked are computed here, and
 * Stacked raises YAxisGapChanged when the gaps leave no room. The file also releases native
 * handles on dispose, measures axis extents, and manages the data cursor. The XAxes setter binds
 * new axes to the view and rebuilds the cursor's X-axis links.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;
using System.Linq;
using LanneRen;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.ChartConfigurator;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.DisposableObjectTracker;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.ImageExport;
using ElvaRo.WinForms.Charting.ScrollBars;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Snapshots;
using ElvaRo.WinForms.Charting.Styles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.ViewXY.LegendBoxes;
using AxisToDataLinkTable = ElvaRo.WinForms.Charting.Axes.AxisLink.AxisToDataLinkTable;
using LLPoint = LanneRen.LLPoint;
using IntPoint = LanneRen.LLPointInt;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D.View2D
    {
        /// <summary>
        /// ORs the check over every 2D series. The callee gets the series' index fields by
        /// reference, so it can rewrite them. Using |= instead of returning at the first true keeps
        /// every series checked on each call.
        /// </summary>
        internal bool QueryXBarPositionNeedUpdate()
        {
            bool reason = false;
            foreach (SeriesBaseXY s in GetAll2DSeries())
            {
                reason |= GetXBarPositionNeedUpdate(s);
            }
            return reason;
        }
        internal bool QueryYBarPositionNeedUpdate()
        {
            bool reason = false;
            foreach (SeriesBaseXY s in GetAll2DSeries())
            {
                reason |= GetYBarPositionNeedUpdate(s);
            }
            return reason;
        }
        /// <summary>
        /// Checks the series' current X-axis index and its assigned X-axis index against
        /// m_listXAxes. Both are passed by reference.
        /// </summary>
        internal bool GetXBarPositionNeedUpdate(SeriesBaseXY s)
        {
            return CheckAssignedAxisIndexSanity(m_listXAxes, s, ref s.m_iXAxisIndex, ref s.m_iAssignXAxisIndex);
        }
        /// <summary>
        /// Same as the X-axis check, but against m_listYAxes with the series' Y-axis index fields.
        /// </summary>
        internal bool GetYBarPositionNeedUpdate(SeriesBaseXY s)
        {
            return CheckAssignedAxisIndexSanity(m_listYAxes, s, ref s.m_iYAxisIndex, ref s.m_iAssignYAxisIndex);
        }

        /// <summary>
        /// Returns -1 when there are no Y axes, the layout is not Segmented, or there are no
        /// segments. Otherwise it links each non-null Y axis to a segment and returns the index of
        /// an axis it could not link. If several fail, the last one is returned. A linked
        /// ActualSegment wins, and m_iSegmentIndex is resynced to its position. Otherwise an
        /// in-range m_iSegmentIndex picks the segment. Example: with 3 segments, an axis whose
        /// ActualSegment was removed and whose m_iSegmentIndex is 5 ends with ActualSegment null
        /// and is reported.
        /// </summary>
        internal int UpdateSegmentedYAxesSegmentForMainView()
        {
            int nAxes = (m_listYAxes != null) ? m_listYAxes.Count : 0;
            if (nAxes <= 0) return -1;

            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented) return -1;
            IList<YAxisSegment> segments = m_axisLayout.m_listYAxisSegments;
            int nSegments = segments.Count;
            if (nSegments <= 0) return -1;

            int invalidIndex = -1;
            for (int i = 0; i < nAxes; i++)
            {
                var yAxis = m_listYAxes[i];
                if (yAxis != null)
                {
                    int actualIndex = -1;
                    if (yAxis.ActualSegment != null)
                    {
                        actualIndex = segments.IndexOf(yAxis.ActualSegment);
                        if (0 <= actualIndex)
                        {
                            if (yAxis.m_iSegmentIndex != actualIndex)
                            {
                                yAxis.m_iSegmentIndex = actualIndex;
                            }
                            // The segment object is still in the list, so the index fallback below
                            // is skipped.
                            continue;
                        }
                        else
                        {
                            // The linked segment is no longer in the list. It is cleared so the
                            // stored index can pick a replacement below.
                            yAxis.ActualSegment = null;
                        }
                    }
                    if (0 <= yAxis.m_iSegmentIndex && yAxis.m_iSegmentIndex < nSegments)
                    {
                        yAxis.ActualSegment = segments[yAxis.m_iSegmentIndex];
                        actualIndex = yAxis.m_iSegmentIndex;
                    }
                    // actualIndex stays -1 only when neither the segment object nor the stored
                    // index resolved.
                    if (actualIndex < 0)
                    {
                        invalidIndex = i;
                    }
                }
            }
            return invalidIndex;
        }

        /// <summary>
        /// Resolves each annotation's YAxis from its assigned index on every call. Example: with 2
        /// Y axes, an annotation assigned index 2 or -1 gets null. When the view has no Y axes,
        /// every annotation's YAxis is cleared.
        /// </summary>
        internal void UpdateAnnotationsYAxesForMainView()
        {
            var yAxes = m_listYAxes;
            if (yAxes != null && 0 < yAxes.Count)
            {
                var annos = m_listAnnotations;
                // A null annotation list is iterated as an empty array, so no null check is needed
                // around the loop.
                foreach (var anno in annos ?? Empty<AnnotationXY>.Arr)
                {
                    int yAxisIndex = anno.m_iAssignYAxisIndex;
                    if (0 <= yAxisIndex && yAxisIndex < yAxes.Count)
                    {
                        anno.YAxis = yAxes[yAxisIndex];
                    }
                    else
                    {
                        anno.YAxis = null;
                    }
                }
            }
            else
            {
                var annos = m_listAnnotations;
                foreach (var anno in annos ?? Empty<AnnotationXY>.Arr)
                {
                    anno.YAxis = null;
                }
            }
        }
        /// <summary>
        /// The base disposal runs first, then this view's native resources are released. The
        /// tooltip handle is removed and intensity grid objects are released. After that,
        /// UpdateLLBitmapHandle is called on each bitmap fill reachable from annotations, axis
        /// titles, bands and every series type's title and fill.
        /// </summary>
        internal override void DisposeInternal()
        {
            base.DisposeInternal();
            if (m_map != null)
            {
                // A non-negative data identification marks a registered tooltip handle. It is
                // passed by reference, so the removal call can write it back.
                if (m_2DMap != null && m_map.m_DataIdentification >= 0)
                {
                    LLTooltipGDI.RemoveHandle(m_2DMap, ref m_map.m_DataIdentification);
                }
            }
            if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
            {
                foreach (var it in m_listIntensityGridSeries)
                {
                    if (it != null)
                    {
                        // Both grid intensity objects are released through references to the
                        // series fields. The canvas handle is then set to -1.
                        LLGridIntensity.Disposal.RELEASE(ref it.m_oGridIntensity);
                        LLGridIntensity.Disposal.RELEASE(ref it.m_oGridIntensity2);
                        it.m_uiGIconvasHandle = -1;
                    }
                }
            }

            // Each collection below is read into a local and a null list is iterated as empty.
            // Only fills and titles that actually have a bitmap fill are touched.
            var annos = m_listAnnotations;
            foreach (var anno in annos ?? Empty<AnnotationXY>.Arr)
            {
                if (anno.m_fill != null && anno.m_fill.m_bitmapFill != null)
                {
                    anno.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }

            var xaxes = m_listXAxes;
            foreach (var xAxis in xaxes ?? Empty<AxisX>.Arr)
            {
                if (xAxis.m_title != null && xAxis.m_title.m_fill != null && xAxis.m_title.m_fill.m_bitmapFill != null)
                {
                    xAxis.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }

            var yaxes = m_listYAxes;
            foreach (var yAxis in yaxes ?? Empty<AxisY>.Arr)
            {
                if (yAxis.m_title != null && yAxis.m_title.m_fill != null && yAxis.m_title.m_fill.m_bitmapFill != null)
                {
                    yAxis.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }

            var bands = m_listBands;
            foreach (var band in bands ?? Empty<Band>.Arr)
            {
                if (band.m_fill != null && band.m_fill.m_bitmapFill != null)
                {
                    band.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
                if (band.m_title != null && band.m_title.m_fill != null && band.m_title.m_fill.m_bitmapFill != null)
                {
                    band.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }

            var cels = m_listChartEventMarkers;
            foreach (var ce in cels ?? Empty<ChartEventMarker>.Arr)
            {
                // Event markers have no bitmap fill here. Their symbol gets
                // DateTimeEventMarkerFromNull instead.
                if (ce.m_symbol != null)
                {
                    ce.m_symbol.DateTimeEventMarkerFromNull();
                }
            }
            var areaSeries = m_listAreaSeries;
            foreach (var s in areaSeries ?? Empty<AreaSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            // Bar series, like bands and polygon series, carry both a body fill and a title fill,
            // and both are updated.
            var barSeries = m_listBarSeries;
            foreach (var s in barSeries ?? Empty<BarSeries>.Arr)
            {
                if (s.m_fill != null && s.m_fill.m_bitmapFill != null)
                {
                    s.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var constantLines = m_listConstantLineSeries;
            foreach (var s in constantLines ?? Empty<ConstantLine>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var freeformSeries = m_listFreeformPointLineSeries;
            foreach (var s in freeformSeries ?? Empty<FreeformPointLineSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var highLowSeries = m_listHighLowSeries;
            foreach (var s in highLowSeries ?? Empty<HighLowSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var gridSeries = m_listIntensityGridSeries;
            foreach (var s in gridSeries ?? Empty<IntensityGridSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var meshSeries = m_listIntensityMeshSeries;
            foreach (var s in meshSeries ?? Empty<IntensityMeshSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var lineCollections = m_listLineCollections;
            foreach (var s in lineCollections ?? Empty<LineCollection>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var pointLineSeries = m_listPointLineSeries;
            foreach (var s in pointLineSeries ?? Empty<PointLineSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var polygonSeries = m_listPolygonSeries;
            foreach (var s in polygonSeries ?? Empty<PolygonSeries>.Arr)
            {
                if (s.m_fill != null && s.m_fill.m_bitmapFill != null)
                {
                    s.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var sampleDataSeries = m_listSampleDataSeries;
            foreach (var s in sampleDataSeries ?? Empty<SampleDataSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
            var stockSeries = m_listStockStickSeries;
            foreach (var s in stockSeries ?? Empty<StockSeries>.Arr)
            {
                if (s.m_title != null && s.m_title.m_fill != null && s.m_title.m_fill.m_bitmapFill != null)
                {
                    s.m_title.m_fill.m_bitmapFill.UpdateLLBitmapHandle();
                }
            }
        }

        /// <summary>
        /// The stored client width is compared before it is overwritten, so the comparison must
        /// stay ahead of the assignments at the end. On a width change, lite line, lite freeform
        /// and sample data block series get m_iNumberOfPoints = -1. A change in height alone leaves
        /// those counts untouched.
        /// </summary>
        internal override void UpdateDimensions(int width, int height)
        {
            base.UpdateDimensions(width, height);
            if (m_2DDim.m_Cl.Width != width)
            {
                if (m_listLiteFreeformLineSeries != null)
                {
                    foreach (LiteFreeformLineSeries s in m_listLiteFreeformLineSeries)
                    {
                        s.m_iNumberOfPoints = -1;
                    }
                }
                if (m_listLiteLineSeries != null)
                {
                    foreach (LiteLineSeries s in m_listLiteLineSeries)
                    {
                        s.m_iNumberOfPoints = -1;
                    }
                }
                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries s in m_listSampleDataBlockSeries)
                    {
                        s.m_iNumberOfPoints = -1;
                    }
                }
            }
            m_2DDim.m_Cl.Width = width;
            m_2DDim.m_Cl.Height = height;
        }
        /// <summary>
        /// Builds the map on demand and returns false if it still does not exist. The Segmented
        /// layout returns whatever the axis layout's own update returns. Otherwise it returns false
        /// when there are no Y axes, or when legend auto-spacing is on but wanted heights are not
        /// yet computed. Else it returns whether any axis top or height changed.
        /// </summary>
        internal bool UpdateMainScreen()
        {
            if (m_2DMap == null)
            {
                DisposableObjectConstructor(this);
            }
            if (m_2DMap == null)
            {
                return false;
            }

            // Without an axis layout object, the defaults are Layered with no gap.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            int nSegmentsGap = 0;

            if (m_axisLayout != null)
            {
                yAxesLayout = m_axisLayout.m_YAxesLayout;
                nSegmentsGap = m_axisLayout.m_iSegmentsGap;

                if (yAxesLayout == YAxesLayout.Segmented)
                {
                    return m_axisLayout.UpdateYAxesLayout(this);
                }
            }
            // last_ix is -1 for an empty axis list, which returns false just below.
            int last_ix = m_listYAxes.Count - 1;
            if (last_ix < 0 || (m_bAutoSpaceLegendBoxes && m_2DMap.m_aidLegBoxLayout.m_fWantedHeight == null))
            {
                return false;
            }

            // Usable height is the map height minus both margins and 2 more pixels, never below 1.
            // Example: height 400 with margins 20 and 30 gives 348.
            float fHeight = (float)m_2DMap.m_iHeight - m_iMarginTop - m_iMarginBottom - 2;
            if (fHeight < 1)
            {
                fHeight = 1;
            }

            // Keeps the full usable height before gaps and legend space are removed. Stacked
            // layout falls back on it when axes do not fit.
            float remainingQuantizedWholeHeight = fHeight;

            // The first axis starts one pixel below the top margin.
            int accucurrentTop = m_iMarginTop + 1;
            bool bAnyChanges = false;
            if (yAxesLayout == YAxesLayout.Layered)
            {
                // In Layered layout all axes overlap, so the legend space above and below is taken
                // once, using index 0 only.
                if (m_bAutoSpaceLegendBoxes)
                {
                    fHeight -= m_2DMap.m_aidLegBoxLayout.m_fWantedHeight[0];
                    fHeight -= m_2DMap.m_aidLegBoxLayout.m_fWantedHeightB[0];
                    accucurrentTop += (int)m_2DMap.m_aidLegBoxLayout.m_fWantedHeight[0];
                }

                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    if (m_listYAxes[i] != null)
                    {
                        // Changes are detected before the new values are written. In this layout
                        // every non-null axis is flagged for resize whether or not it changed.
                        bAnyChanges |= !(m_listYAxes[i].m_iTop == accucurrentTop);
                        bAnyChanges |= !(m_listYAxes[i].m_ihHeight == fHeight);
                        m_listYAxes[i].m_iTop = accucurrentTop;
                        m_listYAxes[i].m_ihHeight = fHeight;
                        m_listYAxes[i].m_bResize = true;
                    }
                }
            }
            else if (yAxesLayout == YAxesLayout.Stacked)
            {
                // Remove total gaps in between
                fHeight -= last_ix * nSegmentsGap;

                // Each stacked axis has its own legend box spaces, above and below, and all of
                // them are subtracted.
                if (m_bAutoSpaceLegendBoxes)
                {
                    for (int i = 0; i <= last_ix; i++)
                    {
                        fHeight -= m_2DMap.m_aidLegBoxLayout.m_fWantedHeight[i];  // space above legend
                        fHeight -= m_2DMap.m_aidLegBoxLayout.m_fWantedHeightB[i]; // space below legend
                    }
                }

                // Calculate height for each axis
                fHeight /= m_listYAxes.Count;
                // If the per-axis height falls below 1, gaps and legend space are ignored. The
                // whole height is split evenly, the gap is zeroed for this pass, and
                // YAxisGapChanged reports the averaged height. Example: 5 axes, 20 px and gap 10
                // give (20 - 40) / 5 = -4, so each axis gets 4 and no gap.
                if (fHeight < 1)
                {
                    // Make gap disappear to make room for each axis
                    fHeight = remainingQuantizedWholeHeight / m_listYAxes.Count;
                    nSegmentsGap = 0;

                    YAxisGapChanged?.Invoke(this, new YAxisGapChangedEventArgs() { AveragedHeight = fHeight });
                }

                // handleDivisor is the exact pitch of one axis plus its gap. fHeight is then
                // truncated to whole pixels. The loop places every axis except the last.
                float handleDivisor = fHeight + nSegmentsGap;
                fHeight = (int)fHeight;
                float fullHeight = fHeight;
                float accuQuantizationAdjust = 0;
                for (int j = 0; j < last_ix; j++)
                {
                    if (m_bAutoSpaceLegendBoxes)
                    {
                        accucurrentTop += (int)m_2DMap.m_aidLegBoxLayout.m_fWantedHeight[j];
                    }

                    // Compares the ideal position handleDivisor * j with the whole pixels used so
                    // far. An axis gets one extra pixel when the layout lags by more than one.
                    // Example: pitch 100.6 gives heights 100, 100, then 101 at j = 2, because
                    // 201.2 - 200 = 1.2.
                    if ((handleDivisor * j - accuQuantizationAdjust) > 1.0f)
                        fHeight = fullHeight + 1.0f;
                    else
                        fHeight = fullHeight;

                    bAnyChanges |= !(m_listYAxes[j].m_iTop == accucurrentTop);
                    bAnyChanges |= !(m_listYAxes[j].m_ihHeight == fHeight);
                    // bAnyChanges is cumulative, so once any earlier axis differed, each later one
                    // is rewritten. m_bResize is not set for these axes here.
                    if (bAnyChanges)
                    {
                        m_listYAxes[j].m_iTop = accucurrentTop;
                        m_listYAxes[j].m_ihHeight = fHeight;
                    }

                    // Both accumulators advance by the same whole height plus gap.
                    // accuQuantizationAdjust feeds the rounding test above.
                    accucurrentTop += ((int)fHeight + nSegmentsGap);
                    accuQuantizationAdjust += (fHeight + nSegmentsGap);

                    if (m_bAutoSpaceLegendBoxes)
                    {
                        accucurrentTop += (int)m_2DMap.m_aidLegBoxLayout.m_fWantedHeightB[j];      // space below legend
                    }
                }

                // The last axis still gets its legend space above it.
                if (m_bAutoSpaceLegendBoxes)
                {
                    accucurrentTop += (int)m_2DMap.m_aidLegBoxLayout.m_fWantedHeight[last_ix];
                }
                // The last axis takes whatever remains down to the bottom margin minus one pixel.
                // This absorbs the rounding leftovers of the axes above. It is clamped at 0.
                float fLowestAxisHeight = (float)m_2DMap.m_iHeight - m_iMarginBottom - accucurrentTop - 1;
                if (fLowestAxisHeight < 0.0f)
                {
                    fLowestAxisHeight = 0.0f;
                }

                bAnyChanges |= !(m_listYAxes[last_ix].m_iTop == accucurrentTop);
                bAnyChanges |= !(m_listYAxes[last_ix].m_ihHeight == fLowestAxisHeight);
                if (bAnyChanges)
                {
                    m_listYAxes[last_ix].m_iTop = accucurrentTop;
                    m_listYAxes[last_ix].m_ihHeight = fLowestAxisHeight;
                    m_listYAxes[last_ix].m_bResize = true;
                }

                // Lowest legendbox space is taken from the bottom
                if (m_bAutoSpaceLegendBoxes)
                {
                    // The space below the last legend comes out of the last axis's height. This
                    // can make the height negative, which the clamp below handles.
                    m_listYAxes[last_ix].m_ihHeight -= (int)m_2DMap.m_aidLegBoxLayout.m_fWantedHeightB[last_ix];
                }
            }

            // Runs for Layered and Stacked alike.
            if (m_listYAxes[last_ix].m_ihHeight < 0.0f)
            {
                m_listYAxes[last_ix].m_ihHeight = 0;
            }

            // The last axis is always flagged for resize, even when the returned value is false.
            m_listYAxes[last_ix].m_bResize = true;
            return bAnyChanges;
        }
        /// <summary>
        /// Resets m_fAllXAxesExtent and adds the freshly calculated height of each visible X axis,
        /// computed for the given width and the axis' own minimum and maximum. Hidden axes add
        /// nothing and keep their previous sizes. Height and width are set to -1 before the
        /// calculation, and only the height is recomputed, so the width stays -1.
        /// </summary>
        internal void UpdateXAxesPuregraphSpacesWithoutAnnotationsAndLegends(int width, LanneRen.LLError pError)
        {
            m_fAllXAxesExtent = 0;
            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    AxisX xAxis = m_listXAxes[i];
                    if (xAxis.m_bVisible)
                    {
                        xAxis.m_ihHeight = -1;
                        xAxis.m_ihWidth = -1;
                        xAxis.m_ihHeight = xAxis.CalculateHeightInternal(m_axisLayout, i, xAxis.m_dMinimum, xAxis.m_dMaximum, pError, width, false);
                        m_fAllXAxesExtent += xAxis.m_ihHeight;
                    }
                }
            }
        }
        /// <summary>
        /// Recalculates the width of each visible Y axis. The title and label extent returned
        /// through the out parameter is discarded, and no total is accumulated, unlike the X-axis
        /// pass.
        /// </summary>
        internal void UpdateYAxesPuregraphSpacesWithoutAnnotationsAndLegends(int height, LanneRen.LLError pError)
        {
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    AxisY yAxis = m_listYAxes[i];
                    if (yAxis.m_bVisible)
                    {
                        double fMaxTitleLabelExtent = 0;
                        yAxis.m_ihWidth = yAxis.CalculateWidthInternal(m_axisLayout, pError, out fMaxTitleLabelExtent);
                    }
                }
            }
        }
        /// <summary>
        /// Zoom padding is zero on every side.
        /// </summary>
        protected override Padding GetZoomPadding()
        {
            return new Padding()
            {
                Left = 0,
                Top = 0,
                Right = 0,
                Bottom = 0,
            };
        }
        /// <summary>
        /// Detects a change in any X axis' user scale-break count since the last calculation. The
        /// first mismatch stores the new count and returns true at once, so later axes are checked
        /// on the next call. Only the count is compared. Example: a count going from 2 to 3 returns
        /// true once, then false. Replacing one break with another reports false.
        /// </summary>
        internal bool EvaluateScaleBreaksChanges()
        {
            if (m_listXAxes != null)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    if (m_listXAxes[i].m_listScaleBreaksFromUser != null
                        && m_listXAxes[i].m_listScaleBreaksFromUser.Count != m_listXAxes[i].m_iScaleBreakCountAtLastCalc)
                    {
                        m_listXAxes[i].m_iScaleBreakCountAtLastCalc = m_listXAxes[i].m_listScaleBreaksFromUser.Count;
                        return true;
                    }
                }
            }
            return false;
        }

        [Category("Chart")]
        [Description("Zooming is about to start.")]
        public event BeforeZoomingEventHandler BeforeZooming;

        [Category("Chart")]
        [Description("Panning is about to start.")]
        public event BeforePanningEventHandler BeforePanning;

        [Category("Chart")]
        [Description("Zooming has ended.")]
        public event ZoomedEventHandler Zoomed;

        [Category("Chart")]
        [Description("Panning has ended.")]
        public event PannedEventHandler Panned;

        /// <summary>
        /// Raised from UpdateMainScreen in the Stacked layout, with the averaged per-axis height.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the y-axis gap is reduced to zero, if y-axes do not fit with applied gap to graph area.")]
        public event YAxisGapChangedEventHandler YAxisGapChanged;

        /// <summary>
        /// Returns a list holding exactly one default X axis. The Y-axis and legend box factories
        /// follow the same pattern.
        /// </summary>
        public static List<AxisX> CreateDefaultXAxes()
        {
            return new List<AxisX>(1) { new AxisX() };
        }

        public static List<AxisY> CreateDefaultYAxes()
        {
            return new List<AxisY>(1) { new AxisY() };
        }

        public static List<LegendBoxXY> CreateDefaultLegendBoxes()
        {
            return new List<LegendBoxXY>(1) { new LegendBoxXY() };
        }
        /// <summary>
        /// Any existing cursor is disposed before a new XY cursor bound to this view replaces it.
        /// </summary>
        internal override void CreateDataCursorForView()
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = new DataCursorXY((IChartNode)this);
        }
        /// <summary>
        /// The old cursor is disposed only when a different object is passed, so assigning the
        /// current cursor again keeps it alive. Passing null clears the cursor. A non-null cursor
        /// is bound to this view through DisposableObjectConstructor.
        /// </summary>
        internal void SetDataCursorXY(DataCursorXY dataCursorXY)
        {
            if (m_dataCursor != null && m_dataCursor != dataCursorXY)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursorXY;
            if (m_dataCursor != null)
            {
                m_dataCursor.DisposableObjectConstructor(this);
            }
        }
        /// <summary>
        /// Returns the stored cursor, which can be null.
        /// </summary>
        internal override DataCursor.DataCursor GetDataCursor()
        {
            return m_dataCursor;
        }
        /// <summary>
        /// Does nothing when no cursor exists. Otherwise the flag is passed on to the cursor's
        /// redraw.
        /// </summary>
        private void RefreshDataCursor(bool bDrawOnlyGDIPlus)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.DrawDataCursorModified(bDrawOnlyGDIPlus);
            }
        }

        [Category("Chart")]
        [Description("Bar view options")]
        public BarViewOptions BarViewOptions
        {
            get { return m_barViewOptions; }
            // All assignment work is done by BarViewOptionsSetFunc.
            set { BarViewOptionsSetFunc(value); }
        }
        [Category("Chart")]
        [Description("Border")]
        public new ThinBorderXY Border
        {
            // The stored border is cast with as, so the getter returns null if it is not a
            // ThinBorderXY.
            get { return m_tbMarginBorder as ThinBorderXY; }
            set
            {
                // The border is applied first, then a chart-modified notification is raised.
                BorderSetFunc(value);
                ChartModified(this, this, 0, "");
            }
        }
        [Category("Chart")]
        [Description("List of X Axes")]
        public List<AxisX> XAxes
        {
            get { return m_listXAxes; }
            set
            {
                // The list is stored as given. A non-empty list has each non-null axis bound to
                // this view, then the data cursor's X-axis dependencies are rebuilt. A null or
                // empty list resets the cursor's X target axis status. Either way ChartModified is
                // raised.
                m_listXAxes = value;
                if (m_listXAxes != null && 0 < m_listXAxes.Count)
                {
                    foreach (var axis in m_listXAxes)
                    {
                        if (axis != null)
                        {
                            axis.DisposableObjectConstructor(this);
                        }
                    }
                    CreateDataCursorXAxisDependencies();
                }
                else
                {
                    DataCursorXTargetAxisStatusReset();
                }
                ChartModified(this, this, 0, "");
            }
        }
    }
}
