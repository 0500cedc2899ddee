/*
 * Lays out and draws the bar series of an XY view for one X axis. When a segment is passed, its
 * value range replaces the axis minimum and maximum. For each Y axis the method collects the
 * visible bar series bound to both axes, groups their values with mtvit, gets a slot width from
 * mtvis, lays the bars out with mtvir, and stores the first and last group on the X axis. It then
 * draws in three steps over those series, in ZIndex order when m_bApplyZIndex is set: shadows,
 * then filled bars with any highlight tint, then value labels. Labels aligned to a bar edge are
 * queued when stacking is not Overlap, and are drawn only after every series on that Y axis has
 * been handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using RdColor = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// When rebuild is true, each collected series calls mtzpn and empties its rectangle list
        /// mtwys and value-index list mtwyv before layout; when false, those lists are left as they
        /// are. A non-null segment supplies the value range (mtsha, mtshb) used for clip-area
        /// geometry, and the left and right limits (mtwyo) used to drop labels.
        /// </summary>
        private void mtvss(AxisX axisX, RectangleRD graphRect, bool rebuild, jjkut segment = null)
        {
            float segmentTop = (float)graphRect.Left;
            // This range feeds only mtvoc, which builds clip-area geometry. By default it is the
            // axis range; a segment overrides both ends.
            double minimum = axisX.m_dMinimum;
            double maximum = axisX.m_dMaximum;

            if (segment != null)
            {
                minimum = segment.mtsha;
                maximum = segment.mtshb;
            }

            // Layered is the default when the view has no axis layout. Only Stacked and Segmented
            // layouts let m_bLimitYToStackSegment narrow drawing to one segment of the graph.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // A null Y axis list counts as zero axes, so nothing is laid out or drawn and the X
            // axis group references stay as they were.
            int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

            for (int yAxisIndex = 0; yAxisIndex < yAxisCount; yAxisIndex++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[yAxisIndex];

                // This list holds only the series for the current Y axis. A series must match both
                // the X axis and this Y axis by reference, so it lands in at most one axis's list.
                List<BarSeries> barSeriesList = new List<BarSeries>();

                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out float segmentHeight);

                int maxValueCount = 0;

                // Result of axisX.mtyav for the value 0, handed to mtvir. It depends only on
                // axisX, so it is the same for every Y axis.
                float zeroPosition = axisX.mtyav(0, false);
                // Declared once per Y axis, not once per series, so each muaob call receives
                // whatever value the previous call left.
                bool skipSeries = false;

                int barSeriesCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
                for (int seriesIndex = 0; seriesIndex < barSeriesCount; seriesIndex++)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[seriesIndex];

                    // Hidden series are skipped before any binding check, so a hidden series with
                    // an invalid binding never raises an exception.
                    if (barSeries.m_bVisible)
                    {
                        if (barSeries != null)
                            barSeries.muegn(m_viewXY);

                        // A false result from mtybr aborts the whole render with
                        // InvalidAxisIndexForSeries, even for a series that belongs to another
                        // axis pair.
                        if (!m_viewXY.mtybr(barSeries))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(94636));

                        // Axes are compared by reference, so a series is collected only under the
                        // exact X and Y axis objects it is bound to.
                        if (barSeries.mtwmv == axisX)
                        {
                            // The second binding check runs only for series on this X axis;
                            // failing it also throws and stops the render.
                            if (!m_viewXY.mtybs(barSeries))
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(94698));
                            if (barSeries.mtwmw == axisY)
                            {
                                // A series with no value array is ignored entirely. An empty array
                                // is still collected and contributes 0 to maxValueCount.
                                if (barSeries.m_aValues != null)
                                {
                                    barSeries.muaob(ref skipSeries);

                                    if (!skipSeries)
                                    {
                                        barSeriesList.Add(barSeries);

                                        if (rebuild)
                                        {
                                            // After mtzpn runs, the rectangle list and value-index
                                            // list are emptied so layout starts from nothing. Both
                                            // steps are skipped when mtzpf is null.
                                            barSeries.mtzpn(graphRect);
                                            if (barSeries.mtzpf != null)
                                            {
                                                barSeries.mtzpf.mtwys.Clear();
                                                barSeries.mtzpf.mtwyv.Clear();
                                            }
                                        }

                                        // maxValueCount is the largest value count among the
                                        // collected series. For example, lengths 5, 8 and 3 give
                                        // 8, which is passed to mtvit.
                                        int valueCount = barSeries.m_aValues.Length;
                                        if (valueCount > maxValueCount)
                                            maxValueCount = valueCount;
                                    }
                                }
                            }
                        }
                    }
                }

                List<jjkuc> barGroups = new List<jjkuc>();

                // mtvit fills barGroups through the ref parameter and returns the group count. A
                // count of 0 skips layout for this Y axis.
                int groupCount = mtvit(barSeriesList, maxValueCount, ref barGroups);

                // Cleared first so the X axis holds no group references when no groups are
                // produced. Otherwise they end up as the first and last group of the last Y axis
                // that had any.
                axisX.mudcn = null;
                axisX.mudco = null;

                if (0 < groupCount)
                {
                    axisY.mudht = barGroups;

                    int bottom;

                    // Bottom edge in pixels: mturb minus the view's bottom margin, for example 600
                    // − 40 = 560. mtvis takes it together with the groups and returns the slot
                    // width that mtvir then uses.
                    bottom = (mturb - m_viewXY.m_iMarginBottom);

                    int slotWidth = mtvis(axisY, groupCount, barGroups, bottom);

                    mtvir(axisX, axisY, groupCount, zeroPosition, barGroups, slotWidth, segment);

                    axisX.mudcn = barGroups[0];
                    axisX.mudco = barGroups[barGroups.Count - 1];
                }

                // The graph edges are cached for the shadow culling test and the label visibility
                // test below.
                float graphLeft = graphRect.Left;
                float graphRight = graphRect.Right;
                float graphTop = graphRect.Top;
                float graphBottom = graphRect.Bottom;

                // Shadow pass. LINQ OrderBy is stable, so series with equal ZIndex keep their
                // collection order. Without m_bApplyZIndex the collection order is used as it is.
                foreach (var series in m_viewXY.m_bApplyZIndex ? barSeriesList.OrderBy(x => x.ZIndex).ToList() : barSeriesList)
                {
                    // mtzpn is called again on every draw, whatever the value of rebuild.
                    series.mtzpn(graphRect);

                    if (series.mtzpf == null)
                        return;

                    // The shadow array is sized one-to-one with the bar rectangles, so shadow i
                    // belongs to bar i.
                    int rectCount = series.mtzpf.mtwys.Count;

                    // segmentTop and segmentHeight are re-read from this series' own Y axis before
                    // they are used for clipping and segment rectangles.
                    series.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                    jjksk clipGeometry = null;

                    // A non-null m_aClipAreas array, even an empty one, enables clip areas: mtvoc
                    // builds geometry from the value range and this series' segment. Without the
                    // array, the series' muanm is cleared.
                    bool hasClipAreas = series.m_aClipAreas != null;

                    if (hasClipAreas)
                        clipGeometry = mtvoc(series, minimum, maximum, segmentTop, segmentHeight);
                    else
                        series.muanm = null;

                    if (series.m_shadow.m_bVisible)
                    {
                        // The value from m_rd.mttdu is saved here and handed back to m_rd.mttdv
                        // once the shadow is drawn, so the bar pass starts from the same state.
                        var previousClip = m_rd.mttdu();

                        m_rd.mttdv(graphRect);

                        RectangleRD[] shadowRects = new RectangleRD[rectCount];
                        RectangleRD rect;

                        for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                        {
                            rect = series.mtzpf.mtwys[rectIndex];

                            // The bar and its offset copy are tested as one span on each axis,
                            // from the smaller to the larger of each edge and its offset edge.
                            // Example: Left 10, Right 20, offset X −15, graphLeft 0 gives max(5,
                            // 20) = 20, which is not left of 0, so the shadow is kept at X −5. A
                            // bar with Right −5 and offset 3 gives max(−2, −5) = −2 < 0, so it is
                            // culled.
                            if (!(Math.Max(rect.Right + series.m_shadow.m_offset.m_iX, rect.Right) < graphLeft ||
                                graphRight < Math.Min(rect.Left, rect.Left + series.m_shadow.m_offset.m_iX) ||
                                Math.Max(rect.Bottom, rect.Bottom + series.m_shadow.m_offset.m_iY) < graphTop ||
                                graphBottom < Math.Min(rect.Top, rect.Top + series.m_shadow.m_offset.m_iY)))
                            {
                                // A kept shadow has the same size as its bar and is moved by the
                                // shadow offset.
                                shadowRects[rectIndex].X = rect.X + series.m_shadow.m_offset.m_iX;
                                shadowRects[rectIndex].Y = rect.Y + series.m_shadow.m_offset.m_iY;
                                shadowRects[rectIndex].Width = rect.Width;
                                shadowRects[rectIndex].Height = rect.Height;
                            }
                            else
                            {
                                // A culled shadow keeps its default X and Y but gets width 0, so
                                // the array still has one entry per bar.
                                shadowRects[rectIndex].Width = 0;
                            }
                        }

                        // The previous shadow object is released with jjksk.mtsbk before mudxp
                        // builds a new one from the shadow rectangles. The shadow colour mtsnw is
                        // passed for all three colour arguments.
                        jjksk.mtsbk(series.mtzpe);
                        series.mtzpe = m_rd.mudxp(shadowRects, series.m_shadow.mtsnw, series.m_shadow.mtsnw, jjkmp.mtrbe, 0, series.m_shadow.mtsnw);

                        // With m_bLimitYToStackSegment set and a Stacked or Segmented layout,
                        // m_rd.mttdv gets a rectangle that spans the graph width but only this Y
                        // axis's segment height. In Layered layout, or without the flag, it gets
                        // the whole graph rectangle.
                        if (series.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);

                                segmentRect.mtsnm(graphRect);
                                m_rd.mttdv(segmentRect);

                                // With clip areas, a white mask built from the same rectangle goes
                                // to mttdg and the geometry goes to mtteq. The mask is released
                                // immediately after mtteq has taken the geometry.
                                if (hasClipAreas)
                                {
                                    jjksk clipMask = m_rd.mudxp(new RectangleRD[] { segmentRect }, RdColor.White, RdColor.White, jjkmp.mtrbe, 0, RdColor.White);
                                    m_rd.mttdg(clipMask);
                                    m_rd.mtteq(clipGeometry);
                                    jjksk.mtsbk(clipMask);
                                }
                            }
                            else
                            {
                                m_rd.mttdv(graphRect);

                                if (hasClipAreas)
                                {
                                    jjksk clipMask = m_rd.mudxp(new RectangleRD[] { graphRect }, RdColor.White, RdColor.White, jjkmp.mtrbe, 0, RdColor.White);
                                    m_rd.mttdg(clipMask);
                                    m_rd.mtteq(clipGeometry);
                                    jjksk.mtsbk(clipMask);
                                }
                            }
                        }
                        else
                        {
                            m_rd.mttdv(graphRect);

                            if (hasClipAreas)
                            {
                                jjksk clipMask = m_rd.mudxp(new RectangleRD[] { graphRect }, RdColor.White, RdColor.White, jjkmp.mtrbe, 0, RdColor.White);
                                m_rd.mttdg(clipMask);
                                m_rd.mtteq(clipGeometry);
                                jjksk.mtsbk(clipMask);
                            }
                        }

                        // The shadow is drawn with mttde, then the saved state is restored before
                        // the next series.
                        m_rd.mttde(series.mtzpe);
                        m_rd.mttdv(previousClip);
                    }
                    else
                    {
                        // No shadow object is kept while shadows are hidden, so a later draw with
                        // shadows turned on builds a fresh one.
                        series.mtzpe = null;
                    }

                    if (hasClipAreas && series.m_shadow.m_bVisible)
                    {
                        // The clip-area state opened for the shadow pass above is closed here,
                        // only when shadows were drawn.
                        m_rd.mttdk();
                    }

                    // The clip geometry lives only for this step. It is released here, and mtvoc
                    // builds it again in the bar pass.
                    jjksk.mtsbk(clipGeometry);
                }

                // Five parallel lists hold the deferred labels, and entry i in each list belongs
                // to the same label. Every deferral must add to all five lists, or the replay loop
                // will pair a rectangle with the wrong text or series.
                List<List<jjkoa>> deferredLabels = new List<List<jjkoa>>();
                List<BarSeries> deferredSeries = new List<BarSeries>();
                List<RectangleRD> deferredLabelRects = new List<RectangleRD>();
                List<RectangleRD> deferredSavedClips = new List<RectangleRD>();
                List<bool> deferredRestoreClip = new List<bool>();

                // Bar and label pass, run in the same series order as the shadow pass.
                foreach (var series in m_viewXY.m_bApplyZIndex ? barSeriesList.OrderBy(x => x.ZIndex).ToList() : barSeriesList)
                {
                    float seriesTop;
                    series.mtwmw.GetGraphSegmentTopAndHeight(out seriesTop, out segmentHeight);
                    jjksk clipGeometry = null;
                    bool hasClipAreas = series.m_aClipAreas != null;
                    if (hasClipAreas)
                        clipGeometry = mtvoc(series, minimum, maximum, seriesTop, segmentHeight);
                    else
                        series.muanm = null;

                    // Saved here and restored only after this series' bars and all of its
                    // non-deferred labels have been drawn.
                    var previousClip = m_rd.mttdu();

                    // IsHighlighted drives both the tint applied to the fills and the mtups flag
                    // stored on the series.
                    bool highlighted = series.IsHighlighted();

                    if (highlighted)
                        series.mtwny.mtssg(RdColor.Black, 50);

                    series.mtups = highlighted;

                    // barCount comes from the laid-out rectangles. With zero bars the
                    // fill-and-draw step is skipped, and the label loop below runs zero times.
                    int barCount = series.mtzpf.mtwys.Count;

                    if (0 < barCount)
                    {
                        RdColor bitmapColor;
                        bitmapColor = RdColor.White;

                        // For Bitmap and ColorOverBitmap fills that have a bitmap, bitmapColor
                        // takes the bitmap's mtubi colour; otherwise it stays white.
                        if ((series.m_fill.m_enumStyle == RectFillStyle.Bitmap || series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && series.m_fill.m_bitmapFill != null)
                        {
                            bitmapColor = series.m_fill.m_bitmapFill.mtubi;

                            // A negative mtqro, or an mtqro for which m_rd.mtrqc returns true,
                            // makes m_rd.mtqig create a new one from mtubm and the image alpha.
                            // Otherwise the existing one is reused.
                            if (series.m_fill.m_bitmapFill.mtubh != null && (series.m_fill.m_bitmapFill.mtqro < 0 || m_rd.mtrqc(series.m_fill.m_bitmapFill.mtqro)))
                                series.m_fill.m_bitmapFill.mtqro = m_rd.mtqig(series.m_fill.m_bitmapFill.mtubm, series.m_fill.m_bitmapFill.m_iImageAlpha);
                        }

                        // The per-bar fill list is padded with copies from Fill.mtubs so that
                        // index i in mtwyu has a fill for bar i. For example, 3 fills and 5 bars
                        // adds 2.
                        while (series.mtzpf.mtwyu.Count < barCount)
                            series.mtzpf.mtwyu.Add(Fill.mtubs(series.m_fill, true));

                        if (series.mtzpf.mtwyu.Count > series.mtzpf.mtwys.Count)
                        {
                            for (int fillIndex = series.mtzpf.mtwys.Count; fillIndex < series.mtzpf.mtwyu.Count; fillIndex++)
                            {
                                series.mtzpo(series.mtzpf.mtwys.Count, series.mtzpf.mtwyu.Count - series.mtzpf.mtwys.Count);
                            }
                        }

                        int fillCount = series.mtzpf.mtwyu.Count;

                        // The series' fill colours and gradient type are captured before any
                        // tinting, so they can be written back after drawing.
                        RdColor fillColor = series.m_fill.mtsnw;
                        RdColor gradientColor = series.m_fill.mtuot;
                        var gradientFillType = series.m_fill.m_enumGradientFillType;

                        if (highlighted)
                        {
                            // Blink tints every per-bar fill toward mtuqh and increments mtuqz
                            // once per blinking series per draw. Simple tints toward the colour
                            // from jjkrh.mttis(DefaultColors.mtujj). Both modes pass 50 to mtssg
                            // and keep the gradient type.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                mtuqz++;

                                for (int i = 0; i < fillCount; i++)
                                {
                                    series.mtzpf.mtwyu[i].mtsnw = fillColor.mtssg(mtuqh, 50);
                                    series.mtzpf.mtwyu[i].mtuot = gradientColor.mtssg(mtuqh, 50);

                                    // The bitmap colour is tinted only for the two bitmap fill
                                    // styles.
                                    if (series.m_fill.m_enumStyle == RectFillStyle.Bitmap || series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        series.mtzpf.mtwyu[i].m_bitmapFill.mtubi = bitmapColor.mtssg(mtuqh, 50);
                                    }
                                    series.mtzpf.mtwyu[i].m_enumGradientFillType = gradientFillType;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int i = 0; i < fillCount; i++)
                                {
                                    series.mtzpf.mtwyu[i].mtsnw = fillColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50);
                                    series.mtzpf.mtwyu[i].mtuot = gradientColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50);

                                    if (series.m_fill.m_enumStyle == RectFillStyle.Bitmap || series.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        series.mtzpf.mtwyu[i].m_bitmapFill.mtubi = bitmapColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50);
                                    }
                                    series.mtzpf.mtwyu[i].m_enumGradientFillType = gradientFillType;
                                }
                            }
                        }

                        m_rd.mttdv(graphRect);

                        // The state choice matches the shadow pass. With clip areas, the mask here
                        // is built from the bar rectangles themselves, with the series' border
                        // width, after m_rd.mttdh(mtuuc, 0).
                        if (series.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);

                                segmentRect.mtsnm(graphRect);
                                m_rd.mttdv(segmentRect);

                                if (hasClipAreas)
                                {
                                    m_rd.mttdh(mtuuc, 0);
                                    jjksk clipMask = m_rd.mudxp(series.mtzpf.mtwys.ToArray(), RdColor.White, RdColor.White, jjkmp.mtrbe, (float)series.m_dBorderWidth, RdColor.White);
                                    m_rd.mttdg(clipMask);
                                    m_rd.mtteq(clipGeometry);
                                    jjksk.mtsbk(clipMask);
                                }
                            }
                            else
                            {
                                m_rd.mttdv(graphRect);

                                if (hasClipAreas)
                                {
                                    m_rd.mttdh(mtuuc, 0);
                                    jjksk clipMask = m_rd.mudxp(series.mtzpf.mtwys.ToArray(), RdColor.White, RdColor.White, jjkmp.mtrbe, (float)series.m_dBorderWidth, RdColor.White);
                                    m_rd.mttdg(clipMask);
                                    m_rd.mtteq(clipGeometry);
                                    jjksk.mtsbk(clipMask);
                                }
                            }
                        }
                        else
                        {
                            m_rd.mttdv(graphRect);

                            if (hasClipAreas)
                            {
                                m_rd.mttdh(mtuuc, 0);
                                jjksk clipMask = m_rd.mudxp(series.mtzpf.mtwys.ToArray(), RdColor.White, RdColor.White, jjkmp.mtrbe, (float)series.m_dBorderWidth, RdColor.White);
                                m_rd.mttdg(clipMask);
                                m_rd.mtteq(clipGeometry);
                                jjksk.mtsbk(clipMask);
                            }
                        }

                        // mtvsm receives the bar rectangles, the per-bar fills, the border width,
                        // the series' mtwny and a flag saying whether clip areas are active.
                        mtvsm(series.mtzpf.mtwys, series.mtzpf.mtwyu, 0, (float)series.m_dBorderWidth, series.mtwny, hasClipAreas);

                        if (hasClipAreas)
                        {
                            // Runs only when clip areas set a mask above, keeping each mttdg in
                            // this pass paired with one mttdk.
                            m_rd.mttdk();
                        }

                        // The captured colours are written back to m_fill and to every per-bar
                        // fill, so the tint does not carry into later draws. Here the bitmap
                        // colour is written for every fill, whatever the fill style.
                        if (highlighted)
                        {
                            series.m_fill.mtsnw = fillColor;
                            series.m_fill.mtuot = gradientColor;

                            for (int i = 0; i < fillCount; i++)
                            {
                                series.mtzpf.mtwyu[i].mtsnw = fillColor;
                                series.mtzpf.mtwyu[i].mtuot = gradientColor;
                                series.mtzpf.mtwyu[i].m_bitmapFill.mtubi = bitmapColor;
                            }
                        }
                    }

                    // The geometry is released before labels, which are drawn after mttdk has
                    // closed the mask state.
                    jjksk.mtsbk(clipGeometry);

                    // One label per laid-out bar. mtwyv maps a bar to its value index, and a
                    // negative entry falls back to the bar index; for example, mtwyv[3] = −1 reads
                    // m_aValues[3].
                    for (int barIndex = 0; barIndex < barCount; barIndex++)
                    {
                        var barRect = series.mtzpf.mtwys[barIndex];
                        int valueIndex = series.mtzpf.mtwyv[barIndex];

                        if (valueIndex < 0)
                            valueIndex = barIndex;

                        // A label is produced only when the label style is visible and the value's
                        // text is non-null and non-empty.
                        if (series.m_labelStyle.m_bVisible && series.m_aValues[valueIndex].Text != null && series.m_aValues[valueIndex].Text.Length > 0)
                        {
                            double barValue = series.m_aValues[valueIndex].Value;
                            Alignment horizAlign = Alignment.Center;
                            Alignment vertAlign = Alignment.Center;
                            int labelX = 0;
                            float labelY = 0;
                            bool unclipped = false;
                            // ValueAxis starts from the rounded barRect.Y. Example: Y 40.4 rounds
                            // to 40; outside with distance 5 and an Outer border of width 2 gives
                            // 33 with Near alignment, and inside gives 47 with Far alignment.
                            if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.ValueAxis)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y);

                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                // BarCenter uses the middle of the bar, for example Y 40 and
                                // height 30 give 55. Distance and border width are ignored.
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2);
                                vertAlign = Alignment.Center;
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                // BarBottom mirrors ValueAxis from Y + Height: outside adds the
                                // distance and border width with Far alignment, and inside
                                // subtracts them with Near alignment.
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height);

                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // The stack-segment modes ignore the bar's vertical position and
                                // anchor to the segment edge. They mark the label unclipped, so
                                // RectangleRD.Empty is passed to mttdv while the label is drawn.
                                unclipped = true;

                                labelY = segmentTop;

                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                unclipped = true;

                                // segmentHeight here was read from this series' Y axis at the top
                                // of the loop.
                                labelY = segmentTop + segmentHeight;

                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= series.m_labelStyle.m_iDistance;

                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
                                }
                            }

                            // drawLater is set only on the edge-aligned path when stacking is not
                            // Overlap.
                            bool drawLater = false;

                            if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                // Centred horizontally on the bar; for example, X 100 and width 24
                                // give 112.
                                labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2);
                                horizAlign = Alignment.Center;
                            }
                            else
                            {
                                bool alignToLeft;

                                // In Overlap stacking, the edge is chosen from the requested side,
                                // the X axis reversal and the value sign, and each of the last two
                                // flips the side. Example: BarRight, not reversed, value −3 picks
                                // the left edge; BarLeft, reversed, value −3 flips twice and stays
                                // left.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarStacking.Overlap)
                                {
                                    alignToLeft = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.mtwmv.m_bReversed && 0 <= barValue) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series.mtwmv.m_bReversed && barValue < 0) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.mtwmv.m_bReversed && 0 <= barValue) ||
                                        (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series.mtwmv.m_bReversed && barValue < 0);
                                }
                                else
                                {
                                    // In other stacking modes only reversal flips the side, the
                                    // value sign is ignored, and the label is queued for the
                                    // deferred pass.
                                    alignToLeft = series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.mtwmv.m_bReversed ||
                                        series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.mtwmv.m_bReversed;
                                    drawLater = true;
                                }

                                // On the left edge, outside moves left by the distance and border
                                // width with Near alignment, and inside moves right with Far. The
                                // border width is truncated to int here, whereas the vertical
                                // steps add it as a float.
                                if (alignToLeft)
                                {
                                    labelX = MathRoutines.RoundToInt(barRect.X);

                                    if (series.m_labelStyle.m_bOutside)
                                    {
                                        horizAlign = Alignment.Near;
                                        labelX -= series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                    else
                                    {
                                        horizAlign = Alignment.Far;
                                        labelX += series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    // The right edge mirrors the left: outside adds the distance
                                    // and border width with Far alignment, and inside subtracts
                                    // them with Near.
                                    labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);

                                    if (series.m_labelStyle.m_bOutside)
                                    {
                                        horizAlign = Alignment.Far;
                                        labelX += series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                    else
                                    {
                                        horizAlign = Alignment.Near;
                                        labelX -= series.m_labelStyle.m_iDistance;

                                        if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                            labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            // The style offset is applied last, after alignment, distance and
                            // border adjustments.
                            labelX += series.m_labelStyle.m_offset.m_iX;
                            labelY += series.m_labelStyle.m_offset.m_iY;

                            RectangleRD savedClip = RectangleRD.Empty;
                            // An unclipped label saves the current state and passes
                            // RectangleRD.Empty to mttdv, restoring the saved state after the
                            // label. Other labels get the graph rectangle.
                            if (unclipped)
                            {
                                savedClip = m_rd.mttdu();
                                m_rd.mttdv(RectangleRD.Empty);
                            }
                            else
                            {
                                m_rd.mttdv(graphRect);
                            }

                            List<jjkoa> labelTexts = new List<jjkoa>();

                            var font = series.m_labelStyle.mtsaa;

                            // The text size is cached on the value and remeasured through mtuvd
                            // when the cache is empty or the stored mtwta differs from the font's
                            // mtpwr. A font change therefore forces a new measurement.
                            if (series.m_aValues[valueIndex].mtwsz == RectangleRD.Empty || series.m_aValues[valueIndex].mtwta != font.mtpwr)
                            {
                                series.m_aValues[valueIndex].mtwsz = mtuvd.Invoke(series.m_aValues[valueIndex].Text, font);
                                series.m_aValues[valueIndex].mtwta = font.mtpwr;
                            }

                            var textSize = series.m_aValues[valueIndex].mtwsz;
                            // textSize is passed by ref, so the value left by the constructor is
                            // the one used to size labelRect.
                            jjkoa labelText = new jjkoa(series, null, series.m_aValues[valueIndex].Text, new PointFloat(labelX, labelY), font, series.m_labelStyle.mtsnw, (jjkmq)horizAlign, (jjkmq)vertAlign, series.m_labelStyle.m_dAngle, ref textSize);
                            var labelCenter = mtvij(labelText, mtuvd);
                            // labelRect is centred on the point from mtvij. Example: centre (100,
                            // 50) and size 30×12 give (85, 44, 30, 12).
                            RectangleRD labelRect = new RectangleRD(labelCenter.X - textSize.Width / 2, labelCenter.Y - textSize.Height / 2, textSize.Width, textSize.Height);

                            // The horizontal limits come from mturc and the view's left margin, or
                            // from the segment's mtwyo edges when a segment is given.
                            float rightLimit = mturc;
                            float leftLimit = m_viewXY.m_iMarginLeft;
                            if (segment != null)
                            {
                                leftLimit = segment.mtwyo.Left;
                                rightLimit = segment.mtwyo.Right;
                            }
                            bool outOfView = false;

                            // A label is dropped when it lies outside the graph vertically or
                            // outside the horizontal limits. When not reversed, it is dropped once
                            // its left edge passes leftLimit; when reversed, only once its right
                            // edge does. Example: leftLimit 50 and a label spanning 40–70 is
                            // dropped unless the axis is reversed.
                            if (axisX.m_bReversed)
                            {
                                outOfView = labelRect.Right < 0 || rightLimit < labelRect.Left || labelRect.Right < leftLimit ||
                                            labelRect.Bottom < graphTop || graphBottom < labelRect.Top;
                            }
                            else
                            {
                                outOfView = labelRect.Right < 0 || rightLimit < labelRect.Left || labelRect.Left < leftLimit ||
                                            labelRect.Bottom < graphTop || graphBottom < labelRect.Top;
                            }

                            if (!outOfView)
                            {
                                // A deferred entry records the series, rectangle, saved state and
                                // unclipped flag here; its text list is added to the fifth list
                                // further down.
                                if (drawLater)
                                {
                                    deferredSeries.Add(series);
                                    deferredLabelRects.Add(labelRect);
                                    deferredSavedClips.Add(savedClip);
                                    deferredRestoreClip.Add(unclipped);
                                }
                                else
                                {
                                    // For a segment-limited series in Stacked or Segmented layout,
                                    // the segment rectangle is passed through mtsnm with labelRect
                                    // before mttdv. Otherwise the graph rectangle is used. mtvpu
                                    // then receives the label rectangle, fill, border style,
                                    // width, colours and angle.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                            segmentRect.mtsnm(labelRect);
                                            m_rd.mttdv(segmentRect);
                                        }
                                        else
                                        {
                                            m_rd.mttdv(graphRect);
                                        }
                                    }
                                    else
                                    {
                                        m_rd.mttdv(graphRect);
                                    }

                                    mtvpu(labelRect, new PointFloat(.5f, .5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.mtxxn, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby, false);
                                }

                                // Copies returned by the shadow's mtxcn go into the list before
                                // the label itself, so mttdr receives them first.
                                if (series.m_labelStyle.m_shadow != null)
                                {
                                    labelTexts.AddRange(series.m_labelStyle.m_shadow.mtxcn(labelText));
                                }

                                labelTexts.Add(labelText);

                                if (drawLater)
                                {
                                    deferredLabels.Add(labelTexts);
                                }
                                else
                                {
                                    // Before mttdr draws the texts, the state is set again, this
                                    // time with the segment rectangle passed through mtsnm with
                                    // graphRect.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                            segmentRect.mtsnm(graphRect);
                                            m_rd.mttdv(segmentRect);
                                        }
                                        else
                                        {
                                            m_rd.mttdv(graphRect);
                                        }
                                    }
                                    else
                                    {
                                        m_rd.mttdv(graphRect);
                                    }

                                    m_rd.mttdr(labelTexts, false);
                                }
                            }

                            if (unclipped)
                            {
                                // Restores the state saved before this unclipped label, so later
                                // labels of the series start from the state set before it.
                                m_rd.mttdv(savedClip);
                            }
                        }
                    }

                    // Restores the state saved before this series' bars, so the next series starts
                    // from the same point.
                    m_rd.mttdv(previousClip);
                }

                // Queued labels are replayed in queue order once every series on this Y axis has
                // drawn its bars and non-deferred labels.
                if (0 < deferredSeries.Count)
                {
                    int deferredCount = deferredSeries.Count;
                    for (int i = 0; i < deferredCount; i++)
                    {
                        var series = deferredSeries[i];
                        var labelRect = deferredLabelRects[i];
                        var labelTexts = deferredLabels[i];
                        var restoreClip = deferredRestoreClip[i];
                        var savedClip = deferredSavedClips[i];
                        // Outside the segment case, mttdv gets the label rectangle itself before
                        // mtvpu, unlike the non-deferred path, which uses the graph rectangle.
                        if (series.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                segmentRect.mtsnm(labelRect);
                                m_rd.mttdv(segmentRect);
                            }
                            else
                            {
                                m_rd.mttdv(labelRect);
                            }
                        }
                        else
                        {
                            m_rd.mttdv(labelRect);
                        }

                        mtvpu(labelRect, new PointFloat(.5f, .5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, m_viewXY.mtxxn, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby, false);

                        // The state is reset to the segment or graph rectangle before mttdr draws
                        // the label's text list.
                        if (series.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                segmentRect.mtsnm(graphRect);
                                m_rd.mttdv(segmentRect);
                            }
                            else
                            {
                                m_rd.mttdv(graphRect);
                            }
                        }
                        else
                        {
                            m_rd.mttdv(graphRect);
                        }

                        m_rd.mttdr(labelTexts, false);

                        // For unclipped entries, the state saved when the label was queued is
                        // passed back to mttdv.
                        if (restoreClip)
                        {
                            m_rd.mttdv(savedClip);
                        }
                    }
                }
            }
        }
    }
}
