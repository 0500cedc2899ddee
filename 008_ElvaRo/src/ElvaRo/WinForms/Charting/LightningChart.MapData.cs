/*
 * Rebuilds the cached map drawing data for the XY view and collects text labels for the map items.
 * Previous label lists and region data are cleared, and the map is bound to its selected X and Y
 * axes. Each visible layer returned by GetVisibleMapItems is then walked: regions go to
 * HEREmapMeat98t2, lines to HEREmapMeat98t3, and cities are sorted, matched to a population
 * category, clipped to natrc and turned into labels and per-category points. For every label, this
 * method and HEREmapMeat98t3 each add exactly one entry to lmtjw, lmtjx, lmtjy, lmtjz and lmtka,
 * so those five lists stay index-aligned. After the layers, one shape draw data per non-empty
 * population category is added to lmtkb, and the stencils of intensity grid and mesh series are
 * invalidated.
 */
#region Using References
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

#endregion

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        #region Overloads - ChartTables

        void UpdateMapData( )
        {
            // With no XY view, lmtjv is left set, so the lmtjv check below does not stop a later
            // call made once a view exists.
            if ( m_viewXY == null )
            {
                lmtjv = true;
                return;
            }

            Map map = m_viewXY.m_map;
            if ( map != null )
            {
                // The map is re-parented to the view before the early exit, so this also happens
                // when the map type is Off or no rebuild is pending.
                map.ChangeParentChartNode( m_viewXY );
            }

            // Without a map, with map type Off, or with lmtjv false, previously built data is kept
            // as it is.
            if ( map == null || map.m_mapType == Map.MapType.Off || !lmtjv )
            { return; }

#region Release previous map resources
            // Old data is cleared before the axis checks, so when an axis index is out of range
            // the map ends up with nothing to draw rather than stale content.
            m_viewXY.natrm = null;
            map.nvkjn = null;

            // lmtjw, lmtjz and lmtkb are disposed and cleared, while the other lists are only
            // cleared.
            lmtjw.DisposeAllAndClear( );
            lmtjx.Clear( );
            lmtjy.Clear( );
            lmtjz.DisposeAllAndClear( );
            lmtka.Clear( );
            lmtkb.DisposeAllAndClear( );
            m_listMapItemTitles.Clear( );
#endregion
            // Both axis lists must be non-empty and must hold the map's axis indexes; for example,
            // with one X axis and m_iXAxisIndex 1 the method returns here.
            int iCount1 = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            int iCount2 = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

            if ( !( iCount1 > 0 && iCount2 > 0 &&
                   iCount1 > map.m_iXAxisIndex && iCount2 > map.m_iYAxisIndex ) )
            { return; }

            map.natwa = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[ map.m_iXAxisIndex ] : null;
            map.natwb = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[ map.m_iYAxisIndex ] : null;
            var axisY = map.natwb;

            float yPlotAreaTop;
            float yPlotAreaHeight;
            // The graph segment top and height of the Y axis are passed to every
            // LocationToValueCoord call below, which converts map locations into plot-area points.
            axisY.GetGraphSegmentTopAndHeight( out yPlotAreaTop, out yPlotAreaHeight );

            if ( m_viewXY.anabi != View2D.trkou.anabo )
            {
                map.sqrze( true );
            }

            // A non-negative naupo is handed to ReleaseRendererObject by ref before new data is
            // built.
            if ( 0 <= map.naupo )
            {
                ChartExtensions.ReleaseRendererObject( this, ref map.naupo );
            }

            // The map stores the current axis ranges: naups and naupr take the X maximum and
            // minimum, and naupt and naupu take the Y minimum and maximum.
            map.naups = map.natwa.m_dMaximum;
            map.naupr = map.natwa.m_dMinimum;
            map.naupt = axisY.m_dMinimum;
            map.naupu = axisY.m_dMaximum;

            // adjust line primitive threshold values:
            var axisX = map.natwa;
            // These ranges go to both helpers as the visible window used for clipping tests.
            var xMin = axisX.m_dMinimum;
            var xMax = axisX.m_dMaximum;
            var yMin = axisY.m_dMinimum;
            var yMax = axisY.m_dMaximum;

            // The array has one entry per layer, and index i is also used for map.naupq, so both
            // must follow the same layer order.
            MapItem[][] geomItems = map.GetVisibleMapItems();

            // natrm was already set to null above, so returning here leaves no region data.
            if (geomItems == null)
            {
                return;
            }

            var lmts = geomItems.Length;
            // Slots for null or hidden layers stay null; visible layers get an array, and it may
            // be empty.
            m_viewXY.natrm = new MapItem[lmts][];
            m_viewXY.natrn = new Line[lmts][];
            var dataCities = new City[lmts][];

            var mapsPopCatCount = map.m_cityOptions.m_listPopulationCategories.Count;
            // There is one point list per population category, shared by all layers, so each
            // category later becomes a single shape draw data.
            var listOfCities = new List<ElvaRo.RenderingDefinitions.PointFloat>[mapsPopCatCount];
            for ( int ij = 0; ij < mapsPopCatCount; ij++ )
            {
                listOfCities[ ij ] = new List<ElvaRo.RenderingDefinitions.PointFloat>(200);
            }

            for ( int i = 0; i < lmts; i++ )
            {
                if (geomItems[i] != null && map.naupq[i].m_bVisible)
                {
                    // sourceInvalid starts as true and is passed by ref to both helpers; in
                    // HEREmapMeat98t3 it forces line labels to be measured again unless
                    // HEREmapMeat98t2 has cleared it.
                    bool sourceInvalid = true;
                    int cntItems = geomItems[i].Length;
                    var regionsList = new List<Maps.Region>(cntItems);
                    var citiesList = new List<City>(cntItems);
                    var linesList = new List<Line>(cntItems);
                    int j;
                    MapItem geomItem;

                    for (j = 0; j < cntItems; j++)
                    {
                        geomItem = geomItems[i][j];
                        // Items are dispatched by runtime type. Regions are handled at once, lines
                        // and cities are collected, cities are ignored when city type is Off, and
                        // items of any other type are skipped.
                        if (geomItem is Maps.Region)
                        {
                            HEREmapMeat98t2( i, map, axisY, yPlotAreaTop, yPlotAreaHeight, xMin, xMax, yMin, yMax, regionsList, ref sourceInvalid, geomItem as Maps.Region );
                        }
                        else if (geomItem is City && map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
                        {
                            citiesList.Add(geomItem as City);
                        }
                        else if (geomItem is Line)
                        {
                            linesList.Add(geomItem as Line);
                        }
                    }

                    m_viewXY.natrm[ i ] = regionsList.ToArray();

                    // HEREmapMeat98t3 returns null when it has nothing to draw, so natrn slots can
                    // be null even for visible layers.
                    m_viewXY.natrn[ i ] = HEREmapMeat98t3( i, map, axisY, yPlotAreaTop, yPlotAreaHeight, xMin, xMax, yMin, yMax, linesList, ref sourceInvalid );

                    #region Cities

                    if ( map.m_cityOptions.m_cityType != CityOptions.CityType.Off && 0 < citiesList.Count )
                    {
                        var totCities = citiesList.Count;

                        // The Major-type break below stops at the first city under the threshold,
                        // so which cities get labels depends on the order sqrzd produces.
                        citiesList.Sort( map.sqrzd );

                        var mapPoints = new RenderingDefinitions.PointFloat[totCities];
                        for (int ip = 0; ip < totCities; ip++)
                        {
                            mapPoints[ ip ] = citiesList[ ip ].Location.PointDoubleToRenderPoint();
                        }

                        // All city locations are converted in one call, and the result is indexed
                        // in step with citiesList.
                        var lf = m_viewXY.LocationToValueCoord(mapPoints, yPlotAreaTop, yPlotAreaHeight, xMin, xMax, axisX, axisY);
                        var popCats = map.m_cityOptions.m_listPopulationCategories;

                        // nvkjj is overwritten for each layer that has cities, so after the loop
                        // it holds the sorted cities of the last such layer, including cities
                        // skipped below.
                        map.nvkjj = citiesList.ToArray();
                        for (int cityIndex = 0; cityIndex < totCities; cityIndex++)
                        {
                            var city = citiesList[cityIndex];

                            if (map.m_cityOptions.m_cityType == CityOptions.CityType.Major && city.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                            {
                                break;
                            }

                            MapItemTitle title = null;

                            // The search runs from the last category down and takes the first one
                            // whose MinPopulation is at most the population. For example, with
                            // minimums 0, 100000 and 1000000 and a population of 250000, index 1
                            // is chosen. If nothing matches, title stays null, categoryIndex ends
                            // at -1, and the title check skips the city before listOfCities is
                            // indexed.
                            int categoryIndex = popCats.Count - 1;
                            for (; 0 <= categoryIndex; categoryIndex--)
                            {
                                if (popCats[categoryIndex].MinPopulation <= city.Population)
                                {
                                    title = popCats[categoryIndex].m_cityTitle;

                                    // The matched category's title is re-parented to that category
                                    // every time a city uses it.
                                    title.ChangeParentChartNode(map.m_cityOptions.m_listPopulationCategories[categoryIndex]);

                                    break;
                                }
                            }

                            if (title != null && title.m_bVisible)
                            {
                                float x, y;

                                x = lf[cityIndex].X;
                                y = lf[cityIndex].Y;

                                // Only cities whose converted point lies inside natrc, with edges
                                // counted as inside, get a label and a stamp point.
                                if (m_viewXY.natrc.Left <= x &&
                                    x <= m_viewXY.natrc.Right &&
                                    m_viewXY.natrc.Top <= y &&
                                    y <= m_viewXY.natrc.Bottom)
                                {
                                    var cityLabelStyle = title.m_font;

                                    var temp = new BatchTextDrawItem(city, title, city.m_strName,
                                        new ElvaRo.RenderingDefinitions.PointFloat(x, y), cityLabelStyle, title.m_color,
                                        ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, title.m_dAngle,
                                        ref city.m_rectSize);

                                    // The label is measured only when m_bAnchorUpdate is set;
                                    // otherwise the cached m_rectSize passed by ref is reused. A
                                    // drop shadow enlarges the rectangle by the absolute offset,
                                    // so 80x14 with offset (2,-3) becomes 82x17, and a
                                    // high-contrast shadow adds 2 to each dimension.
                                    if (city.m_bAnchorUpdate)
                                    {
                                        city.m_bAnchorUpdate = false;
                                        city.m_rectSize = lmtgt(temp.m_strText, temp.m_font);
                                        if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
                                        {
                                            city.m_rectSize.Size = new ElvaRo.RenderingDefinitions.SizeFloat(city.m_rectSize.Width + Math.Abs(title.m_shadow.m_offset.m_iX),
                                                city.m_rectSize.Height + Math.Abs(title.m_shadow.m_offset.m_iY));
                                        }
                                        else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
                                        {
                                            city.m_rectSize.Size = new ElvaRo.RenderingDefinitions.SizeFloat(city.m_rectSize.Width + 2, city.m_rectSize.Height + 2);
                                        }

                                        temp.m_rectFTextMeasured = city.m_rectSize;
                                    }

                                    // The rectangle is centred horizontally on x with its bottom
                                    // edge at y: 82x17 at (300,200) gives left 259 and top 183.
                                    // The text point then moves up by half the height to 191.5,
                                    // the middle of 183..200, so centre-aligned text sits inside
                                    // the rectangle.
                                    city.m_rectSize.Location = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                                    city.m_rectSize.Translate(x - city.m_rectSize.Width / 2, y - city.m_rectSize.Height);
                                    temp.m_pnLocation.Y -= city.m_rectSize.Height / 2;

                                    this.lmtjw.Add(temp);
                                    this.lmtjx.Add(city.m_rectSize);
                                    // City labels use rotation 0; each of the five aligned lists
                                    // gets one entry for this label.
                                    this.lmtjy.Add(0);
                                    this.lmtjz.Add(title.m_shadow);
                                    this.lmtka.Add(i);

                                    // The stamp point is truncated to whole pixels and goes into
                                    // the list of the matched category.
                                    listOfCities[ categoryIndex ].Add(new ElvaRo.RenderingDefinitions.PointFloat((int) x, (int) y));

                                    this.m_listMapItemTitles.Add(title);
                                }
                            }
                        }

                        dataCities[ i ] = citiesList.ToArray();
                    }

                    #endregion // Cities
                } // visible map layer
            } // foreach map layer


            // nvkji receives all category lists, empty ones included, while draw data is made only
            // for categories that have points, using each category's point style.
            if ( map.m_cityOptions.m_cityType != CityOptions.CityType.Off )
            {
                m_viewXY.m_map.nvkji = listOfCities;

                for ( int i = 0; i < mapsPopCatCount; i++ )
                {
                    var size = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[ i ].m_pointStyle;

                    if ( 0 < listOfCities[ i ].Count )
                    {
                        global::ElvaRo.RenderingEngine.DrawData cityStamp = null;

                        m_rd.MakeShapeListDrawData
                            (
                             ref cityStamp,
                             listOfCities[ i ].ToArray(),
                             size.ToShapeSettings( ),
                             !m_viewXY.m_map.m_bMouseInteraction,
                             false,
                             null,
                             PointColoringTarget.Off
                            );

                        lmtkb.Add(cityStamp);
                    }
                }
            }

            // lmtct and lmtcs are saved here and restored after the InvalidateStencil calls, so
            // any change made to them during those calls is undone.
            int tcore = lmtct;
            int tcore2 = lmtcs;

            // Each intensity grid and mesh series has its stencil invalidated after the map data
            // is rebuilt.
            if ( m_viewXY.m_listIntensityGridSeries != null && m_viewXY.m_listIntensityGridSeries.Count > 0 )
            {
                var count = m_viewXY.m_listIntensityGridSeries.Count;
                for ( int i = 0; i < count; i++ )
                {
                    m_viewXY.m_listIntensityGridSeries[ i ].InvalidateStencil();
                }
            }

            if ( m_viewXY.m_listIntensityMeshSeries != null && 0 < m_viewXY.m_listIntensityMeshSeries.Count )
            {
                var count = m_viewXY.m_listIntensityMeshSeries.Count;
                for ( int i = 0; i < count; i++ )
                {
                    m_viewXY.m_listIntensityMeshSeries[ i ].InvalidateStencil();
                }
            }

            lmtct = tcore;
            lmtcs = tcore2;
        }

        /// <summary>
        /// Builds line draw data for one layer's lines and adds their name labels to the shared
        /// label lists. It returns the lines as an array, or null when there are no lines, the
        /// layer is a PointLayer, or the line draw style is Off.
        /// </summary>
        Line[] HEREmapMeat98t3( int layerIndex, Map map, AxisY axisY, float plotAreaTop, float plotAreaHeight, double xMin, double xMax, double yMin, double yMax, List<Line> lines, ref bool titleSizeUpdateRequired )
        {
            if (lines == null || lines.Count == 0 || map.naupq[layerIndex] is PointLayer)
            {
                return null;
            }

            var lLayer = map.naupq[layerIndex] as LineLayer;
            var arLayer = map.naupq[layerIndex] as RegionLayer;

            var lAxisX = map.natwa;

            ViewAspectRatio lAspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;

            if ( lLayer.m_lineDrawStyle == Map.DrawStyle.Off )
            {
                return null;
            }

            // When any of these view-wide conditions holds, every line is rebuilt; otherwise a
            // line is rebuilt only when its naupl is null or its m_HasRenderedStampRawLinesUpdated
            // flag is set.
            bool dataUpdateRequired = m_viewXY.anabi == View2D.trkou.anabk || m_viewXY.anabi == View2D.trkou.anabo || m_viewXY.m_bResizing || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender || lAspectRatio == ViewAspectRatio.AutoLatitude || map.nvkjh;

            // This coefficient is the aspect of the axis data divided by the pixel aspect of
            // natrc. X range 360 and Y range 180 on an 800x400 rect give 1, which leaves angles
            // unchanged; on an 800x800 rect the coefficient is 2.
            var viewVsRectAspectRatio = ( lAxisX.m_dMaximum - lAxisX.m_dMinimum ) / ( axisY.m_dMaximum - axisY.m_dMinimum );
            var axisAspect = (double) m_viewXY.natrc.Width / (double) m_viewXY.natrc.Height;
            var manualAnisotropCorrectionCoefficient = viewVsRectAspectRatio / axisAspect;

            // These float copies of the range are compared with the float map points below.
            var draw_MapMinX = (float) xMin;
            var draw_MapMaxX = (float) xMax;
            var draw_MapMinY = (float) yMin;
            var draw_MapMaxY = (float) yMax;

            for (int lineLayerLinesCount = lines.Count,
                 count = lineLayerLinesCount, j = 0; j < count; j++)
            {
                Line line = lines[j];

                // naupl is cleared on rebuild; if every strip is culled it stays null, and that
                // alone forces another rebuild on the next call.
                bool hasRenderedStampSourceDataUpdate = dataUpdateRequired || line.naupl == null ||
                                                  line.m_HasRenderedStampRawLinesUpdated;

                if ( hasRenderedStampSourceDataUpdate)
                {
                    line.naupl = null;
                }

                // naupi holds one raw strip per entry. A strip whose first point is inside the
                // window is kept without further testing; any other strip is kept only if it
                // intersects the window.
                int countRawLineMapPoints = line.naupi.Length;
                var realDataStampsRacksStripMarkerPointsList = new List<ElvaRo.RenderingDefinitions.PointFloat[]>(countRawLineMapPoints);

                bool hasReducedData = false;

                for ( int rawlineIndex = 0; rawlineIndex < countRawLineMapPoints; rawlineIndex++ )
                {
                    SharedFont textStyle;
                    ColorRD textColor;
                    MapItemTitle formatting;
                    bool titleVisible;

                    // Without a rebuild, strips are neither culled nor converted, but their labels
                    // are still produced below on every call.
                    if ( hasRenderedStampSourceDataUpdate )
                    {
                        var curRawLine = line.naupi[ rawlineIndex ];

                        if (curRawLine == null || curRawLine.Length < 1)
                        {
                            continue;
                        }

                        var pntMap = curRawLine[0];

                        if ( draw_MapMinX <= pntMap.X && pntMap.X <= draw_MapMaxX &&
                            draw_MapMinY <= pntMap.Y && pntMap.Y <= draw_MapMaxY )
                        {
                        }
                        else
                        {
                            // The window rectangle is passed in the order minX, maxY, maxX, minY.
                            if (
                                !UpdatePathGeometry_GeometryIntersectsWithRectangle( curRawLine, pntMap, draw_MapMinX, draw_MapMaxY,
                                                                     draw_MapMaxX, draw_MapMinY ) )
                            {
                                // A culled strip sets hasReducedData, which is stored in
                                // m_HasRenderedStampRawLinesUpdated and forces a rebuild next
                                // call, so culled strips are tested again after a pan or zoom.
                                hasReducedData = true;
                                continue;
                            }
                        }

                        ElvaRo.RenderingDefinitions.PointFloat[] pntMapTable = m_viewXY.LocationToValueCoord( line.naupi[ rawlineIndex ], plotAreaTop, plotAreaHeight, xMin, xMax, lAxisX, axisY );
                        realDataStampsRacksStripMarkerPointsList.Add( pntMapTable );
                    }

                    // Identify text label
                    textStyle = null;
                    textColor = ColorRD.Black;
                    formatting = null;
                    titleVisible = true;
                    // Only Other, River and Road layers get name labels; the continue skips only
                    // the label, because the strip was already added.
                    if ( lLayer.m_layerType == MapLayer.LayerType.Other )
                    {
                        formatting = map.m_otherOptions.m_itemNameTextStyle;
                    }
                    else if ( lLayer.m_layerType == MapLayer.LayerType.River )
                    {
                        formatting = map.m_riverOptions.m_itemNameTextStyle;
                    }
                    else if ( lLayer.m_layerType == MapLayer.LayerType.Road )
                    {
                        formatting = map.m_roadOptions.m_itemNameTextStyle;
                    }
                    else
                    {
                        continue;
                    }

                    if (formatting != null)
                    {
                        titleVisible = formatting.m_bVisible;
                        textStyle = formatting.m_font;
                        textColor = formatting.m_color;
                    }

                    // naupj supplies one label anchor per strip and naupk one rotation per strip,
                    // so a line with several strips can get several labels.
                    if ( titleVisible && line.Name != null && 0 < line.Name.Length )
                    {
                        ElvaRo.RenderingDefinitions.PointFloat[] labelRawRetainedMapP = { line.naupj[ rawlineIndex ] };

                        var labelRenderedPoints = m_viewXY.LocationToValueCoord(
                            labelRawRetainedMapP,
                            plotAreaTop, plotAreaHeight, xMin, xMax, lAxisX, axisY);

                        var labelRenderedPoint = labelRenderedPoints[0];
                        // The anchor is truncated to whole pixels.
                        labelRenderedPoint.X = (int)labelRenderedPoint.X;
                        labelRenderedPoint.Y = (int)labelRenderedPoint.Y;

                        // label rotation
                        var textRenderedRotation = line.naupk[rawlineIndex];
                        // Rotation is corrected for unequal axis scaling except at 0 and at exact
                        // verticals such as 90 or -270. For example, 30 degrees with coefficient 2
                        // gives atan(0.577 x 2), about 49.1 degrees; the result always lies
                        // between -90 and 90.
                        if ( textRenderedRotation > 0 && textRenderedRotation % 180 != 90 ||
                            textRenderedRotation < 0 && textRenderedRotation % -180 != -90 )
                        {
                            textRenderedRotation = MathRoutines.RadiansAsDegrees(
                                Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(textRenderedRotation)) * manualAnisotropCorrectionCoefficient));

                            // invert transform if axis is reversed
                            if (map.natwb.m_bReversed)
                            {
                                // With a reversed Y axis the angle is mirrored through atan2(-sin,
                                // cos), so 49.1 degrees becomes -49.1.
                                double tang = MathRoutines.DegreesAsRadians(textRenderedRotation);
                                var cos = Math.Cos(tang);
                                textRenderedRotation = MathRoutines.RadiansAsDegrees(Math.Atan2(-(Math.Sin(tang)), cos));
                            }
                        }

                        var temp = new BatchTextDrawItem(line, null, line.m_strName, labelRenderedPoint,
                            textStyle, textColor, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, textRenderedRotation,
                            ref line.naupg);

                        // The flag is ORed, so once it is true, every later label in this layer is
                        // measured again, and the value goes back to the caller through ref.
                        titleSizeUpdateRequired |= line.nauph;
                        if (titleSizeUpdateRequired)
                        {
                            line.nauph = false;
                            line.naupg = lmtgt(temp.m_strText, temp.m_font);
                            temp.m_rectFTextMeasured = line.naupg;
                        }

                        // The rectangle is centred on the anchor with integer edges: 60x12 at
                        // (400,300) gives left 370 and top 294.
                        line.naupg.Location = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                        line.naupg.Translate((int)(labelRenderedPoint.X - line.naupg.Width / 2),
                                                    (int)(labelRenderedPoint.Y - line.naupg.Height / 2));

                        lmtjw.Add(temp);
                        lmtjx.Add(line.naupg);
                        // Unlike city labels, line labels store their corrected rotation in lmtjy.
                        lmtjy.Add(textRenderedRotation);
                        lmtjz.Add(formatting.m_shadow);
                        lmtka.Add(layerIndex);
                    }
                }

                line.m_HasRenderedStampRawLinesUpdated = hasReducedData;

                // Draw data is built only on rebuild, and only if at least one strip survived
                // culling.
                if (hasRenderedStampSourceDataUpdate && 0 < realDataStampsRacksStripMarkerPointsList.Count)
                {
                    line.naupl = new global::ElvaRo.RenderingEngine.DrawData[realDataStampsRacksStripMarkerPointsList.Count];

                    LineStyle lineFormatting = null;
                    float lineOriginalWidth;
                    float lineCalcWidthCalc;
                    int cntMapLineStrips;

                    // Update width params
                    switch (lLayer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            if (arLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineFormatting = map.m_lakeOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Land:
                            if (arLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineFormatting = map.m_landOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.River:
                            if (lLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineFormatting = map.m_riverOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Road:
                            if (lLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineFormatting = map.m_roadOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Other:
                            if (lLayer != null && lLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineFormatting = map.m_otherOptions.m_lineStyle;
                            }
                            else if (arLayer != null && arLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                lineFormatting = map.m_otherOptions.m_lineStyle;
                            }
                            break;
                        default:
                            continue;
                    }
                    // With auto adjust, the coefficient is 18 divided by the larger of the X and Y
                    // ranges, clamped to 0.5..10. Ranges 36 and 20 give 0.5, a range of 360 gives
                    // 0.05 clamped to 0.5, and a range of 1 gives 18 clamped to 10.
                    var mapLayerWidthCoeff = (float) lLayer.m_dLineWidthCoeff;
                    if (lLayer.m_bAutoAdjustLineWidth)
                    {
                        var diffX = xMax - xMin;
                        if (diffX < yMax - yMin)
                        {
                            diffX = yMax - yMin;
                        }
                        mapLayerWidthCoeff = 18f / (float) diffX;
                        if (mapLayerWidthCoeff < 0.5f)
                        {
                            mapLayerWidthCoeff = 0.5f;
                        }
                        else if (10f < mapLayerWidthCoeff)
                        {
                            mapLayerWidthCoeff = 10f;
                        }
                    }
                    if (lLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        lineFormatting = line.m_lineStyle;
                    }
                    // The style's width is overwritten for these draw data calls and restored
                    // afterwards. The new width is the line's own width times the coefficient,
                    // with 0 replaced by the coefficient and a cap of 10; width 2 with coefficient
                    // 0.5 gives 1.
                    lineOriginalWidth = (float)lineFormatting.m_dWidth;
                    lineCalcWidthCalc = (float)(line.m_lineStyle.m_dWidth * mapLayerWidthCoeff);
                    if (lineCalcWidthCalc == 0f)
                    {
                        // exception for lines of width 0; use width from map layer
                        lineCalcWidthCalc = mapLayerWidthCoeff;
                    }
                    if (10f < lineCalcWidthCalc)
                    {
                        lineCalcWidthCalc = 10f;
                    }
                    lineFormatting.m_dWidth = lineCalcWidthCalc;

                    // Render lines
                    cntMapLineStrips = realDataStampsRacksStripMarkerPointsList.Count;
                    for ( int k = 0; k < cntMapLineStrips; k++ )
                    {
                        // Each surviving strip gets one draw data in order, and culled strips
                        // leave no slot, so naupl indexes need not match naupi indexes.
                        line.naupl[ k ] = m_rd.MakeLineDrawData( realDataStampsRacksStripMarkerPointsList[ k ],
                                                                     false,
                                                                     (float)lineFormatting.m_dWidth,
                                                                     ChartExtensions.ToLineDash( lineFormatting.m_enumPattern ),
                                                                     lineFormatting.m_iPatternScale,
                                                                     (ElvaRo.RenderingDefinitions.LineAntialias)lineFormatting.m_enumAntiAliasing,
                                                                     lineFormatting.natja.ToArgb(),
                                                                     lineFormatting.natjn,
                                                                     true,
                                                                     false,
                                                                     false);
                    }

                    // Restore line width
                    lineFormatting.m_dWidth = lineOriginalWidth;
                }
                else if (line.naupl != null)
                {
                    // Existing stamps are kept and only moved by the map's stored pan offsets.
                    PanMapDrawData(line.naupl, map.nvkjv, map.nvkjw);
                }
            }

            // Every line is returned, including lines with no draw data.
            return lines.ToArray();
        }
#endregion
    }
}
