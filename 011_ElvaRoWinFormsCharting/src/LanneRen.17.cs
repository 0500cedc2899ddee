/*
 * Renders the XY view in a fixed sequence of stages. First it resets the renderer, attaches the
 * view and its axes to this control, refreshes the cached series, annotation, cursor and marker
 * counts, and recomputes margins and the graph rectangle. It then stops early when an axis list is
 * empty, the graph area has no size, qbudf reports true, or no X axis has any page segments. The
 * drawing layers run in this order: map and intensity, static grids behind, grid behind series,
 * each X axis's pages, grid in front, zoom rectangles, a second per-axis pass for annotations, and
 * the data cursor. RenderXAxisPages works out one or two page rectangles per X axis and passes
 * each page either to qbucr or to RenderAnnotationsForPages. RenderAnnotationsForPages overwrites
 * the shared margin fields for each segment and restores them before it returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// The order of steps matters: margins, layout and the graph rectangles are computed before
        /// anything is drawn, and several steps read fields written by earlier ones, such as nvjlv,
        /// nvjly and nvjlz.
        /// </summary>
        private void RenderViewXY()
        {
            // These two calls come before the null check, so they run on every render, including
            // one with no view.
            m_rd.mcrga();
            qbtuq();
            if (m_viewXY == null)
            {
                return;
            }
            // If the view is still owned by another chart, ysrit is called with this control
            // before any of its state is read.
            if (m_viewXY.OwnerChart != this)
            {
                m_viewXY.ysrit(this);
            }
            // Rendering needs at least one X axis and one Y axis. Otherwise it returns before any
            // cached counts or margins are updated.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
            {
                return;
            }
            // This flag is ORed over the visible X and Y axes. A single visible logarithmic axis
            // is enough to set it.
            bool anyLogarithmic = false;
            IList<ElvaRo.WinForms.Charting.Axes.AxisX> xAxes;
            if (m_viewXY.m_listXAxes != null)
            {
                xAxes = m_viewXY.m_listXAxes;
                // For each X axis, the loop calls ysrit with the view and records a logarithmic
                // scale if the axis is visible. It then disposes and clears the previous
                // ScaleBreak list and rebuilds it with ctlne over the full double range,
                // discarding both out values.
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX axisX in xAxes ?? Array.Empty<ElvaRo.WinForms.Charting.Axes.AxisX>())
                {
                    if (axisX != null)
                    {
                        axisX.ysrit(m_viewXY);
                    }
                    if (axisX.m_bVisible)
                    {
                        anyLogarithmic |= axisX.m_scaleType == ScaleType.Logarithmic;
                    }
                    if (axisX.nvkuo != null)
                    {
                        ExtensionsClass.DisposeAllAndClear<ElvaRo.WinForms.Charting.Axes.ScaleBreak>(axisX.nvkuo);
                    }
                    axisX.nvkuo = axisX.ctlne(double.MinValue, double.MaxValue, out _, out _, true);
                }
            }
            IList<ElvaRo.WinForms.Charting.Axes.AxisY> yAxes;
            if (m_viewXY.m_listYAxes != null)
            {
                yAxes = m_viewXY.m_listYAxes;
                foreach (ElvaRo.WinForms.Charting.Axes.AxisY axisY in yAxes ?? Array.Empty<ElvaRo.WinForms.Charting.Axes.AxisY>())
                {
                    if (axisY != null)
                    {
                        axisY.ysrit(m_viewXY);
                    }
                    if (axisY.m_bVisible)
                    {
                        anyLogarithmic |= axisY.m_scaleType == ScaleType.Logarithmic;
                    }
                }
            }
            // This writes Off back into the zoom/pan settings object. The aspect ratio therefore
            // stays off after the logarithmic axis is gone, unless it is set again.
            if (anyLogarithmic && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null && m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
            {
                m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
            }
            // oapjz and oapkf are captured before layout so that qbucq receives the values they
            // had before this render.
            int layoutStateA = oapjz;
            int layoutStateB = oapkf;
            int visibleSeriesCount = 0;
            IList<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY> all2DSeries = m_viewXY.GetAll2DSeries();
            int seriesCount = all2DSeries.Count;
            // The loop counts visible series. For point-line series it also caches the
            // event-marker count in nvkch, which is 0 when that list is null.
            foreach (ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY item in all2DSeries)
            {
                if (item.m_bVisible)
                {
                    visibleSeriesCount++;
                }
                if (item is ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase)
                {
                    ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase pointLineSeriesBase = item as ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase;
                    pointLineSeriesBase.nvkch = ((pointLineSeriesBase.m_listSeriesEventMarkers != null) ? pointLineSeriesBase.m_listSeriesEventMarkers.Count : 0);
                }
            }
            // The flag compares the total and visible counts with those stored on the previous
            // render. For example, 3 series with 2 visible last time and 3 with 3 visible now
            // gives true. The new counts are then stored for the next comparison.
            bool seriesChanged = m_viewXY.nvjkx != seriesCount || m_viewXY.m_iCountVisibleSeries != visibleSeriesCount;
            m_viewXY.nvjkx = seriesCount;
            m_viewXY.m_iCountVisibleSeries = visibleSeriesCount;
            // With equal lengths, each position is compared by reference, so reordering or
            // replacing a series also counts as a change. The count check above covers lists of
            // different length.
            if (m_viewXY.nvjmc != null && m_viewXY.nvjmc.Count == all2DSeries.Count)
            {
                for (int j = 0; j < m_viewXY.nvjmc.Count; j++)
                {
                    if (m_viewXY.nvjmc[j] != all2DSeries[j])
                    {
                        seriesChanged = true;
                        break;
                    }
                }
            }
            // The current list is kept so the next render can compare it position by position.
            m_viewXY.nvjmc = all2DSeries;
            // urszs runs when the pjhdk flag is set on nvjjh or when the series set changed.
            if (m_viewXY.nvjjh.HasFlag(tcwya.pjhdk) || seriesChanged)
            {
                m_viewXY.urszs();
            }
            // Counts of annotations, cursors and chart event markers are cached, with 0 for a null
            // list.
            m_viewXY.nvjky = ((m_viewXY.m_listAnnotations != null) ? m_viewXY.m_listAnnotations.Count : 0);
            m_viewXY.nvjmh = ((m_viewXY.m_listCursors != null) ? m_viewXY.m_listCursors.Count : 0);
            m_viewXY.nvjmg = ((m_viewXY.m_listChartEventMarkers != null) ? m_viewXY.m_listChartEventMarkers.Count : 0);
            // The old working margins are kept so qbucq can be given both the previous and the
            // freshly reset values.
            int oldMarginLeft = m_viewXY.m_iMarginLeft;
            int oldMarginRight = m_viewXY.m_iMarginRight;
            int oldMarginTop = m_viewXY.m_iMarginTop;
            int oldMarginBottom = m_viewXY.m_iMarginBottom;
            // The working margins start again from the configured m_margins on every render, so
            // later layout steps begin from the user settings.
            m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;
            oapcr = oapjn;
            oapcs = oapjp;
            // A negative nvjuc means the title height has not been measured yet. It is computed
            // only for a visible title whose nvjfy is false, and a non-negative value is reused.
            if (m_title != null && m_title.m_bVisible && !m_title.nvjfy && m_title.nvjuc < 0f)
            {
                m_title.nvjuc = ElvaRo.WinForms.Charting.Axes.AxisBase.rimyq(m_title.m_strTitleText, m_title.nvjet, m_title.m_dAngle, oapfv).Height;
            }
            // The width passed here is oapci minus oapjn and oapjp, the same expression used for
            // the later rovpx call.
            m_viewXY.rovpw(oapci - oapjn - oapjp, oapfv);
            m_viewXY.rovpx(oapci - oapjn - oapjp, oapfv);
            oaphl.npygp(m_viewXY, oapfv, oapci, oapch, 5, oapfa);
            m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
            // rovpt returns the index of a Y axis with an invalid segment, or a negative value
            // when all are valid. The index becomes the exception's message text.
            int invalidSegmentAxisIndex = m_viewXY.rovpt();
            if (invalidSegmentAxisIndex >= 0)
            {
                throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "" + invalidSegmentAxisIndex, false);
            }
            // Layered is used when no axis layout object exists.
            YAxesLayout axisLayoutMode = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                axisLayoutMode = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // Segment info is recomputed after the layout call above so that qbucq sees the
            // current segments.
            m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
            qbucq(layoutStateA, layoutStateB, oldMarginLeft, oldMarginRight, oldMarginTop, oldMarginBottom, axisLayoutMode);
            if (m_viewXY.m_listYAxes != null)
            {
                yAxes = m_viewXY.m_listYAxes;
                // Per-render state is reset on each Y axis. Computed ticks in nvkwc are dropped
                // unless the axis uses custom ticks.
                foreach (ElvaRo.WinForms.Charting.Axes.AxisY axisY in yAxes ?? Array.Empty<ElvaRo.WinForms.Charting.Axes.AxisY>())
                {
                    axisY.nvkvz = false;
                    axisY.nvkqz = -1;
                    if (!axisY.m_bCustomTicksEnabled)
                    {
                        axisY.nvkwc = null;
                    }
                }
            }
            m_viewXY.rovpx(oapci - oapjn - oapjp, oapfv);
            m_viewXY.rovpv();
            m_rd.mcrqb(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);
            // nvjly is the graph rectangle from pchis. A zero or negative width or height ends the
            // render here.
            m_viewXY.nvjly = m_viewXY.pchis();
            if (m_viewXY.nvjly.Width <= 0f || m_viewXY.nvjly.Height <= 0f)
            {
                // This branch only calls qbuhk and posts an informational message, then closes
                // with qbucp. The message is posted only when automatic margin adjustment is off
                // and oapci and oapch are both greater than 1.
                if (_featureNumbers[1] > 0)
                {
                    qbuhk();
                }
                m_viewXY.nvjly = m_viewXY.pchis();
                if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < oapci && 1 < oapch)
                {
                    qbtwo(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "WindowTooSmallForGrid", "", false, null);
                }
                qbucp();
                return;
            }
            m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
            // The axis counts are stored for use on later rounds.
            m_viewXY.m_iPreviousTimerRoundYAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0);
            m_viewXY.m_iPreviousTimerRoundXAxisCount = ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0);
            // nvjlz starts as a field-by-field copy of nvjly.
            m_viewXY.nvjlz.X = m_viewXY.nvjly.X;
            m_viewXY.nvjlz.Y = m_viewXY.nvjly.Y;
            m_viewXY.nvjlz.Width = m_viewXY.nvjly.Width;
            m_viewXY.nvjlz.Height = m_viewXY.nvjly.Height;
            qbueg();
            // This copy is taken after qbueg and before qbueh and the 1-pixel adjustments below.
            // The end of the render puts it back into nvjly.
            RectangleRD gridsRectMinusMargins = m_viewXY.nvjly;
            qbueh();
            // With a visible margin border, nvjlz is shrunk by 1 pixel on every side, for example
            // (10,20,300,200) becomes (11,21,298,198). Without the border it equals nvjly.
            if (m_viewXY.m_tbMarginBorder.m_Visible)
            {
                m_viewXY.nvjlz.X = m_viewXY.nvjly.X + 1f;
                m_viewXY.nvjlz.Y = m_viewXY.nvjly.Y + 1f;
                m_viewXY.nvjlz.Width = m_viewXY.nvjly.Width - 2f;
                m_viewXY.nvjlz.Height = m_viewXY.nvjly.Height - 2f;
            }
            else
            {
                m_viewXY.nvjlz = m_viewXY.nvjly;
            }
            // nvjly is shifted by 1 and its size reduced by 1 regardless of the border, so
            // (10,20,300,200) becomes (11,21,299,199).
            m_viewXY.nvjly.X = m_viewXY.nvjly.X + 1f;
            m_viewXY.nvjly.Y = m_viewXY.nvjly.Y + 1f;
            m_viewXY.nvjly.Width = m_viewXY.nvjly.Width - 1f;
            m_viewXY.nvjly.Height = m_viewXY.nvjly.Height - 1f;
            bool axesChanged = false;
            int yAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0);
            // A change in the Y axis count is recorded, and counts as a change, only in Stacked or
            // Segmented layout. A change in the X axis count always counts.
            if (m_viewXY.nvjmd != yAxisCount && (axisLayoutMode == YAxesLayout.Stacked || axisLayoutMode == YAxesLayout.Segmented))
            {
                m_viewXY.nvjmd = yAxisCount;
                axesChanged = true;
            }
            int xAxisCount = ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0);
            if (m_viewXY.nvjme != xAxisCount)
            {
                m_viewXY.nvjme = xAxisCount;
                axesChanged = true;
            }
            if (m_viewXY.rovpy())
            {
                axesChanged = true;
            }
            // qbtwj(false) runs when either axis count changed or rovpy returned true.
            if (axesChanged)
            {
                qbtwj(false);
            }
            // Like every exit from here on, this one calls qbucp before returning.
            if (qbudf())
            {
                qbucp();
                return;
            }
            // ctlmz lays out each X axis with the control size and the four oapjn..oapjq values.
            // The render continues only if at least one axis ends up with a non-empty page list in
            // nvkuc.vumsz.
            bool hasPages = false;
            if (m_viewXY.m_listXAxes != null)
            {
                xAxes = m_viewXY.m_listXAxes;
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX axisX in xAxes ?? Array.Empty<ElvaRo.WinForms.Charting.Axes.AxisX>())
                {
                    axisX.ctlmz(oapci, oapch, oapjn, oapjo, oapjp, oapjq);
                    if (axisX.nvkuc.vumsz != null && 0 < axisX.nvkuc.vumsz.Count)
                    {
                        hasPages = true;
                    }
                }
            }
            if (!hasPages)
            {
                qbucp();
                return;
            }
            // This stays true unless the map places intensity series before a layer. In that case
            // they are drawn per axis later, through qbuee.
            bool intensityInSeriesPass = true;
            if (m_viewXY.m_map != null && _featureNumbers[2] > 0u)
            {
                // For a map type other than 0, the qbudf result is ORed into nvkjg. The flag is
                // cleared only by the branch after the second grid pass.
                if (m_viewXY.m_map.m_mapType != 0)
                {
                    m_viewXY.m_map.nvkjg |= qbudf();
                    m_viewXY.m_map.sqsad();
                    qbudn();
                    qbudo();
                }
                m_viewXY.m_map.sqsab(oapci, oapch);
                qbudg(false);
                // A negative index makes qbudw run here. Otherwise qbudx(true) runs and the
                // per-axis intensity drawing is deferred.
                if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                {
                    qbudw();
                }
                else
                {
                    intensityInSeriesPass = false;
                    qbudx(true);
                }
                qbudg(true);
                qbudh();
            }
            m_viewXY.m_autoLabelLocator.ontgb();
            m_rd.mcroc(m_viewXY.nvjlz);
            if (m_viewXY.m_listXAxes != null)
            {
                xAxes = m_viewXY.m_listXAxes;
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX axisX in xAxes ?? Array.Empty<ElvaRo.WinForms.Charting.Axes.AxisX>())
                {
                    // For triggering axes, only the static grids marked m_bBehind are drawn here,
                    // before the series, with the minor grid before the major one. Grids without
                    // that flag are drawn after each axis's pages.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                        {
                            qbuez(axisX);
                        }
                        if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                        {
                            qbufa(axisX);
                        }
                    }
                    if (!intensityInSeriesPass && _featureNumbers[2] > 0u)
                    {
                        qbuee(axisX);
                    }
                }
            }
            // A single sweeping axis disables the qbucx calls in both grid-order branches.
            bool noSweepingAxes = true;
            int axisCount = ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0);
            for (int k = 0; k < axisCount; k++)
            {
                if (m_viewXY.m_listXAxes[k].m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    noSweepingAxes = false;
                }
            }
            // With the Behind order, the grid is drawn before any series pages. qbues(false, true)
            // runs even when qbucx is skipped.
            if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.Behind)
            {
                if (noSweepingAxes)
                {
                    qbucx(axisCount);
                }
                qbues(false, true);
            }
            IList<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase> lineSeries = m_viewXY.GetAllLineSeries();
            IList<ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase> allHighLowSeries = m_viewXY.GetAllHighLowSeries();
            // Line series drop their draw data only when they blink and are either flagged in
            // nvjff or highlighted. High-low series below drop it when they blink with nvjff set,
            // or whenever they are highlighted.
            foreach (ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase series in lineSeries)
            {
                if (series.m_mouseHighlight == Highlight.Blink && (series.nvjff != 0 || series.IsHighlighted()))
                {
                    series.FreeDrawData(false);
                }
            }
            foreach (ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase highLowSeries in allHighLowSeries)
            {
                if ((highLowSeries.m_mouseHighlight == Highlight.Blink && highLowSeries.nvjff != 0) || highLowSeries.IsHighlighted())
                {
                    highLowSeries.FreeDrawData(false);
                }
            }
            // Bands and constant lines are marked through nvjun, and the bands' cached lists are
            // emptied. Each cursor's nvjkf is reset to (-1,-1,0,0) before any page is drawn.
            m_viewXY.nvjlr.Clear();
            if (m_viewXY.m_listBands != null)
            {
                IList<ElvaRo.WinForms.Charting.SeriesXY.Band> bands = m_viewXY.m_listBands;
                foreach (ElvaRo.WinForms.Charting.SeriesXY.Band band in bands ?? Array.Empty<ElvaRo.WinForms.Charting.SeriesXY.Band>())
                {
                    band.nvjun = true;
                    if (band.nvjuf != null)
                    {
                        band.nvjuf.Clear();
                    }
                    if (band.nvjug != null)
                    {
                        band.nvjug.Clear();
                    }
                }
            }
            if (m_viewXY.m_listConstantLineSeries != null)
            {
                IList<ElvaRo.WinForms.Charting.SeriesXY.ConstantLine> constantLines = m_viewXY.m_listConstantLineSeries;
                foreach (ElvaRo.WinForms.Charting.SeriesXY.ConstantLine constantLine in constantLines ?? Array.Empty<ElvaRo.WinForms.Charting.SeriesXY.ConstantLine>())
                {
                    constantLine.nvjun = true;
                }
            }
            if (m_viewXY.m_listCursors != null)
            {
                IList<ElvaRo.WinForms.Charting.Views.ViewXY.LineSeriesCursor> cursors = m_viewXY.m_listCursors;
                foreach (ElvaRo.WinForms.Charting.Views.ViewXY.LineSeriesCursor cursor in cursors ?? Array.Empty<ElvaRo.WinForms.Charting.Views.ViewXY.LineSeriesCursor>())
                {
                    cursor.nvjkf = new RectangleRD(-1f, -1f, 0f, 0f);
                }
            }
            qbtyo();
            // oapjc is created once, on the first render that reaches this point, and reused
            // afterwards.
            if (oapjc == null)
            {
                m_rd.mcrmu(m_viewXY.nvjlz, 0.0, ColorRD.White, ColorRD.White, ref oapjc);
            }
            // Any axis that is not in Scrolling mode sets this flag. It is passed to qbueo later.
            bool tryToUseStencilTest = false;
            oapcr = oapjn;
            oapcs = oapjp;
            // This first pass draws each axis's series pages with renderBehindAxes false, then
            // that axis's static triggering grids that are not marked m_bBehind. axisCount comes
            // from the X axis list, so the index stays in range.
            for (int l = 0; l < axisCount; l++)
            {
                ElvaRo.WinForms.Charting.Axes.AxisX axisX = m_viewXY.m_listXAxes[l];
                bool sweeping = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
                tryToUseStencilTest |= axisX.m_enumScrollMode != XAxisScrollMode.Scrolling;
                RenderXAxisPages(intensityInSeriesPass, noSweepingAxes, l, axisX, sweeping, false);
                if (axisX.m_triggering != null && axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                {
                    if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                    {
                        qbuez(axisX);
                    }
                    if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                    {
                        qbufa(axisX);
                    }
                }
            }
            // With FrontOfSeries, the grid is drawn after all series pages, again skipping qbucx
            // when a sweeping axis exists.
            if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
            {
                if (noSweepingAxes)
                    qbucx(axisCount);
                qbues(false, true);
            }
            qbufb();
            qbues(true, false);
            m_rd.mcroc(RectangleRD.Empty);
            qbucp();
            // nvkub is cleared on every X axis once its pages have been drawn.
            if (m_viewXY.m_listXAxes != null)
            {
                xAxes = m_viewXY.m_listXAxes;
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX axisX in xAxes ?? Array.Empty<ElvaRo.WinForms.Charting.Axes.AxisX>())
                {
                    axisX.nvkub = false;
                }
            }
            // The rectangle read from mcrjw is passed straight back to mcroc before the overlay
            // drawing.
            RectangleRD rectangle = m_rd.mcrjw();
            m_rd.mcroc(rectangle);
            if (_featureNumbers[1] > 0)
            {
                qbuel();
                qbueo(tryToUseStencilTest);
            }
            // Zoom rectangles are drawn only in the alfdn state. A fill is drawn only when its
            // style is not None, but mcrje is called either way. The zoom-out rectangle also needs
            // a non-zero right-to-left zoom action.
            if (m_viewXY.ujtvj == ElvaRo.WinForms.Charting.Views.View2D.rqlxg.alfdn)
            {
                if (m_viewXY.nvjix != RectangleRD.Empty)
                {
                    if (m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != ColorStyle.None)
                    {
                        qbuei(m_viewXY.nvjix, m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, m_viewXY.nvjly);
                    }
                    m_rd.mcrje(m_viewXY.nvjiz);
                }
                if (m_viewXY.nvjiy != RectangleRD.Empty && m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != 0)
                {
                    if (m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != ColorStyle.None)
                    {
                        qbuei(m_viewXY.nvjiy, m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, m_viewXY.nvjly);
                    }
                    m_rd.mcrje(m_viewXY.nvjiz);
                    m_rd.mcrje(m_viewXY.nvjja);
                }
            }
            // The graph rectangle saved before the 1-pixel adjustments is restored, so the next
            // render starts from the unadjusted value.
            m_viewXY.nvjly = gridsRectMinusMargins;
            // oapit and the map's nvkjg flag are cleared only when mcrle returns true and all
            // three map buffers exist. Otherwise nvkjg keeps its accumulated value.
            if (m_rd != null && m_rd.mcrle() && m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listXAxes != null && m_viewXY.m_map != null && m_viewXY.m_map.nvjql != null && m_viewXY.m_map.nvjqm != null && m_viewXY.m_map.nvkix != null)
            {
                oapit = false;
                m_viewXY.m_map.nvkjg = false;
            }
            // In this second pass, with renderBehindAxes true, RenderXAxisPages sends every page
            // to RenderAnnotationsForPages instead of qbucr.
            for (int m = 0; m < axisCount; m++)
            {
                ElvaRo.WinForms.Charting.Axes.AxisX axisX2 = m_viewXY.m_listXAxes[m];
                RenderXAxisPages(intensityInSeriesPass, noSweepingAxes, m, axisX2, axisX2.m_enumScrollMode == XAxisScrollMode.Sweeping, renderBehindAxes: true);
            }
            if (_featureNumbers[1] > 0)
            {
                qbuhk();
            }
            // The data cursor is drawn last, at oapef, only when mcrle returns true, the cursor is
            // visible and oapib is set.
            if (m_rd != null && m_rd.mcrle() && m_viewXY != null && m_viewXY.m_dataCursor != null && m_viewXY.m_dataCursor.m_bVisible && oapib)
            {
                PointFloat location = new PointFloat((float)oapef.X, (float)oapef.Y);
                m_viewXY.m_dataCursor.ysrit(m_viewXY);
                qbtys(m_viewXY.m_dataCursor, location, true);
            }
            // m_bResizing is cleared only on this full path. Early returns leave it as it was.
            m_viewXY.m_bResizing = false;
            m_viewXY.sdrlo();
        }

        /// <summary>
        /// A sweeping axis produces two pages when its scroll position has entered the sweep gap.
        /// For example, with min 0, max 100 and a 10% gap, gapWidth is 10, and a scroll position of
        /// 95 is greater than 90, which gives 2 pages. Any other axis gets a single page rectangle
        /// from qbucy.
        /// </summary>
        private void RenderXAxisPages(bool intensityInSeriesPass, bool noSweepingAxes, int axisIndex, ElvaRo.WinForms.Charting.Axes.AxisX axis, bool sweeping, bool renderBehindAxes = false)
        {
            int pageCount = 1;
            if (sweeping)
            {
                double range = axis.m_dMaximum - axis.m_dMinimum;
                double gapWidth = axis.m_dSweepingGapPercents * range / 100.0;
                // The comparison is strict, so a scroll position exactly at max minus the gap
                // still gives one page.
                if (axis.m_dScrollPos > axis.m_dMaximum - gapWidth)
                {
                    pageCount = 2;
                }
                if (pageCount == 1)
                {
                    // A single sweeping page covers the whole nvjlz. When xgdeq returns true it is
                    // grown by 1 pixel on every side, which matches the border inset applied in
                    // RenderViewXY.
                    axis.nvktx = m_viewXY.nvjlz;
                    if (m_viewXY.m_tbMarginBorder.xgdeq())
                    {
                        axis.nvktx.X -= 1f;
                        axis.nvktx.Y -= 1f;
                        axis.nvktx.Width += 2f;
                        axis.nvktx.Height += 2f;
                    }
                    int gridSegmentIndex = axis.m_iGridSegmentIndex;
                    // For a valid grid segment index, the rectangle keeps the page's horizontal
                    // extent but uses that segment's top and bottom. An out-of-range index falls
                    // back to the full page rectangle.
                    if (gridSegmentIndex >= 0 && gridSegmentIndex < m_viewXY.nvjlv.SegmentCount)
                    {
                        RectangleRD rectangle = new RectangleRD(axis.nvktx.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex], axis.nvktx.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex]);
                        m_rd.mcroc(rectangle);
                    }
                    else
                    {
                        m_rd.mcroc(axis.nvktx);
                    }
                    // In the behind-axes pass, annotations are drawn with both flags false.
                    // Otherwise the page's series are drawn through qbucr.
                    if (renderBehindAxes)
                    {
                        RenderAnnotationsForPages(axis, 0, 1, axis.nvkuc.vumsz, behind: false, renderBehindAxes: false);
                    }
                    else
                    {
                        qbucr(0, 1, intensityInSeriesPass, noSweepingAxes, axisIndex, axis, axis.nvkuc.vumsz);
                    }
                }
                else
                {
                    // Page 0 starts at the pixel for scroll minus range plus gap and runs to the
                    // right margin, minus 1 pixel. In the example above, that pixel is for the
                    // value 95 - 100 + 10 = 5. For a reversed axis, page 0 runs from the graph's
                    // left edge up to that pixel instead.
                    double min = axis.m_dScrollPos - range + gapWidth;
                    axis.nvktx.X = MathRoutines.RoundToInt(axis.ctlmj(min, false, null));
                    axis.nvktx.Y = m_viewXY.nvjlz.Y;
                    axis.nvktx.Height = m_viewXY.nvjlz.Height;
                    axis.nvktx.Width = (float)oapci - (float)m_viewXY.m_iMarginRight - axis.nvktx.X - 1f;
                    if (axis.m_bReversed)
                    {
                        float left = m_viewXY.nvjlz.X;
                        axis.nvktx.X = left;
                        axis.nvktx.Width = (float)MathRoutines.RoundToInt(axis.ctlmj(min, false, null)) - left - 1f;
                    }
                    axis.nvktx.Y = m_viewXY.nvjlz.Y;
                    axis.nvktx.Height = m_viewXY.nvjlz.Height;
                    if (m_viewXY.m_tbMarginBorder.xgdeq())
                    {
                        axis.nvktx.Y -= 1f;
                        axis.nvktx.Height += 2f;
                        axis.nvktx.Width += 1f;
                    }
                    RectangleRD graphRect = m_viewXY.nvjlz;
                    // The gap in pixels is a percentage of the plot width. With oapci 640, margins
                    // of 50 and 30 and a 10% gap: (640 - 50 - 30) * 10 / 100 = 56.
                    int gapPixels = MathRoutines.RoundToInt((double)(oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
                    if (axis.m_bReversed)
                    {
                        // For a reversed axis, page 1 starts at the pixel for scroll minus range.
                        // If the gap would reach past the graph's left edge, its width becomes the
                        // graph width minus the gap. Otherwise it extends to the graph's right
                        // edge.
                        int pageEdge = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - range, false, null));
                        axis.nvkty.X = pageEdge;
                        if ((float)pageEdge - (float)gapPixels < graphRect.Left)
                        {
                            axis.nvkty.Width = graphRect.Right - graphRect.Left - (float)gapPixels;
                        }
                        else
                        {
                            axis.nvkty.Width = graphRect.Right - (float)pageEdge;
                        }
                    }
                    else
                    {
                        // For a normal axis, page 1 starts at the graph's left edge and ends at
                        // the pixel for scroll minus range. If that pixel plus the gap passes the
                        // right limit, the start moves right by the overflow. For example, with a
                        // limit of 610, an edge of 580 and a gap of 56, the start moves right by
                        // 26.
                        int pageEdge = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - range, false, null));
                        axis.nvkty.X = graphRect.X;
                        if ((float)pageEdge + (float)gapPixels > (float)oapci - (float)m_viewXY.m_iMarginRight)
                        {
                            axis.nvkty.X += (float)(pageEdge + gapPixels) - ((float)oapci - (float)m_viewXY.m_iMarginRight);
                        }
                        axis.nvkty.Width = (float)pageEdge - axis.nvkty.X;
                    }
                    axis.nvkty.Y = graphRect.Y;
                    axis.nvkty.Height = graphRect.Height;
                    if (m_viewXY.m_tbMarginBorder.xgdeq())
                    {
                        axis.nvkty.X -= 1f;
                        axis.nvkty.Y -= 1f;
                        axis.nvkty.Height += 2f;
                        axis.nvkty.Width += 1f;
                    }
                    int gridSegmentIndex2 = axis.m_iGridSegmentIndex;
                    if (gridSegmentIndex2 >= 0 && gridSegmentIndex2 < m_viewXY.nvjlv.SegmentCount)
                    {
                        RectangleRD rectangle2 = new RectangleRD(axis.nvktx.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex2], axis.nvktx.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex2] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex2]);
                        m_rd.mcroc(rectangle2);
                    }
                    else
                    {
                        m_rd.mcroc(axis.nvktx);
                    }
                    // nvktz is reset before page 0, and RenderAnnotationsForPages then sets it to
                    // each segment index.
                    axis.nvktz = 0;
                    // A page with zero or negative width, or any page in the behind-axes pass,
                    // only gets annotations. The renderBehindAxes flag passed is then true only
                    // for the empty-width case in the normal pass.
                    if (renderBehindAxes || axis.nvktx.Width <= 0f)
                    {
                        RenderAnnotationsForPages(axis, 0, 2, axis.nvkuc.vumsz, false, !renderBehindAxes);
                    }
                    else
                    {
                        qbucr(0, 2, intensityInSeriesPass, noSweepingAxes, axisIndex, axis, axis.nvkuc.vumsz);
                    }
                    // After page 0 is drawn, nvktx keeps its horizontal extent but is stretched to
                    // the full control height oapch.
                    axis.nvktx.Y = 0f;
                    axis.nvktx.Height = oapch;
                    m_rd.mcroc(RectangleRD.Empty);
                    int gridSegmentIndex3 = axis.m_iGridSegmentIndex;
                    // For page 1 with no valid segment, the rectangle is set only when its width
                    // is positive, so a zero-width page is left with the Empty rectangle.
                    if (gridSegmentIndex3 >= 0 && gridSegmentIndex3 < m_viewXY.nvjlv.SegmentCount)
                    {
                        RectangleRD rectangle3 = new RectangleRD(axis.nvkty.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex3], axis.nvkty.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex3] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex3]);
                        m_rd.mcroc(rectangle3);
                    }
                    else if (0f < axis.nvkty.Width)
                    {
                        m_rd.mcroc(axis.nvkty);
                    }
                    if (renderBehindAxes || axis.nvkty.Width <= 0f)
                    {
                        RenderAnnotationsForPages(axis, 1, 2, axis.nvkuc.vumta, false, !renderBehindAxes);
                    }
                    else if (axis.nvkty.Width > 0f)
                    {
                        qbucr(1, 2, intensityInSeriesPass, noSweepingAxes, axisIndex, axis, axis.nvkuc.vumta);
                    }
                    axis.nvkty.Height = oapch;
                    m_rd.mcroc(RectangleRD.Empty);
                }
            }
            else
            {
                // Non-sweeping axes take their single page rectangle from qbucy, and the segment
                // narrowing is applied as for sweeping pages.
                axis.nvktx = qbucy(axis);
                int gridSegmentIndex4 = axis.m_iGridSegmentIndex;
                if (gridSegmentIndex4 >= 0 && gridSegmentIndex4 < m_viewXY.nvjlv.SegmentCount)
                {
                    RectangleRD rectangle4 = new RectangleRD(axis.nvktx.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex4], axis.nvktx.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex4] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex4]);
                    m_rd.mcroc(rectangle4);
                }
                else
                {
                    m_rd.mcroc(axis.nvktx);
                }
                // The four margin values are saved and restored around the page render, so the
                // per-segment values written while drawing do not reach the rest of the render.
                if (axis.nvkuc.vumsz != null && 0 < axis.nvkuc.vumsz.Count)
                {
                    int savedLeft = oapjn;
                    int savedRight = oapjp;
                    int iMarginLeft = m_viewXY.m_iMarginLeft;
                    int iMarginRight = m_viewXY.m_iMarginRight;
                    if (renderBehindAxes)
                    {
                        RenderAnnotationsForPages(axis, 0, 1, axis.nvkuc.vumsz, behind: false, renderBehindAxes: false);
                    }
                    else
                    {
                        qbucr(0, 1, intensityInSeriesPass, noSweepingAxes, axisIndex, axis, axis.nvkuc.vumsz);
                    }
                    oapjn = savedLeft;
                    oapjp = savedRight;
                    m_viewXY.m_iMarginLeft = iMarginLeft;
                    m_viewXY.m_iMarginRight = iMarginRight;
                }
            }
            // The rectangle is reset to Empty on every path before returning.
            m_rd.mcroc(RectangleRD.Empty);
        }

        /// <summary>
        /// Returns at once when there are no segments. Otherwise it draws the matching annotations
        /// once per segment and restores the margins and the m_rd rectangle read at entry before it
        /// returns.
        /// </summary>
        private void RenderAnnotationsForPages(ElvaRo.WinForms.Charting.Axes.AxisX axis, int pageIndex, int pageCount, List<tcxab> segments, bool behind, bool renderBehindAxes)
        {
            if (segments == null || 0 >= segments.Count)
            {
                return;
            }
            int savedLeft = oapjn;
            int savedRight = oapjp;
            int savedViewMarginLeft = m_viewXY.m_iMarginLeft;
            int savedViewMarginRight = m_viewXY.m_iMarginRight;
            RectangleRD rectangle = m_rd.mcrjw();
            // When ctlmg returns true for this page, the rectangle takes its X and width from the
            // segment and its Y and height from nvktx, for page 1 as well. Otherwise it is the
            // whole page rectangle.
            bool useSegmentBounds = axis.ctlmg(pageIndex);
            for (int i = 0; i < segments.Count; i++)
            {
                tcxab segment = segments[i];
                // For each segment, both margin pairs are set from the segment bounds. With oapci
                // 640 and a segment from 100 to 400, the left margin is 100 and the right margin
                // is 240.
                oapjn = ((m_viewXY.m_iMarginLeft = (int)segment.esqoo.Left));
                oapjp = ((m_viewXY.m_iMarginRight = (int)((float)oapci - segment.esqoo.Right)));
                RectangleRD clipRect;
                if (pageIndex == 0)
                {
                    // The current segment index is stored in nvktz for page 0 and in nvkua for
                    // page 1, before qbuct is asked for the segment.
                    axis.nvktz = i;
                    clipRect = (useSegmentBounds ? new RectangleRD((int)segment.esqoo.X, (int)axis.nvktx.Y, (int)segment.esqoo.Width, (int)axis.nvktx.Height) : axis.nvktx);
                }
                else
                {
                    axis.nvkua = i;
                    clipRect = (useSegmentBounds ? new RectangleRD((int)segment.esqoo.X, (int)axis.nvktx.Y, (int)segment.esqoo.Width, (int)axis.nvktx.Height) : axis.nvkty);
                }
                // The bounds and rectangle above are computed from the original list entry. From
                // here on, the entry returned by qbuct is used.
                segment = qbuct(pageIndex, axis, i);
                IList<ElvaRo.WinForms.Charting.Annotations.AnnotationXY> listAnnotations = m_viewXY.m_listAnnotations;
                if (listAnnotations == null)
                {
                    continue;
                }
                foreach (ElvaRo.WinForms.Charting.Annotations.AnnotationXY item in listAnnotations)
                {
                    // Only visible annotations whose behind and behind-axes flags both match the
                    // arguments are considered.
                    if (!item.m_bVisible || item.m_bBehind != behind || item.m_bRenderBehindAxes != renderBehindAxes)
                    {
                        continue;
                    }
                    // An annotation bound to an axis is drawn only in that axis's pass, with that
                    // axis's range. Unbound annotations are drawn in every axis's pass, using the
                    // first X axis range and a null segment.
                    if (item.nvjfz != null)
                    {
                        if (item.nvjfz == axis)
                        {
                            qbugw(item.nvjfz.m_dMinimum, item.nvjfz.m_dMaximum, pageIndex, pageCount, clipRect, item, segment);
                        }
                    }
                    else
                    {
                        qbugw(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, pageIndex, pageCount, clipRect, item, null);
                    }
                    // Every annotation that passes the filter is recorded once in oapjb, including
                    // ones bound to a different axis and not drawn here. Contains is a linear
                    // search.
                    if (!oapjb.Contains(item))
                    {
                        oapjb.Add(item);
                    }
                }
            }
            oapjn = savedLeft;
            oapjp = savedRight;
            m_viewXY.m_iMarginLeft = savedViewMarginLeft;
            m_viewXY.m_iMarginRight = savedViewMarginRight;
            m_rd.mcroc(rectangle);
        }
    }
}
