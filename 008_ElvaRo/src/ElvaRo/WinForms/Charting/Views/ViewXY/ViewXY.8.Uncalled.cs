// ViewXY.8: members that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.8.cs
// (nothing calls them by their names or by the nih** names that 008's callers use for ViewXY's methods in declaration order; they read members declared nowhere). Kept out of the build; the README lists this file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
public partial class ViewXY : View2D
{
        private bool HandleXAxesInteraction(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, bool flag)
        {
            if (m_Chart == null)
                return false;

            // Returns true when any X axis has left the Normal state or a dragged series may drop
            // on an X axis.
            bool handled = false;
            bool dropAllowed = false;
            bool dropDenied = false;
            if (m_listXAxes != null)
            {
                foreach (AxisX axis in m_listXAxes)
                {
                    // The naton axis is skipped unless it is already out of the Normal state.
                    if ((axis != naton)||(axis.m_eInteraction != UserInteractiveObject.InteractionState.Normal))
                    {
                        axis.ProcessUserInteraction(eventArgs, eventType, global::gtaws.apoit, true, flag, false);
                        if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY)
                        {
                            SeriesBaseXY series = (SeriesBaseXY)m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem;
                            if (series.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                            {
                                // A drop is allowed on an axis that permits series drag-drop, has
                                // navcg equal to RectLine and is not the series' own natkp axis. One
                                // allowing axis outweighs any number of denying ones.
                                if (((axis.m_bAllowSeriesDragDrop) && (axis.navcg == AxisXYBase.OverlapState.RectLine))&&((axis != series.natkp)))
                                    dropAllowed = true;
                                else
                                    dropDenied = true;
                            }
                        }
                        if (axis.m_eInteraction != UserInteractiveObject.InteractionState.Normal)
                        {
                            // Storing the axis here replaces the dragged series in natom.asmbq, so
                            // axes later in this loop no longer take part in the drop test.
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;
                            handled = true;
                            if ((axis.nauxu != 0) || (axis.m_eInteraction == UserInteractiveObject.InteractionState.Drag))
                            {
                                if (m_map != null)
                                    m_map.naupz = true;
                            }
                        }
                    }
                }
            }

            // Only an allowed drop marks the call handled. A denied drop changes the cursor but
            // leaves the result to the axis states.
            if (dropAllowed)
            {
                this.SetChartCursor(MouseCursors.Hand);
                handled = true;
            }
            else if (dropDenied)
            {
                Double2 position = m_Chart.lmtfd;
                int x = (int)position.X;
                int y = (int)position.Y;

                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ConstantLine)
                {
                    // The constant-line and band cursors are set only while natiy reports the
                    // position as over it.
                    if (m_Chart.IsPositionOver(x, y))
                        this.SetChartCursor(MouseCursors.HSplit);
                }
                else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is Band)
                {
                    if (m_Chart.IsPositionOver(x, y))
                        ((Band)m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem).SetProperCursor();
                }
                else
                {
                    UserInteractiveObject draggedObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                    if ((draggedObject != null) && (draggedObject.m_eInteraction == UserInteractiveObject.InteractionState.Drag))
                    {
                        // A dragged series shows the No cursor only when its own dragging is
                        // disabled; any other dragged object always does.
                        if (draggedObject is SeriesBaseXY)
                        {
                            if (((SeriesBaseXY)draggedObject).m_bDisableDragging)
                                this.SetChartCursor(MouseCursors.No);
                        }
                        else
                            this.SetChartCursor(MouseCursors.No);
                    }
                }
            }

            return handled;
        }

        /// <summary>
        /// Records the map line or region under natiy.lmtfd on m_map. Returns true on any hit, or
        /// when the cursor has just left an item.
        /// </summary>
        private bool HitTestMapItems(UserInteractiveDeviceEventArgs eventArgs)
        {
            if ((m_Chart == null) || (m_map == null))
                return false;

            // The hover item is captured and cleared before any check. Every early return
            // therefore leaves no item hovered, and the final comparison can tell whether the
            // hover changed.
            MapItem previousItem = m_map.nauqh;
            m_map.nauqh = null;

            Double2 position = m_Chart.lmtfd;
            int x = (int)position.X;
            int y = (int)position.Y;

            if (m_map.m_bMouseInteraction == false)
                return false;

            // Bounds are inclusive, so a point exactly on a margin edge still counts as inside.
            if ((x < m_iMarginLeft) || (x > m_Chart.lmtct - m_iMarginRight))
                return false;
            if ((y < m_iMarginTop) || (y > m_Chart.lmtcs - m_iMarginBottom))
                return false;

            if ((m_map.m_mapType != MapType.Map3D) && (natrm != null))
            {
                float fx = (float)(x);
                float fy = (float)(y);

                // Layers are scanned from index 0 upward, and lines before regions within each
                // layer; the first hit wins. natrn must have at least as many entries as natrm.
                for (int layer = 0; layer < natrm.Length; ++layer)
                {
                    if ((natrm[layer] != null) || (natrn[layer] != null))
                    {
                        if (natrn[layer] != null)
                        {
                            for (int lineCount = natrn[layer].Length, lineIndex = 0; lineIndex < lineCount; ++lineIndex)
                            {
                                if (natrn[layer][lineIndex] != null)
                                {
                                    Line line = natrn[layer][lineIndex];

                                    if (line.naupl != null)
                                    {
                                        for (int partCount = line.naupl.Length, partIndex = 0; partIndex < partCount; ++partIndex)
                                        {
                                            // A hit counts only when the layer has an entry in
                                            // naupq.
                                            if ((m_Chart.m_rd.IsMouseOverDrawData(line.naupl[partIndex], fx, fy)) && (m_map.naupq[layer] != null))
                                            {
                                                m_map.nauqh = line;
                                                m_map.m_iMouseOverMapItemLayer = layer;
                                                m_map.nauqi = m_map.naupq[layer];

                                                bool fillVisible = false;
                                                bool lineVisible = false;
                                                switch (m_map.nauqi.m_layerType)
                                                {
                                                    case MapLayer.LayerType.Lake: 
                                                        fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                        lineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                        break;
                                                    case MapLayer.LayerType.Land:
                                                        fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                        lineVisible = m_map.m_landOptions.m_bShowLine;
                                                        break;
                                                    // River and Road layers have no fill, so fillVisible
                                                    // stays false for them.
                                                    case MapLayer.LayerType.River:
                                                        lineVisible = ((LineLayer)m_map.nauqi).m_lineDrawStyle != Map.DrawStyle.Disabled;
                                                        break;
                                                    case MapLayer.LayerType.Road:
                                                        lineVisible = ((LineLayer)m_map.nauqi).m_lineDrawStyle != Map.DrawStyle.Disabled;
                                                        break;
                                                    case MapLayer.LayerType.Other:
                                                        fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                        lineVisible = m_map.m_otherOptions.m_bShowLine;
                                                        break;
                                                }
                                                // The Individual line draw style shows the line
                                                // regardless of the layer options above.
                                                if (m_map.nauqi is RegionLayer)
                                                {
                                                    if (((RegionLayer)m_map.nauqi).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        lineVisible = true;
                                                }
                                                else if (m_map.nauqi is LineLayer)
                                                {
                                                    if (((LineLayer)m_map.nauqi).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        lineVisible = true;
                                                }
                                                m_map.nauqj = fillVisible;
                                                m_map.nauqk = lineVisible;

                                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = line;

                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Check region hit test
                        if (natrm[layer] != null)
                        {
                            for (int regionCount = natrm[layer].Length, regionIndex = 0; regionIndex < regionCount; ++regionIndex)
                            {
                                Region region = natrm[layer][regionIndex] as Region;

                                if (region != null)
                                {
                                    // The bounding box and the nauro rectangles reject points
                                    // cheaply before the exact xwzfa test on naurm.
                                    if ((region.DrawMinX <= fx) && (fx <= region.DrawMaxX) &&
                                        (region.DrawMinY <= fy) && (fy <= region.DrawMaxY))
                                    {
                                        if (region.nauro != null)
                                        {
                                            for (int rectIndex = 0; rectIndex < region.nauro.Length; ++rectIndex)
                                            {
                                                RectangleRD rect = region.nauro[rectIndex];
                                                if ((rect.Left <= fx) && (fx <= rect.Right) &&
                                                    (rect.Top <= fy) && (fy <= rect.Bottom))
                                                {
                                                    if ((m_Chart.m_rd.IsMouseOverDrawData(region.m_ddDrawDataAreaCombined, fx, fy)) && (m_map.naupq[layer] != null))
                                                    {
                                                        m_map.nauqh = region;
                                                        m_map.m_iMouseOverMapItemLayer = layer;
                                                        m_map.nauqi = m_map.naupq[layer];

                                                        bool fillVisible = false;
                                                        bool lineVisible = false;
                                                        // This switch has no River or Road case, so a region
                                                        // in such a layer starts with both flags false.
                                                        switch (m_map.nauqi.m_layerType)
                                                        {
                                                            case MapLayer.LayerType.Lake:
                                                                fillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                                break;
                                                            case MapLayer.LayerType.Land:
                                                                fillVisible = m_map.m_landOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_landOptions.m_bShowLine;
                                                                break;
                                                            case MapLayer.LayerType.Other:
                                                                fillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                                lineVisible = m_map.m_otherOptions.m_bShowLine;
                                                                break;
                                                        }
                                                        if (m_map.nauqi is RegionLayer)
                                                        {
                                                            if (((RegionLayer)m_map.nauqi).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                lineVisible = true;
                                                        }
                                                        else if (m_map.nauqi is LineLayer)
                                                        {
                                                            if (((LineLayer)m_map.nauqi).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                                lineVisible = true;
                                                        }
                                                        m_map.nauqj = fillVisible;
                                                        m_map.nauqk = lineVisible;

                                                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = region;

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

            // Empty space => no selection
            if (previousItem != m_map.nauqh)
            {
                // m_map.nauqh is always null here, so this clears natom.asmbq. It returns true
                // only when the cursor has just left an item.
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_map.nauqh;
                return true;
            }

            return false;
        }
// --- moved members end ---
}
}
