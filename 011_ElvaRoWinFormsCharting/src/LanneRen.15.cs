/*
 * Renders parts of the 3D chart: it sets surface series depth and fade parameters, lays out 3D
 * bars, classifies surface wireframe styles, offsets rotated labels, toggles depth testing and
 * draws the 3D pie view. Bar layout runs in two steps. CreateSumList gathers the values of visible
 * bar series into groups, one per index or per X value, and links each value back to its group.
 * renderBarSeries3D then writes horizontal or vertical offsets into those values according to the
 * grouping mode. The pie view method sets up the viewport, background and camera, draws the slices
 * back to front, then draws titles and axes.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.ComponentModel;
using global::System.Drawing;
using global::System.Runtime.InteropServices;
using global::System.Windows.Forms;
using global::System.Linq;
using global::System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewChart.AxisElements.Axis3D;
using global::System.Drawing.Design;
using ElvaRo.WinForms.Charting.AxisOperations;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Legend;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.ImageExport;
using ElvaRo.WinForms.Charting.AxisOperations.CustomTicks;
using ElvaRo.WinForms.Charting.Views.ViewS3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewSmith3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar3D;
using System.Windows.Media.Media3D;
using SharpDX;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Konva3D;
using ElvaRo.WinForms.Charting.Views.View2DSpectrogram;
using ElvaRo.WinForms.Charting.Views.ViewParallelCoordinates;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        #region Render series

        /// <summary>
        /// Renders the suface series (grids, meshes, waterfalls)
        /// </summary>
        private void renderSurfaceSeries(SurfaceSeries3DBase series)
        {
            // Fading counts as active only when m_dFadeAway is above zero. Alpha is 1 - fade/100,
            // clamped to [0, 1]. For example, 25 gives 0.75, and 150 gives -0.5, which is clamped
            // to 0.
            bool surfaceIs3D = false;
            float surfaceAlpha = 0;
            if (series.m_dFadeAway > 0)
            {
                surfaceIs3D = true;
                surfaceAlpha = 1 - (float)series.m_dFadeAway / 100;
                if (surfaceAlpha > 1)
                {
                    surfaceAlpha = 1;
                }
                if (surfaceAlpha < 0)
                {
                    surfaceAlpha = 0;
                }
            }

            // Parameters are sent, and EndSeriesRendering is called, only when
            // BeginSeriesRendering returns true, so End is never paired with a failed Begin.
            if (m_rd.BeginSeriesRendering())
            {
                // Both branches send the same depth bounds, -depth/2 and +depth/2 (a depth of 100
                // gives -50 and 50), and the same constant 1. They differ only in the last
                // parameter: the clamped fade alpha here, and 1 in the else branch.
                if (surfaceIs3D)
                {
                    m_rd.SetSeriesParameter(global::StringTable.Get(24426), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.SetSeriesParameter(global::StringTable.Get(24417), 1f);
                    m_rd.SetSeriesParameter(global::StringTable.Get(24412), (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.SetSeriesParameter(global::StringTable.Get(24395), surfaceAlpha);
                    m_rd.EndSeriesRendering();
                }
                else
                {
                    m_rd.SetSeriesParameter(global::StringTable.Get(24426), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.SetSeriesParameter(global::StringTable.Get(24417), 1f);
                    m_rd.SetSeriesParameter(global::StringTable.Get(24412), (float)(m_view3D.m_dimensions.m_dDepth / 2));
                    m_rd.SetSeriesParameter(global::StringTable.Get(24395), 1f);
                    m_rd.EndSeriesRendering();
                }
            }
        }

        /// <summary>
        /// Computes bar layout state on m_view3D.m_barViewOptions and per-value offsets for all 3D
        /// bar series. The grouping mode decides whether values sit side by side, stack on each
        /// other, or, for Manhattan, get a per-series position index.
        /// </summary>
        private void renderBarSeries3D(List<BarSeries3D> bar3DSeries)
        {
            // With an empty list, the method returns before the totals below are reset, so the
            // totals from the previous call stay in place.
            if (bar3DSeries.Count < 1)
            {
                return;
            }

            List<BarValueAxisSum3DTemp> sumList = null;

            // These totals are accumulated with ++ and += in the loop that follows, so they must
            // start from zero on each pass.
            m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
            m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0;
            m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0;

            foreach (BarSeries3D series in bar3DSeries)
            {
                if (series.m_bVisible)
                {
                    if (series != null)
                    {
                        series.SetOwner(m_view3D);
                    }

                    m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;
                    // The width of a series is its bars plus the gaps between them. For example,
                    // width 2, 5 points and spacing 0.5 give 2*5 + 4*0.5 = 12, which is added to
                    // the running total.
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth += series.m_dBarWidth * series.m_iActualPointCount + (series.m_iActualPointCount - 1) * m_view3D.m_barViewOptions.m_dBarSpacing;
                    m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += series.m_iActualPointCount;

                    // Tracks the largest actual point count among the visible series.
                    if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < series.m_iActualPointCount)
                    {
                        m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = series.m_iActualPointCount;
                    }
                }
            }

            // Modes not listed here, if any exist, leave sumList null and change no value offsets.
            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                case BarViewGrouping3D.GroupedByXValue:
                    // Grouped modes place the values of each group side by side. A value's
                    // horizontal offset is its index inside the group, and its vertical offset is
                    // zero. Every group adds (its value count - 1) to the gap count, because n
                    // bars have n - 1 gaps.
                    sumList = CreateSumList(bar3DSeries);
                    int sumCountGroup = sumList.Count;
                    for (int i = 0; i < sumCountGroup; i++)
                    {
                        double sum = 0;
                        m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += sumList[i].m_listValues.Count - 1;

                        int sumValueCountGrouped = sumList[i].m_listValues.Count;
                        for (int x = 0; x < sumValueCountGrouped; x++)
                        {
                            sum += sumList[i].m_dOffset;
                            BarSeriesValue3D barValue = sumList[i].m_listValues[x];
                            barValue.m_dBarSingleHorizontalOffset = x;
                            barValue.m_dBarSingleVerticalOffset = 0;
                        }

                        // The divisor cannot be zero, because CreateSumList adds a group to the
                        // list only after it holds at least one value.
                        sumList[i].m_dOffset = sum / sumValueCountGrouped;
                    }
                    break;
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedByXValue:
                    // Stacked modes put each value on top of the ones before it in its group. The
                    // vertical offset is the running sum of earlier Y values. For example, Y
                    // values 2, 3 and 4 get offsets 0, 2 and 5. The horizontal offset is forced to
                    // zero.
                    sumList = CreateSumList(bar3DSeries);
                    int sumCountStacked = sumList.Count;
                    for (int u = 0; u < sumCountStacked; u++)
                    {
                        double sum = 0;
                        int sumValueCount = sumList[u].m_listValues.Count;

                        for (int m = 0; m < sumValueCount; m++)
                        {
                            BarSeriesValue3D barValue = sumList[u].m_listValues[m];
                            barValue.m_dBarSingleVerticalOffset = sum;
                            barValue.m_dBarSingleHorizontalOffset = 0;
                            sum += barValue.Y;
                        }
                    }
                    break;
                case BarViewGrouping3D.StackedStretchedToSum:
                    // The vertical offsets are the same running Y sums as in the stacked case. The
                    // horizontal offset is left at whatever CreateSumList or an earlier pass set.
                    sumList = CreateSumList(bar3DSeries);
                    int sumCountStretched = sumList.Count;
                    for (int o = 0; o < sumCountStretched; o++)
                    {
                        double sum = 0;
                        int sumValueCount = sumList[o].m_listValues.Count;

                        for (int p = 0; p < sumValueCount; p++)
                        {
                            BarSeriesValue3D barValue = sumList[o].m_listValues[p];
                            barValue.m_dBarSingleVerticalOffset = sum;
                            sum += barValue.Y;
                        }
                    }
                    break;
                case BarViewGrouping3D.Manhattan:
                    // Manhattan needs no sum list. Visible series get consecutive indexes in list
                    // order, skipping hidden ones. For example, visible, hidden, visible gives 0,
                    // -, 1. A hidden series keeps its old index.
                    int posIndex = 0;
                    int barSeriesCountManhattan = bar3DSeries.Count;

                    for (int k = 0; k < barSeriesCountManhattan; k++)
                    {
                        if (bar3DSeries[k].m_bVisible)
                        {
                            bar3DSeries[k].m_iVisiblePositionIndex = posIndex++;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the groups used for bar layout and returns them. Each value added to a group gets
        /// m_barOffsetSum pointing back to that group and a m_dVisiblePos equal to the total width
        /// of the bars before it in the group. For grouping modes without a case below, the
        /// returned list is empty.
        /// </summary>
        internal List<BarValueAxisSum3DTemp> CreateSumList(List<BarSeries3D> bar3DSeries)
        {
            List<BarValueAxisSum3DTemp> barValueAxisSumList = new List<BarValueAxisSum3DTemp>();
            int valueCount = 0;
            int barSeriesCount = bar3DSeries.Count;
            // valueCount is the longest m_aValues array among visible series. It is the array
            // length, not m_iActualPointCount, which the indexed loop checks separately.
            for (int i = 0; i < barSeriesCount; i++)
            {
                BarSeries3D series = bar3DSeries[i];
                if (series.m_bVisible && series.m_aValues != null)
                {
                    valueCount = valueCount < series.m_aValues.Length ? series.m_aValues.Length : valueCount;
                }
            }

            int j = 0;
            double visiblePos = 0;

            switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
            {
                case BarViewGrouping3D.StackedIndexed:
                case BarViewGrouping3D.StackedStretchedToSum:
                case BarViewGrouping3D.GroupedIndexedFitWidth:
                case BarViewGrouping3D.GroupedIndexed:
                    // posSum counts only the groups that are kept, so group offsets are 0, 1, 2
                    // and so on with no holes where an index has no values.
                    int posSum = 0;

                    for (j = 0; j < valueCount; j++)
                    {
                        BarValueAxisSum3DTemp barValueAxisSum = new BarValueAxisSum3DTemp();

                        double xOffset = 0;
                        int seriesCount = bar3DSeries.Count;
                        for (int k = 0; k < seriesCount; k++)
                        {
                            BarSeries3D series = bar3DSeries[k];

                            // A hidden series, or one with no actual point at index j, adds
                            // nothing to this group.
                            if (!series.m_bVisible || j >= series.m_iActualPointCount)
                            {
                                continue;
                            }

                            barValueAxisSum.m_dOffset = (double)posSum;
                            xOffset += series.m_dBarWidth / 2;

                            // visiblePos accumulates the bar widths of the series already placed
                            // in this group. For example, widths 1 and 2 give positions 0 and 1.
                            series.m_aValues[j].m_dVisiblePos = visiblePos;
                            // The sum adds absolute Y values, so negative bars count by their size
                            // as well.
                            barValueAxisSum.m_dSumPositiveValues += Math.Abs(series.m_aValues[j].Y);

                            barValueAxisSum.m_listValues.Add(series.m_aValues[j]);

                            barValueAxisSum.m_dSumBarWidth += series.m_dBarWidth;
                            series.m_aValues[j].m_barOffsetSum = barValueAxisSum;

                            xOffset += series.m_dBarWidth / 2 + m_view3D.m_barViewOptions.m_dBarSpacing;
                            visiblePos += series.m_dBarWidth;
                        }

                        // A group is kept only if it received a value. Only then does the position
                        // counter advance and visiblePos reset for the next index.
                        if (0 < barValueAxisSum.m_listValues.Count)
                        {
                            barValueAxisSumList.Add(barValueAxisSum);
                            posSum++;
                            visiblePos = 0;
                        }
                    }
                    break;
                // By-X modes group values whose X values are exactly equal (plain == on doubles).
                // Groups appear in the order their X values are first met, series by series. For
                // example, series A with X 1 and 2, then series B with X 2, gives groups X=1 [A]
                // and X=2 [A, B], and B's value gets horizontal offset 1.
                case BarViewGrouping3D.StackedByXValue:
                case BarViewGrouping3D.GroupedByXValue:
                    int xSeriesCount = bar3DSeries.Count;
                    for (int i = 0; i < xSeriesCount; i++)
                    {
                        if (bar3DSeries[i].m_bVisible)
                        {
                            double xOffset = 0;
                            for (j = 0; j < bar3DSeries[i].m_iActualPointCount; j++)
                            {
                                bool sumFound = false;

                                // The search over the existing groups is linear, so the work grows
                                // with values times groups.
                                foreach (BarValueAxisSum3DTemp barValueAxisSum in barValueAxisSumList)
                                {
                                    if (barValueAxisSum.m_dOffset == bar3DSeries[i].m_aValues[j].X)
                                    {
                                        sumFound = true;
                                        xOffset += bar3DSeries[i].m_dBarWidth / 2;

                                        barValueAxisSum.m_dSumPositiveValues += Math.Abs(bar3DSeries[i].m_aValues[j].Y);
                                        // The horizontal offset is the number of values already in
                                        // the group, which is the index this value is about to
                                        // take.
                                        bar3DSeries[i].m_aValues[j].m_dBarSingleHorizontalOffset = barValueAxisSum.m_listValues.Count;
                                        // m_series is set here because the second pass below reads
                                        // each value's series to get its bar width.
                                        bar3DSeries[i].m_aValues[j].m_series = bar3DSeries[i];

                                        barValueAxisSum.m_listValues.Add(bar3DSeries[i].m_aValues[j]);
                                        barValueAxisSum.m_dSumBarWidth += bar3DSeries[i].m_dBarWidth;
                                        bar3DSeries[i].m_aValues[j].m_barOffsetSum = barValueAxisSum;

                                        xOffset += bar3DSeries[i].m_dBarWidth / 2 + m_view3D.m_barViewOptions.m_dBarSpacing;
                                        break;
                                    }
                                }

                                if (!sumFound)
                                {
                                    // No group has this X yet, so a new one starts with its offset
                                    // equal to X and this value as its first member.
                                    BarValueAxisSum3DTemp barValueAxisSum = new BarValueAxisSum3DTemp();

                                    bar3DSeries[i].m_aValues[j].m_dBarSingleHorizontalOffset = 0; // first value
                                    bar3DSeries[i].m_aValues[j].m_series = bar3DSeries[i];                                    
                                    barValueAxisSum.m_dOffset = bar3DSeries[i].m_aValues[j].X;
                                    barValueAxisSum.m_dSumPositiveValues = Math.Abs(bar3DSeries[i].m_aValues[j].Y);

                                    barValueAxisSum.m_listValues.Add(bar3DSeries[i].m_aValues[j]);
                                    barValueAxisSum.m_dSumBarWidth = bar3DSeries[i].m_dBarWidth;
                                    bar3DSeries[i].m_aValues[j].m_barOffsetSum = barValueAxisSum;

                                    barValueAxisSumList.Add(barValueAxisSum);
                                    continue;
                                }
                            }
                        }
                    }

                    // Visible positions are assigned only after all series are grouped, because a
                    // group's members can come from any series. Each member's position is the sum
                    // of the bar widths of the members before it.
                    int barValueAxisSumCount = barValueAxisSumList.Count;
                    for (int k = 0; k < barValueAxisSumCount; k++)
                    {
                        BarValueAxisSum3DTemp barAxisSums = barValueAxisSumList[k];

                        visiblePos = 0;

                        int barAxisValueCount = barAxisSums.m_listValues.Count;
                        for (int x = 0; x < barAxisValueCount; x++)
                        {
                            barAxisSums.m_listValues[x].m_dVisiblePos = visiblePos;
                            visiblePos += barAxisSums.m_listValues[x].m_series.m_dBarWidth;
                        }
                    }

                    break;
            }

            return barValueAxisSumList;
        }

        /// <summary>
        /// Check if wiretype is wireframe to draw the wireframe later with another pipeline.
        /// </summary>
        private bool checkWireframeMode(SurfaceSeries3DBase series)
        {
            // Reports true for the plain wireframe and plain dot styles: Wireframe or Dots for
            // grid and mesh series, and Wireframe for waterfall series. Any other series type
            // returns false. This method and the three that follow each test a different coloring
            // variant of the same styles.
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.Wireframe || wt == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.Wireframe || wt == SurfaceWireframeType3D.Dots)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if wiretype is source color to draw the wireframe later with another pipeline.
        /// </summary>
        private bool checkWireframeModeSourceColor(SurfaceSeries3DBase series)
        {
            // Same type dispatch as checkWireframeMode, but it matches the source-point-colored
            // wireframe and dot styles.
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.WireframeSourcePointColored || wt == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.WireframeSourcePointColored || wt == SurfaceWireframeType3D.DotsSourcePointColored)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if wiretype is Paletted by Y to draw the wireframe later with another pipeline.
        /// </summary>
        private bool checkWireframeModePalletedColorY(SurfaceSeries3DBase series)
        {
            // Matches the wireframe and dot styles paletted by Y. For waterfall series, only the
            // wireframe variant exists.
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.WireframePalettedByY || wt == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.WireframePalettedByY || wt == SurfaceWireframeType3D.DotsPalettedByY)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if wiretype is Paletted by Value to draw the wireframe later with another pipeline.
        /// </summary>
        private bool checkWireframeModePalletedColorValue(SurfaceSeries3DBase series)
        {
            // Matches the wireframe and dot styles paletted by value. For waterfall series, only
            // the wireframe variant exists.
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.WireframePalettedByValue || wt == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.WireframePalettedByValue || wt == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                if ((series as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
                {
                    return true;
                }
            }

            return false;
        }

        private bool checkIfMeshHasDots(SurfaceSeries3DBase series)
        {
            // True for every dot variant of grid and mesh series. Waterfall series and all other
            // types always return false.
            if (series is SurfaceGridSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceGridSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.Dots || wt == SurfaceWireframeType3D.DotsSourcePointColored || wt == SurfaceWireframeType3D.DotsPalettedByY || wt == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceWireframeType3D wt = (series as SurfaceMeshSeries3D).m_wireframeType;
                if (wt == SurfaceWireframeType3D.Dots || wt == SurfaceWireframeType3D.DotsSourcePointColored || wt == SurfaceWireframeType3D.DotsPalettedByY || wt == SurfaceWireframeType3D.DotsPalettedByValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the label offset from the half extents of the label bounds
        /// </summary>
        private PointFloat calculateLabelOffset(PointFloat labelAnchor, PointFloat labelPosition, RectangleRD labelBounds, double labelOrientation)
        {
            // The label counts as rotated only when its orientation, reduced modulo a full turn,
            // differs from zero by more than cdDIT.
            bool rotated = Math.Abs(labelOrientation % (2.0 * Math.PI)) > cdDIT;

            // v is the direction from the anchor to the label position. When the label is rotated,
            // v is turned into the label's own frame so the axis-aligned bounds can be used.
            PointFloat v = labelPosition - labelAnchor;

            if (rotated)
            {
                v.Rotate((float)labelOrientation);
            }

            // Passes the half width and half height of the bounds and the slope -(v.X / v.Y) to
            // EllipsePointBySlope. The result is negated when v points to negative Y, so the point
            // lies on the side v points to.
            PointFloat corner = MathRoutines.EllipsePointBySlope(labelBounds.Width / 2, labelBounds.Height / 2, -(v.X / v.Y)) * (v.Y < 0 ? -1 : 1);

            if (rotated)
            {
                // Rotates the point back into screen orientation before it is subtracted from the
                // anchor.
                corner.Rotate((float)-labelOrientation);
            }

            return labelAnchor - corner;
        }

        /// <summary>
        /// Sets the depth test on/off
        /// </summary>
        private void setDepthTest(bool b)
        {
            // Turns on, or off, both the depth test and the depth function render states with the
            // same flag.
            m_rd.SetRenderState(global::RenderState.DepthTest, b);
            m_rd.SetRenderState(global::RenderState.DepthFunction, b);
            // Depth writing follows the depth test state.
            DepthWriteFunction(b);
        }
        #endregion

        /// <summary>
        /// Renders a pie 3D view
        /// </summary>
        internal void renderpie3DView()
        {
            // Without m_rd or the pie view, nothing can be drawn, so a recoverable diagnostic is
            // reported and the method returns.
            if (m_rd == null || m_viewPie3D == null)
            {
                printDiagnosticMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, global::StringTable.Get(24390), null, false, null);
                return;
            }

            m_rd.Flush();

            // The pie transform is recomputed only when the view's update flags include Transform.
            if (m_viewPie3D.NeedUpdate.HasFlag(global::UpdateFlags.Transform))
            {
                m_viewPie3D.CalcPieTransform();
            }

            RectangleRD rcArea = RectangleRD.Empty;

            // set viewing area = client area
            m_rd.SetViewport(rcArea);

            // -------
            // --     begin render: chart background man
            // -------

            // this solves background image anchoring issue
            m_rd.SetRenderState(global::RenderState.ViewportTransformation, ViewportTransformation.None);
            // The background is drawn while the viewport transformation is None. The
            // transformation is switched to AbsoluteTransform only afterwards, for the rest of the
            // view.
            DetectAndRenderBackgroundImage();

            // -------
            // --     end render: chart background man
            // -------

            // set VC flag to use viewport transformation in rendering
            m_rd.SetRenderState(global::RenderState.ViewportTransformation, ViewportTransformation.AbsoluteTransform);

            // update viewing area in rendering engine
            global::ViewAreaInfo viewAreaInfo = m_viewPie3D.RecalculateViewingAreaInPixels(oapfa, oapfv);
            
            // set VC inner margins, so they are deducted from viewing area
            m_rd.SetViewMargins(m_viewPie3D.m_iMarginLeft, m_viewPie3D.m_iMarginTop, m_viewPie3D.m_iMarginRight, m_viewPie3D.m_iMarginBottom);

            // get and set rendering engine viewing area
            if (m_viewPie3D != null)
            {
                // The owner is set before the viewing area is read from the view.
                m_viewPie3D.SetOwner(this);
            }

            // The rectangle returned by SetViewingArea is kept in rcArea and later passed to
            // OptimizeChartEngnForSerieDataPoints.
            RectangleRD rcViewingArea = m_viewPie3D.ViewingAreaInPixels;
            rcArea = m_rd.SetViewingArea(rcViewingArea);
            m_rd.SetViewport(rcViewingArea);

            // The camera is updated before its eye position is sent to m_rd. renderpie3DSeries
            // then reads the camera's view and projection matrices.
            m_viewPie3D.UpdateCameraTransform();

            m_rd.EnableLighting(false);

            m_rd.SetEyePosition(m_viewPie3D.m_camera.EyePosition);

            // render the series

            // enable Z buffer
            m_rd.EnableZBuffer(true);

            // The slices are drawn with lighting off and the Z buffer on. Flushes separate the
            // slice, axis-setup and axis rendering steps.
            renderpie3DSeries();

            m_rd.Flush();

            // first set required viewport transformation setting
            m_viewPie3D.ApplyAxisTransformation();

            // then optimize rendering engine for per data point rendering, which is usually more than per series rendering, while rendering a big serie
            OptimizeChartEngnForSerieDataPoints(rcArea);

            m_rd.Flush();

            // Axes are drawn between ApplyAxisTransformation and RestoreAxisTransformation, so
            // this pair must stay around render3DAxis.
            render3DAxis(viewAreaInfo);

            m_viewPie3D.RestoreAxisTransformation();
        }

        private void renderpie3DSeries()
        {
            m_rd.SetMatrix(global::MatrixType.View, m_viewPie3D.m_camera.ViewMatrix);
            m_rd.SetMatrix(global::MatrixType.Projection, m_viewPie3D.m_camera.ProjectionMatrix);

            // When the static setting equals 11, an extra flush is made after the slice meshes are
            // drawn.
            bool ss = m_rd.GetStaticSetting() == 11;

            // Slices are rebuilt only when the view reports they need it. They are prepared on
            // every call, before the count and total are read.
            if (m_viewPie3D.SlicesNeedUpdate())
            {
                m_viewPie3D.UpdateSlices();
            }
            m_viewPie3D.PrepareSlices();
            int sliceCount = m_viewPie3D.SliceCount;

            // With no slices, or a total that is not positive, the method returns before any base
            // element, slice or title is drawn. The end-angle division below therefore always has
            // a positive divisor.
            if (sliceCount < 1 || m_viewPie3D.TotalValue <= 0)
            {
                return;
            }
      
            List<PrioritizedPieSlice> lp = new List<PrioritizedPieSlice>(sliceCount);                        

            double a = m_viewPie3D.m_dimensions.m_dWidth;
            double b = m_viewPie3D.m_dimensions.m_dHeight;
            double c = m_viewPie3D.m_dimensions.m_dDepth;

            double s = 0;
            // A start angle that converts to NaN falls back to 0 radians.
            double startAngle = MathRoutines.DegreesAsRadians(m_viewPie3D.m_dStartAngle);

            if (Double.IsNaN(startAngle))
            {
                startAngle = 0;
            }

            double startC = startAngle;
            
            for (int i = 0; i < sliceCount; i++)
            {
                PieSlice slice = m_viewPie3D.m_listPieItems[i];

                if (slice != null)
                {
                    slice.SetOwner(m_viewPie3D);
                }

                // A slice with a NaN value gets no angles, no geometry and no place in the render
                // queue, and its angle span is not counted. The title loop further down still
                // visits it.
                if (!Double.IsNaN(slice.m_dValue))
                {
                    // The end angle comes from the cumulative absolute value. For example, with
                    // total 10, values 2, 3 and 5 and start 0, the slices end at 0.4π, π and 2π,
                    // and each slice starts where the previous one ended.
                    s += Math.Abs(slice.m_dValue);
                    double e = 2.0 * Math.PI * s / m_viewPie3D.TotalValue + startAngle;
                    if (Double.IsNaN(e))
                    {
                        e = startC;
                    }
                    // Geometry is rebuilt only when the slice asks for it, so a slice that does
                    // not ask keeps the geometry made from the angles of an earlier call.
                    if (slice.NeedsGeometryUpdate)
                    {
                        slice.CreateGeometry(startC, e, a, b, c);
                    }

                    slice.PrioritizedSlice.CalculatePriority(m_viewPie3D.m_camera.ViewDirection);
                    
                    lp.Add(slice.PrioritizedSlice);
                    startC = e;
                }
            }

            Comparison<PrioritizedPieSlice> prioritizeRenderQueue = new Comparison<PrioritizedPieSlice>(PrioritizePieRenderQueue);

            // After the ascending sort, the loop below walks the list from the end, so the slices
            // that sort last are drawn first.
            lp.Sort(prioritizeRenderQueue);

            List<BaseDrawingElement> pieElements = createPie3DBaseElementData(m_viewPie3D);

            // The base elements built from the view are drawn before depth testing is turned on
            // for the slices.
            m_rd.RenderBaseElements(pieElements, m_viewPie3D.m_camera.ViewDirection);

            m_rd.SetRenderState(global::RenderState.DepthTest, true);

            int prioritizedPieSliceCount = lp.Count;
            Matrix m = m_mtxIdentity;

            for (int i = prioritizedPieSliceCount - 1; 0 <= i; i--)
            {
                PrioritizedPieSlice prioritizedSlice = lp[i];
                PieSlice slice = prioritizedSlice.m_pieSlice;
                // An exploded slice is moved by its explode offset through the world matrix. Other
                // slices use the identity matrix.
                if (slice.m_bExplode)
                {
                    m = Matrix.Translation(slice.ExplodeOffset);
                }
                else
                {
                    m = m_mtxIdentity;
                }

                m_rd.SetMatrix(global::MatrixType.World, m);

                RenderingEngine.RenderingEngineBase.MaterialData mat = m_viewPie3D.m_material.Material;
                ColorRD clrOrg = mat.DiffuseColor;

                // A highlighted slice gets its diffuse color mixed with the highlight color
                // (argument 50). With blinking on, oapbn replaces that color and oapcf is
                // incremented.
                if (slice.IsHighlighted())
                {
                    slice.MouseHighlighted = slice.m_mouseHighlight != UserHighlightPie3DSlice.None;
                    ColorRD highlight = global::ColorUtils.ToHighlightColor(DefaultColors.SimpleHighlightGradient);
                    if (slice.m_bBlinkOnMouseOver)
                    {
                        oapcf++;
                        highlight = oapbn;
                    }
                    mat.DiffuseColor = mat.DiffuseColor.Mix(highlight, 50);
                }
                else
                {
                    slice.MouseHighlighted = false;
                }

                m_rd.SetMaterial(mat);

                m_rd.RenderMesh(prioritizedSlice.m_face);

                // Restoring the diffuse color keeps one slice's highlight from carrying over to
                // the next slice.
                mat.DiffuseColor = clrOrg;
            }
           
            // After the slices are drawn, the world matrix, depth test, line color and material
            // are reset, and PopAttrib is called.
            m_rd.SetMatrix(global::MatrixType.World, m_mtxIdentity);

            m_rd.SetRenderState(global::RenderState.DepthTest, false);

            m_rd.SetRenderState(global::RenderState.LineColor, ColorRD.Black.SetAlpha());

            m_rd.SetMaterial(m_viewPie3D.EdgeMaterial);

            m_rd.PopAttrib();

            if (ss)
            {
                m_rd.Flush();
            }

            // Titles use a viewing area of 0, 0, oapci, oapch, so the camera is updated and the
            // eye position is set again before positions are projected.
            m_rd.SetViewingArea(new RectangleRD(0, 0, oapci, oapch));
            m_viewPie3D.UpdateCameraTransform();
            m_rd.SetEyePosition(m_viewPie3D.m_camera.EyePosition);

            for (int i = 0; i < sliceCount; i++)
            {
                PieSlice slice = m_viewPie3D.m_listPieItems[i];

                if (slice.m_title.m_bVisible)
                {
                    Vector3 pos = new Vector3();

                    // An alignment that is neither Center nor Outside leaves pos at the zero
                    // vector before the world offset is added.
                    switch (slice.m_titleAlign)
                    {
                        case AlignmentPie3DTitle.Center:
                            pos = slice.CenterTitlePosition;
                            break;
                        case AlignmentPie3DTitle.Outside:
                            pos = slice.OutsideTitlePosition;
                            break;
                    }

                    pos.X += (float)slice.m_title.m_worldOffset.m_dX;
                    // Half the pie height is added to Y as well as the title's world offset.
                    pos.Y += (float)(slice.m_title.m_worldOffset.m_dY + m_viewPie3D.m_dimensions.m_dHeight / 2);
                    pos.Z += (float)slice.m_title.m_worldOffset.m_dZ;

                    m_viewPie3D.UpdateCameraTransform();

                    // The 3D title position is projected to a 2D screen point, which renderTick
                    // uses to draw the title.
                    Vector2 v = oapbh.ProjectToScreen(pos, false);
                    PointFloat p = new PointFloat(v.X, v.Y);

                    // The title text is replaced only for this render and restored afterwards, so
                    // the stored text is unchanged. RenderedBounds is cleared first, so a title
                    // that does not render leaves empty bounds.
                    string oldText = slice.m_title.m_strTitleText;
                    slice.m_title.RenderedBounds = RectangleRD.Empty;
                    if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Values)
                    {
                        slice.m_title.m_strTitleText = slice.m_dValue.ToString(m_viewPie3D.m_strTitlesNumberFormat);
                    }
                    else if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents)
                    {
                        // The percent is value / total * 100, formatted with the view's number
                        // format plus "%". For example, value 2.5 and total 10 give 25%.
                        double percentage = slice.m_dValue / m_viewPie3D.TotalValue * 100;
                        slice.m_title.m_strTitleText = percentage.ToString(m_viewPie3D.m_strTitlesNumberFormat) + "%";
                    }

                    renderTick(p, slice.m_title);

                    slice.m_title.m_strTitleText = oldText;
                }
            }

            // The camera and eye position are refreshed after the title loop, using the viewing
            // area that is set when the loop ends.
            m_viewPie3D.UpdateCameraTransform();
            m_rd.SetEyePosition(m_viewPie3D.m_camera.EyePosition);
        }
        
        /// <summary>
        /// Compares prioritized slided.
        /// </summary>
        private int PrioritizePieRenderQueue(PrioritizedPieSlice x, PrioritizedPieSlice y)
        {
            // For each slice, counts how many of its two plane vectors (m_planeX, m_planeZ) have a
            // positive dot product with the view direction. The lower count sorts first, and a tie
            // is broken by m_distance, smaller first. Two slices equal on both return 0.
            float dotX = Vector3.Dot(x.m_planeX, m_viewPie3D.m_camera.ViewDirection);
            float dotY = Vector3.Dot(y.m_planeX, m_viewPie3D.m_camera.ViewDirection);

            float dotZ = Vector3.Dot(x.m_planeZ, m_viewPie3D.m_camera.ViewDirection);
            float dotW = Vector3.Dot(y.m_planeZ, m_viewPie3D.m_camera.ViewDirection);

            int xFVC = 0 < dotX ? 1 : 0;
            xFVC += 0 < dotZ ? 1 : 0;

            int yFVC = 0 < dotY ? 1 : 0;
            yFVC += 0 < dotW ? 1 : 0;

            if (xFVC < yFVC)
            {
                return -1;
            }

            if (yFVC < xFVC)
            {
                return 1;
            }

            if (x.m_distance < y.m_distance)
            {
                return -1;
            }

            if (y.m_distance < x.m_distance)
            {
                return 1;
            }

            return 0;
        }
    }
}
