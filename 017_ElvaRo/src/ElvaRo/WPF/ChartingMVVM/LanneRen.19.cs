/*
 * Draws everything tied to one X axis of an XY chart view: the axis itself, annotations,
 * stock-stick, block, digital line and other series, and layered extras, each clipped by a scissor
 * rectangle set on the rendering engine m_rd through mttdv. RenderXAxisContent drives the order:
 * it picks the axis segment with SelectXAxisSegment, draws background annotations, then the series
 * lists through RenderBlockSeries and RenderDigitalLineSeries, then front annotations through
 * RenderAnnotations. The series methods either draw each series at once or, when the view's mtybm
 * call reports renderBlocks as false, gather per-series state and make one final call with index
 * -1 for the mouse hit-test buffer. GetBlockSeriesScissor narrows a series' clip to its Y and X
 * segments. RenderXAxisSegments separately walks the X axes and their segments to draw each axis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ScissorRegion = ElvaRo.RenderingDefinitions.RectangleRD;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private Methods

        /// <summary>
        /// Draws one X axis pass; pass selects which segment list and axis area are used, stage
        /// gates some calls, skipAxis suppresses drawing the axis through mtvqk, and renderExtras
        /// enables the mtvqy/mtvpq group. The fields mturc, mtuyw and mtuyy are saved first and
        /// written back on both exits, with the view's left and right margins set from them, so the
        /// next call starts from the same values whatever the called methods changed.
        /// </summary>
        private void RenderXAxisContent(int pass, int stage, bool renderExtras, bool skipAxis, int axisIndex, double minimum, double maximum, double factor, RectangleRD scissor, AxisX axis, int segmentIndex)
        {
            int savedMturc = mturc;
            int savedMarginLeft = mtuyw;
            int savedMarginRight = mtuyy;
            bool axisFlag = axis.mudds(pass);
            // Besides returning the segment, SelectXAxisSegment stores it in axis.mudcy, which
            // RenderBlockSeries and RenderDigitalLineSeries read for their axis rectangle; a
            // negative segmentIndex yields null.
            jjkut segment = SelectXAxisSegment(pass, axis, segmentIndex);
            if (!skipAxis)
            {
                // After drawing the axis the scissor is applied again, so the annotations and
                // series that follow are clipped to this axis' area.
                mtvqk(axis, pass, stage, minimum, maximum, axisIndex, segment);
                m_rd.mttdv(scissor);
            }
            // First annotation group: annotations flagged both behind and behind-axes; it runs
            // before the width check, so it is drawn even when the scissor has collapsed.
            RenderAnnotations(axis, minimum, maximum, pass, stage, scissor, true, true, segment);
            // A scissor under one unit wide (for example 0.4) leaves no room for series, so the
            // saved fields and margins are put back and the method ends early.
            if (scissor.Width < 1f)
            {
                mturc = savedMturc;
                mtuyw = savedMarginLeft;
                mtuyy = savedMarginRight;
                m_viewXY.m_iMarginLeft = mtuyw;
                m_viewXY.m_iMarginRight = mtuyy;
                return;
            }
            // Second group: behind annotations that are not flagged to render behind the axes.
            RenderAnnotations(axis, minimum, maximum, pass, stage, scissor, false, true, segment);
            // Everything in this block needs _featureNumbers[8] to be positive; with it at zero
            // only the annotation groups above, the renderExtras branch and the final scissor
            // reset run.
            if (this._featureNumbers[8] > 0)
            {
                mtvrd(axis, minimum, maximum, pass, factor, stage, axisFlag);
                mtvrg(axis, minimum, maximum, pass, factor, stage);
                m_rd.mttdv(scissor);
                mtvtj(axis, minimum, maximum, true, pass);
                m_rd.mttdv(scissor);
                // These four calls taking jjkrn.mttms are repeated with jjkrn.mttmt after the
                // series, in reverse order, so they bracket the series drawing.
                mtvox(axis, jjkrn.mttms, minimum, maximum, pass, scissor, axisFlag);
                mtvse(true, axis, jjkrn.mttms, minimum, maximum, pass, scissor, segmentIndex);
                mtvsd(axis, jjkrn.mttms, pass, scissor);
                mtvoz(axis, minimum, maximum, pass, scissor, true, axisFlag);
                // Runs only when pass is not 1 and stage is not 2; for example pass 0 with stage 1
                // runs it, while any call with pass 1 skips it.
                if (pass != 1 && stage != 2)
                {
                    mtvsq(axis, scissor, axisFlag, segment);
                }
            }
            // The scissor is set again because the calls above may have changed it.
            m_rd.mttdv(scissor);
            if (renderExtras)
            {
                if (this._featureNumbers[8] > 0)
                {
                    mtvqy(axis, minimum, maximum, pass, factor, stage, axisFlag, false);
                }
                if (this._featureNumbers[9] > 0)
                {
                    mtvpq(axis);
                }
                if (pass != 1 && stage != 2)
                {
                    m_rd.mttdv(scissor);
                }
            }
            // Collects a message when stock stick series exist but _featureNumbers[22] is not
            // positive; the empty string means there is nothing to report.
            string featureNotInUse = "";
            if (this._featureNumbers[8] > 0)
            {
                if (pass != 1 && stage != 2)
                {
                    mtvru(axis);
                }
                mtvtm(axis, minimum, maximum, pass, factor, stage);
                // Stock stick series are drawn in two calls to mtvsa: with true before the block
                // series and with false after the digital line series.
                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (this._featureNumbers[22] > 0)
                    {
                        mtvsa(axis, minimum, maximum, pass, factor, stage, true);
                    }
                    else
                    {
                        featureNotInUse = jjkxj.mudtt(83721);
                    }
                }
                mtvre(axis, minimum, maximum, pass, stage);

                // With z-ordering on, each list is sorted by m_zIndex; OrderBy is stable, so
                // series with equal m_zIndex keep their list order. Each list passes its own
                // hit-test buffer field by ref, so RenderBlockSeries can replace it.
                if (m_viewXY.m_bApplyZIndex)
                {
                    RenderBlockSeries(m_viewXY.m_listSampleDataBlockSeries.OrderBy(x => x.m_zIndex).ToList<BlockSeriesBase>(), ref m_viewXY.mtxww, axis, minimum, maximum, pass, stage);
                    RenderBlockSeries(m_viewXY.m_listLiteLineSeries.OrderBy(x => x.m_zIndex).ToList<BlockSeriesBase>(), ref m_viewXY.mtxwx, axis, minimum, maximum, pass, stage);
                    RenderBlockSeries(m_viewXY.m_listLiteFreeformLineSeries.OrderBy(x => x.m_zIndex).ToList<BlockSeriesBase>(), ref m_viewXY.mtxwy, axis, minimum, maximum, pass, stage);
                }
                else
                {
                    // Without z-ordering each list is passed through jjkrh.mttjr, whose result is
                    // the List<BlockSeriesBase> that RenderBlockSeries takes, in list order.
                    RenderBlockSeries(jjkrh.mttjr(m_viewXY.m_listSampleDataBlockSeries), ref m_viewXY.mtxww, axis, minimum, maximum, pass, stage);
                    RenderBlockSeries(jjkrh.mttjr(m_viewXY.m_listLiteLineSeries), ref m_viewXY.mtxwx, axis, minimum, maximum, pass, stage);
                    RenderBlockSeries(jjkrh.mttjr(m_viewXY.m_listLiteFreeformLineSeries), ref m_viewXY.mtxwy, axis, minimum, maximum, pass, stage);
                }

                RenderDigitalLineSeries(axis, minimum, maximum, pass, stage);
                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (this._featureNumbers[22] > 0) mtvsa(axis, minimum, maximum, pass, factor, stage, false);
                    else featureNotInUse = jjkxj.mudtt(83721);
                }
                mtvoz(axis, minimum, maximum, pass, scissor, false, axisFlag);
                mtvsd(axis, jjkrn.mttmt, pass, scissor);
                // scissorRegion keeps the X range of scissor but runs from the top down to height
                // mturb; it clips mtvst and mtvtj, while the layer loop uses scissor.
                ScissorRegion scissorRegion = new ScissorRegion(scissor.X, 0, scissor.Width, mturb);
                m_rd.mttdv(scissor);
                mtvse(true, axis, jjkrn.mttmt, minimum, maximum, pass, scissor, segmentIndex);
                mtvox(axis, jjkrn.mttmt, minimum, maximum, pass, scissor, axisFlag);
                // Each entry of mtxxd is drawn by mtvoy under the same axis scissor.
                foreach (jjkoa layer in m_viewXY.mtxxd)
                {
                    mtvoy(scissor, layer);
                }
                m_rd.mttdv(scissorRegion);
                mtvst(axis, minimum, maximum, pass, segment);
                m_rd.mttdv(scissorRegion);
                mtvtj(axis, minimum, maximum, false, pass);
                // Third group: front annotations flagged to render behind the axes, drawn after
                // all series.
                RenderAnnotations(axis, minimum, maximum, pass, stage, scissor, true, false, segment);
            }
            // The message is passed to mtvel once per call, even when both stock stick checks set
            // it.
            if (featureNotInUse != "")
            {
                var SB = new StringBuilder();
                SB.Append(featureNotInUse);
                mtvel(SB.ToString());
            }
            // Clearing the scissor keeps later drawing from being clipped to this axis.
            m_rd.mttdv(RectangleRD.Empty);
            
            mturc = savedMturc;
            mtuyw = savedMarginLeft;
            mtuyy = savedMarginRight;
            m_viewXY.m_iMarginLeft = mtuyw;
            m_viewXY.m_iMarginRight = mtuyy;
        }
        
        /// <summary>
        /// Takes the segment at segmentIndex from mudcu's mtwxz list on pass 0 and from mtwya on
        /// any other pass; a negative index gives null. Before that it copies mudcu.mtwyb into
        /// axis.mudcx, and the result is also stored in axis.mudcy for the series methods.
        /// </summary>
        private static jjkut SelectXAxisSegment(int pass, AxisX axis, int segmentIndex)
        {
            jjkut segmentInfo = null;
            axis.mudcx = axis.mudcu.mtwyb;
            if (0 <= segmentIndex)
            {
                if (pass == 0)
                {
                    var segments = axis.mudcu.mtwxz;
                    var index = segmentIndex;
                    segmentInfo = segments[index];
                }
                else
                {
                    var segments = axis.mudcu.mtwya;
                    var index = segmentIndex;
                    segmentInfo = segments[index];
                }
            }
            axis.mudcy = segmentInfo;
            return segmentInfo;
        }

        /// <summary>
        /// Draws all series in seriesList that belong to axis. mtybm decides whether to go on and
        /// reports renderBlocks and the total point count; muahu fills per-series arrays, which go
        /// to the renderer in two calls, and then each series gets its scissor, clip region and
        /// line width. With renderBlocks true each series is drawn at once through muebm with its
        /// index; otherwise the state is kept in mtuzs and drawn in one call with -1.
        /// </summary>
        private void RenderBlockSeries(List<BlockSeriesBase> seriesList, ref jjksk hitTestBuffer, AxisX axis, double minimum, double maximum, int pass, int stage)
        {
            // Counts the series on this axis; for example three series all on other axes give 0
            // and the method returns before touching renderer state.
            int discard = 0;
            for (int i = 0; i < seriesList.Count; i++)
            {
                if (seriesList[i].mtwmv == axis) discard++;
            }
            if (discard == 0) return;
            int seriesCount = seriesList.Count;
            bool renderBlocks = false;
            long totalPoints;
            if (!m_viewXY.mtybm<BlockSeriesBase>(minimum, maximum, m_rd, pass, stage, seriesList, out renderBlocks, out totalPoints)) return;

            // The area comes from the segment chosen by SelectXAxisSegment and is combined through
            // mtsnm with axis.mudcp on pass 0 or axis.mudcq otherwise.
            var axisRect = axis.mudcy.mtwyo;
            if (pass == 0)
                axisRect.mtsnm(axis.mudcp);
            else
                axisRect.mtsnm(axis.mudcq);

            // Layered is used when the view has no axis layout.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            {
                if (m_viewXY.m_axisLayout != null)
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            int renderWidth = mtvnn();
            bool reversed = axis.m_bReversed;
            m_rd.mtten(true);
            // mtuzs is kept between calls and rebuilt only when missing or when the first
            // dimension of its mtsoz differs from the series count, so its per-series slots stay
            // aligned with seriesList indexes.
            if (this.mtuzs == null || this.mtuzs.mtsoz.GetLength(0) != seriesCount)
            {
                this.mtuzs = new jjkod(seriesCount);
            }
            this.mtuzs.mtspm = m_viewXY.m_bUseMultithreadingForBlockSeries;
            // These arrays are filled by muahu through ref for series on this axis; a series on
            // another axis gets only a four-float bounds entry, so muebk receives no null bounds.
            ColorRD[] blockColors = new ColorRD[seriesCount];
            float[][] blockBounds = new float[seriesCount][];
            double[][,] blockData = new double[seriesCount][,];
            float[][][] blockVertices = new float[seriesCount][][];
            float[][][,] blockSegments = new float[seriesCount][][,];
            double[][][,] blockValues = new double[seriesCount][][,];
            // Downsampling is chosen when the average points per series exceed twice the render
            // width: width 1000 and 9000 points over 3 series gives 3000 > 2000, so true.
            // seriesCount is nonzero here because at least one series matched the axis.
            bool downsample = renderWidth * 2 < totalPoints / seriesCount;
            for (int i = 0; i < seriesCount; i++)
            {
                if (seriesList[i].mtwmv == axis)
                {
                    seriesList[i].muahu(minimum, maximum, pass, stage, ref blockColors, ref blockBounds, ref blockData, ref blockVertices, ref blockSegments, ref blockValues, renderWidth, reversed, this.mtuzs, false, i, downsample);
                }
                else
                {
                    blockBounds[i] = new float[4];
                }
            }
            m_rd.muebk(blockColors, blockBounds);
            m_rd.muebl(ref hitTestBuffer, blockData, blockVertices, blockValues, this.mtuzs);

            //Then render blocks:
            for (int i = 0; i < seriesCount; i++)
            {
                BlockSeriesBase series = seriesList[i];
                var hasData = series.mtvrc(minimum, maximum);
                // In the gathering mode a slot starts as Empty and is filled again below only when
                // the series is actually set up.
                if (!renderBlocks) this.mtuzs.mtspf[i] = RectangleRD.Empty;
                if (series.m_bVisible && series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
                {
                    // A series is handled when mtzqe is at least 2 or mtvrc reports data for the
                    // range; with data but mtzqe of 1 or less, only mtvsu runs for it.
                    if (series.mtzqe >= 2 || hasData)
                    {
                        var axisY = series.mtwmw;
                        if (axisY != null && series.mtwmv != null && series.mtwmv == axis)
                        {
                            this.mtuzs.mtspn[i] = hasData;
                            // The segment is read at axis.mudcr, the index last set by
                            // RenderXAxisSegments.
                            var segmentInfo = axis.mudcu.mtwxz[axis.mudcr];
                            var segmentRect = segmentInfo.mtwyo;
                            int segmentCount = axis.mudcu.mtwxz.Count;
                            if (0 <= axis.mudcr && axis.mudcr < segmentCount)
                            {
                                segmentRect.mtsnm(axisRect);
                            }
                            // Scissor, clip region and line width are set up only when mtzqe is
                            // above 1.
                            if (1 < series.mtzqe)
                            {
                                float top, height;
                                axisY.GetGraphSegmentTopAndHeight(out top, out height);

                                var seriesScissor = GetBlockSeriesScissor(axis, pass, axisRect, yAxesLayout, series, segmentInfo, segmentCount, top, height);
                                // A series whose scissor has no width is skipped entirely,
                                // including its mtvsu call.
                                if (seriesScissor.Width <= 0f)
                                    continue;
                                this.mtuzs.mtspf[i] = seriesScissor;
                                // Clip the axis scissor by X and Y intervals of the series.
                                if (renderBlocks) m_rd.mttdv(seriesScissor);

                                jjksk clipRegion = null;
                                {
                                    // With clip areas, mtvoc builds the region; in immediate mode
                                    // it is loaded into the renderer with mttdh, mttdg and mtteq
                                    // before the reference is passed to jjksk.mttrk, while in
                                    // gathering mode it is kept in mtspg for the final call.
                                    if (series.m_aClipAreas != null)
                                    {
                                        clipRegion = mtvoc(series, minimum, maximum, top, height);
                                        if (renderBlocks)
                                        {
                                            m_rd.mttdh(mtuuc, 0);
                                            m_rd.mttdg(mtuyl);
                                            m_rd.mtteq(clipRegion);
                                            jjksk.mttrk(ref clipRegion);
                                        }
                                    }
                                    else
                                    {
                                        // No clip areas: Ensure ScissorRegion is null for the series!
                                        series.muanm = null;
                                    }
                                }
                                // Highlighted series draw 2 units wider, for example width 1.5
                                // becomes 3.5.
                                float lineWidth = (float)series.m_dLineWidth;
                                if (series.IsHighlighted()) lineWidth += 2f;
                                this.mtuzs.mtqaa[i] = lineWidth;
                                // Immediate mode draws this series' slot now; gathering mode
                                // records its scissor, clip region and the mtuyl and mtuuc values
                                // for the single -1 call after the loop.
                                if (renderBlocks)
                                {
                                    m_rd.muebm(hitTestBuffer, this.mtuzs, i);
                                }
                                else
                                {
                                    this.mtuzs.mtspf[i] = seriesScissor;
                                    this.mtuzs.mtspg[i] = clipRegion;
                                    this.mtuzs.mtspk = mtuyl;
                                    this.mtuzs.mtspl = mtuuc;
                                }
                                if (renderBlocks)
                                {
                                    // mttdk is called only when a clip region was loaded for this
                                    // series.
                                    if (series.m_aClipAreas != null)
                                    {
                                        // Remove series' clip region:
                                        m_rd.mttdk();
                                    }
                                }
                            }
                            if (renderBlocks) mtvsu(minimum, maximum, series, pass, stage);
                        }

                    }
                }
            }

            // In gathering mode every recorded slot is drawn in this one call.
            if (!renderBlocks)
            {
                // Render once again for mouse hit test buffer
                m_rd.muebm(hitTestBuffer, this.mtuzs, -1);
            }


            // Restores renderer state: no scissor, mtten turned off and the mtsca cull state set
            // back to CounterClockwise.
            m_rd.mttdv(RectangleRD.Empty);
            m_rd.mtten(false);
            m_rd.mtter<Cull>(jjklw.mtsca, Cull.CounterClockwise);
        }

        /// <summary>
        /// Starts from axisRect. When the series limits Y to its segment (Clip or stack segment)
        /// and the layout is Stacked or Segmented, the clip becomes the Y axis segment from top to
        /// top plus height, combined with axisRect. On pass 0 with a valid axis.mudcr it is further
        /// combined with the X segment's rectangle. For example, a Layered layout on pass 1 returns
        /// axisRect unchanged.
        /// </summary>
        private RectangleRD GetBlockSeriesScissor(AxisX axis, int pass, RectangleRD axisRect, YAxesLayout yAxesLayout, BlockSeriesBase series, jjkut segmentInfo, int segmentCount, float top, float height)
        {
            var scissor = axisRect;
            if (series.m_eLimitYToSegment == LimitYToSegment.Clip || series.m_bLimitYToStackSegment)
            {
                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                {

                    RectangleRD segmentArea;
                    // When the border is not drawn behind the series, the segment spans the full
                    // width of the view's mtxxn; otherwise it takes the X and width of the
                    // segment's rectangle.
                    if (!m_viewXY.Border.m_RenderBehindSeries)
                        segmentArea = new RectangleRD(m_viewXY.mtxxn.Left, top, m_viewXY.mtxxn.Width, height);
                    else
                        segmentArea = new RectangleRD(segmentInfo.mtwyo.X, top, segmentInfo.mtwyo.Width, height);

                    segmentArea.mtsnm(axisRect);
                    scissor = segmentArea;
                }
                
            }

            // Handle segmented axes
            if (pass == 0)
            {
                // X-axis
                if (0 <= axis.mudcr && axis.mudcr < segmentCount)
                {
                    var segmentScissor = segmentInfo.mtwyo;
                    segmentScissor.mtsnm(scissor);
                    scissor = segmentScissor;
                }
            }

            return scissor;
        }

        /// <summary>
        /// Draws the view's digital line series on axis with m_rd, or with mtuzw when
        /// useAlternateRenderer is true. A first loop prepares each matching series through muahu;
        /// a second loop, in z-order when enabled, sets scissor and clip and packs the series data
        /// into parallel lists. With renderBlocks true each series is drawn at once and the lists
        /// are cleared; otherwise the lists grow over all series and are drawn together with index
        /// -1.
        /// </summary>
        private void RenderDigitalLineSeries(AxisX axis, double minimum, double maximum, int pass, int stage, bool useAlternateRenderer = false)
        {
            if (m_viewXY.m_listDigitalLineSeries == null)
                return;

            // Counts the series on this axis so the renderer is left untouched when there are
            // none.
            int discard = 0;
            for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++)
            {
                if (m_viewXY.m_listDigitalLineSeries[i].mtwmv == axis) discard++;
            }
            if (discard == 0) return;

            bool renderBlocks = false;
            long totalPoints;
            // Both renderers are cast to IDisposable only to give the conditional expression one
            // type for mtybm.
            if (!m_viewXY.mtybm<BlockSeriesBase>(minimum, maximum, useAlternateRenderer ? (IDisposable) mtuzw : (IDisposable) m_rd, pass, stage, jjkrh.mttjr(m_viewXY.m_listDigitalLineSeries), out renderBlocks, out totalPoints)) return;
            var scaleRect = axis.mudcy.mtwyo;
            if (pass == 0)
                scaleRect.mtsnm(axis.mudcp);
            else
                scaleRect.mtsnm(axis.mudcq);

            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            {
                if (m_viewXY.m_axisLayout != null)
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }


            if (useAlternateRenderer)
            {
                mtuzw.mtten(true);
            }
            else
            {
                m_rd.mtten(true);
            }

            //Set up rendering
            int seriesCount = m_viewXY.m_listDigitalLineSeries.Count;

            // Preparation runs in list order, unlike the drawing loop below, which may follow
            // z-order.
            for (int i = 0; i < seriesCount; i++)
            {
                DigitalLineSeries digitalSeries = m_viewXY.m_listDigitalLineSeries[i];
                if (digitalSeries.m_bVisible && digitalSeries.m_iAssignXAxisIndex >= 0 && digitalSeries.m_iAssignYAxisIndex >= 0)
                {
                    var axisY = digitalSeries.mtwmw;
                    if (axisY != null && digitalSeries.mtwmv != null && digitalSeries.mtwmv == axis)
                    {
                        digitalSeries.muahu(minimum, maximum, pass, stage);
                    }
                }
            }

            if (!useAlternateRenderer) m_rd.muecx();

            // The six lists run in parallel: each collected series adds one entry to every list
            // (null in clippingRects when it has no clip areas), so an index refers to the same
            // series in all of them.
            List<double[,]> points = new List<double[,]>(seriesCount);
            List<ColorRD> colors = new List<ColorRD>(seriesCount);
            List<double[]> series = new List<double[]>(seriesCount);
            List<jjknj[]> limits = new List<jjknj[]>(seriesCount);
            List<RectangleRD> axisScissors = new List<RectangleRD>(seriesCount);
            List<jjksk> clippingRects = new List<jjksk>(seriesCount);
            // Only the mtuzw path can have variable line width, decided by mtuzv.mttbd differing
            // from jjkrr.mttnl; it moves mtuzw's scissor call before the clip setup instead of
            // after it.
            bool variableLineWidth = useAlternateRenderer && !(mtuzv.mttbd == jjkrr.mttnl);

            // seriesIndex counts every series in iteration order, skipped ones included, so it
            // gives the series' position in the z-ordered or list sequence for the immediate draw
            // calls.
            int seriesIndex = -1;
            foreach (DigitalLineSeries digitalSeries in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listDigitalLineSeries.OrderBy(x => x.m_zIndex) : (IEnumerable<DigitalLineSeries>)m_viewXY.m_listDigitalLineSeries)
            {
                seriesIndex++;
                if (digitalSeries.m_bVisible && digitalSeries.m_iAssignXAxisIndex >= 0 && digitalSeries.m_iAssignYAxisIndex >= 0)
                {
                    var axisY = digitalSeries.mtwmw;
                    if (axisY != null && digitalSeries.mtwmv != null && digitalSeries.mtwmv == axis)
                    {
                        var hasData = digitalSeries.mtvrc(minimum, maximum);
                        // Here one unit of mtzqt suffices, unlike the threshold of 2 on mtzqe for
                        // block series.
                        if (digitalSeries.mtzqt >= 1 || hasData)
                        {
                            var segmentInfo = axis.mudcu.mtwxz[axis.mudcr];
                            var segmentRect = segmentInfo.mtwyo;
                            int segmentCount = axis.mudcu.mtwxz.Count;
                            if (0 <= axis.mudcr && axis.mudcr < segmentCount)
                            {
                                segmentRect.mtsnm(scaleRect);
                            }
                            float top, height;
                            axisY.GetGraphSegmentTopAndHeight(out top, out height);
                            var seriesScissor = GetBlockSeriesScissor(axis, pass, scaleRect, yAxesLayout, digitalSeries, segmentInfo, segmentCount, top, height);

                            // Skipping before anything is added keeps the parallel lists aligned
                            // in gathering mode.
                            if (seriesScissor.Width <= 0f)
                                continue;

                            if (renderBlocks)
                            {
                                if (useAlternateRenderer)
                                {
                                    mtuzw.mttdv(seriesScissor);
                                }
                                else
                                {
                                    m_rd.mttdv(seriesScissor);
                                }
                            }
                            else
                            {
                                axisScissors.Add(seriesScissor);
                            }

                            // With variable line width the mtuzw scissor is set before the clip
                            // region is built.
                            if (renderBlocks && variableLineWidth)
                            {
                                mtuzw.mttdv(seriesScissor);
                            }

                            jjksk clipRegion = null;
                            {
                                // The region comes from mtvvh for mtuzw and from mtvoc for m_rd;
                                // in immediate mode it is loaded into the chosen renderer, and in
                                // gathering mode it is stored in clippingRects.
                                if (digitalSeries.m_aClipAreas != null)
                                {
                                    if (useAlternateRenderer)
                                    {
                                        clipRegion = mtvvh(digitalSeries, minimum, maximum, top, height);
                                    }
                                    else
                                    {
                                        clipRegion = mtvoc(digitalSeries, minimum, maximum, top, height);
                                    }
                                    if (renderBlocks)
                                    {
                                        if (useAlternateRenderer)
                                        {
                                            mtuzw.mttdh(mtuuc);
                                            mtuzw.mttdg(mtuzy);
                                            mtuzw.mttdj((object) clipRegion as jjkqy);
                                            mtuzw.mttdi();
                                            object clipObject = clipRegion;
                                            jjksk.mttrk(ref clipObject);
                                        }
                                        else
                                        {
                                            m_rd.mttdh(mtuuc, 0);
                                            m_rd.mttdg(mtuyl);
                                            m_rd.mtteq(clipRegion);
                                        }
                                        jjksk.mttrk(ref clipRegion);
                                    }
                                    else
                                    {
                                        clippingRects.Add(clipRegion);
                                    }
                                }
                                else
                                {
                                    // No clip areas: Ensure ScissorRegion is null for the series!
                                    digitalSeries.muanm = null;
                                    clippingRects.Add(null);
                                }
                            }

                            if (renderBlocks && !variableLineWidth)
                            {
                                mtuzw.mttdv(seriesScissor);
                            }

                            // Normal color is mtsnw; a Blink highlight uses mtuqm, sets mtups and
                            // increments mtuqz, any other highlight uses mtzyb, and every
                            // highlight adds 2 to the line width.
                            var scol = digitalSeries.mtsnw;
                            double sthi = digitalSeries.m_dLineWidth;
                            if (digitalSeries.IsHighlighted())
                            {
                                if (digitalSeries.m_mouseHighlight == Highlight.Blink)
                                {
                                    digitalSeries.mtups = true;
                                    mtuqz++;
                                    scol = mtuqm;
                                }
                                else
                                    scol = digitalSeries.mtzyb;
                                sthi += 2;
                            }

                            // The positions in this nine-value array carry its meaning, from
                            // minimum first to the line width last, so reordering it changes what
                            // the draw call receives.
                            var nisr = new double[]
                            {
                                minimum, digitalSeries.mtzrj, digitalSeries.mtzqz, digitalSeries.mtwmw.m_dMinimum - digitalSeries.m_dOffset, digitalSeries.mtzrk, digitalSeries.mtzra, digitalSeries.mtzqd, digitalSeries.mtzqt, sthi
                            };

                            points.Add(digitalSeries.mtzqp);
                            series.Add(nisr);
                            limits.Add(digitalSeries.muagu);
                            colors.Add(scol);

                            // In immediate mode the lists hold only this series, since they are
                            // cleared after each draw; the scissor then returns to the axis area
                            // and any clip region is removed before mtvsu runs.
                            if (renderBlocks)
                            {
                                if (useAlternateRenderer)
                                {
                                    //Draw add renders immediately.
                                    mtuzw.mttet(points, colors, series, limits, axisScissors, clippingRects, mtuuc, mtuzy, ref m_viewXY.mtxwz, variableLineWidth, seriesIndex);
                                    mtuzw.mttdv(scaleRect);
                                    mtuzw.mtten(false);
                                    if (digitalSeries.m_aClipAreas != null)
                                    {
                                        mtuzw.mttdk();
                                    }
                                }
                                else
                                {
                                    //Draw add renders immediately.
                                    m_rd.muecy(points, colors, series, limits, axisScissors, clippingRects, mtuuc, mtuyl, ref m_viewXY.mtxwz, seriesIndex);
                                    m_rd.mttdv(scaleRect);
                                    m_rd.mtten(false);

                                    if (digitalSeries.m_aClipAreas != null)
                                    {
                                        // Remove series' clip region:
                                        m_rd.mttdk();
                                    }
                                }

                                mtvsu(minimum, maximum, digitalSeries, pass, stage);

                                // Clearing here makes the next series draw alone rather than
                                // redraw earlier ones.
                                points.Clear();
                                colors.Clear();
                                series.Clear();
                                limits.Clear();
                                axisScissors.Clear();
                                clippingRects.Clear();
                            }
                        }
                    }
                }
            }

            // In gathering mode all collected series are drawn in one call with -1.
            if (!renderBlocks)
            {
                if (useAlternateRenderer)
                {
                    // Render once again for mouse hit test buffer
                    mtuzw.mttet(points, colors, series, limits, axisScissors, clippingRects, mtuuc, mtuzy, ref m_viewXY.mtxwz, variableLineWidth, -1);
                }
                else
                {
                    // Render once again for mouse hit test buffer
                    m_rd.muecy(points, colors, series, limits, axisScissors, clippingRects, mtuuc, mtuyl, ref m_viewXY.mtxwz, -1);
                }
            }

            // Restores the chosen renderer's scissor and mtten; only m_rd also has its mtsca cull
            // state set back to CounterClockwise.
            if (useAlternateRenderer)
            {
                //Reset Rendering Engine
                mtuzw.mttdv(RectangleRD.Empty);
                mtuzw.mtten(false);
            }
            else
            {
                //Reset Rendering Engine
                m_rd.mttdv(RectangleRD.Empty);
                m_rd.mtten(false);
                m_rd.mtter<Cull>(jjklw.mtsca, Cull.CounterClockwise);
            }
        }
        /// <summary>
        /// For each of the first axisCount X axes, draws the axis through mtvqk with pass 0 and
        /// stage 1. When m_iGridSegmentIndex is a valid grid segment, the axis area is set from
        /// GetXAxisArea and clipped vertically to that segment; top 100 and bottom 250 give a
        /// scissor height of 150. Each entry of mtwxz is drawn with its own range from mtsha to
        /// mtshb, with mudcr set to its index; without that list the axis' full range is drawn with
        /// a null segment. The scissor is cleared only when it was set.
        /// </summary>
        private void RenderXAxisSegments(int axisCount)
        {
            for (int i = 0; i < axisCount; i++)
            {
                AxisX axis = m_viewXY.m_listXAxes[i];
                int segmentIndex = axis.m_iGridSegmentIndex;
                bool scissorSet = false;
                if (segmentIndex >= 0 && segmentIndex < m_viewXY.mtxxk.SegmentCount)
                {
                    axis.mudcp = GetXAxisArea(axis);
                    var segmentScissor = new RectangleRD(axis.mudcp.Left, m_viewXY.mtxxk.SegmentTops[segmentIndex], axis.mudcp.Width, m_viewXY.mtxxk.SegmentBottoms[segmentIndex] - m_viewXY.mtxxk.SegmentTops[segmentIndex]);
                    m_rd.mttdv(segmentScissor);
                    scissorSet = true;
                }

                if (axis.mudcu.mtwxz != null && 0 <= axis.mudcu.mtwxz.Count)
                {
                    for (int j = 0; j < axis.mudcu.mtwxz.Count; j++)
                    {
                        axis.mudcr = j;
                        mtvqk(axis, 0, 1, axis.mudcu.mtwxz[j].mtsha, axis.mudcu.mtwxz[j].mtshb, i, axis.mudcu.mtwxz[j]);
                    }
                }
                else
                {
                    axis.mudcr = 0;
                    mtvqk(axis, 0, 1, axis.m_dMinimum, axis.m_dMaximum, i, null);
                }

                if (scissorSet)
                {
                    m_rd.mttdv(RectangleRD.Empty);
                }
            }
        }
        /// <summary>
        /// Returns the view's mtxxn rectangle for any axis.
        /// </summary>
        private RectangleRD GetXAxisArea(AxisX axis)
        {
            return m_viewXY.mtxxn;
        }
        /// <summary>
        /// Draws annotations on axis whose m_bBehind and m_bRenderBehindAxes match the two flags,
        /// so one call handles one group. mtuyt is rebuilt per call from the mudns of grouped
        /// annotations that mtvsj reports as non-empty and is passed to mttdr once at the end.
        /// mtuyk gathers each drawn annotation only once, although this runs several times per
        /// axis.
        /// </summary>
        private void RenderAnnotations(AxisX axis, double minimum, double maximum, int pass, int stage, RectangleRD scissor, bool renderBehindAxes, bool behind, jjkut segment = null)
        {
            mtuyt.Clear();
            foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                if (annotation != null)
                    annotation.muegn(m_viewXY);

                // Each annotation is updated with the view through muegn before the filter, so
                // hidden annotations and ones on other axes are updated as well.
                if (annotation.m_bVisible && annotation.mtwmv == axis && annotation.m_bBehind == behind && annotation.m_bRenderBehindAxes == renderBehindAxes)
                {
                    annotation.mudns.Clear();

                    if (mtvsj(minimum, maximum, pass, stage, scissor, annotation, segment) != RectangleRD.Empty)
                    {
                        if (annotation.m_bLayerGrouping)
                            mtuyt.AddRange(annotation.mudns);

                        if (!mtuyk.Contains(annotation))
                            mtuyk.Add(annotation);
                    }
                }
            }

            m_rd.mttdr(this.mtuyt, false);
        }
        #endregion
    }
}
