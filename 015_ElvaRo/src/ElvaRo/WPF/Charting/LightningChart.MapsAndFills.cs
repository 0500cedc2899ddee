/*
 * Draws the map parts of an XY view and the rectangle fills used across the chart, all through the
 * render device m_rd. DrawMap sorts a map's layers by priority and draws a chosen range of them,
 * passing region items to DrawMapRegion and drawing line items itself. DrawMapBackgroundLayers
 * places images by converting their longitude and latitude bounds to pixels through the map's
 * axes. DrawMapXAxisBeforeLayers decides whether DrawMapOverlaps runs for an axis; that method
 * draws overlay data and then label text, hiding overlapping labels when the map asks for it. Both
 * FillShape overloads draw a Fill by combining gradient and bitmap passes under an optional clip
 * rectangle, and DrawMapRegion uses the stencil so a fill covers a region minus its holes. These
 * calls change shared renderer state (anti-aliasing, stencil, clip rectangle, sampler filters), so
 * the order of saving and restoring that state matters.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the layers whose sorted slots fall in start..end inclusive. start and end are
        /// positions in the priority order built below, not indexes into m_aLayers, and end must
        /// stay below the layer count because the slot array has one entry per layer.
        /// </summary>
        private void DrawMap(Map map, int start, int end)
        {
            // An empty or reversed range, or a chart without an XY view, draws nothing.
            if (end < start || m_viewXY == null)
            {
                return;
            }

            // The view supplies one list of draw-ready map items per layer; without these lists no
            // layer can be drawn.
            if (m_viewXY.m_aaDrawMapAreas == null)
            {
                return;
            }

            // Determine rendering layer z order
            int nLayers = map.m_aLayers.Length;
            // Holds the priorities still waiting to be placed; null layers are left out, so they
            // never get a slot.
            List<int> images = new List<int>(nLayers);
            for (int i = 0; i < nLayers; i++)
            {
                if (map.m_aLayers[i] != null)
                {
                    images.Add(map.m_aLayers[i].m_iPriority);
                }
            }

            // Write cursor into Layers that moves down from the last slot; after sorting it points
            // just below the first occupied slot.
            int nImages = nLayers - 1;

            int[] Layers = new int[nLayers];

            // Each pass takes the smallest remaining priority and places every layer that has it,
            // so the lowest priority ends in the highest slot. Example: priorities 1, 3, 2 for
            // layers 0, 1, 2 give Layers = [1, 2, 0], so the draw loop handles priority 3 first
            // and priority 1 last, on top.
            while (0 < images.Count)
            {
                int minPriority = int.MaxValue;
                for (int i = 0; i < images.Count; i++)
                {
                    if (images[i] < minPriority)
                    {
                        minPriority = images[i];
                    }
                }

                // Rebuilds the pending list with only priorities above the current minimum; each
                // pass removes at least one distinct priority, which is what ends the loop.
                images.Clear();
                for (int i = 0; i < map.m_aLayers.Length; i++)
                {
                    if (map.m_aLayers[i] != null)
                    {
                        int priority = map.m_aLayers[i].m_iPriority;
                        if (priority == minPriority)
                        {
                            // Layers that share a priority go in array order into decreasing
                            // slots, so among equal priorities the higher layer index is drawn
                            // first.
                            Layers[nImages--] = i;
                        }
                        else if (minPriority < priority)
                        {
                            images.Add(priority);
                        }
                    }
                }
            }

            // Draw layers in selected ranges
            for (int i = start; i <= end; i++)
            {
                // Layers[i] is read before the slot check; unused slots hold 0, which does not
                // point to a chosen layer, and the check below discards them.
                int n = Layers[i];
                // Slots up to nImages belong to no layer (a null layer takes no slot).
                if (i <= nImages || map.m_aLayers[n] == null)
                {
                    continue;
                }
                if (false == map.m_aLayers[n].m_bVisible)
                {
                    continue;
                }

                MapLayer layer = map.m_aLayers[n];

                // Layer fill and layer line draw style
                bool layerFill = false;
                bool layerLineVisible = false;
                LineStyle layerLineStyle = null;
                // Takes fill and border settings from the map-wide options for the layer's type.
                // River and Road leave layerFill false because they carry only lines, and their
                // line shows unless the layer's draw style is Off.
                switch (layer.m_layerType)
                {
                    case MapLayer.LayerType.Lake:
                        layerFill = map.m_lakeOptions.m_bFillVisible;
                        layerLineVisible = map.m_lakeOptions.m_bShowLine;
                        layerLineStyle = map.m_lakeOptions.m_lineStyle;
                        break;

                    case MapLayer.LayerType.Land:
                        layerFill = map.m_landOptions.m_bFillVisible;
                        layerLineVisible = map.m_landOptions.m_bShowLine;
                        layerLineStyle = map.m_landOptions.m_lineStyle;
                        break;

                    case MapLayer.LayerType.River:
                        {
                            layerLineVisible = (((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Off) ? false : true);
                            layerLineStyle = map.m_riverOptions.m_lineStyle;
                        }
                        break;

                    case MapLayer.LayerType.Road:
                        {
                            layerLineVisible = (((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Off) ? false : true);
                            layerLineStyle = map.m_roadOptions.m_lineStyle;
                        }
                        break;

                    case MapLayer.LayerType.Other:
                        layerFill = map.m_otherOptions.m_bFillVisible;
                        layerLineVisible = map.m_otherOptions.m_bShowLine;
                        layerLineStyle = map.m_otherOptions.m_lineStyle;
                        break;

                    default:
                        break;
                }

                // With the Individual draw style the shared line style is dropped and lines are
                // forced visible, because each item then supplies its own style.
                if (layer is RegionLayer)
                {
                    if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                    {
                        layerLineStyle = null;
                        layerLineVisible = true;
                    }
                }
                else if (layer is LineLayer && (layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                {
                    layerLineStyle = null;
                    layerLineVisible = true;
                }

                // Draw map
                MapItem[] listDrawRegions = m_viewXY.m_aaDrawMapAreas[n];
                // The first item decides what kind of layer this is. If it is a Region, every item
                // is drawn as a region with no mouse-over highlight fill; otherwise the layer's
                // line data is used, and only when lines are visible.
                if (listDrawRegions != null && listDrawRegions.Length > 0 && listDrawRegions[0] is Region)
                {
                    int length = listDrawRegions.Length;
                    for (int k = 0; k < length; k++)
                    {
                        DrawMapRegion(map, layer, layerFill, layerLineVisible, false, listDrawRegions[k] as Region);
                    }
                }
                else if (layerLineVisible)
                {
                    // Look for lines
                    if (m_viewXY.m_aaLines != null && m_viewXY.m_aaLines[n] != null)
                    {
                        Line[] listDrawLines = m_viewXY.m_aaLines[n];
                        LineLayer localLayer = layer as LineLayer;
                        if (null != listDrawLines)
                        {
                            // Anti-aliasing is shared renderer state, so the current setting is
                            // saved and put back after the lines; a layer style, when present,
                            // sets AA for all of the layer's lines.
                            bool optionAntiAliased = m_rd.AntiAliasActive();
                            if (null != layerLineStyle)
                            {
                                m_rd.EnableAntiAlias(LineAntialias.Normal == layerLineStyle.m_enumAntiAliasing);
                            }

                            int length = listDrawLines.Length;

                            for (int j = 0; j < length; j++)
                            {
                                Line line = listDrawLines[j];
                                if (null != line.rbmjj)
                                {
                                    // In Individual mode each line switches AA to its own style
                                    // before its segments are drawn, so the setting follows each
                                    // line in turn.
                                    if (Map.DrawStyle.Individual == localLayer.m_lineDrawStyle)
                                    {
                                        layerLineStyle = line.m_lineStyle;
                                        m_rd.EnableAntiAlias(LineAntialias.Normal == layerLineStyle.m_enumAntiAliasing);
                                    }

                                    int pointCount = line.rbmjj.Length;
                                    for (int k = 0; k < pointCount; k++)
                                    {
                                        m_rd.DrawWithDrawData(line.rbmjj[k]);
                                    }
                                }
                            }

                            // Restores the AA state saved before the loop so later drawing is not
                            // affected by map line styles.
                            m_rd.EnableAntiAlias(optionAntiAliased);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws each visible background image stretched over its longitude and latitude box,
        /// converted to pixels through the map's X and Y axes. Nothing is drawn without both axes
        /// or with an empty background list.
        /// </summary>
        private void DrawMapBackgroundLayers(Map map)
        {
            if (map == null || map.m_axisX == null || map.m_axisY == null || map.m_listBackground == null || map.m_listBackground.Count < 1)
            {
                return;
            }

            AxisX xAxis = map.m_axisX;

            int count = map.m_listBackground.Count;
            for (int i = 0; i < count; i++)
            {
                MapBackground background = map.m_listBackground[i];
                // Null entries, hidden backgrounds and entries without image data are skipped.
                if (background == null || false == background.m_bVisible || background.m_imageV == null)
                {
                    continue;
                }

                // When rbjed is set the cached texture is disposed, so the check below rebuilds it
                // from the current image and alpha.
                if (rbjed)
                {
                    ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref background.iImageRenderObject);
                }

                // A negative handle means no texture was ever made; a disposed one must be made
                // again before drawing.
                if (background.iImageRenderObject < 0 || m_rd.IsTextureDisposed(background.iImageRenderObject))
                {
                    background.iImageRenderObject = m_rd.CreateTexture(background.m_imageV, background.m_iImageAlpha);
                }

                RectangleRD drawBounds = new RectangleRD();

                // Longitude (x-axis) position from map view position
                float minX = xAxis.ValueToCoordPx(background.m_dLongitudeMin, false, null);
                float maxX = xAxis.ValueToCoordPx(background.m_dLongitudeMax, false, null);

                // Latitude (y-axis) position from map view position
                float minY = map.m_axisY.ValueToCoordNonDPI(background.m_dLatitudeMin);
                float maxY = map.m_axisY.ValueToCoordNonDPI(background.m_dLatitudeMax);

                // Change the longitude value order to prevent image mirrored
                if (maxX < minX)
                {
                    float temp = minX;
                    minX = maxX;
                    maxX = temp;
                }

                // Change the latitude value order to prevent image mirrored
                if (minY < maxY)
                {
                    float temp = minY;
                    minY = maxY;
                    maxY = temp;
                }

                // Screen Y grows downward, so after the swaps minY is the lower edge and the
                // rectangle's top-left is (minX, maxY). Example: longitudes at x 300 and 100,
                // minimum latitude at y 400 and maximum at y 150 give location (100, 150) and size
                // 200 by 250.
                drawBounds.Size = new ElvaRo.RenderingDefinitions.SizeFloat(maxX - minX, minY - maxY);
                drawBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat(minX, maxY);

                // Coordinates are truncated to whole pixels before drawing, e.g. 100.7 becomes
                // 100.
                RectangleRD rect = new RectangleRD((int)drawBounds.Location.X, (int)drawBounds.Location.Y,
                    (int)drawBounds.Width, (int)drawBounds.Height);

                // Anti-aliasing enabled
                if (m_renderOptions.m_uiAntiAliasLevel != 0u)
                {
                    // Linear filtering is turned on only when chart anti-aliasing is on, and this
                    // method does not reset it afterwards.
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                }

                // rbizs records whether the texture still exists just before the draw.
                rbizs = !m_rd.IsTextureDisposed(background.iImageRenderObject);
                // The reversed flags of both axes flip the image so it follows each axis
                // direction.
                m_rd.DrawTexture(background.iImageRenderObject, (int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height, map.m_axisX.m_bReversed, map.m_axisY.m_bReversed);
            }
        }

        /// <summary>
        /// Draws one map region: first its fill, clipped by the stencil to the outline minus holes,
        /// then its border lines. mouseOverEvent controls only the highlight fill; the border
        /// highlight depends only on whether this region is the hovered item.
        /// </summary>
        private void DrawMapRegion(Map map, MapLayer layer, bool layerFill, bool LayerLineVisible, bool mouseOverEvent, Region region)
        {
            // The fill part also runs for a hovered region on a layer whose fill is off, so the
            // highlight can be drawn. A region without stencil geometry in rboxr skips it.
            if ((layerFill || map.m_mouseOverItem != null && region == map.m_mouseOverItem))
            {
                if (region.rboxr != null)
                {
                    Fill coloring = null;
                    bool aaFill = false;
                    // River and Road layers leave coloring null here. The Options fill branch
                    // below reads coloring, so it expects a Lake, Land or Other layer.
                    switch (layer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            coloring = map.m_lakeOptions.m_fill;
                            aaFill = map.m_lakeOptions.m_bAntialiasFill;
                            break;

                        case MapLayer.LayerType.Land:
                            coloring = map.m_landOptions.m_fill;
                            aaFill = map.m_landOptions.m_bAntialiasFill;
                            break;

                        case MapLayer.LayerType.Other:
                            coloring = map.m_otherOptions.m_fill;
                            aaFill = map.m_otherOptions.m_bAntialiasFill;
                            break;

                        default:
                            break;
                    }

                    // Enable/disable region antialiasing
                    m_rd.EnableAntiAlias(aaFill);

                    // The stencil is cleared, the outline in rboxr is written into it, and every
                    // piece of rboxp whose rboxq flag is set is cut back out. Later fills
                    // therefore reach only the region's area minus those holes.
                    m_rd.ClearStencil(rbjad, 0);

                    // Prepare region geometry data
                    region.rboxr.MarkVertexDataDirty();

                    m_rd.DrawDataAsStencil(region.rboxr);

                    RegionLayer regionLayer = layer as RegionLayer;

                    if (region.rboxq != null && region.rboxq.Length > 0)
                    {
                        for (int i = 0; i < region.rboxq.Length; i++)
                        {
                            if (region.rboxq[i])
                            {
                                // rboxq and rboxp are parallel arrays with the same index, so
                                // rboxp must be at least as long as rboxq.
                                m_rd.ClearDataFromStencil(region.rboxp[i]);
                            }
                        }
                    }

                    // Bounds of the region's drawn extent; width and height are max minus min on
                    // each axis.
                    RectangleRD drawBounds = new RectangleRD(region.DrawMinX, region.DrawMinY,
                        (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));

                    m_rd.EnableAntiAlias(aaFill);

                    // Reference to original fill style
                    ColorRD originalFillStyleColor = rbiww.m_color;
                    GradientFill originalFillStyleGradient = rbiww.m_enumGradientFillType;

                    // rbiww is a shared Fill used for the hover highlight. Its color and gradient
                    // were saved above, and it is forced to a solid fill for this region.
                    rbiww.m_enumGradientFillType = GradientFill.Solid;

                    if (layerFill)
                    {
                        // Individual uses the region's own fill and Options uses the layer-type
                        // fill chosen above. Their draw data is marked dirty before each use
                        // because the same Fill serves regions with different bounds.
                        if (regionLayer.m_drawStyleRegion == Map.DrawStyle.Individual)
                        {
                            if (null != region.m_fillArea.m_ddFill)
                            {
                                region.m_fillArea.m_ddFill.MarkVertexDataDirty();
                            }
                            if (null != region.m_fillArea.m_ddStencil)
                            {
                                region.m_fillArea.m_ddStencil.MarkVertexDataDirty();
                            }

                            FillShape(drawBounds, region.m_fillArea, false, RectangleRD.Empty);
                        }
                        else if (regionLayer.m_drawStyleRegion == Map.DrawStyle.Options)
                        {
                            if (null != coloring.m_ddFill)
                            {
                                coloring.m_ddFill.MarkVertexDataDirty();
                            }
                            if (null != coloring.m_ddStencil)
                            {
                                coloring.m_ddStencil.MarkVertexDataDirty();
                            }

                            FillShape(drawBounds, coloring, false, RectangleRD.Empty);
                        }
                    }
                    else
                    {
                        // With the layer fill off, the highlight color keeps its RGB but takes
                        // SWP_HIDEWINDOW as its alpha.
                        rbiww.m_color = ColorRD.FromArgb(SWP_HIDEWINDOW, rbiww.m_color);
                        rbiww.m_enumGradientFillType = GradientFill.Solid;
                    }

                    if (null != rbiww.m_ddFill)
                    {
                        rbiww.m_ddFill.MarkVertexDataDirty();
                    }
                    if (null != rbiww.m_ddStencil)
                    {
                        rbiww.m_ddStencil.MarkVertexDataDirty();
                    }

                    // The highlight fill is drawn over the normal fill, inside the same stencil.
                    // This happens only during a hover event for the hovered region with
                    // highlighting enabled.
                    if (((map.m_mouseOverItem == region) && Highlight.None != map.m_mouseOverHighLight) && mouseOverEvent)
                    {
                        FillShape(drawBounds, rbiww, false, RectangleRD.Empty);
                    }

                    // Restore color fill to original
                    if (!layerFill)
                    {
                        // Puts back the color and gradient saved above, undoing the alpha change
                        // made in the non-fill path.
                        rbiww.m_color = originalFillStyleColor;
                        rbiww.m_enumGradientFillType = originalFillStyleGradient;
                    }

                    // Clear blacklisting
                    m_rd.DisableStencil();
                }
            }

            // Border lines are drawn with the stencil off. rboxo must be non-null here; an empty
            // array skips the borders.
            if (LayerLineVisible && region.rboxo.Length > 0)
            {
                m_rd.DisableStencil();

                // Only region layers draw borders here; for other layers the method ends after
                // turning off the stencil.
                if (!(layer is RegionLayer))
                {
                    return;
                }

                bool LineAntiAliased = false;
                RegionLayer localLayer = layer as RegionLayer;
                // Border AA follows the layer-type line style under Options, or the region's own
                // border style under Individual; any other style leaves AA off.
                if (localLayer.m_lineDrawStyle == Map.DrawStyle.Options)
                {
                    switch (layer.m_layerType)
                    {
                        case MapLayer.LayerType.Lake:
                            LineAntiAliased = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            break;

                        case MapLayer.LayerType.Land:
                            LineAntiAliased = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            break;

                        case MapLayer.LayerType.Other:
                            LineAntiAliased = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            break;

                        default:
                            break;
                    }
                }
                else if (localLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
                {
                    LineAntiAliased = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
                }

                int countLines = region.rboxo.Length;

                m_rd.EnableAntiAlias(LineAntiAliased);

                // For the hovered region with highlighting on, borders are drawn in the layer
                // type's line color, or in rbiww's color for other layer types.
                if (map.m_mouseOverItem == region && Highlight.None != map.m_mouseOverHighLight)
                {
                    int color = rbiww.m_color.ToArgb();
                    if (layer.m_layerType == MapLayer.LayerType.Lake)
                    {
                        color = map.m_lakeOptions.m_lineStyle.m_color.ToArgb();
                    }
                    else if (layer.m_layerType == MapLayer.LayerType.Land)
                    {
                        color = map.m_landOptions.m_lineStyle.m_color.ToArgb();
                    }
                    else if (layer.m_layerType == MapLayer.LayerType.Other)
                    {
                        color = map.m_otherOptions.m_lineStyle.m_color.ToArgb();
                    }
                    for (int i = 0; i < countLines; i++)
                    {
                        // The vertex colors are changed in place, and the returned previous color
                        // is written back after drawing so the stored border keeps its own color.
                        // The write-back is skipped when the color was already the same.
                        int tempColor = m_rd.ChangeVerticeColors2D(region.rboxo[i], color);
                        m_rd.DrawWithDrawData(region.rboxo[i]);
                        if (tempColor != color)
                        {
                            m_rd.ChangeVerticeColors2D(region.rboxo[i], tempColor);
                        }
                    }
                    // The highlighted borders replace the normal pass, so the method returns here.
                    return;
                }

                for (int j = 0; j < countLines; j++)
                {
                    m_rd.DrawWithDrawData(region.rboxo[j]);
                }
            }
        }

        /// <summary>
        /// Draws the map overlays before layers for the given X axis. It returns early when the map
        /// is off or optimized and no intensity series comes before the layers (index -1);
        /// otherwise overlays are drawn only for the axis the map is bound to.
        /// </summary>
        private void DrawMapXAxisBeforeLayers(AxisX axis)
        {
            Map map = m_viewXY.m_map;
            if (map != null)
            {
                if ((Map.MapType.Off == map.m_mapType) || (Map.RenderingOptimization.None != map.m_drawOptimization))
                {
                    if (-1 == map.m_iRenderIntensitySeriesBeforeLayerIndex)
                    {
                        return;
                    }
                }
                if (map.m_axisX == axis)
                {
                    DrawMapOverlaps(map);
                }
            }
        }

        /// <summary>
        /// Draws the overlay draw data in rbjej without anti-aliasing, then the labels in rbjee
        /// with their shadows, dropping overlapping labels unless the map allows overlap. rbjee,
        /// rbjef, rbjeg and rbjeh are parallel lists holding the text item, bounds, angle and
        /// shadow source for each label.
        /// </summary>
        private void DrawMapOverlaps(Map map)
        {
            bool optionAntiAliased = m_rd.AntiAliasActive();

            m_rd.EnableAntiAlias(false);

            int matrixCount = rbjej.Count;
            for (int i = 0; i < matrixCount; i++)
            {
                m_rd.DrawWithDrawData(rbjej[i]);
            }

            // AA is turned back on only if it was on before.
            if (optionAntiAliased)
            {
                m_rd.EnableAntiAlias(true);
            }

            int iconCount = rbjee.Count;

            // When labels may not overlap, the kept labels are cached on the map in rbosq and
            // their shadows in rbosr. The cache is rebuilt only when rbjed is set; other calls
            // redraw it.
            if (!map.m_bOverlapLabels)
            {
                if (rbjed)
                {
                    map.rbosq = new List<BatchTextDrawItem>(iconCount);
                    map.rbosr = new List<BatchTextDrawItem>(iconCount * 8);

                    List<RectangleRD> serverFinalValueCache = new List<RectangleRD>(iconCount);
                    List<double> serverFinalAngleCache = new List<double>(iconCount);

                    int currentRenders = 0;
                    // Greedy pass in list order: a label is kept only if its rotated rectangle
                    // misses every label already kept, so earlier labels win. Example: if B
                    // overlaps A and C overlaps only B, A and C are kept and B is dropped, because
                    // C is tested only against kept labels.
                    for (int i = 0; i < iconCount; i++)
                    {
                        BatchTextDrawItem element = rbjee[i];
                        RectangleRD ele = rbjef[i];
                        double angle = rbjeg[i];

                        bool isOverlapsWithAnother = false;
                        for (int j = 0; j < currentRenders; j++)
                        {
                            RectangleRD ele2 = serverFinalValueCache[j];
                            double angle2 = serverFinalAngleCache[j];
                            if (MathRoutines.RectangleIntersect(ele2, angle2, ele, angle))
                            {
                                isOverlapsWithAnother = true;
                                break;
                            }
                        }

                        if (!isOverlapsWithAnother)
                        {
                            map.rbosq.Add(element);
                            serverFinalValueCache.Add(ele);
                            serverFinalAngleCache.Add(angle);

                            // Shadows are collected only for kept labels; the capacity of eight
                            // per label is only a size hint.
                            map.rbosr.AddRange(rbjeh[i].MakeShadowBatchTextDrawItems(element));
                            currentRenders++;
                        }
                    }
                }

                // Shadows are drawn before the labels so the text lies on top. A null shadow cache
                // means no rebuild has happened yet, and nothing is drawn.
                if (map.rbosr != null)
                {
                    if (map.rbosr.Count > 0)
                    {
                        m_rd.DrawRotatedStringBatch(map.rbosr, false);
                    }
                    m_rd.DrawRotatedStringBatch(map.rbosq, false);
                }
            }
            else
            {
                // When overlap is allowed, every label and its shadows are built again on each
                // call and drawn, shadows first.
                List<BatchTextDrawItem> shadows = new List<BatchTextDrawItem>(iconCount * 8);
                for (int i = 0; i < iconCount; i++)
                {
                    BatchTextDrawItem element = rbjee[i];
                    shadows.AddRange(rbjeh[i].MakeShadowBatchTextDrawItems(element));
                }

                if (0 < shadows.Count)
                {
                    m_rd.DrawRotatedStringBatch(shadows, false);
                }
                m_rd.DrawRotatedStringBatch(rbjee, false);
            }

            // Mouseover blinking
            if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink &&
                null != m_viewXY.m_map.m_mouseOverItem)
            {
                // rbixa goes up by one per overlay draw while the hovered item is set to blink.
                rbixa++;
            }

            // AA is left off whatever the state saved at the start.
            m_rd.EnableAntiAlias(false);
        }

        /// <summary>
        /// Fills the view's graph rectangle rbluo with the graph fill, anti-aliased within the
        /// rblup clip area. Nothing happens when there is no view or no fill, or when the style is
        /// None.
        /// </summary>
        private void DrawFill()
        {
            if (m_viewXY != null)
            {
                RectangleRD fillGraphRect = m_viewXY.rbluo;
                if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != RectFillStyle.None)
                {
                    FillShape(fillGraphRect, m_viewXY.m_fillGraph, true, m_viewXY.rblup);
                }
            }
        }

        /// <summary>
        /// Fills an axis-aligned rectangle with a Fill. For ColorOverBitmap the bitmap goes down
        /// first and the gradient over it; other styles draw the gradient first, and Bitmap then
        /// adds the texture on top.
        /// </summary>
        private void FillShape(RectangleRD shape, Fill fill, bool aa, RectangleRD AAArea)
        {
            if (m_rd == null || fill == null)
            {
                return;
            }

            if (fill.m_enumStyle == RectFillStyle.None)
            {
                return;
            }

            RectangleRD area = RectangleRD.Empty;

            // With aa set, the clip rectangle is replaced by AAArea for each pass and the previous
            // one restored after it, so callers keep their own clip.
            if (aa)
            {
                area = m_rd.GetClipRect();
                m_rd.SetClipRect(AAArea);
            }

            if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
            {
                ApplyGradientFill(shape, 0d, fill, true, aa);
            }

            if (aa) // Restore depth test area from antialiased fill
            {
                m_rd.SetClipRect(area);
            }

            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                RectangleRD gradFill = RectangleRD.Empty;

                if (aa)
                {
                    gradFill = m_rd.GetClipRect();
                    m_rd.SetClipRect(AAArea);
                }

                // The texture is made on first use from the bitmap data and stored on the fill; a
                // negative handle or a disposed texture causes it to be made again.
                if (fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_texture))
                {
                    fill.m_bitmapFill.m_texture = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);
                }

                // Truncated to whole pixels; shape is still passed alongside for the unrounded
                // bounds.
                RectangleRD rect = new RectangleRD((int)shape.Left, (int)shape.Top, (int)shape.Width, (int)shape.Height);

                // Anti-aliasing enabled
                if (m_renderOptions.m_uiAntiAliasLevel != 0u)
                {
                    // The fill's smoothing value is cast directly to a texture filter. Filters are
                    // set here and reset to None after the draw only when chart anti-aliasing is
                    // on.
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
                }

                rbizs = m_rd.DrawRotatedTexturedRect(rect, shape, fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, 0d, 0f);

                // Reset sampler state
                if (m_renderOptions.m_uiAntiAliasLevel != 0u)
                {
                    m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                    m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                }

                if (aa) // Restore depth test area from AA graph fill
                {
                    m_rd.SetClipRect(gradFill);
                }
            }

            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                ApplyGradientFill(shape, 0d, fill, true, aa);
            }
        }

        /// <summary>
        /// Draws a filled, optionally rotated and bordered rectangle shape.
        /// </summary>
        /// <param name="shape">The shape where the fill is to be made</param>
        /// <param name="position">The position relative to the shape</param>
        /// <param name="fill">The fill to draw the shape with</param>
        /// <param name="aa">Whether to use the anti-aliasing depth test area</param>
        /// <param name="AAArea">The depth test area used when anti-aliasing</param>
        /// <param name="angleDeg">Rotation angle in degrees</param>
        /// <param name="borderType">The border type of the shape</param>
        /// <param name="borderThickness">The border thickness</param>
        /// <param name="borderColor">The border color</param>
        /// <param name="alternativeColorB">The secondary border color</param>
        /// <param name="drawOutsideOrInsideTheLine">Fill placement relative to the border line</param>
        internal void FillShape(RectangleRD shape, PointFloat position, Fill fill, bool aa, RectangleRD AAArea, double angleDeg, BorderType borderType, float borderThickness, ColorRD borderColor, ColorRD alternativeColorB, bool drawOutsideOrInsideTheLine)
        {
            // Without a renderer nothing is drawn. fill must be non-null because its style is read
            // right away.
            if (m_rd == null)
            {
                return;
            }

            // Returns when there is neither a fill nor a visible border; a border needs a type
            // other than None and a positive thickness.
            if ((fill.m_enumStyle == RectFillStyle.None) && (borderType == BorderType.None || borderThickness <= 0))
            {
                return;
            }

            RectangleRD area = RectangleRD.Empty;

            if (aa) // Save depth test area for AA
            {
                area = m_rd.GetClipRect();
                m_rd.SetClipRect(AAArea);
            }

            // ReferenceShape keeps the outer rectangle for the border, which is drawn last around
            // it and so covers the fill edge.
            RectangleRD ReferenceShape = shape;
            SizeFloat ReferenceSize = new SizeFloat(shape.Width, shape.Height);
            // Calculate the size according to border width
            if (borderType != BorderType.None && borderThickness > 0 && borderType == BorderType.Inner)
            {
                // An inner border shrinks the fill area by its thickness on every side. Example:
                // 100 by 40 at (10, 10) with thickness 5 becomes 90 by 30 at (15, 15).
                shape.X += borderThickness;
                shape.Y += borderThickness;
                shape.Width -= borderThickness * 2;
                shape.Height -= borderThickness * 2;
                // ReferenceSize, used for the bitmap, stays at the original size unless a shrunk
                // side drops below 1. Example: 100 by 40 with thickness 20 leaves 60 by 0, so
                // ReferenceSize becomes 60 by 1.
                if (shape.Width < 1 && shape.Height < 1)
                {
                    ReferenceSize = new SizeFloat(1, 1);
                }
                else if (shape.Width < 1)
                {
                    ReferenceSize = new SizeFloat(1, shape.Height);
                }
                else if (shape.Height < 1)
                {
                    ReferenceSize = new SizeFloat(shape.Width, 1);
                }
            }

            if (fill.m_enumStyle != RectFillStyle.None)
            {
                if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
                {
                    // The last argument is the opposite of drawOutsideOrInsideTheLine.
                    ApplyGradientFill(shape, position, angleDeg, fill, true, !drawOutsideOrInsideTheLine);
                }
            }

            if (aa) // Restore depth test area from antialiased fill
            {
                m_rd.SetClipRect(area);
            }

            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                if (fill.m_bitmapFill != null)
                {
                    RectangleRD gradFill = RectangleRD.Empty;

                    if (aa)
                    {
                        gradFill = m_rd.GetClipRect();
                        m_rd.SetClipRect(AAArea);
                    }

                    // As in the simpler overload, the texture is made on first use and made again
                    // if it was disposed.
                    if (fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_texture))
                    {
                        fill.m_bitmapFill.m_texture = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);
                    }

                    // Smoothing is used only when the fill asks for it and chart AA is on.
                    // Otherwise point sampling is set, and it stays set after the draw because
                    // only the smoothing case is reset below.
                    if (fill.m_bitmapSmoothingFilter != BitmapSmoothing.None &&
                        m_renderOptions.m_uiAntiAliasLevel != 0u)
                    {
                        m_rd.SetSamplerState(
                            0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
                        m_rd.SetSamplerState(
                            0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
                    }
                    else
                    {
                        // Bitmaps smoothing disabled
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Point);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Point);
                    }

                    // For an inner border the thickness is passed to the textured draw as an
                    // offset.
                    float fTmpThicknessOffset = 0f;
                    if (borderType == BorderType.Inner)
                    {
                        fTmpThicknessOffset = borderThickness;
                    }

                    if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Stretch)
                    {
                        // Stretch shifts the center by the position's offset from the shape
                        // middle, rotated by the angle, and then rotates around (0.5, 0.5).
                        // Example: position (0.5, 0.5) adds nothing; position (0, 0.5) on a
                        // 90-wide shape at angle 0 moves the center 45 px right. The shift is
                        // truncated to whole pixels.
                        var center = new PointFloat(shape.X + shape.Width / 2, shape.Y + shape.Height / 2);
                        // Target the area relative to the shape's dimensions
                        var bitmapShapeOffset = new PointFloat((0.5f - position.X) * shape.Width, (position.Y - 0.5f) * shape.Height);
                        var rotatedBitmapShapeOffset = MathRoutines.Rotate(new PointFloat(bitmapShapeOffset.X, bitmapShapeOffset.Y), MathRoutines.DegreesAsRadians(angleDeg));
                        center.X += (int)rotatedBitmapShapeOffset.X;
                        center.Y -= (int)rotatedBitmapShapeOffset.Y;

                        rbizs = m_rd.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), center.ToRenderingType(), ReferenceSize.ToRenderingType(), fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, angleDeg, fTmpThicknessOffset);
                    }
                    else
                    {
                        // Other layouts keep the shape middle as the center and pass position as
                        // the pivot.
                        var center = new PointFloat(shape.X + shape.Width / 2, shape.Y + shape.Height / 2);
                        rbizs = m_rd.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(position.X, position.Y), center.ToRenderingType(), ReferenceSize.ToRenderingType(), fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, angleDeg, fTmpThicknessOffset);
                    }

                    // Reset sampler state
                    if (fill.m_bitmapSmoothingFilter != BitmapSmoothing.None &&
                        m_renderOptions.m_uiAntiAliasLevel != 0u)
                    {
                        // Sampler filters go back to None so later texture draws start unfiltered.
                        m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                        m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                    }

                    if (aa) // Restore depth test area
                    {
                        m_rd.SetClipRect(gradFill);
                    }
                }
            }

            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                ApplyGradientFill(shape, position, angleDeg, fill, true, !drawOutsideOrInsideTheLine);
            }

            // The border is drawn last, around the unshrunk ReferenceShape, with the same position
            // and angle as the fill.
            if (borderType != BorderType.None && borderThickness > 0)
            {
                m_rd.DrawRotatedBorder(ReferenceShape, new ElvaRo.RenderingDefinitions.PointFloat(position.X, position.Y), angleDeg, (ElvaRo.RenderingDefinitions.BorderType)borderType, borderThickness, borderColor, alternativeColorB);
            }
        }
    }
}
