/*
 * Helpers for the XY chart's axis layout and drawing, plus shader palette upload. GetTickLength
 * and CalcLabelInterval return pixel sizes and label spacing for layout. RenderScaleBreakGapX
 * draws the gap of an X-axis scale break inside a temporary clip rectangle and restores the
 * previous clip at the end. CreateTitleAxisXIfNeeded and CreateTitleAxisYIfNeeded turn axis titles
 * into batch text items, appending shadows and then the title to caller-owned lists. For dragged
 * titles they either record the title's position in axis values or, through
 * GetPropagatedTitlePosition, rebuild the pixel position from that stored value.
 * UpdatePaletteColorsInternal and UpdateSurfacePaletteColors write palette steps as named effect
 * values and then commit them.
 */
namespace ElvaRo.WPF.Charting
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.SeriesXY;
    using ElvaRo.WPF.Charting.Titles;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region class private:

        #region methods private:

        /// <summary>
        /// Returns how many pixels a tick reaches beyond the axis line, for layout. When custom
        /// ticks are enabled and requested, the longest custom tick wins outright and the tick
        /// style is ignored. Otherwise a hidden or null style gives 0. Far counts the whole line
        /// length and Center counts half of it, so an 8 px centred tick gives 4. Near counts the
        /// full length only when countNearAlignment is set.
        /// </summary>
        private int GetTickLength(AxisBase axis, AxisTickStyle tickStyle, bool countNearAlignment, bool useCustomTicks)
        {
            int length = 0;
            if (axis.m_bCustomTicksEnabled)
            {
                if (useCustomTicks)
                {
                    return axis.GetCustomAxisMaxTickLength();
                }
            }
            if (tickStyle != null && tickStyle.m_bVisible)
            {
                if (tickStyle.m_enumAlignment == Alignment.Far)
                {
                    length = tickStyle.m_iLineLength;
                }
                else if (tickStyle.m_enumAlignment == Alignment.Center)
                {
                    length = tickStyle.m_iLineLength / 2;
                }
                else if (countNearAlignment)
                {
                    length = tickStyle.m_iLineLength;
                }
                else
                {
                    length = 0;
                }
            }
            return length;
        }

        /// <summary>
        /// Draws the gap belonging to one scale break on an X axis. With no segment, the gap runs
        /// from the plot edge to the break's end value. With a segment, the gap sits right beside
        /// that segment's draw rectangle.
        /// </summary>
        private void RenderScaleBreakGapX(AxisX axis, AxisRange segment, ScaleBreak scaleBreak)
        {
            float graphTop = m_viewXY.rbluo.Y;
            float graphBottom = m_viewXY.rbluo.Bottom;
            float gapLeft = 0f;
            float gapRight = 0f;
            float gapWidth = (float)scaleBreak.m_dGap;
            // The clip in place on entry is saved here and restored on the last line, so every
            // branch leaves the clip as it found it.
            RectangleRD oldClip = m_rd.GetClipRect();
            RectangleRD chartClip = new RectangleRD((float)rbixo, 0f, (float)(rbixd - rbixo - rbixp - 2), (float)rbixc);
            m_rd.SetClipRect(chartClip);
            // A null segment means the gap starts at the plot edge and reaches the pixel of
            // scaleBreak.m_dEnd. Its width is measured from the right edge for a reversed axis and
            // from the left edge otherwise. In this case the configured m_dGap width is replaced.
            if (segment == null)
            {
                if (axis.m_bReversed)
                {
                    gapRight = m_viewXY.rbluo.Right - 1f;
                    gapWidth = (float)(gapRight - axis.ValueToCoordPx(scaleBreak.m_dEnd, false, null));
                    gapLeft = gapRight - gapWidth;
                }
                else
                {
                    gapLeft = m_viewXY.rbluo.X;
                    gapWidth = (float)(axis.ValueToCoordPx(scaleBreak.m_dEnd, false, null) - gapLeft);
                    gapRight = gapLeft + gapWidth;
                }
            }
            else if (axis.m_bReversed)
            {
                gapLeft = segment.DrawRectangle.Left - gapWidth;
                gapRight = segment.DrawRectangle.Left;
            }
            else
            {
                gapLeft = segment.DrawRectangle.Right;
                // On a normal axis the gap starts at the segment's right edge and is one pixel
                // narrower than m_dGap.
                gapWidth--;
                gapRight = gapLeft + gapWidth;
            }

            // Fill covers the gap's horizontal span over the plot height, less one pixel. It is
            // skipped when the computed width is not positive.
            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                RectangleRD fillRect = new RectangleRD();
                fillRect.X = gapLeft;
                fillRect.Width = gapWidth;
                fillRect.Y = m_viewXY.rbluo.Y;
                fillRect.Height = m_viewXY.rbluo.Height - 1f;
                if (0f < fillRect.Width)
                {
                    FillShape(fillRect, scaleBreak.m_fill, true, chartClip);
                }
            }
            else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                // The first line starts m_dGap above the plot top so that the slanted lines also
                // cover the top corner. Example: top 20, gap 10, bottom 220, spacing 10 gives a
                // start Y of 10, then (220-10)/10+1 = 22 lines and 44 points.
                float lineSpacing = (float)scaleBreak.m_dDiagonalLineSpacing;
                float lineY = (float)(graphTop - scaleBreak.m_dGap);
                PointFloat[] points = new PointFloat[(int)((graphBottom - lineY) / lineSpacing + 1f) * 2];
                // For up-slanting lines the start is shifted down by the gap width, because each
                // line then rises by gapWidth across the gap.
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                {
                    lineY += gapWidth;
                }
                // Each pair of points forms one segment from (gapLeft, y) to (gapRight, y ±
                // gapWidth), and successive segments step down by lineSpacing.
                for (int i = 0; i < points.Length / 2; i++)
                {
                    points[i * 2].X = gapLeft;
                    points[i * 2].Y = lineY;
                    points[i * 2 + 1].X = gapRight;
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                    {
                        points[i * 2 + 1].Y = lineY + gapWidth;
                    }
                    else
                    {
                        points[i * 2 + 1].Y = lineY - gapWidth;
                    }
                    lineY += lineSpacing;
                }
                global::ElvaRo.RenderingEngine.DrawData lines = m_rd.MakeLineDrawData(points.ToRenderingType(), true, (float)scaleBreak.m_lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(scaleBreak.m_lineStyle.m_enumPattern), scaleBreak.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.m_iColorCached, scaleBreak.m_lineStyle.m_dashStyle, false, false, true);
                // The gap is clamped to the plot's horizontal bounds before it is used as the clip
                // for the lines, so the slanted lines never paint outside the plot.
                if (m_viewXY.rbluo.Right < gapRight)
                {
                    gapRight = m_viewXY.rbluo.Right;
                }
                if (gapLeft < m_viewXY.rbluo.Left)
                {
                    gapLeft = m_viewXY.rbluo.Left;
                }
                // Draws only when the clamped gap still has positive width. The clip is narrowed
                // to the gap and then put back to its value before the draw.
                if (gapLeft < gapRight)
                {
                    RectangleRD savedClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(new RectangleRD(gapLeft, graphTop, gapRight - gapLeft, graphBottom - graphTop - 1f));
                    m_rd.DrawWithDrawData(lines);
                    m_rd.SetClipRect(savedClip);
                }
                // The line draw data is disposed whether or not it was drawn.
                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lines);
            }
            else if (scaleBreak.m_style != AxisRangeGapStyle.None)
            {
                OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format("Scale break style {0} is not supported.", scaleBreak.m_style), "", false, null);
            }
            m_rd.SetClipRect(oldClip);
        }

        /// <summary>
        /// Works out the label interval (every n-th tick gets a label) so that labels fit across
        /// the graph width. maxLabelLength and maxStringWidth come back as the longest label in
        /// characters and the widest label in pixels. Widths are text rectangles projected onto the
        /// horizontal after rotation by m_dLabelsAngle. The end-point labels for axisMin and
        /// axisMax are measured only when end-point labels are visible. Both ref values keep the
        /// caller's input if no label produces text.
        /// </summary>
        private int CalcLabelInterval(AxisX axis, double axisMin, double axisMax, string tickLabelFormat, string tickLabelDateTimeFormat, double[] axisTickValues, int axisTickValuesCount, global::ElvaRo.RenderingDefinitions.SharedFont tickLabelFont, MeasureTextHandler measureString, ref int maxLabelLength, ref int maxStringWidth)
        {
            int interval = 1;
            double axisTickValue;
            string s = axis.m_bEndPointLabelsVisible ? axis.FormatAxisValue(axisMax, tickLabelDateTimeFormat, tickLabelFormat, true) : string.Empty;
            bool anyLabelExists = false;
            bool usingHorizontalAxis = true;
            SharpDX.Vector2 prjVector = new SharpDX.Vector2(1.0f, 0.0f);
            if (!String.IsNullOrEmpty(s))
            {
                maxLabelLength = s.Length;
                maxStringWidth = (int)Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(measureString(s, tickLabelFont), axis.m_dLabelsAngle, prjVector));
                anyLabelExists = true;
            }
            s = axis.m_bEndPointLabelsVisible ? axis.FormatAxisValue(axisMin, tickLabelDateTimeFormat, tickLabelFormat, true) : string.Empty;
            if (!String.IsNullOrEmpty(s))
            {
                maxLabelLength = Math.Max(maxLabelLength, s.Length);
                maxStringWidth = Math.Max(maxStringWidth, (int)Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(measureString(s, tickLabelFont), axis.m_dLabelsAngle, prjVector)));
                anyLabelExists = true;
            }
            //--- for all labels of axis
            for (int i = 0; i < axisTickValuesCount; i++)
            {
                axisTickValue = axisTickValues[i];
                s = axis.FormatAxisValue(axisTickValue, tickLabelDateTimeFormat, tickLabelFormat, true);
                if (!String.IsNullOrEmpty(s))
                {
                    if (maxLabelLength < s.Length)
                    {
                        maxLabelLength = s.Length;
                    }
                    int labelWidth = (int)Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(measureString(s, tickLabelFont), axis.m_dLabelsAngle, prjVector));
                    if (maxStringWidth < labelWidth)
                    {
                        maxStringWidth = labelWidth;
                    }
                    anyLabelExists = true;
                }
            }
            // The number of labels that fit is (graph width + 2) / widest label, with a minimum of
            // 1. Example: width 598 and widest label 60 gives 10. With 25 ticks the interval
            // becomes 25/10 + 1 = 3, and when every tick fits it stays 1.
            if (usingHorizontalAxis && anyLabelExists)
            {
                var numberOfLabelsToRender = (GetGraphWidth() + 2) / maxStringWidth;
                if (numberOfLabelsToRender < 1) numberOfLabelsToRender = 1;
                if (numberOfLabelsToRender < axisTickValuesCount)
                {
                    interval = (axisTickValuesCount / numberOfLabelsToRender) + 1;
                }
            }
            return interval;
        }

        /// <summary>
        /// Builds the batch text item for an X-axis title, placed relative to the axis at axisYPos.
        /// It adds the title's shadow items and then the title to shadowStore, and returns the
        /// title item.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CreateTitleAxisXIfNeeded(AxisX axis, AxisXTitle obj, float axisYPos, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shadowStore, bool calculatePropagated, bool isEdgeAxis = false)
        {
            float yPos;
            int xPos;
            Alignment textAlignVert;
            // Bottom places the text below the axis by the distance plus one pixel, Center on the
            // axis, and anything else above it. For an edge axis with an outer border, the border
            // width is added on top of that offset.
            if (obj.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                yPos = axisYPos + obj.m_iDistanceFromAxis + 1.0f;
                textAlignVert = Alignment.Far;
                if (isEdgeAxis && obj.m_border != null && obj.m_border.m_style == BorderType.Outer)
                {
                    yPos += (float)obj.m_border.m_dWidth;
                }
            }
            else if (obj.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                yPos = axisYPos;
                textAlignVert = Alignment.Center;
            }
            else
            {
                yPos = axisYPos - obj.m_iDistanceFromAxis - 1.0f;
                textAlignVert = Alignment.Near;
                if (isEdgeAxis && obj.m_border != null && obj.m_border.m_style == BorderType.Outer)
                {
                    yPos -= (float)obj.m_border.m_dWidth;
                }
            }

            Alignment textAlignHoriz;
            // Left anchors the text just inside the left margin and Center at the midpoint between
            // the margins. For example, left margin 60, rbixd 800 and right margin 40 give
            // (60+800-40)/2 = 410. Right anchors just inside the right margin. Any other value
            // centres the text on the X pixel of m_dAlignToValue.
            if (obj.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                xPos = m_viewXY.m_iMarginLeft + 1;
                textAlignHoriz = Alignment.Far;
                if (isEdgeAxis && obj.m_border != null && obj.m_border.m_style == BorderType.Outer)
                {
                    xPos += (int)obj.m_border.m_dWidth;
                }
            }
            else if (obj.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                xPos = (m_viewXY.m_iMarginLeft + rbixd - m_viewXY.m_iMarginRight) / 2;
                textAlignHoriz = Alignment.Center;
            }
            else if (obj.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                xPos = rbixd - m_viewXY.m_iMarginRight - 1;
                textAlignHoriz = Alignment.Near;
                if (isEdgeAxis && obj.m_border != null && obj.m_border.m_style == BorderType.Outer)
                {
                    xPos -= (int)obj.m_border.m_dWidth;
                }
            }
            else
            {
                xPos = (int)axis.ValueToCoordPx(obj.m_dAlignToValue, false, null);
                textAlignHoriz = Alignment.Center;
            }

            PointFloat renderPos = new PointFloat(xPos, MathRoutines.RoundToInt(yPos));
            // A user-dragged title ignores the computed anchor. It takes either the position
            // rebuilt from stored axis values (propagated) or the one from CalculateTitlePosition,
            // and both may change the alignments.
            if (obj.m_bDraggedByUser)
            {
                if (calculatePropagated)
                {
                    renderPos = GetPropagatedTitlePosition(obj, ref textAlignVert, ref textAlignHoriz);
                }
                else
                {
                    renderPos = CalculateTitlePosition(obj, ref textAlignVert, ref textAlignHoriz);
                }
            }

            // Stores the title's position in axis values so that GetPropagatedTitlePosition can
            // rebuild it after a resize. The X value is taken at the text's horizontal centre.
            // Axes the title does not name fall back to the first X or Y axis in the view.
            if (calculatePropagated)   // inner propagated axisX title
            {
                //save position doubles to propagate the position value later on resize / orientation
                AxisX tempXAxis;
                AxisY tempYAxis;
                double spX, spY;
                tempXAxis = obj.m_axisX;
                if (tempXAxis == null)
                {
                    tempXAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
                }
                tempYAxis = obj.m_axisY;
                if (tempYAxis == null)
                {
                    tempYAxis = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[0] : null;
                }
                tempXAxis.CoordToValuePx((int)(renderPos.X + obj.m_rectDraw.Width / 2f), out spX, false);
                tempYAxis.CoordToValueNonDPI(renderPos.Y, out spY);
                obj.m_pointMouseMoveValuePosition = new PointDouble2D(spX, spY);
            }

            var objCreated = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(obj, obj, obj.m_strTitleText, renderPos.ToRenderingType(), obj.m_font, obj.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)textAlignHoriz, (global::ElvaRo.RenderingDefinitions.Alignment)textAlignVert, obj.m_dAngle, ref obj.m_rectTextMeasured);

            // While the mouse is over this title and highlighting is on, the item's colour is
            // replaced by the one from rbjwa.
            if (object.ReferenceEquals(obj, m_viewXY.mibMouseOn.Item) && obj.m_mouseHighlight != Highlight.None)
            {
                objCreated.m_color = this.rbjwa(obj);
            }

            // Shadow items go into the store before the title item, so they come first in the
            // list.
            shadowStore.AddRange(obj.m_shadow.MakeShadowBatchTextDrawItems(objCreated));
            shadowStore.Add(objCreated);
            return objCreated;
        }

        /// <summary>
        /// Builds the batch text item for a Y-axis title, placed between the axis's top and bottom
        /// pixels at axisXPos. Unlike the X version, the item's owner is the axis, not the title.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CreateTitleAxisYIfNeeded(AxisY axis, AxisYTitle obj, int axisXPos, float axisYTopPos, float axisYBottomPos, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shadowStoreFills, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shadowStoreTitles, bool calculatePropagated)
        {
            float yPos;
            Alignment textAlignVert;
            // Top, Center and Bottom use the axis ends or their midpoint. Any other value centres
            // the title on the Y pixel of m_dAlignToValue.
            if (obj.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                yPos = axisYTopPos;
                textAlignVert = Alignment.Far;
            }
            else if (obj.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                yPos = (axisYTopPos + axisYBottomPos) / 2.0f;
                textAlignVert = Alignment.Center;
            }
            else if (obj.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                yPos = axisYBottomPos;
                textAlignVert = Alignment.Near;
            }
            else
            {
                yPos = axis.ValueToCoordNonDPI(obj.m_dAlignToValue);
                textAlignVert = Alignment.Center;
            }

            int xPos;
            Alignment textAlignHoriz;
            // Left puts the text m_iDistanceFromAxis left of the axis, Center on it, and any other
            // value the same distance to the right.
            if (obj.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                xPos = axisXPos - obj.m_iDistanceFromAxis;
                textAlignHoriz = Alignment.Near;
            }
            else if (obj.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                xPos = axisXPos;
                textAlignHoriz = Alignment.Center;
            }
            else
            {
                xPos = axisXPos + obj.m_iDistanceFromAxis;
                textAlignHoriz = Alignment.Far;
            }

            PointFloat renderPos = new PointFloat(xPos, MathRoutines.RoundToInt(yPos));
            if (obj.m_bDraggedByUser)
            {
                if (calculatePropagated)
                {
                    renderPos = GetPropagatedTitlePosition(obj, ref textAlignVert, ref textAlignHoriz);
                }
                else
                {
                    // Before a non-propagated dragged title is positioned, its measured rectangle
                    // is refreshed from rbjbe, since CalculateTitlePosition may depend on it.
                    obj.m_rectTextMeasured = rbjbe(obj.m_strTitleText, obj.m_font);
                    renderPos = CalculateTitlePosition(obj, ref textAlignVert, ref textAlignHoriz);
                }
            }

            // Same value-space save as for X titles, but X is taken at renderPos.X without the
            // half-width shift, and the Y axis is the axis passed in.
            if (calculatePropagated)   // inner propagated axisY title
            {
                //save position doubles to propagate the position value later on resize / orientation
                AxisX tempXAxis;
                AxisY tempYAxis;
                double spX, spY;
                tempXAxis = obj.m_axisX;
                if (tempXAxis == null)
                {
                    tempXAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
                }
                tempYAxis = axis;
                if (tempYAxis == null)
                {
                    tempYAxis = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[0] : null;
                }
                tempXAxis.CoordToValuePx((int)(renderPos.X), out spX, false);
                tempYAxis.CoordToValueNonDPI(renderPos.Y, out spY);
                obj.m_pointMouseMoveValuePosition = new PointDouble2D(spX, spY);
            }

            var objCreated = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis, obj, obj.m_strTitleText, renderPos.ToRenderingType(), obj.m_font, obj.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)textAlignHoriz, (global::ElvaRo.RenderingDefinitions.Alignment)textAlignVert, obj.m_dAngle, ref obj.m_rectTextMeasured);

            // A propagated title is added to shadowStoreTitles, and it is also always added to
            // shadowStoreFills below. A non-propagated title gets its measured rectangle from
            // rbjbe instead.
            if (calculatePropagated)   // inner axisY title
            {
                shadowStoreTitles.Add(objCreated);
            }
            else                        // outer calculated axisY title
            {
                objCreated.m_rectFTextMeasured = rbjbe(obj.m_strTitleText, obj.m_font);
            }

            shadowStoreFills.AddRange(obj.m_shadow.MakeShadowBatchTextDrawItems(objCreated));
            shadowStoreFills.Add(objCreated);

            return objCreated;
        }

        /// <summary>
        /// Rebuilds the pixel position of a dragged title. It starts from the drag start plus
        /// offset and, when a value-space position was stored (X not NaN), re-anchors the title to
        /// the axes or to a side panel. It always sets valign to Center, sets halign from the
        /// angle, and writes the vertical and horizontal attachment ratios and the panel-touch
        /// flags on obj.
        /// </summary>
        private PointFloat GetPropagatedTitlePosition(BorderedFilledTitle obj, ref Alignment valign, ref Alignment halign)
        {
            valign = Alignment.Center;
            // if data-tied position not available, use drag only position
            var result = new PointFloat(obj.m_itemDragStartX + obj.m_itemDragOffsetX, obj.m_itemDragStartY + obj.m_itemDragOffsetY);
            if (!ChartTools.IsNaN(obj.m_pointMouseMoveValuePosition.m_X))
            {
                AxisX axisX = obj.m_axisX;
                AxisY axisY = obj.m_axisY;
                bool chartSeriesFound = false;
                float offsetX = obj.m_itemDragStartX + obj.m_itemDragOffsetX;
                float offsetY = obj.m_itemDragStartY + obj.m_itemDragOffsetY;
                // A title whose parent is an XY series follows that series' axes instead of its
                // own, and only such titles are placed horizontally by data value.
                if (obj.m_Parent is SeriesBaseXY)
                {
                    SeriesBaseXY series = (obj.m_Parent as SeriesBaseXY);
                    //calculate new position in pixels
                    axisX = series.m_axisX;
                    axisY = series.m_axisY;
                    chartSeriesFound = true;
                }
                if (axisY != null)
                {
                    offsetY = axisY.ValueToCoordNonDPI(obj.m_pointMouseMoveValuePosition.m_Y);
                }
                // The vertical position is stored as a ratio of the height above the bottom
                // margin.
                obj.m_fObjectAttachedVertToViewRatio = offsetY / (rbixc - m_viewXY.m_iMarginBottom);

                if (axisX == null && m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                {
                    axisX = m_viewXY.m_listXAxes[0];
                }

                obj.m_bTouchingLeftPanel = false;
                obj.m_bTouchingRightPanel = false;
                // Over the left margin, X is kept as a fraction of the margin width. Example:
                // offsetX 30 with margin 60 gives ratio 0.5 and X = 30 − width/2.
                if (offsetX < m_viewXY.m_iMarginLeft)
                {
                    obj.m_fObjectAttachedHorizToViewRatio = offsetX / m_viewXY.m_iMarginLeft;
                    obj.m_bTouchingLeftPanel = true;
                    result = new PointFloat(obj.m_fObjectAttachedHorizToViewRatio * m_viewXY.m_iMarginLeft - obj.m_rectTextMeasured.Width / 2, offsetY);
                }
                else if (rbixd - m_viewXY.m_iMarginRight < offsetX)
                {
                    float diff = offsetX - rbixd + m_viewXY.m_iMarginRight;
                    obj.m_fObjectAttachedHorizToViewRatio = diff / m_viewXY.m_iMarginRight;
                    obj.m_bTouchingRightPanel = true;
                    result = new PointFloat(rbixd - m_viewXY.m_iMarginRight + obj.m_fObjectAttachedHorizToViewRatio * m_viewXY.m_iMarginRight - obj.m_rectTextMeasured.Width / 2, offsetY);
                }
                else if (chartSeriesFound)
                {
                    result = new PointFloat(axisX.ValueToCoordPx(obj.m_pointMouseMoveValuePosition.m_X, false, null) - (obj.m_rectTextMeasured.Width / 2.0f), offsetY);
                }
                else
                {
                    result = new PointFloat(offsetX - obj.m_rectTextMeasured.Width / 2.0f, offsetY);
                }
            }
            // Titles with a rotation angle (not a multiple of 360) are centre-aligned, so the half
            // width subtracted earlier is added back. Unrotated titles are Far-aligned. After
            // that, the stored dragged start offsets are applied in every case.
            if (obj.m_dAngle % 360 != 0)
            {
                result.X += (float)(obj.m_rectTextMeasured.Width / 2.0f);
                halign = Alignment.Center;
            }
            else
            {
                halign = Alignment.Far;
            }
            result.X += obj.m_iDraggedOffsetStartX;
            result.Y += obj.m_iDraggedOffsetStartY;
            return result; ;
        }

        /// <summary>
        /// Writes each palette step's maximum value and colour into effect variables named
        /// ValueRange{i}.maxValue and ValueRange{i}.color, then the count, then commits. When the
        /// palette's cached step list and m_listSteps differ in count, rblhk is called first.
        /// </summary>
        private void UpdatePaletteColorsInternal(ValueRangePalette palette, bool isBayes)
        {
            int index = 0;
            if (palette.rblhf.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
            {
                palette.rblhk();
            }

            for (int i = 0, valueCount = palette.rblhf.Count; i < valueCount; i++)
            {
                m_rd.CurrentEffectSetValue("ValueRange" + i.ToString() + ".maxValue", (float)palette.rblhf[i].m_dMaxValue);

                ColorRD c = palette.rblhf[i].m_color;
                // In Bayes mode each colour's alpha is halved with integer division, so 255
                // becomes 127.
                if (isBayes)
                {
                    c = ColorRD.FromArgb(c.A / 2, c.R, c.G, c.B);
                }

                m_rd.CurrentEffectSetValue("ValueRange" + i.ToString() + ".color", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(c));
                index++;
            }

            m_rd.CurrentEffectSetValue("valueRangeCount", index);
            m_rd.CurrentEffectCommitChanges();
        }

        /// <summary>
        /// Uploads the palette steps as wireframe colour ranges, plus their count, only when the
        /// wireframe is paletted by value. For any other wireframe type nothing is set or
        /// committed.
        /// </summary>
        private void UpdateSurfacePaletteColors(IntensitySeriesBase series)
        {
            int index = 0;
            bool isPaletted = false;
            if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
            {
                isPaletted = true;
            }
            if (isPaletted)
            {
                for (int i = series.m_palette.rblhf.Count, j = 0; j < i; j++)
                {
                    m_rd.CurrentEffectSetValue("wireframeColorChangeByValueCounter" + j.ToString() + ".maxValue", (float)series.m_palette.rblhf[j].m_dMaxValue);
                    m_rd.CurrentEffectSetValue("wireframeColorChangeByValueCounter" + j.ToString() + ".color", ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_palette.rblhf[j].m_color));
                    index++;
                }
                m_rd.CurrentEffectSetValue("wireframeColorChangeByValueCounter", index);
                m_rd.CurrentEffectCommitChanges();
            }
        }
        #endregion

        #endregion
    }
}
