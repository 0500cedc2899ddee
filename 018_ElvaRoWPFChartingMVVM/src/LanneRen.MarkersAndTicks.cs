/*
 * Draws chart event markers, series event markers with their cursor lines, and stock series
 * through the GDI renderer held in m_rdGDI. DrawChartEventMarkersGDI works out each marker's
 * screen position and passes it to drawSingleEventMarker. That method draws the symbol, records
 * the marker's hit rectangle and queues its label texts into one of three lists, which the caller
 * then draws under matching clip rectangles once all symbols are done. Series event markers also
 * go through DrawYAxisTicksOnMarkerGDI. DrawStockSeriesGDI turns each matching stock series into
 * sticks, bodies or ticks, then renders that series' event markers. The renderer's clip rectangle
 * and some colors are shared state, so they are changed around each draw and then set back.
 */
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
        /// <summary>
        /// Draws the visible chart event markers that are bound to pAxisX, plus the unbound ones,
        /// which are drawn for whatever axis this is called with. viewPortXMin and viewPortXMax are
        /// the X range used to turn marker values into screen X.
        /// </summary>
        private void DrawChartEventMarkersGDI(AxisX pAxisX, double viewPortXMin, double viewPortXMax, int idx)
        {
            // With no markers the method returns before it touches the clip rectangle.
            if ((m_viewXY.m_listChartEventMarkers == null) || (m_viewXY.m_listChartEventMarkers.Count < 1))
            {
                return;
            }
            float markerX = 0f;
            float markerY = 0f;
            // Label texts are split by the clip mode of their marker and drawn after every symbol,
            // so labels are never covered by a later marker's symbol.
            var listBatchTextMouseItemsPage = new System.Collections.Generic.List<BatchTextDrawItem>();
            var listBatchTextsYAxis = new System.Collections.Generic.List<BatchTextDrawItem>(9);
            var listBatchTextToGraph = new System.Collections.Generic.List<BatchTextDrawItem>();
            // rectangleRD is the clip in effect on entry and is what every branch restores.
            // graphClipRect is that clip narrowed to the inside of the graph area.
            var rectangleRD = m_rdGDI.GetClipRect();
            var graphClipRect = RectangleRD.Intersect(m_viewXY.m_drawRoundGraphRectInside, rectangleRD);
            if (m_viewXY.m_listChartEventMarkers != null)
            {
                System.Collections.Generic.IList<ChartEventMarker> listChartEventMarkers = m_viewXY.m_listChartEventMarkers;
                foreach (var chartEventMarker in listChartEventMarkers ?? global::tasph<ChartEventMarker>.amsyy)
                {
                    // Owners are assigned before the visibility check, so even hidden bound
                    // markers get their axis set here.
                    if ((chartEventMarker.m_axisX == null) && chartEventMarker.m_bBindToXAxis)
                    {
                        chartEventMarker.SetSubNodeOwners(m_viewXY);
                    }
                    if (!chartEventMarker.m_bVisible)
                    {
                        continue;
                    }
                    if (chartEventMarker.m_bBindToXAxis)
                    {
                        // Skips markers bound to another X axis, and markers for which AxisX.mudeq
                        // returns false given their X value and the m_bClipInsideXRange flag.
                        if ((chartEventMarker.m_axisX != pAxisX) || !AxisX.mudeq(pAxisX, 0, chartEventMarker.m_dXValue, chartEventMarker.m_bClipInsideXRange))
                        {
                            continue;
                        }
                        // Screen X comes from the marker's X value mapped through pAxisX.mtyav
                        // over the viewport range.
                        markerX = pAxisX.mtyav(chartEventMarker.m_dXValue, viewPortXMin, viewPortXMax);
                    }
                    else
                    {
                        // An unbound, undragged marker sits at X 0, so its horizontal place comes
                        // only from m_offset, which is added below.
                        markerX = 0f;
                    }
                    // Vertical anchor by position setting. GraphCenter, and any unlisted value, is
                    // midway between the top margin and the graph bottom: client height 400,
                    // bottom margin 40 and top margin 20 give (360 + 20) / 2 = 190.
                    switch (chartEventMarker.m_enumVertPosition)
                    {
                        case (ChartEventMarkerVerticalPosition.Top):
                            {
                                markerY = 0f;
                                break;
                            }
                        case (ChartEventMarkerVerticalPosition.GraphTop):
                            {
                                markerY = m_viewXY.m_iMarginTop;
                                break;
                            }
                        case (ChartEventMarkerVerticalPosition.GraphCenter):
                            {
                                markerY = (float)((this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom) + this.m_viewXY.m_iMarginTop) / 2f;
                                break;
                            }
                        case (ChartEventMarkerVerticalPosition.GraphBottom):
                            {
                                markerY = this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom;
                                break;
                            }
                        case (ChartEventMarkerVerticalPosition.Bottom):
                            {
                                markerY = this.m_iClientSizeH;
                                break;
                            }
                        default:
                            {
                                markerY = (float)((this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom) + this.m_viewXY.m_iMarginTop) / 2f;
                                break;
                            }
                    }
                    // While a marker is being dragged, its drag position replaces the X and Y
                    // worked out above.
                    if (chartEventMarker.m_bDraggedByUser)
                    {
                        // When printing, both coordinates come from the stored value position
                        // through the axes. If the marker has no Y axis, the first Y axis is used,
                        // so at least one Y axis must exist here.
                        if (m_destinationGDI == ElvaRo.Common.InternalEnums.Destination.Print)
                        {
                            AxisY axisY = chartEventMarker.m_axisY;
                            if (axisY == null)
                            {
                                axisY = m_viewXY.m_listYAxes[0];
                            }
                            markerX = pAxisX.ValueToCoord(chartEventMarker.m_pointMouseMoveValuePosition.m_X, true);
                            markerY = axisY.ValueToCoordNonDPI(chartEventMarker.m_pointMouseMoveValuePosition.m_Y);
                        }
                        else
                        {
                            if (chartEventMarker.m_bBindToXAxis)
                            {
                                markerX = pAxisX.ValueToCoord(chartEventMarker.m_pointMouseMoveValuePosition.m_X, true);
                            }
                            else
                            {
                                // Screen drag of an unbound marker: start position plus mouse
                                // travel, minus m_offset, plus anbyn. The offset is subtracted
                                // because it is added back below. For example, start 100, travel
                                // 30, offset 5 and anbyn 0 give 125, then 130 after the offset is
                                // added.
                                markerX = ((chartEventMarker.m_iDragStartItemPositionX + chartEventMarker.m_iMouseMoveOffsetFromDownX) - chartEventMarker.m_offset.m_iX) + chartEventMarker.anbyn;
                            }
                            AxisY markerAxisY = chartEventMarker.m_axisY;
                            if (markerAxisY != null)
                            {
                                markerY = markerAxisY.ValueToCoordNonDPI(chartEventMarker.m_pointMouseMoveValuePosition.m_Y);
                            }
                            else
                            {
                                // Same rule for Y when the marker has no Y axis to convert its
                                // stored value through.
                                markerY = ((chartEventMarker.m_iDragStartItemPositionY + chartEventMarker.m_iMouseMoveOffsetFromDownY) - chartEventMarker.m_offset.m_iY) + chartEventMarker.anbyo;
                            }
                        }
                    }
                    // The offset applies to every marker, dragged or not.
                    markerX = markerX + chartEventMarker.m_offset.m_iX;
                    markerY = markerY + chartEventMarker.m_offset.m_iY;
                    // Three clip modes. Inside graph uses graphClipRect and the graph text list.
                    // Without X-range clipping, the clip is set to RectangleRD.Empty and the
                    // mouse-items list is used. Otherwise the entry clip and the Y-axis list are
                    // used.
                    if (chartEventMarker.m_bClipInsideGraph)
                    {
                        m_rdGDI.SetClipRect(graphClipRect);
                        // In this branch m_bClipInsideGraph is set, so the last argument is always
                        // true.
                        this.drawSingleEventMarker<PointShapeStyle>(markerX, markerY, chartEventMarker, 0, ref listBatchTextToGraph, chartEventMarker.m_bClipInsideXRange || chartEventMarker.m_bClipInsideGraph);
                        m_rdGDI.SetClipRect(rectangleRD);
                    }
                    else if (!chartEventMarker.m_bClipInsideXRange)
                    {
                        m_rdGDI.SetClipRect(RectangleRD.Empty);
                        // Both flags are false in this branch, so the symbol is drawn without the
                        // horizontal margin check.
                        this.drawSingleEventMarker<PointShapeStyle>(markerX, markerY, chartEventMarker, 0, ref listBatchTextMouseItemsPage, chartEventMarker.m_bClipInsideXRange || chartEventMarker.m_bClipInsideGraph);
                        m_rdGDI.SetClipRect(rectangleRD);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(rectangleRD);
                        // This branch keeps the entry clip and needs no restore; its last argument
                        // is true because m_bClipInsideXRange is set.
                        this.drawSingleEventMarker<PointShapeStyle>(markerX, markerY, chartEventMarker, 0, ref listBatchTextsYAxis, chartEventMarker.m_bClipInsideXRange || chartEventMarker.m_bClipInsideGraph);
                    }
                }
            }
            // Each text list is drawn under the same clip its symbols used, and the entry clip is
            // restored after each one.
            if (0 < listBatchTextMouseItemsPage.Count)
            {
                m_rdGDI.SetClipRect(RectangleRD.Empty);
                m_rdGDI.DrawTexts(listBatchTextMouseItemsPage);
                m_rdGDI.SetClipRect(rectangleRD);
            }
            if (0 < listBatchTextsYAxis.Count)
            {
                // This is the entry clip itself, so nothing has to be restored afterwards.
                m_rdGDI.SetClipRect(rectangleRD);
                m_rdGDI.DrawTexts(listBatchTextsYAxis);
            }
            if (0 < listBatchTextToGraph.Count)
            {
                m_rdGDI.SetClipRect(graphClipRect);
                m_rdGDI.DrawTexts(listBatchTextToGraph);
                m_rdGDI.SetClipRect(rectangleRD);
            }
        }

        /// <summary>
        /// Draws one marker symbol at (X, Y) and stores its hit rectangle in the page 1 slot when
        /// markerIndex is 1, or in the page 0 slot for any other value. If the label is visible,
        /// its text is queued into targetContainer, to be drawn later by the caller, while its
        /// background box is drawn right away.
        /// </summary>
        private void drawSingleEventMarker<d>(float X, float Y, EventMarkerCommonBase<d> pMarker, int markerIndex, ref List<BatchTextDrawItem> targetContainer, bool bClipInside) where d : ChartNode
        {
            // A NaN coordinate skips the whole pMarker, so its hit rectangle and label are not
            // updated either.
            if (ChartTools.IsNaN(X) || ChartTools.IsNaN(Y))
            {
                return;
            }
            // symbolData is the marker's own symbol object; the highlight branch below changes it
            // in place.
            MarkerSymbolData symbolData = pMarker.SymbolData;
            var bodyThicknessNotDPI = (float)symbolData.m_dBodyThickness;
            // With bClipInside, the symbol is drawn only if its half-width span reaches the area
            // between the left and right margins. For width 10 and left margin 50, X = 46 gives 51
            // >= 50 and is drawn, while X = 44 gives 49 and is skipped. The hit rectangle and
            // label are still processed either way.
            if (!bClipInside || (X + (symbolData.m_dWidth / 2.0) >= m_viewXY.m_iMarginLeft && X - (symbolData.m_dWidth / 2.0) <= m_iClientSizeW - m_viewXY.m_iMarginRight))
            {
                var xCoordAsInt = MathRoutines.RoundToInt(X);

                // A bitmap shape with an image is stretched to the symbol width and height,
                // centered on (X, Y) through the 0.5, 0.5 anchor, rotated by m_dAngle and tinted
                // white. A Bitmap shape without an image falls through to the point shape paths.
                if ((symbolData.m_enumShape == Shape.Bitmap) && (symbolData.m_bitmapImage != null))
                {
                    var bitmapFill = new BitmapFill(null);
                    bitmapFill.m_imageSource = symbolData.m_bitmapImage;
                    bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    bitmapFill.m_imageTintColor = ColorRD.White;
                    m_rdGDI.DrawBitmapFill((new PointFloat(0.5f, 0.5f)).ToRenderingType(), (new PointFloat(X, Y)).ToRenderingType(), (new SizeFloat((float)symbolData.m_dWidth, (float)symbolData.m_dHeight)).ToRenderingType(), bitmapFill, (float)symbolData.m_dAngle, 0.0f);
                    // The temporary fill is disposed once it has been drawn.
                    bitmapFill.Dispose();
                }
                else if (pMarker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    // Any state other than Idle draws the marker highlighted. The five colors are
                    // saved first so they can be put back after drawing.
                    ColorRD color1 = symbolData.m_color1;
                    ColorRD color2 = symbolData.m_color2;
                    ColorRD color3 = symbolData.m_color3;
                    ColorRD colorBorder = symbolData.m_colorBorder;
                    ColorRD colorBitmapImageTint = symbolData.m_colorBitmapImageTint;
                    // The default highlight gradient is used unless the marker is set to blink,
                    // which uses the blink gradient instead.
                    ColorRD colorBitmapGradient = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    if (pMarker.m_mouseHighlight == Highlight.Blink)
                    {
                        // Each blinking pMarker drawn adds one to the active effect count.
                        m_iActiveEffectCount++;
                        colorBitmapGradient = m_colorBlinkGradient;
                    }
                    double procentRaw = 50;
                    // The highlight mutates the shared symbol data in place, blending each color
                    // halfway (50) toward the highlight or blink gradient; the originals saved
                    // above must be restored after drawing or the pMarker would stay tinted on
                    // later frames.
                    symbolData.m_color1 = symbolData.m_color1.CalculateGradient(colorBitmapGradient, procentRaw);
                    symbolData.m_color2 = symbolData.m_color2.CalculateGradient(colorBitmapGradient, procentRaw);
                    symbolData.m_color3 = symbolData.m_color3.CalculateGradient(colorBitmapGradient, procentRaw);
                    symbolData.m_colorBorder = symbolData.m_colorBorder.CalculateGradient(colorBitmapGradient, procentRaw);
                    symbolData.m_colorBitmapImageTint = symbolData.m_colorBitmapImageTint.CalculateGradient(colorBitmapGradient, procentRaw);
                    // The point shape is drawn at rounded integer coordinates; the same rounded X
                    // is passed to the cursor lines.
                    m_rdGDI.DrawPointShape(symbolData, xCoordAsInt, MathRoutines.RoundToInt(Y));
                    if (pMarker is SeriesEventMarker)
                    {
                        // Series event markers also draw their cursor lines while the highlighted
                        // colors are active.
                        DrawYAxisTicksOnMarkerGDI(pMarker as SeriesEventMarker, symbolData, pMarker.m_axisY, xCoordAsInt);
                    }
                    symbolData.m_color1 = color1;
                    symbolData.m_color2 = color2;
                    symbolData.m_color3 = color3;
                    symbolData.m_colorBorder = colorBorder;
                    symbolData.m_colorBitmapImageTint = colorBitmapImageTint;
                }
                else
                {
                    // The idle path draws with the stored colors unchanged.
                    m_rdGDI.DrawPointShape(symbolData, xCoordAsInt, MathRoutines.RoundToInt(Y));
                    if (pMarker is SeriesEventMarker)
                    {
                        DrawYAxisTicksOnMarkerGDI(pMarker as SeriesEventMarker, symbolData, pMarker.m_axisY, xCoordAsInt);
                    }
                }
            }
            // Flag shapes are drawn shifted up by half their height and right by half their width
            // plus half the body thickness. Width 20, height 16 and thickness 2 give offsets X =
            // 11 and Y = -8.
            var flagOffsetY = -(int)(symbolData.m_dHeight / 2.0);
            var flagOffsetX = (int)((symbolData.m_dWidth / 2.0) + (bodyThicknessNotDPI / 2.0));
            var borderWidthNotDpi = (float)symbolData.m_dBorderWidth;
            RectangleRD rectangleRD;
            if ((symbolData.m_enumShape == Shape.Flag) || (symbolData.m_enumShape == Shape.FlagLightning))
            {
                // Flag hit rectangle around the shifted position, grown by the border width on
                // each side. X 100, Y 200, size 20 x 16 and border 1 give left 100, top 183, width
                // 22, height 18.
                rectangleRD = new RectangleRD((float)(X + flagOffsetX - (symbolData.m_dWidth / 2.0) - borderWidthNotDpi), (float)(Y + flagOffsetY - (symbolData.m_dHeight / 2.0) - borderWidthNotDpi), (float)(symbolData.m_dWidth + (2.0 * borderWidthNotDpi)), (float)(symbolData.m_dHeight + (2.0 * borderWidthNotDpi)));
            }
            else
            {
                // Other shapes use a box centered on (X, Y), also grown by the border width on
                // each side.
                rectangleRD = new RectangleRD((float)(X - (symbolData.m_dWidth / 2.0) - borderWidthNotDpi), (float)(Y - (symbolData.m_dHeight / 2.0) - borderWidthNotDpi), (float)(symbolData.m_dWidth + (2.0 * borderWidthNotDpi)), (float)(symbolData.m_dHeight + (2.0 * borderWidthNotDpi)));
            }
            // DrawChartEventMarkersGDI always passes 0, so chart event markers only ever fill the
            // page 0 rectangle.
            if (markerIndex == 1)
            {
                pMarker.m_rectSymbolPage1 = rectangleRD;
            }
            else
            {
                pMarker.m_rectSymbolPage0 = rectangleRD;
            }
            if ((pMarker.m_label != null) && pMarker.m_label.m_bVisible)
            {
                // Despite the names, center holds the vertical alignment and near holds the
                // horizontal alignment. They start as Center and Near, so with Center alignment
                // the label stays at the symbol position.
                Alignment center = Alignment.Center;
                Alignment near = Alignment.Near;
                var labelXCoord = X;
                var labelYCoord = Y;
                float labelDistance = pMarker.m_label.m_iDistance;
                // Bottom alignment puts the label below the symbol by the label distance, with Far
                // alignment. Y 200, height 16 and distance 4 give 212. Top alignment mirrors this
                // above the symbol with Near. Coordinates are truncated to whole pixels.
                if (pMarker.m_label.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    center = Alignment.Far;
                    labelYCoord = (int)(Y + (symbolData.m_dHeight / 2.0) + labelDistance);
                }
                else if (pMarker.m_label.m_enumVertAlign == AlignmentVertical.Center)
                {
                    center = Alignment.Center;
                }
                else if (pMarker.m_label.m_enumVertAlign == AlignmentVertical.Top)
                {
                    center = Alignment.Near;
                    labelYCoord = (int)(Y - (symbolData.m_dHeight / 2.0) - labelDistance);
                }
                // Left and Right alignment move the label past the symbol's half-width plus the
                // distance, with Near and Far alignment respectively.
                if (pMarker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left)
                {
                    near = Alignment.Near;
                    labelXCoord = (int)(X - (symbolData.m_dWidth / 2.0) - labelDistance);
                }
                else if (pMarker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center)
                {
                    near = Alignment.Center;
                }
                else if (pMarker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    near = Alignment.Far;
                    labelXCoord = (int)(X + (symbolData.m_dWidth / 2.0) + labelDistance);
                }
                // Flag labels get the same shift as the flag symbol, so they follow the flag
                // instead of the anchor point.
                if ((symbolData.m_enumShape == Shape.Flag) || (symbolData.m_enumShape == Shape.FlagLightning))
                {
                    flagOffsetY = -(int)(symbolData.m_dHeight / 2.0);
                    flagOffsetX = (int)((symbolData.m_dWidth / 2.0) + (bodyThicknessNotDPI / 2.0));
                    labelYCoord = labelYCoord + flagOffsetY;
                    labelXCoord = labelXCoord + flagOffsetX;
                }
                // The draw item holds a ref to m_rectTextMeasured, and the label's own measurement
                // is then written into m_rectFTextMeasured through amxcp.
                var batchTextDrawItem = new BatchTextDrawItem(pMarker, null, pMarker.m_label.m_strTitleText, (new PointFloat(labelXCoord, labelYCoord)).ToRenderingType(), pMarker.m_label.m_font, pMarker.m_label.m_color, (ElvaRo.RenderingDefinitions.Alignment)near, (ElvaRo.RenderingDefinitions.Alignment)center, pMarker.m_label.m_dAngle, ref pMarker.m_label.m_rectTextMeasured);
                batchTextDrawItem.m_rectFTextMeasured = amxcp(pMarker.m_label.m_strTitleText, pMarker.m_label.m_font);
                if (pMarker.m_label.m_shadow != null)
                {
                    // Shadow texts are added to the list ahead of the main text.
                    targetContainer.AddRange(pMarker.m_label.m_shadow.CreateShadowTexts(batchTextDrawItem));
                }
                targetContainer.Add(batchTextDrawItem);
                // The background box is measured with the label font at 90% of its size, for
                // example 9 for a size 10 font. The result is stored in m_rectTextMeasured.
                var measuringFont = new SharedFont(pMarker.m_label.m_font, (pMarker.m_label.m_font.Size * 0.9f));
                pMarker.m_label.m_rectTextMeasured = amxcp(pMarker.m_label.m_strTitleText, measuringFont);
                var labelCenter = GetLabelPosition(batchTextDrawItem, amxcp);
                // The box is centered on the position GetLabelPosition gives for the queued text
                // item.
                var labelRect = new RectangleRD(labelCenter.X - pMarker.m_label.m_rectTextMeasured.Width / 2f, labelCenter.Y - pMarker.m_label.m_rectTextMeasured.Height / 2f, pMarker.m_label.m_rectTextMeasured.Width, pMarker.m_label.m_rectTextMeasured.Height);
                // The box is drawn now with the label fill and border, rotated by the label angle
                // about its center, so it is already in place before the queued text is drawn over
                // it.
                DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), pMarker.m_label.m_fill, false, RectangleRD.Empty, pMarker.m_label.m_dAngle, pMarker.m_label.m_border.m_style, (float)pMarker.m_label.m_border.m_dWidth, pMarker.m_label.m_border.m_color1, pMarker.m_label.m_border.m_color2);
            }
        }

        /// <summary>
        /// Draws the event marker line.
        /// </summary>
        /// <param name="markerEvent">The marker event.</param>
        /// <param name="pointShapeStyle">The point shape style.</param>
        /// <param name="axisY">The axis y.</param>
        /// <param name="markerXOnScreen">The marker x on screen.</param>
        private void DrawYAxisTicksOnMarkerGDI(SeriesEventMarker markerEvent, MarkerSymbolData pointShapeStyle, AxisY axisY, int markerXOnScreen)
        {
            // -1000 marks that no cursor was drawn for this markerEvent; it is overwritten with the
            // drawn X only for cursored markers with a Y axis.
            markerEvent.m_iDrawCenterCursorX = -1000;
            // Only cursored markers that have a Y axis draw lines. For those, m_iDrawCenterCursorX
            // records the screen X that was used.
            if ((axisY != null) && markerEvent.IsCursoredMarker())
            {
                markerEvent.m_iDrawCenterCursorX = markerXOnScreen;
                float clipTop;
                float clipHeight;
                int[] lineColors;
                // GetCursorDrawDataLinesPoints supplies the line points, the vertical clip band
                // and the line colors.
                var pointFloatArray = GetCursorDrawDataLinesPoints(pointShapeStyle, axisY, markerXOnScreen, out clipTop, out clipHeight, out lineColors);
                RenderPrimitive drawDataGdi = null;
                // A single color builds a plain line. Otherwise the multi-color overload builds
                // the primitive into drawDataGdi through its ref argument.
                if (lineColors != null && lineColors.Length == 1)
                {
                    drawDataGdi = m_rdGDI.CreateLine(pointFloatArray, true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), lineColors[0], LineJointMitering.Mitered, false, false);
                }
                else
                {
                    m_rdGDI.CreateLine(pointFloatArray, true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(), lineColors[0], LineJointMitering.Mitered, false, false, lineColors, ref drawDataGdi);
                }
                var clipRect = m_rdGDI.GetClipRect();
                // The clip spans the plot width inset by one pixel on each side. Client width 800
                // with margins 60 and 20 gives X 61 and width 718, over the band from clipTop to
                // clipTop + clipHeight.
                var rectangleRD = new RectangleRD((m_iMarginLeft + 1), clipTop, (m_iClientSizeW - m_iMarginLeft - m_iMarginRight - 2), clipHeight);
                // When the marker's X axis has an active range, that range's draw rectangle sets
                // the horizontal limits instead.
                if ((markerEvent.m_axisX != null) && (markerEvent.m_axisX.m_activeAxisRange != null))
                {
                    rectangleRD.X = markerEvent.m_axisX.m_activeAxisRange.DrawRectangle.Left;
                    rectangleRD.Width = markerEvent.m_axisX.m_activeAxisRange.DrawRectangle.Width;
                }
                // The previous clip is restored after the draw, and the primitive is disposed
                // because it is built anew on every call.
                m_rdGDI.SetClipRect(rectangleRD);
                m_rdGDI.DrawPrimitive(drawDataGdi, true);
                m_rdGDI.SetClipRect(clipRect);
                drawDataGdi.Dispose();
            }
        }

        /// <summary>
        /// Draws the visible stock series on axisX that have data and a Y axis, and whose
        /// m_bBehindLineSeries equals bDrawTicks. A call with true covers the series marked as
        /// behind line series, and a call with false covers the rest.
        /// </summary>
        private void DrawStockSeriesGDI(AxisX axisX, double viewPortXMin, double viewPortXMax, int idx, double location, int drawnLabels, bool bDrawTicks)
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
            // idx 0 takes the base rectangle from mudcp; any other idx takes it from mudcq.
            if (idx == 0)
            {
                rectangleRD = axisX.mudcp;
            }
            else
            {
                rectangleRD = axisX.mudcq;
            }
            bool hasOverlappingScaleBreaks = axisX.mudds(idx);
            // A white rectangle over the base area acts as the clip region from which clip areas
            // are cut out.
            RenderPrimitive drawDataGdi = this.m_rdGDI.CreateRectangle(rectangleRD, 0.0, ColorRD.White, ColorRD.White, 0.0);
            // Layered is the layout assumed when the view has no axis layout object.
            YAxesLayout layeredLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                layeredLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // True for every destination except SVG files. For these destinations the clip
            // rectangle is set before the clip paths; for SVG it is set after them.
            bool preventClippingForSVG = m_dcGDI.Item != ElvaRo.Common.InternalEnums.Destination.FileSVG;
            foreach (var stockSeries in this.m_viewXY.m_listStockStickSeries)
            {
                if ((!(stockSeries.m_bVisible) || (stockSeries.m_axisX != axisX) || (stockSeries.m_axisY == null) || stockSeries.m_bBehindLineSeries != bDrawTicks || stockSeries.m_iActualDataCount == 0))
                {
                    continue;
                }
                // The index is -1 when there is no axis list or the axis is not in it, and such
                // series are skipped. Layered layout forces 0, so in that layout no series is
                // skipped here.
                int yAxisIndex = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(stockSeries.m_axisY) : -1);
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
                // On page 0 with overlapping scale breaks and a valid mudcr index, the clip is
                // narrowed to that visible range's draw rectangle.
                if (idx == 0 & hasOverlappingScaleBreaks && 0 <= axisX.mudcr && axisX.mudcr < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    global::tasqq visibleRange = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr];
                    var drw = visibleRange.DrawRectangle;
                    drw.Intersect(clipRect);
                    clipRect = drw;
                }
                // PointsToCoords runs with the previous last X set to viewPortXMin and the seek
                // index set to -1. Both fields are put back afterwards, so this conversion leaves
                // the series' stored seek state as it was.
                double dLinePreviousUpdateLastPointX0 = stockSeries.m_dLinePreviousUpdateLastPointX0;
                stockSeries.m_dLinePreviousUpdateLastPointX0 = viewPortXMin;
                int iLineLastRangeSeekEndPointIndex0 = stockSeries.m_iLineLastRangeSeekEndPointIndex0;
                stockSeries.m_iLineLastRangeSeekEndPointIndex0 = -1;
                StockSeriesPointCoordinates[] stockSeriesPointCoordinatesArray = stockSeries.PointsToCoords(viewPortXMin, viewPortXMax, m_iClientSizeW, m_viewXY.m_iMarginLeft,
                    m_viewXY.m_iMarginRight, 0, viewPortXMin, 0, 0);
                stockSeries.m_dLinePreviousUpdateLastPointX0 = dLinePreviousUpdateLastPointX0;
                stockSeries.m_iLineLastRangeSeekEndPointIndex0 = iLineLastRangeSeekEndPointIndex0;
                if (stockSeriesPointCoordinatesArray != null)
                {
                    // Up and down colors are captured once per series, before the per-point loop.
                    ColorRD colorStickUp = stockSeries.m_colorStickUp;
                    ColorRD colorStickDown = stockSeries.m_colorStickDown;
                    ColorRD color = stockSeries.m_fillUp.m_color;
                    ColorRD colorDown = stockSeries.m_fillDown.m_color;
                    ColorRD colorGradient = stockSeries.m_fillUp.m_colorGradient;
                    ColorRD colorGradientDown = stockSeries.m_fillDown.m_colorGradient;
                    LineStyle lineStyle = new LineStyle(null);
                    // In stacked or segmented layouts, a series limited to its segment is clipped
                    // to the vertical band of its Y axis segment.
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
                        // Clip areas become a geometry that is cut out of the drawing region for
                        // every point.
                        clipAreasDrawData = CreateClipAreaGeometry(stockSeries, viewPortXMin, viewPortXMax, graphSegTop, segmentHeight);
                    }
                    for (int i = 0; i < stockSeriesPointCoordinatesArray.Length; i++)
                    {
                        StockSeriesPointCoordinates stockSeriesPointCoordinate = stockSeriesPointCoordinatesArray[i];
                        // Each point gets the up or down stick color, depending on whether close
                        // is above open, and the series stick width.
                        lineStyle.m_color = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? colorStickUp : colorStickDown;
                        lineStyle.m_dWidth = stockSeries.m_iStickWidth;
                        // The high-low stick is drawn as a single line from the High point to the
                        // Low point.
                        RenderPrimitive lineDrawData = m_rdGDI.CreateLine((new PointFloat[] { stockSeriesPointCoordinate.High.ToChartType(), stockSeriesPointCoordinate.Low.ToChartType() }).ToRenderingType(), true, lineStyle, false);
                        if (preventClippingForSVG)
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }
                        if (clipAreasDrawData != null)
                        {
                            // Clip paths are reset for each point: the region is the base
                            // rectangle minus the clip areas.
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
                        // Candlestick bodies fill Range with the up or down fill. Its colors are
                        // set from the captured values and restored after drawing. The optimized
                        // style draws the body without a border.
                        if (stockSeries.m_style == StockStyle.CandleStick || stockSeries.m_style == StockStyle.OptimizedCandleStick)
                        {
                            PointFloat pointFloat = new PointFloat(0.5f, 0.5f);
                            Fill fill = stockSeriesPointCoordinatesArray[i].CloseAboveOpen ? stockSeries.m_fillUp : stockSeries.m_fillDown;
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
                            // For rising points, a tick runs from Range.Left to the stick at
                            // Range.Bottom and another from the stick to Range.Right at Range.Top.
                            // A reversed X axis swaps the outer ends to the opposite side.
                            PointFloat openStart = new PointFloat(stockSeriesPointCoordinate.Range.Left, stockSeriesPointCoordinate.Range.Bottom);
                            if (axisX.m_bReversed)
                            {
                                openStart.X = stockSeriesPointCoordinate.Range.Right;
                            }
                            PointFloat openEnd = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Bottom);
                            lineDrawData = m_rdGDI.CreateLine((new PointFloat[] { openStart, openEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                            PointFloat closeStart = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Top);
                            PointFloat closeEnd = new PointFloat(stockSeriesPointCoordinate.Range.Right, stockSeriesPointCoordinate.Range.Top);
                            if (axisX.m_bReversed)
                            {
                                closeEnd.X = stockSeriesPointCoordinate.Range.Left;
                            }
                            lineDrawData = m_rdGDI.CreateLine((new PointFloat[] { closeStart, closeEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                        }
                        else
                        {
                            // For falling points, the left tick runs along Range.Top and the right
                            // tick along Range.Bottom. The outer ends swap sides on a reversed X
                            // axis in the same way.
                            PointFloat openStart = new PointFloat(stockSeriesPointCoordinate.Range.Left, stockSeriesPointCoordinate.Range.Top);
                            if (axisX.m_bReversed)
                            {
                                openStart.X = stockSeriesPointCoordinate.Range.Right;
                            }
                            PointFloat openEnd = new PointFloat(stockSeriesPointCoordinate.High.X, stockSeriesPointCoordinate.Range.Top);
                            lineDrawData = m_rdGDI.CreateLine((new PointFloat[] { openStart, openEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                            PointFloat closeStart = new PointFloat(stockSeriesPointCoordinate.Low.X, stockSeriesPointCoordinate.Range.Bottom);
                            PointFloat closeEnd = new PointFloat(stockSeriesPointCoordinate.Range.Right, stockSeriesPointCoordinate.Range.Bottom);
                            if (axisX.m_bReversed)
                            {
                                closeEnd.X = stockSeriesPointCoordinate.Range.Left;
                            }
                            lineDrawData = m_rdGDI.CreateLine((new PointFloat[] { closeStart, closeEnd }).ToRenderingType(), true, lineStyle, false);
                            m_rdGDI.DrawPrimitive(lineDrawData, true);
                        }
                    }
                    // The line style is disposed once all points of the series are drawn.
                    lineStyle.Dispose();
                }
                // The series' event markers are drawn after its points, over the axis minimum to
                // maximum. Draw data is freed for every series that passed the filters, even when
                // no coordinates were produced.
                RenderSeriesEventMarkers(axisX.m_dMinimum, axisX.m_dMaximum, stockSeries, 0);
                stockSeries.FreeDrawData(false);
            }
        }
    }
}
