// Out of the build: first-commit method bodies of LanneRen.30.cs replaced by 016's (method-level join), kept verbatim.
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
}
}
