// Out of the build: first-commit members of ViewXY.4.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// Sets series to idle and makes the given band the user interacted object.
        /// </summary>
        /// <param name="seriesList"></param>
        /// <param name="bandToBeSelected"></param>
        /// <param name="seriesToBeSelected"></param>
        /// <param name="SelectedStateForSeries"></param>
        private void SetUserInteractiveSeriesToIdle(List<SeriesBaseXY> seriesList, Band bandToBeSelected, SeriesBaseXY seriesToBeSelected, UserInteractiveObject.InteractionState SelectedStateForSeries)
        {
            // The band becomes the interacted object when nothing is interacted with yet, or when
            // the band is resizing or selected. In the second and third cases bandToBeSelected
            // must be non-null.
            if (m_userInteraction.m_UserInteractedObject == null ||
                bandToBeSelected.m_eInteractionState == UserInteractiveObject.InteractionState.Resize ||
                bandToBeSelected.bBandSelected)
            {
                if (m_userInteraction.m_UserInteractedObject != bandToBeSelected)
                {
                    // A previously interacted series is added to seriesList, which belongs to the
                    // caller, so the loop below idles it too.
                    if (m_userInteraction.m_UserInteractedObject is SeriesBaseXY && !seriesList.Contains(m_userInteraction.m_UserInteractedObject as SeriesBaseXY))
                        seriesList.Add(m_userInteraction.m_UserInteractedObject as SeriesBaseXY);
                }
                m_userInteraction.m_UserInteractedObject = bandToBeSelected;
            }

            foreach (SeriesBaseXY series in seriesList)
            {
                // The object being chart-dragged is left alone so its drag state survives.
                if (series != m_UserInteractiveObjectForChartDrag)
                {
                    ViewBase.SetInteractiveObjectToIdle(series);
                    if (series is Band)
                    {
                        (series as Band).bBandSelected = false;
                    }
                }
            }

            // Precondition: seriesToBeSelected is non-null whenever it differs from the band and
            // from the drag object. The selection state is overwritten only if it is still not
            // Idle after the reset.
            if (seriesToBeSelected != bandToBeSelected && seriesToBeSelected != m_UserInteractiveObjectForChartDrag)
            {
                ViewBase.SetInteractiveObjectToIdle(seriesToBeSelected);
                if (seriesToBeSelected.m_eSelectionState != UserInteractiveObject.InteractionState.Idle)
                    seriesToBeSelected.m_eSelectionState = SelectedStateForSeries;
            }
        }
        private bool ProcessAxesUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType mouseInteraction, bool setInteractiveObject)
        {
            // Without a graphics panel no axis can be hit-tested, so the event is reported as not
            // handled.
            if (m_chart == null)
            {
                return false;
            }

            bool retVal = false;
            bool isSeriesDragging = false;
            bool newIsChartDragging = false;

            IList<AxisY> yAxes = m_listYAxes;
            foreach (AxisY axisForGraphSegment in yAxes ?? Array.Empty<AxisY>())
            {
                // An axis that is the current chart-drag object is skipped unless it is already in
                // an active state.
                if ((m_UserInteractiveObjectForChartDrag != axisForGraphSegment || axisForGraphSegment.m_eInteractionState != UserInteractiveObject.InteractionState.Idle))
                {
                    axisForGraphSegment.ProcessAxisUserInteraction(args, mouseInteraction, AxisInteractionContext.Default, true, setInteractiveObject, false);

                    if (m_userInteraction.m_UserInteractedObject is SeriesBaseXY)
                    {
                        SeriesBaseXY baseXY = m_userInteraction.m_UserInteractedObject as SeriesBaseXY;

                        if (baseXY.m_eInteractionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // A series drag counts only over a left-positioned axis that allows
                            // drag and drop and is not already the series' destination. Any other
                            // drag is treated as a chart drag.
                            if (axisForGraphSegment.m_bAllowSeriesDragDrop && axisForGraphSegment.m_ePositionInViewXY == AxisXYBase.AxisPosition.Left && axisForGraphSegment != baseXY.m_destinationAxis)
                            {
                                isSeriesDragging = true;
                            }
                            else
                            {
                                newIsChartDragging = true;
                            }
                        }
                    }

                    if (axisForGraphSegment.m_eInteractionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        // Every non-idle axis becomes the interacted object, so the last non-idle
                        // axis in the list wins.
                        m_userInteraction.m_UserInteractedObject = axisForGraphSegment;

                        retVal = true;

                        // The map is asked to re-render when the axis is mapped or being dragged.
                        if (axisForGraphSegment.m_eMap != FormXYMap.No || axisForGraphSegment.m_eInteractionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (m_map != null)
                            {
                                m_map.bMapWillRender = true;
                            }
                        }
                    }
                }
            }

            // Series dragging takes priority over chart-drag cursors and always reports the event
            // as handled.
            if (isSeriesDragging)
            {
                SetChartCursor(MouseCursors.Hand);
                retVal = true;
            }
            else
            {
                if (newIsChartDragging)
                {
                    Double2 loc = pnlGraphics.LocationOnUIComponent;

                    int userInteractivename = (int)loc.X;
                    int UserInteractiveValue = (int)loc.Y;

                    if (m_userInteraction.m_UserInteractedObject is ConstantLine)
                    {
                        if (pnlGraphics.IsPositionOver(userInteractivename, UserInteractiveValue))
                        {
                            SetChartCursor(MouseCursors.HSplit);
                        }
                    }
                    else if (m_userInteraction.m_UserInteractedObject is Band)
                    {
                        if (pnlGraphics.IsPositionOver(userInteractivename, UserInteractiveValue))
                            (m_userInteraction.m_UserInteractedObject as Band).SetProperCursor();
                    }
                    else
                    {
                        UserInteractiveObject userInetractive = m_userInteraction.m_UserInteractedObject as UserInteractiveObject;

                        // A No cursor that is already set is left in place. Non-series objects and
                        // series with dragging disabled get the No cursor.
                        if (userInetractive != null && userInetractive.m_eInteractionState == UserInteractiveObject.InteractionState.Drag &&
                            pnlGraphics.Cursor != MouseCursors.No)
                        {
                            if (userInetractive is SeriesBaseXY)
                            {
                                if ((userInetractive as SeriesBaseXY).m_bDisableDragging)
                                {
                                    SetChartCursor(MouseCursors.No);
                                }
                            }
                            else
                            {
                                SetChartCursor(MouseCursors.No);
                            }
                        }
                    }
                }
            }
            return retVal;
        }
	
}
}
