/*
 * Renders three parts of the XY view for the chart control: polygon series titles, line
 * collections, and map draw data. DrawPolygonSeriesTitle clips to the series' Y segment when
 * limiting is on, draws the title box, then sends the shadow copies and the main text in one batch
 * and registers them with the auto label locator. DrawLineCollections runs once per X axis, sweep
 * page and front/behind pass, rebuilding dirty draw data and clipping through the stencil buffer
 * when clip areas exist. RefreshMap rebuilds region, line, city label and city shape data only
 * while the map dirty flag is set, and CheckMapDDFreeingStatus carries out a map free request that
 * was recorded earlier.
 */
using AntiAliasing = ElvaRo.WPF.BindableCharting.LineAntialias; // LineStyle.m_enumAntiAliasing's type
using System;
using System.Collections.Generic;
using System.Security;

using System.Linq;


using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Annotations;

using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common;
using static ElvaRo.WPF.BindableCharting.Views.View2D; // nested ZoomPanState2D

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    /// <seealso cref="SeriesCollection" />
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Method draws Polygon series title
        /// </summary>
        /// <param name="clipRect"></param>
        /// <param name="btdiText"></param>
        private void DrawPolygonSeriesTitle(RectangleRD clipRect, BatchTextDrawItem btdiText)
        {
            // Capacity 9 covers the largest batch built here: eight HighContrast outline copies
            // plus the main text.
            var batch = new List<BatchTextDrawItem>(9);
            // The result is used without a null check (series.m_title right below), so callers
            // must pass an item whose related object is a PolygonSeries.
            var series = btdiText.m_objectRelated as PolygonSeries;
            var loc = btdiText.m_pnLocation;
            var title = series.m_title;
            var vAlign = btdiText.m_enumVerticalAlign;
            var hAlign = btdiText.m_enumHorizontalAlign;
            var rectangleRD = title.m_rectDraw;
            var offsetXFloat = loc.X;
            var offsetYFloat = loc.Y;
            // Captured so the limited clip set below can be undone once the batch is drawn.
            var origClipRect = m_rd.GetClipRect();

            // With stack-segment limiting, only the vertical extent changes: X and width come from
            // clipRect, top and height from the Y axis graph segment. Without an axis, the
            // fallback is the space between the view margins, e.g. client height 600 with margins
            // 40 and 30 gives top 40 and height 530.
            if (series.m_bLimitYToStackSegment)
            {
                RectangleRD limitClipRect = new RectangleRD();
                float segmentTop = m_viewXY.m_iMarginTop;
                float segmentHeight = m_iClientSizeH - segmentTop - m_viewXY.m_iMarginBottom;
                if (series.m_axisY != null)
                {
                    series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                }
                limitClipRect.X = clipRect.X;
                limitClipRect.Y = (float)segmentTop;
                limitClipRect.Width = clipRect.Width;
                limitClipRect.Height = (float)segmentHeight;

                m_rd.SetClipRect(limitClipRect);
            }
            else
            {
                m_rd.SetClipRect(clipRect);
            }

            // The background and border are drawn before the text batch so the text lands on top;
            // this call receives clipRect itself, not the limited rectangle.
            DrawRectFillRotatedBordered(rectangleRD, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), title.m_fill, false, clipRect,
                           title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth,
                           title.m_border.m_color1, title.m_border.m_color2, false);


            var font = title.m_font;

            // shadow:
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // A drop shadow is a single copy shifted by the shadow offset in the shadow color,
                // queued before the main text so it ends up underneath.
                var offset = new PointFloat(offsetXFloat + title.m_shadow.m_offset.m_iX, offsetYFloat + title.m_shadow.m_offset.m_iY);
                var rect = new RectangleRD();
                batch.Add(new BatchTextDrawItem(series, title, title.m_strTitleText, offset.ToRenderingType(), font, title.m_shadow.m_color, hAlign, vAlign, title.m_dAngle, ref rect));
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                var rect = new RectangleRD();
                // The two tables pair up into the eight one-pixel neighbours of the anchor, e.g.
                // i=0 gives (+1,-1) and i=3 gives (0,+1). The copies drawn in the contrast color
                // therefore form an outline around the main text.
                int[] xOffsets = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] yOffsets = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int i = 0; i < 8; ++i)
                {
                    var offset = new PointFloat(offsetXFloat + xOffsets[i], offsetYFloat + yOffsets[i]);
                    batch.Add(new BatchTextDrawItem(series, title, title.m_strTitleText, offset.ToRenderingType(), font, title.m_shadow.m_contrastColor, hAlign, vAlign, title.m_dAngle, ref rect));
                }
            }

            // Only the main item is recolored for mouse highlight; shadow and outline copies keep
            // their own colors.
            if ((m_viewXY.m_mousedObject.Item == title) &&
                (title.m_mouseHighlight != Highlight.Off))
            {
                btdiText.m_color = MouseTitleHighlightColor(title);
            }

            // The main text is appended last so that, in the single batched draw, it is painted
            // over all its shadow copies.
            batch.Add(btdiText);
            m_rd.DrawRotatedStringBatch(batch, false);



            // Only the limited branch restores the earlier clip; in the other branch clipRect
            // stays set on the renderer after returning.
            if (series.m_bLimitYToStackSegment)
            {
                m_rd.SetClipRect(origClipRect);
            }
            //PolygonSeriesTitles are drawn after PolygonSeries themselves so also 
            //AutoLabelLocator.m_listOfNonMovableTitle.Clear() (by cleanup) has been called before this so it is safe to use it
            m_viewXY.m_autoLabelLocator.AddNonMovableTitle(batch);
        }

        /// <summary>
        /// Draws the visible line collections whose m_bBehind matches behind and whose X axis is
        /// axisX, for sweep page 0 or 1. xMinimum and xMaximum are used both to rebuild draw data
        /// and to cull collections whose statistics fall outside that range.
        /// </summary>
        private void DrawLineCollections(ElvaRo.WPF.BindableCharting.Axes.AxisX axisX,
                    double xMinimum, double xMaximum, int sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD clipRect,
                    bool behind, bool hasOverlappingScaleBreak)
        {
            // A null or empty collection list means there is nothing to draw.
            var listCount = m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0;
            if (listCount < 1)
            {
                return;
            }
            // Set only by the before-rendering event. Once true it stays true for the rest of the
            // loop, so every later collection in this call is skipped as well.
            bool skipThisAxisX = false;
            // A copy of the caller's clip, so each collection starts from the same rectangle even
            // though clipRect is reassigned per collection.
            RectangleRD origClipRect = new RectangleRD(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);

            // Layered is the default when no axis layout exists; stack-segment clipping below
            // applies only to Stacked and Segmented layouts.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (int j = 0; j < listCount; ++j)
            {
                var lineCollections = m_viewXY.m_listLineCollections[j];
                if (lineCollections == null || lineCollections.m_bBehind != behind)
                {
                    continue;
                }
                if (!lineCollections.m_bVisible)
                {
                    continue;
                }
                lineCollections.SetSubNodeOwners(m_viewXY);

                // A negative axis index means unassigned and skips the collection silently, while
                // a non-negative but invalid one throws below and aborts the whole draw.
                if ((lineCollections.m_iAssignXAxisIndex < 0) || (lineCollections.m_iAssignYAxisIndex < 0))
                {
                    continue;
                }

                if (!m_viewXY.CheckAndUpdateSeriesXAxis(lineCollections))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for LineCollection in when trying to draw.");
                }

                if (!m_viewXY.CheckAndUpdateSeriesYAxis(lineCollections))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for LineCollection in when trying to draw.");
                }

                // Owners are set a second time when the axis references are still null after the
                // index checks.
                if (lineCollections.m_axisX == null || lineCollections.m_axisY == null)
                {
                    lineCollections.SetSubNodeOwners(m_viewXY);
                }

                if (lineCollections.m_axisX != axisX) // draw only those lineCollections that are already assigned with current axisX
                {
                    continue;
                }

                if (skipThisAxisX)
                {
                    continue;
                }

                ElvaRo.WPF.BindableCharting.Axes.AxisY axisY = lineCollections.m_axisY;
                if (axisY == null)
                {
                    continue;
                }
                // The event handler may set skipThisAxisX, which ends drawing of this and every
                // later collection in the loop.
                lineCollections.RaiseBeforeSeriesRenderingEvent(ref skipThisAxisX);
                if (skipThisAxisX)
                {
                    continue;
                }
                clipRect = origClipRect; //It is necessary here because before event getting changed this clip can too

                float segmentTop, segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                // Example: a segment with top 100 and height 200, inside an original clip at Y 50
                // with height 400, narrows the clip to Y 100 with height 200. The intersection
                // keeps the result within the original clip.
                if (lineCollections.m_bLimitYToStackSegment)
                {
                    if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
                    {
                        clipRect = new RectangleRD(origClipRect.Left, segmentTop, origClipRect.Width, segmentHeight);
                        clipRect.Intersect(origClipRect);
                    }
                }
                m_rd.SetClipRect(clipRect);

                // Blink highlighting frees this page's draw data and counts one more active effect
                // on every pass. m_bIsDrawnHighlighted records which state this pass drew with.
                if (lineCollections.IsHighlighted())
                {
                    if (lineCollections.m_mouseHighlight == Highlight.Blink)
                    {
                        lineCollections.FreeDrawData(sweepPageIndex);
                        ++m_iActiveEffectCount;
                    }
                    lineCollections.m_bIsDrawnHighlighted = true;
                }
                else
                {
                    lineCollections.m_bIsDrawnHighlighted = false;
                }

                // With an overlapping scale break on page 0, draw data is rebuilt whenever the X
                // axis has a non-negative visible range index, whatever the dirty flag says.
                bool rebuildDD = false;
                if (hasOverlappingScaleBreak && sweepPageIndex == 0 &&
                    0 <= axisX.m_iVisibleRangeIndex0) // use DD0 if there is new DD0 coming or we should draw from the scaleBreak
                {
                    rebuildDD = true;
                }

                // produce new DrawData if necessary
                if (sweepPageIndex == 0 && lineCollections.m_bDrawDataDirty0 || rebuildDD)
                {
                    // && binds tighter than ||, so the condition reads: (page 0 and dirty0) or
                    // rebuildDD.
                    lineCollections.RebuildDrawData(xMinimum, xMaximum, sweepPageIndex);
                }
                else if (sweepPageIndex == 1 && lineCollections.m_bDrawDataDirty1)
                {
                    lineCollections.RebuildDrawData(xMinimum, xMaximum, sweepPageIndex);
                }

                // Culling uses the statistics only when they are valid. Example: VisibleXMax 10
                // with xMinimum 20 skips the collection. The Y test applies only with
                // stack-segment limiting.
                if (lineCollections.m_stat.StatDataValid)
                {
                    if (lineCollections.m_stat.VisibleXMax < xMinimum
                    || lineCollections.m_stat.VisibleXMin > xMaximum
                    || (lineCollections.m_bLimitYToStackSegment &&
                        (lineCollections.m_stat.VisibleYMax < axisY.m_dMinimum
                        || lineCollections.m_stat.VisibleYMin > axisY.m_dMaximum)))
                    {
                        continue;
                    }
                }

                // Stays null when no suitable draw data exists, and the collection is then
                // skipped.
                ElvaRo.RenderingEngine.DrawData ddList = null;
                if (sweepPageIndex == 0)
                {
                    if (lineCollections.m_ddLines0 != null)
                    {
                        // Page 0 holds a list of paged draw data. With an overlapping scale break,
                        // the first entry whose range contains the active axis range is taken;
                        // otherwise the first entry. Only its ListDrawData[0] is drawn.
                        foreach (PagedDrawData drawData in lineCollections.m_ddLines0)
                        {
                            if (hasOverlappingScaleBreak && !drawData.Contains(lineCollections.m_axisX.m_activeAxisRange))
                            {
                                continue;
                            }
                            ddList = drawData.ListDrawData[0];
                            break;
                        }
                    }
                }
                else if (sweepPageIndex == 1)
                {
                    if (lineCollections.m_ddLines1 != null)
                    {
                        // Page 1 keeps a single draw data object, used as is.
                        ddList = lineCollections.m_ddLines1;
                    }
                }

                if (ddList == null)
                {
                    continue;
                }
                // draw lineCollection

                m_rd.EnableAntiAlias(lineCollections.m_lineStyle.m_enumAntiAliasing != AntiAliasing.None);

                // The stencil steps must run in this order: clear, mark the chart fill area, erase
                // the clip areas, then draw only where the mark remains. The clip-area draw data
                // is temporary and disposed right after it is used.
                if (lineCollections.m_aClipAreas != null)
                {
                    // prepare stencil buffer: clear stencil
                    m_rd.ClearStencil(m_colorStencilClear);

                    // fill the viewRectangle into stencil
                    m_rd.DrawDataAsStencil(m_ddFillChartStencil);

                    // remove the outside of the clip area
                    DrawData ddClipArea = this.MakeClipAreasDrawData(lineCollections, xMinimum, xMaximum, segmentTop, segmentHeight);
                    m_rd.ClearDataFromStencil(ddClipArea);
                    DrawData.Dispose(ddClipArea);
                }
                else
                {
                    lineCollections.m_aCombinedClipAreas = null; // it may be not null if last call we get clip areaas and now we do not have any byt draw data is not dirty
                }

                // DRAW!
                m_rd.DrawWithDrawData(ddList);

                // The stencil is only active when clip areas were applied above, so it is disabled
                // only in that case, after drawing.
                if (lineCollections.m_aClipAreas != null)
                {
                    m_rd.DisableStencil();
                }
            }
        }

        /// <summary>
        /// Performs a deferred free: when the map's free-all flag is set, the actual release
        /// happens here and the flag is cleared, so each request is handled once. Without a view,
        /// the map is only marked dirty so a later refresh rebuilds it.
        /// </summary>
        private void CheckMapDDFreeingStatus()
        {
            if (m_viewXY == null) // before MoveAndSizeChanged has been called
            {
                m_bMapDataDirty = true;
                return;
            }
            var map = m_viewXY.m_map;
            if (map != null)
            {
                if (map.m_bFreeAllDrawDataCalled)
                {
                    map.FreeDrawDataActual();
                    map.m_bFreeAllDrawDataCalled = false;
                }
            }
        }

        /// <summary>
        /// If the Chart or the Axes are changed in Size the Map DrawingData needs to be resized.
        /// </summary>
        private void RefreshMap()
        {
            if (m_viewXY == null) // before MoveAndSizeChanged has been called
            {
                m_bMapDataDirty = true;
                return;
            }
            // Owners are updated even when the checks below end the refresh without rebuilding
            // anything.
            var map = m_viewXY.m_map;
            if (map != null)
            {
                map.SetSubNodeOwners(m_viewXY);
            }
            // A rebuild happens only with a map whose type isn't Off and with the dirty flag set.
            if (map == null || map.m_mapType == Map.MapType.Off || m_bMapDataDirty == false)
            {
                return;
            }

            // The six m_listMapItemName* and title lists are filled in parallel below, one entry
            // per labelled city, so all of them are emptied together along with the city shape
            // draw data.
            m_viewXY.m_aaDrawMapAreas = null;
            map.m_mouseOverMapItem = null;
            m_listMapItemNames.DisposeAllAndClear();
            m_listMapItemNameRectangles.Clear();
            m_listMapItemNameRectangleAngles.Clear();
            m_listMapItemNameShadows.DisposeAllAndClear();
            m_listMapItemNameRectangleLayers.Clear();
            m_listCityShapeDrawData.DisposeAllAndClear();
            m_listMapItemTitles.Clear();

            var xAxesCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            var yAxesCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            // With no axes, or a map axis index at or beyond the axis count, the refresh stops
            // here and leaves the map empty after the clearing above.
            if (xAxesCount <= 0 || yAxesCount <= 0 || xAxesCount <= map.m_iXAxisIndex || yAxesCount <= map.m_iYAxisIndex)
            {
                return;
            }

            map.m_xAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[map.m_iXAxisIndex] : null;
            map.m_yAxis = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[map.m_iYAxisIndex] : null;
            var yAxis = map.m_yAxis;
            float graphSegmentTop, graphSegmentHeight;
            yAxis.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

            // During panning the map is not read again; the data is rebuilt from what was already
            // read.
            if (m_viewXY.ZoomPanState != ZoomPanState2D.Panning)
            {
                map.Read(true);
            }

            // A non-negative value is a live texture handle. It is passed by ref so DisposeTexture
            // can update the stored field.
            if (0 <= map.m_surfaceGeometry)
            {
                this.DisposeTexture(ref map.m_surfaceGeometry);
            }

            // Visible longitude comes from the X axis range and visible latitude from the Y axis
            // range.
            map.m_dMaxVisibleLongitude = map.m_xAxis.m_dMaximum;
            map.m_dMinVisibleLongitude = map.m_xAxis.m_dMinimum;
            map.m_dMinVisibleLatitude = yAxis.m_dMinimum;
            map.m_dMaxVisibleLatitude = yAxis.m_dMaximum;

            var xAxis = map.m_xAxis;
            double xMinimum = xAxis.m_dMinimum;
            double xMaximum = xAxis.m_dMaximum;
            double yMinimum = yAxis.m_dMinimum;
            double yMaximum = yAxis.m_dMaximum;

            // A null result means nothing is visible; m_aaDrawMapAreas stays null from the
            // clearing above.
            MapItem[][] mapItemsOfLayers = map.GetVisibleMapItems();
            if (mapItemsOfLayers == null)
            {
                return;
            }
            var layersLength = mapItemsOfLayers.Length;
            // Both arrays have one slot per layer; slots for null or hidden layers stay null.
            m_viewXY.m_aaDrawMapAreas = new MapItem[layersLength][];
            m_viewXY.m_aaLines = new Line[layersLength][];

            // One location list per population category, shared by all layers, so city shapes of a
            // category are built once for the whole map.
            var popCatCount = map.m_cityOptions.m_listPopulationCategories.Count;
            var listPCcityLocationsOfLayers = new List<PointFloat>[popCatCount];
            for (int catI = 0; catI < popCatCount; ++catI)
            {
                listPCcityLocationsOfLayers[catI] = new List<PointFloat>(200);
            }

            for (int layerI = 0; layerI < layersLength; ++layerI)
            {
                if (mapItemsOfLayers[layerI] == null)
                {
                    continue;
                }

                // map.m_aLayers is indexed in step with the layers returned by GetVisibleMapItems.
                if (!map.m_aLayers[layerI].m_bVisible)
                {
                    continue;
                }

                // useAnimations is passed by ref through the region and line helpers for this
                // layer.
                bool useAnimations = true;
                int nOfMapItemsInLayer = mapItemsOfLayers[layerI].Length;
                var listRegions = new List<Region>(nOfMapItemsInLayer);
                var listCities = new List<City>(nOfMapItemsInLayer);
                var listLines = new List<Line>(nOfMapItemsInLayer);

                for (int mapItemI = 0; mapItemI < nOfMapItemsInLayer; ++mapItemI)
                {
                    var mapItem = mapItemsOfLayers[layerI][mapItemI];
                    // Regions are handled at once, one by one. Cities are only collected, and only
                    // when cities are enabled. Lines are collected and processed together after
                    // the loop.
                    if (mapItem is Region)
                    {
                        RefreshRegionDrawData(layerI, map, yAxis, graphSegmentTop, graphSegmentHeight, xMinimum, xMaximum, yMinimum, yMaximum, listRegions, ref useAnimations, mapItem as Region);
                    }
                    else if (mapItem is City && map.m_cityOptions.m_cityType != CityOptions.CityType.NoCities)
                    {
                        listCities.Add(mapItem as City);
                    }
                    else if (mapItem is Line)
                    {
                        listLines.Add(mapItem as Line);
                    }
                }

                m_viewXY.m_aaDrawMapAreas[layerI] = listRegions.ToArray();
                // Line draw data for the layer is built from all of its collected lines after
                // every region has been handled.
                m_viewXY.m_aaLines[layerI] = RefreshMapLineDrawData(layerI, map, yAxis, graphSegmentTop, graphSegmentHeight, xMinimum,
                                xMaximum, yMinimum, yMaximum, listLines, ref useAnimations);

                // CITIES

                if ((map.m_cityOptions.m_cityType != CityOptions.CityType.NoCities) && (0 < listCities.Count))
                {
                    // cities are sorted by Population and the Population Categories are constructed to match that order
                    int nOfMapItemsInVisibleLayer = listCities.Count;
                    listCities.Sort(map.CompareCity);

                    // Make city locations in a float array. (We use floats because ValuesToCoords return a floats array.) 
                    PointFloat[] aLocations = new PointFloat[nOfMapItemsInVisibleLayer];
                    for (int cityI = 0; cityI < nOfMapItemsInVisibleLayer; ++cityI)
                    {
                        aLocations[cityI] = listCities[cityI].Location.ToPointFloat();
                    }
                    // All locations are converted in one call; the result is indexed the same way
                    // as the sorted listCities.
                    var aGraphCoordinates = m_viewXY.ValuesToCoordsNonDPI(aLocations, graphSegmentTop, graphSegmentHeight, xMinimum, xMaximum, xAxis, yAxis);

                    #region Draw Cities
                    // cities are drawn in order (reverse)
                    var listOfPopulationCategories = map.m_cityOptions.m_listPopulationCategories;
                    // The stored array holds every sorted city of the layer, including those
                    // skipped below.
                    map.m_aDrawnCities = listCities.ToArray();
                    for (int cityI = 0; cityI < nOfMapItemsInVisibleLayer; ++cityI)
                    {
                        var map_item = listCities[cityI];

                        // This uses break, not continue, so it relies on the sort putting every
                        // city at or above the major threshold first; everything after the first
                        // smaller city is left out.
                        if (map.m_cityOptions.m_cityType == CityOptions.CityType.Major &&
                            map_item.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                        {
                            break;
                        }

                        MapItemTitle mapItemTitle = null;
                        // Scans from the last category down and takes the first whose
                        // MinPopulation the city reaches. With categories ordered 0, 100000,
                        // 1000000, a city of 250000 gets catI 1.
                        int catI = listOfPopulationCategories.Count - 1;
                        for (; catI >= 0; --catI)
                        {
                            if (listOfPopulationCategories[catI].MinPopulation <= map_item.Population)
                            {
                                mapItemTitle = listOfPopulationCategories[catI].m_cityTitle;
                                mapItemTitle.SetSubNodeOwners(map.m_cityOptions.m_listPopulationCategories[catI]);
                                break;
                            }
                        }
                        // When no category matches, catI ends at -1, but this continue runs first,
                        // so catI is never used as an index at -1.
                        if (mapItemTitle == null || !mapItemTitle.m_bVisible)
                        {
                            continue;
                        }

                        // If the city is over the Area selection, don't draw it.
                        float xF = aGraphCoordinates[cityI].X;
                        float yF = aGraphCoordinates[cityI].Y;
                        // Cities whose point falls outside the inner rounded graph rectangle get
                        // neither a label nor a shape.
                        var outsideChart = m_viewXY.m_drawRoundGraphRectInside;
                        if ((xF < outsideChart.Left) ||
                        (outsideChart.Right < xF) ||
                        (yF < outsideChart.Top) ||
                        (outsideChart.Bottom < yF))
                        {
                            continue;
                        }

                        // GET THE NAME
                        var cityName = map_item.m_strName;
                        // PREPARE NAME FOR DRAW
                        var font = mapItemTitle.m_font;

                        var b = new BatchTextDrawItem(map_item, mapItemTitle, cityName, (new PointFloat(xF, yF)).ToRenderingType(), font, mapItemTitle.m_color, Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), mapItemTitle.m_dAngle, ref map_item.m_rectText);
                        // The text is measured only when the cached rectangle is invalidated, then
                        // enlarged for its shadow. A drop offset of (3,-2) turns 40x12 into 43x14;
                        // HighContrast adds 2, one pixel on each side.
                        if (map_item.m_bInvalidateNameTextRectangle)
                        {
                            map_item.m_bInvalidateNameTextRectangle = false;
                            map_item.m_rectText = m_measureString(b.m_strText, b.m_font);
                            if (mapItemTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
                            {
                                map_item.m_rectText.Size = (new SizeFloat(map_item.m_rectText.Width + Math.Abs(mapItemTitle.m_shadow.m_offset.m_iX), map_item.m_rectText.Height + Math.Abs(mapItemTitle.m_shadow.m_offset.m_iY))).ToRenderingType();
                            }
                            else if (mapItemTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
                            {
                                map_item.m_rectText.Size = (new SizeFloat(map_item.m_rectText.Width + 2, map_item.m_rectText.Height + 2)).ToRenderingType();
                            }
                            b.m_rectFTextMeasured = map_item.m_rectText;
                        }
                        // The cached rectangle is placed with its bottom at the city point and
                        // centered horizontally. Example: 40x12 at (100,50) gives X 80, Y 38.
                        map_item.m_rectText.Location = (new PointFloat(0, 0)).ToRenderingType();
                        map_item.m_rectText.Translate(xF - map_item.m_rectText.Width / 2, yF - map_item.m_rectText.Height);
                        // The text anchor moves up by half the height so the centered text sits in
                        // the middle of that rectangle, e.g. from Y 50 to 44.
                        b.m_pnLocation.Y -= map_item.m_rectText.Height / 2;

                        // These six appends keep one shared index per city label across the lists;
                        // the angle is always 0.
                        m_listMapItemNames.Add(b);
                        m_listMapItemNameRectangles.Add(map_item.m_rectText);
                        m_listMapItemNameRectangleAngles.Add(0);
                        m_listMapItemNameShadows.Add(mapItemTitle.m_shadow);
                        m_listMapItemNameRectangleLayers.Add(layerI);
                        // Shape locations are truncated to whole pixels and grouped by the
                        // category found above.
                        listPCcityLocationsOfLayers[catI].Add(new PointFloat((int)xF, (int)yF));
                        m_listMapItemTitles.Add(mapItemTitle);
                    }
                    #endregion Draw Cities
                }
            }

            if (map.m_cityOptions.m_cityType != CityOptions.CityType.NoCities)
            {
                // Stored even when some category lists are empty.
                map.m_listCityShapeLocations = listPCcityLocationsOfLayers;

                for (int catI = 0; catI < popCatCount; ++catI)
                {
                    PointShapeStyle pointShape = map.m_cityOptions.m_listPopulationCategories[catI].m_pointStyle;
                    // Empty categories get no draw data, so an index in m_listCityShapeDrawData
                    // can differ from the category index.
                    if (0 < listPCcityLocationsOfLayers[catI].Count)
                    {
                        DrawData ddCities = null;
                        m_rd.MakeShapeListDrawData(ref ddCities, listPCcityLocationsOfLayers[catI].ToRenderingType(), pointShape.ToPointShapeData(), !map.m_bMouseInteraction, false);
                        m_listCityShapeDrawData.Add(ddCities);
                    }
                }
            }

            var oldMngW = m_iClientSizeW;
            var oldMngH = m_iClientSizeH;

            // invalidate the stencils of the intensity series
            if (m_viewXY.m_listIntensityGridSeries != null && m_viewXY.m_listIntensityGridSeries.Count > 0)
            {
                var nGridSeries = m_viewXY.m_listIntensityGridSeries.Count;
                for (int gridSeriesI = 0; gridSeriesI < nGridSeries; ++gridSeriesI)
                {
                    m_viewXY.m_listIntensityGridSeries[gridSeriesI].InvalidateStencil();
                } // each GridSeries of the chart
            }
            if (m_viewXY.m_listIntensityMeshSeries != null && 0 < m_viewXY.m_listIntensityMeshSeries.Count)
            {
                var nMeshSeries = m_viewXY.m_listIntensityMeshSeries.Count;
                for (int meshSeriesI = 0; meshSeriesI < nMeshSeries; ++meshSeriesI)
                {
                    m_viewXY.m_listIntensityMeshSeries[meshSeriesI].InvalidateStencil();
                } // each MeshSeries of the chart
            } // if a chart has MeshSeries

            //in refresh map clientsize may not be assigned so  we use old value 
            m_iClientSizeW = oldMngW;
            m_iClientSizeH = oldMngH;
        }
    }
}
