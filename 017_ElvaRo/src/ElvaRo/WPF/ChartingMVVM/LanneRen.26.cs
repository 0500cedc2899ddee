/*
 * Lays out and draws several kinds of chart items in screen pixels: bordered rectangle batches,
 * band series titles, bar series (by handing off per orientation), clip regions for annotations,
 * and multi-row annotation text. The band title code finds an anchor from the title's alignments,
 * the band's axis binding and stack segment limits, then draws either through m_rd or mtuzw. Both
 * draw paths save the current clip from mttdu, set a temporary one with mttdv, draw, and restore
 * the saved clip. Annotation text is drawn right away through m_rd.mttdt, or built into jjkoa
 * elements and kept in annotation.mudns when layer grouping is on. Two static comparers order
 * jjkuc items by mtwua.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using SharpDX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws a bunch of rectangles with the specified fills, border width and border color.
        /// </summary>
        /// <param name="rectangles">The rectangle positions in screen pixel XY coordinates.</param>
        /// <param name="fills">The fill objects that are in the same order as rectangles.</param>
        /// <param name="borderWidth">The border width.</param>
        /// <param name="lineThickness">The border line thickness.</param>
        /// <param name="brush">The border color.</param>
        /// <param name="fillsAreClipped">A Boolean value indicating if these shapes should be clipped, true if yes.</param>
        private void mtvsm(List<RectangleRD> rectangles, List<Fill> fills, double borderWidth, float lineThickness, ColorRD brush, bool fillsAreClipped)
        {
            // fills is read with the same index as rectangles, so it must hold at least as many
            // entries as rectangles.
            int count = rectangles.Count;
            // The margin rectangle is read from m_rd once, then used both for the out-of-area test
            // and as the clip argument passed to mtvpu.
            RectangleRD graphMargins = m_rd.mttdu();
            float marginLeft = graphMargins.Left;
            float marginTop = graphMargins.Top;
            float marginRight = graphMargins.Right;
            float marginBottom = graphMargins.Bottom;
            for (int i = 0; i < count; i++)
            {
                RectangleRD rectangle = rectangles[i];
                
                // A rectangle is skipped only when it lies wholly past one margin edge and has no
                // border. Example: marginLeft 50 and rectangle.Right 40 skips it when borderWidth
                // is 0, but draws it when borderWidth is 1.
                bool clip = ((rectangle.Right < marginLeft || marginRight < rectangle.Left ||
                    rectangle.Bottom < marginTop || marginBottom < rectangle.Top) &&
                    borderWidth == 0);

                if (!clip)
                {
                    // The fill is fetched only for rectangles that are drawn, using the same index
                    // i as the rectangle.
                    Fill fill = fills[i];
                    PointFloat point = new PointFloat(0.5F, 0.5F);
                    // The same brush is given for both border colours, and the Inner border type
                    // is always used. The clip flag is passed twice, once negated and once as is.
                    mtvpu(rectangle, point, fill, !fillsAreClipped,
                        graphMargins, borderWidth, ElvaRo.WPF.ChartingMVVM.BorderType.Inner, lineThickness, brush, brush, fillsAreClipped);
                }
            }
        }

        /// <summary>
        /// Positions and draws the title of a band.
        /// </summary>
        /// <param name="band">Band series.</param>
        /// <param name="index">Index selecting which list of X axis rectangles is used.</param>
        /// <param name="rectAxisRateBandEdge">Area to which the title is limited and clipped.</param>
        /// <param name="rectAxisEdge">Edge rectangle from which the title is positioned horizontally.</param>
        /// <param name="insideGraphClip">Boolean value indicating if the title is drawn with the rendering engine.</param>
        private void mtvsn(Band band, int index, RectangleRD rectAxisRateBandEdge, RectangleRD rectAxisEdge, bool insideGraphClip)
        {
            // The band's own title object is read, and its cached size and rectangles are written
            // later in this method.
            SeriesTitle title = band.m_title;

            // Auto placement needs both the title's flag and the view-wide locator switch. When it
            // is on and title.mtwmu is false, the title is handed to the locator and nothing is
            // drawn here.
            bool autoPlacementEnabled =
                title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

            int locationX = 0;
            int locationY = 0;

            // These defaults are used only if the title alignment matches none of the switch cases
            // below.
            Alignment enumHorizAlign = global::jjkrh.mttkq(AlignmentHorizontal.Right);
            Alignment enumVertAlign = global::jjkrh.mttkq(AlignmentVertical.Top);

            PointFloat location;
            RectangleRD bounds = RectangleRD.Empty;

            // When band.mtwmw is null, the stack-segment code below tries to find the Y axis
            // through m_iAssignYAxisIndex.
            AxisY axisY = band.mtwmw;
            float topOffset = 0F;
            // A height of -1 marks the segment height as not yet measured, and the Y-binding
            // branch checks for it.
            float height = -1F;
            // The title border width adds to the band border only for the Outer style. Example:
            // band border 2 with an Outer title border of 1 gives 3, and with an Inner title
            // border it gives 2.
            double borderWidth = band.m_dBorderWidth +
                ((title.m_border.m_style == BorderType.Outer) ? title.m_border.m_dWidth : 0);

            if (band.m_bLimitYToStackSegment)
            {
                if (axisY == null)
                {
                    // A null Y-axis list counts as empty. An index outside 0..count-1 leaves axisY
                    // null, and the fallback below is used.
                    int axisYCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                    if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < axisYCount)
                    {
                        axisY = m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
                    }
                }

                if (axisY != null)
                {
                    // The axis supplies the pixel top and height of its stacked segment.
                    axisY.GetGraphSegmentTopAndHeight(out topOffset, out height);
                }
                else
                {
                    // Without an axis, the area between the view's top and bottom margins is used.
                    // Example: mturb 400 with margins 30 and 20 gives topOffset 30 and height 350.
                    topOffset = m_viewXY.m_iMarginTop;
                    height = mturb - topOffset - m_viewXY.m_iMarginBottom;
                }
            }

            List<RectangleRD> list;
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                // Index 0 selects mtzoe, and any other index selects mtzof.
                list = (index == 0) ? band.mtzoe : band.mtzof;

                // we should use biggest rectangle so find biggest rectangle
                for (int i = 0; i < list.Count; i++)
                {
                    RectangleRD candidateBounds = list[i];
                    // The test is strictly greater, so the first of several equally wide
                    // rectangles is kept. An empty list leaves bounds as RectangleRD.Empty.
                    if (bounds.Width < candidateBounds.Width)
                    {
                        bounds = candidateBounds;
                    }
                }
            }
            else
            {
                // For Y binding the band's own rectangle mtzog is used, then narrowed by mtsnm to
                // the limits below.
                bounds = band.mtzog;
                if (band.m_title.m_bLimitInsideGraphMargins)
                {
                    // The limit starts at mtuyx vertically and spans mturb minus mtuyz minus
                    // mtuyx, over the full mturc width.
                    bounds.mtsnm(new RectangleRD(0F, mtuyx, mturc,
                        (mturb - mtuyz - mtuyx)));
                }
                if (band.m_bLimitYToStackSegment)
                {
                    // The axis is queried again only if height still holds the -1 marker.
                    if (height == -1F && axisY != null)
                    {
                        axisY.GetGraphSegmentTopAndHeight(out topOffset, out height);
                    }
                    bounds.mtsnm(new RectangleRD(0F, topOffset, mturc, height));
                }
            }

            // Horizontal anchor: Left places the anchor at the left edge with Alignment.Far, Right
            // places it at the right edge with Alignment.Near, and Center uses the middle of
            // bounds.
            switch (title.m_enumHorizAlign)
            {
                case AlignmentHorizontal.Left:
                    // For Left, the anchor starts at rectAxisEdge.X, not at bounds. Example: X
                    // 100.4 rounds to 100, an X-bound band with borderWidth 3 moves it to 103, and
                    // the final +1 gives 104.
                    locationX = MathRoutines.RoundToInt(rectAxisEdge.X);
                    if (band.m_enumBinding == AxisBinding.XAxis)
                    {
                        locationX += (int)borderWidth;
                        // With the margin limit on, the X-bound anchor is not allowed to fall left
                        // of the rate band edge.
                        if ((band.m_title.m_bLimitInsideGraphMargins) && (locationX < rectAxisRateBandEdge.Left))
                            locationX = (int)rectAxisRateBandEdge.Left;
                    }
                    locationX++;
                    enumHorizAlign = Alignment.Far;
                    break;

                case AlignmentHorizontal.Center:
                    locationX = MathRoutines.RoundToInt(bounds.X + (bounds.Width / 2F));
                    enumHorizAlign = Alignment.Center;
                    break;

                case AlignmentHorizontal.Right:
                    // This bounds-based value is kept only for Y binding. X binding replaces it
                    // with the edge's right side minus the border width, truncated, and clamps
                    // that to rectAxisRateBandEdge.Right. Example: Right 300 with border 3 gives
                    // 297.
                    locationX = MathRoutines.RoundToInt(bounds.X + bounds.Width) - 1;
                    if (band.m_enumBinding == AxisBinding.XAxis)
                    {
                        locationX = (int)(rectAxisEdge.Right - borderWidth);
                        if ((band.m_title.m_bLimitInsideGraphMargins) && (rectAxisRateBandEdge.Right < locationX))
                            locationX = (int)rectAxisRateBandEdge.Right;
                    }
                    enumHorizAlign = Alignment.Near;
                    break;
            }

            // Vertical anchor: Top uses Alignment.Far and is moved one pixel down, Bottom uses
            // Near and is moved one pixel up, and Center uses the middle.
            AlignmentVertical verticalAlignment = title.m_enumVertAlign;
            switch (verticalAlignment)
            {
                case AlignmentVertical.Top:
                    enumVertAlign = Alignment.Far;
                    // Top of bounds, rounded, serves as the upper bound for stack-segment titles
                    // and as the fallback anchor.
                    int actualTop = MathRoutines.RoundToInt(bounds.Y);

                    if (band.m_bLimitYToStackSegment)
                    {
                        // The segment top plus border is used, but never above the top of bounds.
                        locationY = MathRoutines.RoundToInt(topOffset + borderWidth);
                        if (locationY < actualTop)
                        {
                            locationY = actualTop;
                        }
                    }
                    else if (band.m_enumBinding == AxisBinding.YAxis)
                    {
                        // Both band values are mapped to pixels through band.mtwmw, and the
                        // smaller pixel, the upper one on screen, is used. Example: begin gives
                        // 220 and end gives 140, so 140 is used, which becomes 141 after the final
                        // +1.
                        int pixelTop = MathRoutines.RoundToInt(band.mtwmw.mtyav(band.m_dValueBegin));
                        int pixelBottom = MathRoutines.RoundToInt(band.mtwmw.mtyav(band.m_dValueEnd));
                        locationY = Math.Min(pixelTop, pixelBottom);
                        if (band.m_title.m_bLimitInsideGraphMargins)
                        {
                            // With the margin limit on, the anchor is clamped to the range from
                            // mtuyx to mturb minus mtuyz.
                            if (locationY < mtuyx)
                            {
                                locationY = mtuyx;
                            }
                            if (mturb - mtuyz < locationY)
                            {
                                locationY = mturb - mtuyz;
                            }
                        }
                    }
                    else
                    {
                        locationY = actualTop;
                    }

                    locationY++;
                    break;

                case AlignmentVertical.Center:
                    enumVertAlign = Alignment.Center;
                    if (band.m_bLimitYToStackSegment)
                    {
                        // The stack-segment centre is truncated with an int cast, while the other
                        // branch rounds.
                        locationY = (int)(topOffset + height / 2F);
                    }
                    else
                    {
                        locationY = MathRoutines.RoundToInt(bounds.Y + bounds.Height / 2F);
                    }
                    break;

                case AlignmentVertical.Bottom:
                    enumVertAlign = Alignment.Near;
                    // Bottom of bounds, rounded, serves as the lower bound for stack-segment
                    // titles and as the fallback anchor.
                    int actualBottom = MathRoutines.RoundToInt(bounds.Y + bounds.Height);

                    if (band.m_bLimitYToStackSegment)
                    {
                        // The segment bottom minus border is used, but never below the bottom of
                        // bounds.
                        locationY = MathRoutines.RoundToInt(topOffset + height - borderWidth);
                        if (actualBottom < locationY)
                        {
                            locationY = actualBottom;
                        }
                    }
                    else if (band.m_enumBinding == AxisBinding.YAxis)
                    {
                        int pixelBottom = MathRoutines.RoundToInt(band.mtwmw.mtyav(band.m_dValueBegin));
                        int pixelTop = MathRoutines.RoundToInt(band.mtwmw.mtyav(band.m_dValueEnd));
                        // The larger of the two value pixels, the lower one on screen, is used,
                        // and it is clamped the same way as for Top.
                        locationY = Math.Max(pixelBottom, pixelTop);
                        if (band.m_title.m_bLimitInsideGraphMargins)
                        {
                            if (locationY < mtuyx)
                            {
                                locationY = mtuyx;
                            }
                            if (mturb - mtuyz < locationY)
                            {
                                locationY = mturb - mtuyz;
                            }
                        }
                    }
                    else
                    {
                        locationY = actualBottom;
                    }

                    locationY--;
                    break;
            }

            // The user offset is added after all clamping, so a large offset can move the title
            // past the limits applied above.
            locationX += title.m_offset.m_iX;
            locationY += title.m_offset.m_iY;

            location = new PointFloat(locationX, locationY);
            global::jjkol font = title.mtsaa;
            // The text size is measured only once and cached in title.mtsnr; later calls reuse it
            // until it is reset to Empty.
            if (title.mtsnr == RectangleRD.Empty)
            {
                title.mtsnr = this.mtuvd(title.m_strTitleText, font);
            }

            if (title.mtwmu)
            {
                // When mtwmu is set, mtvqv replaces the computed location and may change both
                // alignments through the ref arguments.
                PointFloat spoint = mtvqv(title, ref enumVertAlign, ref enumHorizAlign);
                location.X = spoint.X;
                location.Y = spoint.Y;
            }

            List<global::jjkoa> tharf = new List<global::jjkoa>();
            
            // The cached size is passed by ref, so the element and the title share the same
            // measured rectangle.
            global::jjkoa element = new global::jjkoa(band, title, title.m_strTitleText, location, font, title.mtsnw, (global::jjkmq)
                enumHorizAlign, (global::jjkmq)enumVertAlign, title.m_dAngle, ref title.mtsnr);
            // The highlight colour from mtvpy replaces the text colour only when this title is the
            // object held in mtxni.mtsbb and its highlight mode is not None.
            if ((ReferenceEquals(title, m_viewXY.mtxni.mtsbb)) && (title.m_mouseHighlight != ChartMouseHighlight.None))
                element.mtsnw = mtvpy(title);
            
            // The point from mtvij is treated as the centre of the title. Example: p (200,100)
            // with size 60x20 gives finalRect (170,90,60,20).
            PointFloat p = mtvij(element, mtuvd);
            RectangleRD finalRect = new RectangleRD(p.X - (title.mtsnr.Width / 2), p.Y - (title.mtsnr.Height / 2), title.mtsnr.Width, title.mtsnr.Height);
            // mtznt keeps an integer-truncated copy of the final rectangle, and mtznv receives
            // that copy after mtzny has run.
            title.mtznt = new RectangleRD((int)finalRect.Location.X, (int)finalRect.Location.Y, (int)finalRect.Size.Width, (int)finalRect.Size.Height);

            title.mtzny();
            title.mtznv = title.mtznt;
            
            if (autoPlacementEnabled && !title.mtwmu)
            {
                if (insideGraphClip)
                {
                    // Outside the graph clip, an auto-placed title is neither registered nor drawn
                    // here.
                    m_viewXY.m_autoLabelLocator.mttqv(new global::jjkvt(element));
                }
                return;
            }
            else
            {
                if (insideGraphClip)
                {
                    m_viewXY.m_autoLabelLocator.mtxqz(title);
                }

                
                // The shadow elements from mtxcn go into the list ahead of the title element.
                tharf.AddRange(title.m_shadow.mtxcn(element));
                tharf.Add(element);

                if (insideGraphClip)
                {
                    // The background and border are drawn through m_rd with mtvpu, using the
                    // unrounded finalRect, the title angle and both border colours.
                    this.mtvpu(finalRect, new PointFloat(0.5F, 0.5F), title.m_fill, title.m_bLimitInsideGraphMargins, this.m_viewXY.mtxxn, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, false);
                    // The current clip is saved here and restored after drawing, so the temporary
                    // clip set below does not carry over to later drawing.
                    var graphMargins = m_rd.mttdu();
                    if (title.m_bLimitInsideGraphMargins)
                    {
                        // Clip choice: limited Y-bound titles use mtxxm, and limited X-bound
                        // titles use the rate band's horizontal extent with mtxxm's vertical
                        // extent. Unlimited X-bound titles get the rate band column from 0 to
                        // mturb, and unlimited Y-bound titles get RectangleRD.Empty.
                        var insideMargins = this.m_viewXY.mtxxm;
                        if (band.m_enumBinding == AxisBinding.YAxis)
                        {
                            m_rd.mttdv(insideMargins);
                        } else
                        {
                            m_rd.mttdv(new RectangleRD(rectAxisRateBandEdge.X, insideMargins.Y, rectAxisRateBandEdge.Width, insideMargins.Height));
                        }
                    }
                    else if (band.m_enumBinding == AxisBinding.XAxis)
                    {
                        m_rd.mttdv(new RectangleRD(rectAxisRateBandEdge.X, 0F, rectAxisRateBandEdge.Width, mturb));
                    } else
                    {
                        m_rd.mttdv(RectangleRD.Empty);
                    }
                    m_rd.mttdr(tharf, false);
                    // The drawn elements are also appended to mtxxg.
                    this.m_viewXY.mtxxg.AddRange(tharf);
                    m_rd.mttdv(graphMargins);
                }
                else
                {
                    // This branch mirrors the one above, but draws through mtuzw with mtvvq, and
                    // calls mttdr without the extra flag.
                    this.mtvvq(finalRect, new PointFloat(0.5F, 0.5F), title.m_fill, title.m_bLimitInsideGraphMargins, this.m_viewXY.mtxxn, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby);
                    var graphMargins = mtuzw.mttdu();
                    if (title.m_bLimitInsideGraphMargins)
                    {
                        var insideMargins = this.m_viewXY.mtxxm;
                        if (band.m_enumBinding == AxisBinding.YAxis)
                        {
                            mtuzw.mttdv(insideMargins);
                        } else
                        {
                            mtuzw.mttdv(new RectangleRD(rectAxisRateBandEdge.X, insideMargins.Y, rectAxisRateBandEdge.Width, insideMargins.Height));
                        }
                    }
                    else if (band.m_enumBinding == AxisBinding.XAxis)
                    {
                        mtuzw.mttdv(new RectangleRD(rectAxisRateBandEdge.X, 0F, rectAxisRateBandEdge.Width, mturb));
                    } else
                    {
                        mtuzw.mttdv(RectangleRD.Empty);
                    }
                    mtuzw.mttdr(tharf);
                    this.m_viewXY.mtxxg.AddRange(tharf);
                    mtuzw.mttdv(graphMargins);
                }

                // Once drawn and appended, the list's elements are disposed and the list is
                // emptied.
                ExtensionsClass.DisposeAllAndClear(tharf);
            }
        }
        
        /// <summary>
        /// Comparison function for sorting in ascending order.
        /// </summary>
        private static int mtvso(global::jjkuc x, global::jjkuc y)
        {
            // This is an ascending comparer on mtwua that fits List.Sort(Comparison). Equal keys
            // return 0, so it gives no tie order.
            if (x.mtwua < y.mtwua)
            {
                return -1;
            }
            else if (x.mtwua == y.mtwua)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Comparison function for sorting in descending order.
        /// </summary>
        private static int mtvsp(global::jjkuc x, global::jjkuc y)
        {
            // This mirrors mtvso with the sign reversed, so a larger mtwua sorts first.
            if (x.mtwua > y.mtwua)
            {
                return -1;
            }
            else if (x.mtwua == y.mtwua)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Draws the bar series according to the bar orientation.
        /// </summary>
        /// <param name="xAxis">The X Axis.</param>
        /// <param name="markerArea">The area in which the bars are drawn.</param>
        /// <param name="batchedTickBars">A Boolean value indicating if drawing is batched.</param>
        /// <param name="batchedDraws">The batched drawing object, which may be null.</param>
        private void mtvsq(AxisX xAxis, RectangleRD markerArea, bool batchedTickBars, global::jjkut batchedDraws = null)
        {
            // A null or empty bar series list draws nothing.
            if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1)
            {
                return;
            }

            // Horizontal bars go to mtvss and vertical bars to mtvsr; any other orientation value
            // draws nothing.
            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                mtvss(xAxis, markerArea, batchedTickBars, batchedDraws);
            }
            else if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                mtvsr(xAxis, markerArea, batchedTickBars, batchedDraws);
            }
        }

        /// <summary>
        /// Collects clip rectangles for one annotation and returns the object built from them by
        /// mudxp (3D) or mttdz, or null when none were collected. It also rewrites clipRectRD and
        /// sweepClipRD through ref for X-axis sweeping and for batched drawing.
        /// </summary>
        private global::jjksk mtvsk(int trackIndex, int amount, AnnotationXY annotationRef, global::jjkut batchedDraws, bool coversSweeping, ref RectangleRD clipRectRD, ref RectangleRD sweepClipRD, bool RenderingEngineType3D)
        {
            List<RectangleRD> clipRectRDs = new List<RectangleRD>(10);

            // These four rectangles cover the area around mtxxn. Example: mtxxn (50,30,400,300)
            // with mturc 500 and mturb 360 gives left (0,0,50,360), top (50,0,400,30), right
            // (450,0,50,360) and bottom (50,330,400,30).
            if (annotationRef.m_bLimitInsideGraphMargins)
            {
                RectangleRD clipRectLeft = new RectangleRD(0, 0, m_viewXY.mtxxn.Left, mturb);
                RectangleRD clipRectTop = new RectangleRD(m_viewXY.mtxxn.Left, 0, m_viewXY.mtxxn.Width, m_viewXY.mtxxn.Top);
                RectangleRD clipRectRight = new RectangleRD(m_viewXY.mtxxn.Right, 0, mturc - m_viewXY.mtxxn.Right, clipRectLeft.Height);
                RectangleRD clipRectBottom = new RectangleRD(m_viewXY.mtxxn.Left, m_viewXY.mtxxn.Bottom, clipRectTop.Width, mturb - m_viewXY.mtxxn.Bottom);
                clipRectRDs.AddRange(new RectangleRD[] { clipRectLeft, clipRectTop, clipRectRight, clipRectBottom });
            }

            if (annotationRef.mtwmv != null && (annotationRef.mtwmv.m_enumScrollMode == XAxisScrollMode.Sweeping))
            {
                // A single track (track 0 of 1) only widens clipRectRD to span 0..mturc
                // horizontally, leaving its Y and height unchanged.
                if (trackIndex == 0 && amount == 1)
                {
                    clipRectRD.X = 0;
                    clipRectRD.Width = mturc;
                }
                else if (annotationRef.m_bClipWhenXAxisSweeping)
                {
                    // When mudcp has no width, the parts of mtxxn left and right of mudcq are
                    // added. When mudcq has no width, the parts around mudcp are added. Otherwise
                    // one rectangle between the two areas is added, and which edges bound it
                    // depends on m_bReversed.
                    if (annotationRef.mtwmv.mudcp.Width <= 0)
                    {
                        RectangleRD clipRectLeft = new RectangleRD(m_viewXY.mtxxn.Left, m_viewXY.mtxxn.Top, annotationRef.mtwmv.mudcq.Left - m_viewXY.mtxxn.Left, m_viewXY.mtxxn.Height);
                        RectangleRD clipRectRight = new RectangleRD(annotationRef.mtwmv.mudcq.Right, clipRectLeft.Top, (m_viewXY.mtxxn.Right - annotationRef.mtwmv.mudcq.Right), clipRectLeft.Height);
                        clipRectRDs.Add(clipRectLeft);
                        clipRectRDs.Add(clipRectRight);
                    }
                    else if (annotationRef.mtwmv.mudcq.Width <= 0)
                    {
                        RectangleRD clipRectLeft = new RectangleRD(m_viewXY.mtxxn.Left, m_viewXY.mtxxn.Top, annotationRef.mtwmv.mudcp.Left - m_viewXY.mtxxn.Left, m_viewXY.mtxxn.Height);
                        RectangleRD clipRectRight = new RectangleRD(annotationRef.mtwmv.mudcp.Right, clipRectLeft.Top, (m_viewXY.mtxxn.Right - annotationRef.mtwmv.mudcp.Right), clipRectLeft.Height);
                        clipRectRDs.Add(clipRectLeft);
                        clipRectRDs.Add(clipRectRight);
                    }
                    else if (annotationRef.mtwmv.m_bReversed)
                    {
                        RectangleRD clipRectLeft = new RectangleRD(annotationRef.mtwmv.mudcp.Right, m_viewXY.mtxxn.Top, (annotationRef.mtwmv.mudcq.Left - annotationRef.mtwmv.mudcp.Right), m_viewXY.mtxxn.Height);
                        clipRectRDs.Add(clipRectLeft);
                    }
                    else
                    {
                        RectangleRD clipRectLeft = new RectangleRD(annotationRef.mtwmv.mudcq.Right, m_viewXY.mtxxn.Top, (annotationRef.mtwmv.mudcp.Left - annotationRef.mtwmv.mudcq.Right), m_viewXY.mtxxn.Height);
                        clipRectRDs.Add(clipRectLeft);
                    }
                }

                // With two tracks, each track's clipRectRD gets its own horizontal span from the
                // sweep areas, spans 0..mturb vertically, and is copied into sweepClipRD.
                if (amount == 2)
                {
                    bool xAxisReversed = annotationRef.mtwmv.m_bReversed;

                    if (trackIndex == 0)
                    {
                        if (xAxisReversed)
                        {
                            // For reversed track 0, the span runs from 0 to mudcq.Left when mudcp
                            // has width, and otherwise covers the whole mturc by mturb area.
                            if (0 < annotationRef.mtwmv.mudcp.Width)
                            {
                                clipRectRD.X = 0;
                                clipRectRD.Width = annotationRef.mtwmv.mudcq.Left;
                            }
                            else
                            {
                                clipRectRD = new RectangleRD(0, 0, mturc, mturb);
                            }
                        }
                        else
                        {
                            // For non-reversed track 0, the span runs from mudcq.Right to mturc
                            // only when both areas have width, and otherwise covers the whole
                            // area.
                            if ((0 < annotationRef.mtwmv.mudcp.Width) && (0 < annotationRef.mtwmv.mudcq.Width))
                            {
                                clipRectRD.X = annotationRef.mtwmv.mudcq.Right;
                                clipRectRD.Width = mturc - clipRectRD.X;
                            }
                            else
                            {
                                clipRectRD = new RectangleRD(0, 0, mturc, mturb);
                            }
                        }
                    }
                    else
                    {
                        if (xAxisReversed)
                        {
                            // Track 1 runs from mudcq.Left to mturc when reversed, and from 0 to
                            // mudcq.Right otherwise.
                            clipRectRD.X = annotationRef.mtwmv.mudcq.Left;
                            clipRectRD.Width = mturc - clipRectRD.X;
                        }
                        else
                        {
                            clipRectRD.X = 0;
                            clipRectRD.Width = annotationRef.mtwmv.mudcq.Right;
                        }
                    }

                    clipRectRD.Y = 0;
                    clipRectRD.Height = mturb;

                    sweepClipRD = clipRectRD;
                }
            }
            else
            {
                // Without sweeping, the batch's mtwyo replaces clipRectRD only for margin-limited
                // annotations, but sweepClipRD is set from clipRectRD either way.
                if (batchedDraws != null)
                {
                    if (annotationRef.m_bLimitInsideGraphMargins)
                    {
                        clipRectRD = batchedDraws.mtwyo;
                    }
                    sweepClipRD = clipRectRD;
                    if (coversSweeping)
                    {
                        // When coversSweeping is set, strips left and right of mtwyo are added.
                        clipRectRDs.Add(new RectangleRD(0, 0, batchedDraws.mtwyo.X, mturb));
                        clipRectRDs.Add(new RectangleRD(batchedDraws.mtwyo.Right, 0, mturc, mturb));
                    }
                }
            }

            if (0 < clipRectRDs.Count)
            {
                if (RenderingEngineType3D)
                {
                    // Every colour argument is white, with jjkmp.mtrbe and 0 for the remaining
                    // values. Only the target differs between the branches: m_rd for 3D and mtuzw
                    // otherwise.
                    return m_rd.mudxp(clipRectRDs.ToArray(), ColorRD.White, ColorRD.White, global::jjkmp.mtrbe, 0, ColorRD.White);
                }
                return mtuzw.mttdz(clipRectRDs.ToArray(), ColorRD.White, ColorRD.White, global::jjkmp.mtrbe, 0, ColorRD.White);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Draws on-chart text based on given bounds, angle, and text alignment.
        /// </summary>
        /// <param name="annotation">The annotation object.</param>
        /// <param name="location">The desired location of the annotation.</param>
        /// <param name="axisScalePoint">The anchor point of the text, as fractions of its size.</param>
        private void mtvsl(AnnotationBase annotation, PointFloat location, PointFloat axisScalePoint)
        {
            global::jjkol font = annotation.m_textStyle.mtsaa;

            // Truncated to whole pixels, this point is the pivot given to mucyq for rotated text.
            PointFloat origo = new PointFloat((int)location.X, (int)location.Y);

            AnnotationBase annotationBase = annotation;
            if (annotationBase == null)
            {
                throw new ArgumentException("annotation");
            }

            // mudpg(false) runs before the cached size mtsnr and the row data are read.
            annotationBase.mudpg(false);
            RectangleRD rect = annotation.mtsnr;
            // Moves from the anchor point to the text centre. Example: a 100x40 rect with anchor
            // (0,0) gives (50,20), so the centre is 50 right of and 20 below the location; anchor
            // (0.5,0.5) gives no shift.
            PointFloat axisScalePointDif = new PointFloat(rect.Width * (.5F - axisScalePoint.X), rect.Height * (.5F - axisScalePoint.Y));

            float locationX = origo.X + MathRoutines.RoundToInt(axisScalePointDif.X);
            float locationY = origo.Y + MathRoutines.RoundToInt(axisScalePointDif.Y);

            float halfOfRectWidth = rect.Width / 2F;
            // leftMost and rightMost are the block edges that Left and Right multi-line alignment
            // place each row against.
            float leftMost = locationX - halfOfRectWidth;
            float rightMost = locationX + halfOfRectWidth;

            PointFloat xyScale = new PointFloat(0.5F, 0.5F);
            float angle = MathUtil.DegreesToRadians((float)annotation.m_dAngle);

            RectangleRD stringBounds = new RectangleRD();
            // middleY starts at the block top, moves down half a row height for row 0, then a full
            // row height per row. Example: locationY 200, block height 60 and row height 20 give
            // centres 180, 200 and 220.
            float middleY = locationY - (rect.Height / 2F);
            // With no rows, nothing is drawn and nothing is added to mudns.
            if (0 < annotationBase.m_iRowCount)
            {
                stringBounds.Height = annotationBase.m_fRowHeight;
                // The shadow pass runs over all rows first and the text pass second; middleY is
                // reset between them so both passes use the same row centres.
                if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                {
                    for (int i = 0; i < annotationBase.m_iRowCount; i++)
                    {
                        string rowString = annotationBase.m_sRowStrings[i];
                        stringBounds.Width = annotationBase.m_fRowWidths[i];
                        if (i == 0)
                        {
                            middleY += (stringBounds.Height / 2F);
                        }

                        float middleX;
                        if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            // Example: leftMost 150 and a 40-pixel row give a row centre at 170.
                            // Right alignment mirrors this from rightMost.
                            middleX = leftMost + stringBounds.Width / 2.0F;
                        }
                        else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            middleX = rightMost - stringBounds.Width / 2.0F;
                        }
                        else
                        {
                            middleX = locationX; // middle is the default
                        }
                        PointFloat middle = new PointFloat(middleX, middleY);
                        middleY += stringBounds.Height;

                        // Empty or whitespace rows draw nothing but still advance middleY, so they
                        // keep their space.
                        if (!String.IsNullOrWhiteSpace(rowString))
                        {
                            // Only for angles that are not whole turns is mucyq given the pivot
                            // and the angle in radians, and it updates middle by ref.
                            if ((annotation.m_dAngle % 360) != 0)
                            {
                                AxisRoundBase.mucyq(new PointFloat(origo.X, origo.Y), ref middle, angle);
                            }

                            if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                            {
                                TextShadow shadow = annotation.m_textStyle.m_shadow;
                                if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                {
                                    // A drop shadow is one copy of the row moved by the shadow
                                    // offset and drawn in the shadow's mtsnw colour.
                                    PointFloat location1 = new PointFloat(middle.X + shadow.m_offset.m_iX, middle.Y + shadow.m_offset.m_iY);
                                    RectangleRD locationRect = new RectangleRD(stringBounds.X, stringBounds.Y, stringBounds.Width, stringBounds.Height);

                                    // With layer grouping, a jjkoa element using the central
                                    // xyScale is stored in annotation.mudns instead of being drawn
                                    // now through m_rd.mttdt.
                                    if (annotation.m_bLayerGrouping)
                                    {
                                        global::jjkoa location2 = new global::jjkoa(annotation, null, rowString, location1, font, annotation.m_textStyle.m_shadow.mtsnw, global::jjkmq.mtsix, global::jjkmq.mtsix, annotation.m_dAngle, ref locationRect);
                                        location2.mtsod = xyScale;
                                        annotation.mudns.Add(location2);
                                    }
                                    else
                                    {
                                        m_rd.mttdt(rowString, location1, xyScale, font, annotation.m_textStyle.m_shadow.mtsnw, annotation.m_dAngle, ref locationRect);
                                    }
                                }
                                else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                {
                                    // These pairs step to the eight pixels around the centre, so
                                    // high-contrast text gets eight one-pixel copies in the mtxcl
                                    // colour.
                                    int[] offsetX = { 1, 1, 1, 0, -1, -1, -1, 0 };
                                    int[] offsetY = { -1, 0, 1, 1, 1, 0, -1, -1 };

                                    for (int j = 0; j < 8; j++)
                                    {
                                        // A fresh rectangle is made for each copy because it is
                                        // passed by ref and may be written by the callee.
                                        RectangleRD locationRect = new RectangleRD(stringBounds.X, stringBounds.Y, stringBounds.Width, stringBounds.Height);
                                        PointFloat location1 = new PointFloat(middle.X + offsetX[j], middle.Y + offsetY[j]);

                                        if (annotation.m_bLayerGrouping)
                                        {
                                            global::jjkoa location2 = new global::jjkoa(annotation, null, rowString, location1, font, annotation.m_textStyle.m_shadow.mtxcl, global::jjkmq.mtsix, global::jjkmq.mtsix, annotation.m_dAngle, ref locationRect);
                                            location2.mtsod = xyScale;
                                            annotation.mudns.Add(location2);
                                        }
                                        else
                                        {
                                            m_rd.mttdt(rowString, location1, xyScale, font, annotation.m_textStyle.m_shadow.mtxcl, annotation.m_dAngle, ref locationRect);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // This resets middleY to the block top so the text pass starts at the same
                    // first row as the shadow pass.
                    middleY = locationY - (rect.Height / 2F);
                }
                // In the text pass, the rows are placed and rotated just as in the shadow pass and
                // drawn in the text style's mtsnw colour.
                for (int i = 0; i < annotationBase.m_iRowCount; i++)
                {
                    string rowString = annotationBase.m_sRowStrings[i];
                    stringBounds.Width = annotationBase.m_fRowWidths[i];
                    if (i == 0)
                    {
                        middleY += (stringBounds.Height / 2F);
                    }

                    float middleX;
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        middleX = leftMost + stringBounds.Width / 2.0F;
                    } else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        middleX = rightMost - stringBounds.Width / 2.0F;
                    }
                    else
                    {
                        middleX = locationX; // middle is the default
                    }

                    PointFloat middle = new PointFloat(middleX, middleY);
                    middleY += stringBounds.Height;

                    if (!String.IsNullOrWhiteSpace(rowString))
                    {
                        if ((annotation.m_dAngle % 360) != 0)
                        {
                            AxisRoundBase.mucyq(new PointFloat(origo.X, origo.Y), ref middle, angle);
                        }

                        if (annotation.m_bLayerGrouping)
                        {
                            // stringBounds is passed by ref and reused for every row; only its
                            // Width is reset each time.
                            global::jjkoa location2 = new global::jjkoa(annotation, null, rowString, middle, font, annotation.m_textStyle.mtsnw, global::jjkmq.mtsix, global::jjkmq.mtsix, annotation.m_dAngle, ref stringBounds);
                            location2.mtsod = xyScale;
                            annotation.mudns.Add(location2);
                        }
                        else
                        {
                            m_rd.mttdt(rowString, middle, xyScale, font, annotation.m_textStyle.mtsnw, annotation.m_dAngle, ref stringBounds);
                        }
                    }
                }
            }
        }

    }
}
