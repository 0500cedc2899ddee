/*
 * Draws the XY view's per-frame content tied to X axes and maps. That covers X axes clipped to
 * their graph segments, annotations filtered by layering flags, map backgrounds and tile layers,
 * vector-map regions and lines ordered by layer priority, city icons and labels, and auto-placed
 * series titles. Each routine draws through mtuzw and narrows the clip with mtuzw.mttdv, usually
 * to m_viewXY.mtxxn, then puts back mtvaa, RectangleRD.Empty or a clip saved earlier. mtvue is the
 * map entry point: it reshapes layers through mtvpb, draws the sorted layers below
 * m_iRenderIntensitySeriesBeforeLayerIndex, then each X axis area (split in two when sweeping),
 * then the remaining layers. The field mtuyc is set true on most paths of mtvue and tells mtvud to
 * rebuild its cached non-overlapping label lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM
{

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the X axes, each clipped to its graph segment.
        /// </summary>
        /// <param name="axisCount">Number of X axes to draw.</param>
        private void mtvtt(int axisCount)
        {
            for (int i = 0; i < axisCount; i++)
            {
                AxisX axisX = m_viewXY.m_listXAxes[i];

                // An m_iGridSegmentIndex outside 0..SegmentCount-1 (for example -1) skips the
                // segment clip, so the axis draws under the clip taken from mtvaa.
                int pos = axisX.m_iGridSegmentIndex;
                bool bsegm = false;
                // Each iteration first resets the clip to mtvaa, so a segment clip set for one
                // axis never carries over to the next.
                mtuzw.mttdv(mtvaa);
                if (pos >= 0 && pos < m_viewXY.mtxxk.SegmentCount)
                {
                    axisX.mudcp = mtvob(axisX);
                    // The clip keeps the horizontal extent of mudcp (from mtvob) but takes its
                    // vertical extent from the segment: SegmentTops[pos] 200 and
                    // SegmentBottoms[pos] 350 give a clip starting at 200 that is 150 high.
                    RectangleRD newClip = new RectangleRD(
                        axisX.mudcp.Left,
                        m_viewXY.mtxxk.SegmentTops[pos],
                        axisX.mudcp.Width,
                        m_viewXY.mtxxk.SegmentBottoms[pos] - m_viewXY.mtxxk.SegmentTops[pos]);
                    mtuzw.mttdv(newClip);
                    // bsegm records that a segment clip was applied, so the clip is cleared
                    // afterward only in that case.
                    bsegm = true;
                }
                // Only a non-empty mtwxz list uses the per-item loop; otherwise the full min-max
                // range is drawn for that axis.
                if (axisX.mudcu.mtwxz != null && 0 < axisX.mudcu.mtwxz.Count)
                {
                    for (int j = 0; j < axisX.mudcu.mtwxz.Count; ++j)
                    {
                        // mudcr is set to the item index before each mtvve call, and to 0 when the
                        // whole range is drawn in one call.
                        axisX.mudcr = j;
                        // Each item passes its own mtsha and mtshb as the range bounds together
                        // with the item itself; the fallback below passes the axis minimum,
                        // maximum and null instead.
                        mtvve(axisX, 0, 1, axisX.mudcu.mtwxz[j].mtsha, axisX.mudcu.mtwxz[j].mtshb, i, axisX.mudcu.mtwxz[j]);
                    }
                }
                else
                {
                    axisX.mudcr = 0;
                    mtvve(axisX, 0, 1, axisX.m_dMinimum, axisX.m_dMaximum, i, null);
                }
                if (bsegm)
                {
                    // The segment clip is cleared with RectangleRD.Empty before moving on.
                    mtuzw.mttdv(RectangleRD.Empty);
                }
            }
        }
        #region resize
        /// <summary>
        /// Recreates the graphics for the given rendering device.
        /// </summary>
        /// <param name="deviceType">rendering device</param>
        /// <param name="log">whether to write a log message</param>
        private void mtvtu(jjkrr deviceType, bool log)
        {
            if (log)
            {
                mtvev("Reshaping");
            }
            // Order matters here: mtvcb(null) runs while mtuzw still exists, and mtuzw is released
            // with mtrse and its reference cleared before mtuqp receives the new device type.
            mtvcb(null);
            mtuzw.mtrse();
            mtuzw = null;
            mtuqp = deviceType;
            // mtveg(false) and mtvcd run after the device type is stored, so they see the new
            // value; title sizes are reset last through mtvtw.
            m_viewXY.mtveg(false);
            mtvcd();
            mtvtw();
        }
        #endregion
        /// <summary>
        /// Scales the size of the rectangle by the DPI scale factors when scaling is in use.
        /// </summary>
        /// <param name="rect">Input rectangle.</param>
        /// <returns>Manipulated rectangle.</returns>
        private RectangleRD mtvtv(RectangleRD rect)
        {
            RectangleRD retRect = rect;
            // Only width and height are scaled and the position is kept. The (int) cast truncates,
            // so width 101 with mtuui 1.25 gives 126 rather than 126.25. When mtuug is false the
            // input comes back as is.
            if (mtuug)
            {
                retRect.Width = (int)(rect.Width * mtuui);
                retRect.Height = (int)(rect.Height * mtuuj);
            }
            return retRect;
        }
        /// <summary>
        /// Draws annotations to the chart
        /// </summary>
        /// <param name="axis">annotations related XAxis</param>
        /// <param name="behindAxes">are drawn behind the chart axis</param>
        /// <param name="behindSeries">is behind the chart series, i.e. drawn starting before series</param>
        private void mtvtq(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis, double start, double end, int index, int offset, ElvaRo.RenderingDefinitions.RectangleRD rect, bool behindAxes, bool behindSeries, jjkut clip = null)
        {
            // Entries from all matching layer-grouped annotations are gathered here and handed to
            // mtuzw.mttdr in one call after the loop; that call is made even when nothing was
            // collected.
            List<jjkoa> annotations = new List<jjkoa>();

            foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                if (annotation != null)
                {
                    annotation.muegn(m_viewXY);
                }
                // An annotation is handled only when it is visible, bound to this axis, and its
                // m_bBehind and m_bRenderBehindAxes flags equal behindSeries and behindAxes, so
                // each call covers one of the four layering groups.
                if (annotation.m_bVisible && annotation.mtwmv == axis && annotation.m_bBehind == behindSeries && annotation.m_bRenderBehindAxes == behindAxes)
                {
                    // mudns is emptied before mtvuz runs, so only entries present after this call
                    // are collected; an Empty rectangle from mtvuz adds nothing.
                    annotation.mudns.Clear();
                    RectangleRD annRect = mtvuz(start, end, index, offset, rect, annotation, clip);
                    if (annRect != RectangleRD.Empty)
                    {
                        if (annotation.m_bLayerGrouping)
                        {
                            // Only annotations with m_bLayerGrouping contribute their mudns
                            // entries to the shared list.
                            annotations.AddRange(annotation.mudns);
                        }
                    }
                }
            }
            mtuzw.mttdr(annotations);
        }
        /// <summary>
        /// Resets the measured title sizes of the visible axes.
        /// </summary>
        private void mtvtw()
        {
            // A missing view or a missing axis list leaves the stored sizes untouched.
            if(m_viewXY != null)
            {
                if (m_viewXY.m_listXAxes != null)
                {
                    foreach (Axes.AxisX axisX in m_viewXY.m_listXAxes)
                    {
                        if (axisX.m_bVisible)
                        {
                            // Only visible axes are reset, to -1 by -1; hidden axes keep their
                            // stored size.
                            axisX.m_title.mtznu = new SizeFloat(-1,-1);
                        }
                    }
                }
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (Axes.AxisY axisY in m_viewXY.m_listYAxes)
                    {
                        if (axisY.m_bVisible)
                        {
                            axisY.m_title.mtznu = new SizeFloat(-1, -1);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Draws tile layers below/above the maps.
        /// </summary>
        /// <param name="aboveVectorMap">Is drawn above the vector map.</param>
        private void mtvtx(bool aboveVectorMap)
        {
			// Nothing is drawn or changed unless the view, its map and its tile layer list all
			// exist.
			if (m_viewXY?.m_map?.m_listTileLayers != null)
            {
                // Clip to calculation rectangle.
                RectangleRD newClip = mtuzw.mttdu();
                mtuzw.mttdv(m_viewXY.mtxxn);

                System.Drawing.Drawing2D.Matrix backupDX = null;
                // Which transform is saved depends on the device type in mtuzv.mttbd: mttck.mtsuh
                // for jjkrr.mttnl, and mttcj.Transform for every other type.
                if (mtuzv.mttbd == jjkrr.mttnl)
                {
                    backupDX = mtuzw.mttck.mtsuh;
                }
                else
                {
                    backupDX = mtuzw.mttcj.Transform;
                }

                // For jjkrr.mttnh the transform is saved and restored but not reset, so tile
                // layers draw under the existing transform; other types draw after a reset.
                if (mtuzv.mttbd != jjkrr.mttnh)
                {
                    if (mtuzv.mttbd == jjkrr.mttnl)
                    {
                        mtuzw.mttck.muedq();
                    }
                    else
                    {
                        mtuzw.mttcj.ResetTransform();
                    }
                }

                // Draw layers.
                foreach (Maps.TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (layer.m_bVisible)
                    {
                        // Each call draws only the visible layers whose m_bAboveVectorMap equals
                        // aboveVectorMap, each through mucam(false), so the layers are split
                        // across two calls around the vector map.
                        if (layer.m_bAboveVectorMap == aboveVectorMap)
                        {
                            layer.mucam(false);
                        }
                    }
                }

                // The transform is restored through the same device-specific member it was read
                // from, then the saved clip is restored.
                if (mtuzv.mttbd == jjkrr.mttnl)
                {
                    mtuzw.mttck.mtsuh = backupDX;
                }
                else
                {
                    mtuzw.mttcj.Transform = backupDX;
                }

                // Restore.
                mtuzw.mttdv(newClip);
            }
        }
        /// <summary>
        /// Draws the vector map: background, layers and cities.
        /// </summary>
        private void mtvty()
        {
            // Without a view or a graphics object there is nothing to draw on, so the method
            // returns before touching the map.
            if (m_viewXY == null)
            {
                return;
            }
            if (this.mtuzw == null)
            {
                return;
            }


            ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            // Without a layer array nothing is drawn, the background included.
            if (map.mubla == null)
            {
                return;
            }

            // Drawing order is backgrounds, then every layer position through mtvua, then city
            // icons and labels last.
            mtvtz(map);

            //Clip
            mtuzw.mttdv(m_viewXY.mtxxn);

            //Regions
            mtvua(map, 0, map.mubla.Length - 1);

            //Lines
            mtvud(map);
        }
        /// <summary>
        /// Draw background of Map.
        /// </summary>
        private void mtvtz(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
        {
            // Draw background.
            Axes.AxisX axisX = map.mtywy;
            // i holds the count captured before the loop, and j walks the backgrounds in list
            // order, so later entries are drawn after earlier ones.
            for (int i = map.m_listBackground.Count, j = 0; j < i; ++j)
            {
                ElvaRo.WPF.ChartingMVVM.Maps.MapBackground background = map.m_listBackground[j];
                // Null backgrounds, invisible ones and ones without an image are skipped.
                if (background != null && background.m_bVisible && background.m_image != null)
                {
                    // Longitudes map through the map's X axis with ValueToCoord and latitudes
                    // through mtywz.mtyav. For example, longitudes -10 and 10 landing at 100 and
                    // 300 give a box centred at x 200 and 200 wide.
                    float fLeft = axisX.ValueToCoord(background.m_dLongitudeMin, true);
                    float fRight = axisX.ValueToCoord(background.m_dLongitudeMax, true);
                    float fTop = map.mtywz.mtyav(background.m_dLatitudeMin);
                    float fBottom = map.mtywz.mtyav(background.m_dLatitudeMax);

                    // The two latitude coordinates can come out in either order. The swap makes
                    // fTop the larger one, so the height fTop - fBottom is never negative.
                    if (fTop < fBottom)
                    {
                        float temp = fTop;
                        fTop = fBottom;
                        fBottom = temp;
                    }

                    // The target point is the box centre, paired with origin (0.5, 0.5). The
                    // target size is the whole box, and the fill layout is Stretch.
                    PointFloat pointOrigin = new PointFloat(0.5f, 0.5f);
                    PointFloat pointTarget = new PointFloat((fLeft + fRight) / 2, (fTop + fBottom) / 2);
                    SizeFloat sizeTarget = new SizeFloat(fRight - fLeft, fTop - fBottom);
                    BitmapFill fill = new BitmapFill(null as IChartNode);
                    // mtxce goes through jjkse.mttpu and a jjksb frame to produce the BitmapFrame
                    // stored in mtubh. A new fill is built for each background and disposed right
                    // after mtteh draws it.
                    var image = jjkse.mttpu(background.mtxce);
                    fill.m_enumLayout = BitmapFillLayout.Stretch;
                    fill.mtubi = ColorRD.White;
                    jjknp wimg = new jjkse(image, false);
                    jjksb frame = new jjksb(wimg);
                    fill.mtubh = BitmapFrame.Create(frame.mttpu(wimg));
                    // The clip is set to the calculation rectangle again for every background
                    // before it is drawn.
                    mtuzw.mttdv(m_viewXY.mtxxn);
                    mtuzw.mtteh(pointOrigin, pointTarget, sizeTarget, fill, 0.0, 0);
                    fill.Dispose();
                }
            }
        }
        /// <summary>
        /// draws regions and lines which belongs to Box Layers
        /// </summary>
        /// <param name="map">Map instance reference</param>
        /// <param name="firstIndex">start index for layers</param>
        /// <param name="lastIndex">end index layers</param>
        private void mtvua(ElvaRo.WPF.ChartingMVVM.Maps.Map map, int firstIndex, int lastIndex)
        {
            // An empty or reversed range returns at once. mtvue relies on this when
            // m_iRenderIntensitySeriesBeforeLayerIndex is 0 or -1, which makes lastIndex negative.
            if (lastIndex < firstIndex || m_viewXY == null)
            {
                return;
            }
            // mtxxx holds the item arrays indexed by layer; without it nothing is drawn.
            if (m_viewXY.mtxxx == null)
            {
                return;
            }

            // Clip to calculation rectangle.
            mtuzw.mttdv(m_viewXY.mtxxn);

			int iLayerCount = map.mubla.Length;

            // The priorities of all non-null layers are gathered, duplicates included.
            List<int> listPriorities = new List<int>(iLayerCount);

			for (int i = 0; i < iLayerCount; i++)
			{
				if (map.mubla[i] != null)
				{
					listPriorities.Add(map.mubla[i].m_iPriority);
				}
			}

            //map layer indexes sorted by priority in descending order
            int[] indexArray = new int[iLayerCount];
            // Each pass finds the smallest remaining priority and writes the layers that have it
            // into indexArray, from the end toward the front. For example, priorities 2, 5, 2 on
            // layers 0, 1, 2 give indexArray 1, 2, 0: highest priority first and, among equal
            // priorities, the higher layer index first.
            int arrayPos = iLayerCount - 1;
            while (0 < listPriorities.Count)
            {
                int min = int.MaxValue;
                for (int i = 0; i < listPriorities.Count; ++i)
                {
                    if (listPriorities[i] < min)
                    {
                        min = listPriorities[i];
                    }
                }
                // The list is refilled with priorities above the current minimum only, so it
                // shrinks every pass and the loop ends once no larger priority remains.
                listPriorities.Clear();
                for (int i = 0; i < map.mubla.Length; ++i)
                {
                    if (map.mubla[i] != null)
                    {
                        int currentPriority = map.mubla[i].m_iPriority;
                        if (currentPriority == min)
                        {
                            indexArray[arrayPos--] = i;
                        }
                        else if (min < currentPriority)
                        {
                            listPriorities.Add(currentPriority);
                        }
                    }
                }

            }
            // firstIndex and lastIndex are positions in this sorted order, not raw layer indexes,
            // so lower positions hold higher-priority layers and are drawn first.
            for (int i = firstIndex; i <= lastIndex; ++i)
            {
                int indexOfMapLayer = indexArray[i];
                if (map.mubla[indexOfMapLayer] != null && map.mubla[indexOfMapLayer].m_bVisible)
                {
                    ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer = map.mubla[indexOfMapLayer];
                    bool bFill = false;
                    bool bDrawLines = false;
                    LineStyle lineStyle = null;

                    // Fill, line visibility and the shared line style come from the map's options
                    // for each layer type. River and Road layers never fill, and they show lines
                    // unless their draw style is Invisible.
                    switch (layer.m_layerType)
                    {
                        case Maps.MapLayer.LayerType.Lake:
                            bFill = map.m_lakeOptions.m_bFillVisible;
                            bDrawLines = map.m_lakeOptions.m_bShowLine;
                            lineStyle = map.m_lakeOptions.m_lineStyle;
                            break;
                        case Maps.MapLayer.LayerType.Land:
                            bFill = map.m_landOptions.m_bFillVisible;
                            bDrawLines = map.m_landOptions.m_bShowLine;
                            lineStyle = map.m_landOptions.m_lineStyle;
                            break;
                        case Maps.MapLayer.LayerType.River:
                            bDrawLines = (layer as Maps.LineLayer).m_lineDrawStyle != Maps.Map.DrawStyle.Invisible;
                            lineStyle = map.m_riverOptions.m_lineStyle;
                            break;
                        case Maps.MapLayer.LayerType.Road:
                            bDrawLines = (layer as Maps.LineLayer).m_lineDrawStyle != Maps.Map.DrawStyle.Invisible;
                            lineStyle = map.m_roadOptions.m_lineStyle;
                            break;
                        case Maps.MapLayer.LayerType.Other:
                            bFill = map.m_otherOptions.m_bFillVisible;
                            bDrawLines = map.m_otherOptions.m_bShowLine;
                            lineStyle = map.m_otherOptions.m_lineStyle;
                            break;
                    }

				    #region Body of draw for regions
				    // The Individual draw style overrides the options: lines are always drawn, and
				    // the shared style is dropped so that each item supplies its own.
				    if (layer is Maps.RegionLayer)
                    {
					    // Individual line drawing style: the line
					    // style is taken from each item itself.
                        if ((layer as Maps.RegionLayer).m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            bDrawLines = true;
                        }
                    }
                    else if (layer is Maps.LineLayer)
                    {
					    // same operations for line layers
                        if ((layer as Maps.LineLayer).m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            bDrawLines = true;
                        }
                    }
				    #endregion

				    // Items whose first element is a Region are drawn through mtvub with labels
				    // off. Otherwise, when lines are wanted, the line array in mtxxy for the same
				    // layer index is drawn.
				    Maps.MapItem[] mapItems = m_viewXY.mtxxx[indexOfMapLayer];

                    if (mapItems != null && 0 < mapItems.Length && mapItems[0] is Maps.Region)
                    {
                        int regionLength = mapItems.Length;

                        for (int j = 0; j < regionLength; ++j)
                        {
                            mtvub(map, layer, bFill, bDrawLines, false, mapItems[j] as Maps.Region);
                        }
                    }
                    else if (bDrawLines && m_viewXY.mtxxy != null && m_viewXY.mtxxy[indexOfMapLayer] != null)
                    {
                        Maps.Line[] lines = m_viewXY.mtxxy[indexOfMapLayer];
                        Maps.LineLayer lineLayer = layer as Maps.LineLayer;
                        if (lines != null)
                        {
                            int leng = lines.Length;
                            for (int j = 0; j < leng; ++j)
                            {
                                Maps.Line line = lines[j];
                                // With the Individual style each line uses its own m_lineStyle;
                                // otherwise every line shares the options style.
                                if(lineLayer.m_lineDrawStyle == Maps.Map.DrawStyle.Individual)
                                {
                                    lineStyle = line.m_lineStyle;
                                }
                                // The width factor starts from m_dLineWidthCoeff and is replaced
                                // when auto adjustment is on.
                                float width = (float)lineLayer.m_dLineWidthCoeff; 
                                if(lineLayer.m_bAutoAdjustLineWidth)
                                {
                                    // Auto width is 18 divided by the larger of the X and Y axis
                                    // spans, clamped to 0.5..10. A span of 3.6 gives 5, a span of
                                    // 1 gives 18, capped to 10, and a span of 100 gives 0.18,
                                    // raised to 0.5.
                                    double max = map.mtywz.m_dMaximum;
                                    double min = map.mtywz.m_dMinimum;
                                    double diff = map.mtywy.m_dMaximum - map.mtywy.m_dMinimum;
                                    if(diff < max - min)
                                    {
                                        diff = max - min;
                                    }
                                    width = 18f / (float)diff;
                                    if(width < 0.5f)
                                    {
                                        width = 0.5f;
                                    }
                                    else if(10f < width)
                                    {
                                        width = 10;
                                    }
                                }
                                // The style width is changed only for this line and put back after
                                // its paths are drawn, because one style object can serve every
                                // line of the layer as well as the map options.
                                float oldWidth = (float)lineStyle.m_dWidth;
                                // The line's own width is multiplied by the factor, so width 2
                                // with factor 5 gives 10. A zero product falls back to the factor
                                // itself, and anything above 10 is capped at 10.
                                float newWidth =
                                    (float)(line.m_lineStyle.m_dWidth * width);
                                if(newWidth == 0.0)
                                {
                                    newWidth = width;
                                }
                                if(10f < newWidth)
                                {
                                    newWidth = 10;
                                }
                                lineStyle.m_dWidth = newWidth;
                                float topCoordinate = 0;
                                float segmentHeight = 0;
                                // The map's Y-axis segment top and height are fetched and passed,
                                // with the X axis range, to mtyaw, which turns each path of mubkq
                                // into screen points.
                                map.mtywz.GetGraphSegmentTopAndHeight(
                                    out topCoordinate, out segmentHeight);

                                int pathCount = line.mubkq.Length;
                                for (int k = 0; k < pathCount; ++k)
                                {
                                    PointFloat[] tempPath = m_viewXY.mtyaw(line.mubkq[k], topCoordinate,
                                        segmentHeight, map.mtywy.m_dMinimum, map.mtywy.m_dMaximum,
                                        map.mtywy, map.mtywz);

                                    // Each converted path is built by mttdo with the current style
                                    // and drawn right away with mttde.
                                    mtuzw.mttde(
                                        mtuzw.mttdo(tempPath, false, lineStyle, true), true);
                                }
                                lineStyle.m_dWidth = oldWidth;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// draw Regions
        /// </summary>
        /// <param name="map">Map instance reference</param>
        /// <param name="layer">Layer that include this region.</param>
        /// <param name="drawFill">bFill</param>
        /// <param name="drawLines">bDrawLines</param>
        /// <param name="drawLabels">bDrawLabels</param>
        /// <param name="region">Region instance reference</param>
        private void mtvub(ElvaRo.WPF.ChartingMVVM.Maps.Map map, ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer, bool drawFill, bool drawLines, bool drawLabels, ElvaRo.WPF.ChartingMVVM.Maps.Region region)
        {
            // A region with no paths in mubrx draws nothing, not even the mouse highlight.
            if (region.mubrx == null || region.mubrx.Count == 0)
            {
                return;
            }

			//Clip to calculation rectangle.
			mtuzw.mttdv(m_viewXY.mtxxn);

			float topCoordinate = 0;
            float segmentHeight = 0;
            map.mtywz.GetGraphSegmentTopAndHeight(out topCoordinate, out segmentHeight);
            
            // The options fill of the layer type is used only for Lake, Land and Other region
            // layers in the Options draw style. In every other case the region's own m_fillArea is
            // used.
            if (drawFill)
            {
                // Check if filling.
                Fill fill = null;

                switch(layer.m_layerType)
                {
                    case Maps.MapLayer.LayerType.Lake:
                        if ((layer as Maps.RegionLayer).m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_lakeOptions.m_fill;
                        }
                        break;
                    case Maps.MapLayer.LayerType.Land:
                        if ((layer as Maps.RegionLayer).m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_landOptions.m_fill;
                        }
                        break;
                    case Maps.MapLayer.LayerType.Other:
                        if ((layer as Maps.RegionLayer).m_drawStyleRegion == Maps.Map.DrawStyle.Options)
                        {
                            fill = map.m_otherOptions.m_fill;
                        }
                        break;
                }

                if(fill == null)
                {
                    fill = region.m_fillArea;
                }

                // Find paper rectangles.
                mtuzw.mttdh();
                // Four white rectangles are built around the plot: one above the top margin, one
                // below the bottom margin, one left of the left margin and one right of the right
                // margin. Each overlaps its margin line by one pixel.
                float leftRectLeft = -this.mturw.Left;
                float leftRectTop = -this.mturw.Top;
                float leftRectWidth = this.mturc;
                float leftRectHeight = this.mturb;

                // When mtuqs is set, its paper size (swapped for landscape) sizes the outer area,
                // and the origin is the negated corner of mturw. Otherwise the area starts at the
                // left and top margins with size mturc by mturb.
                if (mtuqs != null)
                {
                    leftRectWidth = mtuqs.PaperSize.Width;
                    leftRectHeight = mtuqs.PaperSize.Height;

                    if (mtuqs.Landscape)
                    {
                        float temp = leftRectWidth;
                        leftRectWidth = leftRectHeight;
                        leftRectHeight = temp;
                    }
                }
                else
                {
                    leftRectLeft = m_viewXY.m_iMarginLeft;
                    leftRectTop = m_viewXY.m_iMarginTop;
                }

                var leftRect = new RectangleRD(
                    leftRectLeft,
                    leftRectTop,
                    leftRectWidth,
                    -leftRectTop + m_viewXY.m_iMarginTop + 1);
                var rightRect = new RectangleRD(
                    leftRectLeft,
                    this.mturb - m_viewXY.m_iMarginBottom - 1,
                    leftRectWidth,
                    leftRectHeight + leftRectTop - m_viewXY.m_iMarginBottom + 1);
                var topRect = new RectangleRD(
                    leftRectLeft,
                    leftRectTop,
                    -leftRectLeft + m_viewXY.m_iMarginLeft + 1,
                    leftRectHeight);
                var bottomRect = new RectangleRD(
                    this.mturc - m_viewXY.m_iMarginRight - 1,
                    leftRectTop,
                    leftRectWidth + leftRectLeft - m_viewXY.m_iMarginRight + 1,
                    leftRectHeight);

                // Clear.
                var paperPaths = new List<jjkqy>();
                // These four rectangles start the paperPaths list, which region paths flagged in
                // mubrv join below.
                paperPaths.Add(mtuzw.mttdq(leftRect, 0.0, ColorRD.White, ColorRD.White, 0.0));
                paperPaths.Add(mtuzw.mttdq(rightRect, 0.0, ColorRD.White, ColorRD.White, 0.0));
                paperPaths.Add(mtuzw.mttdq(topRect, 0.0, ColorRD.White, ColorRD.White, 0.0));
                paperPaths.Add(mtuzw.mttdq(bottomRect, 0.0, ColorRD.White, ColorRD.White, 0.0));

                // fillWhite, a colour-only white fill, is what mtvvk builds each region path with;
                // it is disposed once the fill step is over.
                var fillWhite = new Fill(null as IChartNode);
                fillWhite.mtsnw = ColorRD.White;
                fillWhite.m_enumStyle = RectFillStyle.ColorOnly;

                int mapBoxPathsLength = region.mubrx.Count;

                jjkqy mapBoxPath = null;

                List<jjkqy> mapBoxPaths = new List<jjkqy>(mapBoxPathsLength);

                for (int j = 0; j < mapBoxPathsLength; ++j)
                {
                    // mubrv[j] decides where each path goes: false sends it to mttdf at once, true
                    // adds it to paperPaths. For jjkrr.mttnl every path is also kept in
                    // mapBoxPaths for painting.
                    mapBoxPath = mtvvk(region.mubrx[j], fillWhite);

                    if (mtuzv.mttbd == jjkrr.mttnl)
                    {
                        mapBoxPaths.Add(mapBoxPath);
                    }


                    if (!region.mubrv[j])
                    {
                        // This is outside 'base rectangle' path.
                        mtuzw.mttdf(mapBoxPath);
                    }
                    else
                    {
                        // Include in clear structure.
                        paperPaths.Add(mapBoxPath);
                    }
                }

                // On jjkrr.mttnl the kept paths are painted with a solid brush made by jjkrh.mttmb
                // from the colour of the region's m_fillArea. Other device types pass every paper
                // path to mttdj and then fill through mtvvw.
                if (mtuzv.mttbd == jjkrr.mttnl)
                {
                    mtuzw.mttdi();

                    //Paint
                    Brush paintBrush = mapBoxPath.mttbl = new SolidBrush(jjkrh.mttmb(region.m_fillArea.mtsnw));
                    foreach (jjkqy path in mapBoxPaths)
                    {
                        path.mttbl = paintBrush;
                        mtuzw.mttde(path, true);
                    }
                }
                else
                {
                    int paperPathsLength = paperPaths.Count;
                    for (int i = 0; i < paperPathsLength; ++i)
                    {
                        mtuzw.mttdj(paperPaths[i]);
                    }

                    // Draw fill area.
                    mtuzw.mttdi();

                    // Gradient calc needs rectangle in order to determine the possible gradient area.
                    RectangleRD boundsForPathGradient = new RectangleRD((float)region.DrawMinX, (float)region.DrawMinY,
                        (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));

                    // The gradient bounds come from the region's Draw extents: DrawMinX 10 and
                    // DrawMaxX 60 give width 50. A zero or negative width or height skips both
                    // mtvvw and the mttdh call after it.
                    if(0 < boundsForPathGradient.Width && 0 < boundsForPathGradient.Height)
                    {
                        mtvvw(boundsForPathGradient, fill, false);
                        // Restore.
                        mtuzw.mttdh();
                    }
                }
                // Restore.
                fillWhite.Dispose();
                //Restore the clip to calculation rectangle.
                mtuzw.mttdv(m_viewXY.mtxxn);
            }

            // mtvpf reports through its ref arguments whether a mouse effect applies and which
            // style to use. When it applies, every path of the region is outlined with that style,
            // but only for region layers.
            bool bMouseEffectApplied = false;
            LineStyle mouseStyle = null;
            mtvpf(map, region, layer, ref bMouseEffectApplied, ref mouseStyle);
            if (bMouseEffectApplied)
            {
                if (!(layer is Maps.RegionLayer))
                {
                    return;
                }
                int leng = region.mubrx.Count;
                for (int i = 0; i < leng; ++i)
                {
                    mtuzw.mttde(
                        mtuzw.mttdo(region.mubrx[i], false, mouseStyle, true), true);
                }
            }
        }
        /// <summary>
        /// Draws the cities of the map when the map belongs to the given X axis.
        /// </summary>
        /// <param name="axisX">X axis being drawn.</param>
        private void mtvuc(Axes.AxisX axisX)
        {
            ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            // With no map type or with any draw optimization, cities are skipped unless
            // m_iRenderIntensitySeriesBeforeLayerIndex holds something other than -1.
            if (map.m_mapType == Maps.Map.MapType.None || map.m_drawOptimization != Maps.Map.MapOptimization.None)
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    return;
                }
            }
            // Cities are drawn only for the X axis the map is bound to through mtywy.
            if (map.mtywy == axisX)
            {
                mtvud(map);
            }
        }
        /// <summary>
        /// Draws the city names and icons.
        /// </summary>
        private void mtvud(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
        {
            // Clip to calculation rectangle.
            mtuzw.mttdv(m_viewXY.mtxxn);

            // Draw icons.
            int leng = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;

			// No cities available.
			if (m_viewXY.m_map.mubll == null)
			{
				// Without mubll no icons are drawn. Otherwise one point path per population
				// category is built from mubll[i] with that category's point style, and drawn.
				leng = 0; 							
			}
			
            for (int i = 0; i < leng; ++i)
            {
                jjkqy path = mtuzw.mttdy(m_viewXY.m_map.mubll[i].ToArray(),
                    jjkrh.mttlk(m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[i].m_pointStyle),
                    PointColoringTarget.Off, null);
                mtuzw.mttde(path, true);
            }

            // Draw labels.
            int thislen = mtuyd.Count;

            // With overlap off, labels are thinned greedily in mtuyd order. A label is kept unless
            // MathRoutines.mtwkk, given both rectangles from mtuye and both priorities from mtuyf,
            // reports a clash with a label already kept. A later label can never displace one kept
            // earlier.
            if (!map.m_bOverlapLabels)
            {
                //calculate a list of annotations only when the necessary info is updated,
                //when the next while loop is revisited due to setting maximum or minimum of both
                //x And y axes, there is no need to re-calculate those
                if (this.mtuyc)
                {
                    // The kept lists are rebuilt only while mtuyc is true; otherwise the lists
                    // stored in mublv and mublw are reused. The check is quadratic in the number
                    // of labels.
                    map.mublv = new List<jjkoa>(thislen);
                    // mublw receives, for each kept label, whatever mtuyg[i].mtxcn returns for it;
                    // the factor of 8 sets only the initial capacity.
                    map.mublw = new List<jjkoa>(thislen * 8);

                    List<RectangleRD> annotationList = new List<RectangleRD>(thislen);
                    List<double> priorities = new List<double>(thislen);

                    int count = 0;
                    for (int i = 0; i < thislen; ++i)
                    {

                        jjkoa path = mtuyd[i];
                        RectangleRD rect = mtuye[i];
                        double priority = mtuyf[i];
                        bool bOverlap = false;
                        for (int j = 0; j < count; ++j)
                        {
                            RectangleRD existingRect = annotationList[j];
                            double existingPriority = priorities[j];
                            if (MathRoutines.mtwkk(existingRect, existingPriority, rect, priority))
                            {
                                bOverlap = true;
                                break;
                            }
                        }
                        if (!bOverlap)
                        {
                            map.mublv.Add(path);
                            annotationList.Add(rect);
                            priorities.Add(priority);
                            map.mublw.AddRange(mtuyg[i].mtxcn(path));
                            ++count;
                        }
                    }
                }
                // The extras in mublw are drawn before the labels in mublv. If the lists were
                // never built, nothing is drawn here.
                if (map.mublw != null)
                {
                    if (0 < map.mublw.Count)
                    {
                        mtuzw.mttdr(map.mublw);
                    }
                    mtuzw.mttdr(map.mublv);
                }
            }
            else
            {
                // With overlap allowed, every label is drawn together with its extras, the extras
                // first.
                List<jjkoa> list = new List<jjkoa>(thislen * 8);
                for (int i = 0; i < thislen; ++i)
                {
                    jjkoa path = mtuyd[i];

                    list.AddRange(mtuyg[i].mtxcn(path));
                }
                if (0 < list.Count)
                {
                    mtuzw.mttdr(list);
                }

                mtuzw.mttdr(mtuyd);
            }
        }
        /// <summary>
        /// Reshapes the map, draws its layers and the content of the X axes.
        /// </summary>
        /// <param name="refresh">Passed on to the drawing of the X axis areas.</param>
        private void mtvue(bool refresh)
        {
            // Each early return except the MapType.None one sets mtuyc true, the flag mtvud checks
            // before rebuilding its label lists.
            if(m_viewXY == null)
            {
                mtuyc = true;
                return;
            }
            if (mtuzw == null || mtuzw.mttcj == null)
            {
                mtuyc = true;
                return;
            }
            if(m_viewXY.m_listXAxes == null)
            {
                mtuyc = true;
                return;
            }
            if(m_viewXY.m_listYAxes == null)
            {
                mtuyc = true;
                return;
            }

            // Reshape map.
            ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
            if(map == null)
            {
                mtuyc = true;
                return;
            }
            if (map.m_mapType == Maps.Map.MapType.None)
            {
                return;
            }

            bool bLayersNeedEditing = false;
            // mtvpb runs once at this stage, with mtuyc set before the call: here when there is no
            // layer array yet, or at the !bLayersNeedEditing check below otherwise.
            if (map.mubla == null)
            {
                mtuyc = true;
                bLayersNeedEditing = true;
                // Reshape layers.
                mtvpb();

            }
            if (map.mubla == null)
            {
                mtuyc = true;
                return;
            }
            if (map.mtywy == null)
            {
                mtuyc = true;
                return;
            }
            if (map.mtywz == null)
            {
                mtuyc = true;
                return;
            }

            if (!bLayersNeedEditing)
            {
                mtuyc = true;
                // Reshape layers.
                mtvpb();
            }

            // m_iRenderIntensitySeriesBeforeLayerIndex splits the priority-sorted layers:
            // positions below it are drawn before the axis content and the rest after. With 5
            // layers and value 3, positions 0..2 go first and 3..4 last; with -1 all five are
            // drawn after.
            int GISVisibilityCondition = map.m_iRenderIntensitySeriesBeforeLayerIndex;

            // MapType.None has already returned above, so in practice this depends only on mubla.
            bool bDrawingCondition = !(map.m_mapType == Maps.Map.MapType.None || map.mubla == null);
            if (bDrawingCondition)
            {
                // Clip to calculation rectangle.
                mtuzw.mttdv(m_viewXY.mtxxn);

                mtvua(map, 0, GISVisibilityCondition - 1);


                // Clip to calculation rectangle.
                mtuzw.mttdv(m_viewXY.mtxxn);

                // The chart size fields are saved and copied into mturd and mture, and mtxxm and
                // mtxxk are recomputed around another mtvpb call. Afterwards the saved sizes are
                // written back and both are recomputed, so values this step leaves in mturc and
                // mturb do not persist.
                int oldChartWidth = mturc;
                int oldChartHeight = mturb;

                mturd = mturc;
                mture = mturb;

                m_viewXY.mtxxm = m_viewXY.mtxmp();
                m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();



                mtuyc = true;

                mtvpb();
                // restore
                mturc = oldChartWidth;
                mturb = oldChartHeight;

                mturd = mturc;
                mture = mturb;

                m_viewXY.mtxxm = m_viewXY.mtxmp();
                m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();
            }

            if (m_viewXY.m_listXAxes != null)
            {
                foreach (Axes.AxisX axisX in m_viewXY.m_listXAxes)
                {
                    // A sweeping axis may be drawn in two parts. The gap is m_dSweepingGapPercents
                    // of the range: range 0..100 at 10 percent gives 10, so a scroll position of
                    // 95 (above 90) selects area 2, while 50 stays in area 1.
                    if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                    {
                        int iArea = 1;

                        // Find out sweeping areas.
                        double dAreaSize = axisX.m_dMaximum - axisX.m_dMinimum;
                        double dGapSize = (axisX.m_dSweepingGapPercents * dAreaSize) / 100.0;
                        if (axisX.m_dScrollPos > axisX.m_dMaximum - dGapSize)
                        {
                            iArea = 2;
                        }

                        // Area 1.
                        if (iArea == 1)
                        {
                            // Area 1 is a single pass over the calculation rectangle with range
                            // min..max, part 0, starting at the minimum.
                            axisX.mudcp = m_viewXY.mtxxn;

                            mtuzw.mttdv(axisX.mudcp);
                            mtvwv(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, iArea, refresh);
                            mtuzw.mttdv(mtvaa);
                        }
                        // Area 1+2.
                        else
                        {
                            // In area 2 the first part runs from the coordinate of dStart to just
                            // left of the right margin; in the example dStart is 95 - 100 + 10 =
                            // 5. It is drawn only when its width is positive, and afterwards mudcp
                            // is widened to the full chart height and to the right edge.
                            double dStart = axisX.m_dScrollPos - dAreaSize + dGapSize;
                            axisX.mudcp.X = MathRoutines.RoundToInt(axisX.ValueToCoord(
                                dStart, true));
                            axisX.mudcp.Y = m_viewXY.mtxxn.Y;
                            axisX.mudcp.Height = m_viewXY.mtxxn.Height;
                            axisX.mudcp.Width = mturc - m_viewXY.m_iMarginRight - axisX.mudcp.X - 1;
                            if (axisX.mudcp.Width > 0)
                            {
                                mtuzw.mttdv(axisX.mudcp);
                                mtvwv(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, dStart, iArea, refresh);
                                axisX.mudcp.Y = 0;
                                axisX.mudcp.Height = mturb;
                                axisX.mudcp.Width = mturc - axisX.mudcp.X;
                                mtuzw.mttdv(mtvaa);
                            }
                            // The second part, mudcq, runs from the plot's left edge to the
                            // coordinate of the scroll position minus one range width. It is drawn
                            // with the range shifted up by one range width as part 1.
                            RectangleRD r1 = m_viewXY.mtxxn;
                            axisX.mudcq.X = r1.X;
                            axisX.mudcq.Y = r1.Y;
                            axisX.mudcq.Height = r1.Height;
                            int pos1 = MathRoutines.RoundToInt(axisX.ValueToCoord(
                                axisX.m_dScrollPos - dAreaSize, true));
                            // The gap in pixels is the same percentage of the plot width, so an
                            // 800-pixel plot at 10 percent gives 80. If pos1 plus the gap goes
                            // past the right margin, the left edge of mudcq moves right by the
                            // excess.
                            int gap = MathRoutines.RoundToInt(
                                (mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) *
                                axisX.m_dSweepingGapPercents / 100);
                            if (pos1 + gap > mturc - m_viewXY.m_iMarginRight)
                            {
                                axisX.mudcq.X += pos1 + gap - (mturc - m_viewXY.m_iMarginRight);
                            }
                            // The second part is drawn only when its width is positive; its height
                            // is then set to mturb.
                            axisX.mudcq.Width = pos1 - axisX.mudcq.X;
                            if (axisX.mudcq.Width > 0)
                            {
                                mtuzw.mttdv(axisX.mudcq);
                                mtvwv(axisX, axisX.m_dMinimum + dAreaSize, axisX.m_dMaximum + dAreaSize, 1, axisX.m_dMinimum + dAreaSize, iArea, refresh);
                                axisX.mudcq.Height = mturb;
                                mtuzw.mttdv(mtvaa);
                            }
                        }
                    }
                    else // areas are same.
                    {

                        // Without sweeping, the whole calculation rectangle and the full range are
                        // drawn in one pass as area 1.
                        axisX.mudcp = m_viewXY.mtxxn;

                        mtuzw.mttdv(axisX.mudcp);
                        mtvwv(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, 1, refresh);
                        mtuzw.mttdv(mtvaa);
                    }
                }
            }
            // After the axes, the layers are reshaped once more through mtvpb with mtuyc set, and
            // positions from max(0, split index) up to the last are drawn on top.
            if (bDrawingCondition)
            {
                // Clip to calculation rectangle.
                mtuzw.mttdv(m_viewXY.mtxxn);
                mtuyc = true;
                mtvpb();
                mtvua(map, Math.Max(0, GISVisibilityCondition), map.mubla.Length - 1);
            }
        }
        /// <summary>
        /// Calculates and applies the automatic placement of the series titles.
        /// </summary>
        private void mtvuf()
        {
            // This runs only when auto-placement is enabled and mtxpp has entries.
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && 0 < m_viewXY.m_autoLabelLocator.mtxpp.Count)
            {
                // Any exception from CalculateLocations is swallowed, so drawing continues with
                // whatever state the locator is left in.
                try
                {
                    m_viewXY.m_autoLabelLocator.CalculateLocations();
                }
                catch (Exception)
                {
                    //better a cracked control than a crashed App...
                }

                // Clip to calculation rectangle.
                RectangleRD rectClient = mtuzw.mttdu();
                // mtxqy runs with the clip set to the calculation rectangle, and the clip read
                // through mttdu beforehand is restored afterwards.
                mtuzw.mttdv(m_viewXY.mtxxn);

                m_viewXY.m_autoLabelLocator.mtxqy();

                // Clip restore.
                mtuzw.mttdv(rectClient);
            }
        }
    }
}
