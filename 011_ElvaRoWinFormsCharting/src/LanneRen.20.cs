/*
 * Rebuilds the screen-space content of a map in the XY view from the current axis ranges: regions,
 * line features with their titles, city labels and city point shapes. InvalidateMapTree walks each
 * visible layer returned by Map.GetVisibleMapItems, sends regions to translateRegionPre and lines
 * to translateLines, and handles cities itself. Cities here and lines in translateLines append to
 * the same label lists oapiu to oapiy at matching positions, so those lists are cleared together
 * before each rebuild. With no XY view, both methods only set oapit, and the rebuild part of
 * InvalidateMapTree runs only while oapit is set.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewXY.Axes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// With a view present, only a map flagged m_mapReady gets RefreshMap, and the flag is then
        /// cleared, so repeated calls do nothing until it is set true again.
        /// </summary>
        void InvalidateMap()
        {
            if (m_viewXY == null)
            {
                oapit = true;
            }
            else
            {
                Map map = m_viewXY.m_map;
                if (map != null)
                {
                    if (map.m_mapReady)
                    {
                        map.RefreshMap();
                        map.m_mapReady = false;
                    }
                }
            }
        }

        /// <summary>
        /// TranslateRegionsAndCities__MT runs on every call that has a view and a map. The rest of
        /// the method, which refills the label and shape lists, runs only when the map is on and
        /// oapit is set.
        /// </summary>
        void InvalidateMapTree()
        {
            if (m_viewXY == null)
            {
                oapit = true;
            }
            else
            {
                // translate map object:
                Map map = m_viewXY.m_map;
                if (map != null)
                {
                    map.TranslateRegionsAndCities__MT(m_viewXY);
                }
                // Returning here leaves the earlier label and shape lists untouched.
                if (map == null || map.m_mapType == Map.MapType.Off || !oapit)
                {
                    return;
                }
                // The seven lists are emptied together because the label lists are read by a
                // shared index. oapiu, oapix and oapiz go through DisposeAllAndClear, and the
                // others through Clear.
                m_viewXY.m_mapVisibleItems = null;
                map.m_map_visibleItems = null;
                oapiu.DisposeAllAndClear();
                oapiv.Clear();
                oapiw.Clear();
                oapix.DisposeAllAndClear();
                oapiy.Clear();
                oapiz.DisposeAllAndClear();
                oapja.Clear();
                // The map's axis indexes must fall inside the view's axis lists. For example, with
                // two X axes and m_iXAxisIndex 2 the method returns after the lists were cleared,
                // leaving the map with no labels.
                int axisCountX = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0;
                int axisCountY = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
                if (axisCountX <= 0 || axisCountY <= 0 || axisCountX <= map.m_iXAxisIndex || axisCountY <= map.m_iYAxisIndex)
                {
                    return;
                }
                map.m_xAxis = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[map.m_iXAxisIndex] : null;
                map.m_yAxis = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes[map.m_iYAxisIndex] : null;
                AxisY axis_Y = map.m_yAxis;
                axis_Y.GetGraphSegmentTopAndHeight(out float top_Y, out float span_Y);
                if (m_viewXY.m_zoomPanState != ZoomPanState.Idle)
                {
                    map.ToggleTooBigMap(true);
                }
                // store variables related to this chart:
                if (0 <= map.m_iMapChangeCounter)
                {
                    InternalRoutines.UpdateMapChangeCounter(this, ref map.m_iMapChangeCounter);
                }
                map.m_axisMaximumSaved_X = map.m_xAxis.m_dMaximum; map.m_axisMinimumSaved_X = map.m_xAxis.m_dMinimum;
                map.m_axisMinimumSaved_Y = axis_Y.m_dMinimum; map.m_axisMaximumSaved_Y = axis_Y.m_dMaximum;
                AxisX axis_X = map.m_xAxis;
                double start_X = axis_X.m_dMinimum;
                double end_X = axis_X.m_dMaximum;
                double start_Y = axis_Y.m_dMinimum;
                double end_Y = axis_Y.m_dMaximum;
                MapItem[][] mapItems_Array = map.GetVisibleMapItems();
                if (mapItems_Array == null)
                {
                    return;
                }
                int layerCount = mapItems_Array.Length;
                // There is one slot per layer. Layers that are null or hidden keep null slots in
                // both arrays.
                m_viewXY.m_mapVisibleItems = new MapItem[layerCount][];
                m_viewXY.m_mapVisibleItems_lines = new Line[layerCount][];
                City[][] visibleItems_Cities = new City[layerCount][];
                int cityCat_Count = map.m_cityOptions.m_listPopulationCategories.Count;
                // Each population category gets its own list of screen points for the cities drawn
                // in that category.
                List<RenderingDefinitions.PointFloat>[] cityCat_points = new List<RenderingDefinitions.PointFloat>[cityCat_Count];
                for (int cityCatIndex = 0; cityCatIndex < cityCat_Count; cityCatIndex++)
                {
                    cityCat_points[cityCatIndex] = new List<RenderingDefinitions.PointFloat>(200);
                }
                for (int layerCounter = 0; layerCounter < layerCount; layerCounter++)
                {
                    if (mapItems_Array[layerCounter] != null && map.m_map_layers[layerCounter].m_bVisible)
                    {
                        // visibilityValue starts true for each layer and is passed by reference to
                        // translateRegionPre and translateLines, so either can read and change it.
                        bool visibilityValue = true;
                        var mapItems_Level = mapItems_Array[layerCounter];
                        int mapItems_Length = mapItems_Level.Length;
                        List<Region> visibleItems = new List<Region>(mapItems_Length);
                        List<City> visibleItems_City = new List<City>(mapItems_Length);
                        List<Line> visibleItems_Line = new List<Line>(mapItems_Length);
                        for (int mapLevelCounter = 0; mapLevelCounter < mapItems_Length; mapLevelCounter++)
                        {
                            var mapItem = mapItems_Level[mapLevelCounter];
                            // Items are split by kind. Regions go to translateRegionPre, which
                            // fills visibleItems. Cities are kept only while the city type is not
                            // Off. Lines wait for translateLines. Items of any other kind are
                            // dropped.
                            if (mapItem is Region regionItem)
                            {
                                translateRegionPre(layerCounter, map, axis_Y, top_Y, span_Y, start_X, end_X, start_Y, end_Y, visibleItems, ref visibilityValue, regionItem);
                            }
                            else if (mapItem is City cityItem && map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
                            {
                                visibleItems_City.Add(cityItem);
                            }
                            else if (mapItem is Line lineItem)
                            {
                                visibleItems_Line.Add(lineItem);
                            }
                        }
                        m_viewXY.m_mapVisibleItems[layerCounter] = visibleItems.ToArray();
                        m_viewXY.m_mapVisibleItems_lines[layerCounter] = translateLines(layerCounter, map, axis_Y, top_Y, span_Y, start_X, end_X, start_Y, end_Y, visibleItems_Line, ref visibilityValue);
                        // Cities:
                        if (map.m_cityOptions.m_cityType != CityOptions.CityType.Off && 0 < visibleItems_City.Count)
                        {
                            int visibleCityCount = visibleItems_City.Count;
                            // The Major mode below stops at the first city under
                            // m_uiMajorCityPopulation. That requires this sort to place every city
                            // at or above that population before any smaller one.
                            visibleItems_City.Sort(map.cityComparer);
                            PointFloat[] coordArray_Drawing = new PointFloat[visibleCityCount];
                            for (int i = 0; i < visibleCityCount; i++)
                            {
                                coordArray_Drawing[i] = InternalRoutines.ToPointFloat(visibleItems_City[i].Location);
                            }
                            // All city locations of the layer are translated in one call, so
                            // coordArray_Rendering[i] matches visibleItems_City[i].
                            RenderingDefinitions.PointFloat[] coordArray_Rendering = m_viewXY.TranslatePointCoordsArrayDD(coordArray_Drawing, top_Y, span_Y, start_X, end_X, axis_X, axis_Y);
                            var popCatList = map.m_cityOptions.m_listPopulationCategories;
                            map.m_visibleCities = visibleItems_City.ToArray();

                            for (int cityCounter = 0; cityCounter < visibleCityCount; cityCounter++)
                            {
                                City city = visibleItems_City[cityCounter];
                                if (map.m_cityOptions.m_cityType == CityOptions.CityType.Major && city.m_uiPopulation < map.m_cityOptions.m_uiMajorCityPopulation)
                                {
                                    // rest of the cities are smaller than minimum population to be major city. major cities are always first in list.
                                    break;
                                }
                                MapItemTitle mapItemTitle = null;
                                // use smaller origins first (descending)
                                int popCatOrigin_Index = popCatList.Count - 1;
                                // The search runs from the last category to the first and takes
                                // the first category whose MinPopulation the city reaches. With
                                // categories at 0, 100000 and 1000000, a city of 250000 fails
                                // index 2 and lands in index 1. A city below every minimum gets no
                                // title and no shape.
                                for (; 0 <= popCatOrigin_Index; popCatOrigin_Index--)
                                {
                                    if (popCatList[popCatOrigin_Index].MinPopulation <= city.Population)
                                    {
                                        mapItemTitle = popCatList[popCatOrigin_Index].m_cityTitle;
                                        mapItemTitle.SetDefaultStyle(map.m_cityOptions.m_listPopulationCategories[popCatOrigin_Index]);
                                        break;
                                    }
                                }
                                // A city gets a label and a point in cityCat_points only if its
                                // title is visible and its point lies inside m_map_visibleArea,
                                // edges included. A hidden title therefore also hides the city
                                // shape.
                                if (mapItemTitle != null && mapItemTitle.m_bVisible)
                                {
                                    float posx = coordArray_Rendering[cityCounter].X;
                                    float posy = coordArray_Rendering[cityCounter].Y;
                                    if (!(posx < m_viewXY.m_map_visibleArea.Left) && !(m_viewXY.m_map_visibleArea.Right < posx) &&
                                        !(posy < m_viewXY.m_map_visibleArea.Top) && !(m_viewXY.m_map_visibleArea.Bottom < posy))
                                    {
                                        RenderFont font = mapItemTitle.m_textFont;
                                        GdiStringItem gdiStrItem = new GdiStringItem(city, mapItemTitle, city.m_strName, new RenderingDefinitions.PointFloat(posx, posy), font, mapItemTitle.m_textColor, GdiTextAlignment.Center, GdiTextAlignment.Center, mapItemTitle.m_dAngle, ref city.m_gdiStringSize);
                                        // The text is measured through oapfv only when the city's
                                        // title is flagged invalid; otherwise the cached size is
                                        // reused. A drop shadow adds the absolute shadow offsets,
                                        // so 40 by 12 with offset (3, -2) becomes 43 by 14. High
                                        // contrast adds 2 each way.
                                        if (city.m_bGdiTitle_Invalidate)
                                        {
                                            city.m_bGdiTitle_Invalidate = false;
                                            city.m_gdiStringSize = oapfv.Invoke(gdiStrItem.m_strText, gdiStrItem.m_font);
                                            if (mapItemTitle.m_shadow.m_style == TextShadowStyle.DropShadow)
                                            {
                                                city.m_gdiStringSize.Size = new RenderingDefinitions.SizeFloat(city.m_gdiStringSize.Width + Math.Abs(mapItemTitle.m_shadow.m_offset.m_iX), city.m_gdiStringSize.Height + Math.Abs(mapItemTitle.m_shadow.m_offset.m_iY));
                                            }
                                            else if (mapItemTitle.m_shadow.m_style == TextShadowStyle.HighContrast)
                                            {
                                                city.m_gdiStringSize.Size = new RenderingDefinitions.SizeFloat(city.m_gdiStringSize.Width + 2, city.m_gdiStringSize.Height + 2);
                                            }
                                            gdiStrItem.m_stringSize = city.m_gdiStringSize;
                                        }
                                        // The box is centred horizontally on the point, with its
                                        // bottom edge on it. The text anchor is raised by half the
                                        // box height. With posy 100 and height 20, the box spans
                                        // 80 to 100 and the text centre sits at 90.
                                        city.m_gdiStringSize.Location = new RenderingDefinitions.PointFloat(0, 0);
                                        city.m_gdiStringSize.SetPositionLT(posx - city.m_gdiStringSize.Width / 2, posy - city.m_gdiStringSize.Height);
                                        gdiStrItem.m_point.Y -= (city.m_gdiStringSize.Height / 2);
                                        // These five adds keep oapiu to oapiy the same length, so
                                        // one index gives a label's item, box, angle, shadow and
                                        // layer. Only city titles also go to oapja.
                                        oapiu.Add(gdiStrItem);
                                        oapiv.Add(city.m_gdiStringSize);
                                        oapiw.Add(0);// no rotation in map title
                                        oapix.Add(mapItemTitle.m_shadow);
                                        oapiy.Add(layerCounter);
                                        cityCat_points[popCatOrigin_Index].Add(new RenderingDefinitions.PointFloat((int)posx, (int)posy));
                                        oapja.Add(mapItemTitle);
                                    }
                                }
                            }
                            visibleItems_Cities[layerCounter] = visibleItems_City.ToArray();
                        }
                    }
                }
                // draw city shape graphics
                if (map.m_cityOptions.m_cityType != CityOptions.CityType.Off)
                {
                    m_viewXY.m_map.m_visibleCities_points = cityCat_points;
                    for (int cityCatIndex = 0; cityCatIndex < cityCat_Count; cityCatIndex++)
                    {
                        PointShapeStyle pss = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[cityCatIndex].m_pointStyle;
                        if (0 < cityCat_points[cityCatIndex].Count)
                        {
                            PointTriangularShapes popCat_gfx = null;
                            m_rd.RenderTriangularShapes(ref popCat_gfx, cityCat_points[cityCatIndex].ToArray(), InternalRoutines.ToRenderShape(pss), !m_viewXY.m_map.m_bMouseInteraction, false, null, PointColoringTarget.Off);
                            oapiz.Add(popCat_gfx);
                        }
                    }
                }
                // oapci and oapch are saved before the stencils are invalidated and restored
                // afterwards, so those calls cannot leave them changed.
                int saved_ci = oapci;
                int saved_ch = oapch;
                if (m_viewXY.m_listIntensityGridSeries != null && m_viewXY.m_listIntensityGridSeries.Count > 0)
                {
                    for (int gridCount = m_viewXY.m_listIntensityGridSeries.Count, gridIndex = 0; gridIndex < gridCount; gridIndex++)
                    {
                        m_viewXY.m_listIntensityGridSeries[gridIndex].InvalidateStencil();
                    }
                }
                if (m_viewXY.m_listIntensityMeshSeries != null && 0 < m_viewXY.m_listIntensityMeshSeries.Count)
                {
                    for (int meshCount = m_viewXY.m_listIntensityMeshSeries.Count, meshIndex = 0; meshIndex < meshCount; meshIndex++)
                    {
                        m_viewXY.m_listIntensityMeshSeries[meshIndex].InvalidateStencil();
                    }
                }
                oapci = saved_ci;
                oapch = saved_ch;
            }
        }

        /// <summary>
        /// Translates one layer's lines to screen space, renders their segments and appends title
        /// entries for named lines on River, Road and Other layers. Screen geometry is cached on
        /// each Line. Without a reason to recalculate, the cached render items are only recoloured.
        /// The lines passed in are returned whether or not anything was drawn.
        /// </summary>
        Line[] translateLines(int layerCounter, Map map, AxisY axis_Y, float top_Y, float span_Y,
            double start_X, double end_X, double start_Y, double end_Y, List<Line> visibleItems_Line,
            ref bool visibilityValue)
        {
            if (visibleItems_Line == null || visibleItems_Line.Count == 0 || map.m_map_layers[layerCounter] is PointLayer)
            {
                return null;
            }
            LineLayer lineLayer = map.m_map_layers[layerCounter] as LineLayer;
            RegionLayer regionLayer = map.m_map_layers[layerCounter] as RegionLayer;
            // The layer is read as a line layer or a region layer. Its draw style decides whether
            // lines are drawn at all and whose style they use.
            Map.DrawStyle layerDrawStyle = (lineLayer != null) ? lineLayer.m_lineDrawStyle : regionLayer.m_lineDrawStyle;
            AxisX axis_X = map.m_xAxis;
            ViewAspectRatio mapAspectRatio = m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            if (layerDrawStyle == Map.DrawStyle.Off)
            {
                return null;
            }
            // Any one of these conditions makes every line of the layer recompute its geometry
            // instead of reusing the cache.
            bool isZooming = m_viewXY.m_zoomPanState == ZoomPanState.Zooming || m_viewXY.m_zoomPanState == ZoomPanState.Panning
                || m_viewXY.m_bResizing || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender
                || mapAspectRatio == ViewAspectRatio.AutoLatitude || map.m_map_options_isChanged;
            // gRatFinal divides the data aspect ratio by the pixel aspect ratio of the visible
            // area. X range 360 and Y range 180 in an 800 by 400 area give 2 / 2 = 1, leaving
            // angles unchanged.
            double xDivGRatio = (axis_X.m_dMaximum - axis_X.m_dMinimum) / (axis_Y.m_dMaximum - axis_Y.m_dMinimum);
            double gRatWithMapAspect = (double)m_viewXY.m_map_visibleArea.Width / (double)m_viewXY.m_map_visibleArea.Height;
            double gRatFinal = xDivGRatio / gRatWithMapAspect;
            float axis_X_Min_flt = (float)start_X;
            float axis_X_Max_flt = (float)end_X;
            float axis_Y_Min_flt = (float)start_Y;
            float axis_Y_Max_flt = (float)end_Y;
            for (int i = 0, line_Length = visibleItems_Line.Count; i < line_Length; i++)
            {
                Line line = visibleItems_Line[i];
                // When calc is false, no segment is translated and segments_list stays empty.
                bool calc = (isZooming) || line.m_coordsArray_segments_screenSpace == null || line.m_map_options_isChanged;
                if (calc)
                {
                    line.m_coordsArray_segments_screenSpace = null;
                }
                int segments_length = line.m_coordsArray_segments.Length;
                var segments_list = new List<RenderingDefinitions.PointFloat[]>(segments_length);
                bool invalid_axis_calc = false;
                for (int segment_index = 0; segment_index < segments_length; segment_index++)
                {
                    if (calc)
                    {
                        PointFloat[] singleArray_LogSpace = line.m_coordsArray_segments[segment_index];
                        if (singleArray_LogSpace == null || singleArray_LogSpace.Length < 1)
                        {
                            continue;
                        }
                        // is _first_ point in the segment visible?
                        PointFloat pt = singleArray_LogSpace[0];
                        // Only the first point is tested against the axis ranges. If it lies
                        // outside, overlap decides. A rejected segment is skipped and sets
                        // invalid_axis_calc.
                        if (!(axis_X_Min_flt <= pt.X && pt.X <= axis_X_Max_flt && axis_Y_Min_flt <= pt.Y && pt.Y <= axis_Y_Max_flt))
                        {
                            // First point not visible
                            if (!overlap(singleArray_LogSpace, pt, axis_X_Min_flt, axis_Y_Max_flt, axis_X_Max_flt, axis_Y_Min_flt))
                            {
                                invalid_axis_calc = true;
                                continue;
                            }
                        }
                        RenderingDefinitions.PointFloat[] singleArray_Drawing = m_viewXY.TranslatePointCoordsArrayDD(line.m_coordsArray_segments[segment_index], top_Y, span_Y, start_X, end_X, axis_X, axis_Y);
                        segments_list.Add(singleArray_Drawing);
                    }
                    // GDI label:
                    RenderFont titleFont = null;
                    ColorRD titleColor = ColorRD.Black;
                    MapItemTitle titleObj = null;
                    bool titleVisible = true;
                    // Titles come only from Other, River and Road layers. For any other layer
                    // type, continue skips the rest of this segment's work.
                    if (map.m_map_layers[layerCounter].m_layerType == MapLayer.LayerType.Other)
                    {
                        titleObj = map.m_otherOptions.m_itemNameTextStyle;
                    }
                    else if (map.m_map_layers[layerCounter].m_layerType == MapLayer.LayerType.River)
                    {
                        titleObj = map.m_riverOptions.m_itemNameTextStyle;
                    }
                    else if (map.m_map_layers[layerCounter].m_layerType == MapLayer.LayerType.Road)
                    {
                        titleObj = map.m_roadOptions.m_itemNameTextStyle;
                    }
                    else
                    {
                        // non drawn map layer.
                        continue;
                    }
                    if (titleObj != null)
                    {
                        titleVisible = titleObj.m_bVisible;
                        titleFont = titleObj.m_textFont;
                        titleColor = titleObj.m_textColor;
                    }
                    if (titleVisible && line.Name != null && 0 < line.Name.Length)
                    {
                        // The title anchor is the segment's entry in
                        // m_coordsArray_titleLocation_logSpace, translated like the segment and
                        // truncated to whole pixels.
                        PointFloat[] array_log1 = new PointFloat[] { line.m_coordsArray_titleLocation_logSpace[segment_index] };
                        RenderingDefinitions.PointFloat line_title_Location = m_viewXY.TranslatePointCoordsArrayDD(array_log1, top_Y, span_Y, start_X, end_X, axis_X, axis_Y)[0];
                        line_title_Location.X = (int)line_title_Location.X;
                        line_title_Location.Y = (int)line_title_Location.Y;
                        // rotate title
                        double title_Angle = line.m_coordsArray_angles[segment_index];
                        // An angle of 0 keeps its value, as does any angle of exactly plus or
                        // minus 90 modulo 180, where the tangent has no finite value. Other angles
                        // map to screen space as atan(tan(a) * gRatFinal), which lands in -90 to
                        // 90. For example, 45 degrees with gRatFinal 2 gives about 63.4, and 135
                        // degrees with gRatFinal 1 gives -45.
                        if (title_Angle > 0 && title_Angle % 180 != 90d || title_Angle < 0 && title_Angle % (-180) != -90d)
                        {
                            title_Angle = MathRoutines.RadiansAsDegrees(Math.Atan(Math.Tan(MathRoutines.DegreesAsRadians(title_Angle)) * gRatFinal));
                            // special mirroring for mirrored y-axes
                            if (map.m_yAxis.m_bReversed)
                            {
                                // Negating the sine inside Atan2 negates the angle, so 30 degrees
                                // becomes -30.
                                double angle_Radians = MathRoutines.DegreesAsRadians(title_Angle);
                                double angle_Cos = Math.Cos(angle_Radians);
                                title_Angle = MathRoutines.RadiansAsDegrees(Math.Atan2(-Math.Sin(angle_Radians), angle_Cos));
                            }
                        }
                        GdiStringItem gdiStrItem = new GdiStringItem(line, null, line.m_strName, line_title_Location, titleFont, titleColor, GdiTextAlignment.Center, GdiTextAlignment.Center, title_Angle, ref line.m_gdiStringSize);
                        // visibilityValue is OR-ed with the line's flag and is shared by
                        // reference. Once it is true, every later title in this call is measured
                        // again through oapfv.
                        visibilityValue |= line.m_bGdiTitle_Invalidate;
                        if (visibilityValue)
                        {
                            line.m_bGdiTitle_Invalidate = false;
                            line.m_gdiStringSize = oapfv.Invoke(gdiStrItem.m_strText, gdiStrItem.m_font);
                            gdiStrItem.m_stringSize = line.m_gdiStringSize;
                        }
                        line.m_gdiStringSize.Location = new RenderingDefinitions.PointFloat(0, 0);
                        // The box is centred on the anchor at whole-pixel coordinates. The title
                        // angle goes to oapiw at the same index as the item and box.
                        line.m_gdiStringSize.SetPositionLT((int)(line_title_Location.X - line.m_gdiStringSize.Width / 2), (int)(line_title_Location.Y - line.m_gdiStringSize.Height / 2));
                        oapiu.Add(gdiStrItem);
                        oapiv.Add(line.m_gdiStringSize);
                        oapiw.Add(title_Angle);
                        oapix.Add(titleObj.m_shadow);
                        oapiy.Add(layerCounter);
                    }
                }
                // A line with any rejected segment keeps m_map_options_isChanged set, so the next
                // call recomputes it even without a view change.
                line.m_map_options_isChanged = invalid_axis_calc;
                if (calc && 0 < segments_list.Count)
                {
                    // A layer type outside the five listed cases leaves this line unrendered and
                    // moves on. Otherwise, an options style is used only when the layer's draw
                    // style is Options.
                    line.m_coordsArray_segments_screenSpace = new PointTriangularShapes[segments_list.Count];
                    LineStyle ls = null;
                    switch (map.m_map_layers[layerCounter].m_layerType)
                    {
                        default:
                            continue;
                        case MapLayer.LayerType.Lake:
                            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_lakeOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Land:
                            if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_landOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.River:
                            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_riverOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Road:
                            if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_roadOptions.m_lineStyle;
                            }
                            break;
                        case MapLayer.LayerType.Other:
                            if (lineLayer != null && lineLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_otherOptions.m_lineStyle;
                            }
                            else if (regionLayer != null && regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                            {
                                ls = map.m_otherOptions.m_lineStyle;
                            }
                            break;
                    }
                    // Line layers scale widths by m_dLineWidthCoeff, region layers by 1. With auto
                    // adjust, the factor is 18 divided by the larger axis span, clamped to 0.5
                    // through 10. A span of 360 gives 0.5, a span of 9 gives 2, and a span of 1
                    // gives 10.
                    float loadtime_coeff = (lineLayer != null) ? (float)lineLayer.m_dLineWidthCoeff : 1f;
                    if (lineLayer != null && lineLayer.m_bAutoAdjustLineWidth)
                    {
                        double loadtime_width = end_X - start_X;
                        if (loadtime_width < end_Y - start_Y)
                        {
                            loadtime_width = end_Y - start_Y;
                        }
                        loadtime_coeff = 18f / (float)loadtime_width;
                        if (loadtime_coeff < 0.5f)
                        {
                            loadtime_coeff = 0.5f;
                        }
                        else if (10f < loadtime_coeff)
                        {
                            loadtime_coeff = 10f;
                        }
                    }
                    if (layerDrawStyle == Map.DrawStyle.Individual)
                    {
                        ls = line.m_lineStyle;
                    }
                    // The chosen style's width is replaced only for the render calls and restored
                    // afterwards. The drawn width is the line's own width times the factor, or the
                    // factor alone when that product is 0, capped at 10. For example, width 2 with
                    // factor 0.5 draws at 1.
                    float prev_lineWidth_ls = (float)ls.m_dWidth;
                    float prev_lineWidth_line = (float)(line.m_lineStyle.m_dWidth * loadtime_coeff);
                    if (prev_lineWidth_line == 0)
                    {
                        prev_lineWidth_line = loadtime_coeff;
                    }
                    if (10 < prev_lineWidth_line)
                    {
                        prev_lineWidth_line = 10;
                    }
                    ls.m_dWidth = prev_lineWidth_line;
                    {
                        int items_Length = segments_list.Count;
                        for (int itemsCounter = 0; itemsCounter < items_Length; itemsCounter++)
                        {
                            line.m_coordsArray_segments_screenSpace[itemsCounter] = m_rd.RenderLine(segments_list[itemsCounter], false, (float)ls.m_dWidth, (LinePatternRD)ls.m_enumPattern, ls.m_iPatternScale, (LineAntialiasingRD)ls.m_enumAntiAliasing, ls.m_color.ToRD(), ls.m_colorPattern, true, false);
                        }
                    }
                    ls.m_dWidth = prev_lineWidth_ls;
                }
                else if (line.m_coordsArray_segments_screenSpace != null)
                {
                    // With no recalculation, the cached render items are kept and refreshed with
                    // the map's boundary line colour and pattern.
                    ListRenderItem_Refresh(line.m_coordsArray_segments_screenSpace, map.m_boundary_lineColor, map.m_boundary_lineColorPattern);
                }
            }
            return visibleItems_Line.ToArray();
        }
    }
}
