// The Direct3D per-page pass that LightningChart.XYRendering RenderPages calls as RenderAnnotations / RenderPage, and
// LayoutCheck_GetCurrentChartRectRD (called here and in LanneRen.RenderingJobs), with the page settings/range names
// amznp/amznq, ListVisibleRangePage0/amzno (LightningChart.XYRendering/.16/.27). It uses the same members as the GDI pass
// (LanneRen.RenderingJobs DoRenderingJobs_Annotations_Render / _Conditional_GridDraw / _Range), with the Direct3D callees
// drawing through m_rd.
using System.Collections.Generic;
using System.Text;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private void RenderAnnotations(AxisX axisX, int sweepPageIndex, int sweepPageCount, List<global::tasqq> listVisibleRange,
            bool renderBehindSeries = false, bool renderBehindAxes = false)
        {
            if(listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                int nSaved0 = m_iMarginLeft, nSaved1 = m_iMarginRight, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

                RectangleRD nSaved4 = m_rd.GetClipRect();

                bool scaleBreakEnabled = axisX.mudds(sweepPageIndex);

                for(int r = 0; r < listVisibleRange.Count; r++)
                {
                    global::tasqq axisRange = listVisibleRange[r];

                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)axisRange.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - axisRange.DrawRectangle.Right);

                    RectangleRD rect;
                    if(sweepPageIndex == 0)
                    {
                        axisX.mudcr = r;

                        if(scaleBreakEnabled)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.mudcp.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.mudcp.Height);
                        else
                            rect = axisX.mudcp;
                    }
                    else
                    {
                        axisX.mudcs = r;

                        if(scaleBreakEnabled)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.mudcp.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.mudcp.Height);
                        else
                            rect = axisX.mudcq;
                    }

                    global::tasqq activeAxisRange = LayoutCheck_GetCurrentChartRectRD(sweepPageIndex, axisX, r);

                    IEnumerable<AnnotationXY> list = m_viewXY.m_listAnnotations;

                    if(list != null)
                    {
                        foreach(AnnotationXY ann in list)
                        {
                            if(ann.m_bVisible && ann.m_bBehind == renderBehindSeries && ann.m_bRenderBehindAxes == renderBehindAxes)
                            {
                                if(ann.m_axisX != null)
                                {
                                    if(ann.m_axisX == axisX)
                                        this.DrawAnnotationXY(ann.m_axisX.m_dMinimum, ann.m_axisX.m_dMaximum, sweepPageIndex, sweepPageCount, rect, ann, activeAxisRange);
                                }
                                else
                                    this.DrawAnnotationXY(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, sweepPageIndex, sweepPageCount, rect, ann, null);

                                if(!m_listDrawedAnnotations.Contains(ann))
                                {
                                    m_listDrawedAnnotations.Add(ann);
                                }
                            }
                        }
                    }
                }

                m_iMarginLeft = nSaved0; m_iMarginRight = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;

                m_rd.SetClipRect(nSaved4);
            }
        }

        private void RenderPage(int sweepPageIndex, int sweepPageCount, bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX,
            List<global::tasqq> listVisibleRange)
        {
            if(listVisibleRange != null && 0 < listVisibleRange.Count)
            {
                int nSaved0 = m_iMarginLeft, nSaved1 = m_iMarginRight, nSaved2 = m_viewXY.m_iMarginLeft, nSaved3 = m_viewXY.m_iMarginRight;

                bool recalculateSeriesDrawdata = false;
                if (axisX.mudds(sweepPageIndex))
                {
                    LinkChartEvents();
                    InitInteract();
                    recalculateSeriesDrawdata = true;
                }
                else
                {
                    m_viewXY.FreeBarSeriesDrawData();
                }

                m_viewXY.CalculateAxesXYBounds();

                for(int r = 0; r < listVisibleRange.Count; r++)
                {
                    global::tasqq axisRange = listVisibleRange[r];

                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)axisRange.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - axisRange.DrawRectangle.Right);

                    RectangleRD rect;
                    if(sweepPageIndex == 0)
                    {
                        axisX.mudcr = r;

                        if (recalculateSeriesDrawdata)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.mudcp.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.mudcp.Height);
                        else
                            rect = axisX.mudcp;
                    }
                    else
                    {
                        axisX.mudcs = r;

                        if (recalculateSeriesDrawdata)
                            rect = new RectangleRD((float)(int)axisRange.DrawRectangle.X, (float)(int)axisX.mudcp.Y, (float)(int)axisRange.DrawRectangle.Width, (float)(int)axisX.mudcp.Height);
                        else
                            rect = axisX.mudcq;
                    }

                    RenderPage(sweepPageIndex, sweepPageCount, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisRange.Minimum, axisRange.Maximum, axisRange.Minimum,
                        rect, axisX, r);
                }

                m_iMarginLeft = nSaved0; m_iMarginRight = nSaved1; m_viewXY.m_iMarginLeft = nSaved2; m_viewXY.m_iMarginRight = nSaved3;
            }
        }

        private void RenderPage(int sweepPageIndex, int sweepPageCount, bool drawIntensitySeries, bool drawAllXGridsInBackgroundOrFront, int xAxisIndex, double minimum, double maximum, double firstValueToDraw,
            RectangleRD rectClipPage, AxisX axisX, int rangeIndex)
        {
            int iSaved0 = m_iClientSizeW;
            int iSaved1 = m_iMarginLeft;
            int iSaved2 = m_iMarginRight;

            bool scaleBreakEnabled = axisX.mudds(sweepPageIndex);

            global::tasqq activeAxisRange = LayoutCheck_GetCurrentChartRectRD(sweepPageIndex, axisX, rangeIndex);

            if (drawAllXGridsInBackgroundOrFront == false)
            {
                DrawXGrid(axisX, sweepPageIndex, sweepPageCount, minimum, maximum, xAxisIndex, activeAxisRange);

                m_rd.SetClipRect(rectClipPage);
            }

            RenderAnnotations(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, true, activeAxisRange);

            if (rectClipPage.Width < 1)
            {
                m_iClientSizeW = iSaved0; m_iMarginLeft = iSaved1; m_iMarginRight = iSaved2;
                m_viewXY.m_iMarginLeft = m_iMarginLeft;
                m_viewXY.m_iMarginRight = m_iMarginRight;
                return;
            }

            RenderAnnotations(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, false, true, activeAxisRange);

            if (_featureNumbers[8] > 0)
            {
                RenderSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, scaleBreakEnabled);
                ComposeHighLowSeriesDrawData(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                m_rd.SetClipRect(rectClipPage);

                DrawCursorLine(axisX, minimum, maximum, true, sweepPageIndex);

                m_rd.SetClipRect(rectClipPage);

                Draw2DPolygons(axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage);
                DrawBands(true, axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                DrawConstantLines(axisX, SeriesDrawingOrderFilter.Behind, sweepPageIndex, rectClipPage);
                DrawLineCollections(axisX, minimum, maximum, sweepPageIndex, rectClipPage, true, scaleBreakEnabled);

                if (sweepPageIndex != 1 && sweepPageCount != 2)
                    RenderBarSeries(axisX, rectClipPage, scaleBreakEnabled, activeAxisRange);
            }

            m_rd.SetClipRect(rectClipPage);

            if(drawIntensitySeries)
            {
                if (_featureNumbers[8] > 0)
                    RenderIntensity(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, scaleBreakEnabled);

                if(_featureNumbers[9] > 0)
                    WriteMapCitiesForAxis(axisX);

                if(sweepPageIndex != 1 && sweepPageCount != 2)
                    m_rd.SetClipRect(rectClipPage);
            }

            string licenseNag = "";
            if (_featureNumbers[8] > 0)
            {
                if(sweepPageIndex != 1 && sweepPageCount != 2)
                {
                    DrawPersistentLineSeriesLayers(axisX);
                }

                DrawHighLowSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                        DrawStockSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, true);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }

                RenderLineSeriesOfAxisX(axisX, minimum, maximum, sweepPageIndex, sweepPageCount);

                RenderBlockSeries(SeriesListConverter.ToSeriesList(m_viewXY.m_listSampleDataBlockSeries), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                RenderBlockSeries(SeriesListConverter.ToSeriesList(m_viewXY.m_listLiteLineSeries), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                RenderBlockSeries(SeriesListConverter.ToSeriesList(m_viewXY.m_listLiteFreeformLineSeries), axisX, minimum, maximum, sweepPageIndex, sweepPageCount);
                DoRenderingJobs_Series_Basic_Render(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, false);

                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                        DrawStockSeries(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }

                DrawLineCollections(axisX, minimum, maximum, sweepPageIndex, rectClipPage, false, scaleBreakEnabled);

                DrawConstantLines(axisX, SeriesDrawingOrderFilter.OnFront, sweepPageIndex, rectClipPage);

                RectangleRD rectFullHeight = new RectangleRD(rectClipPage.X, 0, rectClipPage.Width, m_iClientSizeH);
                m_rd.SetClipRect(rectClipPage);

                DrawBands(true, axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);

                Draw2DPolygons(axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage);
                foreach(BatchTextDrawItem item in m_viewXY.m_listPolygonSeriesTitles)
                {
                    Draw2DPolygonTitle(rectClipPage, item);
                }

                m_rd.SetClipRect(rectFullHeight);

                RenderChartEventMarkers(axisX, minimum, maximum, sweepPageIndex, activeAxisRange);

                m_rd.SetClipRect(rectFullHeight);

                DrawCursorLine(axisX, minimum, maximum, false, sweepPageIndex);

                RenderAnnotations(axisX, minimum, maximum, sweepPageIndex, sweepPageCount, rectClipPage, true, false, activeAxisRange);
            }
            if (licenseNag != "")
            {
                StringBuilder message = new StringBuilder();
                message.Append(licenseNag);
                RenderCenterText(message.ToString());
            }

            m_rd.SetClipRect(RectangleRD.Empty);

            m_iClientSizeW = iSaved0;
            m_iMarginLeft  = iSaved1;
            m_iMarginRight = iSaved2;
            m_viewXY.m_iMarginLeft = m_iMarginLeft;
            m_viewXY.m_iMarginRight = m_iMarginRight;
        }

        private void RenderAnnotations(AxisX axisX, double xMin, double xMax, int sweepPageIndex, int sweepPageCount, RectangleRD clipRectangle, bool behindAxes, bool behindSeries, global::tasqq ar = null)
        {
            List<BatchTextDrawItem> listTexts = new List<BatchTextDrawItem>();
            foreach (AnnotationXY annotationXY in m_viewXY.m_listAnnotations)
            {
                if (annotationXY != null)
                {
                    annotationXY.SetSubNodeOwners(m_viewXY);
                }

                if (annotationXY != null && annotationXY.m_bVisible && annotationXY.m_axisX == axisX
                && (annotationXY.m_bBehind == behindSeries && annotationXY.m_bRenderBehindAxes == behindAxes))
                {
                    annotationXY.m_listBatchTexts.Clear();
                    if (DrawAnnotationXY(xMin, xMax, sweepPageIndex, sweepPageCount, clipRectangle, annotationXY, ar) != RectangleRD.Empty)
                    {
                        if (annotationXY.m_bLayerGrouping)
                        {
                            listTexts.AddRange(annotationXY.m_listBatchTexts);
                        }

                        if (!m_listDrawedAnnotations.Contains(annotationXY))
                        {
                            m_listDrawedAnnotations.Add(annotationXY);
                        }
                    }
                }
            }

            m_rd.DrawRotatedStringBatch(listTexts, false);
        }
        private static global::tasqq LayoutCheck_GetCurrentChartRectRD(int sweepPageIndex, AxisX axisX, int rangeIndex)
        {
            global::tasqq activeAxisRange = null;

            if(sweepPageIndex == 0)
            {
                axisX.m_activePageSettings = axisX.m_drawingSettings.PageSettings0;
            }
            else
            {
                axisX.m_activePageSettings = axisX.m_drawingSettings.PageSettings1;
            }

            if(0 <= rangeIndex)
            {
                if(sweepPageIndex == 0)
                {
                    activeAxisRange = axisX.m_drawingSettings.ListVisibleRangePage0[rangeIndex];
                }
                else
                {
                    activeAxisRange = axisX.m_drawingSettings.ListVisibleRangePage1[rangeIndex];
                }
            }

            axisX.m_activeAxisRange = activeAxisRange;
            return activeAxisRange;
        }

        // The digital line series pass, which RenderPages above (Direct3D engine) and LanneRen.RenderingJobs DoRenderingJobs (isGDI
        // true) call, with its clip rectangle helper. It uses the names of the block-series pass (LightningChart.LineAndBlockSeries
        // RenderBlockSeries): ViewXY.anapt prepares the series, mudcp/mudcq are the sweep page clip rectangles, mudcr the
        // visible range index, DigitalLineSeries.muahu refreshes the rendering data, BlockSeriesBase.inhwj tells whether a
        // series marker is visible, MakeClipAreasDrawData makes the clip areas and muanm holds the combined clip areas.
        private void DoRenderingJobs_Series_Basic_Render(AxisX axisX, double minimum, double maximum, int sweepPageIndex, int sweepPageCount, bool isGDI = false)
        {
            if (m_viewXY.m_listDigitalLineSeries == null)
            {
                return;
            }

            int iDigitalLineSeriesCount = 0;

            // Count the digital line series that reference the axis
            for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++)
            {
                if(m_viewXY.m_listDigitalLineSeries[i].m_axisX == axisX)
                {
                    iDigitalLineSeriesCount++;
                }
            }

            if (0 == iDigitalLineSeriesCount)
            {
                return;
            }
            
            bool _renderDepth = false;
            if (!m_viewXY.anapt(minimum, maximum, isGDI ? m_rdGDI : m_rd, sweepPageIndex, sweepPageCount, SeriesListConverter.ToSeriesList(m_viewXY.m_listDigitalLineSeries), out _renderDepth))
            {
                return;
            }
            
            RectangleRD rectClip = axisX.m_activeAxisRange.DrawRectangle;
            if (sweepPageIndex == 0)
                rectClip.Intersect(axisX.mudcp);
            else
                rectClip.Intersect(axisX.mudcq);

            YAxesLayout eYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                eYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            if (isGDI) m_rdGDI.SetMultisampling(true); else m_rd.EnableAntiAlias(true);


            // If there were, we'll render them, but first check the SeriesCount..
            iDigitalLineSeriesCount = m_viewXY.m_listDigitalLineSeries.Count;
            for(int i = 0; i < iDigitalLineSeriesCount; i++)
            {
                SeriesXY.DigitalLineSeries ls = m_viewXY.m_listDigitalLineSeries[i];
                if(ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0 &&
                   ls.m_axisY != null && ls.m_axisX != null && ls.m_axisX == axisX)
                {
                    // Refresh the rendering data
                    ls.muahu(minimum, maximum, sweepPageIndex, sweepPageCount);
                }
            }
            if (!isGDI) m_rd.PrepareRenderRectangles();

            // In batch mode these lists gather one entry per drawn series and are used together
            // after the loop. In depth mode they hold only the current series and are cleared
            // after each one.
            List<double[,]> rectsInSeries = new List<double[,]>(iDigitalLineSeriesCount);
            List<ColorRD> listColors = new List<ColorRD>(iDigitalLineSeriesCount);
            List<double[]> rectsProperties = new List<double[]>(iDigitalLineSeriesCount);
            List<global::ElvaRo.RenderingDefinitions.RectType[]> rectTypes = new List<global::ElvaRo.RenderingDefinitions.RectType[]>(iDigitalLineSeriesCount);
            List<RectangleRD> clipRects = new List<RectangleRD>(iDigitalLineSeriesCount);
            List<ElvaRo.RenderingEngine.DrawData> clipAreasDrawDatas = new List<ElvaRo.RenderingEngine.DrawData>(iDigitalLineSeriesCount);

            // For GDI output that is not an SVG file, the clip rect is set before stenciling. For
            // SVG it is set after the stencil step.
            bool gdiSkipClip = isGDI && m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            for (int i = 0; i < iDigitalLineSeriesCount; i++)
            {
                SeriesXY.DigitalLineSeries ls = m_viewXY.m_listDigitalLineSeries[i];

                if (ls.m_bVisible && ls.m_iAssignXAxisIndex >= 0 && ls.m_iAssignYAxisIndex >= 0)
                {
                    AxisY axisY = ls.m_axisY;
                    if (axisY != null && ls.m_axisX != null && ls.m_axisX == axisX)
                    {
                        bool bHasSeriesMarkers = ls.inhwj(minimum, maximum);
                        
                        if ((ls.m_iBinCountToRender >= 1) || bHasSeriesMarkers)
                        {
                            var iVisibleRange0Count = axisX.m_drawingSettings.ListVisibleRangePage0.Count;
                            global::tasqq ar = (0 <= axisX.mudcr && axisX.mudcr < iVisibleRange0Count) ? axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr] : null;
                            
                            float fSegmentTop;
                            float fSegmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);

                            RectangleRD rectClipResult = CreateClipRectForBlockSeries(axisX, sweepPageIndex, rectClip, eYAxesLayout, ls, ar, iVisibleRange0Count, fSegmentTop, fSegmentHeight);

                            if (rectClipResult.Width <= 0) continue;

                            if (_renderDepth) {
                                if (isGDI) m_rdGDI.SetClipRect(rectClipResult);
                                else m_rd.SetClipRect(rectClipResult);
                            } else {
                                clipRects.Add(rectClipResult);
                            }
                            
                            if (_renderDepth && gdiSkipClip) m_rdGDI.SetClipRect(rectClipResult);

                            ElvaRo.RenderingEngine.DrawData ddClipAreaFills = null;

                            // Draw stenciling for clip areas (if any)
                            if (ls.m_aClipAreas != null)
                            {
                                if (isGDI)
                                {
                                    ddClipAreaFills = CreateClipAreaGeometry(ls, minimum, maximum, fSegmentTop, fSegmentHeight);
                                }
                                else
                                {
                                    ddClipAreaFills = MakeClipAreasDrawData(ls, minimum, maximum, fSegmentTop, fSegmentHeight);
                                }
                                if (_renderDepth)
                                {
                                    if (isGDI)
                                    {
                                        m_rdGDI.ResetClipPaths(m_colorStencilClear);
                                        // Make stencil around interest areas
                                        m_rdGDI.SetClipRegion(m_ddFillChartStencilGDI);
                                        // Exclude each clip area specifically
                                        m_rdGDI.AddExcludedRegion(ddClipAreaFills as global::RenderPrimitive);
                                        m_rdGDI.ApplyClipPaths();
                                        ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ddClipAreaFills);
                                    }
                                    else
                                    {
                                        m_rd.ClearStencil(m_colorStencilClear, 0);
                                        // Make stencil around interest areas
                                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                        // Exclude each clip area specifically
                                        m_rd.ClearDataFromStencil(ddClipAreaFills);

                                        ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ddClipAreaFills);
                                    }
                                }
                                else
                                {
                                    clipAreasDrawDatas.Add(ddClipAreaFills);
                                }
                            }
                            else
                            {
                                ls.muanm = null;
                                // Keep the clip area list aligned with the series when there are no clip areas
                                clipAreasDrawDatas.Add(null);
                            }

                            if (_renderDepth && isGDI && !gdiSkipClip)
                            {
                                m_rdGDI.SetClipRect(rectClipResult);
                            }

                            
                            ColorRD cColor = ls.m_color;
                            double dLineWidth = ls.m_dLineWidth;

                            if (ls.IsHighlighted())
                            {
                                if (ls.m_mouseHighlight == Highlight.Blink)
                                {
                                    ls.m_bLastTranslation = true;
                                    // Counts active blink effects for this frame and marks the
                                    // series as drawn highlighted.
                                    m_iActiveEffectCount++;
                                    cColor = m_colorBlinkOnSeriesXY;
                                }
                                else
                                {
                                    cColor = ls.m_colorSimpleHighlight;
                                }
                                dLineWidth += 2;
                            }

                            // Add some properties of this rectangle series..
                            double[] arRectProperties = new double[] { minimum, ls.m_dXFactor, ls.m_fEdgeHorizontal, ls.m_axisY.m_dMinimum - ls.m_dOffset, ls.m_dYFactor, ls.m_fEdgeVertical,
                                                                       ls.m_iDrawStartIndex, ls.m_iBinCountToRender, dLineWidth };

                            rectsInSeries.Add(ls.m_aBinPoints);
                            rectsProperties.Add(arRectProperties);
                            rectTypes.Add(ls.m_aRectTypes);
                            listColors.Add(cColor);

                            if (_renderDepth)
                            {
                                if (isGDI)
                                {
                                    m_rdGDI.DrawBarSeries(rectsInSeries, listColors, rectsProperties, rectTypes,
                                        clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencilGDI,
                                        ref m_viewXY.m_ddLiteDigitalLineSeries, gdiSkipClip, i);

                                    // Restore the axis-level clip after each series. Anti-aliasing
                                    // is switched off after the first drawn series.
                                    m_rdGDI.SetClipRect(rectClip);
                                    m_rdGDI.SetMultisampling(false);
                                    // Finish rendering of this series, discontinue stenciling for clip areas (if any)
                                    if (ls.m_aClipAreas != null)
                                    {
                                        m_rdGDI.RestoreClipRect();
                                    }
                                } else
                                {
                                    m_rd.RenderRectangles(rectsInSeries, listColors, rectsProperties, rectTypes,
                                                          clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencil,
                                                          ref m_viewXY.m_ddLiteDigitalLineSeries, i);

                                    m_rd.SetClipRect(rectClip);
                                    m_rd.EnableAntiAlias(false);
                                    // Finish rendering of this series, discontinue stenciling for clip areas (if any)
                                    if (ls.m_aClipAreas != null)
                                    {
                                        m_rd.DisableStencil();
                                    }
                                }

                                RenderSeriesEventMarkers(minimum, maximum, ls, sweepPageIndex);
                                
                                rectsInSeries.Clear();
                                listColors.Clear();
                                rectsProperties.Clear();
                                rectTypes.Clear();
                                clipRects.Clear();
                                clipAreasDrawDatas.Clear();       
                            }
                        }
                    }
                }
            }

            if (!_renderDepth)
            {
                if (isGDI)
                {
                    m_rdGDI.DrawBarSeries(rectsInSeries, listColors, rectsProperties, rectTypes,
                        clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencilGDI,
                        ref m_viewXY.m_ddLiteDigitalLineSeries, gdiSkipClip, -1);
                }
                else
                {
                    m_rd.RenderRectangles(rectsInSeries, listColors, rectsProperties, rectTypes,
                        clipRects, clipAreasDrawDatas, m_colorStencilClear, m_ddFillChartStencil,
                        ref m_viewXY.m_ddLiteDigitalLineSeries, -1);                
                }
            }

            if (isGDI)
            {
                m_rdGDI.SetClipRect(RectangleRD.Empty);
                m_rdGDI.SetMultisampling(false);
            }
            else
            {
                m_rd.SetClipRect(RectangleRD.Empty);
                m_rd.EnableAntiAlias(false);
                m_rd.SetRenderState(RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
            }
        }

        private RectangleRD CreateClipRectForBlockSeries(AxisX axisX, int sweepPageIndex, RectangleRD rectClipOrig, YAxesLayout yAxesLayout, SeriesXY.BlockSeriesBase ls,
                                                         global::tasqq axisRange, int iVisibleRangeCount, float fSegmentTop, float fSegmentHeight)
        {
            RectangleRD rectClip = rectClipOrig;

            if (ls.m_eLimitYToSegment == LimitYToSegment.Clip || ls.m_bLimitYToStackSegment)
            {
                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                {
                    RectangleRD rectClipInter;

                    if (!m_viewXY.Border.m_RenderBehindSeries)
                    {
                        rectClipInter = new RectangleRD(
                            m_viewXY.m_drawRoundGraphRectInside.Left, fSegmentTop,
                            m_viewXY.m_drawRoundGraphRectInside.Width, fSegmentHeight);
                    }
                    else
                    {
                        RectangleRD rectRange = axisRange != null ? axisRange.DrawRectangle : rectClipOrig;
                        rectClipInter = new RectangleRD(rectRange.X, fSegmentTop,
                            rectRange.Width, fSegmentHeight);
                    }

                    rectClipInter.Intersect(rectClipOrig);
                    rectClip = rectClipInter;
                }
            }

            if (sweepPageIndex == 0 && 0 <= axisX.mudcr && axisX.mudcr < iVisibleRangeCount)
            {
                RectangleRD rectClipWithVisibleRange = axisRange.DrawRectangle;
                rectClipWithVisibleRange.Intersect(rectClip);
                rectClip = rectClipWithVisibleRange;
            }

            return rectClip;
        }
    }
}
