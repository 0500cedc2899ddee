/*
 * Reacts to change notifications from the XY view's child objects and keeps derived view state in
 * step before passing the notification on to View2D. The handler checks the changed object's type,
 * the sender's type and the View3DChanges bit flags in changes. In response it frees cached draw
 * data, recomputes the inner rect and axis offsets, re-fits Y axes, re-places series titles and
 * flags renderer work. Writes to Chart3D fields run only after ChartLock.TryEnterLock returns
 * true, so when it does not they are skipped for that call. Two small helpers refresh mtxxk and
 * count the visible series.
 */
using System;
using System.Windows;
using System.Timers;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Text;
using ElvaRo.WPF.ChartingMVVM.CursorsXY;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Fills;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Tools;
using ElvaRo.WPF.ChartingMVVM.Cluster;
using ElvaRo.WPF.ChartingMVVM.SeriesXY.ContourGraphs;
using System.Windows.Threading;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Two dimensional XY graph view.
    /// </summary>
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// changedObject is the object whose property changed and sender is the object reporting
        /// it. They are tested in separate if/else chains, so one call can run, for example, both
        /// an AxisX branch on changedObject and an AxisX branch on sender. changes is a bit mask,
        /// and each flag is tested by masking and comparing with the flag value.
        /// </summary>
        [System.ComponentModel.Description("Child property has changed.")]
        internal override void muegl(object sender, object changedObject, uint changes, string changeInfo)
        {
            // update special properties
            if (changedObject is AxisX)
            {
                // Mouse zoom actions are disabled when the X axis range changes
                if ((changes & (uint)View3DChanges.AxisRangeChanged) == ((uint)View3DChanges.AxisRangeChanged))
                {
                    // Only buttons currently set to Zoom are reset to None; buttons assigned to
                    // any other action keep it.
                    if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom)
                    {
                        m_zoomPanOptions.m_mouseButtonActionLeft = UserInteractiveDeviceButtonAction.None;
                    }
                    if (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom)
                    {
                        m_zoomPanOptions.m_mouseButtonActionMiddle = UserInteractiveDeviceButtonAction.None;
                    }
                    if (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                    {
                        m_zoomPanOptions.m_mouseButtonActionRight = UserInteractiveDeviceButtonAction.None;
                    }
                }

                // With automatic margins, every X axis drops its cached draw data so it is rebuilt
                // rather than reused. The null checks make this do nothing before the layout or
                // the axis list exists.
                if ((m_axisLayout != null) && m_axisLayout.m_bAutoAdjustMargins && (m_listXAxes != null))
                {
                    foreach (AxisX x in m_listXAxes)
                    {
                        x.FreeDrawData();
                    }
                }
            }

            else if (changedObject is AxisY)
            {
                // Same as for X axes, except that each Y axis also has its offsets recomputed by
                // UpdateYOffsets right after its draw data is freed.
                if ((m_axisLayout != null) && m_axisLayout.m_bAutoAdjustMargins && (m_listYAxes != null))
                {
                    foreach (AxisY y in m_listYAxes)
                    {
                        y.FreeDrawData();
                        UpdateYOffsets(y);
                    }
                }
            }

            else if (changedObject is AutoYFit)
            {
                // Re-fitting runs only when the AutoYFit change carries the CrossTarget flag and
                // auto fit is enabled.
                if ((changes & (uint)View3DChanges.CrossTarget) == ((uint)View3DChanges.CrossTarget))
                {
                    if (m_zoomPanOptions.m_autoYFit.m_bEnabled && (ChartLock.TryEnterLock(Chart3D, false)))
                    {
                        // m_iDelayAutoYFit is raised before the fitting loop and lowered after it,
                        // both under the same render lock, so the counter brackets the fitting.
                        lock (Chart3D.m_objRenderLock_ShapesAreInUse)
                        {
                            Chart3D.m_iDelayAutoYFit++;
                        }

                        if (m_listYAxes != null)
                        {
                            foreach (AxisY y in m_listYAxes)
                            {
                                // An axis is fitted when AutoYFit targets all Y axes or when the
                                // axis itself allows auto fit. For example, with m_bTargetAllYAxes
                                // false, only axes with m_bAllowAutoYFit set are fitted.
                                if (m_zoomPanOptions.m_autoYFit.m_bTargetAllYAxes || y.m_bAllowAutoYFit)
                                {
                                    // The changed result from AutoMinMaxMarginCalculation is not
                                    // read afterwards.
                                    bool changed;
                                    y.AutoMinMaxMarginCalculation(
                                        false,
                                        m_zoomPanOptions.m_autoYFit.m_dMarginPercent,
                                        0,
                                        out changed,
                                        m_zoomPanOptions.m_autoYFit.m_bThorough,
                                        m_zoomPanOptions.m_bIgnoreZerosInLogFit,
                                        false,
                                        0,
                                        0);
                                }
                            }
                        }

                        lock (Chart3D.m_objRenderLock_ShapesAreInUse)
                        {
                            Chart3D.m_iDelayAutoYFit--;
                        }
                    }
                }
            }

            else if (changedObject is YAxisSegment)
            {
                // In segmented layout, a segment change recalculates the inner rect and marks the
                // inner-rect axis areas as not updated.
                if ((m_axisLayout != null) && (m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented))
                {
                    UpdateInnerRectSettings();
                    SetInnerRectAxisAreasTrailUpdated(false);
                }
                // m_oldBounds is also cleared in the axis and layout branches below, whenever the
                // inner rect may have been recalculated.
                if (ChartLock.TryEnterLock(Chart3D, false))
                {
                    Chart3D.m_oldBounds = null;
                }
            }

            // This check is independent of the type checks above. Any notification carrying
            // AxisLayoutChanged sets the UpdateGraphSegmentInfo key, and OR-ing it in leaves any
            // other pending keys set.
            if ((changes & (uint)View3DChanges.AxisLayoutChanged /* 16 */ ) == ((uint)View3DChanges.AxisLayoutChanged))
            {
                m_graphSegmentInfoUpdateStatus |= GraphSegmentUpdateKeys.UpdateGraphSegmentInfo;
            }

            if (sender is SeriesBaseXY)
            {
                if ((changes & (uint)View3DChanges.SeriesNameChanged /* 0x40 */ ) == ((uint)View3DChanges.SeriesNameChanged))
                {
                    // The legend text is refreshed only when the series' legend box index is
                    // within the list and that box exists and is visible.
                    if ((m_listLegendBoxes != null) && (((SeriesBaseXY)sender).m_iLegendBoxIndex < m_listLegendBoxes.Count))
                    {
                        LegendBoxXY legendBox = m_listLegendBoxes[((SeriesBaseXY)sender).m_iLegendBoxIndex];
                        if ((legendBox != null) && legendBox.m_bVisible)
                        {
                            ((SeriesBaseXY)sender).UpdateLegendText();
                        }
                    }
                }

                if (changedObject is SeriesTitle)
                {
                    SeriesTitle seriesTitle = changedObject as SeriesTitle;
                    // Only for a title that is not auto placed does the locator run
                    // DefragmentAutoTextLocationArea on it.
                    if (!seriesTitle.m_bAutoPlacement)
                    {
                        m_autoLabelLocator.DefragmentAutoTextLocationArea(seriesTitle);
                    }
                }

                // Series types are tested in order and only the first match is handled. Each
                // matching type frees its cached draw data. Bar series instead trigger the
                // view-wide UpdateBarPositionData, which BarViewOptions changes also call. A
                // sender matching none of the listed types gets nothing freed here.
                if ((changes & (uint)View3DChanges.SeriesValuesChanged /* 0x20 */ ) == ((uint)View3DChanges.SeriesValuesChanged))
                {
                    if (sender is PointLineSeriesBase)
                    {
                        ((PointLineSeriesBase)sender).FreeDrawData(false);
                    }
                    else if (sender is ConstantLine)
                    {
                        ((ConstantLine)sender).FreeDrawData(false);
                    }
                    else if (sender is BarSeries)
                    {
                        UpdateBarPositionData();
                    }
                    else if (sender is Band)
                    {
                        ((Band)sender).FreeDrawData(false);
                    }
                    else if (sender is IntensitySeriesBase)
                    {
                        ((IntensitySeriesBase)sender).FreeDrawData(false);
                    }
                    else if (sender is PolygonSeries)
                    {
                        ((PolygonSeries)sender).FreeDrawData(false);
                    }
                    else if (sender is StockSeries)
                    {
                        ((StockSeries)sender).FreeDrawData(false);
                    }
                    else if (sender is LineCollection)
                    {
                        ((LineCollection)sender).FreeDrawData(false);
                    }
                }
            }

            else if (sender is AxisY)
            {
                // An options change on a Y axis recomputes only that axis's offsets.
                if ((changes & (uint)View3DChanges.AxisOptionsChanged /* 128 */ ) == ((uint)View3DChanges.AxisOptionsChanged))
                {
                    UpdateYOffsets(((AxisY)sender));
                }

                // Annotations bound to this Y axis, compared by reference, drop their draw data
                // when its visible value range changes.
                if (((changes & (uint)View3DChanges.VisibleValueRangeChanged /* 0x20000 */ ) == ((uint)View3DChanges.VisibleValueRangeChanged)) && (m_listAnnotations != null))
                {
                    foreach (AnnotationXY annotation in m_listAnnotations)
                    {
                        if (annotation.m_yAxis == (AxisY)sender)
                        {
                            annotation.FreeDrawData(AxisDirection.X);
                        }
                    }
                }

                // Unlike the X axis branch, this branch also calls
                // SetInnerRectAxisAreasTrailUpdated(false) after recalculating the inner rect.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    UpdateInnerRectSettings();
                    SetInnerRectAxisAreasTrailUpdated(false);

                    if (ChartLock.TryEnterLock(Chart3D, false))
                    {
                        Chart3D.m_oldBounds = null;
                    }
                }
            }

            else if (sender is AxisX)
            {
                if ((changes & (uint)View3DChanges.AxisOptionsChanged /* 128 */ ) == ((uint)View3DChanges.AxisOptionsChanged))
                {
                    // Primary options changes pass false and SecondaryAxisOptionsChanged passes
                    // true. When both flags are set, UpdateXOffsets runs twice, once for each.
                    UpdateXOffsets(((AxisX)sender), false);
                }

                if ((changes & (uint)View3DChanges.SecondaryAxisOptionsChanged /* 0x40000 */ ) == ((uint)View3DChanges.SecondaryAxisOptionsChanged))
                {
                    UpdateXOffsets(((AxisX)sender), true);
                }

                if (((changes & (uint)View3DChanges.VisibleValueRangeChanged /* 0x20000 */ ) == ((uint)View3DChanges.VisibleValueRangeChanged)) && (m_listAnnotations != null))
                {
                    foreach (AnnotationXY annotation in m_listAnnotations)
                    {
                        if (annotation.m_xAxis == (AxisX)sender)
                        {
                            annotation.FreeDrawData(AxisDirection.X);
                        }
                    }
                }

                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    UpdateInnerRectSettings();

                    if (ChartLock.TryEnterLock(Chart3D, false))
                    {
                        Chart3D.m_oldBounds = null;
                    }
                }
            }

            else if (sender is BarViewOptions)
            {
                UpdateBarPositionData();
            }

            else if (sender is LegendBoxBase)
            {
                // Any legend box change recalculates the inner rect for the legend position. Only
                // an XY legend box with auto spacing enabled also sets mtxxa.
                UpdateInnerRectForLegendBoxPosition();

                if (sender is LegendBoxXY && m_bAutoSpaceLegendBoxes)
                {
                    mtxxa = true;
                }
            }

            else if (sender is AnnotationXY)
            {
                AnnotationXY annotation = (AnnotationXY)sender;
                // Resource object changes go to FixUpResourceObject together with changeInfo. Any
                // other annotation change frees all of the annotation's draw data through
                // AxisDirection.None.
                if ((changes & (uint)View3DChanges.ResourceObject /* 0x2000 */ ) == ((uint)View3DChanges.ResourceObject))
                {
                    FixUpResourceObject(annotation, changeInfo, this);
                }
                else
                {
                    annotation.FreeDrawData(AxisDirection.None);
                }
            }

            // update graph segment info
            if ((changedObject == m_listYAxes) || ((m_axisLayout != null) && (changedObject == m_axisLayout.m_listYAxisSegments)))
            {
                // The comparison is by reference, so this runs when the Y axis list object or the
                // segment list object itself is the changed object, not one of its items.
                UpdateInvertedYSegmentationIndices();
            }

            // fix up axis outer values caching since property changed
            if (changedObject is AxisBase)
            {
                // This runs in addition to the AxisX and AxisY branches above. With auto margins,
                // one call can therefore run UpdateInnerRectSettings more than once. Without auto
                // margins, only the changed axis frees its draw data.
                if (m_axisLayout != null && m_axisLayout.m_bAutoAdjustMargins)
                {
                    UpdateInnerRectSettings();

                    if (ChartLock.TryEnterLock(Chart3D, false))
                    {
                        Chart3D.m_oldBounds = null;
                    }
                }
                else
                {
                    ((AxisBase)changedObject).FreeDrawData();
                }
            }
            else if (changedObject is AxisLayout)
            {
                // A layout change always recalculates the inner rect. With a layout present, it
                // sets mtxxa when auto margins are on and mtxxb otherwise.
                UpdateInnerRectSettings();

                if (m_axisLayout != null)
                {
                    SetInnerRectAxisAreasTrailUpdated(false);
                    if (m_axisLayout.m_bAutoAdjustMargins)
                    {
                        mtxxa = true;
                    }
                    else
                    {
                        mtxxb = true;
                    }
                }

                if (ChartLock.TryEnterLock(Chart3D, false))
                {
                    Chart3D.m_oldBounds = null;
                }
            }

            // A change reported by m_fillGraph only flags that the renderer needs updating.
            if (sender == m_fillGraph)
            {
                if (ChartLock.TryEnterLock(Chart3D, false))
                {
                    Chart3D.m_blnUpdateRendererNeeded = true;
                }
            }

            // Setup loop detection
            if (m_autoLabelLocator != null && m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
            {
                // The current visible count is compared with m_iCountVisibleSeries from the
                // previous call. For example, if the count drops from 3 to 2 on a
                // SeriesValueRangesChanged notification, all areas are defragmented and
                // locateAutoLabels is cleared, so the full locate-and-loop-detection pass is
                // skipped in this call.
                int visibleSeriesCount = CountVisibleSeries();
                bool locateAutoLabels = false;
                if ((changes & (uint)View3DChanges.SeriesValueRangesChanged) == ((uint)View3DChanges.SeriesValueRangesChanged))
                {
                    locateAutoLabels = true;
                }
                if (changedObject is SeriesTitle || m_iCountVisibleSeries != visibleSeriesCount)
                {
                    if (m_iCountVisibleSeries != visibleSeriesCount)
                    {
                        // Full update when visible series changed
                        m_autoLabelLocator.DefragmentAutoTextLocationAreas();
                        locateAutoLabels = false;
                    }
                    // Just the update for one changed series
                    SeriesTitle title = changedObject as SeriesTitle;
                    if (title != null)
                    {
                        m_autoLabelLocator.LocateSeriesTitle(title);
                    }
                }
                // The count is stored so the next call can detect that series were shown or
                // hidden.
                m_iCountVisibleSeries = visibleSeriesCount;
                if (locateAutoLabels)
                {
                    m_autoLabelLocator.LocateAutoSeriesTitlesAndExecuteLoopDetection();
                }
            }

            // mtxwv holds the segment count seen last. When the count differs, mtxwv is updated
            // and the color arrays are recreated, provided the lock is taken.
            if (m_axisLayout != null && m_axisLayout.m_listYAxisSegments != null && mtxwv != m_axisLayout.m_listYAxisSegments.Count)
            {
                mtxwv = m_axisLayout.m_listYAxisSegments.Count;
                //color flag needs to be reinitialized
                if (ChartLock.TryEnterLock(Chart3D, false))
                {
                    Chart3D.CreateColorArrays(false);
                }
            }

            if ((changes & (uint)View3DChanges.UpdateRenderer) == ((uint)View3DChanges.UpdateRenderer))
            {
                if (ChartLock.TryEnterLock(Chart3D, false))
                {
                    Chart3D.m_blnUpdateRendererNeeded = true;
                }
            }

            // The notification is forwarded with this as the sender, so the base class sees the
            // view rather than the original child as the source.
            base.muegl(this, changedObject, changes, changeInfo);
        }

        #region Some private methods

        internal void UpdateInvertedYSegmentationIndices()
        {
            // mtxxk is replaced as a whole by the result of GetGraphSegmentInfo.
            mtxxk = GetGraphSegmentInfo();
        }

        internal int CountVisibleSeries()
        {
            // Counts the series from GetAll2DSeries whose m_bVisible is set, and returns 0 when
            // there are none.
            int count = 0;
            foreach (SeriesBaseXY xyseries in GetAll2DSeries())
            {
                if (xyseries.m_bVisible)
                {
                    count++;
                }
            }
            return count;
        }

        #endregion
    }
}
