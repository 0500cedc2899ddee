/*
 * Renders the 3D pie view, lays out 3D bar series, and answers wireframe-style questions about
 * surface series, all through the shared renderer `m_rd` and the view objects `m_view3D` and
 * `m_viewPie3D`. `RenderViewPie3D` sets renderer state, margins and viewport, then calls
 * `RenderPieSlices`. `RenderPieSlices` turns cumulative absolute slice values into angles and
 * sorts the slice geometries with `ComparePieSlicesByDepth`. It draws them in reverse of that
 * order, then projects each visible slice title to the screen and hands it to `DrawTitleAtPoint`.
 * `PrepareBarSeries3D` resets and accumulates totals in `m_view3D.m_barViewOptions`, then uses
 * `BuildBarGroups` to group values and sets per-value placement fields according to the grouping
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM {
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable {
        /// <summary>
        /// Draws one title centred on a screen point. It builds a text list whose shadow items come
        /// before the main item, computes a bounding rectangle around the centre returned by
        /// `mtvij`, stores that rectangle in whole numbers in `title.mtznt`, and draws the fill and
        /// border before the text. At the end it sets the `mtsbv` state and restores flat shading
        /// from `m_view3D`.
        /// </summary>
        private void DrawTitleAtPoint(PointFloat screenPoint, Titles.SeriesTitle3DBase title) {
            // The measured text size is cached in `title.mtsnr` and re-measured only while it is
            // `Empty`. Callers that change the text must reset it first, as `RenderPieSlices`
            // does.
            if (title.mtsnr == RenderingDefinitions.RectangleRD.Empty) {
                title.mtsnr = mtuvd(title.m_strTitleText, title.mtsaa);
            }
            List<jjkoa> textItems = new List<jjkoa>();
            RenderingDefinitions.PointFloat position = new RenderingDefinitions.PointFloat(screenPoint.X, screenPoint.Y);
            var textItem = new jjkoa(title, title, title.m_strTitleText, position, title.mtsaa, title.mtsnw, jjkmq.mtsix, jjkmq.mtsix, title.m_dAngle, ref title.mtsnr);
            // Only the title that `mtuqb.mtxni.mtsbb` points to, and only while its
            // `m_mouseHighlight` is non-zero, has the item's `mtsnw` value replaced by
            // `mtvpy(title)`.
            if (ReferenceEquals(title, mtuqb.mtxni.mtsbb) && (title.m_mouseHighlight != 0)) {
                textItem.mtsnw = mtvpy(title);
            }
            // Shadow items are added before the main item, so in the list passed to `mttdr` the
            // text follows its shadows.
            textItems.AddRange(title.m_shadow.mtxcn(textItem));
            textItems.Add(textItem);
            RenderingDefinitions.PointFloat center = mtvij(textItem, mtuvd);
            // The rectangle is centred on the computed centre using the cached size. For example,
            // a centre of (100, 50) and a size of 40×20 give the rectangle (80, 40, 40, 20).
            RenderingDefinitions.RectangleRD bounds = new RenderingDefinitions.RectangleRD(center.X - title.mtsnr.Width / 2, center.Y - title.mtsnr.Height / 2, title.mtsnr.Width, title.mtsnr.Height);

            // Casting to int truncates the fractional part, so a location of 80.7 is stored as 80.
            title.mtznt.X = (int)bounds.Location.X;
            title.mtznt.Y = (int)bounds.Location.Y;
            title.mtznt.Width = (int)bounds.Size.Width;
            title.mtznt.Height = (int)bounds.Size.Height;
            title.mtzny();

            // When the renderer reports `FeatureNumberViewPie3D`, `mudzp` is called before the
            // title state is set and anything is drawn.
            if (m_rd.muduu() == FeatureNumberViewPie3D) {
                m_rd.mudzp();
            }

            m_rd.mtter(jjklw.mtsbs, jjkmg.mtshi);
            // The fill and border use the full title rectangle, the relative point (0.5, 0.5) and
            // the title's angle, so they are drawn with the same rotation as the text item.
            mtvpu(bounds, new RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, false, RenderingDefinitions.RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, false);
            m_rd.mttdr(textItems, false);

            m_rd.mtter(jjklw.mtsbv, true);
            m_rd.mudvu(m_view3D.m_bUseFlatShading);
        }

        /// <summary>
        /// Sets four renderer values for surface fade-away, but only when `m_rd.muebe()` is true.
        /// The fade factor is 1 − `m_dFadeAway`/100, clamped to [0, 1]. For example, 30 gives 0.7
        /// and 150 gives 0. A value of 0 or less disables fading, and the fourth value is then 1.
        /// </summary>
        private void ApplySurfaceFadeAway(Series3D.SurfaceSeries3DBase series) {
            bool fadeEnabled = false;
            float fadeFactor = 0;
            if (series.m_dFadeAway > 0) {
                fadeEnabled = true;
                fadeFactor = 1f - (float)series.m_dFadeAway / 100f;
                if (fadeFactor > 1) {
                    fadeFactor = 1;
                }
                if (fadeFactor < 0) {
                    fadeFactor = 0;
                }
            }

            if (m_rd.muebe()) {
                if (fadeEnabled) {
                    // The first and third values are minus and plus half of the view depth. A
                    // depth of 100 sends −50 and 50. The two branches differ only in the fourth
                    // value.
                    m_rd.mudvr(jjkxj.mudtt(82369), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.mudvr(jjkxj.mudtt(82396), 1);
                    m_rd.mudvr(jjkxj.mudtt(82391), (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.mudvr(jjkxj.mudtt(81954), fadeFactor);
                    m_rd.mudvs();
                }
                else {
                    m_rd.mudvr(jjkxj.mudtt(82369), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.mudvr(jjkxj.mudtt(82396), 1);
                    m_rd.mudvr(jjkxj.mudtt(82391), (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.mudvr(jjkxj.mudtt(81954), 1);
                    m_rd.mudvs();
                }
            }
        }

        /// <summary>
        /// Recomputes the bar totals in `m_view3D.m_barViewOptions` from the visible series, then
        /// assigns per-value index and stack-base fields according to `m_enumViewGrouping`. An
        /// empty list returns before the totals are reset, so they keep their previous values.
        /// Grouping modes not named in the switch only get the totals.
        /// </summary>
        private void PrepareBarSeries3D(List<Series3D.BarSeries3D> barSeries) {
            if (barSeries.Count < 1) {
                return;
            }
            List<jjkud> groups = null;

            m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
            m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0;

            foreach (var series in barSeries) {
                if (series.m_bVisible) {
                    if (series != null) {
                        series.muegn(m_view3D);
                    }
                    m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;
                    // The total width adds every bar plus the spacing between neighbouring bars.
                    // With a bar width of 2, 5 points and spacing 0.5, this adds 2·5 + 4·0.5 = 12.
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth += series.m_dBarWidth * series.m_iActualPointCount + ((series.m_iActualPointCount - 1) * m_view3D.m_barViewOptions.m_dBarSpacing);
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += series.m_iActualPointCount;
                    if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < series.m_iActualPointCount) {
                        m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = series.m_iActualPointCount;
                    }
                }
            }
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping) {
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                case BarViewGrouping3D.GroupedByXValue: {
                        groups = BuildBarGroups(barSeries);
                        int groupCount = groups.Count;
                        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++) {
                            double positionSum = 0;
                            // Each group adds one gap fewer than its number of values. A group of
                            // 3 values contributes 2 gaps.
                            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += groups[groupIndex].mtwui.Count - 1;
                            int valueCount = groups[groupIndex].mtwui.Count;
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
                                positionSum += groups[groupIndex].mtwuh;
                                var value = groups[groupIndex].mtwui[valueIndex];
                                // In grouped modes, each value's `mtwtb` becomes its position
                                // within its group, and `mtwtd` (the stack base) is zeroed because
                                // grouped bars do not stack.
                                value.mtwtb = valueIndex;
                                value.mtwtd = 0;
                            }
                            groups[groupIndex].mtwuh = positionSum / valueCount;
                        }
                        break;
                    }
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue: {
                        groups = BuildBarGroups(barSeries);
                        int groupCount = groups.Count;
                        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++) {
                            double stackBase = 0;
                            int valueCount = groups[groupIndex].mtwui.Count;
                            // `mtwtd` receives the running sum of the Y values of the earlier
                            // values in the same group, taken with their signs. For Y values 3, −1
                            // and 4 the bases are 0, 3 and 2.
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
                                var value = groups[groupIndex].mtwui[valueIndex];
                                value.mtwtd = stackBase;
                                value.mtwtb = 0;
                                stackBase += value.Y;
                            }
                        }
                        break;
                    }
                case BarViewGrouping3D.StackedStretchedToSum: {
                        groups = BuildBarGroups(barSeries);
                        int groupCount = groups.Count;
                        for (int groupIndex = 0; groupIndex < groupCount; groupIndex++) {
                            double stackBase = 0;
                            int valueCount = groups[groupIndex].mtwui.Count;
                            // Uses the same stack-base rule as the stacked modes above, but leaves
                            // `mtwtb` as it was.
                            for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
                                var value = groups[groupIndex].mtwui[valueIndex];
                                value.mtwtd = stackBase;
                                stackBase += value.Y;
                            }
                        }
                        break;
                    }
                case BarViewGrouping3D.Manhattan: {
                        // In Manhattan mode, visible series get consecutive `muatq` indices 0, 1,
                        // 2… in list order. Hidden series keep whatever value they had. No groups
                        // are built.
                        int visibleIndex = 0;
                        int seriesCount = barSeries.Count;
                        for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++) {
                            if (barSeries[seriesIndex].m_bVisible) {
                                barSeries[seriesIndex].muatq = visibleIndex++;
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Builds bar groups for the current grouping mode and links each grouped value back to its
        /// group through `mtwte`. Each group sums the absolute Y values of its members in `mtwuj`
        /// and their bar widths in `mtwuk`, and each value gets its offset within the group in
        /// `mtwtc`. Modes not named in the switch return an empty list.
        /// </summary>
        internal List<jjkud> BuildBarGroups(List<Series3D.BarSeries3D> barSeries) {
            List<jjkud> groups = new List<jjkud>();
            int maxValueCount = 0;
            foreach (var series in barSeries) {
                // The index range covers the longest `m_aValues` array among visible series.
                // Series whose arrays are null are ignored here.
                if (series.m_bVisible && series.m_aValues != null) {
                    maxValueCount = maxValueCount < series.m_aValues.Length ? series.m_aValues.Length : maxValueCount;
                }
            }
            int valueIndex = 0;
            double offset = 0;
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping) {
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedStretchedToSum:
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                // Indexed modes make one group per value index. The group collects that index from
                // every visible series whose `m_iActualPointCount` is larger than the index.
                case BarViewGrouping3D.GroupedIndexed: {
                        int groupPosition = 0;
                        for (; valueIndex < maxValueCount; valueIndex++) {
                            jjkud group = new jjkud();
                            double width = 0;
                            int seriesCount = barSeries.Count;
                            for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++) {
                                if (barSeries[seriesIndex].m_bVisible && valueIndex < barSeries[seriesIndex].m_iActualPointCount) {
                                    // `mtwuh` is the ordinal of the group among the non-empty
                                    // groups. It does not count indices that produced no group.
                                    group.mtwuh = groupPosition;
                                    width += barSeries[seriesIndex].m_dBarWidth / 2d;
                                    // The offset is the total bar width of the earlier series in
                                    // this group. With widths 2 and 3 the offsets are 0 and 2, and
                                    // `mtwuk` becomes 5.
                                    barSeries[seriesIndex].m_aValues[valueIndex].mtwtc = offset;
                                    group.mtwuj += System.Math.Abs(barSeries[seriesIndex].m_aValues[valueIndex].Y);
                                    group.mtwui.Add(barSeries[seriesIndex].m_aValues[valueIndex]);
                                    group.mtwuk += barSeries[seriesIndex].m_dBarWidth;
                                    barSeries[seriesIndex].m_aValues[valueIndex].mtwte = group;
                                    width += barSeries[seriesIndex].m_dBarWidth / 2d + m_view3D.m_barViewOptions.m_dBarSpacing;
                                    offset += barSeries[seriesIndex].m_dBarWidth;
                                }
                            }
                            // An index at which no visible series has a point produces no group
                            // and does not advance `groupPosition`.
                            if (0 < group.mtwui.Count) {
                                groups.Add(group);
                                groupPosition++;
                                offset = 0;
                            }
                        }
                        break;
                    }
                case BarViewGrouping3D.StackedByXValue:
                // X-value modes group points whose X values are exactly equal as doubles, so 1.0
                // and 1.0000001 form separate groups. Each point is matched against the existing
                // groups one by one, and the first group with the same key wins.
                case BarViewGrouping3D.GroupedByXValue: {
                        {
                            int seriesCount = barSeries.Count;
                            for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++) {
                                if (barSeries[seriesIndex].m_bVisible) {
                                    double width = 0;
                                    for (valueIndex = 0; valueIndex < barSeries[seriesIndex].m_iActualPointCount; valueIndex++) {
                                        bool found = false;
                                        foreach (var group in groups) {
                                            if (group.mtwuh == barSeries[seriesIndex].m_aValues[valueIndex].X) {
                                                found = true;
                                                width += barSeries[seriesIndex].m_dBarWidth / 2d;
                                                group.mtwuj += System.Math.Abs(barSeries[seriesIndex].m_aValues[valueIndex].Y);
                                                // `mtwtb` records the value's position inside its
                                                // group, and `mtwtf` records the series that owns
                                                // it. The second pass below needs that series to
                                                // read the bar width.
                                                barSeries[seriesIndex].m_aValues[valueIndex].mtwtb = group.mtwui.Count;
                                                barSeries[seriesIndex].m_aValues[valueIndex].mtwtf = barSeries[seriesIndex];
                                                group.mtwui.Add(barSeries[seriesIndex].m_aValues[valueIndex]);
                                                group.mtwuk += barSeries[seriesIndex].m_dBarWidth;
                                                barSeries[seriesIndex].m_aValues[valueIndex].mtwte = group;
                                                width += barSeries[seriesIndex].m_dBarWidth / 2d + m_view3D.m_barViewOptions.m_dBarSpacing;
                                                break;
                                            }
                                        }
                                        if (!found) {
                                            // A new group uses the point's X value as its key in
                                            // `mtwuh`, and its first member has position 0.
                                            jjkud newGroup = new jjkud();
                                            barSeries[seriesIndex].m_aValues[valueIndex].mtwtb = 0;
                                            barSeries[seriesIndex].m_aValues[valueIndex].mtwtf = barSeries[seriesIndex];
                                            newGroup.mtwuh = barSeries[seriesIndex].m_aValues[valueIndex].X;
                                            newGroup.mtwuj = System.Math.Abs(barSeries[seriesIndex].m_aValues[valueIndex].Y);
                                            newGroup.mtwui.Add(barSeries[seriesIndex].m_aValues[valueIndex]);
                                            newGroup.mtwuk = barSeries[seriesIndex].m_dBarWidth;
                                            barSeries[seriesIndex].m_aValues[valueIndex].mtwte = newGroup;
                                            groups.Add(newGroup);
                                        }
                                    }
                                }
                            }
                        }

                        {
                            // Offsets are assigned only after all series have been grouped, so
                            // they follow the order in which the values joined the group. For
                            // example, series A (width 2) and then B (width 3) at the same X give
                            // offsets 0 and 2.
                            int groupCount = groups.Count;
                            for (int groupIndex = 0; groupIndex < groupCount; groupIndex++) {
                                var group = groups[groupIndex];
                                offset = 0;
                                int valueCount = group.mtwui.Count;
                                for (valueIndex = 0; valueIndex < valueCount; valueIndex++) {
                                    group.mtwui[valueIndex].mtwtc = offset;
                                    offset += group.mtwui[valueIndex].mtwtf.m_dBarWidth;
                                }
                            }
                        }
                        break;
                    }
            }
            return groups;
        }

        /// <summary>
        /// Returns true for plain Wireframe or Dots on grid and mesh series, and for plain
        /// Wireframe on waterfall series. Any other series type returns false.
        /// </summary>
        private bool IsWireframeSingleColor(Series3D.SurfaceSeries3DBase series) {
            if (series is Series3D.SurfaceGridSeries3D) {
                var gridType = (series as Series3D.SurfaceGridSeries3D).m_wireframeType;
                if (gridType == SurfaceWireframeType3D.Wireframe || gridType == SurfaceWireframeType3D.Dots) {
                    return true;
                }
            }
            else if (series is Series3D.SurfaceMeshSeries3D) {
                var meshType = (series as Series3D.SurfaceMeshSeries3D).m_wireframeType;
                if (meshType == SurfaceWireframeType3D.Wireframe || meshType == SurfaceWireframeType3D.Dots) {
                    return true;
                }
            }
            else if (series is Series3D.WaterfallSeries3D) {
                if ((series as Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true for the source-point-coloured wireframe or dots types on grid and mesh
        /// series, and for the source-point-coloured wireframe style on waterfall series. Any other
        /// series type returns false.
        /// </summary>
        private bool IsWireframeSourcePointColored(Series3D.SurfaceSeries3DBase series) {
            if (series is Series3D.SurfaceGridSeries3D) {
                var gridType = (series as Series3D.SurfaceGridSeries3D).m_wireframeType;
                if (gridType == SurfaceWireframeType3D.WireframeSourcePointColored || gridType == SurfaceWireframeType3D.DotsSourcePointColored) {
                    return true;
                }
            }
            else if (series is Series3D.SurfaceMeshSeries3D) {
                var meshType = (series as Series3D.SurfaceMeshSeries3D).m_wireframeType;
                if (meshType == SurfaceWireframeType3D.WireframeSourcePointColored || meshType == SurfaceWireframeType3D.DotsSourcePointColored) {
                    return true;
                }
            }
            else if (series is Series3D.WaterfallSeries3D) {
                if ((series as Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true for the wireframe or dots types paletted by Y on grid and mesh series, and
        /// for the wireframe style paletted by Y on waterfall series. Any other series type returns
        /// false.
        /// </summary>
        private bool IsWireframePalettedByY(Series3D.SurfaceSeries3DBase series) {
            if (series is Series3D.SurfaceGridSeries3D) {
                var gridType = (series as Series3D.SurfaceGridSeries3D).m_wireframeType;
                if (gridType == SurfaceWireframeType3D.WireframePalettedByY || gridType == SurfaceWireframeType3D.DotsPalettedByY) {
                    return true;
                }
            }
            else if (series is Series3D.SurfaceMeshSeries3D) {
                var meshType = (series as Series3D.SurfaceMeshSeries3D).m_wireframeType;
                if (meshType == SurfaceWireframeType3D.WireframePalettedByY || meshType == SurfaceWireframeType3D.DotsPalettedByY) {
                    return true;
                }
            }
            else if (series is Series3D.WaterfallSeries3D) {
                if ((series as Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true for the wireframe or dots types paletted by value on grid and mesh series,
        /// and for the wireframe style paletted by value on waterfall series. Any other series type
        /// returns false.
        /// </summary>
        private bool IsWireframePalettedByValue(Series3D.SurfaceSeries3DBase series) {
            if (series is Series3D.SurfaceGridSeries3D) {
                var gridType = (series as Series3D.SurfaceGridSeries3D).m_wireframeType;
                if (gridType == SurfaceWireframeType3D.WireframePalettedByValue || gridType == SurfaceWireframeType3D.DotsPalettedByValue) {
                    return true;
                }
            }
            else if (series is Series3D.SurfaceMeshSeries3D) {
                var meshType = (series as Series3D.SurfaceMeshSeries3D).m_wireframeType;
                if (meshType == SurfaceWireframeType3D.WireframePalettedByValue || meshType == SurfaceWireframeType3D.DotsPalettedByValue) {
                    return true;
                }
            }
            else if (series is Series3D.WaterfallSeries3D) {
                if ((series as Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true for any of the four dots types, but only for grid and mesh series.
        /// Waterfall series and all other types return false.
        /// </summary>
        private bool IsWireframeDots(Series3D.SurfaceSeries3DBase series) {
            if (series is Series3D.SurfaceGridSeries3D) {
                var gridType = (series as Series3D.SurfaceGridSeries3D).m_wireframeType;
                if (gridType == SurfaceWireframeType3D.Dots || gridType == SurfaceWireframeType3D.DotsPalettedByY || gridType == SurfaceWireframeType3D.DotsPalettedByValue || gridType == SurfaceWireframeType3D.DotsSourcePointColored) {
                    return true;
                }
            }
            else if (series is Series3D.SurfaceMeshSeries3D) {
                var meshType = (series as Series3D.SurfaceMeshSeries3D).m_wireframeType;
                if (meshType == SurfaceWireframeType3D.Dots || meshType == SurfaceWireframeType3D.DotsPalettedByY || meshType == SurfaceWireframeType3D.DotsPalettedByValue || meshType == SurfaceWireframeType3D.DotsSourcePointColored) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds a point on the edge of a possibly rotated ellipse, fitted to `bounds`, in the
        /// direction from `center` towards `target`. The direction is rotated by `angle`, passed
        /// with the half-axes to `MathRoutines.mtwkp`, given the sign of the direction's Y, rotated
        /// back, and subtracted from `center`.
        /// </summary>
        private RenderingDefinitions.PointFloat GetEllipseEdgePoint(RenderingDefinitions.PointFloat center, RenderingDefinitions.PointFloat target, RenderingDefinitions.RectangleRD bounds, double angle) {
            // Rotation is applied only when the angle, reduced modulo 2π, is larger than `cdDIT`.
            // Angles of 0 or whole turns skip both rotations.
            bool isRotated = System.Math.Abs(angle % (System.Math.PI * 2)) > cdDIT;

            var direction = target - center;
            if (isRotated) {
                direction.mtsmt((float)angle);
            }
            RenderingDefinitions.PointFloat edgeOffset = MathRoutines.mtwkp(bounds.Width / 2, bounds.Height / 2, -direction.X / direction.Y) * (float)(direction.Y < 0 ? -1 : 1);
            if (isRotated) {
                edgeOffset.mtsmt(-(float)angle);
            }
            return center - edgeOffset;
        }

        /// <summary>
        /// Sets the `mtsch` and `mtsdg` renderer states to the same flag, and passes the opposite
        /// flag to `mtvkg`.
        /// </summary>
        private void SetDepthState(bool enabled) {
            m_rd.mtter(jjklw.mtsch, enabled);
            m_rd.mtter(jjklw.mtsdg, enabled);
            mtvkg(!enabled);
        }

        /// <summary>
        /// Renders the whole 3D pie view. If the renderer or the pie view is null, it reports a
        /// recoverable null-reference message and returns. Otherwise it sets up the viewport and
        /// camera, draws the slices, restores the previous viewport, and then draws the titles laid
        /// out earlier.
        /// </summary>
        internal void RenderViewPie3D() {
            if (m_rd == null || m_viewPie3D == null) {
                mtucv(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, jjkxj.mudtt(81983), null, false, null);
                return;
            }

            m_rd.mudzp();

            if (m_viewPie3D.mtxng.HasFlag(jjkrt.mttnp)) {
                m_viewPie3D.muehg();
            }

            RenderingDefinitions.RectangleRD previousViewport = RenderingDefinitions.RectangleRD.Empty;
            m_rd.mttdv(previousViewport);

            // `mtvez` runs between the `mtshi` and `mtshj` settings of the `mtsbs` state.
            m_rd.mtter(jjklw.mtsbs, jjkmg.mtshi);
            mtvez();
            m_rd.mtter(jjklw.mtsbs, jjkmg.mtshj);

            // The title layout is computed before the margins are applied and is drawn by `mtvme`
            // only after the pie and the viewport restore.
            jjkuo titleLayout = m_viewPie3D.mtynz(mtuui, mtuvd);

            m_rd.muefu(m_viewPie3D.m_iMarginLeft, m_viewPie3D.m_iMarginTop, m_viewPie3D.m_iMarginRight, m_viewPie3D.m_iMarginBottom);

            if (m_viewPie3D != null) {
                m_viewPie3D.muegn(this);
            }
            RenderingDefinitions.RectangleRD viewRect = m_viewPie3D.mtxnc;
            // `muebi` returns the viewport that was active before. It is kept so that `mtvkm` can
            // restore it after the pie and `mtxnq` have been drawn.
            previousViewport = m_rd.muebi(viewRect);
            m_rd.mttdv(viewRect);
            m_viewPie3D.mtxpi();

            m_rd.mudvu(false);

            m_rd.muecv(m_viewPie3D.m_camera.mtysl);

            m_rd.mtten(true);
            RenderPieSlices();

            m_rd.mudzp();

            m_viewPie3D.mtxnq(m_rd, false);
            mtvkm(previousViewport);

            m_rd.mudzp();

            mtvme(titleLayout);

            m_viewPie3D.mtxnn();
            mtvhd(m_viewPie3D);
        }

        /// <summary>
        /// Computes slice angles, sorts and draws the slice geometry with lighting and highlight
        /// colours, then projects and draws the visible slice titles. It returns early, drawing
        /// nothing, when there are no slices or when the total `mtyqh` is 0 or less.
        /// </summary>
        private void RenderPieSlices() {
            m_rd.mudvt(jjkmb.mtsgc, m_viewPie3D.m_camera.mtysb);
            m_rd.mudvt(jjkmb.mtsgd, m_viewPie3D.m_camera.mtyse);

            // Read before drawing, because the renderer state is changed below. It decides whether
            // `mudzp` is called after the slices are drawn.
            bool isPieViewUsingHardware3D = m_rd.muduu() == FeatureNumberViewPie3D;

            if (m_viewPie3D.mtyqv()) {
                m_viewPie3D.mttkt();
            }
            m_viewPie3D.mtyqs();

            int sliceCount = m_viewPie3D.mtyqg;
            if (sliceCount < 1 || m_viewPie3D.mtyqh <= 0) {
                return;
            }

            List<jjkvq> sliceGeometries = new List<jjkvq>(sliceCount);
            double width = m_viewPie3D.m_dimensions.m_dWidth;
            double height = m_viewPie3D.m_dimensions.m_dHeight;
            double depth = m_viewPie3D.m_dimensions.m_dDepth;

            double cumulativeValue = 0;
            // A NaN start angle is treated as 0 degrees.
            double startAngle = MathRoutines.DegreesAsRadians(m_viewPie3D.m_dStartAngle);
            if (double.IsNaN(startAngle)) {
                startAngle = 0;
            }
            double sliceStartAngle = startAngle;

            for (int sliceIndex = 0; sliceIndex < sliceCount; sliceIndex++) {
                var slice = m_viewPie3D.m_listPieItems[sliceIndex];
                if (slice != null) {
                    slice.muegn(m_viewPie3D);
                }

                // Angles come from the running sum of absolute values divided by the total. With a
                // total of 10, values 2, 3 and 5, and a start of 0, the slices end at 0.4π, π and
                // 2π. A NaN value adds no geometry and does not move the next slice's start.
                if (!double.IsNaN(slice.m_dValue)) {
                    cumulativeValue += System.Math.Abs(slice.m_dValue);
                    double sliceEndAngle = System.Math.PI * 2 * cumulativeValue / m_viewPie3D.mtyqh + startAngle;
                    if (double.IsNaN(sliceEndAngle)) {
                        sliceEndAngle = sliceStartAngle;
                    }
                    // `mtyqa` receives the new angles and dimensions only when the slice's `mtypx`
                    // is set. `mtypm` with the camera vector runs for every non-NaN slice.
                    if (slice.mtypx) {
                        slice.mtyqa(sliceStartAngle, sliceEndAngle, width, height, depth);
                    }
                    slice.mtypw.mtypm(m_viewPie3D.m_camera.mtysd);
                    sliceGeometries.Add(slice.mtypw);
                    sliceStartAngle = sliceEndAngle;
                }
            }

            var depthComparison = new Comparison<jjkvq>(ComparePieSlicesByDepth);
            sliceGeometries.Sort(depthComparison);

            var lights = mtvkb(m_viewPie3D);
            m_rd.mudze(lights, m_viewPie3D.m_camera.mtysd);

            m_rd.mtter(jjklw.mtsch, true);

            int geometryCount = sliceGeometries.Count;
            SharpDX.Matrix worldMatrix = m_mtxIdentity;
            // The sorted list is walked from its end, so the geometries that
            // `ComparePieSlicesByDepth` ranks highest are drawn first.
            for (int geometryIndex = geometryCount - 1; 0 <= geometryIndex; geometryIndex--) {
                var geometry = sliceGeometries[geometryIndex];
                var slice = geometry.mtypl;

                // Exploded slices are translated by their `mtypr` vector. The others use the
                // identity matrix, so an earlier slice's translation does not carry over.
                if (slice.m_bExplode) {
                    worldMatrix = SharpDX.Matrix.Translation(slice.mtypr);
                }
                else {
                    worldMatrix = m_mtxIdentity;
                }
                m_rd.mudvt(jjkmb.mtsgm, worldMatrix);

                // All slices share the view's material. Its colour is saved here and restored
                // after each draw, so a highlight mix affects only the current slice.
                ElvaRo.RenderingEngine.RenderingEngineBase.xwbyz material = m_viewPie3D.m_material.mtyoy;
                var originalColor = material.mttyy;
                if (slice.IsHighlighted()) {
                    slice.mtups = slice.m_mouseHighlight != 0;
                    RenderingDefinitions.ColorRD highlightColor = jjkrh.mttis(DefaultColors.mtujj);
                    // Blinking slices increment `mtuqz` and mix with `mtuqh` instead of the
                    // default highlight colour. The mix uses a weight of 50.
                    if (slice.m_bBlinkOnMouseOver) {
                        this.mtuqz++;
                        highlightColor = mtuqh;
                    }
                    material.mttyy = material.mttyy.mtssg(highlightColor, 50);
                }
                else {
                    slice.mtups = false;
                }
                m_rd.mtyqq(material);
                m_rd.mudyc(geometry.mtypg);

                material.mttyy = originalColor;
            }
            // The world matrix is reset to identity after the loop, so later drawing is not offset
            // by the last exploded slice.
            m_rd.mudvt(jjkmb.mtsgm, m_mtxIdentity);

            m_rd.mtter(jjklw.mtsch, false);

            m_rd.mtter(jjklw.mtpxq, RenderingDefinitions.ColorRD.Black.mtssf());
            m_rd.mtyqq(m_viewPie3D.mtzid);
            m_rd.mudzf();

            if (isPieViewUsingHardware3D) {
                m_rd.mudzp();
            }
            // The viewport is set to the full area (0, 0, `mturc`, `mturb`) before the titles are
            // projected to screen coordinates.
            m_rd.muebi(new RenderingDefinitions.RectangleRD(0, 0, mturc, mturb));

            m_viewPie3D.mtxpi();
            m_rd.muecv(m_viewPie3D.m_camera.mtysl);

            for (int sliceIndex = 0; sliceIndex < sliceCount; sliceIndex++) {
                var slice = m_viewPie3D.m_listPieItems[sliceIndex];
                if (slice.m_title.m_bVisible) {
                    SharpDX.Vector3 titlePosition = default(SharpDX.Vector3);
                    // Title alignments other than Center and Outside leave the position at the
                    // zero vector before the offsets are added.
                    switch (slice.m_titleAlign) {
                        case AlignmentPie3DTitle.Center:
                            titlePosition = slice.mtyps;
                            break;
                        case AlignmentPie3DTitle.Outside:
                            titlePosition = slice.mtypt;
                            break;
                    }
                    titlePosition.X += (float)slice.m_title.m_worldOffset.m_dX;
                    // Besides the title's own world offset, Y is raised by half the pie height.
                    titlePosition.Y += (float)(slice.m_title.m_worldOffset.m_dY + m_viewPie3D.m_dimensions.m_dHeight / 2);
                    titlePosition.Z += (float)slice.m_title.m_worldOffset.m_dZ;

                    m_viewPie3D.mtxpi();
                    var projected = mtuqb.mtzil(titlePosition, false);
                    PointFloat screenPoint = new PointFloat(projected.X, projected.Y);

                    string originalText = slice.m_title.m_strTitleText;
                    // The cached size is cleared so that `DrawTitleAtPoint` measures the replaced
                    // text. The original text is restored after drawing, so the formatted value or
                    // percentage is never kept.
                    slice.m_title.mtsnr = RenderingDefinitions.RectangleRD.Empty;
                    if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Values) {
                        slice.m_title.m_strTitleText = slice.m_dValue.ToString(m_viewPie3D.m_strTitlesNumberFormat);
                    }
                    else if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents) {
                        // The percentage is the value divided by the total, times 100. A value of
                        // 2 with a total of 10 gives 20 before formatting and the suffix are
                        // added.
                        double percent = slice.m_dValue / m_viewPie3D.mtyqh * 100;
                        slice.m_title.m_strTitleText = percent.ToString(m_viewPie3D.m_strTitlesNumberFormat) + jjkxj.mudtt(82029);
                    }

                    DrawTitleAtPoint(screenPoint, slice.m_title);

                    slice.m_title.m_strTitleText = originalText;
                }
            }
            m_viewPie3D.mtxpi();
            m_rd.muecv(m_viewPie3D.m_camera.mtysl);
        }

        /// <summary>
        /// Ranks two slice geometries for the depth sort. Each geometry scores one point for each
        /// of `mtypi` and `mtypj` whose dot product with the camera vector `mtysd` is positive,
        /// giving 0 to 2. The lower score sorts first, and ties are broken by ascending `mtypk`.
        /// For example, dots of 0.3 and −0.2 (score 1) against 0.1 and 0.4 (score 2) return −1.
        /// </summary>
        private int ComparePieSlicesByDepth(jjkvq first, jjkvq second) {
            float firstStartDot = SharpDX.Vector3.Dot(first.mtypi, m_viewPie3D.m_camera.mtysd);
            float secondStartDot = SharpDX.Vector3.Dot(second.mtypi, m_viewPie3D.m_camera.mtysd);
            float firstEndDot = SharpDX.Vector3.Dot(first.mtypj, m_viewPie3D.m_camera.mtysd);
            float secondEndDot = SharpDX.Vector3.Dot(second.mtypj, m_viewPie3D.m_camera.mtysd);
            int firstScore = 0 < firstStartDot ? 1 : 0;
            firstScore += 0 < firstEndDot ? 1 : 0;
            int secondScore = 0 < secondStartDot ? 1 : 0;
            secondScore += 0 < secondEndDot ? 1 : 0;

            if (firstScore < secondScore) {
                return -1;
            }
            else if (secondScore < firstScore) {
                return 1;
            }
            else {
                if (first.mtypk < second.mtypk) {
                    return -1;
                }
                else if (second.mtypk < first.mtypk) {
                    return 1;
                }
                else {
                    return 0;
                }
            }
        }
    }
}
