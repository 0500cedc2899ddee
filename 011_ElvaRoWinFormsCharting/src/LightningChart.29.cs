/*
 * Renders chart-level event markers, series event markers and legend boxes for the XY view. qbuhg
 * and qbuhh each walk their markers, compute a screen point and pass it to LC_Point. LC_Point
 * builds or reuses the marker's cached shape and draws it straight away. Label text commands are
 * only appended to the caller's list. Callers keep one list per clipping mode, hand each non-empty
 * list to m_rd.mcriv after the loop, and always return m_rd.mcroc to the full draw rectangle
 * afterwards. LC_Point stores bounding rectangles per pass (nvkmw for other passes, nvkmx for pass
 * 1), and callers copy their X/Y into nvkmy/nvkmz.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.EventMarkers;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        #region Rendering
        /// <summary>
        /// Draws the view's chart event markers that belong to the given X axis, or that are not
        /// bound to any axis. XrangeStart/XrangeEnd are the axis range used to map a marker's X
        /// value to pixels. pass chooses which bounding rectangle LC_Point records. shadowShape,
        /// when given, limits when pass-0 bounds are stored.
        /// </summary>
        private void qbuhg(
                                                AxisX AxisX, double XrangeStart, double XrangeEnd, int pass, tcxab shadowShape = null)
        {
            // With no markers there is nothing to draw, and m_rd is left untouched.
            if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1) { return; }

            float fX, fY;

            // Text commands are grouped by clipping mode. PC gets markers clipped neither to the
            // graph nor to the X range. PCClipInsideGraph gets graph-clipped markers. p5 gets
            // markers clipped only to the X range. Each list is flushed below under its matching
            // rectangle.
            List<tcwui> PC = new List<tcwui>();
            List<tcwui> PCClipInsideGraph = new List<tcwui>();
            List<tcwui> p5 = new List<tcwui>(9);

            // The full rectangle is captured once so that every temporary mcroc call can be
            // undone. rdRectCandidate is derived from the view's nvjlz and this full rectangle by
            // jowiq.
            RectangleRD fullDrawRectangle = m_rd.mcrjw();
            RectangleRD rdRectCandidate = RectangleRD.jowiq(m_viewXY.nvjlz, fullDrawRectangle);

            if (m_viewXY.m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker i in m_viewXY.m_listChartEventMarkers ?? tcwyt<ChartEventMarker>.nknce)
                {
                    // A bound marker that has no nvjfz yet is initialised against the view first,
                    // so the axis comparison below sees an assigned axis.
                    if (i.nvjfz == null && i.m_bBindToXAxis)
                    {
                        i.ysrit(m_viewXY);
                    }


                    if (!i.m_bVisible) { continue; }
                    if (i.m_bBindToXAxis)
                    {
                        // A marker bound to another X axis is skipped, because that axis's own
                        // call draws it. It is also skipped when AxisX.ctlnn rejects its X value
                        // under its m_bClipInsideXRange setting.
                        if (i.nvjfz != AxisX) { continue; }
                        if (!ElvaRo.WinForms.Charting.Axes.AxisX.ctlnn(AxisX, 0, i.m_dXValue, i.m_bClipInsideXRange)) { continue; }

                        fX = AxisX.ctlml(i.m_dXValue, XrangeStart, XrangeEnd);
                    }
                    else
                    {
                        // An unbound marker starts at X 0. Its real X comes from its stored fields
                        // when nvjfy is set, and otherwise 0 is what gets converted through ctlmm
                        // below.
                        fX = 0;
                    }
                    // Example with oapch = 400, m_iMarginTop = 40 and m_iMarginBottom = 60. Top
                    // gives 0, GraphTop 40, GraphBottom 340 and Bottom 400. GraphCenter and any
                    // unlisted value give (400 - 60 + 40) / 2 = 190, the midpoint of 40 and 340.
                    switch (i.m_enumVertPosition)
                    {
                        case ChartEventMarkerVerticalPosition.Top:       fY =                                              0; break;
                        case ChartEventMarkerVerticalPosition.GraphTop:  fY =                           m_viewXY.m_iMarginTop; break;
                        case ChartEventMarkerVerticalPosition.GraphCenter: fY = ((oapch                          - 
                                                                    m_viewXY.m_iMarginBottom + 
                                                                    m_viewXY.m_iMarginTop) / 2f); break;
                        case ChartEventMarkerVerticalPosition.GraphBottom: fY = oapch - m_viewXY.m_iMarginBottom; break;
                        case ChartEventMarkerVerticalPosition.Bottom:    fY =                           oapch; break;

                        default: fY = ((oapch                                    - 
                                        m_viewXY.m_iMarginBottom + 
                                        m_viewXY.m_iMarginTop) / 2f); break;
                    }

                    // When nvjfy is set, the position comes from stored fields instead of the X
                    // value and vertical position. Because the offset subtracted here is added
                    // back at the end, the net X is ctlmj(nvjfx.X) for bound markers and nvjfm +
                    // nvjfo + nvjts otherwise. The net Y is nvjfn + nvjfp + nvjtt.
                    if (i.nvjfy)
                    {
                        if (i.m_bBindToXAxis)
                        {
                            fX = AxisX.ctlmj(i.nvjfx.X, false, null) -
                                 i.m_offset.m_iX;
                        }
                        else
                        {
                            fX = i.nvjfm +
                                 i.nvjfo -
                                 i.m_offset.m_iX +
                                 i.nvjts;
                        }
                        fY = i.nvjfn +
                             i.nvjfp -
                             i.m_offset.m_iY +
                             i.nvjtt;
                    }
                    else
                    {
                        double xC, yC;
                        // Without nvjfy, the pixel point is converted back to axis values and
                        // stored in nvjfx. The code falls back to the first X axis, and to the
                        // first Y axis when the marker has no nvjga.
                        var ax = AxisX ?? (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null);
                        var ay = i.nvjga ?? (m_viewXY.m_listYAxes != null ? 
                                               m_viewXY.m_listYAxes[0] : null);
                        ax.ctlmm((int)fX + 
                                             i.nvjts,
                                             out xC,
                                             i.m_bClipInsideGraph);
                        ay.umqdy(fY,
                                             out yC);
                        i.nvjfx = new PointDouble2D(xC, yC);
                    }

                    // The user offset is applied last, so it shifts the drawn point in both
                    // branches. In the nvjfy branch it only cancels the subtraction made above.
                    fX += i.m_offset.m_iX;
                    fY += i.m_offset.m_iY;


                    // The rectangle set through mcroc while LC_Point runs matches the list the
                    // marker's commands go into. The full rectangle is then restored before the
                    // next marker.
                    if (i.m_bClipInsideGraph)
                    {
                        m_rd.mcroc(rdRectCandidate);
                        // LC_Point's clip argument is true whenever either clipping flag is set.
                        // Only PC markers get its horizontal margin test skipped.
                        LC_Point<PointShapeStyle>(fX, fY, i, pass, ref PCClipInsideGraph, i.m_bClipInsideXRange || i.m_bClipInsideGraph, false, shadowShape);
                        m_rd.mcroc(fullDrawRectangle);
                    }
                    else
                    if (!i.m_bClipInsideXRange)
                    {

                        m_rd.mcroc(RectangleRD.Empty);
                        LC_Point<PointShapeStyle>(fX, fY, i, pass, ref PC, i.m_bClipInsideXRange || i.m_bClipInsideGraph, false, shadowShape);

                        m_rd.mcroc(fullDrawRectangle);
                    }
                    else
                    {
                        m_rd.mcroc(fullDrawRectangle);
                        LC_Point<PointShapeStyle>(fX, fY, i, pass, ref p5, i.m_bClipInsideXRange || i.m_bClipInsideGraph, false, shadowShape);
                    }

                    // The X/Y of the bounding rectangle for this pass are copied into nvkmy/nvkmz.
                    // If LC_Point returned early, the rectangle from an earlier frame is copied
                    // instead.
                    if (pass == 0)
                    {
                        i.nvkmy = (int)i.nvkmw.X;
                        i.nvkmz = (int)i.nvkmw.Y;
                    }
                    else
                    {
                        i.nvkmy = (int)i.nvkmx.X;
                        i.nvkmz = (int)i.nvkmx.Y;
                    }




                }
            }
            // The lists are flushed in the order PC, p5, PCClipInsideGraph, each under the
            // rectangle it was built for. The full rectangle is back in place at the end.
            if (0 < PC.Count)
            {
                m_rd.mcroc(RectangleRD.Empty);
                m_rd.mcriv(PC, false);
                m_rd.mcroc(fullDrawRectangle);
            }
            if (0 < p5.Count)
            {
                m_rd.mcroc(fullDrawRectangle);
                m_rd.mcriv(p5, false) ;
            }
            if (0 < PCClipInsideGraph.Count)
            {
                m_rd.mcroc(rdRectCandidate);
                m_rd.mcriv(PCClipInsideGraph, false);
                m_rd.mcroc(fullDrawRectangle);
            }
            
        }

        /// <summary>
        /// Draws the event markers of one XY series. It validates the series' axes, picks the
        /// marker list and a data resolver by series type, and lets each marker compute its own
        /// point(s) through rspvu. The points are then drawn with LC_Point. MarkersPass selects the
        /// bounding rectangle recorded, and seriesPass is only forwarded to rspvu.
        /// </summary>
        private void qbuhh(
            double XrangeStart, double XrangeEnd, SeriesBaseXY series, int MarkersPass, int seriesPass)
        {
            #region Validate
            // The series is initialised against the view when fofpu reports it is not. This
            // happens before the axis checks, so those checks see its current axes.
            if (!series.fofpu(m_viewXY))
            {
                series.ysrit(m_viewXY);
            }
            // An invalid axis index for the series is fatal for this draw: a ChartException is
            // thrown and no marker is drawn.
            if (!m_viewXY.rovpr(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(41429), false);
            }
            if (!m_viewXY.rovps(series))
            {
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(41580), false);
            }

            // Without both a Y axis (nvjga) and an X axis (nvjfz), the series' markers are
            // silently skipped.
            if (series.nvjga == null || series.nvjfz == null) { return; }
            #endregion

            #region Init
            // The Y axis's graph segment bounds are handed to every rspvu call, so markers are
            // positioned within that segment.
            float segmentTop, segmentHeight; series.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            bool invalidResolverData = false;
            bool notTrackable = false;
            List<tcwui> unclippedCommands = new List<tcwui>();
            List<tcwui> clippedCommands = new List<tcwui>();
            IList<SeriesEventMarker> markers = new List<SeriesEventMarker>();
            kerxa resolver = null;
            var isSampleDataResolverInUse = false;
            PointLineSeriesBase plbs;
            
            
            
            // Only point-line, block and stock series supply markers. Any other series keeps the
            // empty list and draws nothing. For point-line series, HighLowSeriesBase is tested
            // before ProgressiveSingleLineSeriesBase, and other subtypes get no resolver, so null
            // is passed to rspvu.
            if (series is PointLineSeriesBase)
            {
                plbs = series as PointLineSeriesBase;
                if (plbs.m_listSeriesEventMarkers != null)
                    markers = plbs.m_listSeriesEventMarkers ?? tcwyt<SeriesEventMarker>.nknce;

                if (series is HighLowSeriesBase)
                {
                    resolver = new kerxa((series as HighLowSeriesBase).bdplc);
                } else if (series is ProgressiveSingleLineSeriesBase)
                {
                    resolver = new kerxa((series as ProgressiveSingleLineSeriesBase).dmhem);
                }

                isSampleDataResolverInUse = plbs.nvjwv;
            }
            else if (series is BlockSeriesBase)
            {
                var bs = series as BlockSeriesBase;
                if (bs.m_listSeriesEventMarkers != null)
                    markers = bs.m_listSeriesEventMarkers ?? tcwyt<SeriesEventMarker>.nknce;

                if (bs is SampleDataBlockSeries || bs is LiteLineSeries)
                {
                    resolver = new kerxa(bs.wiucz);
                } else if (bs is LiteFreeformLineSeries)
                {
                    resolver = new kerxa(bs.wiucz);
                }

                isSampleDataResolverInUse = bs.nvjwv;
            } else if (series is StockSeries)
            {
                var ss = series as StockSeries;
                if (ss.m_listSeriesEventMarkers != null)
                    markers = ss.m_listSeriesEventMarkers ?? tcwyt<SeriesEventMarker>.nknce;

                resolver = new kerxa(ss.dlkma);
            }

            #endregion


            if (0 < markers.Count)
            {

                RectangleRD fullDrawRectangle = m_rd.mcrjw();
                // The horizontal graph area comes from the control width minus two margins. For
                // example, oapci = 800, oapjn = 50 and oapjp = 30 give width 720, left 50 and
                // right 770. qbtyr may adjust these before use.
                int graphWidth = oapci - oapjn - oapjp;
                float graphLeft = oapjn;
                float graphRight = oapci - oapjp;

                AxisX xAxis = null;
                double xRangeA = 0, xRangeB = 0, xRangeC = 0;
                // xAxis starts null and series.nvjfz was checked non-null above, so qbtyr always
                // runs here. It supplies xAxis and xRangeC, and may update the graph bounds and
                // xRangeA/xRangeB.
                if (series.nvjfz != xAxis)
                {
                    qbtyr(series, XrangeStart, XrangeEnd, MarkersPass, ref graphWidth, ref graphLeft, ref graphRight, out xAxis, ref xRangeA, ref xRangeB, out xRangeC);
                }
                foreach (var marker in markers)
                {
                    if (marker != null)
                    {
                        bool hasSecondPoint = false;
                        // Every marker is re-initialised against its series on each call before
                        // rspvu is asked for its coordinates.
                        marker.ysrit(series);
                        float fX, fY, fY2;

                        // rspvu returns false for markers that cannot be placed, and those are
                        // skipped. Problems it finds only set invalidResolverData/notTrackable,
                        // which are reported once after the loop.
                        if (marker.rspvu(
                                           resolver, m_viewXY, series,
                                           xAxis, XrangeStart, XrangeEnd,
                                           MarkersPass, seriesPass,
                                           graphWidth, graphLeft, graphRight, segmentTop, segmentHeight,
                                           xRangeC, xRangeA, xRangeB, isSampleDataResolverInUse,
                                           ref invalidResolverData, ref notTrackable, out hasSecondPoint,
                                           out fX, out fY, out fY2)
                        )
                        {
                            if (!marker.m_bClipInsideGraph)
                            {
                                m_rd.mcroc(RectangleRD.Empty);
                                LC_Point<SeriesMarkerPointShapeStyle>(fX, fY, marker, MarkersPass, ref unclippedCommands, marker.m_bClipInsideGraph, false, null);
                                // A second point shares the first point's X and only uses fY2 as
                                // its Y, so both shapes land in the same command list.
                                if (hasSecondPoint)
                                {
                                    LC_Point<SeriesMarkerPointShapeStyle>(fX, fY2, marker, MarkersPass, ref unclippedCommands, marker.m_bClipInsideGraph, false, null);
                                }

                            }
                            else
                            {
                                m_rd.mcroc(fullDrawRectangle);
                                LC_Point<SeriesMarkerPointShapeStyle>(fX, fY, marker, MarkersPass, ref clippedCommands, marker.m_bClipInsideGraph, false, null);
                                if (hasSecondPoint)
                                {
                                    LC_Point<SeriesMarkerPointShapeStyle>(fX, fY2, marker, MarkersPass, ref clippedCommands, marker.m_bClipInsideGraph, false, null);
                                }
                            }

                            // As with chart markers, nvkmy/nvkmz mirror the rectangle LC_Point
                            // recorded for the current pass.
                            if (MarkersPass == 0)
                            {
                                marker.nvkmy = (int)marker.nvkmw.X;
                                marker.nvkmz = (int)marker.nvkmw.Y;
                            }
                            else
                            {
                                marker.nvkmy = (int)marker.nvkmx.X;
                                marker.nvkmz = (int)marker.nvkmx.Y;
                            }
                        }


                    }
                }

                // Each list is handed to mcriv under its rectangle, and then every command in it
                // is disposed. The lists are local and are not used again after disposal.
                if (0 < unclippedCommands.Count)
                {
                    m_rd.mcroc(RectangleRD.Empty);
                    m_rd.mcriv(unclippedCommands, false);
                    foreach (var p in unclippedCommands)
                    {
                        p.Dispose();
                    }
                }

                if (0 < clippedCommands.Count)
                {
                    m_rd.mcroc(fullDrawRectangle);
                    m_rd.mcriv(clippedCommands, false);
                    foreach (var p in clippedCommands)
                    {
                        p.Dispose();
                    }
                }

                m_rd.mcroc(fullDrawRectangle);
                // Each condition produces at most one information message per call, no matter how
                // many markers raised it.
                if (invalidResolverData)
                {
                    qbtwo(MessageSeverity.Information, MessageType.InvalidSeriesResolverDataWithSeriesEventMarker, this, tcxcn.pwimw(41605), "", false, null);
                }
                if (notTrackable)
                {
                    qbtwo(MessageSeverity.Information, MessageType.SeriesIsNotTrackable, this, tcxcn.pwimw(41876), "", false, null);
                }
            }
        }

        /// <summary>
        /// Draws one marker at the given pixel point and records its bounds. It also appends its
        /// label text commands (and any label shadow) to list. clip enables the horizontal margin
        /// test. clipYType is only forwarded to the label background call. The marker's cached
        /// shape nvjke is reused unless its position or descriptor changed.
        /// </summary>
        private void LC_Point<d>(float XCoord, float YCoord, EventMarkerCommonBase<d> marker, int pass, ref List<tcwui> list, bool clip, bool clipYType, tcxab shadowShape = null) where d : ChartNode
        {
            // When ChartTools.cyjek flags either coordinate, nothing is drawn or recorded, and the
            // callers then copy bounds stored earlier.
            if (ChartTools.cyjek(XCoord) ||
                ChartTools.cyjek(YCoord)) { return; }
            var style = marker.yinxx;

            float fTextHeight = (float)style.qmgvh;
            m_rd.mcrjl(style.qmgvg);
            
            Shape shape = style.qmgva;
            float fadd;
            RectangleRD rdBounds;
            // Only the horizontal extent is tested, using half the marker width qmgum. With qmgum
            // = 10 and m_iMarginLeft = 50, X = 46 passes (46 + 5 ≥ 50), but X = 44 does not. A
            // failing marker is not drawn, yet its bounds and label are still processed below.
            if (!clip || (XCoord + style.qmgum / 2d >= m_viewXY.m_iMarginLeft &&
                          XCoord - style.qmgum / 2d <= oapci - m_viewXY.m_iMarginRight))
            {
                if (shape == Shape.Bitmap)
                {
                    // A bitmap shape needs a resource handle in yinxy. It is created from
                    // qmgvb/qmgvc when the handle is negative or mcrla returns true for it, and
                    // only if qmgvb is set.
                    if (marker.yinxy < 0 || m_rd.mcrla(marker.yinxy))
                    {
                        if (style.qmgvb != null)
                        {
                            marker.yinxy = m_rd.mcrhi(
                                                                style.qmgvb,
                                                                style.qmgvc);
                        }
                    }
                }
                int pointX = MathRoutines.RoundToInt(XCoord);
                int pointY = MathRoutines.RoundToInt(YCoord);

                // For a highlighted marker the style colours are temporarily blended, the shape is
                // rebuilt and drawn, and then the original colours are put back.
                if (marker.IsHighlighted())
                {
                    ColorRD hover1stFill = style.qmguo;
                    ColorRD hover2ndFill = style.qmgup;
                    ColorRD hoverBSCol   = style.qmguq;
                    ColorRD hoverLSCol   = style.qmguy;
                    ColorRD labelBack    = style.qmgvd;

                    ColorRD hoverColor = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
                    // Blink mode uses oapbn as the hover colour instead of the default highlight
                    // gradient, and counts each such draw in oapcf.
                    if (marker.m_mouseHighlight == Highlight.Blink)
                    {
                        oapcf++;
                        hoverColor = oapbn;
                    }

                    // Each of the five colours is mixed with the hover colour through vhurk with
                    // 50 as its amount. The originals were saved above so they can be restored.
                    style.qmguo = style.qmguo.vhurk(hoverColor, 50d);
                    style.qmgup = style.qmgup.vhurk(hoverColor, 50d);
                    style.qmguq = style.qmguq.vhurk(hoverColor, 50d);
                    style.qmguy = style.qmguy.vhurk(hoverColor, 50d);
                    style.qmgvd = style.qmgvd.vhurk(hoverColor, 50d);

                    tcwus dg = tcwxo.hqdrt(
                                                                  style,
                                                                  (tcwtb)shape,
                                                                  marker.yinxy);
                    m_rd.mcrko(ref marker.nvjke, pointX, pointY, dg);

                    marker.nvknb = pointX;
                    marker.nvknc = pointY;
                    if (marker is SeriesEventMarker)
                    {
                        DrawSeriesEventMarkerLine((marker as SeriesEventMarker), style, marker.nvjga, pointX);
                    }

                    if (marker.nvjke != null)
                    {

                        // For bitmap shapes, sampler stage 0 is switched to linear min/mag
                        // filtering with no mip filtering before the cached shape is drawn.
                        if (style.qmgva == Shape.Bitmap)
                        {
                            m_rd.mcrop(
                                                                0,
                                                                SamplerState.MinFilter,
                                                                TextureFilter.Linear);
                            m_rd.mcrop(
                                                                0,
                                                                SamplerState.MagFilter,
                                                                TextureFilter.Linear);
                            m_rd.mcrop(
                                                                0,
                                                                SamplerState.MipFilter,
                                                                TextureFilter.None);

                        }

                        m_rd.mcrje(marker.nvjke);
                    }

                    // After drawing, the style is restored and nvjke is rebuilt from the original
                    // colours. This stops the highlighted look from persisting in the cache, while
                    // nvkna keeps its earlier value.
                    style.qmguo = hover1stFill;
                    style.qmgup = hover2ndFill;
                    style.qmguq = hoverBSCol;
                    style.qmguy = hoverLSCol;
                    style.qmgvd = labelBack;

                    dg.nqmct = hover1stFill.vhurj();
                    dg.nqmcu = hover2ndFill.vhurj();
                    dg.nqmcv = hoverBSCol.vhurj();
                    dg.nqmcz = hoverLSCol.vhurj();
                    dg.nqmdb = labelBack.vhurj();

                    m_rd.mcrko(ref marker.nvjke, pointX, pointY, dg);
                }
                else
                {

                    // The shape is only rebuilt when there is none, nvjke.rrjee is set, or the
                    // rounded point moved since the last draw. Otherwise the cached nvjke is drawn
                    // as is.
                    if (marker.nvjke == null || marker.nvjke.rrjee || marker.nvknb != pointX || marker.nvknc != pointY)
                    {
                        tcwus dgb = tcwxo.hqdrt(
                                                                        style,
                                                                        (tcwtb)shape,
                                                                        marker.yinxy);

                        // When gdwju returns true for the previously stored descriptor and a shape
                        // exists, the new descriptor is flagged with nqmdl and given the old
                        // position. Otherwise it gets the new point.
                        if (dgb.gdwju(marker.nvkna) && marker.nvjke != null)
                        {
                            dgb.nqmdl = true;
                            dgb.nqmdd.X = marker.nvknb;
                            dgb.nqmdd.Y = marker.nvknc;

                        }
                        else
                        {
                            dgb.nqmdd.X = pointX;
                            dgb.nqmdd.Y = pointY;

                        }

                        m_rd.mcrko(
                                                                ref marker.nvjke,
                                                                pointX,
                                                                pointY,
                                                                dgb);

                        // The new position and descriptor are stored, with the descriptor's nqmdd
                        // set to the current point, so the next call's comparison starts from this
                        // draw.
                        marker.nvknb = pointX;
                        marker.nvknc = pointY;

                        marker.nvkna = dgb;
                        marker.nvkna.nqmdd.X = pointX;
                        marker.nvkna.nqmdd.Y = pointY;
                    }

                    if (marker is SeriesEventMarker)
                    {
                        DrawSeriesEventMarkerLine((marker as SeriesEventMarker), style, marker.nvjga, pointX);
                    }

                    if (marker.nvjke != null)
                    {
                        if (style.qmgva == Shape.Bitmap)
                        {
                            m_rd.mcrop(
                                                                0,
                                                                SamplerState.MinFilter,
                                                                TextureFilter.Linear);
                            m_rd.mcrop(
                                                                0,
                                                                SamplerState.MagFilter,
                                                                TextureFilter.Linear);
                            m_rd.mcrop(
                                                                0,
                                                                SamplerState.MipFilter,
                                                                TextureFilter.None);
                        }

                        m_rd.mcrje(marker.nvjke);
                        // Only on this branch, after a bitmap shape is drawn, mcros(0, -1) is
                        // called for stage 0.
                        if (style.qmgva == Shape.Bitmap)
                        {
                            m_rd.mcros(0, -1);
                        }
                    }


                }
            }

            // Bounds are the marker size plus qmgux padding on every side, and flag shapes are
            // shifted. Example: qmgum = 20, qmgun = 10, text height 12, padding 2, point (100,
            // 200). Then d7 = 16 and dx = -5. A flag gives (104, 188, 24, 14), and other shapes
            // give (88, 193, 24, 14).
            var dx = -(int)(style.qmgun / 2d);
            var d7 = (int)(style.qmgum / 2d + fTextHeight / 2d);

            fadd = (float)style.qmgux;
            if (style.qmgva == Shape.Flag || style.qmgva == Shape.FlagLightning)
            {
                rdBounds = new RectangleRD(
                                                    (float)(XCoord + d7 - 
                                                        (style.qmgum / 2d) - fadd),
                                                    (float)(YCoord + dx - 
                                                        (style.qmgun / 2d) - fadd),
                                                    (float)((style.qmgum) + 2d * fadd),
                                                    (float)((style.qmgun) + 2d * fadd));
            }
            else
            {
                rdBounds = new RectangleRD(
                                                    (float)(XCoord - 
                                                        (style.qmgum / 2d) - fadd),
                                                    (float)(YCoord - 
                                                        (style.qmgun / 2d) - fadd),
                                                    (float)((style.qmgum) + 2d * fadd),
                                                    (float)((style.qmgun) + 2d * fadd));
                
                
            }
            // Pass 1 always stores nvkmx. For other passes, nvkmw is stored unconditionally
            // without a shadowShape. With one, it is stored only when jowip accepts the shadow's
            // esqoo rectangle, and is otherwise left unchanged.
            if (pass == 1)
            {
                marker.nvkmx = rdBounds;
            }
            else
            if (shadowShape != null)
            {
                if (rdBounds.jowip(shadowShape.esqoo))
                {
                    marker.nvkmw = rdBounds;
                }
            }
            else
            {
                marker.nvkmw = rdBounds;
            }

            var label = marker.m_label;
            if (label != null && label.m_bVisible)
            {

                var va1 = Alignment.Center;
                var va2 = Alignment.Near;

                float textX = XCoord;
                float textY = YCoord;
                float fDistance = label.m_iDistance;

                // The vertical alignment moves the text anchor half the marker height plus
                // m_iDistance above (Top) or below (Bottom) the point, truncated to whole pixels.
                // Center keeps the point's Y.
                if (label.m_enumVertAlign == AlignmentVertical.Bottom)
                {
                    va1 = Alignment.Far;
                    textY = (int)(YCoord + style.qmgun / 2d + fDistance);
                }
                else
                if (label.m_enumVertAlign == AlignmentVertical.Center)
                {
                    va1 = Alignment.Center;
                }
                else
                if (label.m_enumVertAlign == AlignmentVertical.Top)
                {
                    va1 = Alignment.Near;
                    textY = (int)(YCoord - style.qmgun / 2d - fDistance);
                }

                // The horizontal alignment works the same way with half the marker width: Left
                // moves the anchor left and uses Near, Right moves it right and uses Far. Center
                // keeps X.
                if (label.m_enumHorizAlign == AlignmentHorizontal.Left)
                {
                    va2 = Alignment.Near;
                    textX = (int)(XCoord - style.qmgum / 2d - fDistance);
                }
                else
                if (label.m_enumHorizAlign == AlignmentHorizontal.Center)
                {
                    va2 = Alignment.Center;
                }
                else
                if (label.m_enumHorizAlign == AlignmentHorizontal.Right)
                {
                    va2 = Alignment.Far;
                    textX = (int)(XCoord + style.qmgum / 2d + fDistance);
                }

                // Flag shapes move the label by the same dx/d7 used for their bounds, so the text
                // follows the shifted flag body.
                if (shape == Shape.Flag || shape == Shape.FlagLightning)
                {
                    dx = -(int)(style.qmgun / 2d);
                    d7 = (int)(style.qmgum / 2d + fTextHeight / 2d);

                    textY = textY + dx;
                    textX = textX + d7;
                }
                
                // va2 (horizontal) is passed before va1 (vertical). The command holds the label's
                // cached size field by reference.
                tcwui textVbuf = new tcwui(
                                                            marker,
                                                            null,
                                                            label.m_strTitleText,
                                                            new PointFloat(
                                                                            textX,
                                                                            textY),
                                                            label.nvjet, label.nvjes,
                                                            (tcwsy)va2,
                                                            (tcwsy)va1,
                                                            label.m_dAngle,
                                                            ref label.nvjtv);

                // Shadow commands are added before the text command, so they come earlier in the
                // list the caller hands to mcriv.
                if (label.m_shadow != null)
                {
                    list.AddRange(label.m_shadow.ufraw(textVbuf));
                }

                list.Add(textVbuf);

                // The label's text size is measured with oapfv only while its cached nvjtv is
                // still Empty. Later draws reuse the cached size.
                if (label.nvjtv == RectangleRD.Empty)
                {
                    label.nvjtv = oapfv((label.m_strTitleText), label.nvjet);
                }
                textVbuf.fppvw = label.nvjtv;
                PointFloat textCenter = qbtxw(textVbuf, oapfv);

                // The background rectangle has the measured text size centred on the text centre
                // that qbtxw computes for the command.
                RectangleRD rd4 = new RectangleRD(
                                                    textCenter.X - label.nvjtv.Width / 2f,
                                                    textCenter.Y - label.nvjtv.Height / 2f,
                                                    label.nvjtv.Width,
                                                    label.nvjtv.Height);

                // The label background and border are issued here, before the caller passes list,
                // which holds the text, to mcriv. The rectangle is rotated by m_dAngle about its
                // centre point (0.5, 0.5).
                qbuej(rd4, new PointFloat(0.5f, 0.5f)
                    , label.m_fill, false, RectangleRD.Empty,
                    label.m_dAngle, label.m_border.m_style, (float)label.m_border.m_dWidth, label.m_border.nvjel, label.m_border.nvjem, clipYType
                    );
                // The label's nvjub keeps an integer copy of the background rectangle, truncated
                // rather than rounded.
                label.nvjub.X = (int)rd4.X;
                label.nvjub.Y = (int)rd4.Y;
                label.nvjub.Width = (int)rd4.Width;
                label.nvjub.Height = (int)rd4.Height;
            }
        }

        /// <summary>
        /// Draws the vertical line of a series event marker at pixel column iX, limited to the Y
        /// range qbtyq returns. luqsh records the column used, and the line object is cached in
        /// luqsf.
        /// </summary>
        private void DrawSeriesEventMarkerLine(SeriesEventMarker marker, tcxae style, AxisY axisY, int iX)
        {
            // luqsh is reset to -1000 on every call and only holds iX when the line is actually
            // drawn.
            marker.luqsh = -1000;
            if (axisY != null && marker.rspvp())
            {
                marker.luqsh = iX;
                float fTy, fBottom;
                int[] iHo;
                var b1 = qbtyq(style, axisY, iX, out fTy, out fBottom, out iHo);

                // A single entry of iHo is passed as a scalar argument. Otherwise 0 is passed
                // along with the whole iHo array, which may be null.
                if (iHo != null && iHo.Length == 1)
                {
                    m_rd.mcrmc(tcwts.apumd, ref marker.luqsf, b1, true,
                        1f,
                        tcwte.lxdup,
                        1,
                        tcwtf.qufjx,
                        iHo[0],
                        tcwti.fjdce,
                        false,
                        false);
                }
                else
                {
                    m_rd.mcrmc(tcwts.apumd, ref marker.luqsf, b1, true,
                        1f,
                        tcwte.lxdup,
                        1,
                        tcwtf.qufjx,
                        0,
                        tcwti.fjdce,
                        false,
                        false, iHo);
                }

                // The current rectangle is saved so it can be restored after the line draw. cz
                // spans the graph width minus one pixel on each side, from fTy with fBottom as its
                // height. For example, oapci = 800, oapjn = 50 and oapjp = 30 give X 51 and width
                // 718.
                RectangleRD cy = m_rd.mcrjw();
                RectangleRD cz = new RectangleRD(
                    (float)(oapjn + 1),
                    fTy,
                    (float)(oapci - oapjn - oapjp - 2),
                    fBottom);

                // When the marker's X axis has an nvkug, its esqoo rectangle supplies the
                // horizontal extent instead of the graph margins.
                if (marker.nvjfz != null)
                {
                    if (marker.nvjfz.nvkug != null)
                    {
                        cz.X = marker.nvjfz.nvkug.esqoo.Left;
                        cz.Width = marker.nvjfz.nvkug.esqoo.Width;
                    }
                }

                m_rd.mcroc(cz);
                m_rd.mcrje(marker.luqsf);
                m_rd.mcroc(cy);
            }
        }
        /// <summary>
        /// Renders all legend boxes of the view when at least one is visible. Any change to the
        /// view's nvjlz rectangle made while drawing is undone afterwards.
        /// </summary>
        internal void qbuhk()
        {
            if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1) { return; }

            bool bVisible = false;
            // A single visible box is enough to go on. With none visible, m_rd is not touched at
            // all.
            if (m_viewXY.m_listLegendBoxes != null)
            {
                foreach (var i in m_viewXY.m_listLegendBoxes ?? tcwyt<LegendBoxXY>.nknce)
                {
                    if (i.m_bVisible)
                    {
                        bVisible = true;
                        break;
                    }
                }
            }
            if (!bVisible) { return; }
            // nvjlz is saved first because qbuhl may change it.
            RectangleRD cu = m_viewXY.nvjlz;
            m_rd.mcrjl(false);
            qbtsq();
            // qbuhl is called for every index, including invisible boxes, after one qbtsq call.
            for (int idx = 0; idx < m_viewXY.m_listLegendBoxes.Count; idx++)
            {
                qbuhl(idx);
            }
            // If drawing changed nvjlz, it is put back and mcrmu is called with the restored
            // rectangle and white colours. The rectangle is then reset to Empty through mcroc.
            if (cu != m_viewXY.nvjlz)
            {
                m_viewXY.nvjlz = cu;
                m_rd.mcrmu(m_viewXY.nvjlz, 0d, ColorRD.White, ColorRD.White, ref oapjc);
            }
            m_rd.mcroc(RectangleRD.Empty);
        }
        #endregion
    }
}
