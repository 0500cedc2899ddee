// Joined at method level from 016_ElvaRo/src/WPF/BindableCharting/LanneRen.14.cs (RenderAnnotations(list),
// RenderSweepPages, RenderPage) and LanneRen.15.cs (RenderAnnotations per page): the Direct3D per-page pass that
// LightningChart.12 amxuw (016 RenderPages) calls as amxux / amxva, declared in no 018 piece (017 holds them as
// LightningChart.10 RenderXAxisAnnotations / RenderXAxisSegments and LanneRen.19 RenderXAxisContent), and 016's
// UpdateAxisSettingsAndActiveAxisRange under the name that 018 calls (LayoutCheck_GetCurrentChartRectRD, here and in
// LanneRen.28), with 018's page settings/range names (amznp/amznq, ListVisibleRangePage0/amzno: LightningChart.12/.16/.27).
// Made to fit: 016's names mapped to 018's declared members, the same ones that 018's GDI twin
// (LanneRen.28 DoRenderingJobs_Annotations_Render / _Conditional_GridDraw / _Range) uses, and the
// Direct3D callees to their 018 twins (same call shape, drawing through m_rd): DrawXGrid = amxxf,
// DrawAnnotation = DrawAnnotationXY, ComposeLineSeriesDrawData = RenderSeries, ComposeHighLowSeriesDrawData = amxya,
// DrawCursors = DrawCursorLine, DrawBands = amxyy, DrawConstantLines = amxyx, DrawLineCollections = UpdateDataAndLabels,
// DrawBarSeries = RenderBarSeries, DrawIntensitySeries = RenderIntensity, DrawMapPoints = WriteMapCitiesForAxis,
// DrawPersistentLineSeriesLayers = amxyo, DrawHighLowSeries = amyad, DrawStockSeries = amxyu,
// DrawLineSeries = RenderLineSeriesOfAxisX, DrawChartEventMarkers = RenderChartEventMarkers,
// DrawLicensingNag = RenderCenterText, UpdateAxisSettingsAndActiveAxisRange = LayoutCheck_GetCurrentChartRectRD.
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
        private void amxux(AxisX axisX, int sweepPageIndex, int sweepPageCount, List<global::tasqq> listVisibleRange,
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
                                if((object)ann.m_axisX != null)
                                {
                                    if((object)ann.m_axisX == (object)axisX)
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

        private void amxva(int sweepPageIndex, int sweepPageCount, bool bDrawIntensitySeries, bool bDrawAllXGridsInBackgroundOrFront, int iXIndex, AxisX axisX,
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
                amxxf(axisX, sweepPageIndex, sweepPageCount, minimum, maximum, xAxisIndex, activeAxisRange);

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
                amxya(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                m_rd.SetClipRect(rectClipPage);

                DrawCursorLine(axisX, minimum, maximum, true, sweepPageIndex);

                m_rd.SetClipRect(rectClipPage);

                Draw2DPolygons(axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage);
                amxyy(true, axisX, SeriesDrawingOrderFilter.Behind, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);
                amxyx(axisX, SeriesDrawingOrderFilter.Behind, sweepPageIndex, rectClipPage);
                UpdateDataAndLabels(axisX, minimum, maximum, sweepPageIndex, rectClipPage, true, scaleBreakEnabled);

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
                    amxyo(axisX);
                }

                amyad(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount);

                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                        amxyu(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, true);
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
                        amxyu(axisX, minimum, maximum, sweepPageIndex, firstValueToDraw, sweepPageCount, false);
                    else
                        licenseNag = "StockSeries is not allowed to use in this License. Please contact to sales to buy proper license";
                }

                UpdateDataAndLabels(axisX, minimum, maximum, sweepPageIndex, rectClipPage, false, scaleBreakEnabled);

                amxyx(axisX, SeriesDrawingOrderFilter.OnFront, sweepPageIndex, rectClipPage);

                RectangleRD rectFullHeight = new RectangleRD(rectClipPage.X, 0, rectClipPage.Width, m_iClientSizeH);
                m_rd.SetClipRect(rectClipPage);

                amxyy(true, axisX, SeriesDrawingOrderFilter.OnFront, minimum, maximum, sweepPageIndex, rectClipPage, rangeIndex);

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
    }
}
