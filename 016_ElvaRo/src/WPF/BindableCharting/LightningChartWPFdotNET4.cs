/*
 * Draws the XY view of the chart through a GDI+ render device, for screen, print or SVG output.
 * DrawXYChartGDI lays out margins, axis sizes and legend boxes, and prepares the device by
 * clearing it or, for print, translating it. It then draws background, map layers, grids, each X
 * axis's series pages, axes, titles, legends and notices, in back-to-front order. RenderPagesGDI
 * sets the clip rectangles for one X axis: one page for normal scrolling, and one or two pages for
 * sweeping, depending on where the scroll position lies against the sweep gap. Both methods share
 * view state such as m_drawRoundGraphRect, m_drawRoundGraphRectInside, the graph segment info and
 * the margin fields, which DrawXYChartGDI fills before it calls RenderPagesGDI twice per axis:
 * once for series, once for annotations drawn in front.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Licensing;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting
{
/// <summary>
///	  Chart control.
/// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Implementation

        /// <summary>
        /// Draws one frame of ViewXY into the given device context. The returns before the try
        /// block leave without any finalization, while every return or exception inside the try
        /// still reaches the finally block. Most early returns inside the try call
        /// RestoreYAxisProperties first.
        /// </summary>
        private void DrawXYChartGDI(DeviceContext context)
        {
            if (m_viewXY == null)
                return;

            // Owners are set before any axis list is read.
            m_viewXY.SetSubNodeOwners(this);

            // The frame needs at least one X axis and one Y axis; this return happens before the
            // try, so DrawChartGdiNagAndFinalization is not called.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 ||
                m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                return;

            ChartUpdateTypes enumUpdateType;
            // WaitFrameLimit supplies the update type for this frame, which is copied into the
            // render options when they exist.
            WaitFrameLimit(out enumUpdateType);

            if (m_renderOptions != null)
                m_renderOptions.UpdateType = enumUpdateType;

            ResetTitlePosition();

            // Keeps the destination in use before this call; m_destinationGDI is overwritten from
            // the context below, and the finally block passes this saved value on.
            Destination destinationGDI = m_destinationGDI;
            try
            {
                // A new GDI+ render device is built for every frame, bound to this context and
                // chart, and the engine delegates are pointed at it.
                m_rdGDI = new RenderDeviceGDIPlus(context, this);
                UpdateEngineDelegates(m_rdGDI);
                m_destinationGDI = context.m_destination;

                if (m_viewXY.m_autoLabelLocator != null)
                    m_viewXY.m_autoLabelLocator.m_bRecalculate = true;

                // Bitmaps are not exported alongside SVG for this device.
                m_rdGDI.m_bExportBitmapsWithSVG = false;

                GDIRectFEmpty = RectangleRD.Empty;

                ClearMarginSourceObjectData();

                // A negative m_fAxisTitleSize means the title has not been measured; the measured
                // height is stored only for a visible title that the user has not dragged, so
                // later frames reuse it.
                if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser && m_title.m_fAxisTitleSize < 0.0f)
                    m_title.m_fAxisTitleSize = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, m_measureString).Height;


                // Each margin is truncated to int and stored both in a local and in the view, e.g.
                // 40.7 becomes 40.
                int iMarginLeft = m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
                int iMarginRight = m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
                int iMarginTop = m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
                int iMarginBottom = m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

                // Both calls receive the client width less the m_iMarginLeft and m_iMarginRight
                // fields, not the locals just read from the view.
                m_viewXY.CalculateXAxisHeights(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, m_measureString);
                m_viewXY.CalculateYAxisWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, m_measureString);

                // Legend boxes are laid out with a padding argument of 5 and the DPI coefficient;
                // the layout is computed again just before the legends are drawn near the end.
                this.m_legendBoxLayoutCalculator.CalculateLegendBoxesLayouts(m_viewXY, m_measureString, this.m_iClientSizeW, this.m_iClientSizeH, 5, this.m_fDPIXCoeff);


                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();


                // A non-negative result is the index of a Y axis whose segment is not valid, and
                // it aborts the frame with a ChartException naming that index; the finally block
                // still runs.
                int iSegIndex = m_viewXY.YAxisSegmentCheckAndUpdate();
                if (iSegIndex >= 0)
                    throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "Y-axis index: " + iSegIndex.ToString(), false);

                // Y axes default to Layered when the view has no axis layout object.
                YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                    enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
                // Margins are derived from the visible axis counts, the manual margins and the
                // Y-axis layout.
                CalculateAutomaticMarginsForViewXY(m_iVisibleXAxisCount, m_iVisibleYAxisCount, iMarginLeft, iMarginRight, iMarginTop, iMarginBottom, enumYAxesLayout);

                this.m_bUpdateAutomaticMargins = true;

                // For print the device is shifted by the print rectangle's offset instead of being
                // cleared; Y is truncated to int for both graphics, X only for the SVG graphics.
                if (m_destinationGDI == Destination.Print)
                {
                    if (m_rdGDI.m_graphics != null)
                        m_rdGDI.m_graphics.TranslateTransform(m_rectForVectorPrint.X, (float)((int)m_rectForVectorPrint.Y));
                    if (m_rdGDI.m_graphicsSVG != null)
                        m_rdGDI.m_graphicsSVG.TranslateTransform((float)(int)m_rectForVectorPrint.X, (float)((int)m_rectForVectorPrint.Y));
                }
                else
                {
                    // For other destinations the clip is removed, the device is filled with the
                    // clear colour and both transforms are reset, so a translation from an earlier
                    // print frame does not carry over.
                    m_rdGDI.SetClipRect(GDIRectFEmpty);

                    m_rdGDI.Clear(m_iColorRenderDeviceClear);

                    if (m_rdGDI.m_graphics != null)
                        m_rdGDI.m_graphics.ResetTransform();

                    if (m_rdGDI.m_graphicsSVG != null)
                        m_rdGDI.m_graphicsSVG.ResetTransform();
                }


                if (m_viewXY.m_listYAxes != null)
                {
                    // Per-Y-axis caches are invalidated so that the widths and tops computed next
                    // start fresh: the cached top and height, the label dimension (-1 meaning
                    // unknown) and, unless custom ticks are enabled, the created major grid.
                    foreach (AxisY obj in m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
                    {
                        obj.m_bCachedTopAndHeight = false;
                        obj.m_iLabelsDimensionsOnAxis = -1;
						if (!obj.m_bCustomTicksEnabled)
							obj.m_aCreatedMajorGrid = null;
					}
				}

				// Widths are recomputed after the cache reset, and the tops and heights depend on
				// them, so the order matters.
				m_viewXY.CalculateYAxisWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, m_measureString);

                m_viewXY.UpdateYAxisTopAndHeight();

                // The graph rectangle comes from the margins without DPI scaling.
                m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();


                // Both fill rectangles are disposed and recreated every frame: one covers the
                // graph rectangle, the other the whole client area.
                if (m_ddFillChartStencilGDI != null)
                    m_ddFillChartStencilGDI.Dispose();

                m_ddFillChartStencilGDI = m_rdGDI.MakeRectangle(m_viewXY.m_drawRoundGraphRect, 0.0, ColorRD.White, ColorRD.White, 0.0);

                if (m_ddFillWholeAreaGDI != null)
                    m_ddFillWholeAreaGDI.Dispose();

                m_ddFillWholeAreaGDI = m_rdGDI.MakeRectangle(new RectangleRD(0.0f, 0.0f, (float)m_iClientSizeW, (float)m_iClientSizeH), 0.0, ColorRD.White, ColorRD.White, 0.0);

                // When the graph area has no positive size, the frame ends after an optional
                // legend pass. An information message is raised only when margins are not
                // auto-adjusted and the client is larger than 1x1 pixel, so a collapsed control
                // stays silent.
                if (m_viewXY.m_drawRoundGraphRect.Width <= 0.0f || m_viewXY.m_drawRoundGraphRect.Height <= 0.0f)
                {
                    if (this._featureNumbers[8] > 0)
                        DrawLegendBoxViewXYGDI();

                    m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();

                    if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < m_iClientSizeW && 1 < m_iClientSizeH)
                        HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "The margins rectangle size is negative. Can't render ViewXY. Check margins.", "", false, null);

                    RestoreYAxisProperties();
                    return;
                }

                // Segment info and the current axis counts are recorded for this draw round.
                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
                m_viewXY.m_iPreviousTimerRoundYAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                m_viewXY.m_iPreviousTimerRoundXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;

                // Until the border is drawn, the inside rectangle equals the full graph rectangle.
                m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRect.X;
                m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRect.Y;
                m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRect.Width;
                m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRect.Height;

                byte[] aFeatureNumbers = this._featureNumbers;
                DrawBackgroundGDI();

                // When entries 8 and 9 of the feature array are both zero, only the background is
                // drawn. Finalization is called here with true and then again by the finally block
                // with false.
                if (aFeatureNumbers[8] <= 0 && aFeatureNumbers[9] <= 0)
                {
                    DrawChartGdiNagAndFinalization(destinationGDI, true);
                    RestoreYAxisProperties();
                    return;
                }

                DrawGraphBackgroundGDI();

                // Keeps the unshrunk frame so that print output can redraw the border over the
                // series at the end.
                RectangleRD rectRoundGraphRectFrame = m_viewXY.m_drawRoundGraphRect;

                if (m_activeView.m_tbMarginBorder.ThinBorderVisible())
                    DrawGraphBorderGDI();

                // After the border, the inside rectangle loses one pixel on each side and the
                // graph rectangle moves in by one pixel. E.g. (50,20,400,300) gives an inside
                // rectangle (51,21,398,298) and a graph rectangle (51,21,399,299).
                m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRect.X + 1.0f;
                m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRect.Y + 1.0f;
                m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRect.Width - 2.0f;
                m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRect.Height - 2.0f;
                m_viewXY.m_drawRoundGraphRect.X = m_viewXY.m_drawRoundGraphRect.X + 1.0f;
                m_viewXY.m_drawRoundGraphRect.Y = m_viewXY.m_drawRoundGraphRect.Y + 1.0f;
                m_viewXY.m_drawRoundGraphRect.Width = m_viewXY.m_drawRoundGraphRect.Width - 1.0f;
                m_viewXY.m_drawRoundGraphRect.Height = m_viewXY.m_drawRoundGraphRect.Height - 1.0f;

                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                // The transform of the graphics in use (SVG graphics for SVG files, else the
                // screen graphics) is saved so it can be restored after the map drawing below.
                System.Drawing.Drawing2D.Matrix matrixGDIOrig = null;
                if (m_dcGDI.m_destination == Destination.FileSVG)
                    matrixGDIOrig = m_rdGDI.m_graphicsSVG.Transform;
                else
                    matrixGDIOrig = m_rdGDI.m_graphics.Transform;


                // A true result ends the frame here, after Y-axis properties are restored.
                if (UpdateAspectRatioAxisRanges())
                {
                    RestoreYAxisProperties();
                    return;
                }


                // Every X axis computes its render settings and visible stencil; the frame goes on
                // only if at least one axis has a non-empty first-page visible range list.
                bool bVisibleDrawingData = false;
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                    {
                        axisX.CalculateRenderSettingsAndVisibleStencil(m_iClientSizeW, m_iClientSizeH, m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);
                        if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                            bVisibleDrawingData = true;
                    }
                }

                if (!bVisibleDrawingData)
                {
                    RestoreYAxisProperties();
                    return;
                }


                bool bDrawIntensitySeries = true;

                // The map is drawn only when the view has one and entry 9 of the feature array is
                // positive. Tile layers are drawn in two calls, with false and then true, around
                // the geometry. A negative intensity-series layer index draws the geometry alone;
                // otherwise the intensity series are drawn with the geometry, and
                // bDrawIntensitySeries turns false so that map points are drawn per axis instead.
                if (m_viewXY.m_map != null && this._featureNumbers[9] > 0)
                {
                    CheckMapDDFreeingStatus();
                    this.m_bMapDataDirty = true;
                    RefreshMap();
                    DrawMapTileLayersGDI(false);

                    if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                        DrawMapGeometryGDI();
                    }
                    else
                    {
                        bDrawIntensitySeries = false;
                        DrawMapGeometryWithIntensitySeriesGDI(true);
                    }

                    DrawMapTileLayersGDI(true);
                    DrawMapPoweredByTextGDI();
                    this.m_bMapDataDirty = true;
                }

                // Restores the transform saved before the map drawing, then clips to the inside
                // rectangle again.
                if (m_dcGDI.m_destination == Destination.FileSVG)
                    m_rdGDI.m_graphicsSVG.Transform = matrixGDIOrig;
                else
                    m_rdGDI.m_graphics.Transform = matrixGDIOrig;

                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX axisX in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                    {
                        // For triggering axes with a visible static major grid, the grids marked
                        // as behind are drawn now, before any series; the minor grid is drawn
                        // first.
                        if (axisX.m_enumScrollMode == XAxisScrollMode.Triggering && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                        {
                            if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                                DrawStaticXGridMinorGDI(axisX);

                            if (axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                                DrawStaticXGridMajorGDI(axisX);
                        }

                        // This happens only when intensity series were already drawn with the map
                        // geometry.
                        if (bDrawIntensitySeries == false && this._featureNumbers[9] > 0)
                            DrawMapPointsGDI(axisX);
                    }
                }



                // A single sweeping axis turns off batch drawing of the X grids for every axis.
                bool bDrawAllXGridsInBackgroundOrFront = true;
                int iXCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
                for (int i = 0; i < iXCount; i++)
                {
                    if (m_viewXY.m_listXAxes[i].m_enumScrollMode == XAxisScrollMode.Sweeping)
                        bDrawAllXGridsInBackgroundOrFront = false;
                }

                // With BackOfSeries the grids are drawn before the series; with FrontOfSeries the
                // same calls run after them.
                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BackOfSeries)
                {
                    if (bDrawAllXGridsInBackgroundOrFront)
                        DrawXAxisGridsInBatchGDI(iXCount);

                    DrawYAxesGDI(false, true);
                }

                // Bands and constant lines are marked for a first render in this frame.
                if (m_viewXY.m_listBands != null)
                {
                    foreach (Band band in m_viewXY.m_listBands ?? EmptyList<Band>.Value)
                        band.m_bFirstRender = true;
                }

                if (m_viewXY.m_listConstantLineSeries != null)
                {
                    foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries ?? EmptyList<ConstantLine>.Value)
                        constantLine.m_bFirstRender = true;
                }

                UpdateRenderedAnnotationLists();

                m_iOrigMarginLeft = m_iMarginLeft;
                m_iOrigMarginRight = m_iMarginRight;


                // First pass: each X axis renders its series pages inside its own clip rectangles.
                for (int iXIndex = 0; iXIndex < iXCount; iXIndex++)
                {
                    AxisX axisX = m_viewXY.m_listXAxes[iXIndex];

                    if (axisX != null)
                        axisX.SetSubNodeOwners(m_viewXY);

                    // Sweeping axes can need two pages; other modes use one.
                    bool bSweep = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    RenderPagesGDI(bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, bSweep);

                    // Static triggering grids that are not marked as behind are drawn over this
                    // axis's series.
                    if (axisX.m_triggering != null && axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            DrawStaticXGridMinorGDI(axisX);

                        if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            DrawStaticXGridMajorGDI(axisX);
                    }
                }

                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    if (bDrawAllXGridsInBackgroundOrFront)
                        DrawXAxisGridsInBatchGDI(iXCount);
                    DrawYAxesGDI(false, true);
                }

                // Axes are drawn after all series so that they stay on top.
                DrawXAxesGDI();
                DrawYAxesGDI(true, false);

                // Stored positioning settings are restored once for the visible Y axes, and the
                // flag is cleared.
                if (m_bRestoreYAxisProperties)
                {
                    m_bRestoreYAxisProperties = false;
                    for (int i = 0; i < m_iVisibleYAxisCount; i++)
                    {
                        AxisY axisY = m_listVisibleYAxes[i];
                        axisY.RestoreStoredPositioningSettings();
                    }
                }


                RectangleRD curClip = m_rdGDI.GetClipRect();

                // For print, the graph rectangle returns to the saved frame and the border is
                // redrawn over the series.
                if (m_destinationGDI == Destination.Print)
                {
                    m_viewXY.m_drawRoundGraphRect = rectRoundGraphRectFrame;
                    if (m_activeView.m_tbMarginBorder.ThinBorderVisible())
                        DrawGraphBorderGDI();
                }

                // The clip is removed so that titles, legends and notices can draw outside the
                // graph area.
                m_rdGDI.SetClipRect(GDIRectFEmpty);

                if (aFeatureNumbers[8] > 0)
                {
                    DrawSeriesTitlesGDI();
                    DrawAutoLocatedSeriesTitlesGDI();
                }

                // Second pass over the X axes, which draws only the annotations meant to sit in
                // front, inside the same page clips.
                for (int iXIndex = 0; iXIndex < iXCount; iXIndex++)
                {
                    AxisX axisX = m_viewXY.m_listXAxes[iXIndex];
                    RenderPagesGDI(bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }

                // Draw data of polygon series is freed after the frame.
                if (m_viewXY.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries polygonSeries in m_viewXY.m_listPolygonSeries ?? EmptyList<PolygonSeries>.Value)
                        polygonSeries.FreeDrawData(false);
                }

                if (aFeatureNumbers[8] > 0)
                {
                    // Legend layout is computed again before drawing, once the series and axes for
                    // this frame have been drawn.
                    this.m_legendBoxLayoutCalculator.CalculateLegendBoxesLayouts(m_viewXY, m_measureString, this.m_iClientSizeW, this.m_iClientSizeH, 5, this.m_fDPIXCoeff);
                    DrawLegendBoxViewXYGDI();

                    DrawTitleGDI(m_viewXY);
                }

                // Status 1 draws a subscription-ended notice when that flag is set, otherwise an
                // academic notice for academic licenses; status 2 draws an evaluation notice.
                if (this.m_license.Status == 1)
                {
                    if (_drawSubscriptionEndedNag)
                        DrawSubscriptionEndedNagGdi();
                    else if (m_license.IsAcademic)
                        DrawAcademicNagGdi();
                }
                else if (this.m_license.Status == 2)
                    DrawEvaluationNagGdi();
            }
            finally
            {
                // Runs on every exit from the try block, with the destination saved before this
                // frame.
                DrawChartGdiNagAndFinalization(destinationGDI, false);
            }
        }

        /// <summary>
        /// Sets the clip rectangles for one X axis and renders its pages, or only its front
        /// annotations when justRenderAnnotationsOnFront is set. It relies on the graph rectangles,
        /// segment info and margins set by DrawXYChartGDI.
        /// </summary>
        private void RenderPagesGDI(
            bool bDrawIntensitySeries,
            bool bDrawAllXGridsInBackgroundOrFront,
            int iXIndex,
            AxisX axisX,
            bool bSweep,
            bool justRenderAnnotationsOnFront = false)
        {
            int iPages = 1;
            if (bSweep)
            {
                // The sweep gap is a percentage of the axis range. E.g. minimum 0, maximum 10 and
                // 20% give a width of 10 and a gap of 2; a scroll position of 9 exceeds 8 and
                // needs two pages, while 7 needs one.
                double width = axisX.m_dMaximum - axisX.m_dMinimum;
                double gap = axisX.m_dSweepingGapPercents * width / 100.0;

                if (axisX.m_dScrollPos > axisX.m_dMaximum - gap)
                    iPages = 2;

                if (iPages == 1)
                {
                    // A single page covers the inside rectangle, grown by one pixel on each side
                    // when the margin border is rendered behind the series.
                    axisX.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;

                    if (m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
                    {
                        axisX.m_rectClipSweepPage0.X -= 1.0f;
                        axisX.m_rectClipSweepPage0.Y -= 1.0f;
                        axisX.m_rectClipSweepPage0.Width += 2.0f;
                        axisX.m_rectClipSweepPage0.Height += 2.0f;
                    }

                    // A valid grid segment index narrows the clip vertically to that segment's top
                    // and bottom and keeps the page's horizontal extent; other indices clip to the
                    // whole page.
                    int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                    {
                        RectangleRD newClipRect = new RectangleRD(axisX.m_rectClipSweepPage0.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegmentIndex], axisX.m_rectClipSweepPage0.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[iGridSegmentIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegmentIndex]);
                        m_rdGDI.SetClipRect(newClipRect);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage0);
                    }

                    // The page is index 0 of a count of 1.
                    if (justRenderAnnotationsOnFront)
                        RenderAnnotationsGDI(axisX, 0, 1, axisX.m_drawingSettings.ListVisibleRangePage0, false, false);
                    else
                        RenderSweepPagesGDI(0, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage0);
                }
                else
                {
                    // Page 0 starts at the coordinate of chartMin and runs to the right plot edge
                    // less one pixel. E.g. scroll position 9, width 10 and gap 2 give chartMin 1.
                    double chartMin = axisX.m_dScrollPos - width + gap;
                    axisX.m_rectClipSweepPage0.X = MathRoutines.RoundToInt(axisX.ValueToCoord(chartMin, false));
                    axisX.m_rectClipSweepPage0.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
                    axisX.m_rectClipSweepPage0.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
                    axisX.m_rectClipSweepPage0.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axisX.m_rectClipSweepPage0.X - 1.0f;

                    // On a reversed axis, page 0 instead runs from the inside left edge to one
                    // pixel short of chartMin's coordinate.
                    if (axisX.m_bReversed)
                    {
                        int iLeft = (int)m_viewXY.m_drawRoundGraphRectInside.X;
                        axisX.m_rectClipSweepPage0.X = iLeft;
                        axisX.m_rectClipSweepPage0.Width = MathRoutines.RoundToInt(axisX.ValueToCoord(chartMin, false)) - iLeft - 1;
                    }

                    axisX.m_rectClipSweepPage0.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
                    axisX.m_rectClipSweepPage0.Height = m_viewXY.m_drawRoundGraphRectInside.Height;

                    // With the border behind the series, page 0 grows by one pixel above, one
                    // below and one to the right.
                    if (m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
                    {
                        axisX.m_rectClipSweepPage0.Y -= 1.0f;
                        axisX.m_rectClipSweepPage0.Height += 2.0f;
                        axisX.m_rectClipSweepPage0.Width += 1.0f;
                    }

                    RectangleRD rectInterPageGap = m_viewXY.m_drawRoundGraphRectInside;
                    // The gap in pixels is the plot width times the percentage. E.g. client 600
                    // with margins 50 and 50 and 20% gives 500 * 20 / 100 = 100.
                    int iGap = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);

                    if (axisX.m_bReversed)
                    {
                        // On a reversed axis, page 1 starts at the coordinate one range width
                        // before the scroll position. If that start less the gap falls left of the
                        // inside rectangle, the width becomes the inside width less the gap;
                        // otherwise the page runs to the inside right edge.
                        int iLeft = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - width, false, null));
                        axisX.m_rectClipSweepPage1.X = iLeft;
                        if (iLeft - iGap < rectInterPageGap.Left)
                            axisX.m_rectClipSweepPage1.Width = rectInterPageGap.Right - rectInterPageGap.Left - iGap;
                        else
                            axisX.m_rectClipSweepPage1.Width = rectInterPageGap.Right - iLeft;
                    }
                    else
                    {
                        // Page 1 starts at the inside left edge and ends at the coordinate one
                        // range width before the scroll position. If that end plus the gap passes
                        // the right plot edge, the start moves right by the overflow. E.g. right
                        // edge 550, end 500 and gap 100 give 600, so X moves right by 50.
                        int iRight = MathRoutines.RoundToInt(axisX.ValueToCoordNonDPI(axisX.m_dScrollPos - width, false, null));
                        axisX.m_rectClipSweepPage1.X = rectInterPageGap.X;
                        if (iRight + iGap > m_iClientSizeW - m_viewXY.m_iMarginRight)
                            axisX.m_rectClipSweepPage1.X += iRight + iGap - (m_iClientSizeW - m_viewXY.m_iMarginRight);
                        axisX.m_rectClipSweepPage1.Width = iRight - axisX.m_rectClipSweepPage1.X;
                    }

                    axisX.m_rectClipSweepPage1.Y = rectInterPageGap.Y;
                    axisX.m_rectClipSweepPage1.Height = rectInterPageGap.Height;

                    if (m_viewXY.m_tbMarginBorder.RenderBehindSeriesEnabled())
                    {
                        axisX.m_rectClipSweepPage1.X -= 1.0f;
                        axisX.m_rectClipSweepPage1.Y -= 1.0f;
                        axisX.m_rectClipSweepPage1.Height += 2.0f;
                        axisX.m_rectClipSweepPage1.Width += 1.0f;
                    }

                    // Page 0 gets the same segment-based vertical clipping as the single-page
                    // case.
                    int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                    {
                        RectangleRD newClipRect = new RectangleRD(axisX.m_rectClipSweepPage0.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegmentIndex], axisX.m_rectClipSweepPage0.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[iGridSegmentIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegmentIndex]);
                        m_rdGDI.SetClipRect(newClipRect);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage0);
                    }

                    // Page rendering starts from visible range index 0.
                    axisX.m_iVisibleRangeIndex0 = 0;
                    // When page 0 has no width, or only front annotations are wanted, only
                    // annotations are rendered for page 0 of 2.
                    if (justRenderAnnotationsOnFront || axisX.m_rectClipSweepPage0.Width <= 0.0f)
                        RenderAnnotationsGDI(axisX, 0, 2, axisX.m_drawingSettings.ListVisibleRangePage0, false, !justRenderAnnotationsOnFront);
                    else
                        RenderSweepPagesGDI(0, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage0);

                    // Once drawn, page 0's stored rectangle is stretched to the full client height
                    // and the clip is removed before page 1.
                    axisX.m_rectClipSweepPage0.Y = 0.0f;
                    axisX.m_rectClipSweepPage0.Height = m_iClientSizeH;
                    m_rdGDI.SetClipRect(RectangleRD.Empty);

                    // Page 1 is rendered only when it has a positive width, and it uses the
                    // second-page visible ranges.
                    if (axisX.m_rectClipSweepPage1.Width > 0.0f)
                    {
                        int iGridSegIndex = axisX.m_iGridSegmentIndex;
                        if (iGridSegIndex >= 0 && iGridSegIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                        {
                            RectangleRD newClipRect = new RectangleRD(axisX.m_rectClipSweepPage1.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegIndex], axisX.m_rectClipSweepPage1.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[iGridSegIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegIndex]);
                            m_rdGDI.SetClipRect(newClipRect);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage1);
                        }

                        if (justRenderAnnotationsOnFront || axisX.m_rectClipSweepPage1.Width <= 0.0f)
                            RenderAnnotationsGDI(axisX, 1, 2, axisX.m_drawingSettings.ListVisibleRangePage1, false, !justRenderAnnotationsOnFront);
                        else
                            RenderSweepPagesGDI(1, 2, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage1);

                        axisX.m_rectClipSweepPage1.Height = m_iClientSizeH;
                        m_rdGDI.SetClipRect(RectangleRD.Empty);
                    }
                }
            }
            else
            {
                // Non-sweeping axes take their clip rectangle from
                // MakeInitialClippingRectangleForXAxis.
                axisX.m_rectClipSweepPage0 = MakeInitialClippingRectangleForXAxis(axisX);

                int iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                if (iGridSegmentIndex >= 0 && iGridSegmentIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                {
                    RectangleRD newClipRect = new RectangleRD(axisX.m_rectClipSweepPage0.Left, m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegmentIndex], axisX.m_rectClipSweepPage0.Width, m_viewXY.m_drawRoundGsdi.SegmentBottoms[iGridSegmentIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[iGridSegmentIndex]);
                    m_rdGDI.SetClipRect(newClipRect);
                }
                else
                {
                    m_rdGDI.SetClipRect(axisX.m_rectClipSweepPage0);
                }

                // Pages are rendered only when the axis has first-page visible ranges. The chart's
                // and view's left and right margins are saved here and written back afterwards, so
                // values left in them by the rendering are undone.
                if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    int iOrigLeft = m_iMarginLeft;
                    int iOrigRight = m_iMarginRight;
                    int iOrigLeftAll = m_viewXY.m_iMarginLeft;
                    int iOrigRightAll = m_viewXY.m_iMarginRight;

                    // All series and axis draw data are freed before this page is rendered.
                    FreeAllSeriesDrawData();
                    FreeAxesDrawData();

                    if (justRenderAnnotationsOnFront)
                        RenderAnnotationsGDI(axisX, 0, 1, axisX.m_drawingSettings.ListVisibleRangePage0, false, false);
                    else
                        RenderSweepPagesGDI(0, 1, bDrawIntensitySeries, bDrawAllXGridsInBackgroundOrFront, iXIndex, axisX, axisX.m_drawingSettings.ListVisibleRangePage0);

                    m_iMarginLeft = iOrigLeft;
                    m_iMarginRight = iOrigRight;
                    m_viewXY.m_iMarginLeft = iOrigLeftAll;
                    m_viewXY.m_iMarginRight = iOrigRightAll;
                }
            }
        }

        #endregion
    }
}
