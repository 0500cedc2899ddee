// Out of the build: first-commit method bodies of LightningChart.MapData.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// UpdateDataAndLabels (first commit)
        /// <summary>
        /// Draws each visible line collection whose m_bBehind equals noneBehind. Only collections
        /// bound to axisX0 are drawn, and once FindClosestPoint3Distances sets drawTooltip, the
        /// rest are skipped.
        /// </summary>
        private void UpdateDataAndLabels(AxisX axisX0, double dXMinimum, double dXMaximum, int yIndex, RectangleRD rectATitle, Boolean noneBehind, bool useVisible) {
            int lineCollectionCount = m_viewXY.m_listLineCollections == null ? 0 : m_viewXY.m_listLineCollections.Count;
            if (lineCollectionCount <= 0) {
                return;
            }
            Boolean drawTooltip = false;
            RectangleRD origRect = new RectangleRD(rectATitle.X, rectATitle.Y, rectATitle.Width, rectATitle.Height);
            for (int index = 0; index < lineCollectionCount; index++) {
                LineCollection lineCollection = m_viewXY.m_listLineCollections[index];
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null) {
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                }
                if (lineCollection != null && lineCollection.m_bBehind == noneBehind && lineCollection.m_bVisible) {
                    lineCollection.TestAxisAssigns(m_viewXY);
                    if (lineCollection.m_iAssignXAxisIndex >= 0 && lineCollection.m_iAssignYAxisIndex >= 0) {
                        // An axis index that cannot be matched throws ChartException instead of
                        // silently skipping the series.
                        if (!m_viewXY.TestAxisXAssign(lineCollection))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "can not find corresponding X-Axis (" + lineCollection.m_iAssignXAxisIndex + ")", false);
                        if (!m_viewXY.TestAxisYAssign(lineCollection))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "can not find corresponding Y-Axis (" + lineCollection.m_iAssignYAxisIndex + ")", false);
                        if (lineCollection.m_axisX == null || lineCollection.m_axisY == null) {
                            lineCollection.TestAxisAssigns(m_viewXY);
                        }
                        if (lineCollection.m_axisX == axisX0 && !drawTooltip) {
                            AxisY axisY = lineCollection.m_axisY;
                            if (axisY == null) {
                                continue;
                            }
                            lineCollection.FindClosestPoint3Distances(ref drawTooltip);
                            // The viewport is reset for each collection, because an earlier one
                            // may have narrowed it to its stack segment.
                            rectATitle = origRect;
                            // get the top and height of the segment range from the axis definition we just found
                            float graphSegementTop, graphSegmentHeight;
                            axisY.GetGraphSegmentTopAndHeight(out graphSegementTop, out graphSegmentHeight);
                            if (lineCollection.m_bLimitYToStackSegment) {
                                // Only Stacked and Segmented layouts narrow the viewport to the Y
                                // axis segment; Layered always uses origRect.
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented) {
                                    rectATitle = new RectangleRD(origRect.Left, graphSegementTop, origRect.Width, graphSegmentHeight);
                                    rectATitle.Cross(origRect);
                                }
                            }
                            m_rd.SetViewPort(rectATitle);
                            if (lineCollection.IsHighlighted()) {
                                if (lineCollection.m_mouseHighlight == Highlight.Blink) {
                                    lineCollection.SetMouseHighlightFromTimer(yIndex, false);
                                    m_iActiveEffectCount++;
                                }
                                lineCollection.m_bCurrHighlighted = true;
                            }
                            else {
                                lineCollection.m_bCurrHighlighted = false;
                            }
                            // update render data (_arrays)
                            Boolean yMaximum = false;
                            // With useVisible on the first pass and an assigned Y axis on axisX0,
                            // data is refreshed even when m_bUpdateXYLine is off.
                            if (useVisible && yIndex == 0 && 0 <= axisX0.m_iAssignYAxisIndex) {
                                yMaximum = true;
                            }
                            if ((yIndex == 0 && lineCollection.m_bUpdateXYLine) || yMaximum) {
                                lineCollection.UpdateData(dXMinimum, dXMaximum, yIndex);
                            }
                            else if (yIndex == 1 && lineCollection.m_bUpdateXYZLine) {
                                lineCollection.UpdateData(dXMinimum, dXMaximum, yIndex);
                            }
                            Boolean dontDrawSeries = false;
                            // A series is skipped only when its statistics are valid and its
                            // visible X range lies wholly outside dXMinimum..dXMaximum. With Y
                            // limited to the stack segment, a visible Y range wholly outside the
                            // axis range also skips it. Invalid statistics always draw.
                            if (lineCollection.m_stat.StatDataValid) {
                                if (lineCollection.m_stat.VisibleXMax < dXMinimum || lineCollection.m_stat.VisibleXMin > dXMaximum ||
                                    (lineCollection.m_bLimitYToStackSegment &&
                                     (lineCollection.m_stat.VisibleYMax < axisY.m_dMinimum || lineCollection.m_stat.VisibleYMin > axisY.m_dMaximum))) {
                                    dontDrawSeries = true;
                                }
                            }
                            if (!dontDrawSeries) {
                                // draw it
                                GPoint3DList gPoint3DList = null;
                                if (yIndex == 0) {
                                    if (lineCollection.ygPointsXYLineLOD0 != null) {
                                        // select LOD
                                        foreach (GPoint3DListLOD gPoint3DListLOD_ in lineCollection.ygPointsXYLineLOD0) {
                                            // Without useVisible the first LOD entry is taken.
                                            // Otherwise only an entry fitted to the axis's current
                                            // range counter is taken, and when none fits nothing
                                            // is drawn.
                                            if (useVisible == false || gPoint3DListLOD_.IsAxisFitSame(lineCollection.m_axisX.m_iRangeChangeCounter)) {
                                                gPoint3DList = gPoint3DListLOD_.LOD[0];
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (yIndex == 1) {
                                    gPoint3DList = lineCollection.ygPointsXYZLine;
                                }
                                if (gPoint3DList != null) {
                                    m_rd.EnableAntiAlias(lineCollection.m_lineStyle.m_enumAntiAliasing != LineAntialias.None);
                                    // With a clipping area, the draw call is bracketed by
                                    // amwbi/amwbh before and amwbl after. The temporary rectangle
                                    // goes back through ReturnRD once amwcp has it.
                                    if (lineCollection.m_clippingArea != null) {
                                        m_rd.ClearStencil(m_colorStencilClear, 0);
                                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                        GPoint3DList rectF = ChartRDConvertIntoViewPortRD(lineCollection, dXMinimum, dXMaximum, graphSegementTop, graphSegmentHeight);
                                        m_rd.ClearDataFromStencil(rectF);
                                        GPoint3DList.ReturnRD(rectF);
                                    }
                                    else {
                                        lineCollection.m_clippingRenderData = null;
                                    }
                                    m_rd.DrawWithDrawData(gPoint3DList);
                                    if (lineCollection.m_clippingArea != null) {
                                        m_rd.DisableStencil();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
}
}
