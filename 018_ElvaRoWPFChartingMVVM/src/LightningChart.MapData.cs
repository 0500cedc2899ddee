/*
 * Builds and draws the map and line-collection content of the chart's XY view. DrawLineCollections
 * takes one X axis, a behind/front flag and a pass index (0 or 1) and renders each matching line
 * collection from its cached draw data, clipped to its Y axis segment and, if it has clip areas,
 * to a stencil. UpdateMapData frees map resources when a recreation is requested.
 * UpdateMapRenderingData only does work while the map data is flagged dirty. It projects visible
 * map items to pixels, fills the view's per-layer region and line arrays, and rebuilds the shared
 * label lists and city marker draw data. TestLines handles the lines of one layer, either
 * rebuilding their draw data or shifting the cached data by the pan amount through deleteMapRec.
 */
namespace ElvaRo.WPF.ChartingMVVM {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Maps;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector {
        #region Methods
        /// <summary>
        /// Draws the line collections bound to axisX0 whose m_bBehind equals noneBehind. yIndex
        /// picks the pass: 0 draws from the highlight-off paged cache, 1 from the highlight-on
        /// buffer, and any other value draws nothing. rectATitle is the clip rectangle; it is
        /// narrowed per collection, and origClipRect keeps the caller's value so each collection
        /// starts again from the full area.
        /// </summary>
        private void DrawLineCollections(AxisX axisX0, double dXMinimum, double dXMaximum, int yIndex, RectangleRD rectATitle, Boolean noneBehind, bool useVisible) {
            // A null list counts as empty, so the method returns before touching the renderer.
            var listCount = m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0;
            if (listCount < 1)
            {
                return;
            }
            // Shared across the whole loop: muaob may set it through its ref argument, and once it
            // is true every later collection in this call is passed over.
            bool skipThisAxisX = false;
            RectangleRD origClipRect = new RectangleRD(rectATitle.X, rectATitle.Y, rectATitle.Width, rectATitle.Height);

            // With no axis layout object the Y axes are treated as layered, which turns off the
            // segment clipping further down.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (int j = 0; j < listCount; ++j)
            {
                var lineCollections = m_viewXY.m_listLineCollections[j];
                if (lineCollections == null || lineCollections.m_bBehind != noneBehind)
                {
                    continue;
                }
                if (!lineCollections.m_bVisible)
                {
                    continue;
                }
                // Owners are set before the axis checks, and set again below if the checks leave
                // an axis reference null.
                lineCollections.SetSubNodeOwners(m_viewXY);

                // A negative X or Y axis index means the collection is not assigned, so it is
                // skipped quietly instead of raising the exception below.
                if ((lineCollections.m_iAssignXAxisIndex < 0) || (lineCollections.m_iAssignYAxisIndex < 0))
                {
                    continue;
                }

                // A collection with a non-negative index that still fails the axis check stops the
                // whole draw with a ChartException rather than being skipped.
                if (!m_viewXY.CheckAndUpdateSeriesXAxis(lineCollections))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for LineCollection in when trying to draw.");
                }

                if (!m_viewXY.CheckAndUpdateSeriesYAxis(lineCollections))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for LineCollection in when trying to draw.");
                }

                if (lineCollections.m_axisX == null || lineCollections.m_axisY == null)
                {
                    lineCollections.SetSubNodeOwners(m_viewXY);
                }

                // Collections bound to a different X axis are left for the call that passes that
                // axis.
                if (lineCollections.m_axisX != axisX0) // draw only those lineCollections that are already assigned with current axisX0
                {
                    continue;
                }

                if (skipThisAxisX)
                {
                    continue;
                }

                ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = lineCollections.m_axisY;
                if (axisY == null)
                {
                    continue;
                }
                lineCollections.muaob(ref skipThisAxisX);
                rectATitle = origClipRect; //It is necessary here because before event getting changed this clip can too

                float segmentTop, segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // Only for stacked or segmented layouts: the clip becomes the axis segment's
                // vertical band over the full width, intersected with the caller's rectangle. For
                // example, a 0..400 px area with a segment at top 200 and height 100 clips the
                // collection to the 200..300 band.
                if (lineCollections.m_bLimitYToStackSegment)
                {
                    if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
                    {
                        rectATitle = new RectangleRD(origClipRect.Left, segmentTop, origClipRect.Width, segmentHeight);
                        rectATitle.Intersect(origClipRect);
                    }
                }
                // The clip is set for every drawn collection, so the previous collection's segment
                // band never carries over.
                m_rd.SetClipRect(rectATitle);

                // A blinking highlight calls mtuov and increments m_iActiveEffectCount;
                // m_bLastTranslation records whether this draw was highlighted.
                if (lineCollections.IsHighlighted())
                {
                    if (lineCollections.m_mouseHighlight == Highlight.Blink)
                    {
                        lineCollections.mtuov(yIndex);
                        ++m_iActiveEffectCount;
                    }
                    lineCollections.m_bLastTranslation = true;
                }
                else
                {
                    lineCollections.m_bLastTranslation = false;
                }

                bool rebuildDD = false;
                if (useVisible && yIndex == 0 &&
                    0 <= axisX0.mudcr) // use DD0 if there is new DD0 coming or we should draw from the scaleBreak
                {
                    rebuildDD = true;
                }

                // produce new DrawData if necessary
                if (yIndex == 0 && lineCollections.muaga || rebuildDD)
                {
                    lineCollections.mtyqa(dXMinimum, dXMaximum, yIndex);
                }
                else if (yIndex == 1 && lineCollections.muagb)
                {
                    lineCollections.mtyqa(dXMinimum, dXMaximum, yIndex);
                }

                // Culls a collection whose statistics show no overlap with the visible range. For
                // example, VisibleXMax 5 with dXMinimum 10 skips it. The Y test applies only when
                // it is limited to its stack segment. Without valid statistics nothing is culled.
                if (lineCollections.m_stat.StatDataValid)
                {
                    if (lineCollections.m_stat.VisibleXMax < dXMinimum
                    || lineCollections.m_stat.VisibleXMin > dXMaximum
                    || (lineCollections.m_bLimitYToStackSegment &&
                        (lineCollections.m_stat.VisibleYMax < axisY.m_dMinimum
                        || lineCollections.m_stat.VisibleYMin > axisY.m_dMaximum)))
                    {
                        continue;
                    }
                }

                ElvaRo.RenderingEngine.DrawData ddList = null;
                if (yIndex == 0)
                {
                    // On pass 0 the first cached page is used. When useVisible is set, pages whose
                    // range does not contain the X axis' active range are skipped first, and only
                    // the first draw data of the chosen page is drawn.
                    if (lineCollections.m_listPointsCacheHighlightOff != null)
                    {
                        foreach (PagedDrawData drawData in lineCollections.m_listPointsCacheHighlightOff)
                        {
                            if (useVisible && !drawData.Contains(lineCollections.m_axisX.m_activeAxisRange))
                            {
                                continue;
                            }
                            ddList = drawData.ListDrawData[0];
                            break;
                        }
                    }
                }
                else if (yIndex == 1)
                {
                    if (lineCollections.m_bufContextStrokeHighlightOn != null)
                    {
                        ddList = lineCollections.m_bufContextStrokeHighlightOn;
                    }
                }

                // No cached data for this pass, such as an empty cache or a yIndex other than 0 or
                // 1, means nothing is drawn.
                if (ddList == null)
                {
                    continue;
                }
                // draw lineCollection

                m_rd.EnableAntiAlias(lineCollections.m_lineStyle.m_enumAntiAliasing != LineAntialias.None);

                // Stencil steps in this order: clear, mark the whole chart area, then remove
                // everything outside the collection's clip areas, so the draw below only lands
                // inside them. The temporary clip-area data is disposed right after it is used.
                if (lineCollections.m_aClipAreas != null)
                {
                    // prepare stencil buffer: clear stencil
                    m_rd.ClearStencil(m_colorStencilClear);

                    // fill the viewRectangle into stencil
                    m_rd.DrawDataAsStencil(m_ddFillChartStencil);

                    // remove the outside of the clip area
                    DrawData ddClipArea = this.MakeClipAreasDrawData(lineCollections, dXMinimum, dXMaximum, segmentTop, segmentHeight);
                    m_rd.ClearDataFromStencil(ddClipArea);
                    DrawData.Dispose(ddClipArea);
                }
                else
                {
                    lineCollections.muanm = null; // it may be not null if last call we get clip areaas and now we do not have any byt draw data is not dirty
                }

                // DRAW!
                m_rd.DrawWithDrawData(ddList);

                // The stencil is switched off again after each collection that enabled it, so the
                // next collection is not masked by these clip areas.
                if (lineCollections.m_aClipAreas != null)
                {
                    m_rd.DisableStencil();
                }
            }
        }

        // Updates all map data.
        private void UpdateMapData()
        {
            // Without a view there is nothing to update yet; the dirty flag makes the
            // rendering-data pass rebuild once a view exists.
            if (m_viewXY == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if (null != map && map.m_bRecreateRequested)
            {
                map.FreeResources();
                map.m_bRecreateRequested = false;
            }
        }

        // Updates the Map's rendering data.
        private void UpdateMapRenderingData()
        {
            // As in UpdateMapData, a missing view only marks the data dirty for a later pass.
            if (m_viewXY == null)
            {
                m_bMapDataDirty = true;
                return;
            }

            Map map = m_viewXY.m_map;
            // Owners are assigned before the Off check, so a map that is switched off still gets
            // them.
            if (null != map)
                map.SetSubNodeOwners(m_viewXY);

            if (null == map || Map.MapType.Off == map.m_mapType)
            {
                return;
            }

            // The caches below are cleared and rebuilt only while m_bMapDataDirty is set;
            // otherwise the previous labels and draw data stay in use.
            if (!m_bMapDataDirty)
                return;

            // Every per-item cache is emptied first, and the label lists are disposed or cleared
            // together, because the rebuild below appends to them entry by entry.
            this.m_viewXY.m_aaDrawMapAreas = null;
            map.m_mouseOverItem = null;
            m_listMapItemNames.DisposeAllAndClear();
            m_listMapItemNameRectangles.Clear();
            this.m_listMapItemNameRectangleAngles.Clear();
            this.m_listMapItemNameShadows.DisposeAllAndClear();
            m_listMapItemNameRectangleLayers.Clear();
            m_listCityShapeDrawData.DisposeAllAndClear();
            m_listMapItemTitles.Clear();
            int nXAxesCount = m_viewXY.m_listXAxes == null ? 0 : m_viewXY.m_listXAxes.Count;
            int nYAxesCount = m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count;
            // The map needs at least one X and one Y axis, and its axis indexes must be below the
            // counts; otherwise the method returns with the caches left empty.
            if (nXAxesCount <= 0 || nYAxesCount <= 0 || nXAxesCount <= map.m_iXAxisIndex ||
                nYAxesCount <= map.m_iYAxisIndex)
                return;
            map.m_axisX = m_viewXY.m_listXAxes == null ? null : m_viewXY.m_listXAxes[map.m_iXAxisIndex];
            map.m_axisY = m_viewXY.m_listYAxes == null ? null : m_viewXY.m_listYAxes[map.m_iYAxisIndex];
            AxisY axisYS = map.m_axisY;
            // get the top and height of the segment range from the axis definition we just found
            float graphSegementTop, graphSegmentHeight;
            axisYS.GetGraphSegmentTopAndHeight(out graphSegementTop, out graphSegmentHeight);
            // During any zoom or pan state other than Idle the map is loaded again with
            // LoadMap(true) before projecting.
            if (m_viewXY.ZoomPanState != Views.View2D.ZoomPanState2D.Idle)
            {
                map.LoadMap(true);
            }

            // A non-negative m_iWindowProcIndex means a texture is held under that index, and it
            // is released before the rebuild.
            if (0 <= map.m_iWindowProcIndex)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref map.m_iWindowProcIndex);
            }

            // store old axis settings that we check in case of refresh
            map.m_dViewMaxLongitude = map.m_axisX.m_dMaximum;
            map.m_dViewMinLongitude = map.m_axisX.m_dMinimum;
            map.m_dViewMinLatitude = axisYS.m_dMinimum;
            map.m_dViewMaxLatitude = axisYS.m_dMaximum;

            AxisX axisX = map.m_axisX;
            double dMinimum = axisX.m_dMinimum;
            double dMaximum = axisX.m_dMaximum;
            double dYAxisMinimum = axisYS.m_dMinimum;
            double dYAxisMaximum = axisYS.m_dMaximum;

            // A null result leaves m_aaDrawMapAreas null from the reset above and skips the city
            // and stencil steps below.
            MapItem[][] mapItemses = map.GetVisibleMapItems();
            if (mapItemses == null)
            {
                return;
            }

            int MapItemsesLength = mapItemses.Length;

            // Both arrays get one entry per layer; entries for null or hidden layers stay null.
            m_viewXY.m_aaDrawMapAreas = new MapItem[MapItemsesLength][];
            m_viewXY.m_aMapLines = new Line[MapItemsesLength][];
            City[][] cityVecs = new City[MapItemsesLength][];
            int nPopulationCategories = map.m_cityOptions.m_listPopulationCategories.Count;

            // One screen-point list for each population category, indexed like
            // m_listPopulationCategories, so markers can be drawn per category.
            List<PointFloat>[] cityPointFloatVecs = new List<PointFloat>[nPopulationCategories];
            for (int i = 0; i < nPopulationCategories; i++)
                cityPointFloatVecs[i] = new List<PointFloat>(200); /* we guess a city count of 200 */

            for (int mapIdx = 0; mapIdx < MapItemsesLength; mapIdx++)
            {
                // A layer is processed only if it returned items and its layer object is visible.
                if (mapItemses[mapIdx] != null &&
                    map.m_aLayers[mapIdx].m_bVisible)
                {
                    // Starts true for each layer and is passed by reference to the region pass and
                    // then to TestLines, where it decides whether line labels are measured again.
                    bool bDontDrawDueToOutsideVisibleMap = true;
                    int len = mapItemses[mapIdx].Length;

                    List<Region> regionVec = new List<Region>(len);
                    List<City> cityVec = new List<City>(len);
                    List<Line> lineVec = new List<Line>(len);

                    for (int mapItemIndex = 0; mapItemIndex < len; mapItemIndex++)
                    {
                        MapItem mapItem = mapItemses[mapIdx][mapItemIndex];

                        // Regions are turned into shapes immediately, while cities and lines are
                        // collected and handled after the item loop. Cities are collected only
                        // when the city type is not Off.
                        if (mapItem is Region)
                        {
                            this.CreateRegionShapes(mapIdx, map, axisYS, graphSegementTop, graphSegmentHeight, dMinimum,
                                dMaximum,
                                dYAxisMinimum, dYAxisMaximum, regionVec, ref bDontDrawDueToOutsideVisibleMap,
                                mapItem as Region);
                        }
                        else if (mapItem is City && CityOptions.CityType.Off != map.m_cityOptions.m_cityType)
                        {
                            cityVec.Add(mapItem as City);
                        }
                        else if (mapItem is Line)
                        {
                            lineVec.Add(mapItem as Line);
                        }
                    }

                    this.m_viewXY.m_aaDrawMapAreas[mapIdx] = regionVec.ToArray();
                    this.m_viewXY.m_aMapLines[mapIdx] = this.TestLines(mapIdx, map, axisYS, graphSegementTop, graphSegmentHeight, dMinimum, dMaximum,
                        dYAxisMinimum, dYAxisMaximum, lineVec, ref bDontDrawDueToOutsideVisibleMap);

                    // Cities are sorted, projected to pixels as one batch, and then labelled.
                    // cityPointVec[i] matches cityVec[i] because both come from the same sorted
                    // order.
                    if (CityOptions.CityType.Off != map.m_cityOptions.m_cityType && 0 < cityVec.Count)
                    {
                        int nCityCount = cityVec.Count;
                        // Sort cities by their population.
                        cityVec.Sort(map.CompareCitiesByPopulation);

                        PointFloat[] vecTempPointFloat = new PointFloat[nCityCount];
                        for (int i = 0; i < nCityCount; i++)
                            vecTempPointFloat[i] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointFloat(cityVec[i].Location);

                        var cityPointVec = this.m_viewXY.anapd(vecTempPointFloat,
                                                                 graphSegementTop, graphSegmentHeight,
                                                                 dMinimum,
                                                                 dMaximum, axisX, axisYS);

                        var popCategories = map.m_cityOptions.m_listPopulationCategories;

                        // For later updating the city point style data. (After rendering cities)
                        map.m_aCities = cityVec.ToArray();

                        for (int i = 0; i < nCityCount; i++)
                        {
                            var city = cityVec[i];
                            // For the Major type the loop ends at the first city below
                            // m_uiMajorCityPopulation instead of skipping it. Every city after it
                            // in sorted order is therefore left out too.
                            if (CityOptions.CityType.Major == map.m_cityOptions.m_cityType &&
                                city.m_uiPopulation <
                                map.m_cityOptions.m_uiMajorCityPopulation)
                                break;

                            MapItemTitle divStyle = null;
                            int j;
                            // Categories are searched from the last to the first, and the first
                            // one whose MinPopulation does not exceed the population wins. With
                            // minimums 0, 100000 and 1000000, a city of 250000 fails at index 2
                            // and matches at index 1. j keeps that index for the marker list
                            // below.
                            for (j = popCategories.Count - 1; 0 <= j; j--)
                            {
                                if (popCategories[j].MinPopulation <= city.Population)
                                {
                                    divStyle = popCategories[j].m_cityTitle;
                                    divStyle.SetSubNodeOwners(this.m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[j]);
                                    break;
                                }
                            }

                            // A city that matches no category, or whose category title is hidden,
                            // gets neither a label nor a marker.
                            if (null == divStyle ||
                                false == divStyle.m_bVisible)
                                continue;

                            float viewX = cityPointVec[i].X;
                            float viewY = cityPointVec[i].Y;

                            // Cities projected outside the inner graph rectangle are dropped.
                            if (viewX < m_viewXY.m_drawRoundGraphRectInside.Left || m_viewXY.m_drawRoundGraphRectInside.Right < viewX ||
                                viewY < m_viewXY.m_drawRoundGraphRectInside.Top || m_viewXY.m_drawRoundGraphRectInside.Bottom < viewY)
                                continue;

                            SharedFont textFormatting = divStyle.m_font;

                            BatchTextDrawItem mapItemTitle = new BatchTextDrawItem(city, divStyle, city.m_strName,
                                        new PointFloat(viewX, viewY).ToRenderingType(),
                                        textFormatting, divStyle.m_color,
                                        Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(),
                                        divStyle.m_dAngle,
                                        ref city.m_rectSize);
                            // Text is measured only when the city's m_bAnchorUpdate flag is set;
                            // otherwise the size from an earlier pass is reused. A drop shadow
                            // grows the box by the absolute shadow offsets: 40x12 text with offset
                            // (3, -2) becomes 43x14. A high-contrast shadow adds 2 pixels each
                            // way.
                            if (city.m_bAnchorUpdate)
                            {
                                city.m_bAnchorUpdate = false;
                                city.m_rectSize = this.amxcp.Invoke(mapItemTitle.m_strText, mapItemTitle.m_font);
                                if (divStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                {
                                    city.m_rectSize.Size = new SizeFloat(
                                        city.m_rectSize.Width + Math.Abs(divStyle.m_shadow.m_offset.m_iX),
                                        city.m_rectSize.Height + Math.Abs(divStyle.m_shadow.m_offset.m_iY)).ToRenderingType();
                                }
                                else if (divStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                {
                                    city.m_rectSize.Size = new SizeFloat(
                                        city.m_rectSize.Width + 2,
                                        city.m_rectSize.Height + 2).ToRenderingType();
                                }
                                mapItemTitle.m_rectFTextMeasured = city.m_rectSize;
                            }

                            // The box is centred horizontally on the city with its bottom edge on
                            // it. With the city at (100, 50) and a 40x14 box, the box starts at
                            // (80, 36).
                            city.m_rectSize.Location = new RenderingDefinitions.PointFloat(0, 0);

                            city.m_rectSize.Translate(viewX - city.m_rectSize.Width / 2,
                                                       viewY - city.m_rectSize.Height);

                            // Moving the text anchor up by half the box height puts it at the box
                            // centre: 50 - 7 = 43, the same as 36 + 7.
                            mapItemTitle.m_pnLocation.Y -= city.m_rectSize.Height / 2;

                            // All of these containers has related indices.
                            m_listMapItemNames.Add(mapItemTitle);
                            m_listMapItemNameRectangles.Add(city.m_rectSize);
                            this.m_listMapItemNameRectangleAngles.Add(0);
                            m_listMapItemNameShadows.Add(divStyle.m_shadow);
                            m_listMapItemNameRectangleLayers.Add(mapIdx);

                            // Marker positions are truncated to whole pixels and grouped by the
                            // category index found above.
                            cityPointFloatVecs[j].Add(new PointFloat((int)viewX, (int)viewY));

                            this.m_listMapItemTitles.Add(divStyle);
                        }
                        cityVecs[mapIdx] = cityVec.ToArray();
                    }
                }
            }

            // The per-category lists replace the map's marker locations even when they are empty,
            // and only categories with points get a shape draw data.
            if (CityOptions.CityType.Off != map.m_cityOptions.m_cityType)
            {
                m_viewXY.m_map.m_listCityShapeLocations = cityPointFloatVecs;

                for (int i = 0; i < nPopulationCategories; i++)
                {
                    PointShapeStyle pointStyle = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[i].m_pointStyle;

                    if (0 < cityPointFloatVecs[i].Count)
                    {
                        DrawData gPointList = null;
                        m_rd.MakeShapeListDrawData(ref gPointList, cityPointFloatVecs[i].ToArray().ToRenderingType(), ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(pointStyle), !m_viewXY.m_map.m_bMouseInteraction, false);
                        this.m_listCityShapeDrawData.Add(gPointList);
                    }
                }
            }

            // The client width and height are copied and written back after the stencil
            // invalidation, so whatever those calls do to them, they are unchanged when this
            // method returns.
            int savedCounterA = m_iClientSizeW;
            int savedCounterB = m_iClientSizeH;
            // Intensity grid and mesh series have their stencils invalidated because the map
            // content they may use as a stencil has just been rebuilt.
            if (m_viewXY.m_listIntensityGridSeries != null && m_viewXY.m_listIntensityGridSeries.Count > 0)
            {
                for (int count = m_viewXY.m_listIntensityGridSeries.Count, k = 0; k < count; k++)
                    m_viewXY.m_listIntensityGridSeries[k].InvalidateStencil();
            }
            if (m_viewXY.m_listIntensityMeshSeries != null && 0 < m_viewXY.m_listIntensityMeshSeries.Count)
            {
                for (int count = m_viewXY.m_listIntensityMeshSeries.Count, k = 0; k < count; k++)
                    m_viewXY.m_listIntensityMeshSeries[k].InvalidateStencil();
            }
            m_iClientSizeW = savedCounterA;
            m_iClientSizeH = savedCounterB;
        }

        /// <summary>
        /// Handles the lines of one layer. It returns null when there are no lines, for point
        /// layers, and when the layer's line draw style is Off. Otherwise it returns every line
        /// passed in, including lines that were not drawn. It appends label entries to the shared
        /// name lists and either rebuilds each line's draw data or pans its cached draw data.
        /// </summary>
        private Line[] TestLines(int iMapIndex, Map map, AxisY axisYS, float top, float height,
            double dMinimum, double dMaximum, double dYAxisMinimum, double dYAxisMaximum, List<Line> lineVec, ref bool bDontDrawDueToOutsideVisibleMap)
        {
            if (null == lineVec || 0 == lineVec.Count || map.m_aLayers[iMapIndex] is PointLayer)
                return null;
            LineLayer lineLayerSrc = map.m_aLayers[iMapIndex] as LineLayer;
            RegionLayer regionLayerSrc = map.m_aLayers[iMapIndex] as RegionLayer;

            AxisX axisX = map.m_axisX;
            double minXLocal = axisX.m_dMinimum;
            double maxXLocal = axisX.m_dMaximum;
            ViewAspectRatio aspectRatioSetting = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (lineLayerSrc.m_lineDrawStyle == Map.DrawStyle.Off) return null;

            // Draw data is rebuilt for every line while zooming, panning or resizing, under GDI
            // rendering, with AutoLatitude aspect, or when the map asks for a refresh. Otherwise
            // cached pixel data is reused and only shifted.
            bool bRecreate = this.m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming ||
                this.m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Panning ||
                m_viewXY.m_bResizing ||
                true == m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering ||
                this.m_bTriggerGDIRender ||
                aspectRatioSetting == ViewAspectRatio.AutoLatitude ||
                map.m_bRefreshDrawData;

            // Aspect ratio of the entire map, in the map's local min-max format.
            double aspectRatioY = (double) m_viewXY.m_drawRoundGraphRectInside.Width / (double)m_viewXY.m_drawRoundGraphRectInside.Height;
            double ratioRectSrc = (maxXLocal - minXLocal) / (axisYS.m_dMaximum - axisYS.m_dMinimum);
            double ratio = ratioRectSrc / aspectRatioY;
            float fLeft = (float)dMinimum;
            float fRight = (float)dMaximum;

            // fTop holds the Y maximum and fBottom the minimum, so the containment test below
            // reads bottom <= y <= top.
            float fTop = (float)dYAxisMaximum;
            float fBottom = (float)dYAxisMinimum;

            int nLineCount = lineVec.Count;

            for (int i = 0; i < nLineCount; i++)
            {
                Line line = lineVec[i];
                // A line is also rebuilt when it has no cached data or was partly outside last
                // time, because its cache then lacks the polylines that were skipped.
                bool bRecreateLine = bRecreate || null == line.m_drawData || line.m_bPartlyOutside;
                if (bRecreateLine)
                {
                    // Invalidate old pointset.
                    line.m_drawData = null;
                }

                bool bDontDrawLine;
                int nLen = line.m_polylines.Length;

                List<PointFloat[]> screenCoordVec = new List<PointFloat[]>(nLen);
                bDontDrawLine = false;

                // Each polyline is projected and labelled on its own. Projection happens only on a
                // rebuild; labels are produced on every call.
                for (int j = 0; j < nLen; j++)
                {
                    PointFloat[] pointFloatVec;
                    if (bRecreateLine)
                    {
                        pointFloatVec = line.m_polylines[j];
                        // On a rebuild a null or empty polyline is skipped completely, its label
                        // included.
                        if (pointFloatVec == null || pointFloatVec.Length < 1)
                            continue;

                        PointFloat screenPixelLocation = pointFloatVec[0];
                        // A polyline is kept if its first point is inside the visible axis
                        // rectangle or PolylineIntersectsRect reports a crossing. Otherwise the
                        // line is marked partly outside and that polyline gets no label.
                        if (fLeft <= screenPixelLocation.X && screenPixelLocation.X <= fRight &&
                            fBottom <= screenPixelLocation.Y && screenPixelLocation.Y <= fTop ||
                            PolylineIntersectsRect(pointFloatVec, screenPixelLocation, fLeft, fTop, fRight, fBottom))
                        {
                            PointFloat[] screenPixelLocations = m_viewXY.anapd(line.m_polylines[j],
                                                                           top, height, dMinimum, dMaximum,
                                                                           axisX, axisYS);
                            screenCoordVec.Add(screenPixelLocations);
                        }
                        else
                        {
                            bDontDrawLine = true;
                            continue;
                        }
                    }

                    SharedFont textFormatting = null;
                    ColorRD textColor = ColorRD.Black;
                    MapItemTitle nameStyle = null;
                    bool bNameVisible = true;
                    // Only Other, River and Road layers have name styles; for any other layer type
                    // the label step is skipped.
                    if (lineLayerSrc.m_layerType == MapLayer.LayerType.Other)
                        nameStyle = map.m_otherOptions.m_itemNameTextStyle;
                    else if (lineLayerSrc.m_layerType == MapLayer.LayerType.River)
                        nameStyle = map.m_riverOptions.m_itemNameTextStyle;
                    else if (lineLayerSrc.m_layerType == MapLayer.LayerType.Road)
                        nameStyle = map.m_roadOptions.m_itemNameTextStyle;
                    else
                        continue;

                    if (null != nameStyle)
                    {
                        bNameVisible = nameStyle.m_bVisible;
                        textFormatting = nameStyle.m_font;
                        textColor = nameStyle.m_color;
                    }

                    if (bNameVisible && line.Name != null && 0 < line.Name.Length)
                    {
                        // The label anchor is projected like the polyline and truncated to whole
                        // pixels.
                        PointFloat[] namePoints = new PointFloat[] { line.m_polylineLabelPoints[j] };
                        PointFloat namePoint = m_viewXY.anapd(namePoints, top, height, dMinimum, dMaximum, axisX, axisYS)[0];
                        namePoint.X = (int)namePoint.X;
                        namePoint.Y = (int)namePoint.Y;
                        // The value from m_polylineLengths is used as an angle in degrees. Zero
                        // and exact odd multiples of 90 are left as they are, since their tangent
                        // cannot be scaled. Any other angle has its tangent multiplied by ratio:
                        // 45 degrees with ratio 0.5 gives atan(0.5), about 26.57 degrees.
                        double dAngle = line.m_polylineLengths[j];
                        if (dAngle > 0 && dAngle % 180 != 90 || dAngle < 0 && dAngle % -180 != -90)
                        {
                            dAngle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(dAngle)) * ratio));
                            // With a reversed Y axis, atan2(-sin, cos) negates the angle, so 26.57
                            // becomes -26.57 to follow the flipped axis.
                            if (map.m_axisY.m_bReversed)
                            {
                                double dRadians = MathRoutines.DegreesAsRadians(dAngle);
                                double dCos = Math.Cos(dRadians);
                                dAngle = MathRoutines.RadiansAsDegrees(Math.Atan2(-Math.Sin(dRadians), dCos));
                            }
                        }

                        BatchTextDrawItem mapItemTitle = new BatchTextDrawItem(line, null, line.m_strName, namePoint.ToRenderingType(),
                                    textFormatting, textColor,
                                    Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(),
                                    dAngle,
                                    ref line.m_boundingRect);
                        // Labels are measured again when the layer flag is set or the line's data
                        // changed. The line's flag is then cleared, and the next call reuses the
                        // stored size.
                        bDontDrawDueToOutsideVisibleMap = bDontDrawDueToOutsideVisibleMap | line.m_dataChanged;
                        if (bDontDrawDueToOutsideVisibleMap)
                        {
                            line.m_dataChanged = false;
                            line.m_boundingRect = this.amxcp.Invoke(mapItemTitle.m_strText, mapItemTitle.m_font);
                            mapItemTitle.m_rectFTextMeasured = line.m_boundingRect;
                        }

                        // The box is centred on the anchor and truncated to whole pixels: a 60x10
                        // box at (200, 120) starts at (170, 115).
                        line.m_boundingRect.Location = new RenderingDefinitions.PointFloat(0, 0);
                        line.m_boundingRect.Translate((int)(namePoint.X - line.m_boundingRect.Width / 2),
                                                   (int)(namePoint.Y - line.m_boundingRect.Height / 2));

                        // Line labels append to the same indexed lists as city labels, with their
                        // computed angle and the layer index.
                        m_listMapItemNames.Add(mapItemTitle);
                        m_listMapItemNameRectangles.Add(line.m_boundingRect);
                        m_listMapItemNameRectangleAngles.Add(dAngle);
                        m_listMapItemNameShadows.Add(nameStyle.m_shadow);
                        m_listMapItemNameRectangleLayers.Add(iMapIndex);
                    }
                }
                // Stored so the next call rebuilds this line when any of its polylines was
                // skipped.
                line.m_bPartlyOutside = bDontDrawLine;
                // New draw data gets one entry per projected polyline, so it can have fewer
                // entries than the line has polylines.
                if (bRecreateLine && 0 < screenCoordVec.Count)
                {
                    // There could be more than 1 coord.
                    line.m_drawData = new DrawData[screenCoordVec.Count];

                    LineStyle lineStyle = null;

                    float autoLineWidth;
                    float lineWidthSave;
                    float dFin;

                    // The layer type and a DrawStyle of Options select a map-wide style;
                    // Individual, checked below, replaces it with the line's own style.
                    switch (lineLayerSrc.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (regionLayerSrc.m_lineDrawStyle ==
                                Map.DrawStyle.Options)
                                lineStyle = map.m_lakeOptions.m_lineStyle;
                            break;

                        case MapLayer.LayerType.Land:
                            if (regionLayerSrc.m_lineDrawStyle ==
                                Map.DrawStyle.Options)
                                lineStyle = map.m_landOptions.m_lineStyle;
                            break;

                        case MapLayer.LayerType.River:
                            if (lineLayerSrc.m_lineDrawStyle ==
                                Map.DrawStyle.Options)
                                lineStyle = map.m_riverOptions.m_lineStyle;
                            break;

                        case MapLayer.LayerType.Road:
                            if (lineLayerSrc.m_lineDrawStyle ==
                                Map.DrawStyle.Options)
                                lineStyle = map.m_roadOptions.m_lineStyle;
                            break;

                        case MapLayer.LayerType.Other:
                            if (null != lineLayerSrc &&
                                lineLayerSrc.m_lineDrawStyle ==
                                Map.DrawStyle.Options)
                                lineStyle = map.m_otherOptions.m_lineStyle;
                            else if (null != regionLayerSrc &&
                                     regionLayerSrc.m_lineDrawStyle ==
                                     Map.DrawStyle.Options)
                                lineStyle = map.m_otherOptions.m_lineStyle;
                            break;

                        default:
                            continue;
                    }

                    // Without auto adjust the width factor is the layer's coefficient. With it,
                    // the factor is 18 divided by the larger axis span, clamped to 0.5..10. A span
                    // of 36 gives exactly 0.5 and a span of 3 gives 6.
                    autoLineWidth = (float)lineLayerSrc.m_dLineWidthCoeff;

                    if (lineLayerSrc.m_bAutoAdjustLineWidth)
                    {
                        double diff = dMaximum - dMinimum;
                        if (diff < dYAxisMaximum - dYAxisMinimum)
                            diff = dYAxisMaximum - dYAxisMinimum;

                        autoLineWidth = 18F / (float)diff;
                        if (autoLineWidth < 0.5F)
                            autoLineWidth = 0.5F;
                        else if (10F < autoLineWidth)
                            autoLineWidth = 10F;
                    }

                    if (lineLayerSrc.m_lineDrawStyle ==
                        Map.DrawStyle.Individual)
                        lineStyle = line.m_lineStyle;

                    // The width used is the line's own width times the factor, or the factor alone
                    // when that product is zero, capped at 10. Width 2 with factor 6 gives 12,
                    // which is capped to 10.
                    lineWidthSave = (float)lineStyle.m_dWidth;
                    dFin = (float)(line.m_lineStyle.m_dWidth * autoLineWidth);
                    if (0 == dFin) dFin = autoLineWidth;
                    if (10F < dFin)
                        dFin = 10F;
                    // lineStyle can be an options object shared by every line of the layer. Its
                    // width is changed only while this line's draw data is built and restored
                    // afterwards, so scaling does not compound from line to line.
                    lineStyle.m_dWidth = dFin;

                    int screenCoordCount = screenCoordVec.Count; // Reuse
                    for (int j = 0; j < screenCoordCount; j++)
                    {
                        line.m_drawData[j] = m_rd.MakeLineDrawData(
                            screenCoordVec[j].ToRenderingType(), false,
                            (float)lineStyle.m_dWidth,
                            ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle.m_enumPattern),
                            lineStyle.m_iPatternScale,
                            (ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                            lineStyle.m_color.ToArgb(),
                            lineStyle.m_enumJointMitering,
                            true,
                            false);
                    }

                    lineStyle.m_dWidth = lineWidthSave;
                }
                else
                {
                    // A line that is not rebuilt keeps its cached pixel data, shifted by the map's
                    // pan amounts.
                    if (null != line.m_drawData)
                    {
                        this.deleteMapRec(line.m_drawData, map.m_iPanningAmountX, map.m_iPanningAmountY);
                    }
                }
            }

            return lineVec.ToArray();
        }

        // deleteMapRec: the line pass above and the region pass in LanneRen.MapRendering shift a layer's cached draw data with it by the
        // map's panning amount.
        private void deleteMapRec(DrawData[] renderables, float dX, float dY)
        {
            // Returns without change when there is nothing to shift or no renderer, and null
            // entries in the array are skipped.
            if (renderables == null || m_rd == null)
            {
                return;
            }
            for (var index = 0; index < renderables.Length; index++)
            {
                if (renderables[index] != null)
                    m_rd.PanDrawData(renderables[index], dX, dY);
            }
        }
        #endregion
    }
}
