// Out of the build: first-commit method bodies of LanneRen.MarkersAndTicks.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// DrawTickMarks (first commit)
        private void DrawTickMarks(AxisX axisX, double viewPortXMin, double viewPortXMax, int idx, double location, int drawnLabels, bool bDrawTicks)
        {
            if (m_rdGDI == null)
                return;
            // With no stock series there is nothing to draw, so no fill is placed.
            if (m_viewXY.m_listStockStickSeries.Count < 1)
                return;

            RectangleRD savedRect;
            if (idx == 0)
            {
                savedRect = axisX.m_rectDefaultAxisDrawBounds;
            }
            else
            {
                savedRect = axisX.m_rectCustomAxisDrawBounds;
            }

            bool customDraws = axisX.CustomAxisRangeDefined(idx);
            // A single white box is placed per call. Special boxes are placed on top of it inside
            // a temporary fill.
            FillRGBA enclBoxFill = m_rdGDI.PlaceFilledBox(savedRect, 0, ColorRD.White, ColorRD.White, 0);

            YAxesLayout layoutStyle = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layoutStyle = m_viewXY.m_axisLayout.m_YAxesLayout;

            bool bFinalLayoutStyleConsidered = m_dcGDI.m_renderingMode != RenderingMode.Classic;

            foreach (StockSeries series in m_viewXY.m_listStockStickSeries)
            {
                if (series.m_bVisible == false || series.m_axisX != axisX || series.m_axisY == null)
                    continue;

                // A series is drawn only on the pass whose bDrawTicks matches its
                // m_bBehindLineSeries, and never when m_iVisibilityMode is 0.
                if (series.m_bBehindLineSeries != bDrawTicks || series.m_iVisibilityMode == 0)
                    continue;

                int yAxesIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.m_axisY) : -1;
                // With the Layered layout, every series counts as index 0, so it is drawn even if
                // its Y axis is not in m_listYAxes.
                if (m_viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Layered)
                    yAxesIndex = 0;
                if (yAxesIndex < 0)
                    continue;

                float top;
                float height;
                series.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                RectangleRD drawBoundsForData = savedRect;


                // This applies only to the default axis area with a custom range, and only when
                // the selected index is inside the label list. The data bounds are then narrowed
                // to that label's mark.
                if (idx == 0 && customDraws && 0 <= axisX.m_iScrollBarDataTimeStampSelectedIndex && axisX.m_iScrollBarDataTimeStampSelectedIndex < axisX.m_DataTimeStampLabels.m_listLabels.Count)
                {
                    RectangleRD rect = axisX.m_DataTimeStampLabels.m_listLabels[axisX.m_iScrollBarDataTimeStampSelectedIndex].m_rectMark;
                    rect.Intersect(drawBoundsForData);
                    drawBoundsForData = rect;
                }


                // The pan value and the label-disappear font size are overwritten only for the
                // m_iPointsStock call and restored right after it, so the coordinates use
                // viewPortXMin as the pan and -1 for the font size while the series keeps its own
                // settings.
                double tempPan = series.m_dPanValue;
                series.m_dPanValue = viewPortXMin;
                int legendValFontSize = series.m_iValueLabelDisappearFontSize;
                series.m_iValueLabelDisappearFontSize = -1;
                StockSeriesPointCoordinates[] pPoints = series.m_iPointsStock(viewPortXMin, viewPortXMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, 0, viewPortXMin, 0, 0);
                series.m_dPanValue = tempPan;
                series.m_iValueLabelDisappearFontSize = legendValFontSize;

                if (pPoints != null)
                {
                    ColorRD colorLj = series.m_ixLineColorUp;
                    ColorRD colorLd = series.m_ixLineColorDown;
                    ColorRD colorSu = series.m_fillUp.ARGBColor;
                    ColorRD colorSd = series.m_fillDown.ARGBColor;
                    ColorRD bannerColorUs = series.m_fillUp.m_colorBanner;
                    ColorRD bannerColorLd = series.m_fillDown.m_colorBanner;

                    LineStyle line = new LineStyle(null);


                    // For Stacked and Segmented layouts, data is limited to its Y axis segment,
                    // intersected with the current bounds.
                    if (series.m_bLimitYToStackSegment)
                    {
                        //Adjust Y according to the Y-axis layout
                        if (layoutStyle == YAxesLayout.Stacked || layoutStyle == YAxesLayout.Segmented)
                        {
                            RectangleRD r = new RectangleRD(drawBoundsForData.Left, top, drawBoundsForData.Width, height);
                            r.Intersect(drawBoundsForData);
                            drawBoundsForData = r;
                        }
                    }


                    FillRGBA spBoxFill = null;
                    if (series.m_pStockSpecialCol != null)
                    {
                        spBoxFill = DrawSpecialBox(series, viewPortXMin, viewPortXMax, top, height);
                    }

                    for (int Point = 0; Point < pPoints.Length; Point++)
                    {
                        StockSeriesPointCoordinates coord = pPoints[Point];

                        line.m_colorLine = pPoints[Point].CloseAboveOpen ? colorLj : colorLd;
                        line.m_dWidth = series.m_iStickWidth;

                        // The wick runs from High to Low. It is placed below, after the clip for
                        // this layout mode is set.
                        FillRGBA candleStickBox = m_rdGDI.PlaceNewLine(new PointFloat[] { coord.High, coord.Low }, true, line, false);

                        // In non-Classic modes the data clip is set before the special box is
                        // placed, so the box is clipped too. In Classic mode it is set afterwards,
                        // so only the candle itself is clipped.
                        if (bFinalLayoutStyleConsidered == true)
                        {
                            m_rdGDI.SetClipRect(drawBoundsForData);
                        }

                        if (spBoxFill != null)
                        {
                            m_rdGDI.BeginTemporaryFill();
                            m_rdGDI.SetFill(enclBoxFill);

                            m_rdGDI.PlaceFilledBoxCustom(spBoxFill);

                            m_rdGDI.RelocateTemporaryFillData();
                        }

                        if (bFinalLayoutStyleConsidered == false)
                        {
                            m_rdGDI.SetClipRect(drawBoundsForData);
                        }

                        m_rdGDI.PlaceFillData(candleStickBox, true);

                        if (series.m_style == StockStyle.CandleStick || series.m_style == StockStyle.OptimizedCandleStick)
                        {
                            //Draw open & close - box
                            PointFloat ptCenter = new PointFloat(0.5f, 0.5f);
                            // The up or down fill is shared by every point, so its colours are set
                            // for this candle and restored after it.
                            Fill fillText = coord.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
                            ColorRD fillTextColor = fillText.ARGBColor;
                            ColorRD bannerTextColor = fillText.m_colorBanner;
                            fillText.ARGBColor = coord.CloseAboveOpen ? colorSu : colorSd;
                            fillText.m_colorBanner = coord.CloseAboveOpen ? bannerColorUs : bannerColorLd;

                            if (series.m_style == StockStyle.CandleStick)
                            {
                                DrawRectangle(coord.Range, ptCenter, fillText, false, m_viewXY.m_rectGraphRect, 0, series.m_border.m_style,
                                                    (float)series.m_border.m_dWidth, series.m_border.m_colorPen, series.m_border.m_colorHighlightPen);
                            }
                            else //Box with no borders
                            {
                                DrawRectangle(coord.Range, ptCenter, fillText, false, m_viewXY.m_rectGraphRect, 0,
                                                    BorderType.None, 0f, series.m_border.m_colorPen, series.m_border.m_colorHighlightPen);
                            }
                            fillText.ARGBColor = fillTextColor;
                            fillText.m_colorBanner = bannerTextColor;
                        }
                        else
                        {
                            // For bars, the left tick is drawn at the lower edge and the right
                            // tick at the upper edge when the close is above the open, and the
                            // reverse otherwise. A reversed X axis swaps the left and right ends.
                            if (coord.CloseAboveOpen == true)
                            {
                                PointFloat up_left = new PointFloat(coord.Range.Left, coord.Range.Bottom);
                                if (axisX.m_bReversed)
                                    up_left.X = coord.Range.Right;

                                PointFloat low_left = new PointFloat(coord.Low.X, coord.Range.Bottom);
                                candleStickBox = m_rdGDI.PlaceNewLine(new PointFloat[] { up_left, low_left }, true, line, false);	// Line
                                m_rdGDI.PlaceFillData(candleStickBox, true);

                                PointFloat low_Right = new PointFloat(coord.Low.X, coord.Range.Top);
                                PointFloat up_right = new PointFloat(coord.Range.Right, coord.Range.Top);
                                if (axisX.m_bReversed)
                                    up_right.X = coord.Range.Left;

                                candleStickBox = m_rdGDI.PlaceNewLine(new PointFloat[] { low_Right, up_right }, true, line, false); // Line
                                m_rdGDI.PlaceFillData(candleStickBox, true);
                            }
                            else
                            {
                                PointFloat up_left = new PointFloat(coord.Range.Left, coord.Range.Top);
                                if (axisX.m_bReversed)
                                    up_left.X = coord.Range.Right;

                                PointFloat up_right = new PointFloat(coord.High.X, coord.Range.Top);
                                candleStickBox = m_rdGDI.PlaceNewLine(new PointFloat[] { up_left, up_right }, true, line, false);	// Line
                                m_rdGDI.PlaceFillData(candleStickBox, true);

                                PointFloat low_Left = new PointFloat(coord.Low.X, coord.Range.Bottom);
                                PointFloat low_Right = new PointFloat(coord.Range.Right, coord.Range.Bottom);
                                if (axisX.m_bReversed)
                                    low_Right.X = coord.Range.Left;

                                candleStickBox = m_rdGDI.PlaceNewLine(new PointFloat[] { low_Left, low_Right }, true, line, false); // Line
                                m_rdGDI.PlaceFillData(candleStickBox, true);
                            }
                        }
                    }
                    line.Dispose();
                }
                // Min/max drawing and freeing the draw data run for every matching series, even
                // when no points were returned.
                DrawMinMax(axisX.m_dMinimum, axisX.m_dMaximum, series, 0);
                series.FreeDrawData(false);
            }
        }
		// DrawEventMarkerLine (first commit)
        /// <summary>
        /// Draws the event marker line.
        /// </summary>
        /// <param name="markerEvent">The marker event.</param>
        /// <param name="pointShapeStyle">The point shape style.</param>
        /// <param name="axisY">The axis y.</param>
        /// <param name="markerXOnScreen">The marker x on screen.</param>
        private void DrawEventMarkerLine(SeriesEventMarker markerEvent, PointMarkerShapesStyle pointShapeStyle, AxisY axisY, int markerXOnScreen)
        {
            // The value -1000 is set first so that a marker with no line drawn never keeps an
            // earlier on-screen X. It is replaced with the real X only when a line is drawn.
            markerEvent.m_iDrawnLineXAxisPointer = -1000;
            if (axisY != null && markerEvent.DrawEventMarkerLine())
            {
                markerEvent.m_iDrawnLineXAxisPointer = markerXOnScreen;
                float lowestPoint;
                float lineLength;
                int[] lineColors;
                PointFloat[] linePoints = CalculateEventMarkerLinePoints(pointShapeStyle, axisY, markerXOnScreen, out lowestPoint, out lineLength, out lineColors);

                FillRGBA lineFill = null;
                // A single colour draws a plain line. Otherwise the line is built from every
                // colour in lineColors.
                if (lineColors != null && lineColors.Length == 1)
                {
                    lineFill = m_rdGDI.PlaceNewLine(linePoints, true, 1f, PenStyle.SolidPen, 1, LineBorderType.Simple, lineColors[0], MarkerLineTypes.Simple, false, false);
                }
                else
                {
                    m_rdGDI.PlaceNewLine(linePoints, true, 1f, PenStyle.SolidPen, 1, LineBorderType.Simple, lineColors[0], MarkerLineTypes.Simple, false, false, lineColors, ref lineFill);
                }
                RectangleRD currentClipRect = m_rdGDI.GetClipRect();

                // This area is inset one pixel from amxgg on the left and amxgi on the right. For
                // example, with amwza 800, amxgg 60 and amxgi 40, it gives X = 61 and width 698.
                RectangleRD NewMarkerLineArea = new RectangleRD(m_iMarginLeft + 1, lowestPoint, m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2, lineLength);
                // When the X axis has a selected time-stamp label, the line is clipped to that
                // label's horizontal span only.
                if (markerEvent.m_axisX != null && markerEvent.m_axisX.m_selectedTimeStampLabel != null)
                {
                    NewMarkerLineArea.X = markerEvent.m_axisX.m_selectedTimeStampLabel.m_rectMark.Left;
                    NewMarkerLineArea.Width = markerEvent.m_axisX.m_selectedTimeStampLabel.m_rectMark.Width;
                }

                // The clip is narrowed only while the line fill is placed, then the previous clip
                // is restored.
                m_rdGDI.SetClipRect(NewMarkerLineArea);
                m_rdGDI.PlaceFillData(lineFill, true); // draw line here
                m_rdGDI.SetClipRect(currentClipRect);

                lineFill.Dispose();
            }
        }
		// DrawEventMarker (first commit)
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
		// drawSingleEventMarker (first commit)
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
}
}
