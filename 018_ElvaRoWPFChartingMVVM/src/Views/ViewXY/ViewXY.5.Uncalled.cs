// Out of the build: first-commit members of ViewXY.5.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// Calls MouseMove on map items if mouse is over them.
        /// </summary>
        /// <returns>
        /// If any redrawing needed true is returned.
        /// </returns>
        private bool HandleMapMouseMove(UserInteractiveDeviceEventArgs eventArguments)
        {
            if (m_chart == null || m_map == null)
            {
                return false;
            }
            MapItem previousItem = m_map.m_mouseOverMapItem;
            // The hovered item is cleared before the checks below. An early return therefore
            // leaves no hovered item without asking for a redraw.
            m_map.m_mouseOverMapItem = null;
            // Get position.
            Double2 position = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)position.X;
            int y = (int)position.Y;
            // Map mouse interaction.
            if (!m_map.m_bMouseInteraction)
            {
                return false;
            }
            // Check if position is over the whole graph area.
            if (x < m_iMarginLeft ||
                x > m_chart.m_iClientSizeW - m_iMarginRight ||
                y < m_iMarginTop ||
                y > m_chart.m_iClientSizeH - m_iMarginBottom)
            {
                return false;
            }
            // Check lines and regions.
            if (m_map.m_mapType != Map.MapType.Off && anamh != null)
            {
                float fx = (float)x;
                float fy = (float)y;
                // Iterate through map layers.
                for (int layer = 0; layer < anamh.Length; layer++)
                {
                    // anami is indexed within the bounds of anamh, so it must be at least as long.
                    // Lower layers win, and within a layer lines are tested before regions. The
                    // first hit ends the search.
                    if (anamh[layer] != null || anami[layer] != null)
                    {
                        if (anami[layer] != null)
                        {
                            for (int lineCount = anami[layer].Length, lineIndex = 0; lineIndex < lineCount; lineIndex++)
                            {
                                if (anami[layer][lineIndex] != null)
                                {
                                    Line line = anami[layer][lineIndex];
                                    // Make sure there are parts of polyline.
                                    if (line.m_ddDrawData != null)
                                    {
                                        // Iterate through line segments.
                                        for (int segmentCount = line.m_ddDrawData.Length, segment = 0; segment < segmentCount; segment++)
                                        {
                                            // Check for each line segment individually because segments can be overlapping.
                                            if (m_chart.m_rd.IsMouseOverDrawData(line.m_ddDrawData[segment], fx, fy))
                                            {
                                                // A hit on a layer whose entry in m_map.andsr is
                                                // null is ignored, and the search goes on.
                                                if (m_map.m_aLayers[layer] != null)
                                                {
                                                    m_map.m_mouseOverMapItem = line;
                                                    m_map.m_iMouseOverMapItemLayer = layer;
                                                    m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, layer);
                                                    // Refresh last mouse over draw data.
                                                    m_map.m_mouseOverLayer = m_map.m_aLayers[layer];
                                                    bool fillVisible = false; bool showLine = false;
                                                    switch (m_map.m_mouseOverLayer.m_layerType)
                                                    {
                                                        case MapLayer.LayerType.Lake:
                                                            fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                            showLine = m_map.m_lakeOptions.m_bShowLine; break;
                                                        case MapLayer.LayerType.Land:
                                                            fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                            showLine = m_map.m_landOptions.m_bShowLine; break;
                                                        case MapLayer.LayerType.River:
                                                            showLine = (m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off; break;
                                                        case MapLayer.LayerType.Road:
                                                            showLine = (m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off; break;
                                                        case MapLayer.LayerType.Other:
                                                            fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                            showLine = m_map.m_otherOptions.m_bShowLine; break;
                                                    }
                                                    // The Individual line draw style turns showLine on,
                                                    // whatever the switch set.
                                                    if (m_map.m_mouseOverLayer is RegionLayer)
                                                    {
                                                        if (((m_map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                        {
                                                            showLine = true;
                                                        }
                                                    }
                                                    else if (m_map.m_mouseOverLayer is LineLayer && ((m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                    {
                                                        showLine = true;
                                                    }
                                                    m_map.m_bLayerFillVisible = fillVisible;
                                                    m_map.m_bLayerLineVisible = showLine;
                                                    // Return which ever object in map is currently under mouse.
                                                    m_mousedObject.Item = line;
                                                    // Map segment hit return true for redraw.
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (anamh[layer] != null)
                        {
                            for (int regionCount = anamh[layer].Length, regionIndex = 0; regionIndex < regionCount; regionIndex++)
                            {
                                Region region = anamh[layer][regionIndex] as Region;
                                if (region != null)
                                {
                                    // Check if mouse was over region's bounding box first
                                    if (region.DrawMinX <= fx && fx <= region.DrawMaxX && region.DrawMinY <= fy && fy <= region.DrawMaxY)
                                    {
                                        // Check for each RectangleF and optionally Region.
                                        if (region.m_rectVisualBoundingBox != null)
                                        {
                                            // The rectangle tests come first. The exact test on
                                            // andzm runs only for a point inside one of the
                                            // rectangles in andzo.
                                            for (int rectIndex = 0; rectIndex < region.m_rectVisualBoundingBox.Length; rectIndex++)
                                            {
                                                RectangleRD rect = region.m_rectVisualBoundingBox[rectIndex];
                                                if (rect.Left <= fx && fx <= rect.Right && rect.Top <= fy && fy <= rect.Bottom)
                                                {
                                                    if (m_chart.m_rd.IsMouseOverDrawData(region.m_ddDrawDataAreaCombined, fx, fy))
                                                    {
                                                        if (m_map.m_aLayers[layer] != null)
                                                        {
                                                            m_map.m_mouseOverMapItem = region;
                                                            m_map.m_iMouseOverMapItemLayer = layer;
                                                            m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, layer);
                                                            // Refresh last mouse over draw data.
                                                            m_map.m_mouseOverLayer = m_map.m_aLayers[layer];
                                                            bool fillVisible = false; bool showLine = false;
                                                            // River and Road are not listed here. For those
                                                            // layers, showLine is set only by the Individual
                                                            // draw style below, and fill stays off.
                                                            switch (m_map.m_mouseOverLayer.m_layerType)
                                                            {
                                                                case MapLayer.LayerType.Lake:
                                                                    fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                                    showLine = m_map.m_lakeOptions.m_bShowLine; break;
                                                                case MapLayer.LayerType.Land:
                                                                    fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                                    showLine = m_map.m_landOptions.m_bShowLine; break;
                                                                case MapLayer.LayerType.Other:
                                                                    fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                                    showLine = m_map.m_otherOptions.m_bShowLine; break;
                                                            }
                                                            if (m_map.m_mouseOverLayer is RegionLayer)
                                                            {
                                                                if (((m_map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                                {
                                                                    showLine = true;
                                                                }
                                                            }
                                                            else if (m_map.m_mouseOverLayer is LineLayer && ((m_map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual))
                                                            {
                                                                showLine = true;
                                                            }
                                                            m_map.m_bLayerFillVisible = fillVisible;
                                                            m_map.m_bLayerLineVisible = showLine;
                                                            // Return which ever object in map is currently under mouse.
                                                            m_mousedObject.Item = region;
                                                            // Map segment hit return true for redraw.
                                                            return true;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // If nothing was hit but something was hovered before, the hover target is cleared and
            // a redraw is requested. Moving between empty places asks for no redraw.
            if (previousItem != m_map.m_mouseOverMapItem)
            {
                // Return which ever object in map is currently under mouse.
                m_mousedObject.Item = m_map.m_mouseOverMapItem;
                return true;
            }
            return false;
        }
}
}
