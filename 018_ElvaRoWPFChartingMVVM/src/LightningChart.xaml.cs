/*
 * Draws the map part of an XY chart view, along with the graph's fill and margin border, through
 * m_rd calls. DrawMapLayers sorts layers by priority and draws them in that order; region layers
 * go to DrawMapRegion, which masks each region's fill with the stencil and then draws its borders,
 * while other layers draw their cached line draw data. DrawMapBackgroundImages maps geographic
 * bounds to screen rectangles for textures. DrawMapObjectsAndLabels draws city shapes and name
 * labels, recomputing the set of non-overlapping labels only when m_bMapDataDirty is set.
 * FillRectangleClipped is the shared fill routine used for regions, highlights and the graph fill,
 * and several steps save and restore anti-alias or clip state so later drawing keeps its setting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM;

public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
{
    /// <summary>
    /// Draws map layers in priority order for the range firstIndex to lastIndex. Region layers go
    /// through DrawMapRegion; other layers go through their line objects.
    /// </summary>
    private void DrawMapLayers(ElvaRo.WPF.ChartingMVVM.Maps.Map map, int firstIndex, int lastIndex)
    {
        // Nothing is drawn for an empty range or before a view exists.
        if (lastIndex < firstIndex || m_viewXY == null)
        {
            return;
        }

        if (m_viewXY.m_aaDrawMapAreas == null)
        {
            return;
        }

        // Collects the priority of each non-null layer; duplicates stay in the list, which does
        // not disturb the minimum search below.
        int num = map.m_aLayers.Length;
        List<int> list = new List<int>(num);
        for (int i = 0; i < num; i++)
        {
            if (map.m_aLayers[i] != null)
            {
                list.Add(map.m_aLayers[i].m_iPriority);
            }
        }

        // array is filled from its end. num2 is the next free slot, and when the loop ends it is
        // the last unfilled one (num - 1 minus the count of non-null layers).
        int num2 = num - 1;
        int[] array = new int[num];
        // Each pass takes the smallest remaining priority, places every layer that has it, and
        // keeps only larger priorities for the next pass, so there is one pass per distinct
        // priority. Example with priorities [2, 1, 2]: pass one puts layer 1 at slot 2; pass two
        // puts layer 0 at slot 1 and layer 2 at slot 0, giving [2, 0, 1].
        while (0 < list.Count)
        {
            int num3 = int.MaxValue;
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j] < num3)
                {
                    num3 = list[j];
                }
            }

            list.Clear();
            for (int k = 0; k < map.m_aLayers.Length; k++)
            {
                if (map.m_aLayers[k] != null)
                {
                    int m_iPriority = map.m_aLayers[k].m_iPriority;
                    if (m_iPriority == num3)
                    {
                        array[num2--] = k;
                    }
                    else if (num3 < m_iPriority)
                    {
                        list.Add(m_iPriority);
                    }
                }
            }
        }

        // Walking slots upward draws the highest priority value first and the lowest last, so
        // lower values end up on top; equal priorities are drawn in descending layer index.
        // firstIndex and lastIndex are positions in this sorted array, not layer indexes.
        for (int l = firstIndex; l <= lastIndex; l++)
        {
            int num4 = array[l];
            // Slots up to num2 belong to no layer (a null layer takes no slot).
            if (l <= num2 || map.m_aLayers[num4] == null || !map.m_aLayers[num4].m_bVisible)
            {
                continue;
            }

            ElvaRo.WPF.ChartingMVVM.Maps.MapLayer mapLayer = map.m_aLayers[num4];
            // bFill and flag (show lines) start off; River and Road never set bFill.
            bool bFill = false;
            bool flag = false;
            LineStyle lineStyle = null;
            switch (mapLayer.m_layerType)
            {
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                    bFill = map.m_lakeOptions.m_bFillVisible;
                    flag = map.m_lakeOptions.m_bShowLine;
                    lineStyle = map.m_lakeOptions.m_lineStyle;
                    break;
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                    bFill = map.m_landOptions.m_bFillVisible;
                    flag = map.m_landOptions.m_bShowLine;
                    lineStyle = map.m_landOptions.m_lineStyle;
                    break;
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River:
                    flag = (mapLayer as ElvaRo.WPF.ChartingMVVM.Maps.LineLayer).m_lineDrawStyle != ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Off;
                    lineStyle = map.m_riverOptions.m_lineStyle;
                    break;
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road:
                    flag = (mapLayer as ElvaRo.WPF.ChartingMVVM.Maps.LineLayer).m_lineDrawStyle != ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Off;
                    lineStyle = map.m_roadOptions.m_lineStyle;
                    break;
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                    bFill = map.m_otherOptions.m_bFillVisible;
                    flag = map.m_otherOptions.m_bShowLine;
                    lineStyle = map.m_otherOptions.m_lineStyle;
                    break;
            }

            // With Individual line drawing each item carries its own style, so the shared style is
            // dropped and lines are shown whatever the options' show-line setting is.
            if (mapLayer is ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer)
            {
                if ((mapLayer as ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer).m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                {
                    lineStyle = null;
                    flag = true;
                }
            }
            else if (mapLayer is ElvaRo.WPF.ChartingMVVM.Maps.LineLayer && (mapLayer as ElvaRo.WPF.ChartingMVVM.Maps.LineLayer).m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
            {
                lineStyle = null;
                flag = true;
            }

            ElvaRo.WPF.ChartingMVVM.Maps.MapItem[] array2 = m_viewXY.m_aaDrawMapAreas[num4];
            // A layer whose first item is a Region is drawn whole through DrawMapRegion and never reaches
            // the line path below. The highlight is not drawn from here.
            if (array2 != null && array2.Length != 0 && array2[0] is ElvaRo.WPF.ChartingMVVM.Maps.Region)
            {
                int num6 = array2.Length;
                for (int n = 0; n < num6; n++)
                {
                    DrawMapRegion(map, mapLayer, bFill, flag, drawHighlight: false, array2[n] as ElvaRo.WPF.ChartingMVVM.Maps.Region);
                }

                continue;
            }

            // The line path needs lines enabled and cached line data at this layer index.
            if (!flag || m_viewXY.m_aMapLines == null || m_viewXY.m_aMapLines[num4] == null)
            {
                continue;
            }

            ElvaRo.WPF.ChartingMVVM.Maps.Line[] array3 = m_viewXY.m_aMapLines[num4];
            ElvaRo.WPF.ChartingMVVM.Maps.LineLayer lineLayer = mapLayer as ElvaRo.WPF.ChartingMVVM.Maps.LineLayer;
            if (array3 != null)
            {
                // The current anti-alias setting is saved and put back after the loop so later
                // drawing is not affected by the layer's line style.
                bool flag2 = m_rd.AntiAliasActive();
                if (lineStyle != null)
                {
                    m_rd.EnableAntiAlias(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                }

                int num7 = array3.Length;
                for (int num8 = 0; num8 < num7; num8++)
                {
                    ElvaRo.WPF.ChartingMVVM.Maps.Line line = array3[num8];
                    if (line.m_drawData == null)
                    {
                        continue;
                    }

                    // In Individual mode the style, and so the anti-aliasing, switches per line;
                    // otherwise the style chosen above applies to every line of the layer.
                    if (lineLayer.m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                    {
                        lineStyle = line.m_lineStyle;
                        m_rd.EnableAntiAlias(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                    }

                    // A line may hold several draw-data pieces, all drawn as cached; the line
                    // style here only decides anti-aliasing.
                    int num9 = line.m_drawData.Length;
                    for (int num10 = 0; num10 < num9; num10++)
                    {
                        m_rd.DrawWithDrawData(line.m_drawData[num10]);
                    }
                }

                m_rd.EnableAntiAlias(flag2);
            }
        }
    }

    /// <summary>
    /// Draws each visible background image as a texture stretched over its longitude and latitude
    /// bounds, as mapped by the map's axes.
    /// </summary>
    private void DrawMapBackgroundImages(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
    {
        if (map == null || map.m_axisX == null || map.m_axisY == null || map.m_listBackground == null || map.m_listBackground.Count < 1)
        {
            return;
        }

        ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = map.m_axisX;
        int count = map.m_listBackground.Count;
        for (int num = 0; num < count; num++)
        {
            ElvaRo.WPF.ChartingMVVM.Maps.MapBackground mapBackground = map.m_listBackground[num];
            if (mapBackground == null || !mapBackground.m_bVisible || mapBackground.m_imageData == null)
            {
                continue;
            }

            // When map data is dirty the texture is released so the check below builds it again
            // from the current image data.
            if (m_bMapDataDirty)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref mapBackground.m_resourceHandleMask);
            }

            // A negative handle means no texture exists yet; a disposed one is rebuilt as well.
            if (mapBackground.m_resourceHandleMask < 0 || m_rd.IsTextureDisposed(mapBackground.m_resourceHandleMask))
            {
                mapBackground.m_resourceHandleMask = m_rd.CreateTexture(mapBackground.m_imageData, mapBackground.m_iImageAlpha);
            }

            ElvaRo.RenderingDefinitions.RectangleRD m_Rectangle;
            m_Rectangle = default(ElvaRo.RenderingDefinitions.RectangleRD);
            // Longitudes are converted through the X axis and latitudes through the Y axis into
            // pixel coordinates.
            float num2 = axisX.mtyav(mapBackground.m_dLongitudeMin);
            float num3 = axisX.mtyav(mapBackground.m_dLongitudeMax);
            float num4 = map.m_axisY.ValueToCoordNonDPI(mapBackground.m_dLatitudeMin);
            float num5 = map.m_axisY.ValueToCoordNonDPI(mapBackground.m_dLatitudeMax);
            // The swaps make num2 the left edge and num3 the right edge, with num5 the top and
            // num4 the bottom, so width and height come out non-negative whichever way an axis
            // runs. Example: latitude min at y 300 and max at y 100 gives top 100 and height 200.
            if (num3 < num2)
            {
                float num6 = num2;
                num2 = num3;
                num3 = num6;
            }

            if (num4 < num5)
            {
                float num7 = num4;
                num4 = num5;
                num5 = num7;
            }

            m_Rectangle.Size = new ElvaRo.RenderingDefinitions.SizeFloat(num3 - num2, num4 - num5);
            m_Rectangle.Location = new ElvaRo.RenderingDefinitions.PointFloat(num2, num5);
            // Coordinates are truncated to whole pixels.
            ElvaRo.RenderingDefinitions.RectangleRD drawRect = new ElvaRo.RenderingDefinitions.RectangleRD((int)m_Rectangle.Location.X, (int)m_Rectangle.Location.Y, (int)m_Rectangle.Width, (int)m_Rectangle.Height);
            // Linear filtering is set only when anti-aliasing is on, and this method leaves it set
            // afterwards.
            if (m_renderOptions.m_uiAntiAliasLevel != 0)
            {
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
            }

            // Each drawn background overwrites m_bContainsBitmaps, so after the loop it reflects
            // the last one drawn.
            m_bContainsBitmaps = !m_rd.IsTextureDisposed(mapBackground.m_resourceHandleMask);
            m_rd.DrawTexture(mapBackground.m_resourceHandleMask, (int)drawRect.Left, (int)drawRect.Top, (int)drawRect.Width, (int)drawRect.Height, map.m_axisX.m_bReversed, map.m_axisY.m_bReversed);
        }
    }

    /// <summary>
    /// Draws one region: first its stencil-masked fill or mouse-over highlight, then its borders.
    /// DrawMapLayers passes the layer's fill and line flags with drawHighlight false.
    /// </summary>
    private void DrawMapRegion(ElvaRo.WPF.ChartingMVVM.Maps.Map map, ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer, bool fillVisible, bool showLine, bool drawHighlight, ElvaRo.WPF.ChartingMVVM.Maps.Region region)
    {
        // The fill block also runs for the mouse-over region when fill is hidden, so a highlight
        // can still be masked to its shape; either way it needs combined area draw data.
        if ((fillVisible || (map.m_mouseOverItem != null && region == map.m_mouseOverItem)) && region.m_ddDrawDataAreaCombined != null)
        {
            ElvaRo.WPF.ChartingMVVM.Fill fill = null;
            bool b_bAntialiasFill = false;
            // River and Road are not matched here, which leaves fill null and anti-aliasing off.
            switch (layer.m_layerType)
            {
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                    fill = map.m_lakeOptions.m_fill;
                    b_bAntialiasFill = map.m_lakeOptions.m_bAntialiasFill;
                    break;
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                    fill = map.m_landOptions.m_fill;
                    b_bAntialiasFill = map.m_landOptions.m_bAntialiasFill;
                    break;
                case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                    fill = map.m_otherOptions.m_fill;
                    b_bAntialiasFill = map.m_otherOptions.m_bAntialiasFill;
                    break;
            }

            m_rd.EnableAntiAlias(b_bAntialiasFill);
            // Stencil steps: clear, write the whole combined area, then remove each area flagged
            // as a hole, so the bounding-rectangle fills below color only the region's shape minus
            // its holes. Vertex data is marked dirty before drawing so it is rebuilt from current
            // coordinates.
            m_rd.ClearStencil(m_colorStencilClear, 0);
            region.m_ddDrawDataAreaCombined.MarkVertexDataDirty();
            m_rd.DrawDataAsStencil(region.m_ddDrawDataAreaCombined);
            if (region.m_drawDataAreaIsHole != null && region.m_drawDataAreaIsHole.Length != 0)
            {
                for (int m = 0; m < region.m_drawDataAreaIsHole.Length; m++)
                {
                    if (region.m_drawDataAreaIsHole[m])
                    {
                        global::ElvaRo.RenderingEngine.DrawData item = region.m_ddDrawDataArea[m];
                        m_rd.ClearDataFromStencil(item);
                    }
                }
            }

            ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer regionLayer = layer as ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer;
            // This is the region's bounding rectangle in draw coordinates; the stencil clips the
            // fill to the real outline.
            ElvaRo.RenderingDefinitions.RectangleRD regionRect = new ElvaRo.RenderingDefinitions.RectangleRD(region.DrawMinX, region.DrawMinY, region.DrawMaxX - region.DrawMinX, region.DrawMaxY - region.DrawMinY);
            m_rd.EnableAntiAlias(b_bAntialiasFill);
            // The blink fill's color and gradient type are saved because the hidden-fill path
            // changes them. They are put back only on that path, after the highlight draw.
            ElvaRo.RenderingDefinitions.ColorRD m_color = m_fillBlinkOnMap.m_color;
            GradientFill m_enumGradientFillType = m_fillBlinkOnMap.m_enumGradientFillType;
            m_fillBlinkOnMap.m_enumGradientFillType = GradientFill.Solid;
            if (fillVisible)
            {
                // Individual uses the region's own fill and Options uses the layer-type fill
                // picked above; any other draw style fills nothing.
                if (regionLayer.m_drawStyleRegion == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
                {
                    if (region.m_fillArea.m_ddFill != null)
                    {
                        region.m_fillArea.m_ddFill.MarkVertexDataDirty();
                    }

                    if (region.m_fillArea.m_ddStencil != null)
                    {
                        region.m_fillArea.m_ddStencil.MarkVertexDataDirty();
                    }

                    FillRectangleClipped(regionRect, region.m_fillArea, clip: false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                }
                else if (regionLayer.m_drawStyleRegion == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options)
                {
                    if (fill.m_ddFill != null)
                    {
                        fill.m_ddFill.MarkVertexDataDirty();
                    }

                    if (fill.m_ddStencil != null)
                    {
                        fill.m_ddStencil.MarkVertexDataDirty();
                    }

                    FillRectangleClipped(regionRect, fill, clip: false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                }
            }
            else
            {
                // With fill hidden, the highlight uses the blink color at alpha 128 of 255 so the
                // map beneath shows through.
                m_fillBlinkOnMap.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(128, m_fillBlinkOnMap.m_color);
                m_fillBlinkOnMap.m_enumGradientFillType = GradientFill.Solid;
            }

            if (m_fillBlinkOnMap.m_ddFill != null)
            {
                m_fillBlinkOnMap.m_ddFill.MarkVertexDataDirty();
            }

            if (m_fillBlinkOnMap.m_ddStencil != null)
            {
                m_fillBlinkOnMap.m_ddStencil.MarkVertexDataDirty();
            }

            // Drawn only when the caller asks; the call in DrawMapLayers passes false.
            if (map.m_mouseOverItem == region && map.m_mouseOverHighLight != 0 && drawHighlight)
            {
                FillRectangleClipped(regionRect, m_fillBlinkOnMap, clip: false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            }

            if (!fillVisible)
            {
                m_fillBlinkOnMap.m_color = m_color;
                m_fillBlinkOnMap.m_enumGradientFillType = m_enumGradientFillType;
            }

            // The stencil is turned off before the borders so they are not masked by the fill
            // shape.
            m_rd.DisableStencil();
        }

        // Borders need the show-line flag and at least one border piece.
        if (!showLine || region.m_ddDrawDataBorders.Length == 0)
        {
            return;
        }

        m_rd.DisableStencil();
        // Only region layers get the border anti-alias and highlight handling below.
        if (!(layer is ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer))
        {
            return;
        }

        // Border anti-aliasing comes from the layer-type options' line style in Options mode or
        // from the region's own border style in Individual mode; otherwise it stays off.
        bool flag = false;
        if (layer is ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer)
        {
            ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer mapRegionLayer = layer as ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer;
            if (mapRegionLayer.m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Options)
            {
                switch (layer.m_layerType)
                {
                    case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
                        flag = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                        break;
                    case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land:
                        flag = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                        break;
                    case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other:
                        flag = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                        break;
                }
            }
            else if (mapRegionLayer.m_lineDrawStyle == ElvaRo.WPF.ChartingMVVM.Maps.Map.DrawStyle.Individual)
            {
                flag = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
            }
        }

        int num6 = region.m_ddDrawDataBorders.Length;
        m_rd.EnableAntiAlias(flag);
        // A highlighted border is drawn in the layer-type options' line color, or in the blink
        // color for other layer types.
        if (map.m_mouseOverItem == region && map.m_mouseOverHighLight != 0)
        {
            int num7 = m_fillBlinkOnMap.m_color.ToArgb();
            if (layer.m_layerType == ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake)
            {
                num7 = map.m_lakeOptions.m_lineStyle.m_color.ToArgb();
            }
            else if (layer.m_layerType == ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land)
            {
                num7 = map.m_landOptions.m_lineStyle.m_color.ToArgb();
            }
            else if (layer.m_layerType == ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other)
            {
                num7 = map.m_otherOptions.m_lineStyle.m_color.ToArgb();
            }

            for (int num8 = 0; num8 < num6; num8++)
            {
                // Vertex colors of the cached border data change only for this draw and are set
                // back afterwards, so the next frame draws the stored color. The restore is
                // skipped when the color already matched.
                int previousColor = m_rd.ChangeVerticeColors2D(region.m_ddDrawDataBorders[num8], num7);
                m_rd.DrawWithDrawData(region.m_ddDrawDataBorders[num8]);
                if (previousColor != num7)
                {
                    m_rd.ChangeVerticeColors2D(region.m_ddDrawDataBorders[num8], previousColor);
                }
            }

            return;
        }

        for (int num9 = 0; num9 < num6; num9++)
        {
            m_rd.DrawWithDrawData(region.m_ddDrawDataBorders[num9]);
        }
    }

    /// <summary>
    /// Draws map objects and labels at this axis's turn. This happens only when the map belongs to
    /// this X axis and either m_mapType is nonzero with m_drawOptimization zero, or
    /// m_iRenderIntensitySeriesBeforeLayerIndex is not -1.
    /// </summary>
    private void DrawMapLabelsOfAxis(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX)
    {
        ElvaRo.WPF.ChartingMVVM.Maps.Map m_map = m_viewXY.m_map;
        if (m_map != null && ((m_map.m_mapType != 0 && m_map.m_drawOptimization == 0) || m_map.m_iRenderIntensitySeriesBeforeLayerIndex != -1) && m_map.m_axisX == axisX)
        {
            DrawMapObjectsAndLabels(m_map);
        }
    }

    private void DrawMapObjectsAndLabels(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
    {
        // City shapes are drawn without anti-aliasing; the earlier setting is turned back on
        // afterwards if it was on.
        bool flag = m_rd.AntiAliasActive();
        m_rd.EnableAntiAlias(false);
        int count = m_listCityShapeDrawData.Count;
        for (int d = 0; d < count; d++)
        {
            m_rd.DrawWithDrawData(m_listCityShapeDrawData[d]);
        }

        if (flag)
        {
            m_rd.EnableAntiAlias(true);
        }

        // m_listMapItemNames, m_listMapItemNameRectangles, m_listMapItemNameRectangleAngles,
        // m_listMapItemNameRectangleLayers and m_listMapItemNameShadows are read by the same
        // index, so their counts must match.
        count = m_listMapItemNames.Count;
        if (!map.m_bOverlapLabels)
        {
            // The non-overlapping pick is rebuilt only when map data is dirty; otherwise the lists
            // cached on the map are drawn again. Shadow capacity allows up to eight shadow texts
            // per label.
            if (m_bMapDataDirty)
            {
                map.m_listNonOverlapping = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(count);
                map.m_listNonOverlappingShadow = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(count * 8);
                List<ElvaRo.RenderingDefinitions.RectangleRD> list = new List<ElvaRo.RenderingDefinitions.RectangleRD>(count);
                List<double> list2 = new List<double>(count);
                int num = 0;
                for (int i = 0; i < count; i++)
                {
                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item = m_listMapItemNames[i];
                    ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = m_listMapItemNameRectangles[i];
                    double item2 = m_listMapItemNameRectangleAngles[i];
                    int index = m_listMapItemNameRectangleLayers[i];
                    _ = map.m_aLayers[index];
                    bool flag2 = false;
                    // Labels are picked greedily in list order: one is kept only if its rotated
                    // rectangle misses every label kept so far, so earlier labels win. Example: if
                    // A overlaps B and B overlaps C but A misses C, then A is kept, B is dropped,
                    // and C is tested only against A and kept.
                    for (int j = 0; j < num; j++)
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD placedRect = list[j];
                        double placedAngle = list2[j];
                        if (MathRoutines.RectangleIntersect(placedRect, placedAngle, rectangleRD, item2))
                        {
                            flag2 = true;
                            break;
                        }
                    }

                    if (flag2)
                    {
                        continue;
                    }

                    map.m_listNonOverlapping.Add(item);
                    list.Add(rectangleRD);
                    list2.Add(item2);
                    map.m_listNonOverlappingShadow.AddRange(m_listMapItemNameShadows[i].CreateShadowTexts(item));
                    num++;
                }
            }

            // Nothing is drawn until a dirty pass has built the lists. Shadows are drawn first so
            // the label text lies over them.
            if (map.m_listNonOverlappingShadow != null)
            {
                if (map.m_listNonOverlappingShadow.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(map.m_listNonOverlappingShadow, false);
                }

                m_rd.DrawRotatedStringBatch(map.m_listNonOverlapping, false);
            }
        }
        else
        {
            // When overlap is allowed, every label and its shadows are drawn, and the shadow list
            // is rebuilt on each call.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list3 = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(count * 8);
            for (int k = 0; k < count; k++)
            {
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item3 = m_listMapItemNames[k];
                _ = m_listMapItemNameRectangles[k];
                _ = m_listMapItemNameRectangleLayers[k];
                list3.AddRange(m_listMapItemNameShadows[k].CreateShadowTexts(item3));
            }

            if (0 < list3.Count)
            {
                m_rd.DrawRotatedStringBatch(list3, false);
            }

            m_rd.DrawRotatedStringBatch(m_listMapItemNames, false);
        }

        // A blinking highlight on a hovered item counts as an active effect.
        if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink && m_viewXY.m_map.m_mouseOverItem != null)
        {
            m_iActiveEffectCount++;
        }

        // Anti-aliasing is left off on return, whatever it was on entry.
        m_rd.EnableAntiAlias(false);
    }

    /// <summary>
    /// Fills the view's rounded graph rectangle, clipped to its inner rectangle, when a graph fill
    /// is set with a nonzero style.
    /// </summary>
    private void DrawGraphFill()
    {
        if (m_viewXY != null)
        {
            if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != 0)
            {
                FillRectangleClipped(new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRect.X, m_viewXY.m_drawRoundGraphRect.Y, m_viewXY.m_drawRoundGraphRect.Width, m_viewXY.m_drawRoundGraphRect.Height), m_viewXY.m_fillGraph, clip: true, m_viewXY.m_drawRoundGraphRectInside);
            }
        }
    }

    /// <summary>
    /// Draws a one-pixel border around the graph rectangle when m_tbMarginBorder exists and its
    /// anglw() returns true.
    /// </summary>
    private void DrawMarginBorder()
    {
        if (m_viewXY.m_tbMarginBorder == null || !m_viewXY.m_tbMarginBorder.anglw())
        {
            return;
        }

        // The points form four pairs: top, bottom, left and right edges. Subtracting one puts the
        // right and bottom edges on the last pixel inside the rectangle: with Left 10 and width
        // 100, Right is 110 and the right edge lands on x 109.
        float num = 1f;
        ElvaRo.RenderingDefinitions.PointFloat[] array = new ElvaRo.RenderingDefinitions.PointFloat[8]
        {
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right - num, m_viewXY.m_drawRoundGraphRect.Top),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom - num),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right, m_viewXY.m_drawRoundGraphRect.Bottom - num),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom - num),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right - num, m_viewXY.m_drawRoundGraphRect.Top),
            new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right - num, m_viewXY.m_drawRoundGraphRect.Bottom - num)
        };
        m_rd.EnableAntiAlias(false);

        // The draw data is built for this call and disposed right after drawing.
        global::ElvaRo.RenderingEngine.DrawData r = m_rd.MakeLineDrawData(array, true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, m_viewXY.m_tbMarginBorder.anaba.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
        m_rd.DrawWithDrawData(r);
        global::ElvaRo.RenderingEngine.DrawData.Dispose(r);
    }

    /// <summary>
    /// Fills rect with fill, optionally clipped to clipRect, and restores the earlier clip after
    /// each stage. Color styles go through amxky and bitmap styles through a texture;
    /// ColorOverBitmap draws the texture first and the color over it.
    /// </summary>
    private void FillRectangleClipped(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.WPF.ChartingMVVM.Fill fill, bool clip, ElvaRo.RenderingDefinitions.RectangleRD clipRect)
    {
        if (m_rd == null || fill == null)
        {
            return;
        }

        if (fill.m_enumStyle == RectFillStyle.None)
        {
            return;
        }

        ElvaRo.RenderingDefinitions.RectangleRD previousClip = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        if (clip)
        {
            previousClip = m_rd.GetClipRect();
            m_rd.SetClipRect(clipRect);
        }

        // For Bitmap style the amxky pass runs before the texture is drawn.
        if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
        {
            amxky(rect, 0.0, fill, true, clip);
        }

        if (clip)
        {
            m_rd.SetClipRect(previousClip);
        }

        if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
        {
            ElvaRo.RenderingDefinitions.RectangleRD previousClip2 = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            if (clip)
            {
                previousClip2 = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
            }

            // The texture is created on first use, or again if it was disposed, and its id is
            // stored on the fill for reuse.
            if (fill.m_bitmapFill.m_iResourceId < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_iResourceId))
            {
                fill.m_bitmapFill.m_iResourceId = m_rd.CreateTexture(fill.m_bitmapFill.m_imageSource, fill.m_bitmapFill.m_iImageAlpha);
            }

            ElvaRo.RenderingDefinitions.RectangleRD m_Rectangle = new ElvaRo.RenderingDefinitions.RectangleRD((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
            // When anti-aliasing is on, sampler filters come from the fill's smoothing setting and
            // are reset to None afterwards so later textures are unaffected.
            if (m_renderOptions.m_uiAntiAliasLevel != 0)
            {
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, (ElvaRo.RenderingDefinitions.TextureFilter)fill.m_bitmapSmoothingFilter);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, (ElvaRo.RenderingDefinitions.TextureFilter)fill.m_bitmapSmoothingFilter);
            }

            // m_bContainsBitmaps takes the result of this draw call.
            m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(m_Rectangle, rect, fill.m_bitmapFill.m_iResourceId, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, 0.0, 0f);

            if (m_renderOptions.m_uiAntiAliasLevel != 0)
            {
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
            }

            if (clip)
            {
                m_rd.SetClipRect(previousClip2);
            }
        }

        // The color pass comes last so it lies over the bitmap; it runs after the clip rectangle
        // above has been restored.
        if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
        {
            amxky(rect, 0.0, fill, true, clip);
        }
    }
}
