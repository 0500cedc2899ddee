/*
 * Draws the chart's constant lines, bands and XY annotations onto the rendering object held in
 * oapkn for one X axis and one plot segment. qbujq walks the constant line list and qbujr walks
 * the band list. Each draws an item only in the layer pass that matches its m_bIsBehind flag:
 * ofyud for items behind, jeayz for items in front. qbujs draws one annotation, using qbujt, qbuju
 * and qbujv to set up and close the oapkn calls around its border and text. Lines and bands keep
 * nvjuo and nvjun between calls, so an edge computed for one scale-break segment is read by the
 * next call for the same item. qbujr and qbujs read the rectangle from atqeo on entry and pass it
 * back to atqep before returning normally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Legends;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNodeInt, IChartNode, IDisposable
    {
        /// <summary>
        /// Draws each visible constant line assigned to xAxis as a horizontal stroke at the pixel Y
        /// of m_dValue, running from oapjn to oapci - oapjp. The stroke is limited horizontally to
        /// this segment's X range. A vertical limit is added when the line asks for it and the Y
        /// axes are stacked or segmented. segmentIndex 0 reads the nvktx rectangles and any other
        /// value reads nvkty.
        /// </summary>
        private void qbujq(ElvaRo.WinForms.Charting.Axes.AxisX xAxis, global::tcwxu layer, int segmentIndex, ElvaRo.RenderingDefinitions.RectangleRD graphArea)
        {
            // A null or empty constant line list ends the call before any axis layout is read.
            if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1)
            {
                return;
            }
            Single segmentTop = 0;
            Single segmentHeight = 0;
            Single lineY;
            bool skip = false;
            // Layered is kept when the view has no axis layout object, so the stack-segment limit
            // below can never apply in that case.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (ConstantLine line in m_viewXY.m_listConstantLineSeries)
            {
                // Lines with a negative X or Y axis index, or that are hidden, are passed over
                // without any error.
                if (line.m_iAssignXAxisIndex >= 0 && line.m_iAssignYAxisIndex >= 0 && line.m_bVisible)
                {
                    // When fofpu reports false, ysrit is run against the view first so that the
                    // axis checks below see current assignments.
                    if (!line.fofpu(m_viewXY))
                    {
                        line.ysrit(m_viewXY);
                    }
                    // A failed rovpr check throws, which also leaves every later line in the list
                    // undrawn for this pass.
                    if (!m_viewXY.rovpr(line))
                    {
                        throw new ChartException((IChartNode)this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(37293), false);
                    }
                    // This is a reference comparison, so a line is drawn only in the pass for the
                    // exact X axis object it resolved to.
                    if ((object)line.nvjfz == (object)xAxis)
                    {
                        if (!m_viewXY.rovps(line))
                        {
                            throw new ChartException((IChartNode)this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(37359), false);
                        }
                        // && binds tighter than ||, so this reads as (behind and layer ofyud) or
                        // (in front and layer jeayz). A line therefore qualifies in at most one of
                        // these two layer passes.
                        if ((line.m_bIsBehind == true) && (layer == global::tcwxu.ofyud) || (line.m_bIsBehind == false) && (layer == global::tcwxu.jeayz))
                        {
                            AxisY yAxis = line.nvjga;
                            // The segment top and height come from the line's own Y axis. They
                            // feed both the value-to-pixel mapping and the optional stack limit.
                            yAxis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                            // fofqd receives skip by reference and may set it to true, which
                            // suppresses drawing this line.
                            line.fofqd(ref skip);
                            if (!skip)
                            {
                                // gap stays at -1 unless nvkug.esqon gives a non-negative index
                                // into nvkuo.
                                float gap = -1;
                                bool reversed = xAxis.m_bReversed;
                                if (0 <= xAxis.nvkug.esqon)
                                {
                                    gap = (float)xAxis.nvkuo[xAxis.nvkug.esqon].m_dGap;
                                }
                                // line.nvjfz is xAxis at this point because of the check above, so
                                // these read the current axis's segment rectangle.
                                float left = segmentIndex == 0 ? line.nvjfz.nvktx.Left : line.nvjfz.nvkty.Left;
                                float right = segmentIndex == 0 ? line.nvjfz.nvktx.Right : line.nvjfz.nvkty.Right;
                                bool hasScaleBreak = xAxis.ctlmg(segmentIndex);
                                global::tcwxg lineGeometry = null;
                                float pointY;
                                // umqea turns the line's value into a pixel Y inside the segment
                                // described by segmentTop and segmentHeight.
                                lineY = yAxis.umqea(line.m_dValue, segmentTop, segmentHeight);
                                if (xAxis.nvkug != null)
                                {
                                    if (hasScaleBreak)
                                    {
                                        // On a reversed axis, the right edge is taken from the
                                        // nvjuo stored by an earlier call unless nvjun is set. The
                                        // left edge becomes the break start minus the gap, and
                                        // that value is stored for the next call.
                                        if (reversed)
                                        {
                                            if (line.nvjun == false)
                                            {
                                                right = line.nvjuo;
                                            }
                                            left = (int)(xAxis.nvkug.esqoo.Left - gap);
                                            line.nvjuo = left;
                                        }
                                        else
                                        {
                                            // On a normal axis the roles swap. The left edge comes
                                            // from nvjuo, and the right edge is set to the break
                                            // end plus the gap. For example, esqoo.Right 300 and
                                            // gap 10 give right 310, so a later call with nvjun
                                            // false starts at left 310.
                                            if (line.nvjun == false)
                                            {
                                                left = line.nvjuo;
                                            }
                                            right = xAxis.nvkug.esqoo.Right + gap;
                                            line.nvjuo = (int)right;
                                        }
                                    }
                                }
                                // Both branches build the same rectangle. It spans from oapcr with
                                // width oapci - oapcr - oapcs and is centred on lineY with the
                                // line width as height. For example, lineY 100 and width 3 give
                                // top (int)98.5 = 98 and height 3.
                                if (segmentIndex == 0)
                                {
                                    line.nvjub = new ElvaRo.RenderingDefinitions.RectangleRD(oapcr, (int)(lineY - line.m_lineStyle.m_dWidth / 2),
                                        oapci - oapcr - oapcs, (int)line.m_lineStyle.m_dWidth);
                                }
                                else
                                {
                                    line.nvjub = new ElvaRo.RenderingDefinitions.RectangleRD(oapcr, (int)(lineY - line.m_lineStyle.m_dWidth / 2),
                                        oapci - oapcr - oapcs, (int)line.m_lineStyle.m_dWidth);
                                }
                                RectangleRD clipRect;
                                // A highlighted line is stroked 2 units wider, in nvjes blended
                                // through vhurk with the highlight colour at 50, and nvjfa is set
                                // to true.
                                if (line.IsHighlighted())
                                {
                                    ColorRD highlightColor = global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
                                    float widthIncrease = 0;
                                    // Blink highlighting uses the colour in oapbn and increments
                                    // oapcf on every highlighted draw. Other highlight modes use
                                    // the simple highlight gradient colour.
                                    if (line.m_mouseHighlight == Highlight.Blink)
                                    {
                                        line.nvjfa = true;
                                        highlightColor = oapbn;
                                        oapcf++;
                                        widthIncrease = 2;
                                    }
                                    else
                                    {
                                        line.nvjfa = true;
                                        highlightColor = global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
                                        widthIncrease = 2;
                                    }

                                    pointY = lineY;

                                    // The stroke is a two-point, non-closed path at pointY. The
                                    // style's pattern and anti-aliasing enums are cast to the
                                    // rendering layer's own enum types.
                                    lineGeometry = oapkn.atqeg(new[]
                                                        {
                                                        new ElvaRo.RenderingDefinitions.PointFloat( oapjn, pointY),
                                                        new ElvaRo.RenderingDefinitions.PointFloat( oapci - oapjp, pointY)
                                                        },
                                                    false, (float)(line.m_lineStyle.m_dWidth + widthIncrease), (global::tcwte)line.m_lineStyle.m_enumPattern, line.m_lineStyle.m_iPatternScale,
                                                    (global::tcwtf)line.m_lineStyle.m_enumAntiAliasing,
                                                        line.m_lineStyle.nvjes.vhurk(highlightColor, 50d).vhurj(), line.m_lineStyle.nvjfe, true, false);
                                }
                                else
                                {
                                    // Without highlight, nvjfa is cleared and the stroke uses the
                                    // plain width and the plain nvjes colour.
                                    line.nvjfa = false;
                                    pointY = lineY;
                                    lineGeometry = oapkn.atqeg(new[]
                                                        {
                                                        new ElvaRo.RenderingDefinitions.PointFloat(oapjn, pointY),
                                                        new ElvaRo.RenderingDefinitions.PointFloat(oapci - oapjp, pointY)
                                                        },
                                                    false, (float)line.m_lineStyle.m_dWidth, (global::tcwte)line.m_lineStyle.m_enumPattern,
                                                    line.m_lineStyle.m_iPatternScale, (global::tcwtf)line.m_lineStyle.m_enumAntiAliasing,
                                                    line.m_lineStyle.nvjes.vhurj(), line.m_lineStyle.nvjfe, true, false);
                                }
                                // The clip keeps graphArea's vertical extent and takes only the
                                // horizontal range from left to right, including any scale-break
                                // adjustment.
                                clipRect = graphArea;
                                clipRect.X = left;
                                clipRect.Width = right - left;
                                // nvjun is cleared after every drawn line. The next segment's call
                                // therefore reads nvjuo as its starting edge.
                                line.nvjun = false;
                                RectangleRD drawClip;
                                // Limiting to the Y axis segment requires both the line flag and a
                                // Stacked or Segmented layout. The segment rectangle is then
                                // reduced with jowis against graphArea.
                                if (line.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    var segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect.Left, segmentTop, clipRect.Width, segmentHeight);
                                    segmentRect.jowis(graphArea);
                                    drawClip = segmentRect;
                                }
                                else
                                {
                                    drawClip = clipRect;
                                }
                                // When nvkdy is set, a shader geometry is built across the full X
                                // axis range, from m_dMinimum to m_dMaximum, and handed to oapkn
                                // between atqdv and atqdw. It is then released through
                                // tcwpc.fdmrp.
                                if (line.nvkdy != null)
                                {
                                    oapkn.atqdv();
                                    oapkn.atqdt(clipRect);
                                    global::tcwxg shaderGeometry = qbukd(line, xAxis.m_dMinimum, xAxis.m_dMaximum, segmentTop, segmentHeight);
                                    oapkn.atqdx(shaderGeometry);
                                    oapkn.atqdw();
                                    global::tcwpc.fdmrp(shaderGeometry);
                                }
                                // drawClip goes to atqep before atqeb strokes the line, so the
                                // stroke obeys either the horizontal clip or the stack-segment
                                // clip.
                                oapkn.atqep(drawClip);
                                oapkn.atqeb(lineGeometry, true);
                                // atqdy runs only when the shader block above ran, so it is
                                // matched one-for-one with that block's atqdv.
                                if (line.nvkdy != null)
                                {
                                    oapkn.atqdy();
                                }
                                // The line geometry is disposed on every drawn line, and nvjxb is
                                // passed by reference to tcwpc.fdmrr.
                                lineGeometry.Dispose();
                                global::tcwpc.fdmrr(ref line.nvjxb);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws each visible band that falls in this segment's X range from xMin to xMax. Y-bound
        /// bands are drawn as horizontal strips and X-bound bands as vertical strips. A breakIndex
        /// of -1 means no scale break. Any other value picks the break from vumsz for segment 0 or
        /// from vumta otherwise.
        /// </summary>
        private void qbujr(ElvaRo.WinForms.Charting.Axes.AxisX xAxis, global::tcwxu layer, double xMin, double xMax, int segmentIndex, ElvaRo.RenderingDefinitions.RectangleRD graphArea, int breakIndex = -1)
        {
            Single segmentTop, segmentHeight, bandBottom, bandTop, bandRight, bandLeft;
            // The rectangle read here is passed back to atqep at the end. Each band also resets
            // the clip to RectangleRD.Empty before it is drawn.
            RectangleRD previousClip = oapkn.atqeo();
            global::tcxab scaleBreak = null;
            if (0 <= breakIndex)
            {
                if (segmentIndex == 0)
                {
                    scaleBreak = xAxis.nvkuc.vumsz[breakIndex];
                }
                else
                {
                    scaleBreak = xAxis.nvkuc.vumta[breakIndex];
                }
            }
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            if (m_viewXY.m_listBands != null)
            {
                foreach (Band band in m_viewXY.m_listBands ?? Enumerable.Empty<Band>())
                {
                    if (band.m_bVisible)
                    {
                        // && binds tighter than ||, so ysrit runs only when the axis named by the
                        // band's binding has not been resolved yet.
                        if (band.nvjfz == null && band.m_enumBinding == AxisBinding.XAxis || band.nvjga == null && band.m_enumBinding == AxisBinding.YAxis)
                        {
                            band.ysrit(m_viewXY);
                        }
                        // Only X-bound bands are checked with rovpr here. Y-bound bands are
                        // checked with rovps once they pass the range test.
                        if (band.m_enumBinding == AxisBinding.XAxis && !m_viewXY.rovpr(band))
                        {
                            throw new ChartException((IChartNode)this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(37417), false);
                        }
                        double bandMin = band.m_dValueBegin;
                        double bandMax = band.m_dValueEnd;

                        // Reversed bands are normalised so that bandMin <= bandMax. For example,
                        // begin 8 and end 3 give a minimum of 3 and a maximum of 8.
                        if (band.m_dValueEnd < band.m_dValueBegin)
                        {
                            bandMin = band.m_dValueEnd;
                            bandMax = band.m_dValueBegin;
                        }

                        // Bands not bound to X always pass. X-bound bands must belong to this axis
                        // and overlap the range, with touching edges counting as overlap. For
                        // example, with xMin 0 and xMax 10, a band from 10 to 12 is still drawn.
                        if (band.m_enumBinding != AxisBinding.XAxis || band.nvjfz == xAxis && !(xMax < bandMin) && !(bandMax < xMin))
                        {
                            if (band.m_enumBinding == AxisBinding.YAxis && !m_viewXY.rovps(band))
                            {
                                throw new ChartException((IChartNode)this, MessageType.InvalidAxisIndexForSeries, global::tcxcn.pwimw(37384), false);
                            }
                            AxisY yAxis = band.nvjga;
                            // yAxis equals band.nvjga, so for Y-bound bands the test comes down to
                            // overlapping the Y axis range. For X-bound bands the first operand is
                            // true, so yAxis is never dereferenced here.
                            if (band.m_enumBinding != AxisBinding.YAxis || band.nvjga == yAxis && !(yAxis.m_dMaximum < bandMin) && !(bandMax < yAxis.m_dMinimum))
                            {
                                bool skip = false;
                                band.fofqd(ref skip);
                                if (!skip)
                                {
                                    // X-bound bands start from graphArea, while Y-bound bands
                                    // start from the view's nvjlz rectangle.
                                    RectangleRD areaRect;
                                    if (band.m_enumBinding == AxisBinding.XAxis)
                                    {
                                        areaRect = graphArea;
                                    }
                                    else
                                    {
                                        areaRect = m_viewXY.nvjlz;
                                    }

                                    RectangleRD clipRect;
                                    // yAxis can be null for an X-bound band, which is why it is
                                    // tested before the stack limit is considered.
                                    if (yAxis != null && band.m_bLimitYToStackSegment)
                                    {
                                        Single stackTop;
                                        yAxis.GetGraphSegmentTopAndHeight(out stackTop, out segmentHeight);
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            // The stack-limited clip spans nvjlz horizontally and
                                            // the Y axis segment vertically, then is reduced with
                                            // jowis against areaRect.
                                            var segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjlz.Left, stackTop, m_viewXY.nvjlz.Width, segmentHeight);
                                            segmentRect.jowis(areaRect);
                                            clipRect = segmentRect;
                                        }
                                        else
                                        {
                                            clipRect = areaRect;
                                        }
                                    }
                                    else
                                    {
                                        clipRect = areaRect;
                                    }

                                    // The three fill colours are saved so that they can be written
                                    // back when a band is skipped below or is being dragged.
                                    ColorRD originalColor = band.m_fill.nvjes;
                                    ColorRD originalGradientColor = band.m_fill.nvjew;
                                    ColorRD originalBitmapColor = band.m_fill.m_bitmapFill.nvjef;
                                    // This choice only moves the atqep(clipRect) call to before or
                                    // after the shader setup. Which one applies depends on whether
                                    // oapkm.hxyts equals fofgy.
                                    bool clipBeforeShader = !(oapkm.hxyts == global::tcwxy.fofgy);
                                    oapkn.atqep(RectangleRD.Empty);
                                    if (band.m_enumBinding == AxisBinding.YAxis)
                                    {
                                        bool drawNow = false;
                                        // The same layer rule as for constant lines applies:
                                        // behind bands draw in ofyud and front bands draw in
                                        // jeayz.
                                        if ((band.m_bIsBehind == true) && (layer == global::tcwxu.ofyud))
                                        {
                                            drawNow = true;
                                        }
                                        else if ((band.m_bIsBehind == false) && (layer == global::tcwxu.jeayz))
                                        {
                                            drawNow = true;
                                        }
                                        if (drawNow == true)
                                        {
                                            band.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                            // Both ends are mapped to pixels and ordered so that
                                            // bandTop <= bandBottom, then rounded. For example,
                                            // yBegin 220 and yEnd 180 give top 180, bottom 220 and
                                            // a fill height of 41.
                                            float yBegin = yAxis.umqea(band.m_dValueBegin, segmentTop, segmentHeight);
                                            float yEnd = yAxis.umqea(band.m_dValueEnd, segmentTop, segmentHeight);
                                            if (yBegin > yEnd)
                                            {
                                                bandBottom = yBegin;
                                                bandTop = yEnd;
                                            }
                                            else
                                            {
                                                bandTop = yBegin;
                                                bandBottom = yEnd;
                                            }
                                            bandTop = MathRoutines.RoundToInt(bandTop);
                                            bandBottom = MathRoutines.RoundToInt(bandBottom);
                                            float left = segmentIndex == 0 ? xAxis.nvktx.Left : xAxis.nvkty.Left;
                                            float right = segmentIndex == 0 ? xAxis.nvktx.Right : xAxis.nvkty.Right;
                                            bool reversed = xAxis.m_bReversed;
                                            float gap = -1;
                                            // With a scale break, the same nvjuo hand-over as for
                                            // constant lines is kept for the band. The reversed
                                            // edge is shifted by a further 0.5.
                                            if (scaleBreak != null)
                                            {
                                                if (0 <= scaleBreak.esqon)
                                                {
                                                    gap = (float)xAxis.nvkuo[scaleBreak.esqon].m_dGap;
                                                }
                                                if (reversed)
                                                {
                                                    if (band.nvjun == false)
                                                    {
                                                        right = band.nvjuo;
                                                    }
                                                    left = xAxis.nvkug.esqoo.Left - gap - 0.5F;
                                                    band.nvjuo = (int)left;
                                                }
                                                else
                                                {
                                                    if (band.nvjun == false)
                                                    {
                                                        left = band.nvjuo;
                                                    }
                                                    right = xAxis.nvkug.esqoo.Right + gap;
                                                    band.nvjuo = (int)right;
                                                }
                                            }
                                            // nvjun is cleared after the band is processed, so the
                                            // next segment call reads the nvjuo stored above.
                                            band.nvjun = false;
                                            // nvjuh is inset by one pixel on each side of the area
                                            // from oapcr to oapci - oapcs. For example, oapcr 50,
                                            // oapci 800 and oapcs 30 give X 51 and width 718.
                                            band.nvjuh = new ElvaRo.RenderingDefinitions.RectangleRD(oapcr + 1, bandTop, (oapci - oapcs - oapcr) - 2, (bandBottom - bandTop) + 1);
                                            // Only when title auto placement is on for both the
                                            // locator and this title is nvjuh reduced to nvjlz.
                                            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
                                            {
                                                band.nvjuh.jowis(m_viewXY.nvjlz);
                                            }
                                            RectangleRD fillRect;
                                            // The fill takes its horizontal extent from nvjuh,
                                            // which may already be reduced, and is then reduced to
                                            // nvjlz.
                                            fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(band.nvjuh.X, bandTop, band.nvjuh.Width, (bandBottom - bandTop) + 1);
                                            fillRect.jowis(m_viewXY.nvjlz);
                                            List<RectangleRD> rects = new List<RectangleRD>();
                                            rects.Add(fillRect);
                                            List<Fill> fills = new List<Fill>();
                                            fills.Add(band.m_fill);
                                            if (clipBeforeShader)
                                            {
                                                oapkn.atqep(clipRect);
                                            }
                                            bool useShader = band.nvkdy != null;
                                            if (useShader)
                                            {
                                                // Disable drawing to the background when rendering shader output
                                                global::tcwxg shaderGeometry = qbukd(band, xMin, xMax, segmentTop, segmentHeight);
                                                // The mask covers the whole control area, oapci by
                                                // oapch, in white. The shader geometry uses the
                                                // segment values that were just read from the Y
                                                // axis.
                                                global::tcwxg maskGeometry = oapkn.atqel(new RectangleRD(0, 0, oapci, oapch), 0d,
                                                    ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d);
                                                oapkn.atqdv();
                                                oapkn.atqdu(maskGeometry);
                                                oapkn.atqdx(shaderGeometry);
                                                oapkn.atqdw();
                                            }
                                            if (!clipBeforeShader)
                                            {
                                                oapkn.atqep(clipRect);
                                            }
                                            // qbujp fills each rectangle with the matching fill
                                            // from the parallel list, using the band's border
                                            // width and nvjge.
                                            qbujp(rects, fills, 0, (float)band.m_dBorderWidth, band.nvjge, false);

                                            // A hidden title is passed to onthw so that the auto
                                            // label locator does not keep a place for it.
                                            if (band.m_title.m_bVisible)
                                            {
                                                qbujx(band, graphArea);
                                            }
                                            else
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                            }
                                            if (useShader)
                                            {
                                                // This second atqdv closes the shader setup begun
                                                // above. It runs only when that setup ran.
                                                oapkn.atqdv();
                                            }
                                            // Only the Y-bound branch sets the clip to graphArea
                                            // here. Both branches rely on the restore at the end
                                            // of the method.
                                            oapkn.atqep(graphArea);
                                        }
                                    }
                                    else if (band.m_enumBinding == AxisBinding.XAxis)
                                    {
                                        bool drawNow = false;
                                        if ((band.m_bIsBehind == true) && (layer == global::tcwxu.ofyud))
                                        {
                                            drawNow = true;
                                        }
                                        else if ((band.m_bIsBehind == false) && (layer == global::tcwxu.jeayz))
                                        {
                                            drawNow = true;
                                        }
                                        if (drawNow == true)
                                        {
                                            global::tcxaa scaleInfo;
                                            if (segmentIndex == 0)
                                            {
                                                scaleInfo = xAxis.nvkuc.vumtb;
                                            }
                                            else
                                            {
                                                scaleInfo = xAxis.nvkuc.vumtc;
                                            }
                                            // Positions use the scale data of this segment: vumtb
                                            // for segment 0 and vumtc otherwise.
                                            double axisScale = scaleInfo.wpasf;
                                            int pixelWidth = oapci - oapjn - oapjp;
                                            float startX = oapjn;
                                            float endX = oapci - oapjp;
                                            // Inside a scale break, the pixel span narrows to the
                                            // break rectangle. For example, oapjn 60, oapci 900
                                            // and oapjp 40 give endX 860 and a width of 800. A
                                            // break from 100 to 400 changes this to startX 100,
                                            // endX (int)400.5 = 400 and a width of 300.
                                            if (scaleBreak != null)
                                            {
                                                startX = (int)(scaleBreak.esqoo.Left);
                                                endX = (int)(endX < scaleBreak.esqoo.Right ? endX : scaleBreak.esqoo.Right + 0.5F);
                                                pixelWidth = (int)(endX - startX);
                                            }
                                            // ctlmk maps each band end into pixels, using xMin
                                            // together with rimyb of both range ends, the axis
                                            // scale and the pixel span found above.
                                            float xBegin = (float)xAxis.ctlmk(xMin, xAxis.rimyb(xMin), xAxis.rimyb(xMax), band.m_dValueBegin, axisScale, pixelWidth, startX, endX);
                                            float xEnd = (float)xAxis.ctlmk(xMin, xAxis.rimyb(xMin), xAxis.rimyb(xMax), band.m_dValueEnd, axisScale, pixelWidth, startX, endX);
                                            xBegin = MathRoutines.RoundToInt(xBegin);
                                            xEnd = MathRoutines.RoundToInt(xEnd);

                                            if (xEnd > xBegin)
                                            {
                                                bandRight = xEnd;
                                                bandLeft = xBegin;
                                            }
                                            else
                                            {
                                                bandLeft = xEnd;
                                                bandRight = xBegin;
                                            }
                                            // A band lying wholly left of the left margin or right
                                            // of the right margin has its title released and its
                                            // colours restored. It is then skipped with continue,
                                            // which bypasses the drag restore further down.
                                            if (bandRight < m_viewXY.m_iMarginLeft || oapci - m_viewXY.m_iMarginRight < bandLeft)
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                                band.m_fill.nvjes = originalColor;
                                                band.m_fill.nvjew = originalGradientColor;
                                                band.m_fill.m_bitmapFill.nvjef = originalBitmapColor;
                                                continue;
                                            }

                                            float borderWidth = (float)band.m_dBorderWidth;
                                            // The band covers the full nvjlz height and extends by
                                            // the border width above and below. For example, top
                                            // 40, height 300 and border 2 give Y 38 and height
                                            // 304.
                                            RectangleRD bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(bandLeft, m_viewXY.nvjlz.Top - borderWidth, bandRight - bandLeft + 0.5F,
                                                m_viewXY.nvjlz.Height + borderWidth * 2);
                                            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
                                            {
                                                bandRect.jowis(graphArea);
                                            }
                                            // An empty or negative rectangle, which can result
                                            // from the reduction above, is handled like an
                                            // off-margin band.
                                            if (bandRect.Width <= 0f || bandRect.Height <= 0f)
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                                band.m_fill.nvjes = originalColor;
                                                band.m_fill.nvjew = originalGradientColor;
                                                band.m_fill.m_bitmapFill.nvjef = originalBitmapColor;
                                                continue;
                                            }

                                            // The rectangle is rebuilt unreduced, so the fill uses
                                            // the full band extent. The reduced copy only served
                                            // the emptiness test.
                                            bandRect = new ElvaRo.RenderingDefinitions.RectangleRD(bandLeft, m_viewXY.nvjlz.Top - borderWidth, bandRight - bandLeft + 0.5F,
                                                m_viewXY.nvjlz.Height + borderWidth * 2);
                                            List<RectangleRD> rects = new List<RectangleRD>();
                                            rects.Add(bandRect);
                                            List<Fill> fills = new List<Fill>();
                                            fills.Add(band.m_fill);
                                            if (clipBeforeShader)
                                            {
                                                oapkn.atqep(clipRect);
                                            }
                                            bool useShader = band.nvkdy != null;
                                            if (useShader)
                                            {
                                                // For X-bound bands the shader height comes from
                                                // nvjlz, not from a Y axis segment.
                                                global::tcwxg shaderGeometry = qbukd(band, xMin, xMax, m_viewXY.nvjlz.Top, m_viewXY.nvjlz.Height);
                                                global::tcwxg maskGeometry = oapkn.atqel(new RectangleRD(0, 0, oapci, oapch), 0d,
                                                    ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0d);
                                                oapkn.atqdv();
                                                oapkn.atqdu(maskGeometry);
                                                oapkn.atqdx(shaderGeometry);
                                                oapkn.atqdw();
                                            }
                                            if (!clipBeforeShader)
                                            {
                                                oapkn.atqep(clipRect);
                                            }
                                            qbujp(rects, fills, 0, (float)band.m_dBorderWidth, band.nvjge, false);
                                            // After the fill, the rectangle is reduced to
                                            // graphArea and recorded per segment: nvjuf for
                                            // segment 0 and nvjug otherwise.
                                            bandRect.jowis(graphArea);
                                            if (segmentIndex == 0)
                                            {
                                                band.nvjuf.Add(bandRect);
                                            }
                                            else
                                            {
                                                band.nvjug.Add(bandRect);
                                            }
                                            if (band.m_title.m_bVisible)
                                            {
                                                qbujx(band, graphArea);
                                            }
                                            else
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                            }
                                            if (useShader)
                                            {
                                                oapkn.atqdv();
                                            }
                                        }
                                    }
                                    // While the band is in the Drag state, the saved colours are
                                    // written back after drawing.
                                    if (band.nvjff == UserInteractiveObject.InteractionState.Drag)
                                    {
                                        band.m_fill.nvjes = originalColor;
                                        band.m_fill.nvjew = originalGradientColor;
                                        band.m_fill.m_bitmapFill.nvjef = originalBitmapColor;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The rectangle read on entry is given back to atqep whatever bands were drawn or
            // skipped.
            oapkn.atqep(previousClip);
        }

        /// <summary>
        /// Draws one annotation for a segment and layer, optionally inside a scale break. It
        /// returns returnRect unchanged when the annotation is drawn. It returns RectangleRD.Empty
        /// when hvncb rejects the annotation, and in that case the clip is never touched.
        /// </summary>
        private RectangleRD qbujs(double xMin, double xMax, int segmentIndex, int layerIndex, ElvaRo.RenderingDefinitions.RectangleRD returnRect, ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation,
            global::tcxab scaleBreak = null)
        {

            // Bindings, text style and axes are refreshed first. Missing axes are resolved from
            // the assigned indexes through hvnbw and hvnbv.
            if (!annotation.cprrf(m_viewXY))
            {
                annotation.ysrit(m_viewXY);
            }
            if (annotation.m_textStyle != null)
            {
                annotation.m_textStyle.ysrit(annotation);
            }

            if (annotation.nvjfz == null)
            {
                annotation.hvnbw(annotation.m_iAssignXAxisIndex);
            }
            if (annotation.nvjga == null)
            {
                annotation.hvnbv(annotation.m_iAssignYAxisIndex);
            }
            if (!annotation.hvncb(segmentIndex, layerIndex, scaleBreak))
            {
                return RectangleRD.Empty;
            }

            // Inside a break, AxisValuesBoundaries sizing goes through hvncc. Any other sizing
            // uses the break's own esqoj and esqok values as the range. Without a break, xMin and
            // xMax are used.
            if (scaleBreak != null)
            {
                if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    annotation.hvncc(scaleBreak, segmentIndex, true);
                }
                else
                {
                    annotation.cprrt(scaleBreak.esqoj, scaleBreak.esqok, segmentIndex);
                }
            }
            else
            {
                annotation.cprrt(xMin, xMax, segmentIndex);
            }

            // The per-segment flag in nvkxq is set before any drawing, on every path that gets
            // past hvncb.
            annotation.nvkxq[segmentIndex] = true;
            AxisX xAxis = null;
            bool clipOnScaleBreak = false;
            XAxisScrollMode scrollMode = XAxisScrollMode.None;
            if (annotation.nvjfz != null)
            {
                xAxis = annotation.nvjfz;
                scrollMode = xAxis.m_enumScrollMode;
                // Clipping on a scale break needs all four conditions: a break in this segment,
                // the annotation flag, segment 0, and scroll mode None.
                clipOnScaleBreak = xAxis.ctlmg(segmentIndex) && annotation.m_bClipOnScaleBreak && segmentIndex == 0 && annotation.nvjfz.m_enumScrollMode == XAxisScrollMode.None;
            }

            // The default clip is the whole control area, oapci by oapch.
            ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, oapci, oapch);

            ElvaRo.RenderingDefinitions.RectangleRD drawRect = clipRect;
            global::tcwpc clipPath = null;
            // With an X axis in None or Scrolling mode, no break clipping and the
            // limit-inside-margins flag set, both rectangles become xAxis.nvktx and no clip path
            // is made. Otherwise qbugx builds the path and may change both rectangles by
            // reference.
            if (xAxis != null && (scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling)
                && !clipOnScaleBreak && annotation.m_bLimitInsideGraphMargins)
            {
                clipRect = xAxis.nvktx;
                drawRect = clipRect;
            }
            else
            {
                clipPath = qbugx(segmentIndex, layerIndex, annotation, scaleBreak, clipOnScaleBreak, ref clipRect, ref drawRect, false);
            }

            PointFloat center;
            SizeFloat size;
            PointFloat textPosition, textAnchor;

            RectangleRD previousClip = oapkn.atqeo();
            // Centre, size and text placement are read from the fields cached for segment 0 or for
            // the other segment.
            if (segmentIndex == 0)
            {
                center = annotation.nvkyr;
                size = annotation.nvkyt;
                textPosition = annotation.nvkyg;
                textAnchor = annotation.nvkyi;
            }
            else
            {
                center = annotation.nvkys;
                size = annotation.nvkyu;
                textPosition = annotation.nvkyh;
                textAnchor = annotation.nvkyj;
            }

            // The shadow is skipped for Arrow style and needs both a visible shadow and nvkxo. For
            // example, centre (100, 50), size 40 by 20 and offset (3, 3) give a shadow at (83,
            // 43).
            if (annotation.m_style != AnnotationStyle.Arrow && annotation.m_shadow.m_bVisible && annotation.nvkxo != null)
            {
                ElvaRo.RenderingDefinitions.RectangleRD shadowRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2 + annotation.m_shadow.m_offset.m_iX,
                    center.Y - size.Height / 2 + annotation.m_shadow.m_offset.m_iY, size.Width, size.Height);

                // The atqdv ... atqdw block built from nvkxo and clipPath comes before the shadow
                // fill, and atqdy after it closes the block. The temporary Fill is disposed right
                // away.
                oapkn.atqep(clipRect);
                oapkn.atqdv();
                qbujl(annotation.nvkxo);
                oapkn.atqfo(clipPath);
                oapkn.atqdw();

                Fill shadowFill = new Fill(null);
                shadowFill.nvjes = annotation.m_shadow.nvjes;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                qbukn(shadowRect, annotation.nvkyv, shadowFill, false, RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent,
                    ElvaRo.RenderingDefinitions.ColorRD.Transparent);

                oapkn.atqdy();
                shadowFill.Dispose();
            }

            // When nvkxj exists, the area is first prepared through nvkxn and oapeu when cprrn
            // holds, or through qbujv otherwise. nvkxj, nvkxk and nvkxl are then passed to atqdp
            // in that order.
            if (annotation.nvkxj != null)
            {
                oapkn.atqep(drawRect);
                if (annotation.cprrn() && annotation.nvkxn != null)
                {
                    oapkn.atqfn(oapeu);
                    // oapkp is used when the annotation is limited inside graph margins, and oapkq
                    // otherwise. qbujv makes the same choice.
                    if (annotation.m_bLimitInsideGraphMargins)
                    {
                        oapkn.atqds(oapkp);
                    }
                    else
                    {
                        oapkn.atqds(oapkq);
                    }
                    oapkn.atqfo(annotation.nvkxn);
                    oapkn.atqfo(clipPath);
                    oapkn.atqdw();
                }
                else
                {
                    qbujv(annotation, clipPath);
                }
                oapkn.atqdp(annotation.nvkxj);
                if (annotation.nvkxk != null)
                {
                    oapkn.atqdp(annotation.nvkxk);
                }
                if (annotation.nvkxl != null)
                {
                    oapkn.atqdp(annotation.nvkxl);
                }
                // qbuju issues the closing atqdy when either nvkxn or clipPath is non-null.
                qbuju(annotation.nvkxn, clipPath);
            }

            oapkn.atqep(clipRect);
            // When scale-break clipping applies, fill, border and text are drawn only if nvkzv is
            // true.
            if (clipOnScaleBreak == false || annotation.nvkzv == true)
            {
                // The background fill needs the shape geometry, a fill style other than None and a
                // true cprrn. It is wrapped in an atqdv ... atqdy block built from nvkxn and
                // clipPath.
                if (annotation.nvkxn != null && annotation.m_fill.m_enumStyle != AnnotationShapeBackgroundFillStyle.None && annotation.cprrn() == true)
                {
                    oapkn.atqdv();
                    qbujl(annotation.nvkxn);
                    oapkn.atqfo(clipPath);
                    oapkn.atqdw();
                    ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - size.Width / 2,
                        center.Y - size.Height / 2, size.Width, size.Height);
                    qbukn(fillRect, annotation.nvkyv, annotation.m_fill, false, clipRect, annotation.m_dAngle, BorderType.None, 0,
                        ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent);
                    oapkn.atqdy();
                }
                if (annotation.m_bBorderVisible == true && annotation.m_style != AnnotationStyle.Arrow && annotation.nvkxm != null)
                {
                    qbujt(segmentIndex, annotation, annotation.nvkxm, clipPath);
                }
                // qbujv reports whether it opened a block, and atqdy runs only in that case, after
                // qbujw has drawn the text.
                if (annotation.m_textStyle.m_bVisible == true)
                {
                    bool clipped = qbujv(annotation, clipPath);
                    qbujw(annotation, textPosition, textAnchor);
                    if (clipped == true)
                    {
                        oapkn.atqdy();
                    }
                }
            }
            // nvjtv is reset and the clip path is disposed on every path that got past hvncb. The
            // entry rectangle is then given back to atqep.
            annotation.nvjtv = RectangleRD.Empty;
            if (clipPath != null)
            {
                clipPath.Dispose();
            }
            oapkn.atqep(previousClip);
            return returnRect;
        }

        /// <summary>
        /// An opaque border colour (alpha 255) is stroked directly with atqeb, wrapped in an
        /// atqfn/atqdw block only when a clip path exists. Any other alpha uses the border geometry
        /// as a region for a fill of nvkym or nvkyn, with that block always closed by atqdy.
        /// </summary>
        private void qbujt(int segmentIndex, ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation, global::tcwxg borderGeometry, global::tcwpc clipPath)
        {
            if (annotation.m_lineStyleBorder.nvjes.A == 255)
            {
                if (clipPath != null)
                {
                    oapkn.atqfn(oapeu);
                    oapkn.atqds(borderGeometry);
                    oapkn.atqfo(clipPath);
                    oapkn.atqdw();
                }
                oapkn.atqeb(borderGeometry, true);
                if (clipPath != null)
                {
                    oapkn.atqdy();
                }
            }
            else
            {
                oapkn.atqfn(oapeu);
                oapkn.atqds(borderGeometry);
                if (clipPath != null)
                {
                    oapkn.atqfo(clipPath);
                }
                oapkn.atqdw();
                ElvaRo.RenderingDefinitions.RectangleRD borderRect;
                if (segmentIndex == 0)
                {
                    borderRect = annotation.nvkym;
                }
                else
                {
                    borderRect = annotation.nvkyn;
                }
                // The border fill's nvjes is overwritten with the border line colour on each call,
                // so the annotation's m_fillBorder keeps that colour afterwards.
                annotation.m_fillBorder.nvjes = annotation.m_lineStyleBorder.nvjes;
                // The fill is drawn at angle 0 with no border, passing (0.5, 0.5) in the position
                // where qbujs passes nvkyv.
                qbukn(borderRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5F, 0.5F), annotation.m_fillBorder, false, RectangleRD.Empty, 0d, BorderType.None,
                    0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent);
                oapkn.atqdy();
            }
        }

        /// <summary>
        /// Issues a single atqdy when either argument is non-null, matching the block that qbujs
        /// opened.
        /// </summary>
        private void qbuju(global::tcwpc shapeClip, global::tcwpc clipPath)
        {
            if (shapeClip != null || clipPath != null)
            {
                oapkn.atqdy();
            }
        }

        /// <summary>
        /// Opens an atqfn ... atqdw block from oapkp or oapkq and the clip path, and returns true
        /// only when clipPath is non-null. A false result means the caller must not issue atqdy for
        /// it.
        /// </summary>
        private bool qbujv(ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation, global::tcwpc clipPath)
        {
            if (clipPath != null)
            {
                oapkn.atqfn(oapeu);
                if (annotation.m_bLimitInsideGraphMargins)
                {
                    oapkn.atqds(oapkp);
                }
                else
                {
                    oapkn.atqds(oapkq);
                }
                oapkn.atqfo(clipPath);
                oapkn.atqdw();
                return true;
            }
            return false;
        }
    }
}
