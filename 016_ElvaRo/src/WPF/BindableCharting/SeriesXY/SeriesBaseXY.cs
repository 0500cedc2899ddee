/*
 * Abstract base for single-series XY chart series. It binds the series to one X axis and one Y
 * axis, keeping the stored axis indexes and the resolved axis references in step through the
 * dependency property callbacks, SetSubNodeOwners and UpdateAxisIndexes. It also converts between
 * data values and screen pixels to place a data cursor or find the point closest to the mouse.
 * Line segments are clipped to the graph rectangle and to excluded clip areas; CombineClipAreas
 * must fill m_aCombinedClipAreas before CheckAndModifyLinePointsInsideGraphRectangle can apply the
 * exclusions. Mouse events drive the interaction state machine, and a NaN-tolerant binary search
 * finds the nearest data index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

using ElvaRo.RenderingDefinitions;
using InternalEnums = ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.SeriesXY {
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Serie base class for single-series XY type charts
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("Event marker X or Y value has been changed.")]
    public abstract class SeriesBaseXY : HighlightingItemBase, Views.ILegendBoxObjectContainer {
        #region delegates
        /// <summary>
        /// The delegate to use for handlers that receive the BeforeSeriesRendering event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the BeforeSeriesRendering event.")]
        public delegate void BeforeSeriesRenderingEventHandler(object sender, BeforeSeriesRenderingEventArgs e);
        #endregion

        #region BeforeSeriesRendering event
        /// <summary>
        /// Occurs just before the rendering of the series takes place.
        /// </summary>
        [Description("Occurs just before the rendering of the series takes place.")]
        [field: NonSerialized]
        public event BeforeSeriesRenderingEventHandler BeforeSeriesRendering;
        #endregion

    #region Initialization

        /// <summary>
        /// Constructor for SeriesBaseXY class.
        /// </summary>
        protected SeriesBaseXY() {
        }

        /// <summary>
        /// Constructor for SeriesBaseXY class.
        /// </summary>
        /// <param name="owner">Chart this belongs to.</param>
        protected SeriesBaseXY(IChartNode owner)
            : base(owner) {
        }

        /// <summary>
        /// Initializes the object - called from constructor.
        /// </summary>
        protected virtual void Construct() {
            // The legend box object wraps this series. The implicit conversion and
            // GetLegendBoxObject hand it out, FreeLegendBoxIconData resets its rectangles, and
            // Dispose disposes it.
            m_lbMouseObject = new Views.LegendBoxObject(this);
            m_lockDataPoints = new object();
            // The comparison delegate is created once and kept in a field, so CombineClipAreas can
            // sort with it on every call without converting the method group again.
            m_clipAreaComparison = CompareClipArea;
        }

        #endregion

    #region Cleanup

        /// <see cref="ChartNode.Dispose(bool)">See documentation for the base method.</see>
        protected override void Dispose(bool disposing) {
            // Only the legend box object is disposed, and only when disposing is true. The
            // references below are cleared on both paths, so a finalizer-path call also drops the
            // axes.
            if (disposing) {
                if (m_lbMouseObject != null) {
                    m_lbMouseObject.Dispose();
                }
            }
            m_lbMouseObject = null;
            m_axisX = null;
            m_axisY = null;
            // Both stored indexes get -100, which is below the lowest value ValidateAxisIndex
            // accepts (-1). SetXAxisIndex and SetYAxisIndex would neither clear nor resolve an
            // axis from it, because it is neither -1 nor in the range 0 to count - 1.
            m_iAssignYAxisIndex = -100;
            m_iAssignXAxisIndex = -100;
            // The base disposal runs only after this class has released its own legend box object
            // and axis references.
            base.Dispose(disposing);
        }

        #endregion

        #region Title management

        /// <summary>
        /// Creates the default title object and assigns it to the TitleText dependency property.
        /// </summary>
        protected virtual void CreateTitle() {
        }

        /// <summary>
        /// Changes the title object for this series and disposes the old one.
        /// </summary>
        /// <param name="title">Reference to member variable storing the title object.</param>
        /// <param name="value">New title object.</param>
        internal void SetTitle(ref Titles.SeriesTitle title, Titles.SeriesTitle value) {
            // The old title is disposed only when it is a different object. Passing in the title
            // already held therefore keeps it alive instead of disposing the object that is about
            // to be stored again.
            if (title != null && title != value) {
                title.Dispose();
            }
            title = value;
            if (title != null) {
                // Giving the new title this series as its owner lets its property changes reach
                // this series through ChildPropertyChanged.
                title.SetSubNodeOwners(this);
            } else {
                // Passing null falls back to CreateTitle. In this class that method does nothing,
                // so a series without an override is left with a null title.
                CreateTitle();
            }
        }

        #endregion

        #region Axis index and reference

        /// <summary>
        /// Updates the axisX and axisY references by looking up the stored indexes of the axis reference properties.
        /// </summary>
        internal void UpdateAxisIndexes(Views.ViewXY.ViewXY viewXY) {
            // Reverse lookup from axis references to list positions. For example, if m_axisY now
            // sits at position 2, the index becomes 2 and the dependency property is updated with
            // SetCurrentValue, which keeps any binding on it. When IndexOf returns -1, the stored
            // index is left untouched. The callback fired by SetCurrentValue resolves the same
            // axis again, so it sees no change and does not invalidate.
            if (m_axisY != null && viewXY.m_listYAxes != null) {
                int y = viewXY.m_listYAxes.IndexOf(m_axisY);
                if (y >= 0) {
                    m_iAssignYAxisIndex = y;
                    SetCurrentValue(AssignYAxisIndexProperty, m_iAssignYAxisIndex);
                }
            }
            if (m_axisX != null && viewXY.m_listXAxes != null) {
                int x = viewXY.m_listXAxes.IndexOf(m_axisX);
                if (x >= 0) {
                    m_iAssignXAxisIndex = x;
                    SetCurrentValue(AssignXAxisIndexProperty, m_iAssignXAxisIndex);
                }
            }
        }

        /// <summary>
        /// Check that there is a owner (drawing) view, a valid chart and that both axes are assigned.
        /// </summary>
        internal bool OwnerAndChartValidAndAxesNotNull(Views.ViewBase view) {
            // A series drawn by a view other than its owner is an error and throws. A null owner
            // or a null view makes the method return false instead.
            if (this.m_owner != null && view != null && m_owner != view) {
                throw new ChartException(this, MessageType.InvalidOwnerViewForItem, "Drawing View not same as owner view.", true);
            }
            // All five conditions must hold before rendering or cursor code dereferences m_chart,
            // m_axisX or m_axisY.
            return m_owner != null && m_owner == view && m_chart.IsValidRef() && m_axisX != null && m_axisY != null;
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context) {
            // The three fields set here are [NonSerialized], so they come back null after
            // deserialization. They are recreated here with the same assignments as Construct.
            m_lbMouseObject = new Views.LegendBoxObject(this);
            m_lockDataPoints = new object();
            m_clipAreaComparison = CompareClipArea;
        }

        /// <summary>
        /// By default the series does not show a title in the legend box and reports empty text
        /// through the out parameter. Subclasses that own a title override this and the accessors
        /// that follow.
        /// </summary>
        internal virtual bool IsTitleShownInLegendBox(out string titleText) {
            titleText = "";
            return false;
        }

        /// <summary>
        /// Gray is the fallback title colour when a subclass has no title of its own.
        /// </summary>
        internal virtual ColorRD GetTitleTextColor() {
            return ColorRD.Gray;
        }

        internal virtual Titles.SeriesTitle GetTitle() {
            return null;
        }

        /// <summary>
        /// The data cursor label uses the title text colour unless a subclass overrides this
        /// method.
        /// </summary>
        internal virtual ColorRD GetDataCursorLabelColor() {
            return GetTitleTextColor();
        }

        internal virtual string GetTitleText() {
            return "";
        }

        /// <summary>
        /// Resolves a Y axis index to an axis reference and returns true only when the reference
        /// actually changed. With three Y axes, the value 1 picks m_listYAxes[1] and the value -1
        /// clears the axis. The value 5 is stored but leaves m_axisY as it was. Without a valid
        /// chart only the index is stored; SetSubNodeOwners resolves it later.
        /// </summary>
        private bool SetYAxisIndex(int value) {
            if (m_chart.IsValidRef()) {
                Axes.AxisY oldAxisY = m_axisY;

                if (value == -1) {
                    m_axisY = null;
                }
                else {
                    // A missing view or list, or an index of count or more, keeps the previous
                    // axis reference rather than clearing it.
                    if (m_chart.m_viewXY != null && m_chart.m_viewXY.m_listYAxes != null && value >= 0 && value < m_chart.m_viewXY.m_listYAxes.Count) {
                        m_axisY = m_chart.m_viewXY.m_listYAxes[value];
                    }
                }

                // The index is stored even when it did not resolve, so it can be resolved again
                // once the axis list grows.
                m_iAssignYAxisIndex = value;

                if (m_axisY != oldAxisY) {
                    return true;
                }
            }
            else {
                m_iAssignYAxisIndex = value;
            }
            return false;
        }

        /// <summary>
        /// Mirrors SetYAxisIndex for the X axis. It returns true only when m_axisX changes to a
        /// different reference.
        /// </summary>
        private bool SetXAxisIndex(int value) {
            if (m_chart.IsValidRef()) {
                Axes.AxisX oldAxisX = m_axisX;

                if (value == -1) {
                    m_axisX = null;
                }
                else {
                    if (value >= 0) {
                        // A missing view or X axis list is treated as a count of 0, so every
                        // non-negative index fails the range check and the current axis is kept.
                        if (value < (m_chart.m_viewXY != null && m_chart.m_viewXY.m_listXAxes != null ? m_chart.m_viewXY.m_listXAxes.Count : 0)) {
                            m_axisX = m_chart.m_viewXY.m_listXAxes[value];
                        }
                    }
                }

                m_iAssignXAxisIndex = value;

                if (m_axisX != oldAxisX) {
                    return true;
                }
            }
            else {
                m_iAssignXAxisIndex = value;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the owner is not a ViewXY.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public Views.ViewXY.ViewXY OwnerView => m_owner as Views.ViewXY.ViewXY;

        #endregion

        #region Constants, variables and properties

        /// <summary>
        /// Not serialized. After deserialization, SetSubNodeOwners resolves it again from
        /// m_iAssignYAxisIndex.
        /// </summary>
        [NonSerialized]
        internal Axes.AxisY m_axisY;

        [NonSerialized]
        internal Axes.AxisX m_axisX;

        /// <summary>
        /// Field copy of the AssignYAxisIndex dependency property, updated by SetYAxisIndex and
        /// UpdateAxisIndex, so hot paths avoid GetValue.
        /// </summary>
        internal int m_iAssignYAxisIndex;

        internal int m_iAssignXAxisIndex;

        /// <summary>
        /// Mirrors LimitYToStackSegment. When set, hit testing and line clipping use the Y axis
        /// segment's top and height instead of the full graph height.
        /// </summary>
        internal bool m_bLimitYToStackSegment;

        internal int m_iLegendBoxIndex;

        /// <summary>
        /// Passed as the continuousOverScaleBreak argument when CalculateYCoordinate turns
        /// neighbouring data x values into screen x.
        /// </summary>
        internal bool m_bContinuousOverScaleBreak;

        [NonSerialized]
        private Comparison<ClipArea> m_clipAreaComparison;

        [NonSerialized]
        internal int m_iIndexToClosestDataPointForDataCursor;

        [NonSerialized]
        internal Views.LegendBoxObject m_lbMouseObject;

        /// <summary>
        /// Position of the cursor's closest point along the matched segment, as a fraction of the
        /// segment length. UpdateIndexesAndDistanceToClosestPoint and UpdateClosestDistance write
        /// it.
        /// </summary>
        [NonSerialized]
        internal float m_fRelativeDistanceFrom1To2ndPointWithCursor;

        /// <summary>
        /// Conversion operator to return object Views.LegendBoxObject for a series.
        /// </summary>
        /// <param name="s">Series reference.</param>
        /// <returns>Reference to object Views.LegendBoxObject.</returns>
        public static implicit operator Views.LegendBoxObject(SeriesBaseXY s) {
            // After Dispose this returns null, because Dispose clears the field.
            return s.m_lbMouseObject;
        }

        Views.LegendBoxObject Views.ILegendBoxObjectContainer.GetLegendBoxObject() {
            return m_lbMouseObject;
        }

        internal bool m_bAddingPoints;

        #endregion

        /// <summary>
        /// The default true matches the DisableDragToAnotherAxis default.
        /// InteractiveDeviceStateChanged starts a drag only while this is false.
        /// </summary>
        internal bool m_bDisableDragging = true;

        /// <summary>
        /// Mirrors ShowInLegendBox; the default matches the dependency property's default of true.
        /// </summary>
        internal bool m_bShowInLegendBox = true;

        /// <summary>
        /// Mirrors IncludeInAutoFit; the default matches the dependency property's default of true.
        /// </summary>
        internal bool m_bIncludeInAutoFit = true;

        /// <summary>
        /// The clip areas exactly as given. They may overlap, run in either direction, or mix X and
        /// Y areas. SetClipAreas and ClipAreasChanged replace this reference.
        /// </summary>
        internal ClipAreaList m_aClipAreas = new ClipAreaList();

        /// <summary>
        /// Merged and sorted copy of m_aClipAreas built by CombineClipAreas. It is null when there
        /// are no clip areas, which makes the clipping code skip all exclusions.
        /// </summary>
        [NonSerialized]
        internal ClipAreaList m_aCombinedClipAreas = new ClipAreaList();

        #region Abstract overrides
        /// <summary>
        /// Clear the series data.
        /// </summary>
        public abstract void Clear();
        #endregion

        /// <summary>
        /// Not serialized, so OnDeserialized gives it a new lock object after loading.
        /// </summary>
        [NonSerialized]
        internal object
            m_lockDataPoints = new object();

        internal object
            m_lockPointsChanged = new object();

        /// <summary>
        /// Notifies the chart that the series data has changed.
        /// </summary>
        public virtual void InvalidateData() {
            // Passes this series as both relayer and source. ChildPropertyChanged therefore takes
            // its source == this branch and ORs 32 into the flags before forwarding them to the
            // base.
            ChildPropertyChanged(this, this, 65568u, "");
        }

        internal virtual void FreeDrawData(bool engineChanged = false) {
            // At this level only the legend box icon data is released. Subclasses that hold render
            // data override this method.
            FreeLegendBoxIconData();
        }

        internal virtual void FreeLegendBoxIconData() {
            // The null check is needed because Dispose sets m_lbMouseObject to null. Emptying both
            // rectangles stops stale hit areas from matching until layout runs again.
            if (m_lbMouseObject != null) {
                // Reset data cursor sensitive area rect.
                m_lbMouseObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
                m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
            }
        }

        internal virtual int GetPointCount() {
            // Placeholder accessors: they assert in debug builds and return 0 or NaN in release.
            // Series that hold data must override them.
            Debug.Assert(false);
            return 0;
        }

        internal virtual long GetPointCountLong() {
            Debug.Assert(false);
            return 0;
        }

        internal virtual PointDouble2D GetSeriesDataPointFromIndex(int index) {
            Debug.Assert(false);
            return new PointDouble2D(double.NaN, double.NaN);
        }

        internal virtual PointDouble2D GetSeriesDataPointFromIndex(long index) {
            // DigitalLineSeries asserts here. Every other series narrows the long index with an
            // unchecked cast and calls the int overload, so callers must keep indexes within int
            // range.
            if (this is DigitalLineSeries) {
                Debug.Assert(false);
                return new PointDouble2D(double.NaN, double.NaN);
            }
            return GetSeriesDataPointFromIndex((int)index);
        }

        // Optimized to return only the x-value.
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual double GetSeriesXFromIndex(int index) {
            Debug.Assert(false);
            return double.NaN;
        }

        /// <summary>
        /// Computes the screen y for a data cursor placed at fCenterX. Without interpolation it
        /// returns the middle of the column's vertical span. With interpolation it either snaps
        /// fCenterX to the nearest data x or interpolates between the column's edge point and its
        /// neighbour on the cursor's side. Digital series use the step value of the neighbour
        /// nearer in x, and block series add m_dOffset to every y.
        /// </summary>
        internal virtual int CalculateYCoordinate(ref float fCenterX, bool isDigitalSeries, LineSeriesCoordinateSolveResult lssr, DigitalLineSeriesCoordinateSolveResult lssrDigital, bool bInterpolateY, double xMin, double xMax, AxisRange axisRange = null) {
            // With no range given, the axis range is looked up at the cursor pixel for its sweep
            // page. When a range is found, its bounds replace xMin and xMax.
            if (axisRange == null) {
                int sweepPageIndex = m_axisX.GetSweepPageIndexFromCoordinate(fCenterX);
                axisRange = m_axisX.GetAxisRangeOnPoint((int)(fCenterX), 0, sweepPageIndex, true);
            }
            if (axisRange != null) {
                xMin = axisRange.Minimum;
                xMax = axisRange.Maximum;
            }

            // Digital series read the long point count; all other series read the int count.
            long actualPointCount = isDigitalSeries ? GetPointCountLong() : GetPointCount();
            // Null for series that are not block series. The non-digital paths check it before
            // adding the block's y offset.
            BlockSeriesBase thisBlock = this as BlockSeriesBase;

            // The cursor pixel converted to a data x. The digital branches use it to choose
            // between the two neighbouring points.
            m_axisX.CoordToValueNonDPI((int)fCenterX, out double dXAtCoordX, false);

            int coordCenterY = 0;
            float fNearestX;
            float fCoordTop, fCoordBottom;
            // Only one of the two solve results is relevant, so its nearest x and vertical span
            // are copied into shared locals.
            if (isDigitalSeries) {
                fNearestX = lssrDigital.NearestX;
                fCoordTop = lssrDigital.CoordTop;
                fCoordBottom = lssrDigital.CoordBottom;
            }
            else {
                fNearestX = lssr.NearestX;
                fCoordTop = lssr.CoordTop;
                fCoordBottom = lssr.CoordBottom;
            }

            // Interpolation is off: use the column's vertical midpoint. For example, top 100 and
            // bottom 140 give 120.
            if (bInterpolateY) {
                float fInterpolateXMin = fNearestX;
                float fInterpolateXMax = fNearestX;

                float fLeftX, fRightX, fLeftY, fRightY; 

                // Snap tolerance of one pixel. A cursor at 200.4 rounds to 200, so a nearest x
                // from 199 to 201 snaps fCenterX to it, and y comes from that data point or from
                // the column's midpoint.
                int tolerance = 1;
                if (MathRoutines.RoundToInt(fCenterX) - tolerance <= fNearestX && MathRoutines.RoundToInt(fCenterX) + tolerance >= fNearestX) {
                    fCenterX = fNearestX;
                    if (isDigitalSeries) {
                        PointDouble2D pd1 = GetSeriesDataPointFromIndex(lssrDigital.MinIndex);
                        coordCenterY = (int)m_axisY.ValueToCoordNonDPI(pd1.m_Y + thisBlock.m_dOffset);
                    }
                    else {
                        // A non-digital column may draw several points, so its vertical midpoint
                        // is used instead of a single point's y.
                        coordCenterY = MathRoutines.RoundToInt((fCoordTop + fCoordBottom) / 2);
                    }
                }
                else if (fNearestX < fCenterX && m_axisX.m_bReversed || fCenterX < fNearestX && !(m_axisX.m_bReversed)) {
                    long otherIndex = isDigitalSeries? lssrDigital.MinIndex - 1 : lssr.MinIndex - 1;
                    // There is no previous point, so the cursor snaps to the first point of the
                    // column.
                    if (otherIndex < 0) {
                        fCenterX = fNearestX;
                        PointDouble2D pd1 = isDigitalSeries? GetSeriesDataPointFromIndex(lssrDigital.MinIndex) : GetSeriesDataPointFromIndex(lssr.MinIndex);
                        if (thisBlock != null)
                            pd1.m_Y += thisBlock.m_dOffset;
                        coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd1.m_Y));
                    }
                    else if (otherIndex < actualPointCount - 1) {
                        PointDouble2D pd1 = GetSeriesDataPointFromIndex(otherIndex);
                        PointDouble2D pd2 = GetSeriesDataPointFromIndex(otherIndex + 1);
                        if (isDigitalSeries) {
                            // Digital data is a step signal, so instead of interpolating it takes
                            // the y of whichever neighbour's x is closer to the cursor's data x.
                            if (Math.Abs(pd1.m_X - dXAtCoordX) <= Math.Abs(pd2.m_X - dXAtCoordX))
                                coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd1.m_Y + thisBlock.m_dOffset));
                            else
                                coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd2.m_Y + thisBlock.m_dOffset));
                        }
                        else {
                            if (thisBlock != null) {
                                pd1.m_Y += thisBlock.m_dOffset;
                                pd2.m_Y += thisBlock.m_dOffset;
                            }
                            // The out arguments arrive in the order x difference, y difference,
                            // left x, right x, left y, right y. Here fLeftX receives the x
                            // difference, fRightX the y difference, and fInterpolateXMin and
                            // fInterpolateXMax the ordered screen x ends.
                            CalculateYCoordinateValues(pd1, pd2, m_bContinuousOverScaleBreak, out fLeftX, out fRightX, out fInterpolateXMin, out fInterpolateXMax, out fLeftY, out fRightY, axisRange);
                            // A span under one pixel would make the division unstable, so the two
                            // ends' y values are averaged instead.
                            if (-1 < fLeftX && fLeftX < 1) {
                                coordCenterY = (int)((fLeftY + fRightY) / 2);
                            }
                            else {
                                // Linear interpolation from the left end. For example, left (100,
                                // 50), right (110, 70) and cursor 104 give 50 + 4 / 10 * 20 = 58.
                                coordCenterY = (int)(fLeftY + (fCenterX - fInterpolateXMin) / fLeftX * fRightX);
                                // When the left y lies outside int range, the value is recomputed
                                // from the right end, so the far-away coordinate does not feed the
                                // cast.
                                if (fLeftY < -2147483648.0f || 2147483647.0f < fLeftY) {
                                    coordCenterY = (int)(fRightY - ((fInterpolateXMax - fCenterX) / fLeftX * fRightX));
                                }
                            }
                        }
                    }
                    else {
                        // There is no next point, so the cursor snaps to the last data point.
                        fCenterX = fNearestX;
                        PointDouble2D pd1 = isDigitalSeries ? GetSeriesDataPointFromIndex(actualPointCount - 1) : GetSeriesDataPointFromIndex((int)actualPointCount - 1);
                        if (thisBlock != null)
                            pd1.m_Y += thisBlock.m_dOffset;
                        coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd1.m_Y));
                    }
                }
                else {
                    // The cursor lies after the column in data order, so the pair is the column's
                    // last index (MinIndex + PointCount - 1) and the point after it.
                    long otherIndex = isDigitalSeries ? lssrDigital.MinIndex + lssrDigital.PointCount - 1 : lssr.MinIndex + lssr.PointCount - 1;
                    if (otherIndex < actualPointCount - 1) {
                        PointDouble2D pd1 = GetSeriesDataPointFromIndex(otherIndex);
                        PointDouble2D pd2 = GetSeriesDataPointFromIndex(otherIndex + 1);
                        if (isDigitalSeries) {
                            // Step behaviour: the left point's value holds until its x reaches the
                            // cursor's data x, otherwise the right point's value is used.
                            if (pd1.m_X <= dXAtCoordX) {
                                coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd1.m_Y + thisBlock.m_dOffset));
                            }
                            else {
                                coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd2.m_Y + thisBlock.m_dOffset));
                            }
                        }
                        else {
                            if (thisBlock != null) {
                                pd1.m_Y += thisBlock.m_dOffset;
                                pd2.m_Y += thisBlock.m_dOffset;
                            }
                            CalculateYCoordinateValues(pd1, pd2, m_bContinuousOverScaleBreak, out fLeftX, out fRightX, out fInterpolateXMin, out fInterpolateXMax, out fLeftY, out fRightY, axisRange);
                            if (-1 < fLeftX && fLeftX < 1) {
                                coordCenterY = (int)((fLeftY + fRightY) / 2);
                            }
                            else {
                                coordCenterY = (int)(fLeftY + (fCenterX - fInterpolateXMin) / fLeftX * fRightX);
                            }
                        }
                    }
                    else {
                        // The column's last index is at or past the final point, so the cursor
                        // snaps to the last data point.
                        fCenterX = fNearestX;
                        PointDouble2D pd1 = isDigitalSeries ? GetSeriesDataPointFromIndex(actualPointCount - 1) : GetSeriesDataPointFromIndex((int)actualPointCount - 1);
                        if (thisBlock != null)
                            pd1.m_Y += thisBlock.m_dOffset;
                        coordCenterY = (int)(m_axisY.ValueToCoordNonDPI(pd1.m_Y));
                    }
                }
            }
            else {
                // Without interpolation y is the rounded midpoint of the column's top and bottom.
                coordCenterY = MathRoutines.RoundToInt((fCoordTop + fCoordBottom) / 2);
            }
            return coordCenterY;
        }

        /// <summary>
        /// Converts two data points to screen coordinates and orders them by screen x, because a
        /// reversed axis can place the right point first. For example, x coordinates 300 and 200
        /// are swapped together with their y values, giving an x difference of 100.
        /// </summary>
        internal void CalculateYCoordinateValues(PointDouble2D pointLeft, PointDouble2D pointRight, bool continuousOverScaleBreak, out float fXDiff, out float fYDiff, out float fLeftX, out float fRightX, out float fLeftY, out float fRightY, AxisRange axisRange = null) {
            fLeftX = m_axisX.ValueToCoordNonDPI(pointLeft.m_X, continuousOverScaleBreak, axisRange);
            fRightX = m_axisX.ValueToCoordNonDPI(pointRight.m_X, continuousOverScaleBreak, axisRange);
            fLeftY = m_axisY.ValueToCoordNonDPI(pointLeft.m_Y);
            fRightY = m_axisY.ValueToCoordNonDPI(pointRight.m_Y);

            if (fRightX < fLeftX) {
                RenderingEngine.Tools.Swap(ref fLeftX, ref fRightX);
                RenderingEngine.Tools.Swap(ref fLeftY, ref fRightY);
            }
            fXDiff = fRightX - fLeftX;
            fYDiff = fRightY - fLeftY;
        }

        /// <summary>
        /// Same ordering and differences for points that are already in screen coordinates, without
        /// any axis conversion.
        /// </summary>
        internal void CalculateYCoordinateValues(PointFloat pointLeft, PointFloat pointRight, out float fXDiff, out float fYDiff, out float fLeftX, out float fRightX, out float fLeftY, out float fRightY) {
            fLeftX = pointLeft.X;
            fRightX = pointRight.X;
            fLeftY = pointLeft.Y;
            fRightY = pointRight.Y;

            if (fRightX < fLeftX) {
                RenderingEngine.Tools.Swap(ref fLeftX, ref fRightX);
                RenderingEngine.Tools.Swap(ref fLeftY, ref fRightY);
            }
            fXDiff = fRightX - fLeftX;
            fYDiff = fRightY - fLeftY;
        }

        /// <summary>
        /// Sets the clip area list to be used for clipping.
        /// </summary>
        /// <param name="clipAreas">List of clip areas to use.</param>
        public void SetClipAreas(ClipAreaList clipAreas) {
            // Writes the field directly, not the ClipAreas dependency property, so the property
            // keeps its earlier value while GetClipAreas returns the new list. The merged list is
            // not rebuilt here; that needs CombineClipAreas.
            m_aClipAreas = clipAreas;
            ChildPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Gets the clip area list to be used for clipping.
        /// </summary>
        public ClipAreaList GetClipAreas() {
            return m_aClipAreas;
        }

        /// <summary>
        /// Merges overlapping clip areas of the same direction into single ranges sorted by start.
        /// For example, X areas [5,10], [8,12] and [20,25] become [5,12] and [20,25]. An absent or
        /// empty list sets the merged list to null, so clipping then skips exclusions.
        /// </summary>
        internal void CombineClipAreas() {
            if (m_aClipAreas != null && m_aClipAreas.Count > 0) {
                // Sorted by begin.
                List<ClipArea> ccl = new List<ClipArea>(m_aClipAreas);
                // Sorting by normalised begin lets each area absorb only the later entries that
                // follow it.
                ccl.Sort(m_clipAreaComparison);

                ClipAreaList combList = new ClipAreaList();

                // Holds the positions already absorbed into an earlier area, so they are neither
                // emitted again nor merged twice.
                HashSet<int> set = new HashSet<int>(ccl.Count);

                for (int i = 0; i < ccl.Count; i++) {
                    if (!set.Contains(i)) {
                        ClipArea cai = ccl[i];
                        double minTmp = cai.m_Begin;
                        double maxTmp = cai.m_End;
                        // Areas given with End before Begin are normalised before their bounds
                        // widen the merged range.
                        if (maxTmp < minTmp) {
                            RenderingEngine.Tools.Swap(ref minTmp, ref maxTmp);
                        }
                        
                        for (int j = i + 1; j < ccl.Count; j++) {
                            if (!set.Contains(j) && ClipAreasOverlaps(cai, ccl[j])) {
                                set.Add(j);
                                // Both ends of the absorbed area are checked with Min and Max, so
                                // a reversed area still widens the range correctly.
                                minTmp = Math.Min(minTmp, ccl[j].m_Begin);
                                minTmp = Math.Min(minTmp, ccl[j].m_End);

                                maxTmp = Math.Max(maxTmp, ccl[j].m_End);
                                maxTmp = Math.Max(maxTmp, ccl[j].m_Begin);
                            }
                        }

                        cai.m_Begin = minTmp;
                        cai.m_End = maxTmp;

                        combList.Add(cai);
                    }
                }

                m_aCombinedClipAreas = combList;
            }
            else {
                m_aCombinedClipAreas = null;
            }
        }

        // Assumes that c1.End > c1.Begin and c2.End > c2.Begin - Note: NOT like other overlapping detection -- See in legend box.
        private bool ClipAreasOverlaps(ClipArea c1, ClipArea c2) {
            // In case Begin is bigger than End, lets swap them to mitigate confusion.
            if (c1.m_End < c1.m_Begin) {
                // Swaps a reversed area so the four containment tests can assume Begin <= End.
                // Areas of different directions never count as overlapping.
                RenderingEngine.Tools.Swap(ref c1.m_End, ref c1.m_Begin);
            }
            if (c2.m_End < c2.m_Begin) {
                RenderingEngine.Tools.Swap(ref c2.m_End, ref c2.m_Begin);
            }

            // Don't combine if different types.
            if (c1.m_ClipDirection == c2.m_ClipDirection) {
                // Two ranges overlap if either end of one lies inside the other. The tests are
                // inclusive, so touching ranges such as [0,5] and [5,8] overlap and get merged.
                if ((c2.m_Begin <= c1.m_Begin) && c1.m_Begin <= c2.m_End) {
                    return true;
                }
                else if ((c2.m_Begin <= c1.m_End) && c1.m_End <= c2.m_End) {
                    return true;
                }
                else if ((c1.m_Begin <= c2.m_Begin) && c2.m_Begin <= c1.m_End) {
                    return true;
                }
                else if ((c1.m_Begin <= c2.m_End) && c2.m_End <= c1.m_End) {
                    return true;
                }
            }
            return false;
        }

        // Assumes that c1.End > c1.Begin and c2.End > c2.Begin.
        private int CompareClipArea(ClipArea c1, ClipArea c2) {
            // In case Begin is bigger than End, lets swap them to mitigate confusion.
            if (c1.m_End < c1.m_Begin) {
                // Areas are ordered by their normalised Begin only. Equal begins compare as 0, and
                // List.Sort does not keep the input order for such ties.
                RenderingEngine.Tools.Swap(ref c1.m_End, ref c1.m_Begin);
            }
            if (c2.m_End < c2.m_Begin) {
                RenderingEngine.Tools.Swap(ref c2.m_End, ref c2.m_Begin);
            }

            if (c1.m_Begin < c2.m_Begin) {
                return -1;
            }
            else if (c2.m_Begin < c1.m_Begin) {
                return 1;
            }
            else {
                return 0;
            }
        }

        /// <see cref="UserInteractiveObject.InteractiveDeviceStateChanged">See documentation for the base method.</see>
        /// <param name="dontAllowCursorChange">Flag buildup from what ever has happened. If this is true then no cursor change is allowed.</param>
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Common.InternalEnums.PositionOverStatus positionOverStatus, bool dontAllowCursorChange, bool isOutsideGraphArea, bool isCursorInsideResizingMargin) {
            // A hidden series ignores device events. Turning off user interaction also resets the
            // state to Idle, while a hidden series that still allows interaction keeps its current
            // state.
            if (!m_bVisible || !m_bUserInteraction) {
                if (!m_bUserInteraction) {
                    m_interactionState = InteractionState.Idle;
                }
                return false;
            }

            // The base result is the starting return value, and the branches below can only set it
            // to true.
            bool overridden = base.InteractiveDeviceStateChanged(eventArgs, eventType, positionOverStatus, dontAllowCursorChange, isOutsideGraphArea, isCursorInsideResizingMargin);

            //DRAG BEGIN
            if (!m_bDisableDragging && m_interactionState == InteractionState.Selecting && eventType == UserInteractiveDeviceEventType.Moved && (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)) > 5) {
                m_interactionState = InteractionState.Drag;
                SetItemDragStartPosition();
                overridden = true;
            }
            //DRAG END

            if (!dontAllowCursorChange) {
                // The cursor shape is updated only when the earlier handlers left the change
                // allowed.
                SetProperCursor();
            }

            // A click counts only if an interaction was in progress, the pointer is still over the
            // series and it moved 5 pixels or less. Moving off the series resets the state to
            // Idle, and a larger move with the pointer still over the series leaves the state as
            // it is.
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked || eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked) {
                if (m_enumPrevState != InteractionState.Idle) {
                    if (m_bMouseOver && (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)) <= 5) {
                        if (eventType == UserInteractiveDeviceEventType.ButtonClicked) {
                            m_interactionState = InteractionState.LeftButtonClicked;
                        }
                        else {
                            m_interactionState = InteractionState.LeftButtonDoubleClicked;
                        }
                    }
                    else if (!m_bMouseOver) {
                        m_interactionState = InteractionState.Idle;
                    }
                    overridden = true;
                }
                // continue raising event if mouse not over, because object might be drag target even if mouse not over
            }
            else if (eventType == UserInteractiveDeviceEventType.ButtonUp) {
                // Releasing the button ends a drag with the Release state.
                if (m_interactionState == InteractionState.Drag) {
                    m_interactionState = InteractionState.Release;
                    overridden = true;
                }

                if (m_enumPrevState != InteractionState.Idle) {
                    if (m_bMouseOver && (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY)) <= 5) {
                        m_interactionState = InteractionState.Release;
                    }
                    else if (!m_bMouseOver) {
                        m_interactionState = InteractionState.Idle;
                    }
                    overridden = true;
                }
                // continue raising event if mouse not over, because object might be drag source even if mouse not over
            }

            // Any state change flags the series for redraw, for example so that highlighting can
            // follow.
            if (m_interactionState != m_enumPrevState) {
                m_bRefreshDraw = true;
            }

            return overridden;
        }

        /// <see cref="UserInteractiveObject.IsPositionOver">See documentation for the base method.</see>
        public override bool IsPositionOver(int x, int y, bool useDIP = false) {
            // Checks whether the series may react at a position, not whether the pointer touches
            // the line. It fails when an axis or the chart's rendering device is missing, and
            // otherwise narrows by stack segment and view margins.
            if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_rd == null) {
                return false;
            }

            if (useDIP) {
                // Converts device-independent units to pixels first, so the comparisons below work
                // in pixels.
                ConvertDIPsToPixels(ref x, ref y);
            }

            if (m_bLimitYToStackSegment && m_axisY != null) {
                float fSegTop, fSegHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out fSegTop, out fSegHeight);
                // With LimitYToStackSegment set, positions outside the Y axis's segment band,
                // edges included, are rejected.
                if (y < fSegTop || fSegTop + fSegHeight < y) {
                    return false;
                }
            }

            Views.ViewXY.ViewXY viewXY = this.m_owner as Views.ViewXY.ViewXY;
            if (viewXY != null && m_chart.IsValidRef()) {
                // The position must lie within the view margins, edges included. For example, a
                // left margin of 50, a right margin of 20 and a client width of 800 accept x from
                // 50 to 780.
                if (y < viewXY.m_iMarginTop || m_chart.m_iClientSizeH - viewXY.m_iMarginBottom < y || x < viewXY.m_iMarginLeft || m_chart.m_iClientSizeW - viewXY.m_iMarginRight < x) {
                    return false;
                }
            }

            return true;
        }

        internal static bool IsPointInsideVisibleAxisRange(int x, int y, Axes.AxisX xAxis) {
            // Without an axis or without any mouse-interaction rectangles every point counts as
            // inside; otherwise the point must lie in at least one rectangle.
            if (xAxis != null && xAxis.m_listVisibleRectangesForMouseInteraction.Count > 0) {
                for (int i = 0; i < xAxis.m_listVisibleRectangesForMouseInteraction.Count; i++) {
                    RectangleRD r = xAxis.m_listVisibleRectangesForMouseInteraction[i];
                    if (r.Contains(x, y)) {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        internal void RaiseBeforeSeriesRenderingEvent(ref bool cancelSeriesRendering) {
            bool cancelRendering = false;
            // With no handlers the result is false. The caller's flag is always overwritten, even
            // when it came in as true.
            if (BeforeSeriesRendering != null) {
                BeforeSeriesRenderingEventArgs e = new BeforeSeriesRenderingEventArgs();
                e.CancelSeriesRendering = cancelRendering;
                e.Series = this;
                // All handlers share one argument object, so the value left by the last handler
                // decides whether rendering is cancelled.
                BeforeSeriesRendering(this, e);
                cancelRendering = e.CancelSeriesRendering;
            }
            cancelSeriesRendering = cancelRendering;
        }

        /// <summary>
        /// This function writes all data to a file in CSV format.
        /// </summary>
        /// <param name="file">Name of the file where the data will be written.</param>
        /// <param name="separator">Character to be used as separator between fields.</param>
        public virtual bool SaveToCSV(string file, SeparatorCSV separator) {
            // Override to support the operation.
            return false;
        }

        internal double ParseDouble(string value) {
            double resDouble = double.NaN;
            try {
                // Commas become dots before an invariant-culture parse, so "1,5" gives 1.5. A
                // string such as "1,234.5" becomes "1.234.5" and fails. Any exception, including
                // the one from a null string, is swallowed and NaN is returned.
                value = value.Replace(',', '.');
                resDouble = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch {
            }
            return resDouble;
        }

        /// <summary>
        /// This function reads a file in CSV format.
        /// </summary>
        /// <param name="fileName">The name of the file to be read.</param>
        /// <param name="separator">Character used as separator between data fields.</param>
        public virtual bool LoadFromCSV(string fileName, SeparatorCSV separator) {
            // Override to support the operation.
            return false;
        }

        /// <summary>
        /// Return string representation for series.
        /// </summary>
        /// <returns>Always returns an empty string.</returns>
        public override string ToString() {
            // Always empty, as the documentation states.
            return "";
        }

        //Structure for CheckAndModifyLinePointsInsideGraphRectangle method.
        struct LineClipState {
            /// <summary>
            /// The segment being clipped. ClipLineToArea starts every strip from these points, not
            /// from the previous strip's result, and the inside flags hold the state from the
            /// latest test.
            /// </summary>
            public PointFloat p1Orig;
            public PointFloat p2Orig;
            public bool bP1Inside;
            public bool bP2Inside;
        }

        private static bool ClipLineToArea(RectangleRD rectInclude_, ref PointFloat p1_, ref PointFloat p2_, ref bool bClipped_, ref LineClipState state) {
            // Resets the working points to the stored segment, so each strip clips the same line
            // independently.
            p1_ = state.p1Orig;
            p2_ = state.p2Orig;

            state.bP1Inside = rectInclude_.Contains(p1_);
            state.bP2Inside = rectInclude_.Contains(p2_);

            // Not both inside the bounds - Lets clip p1 to the nearest boundary intersection(s).
            if (!(state.bP1Inside && state.bP2Inside)) {
                List<PointFloat> listRes = MathRoutines.AlignedRectLineIntersections(rectInclude_, p1_, p2_);
                // With zero intersections the segment misses the strip. With one, the endpoint
                // outside the strip is replaced. With two, both ends are replaced by the crossing
                // points.
                switch (listRes.Count) {
                    case 0:
                        // No intersection.
                        return false;
                    case 1:
                        if (state.bP1Inside) {
                            p2_ = listRes[0];
                        }
                        else {
                            p1_ = listRes[0];
                        }
                        // An intersection at the inside endpoint leaves a zero-length piece, which
                        // is reported as clipped but not usable.
                        if (p1_ == p2_) {
                            bClipped_ = true;
                            return false;
                        }
                        break;
                    case 2:
                        p1_ = listRes[0];
                        p2_ = listRes[1];
                        break;
                }
                bClipped_ = true;
            }
            return true;
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode) {
            // After the base assigns owners, each axis is matched up. A missing reference is
            // resolved from the stored index, and an existing reference has its index recomputed
            // from its list position. The return value is true if either step changed anything.
            bool bAssignValueMismatch = base.SetSubNodeOwners(ownerNode);

            if (m_axisX == null) {
                bAssignValueMismatch |= this.SetXAxisIndex(m_iAssignXAxisIndex);
            }
            else {
                bAssignValueMismatch |= UpdateAxisIndex(m_axisX, ref m_iAssignXAxisIndex);
            }

            if (m_axisY == null) {
                bAssignValueMismatch |= this.SetYAxisIndex(m_iAssignYAxisIndex);
            }
            else {
                bAssignValueMismatch |= UpdateAxisIndex(m_axisY, ref m_iAssignYAxisIndex);
            }
            return bAssignValueMismatch;
        }

        /// <summary>
        /// Recomputes the stored index from the axis's current position in its view list. An axis
        /// removed from the list gets -1. Only the field changes, not the dependency property, and
        /// a non-ViewXY owner leaves the index unchanged and returns false.
        /// </summary>
        private bool UpdateAxisIndex(Axes.AxisXYBase axis, ref int axisIndex) {
            int oldAxisIndex = axisIndex;
            Views.ViewXY.ViewXY viewXY = this.m_owner as Views.ViewXY.ViewXY;
            if (viewXY != null) {
                Axes.AxisX axisX = axis as Axes.AxisX;
                if (axisX != null) {
                    axisIndex = viewXY.m_listXAxes.IndexOf(axisX);
                }
                else {
                    Axes.AxisY axisY = axis as Axes.AxisY;
                    if (axisY != null) {
                        axisIndex = viewXY.m_listYAxes.IndexOf(axisY);
                    }
                }
            }
            return oldAxisIndex != axisIndex;
        }

        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param) {
            // Extra flags are added by the type of the changed child, and only while the series
            // has an owner. Without an owner the flags are forwarded unchanged.
            if (m_owner != null) {
                // A point shape style adds its flags only when it reports the change directly,
                // that is, when it is both the source and the relayer.
                if (source is PointShapeStyle && relayer is PointShapeStyle) {
                    flags |= 32u;
                    flags |= 64u;
                }
                else if (source is LineStyle) {
                    flags |= 32u;
                    flags |= 64u;
                    // A line style change on a freeform series also recomputes that series'
                    // polyline style data right away.
                    if (this is FreeformPointLineSeries) {
                        ((FreeformPointLineSeries)this).CalcPolyLineStyleDrawDataInfo();
                    }
                }
                else if (source is Fill) {
                    flags |= 64u;
                }
                else if (source is Views.ViewXY.ErrorBarSettings) {
                    flags |= 32u;
                }
                else if (source is Titles.TitleBase) {
                    flags |= 64u;
                }
                else if (source == this) {
                    // Common.
                    flags |= 32u;
                }

                // A change relayed by the bar series' main fill disposes every per-bar fill and
                // replaces it with a new copy of the main fill. The list keeps its count, and each
                // bar picks up the changed fill.
                if (this is BarSeries) {
                    BarSeries thisBarSeries = (BarSeries)this;
                    if (relayer == thisBarSeries.m_fill) {
                        for (int i = 0; i < thisBarSeries.m_barRenderingData.m_fills.Count; i++) {
                            ((Fill)thisBarSeries.m_barRenderingData.m_fills[i]).Dispose();
                        }
                        for (int i = 0; i < thisBarSeries.m_barRenderingData.m_fills.Count; i++) {
                            thisBarSeries.m_barRenderingData.m_fills[i] = new Fill(thisBarSeries.m_fill);
                        }
                        flags |= 32u;
                        flags |= 64u;
                    }
                }
                else if (this is Band) {
                    Band thisBand = (Band)this;
                    if (relayer == thisBand.m_fill) {
                        flags |= 32u;
                        flags |= 64u;
                    }
                }
            }

            // The relayer is replaced by this series, so the parent sees the series as the node
            // that passed the change on.
            base.ChildPropertyChanged(this, source, flags, param);
        }

        /// <summary>
        /// Finds the index of the data point whose x-value is nearest to the given x-value, skipping NaN values.
        /// </summary>
        internal static int GetNearestIndex(IDataReader reader, double x, int actualPointCount) {
            // Returns -1 for an empty series. Otherwise this is a bisection over x values sorted
            // in ascending order. lastLow and lastHigh remember the last bracket whose ends were
            // checked, so NaN gaps can be stepped around.
            if (actualPointCount < 1) {
                return -1;
            }
            int low = 0;
            int high = actualPointCount - 1;
            int lastLow = low;
            int lastHigh = high;
            while (true) {
                int mid = (low + high) / 2;
                double midX = reader.GetXAtIndex(mid);
                // A NaN at mid cannot steer the bisection. The code first walks up from low
                // towards mid looking for a real x value.
                if (ChartTools.IsNaN(midX) && low != high) {
                    bool isNaN = true;
                    int startLow = low;
                    int startHigh = high;
                    while (isNaN && low < mid) {
                        low++;
                        midX = reader.GetXAtIndex(low);
                        isNaN = ChartTools.IsNaN(midX);
                        if (!isNaN) {
                            // A real value above x means the target lies left of it, so low goes
                            // back to the last bracket. A value at or below x becomes the new
                            // lower bound.
                            if (x < midX) {
                                low = lastLow;
                            }
                            else {
                                lastLow = low;
                            }
                        }
                    }
                    if (isNaN) {
                        if (low == mid) {
                            low = lastLow;
                        }
                    }
                    else if (low == startLow) {
                        isNaN = true;
                    }
                    // Walks down from high. A real value at or above x becomes the new upper
                    // bound; a value below x restores high to the last bracket and stops.
                    while (isNaN && low < high) {
                        high--;
                        midX = reader.GetXAtIndex(high);
                        isNaN = ChartTools.IsNaN(midX);
                        if (!isNaN) {
                            if (x <= midX) {
                                lastHigh = high;
                            }
                            else {
                                high = lastHigh;
                                break;
                            }
                        }
                    }
                    // The downward walk found only NaN values. The remembered upper bound is
                    // returned when it holds a real value and low never moved; otherwise the
                    // search gives up with -1.
                    if (isNaN) {
                        if (low == startLow && !ChartTools.IsNaN(reader.GetXAtIndex(lastHigh))) {
                            return lastHigh;
                        }
                        return -1;
                    }
                    // A bracket that moved continues the bisection. A bracket that did not move
                    // falls back to the remembered bounds and goes to the final comparison with
                    // mid set to low.
                    if (low != high) {
                        if (low != startLow || high != startHigh) {
                            continue;
                        }
                        low = lastLow;
                        high = lastHigh;
                        mid = low;
                        midX = reader.GetXAtIndex(mid);
                    }
                    else {
                        mid = low;
                    }
                }
                // The bracket has shrunk until mid equals low, so the result is chosen among mid,
                // the index before it and the last upper bound. For example, x values 0, 10, 20,
                // 30 and x = 12 end at mid 1, where 10 is 2 away. Its neighbours 0 and 20 are 12
                // and 8 away, so 1 is returned.
                if (mid == low) {
                    double midDiff = Math.Abs(midX - x);
                    // A difference within double.Epsilon counts as an exact hit.
                    if (midDiff <= double.Epsilon) {
                        return mid;
                    }
                    low = mid - 1;
                    if (low < 0) {
                        low = 0;
                    }
                    high = lastHigh;
                    bool isMidNaN = ChartTools.IsNaN(midDiff);
                    // Mid's x is NaN, so low and high are widened to the nearest real values on
                    // each side.
                    if (isMidNaN) {
                        // Walks outward past NaN neighbours. The index check comes before the read,
                        // so low stops at 0 and high stops at actualPointCount - 1.
                        while (0 < low && ChartTools.IsNaN(reader.GetXAtIndex(low))) {
                            low--;
                        }
                        while (high < actualPointCount - 1 && ChartTools.IsNaN(reader.GetXAtIndex(high))) {
                            high++;
                        }
                    }
                    double lowX = reader.GetXAtIndex(low);
                    double highX = reader.GetXAtIndex(high);
                    if (isMidNaN) {
                        if (ChartTools.IsNaN(lowX) && ChartTools.IsNaN(highX)) {
                            // When every neighbour is NaN, the middle index of the series is
                            // returned.
                            return actualPointCount / 2;
                        }
                        if (!ChartTools.IsNaN(lowX) && ChartTools.IsNaN(highX)) {
                            return low;
                        }
                        if (ChartTools.IsNaN(lowX) && !ChartTools.IsNaN(highX)) {
                            return high;
                        }
                        if (Math.Abs(lowX - x) < Math.Abs(highX - x)) {
                            return low;
                        }
                        return high;
                    }
                    bool isLowNaN = ChartTools.IsNaN(lowX);
                    bool isHighNaN = ChartTools.IsNaN(highX);
                    if (isLowNaN && isHighNaN) {
                        return mid;
                    }
                    if (!isLowNaN && isHighNaN) {
                        if (midDiff < Math.Abs(lowX - x)) {
                            return mid;
                        }
                        return low;
                    }
                    if (isLowNaN && !isHighNaN) {
                        if (midDiff < Math.Abs(highX - x)) {
                            return mid;
                        }
                        return high;
                    }
                    double lowDiff = Math.Abs(lowX - x);
                    double highDiff = Math.Abs(highX - x);
                    // Ties prefer high over mid when high is at least as close as mid and strictly
                    // closer than low. Low wins only when it is strictly closer than mid.
                    if (highDiff <= midDiff && highDiff < lowDiff) {
                        return high;
                    }
                    if (lowDiff < midDiff) {
                        return low;
                    }
                    return mid;
                }
                // The bisection keeps mid inside the bracket by setting low or high to mid, not
                // mid plus or minus one, so the loop ends through the mid == low branch. For
                // example, low 4 and high 5 give mid 4.
                if (midX < x) {
                    low = mid;
                }
                else if (x < midX) {
                    high = mid;
                }
                else {
                    return mid;
                }
                lastLow = low;
                lastHigh = high;
            }
        }

        /// <summary>
        /// Hook for subclasses; this class does nothing here.
        /// </summary>
        internal virtual void UpdateDPValuesOfData() {

        }

        #region Dependency properties

        #region AssignYAxisIndex

        /// <summary>
        /// Dependency property for AssignYAxisIndex.
        /// </summary>
        public static readonly DependencyProperty AssignYAxisIndexProperty =
            ChartNode.RegisterDependencyProperty<int, SeriesBaseXY>
                        ("AssignYAxisIndex", 0, YAxisIndexChanged, null, ValidateAxisIndex);

        /// <summary>
        /// Gets or sets index of Y axis assigned to this
        /// series. Give -1 when you don't want to assign it
        /// yet to any Y axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of Y axis assigned to this series. Give -1 when you don't want to assign it yet to any Y axis. This is a dependency property.")]
        public int AssignYAxisIndex {
            get {
                // Reads from the dependency property store, which can differ from
                // m_iAssignYAxisIndex after SetSubNodeOwners changes only the field.
                return (int)GetValue(AssignYAxisIndexProperty);
            }
            set {
                SetValue(AssignYAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// SetYAxisIndex updates the field and the reference, and the chart is invalidated only
        /// when the resolved Y axis actually changed. For example, setting -1 while an axis is
        /// assigned clears it and invalidates.
        /// </summary>
        internal static void YAxisIndexChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            int iIndex = (int)e.NewValue;
            if (s.SetYAxisIndex(iIndex)) {
                s.InvalidateChart(65584u);
            }
        }
        #endregion

        #region AssignXAxisIndex

        /// <summary>
        /// Dependency property for AssignXAxisIndex.
        /// </summary>
        public static readonly DependencyProperty AssignXAxisIndexProperty =
            ChartNode.RegisterDependencyProperty<int, SeriesBaseXY>
                        ("AssignXAxisIndex", 0, XAxisIndexChanged, null, ValidateAxisIndex);

        /// <summary>
        /// Gets or sets index of X axis assigned to this
        /// series. Give -1 when you don't want to assign it
        /// yet to any X axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of X axis assigned to this series. Give -1 when you don't want to assign it yet to any X axis. This is a dependency property.")]
        public int AssignXAxisIndex {
            get {
                // Reads from the dependency property store, which can differ from
                // m_iAssignXAxisIndex after SetSubNodeOwners changes only the field.
                return (int)GetValue(AssignXAxisIndexProperty);
            }
            set {
                SetValue(AssignXAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Same flow as YAxisIndexChanged, for the X axis.
        /// </summary>
        internal static void XAxisIndexChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            int iIndex = (int)e.NewValue;
            if (s.SetXAxisIndex(iIndex)) {
                s.InvalidateChart(65584u);
            }
        }
        #endregion

        #region DisableDragToAnotherAxis

        /// <summary>
        /// Dependency property for DisableDragToAnotherAxis.
        /// </summary>
        public static readonly DependencyProperty DisableDragToAnotherAxisProperty =
            DependencyProperty.Register("DisableDragToAnotherAxis", typeof(System.Boolean), typeof(SeriesBaseXY),
                                        new PropertyMetadata(true, new PropertyChangedCallback(DisableDragToAnotherAxisChanged)));

        /// <summary>
        /// Gets or sets if disable dragging from Y axis to another Y axis or from chart to another chart. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if disable dragging from Y axis to another Y axis or from chart to another chart. This is a dependency property.")]
        public bool DisableDragToAnotherAxis {
            get {
                return (bool)GetValue(DisableDragToAnotherAxisProperty);
            }
            set {
                SetValue(DisableDragToAnotherAxisProperty, value);
            }
        }

        /// <summary>
        /// This setting is stored in m_bDisableDragging, which InteractiveDeviceStateChanged checks
        /// before it starts any drag. An unchanged value returns early without invalidating.
        /// </summary>
        internal static void DisableDragToAnotherAxisChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            bool bValue = (bool)e.NewValue;
            if (s.m_bDisableDragging == bValue) {
                return;
            }
            s.m_bDisableDragging = bValue;
            s.InvalidateChart();
        }
        #endregion

        #region MouseInteractionOnSeriesBaseXY

        /// <summary>
        /// Overrides the inherited AllowUserInteraction metadata for this type: the default becomes
        /// true, and changes are routed to the handler below, which mirrors the value into
        /// m_bUserInteraction.
        /// </summary>
        static SeriesBaseXY() {
            UserInteractiveObject.AllowUserInteractionProperty.OverrideMetadata(typeof(SeriesBaseXY),
                new PropertyMetadata(true, new PropertyChangedCallback(MouseInteractionOnSeriesBaseXYChanged)));
        }

        /// <summary>
        /// The early return ensures that only a real change reaches the field update and the
        /// invalidation with 32.
        /// </summary>
        internal static void MouseInteractionOnSeriesBaseXYChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            bool bValue = (bool)e.NewValue;
            if (s.m_bUserInteraction == bValue) {
                return;
            }
            bool bAllowUserInteractionOld = s.m_bUserInteraction;
            s.m_bUserInteraction = bValue;
            if (s.m_bUserInteraction != bAllowUserInteractionOld) {
                s.InvalidateChart(32u);
            }
            else {
                s.InvalidateChart();
            }
        }

        #endregion

        #region Visible

        /// <summary>
        /// Dependency property for Visible.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(System.Boolean), typeof(SeriesBaseXY),
                                        new PropertyMetadata(true, new PropertyChangedCallback(VisibleChanged)));

        /// <summary>
        /// Gets or sets series visible state. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series visible state. This is a dependency property.")]
        public bool Visible {
            get {
                return (bool)GetValue(VisibleProperty);
            }
            set {
                SetValue(VisibleProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the value into m_bVisible, which InteractiveDeviceStateChanged checks before
        /// handling any event.
        /// </summary>
        internal static void VisibleChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            bool bValue = (bool)e.NewValue;
            if (s.m_bVisible == bValue) {
                return;
            }
            s.m_bVisible = bValue;
            s.InvalidateChart(32u);
        }

        #endregion

        #region ShowInLegendBox

        /// <summary>
        /// Dependency property for ShowInLegendBox.
        /// </summary>
        public static readonly DependencyProperty ShowInLegendBoxProperty =
            DependencyProperty.Register("ShowInLegendBox", typeof(System.Boolean), typeof(SeriesBaseXY),
                                        new PropertyMetadata(true, new PropertyChangedCallback(ShowInLegendBoxChanged)));

        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
        public bool ShowInLegendBox {
            get {
                return (bool)GetValue(ShowInLegendBoxProperty);
            }
            set {
                SetValue(ShowInLegendBoxProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the value into m_bShowInLegendBox and invalidates with 16 only when the value
        /// actually changes.
        /// </summary>
        internal static void ShowInLegendBoxChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            bool bValue = (bool)e.NewValue;
            if (s.m_bShowInLegendBox == bValue) {
                return;
            }
            s.m_bShowInLegendBox = bValue;
            s.InvalidateChart(16u);
        }

        #endregion

        #region IncludeInAutoFit

        /// <summary>
        /// Dependency property for IncludeInAutoFit.
        /// </summary>
        public static readonly DependencyProperty IncludeInAutoFitProperty =
            DependencyProperty.Register("IncludeInAutoFit", typeof(System.Boolean), typeof(SeriesBaseXY),
                                        new PropertyMetadata(true, new PropertyChangedCallback(IncludeInAutoFitChanged)));

        /// <summary>
        /// Gets or sets if includes series values in automatic fit. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if includes series values in automatic fit. This is a dependency property.")]
        public bool IncludeInAutoFit {
            get {
                return (bool)GetValue(IncludeInAutoFitProperty);
            }
            set {
                SetValue(IncludeInAutoFitProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the value into m_bIncludeInAutoFit. The invalidation call here passes no flag
        /// argument.
        /// </summary>
        internal static void IncludeInAutoFitChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            bool bValue = (bool)e.NewValue;
            if (s.m_bIncludeInAutoFit == bValue) {
                return;
            }
            s.m_bIncludeInAutoFit = bValue;
            s.InvalidateChart();
        }
        #endregion

        #region LimitYToStackSegment

        /// <summary>
        /// Dependency property for LimitYToStackSegment.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty =
            DependencyProperty.Register("LimitYToStackSegment", typeof(System.Boolean), typeof(SeriesBaseXY),
                                        new PropertyMetadata(false, new PropertyChangedCallback(LimitYToStackSegmentChanged)));

        /// <summary>
        /// Gets or sets if limit Y draw range to segment area when y-axes are stacked. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if limit Y draw range to segment area when y-axes are stacked. This is a dependency property.")]
        public bool LimitYToStackSegment {
            get {
                return (bool)GetValue(LimitYToStackSegmentProperty);
            }
            set {
                SetValue(LimitYToStackSegmentProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the value into m_bLimitYToStackSegment, which IsPositionOver and the line
        /// clipping read.
        /// </summary>
        internal static void LimitYToStackSegmentChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            bool bValue = (bool)e.NewValue;
            if (s.m_bLimitYToStackSegment == bValue) {
                return;
            }
            s.m_bLimitYToStackSegment = bValue;
            s.InvalidateChart(32u);
        }

        #endregion

        #region LegendBoxIndex

        /// <summary>
        /// Dependency property for LegendBoxIndex.
        /// </summary>
        public static readonly DependencyProperty LegendBoxIndexProperty =
            DependencyProperty.Register("LegendBoxIndex", typeof(System.Int32), typeof(SeriesBaseXY),
                                        new PropertyMetadata(0, new PropertyChangedCallback(LegendBoxIndexChanged)));

        /// <summary>
        /// Gets or sets legendbox index. This is a dependency property.
        /// </summary>
        [Description("Gets or sets legendbox index. This is a dependency property.")]
        public int LegendBoxIndex {
            get {
                return (int)GetValue(LegendBoxIndexProperty);
            }
            set {
                SetValue(LegendBoxIndexProperty, value);
            }
        }

        /// <summary>
        /// Mirrors the value into m_iLegendBoxIndex and invalidates with 1048576 only on a real
        /// change.
        /// </summary>
        internal static void LegendBoxIndexChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            int iNewIndex = (int)e.NewValue;
            if (s.m_iLegendBoxIndex == iNewIndex) {
                return;
            }
            s.m_iLegendBoxIndex = iNewIndex;
            s.InvalidateChart(1048576u);
        }

        #endregion

        #region ClipAreas

        /// <summary>
        /// Dependency property for ClipAreas.
        /// </summary>
        public static readonly DependencyProperty ClipAreasProperty =
            DependencyProperty.Register("ClipAreas", typeof(ClipAreaList), typeof(SeriesBaseXY),
                                        new PropertyMetadata(null, new PropertyChangedCallback(ClipAreasChanged)));

        /// <summary>
        /// Gets or sets Clip areas. Can be used to clip rendering of series data on axis x or y range. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Clip areas. Can be used to clip rendering of series data on axis x or y range. This is a dependency property.")]
        public ClipAreaList ClipAreas {
            get {
                return (ClipAreaList)GetValue(ClipAreasProperty);
            }
            set {
                SetValue(ClipAreasProperty, value);
            }
        }

        /// <summary>
        /// Compares references only, so changing the same list's contents and assigning it again
        /// returns early. The merged list is not rebuilt here either.
        /// </summary>
        internal static void ClipAreasChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            ClipAreaList newList = (ClipAreaList)e.NewValue;
            if (s.m_aClipAreas == newList) {
                return;
            }
            s.m_aClipAreas = newList;
            s.InvalidateChart();
        }

        #endregion

        #region Private helpers.

        /// <summary>
        /// Accepts -1, which means no axis assigned, and any non-negative index; anything below -1
        /// fails validation.
        /// </summary>
        internal static bool ValidateAxisIndex(object value) {
            int iIndex = (int)value;
            return iIndex >= -1;
        }

        /// <summary>
        /// Clamps an index past the end to the last Y axis. For example, 7 with three axes becomes
        /// 2, and with no list it becomes -1. Negative values and an invalid chart pass through
        /// unchanged.
        /// </summary>
        internal static object CoerceYAxisIndex(DependencyObject d, object value) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            int iIndex = (int)value;
            if (s.m_chart.IsValidRef() && s.m_chart.m_viewXY != null && 0 <= iIndex) {
                int iCount = s.m_chart.m_viewXY.m_listYAxes != null ? s.m_chart.m_viewXY.m_listYAxes.Count - 1 : -1;
                if (iCount < iIndex) {
                    return (iCount);
                }
            }
            return iIndex;
        }

        /// <summary>
        /// Same clamping as CoerceYAxisIndex, applied to the X axis list.
        /// </summary>
        internal static object CoerceXAxisIndex(DependencyObject d, object value) {
            SeriesBaseXY s = (SeriesBaseXY)d;
            int iIndex = (int)value;
            if (s.m_chart.IsValidRef() && s.m_chart.m_viewXY != null && 0 <= iIndex) {
                int iCount = s.m_chart.m_viewXY.m_listXAxes != null ? s.m_chart.m_viewXY.m_listXAxes.Count - 1 : -1;
                if (iCount < iIndex) {
                    return iCount;
                }
            }
            return iIndex;
        }

        /// <summary>
        /// Converts the screen point to data x and y, then returns the first raw clip area whose
        /// own direction contains the matching value, bounds inclusive. With no match it returns a
        /// NaN area with direction None.
        /// </summary>
        internal virtual bool IsClipAreaOverlapping(PointFloat point, out ClipArea clipArea) {
            double v;
            m_axisX.CoordToValueNonDPI((int)point.X, out v, false);
            double value;
            m_axisY.CoordToValueNonDPI(point.Y, out value);
            if (m_aClipAreas != null) {
                for (int i = 0; i < m_aClipAreas.Count; i++) {
                    ClipArea clipArea2 = m_aClipAreas[i];
                    if ((clipArea2.m_ClipDirection == ClipDirection.X && clipArea2.m_Begin <= v && v <= clipArea2.m_End) || (clipArea2.m_ClipDirection == ClipDirection.Y && clipArea2.m_Begin <= value && value <= clipArea2.m_End)) {
                        clipArea = clipArea2;
                        return true;
                    }
                }
            }
            clipArea = new ClipArea(double.NaN, double.NaN, ClipDirection.None);
            return false;
        }

        /// <summary>
        /// Updates the running closest point from pairs of screen points (begin, end) in
        /// listFinalIntersectingPoints. On-screen rendered series measure the vertical distance at
        /// the cursor's x. All others use the squared distance from the segment and keep a
        /// candidate only when it is not worse than closestDistance.
        /// </summary>
        internal void UpdateIndexesAndDistanceToClosestPoint(List<PointFloat> listFinalIntersectingPoints, List<bool> listIsOriginalPoint, float xAt0, long index0, int pointsInColumn0, float xAt1, long index1, int pointsInColumn1, PointFloat refPoint, ref PointFloat closest, ref long indexToClosestDataPointForDataCursor, ref int pointCountInClosestColumn, ref float closestDistance) {
            bool isOnScreenRenderedSeries = this is ProgressiveSingleLineSeriesBase || this is LiteLineSeries || this is SampleDataBlockSeries || this is DigitalLineSeries;

            int sweepPage = m_axisX.GetSweepPageIndexFromCoordinate(refPoint.X);
            m_axisX.GetAxisRangeOnPoint((int)refPoint.X, 0, sweepPage, true);
            for (int i = 0; i < listFinalIntersectingPoints.Count; i += 2) {
                PointFloat beginPoint = listFinalIntersectingPoints[i];
                PointFloat endPoint = listFinalIntersectingPoints[i + 1];

                if (beginPoint != endPoint) {

                    // For these series, a segment covering the cursor's x sets the result without
                    // comparing with the previous closestDistance, so a later covering segment
                    // replaces an earlier one.
                    if (isOnScreenRenderedSeries) {
                        float xBegin = beginPoint.X;
                        float yBegin = beginPoint.Y;
                        float xEnd = endPoint.X;
                        float yEnd = endPoint.Y;
                        if (xEnd < xBegin) {
                            RenderingEngine.Tools.Swap(ref xBegin, ref xEnd);
                            RenderingEngine.Tools.Swap(ref yBegin, ref yEnd);
                        }

                        if (xBegin <= refPoint.X && refPoint.X <= xEnd) {
                            float diffX = xEnd - xBegin;
                            float diffY = yEnd - yBegin;

                            int yCoord;
                            if (-1 < diffX && diffX < 1) {
                                yCoord = (int)((yBegin + yEnd) / 2);
                            }
                            else {
                                // Linear interpolation at the cursor's x, falling back to the far
                                // end when the begin y is outside int range.
                                yCoord = (int)(yBegin + (refPoint.X - xBegin) / diffX * diffY);
                                if (yBegin < -2147483648.0f || 2147483647.0f < yBegin) {
                                    yCoord = (int)(yEnd - ((xEnd - refPoint.X) / diffX * diffY));
                                }
                            }
                            closest.X = refPoint.X;
                            closest.Y = yCoord;
                            // The vertical gap is squared so it is comparable with the squared
                            // distances used elsewhere. For example, a cursor y of 100 and a
                            // segment y of 94 give 36.
                            closestDistance = refPoint.Y - yCoord;
                            closestDistance *= closestDistance;
                            // The index is taken from the column whose x is nearer the segment's
                            // end point.
                            if (Math.Abs(xAt0 - endPoint.X) < Math.Abs(xAt1 - endPoint.X)) {
                                indexToClosestDataPointForDataCursor = index0;
                            }
                            else {
                                indexToClosestDataPointForDataCursor = index1;
                            }
                        }
                    }
                    else {
                        // Squared distance from the segment and the closest point on it. NaN here
                        // makes the code compare the distances to both endpoints instead.
                        float qq = MathRoutines.RDPointDistanceFromLineSquared(beginPoint, endPoint, refPoint, out PointFloat pfClosest, out float fRelativeDistanceFrom1To2ndPointWithCursor);

                        if (float.IsNaN(qq)) {
                            qq = MathRoutines.RelativeDistanceOfPoints(beginPoint, refPoint);
                            if (qq <= closestDistance) {
                                closestDistance = qq;
                                closest = beginPoint;
                                if (Math.Abs(xAt0 - beginPoint.X) < Math.Abs(xAt1 - beginPoint.X)) {
                                    // The index is negated unless the point is an original data
                                    // point and its column holds exactly one point, so the sign
                                    // shows whether the index is exact.
                                    indexToClosestDataPointForDataCursor = (listIsOriginalPoint != null) && listIsOriginalPoint[i] && pointsInColumn0 == 1 ? index0 : -index0;
                                    pointCountInClosestColumn = pointsInColumn0;
                                }
                                else {
                                    indexToClosestDataPointForDataCursor = listIsOriginalPoint[i] && listIsOriginalPoint[i] && pointsInColumn1 == 1 ? index1 : -index1;
                                    pointCountInClosestColumn = pointsInColumn1;
                                }
                            }
                            qq = MathRoutines.RelativeDistanceOfPoints(endPoint, refPoint);
                            if (qq <= closestDistance) {
                                closestDistance = qq;
                                closest = endPoint;
                                if (Math.Abs(xAt0 - endPoint.X) < Math.Abs(xAt1 - endPoint.X)) {
                                    indexToClosestDataPointForDataCursor = listIsOriginalPoint[i] && listIsOriginalPoint[i] && pointsInColumn0 == 1 ? index0 : -index0;
                                    pointCountInClosestColumn = pointsInColumn0;
                                }
                                else {
                                    indexToClosestDataPointForDataCursor = listIsOriginalPoint[i] && listIsOriginalPoint[i] && pointsInColumn1 == 1 ? index1 : -index1;
                                    pointCountInClosestColumn = pointsInColumn1;
                                }
                            }
                        }
                        else if (qq <= closestDistance) {
                            closestDistance = qq;
                            closest = pfClosest;
                            if (Math.Abs(xAt0 - endPoint.X) < Math.Abs(xAt1 - endPoint.X)) {
                                indexToClosestDataPointForDataCursor = index0;
                            }
                            else {
                                indexToClosestDataPointForDataCursor = index1;
                            }
                            float fDistBeginToCursor = MathRoutines.DistanceOfPoints(beginPoint, pfClosest);
                            float fDistEndToCursor = MathRoutines.DistanceOfPoints(endPoint, pfClosest);
                            float fCompleteDistance = fDistBeginToCursor + fDistEndToCursor;
                            // Ratio of the closest point's distance from the end to the full
                            // segment length. For example, 3 pixels from begin and 7 from end give
                            // 0.7.
                            m_fRelativeDistanceFrom1To2ndPointWithCursor = fDistEndToCursor / fCompleteDistance;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the point on one data segment that is closest to refPos. The segment is converted
        /// to rounded screen coordinates and clipped to the graph and clip areas; each piece is
        /// then tested. It returns the matched screen x or NaN, and updates the caller's squared
        /// distance, screen point and data value only on improvement.
        /// </summary>
        internal float UpdateClosestDistance(
            PointFloat refPos, ref float fClosestDistance, ref PointFloat screenPosClosest, ref PointDouble2D closestValue,
            double dX0, double dY0, double dX1, double dY1, AxisRange axisRange, bool limitToStackSegment, out bool firstIsCloser, bool onVerticalDirection = true
            ) {
            firstIsCloser = true;
            // A segment entirely on one side of the range is skipped. For example, x values 120
            // and 150 against a range of 0 to 100 give NaN.
            if ((dX0 < axisRange.Minimum && dX1 < axisRange.Minimum) || (axisRange.Maximum < dX0 && axisRange.Maximum < dX1)) {
                return float.NaN;
            }

            float fCoordX0 = m_axisX.ValueToCoordNonDPIRounded(dX0, false, axisRange);
            if (float.IsNaN(fCoordX0)) {
                return float.NaN;
            }
            PointFloat begin, end;
            begin.X = (int)fCoordX0;
            fCoordX0 = m_axisX.ValueToCoordNonDPIRounded(dX1, false, axisRange);
            if (float.IsNaN(fCoordX0)) {
                return float.NaN;
            }
            // Floor of the value plus 0.5 rounds half up to whole pixels, matching the rounded x
            // coordinates.
            begin.Y = (float)(Math.Floor(m_axisY.ValueToCoordNonDPI(dY0) + 0.5));
            end.X = (int)fCoordX0;
            end.Y = (float)(Math.Floor(m_axisY.ValueToCoordNonDPI(dY1) + 0.5));

            // Clip this range:
            RectangleRD graphRectangle = axisRange.DrawRectangle;
            // With stack segments, the clip rectangle keeps the range's width but takes the Y axis
            // segment's top and height.
            if (limitToStackSegment) {
                float fCoordTop, fCoordHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out fCoordTop, out fCoordHeight);
                graphRectangle.Y = fCoordTop;
                graphRectangle.Height = fCoordHeight;
            }

            int sweepPage = m_axisX.GetSweepPageIndexFromCoordinate(refPos.X);
            // Clipping can split the segment into several pieces around excluded areas. The list
            // holds them as begin and end pairs.
            List<PointFloat> listClippedPoints = CheckAndModifyLinePointsInsideGraphRectangle(begin, end, graphRectangle, axisRange, sweepPage);
            if (listClippedPoints == null || listClippedPoints.Count < 1) {
                return float.NaN;
            }

            float fCoordMatch = float.NaN;
            float fRefPosX = refPos.X;
            float fClosest = fClosestDistance;
            for (int i = 0; i < listClippedPoints.Count; i += 2) {
                begin = listClippedPoints[i];
                end = listClippedPoints[i + 1];

                // Non-vertical mode uses the true perpendicular distance to the piece, or to its
                // endpoints when the projection is undefined.
                if (!onVerticalDirection) {
                    float fClosestRef = fClosestDistance;
                    float dist = MathRoutines.RDPointDistanceFromLineSquared(begin, end, refPos, out PointFloat pfClosest, out float fDistBeginToCursor);
                    if (float.IsNaN(dist)) {
                        dist = MathRoutines.RelativeDistanceOfPoints(refPos, begin);
                        if (dist < fClosestDistance) {
                            screenPosClosest = begin;
                            fCoordMatch = begin.X;
                            fClosestDistance = dist;
                        }
                        dist = MathRoutines.RelativeDistanceOfPoints(refPos, end);
                        if (dist < fClosestDistance) {
                            screenPosClosest = end;
                            fCoordMatch = end.X;
                            fClosestDistance = dist;
                        }
                    }
                    else if (dist <= fClosestDistance) {
                        // Closer.
                        fClosestDistance = dist;
                        screenPosClosest = pfClosest;
                        fCoordMatch = pfClosest.X;
                    }
                    // Converts the closest screen point back to data values whenever this piece
                    // did not make the distance worse.
                    if (fClosestDistance <= fClosestRef) {
                        m_axisX.CoordToValueNonDPI((int)screenPosClosest.X, out double valueX, false);
                        m_axisY.CoordToValueNonDPI(screenPosClosest.Y, out double valueY);
                        closestValue.m_X = valueX;
                        closestValue.m_Y = valueY;
                    }
                }
                else {

                    // Orders the piece by screen x, so the range test below can assume pf0 is left
                    // of pf1.
                    PointFloat pf0 = begin;
                    PointFloat pf1 = end;
                    if (end.X < begin.X) {
                        pf0 = end;
                        pf1 = begin;
                    }
                    // A piece under one pixel wide is treated as vertical. When the cursor lies
                    // within half a pixel of it, the endpoint nearer in y is compared and the loop
                    // stops.
                    if ((pf1.X - pf0.X) < 1 && (pf0.X - 0.5f) <= fRefPosX && fRefPosX <= (pf1.X + 0.5f)) {
                        float dist0 = Math.Abs(pf0.Y - refPos.Y);
                        dist0 *= dist0;
                        float dist1 = Math.Abs(pf1.Y - refPos.Y);
                        dist1 *= dist1;
                        if (dist1 < dist0) {
                            if (dist1 < fClosestDistance) {
                                fClosestDistance = dist1;
                                screenPosClosest = pf1;
                                fCoordMatch = pf1.X;
                            }
                        }
                        else if (dist0 < fClosestDistance) {
                            fClosestDistance = dist0;
                            screenPosClosest = pf0;
                            fCoordMatch = pf0.X;
                        }
                        break;
                    }
                    else if (pf0.X <= fRefPosX && fRefPosX <= pf1.X) {
                        if (fRefPosX < pf0.X) {
                            fCoordMatch = pf0.X;
                            break;
                        }
                        else {
                            // Interpolates the piece's y at the cursor's x, just as
                            // CalculateYCoordinate does for data points.
                            CalculateYCoordinateValues(pf0, pf1, out float xDiff, out float yDiff, out float leftX, out float rightX, out float leftY, out float rightY);

                            int coordY;
                            if (-1 < xDiff && xDiff < 1) {
                                coordY = (int)(rightY + ((rightX - fRefPosX) / xDiff * yDiff));
                            }
                            else {
                                coordY = (int)(leftY + (fRefPosX - leftX) / xDiff * yDiff);
                            }

                            float dist = refPos.Y - coordY;
                            dist *= dist;
                            if (dist <= fClosestDistance) {
                                fClosestDistance = dist;
                                // Closest value is the nearest x-value in case of vertical line.
                                if (dX0 == dX1) {
                                    closestValue.m_X = dX0;
                                    screenPosClosest.X = fRefPosX;
                                }
                                else {
                                    screenPosClosest.X = fRefPosX;
                                }

                                if (dY0 == dY1) {
                                    closestValue.m_Y = dY0;
                                    screenPosClosest.Y = begin.Y;
                                }
                                else {
                                    screenPosClosest.Y = coordY;
                                }

                                // this tells how far we are between begin and end
                                float fCompleteDistance = MathRoutines.DistanceOfPoints(begin, screenPosClosest);
                                float fDistBeginToCursor = MathRoutines.DistanceOfPoints(end, screenPosClosest);

                                float fCompleteDistanceInSquare = fCompleteDistance + fDistBeginToCursor;

                                // Ratio of the closest point's distance from begin to the total
                                // length. firstIsCloser is true when that distance is the shorter
                                // one.
                                m_fRelativeDistanceFrom1To2ndPointWithCursor = fCompleteDistance / fCompleteDistanceInSquare;

                                firstIsCloser = fCompleteDistance < fDistBeginToCursor;
                            }

                            fCoordMatch = fRefPosX;
                        }
                    }
                }


            }

            // Only an improvement on the distance the caller passed in rewrites closestValue from
            // the final screen point.
            if (fClosestDistance < fClosest) {
                m_axisX.CoordToValueNonDPI((int)screenPosClosest.X, out double valueX, false);
                closestValue.m_X = valueX;
                m_axisY.CoordToValueNonDPI(screenPosClosest.Y, out double valueY);
                closestValue.m_Y = valueY;
            }

            return fCoordMatch;
        }

        internal bool GetAxisRange(float xCoord, int sweepPage, out AxisRange axisRange) {
            // True when the X axis has a range at that pixel for the sweep page; the range itself
            // comes back through the out parameter.
            axisRange = m_axisX.GetAxisRangeOnPoint((int)xCoord, 0, sweepPage, true);
            return axisRange != null;
        }

        #region Coordinate clipping

        // Returns list of points, list can contain more components of line (Those would be line-pairs)
        // null if all the points where outside
        internal List<PointFloat> CheckAndModifyLinePointsInsideGraphRectangle(PointFloat p1, PointFloat p2, RectangleRD rectGraphArea, AxisRange axisRange, int sweepPage) {
            // A zero-length segment is returned unchanged as a single pair, without testing it
            // against the rectangle or clip areas.
            List<PointFloat> al = new List<PointFloat>();
            if (p1 == p2) {
                al.Add(p1);
                al.Add(p2);
                return al;
            }

            LineClipState clipState = new LineClipState();
            clipState.p1Orig = p1;
            clipState.p2Orig = p2;

            bool bClipped = false;

            float segTop, segHeight;
            // With stack segments, the graph rectangle shrinks to the Y axis segment before any
            // containment test.
            m_axisY.GetGraphSegmentTopAndHeight(out segTop, out segHeight);
            if (m_bLimitYToStackSegment) {
                rectGraphArea.Y = segTop;
                rectGraphArea.Height = segHeight;
            }

            clipState.bP1Inside = rectGraphArea.Contains(p1);
            clipState.bP2Inside = rectGraphArea.Contains(p2);

            // Not both inside the bounds - Lets clip p1 to the nearest boundary intersection(s).
            if (!(clipState.bP1Inside && clipState.bP2Inside)) {
                // Clips the segment to the graph rectangle with the same three cases as
                // ClipLineToArea. Here the replaced ends are marked inside, and a complete miss
                // returns null.
                List<PointFloat> listRes = MathRoutines.AlignedRectLineIntersections(rectGraphArea, clipState.p1Orig, clipState.p2Orig);
                switch (listRes.Count) {
                    case 0:
                        return null; // No intersection - ignore the line.
                    case 1:
                        if (clipState.bP1Inside) {
                            clipState.p2Orig = listRes[0];
                            clipState.bP2Inside = true;
                        }
                        else {
                            clipState.p1Orig = listRes[0];
                            clipState.bP1Inside = true;
                        }
                        bClipped = true;
                        break;
                    case 2:
                        clipState.bP1Inside = true;
                        clipState.bP2Inside = true;
                        clipState.p1Orig = listRes[0];
                        clipState.p2Orig = listRes[1];
                        break;
                }
            }

            bool bReversedX = m_axisX.m_bReversed;
            bool bReversedY = m_axisY.m_bReversed;

            // X exclusion builds the visible vertical strips between the merged X areas and clips
            // the segment into each. The strips run left to right, or right to left on a reversed
            // axis. For example, a graph from 100 to 500 pixels for x 0 to 100, with the area 20
            // to 30, gives a strip from 100 to 180, and currentPoint moves to 220.
            if (m_aCombinedClipAreas != null && m_aCombinedClipAreas.Count > 0) {
                // Here we have the X or Y clip areas that should be excluded.
                float currentPoint = rectGraphArea.X;
                if (bReversedX) {
                    currentPoint = rectGraphArea.Right;
                }

                //Just insert here the points that are within the graph area..
                double currEnd = m_axisX.m_dMinimum;
                for (int i = 0; i < m_aCombinedClipAreas.Count; i++) {
                    ClipArea ca = m_aCombinedClipAreas[i];
                    if (ca.m_ClipDirection == ClipDirection.X) {
                        if (ca.m_End <= axisRange.Minimum || axisRange.Maximum <= ca.m_Begin) {
                            continue;
                        }
                        if (ca.m_End <= currEnd) {
                            continue;
                        }
                        currEnd = ca.m_End;
                        float nextPoint = m_axisX.ValueToCoordNonDPIRounded(currEnd, false, axisRange);

                        // The area to add to list:
                        RectangleRD ccr = new RectangleRD();
                        ccr.Y = rectGraphArea.Y;
                        ccr.Height = rectGraphArea.Height;

                        float areaEndingX = m_axisX.ValueToCoordNonDPIRounded(ca.m_Begin, false, axisRange);
                        if (bReversedX) {
                            ccr.X = areaEndingX;
                            ccr.Width = currentPoint - areaEndingX;
                            currentPoint = nextPoint;
                        }
                        else {
                            ccr.X = currentPoint;
                            ccr.Width = areaEndingX - currentPoint;
                            currentPoint = nextPoint;
                        }

                        // A strip under one pixel wide is skipped.
                        if (ccr.Width >= 1) { // Don't add empty parts.
                            if (ClipLineToArea(ccr, ref p1, ref p2, ref bClipped, ref clipState)) {
                                al.Add(p1);
                                al.Add(p2);
                            }
                        }
                    }
                }

                // Adds the trailing strip after the last area. In the example the area maps to 180
                // and 220, neither check stops the loop, nextCPoint ends at 220, and the strip
                // from 220 to 500 is clipped.
                if (bReversedX && currentPoint != rectGraphArea.Left || !bReversedX && currentPoint != rectGraphArea.X) {
                    float rectLeft = rectGraphArea.Left;
                    float rectRight = rectGraphArea.Right;
                    if (bReversedX) {
                        rectLeft = rectGraphArea.Right;
                        rectRight = rectGraphArea.Left;
                    }
                    float nextCPoint = float.NaN;
                    bool bWithin = false;
                    for (int i = 0; i < m_aCombinedClipAreas.Count; i++) {
                        ClipArea ca = m_aCombinedClipAreas[i];
                        if (ca.m_ClipDirection == ClipDirection.X) {
                            rectLeft = m_axisX.ValueToCoordNonDPIRounded(ca.m_Begin, false, axisRange);
                            nextCPoint = m_axisX.ValueToCoordNonDPIRounded(ca.m_End, false, axisRange);
                            if (bReversedX) {
                                // An area covering the far edge makes the trailing strip start
                                // beyond that edge, so its width is negative and it is not added.
                                if (nextCPoint <= rectRight && rectRight <= rectLeft) {
                                    bWithin = true;
                                    break;
                                }
                                else {
                                    if (rectLeft < rectRight) {
                                        nextCPoint = currentPoint;
                                        break;
                                    }
                                }
                            }
                            else {
                                if (rectLeft <= rectRight && rectRight <= nextCPoint) {
                                    bWithin = true;
                                    break;
                                }
                                else {
                                    if (rectRight < rectLeft) {
                                        nextCPoint = currentPoint;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (bWithin) {
                        RectangleRD ccr = new RectangleRD();
                        if (bReversedX) {
                            ccr.X = rectGraphArea.Left;
                            ccr.Width = nextCPoint - rectGraphArea.Left;
                        }
                        else {
                            ccr.X = nextCPoint;
                            ccr.Width = rectGraphArea.Right - nextCPoint;
                        }
                        ccr.Y = rectGraphArea.Y;
                        ccr.Height = rectGraphArea.Height;

                        if (ccr.Width >= 1) { // Don't add empty parts.
                            if (ClipLineToArea(ccr, ref p1, ref p2, ref bClipped, ref clipState)) {
                                al.Add(p1);
                                al.Add(p2);
                            }
                        }
                    }
                    else if (nextCPoint != float.NaN) {
                        // Then the area from currentPoint to rectGraphArea.X needs to be added.
                        RectangleRD ccr = new RectangleRD();
                        if (bReversedX) {
                            ccr.X = rectGraphArea.Left;
                            ccr.Width = nextCPoint - rectGraphArea.Left;
                        }
                        else {
                            ccr.X = nextCPoint;
                            ccr.Width = rectGraphArea.Right - nextCPoint;
                        }
                        ccr.Y = rectGraphArea.Y;
                        ccr.Height = rectGraphArea.Height;

                        if (ccr.Width >= 1) { // Don't add empty parts.
                            if (ClipLineToArea(ccr, ref p1, ref p2, ref bClipped, ref clipState)) {
                                al.Add(p1);
                                al.Add(p2);
                            }
                        }
                    }
                }

                // The points without X-clipping.
                List<PointFloat> alRes1 = new List<PointFloat>();
                // When the X pass produced no piece but both clip-state flags are set, the clip
                // state's current line goes on into the Y pass.
                if (al.Count > 0) {
                    alRes1.AddRange(al);
                }
                else if (al.Count < 1 && clipState.bP1Inside && clipState.bP2Inside) {
                    alRes1.Add(clipState.p1Orig);
                    alRes1.Add(clipState.p2Orig);
                }

                // Same thing for the Y axis:
                // Clear the previous result, it is now calculated mainly from the alRes1:
                List<PointFloat> alRes2 = new List<PointFloat>();

                // Vertical fills:
                // Add some for the loop:
                float top = bReversedY ? rectGraphArea.Top : rectGraphArea.Bottom;
                float bottom = rectGraphArea.Bottom;

                bool bYClipAreasFound = false;
                for (int ii = 0; ii < alRes1.Count; ii += 2) {
                    p1 = alRes1[ii];
                    p2 = alRes1[ii + 1];
                    clipState.p1Orig = p1;
                    clipState.p2Orig = p2;
                    top = bReversedY ? rectGraphArea.Top : rectGraphArea.Bottom;

                    double currEndY = m_axisY.m_dMinimum;
                    for (int i = 0; i < m_aCombinedClipAreas.Count; i++) {
                        ClipArea ca = m_aCombinedClipAreas[i];
                        if (ca.m_ClipDirection == ClipDirection.Y) {
                            // Once any Y area exists, the Y result replaces the X result, even
                            // when it is empty.
                            bYClipAreasFound = true; // Now we must proceed with the clipping or the results will be partial.
                            if (m_bLimitYToStackSegment) {
                                // Areas outside the Y axis range or already covered are skipped
                                // only while LimitYToStackSegment is set.
                                if (ca.m_End <= m_axisY.m_dMinimum || m_axisY.m_dMaximum <= ca.m_Begin) {
                                    continue;
                                }
                                if (ca.m_End <= currEndY) {
                                    continue;
                                }
                            }
                            currEndY = ca.m_End;
                            float nextPoint = m_axisY.ValueToCoordNonDPI(currEndY);

                            // The area to add to list:
                            RectangleRD ccr = new RectangleRD();
                            ccr.X = axisRange.DrawRectangle.Left;
                            ccr.Width = axisRange.DrawRectangle.Width;

                            float areaEndY = m_axisY.ValueToCoordNonDPI(ca.m_Begin);

                            if (bReversedY) {
                                ccr.Height = areaEndY - top;
                                ccr.Y = top;
                                top = nextPoint;
                            }
                            else {
                                ccr.Height = top - areaEndY;
                                ccr.Y = areaEndY;
                                top = nextPoint;
                            }

                            // A strip under one pixel high is skipped.
                            if (ccr.Height >= 1) { // Don't add empty parts.
                                if (ClipLineToArea(ccr, ref p1, ref p2, ref bClipped, ref clipState)) {
                                    alRes2.Add(p1);
                                    alRes2.Add(p2);
                                }
                            }
                        }
                    }
                    if (bYClipAreasFound) {
                        // Then last part:
                        if (bReversedY && top != rectGraphArea.Y || !bReversedY && top != bottom) {
                            // Adds the trailing horizontal strip beyond the last Y area, found the
                            // same way as the X tail.
                            float rectTop = rectGraphArea.Y;
                            float nextBPoint = float.NaN;
                            float rectBottom = rectTop;
                            if (bReversedY) {
                                rectTop = rectGraphArea.Bottom;
                                rectBottom = rectTop;
                            }
                            bool bWithin = false;
                            for (int i = 0; i < m_aCombinedClipAreas.Count; i++) {
                                ClipArea ca = m_aCombinedClipAreas[i];
                                if (ca.m_ClipDirection == ClipDirection.Y) {
                                    rectTop = m_axisY.ValueToCoordNonDPI(ca.m_Begin);
                                    nextBPoint = m_axisY.ValueToCoordNonDPI(ca.m_End);
                                    if (nextBPoint <= rectBottom && rectBottom <= rectTop) {
                                        bWithin = true;
                                        break;
                                    }
                                    else {
                                        if (bReversedY ? bottom <= nextBPoint : rectTop <= rectGraphArea.Y) {
                                            nextBPoint = top;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (bWithin) {
                                RectangleRD ccr = new RectangleRD();
                                ccr.X = axisRange.DrawRectangle.Left;
                                ccr.Width = axisRange.DrawRectangle.Width;
                                if (bReversedY) {
                                    ccr.Y = top;
                                    ccr.Height = rectTop - top;
                                }
                                else {
                                    ccr.Y = rectTop;
                                    ccr.Height = top - rectTop;
                                }

                                // A thin strip or a miss stops processing the remaining pieces of
                                // the Y pass.
                                if (ccr.Height < 1 || !ClipLineToArea(ccr, ref p1, ref p2, ref bClipped, ref clipState)) {
                                    break;
                                }
                                alRes2.Add(p1);
                                alRes2.Add(p2);
                            }
                            else if (nextBPoint != float.NaN) {
                                RectangleRD ccr = new RectangleRD();
                                ccr.X = axisRange.DrawRectangle.Left;
                                ccr.Width = axisRange.DrawRectangle.Width;
                                if (bReversedY) {
                                    ccr.Y = nextBPoint;
                                    ccr.Height = bottom - nextBPoint;
                                }
                                else {
                                    ccr.Y = rectGraphArea.Y;
                                    ccr.Height = nextBPoint - rectGraphArea.Y;
                                }

                                if (ccr.Height < 1 || !ClipLineToArea(ccr, ref p1, ref p2, ref bClipped, ref clipState)) {
                                    break;
                                }
                                alRes2.Add(p1);
                                alRes2.Add(p2);
                            }
                        }
                    }
                }

                // The X pieces are replaced by the Y pieces; an empty Y result leaves no pieces at
                // all.
                if (bYClipAreasFound) {
                    al.Clear();
                    if (alRes2.Count > 0) {
                        al.AddRange(alRes2);
                    }
                }
            }

            // No clipping done to points.
            if (clipState.bP1Inside && clipState.bP2Inside && al.Count < 1) {
                al.Add(clipState.p1Orig);
                al.Add(clipState.p2Orig);
            }

            return al;
        }

        /// <summary>
        /// For each resulting point, records whether it exactly equals an endpoint in the pairs of
        /// aOriginalPoints, using exact float equality. An empty or null result list gives null,
        /// and the pair loop reads j + 1, so aOriginalPoints must have an even length.
        /// </summary>
        internal List<bool> GetOriginalPointStatusOfIntersectingPoints(List<PointFloat> listFinalIntersectingPoints, PointFloat[] aOriginalPoints) {
            if (listFinalIntersectingPoints == null || listFinalIntersectingPoints.Count < 1) {
                return null;
            }
            List<bool> listIsOriginalPoint = new List<bool>(listFinalIntersectingPoints.Count);
            if (listFinalIntersectingPoints.Count > 0) {
                for (int i = 0; i < listFinalIntersectingPoints.Count; i++) {
                    bool bMatch = false;
                    for (int j = 0; j < aOriginalPoints.Length; j += 2) {
                        PointFloat beginPoint = aOriginalPoints[j];
                        PointFloat endPoint = aOriginalPoints[j + 1];
                        if (listFinalIntersectingPoints[i] == beginPoint || listFinalIntersectingPoints[i] == endPoint) {
                            bMatch = true;
                            break;
                        }
                    }
                    listIsOriginalPoint.Add(bMatch);
                }
            }
            return listIsOriginalPoint;
        }
        #endregion

        #endregion

        #endregion
    }
}
