/*
 * Draws map regions, map labels, the graph background and border, and rectangle fills for the
 * chart through the renderer m_rd. A region is written into the stencil, its holes are cleared
 * from it, and its bounding rectangle is then filled and optionally overlaid with the highlight
 * fill; the stencil is disabled before the borders are drawn. The rectangle fill methods layer a
 * color fill and a bitmap in an order set by RectFillStyle, saving and restoring the renderer's
 * clip rectangle around each part. Map labels are either all drawn or greedily culled so that kept
 * labels do not overlap; the culled lists are cached on the map and rebuilt only while
 * m_bMapDataDirty is set.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;


#region NameSpace LightningChart.BarChart.WPF
namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Chart control. 
	/// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region Invalidated Render
        /// <summary>
        /// Draws one map region in two independent phases: a stencil-masked fill (with optional
        /// mouse-over highlight) and then the border lines. The fill phase runs when the layer fill
        /// is visible or the region is under the mouse. The border phase runs when
        /// bLayerLineVisible is set. enableHighLight gates only the highlight fill overlay, not the
        /// highlighted border color.
        /// </summary>
        private void DrawRegion(
            ElvaRo.WPF.BindableCharting.Maps.Map map, 
            ElvaRo.WPF.BindableCharting.Maps.MapLayer layer, 
            bool bLayerFillVisible, 
            bool bLayerLineVisible, 
            bool enableHighLight, 
            ElvaRo.WPF.BindableCharting.Maps.Region region)
        {

            // A region that has no combined area draw data gets no fill, not even a highlight, but
            // its borders can still be drawn below.
            if ((bLayerFillVisible || (map.m_mouseOverMapItem != null && region == map.m_mouseOverMapItem)) && 
                region.m_ddDrawDataAreaCombined != null)
            {
                ElvaRo.WPF.BindableCharting.Maps.RegionLayer layerRegion;
                ElvaRo.RenderingDefinitions.RectangleRD rectRegion;
                ElvaRo.RenderingDefinitions.ColorRD colorFillTemp;
                GradientFill gradientFillTemp;

                Fill fillLayer = null;
                bool antiAliasFill = false;
                // Selects the shared fill and its anti-alias flag from the options block for the
                // layer type; for any other type fillLayer stays null and anti-aliasing stays off.
                switch (layer.m_layerType)
                {
                    case ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Lake:
                        fillLayer = map.m_lakeOptions.m_fill;
                        antiAliasFill = map.m_lakeOptions.m_bAntialiasFill;
                        break;
                    case ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Land:
                        fillLayer = map.m_landOptions.m_fill;
                        antiAliasFill = map.m_landOptions.m_bAntialiasFill;  
                        break;
                    case ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Other:
                        fillLayer = map.m_otherOptions.m_fill;
                        antiAliasFill = map.m_otherOptions.m_bAntialiasFill; 
                        break;
                }

                m_rd.EnableAntiAlias(antiAliasFill);

                // Clears the stencil before this region is written so no mask from an earlier
                // region remains in it.
                m_rd.ClearStencil(m_colorStencilClear, 0);


                region.m_ddDrawDataAreaCombined.MarkVertexDataDirty();
                // Writes the region's combined area into the stencil. The fills below cover the
                // whole bounding rectangle rectRegion, and this stencil is what restricts them to
                // the region's shape until DisableStencil is called.
                m_rd.DrawDataAsStencil(region.m_ddDrawDataAreaCombined);

                // Each entry of m_drawDataAreaIsHole flags the part at the same index in
                // m_ddDrawDataArea; flagged parts are removed from the stencil so fills leave them
                // open. A null or empty flag array removes nothing.
                if (region.m_drawDataAreaIsHole != null && region.m_drawDataAreaIsHole.Length>0)
                {
                    for (int i = 0; i < region.m_drawDataAreaIsHole.Length; i++)
                    {                        
                        if (region.m_drawDataAreaIsHole[i])
                        {
                            m_rd.ClearDataFromStencil(region.m_ddDrawDataArea[i]);
                        }
                    }
                }
                
                // The layer's draw style (Individual or Options) decides below whose fill is used.
                layerRegion = layer as ElvaRo.WPF.BindableCharting.Maps.RegionLayer;
                // Converts the region's drawing extents into a rectangle. For example, DrawMinX
                // 10, DrawMaxX 50, DrawMinY 20 and DrawMaxY 45 give x 10, y 20, width 40 and
                // height 25.
                rectRegion = new ElvaRo.RenderingDefinitions.RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));

                m_rd.EnableAntiAlias(antiAliasFill);
                #region region highlight effect
                // Saves the highlight fill's color and gradient type, because both may be changed
                // temporarily below and must be put back at the end of this block.
                colorFillTemp = m_fillBlinkOnMap.m_color;
                gradientFillTemp = m_fillBlinkOnMap.m_enumGradientFillType;

                // reset for stack
                m_fillBlinkOnMap.m_enumGradientFillType = GradientFill.Solid;

                // Individual uses the region's own m_fillArea, and Options uses the fill shared by
                // the layer type. A draw style that is neither of these draws no base fill.
                if (bLayerFillVisible)
                {
                    if (layerRegion.m_drawStyleRegion == ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle.Individual)
                    {
                        if (region.m_fillArea.m_ddFill != null)
                        {
                            region.m_fillArea.m_ddFill.MarkVertexDataDirty();
                        }
                        if (region.m_fillArea.m_ddStencil != null)
                        {
                            region.m_fillArea.m_ddStencil.MarkVertexDataDirty();
                        }

                        // No clip rectangle is passed; the stencil set above limits the fill
                        // instead.
                        DrawRectFill(rectRegion, region.m_fillArea, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }
                    else if (layerRegion.m_drawStyleRegion == ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle.Options)
                    {
                        if (fillLayer.m_ddFill != null)
                        {
                            fillLayer.m_ddFill.MarkVertexDataDirty();
                        }
                        if (fillLayer.m_ddStencil != null)
                        {
                            fillLayer.m_ddStencil.MarkVertexDataDirty();
                        }
                        DrawRectFill(rectRegion, fillLayer, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }

                }
                else
                {
                    // The region is drawn only because it is under the mouse, so the highlight is
                    // drawn alone with alpha 128 and a solid fill, letting what is underneath show
                    // through.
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


                // The overlay is drawn on top of the base fill, and only for the region under the
                // mouse, when a highlight mode is set and the caller allows highlighting.
                if (map.m_mouseOverMapItem == region && map.m_mouseOverHighLight != Highlight.None && enableHighLight)
                {
                    DrawRectFill(rectRegion, m_fillBlinkOnMap, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                }

                // Puts back the color and gradient that were saved above, undoing the half-alpha
                // change so later users of m_fillBlinkOnMap see the original values.
                if (!bLayerFillVisible)
                {
                    m_fillBlinkOnMap.m_color = colorFillTemp;
                    m_fillBlinkOnMap.m_enumGradientFillType = gradientFillTemp;
                }
                #endregion RegionRect
                // Turns the stencil off so the borders and anything drawn later are not masked by
                // this region's shape.
                m_rd.DisableStencil();

            }


            // The border phase does not depend on whether the fill phase ran.
            if (bLayerLineVisible )
            {
                if (region.m_ddDrawDataBorders.Length > 0)
                {
                    bool antiAlias;

                    // Makes sure no stencil from earlier drawing clips the border lines.
                    m_rd.DisableStencil();

                    // Borders are drawn only for region layers; for any other layer type the
                    // method returns here.
                    if (layer as ElvaRo.WPF.BindableCharting.Maps.RegionLayer != null)
                    {
                        ElvaRo.WPF.BindableCharting.Maps.RegionLayer regionLayer = 
                            layer as ElvaRo.WPF.BindableCharting.Maps.RegionLayer;
                        // Anti-aliasing is on only when the chosen line style says
                        // LineAntialias.Normal. Options reads the style of the layer type, and
                        // Individual reads the region's own border style. Any other draw style
                        // leaves anti-aliasing off.
                        antiAlias = false;
                        if (regionLayer.m_lineDrawStyle == ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle.Options)
                        {
                            switch (layer.m_layerType)
                            {
                                case ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Lake:
                                    antiAlias = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                    break;
                                case ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Land:
                                    antiAlias = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                    break;
                                case ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Other:
                                    antiAlias = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                    break;
                            }
                        }
                        else if (regionLayer.m_lineDrawStyle == ElvaRo.WPF.BindableCharting.Maps.Map.DrawStyle.Individual)
                        {
                            antiAlias = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal ? true : false;
                        }
                    }
                    else
                    {
                        return;
                    }

                    int iLen = region.m_ddDrawDataBorders.Length;
                    m_rd.EnableAntiAlias(antiAlias);
                    // Unlike the fill overlay, this highlight does not check enableHighLight. The
                    // region under the mouse gets its borders drawn in the layer type's line
                    // color.
                    if (map.m_mouseOverMapItem == region && map.m_mouseOverHighLight != Highlight.None)
                    {
                        // Starts from the highlight fill color, which remains in use only when the
                        // layer type is none of Lake, Land or Other.
                        int iTempColor = m_fillBlinkOnMap.m_color.ToArgb();

                        if (layer.m_layerType == ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Lake)
                        {
                            iTempColor = map.m_lakeOptions.m_lineStyle.m_color.ToArgb();
                        }
                        else if (layer.m_layerType == ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Land)
                        {
                            iTempColor = map.m_landOptions.m_lineStyle.m_color.ToArgb();
                        }
                        else if (layer.m_layerType == ElvaRo.WPF.BindableCharting.Maps.MapLayer.LayerType.Other)
                        {
                            iTempColor = map.m_otherOptions.m_lineStyle.m_color.ToArgb();
                        } 

                        for (int i = 0; i < iLen; i++)
                        {  
   
                            // Recolors the cached border vertices and receives their previous
                            // color. For example, borders stored as red and highlighted with a
                            // blue line color are drawn blue and then set back to red.
                            int oldColor = m_rd.ChangeVerticeColors2D(
                                    region.m_ddDrawDataBorders[i],
                                    iTempColor);

                            
                            m_rd.DrawWithDrawData(region.m_ddDrawDataBorders[i]);

                            // Restoring the color is skipped when it did not change. Restoring
                            // matters because the draw data is kept on the region and reused, so
                            // leaving the highlight color in it would show it on later frames.
                            if (oldColor != iTempColor)
                            {
                                m_rd.ChangeVerticeColors2D(
                                    region.m_ddDrawDataBorders[i],
                                    oldColor );
                            }
                        }
                    }
                    else
                    {                     
                        // Without a highlight, the borders are drawn with the colors already
                        // stored in their draw data.
                        for (int i = 0; i < iLen; i++)
                        {                               
                            m_rd.DrawWithDrawData(region.m_ddDrawDataBorders[i]);

                        }
                    }

                }
            }
        }


        /// <summary>
        /// Draws the map's point shapes and labels, but only when the axis passed is the map's own
        /// x axis. A missing map draws nothing.
        /// </summary>
        private void DrawMapPoints(ElvaRo.WPF.BindableCharting.Axes.AxisX axisX)
        {
            ElvaRo.WPF.BindableCharting.Maps.Map map = m_viewXY.m_map;
            if (map != null)
            {
                // Points are drawn here only for a map that is on and not draw-optimized, or when
                // an intensity series is set to render before a layer. The value -1 means no such
                // layer index.
                if (map.m_mapType == ElvaRo.WPF.BindableCharting.Maps.Map.MapType.Off ||
                        map.m_drawOptimization != ElvaRo.WPF.BindableCharting.Maps.Map.RenderingOptimization.None)
                {
                    if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                    {
                        return;
                    }
                }
                // Comparing with the map's x axis means that, when several x axes are rendered,
                // the points are drawn only in the pass for the map's own axis.
                if (map.m_xAxis == axisX)
                {
                    DrawMapPointsToCurrentSurface(map);
                }
            }
        }


        /// <summary>
        /// Draws the cached city shape draw data with anti-aliasing off, then the item labels with
        /// their shadows. Labels are drawn either all together or reduced to a set that does not
        /// overlap, depending on m_bOverlapLabels.
        /// </summary>
        private void DrawMapPointsToCurrentSurface(ElvaRo.WPF.BindableCharting.Maps.Map map)
        {
            // Saves the current anti-alias state so it can be turned back on after the shapes,
            // which are always drawn without it.
            bool isAntiAliasActive = m_rd.AntiAliasActive();
            m_rd.EnableAntiAlias(false);
            {
                int itemCount = m_listCityShapeDrawData.Count;
                for (int i = 0; i < itemCount; i++)
                {
                    m_rd.DrawWithDrawData(m_listCityShapeDrawData[i]);
                }
            }
            if (isAntiAliasActive)
            {
                m_rd.EnableAntiAlias(true);
            }

            // Label data is kept in parallel lists indexed alike: names, rectangles, rectangle
            // angles, layer indices and shadows. Entry i of each list belongs to the same label,
            // so the lists must be the same length.
            int globalItemCount = m_listMapItemNames.Count;
            // When overlapping is allowed, every label is drawn. All shadows are batched first and
            // the names second, so that text lands on top of the shadows. The shadow list's
            // capacity assumes about eight shadow items per label.
            if (map.m_bOverlapLabels)
            {
                List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTextDrawItemsShadows =
                    new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(globalItemCount * 8);
                for (int i = 0; i < globalItemCount; i++)
                {
                    var mapItem = m_listMapItemNames[i];
                    var mapRect = m_listMapItemNameRectangles[i];
                    var layerIndex = m_listMapItemNameRectangleLayers[i];

                    var shadow = m_listMapItemNameShadows[i];
                    var textDrawItemsShadows = shadow.MakeShadowBatchTextDrawItems(mapItem);
                    listTextDrawItemsShadows.AddRange(textDrawItemsShadows);
                }
                if (listTextDrawItemsShadows.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(listTextDrawItemsShadows, false);
                }
                m_rd.DrawRotatedStringBatch(m_listMapItemNames, false);
            }
            else
            {
                // The culled lists are rebuilt only while the map data is dirty. Otherwise the
                // lists cached on the map from an earlier rebuild are drawn again unchanged.
                if (m_bMapDataDirty)
                {
                    map.m_listNonOverlapping = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(globalItemCount);
                    map.m_listNonOverlappingShadow = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(globalItemCount * 8);

                    List<ElvaRo.RenderingDefinitions.RectangleRD> listRectangles = new List<ElvaRo.RenderingDefinitions.RectangleRD>(globalItemCount);
                    List<double> listRectangleAngles = new List<double>(globalItemCount);

                    int numberOfItemsMapped = 0;

                    // Labels are culled greedily in list order, so earlier labels win. For
                    // example, with labels A, B and C where B intersects A, A is kept and B is
                    // dropped. C is then tested against A only, because dropped labels never enter
                    // listRectangles.
                    for (int i = 0; i < globalItemCount; i++)
                    {
                        var mapItem = m_listMapItemNames[i];
                        var mapRect = m_listMapItemNameRectangles[i];
                        var layerIndex = m_listMapItemNameRectangleLayers[i];
                        var layer = map.m_aLayers[layerIndex];
                        var angle = m_listMapItemNameRectangleAngles[i];

                        bool overlap = false;
                        for (int j = 0; j < numberOfItemsMapped; j++)
                        {
                            var m = listRectangles[j];
                            var angleM = listRectangleAngles[j];
                            // The intersection test takes each rectangle together with its angle,
                            // so rotated labels are compared using their rotation.
                            if (MathRoutines.RectangleIntersect(m, angleM, mapRect, angle))
                            {
                                overlap = true;
                                break;
                            }
                        }
                        if (!overlap)
                        {
                            map.m_listNonOverlapping.Add(mapItem);
                            listRectangles.Add(mapRect);
                            listRectangleAngles.Add(angle);
                            // A kept label adds its shadow items at the same time, so the shadow
                            // list holds only the shadows of labels that were kept.
                            map.m_listNonOverlappingShadow.AddRange(m_listMapItemNameShadows[i].MakeShadowBatchTextDrawItems(mapItem));
                            numberOfItemsMapped++;
                        }

                    }

                }

                // The cached lists stay null until the first dirty rebuild. Until then no labels
                // are drawn in non-overlapping mode.
                if (map.m_listNonOverlappingShadow != null)
                {
                    if (map.m_listNonOverlappingShadow.Count > 0)
                    {
                        m_rd.DrawRotatedStringBatch(map.m_listNonOverlappingShadow, false);
                    }
                    m_rd.DrawRotatedStringBatch(map.m_listNonOverlapping, false);
                }
            }

            // Each call in which a blinking highlight has an item under the mouse adds one to the
            // active effect count. The count is not reset here.
            if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink
                && m_viewXY.m_map.m_mouseOverMapItem != null)
            {
               
                m_iActiveEffectCount++;
            }
    
            // Leaves anti-aliasing off when returning, whatever its state was on entry.
            m_rd.EnableAntiAlias(false);
        }

        /// <summary>
        /// Fills the rounded graph rectangle with the view's graph fill, clipped to
        /// m_drawRoundGraphRectInside. Nothing is drawn without a view, a graph rectangle or a
        /// fill, or when the fill style is None.
        /// </summary>
        private void DrawGraphBackground()
        {
            if (m_viewXY != null)
            {
                if (m_viewXY.m_drawRoundGraphRect != null)
                {
                    if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != RectFillStyle.None)
                        
                        DrawRectFill(new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRect.X
                            , m_viewXY.m_drawRoundGraphRect.Y, m_viewXY.m_drawRoundGraphRect.Width, m_viewXY.m_drawRoundGraphRect.Height), 
                            m_viewXY.m_fillGraph, true, m_viewXY.m_drawRoundGraphRectInside);

                }
                
            }

        }


        /// <summary>
        /// Draws a one-pixel frame around the graph rectangle when the margin border exists and
        /// reports a visible thin border.
        /// </summary>
        private void DrawGraphBorder()
        {
            if ((m_viewXY.m_tbMarginBorder != null)) // visible on main view
            {
                if (m_viewXY.m_tbMarginBorder.ThinBorderVisible())
                {
                    // The right and bottom edges are pulled in by one pixel so they fall on the
                    // last pixel inside the rectangle. For example, Left 0 and Right 100 put the
                    // right edge at x 99.
                    const float borderOffset = 1.0f;
                    // The eight points form four pairs in this order: the top edge, the bottom
                    // edge, the left edge and the right edge.
                    ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right - borderOffset, m_viewXY.m_drawRoundGraphRect.Top),
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom - borderOffset),
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right, m_viewXY.m_drawRoundGraphRect.Bottom - borderOffset),

                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom - borderOffset),
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right - borderOffset, m_viewXY.m_drawRoundGraphRect.Top),
                             new ElvaRo.RenderingDefinitions.PointFloat(m_viewXY.m_drawRoundGraphRect.Right - borderOffset, m_viewXY.m_drawRoundGraphRect.Bottom - borderOffset),
                        };

                    m_rd.EnableAntiAlias(false);
                    // The line draw data is built with anti-aliasing off and the margin border's
                    // color.
                    ElvaRo.RenderingEngine.DrawData d =
                            m_rd.MakeLineDrawData(points, true, 1.0f, ElvaRo.RenderingDefinitions.LinePattern.Solid,
                                1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_viewXY.m_tbMarginBorder.m_Color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);

                    m_rd.DrawWithDrawData(d);

                    // The draw data is created for this one draw and disposed immediately after,
                    // so none of it is kept between frames.
                    ElvaRo.RenderingEngine.DrawData.Dispose(d);
                }

            }
        }


        /// <summary>
        /// Fills an unrotated rectangle in up to two layers. The color fill comes first, except for
        /// ColorOverBitmap. Bitmap and ColorOverBitmap then add the bitmap, and ColorOverBitmap
        /// draws its color last so the color covers the bitmap. When clip is set, each part runs
        /// inside clipRect and the previous clip rectangle is restored after it.
        /// </summary>
        private void DrawRectFill(
            ElvaRo.RenderingDefinitions.RectangleRD rect, Fill fill,
            bool clip, ElvaRo.RenderingDefinitions.RectangleRD clipRect)
        {
            if (m_rd == null || fill == null)
            {
                return;
            }

            if (fill.m_enumStyle == RectFillStyle.None)
            {
                return;
            }

            ElvaRo.RenderingDefinitions.RectangleRD rectClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            if (clip)
            {
                rectClipSave = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
            }

            if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
            {
                // Draws the color fill with zero rotation.
                DrawColoredFill(rect, 0, fill, true, clip);
            }
            // Re-set Clipping region
            if (clip)
            {
                m_rd.SetClipRect(rectClipSave);
            }

            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                ElvaRo.RenderingDefinitions.RectangleRD rectBitmapClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                if (clip)
                {
                    rectBitmapClipSave = m_rd.GetClipRect();
                    m_rd.SetClipRect(clipRect);
                }

                // The texture is created the first time it is needed, and again whenever the
                // renderer reports it disposed. The new handle is stored on the fill so later
                // draws reuse it.
                if (fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_texture))
                {
                    fill.m_bitmapFill.m_texture = m_rd.CreateTexture( fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);
                }

                // The bitmap target rectangle is truncated to whole pixels. For example, left 10.7
                // and width 40.9 become 10 and 40, because an int cast truncates toward zero.
                ElvaRo.RenderingDefinitions.RectangleRD rectRender = new ElvaRo.RenderingDefinitions.RectangleRD(
                        (float)(int)rect.Left, (float)(int)rect.Top, (float)(int)rect.Width, (float)(int)rect.Height);

                // Bitmap smoothing is applied only when anti-aliasing is enabled. The sampler
                // filters are reset to None after the draw so later texture draws are not
                // affected.
                if (m_renderOptions.m_uiAntiAliasLevel!=0)
                {
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, (ElvaRo.RenderingDefinitions.TextureFilter) fill.m_bitmapSmoothingFilter);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, (ElvaRo.RenderingDefinitions.TextureFilter) fill.m_bitmapSmoothingFilter);
                }
                // m_bContainsBitmaps takes the result of each bitmap draw, so it reflects the most
                // recent one.
                m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(rectRender, rect, fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, 0.0, 0.0f);
             

                if (m_renderOptions.m_uiAntiAliasLevel !=0)
                {
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                }

                if (clip)
                {
                    m_rd.SetClipRect(rectBitmapClipSave);
                }
            }
            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                DrawColoredFill(rect, 0, fill, true, clip);
            }
        }


        /// <summary>
        /// Like DrawRectFill, but rotated by angle about the anchor and with an optional border,
        /// which is drawn last on top of fill and bitmap. The method returns early only when there
        /// is neither a fill nor a border with a positive width.
        /// </summary>
        internal void DrawRectFillRotatedBordered(
            ElvaRo.RenderingDefinitions.RectangleRD rect,
             ElvaRo.RenderingDefinitions.PointFloat anchor, Fill fill,
            bool clip, ElvaRo.RenderingDefinitions.RectangleRD clipRect, double angle,
            BorderType borderType, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD colorBorderStart, ElvaRo.RenderingDefinitions.ColorRD colorBorderStop,
            bool useExternalStencil)
        {
            if (m_rd == null)
            {
                return;
            }

            if (fill.m_enumStyle == RectFillStyle.None)
            {
                if (borderType == BorderType.None || borderWidth <= 0)
                {
                    return;
                }
            }

            ElvaRo.RenderingDefinitions.RectangleRD rectClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

            if (clip)
            {
                rectClipSave = m_rd.GetClipRect();
                m_rd.SetClipRect(clipRect);
            }

            if ((fill.m_enumStyle != RectFillStyle.None) && (fill.m_enumStyle != RectFillStyle.ColorOverBitmap))
            {
                // An external stencil turns off the color fill's own stencil handling through the
                // last argument.
                DrawColoredFill(rect, anchor, angle, fill, true, !useExternalStencil);
            }

            // dSize sets the bitmap's size. With an inner border, each side is raised to at least
            // one pixel. For example, width 0.4 and height 20 become 1 and 20.
            ElvaRo.RenderingDefinitions.SizeFloat dSize = new ElvaRo.RenderingDefinitions.SizeFloat(rect.Width, rect.Height);

            if (borderType != BorderType.None && 0 < borderWidth)
            {
                if (borderType == BorderType.Inner)
                {
                    if (rect.Width < 1.0f && rect.Height < 1.0f)
                    {
                        dSize = new ElvaRo.RenderingDefinitions.SizeFloat(1.0f, 1.0f);
                    }
                    else if (rect.Width < 1.0f)
                    {
                        dSize = new ElvaRo.RenderingDefinitions.SizeFloat(1.0f, rect.Height);
                    }
                    else if (rect.Height < 1.0f)
                    {
                        dSize = new ElvaRo.RenderingDefinitions.SizeFloat(rect.Width, 1.0f);
                    }
                }
            }

            // Restores the clip rectangle before the bitmap part, which sets it again on its own.
            if (clip)
            {
                m_rd.SetClipRect(rectClipSave);
            }

            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                // A missing m_bitmapFill skips the bitmap part, while the color fill and border
                // are still drawn.
                if (fill.m_bitmapFill != null)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rectBitmapClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    if (clip)
                    {
                        rectBitmapClipSave = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                    }

                    if (fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_texture))
                    {
                        fill.m_bitmapFill.m_texture = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);
                    }


                    // Smoothing is used only when both a smoothing filter and anti-aliasing are
                    // on. Otherwise point sampling is set, and it is left in place after the draw
                    // because only the smoothing branch resets the filters to None.
                    if (fill.m_bitmapSmoothingFilter != BitmapSmoothing.None && m_renderOptions.m_uiAntiAliasLevel !=0)
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, (ElvaRo.RenderingDefinitions.TextureFilter) fill.m_bitmapSmoothingFilter);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, (ElvaRo.RenderingDefinitions.TextureFilter) fill.m_bitmapSmoothingFilter);
                    }
                    else
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Point);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Point);
                    }

                    // With an inner border, the bitmap is inset by the border width; other border
                    // types get no inset.
                    float fBitmapOverBorderInset = 0.0f;
                    if (borderType == BorderType.Inner)
                    {
                        fBitmapOverBorderInset = borderWidth;
                    }

                    if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Tile)
                    {
                        // For tiled bitmaps, the pivot is moved from the rectangle's center to the
                        // rotated anchor, and the bitmap is drawn around that point with a
                        // centered anchor. For example, anchor (0, 0.5), width 100 and angle 0
                        // give dir (50, 0), so cs.X grows by 50. The Y term is negated, and the
                        // shift is truncated to whole pixels.
                        ElvaRo.RenderingDefinitions.PointFloat cs = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
                        ElvaRo.RenderingDefinitions.PointFloat dir = new ElvaRo.RenderingDefinitions.PointFloat((0.5f - anchor.X) * rect.Width, (anchor.Y - 0.5f) * rect.Height);
                        ElvaRo.RenderingDefinitions.PointFloat rotPt = MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(dir.X, dir.Y), MathRoutines.DegreesAsRadians(angle));
                        cs.X += (int)rotPt.X;
                        cs.Y -= (int)rotPt.Y;

                        m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), cs, dSize, fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight,  fill.m_bitmapFill.m_imageTintColor, angle, fBitmapOverBorderInset);

                    }
                    else
                    {
                        // Non-tiled layouts pass the rectangle's center with the given anchor and
                        // leave the rotation pivot to the renderer.
                        ElvaRo.RenderingDefinitions.PointFloat cs = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
                        m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), cs, dSize, fill.m_bitmapFill.m_texture, 
                            (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, angle, fBitmapOverBorderInset);
                    }



                    if (fill.m_bitmapSmoothingFilter != BitmapSmoothing.None && m_renderOptions.m_uiAntiAliasLevel !=0)
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    }
                    if (clip)
                    {
                        m_rd.SetClipRect(rectBitmapClipSave);
                    }
                }

            }
            if ((fill.m_enumStyle == RectFillStyle.ColorOverBitmap))
            {
                DrawColoredFill(rect, anchor, angle, fill, true, !useExternalStencil);
            }

            if (borderType != BorderType.None && 0 < borderWidth)
            {
                // The border is drawn after the clip rectangle has been restored, so it is not
                // limited by clipRect.
                m_rd.DrawRotatedBorder(rect, new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y), angle, (ElvaRo.RenderingDefinitions.BorderType)borderType, borderWidth, colorBorderStart, colorBorderStop);
            }



        }

        /// <summary>
        /// Draws an event marker's rotated rectangle, with integer location and size, optionally
        /// clipped to the graph rectangle. The fill color and border are drawn in a single call.
        /// The bitmap is drawn after that call, or before it for ColorOverBitmap, so the color and
        /// border end up over the bitmap in that case.
        /// </summary>
        void DrawMarkerRectFillRotatedBordered(ElvaRo.RenderingDefinitions.PointInt location, ElvaRo.RenderingDefinitions.PointFloat anchor,
            ElvaRo.RenderingDefinitions.SizeInt size, ElvaRo.WPF.BindableCharting.EventMarkers.EventMarkerFill fill, bool limitToGraph, double angle,
            BorderType borderType, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD colorBorderStart, ElvaRo.RenderingDefinitions.ColorRD colorBorderStop)
        {
            if (m_rd == null)
            {
                return;
            }

            // The method returns only when there is no fill and no usable border.
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                if (borderType == BorderType.None || borderWidth <= 0)
                {
                    return;
                }
            }
            ElvaRo.RenderingDefinitions.RectangleRD rectClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            if (limitToGraph)
            {
                rectClipSave = m_rd.GetClipRect();
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
            }

            ElvaRo.RenderingDefinitions.ColorRD colorFill = fill.m_color;
            ElvaRo.RenderingDefinitions.ColorRD colorGradientFill = fill.m_colorGradient;
            Direction gradientFillDir = fill.m_enumGradientDirection;
            // With no fill but a border, the rectangle gets a transparent color and no gradient,
            // so the bordered draw shows only the border.
            if (fill.m_enumStyle == RectFillStyle.None)
            {
                colorFill = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
                gradientFillDir = Direction.None;
            }


            ElvaRo.RenderingDefinitions.PointInt Location = new ElvaRo.RenderingDefinitions.PointInt(location.X, location.Y);
            ElvaRo.RenderingDefinitions.SizeInt Size = new ElvaRo.RenderingDefinitions.SizeInt(size.Width, size.Height);

            ElvaRo.RenderingDefinitions.PointFloat Anchor = new ElvaRo.RenderingDefinitions.PointFloat(anchor.X, anchor.Y);

            if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap )
            {
                m_rd.DrawRotatedRectBordered(Anchor, new ElvaRo.RenderingDefinitions.PointFloat(Location.X, Location.Y), Size, colorFill, colorGradientFill, (ElvaRo.RenderingDefinitions.Direction)gradientFillDir, angle, (ElvaRo.RenderingDefinitions.BorderType)borderType, borderWidth, colorBorderStart, colorBorderStop);
            }

            if (limitToGraph)
            {
                m_rd.SetClipRect(rectClipSave);
            }

            // The bitmap part here leaves the sampler filters unchanged. As in the other fill
            // methods, the texture is created again when it is missing or disposed.
            if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                ElvaRo.RenderingDefinitions.RectangleRD rectBitmapClipSave = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                if (limitToGraph)
                {
                    rectBitmapClipSave = m_rd.GetClipRect();
                    m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
                }

                if (fill.m_bitmapFill.m_texture < 0 || m_rd.IsTextureDisposed(fill.m_bitmapFill.m_texture))
                {
                    fill.m_bitmapFill.m_texture = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);
                }

                // With an inner border, the bitmap is inset by the border width so it sits inside
                // the border drawn by DrawRotatedRectBordered.
                float fBitmapOverBorderInset = 0.0f;
                if (borderType == BorderType.Inner)
                {
                    fBitmapOverBorderInset = borderWidth;
                }

                m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(Anchor, new ElvaRo.RenderingDefinitions.PointFloat(Location.X, Location.Y), new ElvaRo.RenderingDefinitions.SizeFloat(Size.Width, Size.Height), fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight,  fill.m_bitmapFill.m_imageTintColor, angle, fBitmapOverBorderInset);

                if (limitToGraph)
                {
                    m_rd.SetClipRect(rectBitmapClipSave);
                }
            }
            // For ColorOverBitmap, the color fill and border are drawn after the bitmap, outside
            // the graph clip, because the clip was restored above.
            if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
            {
                m_rd.DrawRotatedRectBordered(Anchor, new ElvaRo.RenderingDefinitions.PointFloat(Location.X, Location.Y), Size, colorFill, colorGradientFill, (ElvaRo.RenderingDefinitions.Direction)gradientFillDir, angle, (ElvaRo.RenderingDefinitions.BorderType)borderType, borderWidth, colorBorderStart, colorBorderStop);
            }
        }
        #endregion Invalidated Render
    }
}
#endregion
