/*
 * Renders XY line and point series through the chart's rendering device m_rd, as part of the
 * LightningChart control class. qbufr handles one X axis for one pass. It gathers the drawable
 * line series of that axis and either hands them straight to qbufw, or first draws them into an
 * offscreen target that is then drawn back through a blur effect. qbufw walks the series, sets up
 * a multi-color palette effect when a series uses a value-range palette (qbufx and qbufs supply
 * its parameters), clips each series to its axis segment, and draws its line, points and error
 * bars. qbuft, qbufu and qbufv spread one per-series drawing call over several threads, and pass 0
 * uses the X axis rectangle nvktx where pass 1 uses nvkty.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.Geometry;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Beziers;
using ElvaRo.WinForms.Charting.NodeList;
using ElvaRo.WinForms.Charting.NodeProperties;
using ElvaRo.WinForms.Charting.PieChart;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Styles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewEventManager;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Designer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using SharpDX.Mathematics.Interop;
namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : global::System.Windows.Forms.UserControl, global::ElvaRo.WinForms.Charting.IChartNode, global::ElvaRo.WinForms.Charting.IChartNodeInt, global::System.IDisposable
    {
        /// <summary>
        /// Draws the line series bound to axisX for one pass, which must be 0 or 1. A null m_rd,
        /// any other pass value, an axis without line series, or no series passing the selection
        /// below leaves the call without drawing anything.
        /// </summary>
        private void qbufr(global::ElvaRo.WinForms.Charting.Axes.AxisX axisX, double rangeMin, double rangeMax, int pass, int stage)
        {
            if (this.m_rd == null)
                return;

            if (pass < 0 || pass > 1)
                return;

            var seriesOfAxis = this.m_viewXY.GetLineSeriesOfAxisX(axisX);
            if (seriesOfAxis.Count < 1)
                return;

            var visibleSeries = new System.Collections.Generic.List<global::ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase>();
            // A series is drawn when it is visible and ycjjf() agrees, or whenever qbufp accepts
            // it. ysrit runs on every series of the axis, whether it is selected or not.
            foreach (var series in seriesOfAxis)
            {
                if ((series.m_bVisible && series.ycjjf()) || this.qbufp(series))
                    visibleSeries.Add(series);

                if (series != null)
                    series.ysrit(this.m_viewXY);
            }

            if (visibleSeries.Count < 1)
                return;

            // The direct path is taken only when m_enhancedAA is a non-default value other than
            // IfNotSupportedByHardware, or is IfNotSupportedByHardware on a device where mcrkr()
            // is true. Every other case goes through the offscreen target and blur.
            if (this.m_renderOptions.m_renderOptionsViewXY.m_enhancedAA != default(global::ElvaRo.WinForms.Charting.EnhancedAntiAliasing) && 
                !(this.m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == global::ElvaRo.WinForms.Charting.EnhancedAntiAliasing.IfNotSupportedByHardware && 
                    !this.m_rd.mcrkr()))
            {
                this.qbufw(visibleSeries, pass, axisX, rangeMin, rangeMax, false, stage);
            }
            else
            {
                // The offscreen target is sized oapci by oapch, and the target in use from mcrke
                // is kept so it can be bound again afterwards.
                var width = this.oapci;
                var height = this.oapch;
                var previousTarget = this.m_rd.mcrke();

                // An existing target handle oapde is kept only while mcrpg accepts it for these
                // dimensions; otherwise it goes to hqdqd by reference. A negative handle after
                // that step gets a new target from mcrhb.
                if (0 <= this.oapde && !this.m_rd.mcrpg(this.oapde, width, height))
                    this.hqdqd(ref this.oapde);

                if (this.oapde < 0)
                {
                    this.oapde = this.m_rd.mcrhb(width, height);
                }
                this.m_rd.mcroq(0, ref this.oapde, false);

                // The clear color is the graph fill's nvjes with alpha forced to 0; without a
                // graph fill, ColorRD.White is used.
                if (this.m_viewXY.m_fillGraph != null)
                {
                    var clearColor = global::ElvaRo.RenderingDefinitions.ColorRD.FromArgb(0, this.m_viewXY.m_fillGraph.nvjes);
                    this.m_rd.mcrgi(clearColor);
                }
                else
                {
                    this.m_rd.mcrgi(global::ElvaRo.RenderingDefinitions.ColorRD.White);
                }

                this.qbufw(visibleSeries, pass, axisX, rangeMin, rangeMax, false, stage);

                // The clip in force is saved, then replaced by the pass's axis rectangle while the
                // offscreen result is drawn back.
                var previousClip = this.m_rd.mcrjw();

                if (pass == 1)
                    this.m_rd.mcroc(axisX.nvkty);

                else
                    this.m_rd.mcroc(axisX.nvktx);

                this.m_rd.mcrhq(this.m_rd.mcrlg(global::ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect));

                // If the blur effect from mcrlg is not ready (mcrho false), the previous target
                // and clip are restored. The series are then drawn a second time straight into the
                // previous target, so they still appear without the effect.
                if (!this.m_rd.mcrho())
                {
                    this.m_rd.mcroq(0, ref previousTarget, true);
                    this.m_rd.mcroc(previousClip);
                    this.qbufw(visibleSeries, pass, axisX, rangeMin, rangeMax, false, stage);
                    this.m_rd.mcrjl(false);
                    return;
                }

                this.m_rd.mcroq(0, ref previousTarget, true);
                previousTarget = -1;

                // The effect receives the reciprocal of width minus one and of height minus one.
                // For example, an 801 by 601 target gives 1/800 = 0.00125 and 1/600 ≈ 0.00167.
                this.m_rd.mcrhp(global::tcxcn.pwimw(17556));
                this.m_rd.mcrhj();
                this.m_rd.mcrhy(global::tcxcn.pwimw(17539), (float)1f / (width - 1));
                this.m_rd.mcrhy(global::tcxcn.pwimw(17662), (float)1f / (height - 1));
                this.m_rd.mcrhl();
                this.m_rd.mcrhk(0);

                // When oapfq is 9 the target is drawn one pixel narrower and shorter than its
                // size; otherwise it is drawn at full size.
                if (this.oapfq == 9)
                {
                    this.m_rd.mcrjb(this.oapde, 0, 0, width - 1, height - 1);
                }
                else
                {
                    this.m_rd.mcrjb(this.oapde, 0, 0, width, height);
                }

                // mcrhn and mcrhm follow the drawing here in the same order qbufw uses after
                // palette lines, and then the saved clip is restored.
                this.m_rd.mcrhn();
                this.m_rd.mcrhm();
                this.m_rd.mcroc(previousClip);
            }

            // Both the direct and the offscreen path end with mcrjl(false).
            this.m_rd.mcrjl(false);
        }



        /// <summary>
        /// Sends each palette step to the current effect as two parameters whose names are a
        /// looked-up prefix, the step index and a suffix: the Y-axis coordinate of the step's
        /// m_dMaxValue, and its color. The step count is sent last. Steps are rebuilt by ysrip
        /// first when nvjhk and m_listSteps differ in count, with a null m_listSteps counting as
        /// zero.
        /// </summary>
        private void qbufs(global::ElvaRo.WinForms.Charting.Axes.AxisY axisY, global::ElvaRo.WinForms.Charting.ValueRangePalette palette, bool halfTransparent)
        {
            if (palette.nvjhk.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
                palette.ysrip();

            var count = palette.nvjhk.Count;
            for (var index = 0; index < count; index++)
            {
                var indexText = index.ToString();
                var maxCoord = axisY.umqef(palette.nvjhk[index].m_dMaxValue);
                var maxName = global::tcxcn.pwimw(17653) + indexText + global::tcxcn.pwimw(17617);
                this.m_rd.mcrhy(maxName, maxCoord);

                var color = palette.nvjhk[index].nvjes;
                // Alpha is halved with integer division, so 255 becomes 127 and 1 becomes 0, while
                // R, G and B stay as they are.
                if (halfTransparent)
                    color = global::ElvaRo.RenderingDefinitions.ColorRD.FromArgb(color.A / 2, color.R, color.G, color.B);

                var colorValue = global::tcwux.vvypu(color);
                var colorName = global::tcxcn.pwimw(17623) + indexText + global::tcxcn.pwimw(17617);
                this.m_rd.mcrhy(colorName, colorValue);
            }

            // With zero steps no indexed pairs are sent and the count is set to 0.
            this.m_rd.mcrhy(global::tcxcn.pwimw(17722), count);
        }








        /// <summary>
        /// Calls qbufy once per point-line series with the same stage, range, offset, pass and
        /// pointLine. With two or more series, Parallel.For runs the calls on thread-pool threads
        /// under the tcwnw.ctisa options, so they may overlap and finish in any order, and the
        /// method returns only after all have run. An exception there reaches the caller wrapped in
        /// an AggregateException, while a single series runs on the calling thread and throws
        /// directly. An empty list does nothing.
        /// </summary>
        private void qbuft(System.Collections.Generic.List<global::ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase> seriesList, int pass, double offset, int stage, double rangeMin, double rangeMax, bool pointLine)
        {
            var count = seriesList.Count;
            if (count == 0)
                return;

            if (1 < count)
            {
                System.Threading.Tasks.Parallel.For(0, count, global::tcwnw.ctisa, index =>
                {
                    this.qbufy(seriesList[index], stage, rangeMin, rangeMax, offset, pass, pointLine);
                });
            }
            else
            {
                for (var index = 0; index < count; index++)
                    this.qbufy(seriesList[index], stage, rangeMin, rangeMax, offset, pass, pointLine);
            }
        }

        /// <summary>
        /// Same fan-out as qbuft for high-low series through qbugb. It passes stage before the
        /// range, offset and pass, an order that differs from this method's own parameters.
        /// </summary>
        private void qbufu(System.Collections.Generic.IList<global::ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase> seriesList, int pass, double offset, int stage, double rangeMin, double rangeMax)
        {
            var count = seriesList.Count;
            if (count == 0)
                return;

            if (1 < count)
            {
                System.Threading.Tasks.Parallel.For(0, count, global::tcwnw.ctisa, index =>
                {
                    this.qbugb(seriesList[index], stage, rangeMin, rangeMax, offset, pass);
                });
            }
            else
            {
                for (var index = 0; index < count; index++)
                    this.qbugb(seriesList[index], stage, rangeMin, rangeMax, offset, pass);
            }
        }

        /// <summary>
        /// Same fan-out for stock series through qbufz, which also receives axisX so each call can
        /// read the axis.
        /// </summary>
        private void qbufv(System.Collections.Generic.IList<global::ElvaRo.WinForms.Charting.SeriesXY.StockSeries> seriesList, int pass, double offset, int stage, global::ElvaRo.WinForms.Charting.Axes.AxisX axisX, double rangeMin, double rangeMax)
        {
            var count = seriesList.Count;
            if (count == 0)
                return;

            if (1 < count)
            {
                System.Threading.Tasks.Parallel.For(0, count, global::tcwnw.ctisa, index =>
                {
                    this.qbufz(seriesList[index], stage, axisX, rangeMin, rangeMax, offset, pass);
                });
            }
            else
            {
                for (var index = 0; index < count; index++)
                    this.qbufz(seriesList[index], stage, axisX, rangeMin, rangeMax, offset, pass);
            }
        }










        /// <summary>
        /// Draws every series in seriesList into the current target for one pass, each clipped to
        /// the pass's axis rectangle and narrowed further where segments apply. ignoreVisibility
        /// lets hidden series be drawn as well.
        /// </summary>
        private void qbufw(System.Collections.Generic.List<global::ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase> seriesList, int pass, global::ElvaRo.WinForms.Charting.Axes.AxisX axisX, double rangeMin, double rangeMax, bool ignoreVisibility, int stage, int index = -1)
        {
            global::ElvaRo.RenderingDefinitions.RectangleRD graphRect;
            if (pass == 0)
                graphRect = axisX.nvktx;
            else
                graphRect = axisX.nvkty;

            // This first loop runs over all series, hidden ones included. It rebuilds stale
            // palette steps and finds the largest step count, which sizes one MultiColorLineEffect
            // shared by every palette series in the list. Series with 3 and 5 steps, for example,
            // give maxStepCount 5.
            var maxStepCount = 0;
            var usePalette = false;
            YAxesLayout yAxesLayout;

            foreach (var series in seriesList)
            {
                var stepCount = series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0;
                if (series.m_palette.nvjhk == null || stepCount != series.m_palette.nvjhk.Count)
                    series.m_palette.ysrip();

                if (maxStepCount < series.m_palette.nvjhk.Count)
                    maxStepCount = series.m_palette.nvjhk.Count;

                usePalette |= series.m_bUsePalette && series.m_palette != null && stepCount > 0;
            }

            if (usePalette)
            {
                m_rd.mcrhq(m_rd.mcrlg(
                    global::ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect,
                    new int[] { maxStepCount }));

                // If the palette effect is not ready, the method returns before drawing any
                // series, including those without a palette.
                if (!m_rd.mcrho())
                {
                    return;
                }

                m_rd.mcrhp(global::tcxcn.pwimw(17690));
            }

            // Layered is assumed when the view has no axis layout; only Stacked and Segmented
            // change clipping below.
            yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null) yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

            // This anti-aliasing setting from mcrfy() holds only until each drawn series sets its
            // own from its line style.
            m_rd.mcrjl(!m_rd.mcrfy());

            foreach (var series in seriesList)
            {
                if ((!series.m_bVisible && !ignoreVisibility)) continue;
                if ((series.m_iAssignXAxisIndex < 0) || (series.m_iAssignYAxisIndex < 0)) continue;

                if (!series.fofpu(this.m_viewXY))
                {
                    series.ysrit(m_viewXY);
                }

                // A series that passes the index checks above but is rejected by rovpr or rovps
                // throws a ChartException instead of being skipped.
                if (!m_viewXY.rovpr(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                        global::tcxcn.pwimw(17685), false);
                }

                if (!m_viewXY.rovps(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                        global::tcxcn.pwimw(17739), false);
                }

                // A series without nvjga falls back to the view's Y axis at m_iAssignYAxisIndex.
                // An index past the end of that list skips the series without an error.
                var axisY = series.nvjga;
                if (axisY == null)
                {
                    int yAxisCount = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0);
                    if (series.m_iAssignYAxisIndex >= yAxisCount)
                    {
                        continue;
                    }

                    axisY = m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
                }

                if (series.nvjfz == null || series.nvkcm)
                    continue;

                // usePalette is reused here for this series alone and decides from now on whether
                // it draws through the palette effect.
                usePalette = series.m_bUsePalette && series.m_palette != null &&
                        (series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0;

                if (usePalette)
                {
                    this.qbufx(axisY, series.m_palette);
                    m_rd.mcrhj();
                }

                m_rd.mcrjl(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                var clipRect = graphRect;

                float segmentTop, segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                // With m_bLimitYToStackSegment in a Stacked or Segmented layout, the vertical
                // extent becomes the Y axis segment from GetGraphSegmentTopAndHeight. The
                // horizontal extent is the view's nvjlz, unless the border renders behind series
                // and nvktz is a valid index into nvkuc.vumsz, in which case that segment's esqoo
                // is used. The rectangle then goes through jowis with graphRect.
                if (series.m_bLimitYToStackSegment)
                {
                    if (yAxesLayout == YAxesLayout.Stacked ||
                        yAxesLayout == YAxesLayout.Segmented)
                    {
                        var stackRect = new global::ElvaRo.RenderingDefinitions.RectangleRD();

                        if (!m_viewXY.Border.m_RenderBehindSeries ||
                            axisX.nvktz < 0 || axisX.nvktz >= axisX.nvkuc.vumsz.Count)
                        {
                            stackRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(
                                m_viewXY.nvjlz.Left, segmentTop, m_viewXY.nvjlz.Width, segmentHeight);
                        }
                        else
                        {
                            var segment = axisX.nvkuc.vumsz[axisX.nvktz];
                            stackRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(
                                segment.esqoo.X, segmentTop, segment.esqoo.Width, segmentHeight);
                        }

                        stackRect.jowis(graphRect);
                        clipRect = stackRect;
                    }
                }

                // In pass 0 the clip is further bounded by the X axis segment nvktz when that
                // index exists. A series continuous over a scale break, with esqon at 0 or above,
                // is widened by that break's m_dGap. For example X 100, Width 200 and gap 10 span
                // 100 to 310, and on a reversed axis X becomes 90, so the span is 90 to 300.
                if (pass == 0)
                {
                    int segmentCount = axisX.nvkuc.vumsz.Count;

                    if (0 <= axisX.nvktz && axisX.nvktz < segmentCount)
                    {
                        var segment = axisX.nvkuc.vumsz[axisX.nvktz];

                        var segmentRect = segment.esqoo;
                        if (series.m_bContinuousOverScaleBreak)
                        {
                            if (0 <= segment.esqon)
                            {
                                float gap = (float)axisX.nvkuo[segment.esqon].m_dGap;
                                segmentRect.Width += gap;
                                if (axisX.m_bReversed)
                                {
                                    segmentRect.X -= gap;
                                }
                            }
                        }

                        segmentRect.jowis(clipRect);
                        clipRect = segmentRect;
                    }
                }

                // A clip without width skips the series. When palette state was set by mcrhj,
                // mcrhm is still called first, as at the normal end of palette drawing.
                if (clipRect.Width <= 0)
                {
                    if (usePalette)
                        m_rd.mcrhm();

                    continue;
                }

                m_rd.mcroc(clipRect);

                // With nvkdy set, mcrgk and mcrim run, then a geometry from qbuda over the range
                // and Y segment goes to mcrgj and then to tcwpc.fdmrr. The mcrid at the end of the
                // loop body is paired with this step. Without nvkdy, nvkdz is cleared.
                if (series.nvkdy != null)
                {
                    m_rd.mcrgk(oapeu, 0);
                    m_rd.mcrim(this.oapjc);
                    var clipGeometry = this.qbuda(series, rangeMin, rangeMax, segmentTop, segmentHeight);
                    m_rd.mcrgj(clipGeometry);
                    global::tcwpc.fdmrr(ref clipGeometry);
                }
                else
                {
                    series.nvkdz = null;
                }

                // Only PointLineSeries and FreeformPointLineSeries have error-bar settings here.
                // Showing X or Y errors draws them through qbugo before the line, under the clip
                // and palette state already set.
                bool errorBarsVisible = false;
                if (series is PointLineSeries)
                {
                    var pointLineSeries = series as PointLineSeries;
                    errorBarsVisible = pointLineSeries.m_errorBarSettings.m_bShowXError | pointLineSeries.m_errorBarSettings.m_bShowYError;
                }
                else if (series is FreeformPointLineSeries)
                {
                    var freeformSeries = series as FreeformPointLineSeries;
                    errorBarsVisible = freeformSeries.m_errorBarSettings.m_bShowXError | freeformSeries.m_errorBarSettings.m_bShowYError;
                }

                if (usePalette)
                {
                    m_rd.mcrhk(0);
                }

                if (errorBarsVisible)
                {
                    this.qbugo(series, pass, 0, false);
                }

                // Pass 0 reads the line geometry lists at ycjjh(); pass 1 always takes the first
                // entry of nvkco. In Scrolling mode the geometry is drawn with mcrje; otherwise it
                // goes through mcrjj with nvkda and nvkam when nvkda is set. An empty list draws
                // no line.
                var dataIndex = series.ycjjh();
                if ((series.m_bVisible || ignoreVisibility) && series.m_bLineVisible)
                {
                    if (pass == 0)
                    {
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                        {
                            if (series.nvkcn[dataIndex].mvwjx.Count > 0)
                            {
                                m_rd.mcrje(series.nvkcn[dataIndex].mvwjx[0]);
                            }
                        }
                        else
                        {
                            global::tcwpc lineGeometry = null;

                            if (series.nvkcn[dataIndex].mvwjx.Count > 0)
                            {
                                lineGeometry = series.nvkcn[dataIndex].mvwjx[0];
                            }

                            if (lineGeometry != null)
                            {
                                if (series.nvkda != null)
                                {
                                    m_rd.mcrjj(series.nvkda, lineGeometry, series.nvkam);
                                }
                                else
                                {
                                    m_rd.mcrje(lineGeometry);
                                }
                            }
                        }
                    }
                    else if (series.nvkco.Count > 0)
                    {
                        m_rd.mcrje(series.nvkco[0]);
                    }
                }

                // The palette effect ends before the points, so points are drawn without it.
                if (usePalette)
                {
                    m_rd.mcrhn();
                    m_rd.mcrhm();
                }

                if ((series.m_bVisible || ignoreVisibility) && series.m_bPointsVisible)
                {
                    // With a non-negative nvkcy, points are drawn from that handle over the
                    // rectangle jowiq builds from the pass's axis rectangle and the view's nvjlz.
                    // nvkcz records its top-left corner, and oapej is set to the negation of mcrla
                    // for the handle.
                    if (0 <= series.nvkcy)
                    {
                        var pointsRect = new global::ElvaRo.RenderingDefinitions.RectangleRD();

                        if (pass == 0)
                            pointsRect = global::ElvaRo.RenderingDefinitions.RectangleRD.jowiq(axisX.nvktx, this.m_viewXY.nvjlz);
                        else
                            pointsRect = global::ElvaRo.RenderingDefinitions.RectangleRD.jowiq(axisX.nvkty, this.m_viewXY.nvjlz);

                        series.nvkcz = new global::ElvaRo.RenderingDefinitions.PointFloat(pointsRect.X, pointsRect.Y);

                        this.oapej = !m_rd.mcrla(series.nvkcy);

                        // The edges are truncated to int. Unless oapfq is 9, the drawn size is one
                        // pixel larger, so 400.6 by 300.2 becomes 401 by 301.
                        if (this.oapfq == 9)
                        {
                            m_rd.mcrjb(series.nvkcy, (int)pointsRect.Left, (int)pointsRect.Top,
                                (int)pointsRect.Width, (int)pointsRect.Height);
                        }
                        else
                        {
                            m_rd.mcrjb(series.nvkcy, (int)pointsRect.Left, (int)pointsRect.Top,
                                (int)pointsRect.Width + 1, (int)pointsRect.Height + 1);
                        }
                    }
                    else
                    {
                        // Without a point handle, point geometry is drawn with the point style's
                        // anti-aliasing, from nvkcr at ycjjh() in pass 0 or the first entry of
                        // nvkcs in pass 1.
                        m_rd.mcrjl(series.m_pointStyle.m_bAntialiasing);

                        if (pass == 0)
                        {
                            if (series.nvkcr[dataIndex].mvwjx.Count > 0)
                            {
                                m_rd.mcrje(series.nvkcr[dataIndex].mvwjx[0]);
                            }
                        }
                        else
                        {
                            if (series.nvkcs.Count > 0)
                            {
                                m_rd.mcrje(series.nvkcs[0]);
                            }
                        }
                    }
                }

                // qbuhh runs for each series that reached this point, whether or not its line or
                // points were shown, while the series clip is still in force.
                this.qbuhh(rangeMin, rangeMax, series, pass, stage);

                if (series.nvkdy != null)
                    m_rd.mcrid();
            }

        }

        /// <summary>
        /// Chooses a kerwz mode from the Y axis scale type, the palette type and m_bReversed, then
        /// loads the palette into the effect. Gradient palettes get one pair of modes on a linear
        /// axis and another pair on other scales. Every other palette type uses yxkdi when reversed
        /// and dmto otherwise, on any scale.
        /// </summary>
        private void qbufx(global::ElvaRo.WinForms.Charting.Axes.AxisY axisY, global::ElvaRo.WinForms.Charting.ValueRangePalette palette)
        {
            var mode = kerwz.akcht;

            if (axisY.m_scaleType == global::ElvaRo.WinForms.Charting.Axes.AxisScaleType.Linear)
            {
                if (palette.m_type == global::ElvaRo.WinForms.Charting.PaletteType.Gradient)
                    mode = axisY.m_bReversed ? kerwz.dkhic : kerwz.aqjzv;
                else
                    mode = axisY.m_bReversed ? kerwz.yxkdi : kerwz.dmto;
            }
            else
            {
                if (palette.m_type == global::ElvaRo.WinForms.Charting.PaletteType.Gradient)
                    mode = axisY.m_bReversed ? kerwz.mvxbm : kerwz.lzml;
                else if (palette.m_type == global::ElvaRo.WinForms.Charting.PaletteType.Steps)
                    mode = axisY.m_bReversed ? kerwz.yxkdi : kerwz.dmto;
                else
                {
                    mode = axisY.m_bReversed ? kerwz.yxkdi : kerwz.dmto;
                }
            }

            // A palette without steps sends nothing to the effect.
            if (palette.nvjhk.Count < 1)
                return;

            this.qbufs(axisY, palette, false);
            // The range sent runs from the axis coordinate of palette.m_dMinValue to that of the
            // last step's m_dMaxValue, and mcrhl follows once every parameter is set.
            this.m_rd.mcrhy(global::tcxcn.pwimw(17801), (int)mode);
            this.m_rd.mcrhy(global::tcxcn.pwimw(17797), axisY.umqef(palette.m_dMinValue));
            this.m_rd.mcrhy(global::tcxcn.pwimw(17903), axisY.umqef(palette.nvjhk[palette.nvjhk.Count - 1].m_dMaxValue));
            this.m_rd.mcrhl();
        }












    }
}
