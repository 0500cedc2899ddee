/*
 * Draws the bar series of an XY chart for one X axis, handling each Y axis in turn. For each Y
 * axis, mtvux collects the visible bar series bound to this X/Y pair and hands them to mtviu,
 * mtvip and mtvil. It then reads each series' rectangles back from series.mtzpf.mtwys and draws in
 * three passes: every shadow first, then each series' bars followed by its value labels, then the
 * labels it deferred. The renderer mtuzw holds a rectangle state that mttdu reads and mttdv sets;
 * each pass saves that state, changes it and restores it. mtvux paints a list of rectangles with
 * matching fills through mtvvq.
 */
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary> Chart control. </summary>
    public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary> Draw bars on graph.
        /// NOTE: Supports both stacked and non-stacked bars.
        /// </summary>
        /// <param name="axisX">Axis X, where bars are for.</param>
        /// <param name="graphRect">Graph rectangle.</param>
        /// <param name="xCalc">Calculation data related to X calculations. Can be null.</param>
        private void mtvuw(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphRect, jjkut xCalc = null)
        {
            // Filled again for each Y axis by GetGraphSegmentTopAndHeight. The same values drive
            // zeroCoord, segment clipping, clip areas and the StackSegmentTop/StackSegmentBottom
            // label positions.
            float segmentTop = 0f;
            float segmentHeight = 0f;
            // The X range comes from the axis unless xCalc supplies one. This range is used only
            // for grouping in mtviu; the clip areas further down always use the axis's own minimum
            // and maximum.
            double minX = axisX.m_dMinimum;
            double maxX = axisX.m_dMaximum;
            if (xCalc != null)
            {
                minX = xCalc.mtsha;
                maxX = xCalc.mtshb;
            }
            // A null Y axis list counts as zero axes, so nothing at all is drawn.
            int yAxisCount = m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count;
            // Decides whether the rectangle is set through mttdv before or after the mttdh..mttdi
            // clip-area block in each clipping step. Only the order of those two steps changes.
            bool clipBefore = this.mtuzv.mttbd != jjkrr.mttnl;
            for (int axisIndex = 0; axisIndex < yAxisCount; axisIndex++)
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = m_viewXY.m_listYAxes[axisIndex];
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> seriesList = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries>();
                int maxValueCount = 0;
                // Converts the value 0.0 into this segment's coordinate with mucxg. The result
                // goes to mtvil together with the bar width.
                float zeroCoord = axisY.mucxg(0.0, segmentTop, segmentHeight);
                // Passed by reference to muaob for each candidate series. A series is collected
                // only while the flag reads false afterwards.
                bool skip = false;
                {
                    // A null bar series list counts as empty. The Y axis then gets no groups, but
                    // the shadow and label passes still run over an empty list.
                    int seriesCount = m_viewXY.m_listBarSeries == null ? 0 : m_viewXY.m_listBarSeries.Count;
                    for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series = m_viewXY.m_listBarSeries[seriesIndex];
                        if (series.m_bVisible)
                        {
                            // When muant reports false, muegn is called first, so the axis checks
                            // below see the state muegn leaves.
                            if (!series.muant(m_viewXY))
                            {
                                series.muegn(m_viewXY);
                            }
                            // Every visible bar series is checked, not just those on this X axis.
                            // A failure throws a ChartException, which aborts the whole drawing.
                            if (!m_viewXY.mtybr(series))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(95972), false);
                            }
                            // Axes are compared by reference. A series is collected only when both
                            // its X axis and its Y axis are the exact objects being drawn.
                            if (series.mtwmv == axisX)
                            {
                                // The second check runs only for series that sit on this X axis.
                                if (!m_viewXY.mtybs(series))
                                {
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(96559), false);
                                }
                                if (series.mtwmw == axisY)
                                {
                                    series.muaob(ref skip);
                                    if (false == skip)
                                    {
                                        seriesList.Add(series);
                                        // Tracks the longest value array among the collected
                                        // series. For example, series with 3 and 5 values give
                                        // maxValueCount 5, and that count goes to mtviu.
                                        int valueCount = series.m_aValues.Length;
                                        if (valueCount > maxValueCount)
                                            maxValueCount = valueCount;
                                    }
                                }
                            }
                        }
                    }
                }
                // mtviu fills this list through the ref parameter and returns the group count that
                // gates the layout below.
                List<jjkuc> groups = new List<jjkuc>();
                int groupCount = this.mtviu(seriesList, maxValueCount, ref groups, minX, maxX);
                // Cleared first so that a Y axis which gets no groups in this draw does not keep
                // the first and last groups from an earlier draw.
                axisY.mudcn = null;
                axisY.mudco = null;
                if (0 < groupCount)
                {
                    // mtvip computes the bar width from the groups, and only then does mtvil place
                    // the bars, because it needs that width and zeroCoord. Indexing groups[0] and
                    // the last entry relies on the list holding at least one entry whenever
                    // groupCount is positive.
                    axisY.mudht = groups;
                    int barWidth = mtvip(axisX, groupCount, groups, xCalc);
                    mtvil(axisX, segmentTop, segmentHeight, axisY, barWidth, groupCount, zeroCoord, groups);
                    axisY.mudcn = groups[0];
                    axisY.mudco = groups[groups.Count - 1];
                }
                float graphLeft = graphRect.Left;
                float graphRight = graphRect.Right;
                float graphTop = graphRect.Top;
                float graphBottom = graphRect.Bottom;
                // Built once per Y axis from graphRect with white colours. It is the first
                // argument to mttdg in every clip-area block of the shadow and bar passes.
                jjkqy graphMask = this.mtuzw.mttdq(graphRect, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0.0);
                // Falls back to Layered when the view has no axis layout. In that case the
                // segment-limited clipping is never chosen.
                YAxesLayout yLayout = YAxesLayout.Layered;
                ElvaRo.WPF.ChartingMVVM.Axes.AxisLayout axisLayout = m_viewXY.m_axisLayout;
                if (axisLayout != null)
                    yLayout = axisLayout.m_YAxesLayout;
                // With m_bApplyZIndex set, series are drawn in ascending m_iZIndex. OrderBy is a
                // stable sort, so series with equal z-index keep their collection order.
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries shadowSeries in this.m_viewXY.m_bApplyZIndex ? seriesList.OrderBy(s => s.m_iZIndex).ToList() : seriesList)
                {
                    jjkqy shadowClip = null;
                    // A clip object is built only for series that have clip areas. It is disposed
                    // at the end of this iteration.
                    bool hasShadowClip = shadowSeries.m_aClipAreas != null;
                    if (hasShadowClip)
                    {
                        shadowClip = mtvvh(shadowSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    }
                    if (shadowSeries.m_shadow.m_bVisible)
                    {
                        // Saved here and restored once the shadow mesh has been drawn.
                        ElvaRo.RenderingDefinitions.RectangleRD savedClip = mtuzw.mttdu();
                        // One entry per bar rectangle. Entries that are not visible get zero width
                        // rather than being removed, so the indices keep matching the bars.
                        ElvaRo.RenderingDefinitions.RectangleRD[] shadowRects = new ElvaRo.RenderingDefinitions.RectangleRD[shadowSeries.mtzpf.mtwys.Count];
                        for (int rectIndex = 0; rectIndex < shadowSeries.mtzpf.mtwys.Count; rectIndex++)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD barRect = shadowSeries.mtzpf.mtwys[rectIndex];
                            // Tests whether the box spanning both the bar and its shifted shadow
                            // misses the graph rectangle. For example, with bar Right 90, offset X
                            // +5 and graphLeft 100, max(95, 90) < 100, so the shadow gets zero
                            // width.
                            if (!(System.Math.Max(barRect.Right + shadowSeries.m_shadow.m_offset.m_iX, barRect.Right) < graphLeft || graphRight < System.Math.Min(barRect.Left, barRect.Left + shadowSeries.m_shadow.m_offset.m_iX) || System.Math.Max(barRect.Bottom, barRect.Bottom + shadowSeries.m_shadow.m_offset.m_iY) < graphTop || graphBottom < System.Math.Min(barRect.Top, barRect.Top + shadowSeries.m_shadow.m_offset.m_iY)))
                            {
                                // The shadow is the bar moved by the shadow offset at the same
                                // size. For example, bar (10, 20, 30, 40) with offset (3, 4) gives
                                // (13, 24, 30, 40).
                                shadowRects[rectIndex].X = barRect.X + shadowSeries.m_shadow.m_offset.m_iX;
                                shadowRects[rectIndex].Y = barRect.Y + shadowSeries.m_shadow.m_offset.m_iY;
                                shadowRects[rectIndex].Width = barRect.Width;
                                shadowRects[rectIndex].Height = barRect.Height;
                            }
                            else
                            {
                                shadowRects[rectIndex].Width = 0f;
                            }
                        }
                        // Builds one mesh from all the shadow rectangles, using the shadow's mtsnw
                        // colour for the three colour arguments.
                        jjkqy shadowMesh = mtuzw.mttdz(shadowRects, shadowSeries.m_shadow.mtsnw, shadowSeries.m_shadow.mtsnw, jjkmp.mtrbe, 0f, shadowSeries.m_shadow.mtsnw);
                        // The segment rectangle spans the full graph width and this Y axis's
                        // vertical segment, adjusted by mtsnm against graphRect. It is used only
                        // when the series limits Y to its segment and the layout is Stacked or
                        // Segmented; otherwise the whole graphRect applies.
                        if (shadowSeries.m_bLimitYToStackSegment)
                        {
                            if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                segmentRect.mtsnm(graphRect);
                                if (clipBefore) mtuzw.mttdv(segmentRect);
                                if (hasShadowClip)
                                {
                                    // The clip-area sequence is mttdh, then mttdg with the mask,
                                    // then mttdj with the series' clip, then mttdi. mttdk undoes
                                    // it after drawing.
                                    mtuzw.mttdh();
                                    mtuzw.mttdg(graphMask);
                                    mtuzw.mttdj(shadowClip);
                                    mtuzw.mttdi();
                                }
                                if (!clipBefore) mtuzw.mttdv(segmentRect);
                            }
                            else
                            {
                                if (clipBefore) mtuzw.mttdv(graphRect);
                                if (hasShadowClip)
                                {
                                    mtuzw.mttdh();
                                    mtuzw.mttdg(graphMask);
                                    mtuzw.mttdj(shadowClip);
                                    mtuzw.mttdi();
                                }
                                if (!clipBefore) mtuzw.mttdv(graphRect);
                            }
                        }
                        else
                        {
                            if (clipBefore) mtuzw.mttdv(graphRect);
                            if (hasShadowClip)
                            {
                                mtuzw.mttdh();
                                mtuzw.mttdg(graphMask);
                                mtuzw.mttdj(shadowClip);
                                mtuzw.mttdi();
                            }
                            if (!clipBefore) mtuzw.mttdv(graphRect);
                        }
                        // Drawn only after both the rectangle and the clip-area state are in
                        // place.
                        mtuzw.mttde(shadowMesh, true);
                        mtuzw.mttdv(savedClip);
                    }
                    else
                    {
                        // A hidden shadow clears mtzpe and draws nothing for this series.
                        shadowSeries.mtzpe = null;
                    }
                    // Runs whenever the series has clip areas, and is followed by disposal of the
                    // clip object built for this pass.
                    if (hasShadowClip)
                        mtuzw.mttdk();
                    if (shadowClip != null)
                        shadowClip.Dispose();
                }
                // These five lists are parallel, with index k describing one deferred label.
                // Entries are added only together, inside the same visibility branch and under the
                // same deferLabel flag.
                List<List<jjkoa>> deferredLabels = new List<List<jjkoa>>();
                List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> deferredSeries = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries>();
                List<ElvaRo.RenderingDefinitions.RectangleRD> deferredRects = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
                List<ElvaRo.RenderingDefinitions.RectangleRD> deferredClips = new List<ElvaRo.RenderingDefinitions.RectangleRD>();
                List<bool> deferredRestore = new List<bool>();
                foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in this.m_viewXY.m_bApplyZIndex ? seriesList.OrderBy(s => s.m_iZIndex).ToList() : seriesList)
                {
                    jjkqy seriesClip = null;
                    bool hasClip = series.m_aClipAreas != null;
                    if (hasClip)
                    {
                        seriesClip = mtvvh(series, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                    }
                    // With zero rectangles the series draws no bars, and the label loop further
                    // down runs zero times.
                    int rectCount = series.mtzpf.mtwys.Count;
                    // Restored after this series' bars and labels, so each series starts from the
                    // same rectangle state.
                    ElvaRo.RenderingDefinitions.RectangleRD originalClip = mtuzw.mttdu();
                    if (0 < rectCount)
                    {
                        // The highlight state is stored in mtups, and it decides whether the
                        // per-bar fills are recoloured and then restored below.
                        bool highlighted = series.IsHighlighted();
                        if (highlighted)
                        {
                            series.mtwny.mtssg(ElvaRo.RenderingDefinitions.ColorRD.Black, 50.0);
                        }
                        series.mtups = highlighted;
                        // Pads the per-bar fill list with fills made by Fill.mtubs from the series
                        // fill until there is one per rectangle.
                        while (series.mtzpf.mtwyu.Count < rectCount)
                        {
                            series.mtzpf.mtwyu.Add(Fill.mtubs(series.m_fill, true));
                        }
                        // When there are more fills than rectangles, mtzpo gets the rectangle
                        // count as the start and the surplus as the count. For example, 7 fills
                        // and 5 rectangles give mtzpo(5, 2).
                        if (series.mtzpf.mtwyu.Count > series.mtzpf.mtwys.Count)
                        {
                            for (int extra = series.mtzpf.mtwys.Count; extra < series.mtzpf.mtwyu.Count; extra++)
                            {
                                series.mtzpo(series.mtzpf.mtwys.Count, series.mtzpf.mtwyu.Count - series.mtzpf.mtwys.Count);
                            }
                        }
                        // The series' base colours, tint, gradient direction and gradient type are
                        // captured before the highlight overwrites the per-bar fills. The captured
                        // colours are written back once the bars are drawn.
                        int fillCount = series.mtzpf.mtwyu.Count;
                        ElvaRo.RenderingDefinitions.ColorRD fillColor = series.m_fill.mtsnw;
                        ElvaRo.RenderingDefinitions.ColorRD gradientColor = series.m_fill.mtuot;
                        ElvaRo.RenderingDefinitions.ColorRD bitmapTint = series.m_fill.m_bitmapFill.mtubi;
                        double gradientDirection = series.m_fill.m_dGradientDirection;
                        GradientFill gradientType = series.m_fill.m_enumGradientFillType;
                        if (highlighted)
                        {
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                // mtuqz is incremented once for each blinking highlighted series
                                // drawn. Every per-bar colour is then mixed with mtuqh at weight
                                // 50.
                                mtuqz++;
                                for (int k = 0; k < fillCount; k++)
                                {
                                    series.mtzpf.mtwyu[k].mtsnw = fillColor.mtssg(mtuqh, 50.0);
                                    series.mtzpf.mtwyu[k].mtuot = gradientColor.mtssg(mtuqh, 50.0);
                                    series.mtzpf.mtwyu[k].m_bitmapFill.mtubi = bitmapTint.mtssg(mtuqh, 50.0);
                                    series.mtzpf.mtwyu[k].m_enumGradientFillType = gradientType;
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int k = 0; k < fillCount; k++)
                                {
                                    // Simple highlight mixes every per-bar colour with the default
                                    // colour from jjkrh.mttis(DefaultColors.mtujj) at weight 50.
                                    series.mtzpf.mtwyu[k].mtsnw = fillColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
                                    series.mtzpf.mtwyu[k].mtuot = gradientColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
                                    series.mtzpf.mtwyu[k].m_bitmapFill.mtubi = bitmapTint.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
                                    series.mtzpf.mtwyu[k].m_enumGradientFillType = gradientType;
                                }
                            }
                        }
                        int directionCount = series.mtzpf.mtwyu.Count;
                        List<double> savedDirections = null;
                        if (0 < directionCount)
                        {
                            // Each fill's gradient direction is saved so it can be put back after
                            // drawing, because the next loop overwrites it for some bars.
                            savedDirections = new List<double>(directionCount);
                            for (int k = 0; k < directionCount; k++)
                            {
                                savedDirections.Add(series.mtzpf.mtwyu[k].m_dGradientDirection);
                            }
                            for (int k = 0; k < directionCount; k++)
                            {
                                // Bars whose mtwyt entry is negative get the series direction
                                // mirrored as 360 - (direction % 360). For example, 90 gives 270,
                                // 450 gives 270, and -30 gives 390, since C# % keeps the sign.
                                if (series.mtzpf.mtwyt[k] < 0.0)
                                {
                                    series.mtzpf.mtwyu[k].m_dGradientDirection = 360.0 - (gradientDirection % 360.0);
                                }
                            }
                        }
                        // Same rectangle and clip-area selection as in the shadow pass, applied to
                        // this series' bars.
                        if (series.m_bLimitYToStackSegment)
                        {
                            if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                segmentRect.mtsnm(graphRect);
                                if (clipBefore)
                                    mtuzw.mttdv(segmentRect);
                                if (hasClip)
                                {
                                    mtuzw.mttdh();
                                    mtuzw.mttdg(graphMask);
                                    mtuzw.mttdj(seriesClip);
                                    mtuzw.mttdi();
                                }
                                if (!clipBefore)
                                    mtuzw.mttdv(segmentRect);
                            }
                            else
                            {
                                if (clipBefore)
                                    mtuzw.mttdv(graphRect);
                                if (hasClip)
                                {
                                    mtuzw.mttdh();
                                    mtuzw.mttdg(graphMask);
                                    mtuzw.mttdj(seriesClip);
                                    mtuzw.mttdi();
                                }
                                if (!clipBefore)
                                    mtuzw.mttdv(graphRect);
                            }
                        }
                        else
                        {
                            if (clipBefore)
                                mtuzw.mttdv(graphRect);
                            if (hasClip)
                            {
                                mtuzw.mttdh();
                                mtuzw.mttdg(graphMask);
                                mtuzw.mttdj(seriesClip);
                                mtuzw.mttdi();
                            }
                            if (!clipBefore) mtuzw.mttdv(graphRect);
                        }
                        // Paints every bar with its own fill, angle 0, the series border width and
                        // colour mtwny, and the inside flag false.
                        mtvux(series.mtzpf.mtwys, series.mtzpf.mtwyu, 0, System.Convert.ToSingle(series.m_dBorderWidth), series.mtwny, false);
                        if (hasClip)
                            mtuzw.mttdk();
                        // Puts back the gradient directions changed above, so the per-bar fills
                        // keep their own directions across draws.
                        if (savedDirections != null)
                        {
                            for (int k = 0; k < directionCount; k++)
                            {
                                series.mtzpf.mtwyu[k].m_dGradientDirection = savedDirections[k];
                            }
                        }
                        // Writes the captured colours back to m_fill and to every per-bar fill and
                        // bitmap tint, so the highlight colouring lasts only for this draw.
                        if (highlighted)
                        {
                            series.m_fill.mtsnw = fillColor;
                            series.m_fill.mtuot = gradientColor;
                            for (int k = 0; k < fillCount; k++)
                            {
                                series.mtzpf.mtwyu[k].mtsnw = fillColor;
                                series.mtzpf.mtwyu[k].mtuot = gradientColor;
                                series.mtzpf.mtwyu[k].m_bitmapFill.mtubi = bitmapTint;
                            }
                        }
                    }
                    // The clip object is disposed before the labels are handled. Labels drawn
                    // right away therefore get no clip areas, while the deferred pass builds a new
                    // clip.
                    if (seriesClip != null)
                    {
                        seriesClip.Dispose();
                    }
                    for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD barRect = series.mtzpf.mtwys[rectIndex];
                        // mtwyv maps a rectangle to its value. A negative entry means the value at
                        // the same index as the rectangle.
                        int valueIndex = series.mtzpf.mtwyv[rectIndex];
                        if (valueIndex < 0)
                            valueIndex = rectIndex;
                        // A label is drawn only when label style is visible and the value's text
                        // is non-null and non-empty.
                        if (series.m_labelStyle.m_bVisible && series.m_aValues[valueIndex].Text != null && 0 < series.m_aValues[valueIndex].Text.Length)
                        {
                            jjkol labelFont = series.m_labelStyle.mtsaa;
                            // The measured text size mtwsz is cached per value. It is measured
                            // again with mtuvd when it is still Empty or when the font's mtpwr
                            // differs from the stored one.
                            if (series.m_aValues[valueIndex].mtwsz == ElvaRo.RenderingDefinitions.RectangleRD.Empty || series.m_aValues[valueIndex].mtwta != labelFont.mtpwr)
                            {
                                series.m_aValues[valueIndex].mtwsz = this.mtuvd(series.m_aValues[valueIndex].Text, labelFont);
                                series.m_aValues[valueIndex].mtwta = labelFont.mtpwr;
                            }
                            ElvaRo.RenderingDefinitions.RectangleRD textRect = series.m_aValues[valueIndex].mtwsz;
                            // Any angle that is not a multiple of 360 changes the local size to
                            // the extent of the rotated text given by mttux. For example, 360
                            // gives 0 and skips this, while -90 gives -90 and enters it.
                            if (series.m_labelStyle.m_dAngle % 360.0 != 0.0)
                            {
                                float angleRad = SharpDX.MathUtil.DegreesToRadians(System.Convert.ToSingle(series.m_labelStyle.m_dAngle));
                                float maxRotX, minRotX, maxRotY, minRotY;
                                ElvaRo.RenderingEngine.RenderingEngineBase.mttux(textRect.Width, textRect.Height, angleRad, out maxRotX, out minRotX, out maxRotY, out minRotY);
                                textRect.Width = maxRotX - minRotX;
                                textRect.Height = maxRotY - minRotY;
                            }
                            double value = series.m_aValues[valueIndex].Value;
                            Alignment horizAlign = Alignment.Center;
                            Alignment vertAlign = Alignment.Center;
                            int labelX = 0;
                            float labelY = 0f;
                            bool useSegmentClip = false;
                            bool deferLabel = false;
                            // BarCenter uses the vertical middle of the bar. For example, Y 100
                            // and Height 50 give 125.
                            if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
                                vertAlign = Alignment.Center;
                            }
                            else if ((series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop) || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom))
                            {
                                bool atBarTop = false;
                                int distance = series.m_labelStyle.m_iDistance;
                                float borderWidth = System.Convert.ToSingle(series.m_labelStyle.m_border.m_dWidth);
                                // With Overlap or Stack, the edge depends on the value's sign and
                                // whether the axis is reversed. For example, BarTop on a
                                // non-reversed axis with value -2 gives false, so the label uses
                                // the bar's Y + Height edge. Other stacking modes ignore the sign.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Overlap || m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                                {
                                    atBarTop = (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && false == series.mtwmw.m_bReversed && 0.0 <= value) || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && series.mtwmw.m_bReversed && value < 0.0) || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && series.mtwmw.m_bReversed && 0.0 <= value) || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && false == series.mtwmw.m_bReversed && value < 0.0);
                                }
                                else
                                {
                                    atBarTop = (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && false == series.mtwmw.m_bReversed) || (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && series.mtwmw.m_bReversed);
                                }
                                // BarTop and BarBottom labels are deferred for every stacking mode
                                // except Overlap, so they are drawn after all bars of this Y axis.
                                deferLabel = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.Overlap;
                                if (atBarTop)
                                {
                                    labelY = MathRoutines.RoundToInt(barRect.Y);
                                }
                                else
                                {
                                    // On the Y + Height edge, an inside label moves up by the text
                                    // height and an outside one moves down. Negating distance and
                                    // borderWidth reverses the shifts applied below. For example,
                                    // Y 100, Height 50, text 12, distance 4 and inside give 138,
                                    // then 134 with alignment Far.
                                    labelY = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                                    if (false == series.m_labelStyle.m_bOutside)
                                    {
                                        labelY -= textRect.Height;
                                    }
                                    else
                                    {
                                        labelY += textRect.Height;
                                    }
                                    distance = -distance;
                                    borderWidth = -borderWidth;
                                }
                                // Outside labels move away from the anchor by the distance and use
                                // Near alignment. Inside labels move inward and use Far. The
                                // border width is added only for Outer borders.
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= distance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= borderWidth;
                                    }
                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += distance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += borderWidth;
                                    }
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // Segment-anchored labels ignore the bar and use the segment's top
                                // edge. They also switch the rectangle state to mtvaa while
                                // drawing, and save and restore it.
                                useSegmentClip = true;
                                labelY = segmentTop;
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= System.Convert.ToSingle(series.m_labelStyle.m_border.m_dWidth);
                                    }
                                }
                                else
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY += System.Convert.ToSingle(series.m_labelStyle.m_border.m_dWidth);
                                    }
                                }
                            }
                            else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                useSegmentClip = true;
                                // Mirror of StackSegmentTop, anchored at the segment's bottom
                                // edge, segmentTop + segmentHeight. Outside labels move down and
                                // inside ones move up.
                                labelY = segmentTop + segmentHeight;
                                if (series.m_labelStyle.m_bOutside)
                                {
                                    vertAlign = Alignment.Far;
                                    labelY += series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        labelY += System.Convert.ToSingle(series.m_labelStyle.m_border.m_dWidth);
                                }
                                else
                                {
                                    vertAlign = Alignment.Near;
                                    labelY -= series.m_labelStyle.m_iDistance;
                                    if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        labelY -= System.Convert.ToSingle(series.m_labelStyle.m_border.m_dWidth);
                                    }
                                }
                            }
                            // Horizontally, outside labels on the left edge move left and use Near
                            // alignment, while inside ones move right and use Far. The border
                            // width is truncated by the int cast: 1.6 adds 1.
                            if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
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
                                    {
                                        labelX += (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                // BarCenter uses the horizontal middle of the bar. For example, X
                                // 10 and Width 31 give 25.5, which RoundToInt turns into an
                                // integer.
                                labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
                                horizAlign = Alignment.Center;
                            }
                            else if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                            {
                                // Mirror of BarLeft on the bar's right edge. Outside labels move
                                // right and use Far; inside labels move left and use Near.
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
                                    {
                                        labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            // The style's own offset is added after all alignment shifts.
                            labelX += series.m_labelStyle.m_offset.m_iX;
                            labelY += series.m_labelStyle.m_offset.m_iY;
                            // savedClip defaults to mtvaa. Segment-anchored labels save the
                            // current state instead and switch to mtvaa, while other labels set
                            // graphRect.
                            ElvaRo.RenderingDefinitions.RectangleRD savedClip = mtvaa;
                            if (useSegmentClip)
                            {
                                savedClip = mtuzw.mttdu();
                                mtuzw.mttdv(mtvaa);
                            }
                            else
                            {
                                mtuzw.mttdv(graphRect);
                            }
                            List<jjkoa> labelItems = new List<jjkoa>();
                            ElvaRo.RenderingDefinitions.RectangleRD valueRect = series.m_aValues[valueIndex].mtwsz;
                            // The style's mtsnr is swapped for this text's measured size because
                            // the label constructor takes it by reference. It is restored once
                            // this label is done.
                            ElvaRo.RenderingDefinitions.RectangleRD savedLabelRect = series.m_labelStyle.mtsnr;
                            series.m_labelStyle.mtsnr = mtuvd(series.m_aValues[valueIndex].Text, labelFont);
                            jjkoa label = new jjkoa(series, null, series.m_aValues[valueIndex].Text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, series.m_labelStyle.mtsnw, (jjkmq)horizAlign, (jjkmq)vertAlign, series.m_labelStyle.m_dAngle, ref series.m_labelStyle.mtsnr);
                            label.mtsoa = mtuvd(series.m_aValues[valueIndex].Text, labelFont);
                            // mtvij resolves the final position. The label box is centred on that
                            // point using the cached, unrotated text size. For example, position
                            // (200, 50) with size 40x12 gives (180, 44, 40, 12).
                            ElvaRo.RenderingDefinitions.PointFloat labelPos = mtvij(label, mtuvd);
                            ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(labelPos.X - valueRect.Width / 2f, labelPos.Y - valueRect.Height / 2f, valueRect.Width, valueRect.Height);
                            // Labels whose box lies wholly outside the graph horizontally, or
                            // outside 0..mturb vertically, are neither drawn nor deferred.
                            if (!(labelRect.Right < graphLeft || graphRight < labelRect.Left || labelRect.Bottom < 0f || this.mturb < labelRect.Top))
                            {
                                // Deferred labels store their series, box, saved rectangle and
                                // restore flag, so the deferred pass can repeat the steps below
                                // later.
                                if (deferLabel)
                                {
                                    deferredSeries.Add(series);
                                    deferredRects.Add(labelRect);
                                    deferredClips.Add(savedClip);
                                    deferredRestore.Add(useSegmentClip);
                                }
                                else
                                {
                                    // Before the label box is drawn, the rectangle is set to the
                                    // label box, or to the segment rectangle adjusted by mtsnm
                                    // against the box when the series is segment-limited in a
                                    // Stacked or Segmented layout.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                                        {
                                            ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                            segmentRect.mtsnm(labelRect);
                                            mtuzw.mttdv(segmentRect);
                                        }
                                        else
                                        {
                                            mtuzw.mttdv(labelRect);
                                        }
                                    }
                                    else
                                    {
                                        mtuzw.mttdv(labelRect);
                                    }
                                    // Draws the label's background box with the style fill and
                                    // border. Its inside flag is the opposite of m_bOutside.
                                    mtvvq(labelRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, false == series.m_labelStyle.m_bOutside, m_viewXY.mtxxn, series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, System.Convert.ToSingle(series.m_labelStyle.m_border.m_dWidth), series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby);
                                }
                                // Any shadow items from the style are put into the list ahead of
                                // the label itself.
                                if (null != series.m_labelStyle.m_shadow)
                                {
                                    labelItems.AddRange(series.m_labelStyle.m_shadow.mtxcn(label));
                                }
                                labelItems.Add(label);
                                if (deferLabel)
                                {
                                    deferredLabels.Add(labelItems);
                                }
                                else
                                {
                                    // For the text, the rectangle is the segment rectangle in a
                                    // segment-limited stacked layout. Otherwise outside labels use
                                    // mtvaa and inside labels use graphRect.
                                    if (series.m_bLimitYToStackSegment)
                                    {
                                        if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                                        {
                                            ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                            segmentRect.mtsnm(graphRect);
                                            mtuzw.mttdv(segmentRect);
                                        }
                                        else
                                        {
                                            if (series.m_labelStyle.m_bOutside)
                                            {
                                                mtuzw.mttdv(mtvaa);
                                            }
                                            else
                                            {
                                                mtuzw.mttdv(graphRect);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (series.m_labelStyle.m_bOutside)
                                        {
                                            mtuzw.mttdv(mtvaa);
                                        }
                                        else
                                        {
                                            mtuzw.mttdv(graphRect);
                                        }
                                    }
                                    mtuzw.mttdr(labelItems);
                                }
                            }
                            // Restores the style's mtsnr that was swapped before building the
                            // label.
                            series.m_labelStyle.mtsnr = savedLabelRect;
                            if (useSegmentClip)
                            {
                                mtuzw.mttdv(savedClip);
                            }
                        }
                    }
                    // FreeDrawData runs only after the label loop has finished reading
                    // series.mtzpf. The deferred pass uses only the copies stored in the parallel
                    // lists.
                    mtuzw.mttdv(originalClip);
                    series.FreeDrawData(false);
                }
                // Deferred labels are drawn after every series' bars on this Y axis, so they come
                // after all of those bars in drawing order.
                if (0 < deferredSeries.Count)
                {
                    for (int deferredCount = deferredSeries.Count, k = 0; k < deferredCount; k++)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries labelSeries = deferredSeries[k];
                        ElvaRo.RenderingDefinitions.RectangleRD labelRect = deferredRects[k];
                        List<jjkoa> labelItems = deferredLabels[k];
                        bool restoreClip = deferredRestore[k];
                        ElvaRo.RenderingDefinitions.RectangleRD savedClip = deferredClips[k];
                        jjkqy labelClip = null;
                        bool hasLabelClip = labelSeries.m_aClipAreas != null;
                        if (hasLabelClip)
                        {
                            // The clip is built again because the per-series clip was already
                            // disposed. Here the mask passed to mttdg is mtuzy, not graphMask.
                            labelClip = mtvvh(labelSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
                            mtuzw.mttdh();
                            mtuzw.mttdg(mtuzy);
                            mtuzw.mttdj(labelClip);
                            mtuzw.mttdi();
                        }
                        // Same selection of the box rectangle as the immediate path, followed by
                        // the same box drawing.
                        if (labelSeries.m_bLimitYToStackSegment)
                        {
                            if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                segmentRect.mtsnm(labelRect);
                                mtuzw.mttdv(segmentRect);
                            }
                            else
                            {
                                mtuzw.mttdv(labelRect);
                            }
                        }
                        else
                        {
                            mtuzw.mttdv(labelRect);
                        }
                        // labelClip is null here when the series has no clip areas.
                        jjksk.mtsbk(labelClip);
                        mtvvq(labelRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), labelSeries.m_labelStyle.m_fill, false == labelSeries.m_labelStyle.m_bOutside, m_viewXY.mtxxn, labelSeries.m_labelStyle.m_dAngle, labelSeries.m_labelStyle.m_border.m_style, System.Convert.ToSingle(labelSeries.m_labelStyle.m_border.m_dWidth), labelSeries.m_labelStyle.m_border.mtubx, labelSeries.m_labelStyle.m_border.mtuby);
                        // Same text rectangle selection as the immediate path, except that labels
                        // outside the segment-limited case always use graphRect here, not mtvaa.
                        if (labelSeries.m_bLimitYToStackSegment)
                        {
                            if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                            {
                                ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                segmentRect.mtsnm(graphRect);
                                mtuzw.mttdv(segmentRect);
                            }
                            else
                            {
                                mtuzw.mttdv(graphRect);
                            }
                        }
                        else
                        {
                            mtuzw.mttdv(graphRect);
                        }
                        mtuzw.mttdr(labelItems);
                        // Only segment-anchored labels changed the state to mtvaa, so only they
                        // put back the rectangle saved for them.
                        if (restoreClip)
                        {
                            mtuzw.mttdv(savedClip);
                        }
                        // Undoes the clip-area block set up for this deferred label.
                        if (hasLabelClip)
                        {
                            mtuzw.mttdk();
                        }
                    }
                }
            }
        }

        /// <summary> Draw bar rectangles with their fills.
        /// </summary>
        /// <param name="rectangles">Rectangles.</param>
        /// <param name="fills">Fill for each rectangle.</param>
        /// <param name="angle">Angle.</param>
        /// <param name="borderWidth">Border width.</param>
        /// <param name="borderColor">Border color.</param>
        /// <param name="inside">Passed to the fill drawing.</param>
        private void mtvux(List<ElvaRo.RenderingDefinitions.RectangleRD> rectangles, List<Fill> fills, int angle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, bool inside)
        {
            // Reads the renderer's current rectangle once and passes it to mtvvq for every bar.
            // fills must hold at least as many entries as rectangles, since both are read by the
            // same index.
            int count = rectangles.Count;
            ElvaRo.RenderingDefinitions.RectangleRD clip = mtuzw.mttdu();
            ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            for (int index = 0; index < count; index++)
            {
                ElvaRo.RenderingDefinitions.RectangleRD rect = rectangles[index];
                Fill fill = fills[index];
                // Every bar gets an Inner border, with borderColor passed for both border colour
                // arguments and the bar centre (0.5, 0.5) as the reference point.
                mtvvq(rect, center, fill, inside, clip, angle, BorderType.Inner, borderWidth, borderColor, borderColor);
            }
        }
    }
}
