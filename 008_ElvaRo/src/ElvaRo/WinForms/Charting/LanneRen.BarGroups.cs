/*
 * Computes where horizontal bars go and adds touch and rendering-device helpers for the chart
 * control. Bar data moves in three steps. First, BuildBarGroups or BuildBarGroupsInRange sorts
 * series values into BarGroup objects, by value index or by location; each group sums bar
 * thicknesses into LastIndex and absolute deviations from the base level into Width. Next,
 * SetBarGroupCentersY sets each group's centre, FirstIndex, along Y and returns a group width.
 * Finally, LayoutHorizontalBarGroups reads those fields and appends per-bar rectangles, values and
 * series value indices to each series' nauan lists, for overlap, stacked or stretch-to-sum
 * display. The touch methods pan or zoom the XY, 3D, polar or Smith view using touch-centre and
 * touch-point fields kept between calls, and the remaining members query, recreate or configure
 * the rendering device and write captured frames to a stream.
 */
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Bar_Series

		/// <summary>
		/// Works group by group and, for each bar, appends one rectangle to fbhix, one value to
		/// fbhiy and one series value index to fbhja on that series' nauan. It reads FirstIndex,
		/// LastIndex and Width, which the group builders and SetBarGroupCentersY set, so those must
		/// run first. The groupCount argument is replaced by barGroups.Count. Bar length is taken
		/// on axisX, while placement and thickness along Y come from the group centre. When
		/// axisSegment is given, its values replace the axis minimum and the plain axis conversion.
		/// </summary>
		private void LayoutHorizontalBarGroups(Axes.AxisX axisX, Axes.AxisY axisY, int groupCount, float zeroPixel, List<BarGroup> barGroups, int groupWidth, Lcal axisSegment = null)
        {
            int bar_group_index = 0;
            // Stays 0 unless grouping is ByIndexFitWidth, and keeps its value across all later
            // groups.
            int bars_bardrawingwidth = 0;
            float combined_bar_y = 0f;
            // Y handed to each RectangleRD; in overlap mode it moves by the bar's thickness plus
            // m_iBarSpacing after every bar.
            float bar_middle_y = 0;
            groupCount = barGroups.Count;
            // Groups are handled in list order, and the nauan lists are only appended to here,
            // never cleared.
            for (int object_index = 0; object_index < groupCount; object_index++)
            {
                BarGroup bar_group = barGroups[object_index];
                int bar_count = bar_group.Series.Count;
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && bar_group_index == 0)
                {
                    // Bar width is computed only while handling the first group and then reused
                    // for every later group. Example: groupWidth 100, 3 bars, spacing 5 gives (100
                    // - 2*5) / 3 = 30 per bar, so LastIndex = 90.
                    bars_bardrawingwidth = (groupWidth - (bar_count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / bar_count;
                    bar_group.LastIndex = bars_bardrawingwidth * bar_count;
                }

                // amin_value is the axis minimum, or the segment's oqoio when a segment is given;
                // it serves as the base when the base level is kept at the axis minimum.
                double amin_value = axisX.m_dMinimum;
                if (axisSegment is object)
                {
                    amin_value = axisSegment.oqoio;
                }

                // Overlap mode places a group's bars side by side across Y, each measured from its
                // own base coordinate.
                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Overlap)
                {
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        if (axisY.m_bReversed)
                        {
                            // With a reversed Y axis, the first bar is placed at the far end and
                            // later bars step back. Example: FirstIndex 200, 3 bars of 30 and
                            // spacing 5 give 200 + 100/2 - 30 = 220, then 185 and 150.
                            bar_middle_y = bar_group.FirstIndex + (bar_count * bars_bardrawingwidth + (bar_count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - bars_bardrawingwidth;
                        }
                        else
                        {
                            // Starts at the group centre minus half the span of bars and gaps,
                            // which centres the bars on FirstIndex. Example: FirstIndex 200, 3
                            // bars of 30 and spacing 5 give a span of 100, so the bars start at
                            // 150, 185 and 220.
                            bar_middle_y = bar_group.FirstIndex - (bar_count * bars_bardrawingwidth + (bar_count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                        }
                    }
                    else
                    {
                        if (axisY.m_bReversed)
                        {
                            // Outside fit-width, LastIndex (the summed series thicknesses) takes
                            // the place of bar count times width, and the reversed start subtracts
                            // the average thickness LastIndex / Series.Count.
                            bar_middle_y = bar_group.FirstIndex + (bar_group.LastIndex + (bar_count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - bar_group.LastIndex / bar_group.Series.Count;
                        }
                        else
                        {
                            // Same centring using the summed thicknesses. Example: thicknesses 20
                            // and 40 with spacing 10 at FirstIndex 300 start at 300 - 70/2 = 265.
                            bar_middle_y = bar_group.FirstIndex - (bar_group.LastIndex + (bar_count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                        }
                    }

                    // With m_bBaseLevelKeepAxisAtMinimum, one base coordinate from amin_value is
                    // shared by every bar in the group.
                    if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                    {
                        zeroPixel = axisX.xqrne(amin_value, false);
                    }

                    // zeroValue keeps the shared base because zeroPixel is overwritten for each
                    // bar below.
                    float zeroValue = zeroPixel;

                    for (int bar_i = 0; bar_i < bar_count; bar_i++)
                    {
                        if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            zeroPixel = zeroValue;
                        }
                        else
                        {
                            // Otherwise each bar starts at its own series' m_dBaseLevel, so series
                            // with different base levels begin at different X.
                            zeroPixel = axisX.xqrne(bar_group.Series[bar_i].m_dBaseLevel);
                        }

                        // The base and the bar end are each passed through MathRoutines.npnzx with
                        // the same -50 and lmtct + 50 arguments before the rectangle is formed.
                        zeroPixel = MathRoutines.npnzx<float>(zeroPixel, -50f, lmtct + 50);

                        // Fit-width bars all share the computed width; otherwise each series'
                        // m_iBarThickness sets its own bar thickness and step.
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            combined_bar_y = bars_bardrawingwidth;
                        }
                        else
                        {
                            combined_bar_y = bar_group.Series[bar_i].m_iBarThickness;
                        }

                        // Overlap bars end at Value plus m_dBaseLevel on the axis.
                        double bar_y_value = bar_group.Values[bar_i].Value + bar_group.Series[bar_i].m_dBaseLevel;
                        float bar_y = 0;

                        // With a segment, the end value is converted by ValueToCoordConversion
                        // using the segment's range and rectangle instead of axisX.xqrne.
                        if (axisSegment is not null)
                        {
                            bar_y = (float)axisX.ValueToCoordConversion(amin_value, axisSegment.oqoiq, axisSegment.oqoir, bar_y_value, axisX.navbq.yxkhp.vuomg, axisSegment.oqoit.Width, axisSegment.oqoit.Left, axisSegment.oqoit.Right);
                        }
                        else
                            bar_y = axisX.xqrne(bar_y_value, false);

                        bar_y = MathRoutines.npnzx<float>(bar_y, -50f, lmtct + 50);

                        float area_x;
                        float bar_width;
                        // The rectangle starts at the smaller of the two coordinates, so the width
                        // comes out positive, with half a pixel of padding. Example: base 100 and
                        // end 160 give x 99.5, width 61; end 40 gives x 39.5, width 61.5.
                        if (bar_y > zeroPixel)
                        {
                            area_x = zeroPixel - 0.5f;
                            bar_width = bar_y - zeroPixel + 1;
                        }
                        else
                        {
                            area_x = bar_y - 0.5f;
                            bar_width = zeroPixel - bar_y + 1 + 0.5f;
                        }

                        // A zero Value gets zero width. The exception is when the base is kept at
                        // the axis minimum: the bar then still spans from the minimum to the
                        // series base level.
                        if (bar_group.Values[bar_i].Value == 0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            bar_width = 0;
                        }

                        // The rectangle is passed by ref to ClipRectHorizontally, and the result
                        // is what gets stored in fbhix.
                        RectangleRD barsArea = new RectangleRD(area_x, bar_middle_y, bar_width, combined_bar_y);
                        ClipRectHorizontally(ref barsArea);
                        bar_group.Series[bar_i].nauan.fbhix.Add(barsArea);

                        // Moves the running Y to the next slot by thickness plus m_iBarSpacing,
                        // subtracting for a reversed Y axis and adding otherwise.
                        if (axisY.m_bReversed)
                        {
                            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                            {
                                bar_middle_y -= bars_bardrawingwidth + m_viewXY.m_barViewOptions.m_iBarSpacing;
                            }
                            else
                            {
                                bar_middle_y -= combined_bar_y + m_viewXY.m_barViewOptions.m_iBarSpacing;
                            }
                        }
                        else
                        {
                            bar_middle_y += combined_bar_y + m_viewXY.m_barViewOptions.m_iBarSpacing;
                        }
                        // fbhiy and fbhja receive the value and series value index in the same
                        // order as fbhix, so the three lists stay index-aligned per series.
                        bar_group.Series[bar_i].nauan.fbhiy.Add(bar_y_value);
                        bar_group.Series[bar_i].nauan.fbhja.Add(bar_group.SeriesIndices[bar_i]);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                {
                    // Stack mode stacks positive and negative deviations from each series' base
                    // level separately. Each stack has its own running value sum and its own
                    // running start coordinate, so the two grow away from zero on opposite sides.
                    double bar_y_plus_value = 0;
                    double bar_y_minus_value = 0;
                    float bar_y_plus_pixel = 0f;
                    float bar_y_minus_pixel = 0f;

                    float init_zero_plus;
                    float init_zero_minus;

                    // Both stacks start at the coordinate of value 0. If a segment is given and
                    // that coordinate is NaN, they start at whichever of the segment's oqoio and
                    // oqoip has the smaller magnitude.
                    init_zero_minus = init_zero_plus = axisX.xqrne(0);
                    if (axisSegment is not null && float.IsNaN(init_zero_plus))
                    {
                        if (Math.Abs(axisSegment.oqoio) < Math.Abs(axisSegment.oqoip))
                        {
                            init_zero_minus = init_zero_plus = axisX.xqrne(axisSegment.oqoio);
                        }
                        else
                        {
                            init_zero_minus = init_zero_plus = axisX.xqrne(axisSegment.oqoip);
                        }
                    }

                    // With fit-width grouping every stacked bar spans the whole group width
                    // centred on FirstIndex. Otherwise each bar uses its own series thickness centred
                    // on FirstIndex.
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        bar_middle_y = bar_group.FirstIndex - groupWidth / 2f;
                        combined_bar_y = groupWidth;
                    }

                    for (int i_bar = 0; i_bar < bar_count; i_bar++)
                    {
                        if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
                        {
                            bar_middle_y = bar_group.FirstIndex - bar_group.Series[i_bar].m_iBarThickness / 2f;
                            combined_bar_y = bar_group.Series[i_bar].m_iBarThickness;
                        }

                        // The sign of the deviation from the base level picks the stack; zero goes
                        // to the positive stack.
                        double bar_y_value = bar_group.Values[i_bar].Value - bar_group.Series[i_bar].m_dBaseLevel;
                        if (bar_y_value >= 0)
                        {
                            // The length comes from the running sum, measured from where the
                            // previous positive bar ended, so each segment shows only its own
                            // share. Example: start 100, with sums 10 then 30 mapping to 150 and
                            // 250, gives x 100 width 50, then x 150 width 100.
                            bar_y_plus_value += bar_y_value;
                            if (!axisX.m_bReversed)
                            {
                                bar_y_plus_pixel = axisX.xqrne(bar_y_plus_value) - init_zero_plus;
                                if (axisSegment is not null)
                                {
                                    // With a segment, a NaN length means the running sum is off
                                    // the segment. At or below oqoio, the bar gets zero length and
                                    // the start moves to the segment rectangle's Left; otherwise
                                    // the bar runs to its Right.
                                    if (float.IsNaN(bar_y_plus_pixel))
                                    {
                                        if (bar_y_plus_value <= axisSegment.oqoio)
                                        {
                                            bar_y_plus_pixel = 0;
                                            init_zero_plus = (int)axisSegment.oqoit.Left;
                                        }
                                        else
                                        {
                                            bar_y_plus_pixel = axisSegment.oqoit.Right - init_zero_plus;
                                        }
                                    }
                                }
                                // The length is truncated to whole pixels before the start
                                // advances by it, so the next bar begins exactly where this one
                                // ends.
                                bar_y_plus_pixel = (int)bar_y_plus_pixel;
                                RectangleRD barsArea = new RectangleRD(init_zero_plus, bar_middle_y, bar_y_plus_pixel, combined_bar_y);
                                ClipRectHorizontally(ref barsArea);
                                bar_group.Series[i_bar].nauan.fbhix.Add(barsArea);
                                init_zero_plus += bar_y_plus_pixel;
                            }
                            else
                            {
                                // On a reversed X axis, the positive stack grows toward smaller
                                // coordinates: the start moves back by the length first, and the
                                // rectangle is drawn from the new start.
                                bar_y_plus_pixel = init_zero_plus - axisX.xqrne(bar_y_plus_value);
                                if (axisSegment is not null)
                                {
                                    // Reversed NaN case: at or below oqoio, the length is zero and
                                    // the start moves to the segment's Right; otherwise the bar
                                    // reaches back to the segment's Left.
                                    if (float.IsNaN(bar_y_plus_pixel))
                                    {
                                        if (bar_y_plus_value <= axisSegment.oqoio)
                                        {
                                            bar_y_plus_pixel = 0;
                                            init_zero_plus = axisSegment.oqoit.Right;
                                        }
                                        else
                                        {
                                            bar_y_plus_pixel = init_zero_plus - axisSegment.oqoit.Left;
                                        }
                                    }
                                }
                                bar_y_plus_pixel = (int)bar_y_plus_pixel;
                                init_zero_plus -= bar_y_plus_pixel;

                                RectangleRD barsArea = new RectangleRD(init_zero_plus, bar_middle_y, bar_y_plus_pixel, combined_bar_y);
                                ClipRectHorizontally(ref barsArea);
                                bar_group.Series[i_bar].nauan.fbhix.Add(barsArea);
                            }
                        }
                        else
                        {
                            // Negative deviations add into their own sum, which grows more
                            // negative with each bar.
                            bar_y_minus_value += bar_y_value;
                            if (!axisX.m_bReversed)
                            {
                                // On a normal X axis, the negative stack grows toward smaller
                                // coordinates, so the start moves back before the rectangle is
                                // built, mirroring the reversed positive case.
                                bar_y_minus_pixel = init_zero_minus - axisX.xqrne(bar_y_minus_value);
                                if (axisSegment is not null)
                                {
                                    // At or below oqoio, the length is zero and the start moves to
                                    // the segment's Right; otherwise the length is the start minus
                                    // the segment's Right.
                                    if (float.IsNaN(bar_y_minus_pixel))
                                    {
                                        if (bar_y_minus_value <= axisSegment.oqoio)
                                        {
                                            bar_y_minus_pixel = 0;
                                            init_zero_minus = axisSegment.oqoit.Right;
                                        }
                                        else
                                        {
                                            bar_y_minus_pixel = init_zero_minus - axisSegment.oqoit.Right;
                                        }
                                    }
                                    else if (axisSegment.oqoip <= bar_y_minus_value)
                                    {
                                        // When the segment's oqoip is at or below the running sum,
                                        // this bar gets zero length.
                                        bar_y_minus_pixel = 0;
                                    }
                                }
                                bar_y_minus_pixel = (int)bar_y_minus_pixel;
                                init_zero_minus -= bar_y_minus_pixel;

                                if (bar_group.Series[i_bar].nauan is null)
                                {
                                    return;
                                }

                                RectangleRD barsArea = new RectangleRD(init_zero_minus, bar_middle_y, bar_y_minus_pixel, combined_bar_y);
                                ClipRectHorizontally(ref barsArea);
                                bar_group.Series[i_bar].nauan.fbhix.Add(barsArea);
                            }
                            else
                            {
                                // With a reversed X axis, the negative stack grows toward larger
                                // coordinates: the rectangle starts at the current start, and the
                                // start advances afterwards.
                                bar_y_minus_pixel = axisX.xqrne(bar_y_minus_value) - init_zero_minus;
                                if (axisSegment is not null)
                                {
                                    // At or below oqoio, the length is zero and the start moves to
                                    // the segment's Left (truncated); otherwise the bar reaches
                                    // the segment's Right.
                                    if(float.IsNaN(bar_y_minus_pixel))
                                    {
                                        if (bar_y_minus_value <= axisSegment.oqoio)
                                        {
                                            bar_y_minus_pixel = 0;
                                            init_zero_minus = (int)axisSegment.oqoit.Left;
                                        }
                                        else
                                        {
                                            bar_y_minus_pixel = axisSegment.oqoit.Right - init_zero_minus;
                                        }
                                    }
                                    else if (axisSegment.oqoip <= bar_y_minus_value)
                                    {
                                        bar_y_minus_pixel = 0;
                                    }
                                }
                                bar_y_minus_pixel = (int)bar_y_minus_pixel;
                                init_zero_minus = (int)init_zero_minus;
                                RectangleRD barsArea = new RectangleRD(init_zero_minus, bar_middle_y, bar_y_minus_pixel, combined_bar_y);
                                ClipRectHorizontally(ref barsArea);
                                bar_group.Series[i_bar].nauan.fbhix.Add(barsArea);
                                init_zero_minus += bar_y_minus_pixel;
                            }
                        }

                        // Stack mode adds the index before the value; each list still gets exactly
                        // one entry for this bar, so the alignment with fbhix holds.
                        bar_group.Series[i_bar].nauan.fbhja.Add(bar_group.SeriesIndices[i_bar]);
                        bar_group.Series[i_bar].nauan.fbhiy.Add(bar_y_value);
                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                {
                    // Base start for stretch-to-sum: zeroPixel + 1 truncated, one less when the Y
                    // axis is reversed. Example: zeroPixel 99.6 gives 100, or 99 with a reversed Y
                    // axis.
                    float zero_value = (int)(zeroPixel + 1);
                    if (axisY.m_bReversed)
                    {
                        zero_value--;
                    }

                    // The accumulated magnitudes make each bar start where the previous one ended.
                    // When Width equals the sum of the same magnitudes, the last bar ends exactly
                    // at m_dStackSum.
                    double bar_y_value = 0;
                    double bar_y_value_accumulated = 0;
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        bar_middle_y = bar_group.FirstIndex - groupWidth / 2f;
                        combined_bar_y = groupWidth;
                    }
                    for (int i_bar = 0; i_bar < bar_count; i_bar++)
                    {
                        if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
                        {
                            bar_middle_y = bar_group.FirstIndex - bar_group.Series[i_bar].m_iBarThickness / 2f;
                            combined_bar_y = bar_group.Series[i_bar].m_iBarThickness;
                        }

                        double orig_bar_y_value = bar_group.Values[i_bar].Value - bar_group.Series[i_bar].m_dBaseLevel;
                        // Magnitudes are used because Width is built from absolute deviations, so
                        // negative values also take their share of the stretched length.
                        orig_bar_y_value = Math.Abs(orig_bar_y_value);
                        bar_y_value_accumulated += orig_bar_y_value;
                        // A group whose Width is at most double.Epsilon maps every bar to value 0
                        // instead of dividing by it.
                        if (bar_group.Width <= double.Epsilon)
                        {
                            bar_y_value = 0;
                        }
                        else
                        {
                            // Each bar ends at its cumulative share of the group total, scaled to
                            // m_dStackSum. Example: magnitudes 2, 3, 5 (Width 10) with m_dStackSum
                            // 100 end at 20, 50 and 100.
                            bar_y_value = bar_y_value_accumulated * m_viewXY.m_barViewOptions.m_dStackSum / bar_group.Width;
                        }

                        float bar_y_pixels;
                        if (!axisX.m_bReversed)
                        {
                            // Normal X axis: the length is the stretched end minus the current
                            // start, the rectangle begins at the current start, and the start then
                            // advances by that length.
                            bar_y_pixels = axisX.xqrne(bar_y_value) - zero_value;
                            // A NaN length with a segment: below oqoio, the bar gets zero length
                            // from the segment's Left; otherwise it runs to the segment's Right,
                            // truncated to whole pixels.
                            if (axisSegment is not null && float.IsNaN(bar_y_pixels))
                            {
                                if (bar_y_value < axisSegment.oqoio)
                                {
                                    bar_y_pixels = 0;
                                    zero_value = axisSegment.oqoit.Left;
                                }
                                else
                                {
                                    bar_y_pixels = (int)(axisSegment.oqoit.Right - zero_value);
                                }
                            }
                            RectangleRD barsArea = new RectangleRD(zero_value, bar_middle_y, bar_y_pixels, combined_bar_y);
                            ClipRectHorizontally(ref barsArea);
                            bar_group.Series[i_bar].nauan.fbhix.Add(barsArea);

                            zero_value += bar_y_pixels;

                        }
                        else
                        {
                            // Reversed X axis: the new end coordinate becomes the start, and the
                            // length is the distance back to the previous start, so bars grow
                            // toward smaller coordinates.
                            float prev_value = zero_value;
                            zero_value = axisX.xqrne(bar_y_value);
                            bar_y_pixels = prev_value - zero_value;
                            // NaN end with a segment: at or below oqoio, the bar has zero length
                            // at the segment's Right; otherwise it ends at the segment's Left.
                            if (axisSegment is not null && float.IsNaN(zero_value))
                            {
                                if (bar_y_value <= axisSegment.oqoio)
                                {
                                    zero_value = axisSegment.oqoit.Right;
                                    bar_y_pixels = 0;
                                }
                                else
                                {
                                    zero_value = axisSegment.oqoit.Left;
                                    bar_y_pixels = (int)(prev_value - zero_value);
                                }
                            }

                            RectangleRD barsArea = new RectangleRD(zero_value, bar_middle_y, bar_y_pixels, combined_bar_y);
                            ClipRectHorizontally(ref barsArea);
                            bar_group.Series[i_bar].nauan.fbhix.Add(barsArea);
                        }

                        // fbhiy receives the magnitude of the deviation, not the stretched value.
                        bar_group.Series[i_bar].nauan.fbhiy.Add(orig_bar_y_value);
                        bar_group.Series[i_bar].nauan.fbhja.Add(bar_group.SeriesIndices[i_bar]);
                    }
                }

                bar_group_index++;
            }
        }

        /// <summary>
        /// Sets each group's centre pixel (FirstIndex) and returns the per-group drawing width. The
        /// width is -1 for location grouping, or when there are no groups to divide by.
        /// </summary>
        private int SetBarGroupCentersY(Axes.AxisY axisY, int groupCount, List<BarGroup> barGroups, int bottomPixel)
        {
            int drawing_combined_bar_width = -1;
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                Comparison<BarGroup> comparison = new Comparison<BarGroup>(CompareBarGroupsByPosition);
                // Location groups are sorted before their centres are taken from the Y axis, so
                // group order follows the comparer CompareBarGroupsByPosition.
                barGroups.Sort(comparison);
                for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                {
                    // The centre is the rounded result of axisY.faozf for the group's Position;
                    // the returned width stays -1 in this mode.
                    barGroups[groupIndex].FirstIndex = MathRoutines.RoundToInt(axisY.faozf(barGroups[groupIndex].Position));
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
            {
                // Index grouping splits lmtcs minus the top and bottom margins evenly and centres
                // each group in its slot. Example: lmtcs 600, margins 20 and 30, 5 groups give a
                // slot of 110 and centres 75, 185, 295, 405 and 515.
                if (groupCount > 0)
                {
                    // Integer division drops the remainder, so up to groupCount - 1 pixels at the
                    // end of the span go unused.
                    drawing_combined_bar_width = (lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom) / groupCount;
                    for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
                    {
                        barGroups[groupIndex].FirstIndex = m_viewXY.m_iMarginTop + groupIndex * drawing_combined_bar_width + drawing_combined_bar_width / 2;
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
                if (groupCount > 0)
                {
                    int bar_y = m_viewXY.m_iMarginTop + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    // Fit-width also removes the gaps between groups and a side margin at each
                    // end, then subtracts one pixel per group, which the step below adds back.
                    // Example: lmtcs 600, margins 20 and 30, gap 10, side margins 5, 4 groups:
                    // (600 - 50 - 30 - 10) / 4 - 1 = 126.
                    drawing_combined_bar_width = (lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1) - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / groupCount - 1;
                    if (axisY.m_bReversed)
                    {
                        bar_y = bottomPixel - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    }

                    // In that example the walk starts at 25 and steps by width + gap + 1 = 137,
                    // giving centres 88, 225, 362 and 499. With a reversed Y axis it starts at
                    // bottomPixel minus the side margin and steps toward smaller Y.
                    for (int i = 0; i < groupCount; i++)
                    {
                        if (axisY.m_bReversed)
                        {
                            barGroups[i].FirstIndex = bar_y - drawing_combined_bar_width / 2;
                            bar_y -= drawing_combined_bar_width + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                        else
                        {
                            barGroups[i].FirstIndex = bar_y + drawing_combined_bar_width / 2;
                            bar_y += drawing_combined_bar_width + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                    }
                }
            }

            return drawing_combined_bar_width;
        }

        /// <summary>
        /// Fills barGroups from the series values and returns its count. Groups are appended to the
        /// list passed in, which is not cleared, so the count includes any groups it already held.
        /// Each value added puts its value, its index in the series and its series into the group's
        /// Values, SeriesIndices and Series, which grow in step. It also adds the series'
        /// m_iBarThickness to LastIndex and its absolute deviation from m_dBaseLevel to Width.
        /// </summary>
        private int BuildBarGroups(List<BarSeries> barSeriesList, int maxValueCount, ref List<BarGroup> barGroups)
        {
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                // Location grouping first gathers the distinct Location values of all series, then
                // sorts them ascending, so the groups come out in location order.
                List<double> locations = new List<double>();
                BarSeries[] seriesArray = barSeriesList.ToArray();
                for (int seriesIndex = 0, seriesCount = seriesArray.Length; seriesIndex < seriesCount; seriesIndex++)
                {
                    BarSeries series = seriesArray[seriesIndex];
                    if (series.m_aValues is not null)
                    {
                        for (int valueCount = series.m_aValues.Length, valueIndex = 0; valueIndex < valueCount; valueIndex++)
                        {
                            double location = series.m_aValues[valueIndex].Location;
                            // Distinctness uses List.IndexOf, which compares doubles exactly, so
                            // nearly equal locations form separate groups; the search is linear in
                            // the locations found so far.
                            if (locations.IndexOf(location) < 0)
                            {
                                locations.Add(location);
                            }
                        }
                    }
                }

                locations.Sort();
                int locationCount = locations.Count;
                for (int locationIndex = 0; locationIndex < locationCount; locationIndex++)
                {
                    BarGroup group = new BarGroup();
                    group.Position = locations[locationIndex];
                    // For each location, a series contributes at most its first value at exactly
                    // that location; the break after a match ends the search in that series.
                    seriesArray = barSeriesList.ToArray();
                    foreach (BarSeries series in seriesArray)
                    {
                        if (series.m_aValues is not null)
                        {
                            int valueCount = series.m_aValues.Length;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                            {
                                if (series.m_aValues[valueIndex].Location == group.Position)
                                {
                                    double bar_y_value = series.m_aValues[valueIndex].Value - series.m_dBaseLevel;
                                    group.Values.Add(series.m_aValues[valueIndex]);
                                    group.SeriesIndices.Add(valueIndex);
                                    group.Series.Add(series);
                                    // Location groups sum thicknesses, as index groups and
                                    // location groups in BuildBarGroupsInRange do.
                                    group.LastIndex += series.m_iBarThickness;
                                    if (bar_y_value < 0)
                                    {
                                        // Width accumulates absolute deviations from each series
                                        // base level. The stretch-to-sum layout divides by it.
                                        group.Width += -bar_y_value;
                                    }
                                    else
                                    {
                                        group.Width += bar_y_value;
                                        break;
                                    }

                                    break;
                                }
                            }

                        }
                    }

                    barGroups.Add(group);
                }
            }
            else
            {
                // Index grouping: value i of every series long enough goes into the group whose
                // Position equals i, created on first use, so groups are created in index order.
                // Every series' m_aValues must be non-null here, since its Length is read without
                // a check.
                int count = barSeriesList.Count;
                // maxValueCount bounds the indices: values at higher indices are not grouped, and
                // series with no value at i are skipped.
                for (int i = 0; i < maxValueCount; i++)
                {
                    bool xvalue_collection_found = false;
                    for (int j = 0; j < count; j++)
                    {
                        BarSeries bar_series = barSeriesList[j];
                        if (i < bar_series.m_aValues.Length)
                        {
                            double xplacement = i;
                            xvalue_collection_found = false;
                            int count2 = barGroups.Count;
                            double bar_y_value = bar_series.m_aValues[i].Value - bar_series.m_dBaseLevel;
                            // Linear search of all groups for Position i; the first match takes
                            // the value and ends the search.
                            for (int k = 0; k < count2; k++)
                            {
                                BarGroup bar_group = barGroups[k];
                                if (bar_group.Position == xplacement)
                                {
                                    xvalue_collection_found = true;
                                    bar_group.Values.Add(bar_series.m_aValues[i]);
                                    bar_group.SeriesIndices.Add(i);
                                    bar_group.Series.Add(bar_series);
                                    bar_group.LastIndex += bar_series.m_iBarThickness;
                                    if (bar_y_value < 0)
                                    {
                                        bar_group.Width += -bar_y_value;
                                    }
                                    else
                                    {
                                        bar_group.Width += bar_y_value;
                                        break;
                                    }
                                    break;
                                }
                            }

                            // No group for this index yet, so a new one is created holding only
                            // this value.
                            if (!xvalue_collection_found)
                            {
                                BarGroup new_group = new BarGroup();
                                new_group.Position = xplacement;
                                new_group.Values.Add(bar_series.m_aValues[i]);
                                new_group.SeriesIndices.Add(i);
                                new_group.Series.Add(bar_series);
                                new_group.LastIndex += bar_series.m_iBarThickness;
                                if (bar_y_value < 0)
                                {
                                    new_group.Width += -bar_y_value;
                                }
                                else
                                {
                                    new_group.Width += bar_y_value;
                                }
                                barGroups.Add(new_group);
                            }
                        }

                    }
                }
            }

            return barGroups.Count;
}

        /// <summary>
        /// Only a RenderingEngine11 device supplies data, turned into an object array by
        /// ChartExtensions.ToTypedArray; any other device, or none, yields an empty array. The
        /// attribute hides the method from editor browsing.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public object[] GetAndResetMappingSpeedResults()
        {
            if (m_rd is ElvaRo.RenderingEngine11.RenderingEngine11 device)
            {
                return ChartExtensions.ToTypedArray<object>(device.GetAndResetMappingMeasData());
            }

            return new object[0];
        }

        /// <summary>
        /// Same grouping as BuildBarGroups, except that locations outside [minLocation, maxLocation] are
        /// dropped. Both bounds are inclusive.
        /// </summary>
        private int BuildBarGroupsInRange(List<BarSeries> barSeriesList, int maxValueCount, ref List<BarGroup> barGroups, double minLocation, double maxLocation)
        {
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                List<double> locations = new List<double>();
                BarSeries[] seriesArray = barSeriesList.ToArray();
                foreach (BarSeries series in seriesArray)
                {
                    if (series.m_aValues is not null)
                    {
                        int valueCount = series.m_aValues.Length;
                        for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                        {
                            double location = series.m_aValues[valueIndex].Location;
                            // The inclusive range test is applied while gathering distinct
                            // locations, so a location outside it gets no group and its values are
                            // never visited below.
                            if (minLocation <= location && location <= maxLocation && locations.IndexOf(location) < 0)
                            {
                                locations.Add(location);
                            }
                        }
                    }
                }

                locations.Sort();
                int locationCount = locations.Count;
                for (int locationIndex = 0; locationIndex < locationCount; locationIndex++)
                {
                    BarGroup group = new BarGroup();
                    group.Position = locations[locationIndex];
                    seriesArray = barSeriesList.ToArray();
                    foreach (BarSeries series in seriesArray)
                    {
                        if (series.m_aValues is not null)
                        {
                            int valueCount = series.m_aValues.Length;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++)
                            {
                                if (series.m_aValues[valueIndex].Location == group.Position)
                                {
                                    group.Values.Add(series.m_aValues[valueIndex]);
                                    group.SeriesIndices.Add(valueIndex);
                                    group.Series.Add(series);
                                    group.LastIndex += series.m_iBarThickness;
                                    double bar_y_value = series.m_aValues[valueIndex].Value - series.m_dBaseLevel;
                                    if (bar_y_value < 0)
                                    {
                                        group.Width += -bar_y_value;
                                    }
                                    else
                                    {
                                        group.Width += bar_y_value;
                                        break;
                                    }

                                    break;
                                }
                            }

                        }
                    }

                    barGroups.Add(group);
                }
            }
            else
            {
                // Index branch: each value index below maxValueCount gets one group, filled by
                // every series that has a value there, as in BuildBarGroups.
                for (int valueIndex = 0; valueIndex < maxValueCount; valueIndex++)
                {
                    bool groupFound = false;
                    for (int seriesCount = barSeriesList.Count, i = 0; i < seriesCount; i++)
                    {
                        BarSeries bar_series = barSeriesList[i];
                        if (valueIndex < bar_series.m_aValues.Length)
                        {
                            double placement = valueIndex;
                            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
                            {
                                placement = bar_series.m_aValues[valueIndex].Location;
                            }

                            int count2 = barGroups.Count;
                            double bar_y_value = bar_series.m_aValues[valueIndex].Value - bar_series.m_dBaseLevel;
                            for (int j = 0; j < count2; j++)
                            {
                                BarGroup bar_group = barGroups[j];
                                if (bar_group.Position == placement)
                                {
                                    groupFound = true;
                                    bar_group.Values.Add(bar_series.m_aValues[valueIndex]);
                                    bar_group.SeriesIndices.Add(valueIndex);
                                    bar_group.Series.Add(bar_series);
                                    bar_group.LastIndex += bar_series.m_iBarThickness;
                                    if (bar_y_value < 0)
                                    {
                                        bar_group.Width += -bar_y_value;
                                    }
                                    else
                                    {
                                        bar_group.Width += bar_y_value;
                                        break;
                                    }

                                    break;
                                }
                            }

                            if (!groupFound)
                            {
                                BarGroup new_group = new BarGroup();
                                new_group.Position = placement;
                                new_group.Values.Add(bar_series.m_aValues[valueIndex]);
                                new_group.SeriesIndices.Add(valueIndex);
                                new_group.Series.Add(bar_series);
                                new_group.LastIndex += bar_series.m_iBarThickness;
                                if (bar_y_value < 0)
                                {
                                    new_group.Width += -bar_y_value;
                                }
                                else
                                {
                                    new_group.Width += bar_y_value;
                                }

                                barGroups.Add(new_group);
                            }
                        }
                    }
                }
            }

            return barGroups.Count;
        }

        #endregion

		/// <summary>
		/// Pans the XY view for a touch move. The first call of an update calls ibigs and sets
		/// updateStarted, which the caller keeps through the ref. Nothing pans unless
		/// m_bMultiTouchPanEnabled is set.
		/// </summary>
		private void TouchPanViewXY(int touchCount, ref bool updateStarted, float deltaX, float deltaY)
		{
			if (!updateStarted)
			{
				ibigs();
				updateStarted = true;
			}

            if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled)
			{
                List<Axes.AxisX> xAxes = new List<Axes.AxisX>(1);
				List<Axes.AxisY> yAxes = new List<Axes.AxisY>(1);
				// While lmtib is set, the pan starts here: the flag is cleared, the previous touch
				// centre is set to the new one, pan axes are picked at that centre, and lmthn is
				// zeroed. Later calls pick axes with GetPanAxes' defaults.
				if (lmtib)
				{
					lmtib = false;
					globalTouchCenterXPrev = globalTouchCenterXNew;
					globalTouchCenterYPrev = globalTouchCenterYNew;
                    m_viewXY.GetPanAxes(xAxes, yAxes, true, globalTouchCenterXPrev, globalTouchCenterYPrev);
                    lmthn.X = 0f;
                    lmthn.Y = 0f;
				}
				else
				{
                    m_viewXY.GetPanAxes(xAxes, yAxes);
                }

				// Zero movement skips the pan; otherwise the deltas are truncated toward zero to
				// whole pixels before PanTouch.
				if (deltaX != 0f || deltaY != 0f)
				{
                    m_viewXY.PanTouch(globalTouchCenterXPrev, globalTouchCenterYPrev, (int)deltaX, (int)deltaY, false, xAxes, yAxes);
                }
			}
		}

		/// <summary>
		/// Pans the 3D view. The first call of an update increments lmtgx under
		/// m_renderingStateLock. While lmtid is set, the call starts a pan at position and clears
		/// the flag; after that, moves are forwarded only while panning is true.
		/// </summary>
		private void TouchPanView3D(ref bool updateStarted, PointInt position, bool panning)
		{
			if (!updateStarted)
			{
				lock (m_renderingStateLock)
				{
					lmtgx++;
				}
				updateStarted = true;
			}

			if (lmtid)
			{
				lmtbs.StartPanZoom(position.X, position.Y, UserInteractiveDeviceButtonAction3D.Pan);
				lmtid = false;
			}
			else if (panning)
			{
				lmtbs.HandlePanZoomMove(position.X, position.Y);
			}
		}

        /// <summary>
        /// Pans a round view: ViewSmith uses m_viewSmith, and every other chart type falls back to
        /// m_viewPolar. As in the 3D path, lmtid marks the start, where StartPan runs at the new
        /// touch centre and the flag is cleared; UpdatePan runs on every call, the starting one
        /// included.
        /// </summary>
        private void TouchPanViewRound(ref bool updateStarted, float deltaX, float deltaY)
        {
            Views.ViewRound.ViewRoundBase view = null;
            switch (m_chartType)
            {
                case ActiveView.ViewPolar:
                    view = m_viewPolar;
                    break;
                case ActiveView.ViewSmith:
                    view = m_viewSmith;
                    break;
                default:
                    view = m_viewPolar;
                    break;
            }

            if (!updateStarted)
            {
                ibigs();
                updateStarted = true;
            }

            if (lmtid)
            {
                view.StartPan(globalTouchCenterXNew, globalTouchCenterYNew);
                lmtid = false;
            }

            view.UpdatePan(deltaX, deltaY);
        }

        /// <summary>
        /// Zooms XY with the two touch points. globalTouchIntPoints_NEW is overwritten with
        /// globalTouchIntPoints at the end, so on the next call it holds this call's points.
        /// </summary>
        private void TouchZoomViewXY(ref bool zoomed, double scale, ref bool pinchActive)
        {
            if (!pinchActive)
            {
                int num = Math.Sign(globalTouchIntPoints[0].X - globalTouchIntPoints_NEW[0].X);
                int num2 = Math.Sign(globalTouchIntPoints[1].X - globalTouchIntPoints_NEW[1].X);
                int num3 = Math.Sign(globalTouchIntPoints[0].Y - globalTouchIntPoints_NEW[0].Y);
                int num4 = Math.Sign(globalTouchIntPoints[1].Y - globalTouchIntPoints_NEW[1].Y);
                // Before a pinch is active, zoom happens only if the two points moved in opposite
                // directions on both X and Y. Example: point 0 X from 100 to 90 gives -1 and point
                // 1 X from 200 to 210 gives +1, so X qualifies; two points both still on an axis
                // give 0 and 0, which blocks zoom.
                if (num != num2 && num3 != num4)
                {
                    m_viewXY.MultiTouchZoomXY(globalTouchIntPoints[0], globalTouchIntPoints[1], scale);
                    zoomed = m_viewXY.natqw;
                }
            }
            else
            {
                m_viewXY.MultiTouchZoomXY(globalTouchIntPoints[0], globalTouchIntPoints[1], scale);
                zoomed = m_viewXY.natqw;
            }

            globalTouchIntPoints_NEW[0] = globalTouchIntPoints[0];
            globalTouchIntPoints_NEW[1] = globalTouchIntPoints[1];
            // pinchActive is never set here, only kept or cleared: it stays true only while both
            // natqg and natqf are null. SetMinMaxForPan runs on every call.
            pinchActive = pinchActive & (m_viewXY.natqg == null && m_viewXY.natqf == null);
            m_viewXY.SetMinMaxForPan();
        }

		/// <summary>
		/// Copies the active view's multi-touch zoom and pan switches into the ref arguments. It
		/// returns false and leaves them unchanged when that view or its zoom-pan options are null.
		/// Polar and Smith enable both; any other chart type leaves both unchanged and returns
		/// true.
		/// </summary>
		private bool GetTouchZoomPanEnabled(ref bool zoomEnabled, ref bool panEnabled)
		{
            switch (m_chartType)
            {
                case ActiveView.ViewXY:
                    if (m_viewXY is null || m_viewXY.m_zoomPanOptions is null)
                    {
                        return false;
                    }

                    Views.ViewXY.ZoomPanOptions zoomPanOptions = m_viewXY.ZoomPanOptions;
                    zoomEnabled = zoomPanOptions.m_bMultiTouchZoomEnabled;
                    panEnabled = zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;
                case ActiveView.View3D:
                    if (m_view3D is null || m_view3D.m_zoomPanOptions is null)
                    {
                        return false;
                    }

                    zoomEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                    panEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;
                case ActiveView.ViewPie3D:
                    if (m_viewPie3D is null || m_viewPie3D.m_zoomPanOptions is null)
                    {
                        return false;
                    }

                    zoomEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
                    panEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
                    break;
                case ActiveView.ViewPolar:
                case ActiveView.ViewSmith:
                    zoomEnabled = true;
                    panEnabled = true;
                    break;
            }

            return true;
        }

		/// <summary>
		/// Frame count from the graphics device
		/// </summary>
		public ulong FrameCount
        {
			get
            {
				if (m_rd is null)
					return 0;

				return m_rd.FrameCount;
			}
		}

		/// <summary>
		/// Returns whether hardware rendering (Device >= DX9) is being used currently.
		/// </summary>
		/// <returns></returns>
		public bool IsUsingHardwareRendering() => m_rd is not null && m_rd.IsUsingHardwareRendering();

        /// <summary>
        /// Forcefully reinitialize the graphics device using the values in Chart Render options. Useful possibly if the machine has a low startup video memory due to which the initial rendering device was fallen back to.
        /// Usually the <see cref="InitializeRenderingDevice(bool)"/> is called when initializing such as control.InitializeRenderingDevice(true)
        /// </summary>
        /// <param name="force"></param>
        public bool InitializeRenderingDevice(bool force = false)
        {
            // With no render options, the device is left alone and false is returned.
            if (m_renderOptions == null)
                return false;

            var oldDevice = m_rd; 
            // Without force, the device is rebuilt only when ChartExtensions.IsCompatibleDevice rejects the configured
            // device type together with lmtgp.
            if (force || !ChartExtensions.IsCompatibleDevice(m_renderOptions.m_deviceType, m_rendererDeviceType))
                RecreateRenderDevice();


            // True only when a device exists afterwards and is a different object from before; a
            // call that does not recreate, or one that leaves m_rd the same or null, returns
            // false.
            return m_rd != null && oldDevice != m_rd;
        }

        /// <summary>
        /// Stores the headless flag in lmtga and passes it to the current device. A repeat call
        /// with the same value does nothing, and a device created later does not get the flag from
        /// here.
        /// </summary>
        internal void ibims(bool headless)
		{
			if (lmtga == headless)
				return;

			lmtga = headless;

			if (m_rd is not null)
				m_rd.HeadlessMode = headless;
		}

        /// <summary>
        /// Captures the current frame as bytes and writes the whole buffer to m_streamOutput, but
        /// only when drawing is ready, a device exists and the stream can be written. Whenever
        /// nothing is written, the recorded size and format are reset to 0 x 0 and None.
        /// </summary>
        private void WriteFrameToOutputStream()
        {
            int lastOutputW = 0;
            int lastOutputH = 0;
            ElvaRo.WPF.BindableCharting.PixelFormat lastOutputFormat = ElvaRo.WPF.BindableCharting.PixelFormat.None;
            if (CheckDrawingReady() && m_rd is not null && m_streamOutput is not null && m_streamOutput.CanWrite)
            {
                var buffer = m_rd.CaptureToByteArray(out lastOutputW, out lastOutputH, out lastOutputFormat);
                m_streamOutput.Write(buffer, 0, buffer.Length);
            }

            m_lastOutputStreamSize = new SizeInt(lastOutputW, lastOutputH);
            m_lastOutputStreamFormat = lastOutputFormat;
        }

		internal static bool ibimu()
		{
			return false;
		}

		/// <summary>
		/// Probes the DX11 engine and then the DX9 engine, each on its own, and sets a flag for
		/// each that reports support; the result is true if either does.
		/// </summary>
		public static bool IsHardwareRenderingSupported(out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
		{
			isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;
			if (ElvaRo.RenderingEngine11.RenderingEngine11.IsHardwareRenderingSupported(false))
            {
                isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;
			}

			if (ElvaRo.RenderingEngine9.RenderingEngine9.IsHardwareRenderingSupported(false))
			{
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;
			}

			return isHardwareAvailableByAdapterInfo != DeviceTypeFlags.None;
		}

        public static bool IsHardwareRenderingSupported()
        {
            // Drops which engines were found and keeps only the combined answer.
            return IsHardwareRenderingSupported(out _);
        }

        /// <summary>
        /// Sets the output stream for the stream rendering and writes the current frame to it when the stream changes.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        private void SetOutputStream(Stream stream)
        {
            // The comparison is by reference: setting the same stream does nothing. A different
            // stream gets the current frame written at once; setting null writes nothing but
            // resets the recorded size to 0 x 0 and the format to None.
            if (m_streamOutput != stream)
            {
                m_streamOutput = stream;
                WriteFrameToOutputStream();
            }
        }

        internal static void ibimw(int count = 1, bool enable = true)
        {
        }

        /// <summary>
        /// Returns the results of the last engine initializations
        /// </summary>
        /// <returns></returns>
        public List<EngineInitResult> GetLastEngineInitResults()
        {
            // Returns a new list, so the caller cannot change lmtho through it; the result objects
            // themselves are shared.
            return new List<EngineInitResult>(lmtho);
        }

        // lmtho: the results of the last engine starts (m_listEngineInitResults).
        internal List<EngineInitResult> lmtho = new List<EngineInitResult>();

        /// <summary>
        /// Make a string out of the initalization list
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public static string EngineInitResultsToString(List<EngineInitResult> results)
        {
            // Results are joined with no separator; an empty list gives an empty string, and a
            // null list throws in the foreach.
            StringBuilder sb = new StringBuilder();
            foreach (EngineInitResult result in results)
            {
                sb.Append(result.ToString());
            }

            return sb.ToString();
        }

        private ElvaRo.RenderingDefinitions.EngineInitSettings CreateEngineInitSettings()
        {
            // Without render options, this throws ArgumentException with a message from
            // gtbbp.ljpln.
            if (m_renderOptions == null)
                throw new System.ArgumentException(gtbbp.ljpln(82653));

            // The options from ChartExtensions.ToRenderSettings are overridden with this control's fields and its
            // current DPI scale factors, so the device sees the actual scaling.
            var oo = ChartExtensions.ToRenderSettings(m_renderOptions);
            oo.DpiAware = lmtfw;
            oo.wpfControl = lmtgn;
            oo.sizeDPIFactor = new ElvaRo.RenderingDefinitions.SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
            oo.designMode = IsDesignMode();
            return oo;
        }
    }
}
