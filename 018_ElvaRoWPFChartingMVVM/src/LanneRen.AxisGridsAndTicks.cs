/*
 * Draws the X-axis parts of an XY chart view and the mini scale of a Y axis, and provides helpers
 * that build Y-axis tick segments, filter point arrays to a coordinate range and pick a label step
 * so Y labels fit in the space they have. DrawXAxes walks the visible X axes, calls DrawXAxis once
 * per sub-window or strip, draws the returned label texts under clip rectangles it sets and then
 * clears, and draws the shared overlay texts only after every axis is done. DrawXGrid reuses
 * DrawXAxis with only grid rendering on, while the triggered grid methods build evenly spaced
 * vertical line geometry once, cache it on the axis and redraw it on later calls.
 * DrawYAxisMiniScale turns a preferred pixel size into rounded value ranges, sizes and places bars
 * and caps from the view margins and alignment, draws them, and appends its label texts to the
 * caller's list. The methods share the view's margins, the client size and fields cached on the
 * axes, which they both read and write.
 */
using SharpDX.Direct2D1;
using SharpDX.DirectWrite;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media.Animation;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Windows.Markup;
using System.Security;
using System.Drawing;
using SharpDX.Mathematics.Interop;

using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using SolidColorBrush = System.Windows.Media.SolidColorBrush;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using RectangleF = ElvaRo.RenderingDefinitions.RectangleRD;
using Geometry = SharpDX.Direct2D1.Geometry;



namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Class which represents LightningChart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods


        #region Private Methods

        /// <summary>
        /// Fills the two-point segment at points[pointIndex] and points[pointIndex + 1] for one
        /// Y-axis tick at value; both ends get the same rounded screen Y, so the segment is
        /// horizontal. With custom ticks enabled, the length comes from tickLengths[tickIndex] and
        /// the major tick style alignment decides where the segment sits between left and right;
        /// otherwise it spans left to right in full. The caller must size points so that pointIndex
        /// + 1 is a valid index. Example: left 10, right 30, length 8 and Center give X from 16 to
        /// 24.
        /// </summary>
        private static void FillTickSegment(int left, int right, double[] tickLengths, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis, float screenMin, float screenMax, PointFloat[] points, int pointIndex, double value, int tickIndex)
        {
            // Maps value onto the pixel span screenMin..screenMax and rounds it to an integer; the
            // second point copies this Y at the end of the method.
            points[pointIndex].Y = MathRoutines.RoundToInt(axis.ValueToCoordInternal(value, screenMin, screenMax));
            if (axis.m_bCustomTicksEnabled)
            {
                // Near anchors the tick at the right edge and runs it tickLength pixels to the
                // left; any alignment other than Near or Center falls to the last branch, which
                // anchors it at left.
                if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WPF.ChartingMVVM.Alignment.Near)
                {
                    points[pointIndex].X = right - (float)tickLengths[tickIndex];
                    points[(pointIndex + 1)].X = right;
                }
                else if (axis.m_majorTickStyle.m_enumAlignment == ElvaRo.WPF.ChartingMVVM.Alignment.Center)
                {
                    // Center splits the tick length evenly around the midpoint of left and right.
                    var centerX = (right + (float)left) / 2;
                    points[pointIndex].X = centerX - ((float)tickLengths[tickIndex] / 2);
                    points[(pointIndex + 1)].X = centerX + ((float)tickLengths[tickIndex] / 2);
                }
                else
                {
                    points[pointIndex].X = left;
                    points[(pointIndex + 1)].X = left + (float)tickLengths[tickIndex];
                }
            }
            else
            {
                // Without custom ticks the tickLengths array and tickIndex are not read; the tick
                // covers the full width.
                points[pointIndex].X = left;
                points[(pointIndex + 1)].X = right;
            }
            // Copying the rounded Y keeps both ends of the segment on the same pixel row.
            points[(pointIndex + 1)].Y = points[pointIndex].Y;
        }

        /// <summary>
        /// Returns a new array with only the points whose Y lies in [min, max], both ends included,
        /// keeping their original order. The bounds are swapped first if min is larger, so a caller
        /// can pass the pixel positions of an axis minimum and maximum in either order. An empty
        /// input or no match gives an empty array rather than null. Example: points with Y 5, 12
        /// and 20, min 15 and max 4 become the range 4..15, so the points at 5 and 12 are kept.
        /// </summary>
        private PointFloat[] FilterPointsByY(PointFloat[] points, float min, float max)
        {
            if (min > max)
            {
                float temp = max;
                max = min;
                min = temp;
            }

            // Allocates for the case where every point passes, then trims once at the end, so the
            // points are scanned in a single pass.
            PointFloat[] result = new PointFloat[points.Length];
            int count = points.Length;
            int resultCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (min <= points[i].Y && points[i].Y <= max)
                {
                    result[resultCount++] = points[i];
                }
            }
            // Shrinks the array to the number of points kept; the input array is not modified.
            Array.Resize(ref result, resultCount);
            return result;
        }

        /// <summary>
        /// Same as FilterPointsByY, but filters on X.
        /// </summary>
        private PointFloat[] FilterPointsByX(PointFloat[] points, float min, float max)
        {
            // As in the Y filter, reversed bounds are swapped so the range test works whichever
            // end is larger.
            if (min > max)
            {
                float temp = max;
                max = min;
                min = temp;
            }

            // Worst-case allocation of the full input length, trimmed after the scan.
            PointFloat[] result = new PointFloat[points.Length];
            int count = points.Length;
            int resultCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (min <= points[i].X && points[i].X <= max)
                {
                    result[resultCount++] = points[i];
                }
            }
            // Trimmed to the kept count; zero kept gives an empty array.
            Array.Resize(ref result, resultCount);
            return result;
        }

        /// <summary>
        /// Returns how many values to advance between drawn labels so that the labels fit in
        /// availableSpace. It formats and measures the label for max, for min and for each of the
        /// first valueCount values, keeps the longest string length and the tallest rotated text
        /// extent, and hands both back through the ref parameters. A non-empty max label overwrites
        /// both ref values outright; the min label and the loop only raise them, so the caller's
        /// starting values count only when the max label is empty. The step is then found from how
        /// many labels of that height fit.
        /// </summary>
        private int CalculateLabelStep(ElvaRo.WPF.ChartingMVVM.Axes.AxisBase axis, double min, double max, string customFormat, string format, double[] values, int valueCount, global::ElvaRo.RenderingDefinitions.SharedFont font,
            LightningChart.TextMeasureHandler measureText,
            float availableSpace, ref int maxTextLength, ref int maxTextHeight)
        {
            int step = 1;
            double value;
            string text;
            bool limitLabelCount = true;

            // The extent is measured along (0, 1), which gives the vertical height of the label
            // rectangle after rotation by m_dLabelsAngle; that height is what the fitting count
            // divides by.
            SharpDX.Vector2 direction = new SharpDX.Vector2(0, 1);

            // The range ends are measured with amxcp, while the loop below uses the measureText
            // delegate, so min and max count toward the sizes even when they are not among values.
            text = axis.FormatAxisValue(max, format, customFormat, true);
            if (!string.IsNullOrEmpty(text))
            {
                maxTextLength = text.Length;
                // Height is rounded up to whole pixels.
                maxTextHeight = (int)System.Math.Ceiling((double)RenderUtility3D.RectMaxExtent(amxcp(text, font), axis.m_dLabelsAngle, direction));
            }

            text = axis.FormatAxisValue(min, format, customFormat, true);
            if (!string.IsNullOrEmpty(text))
            {
                int _height = (int)(System.Math.Ceiling((double)RenderUtility3D.RectMaxExtent(amxcp(text, font), axis.m_dLabelsAngle, direction)));
                // Math.Max followed by the comparison leaves maxTextHeight at the larger of the
                // max and min label heights.
                int maxh = System.Math.Max(maxTextHeight, (int)(_height));
                if (maxTextHeight < maxh)
                {
                    maxTextHeight = maxh;
                }
                int textLength = text.Length;
                if (maxTextLength < textLength)
                {
                    maxTextLength = textLength;
                }
            }

            // Only the first valueCount entries of values are read; values may be longer than
            // that.
            for (int i = 0; i < valueCount; i++)
            {
                value = values[i];
                text = axis.FormatAxisValue(value, format, customFormat, true);
                if (!string.IsNullOrEmpty(text))
                {
                    if (maxTextLength < text.Length)
                    {
                        maxTextLength = text.Length;
                    }
                    int _height = (int)(System.Math.Ceiling((double)RenderUtility3D.RectMaxExtent(measureText.Invoke(text, font), axis.m_dLabelsAngle, direction)));
                    if (maxTextHeight < _height)
                    {
                        maxTextHeight = _height;
                    }
                }
            }

            // limitLabelCount is set to true above, so this block runs on every call.
            if (limitLabelCount)
            {
                // Labels that fit equal the truncated space plus two pixels, divided by the
                // tallest label height in integer division. Example: 100 px of space and 14 px
                // labels give 102 / 14 = 7; with 20 values the step becomes 20 / 7 + 1 = 3, so
                // every third value is labeled.
                int fittingCount = ((int)availableSpace + 2 /*spacing*/) / maxTextHeight;
                // At least one label is treated as fitting, so with 10 values and almost no space
                // the step is 11.
                if (fittingCount < 1)
                {
                    fittingCount = 1;
                }
                // When every value fits, the step stays at 1.
                if (fittingCount < valueCount)
                {
                    step = valueCount / fittingCount + 1;
                }
            }
            return step;
        }

        /// <summary>
        /// Draws the mini scale of yAxis: a vertical bar for a rounded Y value range and a
        /// horizontal bar for a rounded X value range, each with end caps and an optional label. It
        /// measures how much value the preferred pixel size spans on the first X axis and on yAxis,
        /// rounds each span to a user-friendly range allowing multiples of 2 and 5, and scales the
        /// preferred size by the ratio so the bar lengths match the rounded values. The ranges,
        /// formats and top-left values are stored on yAxis.m_miniScale; bars and label backgrounds
        /// are drawn at once, while label texts are appended to texts for the caller to draw.
        /// </summary>
        private void DrawYAxisMiniScale(ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis, float top, float bottom, int offsetX, int offsetY, ref System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts

            )
        {
            // Without an X axis there is nothing to measure the horizontal range against, so
            // nothing is drawn or stored.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
            {
                return;
            }

            var firstXAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
            // Only the first X axis of the view is used, both for the horizontal range and for the
            // X label units.
            ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis = firstXAxis;

            // anapi is called with the preferred width and zero height for the X axis, and zero
            // width and the preferred height for yAxis; the results are stored as the goal value
            // range in each direction.
            yAxis.m_miniScale.m_dXGoalValueRange = m_viewXY.anapi(xAxis, (int)yAxis.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1);
            yAxis.m_miniScale.m_dYGoalValueRange = m_viewXY.anapi(yAxis, 0, (int)yAxis.m_miniScale.m_preferredSize.m_dHeight, -1, -1);
            // A negative Y span is flipped to positive so the ratio and rounding below work on a
            // magnitude.
            if (yAxis.m_miniScale.m_dYGoalValueRange < 0)
            {
                yAxis.m_miniScale.m_dYGoalValueRange = -yAxis.m_miniScale.m_dYGoalValueRange;
            }

            // CalculateUserFriendlyScaleRange also returns, through the out argument, the number
            // format used later for the label text.
            yAxis.m_miniScale.m_dValueRangeX = Axes.AxisBase.CalculateUserFriendlyScaleRange(yAxis.m_miniScale.m_dXGoalValueRange,
                out yAxis.m_miniScale.m_strXValueFormat, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
            yAxis.m_miniScale.m_dValueRangeY = Axes.AxisBase.CalculateUserFriendlyScaleRange(yAxis.m_miniScale.m_dYGoalValueRange,
                out yAxis.m_miniScale.m_strYValueFormat, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);

            // Each bar length is the preferred size scaled by rounded range over goal range.
            // Example: a preferred width of 100 px spanning 37 units, if rounded to 50 units,
            // gives round(50 / 37 * 100) = 135 px.
            int scaleWidth = (int)System.Math.Round(yAxis.m_miniScale.m_dValueRangeX / yAxis.m_miniScale.m_dXGoalValueRange * yAxis.m_miniScale.m_preferredSize.m_dWidth);
            int scaleHeight = (int)System.Math.Round(yAxis.m_miniScale.m_dValueRangeY / yAxis.m_miniScale.m_dYGoalValueRange * yAxis.m_miniScale.m_preferredSize.m_dHeight);
            // Absolute values cover a negative X goal range, since only the Y goal range was made
            // positive above.
            if (scaleWidth < 0)
            {
                scaleWidth = -scaleWidth;
            }
            if (scaleHeight < 0)
            {
                scaleHeight = -scaleHeight;
            }

            // scaleX stays an integer pixel while scaleY is a float, because top and bottom arrive
            // as floats.
            int scaleX = 0;
            float scaleY = 0;
            // Horizontal placement uses the view's left and right margins, the client width and
            // the user offset; Right subtracts scaleWidth so the scale ends at the right margin.
            // If no alignment matches, scaleX stays 0 before the outer offset is added.
            if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                scaleX = m_viewXY.m_iMarginLeft + yAxis.m_miniScale.m_offset.m_iX;
            }
            else if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                // Example: left margin 50, right margin 30, client width 600, offset 0 and
                // scaleWidth 100 give (50 + 600 - 30) / 2 - 100 / 2 = 260.
                scaleX = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2 + yAxis.m_miniScale.m_offset.m_iX - scaleWidth / 2;
            }
            else if (yAxis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
            {
                scaleX = m_iClientSizeW - m_viewXY.m_iMarginRight + yAxis.m_miniScale.m_offset.m_iX - scaleWidth;
            }

            // Vertical placement works the same way between the top and bottom passed in by the
            // caller; Bottom subtracts scaleHeight so the scale ends at bottom.
            if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
            {
                scaleY = top + yAxis.m_miniScale.m_offset.m_iY;
            }
            else if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
            {
                scaleY = (top + bottom) / 2 + yAxis.m_miniScale.m_offset.m_iY - scaleHeight / 2;
            }
            else if (yAxis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
            {
                scaleY = bottom + yAxis.m_miniScale.m_offset.m_iY - scaleHeight;
            }

            // offsetX and offsetY shift the whole scale after alignment, so bars, caps and labels
            // all move together.
            scaleX += offsetX;
            scaleY += offsetY;

            // The top-left pixel is converted back to axis values and stored on the mini scale, X
            // through the first X axis and Y through yAxis.
            xAxis.muddw(scaleX, out yAxis.m_miniScale.m_dTopLeftX, false);
            yAxis.CoordToValue(scaleY, out yAxis.m_miniScale.m_dTopLeftY);

            // Lines are one pixel wide and caps reach capLength pixels past each side of a bar, so
            // a thickness of 4 gives capSize 4 + 2 * 2 = 8.
            int lineWidth = 1;   /* line width: 1 */
            int capLength = 2;
            int capSize = yAxis.m_miniScale.m_iThickness + 2 * capLength;

            if (yAxis.m_miniScale.m_bShowY)
            {
                // A logarithmic Y axis has no constant value per pixel, so the vertical bar and
                // its label are skipped and an information message is raised instead.
                if (yAxis.m_scaleType == ScaleType.Logarithmic)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this,
                        tastd.anfys(77838), "", false);
                }
                else
                {
                    // The vertical bar starts one line below scaleY to leave room for the top cap,
                    // and ends above the bottom cap; for Center direction one more line is taken
                    // off.
                    int barLength = scaleHeight - lineWidth;
                    if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        barLength -= lineWidth;
                    }

                    ElvaRo.RenderingDefinitions.RectangleRD rect1 =
                        new RenderingDefinitions.RectangleRD(
                            (int)scaleX, scaleY + lineWidth, yAxis.m_miniScale.m_iThickness, barLength);
                    m_rd.DrawRect(rect1, yAxis.m_miniScale.m_rdColor);
                    // rect2 is the top cap, centered horizontally on the bar by offsetting half of
                    // capSize minus half of the thickness.
                    ElvaRo.RenderingDefinitions.RectangleRD rect2 =
                        new RenderingDefinitions.RectangleRD((int)scaleX - capSize / 2 + yAxis.m_miniScale.m_iThickness / 2, scaleY,
                            capSize, lineWidth);
                    m_rd.DrawRect(rect2, yAxis.m_miniScale.m_rdColor);

                    // The bottom cap is widened to the full capSize when no X bar is drawn or the
                    // direction is Center; otherwise it is only capLength wide.
                    int bottomCapLength = capLength;
                    if (!yAxis.m_miniScale.m_bShowX || yAxis.m_miniScale.Direction == VerticalDirection.Center)
                    {
                        bottomCapLength = capSize;
                    }

                    ElvaRo.RenderingDefinitions.RectangleRD rect3 =
                        new RenderingDefinitions.RectangleRD((int)scaleX - capSize / 2 + yAxis.m_miniScale.m_iThickness / 2, scaleY + scaleHeight - lineWidth,
                            bottomCapLength, lineWidth);
                    m_rd.DrawRect(rect3, yAxis.m_miniScale.m_rdColor);

                    if (yAxis.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The label reads the rounded Y range in its format, a fixed separator
                        // string, then the units title of yAxis.
                        string yLabelString = yAxis.m_miniScale.m_dValueRangeY.ToString(yAxis.m_miniScale.m_strYValueFormat) + tastd.anfys(77902) + yAxis.m_units.m_strTitleText;
                        Alignment yLabelVertAlign = Alignment.Center;
                        Alignment yLabelHorizAlign = Alignment.Near;
                        // The Y label anchor sits m_iDistance pixels left of the bar, with Near as
                        // its horizontal text alignment.
                        int yLabelX = (int)scaleX - yAxis.m_miniScale.m_labelY.m_iDistance;
                        float yLabelY = 0;
                        // The label alignment maps inversely onto the text alignment: Near anchors
                        // at the top of the bar with Far text alignment, Far anchors at the bottom
                        // with Near, and Center anchors at mid-height. Example: scaleY 100 and
                        // scaleHeight 60 with Center put the anchor at Y 130.
                        if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            yLabelVertAlign = Alignment.Far;
                            yLabelY = scaleY;
                        }
                        else if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            yLabelVertAlign = Alignment.Center;
                            yLabelY = scaleY + scaleHeight / 2;
                        }
                        else if (yAxis.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            yLabelVertAlign = Alignment.Near;
                            yLabelY = scaleY + scaleHeight;
                        }
                        var yLabelFont = yAxis.m_miniScale.m_labelY.m_font;

                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem yLabelItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(yAxis.m_miniScale.m_labelY,
                            null,
                            yLabelString,
                            new global::ElvaRo.RenderingDefinitions.PointFloat(yLabelX, yLabelY),
                            yLabelFont,
                            yAxis.m_miniScale.m_labelY.m_color,
                            (global::ElvaRo.RenderingDefinitions.Alignment)yLabelHorizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)yLabelVertAlign,
                            yAxis.m_miniScale.m_labelY.m_dAngle,
                            ref yAxis.m_miniScale.m_labelY.m_rectTextMeasured);
                        // Shadow copies go into the list before the label itself, so they come
                        // earlier in the batch.
                        texts.AddRange(yAxis.m_miniScale.m_labelY.m_shadow.CreateShadowTexts(yLabelItem));
                        texts.Add(yLabelItem);

                        // The measured rectangle is refreshed after the item is built; this fresh
                        // value sizes the background rectangle below.
                        yAxis.m_miniScale.m_labelY.m_rectTextMeasured = amxcp(yLabelString, yLabelFont);

                        // The background rectangle is centered on the label position from
                        // GetLabelPosition, sized to the measured text, and painted rotated by the
                        // label angle with the label's fill and border.
                        ElvaRo.RenderingDefinitions.PointFloat yLabelCenter = GetLabelPosition(yLabelItem, amxcp);
                        ElvaRo.RenderingDefinitions.RectangleRD yLabelRect = new RenderingDefinitions.RectangleRD(
                            yLabelCenter.X - yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Width / 2,
                            yLabelCenter.Y - yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Height / 2,
                            yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Width,
                            yAxis.m_miniScale.m_labelY.m_rectTextMeasured.Height);
                        m_PaintRectangle(yLabelRect, new ElvaRo.WPF.ChartingMVVM.PointFloat(.5f, .5f),
                            yAxis.m_miniScale.m_labelY.m_fill,
                            false,
                            ElvaRo.RenderingDefinitions.RectangleRD.Empty,
                            yAxis.m_miniScale.m_labelY.m_dAngle,
                            yAxis.m_miniScale.m_labelY.m_border.m_style,
                            (float)yAxis.m_miniScale.m_labelY.m_border.m_dWidth,
                            yAxis.m_miniScale.m_labelY.m_border.m_color1,
                            yAxis.m_miniScale.m_labelY.m_border.m_color2,
                            false);
                    }
                }
            }

            if (yAxis.m_miniScale.m_bShowX)
            {
                // The same logarithmic rule applies to the first X axis: the horizontal bar and
                // its label are skipped and a message is raised.
                if (xAxis.m_scaleType == ElvaRo.WPF.ChartingMVVM.ScaleType.Logarithmic)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this,
                        tastd.anfys(77896), "", false);
                }
                else
                {
                    // barY is the top of the horizontal bar. It stays at the top of the scale
                    // unless the direction is Up, which moves it to the bottom edge, or Center
                    // with the Y bar shown, which moves it to mid-height and drops the start cap.
                    float barY = scaleY;
                    bool drawStartCap = true;

                    if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Center && yAxis.m_miniScale.m_bShowY)
                    {
                        barY = scaleY + scaleHeight / 2 - yAxis.m_miniScale.m_iThickness / 2;
                        drawStartCap = false;
                    }
                    else if (yAxis.m_miniScale.m_enumDirection == VerticalDirection.Up)
                    {
                        barY = scaleY + scaleHeight - yAxis.m_miniScale.m_iThickness;
                    }

                    // With the Y bar shown, the X bar starts right after the Y bar's thickness and
                    // ends one line before the end cap. Example: width 135 and thickness 4 give
                    // 135 - 4 - 1 = 130.
                    int xBarLength = scaleWidth - yAxis.m_miniScale.m_iThickness - lineWidth;
                    int barX = (int)(scaleX + yAxis.m_miniScale.m_iThickness);
                    float startCapY = scaleY + scaleHeight;
                    int startCapHeight = capLength;

                    // Without a Y bar, the X bar spans the width less one line at each end, and
                    // the start cap becomes a full capSize cap centered on the bar.
                    if (!yAxis.m_miniScale.m_bShowY)
                    {
                        barX = (int)scaleX + lineWidth;
                        xBarLength = scaleWidth - 2 * lineWidth;
                        startCapY = barY - capSize / 2 + yAxis.m_miniScale.m_iThickness / 2;
                        startCapHeight = capSize;
                    }

                    ElvaRo.RenderingDefinitions.RectangleRD rect =
                        new RenderingDefinitions.RectangleRD(
                            barX, barY, xBarLength, yAxis.m_miniScale.m_iThickness);
                    m_rd.DrawRect(rect, yAxis.m_miniScale.m_rdColor);
                    ElvaRo.RenderingDefinitions.RectangleRD rect1;
                    // The start cap at scaleX is skipped in the centered layout, where the X bar
                    // crosses the Y bar.
                    if (drawStartCap)
                    {
                        rect1 = new RenderingDefinitions.RectangleRD(
                                (int)scaleX, startCapY, lineWidth, startCapHeight);
                        m_rd.DrawRect(rect1, yAxis.m_miniScale.m_rdColor);
                    }
                    // The end cap at the right edge is drawn in every layout, centered on the
                    // bar's thickness.
                    rect1 = new RenderingDefinitions.RectangleRD(
                            (int)scaleX + scaleWidth - lineWidth,
                            barY - capSize / 2 + yAxis.m_miniScale.m_iThickness / 2,
                            lineWidth, capSize);
                    m_rd.DrawRect(rect1, yAxis.m_miniScale.m_rdColor);

                    if (yAxis.m_miniScale.m_labelX.m_bVisible)
                    {
                        // The text is the rounded X range, the same separator and the first X axis
                        // units title, centered horizontally over the bar; the label's own
                        // alignment is passed on as the vertical text alignment.
                        string xLabelString = yAxis.m_miniScale.m_dValueRangeX.ToString(yAxis.m_miniScale.m_strXValueFormat) + tastd.anfys(77902) + xAxis.m_units.m_strTitleText;
                        Alignment xLabelVertAlign = yAxis.m_miniScale.m_labelX.m_enumAlign;
                        Alignment xLabelHorizAlign = Alignment.Center;
                        int xLabelX = (int)((int)scaleX + scaleWidth / 2);
                        float xLabelY = 0;
                        // Near puts the anchor m_iDistance above the bar, Far the same distance
                        // below its bottom edge, and Center on the bar's middle.
                        if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            xLabelY = barY - yAxis.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            xLabelY = barY + yAxis.m_miniScale.m_iThickness / 2;
                        }
                        else if (yAxis.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            xLabelY = barY + yAxis.m_miniScale.m_iThickness + yAxis.m_miniScale.m_labelX.m_iDistance;
                        }

                        var xLabelFont = yAxis.m_miniScale.m_labelX.m_font;

                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem xLabelItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(yAxis.m_miniScale.m_labelX,
                            null,
                            xLabelString,
                            new global::ElvaRo.RenderingDefinitions.PointFloat(xLabelX, xLabelY),
                            xLabelFont,
                            yAxis.m_miniScale.m_labelX.m_color,
                            (global::ElvaRo.RenderingDefinitions.Alignment)xLabelHorizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)xLabelVertAlign,
                            yAxis.m_miniScale.m_labelX.m_dAngle,
                            ref yAxis.m_miniScale.m_labelX.m_rectTextMeasured);
                        texts.AddRange(yAxis.m_miniScale.m_labelX.m_shadow.CreateShadowTexts
                            (xLabelItem));
                        texts.Add(xLabelItem);

                        // As for the Y label, the measured size is refreshed before the background
                        // rectangle is computed from it.
                        yAxis.m_miniScale.m_labelX.m_rectTextMeasured = amxcp(xLabelString, xLabelFont);

                        ElvaRo.RenderingDefinitions.PointFloat xLabelCenter = GetLabelPosition(xLabelItem, amxcp);
                        ElvaRo.RenderingDefinitions.RectangleRD xLabelRect = new RenderingDefinitions.RectangleRD(
                            xLabelCenter.X - yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Width / 2,
                            xLabelCenter.Y - yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Height / 2,
                            yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Width,
                            yAxis.m_miniScale.m_labelX.m_rectTextMeasured.Height);
                        m_PaintRectangle(xLabelRect, new ElvaRo.WPF.ChartingMVVM.PointFloat(.5f, .5f),
                            yAxis.m_miniScale.m_labelX.m_fill,
                            false,
                            ElvaRo.RenderingDefinitions.RectangleRD.Empty,
                            yAxis.m_miniScale.m_labelX.m_dAngle,
                            yAxis.m_miniScale.m_labelX.m_border.m_style,
                            (float)yAxis.m_miniScale.m_labelX.m_border.m_dWidth,
                            yAxis.m_miniScale.m_labelX.m_border.m_color1,
                            yAxis.m_miniScale.m_labelX.m_border.m_color2,
                            false);
                    }
                }
            }
        }

        /// <summary>
        /// Renders grid lines over the full diagram (including data area).
        /// </summary>
        /// <param name="strip">Strip or empty, the context in which grids are rendered.</param>
        private void DrawXGrid(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis, int subWindowIndex, int subWindowCount,
            double min, double max,
            int startIndex,
            tasqq strip)
        {
            // Nothing is drawn when the major grid is absent or hidden.
            if (null == axis.m_majorGrid || !axis.m_majorGrid.m_bVisible)
            {
                return;
            }

            // Only grid rendering is on; labels and the axis line are off, and the text lists are
            // passed in as null and are not read afterwards in this method.
            bool renderLabels = false;
            bool renderGrid = true;

            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> items = null;
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> overlayItems = null;
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelItems = null;

            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);

            // The grid spans from the view's top margin down through the height of the rounded
            // graph rectangle, for the value range min..max.
            DrawXAxis(
                axis,
                subWindowIndex,
                subWindowCount,
                m_viewXY.m_iMarginTop,
                m_viewXY.m_drawRoundGraphRect.Height,
                startIndex,
                min,
                max,
                false,
                false,
                renderLabels,
                renderGrid,
                false,
                ref items,
                ref overlayItems,
                ref labelItems,
                strip
                
                );
            // The axis geometries anfhs and anfhu are released after each strip with non-negative
            // ScaleBreakIndex. Nothing is released when strip is null.
            if (strip!=null && 0 <= strip.ScaleBreakIndex)
            {
                if (null != axis.m_ddMajorGrid0)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref axis.m_ddMajorGrid0);
                }
                if (null != axis.m_ddMajorGrid1)
                {
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref axis.m_ddMajorGrid1);
                }
            }
        }

        /// <summary>
        /// Draws evenly spaced vertical minor grid lines across the plot width for a triggered X
        /// axis. The line count is major divisions times minor divisions plus one; the geometry is
        /// built only while m_oBmp_GridX_Minor is null and then cached there, so later calls just
        /// redraw it. When the axis has visible-range strips, each strip rectangle goes to the
        /// stencil before the grid is drawn.
        /// </summary>
        private void DrawTriggeredMinorGrid(Axes.AxisX axis)
        {
            if (null == axis.m_triggering.m_oBmp_GridX_Minor)
            {
                // Example: 10 major and 5 minor divisions give 10 * 5 + 1 = 51 lines.
                int lineCount = (int)(axis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * axis.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;
                // if only one line, not needed
                if (lineCount < 2)
                {
                    return;
                }

                int pointCount = lineCount * 2;
                PointFloat[] points = new PointFloat[pointCount];
                float left = m_viewXY.m_iMarginLeft;
                float x;
                // Spacing splits the width between the margins into lineCount - 1 gaps, so the
                // first line sits on the left margin and the last on the right margin. Example:
                // client width 600, margins 50 and 50 and 51 lines give 500 / 50 = 10 px.
                float spacing = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(lineCount - 1);
                // Each line uses two consecutive points with the same X; only X is filled in, and
                // the points and grid options go to CreateLines to form the lines.
                for (int i = 0; i < pointCount; i += 2)
                {
                    // spacing * i / 2 maps point index i to line index i / 2, so points 0 and 1
                    // share the left margin.
                    x = left + spacing * i / 2;
                    points[i].X = x;
                    points[i + 1].X = x;
                }

                // The lines are built solid, one pixel wide and without antialiasing, in the minor
                // grid color.
                m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_triggering.m_oBmp_GridX_Minor, CreateLines(points, true,
                    axis.m_triggering.m_staticXGridMinorOptions).ToRenderingType(),
                    true, 1, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                    axis.m_triggering.m_staticXGridMinorOptions.m_color.ToArgb(),
                    global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
            }

            bool stripsRendered = false;
            // Each strip's rectangle is drawn as a stencil before the cached grid, and the stencil
            // is disabled after the grid draw only when at least one strip was used.
            if (null != axis.m_drawingSettings.ListVisibleRangePage0 && 0 < axis.m_drawingSettings.ListVisibleRangePage0.Count)
            {
                stripsRendered = true;
                //////////////////// render all strip lines ////////////////////
                foreach (tasqq strip in axis.m_drawingSettings.ListVisibleRangePage0)
                {
                    global::ElvaRo.RenderingEngine.DrawData geometry = m_rd.MakeRectangleRotatedDrawData(strip.DrawRectangle, 0, new ColorRD(255, 255, 255, 255));
                    m_rd.DrawDataAsStencil(geometry);
                    // The strip rectangle geometry is disposed right after use; only the grid
                    // lines stay cached.
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref geometry);
                }
            }

            // This line is reached only when the cache existed or was just built, since fewer than
            // two lines return early.
            m_rd.DrawWithDrawData(axis.m_triggering.m_oBmp_GridX_Minor);
            if (stripsRendered)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Same as DrawTriggeredMinorGrid for the major grid, with divCount + 1 lines cached in amzso. For example,
        /// 10 divisions give 11 lines and 22 points.
        /// </summary>
        private void DrawTriggeredMajorGrid(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis)
        {
            // Unlike the minor grid, the major grid applies no strip stencil and is drawn across
            // the full plot width.
            if (null == axis.m_triggering.m_oBmp_GridX_Major)
            {
                int lineCount = (int)axis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
                // if only one line, not needed
                if (lineCount < 2)
                {
                    return;
                }
                int pointCount = lineCount * 2;
                PointFloat[] points = new PointFloat[pointCount];
                float left = m_viewXY.m_iMarginLeft;
                float x;
                float spacing = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) /
                              (float)(lineCount - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    x = left + spacing * i / 2;
                    points[i].X = x;
                    points[i + 1].X = x;
                }

                m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_triggering.m_oBmp_GridX_Major, CreateLines(points, true,
                    axis.m_triggering.m_staticXGridMajorOptions).ToRenderingType(),
                    true, 1, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                    axis.m_triggering.m_staticXGridMajorOptions.m_color.ToArgb(),
                    global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
            }


            m_rd.DrawWithDrawData(axis.m_triggering.m_oBmp_GridX_Major);
        }

        /// <summary>
        /// Draws axis lines, ticks and labels with the grid off for each visible X axis at its
        /// position in m_aXAxisPosition, and rebuilds m_viewXY.m_listMousedXAxisTitles from the
        /// label items DrawXAxis reports. Sweeping axes are drawn in one or two clipped passes
        /// depending on where the scroll position lies; other axes are drawn once per visible-range
        /// strip, or once over the full range when there are no strips. Axis texts are drawn per
        /// axis, overlay texts once at the end, and when m_bRestoreXAxisProperties is set each axis
        /// gets saved alignment and label settings back after it is drawn.
        /// </summary>
        private void DrawXAxes()
        {
            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);

            bool renderLabels = true;
            bool renderGrid = false;
            bool renderAxisLine = true;

            // Cleared first so the moused title list holds only items gathered in this pass.
            m_viewXY.m_listMousedXAxisTitles.Clear();
            // overlayItems and firstLabelItems collect items from every axis and are disposed at
            // the end; labelItems is shared too but is only copied into the moused title list
            // here.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> overlayItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> firstLabelItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

            // Separate counters index the saved title, units and tick lists, which advance only
            // for axes that have those sub-objects, while the label position and alignment lists
            // are indexed by the axis position i.
            int titleIndex = 0;
            int unitsIndex = 0;
            int majorTickIndex = 0;
            int minorTickIndex = 0;

            for (int i = 0; i < m_iVisibleXAxisCount; i++)
            {
                Axes.AxisX xAxis = m_listVisibleXAxes[i];
                float position = m_aXAxisPosition[i];

                if (null != xAxis)
                {
                    xAxis.SetSubNodeOwners(m_viewXY);
                }

                bool isActive = xAxis.AllowMouseScaling(m_viewXY);

                // In sweeping mode, with range = maximum - minimum and gap = gap percent of range,
                // m stays 1 while the scroll position is at most maximum - gap and becomes 2 past
                // it. Example: minimum 0, maximum 100 and 10 percent give a gap of 10, so scroll
                // position 95 selects two sub-windows.
                if (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    int m = 1;

                    double range = xAxis.m_dMaximum - xAxis.m_dMinimum;
                    double gap = xAxis.m_dSweepingGapPercents * range / 100;
                    if (xAxis.m_dScrollPos > xAxis.m_dMaximum - gap)
                    {
                        m = 2;
                    }

                    // first sub win (except the ending pt)
                    if (1 == m)
                    {
                        // Single sub-window: the axis is drawn over its full minimum..maximum
                        // without a clip and its texts are drawn at once.
                        m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

                        List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> lst1 = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                        DrawXAxis(
                            xAxis,
                            0,
                            m,
                            position,
                            m_viewXY.m_drawRoundGraphRect.Height,
                            0,
                            xAxis.m_dMinimum, xAxis.m_dMaximum,
                            renderAxisLine, isActive, renderLabels, renderGrid, true,
                            ref lst1,
                            ref overlayItems,
                            ref firstLabelItems,
                            null
                            
                            );

                        if (0 < lst1.Count)
                        {
                            m_rd.DrawRotatedStringBatch(lst1, false);
                        }

                        if (0 < firstLabelItems.Count)
                        {
                            m_viewXY.m_listMousedXAxisTitles.AddRange(firstLabelItems);
                        }

                        // lst1's items are disposed after drawing; firstLabelItems survive until
                        // the end of the method.
                        ExtensionsClass.DisposeAllAndClear(lst1);
                    }

                        // 2nd subwin (contains the ending pt)
                    else
                    {
                        // gapStart is scroll position minus one range plus the gap, in the axis's
                        // own minimum..maximum frame; the first pass is clipped to start or end at
                        // its pixel. Example: scroll 95, range 100 and gap 10 give 5.
                        double gapStart = xAxis.m_dScrollPos - range + gap;
                        // gapWidth is the gap turned into pixels across the plot width. Example: a
                        // 500 px plot and 10 percent give 50 px.
                        int gapWidth = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * xAxis.m_dSweepingGapPercents / 100);

                        RectangleF rctdata = m_viewXY.m_drawRoundGraphRect;

                        // For a reversed axis the first clip runs from one pixel left of the graph
                        // to gapStart's pixel; otherwise it runs from gapStart's pixel to one past
                        // the right margin.
                        if (xAxis.m_bReversed)
                        {
                            xAxis.mudcp.X = rctdata.X - 1;
                            xAxis.mudcp.Width = MathRoutines.RoundToInt(xAxis.mtyav(gapStart, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            xAxis.mudcp.X = MathRoutines.RoundToInt(xAxis.mtyav(gapStart, false, null));
                            xAxis.mudcp.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - xAxis.mudcp.X + 1;
                        }

                        // A first clip with no positive width lies outside the plot, so the first
                        // pass is skipped.
                        if (xAxis.mudcp.Width > 0)
                        {
                            xAxis.mudcp.Y = 0;
                            xAxis.mudcp.Height = m_iClientSizeH;
                            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> lst = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                            m_rd.SetClipRect(xAxis.mudcp);
                            DrawXAxis(
                                xAxis,
                                0,
                                m,
                                position,
                                m_viewXY.m_drawRoundGraphRect.Height,
                                0,
                                xAxis.m_dMinimum, xAxis.m_dMaximum,
                                renderAxisLine, isActive, renderLabels, renderGrid, true,
                                ref lst,
                                ref overlayItems,
                                ref firstLabelItems,
                                null
                                );

                            // Texts are drawn under a widened clip that reaches the left edge of
                            // the control for reversed axes and the right edge otherwise; mudcp's
                            // X and width are restored afterwards because the rectangle stays
                            // stored on the axis.
                            if (0 < lst.Count)
                            {
                                int width = (int)xAxis.mudcp.Width;
                                int x = (int)xAxis.mudcp.X;
                                if (xAxis.m_bReversed)
                                {
                                    xAxis.mudcp.Width = m_viewXY.m_iMarginLeft + width;
                                    xAxis.mudcp.X = 0;
                                }
                                else
                                {
                                    xAxis.mudcp.Width = m_iClientSizeW - x;
                                }
                                m_rd.SetClipRect(xAxis.mudcp);
                                m_rd.DrawRotatedStringBatch(lst, false);

                                xAxis.mudcp.X = x;
                                xAxis.mudcp.Width = width;
                            }
                            if (0 < firstLabelItems.Count)
                            {
                                m_viewXY.m_listMousedXAxisTitles.AddRange(firstLabelItems);
                            }

                            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(lst);
                        }

                        // The second clip, mudcq, is bounded by gapEnd, the pixel of scroll
                        // position minus one range. If that region plus gapWidth would pass the
                        // plot edge, the width is capped at the plot width minus gapWidth and
                        // gapClipped is set, which later stops the text clip from being widened.
                        bool gapClipped = false;

                        if (xAxis.m_bReversed)
                        {
                            int gapEnd = MathRoutines.RoundToInt(xAxis.mtyav(xAxis.m_dScrollPos - range, false, null));
                            xAxis.mudcq.X = gapEnd;
                            if (gapEnd - gapWidth < rctdata.Left)
                            {
                                xAxis.mudcq.Width = rctdata.Right - rctdata.Left - gapWidth;
                                gapClipped = true;
                            }
                            else
                            {
                                xAxis.mudcq.Width = rctdata.Right - gapEnd;
                            }
                        }
                        else
                        {
                            int gapEnd = MathRoutines.RoundToInt(xAxis.mtyav(xAxis.m_dScrollPos - range, false, null));
                            if (gapEnd + gapWidth > m_iClientSizeW - m_viewXY.m_iMarginRight)
                            {
                                xAxis.mudcq.Width = m_iClientSizeW - gapWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                gapClipped = true;
                            }
                            else
                            {
                                xAxis.mudcq.X = rctdata.X - 1;
                                xAxis.mudcq.Width = gapEnd - xAxis.mudcq.X;
                            }
                        }

                        if (xAxis.mudcq.Width > 0)
                        {
                            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> lst = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                            xAxis.mudcq.Y = 0;
                            xAxis.mudcq.Height = m_iClientSizeH;
                            xAxis.mudcs = 0;

                            m_rd.SetClipRect(xAxis.mudcq);
                            // Sub-window 1 of 2 is drawn with minimum and maximum both raised by
                            // one range, so its values run one full range above the first pass.
                            DrawXAxis(
                                xAxis,
                                1,
                                m,
                                position,
                                m_viewXY.m_drawRoundGraphRect.Height,
                                0,
                                xAxis.m_dMinimum + range, xAxis.m_dMaximum + range,
                                renderAxisLine, isActive, renderLabels, renderGrid, true,
                                ref lst,
                                ref overlayItems,
                                ref labelItems,
                                null
                            
                                );

                            // The text clip is widened as in the first pass, mirrored: reversed
                            // axes reach the right edge and others the left edge, and neither
                            // happens when the gap was clipped.
                            if (0 < lst.Count)
                            {
                                int width = (int)xAxis.mudcq.Width;
                                int x = (int)xAxis.mudcq.X;

                                if (xAxis.m_bReversed)
                                {
                                    if (!gapClipped)
                                    {
                                        xAxis.mudcq.Width = m_iClientSizeW - x;
                                    }
                                }
                                else
                                {
                                    if (!gapClipped)
                                    {
                                        xAxis.mudcq.X = 0;
                                        xAxis.mudcq.Width = m_viewXY.m_iMarginLeft + width;
                                    }
                                }

                                m_rd.SetClipRect(xAxis.mudcq);
                                m_rd.DrawRotatedStringBatch(lst, false);

                                xAxis.mudcq.X = x;
                                xAxis.mudcq.Width = width;
                            }
                            if (0 < labelItems.Count)
                            {
                                m_viewXY.m_listMousedXAxisTitles.AddRange(labelItems);
                            }

                            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

                            ExtensionsClass.DisposeAllAndClear(lst);
                        }
                    }
                }
                else
                {
                    // Non-sweeping axes use the inner graph rectangle as mudcp and are drawn
                    // without a clip.
                    xAxis.mudcp = m_viewXY.m_drawRoundGraphRectInside;

                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> items = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                    m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

                    // With strips, DrawXAxis runs once per strip over that strip's own minimum and
                    // maximum, with mudcr set to the strip index first; all strips add to the same
                    // items list, drawn together afterwards.
                    if (null != xAxis.m_drawingSettings.ListVisibleRangePage0 && 0 < xAxis.m_drawingSettings.ListVisibleRangePage0.Count)
                    {
                        for (int j = 0; j < xAxis.m_drawingSettings.ListVisibleRangePage0.Count; j++)
                        {
                            tasqq strip = xAxis.m_drawingSettings.ListVisibleRangePage0[j];

                            xAxis.mudcr = j;
                            DrawXAxis(
                                xAxis,
                                0, 1,
                                position,
                                m_viewXY.m_drawRoundGraphRect.Height,
                                0,
                                strip.Minimum, strip.Maximum,
                                renderAxisLine, isActive,
                                renderLabels,
                                renderGrid, true,
                                ref items,
                                ref overlayItems,
                                ref labelItems,
                                strip
                            
                            );
                        }

                        float breakStartPos;
                        float breakEndPos;
                        ElvaRo.WPF.ChartingMVVM.Axes.ScaleBreak firstBreak;
                        ElvaRo.WPF.ChartingMVVM.Axes.ScaleBreak secondBreak;

                        breakStartPos = breakEndPos = 0;
                        firstBreak = secondBreak = null;
                        // mudei fills the first and second scale breaks and their positions
                        // through ref; only the first break's gap is rendered, and only when its
                        // style is not None.
                        xAxis.mudei(ref firstBreak, ref secondBreak, ref breakStartPos, ref breakEndPos);

                        if (null != firstBreak && firstBreak.m_style != AxisRangeGapStyle.None)
                        {
                            RenderScaleBreakGap(xAxis, null, firstBreak);
                        }
                    }
                    else
                    {
                        DrawXAxis(
                            xAxis,
                            0, 1,
                            position,
                            m_viewXY.m_drawRoundGraphRect.Height,
                            0,
                            xAxis.m_dMinimum, xAxis.m_dMaximum,
                            renderAxisLine, isActive,
                            renderLabels,
                            renderGrid, true,
                            ref items,
                            ref overlayItems,
                            ref labelItems,
                            null
                            
                            );
                    }
                    if (0 < items.Count)
                    {
                        m_rd.DrawRotatedStringBatch(items, false);
                    }

                    if (0 < labelItems.Count)
                    {
                        m_viewXY.m_listMousedXAxisTitles.AddRange(labelItems);
                    }

                    ExtensionsClass.DisposeAllAndClear(items);
                }
                // Settings saved in the original lists replace the values that were in place while
                // this axis was drawn.
                if (m_bRestoreXAxisProperties)
                {
                    if (null != xAxis.m_title && 0 != m_listXAxisOriginalTitleVerticalAligns.Count)
                    {
                        xAxis.m_title.m_enumVertAlign = m_listXAxisOriginalTitleVerticalAligns[titleIndex++];
                    }
                    if (null != xAxis.m_units && 0 != m_listXAxisOriginalUnitsVerticalAligns.Count)
                    {
                        xAxis.m_units.m_enumVertAlign = m_listXAxisOriginalUnitsVerticalAligns[unitsIndex++];
                    }
                    xAxis.m_enumLabelsPos = m_listXAxisOriginalLabelPos[i];
                    xAxis.m_enumAlignment = m_listXAxisOriginalVerticalAligns[i];
                    if (null != xAxis.m_majorTickStyle && 0 != m_listXAxisOriginalMajorTickStyleAlingments.Count)
                    {
                        xAxis.m_majorTickStyle.m_enumAlignment = m_listXAxisOriginalMajorTickStyleAlingments[majorTickIndex++];
                    }
                    if (null != xAxis.m_minorTickStyle && 0 != m_listXAxisOriginalMinorTickStyleAlingments.Count)
                    {
                        xAxis.m_minorTickStyle.m_enumAlignment = m_listXAxisOriginalMinorTickStyleAlingments[minorTickIndex++];
                    }
                }
            }

            // The current clip is saved so the overlay texts can be drawn unclipped and the
            // previous clip put back afterwards.
            var previousClip = m_rd.GetClipRect();

            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

            if (0 < overlayItems.Count)
            {
                m_rd.DrawRotatedStringBatch(overlayItems, false);
            }

            // Overlay and first label items are disposed only here, after all axes, because every
            // axis appends to these shared lists.
            foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in overlayItems)
            {
                item.Dispose();
            }

            foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in firstLabelItems)
            {
                item.Dispose();
            }

            m_rd.SetClipRect(previousClip);
        }
        #endregion Private Methods
        #endregion Methods
    }
}
