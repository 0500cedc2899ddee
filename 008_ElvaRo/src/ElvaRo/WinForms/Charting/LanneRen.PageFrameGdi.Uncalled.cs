/*
 * Renders an XY chart view onto a supplied rendering device in one pass: layout, background,
 * optional map, grids, axis areas with their series, titles, legends, annotations and notices.
 * m_renderSurface drives the pass and, for each X axis, calls m_renderXAxisMainArea. That method
 * works out one clip region for the axis, or two for a sweeping axis whose scroll position has
 * entered the gap, and passes each region to RenderXAxisSeries or, for annotations, to
 * ProcessAxisLabelEffectsNear. Both helpers walk the axis's positioning rectangles and overwrite
 * the shared margin fields lmtkp, lmtkr, m_iMarginLeft and m_iMarginRight for each rectangle, then
 * put the saved values back, so these calls must not be interleaved. A finally block in
 * m_renderSurface restores the DPI-divided sizes and image counts and releases the GDI helper
 * device, including after the early returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using ElvaRo.Licensing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    #region Class

    /// <summary>
    ///	LanneRens core control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Runs one full render of m_viewXY onto _re. It does nothing when there is no view, or
        /// when either axis list is null or empty after Initialize. Every early return inside the
        /// try calls EndRender first and still passes through the finally block. The order matters:
        /// the graph area is calculated before the stencil device is sized from it, and legend
        /// boxes are positioned before AdjustGraphAreaToLegends runs.
        /// </summary>
        private void m_renderSurface(RenderingDevice _re)
        {
            #region Initialize

            if (m_viewXY == null)
                return;
            // Initialize runs before the axis lists are checked, so the check sees the lists as
            // they are after initialization.
            m_viewXY.Initialize(this);
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                return;

            // The counts stored by the previous pass are read before layout and are passed as the
            // old counts to AdjustChangeXYAxesCount and Invalidate.
            int iXAxesCountOld = lmtlb;
            int iYAxesCountOld = lmtlh;
            ChartUpdateTypes updateType;
            // The update type is worked out on every pass and copied into the render options only
            // when they exist.
            this.CheckUpdateType(out updateType);
            if (m_renderOptions != null)
                m_renderOptions.UpdateType = updateType;
            this.SizeHandling();
            // curDeviceType keeps the device type from before this pass, because lmtcg is
            // overwritten with _re.DeviceType further down. The old value goes to the
            // RenderingDevice_GDI constructor and to both CompleteRendering calls.
            RenderingDeviceType curDeviceType = lmtcg;
            // The undivided sizes are saved here so the finally block can put them back after the
            // DPI division below.
            lmtcx = lmtct;
            lmtcw = lmtcs;

            // Only the X factor is tested, but when the test passes each size is divided by its
            // own factor and rounded up. For example, lmtct 1501 with factor 1.5 gives
            // ceil(1000.67) = 1001. lmtcu and lmtcv receive the same divided values.
            bool restoreClientRect = _re.DeviceType == RenderingDeviceType.DirectX && DpiHelper.DpiXFactor != 1.0f;
            if (restoreClientRect)
            {
                lmtct = (int)Math.Ceiling((double)lmtct / DpiHelper.DpiXFactor);
                lmtcs = (int)Math.Ceiling((double)lmtcs / DpiHelper.DpiYFactor);
                lmtcu = lmtct;
                lmtcv = lmtcs;
            }

            int imageWidth, imageHeight, image3DWidth, image3DHeight;
            // These four outputs are handed back to RestoreImageCountInXY in the finally block.
            ImageCountInXY(m_viewXY, out imageWidth, out imageHeight, out image3DWidth, out image3DHeight);
            #endregion
            try
            {
                #region Configurate
                // A new ChartRenderingDevice wrapping _re is created on every pass. Every helper
                // in this file draws and clips through lmtlq.
                lmtlq = new ChartRenderingDevice(_re, this);

                SetupRenderingDeviceRenderOptions(lmtlq);

                lmtcg = _re.DeviceType;
                // Forces the automatic label locator, when present, to recalculate during this
                // pass.
                if (m_viewXY.m_autoLabelLocator != null)
                    m_viewXY.m_autoLabelLocator.m_bRecalculate = true;
                lmtlq.IconMode = false;

                // lmtlu is set to RectangleRD.Empty. It is the clip used for the clear on non-GDI
                // devices and the clip restored before titles and legends are drawn.
                lmtlu = RectangleRD.Empty;

                // The title bounds are measured only for a visible title that is not auto-scaling,
                // using the lmtgt value.
                if (m_title != null && m_title.m_bVisible && !m_title.m_bAutoScaling)
                {
                    m_title.m_rectTitleBoundaries = AxisBase.MeasureTextBounds(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, lmtgt);
                }

                PrepareLayout(true);

                #region Adjust AxesCount And Margins

                bool changeMargin = false;
                bool comeInTime = true;

                // The vertical margin used by all legends feeds the axis-count adjustment and both
                // legend positioning passes below.
                int iBottomMarginUsed = AllLegendsUsedVerticalMargin();

                // The outputs are used later: XAxisLayout decides grid order and whether the
                // empty-area message is reported, and the other outputs go to Invalidate.
                AdjustChangeXYAxesCount(ref changeMargin, ref comeInTime, iXAxesCountOld, iYAxesCountOld, iBottomMarginUsed, true,
                                        out YAxesLayout yAxesLayout, out AxisLayout XAxisLayout, out bool bVertical, out bool bPartialWay);

                #endregion

                m_legendBoxLayoutCalculator.UpdateLayout(m_viewXY);
                // The chart clip height is zeroed before Invalidate. The real clip rectangle is
                // assigned only after the graph area has been checked.
                m_viewXY.m_rectChartClip.Height = 0f;

                Invalidate(iXAxesCountOld, iYAxesCountOld, yAxesLayout, XAxisLayout, bVertical, false);

                #region Draw Background
                lmtbx = true;
                // On GDI the device is only translated by the m_rectForVectorPrint offset and not
                // cleared. Graphics receives an unrounded X while RenderTarget receives an integer
                // X, and Y is truncated for both. Other devices are cleared with
                // m_iColorRenderDeviceClear under the lmtlu clip and have their transforms reset.
                if (lmtcg == RenderingDeviceType.Gdi)
                {
                    if (lmtlq.Graphics != null)
                        lmtlq.Graphics.TranslateTransform(m_rectForVectorPrint.X, (int)m_rectForVectorPrint.Y);
                    if (lmtlq.RenderTarget != null)
                        lmtlq.RenderTarget.TranslateTransform((int)m_rectForVectorPrint.X, (int)m_rectForVectorPrint.Y);
                }
                else
                {
                    lmtlq.SetClip(lmtlu);
                    lmtlq.Clear(m_iColorRenderDeviceClear);
                    if (lmtlq.Graphics != null)
                        lmtlq.Graphics.ResetTransform();
                    if (lmtlq.RenderTarget != null)
                        lmtlq.RenderTarget.ResetTransform();
                }
                #endregion

                // The graph area must exist at this point because the stencil device below takes
                // its size.
                m_viewXY.m_rectGraphArea = m_viewXY.CalculateGraphArea();

                #region Create Auxillary render devices
                // Both auxiliary devices are rebuilt on every pass, and any previous instance is
                // disposed first. The stencil device covers the graph area, and lmtlt covers the
                // full surface from 0,0 using the possibly DPI-divided lmtct and lmtcs.
                if (m_ddFillChartStencilGDI != null)
                    m_ddFillChartStencilGDI.Dispose();
                m_ddFillChartStencilGDI = lmtlq.CreateRenderingDevice(m_viewXY.m_rectGraphArea, 0d, ColorRD.White, ColorRD.White, 0d);

                if (lmtlt != null)
                    lmtlt.Dispose();
                lmtlt = lmtlq.CreateRenderingDevice(new RectangleRD(0f, 0f, lmtct, lmtcs), 0d, ColorRD.White, ColorRD.White, 0d);
                #endregion

                #region Prepare legend boxes for rendering
                // Each legend box is positioned and its items are arranged before
                // AdjustGraphAreaToLegends changes the graph area around them.
                for (int legendBoxIndex = 0; legendBoxIndex < m_viewXY.m_listLegendBoxes.Count; legendBoxIndex++)
                {
                    LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[legendBoxIndex];
                    m_legendBoxLayoutCalculator.PositionLegendBox(this, legendBox, iBottomMarginUsed);
                    legendBox.ArrangeItems(iBottomMarginUsed);
                }
                #endregion

                AdjustGraphAreaToLegends();

                // A graph area with no width or height ends the pass. The watermark is drawn if
                // entry 1 of _featureNumbers allows it, and the area is recalculated. An
                // information message is reported only when margins are not auto-adjusted and the
                // surface is larger than 1 by 1.
                if (m_viewXY.m_rectGraphArea.Width <= 0 || m_viewXY.m_rectGraphArea.Height <= 0)
                {
                    if (_featureNumbers[1] > 0)
                        RenderWatermarkTitle(true);
                    m_viewXY.m_rectGraphArea = m_viewXY.CalculateGraphArea();
                    if (!XAxisLayout.m_bAutoAdjustMargins && 1 < lmtct && 1 < lmtcs)
                        ReportMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, StringTable.GetString(88362), "", false, null);
                    EndRender();
                    return;
                }

                // The segment information is used by m_renderXAxisMainArea to clip an axis to the
                // vertical span of its grid segment. The axis counts are recorded for the next
                // timer round.
                m_viewXY.m_segmentInfo = m_viewXY.GetGraphSegmentInfo();
                m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count;
                m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes == null ? 0 : m_viewXY.m_listXAxes.Count;

                #region Initialize ChartClipRect
                // The chart clip starts out equal to the graph area, and the legend pass is
                // repeated with the clip set this way.
                m_viewXY.m_rectChartClip.X = m_viewXY.m_rectGraphArea.X;
                m_viewXY.m_rectChartClip.Y = m_viewXY.m_rectGraphArea.Y;
                m_viewXY.m_rectChartClip.Width = m_viewXY.m_rectGraphArea.Width;
                m_viewXY.m_rectChartClip.Height = m_viewXY.m_rectGraphArea.Height;

                for (int legendBoxIndex = 0; legendBoxIndex < m_viewXY.m_listLegendBoxes.Count; legendBoxIndex++)
                {
                    m_legendBoxLayoutCalculator.PositionLegendBox(this, m_viewXY.m_listLegendBoxes[legendBoxIndex], iBottomMarginUsed);
                    m_viewXY.m_listLegendBoxes[legendBoxIndex].ArrangeItems(iBottomMarginUsed);
                }
                #endregion

                // When entries 1 and 2 of _featureNumbers are both zero or less, the pass
                // completes with CompleteRendering(..., true) and returns. Further down, entry 1
                // gates titles, legends, watermark and overlays, and entry 2 gates the map and
                // intensity series.
                var featurePermissions = _featureNumbers;
                if (featurePermissions[1] <= 0 &&
                    featurePermissions[2] <= 0)
                {
                    CompleteRendering(curDeviceType, true);
                    EndRender();
                    return;
                }
                BindPolarAxes();

                // rectTemp keeps the graph area from before the inset and is stored in
                // _original_rectGraphArea. For an area with X=50 and W=400, the clip becomes X=51,
                // W=398 (right edge 449), while the graph area becomes X=51, W=399, so its right
                // edge stays at 450. Y and height follow the same pattern.
                RectangleRD rectTemp = m_viewXY.m_rectGraphArea;

                m_viewXY.m_rectChartClip.X = m_viewXY.m_rectGraphArea.X + 1;
                m_viewXY.m_rectChartClip.Y = m_viewXY.m_rectGraphArea.Y + 1;
                m_viewXY.m_rectChartClip.Width = m_viewXY.m_rectGraphArea.Width - 2;
                m_viewXY.m_rectChartClip.Height = m_viewXY.m_rectGraphArea.Height - 2;

                m_viewXY.m_rectGraphArea.X = m_viewXY.m_rectGraphArea.X + 1;
                m_viewXY.m_rectGraphArea.Y = m_viewXY.m_rectGraphArea.Y + 1;
                m_viewXY.m_rectGraphArea.Width = m_viewXY.m_rectGraphArea.Width - 1;
                m_viewXY.m_rectGraphArea.Height = m_viewXY.m_rectGraphArea.Height - 1;

                // A GDI helper is created only on GDI devices when none exists. The flag marks it
                // as created here so it is disposed after the annotation pass, and the finally
                // block disposes any helper still left.
                bool iInitializedInThisFunction = false;
                if (lmtcg == RenderingDeviceType.Gdi)
                {
                    iInitializedInThisFunction = m_reGDI == null;
                    if (iInitializedInThisFunction)
                        m_reGDI = new RenderingDevice_GDI(this, curDeviceType, lmtdp);
                }

                m_viewXY._original_rectGraphArea = rectTemp;

                // With a full-axis margin border, series data is prepared once before the axes are
                // drawn. PrepareSeriesData is called again with false after the axis areas.
                if (lmtbt.m_tbMarginBorder.IsFullAxis())
                    m_viewXY.PrepareSeriesData(m_reGDI, true);
                lmtlq.SetClip(m_viewXY.m_rectChartClip);
                // The transform is saved before map rendering and put back right after it, so the
                // map's drawing transform does not carry into grid and series drawing. The choice
                // between RenderTarget and Graphics follows m_dcGDI's device type.
                Matrix originalTransform;
                if (m_dcGDI.DeviceType == RenderingDeviceType.DirectX)
                    originalTransform = lmtlq.RenderTarget.Transform;
                else
                    originalTransform = lmtlq.Graphics.Transform;

                // When this call returns true, the pass ends here.
                if (PreassignChartViewMapRenderingDevice())
                {
                    EndRender();
                    return;
                }

                // Positions are calculated for every X axis. The pass continues only if at least
                // one axis produced a positioning rectangle, so when every rectangle list is null
                // or empty, nothing beyond the background is drawn.
                bool haveAxisX = false;
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        axisX.CalculatePositions(m_viewXY, lmtct, lmtcs, lmtkp, lmtkq, lmtkr, lmtks);
                        if (axisX.m_rectPositionResult.m_listRectangles != null && 0 < axisX.m_rectPositionResult.m_listRectangles.Count)
                            haveAxisX = true;
                    }
                }

                if (!haveAxisX)
                {
                    EndRender();
                    return;
                }

                #endregion
                #region Render Map
                // anyScrolling stays true unless the map draws intensity series before a given
                // layer index (an index of 0 or more). In that case PartialTiledView replaces
                // RenderMapLayers, and the grid loop below calls RenderIntensitySeries for each X
                // axis. lmtjv is set to true both before and after map rendering.
                bool anyScrolling = true;
                if (m_viewXY.m_map != null && _featureNumbers[2] > 0)
                {
                    BeginMapRendering();

                    lmtjv = true;

                    RenderMapBackground();

                    SetMapClipping(false);
                    if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                        RenderMapLayers();
                    }
                    else
                    {
                        anyScrolling = false;
                        PartialTiledView(true);
                    }

                    SetMapClipping(true);
                    EndMapRendering(false);

                    lmtjv = true;
                }
                if (m_dcGDI.DeviceType == RenderingDeviceType.DirectX)
                    lmtlq.RenderTarget.Transform = originalTransform;
                else
                    lmtlq.Graphics.Transform = originalTransform;
                lmtlq.SetClip(m_viewXY.m_rectChartClip);
                #endregion

                #region Grid
                // For triggering axes with a visible static major grid, only the parts marked
                // behind are drawn here: the minor grid when it is visible, and the major grid.
                // The remaining parts are drawn after each axis main area in the axis loop.
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                        {
                            if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            {
                                RenderStaticMinorGrid(axisX);
                            }
                            if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            {
                                RenderStaticMajorGrid(axisX);
                            }
                        }

                        if (anyScrolling == false && _featureNumbers[2] > 0)
                        {
                            RenderIntensitySeries(axisX);
                        }
                    }
                }

                #endregion
                // triggerAxesOnly becomes false as soon as any X axis uses Sweeping mode. Only
                // while it stays true is AuxDrawingLayer called for the grid.
                bool triggerAxesOnly = true;
                int iAxesLen = m_viewXY.m_listXAxes == null ? 0 : m_viewXY.m_listXAxes.Count;
                for (int iAxisIndex = 0; iAxisIndex < iAxesLen; iAxisIndex++)
                {
                    if (m_viewXY.m_listXAxes[iAxisIndex].m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        triggerAxesOnly = false;
                    }
                }

                // The X grid is drawn either here, before the axis areas and their series, or
                // after PrepareSeriesData when the order is FrontOfSeries. A single order value
                // selects only one of these.
                if (XAxisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
                {
                    #region Render X Axis Grid
                    if (triggerAxesOnly)
                        AuxDrawingLayer(iAxesLen);
                    ProcessAxisLabelEffectsFar(false, true, false);
                    #endregion
                }

                // Every band and constant line is marked as rendered behind polar before the axis
                // areas are drawn.
                if (m_viewXY.m_listBands != null)
                {
                    foreach (Band band in m_viewXY.m_listBands)
                    {
                        band._renderedBehindPolar = true;
                    }
                }
                if (m_viewXY.m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine cl in m_viewXY.m_listConstantLineSeries)
                    {
                        cl._renderedBehindPolar = true;
                    }
                }

                #region Render X Axis
                PrepareXAxes();

                // lmtde and lmtdf take the margins before the per-axis loop. During the loop,
                // lmtkp and lmtkr are overwritten temporarily for each rectangle.
                lmtde = lmtkp;
                lmtdf = lmtkr;

                // First pass over the X axes, drawing their series. The same loop runs again after
                // titles and legends with annotationsOnly set to true.
                for (int iAxis = 0; iAxis < iAxesLen; iAxis++)
                {
                    #region Render X Axis Main Area
                    AxisX axis = m_viewXY.m_listXAxes[iAxis];
                    if (axis != null)
                    {
                        axis.Initialize(m_viewXY);
                    }

                    // Only Sweeping mode takes the split-region path in m_renderXAxisMainArea.
                    bool triggerAxis = axis.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    m_renderXAxisMainArea(anyScrolling, triggerAxesOnly, iAxis, axis, triggerAxis, false);
                    if (axis.m_triggering != null && axis.m_triggering.m_staticXGridMajorOptions != null && axis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axis.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                        {
                            RenderStaticMinorGrid(axis);
                        }
                        if (!axis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                        {
                            RenderStaticMajorGrid(axis);
                        }
                    }

                    #endregion
                }
                #endregion
                m_viewXY.PrepareSeriesData(m_reGDI, false);
                #region reRender X axis Grid
                if (XAxisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    if (triggerAxesOnly)
                        AuxDrawingLayer(iAxesLen);

                    ProcessAxisLabelEffectsFar(false, true, false);
                }
                #endregion

                #region Connect Things Together
                RenderAxes(false);
                ProcessAxisLabelEffectsFar(true, false, false);
                #endregion

                // When lmtlj is set, the update flag is reset on the first lmtlh entries of lmtlf
                // and lmtlj is cleared, so this happens once for each time the flag is raised.
                if (lmtlj)
                {
                    lmtlj = false;
                    for (int i = 0; i < lmtlh; i++)
                    {
                        lmtlf[i].ResetUpdateFlag();
                    }
                }

                #region Clean
                // The clip is put back to lmtlu (RectangleRD.Empty since the start of the pass)
                // before titles and legends are drawn, replacing the chart clip used for series.
                lmtlq.GetClip();
                lmtlq.SetClip(lmtlu);
                #endregion
                if (featurePermissions[1] > 0)
                {
                    RenderTitles();
                    RenderLegends();
                }

                #region Render Annotations
                // Annotation pass over the same axes. It runs after titles and legends, so
                // annotations drawn here come after them.
                for (int iAxis = 0; iAxis < iAxesLen; iAxis++)
                {
                    AxisX axis = m_viewXY.m_listXAxes[iAxis];
                    m_renderXAxisMainArea(anyScrolling, triggerAxesOnly, iAxis, axis, axis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }
                #endregion

                // Only a helper created in this pass is disposed here. The finally block still
                // disposes any helper that remains.
                if (iInitializedInThisFunction)
                {
                    m_reGDI.Dispose();
                    m_reGDI = null;
                }

                if (m_viewXY.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries polygon in m_viewXY.m_listPolygonSeries)
                    {
                        polygon.FreeDrawData(false);
                    }
                }

                // Watermark and overlays are drawn near the end, after annotations, and only when
                // entry 1 of _featureNumbers is positive.
                if (featurePermissions[1] > 0)
                {
                    RenderWatermarkTitle(true);
                    RenderViewOverlays(m_viewXY);
                }

                #region Render Exe Image

                // A valid license shows the license notice when lmtgr is set, otherwise the
                // academic notice if IsAcademic. An available extension shows the extension
                // notice. Any other status draws nothing.
                if (lmthp.Status == LicenseStatus.Valid)
                {
                    if (lmtgr)
                    {
                        RenderLicenseNotice();
                    }
                    else if (lmthp.IsAcademic)
                    {
                        RenderAcademicNotice();
                    }
                }
                else if (lmthp.Status == LicenseStatus.LicenseExtensionAvailable)
                {
                    RenderLicenseExtensionNotice();
                }

                #endregion
            }
            finally
            {
                // Always runs: completes rendering, restores the DPI-scaled client size (the saved
                // value) and image counts, and releases the GDI helper even after an early return.
                CompleteRendering(curDeviceType, false);
                // lmtbw is set only when the sizes were DPI-divided and have just been restored.
                if (restoreClientRect)
                {
                    lmtct = lmtcx;
                    lmtcs = lmtcw;

                    lmtcu = lmtcx;
                    lmtcv = lmtcw;

                    lmtbw = true;
                }
                if (m_reGDI != null)
                {
                    m_reGDI.Dispose();
                    m_reGDI = null;
                }

                // m_dcGDI is cleared on every exit. It must be assigned again before the next pass
                // reads its DeviceType.
                m_dcGDI = null;
                RestoreImageCountInXY(m_viewXY, imageWidth, imageHeight, image3DWidth, image3DHeight);
            }

            // These flags are set only when the try block runs to its end. An early return exits
            // through the finally block and skips them.
            m_viewXY.m_bBeforeLastRender = true;
            m_viewXY.m_bBeforeLastBitmapCreation = true;
        }

        /// <summary>
        /// Sets the clip for one X axis and draws its series, or only its annotations. A
        /// non-sweeping axis uses its grid rectangle. A sweeping axis has a gap of
        /// m_dSweepingGapPercents of the range. For example, with min 0, max 100 and a 10% gap,
        /// gapAmount is 10: a scroll position of 85 keeps a single region, while 95 (above 90)
        /// splits the axis into two regions.
        /// </summary>
        private void m_renderXAxisMainArea(bool anyScrolling, bool triggerAxesOnly, int axisIndex, AxisX axis, bool triggerAxis, bool annotationsOnly = false)
        {
            int startIndex = 1;
            if (triggerAxis)
            {
                double range = axis.m_dMaximum - axis.m_dMinimum;
                double gapAmount = axis.m_dSweepingGapPercents * range / 100d;

                if (axis.m_dScrollPos > axis.m_dMaximum - gapAmount)
                {
                    startIndex = 2;
                }

                if (startIndex == 1)
                {
                    // With a full border, the single region grows by 1 pixel on each side beyond
                    // the chart clip.
                    axis.m_rectTriggerSplitterBg1 = m_viewXY.m_rectChartClip;
                    if (m_viewXY.m_tbMarginBorder.IsFullBorder())
                    {
                        axis.m_rectTriggerSplitterBg1.X -= 1;
                        axis.m_rectTriggerSplitterBg1.Y -= 1;
                        axis.m_rectTriggerSplitterBg1.Width += 2;
                        axis.m_rectTriggerSplitterBg1.Height += 2;
                    }

                    int segmentIndex = axis.m_iGridSegmentIndex;
                    // When the axis belongs to a valid grid segment, the clip is narrowed
                    // vertically to that segment's top and bottom and keeps the region's
                    // horizontal extent.
                    if (segmentIndex >= 0 && segmentIndex < m_viewXY.m_segmentInfo.SegmentCount)
                    {
                        var rect = new RectangleRD(axis.m_rectTriggerSplitterBg1.Left,
                                                    m_viewXY.m_segmentInfo.SegmentTops[segmentIndex],
                                                    axis.m_rectTriggerSplitterBg1.Width,
                                                    m_viewXY.m_segmentInfo.SegmentBottoms[segmentIndex] - m_viewXY.m_segmentInfo.SegmentTops[segmentIndex]);
                        lmtlq.SetClip(rect);
                    }
                    else
                        lmtlq.SetClip(axis.m_rectTriggerSplitterBg1);

                    if (annotationsOnly)
                    {
                        ProcessAxisLabelEffectsNear(axis, 0, 1, axis.m_rectPositionResult.m_listRectangles, false, false);
                        return;
                    }
                    RenderXAxisSeries(0, 1, anyScrolling, triggerAxesOnly, axisIndex, axis, axis.m_rectPositionResult.m_listRectangles);
                    return;
                }
                else
                {
                    // The first region starts at the coordinate of scrollPos − range + gap, for
                    // example 95 − 100 + 10 = 5, and runs to 1 pixel left of the right margin. A
                    // reversed axis instead runs from the chart clip's left edge to 1 pixel left
                    // of that coordinate.
                    double axisMin = axis.m_dScrollPos - range + gapAmount;
                    axis.m_rectTriggerSplitterBg1.X = MathRoutines.RoundToInt(axis.ValueToCoord(axisMin, false));
                    axis.m_rectTriggerSplitterBg1.Y = m_viewXY.m_rectChartClip.Y;
                    axis.m_rectTriggerSplitterBg1.Height = m_viewXY.m_rectChartClip.Height;
                    axis.m_rectTriggerSplitterBg1.Width = (lmtct - m_viewXY.m_iMarginRight) - axis.m_rectTriggerSplitterBg1.X - 1;
                    if (axis.m_bReversed)
                    {
                        int xStart = (int)m_viewXY.m_rectChartClip.X;
                        axis.m_rectTriggerSplitterBg1.X = xStart;
                        axis.m_rectTriggerSplitterBg1.Width = MathRoutines.RoundToInt(axis.ValueToCoord(axisMin, false)) - xStart - 1;
                    }
                    axis.m_rectTriggerSplitterBg1.Y = m_viewXY.m_rectChartClip.Y;
                    axis.m_rectTriggerSplitterBg1.Height = m_viewXY.m_rectChartClip.Height;

                    if (m_viewXY.m_tbMarginBorder.IsFullBorder())
                    {
                        axis.m_rectTriggerSplitterBg1.Y -= 1;
                        axis.m_rectTriggerSplitterBg1.Height += 2;
                        axis.m_rectTriggerSplitterBg1.Width += 1;
                    }

                    RectangleRD origRect = m_viewXY.m_rectChartClip;
                    // The gap in pixels is measured over the width between the margins. For
                    // example, lmtct 1000, margins 60 and 40 and a 10% gap give 900 × 10 / 100 =
                    // 90.
                    int minval = MathRoutines.RoundToInt((lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
                    if (axis.m_bReversed)
                    {
                        // Reversed axis: the second region starts at the coordinate of scrollPos −
                        // range. When that point minus the gap falls left of the clip, the width
                        // becomes the clip width minus the gap; otherwise the region runs to the
                        // clip's right edge.
                        int width_2 = MathRoutines.RoundToInt(axis.ValueToCoordSweeping(axis.m_dScrollPos - range, false, null));

                        axis.m_rectTriggerSplitterBg2.X = width_2;
                        if (width_2 - minval < origRect.Left)
                        {
                            axis.m_rectTriggerSplitterBg2.Width = origRect.Right - origRect.Left - minval;
                        }
                        else
                        {
                            axis.m_rectTriggerSplitterBg2.Width = origRect.Right - width_2;
                        }
                    }
                    else
                    {
                        // Non-reversed axis: the second region starts at the clip's left edge and
                        // is pushed right when the point plus the gap passes the right margin
                        // edge. For example, lmtct 1000, right margin 40, point 880 and gap 90
                        // give 970 > 960, so X moves 10 pixels right. The width then runs up to
                        // the point.
                        int width_2 = MathRoutines.RoundToInt(axis.ValueToCoordSweeping(axis.m_dScrollPos - range, false, null));

                        axis.m_rectTriggerSplitterBg2.X = origRect.X;
                        if (width_2 + minval > lmtct - m_viewXY.m_iMarginRight)
                        {
                            axis.m_rectTriggerSplitterBg2.X += width_2 + minval - (lmtct - m_viewXY.m_iMarginRight);
                        }
                        axis.m_rectTriggerSplitterBg2.Width = width_2 - axis.m_rectTriggerSplitterBg2.X;
                    }

                    axis.m_rectTriggerSplitterBg2.Y = origRect.Y;
                    axis.m_rectTriggerSplitterBg2.Height = origRect.Height;

                    if (m_viewXY.m_tbMarginBorder.IsFullBorder())
                    {
                        axis.m_rectTriggerSplitterBg2.X -= 1;
                        axis.m_rectTriggerSplitterBg2.Y -= 1;
                        axis.m_rectTriggerSplitterBg2.Height += 2;
                        axis.m_rectTriggerSplitterBg2.Width += 1;
                    }

                    // The first region is drawn with its own clip, and its Y and height are then
                    // widened to the whole surface height.
                    int segmentIndex = axis.m_iGridSegmentIndex;
                    if (segmentIndex >= 0 && segmentIndex < m_viewXY.m_segmentInfo.SegmentCount)
                    {
                        var rect = new RectangleRD(axis.m_rectTriggerSplitterBg1.Left,
                                                    m_viewXY.m_segmentInfo.SegmentTops[segmentIndex],
                                                    axis.m_rectTriggerSplitterBg1.Width,
                                                    m_viewXY.m_segmentInfo.SegmentBottoms[segmentIndex] - m_viewXY.m_segmentInfo.SegmentTops[segmentIndex]);
                        lmtlq.SetClip(rect);
                    }
                    else
                        lmtlq.SetClip(axis.m_rectTriggerSplitterBg1);
                    axis.m_axisSplitIndex = 0;
                    // When the first region has no width, only the annotations for it are
                    // processed, and outside the annotation pass this includes those marked to
                    // render behind axes.
                    if (annotationsOnly || axis.m_rectTriggerSplitterBg1.Width <= 0)
                        ProcessAxisLabelEffectsNear(axis, 0, 2, axis.m_rectPositionResult.m_listRectangles, false, !annotationsOnly);
                    else
                        RenderXAxisSeries(0, 2, anyScrolling, triggerAxesOnly, axisIndex, axis, axis.m_rectPositionResult.m_listRectangles);
                    axis.m_rectTriggerSplitterBg1.Y = 0;
                    axis.m_rectTriggerSplitterBg1.Height = lmtcs;

                    lmtlq.SetClip(RectangleRD.Empty);

                    // The second region is drawn only when it has a positive width. Each region's
                    // work ends with the clip reset to RectangleRD.Empty.
                    if (axis.m_rectTriggerSplitterBg2.Width > 0)
                    {
                        segmentIndex = axis.m_iGridSegmentIndex;
                        if (segmentIndex >= 0 && segmentIndex < m_viewXY.m_segmentInfo.SegmentCount)
                        {
                            var rect = new RectangleRD(axis.m_rectTriggerSplitterBg2.Left,
                                                        m_viewXY.m_segmentInfo.SegmentTops[segmentIndex],
                                                        axis.m_rectTriggerSplitterBg2.Width,
                                                        m_viewXY.m_segmentInfo.SegmentBottoms[segmentIndex] - m_viewXY.m_segmentInfo.SegmentTops[segmentIndex]);
                            lmtlq.SetClip(rect);
                        }
                        else
                            lmtlq.SetClip(axis.m_rectTriggerSplitterBg2);

                        if (annotationsOnly || axis.m_rectTriggerSplitterBg2.Width <= 0)
                            ProcessAxisLabelEffectsNear(axis, 1, 2, axis.m_rectPositionResult.m_listRectanglesSecondary, false, !annotationsOnly);
                        else
                            RenderXAxisSeries(1, 2, anyScrolling, triggerAxesOnly, axisIndex, axis, axis.m_rectPositionResult.m_listRectanglesSecondary);

                        axis.m_rectTriggerSplitterBg2.Height = lmtcs;

                        lmtlq.SetClip(RectangleRD.Empty);
                        return;
                    }
                }
            }
            else
            {
                // not triggered axis
                axis.m_rectTriggerSplitterBg1 = GetGridRectangle(axis);
                #region Render Segments
                int segmentIndex = axis.m_iGridSegmentIndex;
                if (segmentIndex >= 0 && segmentIndex < m_viewXY.m_segmentInfo.SegmentCount)
                {
                    var rect = new RectangleRD(axis.m_rectTriggerSplitterBg1.Left,
                                                m_viewXY.m_segmentInfo.SegmentTops[segmentIndex],
                                                axis.m_rectTriggerSplitterBg1.Width,
                                                m_viewXY.m_segmentInfo.SegmentBottoms[segmentIndex] - m_viewXY.m_segmentInfo.SegmentTops[segmentIndex]);
                    lmtlq.SetClip(rect);
                }
                else
                    lmtlq.SetClip(axis.m_rectTriggerSplitterBg1);
                #endregion

                if (axis.m_rectPositionResult.m_listRectangles != null && 0 < axis.m_rectPositionResult.m_listRectangles.Count)
                {
                    // The four margin values are saved around RecalculateAxesPositions and the
                    // drawing call, so whatever those calls leave in them does not carry over to
                    // the next axis.
                    int marginLeft = lmtkp;
                    int marginRight = lmtkr;
                    int viewMarginLeft = m_viewXY.m_iMarginLeft;
                    int viewMarginRight = m_viewXY.m_iMarginRight;

                    RecalculateAxesPositions();
                    if (annotationsOnly)
                        ProcessAxisLabelEffectsNear(axis, 0, 1, axis.m_rectPositionResult.m_listRectangles, false, false);
                    else
                        RenderXAxisSeries(0, 1, anyScrolling, triggerAxesOnly, axisIndex, axis, axis.m_rectPositionResult.m_listRectangles);

                    #region Restore Margins
                    lmtkp = marginLeft;
                    lmtkr = marginRight;
                    m_viewXY.m_iMarginLeft = viewMarginLeft;
                    m_viewXY.m_iMarginRight = viewMarginRight;
                    #endregion
                }
            }
        }

        /// <summary>
        /// Draws annotations for one axis region, one positioning rectangle at a time. An empty or
        /// null list does nothing. Margins are set from each rectangle: with lmtct 1000 and a
        /// rectangle spanning 100 to 700, the margins become 100 and 300. The margins and the
        /// device clip are restored afterwards.
        /// </summary>
        private void ProcessAxisLabelEffectsNear(AxisX axis, int splitIndex, int splitCount, List<AxisPositioningRectangle> axisRectangles, bool drawNear, bool drawFar)
        {
            if (axisRectangles != null && 0 < axisRectangles.Count)
            {
                int marginLeft = lmtkp;
                int marginRight = lmtkr;
                int viewMarginLeft = m_viewXY.m_iMarginLeft;
                int viewMarginRight = m_viewXY.m_iMarginRight;

                RectangleRD rectChartClipOldRect = lmtlq.GetClip();

                // With splitting, each rectangle gives its own truncated X and width while Y and
                // height always come from the first region, even for the second split. Without
                // splitting, the whole first or second region is used.
                bool splitIntoRectangles = axis.IsSplitIntoRectangles(splitIndex);

                for (int rectIndex = 0; rectIndex < axisRectangles.Count; rectIndex++)
                {
                    AxisPositioningRectangle rect = axisRectangles[rectIndex];

                    #region Set Margins

                    lmtkp = m_viewXY.m_iMarginLeft = (int)rect.m_rect.Left;
                    lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - rect.m_rect.Right);

                    #region Relative Clip
                    RectangleRD rectXAxis;
                    if (splitIndex == 0)
                    {
                        axis.m_axisSplitIndex = rectIndex;
                        if (splitIntoRectangles)
                            rectXAxis = new RectangleRD((float)(int)rect.m_rect.X,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Y,
                                                                (float)(int)rect.m_rect.Width,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Height);
                        else
                            rectXAxis = axis.m_rectTriggerSplitterBg1;
                    }
                    else
                    {
                        axis.m_axisSplitIndexSecondary = rectIndex;
                        if (splitIntoRectangles)
                            rectXAxis = new RectangleRD((float)(int)rect.m_rect.X,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Y,
                                                                (float)(int)rect.m_rect.Width,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Height);
                        else
                            rectXAxis = axis.m_rectTriggerSplitterBg2;
                    }
                    #endregion
                    #endregion

                    // An annotation is drawn only when it is visible and both of its behind flags
                    // match drawNear and drawFar. An annotation tied to an axis is drawn only for
                    // that axis, using that axis's range and the related rectangle. Any other
                    // annotation is drawn with the first X axis's range, once for each rectangle
                    // in each call.
                    var related = GetAxisPositioningRectangle(splitIndex, axis, rectIndex);
                    IList<AnnotationXY> annotations = m_viewXY.m_listAnnotations;
                    if (annotations != null)
                    {
                        foreach (AnnotationXY annot in annotations)
                        {
                            if (annot.m_bVisible && annot.m_bBehind == drawNear && annot.m_bRenderBehindAxes == drawFar)
                            {
                                if (annot.m_relativeAxis != null)
                                {
                                    if (annot.m_relativeAxis == axis)
                                    {
                                        RenderAnnotation(annot.m_relativeAxis.m_dMinimum, annot.m_relativeAxis.m_dMaximum, splitIndex, splitCount, rectXAxis, annot, related);
                                    }
                                }
                                else
                                {
                                    RenderAnnotation(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, splitIndex, splitCount, rectXAxis, annot, null);
                                }
                            }
                        }
                    }
                }

                #region Reset original margins
                lmtkp = marginLeft;
                lmtkr = marginRight;
                m_viewXY.m_iMarginLeft = viewMarginLeft;
                m_viewXY.m_iMarginRight = viewMarginRight;

                lmtlq.SetClip(rectChartClipOldRect);
                #endregion
            }
        }

        /// <summary>
        /// Draws the line series for one axis region, with the same per-rectangle margin and clip
        /// setup as ProcessAxisLabelEffectsNear but without saving the device clip. Axis positions
        /// are recalculated and series rendering is prepared once before the loop. An empty or null
        /// rectangle list draws nothing.
        /// </summary>
        private void RenderXAxisSeries(int splitIndex, int splitCount, bool anyScrolling, bool triggerAxesOnly, int axisIndex, AxisX axis, List<AxisPositioningRectangle> axisRectangles)
        {
            if (axisRectangles != null && 0 < axisRectangles.Count)
            {
                int marginLeft = lmtkp;
                int marginRight = lmtkr;
                int viewMarginLeft = m_viewXY.m_iMarginLeft;
                int viewMarginRight = m_viewXY.m_iMarginRight;

                bool splitIntoRectangles = axis.IsSplitIntoRectangles(splitIndex);

                RecalculateAxesPositions();
                m_viewXY.PrepareSeriesRendering();

                for (int rectIndex = 0; rectIndex < axisRectangles.Count; rectIndex++)
                {
                    AxisPositioningRectangle rect = axisRectangles[rectIndex];

                    #region Set Margins

                    lmtkp = m_viewXY.m_iMarginLeft = (int)rect.m_rect.Left;
                    lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - rect.m_rect.Right);

                    #region Relative Clip
                    RectangleRD rectXAxis;
                    if (splitIndex == 0)
                    {
                        axis.m_axisSplitIndex = rectIndex;
                        if (splitIntoRectangles)
                            rectXAxis = new RectangleRD((float)(int)rect.m_rect.X,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Y,
                                                                (float)(int)rect.m_rect.Width,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Height);
                        else
                            rectXAxis = axis.m_rectTriggerSplitterBg1;
                    }
                    else
                    {
                        axis.m_axisSplitIndexSecondary = rectIndex;
                        if (splitIntoRectangles)
                            rectXAxis = new RectangleRD((float)(int)rect.m_rect.X,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Y,
                                                                (float)(int)rect.m_rect.Width,
                                                                (float)(int)axis.m_rectTriggerSplitterBg1.Height);
                        else
                            rectXAxis = axis.m_rectTriggerSplitterBg2;
                    }
                    #endregion
                    #endregion

                    // Each rectangle passes its own range of Y axis indexes, with the first index
                    // given twice, and its rectangle index to the series clipping and rendering
                    // call.
                    ClipLineSeriesesForRendering(splitIndex, splitCount, anyScrolling, triggerAxesOnly, axisIndex,
                                                 rect.m_iFirstYAxisIndex, rect.m_iLastYAxisIndex, rect.m_iFirstYAxisIndex,
                                                 rectXAxis, axis, rectIndex);
                }

                #region Reset original margins
                // The margins saved on entry are restored once after all rectangles have been
                // drawn.
                lmtkp = marginLeft;
                lmtkr = marginRight;
                m_viewXY.m_iMarginLeft = viewMarginLeft;
                m_viewXY.m_iMarginRight = viewMarginRight;
                #endregion
            }
        }
    }

    #endregion
}
