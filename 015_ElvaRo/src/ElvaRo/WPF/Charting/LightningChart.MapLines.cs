/*
 * Rebuilds the screen-space draw data for a map shown in the XY view. It resolves the map's X and
 * Y axes, collects the visible map items per layer and sorts them into regions, cities and lines.
 * RefreshMap drives the work: it empties the shared label lists rbjee, rbjef, rbjeg, rbjeh and
 * rbjei, builds city labels and markers itself, and calls RefreshRegionDrawData and
 * RefreshMapLineDrawData for each layer. For a given label, the city code and the line code each
 * add one entry to every one of those five lists, so the same index refers to the same label in
 * all of them. City marker points are grouped by population category into shape draw data held in
 * rbjej. At the end, intensity grid and mesh series stencils are invalidated while the counters
 * rbixd and rbixc are kept at their earlier values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private
        /// <summary>
        /// Does nothing when the map is absent or Off, when rbjed is not set, when the axis indices
        /// are out of range or when no items are visible; without a view it only sets rbjed, so a
        /// later call does the work.
        /// </summary>
        private void RefreshMap()
        {
            if (m_viewXY == null)
            {
                rbjed = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if (map != null)
            {
                // The parent is set before the Off check, so a map that is switched off still gets
                // m_viewXY as its parent.
                map.SetNewParent(m_viewXY);
            }

            if (map == null || map.m_mapType == global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off)
            {
                return;
            }

            if (!this.rbjed)
            {
                return;
            }

            // Cleared before the axis checks below, so a failed refresh leaves no region array
            // from an earlier refresh.
            m_viewXY.m_aaDrawMapAreas = null;

            map.m_mouseOverItem = null;

            // The label lists are rebuilt together; lists holding disposable items are disposed
            // and cleared, the others are only cleared.
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(rbjee);
            rbjef.Clear();
            rbjeg.Clear();
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<TextShadow>(rbjeh);
            rbjei.Clear();
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingEngine.DrawData>(rbjej);
            rbjek.Clear();

            int iXAxesCount = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;
            int iYAxesCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
            // Example: with two X axes and m_iXAxisIndex 2, the test 2 <= 2 holds and the refresh
            // stops.
            if (0 >= iXAxesCount || 0 >= iYAxesCount
             || iXAxesCount <= map.m_iXAxisIndex || iYAxesCount <= map.m_iYAxisIndex
                )
            {
                return;
            }

            // Both lists are non-null here, because the counts above were positive.
            map.m_axisX = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[map.m_iXAxisIndex] : null;
            map.m_axisY = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[map.m_iYAxisIndex] : null;
            AxisY axY = map.m_axisY;
            float y0, height;
            // y0 and height describe the Y axis graph segment and are passed to every
            // value-to-coordinate conversion below.
            axY.GetGraphSegmentTopAndHeight(out y0, out height);
            // While panning the map is not reloaded; line draw data is shifted instead, in
            // RefreshMapLineDrawData.
            if (m_viewXY.ZoomPanStateInternal != View2D.ZoomPanState.Panning)
            {
                map.LoadMap(true);
            }
            // A negative index means there is nothing to dispose; the index is passed by ref to
            // DisposeTexture.
            if (0 <= map.m_iWindowProcIndex)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref map.m_iWindowProcIndex);
            }

            // The X axis range is taken as longitude and the Y axis range as latitude.
            map.m_dViewMaxLongitude = map.m_axisX.m_dMaximum;
            map.m_dViewMinLongitude = map.m_axisX.m_dMinimum;
            map.m_dViewMinLatitude = axY.m_dMinimum;
            map.m_dViewMaxLatitude = axY.m_dMaximum;

            AxisX axX = map.m_axisX;
            double min_longitude_abs = axX.m_dMinimum;
            double max_longitude_abs = axX.m_dMaximum;
            double min_latitude_abs = axY.m_dMinimum;
            double max_latitude_abs = axY.m_dMaximum;

            // One array per layer; when the result is null, m_aaDrawMapAreas stays null.
            MapItem[][] mapItemsVisible = map.GetVisibleMapItems();
            if (mapItemsVisible == null)
            {
                return;
            }

            int iVisibleLayersCount = mapItemsVisible.Length;
            // Entries for skipped layers stay null in both arrays.
            m_viewXY.m_aaDrawMapAreas = new MapItem[iVisibleLayersCount][];
            m_viewXY.m_aaLines = new Line[iVisibleLayersCount][];
            City[][] cities = new City[iVisibleLayersCount][];

            // One point list per population category; each non-empty list later becomes one shape
            // draw data.
            int iCatCount = map.m_cityOptions.m_listPopulationCategories.Count;
            List<PointFloat>[] lists_points = new List<PointFloat>[iCatCount];
            for (int i = 0; i < iCatCount; i++)
            {
                lists_points[i] = new List<PointFloat>(200);
            }

            // k indexes both mapItemsVisible and map.m_aLayers, so the two must line up layer by
            // layer.
            for (int k = 0; k < iVisibleLayersCount; k++)
            {
                if (mapItemsVisible[k] == null)
                {
                    continue;
                }

                if (!map.m_aLayers[k].m_bVisible)
                {
                    continue;
                }

                // valid is shared by reference with the region and line refresh; the line code ORs
                // it with each line's rboll flag to decide whether to re-measure label bounds.
                bool valid = true;
                int mapItemsCount = mapItemsVisible[k].Length;
                List<Region> listRegions = new List<Region>(mapItemsCount);
                List<City> listCities = new List<City>(mapItemsCount);
                List<Line> filledLines = new List<Line>(mapItemsCount);
                for (int i = 0; i < mapItemsCount; i++)
                {
                    MapItem mapItem = mapItemsVisible[k][i];
                    // Items are dispatched by runtime type. When cities are Off, a City fails the
                    // Line test that follows and is ignored.
                    if (mapItem is Region)
                    {
                        RefreshRegionDrawData(k, map, axY, y0, height, min_longitude_abs, max_longitude_abs, min_latitude_abs, max_latitude_abs, listRegions, ref valid, mapItem as Region);
                        continue;
                    }

                    City city = mapItem as City;
                    if (city != null && map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
                    {
                        listCities.Add(city);
                        continue;
                    }

                    Line line = mapItem as Line;
                    if (line != null)
                    {
                        filledLines.Add(line);
                    }
                }

                m_viewXY.m_aaDrawMapAreas[k] = listRegions.ToArray();
                m_viewXY.m_aaLines[k] = RefreshMapLineDrawData(k, map, axY, y0, height, min_longitude_abs, max_longitude_abs, min_latitude_abs, max_latitude_abs, filledLines, ref valid);
                // The loop below stops at the first city under the major threshold, so the order
                // given by CompareCitiesByPopulation decides which cities are kept.
                if (map.m_cityOptions.m_cityType != CityOptions.CityType.Off && 0 < listCities.Count)
                {
                    int cityAmount = listCities.Count;
                    listCities.Sort(map.CompareCitiesByPopulation);
                    PointFloat[] cityPoints = new PointFloat[cityAmount];
                    for (int j = 0; j < cityAmount; j++)
                    {
                        cityPoints[j] = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointFloat(listCities[j].Location);
                    }
                    // The converted points keep the order of listCities, so index i here matches
                    // listCities[i].
                    PointFloat[] cityDrawingPoints = m_viewXY.ValuesToCoordsNonDPI(cityPoints, y0, height, min_longitude_abs, max_longitude_abs, axX, axY).ToChartType();
                    IList<PopulationCategory> categories = map.m_cityOptions.m_listPopulationCategories;
                    // Overwritten for each layer, so it holds the cities of the last layer that
                    // had any.
                    map.m_aCities = listCities.ToArray();
                    for (int i = 0; i < cityAmount; i++)
                    {
                        City city2 = listCities[i];
                        if (map.m_cityOptions.m_cityType == CityOptions.CityType.Major && city2.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                        {
                            break;
                        }
                        MapItemTitle mapItemTitle = null;
                        // Scans categories from last to first and takes the first one whose
                        // MinPopulation is at most the population. Example: minimums 0, 100000 and
                        // 1000000 with a city of 250000 give index 1. If none matches,
                        // categoryIndex ends at -1, the title stays null and the city is skipped.
                        int categoryIndex = categories.Count - 1;
                        for (; 0 <= categoryIndex; categoryIndex--)
                        {
                            if (categories[categoryIndex].MinPopulation <= city2.Population)
                            {
                                mapItemTitle = categories[categoryIndex].m_cityTitle;
                                mapItemTitle.SetNewParent(map.m_cityOptions.m_listPopulationCategories[categoryIndex]);
                                break;
                            }
                        }
                        if (mapItemTitle != null && mapItemTitle.m_bVisible)
                        {
                            float cityX = cityDrawingPoints[i].X;
                            float cityY = cityDrawingPoints[i].Y;
                            // Only cities inside rblup, edges included, get a label and a marker.
                            if (!(cityX < m_viewXY.rblup.Left) && !(m_viewXY.rblup.Right < cityX) &&
                                !(cityY < m_viewXY.rblup.Top) && !(m_viewXY.rblup.Bottom < cityY))
                            {
                                global::ElvaRo.RenderingDefinitions.SharedFont shadow = mapItemTitle.m_font;
                                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem viewNodeText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(city2, mapItemTitle, city2.m_strName, new ElvaRo.RenderingDefinitions.PointFloat(cityX, cityY), shadow, mapItemTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, mapItemTitle.m_dAngle, ref city2.m_rectBounds);
                                // Bounds are measured by rbjbe only when the city is flagged;
                                // otherwise the stored size is reused. A drop shadow adds the
                                // absolute offsets, so 40x12 text with offset (2,-3) becomes
                                // 42x15; a high-contrast shadow adds 2 each way.
                                if (city2.m_bUpdateNeeded)
                                {
                                    city2.m_bUpdateNeeded = false;
                                    city2.m_rectBounds = this.rbjbe(viewNodeText.m_strText, viewNodeText.m_font);
                                    if (mapItemTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                    {
                                        city2.m_rectBounds.Size = new ElvaRo.RenderingDefinitions.SizeFloat(city2.m_rectBounds.Width + Math.Abs(mapItemTitle.m_shadow.m_offset.m_iX), city2.m_rectBounds.Height + Math.Abs(mapItemTitle.m_shadow.m_offset.m_iY));
                                    }
                                    else if (mapItemTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                    {
                                        city2.m_rectBounds.Size = new ElvaRo.RenderingDefinitions.SizeFloat(city2.m_rectBounds.Width + 2f, city2.m_rectBounds.Height + 2f);
                                    }
                                    viewNodeText.m_rectFTextMeasured = city2.m_rectBounds;
                                }
                                // The box is centred horizontally on the city, with its bottom on
                                // the city point, and the text is raised by half the box height.
                                // Example: a city at (100,50) with a 42x15 box gives left 79, top
                                // 35 and text Y 42.5.
                                city2.m_rectBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                                city2.m_rectBounds.Translate(cityX - city2.m_rectBounds.Width / 2f, cityY - city2.m_rectBounds.Height);
                                viewNodeText.m_pnLocation.Y -= city2.m_rectBounds.Height / 2f;
                                this.rbjee.Add(viewNodeText);
                                this.rbjef.Add(city2.m_rectBounds);
                                // City labels have no rotation; line labels store their computed
                                // angle here instead.
                                this.rbjeg.Add(0d);
                                this.rbjeh.Add(mapItemTitle.m_shadow);
                                this.rbjei.Add(k);
                                // Markers are truncated to whole pixels and added only for labels
                                // that are shown, so a city with a hidden or off-screen title gets
                                // no marker.
                                lists_points[categoryIndex].Add(new PointFloat((int)cityX, (int)cityY));
                                this.rbjek.Add(mapItemTitle);
                            }
                        }
                    }

                    cities[k] = listCities.ToArray();
                }
            }

            // rbosg receives the per-category point lists. Each non-empty list becomes shape draw
            // data with that category's point style, and the mouse interaction flag is passed
            // negated.
            if (map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
            {
                m_viewXY.m_map.rbosg = lists_points;
                for (int i = 0; i < iCatCount; i++)
                {
                    PointShapeStyle style = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[i].m_pointStyle;
                    if (0 < lists_points[i].Count)
                    {
                        global::ElvaRo.RenderingEngine.DrawData shapeCity = null;
                        m_rd.MakeShapeListDrawData(ref shapeCity, lists_points[i].ToArray().ToRenderingType(),
                            ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(style),
                            !m_viewXY.m_map.m_bMouseInteraction, false, null, PointColoringTarget.Off.ToRenderingType());
                        rbjej.Add(shapeCity);
                    }
                }
            }

            // The counters are saved and restored, so any change the InvalidateStencil calls make
            // to rbixd and rbixc does not survive this method.
            int origIntensityGridSeriesFullChangeCount = rbixd;
            int origIntensityMeshSeriesFullChangeCount = rbixc;
            #region Invalidate IntensityGridSeries and IntensityMeshSeries
            if ((m_viewXY.m_listIntensityGridSeries != null) && (m_viewXY.m_listIntensityGridSeries.Count > 0))
            {
                int countIGSerie = m_viewXY.m_listIntensityGridSeries.Count;
                for (int i = 0; i < countIGSerie; i++)
                    m_viewXY.m_listIntensityGridSeries[i].InvalidateStencil();
            }
            if ((m_viewXY.m_listIntensityMeshSeries != null) && (m_viewXY.m_listIntensityMeshSeries.Count > 0))
            {
                int countMSerie = m_viewXY.m_listIntensityMeshSeries.Count;
                for (int i = 0; i < countMSerie; i++)
                    m_viewXY.m_listIntensityMeshSeries[i].InvalidateStencil();
            }
            rbixd = origIntensityGridSeriesFullChangeCount;
            rbixc = origIntensityMeshSeriesFullChangeCount;
            #endregion
        }

        /// <summary>
        /// Returns null for a missing or empty line list, a PointLayer or a line draw style of Off;
        /// otherwise returns every line passed in, including lines whose groups all fell outside
        /// the view. A line's rbmjj draw data is rebuilt when it is missing, when redraw is forced
        /// or when the line was flagged; otherwise the cached data is shifted by the panning
        /// amounts.
        /// </summary>
        private Line[] RefreshMapLineDrawData(int layerIndex, Map map, AxisY axisY, float y0, float height, double min_longitude_abs, double max_longitude_abs, double min_latitude_abs, double max_latitude_abs, List<Line> filledLines, ref bool valid)
        {
            if (filledLines == null || filledLines.Count == 0 || map.m_aLayers[layerIndex] is PointLayer)
            {
                return null;
            }
            // Both are as-casts, so a layer gives a value for at most the type it actually is.
            LineLayer layer = map.m_aLayers[layerIndex] as LineLayer;
            RegionLayer layer2 = map.m_aLayers[layerIndex] as RegionLayer;
            AxisX axisX = map.m_axisX;
            ViewAspectRatio aspectRatio = this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (layer.m_lineDrawStyle == Map.DrawStyle.Off)
            {
                return null;
            }
            // In any of these states every line's cached draw data is thrown away and rebuilt.
            bool forceRedraw = ((this.m_viewXY.ZoomPanStateInternal == View2D.ZoomPanState.RectangleZooming) || (this.m_viewXY.ZoomPanStateInternal == View2D.ZoomPanState.Panning) || (this.m_viewXY.m_bResizing) || (this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering) || (this.m_bTriggerGDIRender) || (aspectRatio == ViewAspectRatio.AutoLatitude) || (map.rbose));
            // ratio compares the data aspect to the screen aspect. Example: spans of 360 by 180 on
            // an 800x400 rblup give 2 / 2 = 1, which leaves label angles unchanged.
            double xAxisDeltaOverThickness = (axisX.m_dMaximum - ((double)axisX.m_dMinimum)) / (axisY.m_dMaximum - axisY.m_dMinimum);
            double renderingAspectRatio = this.m_viewXY.rblup.Width / (double)this.m_viewXY.rblup.Height;
            double ratio = xAxisDeltaOverThickness / renderingAspectRatio;
            float min_longitude = (float)min_longitude_abs;
            float max_latitude = (float)max_latitude_abs;
            float max_longitude = (float)max_longitude_abs;
            float min_latitude = (float)min_latitude_abs;
            int count = filledLines.Count;
            for (int i = 0; i < count; i++)
            {
                Line line = filledLines[i];
                // rjvcn set on the previous pass, meaning part of the line was outside the area,
                // also forces a rebuild.
                bool mayDraw = (forceRedraw) || (line.rbmjj == null) || line.rjvcn;
                if (mayDraw)
                {
                    line.rbmjj = null;
                }
                // Each entry of rboro is one point group in map coordinates and becomes one
                // polyline draw data.
                int pointGroupCount = line.rboro.Length;
                List<PointFloat[]> list = new List<PointFloat[]>(pointGroupCount);
                bool outsideArea = false;

                for (int j = 0; j < pointGroupCount; j++)
                {
                    MapItemTitle title;
                    if (mayDraw)
                    {
                        PointFloat[] mapPoints = line.rboro[j].ToChartType();
                        if (mapPoints == null || mapPoints.Length < 1)
                            continue;

                        // The first-point bounds test is cheap; IsMapPathInsideRange runs only
                        // when that point lies outside. A group that fails both is skipped,
                        // including its label, and sets outsideArea.
                        PointFloat mapPoint0 = mapPoints[0];

                        // Protection against calculations for fills which are not within the
                        // rendering area.
                        if ((min_longitude <= mapPoint0.X && mapPoint0.X <= max_longitude && min_latitude <= mapPoint0.Y && mapPoint0.Y <= max_latitude) ||
                            IsMapPathInsideRange(mapPoints.ToRenderingType(), mapPoint0.ToRenderingType(), min_longitude, max_latitude, max_longitude, min_latitude))
                        {
                            PointFloat[] drawingPoints = this.m_viewXY.ValuesToCoordsNonDPI(line.rboro[j].ToChartType(), y0, height, min_longitude_abs, max_longitude_abs, axisX, axisY).ToChartType();
                            list.Add(drawingPoints);
                        }
                        else
                        {
                            outsideArea = true;
                            continue;
                        }
                    }
                    global::ElvaRo.RenderingDefinitions.SharedFont itemText = null;
                    ColorRD black = ColorRD.Black;
                    title = null;
                    // The label style depends on the layer type; any other type continues to the
                    // next group without a label.
                    switch (layer.m_layerType)
                    {
                        case MapLayer.LayerType.River:
                            title = map.m_riverOptions.m_itemNameTextStyle;
                            break;

                        case MapLayer.LayerType.Road:
                            title = map.m_roadOptions.m_itemNameTextStyle;
                            break;

                        case MapLayer.LayerType.Other:
                            title = map.m_otherOptions.m_itemNameTextStyle;
                            break;

                        default:
                            continue;
                    }

                    bool titleVisible = true;
                    if (title != null)
                    {
                        titleVisible = title.m_bVisible;
                        itemText = title.m_font;
                        black = title.m_color;
                    }
                    // rborp[j] is converted like a map point, and rborq[j] is used as an angle in
                    // degrees.
                    if ((titleVisible && line.Name != null) && (0 < line.Name.Length))
                    {
                        PointFloat[] pts = new PointFloat[] { line.rborp[j].ToChartType() };
                        PointFloat nodeAbsPosition = this.m_viewXY.ValuesToCoordsNonDPI(pts, y0, height, min_longitude_abs, max_longitude_abs, axisX, axisY)[0].ToChartType();
                        nodeAbsPosition.X = (int)nodeAbsPosition.X;
                        nodeAbsPosition.Y = (int)nodeAbsPosition.Y;
                        double labelAngle = line.rborq[j];
                        // Angles of 0 and of 90 modulo 180 are kept as they are. Others go through
                        // tan, scaled by ratio, and back, so the slope follows the screen scaling.
                        // Example: 45 degrees with ratio 2 becomes atan(2), about 63.4 degrees. A
                        // reversed Y axis then mirrors the angle through atan2(-sin, cos).
                        if (((0.0 < labelAngle) && ((labelAngle % 180.0) != 90.0)) || ((labelAngle < 0.0) && ((labelAngle % -180.0) != -90.0)))
                        {
                            labelAngle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(labelAngle)) * ratio));
                            if (map.m_axisY.m_bReversed)
                            {
                                double d = MathRoutines.DegreesAsRadians(labelAngle);
                                double x = Math.Cos(d);
                                labelAngle = MathRoutines.RadiansAsDegrees(Math.Atan2(-Math.Sin(d), x));
                            }
                        }

                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem viewNodeText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(line, null, line.m_strName, nodeAbsPosition.ToRenderingType(), itemText, black, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, labelAngle, ref line.rbkue);
                        // Once set, valid stays true for the later lines of the layer and is seen
                        // by the caller through ref.
                        valid |= line.rboll;
                        if (valid)
                        {
                            line.rboll = false;
                            line.rbkue = this.rbjbe(viewNodeText.m_strText, viewNodeText.m_font);
                            viewNodeText.m_rectFTextMeasured = line.rbkue;
                        }

                        // The bounds are centred on the label point and truncated to whole pixels.
                        line.rbkue.Location = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
                        line.rbkue.Translate(((int)(nodeAbsPosition.X - (line.rbkue.Width / 2f))), ((int)(nodeAbsPosition.Y - (line.rbkue.Height / 2f))));
                        this.rbjee.Add(viewNodeText);
                        this.rbjef.Add(line.rbkue);
                        this.rbjeg.Add(labelAngle);
                        // title is non-null here, since the default case above skips the label.
                        this.rbjeh.Add(title.m_shadow);
                        this.rbjei.Add(layerIndex);
                    }
                }

                // Remembers whether some group fell outside, so the next refresh rebuilds this
                // line.
                line.rjvcn = outsideArea;
                if (mayDraw && 0 < list.Count)
                {
                    // One draw data per group that passed the range test.
                    line.rbmjj = new global::ElvaRo.RenderingEngine.DrawData[list.Count];
                    LineStyle style = null;
                    // Lake and Land take their draw style from the region layer, River and Road
                    // from the line layer, and Other from whichever cast succeeded. Any other type
                    // skips to the next line.
                    switch (layer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (layer2.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_lakeOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.Land:
                            if (layer2.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_landOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.River:
                            if (layer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_riverOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.Road:
                            if (layer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                style = map.m_roadOptions.m_lineStyle;
                            }
                            break;

                        case MapLayer.LayerType.Other:
                            if ((layer != null) && (layer.m_lineDrawStyle == Map.DrawStyle.Options))
                            {
                                style = map.m_otherOptions.m_lineStyle;
                            }
                            else if ((layer2 != null) && (layer2.m_lineDrawStyle == Map.DrawStyle.Options))
                            {
                                style = map.m_otherOptions.m_lineStyle;
                            }
                            break;

                        default:
                            continue;
                    }

                    float lineWidthCoeff = (float)layer.m_dLineWidthCoeff;
                    // The auto width coefficient is 18 divided by the larger visible span, clamped
                    // to 0.5 to 10. Example: a span of 36 gives 0.5, 3.6 gives 5, and 1 gives 18,
                    // which is clamped to 10.
                    if (layer.m_bAutoAdjustLineWidth)
                    {
                        double visibleSpan = max_latitude_abs - min_latitude_abs;
                        if (visibleSpan < (max_longitude_abs - min_longitude_abs))
                        {
                            visibleSpan = max_longitude_abs - min_longitude_abs;
                        }

                        lineWidthCoeff = 18f / (float)visibleSpan;
                        if (lineWidthCoeff < 0.5f)
                        {
                            lineWidthCoeff = 0.5f;
                        }
                        else if (10f < lineWidthCoeff)
                        {
                            lineWidthCoeff = 10f;
                        }
                    }

                    // The Individual style uses the line's own style instead of the layer options.
                    if (layer.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        style = line.m_lineStyle;
                    }

                    // The style width is replaced for the MakeLineDrawData calls and restored
                    // afterwards. The scaled width is the line style's width times the
                    // coefficient, for example 1.5 * 5 = 7.5; a zero result falls back to the
                    // coefficient, and the width is capped at 10.
                    float savedWidth = (float)style.m_dWidth;
                    float scaledWidth = (float)(line.m_lineStyle.m_dWidth * lineWidthCoeff);
                    if (scaledWidth == 0f)
                    {
                        scaledWidth = lineWidthCoeff;
                    }
                    if (10f < scaledWidth)
                    {
                        scaledWidth = 10f;
                    }

                    style.m_dWidth = scaledWidth;
                    int pointListCount = list.Count;
                    for (int k = 0; k < pointListCount; k++)
                    {
                        line.rbmjj[k] = this.m_rd.MakeLineDrawData(list[k].ToRenderingType(), false, (float)style.m_dWidth, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(style.m_enumPattern), 
                            style.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)style.m_enumAntiAliasing, style.m_color.ToArgb(), style.m_dashStyle, true, false);
                    }

                    style.m_dWidth = savedWidth;
                }
                else if (line.rbmjj != null)
                {
                    // Cached draw data is moved by the map's panning amounts instead of being
                    // rebuilt.
                    this.PanMapDrawData(line.rbmjj, map.m_iPanningAmountX, map.m_iPanningAmountY);
                }
            }

            return filledLines.ToArray();
        }
        #endregion
    }
}
