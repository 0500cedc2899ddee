/*
 * Renders the XY view through a GDI renderer in a fixed order: layout and margins, then
 * backgrounds, grids, series and annotations clipped per X axis, then titles, legends and the
 * license-state overlays. DoRenderingJobs drives the pass and calls the per-axis routine for each
 * X axis. That routine draws a plain axis as one part and a sweeping axis as one or two horizontal
 * parts, sets clip rectangles, and hands each part's visible ranges to either the grid-and-series
 * routine or the annotations routine. Those routines temporarily overwrite the shared margins
 * (m_iMarginLeft/Right and the view's copies) with each range's draw rectangle and restore them
 * afterwards. In a full pass the per-axis routine runs twice per axis: first for grids and series,
 * and later with annotationsPass set.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Main rendering routine.
        /// </summary>
        private void DoRenderingJobs(ChartItemBinding updateRequest)
        {
            // Nothing is drawn without a view. These early returns and the axis check below sit
            // before the try, so the finally block's AdjustPositionAndForceTransformToCurrent call
            // does not run for them.
            if (m_viewXY == null)
                return;

            m_viewXY.SetSubNodeOwners(this);

            // At least one X axis and one Y axis are required; if either list is null or empty,
            // the frame is skipped.
            if ((m_viewXY.m_listXAxes == null) || (m_viewXY.m_listXAxes.Count < 1) || (m_viewXY.m_listYAxes == null) || (m_viewXY.m_listYAxes.Count < 1))
                return;

            ChartUpdateTypes updateType;
            // The update type comes out of storeRenderOptionsAndStopRendering and is copied onto
            // m_renderOptions only when that object exists.
            storeRenderOptionsAndStopRendering(out updateType);
            if (m_renderOptions != null)
                m_renderOptions.UpdateType = updateType;

            InvalidateTitleLayout();
            // The previous render target is kept for the finally block, because m_destinationGDI
            // is replaced by the request's item a few lines below.
            Destination previousRenderTarget = m_destinationGDI;
            try
            {
                // A new GdiRenderer is built from the request on every pass and passed to
                // setFontMeasurer before any text is measured.
                m_rdGDI = new GdiRenderer(updateRequest, this);

                setFontMeasurer(m_rdGDI);
                m_destinationGDI = updateRequest.Item;

                if (m_viewXY.m_autoLabelLocator != null)
                    m_viewXY.m_autoLabelLocator.m_bRecalculate = true;

                m_rdGDI.m_pending = false;
                GDIRectFEmpty = RectangleRD.Empty;
                ClearPositionOfTitles();
                // The title height is measured only when the title is visible, not dragged by the
                // user, and its stored size is negative; a non-negative stored size skips the
                // measurement.
                if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser &&
                    (m_title.m_fAxisTitleSize < 0f))
                    m_title.m_fAxisTitleSize = ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.CalculateSizeOfString(
                                                               m_title.m_strTitleText, m_title.m_font,
                                                               m_title.m_dAngle, amxcp).Height;
                // Margins are truncated to int and written both to the view's integer fields and
                // to locals, e.g. 40.7 becomes 40. The locals are the values handed to
                // CalculateAutomaticMarginsForViewXY below.
                int marginLeft = m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
                int marginRight = m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
                int marginTop = m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
                int marginBottom = m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

                // Both width calculations use the client width less the chart's
                // m_iMarginLeft/Right fields, e.g. 1000 − 50 − 30 = 920, not the locals just read.
                m_viewXY.CalculateXAxesWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight,
                                                amxcp);
                m_viewXY.CalculateYAxesWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight,
                                                amxcp);

                m_legendBoxLayoutCalculator.CalculateLayout(m_viewXY, amxcp, m_iClientSizeW, m_iClientSizeH, 5, amxbu);
                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

                // A result of 0 or more names a Y axis whose segment is invalid and aborts the
                // render with a ChartException carrying that zero-based index; a negative result
                // lets the pass go on.
                int invalidSegmentIndex = m_viewXY.UpdateYAxesSegments();
                if (invalidSegmentIndex >= 0)
                    throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "Zero based index: " + invalidSegmentIndex.ToString(), false);

                // Layered is the fallback when the view has no axis layout object.
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

                CalculateAutomaticMarginsForViewXY(m_iVisibleXAxisCount, m_iVisibleYAxisCount, marginLeft, marginRight, marginTop, marginBottom, yAxesLayout);

                m_bUpdateAutomaticMargins = true;
                // For printing, the device is not cleared; drawing is shifted by the print
                // rectangle's offset. The vector writer gets both coordinates truncated to int,
                // while Graphics gets only Y truncated.
                if (m_destinationGDI == Destination.Print)
                {
                    if (m_rdGDI.m_graphics != null)
                    {
                        m_rdGDI.m_graphics.TranslateTransform(m_rectForVectorPrint.X, (float)(int)m_rectForVectorPrint.Y);
                    }
                    if (m_rdGDI.m_vectorWriter != null)
                    {
                        m_rdGDI.m_vectorWriter.TranslateTransform((float)(int)m_rectForVectorPrint.X, (float)(int)m_rectForVectorPrint.Y);
                    }
                }
                else
                {
                    // For other targets the clip is removed (empty rectangle), the surface is
                    // cleared to m_iColorRenderDeviceClear, and any transform left on Graphics or
                    // the vector writer is reset.
                    m_rdGDI.SetClipRect(GDIRectFEmpty);
                    m_rdGDI.Clear(m_iColorRenderDeviceClear);

                    if (m_rdGDI.m_graphics != null)
                    {
                        m_rdGDI.m_graphics.ResetTransform();
                    }
                    if (m_rdGDI.m_vectorWriter != null)
                    {
                        m_rdGDI.m_vectorWriter.ResetTransform();
                    }
                }

                if (null != m_viewXY.m_listYAxes)
                {
                    // Each Y axis drops its cached top and height, marks its label dimensions
                    // unknown with -1, and drops cached tick values unless custom ticks are
                    // enabled, all before the widths are computed again.
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis in m_viewXY.m_listYAxes)
                    {
                        yAxis.m_bCachedTopAndHeight = false;
                        yAxis.m_iLabelsDimensionsOnAxis = -1;
                        if (yAxis.m_bCustomTicksEnabled == false)
                            yAxis.m_cachedTickValues = null;
                    }
                }

                m_viewXY.CalculateYAxesWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight,
                                                amxcp);
                m_viewXY.CalculateAxesXYBounds();

                m_viewXY.m_drawRoundGraphRectInside = m_viewXY.anabg();

                // The stencil and whole-area rectangles are rebuilt every pass from the current
                // inside graph area and the client size; the previous instances are disposed
                // first.
                if (m_ddFillChartStencilGDI != null)
                {
                    m_ddFillChartStencilGDI.Dispose();
                }
                m_ddFillChartStencilGDI = m_rdGDI.CreateRectangle(m_viewXY.m_drawRoundGraphRectInside, 0d,
                                                                 ColorRD.White, ColorRD.White, 0d);

                if (m_ddFillWholeAreaGDI != null)
                {
                    m_ddFillWholeAreaGDI.Dispose();
                }
                m_ddFillWholeAreaGDI = m_rdGDI.CreateRectangle(new RectangleRD(0f,
                                                                                  0f,
                                                                                  m_iClientSizeW,
                                                                                  m_iClientSizeH),
                                                                                  0d,
                                                                                  ColorRD.White,
                                                                                  ColorRD.White,
                                                                                  0d);
                // A graph area with no width or height ends the pass here. Legends are still drawn
                // when feature entry 8 is positive. The information message is raised only when
                // margins are not auto-adjusted and the client is larger than 1×1. Y axis
                // placements are restored before returning.
                if ((m_viewXY.m_drawRoundGraphRectInside.Width <= 0f) || (m_viewXY.m_drawRoundGraphRectInside.Height <= 0f))
                {
                    if (_featureNumbers[8] > 0)
                        DrawLegendBoxes();

                    m_viewXY.m_drawRoundGraphRectInside = m_viewXY.anabg();
                    if ((!m_viewXY.m_axisLayout.m_bAutoAdjustMargins) && (1 < m_iClientSizeW) && (1 < m_iClientSizeH))
                    {
                        HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Graph area is too small, enlarge the chart or tweak margins.", "", false, null);
                    }

                    DoRenderingJobs_Y_Horizontal_Flush_Resources();
                    return;
                }

                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
                // The Y and X axis counts of this pass are stored on the view.
                m_viewXY.m_iPreviousTimerRoundYAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
                m_viewXY.m_iPreviousTimerRoundXAxisCount = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;

                m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRectInside.X;
                m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
                m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRectInside.Width;
                m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRectInside.Height;

                // When neither feature entry 8 nor 9 is positive, only the chart background is
                // drawn. That return calls AdjustPositionAndForceTransformToCurrent with true, and
                // the finally block then calls it again with false.
                byte[] featureNumbers = _featureNumbers;
                DrawChartBackground();
                if (featureNumbers[8] <= 0 && featureNumbers[9] <= 0)
                {
                    AdjustPositionAndForceTransformToCurrent(previousRenderTarget, true);
                    DoRenderingJobs_Y_Horizontal_Flush_Resources();
                    return;
                }

                DrawGraphBackground();

                // The rectangle before the insets below is kept so the print path can redraw the
                // border on the same outline at the end.
                RectangleRD previousGraphAreaRect = m_viewXY.m_drawRoundGraphRectInside;

                if (m_activeView.m_tbMarginBorder.anglw())
                {
                    DrawGraphBorder();
                }

                // Together the two insets move the origin by 2 px and shrink the size by 3 px,
                // e.g. 100,50 at 400×300 becomes 102,52 at 397×297. Series are then clipped to
                // this rectangle.
                m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRectInside.X + 1f;
                m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRectInside.Y + 1f;
                m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRectInside.Width - 2f;
                m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRectInside.Height - 2f;

                m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRectInside.X + 1f;
                m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRectInside.Y + 1f;
                m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRectInside.Width - 1f;
                m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRectInside.Height - 1f;

                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                // The transform in force is saved from the vector writer for SVG output and from
                // Graphics otherwise. It is written back after the map step, so everything drawn
                // afterwards starts from the same transform.
                Matrix savedTransform = null;
                if (m_dcGDI.Item == Destination.FileSVG)
                {
                    savedTransform = m_rdGDI.m_vectorWriter.Transform;
                }
                else
                {
                    savedTransform = m_rdGDI.m_graphics.Transform;
                }

                // When UpdateAspectRatioAxisRanges returns true, the pass stops after restoring Y
                // axis placements.
                if (UpdateAspectRatioAxisRanges())
                {
                    DoRenderingJobs_Y_Horizontal_Flush_Resources();
                    return;
                }

                bool hasValueRangeOfData = false; // Does the axes have visible, non-empty series to define a value range
                // Every X axis runs mudec with the client size and margins. The pass continues
                // only if at least one axis then has a non-empty page-0 visible range list.
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (var xAxis in m_viewXY.m_listXAxes)
                    {
                        xAxis.mudec(m_viewXY, m_iClientSizeW, m_iClientSizeH, m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);

                        if (xAxis.m_drawingSettings.ListVisibleRangePage0 != null && 0 < xAxis.m_drawingSettings.ListVisibleRangePage0.Count)
                        {
                            hasValueRangeOfData = true;
                        }
                    }
                }
                if (hasValueRangeOfData == false)
                {
                    DoRenderingJobs_Y_Horizontal_Flush_Resources();
                    return;
                }

                bool renderIntensitySeriesBefore = true;
                // The map step needs a map and a positive feature entry 9. With a negative layer
                // index, the map is written in full here and intensity series keep their place in
                // the per-range pass. Otherwise DrawMapsGDI(true) runs now and
                // renderIntensitySeriesBefore becomes false: intensity series are then skipped per
                // range, and map cities are written in the triggering-axis loop below.
                if (m_viewXY.m_map != null && _featureNumbers[9] > 0)
                {
                    UpdateMapData();

                    m_bMapDataDirty = true;
                    UpdateMapRenderingData();

                    WriteMapTiles(false);

                    if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                        WriteMap();
                    }
                    else
                    {
                        renderIntensitySeriesBefore = false;
                        DrawMapsGDI(true);
                    }
                    WriteMapTiles(true);
                    WriteLicenseString();

                    m_bMapDataDirty = true;
                }

                if (m_dcGDI.Item == Destination.FileSVG)
                {
                    m_rdGDI.m_vectorWriter.Transform = savedTransform;
                }
                else
                {
                    m_rdGDI.m_graphics.Transform = savedTransform;
                }
                m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

                if (m_viewXY.m_listXAxes != null)
                {
                    // For triggering axes whose static major grid is visible, the parts marked as
                    // behind are drawn before any series. The minor grid goes through
                    // CompleteXAxis when visible and behind; the major grid goes through
                    // PrepareXAxis when behind. The parts not behind follow each axis's series in
                    // the per-axis loop.
                    foreach (var triggeringAxis in m_viewXY.m_listXAxes)
                    {
                        if ((triggeringAxis.m_enumScrollMode == XAxisScrollMode.Triggering) && (triggeringAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible))
                        {
                            if (triggeringAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && triggeringAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            {
                                CompleteXAxis(triggeringAxis);
                            }
                            if (triggeringAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            {
                                PrepareXAxis(triggeringAxis);
                            }
                        }

                        if (!renderIntensitySeriesBefore && (_featureNumbers[9] > 0))
                        {
                            WriteMapCitiesForAxis(triggeringAxis);
                        }
                    }
                }

                // True when no X axis is sweeping. It decides whether AdjustTransform runs, and it
                // is passed on as gridRenderedSeparately, so with any sweeping axis the X major
                // grid is drawn inside each range pass instead.
                bool sweep_nontransient_is_absent = true;
                int xAxes_count = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;
                for (int i = 0; i < xAxes_count; i++)
                {
                    if (m_viewXY.m_listXAxes[i].m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        sweep_nontransient_is_absent = false;
                    }
                }
                // With BehindSeries, DrawYAxesGDI(false, true) runs here, before any series. With
                // FrontOfSeries, the same call runs after the per-axis loop.
                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
                {
                    if (sweep_nontransient_is_absent)
                    {
                        AdjustTransform(xAxes_count);
                    }
                    DrawYAxesGDI(false, true);
                }

                // Every band and constant line is flagged as on its first render before the
                // per-axis passes begin.
                if (m_viewXY.m_listBands != null)
                {
                    foreach (Band band in m_viewXY.m_listBands)
                    {
                        band.m_bFirstRender = true;
                    }
                }
                if (null != m_viewXY.m_listConstantLineSeries)
                {
                    foreach (ConstantLine constantLine in m_viewXY.m_listConstantLineSeries)
                    {
                        constantLine.m_bFirstRender = true;
                    }
                }

                UpdateAnnotations();

                // The margins in force before the per-range passes overwrite them are kept in
                // m_iOrigMarginLeft/Right.
                m_iOrigMarginLeft = m_iMarginLeft;
                m_iOrigMarginRight = m_iMarginRight;

                // First per-axis pass (annotationsPass false): grid and series for each X axis,
                // followed by that axis's static triggering grids that are not marked behind.
                for (int i = 0; i < xAxes_count; i++)
                {
                    var xAxis = m_viewXY.m_listXAxes[i];
                    if (xAxis != null)
                    {
                        xAxis.SetSubNodeOwners(m_viewXY);
                    }
                    bool isSweepingXAxis = xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    DoRenderingJobs_XAxis_XGridMinor_XGridMajor_Render(renderIntensitySeriesBefore, sweep_nontransient_is_absent, i, xAxis, isSweepingXAxis, false);
                    if (xAxis.m_triggering != null && xAxis.m_triggering.m_staticXGridMajorOptions != null && xAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (xAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && !xAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                        {
                            CompleteXAxis(xAxis);
                        }
                        if (!xAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                        {
                            PrepareXAxis(xAxis);
                        }
                    }
                }
                if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    if (sweep_nontransient_is_absent)
                        AdjustTransform(xAxes_count);
                    DrawYAxesGDI(false, true);
                }

                // DrawGraphics and the second Y axes call, with flags true and false, run after
                // all series, so they appear on top of them.
                DrawGraphics();

                DrawYAxesGDI(true, false);

                // Y axis placements are restored here once, and the flag is cleared.
                if (m_bRestoreYAxisProperties)
                {
                    m_bRestoreYAxisProperties = false;
                    for (int i = 0; i < m_iVisibleYAxisCount; i++)
                    {
                        m_listVisibleYAxes[i].RestorePlacement();
                    }
                }

                m_rdGDI.GetClipRect();

                // For printing, the inset rectangle is replaced by the one saved before the
                // insets, so the border is drawn on the same outline as at the start.
                if (m_destinationGDI == Destination.Print)
                {
                    m_viewXY.m_drawRoundGraphRectInside = previousGraphAreaRect;
                    if (m_activeView.m_tbMarginBorder.anglw())
                    {
                        DrawGraphBorder();
                    }
                }

                // The clip is removed before series titles, labels, legends and overlays are
                // drawn.
                m_rdGDI.SetClipRect(GDIRectFEmpty);

                if (featureNumbers[8] > 0)
                {
                    DrawSeriesTitles();
                    DrawAutoPlacedLabelsGDI();
                }

                // Second per-axis pass (annotationsPass true): annotations are drawn over the
                // series and the series titles.
                for (int i = 0; i < xAxes_count; i++)
                {
                    var xAxis = m_viewXY.m_listXAxes[i];
                    DoRenderingJobs_XAxis_XGridMinor_XGridMajor_Render(renderIntensitySeriesBefore, sweep_nontransient_is_absent, i, xAxis, xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }

                // FreeDrawData(false) is called on each polygon series after both per-axis passes
                // have used the series.
                if (m_viewXY.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries polygonSeries in m_viewXY.m_listPolygonSeries)
                    {
                        polygonSeries.FreeDrawData(false);
                    }
                }

                // The legend layout is recalculated after drawing. Legends and the chart title are
                // then drawn, above everything except the license-state overlays.
                if ((featureNumbers[8] > 0))
                {
                    m_legendBoxLayoutCalculator.CalculateLayout(m_viewXY, amxcp, m_iClientSizeW, m_iClientSizeH, 5, amxbu);
                    DrawLegendBoxes();
                    DrawChartTitleGDI(m_viewXY);
                }

                if (m_license.Status == 1)
                {
                    if (_drawSubscriptionEndedNag)
                    {
                        PaintDisclaimer();
                    }
                    else
                    {
                        if (m_license.IsAcademic)
                        {
                            PaintCopyright();
                        }
                    }
                }
                else if (m_license.Status == 2)
                {
                    PaintLogo();
                }
            }
            finally
            {
                // This runs on every exit from the try, including the early returns inside it and
                // any exception.
                AdjustPositionAndForceTransformToCurrent(previousRenderTarget, false);
            }
        }

        /// <summary>
        /// Draws one X axis as one part, or a sweeping axis near its end as two parts. Each part is
        /// clipped to its rectangle, narrowed to the axis's grid segment band when
        /// m_iGridSegmentIndex names a valid segment. The part and its visible range list then go
        /// to the annotations routine or the grid-and-series routine, depending on annotationsPass.
        /// </summary>
        private void DoRenderingJobs_XAxis_XGridMinor_XGridMajor_Render(bool renderIntensitySeriesBefore, bool gridRenderedSeparately, int axisIndex, ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis,
                                                                        bool isSweepingXAxis, bool annotationsPass = false)
        {
            // Here margin is a part count: 1 draws the whole graph area as one part, and 2 splits
            // the area at the sweep position.
            int margin = 1;
            if (isSweepingXAxis == true)
            {
                // Example: minimum 0, maximum 10 and a 10 % gap give a gap of 1 axis unit. A
                // scroll position above 9 selects two parts; 9 or less keeps one part.
                double total_axis_range = xAxis.m_dMaximum - xAxis.m_dMinimum;
                double nontransient_part_of_sweep_in_AxisRange = xAxis.m_dSweepingGapPercents * total_axis_range / 100.0;
                if (xAxis.m_dScrollPos > xAxis.m_dMaximum - nontransient_part_of_sweep_in_AxisRange)
                {
                    margin = 2;
                }
                // Single part: the inside graph area, grown by 1 px on each side when anglv() is
                // true.
                if (margin == 1)
                {
                    xAxis.mudcp = m_viewXY.m_drawRoundGraphRectInside;
                    if (m_viewXY.m_tbMarginBorder.anglv())
                    {
                        xAxis.mudcp.X -= 1.0f;
                        xAxis.mudcp.Y -= 1.0f;
                        xAxis.mudcp.Width += 2f;
                        xAxis.mudcp.Height += 2f;
                    }

                    int segmentIndex = xAxis.m_iGridSegmentIndex;
                    // Example: a segment top of 100 and bottom of 300 give a clip 200 px high
                    // across the part's own X range. An out-of-range index clips to the whole
                    // part.
                    if (segmentIndex >= 0 && segmentIndex < m_viewXY.m_drawRoundGsdi.SegmentCount)
                    {
                        RectangleRD segmentRect = new RectangleRD(xAxis.mudcp.Left,
                                                                  m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex],
                                                                  xAxis.mudcp.Width,
                                                                  m_viewXY.m_drawRoundGsdi.SegmentBottoms[segmentIndex] - m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex]);
                        m_rdGDI.SetClipRect(segmentRect);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(xAxis.mudcp);
                    }

                    if (annotationsPass == true)
                    {
                        DoRenderingJobs_Annotations_Render(xAxis, 0, 1, xAxis.m_drawingSettings.ListVisibleRangePage0, false, false);
                    }
                    else
                    {
                        DoRenderingJobs_Conditional_GridDraw(0, 1, renderIntensitySeriesBefore, gridRenderedSeparately, axisIndex, xAxis, xAxis.m_drawingSettings.ListVisibleRangePage0);
                    }
                    return;
                }
                // Part 0 (mudcp) runs from the coordinate of scrollPos − range + gap up to 1 px
                // before the right margin. For example, a client width of 1000, a right margin of
                // 50 and a start at X 400 give a width of 549.
                double sweepStart = xAxis.m_dScrollPos - total_axis_range + nontransient_part_of_sweep_in_AxisRange;
                xAxis.mudcp.X = MathRoutines.RoundToInt(xAxis.ValueToCoord(sweepStart, false));
                xAxis.mudcp.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
                xAxis.mudcp.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
                xAxis.mudcp.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - xAxis.mudcp.X - 1f;

                // A reversed axis mirrors this: part 0 starts at the graph area's left edge and
                // ends 1 px before the sweep-start coordinate.
                if (xAxis.m_bReversed)
                {
                    int wh_Left = (int)m_viewXY.m_drawRoundGraphRectInside.X;
                    xAxis.mudcp.X = wh_Left;
                    xAxis.mudcp.Width = MathRoutines.RoundToInt(xAxis.ValueToCoord(sweepStart, false)) - wh_Left - 1;
                }

                xAxis.mudcp.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
                xAxis.mudcp.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
                if (m_viewXY.m_tbMarginBorder.anglv())
                {
                    xAxis.mudcp.Y -= 1f;
                    xAxis.mudcp.Height += 2f;
                    xAxis.mudcp.Width += 1f;
                }
                RectangleRD wh_gap = m_viewXY.m_drawRoundGraphRectInside;

                // The gap in pixels is the same percentage of the client width less both margins,
                // e.g. (1000 − 50 − 50) × 10 % = 90.
                int gapWidth = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * xAxis.m_dSweepingGapPercents / 100.0);
                if (xAxis.m_bReversed)
                {
                    // Reversed part 1 (mudcq) starts at the sweep coordinate. Its width is the
                    // graph width less the gap when the gap would cross the left edge, and
                    // otherwise runs to the graph's right edge.
                    int sweepCoord = MathRoutines.RoundToInt(xAxis.mtyav(xAxis.m_dScrollPos - total_axis_range, false, null));
                    xAxis.mudcq.X = sweepCoord;
                    if (sweepCoord - gapWidth < wh_gap.Left)
                    {
                        xAxis.mudcq.Width = wh_gap.Right - wh_gap.Left - gapWidth;
                    }
                    else
                    {
                        xAxis.mudcq.Width = wh_gap.Right - sweepCoord;
                    }
                }
                else
                {
                    // Non-reversed part 1 starts at the graph's left edge and ends at the sweep
                    // coordinate. If the sweep coordinate plus the gap passes the right margin
                    // edge, the start moves right by the overflow, e.g. edge 950, sweep 900, gap
                    // 90 shift the start by 40.
                    int sweepCoord = MathRoutines.RoundToInt(xAxis.mtyav(xAxis.m_dScrollPos - total_axis_range, false, null));
                    xAxis.mudcq.X = wh_gap.X;
                    if (sweepCoord + gapWidth > m_iClientSizeW - m_viewXY.m_iMarginRight)
                    {
                        xAxis.mudcq.X += sweepCoord + gapWidth - (m_iClientSizeW - m_viewXY.m_iMarginRight);
                    }
                    xAxis.mudcq.Width = sweepCoord - xAxis.mudcq.X;
                }

                xAxis.mudcq.Y = wh_gap.Y;
                xAxis.mudcq.Height = wh_gap.Height;
                if (m_viewXY.m_tbMarginBorder.anglv())
                {
                    xAxis.mudcq.X -= 1f;
                    xAxis.mudcq.Y -= 1f;
                    xAxis.mudcq.Height += 2f;
                    xAxis.mudcq.Width += 1f;
                }
                int wh_index1 = xAxis.m_iGridSegmentIndex;
                if (wh_index1 >= 0 && wh_index1 < m_viewXY.m_drawRoundGsdi.SegmentCount)
                {
                    RectangleRD firstSegmentRect = new RectangleRD(xAxis.mudcp.Left,
                                                                   m_viewXY.m_drawRoundGsdi.SegmentTops[wh_index1],
                                                                   xAxis.mudcp.Width,
                                                                   m_viewXY.m_drawRoundGsdi.SegmentBottoms[wh_index1] - m_viewXY.m_drawRoundGsdi.SegmentTops[wh_index1]);
                    m_rdGDI.SetClipRect(firstSegmentRect);
                }
                else
                {
                    m_rdGDI.SetClipRect(xAxis.mudcp);
                }
                // mudcr is reset to 0 before part 0. The range loops then set mudcr (part 0) and
                // mudcs (part 1) to the current range index.
                xAxis.mudcr = 0;
                // A part 0 with no width takes the annotations route even in the series pass, with
                // behindAxes passed as !annotationsPass, so no grid or series is drawn for it.
                if ((annotationsPass == true) || (xAxis.mudcp.Width <= 0f))
                {
                    DoRenderingJobs_Annotations_Render(xAxis, 0, 2, xAxis.m_drawingSettings.ListVisibleRangePage0, false, !annotationsPass);
                }
                else
                {
                    DoRenderingJobs_Conditional_GridDraw(0,
                                          2,
                                          renderIntensitySeriesBefore,
                                          gridRenderedSeparately,
                                          axisIndex,
                                          xAxis,
                                          xAxis.m_drawingSettings.ListVisibleRangePage0);
                }
                // After part 0, mudcp is stretched to the full client height. As a result, part
                // 1's per-range areas, which take mudcp's Y and Height, span the whole height.
                xAxis.mudcp.Y = 0;
                xAxis.mudcp.Height = m_iClientSizeH;
                m_rdGDI.SetClipRect(RectangleRD.Empty);
                // Part 1 is drawn from the page-1 visible ranges only when it has positive width.
                // Afterwards its height is set to the full client height and the clip is removed.
                if (xAxis.mudcq.Width > 0f)
                {
                    int wh_index2 = xAxis.m_iGridSegmentIndex;
                    if (wh_index2 >= 0 && wh_index2 < m_viewXY.m_drawRoundGsdi.SegmentCount)
                    {
                        RectangleRD secondSegmentRect = new RectangleRD(xAxis.mudcq.Left,
                                                                        m_viewXY.m_drawRoundGsdi.SegmentTops[wh_index2],
                                                                        xAxis.mudcq.Width,
                                                                        m_viewXY.m_drawRoundGsdi.SegmentBottoms[wh_index2] - m_viewXY.m_drawRoundGsdi.SegmentTops[wh_index2]);
                        m_rdGDI.SetClipRect(secondSegmentRect);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(xAxis.mudcq);
                    }

                    if (annotationsPass == true || xAxis.mudcq.Width <= 0f)
                    {
                        DoRenderingJobs_Annotations_Render(xAxis, 1, 2, xAxis.m_drawingSettings.ListVisibleRangePage1, false,
                                                           !annotationsPass);
                    }
                    else
                    {
                        DoRenderingJobs_Conditional_GridDraw(1,
                                              2,
                                              renderIntensitySeriesBefore,
                                              gridRenderedSeparately,
                                              axisIndex,
                                              xAxis,
                                              xAxis.m_drawingSettings.ListVisibleRangePage1);
                    }
                    xAxis.mudcq.Height = m_iClientSizeH;
                    m_rdGDI.SetClipRect(RectangleRD.Empty);
                }
            }
            else
            {
                // Non-sweeping axis: a single part whose rectangle comes from
                // CalculateXAxisGridOutLine.
                xAxis.mudcp = CalculateXAxisGridOutLine(xAxis);
                int wh_index3 = xAxis.m_iGridSegmentIndex;
                if (wh_index3 >= 0 && wh_index3 < m_viewXY.m_drawRoundGsdi.SegmentCount)
                {
                    RectangleRD segmentRect = new RectangleRD(xAxis.mudcp.Left,
                                                              m_viewXY.m_drawRoundGsdi.SegmentTops[wh_index3],
                                                              xAxis.mudcp.Width,
                                                              m_viewXY.m_drawRoundGsdi.SegmentBottoms[wh_index3] - m_viewXY.m_drawRoundGsdi.SegmentTops[wh_index3]);
                    m_rdGDI.SetClipRect(segmentRect);
                }
                else
                {
                    m_rdGDI.SetClipRect(xAxis.mudcp);
                }
                // This runs only when page-0 ranges exist. Both sets of margins are saved around
                // the InitInteract, LinkChartEvents and drawing calls and written back afterwards.
                if (xAxis.m_drawingSettings.ListVisibleRangePage0 != null &&
                    0 < xAxis.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    int marginLeftOriginal = m_iMarginLeft;
                    int marginRightOriginal = m_iMarginRight;
                    int viewMarginLeftOriginal = m_viewXY.m_iMarginLeft;
                    int viewMarginRightOriginal = m_viewXY.m_iMarginRight;

                    InitInteract();
                    LinkChartEvents();

                    if (annotationsPass == true)
                    {
                        DoRenderingJobs_Annotations_Render(xAxis, 0, 1, xAxis.m_drawingSettings.ListVisibleRangePage0, false, false);
                    }
                    else
                    {
                        DoRenderingJobs_Conditional_GridDraw(0, 1, renderIntensitySeriesBefore, gridRenderedSeparately, axisIndex, xAxis, xAxis.m_drawingSettings.ListVisibleRangePage0);
                    }

                    m_iMarginLeft = marginLeftOriginal;
                    m_iMarginRight = marginRightOriginal;
                    m_viewXY.m_iMarginLeft = viewMarginLeftOriginal;
                    m_viewXY.m_iMarginRight = viewMarginRightOriginal;
                }
            }
        }

        /// <summary>
        /// Draws one part's annotations for each visible range. For each range, the shared margins
        /// are set from the range's draw rectangle, the area is chosen, and every annotation that
        /// passes the filters is drawn. For example, a client width of 1000 and a rectangle from 60
        /// to 940 give margins of 60 and 60. Margins and the previous clip are restored after the
        /// loop; null or empty ranges draw nothing.
        /// </summary>
        private void DoRenderingJobs_Annotations_Render(ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis,
                                                        int part, int partCount, List<global::tasqq> ranges,
                                                        bool behind,
                                                        bool behindAxes)
        {
            if (ranges != null && 0 < ranges.Count)
            {
                int marginLeftOriginal = m_iMarginLeft;
                int marginRightOriginal = m_iMarginRight;
                int minLeftMargin = m_viewXY.m_iMarginLeft;
                int minRightMargin = m_viewXY.m_iMarginRight;

                RectangleRD previousClip = m_rdGDI.GetClipRect();
                // mudds(part) decides the area. When true, the area is per range: the range's X
                // and width truncated to int, with mudcp's Y and height. When false, the whole
                // part rectangle is used.
                bool samearea = xAxis.mudds(part);

                for (int i = 0; i < ranges.Count; i++)
                {
                    var data = ranges[i];
                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)data.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - data.DrawRectangle.Right);

                    RectangleRD area;
                    if (part == 0)
                    {
                        xAxis.mudcr = i;
                        if (samearea)
                        {
                            area = new RectangleRD((float)(int)data.DrawRectangle.X,
                                                   (float)(int)xAxis.mudcp.Y,
                                                   (float)(int)data.DrawRectangle.Width,
                                                   (float)(int)xAxis.mudcp.Height);
                        }
                        else
                        {
                            area = xAxis.mudcp;
                        }
                    }
                    else
                    {
                        xAxis.mudcs = i;
                        if (samearea)
                        {
                            area = new RectangleRD((float)(int)data.DrawRectangle.X,
                                                   (float)(int)xAxis.mudcp.Y,
                                                   (float)(int)data.DrawRectangle.Width,
                                                   (float)(int)xAxis.mudcp.Height);
                        }
                        else
                        {
                            area = xAxis.mudcq;
                        }
                    }
                    // data is replaced by LayoutCheck_GetCurrentChartRectRD once the margins are
                    // set; the range's own rectangle served only for the margins and the area.
                    data = LayoutCheck_GetCurrentChartRectRD(part, xAxis, i);

                    IList<AnnotationXY> annotations = m_viewXY.m_listAnnotations;
                    if (annotations != null)
                    {
                        // An annotation must be visible and match both behind flags. One bound to
                        // an X axis is drawn only in that axis's pass, with that axis's limits and
                        // the data above. An unbound one is drawn in every axis's pass and for
                        // every range, with the first X axis's limits and null data.
                        foreach (AnnotationXY annotation in annotations)
                        {
                            if (annotation.Visible == false)
                                continue;

                            if (annotation.m_bBehind != behind)
                                continue;
                            if (annotation.m_bRenderBehindAxes != behindAxes)
                                continue;
                            if (null != annotation.m_axisX)
                            {
                                if (annotation.m_axisX == xAxis)
                                {
                                    DrawAnnotationGDI(annotation.m_axisX.m_dMinimum,
                                                                                          annotation.m_axisX.m_dMaximum, part,
                                                                                          partCount, area, annotation, data);
                                }
                            }
                            else
                            {
                                DrawAnnotationGDI(m_viewXY.m_listXAxes[0].m_dMinimum,
                                                                                      m_viewXY.m_listXAxes[0].m_dMaximum,
                                                                                      part, partCount, area, annotation, null);
                            }
                        }
                    }
                }
                m_iMarginLeft = marginLeftOriginal;
                m_iMarginRight = marginRightOriginal;
                m_viewXY.m_iMarginLeft = minLeftMargin;
                m_viewXY.m_iMarginRight = minRightMargin;
                m_rdGDI.SetClipRect(previousClip);
            }
        }

        /// <summary>
        /// Grid-and-series counterpart of the annotations routine. It uses the same per-range
        /// margins and area choice, recalculates the axis bounds once before the loop, and passes
        /// range.Minimum as both the minimum and the start value. Margins are restored after the
        /// loop.
        /// </summary>
        private void DoRenderingJobs_Conditional_GridDraw(int part, int partCount, bool renderIntensitySeriesBefore, bool gridRenderedSeparately, int axisIndex,
                                                          ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis,
                                                          List<global::tasqq> ranges)
        {
            if (ranges != null && 0 < ranges.Count)
            {
                int marginLeftOriginal = m_iMarginLeft;
                int marginRightOriginal = m_iMarginRight;
                int minLeftMargin = m_viewXY.m_iMarginLeft;
                int minRightMargin = m_viewXY.m_iMarginRight;

                bool samearea = xAxis.mudds(part);

                LinkChartEvents();
                InitInteract();
                m_viewXY.CalculateAxesXYBounds();

                for (int i = 0; i < ranges.Count; i++)
                {
                    var range = ranges[i];
                    // The same margin mapping as in the annotations routine: the left margin is
                    // the range's left edge, and the right margin is the client width less the
                    // range's right edge.
                    m_iMarginLeft = m_viewXY.m_iMarginLeft = (int)range.DrawRectangle.Left;
                    m_iMarginRight = m_viewXY.m_iMarginRight = (int)(m_iClientSizeW - range.DrawRectangle.Right);

                    RectangleRD area;
                    if (part == 0)
                    {
                        xAxis.mudcr = i;
                        if (samearea)
                        {
                            float dX = (int)range.DrawRectangle.X;
                            float dY = (int)xAxis.mudcp.Y;
                            float dWidth = (int)range.DrawRectangle.Width;
                            float dHeight = (int)xAxis.mudcp.Height;
                            area = new RectangleRD(dX, dY, dWidth, dHeight);
                        }
                        else
                        {
                            area = xAxis.mudcp;
                        }
                    }
                    else
                    {
                        xAxis.mudcs = i;
                        if (samearea)
                        {
                            float dX = (int)range.DrawRectangle.X;
                            float dY = (int)xAxis.mudcp.Y;
                            float dWidth = (int)range.DrawRectangle.Width;
                            float dHeight = (int)xAxis.mudcp.Height;
                            area = new RectangleRD(dX, dY, dWidth, dHeight);
                        }
                        else
                        {
                            area = xAxis.mudcq;
                        }
                    }
                    DoRenderingJobs_Conditional_GridDraw_Range(part, partCount, renderIntensitySeriesBefore, gridRenderedSeparately, axisIndex,
                                                               range.Minimum, range.Maximum, range.Minimum, area, xAxis, i);
                }
                m_iMarginLeft = marginLeftOriginal;
                m_iMarginRight = marginRightOriginal;
                m_viewXY.m_iMarginLeft = minLeftMargin;
                m_viewXY.m_iMarginRight = minRightMargin;
            }
        }

        /// <summary>
        /// Draws one range of one part in painter's order, so later calls appear on top. The order
        /// is: optional X major grid, an annotation call, behind-ordered cursors, polygons, bands,
        /// constant lines, line collections and bars, then intensity series and map cities, then
        /// the main series kinds. After those come front constant lines, bands, polygons and
        /// polygon titles, and finally event markers, cursors and a last annotation call.
        /// </summary>
        private void DoRenderingJobs_Conditional_GridDraw_Range(int part, int partCount, bool renderIntensitySeriesBefore, bool gridRenderedSeparately, int axisIndex,
                                                                double minimum, double maximum, double startValue,
                                                                RectangleRD area, ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis, int rangeIndex)
        {
            // Client width and margins are saved and put back on both exits; the callers have
            // already set the margins for this range.
            int previous_width = m_iClientSizeW;
            int previous_axis_left = m_iMarginLeft;
            int previous_axis_right = m_iMarginRight;

            bool samearea = xAxis.mudds(part);
            global::tasqq data = LayoutCheck_GetCurrentChartRectRD(part, xAxis, rangeIndex);

            // With any sweeping axis (gridRenderedSeparately false), the X major grid is drawn per
            // range, and the clip is then set back to the area.
            if (gridRenderedSeparately == false)
            {
                DrawXMajorGridGDI(xAxis, part, partCount, minimum, maximum, axisIndex, data);
                m_rdGDI.SetClipRect(area);
            }

            WriteAnnotationsOfAxis(xAxis, minimum, maximum, part, partCount, area, true, true, data);
            // An area under 1 px wide stops after the first annotation call, restoring the saved
            // width and margins.
            if (area.Width < 1.0f)
            {
                m_iClientSizeW = previous_width;
                m_iMarginLeft = previous_axis_left;
                m_iMarginRight = previous_axis_right;
                m_viewXY.m_iMarginLeft = m_iMarginLeft;
                m_viewXY.m_iMarginRight = m_iMarginRight;
                return;
            }

            WriteAnnotationsOfAxis(xAxis, minimum, maximum, part, partCount, area, false, true, data);
            if (_featureNumbers[8] > 0)
            {
                m_rdGDI.SetClipRect(area);
                DrawCursors(xAxis, minimum, maximum, true, part);
                m_rdGDI.SetClipRect(area);
                Draw2DPolygons(xAxis, SeriesDrawingOrderFilter.Behind, minimum, maximum, part, area);
                DrawBands(false, xAxis, SeriesDrawingOrderFilter.Behind, minimum, maximum,
                                               part, area, rangeIndex);
                DrawConstantLinesGDI(xAxis, SeriesDrawingOrderFilter.Behind, part, area);
                Draw2DLineCollections(xAxis, minimum, maximum, part, area, true, samearea);

                // With the calls shown, this holds only for part 0 of a one-part axis. Both parts
                // of a two-part sweep skip bars.
                if (part != 1 && partCount != 2)
                {
                    DrawBarSeriesOfAxis(xAxis, area, data);
                }
            }

            m_rdGDI.SetClipRect(area);

            // Intensity series and map cities are drawn here only when the map step did not set
            // renderIntensitySeriesBefore to false; in that case cities were written in
            // DoRenderingJobs instead.
            if (renderIntensitySeriesBefore == true)
            {
                if (_featureNumbers[8] > 0)
                {
                    RenderIntensitySeriesOfAxisX(xAxis, minimum, maximum, part, startValue, partCount, samearea);
                }

                if (_featureNumbers[9] > 0)
                {
                    WriteMapCitiesForAxis(xAxis);
                }

                if (part != 1 && partCount != 2)
                {
                    m_rdGDI.SetClipRect(area);
                }
            }

            if (_featureNumbers[8] > 0)
            {
                // Stock series are drawn twice, with the last flag true and then false, around the
                // point-line, block and basic series. Line collections likewise get their first
                // call above and their second call here.
                DrawHighLowSeriesOfAxis(xAxis, minimum, maximum, part, startValue, partCount, false);
                DrawStockSeriesGDI(xAxis, minimum, maximum, part, startValue, partCount, true);
                RenderPointLineSeries(xAxis, minimum, maximum, part, startValue, partCount);
                RenderBlockSeries(SeriesListConverter.ToSeriesList(m_viewXY.m_listSampleDataBlockSeries), xAxis, minimum, maximum, part, partCount);
                RenderBlockSeries(SeriesListConverter.ToSeriesList(m_viewXY.m_listLiteLineSeries), xAxis, minimum, maximum, part, partCount);
                RenderBlockSeries(SeriesListConverter.ToSeriesList(m_viewXY.m_listLiteFreeformLineSeries), xAxis, minimum, maximum, part,
                                                       partCount);
                DoRenderingJobs_Series_Basic_Render(xAxis, minimum, maximum, part, partCount, true);
                DrawStockSeriesGDI(xAxis, minimum, maximum, part, startValue, partCount, false);
                Draw2DLineCollections(xAxis, minimum, maximum, part, area, false, samearea);
                DrawConstantLinesGDI(xAxis, SeriesDrawingOrderFilter.OnFront, part, area);
                // Event markers and cursors are clipped to the area's X range over the full client
                // height, so they may extend above and below the graph.
                RectangleRD fullHeightArea = new RectangleRD(area.X, 0f, area.Width, m_iClientSizeH);
                m_rdGDI.SetClipRect(area);
                DrawBands(false, xAxis, SeriesDrawingOrderFilter.OnFront, minimum, maximum,
                                               part, area, rangeIndex);
                Draw2DPolygons(xAxis, SeriesDrawingOrderFilter.OnFront, minimum, maximum, part, area);
                foreach (BatchTextDrawItem overlay in m_viewXY.m_listPolygonSeriesTitles)
                {
                    Draw2DPolygonTitle(area, overlay);
                }
                m_rdGDI.SetClipRect(fullHeightArea);
                DrawChartEventMarkersGDI(xAxis, minimum, maximum, part);
                m_rdGDI.SetClipRect(fullHeightArea);
                DrawCursors(xAxis, minimum, maximum, false, part);
                WriteAnnotationsOfAxis(xAxis, minimum, maximum, part, partCount, area, true, false, data);
            }
            // The clip is removed, and the saved width and margins are written back and mirrored
            // into the view's fields.
            m_rdGDI.SetClipRect(RectangleRD.Empty);
            m_iClientSizeW = previous_width;
            m_iMarginLeft = previous_axis_left;
            m_iMarginRight = previous_axis_right;

            m_viewXY.m_iMarginLeft = m_iMarginLeft;
            m_viewXY.m_iMarginRight = m_iMarginRight;
        }
        // Restores the Y axes' stored positions (AxisY RestorePlacement); DoRenderingJobs calls it under this name.
        private void DoRenderingJobs_Y_Horizontal_Flush_Resources()
        {
            // Clearing the flag first makes the restore happen once; later calls do nothing until
            // the flag is set again.
            if (m_bRestoreYAxisProperties)
            {
                m_bRestoreYAxisProperties = false;

                for (int nAxisIndex = 0; nAxisIndex < m_iVisibleYAxisCount; nAxisIndex++)
                    m_listVisibleYAxes[nAxisIndex].RestorePlacement();
            }
        }
        // The GDI passes call this as CalculateXAxisGridOutLine here and in LanneRen_Internal AdjustTransform: the inside
        // graph area, grown by one pixel on each side when the margin border is drawn behind the series (ThinBorder anglv).
        private RectangleRD CalculateXAxisGridOutLine(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX)
        {
            // Example: 50,40 at 500×300 becomes 49,39 at 502×302 when anglv() is true, and stays
            // unchanged otherwise.
            RectangleRD gridRect = m_viewXY.m_drawRoundGraphRectInside;
            if (m_viewXY.m_tbMarginBorder.anglv())
            {
                gridRect.X -= 1;
                gridRect.Y -= 1;
                gridRect.Width += 2;
                gridRect.Height += 2;
            }
            return gridRect;
        }
    }
}
