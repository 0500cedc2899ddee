/*
 * Routes keyboard and pointing-device input in the XY view to the chart elements it affects.
 * DeviceButtonClicked tests elements in a fixed priority order: the object already under the
 * device, the main title, scroll bars, legend boxes, annotations, titles, axis titles and units,
 * cursors, event markers, axes, series, cursors behind series, annotations behind axes, and map
 * items. It stops at the first element that leaves the Idle interaction state and records that
 * element in m_mousedObject.Item, which KeyStateChanged also reads to decide whether modifier keys
 * may change the cursor. GetAll2DSeries supplies the flat series list that legend-box checkbox and
 * title hit tests walk, and UpdateZoomKeyCursor and SetPanningCursor map m_zoomPanOptions onto
 * cursor shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections;


using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.Common.InternalExtensions;
using System.Windows.Input;
using ElvaRo.WPF.BindableCharting;
using System.Windows.Forms;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.EventMarkers;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// XY graph view
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Builds a new list on every call, so callers can change it without touching the view's
        /// own collections. It concatenates the per-type series lists in the fixed order below, and
        /// a null list adds nothing. The order matters because the legend-box hit test walks this
        /// list and the first series that handles a click wins. For example, two point-line series
        /// and one bar series give a three-item list with both point-line series ahead of the bar
        /// series.
        /// </summary>
        [Description("Gets all series")]
        public IList<SeriesBaseXY> GetAll2DSeries()
        {
            var list = new List<SeriesBaseXY>();

            // The index and count are reused by every block below. Each block reads its own list's
            // count first, so an empty or null list skips its loop.
            int i;
            int iCount;

            // FreeformPointLineSeries
            iCount = (m_listFreeformPointLineSeries != null) ? m_listFreeformPointLineSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listFreeformPointLineSeries[i]);
            }

            // PointLineSeries
            iCount = (m_listPointLineSeries != null) ? m_listPointLineSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listPointLineSeries[i]);
            }

            // SampleDataSeries
            iCount = (m_listSampleDataSeries != null) ? m_listSampleDataSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listSampleDataSeries[i]);
            }

            // LineCollections
            iCount = (m_listLineCollections != null) ? m_listLineCollections.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listLineCollections[i]);
            }

            // ConstantLines
            iCount = (m_listConstantLineSeries != null) ? m_listConstantLineSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listConstantLineSeries[i]);
            }

            // BarSeries
            iCount = (m_listBarSeries != null) ? m_listBarSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listBarSeries[i]);
            }

            // Bands
            iCount = (m_listBands != null) ? m_listBands.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listBands[i]);
            }

            // StockStickSeries
            iCount = (m_listStockStickSeries != null) ? m_listStockStickSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listStockStickSeries[i]);
            }

            // HighLowSeries
            iCount = (m_listHighLowSeries != null) ? m_listHighLowSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listHighLowSeries[i]);
            }

            // AreaSeries
            iCount = (m_listAreaSeries != null) ? m_listAreaSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listAreaSeries[i]);
            }

            // IntensityGridSeries
            iCount = (m_listIntensityGridSeries != null) ? m_listIntensityGridSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listIntensityGridSeries[i]);
            }

            // IntensityMeshSeries
            iCount = (m_listIntensityMeshSeries != null) ? m_listIntensityMeshSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listIntensityMeshSeries[i]);
            }

            // PolygonSeries
            iCount = (m_listPolygonSeries != null) ? m_listPolygonSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listPolygonSeries[i]);
            }

            // SampleDataBlockSeries
            iCount = (m_listSampleDataBlockSeries != null) ? m_listSampleDataBlockSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listSampleDataBlockSeries[i]);
            }

            // LiteLineSeries
            iCount = (m_listLiteLineSeries != null) ? m_listLiteLineSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listLiteLineSeries[i]);
            }

            // LiteFreeformLineSeries
            iCount = (m_listLiteFreeformLineSeries != null) ? m_listLiteFreeformLineSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listLiteFreeformLineSeries[i]);
            }

            // DigitalLineSeries
            iCount = (m_listDigitalLineSeries != null) ? m_listDigitalLineSeries.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listDigitalLineSeries[i]);
            }

            // ImageLayers
            iCount = (m_listImageLayers != null) ? m_listImageLayers.Count : 0;
            for (i = 0; i < iCount; i++)
            {
                list.Add(m_listImageLayers[i]);
            }

            return list;
        }

        /// <summary>
        /// Keeps only the non-null series whose m_iLegendBoxIndex equals legendBox, in the same
        /// order GetAll2DSeries produces. An index that no series uses gives an empty list, not
        /// null.
        /// </summary>
        internal IList<SeriesBaseXY> GetAll2DSeries(int legendBox)
        {
            List<SeriesBaseXY> seriesList = new List<SeriesBaseXY>();

            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null && series.m_iLegendBoxIndex == legendBox)
                {
                    seriesList.Add(series);
                }
            }

            return seriesList;
        }
        #region ZoomPan

        /// <summary>
        /// Chooses a zoom cursor from the held modifier keys. When the aspect ratio is locked
        /// (anything other than Off), zooming along a single axis is not offered, so neither Shift
        /// nor Ctrl sets a zoom cursor. Example: aspect ratio Off, both keys enabled in the
        /// options, Shift and Ctrl held gives ZoomXY and returns true. With only Shift held but
        /// Shift disabled, the method falls through to the reset branch.
        /// </summary>
        internal bool UpdateZoomKeyCursor(ModKeys modifierKeys)
        {
            bool bXY = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            bool bAllowZoomX = !bXY && m_zoomPanOptions.m_bShiftEnabled && ((modifierKeys & ModKeys.Shift) != 0);
            bool bAllowZoomY = !bXY && m_zoomPanOptions.m_bCtrlEnabled && ((modifierKeys & ModKeys.Control) != 0);

            bool bPriority = false;

            if (bAllowZoomX && bAllowZoomY)
            { SetChartCursor(MouseCursors.ZoomXY); bPriority = true; }
            else if (bAllowZoomX)
            { SetChartCursor(MouseCursors.ZoomX); bPriority = true; }
            else if (bAllowZoomY)
            { SetChartCursor(MouseCursors.ZoomY); bPriority = true; }
            // This is to reset the cursor, will not work if ZoomXY is set through other means
            else if (InternalExtensions.IsValidRef(m_chart, false))
            {
                // Only the three zoom cursors that this method sets are reset to Default. A pan
                // cursor or any other cursor is left as it is.
                if (m_chart.Cursor == MouseCursors.ZoomX ||
                    m_chart.Cursor == MouseCursors.ZoomY ||
                    m_chart.Cursor == MouseCursors.ZoomXY)
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }

            // Returns true when a key-driven zoom cursor was just set or a zoom drag is already in
            // progress. Either way, zooming has priority over other cursor choices.
            return (bPriority || ZoomPanState == ZoomPanState2D.Zooming);
        }

        /// <summary>
        /// Picks the pan cursor that matches the allowed pan direction. Any other direction value
        /// leaves the cursor unchanged. The return value reports only whether a pan is currently in
        /// progress, not whether a cursor was set.
        /// </summary>
        internal bool SetPanningCursor(ModKeys keys)
        {
            if (m_zoomPanOptions.m_panDirection == PanDirection.Both) { SetChartCursor(MouseCursors.Pan); }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal) { SetChartCursor(MouseCursors.PanX); }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Vertical) { SetChartCursor(MouseCursors.PanY); }

            return (ZoomPanState == ZoomPanState2D.Panning);
        }

        #endregion

        #region KeyInputListening

        /// <summary>
        /// Reacts to keys only when the view has an owner and no element is under the device, so a
        /// hovered element keeps its own cursor. The zoom cursor is refreshed only on key Up or
        /// Press events, and only if some mouse button or the wheel is set to zoom.
        /// </summary>
        internal void KeyStateChanged(
            CommonKey keyCode,
            ModKeys modifiers,
            KeyEventType eventType)
        {
            if (m_owner == null) { return; }

            // Zoom counts as enabled if any one of the three mouse buttons is set to the Zoom
            // action.
            bool bZoomEnabled = m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
                m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
                m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

            if (m_mousedObject.Item == null)
            {
                if (eventType == KeyEventType.Up ||
                    eventType == KeyEventType.Press)
                {
                    if (bZoomEnabled || m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off)
                    {
                        UpdateZoomKeyCursor(modifiers);
                    }
                }
            }
        }

        #endregion

        #region Device Interaction

        /// <summary>
        /// Tests whether a client-area point lies inside the plot area, with bounds inclusive on
        /// all sides. Example: a client size of 800×600 with margins left 50, right 20, top 30 and
        /// bottom 40 accepts x from 50 to 780 and y from 30 to 560, so (780, 560) counts as inside.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (m_chart == null) { return false; }
            return
                coord.X >= m_iMarginLeft &&
                coord.Y >= m_iMarginTop &&
                coord.X <= m_chart.m_iClientSizeW - m_iMarginRight &&
                coord.Y <= m_chart.m_iClientSizeH - m_iMarginBottom;
        }

        /// <summary>
        /// Dispatches a button event to chart elements in priority order. It returns true as soon
        /// as an element takes the event or a redraw is requested, and false when nothing under the
        /// device responded.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_chart == null) { return false; }
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            bool bRedraw = false;
            // Holds the negation of m_bUserInteractiveDeviceIsOverGraph. This value is passed as
            // the last argument to most element handlers below.
            bool bPrimaryButtonDown = (!m_bUserInteractiveDeviceIsOverGraph);

            // The device position is truncated to whole pixels for the legend-box rectangle tests.
            // For example, 120.7 becomes 120.
            Double2 coord = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int iX = (int)coord.X;
            int iY = (int)coord.Y;

            // The element that already holds the device gets the first chance. If it stays
            // non-Idle, for example during a drag, it keeps the event and nothing else is tested.
            if (m_mousedObject.Item != null)
            {
                UserInteractiveObject uiObject = (m_mousedObject.Item as UserInteractiveObject);
                if (uiObject != null)
                {
                    uiObject.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                    if (uiObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            #region MainTitle

            // The main title is considered only when it is visible and user interaction is on for
            // it. If it becomes non-Idle, it becomes the moused object and the event ends here.
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bPrimaryButtonDown);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {

                    m_mousedObject.Item = (m_chart.m_title);
                    return true;
                }
            }
            #endregion
            //scrollbars
            bool bScrollBarMouseEventHandled = HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bPrimaryButtonDown);
            // The compound OR still calls the vertical scroll-bar handler when the horizontal one
            // already handled the event. Both scroll-bar sets therefore see every event.
            bScrollBarMouseEventHandled |= HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bPrimaryButtonDown);

            if (bScrollBarMouseEventHandled)
            {
                return true;
            }

            //Legendboxes
            if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // Walks the legend boxes from last to first, so a box later in the list is tried
                // before earlier ones where they overlap.
                for (int iIndex = m_listLegendBoxes.Count - 1; 0 <= iIndex; iIndex--)
                {
                    LegendBoxXY legendbox = m_listLegendBoxes[iIndex];

                    if (iX >= legendbox.m_borderRect.X && iX <= legendbox.m_borderRect.Right &&
                        iY >= legendbox.m_borderRect.Y && iY <= legendbox.m_borderRect.Bottom)
                    {
                        // The series list is built only when the point falls inside this box's
                        // border rectangle, inclusive of its edges.
                        IList<SeriesBaseXY> allSeries = GetAll2DSeries();

                        // Both legend-box fields are cleared before the series handlers run, so a
                        // handler starts from null rather than from an earlier event's value.
                        legendbox.m_seriesVisibleStateChanged = null;
                        legendbox.m_seriesTitleMouseStateChanged = null;
                        // With checkboxes shown, each series tests both its checkbox and its
                        // title. Without checkboxes, title text is tested only when
                        // m_bMoveFromSeriesTitle is off. The first series that reports handling
                        // ends the event.
                        if (legendbox.m_bShowCheckboxes)
                        {
                            foreach (SeriesBaseXY series in allSeries)
                            {
                                if (series.HandleButtonDownOrClickCheckBoxAndTitle(iX, iY, legendbox, this))
                                {
                                    return true;
                                }
                            }
                        }
                        else if (!legendbox.m_bMoveFromSeriesTitle)
                        {
                            foreach (SeriesBaseXY series in allSeries)
                            {
                                if (series.HandleButtonDownOrClickTitleText(iX, iY, legendbox, this))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    // The legend box's own scroll bars are tested even when the point is outside
                    // the border rectangle, because this call sits outside the rectangle check.
                    if (HandleDeviceButtonClickedOnLegendBoxScrollBars(legendbox, eventArguments, eventType, bPrimaryButtonDown))
                    {
                        return true;
                    }

                    //interaction with the legendbox itself
                    legendbox.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bPrimaryButtonDown);
                    // If the box itself responds, for example by starting a drag, it becomes the
                    // moused object and stops all later tests.
                    if (legendbox.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = (legendbox);
                        return true;
                    }

                }
            }

            int annotationsCount = m_chart.m_listDrawedAnnotations.Count;
            // Topmost annotations, meaning neither behind nor rendered behind axes, receive the
            // event only while no zoom is in progress. Their resulting state is not checked here,
            // so processing continues.
            if (ZoomPanState != ZoomPanState2D.Zooming && annotationsCount > 0)
            {
                for (int iIndex = annotationsCount - 1; 0 <= iIndex; iIndex--)
                {
                    AnnotationXY annotation = m_chart.m_listDrawedAnnotations[iIndex];
                    if (annotation.m_bVisible && !annotation.m_bBehind && !annotation.m_bRenderBehindAxes)
                    {
                        annotation.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, false);
                    }
                }
            }

            //annotation inside Map
            if (ZoomPanState != ZoomPanState2D.Zooming && m_chart.m_annotationMapPowered != null)
            {
                // The map-powered annotation gets interaction switched on only for this call. If
                // it leaves Idle, the click goes to the chart's map handler.
                AnnotationXY annotation = m_chart.m_annotationMapPowered;
                annotation.m_bUserInteraction = true;
                annotation.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bPrimaryButtonDown);
                if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_chart.m_annotationMapPowered_MouseClick(annotation, eventArguments);
                }
                // Interaction, selection and selected state are reset afterwards, so this
                // annotation never stays selected or interactive between events.
                annotation.m_bUserInteraction = false;
                annotation.m_bSelected = false;
                annotation.m_eSelectedState = AnnotationBase.SelectedState.Idle;
            }

            //trend titles
            int count = m_listSeriesTitles.Count;
            // Series titles are tried from last to first. The first whose related title leaves
            // Idle becomes the moused object and ends the event.
            if (count > 0)
            {
                for (int iIndex = count - 1; 0 <= iIndex; iIndex--)
                {
                    if (m_listSeriesTitles[iIndex].m_titleRelated != null)
                    {
                        TitleBase title = m_listSeriesTitles[iIndex].m_titleRelated as TitleBase;
                        title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = (title);
                            return true;
                        }
                    }
                }
            }

            //#Polygon titles
            int polygonTitlesCount = m_listPolygonSeriesTitles.Count;
            // Polygon series titles follow the same last-to-first, first-responder-wins pattern as
            // series titles.
            if (polygonTitlesCount > 0)
            {
                for (int iIndex = polygonTitlesCount - 1; 0 <= iIndex; iIndex--)
                {
                    if (m_listPolygonSeriesTitles[iIndex].m_titleRelated != null)
                    {
                        TitleBase title = m_listPolygonSeriesTitles[iIndex].m_titleRelated as TitleBase;
                        title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = (title);
                            return true;
                        }
                    }
                }
            }

            //bandtitles
            int count2 = m_listBandTitles.Count;
            // Band titles follow the same pattern, after series and polygon titles.
            if (count2 > 0)
            {
                for (int i = count2 - 1; 0 <= i; i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        TitleBase title = m_listBandTitles[i].m_titleRelated as TitleBase;
                        title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                        if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = (title);
                            return true;
                        }
                    }
                }
            }


            // The Y-axis count is 0 for a null list, which skips both Y loops. Y-axis titles are
            // tried before Y-axis units, and both before any X-axis title.
            int YLifeCheck = (m_listYAxes != null) ? m_listYAxes.Count : 0;
            // YAxis Title
            for (int i = YLifeCheck - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
                {
                    if (m_listYAxes[i].m_title != null)
                    {
                        TitleBase title = m_listYAxes[i].m_title;

                        if (title.m_bVisible && title.m_bUserInteraction)
                        {
                            title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                            if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = (title);
                                return true;
                            }
                        }
                    }
                }
            }

            // YAxis Units
            for (int i = YLifeCheck - 1; i >= 0; i--)
            {
                // Y-axis units are tested only on visible axes, and only when the units title is
                // itself visible and has user interaction enabled.
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible)
                {
                    if (m_listYAxes[i].m_units != null)
                    {
                        TitleBase title = m_listYAxes[i].m_units;

                        if (title.m_bVisible && title.m_bUserInteraction)
                        {
                            title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                            if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = (title);
                                return true;
                            }
                        }
                    }
                }
            }

            int XLifeCheck = (m_listXAxes != null) ? m_listXAxes.Count : 0;

            // The X-axis titles and units loops mirror the Y-axis ones and run only when at least
            // one X axis exists.
            if (XLifeCheck > 0)
            {
                // XAxis Title
                for (int i = XLifeCheck - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
                    {
                        if (m_listXAxes[i].m_title != null)
                        {
                            TitleBase title = m_listXAxes[i].m_title;

                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                                if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                                {
                                    m_mousedObject.Item = (title);
                                    return true;
                                }
                            }
                        }
                    }
                }

                // XAxis Units
                for (int i = XLifeCheck - 1; i >= 0; i--)
                {
                    // X-axis units are tried last among the axis labels.
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible)
                    {
                        if (m_listXAxes[i].m_units != null)
                        {
                            TitleBase title = m_listXAxes[i].m_units;

                            if (title.m_bVisible && title.m_bUserInteraction)
                            {
                                title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                                if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                                {
                                    m_mousedObject.Item = (title);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }



            //#Annotation inside axis title
            for (int iIndex = annotationsCount - 1; 0 <= iIndex; iIndex--)
            {
                // Reuses the annotation count read earlier in this call.
                AnnotationXY annotation = m_chart.m_listDrawedAnnotations[iIndex];
                // The exclusive OR selects annotations with exactly one of m_bBehind and
                // m_bRenderBehindAxes set. For example, behind = true and renderBehindAxes = false
                // is tested here. Both false was handled earlier as topmost, and both true is
                // handled after the series.
                if (annotation.m_bVisible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes)
                {
                    annotation.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                    if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = (annotation);

                        // Selecting this annotation deselects every other selected annotation in
                        // m_listAnnotations and frees its draw data. ChildPropertyChanged is
                        // raised once, and only if at least one other annotation changed.
                        if (annotation.m_bSelected)
                        {
                            bool bRecalcUI = false;
                            foreach (AnnotationXY otherAnnotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
                            {
                                if (otherAnnotation != annotation && otherAnnotation.m_bSelected)
                                {
                                    otherAnnotation.m_bSelected = false;
                                    otherAnnotation.FreeDrawData(FreeDrawDataReason.MouseEvent);
                                    bRecalcUI = true;
                                }
                            }
                            if (bRecalcUI)
                            {
                                ChildPropertyChanged(this, this, 0, "");
                            }
                        }
                        return true;
                    }
                }
            }

            //#Cursors above series
            int iLineCursorCount = (m_listCursors != null) ? m_listCursors.Count : 0;

            // Tracks a cursor that is being dragged, so a drag can survive another element
            // claiming the moused slot.
            LineSeriesCursor draggedCursor = null;

            // Cursors in front of the series are visited in list order. A cursor already in Drag
            // state before the call is remembered first. m_mousedObject.Item ends up as the last
            // non-Idle cursor, and the method does not return until the event markers have also
            // been processed.
            for (int iIndex = 0; iIndex < iLineCursorCount; iIndex++)
            {
                LineSeriesCursor lineCursor = m_listCursors[iIndex];

                if (!lineCursor.m_bBehind)
                {
                    if (lineCursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        draggedCursor = lineCursor;
                    }

                    lineCursor.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                    if (lineCursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = (lineCursor);

                        if (draggedCursor == null)
                        {
                            draggedCursor = lineCursor;
                        }

                        bRedraw = true;
                    }
                }
            }

            // A dragged cursor that did not end up as the moused object is kept as
            // m_prevMousedObject.
            if (draggedCursor != null &&
                draggedCursor != m_mousedObject.Item)
            {
                m_prevMousedObject = draggedCursor;
            }

            // The hit-test series list is fetched once and reused by the series event markers and
            // the series handler.
            List<SeriesBaseXY> hitTestSeries = GetHitTestSeries();

            //#ChartEventMarkers
            int chartEventMarkerCount = (m_listChartEventMarkers != null) ? m_listChartEventMarkers.Count : 0;
            // Chart event markers are tried from last to first. Their handler's return value adds
            // to the redraw flag.
            for (int i = chartEventMarkerCount - 1; i >= 0; i--)
            {
                ChartEventMarker marker = m_listChartEventMarkers[i];

                bRedraw |= marker.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                if (marker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    // If marker or label is mouseOver
                    if (!marker.m_bMouseOver)
                    {
                        // If label is mouseOver then marker label is handled instead.
                        SetInteractiveObjectToIdle(marker);
                    }
                    else
                    {
                        // If a dragged cursor is also under the device, the cursor wins. The
                        // marker is set back to Idle and the event ends.
                        if (draggedCursor != null && draggedCursor.m_bMouseOver)
                        {
                            m_mousedObject.Item = (draggedCursor);
                            SetInteractiveObjectToIdle(marker);
                            return true;
                        }
                        else
                        {
                            m_mousedObject.Item = marker;
                        }
                    }

                    // Any chart event marker that leaves Idle ends the event, whether the marker
                    // itself or the cursor took the moused slot.
                    return true;
                }
                else
                {
                    // The marker's label is tried only when the marker stayed Idle and the label
                    // is visible. A responding label requests a redraw but does not end the loop.
                    if (marker.m_label != null && marker.m_label.m_bVisible)
                    {
                        marker.m_label.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                        if (marker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            if (!marker.m_label.m_bMouseOver)
                            {
                                SetInteractiveObjectToIdle(marker.m_label);
                            }
                            else
                            {
                                m_mousedObject.Item = (marker.m_label);
                                bRedraw = true;
                            }
                        }
                    }
                }

            }

            // Each series type that carries event markers supplies its list. Series of any other
            // type have no markers and are skipped.
            foreach (SeriesBaseXY series in hitTestSeries)
            {
                IList<SeriesEventMarker> seriesEventMarkers = null;
                if (series is BlockSeriesBase)
                {
                    seriesEventMarkers = (series as BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (series is PointLineSeriesBase)
                {
                    seriesEventMarkers = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (series is StockSeries)
                {
                    seriesEventMarkers = (series as StockSeries).m_listSeriesEventMarkers;
                }
                else if (series is HighLowSeriesBase)
                {
                    seriesEventMarkers = (series as HighLowSeriesBase).m_listSeriesEventMarkers;
                }
                if (seriesEventMarkers != null)
                {
                    for (int i = seriesEventMarkers.Count - 1; 0 <= i; i--)
                    {
                        SeriesEventMarker seriesEventMarker = seriesEventMarkers[i];
                        if (seriesEventMarker.m_bVisible)
                        {
                            // Unlike chart event markers, a responding series event marker does
                            // not end the event unless a dragged cursor wins. Later markers can
                            // therefore overwrite m_mousedObject.Item.
                            seriesEventMarker.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                            if (seriesEventMarker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                // If marker or label is mouseOver
                                if (!seriesEventMarker.m_bMouseOver)
                                {
                                    // If label is mouseOver then marker label is handled instead.
                                    SetInteractiveObjectToIdle(seriesEventMarker);
                                }
                                else
                                {
                                    if (draggedCursor != null && draggedCursor.m_bMouseOver)
                                    {
                                        m_mousedObject.Item = (draggedCursor);
                                        SetInteractiveObjectToIdle(seriesEventMarker);
                                        return true;
                                    }
                                    else
                                    {
                                        m_mousedObject.Item = seriesEventMarker;
                                    }
                                }
                                bRedraw = true;
                            }
                            else if (seriesEventMarker.m_label != null && seriesEventMarker.m_label.m_bVisible)
                            {
                                seriesEventMarker.m_label.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                                if (seriesEventMarker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                                {
                                    if (!seriesEventMarker.m_label.m_bMouseOver)
                                    {
                                        SetInteractiveObjectToIdle(seriesEventMarker.m_label);
                                    }
                                    else
                                    {
                                        m_mousedObject.Item = (seriesEventMarker.m_label);
                                        bRedraw = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Any redraw requested by a front cursor, chart marker label or series event marker
            // ends the event before the axes and series are tested.
            if (bRedraw)
            {
                return true;
            }

            #region Axis interaction
            // Y axes are placed before X axes. Every visible axis is visited, so when several
            // overlap the point, the last one becomes the moused object. The capacity of 20 is
            // only an initial size.
            List<AxisXYBase> axes = new List<AxisXYBase>(20);
            axes.AddRange(m_listYAxes);
            axes.AddRange(m_listXAxes);

            for (int i = 0; i < axes.Count; i++)
            {
                AxisXYBase axis = axes[i];
                if (axis != null && axis.m_bVisible)
                {
                    axis.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bPrimaryButtonDown);

                    if (axis.m_eOverlapState != AxisXYBase.OverlapState.NotOver)
                    {
                        bRedraw = true;
                        m_mousedObject.Item = (axis);
                    }
                }
            }

            #endregion

            // Bands and polygons are to be checked by the series handler only when no axis or
            // earlier element claimed the device. The flag is passed by reference, so the handler
            // can change it.
            bool shouldCheckBandsAndPolygons = (m_mousedObject.Item == null);

            // Series
            bRedraw |= HandleSeriesBaseMouseEventClicksAndUp(
                eventArguments,
                eventType,
                bPrimaryButtonDown,
                ref shouldCheckBandsAndPolygons,
                hitTestSeries);

            // A series hit or an axis overlap ends the event here, so cursors behind the series
            // are not tested.
            if (bRedraw)
            {
                return true;
            }

            //#Cursors behind series
            for (int iIndex = 0; iIndex < iLineCursorCount; iIndex++)
            {
                // Cursors marked as behind are handled like the front cursors, but only after the
                // series have had the chance to take the event.
                LineSeriesCursor lineCursor = m_listCursors[iIndex];

                if (lineCursor.m_bBehind)
                {
                    if (lineCursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        draggedCursor = lineCursor;
                    }

                    lineCursor.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                    if (lineCursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = (lineCursor);

                        if (draggedCursor == null)
                        {
                            draggedCursor = lineCursor;
                        }

                        bRedraw = true;
                    }
                }
            }

            // As with the front cursors, a dragged cursor that lost the moused slot is kept as
            // m_prevMousedObject.
            if (draggedCursor != null && draggedCursor != m_mousedObject.Item)
            {
                m_prevMousedObject = draggedCursor;
            }

            if (bRedraw)
            {
                return true;
            }

            // The annotation count is read again before testing annotations with both m_bBehind
            // and m_bRenderBehindAxes set, which are the lowest-priority annotations.
            annotationsCount = m_chart.m_listDrawedAnnotations.Count;
            for (int iIndex = annotationsCount - 1; 0 <= iIndex; iIndex--)
            {
                AnnotationXY annotation = m_chart.m_listDrawedAnnotations[iIndex];
                if (annotation.m_bVisible && annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                {
                    annotation.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bPrimaryButtonDown);

                    if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = (annotation);

                        // Selecting this annotation applies the same single-selection rule used
                        // for the mixed-flag annotations above.
                        if (annotation.m_bSelected)
                        {
                            bool bRecalcUI = false;
                            foreach (AnnotationXY otherAnnotation in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
                            {
                                if (otherAnnotation != annotation && otherAnnotation.m_bSelected)
                                {
                                    otherAnnotation.m_bSelected = false;
                                    otherAnnotation.FreeDrawData(FreeDrawDataReason.MouseEvent);
                                    bRecalcUI = true;
                                }
                            }
                            if (bRecalcUI)
                            {
                                ChildPropertyChanged(this, this, 0, "");
                            }
                        }
                        return true;
                    }
                }
            }

            // Nothing claimed the event, so the item under the device is looked up. A map item
            // under it is sent a mouse-down only while the primary button is pressed.
            GetItemUnderMouse(eventArguments);

            if (m_map != null && m_map.m_mouseOverMapItem != null &&
                eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
            {
                m_map.OnMouseDownOnMapItem(m_map.m_mouseOverMapItem, m_map.m_iMouseOverMapItemLayer);
            }

            // Reaching this point means no element consumed the event.
            return false;
        }

        #endregion

    }
}
