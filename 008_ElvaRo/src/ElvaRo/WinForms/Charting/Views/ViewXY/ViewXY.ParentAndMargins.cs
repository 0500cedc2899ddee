/*
 * Attaches the view's child objects to it as their parent, keeps series and annotations bound to
 * valid axes, and lays out the Y axes vertically before drawing. ChangeParentChartNode walks every
 * child collection and ORs each child's result into one force-update flag. It also raises that
 * flag when the counts of annotations, series, cursors, event markers or axes differ from the
 * counts cached in fields on the previous call. Series are matched to axes through
 * ContainsXAxisIndex and ContainsYAxisIndex, which share a generic helper that rewrites a series'
 * axis reference and index in place. PreUpdateMargins caches each Y axis's top and height for
 * layered or stacked layouts and hands segmented layout to the axis layout object.
 * ZoomOutPopFromStack wraps its range restore in an increment and a decrement of a chart counter,
 * each taken under the chart's rendering-state lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view.
    /// Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region internal public methods

        /// <summary>
        /// Updates all ViewXY contained XY series.
        /// </summary>
        /// <param name="chartRange"></param>
        /// <param name="layerStackRemoveResult"></param>
        /// <param name="seriesCountTotal"></param>
        /// <param name="seriesList"></param>
        /// <param name="hasSeriesChanged"></param>
        /// <param name="syncScale"></param>
        /// <returns></returns>
        internal bool UpdateXYSeries<T>(double chartRange, double syncScale, IDisposable layerStackRemoveResult, int layerStackIndex, int seriesCountTotal, List<T> seriesList, out bool hasSeriesChanged, out long dataPointCount) where T : SeriesBaseXY
        {
            // The out values are set before any check, so every early return reports no change and
            // zero points.
            hasSeriesChanged = false;
            dataPointCount = 0;

            // A null removal result, a layer index other than 0 or 1, or an empty series list
            // returns false without touching any series.
            if (layerStackRemoveResult == null) { return false; }

            if ((layerStackIndex < 0) || (1 < layerStackIndex)) { return false; }

            if (seriesList.Count < 1) { return false; }

            bool seriesGotContent = false;

            // Only series with non-negative X and Y axis indexes are processed; the others are
            // skipped silently.
            foreach (T series in seriesList)
            {
                // Seems that the series is properly connected to axes.
                if (0 <= series.m_iAssignXAxisIndex && 0 <= series.m_iAssignYAxisIndex)
                {
                    // Not assigned into chart.
                    if (!series.ChartOwnerAndValidXAndYAxes(this))
                    {
                        // The series is re-parented to this view when it is not yet owned by it
                        // with valid axes.
                        series.ChangeParentChartNode(this);
                    }
                    // ContainsXAxisIndex can fill in the series' axis reference from its index. If
                    // it cannot resolve an axis, the update aborts with a ChartException instead
                    // of skipping the series.
                    if (!ContainsXAxisIndex(series))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Game over.", false);
                    }
                    if (series.m_axisX != null && series.m_iAssignXAxisIndex >= 0)
                    {
                        if (!ContainsYAxisIndex(series))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Game over.", false);
                        }
                        if (series.m_axisY != null && series.m_iAssignYAxisIndex >= 0)
                        {
                            if (series is BlockSeriesBase)
                            {
                                var ser = series as BlockSeriesBase;
                                // When inhwj returns true, the series is reported as changed and
                                // as having content.
                                if (ser.inhwj(chartRange, syncScale))
                                {
                                    hasSeriesChanged = true;
                                    seriesGotContent = true;
                                }
                                 // Data points are counted for every block series that gets this far, even when none of its
                                 // event markers is visible (IsAtLeastOneSeriesMarkerVisible).
                                 dataPointCount += ser.GetPointCount();
                            }
                            else { Debugger.Break(); }
                            // A visible series with at least one point counts as content even when
                            // inhwj returned false.
                            seriesGotContent |= series.m_bVisible && (0 < series.GetPointCount());

                            if (series != null)
                            {
                                series.ChangeParentChartNode(this);
                            }
                        }
                    }
                }
            }

            // Non-short-circuit OR: true when any series changed or any series had visible points.
            return seriesGotContent | hasSeriesChanged;
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Returns true when the base class or any child reports a change, or when any cached count
        /// differs. Callers use the result to force a chart update.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool forceUpdate = base.ChangeParentChartNode(parent);
            // Creating the default auto-label locator always forces an update.
            if (m_autoLabelLocator == null) { CreateDefaultAutoLabelLocator(); forceUpdate = true; }
            if (m_barViewOptions != null) { forceUpdate |= m_barViewOptions.ChangeParentChartNode(this); }
            if (m_zoomPanOptions != null) { forceUpdate |= m_zoomPanOptions.ChangeParentChartNode(this); }

            if (m_listLegendBoxes != null) 
            { 
                foreach ( LegendBoxXY legendBox in m_listLegendBoxes )
                {
                    if ( legendBox != null )
                    {
                        forceUpdate |= legendBox.ChangeParentChartNode(this );
                    }
                }
            }

            if (m_listYAxes != null) 
            {
                 foreach ( AxisY axis in m_listYAxes)
                 {
                     if ( axis != null )
                     {
                         forceUpdate |= axis.ChangeParentChartNode(this );
                     }
                 }
            }
            if (m_listXAxes != null) 
            {
                 foreach ( AxisX axis in m_listXAxes)
                 {
                     if ( axis != null )
                     {
                         forceUpdate |= axis.ChangeParentChartNode(this );
                     }
                 }
            }

            // natpz holds the annotation count from the previous call, with 0 when the list is
            // null. Adding or removing an annotation forces an update even if each annotation
            // reports no change.
            int iCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
            if (natpz != iCount)
            {
                forceUpdate = true;
                natpz = iCount;
            }
            if (m_listAnnotations != null) 
            {
                foreach ( AnnotationXY annotation in m_listAnnotations )
                 {
                     if ( annotation != null )
                     {
                         forceUpdate |= annotation.ChangeParentChartNode(this );
                     }
                 }
            }

            if (m_autoLabelLocator != null) { forceUpdate |= m_autoLabelLocator.ChangeParentChartNode(this); }

            int iYAxesFieldCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            int iXAxesFieldCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            // Axis count changes since the last call free the axes', legend icons' and series' draw
            // data and refresh the chart's hint (SetSubNodeOwners).
            if ((m_iPreviousTimerRoundYAxisCount != iYAxesFieldCount) || (m_iPreviousTimerRoundXAxisCount != iXAxesFieldCount))
            {
                ClearAllPersistencyAreas();
                FreeAllLegendBoxIconData();
                InvalidateDrawData(false);

                m_iPreviousTimerRoundYAxisCount = iYAxesFieldCount;
                m_iPreviousTimerRoundXAxisCount = iXAxesFieldCount;
                forceUpdate = true;

                if (m_Chart != null) { 
                 m_Chart.UpdateHintAndStatisticsCollection();
                }
            }

            // Each series is re-parented and then its cached axis objects are checked against the
            // view's current axis lists.
            IList<SeriesBaseXY> all2DSeriesList = GetAll2DSeries();
            int iSeriesCount = all2DSeriesList.Count;
            foreach (SeriesBaseXY SBXY in  all2DSeriesList)
            {
                if (SBXY != null)
                {
                    forceUpdate |= SBXY.ChangeParentChartNode(this);
                    // With no Y axis object attached, assigning the property its own value runs
                    // its setter again with the unchanged index.
                    if (SBXY.m_axisY == null)
                    {
                        SBXY.AssignYAxisIndex = SBXY.AssignYAxisIndex;
                    }
                    else
                        if (SBXY.m_axisY != null)
                        {
                            // The result is ignored, but the call may rewrite the series' yAxis
                            // and index through ref.
                            ContainsYAxisIndex(SBXY);
                            int iAxisYIndex2 = m_listYAxes != null ? m_listYAxes.IndexOf(SBXY.m_axisY) : -1;
                            // An attached Y axis that is no longer in m_listYAxes, or any axis
                            // when the list is null, leaves the series with index -1.
                            if (iAxisYIndex2 < 0) { SBXY.AssignYAxisIndex = -1; }
                        }
                    if (SBXY.m_axisX == null)
                    {
                        SBXY.AssignXAxisIndex = SBXY.AssignXAxisIndex;
                    }
                    else
                        if (SBXY.m_axisX != null)
                        {
                            // As with Y, the result is ignored; only the side effect on the
                            // series' X axis reference and index matters.
                            ContainsXAxisIndex(SBXY);
                            int iAxisXIndex2 = m_listXAxes != null ? m_listXAxes.IndexOf(SBXY.m_axisX) : -1;
                            // An X axis object missing from m_listXAxes sets the series' X index
                            // to -1.
                            if (iAxisXIndex2 < 0) { SBXY.AssignXAxisIndex = -1; }
                        }
                }
            }
            // natpy caches the series count from the previous call. A different count invalidates
            // draw data and forces an update.
            if (iSeriesCount != natpy)
            {
                bool bVisibleLegendBoxesExist = false;
                if (m_listLegendBoxes != null) 
                {
                    foreach ( LegendBoxXY legendBox in m_listLegendBoxes )
                     {
                         if (legendBox.m_bVisible) { bVisibleLegendBoxesExist = true; break; }
                     }
                }
                // Legend icons are freed only when a visible legend box could be
                // affected by the series count.
                if (bVisibleLegendBoxesExist)
                {
                    FreeAllLegendBoxIconData();
                }

                InvalidateDrawData(false);
                natpy = iSeriesCount;
                forceUpdate = true;
            }

            // natrl caches the cursor count, with 0 for a null list, so adding or removing a
            // cursor forces an update.
            int iCursorsCount = m_listCursors != null ? m_listCursors.Count : 0;
            if (natrl != iCursorsCount)
            {
                forceUpdate = true;
                natrl = iCursorsCount;
                
            }

            if (m_listCursors != null)
            {
                foreach ( LineSeriesCursor LSC in m_listCursors )
                {
                    if (LSC != null)
                    {
                        forceUpdate |= LSC.ChangeParentChartNode(this);
                    }
                }
            }

            // natrk caches the event marker count in the same way as the cursor count.
            int iChartEventMarkersCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;

            if (natrk != iChartEventMarkersCount)
            {
                forceUpdate = true;
                natrk = iChartEventMarkersCount;
                
            }

            if (m_listChartEventMarkers != null)
            {
                foreach ( ChartEventMarker CEM in m_listChartEventMarkers )
                {
                    if (CEM != null)
                    {
                        forceUpdate |= CEM.ChangeParentChartNode(this);
                    }
                }
            }

            // The map and the axis layout are re-parented last, after axes and series have been
            // validated.
            if (m_map != null) 
            {
                forceUpdate |= m_map.ChangeParentChartNode(this );
            }

            if (m_axisLayout != null)
            {
                forceUpdate |= m_axisLayout.ChangeParentChartNode(this);
            }
            return forceUpdate;
        }

        /// <summary>
        /// Disposes the existing shadow effects and creates empty shadow effect lists.
        /// </summary>
        internal void ResetShadowEffects()
        {
            // Each of the five title lists is disposed item by item and cleared, then replaced
            // with a new list. After the call all five are non-null and empty.
            if (m_listBandTitles != null) { ExtensionsClass.DisposeAllAndClear<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_listBandTitles); }
            m_listBandTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            if (m_listMousedXAxisTitles != null) { ExtensionsClass.DisposeAllAndClear<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_listMousedXAxisTitles); }
            m_listMousedXAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            if (m_listMousedYAxisTitles != null) { ExtensionsClass.DisposeAllAndClear<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_listMousedYAxisTitles); }
            m_listMousedYAxisTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            if (m_listPolygonSeriesTitles != null) { ExtensionsClass.DisposeAllAndClear<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_listPolygonSeriesTitles); }
            m_listPolygonSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            if (m_listSeriesTitles != null) { ExtensionsClass.DisposeAllAndClear<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_listSeriesTitles); }
            m_listSeriesTitles = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        }

        #endregion

        #region private functions

        /// <summary>
        /// Marks the cached extents of all axes as invalid.
        /// </summary>
        private void ResetCachedAxisExtents()
        {
            // -1f is the value that marks an extent as not yet computed. Entries are indexed
            // without a null check, so every axis in both lists must be non-null.
            if (m_listYAxes != null)
            {
                int iCount = m_listYAxes.Count;
                for (int i = 0; i < iCount; i++)
                {
                    m_listYAxes[i].m_fCachedExtent = -1f;
                }
            }
            if (m_listXAxes != null)
            {
                int iCount = m_listXAxes.Count;
                for (int i = 0; i < iCount; i++)
                {
                    m_listXAxes[i].m_fCachedExtent = -1f;
                }
            }
        }

        /// <summary>
        /// Zoom padding. No extra padding is used.
        /// </summary>
        /// <returns></returns>
        protected override Padding GetZoomPadding()
        {
            // A default Padding has all four sides at zero.
            return new Padding();
        }

        // The chart calls it as nihrx() (LanneRen.MainRender:642): XAxisScaleBreakCountChanged().
        /// <summary>
        /// Inspect a change in scale breaks and exit as true if found.
        /// </summary>
        /// <returns></returns>
        internal bool AxisXlistItemAdded()
        {
            // Compares each X axis's user scale break count with its stored count. On the first
            // mismatch it stores the new count and returns true at once, so later axes are checked
            // on a later call. Example: axis 0 stored 2 and its list now holds 3, so the stored
            // count becomes 3, the method returns true, and the next call returns false unless
            // another count changed.
            if (m_listXAxes != null)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    if (m_listXAxes[i].m_listScaleBreaksFromUser != null && (m_listXAxes[i].m_listScaleBreaksFromUser.Count != m_listXAxes[i].m_iScaleBreaksCount))
                    {
                        m_listXAxes[i].m_iScaleBreaksCount = m_listXAxes[i].m_listScaleBreaksFromUser.Count;
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Stops rectangle zooming, removes the zoom rectangle and notifies
        /// about the operation.
        /// </summary>
        public void CancelRectangleZooming()
        {
            // Acts only while anabi equals trkou.anabk. Otherwise the call does nothing and raises
            // no notification.
            if (anabi == View2D.trkou.anabk)
            {
                // natqv is set before the state switch; ZoomOutPopFromStack reads it to skip its
                // post-zoom steps.
                natqv = true;
                FreeZoomDrawData();
                anabi = View2D.trkou.amwmd;
                // Raises a property change with an empty property name.
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// This method pops a list of RangeChangeInfo from zooming stack and sets the axis ranges
        /// according to the values in those items.
        /// </summary>
        public void ZoomOutPopFromStack()
        {
            // An empty stack returns at once. A popped list with no entries is discarded and
            // nothing is restored.
            if (natqz.Count <= 0) { return; }

            List<RangeChangeInfo> rangeChangeInfos = natqz.Pop(); 
            if (rangeChangeInfos.Count <= 0) { return; }

            // lmtgx is raised here and lowered after the restore. Each change holds the
            // rendering-state lock only for the counter update itself, not for the range work in
            // between.
            object obj = m_Chart.m_renderingStateLock;
            bool lockWasTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockWasTaken);
                ++m_Chart.lmtgx;
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(obj);
                }
            }

            // Each entry's old range becomes its axis's before-zoom range, which EscapedXYZoom
            // then works from.
            foreach (RangeChangeInfo rci in rangeChangeInfos)
            {
                rci.Axis.m_dBeforeZoomMin = rci.OldMin;
                rci.Axis.m_dBeforeZoomMax = rci.OldMax;
            }

            EscapedXYZoom(m_listXAxes, m_listYAxes, false, false);
            // The post-zoom steps receive new lists copied from the current axis lists, or null
            // for a missing list. They run only when natqv is false.
            if (!natqv)
            {
                ApplyPostStackZoomOut(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
                TriggerZoomedXY();
            }

            obj = m_Chart.m_renderingStateLock;
            lockWasTaken = false;
            
            try
            {
                Monitor.Enter(obj, ref lockWasTaken);
                --m_Chart.lmtgx;
            }
            finally
            {
                if (lockWasTaken)
                {
                    Monitor.Exit(obj);
                }
            }
            // A property change is raised only when natqv is false and natqw is true.
            if (!natqv && natqw)
            {
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "ViewXY";
        }

        #endregion


        #region axis



        #region private functions

        /// <summary>
        /// Found the axis that is assigned for this series.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="axes"></param>
        /// <param name="series"></param>
        /// <param name="retAxis"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool ContainsSomeAxisIndex<T>(
            IList<T> axes, SeriesBaseXY series,
            ref T retAxis, ref int index)
            where T : AxisXYBase
        {
            // Returns false for a null or empty axis list or a null series, leaving retAxis and
            // index unchanged.
            if (axes == null || axes.Count == 0 || series == null)
            {
                return false;
            }

            int iCount = axes.Count;

            // With no axis reference and an in-range index, the axis at that index is taken and
            // the index is kept.
            if (retAxis == null && 0 <= index && index < iCount)
            {
                retAxis = axes[index];
                return true;
            }

            // With an existing reference and a non-negative index, the index is replaced by the
            // axis's real position in the list.
            if (retAxis != null)
            {
                if (0 <= index)
                {
                    int iOldIndex = index;
                    index = axes.IndexOf(retAxis);

                    // If the referenced axis is not in the list but the old index is still below
                    // Count, the axis at the old index replaces it. Example: index 1 and a removed
                    // axis with 3 axes left bind the series to axes[1].
                    if (index < 0 && iOldIndex < axes.Count)
                    {
                        // Axis is not in the list, use the axis at the requested index.
                        index = iOldIndex;
                        retAxis = axes[index];
                        return true;
                    }
                    // The referenced axis was found, so the index now matches it. Example: an axis
                    // moved from position 2 to 0 leaves index 0. If it was not found and the old
                    // index was out of range, index stays -1 and the method returns false.
                    if (0 <= index)
                    {
                        return true;
                    }
                }
                else
                {
                    // A reference with a negative index is accepted as is, without checking that
                    // the axis is in the list.
                    return true;
                }
            }
            else if (0 <= index && index < iCount)
            {
                retAxis = axes[series.m_iAssignYAxisIndex];
                return true;
            }

            return false;
        }

        #endregion

        #region internal functions

        
        /// <summary>
        /// Try to verify that all the index information matches.
        /// </summary>
        /// <returns></returns>
        internal bool ContainsAnyAxisIndex()
        {
            // True when at least one series resolves an X or a Y axis, and false when the view has
            // no series. Every series is visited, so all of them get their axis references
            // rewritten.
            bool isOK = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                isOK |= ContainsXAxisIndex(series);
                isOK |= ContainsYAxisIndex(series);
            }
            return isOK;
        }
        
        /// <summary>
        /// Try to verify that the x axis index information matches.
        /// </summary>
        /// <returns></returns>
        internal bool ContainsXAxisIndex()
        {
            bool isOK = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                isOK |= ContainsXAxisIndex(series);
            }
            return isOK;
        }

        /// <summary>
        /// Try to verify that the y axis index information matches.
        /// </summary>
        /// <returns></returns>
        internal bool ContainsYAxisIndex()
        {
            bool isOK = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                isOK |= ContainsYAxisIndex(series);
            }
            return isOK;
        }

        /// <summary>
        /// Find the axis that is assigned for the series.
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        internal bool ContainsXAxisIndex(SeriesBaseXY series)
        {
            // Passing the series' fields by ref lets the helper rewrite its X axis reference and
            // index directly.
            return ContainsSomeAxisIndex<AxisX>(m_listXAxes, series, ref series.xAxis, ref series.m_iAssignXAxisIndex);
        }
        /// <summary>
        /// Find the axis that is assigned for the series.
        /// </summary>
        /// <param name="series"></param>
        /// <returns></returns>
        internal bool ContainsYAxisIndex(SeriesBaseXY series)
        {
            // Same as the X case, but against m_listYAxes and the series' Y fields.
            return ContainsSomeAxisIndex<AxisY>(m_listYAxes, series, ref series.yAxis, ref series.m_iAssignYAxisIndex);
        }

        /// <summary>
        /// Find the last Y axis that is not assigned into any segment.
        /// </summary>
        /// <returns></returns>
        internal int FindLastUnsegmentedYAxis()
        {
            // Returns -1 when there are no Y axes, the layout is not segmented, or there are no
            // segments. m_axisLayout must be non-null when axes exist.
            int iCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            if (iCount <= 0) { return -1; }

            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented) { return -1; }

            IList<YAxisSegment> listSegments = m_axisLayout.m_listYAxisSegments;

            int iSegmentsCount = listSegments.Count;
            if (iSegmentsCount <= 0) { return -1; }

            // Although named as a count, it holds the index of the last axis left without a
            // segment, or -1.
            int iUnsegmentedAxesCount = -1;
            for (int i = 0; i < iCount; i++)
            {
                AxisY axisY = m_listYAxes[i];
                if (axisY != null)
                {
                    int iIndex = -1;
                    if (axisY._currentViewXYSegment != null)
                    {
                        // When the axis's segment object is still in the list, only its stored
                        // segment index is synced to that position.
                        iIndex = listSegments.IndexOf(axisY._currentViewXYSegment);

                        if (0 <= iIndex)
                        {
                            // List contains the axis, so just check that index is ok.
                            if (axisY.m_iSegmentIndex != iIndex)
                            {
                                axisY.m_iSegmentIndex = iIndex;
                            }
                            continue;
                        }
                        else
                        {
                            // Cannot find any matching segment => forget settings for axis.
                            axisY._currentViewXYSegment = null;
                        }
                    }
                    // An in-range stored index rebinds the axis to that segment. Example: with 2
                    // segments, index 1 binds listSegments[1], while index 5 leaves the axis
                    // unsegmented.
                    if (0 <= axisY.m_iSegmentIndex && axisY.m_iSegmentIndex < iSegmentsCount)
                    {
                        axisY._currentViewXYSegment = listSegments[axisY.m_iSegmentIndex];
                        iIndex = axisY.m_iSegmentIndex;
                    }
                    // With 3 axes where only axis 2 ends with no segment, the method returns 2.
                    if (iIndex < 0) { iUnsegmentedAxesCount = i; }
                }
            }
            return iUnsegmentedAxesCount;
        }

        /// <summary>
        /// Annotations need container info, so this function fills that up.
        /// </summary>
        internal void UpdateAnnotationsDimensionInfo()
        {
            // Each annotation's Y axis is taken from its assigned index when that index is within
            // the axis list. Otherwise it is null, and a null or empty list clears every
            // annotation's axis.
            IList<AxisY> Axes = m_listYAxes;
            if (Axes != null)
            {
                if (Axes.Count > 0)
                {
                    if (m_listAnnotations != null)
                    {
                        foreach (AnnotationXY anno in m_listAnnotations)
                        {
                            int iAxisIndex = anno.m_iAssignYAxisIndex;
                            if (0 <= iAxisIndex && iAxisIndex < Axes.Count) { anno.m_axisY = Axes[iAxisIndex]; }
                            else { anno.m_axisY = null; }
                        }
                    }
                }
                else
                {
                    if (m_listAnnotations != null)
                    {
                        foreach (AnnotationXY anno in m_listAnnotations)
                        {
                            anno.m_axisY = null;
                        }
                    }
                }
            }
            else
            {
                if (m_listAnnotations != null)
                {
                    foreach (AnnotationXY anno in m_listAnnotations)
                    {
                        anno.m_axisY = null;
                    }
                }
            }
        }

        #endregion



        #endregion


        #region InsertsIntoScene

        #endregion


        internal override void SetControlSize(int width, int height)
        {
            base.SetControlSize( width,height );
            // natrd keeps the same width and height that are passed to the base class.
            natrd.Width = width;
            natrd.Height = height;
        }


        #region internal methods

        /// <summary>
        /// Returns true when any Y axis's cached top or height changed. A false result can mean
        /// either nothing changed or the layout could not be computed.
        /// </summary>
        internal bool PreUpdateMargins()
        {
            // A view without a chart first re-parents itself with itself as parent. If the chart
            // is still null, it gives up.
            if (m_Chart == null){  ChangeParentChartNode(this); }
            if (m_Chart == null) { return false; }

            YAxesLayout axisLayout = YAxesLayout.Layered;
            int iSegmentsGap = 0;
            if (m_axisLayout != null)
            {
                axisLayout = m_axisLayout.m_YAxesLayout;
                iSegmentsGap = m_axisLayout.m_iSegmentsGap;
                if (axisLayout == YAxesLayout.Segmented)
                {
                    // Segmented layout is computed entirely by the axis layout object, and its
                    // result is returned directly.
                    return m_axisLayout.f_SegmentedYAxesLayout(this);
                }
            }

            // iYAxesCount is the last axis index, not a count. Auto-sized margins need the legend
            // calculator's top margins; without them nothing is laid out. m_listYAxes must be
            // non-null here.
            int iYAxesCount = m_listYAxes.Count - 1;
            if (iYAxesCount < 0 || (m_bAutoSizeMargins && m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins == null)) { return false; }

            // Available height is lmtcs minus the top and bottom margins, clamped to at least 1.
            // Example: 400 − 20 − 30 = 350.
            float fComponentHeight = m_Chart.lmtcs - m_iMarginTop - m_iMarginBottom;
            if (fComponentHeight < 1) { fComponentHeight = 1; }
            float fComponentHeightOrg = fComponentHeight;
            int iCurYAxisTop = m_iMarginTop;

            bool bUpdate = false;
            // In layered layout every Y axis shares one top and one height, reduced by the index-0
            // legend margins when margins are auto-sized.
            if (axisLayout == YAxesLayout.Layered)
            {
                if (m_bAutoSizeMargins)
                {
                    fComponentHeight -= m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[0];
                    fComponentHeight -= m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[0];
                    iCurYAxisTop += (int)m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[0];
                }

                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    if (m_listYAxes[i] != null)
                    {
                        // bUpdate accumulates over all axes, so any single change makes the method
                        // return true.
                        bUpdate |= m_listYAxes[i].GraphSegmentTopCached != iCurYAxisTop;
                        bUpdate |= m_listYAxes[i].GraphSegmentHeightCached != fComponentHeight;
                        m_listYAxes[i].GraphSegmentTopCached = iCurYAxisTop;
                        m_listYAxes[i].GraphSegmentHeightCached = fComponentHeight;
                        m_listYAxes[i].m_bCachedGraphSegmentTopHeight = true;
                    }
                }

            }
            else if (axisLayout == YAxesLayout.Stacked)
            {
                // In stacked layout, n axes have n−1 gaps between them. Example: 3 axes, height
                // 350 and gap 10 give 330, which is 110 per axis before margins.
                fComponentHeight -= (iYAxesCount * iSegmentsGap);
                if (m_bAutoSizeMargins)
                {
                    for (int i = 0; i <= iYAxesCount; i++)
                    {
                        fComponentHeight -= m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[i];
                        fComponentHeight -= m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[i];
                    }
                }
                // The remaining height is split equally among all axes.
                fComponentHeight /= m_listYAxes.Count;
                // If margins and gaps leave under one pixel per axis, the gaps are dropped, the
                // original height is split equally, and YAxisGapChanged reports that averaged
                // height.
                if (fComponentHeight < 1)
                {
                    fComponentHeight = fComponentHeightOrg / m_listYAxes.Count;
                    iSegmentsGap = 0;
                    if (YAxisGapChanged != null)
                    {
                        YAxisGapChanged(this, new YAxisGapChangedEventArgs()
                        {
                            AveragedHeight = fComponentHeight
                        }
                            );
                    }
                }
                // fTempHeight is the exact stride per axis (height plus gap), while fAxisHeight is
                // the height truncated to whole pixels.
                float fTempHeight = fComponentHeight; fTempHeight += iSegmentsGap;
                float fAxisLength = fComponentHeight;
                fAxisLength = (int)fAxisLength;
                float fAxisHeight = fAxisLength, fAccumulate = 0;
                for (int i = 0; i < iYAxesCount; i++)
                {
                    if (m_bAutoSizeMargins)
                    {
                        iCurYAxisTop += (int)m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[i];
                    }

                    // When the exact running offset exceeds the whole-pixel offset by more than
                    // one pixel, this axis gets one extra pixel. Example: height 110.8 and gap 0
                    // give 110 for axes 0 and 1, then 221.6 − 220 = 1.6 gives 111 for axis 2.
                    if (1f < (fTempHeight * i - fAccumulate))
                    {
                        fAxisLength = fAxisHeight + 1;
                    }
                    else
                    {
                        fAxisLength = fAxisHeight;
                    }
                    bUpdate |= (m_listYAxes[i].GraphSegmentTopCached != iCurYAxisTop);
                    bUpdate |= (m_listYAxes[i].GraphSegmentHeightCached != fAxisLength);
                    // Because bUpdate is cumulative, once one axis has changed every later axis is
                    // rewritten as well.
                    if (bUpdate)
                    {
                        m_listYAxes[i].GraphSegmentTopCached = iCurYAxisTop;
                        m_listYAxes[i].GraphSegmentHeightCached = fAxisLength;
                    }

                    // The next axis starts below this one's whole-pixel length plus the gap, and
                    // below its bottom legend margin when margins are auto-sized.
                    iCurYAxisTop += (int)fAxisLength + iSegmentsGap;
                    fAccumulate += fAxisLength + iSegmentsGap;
                    if (m_bAutoSizeMargins)
                    {
                        iCurYAxisTop += (int)m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[i];
                    }
                }
                // 'iCurYAxisTop' tells height info that is left for the last Y axis. Next lines of code try to handle that.
                if (m_bAutoSizeMargins)
                {
                    iCurYAxisTop += (int)m_Chart.m_legendBoxLayoutCalculator.GraphTopMargins[iYAxesCount];
                }
                // The last axis gets whatever height remains down to the bottom margin, clamped to
                // zero, so rounding leftovers fall to it.
                float fComponentHeightTemp = m_Chart.lmtcs - m_iMarginBottom - iCurYAxisTop;
                if (fComponentHeightTemp < 0) { fComponentHeightTemp = 0; }
                bUpdate |= (m_listYAxes[iYAxesCount].GraphSegmentTopCached != iCurYAxisTop);
                bUpdate |= (m_listYAxes[iYAxesCount].GraphSegmentHeightCached != fComponentHeightTemp);
                if (bUpdate)
                {
                    m_listYAxes[iYAxesCount].GraphSegmentTopCached = iCurYAxisTop;
                    m_listYAxes[iYAxesCount].GraphSegmentHeightCached = fComponentHeightTemp;
                    m_listYAxes[iYAxesCount].m_bCachedGraphSegmentTopHeight = true;
                }
                if (m_bAutoSizeMargins)
                {
                    // With auto-sized margins, the last axis's bottom legend margin is subtracted
                    // after caching, which can push the height below zero.
                    m_listYAxes[iYAxesCount].GraphSegmentHeightCached -= (int)m_Chart.m_legendBoxLayoutCalculator.GraphBottomMargins[iYAxesCount];
                }
            }

            // For both layered and stacked layouts, the last axis's height is clamped to zero and
            // marked as cached.
            if (m_listYAxes[iYAxesCount].GraphSegmentHeightCached < 0)
            {
                m_listYAxes[iYAxesCount].GraphSegmentHeightCached = 0;
            }
            m_listYAxes[iYAxesCount].m_bCachedGraphSegmentTopHeight = true;
            return bUpdate;
        }

        #endregion

        // CalculateXAxisHeights(graphWidth, measureString): the chart's layout calls this method as nihrv (LanneRen.MainRender,
        // LightningChart.XYAndMapRendering's GDI layout) with the chart's measure delegate. Names: m_fTotalXAxisHeight = natra, AxisX m_fAxisHeight =
        // m_clientSize (AxisX's cached height), CalculateAxisHeight = GetClientSize (same parameters); GraphWidthHeightSum = the measure
        // delegate LightningChart.dgjsu.
        internal void StartBuildingRectAnglesYOffsetsScaleFactors(int clientZCount, LightningChart.dgjsu graphWidthHeightSum, bool full_reset_request = false)
        {
            // natra is reset and then accumulates the heights of visible X axes only. Entries are
            // not null-checked, so every axis must be non-null.
            natra = 0;
            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {
                for (int i = 0; i < m_listXAxes.Count; ++i)
                {
                    AxisX axis = m_listXAxes[i];
                    if (axis.m_bVisible)
                    {
                        // Both cached sizes are set to -1 before GetClientSize runs, so the
                        // measurement does not reuse values from the previous layout pass.
                        axis.m_clientSize = -1;
                        axis.m_fValueLabelMaxSize = -1f;
                        axis.m_clientSize = axis.GetClientSize(m_axisLayout, i, axis.m_dMinimum, axis.m_dMaximum, graphWidthHeightSum, clientZCount, false);
                        natra += axis.m_clientSize;
                    }
                }
            }
        }

        // CalculateYAxisWidths(graphWidth, measureString) (nihrw; the width argument is unused): AxisY.CalculateAxisWidth =
        // GetGapForAdjusting (same parameters); the result is not kept, nothing reads it.
        internal void StartBuildingRectAnglesYOffsetsScaleFactorsY(LightningChart.dgjsu graphWidthHeightSum)
        {
            // Hidden Y axes are skipped, so only visible axes run GetGapForAdjusting with the
            // current measure delegate.
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int i = 0; i < m_listYAxes.Count; ++i)
                {
                    AxisY axis = m_listYAxes[i];
                    if (axis.m_bVisible)
                    {
                        double fValueLabelMaxSize = 0;
                        axis.GetGapForAdjusting(m_axisLayout, graphWidthHeightSum, out fValueLabelMaxSize);
                    }
                }
            }
        }
    }
}
