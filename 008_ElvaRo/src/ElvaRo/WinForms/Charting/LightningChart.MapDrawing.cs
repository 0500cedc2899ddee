/*
 * Draws a geographic map and the plot background into the chart's XY view through the renderer
 * m_rd. DrawMapToCurrentSurface sorts the map layers by m_iPriority and then draws a chosen range
 * of that order. Region items go through DrawRegion, which fills through the stencil and then
 * draws borders, and line items go straight to m_rd. DrawMapBackground stretches background images
 * over their longitude/latitude boxes, and DrawMapPointsToCurrentSurface draws the lmtkb data and
 * the labels, dropping overlapping labels when asked. The renderer's anti-alias setting and the
 * shared lmtcm fill are changed for a while and then put back, and the lmtjv flag decides when
 * textures and label lists are rebuilt. ibivn fills any rectangle, either through m_rd or through
 * the lmtlq path.
 */
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// firstIndex and lastIndex are positions in the sorted priority order, not layer indexes,
        /// and both bounds are inclusive. lastIndex must stay below map.naupq.Length, because it
        /// indexes priorityOrder_MapLayerInd directly.
        /// </summary>
        private void DrawMapToCurrentSurface(ElvaRo.WinForms.Charting.Maps.Map map, int firstIndex, int lastIndex)
        {
            // An empty range (lastIndex < firstIndex) or a missing view draws nothing.
            if ((lastIndex < firstIndex) || (m_viewXY == null)) return;

            // natrm holds the map items per layer, indexed by layer index (see below), so without
            // it there is nothing to draw.
            if (m_viewXY.natrm == null) { return; }

            // The count includes null slots, so the order array has one slot for every entry of
            // naupq.
            int mapLayers = map.naupq.Length;
            //Arrange map layers into array where the priority order is increasing
            System.Collections.Generic.List<int> lstPriorities = new System.Collections.Generic.List<int>(mapLayers);
            // One priority is kept per non-null layer, duplicates included; null layers never
            // enter the order.
            for (int tt = 0; tt < mapLayers; tt++)
            {
                if (map.naupq[tt] != null)
                {
                    lstPriorities.Add(map.naupq[tt].m_iPriority);
                }
            }
            // Slots are filled from the end backwards. Each pass puts the layers with the smallest
            // remaining priority into the highest free slots. Example: priorities 5, 1, 3 for
            // layers 0, 1, 2 give the order [0, 2, 1], so layer 1 (priority 1) is drawn last, over
            // the others.
            int ind = mapLayers - 1;
            // Null layers take no slot. If any layer is null, the leading slots up to ind are never
            // written and are skipped below.
            int[] priorityOrder_MapLayerInd = new int[mapLayers];
            // Every pass removes all layers that share the current minimum, so the loop ends after
            // one pass per distinct priority value.
            while (0 < lstPriorities.Count)
            {
                // Starting at int.MaxValue still works when a layer uses that value, because such
                // a value is not smaller than the start and the equality test below still catches
                // it.
                int iPriorityMin = int.MaxValue;
                for (int t0 = 0; t0 < lstPriorities.Count; t0++)
                {
                    if (lstPriorities[t0] < iPriorityMin)
                    {
                        iPriorityMin = lstPriorities[t0];
                    }
                }
                // The list is rebuilt with only the priorities strictly above the current minimum,
                // and each entry appears once per layer.
                lstPriorities.Clear();
                // Layers with equal priority are placed in layer-index order into falling slots.
                // With layers 0 and 1 tied, layer 0 takes the later slot and is therefore drawn
                // after layer 1.
                for (int t2 = 0; t2 < map.naupq.Length; t2++)
                {
                    if (map.naupq[t2] != null)
                    {
                        int priority = map.naupq[t2].m_iPriority;
                        if (priority == iPriorityMin)
                        {
                            // ind ends one below the lowest written slot, so it marks where the
                            // unwritten leading slots stop.
                            priorityOrder_MapLayerInd[ind--] = t2;
                        }
                        else if (iPriorityMin < priority)
                        {
                            lstPriorities.Add(priority);
                        }
                    }
                }
            }
            //Draw  map layers considering drawing order and drawing indexes
            for (int tt = firstIndex; tt <= lastIndex; tt++)
            {
                //Draw layers
                int tMapLayer = priorityOrder_MapLayerInd[tt];//map layer index
                // ind < tt skips the leading slots that were never written; they hold the default
                // 0 and would otherwise draw layer 0 a second time. Example: four layers with one
                // null leave ind at 0, so slot 0 is skipped.
                if (ind < tt && (map.naupq[tMapLayer] != null) && (map.naupq[tMapLayer].m_bVisible))
                {
                    ElvaRo.WinForms.Charting.Maps.MapLayer mapLyr = map.naupq[tMapLayer];
                    // Both flags start false, so River and Road layers never get a fill, and a
                    // layer type not handled below draws neither fill nor line unless an
                    // Individual style turns the line on.
                    bool bFill = false;
                    bool bLine = false;
                    ElvaRo.WinForms.Charting.LineStyle lyrLineStyle = null;

                    // The fill and line flags, and the shared line style, come from the map's
                    // option block for the layer's type.
                    switch (mapLyr.m_layerType)
                    {
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
                            bFill = map.m_lakeOptions.m_bFillVisible;
                            bLine = map.m_lakeOptions.m_bShowLine;
                            lyrLineStyle = map.m_lakeOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
                            bFill = map.m_landOptions.m_bFillVisible;
                            bLine = map.m_landOptions.m_bShowLine;
                            lyrLineStyle = map.m_landOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.River:
                            // River and Road layers are cast to LineLayer, and their line shows
                            // unless its draw style is Off.
                            bLine = (mapLyr as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle != Maps.Map.DrawStyle.Off;
                            lyrLineStyle = map.m_riverOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Road:
                            bLine = (mapLyr as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle != Maps.Map.DrawStyle.Off;
                            lyrLineStyle = map.m_roadOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
                            bFill = map.m_otherOptions.m_bFillVisible;
                            bLine = map.m_otherOptions.m_bShowLine;
                            lyrLineStyle = map.m_otherOptions.m_lineStyle;
                            break;
                    }

                    // An Individual line style forces the line on and clears the shared style,
                    // which overrides whatever the option block said.
                    if (mapLyr is ElvaRo.WinForms.Charting.Maps.RegionLayer)
                    {
                        if (((ElvaRo.WinForms.Charting.Maps.RegionLayer)map.naupq[tMapLayer]).m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                        {
                            lyrLineStyle = null; //If individual drawstyle, line color will be defined by individual line style color
                            bLine = true;
                        }
                    }
                    else if ((mapLyr is ElvaRo.WinForms.Charting.Maps.LineLayer) && (((ElvaRo.WinForms.Charting.Maps.LineLayer)map.naupq[tMapLayer]).m_lineDrawStyle == Maps.Map.DrawStyle.Individual))
                    {
                        lyrLineStyle = null; //If individual drawstyle, line color will be defined by individual line style color
                        bLine = true;
                    }

                    // natrm is indexed by layer index, not by priority position.
                    ElvaRo.WinForms.Charting.Maps.MapItem[] mapItems = m_viewXY.natrm[tMapLayer];//map items at the layer index
                    // The type of the first item decides how the whole array is drawn. An array
                    // that starts with a Region goes down the region path even when bLine is
                    // false.
                    if ((mapItems != null) && (0 < mapItems.Length) && (mapItems[0] is ElvaRo.WinForms.Charting.Maps.Region))
                    {
                        //Regions
                        int mapItems2 = mapItems.Length;
                        for (int tt2 = 0; tt2 < mapItems2; tt2++)
                        {
                            // highlight is false here, so DrawRegion skips the mouse-over fill
                            // with lmtcm. It still enters its fill step for the region held in
                            // map.nvkjn, even when bFill is false.
                            DrawRegion(map, mapLyr, bFill, bLine, false, mapItems[tt2] as ElvaRo.WinForms.Charting.Maps.Region);
                        }
                    }
                    else if (bLine && (m_viewXY.natrn != null) && (m_viewXY.natrn[tMapLayer] != null))
                    {
                        // natrn holds the line items per layer index. This path runs only for
                        // arrays that did not start with a Region and only when the line flag is
                        // on.
                        ElvaRo.WinForms.Charting.Maps.Line[] mapLines = m_viewXY.natrn[tMapLayer];
                        ElvaRo.WinForms.Charting.Maps.LineLayer lineLayer = mapLyr as ElvaRo.WinForms.Charting.Maps.LineLayer;
                        if (mapLines != null)
                        {
                            // The current anti-alias state is saved so that the per-layer or
                            // per-line switches below can be undone at the end.
                            bool bAntiAlansEnabledSave = m_rd.AntiAliasActive();
                            //if club style line drawing is used (LyrLineStyle = null), anti-alias will be parameterized per style
                            if (lyrLineStyle != null)
                            {
                                // With a shared layer style, anti-aliasing is set once for all
                                // lines of the layer. With an Individual style it is set per line
                                // inside the loop.
                                m_rd.EnableAntiAlias(lyrLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                            }
                            int lines = mapLines.Length;
                            for (int tt2 = 0; tt2 < lines; tt2++)
                            {
                                ElvaRo.WinForms.Charting.Maps.Line line = mapLines[tt2];
                                //Draw line index
                                if (line.naupl != null)
                                {
                                    // lineLayer comes from an as-cast of the layer. Each Line
                                    // carries its own m_lineStyle, which then decides
                                    // anti-aliasing for that line alone.
                                    if (lineLayer.m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
                                    {
                                        lyrLineStyle = line.m_lineStyle;
                                        m_rd.EnableAntiAlias(lyrLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                                    }

                                    // A Line can hold several draw-data pieces in naupl, and they
                                    // are sent to the renderer in array order.
                                    int c = line.naupl.Length;
                                    for (int tt3 = 0; tt3 < c; tt3++)
                                    {
                                        m_rd.DrawWithDrawData(line.naupl[tt3]);
                                    }
                                }
                            }
                            // Restoring the saved state keeps later drawing from inheriting the
                            // last line's anti-alias setting.
                            m_rd.EnableAntiAlias(bAntiAlansEnabledSave);
                        }
                    }
                }//map layer visible
            }//map layes
        }



        /// <summary>
        /// Stretches each visible background image of the map over the screen rectangle between its
        /// longitude and latitude bounds, using the map's two axes natwa and natwb for the
        /// conversion.
        /// </summary>
        private void DrawMapBackground(ElvaRo.WinForms.Charting.Maps.Map map)
        {
            //Draw background overlay images for the map
            if ((map == null)
                || (map.natwa == null)
                || (map.natwb == null)
                || (map.m_listBackground == null)
                || (map.m_listBackground.Count < 1))
            {
                // Both axes and at least one background entry are needed; otherwise nothing is
                // drawn.
                return;
            }

            ElvaRo.WinForms.Charting.Axes.AxisX xAxToWor = map.natwa;
            int a = map.m_listBackground.Count;
            for (int tt = 0; tt < a; tt++)
            {
                ElvaRo.WinForms.Charting.Maps.MapBackground mapBackground = map.m_listBackground[tt];
                //Check if the background image is visible and if there is any image defined
                if ((mapBackground == null)
                    || (!mapBackground.m_bVisible)
                    || (mapBackground.m_imageData == null))
                {
                    // Null entries, hidden entries and entries without image data are skipped one
                    // by one, so the other images still draw.
                    continue;
                }

                //Checking if the image needs updating
                if (lmtjv)
                {
                    // Whenever lmtjv is set, the cached texture is released. The check below then
                    // uploads it again, so changed image data takes effect.
                    ChartExtensions.ReleaseRendererObject(this, ref mapBackground.m_resourceHandleMask);
                }

                //Check if graphics engine has image. If not: try to upload
                if ((mapBackground.m_resourceHandleMask < 0) || (m_rd.IsTextureDisposed(mapBackground.m_resourceHandleMask)))
                {
                    // The texture is created from m_imageData with m_iImageAlpha, and the handle
                    // is kept on the background entry for later frames. A change to the alpha
                    // therefore shows only once the texture is rebuilt.
                    mapBackground.m_resourceHandleMask = m_rd.CreateTexture(mapBackground.m_imageData, mapBackground.m_iImageAlpha);
                }

                //Actually drawing the background
                ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD();
                // Both longitude bounds are turned into screen x by the X axis.
                float xMin = xAxToWor.xqrne(mapBackground.m_dLongitudeMin, false, null);
                float xMax = xAxToWor.xqrne(mapBackground.m_dLongitudeMax, false, null);
                // The minimum latitude feeds yMax and the maximum feeds yMin. The swaps below
                // order each pair anyway, so a reversed axis still yields a positive size.
                float yMax = map.natwb.faozf(mapBackground.m_dLatitudeMin);//Latitude Max/Min differs here
                float yMin = map.natwb.faozf(mapBackground.m_dLatitudeMax);
                // Example: x bounds that map to 300 and 100 swap to xMin 100 and xMax 300, giving
                // a width of 200.
                if (xMax < xMin)
                {
                    float temp = xMin;
                    xMin = xMax;
                    xMax = temp;
                }
                if (yMax < yMin)
                {
                    float temp = yMax;
                    yMax = yMin;
                    yMin = temp;
                }

                rect.Size = new ElvaRo.RenderingDefinitions.SizeFloat(xMax - xMin, yMax - yMin);
                rect.Location = new ElvaRo.RenderingDefinitions.PointFloat(xMin, yMin);
                // Casting to int cuts the fractions toward zero. Example: a location of 10.7
                // becomes 10, and a width of 99.6 becomes 99.
                ElvaRo.RenderingDefinitions.RectangleRD rect2 =
                    new ElvaRo.RenderingDefinitions.RectangleRD(
                        (int)rect.Location.X,
                        (int)rect.Location.Y,
                        (int)rect.Width,
                        (int)rect.Height);

                // Linear texture filtering is requested only when an anti-alias level is set.
                if (m_renderOptions.m_uiAntiAliasLevel != 0)
                {
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                    m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                }

                // lmtfh is overwritten for every drawn image, so after the loop it reflects the
                // last image drawn.
                lmtfh = !m_rd.IsTextureDisposed(mapBackground.m_resourceHandleMask);

                // The integer rectangle is drawn together with the m_bReversed flags of both map
                // axes.
                m_rd.DrawTexture(
                    mapBackground.m_resourceHandleMask,
                    (int)rect2.Left,
                    (int)rect2.Top,
                    (int)rect2.Width,
                    (int)rect2.Height,
                    map.natwa.m_bReversed,
                    map.natwb.m_bReversed);
            }//background image layers
        }


        /// <summary>
        /// Draws one region in two steps. First the fill, masked by the stencil to the region's
        /// combined area, then the border draw data in naurj. The fill step runs when fillVisible
        /// is set or the region is map.nvkjn, provided m_ddDrawDataAreaCombined exists.
        /// </summary>
        private void DrawRegion(ElvaRo.WinForms.Charting.Maps.Map map, ElvaRo.WinForms.Charting.Maps.MapLayer mapLayer, bool fillVisible, bool lineVisible, bool highlight, ElvaRo.WinForms.Charting.Maps.Region region)
        {
            // A region that equals nvkjn reaches the fill step even with fillVisible false; it
            // then takes the branch that changes lmtcm's color.
            if ((fillVisible || ((map.nvkjn != null) && (region == map.nvkjn))) && (region.m_ddDrawDataAreaCombined != null))
            {
                //Fill and line are colored differentl for different layer types
                Fill layerFill = null;
                // For types other than Lake, Land and Other, layerFill stays null and
                // anti-aliasing stays off.
                bool antiAlias = false;
                switch (mapLayer.m_layerType)
                {
                    case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
                        layerFill = map.m_lakeOptions.m_fill;
                        antiAlias = map.m_lakeOptions.m_bAntialiasFill;
                        break;
                    case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
                        layerFill = map.m_landOptions.m_fill;
                        antiAlias = map.m_landOptions.m_bAntialiasFill;
                        break;
                    case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
                        layerFill = map.m_otherOptions.m_fill;
                        antiAlias = map.m_otherOptions.m_bAntialiasFill;
                        break;
                }

                m_rd.EnableAntiAlias(antiAlias);
                // The stencil is cleared with lmtfs and 0, and the combined area is written into
                // it. Entries of naurk whose naurl flag is set are then cleared from it. The
                // rectangle fills below cover the region's bounding box, and the stencil stays
                // active until DisableStencil at the end of this block.
                m_rd.ClearStencil(lmtfs, 0);
                // The area's vertex data is marked dirty before it is written to the stencil.
                region.m_ddDrawDataAreaCombined.MarkVertexDataDirty();
                m_rd.DrawDataAsStencil(region.m_ddDrawDataAreaCombined);
                // naurl and naurk are read with the same index, so naurk needs at least as many
                // entries as naurl.
                if ((region.naurl != null) && (0 < region.naurl.Length))
                {
                    for (int tt = 0; tt < region.naurl.Length; tt++)
                    {
                        if (region.naurl[tt])
                        {
                            m_rd.ClearDataFromStencil(region.naurk[tt]);
                        }
                    }
                }

                var rLyr = mapLayer as ElvaRo.WinForms.Charting.Maps.RegionLayer;
                // The fill rectangle is the region's drawn bounding box, with width DrawMaxX -
                // DrawMinX and height DrawMaxY - DrawMinY.
                ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(region.DrawMinX, region.DrawMinY, region.DrawMaxX - region.DrawMinX, region.DrawMaxY - region.DrawMinY);
                m_rd.EnableAntiAlias(antiAlias);

                //Set line/fill color per layer type
                //Fill
                ElvaRo.RenderingDefinitions.ColorRD col = lmtcm.m_color;
                GradientFill gfill = lmtcm.m_enumGradientFillType;
                lmtcm.m_enumGradientFillType = GradientFill.Solid;

                // With an Individual region style, the region's own m_fillArea is used; with
                // Options, the option block's fill for the layer type is used; any other style
                // draws no fill. In both cases the brushes are marked dirty before ibivn draws the
                // rectangle without clipping.
                if (fillVisible)
                {
                    //Normal map presentation mode
                    if (rLyr.m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
                    {
                        //Individual region settings                        
                        if (region.m_fillArea.m_brush != null)
                        {
                            region.m_fillArea.m_brush.MarkVertexDataDirty();
                        }
                        if (region.m_fillArea.m_brushGradient != null)
                        {
                            region.m_fillArea.m_brushGradient.MarkVertexDataDirty();
                        }
                        ibivn(rect, region.m_fillArea, false);
                    }
                    else if (rLyr.m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Options)
                    {
                        //General settings by map layer type
                        if (layerFill.m_brush != null)
                        {
                            layerFill.m_brush.MarkVertexDataDirty();
                        }
                        if (layerFill.m_brushGradient != null)
                        {
                            layerFill.m_brushGradient.MarkVertexDataDirty();
                        }
                        ibivn(rect, layerFill, false);
                    }
                }
                else
                {
                    //Printing="highlight color" (highlights counterpart region)
                    lmtcm.m_color = (ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, lmtcm.m_color));
                    lmtcm.m_enumGradientFillType = GradientFill.Solid;
                }

                if (lmtcm.m_brush != null)
                {
                    lmtcm.m_brush.MarkVertexDataDirty();
                }
                if (lmtcm.m_brushGradient != null)
                {
                    lmtcm.m_brushGradient.MarkVertexDataDirty();
                }
                // The lmtcm fill is drawn only for the nvkjn region, when mouse-over highlighting
                // is not None and the caller passed highlight true.
                if ((map.nvkjn == region) && (map.m_mouseOverHighLight != ElvaRo.WinForms.Charting.Highlight.None) && highlight)
                {
                    ibivn(rect, lmtcm, false);
                }

                // The saved color and gradient type are written back here, so that the change made
                // in the highlight branch does not carry over.
                if (!fillVisible)
                {
                    lmtcm.m_color = col;
                    lmtcm.m_enumGradientFillType = gfill;
                }

                //Line
                m_rd.DisableStencil();
            }

            //More points - note - This is after drawing the region filling.
            if (lineVisible && region.naurj.Length != 0)
            {
                // The stencil is disabled again so borders are not masked. Layers that are not
                // RegionLayer return here without drawing any border. naurj must be non-null,
                // since its Length is read first.
                this.m_rd.DisableStencil();
                if (!(mapLayer is ElvaRo.WinForms.Charting.Maps.RegionLayer))
                {
                    return;
                }

                // With the Options style, anti-aliasing follows the option block's line style for
                // the layer type; with Individual, it follows the region's m_lineStyleBorder; with
                // any other style it stays off.
                bool bAntiAlias = false;
                if (mapLayer is Maps.RegionLayer)
                {
                    var l = (Maps.RegionLayer)mapLayer;
                    //General settings for all lines
                    if (l.m_lineDrawStyle == Maps.Map.DrawStyle.Options)
                    {
                        switch (mapLayer.m_layerType)
                        {
                            case Maps.MapLayer.LayerType.Lake:
                                bAntiAlias = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                break;
                            case Maps.MapLayer.LayerType.Land:
                                bAntiAlias = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                break;
                            case Maps.MapLayer.LayerType.Other:
                                bAntiAlias = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                                break;
                        }
                    }
                    //Individual line settings
                    else if (l.m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                    {
                        bAntiAlias = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
                    }
                }

                int iLen = region.naurj.Length;
                m_rd.EnableAntiAlias(bAntiAlias);
                // For the highlighted region, each border piece has its vertex colors set to the
                // layer type's line color natja (or lmtcm's color for other types) before it is
                // drawn. The previous color returned by ChangeVerticeColors2D is written back
                // afterwards only if it differs.
                if ((map.nvkjn == region) && (map.m_mouseOverHighLight != ElvaRo.WinForms.Charting.Highlight.None))
                {
                    int col = lmtcm.m_color.ToArgb();
                    if (mapLayer.m_layerType == ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake)
                    {
                        col = map.m_lakeOptions.m_lineStyle.natja.ToArgb();
                    }
                    else if (mapLayer.m_layerType == ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land)
                    {
                        col = map.m_landOptions.m_lineStyle.natja.ToArgb();
                    }
                    else if (mapLayer.m_layerType == ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other)
                    {
                        col = map.m_otherOptions.m_lineStyle.natja.ToArgb();
                    }
                    for (int tt = 0; tt < iLen; tt++)
                    {
                        // Example: a piece stored with color A and drawn with col B is recolored
                        // to B, drawn, then set back to A. When A equals B the second call is
                        // skipped.
                        int col2 = m_rd.ChangeVerticeColors2D(region.naurj[tt], col);//color save
                        m_rd.DrawWithDrawData(region.naurj[tt]);
                        if (col2 != col)
                        {
                            m_rd.ChangeVerticeColors2D(region.naurj[tt], col2);//restore color
                        }
                    }
                }
                else
                {
                    for (int tt = 0; tt < iLen; tt++)
                    {
                        m_rd.DrawWithDrawData(region.naurj[tt]);
                    }
                }
            }
        }



        /// <summary>
        /// Draws the lmtkb data and map labels only when axisX is the map's own X axis natwa, so
        /// that other X axes in the view do not repeat the drawing.
        /// </summary>
        private void DrawMapPoints(ElvaRo.WinForms.Charting.Axes.AxisX axisX)
        {
            ElvaRo.WinForms.Charting.Maps.Map map = m_viewXY.m_map;//sees if the provided axis is a map x-axis

            // Nothing is drawn here for a map that is off or an optimized map unless
            // m_iRenderIntensitySeriesBeforeLayerIndex is set.
            if ((map == null)
                || (((map.m_mapType == ElvaRo.WinForms.Charting.Maps.Map.MapType.Off) || (map.m_drawOptimization != Maps.Map.RenderingOptimization.None))
                    && (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)))
            {
                //if no map is provided Or if map is Global map type and renderintensitygridbeforelayerindex is not set...

            }
            else
            {
                // Reference comparison: only the exact axis object assigned to the map matches.
                if (map.natwa == axisX)
                {
                    DrawMapPointsToCurrentSurface(map);//draw the map
                }
            }
        }



        /// <summary>
        /// Draws the lmtkb draw data with anti-aliasing off, then the map labels, and always leaves
        /// anti-aliasing off at the end, whatever its state on entry.
        /// </summary>
        private void DrawMapPointsToCurrentSurface(ElvaRo.WinForms.Charting.Maps.Map map)
        {
            // The saved state is used only to turn anti-aliasing back on for the labels.
            bool bAntiAliasSName = m_rd.AntiAliasActive();//enable DX antialiasing
            m_rd.EnableAntiAlias(false);

            //draw emphasised regions here
            int lstDraw = lmtkb.Count;
            for (int tt = 0; tt < lstDraw; tt++)
            {
                m_rd.DrawWithDrawData(lmtkb[tt]);
            }
            if (bAntiAliasSName)
            {
                m_rd.EnableAntiAlias(true);
            }

            //draw labels
            int a = lmtjw.Count;
            // lmtjw, lmtjx, lmtjy and lmtjz are read with the same index: text task, rectangle,
            // angle and the object that creates outline items. Each must have at least as many
            // entries as lmtjw.
            if (!map.m_bOverlapLabels)
            {
                // Overlap culling is recomputed only when lmtjv is set. Otherwise the lists built
                // earlier and kept on the map, nauql and nauqm, are drawn again; if they were
                // never built, nauqm is null and no label is drawn.
                if (lmtjv)
                {
                    map.nauql = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(a);
                    map.nauqm = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(a * 8);

                    System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> lstRectsLabelsProcessed = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>(a);
                    System.Collections.Generic.List<double> lstRectsLabelsProcessed_angles = new System.Collections.Generic.List<double>(a);

                    int labelsCount2 = 0;

                    // Greedy first-come culling: a label is kept only if its rotated rectangle
                    // misses every label kept so far. Example: A, B and C where B hits A and C
                    // hits only B keeps A and C, because the rejected B is never compared. The
                    // cost grows with the square of the label count.
                    for (int t0 = 0; t0 < a; t0++)
                    {
                        ElvaRo.RenderingDefinitions.BatchTextDrawItem task = lmtjw[t0];
                        ElvaRo.RenderingDefinitions.RectangleRD rect2 = lmtjx[t0];
                        double dAngle = lmtjy[t0];

                        bool overlap = false;
                        for (int t2 = 0; t2 < labelsCount2; t2++)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD rectToComparetoRotated = lstRectsLabelsProcessed[t2];
                            double angleComparedRad = lstRectsLabelsProcessed_angles[t2];

                            if (MathRoutines.RectangleIntersect(rectToComparetoRotated, angleComparedRad, rect2, dAngle))
                            {
                                overlap = true;
                                break;
                            }
                        }

                        if (!overlap)
                        {
                            // Outline items are created only for kept labels, so rejected labels
                            // leave no outline behind.
                            map.nauql.Add(task);
                            lstRectsLabelsProcessed.Add(rect2);
                            lstRectsLabelsProcessed_angles.Add(dAngle);

                            //draw outline
                            map.nauqm.AddRange(lmtjz[t0].CreateShadowStackItems(task));

                            labelsCount2++;
                        }
                    }
                }

                //draw label outline
                if (map.nauqm != null)
                {
                    // Outlines are drawn before the texts, so each text lies on top of its
                    // outline. The text batch is drawn even when the outline list is empty.
                    if (0 < map.nauqm.Count)
                    {
                        m_rd.DrawRotatedStringBatch(map.nauqm, false);
                    }
                    m_rd.DrawRotatedStringBatch(map.nauql, false);
                }
            }
            else
            {
                //Add all labels to the one list!!!
                System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> labelTasks2 = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(a * 8);
                // With overlapping allowed, every label and all of its outline items are drawn on
                // every call, without caching.
                for (int t0 = 0; t0 < a; t0++)
                {
                    ElvaRo.RenderingDefinitions.BatchTextDrawItem task = lmtjw[t0];
                    labelTasks2.AddRange(lmtjz[t0].CreateShadowStackItems(task));
                }
                if (0 < labelTasks2.Count)
                {
                    m_rd.DrawRotatedStringBatch(labelTasks2, false);
                }
                m_rd.DrawRotatedStringBatch(lmtjw, false);
            }

            // lmtcq advances once per call while Blink highlighting is on and a region is set in
            // nvkjn.
            if ((m_viewXY.m_map.m_mouseOverHighLight == ElvaRo.WinForms.Charting.Highlight.Blink) && (m_viewXY.m_map.nvkjn != null))
            {
                lmtcq++;
            }

            m_rd.EnableAntiAlias(false);
        }


        /// <summary>
        /// Fills the graph rectangle natrb with m_fillGraph, clipped to natrc. A missing view, a
        /// null fill or the style None draws nothing.
        /// </summary>
        private void DrawGraphBackground()
        {
            if (m_viewXY != null)
            {
                ElvaRo.RenderingDefinitions.RectangleRD rect = m_viewXY.natrb;
                Fill chartFill = m_viewXY.m_fillGraph;
                if ((chartFill != null) && (chartFill.m_enumStyle != RectFillStyle.None))
                {
                    ibivn(rect, chartFill, true, m_viewXY.natrc, false);
                }
            }
        }



        /// <summary>
        /// Fills a rectangle with a Fill. When useAxisSharing is set, it draws through lmtlq and
        /// DrawColoredFillGDI, honours clipToGraph and ignores clip. Otherwise it draws through
        /// m_rd, honours clip with clipRect and ignores clipToGraph.
        /// </summary>
        internal void ibivn(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.WinForms.Charting.Fill fill, bool clip, ElvaRo.RenderingDefinitions.RectangleRD clipRect = default, bool clipToGraph = false, bool useAxisSharing = false)
        {
            if (useAxisSharing)
            {

                // A null lmtlq, a null fill or the style None draws nothing on this path.
                if ((lmtlq != null) && (fill != null))
                {

                    if (fill.m_enumStyle == RectFillStyle.None)
                    {
                        return;
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD clipSubTaskPrev = default(ElvaRo.RenderingDefinitions.RectangleRD);
                    if (clipToGraph)
                    {
                        //save clipping area
                        clipSubTaskPrev = lmtlq.dyckz();
                        // The clip is narrowed to the view's natrc, and the area saved above is
                        // put back after drawing.
                        lmtlq.dycla(m_viewXY.natrc);
                    }

                    // The fill is drawn at angle 0, with the bitmap draw location 0.5, 0.5 passed
                    // along.
                    ElvaRo.RenderingDefinitions.PointFloat bitmapDrawLocation = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);

                    DrawColoredFillGDI(rect, bitmapDrawLocation, 0.00000, fill, true);

                    //restore clipping area
                    if (clipToGraph)
                    {
                        lmtlq.dycla(clipSubTaskPrev);
                    }
                }

            }
            else
            {
                //draw rectangle
                if ((m_rd == null) || (fill == null))
                {
                    return;
                }
                if (fill.m_enumStyle == RectFillStyle.None)
                {
                    return;
                }
                // clipRect matters only when clip is true; its default value is never applied
                // otherwise.
                ElvaRo.RenderingDefinitions.RectangleRD clipSubTaskPrev = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                if (clip)
                {
                    // save clipping area
                    clipSubTaskPrev = m_rd.GetClipRect();
                    m_rd.SetClipRect(clipRect);
                }
                // Drawing order by style: ColorOverBitmap draws the bitmap first and the color
                // over it; Bitmap draws the color and then the bitmap over it; every other style
                // draws only the color.
                if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
                {
                    // The clip is restored right after the color fill, and the bitmap step below
                    // sets it again around its own draw.
                    DrawColoredFill(rect, 0.00000, fill, true, clip);
                }
                if (clip)
                {
                    //restore clipping area
                    m_rd.SetClipRect(clipSubTaskPrev);
                }
                // draw bitmap ?
                if ((fill.m_enumStyle == RectFillStyle.Bitmap) || (fill.m_enumStyle == RectFillStyle.ColorOverBitmap))
                {
                    ElvaRo.RenderingDefinitions.RectangleRD clipSubTaskPrev2 = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    if (clip)
                    {
                        // save clipping area
                        clipSubTaskPrev2 = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                    }
                    // check engine image existence update if engine is dx
                    if ((fill.m_bitmapFill.m_iImageSurfaceIx < 0) || (m_rd.IsTextureDisposed(fill.m_bitmapFill.m_iImageSurfaceIx)))
                    {
                        // The texture is created lazily from m_IImageFileRef with m_iImageAlpha,
                        // and its handle is kept in the fill for later calls. It is created again
                        // whenever the handle is negative or reported as disposed.
                        fill.m_bitmapFill.m_iImageSurfaceIx = m_rd.CreateTexture(fill.m_bitmapFill.m_IImageFileRef, fill.m_bitmapFill.m_iImageAlpha);
                    }
                    //draw

                    ElvaRo.RenderingDefinitions.RectangleRD pixelRect = new ElvaRo.RenderingDefinitions.RectangleRD((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
                    // The fill's smoothing filter is cast to TextureFilter for both min and mag
                    // filtering, and both are reset to None after the draw. Both steps happen only
                    // when an anti-alias level is set.
                    if (m_renderOptions.m_uiAntiAliasLevel != 0)
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, (ElvaRo.RenderingDefinitions.TextureFilter)fill.m_bitmapSmoothingFilter);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, (ElvaRo.RenderingDefinitions.TextureFilter)fill.m_bitmapSmoothingFilter);
                    }

                    // The truncated integer rectangle and the float rectangle are both passed,
                    // with rotation 0, and lmtfh receives the renderer's result.
                    lmtfh = m_rd.DrawRotatedTexturedRect(pixelRect, rect, fill.m_bitmapFill.m_iImageSurfaceIx, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, 0d, 0f);

                    if (m_renderOptions.m_uiAntiAliasLevel != 0)
                    {
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
                    }
                    if (clip)
                    {
                        //restore clipping area
                        m_rd.SetClipRect(clipSubTaskPrev2);
                    }
                }
                // ColorOverBitmap draws its color here, after the bitmap, so the color covers the
                // image.
                if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                {
                    DrawColoredFill(rect, 0.00000, fill, true, clip);
                }
            }
        }
    }
}
