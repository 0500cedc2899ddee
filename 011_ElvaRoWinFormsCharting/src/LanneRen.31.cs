/*
 * Draws the high-low series attached to one X axis, and hands bar series rendering to helpers
 * chosen by orientation, as part of the LanneRen chart control. RenderHighLowSeriesOfAxisX first
 * collects fill, line and point geometries from every segment of each visible series. It then
 * draws them in a fixed order: fills, reverse fills, a region step for series with nvkdy, lines,
 * points, and finally qbujg. When a series limits its fill and the oapkm setting allows it, the
 * fill geometries go through ApplyClipGeometries and FillHighLowLimitArea paints the area;
 * otherwise solid brushes in the series colors are used. All drawing goes through the shared oapkn
 * object, and the method ends by calling atqdy and passing the full control rectangle (0, 0,
 * oapci, oapch) to atqep, replacing the last series' clipRect.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

#pragma warning disable CS0659, CS0661

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Renders every high-low series bound to axisX for one pass. Pass 0 uses the axis
        /// rectangle nvktx and may narrow it to a scale-break segment; any other pass uses nvkty.
        /// Series hidden through m_bVisible are still drawn when drawHidden is true. A series with
        /// no nvjga, or with nvkcm set, is skipped. The method returns at once, without the final
        /// atqdy and atqep calls, when oapkn is null or the axis has no high-low series.
        /// </summary>
        private void RenderHighLowSeriesOfAxisX(AxisX axisX, double rangeStart, double rangeEnd, int pass, double sampleStep, int index, bool drawHidden)
        {
            if (this.oapkn == null)
            {
                return;
            }
            IList<HighLowSeriesBase> highLowSeriesOfAxisX = this.m_viewXY.GetHighLowSeriesOfAxisX(axisX);
            if (highLowSeriesOfAxisX.Count <= 0)
            {
                return;
            }
            RectangleRD graphRect;
            if (pass == 0)
            {
                graphRect = axisX.nvktx;
            }
            else
            {
                graphRect = axisX.nvkty;
            }
            // Without an axis layout object the Y axes are treated as Layered, and further down
            // that forces the axis index to 0, so every series passes the index check.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (HighLowSeriesBase series in highLowSeriesOfAxisX)
            {
                if (series != null)
                {
                    // ysrit runs for every series before the visibility test, and runs again below
                    // only when fofpu returns false for the current view.
                    series.ysrit(this.m_viewXY);
                }
                if (!(!series.m_bVisible) || drawHidden)
                {
                    if (series.nvjga != null && !series.nvkcm)
                    {
                        if (!series.fofpu(this.m_viewXY))
                        {
                            series.ysrit(this.m_viewXY);
                        }
                        // Both checks must pass before any geometry is built. A failure throws
                        // ChartException instead of skipping the series, so the series after it on
                        // this axis are not rendered either.
                        if (!this.m_viewXY.rovpr(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(36895), false);
                        }
                        if (!this.m_viewXY.rovps(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(36959), false);
                        }
                        int num;
                        // In Stacked or Segmented layout, a series whose nvjga is not in
                        // m_listYAxes gets -1 from IndexOf and is skipped without an error; in
                        // Layered layout the index is overwritten with 0.
                        if (this.m_viewXY.m_listYAxes != null)
                        {
                            num = this.m_viewXY.m_listYAxes.IndexOf(series.nvjga);
                        }
                        else
                        {
                            num = -1;
                        }
                        if (yAxesLayout == YAxesLayout.Layered)
                        {
                            num = 0;
                        }
                        if (num >= 0)
                        {
                            bool reversed = series.nvjfz.m_bReversed;
                            // Six lists gather geometry across all segments of the series, so each
                            // kind is drawn as one batch after the loop: fills before lines, and
                            // lines before points.
                            List<tcwxg> fillGeometries = new List<tcwxg>();
                            List<tcwxg> reverseFillGeometries = new List<tcwxg>();
                            List<tcwxg> lowLineGeometries = new List<tcwxg>();
                            List<tcwxg> highLineGeometries = new List<tcwxg>();
                            List<tcwxg> lowPointGeometries = new List<tcwxg>();
                            List<tcwxg> highPointGeometries = new List<tcwxg>();
                            // bdpkx splits the range into segments, using the control width oapci,
                            // the left and right margins, and sampleStep. A segment whose vudhk is
                            // null adds no fill or line geometry.
                            List<HighLowSeriesBase.mndgw> segments = series.bdpkx(rangeStart, rangeEnd, this.oapci, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, 0, sampleStep, 1, 0.0);
                            for (int i = 0; i < segments.Count; i++)
                            {
                                tcwuj[] points = segments[i].vudhk;
                                if (points != null)
                                {
                                    List<tcwxg> reverseGeometries = null;
                                    // atqew returns the normal fill geometries and passes the
                                    // reverse ones back through its out parameter. It is given the
                                    // limits nvjyp and nvjyo, the axis reversal, whether nvjyu or
                                    // nvjyv is set, and the colors of both fills.
                                    List<tcwxg> geometries = this.oapkn.atqew(points, series.nvjyp, series.nvjyo, reversed, series.nvjyu || series.nvjyv, series.m_fill.nvjes, series.m_fillReverse.nvjes, out reverseGeometries);
                                    fillGeometries.AddRange(geometries);
                                    reverseFillGeometries.AddRange(reverseGeometries);
                                    if (series.m_bLineVisible || series.m_bLineVisibleLow)
                                    {
                                        bool bVisible = series.m_bLineVisible;
                                        bool bVisibleLow = series.m_bLineVisibleLow;
                                        // atqez returns a two-element list indexed low then high.
                                        // An entry is null when that line is not produced, so only
                                        // non-null entries are kept.
                                        List<tcwxg> lineGeometries = this.oapkn.atqez(points, bVisibleLow, bVisible, series.m_lineStyleLow, series.m_lineStyle);
                                        if (lineGeometries[0] != null)
                                        {
                                            lowLineGeometries.Add(lineGeometries[0]);
                                        }
                                        if (lineGeometries[1] != null)
                                        {
                                            highLineGeometries.Add(lineGeometries[1]);
                                        }
                                    }
                                }
                                // Points need a visibility flag and at least one style. bdpkz
                                // returns the high points directly, and the low points and their
                                // source indices through out parameters. Nothing is added when the
                                // high array is null.
                                if (series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow)
                                {
                                    if (series.m_pointStyleHigh != null || series.m_pointStyleLow != null)
                                    {
                                        PointFloat[] lowPoints = null;
                                        int[] pointIndices = null;
                                        PointFloat[] highPoints = series.bdpkz(rangeStart, rangeEnd, this.oapci, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, 0, rangeStart, 1, out lowPoints, 0.0, out pointIndices);
                                        if (highPoints != null)
                                        {
                                            // The low point style is dropped for AreaSeries, so an
                                            // area series shows only high points even when
                                            // m_bPointsVisibleLow is set.
                                            PointShapeStyle pointShapeStyle = (!series.m_bPointsVisibleLow) ? null : ((!(series is AreaSeries)) ? series.m_pointStyleLow : null);
                                            PointShapeStyle pointShapeStyle2 = (!series.m_bPointsVisibleHigh) ? null : series.m_pointStyleHigh;
                                            // The series is cast to IPerPointColoredSeries to read
                                            // its coloring target, which is passed together with
                                            // pointIndices to both atqes calls.
                                            PointColoringTarget piecePointColoring = (series != null) ? ((IPerPointColoredSeries)series).PointColoringTaget : default(PointColoringTarget);
                                            if (pointShapeStyle != null)
                                            {
                                                lowPointGeometries.Add(this.oapkn.atqes(lowPoints, tcwxo.hqdsa(pointShapeStyle), piecePointColoring, pointIndices));
                                            }
                                            if (pointShapeStyle2 != null)
                                            {
                                                highPointGeometries.Add(this.oapkn.atqes(highPoints, tcwxo.hqdsa(pointShapeStyle2), piecePointColoring, pointIndices));
                                            }
                                        }
                                    }
                                }
                            }
                            float segmentTop;
                            float segmentHeight;
                            // The segment top and height come from the series' Y axis. They are
                            // used both for stack-segment clipping and as arguments to qbukd.
                            series.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            RectangleRD clipRect = graphRect;
                            // The Y axis segment rectangle only applies in Stacked or Segmented
                            // layout. In Layered layout m_bLimitYToStackSegment has no effect and
                            // the whole graph rectangle is used.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                {
                                    RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                                    segmentRect.jowis(graphRect);
                                    clipRect = segmentRect;
                                }
                            }
                            // On pass 0, when ctlmg allows it and the break index nvktz is within
                            // nvkuc.vumsz, the break segment's rectangle replaces clipRect. This
                            // overrides any stack-segment rectangle chosen above.
                            if (pass == 0 && axisX.ctlmg(pass) && axisX.nvktz >= 0 && axisX.nvktz < axisX.nvkuc.vumsz.Count)
                            {
                                tcxab scaleBreakSegment = axisX.nvkuc.vumsz[axisX.nvktz];
                                RectangleRD breakRect = scaleBreakSegment.esqoo;
                                // For a continuous series the rectangle is widened by the gap of
                                // the break at index esqon, so the series runs across the break.
                                // For example, X=100, Width=200 and gap=10 give Width 210,
                                // spanning 100 to 310. On a reversed axis X moves to 90, so the
                                // extra 10 is on the left and the span is 90 to 300.
                                if (series.m_bContinuousOverScaleBreak && scaleBreakSegment.esqon >= 0)
                                {
                                    float gap = (float)axisX.nvkuo[scaleBreakSegment.esqon].m_dGap;
                                    breakRect.Width += gap;
                                    if (axisX.m_bReversed)
                                    {
                                        breakRect.X -= gap;
                                    }
                                }
                                breakRect.jowis(graphRect);
                                clipRect = breakRect;
                            }
                            tcwxg lpClipRgn = null;
                            // qbukd builds a region only for series that have nvkdy set. That
                            // region is passed in with limited fills and is also used in a
                            // separate step after the fills.
                            if (series.nvkdy != null)
                            {
                                lpClipRgn = this.qbukd(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
                            }
                            bool limitFill = series.nvjyv || series.nvjyu;
                            // clipSupported depends on the oapkm setting hxyts. When it equals
                            // tcwxy.fofgy, limited fills fall back to solid brushes in the fill
                            // colors, and the atqep call with clipRect moves to just before the
                            // lines.
                            bool clipSupported = this.oapkm.hxyts != tcwxy.fofgy;
                            if (0 < fillGeometries.Count)
                            {
                                // Without limits, the fill geometries are drawn directly after
                                // atqep receives clipRect.
                                if (!limitFill)
                                {
                                    this.oapkn.atqep(clipRect);
                                    this.oapkn.atqdp(fillGeometries);
                                }
                                else
                                {
                                    if (clipSupported)
                                    {
                                        this.oapkn.atqep(clipRect);
                                    }
                                    // Limited fill: between atqdv and atqdw, the fill geometries
                                    // and, when present, the nvkdy region are handed to the clip
                                    // calls. Then either FillHighLowLimitArea paints the graph
                                    // area, or, when clip is unsupported, each geometry gets a
                                    // solid brush in m_fill's color and is drawn.
                                    this.oapkn.atqdv();
                                    this.ApplyClipGeometries(fillGeometries);
                                    if (lpClipRgn != null)
                                    {
                                        this.oapkn.atqdx(lpClipRgn);
                                    }
                                    this.oapkn.atqdw();
                                    if (clipSupported)
                                    {
                                        this.FillHighLowLimitArea(series, false);
                                    }
                                    else
                                    {
                                        this.oapkn.atqep(clipRect);
                                        foreach (tcwxg geometry in fillGeometries)
                                        {
                                            geometry.cjsnk = new SolidBrush(tcwxo.hqdsz(series.m_fill.nvjes));
                                        }
                                        this.oapkn.atqdp(fillGeometries);
                                    }
                                }
                            }
                            // atqdy follows each limited fill step even when that step's geometry
                            // list was empty, so it runs twice for every limited series.
                            if (limitFill)
                            {
                                this.oapkn.atqdy();
                            }
                            // Reverse fills go through the same steps, but use m_fillReverse and
                            // pass true to FillHighLowLimitArea, which flips the fill it picks.
                            if (0 < reverseFillGeometries.Count)
                            {
                                if (!limitFill)
                                {
                                    this.oapkn.atqep(clipRect);
                                    this.oapkn.atqdp(reverseFillGeometries);
                                }
                                else
                                {
                                    if (clipSupported)
                                    {
                                        this.oapkn.atqep(clipRect);
                                    }
                                    this.oapkn.atqdv();
                                    this.ApplyClipGeometries(reverseFillGeometries);
                                    if (lpClipRgn != null)
                                    {
                                        this.oapkn.atqdx(lpClipRgn);
                                    }
                                    this.oapkn.atqdw();
                                    if (clipSupported)
                                    {
                                        this.FillHighLowLimitArea(series, true);
                                    }
                                    else
                                    {
                                        this.oapkn.atqep(clipRect);
                                        foreach (tcwxg reverseGeometry in reverseFillGeometries)
                                        {
                                            reverseGeometry.cjsnk = new SolidBrush(tcwxo.hqdsz(series.m_fillReverse.nvjes));
                                        }
                                        this.oapkn.atqdp(reverseFillGeometries);
                                    }
                                }
                            }
                            if (limitFill)
                            {
                                this.oapkn.atqdy();
                            }
                            if (clipSupported)
                            {
                                this.oapkn.atqep(clipRect);
                            }
                            // For a series with nvkdy, a full-control rectangle (0, 0, oapci,
                            // oapch) built by atqel is passed to atqdu. The series region is then
                            // passed to atqdx, inside an atqdv/atqdw bracket, before any lines or
                            // points are drawn.
                            if (lpClipRgn != null)
                            {
                                tcwxg lpRgn = this.oapkn.atqel(new RectangleRD(0f, 0f, (float)this.oapci, (float)this.oapch), 0.0, ColorRD.White, ColorRD.White, 0.0);
                                this.oapkn.atqdv();
                                this.oapkn.atqdu(lpRgn);
                                this.oapkn.atqdx(lpClipRgn);
                                this.oapkn.atqdw();
                            }
                            // In the unsupported case, clipRect goes to atqep here, after the
                            // region step, so lines and points are drawn after a call with
                            // clipRect in both cases.
                            if (!clipSupported)
                            {
                                this.oapkn.atqep(clipRect);
                            }
                            // Low lines are drawn before high lines, and points come last. The
                            // point lists were only filled when the series had a point visibility
                            // flag set.
                            if (0 < lowLineGeometries.Count)
                            {
                                this.oapkn.atqdp(lowLineGeometries);
                            }
                            if (0 < highLineGeometries.Count)
                            {
                                this.oapkn.atqdp(highLineGeometries);
                            }
                            if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                            {
                                if (0 < lowPointGeometries.Count)
                                {
                                    this.oapkn.atqdp(lowPointGeometries);
                                }
                                if (0 < highPointGeometries.Count)
                                {
                                    this.oapkn.atqdp(highPointGeometries);
                                }
                            }
                            // qbujg is called with the same range and 0 once the series is fully
                            // drawn.
                            this.qbujg(rangeStart, rangeEnd, series, 0);
                        }
                    }
                }
            }
            this.oapkn.atqdy();
            this.oapkn.atqep(new RectangleRD(0f, 0f, (float)this.oapci, (float)this.oapch));
        }

        /// <summary>
        /// Paints the view's graph area nvjly for a limited high-low fill. With m_bUseLimits it
        /// fills the band between nvjyp and nvjyo, adds a solid overlay if the series is
        /// highlighted, then paints the areas outside the band with nvjxs and nvjxt. Without limits
        /// it fills the whole graph area. The XOR of reverse and the Y axis m_bReversed selects
        /// m_fillReverse over m_fill.
        /// </summary>
        private void FillHighLowLimitArea(HighLowSeriesBase series, bool reverse)
        {
            float firstLimit = series.nvjyp;
            float secondLimit = series.nvjyo;
            // The graph bounds are truncated to ints, so fractional edges of nvjly are dropped,
            // while the limits below stay as floats.
            int left = (int)this.m_viewXY.nvjly.Left;
            int top = (int)this.m_viewXY.nvjly.Top;
            int right = (int)this.m_viewXY.nvjly.Right;
            int bottom = (int)this.m_viewXY.nvjly.Bottom;
            ColorRD highlightColor = series.nvjxr;
            bool highlighted = series.IsHighlighted();
            // Blink highlighting increments the counter oapcf on every call and uses oapbo as the
            // color; any other highlight mode keeps nvjxr.
            if (highlighted)
            {
                if (series.m_mouseHighlight == Highlight.Blink)
                {
                    this.oapcf++;
                    highlightColor = this.oapbo;
                }
                else
                {
                    highlightColor = series.nvjxr;
                }
            }
            // limitTop is the smaller limit and limitHeight is the distance between the two. With
            // limits 120 and 80, the band starts at 80 and is 40 high; both values are truncated
            // to ints in limitRect.
            float limitTop = (firstLimit < secondLimit) ? firstLimit : secondLimit;
            float limitHeight = Math.Abs(firstLimit - secondLimit);
            RectangleRD limitRect;
            Fill highlightFill;
            if (series.m_bUseLimits)
            {
                limitRect = new RectangleRD((float)left, (float)((int)limitTop), (float)(right - left), (float)((int)limitHeight));
                // A reverse fill on a reversed axis uses m_fill, and a normal fill on a reversed
                // axis uses m_fillReverse.
                if (series.nvjga.m_bReversed ^ reverse)
                {
                    this.qbukt(limitRect, series.m_fillReverse, false);
                }
                else
                {
                    this.qbukt(limitRect, series.m_fill, false);
                }
                if (highlighted)
                {
                    // A temporary solid Fill in the highlight color covers the whole nvjly area,
                    // not just the band, and is disposed right after qbukt uses it.
                    highlightFill = new Fill(null);
                    highlightFill.nvjes = highlightColor;
                    highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                    highlightFill.m_enumGradientFillType = GradientFill.Solid;
                    this.qbukt(this.m_viewXY.nvjly, highlightFill, false);
                    highlightFill.Dispose();
                }
                // On a reversed axis, nvjxs covers from secondLimit down to the bottom and nvjxt
                // from the top to firstLimit; on a normal axis the roles flip. With top 10, bottom
                // 210, firstLimit 120 and secondLimit 80 on a normal axis, the nvjxs rectangle is
                // y 10, height 70.5, and the nvjxt rectangle is y 119.5, height 91. Each overlaps
                // its limit by half a pixel.
                if (series.nvjga.m_bReversed)
                {
                    this.oapkn.atqeq(new RectangleRD((float)left, secondLimit - 0.5f, (float)(right - left), (float)(bottom - secondLimit + 1f)), series.nvjxs);
                    this.oapkn.atqeq(new RectangleRD((float)left, (float)top, (float)(right - left), firstLimit - (float)top + 0.5f), series.nvjxt);
                    return;
                }
                this.oapkn.atqeq(new RectangleRD((float)left, (float)top, (float)(right - left), secondLimit - (float)top + 0.5f), series.nvjxs);
                this.oapkn.atqeq(new RectangleRD((float)left, firstLimit - 0.5f, (float)(right - left), (float)(bottom - firstLimit + 1f)), series.nvjxt);
            }
            else
            {
                RectangleRD graphRect = new RectangleRD((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                if (series.nvjga.m_bReversed ^ reverse)
                {
                    this.qbukt(graphRect, series.m_fillReverse, false);
                    return;
                }
                this.qbukt(graphRect, series.m_fill, false);
            }
        }

        /// <summary>
        /// ApplyClipRect, ApplyClipGeometries and ApplyClipGeometry forward straight to atqdq,
        /// atqdr and atqdu on oapkn. The limited fills above use ApplyClipGeometries.
        /// </summary>
        private void ApplyClipRect(RectangleRD rect)
        {
            this.oapkn.atqdq(rect);
        }

        private void ApplyClipGeometries(List<tcwxg> geometries)
        {
            this.oapkn.atqdr(geometries);
        }

        /// <summary>
        /// ApplyClipGeometry calls atqdu, the same call the nvkdy region step above makes directly
        /// with the full-control rectangle.
        /// </summary>
        private void ApplyClipGeometry(tcwxg geometry)
        {
            this.oapkn.atqdu(geometry);
        }


        /// <summary>
        /// Renders all bar series of the view against axisX and graphRect. It calls qbujn for
        /// horizontal bars and qbujo for vertical bars, passing the optional scaleBreakSegment
        /// through. A null or empty bar list draws nothing, and so does any other orientation
        /// value.
        /// </summary>
        private void RenderBarSeries(AxisX axisX, RectangleRD graphRect, tcxab scaleBreakSegment = null)
        {
            if (this.m_viewXY.m_listBarSeries == null || this.m_viewXY.m_listBarSeries.Count < 1)
            {
                return;
            }
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                this.qbujn(axisX, graphRect, scaleBreakSegment);
                return;
            }
            if (this.m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                this.qbujo(axisX, graphRect, scaleBreakSegment);
            }
        }
    }
}
#pragma warning restore CS0659, CS0661
