/*
 * Draws the chart's X axis content, axis annotations and map content, and resets the control onto
 * a new rendering engine. All of it goes through the renderer in oapkn. The clip rectangle is set
 * with atqep, and the drawing transform is saved and later restored. Whether that transform lives
 * in qwncv.mxlfd or in qwncu.Transform depends on whether oapkm.hxyts equals fofgy. Map drawing
 * runs in a fixed order in qbuin: bitmap backgrounds (qbuio), then vector layers in priority order
 * (qbuip, which sends region items to qbuiq), then cities and labels (qbuis). Tile layers (qbuil)
 * and the attribution annotation (qbuim) are drawn by separate calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Timers;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Common;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Markers;
using ElvaRo.WinForms.Charting.Licensing;

using ElvaRo.WinForms.Charting.Csv;
using ElvaRo.WinForms.Charting.Xml;

using ElvaRo.WinForms.Charting.TreeGrid;

using ElvaRo.WinForms.Charting.Maps;

using ElvaRo.WinForms.Charting.NonAPI;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// This is the main class for creating Chart with Visual Studio Toolbox. LanneRen object inherits from traditional <c>.NET Framework</c> UserControl.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        //
        // Private methods
        //

        #region Private methods
        #region General
        private void qbuig(int axisCount)
        {
            int segmentIndex;
            AxisX axis;
            bool clipSet;
            ElvaRo.RenderingDefinitions.RectangleRD clipRect;
            // Visits the first axisCount entries of m_listXAxes, so axisCount must not exceed that
            // list's count.
            for (int axisIndex = 0; axisIndex < axisCount; axisIndex++)
            {
                axis = m_viewXY.m_listXAxes[axisIndex];
                segmentIndex = axis.m_iGridSegmentIndex;
                clipSet = false;
                // Puts the clip back to oapkr at the start of every axis. An axis that gets no
                // segment clip therefore draws under oapkr rather than under the previous axis's
                // segment clip.
                oapkn.atqep(oapkr);
                // Only an index from 0 to SegmentCount - 1 gets a segment clip. For example, -1,
                // or 3 when there are 3 segments, leaves the clip at oapkr.
                if ((segmentIndex >= 0) && (segmentIndex < m_viewXY.nvjlv.SegmentCount))
                {
                    axis.nvktx = qbucy(axis);
                    // The clip takes its horizontal extent from the axis rectangle that qbucy
                    // returns (also stored in nvktx) and its vertical extent from the segment's
                    // top to its bottom. A segment with top 40 and bottom 200 gives a clip height
                    // of 160.
                    clipRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)(axis.nvktx.Left), (float)(m_viewXY.nvjlv.SegmentTops[segmentIndex]), (float)(axis.nvktx.Width), (float)(m_viewXY.nvjlv.SegmentBottoms[segmentIndex] - m_viewXY.nvjlv.SegmentTops[segmentIndex]));
                    oapkn.atqep(clipRect);
                    clipSet = true;
                }
                // With entries in vumsz, qbujy runs once per entry, using that entry's esqoj and
                // esqok as the value range and passing the entry itself. nvktz holds the entry
                // index during each call.
                if ((axis.nvkuc.vumsz != null) && (0 < axis.nvkuc.vumsz.Count))
                {
                    double rangeMin, rangeMax;
                    for (int rangeIndex = 0; rangeIndex < axis.nvkuc.vumsz.Count; rangeIndex++)
                    {
                        axis.nvktz = rangeIndex;
                        rangeMin = axis.nvkuc.vumsz[rangeIndex].esqoj;
                        rangeMax = axis.nvkuc.vumsz[rangeIndex].esqok;
                        qbujy(axis, 0, 1, rangeMin, rangeMax, axisIndex, axis.nvkuc.vumsz[rangeIndex]);
                    }
                }
                else
                {
                    // With no vumsz entries, a single qbujy call covers the axis's full minimum to
                    // maximum, with nvktz at 0 and no range object.
                    axis.nvktz = 0;
                    qbujy(axis, 0, 1, axis.m_dMinimum, axis.m_dMaximum, axisIndex, null);
                }
                // Only a clip that this iteration set is cleared to Empty. An axis that kept oapkr
                // leaves it in place.
                if (clipSet)
                {
                    oapkn.atqep(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                }
            }
        }
        #endregion

        #region Reset chart
        /// <summary>
        /// Switches the control to another rendering engine. If notify is set, it first reports the
        /// message via qbtum. It then calls qbtrn(null), releases the current renderer with atqdo
        /// and drops the reference, stores the new engine in oapbv, and runs urszq(false), qbtrr
        /// and qbuik in that order. The old renderer is released before the new engine is stored,
        /// so oapkn is null until something assigns it again.
        /// </summary>
        private void qbuih(global::tcwxy engine, bool notify)
        {
            if (notify)
            {
                qbtum(global::tcxcn.pwimw(43047));
            }
            qbtrn(null);
            oapkn.atqdo();
            oapkn = null;
            oapbv = engine;
            m_viewXY.urszq(false);
            qbtrr();
            qbuik();
        }
        #endregion
        #region Printing

        /// <summary>
        /// Scales only the size, never the position, and only while oapey is set. Each scaled side
        /// is truncated to a whole number. For example, width 333 with oapfa 0.5 becomes 166, and
        /// height 400 with oapfb 1.5 becomes 600. When oapey is false the rectangle comes back
        /// unchanged.
        /// </summary>
        private ElvaRo.RenderingDefinitions.RectangleRD qbuii(ElvaRo.RenderingDefinitions.RectangleRD rect)
        {
            ElvaRo.RenderingDefinitions.RectangleRD result = rect;
            if (oapey)
            {
                result.Width = (int)(rect.Width * oapfa);
                result.Height = (int)(rect.Height * oapfb);
            }
            return result;
        }
        #endregion



        /// <summary>
        /// Draws the annotations tied to this axis that match both the behind and
        /// render-behind-axes flags. Every annotation, matching or not, first gets ysrit(m_viewXY).
        /// Items of layer-grouped annotations are collected and passed to atqen in a single call
        /// after the loop. That call happens even when the list is empty.
        /// </summary>
        private void qbuij(ElvaRo.WinForms.Charting.Axes.AxisX axis, double minimum, double maximum, int firstIndex, int lastIndex, ElvaRo.RenderingDefinitions.RectangleRD clipRect, bool renderBehindAxes, bool behind, global::tcxab range = null)
        {
            var groupedItems = new List<global::tcwui>();
            foreach (ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation in m_viewXY.m_listAnnotations)
            {
                if (annotation != null)
                {
                    annotation.ysrit(m_viewXY);
                }
                if ((annotation.m_bVisible) && (annotation.nvjfz == axis) && (annotation.m_bBehind == behind) && (annotation.m_bRenderBehindAxes == renderBehindAxes))
                {
                    // nvkzc is emptied before qbujs runs. Its content is added to groupedItems
                    // only when qbujs returns a non-Empty rectangle and the annotation uses layer
                    // grouping.
                    annotation.nvkzc.Clear();
                    if ((qbujs(minimum, maximum, firstIndex, lastIndex, clipRect, annotation, range) != ElvaRo.RenderingDefinitions.RectangleRD.Empty) && (annotation.m_bLayerGrouping))
                    {
                        groupedItems.AddRange(annotation.nvkzc);
                    }
                }
            }
            oapkn.atqen(groupedItems);
        }

        /// <summary>
        /// Sets nvjuc to -1 on the title of every visible X and Y axis. Hidden axes keep their
        /// value. A null view or a null axis list is skipped without error.
        /// </summary>
        private void qbuik()
        {
            if (m_viewXY != null)
            {
                if (null != m_viewXY.m_listXAxes)
                {
                    foreach (ElvaRo.WinForms.Charting.Axes.AxisX axis in m_viewXY.m_listXAxes)
                    {
                        if (axis.m_bVisible)
                        {
                            axis.m_title.nvjuc = -1;
                        }
                    }
                }
                if (null != m_viewXY.m_listYAxes)
                {
                    foreach (ElvaRo.WinForms.Charting.Axes.AxisY axis in m_viewXY.m_listYAxes)
                    {
                        if (axis.m_bVisible)
                        {
                            axis.m_title.nvjuc = -1;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Draws the visible tile layers whose m_bAboveVectorMap equals aboveVectorMap. One call
        /// with false and one with true split the tiles into those below and those above the vector
        /// map. The previous clip and transform are captured first and restored at the end, so
        /// callers see no change.
        /// </summary>
        private void qbuil(bool aboveVectorMap)
        {
            if ((m_viewXY != null) && (m_viewXY.m_map != null) && (m_viewXY.m_map.m_listTileLayers != null))
            {
                var originalClip = oapkn.atqeo();
                oapkn.atqep(m_viewXY.nvjlz);

                System.Drawing.Drawing2D.Matrix mxorig;
                // With the fofgy engine the transform lives in qwncv.mxlfd; with any other engine
                // it is read from qwncu.Transform. The restore step below follows the same split.
                if (oapkm.hxyts == tcwxy.fofgy)
                {
                    mxorig = oapkn.qwncv.mxlfd;
                }
                else
                {
                    mxorig = oapkn.qwncu.Transform;
                }

                // Tiles are drawn with the transform reset, except under the fofgy engine, where
                // the current transform is left in effect.
                if (oapkm.hxyts != tcwxy.fofgu)
                {
                    if (oapkm.hxyts == tcwxy.fofgy)
                    {
                        oapkn.qwncv.qkcdr();
                    }
                    else
                    {
                        oapkn.qwncu.ResetTransform();
                    }
                }
                foreach (ElvaRo.WinForms.Charting.Maps.TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible && (tileLayer.m_bAboveVectorMap == aboveVectorMap))
                    {
                        tileLayer.ucrzr(false);
                    }
                }

                if (oapkm.hxyts == tcwxy.fofgy)
                {
                    oapkn.qwncv.mxlfd = mxorig;
                }
                else
                {
                    oapkn.qwncu.Transform = mxorig;
                }

                oapkn.atqep(originalClip);
            }
        }

        /// <summary>
        /// Builds and draws the tile attribution annotation oapjm in the bottom-right corner
        /// whenever a satellite or road tile layer is visible. The current transform is saved at
        /// the start and put back at the end.
        /// </summary>
        private void qbuim()
        {
            System.Drawing.Drawing2D.Matrix mtx = null;
            if (oapkm.hxyts == tcwxy.fofgy)
            {
                mtx = oapkn.qwncv.mxlfd;
            }
            else
            {
                mtx = oapkn.qwncu.Transform;
            }

            bool satelliteVisible = false, roadVisible = false;
            // Only visible layers of type Satellite or Road count. Other layer types never trigger
            // the attribution.
            if ((m_viewXY != null) && (m_viewXY.m_map != null) && (0 < m_viewXY.m_map.m_listTileLayers.Count))
            {
                foreach (ElvaRo.WinForms.Charting.Maps.TileLayer tileLayer in m_viewXY.m_map.m_listTileLayers)
                {
                    if (tileLayer.m_bVisible)
                    {
                        if (tileLayer.m_layerType == ElvaRo.WinForms.Charting.Maps.TileLayer.LayerType.Satellite)
                        {
                            satelliteVisible = true;
                        }
                        else if (tileLayer.m_layerType == ElvaRo.WinForms.Charting.Maps.TileLayer.LayerType.Road)
                        {
                            roadVisible = true;
                        }
                    }
                }
            }

            if (satelliteVisible || roadVisible)
            {
                string text = "";
                string attribution = m_viewXY.m_map.sqsaa().Item1;
                // One of three prefixes is chosen, for satellite only, road only, or both, and the
                // attribution text from sqsaa().Item1 is appended to it.
                if ((satelliteVisible && !roadVisible))
                {
                    text = global::tcxcn.pwimw(43122) + attribution;
                }

                if (roadVisible)
                {
                    if (satelliteVisible)
                    {
                        text = global::tcxcn.pwimw(43106) + attribution;
                    }
                    else
                    {
                        text = global::tcxcn.pwimw(43093) + attribution;
                    }
                }
                oapjm.m_strText = text;

                if (oapjm != null)
                {
                    // The previous dirto is disposed before it is replaced, so repeated calls do
                    // not leave an undisposed one behind.
                    if (oapjm.m_textStyle.dirto != null)
                    {
                        oapjm.m_textStyle.dirto.Dispose();
                    }
                    oapjm.m_textStyle.nvjet = global::tcwys.bnqlm(global::tcwyr.hjsxf);
                    oapjm.m_textStyle.dirto = global::tcwxo.hqdst(oapjm.m_textStyle.nvjet, oapjm.m_textStyle);

                    oapjm.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
                    oapjm.m_sizing = AnnotationXYSizing.ScreenCoordinates;

                    oapjm.m_shadow.m_bVisible = false;

                    oapjm.m_textStyle.nvjes = ColorRD.Black;
                    oapjm.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    // The text is black, with a high-contrast shadow in white at alpha 100 of 255.
                    oapjm.m_textStyle.m_shadow.nvjhe = ColorRD.FromArgb(100, 255, 255, 255);

                    oapjm.m_bAllowDragging = false;

                    oapjm.m_fill.m_enumStyle = RectFillStyle.None;
                    oapjm.m_bBorderVisible = false;

                    oapjm.m_lineStyleArrow.nvjes = ColorRD.Transparent;

                    oapjm.ysrit(m_viewXY);
                }

                // The annotation is 5 pixels larger than the measured text in each direction.
                ElvaRo.RenderingDefinitions.RectangleRD size1 = oapfv(oapjm.m_strText, oapjm.m_textStyle.nvjet);
                oapjm.m_sizeScreenCoords = new SizeDoubleXY(oapjm, size1.Width + 5, size1.Height + 5);
                // The horizontal centre sits half the padded width plus 5 pixels inside the right
                // margin. With oapci 800, a right margin of 20 and a text width of 95 (padded to
                // 100), pntx = 800 - 20 - 50 - 5 = 725.
                float pntx = (float)(oapci - m_viewXY.m_iMarginRight - oapjm.m_sizeScreenCoords.m_dWidth / 2 - 5);
                // The vertical position uses half the unpadded text height. With oapch 600, a
                // bottom margin of 40 and a text height of 15, pnty = 600 - 40 - 7.5 - 5 = 547.5.
                float pnty = oapch - m_viewXY.m_iMarginBottom - size1.Height / 2 - 5;
                oapjm.m_pnLocationScreenCoords = new PointDoubleXY(oapjm, pntx, pnty);
                oapjm.nvkxq[0] = true;

                // Drawn through the same path as other annotations, over the range of its own
                // axis, with index range 0 to 1, an Empty clip and no range object.
                this.qbujs(oapjm.nvjfz.m_dMinimum, oapjm.nvjfz.m_dMaximum, 0, 1,
                    ElvaRo.RenderingDefinitions.RectangleRD.Empty, oapjm, null);
            }

            if (oapkm.hxyts == tcwxy.fofgy)
            {
                oapkn.qwncv.mxlfd = mtx;
            }
            else
            {
                oapkn.qwncu.Transform = mtx;
            }
        }

        /// <summary>
        /// Returns early without a view, without a renderer, or when the map has no nvkix layer
        /// array. An empty layer array reaches qbuip, which returns at once because last (-1) is
        /// less than first (0).
        /// </summary>
        private void qbuin()
        {
            if ((m_viewXY == null) || (oapkn == null))
            {
                return;
            }
            Map map = m_viewXY.m_map;

            if (map.nvkix == null)
            {
                return;
            }

            this.qbuio(map);

            oapkn.atqep(m_viewXY.nvjlz);


            qbuip(map, 0, map.nvkix.Length - 1);

            qbuis(map);
        }

        /// <summary>
        /// Stretches each visible background image over the screen rectangle given by its longitude
        /// and latitude bounds. The X axis converts longitude with ValueToCoord, and nvjqm converts
        /// latitude with umqef.
        /// </summary>
        private void qbuio(ElvaRo.WinForms.Charting.Maps.Map map)
        {
            AxisX xAxis = map.nvjql;
            int count = map.m_listBackground.Count;
            for (int index = 0; index < count; index++)
            {
                ElvaRo.WinForms.Charting.Maps.MapBackground background = map.m_listBackground[index];
                if ((background != null) && (background.m_bVisible) && (background.m_image != null))
                {
                    float left = xAxis.ValueToCoord(background.m_dLongitudeMin, true);
                    float right = xAxis.ValueToCoord(background.m_dLongitudeMax, true);

                    float bottom = map.nvjqm.umqef(background.m_dLatitudeMin);
                    float top = map.nvjqm.umqef(background.m_dLatitudeMax);

                    // Swapping makes bottom the larger coordinate, so the height computed below is
                    // never negative, whatever order the latitude conversion yields.
                    if (bottom < top)
                    {
                        float swap = bottom; bottom = top; top = swap;
                    }

                    ElvaRo.RenderingDefinitions.PointFloat origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
                    // The rectangle is passed as a centre with origin (0.5, 0.5). For example,
                    // left 100, right 300, bottom 250 and top 50 give a centre of (200, 150) and a
                    // size of 200 by 200.
                    ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat((left + right) / 2, (bottom + top) / 2);
                    ElvaRo.RenderingDefinitions.SizeFloat size = new ElvaRo.RenderingDefinitions.SizeFloat(right - left, bottom - top);

                    ElvaRo.WinForms.Charting.BitmapFill fill = new BitmapFill(null);

                    Image image = background.m_image != null ? (Image)(background.m_image.Clone()) : null;

                    fill.m_enumLayout = BitmapFillLayout.Stretch;
                    fill.nvjef = ElvaRo.RenderingDefinitions.ColorRD.White;
                    // The fill receives a clone of a clone. Disposing both the fill and the
                    // intermediate image afterwards never touches the background's own m_image.
                    fill.m_image = (Image)(image.Clone());

                    oapkn.atqep(m_viewXY.nvjlz);
                    oapkn.atqfe(origin, center, size, fill, 0, 0);
                    fill.Dispose();
                    image.Dispose();
                }
            }
        }


        /// <summary>
        /// Draws the map layers at positions first to last of a priority order. Region items are
        /// passed to qbuiq; line items are drawn here with scaled widths.
        /// </summary>
        private void qbuip(ElvaRo.WinForms.Charting.Maps.Map map, int first, int last)
        {
            if ((last < first) || (m_viewXY == null))
            {
                return;
            }

            if (m_viewXY.nvjmi == null)
            {
                return;
            }

            oapkn.atqep(m_viewXY.nvjlz);

            int layerCount = map.nvkix.Length;
            List<int> priorities = new List<int>(layerCount);
            int slot;

            for (int i = 0; i < layerCount; i++)
            {
                if (map.nvkix[i] != null)
                {
                    priorities.Add(map.nvkix[i].m_iPriority);
                }
            }

            // Slots are filled from the end, one lowest remaining priority at a time. Layers with
            // priorities [2, 1, 2] give order [2, 0, 1]: higher priorities come first and the
            // lowest comes last. Among equal priorities, a later index comes earlier.
            slot = layerCount - 1;
            int[] order = new int[layerCount];
            while (0 < priorities.Count)
            {
                int minPriority = int.MaxValue;
                for (int j = 0; j < priorities.Count; j++)
                {
                    if (priorities[j] < minPriority)
                    {
                        minPriority = priorities[j];
                    }
                }

                // Only priorities above the current minimum are collected again, so each pass
                // removes one priority value and the loop ends once every value has been placed.
                priorities.Clear();

                for (int k = 0; k < map.nvkix.Length; k++)
                {
                    if (map.nvkix[k] != null)
                    {
                        int priority = map.nvkix[k].m_iPriority;
                        if (priority == minPriority)
                        {
                            order[slot--] = k;
                        }
                        else if (minPriority < priority)
                        {
                            priorities.Add(priority);
                        }
                    }
                }
            }

            // Positions are walked in ascending order, so the drawing sequence follows order. With
            // the example above, layer 2 is drawn first and layer 1 last.
            for (int position = first; position <= last; position++)
            {
                int index = order[position];
                if ((map.nvkix[index] != null) && (map.nvkix[index].m_bVisible))
                {
                    ElvaRo.WinForms.Charting.Maps.MapLayer layer = map.nvkix[index];
                    bool fillVisible = false;
                    bool lineVisible = false;
                    ElvaRo.WinForms.Charting.LineStyle lineStyle = null;
                    ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType layerType = layer.m_layerType;
                    // Lake, Land and Other read their fill and line flags from the matching
                    // options. River and Road never fill, and their line is shown unless the
                    // layer's draw style is Off.
                    switch (layerType)
                    {
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
                            fillVisible = map.m_lakeOptions.m_bFillVisible;
                            lineVisible = map.m_lakeOptions.m_bShowLine;
                            lineStyle = map.m_lakeOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
                            fillVisible = map.m_landOptions.m_bFillVisible;
                            lineVisible = map.m_landOptions.m_bShowLine;
                            lineStyle = map.m_landOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.River:
                            lineVisible = ((map.nvkix[index] as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle != ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Off);
                            lineStyle = map.m_riverOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Road:
                            lineVisible = ((map.nvkix[index] as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle != ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Off);
                            lineStyle = map.m_roadOptions.m_lineStyle;
                            break;
                        case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
                            fillVisible = map.m_otherOptions.m_bFillVisible;
                            lineVisible = map.m_otherOptions.m_bShowLine;
                            lineStyle = map.m_otherOptions.m_lineStyle;
                            break;
                    }

                    if (layer is ElvaRo.WinForms.Charting.Maps.RegionLayer)
                    {
                        // With the Individual draw style the shared options style is dropped and
                        // the line is always shown, so each item's own style is used instead.
                        if ((map.nvkix[index] as ElvaRo.WinForms.Charting.Maps.RegionLayer).m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            lineVisible = true;
                        }
                    }
                    else if (layer is ElvaRo.WinForms.Charting.Maps.LineLayer)
                    {
                        if ((map.nvkix[index] as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                        {
                            lineStyle = null;
                            lineVisible = true;
                        }
                    }

                    ElvaRo.WinForms.Charting.Maps.MapItem[] items = m_viewXY.nvjmi[index];
                    // The type of the first item decides the branch for the whole layer: Region
                    // items go to qbuiq, and otherwise the layer's lines from nvjmj are drawn.
                    if ((items != null) && (items.Length != 0) && (items[0] is ElvaRo.WinForms.Charting.Maps.Region))
                    {
                        int itemCount = items.Length;
                        for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
                        {
                            this.qbuiq(map, layer, fillVisible, lineVisible, false, items[itemIndex] as ElvaRo.WinForms.Charting.Maps.Region);
                        }
                    }
                    else if (lineVisible
                        && (m_viewXY.nvjmj != null)
                        && (m_viewXY.nvjmj[index] != null))
                    {
                        ElvaRo.WinForms.Charting.Maps.Line[] lines = m_viewXY.nvjmj[index];
                        ElvaRo.WinForms.Charting.Maps.LineLayer lineLayer = layer as ElvaRo.WinForms.Charting.Maps.LineLayer;
                        if (lines != null)
                        { 
                            int lineCount = lines.Length;
                            for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
                            {
                                ElvaRo.WinForms.Charting.Maps.Line line = lines[lineIndex];
                                // With Individual style, lineStyle becomes the line's own style
                                // object, so the width change below acts on that object.
                                if (lineLayer.m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
                                {
                                    lineStyle = line.m_lineStyle;
                                }
                                float widthCoeff = (float)lineLayer.m_dLineWidthCoeff;
                                if (lineLayer.m_bAutoAdjustLineWidth)
                                {
                                    // Auto width uses the larger of the X span and the Y span,
                                    // with coefficient 18 / span clamped to 0.5 to 10. A span of
                                    // 360 gives 0.05, clamped to 0.5; a span of 6 gives 3; a span
                                    // of 1 gives 18, clamped to 10.
                                    double latitudeMax = vooavMaximum(map);
                                    double latitudeMin = map.nvjqm.m_dMinimum;
                                    double span = map.nvjql.m_dMaximum - map.nvjql.m_dMinimum;
                                    if (span < (latitudeMax - latitudeMin))
                                    {
                                        span = latitudeMax - latitudeMin;
                                    }

                                    widthCoeff = 18 / (float)span;

                                    if (widthCoeff < 0.5f)
                                    {
                                        widthCoeff = 0.5f;
                                    }
                                    else if (10 < widthCoeff)
                                    {
                                        widthCoeff = 10;
                                    }
                                }

                                float oldWidth = (float)lineStyle.m_dWidth;
                                // The line's own width is scaled by the coefficient. A width of 0
                                // takes the coefficient itself, and the result is capped at 10.
                                // For example, width 2 with coefficient 3 gives 6.
                                float width = (float)(line.m_lineStyle.m_dWidth * widthCoeff);

                                if (width == (float)0)
                                {
                                    width = widthCoeff;
                                }
                                if (10 < width)
                                {
                                    width = 10;
                                }

                                // The width is set only for the duration of this line and restored
                                // afterwards. Without the restore, a shared options style or a
                                // line's own style would grow with every line and every pass.
                                lineStyle.m_dWidth = width;
                                float segmentTop;
                                float segmentHeight;

                                map.nvjqm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                                {
                                    int partCount = line.nvkip.Length;
                                    for (int partIndex = 0; partIndex < partCount; partIndex++)
                                    {
                                        // Each part of the line is converted to screen points over
                                        // the map's X range within the Y segment, then drawn as
                                        // its own item.
                                        var points = m_viewXY.rovos(line.nvkip[partIndex], segmentTop, segmentHeight, map.nvjql.m_dMinimum, map.nvjql.m_dMaximum, map.nvjql, map.nvjqm);

                                        oapkn.atqeb(oapkn.atqef(points, false, lineStyle, true), true);
                                    }
                                }
                                lineStyle.m_dWidth = oldWidth;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the maximum of the map's nvjqm axis, which qbuip uses as the top latitude when
        /// sizing line widths.
        /// </summary>
        private static double vooavMaximum(ElvaRo.WinForms.Charting.Maps.Map map)
        {
            return map.nvjqm.m_dMaximum;
        }


        /// <summary>
        /// Fills one region and draws its border. A region with no polygons in nvkks draws nothing,
        /// not even a border.
        /// </summary>
        private void qbuiq(ElvaRo.WinForms.Charting.Maps.Map map, ElvaRo.WinForms.Charting.Maps.MapLayer layer, bool fillVisible, bool lineVisible, bool option, ElvaRo.WinForms.Charting.Maps.Region region)
        {
            if ((null == region.nvkks) || (0 == region.nvkks.Count))
            {
                return;
            }

            oapkn.atqep(m_viewXY.nvjlz);

            float segmentTop = 0, segmentHeight = 0;
            map.nvjqm.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

            if (fillVisible)
            {
                ElvaRo.WinForms.Charting.Fill fill = null;
                ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType layerType = layer.m_layerType;
                // Lake, Land and Other use their options fill when the region draw style is
                // Options. Every other case, including Road and River, falls back to the region's
                // own m_fillArea.
                switch (layerType)
                {
                    case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
                        if (((layer as ElvaRo.WinForms.Charting.Maps.RegionLayer).m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Options))
                        {
                            fill = map.m_lakeOptions.m_fill;
                        }
                        break;
                    case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
                        if (((layer as ElvaRo.WinForms.Charting.Maps.RegionLayer).m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Options))
                        {
                            fill = map.m_landOptions.m_fill;
                        }
                        break;
                    case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
                        if (((layer as ElvaRo.WinForms.Charting.Maps.RegionLayer).m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Options))
                        {
                            fill = map.m_otherOptions.m_fill;
                        }
                        break;
                }

                if (fill == null)
                {
                    fill = region.m_fillArea;
                }

                oapkn.atqdv();

                float left, top, width, height;
                // When printing (oapby set), the strips start at the negated oapda offsets and
                // cover the paper size, with width and height swapped in landscape. On screen they
                // start at the left and top margins and cover oapci by oapch.
                left = -oapda.Left;
                top = -oapda.Top;
                width = oapci;
                height = oapch;
                
                if (oapby != null)
                {
                    width = oapby.PaperSize.Width;
                    height = oapby.PaperSize.Height;
                    if (oapby.Landscape)
                    {
                        float swap = width;
                        width = height;
                        height = swap;
                    }
                }
                else
                {
                    left = m_viewXY.m_iMarginLeft;
                    top = m_viewXY.m_iMarginTop;
                }
                // Four strips, above, below, left of and right of the plot margins, each reaching
                // one pixel across its margin line. They are always added to maskItems.
                var topRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, -top + m_viewXY.m_iMarginTop + 1);
                var bottomRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, oapch - m_viewXY.m_iMarginBottom - 1, width, height + top - m_viewXY.m_iMarginBottom + 1);
                var leftRect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, -left + m_viewXY.m_iMarginLeft + 1, height);
                var rightRect = new ElvaRo.RenderingDefinitions.RectangleRD(oapci - m_viewXY.m_iMarginRight - 1, top, width + left - m_viewXY.m_iMarginRight + 1, height);

                var maskItems = new List<global::tcwxg>();
                maskItems.Add(oapkn.atqel(topRect, 0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0));
                maskItems.Add(oapkn.atqel(bottomRect, 0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0));
                maskItems.Add(oapkn.atqel(leftRect, 0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0));
                maskItems.Add(oapkn.atqel(rightRect, 0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0));
                
                ElvaRo.WinForms.Charting.Fill whiteFill = new ElvaRo.WinForms.Charting.Fill(null);
                whiteFill.nvjes = ElvaRo.RenderingDefinitions.ColorRD.White;
                whiteFill.m_enumStyle = ElvaRo.WinForms.Charting.RectFillStyle.ColorOnly;

                int polygonCount = region.nvkks.Count;

                global::tcwxg item = null;
                var items = new List<global::tcwxg>(polygonCount);
                for (int i = 0; i < polygonCount; i++)
                {
                    // Every polygon becomes a white-filled item. Items whose nvkkq flag is false
                    // go to atqdu; flagged ones join the margin strips in maskItems.
                    item = this.qbukg(region.nvkks[i], whiteFill);

                    if (oapkm.hxyts == tcwxy.fofgy)
                    {
                        items.Add(item);
                    }

                    if (!region.nvkkq[i])
                    {
                        oapkn.atqdu(item);
                    }
                    else
                    {
                        maskItems.Add(item);
                    }
                }

                // Under the fofgy engine, every polygon item is drawn with one shared solid brush
                // in the region's m_fillArea colour, not the options fill, and the margin strips
                // are not used.
                if (oapkm.hxyts == tcwxy.fofgy)
                {
                    oapkn.atqdw();

                    var brush = item.cjsnk = new SolidBrush(global::tcwxo.hqdsz(region.m_fillArea.nvjes));
                    foreach (global::tcwxg each in items)
                    {
                        each.cjsnk = brush;
                        oapkn.atqeb(each, true);
                    }
                }
                else
                {
                    // With other engines, the strips and flagged polygons go to atqdx, and then
                    // the region's whole draw bounds are filled with the chosen fill. The shape
                    // comes only from what atqdu and atqdx received. A bounding box with zero
                    // width or height skips the fill.
                    int count = maskItems.Count;
                    for (int index = 0; index < count; index++)
                    {
                        oapkn.atqdx(maskItems[index]);
                    }
                    oapkn.atqdw();

                    ElvaRo.RenderingDefinitions.RectangleRD bounds = new RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));

                    if ((0 < bounds.Width) && (0 < bounds.Height))
                    {
                        this.qbukt(bounds, fill, false);
                        oapkn.atqdv();
                    }
                }
                whiteFill.Dispose();

                oapkn.atqep(m_viewXY.nvjlz);
            }
            // Draw boundaries
            bool drawBorder = false;
            ElvaRo.WinForms.Charting.LineStyle borderStyle = null;
            // qbudt decides whether a border is drawn and with which style. Only RegionLayer
            // layers draw it, one outline per polygon in nvkks.
            this.qbudt(map, region, layer, ref drawBorder, ref borderStyle);
            if (drawBorder)
            {
                if (!(layer is ElvaRo.WinForms.Charting.Maps.RegionLayer))
                {
                    return;
                }

                int outlineCount = region.nvkks.Count;
                for (int outlineIndex = 0; outlineIndex < outlineCount; outlineIndex++)
                {
                    oapkn.atqeb(oapkn.atqef(region.nvkks[outlineIndex], false, borderStyle, true), true);
                }
            }
        }


        /// <summary>
        /// Draws cities and labels through this X axis only when it is the map's X axis. For World
        /// maps, or when the draw optimization is not PriorityThenWorldSectors, this also requires
        /// m_iRenderIntensitySeriesBeforeLayerIndex to be something other than -1.
        /// </summary>
        private void qbuir(ElvaRo.WinForms.Charting.Axes.AxisX axis)
        {
            ElvaRo.WinForms.Charting.Maps.Map map = m_viewXY.m_map;
            if ((map.m_mapType == MapType.World) || (map.m_drawOptimization != DrawOptimization.PriorityThenWorldSectors))
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    return;
                }
            }

            if (map.nvjql == axis)
            {
                /*Render cities and annotation always on top of everything*/
                qbuis(map);
            }
        }

        /// <summary>
        /// cities and annotations on top of everything
        /// </summary>
        private void qbuis(ElvaRo.WinForms.Charting.Maps.Map map)
        {
            // Each population category gets one point item from its city list in nvkji, styled by
            // that category's point style. A null nvkji skips every category.
            oapkn.atqep(m_viewXY.nvjlz);

            int categoryCount = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;

            if (m_viewXY.m_map.nvkji == null)
            {
                categoryCount = 0;
            }
            for (int categoryIndex = 0; categoryIndex < categoryCount; categoryIndex++)
            {
                var cityPoints = oapkn.atqes(m_viewXY.m_map.nvkji[categoryIndex].ToArray(), global::tcwxo.hqdsa(m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[categoryIndex].m_pointStyle), PointColoringTarget.Off, null);
                oapkn.atqeb(cityPoints, true);
            }

            // oapiu, oapiv, oapiw and oapix are read as parallel lists indexed by label: the label
            // item, its rectangle, its angle, and the source of its shadow items.
            int labelCount = oapiu.Count;

            if (!map.m_bOverlapLabels)
            {
                // When oapit is set, the visible labels are chosen again; otherwise the previously
                // chosen lists in nvkjr and nvkjs are drawn as they stand.
                if (oapit)
                {
                    map.nvkjr = new List<global::tcwui>(labelCount);
                    map.nvkjs = new List<global::tcwui>(labelCount * 8);

                    var placedRects = new List<ElvaRo.RenderingDefinitions.RectangleRD>(labelCount);
                    var placedAngles = new List<double>(labelCount);
                    int placedCount = 0;
                    for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                    {
                        var label = oapiu[labelIndex];
                        var labelRect = oapiv[labelIndex];
                        double labelAngle = oapiw[labelIndex];
                        bool overlaps = false;
                        // Placement is greedy in list order: a label is kept only if kjlde finds
                        // no conflict with any label already kept. With A, B and C, where B
                        // conflicts with A and C conflicts only with B, A and C are kept.
                        for (int placedIndex = 0; placedIndex < placedCount; placedIndex++)
                        {
                            var placedRect = placedRects[placedIndex];
                            double placedAngle = placedAngles[placedIndex];
                            if (MathRoutines.kjlde(placedRect, placedAngle, labelRect, labelAngle))
                            {
                                overlaps = true;
                                break;
                            }
                        }

                        if (!overlaps)
                        {
                            map.nvkjr.Add(label);
                            placedRects.Add(labelRect);
                            placedAngles.Add(labelAngle);
                            map.nvkjs.AddRange(oapix[labelIndex].ufraw(label));
                            ++placedCount;
                        }
                    }
                }

                // Shadow items are drawn before the labels, so the labels appear on top. An empty
                // shadow list is not passed to atqen.
                if (map.nvkjs != null)
                {
                    if (0 < map.nvkjs.Count)
                    {
                        oapkn.atqen(map.nvkjs);
                    }

                    oapkn.atqen(map.nvkjr);
                }
            }
            else
            {
                // When overlapping is allowed, every label is drawn with all its shadow items,
                // again shadows first.
                var shadows = new List<global::tcwui>(labelCount * 8);

                for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                {
                    var label = oapiu[labelIndex];
                    shadows.AddRange(oapix[labelIndex].ufraw(label));
                }

                if (0 < shadows.Count)
                {
                    oapkn.atqen(shadows);
                }

                oapkn.atqen(oapiu);
            }
        }
        #endregion

    }
}
