/*
 * Renders the XY view of the chart in one pass. It resets the renderer, checks the axes, refreshes
 * per-axis and per-series bookkeeping, lays out margins, axes and legend boxes, then draws in
 * layers: background, image layers, map, grids, series pages, axes, titles, zoom rectangles,
 * legend box and data cursor. State is shared through fields of m_viewXY such as the graph rect,
 * segment info, margins and stored counts. These are written early and read by later draw calls,
 * so the order of steps matters. Several early returns stop drawing; those after layout begins
 * call RestoreYAxisProperties first. DrawImageLayers and DrawImageLayer draw the image layers of
 * one rendering order, clipped to the inner graph rect.
 */
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.Licensing;
using ElvaRo.WPF.BindableCharting.Annotations;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl
        , System.Windows.IWeakEventListener
        , IChartNode, IChartNodeInt
        , IDisposable
    {
        #region more code goes here

        /// <summary>
        /// InitializeXYDraw and DrawBackground run before any check, so the chart background is
        /// drawn even when the view is missing or has no axes.
        /// </summary>
        private void DrawXYChart()
        {

            m_rd.InitializeXYDraw();
            DrawBackground();
            if (m_viewXY == null)
                return;
            // Re-attaches the view's subnodes to this chart when the view reports a different
            // owner, so later calls that reach the owner chart get this instance.
            if (m_viewXY.OwnerChart != this)
                m_viewXY.SetSubNodeOwners(this);

            // At least one X axis and one Y axis are required; with either list empty or null the
            // draw ends after the background, without calling RestoreYAxisProperties.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1)
                return;

            if (m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
                return;

            // Becomes true when any visible X or Y axis uses a logarithmic scale, which forces the
            // aspect ratio option off below.
            bool bLogarithmicScaledAxisIsVisible = false;

            if (m_viewXY.m_listXAxes != null)
            {
                // For each X axis this loop reparents the axis to the view, updates the
                // logarithmic flag, and rebuilds the scale-break list after disposing the previous
                // entries.
                foreach (AxisX axisXTmp in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                {
                    if (axisXTmp != null)
                        axisXTmp.SetSubNodeOwners(m_viewXY);
                    if (axisXTmp.m_bVisible)
                        bLogarithmicScaledAxisIsVisible |= (axisXTmp.m_scaleType == ScaleType.Logarithmic);
                    //Dispose old scale break collection and create a new list
                    if (axisXTmp.m_listScaleBreaks != null)
                        ExtensionsClass.DisposeAllAndClear(axisXTmp.m_listScaleBreaks);

                    // Scale breaks are requested over the whole double range from MinValue to
                    // MaxValue; the start and end outputs are not read afterwards.
                    double start, end;
                    axisXTmp.m_listScaleBreaks = axisXTmp.GetCombinedScaleBreaks(double.MinValue, double.MaxValue, out start,out end, true);
                }
            }

            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axisYTmp in m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
                {
                    if (axisYTmp != null)
                        axisYTmp.SetSubNodeOwners(m_viewXY);
                    if (axisYTmp.m_bVisible)
                        bLogarithmicScaledAxisIsVisible |= (axisYTmp.m_scaleType == ScaleType.Logarithmic);
                }
            }
            if (bLogarithmicScaledAxisIsVisible)
            {
                //overriding user value. cannot set aspect ratio on logarithmic scaled axes
                if (m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null
                    && m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
                {
                    // Both the backing field and the dependency property are set. SetCurrentValue
                    // changes the effective WPF value without replacing its value source, so an
                    // existing binding on AspectRatioProperty stays in place.
                    m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
                    m_viewXY.m_zoomPanOptions.m_aspectRatio.SetCurrentValue(AspectRatioOptions.AspectRatioProperty,
                        ViewAspectRatio.Off);
                }
            }

            // The visible axis counts from the previous draw are kept before layout runs and are
            // passed, with the old margins, to CalculateAutomaticMarginsForViewXY.
            int iVisibleXAxisCount0 = m_iVisibleXAxisCount;
            int iVisibleYAxisCount0 = m_iVisibleYAxisCount;

            // Counts the visible series and, for each point-line series, stores its current
            // event-marker count (0 when the list is null) as the previous count.
            int iVisibleSeriesCount_Tmp = 0;
            IList<SeriesBaseXY> listAll2DSeries = m_viewXY.GetAll2DSeries();
            int iAll2DSeriesCount = listAll2DSeries.Count;
            foreach (SeriesBaseXY serTmp in listAll2DSeries)
            {
                if (serTmp.m_bVisible)
                    iVisibleSeriesCount_Tmp++;
                if (serTmp is PointLineSeriesBase)
                {
                    PointLineSeriesBase ser1Tmp = serTmp as PointLineSeriesBase;
                    ser1Tmp.m_iSeriesEventMarkersCountPrevious = (ser1Tmp.m_listSeriesEventMarkers != null)
                        ? ser1Tmp.m_listSeriesEventMarkers.Count
                        : 0;
                }
            }

            // Set when the total or visible series count differs from the values stored by the
            // last draw. Example: hiding one of three series keeps the total at 3 but moves the
            // visible count from 3 to 2, so the flag becomes true.
            bool bSeriesStatusChangeRegisteredForYAxisSegmentation = ((m_viewXY.m_iPreviousSeriesCount != iAll2DSeriesCount)
                || (m_viewXY.m_iCountVisibleSeries != iVisibleSeriesCount_Tmp));

            m_viewXY.m_iPreviousSeriesCount = iAll2DSeriesCount;
            m_viewXY.m_iCountVisibleSeries = iVisibleSeriesCount_Tmp;


            // When the stored list and the new list have equal length, any position holding a
            // different series instance also sets the flag, for example two series swapped in
            // order. When the lengths differ, this loop is skipped.
            if (m_viewXY.m_listAllSeries != null && m_viewXY.m_listAllSeries.Count == listAll2DSeries.Count)
            {
                for (int iTmp = 0; iTmp < m_viewXY.m_listAllSeries.Count; iTmp++)
                {
                    if (m_viewXY.m_listAllSeries[iTmp] != listAll2DSeries[iTmp])
                    {
                        bSeriesStatusChangeRegisteredForYAxisSegmentation = true;
                        break;
                    }
                }
            }
            // Stores the current series list so the next draw can compare instance order against
            // it.
            m_viewXY.m_listAllSeries = listAll2DSeries;

            // Legend box icon data is queued for freeing when the free-draw target flag asks for
            // it or when the series set changed.
            if (m_viewXY.m_enumFreeDrawDataTypeTarget.HasFlag(FreeDrawDataTypeTarget.LegendBoxIcon)
                || (bSeriesStatusChangeRegisteredForYAxisSegmentation == true))
            {
                m_viewXY.PendingFreeLegendBoxIconData();
            }

            m_viewXY.m_iPreviousAnnotationCount = (m_viewXY.m_listAnnotations != null)
                ? m_viewXY.m_listAnnotations.Count
                : 0;

            m_viewXY.m_iCursorCount = (m_viewXY.m_listCursors != null) ? m_viewXY.m_listCursors.Count : 0;
            m_viewXY.m_iChartEventMarkerCount = (m_viewXY.m_listChartEventMarkers != null) ? m_viewXY.m_listChartEventMarkers.Count : 0;
            // Saves the integer margins of the previous draw, then reloads them from m_margins by
            // truncating to int; for example 12.7 becomes 12.
            int iMarginLeft0 = m_viewXY.m_iMarginLeft;
            int iMarginRight0 = m_viewXY.m_iMarginRight;
            int iMarginTop0 = m_viewXY.m_iMarginTop;
            int iMarginBottom0 = m_viewXY.m_iMarginBottom;

            m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

            // Records the chart-level left and right margins before automatic margin calculation;
            // the same fields are assigned again just before the series pages are drawn.
            m_iOrigMarginLeft = m_iMarginLeft;
            m_iOrigMarginRight = m_iMarginRight;

            // A negative m_fAxisTitleSize means the title height has not been measured yet. It is
            // measured only once, and only for a visible title that the user has not dragged.
            if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
            {
                if (m_title.m_fAxisTitleSize < 0)
                {
                    m_title.m_fAxisTitleSize =
                        AxisBase.CalculateSizeOfString(
                            m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, m_measureString).Height;
                }
            }

            // Both axis measurements use the client width minus the chart-level left and right
            // margins; for example 800 − 60 − 20 gives 720.
            m_viewXY.CalculateXAxisHeights(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, m_measureString);
            m_viewXY.CalculateYAxisWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, m_measureString);

            //Calculate all legend boxes layouts
            m_legendBoxLayoutCalculator.CalculateLegendBoxesLayouts(m_viewXY, m_measureString, m_iClientSizeW, m_iClientSizeH,5, m_fDPIXCoeff);

            m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();

            // A non-negative result is the index of a Y axis whose width cannot fit its segment.
            // It throws a ChartException naming that index, so nothing after this point is drawn
            // in that case.
            int iIndexOfYAxisWidthTooLongToFit = m_viewXY.YAxisSegmentCheckAndUpdate();
            if (iIndexOfYAxisWidthTooLongToFit >= 0)
                throw new ChartException(this,
                    MessageType.InvalidSegmentForYAxis,
                    "Y-axis index: " + iIndexOfYAxisWidthTooLongToFit, false);

            // The Y-axis layout defaults to Layered when no axis layout object is set. The value
            // feeds automatic margins and the stacked/segmented dirty check further down.
            YAxesLayout yAxesLayoutTmp = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yAxesLayoutTmp = m_viewXY.m_axisLayout.m_YAxesLayout;
            m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();


            CalculateAutomaticMarginsForViewXY(iVisibleXAxisCount0, iVisibleYAxisCount0,
                iMarginLeft0, iMarginRight0, iMarginTop0, iMarginBottom0, yAxesLayoutTmp);

            //mark y axis calculation params as dirty
            if (m_viewXY.m_listYAxes != null)
            {
                // Invalidates cached Y-axis geometry before the margins just computed are used:
                // cached top and height, the label dimension, and the generated major grid unless
                // custom ticks are enabled.
                foreach (AxisY axisYTmp in m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
                {
                    axisYTmp.m_bCachedTopAndHeight = false;
                    axisYTmp.m_iLabelsDimensionsOnAxis = -1;
                    if (!axisYTmp.m_bCustomTicksEnabled)
                        axisYTmp.m_aCreatedMajorGrid = null;
                }
            }
            // Y-axis widths are measured a second time so that they match the margins produced by
            // CalculateAutomaticMarginsForViewXY.
            m_viewXY.CalculateYAxisWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, m_measureString);

            m_viewXY.UpdateYAxisTopAndHeight();
            m_rd.SetMargins(m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginTop, m_viewXY.m_iMarginRight, m_viewXY.m_iMarginBottom);

            // The graph rect is derived from the view margins in non-DPI units and drives clipping
            // and every later draw call.
            m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();

            // An empty or negative graph area stops the draw. Only the legend box may still be
            // drawn, and an informational message is raised only when margins are not
            // auto-adjusted and the client is larger than 1×1 pixel, so a 0×0 control stays
            // silent.
            if (m_viewXY.m_drawRoundGraphRect.Width <= 0f || m_viewXY.m_drawRoundGraphRect.Height <= 0f)
            {
                //graph rect inside can be negative if the chart size is 0, or the margins are set too big.
                if (_featureNumbers[8] > 0)
                {
                    DrawLegendBoxViewXY();
                }
                m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();
                if (m_viewXY.m_axisLayout.m_bAutoAdjustMargins == false)
                {
                    if (1 < m_iClientSizeW && 1 < m_iClientSizeH)
                        HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "The graph area can't be negative. Can't render ViewXY. Either Chart size is 0 or margins are too big.", "", false, null);
                }

                RestoreYAxisProperties();
                return;
            }
            else
            {
                m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
            }

            // Stores the current axis counts for this timer round, before any further drawing
            // happens.
            m_viewXY.m_iPreviousTimerRoundYAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
            m_viewXY.m_iPreviousTimerRoundXAxisCount = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;

            // The inner rect starts as a copy of the graph rect. When the margin border is visible
            // it shrinks by one pixel on each side, so a 100×50 rect at (10,10) becomes 98×48 at
            // (11,11).
            m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRect.X;
            m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRect.Y;
            m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRect.Width;
            m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRect.Height;

            DrawGraphBackground();
            // The graph rect is kept here before the one-pixel deflation below and is written back
            // after the zoom rectangles are drawn.
            RectangleRD rectangleRDClipRect = m_viewXY.m_drawRoundGraphRect;
            DrawGraphBorder();

            //if border is visibile, inside will be smaller by 1+1 pixel
            if (m_viewXY.m_tbMarginBorder.m_Visible)
            {
                m_viewXY.m_drawRoundGraphRectInside.X = m_viewXY.m_drawRoundGraphRect.X + 1;
                m_viewXY.m_drawRoundGraphRectInside.Y = m_viewXY.m_drawRoundGraphRect.Y + 1;
                m_viewXY.m_drawRoundGraphRectInside.Width = m_viewXY.m_drawRoundGraphRect.Width - 2;
                m_viewXY.m_drawRoundGraphRectInside.Height = m_viewXY.m_drawRoundGraphRect.Height - 2;
            }
            else
            {
                m_viewXY.m_drawRoundGraphRectInside = m_viewXY.m_drawRoundGraphRect;
            }

            //deflate the graph rect by 1 pixel -clipping will be performed on the remaining area of the rect
            m_viewXY.m_drawRoundGraphRect.X += 1;
            m_viewXY.m_drawRoundGraphRect.Y += 1;
            m_viewXY.m_drawRoundGraphRect.Width -= 1;
            m_viewXY.m_drawRoundGraphRect.Height -= 1;

            // All draw data is freed when any of three changes occurs: the Y-axis count changes
            // under Stacked or Segmented layout, the X-axis count changes, or the X-axis
            // scale-break count changes.
            bool allDrawElementsAreDirty = false;
            int iYAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;

            //redraw every draw element if there's stacked or segmented Y-axis and the user adds/removes them
            if (m_viewXY.m_iLastYAxisCount != iYAxisCount)
            {
                // Under Layered layout m_iLastYAxisCount is not updated. A count change made while
                // Layered is therefore still detected once the layout becomes Stacked or
                // Segmented.
                if (yAxesLayoutTmp == YAxesLayout.Stacked || yAxesLayoutTmp == YAxesLayout.Segmented)
                {
                    m_viewXY.m_iLastYAxisCount = iYAxisCount;
                    allDrawElementsAreDirty = true;
                }
            }

            int iXAxisCount = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;
            //redraw every draw element if the user adds/removes X-axes
            if (m_viewXY.m_iLastXAxisCount != iXAxisCount)
            {
                m_viewXY.m_iLastXAxisCount = iXAxisCount;
                allDrawElementsAreDirty = true;
            }

            if (m_viewXY.XAxisScaleBreakCountChanged())
            {
                allDrawElementsAreDirty = true;
            }

            if (allDrawElementsAreDirty == true)
            {
                FreeAllDrawData(false);
            }

            // When UpdateAspectRatioAxisRanges returns true, the draw stops after restoring Y-axis
            // properties. The map block calls it again and ORs the result into its refresh flag.
            if (UpdateAspectRatioAxisRanges())
            {
                RestoreYAxisProperties();
                return;
            }

            // Every X axis computes its render settings here. Drawing continues only if at least
            // one axis has a non-empty ListVisibleRangePage0.
            bool bAtLeastXAxisHasSegment = false;

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axisXTmp in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                {
                    axisXTmp.CalculateRenderSettingsAndVisibleStencil(m_iClientSizeW, m_iClientSizeH,
                        m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);
                    if (axisXTmp.m_drawingSettings.ListVisibleRangePage0 != null
                        && axisXTmp.m_drawingSettings.ListVisibleRangePage0.Count > 0)
                        bAtLeastXAxisHasSegment = true;
                }
            }

            if (!bAtLeastXAxisHasSegment)
            {
                RestoreYAxisProperties();
                return;
            }

            // Image layers tagged BeforeAxisGrid are drawn at this point, before any grid or
            // series.
            if ((m_viewXY.m_listImageLayers != null) && _featureNumbers[8] > 0)
                DrawImageLayers(ImageLayerRenderingOrder.BeforeAxisGrid);
            // When the map has a non-negative intensity layer index, geometry is drawn together
            // with intensity series now. This flag then turns false, which makes the grid loop
            // below call DrawMapPoints for each X axis.
            bool bRenderMapXYIntensityAfterLayerIndex = true;

            // Map data is refreshed only when the map type is not Off. Tile layers are still
            // refreshed and drawn in two passes, false and then true, around the geometry,
            // followed by DrawMapPoweredByText.
            if ((m_viewXY.m_map != null) && _featureNumbers[9] > 0)
            {
                if (m_viewXY.m_map.m_mapType != Maps.Map.MapType.Off)
                {
                    m_viewXY.m_map.m_bRefreshDrawData |= UpdateAspectRatioAxisRanges();
                    m_viewXY.m_map.CheckBackgroundChange();
                    CheckMapDDFreeingStatus();
                    RefreshMap();
                }
                m_viewXY.m_map.RefreshTileLayers(m_iClientSizeW,m_iClientSizeH);
                DrawMapTileLayers(false);

                if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                {
                    DrawMapGeometry();
                }
                else
                {
                    bRenderMapXYIntensityAfterLayerIndex = false;
                    DrawMapGeometryWithIntensitySeries(true);
                }

                DrawMapTileLayers(true);
                DrawMapPoweredByText();
            }

            m_viewXY.m_autoLabelLocator.ClearNonMovableItems();
            // Sets clipping to the inner graph rect for the grids and series that follow.
            // DrawImageLayer resets the clip to empty each time it draws a layer.
            m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

            if (m_viewXY.m_listXAxes != null)
            {
                // For triggering axes with a visible static major grid, the behind-series minor
                // and major grids are drawn here. The minor grid is reached only when the major
                // grid is visible.
                foreach (AxisX axisXTmp in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                {
                    //static grids behind the series
                    if (axisXTmp.m_enumScrollMode == XAxisScrollMode.Triggering && axisXTmp.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                        if (axisXTmp.m_triggering.m_staticXGridMinorOptions.m_bVisible && axisXTmp.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                            DrawStaticXGridMinor(axisXTmp);
                        if (axisXTmp.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                            DrawStaticXGridMajor(axisXTmp);
                    }
                    if (!bRenderMapXYIntensityAfterLayerIndex && _featureNumbers[9] > 0)
                        DrawMapPoints(axisXTmp);
                }
            }

            // Becomes false when any X axis is sweeping. DrawXAxisGridsInBatch is then skipped
            // both here and in the front-of-series branch.
            bool bNoSweepingAxis = true;
            for (int iXAxisIndexTmp = 0; iXAxisIndexTmp < iXAxisCount; iXAxisIndexTmp++)
            {
                if (m_viewXY.m_listXAxes[iXAxisIndexTmp].m_enumScrollMode == XAxisScrollMode.Sweeping)
                    bNoSweepingAxis = false;
            }

            if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
            {
                if (bNoSweepingAxis)
                    DrawXAxisGridsInBatch(iXAxisCount);
                DrawYAxes(false, true);
            }

            // Point-line series with blink highlighting lose their draw data when they are not
            // idle or are highlighted, so it is rebuilt during this draw.
            IList<PointLineSeriesBase> listLineSeries = m_viewXY.GetAllLineSeries();
            IList<HighLowSeriesBase> listHighLowSeries = m_viewXY.GetAllHighLowSeries();
            foreach (PointLineSeriesBase serTmp in listLineSeries)
            {
                if (serTmp.m_mouseHighlight == Highlight.Blink)
                {
                    if (serTmp.m_interactionState != UserInteractiveObject.InteractionState.Idle || serTmp.IsHighlighted())
                        serTmp.FreeDrawData(false);
                }
            }
            foreach (HighLowSeriesBase serTmp in listHighLowSeries)
            {
                if (serTmp.m_mouseHighlight == Highlight.Blink && serTmp.m_interactionState != UserInteractiveObject.InteractionState.Idle || serTmp.IsHighlighted())
                    serTmp.FreeDrawData(false);
            }

            // Band titles are cleared, and each band is marked for first render with its border
            // rectangle lists emptied. Constant lines are also marked for first render, and each
            // cursor's vertical line rect is reset to (-1,-1,0,0).
            m_viewXY.m_listBandTitles.Clear();
            if (m_viewXY.m_listBands != null)
            {
                foreach (Band bandTmp in m_viewXY.m_listBands ?? EmptyList<Band>.Value)
                {
                    bandTmp.m_bFirstRender = true;
                    if (bandTmp.m_rectBorderPage0 != null)
                        bandTmp.m_rectBorderPage0.Clear();
                    if (bandTmp.m_rectBorderPage1 != null)
                        bandTmp.m_rectBorderPage1.Clear();
                }
            }

            if (m_viewXY.m_listConstantLineSeries != null)
            {
                foreach (ConstantLine constantLineTmp in m_viewXY.m_listConstantLineSeries ?? EmptyList<ConstantLine>.Value)
                {
                    constantLineTmp.m_bFirstRender = true;
                }
            }

            if (m_viewXY.m_listCursors != null)
            {
                foreach (LineSeriesCursor cursorTmp in m_viewXY.m_listCursors ?? EmptyList<LineSeriesCursor>.Value)
                {
                    cursorTmp.m_rectVerticalLine = new RectangleRD(-1f, -1f, 0f, 0f);
                }
            }

            UpdateRenderedAnnotationLists();

            // The chart fill stencil is created only when missing; an existing stencil is reused.
            if (m_ddFillChartStencil == null)
                m_rd.MakeRectangle(m_viewXY.m_drawRoundGraphRectInside, 0d, ColorRD.White, ColorRD.White, ref m_ddFillChartStencil);

            // Becomes true when any X axis has a scroll mode other than None;
            // DrawAutoLocatedSeriesTitles receives it.
            bool bScrollingAxisExists = false;
            m_iOrigMarginLeft = m_iMarginLeft;
            m_iOrigMarginRight = m_iMarginRight;

            if ((m_viewXY.m_listImageLayers != null) && _featureNumbers[8] > 0)
                DrawImageLayers(ImageLayerRenderingOrder.AfterAxisGrid);

            // First page pass for each X axis, with the last argument false, followed by that
            // axis's front-of-series static grids. A second pass with true runs near the end,
            // after the zoom rectangles.
            for (int iXAxisIndexTmp = 0; iXAxisIndexTmp < iXAxisCount; iXAxisIndexTmp++)
            {
                AxisX axisXTmp = m_viewXY.m_listXAxes[iXAxisIndexTmp];
                bool bScopeIsSweeping = axisXTmp.m_enumScrollMode == XAxisScrollMode.Sweeping;
                bScrollingAxisExists |= axisXTmp.m_enumScrollMode != XAxisScrollMode.None;
                RenderPages(bRenderMapXYIntensityAfterLayerIndex, bNoSweepingAxis, iXAxisIndexTmp, axisXTmp, bScopeIsSweeping, false);

                //static grids in front of the series
                if (axisXTmp.m_triggering != null && axisXTmp.m_triggering.m_staticXGridMajorOptions != null
                    && axisXTmp.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                {
                    if (axisXTmp.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisXTmp.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                        DrawStaticXGridMinor(axisXTmp);
                    if (!axisXTmp.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                        DrawStaticXGridMajor(axisXTmp);
                }
            }

            // Grids in front of the series are drawn after every page pass so they cover the
            // series. As behind the series, the batch X grids are skipped when an axis is sweeping.
            if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
            {
                if (bNoSweepingAxis)
                    DrawXAxisGridsInBatch(iXAxisCount);
                DrawYAxes(false, true);
            }

            // X axes, then Y axes with the opposite flag pair from the grid calls, are drawn after
            // the series pages, so they appear above them.
            DrawXAxes();
            DrawYAxes(true, false);

            // Clipping is removed before titles, zoom rectangles and the legend box, so these are
            // not limited to the graph rect.
            m_rd.SetClipRect(RectangleRD.Empty);

            RestoreYAxisProperties();

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX axisXTmp in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                {
                    // Each axis's scrolling-now flag is cleared once its pages have been drawn.
                    axisXTmp.m_bScrollingNow = false;
                }
            }

            RectangleRD rectangleRDClipRect0 = m_rd.GetClipRect();
            m_rd.SetClipRect(rectangleRDClipRect0);

            // Series titles are gated by the same _featureNumbers[8] check used for image layers
            // and the legend box.
            if (_featureNumbers[8] > 0)
            {
                DrawSeriesTitles();
                DrawAutoLocatedSeriesTitles(bScrollingAxisExists);
            }

            //Zoom rect last, over everything else
            if (m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming)
            {
                // The zoom rectangle gets its optional fill first and then its outline draw data.
                // The zoom-out rectangle is drawn only when the right-to-left zoom action is not
                // Off, using the same outline data plus the cross.
                if (m_viewXY.m_rectZoom != RectangleRD.Empty)
                {
                    if (m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        DrawRectFill(m_viewXY.m_rectZoom, m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, m_viewXY.m_drawRoundGraphRect);
                    }

                    m_rd.DrawWithDrawData(m_viewXY.m_ddZoomRect);
                }

                if (m_viewXY.m_rectZoomOut != RectangleRD.Empty && m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
                {
                    if (m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        DrawRectFill(m_viewXY.m_rectZoomOut, m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, m_viewXY.m_drawRoundGraphRect);
                    }
                    m_rd.DrawWithDrawData(m_viewXY.m_ddZoomRect);
                    m_rd.DrawWithDrawData(m_viewXY.m_ddZoomRectCross);
                }
            }

            // Restores the graph rect saved before the one-pixel deflation.
            m_viewXY.m_drawRoundGraphRect = rectangleRDClipRect;
            // Map dirty flags are cleared only when the device is valid and the map exists with
            // both axes and its layer array.
            if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null && m_viewXY.m_listYAxes != null && m_viewXY.m_listXAxes != null && m_viewXY.m_map != null
                && m_viewXY.m_map.m_xAxis != null && m_viewXY.m_map.m_yAxis != null && m_viewXY.m_map.m_aLayers != null)
            {
                m_bMapDataDirty = false;
                m_viewXY.m_map.m_bRefreshDrawData = false;
            }

            // Second page pass for each X axis, with the last argument true. It uses the same
            // sweeping test and map flag as the first pass.
            for (int iXAxisIndexTmp = 0; iXAxisIndexTmp < iXAxisCount; iXAxisIndexTmp++)
            {
                AxisX axisXTmp = m_viewXY.m_listXAxes[iXAxisIndexTmp];
                RenderPages(bRenderMapXYIntensityAfterLayerIndex, bNoSweepingAxis, iXAxisIndexTmp, axisXTmp, axisXTmp.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
            }

            // The legend box is drawn after the second page pass, above the series.
            if (_featureNumbers[8] > 0)
            {
                DrawLegendBoxViewXY();
            }

            //draw data cursor on last layer, after legend box.
            if (m_rd != null && m_rd.IsValidDevice() && m_viewXY != null &&
                m_viewXY.m_dataCursor != null &&
                (m_viewXY.m_dataCursor.m_bVisible && this.m_bMouseIsOver))
            {
                // The cursor position is the last device event coordinate converted to float.
                PointFloat pointF =
                    new PointFloat((float)m_d2UserInteractiveDeviceEventCoord.X, (float)m_d2UserInteractiveDeviceEventCoord.Y);
                m_viewXY.m_dataCursor.SetSubNodeOwners(m_viewXY);
                RenderDataCursor(m_viewXY.m_dataCursor, pointF.ToRenderingType(), true);
            }

            // The resize flag is cleared and the margin change event is raised only when a draw
            // reaches the end; early returns skip both.
            m_viewXY.m_bResizing = false;
            m_viewXY.FireMarginChangeEvent();
        } //DrawXYChart

        
        /// <summary>
        /// Walks the image layer list in index order and draws each non-null, visible layer whose
        /// rendering order matches. A later layer is therefore drawn over an earlier one.
        /// </summary>
        private void DrawImageLayers(ImageLayerRenderingOrder renderingOrder)
        {
            if (m_viewXY.m_listImageLayers != null)
            {
                for (int iImgTmp = 0; iImgTmp < m_viewXY.m_listImageLayers.Count; iImgTmp++)
                {
                    ImageLayer layerTmp = m_viewXY.m_listImageLayers[iImgTmp];
                    if (layerTmp != null && layerTmp.m_bVisible && layerTmp.m_renderingOrder == renderingOrder)
                    {
                        DrawImageLayer(layerTmp);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the layer's draw data on every call, renders it clipped to the inner graph
        /// rect, then sets the clip to empty, so any clip the caller had set is not kept.
        /// </summary>
        private void DrawImageLayer(ElvaRo.WPF.BindableCharting.SeriesXY.ImageLayer imageLayer)
        {
            imageLayer.RebuildDrawData(m_rd);
            m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            imageLayer.Render(m_rd);
            m_rd.SetClipRect(RectangleRD.Empty);
        }

        #endregion
    }
}
