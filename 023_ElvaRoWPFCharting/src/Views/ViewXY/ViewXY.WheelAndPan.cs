using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
#if NET6
#else
using System.Security.Permissions;
#endif
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view.
    /// </summary>
    /// <remarks>
    /// Allows super-fast data visualization in XY graph.
    /// </remarks>
    public partial class ViewXY : View2D
    {
		#region UpdateMouseOvers
		// ***********************************************
        // *                                             *
        // *                UpdateMouseOvers             *
        // *                                             *
        // ***********************************************
        private bool UpdateMouseOvers(UserInteractiveDeviceEventArgs eventArguments
            , UserInteractiveDeviceEventType eventType, bool calculate)
        {
            if (m_Chart == null)
                return false;

            bool MouseOverUpdated = false;
            bool dropAllowed = false;
            bool dropForbidden = false;

            foreach (AxisX axisX in m_listXAxes ?? new())
            {
                if (m_mibMouseOnPrevious != axisX || axisX.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    axisX.InteractiveDeviceStateChanged(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, calculate, false);

                    if (mibMouseOn.Item is SeriesBaseXY)
                    {
                        SeriesBaseXY series = mibMouseOn.Item as SeriesBaseXY;
                        if (series.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // Series is being dragged over the axis.
                            if (axisX.m_bAllowSeriesDragDrop && axisX.m_eDragDropState == AxisXYBase.DragDropState.SeriesOver && axisX != series.m_axisX)
                                dropAllowed = true;
                            else
                                dropForbidden = true;
                        }
                    }

                    if (axisX.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        mibMouseOn.Item = axisX;
                        MouseOverUpdated = true;
                        if (axisX.m_enumMouseActionState != AxisXYBase.AxisAction.Idle || axisX.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (m_map != null)
                            {
                                m_map.m_bTooltipMustBeRefreshed = true;
                            }
                        }
                    }
                }
            }

            if (dropAllowed)
            {
                SetChartCursor(MouseCursors.Hand);
                MouseOverUpdated = true;
            }
            else if (dropForbidden)   // Sets cursor 'forbidden' if the dragged object can't be dropped here.
            {
                Double2 mousePosition = m_Chart.rjped;
                int px = (int)mousePosition.X;
                int py = (int)mousePosition.Y;

                if (mibMouseOn.Item is ConstantLine)
                {
                    if (m_Chart.IsPositionOver(px, py))
                    {
                        SetChartCursor(MouseCursors.HSplit); // = NS Resize
                    }
                }
                else if (mibMouseOn.Item is Band)
                {
                    if (m_Chart.IsPositionOver(px, py))
                    {
                        (mibMouseOn.Item as Band).SetProperCursor();
                    }
                }
                else
                {
                    UserInteractiveObject draggedObject = mibMouseOn.Item as UserInteractiveObject;
                    if (draggedObject != null && draggedObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        if (draggedObject is SeriesBaseXY)
                        {
                            if ((draggedObject as SeriesBaseXY).m_bDisableDragging)
                                SetChartCursor(MouseCursors.No);
                        }
                        else
                        {
                            SetChartCursor(MouseCursors.No);
                        }
                    }
                }
            }

            return MouseOverUpdated;
        }
        #endregion

		#region WheelScrolled
		// ***********************************************
        // *                                             *
        // *               MouseWheeled                  *
        // *                                             *
        // ***********************************************
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (m_Chart == null || m_zoomPanOptions == null)
                return false;

            PointInt p = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(m_Chart.UpdateMousePosition(eventArguments, false), global::ElvaRo.Common.InternalEnums.RoundingType.Direct);
            m_Chart.rjped = new Double2(p.X, p.Y);

            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                bool zooming = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom;
                bool panning = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan;

                bool axisPanningEnabled = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan
                    || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll;

                bool axisZoomingEnabled = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom
                    || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll;

                int mx = p.X;
                int my = p.Y;

                bool up = (eventArguments.Delta > 0);

                // First, try to locate Y-axis that has mouse over it.
                // If found, don't zoom X and Y axes, only updated the one with the mouse over.
                // It is not very easy to simply use FstateMouseOver values for this because
                // the axes might be already drawn without the correct FstateMouseOver values set
                // after last draw. (and calling Draw within Draw is not really good to do)
                bool yMouseOver = false;
                foreach (AxisY axisY in m_listYAxes ?? new())
                {
                    if (axisY.m_bVisible && axisY.m_bUserInteraction && axisY.IsPositionOver(mx, my))
                    {
                        yMouseOver = true;
                        break;
                    }
                }

                foreach (AxisY axisY in m_listYAxes ?? new())
                {
                    if (axisY.m_bVisible && axisY.m_bUserInteraction)
                    {
                        if (axisPanningEnabled && axisY.m_bPanningEnabled)
                        {
                            if ((!panning || !axisY.IsPositionOver(mx, my)) && !(!panning && yMouseOver))
                                continue;

                            PanAxis(up, axisY);
                            mibMouseOn.Item = axisY;

                            if (panning)
                                return true;
                        }
                        else if (axisZoomingEnabled && axisY.m_bZoomingEnabled)
                        {
                            if (zooming && axisY.IsPositionOver(mx, my) || !zooming && yMouseOver)
                            {
                                axisY.GetGraphSegmentTopAndHeight(out float graphSegmentTop, out float graphSegmentHeight);
                                double mouseValue = axisY.CoordToValue(my, graphSegmentTop, graphSegmentHeight);
                                ZoomAxis(up, axisY, my, mouseValue, graphSegmentTop, graphSegmentHeight);
                                mibMouseOn.Item = axisY;

                                // If mouse was over, return after the first axis zoomed, so that 
                                // as many as zooming / panning actions as there are axes won't be performed.
                                if (zooming)
                                    return true;
                            }
                        }
                    }
                }

                bool xMouseOver = false;
                foreach (AxisX axisX in m_listXAxes ?? new())
                {
                    if (axisX.m_bVisible && axisX.m_bUserInteraction && axisX.IsPositionOver(mx, my))
                    {
                        xMouseOver = true;
                        break;
                    }
                }

                foreach (AxisX axisX in m_listXAxes ?? new())
                {
                    if (axisX.m_bVisible && axisX.m_bUserInteraction)
                    {
                        if (axisPanningEnabled && axisX.m_bPanningEnabled)
                        {
                            if ((!panning || !axisX.IsPositionOver(mx, my)) && !(!panning && xMouseOver))
                                continue;

                            PanAxis(up, axisX);
                            mibMouseOn.Item = axisX;

                            if (panning)
                                return true;
                        }
                        else if (axisZoomingEnabled && axisX.m_bZoomingEnabled)
                        {
                            if (zooming && axisX.IsPositionOver(mx, my) || !zooming && xMouseOver)
                            {
                                ZoomAxis(up, axisX, mx);
                                mibMouseOn.Item = axisX;

                                if (zooming)
                                    return true;
                            }
                        }
                    }
                }
            }

            base.WheelScrolled(eventArguments, chart);

            global::ElvaRo.Common.InternalEnums.ModKeys modifierKeys = m_Chart.GetModifierKeys();
            SetZoomCursor(modifierKeys);
            bool aspectRatioLocked = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            bool shiftNotPlocked = m_zoomPanOptions.m_bShiftEnabled && (m_Chart.GetModifierKeys() & global::ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
            bool ctrlNotPlocked = m_zoomPanOptions.m_bCtrlEnabled && (m_Chart.GetModifierKeys() & global::ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;

            if (m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off &&
                m_Chart.m_activeScrollBar == null && eventArguments.Delta != 0)
            {
                bool zoomHorizontal = !aspectRatioLocked &&
                    (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal ||
                     m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                if (ctrlNotPlocked && !shiftNotPlocked)
                    zoomHorizontal = false;

                bool zoomVertical = !aspectRatioLocked &&
                    (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical ||
                     m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical);
                if (!ctrlNotPlocked && shiftNotPlocked)
                    zoomVertical = false;

                PointInt containerPoint = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(m_Chart.rjped, global::ElvaRo.Common.InternalEnums.RoundingType.Direct);

                if (aspectRatioLocked)
                {
                    zoomHorizontal = true;
                    zoomVertical = true;
                }

                bool pinchZoomingHappened = PinchZoomingInZoomPan();
                if (pinchZoomingHappened)
                {
                    if (eventArguments.Delta > 0)
                    {
                        double zoom = 1.0 + m_zoomPanOptions.m_dZoomFactor * eventArguments.Delta / 1000.0;
                        if (zoom > 8.0) 
                            zoom = 8.0;
                        DoZoomByFactor(containerPoint, zoom, zoomHorizontal, zoomVertical, false, true);

                        this.ZoomPanStateInternal = View2D.ZoomPanState.None;

                        return rjsev;
                    }
                    else if (eventArguments.Delta < 0)
                    {
                        double zoom = 1.0 - m_zoomPanOptions.m_dZoomFactor * (-eventArguments.Delta) / 1000.0;
                        if (zoom < 0.125)
                            zoom = 0.125;
                        DoZoomByFactor(containerPoint, zoom, zoomHorizontal, zoomVertical, false, true);

                        this.ZoomPanStateInternal = View2D.ZoomPanState.None;

                        return rjsev;
                    }
                }
            }

            return false;
        }

        private bool PinchZoomingInZoomPan()
        {
            foreach (AxisX ax in m_listXAxes ?? new())
            {
                if (ax.m_bZoomingEnabled)
                    return true;
            }
            foreach (AxisY ay in m_listYAxes ?? new())
            {
                if (ay.m_bZoomingEnabled)
                    return true;
            }

            return false;
        }
        #endregion
		
		#region PanAxis
		// ***********************************************
        // *                                             *
        // *                PanAxis                      *
        // *                                             *
        // ***********************************************
        // This doesn't really belong to this class, but has been moved here from AxisBase class
        // because only axes with reference to ViewXY can zoompan map.
        
        /// <summary>
        /// Used internally to pan an axis with mouse wheel.
        /// </summary>
        private void PanAxis(bool pDirection, AxisBase axis)
        {
            int directionSign = pDirection ? -1 : 1;
            if (axis is AxisXYBase axisXYBase && axisXYBase.m_bReversed)
                directionSign = -directionSign;

            if (axis.m_scaleType == ScaleType.Linear)
            {
                double rangespan = axis.m_dMaximum - axis.m_dMinimum;

                double previousMin = axis.m_dMinimum;
                double previousMax = axis.m_dMaximum;
                double min;
                double max;

                if (axis is AxisX axisX && axisX.HasEnabledScaleBreaks())
                {
                    int diff = directionSign * (m_Chart.rbixd - m_iMarginLeft - m_iMarginRight - 2) / 100;
                    min = axisX.CoordToValueWithBreaks(m_iMarginLeft + diff);
                    max = axisX.CoordToValueWithBreaks(m_Chart.rbixd - m_iMarginRight + diff);
                }
                else
                {
                    min = axis.m_dMinimum + directionSign * rangespan / 100.0;
                    max = min + rangespan;
                }

                axis.SetRange(min, max);
                axis.CheckAndRestoreAxisRangeOnPan(previousMin, previousMax);
            }
            else
            {
                double t = Math.Pow(axis.m_dLogBase, directionSign * 2.0);
                double min = axis.m_dMinimum * t;
                double max = axis.m_dMaximum * t;

                if (min < axis.m_dZeroLogClamp)
                {
                    axis.m_dMinimum = axis.m_dZeroLogClamp;
                    return;
                }

                if (double.IsInfinity(min) || double.IsInfinity(max))
                    return;

                double lastMin = axis.m_dMinimum;
                double lastMax = axis.m_dMaximum;
                axis.SetRange(min, max);
                axis.CheckAndRestoreAxisRangeOnPan(lastMin, lastMax);
            }
            return;
        }
        #endregion

        #region ZoomAxis
        // ***********************************************
        // *                                             *
        // *                ZoomAxis                     *
        // *                                             *
        // ***********************************************
        // This doesn't really belong to this class, but has been moved here from AxisBase class
        // because only axes with reference to ViewXY can zoompan map.

        /// <summary>
        /// Used internally to zoom an axis with mouse wheel.
        /// </summary>
        private void ZoomAxis(bool pDirection, AxisX axis, int pMouseCoord)
        {
            double mZoomFactor = m_zoomPanOptions.m_dZoomFactor;

            double mouseValue = 0;
            axis.CoordToValue(pMouseCoord, out mouseValue, true, false);

            if (axis.m_scaleType == ScaleType.Linear)
            {
                if (!double.IsNaN(mouseValue))
                {
                    int graphSegmentLength = m_Chart.rbixd - m_iMarginRight - m_iMarginLeft;
                    int graphSegmentDeltaLeft = pMouseCoord - m_iMarginLeft;
                    int graphSegmentDeltaRight = m_Chart.rbixd - m_iMarginRight - pMouseCoord;

                    if (axis.HasEnabledScaleBreaks())
                    {
                        double rangeTmp = pDirection 
                            ? (1.0 / mZoomFactor) * graphSegmentLength 
                            : mZoomFactor * graphSegmentLength;

                        int pixelsLeft = (int)(pMouseCoord - ((rangeTmp * graphSegmentDeltaLeft) / graphSegmentLength));
                        int pixelsRight = (int)(pMouseCoord + ((rangeTmp * graphSegmentDeltaRight) / graphSegmentLength));

                        axis.CoordToValue(pixelsLeft, out double min, true, false);
                        axis.CoordToValue(pixelsRight, out double max, true, false);

                        if (!double.IsNaN(min) && !double.IsNaN(max))
                        {
                            if (min < max)
                            { 
                                axis.SetRange(min, max);
                            }
                            else
                            { 
                                axis.SetRange(max, min);
                            }
                        }
                    }
                    else
                    {
                        double rangespan = axis.m_dMaximum - axis.m_dMinimum;
                        double rangeTmp = pDirection 
                            ? (1.0 / mZoomFactor) * rangespan 
                            : mZoomFactor * rangespan;                        
                        
                        if (!axis.m_bReversed)
                        { 
                            axis.SetRange(mouseValue - ((rangeTmp * graphSegmentDeltaLeft) / graphSegmentLength),
                                          mouseValue + ((rangeTmp * graphSegmentDeltaRight) / graphSegmentLength));
                        }
                        else
                        {
                            axis.SetRange(mouseValue - ((rangeTmp * graphSegmentDeltaRight) / graphSegmentLength),
                                          mouseValue + ((rangeTmp * graphSegmentDeltaLeft) / graphSegmentLength));
                        }
                    }
                }
            }
            else
            { // LOG
                if (!double.IsNaN(mouseValue))
                { 
                    int graphSegmentDeltaLeft = pMouseCoord - m_iMarginLeft;
                    int graphSegmentDeltaRight = m_Chart.rbixd - m_iMarginRight - pMouseCoord;

                    double zooma = (pDirection ? 1.0 / mZoomFactor : mZoomFactor);
                    double hajaL = zooma * graphSegmentDeltaLeft;
                    double hajaR = zooma * graphSegmentDeltaRight;

                    axis.CoordToValue(pMouseCoord - (int)hajaL, out double startValue, false, false);
                    axis.CoordToValue(pMouseCoord + (int)hajaR, out double endValue, false, false);

                    if (!axis.m_bReversed)
                        axis.SetRange(startValue, endValue);
                    else
                        axis.SetRange(endValue, startValue);
                }
            }
            return;
        }

        /// <summary>
        /// Used internally to zoom an axis with mouse wheel.
        /// </summary>
        private void ZoomAxis(bool pDirection, AxisY axis, float pMouseCoordY, double pMouseCoordZoomAxis, float graphSegmentTop, float graphSegmentHeight)
        {
            double mZoomFactor = m_zoomPanOptions.m_dZoomFactor;

            double l = pMouseCoordY - graphSegmentTop;            // mouse -> top of graph area
            double r = graphSegmentTop + graphSegmentHeight - pMouseCoordY; // bottom of graph area -> mouse

            if (axis.m_scaleType == ScaleType.Linear)
            { 
                double rangespan = axis.m_dMaximum - axis.m_dMinimum;
                double rangeTmp = pDirection 
                    ? (1.0 / mZoomFactor) * rangespan 
                    : mZoomFactor * rangespan;                        

                if (axis.m_bReversed == false)
                {
                    axis.SetRange(pMouseCoordZoomAxis - ((rangeTmp * r)) / graphSegmentHeight,
                                  pMouseCoordZoomAxis + ((rangeTmp * l)) / graphSegmentHeight);
                }
                else
                {
                    axis.SetRange(pMouseCoordZoomAxis - ((rangeTmp * l)) / graphSegmentHeight,
                                  pMouseCoordZoomAxis + ((rangeTmp * r)) / graphSegmentHeight);
                }
            }
            else //log scale
            { 
                var factor = pDirection ? 1.0 / mZoomFactor : mZoomFactor;
                double pMouseLog = factor * l;
                double pGraphSegmentLengthLog = factor * r;

                double min = axis.CoordToValue((float)(pMouseCoordY - pMouseLog), graphSegmentTop, graphSegmentHeight);
                double max = axis.CoordToValue((float)(pMouseCoordY + pGraphSegmentLengthLog), graphSegmentTop, graphSegmentHeight);

                if (axis.m_bReversed == false)
                { 
                    axis.SetRange(max, min);
                }
                else
                {
                    axis.SetRange(min, max);
                }
            }
            return;
        }
        #endregion

		#region MouseOverForMap
		// ***********************************************
        // *                                             *
        // *              MouseOverForMap                *
        // *                                             *
        // ***********************************************
        private bool MouseOverForMap(UserInteractiveDeviceEventArgs eventArguments)
        {
            if (m_Chart == null || m_map == null)
                return false;

            var map = m_map;
            MapItem previousMouseOverShape = map.m_mouseOverItem;
            map.m_mouseOverItem = null;
            Double2 p = m_Chart.rjped;
            int mx = (int)p.X;
            int my = (int)p.Y;

            if (map.m_bMouseInteraction == false)
                return false;

            if (mx < m_iMarginLeft || mx > m_Chart.rbixd - m_iMarginRight
                || my < m_iMarginTop || my > m_Chart.rbixc - m_iMarginBottom)
                return false;

            if (map.m_mapType != Map.MapType.Off && m_aaDrawMapAreas != null)
            {
                float x = mx;
                float y = my;

                for (int i = 0; i < m_aaDrawMapAreas.Length; i++)
                {
                    if (m_aaDrawMapAreas[i] != null || m_aaLines[i] != null)
                    {
                        if (m_aaLines[i] != null)
                        {
                            int cnt = m_aaLines[i].Length;

                            for (int j = 0; j < cnt; j++)
                            {
                                if (m_aaLines[i][j] != null)
                                {
                                    Line l = m_aaLines[i][j];

                                    if (l.rbmjj != null)
                                    {
                                        int nn = l.rbmjj.Length;

                                        for (int n = 0; n < nn; n++)
                                        {
                                            if (m_Chart.m_rd.IsMouseOverDrawData(l.rbmjj[n], x, y)
                                                && map.m_aLayers[i] != null)
                                            {
                                                map.m_mouseOverItem = l;
                                                map.m_iMouseOverMapItemLayer = i;
                                                map.m_mouseOverLayer = map.m_aLayers[i];

                                                bool fill = false;
                                                bool outline = false;

                                                switch (map.m_mouseOverLayer.m_layerType)
                                                {
                                                    case MapLayer.LayerType.Lake:
                                                        fill = map.m_lakeOptions.m_bFillVisible;
                                                        outline = map.m_lakeOptions.m_bShowLine;
                                                        break;
                                                    case MapLayer.LayerType.Land:
                                                        fill = map.m_landOptions.m_bFillVisible;
                                                        outline = map.m_landOptions.m_bShowLine;
                                                        break;
                                                    case MapLayer.LayerType.River:
                                                        outline = (map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
                                                        break;
                                                    case MapLayer.LayerType.Road:
                                                        outline = (map.m_mouseOverLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
                                                        break;
                                                    case MapLayer.LayerType.Other:
                                                        fill = map.m_otherOptions.m_bFillVisible;
                                                        outline = map.m_otherOptions.m_bShowLine;
                                                        break;
                                                }
                                                if (map.m_mouseOverLayer is RegionLayer)
                                                {
                                                    if ((map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        outline = true;
                                                }
                                                else if (map.m_mouseOverLayer is LineLayer)
                                                { 
                                                    if ((map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                        outline = true;
                                                }
                                                map.m_fillSet = fill;
                                                map.m_lineSet = outline;
                                                mibMouseOn.Item = l;
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (m_aaDrawMapAreas[i] != null)
                        {
                            int cnt = m_aaDrawMapAreas[i].Length;

                            for (int j = 0; j < cnt; j++)
                            {
                                if (m_aaDrawMapAreas[i][j] is Region region && region.DrawMinX <= x && x <= region.DrawMaxX && region.DrawMinY <= y && y <= region.DrawMaxY)
                                {
                                    if (region.rboxt != null)
                                    {
                                        for (int n = 0; n < region.rboxt.Length; n++)
                                        {
                                            RectangleRD r = region.rboxt[n];

                                            if (r.Left <= x && x <= r.Right && r.Top <= y && y <= r.Bottom)
                                            {
                                                if (m_Chart.m_rd.IsMouseOverDrawData(region.rboxr, x, y)
                                                    && map.m_aLayers[i] != null)
                                                {
                                                    map.m_mouseOverItem = region;
                                                    map.m_iMouseOverMapItemLayer = i;
                                                    map.m_mouseOverLayer = map.m_aLayers[i];

                                                    bool fill = false;
                                                    bool outline = false;

                                                    switch (map.m_mouseOverLayer.m_layerType)
                                                    {
                                                        case MapLayer.LayerType.Lake:
                                                            fill = map.m_lakeOptions.m_bFillVisible;
                                                            outline = map.m_lakeOptions.m_bShowLine;
                                                            break;
                                                        case MapLayer.LayerType.Land:
                                                            fill = map.m_landOptions.m_bFillVisible;
                                                            outline = map.m_landOptions.m_bShowLine;
                                                            break;
                                                        case MapLayer.LayerType.Other:
                                                            fill = map.m_otherOptions.m_bFillVisible;
                                                            outline = map.m_otherOptions.m_bShowLine;
                                                            break;
                                                    }
                                                    if (map.m_mouseOverLayer is RegionLayer)
                                                    {
                                                        if ((map.m_mouseOverLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                            outline = true;
                                                    }
                                                    else if (map.m_mouseOverLayer is LineLayer)
                                                    {
                                                        if ((map.m_mouseOverLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                                            outline = true;
                                                    }
                                                    map.m_fillSet = fill;
                                                    map.m_lineSet = outline;
                                                    mibMouseOn.Item = region;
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

            if (previousMouseOverShape != map.m_mouseOverItem)
            {
                mibMouseOn.Item = map.m_mouseOverItem;
                return true;
            }

            return false;
        }
		#endregion

        // Methods.
        #region NeedsRefreshOnDeviceEvent
        internal override bool NeedsRefreshOnDeviceEvent()
        {
            return ZoomPanStateInternal != View2D.ZoomPanState.None;
        }
		#endregion

        #region Pan
        // ***********************************************
        // *                                             *
        // *                Pan                          *
        // *                                             *
        // ***********************************************
        /// <summary>
        /// Pan the view.
        /// </summary>
        /// <remarks>
        /// <para>Positive deltaX pans the view left and positive deltaY pans the view up.</para>
        /// <para>Axes with <b>UserPanning</b> disabled are ignored.</para>
        /// </remarks>
        /// <param name="deltaX">Pan X amount in pixels.</param>
        /// <param name="deltaY">Pan Y amount in pixels.</param>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            // Don't do anything if the mouse has moved for less that one pixel.
            if (deltaX == 0 && deltaY == 0)
                return;

            List<AxisX> pAxesX = new List<AxisX>(1);
            List<AxisY> pAxesY = new List<AxisY>(1);

            // Store current axis ranges and move mouse with origin to (0,0).
            PanStart(pAxesX, pAxesY, false, 0, 0);

            ZoomPanStateInternal = View2D.ZoomPanState.Panning;

            UpdatePanStartAxisMinMax();

            ZoomPanStateInternal = View2D.ZoomPanState.Panning;

            // Set the axes according to the mouse movement.
            PanHelper(deltaX, deltaY, pAxesX, pAxesY, false);

            fireEvent_fireBeforePanning();

            // If the range of any axis was trimmed to match zooming limits the new ranges are not exactly
            // same as delta x and y tell.
            if (rjsew == false)
            {
                List<AxisX> pAxesXTemp = new List<AxisX>(pAxesX);
                List<AxisY> pAxesYTemp = new List<AxisY>(pAxesY);

                KeepInsideGraphCoordinates(pAxesXTemp, pAxesYTemp);
                ZoomPanStateInternal = View2D.ZoomPanState.Finishing;
                fireEvent_fireLayoutPanned();
            }

            ZoomPanStateInternal = View2D.ZoomPanState.None;
        }
        #endregion

        #region PanTouch
        // ***********************************************
        // *                                             *
        // *                PanTouch                     *
        // *                                             *
        // ***********************************************
        /// <summary>
        /// Pan the view by touch.
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void PanTouch( int x, int y, int deltaX, int deltaY,
		bool useMarginLimit, System.Collections.Generic.List<AxisX> pAxesX, 
		System.Collections.Generic.List<AxisY> pAxesY )
        {
            // Don't do anything if the mouse has moved for less that one pixel.
            if (deltaX == 0 && deltaY == 0)
                return;

            if (!IsPositionOverGraphArea((int)(x / m_Chart.rbjaj)
                , (int)(y / m_Chart.rbjaj)))
            {
                return;
            }

            ZoomPanStateInternal = View2D.ZoomPanState.Panning;

            ZoomPanStateInternal = View2D.ZoomPanState.Panning;

            // Set the axes according to the mouse movement.
            PanHelper(deltaX, deltaY, pAxesX, pAxesY, true);

            fireEvent_fireBeforePanning();

            // If the range of any axis was trimmed to match zooming limits the new ranges are not exactly
            // same as delta x and y tell.
            if (rjsew == false)
            {
                List<AxisX> pAxesXTemp = new List<AxisX>(pAxesX);
                List<AxisY> pAxesYTemp = new List<AxisY>(pAxesY);

                KeepInsideGraphCoordinates(pAxesXTemp, pAxesYTemp);
                ZoomPanStateInternal = View2D.ZoomPanState.Finishing;
                fireEvent_fireLayoutPanned();
            }
            
            ZoomPanStateInternal = View2D.ZoomPanState.None;
        }
        #endregion


        #region PanStart
        // ***********************************************
        // *                                             *
        // *                PanStart                     *
        // *                                             *
        // ***********************************************
        /// <summary>
        /// Store current axis ranges and move mouse with origin to (0,0).
        /// </summary>
        internal void PanStart(System.Collections.Generic.List<AxisX> pAxesX, 
			System.Collections.Generic.List<AxisY> pAxesY, 
			bool useMarginLimit = false, 
			int mouseLimitWidth = 0, 
			int mouseLimitHeight = 0)
        {
            if (useMarginLimit)
            {
                StartPanning(mouseLimitWidth, mouseLimitHeight, useMarginLimit);
            }

            if (m_zoomedXAxis == null && m_zoomedYAxis == null)
            {
                foreach (AxisX axisX in m_listXAxes ?? new())
                {
                    if (useMarginLimit)
                    {
                         axisX.m_dPanStartMin = axisX.m_dMinimum;
                         axisX.m_dPanStartMax = axisX.m_dMaximum;
                         axisX.m_dBeforePanMin = axisX.m_dMinimum;
                         axisX.m_dBeforePanMax = axisX.m_dMaximum;
                         axisX.m_iMouseDownX = mouseLimitWidth;
                         axisX.m_iMouseDownY = mouseLimitHeight;
                    }

                    if (axisX.m_bPanningEnabled == true)
                    {
                        pAxesX.Add(axisX);
                    }
                }
                foreach (AxisY axisY in m_listYAxes ?? new())
                {
                    if (useMarginLimit)
                    {
                         axisY.m_dPanStartMin = axisY.m_dMinimum;
                         axisY.m_dPanStartMax = axisY.m_dMaximum;
                         axisY.m_dBeforePanMin = axisY.m_dMinimum;
                         axisY.m_dBeforePanMax = axisY.m_dMaximum;
                         axisY.m_iMouseDownX = mouseLimitWidth;
                         axisY.m_iMouseDownY = mouseLimitHeight;
                    }

                    if (axisY.m_bPanningEnabled == true)
                    {
                        pAxesY.Add(axisY);
                    }
                }
            }
            else
            {
                if (m_zoomedXAxis != null)
                {
                    if (useMarginLimit)
                    {
                         m_zoomedXAxis.m_dPanStartMin = m_zoomedXAxis.m_dMinimum;
                         m_zoomedXAxis.m_dPanStartMax = m_zoomedXAxis.m_dMaximum;
                         m_zoomedXAxis.m_iMouseDownX = mouseLimitWidth;
                         m_zoomedXAxis.m_iMouseDownY = mouseLimitHeight;
                    }
                    pAxesX.Add(m_zoomedXAxis);
                }
                if (m_zoomedYAxis != null)
                {
                    if (useMarginLimit)
                    {
                         m_zoomedYAxis.m_dPanStartMin = m_zoomedYAxis.m_dMinimum;
                         m_zoomedYAxis.m_dPanStartMax = m_zoomedYAxis.m_dMaximum;
                         m_zoomedYAxis.m_iMouseDownX = mouseLimitWidth;
                         m_zoomedYAxis.m_iMouseDownY = mouseLimitHeight;
                    }
                    pAxesY.Add(m_zoomedYAxis);
                }
            }
        }
        #endregion
    }
}
