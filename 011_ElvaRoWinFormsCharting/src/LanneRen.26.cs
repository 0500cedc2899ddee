/*
 * Draws the value bands of an XY view for one X axis, and supplies two helpers that set up and
 * clear annotation clipping on the rendering device m_rd. qbugt walks m_viewXY.m_listBands and
 * keeps the visible bands tied to the given axis whose m_bIsBehind setting matches the layer being
 * drawn. It turns each band's value range into a pixel rectangle: a vertical span from the band's
 * Y axis for Y-bound bands, or a horizontal span from the X axis scale for X-bound bands. Each
 * rectangle is drawn either straight through m_rd (renderDirect) or through oapkn, with optional
 * masking set up before the fill and title and undone after them. Highlight tints are written into
 * the band's own fill and restored afterwards. The oapci, oapjn and oapjp fields are restored on
 * return and before each of the two thrown exceptions.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Stores settings and visual states of different chart object, such as graphs and views, 
    /// provides functionality for handling mouse/keyboard events in views and allows saving/loading from file system.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        #region Leveled Methods

        /// <summary>
        /// Applies the annotation clipping and the given shape to the rendering device.
        /// </summary>
        private bool qbugu(AnnotationXY annotation, tcwpc shape)
        {
            // Returns false without touching m_rd when there is no shape, so the caller can tell
            // whether clipping was applied for this annotation.
            if (shape != null)
            {
                // mcrgk(oapeu, 0) runs first, the same call qbugt makes before each band mask is
                // applied or removed.
                m_rd.mcrgk(oapeu, 0);
                // Annotations limited to the graph margins pass oapjc to mcrim; all others pass
                // oapjd.
                if (annotation.m_bLimitInsideGraphMargins) m_rd.mcrim(oapjc);
                else m_rd.mcrim(oapjd);
                m_rd.mcrgj(shape);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Makes one m_rd.mcrid call when at least one of the two shapes is non-null, and none when
        /// both are null; a caller that passed both shapes through qbugu still gets a single call.
        /// </summary>
        private void qbugv(tcwpc first, tcwpc second)
        {
            if (first != null || second != null)
            {
                m_rd.mcrid();
            }
        }

        /// <summary>
        /// Generates bands and handles band axes.
        /// </summary>      
        private void qbugt(bool renderDirect, AxisX axis, tcwxu layer, double minimum, double maximum, int axisSide, RectangleRD graphArea, int segmentIndex = -1)
        {
            // segmentTop and segmentHeight are assigned only in the Y branch and passed to the
            // mask builders there; the X branch passes the nvjlz top and height instead.
            float segmentTop; float segmentHeight;
            float bandBottom; float bandTop; float bandRight; float bandLeft;
            bool skip = false;
            // The width and both margins are saved here and written back, together with m_viewXY's
            // margin fields, on normal return and before each of the two exceptions, so the calls
            // below leave them with their entry values when the method ends.
            var savedWidth = oapci;
            int savedMarginLeft = oapjn;
            var savedMarginRight = oapjp;
            tcxab segment = null;
            // A negative segmentIndex (the default -1) leaves segment null, so both branches use
            // the whole axis instead of one segment's bounds; axisSide 0 picks from vumsz, any
            // other side from vumta.
            if (segmentIndex >= 0)
            {
                if (axisSide == 0)
                {
                    segment = axis.nvkuc.vumsz[segmentIndex];
                }
                else
                {
                    segment = axis.nvkuc.vumta[segmentIndex];
                }
            }
            // Without an axis layout object the Y axes count as Layered, which keeps bandClip at
            // the base area even for bands limited to their stack segment.
            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // useAuxClip decides when bandClip goes to oapkn: before the mask is set up when true,
            // after it when false. It is never true on the direct path.
            bool useAuxClip = !renderDirect && oapkm != null && oapkm.hxyts != tcwxy.fofgy;
            if (m_viewXY.m_listBands != null)
            {
                var bands = m_viewXY.m_listBands;

                if (bands != null)
                {
                    foreach (var item in bands)
                    {
                        Band band = item;
                        if (band.m_bVisible)
                        {
                            // A band whose bound axis field is still null has ysrit called with
                            // the view first, before the nvjfz == axis test below.
                            if ((band.nvjfz == null && band.m_enumBinding == AxisBinding.XAxis) ||
                                (band.nvjga == null && band.m_enumBinding == AxisBinding.YAxis))
                            {
                                band.ysrit(m_viewXY);
                            }
                            // Only bands whose nvjfz is this X axis are handled; Y-bound bands are
                            // matched on nvjfz as well.
                            if (band.nvjfz == axis)
                            {
                                if (band.m_enumBinding == AxisBinding.XAxis)
                                {
                                    // rovpr (X-bound) and rovps (Y-bound) must accept the band; if
                                    // not, the saved width and margins are restored and a
                                    // ChartException ends the whole call, leaving later bands
                                    // undrawn.
                                    if (!(m_viewXY.rovpr(band)))
                                    {
                                        oapci = savedWidth;
                                        oapjn = savedMarginLeft;
                                        oapjp = savedMarginRight;
                                        m_viewXY.m_iMarginLeft = oapjn;
                                        m_viewXY.m_iMarginRight = oapjp;
                                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "X axis cannot have more than two associated bands.", false);
                                    }
                                }
                                else if (band.m_enumBinding == AxisBinding.YAxis)
                                {
                                    if (!(m_viewXY.rovps(band)))
                                    {
                                        oapci = savedWidth;
                                        oapjn = savedMarginLeft;
                                        oapjp = savedMarginRight;
                                        m_viewXY.m_iMarginLeft = oapjn;
                                        m_viewXY.m_iMarginRight = oapjp;
                                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Y axis cannot have more than one associated band.", false);
                                    }
                                }

                                double lowValue, highValue;
                                // Ordering the range lets bands defined with begin above end
                                // behave like normal ones: begin 15 and end 12 give low 12 and
                                // high 15.
                                if (band.m_dValueEnd < band.m_dValueBegin)
                                {
                                    lowValue = band.m_dValueEnd;
                                    highValue = band.m_dValueBegin;
                                }
                                else
                                {
                                    lowValue = band.m_dValueBegin;
                                    highValue = band.m_dValueEnd;
                                }
                                // An X-bound band wholly outside [minimum, maximum] is skipped
                                // before any tint is applied, so nothing needs restoring. With
                                // minimum 0 and maximum 10, a band 12..15 is skipped, while 8..15
                                // is kept because it overlaps.
                                if (band.m_enumBinding == AxisBinding.XAxis && (axis == band.nvjfz) && (maximum < lowValue || highValue < minimum))
                                {
                                    continue;
                                }

                                // fofqd sets skip by reference; the band is drawn only when skip
                                // is false afterwards.
                                var axisY = band.nvjga; band.fofqd(ref skip);

                                if (!skip)
                                {

                                    // X-bound bands start from graphArea and Y-bound ones from
                                    // m_viewXY.nvjlz.
                                    RectangleRD baseArea;
                                    if ((band.m_enumBinding == AxisBinding.XAxis))
                                    {
                                        baseArea = graphArea;
                                    }
                                    else
                                    {
                                        baseArea = m_viewXY.nvjlz;
                                    }

                                    RectangleRD bandClip;

                                    // In Stacked or Segmented layouts, a band limited to its stack
                                    // segment gets a clip that spans nvjlz horizontally but only
                                    // the Y axis segment vertically, reduced further by jowis
                                    // against the base area. In every other case the base area is
                                    // used as it is.
                                    if (axisY != null && band.m_bLimitYToStackSegment)
                                    {
                                        float stackTop, stackHeight;
                                        axisY.GetGraphSegmentTopAndHeight(out stackTop, out stackHeight);
                                        if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD re = new RectangleRD(m_viewXY.nvjlz.Left, stackTop, m_viewXY.nvjlz.Width, stackHeight);
                                            re.jowis(baseArea);
                                            bandClip = re;
                                        }
                                        else
                                        {
                                            bandClip = baseArea;
                                        }
                                    }
                                    else
                                    {
                                        bandClip = baseArea;
                                    }

                                    // The three fill colours are saved before any highlight tint
                                    // is written into the band's own fill. Every later path for
                                    // this band, including the early continues in the X branch,
                                    // writes them back, so the tint never stays in the band
                                    // settings.
                                    var savedColor = band.m_fill.nvjes; var savedGradientColor = band.m_fill.nvjew; var savedBitmapColor = band.m_fill.m_bitmapFill.nvjef;
                                    // Both highlight modes pass each colour through vhurk with 40.
                                    // Blink combines it with oapbn and counts the band in oapcf;
                                    // other modes use the simple highlight gradient default
                                    // colour. nvjfa records whether the band is drawn highlighted.
                                    if (band.IsHighlighted())
                                    {
                                        if (band.m_mouseHighlight == Highlight.Blink)
                                        {
                                            band.nvjfa = true;
                                            band.m_fill.nvjes = band.m_fill.nvjes.vhurk(oapbn, 40);
                                            band.m_fill.nvjew = band.m_fill.nvjew.vhurk(oapbn, 40);
                                            band.m_fill.m_bitmapFill.nvjef = band.m_fill.m_bitmapFill.nvjef.vhurk(oapbn, 40);
                                            oapcf++;
                                        }
                                        else
                                        {
                                            band.nvjfa = true;

                                            band.m_fill.nvjes = band.m_fill.nvjes.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 40);
                                            band.m_fill.nvjew = band.m_fill.nvjew.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 40);
                                            band.m_fill.m_bitmapFill.nvjef = band.m_fill.m_bitmapFill.nvjef.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 40);
                                        }
                                    }
                                    else
                                    {
                                        band.nvjfa = false;
                                    }

                                    // On the oapkn path, atqep first gets an empty rectangle,
                                    // before this band's own clip is given to it below.
                                    if (!renderDirect) { oapkn.atqep(RectangleRD.Empty); }

                                    if (band.m_enumBinding == AxisBinding.YAxis)
                                    {
                                        // A band is drawn on this call only when the layer
                                        // matches: behind bands on the tcwxu.loevq pass, the
                                        // others on the tcwxu.jeayz pass. Any other layer value
                                        // draws no Y band here.
                                        bool drawNow = false;
                                        if (band.m_bIsBehind && layer == tcwxu.loevq) drawNow = true;
                                        else if (!band.m_bIsBehind && layer == tcwxu.jeayz) drawNow = true;

                                        if (drawNow)
                                        {
                                            // Values are mapped to pixels within the band's Y axis
                                            // segment; begin and end are swapped as needed so
                                            // bandTop holds the smaller coordinate.
                                            band.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                            float beginCoord = axisY.umqea(band.m_dValueBegin, segmentTop, segmentHeight);
                                            float endCoord = axisY.umqea(band.m_dValueEnd, segmentTop, segmentHeight);
                                            if (beginCoord > endCoord) { bandBottom = beginCoord; bandTop = endCoord; }
                                            else { bandTop = beginCoord; bandBottom = endCoord; }
                                            // Limited bands are clamped to the segment: with
                                            // segmentTop 100 and segmentHeight 200, a band at
                                            // 80..350 becomes 100..300. Unlimited bands are only
                                            // rounded to whole pixels.
                                            if (band.m_bLimitYToStackSegment)
                                            {
                                                if (bandTop < segmentTop) bandTop = segmentTop;
                                                if (segmentTop + segmentHeight < bandBottom) bandBottom = segmentTop + segmentHeight;
                                            }
                                            else
                                            {
                                                bandTop = MathRoutines.RoundToInt(bandTop);
                                                bandBottom = MathRoutines.RoundToInt(bandBottom);
                                            }
                                            // The +1 counts both edge rows: top 100 and bottom 300
                                            // give a height of 201.
                                            float bandHeight = (bandBottom - bandTop) + 1f;

                                            // left and right start at this side's margins and are
                                            // replaced below when a segment is given; on the
                                            // segment path their final value ends up in
                                            // band.nvjuo.
                                            float left = axisSide == 0 ? axis.nvktx.Left : axis.nvkty.Left; //margins
                                            float right = axisSide == 0 ? axis.nvktx.Right : axis.nvkty.Right;
                                            bool reversed = axis.m_bReversed;

                                            // With segments enabled and nvjun false, the span runs
                                            // from the edge stored in nvjuo on an earlier call to
                                            // the nvkug segment edge. With nvjun true it uses this
                                            // segment's bounds, and the gap goes on the far side
                                            // (left when reversed, right otherwise). With segments
                                            // disabled, the side's full margins apply.
                                            if (segment != null)
                                            {
                                                float gap = 0f;
                                                bool segmentsEnabled = axis.ctlmg(axisSide);
                                                // An esqon below zero has no gap entry, so gap stays
                                                // 0.
                                                if (segment.esqon >= 0)
                                                {
                                                    gap = (float)axis.nvkuo[segment.esqon].m_dGap;
                                                }

                                                if (!band.nvjun && segmentsEnabled)
                                                {
                                                    if (reversed)
                                                    {
                                                        left = axis.nvkug.esqoo.Left - gap - 0.5f;
                                                        right = band.nvjuo;
                                                    }
                                                    else
                                                    {
                                                        left = band.nvjuo;
                                                        right = axis.nvkug.esqoo.Right + gap;
                                                    }
                                                }
                                                else if (segmentsEnabled)
                                                {
                                                    if (reversed)
                                                    {
                                                        left = segment.esqoo.Left - gap - 0.5f;
                                                        right = segment.esqoo.Right;
                                                    }
                                                    else
                                                    {
                                                        left = segment.esqoo.Left;
                                                        right = segment.esqoo.Right + gap;
                                                    }
                                                }
                                                else if (axisSide == 0)
                                                {
                                                    left = axis.nvktx.Left;
                                                    right = axis.nvktx.Right;
                                                }
                                                else
                                                {
                                                    left = axis.nvkty.Left;
                                                    right = axis.nvkty.Right;
                                                }

                                                // The stored edge is the left one for a reversed
                                                // axis and the right one otherwise, truncated to
                                                // int.
                                                if (reversed)
                                                {
                                                    band.nvjuo = (int)left;
                                                }
                                                else
                                                {
                                                    band.nvjuo = (int)right;
                                                }
                                            }

                                            // Clearing nvjun makes any later segment call for this
                                            // band take the branch that starts from nvjuo.
                                            band.nvjun = false;

                                            // nvjuh is inset one pixel from oapcr and from oapci -
                                            // oapcs. With oapci 800, oapcs 20 and oapcr 50 it
                                            // starts at 51 with width 728, so its right edge is
                                            // 779.
                                            band.nvjuh = new RectangleRD(oapcr + 1, bandTop, (oapci - oapcs) - oapcr - 2, bandHeight);
                                            // With title auto placement on, nvjuh is also cut to
                                            // nvjlz before its X and width feed the drawn
                                            // rectangle.
                                            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
                                            {
                                                band.nvjuh.jowis(m_viewXY.nvjlz);
                                            }
                                            // The drawn rectangle takes its horizontal extent from
                                            // nvjuh and its vertical extent from the computed band
                                            // span, and is always cut to nvjlz by jowis.
                                            RectangleRD bandRect = new RectangleRD();
                                            bandRect.X = band.nvjuh.X;
                                            bandRect.Y = bandTop;
                                            bandRect.Width = band.nvjuh.Width;
                                            bandRect.Height = bandHeight;
                                            bandRect.jowis(m_viewXY.nvjlz);
                                            // qbugz and qbujp take parallel lists of rectangles
                                            // and fills; a band supplies a single pair.
                                            List<RectangleRD> rects = new List<RectangleRD>();
                                            rects.Add(bandRect);
                                            List<Fill> fills = new List<Fill>();


                                            fills.Add(band.m_fill);

                                            if (useAuxClip) { oapkn.atqep(bandClip); }

                                            // A band with nvkdy set is drawn through a mask. On
                                            // the direct path the band rectangle becomes a white
                                            // shape via mcrmy and goes to mcrim, then the shape
                                            // from qbuda goes to mcrgj, each temporary shape
                                            // passing to tcwpc.fdmrp right after use. On the oapkn
                                            // path the qbukd shape sits between atqdv/atqdu(oapkp)
                                            // and atqdw.
                                            bool hasMask = ((band.nvkdy != null));
                                            if (hasMask)
                                            {
                                                if (renderDirect)
                                                {
                                                    m_rd.mcrgk(oapeu, 0);

                                                    var maskShape = m_rd.mcrmy(rects.ToArray(), ColorRD.White, ColorRD.White, tcwsx.kvung, 0f, ColorRD.White);
                                                    m_rd.mcrim(maskShape);
                                                    tcwpc.fdmrp(maskShape);

                                                    tcwpc bd = qbuda(band, minimum, maximum, segmentTop, segmentHeight);
                                                    m_rd.mcrgj(bd);
                                                    tcwpc.fdmrp(bd);
                                                }
                                                else
                                                {
                                                    tcwxg og = qbukd(band, minimum, maximum, segmentTop, segmentHeight);
                                                    oapkn.atqdv();
                                                    oapkn.atqdu(oapkp);
                                                    oapkn.atqdx(og);
                                                    oapkn.atqdw();
                                                    tcwpc.fdmrp(og);
                                                }
                                            }
                                            else
                                            {
                                                // Without nvkdy, nvkdz is set to null.
                                                band.nvkdz = null;
                                            }

                                            // When useAuxClip is false, bandClip is applied here,
                                            // after any mask setup.
                                            if (renderDirect == false)
                                            {
                                                if ((useAuxClip == false))
                                                {
                                                    oapkn.atqep(bandClip);
                                                }

                                            }

                                            // The direct path passes hasMask on to qbugz; the
                                            // oapkn path always passes false to qbujp.
                                            if (renderDirect)
                                            {
                                                qbugz(rects, fills, 0, (float)band.m_dBorderWidth, band.nvjge, hasMask);
                                            }
                                            else
                                            {
                                                qbujp(rects, fills, 0, (float)band.m_dBorderWidth, band.nvjge, false);
                                            }

                                            // Hidden titles are still handed to the auto label
                                            // locator through onthw, the same call used when an X
                                            // band is skipped.
                                            if (band.m_title.m_bVisible)
                                            {
                                                if (renderDirect)
                                                {
                                                    qbuha(band, axisSide, graphArea);
                                                }
                                                else
                                                {
                                                    qbujx(band, graphArea);
                                                }
                                            }
                                            else
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                            }

                                            // Masking is undone only after both the fill and the
                                            // title are drawn: mcrgk(oapeu, 0) then mcrid on the
                                            // direct path, and atqdv then atqdy on the oapkn path.
                                            if (hasMask)
                                            {
                                                if (renderDirect)
                                                {
                                                    m_rd.mcrgk(oapeu, 0);
                                                    m_rd.mcrid();
                                                }
                                                else
                                                {
                                                    oapkn.atqdv();
                                                    oapkn.atqdy();
                                                }
                                            }

                                            // The clip is set back to graphArea for whatever is
                                            // drawn after this band.
                                            if (renderDirect)
                                            {
                                                m_rd.mcroc(graphArea);
                                            }
                                            else
                                            {
                                                oapkn.atqep(graphArea);
                                            }
                                        }
                                    }
                                    else if (band.m_enumBinding == AxisBinding.XAxis)
                                    {
                                        bool drawNow = false;
                                        // Same layer rule as for Y-bound bands.
                                        if (band.m_bIsBehind && layer == tcwxu.loevq) drawNow = true;
                                        else if (!band.m_bIsBehind && layer == tcwxu.jeayz) drawNow = true;

                                        if (drawNow)
                                        {
                                            tcxaa scale;
                                            // Side 0 reads the scale from vumtb and other sides
                                            // from vumtc; only its wpasf value is passed on to
                                            // ctlmk.
                                            if (axisSide == 0)
                                            {
                                                scale = axis.nvkuc.vumtb;
                                            }
                                            else
                                            {
                                                scale = axis.nvkuc.vumtc;
                                            }
                                            double scaleValue = scale.wpasf;

                                            // Without a segment the pixel span is the width minus
                                            // both margins: oapci 800, oapjn 60 and oapjp 40 give
                                            // left 60, right 760 and length 700.
                                            int axisLength = oapci - oapjn - oapjp;
                                            float axisLeft = oapjn; float axisRight = oapci - oapjp;

                                            // A segment narrows the span to its own bounds and
                                            // keeps the right edge no further than the margin
                                            // edge. A segment 100..300.2 with axisRight 760 gives
                                            // right (int)300.7 = 300 and length 200.
                                            if (segment != null)
                                            {
                                                axisLeft = (int)segment.esqoo.Left;
                                                axisRight = (int)(axisRight < segment.esqoo.Right ? axisRight : segment.esqoo.Right + 0.5f);
                                                axisLength = (int)(axisRight - axisLeft);
                                            }

                                            // ctlmk maps begin and end to x pixels from minimum,
                                            // the rimyb values of both range ends, the scale value
                                            // and the span; rounding and ordering then give
                                            // whole-pixel left and right edges.
                                            float beginX = (float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), band.m_dValueBegin, scaleValue, axisLength, axisLeft, axisRight);
                                            float endX = (float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), band.m_dValueEnd, scaleValue, axisLength, axisLeft, axisRight);

                                            beginX = MathRoutines.RoundToInt(beginX);
                                            endX = MathRoutines.RoundToInt(endX);

                                            if (endX > beginX) { bandRight = endX; bandLeft = beginX; }
                                            else { bandLeft = endX; bandRight = beginX; }

                                            // A band lying wholly left of the left margin, or
                                            // right of oapci minus the right margin, is skipped
                                            // after its title goes to onthw and its colours are
                                            // restored. With width 800 and margins 60 and 40,
                                            // edges 10..50 and 770..790 are both skipped.
                                            if (bandRight < m_viewXY.m_iMarginLeft || oapci - m_viewXY.m_iMarginRight < bandLeft)
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                                band.m_fill.nvjes = savedColor; band.m_fill.nvjew = savedGradientColor; band.m_fill.m_bitmapFill.nvjef = savedBitmapColor;
                                                continue;
                                            }

                                            // The rectangle extends borderWidth beyond the top and
                                            // bottom of nvjlz. The +1 counts both edge columns, so
                                            // edges 100 and 200 give a width of 101.
                                            float borderWidth = (float)band.m_dBorderWidth;
                                            RectangleRD bandRect = new RectangleRD(bandLeft, m_viewXY.nvjlz.Top - borderWidth,
                                                bandRight - bandLeft + 1, m_viewXY.nvjlz.Height + borderWidth * 2);

                                            // The clipped copy is used only for the emptiness test
                                            // below; the rectangle that is drawn is rebuilt
                                            // unclipped afterwards.
                                            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && band.m_title.m_bAutoPlacement)
                                            {
                                                bandRect.jowis(graphArea);
                                            }

                                            // An empty result skips the band the same way as an
                                            // off-screen one, restoring its colours first.
                                            if (bandRect.Width <= 0 || bandRect.Height <= 0)
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                                band.m_fill.nvjes = savedColor; band.m_fill.nvjew = savedGradientColor; band.m_fill.m_bitmapFill.nvjef = savedBitmapColor;
                                                continue;
                                            }
                                            bandRect = new RectangleRD(bandLeft, m_viewXY.nvjlz.Top - borderWidth,
                                                bandRight - bandLeft + 1, m_viewXY.nvjlz.Height + borderWidth * 2);

                                            List<RectangleRD> rects = new List<RectangleRD>();
                                            rects.Add(bandRect);
                                            List<Fill> fills = new List<Fill>();


                                            fills.Add(band.m_fill);

                                            if (useAuxClip) { oapkn.atqep(bandClip); }
                                            bool hasMask = ((band.nvkdy != null));
                                            // Masking works as for Y-bound bands, except that the
                                            // mask shape gets the nvjlz top and height in place of
                                            // a Y axis segment.
                                            if (hasMask)
                                            {
                                                if (renderDirect)
                                                {
                                                    m_rd.mcrgk(oapeu, 0);

                                                    {
                                                        var maskShape = m_rd.mcrmy(rects.ToArray(), ColorRD.White, ColorRD.White, tcwsx.kvung, 0f, ColorRD.White);
                                                        m_rd.mcrim(maskShape);
                                                        tcwpc.fdmrp(maskShape);
                                                    }
                                                    tcwpc bd = qbuda(band, minimum, maximum, m_viewXY.nvjlz.Top, m_viewXY.nvjlz.Height);
                                                    m_rd.mcrgj(bd);
                                                    tcwpc.fdmrp(bd);
                                                }
                                                else
                                                {
                                                    tcwxg bd = qbukd(band, minimum, maximum, m_viewXY.nvjlz.Top,
                                                       m_viewXY.nvjlz.Height);
                                                    oapkn.atqdv();
                                                    oapkn.atqdu(oapkp);
                                                    oapkn.atqdx(bd);
                                                    oapkn.atqdw();
                                                    tcwpc.fdmrp(bd);
                                                }
                                            }
                                            else
                                            {
                                                band.nvkdz = null;
                                            }

                                            if (renderDirect == false)
                                            {
                                                if ((useAuxClip == false))
                                                {
                                                    oapkn.atqep(bandClip);
                                                }

                                            }

                                            if (renderDirect)
                                            {
                                                qbugz(rects, fills, 0, (float)band.m_dBorderWidth, band.nvjge, hasMask);
                                            }
                                            else
                                            {
                                                qbujp(rects, fills, 0, (float)band.m_dBorderWidth, band.nvjge, false);
                                            }

                                            // After the drawing calls have used it, the rectangle
                                            // is cut to graphArea and kept in nvjuf for side 0 or
                                            // in nvjug for other sides.
                                            bandRect.jowis(graphArea); //applying clipping

                                            if (axisSide == 0)
                                            {
                                                band.nvjuf.Add(bandRect);
                                            }
                                            else
                                            {
                                                band.nvjug.Add(bandRect);
                                            }

                                            if (band.m_title.m_bVisible)
                                            {
                                                if (renderDirect)
                                                {
                                                    qbuha(band, axisSide, graphArea);
                                                }
                                                else
                                                {
                                                    qbujx(band, graphArea);
                                                }
                                            }
                                            else
                                            {
                                                m_viewXY.m_autoLabelLocator.onthw(band.m_title);
                                            }

                                            if (hasMask)
                                            {
                                                if (renderDirect)
                                                {
                                                    m_rd.mcrgk(oapeu, 0);
                                                    m_rd.mcrid();
                                                }
                                                else
                                                {
                                                    oapkn.atqdv();
                                                    oapkn.atqdy();
                                                }
                                            }
                                        }
                                    }
                                    // Restores the colours saved before highlighting, whether or
                                    // not the band was drawn on this layer.
                                    band.m_fill.nvjes = savedColor; band.m_fill.nvjew = savedGradientColor; band.m_fill.m_bitmapFill.nvjef = savedBitmapColor;
                                }

                            }
                        }
                    }

                }
            }

            // Normal exit restores the saved width and margins and copies the margins back into
            // m_viewXY.
            oapci = savedWidth;
            oapjn = savedMarginLeft;
            oapjp = savedMarginRight;
            m_viewXY.m_iMarginLeft = oapjn;
            m_viewXY.m_iMarginRight = oapjp;
        }
        #endregion
    }
}
