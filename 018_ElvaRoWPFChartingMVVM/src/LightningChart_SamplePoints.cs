/*
 * Draws and lays out parts of an XY chart's axes through the render device m_rd: scale-break gaps
 * on an X axis, the spacing of X axis tick labels, X and Y axis titles, and palette steps written
 * into the current shader effect. Geometry comes from the view's graph rectangle, margins and
 * client size, and the gap and title code read and restore the device clip rectangle around their
 * drawing. Both title builders use GetFloatingTitleLocation for titles dragged by the user and
 * write a value-space position back into the title, which that method reads on the next layout.
 * Title items go into caller-owned lists, shadow texts ahead of the title text. The two palette
 * methods write one indexed pair of effect values per palette step, then a step count, then
 * commit.
 */
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel.Design.Serialization;
    using ElvaRo;
    using ElvaRo.WPF;
    using ElvaRo.WPF.ChartingMVVM;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.RenderingDefinitions;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using SharpDX;
    using SharpDX.DXGI;

    #region LightningChart

    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, ElvaRo.WPF.ChartingMVVM.IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// With null args the gap runs from the graph edge to the coordinate mtyav gives for
        /// m_dEnd; otherwise it sits beside args.DrawRectangle with width m_dGap. There are no
        /// early returns, so the clip rectangle saved below is always restored at the end.
        /// </summary>
        private void RenderScaleBreakGap(ElvaRo.WPF.ChartingMVVM.Axes.AxisX sender, global::tasqq args, ElvaRo.WPF.ChartingMVVM.Axes.ScaleBreak scaleBreak)
        {
            float top = this.m_viewXY.m_drawRoundGraphRect.Y;
            float bottom = this.m_viewXY.m_drawRoundGraphRect.Bottom;
            float left = 0f;
            float right = 0f;
            float gapWidth = (float)scaleBreak.m_dGap;
            ElvaRo.RenderingDefinitions.RectangleRD rectangle = this.m_rd.GetClipRect();
            // The clip spans the original margins and the full client height, less 2 pixels.
            // Example: client width 800 with margins 60 and 20 gives a rectangle from x 60 with
            // width 718.
            RectangleRD rect = new RectangleRD((float)this.m_iOrigMarginLeft, 0f, (float)(this.m_iClientSizeW - this.m_iOrigMarginLeft - this.m_iOrigMarginRight - 2), (float)this.m_iClientSizeH);
            this.m_rd.SetClipRect(rect);
            if (args == null)
            {
                if (sender.m_bReversed)
                {
                    // Reversed axis: with graph Right 500 and an end coordinate of 450, right is
                    // 499, the width is 49 and left is 450.
                    right = (this.m_viewXY.m_drawRoundGraphRect.Right - 1f);
                    gapWidth = (float)(right - sender.mtyav(scaleBreak.m_dEnd, false, null));
                    left = right - gapWidth;
                }
                else
                {
                    left = this.m_viewXY.m_drawRoundGraphRect.X;
                    // Normal axis: with graph X 60 and an end coordinate of 100, the width is 40
                    // and right is 100. If the end falls left of the graph, the width goes
                    // negative and the fill below is skipped.
                    gapWidth = (float)(sender.mtyav(scaleBreak.m_dEnd, false, null) - (double)left);
                    right = left + gapWidth;
                }
            }
            else if (sender.m_bReversed)
            {
                // On a reversed axis the gap lies to the left of the draw rectangle, keeping the
                // full m_dGap width.
                left = args.DrawRectangle.Left - gapWidth;
                right = args.DrawRectangle.Left;
            }
            else
            {
                left = args.DrawRectangle.Right;
                // On a normal axis the width is cut by one pixel, so m_dGap 10 gives right =
                // DrawRectangle.Right + 9.
                gapWidth--;
                right = left + gapWidth;
            }
            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                // The fill covers the graph height less one pixel and is clipped to the margin
                // rectangle.
                RectangleRD gapRect = new RectangleRD
                {
                    X = left,
                    Width = gapWidth,
                    Y = this.m_viewXY.m_drawRoundGraphRect.Y,
                    Height = (this.m_viewXY.m_drawRoundGraphRect.Height - 1f)
                };
                if (0f < gapRect.Width)
                {
                    this.FillRectangleClipped(gapRect, scaleBreak.m_fill, true, rect);
                }
            }
            else
            {
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                {
                    // The first line starts m_dGap above the top so that sloped lines also cover
                    // the strip's upper corner. Example: top 20, bottom 320, gap 10 and spacing 10
                    // give a start of 10 and (310/10 + 1) = 32 lines, which is 64 points.
                    float spacing = (float)scaleBreak.m_dDiagonalLineSpacing;
                    float lineY = (float)((double)top - scaleBreak.m_dGap);
                    global::ElvaRo.RenderingDefinitions.PointFloat[] points = new global::ElvaRo.RenderingDefinitions.PointFloat[(int)((bottom - lineY) / spacing + 1f) * 2];
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                    {
                        // Up lines rise by gapWidth from left to right, so their start is moved
                        // down by the same amount to keep the top of the strip covered.
                        lineY += gapWidth;
                    }
                    // Each pair of points is one segment from left to right. In every branch
                    // above, right minus left equals gapWidth, and each segment moves gapWidth
                    // vertically, so lines run at 45 degrees in pixels.
                    for (int i = 0; i < points.Length / 2; i++)
                    {
                        points[i * 2].X = left;
                        points[i * 2].Y = lineY;
                        points[i * 2 + 1].X = right;
                        if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                        {
                            points[i * 2 + 1].Y = lineY + gapWidth;
                        }
                        else
                        {
                            points[i * 2 + 1].Y = lineY - gapWidth;
                        }
                        lineY += spacing;
                    }
                    // The segments keep their unclamped endpoints. The clamping below only narrows
                    // the clip rectangle used to draw them.
                    global::ElvaRo.RenderingEngine.DrawData lines = this.m_rd.MakeLineDrawData(points, true, (float)scaleBreak.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.m_iColor, scaleBreak.m_lineStyle.m_lineState, false, false);
                    // The horizontal range is clamped to the graph rectangle. A gap lying wholly
                    // outside the graph ends with left >= right, and nothing is drawn.
                    if (this.m_viewXY.m_drawRoundGraphRect.Right < right)
                    {
                        right = this.m_viewXY.m_drawRoundGraphRect.Right;
                    }
                    if (left < this.m_viewXY.m_drawRoundGraphRect.Left)
                    {
                        left = this.m_viewXY.m_drawRoundGraphRect.Left;
                    }
                    if (left < right)
                    {
                        // The inner clip is nested inside the margin clip set above and restored
                        // right after drawing.
                        RectangleRD rect2 = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(new RectangleRD(left, top, right - left, bottom - top - 1f));
                        this.m_rd.DrawWithDrawData(lines);
                        this.m_rd.SetClipRect(rect2);
                    }
                    // The draw data is disposed whether or not it was drawn.
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref lines);
                }
                else if (scaleBreak.m_style != AxisRangeGapStyle.None)
                {
                    // Any other style except None is reported as an information-level
                    // InvalidPropertySetting message instead of being drawn.
                    this.HandleChartMessage(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Information, ElvaRo.WPF.ChartingMVVM.MessageType.InvalidPropertySetting, this, string.Format(global::tastd.anfys(78216), scaleBreak.m_style), "", false, null);
                }
            }
            this.m_rd.SetClipRect(rectangle);
        }

        /// <summary>
        /// Measures the formatted labels for endValue, startValue and the first iMajTick major
        /// ticks. It returns how many ticks to step between labels so that they fit across the plot
        /// width, and reports the widest character count and largest measured extent through the
        /// ref parameters.
        /// </summary>
        private int GetXAxisLabelInterval(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double startValue, double endValue, string tickFormatXBase, string tickFormatXFractional, double[] aMajorTicks, int iMajTick, global::ElvaRo.RenderingDefinitions.SharedFont font, TextMeasureHandler measureString, ref int labelMaxLength, ref int labelMaxHeight)
        {
            int interval = 1;
            string text = axisX.FormatAxisValue(endValue, tickFormatXFractional, tickFormatXBase, true);
            bool hasLabels = false;
            // limitByHeight stays true, so the interval is limited whenever at least one label is
            // non-empty.
            bool limitByHeight = true;
            // Extents are measured against the X direction with the label angle, so labelMaxHeight
            // holds a label's horizontal footprint.
            SharpDX.Vector2 direction = new SharpDX.Vector2(1f, 0f);
            if (string.IsNullOrEmpty(text) == false)
            {
                // The end label overwrites both ref values. Incoming values act as a floor only
                // when that label formats to empty.
                labelMaxLength = text.Length;
                labelMaxHeight = (int)Math.Ceiling(RenderUtility3D.RectMaxExtent(measureString(text, font), axisX.m_dLabelsAngle, direction));
                hasLabels = true;
            }
            text = axisX.FormatAxisValue(startValue, tickFormatXFractional, tickFormatXBase, true);
            if (string.IsNullOrEmpty(text) == false)
            {
                int height = Math.Max(labelMaxHeight, (int)Math.Ceiling(RenderUtility3D.RectMaxExtent(measureString(text, font), axisX.m_dLabelsAngle, direction)));
                if (labelMaxHeight < height)
                {
                    labelMaxHeight = height;
                }
                int length = text.Length;
                if (labelMaxLength < length)
                {
                    labelMaxLength = length;
                }
                hasLabels = true;
            }
            // Only the first iMajTick entries of aMajorTicks are read.
            for (int i = 0; i < iMajTick; i++)
            {
                double value = aMajorTicks[i];
                text = axisX.FormatAxisValue(value, tickFormatXFractional, tickFormatXBase, true);
                if (string.IsNullOrEmpty(text) == false)
                {
                    if (labelMaxLength < text.Length)
                    {
                        labelMaxLength = text.Length;
                    }
                    int labelHeight = (int)Math.Ceiling(RenderUtility3D.RectMaxExtent(measureString(text, font), axisX.m_dLabelsAngle, direction));
                    if (labelMaxHeight < labelHeight)
                    {
                        labelMaxHeight = labelHeight;
                    }
                    hasLabels = true;
                }
            }
            if (limitByHeight && hasLabels)
            {
                // Example: client width 800 with margins 60 and 20 leaves 722 pixels. With an
                // extent of 40, 18 labels fit, and 30 ticks give an interval of 30 / 18 + 1 = 2.
                int fitCount = (this.m_iClientSizeW - this.m_iMarginLeft - this.m_iMarginRight + 2) / labelMaxHeight;
                if (fitCount < 1)
                {
                    fitCount = 1;
                }
                // When every tick fits, the interval stays 1 and every tick is labelled.
                if (fitCount < iMajTick)
                {
                    interval = iMajTick / fitCount + 1;
                }
            }
            return interval;
        }

        /// <summary>
        /// Places an X axis title from its vertical and horizontal alignment settings, or from its
        /// dragged position. It records the title's value-space position, builds the text item with
        /// highlight colour, and appends shadow texts and then the title to list.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CreateXAxisTitleText(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis, ElvaRo.WPF.ChartingMVVM.Titles.AxisXTitle title, float axisPosition, ref System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list, bool includeBorder = false)
        {
            float titleY;
            Alignment vertical;
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                // Bottom puts the anchor distance + 1 pixels past axisPosition. With
                // includeBorder, an outer border moves it further by the border width.
                titleY = axisPosition + title.m_iDistanceFromAxis + 1f;
                vertical = Alignment.Far;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    titleY += (float)title.m_border.m_dWidth;
                }
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                // Center anchors on the axis itself.
                titleY = axisPosition;
                vertical = Alignment.Center;
            }
            else
            {
                // Any other vertical setting puts the anchor on the opposite side of the axis,
                // mirroring the bottom case.
                titleY = axisPosition - title.m_iDistanceFromAxis - 1f;
                vertical = Alignment.Near;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    titleY -= (float)title.m_border.m_dWidth;
                }
            }
            int x;
            Alignment horizontal;
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                // Left anchors one pixel inside the left margin with Far alignment. An outer
                // border moves it inward by the border width.
                x = this.m_viewXY.m_iMarginLeft + 1;
                horizontal = Alignment.Far;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    x += (int)title.m_border.m_dWidth;
                }
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // Center uses the midpoint of the plot span. Example: margins 60 and 20 in an 800
                // pixel client give (60 + 780) / 2 = 420.
                x = (this.m_viewXY.m_iMarginLeft + this.m_iClientSizeW - this.m_viewXY.m_iMarginRight) / 2;
                horizontal = Alignment.Center;
            }
            else
            {
                if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
                {
                    x = this.m_iClientSizeW - this.m_viewXY.m_iMarginRight - 1;
                    horizontal = Alignment.Near;
                    if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    {
                        x -= (int)title.m_border.m_dWidth;
                    }
                }
                else
                {
                    // Any other horizontal setting anchors at the coordinate mtyav gives for
                    // m_dAlignToValue.
                    x = (int)axis.mtyav(title.m_dAlignToValue, false, null);
                    horizontal = Alignment.Center;
                }
            }
            PointFloat location = new PointFloat(x, MathRoutines.RoundToInt(titleY));
            if (title.m_bDraggedByUser)
            {
                PointFloat pointFloat = this.GetFloatingTitleLocation(title, ref vertical, ref horizontal);
                location.X = pointFloat.X;
                location.Y = pointFloat.Y;
            }
            ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = title.m_axisX;
            ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = title.m_axisY;
            // Unbound titles use the view's first X axis and first Y axis to convert their
            // position into values.
            if (axisX == null)
            {
                axisX = ((this.m_viewXY.m_listXAxes == null) ? null : this.m_viewXY.m_listXAxes[0]);
            }
            if (axisY == null)
            {
                axisY = ((this.m_viewXY.m_listYAxes == null) ? null : this.m_viewXY.m_listYAxes[0]);
            }
            double valueX;
            // The X value is taken at the title's horizontal centre: location.X plus half of
            // m_rectDraw's width.
            axisX.muddw((int)(location.X + title.m_rectDraw.Width / 2f), out valueX, false);
            double valueY;
            axisY.CoordToValue(location.Y, out valueY);
            // GetFloatingTitleLocation reads this stored value position to place the title again
            // once it has been dragged.
            title.m_pointMouseMoveValuePosition = new PointDouble2D(valueX, valueY);
            // m_rectTextMeasured is passed by reference, so the item can write into the title's
            // own measured rectangle.
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(title, title, title.m_strTitleText, location.RDConv(), title.m_font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizontal, (global::ElvaRo.RenderingDefinitions.Alignment)vertical, title.m_dAngle, ref title.m_rectTextMeasured);
            // A title under the mouse gets the highlight colour unless its highlight mode is None.
            if (title == this.m_viewXY.m_mousedObject.Item && title.m_mouseHighlight != Highlight.None)
            {
                titleText.m_color = this.GetHighlightColor(title);
            }
            // Shadow texts are added before the title text, so they come first in the list.
            list.AddRange(title.m_shadow.CreateShadowTexts(titleText));
            list.Add(titleText);
            return titleText;
        }

        /// <summary>
        /// Places a Y axis title between top and bottom and to the side of x, in the same way as
        /// the X axis title. The text goes into list_yAxisTitles alone, and into list_isoTitles
        /// after its shadows.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CreateYAxisTitleText(ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis, ElvaRo.WPF.ChartingMVVM.Titles.AxisYTitle title, int x, float top, float bottom, ref System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list_isoTitles, ref System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list_yAxisTitles)
        {
            float y;
            Alignment vertical;
            if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                y = top;
                vertical = Alignment.Far;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                // Example: top 40 and bottom 340 give y = 190 with Center alignment.
                y = (top + bottom) / 2f;
                vertical = Alignment.Center;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                y = bottom;
                vertical = Alignment.Near;
            }
            else
            {
                // Any other vertical setting anchors at the coordinate of m_dAlignToValue on this
                // axis.
                y = axis.ValueToCoordNonDPI(title.m_dAlignToValue);
                vertical = Alignment.Center;
            }
            int titleX;
            Alignment horizontal;
            if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                // Left moves the anchor m_iDistanceFromAxis pixels left of x, and Right moves it
                // the same distance right.
                titleX = x - title.m_iDistanceFromAxis;
                horizontal = Alignment.Near;
            }
            else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                titleX = x;
                horizontal = Alignment.Center;
            }
            else
            {
                titleX = x + title.m_iDistanceFromAxis;
                horizontal = Alignment.Far;
            }
            PointFloat location = new PointFloat(titleX, MathRoutines.RoundToInt(y));
            if (title.m_bDraggedByUser)
            {
                PointFloat pointFloat = this.GetFloatingTitleLocation(title, ref vertical, ref horizontal);
                location.X = pointFloat.X;
                location.Y = pointFloat.Y;
            }
            ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = title.m_axisX;
            // The title's own axis is used for Y, so the fallback below applies only when axis is
            // null.
            ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = axis;
            if (axisX == null)
            {
                axisX = ((this.m_viewXY.m_listXAxes == null) ? null : this.m_viewXY.m_listXAxes[0]);
            }
            if (axisY == null)
            {
                axisY = ((this.m_viewXY.m_listYAxes == null) ? null : this.m_viewXY.m_listYAxes[0]);
            }
            double valueX;
            // Unlike the X axis title, the X value is taken at location.X with no half-width
            // shift.
            axisX.muddw((int)location.X, out valueX, false);
            double valueY;
            axisY.CoordToValue(location.Y, out valueY);
            title.m_pointMouseMoveValuePosition = new PointDouble2D(valueX, valueY);
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis, title, title.m_strTitleText, location.RDConv(), title.m_font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizontal, (global::ElvaRo.RenderingDefinitions.Alignment)vertical, title.m_dAngle, ref title.m_rectTextMeasured);
            list_yAxisTitles.Add(titleText);
            list_isoTitles.AddRange(title.m_shadow.CreateShadowTexts(titleText));
            list_isoTitles.Add(titleText);
            return titleText;
        }

        /// <summary>
        /// Starts from the drag start position plus the mouse offset. Once a value position is
        /// stored, Y follows that value on the Y axis. X is stored as a fraction of a margin when
        /// it lies in a margin, follows the value when the title belongs to a series, and otherwise
        /// stays at the dragged pixel.
        /// </summary>
        private PointFloat GetFloatingTitleLocation(ElvaRo.WPF.ChartingMVVM.Titles.BorderedFilledTitle title, ref Alignment vertical, ref Alignment horizontal)
        {
            PointFloat pointFloat = new PointFloat(title.m_iDragStartItemPositionX + title.m_iMouseMoveOffsetFromDownX, title.m_iDragStartItemPositionY + title.m_iMouseMoveOffsetFromDownY);
            // Vertical alignment is always Center for dragged titles.
            vertical = Alignment.Center;
            // With a NaN X value the raw drag point is kept, with no margin or half-width
            // adjustment.
            if (ChartTools.IsNaN(title.m_pointMouseMoveValuePosition.X) == false)
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = title.m_axisX;
                ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = title.m_axisY;
                bool boundToSeries = false;
                float left = title.m_iDragStartItemPositionX + title.m_iMouseMoveOffsetFromDownX;
                float top = title.m_iDragStartItemPositionY + title.m_iMouseMoveOffsetFromDownY;
                ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY serie = null;
                // A title owned by a series takes that series' axes and follows its X value.
                if (title.m_owner is ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY)
                {
                    serie = (title.m_owner as ElvaRo.WPF.ChartingMVVM.SeriesXY.SeriesBaseXY);
                    axisX = serie.m_axisX;
                    axisY = serie.m_axisY;
                    boundToSeries = true;
                }
                if (axisY != null)
                {
                    top = axisY.ValueToCoordNonDPI((double)title.m_pointMouseMoveValuePosition.Y);
                }
                // Example: top 150 in a 600 pixel client with a 100 pixel bottom margin gives 0.3.
                title._itemDragOffsetY0 = top / (float)(this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom);
                // This fallback affects only the series-bound branch, the only branch that reads
                // axisX.
                if (axisX == null && this.m_viewXY.m_listXAxes != null && 0 < this.m_viewXY.m_listXAxes.Count)
                {
                    axisX = this.m_viewXY.m_listXAxes[0];
                }
                title.amzcc = false;
                title.amzcd = false;
                if (left < (float)this.m_viewXY.m_iMarginLeft)
                {
                    // Example: left 30 with a 60 pixel left margin gives a fraction of 0.5 and an
                    // x of 30 - width/2. The fraction maps back to the same pixel, shifted by half
                    // the text width.
                    title._itemDragOffsetX0 = left / (float)this.m_viewXY.m_iMarginLeft;
                    title.amzcc = true;
                    pointFloat = new PointFloat(title._itemDragOffsetX0 * (float)this.m_viewXY.m_iMarginLeft - title.m_rectTextMeasured.Width / 2f, top);
                }
                else if ((float)(this.m_iClientSizeW - this.m_viewXY.m_iMarginRight) < left)
                {
                    // Example: client width 800, right margin 40 and left 780 give an offset of 20
                    // and a fraction of 0.5. The x is then 760 + 20 - width/2.
                    float offset = left - (float)this.m_iClientSizeW + (float)this.m_viewXY.m_iMarginRight;
                    title._itemDragOffsetX0 = offset / (float)this.m_viewXY.m_iMarginRight;
                    title.amzcd = true;
                    pointFloat = new PointFloat((float)this.m_iClientSizeW - (float)this.m_viewXY.m_iMarginRight + title._itemDragOffsetX0 * (float)this.m_viewXY.m_iMarginRight - title.m_rectTextMeasured.Width / 2f, top);
                }
                else if (boundToSeries)
                {
                    // The X coordinate comes from the stored X value, so the title moves with the
                    // series' axis range.
                    pointFloat = new PointFloat(axisX.mtyav((double)title.m_pointMouseMoveValuePosition.X, false, null) - title.m_rectTextMeasured.Width / 2f, top);
                }
                else
                {
                    pointFloat = new PointFloat(left - title.m_rectTextMeasured.Width / 2f, top);
                }
            }
            // A rotated title gets the half width back and is centred. An unrotated title keeps
            // the left-shifted x and uses Far alignment.
            if (title.m_dAngle % 360.0 != 0.0)
            {
                pointFloat.X += title.m_rectTextMeasured.Width / 2f;
                horizontal = Alignment.Center;
            }
            else
            {
                horizontal = Alignment.Far;
            }
            // anbyn and anbyo are added on every path, including the NaN case.
            pointFloat.X += title.anbyn;
            pointFloat.Y += title.anbyo;
            return pointFloat;
        }

        /// <summary>
        /// Writes each palette step's maximum value and colour to indexed effect parameters, then
        /// the step count, then commits. With halfTransparent, alpha is halved by integer division,
        /// so 255 becomes 127.
        /// </summary>
        private void SetPaletteShaderParameters(ElvaRo.WPF.ChartingMVVM.ValueRangePalette palette, bool halfTransparent)
        {
            int stepCount = 0;
            // A null m_listSteps counts as zero steps. rblhk is called when the counts differ, and
            // rblhf's count is read again afterwards.
            if (palette.rblhf.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
            {
                palette.rblhk();
            }
            int count = palette.rblhf.Count;
            for (int i = 0; i < count; i++)
            {
                // Each parameter name is built from a prefix, the step index and a shared suffix.
                this.m_rd.CurrentEffectSetValue(global::tastd.anfys(78302) + i.ToString() + global::tastd.anfys(78323), (float)palette.rblhf[i].m_dMaxValue);
                ColorRD color = palette.rblhf[i].m_color;
                if (halfTransparent)
                {
                    color = ColorRD.FromArgb(color.A / 2, (int)color.R, (int)color.G, (int)color.B);
                }
                this.m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::tastd.anfys(78333) + i.ToString() + global::tastd.anfys(78323), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
                stepCount++;
            }
            // stepCount ends equal to count. The values are committed only after the count has
            // been set.
            this.m_rd.CurrentEffectSetValue(global::tastd.anfys(78103), stepCount);
            this.m_rd.CurrentEffectCommitChanges();
        }

        /// <summary>
        /// Writes palette steps for a series' wireframe only when its wireframe type is
        /// WireframePalettedByValue. For any other type, nothing is written or committed, and the
        /// effect keeps its earlier values.
        /// </summary>
        private void SetWireframePaletteShaderParameters(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase series)
        {
            int stepCount = 0;
            bool usePalette = false;
            if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
            {
                usePalette = true;
            }
            if (usePalette)
            {
                // Unlike SetPaletteShaderParameters, this method neither checks rblhf against
                // m_listSteps nor changes alpha, and it uses its own parameter names.
                int count = series.m_palette.rblhf.Count;
                for (int i = 0; i < count; i++)
                {
                    this.m_rd.CurrentEffectSetValue(global::tastd.anfys(78088) + i.ToString() + global::tastd.anfys(78125), (float)series.m_palette.rblhf[i].m_dMaxValue);
                    this.m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::tastd.anfys(78127) + i.ToString() + global::tastd.anfys(78125), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_palette.rblhf[i].m_color));
                    stepCount++;
                }
                this.m_rd.CurrentEffectSetValue(global::tastd.anfys(78145), stepCount);
                this.m_rd.CurrentEffectCommitChanges();
            }
        }
    }

    #endregion
}
