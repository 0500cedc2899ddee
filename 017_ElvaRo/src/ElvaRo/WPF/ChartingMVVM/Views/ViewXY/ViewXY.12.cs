/*
 * Keeps the XY view's children in step with one another and reports whether anything changed. It
 * also binds series and annotations to axes and lays out the Y axes vertically. The muegn override
 * walks every child node and ORs their results together. It also compares the current counts of
 * axes, series, annotations, cursors and event markers with the counts stored on the previous
 * call, so adding or removing any of them counts as a change. Series get their X and Y axes
 * through ResolveAxis, called by mtybr (X) and mtybs (Y), which reconciles a stored axis reference
 * with a stored axis index and writes the result back into the series fields. mtybv computes each
 * Y axis's top offset and height for layered or stacked layouts and hands segmented layout to the
 * axis layout object. The remaining methods reset cached measures and resource lists, walk bitmap
 * fills, undo zoom steps and measure axis sizes.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.EventMarkers;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;

    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        //////////////////////////////////////////////////////////////////////
        //
        //			Functions
        //
        //////////////////////////////////////////////////////////////////////
        internal bool mtybm<TSeries>(double xMin, double xMax, IDisposable device, int layer, int pass, List<TSeries> seriesList, out bool dataChanged, out long pointCount) where TSeries : SeriesBaseXY
        {
            // The out values are set before any check, so every early return leaves dataChanged
            // false and pointCount zero.
            dataChanged = false;
            pointCount = 0;
            if (device == null)
            {
                return false;
            }

            // Only layers 0 and 1 are accepted; any other layer returns false without touching a
            // series.
            if (layer < 0 || layer > 1)
            {
                return false;
            }

            if (seriesList.Count < 1)
            {
                return false;
            }

            // Collects whether any series asked for a size pass; it is OR-ed with dataChanged on
            // return.
            bool fillTestSizesNow = false;
            foreach (TSeries series2D in seriesList)
            {
                // A series with a negative X or Y assignment index is skipped entirely and adds
                // nothing to pointCount.
                if (series2D.m_iAssignXAxisIndex >= 0 && series2D.m_iAssignYAxisIndex >= 0)
                {
                    // When muant(this) reports false, the series gets its muegn pass before its
                    // axes are resolved below.
                    if (!series2D.muant(this))
                    {
                        series2D.muegn(this);
                    }

                    // mtybr resolves the X axis into series2D.mtwmv. If it cannot, the whole call
                    // stops with a ChartException of type InvalidAxisIndexForSeries, and series
                    // later in the list are not visited.
                    if (!mtybr(series2D))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(45329), false);
                    }

                    if (series2D.mtwmv != null && series2D.m_iAssignXAxisIndex >= 0)
                    {
                        // The Y axis is resolved only after an X axis reference exists, and the
                        // same exception type is thrown when mtybs fails.
                        if (!mtybs(series2D))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(45473), false);
                        }

                        if (series2D.mtwmw != null && series2D.m_iAssignYAxisIndex >= 0)
                        {
                            // Only BlockSeriesBase series can set dataChanged or add to
                            // pointCount. Any other series type reaches Debugger.Break and
                            // contributes only through the visibility test below.
                            if (series2D is BlockSeriesBase)
                            {
                                var blockSeries = series2D as BlockSeriesBase;
                                // mtvrc gets the visible X range. When it returns true, the data
                                // counts as changed and a size pass is requested.
                                if (blockSeries.mtvrc(xMin, xMax))
                                {
                                    dataChanged = true;
                                    fillTestSizesNow = true;
                                }

                                // pointCount is a running sum over all block series; for example,
                                // two series reporting 1000 and 500 give 1500.
                                pointCount = pointCount + blockSeries.mueje();
                            }
                            else
                            {
                                Debugger.Break();
                            }

                            // A visible series whose mueim value is above zero also requests a
                            // size pass. Because of the |=, once the flag is true it stays true
                            // for the rest of the loop.
                            fillTestSizesNow |= series2D.m_bVisible && 0 < series2D.mueim();
                            if (series2D != null)
                            {
                                // The series gets a second muegn pass after its data has been
                                // processed for this range.
                                series2D.muegn(this);
                            }
                        }
                    }
                }
            }

            // The non-short-circuit OR returns true when any block series changed its data or any
            // visible series asked for sizing.
            return fillTestSizesNow | dataChanged;
        }

        /// <summary>
        /// Clear changed status for self and all children.
        /// </summary>
        /// <param name="owner">The calling node.</param>
        /// <returns>True if anything changed.</returns>
        internal override bool muegn(IChartNodeInt owner)
        {
            // The base result seeds the flag. Every later child result is OR-ed in, so a single
            // changed child makes the whole call return true.
            bool changed = base.muegn(owner);

            // A missing auto label locator is created through mtxyk, and creating it always counts
            // as a change.
            if (m_autoLabelLocator == null)
            {
                mtxyk();
                changed = true;
            }

            if (m_barViewOptions != null)
            {
                changed |= m_barViewOptions.muegn(this);
            }

            if (m_zoomPanOptions != null)
            {
                changed |= m_zoomPanOptions.muegn(this);
            }

            if (m_listLegendBoxes != null)
            {
                // Each loop caches the Count in loopTo before iterating, and null entries are
                // skipped.
                for (int i = 0, loopTo = m_listLegendBoxes.Count; i < loopTo; i++)
                {
                    var box = m_listLegendBoxes[i];
                    if (box != null)
                    {
                        changed |= box.muegn(this);
                    }
                }
            }

            if (m_listYAxes != null)
            {
                for (int i = 0, loopTo1 = m_listYAxes.Count; i < loopTo1; i++)
                {
                    var yAxis = m_listYAxes[i];
                    if (yAxis != null)
                    {
                        changed |= yAxis.muegn(this);
                    }
                }
            }

            if (m_listXAxes != null)
            {
                for (int i = 0, loopTo2 = m_listXAxes.Count; i < loopTo2; i++)
                {
                    var xAxis = m_listXAxes[i];
                    if (xAxis != null)
                    {
                        changed |= xAxis.muegn(this);
                    }
                }
            }

            // The annotation count is compared with mtxwl from the previous call. Going from 3
            // annotations to 2 reports a change even if no remaining annotation reports one.
            int Count = m_listAnnotations == null ? 0 : m_listAnnotations.Count;
            if (mtxwl != Count)
            {
                changed = true;
                mtxwl = Count;
            }

            if (m_listAnnotations != null)
            {
                foreach (AnnotationXY annotation in m_listAnnotations)
                {
                    if (annotation != null)
                    {
                        changed |= annotation.muegn(this);
                    }
                }
            }

            if (m_autoLabelLocator != null)
            {
                changed |= m_autoLabelLocator.muegn(this);
            }

            // When the number of X or Y axes differs from the previous round, mtvef, muehf and
            // mtveg(false) run in that order. The stored counts are then updated, so this block
            // runs once per count change, and mtqcj is told through mtver.
            int NumberOfCurrentRoundYAxes = m_listYAxes == null ? 0 : m_listYAxes.Count;
            int numberOfCurrentRoundXAxes = m_listXAxes == null ? 0 : m_listXAxes.Count;
            if (NumberOfCurrentRoundYAxes != m_iPreviousTimerRoundYAxisCount || numberOfCurrentRoundXAxes != m_iPreviousTimerRoundXAxisCount)
            {
                mtvef();
                muehf();
                mtveg(false);
                m_iPreviousTimerRoundYAxisCount = NumberOfCurrentRoundYAxes;
                m_iPreviousTimerRoundXAxisCount = numberOfCurrentRoundXAxes;
                changed = true;
                if (mtqcj != null)
                {
                    mtqcj.mtver();
                }
            }

            // Graph series
            IList<SeriesBaseXY> all2DSeries = GetAll2DSeries();
            // The series count is taken before the loop and compared with mtxwk below.
            int NumberOfGraphSeries = all2DSeries.Count;

            foreach (SeriesBaseXY series2D in all2DSeries)
            {
                if (series2D != null)
                {
                    changed |= series2D.muegn(this);

                    // Without a Y axis reference, the current index is written back through the
                    // AssignYAxisIndex property rather than the field, so whatever that property's
                    // setter does runs again.
                    if (series2D.mtwmw == null)
                    {
                        series2D.AssignYAxisIndex = series2D.AssignYAxisIndex;
                    }
                    else if (series2D.mtwmw != null)
                    {
                        // With a reference, mtybs reconciles it with the index. Its result is
                        // ignored here; the membership test below decides instead.
                        mtybs(series2D);

                        // Avoid exception when Y Axis is missing.
                        if ((m_listYAxes != null ? m_listYAxes.IndexOf(series2D.mtwmw) : -1) < 0)
                        {
                            // The reference is not in m_listYAxes, or the list is null, so the
                            // index is set to -1 through the property.
                            series2D.AssignYAxisIndex = -1;
                        }
                    }

                    if (series2D.mtwmv == null)
                    {
                        series2D.AssignXAxisIndex = series2D.AssignXAxisIndex;
                    }
                    else if (series2D.mtwmv != null)
                    {
                        // The X axis gets the same reconciliation: mtybr runs first, and a
                        // reference missing from m_listXAxes forces AssignXAxisIndex to -1.
                        mtybr(series2D);

                        // Avoid exception when X Axis is missing.
                        if ((m_listXAxes != null ? m_listXAxes.IndexOf(series2D.mtwmv) : -1) < 0)
                        {
                            series2D.AssignXAxisIndex = -1;
                        }
                    }
                }
            }

            // Series count changed
            if (NumberOfGraphSeries != mtxwk)
            {
                bool anyLegendBoxVisible = false;
                if (m_listLegendBoxes != null)
                {
                    foreach (LegendBoxXY box in m_listLegendBoxes)
                    {
                        // Unlike the earlier legend box loop, entries here are read without a null
                        // check.
                        if (box.m_bVisible)
                        {
                            anyLegendBoxVisible = true;
                            break;
                        }
                    }
                }

                if (anyLegendBoxVisible)
                {
                    muehf();
                }

                mtveg(false);
                mtxwk = NumberOfGraphSeries;
                changed = true;
            }

            // Cursors
            int NumberOfCurrentCursors = m_listCursors == null ? 0 : m_listCursors.Count;
            if (mtxxw != NumberOfCurrentCursors)
            {
                changed = true;
                mtxxw = NumberOfCurrentCursors;
            }

            if (m_listCursors != null)
            {
                foreach (LineSeriesCursor cursor in m_listCursors)
                {
                    if (cursor != null)
                    {
                        changed |= cursor.muegn(this);
                    }
                }
            }

            // Chart EventMarker:s
            int NumberOfCurrentCEM = m_listChartEventMarkers == null ? 0 : m_listChartEventMarkers.Count;
            if (mtxxv != NumberOfCurrentCEM)
            {
                changed = true;
                mtxxv = NumberOfCurrentCEM;
            }

            if (m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker cem in m_listChartEventMarkers)
                {
                    if (cem != null)
                    {
                        changed |= cem.muegn(this);
                    }
                }
            }

            // The map and the axis layout are visited last, after all series and axes have been
            // reconciled.
            if (m_map != null)
            {
                changed |= m_map.muegn(this);
            }

            if (m_axisLayout != null)
            {
                changed |= m_axisLayout.muegn(this);
            }

            return changed;
        }

        /// <summary>
        /// Makes object ready to restart code execution when it's being called for multiple times during one program run.
        /// </summary>
        internal override void mttnw()
        {
            // The base reset runs first, before any of this view's cached state is rebuilt.
            base.mttnw();

            if (m_autoLabelLocator != null)
            {
                m_autoLabelLocator.mtxps();
            }

            if (m_zoomPanOptions != null && m_zoomPanOptions.m_aspectRatio != null)
            {
                m_zoomPanOptions.m_aspectRatio.mtxpi();
            }

            // The graph segment information and mtxxm are recomputed from the current state, not
            // kept from the previous run.
            mtxxk = GetGraphSegmentInfo();
            mtxxm = mtxmp();

            mtvef();

            // Every X and Y axis gets mucsg = -1, then mtybe, muehf, mtveg(false), mtybf and mtybc
            // run in this order.
            ResetAxisMeasures();
            mtybe();
            muehf();
            mtveg(false);
            mtybf(global::jjkru.mttnw);
            mtybc();

            // mtxxa is set only after every reset step above has finished.
            mtxxa = true;
        }

        /// <summary>
        /// Sets mucsg to -1 on every X and Y axis. Entries are not null-checked, so both lists must
        /// hold no null axis.
        /// </summary>
        private void ResetAxisMeasures()
        {
            if (m_listYAxes != null)
            {
                for (int i = 0, loopTo = m_listYAxes.Count; i < loopTo; i++)
                {
                    m_listYAxes[i].mucsg = -1;
                }
            }

            if (m_listXAxes != null)
            {
                for (int i = 0, loopTo1 = m_listXAxes.Count; i < loopTo1; i++)
                {
                    m_listXAxes[i].mucsg = -1;
                }
            }
        }

        /// <summary>
        /// Each of the five jjkoa lists is disposed with DisposeAllAndClear when present and then
        /// replaced by a new empty list. After the call all five are non-null and empty.
        /// </summary>
        internal void mtybo()
        {
            if (mtxxg != null)
            {
                mtxxg.DisposeAllAndClear();
            }

            mtxxg = new List<global::jjkoa>();
            if (mtxxf != null)
            {
                mtxxf.DisposeAllAndClear();
            }

            mtxxf = new List<global::jjkoa>();
            if (mtxxe != null)
            {
                mtxxe.DisposeAllAndClear();
            }

            mtxxe = new List<global::jjkoa>();
            if (mtxxd != null)
            {
                mtxxd.DisposeAllAndClear();
            }

            mtxxd = new List<global::jjkoa>();
            if (mtxnm != null)
            {
                mtxnm.DisposeAllAndClear();
            }

            mtxnm = new List<global::jjkoa>();
        }

        /// <summary>
        /// Cancel zooming of the Chart by interacting with the mouse cursor.
        /// </summary>
        ///
        /// <remarks>
        /// When a chart is configured to be zoomed by mouse-click-drag (zooming with the drag of the mouse cursor),
        /// you can use this function to cancel a 'drag of the mouse cursor' operation.
        /// </remarks>
        public void CancelRectangleZooming()
        {
            // Acts only while mtxmr is ngahh.mtxmt; in any other state the call does nothing. It
            // sets mtxxh, which ZoomOutPopFromStack checks, frees the zoom drawing data, moves
            // mtxmr to ngahh.mttov and calls muegl.
            if (mtxmr == ngahh.mtxmt)
            {
                mtxxh = true;
                FreeZoomDrawData();
                mtxmr = ngahh.mttov;
                muegl(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Restores the axis ranges that were in effect before the most recent zoom or pan step.
        /// </summary>
        public void ZoomOutPopFromStack()
        {
            // mtxxl is a stack of RangeChangeInfo lists. An empty stack does nothing, and an empty
            // popped list is consumed without restoring anything.
            if (mtxxl.Count > 0)
            {
                var poppedList = mtxxl.Pop();
                if (poppedList.Count > 0)
                {
                    // mtuvg on mtqcj is raised under the mtutv lock before the axes are restored
                    // and lowered under the same lock afterwards, so it stays above its earlier
                    // value only while restoration runs. mtqcj must not be null here.
                    lock (mtqcj.mtutv)
                    {
                        mtqcj.mtuvg++;
                    }

                    foreach (RangeChangeInfo r in poppedList)
                    {
                        // Each recorded axis gets back the OldMin and OldMax it had before that
                        // zoom or pan step.
                        r.Axis.mucsh = r.OldMin;
                        r.Axis.mucsi = r.OldMax;
                    }

                    mtyar(m_listXAxes, m_listYAxes, false, false);
                    if (!mtxxh)
                    {
                        // While mtxxh is false, mtyag receives copies of the axis lists rather
                        // than the lists themselves, and mtyas follows.
                        mtyag(m_listXAxes == null ? null : new List<AxisX>(m_listXAxes), m_listYAxes == null ? null : new List<AxisY>(m_listYAxes));
                        mtyas();
                    }

                    lock (mtqcj.mtutv)
                    {
                        mtqcj.mtuvg--;
                    }

                    // muegl is called only when mtxxh is false and mtxxi is true.
                    if (!mtxxh && mtxxi)
                    {
                        muegl(this, this, 0u, "");
                    }
                }
            }
        }

        public override string ToString()
        {
            // Returns the string that jjkxj.mudtt yields for this fixed id.
            return global::jjkxj.mudtt(45114);
        }

        /// <summary>
        /// Reconciles a series' axis reference with its axis index. Both are passed by ref, so
        /// mtybr and mtybs write straight into the series fields. A null or empty axis list, or a
        /// null series, returns false and changes nothing.
        /// </summary>
        private bool ResolveAxis<TAxis>(IList<TAxis> axes, SeriesBaseXY series, ref TAxis axis, ref int axisIndex) where TAxis : AxisXYBase
        {
            if (axes == null || axes.Count == 0 || series == null)
            {
                return false;
            }

            int maxAxesCount = axes.Count;

            // Check provided axis index
            if (axis == null && 0 <= axisIndex && axisIndex < maxAxesCount)
            {
                axis = axes[axisIndex];
                return true;
            }

            // Check provided reference Axis
            if (axis != null)
            {
                // Check provided index
                if (0 <= axisIndex)
                {
                    int nonNegativeIndex = axisIndex;
                    // The reference's real position replaces the stored index, and IndexOf returns
                    // -1 when the reference is not in the list.
                    axisIndex = axes.IndexOf(axis);

                    // Reference not in the list, fall back to the index
                    if (axisIndex < 0 && nonNegativeIndex < axes.Count)
                    {
                        axisIndex = nonNegativeIndex;
                        axis = axes[axisIndex];

                        return true;
                    }
                    else
                    {
                        // The found position is written back to the series' dependency property.
                        // If the axis sits at position 2 while the index said 0, the property
                        // becomes 2 and the result is true. If the axis is foreign and the index
                        // is 5 with 3 axes, the property becomes -1 and the result is false.
                        if (axis is AxisX)
                        {
                            series.SetCurrentValue(SeriesBaseXY.AssignXAxisIndexProperty, axisIndex);
                        }
                        else if (axis is AxisY)
                        {
                            series.SetCurrentValue(SeriesBaseXY.AssignYAxisIndexProperty, axisIndex);
                        }

                        if (0 <= axisIndex)
                        {
                            return true;
                        }
                    }
                }
                else // Negative index, keep the reference
                {
                    // With a negative index, a non-null reference is accepted as it is without
                    // checking that it is in the list.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves both X and Y axes for every series. The non-short-circuit |= makes both calls
        /// run for each series, and the result is true if any single resolution succeeded.
        /// </summary>
        internal bool mtybq()
        {
            bool changed = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                changed |= mtybr(series);
                changed |= mtybs(series);
            }

            return changed;
        }

        internal bool mtybr()
        {
            bool changed = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                changed |= mtybr(series);
            }

            return changed;
        }

        internal bool mtybs()
        {
            bool changed = false;
            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                changed |= mtybs(series);
            }

            return changed;
        }

        /// <summary>
        /// Resolves the X axis into mtwmv and m_iAssignXAxisIndex, returning ResolveAxis's success
        /// flag.
        /// </summary>
        internal bool mtybr(SeriesBaseXY series)
        {
            return ResolveAxis(m_listXAxes, series, ref series.mtwmv, ref series.m_iAssignXAxisIndex);
        }

        /// <summary>
        /// Resolves the Y axis into mtwmw and m_iAssignYAxisIndex, returning ResolveAxis's success
        /// flag.
        /// </summary>
        internal bool mtybs(SeriesBaseXY series)
        {
            return ResolveAxis(m_listYAxes, series, ref series.mtwmw, ref series.m_iAssignYAxisIndex);
        }

        /// <summary>
        /// Binds Y axes to segments of a segmented layout. It returns -1 when there are no Y axes
        /// or segments, or when the layout is not Segmented, and otherwise the position of an axis
        /// that got no segment.
        /// </summary>
        internal int mtybt()
        {
            int NumberOfYAxes = m_listYAxes == null ? 0 : m_listYAxes.Count;
            if (NumberOfYAxes <= 0)
            {
                return -1;
            }

            if (m_axisLayout.m_YAxesLayout != YAxesLayout.Segmented)
            {
                return -1;
            }

            // Segments
            var yAxisSegments = m_axisLayout.m_listYAxisSegments;
            int NumberOfSegments = yAxisSegments.Count;
            if (NumberOfSegments <= 0)
            {
                return -1;
            }

            int firstAssignNegative = -1;
            for (int c = 0; c < NumberOfYAxes; c++)
            {
                var ay = m_listYAxes[c];
                if (ay != null)
                {
                    int iSegmentIndex = -1;
                    if (ay.mudhr != null)
                    {
                        // A segment reference that is still in the segment list wins. The axis's
                        // index field and its SegmentIndex dependency property are updated to that
                        // position when they differ.
                        iSegmentIndex = yAxisSegments.IndexOf(ay.mudhr);
                        if (0 <= iSegmentIndex)
                        {
                            if (ay.m_iSegmentIndex == iSegmentIndex)
                            {
                                continue;
                            }
                            else
                            {
                                ay.m_iSegmentIndex = iSegmentIndex;
                                ay.SetCurrentValue(AxisY.SegmentIndexProperty, ay.m_iSegmentIndex);
                            }

                            continue;
                        }
                        else
                        {
                            // A reference to a segment no longer in the list is dropped, and the
                            // index is tried instead.
                            ay.mudhr = null;
                        }
                    }

                    // An in-range index picks the segment. With 2 segments and index 1, mudhr
                    // becomes segment 1.
                    if (0 <= ay.m_iSegmentIndex && ay.m_iSegmentIndex < NumberOfSegments)
                    {
                        ay.mudhr = yAxisSegments[ay.m_iSegmentIndex];
                        iSegmentIndex = ay.m_iSegmentIndex;
                    }

                    if (iSegmentIndex < 0)
                    {
                        // The variable is overwritten on each unresolved axis, so the value
                        // returned is the highest unresolved position. With 3 axes where axes 0
                        // and 2 have no segment, the result is 2.
                        firstAssignNegative = c;
                    }
                }
            }

            return firstAssignNegative;
        }

        /// <summary>
        /// Sets each annotation's Y axis reference from its m_iAssignYAxisIndex. An out-of-range
        /// index, an empty Y axis list or a null list gives a null reference; for example, index 2
        /// with 2 Y axes gives null.
        /// </summary>
        internal void mtybu()
        {
            var listYAxes = m_listYAxes;
            if (listYAxes != null)
            {
                if (listYAxes.Count > 0)
                {
                    if (m_listAnnotations != null)
                    {
                        foreach (AnnotationXY annotation in m_listAnnotations)
                        {
                            int yAxisIndex = annotation.m_iAssignYAxisIndex;
                            if (yAxisIndex >= 0 && yAxisIndex < listYAxes.Count)
                            {
                                annotation.mtwmw = listYAxes[yAxisIndex];
                            }
                            else
                            {
                                annotation.mtwmw = null;
                            }
                        }
                    }
                }
                else
                {
                    if (m_listAnnotations != null)
                    {
                        foreach (AnnotationXY annotation in m_listAnnotations)
                        {
                            annotation.mtwmw = null;
                        }
                    }
                }
            }
            else
            {
                if (m_listAnnotations != null)
                {
                    foreach (AnnotationXY annotation in m_listAnnotations)
                    {
                        annotation.mtwmw = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the width and the height of the text string, when printed on the ViewXY area using a DEFINED font.
        /// </summary>
        /// <param name="text">The defined text string.</param>
        /// <param name="font">The defined font.</param>
        /// <returns>PointInt where X=WidthOfTheText, and Y=HeightOfTheText.</returns>
        public PointInt MeasureText(string text, WpfFont font)
        {
            // Without mtqcj the size is reported as 0 by 0, and otherwise measurement is delegated
            // to mtqcj.
            if (mtqcj == null)
            {
                return new PointInt(0, 0);
            }

            return mtqcj.MeasureText(text, font);
        }

        /// <summary>
        /// Walks the view's bitmap fills and related per-object fields after the base pass.
        /// Annotations, axes, bands, markers and series entries are read without null checks.
        /// </summary>
        internal override void mtyqw()
        {
            base.mtyqw();

            // The map field mubkz is passed by ref to jjkrh.mttkn only when it is not negative and
            // mtqcj exists.
            if (mtqcj != null && m_map != null && 0 <= m_map.mubkz)
            {
                global::jjkrh.mttkn(mtqcj, ref m_map.mubkz);
            }

            // IntensityGridSeries
            if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
            {
                foreach (IntensityGridSeries intensityGrid in m_listIntensityGridSeries)
                {
                    if (intensityGrid != null)
                    {
                        // For each intensity grid, both muaaj and muaak are passed by ref to
                        // jjksk.mttrk and muadg is reset to -1. The same grids are visited again
                        // further down for their title fills.
                        global::jjksk.mttrk(ref intensityGrid.muaaj);
                        global::jjksk.mttrk(ref intensityGrid.muaak);
                        intensityGrid.muadg = -1;
                    }
                }
            }

            // Annotations
            if (m_listAnnotations != null)
            {
                foreach (AnnotationXY annotation in m_listAnnotations)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            // Axes
            if (m_listXAxes != null)
            {
                foreach (AxisX axis in m_listXAxes)
                {
                    if (axis.m_title != null && axis.m_title.m_fill != null && axis.m_title.m_fill.m_bitmapFill != null)
                    {
                        axis.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listYAxes != null)
            {
                foreach (AxisY axis in m_listYAxes)
                {
                    if (axis.m_title != null && axis.m_title.m_fill != null && axis.m_title.m_fill.m_bitmapFill != null)
                    {
                        axis.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            // Bands
            if (m_listBands != null)
            {
                foreach (Band band in m_listBands)
                {
                    if (band.m_fill != null && band.m_fill.m_bitmapFill != null)
                    {
                        band.m_fill.m_bitmapFill.mttkn();
                    }

                    if (band.m_title != null && band.m_title.m_fill != null && band.m_title.m_fill.m_bitmapFill != null)
                    {
                        band.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            // ChartEventMarkers
            if (m_listChartEventMarkers != null)
            {
                foreach (ChartEventMarker cem in m_listChartEventMarkers)
                {
                    if (cem.m_symbol != null)
                    {
                        // Event markers call mttsw on their symbol instead of mttkn on a fill.
                        cem.m_symbol.mttsw();
                    }
                }
            }

            // Series
            if (m_listAreaSeries != null)
            {
                foreach (var series in m_listAreaSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            // Bar and polygon series have a fill of their own as well as a title fill, and both
            // get mttkn; the other series types only have their title fill handled.
            if (m_listBarSeries != null)
            {
                foreach (var series in m_listBarSeries)
                {
                    if (series.m_fill != null && series.m_fill.m_bitmapFill != null)
                    {
                        series.m_fill.m_bitmapFill.mttkn();
                    }

                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listConstantLineSeries != null)
            {
                foreach (var series in m_listConstantLineSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listFreeformPointLineSeries != null)
            {
                foreach (var series in m_listFreeformPointLineSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listHighLowSeries != null)
            {
                foreach (var series in m_listHighLowSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listIntensityGridSeries != null)
            {
                foreach (var series in m_listIntensityGridSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listIntensityMeshSeries != null)
            {
                foreach (var series in m_listIntensityMeshSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listLineCollections != null)
            {
                foreach (var series in m_listLineCollections)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listPointLineSeries != null)
            {
                foreach (var series in m_listPointLineSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listPolygonSeries != null)
            {
                foreach (var series in m_listPolygonSeries)
                {
                    if (series.m_fill != null && series.m_fill.m_bitmapFill != null)
                    {
                        series.m_fill.m_bitmapFill.mttkn();
                    }

                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listSampleDataSeries != null)
            {
                foreach (var series in m_listSampleDataSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }

            if (m_listStockStickSeries != null)
            {
                foreach (var series in m_listStockStickSeries)
                {
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.mttkn();
                    }
                }
            }
        }

        internal override void mtwrs(int width, int height)
        {
            base.mtwrs(width, height);
            // Only a width change resets mtzrn to -1 on lite freeform line, lite line and sample
            // data block series. Going from 800x600 to 1024x600 resets them, while 800x600 to
            // 800x700 does not.
            if (mtxxo.Width != width)
            {
                if (m_listLiteFreeformLineSeries != null)
                {
                    foreach (var series in m_listLiteFreeformLineSeries)
                    {
                        series.mtzrn = -1;
                    }
                }

                if (m_listLiteLineSeries != null)
                {
                    foreach (var series in m_listLiteLineSeries)
                    {
                        series.mtzrn = -1;
                    }
                }

                if (m_listSampleDataBlockSeries != null)
                {
                    foreach (var series in m_listSampleDataBlockSeries)
                    {
                        series.mtzrn = -1;
                    }
                }
            }

            // The new size is stored after the comparison, so the next call compares against this
            // one.
            mtxxo.Width = width;
            mtxxo.Height = height;
        }

        /// <summary>
        /// Sets the height and margin-top of each Y axes individually.
        /// </summary>
        /// <returns>False if Y axes were not updated and recalculation was not required.</returns>
        internal bool mtybv()
        {
            // A missing mtqcj triggers one muegn pass. If mtqcj is still missing, the method
            // returns false.
            if (mtqcj == null)
            {
                muegn(this);
            }

            if (mtqcj == null)
            {
                return false;
            }

            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            int iSegmentsGap = 0;
            if (m_axisLayout != null)
            {
                yAxesLayout = m_axisLayout.m_YAxesLayout;
                iSegmentsGap = m_axisLayout.m_iSegmentsGap;
                if (yAxesLayout == YAxesLayout.Segmented)
                {
                    // Segmented layout is computed entirely by the axis layout object, and its
                    // result is returned.
                    return m_axisLayout.mtxrt(this);
                }
            }

            // m_listYAxes must not be null here. With no Y axes, or when legend boxes are
            // auto-spaced but mtxji is not available yet, nothing is laid out.
            int maxIndexOfYAxes = m_listYAxes.Count - 1;
            if (maxIndexOfYAxes < 0 || (m_bAutoSpaceLegendBoxes && mtqcj.mtuws.mtxji == null))
            {
                return false;
            }

            // The height left between the top and bottom margins is never allowed below 1 pixel.
            float iChartHeight = mtqcj.mturb - m_iMarginTop - m_iMarginBottom;
            if (iChartHeight < 1)
            {
                iChartHeight = 1;
            }

            float fAvailableHeight = iChartHeight;
            int marginTop = m_iMarginTop;
            bool changed = false;

            // Layered: every Y axis shares the same top and height. With auto-spaced legend boxes,
            // the first entries of mtxji and mtxjj are taken from the height, and the mtxji entry
            // also moves the top down.
            if (yAxesLayout == YAxesLayout.Layered)
            {
                if (m_bAutoSpaceLegendBoxes)
                {
                    iChartHeight -= mtqcj.mtuws.mtxji[0];
                    iChartHeight -= mtqcj.mtuws.mtxjj[0];

                    marginTop += (int)mtqcj.mtuws.mtxji[0];
                }

                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    if (m_listYAxes[i] != null)
                    {
                        changed |= (m_listYAxes[i].mudik != marginTop);
                        changed |= (m_listYAxes[i].mudij != iChartHeight);

                        m_listYAxes[i].mudik = marginTop;
                        m_listYAxes[i].mudij = iChartHeight;
                        m_listYAxes[i].mudii = true;
                    }
                }
            }
            else if (yAxesLayout == YAxesLayout.Stacked)
            {
                // Stacked: the gaps between axes are removed before the remaining height is split
                // evenly.
                iChartHeight -= maxIndexOfYAxes * iSegmentsGap;

                if (m_bAutoSpaceLegendBoxes)
                {
                    for (int i = 0; i <= maxIndexOfYAxes; i++)
                    {
                        iChartHeight -= mtqcj.mtuws.mtxji[i];
                        iChartHeight -= mtqcj.mtuws.mtxjj[i];
                    }
                }

                iChartHeight /= m_listYAxes.Count;
                // If an even share drops below 1 pixel, the unreduced height is split instead, the
                // gap becomes 0 and the mtxyc handler, if set, gets the averaged height.
                if (iChartHeight < 1)
                {
                    iChartHeight = fAvailableHeight / m_listYAxes.Count;

                    // Segment gap is 0 for now.
                    iSegmentsGap = 0;
                    if (mtxyc != null)
                    {
                        mtxyc(this, new YAxisGapChangedEventArgs() { AveragedHeight = iChartHeight });
                    }
                }

                // The exact per-axis pitch (height plus gap) is kept as a float, while the drawn
                // height is truncated to whole pixels.
                float fCandidateForIChartHeight = iChartHeight + iSegmentsGap;
                iChartHeight = (int)iChartHeight;

                float fOldIChartHeight = iChartHeight;

                // Compensation
                float fTotalFloat = 0;
                for (int i = 0; i < maxIndexOfYAxes; i++)
                {
                    if (m_bAutoSpaceLegendBoxes)
                    {
                        marginTop += (int)mtqcj.mtuws.mtxji[i];
                    }

                    // When the truncated heights lag the exact pitch position by more than one
                    // pixel, this axis gets one extra pixel. Example: area 600, margins 20 and 30,
                    // three axes, gap 10 gives a pitch of 186.67 and a height of 176. At i=1 the
                    // lag is 186.67 - 186 = 0.67, so no pixel is added.
                    if (1 < fCandidateForIChartHeight * i - fTotalFloat)
                    {
                        iChartHeight = fOldIChartHeight + 1;
                    }
                    else
                    {
                        iChartHeight = fOldIChartHeight;
                    }

                    changed |= (m_listYAxes[i].mudik != marginTop);
                    changed |= (m_listYAxes[i].mudij != iChartHeight);
                    // Once changed is true, every later axis in the loop is written.
                    if (changed)
                    {
                        m_listYAxes[i].mudik = marginTop;
                        m_listYAxes[i].mudij = iChartHeight;
                    }

                    marginTop += (int)iChartHeight + iSegmentsGap;
                    fTotalFloat += iChartHeight + iSegmentsGap;
                    if (m_bAutoSpaceLegendBoxes)
                    {
                        marginTop += (int)mtqcj.mtuws.mtxjj[i];
                    }
                }

                if (m_bAutoSpaceLegendBoxes)
                {
                    marginTop += (int)mtqcj.mtuws.mtxji[maxIndexOfYAxes];
                }

                // Compensation
                float iCompensation = mtqcj.mturb - m_iMarginBottom - marginTop;
                if (iCompensation < 0)
                {
                    iCompensation = 0;
                }

                changed |= (m_listYAxes[maxIndexOfYAxes].mudik != marginTop);
                changed |= (m_listYAxes[maxIndexOfYAxes].mudij != iCompensation);
                if (changed)
                {
                    m_listYAxes[maxIndexOfYAxes].mudik = marginTop;
                    m_listYAxes[maxIndexOfYAxes].mudij = iCompensation;
                    m_listYAxes[maxIndexOfYAxes].mudii = true;
                }

                if (m_bAutoSpaceLegendBoxes)
                {
                    m_listYAxes[maxIndexOfYAxes].mudij -= (int)mtqcj.mtuws.mtxjj[maxIndexOfYAxes];
                }
            }

            // The last axis height is clamped at 0, and its mudii flag is set even when nothing
            // changed.
            if (m_listYAxes[maxIndexOfYAxes].mudij < 0)
            {
                m_listYAxes[maxIndexOfYAxes].mudij = 0;
            }

            m_listYAxes[maxIndexOfYAxes].mudii = true;

            return changed;
        }

        // X-AxisX ///////////////////////////////////////////////////////////
        internal void mtybw(int size, LanneRen.wjugf device, bool invalidate = false)
        {
            mtxjk = 0;
            if (m_listXAxes != null && 0 < m_listXAxes.Count)
            {
                for (int i = 0; i < m_listXAxes.Count; i++)
                {
                    var x = m_listXAxes[i];
                    if (x.m_bVisible)
                    {
                        // With invalidate, the cached muddf, mucsg, mtyin and mucrn are cleared
                        // before the size is recomputed.
                        if (invalidate)
                        {
                            x.muddf = -1;
                            x.mucsg = 0;
                            x.mtyin = true;
                            x.mucrn = null;
                        }

                        x.muddf = x.muddz(m_axisLayout, i, x.m_dMinimum, x.m_dMaximum, device, size);
                        mtxjk += x.muddf;
                    }
                }
            }
        }

        // Y-AxisY ///////////////////////////////////////////////////////////
        internal void mtybx(LanneRen.wjugf device)
        {
            if (m_listYAxes != null && 0 < m_listYAxes.Count)
            {
                for (int i = 0; i < m_listYAxes.Count; i++)
                {
                    var y = m_listYAxes[i];
                    if (y.m_bVisible)
                    {
                        double tickPixselteTrationOut = 0;
                        // mudhu is recomputed on every call, and the out value from mudiv is
                        // discarded.
                        y.mudhu = y.mudiv(m_axisLayout, device, out tickPixselteTrationOut);

                        // mucrn is built only when it is null, from the height of the axis's graph
                        // segment. The label and top outputs are not used.
                        if (y.mucrn == null)
                        {
                            float fTop;
                            string sLabel;
                            float fHeight;
                            y.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
                            y.mucrn = y.mucqi(fHeight, out sLabel, device);
                        }
                    }
                }
            }
        }

        protected override Thickness GetZoomPadding()
        {
            // Zoom padding is zero on all four sides.
            return new Thickness(0, 0, 0, 0);
        }
    }
}
