/*
 * Lays out the XY view's horizontal axes and plot margins, and builds the fill geometry for a
 * series' clip areas. mtvoh runs the margin pass. It copies the view's configured margins and has
 * mtvoi compute the top and bottom margins (and, through mtvoj, the left and right label overhang
 * when margins auto-adjust). It then calls mtvol for the sides and commits the result to the
 * renderer fields mtuyw, mtuyx, mtuyy and mtuyz and to the view. mtvoi depends on mtvog, which
 * gathers the visible X axes into mtuza and assigns each a side through mtvoe or mtvof; mtvoi
 * measures each axis height into mtuzb and ends with mtvok, which writes each axis's vertical
 * position into mtuzj in the same index order. mtvoc is separate: it turns a series' clip areas
 * into screen-space triangles spanning the graph, with mtvod clamping every span.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;

    public sealed partial class LanneRen
	{
        /// <summary>
        /// Builds one geometry covering every clip area of the series: X areas become vertical
        /// bands across the full graph height, and Y areas become horizontal bands across the full
        /// graph width. Returns null when the series lacks its clip list or either axis member,
        /// when the clip list is empty, or when no area survives the X range test.
        /// </summary>
        private global::jjksk mtvoc(SeriesBaseXY series, double xMin, double xMax, float yStart, float yEnd)
        {
            // muanx is called before the clip list and axis members are read; any of the three
            // being null ends the method with null.
            series.muanx();
            if (series.muanm == null || series.mtwmv == null || series.mtwmw == null)
            {
                return null;
            }

            // Works on an array copy of the clip list, so the count used to size the buffers below
            // matches the entries walked.
            ClipArea[] clipAreas = series.muanm.ToArray();
            int clipAreaCount = clipAreas.Length;
            if (clipAreaCount == 0)
            {
                return null;
            }

            // Sized for the worst case of two values (begin and end) per area in each direction.
            // The fill counts xCount and yCount say how much of each buffer is used.
            var xValues = new double[clipAreaCount * 2];
            var xMargins = new int[clipAreaCount * 2];
            var yValues = new double[clipAreaCount * 2];
            var yMargins = new int[clipAreaCount * 2];
            int xCount = 0;
            int yCount = 0;
            // The graph rectangle is widened by one pixel on every side, so the bands reach
            // slightly past the plot edges.
            float graphTop = m_viewXY.mtxxm.Top - 1f;
            float graphBottom = m_viewXY.mtxxm.Bottom + 1f;
            float graphLeft = m_viewXY.mtxxm.Left - 1f;
            float graphRight = m_viewXY.mtxxm.Right + 1f;
            for (int i = 0; i < clipAreaCount; i++)
            {
                double begin = clipAreas[i].m_Begin;
                double end = clipAreas[i].m_End;
                ClipDirection clipDirection = clipAreas[i].m_ClipDirection;
                int marginPixels = clipAreas[i].MarginPixels;
                if (clipDirection == ClipDirection.X)
                {
                    // An X area is dropped only when both ends lie on the same side outside [xMin,
                    // xMax]. With xMin 10 and xMax 50, an area from 5 to 15 is kept, and one from
                    // 2 to 8 is skipped.
                    if (begin < xMin && end < xMin)
                    {
                        continue;
                    }

                    if (begin > xMax && end > xMax)
                    {
                        continue;
                    }

                    // Values are stored in pairs, begin at an even index and end at the next odd
                    // one. The margin is written for both slots, so the pair loop below can read
                    // it at the even index.
                    xMargins[xCount] = marginPixels;
                    xValues[xCount++] = begin;
                    xMargins[xCount] = marginPixels;
                    xValues[xCount++] = end;
                }
                else if (clipDirection == ClipDirection.Y)
                {
                    // Y areas are not tested against any range; every one is collected.
                    yMargins[yCount] = marginPixels;
                    yValues[yCount++] = begin;
                    yMargins[yCount] = marginPixels;
                    yValues[yCount++] = end;
                }
            }

            float[] xCoords = null;
            float[] yCoords = null;
            // Six points per collected area, one rectangle as two triangles. The size comes from
            // the collected counts, not from how many bands survive clamping.
            var points = new PointFloat[(xCount + yCount) / 2 * 6];
            int pointIndex = 0;
            if (xCount > 0)
            {
                // Trims the buffers to the filled length when some areas were skipped or belong to
                // the other direction, so the conversion receives only collected values.
                if (xCount != clipAreaCount * 2)
                {
                    Array.Resize(ref xValues, xCount);
                    Array.Resize(ref xMargins, xCount);
                }

                // Converts the X values to pixel coordinates in the same order, so xCoords[j] and
                // xCoords[j + 1] are the two ends of one area.
                xCoords = series.mtwmv.mtyaw(xValues, xMin, xMax);
                for (int j = 0; j < xCount; j += 2)
                {
                    float margin = xMargins[j];
                    float start;
                    float end;
                    // The converted ends may come out in either order, for example on a reversed
                    // axis. The smaller one becomes start, and the band is widened by the margin
                    // on both sides. If the call returns 150 and 100 with a margin of 2, the band
                    // runs from 98 to 152.
                    if (xCoords[j] < xCoords[j + 1])
                    {
                        start = xCoords[j];
                        start -= margin;
                        end = xCoords[j + 1];
                        end += margin;
                    }
                    else
                    {
                        start = xCoords[j + 1];
                        start -= margin;
                        end = xCoords[j];
                        end += margin;
                    }

                    // After clamping, a band lying wholly beyond one limit collapses to zero width
                    // and is skipped by the test below.
                    mtvod(ref start, ref end);
                    if (end > start)
                    {
                        // Triangles (start,top)-(end,top)-(end,bottom) and
                        // (start,top)-(end,bottom)-(start,bottom) together cover the rectangle.
                        points[pointIndex].X = start;
                        points[pointIndex++].Y = graphTop;
                        points[pointIndex].X = end;
                        points[pointIndex++].Y = graphTop;
                        points[pointIndex].X = end;
                        points[pointIndex++].Y = graphBottom;
                        points[pointIndex].X = start;
                        points[pointIndex++].Y = graphTop;
                        points[pointIndex].X = end;
                        points[pointIndex++].Y = graphBottom;
                        points[pointIndex].X = start;
                        points[pointIndex++].Y = graphBottom;
                    }
                }
            }

            if (yCount > 0)
            {
                if (yCount != clipAreaCount * 2)
                {
                    Array.Resize(ref yValues, yCount);
                    Array.Resize(ref yMargins, yCount);
                }

                // Y values are converted against the yStart to yEnd pixel span instead of a data
                // range.
                yCoords = series.mtwmw.mtyay(yValues, yStart, yEnd, false);
                for (int k = 0; k < yCount; k += 2)
                {
                    float margin = yMargins[k];
                    float start;
                    float end;
                    // Same ordering and margin widening as the X case, applied to the vertical
                    // span.
                    if (yCoords[k] < yCoords[k + 1])
                    {
                        start = yCoords[k] - margin;
                        end = yCoords[k + 1] + margin;
                    }
                    else
                    {
                        start = yCoords[k + 1] - margin;
                        end = yCoords[k] + margin;
                    }

                    mtvod(ref start, ref end);
                    if (end > start)
                    {
                        // Same two-triangle split as the X bands, with X fixed at the widened
                        // graph edges and Y taken from the band.
                        points[pointIndex].X = graphLeft;
                        points[pointIndex++].Y = start;
                        points[pointIndex].X = graphRight;
                        points[pointIndex++].Y = start;
                        points[pointIndex].X = graphRight;
                        points[pointIndex++].Y = end;
                        points[pointIndex].X = graphLeft;
                        points[pointIndex++].Y = start;
                        points[pointIndex].X = graphRight;
                        points[pointIndex++].Y = end;
                        points[pointIndex].X = graphLeft;
                        points[pointIndex++].Y = end;
                    }
                }
            }

            // Tests the buffer length, which is set by the collected counts, not by pointIndex.
            if (points.Length != 0)
            {
                global::jjksk geometry = null;
                // The triangle list goes to the m_rd member through mtteb. Whatever that call
                // leaves in geometry is returned.
                m_rd.mtteb(ref geometry, points, -1, true);
                return geometry;
            }

            return null;
        }

        /// <summary>
        /// Clamps both values independently into [MIN_COORDINATE_ON_CLIP, MAX_COORDINATE_ON_CLIP].
        /// Their order is not changed, so two values past the same limit end up equal.
        /// </summary>
        private void mtvod(ref float first, ref float second)
        {
            if (first < MIN_COORDINATE_ON_CLIP)
            {
                first = MIN_COORDINATE_ON_CLIP;
            }

            if (first > MAX_COORDINATE_ON_CLIP)
            {
                first = MAX_COORDINATE_ON_CLIP;
            }

            if (second < MIN_COORDINATE_ON_CLIP)
            {
                second = MIN_COORDINATE_ON_CLIP;
            }

            if (second > MAX_COORDINATE_ON_CLIP)
            {
                second = MAX_COORDINATE_ON_CLIP;
            }
        }

        /// <summary>
        /// Puts an X axis on the bottom side: bottom alignment, labels and both tick styles set to
        /// Far. Only when placeTitle is set are the title and units aligned Top; otherwise they
        /// keep their current alignment.
        /// </summary>
        private void mtvoe(Axes.AxisX axis, bool placeTitle)
        {
            if (placeTitle)
            {
                if (axis.m_title != null)
                {
                    axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                }

                if (axis.m_units != null)
                {
                    axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                }
            }

            axis.m_enumLabelsPos = Alignment.Far;
            axis.m_enumAlignment = AlignmentVertical.Bottom;
            if (axis.m_majorTickStyle != null)
            {
                axis.m_majorTickStyle.m_enumAlignment = Alignment.Far;
            }

            if (axis.m_minorTickStyle != null)
            {
                axis.m_minorTickStyle.m_enumAlignment = Alignment.Far;
            }
        }

        /// <summary>
        /// Mirror of mtvoe for the top side: top alignment, labels and ticks set to Near. When
        /// placeTitle is set, the title and units are aligned Bottom.
        /// </summary>
        private void mtvof(Axes.AxisX axis, bool placeTitle)
        {
            if (placeTitle)
            {
                if (axis.m_title != null)
                {
                    axis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                }

                if (axis.m_units != null)
                {
                    axis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                }
            }

            axis.m_enumLabelsPos = Alignment.Near;
            axis.m_enumAlignment = AlignmentVertical.Top;
            if (axis.m_majorTickStyle != null)
            {
                axis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
            }

            if (axis.m_minorTickStyle != null)
            {
                axis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
            }
        }

        /// <summary>
        /// Collects the visible X axes into mtuza in list order and applies the layout's automatic
        /// side placement to them, returning how many were collected. Without an axis layout,
        /// placement is Off and title auto-placement is false.
        /// </summary>
        private int mtvog()
        {
            bool titleAutoPlacement = false;
            XAxisAutoPlacement xAxisAutoPlacement = XAxisAutoPlacement.Off;
            // mtuzk is set here only when a layout exists. The Off case below overwrites it with
            // the title auto-placement flag.
            if (m_viewXY.m_axisLayout != null)
            {
                mtuzk = true;
                xAxisAutoPlacement = m_viewXY.m_axisLayout.m_XAxisAutoPlacement;
                titleAutoPlacement = m_viewXY.m_axisLayout.m_bXAxisTitleAutoplacement;
            }

            // All seven lists are rebuilt on each call. mtuzc through mtuzh capture each axis's
            // alignment values as they stood before placement changes them.
            mtuza.Clear();
            mtuzc.Clear();
            mtuzd.Clear();
            mtuze.Clear();
            mtuzf.Clear();
            mtuzg.Clear();
            mtuzh.Clear();
            int axisCount = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;
            for (int i = 0; i < axisCount; i++)
            {
                Axes.AxisX axisX = m_viewXY.m_listXAxes[i];
                if (!axisX.m_bVisible)
                {
                    continue;
                }

                mtuza.Add(axisX);
                mtuzc.Add(axisX.m_enumLabelsPos);
                // The title, units and tick lists get an entry only when that member exists. Their
                // indices line up with mtuza only when every visible axis has it.
                if (axisX.m_title != null)
                {
                    mtuzd.Add(axisX.m_title.m_enumVertAlign);
                }

                if (axisX.m_units != null)
                {
                    mtuze.Add(axisX.m_units.m_enumVertAlign);
                }

                mtuzf.Add(axisX.m_enumAlignment);
                if (axisX.m_majorTickStyle != null)
                {
                    mtuzg.Add(axisX.m_majorTickStyle.m_enumAlignment);
                }

                if (axisX.m_minorTickStyle != null)
                {
                    mtuzh.Add(axisX.m_minorTickStyle.m_enumAlignment);
                }
            }

            int count = mtuza.Count;
            switch (xAxisAutoPlacement)
            {
                case XAxisAutoPlacement.Off:
                    // With automatic placement off, axes keep their sides. When title
                    // auto-placement is on, only the title and units are moved.
                    mtuzk = titleAutoPlacement;
                    if (titleAutoPlacement)
                    {
                        for (int j = 0; j < count; j++)
                        {
                            Axes.AxisX axis = mtuza[j];
                            if (titleAutoPlacement)
                            {
                                // The title goes to the side facing away from the axis alignment:
                                // Bottom for a top-aligned axis, Top for any other.
                                XAxisTitleAlignmentVertical titleAlign = (axis.m_enumAlignment != AlignmentVertical.Top) ? XAxisTitleAlignmentVertical.Top : XAxisTitleAlignmentVertical.Bottom;
                                if (axis.m_title != null)
                                {
                                    axis.m_title.m_enumVertAlign = titleAlign;
                                }

                                if (axis.m_units != null)
                                {
                                    axis.m_units.m_enumVertAlign = titleAlign;
                                }
                            }
                        }
                    }

                    break;
                // Every axis goes to the bottom, in list order.
                case XAxisAutoPlacement.AllBottom:
                    for (int j = 0; j < count; j++)
                    {
                        mtvoe(mtuza[j], titleAutoPlacement);
                    }

                    break;
                case XAxisAutoPlacement.AllTop:
                    for (int k = 0; k < count; k++)
                    {
                        mtvof(mtuza[k], titleAutoPlacement);
                    }

                    break;
                // Alternates sides starting at the bottom: indices 0, 2, 4 go to the bottom and 1,
                // 3 to the top. TopThenBottom below is the same with the start flipped.
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool atBottom = true;
                        for (int l = 0; l < count; l++)
                        {
                            if (atBottom)
                            {
                                mtvoe(mtuza[l], titleAutoPlacement);
                            }
                            else
                            {
                                mtvof(mtuza[l], titleAutoPlacement);
                            }

                            atBottom = !atBottom;
                        }

                        break;
                    }
                case XAxisAutoPlacement.TopThenBottom:
                    {
                        bool atBottom = false;
                        for (int m = 0; m < count; m++)
                        {
                            if (atBottom)
                            {
                                mtvoe(mtuza[m], titleAutoPlacement);
                            }
                            else
                            {
                                mtvof(mtuza[m], titleAutoPlacement);
                            }

                            atBottom = !atBottom;
                        }

                        break;
                    }
                // Each axis picks its side from its own Explicit setting. Any value other than
                // Bottom sends it to the top.
                case XAxisAutoPlacement.Explicit:
                    {
                        for (int n = 0; n < count; n++)
                        {
                            if (mtuza[n].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                mtvoe(mtuza[n], titleAutoPlacement);
                            }
                            else
                            {
                                mtvof(mtuza[n], titleAutoPlacement);
                            }
                        }

                        break;
                    }
            }

            // The count of visible axes. mtvoi relies on it as the length of mtuza, mtuzb and
            // mtuzj.
            return count;
        }

        /// <summary>
        /// Recomputes all four plot margins and returns true only when something changed, after
        /// notifying the view through mtveg. Returns false without changing anything when the view
        /// is missing or either axis list is null or empty.
        /// </summary>
        private bool mtvoh(bool refresh)
        {
            if (m_viewXY == null)
            {
                return false;
            }

            if ((m_viewXY.m_listXAxes == null) || (m_viewXY.m_listYAxes == null) || (m_viewXY.m_listXAxes.Count < 1) || (m_viewXY.m_listYAxes.Count < 1))
            {
                return false;
            }

            Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
            bool autoAdjustMargins = false;
            // A gap of 5 is used between stacked X axes when there is no axis layout to supply
            // one.
            float axisGap = 5f;
            if (axisLayout != null)
            {
                axisLayout.muegn(m_viewXY);
                axisGap = (float)axisLayout.m_dAutoAdjustAxisGap;
                autoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
            }

            // The previous margins are kept so the result can be compared against them and small
            // moves can be undone.
            int oldLeft = mtuyw;
            int oldRight = mtuyy;
            int oldTop = mtuyx;
            int oldBottom = mtuyz;
            int left = mtuyw;
            int top = mtuyx;
            int right = mtuyy;
            int bottom = mtuyz;
            bool reserveLabelSpace = autoAdjustMargins;
            // When margins auto-adjust but a data cursor exists whose labels won't show, top and
            // bottom start from zero, and no extra room is reserved for labels.
            if (m_viewXY.m_dataCursor != null && (!m_viewXY.m_dataCursor.m_bVisible || !m_viewXY.m_dataCursor.m_bShowLabels) && autoAdjustMargins)
            {
                top = (bottom = 0);
                reserveLabelSpace = false;
            }

            // The view's configured margins are copied into its integer fields first. mtvoi reads
            // the top and bottom from these when margins are not auto-adjusted.
            m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;
            // mtvoi computes top and bottom, and through mtvoj also left and right when
            // auto-adjusting. It also positions every X axis.
            mtvoi(axisLayout, autoAdjustMargins, axisGap, ref left, ref right, ref top, ref bottom, reserveLabelSpace);
            mtuyx = top;
            mtuyz = bottom;
            m_viewXY.m_iMarginTop = top;
            m_viewXY.m_iMarginBottom = bottom;
            // The new top and bottom are written to both the renderer and the view before mtybv,
            // mtvom and the left/right pass in mtvol run.
            bool changed = m_viewXY.mtybv();
            mtvom(refresh);
            mtvol(axisLayout, autoAdjustMargins, ref left, ref right, reserveLabelSpace, false);
            // A total move of one or two pixels on a pair of sides is undone. With left going from
            // 40 to 41 and right unchanged, the total is 1, so left stays 40. A total of 0 or
            // above 2 is kept.
            int horizontalChange = Math.Abs(left - oldLeft) + Math.Abs(right - oldRight);
            if (0 < horizontalChange && horizontalChange <= 2)
            {
                left = oldLeft;
                right = oldRight;
            }

            // Only the vertical check also clears the change flag reported by mtybv.
            int verticalChange = Math.Abs(top - oldTop) + Math.Abs(bottom - oldBottom);
            if (0 < verticalChange && verticalChange <= 2)
            {
                top = oldTop;
                bottom = oldBottom;
                changed = false;
            }

            mtuyw = left;
            mtuyx = top;
            mtuyy = right;
            mtuyz = bottom;
            m_viewXY.m_iMarginLeft = left;
            m_viewXY.m_iMarginTop = top;
            m_viewXY.m_iMarginBottom = bottom;
            m_viewXY.m_iMarginRight = right;
            // Reports no change when mtybv reported none, or its report was cleared above, and all
            // four margins equal their old values.
            if (!(changed || left != oldLeft || right != oldRight || top != oldTop || bottom != oldBottom))
            {
                return false;
            }

            m_viewXY.mtveg(false);
            return true;
        }

        /// <summary>
        /// Sizes the top and bottom margins from the stacked X axis heights, title, legend boxes,
        /// Y-axis end labels and horizontal scroll bars, then places each axis through mtvok. The
        /// ref margins are outputs; left and right change only through mtvoj.
        /// </summary>
        private void mtvoi(Views.ViewXY.AxisLayout axisLayout, bool autoAdjustMargins, float axisGap, ref int marginLeft, ref int marginRight, ref int marginTop, ref int marginBottom, bool reserveLabelSpace)
        {
            XAxisAutoPlacement xAxisAutoPlacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
            {
                mtuzk = true;
                xAxisAutoPlacement = axisLayout.m_XAxisAutoPlacement;
            }

            // mtvog must run first: it fills mtuza and returns the count used for every per-axis
            // array here.
            mtuzi = mtvog();
            mtuzb.Clear();
            int i;
            if (autoAdjustMargins)
            {
                // Replaces left and right with the end-label overhang of the X axes when margins
                // auto-adjust.
                mtvoj(mtuzi, ref marginLeft, ref marginRight);
            }

            for (i = 0; i < mtuzi; i++)
            {
                Axes.AxisX axisX = mtuza[i];
                if (!axisX.m_bVisible)
                {
                    continue;
                }

                // A stored height in muddf is reused unless mtuty is set or no height has been
                // measured (zero or less). Otherwise muddf and mucsg are reset to -1, and muddz
                // measures the axis again.
                if (mtuty || axisX.muddf <= 0f)
                {
                    axisX.muddf = -1f;
                    axisX.mucsg = -1f;
                    mtuzb.Add(axisX.muddz(axisLayout, i, axisX.m_dMinimum, axisX.m_dMaximum, mtuvd, mtvnn()));
                }
                else
                {
                    mtuzb.Add(axisX.muddf);
                }
            }

            // mtuzj holds one position per collected axis. It is reallocated only when the count
            // changes, and mtvok fills it.
            if (mtuzj == null || mtuzj.Length != mtuzi)
            {
                mtuzj = new float[mtuzi];
            }

            // Starting edges for stacking: the view's top margin and the bottom edge of mturb
            // minus the bottom margin.
            float topY = m_viewXY.m_iMarginTop;
            float bottomY = mturb - marginBottom - 1;
            // A title with auto-adjusted margins moves the starting edges. A negative measured
            // height means the title has not been measured yet.
            if (axisLayout != null && autoAdjustMargins && m_title != null && m_title.m_bVisible && !m_title.mtwmu)
            {
                if (m_title.mtznu.Height < 0f)
                {
                    m_title.mtznu = Axes.AxisBase.mucuh(m_title.m_strTitleText, m_title.mtsaa, m_title.m_dAngle, mtuvd);
                }

                // The comparisons rely on enum order. Alignments from RightTop through RightBottom
                // push the top edge down by the title height plus 4, and LeftTop through
                // LeftBottom raise the bottom edge by the same amount.
                if (m_title.m_enumAlign >= TitleAlignment.RightTop && m_title.m_enumAlign <= TitleAlignment.RightBottom)
                {
                    topY = m_title.mtznu.Height + 4f;
                }
                else if (m_title.m_enumAlign >= TitleAlignment.LeftTop && m_title.m_enumAlign <= TitleAlignment.LeftBottom)
                {
                    bottomY = mturb - m_title.mtznu.Height - 4f;
                }
            }

            float topStart = topY;
            float bottomStart = bottomY;
            mtuzl = 0f;
            float bottomSpace = 0f;
            // Measures the room the axes need: bottomSpace for the bottom and mtuzl for the top.
            switch (xAxisAutoPlacement)
            {
                case XAxisAutoPlacement.Off:
                    {
                        for (int k = 0; k < mtuzi; k++)
                        {
                            Axes.AxisX axis = mtuza[k];
                            // positionOffset is the unused part of the view height above the axis
                            // Position percentage. With a height of 300, Position 100 gives 0 and
                            // Position 10 gives 270. The conditional returns the same value in
                            // both branches.
                            float positionOffset = ((float)m_viewXY.mtxnc.Height - (float)axis.Position / 100f * (float)m_viewXY.mtxnc.Height == 0f) ? 0f : ((float)m_viewXY.mtxnc.Height - (float)axis.Position / 100f * (float)m_viewXY.mtxnc.Height);
                            // Only the part of an axis's height beyond positionOffset counts. A
                            // 30-pixel axis at Position 100 needs 30, and at Position 10 it needs
                            // nothing.
                            float overflow = mtuzb[k] - positionOffset;
                            bottomSpace = Math.Max(bottomSpace, overflow);
                            // When reserving label space, muddi is used instead of the measured
                            // height whenever muddi is larger.
                            if (reserveLabelSpace && mtuzb[k] < axis.muddi)
                            {
                                bottomSpace = Math.Max(bottomSpace, axis.muddi - positionOffset);
                            }
                        }

                        break;
                    }
                case XAxisAutoPlacement.AllBottom:
                case XAxisAutoPlacement.AllTop:
                case XAxisAutoPlacement.BottomThenTop:
                case XAxisAutoPlacement.TopThenBottom:
                case XAxisAutoPlacement.Explicit:
                    {
                        // AllBottom and BottomThenTop start on the bottom, and TopThenBottom and
                        // AllTop start on the top. Explicit sets the side per axis inside the
                        // loop.
                        bool atBottom = true;
                        if (xAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop || xAxisAutoPlacement == XAxisAutoPlacement.AllBottom)
                        {
                            atBottom = true;
                        }
                        else if (xAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom || xAxisAutoPlacement == XAxisAutoPlacement.AllTop)
                        {
                            atBottom = false;
                        }

                        float bottomPos = bottomStart;
                        float topPos = topStart;
                        int topIndex = -1;
                        int bottomIndex = -1;
                        for (int l = 0; l < mtuzi; l++)
                        {
                            Axes.AxisX axis = mtuza[l];
                            if (xAxisAutoPlacement == XAxisAutoPlacement.Explicit)
                            {
                                atBottom = axis.m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom;
                            }

                            if (atBottom)
                            {
                                bottomIndex++;
                                if (bottomIndex > 0)
                                {
                                    bottomPos += axisGap;
                                }

                                // Axes on one side stack outward, with the gap before every axis
                                // but the first. Two bottom axes of 20 and 30 with a gap of 5 give
                                // a bottomSpace of 20 + 5 + 30 = 55.
                                bottomPos += mtuzb[l];
                                if (bottomSpace < bottomPos - bottomStart)
                                {
                                    bottomSpace = bottomPos - bottomStart;
                                }

                                // Label room is added on top of the running total here, while the
                                // Off case above takes a maximum.
                                if (reserveLabelSpace && mtuzb[l] < axis.muddi)
                                {
                                    bottomSpace += axis.muddi - mtuzb[l];
                                }
                            }
                            else
                            {
                                topIndex++;
                                if (topIndex > 0)
                                {
                                    topPos -= axisGap;
                                }

                                // The top stack grows upward, so its extent is topStart minus
                                // topPos, and it is kept in mtuzl for the margin step below.
                                topPos -= mtuzb[l];
                                if (mtuzl < topStart - topPos)
                                {
                                    mtuzl = topStart - topPos;
                                }

                                if (reserveLabelSpace && mtuzb[l] < axis.muddi)
                                {
                                    mtuzl += axis.muddi - mtuzb[l];
                                }
                            }

                            // Only the two alternating modes switch sides after each axis; the All
                            // modes keep the same side throughout.
                            if (xAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop || xAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom)
                            {
                                atBottom = !atBottom;
                            }
                        }

                        break;
                    }
            }

            float topMargin = 0f;
            float titleHeight = 0f;
            float bottomMargin = 0f;
            // The auto-adjusted margin is the largest of several minimums: the title plus the axis
            // stack, legend space, half the Y-axis end labels, and the room for scroll bars.
            if (autoAdjustMargins)
            {
                if (m_title != null && m_title.m_bVisible && !m_title.mtwmu)
                {
                    if (m_title.mtznu.Width <= 0f)
                    {
                        m_title.mtznu = Axes.AxisBase.mucuh(m_title.m_strTitleText, m_title.mtsaa, m_title.m_dAngle, mtuvd);
                    }

                    titleHeight = m_title.mtznu.Height;
                    // A title adds its height plus 4 to the top or bottom, depending on the
                    // alignment range, and only when its text is not empty.
                    if (m_title.m_enumAlign >= TitleAlignment.RightTop && m_title.m_enumAlign <= TitleAlignment.RightBottom && m_title.m_strTitleText.Length > 0)
                    {
                        topMargin = titleHeight + 4f;
                    }

                    if (m_title.m_enumAlign >= TitleAlignment.LeftTop && m_title.m_enumAlign <= TitleAlignment.LeftBottom && m_title.m_strTitleText.Length > 0)
                    {
                        bottomMargin = titleHeight + 4f;
                    }
                }

                // The top axis stack always adds to the top margin.
                topMargin += mtuzl;
                // Legend boxes add only a minimum: mtuws.mtxje plus the top stack, plus the title
                // height when the title sits in the RightTop to RightBottom range.
                if (m_title.m_enumAlign >= TitleAlignment.RightTop && m_title.m_enumAlign <= TitleAlignment.RightBottom)
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && mtuws != null && topMargin < mtuws.mtxje + mtuzl + titleHeight)
                    {
                        topMargin = mtuws.mtxje + mtuzl + titleHeight;
                    }
                }
                else if (m_viewXY.m_bAutoSpaceLegendBoxes && mtuws != null && topMargin < mtuws.mtxje + mtuzl)
                {
                    topMargin = mtuws.mtxje + mtuzl;
                }

                // Keeps the top margin at least as large as the top axis stack.
                if (topMargin < mtuzl)
                {
                    topMargin = mtuzl;
                }

                // Fractions are dropped by the cast to int.
                marginTop = (int)topMargin;
                // The bottom follows the same pattern, using bottomSpace and mtuws.mtxjg.
                bottomMargin += bottomSpace;
                if (m_title.m_enumAlign >= TitleAlignment.LeftTop && m_title.m_enumAlign <= TitleAlignment.LeftBottom)
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && mtuws != null && bottomMargin < mtuws.mtxjg + bottomSpace + titleHeight)
                    {
                        bottomMargin = mtuws.mtxjg + bottomSpace + titleHeight;
                    }
                }
                else if (m_viewXY.m_bAutoSpaceLegendBoxes && mtuws != null && bottomMargin < mtuws.mtxjg + bottomSpace)
                {
                    bottomMargin = mtuws.mtxjg + bottomSpace;
                }

                marginBottom = (int)bottomMargin;
                float topLabelHeight = 0f;
                float bottomLabelHeight = 0f;
                // Each visible Y axis labels its minimum and maximum at the plot's vertical ends.
                // Half of the tallest end label is reserved so a label centered on the end can
                // fit.
                int yAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0);
                for (int m = 0; m < yAxisCount; m++)
                {
                    Axes.AxisY axisY = m_viewXY.m_listYAxes[m];
                    if (!axisY.m_bVisible)
                    {
                        continue;
                    }

                    // With auto-formatting on, the time format is chosen from the axis range.
                    // Otherwise the axis's own time format string is used.
                    string strLabelsTimeFormat = (axisY.m_bAutoFormatLabels ? Axes.AxisBase.muctw(axisY.m_dMaximum - axisY.m_dMinimum) : axisY.m_strLabelsTimeFormat);
                    bool formatFlag;
                    string maxLabel = axisY.mucub(axisY.m_dMaximum, strLabelsTimeFormat, axisY.m_strLabelsNumberFormat, out formatFlag);
                    string minLabel = axisY.mucub(axisY.m_dMinimum, strLabelsTimeFormat, axisY.m_strLabelsNumberFormat, out formatFlag);
                    global::jjkol labelsFont = axisY.m_labelsFont;
                    // On a reversed axis the minimum sits at the top, so the two labels swap
                    // sides.
                    if (axisY.m_bReversed)
                    {
                        topLabelHeight = Math.Max(topLabelHeight, Axes.AxisBase.mucuh(minLabel, labelsFont, axisY.m_dLabelsAngle, mtuvd).Height);
                        bottomLabelHeight = Math.Max(bottomLabelHeight, Axes.AxisBase.mucuh(maxLabel, labelsFont, axisY.m_dLabelsAngle, mtuvd).Height);
                    }
                    else
                    {
                        topLabelHeight = Math.Max(topLabelHeight, Axes.AxisBase.mucuh(maxLabel, labelsFont, axisY.m_dLabelsAngle, mtuvd).Height);
                        bottomLabelHeight = Math.Max(bottomLabelHeight, Axes.AxisBase.mucuh(minLabel, labelsFont, axisY.m_dLabelsAngle, mtuvd).Height);
                    }
                }

                // A top label 15 pixels tall requires a top margin of at least 7, since 7.5 is
                // truncated.
                marginTop = Math.Max(marginTop, (int)(topLabelHeight / 2f));
                marginBottom = Math.Max(marginBottom, (int)(bottomLabelHeight / 2f));
                if (m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar scrollBar in m_listHorizontalScrollBars)
                    {
                        if (scrollBar.m_alignment == HorizontalScrollBarAlignment.BelowGraph)
                        {
                            // A scroll bar below the graph needs its Y offset plus its height plus
                            // the border on both sides.
                            int requiredBottom = (int)(scrollBar.m_offset.Y + scrollBar.m_size.Height + scrollBar.m_border.m_dWidth * 2.0);
                            if (marginBottom < requiredBottom)
                            {
                                marginBottom = requiredBottom;
                            }
                        }
                        else if (scrollBar.m_alignment == HorizontalScrollBarAlignment.AboveGraph)
                        {
                            // For a bar above the graph the offset is negated. An offset of -10, a
                            // height of 20 and a border of 1 require 10 + 20 + 2 = 32.
                            int requiredTop = (int)(0.0 - scrollBar.m_offset.Y + scrollBar.m_size.Height + scrollBar.m_border.m_dWidth * 2.0);
                            if (marginTop < requiredTop)
                            {
                                marginTop = requiredTop;
                            }
                        }
                    }
                }

                // topY becomes the top edge that mtvok stacks the top axes from.
                topY = Math.Max(topMargin, marginTop);
            }
            else
            {
                // Without auto-adjustment the view's margins are used as copied, raised only to
                // the legend box space.
                marginTop = m_viewXY.m_iMarginTop;
                marginBottom = m_viewXY.m_iMarginBottom;
                // topY is taken before the legend adjustment, so top axes start at the unadjusted
                // margin.
                topY = marginTop;
                if (m_viewXY.m_bAutoSpaceLegendBoxes && mtuws != null)
                {
                    if (marginTop < mtuws.mtxje)
                    {
                        marginTop = (int)mtuws.mtxje;
                    }

                    if (marginBottom < mtuws.mtxjg)
                    {
                        marginBottom = (int)mtuws.mtxjg;
                    }
                }
            }

            // The bottom stacking edge is measured from the final bottom margin, without the
            // one-pixel offset used during measurement.
            bottomY = mturb - marginBottom;
            // Positions the axes using the same order and heights that produced the margins.
            mtvok(axisGap, xAxisAutoPlacement, topY, bottomY);
        }

        /// <summary>
        /// Sets left and right to half the widest end label plus one, and at least half the axis
        /// line width plus one. The incoming values are overwritten, not compared.
        /// </summary>
        private void mtvoj(int axisCount, ref int marginLeft, ref int marginRight)
        {
            int left = 0;
            int right = 0;
            for (int i = 0; i < axisCount; i++)
            {
                Axes.AxisX axisX = mtuza[i];
                // The line width counts for every axis in the range, visible or not.
                int lineWidth = (int)MathRoutines.mtwlf(axisX.mudde);
                if (axisX.m_bVisible)
                {
                    int minLabelWidth = axisX.muddo(axisX.m_dMinimum).Item1;
                    int maxLabelWidth = axisX.muddo(axisX.m_dMaximum).Item1;
                    // Without reversal the minimum label overhangs the left. Label widths of 30
                    // and 41 give a left of 16 and a right of 21; a reversed axis swaps them.
                    if (axisX.m_bReversed)
                    {
                        left = Math.Max(left, maxLabelWidth / 2 + 1);
                        right = Math.Max(right, minLabelWidth / 2 + 1);
                    }
                    else
                    {
                        left = Math.Max(left, minLabelWidth / 2 + 1);
                        right = Math.Max(right, maxLabelWidth / 2 + 1);
                    }
                }

                // A line width of 3 needs at least 2 pixels on each side.
                left = Math.Max(left, lineWidth / 2 + 1);
                right = Math.Max(right, lineWidth / 2 + 1);
            }

            marginLeft = left;
            marginRight = right;
        }

        /// <summary>
        /// Writes the vertical position of each collected axis into mtuzj, using the heights in
        /// mtuzb. Both arrays must hold at least mtuzi entries in mtuza order. A placement outside
        /// the listed cases leaves mtuzj unchanged.
        /// </summary>
        private void mtvok(float axisGap, XAxisAutoPlacement placement, float topY, float bottomY)
        {
            switch (placement)
            {
                // With placement off, every axis gets the same position one pixel below topY, and
                // its own Position setting is used elsewhere.
                case XAxisAutoPlacement.Off:
                    {
                        for (int k = 0; k < mtuzi; k++)
                        {
                            mtuzj[k] = topY + 1f;
                        }

                        break;
                    }
                // Bottom axes stack downward, with Y increasing. With bottomY 400, heights 20 and
                // 30 and a gap of 5, the positions are 400 and 425.
                case XAxisAutoPlacement.AllBottom:
                    {
                        float position = bottomY;
                        for (int j = 0; j < mtuzi; j++)
                        {
                            mtuzj[j] = position;
                            position += mtuzb[j] + axisGap;
                        }

                        break;
                    }
                // Top axes stack upward from topY. With topY 50, heights 20 and 30 and a gap of 5,
                // the positions are 50 and 25.
                case XAxisAutoPlacement.AllTop:
                    {
                        float position = topY;
                        for (int i = 0; i < mtuzi; i++)
                        {
                            mtuzj[i] = position;
                            position -= mtuzb[i] + axisGap;
                        }

                        break;
                    }
                // Alternates sides starting at the bottom, with each side keeping its own running
                // position, as in the measuring pass of mtvoi.
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool atBottom = true;
                        float bottomPos = bottomY;
                        float topPos = topY;
                        for (int n = 0; n < mtuzi; n++)
                        {
                            if (atBottom)
                            {
                                mtuzj[n] = bottomPos;
                                bottomPos += mtuzb[n] + axisGap;
                            }
                            else
                            {
                                mtuzj[n] = topPos;
                                topPos -= mtuzb[n] + axisGap;
                            }

                            atBottom = !atBottom;
                        }

                        break;
                    }
                case XAxisAutoPlacement.TopThenBottom:
                    {
                        bool atBottom = false;
                        float bottomPos = bottomY;
                        float topPos = topY;
                        for (int n = 0; n < mtuzi; n++)
                        {
                            if (atBottom)
                            {
                                mtuzj[n] = bottomPos;
                                bottomPos += mtuzb[n] + axisGap;
                            }
                            else
                            {
                                mtuzj[n] = topPos;
                                topPos -= mtuzb[n] + axisGap;
                            }

                            atBottom = !atBottom;
                        }

                        break;
                    }
                // Each axis uses the side named in its Explicit setting. Any value other than
                // Bottom counts as top.
                case XAxisAutoPlacement.Explicit:
                    {
                        float bottomPos = bottomY;
                        float topPos = topY;
                        for (int n = 0; n < mtuzi; n++)
                        {
                            if (mtuza[n].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                mtuzj[n] = bottomPos;
                                bottomPos += mtuzb[n] + axisGap;
                            }
                            else
                            {
                                mtuzj[n] = topPos;
                                topPos -= mtuzb[n] + axisGap;
                            }
                        }

                        break;
                    }
            }
        }
    }
}
