/*
 * Lays out and draws decorations for the XY view: the Y-axis unit title, value-anchored titles,
 * grid-line segments stretched across the margins, mini X/Y scale bars with value labels, filled
 * and bordered boxes, the margin border, background gradients and legend boxes. Positions come
 * from the view margins, axis value-to-pixel conversions and alignment settings. Results are
 * either drawn at once through oapkn or appended as BorderDrawingOptions to a caller-supplied
 * buffer, with shadow entries added before the text entry they belong to. Several methods change
 * the oapkn transform or m_viewXY.nottViewRect for a while and put the earlier value back before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using ElvaRo.RenderingDefinitions;
using RD = ElvaRo.RenderingDefinitions;

using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Exceptions;
using ElvaRo.WinForms.Charting.Events;
using ElvaRo.WinForms.Charting.PlotAreas;
using ElvaRo.WinForms.Charting.Points;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewBars;
using ElvaRo.WinForms.Charting.Views.ViewLogarithmic;
using ElvaRo.WinForms.Charting.Views.ViewPie;
using ElvaRo.WinForms.Charting.Views.ViewRadar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Tools;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Adjusts Y axis title element within the given dimensions.
        /// </summary>
        private BorderDrawingOptions AdjustTitleUnitsYAxis(AxisY axisY, AxisYTitle axisYTitle, int nDistFromChartSide,  float nTopPos, float nBottomPos, ref List<BorderDrawingOptions> buffer)
        {
            // The vertical and horizontal text alignments are chosen together with the anchor
            // coordinates, so each branch below sets a position and its matching alignment as a
            // pair.
            Alignment enumTextVertAlign, enumTextHorizAlign;
            float nAlignedTop;
            int nAlignedLeft;
           
            // Position and text alignment run opposite: a title placed at the top edge gets Far
            // vertical text alignment, and one at the bottom gets Near.
            if (axisYTitle.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                nAlignedTop = nTopPos;
                enumTextVertAlign = Alignment.Far;
            }
            else if (axisYTitle.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                // Midpoint of the two limits, for example top 40 and bottom 360 give 200.
                nAlignedTop = ((float)nTopPos + (float)nBottomPos) / 2.0f;
                enumTextVertAlign = Alignment.Center;
            }
            else if (axisYTitle.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                nAlignedTop = nBottomPos;
                enumTextVertAlign = Alignment.Near;
            }
            else
            {
                // Any vertical alignment other than Top, Center or Bottom anchors the title to the
                // pixel position of m_dAlignToValue on this Y axis and centres the text on it.
                nAlignedTop = axisY.GetAxisValuesPixelPosition(axisYTitle.m_dAlignToValue);
                enumTextVertAlign = Alignment.Center;
            }

            // Horizontal placement is relative to nDistFromChartSide. With a side distance of 50
            // and m_iDistanceFromAxis of 10, Left gives 40, Center gives 50 and any other value
            // gives 60.
            if (axisYTitle.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                nAlignedLeft = nDistFromChartSide - axisYTitle.m_iDistanceFromAxis;
                enumTextHorizAlign = Alignment.Near;
            }
            else if (axisYTitle.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                nAlignedLeft = nDistFromChartSide;
                enumTextHorizAlign = Alignment.Center;
            }
            else
            {
                nAlignedLeft = nDistFromChartSide + axisYTitle.m_iDistanceFromAxis;
                enumTextHorizAlign = Alignment.Far;
            }

            // The vertical coordinate is rounded to the nearest integer by adding 0.5 before
            // truncating, so 199.6 becomes 200.
            RD.PointFloat ptCenter = new RD.PointFloat(nAlignedLeft, (int)(nAlignedTop + .5f));

            // When pre-adjustment is on, the text is measured first because
            // PreAdjustTitleAlignment uses nottRectText.Width. It then replaces the centre point
            // and both alignments computed above.
            if (axisYTitle.nottUsePreAdjust)
            {
                axisYTitle.nottRectText = oapfv.Invoke(axisYTitle.m_strTitleText, axisYTitle.nottFont);
                ptCenter = PreAdjustTitleAlignment(axisYTitle, ref enumTextVertAlign, ref enumTextHorizAlign);
            }

            // nottRectText is passed by reference, so the options object and the title share the
            // measured rectangle.
            BorderDrawingOptions borderOptions = new BorderDrawingOptions(axisY, axisYTitle, axisYTitle.m_strTitleText, ptCenter, axisYTitle.nottFont, axisYTitle.nottBrush, (TextAlignment)enumTextHorizAlign, (TextAlignment)enumTextVertAlign, axisYTitle.m_dAngle, ref axisYTitle.nottRectText);

            // The text rectangle is measured again with oapfv after construction, so rectText
            // holds a fresh measurement whether or not the pre-adjust path ran.
            borderOptions.rectText = oapfv.Invoke(axisYTitle.m_strTitleText, axisYTitle.nottFont);
            // Shadow entries go into the buffer before the title's own entry, so when the buffer
            // is drawn in order the title text ends up on top of its shadow.
            buffer.AddRange(axisYTitle.m_shadow.DrawFillShadow(borderOptions));
            // Add on top
            buffer.Add(borderOptions);
            // The same options instance that was added to the buffer is returned, so later changes
            // by the caller also affect the buffered entry.
            return borderOptions;
        }

        /// <summary>
        /// Adjustment helper.
        /// </summary>
        private RD.PointFloat PreAdjustTitleAlignment(BorderedFilledTitle bfTitle, ref Alignment enumVert, ref Alignment enumHoriz)
        {
            // The vertical alignment is always forced to Center. The horizontal alignment is
            // decided at the end from the title angle.
            enumVert = Alignment.Center;
            // The default position is the sum of the left and top offset additions and the content
            // offsets. It is kept when the title has no value anchor, that is when
            // nottValueUnits.X is NaN.
            RD.PointFloat ptRet = new RD.PointFloat(bfTitle.nottFromLeftOffsetAddition + bfTitle.nottContentOffsetX, bfTitle.nottFromTopOffsetAddition + bfTitle.nottContentOffsetY);

            // A non-NaN X value unit means the box is anchored to a data point, so its position is
            // derived from axis pixel conversions rather than fixed offsets.
            if (!ChartTools.IsNaN(bfTitle.nottValueUnits.X))
            {
                // Box is anchored to a point.
                float nTop = (oapch - m_viewXY.m_iMarginBottom) * bfTitle.nottValueHeightPercentage;
                // Falls back to the first X axis of the view. It stays null when the view has no X
                // axes.
                AxisX axisXElem = null;
                if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                {
                    axisXElem = m_viewXY.m_listXAxes[0];
                }

                bool bSeriesLockAutoPosition = false;
                // For series-owned titles, the series' actual X and Y axes take precedence. If
                // either one is missing, an empty PointFloat is returned and the box gets no
                // usable position.
                if (bfTitle.nottOwner is SeriesBaseXY)
                {
                    SeriesBaseXY sSeriesBaseXY = bfTitle.nottOwner as SeriesBaseXY;

                    if (sSeriesBaseXY.nottActualSenderX != null)
                    {
                        axisXElem = sSeriesBaseXY.nottActualSenderX;
                    }

                    if (axisXElem == null)
                    {
                        return new RD.PointFloat();
                    }

                    if (sSeriesBaseXY.nottActualSenderY != null)
                    {
                        // The vertical position comes from the series' own Y axis, replacing the
                        // percentage-of-height default computed above.
                        nTop = sSeriesBaseXY.nottActualSenderY.GetAxisValuesPixelPosition(bfTitle.nottValueUnits.Y);
                    }
                    else
                    {
                        return new RD.PointFloat();
                    }
                    // Only SeriesTitle and PolygonSeriesTitle carry the lock flag. Other title
                    // types owned by a series leave it false and go through the direction checks
                    // below.
                    if (bfTitle is SeriesTitle)
                    {
                        bSeriesLockAutoPosition = (bfTitle as SeriesTitle).m_bLockAutoPosition;
                    }
                    else if (bfTitle is PolygonSeriesTitle)
                    {
                        bSeriesLockAutoPosition = (bfTitle as PolygonSeriesTitle).m_bLockAutoPosition;
                    }
                }

                // A locked title is placed at the X value's pixel position, shifted left by half
                // the text width so the text is centred on the value, and at the series-derived
                // vertical position.
                if (bSeriesLockAutoPosition)
                {
                    // If series the title is only tied to series
                    ptRet = new RD.PointFloat(axisXElem.GetAxisValuesPixelPositionFloat(bfTitle.nottValueUnits.X, false, null) - bfTitle.nottRectText.Width / 2.0f, nTop);
                }
                else if (bfTitle.nottHorizontalNegativeDir)
                {
                    // Adjustment to exact location...
                    ptRet = new RD.PointFloat(bfTitle.nottValueHorizontalOffsetPercentage * m_viewXY.m_iMarginLeft - bfTitle.nottRectText.Width / 2.0f, nTop);
                }
                else if (bfTitle.nottHorizontalPositiveDir)
                {
                    // Adjustment to exact location...
                    ptRet = new RD.PointFloat(oapci - m_viewXY.m_iMarginRight + bfTitle.nottValueHorizontalOffsetPercentage * m_viewXY.m_iMarginRight - bfTitle.nottRectText.Width / 2.0f, nTop);
                }
                else
                {                    
                    // In the unlocked, non-directional case the first Y axis of the view, when
                    // present, replaces the vertical position computed earlier.
                    if (m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
                    {
                        nTop = m_viewXY.m_listYAxes[0].GetAxisValuesPixelPosition(bfTitle.nottValueUnits.Y);
                    }
                    // Adjustment to exact location...
                    ptRet = new RD.PointFloat(axisXElem.GetAxisValuesPixelPositionFloat(bfTitle.nottValueUnits.X, false, null) - bfTitle.nottRectText.Width / 2.0f, nTop);
                }

            }
            // Any angle that is not a whole multiple of 360 moves the point right by half the text
            // width and centres the text horizontally. Example: at 90 degrees and width 40, X
            // grows by 20. An angle of 0 or 360 keeps the point and uses Far alignment.
            if (bfTitle.m_dAngle % 360.0 != 0.0)
            {
                ptRet.X += bfTitle.nottRectText.Width / 2.0f;
                enumHoriz = Alignment.Center;
            }
            else
            {
                enumHoriz = Alignment.Far;
            }
            // oapcf is incremented each time a title in Drag interaction state is pre-adjusted.
            if (bfTitle.nottInteractionMode == UserInteractiveObject.InteractionState.Drag)
            {
                oapcf++;
            }
            return ptRet;
        }

        /// <summary>
        /// Adjustment helper.
        /// </summary>
        private RD.PointFloat[] MinifyGridLinesSegments(RD.PointFloat[] gridLinesSegments, bool bAxisX)
        {
            // A null input yields null. Input with fewer than two points also yields null, because
            // no segment array is allocated.
            if (gridLinesSegments == null)
            {
                return null;
            }
            // Points are read in pairs, with each start and end pair forming one grid-line
            // segment.
            int nLength = gridLinesSegments.Length;
            float nAxisStartPos = 0.0f;
            float nAxisEndPos = 0.0f;
            // Only the coordinate across the lines is replaced. Vertical lines keep their X values
            // and horizontal lines keep their Y values.
            if (bAxisX)
            {
                // Vertical grid lines, minify to chart height
                // line segment start pos
                nAxisStartPos = m_viewXY.m_iMarginTop;
                // and end pos
                nAxisEndPos = oapch - m_viewXY.m_iMarginBottom;
            }
            else
            {
                // Horizontal grid lines, bind to chart width
                // line segment start pos
                nAxisStartPos = m_viewXY.m_iMarginLeft;
                // and end pos
                nAxisEndPos = oapci - m_viewXY.m_iMarginRight;
            }

            // Integer division gives the number of whole segments, and the output holds two points
            // per segment.
            int nSegmentCnt = nLength / 2;
            RD.PointFloat[] retPts = null;
            if (nSegmentCnt != 0)
            {
                retPts = new RD.PointFloat[nSegmentCnt * 2];
                int nGridIndex = 0;
                for (int i = 0; i < nLength; i += 2)
                {
                    // Graph
                    if (bAxisX)
                    {
                        // Example for a vertical line: with top margin 20 and oapch minus the
                        // bottom margin at 380, the pair (100,50)-(100,300) becomes
                        // (100,20)-(100,380).
                        retPts[nGridIndex].X = gridLinesSegments[i].X;
                        retPts[nGridIndex++].Y = nAxisStartPos;
                        retPts[nGridIndex].X = gridLinesSegments[i + 1].X;
                        retPts[nGridIndex++].Y = nAxisEndPos;
                    }
                    else
                    {
                        // Horizontal lines are stretched from the left margin to oapci minus the
                        // right margin, keeping each point's Y.
                        retPts[nGridIndex].X = nAxisStartPos;
                        retPts[nGridIndex++].Y = gridLinesSegments[i].Y;
                        retPts[nGridIndex].X = nAxisEndPos;
                        retPts[nGridIndex++].Y = gridLinesSegments[i + 1].Y;
                    }
                }
            }
            return retPts;
        }

        /// <summary>
        /// Adjustment helper function for Mini X Y Scales of Chart.
        /// </summary>
        private void PreAdjustMiniScales(AxisY axisY, float nAxisYStartPos, float nAxisYEndPos, int nAxisXStartPos, int nAxisXEndPos, ref List<BorderDrawingOptions> buffer)
        {
            // Mini-scale X measurements use the view's first X axis.
            AxisX axisXElem = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            // Scale values are recomputed only when either cached format string is null or empty.
            // Once both strings are filled, later calls reuse the stored ranges.
            if (string.IsNullOrEmpty(axisY.m_miniScale.nottScaleStrValueX) || string.IsNullOrEmpty(axisY.m_miniScale.nottScaleStrValueY))
            {
                // The target size is half the preferred width, converted from pixels into an
                // X-axis value.
                axisY.m_miniScale.nottScaleValueX = m_viewXY.GetValueFromPixelPosition(axisXElem, (int)axisY.m_miniScale.m_preferredSize.m_dWidth / 2, 0, -1, -1);
                axisY.m_miniScale.nottScaleValueY = m_viewXY.GetValueFromPixelPosition(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight / 2, -1, -1);
                if (axisY.m_miniScale.nottScaleValueY < 0)
                {
                    // The Y value is made positive, since a pixel offset converted on a Y axis can
                    // map to a negative value.
                    axisY.m_miniScale.nottScaleValueY = -axisY.m_miniScale.nottScaleValueY;
                }
                // The raw values are rounded to the nearest user-friendly step. The out parameter
                // receives the format string used later for the label text.
                axisY.m_miniScale.nottScaleRangeX = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.nottScaleValueX, out axisY.m_miniScale.nottScaleStrValueX, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.BigIncrements | ScaleMultipleFlags.NormalInceremens);
                axisY.m_miniScale.nottScaleRangeY = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.nottScaleValueY, out axisY.m_miniScale.nottScaleStrValueY, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.BigIncrements | ScaleMultipleFlags.NormalInceremens);

            }
            // The bar length in pixels is the pixel distance between 0 and the chosen range on
            // each axis. Example: if the range maps to 150 and 0 maps to 50, the X bar is 100
            // pixels long.
            int nSizeValueX = (int)(axisXElem.GetAxisValuesPixelPositionFloat(axisY.m_miniScale.nottScaleRangeX, false, null) - axisXElem.GetAxisValuesPixelPositionFloat(0, false, null));
            int nSizeValueY = (int)(axisY.GetAxisValuesPixelPosition(axisY.m_miniScale.nottScaleRangeY) - axisY.GetAxisValuesPixelPosition(0));

            // Axes can run in either pixel direction, so both sizes are made positive before being
            // used as lengths.
            if (nSizeValueX < 0)
            {
                nSizeValueX = -nSizeValueX;
            }
            if (nSizeValueY < 0)
            {
                nSizeValueY = -nSizeValueY;
            }

            int nX = 0;
            float nY = 0.0f;
            // A NaN value means the bar is placed by alignment inside the margins. Otherwise it
            // sits at the given axis value.
            if (ChartTools.IsNaN(axisY.m_miniScale.nottValueX))
            {
                if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                {
                    nX = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.X;
                }
                else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                {
                    // Centred between the margins, then shifted left by half the bar. Example:
                    // left margin 60 and oapci minus the right margin 560 give 310; with a
                    // 100-pixel bar and zero offset, nX is 260.
                    nX = (m_viewXY.m_iMarginLeft + oapci - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.X - nSizeValueX / 2;
                }
                else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    // Right alignment ends the bar at the right margin edge by subtracting the bar
                    // length.
                    nX = oapci - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.X - nSizeValueX;
                }
                nX += nAxisXStartPos;
            }
            else
            {
                nX = (int)axisXElem.GetAxisValuesPixelPositionFloat(axisY.m_miniScale.nottValueX, false, null);
            }

            // Vertical placement follows the same rule as horizontal: use the alignment when
            // nottValueY is NaN, otherwise the pixel position of the value on this Y axis.
            if (ChartTools.IsNaN(axisY.m_miniScale.nottValueY))
            {
                if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
                {
                    nY = nAxisYStartPos + axisY.m_miniScale.m_offset.Y;
                }
                else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
                {
                    nY = (nAxisYStartPos + nAxisYEndPos) / 2 + axisY.m_miniScale.m_offset.Y - nSizeValueY / 2;
                }
                else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    nY = nAxisYEndPos + axisY.m_miniScale.m_offset.Y - nSizeValueY;
                }
                nY += nAxisXEndPos;
            }
            else
            {
                nY = axisY.GetAxisValuesPixelPosition(axisY.m_miniScale.nottValueY);
            }

            // nAxisOffset is the one-pixel thickness of each limiter, and nBorderOffset is how far
            // the limiter sticks out on each side. With a bar thickness of 2, nSize is 2 + 4 = 6.
            int nAxisOffset = 1;
            int nBorderOffset = 2;
            int nSize = axisY.m_miniScale.m_iThickness + 2 * nBorderOffset;
            if (axisY.m_miniScale.m_bShowY)
            {
                // On a logarithmic Y axis the vertical mini scale is not drawn, and an information
                // message is reported instead.
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    // Log scale not supported
                    ShowError(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, SR.GetString(SR.STR_InvalidLogAxisOperationScale), "", false, null);
                }
                else
                {
                    // The bar is one pixel shorter than the scale length to leave room for a
                    // limiter, and two pixels shorter when centred so both ends are free.
                    int nHeight = nSizeValueY - nAxisOffset;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        nHeight -= nAxisOffset;
                    }

                    // Y axis
                    oapkn.FillRectangle(new RectangleRD(nX, nY + nAxisOffset, axisY.m_miniScale.m_iThickness, nHeight), axisY.m_miniScale.nottBrush);
                    // Start limiter
                    oapkn.FillRectangle(new RectangleRD(nX - nSize / 2 + axisY.m_miniScale.m_iThickness / 2, nY, nSize, nAxisOffset), axisY.m_miniScale.nottBrush);
                    // End limiter
                    int nSizeBrick = nBorderOffset;
                    // The end limiter is only 2 pixels wide when the X bar meets it at the corner.
                    // It gets full width when there is no X bar, or when the X bar crosses the
                    // middle instead.
                    if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
                    {
                        // If X Scale is present, put a brick scale item, to indicate crossing, but if it does not exist, then the two brick items will begin to overlay
                        nSizeBrick = nSize;
                    }
                    oapkn.FillRectangle(new RectangleRD(nX - nSize / 2 + axisY.m_miniScale.m_iThickness / 2, nY + nSizeValueY - nAxisOffset, nSizeBrick, nAxisOffset), axisY.m_miniScale.nottBrush);

                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The label text is the rounded range formatted with the cached format
                        // string, followed by a space and the axis unit title.
                        string strValueY = axisY.m_miniScale.nottScaleRangeY.ToString(axisY.m_miniScale.nottScaleStrValueY) + ' ' + axisY.m_units.m_strTitleText;
                        Alignment enumHorizAlign = Alignment.Center, enumVertAlign = Alignment.Near;
                        int nDrawXPos = nX - axisY.m_miniScale.m_labelY.m_iDistance;
                        float nDrawYPos = 0.0f;

                        // The label alignment chooses the anchor along the bar: Near uses the top
                        // end, Center the midpoint and Far the bottom end. Each also sets a
                        // matching text alignment.
                        if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            // value on top of connector
                            enumHorizAlign = Alignment.Far;
                            nDrawYPos = nY;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            // value in middle of connector
                            enumHorizAlign = Alignment.Center;
                            nDrawYPos = nY + nSizeValueY / 2;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            // value on bottom of connector
                            enumHorizAlign = Alignment.Near;
                            nDrawYPos = nY + nSizeValueY;
                        }
                        FontSD axisTitleFont = axisY.m_miniScale.m_labelY.nottFont;
                        BorderDrawingOptions borderOptions = new BorderDrawingOptions(axisY.m_miniScale.m_labelY, null, strValueY, new RD.PointFloat(nDrawXPos, nDrawYPos), axisTitleFont, axisY.m_miniScale.m_labelY.nottBrush,
                                                                                        (TextAlignment)enumVertAlign, (TextAlignment)enumHorizAlign,
                                                                                        axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.nottRectText);
                        // As with the axis title, shadow entries are buffered before the label
                        // entry so the label draws over them.
                        buffer.AddRange(axisY.m_miniScale.m_labelY.m_shadow.DrawFillShadow(borderOptions));

                        // Add on top
                        buffer.Add(borderOptions);

                        // The label is re-measured and its centre recomputed by
                        // PostAdjustTitleAlignment, then the background box is built around that
                        // centre using the measured width and height.
                        axisY.m_miniScale.m_labelY.nottRectText = oapfv.Invoke(strValueY, axisY.m_miniScale.m_labelY.nottFont);
                        RD.PointFloat ptCenter = PostAdjustTitleAlignment(borderOptions, oapfv);
                        RectangleRD rectOfTextBox = new RectangleRD(ptCenter.X - axisY.m_miniScale.m_labelY.nottRectText.Width / 2.0f, ptCenter.Y - axisY.m_miniScale.m_labelY.nottRectText.Height / 2.0f, axisY.m_miniScale.m_labelY.nottRectText.Width, axisY.m_miniScale.m_labelY.nottRectText.Height);

                        // Custom border ie text bg and border
                        DrawBorderFill(rectOfTextBox, new RD.PointFloat(.5f, .5f), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle,
                            axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.nottBSBrushBackFill
                            , axisY.m_miniScale.m_labelY.m_border.nottBSBrushFrame);
                    }
                }
            }

            if (axisY.m_miniScale.m_bShowX)
            {
                // On a logarithmic X axis the horizontal mini scale is skipped, and an information
                // message is reported instead.
                if (axisXElem.m_scaleType == ScaleType.Logarithmic)
                {
                    // Log scale not supported
                    ShowError(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, SR.GetString(SR.STR_InvalidLogAxisOperationScale), "", false, null);
                }
                else
                {
                    float nOffsetY = nY;
                    bool showLimiter = true;
                    // The Center direction moves the X bar to the middle of the Y bar, forming a
                    // cross, but only when the Y bar is shown. In that case no start limiter is
                    // drawn.
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
                    {
                        // Adjust Crossing position of X axis to around Y axis, only when Y channel is also visible.
                        nOffsetY = nY + nSizeValueY / 2 - axisY.m_miniScale.m_iThickness / 2;
                        showLimiter = false;
                    }
                    else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Near)
                    {
                        // Adjust Crossing position of X axis to bottom limit
                        nOffsetY = nY + nSizeValueY - axisY.m_miniScale.m_iThickness;
                    }
                    // The X bar starts just after the Y bar's thickness and is shortened by that
                    // thickness plus one limiter pixel, so it does not overlap the Y bar.
                    int nSizeHoriz = nSizeValueX - axisY.m_miniScale.m_iThickness - nAxisOffset;
                    int nOffsetX = nX + axisY.m_miniScale.m_iThickness;
                    float nLimiterY = nY + nSizeValueY;
                    int nBrickSize = nBorderOffset;
                    // Without a Y bar, the X bar runs between two one-pixel limiters. The start
                    // limiter then spans nSize and is centred vertically on the bar.
                    if (!axisY.m_miniScale.m_bShowY)
                    {
                        nOffsetX = nX + nAxisOffset;
                        nSizeHoriz = nSizeValueX - 2 * nAxisOffset;
                        nLimiterY = nOffsetY - nSize / 2 + axisY.m_miniScale.m_iThickness / 2;
                        nBrickSize = nSize;
                    }
                    // X axis
                    oapkn.FillRectangle(new RectangleRD(nOffsetX, nOffsetY, nSizeHoriz, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.nottBrush);

                    if (showLimiter)
                    {
                        // Start limiter
                        oapkn.FillRectangle(new RectangleRD(nX, nLimiterY, nAxisOffset, nBrickSize), axisY.m_miniScale.nottBrush);
                    }
                    // End limiter
                    oapkn.FillRectangle(new RectangleRD(nX + nSizeValueX - nAxisOffset, nOffsetY - nSize / 2 + axisY.m_miniScale.m_iThickness / 2, nAxisOffset, nSize), axisY.m_miniScale.nottBrush);

                    if (axisY.m_miniScale.m_labelX.m_bVisible)
                    {
                        // The text is built like the Y label, but uses the X range, its format
                        // string and the first X axis's unit title.
                        string strValueX = axisY.m_miniScale.nottScaleRangeX.ToString(axisY.m_miniScale.nottScaleStrValueX) + ' ' + axisXElem.m_units.m_strTitleText;
                        Alignment enumHorizAlign = axisY.m_miniScale.m_labelX.m_enumAlign, enumVertAlign = Alignment.Center;
                        // The label is centred horizontally on the bar. Its vertical anchor is
                        // above the bar for Near, on the bar for Center and below it for Far, with
                        // m_iDistance as the gap.
                        int nDrawXPos = nX + nSizeValueX / 2;
                        float nDrawYPos = 0.0f;

                        if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            // value at top of connector
                            nDrawYPos = nOffsetY - axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            // value on connector
                            nDrawYPos = nOffsetY + axisY.m_miniScale.m_iThickness / 2;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            // value at bottom of connector
                            nDrawYPos = nOffsetY + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
                        }

                        FontSD axisTitleFont = axisY.m_miniScale.m_labelX.nottFont;
                        BorderDrawingOptions borderOptions = new BorderDrawingOptions(axisY.m_miniScale.m_labelX, null, strValueX, new RD.PointFloat(nDrawXPos, nDrawYPos), axisTitleFont, axisY.m_miniScale.m_labelX.nottBrush,
                                                                                        (TextAlignment)enumVertAlign, (TextAlignment)enumHorizAlign,
                                                                                        axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.nottRectText);
                        buffer.AddRange(axisY.m_miniScale.m_labelX.m_shadow.DrawFillShadow(borderOptions));

                        // Add on top
                        buffer.Add(borderOptions);

                        // This label is measured with oapkn.MeasureText before its centre is
                        // recomputed.
                        axisY.m_miniScale.m_labelX.nottRectText = oapkn.MeasureText(strValueX, axisY.m_miniScale.m_labelX.nottFont);
                        RD.PointFloat ptCenter = PostAdjustTitleAlignment(borderOptions, oapfv);
                        RectangleRD rectOfTextBox = new RectangleRD(ptCenter.X - axisY.m_miniScale.m_labelX.nottRectText.Width / 2.0f, ptCenter.Y - axisY.m_miniScale.m_labelX.nottRectText.Height / 2.0f, axisY.m_miniScale.m_labelX.nottRectText.Width, axisY.m_miniScale.m_labelX.nottRectText.Height);

                        // Custom border ie text bg and border
                        DrawBorderFill(rectOfTextBox, new RD.PointFloat(.5f, .5f), axisY.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.nottBSBrushBackFill, axisY.m_miniScale.m_labelX.m_border.nottBSBrushFrame);
                    }
                }
            }
        }

        internal void DrawBorderFill(RectangleRD rectFillBorderOf, RD.PointFloat ptOriginOffset, Fill fillBackground, bool bIsHandleResolverRect, RectangleRD rectToResolve, double dDrawAngle, BorderType border, float nBorderThickness, ColorRD colBorder, ColorRD colBorderShadow)
        {
            // Nothing is drawn without oapkn, or when there is neither a fill nor a visible border
            // with positive thickness.
            if (oapkn == null)
            {
                return;
            }
            if (fillBackground.m_enumStyle == RectFillStyle.Empty)
            {
                // Border only or no fill and no border
                if (border == BorderType.None || nBorderThickness <= 0)
                {
                    return;
                }
            }
            // restoreMatrix starts as oapkr. It is replaced with the current transform only when a
            // resolver rectangle is applied, and it is put back right after the fill and border.
            RectangleRD restoreMatrix = oapkr;
            if (bIsHandleResolverRect)
            {
                // Needed for 90 degree rotations angle resolution
                restoreMatrix = oapkn.GetTransform();
                oapkn.SetTransform(rectToResolve);
            }
            // The gradient or solid fill is drawn before the border, so the border lies on top of
            // it.
            if (fillBackground.m_enumStyle != RectFillStyle.Empty)
            {
                // Border Fill
                DrawGradientRect(rectFillBorderOf, ptOriginOffset, (int)dDrawAngle, fillBackground, true);
            }
            // szfBorder is the size used for a bitmap fill. It starts as the rectangle size and is
            // only changed for inner borders on very thin rectangles.
            SizeFloat szfBorder = new SizeFloat(rectFillBorderOf.Width, rectFillBorderOf.Height);
            if (border != BorderType.None && 0 < nBorderThickness)
            {
                oapkn.DrawBorder(rectFillBorderOf, ptOriginOffset, dDrawAngle, border, nBorderThickness, colBorder, colBorderShadow);
                // An inner border can leave no interior. Any dimension below 1 is raised to 1 so
                // the bitmap fill still covers a single-pixel line or dot.
                if (border == BorderType.Inner)
                {
                    // Adjustments to solid fill
                    if (rectFillBorderOf.Width < 1 && rectFillBorderOf.Height < 1)
                    {
                        // as both width and height are reduced to zero, simulate solid filled rectangle with border...
                        szfBorder = new SizeFloat(1, 1);
                    }
                    else if (rectFillBorderOf.Width < 1)
                    {
                        // as width is reduced to zero, simulate solid filled vertical line with border...
                        szfBorder = new SizeFloat(1, rectFillBorderOf.Height);
                    }
                    else if (rectFillBorderOf.Height < 1)
                    {
                        // as height is reduced to zero, simulate solid horizontal line with border...
                        szfBorder = new SizeFloat(rectFillBorderOf.Width, 1);
                    }
                }
            }
            // The resolver transform is removed before the bitmap fill is applied.
            if (bIsHandleResolverRect)
            {
                oapkn.SetTransform(restoreMatrix);
            }
            // Bitmap fills are drawn last, over the gradient and the border.
            if (fillBackground.m_enumStyle == RectFillStyle.Bitmap)
            {
                // BitmapPlotter
                RectangleRD savedHandleResolverRect = RectangleRD.Empty;
                if (bIsHandleResolverRect)
                {
                    // Recreating transform for bitmap AND handle resolver after solid fill and line redraws
                    savedHandleResolverRect = oapkn.GetTransform();
                    oapkn.SetTransform(restoreMatrix);
                }

                // Border adjustment
                float nOffset = 0.0f;
                // With an inner border, the border thickness is passed as an offset to FillRect.
                if (border == BorderType.Inner)
                {
                    nOffset = nBorderThickness;
                }

                // Mode
                if (fillBackground.m_bitmapFill.m_enumLayout == BitmapFillLayout.Tiled)
                {
                    // Moves the origin to control center (without angle)
                    RD.PointFloat ptRectCenter = new RD.PointFloat(rectFillBorderOf.X + rectFillBorderOf.Width / 2.0f, rectFillBorderOf.Y + rectFillBorderOf.Height / 2.0f);
                    PointFloat ptRelativeOrigin = new PointFloat((.5f - ptOriginOffset.X) * rectFillBorderOf.Width, (ptOriginOffset.Y - .5f) * rectFillBorderOf.Height);
                    PointFloat ptRotatedOrigin = MathRoutines.Rotate(new PointFloat(ptRelativeOrigin.X, ptRelativeOrigin.Y), MathRoutines.DegreesAsRadians(dDrawAngle));
                    ptRectCenter.X += (int)(ptRotatedOrigin.X);
                    ptRectCenter.Y -= (int)(ptRotatedOrigin.Y);
                    oapkn.FillRect(new RD.PointFloat(.5f, .5f), ptRectCenter, szfBorder, fillBackground.m_bitmapFill, dDrawAngle, nOffset);
                }
                else
                {
                    // Non-tiled bitmaps pass the origin offset and the unshifted rectangle centre
                    // straight to FillRect.
                    oapkn.FillRect(ptOriginOffset, new RD.PointFloat(rectFillBorderOf.X + rectFillBorderOf.Width / 2.0f, rectFillBorderOf.Y + rectFillBorderOf.Height / 2.0f), szfBorder, fillBackground.m_bitmapFill, dDrawAngle, nOffset);
                }

                if (bIsHandleResolverRect)
                {
                    oapkn.SetTransform(savedHandleResolverRect);
                }
            }
        }

        private void DrawXAxisBar(AxisX axisX)
        {
        }

        private void DrawYAxisBar(AxisX axisX)
        {
        }

        /// <summary>
        /// Draw margin border.
        /// </summary>
        private void DrawMarginBorder()
        {
            // A one-pixel solid line style with no antialiasing is built just for the margin
            // border and disposed once the line object has been created.
            LineStyle borderStyle = new LineStyle((IChartNode)null);
            borderStyle.nottBrush = oapbi.m_tbMarginBorder.nottRTBMarginBorderCache;
            borderStyle.m_dWidth = 1.0f;
            borderStyle.m_enumPattern = LinePattern.Solid;
            borderStyle.m_enumAntiAliasing = LineAntialias.None;
            borderStyle.nottLineTags = LineTags.ChartMarginBorder;

            // Read in pairs, the eight points form the top, bottom, left and right edges. Right
            // and bottom coordinates are reduced by 1 so the border stays inside nottMarginEdgein.
            RD.PointFloat[] rdLines = new RD.PointFloat[]{new RD.PointFloat(m_viewXY.nottMarginEdgein.Left, m_viewXY.nottMarginEdgein.Top),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Right - 1, m_viewXY.nottMarginEdgein.Top),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Left, m_viewXY.nottMarginEdgein.Bottom - 1),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Right - 1, m_viewXY.nottMarginEdgein.Bottom - 1),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Left, m_viewXY.nottMarginEdgein.Top),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Left, m_viewXY.nottMarginEdgein.Bottom - 1),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Right - 1, m_viewXY.nottMarginEdgein.Top),
                                                     new RD.PointFloat(m_viewXY.nottMarginEdgein.Right - 1, m_viewXY.nottMarginEdgein.Bottom - 1)
                };
            oapkn.CreateLineObject(oapkn.CreatePolyline(rdLines, true, borderStyle, false), true);
            borderStyle.Dispose();
        }

        /// <summary>
        /// Draw min/max rectangles
        /// </summary>
        private void DrawMinMaxViewRect()
        {
            // The graph area fill covers nottMarginEdgein. The 3-argument overload applies the
            // view rectangle as the transform while it draws.
            DrawGradientRect(new RectangleRD(m_viewXY.nottMarginEdgein.X, m_viewXY.nottMarginEdgein.Y, m_viewXY.nottMarginEdgein.Width, m_viewXY.nottMarginEdgein.Height), m_viewXY.m_fillGraph, true);
        }

        /// <summary>
        /// Draws the Background
        /// </summary>
        private void DrawWholeControlRect()
        {
            // No fill object means no background is drawn.
            if (m_fillBackground != null)
            {
                RectangleRD ctrlRect = new RectangleRD(0.0f, 0.0f, oapci, oapch);
                // The fill rectangle starts one pixel before the origin and is one pixel larger in
                // each dimension, so the fill reaches every edge. Example: 400x300 gives
                // (-1,-1,401,301).
                RectangleRD wholeControlRect = new RectangleRD(-1.0f, -1.0f, (int)(ctrlRect.Width + 1.0f), (int)(ctrlRect.Height + 1.0f));
                RectangleRD saveViewRect = new RectangleRD(m_viewXY.nottViewRect.X, m_viewXY.nottViewRect.Y, m_viewXY.nottViewRect.Width, m_viewXY.nottViewRect.Height);
                // In the GDI+ viewport mode, the back buffer's Graphics transform is cleared
                // before filling oapda and reassigned afterwards, so the fill is not rotated or
                // offset by it.
                if (oapbv == ViewportMode.GenericGDIPlus)
                {
                    // Reset transform first, otherwise gradient rect will be rotated as well
                    Matrix savedMatrix = oapkn.nottBackBuffer.Transform;
                    oapkn.nottBackBuffer.ResetTransform();

                    DrawGradientRect(oapda, m_fillBackground, false);
                    // Recreate matrix
                    oapkn.nottBackBuffer.Transform = savedMatrix;
                }
                else
                {
                    DrawGradientRect(wholeControlRect, m_fillBackground, false);
                }
                // nottViewRect is reset to the copy taken before drawing.
                m_viewXY.nottViewRect = saveViewRect;
            }
           
        }

        /// <summary>
        /// Draw fill rectangle.
        /// </summary>
        /// <param name="viewRect">Rectangle in which the gradient should be drawn.</param>
        /// <param name="fillBackground">Background to draw.</param>
        /// <param name="bUseViewRect">Whether to use view rect.</param>
        private void DrawGradientRect(RectangleRD viewRect, Fill fillBackground, bool bUseViewRect)
        {
            // Returns without drawing when oapkn is null, the fill is null or the fill style is
            // Empty.
            if (oapkn == null || fillBackground == null || fillBackground.m_enumStyle == RectFillStyle.Empty)
            {
                return;
            }

            RectangleRD saveHandleResolverRect = oapkr;
            
            // With bUseViewRect, nottViewRect becomes the transform for this fill, and the earlier
            // transform is set again afterwards.
            if (bUseViewRect)
            {                
                saveHandleResolverRect = oapkn.GetTransform();
                oapkn.SetTransform(m_viewXY.nottViewRect);
            }

            // ReMap on 1 x 1 coordinate space
            RD.PointFloat mapOriginAt = new RD.PointFloat(.5f, .5f);

            // The fill always uses a centred origin and angle 0 here. The 5-argument overload
            // therefore takes its rectangular-gradient branch.
            DrawGradientRect(viewRect, mapOriginAt, 0.0, fillBackground, true);

            if (bUseViewRect)
            {
                oapkn.SetTransform(saveHandleResolverRect);
            }
        }

        /// <summary>
        /// Draw gradient rect.
        /// </summary>
        /// <param name="viewRect">Rect to draw.</param>
        /// <param name="ptOrigin">Origin offset.</param>
        /// <param name="angleDegrees">Angle to draw at.</param>
        /// <param name="fillBackground">Gradient definition.</param>
        /// <param name="changeAngle">Whether the drawing angle is applied to the gradient.</param>
        private void DrawGradientRect(RectangleRD viewRect, RD.PointFloat ptOrigin, double angleDegrees, Fill fillBackground, bool changeAngle)
        {
            // The midpoint is moved by the origin offset rotated by the angle, following the same
            // rule as the tiled bitmap fill in DrawBorderFill, and truncated to whole pixels.
            RD.PointFloat rectMidPoint = new RD.PointFloat(viewRect.X + viewRect.Width / 2.0f, viewRect.Y + viewRect.Height / 2.0f);
            float viewWidth = viewRect.Width;
            float viewHeight = viewRect.Height;

            RD.PointFloat mapOriginAt = new RD.PointFloat(ptOrigin.X, ptOrigin.Y);
            PointFloat ptRelativeOrigin = new PointFloat((.5f - ptOrigin.X) * viewWidth, (ptOrigin.Y - .5f) * viewHeight);
            PointFloat ptRotatedOrigin = MathRoutines.Rotate(new PointFloat(ptRelativeOrigin.X, ptRelativeOrigin.Y), -MathRoutines.DegreesAsRadians(-angleDegrees));
            rectMidPoint.X += (int)(ptRotatedOrigin.X);
            rectMidPoint.Y -= (int)(ptRotatedOrigin.Y);
            
            RD.PointFloat rectCenter = new RD.PointFloat(.5f, .5f);

            GradientBrushInfo gradInfo = null;
            // The gradient angle is the draw angle plus the fill's gradient direction, each
            // reduced modulo 360. Example: 30 and 350 give 20. C# % keeps the sign, so negative
            // angles stay negative.
            double dClockwiseGradAngle = fillBackground.m_dGradientDirection % 360.0;
            double resultAngle = (angleDegrees % 360.0 + dClockwiseGradAngle) % 360.0;
            // With changeAngle, a rectangular gradient is used only for multiples of 90 degrees
            // around a centred origin. Any other angle or origin gets an elliptical gradient built
            // around the shifted midpoint.
            if (changeAngle)
            {
                if (angleDegrees % 90.0 == 0.0 && mapOriginAt.X == .5 && mapOriginAt.Y == .5)
                {
                    // With the TwoColors fill type, nottBrush is passed as both colour arguments.
                    // Otherwise nottGradientBrush supplies the second colour.
                    gradInfo = oapkn.GetRectangularGradient(viewRect, angleDegrees, fillBackground.nottBrush, fillBackground.m_enumGradientFillType == GradientColorFill.TwoColors ? fillBackground.nottBrush : fillBackground.nottGradientBrush, resultAngle);
                }
                else
                {
                    gradInfo = oapkn.GetEllipticalGradient(rectCenter, rectMidPoint, viewWidth, viewHeight, (float)angleDegrees, fillBackground.nottBrush, fillBackground.m_enumGradientFillType == GradientColorFill.TwoColors ? fillBackground.nottBrush : fillBackground.nottGradientBrush);
                }
            }
            else
            {
                // Without changeAngle, the rectangle is not rotated, and only resultAngle sets the
                // gradient direction.
                gradInfo = oapkn.GetRectangularGradient(viewRect, 0.0, fillBackground.nottBrush, fillBackground.m_enumGradientFillType == GradientColorFill.TwoColors ? fillBackground.nottBrush : fillBackground.nottGradientBrush, resultAngle);
            }            
            // The built gradient is handed to oapkn.CreateLineObject, the same call used for the
            // margin-border polyline.
            oapkn.CreateLineObject(gradInfo, true);
        }

        /// <summary>
        /// Draw legend boxes.
        /// </summary>
        private void DrawLegendboxes()
        {
            // Returns early when there are no legend boxes or oapkn is null.
            if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 || oapkn == null)
            {
                return;
            }

            // Check if we have anything to draw
            bool bContinueLegend = false;
            if (m_viewXY.m_listLegendBoxes != null)
            {
                foreach (LegendBoxXY lb in m_viewXY.m_listLegendBoxes)
                {
                    if (lb.m_bVisible)
                    {
                        bContinueLegend = true;
                        break;
                    }
                }
            }
            if (!bContinueLegend)
            {
                return;
            }
            // nottViewRect is copied before drawing and restored afterwards, and the transform is
            // reset to oapkr, so the legends leave no view state behind.
            RectangleRD saveViewRect = new RectangleRD(m_viewXY.nottViewRect.X, m_viewXY.nottViewRect.Y, m_viewXY.nottViewRect.Width, m_viewXY.nottViewRect.Height);
            // No need for including the view rect handle resolver
            ResetPlottingObjectsHandleResolver();
            // DrawSingleLegendBox is called by index for every box in the list, including the
            // invisible ones.
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                DrawSingleLegendBox(i);
            }
            m_viewXY.nottViewRect = saveViewRect;
            oapkn.SetTransform(oapkr);
        }
    }
}
