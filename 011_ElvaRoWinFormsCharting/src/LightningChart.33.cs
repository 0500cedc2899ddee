/*
 * Draws the bar series of the XY view for one X axis, then their value labels. For each Y axis it
 * gathers the visible bar series bound to both axes, lets the tick helpers qbtyb, qbtya and qbtxz
 * fill in axis ticks and per-bar rectangles, and then draws in three passes: shadows, then bars
 * with labels, then the labels it held back. State on each series (the rectangle list nvjuu.phitv,
 * the fill list nvjuu.phitx, the label style) is changed while drawing and partly put back
 * afterwards. The rectangle that atqeo returns and atqep sets is saved before each series or label
 * step and restored after it, so later steps start from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Runtime.Versioning;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Routines;
using ElvaRo.WinForms.Routines.Security;
using ElvaRo.WinForms.Cursors;
using ElvaRo.WinForms.DataManager;
using ElvaRo.WinForms.GDIPlus;
using ElvaRo.WinForms.Logger;
using ElvaRo.WinForms.WpfRendering.Buffers;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// For each Y axis, picks the visible bar series whose X axis is axisX and whose Y axis is
		/// that axis. It has the tick helpers fill their bar rectangles, draws shadows and bars,
		/// and draws or queues labels. Queued labels are drawn after all bars of that Y axis. The
		/// optional viewport narrows the horizontal range used for the label visibility test.
		/// </summary>
		private void qbujn(ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.RenderingDefinitions.RectangleRD graphRect, tcxab viewport = null)
        {
            float iSegmentTop = (float)graphRect.Left;
            float iSegmentHeight;
            // Layered is the fallback when the view has no axis layout object. Only Stacked and
            // Segmented change clipping below.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // Called once before any axis is handled, with a rectangle from (0,0) that spans oapci
            // by oapch and white for both colours.
            this.oapkn.atqel(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, this.oapci, this.oapch), 0d, ColorRD.White, ColorRD.White, 0d);

            // A null Y axis list counts as zero axes, so the loop is skipped and nothing is drawn.
            int nAxesY = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;
            // Sets the order used at each series: atqep before atqdx/atqdw when true, after them
            // when false.
            bool clipFirst = !this.oapkm.hxyts.Equals(tcwxy.fofgy);
            for (int iAxisY = 0; iAxisY < nAxesY; iAxisY++)
            {
                ElvaRo.WinForms.Charting.Axes.AxisY axisY = m_viewXY.m_listYAxes[iAxisY];
                // Holds the series that pass every filter for this Y axis. All three drawing
                // passes below walk this list, not the view's full list.
                List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> listBarSeriesDrawn = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();
                // Sets the initial segment values; each drawing pass re-reads them from the
                // series' own Y axis before use.
                axisY.GetGraphSegmentTopAndHeight(out iSegmentTop, out iSegmentHeight);

                // Largest value count over the series kept for this axis, passed to qbtyb.
                // Example: kept series with 5 and 8 values give 8.
                int nDataBarsMax = 0;
                // Coordinate of value 0 on the X axis, handed to qbtxz along with the ticks.
                float nAxisXPos = axisX.ValueToCoord(0, true);
                bool bSeriesHidden = false;
                int nBarSeries = this.m_viewXY.m_listBarSeries != null ? this.m_viewXY.m_listBarSeries.Count : 0;
                for (int iBarSeries = 0; iBarSeries < nBarSeries; iBarSeries++)
                {
                    ElvaRo.WinForms.Charting.SeriesXY.BarSeries barSeries = m_viewXY.m_listBarSeries[iBarSeries];
                    // Hidden series are skipped before any axis check, so an invalid axis index on
                    // a hidden series throws nothing.
                    if (!barSeries.m_bVisible)
                        continue; // Skip invisible series.

                    // Called before the axis index check, so the checks below test the series
                    // after this call.
                    barSeries?.ysrit(m_viewXY);
                    // Check axis index validity.
                    if (!m_viewXY.rovpr(barSeries))
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(37023), false);
                    // The object casts make these reference comparisons, so the series must hold
                    // this exact axis instance; an equal but separate axis does not match.
                    if ((object)barSeries.nvjfz == (object)axisX)
                    {
                        // The second index check runs only for series bound to axisX. A series on
                        // another X axis is skipped without it.
                        if (!m_viewXY.rovps(barSeries))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(37081), false);
                        if ((object)barSeries.nvjga == (object)axisY)
                        {
                            // fofqd writes the flag by reference. Only series whose flag is false
                            // after the call are kept.
                            barSeries.fofqd(ref bSeriesHidden);
                            if (!bSeriesHidden)
                            {
                                // phitv is read below as this series' bar rectangles. It is
                                // emptied here, so at drawing time it holds only what the tick
                                // calls that follow add.
                                barSeries.nvjuu.phitv.Clear();
                                listBarSeriesDrawn.Add(barSeries);
                                // m_aValues must be non-null for any kept series, since its length
                                // is read here.
                                int nDataBars = barSeries.m_aValues.Length;
                                if (nDataBars > nDataBarsMax)
                                    nDataBarsMax = nDataBars;

                            }
                        }
                    }
                }

                // The axis ticks.
                List<AxisTick> axisYTicks = new List<AxisTick>();
                // qbtyb gets the kept series and the largest bar count, fills axisYTicks, and
                // returns an index. That index and the filled list are passed to qbtya and qbtxz.
                int iFirstHighlightedTick = this.qbtyb(listBarSeriesDrawn, nDataBarsMax, ref axisYTicks);
                // The Y axis keeps a reference to this same list, so its entries are the ones
                // qbtya and qbtxz work on next.
                axisY.nvkvm = axisYTicks;
                // Lowest tick coordinate allowed: the value that is also the fourth size of the
                // full rectangle at the start, minus the bottom margin. Example: 600 with a margin
                // of 40 gives 560.
                int iAxisTickMax = oapch - m_viewXY.m_iMarginBottom;
                // Its return value is passed to qbtxz as the tick count to use.
                int iAxisTicksNew = this.qbtya(axisY, iFirstHighlightedTick, axisYTicks, iAxisTickMax);
                this.qbtxz(axisX, axisY, iFirstHighlightedTick, nAxisXPos, axisYTicks, iAxisTicksNew, viewport);
                // Reset for each Y axis, so after the loop these hold the first and last ticks of
                // the last Y axis, or null if it had no ticks.
                axisX.nvktv = null;
                axisX.nvktw = null;
                if (axisYTicks.Count > 0)
                {
                    axisX.nvktv = axisYTicks[0];
                    axisX.nvktw = axisYTicks[axisYTicks.Count - 1];
                }

                // Graph bounds for the shadow and label visibility tests below.
                float xLeft = graphRect.Left;
                float xRight = graphRect.Right;
                float yTop = graphRect.Top;
                float yBottom = graphRect.Bottom;

                // Actual drawing ---->

                int nSeriesDrawn = listBarSeriesDrawn.Count;

                // Draw shadows.
                for (int iSeries = 0; iSeries < nSeriesDrawn; iSeries++)
                {
                    // First pass draws every kept series' shadow before any bar, so later bars are
                    // never covered by an earlier series' shadow.
                    ElvaRo.WinForms.Charting.SeriesXY.BarSeries barSeries = listBarSeriesDrawn[iSeries];

                    // One entry per bar rectangle that the tick calls added. Zero bars gives an
                    // empty shadow path.
                    int nBars = barSeries.nvjuu.phitv.Count;

                    ElvaRo.RenderingDefinitions.RectangleRD barRect;

                    // Segment of the series' own Y axis. Used for the transformer and for the
                    // stacked clip band.
                    barSeries.nvjga.GetGraphSegmentTopAndHeight(out iSegmentTop, out iSegmentHeight);

                    // Stays null when nvkdy is null. Then atqdx/atqdw are skipped and only the
                    // rectangle is set.
                    CoordTransformer pointAssembler = null;
                    // Bar series can be such that none of the points is added.
                    if (barSeries.nvkdy != null)
                        pointAssembler = this.qbukd(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, iSegmentTop, iSegmentHeight);

                    ElvaRo.RenderingDefinitions.RectangleRD[] drawnRects;
                    if (barSeries.m_shadow.m_bVisible)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD previousClipRect;
                        // Saved so the rectangle can be restored at the end of the shadow block.
                        previousClipRect = this.oapkn.atqeo();
                        // One slot per bar, so indices match phitv. Bars outside the graph stay in
                        // the array with zero width instead of being removed.
                        drawnRects = new ElvaRo.RenderingDefinitions.RectangleRD[nBars];
                        for (int iBar = 0; iBar < nBars; iBar++)
                        {
                            // A bar counts as visible if it or its offset shadow overlaps the
                            // graph. Example: bar X 10 to 30, offset X 5, graph X 0 to 100, so 35
                            // ≥ 0 and 10 ≤ 100, and the shadow is placed at X 15.
                            ElvaRo.RenderingDefinitions.RectangleRD br = barSeries.nvjuu.phitv[iBar];
                            // Check visibility.
                            if (!(Math.Max(br.Right + barSeries.m_shadow.m_offset.m_iX, br.Right) < xLeft ||
                                  xRight < Math.Min(br.Left, br.Left + barSeries.m_shadow.m_offset.m_iX) ||
                                  Math.Max(br.Bottom, br.Bottom + barSeries.m_shadow.m_offset.m_iY) < yTop ||
                                  yBottom < Math.Min(br.Top, br.Top +
                                      barSeries.m_shadow.m_offset.m_iY)))
                            {
                                drawnRects[iBar].X = br.X + barSeries.m_shadow.m_offset.m_iX;
                                drawnRects[iBar].Y = br.Y + barSeries.m_shadow.m_offset.m_iY;
                                drawnRects[iBar].Width = br.Width;
                                drawnRects[iBar].Height = br.Height;
                            }
                            else
                                drawnRects[iBar].Width = 0;
                        }
                        // Builds one path from all shadow rectangles, with the shadow colour nvjes
                        // in three argument positions.
                        ShapePath pth = this.oapkn.atqeu(drawnRects, barSeries.m_shadow.nvjes, barSeries.m_shadow.nvjes,
                            AntialiasingMode.HighQuality, 0, barSeries.m_shadow.nvjes);
                        // For shadows the segment band is used only in Stacked layout. Bars below
                        // also use it in Segmented layout.
                        if (barSeries.m_bLimitYToStackSegment && yAxesLayout == YAxesLayout.Stacked)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD r = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, iSegmentTop, graphRect.Width, iSegmentHeight);
                            // The band, a full-width strip over the Y axis segment, is combined
                            // with graphRect through jowis before use.
                            r.jowis(graphRect);
                            barRect = r;
                        }
                        else
                            barRect = graphRect;

                        // Same order rule as for bars, taken from clipFirst.
                        if (clipFirst)
                            this.oapkn.atqep(barRect);
                        if (pointAssembler != null)
                        {
                            this.oapkn.atqdx(pointAssembler);
                            this.oapkn.atqdw();
                        }
                        if (!clipFirst)
                            this.oapkn.atqep(barRect);

                        // Draws the shadow path, then restores the rectangle saved before the
                        // shadow block.
                        this.oapkn.atqeb(pth, true);
                        this.oapkn.atqep(previousClipRect);
                    }
                    else
                        barSeries.nvjut = null;
                }

                // One primitive list per delayed label, kept in the same order as the four lists
                // below.
                List<List<Primitive>> listAllLabelPrimitives = new List<List<Primitive>>();

                // For top-first z-ordering.
                List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries> listBarSeriesTopFirstWithBarLabels = new List<ElvaRo.WinForms.Charting.SeriesXY.BarSeries>();
                // These four lists and listAllLabelPrimitives are always added to together, so
                // index i in each refers to the same delayed label.
                List<ElvaRo.RenderingDefinitions.RectangleRD> listTopFirstLabelRectangles = new List<RectangleRD>();
                List<ElvaRo.RenderingDefinitions.RectangleRD> listTopFirstBarRectangles = new List<RectangleRD>();
                List<bool> listTopFirstDrawIndicationLines = new List<bool>();

                // Draw bars.
                for (int iSeries = 0; iSeries < nSeriesDrawn; iSeries++)
                {
                    // Second pass: bars and labels, one series at a time.
                    ElvaRo.WinForms.Charting.SeriesXY.BarSeries barSeries = listBarSeriesDrawn[iSeries];
                    float iSegmentHeight2;
                    // Uses a separate height variable. iSegmentTop is shared and also feeds the
                    // StackSegment label positions.
                    barSeries.nvjga.GetGraphSegmentTopAndHeight(out iSegmentTop, out iSegmentHeight2);

                    CoordTransformer pointAssembler = null;
                    // Bar series can be such that none of the points is added.
                    if (barSeries.nvkdy != null)
                        pointAssembler = this.qbukd(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, iSegmentTop, iSegmentHeight2);

                    // Previous clip rect.
                    ElvaRo.RenderingDefinitions.RectangleRD prevClipRect = this.oapkn.atqeo();

                    // Read once per series. The same flag is stored on the series in nvjfa.
                    bool doHighlight = barSeries.IsHighlighted();
                    if (doHighlight)
                        barSeries.nvjge.vhurk(ElvaRo.RenderingDefinitions.ColorRD.Black, 50d);
                    barSeries.nvjfa = doHighlight;
                    // With no bar rectangles, the fill and highlight step is skipped, but the
                    // rectangle restore and FreeDrawData below still run.
                    int nBars = barSeries.nvjuu.phitv.Count;
                    if (0 < nBars)
                    {
                        // Adds Fill.twyms copies of the series fill until there is one fill per
                        // bar. Example: 3 fills and 5 bars adds 2.
                        while (barSeries.nvjuu.phitx.Count < nBars)
                            barSeries.nvjuu.phitx.Add(ElvaRo.WinForms.Charting.Fill.twyms(barSeries.m_fill, true));
                        // When there are more fills than bar rectangles, dmxue gets the bar count
                        // as start and the excess as count.
                        if (barSeries.nvjuu.phitx.Count > barSeries.nvjuu.phitv.Count)
                        {
                            for (int i = barSeries.nvjuu.phitv.Count; i < barSeries.nvjuu.phitx.Count; i++)
                                barSeries.dmxue(barSeries.nvjuu.phitv.Count, barSeries.nvjuu.phitx.Count - barSeries.nvjuu.phitv.Count);
                        }

                        // The original fill colours are saved here because the highlight branches
                        // overwrite them per bar. They are written back after drawing.
                        int numOfFills = barSeries.nvjuu.phitx.Count;
                        ColorRD tmpSolidFillColor = barSeries.m_fill.nvjes;
                        ColorRD tmpSolidFillColor2 = barSeries.m_fill.nvjew;
                        ColorRD tmpBitmapFillColor = barSeries.m_fill.m_bitmapFill.nvjef;
                        GradientFill tmpGradientFillType = barSeries.m_fill.m_enumGradientFillType;
                        if (doHighlight)
                        {
                            // Blink mixes each fill's colours with oapbn at 50 and advances oapcf
                            // once for each such draw. Simple mixes them with the simple highlight
                            // colour at 50.
                            if (barSeries.m_mouseHighlight == Highlight.Blink)
                            {
                                oapcf++;
                                for (int i = 0; i < numOfFills; i++)
                                {
                                    barSeries.nvjuu.phitx[i].nvjes = tmpSolidFillColor.vhurk(oapbn, 50d);
                                    barSeries.nvjuu.phitx[i].nvjew = tmpSolidFillColor2.vhurk(oapbn, 50d);
                                    barSeries.nvjuu.phitx[i].m_bitmapFill.nvjef = tmpBitmapFillColor.vhurk(oapbn, 50d);
                                    barSeries.nvjuu.phitx[i].m_enumGradientFillType = tmpGradientFillType;
                                }
                            }
                            else if (barSeries.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int i = 0; i < numOfFills; i++)
                                {
                                    barSeries.nvjuu.phitx[i].nvjes = tmpSolidFillColor.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50d);
                                    barSeries.nvjuu.phitx[i].nvjew = tmpSolidFillColor2.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50d);
                                    barSeries.nvjuu.phitx[i].m_bitmapFill.nvjef = tmpBitmapFillColor.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50d);
                                    barSeries.nvjuu.phitx[i].m_enumGradientFillType = tmpGradientFillType;
                                }
                            }
                        }

                        ElvaRo.RenderingDefinitions.RectangleRD yLimitedSegmentRect;
                        // Bars use the segment band in Stacked or Segmented layout when the series
                        // has m_bLimitYToStackSegment. Otherwise they use the whole graph
                        // rectangle.
                        if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD r = new ElvaRo.RenderingDefinitions.RectangleRD(graphRect.Left, iSegmentTop, graphRect.Width, iSegmentHeight2);
                            r.jowis(graphRect);
                            yLimitedSegmentRect = r;
                        }
                        else
                            yLimitedSegmentRect = graphRect;

                        if (clipFirst)
                            this.oapkn.atqep(yLimitedSegmentRect);
                        if (pointAssembler != null)
                        {
                            this.oapkn.atqdx(pointAssembler);
                            this.oapkn.atqdw();
                        }
                        if (!clipFirst)
                            this.oapkn.atqep(yLimitedSegmentRect);

                        // Draws every bar rectangle with its matching fill, the border width and
                        // nvjge. This is why the fill count was aligned with the bar count above.
                        this.qbujp(barSeries.nvjuu.phitv, barSeries.nvjuu.phitx, 0, (float)barSeries.m_dBorderWidth, barSeries.nvjge, false);
                        // Writes the saved colours back to the series fill and to each per-bar
                        // fill, so highlight colours only apply to this draw.
                        if (doHighlight)
                        {
                            barSeries.m_fill.nvjes = tmpSolidFillColor;
                            barSeries.m_fill.nvjew = tmpSolidFillColor2;
                            for (int i = 0; i < numOfFills; i++)
                            {
                                barSeries.nvjuu.phitx[i].nvjes = tmpSolidFillColor;
                                barSeries.nvjuu.phitx[i].nvjew = tmpSolidFillColor2;
                                barSeries.nvjuu.phitx[i].m_bitmapFill.nvjef = tmpBitmapFillColor;
                            }
                        }
                    }

                    // Labels are built per bar after all of the series' bars are drawn, so a
                    // series' own labels lie above its bars.
                    for (int iBar = 0; iBar < nBars; iBar++)
                    {
                        // A bar whose width is under 1 gets no label.
                        RectangleRD barRect = barSeries.nvjuu.phitv[iBar];

                        // Performance optimization.
                        if (barRect.Width < 1)
                            continue;

                        // phity maps a bar to its entry in m_aValues. A negative entry means the
                        // bar index is used. Example: phity[3] = -1 reads m_aValues[3].
                        int iValue = barSeries.nvjuu.phity[iBar];
                        if (iValue < 0)
                            iValue = iBar;
                        // Skip bars without a visible label.
                        if (!barSeries.m_labelStyle.m_bVisible ||
                            barSeries.m_aValues[iValue].Text == null || barSeries.m_aValues[iValue].Text.Length <= 0)
                            continue;

                        // Value of the bar. Only its sign matters, and only in Overlay stacking
                        // when left/right attachment is chosen.
                        double iValue2 = barSeries.m_aValues[iValue].Value;
                        // Find barLabel position and alignment.
                        Alignment tmpEnum1 = Alignment.Center;
                        Alignment tmpEnum2 = Alignment.Center;
                        // xLabel is an integer and yLabel a float. The X branches therefore
                        // truncate the border width with (int): 2.6 becomes 2.
                        int xLabel = 0;
                        float yLabel = 0;
                        bool bStackSegmentInLabelPos = false;
                        // Vertical anchor. Outside means the label sits beyond the edge and Inside
                        // means within the bar, each moved by the distance plus an Outer border
                        // width. Example: BarTop outside, Y 120.4, distance 4, Outer border 2
                        // gives 120 − 4 − 2 = 114 with Near alignment.
                        if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
                        {
                            yLabel = MathRoutines.RoundToInt(barRect.Y);
                            if (barSeries.m_labelStyle.m_bOutside)
                            {
                                tmpEnum2 = Alignment.Near;
                                yLabel -= barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                tmpEnum2 = Alignment.Far;
                                yLabel += barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }
                        else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                        {
                            // Bar middle. Example: Y 100 and height 40 give 120. No distance or
                            // border is applied here.
                            yLabel = MathRoutines.RoundToInt(barRect.Y + (barRect.Height / 2f));
                            tmpEnum2 = Alignment.Center;
                        }
                        else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                        {
                            // Bottom edge: outside moves down with Far alignment, inside moves up
                            // with Near alignment, mirroring BarTop.
                            yLabel = MathRoutines.RoundToInt(barRect.Y + barRect.Height);

                            if (barSeries.m_labelStyle.m_bOutside)
                            {
                                tmpEnum2 = Alignment.Far;
                                yLabel += barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                tmpEnum2 = Alignment.Near;
                                yLabel -= barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }
                        else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                        {
                            // StackSegment positions use the Y axis segment instead of the bar.
                            // The flag makes the current rectangle be saved and later reapplied
                            // around this label.
                            bStackSegmentInLabelPos = true;
                            yLabel = iSegmentTop;

                            if (barSeries.m_labelStyle.m_bOutside)
                            {
                                tmpEnum2 = Alignment.Near;
                                yLabel -= barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                tmpEnum2 = Alignment.Far;
                                yLabel += barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }
                        else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                        {
                            bStackSegmentInLabelPos = true;
                            // Segment bottom is its top plus its height.
                            yLabel = iSegmentTop + iSegmentHeight2;

                            if (barSeries.m_labelStyle.m_bOutside)
                            {
                                tmpEnum2 = Alignment.Far;
                                yLabel += barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                tmpEnum2 = Alignment.Near;
                                yLabel -= barSeries.m_labelStyle.m_iDistance;
                                if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                    yLabel -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }


                        // Assign xLabel.
                        bool bLabelDelayed = false;
                        // BarCenter centres the label on the bar horizontally. BarLeft and
                        // BarRight attach it to an edge, depending on stacking, axis reversal and
                        // sometimes the value's sign.
                        BarsTitleHorizontalAlign eValueDisplayPosX = barSeries.m_labelStyle.m_enumHorizAlign;
                        if (eValueDisplayPosX == BarsTitleHorizontalAlign.BarCenter)
                        {
                            xLabel = MathRoutines.RoundToInt(barRect.X + (barRect.Width / 2f));
                            tmpEnum1 = Alignment.Center;
                        }
                        else
                        {
                            // Labels attached to left
                            bool isBarLabelAttachedToLeft;
                            // In Overlay stacking a negative value swaps the edge. Example:
                            // BarLeft, X axis not reversed, value −3 attaches to the right edge.
                            // Reversing the axis swaps it again.
                            if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarViewStacking.Overlay)
                            {
                                isBarLabelAttachedToLeft =
                                    (eValueDisplayPosX.Equals(BarsTitleHorizontalAlign.BarLeft) && !barSeries.nvjfz.m_bReversed && 0.0 <= iValue2) ||
                                    (eValueDisplayPosX.Equals(BarsTitleHorizontalAlign.BarLeft) && barSeries.nvjfz.m_bReversed && iValue2 < 0.0) ||
                                    (eValueDisplayPosX.Equals(BarsTitleHorizontalAlign.BarRight) && barSeries.nvjfz.m_bReversed && 0.0 <= iValue2) ||
                                    (eValueDisplayPosX.Equals(BarsTitleHorizontalAlign.BarRight) && !barSeries.nvjfz.m_bReversed && iValue2 < 0.0);
                            }
                            else
                            {
                                // In other stacking modes the sign is ignored. Every such label is
                                // delayed and drawn after all series' bars.
                                isBarLabelAttachedToLeft = eValueDisplayPosX.Equals(BarsTitleHorizontalAlign.BarLeft) && !barSeries.nvjfz.m_bReversed || 
                                                           eValueDisplayPosX == BarsTitleHorizontalAlign.BarRight && barSeries.nvjfz.m_bReversed;
                                bLabelDelayed = true;
                            }

                            if (isBarLabelAttachedToLeft)
                            {
                                // Left edge: outside moves left with Near alignment, inside moves
                                // right with Far alignment.
                                xLabel = MathRoutines.RoundToInt(barRect.X);
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    tmpEnum1 = Alignment.Near;
                                    xLabel -= barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                        xLabel -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    tmpEnum1 = Alignment.Far;
                                    xLabel += barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                        xLabel += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                            else
                            {
                                // Right edge, the mirror of the left case: outside moves right,
                                // inside moves left.
                                xLabel = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    tmpEnum1 = Alignment.Far;
                                    xLabel += barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                        xLabel += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                                else
                                {
                                    tmpEnum1 = Alignment.Near;
                                    xLabel -= barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == RenderingDefinitions.BorderType.Outer)
                                        xLabel -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                }
                            }
                        }

                        // Take barLabel offset into account
                        xLabel += barSeries.m_labelStyle.m_offset.m_iX;
                        // The style's offset is added last, after alignment, distance and border,
                        // so it moves the label whatever the anchor is.
                        yLabel += barSeries.m_labelStyle.m_offset.m_iY;

                        // Defaults to oapkr. For StackSegment positions it holds the current
                        // rectangle instead, which is reapplied after the label, or after the
                        // delayed label.
                        ElvaRo.RenderingDefinitions.RectangleRD labelYClipRect = oapkr;
                        if (bStackSegmentInLabelPos)
                        {
                            labelYClipRect = oapkn.atqeo();
                        }
                        // Draw barLabel
                        List<Primitive> tmpListPrimitives = new List<Primitive>();
                        // Labels use the style's font at 0.9 of its lckit value.
                        var tmpTextStyle = new TextStyle(barSeries.m_labelStyle.nvjet, barSeries.m_labelStyle.nvjet.lckit * 0.9f);
                        // nvjtv is replaced by the measured text size while the primitive is
                        // built, then set back to this saved value once a visible label is
                        // handled.
                        RectangleRD tmpRect = barSeries.m_labelStyle.nvjtv;

                        barSeries.m_labelStyle.nvjtv = this.oapfv(barSeries.m_aValues[iValue].Text, tmpTextStyle);
                        Primitive tmpPrimitive = new Primitive(barSeries, null, barSeries.m_aValues[iValue].Text,
                            new PointFloat(xLabel, yLabel), tmpTextStyle, barSeries.m_labelStyle.nvjes, (Span)tmpEnum1, (Span)tmpEnum2,
                            barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.nvjtv);

                        // Measured again with the same text and style, using the same oapfv that
                        // is passed to qbtxw as a delegate.
                        tmpPrimitive.fppvw = this.oapfv(barSeries.m_aValues[iValue].Text, tmpTextStyle);
                        PointFloat labelPos = qbtxw(tmpPrimitive, oapfv);
                        // Label box centred on the point from qbtxw. Example: point (50,20) and
                        // size 30×10 give the box (35,15,30,10).
                        RectangleRD tmpRectF = new RectangleRD(labelPos.X - barSeries.m_labelStyle.nvjtv.Width / 2,
                            labelPos.Y - barSeries.m_labelStyle.nvjtv.Height / 2,
                            barSeries.m_labelStyle.nvjtv.Width, barSeries.m_labelStyle.nvjtv.Height);

                        // Horizontal bounds for the visibility test: oapci and the left margin, or
                        // the viewport's esqoo edges when a viewport is given.
                        float tmpWidth2 = oapci;
                        float tmpWidth3 = m_viewXY.m_iMarginLeft;

                        // The test needs the box to start at or right of the left bound and at or
                        // left of the right bound, and to overlap the graph vertically. A box
                        // starting left of the bound is dropped even if partly visible.
                        if (viewport != null)
                        {
                            tmpWidth3 = viewport.esqoo.Left;
                            tmpWidth2 = viewport.esqoo.Right;
                        }

                        // Check visibility.
                        if (tmpRectF.Right >= 0 && tmpWidth2 >= tmpRectF.Left && tmpRectF.Left >= tmpWidth3 && tmpRectF.Bottom >= yTop && yBottom >= tmpRectF.Top)
                        {
                            // Delayed labels store the box, the saved rectangle and the
                            // StackSegment flag. Their background and text are drawn in the last
                            // pass.
                            if (bLabelDelayed)
                            {
                                listBarSeriesTopFirstWithBarLabels.Add(barSeries);
                                listTopFirstLabelRectangles.Add(tmpRectF);
                                listTopFirstBarRectangles.Add(labelYClipRect);
                                listTopFirstDrawIndicationLines.Add(bStackSegmentInLabelPos);
                            }
                            else
                            {
                                // The background of a non-delayed label is drawn under a rectangle
                                // set to its own box, or to the segment band combined with the box
                                // through jowis. Its fill counts as inside when the label is not
                                // outside.
                                if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD r = new RectangleRD(graphRect.Left, iSegmentTop, graphRect.Width, iSegmentHeight2);
                                    r.jowis(tmpRectF);
                                    this.oapkn.atqep(r);
                                }
                                else
                                    this.oapkn.atqep(tmpRectF);

                                // Draw the label background.
                                this.qbukn(tmpRectF, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside,
                                           m_viewXY.nvjlz, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style,
                                           (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.nvjel,
                                           barSeries.m_labelStyle.m_border.nvjem);
                            }


                            // Shadow
                            if (barSeries.m_labelStyle.m_shadow != null)
                                tmpListPrimitives.AddRange(barSeries.m_labelStyle.m_shadow.ufraw(tmpPrimitive));

                            // Draw the primitive itself.
                            tmpListPrimitives.Add(tmpPrimitive);

                            // Shadow primitives come before the label in the list, so atqen draws
                            // the shadow first and the text on top.
                            if (bLabelDelayed)
                            {
                                listAllLabelPrimitives.Add(tmpListPrimitives);
                            }
                            else
                            {
                                // The text is drawn under the graph rectangle, or the segment
                                // band, not the label box, so the box set for the background does
                                // not limit the text.
                                if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD r = new RectangleRD(graphRect.Left, iSegmentTop, graphRect.Width, iSegmentHeight2);
                                    r.jowis(graphRect);
                                    this.oapkn.atqep(r);
                                }
                                else
                                    this.oapkn.atqep(graphRect);

                                this.oapkn.atqen(tmpListPrimitives);
                            }
                            // Restore original barLabel style values.
                            barSeries.m_labelStyle.nvjtv = tmpRect;
                        }

                        // Reapplies the rectangle saved for StackSegment positions, for hidden
                        // labels as well.
                        if (bStackSegmentInLabelPos)
                        {
                            this.oapkn.atqep(labelYClipRect);
                        }
                    }

                    // Restore the previous clip rect.
                    this.oapkn.atqep(prevClipRect);
                    // Called after every series in this pass, after its rectangle is restored.
                    barSeries.FreeDrawData(false);
                }

                // Final pass for labels queued by non-Overlay stacking. Drawn after every kept
                // series' bars, they are not covered by bars of later series.
                if (0 < listBarSeriesTopFirstWithBarLabels.Count)
                {
                    // The primitives for this series have already been calculated in the first pass.
                    // Draw them also but on a next pass.
                    for (int iLabel = listBarSeriesTopFirstWithBarLabels.Count, i = 0; i < iLabel; i++)
                    {
                        // Index i selects matching entries in all five parallel lists filled in
                        // the second pass.
                        ElvaRo.WinForms.Charting.SeriesXY.BarSeries barSeries = listBarSeriesTopFirstWithBarLabels[i];
                        // If the Y axis is still null after ysrit, the null-conditional call skips
                        // the update and iSegmentTop/iSegmentHeight keep their earlier values.
                        if (barSeries.nvjga == null)
                            barSeries.ysrit(m_viewXY);

                        barSeries.nvjga?.GetGraphSegmentTopAndHeight(out iSegmentTop, out iSegmentHeight);
                        RectangleRD barLabelRect = listTopFirstLabelRectangles[i];
                        List<Primitive> barLabelPrimitives = listAllLabelPrimitives[i];
                        bool barLabelDrawIndication = listTopFirstDrawIndicationLines[i];
                        var indicationYClipRect = listTopFirstBarRectangles[i];
                        // Draw the label background.
                        if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            // Same order as for non-delayed labels: the rectangle is first set to
                            // the label box (or band combined with it) for the background.
                            var previousClipRect2 = new RectangleRD(graphRect.Left, iSegmentTop, graphRect.Width, iSegmentHeight);
                            previousClipRect2.jowis(barLabelRect);
                            this.oapkn.atqep(previousClipRect2);
                        }
                        else
                            this.oapkn.atqep(barLabelRect);

                        // Background uses the box computed in the second pass, with the series'
                        // current label style settings.
                        this.qbukn(barLabelRect, new PointFloat(0.5f, 0.5f), barSeries.m_labelStyle.m_fill, !barSeries.m_labelStyle.m_bOutside,
                                   m_viewXY.nvjlz, barSeries.m_labelStyle.m_dAngle, barSeries.m_labelStyle.m_border.m_style,
                                   (float)barSeries.m_labelStyle.m_border.m_dWidth, barSeries.m_labelStyle.m_border.nvjel,
                                   barSeries.m_labelStyle.m_border.nvjem);

                        // Then the rectangle is set to the graph, or to the band combined with it,
                        // and the stored primitives are drawn.
                        if (barSeries.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                        {
                            var previousClipRect2 = new RectangleRD(graphRect.Left, iSegmentTop, graphRect.Width, iSegmentHeight);
                            previousClipRect2.jowis(graphRect);
                            this.oapkn.atqep(previousClipRect2);
                        }
                        else
                            this.oapkn.atqep(graphRect);

                        this.oapkn.atqen(barLabelPrimitives);

                        // For StackSegment positions, the rectangle saved when the label was
                        // queued is applied again.
                        if (barLabelDrawIndication)
                        {
                            this.oapkn.atqep(indicationYClipRect);
                        }
                    }
                }
            }
        }
	}
}
