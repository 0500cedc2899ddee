/*
 * Renders one XY frame. The main method prepares the renderer and background, re-attaches axes to
 * their owners, detects changes to the series set and lays out margins, legend boxes and graph
 * segments. It then draws, in a fixed order: image layers, the map, grids, each X axis's series
 * pages, the axes, titles, zoom rectangles, a glow pass, legend boxes and the data cursor. Several
 * checks end the round early: no view, no axes, no positive graph area, missing aspect-ratio data,
 * or no X axis with visible ranges. RenderPages sets the clip rectangle for one X axis, splits a
 * sweeping axis into two pages, and clears clipping before it returns. RenderImageLayers paints
 * the image layers of one rendering order, sorted by Z index when the view asks for that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drawing = System.Drawing;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Titles;


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control; an <see cref="System.Windows.Controls.Decorator"/> object.
    /// <para></para>
    /// <para></para>Unlike other LightningChart .NET framework components, the LightningChart WPF control exposes properties to the WPF XAML language.
    /// XAML is declarative; any functionality that can be performed by the framework of the LightningChart MVVM WPF object is available through XAML.
    /// This however, makes XAML programming sometimes slower than traditional C# programming.
    /// Where XAML programming doesn't allow for setting LightningChart object run-time properties, it is instead accomplished by setting properties of the .NET framework objects.
    /// To set properties of the framework objects that handle the LightningChart MVVM WPF object, changes must be made to the code behind the window where the 
    /// control is programmed/displayed.
    /// </summary>
    /// <example>Usage example with XAML :
    /// <code language="XAML">
    /// <![CDATA[<lcmvvm:LightningChart  Name="LightningChart"
    /// xmlns:lcmvvm="clr-namespace:ElvaRo.WPF.ChartingMVVM;assembly=WPFChartingMVVM">
    /// <lcmvvm:LightningChart.ViewXY >
    /// <ViewXY Name="ViewXY1"/>
    /// </lcmvvm:LightningChart.ViewXY>
    /// </lcmvvm.LightningChart>]]>
    /// </code>
    /// <code language="C#">
    /// <![CDATA[LightningChart.ViewXY.YAxis.Title.Text = "Title";
    /// LightningChart.ViewXY.YAxis.Title.Font = new Font("Arial", 11, FontStyle.Bold);
    /// 
    /// LightningChart.ViewXY.XAxis.Title.Text = "Title";
    /// LightningChart.ViewXY.XAxis.Title.Font = new Font("Arial", 11, FontStyle.Bold);
    /// LightningChart.ViewXY.GridStrips.AddNew().AxisY = ChartTools.CalcYAxis(LightningChart.ViewXY, 5, 10, 5, 80);
    /// LightningChart.ViewXY.PointLineSeries.AddNew();]]>
    /// </code></example>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private methods
        /// <summary>
        /// Runs once per XY draw round, and the order of its steps matters. Segment info is fetched
        /// three times because margins and axis widths change between the fetches. The graph
        /// rectangle is shrunk by one pixel for drawing and put back before the glow pass and the
        /// legend boxes.
        /// </summary>
        private void amxuv()
        {
            // The renderer is set up for XY and the background filled before the view is checked,
            // so a chart without a view still paints its background.
            this.m_rd.InitializeXYDraw();

            DrawBackgroundFill();

            // Without a view the round ends here, after only the background, and no pending
            // rendering jobs are flushed.
            if (this.m_viewXY == null)
            {
                return;
            }

            //For XAML usage !!!
            if (this.m_viewXY.OwnerChart != this)
            {
                // A view assigned in XAML may not yet point back to this chart, so its sub-node
                // owners are set to this chart before any layout reads them.
                this.m_viewXY.SetSubNodeOwners(this);
            }

            // At least one X and one Y axis are needed for layout; otherwise the round returns
            // without flushing pending jobs.
            if (this.m_viewXY.m_listXAxes == null || this.m_viewXY.m_listXAxes.Count < 1 ||
                this.m_viewXY.m_listYAxes == null || this.m_viewXY.m_listYAxes.Count < 1)
            {
                return;
            }

            // Becomes true when any visible X or Y axis uses a logarithmic scale; it is used below
            // to switch off the aspect-ratio lock.
            bool isLogScale = false;

            //For XAML usage!!
            if (this.m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX x in this.m_viewXY.m_listXAxes)
                {
                    if (x != null)
                    {
                        x.SetSubNodeOwners(this.m_viewXY);
                    }

                    if (x.m_bVisible)
                    {
                        isLogScale |= x.m_scaleType == ScaleType.Logarithmic;
                    }

                    // The items held in muddg are disposed and cleared before mudeh builds a new
                    // list over the full double range, so each round replaces the list instead of
                    // adding to it.
                    if (x.muddg != null)
                    {
                        ExtensionsClass.DisposeAllAndClear(x.muddg);
                    }
                    x.muddg = x.mudeh(double.MinValue, double.MaxValue, out _, out _, true);
                }
            }

            //For XAML usage!!
            if (this.m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY y in this.m_viewXY.m_listYAxes)
                {
                    if (y != null)
                    {
                        y.SetSubNodeOwners(this.m_viewXY);
                    }

                    if (y.m_bVisible)
                    {
                        isLogScale |= y.m_scaleType == ScaleType.Logarithmic;
                    }
                }
            }

            // A fixed aspect ratio is turned off while any visible axis is logarithmic. Both the
            // backing field and the dependency property are set; SetCurrentValue changes the
            // property without replacing a binding or local value that XAML may hold.
            if (isLogScale && this.m_viewXY.m_zoomPanOptions != null && this.m_viewXY.m_zoomPanOptions.m_aspectRatio != null &&
                this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
            {
                //Revert coordinate scale ratio to off
                this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
                this.m_viewXY.m_zoomPanOptions.m_aspectRatio.SetCurrentValue(AspectRatioOptions.AspectRatioProperty, ViewAspectRatio.Off);
            }

            // These holders carry m_iVisibleXAxisCount and m_iVisibleYAxisCount unchanged into
            // CalculateAutomaticMarginsForViewXY further down.
            int iAllSeriesCount_Holder = m_iVisibleXAxisCount;
            int iVisibleSeriesCount_Holder = m_iVisibleYAxisCount, VisibleSeriesCount = 0;

            // This list is compared with m_renderDataCache below and then becomes the new cache.
            var all = this.m_viewXY.GetAll2DSeries();
            int sc = all.Count;

            // Counts the visible series. For point-line series it also stores the current
            // event-marker count, or 0 for a null list, in m_iSeriesEventMarkersCountPrevious.
            foreach (SeriesBaseXY s in all)
            {
                if (s.m_bVisible)
                {
                    VisibleSeriesCount++;
                }

                if (s is PointLineSeriesBase plsb)
                {
                    plsb.m_iSeriesEventMarkersCountPrevious = plsb.m_listSeriesEventMarkers != null ? plsb.m_listSeriesEventMarkers.Count : 0;
                }
            }

            // A rebuild is needed when the total or the visible series count differs from last
            // round. For example, hiding one of three series keeps sc at 3 but drops the visible
            // count from 3 to 2, so rebuild becomes true.
            bool rebuild = this.m_viewXY.m_iPreviousSeriesCount != sc || !(this.m_viewXY.m_iCountVisibleSeries == VisibleSeriesCount);

            this.m_viewXY.m_iPreviousSeriesCount = sc;
            this.m_viewXY.m_iCountVisibleSeries = VisibleSeriesCount;

            // When the cache has the same length, a per-index reference check catches a reorder or
            // a replacement. Swapping two series keeps both counts but puts a different object at
            // index 0, which sets rebuild.
            if (this.m_viewXY.m_renderDataCache != null &&
                this.m_viewXY.m_renderDataCache.Count == all.Count)
            {
                for (int i = 0; i < this.m_viewXY.m_renderDataCache.Count; i++)
                {
                    if (!object.ReferenceEquals(this.m_viewXY.m_renderDataCache[i], all[i]))
                    {
                        rebuild = true;
                        break;
                    }
                }
            }

            this.m_viewXY.m_renderDataCache = all;

            // The non-short-circuit | evaluates both sides. Legend box icon data is freed when its
            // free-draw flag is set or when the series set changed.
            if (this.m_viewXY.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon) | rebuild)
            {
                this.m_viewXY.PendingFreeLegendBoxIconData();
            }

            // The annotation, cursor and chart event marker counts become this round's baseline; a
            // null list counts as 0.
            this.m_viewXY.m_iPreviousAnnotationCount = this.m_viewXY.m_listAnnotations != null ? this.m_viewXY.m_listAnnotations.Count : 0;
            this.m_viewXY.m_iCursorCount = this.m_viewXY.m_listCursors != null ? this.m_viewXY.m_listCursors.Count : 0;
            this.m_viewXY.m_iChartEventMarkerCount = this.m_viewXY.m_listChartEventMarkers != null ? this.m_viewXY.m_listChartEventMarkers.Count : 0;

            //Prepare for auto-adjust-margins
            int il = this.m_viewXY.m_iMarginLeft;
            int ir = this.m_viewXY.m_iMarginRight;
            int it = this.m_viewXY.m_iMarginTop;
            int ib = this.m_viewXY.m_iMarginBottom;

            // The previous-round margins saved in il, ir, it and ib go to
            // CalculateAutomaticMarginsForViewXY. The view's integer margins restart from
            // m_margins, and the cast drops fractions, so a Left of 40.7 becomes 40.
            this.m_viewXY.m_iMarginLeft = (int)this.m_viewXY.m_margins.Left;
            this.m_viewXY.m_iMarginRight = (int)this.m_viewXY.m_margins.Right;
            this.m_viewXY.m_iMarginTop = (int)this.m_viewXY.m_margins.Top;
            this.m_viewXY.m_iMarginBottom = (int)this.m_viewXY.m_margins.Bottom;

            // These are the chart's own margin fields, not the view's; the same capture is
            // repeated just before the series pages are drawn.
            this.m_iOrigMarginLeft = m_iMarginLeft;
            this.m_iOrigMarginRight = m_iMarginRight;

            //Get dimensions of the title so that margin adjust will be correct
            if (this.m_title != null && this.m_title.m_bVisible == true && this.m_title.m_bDraggedByUser == false &&
                this.m_title.m_fAxisTitleSize < 0)
            {
                // The title height is measured only while m_fAxisTitleSize is still negative and
                // the title is visible and not dragged by the user. The result stays cached in
                // that field for later rounds.
                this.m_title.m_fAxisTitleSize = ElvaRo.WPF.ChartingMVVM.Axes.AxisBase.CalculateSizeOfString(this.m_title.m_strTitleText, this.m_title.m_font, this.m_title.m_dAngle, this.amxcp).Height;
            }

            //Apply scale breaks before margins.
            this.m_viewXY.CalculateXAxesWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, this.amxcp);
            // Y axis widths computed here are provisional. They are computed again after the
            // automatic margin step and the per-axis cache reset.
            this.m_viewXY.CalculateYAxesWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, this.amxcp);

            //Try to fit x labels into fixed margin
            m_legendBoxLayoutCalculator.CalculateLayout(this.m_viewXY, this.amxcp, m_iClientSizeW, m_iClientSizeH, 5, amxbu);

            {//Get the segmentation first so that axis LabelIndex m_iGridSegmentIndex properties can be set.
                // Segment info is fetched first so that UpdateYAxesSegments can check each Y
                // axis's segment index against it.
                this.m_viewXY.m_drawRoundGsdi = this.m_viewXY.GetGraphSegmentInfo();
            }

            //Check for all the Y-axes, has none given an invalid segment index that is out of bounds
            int segmentIndex = this.m_viewXY.UpdateYAxesSegments();
            // A negative result means every Y axis segment index is valid. A non-negative result
            // aborts the round with an exception whose text carries the value, so 3 gives id=3.
            if (segmentIndex >= 0)
            {
                throw new ChartException(this, ElvaRo.WPF.ChartingMVVM.MessageType.InvalidSegmentForYAxis, "id=" + segmentIndex);
            }

            // Layered is used when the view has no axis layout object.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;

            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            {//Get the axis gaps needed by the segmentation information. Yes, it must be done twice. For the right segment tops and bottoms.
                this.m_viewXY.m_drawRoundGsdi = this.m_viewXY.GetGraphSegmentInfo();
            }


            //Perform auto-adjust-margins if needed, This uses the number of axes and Y-axes layout to
            //determine how margins are added when they don't fit with current autoadjusted margins and gaps.
            this.CalculateAutomaticMarginsForViewXY(iAllSeriesCount_Holder, iVisibleSeriesCount_Holder, il, ir, it, ib, yAxesLayout);

            //Clear rebuild flag as layout segmentation and axis margins are in their place.
            if (this.m_viewXY.m_listYAxes != null)
            {
                // Each Y axis loses its cached top and height, gets its label dimensions reset to
                // -1 and, unless custom ticks are enabled, drops its cached tick values. The width
                // calculation that follows therefore works from the adjusted margins.
                foreach (AxisY ay in this.m_viewXY.m_listYAxes)
                {
                    ay.m_bCachedTopAndHeight = false;
                    ay.m_iLabelsDimensionsOnAxis = -1;
                    if (!ay.m_bCustomTicksEnabled)
                    {
                        ay.m_cachedTickValues = null;
                    }
                }
            }

            // Y axis widths are recomputed now that the automatic margins are in place.
            this.m_viewXY.CalculateYAxesWidths(m_iClientSizeW - m_iMarginLeft - m_iMarginRight, this.amxcp);

            this.m_viewXY.CalculateAxesXYBounds();

            // The renderer receives the view's final integer margins in left, top, right, bottom
            // order.
            this.m_rd.SetMargins(this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginTop, this.m_viewXY.m_iMarginRight, this.m_viewXY.m_iMarginBottom);

            // anabg gives the graph rectangle for this round, and its size decides whether
            // anything more is drawn.
            this.m_viewXY.m_drawRoundGraphRect = this.m_viewXY.anabg();

            // With zero or negative width or height there is no plot area. Legend boxes may still
            // be drawn, and an information message is raised only when margins are not
            // auto-adjusted and the client is bigger than 1 by 1. The round then ends after
            // flushing pending text jobs.
            if (this.m_viewXY.m_drawRoundGraphRect.Width <= 0 || this.m_viewXY.m_drawRoundGraphRect.Height <= 0)
            {
                if (this._featureNumbers[8] > 0)
                {//Data grids
                    RenderLegendBoxes();
                }

                // The rectangle is fetched again after the legend boxes, which may have changed
                // the layout.
                this.m_viewXY.m_drawRoundGraphRect = this.m_viewXY.anabg();

                if (this.m_viewXY.m_axisLayout.m_bAutoAdjustMargins == false && 1 < m_iClientSizeW && 1 < m_iClientSizeH)
                {
                    HandleChartMessage(ElvaRo.WPF.ChartingMVVM.MessageSeverity.Information, ElvaRo.WPF.ChartingMVVM.MessageType.InvalidPropertySetting, this, "Margins cannot be adjusted to a positive chart background area.");
                }

                //Texts updating when caption property set etc.
                DoRenderingJobs_Y_Horizontal_Flush_Resources();
                return;
            }
            {
                // Third fetch of segment info, now with final margins and a positive graph
                // rectangle. RenderPages reads its SegmentTops and SegmentBottoms when clipping
                // segmented axes.
                this.m_viewXY.m_drawRoundGsdi = this.m_viewXY.GetGraphSegmentInfo();
            }
            

            // The Y and X axis counts become this round's baseline.
            this.m_viewXY.m_iPreviousTimerRoundYAxisCount = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;

			this.m_viewXY.m_iPreviousTimerRoundXAxisCount = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;

			// The inside rectangle starts equal to the graph rectangle. It is the clip area for
			// grids and image layers, the base of the stencil fill, and the base of the page clips
			// of a sweeping axis.
			this.m_viewXY.m_drawRoundGraphRectInside.X = this.m_viewXY.m_drawRoundGraphRect.X;
            this.m_viewXY.m_drawRoundGraphRectInside.Y = this.m_viewXY.m_drawRoundGraphRect.Y;
            this.m_viewXY.m_drawRoundGraphRectInside.Width = this.m_viewXY.m_drawRoundGraphRect.Width;
            this.m_viewXY.m_drawRoundGraphRectInside.Height = this.m_viewXY.m_drawRoundGraphRect.Height;

            DrawGraphFill();

            // Captured after DrawGraphFill and put back at the end of the drawing block, because analx is
            // shifted and shrunk by one pixel below.
            ElvaRo.RenderingDefinitions.RectangleRD originalMarginBoundary = this.m_viewXY.m_drawRoundGraphRect;

            DrawMarginBorder();

            // With a visible margin border, the inside rectangle is inset one pixel on each side.
            // A graph rectangle at 50,20 sized 400 by 300 gives 51,21 sized 398 by 298.
            if (this.m_viewXY.m_tbMarginBorder.m_Visible == true)
            {
                //Border will be drawn/rendered in margins
                this.m_viewXY.m_drawRoundGraphRectInside.X = this.m_viewXY.m_drawRoundGraphRect.X + 1;
                this.m_viewXY.m_drawRoundGraphRectInside.Y = this.m_viewXY.m_drawRoundGraphRect.Y + 1;
                this.m_viewXY.m_drawRoundGraphRectInside.Width = this.m_viewXY.m_drawRoundGraphRect.Width - 2;
                this.m_viewXY.m_drawRoundGraphRectInside.Height = this.m_viewXY.m_drawRoundGraphRect.Height - 2;
            }
            else
            {
                this.m_viewXY.m_drawRoundGraphRectInside = this.m_viewXY.m_drawRoundGraphRect;
            }

            //Lower border rendering area to border size-1
            this.m_viewXY.m_drawRoundGraphRect.X = this.m_viewXY.m_drawRoundGraphRect.X + 1;
            this.m_viewXY.m_drawRoundGraphRect.Y = this.m_viewXY.m_drawRoundGraphRect.Y + 1;
            this.m_viewXY.m_drawRoundGraphRect.Width = this.m_viewXY.m_drawRoundGraphRect.Width - 1;
            this.m_viewXY.m_drawRoundGraphRect.Height = this.m_viewXY.m_drawRoundGraphRect.Height - 1;

            //AxisY/segmentation changes can cause relayout
            bool changed = false;
            // A change in the Y axis count forces a relayout only in Stacked or Segmented layout.
            // In Layered layout m_iLastYAxisCount is left as it was.
            int nYAxes = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;
            if (this.m_viewXY.m_iLastYAxisCount != nYAxes)
            {
                if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                {
                    this.m_viewXY.m_iLastYAxisCount = nYAxes;
                    changed = true;
                }
            }

            {//Segmentation changes can cause relayout
                // A change in the X axis count forces a relayout in every layout.
                int nSeg = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;
                if (this.m_viewXY.m_iLastXAxisCount != nSeg)
                {
                    this.m_viewXY.m_iLastXAxisCount = nSeg;
                    changed = true;
                }
            }

            // internal_CalculateXAxesWidths returning true also counts as a layout change.
            if (this.m_viewXY.internal_CalculateXAxesWidths() == true)
            {
                changed = true;
            }

            // Any of the three changes leads to a single ReleaseAssets(false) call before drawing
            // goes on.
            if (changed == true)//Recompute
            {
                this.ReleaseAssets(false);
            }


            // UpdateAspectRatioAxisRanges is called again in the map block below, where its result
            // is OR-ed into the map refresh flag.
            if (this.UpdateAspectRatioAxisRanges() == true)
            {
                //Data needed but not available.
                //Further drawing would cause an exception: not possible to draw anything, surface will be empty.

                //Texts updating when caption property set etc.
                DoRenderingJobs_Y_Horizontal_Flush_Resources();

                return;
            }
            // Becomes true as soon as any X axis has a non-empty ListVisibleRangePage0 after mudec
            // has run.
            bool newDataOk = false;

            if (this.m_viewXY.m_listXAxes != null)
            {
                foreach (AxisX x in this.m_viewXY.m_listXAxes)
                {
                    // mudec runs for every X axis, even after an earlier axis already has data, so
                    // each axis's drawing settings are refreshed from the current client size and
                    // chart margins.
                    x.mudec(m_viewXY, m_iClientSizeW, m_iClientSizeH, m_iMarginLeft, m_iMarginTop, m_iMarginRight, m_iMarginBottom);
                    if (x.m_drawingSettings.ListVisibleRangePage0 != null && 0 < x.m_drawingSettings.ListVisibleRangePage0.Count)
                    {
                        newDataOk = true;
                    }
                }
            }

            //Does any axis have data?
            if (newDataOk == false)
            {   //Do not red render when there is no data
                //Texts updating when caption property set etc.
                DoRenderingJobs_Y_Horizontal_Flush_Resources();
                return;
            }

            // Image layers behind the axis grid.
            if ((m_viewXY.m_listImageLayers != null) && _featureNumbers[8] > 0)
                RenderImageLayers(ImageLayerRenderingOrder.BeforeAxisGrid);

            // Becomes false only when the map asks for the series to be drawn before a given
            // layer. Then DrawMapLabelsOfAxis runs per X axis below instead of amxwd.
            bool groupRendered = true;

            {//Create the possible float resolution data to be lated floored to get screen locations.
                {
                    // The map needs both a map object and a positive _featureNumbers[9]. Tiles,
                    // tile layers, the map body and the powered-by text are drawn even when the
                    // map type is Off; only the data updates are skipped then.
                    if (this.m_viewXY.m_map != null && 0 < this._featureNumbers[9])
                    {
                        if (this.m_viewXY.m_map.m_mapType != Maps.Map.MapType.Off)
                        {
                            // The |= keeps a refresh request that was already set.
                            this.m_viewXY.m_map.m_bRefreshDrawData |= this.UpdateAspectRatioAxisRanges();
                            this.m_viewXY.m_map.UpdateBackgroundList();
                            UpdateMapData();
                            UpdateMapRenderingData();
                        }

                        this.m_viewXY.m_map.CreateTiles(m_iClientSizeW, m_iClientSizeH);


                        // Tile layers are drawn in two passes around the map body, first with
                        // false and then with true.
                        DrawMapTileLayers(false);

                        // A negative m_iRenderIntensitySeriesBeforeLayerIndex selects the plain
                        // RenderMap. Otherwise the map is drawn together with series and
                        // groupRendered turns false.
                        if (this.m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                        {
                            RenderMap();
                        }
                        else
                        {
                            groupRendered = false;
                            RenderMapWithSeries(true);
                        }

                        DrawMapTileLayers(true);

                        DrawMapPoweredByText();
                    }
                }

                // Non-movable items are cleared from the auto label locator each round before the
                // grids and series are drawn.
                this.m_viewXY.m_autoLabelLocator.ClearNonMovableItems();

                // Everything drawn from here up to the later reset is clipped to the inside graph
                // rectangle.
                this.m_rd.SetClipRect(this.m_viewXY.m_drawRoundGraphRectInside);

                {//Data grids as tiled layers
                    if (this.m_viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX x in this.m_viewXY.m_listXAxes)
                        {
                            // Only static triggered grids marked as behind are drawn here, minor
                            // before major. The ones not behind are drawn over each axis's series
                            // in the first page pass.
                            if (x.m_enumScrollMode == XAxisScrollMode.Triggering && x.m_triggering.m_staticXGridMajorOptions.m_bVisible == true)
                            {
                                if (x.m_triggering.m_staticXGridMinorOptions.m_bVisible == true && x.m_triggering.m_staticXGridMinorOptions.m_bBehind == true)
                                {
                                    DrawTriggeredMinorGrid(x);
                                }

                                if (x.m_triggering.m_staticXGridMajorOptions.m_bBehind == true)
                                {
                                    DrawTriggeredMajorGrid(x);
                                }
                            }

                            // When the map is drawn together with series, each X axis draws its
                            // map labels here.
                            if (groupRendered == false && 0 < this._featureNumbers[9])
                            {
                                DrawMapLabelsOfAxis(x);
                            }
                        }
                    }
                }
            }

            // Any sweeping X axis turns this false. That skips AdjustTransform before the Y axis
            // rings, and the value is passed on to every RenderPages call.
            bool layeredAxesLayout = true;
            int countX = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;
            for (int i = 0; i < countX; i++)
            {
                if (this.m_viewXY.m_listXAxes[i].m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    layeredAxesLayout = false;
                }
            }

            // With BehindSeries the Y axis rings are drawn here, before the series pages. With
            // FrontOfSeries they are drawn after the first page pass.
            if (this.m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
            {
                if (layeredAxesLayout == true)
                {
                    AdjustTransform(countX);
                }

                DrawYAxes(false, true);  //AxisY Rings
            }

            var lines = this.m_viewXY.GetAllLineSeries();

            var hilows = this.m_viewXY.GetAllHighLowSeries();

            // Point-line series in Blink highlight mode free their draw data while interacting or
            // highlighted, so it is built again this round.
            foreach (PointLineSeriesBase s in lines)
            {
                if (s.m_mouseHighlight == Highlight.Blink)
                {
                    if (s.m_interactionState != 0 || s.IsHighlighted())
                    {
                        s.FreeDrawData(false);
                    }
                }
            }

            // A high-low series frees its draw data whenever it is highlighted, whatever its
            // highlight mode; Blink only matters for a non-zero interaction state.
            foreach (HighLowSeriesBase hls in hilows)
            {
                if ((hls.m_mouseHighlight == Highlight.Blink && hls.m_interactionState != 0) || hls.IsHighlighted())
                {
                    hls.FreeDrawData(false);
                }
            }


            // Band titles are collected again each round.
            this.m_viewXY.m_listBandTitles.Clear();


            if (this.m_viewXY.m_listBands != null)
            {
                // Every band is marked for first render and its border lists for both pages are
                // emptied before the series pages are drawn; constant lines get the same
                // first-render mark below.
                foreach (Band b in this.m_viewXY.m_listBands)
                {
                    b.m_bFirstRender = true;

                    if (b.m_rectBorderPage0 != null)
                    {
                        b.m_rectBorderPage0.Clear();
                    }

                    if (b.m_rectBorderPage1 != null)
                    {
                        b.m_rectBorderPage1.Clear();
                    }
                }
            }

            if (this.m_viewXY.m_listConstantLineSeries != null)
            {
                foreach (ConstantLine cl in this.m_viewXY.m_listConstantLineSeries)
                {
                    cl.m_bFirstRender = true;
                }
            }

            if (this.m_viewXY.m_listCursors != null)
            {
                foreach (LineSeriesCursor lsc in this.m_viewXY.m_listCursors)
                {
                    // Each cursor's area is reset to an empty rectangle at -1,-1 before drawing.
                    lsc.m_rectArea = new RectangleRD(-1, -1, 0, 0);
                }
            }

            {
                UpdateAnnotations();

                // The stencil fill rectangle is built only when the field is null; it is passed by
                // ref so MakeRectangle can store it, and it is kept for later rounds.
                if (this.m_ddFillChartStencil == null)
                {
                    this.m_rd.MakeRectangle(this.m_viewXY.m_drawRoundGraphRectInside, 0, ColorRD.White, ColorRD.White, ref this.m_ddFillChartStencil);
                }

                bool anyScrollModeSet = false;

                // The chart margins are recorded again right before the page passes.
                this.m_iOrigMarginLeft = m_iMarginLeft;
                this.m_iOrigMarginRight = m_iMarginRight;

                // Image layers over the axis grid.
                if ((m_viewXY.m_listImageLayers != null) && _featureNumbers[8] > 0)
                    RenderImageLayers(ImageLayerRenderingOrder.AfterAxisGrid);

                {
                    // First pass over the X axes draws the series pages. anyScrollModeSet notes
                    // whether any axis scrolls, for series title placement. Static triggered grids
                    // not marked as behind are then drawn over that axis's series.
                    for (int ci = 0; ci < countX; ci++)
                    {
                        AxisX x = this.m_viewXY.m_listXAxes[ci];
                        bool bSw = x.m_enumScrollMode == XAxisScrollMode.Sweeping;

                        anyScrollModeSet |= x.m_enumScrollMode != XAxisScrollMode.None;

                        this.RenderPages(groupRendered, layeredAxesLayout, ci, x, bSw);

                        if (x.m_triggering != null && x.m_triggering.m_staticXGridMajorOptions != null && x.m_triggering.m_staticXGridMajorOptions.m_bVisible == true)
                        {
                            if (x.m_triggering.m_staticXGridMinorOptions.m_bVisible == true && x.m_triggering.m_staticXGridMinorOptions.m_bBehind == false)
                            {
                                DrawTriggeredMinorGrid(x);
                            }

                            if (x.m_triggering.m_staticXGridMajorOptions.m_bBehind == false)
                            {
                                DrawTriggeredMajorGrid(x);
                            }
                        }
                    }
                }

                if (this.m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                {
                    if (layeredAxesLayout)
                        AdjustTransform(countX);

                    DrawYAxes(false, true);  //AxisY Rings
                }

                // X axes are drawn before DrawYAxes(true, false), which is the last axis draw.
                DrawXAxes();

                DrawYAxes(true, false);  //AxisY Rings

                // Clipping is cleared before pending rendering jobs are flushed, so those jobs are
                // not cut to the graph area.
                this.m_rd.SetClipRect(RectangleRD.Empty);

                DoRenderingJobs_Y_Horizontal_Flush_Resources();

                if (this.m_viewXY.m_listXAxes != null)
                {
                    foreach (AxisX x in this.m_viewXY.m_listXAxes)
                    {
                        // mudct is cleared on every X axis once the axes have been drawn.
                        x.mudct = false;
                    }
                }

                var rect = this.m_rd.GetClipRect();

                this.m_rd.SetClipRect(rect);
                // Series and line titles and their automatic placement depend on the same
                // _featureNumbers[8] check as legend boxes and image layers.
                if (this._featureNumbers[8] > 0)
                {
                    DrawSeriesAndLineTitles();

                    UpdateSeriesTitleAutoPlacement(anyScrollModeSet);
                }

                //Rendering the zoom rectangle
                if (this.m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming)
                {
                    // While zooming, the zoom rectangle anabb is filled, clipped to the shrunk
                    // graph rectangle, when its fill style is not None, and anabd is drawn. A
                    // non-empty zoom-out rectangle anabc also draws anabd and anabe, unless the
                    // right-to-left zoom action is Off.
                    if (this.m_viewXY.anabb != RectangleRD.Empty)
                    {
                        if (this.m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                        {
                            FillRectangleClipped(this.m_viewXY.anabb, this.m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, this.m_viewXY.m_drawRoundGraphRect);
                        }

                        this.m_rd.DrawWithDrawData(this.m_viewXY.anabd);
                    }

                    if (this.m_viewXY.anabc != RectangleRD.Empty && m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
                    {
                        if (this.m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                        {
                            FillRectangleClipped(this.m_viewXY.anabc, this.m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, this.m_viewXY.m_drawRoundGraphRect);
                        }

                        this.m_rd.DrawWithDrawData(this.m_viewXY.anabd);
                        this.m_rd.DrawWithDrawData(this.m_viewXY.anabe);
                    }
                }

                {//Restore original margins
                    // The rectangle is put back before the glow pass and the legend boxes, so both
                    // see the unshrunk area.
                    this.m_viewXY.m_drawRoundGraphRect = originalMarginBoundary;
                }


                // The map dirty flags are cleared only when the device is valid and the view, both
                // axis lists, the map and its axes and layers all exist.
                if (this.m_rd != null && this.m_rd.IsValidDevice() == true && this.m_viewXY != null && this.m_viewXY.m_listYAxes != null &&
                    this.m_viewXY.m_listXAxes != null && this.m_viewXY.m_map != null && this.m_viewXY.m_map.m_axisX != null &&
                    this.m_viewXY.m_map.m_axisY != null && this.m_viewXY.m_map.m_aLayers != null)
                {
                    this.m_bMapDataDirty = false;
                    this.m_viewXY.m_map.m_bRefreshDrawData = false;
                }

                // Second pass over the X axes with glow set. RenderPages uses the same page split
                // but calls RenderAnnotations instead of RenderPage.
                for (int ci = 0; ci < countX; ci++)
                {
                    AxisX x = this.m_viewXY.m_listXAxes[ci];
                    this.RenderPages(groupRendered, layeredAxesLayout, ci, x, x.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                }

                if (this._featureNumbers[8] > 0)
                {//Data grids
                    RenderLegendBoxes();
                }
            }

            // The data cursor is drawn again at the last mouse event position, converted to
            // floats, only while it is visible, the mouse is over the chart and the device is
            // valid.
            if (this.m_rd != null && this.m_rd.IsValidDevice() == true && this.m_viewXY != null && this.m_viewXY.m_dataCursor != null &&
                this.m_viewXY.m_dataCursor.m_bVisible == true && this.m_bMouseIsOver == true)
            {
                var lol = new PointFloat((float)this.m_d2UserInteractiveDeviceEventCoord.X, (float)this.m_d2UserInteractiveDeviceEventCoord.Y);

                //Render it back ...
                this.m_viewXY.m_dataCursor.SetSubNodeOwners(this.m_viewXY);
                this.UpdateDataCursor(this.m_viewXY.m_dataCursor, lol, true);
            }

            // Only rounds that reach this point clear the resizing flag and fire the margin change
            // event; the early returns skip both.
            this.m_viewXY.m_bResizing = false;

            this.m_viewXY.FireMarginChangeEvent();
        }

        /// <summary>
        /// Draws one X axis's series clipped to its area. A sweeping axis is split into at most two
        /// parts, and glow selects RenderAnnotations instead of RenderPage. Clipping is always off on return.
        /// </summary>
        private void RenderPages(bool _bGroupRendered, bool _bLayeredAxesLayout, int i, AxisX x, bool _bSw, bool glow = false)
        {
            // Stays 1 unless a sweeping axis's scroll position has moved into the gap before the
            // axis maximum.
            int parts = 1;

            if (_bSw == true)
            {
                // n is the axis span and o the gap in axis units. With minimum 0, maximum 100 and
                // 10 gap percent, n is 100 and o is 10, so a scroll position above 90 splits the
                // drawing into two parts.
                double n = x.m_dMaximum - x.m_dMinimum, o = x.m_dSweepingGapPercents * n / 100;

                if (x.m_dScrollPos > x.m_dMaximum - o)
                {
                    parts = 2;
                }

                if (parts == 1)
                {//Begin on left and end on right screen
                    // One part: the clip covers the inside graph rectangle, grown one pixel on
                    // every side when anglv on the margin border returns true.
                    x.mudcp = this.m_viewXY.m_drawRoundGraphRectInside;

                    if (this.m_viewXY.m_tbMarginBorder.anglv() == true)
                    {
                        x.mudcp.X -= 1;
                        x.mudcp.Y -= 1;
                        x.mudcp.Width += 2;
                        x.mudcp.Height += 2;
                    }

                    {//Possible Segmentation.
                        // A segment index from 0 to below SegmentCount narrows the clip to that
                        // segment's top and bottom and keeps the horizontal extent. An index of -1
                        // or one past the last segment uses the whole rectangle.
                        int segmentIndex = x.m_iGridSegmentIndex;
                        if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.m_drawRoundGsdi.SegmentCount)
                        {
                            RectangleRD bounds = new RectangleRD(x.mudcp.Left, this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex], x.mudcp.Width, this.m_viewXY.m_drawRoundGsdi.SegmentBottoms[segmentIndex] - this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex]);
                            this.m_rd.SetClipRect(bounds);
                        }
                        else
                        {
                            this.m_rd.SetClipRect(x.mudcp);
                        }
                    }

                    if (glow == true)
                    {
                        this.RenderAnnotations(x, 0, 1, x.m_drawingSettings.ListVisibleRangePage0);//Glow
                    }
                    else
                    {
                        this.RenderPage(0, 1, _bGroupRendered, _bLayeredAxesLayout, i, x, x.m_drawingSettings.ListVisibleRangePage0);
                    }
                }
                else
                {
                    // Two parts: p is the scroll position shifted back by one span plus the gap.
                    // With n 100, o 10 and scroll position 95, p is 5. mudcp starts at mtyav of p
                    // and ends one pixel before the right margin.
                    double p = x.m_dScrollPos - n + o;
                    x.mudcp.X = MathRoutines.RoundToInt(x.mtyav(p));
                    x.mudcp.Y = this.m_viewXY.m_drawRoundGraphRectInside.Y; x.mudcp.Height = this.m_viewXY.m_drawRoundGraphRectInside.Height;
                    x.mudcp.Width = m_iClientSizeW - this.m_viewXY.m_iMarginRight - x.mudcp.X - 1;
                    //Clamp to chart area.
                    if (x.m_bReversed == true)
                    {
                        // A reversed axis instead starts mudcp at the inside left edge and ends it
                        // one pixel before mtyav of p.
                        float newXrx = this.m_viewXY.m_drawRoundGraphRectInside.X;
                        x.mudcp.X = newXrx;
                        x.mudcp.Width = MathRoutines.RoundToInt(x.mtyav(p)) - newXrx - 1;
                    }

                    x.mudcp.Y = this.m_viewXY.m_drawRoundGraphRectInside.Y; x.mudcp.Height = this.m_viewXY.m_drawRoundGraphRectInside.Height;

                    if (this.m_viewXY.m_tbMarginBorder.anglv() == true)
                    {
                        x.mudcp.Y -= 1;
                        x.mudcp.Height += 2;
                        x.mudcp.Width += 1; //Width, erode previous area painted
                    }

                    RectangleRD MarginsRD = this.m_viewXY.m_drawRoundGraphRectInside;

                    // The gap in pixels across the plot width. A 1000-pixel client with 50-pixel
                    // margins on each side and 10 gap percent gives RoundToInt(900 * 10 / 100),
                    // which is 90.
                    int iGap = MathRoutines.RoundToInt((m_iClientSizeW - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) * x.m_dSweepingGapPercents / 100);

                    if (x.m_bReversed == true)
                    {
                        // Reversed: mudcq starts where scroll position minus one span maps and
                        // runs to the inside right edge. When that start minus the gap would fall
                        // left of the inside edge, the width becomes the inside width minus the
                        // gap.
                        int n1 = MathRoutines.RoundToInt(x.mtyav(x.m_dScrollPos - n));
                        x.mudcq.X = n1;

                        if (n1 - iGap < MarginsRD.Left)
                        {
                            x.mudcq.Width = MarginsRD.Right - MarginsRD.Left - iGap;
                        }
                        else
                        {
                            x.mudcq.Width = MarginsRD.Right - n1;
                        }
                    }
                    else
                    { //Normal = Begin on right screen
                        // Normal: mudcq starts at the inside left edge and ends where scroll
                        // position minus one span maps. If that end plus the gap passes the right
                        // plot edge, the start moves right by the overflow: with the right edge at
                        // 950, n2 at 900 and iGap 90, X moves right by 40.
                        int n2 = MathRoutines.RoundToInt(x.mtyav(x.m_dScrollPos - n));
                        x.mudcq.X = MarginsRD.X;
                        if (n2 + iGap > m_iClientSizeW - this.m_viewXY.m_iMarginRight)
                        {
                            x.mudcq.X += n2 + iGap - (m_iClientSizeW - this.m_viewXY.m_iMarginRight);
                        }

                        x.mudcq.Width = n2 - x.mudcq.X;
                    }
                    x.mudcq.Y = MarginsRD.Y; x.mudcq.Height = MarginsRD.Height;

                    // With anglv true, mudcq grows one pixel up and down, moves one pixel left and
                    // widens by one.
                    if (this.m_viewXY.m_tbMarginBorder.anglv() == true)
                    {
                        x.mudcq.X -= 1;
                        x.mudcq.Y -= 1;
                        x.mudcq.Height += 2;
                        x.mudcq.Width += 1;
                    }

                    {//Possible Segmentation.
                        // The segment clip for the first part takes its horizontal extent from
                        // mudcp.
                        int segmentIndex = x.m_iGridSegmentIndex;
                        if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.m_drawRoundGsdi.SegmentCount)
                        {
                            RectangleRD bounds = new RectangleRD(x.mudcp.Left, this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex], x.mudcp.Width, this.m_viewXY.m_drawRoundGsdi.SegmentBottoms[segmentIndex] - this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex]);
                            this.m_rd.SetClipRect(bounds);
                        }
                        else
                        {
                            this.m_rd.SetClipRect(x.mudcp);
                        }
                    }

                    // mudcr is reset to 0 before the first part is drawn.
                    x.mudcr = 0;
                    // An empty or negative first part goes through RenderAnnotations with its last argument
                    // true instead of RenderPage.
                    if (glow == true || x.mudcp.Width <= 0)
                    {
                        this.RenderAnnotations(x, 0, 2, x.m_drawingSettings.ListVisibleRangePage0, false, !glow);//Glow
                    }
                    else
                    {
                        this.RenderPage(0, 2, _bGroupRendered, _bLayeredAxesLayout, i, x, x.m_drawingSettings.ListVisibleRangePage0);
                    }

                    // After the first part, mudcp is stretched to the full client height and
                    // clipping is cleared before the second part is set up.
                    x.mudcp.Y = 0; x.mudcp.Height = m_iClientSizeH;

                    this.m_rd.SetClipRect(RectangleRD.Empty);//Be sure to disable clipping



                    {//Possible Segmentation.
                        int segmentIndex = x.m_iGridSegmentIndex;
                        if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.m_drawRoundGsdi.SegmentCount)
                        {
                            RectangleRD bounds = new RectangleRD(x.mudcq.Left, this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex], x.mudcq.Width, this.m_viewXY.m_drawRoundGsdi.SegmentBottoms[segmentIndex] - this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex]);
                            this.m_rd.SetClipRect(bounds);
                        }
                        else
                        {
                            // Without segmentation, the second clip is set only for a positive
                            // width; otherwise clipping stays off from the call just above.
                            if (0 < x.mudcq.Width)
                            {
                                this.m_rd.SetClipRect(x.mudcq);
                            }
                        }
                    }

                    // The second part draws page 1 of 2 from ListVisibleRangePage1. A zero or
                    // negative width sends it through RenderAnnotations, just like the first part.
                    if (glow == true || x.mudcq.Width <= 0)
                    {
                        this.RenderAnnotations(x, 1, 2, x.m_drawingSettings.ListVisibleRangePage1, false, !glow);//Glow
                    }
                    else if (x.mudcq.Width > 0)
                    {
                        this.RenderPage(1, 2, _bGroupRendered, _bLayeredAxesLayout, i, x, x.m_drawingSettings.ListVisibleRangePage1);
                    }

                    // mudcq is stretched to the full client height after drawing.
                    x.mudcq.Height = m_iClientSizeH;

                    this.m_rd.SetClipRect(RectangleRD.Empty);//Be sure to disable clipping
                }
            }
            else
            {
                // A non-sweeping axis takes its clip rectangle from CalculateXAxisGridOutLine and
                // draws a single page.
                x.mudcp = this.CalculateXAxisGridOutLine(x);

                {//Possible Segmentation.
                    int segmentIndex = x.m_iGridSegmentIndex;
                    if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.m_drawRoundGsdi.SegmentCount)
                    {
                        RectangleRD bounds = new RectangleRD(x.mudcp.Left, this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex], x.mudcp.Width, this.m_viewXY.m_drawRoundGsdi.SegmentBottoms[segmentIndex] - this.m_viewXY.m_drawRoundGsdi.SegmentTops[segmentIndex]);
                        this.m_rd.SetClipRect(bounds);
                    }
                    else
                    {
                        this.m_rd.SetClipRect(x.mudcp);
                    }
                }

                // A single page is drawn only when page 0 has visible ranges. Before drawing, both
                // the chart's and the view's left and right margins are copied so they can be
                // written back afterwards.
                if (x.m_drawingSettings.ListVisibleRangePage0 != null && 0 < x.m_drawingSettings.ListVisibleRangePage0.Count)
                {
                    int wGl = m_iMarginLeft; int hGl = m_iMarginRight;
                    int wlOld = this.m_viewXY.m_iMarginLeft; int wrOld = this.m_viewXY.m_iMarginRight;

                    if (glow == true)
                    {
                        this.RenderAnnotations(x, 0, 1, x.m_drawingSettings.ListVisibleRangePage0);//Glow
                    }
                    else
                    {
                        this.RenderPage(0, 1, _bGroupRendered, _bLayeredAxesLayout, i, x, x.m_drawingSettings.ListVisibleRangePage0);
                    }

                    //Width, height and margins can change while rendering. They must be restored
                    m_iMarginLeft = wGl; m_iMarginRight = hGl;
                    this.m_viewXY.m_iMarginLeft = wlOld; this.m_viewXY.m_iMarginRight = wrOld;
                }
            }

            this.m_rd.SetClipRect(RectangleRD.Empty);//Be sure to disable clipping
        }
        #endregion

        // The XY image-layer pass: ImageLayer mtyqa/mtztt = RegisterLayerBitmaps/Paint, engine mttdv = SetClipRect, ViewXY mtxxn =
        // m_drawRoundGraphRectInside, m_iRenderingOrder = the series' ZIndex backing m_iZIndex (the other ApplyZIndex passes of the
        // chart order by it).
        private void RenderImageLayers(ImageLayerRenderingOrder imageLayerRenderingOrder)
        {
            // With m_bApplyZIndex, layers are visited in ascending m_iZIndex order. OrderBy is
            // stable, so layers with equal indexes keep their list order; otherwise plain list
            // order is used. Null layers, hidden layers and layers of the other rendering order
            // are skipped.
            if (m_viewXY.m_listImageLayers != null)
            {
                foreach (ImageLayer layer in m_viewXY.m_bApplyZIndex
                    ? m_viewXY.m_listImageLayers.OrderBy(imageLayer => imageLayer.m_iZIndex)
                    : (IEnumerable<ImageLayer>)m_viewXY.m_listImageLayers)
                {
                    if ((layer != null) && layer.m_bVisible &&
                        (layer.m_renderingOrder == imageLayerRenderingOrder))
                    {
                        RenderImageLayer(layer);
                    }
                }
            }
        }

        /// <summary>
        /// Bitmaps are registered with the renderer before painting. The paint is clipped to the
        /// inside graph rectangle, and clipping is cleared afterwards so the drawing that follows
        /// is not cut.
        /// </summary>
        private void RenderImageLayer(ImageLayer layer)
        {
            layer.RegisterLayerBitmaps(m_rd);
            m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
            layer.Paint(m_rd);
            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
        }
    }

}
