using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart
    {
        private void DrawEventMarker(AxisX pAxisX, double viewPortXMin, double viewPortXMax, int idx)
        {
            if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1)
                return;

            float XCoord;
            float YCoord;

            List<DrawData> moveDataToFront = new List<DrawData>();
            List<DrawData> sameLayerDrawData = new List<DrawData>(9);
            List<DrawData> moveDataToBack = new List<DrawData>();

            // Each branch below restores this rectangle, so every marker starts from the same
            // clip.
            RectangleRD savedClipRectangle = m_rdGDI.GetClipRect(); //store for later
            // Markers clipped inside the graph may draw only where both the graph rectangle and
            // the current clip allow.
            RectangleRD outsideGraphRect = RectangleRD.Intersect(m_viewXY.m_rectGraphRect, savedClipRectangle);

            if (m_viewXY.m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker marker in m_viewXY.m_listChartEventMarkers)
                {
                    // The axis is assigned before the visibility check, so hidden markers are also
                    // bound.
                    if (marker.m_axisX == null && marker.m_bBindToXAxis == true)
                        marker.AssignAxisX(m_viewXY); //set axis

                    if (marker.m_bVisible == false)
                        continue;


                    if (marker.m_bBindToXAxis == true)
                    {
                        if (marker.m_axisX != pAxisX)
                            continue; //not this axis

                        if (AxisX.AxisVisibleRange(pAxisX, 0, marker.m_dXValue, marker.m_bClipInsideXRange) == false)
                            continue;

                        //Calculate roughly X coordinate
                        XCoord = pAxisX.ValueToCoord(marker.m_dXValue, viewPortXMin, viewPortXMax);
                    }
                    else
                    {
                        // A marker not bound to an X axis skips the axis check, so every call
                        // draws it, whatever pAxisX is.
                        XCoord = 0;
                    }


                    //Calculate roughly Y coordinate
                    switch (marker.m_enumVertPosition)
                    {
                        case ChartEventMarkerVerticalPosition.Top:
                            YCoord = 0;
                            break;
                        case ChartEventMarkerVerticalPosition.GraphTop:
                            YCoord = (float)m_viewXY.m_iMarginTop;
                            break;
                        case ChartEventMarkerVerticalPosition.GraphCenter:
                            // This is the midpoint between the top margin and amwyz minus the
                            // bottom margin. For example, (600 - 50 + 30) / 2 = 290.
                            YCoord = (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2;
                            break;
                        case ChartEventMarkerVerticalPosition.GraphBottom:
                            YCoord = (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom);
                            break;
                        case ChartEventMarkerVerticalPosition.Bottom:
                            YCoord = (float)(m_iClientSizeH);
                            break;
                        default:
                            YCoord = (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop) / 2;
                            break;
                    }

                    // The scaled binding replaces the rough position computed above. The offset
                    // below is added in every case.
                    if (marker.m_bBind_XYScaled)
                    {
                        if (m_destinationGDI == RenderingMode.Mode2d)
                        {
                            AxisY axy = marker.m_axisY;
                            if (axy == null)
                                axy = m_viewXY.m_listYAxes[0];
                            XCoord = pAxisX.ValueToCoord(marker.m_pointScaled.X, true);
                            YCoord = axy.ValueToCoord(marker.m_pointScaled.Y);
                        }
                        else
                        {
                            if (marker.m_bBindToXAxis == true)
                                XCoord = pAxisX.ValueToCoord(marker.m_pointScaled.X, true);
                            else
                                XCoord = marker.m_iGraphLeft + marker.m_iGraphWidth - marker.m_offset.m_iX + marker.m_iExpandoLeft;

                            AxisY axy = marker.m_axisY;
                            if (axy != null)
                                YCoord = axy.ValueToCoord(marker.m_pointScaled.Y);
                            else
                                YCoord = marker.m_iGraphTop + marker.m_iGraphHeight - marker.m_offset.m_iY + marker.m_iExpandoRight;
                        }
                    }
                    XCoord += marker.m_offset.m_iX;
                    YCoord += marker.m_offset.m_iY;

                    if (marker.m_bClipInsideGraph == true)
                    {
                        //Draw on top; clipped to graph bounds
                        m_rdGDI.SetClipRect(outsideGraphRect);
                        // bClipInside is true in this branch and in the last one. It is false only
                        // in the unclipped branch, where the shape is drawn even outside the
                        // margins.
                        drawSingleEventMarker(XCoord, YCoord, marker, 0, ref moveDataToBack, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
                        m_rdGDI.SetClipRect(savedClipRectangle);
                    }
                    else if (marker.m_bClipInsideXRange == false)
                    {
                        //Draw on the front; not clipped
                        m_rdGDI.SetClipRect(RectangleRD.Empty);
                        drawSingleEventMarker(XCoord, YCoord, marker, 0, ref moveDataToFront, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
                        m_rdGDI.SetClipRect(savedClipRectangle);
                    }
                    else
                    {
                        //Draw on the back; clipped to graph bounds
                        m_rdGDI.SetClipRect(savedClipRectangle);
                        drawSingleEventMarker(XCoord, YCoord, marker, 0, ref sameLayerDrawData, marker.m_bClipInsideXRange || marker.m_bClipInsideGraph);
                    }
                }
            }

            //Then if there are markers with setting ChartEventMarker.m_bClipInsideXRange == false
            if (0 < moveDataToFront.Count)
            {
                m_rdGDI.SetClipRect(RectangleRD.Empty);
                m_rdGDI.PlaceDataCommon(moveDataToFront);
                m_rdGDI.SetClipRect(savedClipRectangle);
            }

            //Draw these regularly
            if (0 < sameLayerDrawData.Count)
            {
                m_rdGDI.SetClipRect(savedClipRectangle);
                m_rdGDI.PlaceDataCommon(sameLayerDrawData);
            }

            //All is drawn; finally draw items with (ChartEventMarker.m_bClipInsideGraph == true) on top of everything
            if (0 < moveDataToBack.Count)
            {
                m_rdGDI.SetClipRect(outsideGraphRect);
                m_rdGDI.PlaceDataCommon(moveDataToBack);
                m_rdGDI.SetClipRect(savedClipRectangle);
            }
        }

        private void drawSingleEventMarker<d>(float X, float Y, EventMarkerCommonBase<d> pMarker, int markerIndex, ref List<DrawData> targetContainer, bool bClipInside) where d : ChartNode
        {
            // A NaN coordinate returns before the hit rectangle is written, so the marker keeps
            // the rectangle from an earlier draw.
            if (ChartTools.IsNaN(X) || ChartTools.IsNaN(Y))
                return;

            PointMarkerShapesStyle pointShapeStyle = pMarker.m_viewStyle;

            float lineLength = (float)pointShapeStyle.m_iPointLineLength;

            //Calc Center
            int offsetY, offsetX;
            // When clipping applies, the shape is skipped unless it overlaps the span between the
            // margins, with half the point width as tolerance. For example, with a width of 10 and
            // m_iMarginLeft of 40, X must be at least 35. The hit rectangle and label below are
            // still built.
            if (!bClipInside || (X + pointShapeStyle.m_iPointWidth / 2 >= m_viewXY.m_iMarginLeft && X - pointShapeStyle.m_iPointWidth / 2 <= m_iClientSizeW - m_viewXY.m_iMarginRight))
            {
                int x = MathRoutines.RoundToInt(X);
                if (pointShapeStyle.m_iPointShape == Shape.Bitmap && pointShapeStyle.m_bitmap != null)
                {
                    BitmapFill fill = new BitmapFill(null);
                    fill.m_bitmap = pointShapeStyle.m_bitmap;
                    fill.m_enumLayout = BitmapFillLayout.Stretch;
                    fill.m_colorTint = ColorRD.White;
                    m_rdGDI.DrawRotatedTexturedRect(new PointFloat(0.5f, 0.5f), new PointFloat(X, Y), new SizeFloat((float)pointShapeStyle.m_iPointWidth, (float)pointShapeStyle.m_iPointHeight), fill, (float)pointShapeStyle.m_iPointAngle, 0);
                    // The fill is local to this draw, so it is disposed as soon as the bitmap is
                    // painted.
                    fill.Dispose();
                }
                else if (pMarker.m_highlightState != Highlight.None)
                {
                    // The shared style is tinted in place and restored afterwards. The restore
                    // must stay after DrawEventMarkerLine, which draws with the tinted colours.
                    ColorRD com, cof, hic, hif, hib;
                    com = pointShapeStyle.m_colorOutline;
                    cof = pointShapeStyle.m_fillColor;
                    hic = pointShapeStyle.m_colorHighlightOutline;
                    hif = pointShapeStyle.m_colorHighlight;
                    hib = pointShapeStyle.m_colorBackground;

                    ColorRD color = DefaultColors.UNKNOWN.ToDrawingColor();
                    if (pMarker.m_mouseHighlight == Highlight.Blink)
                    {
                        // m_iActiveEffectCount is incremented once for every blinking marker drawn. Other
                        // highlight states tint with the default colour instead of m_colorBlinkGradient.
                        m_iActiveEffectCount++;
                        color = m_colorBlinkGradient;
                    }

                    pointShapeStyle.m_colorOutline = pointShapeStyle.m_colorOutline.MultiplyAlpha(color, 50);
                    pointShapeStyle.m_fillColor = pointShapeStyle.m_fillColor.MultiplyAlpha(color, 50);
                    pointShapeStyle.m_colorHighlightOutline = pointShapeStyle.m_colorHighlightOutline.MultiplyAlpha(color, 50);
                    pointShapeStyle.m_colorHighlight = pointShapeStyle.m_colorHighlight.MultiplyAlpha(color, 50);
                    pointShapeStyle.m_colorBackground = pointShapeStyle.m_colorBackground.MultiplyAlpha(color, 50);

                    m_rdGDI.DrawPointShape(pointShapeStyle, x, MathRoutines.RoundToInt(Y));

                    if (pMarker is SeriesEventMarker)
                    {
                        DrawEventMarkerLine(pMarker as SeriesEventMarker, pointShapeStyle, pMarker.m_axisY, x);
                    }
                    pointShapeStyle.m_colorOutline = com;
                    pointShapeStyle.m_fillColor = cof;
                    pointShapeStyle.m_colorHighlightOutline = hic;
                    pointShapeStyle.m_colorHighlight = hif;
                    pointShapeStyle.m_colorBackground = hib;
                }
                else
                {
                    m_rdGDI.DrawPointShape(pointShapeStyle, x, MathRoutines.RoundToInt(Y));
                    if (pMarker is SeriesEventMarker)
                    {
                        DrawEventMarkerLine(pMarker as SeriesEventMarker, pointShapeStyle, pMarker.m_axisY, x);
                    }
                }
            }

            offsetY = -(int)(pointShapeStyle.m_iPointHeight / 2);
            // These offsets apply to flag shapes. For width 20, height 30 and line length 10:
            // offsetX = 10 + 5 = 15 and offsetY = -15. The hit rectangle and the label follow the
            // flag head, not the anchor point.
            offsetX = (int)(pointShapeStyle.m_iPointWidth / 2 + lineLength / 2);
            float range = (float)pointShapeStyle.m_iPointMouseRange;
            RectangleRD PointRect;

            if (pointShapeStyle.m_iPointShape == Shape.Flag || pointShapeStyle.m_iPointShape == Shape.FlagLightning)
            {
                PointRect = new RectangleRD((float)(X + offsetX - pointShapeStyle.m_iPointWidth / 2 - range),
                                            (float)(Y + offsetY - pointShapeStyle.m_iPointHeight / 2 - range),
                                            ((float)pointShapeStyle.m_iPointWidth + 2 * range),
                                            ((float)pointShapeStyle.m_iPointHeight + 2 * range));
            }
            else
            {
                // The hit rectangle grows by range on every side. For example, a width of 20 with
                // range 3 gives a rectangle 26 wide.
                PointRect = new RectangleRD((float)(X - pointShapeStyle.m_iPointWidth / 2 - range),
                                            (float)(Y - pointShapeStyle.m_iPointHeight / 2 - range),
                                            ((float)pointShapeStyle.m_iPointWidth + 2 * range),
                                            ((float)pointShapeStyle.m_iPointHeight + 2 * range));
            }

            // Index 1 stores the click rectangle. This file always passes 0, which updates
            // m_rectMarker.
            if (markerIndex == 1)
                pMarker.m_rectMarkerClick = PointRect;
            else
                pMarker.m_rectMarker = PointRect;
            if (pMarker.m_label != null && pMarker.m_label.m_bVisible == true)
            {
                Alignment textHAlign = Alignment.Near;
                Alignment textVAlign = Alignment.Center;
                float startX = X;
                float startY = Y;
                float distance = pMarker.m_label.m_iDistance;

                if (pMarker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    textVAlign = Alignment.Far;
                    // Bottom places the text below the shape and Top places it above. For example,
                    // with Y = 100, height 30 and distance 5, Bottom gives startY = 120 and Top
                    // gives 80. The int casts truncate fractions.
                    startY = (int)(Y + pointShapeStyle.m_iPointHeight / 2 + distance);
                }
                else if (pMarker.m_label.m_enumVertAlign == AlignmentVertical.Center)
                {
                    textVAlign = Alignment.Center;
                }
                else if (pMarker.m_label.m_enumVertAlign == AlignmentVertical.Top)
                {
                    textVAlign = Alignment.Near;
                    startY = (int)(Y - pointShapeStyle.m_iPointHeight / 2 - distance);
                }

                if (pMarker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
                {
                    textHAlign = Alignment.Near;
                    startX = (int)(X - pointShapeStyle.m_iPointWidth / 2 - distance);
                }
                else if (pMarker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
                {
                    textHAlign = Alignment.Center;
                }
                else if (pMarker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    textHAlign = Alignment.Far;
                    startX = (int)(X + pointShapeStyle.m_iPointWidth / 2 + distance);
                }

                if (pointShapeStyle.m_iPointShape == Shape.Flag || pointShapeStyle.m_iPointShape == Shape.FlagLightning)
                {
                    offsetY = -(int)(pointShapeStyle.m_iPointHeight / 2);
                    offsetX = (int)(pointShapeStyle.m_iPointWidth / 2 + lineLength / 2);

                    startY += offsetY;
                    startX += offsetX;
                }

                DrawData pointMarkerTitle = new DrawData(pMarker, null, pMarker.m_label.m_strTitleText,
                                                         new PointFloat((float)startX, (float)startY), pMarker.m_label.TextStyle,
                                                         pMarker.m_label.m_color, (TextAlign)textHAlign, (TextAlign)textVAlign, pMarker.m_label.m_dAngle, ref pMarker.m_label.m_rectTextMeasured);

                pointMarkerTitle.m_textBounds = amxcp(pMarker.m_label.m_strTitleText, pMarker.m_label.TextStyle);

                if (pMarker.m_label.m_shadow != null)
                {
                    // The shadow entries go in before the title, so they are placed beneath it.
                    targetContainer.AddRange(pMarker.m_label.m_shadow.DrawData(pointMarkerTitle));
                }
                targetContainer.Add(pointMarkerTitle);

                //Draw Background
                TextStyle textStyle2 = new TextStyle(pMarker.m_label.TextStyle, pMarker.m_label.TextStyle.Size * 0.9f);
                // This overwrites the bounds from the constructor with bounds measured at 90% of
                // the font size, so the background box is slightly smaller than the measured
                // title.
                pMarker.m_label.m_rectTextMeasured = amxcp(pMarker.m_label.m_strTitleText, textStyle2);

                PointFloat translatedPivotPoint = m_translateTextDrawPtToPivotPoint(pointMarkerTitle, amxcp);


                RectangleRD rBackground = new RectangleRD(translatedPivotPoint.X - pMarker.m_label.m_rectTextMeasured.Width / 2,
                    translatedPivotPoint.Y - pMarker.m_label.m_rectTextMeasured.Height / 2,
                    pMarker.m_label.m_rectTextMeasured.Width,
                    pMarker.m_label.m_rectTextMeasured.Height);

                //Draw background, but don't take it into account for the rect
                DrawRectangle(rBackground, new PointFloat(0.5f, 0.5f), pMarker.m_label.m_fill, false, RectangleRD.Empty, pMarker.m_label.m_dAngle, pMarker.m_label.m_border.m_style, (float)pMarker.m_label.m_border.m_dWidth, pMarker.m_label.m_border.m_colorPen, pMarker.m_label.m_border.m_colorHighlightPen);
            }
        }

        /// <summary>
        /// Draws the event marker line.
        /// </summary>
        /// <param name="markerEvent">The marker event.</param>
        /// <param name="pointShapeStyle">The point shape style.</param>
        /// <param name="axisY">The axis y.</param>
        /// <param name="markerXOnScreen">The marker x on screen.</param>
        // Body: 016's DrawYAxisTicksOnMarkerGDI (LanneRen.27.cs, same parameters and call shape), made to this flavour; the first-commit
        // body (a rewrite on members declared nowhere) is kept verbatim in LanneRen.30.Uncalled.cs.
        private void DrawEventMarkerLine(SeriesEventMarker markerEvent, PointMarkerShapesStyle pointShapeStyle, AxisY axisY, int markerXOnScreen)
        {
            // -1000 marks that no cursor was drawn for this markerEvent; it is overwritten with the
            // drawn X only for cursored markers with a Y axis.
            markerEvent.m_iDrawCenterCursorX = -1000;
            if ((axisY != null) && markerEvent.IsCursoredMarker())
            {
                markerEvent.m_iDrawCenterCursorX = markerXOnScreen;
                float clipTop;
                float clipHeight;
                int[] lineColors;
                var pointFloatArray = GetCursorDrawDataLinesPoints(pointShapeStyle, axisY, markerXOnScreen, out clipTop, out clipHeight, out lineColors);
                RenderPrimitive drawDataGdi = null;
                // A single color gives a plain line; otherwise the overload that takes a color per
                // point builds the draw data.
                if (lineColors != null && lineColors.Length == 1)
                {
                    drawDataGdi = m_rdGDI.MakeLineDrawData(pointFloatArray, true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), lineColors[0], LineJointMitering.Mitered, false, false);
                }
                else
                {
                    m_rdGDI.MakeLineDrawData(pointFloatArray, true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), lineColors[0], LineJointMitering.Mitered, false, false, lineColors, ref drawDataGdi);
                }
                var clipRect = m_rdGDI.GetClipRect();
                // Cursor ticks are clipped to the plot width minus 1 pixel each side, or to the X
                // axis's active range rectangle when one exists. The clip from before is restored
                // afterwards.
                var rectangleRD = new RectangleRD((m_iMarginLeft + 1), clipTop, (m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2), clipHeight);
                if ((markerEvent.m_axisX != null) && (markerEvent.m_axisX.m_activeAxisRange != null))
                {
                    rectangleRD.X = markerEvent.m_axisX.m_activeAxisRange.DrawRectangle.Left;
                    rectangleRD.Width = markerEvent.m_axisX.m_activeAxisRange.DrawRectangle.Width;
                }
                m_rdGDI.SetClipRect(rectangleRD);
                m_rdGDI.DrawPrimitive(drawDataGdi, true);
                m_rdGDI.SetClipRect(clipRect);
                drawDataGdi.Dispose();
            }
        }

        // Body: 016's DrawStockSeriesGDI (LanneRen.27.cs, same parameters and call shape), made to this flavour; the first-commit
        // body (a rewrite on members declared nowhere) is kept verbatim in LanneRen.30.Uncalled.cs.
        private void DrawTickMarks(AxisX axisX, double viewPortXMin, double viewPortXMax, int idx, double location, int drawnLabels, bool bDrawTicks)
        {
            if (m_rdGDI == null)
            {
                return;
            }
            if (m_viewXY.m_listStockStickSeries.Count < 1)
            {
                return;
            }
            RectangleRD rectangleRD;
            if (idx == 0)
            {
                rectangleRD = axisX.m_rectClipSweepPage0;
            }
            else
            {
                rectangleRD = axisX.m_rectClipSweepPage1;
            }
            bool hasOverlappingScaleBreaks = axisX.mudds(idx);
            // A rectangle over the whole page clip serves as the stencil base; when clip areas
            // exist, they are cut out of it per point.
            RenderPrimitive drawDataGdi = this.m_rdGDI.CreateRectangle(rectangleRD, 0.0, ColorRD.White, ColorRD.White, 0.0);
            YAxesLayout layeredLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                layeredLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // For SVG output the clip is set after the stencil rather than before it; every other
            // destination sets it first.
            bool preventClippingForSVG = m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            foreach (var stockSeries in this.m_viewXY.m_listStockStickSeries)
            {
                if ((!(stockSeries.m_bVisible) || (stockSeries.m_axisX != axisX) || (stockSeries.m_axisY == null) || stockSeries.m_bBehindLineSeries != bDrawTicks || stockSeries.m_iActualDataCount == 0))
                {
                    continue;
                }
                int yAxisIndex = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(stockSeries.m_axisY) : -1);
                // In the layered layout every series is treated as if on axis 0, so the index only
                // matters for rejecting series whose axis is not in the view's list.
                if (m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                {
                    yAxisIndex = 0;
                }
                if (yAxisIndex < 0)
                {
                    continue;
                }
                stockSeries.m_axisY.GetGraphSegmentTopAndHeight(out float graphSegTop, out float segmentHeight);
                RectangleRD segmentRect = rectangleRD;
                RectangleRD clipRect = rectangleRD;
                // With overlapping scale breaks on page 0, the clip is narrowed to the current
                // visible range's rectangle; the index is bounds-checked against the list first.
                if (idx == 0 & hasOverlappingScaleBreaks && 0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    global::tasqq visibleRange = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
                    var drw = visibleRange.DrawRectangle;
                    drw.Intersect(clipRect);
                    clipRect = drw;
                }
                double dLinePreviousUpdateLastPointX0 = stockSeries.m_dLinePreviousUpdateLastPointX0;
                // The seek is started from the left edge of this range with no saved end index
                // (-1), so the whole visible range is converted from scratch.
                stockSeries.m_dLinePreviousUpdateLastPointX0 = viewPortXMin;
                int iLineLastRangeSeekEndPointIndex0 = stockSeries.m_iLineLastRangeSeekEndPointIndex0;
                stockSeries.m_iLineLastRangeSeekEndPointIndex0 = -1;
                // PointsToCoords advances the series' seek state, so the previous last X and seek
                // index are saved before the call and put back after it; otherwise a later draw
                // would resume seeking from this draw's position.
                StockSeriesPointCoordinates[] stockSeriesPointCoordinatesArray = stockSeries.PointsToCoords(viewPortXMin, viewPortXMax, m_iClientSizeW, m_viewXY.m_iMarginLeft,
                    m_viewXY.m_iMarginRight, 0, viewPortXMin, 0, 0);
                stockSeries.m_dLinePreviousUpdateLastPointX0 = dLinePreviousUpdateLastPointX0;
                stockSeries.m_iLineLastRangeSeekEndPointIndex0 = iLineLastRangeSeekEndPointIndex0;
                if (stockSeriesPointCoordinatesArray != null)
                {
                    ColorRD colorStickUp = stockSeries.m_colorStickUp;
                    ColorRD colorStickDown = stockSeries.m_colorStickDown;
                    ColorRD color = stockSeries.m_fillUp.m_color;
                    ColorRD colorDown = stockSeries.m_fillDown.m_color;
                    ColorRD colorGradient = stockSeries.m_fillUp.m_colorGradient;
                    ColorRD colorGradientDown = stockSeries.m_fillDown.m_colorGradient;
                    LineStyle lineStyle = new LineStyle(null);
                    // Limiting a series to its stack segment applies only to stacked or segmented
                    // layouts; in a layered layout the series keeps the full page clip.
                    if (stockSeries.m_bLimitYToStackSegment)
                    {
                        if (layeredLayout == YAxesLayout.Stacked || layeredLayout == YAxesLayout.Segmented)
                        {
                            segmentRect = new RectangleRD(clipRect.Left, graphSegTop, clipRect.Width, segmentHeight);
                            segmentRect.Intersect(clipRect);
                            clipRect = segmentRect;
                        }
                    }
                    RenderPrimitive clipAreasDrawData = null;
                    if (stockSeries.m_aClipAreas != null)
                    {
                        clipAreasDrawData = CreateClipAreaGeometry(stockSeries, viewPortXMin, viewPortXMax, graphSegTop, segmentHeight);
                    }
                    for (int i = 0; i < stockSeriesPointCoordinatesArray.Length; i++)
                    {
                        StockSeriesPointCoordinates stockSeriesPointCoordinate = stockSeriesPointCoordinatesArray[i];
                        // Up or down is picked per point, so one series mixes both colors.
                        lineStyle.m_color = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? colorStickUp : colorStickDown;
                        lineStyle.m_dWidth = stockSeries.m_iStickWidth;
                        RenderPrimitive lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { stockSeriesPointCoordinate.High.ToChartType(), stockSeriesPointCoordinate.Low.ToChartType() }).ToRenderingType(), true, lineStyle, false);
                        if (preventClippingForSVG)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        if (clipAreasDrawData != null)
                        {
                            m_rdGDI.ResetClipPaths();
                            m_rdGDI.AddClipRegion(drawDataGdi);
                            m_rdGDI.AddExcludedRegion(clipAreasDrawData);
                            m_rdGDI.ApplyClipPaths();
                        }
                        if (!preventClippingForSVG)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        m_rdGDI.DrawPrimitive(lineDrawData, true);
                        if (stockSeries.m_style == StockStyle.CandleStick || stockSeries.m_style == StockStyle.OptimizedCandleStick)
                        {
                            PointFloat pointFloat = new PointFloat(0.5f, 0.5f);
                            Fill fill = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? stockSeries.m_fillUp : stockSeries.m_fillDown;
                            // Fill colors are set for the candle's direction and restored after
                            // drawing, so the shared fill objects keep their own values.
                            ColorRD savedColor = fill.m_color;
                            ColorRD savedColorGradient = fill.m_colorGradient;
                            fill.m_color = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? color : colorDown;
                            fill.m_colorGradient = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? colorGradient : colorGradientDown;
                            if (stockSeries.m_style == StockStyle.CandleStick)
                            {
                                this.DrawRectangle(stockSeriesPointCoordinate.Range, pointFloat, fill, false, this.m_viewXY.m_drawRoundGraphRectInside, 0.0, stockSeries.m_border.m_style, (float)stockSeries.m_border.m_dWidth, stockSeries.m_border.m_color1, stockSeries.m_border.m_color2);
                            }
                            else
                            {
                                this.DrawRectangle(stockSeriesPointCoordinate.Range, pointFloat, fill, false, this.m_viewXY.m_drawRoundGraphRectInside, 0.0, BorderType.None, 0f, stockSeries.m_border.m_color1, stockSeries.m_border.m_color2);
                            }
                            fill.m_color = savedColor;
                            fill.m_colorGradient = savedColorGradient;
                        }
                        else if (stockSeriesPointCoordinatesArray[i].CloseAboveOpen)
                        {
                            // For an up bar, the open tick runs from the range's bottom edge to
                            // the stick on the left, and the close tick runs from the top edge to
                            // the right. A reversed X axis swaps which side each tick is on.
                            PointFloat openStart = new PointFloat(stockSeriesPointCoordinate.Range.Left, stockSeriesPointCoordinate.Range.Bottom);
                            if (axisX.m_bReversed)
                            {
                                openStart.X = stockSeriesPointCoordinate.Range.Right;
                            }
                            PointFloat openEnd = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Bottom);
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { openStart, openEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                            PointFloat closeStart = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Top);
                            PointFloat closeEnd = new PointFloat(stockSeriesPointCoordinate.Range.Right, stockSeriesPointCoordinate.Range.Top);
                            if (axisX.m_bReversed)
                            {
                                closeEnd.X = stockSeriesPointCoordinate.Range.Left;
                            }
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { closeStart, closeEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                        }
                        else
                        {
                            // For a down bar, the open tick sits on the top edge and the close
                            // tick on the bottom edge.
                            PointFloat openStart = new PointFloat(stockSeriesPointCoordinate.Range.Left, stockSeriesPointCoordinate.Range.Top);
                            if (axisX.m_bReversed)
                            {
                                openStart.X = stockSeriesPointCoordinate.Range.Right;
                            }
                            PointFloat openEnd = new PointFloat(stockSeriesPointCoordinate.High.X, stockSeriesPointCoordinate.Range.Top);
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { openStart, openEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                            PointFloat closeStart = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Bottom);
                            PointFloat closeEnd = new PointFloat(stockSeriesPointCoordinate.Range.Right, stockSeriesPointCoordinate.Range.Bottom);
                            if (axisX.m_bReversed)
                            {
                                closeEnd.X = stockSeriesPointCoordinate.Range.Left;
                            }
                            lineDrawData = m_rdGDI.MakeLineDrawData((new PointFloat[] { closeStart, closeEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                        }
                    }
                    lineStyle.Dispose();
                }
                // Series event markers are drawn after each series' bars, so they appear above
                // them, and the series' draw data is freed afterwards.
                RenderSeriesEventMarkers(axisX.m_dMinimum, axisX.m_dMaximum, stockSeries, 0);
                stockSeries.FreeDrawData(false);
            }
        }
    }
}
