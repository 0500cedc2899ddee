/*
 * Rebuilds the drawable map content of an XY view. mtvpb clears the label and marker buffers kept
 * on the control, picks the map's X and Y axes by index, records their ranges on the map, and
 * walks each visible layer of map items. Regions go to mtvpd, lines go to mtvpc, and cities are
 * sorted, projected to screen points, labelled and grouped by population category into point-shape
 * markers. Each drawn label appends one entry to mtuyd, mtuye, mtuyf, mtuyg and mtuyh, so those
 * lists stay index-aligned. mtvpc turns line geometry into screen shapes, caching them on each
 * Line and recomputing only when view state or flags call for it. Projection and clipping read the
 * axis ranges and the graph rectangle mtxxn as they stand when mtvpb runs.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WPF.ChartingMVVM.Maps;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.View2D;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Does real work only when mtuyc is set and the map is on; if the axis indices or the
        /// visible items turn out unusable, it returns with the previous results already cleared.
        /// </summary>
        private void mtvpb()
        {
            // Without a view there is nothing to project against, so mtuyc is set to keep the
            // rebuild pending for a later call.
            if (m_viewXY == null)
            {
                mtuyc = true;
                return;
            }
            Map map = m_viewXY.m_map;

            if (map != null)
            {
                // map.muegn receives the view before the Off and mtuyc checks, so it runs even
                // when nothing else is rebuilt.
                map.muegn(m_viewXY);
            }

            if (map == null || map.m_mapType == Map.MapType.Off || !mtuyc)
            {
                return;
            }
            // All seven label and marker buffers are emptied before any axis check, so an early
            // return below leaves no labels from the previous pass; mtuyd, mtuyg and mtuyi are
            // disposed as well as cleared.
            m_viewXY.mtxxx = null;
            map.mublr = null;
            mtuyd.DisposeAllAndClear();
            mtuye.Clear();
            mtuyf.Clear();
            mtuyg.DisposeAllAndClear();
            mtuyh.Clear();
            mtuyi.DisposeAllAndClear();
            mtuyj.Clear();
            int countX = m_viewXY.m_listXAxes?.Count ?? 0;
            int countY = m_viewXY.m_listYAxes?.Count ?? 0;
            // The map's axis indices must fall inside both axis lists; for example, with two X
            // axes an m_iXAxisIndex of 2 returns here with the buffers already cleared.
            if (countX <= 0 || countY <= 0 || countX <= map.m_iXAxisIndex || countY <= map.m_iYAxisIndex)
            {
                return;
            }
            map.mtywy = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[map.m_iXAxisIndex] : null;
            map.mtywz = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[map.m_iYAxisIndex] : null;
            AxisY axisY = map.mtywz;
            // subBorderY and subTotalHeight give the vertical span of the Y axis segment, and
            // every projection below receives them.
            axisY.GetGraphSegmentTopAndHeight(out float subBorderY, out float subTotalHeight);
            // map.mubnd(true) is called only while a zoom or pan state is active.
            if (m_viewXY.mtxmr != ZoomPanState.None)
            {
                map.mubnd(true);
            }
            if (0 <= map.mubkz)
            {
                this.mttkn(ref map.mubkz);
            }
            // The ranges used for this pass are stored on the map: mublb and mublc take the X
            // minimum and maximum, and mubld and muble take the Y minimum and maximum.
            map.mublc = map.mtywy.m_dMaximum;
            map.mublb = map.mtywy.m_dMinimum;
            map.mubld = axisY.m_dMinimum;
            map.muble = axisY.m_dMaximum;
            AxisX axisX = map.mtywy;
            double axisXMin = axisX.m_dMinimum, axisXMax = axisX.m_dMaximum;
            double axisYMin = axisY.m_dMinimum, axisYMax = axisY.m_dMaximum;
            MapItem[][] arrayOfarrays = map.GetVisibleMapItems();
            if (arrayOfarrays == null)
            {
                return;
            }
            int layerCount = arrayOfarrays.Length;
            // Per-layer outputs are sized to the count of visible-item layers, so layer index i
            // here matches index i of map.mubla and of the result arrays.
            m_viewXY.mtxxx = new MapItem[layerCount][];
            m_viewXY.mtxxy = new Line[layerCount][];
            City[][] arrayOfarraysCities = new City[layerCount][];
            int iCityCategoriesCount = map.m_cityOptions.m_listPopulationCategories.Count;
            // One point list per population category collects the screen positions of labelled
            // cities, so each category becomes a single marker batch afterwards.
            List<PointFloat>[] listCities = new List<PointFloat>[iCityCategoriesCount];
            for (int iCatTemp = 0; iCatTemp < iCityCategoriesCount; iCatTemp++)
            {
                listCities[iCatTemp] = new List<PointFloat>(200);
            }
            for (int iMapItemLayerIndex = 0; iMapItemLayerIndex < layerCount; iMapItemLayerIndex++)
            {
                // Null item arrays and hidden layers leave their slots null in mtxxx and mtxxy.
                if (arrayOfarrays[iMapItemLayerIndex] == null || !map.mubla[iMapItemLayerIndex].m_bVisible)
                {
                    continue;
                }
                bool layerGraphicsUpdated = true;
                int iMapItemCount = arrayOfarrays[iMapItemLayerIndex].Length;
                List<Region> listRegions = new List<Region>(iMapItemCount);
                List<City> listCities_ = new List<City>(iMapItemCount);
                List<Line> listLines = new List<Line>(iMapItemCount);
                for (int iMapItemIndex = 0; iMapItemIndex < iMapItemCount; iMapItemIndex++)
                {
                    MapItem mapItem = arrayOfarrays[iMapItemLayerIndex][iMapItemIndex];
                    // Cities are collected only when the city type is not Off; otherwise a City
                    // item matches no branch and is ignored.
                    if (mapItem is Region region)
                    {
                        mtvpd(iMapItemLayerIndex, map, axisY, subBorderY, subTotalHeight, axisXMin, axisXMax, axisYMin, axisYMax, listRegions, ref layerGraphicsUpdated, region);
                    }
                    else if (mapItem is City item && map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
                    {
                        listCities_.Add(item);
                    }
                    else if (mapItem is Line item1)
                    {
                        listLines.Add(item1);
                    }
                }
                m_viewXY.mtxxx[iMapItemLayerIndex] = listRegions.ToArray();
                // mtvpc returns null for point layers, for empty line lists and for layers whose
                // line draw style is Off.
                m_viewXY.mtxxy[iMapItemLayerIndex] = mtvpc(iMapItemLayerIndex, map, axisY, subBorderY, subTotalHeight, axisXMin, axisXMax, axisYMin, axisYMax, listLines, ref layerGraphicsUpdated);
                if (map.m_cityOptions.m_cityType != CityOptions.CityType.Off && 0 < listCities_.Count)
                {
                    int iCitiesCount = listCities_.Count;
                    // Cities are sorted with map.mubnc before projection, and mublm receives the
                    // sorted array, so arrayPoints[i] and listCities_[i] refer to the same city.
                    listCities_.Sort(map.mubnc);
                    PointFloat[] arrayOfPointF = new PointFloat[iCitiesCount];
                    for (int iCity = 0; iCity < iCitiesCount; iCity++)
                    {
                        arrayOfPointF[iCity] = listCities_[iCity].Location.mtrcw();
                    }
                    PointFloat[] arrayPoints = m_viewXY.mtyaw(arrayOfPointF, subBorderY, subTotalHeight, axisXMin, axisXMax, axisX, axisY);
                    IList<PopulationCategory> cityCategories = map.m_cityOptions.m_listPopulationCategories;
                    map.mublm = listCities_.ToArray();
                    for (int iCity = 0; iCity < iCitiesCount; iCity++)
                    {
                        City city = listCities_[iCity];
                        // In Major mode the loop ends at the first city under
                        // m_uiMajorCityPopulation, so every city after it in the sorted order is
                        // left unlabelled as well.
                        if (CityOptions.CityType.Major == map.m_cityOptions.m_cityType && city.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                        {
                            break;
                        }
                        MapItemTitle title = null;
                        // Categories are scanned from last to first, and the first whose
                        // MinPopulation does not exceed the population wins; with minimums 0,
                        // 100000 and 1000000, a city of 250000 fails index 2 and takes index 1. If
                        // none matches, iPopCat ends at -1, title stays null and the city is
                        // skipped.
                        int iPopCat = cityCategories.Count - 1;
                        for (; 0 <= iPopCat; iPopCat--)
                        {
                            if (cityCategories[iPopCat].MinPopulation <= city.Population)
                            {
                                title = cityCategories[iPopCat].m_cityTitle;
                                title.muegn(map.m_cityOptions.m_listPopulationCategories[iPopCat]);
                                break;
                            }
                        }
                        if (title != null && title.m_bVisible)
                        {
                            float x = arrayPoints[iCity].X;
                            float y = arrayPoints[iCity].Y;
                            // Only cities whose projected point lies inside the graph rectangle
                            // mtxxn, edges included, get a label and a marker.
                            if (!(x < m_viewXY.mtxxn.Left) && !(m_viewXY.mtxxn.Right < x) && !(y < m_viewXY.mtxxn.Top) && !(m_viewXY.mtxxn.Bottom < y))
                            {
                                FontRD font = title.mtsaa;
                                LdcdTextData data = new LdcdTextData(city, title, city.m_strName, new PointFloat(x, y), font, title.mtsnw, AlignmentRD.Center, AlignmentRD.Center, title.m_dAngle, ref city.mtwsz);
                                // The text box is measured with mtuvd only when the city's mubel
                                // flag is set; otherwise the cached mtwsz size is reused.
                                if (city.mubel)
                                {
                                    city.mubel = false;
                                    city.mtwsz = mtuvd(data.mtsnq, data.mtsaa);
                                    // Shadows enlarge the box: a drop shadow offset of (3, -2)
                                    // turns a 40 by 12 box into 43 by 14, and a high-contrast
                                    // outline adds 2 in each direction.
                                    if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
                                    {
                                        city.mtwsz.Size = new SizeFloat(city.mtwsz.Width + Math.Abs(title.m_shadow.m_offset.m_iX), city.mtwsz.Height + Math.Abs(title.m_shadow.m_offset.m_iY));
                                    }
                                    else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
                                    {
                                        city.mtwsz.Size = new SizeFloat(city.mtwsz.Width + 2, city.mtwsz.Height + 2);
                                    }
                                    data.mtsoa = city.mtwsz;
                                }
                                // The box is reset to the origin and mtsnn then receives (x -
                                // width/2, y - height), while the text anchor moves up by half the
                                // height; for x 100, y 50 and a 40 by 14 box, mtsnn gets (80, 36)
                                // and the text centre lands at y 43.
                                city.mtwsz.Location = new PointFloat(0, 0);
                                city.mtwsz.mtsnn(x - city.mtwsz.Width / 2, y - city.mtwsz.Height);
                                data.mtsnv.Y -= city.mtwsz.Height / 2;
                                // One entry goes to each of mtuyd, mtuye, mtuyf (angle 0 for
                                // cities), mtuyg and mtuyh; mtuyj also receives the title here,
                                // which the line labels in mtvpc do not add.
                                mtuyd.Add(data);
                                mtuye.Add(city.mtwsz);
                                mtuyf.Add(0);
                                mtuyg.Add(title.m_shadow);
                                mtuyh.Add(iMapItemLayerIndex);
                                // The marker position is truncated to whole pixels and filed under
                                // the matched category.
                                listCities[iPopCat].Add(new PointFloat((int)x, (int)y));
                                mtuyj.Add(title);
                            }
                        }
                    }
                    arrayOfarraysCities[iMapItemLayerIndex] = listCities_.ToArray();
                }
            }
            if (map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
            {
                // The per-category point lists are handed to the map, and each non-empty list
                // becomes one point shape built with that category's point style.
                m_viewXY.m_map.mubll = listCities;
                for (int iCatIndex = 0; iCatIndex < iCityCategoriesCount; iCatIndex++)
                {
                    PointShapeStyle cityStyle = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[iCatIndex].m_pointStyle;
                    if (0 < listCities[iCatIndex].Count)
                    {
                        PointShapeRD pointShape = null;
                        m_rd.mttdy(ref pointShape, listCities[iCatIndex].ToArray(), cityStyle.mttlf(), !m_viewXY.m_map.m_bMouseInteraction, false, null, PointColoringTarget.Off);
                        mtuyi.Add(pointShape);
                    }
                }
            }
            // mturc and mturb are saved before the stencil invalidations and restored after them,
            // so any change those calls make to them does not outlast this method.
            int tempIntensityMeshSeriesRenderMode = mturc;
            int tempIntensityGridSeriesRenderMode = mturb;
            if (m_viewXY.m_listIntensityGridSeries != null && m_viewXY.m_listIntensityGridSeries.Count > 0)
            {
                // Every intensity grid and mesh series has its stencil invalidated once the map
                // content is rebuilt.
                for (int i = m_viewXY.m_listIntensityGridSeries.Count, iSeries = 0; iSeries < i; iSeries++)
                {
                    m_viewXY.m_listIntensityGridSeries[iSeries].InvalidateStencil();
                }
            }
            if (m_viewXY.m_listIntensityMeshSeries != null && 0 < m_viewXY.m_listIntensityMeshSeries.Count)
            {
                for (int i = m_viewXY.m_listIntensityMeshSeries.Count, iSeries = 0; iSeries < i; iSeries++)
                {
                    m_viewXY.m_listIntensityMeshSeries[iSeries].InvalidateStencil();
                }
            }
            mturc = tempIntensityMeshSeriesRenderMode;
            mturb = tempIntensityGridSeriesRenderMode;
        }
        /// <summary>
        /// Builds screen-space shapes and name labels for the lines of one layer and returns all
        /// given lines as an array; layerGraphicsUpdated is shared with the caller and, once true,
        /// forces re-measuring of every later label in the layer.
        /// </summary>
        private Line[] mtvpc(int layerIndex, Map map, AxisY axisY, float graphTop, float graphHeight, double xMin, double xMax, double yMin, double yMax, List<Line> lines, ref bool layerGraphicsUpdated)
        {
            if (lines == null || lines.Count == 0 || map.mubla[layerIndex] is PointLayer)
            {
                return null;
            }
            LineLayer lineLayer = map.mubla[layerIndex] as LineLayer;
            RegionLayer regionLayer = map.mubla[layerIndex] as RegionLayer;
            AxisX axisX = map.mtywy;
            ViewAspectRatio tempViewAspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Off)
            {
                return null;
            }
            // Line geometry is recomputed for every line while the view is zooming, panning or
            // resizing, under GDI rendering or a pending GDI trigger, with the AutoLatitude aspect
            // ratio, or when map.mublj is set; otherwise cached shapes can be reused.
            bool bDrawLineData = m_viewXY.mtxmr == ZoomPanState.Zooming || m_viewXY.mtxmr == ZoomPanState.Panning || m_viewXY.m_bResizing || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender || ViewAspectRatio.AutoLatitude == tempViewAspectRatio || map.mublj;
            // temp compares the data aspect of the axes with the pixel aspect of the graph area
            // and rescales label angles: X span 360 over Y span 180 gives 2, an 800 by 400 area
            // also gives 2, so temp is 1 and angles stay unchanged; in an 800 by 800 area temp is
            // 2.
            double phyAxisGridRatio = (axisX.m_dMaximum - axisX.m_dMinimum) / (axisY.m_dMaximum - axisY.m_dMinimum);
            double viewGraphAreaRatio = (double)m_viewXY.mtxxn.Width / m_viewXY.mtxxn.Height;
            double temp = phyAxisGridRatio / viewGraphAreaRatio;
            // Despite their names, top and bottom hold the X range and left and right hold the Y
            // range; the bounds test below reads them that way.
            float top = (float)xMin, bottom = (float)xMax, left = (float)yMin, right = (float)yMax;
            int iLineArraysCount = lines.Count;
            for (int iLineArrays = 0; iLineArrays < iLineArraysCount; iLineArrays++)
            {
                Line line = lines[iLineArrays];
                // A line is also recomputed when it has no cached shapes or when mubql shows a
                // part was skipped last time; the cache is dropped before rebuilding.
                bool bCalculateLineCoordinates = bDrawLineData || null == line.mtypg || line.mubql;
                if (bCalculateLineCoordinates)
                {
                    line.mtypg = null;
                }
                int iLineCount = line.mubkq.Length;
                List<PointFloat[]> arrayOfPoints = new List<PointFloat[]>(iLineCount);
                bool bTempUpdated = false;
                for (int iLines = 0; iLines < iLineCount; iLines++)
                {
                    if (bCalculateLineCoordinates)
                    {
                        PointFloat[] atemp = line.mubkq[iLines];
                        if (atemp == null || atemp.Length < 1)
                        {
                            continue;
                        }
                        PointFloat tempPoint = atemp[0];
                        // A part is projected when its first point lies inside the axis box or
                        // mtvpg reports it reaching the box; otherwise it is skipped, and
                        // bTempUpdated marks the line so the next call recomputes it.
                        if (!(top <= tempPoint.X && tempPoint.X <= bottom && left <= tempPoint.Y && tempPoint.Y <= right) && !mtvpg(atemp, tempPoint, top, right, bottom, left))
                        {
                            bTempUpdated = true;
                            continue;
                        }
                        PointFloat[] temp1 = m_viewXY.mtyaw(line.mubkq[iLines], graphTop, graphHeight, xMin, xMax, axisX, axisY);
                        arrayOfPoints.Add(temp1);
                    }
                    FontRD style;
                    ColorRD tempColor = ColorRD.Black;
                    MapItemTitle lineTitle = null;
                    bool bIsVisible = true;
                    style = null;
                    // Only Other, River and Road layers carry name labels; any other layer type
                    // moves on to the next part without a label.
                    if (lineLayer.m_layerType == MapLayer.LayerType.Other)
                    {
                        lineTitle = map.m_otherOptions.m_itemNameTextStyle;
                    }
                    else if (lineLayer.m_layerType == MapLayer.LayerType.River)
                    {
                        lineTitle = map.m_riverOptions.m_itemNameTextStyle;
                    }
                    else if (lineLayer.m_layerType == MapLayer.LayerType.Road)
                    {
                        lineTitle = map.m_roadOptions.m_itemNameTextStyle;
                    }
                    else
                    {
                        continue;
                    }
                    if (lineTitle != null)
                    {
                        bIsVisible = lineTitle.m_bVisible;
                        style = lineTitle.mtsaa;
                        tempColor = lineTitle.mtsnw;
                    }
                    // A label needs a visible title and a non-empty name; its anchor mubkr[iLines]
                    // is projected and truncated to whole pixels.
                    if (bIsVisible && line.Name != null && 0 < line.Name.Length)
                    {
                        PointFloat[] pointsToConvert = { line.mubkr[iLines] };
                        PointFloat temp11 = m_viewXY.mtyaw(pointsToConvert, graphTop, graphHeight, xMin, xMax, axisX, axisY)[0];
                        temp11.X = (int)temp11.X;
                        temp11.Y = (int)temp11.Y;
                        double angle = line.mubks[iLines];
                        // An angle of exactly 0, or of 90 plus a multiple of 180, is kept as it
                        // is; other angles are mapped through the tangent scaled by temp, so with
                        // temp 2 an angle of 45 degrees becomes about 63.4 degrees.
                        if (angle > 0 && angle % 180 != 90 || angle < 0 && angle % -180 != -90)
                        {
                            angle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(angle)) * temp));//adjust angle to graph scale differences
                            // With a reversed Y axis the angle is mirrored: after the atan step it
                            // lies between -90 and 90, so atan2(-sin, cos) yields its negative,
                            // and 30 becomes -30.
                            if (map.mtywz.m_bReversed)
                            {
                                double t1 = MathRoutines.DegreesAsRadians(angle), t2 = Math.Cos(t1);
                                angle = MathRoutines.RadiansAsDegrees(Math.Atan2(-Math.Sin(t1), t2));
                            }
                        }
                        LdcdTextData data = new LdcdTextData(line, null, line.m_strName, temp11, style, tempColor, AlignmentRD.Center, AlignmentRD.Center, angle, ref line.mtwsz);
                        // Once any line's mubel flag raises layerGraphicsUpdated it stays true,
                        // and while it is true every label is re-measured with mtuvd.
                        layerGraphicsUpdated = layerGraphicsUpdated || line.mubel;
                        if (layerGraphicsUpdated)
                        {
                            line.mubel = false;
                            line.mtwsz = mtuvd(data.mtsnq, data.mtsaa);
                            data.mtsoa = line.mtwsz;
                        }
                        line.mtwsz.Location = new PointFloat(0, 0);
                        // Line labels are centred on the anchor in both directions, with mtsnn
                        // receiving (x - width/2, y - height/2) truncated to integers, and their
                        // angle goes into mtuyf.
                        line.mtwsz.mtsnn((int)(temp11.X - line.mtwsz.Width / 2), (int)(temp11.Y - line.mtwsz.Height / 2));
                        mtuyd.Add(data);
                        mtuye.Add(line.mtwsz);
                        mtuyf.Add(angle);
                        mtuyg.Add(lineTitle.m_shadow);
                        mtuyh.Add(layerIndex);
                    }
                }
                // mubql records whether any part was skipped in this pass.
                line.mubql = bTempUpdated;
                // New shapes are built only when recomputation produced at least one projected
                // part.
                if (bCalculateLineCoordinates && 0 < arrayOfPoints.Count)
                {
                    line.mtypg = new PointShapeRD[arrayOfPoints.Count];
                    LineStyle s = null;
                    float lineWidthM;
                    // Lake and Land take their style according to the region layer's draw style,
                    // River and Road according to the line layer's, and Other according to
                    // whichever of the two is set to Options.
                    switch (lineLayer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                s = map.m_lakeOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Land:
                            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                s = map.m_landOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.River:
                            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                s = map.m_riverOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Road:
                            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                s = map.m_roadOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Other:
                            if (lineLayer != null && lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                s = map.m_otherOptions.m_lineStyle;
                            }
                            else if (regionLayer != null && regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                s = map.m_otherOptions.m_lineStyle;
                            }
                            break;
                        default:
                            continue;
                    }
                    // The width multiplier is the layer coefficient or, with auto adjustment, 18
                    // divided by the larger axis span and clamped to 0.5 through 10: a span of 360
                    // gives 0.05, raised to 0.5; a span of 9 gives 2; a span of 1 gives 18, cut to
                    // 10.
                    lineWidthM = (float)lineLayer.m_dLineWidthCoeff;
                    if (lineLayer.m_bAutoAdjustLineWidth)
                    {
                        double size = xMax - xMin;
                        if (size < yMax - yMin)
                        {
                            size = yMax - yMin;
                        }
                        lineWidthM = 18.0f / (float)size;
                        if (lineWidthM < 0.5f)
                        {
                            lineWidthM = 0.5f;
                        }
                        else if (10f < lineWidthM)
                        {
                            lineWidthM = 10f;
                        }
                    }
                    // With Individual drawing, the line's own style replaces the options style.
                    if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        s = line.m_lineStyle;
                    }
                    float lineWidthOriginal = (float)s.m_dWidth;
                    // The width is the line's own style width times the multiplier; it falls back
                    // to the multiplier when that product is 0 and is capped at 10, so a width of
                    // 2 with multiplier 2 gives 4.
                    float lineWidthTemp = (float)(line.m_lineStyle.m_dWidth * lineWidthM);
                    if (lineWidthTemp == 0)
                    {
                        lineWidthTemp = lineWidthM;
                    }
                    if (10f < lineWidthTemp)
                    {
                        lineWidthTemp = 10f;
                    }
                    // The style's width is overwritten only while the shapes are built and
                    // restored afterwards, so a shared options style keeps its configured width.
                    s.m_dWidth = lineWidthTemp;
                    int count = arrayOfPoints.Count;
                    for (int i = 0; i < count; i++)
                    {
                        line.mtypg[i] = m_rd.mudwd(arrayOfPoints[i], false, (float)s.m_dWidth, s.m_enumPattern.mttmf(), s.m_iPatternScale, (LineAntiAlias)s.m_enumAntiAliasing, s.mtsnw.mtssf(), s.mtwja, true, false, false);
                    }
                    s.m_dWidth = lineWidthOriginal;
                }
                else if (line.mtypg != null)
                {
                    mtvpe(line.mtypg, (float)map.mublz, (float)map.mubma);
                }
            }
            // Every line passed in is returned, including lines with no drawn parts.
            return lines.ToArray();
        }
    }
}
