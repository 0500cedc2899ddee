/*
 * Implements an XY point-line series that stores its data either in a plain SeriesPointCollection
 * or in a SeriesErrorPointCollection, with PointsType deciding which collection the range, solve,
 * draw and CSV methods read. Dependency-property callbacks pass new collections, the points type,
 * error-bar settings and point-count-limit settings to private setters; these update the cached
 * counts and reset statistics, and then the chart is invalidated. With the point count limit on,
 * data is read as a circular buffer that starts at m_iIndexOfFirstPointInArray. With it off,
 * per-sweep-page resume indices let the line, marker and error-bar coordinate conversions process
 * only points added since the previous pass. The solve, CalculateYCoordinate and nearest-point
 * methods map screen positions back to data for cursors, and Clear and FreeDrawData rewind the
 * incremental state so the next draw starts over.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;



namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Freeform point-line series.
    /// </summary>
    [Serializable]
    [Description("Freeform point-line series.")]
    public class FreeformPointLineSeries : PointLineSeriesBase, IPerPointColoredSeries, IDataCursor<PointDouble2D>
    {
        /// <summary> Points array, DependencyProperty holder of FreeformPointLineSeries.PointsProperty. </summary>
        internal SeriesPointCollection m_aPoints;

        /// <summary> Points array, DependencyProperty holder of FreeformPointLineSeries.PointsWithErrorsProperty. </summary>
        internal SeriesErrorPointCollection m_aPointsWithErrors;

        /// <summary>
        /// Holds the incoming data type: either <see cref="PointsType.Points"/> or <see cref="PointsType.ErrorPoints"/>,
        /// DependencyProperty holder of FreeformPointLineSeries.PointsTypeProperty.
        /// </summary>
        internal PointsType m_pointsType;

        /// <summary>
        /// Errorbar settings, DependencyProperty holder of FreeformPointLineSeries.ErrorBarsProperty.
        /// </summary>
        internal ErrorBarSettings m_errorBarSettings;

        /// <summary>
        /// Decides if the circular buffer is enabled or not.
        /// If it is enabled, then the first point is pushed out when the new point pops in.
        /// Defines value for FreeformPointLineSeries.PointCountLimitEnabledProperty.
        /// </summary>
        internal bool m_bPointCountLimitEnabled;

        /// <summary>
        /// This holds the upper limit (in points) to the size of the circular buffer,
        /// DependencyProperty holder of FreeformPointLineSeries.PointCountLimitProperty.
        /// </summary>
        internal int m_iPointCountLimit = 100;

        /// <summary>
        /// Index of the first point in the underlying data point array, used to shift around
        /// the first point when overfilling is enabled.
        /// </summary>
        internal int m_iIndexOfFirstPointInArray;
        protected const int ciPointInitialSize = 0;

        #region RUNTIME ONLY DATA - overfilling cache

        /// <summary>
        /// Runtime-only counters of old points dropped since the last draw-data update. The suffix
        /// 0 is for sweep page 0 and the suffix 1 for any other page. FreeDrawData resets both to
        /// zero, and they are not serialized.
        /// </summary>
        [NonSerialized] internal int m_iOldPointsDroppedSinceLastDrawDataUpdate0;
        [NonSerialized] internal int m_iOldPointsDroppedSinceLastDrawDataUpdate1;

        /// <summary>
        /// Index of the last point already turned into line coordinates while the point count limit
        /// is off. LinePointsToCoords resumes from this index so only newly appended points are
        /// converted. Clear and FreeDrawData reset it to zero, which forces a full rebuild on the
        /// next pass.
        /// </summary>
        [NonSerialized] internal int m_iLineLastNonPointCountLimitedUpdateIndex0;
        [NonSerialized] internal int m_iLineLastNonPointCountLimitedUpdateIndex1;

        /// <summary>
        /// Resume index for point-marker coordinates, read and written by PointsToCoords when the
        /// point count limit is off. Page 0 uses the 0 field and any other sweep page uses the 1
        /// field.
        /// </summary>
        [NonSerialized] internal int m_iPointsLastNonPointCountLimitedUpdateIndex0;
        [NonSerialized] internal int m_iPointsLastNonPointCountLimitedUpdateIndex1;

        /// <summary>
        /// Resume index for error-bar coordinates used by PointsToErrorCoords. That method sets it
        /// to the full point count after each pass, while the line pass stores the count minus one.
        /// </summary>
        [NonSerialized] internal int m_iEBLastNonPointCountLimitedUpdateIndex0;
        [NonSerialized] internal int m_iEBLastNonPointCountLimitedUpdateIndex1;
        internal int m_iEBLastRangeSeekStartPointIndex0;
        [NonSerialized] internal int m_iEBLastRangeSeekStartPointIndex1;

        /// <summary>
        /// Error-bar draw data in the X direction for sweep page 0 and for the other pages.
        /// PointsToErrorCoords disposes and clears the list for its page when the limit is on,
        /// FreeDrawData disposes both, and OnDeserialized recreates them because non-serialized
        /// fields come back null.
        /// </summary>
        [NonSerialized] internal List<DrawData> m_ddErrorBarsX0 = new List<DrawData>();
        [NonSerialized] internal List<DrawData> m_ddErrorBarsX1 = new List<DrawData>();

        /// <summary>
        /// Y-direction counterparts of the X error-bar lists, handled in the same places and in the
        /// same way.
        /// </summary>
        [NonSerialized] internal List<DrawData> m_ddErrorBarsY0 = new List<DrawData>();
        [NonSerialized] internal List<DrawData> m_ddErrorBarsY1 = new List<DrawData>();
        #endregion

        /// <summary>
        /// Per-point coloring source. Any value other than Off makes PointsToCoords copy each
        /// point's ColorInt into the colors output, index for index with the coordinates.
        /// </summary>
        internal PointColoringTarget m_eColoringSource;

        /// <summary>
        /// Cached line-style dash information. It is built from m_lineStyle by
        /// CalcPolyLineStyleDrawDataInfo and is not serialized, so it has to be rebuilt by that
        /// method.
        /// </summary>
        [NonSerialized]
        internal LineStyleDrawDataInfo m_lineStyleDrawDataInfo;

        #region constructor methods

        /// <summary>
        /// Constructor for FreeformPointLineSeries.
        /// </summary>
        public FreeformPointLineSeries()
            : base()
        {
            // Construct creates both point collections and the error-bar settings, so a new series
            // never starts with null collections.
            Construct();
        }

        /// <summary>
        /// Constructor for FreeformPointLineSeries, with attached axes.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        public FreeformPointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // The axes are stored before UpdateAxisIndexes runs with the owner view, and Construct
            // runs last, after the axes are in place.
            m_axisY = axisY;
            m_axisX = axisX;

            UpdateAxisIndexes(owner);
            Construct();
        }

        #endregion constructor methods

        /// <summary>
        /// Disposes the object and removes Freeze.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The error-bar settings are disposed only on explicit disposal. The reference is
            // dropped in both cases before the base class disposes.
            if (disposing && m_errorBarSettings != null)
            {
                m_errorBarSettings.Dispose();
            }
            m_errorBarSettings = null;
            base.Dispose(disposing);
        }

        #region TypeMethodRealizations

        /// <summary>
        /// Constructs the object
        /// </summary>
        protected override void Construct()
        {
            // Base construction runs first. Assigning Points and PointsWithErrors goes through the
            // dependency properties, so PointsChanged and PointsWithErrorsChanged attach the new
            // collections to this series and set the counts.
            base.Construct();
            this.Points = new SeriesPointCollection();
            this.PointsWithErrors = new SeriesErrorPointCollection();
            // The settings are created directly and then pushed into ErrorBarsProperty. If
            // ErrorBarsChanged fires for this, it finds the same instance already in
            // m_errorBarSettings and returns early, so the new object is neither disposed nor
            // replaced.
            CreateErrorBarSettings();
            SetCurrentValue(ErrorBarsProperty, m_errorBarSettings);
        }

        private void CreateErrorBarSettings()
        {
            m_errorBarSettings = new ErrorBarSettings(this);
        }

        /// <summary>
        /// Called from PointsChanged when a different collection is assigned. A null collection
        /// counts as zero points.
        /// </summary>
        private void SetPoints(SeriesPointCollection value)
        {
            int iLenValue = (value != null) ? value.Count : 0;
            m_aPoints = value;

            // Range-seek positions, the designer flag and the stats refer to the previous
            // collection, so they are reset here.
            m_iLineLastRangeSeekStartPointIndex0 = 0;
            m_iLineLastRangeSeekStartPointIndex1 = 0;
            m_bPointsCreatedByDesignerRandomizer = false;

            // The live count follows the new collection even when PointsType is ErrorPoints.
            // m_iPointCountHolder remembers it so SetPointsType can restore it when the type
            // switches back to Points.
            m_iActualPointCount = iLenValue;

            m_iPointCountHolder = iLenValue;
            m_stat.Reset();
        }

        /// <summary>
        /// Sets the type of the incoming points.
        /// </summary>
        /// <param name="value"> Incoming Value</param>
        private void SetPointsType(PointsType value)
        {
            // Switching type swaps the live count to the count remembered for that collection. For
            // example, with 10 plain points and 4 error points, choosing ErrorPoints makes the
            // count 4, and choosing Points again makes it 10. The stats are reset after either
            // switch.
            m_pointsType = value;

            if (value == PointsType.ErrorPoints)
            {
                m_iActualPointCount = m_iErrorPointCountHolder;
            }
            else if (value == PointsType.Points)
            {
                m_iActualPointCount = m_iPointCountHolder;
            }
            m_stat.Reset();
        }

        /// <summary>
        /// Mirror of SetPoints for the error-point collection. A null value counts as zero, and the
        /// count is kept in m_iErrorPointCountHolder for later type switches.
        /// </summary>
        private void SetPointsWithErrors(SeriesErrorPointCollection value)
        {
            int count = value != null ? value.Count : 0;
            m_aPointsWithErrors = value;

            // Common initialization regardless how the array was set
            m_iLineLastRangeSeekStartPointIndex0 = 0;
            m_iLineLastRangeSeekStartPointIndex1 = 0;
            m_bPointsCreatedByDesignerRandomizer = false;

            // As in SetPoints, the live count follows the newly assigned error collection whatever
            // PointsType currently is.
            m_iActualPointCount = count;
            m_iErrorPointCountHolder = count;
            m_stat.Reset();
        }

        private void SetErrorBars(ErrorBarSettings value)
        {
            // The previous settings are disposed only when a different instance replaces them, so
            // passing the same object again keeps it alive.
            if (m_errorBarSettings != null && m_errorBarSettings != value)
            {
                m_errorBarSettings.Dispose();
            }
            m_errorBarSettings = value;

            // A non-null value is adopted and attached to this series through SetSubNodeOwners. A
            // null value makes the series create a fresh default settings object instead of
            // keeping null.
            if (m_errorBarSettings != null)
            {
                m_errorBarSettings.SetSubNodeOwners(this);
            }
            else
            {
                CreateErrorBarSettings();
            }
        }

        /// <summary>
        /// Sets whether the point count limit is enabled.
        /// </summary>
        /// <param name="value"></param>
        private void SetPointCountLimitEnabled(bool value)
        {
            // Only the flag is stored. The coordinate conversions read it on the next draw to
            // choose between full circular-buffer passes and incremental passes.
            m_bPointCountLimitEnabled = value;
            return;
        }

        /// <summary>
        /// Sets PointCountLimit
        /// </summary>
        /// <param name="value"></param>
        private void SetPointCountLimit(int value)
        {
            // Stores the limit as received. CoercePointCountLimit has already raised any value
            // below 1 to 1 before this runs.
            m_iPointCountLimit = value;
            return;
        }


        #endregion TypeMethodRealizations

        #region IPerPointColoredSeries

        /// <summary>
        /// Holds the source where to fetch individual point colors. This is a part of <see cref="IPerPointColoredSeries"/> interface.
        /// Not intented to call by user code. Use <see cref="IndividualPointColoring"/>, DependencyProperty holder of FreeformPointLineSeries.IndividualPointColoringProperty
        /// </summary>
        PointColoringTarget IPerPointColoredSeries.PointColoringTaget
        {
            get
            {
                // Returns the cached field that IndividualPointColoringChanged keeps in step with
                // the dependency property.
                return m_eColoringSource;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Obtains last point from array taking into account the start offset and a circular buffer that goes around.
        /// </summary>
        /// <returns></returns>
        public SeriesPoint GetLastPoint()
        {
            // Returns a default SeriesPoint when the series is empty. Reads m_aPoints whatever
            // PointsType is.
            SeriesPoint retVal = new SeriesPoint();
            if (m_iActualPointCount > 0)
            {
                // With no circular offset, the newest point is at m_iActualPointCount - 1. Once
                // the buffer has wrapped, the newest point sits just before the oldest one, so a
                // first index of 3 puts the newest point at index 2.
                if (m_iIndexOfFirstPointInArray == 0)
                {
                    retVal.X = m_aPoints[m_iActualPointCount - 1].X;
                    retVal.Y = m_aPoints[m_iActualPointCount - 1].Y;
                }
                else
                {
                    retVal.X = m_aPoints[m_iIndexOfFirstPointInArray - 1].X;
                    retVal.Y = m_aPoints[m_iIndexOfFirstPointInArray - 1].Y;
                }
            }
            return retVal;
        }

        /// <summary>  Avoid calling in main thread </summary>
        public override bool GetXMinMax(out Double xMin, out Double xMax)
        {
            // Both outputs default to zero, and an empty series returns false without scanning.
            xMin = 0;
            xMax = 0;
            if (m_iActualPointCount <= 0)
            {
                return false;
            }
            // The search starts from the opposite extremes so the first compared value replaces
            // both.
            double dXMin = Double.MaxValue;
            double dXMax = Double.MinValue;
            double dX;
            if (m_pointsType == PointsType.Points)
            {
                // The first m_iActualPointCount slots are scanned in storage order, which is
                // enough for a min/max.
                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    dX = m_aPoints[i].X;
                    // With data breaking on, points whose X equals the break value are skipped so
                    // a break marker does not stretch the range. If every point is a marker, the
                    // outputs stay at Double.MaxValue and Double.MinValue while true is still
                    // returned. The error-point branch has no such filter.
                    if (!DataBreaking.m_bEnabled || dX != DataBreaking.m_dValue)
                    {
                        if (dXMax < dX)
                        {
                            dXMax = dX;
                        }
                        if (dX < dXMin)
                        {
                            dXMin = dX;
                        }
                    }

                }
            }
            else
            {
                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    dX = m_aPointsWithErrors[i].X;
                    if (dXMax < dX)
                    {
                        dXMax = dX;
                    }
                    if (dX < dXMin)
                    {
                        dXMin = dX;
                    }
                }
            }
            xMin = dXMin;
            xMax = dXMax;
            return true;
        }

        /// <summary>
        /// Invalidates underlying stat data.
        /// </summary>
        public override void InvalidateData()
        {
            // Reset stats

            m_stat.Reset();

            // Both the total and the visible point counts are set to the live count before the
            // ranges are rebuilt.
            m_stat.PointCount = m_iActualPointCount;
            m_stat.VisiblePointCount = m_iActualPointCount;
            // count is the physical length of the active collection. It is the modulus for the
            // circular reads below.
            int count = m_aPoints.Count;
            if (m_pointsType == PointsType.ErrorPoints)
            {
                count = m_aPointsWithErrors.Count;
            }

            // Update raw data stats
            if (m_iActualPointCount > 0)
            {
                if (m_pointsType == PointsType.Points)
                {
                    SeriesPoint p;
                    double dMinY = Double.MaxValue;
                    double dMaxY = Double.MinValue;
                    double dMinX = Double.MaxValue;
                    double dMaxX = Double.MinValue;

                    for (int i = 0; i < m_iActualPointCount; i++)
                    {
                        // Points are read in logical order from the oldest one, wrapping with the
                        // modulus. For example, with 5 points and a first index of 3, the reads go
                        // 3, 4, 0, 1, 2.
                        p = m_aPoints[(m_iIndexOfFirstPointInArray + i) % count];

                        if (dMaxX < p.X)
                        {
                            dMaxX = p.X;
                        }
                        if (p.X < dMinX)
                        {
                            dMinX = p.X;
                        }

                        if (dMaxY < p.Y)
                        {
                            dMaxY = p.Y;
                        }
                        if (p.Y < dMinY)
                        {
                            dMinY = p.Y;
                        }
                    }
                    // At this stage the visible X and Y ranges are simply the full data ranges,
                    // and the stats are marked valid.
                    m_stat.XMin = dMinX;
                    m_stat.XMax = dMaxX;
                    m_stat.VisibleXMax = dMaxX;
                    m_stat.VisibleXMin = dMinX;

                    // Visible ones
                    m_stat.VisibleYMax = dMaxY;
                    m_stat.VisibleYMin = dMinY;
                    m_stat.StatDataValid = true;
                }
                else
                {
                    // Same scan over the error collection. Only X and Y are considered; the error
                    // lengths do not widen the range.
                    SeriesErrorPoint p;
                    double dMinY = Double.MaxValue;
                    double dMaxY = Double.MinValue;
                    double dMinX = Double.MaxValue;
                    double dMaxX = Double.MinValue;

                    for (int i = 0; i < m_iActualPointCount; i++)
                    {
                        p = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % count];

                        if (dMaxX < p.X)
                        {
                            dMaxX = p.X;
                        }
                        if (p.X < dMinX)
                        {
                            dMinX = p.X;
                        }

                        if (dMaxY < p.Y)
                        {
                            dMaxY = p.Y;
                        }
                        if (p.Y < dMinY)
                        {
                            dMinY = p.Y;
                        }
                    }
                    m_stat.XMin = dMinX;
                    m_stat.XMax = dMaxX;
                    m_stat.VisibleXMax = dMaxX;
                    m_stat.VisibleXMin = dMinX;

                    // Visible ones
                    m_stat.VisibleYMax = dMaxY;
                    m_stat.VisibleYMin = dMinY;
                    m_stat.StatDataValid = true;
                }
            }

            // Base invalidation runs after the stats are refreshed, so it sees the new values.
            base.InvalidateData();
        }

        /// <summary>
        /// Gets X values from all points.
        /// </summary>
        /// <returns></returns>
        public double[] GetXValues()
        {
            // The copy is taken under m_lockDataPoints, in storage order from index 0 rather than
            // from the circular start, and always from m_aPoints.
            lock (m_lockDataPoints)
            {
                double[] xValues = new double[m_iActualPointCount];
                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    xValues[i] = m_aPoints[i].X;
                }
                return xValues;
            }
        }

        /// <summary>
        /// Gets Y values from all points.
        /// </summary>
        /// <returns></returns>
        public double[] GetYValues()
        {
            lock (m_lockDataPoints)
            {
                // Same copy as GetXValues but for Y, with the same storage-order and collection
                // rules.
                double[] yValues = new double[m_iActualPointCount];
                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    yValues[i] = m_aPoints[i].Y;
                }
                return yValues;
            }
        }

        /// <summary>
        /// Sets given X value at given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="xValue"></param>
        public void SetXValue(int index, double xValue)
        {
            // The index is a storage index into m_aPoints. Out-of-range values are ignored without
            // any message, and the range check happens before the lock is taken.
            if (index < m_iActualPointCount && index >= 0)
            {
                lock (m_lockDataPoints)
                {
                    m_aPoints[index].X = xValue;
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Sets given Y value at given index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="yValue"></param>
        public void SetYValue(int index, double yValue)
        {
            // Same bounds rule as SetXValue. Only the Y of an existing point changes, and no
            // invalidation is triggered here.
            if (index < m_iActualPointCount && index >= 0)
            {
                lock (m_lockDataPoints)
                {
                    m_aPoints[index].Y = yValue;
                }
            }
            else
            {
                return;
            }
        }

        public override void Clear()
        {
            // Base Clear runs first, and then the active collection is emptied under the data
            // lock.
            base.Clear();
            lock (m_lockDataPoints)
            {
                // Both branches empty the collection that PointsType selects. With the limit on,
                // the circular start is also rewound and OldestPointIndex is set back to 0.
                if (m_bPointCountLimitEnabled)
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        this.Points.Clear();
                    }
                    else
                    {
                        this.m_aPointsWithErrors.Clear();
                    }
                    m_iIndexOfFirstPointInArray = 0;
                    SetCurrentValue(OldestPointIndexProperty, 0);
                }
                else
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        this.Points.Clear();
                    }
                    else
                    {
                        this.m_aPointsWithErrors.Clear();
                    }
                }

                // The live count is zeroed inside the lock so readers that take the lock never see
                // the old count with an emptied collection.
                this.m_iActualPointCount = 0;
            }
            SetCurrentValue(PointsProperty, this.m_aPoints);
            SetCurrentValue(PointsWithErrorsProperty, this.m_aPointsWithErrors);
            // Both sweep pages are flagged as changed, and every resume and range-seek index is
            // zeroed so the next draw rebuilds from the first point.
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            m_iLineLastRangeSeekStartPointIndex0 = 0;
            m_iLineLastRangeSeekStartPointIndex1 = 0;
            m_iPointsLastRangeSeekStartPointIndex0 = 0;
            m_iPointsLastRangeSeekStartPointIndex1 = 0;
            m_iLineLastNonPointCountLimitedUpdateIndex0 = 0;
            m_iLineLastNonPointCountLimitedUpdateIndex1 = 0;
            m_iPointsLastNonPointCountLimitedUpdateIndex0 = 0;
            m_iPointsLastNonPointCountLimitedUpdateIndex1 = 0;
            m_iEBLastNonPointCountLimitedUpdateIndex0 = 0;
            m_iEBLastNonPointCountLimitedUpdateIndex1 = 0;
            // FreeDrawData zeroes the counters and disposes the error-bar data. The page-0 line
            // and point lists are then disposed and cleared, while the page-1 lists are only
            // cleared.
            FreeDrawData();
            m_ddLineList0.DisposeAllAndClear();
            m_ddLineList1.Clear();
            m_ddPointsList0.DisposeAllAndClear();
            m_ddPointsList1.Clear();

            // The error-bar lists are null-checked because they are non-serialized and may be
            // missing before OnDeserialized recreates them.
            if (m_ddErrorBarsX0 != null)
            {
                m_ddErrorBarsX0.Clear();
            }
            if (m_ddErrorBarsX1 != null)
            {
                m_ddErrorBarsX1.Clear();
            }
            if (m_ddErrorBarsY0 != null)
            {
                m_ddErrorBarsY0.Clear();
            }
            if (m_ddErrorBarsY1 != null)
            {
                m_ddErrorBarsY1.Clear();
            }
            // The X stats are set to inverted extremes so the next min/max update starts fresh.
            m_stat.XMax = Double.MinValue;
            m_stat.XMin = Double.MaxValue;
            // Listeners are notified of a user-driven change with an empty property name.
            ChildPropertyChanged(this, this, ChangeTypes.PropertyChangedByUser, "");
        }

        /// <summary>
        /// Sets the nearest data point based on cursor pixel coordinates from series points arrays.
        /// </summary>
        /// <param name="xCoordinate">Cursor x coordinate.</param>
        /// <param name="yCoordinate">Cursor y coordinate.</param>
        /// <param name="nearestPointXValue">Returns X value of nearest data point.</param>
        /// <param name="nearestPointYValue">Returns Y value of nearest data point.</param>
        /// <param name="nearestIndex">Returns index of nearest data point.</param>
        /// <returns></returns>
        public bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            // The public overload treats the coordinates as device-independent pixels and does not
            // prefer the nearest X.
            return SolveNearestDataPointByCoord(xCoordinate, yCoordinate, out nearestPointXValue, out nearestPointYValue, out nearestIndex, true, false);
        }

        /// <summary>
        ///  Sets the nearest data point based on cursor pixel coordinates from series points arrays.
        /// </summary>
        /// <param name="xCoordinate">Cursor x coordinate.</param>
        /// <param name="yCoordinate">Cursor y coordinate.</param>
        /// <param name="nearestPointXValue">Sets X value of nearest data point</param>
        /// <param name="nearestPointYValue">Sets Y value of nearest data point</param>
        /// <param name="nearestIndex">Sets index of nearest data point</param>
        /// <param name="useDIP">If coordinates are in device independent pixels.</param>
        /// <param name="preferNearestX">If the point nearest in X direction is preferred.</param>
        /// <returns></returns>
        internal bool SolveNearestDataPointByCoord(int xCoordinate, int yCoordinate, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex, bool useDIP, bool preferNearestX)
        {
            // The outputs default to index -1 and zero values, so every early false return leaves
            // them defined.
            nearestIndex = -1;
            nearestPointXValue = 0;
            nearestPointYValue = 0;

            if (m_axisX == null || m_axisY == null)
            {
                return false;
            }
            if (m_chart == null)
            {
                return false;
            }

            double dCursorX = 0, dCursorY = 0;
            // Both pixel coordinates go through the axes' CoordToValue. If either conversion
            // fails, no search is done and false is returned.
            bool bValueX = m_axisX.CoordToValue(xCoordinate, out dCursorX, false, useDIP);
            bool bValueY = m_axisY.CoordToValue(yCoordinate, out dCursorY, useDIP);
            if (!bValueX || !bValueY)
            {
                return false;
            }

            // With preferNearestX, the negated flag is passed as the last argument; otherwise the
            // shorter overload runs. Both hand the current PointsType and both collections to
            // SolveNearestDataPointByValue.
            if (preferNearestX)
            {
                // More acurate solving based on points and lines
                return SolveNearestDataPointByValue(dCursorX, dCursorY, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, this.Points, this.m_aPointsWithErrors, !preferNearestX);
            }
            else
            {
                return SolveNearestDataPointByValue(dCursorX, dCursorY, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, Points, m_aPointsWithErrors);
            }
        }

        /// <summary>
        /// Sets the nearest data point based on cursor coordinate values from series points arrays /Values
        /// </summary>
        /// <param name="xValue">Cursor x coordinate value.</param>
        /// <param name="yValue">Cursor y coordinate value.</param>
        /// <param name="nearestPointXValue">Sets X value of nearest data point</param>
        /// <param name="nearestPointYValue">Sets Y value of nearest data point</param>
        /// <param name="nearestIndex">Sets index of nearest data point</param>
        /// <returns></returns>
        public bool SolveNearestDataPointByValue(double xValue, double yValue, out double nearestPointXValue, out double nearestPointYValue, out int nearestIndex)
        {
            // Searches with the current PointsType and both collections. The overload that does
            // the search is not in this class.
            return SolveNearestDataPointByValue(xValue, yValue, out nearestPointXValue, out nearestPointYValue, out nearestIndex, m_pointsType, Points, m_aPointsWithErrors);
        }

        #region value&coordinate to coordinate solving method





        #region Coordinate to Y-Coordinate

        /// <summary>
        /// <para>Calculates Y coordinates of the series line at the given X coordinate.</para>
        /// <para>Returns one result for each line segment or data point hit by the X coordinate,
        /// with the top and bottom Y coordinates, nearest X coordinate and index of the first data point.</para>
        /// </summary>  
        /// <param name="x">X coordinate to use.</param>
        /// <param name="useDIP">If the X coordinate is in device independent pixels.</param>
        /// <returns></returns>
        public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
        {
            // Results accumulate in this list. Every rejected input returns the empty list, and
            // most of them also post a chart message explaining why.
            IList<LineSeriesCoordinateSolveResult> returnList = new List<LineSeriesCoordinateSolveResult>();
            LineSeriesCoordinateSolveResult retData = default(LineSeriesCoordinateSolveResult);
            // retData is a value that is refilled and added for each hit, so each Add stores a
            // copy of its fields at that moment.
            retData.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            if (ChartTools.IsNaN(x))
            {
                m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "Can't solve value(s) with NaN input coordinate.");
                return returnList;
            }
            if (m_chart == null)
            {
                m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Can't solve coordinate(s) from null chart.");
                return returnList;
            }
            if (m_axisX == null || m_axisY == null)
            {
                m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Can't solve coordinate(s) from null axis.");
                return returnList;
            }
            if (m_iActualPointCount < 1)
            {
                m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "Series has no points, check that the points are assigned correctly to series.");
                return returnList;
            }
            if (useDIP)
            {
                // DIP input is converted to device pixels so it can be compared with the point
                // coordinates produced by ValueToCoord below.
                x = DpiHelper.DipToPx(x, true);
            }
            // When the X coordinate falls inside a scale break, the solve stops unless that break
            // contains the data-breaking value or the series is drawn continuously over scale
            // breaks. Outside any break, the check passes.
            if (m_axisX.HasEnabledScaleBreaks())
            {
                double xValue = m_axisX.CoordToValueWithScaleBreaks((int)x);
                ScaleBreak sb = m_axisX.GetScaleBreakAtValue(xValue);
                bool anchoredAtScaleBreak = true;
                if (sb != null)
                {
                    anchoredAtScaleBreak = (sb.m_dBegin < m_dataBreaking.m_dValue && m_dataBreaking.m_dValue < sb.m_dEnd);
                }
                if (sb != null && !anchoredAtScaleBreak)
                {
                    if (!m_bContinuousOverScaleBreak)
                    {
                        return returnList;
                    }
                }
            }
            PointFloat[] pointCoordArray = null;
            int count = 0;
            // Every stored point of the collection selected by PointsType is turned into screen
            // coordinates. This runs over the collection's full length in storage order, with no
            // circular offset.
            if (this.m_aPoints.Length > 0 && this.m_pointsType == PointsType.Points)
            {
                pointCoordArray = new PointFloat[m_aPoints.Length];
                foreach (var point in m_aPoints)
                {
                    // point conversions
                    float coordinateX = m_axisX.ValueToCoord(point.X, false);
                    float coordinateY = m_axisY.ValueToCoord(point.Y, false);
                    PointFloat pCoord = new PointFloat(coordinateX, coordinateY);
                    pointCoordArray[count++] = pCoord;
                }
            }
            else if (this.m_aPointsWithErrors.Length > 0 && this.m_pointsType == PointsType.ErrorPoints)
            {
                pointCoordArray = new PointFloat[m_aPointsWithErrors.Length];
                foreach (var point in m_aPointsWithErrors)
                {
                    // point conversions
                    float coordinateX = m_axisX.ValueToCoord(point.X, false);
                    float coordinateY = m_axisY.ValueToCoord(point.Y, false);
                    PointFloat pCoord = new PointFloat(coordinateX, coordinateY);
                    pointCoordArray[count++] = pCoord;
                }
            }
            // nextLength is the point count reported for the current hit. repeatCount counts how
            // many following points share the hit X, so the scan can skip past them.
            int nextLength = 0;
            float angledCoordFirst;
            float angledCoordBottom;

            bool firstAngle = false;
            bool firstInLine = false;
            bool nextAnglesLine = false;

            int repeatCount = 0;
            // pointC is the start of the current segment in screen coordinates. Each iteration
            // tests the segment from pointC to pointCoordArray[i].
            PointFloat pointC = pointCoordArray[0];
            bool pointCHasDataBreak = false;
            bool pointCHasNext = false;
            bool hitPointCHasValue = false;
            bool hitPointCHasNext = false;
            bool endHasValue = false;
            bool endHasNext = false;

            // One segment is tested per iteration. After a vertical run, i can jump ahead by
            // repeatCount.
            for (int i = 1; i < pointCoordArray.Length; i++)
            {
                bool hasCornerDataBreak = false;
                angledCoordFirst = 0;
                angledCoordBottom = 0;
                // With data breaking on, a segment is marked broken in three cases: its start Y
                // equals the break value; its start X, the cursor's data X and the break value
                // coincide; or the cursor lies inside the segment (or either end is NaN) and
                // either end holds the break value or NaN. No hit is reported on a broken segment.
                if (m_dataBreaking.m_bEnabled)
                {
                    hasCornerDataBreak = false;
                    double dbp;
                    double dBreak = m_dataBreaking.Value;
                    if (m_pointsType == PointsType.Points)
                    {
                        // dbp is the data value under the X coordinate. It is compared with the
                        // raw data values of both ends.
                        m_axisX.CoordToValue((int)x, out dbp, true, false);
                        if (dBreak == dbp && dbp == m_aPoints[i - 1].X)
                        {
                            hasCornerDataBreak = true;
                        }
                        if (dBreak == m_aPoints[i - 1].Y)
                        {
                            hasCornerDataBreak = true;
                        }
                        bool onRight0 = m_aPoints[i - 1].X < dbp && dbp < m_aPoints[i].X;
                        bool onLeft0 = m_aPoints[i - 1].X > dbp && dbp > m_aPoints[i].X;
                        pointCHasDataBreak = ChartTools.IsNaN(m_aPoints[i - 1].X) || ChartTools.IsNaN(m_aPoints[i - 1].Y);
                        pointCHasNext = ChartTools.IsNaN(m_aPoints[i].X) || ChartTools.IsNaN(m_aPoints[i].Y);
                        hitPointCHasValue = m_aPoints[i - 1].X == dBreak || m_aPoints[i - 1].Y == dBreak;
                        hitPointCHasNext = m_aPoints[i].X == dBreak || m_aPoints[i].Y == dBreak;
                        endHasValue = m_aPoints[i - 1].X < dBreak && dBreak < m_aPoints[i].X;
                        endHasNext = m_aPoints[i - 1].X > dBreak && dBreak > m_aPoints[i].X;
                        if (onRight0 || onLeft0 || pointCHasDataBreak || pointCHasNext)
                        {
                            if (hitPointCHasValue || hitPointCHasNext || pointCHasDataBreak || pointCHasNext || (endHasValue && hitPointCHasNext) || (endHasNext && hitPointCHasValue))
                            {
                                hasCornerDataBreak = true;
                            }
                        }
                    }
                    else if (m_pointsType == PointsType.ErrorPoints)
                    {
                        m_axisX.CoordToValue((int)x, out dbp, true, false);
                        if (dBreak == dbp && dbp == m_aPointsWithErrors[i - 1].X)
                        {
                            hasCornerDataBreak = true;
                        }
                        if (dBreak == m_aPointsWithErrors[i - 1].Y)
                        {
                            hasCornerDataBreak = true;
                        }
                        bool onRight0 = m_aPointsWithErrors[i - 1].X < dbp && dbp < m_aPointsWithErrors[i].X;
                        bool onLeft0 = m_aPointsWithErrors[i - 1].X > dbp && dbp > m_aPointsWithErrors[i].X;
                        pointCHasDataBreak = ChartTools.IsNaN(m_aPointsWithErrors[i - 1].X) || ChartTools.IsNaN(m_aPointsWithErrors[i - 1].Y);
                        pointCHasNext = ChartTools.IsNaN(m_aPointsWithErrors[i].X) || ChartTools.IsNaN(m_aPointsWithErrors[i].Y);
                        hitPointCHasValue = m_aPointsWithErrors[i - 1].X == dBreak || m_aPointsWithErrors[i - 1].Y == dBreak;
                        hitPointCHasNext = m_aPointsWithErrors[i].X == dBreak || m_aPointsWithErrors[i].Y == dBreak;
                        endHasValue = m_aPointsWithErrors[i - 1].X < dBreak && dBreak < m_aPointsWithErrors[i].X;
                        endHasNext = m_aPointsWithErrors[i - 1].X > dBreak && dBreak > m_aPointsWithErrors[i].X;
                        if (onRight0 || onLeft0 || pointCHasDataBreak || pointCHasNext)
                        {
                            if (hitPointCHasValue || hitPointCHasNext || pointCHasDataBreak || pointCHasNext || (endHasValue && hitPointCHasNext) || (endHasNext && hitPointCHasValue))
                            {
                                hasCornerDataBreak = true;
                            }
                        }
                    }
                }
                double dPointCHasBreakScaleTempVal0 = 0;
                double dPointCHasBreakScaleTempVal1 = 0;
                double xValue = 0;
                double xValue1 = 0;
                bool stupidXCoordOnLogScale = false;
                // xValue is the data value at the X coordinate. The next two blocks cover segments
                // where one end's screen X is NaN, where the comparison has to be made in data
                // space instead of pixels.
                m_axisX.CoordToValue((int)x, out xValue, true, false);
                pointCHasDataBreak = ChartTools.IsNaN(pointC.X);
                pointCHasNext = ChartTools.IsNaN(pointCoordArray[i].X);
                // The start's screen X is NaN but the end's is not. A hit is counted if the cursor
                // value lies between the start's raw X and the end's converted value, in either
                // direction. This needs scale breaks enabled and the segment not broken.
                if (pointCHasDataBreak && !pointCHasNext)
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        dPointCHasBreakScaleTempVal0 = m_aPoints[i - 1].X;
                    }
                    else if (m_pointsType == PointsType.ErrorPoints)
                    {
                        dPointCHasBreakScaleTempVal0 = m_aPointsWithErrors[i - 1].X;
                    }
                    m_axisX.CoordToValue((int)pointCoordArray[i].X, out xValue1, true, false);
                    firstInLine = dPointCHasBreakScaleTempVal0 < xValue && xValue < xValue1 && m_axisX.HasEnabledScaleBreaks() && !hasCornerDataBreak;
                    nextAnglesLine = dPointCHasBreakScaleTempVal0 > xValue && xValue > xValue1 && m_axisX.HasEnabledScaleBreaks() && !hasCornerDataBreak;
                    if (firstInLine || nextAnglesLine)
                    {
                        stupidXCoordOnLogScale = true;
                    }
                }
                // The mirror case: the end's screen X is NaN. The end's raw X is compared with the
                // value at the start's screen X.
                if (pointCHasNext && !pointCHasDataBreak)
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        dPointCHasBreakScaleTempVal1 = m_aPoints[i].X;
                    }
                    else if (m_pointsType == PointsType.ErrorPoints)
                    {
                        dPointCHasBreakScaleTempVal1 = m_aPointsWithErrors[i].X;
                    }
                    m_axisX.CoordToValue((int)pointC.X, out xValue1, true, false);
                    firstInLine = dPointCHasBreakScaleTempVal1 < xValue && xValue < xValue1 && m_axisX.HasEnabledScaleBreaks() && !hasCornerDataBreak;
                    nextAnglesLine = dPointCHasBreakScaleTempVal1 > xValue && xValue > xValue1 && m_axisX.HasEnabledScaleBreaks() && !hasCornerDataBreak;
                    if (firstInLine || nextAnglesLine)
                    {
                        stupidXCoordOnLogScale = true;
                    }
                }

                // Ordinary hit: x lies strictly between the two screen X values, in either
                // direction, and the segment is not broken.
                firstInLine = pointC.X < x && x < pointCoordArray[i].X && !hasCornerDataBreak;
                nextAnglesLine = pointC.X > x && x > pointCoordArray[i].X && !hasCornerDataBreak;
                bool firstAngleEndsToFirstInLine = dPointCHasBreakScaleTempVal0 < xValue && xValue < dPointCHasBreakScaleTempVal1 && m_axisX.HasEnabledScaleBreaks() && !hasCornerDataBreak;
                bool nextAngleEndsToNextInLine = dPointCHasBreakScaleTempVal0 > xValue && xValue > dPointCHasBreakScaleTempVal1 && m_axisX.HasEnabledScaleBreaks() && !hasCornerDataBreak;
                // A hit reports the segment's Y span and snaps NearestX to the nearer end. For
                // example, ends at X 10 and 20 with x = 13 give NearestX 10. PointCount is 2 and
                // MinIndex is the index of the start point.
                if (firstInLine || nextAnglesLine || (pointCHasDataBreak && pointCHasNext && firstAngleEndsToFirstInLine) || (pointCHasDataBreak && pointCHasNext && nextAngleEndsToNextInLine) || stupidXCoordOnLogScale)
                {
                    firstAngle = false;
                    nextAnglesLine = false;
                    nextLength = 2;
                    float FirstXCoordMinus = Math.Abs(x - pointC.X);
                    float FirstXCoordPlus = Math.Abs(x - pointCoordArray[i].X);
                    if (FirstXCoordMinus < FirstXCoordPlus)
                    {
                        retData.NearestX = pointC.X;
                    }
                    else
                    {
                        retData.NearestX = pointCoordArray[i].X;
                    }
                    // Screen Y grows downwards, so the smaller Y is the top of the span.
                    if (pointC.Y < pointCoordArray[i].Y) // -Y = top, +Y = bottom
                    {
                        retData.CoordBottom = pointCoordArray[i].Y;
                        retData.CoordTop = pointC.Y;
                    }
                    else
                    {
                        retData.CoordBottom = pointC.Y;
                        retData.CoordTop = pointCoordArray[i].Y;
                    }
                    retData.MinIndex = i - 1;
                    retData.PointCount = nextLength;
                    retData.SolveStatus = LineSeriesSolveStatus.OK;
                    returnList.Add(retData);
                }
                // Exact hit on the start point of a segment that is not broken. If the next point
                // has the same screen X, a vertical run begins.
                if (pointC.X == x && !hasCornerDataBreak) 
                {
                    angledCoordFirst = x;
                    if (pointC.X == x && x == pointCoordArray[i].X)
                    {
                        firstAngle = true;
                    }
                    // No vertical run: the result collapses to the start point's Y for both top
                    // and bottom.
                    if (!firstAngle) 
                    {
                        nextAnglesLine = false;
                        nextLength++;
                        retData.CoordBottom = pointC.Y;
                        retData.CoordTop = pointC.Y;
                        retData.MinIndex = i - 1;
                        retData.NearestX = angledCoordFirst;
                        retData.PointCount = nextLength;
                        retData.SolveStatus = LineSeriesSolveStatus.OK;
                        returnList.Add(retData);
                    }
                    else if (firstAngle) 
                    {
                        // Vertical run: CoordBottom is the start's Y and CoordTop becomes the Y of
                        // the last point in the run, so top and bottom follow data order rather
                        // than screen order.
                        repeatCount = 0;
                        nextLength++;
                        retData.CoordBottom = pointC.Y;
                        retData.MinIndex = i - 1;
                        retData.NearestX = angledCoordFirst;
                        retData.SolveStatus = LineSeriesSolveStatus.OK;
                        // The walk starts at i and stops at the first different X or at the array
                        // end. For X values 5, 5, 5, 8 with x = 5 and pointC at the first point,
                        // it gives repeatCount 2 and PointCount 3.
                        for (int next = i; firstAngle;)
                        {
                            if (next == pointCoordArray.Length - 1) 
                            {
                                firstAngle = false;
                            }
                            angledCoordFirst = pointCoordArray[next].X;
                            angledCoordBottom = pointCoordArray[next].Y;
                            if (angledCoordFirst == x)
                            {
                                repeatCount++;
                                retData.CoordTop = angledCoordBottom;
                                nextLength++;
                            }
                            else
                            {
                                firstAngle = false;
                            }
                            next++;
                        }
                        retData.PointCount = nextLength;
                        nextAnglesLine = true;
                        returnList.Add(retData);
                    }

                }
                // After a run, pointC jumps to the first point past the run and i skips ahead by
                // repeatCount, so the run's inner segments are not tested again. If that index
                // would pass the end, the list is returned at once. In the 5, 5, 5, 8 example, i
                // becomes 3.
                if (nextAnglesLine) 
                {
                    if (i + repeatCount < pointCoordArray.Length)
                    {
                        pointC.X = pointCoordArray[i + repeatCount].X;
                        pointC.Y = pointCoordArray[i + repeatCount].Y;
                        i = i + repeatCount;
                    }
                    else return returnList;
                }
                else
                {
                    pointC.X = pointCoordArray[i].X;
                    pointC.Y = pointCoordArray[i].Y;
                }

                // nextLength is reset so the next segment's count starts from zero.
                nextLength = 0; 
            }
            
            return returnList;
        }

        #endregion


        #region Value to X-Coordinate
        /// <summary>
        /// Calculates Y values of the series line at the given X value.
        /// </summary>
        /// <param name="x">X value to use.</param>
        public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
        {

            // Same scan as SolveYCoordsAtXCoord but in data values, so the results carry Y values
            // and the nearest data-point index instead of pixels.
            IList<LineSeriesValueSolveResult> returnList = new List<LineSeriesValueSolveResult>();
            LineSeriesValueSolveResult retData = default(LineSeriesValueSolveResult);
            retData.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            if (ChartTools.IsNaN(x))
            {
                m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.RequirementsNotMet, this, "Can't solve value(s) with NaN input value.");
                return returnList;
            }
            if (m_chart == null)
            {
                m_chart?.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Can't solve value(s) from null chart.");
                return returnList;
            }
            if (m_axisX == null || m_axisY == null)
            {
                m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.NullReference, this, "Can't solve value(s) from null axis.");
                return returnList;
            }
            if (m_iActualPointCount < 1)
            {
                m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.RequirementsNotMet, this, "Series has no points, check that the points are assigned correctly to series.");
                return returnList;
            }
            // The same scale-break gate as the coordinate version, applied to the query value
            // directly.
            if (m_axisX.HasEnabledScaleBreaks())
            {
                ScaleBreak sb = m_axisX.GetScaleBreakAtValue(x);
                bool anchoredAtScaleBreak = true;
                if (sb != null)
                {
                    anchoredAtScaleBreak = (sb.m_dBegin < m_dataBreaking.m_dValue && m_dataBreaking.m_dValue < sb.m_dEnd);
                }
                if ((sb != null && !anchoredAtScaleBreak) || ChartTools.IsNaN(x))
                {
                    if (!m_bContinuousOverScaleBreak)
                    {
                        return returnList;
                    }
                }
            }
            Double2[] pointValueArray = null;


            // xC is the query value's screen X. It is used only to pick the nearer segment end in
            // pixels, which can differ from data distance on a logarithmic axis.
            double xC = m_axisX.ValueToCoord(x, false);
            int count = 0;
            // The active collection is copied into plain value pairs in storage order, over its
            // full length.
            if (this.m_aPoints.Length > 0 && this.m_pointsType == PointsType.Points)
            {

                pointValueArray = new Double2[m_aPoints.Length];
                foreach (var point in m_aPoints)
                {
                    Double2 pDouble = new Double2(point.X, point.Y);
                    pointValueArray[count++] = pDouble;
                }
            }
            else if (this.m_aPointsWithErrors.Length > 0 && this.m_pointsType == PointsType.ErrorPoints)
            {
                pointValueArray = new Double2[m_aPointsWithErrors.Length];
                foreach (var point in m_aPointsWithErrors)
                {
                    Double2 pDouble = new Double2(point.X, point.Y);
                    pointValueArray[count++] = pDouble;
                }
            }
            double dataPointC_X, dataPointC_Y, dataPointC_PrevX, dataPointC_PrevY;
            dataPointC_X = 0;
            dataPointC_Y = 0;
            dataPointC_PrevX = 0;
            dataPointC_PrevY = 0;

            bool firstAngle = false;
            bool firstInLine = false;
            bool nextAnglesLine = false;
            int repeatCount = 0;
            Double2 pointC = pointValueArray[0];
            bool pointCHasDataBreak = false;
            bool pointCHasValue = false;
            bool pointCHasNext = false;
            bool hitPointCHasDBreak = false;
            bool hitPointCHasValue = false;
            bool hitPointCHasNext = false;
            bool endHasDBreak = false;
            bool endHasValue = false;
            for (int i = 1; i < pointValueArray.Length; i++)
            {
                // Both flags are cleared per segment. With data breaking on, firstAngle also
                // serves as the broken-segment flag that blocks the hit tests below.
                nextAnglesLine = false;
                firstAngle = false;
                dataPointC_PrevX = pointC.X;
                dataPointC_X = pointValueArray[i].X;
                dataPointC_PrevY = pointC.Y;
                dataPointC_Y = pointValueArray[i].Y;
                if (m_dataBreaking.m_bEnabled)
                {
                    double dBreak = m_dataBreaking.Value;

                    // A segment is broken when its start X equals both the query and the break
                    // value, or when its start Y is the break value.
                    if (dBreak == x && dataPointC_PrevX == x)
                    {
                        firstAngle = true;
                    }
                    if (dataPointC_PrevY == dBreak)
                    {
                        firstAngle = true;
                    }
                    // These two flags are true when x lies strictly inside the segment (ascending
                    // or descending). The next two are true when either end has a NaN coordinate.
                    pointCHasDataBreak = dataPointC_PrevX < x && x < dataPointC_X;
                    pointCHasNext = dataPointC_PrevX > x && x > dataPointC_X;
                    pointCHasValue = ChartTools.IsNaN(dataPointC_PrevX) || ChartTools.IsNaN(dataPointC_PrevY);
                    hitPointCHasDBreak = ChartTools.IsNaN(dataPointC_X) || ChartTools.IsNaN(dataPointC_Y);


                    hitPointCHasValue = dataPointC_PrevX == dBreak || dataPointC_PrevY == dBreak;
                    
                    hitPointCHasNext = dataPointC_X == dBreak || dataPointC_Y == dBreak;
                    endHasDBreak = dataPointC_PrevX < dBreak && dBreak < dataPointC_X;
                    endHasValue = dataPointC_PrevX > dBreak && dBreak > dataPointC_X;
                    // The segment is also broken when x is inside it or an end is NaN, and at the
                    // same time an end holds the break value or NaN.
                    if (pointCHasDataBreak || pointCHasNext || pointCHasValue || hitPointCHasDBreak)
                    {
                        if (hitPointCHasValue || hitPointCHasNext || pointCHasValue || hitPointCHasDBreak || (endHasDBreak && hitPointCHasNext) || (endHasValue && hitPointCHasValue))
                        {
                            firstAngle = true;
                        }
                    }
                }
                // Interior hit: YMin and YMax are the two ends' Y values in ascending order.
                // NearestX and NearestDataPointIndex come from whichever end is nearer on screen.
                // For example, ends (2, 9) and (6, 3) with x = 3 on a linear axis give YMin 3,
                // YMax 9, NearestX 2 and index i - 1.
                bool firstInLine0 = dataPointC_PrevX < x && x < dataPointC_X && !firstAngle;
                bool nextAnglesLine2 = dataPointC_PrevX > x && x > dataPointC_X && !firstAngle;
                if (firstInLine0 || nextAnglesLine2)
                {
                    firstInLine = false;
                    nextAnglesLine = false;
                    dataPointC_PrevY = pointC.Y;
                    dataPointC_Y = pointValueArray[i].Y;
                    if (dataPointC_PrevY < dataPointC_Y) // -Y = top, +Y = bottom
                    {
                        retData.YMin = dataPointC_PrevY;
                        retData.YMax = dataPointC_Y;
                    }
                    else
                    {
                        retData.YMin = dataPointC_Y;
                        retData.YMax = dataPointC_PrevY;
                    }
                    float this_xC = m_axisX.ValueToCoord(pointC.X, false);
                    float next_xC = m_axisX.ValueToCoord(pointValueArray[i].X, false);
                    double distance1 = Math.Abs(xC - this_xC);
                    double distance2 = Math.Abs(xC - next_xC);
                    if (distance1 < distance2)
                    {
                        retData.NearestX = dataPointC_PrevX;
                        retData.NearestDataPointIndex = i-1;
                    }
                    else
                    {
                        retData.NearestX = dataPointC_X;
                        retData.NearestDataPointIndex = i;
                    }

                    retData.SolveStatus = LineSeriesSolveStatus.OK;
                    returnList.Add(retData);
                }
                // Exact hit on the start point: a single result at that point unless the next
                // point shares its X.
                if (dataPointC_PrevX == x && !firstAngle) //Angle ..current point value equals coordinate value ...
                {
                    if (dataPointC_PrevX == x && x == dataPointC_X)
                    {
                        firstAngle = true;
                    }
                    if (!firstAngle) //single angle
                    {
                        firstInLine = false;
                        nextAnglesLine = false;
                        dataPointC_PrevY = pointC.Y;
                        dataPointC_Y = dataPointC_PrevY;
                        retData.YMin = dataPointC_PrevY;    // y-axis values of the branches
                        retData.YMax = dataPointC_PrevY;
                        retData.NearestX = dataPointC_PrevX;
                        retData.NearestDataPointIndex = i-1;

                        retData.SolveStatus = LineSeriesSolveStatus.OK;
                        returnList.Add(retData);
                    }
                    else if (firstAngle) //angle two or more
                    {
                        // Vertical run: YMin is the start's Y and YMax is the Y of the last point
                        // sharing X. For example, Y values 4, 1, 7 at one X give YMin 4 and YMax
                        // 7, so these follow data order rather than numeric order.
                        repeatCount = 0;
                        dataPointC_PrevY = pointC.Y;
                        retData.YMin = dataPointC_PrevY;
                        retData.NearestX = dataPointC_PrevX;
                        retData.NearestDataPointIndex = i-1;
                        retData.SolveStatus = LineSeriesSolveStatus.OK;
                        for (int next = i; firstAngle;)
                        {
                            if (next == pointValueArray.Length - 1)
                            {
                                firstAngle = false;
                            }
                            dataPointC_X = pointValueArray[next].X;
                            dataPointC_Y = pointValueArray[next].Y;
                            if (dataPointC_X == x)
                            {
                                repeatCount++;
                                retData.YMax = dataPointC_Y;
                            }
                            else
                            {
                                firstAngle = false;
                            }
                            next++;
                        }
                        returnList.Add(retData);
                        nextAnglesLine = true;
                    }

                }
                // The same skip-ahead as the coordinate version: continue after the run, or return
                // once the run reaches the end.
                if (nextAnglesLine)
                {
                    if (i + repeatCount < pointValueArray.Length)
                    {
                        pointC.X = pointValueArray[i + repeatCount].X;
                        pointC.Y = pointValueArray[i + repeatCount].Y;
                        i = i + repeatCount;
                    }
                    else return returnList;
                }
                else
                {
                    pointC.X = pointValueArray[i].X;
                    pointC.Y = pointValueArray[i].Y;
                }

            }

            return returnList;

        }
        #endregion


        #endregion value&coordinate to coordinate solving method

        /// <summary>
        /// Calculates the Y coordinate from points and lines
        /// </summary>
        /// <param name="fCenterX"></param>
        /// <param name="lssr"></param>
        /// <param name="bInterpolateY"></param>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        /// <param name="isDigitalSeries"></param>
        /// <param name="lssrDigital"></param>
        /// <returns></returns>
        internal override int CalculateYCoordinate(ref float fCenterX, bool isDigitalSeries, LineSeriesCoordinateSolveResult lssr,
            DigitalLineSeriesCoordinateSolveResult lssrDigital, //AutoDigitalFormat modification: this is needed for calculating y in signals; they have their own return value type
            bool bInterpolateY, double xMin, double xMax, AxisRange axisRange = null)
        {
            // An explicit axis range overrides the xMin and xMax arguments. It is also passed on
            // to CalculateYCoordinateValues.
            if (axisRange != null)
            {
                xMin = axisRange.Minimum;
                xMax = axisRange.Maximum;
            }

            // The current point count bounds the look-ahead to index i + 1 in the branch that uses
            // the following segment.
            int nextPointCount = GetPointCount();       //for when a point was removed while not showing the tool tip --> array index out of bounds

            int yCoordinate = 0;
            // Without interpolation, the Y is the middle of the hit's top and bottom.
            if (bInterpolateY)
            {
                float fTemp = lssr.NearestX;

                float fxDif, fyDif, fxBegin1, fyBegin1, fyEnd;

                // Within one pixel of the hit's NearestX, after rounding fCenterX, the cursor
                // snaps to that X and takes the middle of the span. For example, NearestX 100 and
                // fCenterX 100.6 round to 101, which is within range.
                if (MathRoutines.RoundToInt(fCenterX) - 1 <= lssr.NearestX && //allow the hit flag to be at one pixel distance
                    MathRoutines.RoundToInt(fCenterX) + 1 >= lssr.NearestX)
                {
                    fCenterX = lssr.NearestX;
                    yCoordinate = MathRoutines.RoundToInt((lssr.CoordTop + lssr.CoordBottom) / 2f);
                }
                else if ((lssr.NearestX < fCenterX && m_axisX.m_bReversed) ||
                    (fCenterX < lssr.NearestX && !m_axisX.m_bReversed))
                {
                    if (lssr.MinIndex - 1 < 0)
                    {
                        fCenterX = lssr.NearestX;
                        yCoordinate = MathRoutines.RoundToInt((lssr.CoordTop + lssr.CoordBottom) / 2f);
                    }
                    else
                    {
                        PointDouble2D p0, p1;
                        p0 = this.GetSeriesDataPointFromIndex(lssr.MinIndex - 1);
                        p1 = this.GetSeriesDataPointFromIndex(lssr.MinIndex);

                        CalculateYCoordinateValues(p0, p1, m_bContinuousOverScaleBreak, out fyDif, out fxDif, out fTemp, out fxBegin1, out fyBegin1, out fyEnd, axisRange);

                        // When fyDif is within ±1, the midpoint of fyBegin1 and fyEnd is used
                        // instead of dividing by fyDif. Otherwise the Y is interpolated from
                        // fyBegin1 using the offset fCenterX - fTemp.
                        if (-1f < fyDif && fyDif < 1f)
                        {
                            yCoordinate = (int)((fyBegin1 + fyEnd) / 2f);
                        }
                        else
                        {
                            yCoordinate = (int)(fyBegin1 + ((fCenterX - fTemp) / fyDif * fxDif));
                            // If fyBegin1 lies outside the Int32 range, the value is recomputed
                            // from the end side instead, measuring from fxBegin1.
                            if (fyBegin1 < Int32.MinValue || Int32.MaxValue < fyBegin1)
                            {
                                yCoordinate = (int)(fyEnd - ((fxBegin1 - fCenterX) / fyDif * fxDif));
                            }
                        }
                    }
                }
                else
                {
                    // The cursor lies past NearestX. i is the last point of the hit, so MinIndex 4
                    // with PointCount 2 gives i = 5, and the segment 5 to 6 is used when at least
                    // 7 points exist.
                    int i = lssr.MinIndex + lssr.PointCount - 1;
                    if (i < nextPointCount - 1)
                    {
                        PointDouble2D p0, p1;
                        p0 = this.GetSeriesDataPointFromIndex(i);
                        p1 = this.GetSeriesDataPointFromIndex(i + 1);

                        CalculateYCoordinateValues(p0, p1, m_bContinuousOverScaleBreak, out fyDif, out fxDif, out fTemp, out fxBegin1, out fyBegin1, out fyEnd, axisRange);

                        if (-1 < fyDif && fyDif < 1)
                        {
                            yCoordinate = (int)(fyEnd + ((fxBegin1 - fCenterX) / fyDif * fxDif));
                        }
                        else
                        {
                            yCoordinate = (int)(fyBegin1 + ((fCenterX - fTemp) / fyDif * fxDif));
                        }
                    }
                    else
                    {
                        // There is no following point, so the cursor snaps to NearestX and takes
                        // the screen Y of the hit's last point.
                        fCenterX = lssr.NearestX;
                        PointDouble2D p = this.GetSeriesDataPointFromIndex(lssr.MinIndex + lssr.PointCount - 1);
                        yCoordinate = (int)(m_axisY.ValueToCoordNonDPI((p.m_Y)));
                    }
                }
            }
            else
            {
                yCoordinate = MathRoutines.RoundToInt((lssr.CoordTop + lssr.CoordBottom) / 2f);
            }
            return yCoordinate;
        }

        #region LINE STYLE
        internal void CalcPolyLineStyleDrawDataInfo()
        {
            // Rebuilds the cached dash information from the current m_lineStyle. The cache is not
            // serialized, so it is produced only by this call.
            m_lineStyleDrawDataInfo = ChartTools.CalcPolyLineStyleDrawDataInfo(m_lineStyle);
        }
        #endregion

        #region DRAWDATA

        internal override void FreeDrawData(bool engineChanged = false)
        {
            #region RUNTIME ONLY DATA
            // Zeroing every resume index and drop counter makes the next conversion pass process
            // all points from the start.
            this.m_iLineLastNonPointCountLimitedUpdateIndex0 = 0;
            this.m_iLineLastNonPointCountLimitedUpdateIndex1 = 0;
            this.m_iEBLastNonPointCountLimitedUpdateIndex0 = 0;
            this.m_iEBLastNonPointCountLimitedUpdateIndex1 = 0;
            this.m_iPointsLastNonPointCountLimitedUpdateIndex0 = 0;
            this.m_iPointsLastNonPointCountLimitedUpdateIndex1 = 0;
            this.m_iOldPointsDroppedSinceLastDrawDataUpdate0 = 0;
            this.m_iOldPointsDroppedSinceLastDrawDataUpdate1 = 0;
            #endregion

            // Error-bar draw data for both page slots is disposed here, before the base class
            // frees the rest.
            DrawData.Dispose(m_ddErrorBarsX0);
            DrawData.Dispose(m_ddErrorBarsX1);
            DrawData.Dispose(m_ddErrorBarsY0);
            DrawData.Dispose(m_ddErrorBarsY1);

            base.FreeDrawData(engineChanged);
        }

        #endregion

        #region CSV

        /// <summary>
        /// Loads series points from a CSV file.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="separator">Separator settings.</param>
        /// <returns>False, if failed</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            char valueSeparator;
            // Returns false at once if the file cannot be accessed; nothing is read in that case.
            bool success = ChartTools.FileReadyForAccess(file);
            if (!success)
            {
                return false;
            }
            try
            {
                char decimalSeparator;
                ChartTools.GetCSVSeparatorChars(separator, out valueSeparator, out decimalSeparator);
                // The expected format follows the current PointsType. Plain points use two
                // columns, X and Y. Error points use six columns: X, Y, ErrorXMinus, ErrorXPlus,
                // ErrorYMinus, ErrorYPlus, in the order SaveToCSV writes them.
                if (m_pointsType == PointsType.Points)
                {
                    SeriesPointCollection listPoints = new SeriesPointCollection();
                    ChartTools.CSVLoadHelperMethod lineParser = new ChartTools.CSVLoadHelperMethod((string line) =>
                    {
                        string[] values = line.Split(new char[] { valueSeparator });
                        // A line with a different field count makes the parser return false. What
                        // that means for the whole load is decided by LoadFromCSVHelper.
                        if (values.Length != 2)
                        {
                            return false;
                        }
                        SeriesPoint point = new SeriesPoint();
                        point.X = ParseDouble(values[0]);
                        point.Y = ParseDouble(values[1]);
                        listPoints.Add(point);
                        return true;
                    });
                    // The points are replaced only when the helper reports success, so a failed
                    // parse leaves the existing data. Assigning Points runs PointsChanged, which
                    // attaches the new collection and resets the counts.
                    if (ChartTools.LoadFromCSVHelper(file, separator, lineParser).Item1)
                    {
                        Points = listPoints;
                    }
                }
                else
                {
                    List<SeriesErrorPoint> listPoints = new List<SeriesErrorPoint>();
                    ChartTools.CSVLoadHelperMethod lineParser = new ChartTools.CSVLoadHelperMethod((string line) =>
                    {
                        string[] values = line.Split(new char[] { valueSeparator });
                        if (values.Length != 6)
                        {
                            return false;
                        }
                        SeriesErrorPoint point = new SeriesErrorPoint();
                        point.X = ParseDouble(values[0]);
                        point.Y = ParseDouble(values[1]);
                        point.ErrorXMinus = ParseDouble(values[2]);
                        point.ErrorXPlus = ParseDouble(values[3]);
                        point.ErrorYMinus = ParseDouble(values[4]);
                        point.ErrorYPlus = ParseDouble(values[5]);
                        listPoints.Add(point);
                        return true;
                    });
                    // Error points are loaded into the existing collection by clearing it and
                    // adding the new points, rather than by assigning a new instance.
                    if (ChartTools.LoadFromCSVHelper(file, separator, lineParser).Item1)
                    {
                        PointsWithErrors.Clear();
                        PointsWithErrors.AddRange(listPoints);
                    }
                }
            }
            catch
            {
                // Any exception during parsing turns into a false return.
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Saves series points to a CSV file.
        /// </summary>
        /// <param name="file">File name.</param>
        /// <param name="separator">Separator settings.</param>
        /// <returns>False, if failed</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // count is the plain collection's length. It is the modulus for the circular read of
            // plain points.
            int count = Points.Count;
            bool success = false;
            // Any existing file is deleted first, and a new file is created for writing.
            ChartTools.DeleteFile(file);
            using (StreamWriter writer = File.CreateText(file))
            {
                if (m_aPoints != null && m_pointsType == PointsType.Points)
                {
                    SeriesPoint point;
                    char valueSeparator, decimalSeparator;
                    ChartTools.GetCSVSeparatorChars(separator, out valueSeparator, out decimalSeparator);
                    // A header row naming the columns comes first, joined with the chosen value
                    // separator.
                    writer.WriteLine("X" + valueSeparator.ToString() + "Y");
                    for (int i = 0; i < m_iActualPointCount; i++)
                    {
                        // Rows are written in logical order from the oldest point. For example,
                        // first index 2 over 4 stored points writes 2, 3, 0, 1.
                        point = m_aPoints[(m_iIndexOfFirstPointInArray + i) % count];
                        string line = string.Format("{0}" + valueSeparator.ToString() + "{1}",
                            ChartTools.FormatValueForCSV(point.X, decimalSeparator),
                            ChartTools.FormatValueForCSV(point.Y, decimalSeparator));
                        writer.WriteLine(line);
                    }
                }
                else if (m_aPointsWithErrors != null && m_pointsType == PointsType.ErrorPoints)
                {
                    SeriesErrorPoint point;
                    char valueSeparator, decimalSeparator;
                    ChartTools.GetCSVSeparatorChars(separator, out valueSeparator, out decimalSeparator);
                    string sep = valueSeparator.ToString();
                    writer.WriteLine("X" + sep + "Y" + sep + "ErrorXMinus" + sep + "ErrorXPlus" + sep + "ErrorYMinus" + sep + "ErrorYPlus");
                    // Error points wrap over their own collection's length, not over the plain
                    // count.
                    int errorPointCount = m_aPointsWithErrors.Count;
                    for (int i = 0; i < m_iActualPointCount; i++)
                    {
                        point = m_aPointsWithErrors[(m_iIndexOfFirstPointInArray + i) % errorPointCount];
                        string line = string.Format("{0}" + sep + "{1}" + sep + "{2}" + sep + "{3}" + sep + "{4}" + sep + "{5}",
                            ChartTools.FormatValueForCSV(point.X, decimalSeparator),
                            ChartTools.FormatValueForCSV(point.Y, decimalSeparator),
                            ChartTools.FormatValueForCSV(point.ErrorXMinus, decimalSeparator),
                            ChartTools.FormatValueForCSV(point.ErrorXPlus, decimalSeparator),
                            ChartTools.FormatValueForCSV(point.ErrorYMinus, decimalSeparator),
                            ChartTools.FormatValueForCSV(point.ErrorYPlus, decimalSeparator));
                        writer.WriteLine(line);
                    }
                }
                // Success is set once the writer block completes, including the case where neither
                // branch matched and the file holds nothing.
                success = true;
            }
            return success;
        }

        #endregion

        #region Coord to value methods

        internal override List<PointFloat[]> LinePointsToCoords(double xAxisMin, double xAxisMax, Int32 chartWidth, Int32 graphMarginLeft, Int32 graphMarginRight, Int32 sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind, double oldShiftError, out int[] colors, Boolean mustGiveDataPointIndicesOut, out List<int[]> dataPointIndicesByBlocks, bool bSaveCursorResolverDataPage = true)
        {
            colors = new int[0];
            dataPointIndicesByBlocks = null;
            // Returns null for missing axes or chart, or when fewer than two points exist, since a
            // line needs at least two.
            if (m_axisY == null || m_axisX == null || m_chart == null || m_iActualPointCount < 2)
            {
                return null;
            }

            float m_fGraphTop;
            float m_fGraphBottomMinusTop;
            // Reads the top and height of the screen band this Y axis occupies.
            m_axisY.GetGraphSegmentTopAndHeight(out m_fGraphTop, out m_fGraphBottomMinusTop);

            Double fXFactor = 1.0;
            Double fYFactor = 1.0;
            bool xReversed = m_axisX.m_bReversed;
            bool yReversed = m_axisY.m_bReversed;
            Double dYMin = m_axisY.m_dMinimum;
            Double dYMax = m_axisY.m_dMaximum;
            Double fGraphLeft = graphMarginLeft;
            // fGraphLeftMinusRight is the right edge in pixels: chart width minus the right
            // margin. On a reversed X axis it moves one pixel left.
            Double fGraphLeftMinusRight = chartWidth - (Double)graphMarginRight;
            Double fGraphWidth = chartWidth - fGraphLeft - graphMarginRight;
            Double fGraphBottomMinusTopMinus1 = m_fGraphBottomMinusTop - 1.0;

            bool drawOverlappingScaleBreakSeriesToFirstPageForPretty = false;

            if (xReversed)
            {
                fGraphLeftMinusRight--;
            }

            // fXFactor maps one X unit onto width - 1 pixels. For example, width 500, margins 50
            // and 30 and range 0..419 give 419 / 419 = 1 pixel per unit. A zero range keeps the
            // factor at 1 to avoid division by zero.
            if (xAxisMax - xAxisMin != 0)
            {
                fXFactor = (chartWidth - 1.0 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
            }

            // The Y factor uses height - 1 in the same way and keeps 1 for a zero range.
            if (dYMax - dYMin != 0)
            {
                fYFactor = (fGraphBottomMinusTopMinus1) / (dYMax - dYMin);
            }

            // On page 0 with overlapping scale breaks, the geometry comes from the active axis
            // range's rectangle and the page-0 X factor, and all points are converted.
            if (sweepPageIndex == 0 && m_axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex) && m_axisX.m_drawingSettings != null && m_axisX.m_activeAxisRange != null)
            {
                drawOverlappingScaleBreakSeriesToFirstPageForPretty = true;

                fGraphLeft = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                fGraphLeftMinusRight = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                fXFactor = m_axisX.m_drawingSettings.PageSettings0.XFactor;
                fGraphWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                xAxisMin = m_axisX.m_activeAxisRange.Minimum;
                xAxisMax = m_axisX.m_activeAxisRange.Maximum;
            }
            bool bYLogarithmic = (m_axisY.m_scaleType == ScaleType.Logarithmic);
            bool bXLogarithmic = (m_axisX.m_scaleType == ScaleType.Logarithmic);
            double dLogBase = m_axisX.m_dLogBase;
            double dLogRangeMin = 0, dLogRangeMax = 1;
            // The log range is clamped once here for all points. It is used only on a logarithmic
            // X axis.
            if (bXLogarithmic)
            {
                dLogRangeMin = m_axisX.LogClamp(xAxisMin);
                dLogRangeMax = m_axisX.LogClamp(xAxisMax);
            }

            Int32 loopCount = 0, positionFixed = 0;
            // With the limit on, the whole circular buffer is redrawn: loopCount covers every
            // point from the oldest index, and this page's previous line data is disposed. The X
            // and visible Y stats are also reset so the loop recomputes them.
            if (m_bPointCountLimitEnabled)
            {
                loopCount = m_iActualPointCount;
                positionFixed = m_iIndexOfFirstPointInArray;
                if (sweepPageIndex == 0)
                {
                    foreach (PagedDrawData el in m_ddLineList0)
                    {
                        el.DisposeAndClear();
                    }
                }
                else
                {
                    DrawData.Dispose(m_ddLineList1);
                }
                m_stat.XMax = Double.MinValue;
                m_stat.XMin = Double.MaxValue;
                m_stat.VisibleYMin = Double.MaxValue;
                m_stat.VisibleYMax = Double.MinValue;
            }
            else
            {
                // With the limit off, only points from the last converted index onward are
                // processed. For example, 1000 points with index 990 give loopCount 10, starting
                // at 990.
                if (sweepPageIndex == 0)
                {
                    loopCount = m_iActualPointCount - m_iLineLastNonPointCountLimitedUpdateIndex0;
                    positionFixed = m_iLineLastNonPointCountLimitedUpdateIndex0;
                }
                else
                {
                    loopCount = m_iActualPointCount - m_iLineLastNonPointCountLimitedUpdateIndex1;
                    positionFixed = m_iLineLastNonPointCountLimitedUpdateIndex1;
                }
            }
            if (drawOverlappingScaleBreakSeriesToFirstPageForPretty)
            {
                positionFixed = 0;
                loopCount = m_iActualPointCount;
            }
            // With fewer than three points to convert, the start steps back one point so the new
            // piece joins the previous one. Index 998 of 1000 gives loopCount 2, which becomes a
            // start of 997 and loopCount 3. A start already at 0 stays at 0.
            if (loopCount < 3)
            {
                positionFixed--;
                if (positionFixed < 0)
                {
                    positionFixed = 0;
                }
                else
                {
                    loopCount++;
                }
            }

            List<PointFloat[]> List_PointFloat_Fill = new List<PointFloat[]>(1);
            dataPointIndicesByBlocks = new List<Int32[]>(1);

            // Decides the array layout. With breaking on, points are written as segment pairs.
            bool bAllowBreakingOfLineAtWantedDataBreakPoints = IsDataBreakingEnabled();

            PointFloat[] pointFloat_Array = null;
            Int32[] indices_Array = null;

            // With breaking on, the arrays get twice the room because each point after the first
            // is written twice. Allocation is retried once after a full garbage collection. A
            // second OutOfMemoryException is reported to the chart and the method returns null.
            try
            {
                if (bAllowBreakingOfLineAtWantedDataBreakPoints)
                {
                    pointFloat_Array = new PointFloat[loopCount * 2]; 
                    if (mustGiveDataPointIndicesOut)
                    {
                        indices_Array = new Int32[loopCount * 2];
                    }
                }
                else
                {
                    pointFloat_Array = new PointFloat[loopCount];
                    if (mustGiveDataPointIndicesOut)
                    {
                        indices_Array = new Int32[loopCount];
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                System.GC.Collect();

                try
                {
                    if (bAllowBreakingOfLineAtWantedDataBreakPoints)
                    {
                        pointFloat_Array = new PointFloat[loopCount * 2]; 
                        if (mustGiveDataPointIndicesOut)
                        {
                            indices_Array = new Int32[loopCount * 2];
                        }
                    }
                    else
                    {
                        pointFloat_Array = new PointFloat[loopCount];
                        if (mustGiveDataPointIndicesOut)
                        {
                            indices_Array = new Int32[loopCount];
                        }
                    }
                }
                catch (OutOfMemoryException e)
                {
                    if (m_chart.IsValidRef())
                    {
                        m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Unable to convert line points to coordinates.", e.StackTrace, false, e);
                    }
                    return null;
                }
            }


            int index = 0, pointsArrayIndex = 0;
            Double pointsInArrayX = 0;
            Double pointsInArrayY = 0;
            Double previousX = 0;
            Double previousY = 0;
            float tempXCoord = 0;
            int pointsCount = 0;
            // pointsCount is the active collection's length. It guards the read so a wrapped index
            // beyond it is not dereferenced.
            if (m_pointsType == PointsType.Points)
            {
                pointsCount = this.Points.Count;
            }
            else
            {
                pointsCount = this.m_aPointsWithErrors.Count;
            }

            for (Int32 i = 0; i < loopCount; i++)
            {
                // The index wraps over the live count and is also recorded as the last sample
                // index of this update.
                index = (i + positionFixed) % m_iActualPointCount;
                m_iLinePreviousUpdateLastSampleIndex = index;
                if (0 < i)
                {
                    if (positionFixed == i + positionFixed)
                    {
                        break;
                    }
                }
                // The values are read only when the index is inside the collection; otherwise the
                // previous iteration's values are reused.
                if (index < pointsCount)
                {
                    if (m_pointsType == PointsType.Points)
                    {
                        pointsInArrayX = m_aPoints[index].X;
                        pointsInArrayY = m_aPoints[index].Y;
                    }
                    else
                    {
                        pointsInArrayX = m_aPointsWithErrors[index].X;
                        pointsInArrayY = m_aPointsWithErrors[index].Y;
                    }
                }

                // With breaking on, a point is a break marker when a NaN break value meets a NaN
                // coordinate, or when X or Y exactly equals a non-NaN break value. A marker closes
                // the current block.
                if (bAllowBreakingOfLineAtWantedDataBreakPoints)
                {
                    // Discard points that result in the break
                    bool drop = false;
                    if (m_dataBreaking.m_bValueIsNaN)
                    {
                        if (ChartTools.IsNaN(pointsInArrayX) || ChartTools.IsNaN(pointsInArrayY)) //GDImagelinechart drawing code doesn't like Single.NaN)
                        {
                            drop = true;
                        }
                    }
                    else if (pointsInArrayX == m_dataBreaking.m_dValue || pointsInArrayY == m_dataBreaking.m_dValue)
                    {
                        drop = true;
                    }
                    if (drop)
                    {
                        // A block with at least two entries is trimmed to an even length so it
                        // holds whole segment pairs (5 entries keep 4). It is stored with its
                        // indices, and fresh arrays are allocated. Shorter blocks are dropped, and
                        // the entry index restarts at 0 either way.
                        if (1 < pointsArrayIndex)
                        {
                            if (pointsArrayIndex % 2 != 0)
                            {
                                Array.Resize(ref pointFloat_Array, pointsArrayIndex - 1);
                                if (mustGiveDataPointIndicesOut)
                                {
                                    Array.Resize(ref indices_Array, pointsArrayIndex - 1);
                                }
                            }
                            else
                            {
                                Array.Resize(ref pointFloat_Array, pointsArrayIndex);
                                if (mustGiveDataPointIndicesOut)
                                {
                                    Array.Resize(ref indices_Array, pointsArrayIndex);
                                }
                            }
                            List_PointFloat_Fill.Add(pointFloat_Array);

                            dataPointIndicesByBlocks.Add(indices_Array);
                            try
                            {
                                pointFloat_Array = new PointFloat[loopCount * 2];
                                if (mustGiveDataPointIndicesOut)
                                {
                                    indices_Array = new Int32[loopCount * 2];
                                }
                            }
                            catch (OutOfMemoryException)
                            {
                                GC.Collect();
                                
                                try
                                {
                                    pointFloat_Array = new PointFloat[loopCount * 2];
                                    if (mustGiveDataPointIndicesOut)
                                    {
                                        indices_Array = new Int32[loopCount * 2];
                                    }
                                }
                                catch (OutOfMemoryException e)
                                {
                                    if (m_chart.IsValidRef())
                                    {
                                        m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Unable to convert line points to coordinates.", e.StackTrace, false, e);
                                    }
                                    return null;
                                }
                            }
                        }
                        pointsArrayIndex = 0;
                        continue;
                    }
                }

                // A data point identical to the previous one is skipped; the first point is always
                // processed.
                if (i <= 0 || pointsInArrayX != previousX || pointsInArrayY != previousY)
                {
                    // Draw
                    previousX = pointsInArrayX;
                    previousY = pointsInArrayY;

                    // On a logarithmic X axis, the coordinate is the point's position within the
                    // clamped log range spread over width - 1 pixels. It is measured from the
                    // right edge when the axis is reversed.
                    if (bXLogarithmic)
                    {
                        if (xReversed)
                        {
                            tempXCoord = (float)(fGraphLeftMinusRight - (m_axisX.LogClamp(pointsInArrayX) - dLogRangeMin) * (0.0f + fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                        }
                        else
                        {
                            tempXCoord = (float)(fGraphLeft + (m_axisX.LogClamp(pointsInArrayX) - dLogRangeMin) * (0.0f + fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                        }
                    }
                    else
                    {
                        if (xReversed)
                        {
                            tempXCoord = (float)(fGraphLeftMinusRight - (pointsInArrayX - xAxisMin) * fXFactor);
                        }
                        else
                        {
                            tempXCoord = (float)(fGraphLeft + (pointsInArrayX - xAxisMin) * fXFactor);
                        }
                    }
                    // Every X coordinate is shifted by the caller-supplied oldShiftError offset.
                    tempXCoord += (float)oldShiftError;
                    float tempYCoord;
                    // Screen Y grows downwards. A normal axis puts dYMin on the bottom pixel (top
                    // + height - 1), and a reversed axis puts it on the top pixel. For example,
                    // top 10, height 201 and range 0..100 give a factor of 2, so Y = 25 maps to 10
                    // + 200 - 50 = 160.
                    if (bYLogarithmic)
                    {

                        if (yReversed)
                        {
                            tempYCoord = m_fGraphTop + (float)(((m_axisY.LogClamp(pointsInArrayY) - m_axisY.m_dLogMinimum) * fGraphBottomMinusTopMinus1) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                        else
                        {
                            tempYCoord = m_fGraphTop + m_fGraphBottomMinusTop - 1 - (float)(((m_axisY.LogClamp(pointsInArrayY) - m_axisY.m_dLogMinimum) * fGraphBottomMinusTopMinus1) / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        }
                    }
                    else
                    {
                        if (yReversed)
                        {
                            tempYCoord = m_fGraphTop - (float)(((pointsInArrayY - dYMin) * -fYFactor));
                        }
                        else
                        {
                            tempYCoord = m_fGraphTop + m_fGraphBottomMinusTop - 1 - (float)(((pointsInArrayY - dYMin) * fYFactor));
                        }
                    }

                    // The print bounds track the extremes of every coordinate produced, across all
                    // calls.
                    if (tempXCoord < m_fPrintXMin)
                    {
                        m_fPrintXMin = tempXCoord;
                    }
                    if (m_fPrintXMax < tempXCoord)
                    {
                        m_fPrintXMax = tempXCoord;
                    }
                    if (tempYCoord < m_fPrintYMin)
                    {
                        m_fPrintYMin = tempYCoord;
                    }
                    if (m_fPrintYMax < tempYCoord)
                    {
                        m_fPrintYMax = tempYCoord;
                    }

                    // The first entry of a block is written once.
                    if (pointsArrayIndex == 0)
                    {
                        pointFloat_Array[pointsArrayIndex].X = tempXCoord;
                        pointFloat_Array[pointsArrayIndex].Y = tempYCoord;
                        if (mustGiveDataPointIndicesOut)
                        {
                            indices_Array[pointsArrayIndex] = index;
                        }
                        pointsArrayIndex++;
                    }
                    else if (0 < pointsArrayIndex)
                    {
                        // Later entries are added only when they differ in pixels from the
                        // previous entry. With breaking on, the point is written twice, so it ends
                        // one segment pair and starts the next.
                        if (tempXCoord != pointFloat_Array[pointsArrayIndex - 1].X ||
                            tempYCoord != pointFloat_Array[pointsArrayIndex - 1].Y)
                        {
                            pointFloat_Array[pointsArrayIndex].X = tempXCoord;
                            pointFloat_Array[pointsArrayIndex].Y = tempYCoord;
                            if (mustGiveDataPointIndicesOut)
                            {
                                indices_Array[pointsArrayIndex] = index;
                            }
                            pointsArrayIndex++;
                            if (bAllowBreakingOfLineAtWantedDataBreakPoints && pointsArrayIndex < pointFloat_Array.Length)
                            {
                                pointFloat_Array[pointsArrayIndex].X = tempXCoord;
                                pointFloat_Array[pointsArrayIndex].Y = tempYCoord;
                                if (mustGiveDataPointIndicesOut)
                                {
                                    indices_Array[pointsArrayIndex] = index;
                                }
                                pointsArrayIndex++;
                            }
                        }
                    }

                    // The X and visible Y stats grow from the raw data values of drawn points, not
                    // from the pixel values.
                    if (pointsInArrayX < m_stat.XMin)
                    {
                        m_stat.XMin = pointsInArrayX;
                    }
                    if (pointsInArrayX > m_stat.XMax)
                    {
                        m_stat.XMax = pointsInArrayX;
                    }
                    if (pointsInArrayY < m_stat.VisibleYMin)
                    {
                        m_stat.VisibleYMin = pointsInArrayY;
                    }
                    if (pointsInArrayY > m_stat.VisibleYMax)
                    {
                        m_stat.VisibleYMax = pointsInArrayY;
                    }
                }
            }

            // Update changes done lately

            #region RUNTIME ONLY DATA

            if (m_iActualPointCount > 0)
            {
                // The stats are valid whenever any point exists, even if every point was dropped
                // as a break marker.
                m_stat.StatDataValid = true;
            }
            else
            {
                m_stat.StatDataValid = false;
            }
            // The previous-update X value and its pixel position are set to the axis maximum,
            // using the same mapping as the points.
            m_dLinePreviousUpdateLastPointX = xAxisMax;
            if (bXLogarithmic)
            {
                if (xReversed)
                {
                    m_fLinePreviousUpdateCoordX = (float)(fGraphLeftMinusRight - (m_axisX.LogClamp(xAxisMax) - dLogRangeMin) * (0.0f + fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                }
                else
                {
                    m_fLinePreviousUpdateCoordX = (float)(fGraphLeft + (m_axisX.LogClamp(xAxisMax) - dLogRangeMin) * (0.0f + fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                }
            }
            else
            {
                if (xReversed)
                {
                    m_fLinePreviousUpdateCoordX = (float)(fGraphLeftMinusRight - (xAxisMax - xAxisMin) * fXFactor);
                }
                else
                {
                    m_fLinePreviousUpdateCoordX = (float)(fGraphLeft + (xAxisMax - xAxisMin) * fXFactor);
                }
            }
            // VisiblePointCount is added to, not set, so it grows across calls until the stats are
            // reset.
            m_stat.VisiblePointCount += loopCount;
            m_stat.PointCount = m_iActualPointCount;
            // With the limit off, the next pass resumes at the last point (count - 1), so that
            // point is converted again and the line stays joined.
            if (!m_bPointCountLimitEnabled)
            {
                if (sweepPageIndex == 0)
                {
                    m_iLineLastNonPointCountLimitedUpdateIndex0 = m_iActualPointCount - 1;
                }
                else
                {
                    m_iLineLastNonPointCountLimitedUpdateIndex1 = m_iActualPointCount - 1;
                }
            }

            #endregion RUNTIME ONLY DATA
            // The final block is trimmed to an even length when breaking is on, or to the used
            // length otherwise. Empty arrays are not added, and an index array is added only when
            // it holds more than one entry.
            if (0 < pointsArrayIndex)
            {
                if (bAllowBreakingOfLineAtWantedDataBreakPoints)
                {
                    if (pointsArrayIndex % 2 != 0)
                    {
                        Array.Resize(ref pointFloat_Array, pointsArrayIndex - 1);
                        if (mustGiveDataPointIndicesOut)
                        {
                            Array.Resize(ref indices_Array, pointsArrayIndex - 1);
                        }
                    }
                    else if (pointsArrayIndex != pointFloat_Array.Length)
                    {
                        Array.Resize(ref pointFloat_Array, pointsArrayIndex);
                        if (mustGiveDataPointIndicesOut)
                        {
                            Array.Resize(ref indices_Array, pointsArrayIndex);
                        }
                    }
                }
                else if (pointsArrayIndex != pointFloat_Array.Length)
                {
                    Array.Resize(ref pointFloat_Array, pointsArrayIndex);
                    if (mustGiveDataPointIndicesOut)
                    {
                        Array.Resize(ref indices_Array, pointsArrayIndex);
                    }
                }

                if (pointFloat_Array.Length != 0)
                {
                    List_PointFloat_Fill.Add(pointFloat_Array);
                }

                if (mustGiveDataPointIndicesOut && 1 < indices_Array.Length)
                {
                    dataPointIndicesByBlocks.Add(indices_Array);
                }
            }

            return List_PointFloat_Fill;
        }


        internal override PointFloat[] PointsToCoords(double xAxisMin, double xAxisMax, Int32 chartWidth, Int32 graphMarginLeft, Int32 graphMarginRight, Int32 sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind, double oldShiftError, out int[] colors)
        {
            // Returns null when there is nothing to convert. The conversion runs under
            // m_lockDataPoints.
            colors = new int[0];
            if (m_axisY == null || m_axisX == null || m_chart == null || m_iActualPointCount == 0)
            {
                return null;
            }
            Int32[] colors_ = colors;
            lock (m_lockDataPoints)
            {
                float fGraphTop;
                float fGraphBottomMinusTop;
                m_axisY.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphBottomMinusTop);

                Double fXFactor = 1.0;
                Double fYFactor = 1.0;
                Double dYMin = m_axisY.m_dMinimum;
                Double dYMax = m_axisY.m_dMaximum;
                Double fGraphLeft = graphMarginLeft;
                Double fGraphLeftMinusRight = chartWidth - (Double)graphMarginRight;
                Double fGraphWidth = chartWidth - (Double)graphMarginLeft - graphMarginRight;
                Double fGraphBottomMinusTopMinus1 = fGraphBottomMinusTop - 1.0;

                if (xAxisMax - xAxisMin != 0)
                {
                    fXFactor = (chartWidth - 1.0 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
                }

                if (dYMax - dYMin != 0)
                {
                    fYFactor = (fGraphBottomMinusTopMinus1) / (dYMax - dYMin);
                }

                // This flag is used only at the end, to decide whether this page's marker resume
                // index is rewound.
                bool drawOverlappingScaleBreakSeriesToFirstPageForPretty = m_axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);


                // On page 0, with any scale breaks and both the active range and drawing settings
                // present, the active range's rectangle and the page-0 factor replace the margin
                // geometry.
                if (sweepPageIndex == 0 && m_axisX.m_listScaleBreaks != null && 0 < m_axisX.m_listScaleBreaks.Count && m_axisX.m_activeAxisRange != null && m_axisX.m_drawingSettings != null)
                {
                    fGraphLeft = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                    fGraphLeftMinusRight = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                    fXFactor = m_axisX.m_drawingSettings.PageSettings0.XFactor;
                    fGraphWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                    xAxisMin = m_axisX.m_activeAxisRange.Minimum;
                    xAxisMax = m_axisX.m_activeAxisRange.Maximum;
                }
                bool xReversed = m_axisX.m_bReversed;
                bool yReversed = m_axisY.m_bReversed;
                // When per-point coloring is on, each point's ColorInt is copied into the colors
                // output.
                bool fInterpolateFromPointsBetweenReservedIndices0or1 = m_eColoringSource != PointColoringTarget.Off;
                int loopCount = 0, positionFixed = 0;
                // With the limit on, all points from the oldest index are converted and this
                // page's marker data is disposed. The stats are reset only when the line is
                // hidden.
                if (m_bPointCountLimitEnabled)
                {
                    loopCount = m_iActualPointCount;
                    positionFixed = m_iIndexOfFirstPointInArray;
                    if (sweepPageIndex == 0)
                    {
                        m_ddPointsList0.DisposeAllAndClear();
                    }
                    else
                    {
                        DrawData.Dispose(m_ddPointsList1);
                    }
                    if (!m_bLineVisible)
                    {
                        m_stat.XMax = Double.MinValue;
                        m_stat.XMin = Double.MaxValue;
                        m_stat.VisibleYMin = Double.MaxValue;
                        m_stat.VisibleYMax = Double.MinValue;
                    }
                }
                else
                {
                    // With the limit off, conversion continues from this page's marker resume
                    // index.
                    if (sweepPageIndex == 0)
                    {
                        loopCount = m_iActualPointCount - m_iPointsLastNonPointCountLimitedUpdateIndex0;
                        positionFixed = m_iPointsLastNonPointCountLimitedUpdateIndex0;
                    }
                    else
                    {
                        loopCount = m_iActualPointCount - m_iPointsLastNonPointCountLimitedUpdateIndex1;
                        positionFixed = m_iPointsLastNonPointCountLimitedUpdateIndex1;
                    }
                }
                // Returns null when there are no new points to convert.
                if (loopCount < 1)
                {
                    return null;
                }

                #region COORDINATE CALCULATION

                // COORDS TO VALUE
                PointFloat[] pointArray = null;

                // The same retry-once-after-collection pattern as the line pass. A second failure
                // is reported and returns null.
                try
                {
                    pointArray = new PointFloat[loopCount];
                    colors_ = new Int32[loopCount];
                }
                catch (OutOfMemoryException)
                {
                    System.GC.Collect();
                    try
                    {
                        pointArray = new PointFloat[loopCount];
                        colors_ = new Int32[loopCount];
                    }
                    catch (OutOfMemoryException e)
                    {
                        if (m_chart.IsValidRef())
                        {
                            m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Unable to convert line points to coordinates.", e.StackTrace, false, e);
                        }
                        return null;
                    }
                }

                bool bYLogarithmic = (m_axisY.m_scaleType == ScaleType.Logarithmic);
                bool bXLogarithmic = (m_axisX.m_scaleType == ScaleType.Logarithmic);
                // The X log limits are computed unconditionally but are used only on a logarithmic
                // X axis.
                double xLogMin = m_axisX.LogClamp(xAxisMin);
                double xLogMax = m_axisX.LogClamp(xAxisMax);
                float xCoordScreenMin = (float)fGraphLeft;
                float xCoordScreenRangeX = (float)fGraphWidth;
                float xCoordScreenMax = (float)fGraphLeftMinusRight;

                // Without data breaking, each input point produces exactly one coordinate, and its
                // color goes into the same slot.
                if (!IsDataBreakingEnabled())
                {
                    // Coordinate maths
                    for (int i = 0; i < loopCount; i++)
                    {
                        int index = (i + positionFixed) % m_iActualPointCount;
                        double dX;
                        double dY;
                        if (m_pointsType == PointsType.Points)
                        {
                            dX = m_aPoints[index].X;
                            dY = m_aPoints[index].Y;
                            if (fInterpolateFromPointsBetweenReservedIndices0or1)
                            {
                                colors_[i] = ((IColorPointInt)m_aPoints[index]).ColorInt;
                            }
                        }
                        else
                        {
                            dX = m_aPointsWithErrors[index].X;
                            dY = m_aPointsWithErrors[index].Y;
                            if (fInterpolateFromPointsBetweenReservedIndices0or1)
                            {
                                colors_[i] = ((IColorPointInt)m_aPointsWithErrors[index]).ColorInt;
                            }
                        }
                        
                        // X-coord
                        float xCoord;
                        // The X mapping matches LinePointsToCoords but uses the screen min, max
                        // and width taken from the possibly overridden geometry.
                        if (bXLogarithmic)
                        {
                            if (xReversed)
                            {
                                xCoord = (float)(xCoordScreenMax - (m_axisX.LogClamp(dX) - xLogMin) * (xCoordScreenRangeX - 1) / (xLogMax - xLogMin));
                            }
                            else
                            {
                                xCoord = (float)(xCoordScreenMin + (m_axisX.LogClamp(dX) - xLogMin) * (xCoordScreenRangeX - 1) / (xLogMax - xLogMin));
                            }
                        }
                        else
                        {
                            if (xReversed)
                            {
                                xCoord = xCoordScreenMax - (float)((dX - xAxisMin) * fXFactor);
                            }
                            else
                            {
                                xCoord = xCoordScreenMin + (float)((dX - xAxisMin) * fXFactor);
                            }
                        }
                        // Y-coord
                        float yCoord;
                        // The Y mapping is the same as in the line pass: bottom-up on a normal
                        // axis and top-down when reversed.
                        if (bYLogarithmic)
                        {
                            if (yReversed)
                            {
                                yCoord = fGraphTop + (float)(((m_axisY.LogClamp(dY) - m_axisY.m_dLogMinimum)) * fGraphBottomMinusTopMinus1 / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            }
                            else
                            {
                                yCoord = fGraphTop + fGraphBottomMinusTop - 1 - (float)(((m_axisY.LogClamp(dY) - m_axisY.m_dLogMinimum)) * fGraphBottomMinusTopMinus1 / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            }
                        }
                        else
                        {
                            if (yReversed)
                            {
                                yCoord = fGraphTop - (float)(((dY - dYMin) * -fYFactor));
                            }
                            else
                            {
                                yCoord = fGraphTop + fGraphBottomMinusTop - 1f - (float)(((dY - dYMin) * fYFactor));
                            }
                        }
                        // Set data
                        pointArray[i].X = xCoord;
                        pointArray[i].Y = yCoord;
                        // The X and visible Y stats grow from the raw values of every converted
                        // point.
                        if (dX < m_stat.XMin)
                        {
                            m_stat.XMin = dX;
                        }
                        if (dX > m_stat.XMax)
                        {
                            m_stat.XMax = dX;
                        }
                        if (dY < m_stat.VisibleYMin)
                        {
                            m_stat.VisibleYMin = dY;
                        }
                        if (dY > m_stat.VisibleYMax)
                        {
                            m_stat.VisibleYMax = dY;
                        }
                    }
                }
                else // Filter out wanted data breaking points
                {
                    // With breaking on, break markers are skipped and actualPoints counts only the
                    // kept points. A color is written at actualPoints before the skip test, so a
                    // skipped point's color is overwritten by the next kept point.
                    int actualPoints = 0;
                    for (int i = 0; i < loopCount; i++)
                    {
                        int index = (i + positionFixed) % m_iActualPointCount;
                        double dX;
                        double dY;
                        if (m_pointsType == PointsType.Points)
                        {
                            dX = m_aPoints[index].X;
                            dY = m_aPoints[index].Y;

                            if (fInterpolateFromPointsBetweenReservedIndices0or1)
                            {
                                colors_[actualPoints] = ((IColorPointInt)m_aPoints[index]).ColorInt;
                            }
                        }
                        else
                        {
                            dX = m_aPointsWithErrors[index].X;
                            dY = m_aPointsWithErrors[index].Y;

                            if (fInterpolateFromPointsBetweenReservedIndices0or1)
                            {
                                colors_[actualPoints] = ((IColorPointInt)m_aPointsWithErrors[index]).ColorInt;
                            }
                        }

                        if (m_dataBreaking.m_bValueIsNaN)
                        {
                            if (ChartTools.IsNaN(dX))
                            {
                                continue;
                            }
                            if (ChartTools.IsNaN(dY)) //GDImagelinechart drawing code doesn't like Single.NaN)
                            {
                                continue;
                            }
                        }
                        else if (dX == m_dataBreaking.m_dValue || dY == m_dataBreaking.m_dValue)
                        {
                            continue;
                        }

                        // X-coord
                        float xCoord;
                        if (bXLogarithmic)
                        {
                            if (xReversed)
                            {
                                xCoord = (float)(xCoordScreenMax - (m_axisX.LogClamp(dX) - xLogMin) * (xCoordScreenRangeX - 1f) / (xLogMax - xLogMin));
                            }
                            else
                            {
                                xCoord = (float)(xCoordScreenMin + (m_axisX.LogClamp(dX) - xLogMin) * (xCoordScreenRangeX - 1f) / (xLogMax - xLogMin));
                            }
                        }
                        else
                        {
                            if (xReversed)
                            {
                                xCoord = xCoordScreenMax - (float)((dX - xAxisMin) * fXFactor);
                            }
                            else
                            {
                                xCoord = xCoordScreenMin + (float)((dX - xAxisMin) * fXFactor);
                            }
                        }
                        // Y-coord
                        float yCoord;
                        if (bYLogarithmic)
                        {
                            if (yReversed)
                            {
                                yCoord = fGraphTop + (float)(((m_axisY.LogClamp(dY) - m_axisY.m_dLogMinimum)) * fGraphBottomMinusTopMinus1 / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            }
                            else
                            {
                                yCoord = fGraphTop + fGraphBottomMinusTop - 1f - (float)(((m_axisY.LogClamp(dY) - m_axisY.m_dLogMinimum)) * fGraphBottomMinusTopMinus1 / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                            }
                        }
                        else
                        {
                            if (yReversed)
                            {
                                yCoord = fGraphTop - (float)(((dY - dYMin) * -fYFactor));
                            }
                            else
                            {
                                yCoord = fGraphTop + fGraphBottomMinusTop - 1f - (float)(((dY - dYMin) * fYFactor));
                            }
                        }
                        // Set data
                        pointArray[actualPoints].X = xCoord;
                        pointArray[actualPoints++].Y = yCoord;
                        if (dX < m_stat.XMin)
                        {
                            m_stat.XMin = dX;
                        }
                        if (dX > m_stat.XMax)
                        {
                            m_stat.XMax = dX;
                        }
                        if (dY < m_stat.VisibleYMin)
                        {
                            m_stat.VisibleYMin = dY;
                        }
                        if (dY > m_stat.VisibleYMax)
                        {
                            m_stat.VisibleYMax = dY;
                        }
                    }
                    // The arrays are cut to the number of kept points so the colors stay aligned
                    // with the coordinates.
                    if (pointArray.Length != actualPoints)
                    {
                        Array.Resize(ref pointArray, actualPoints);
                        Array.Resize(ref colors_, actualPoints);
                    }
                }

                #endregion COORDINATE CALCULATION


                #region RUNTIME ONLY DATA

                if (m_iActualPointCount > 0)
                {
                    m_stat.StatDataValid = true;
                }
                else
                {
                    m_stat.StatDataValid = false;
                }
                // Skipped break markers are included in the loopCount added to VisiblePointCount.
                m_stat.VisiblePointCount += loopCount;
                m_stat.PointCount = m_iActualPointCount;
                // Unless overlapping scale breaks were found for this page, the page's marker
                // resume index is set to 0, so the next pass converts every point again.
                if (!drawOverlappingScaleBreakSeriesToFirstPageForPretty)
                {
                    if (sweepPageIndex == 0)
                    {
                        m_iPointsLastNonPointCountLimitedUpdateIndex0 = 0;
                    }
                    else
                    {
                        m_iPointsLastNonPointCountLimitedUpdateIndex1 = 0;
                    }
                }

                #endregion RUNTIME ONLY DATA
                colors = colors_;
                return pointArray;
            } // Lock end
        }

        internal virtual SeriesErrorPoint[] PointsToErrorCoords(double xAxisMin, double xAxisMax, Int32 chartWidth, Int32 graphMarginLeft, Int32 graphMarginRight, Int32 sweepPageIndex, double firstValueToDraw, int seekStartPointsRewind)
        {
            // Returns null without axes or chart, or when the series is empty.
            if (m_axisY == null || m_axisX == null || m_chart == null)
            {
                return null;
            }
            if (m_iActualPointCount == 0)
            {
                return null;
            }
            float fGraphTop;
            float fGraphBottomMinusTop;
            m_axisY.GetGraphSegmentTopAndHeight(out fGraphTop, out fGraphBottomMinusTop);
            

            Double fXFactor = 1.0;
            Double fYFactor = 1.0;
            Double dYMin = m_axisY.m_dMinimum;
            Double dYMax = m_axisY.m_dMaximum;
            Double fGraphRight = chartWidth - (Double)graphMarginRight; // graphLeft is always left margin
            Double fGraphLeft = graphMarginLeft;
            Double fGraphWidth = chartWidth - fGraphLeft - graphMarginRight;

            // The X and Y factors are computed as in the other conversions, keeping 1 for a zero
            // range.
            if (xAxisMax - xAxisMin != 0)
            {
                fXFactor = (chartWidth - 1.0 - graphMarginLeft - graphMarginRight) / (xAxisMax - xAxisMin);
            }
            if (dYMax - dYMin != 0)
            {
                fYFactor = (fGraphBottomMinusTop - 1f) / (dYMax - dYMin);
            }

            bool drawOverlappingScaleBreakSeriesToFirstPageForPretty = m_axisX.HasOverlappingEnabledScaleBreaks(sweepPageIndex);

            // On page 0 with scale breaks and an active range, the active rectangle and the page-0
            // factor replace the margin geometry.
            if (sweepPageIndex == 0 && m_axisX.m_listScaleBreaks != null && 0 < m_axisX.m_listScaleBreaks.Count && m_axisX.m_activeAxisRange != null && m_axisX.m_drawingSettings != null)
            {
                fGraphLeft = m_axisX.m_activeAxisRange.DrawRectangle.Left;
                fGraphRight = m_axisX.m_activeAxisRange.DrawRectangle.Right;
                fXFactor = m_axisX.m_drawingSettings.PageSettings0.XFactor;
                fGraphWidth = m_axisX.m_activeAxisRange.DrawRectangle.Width;
                xAxisMin = m_axisX.m_activeAxisRange.Minimum;
                xAxisMax = m_axisX.m_activeAxisRange.Maximum;
            }

            bool xReversed = m_axisX.m_bReversed;
            bool yReversed = m_axisY.m_bReversed;

            int loopCount = 0, positionFixed = 0;
            // With the limit on, all points from the oldest index are converted and both the X and
            // Y error-bar lists for this page are disposed and cleared. The stats are reset only
            // when the line is hidden.
            if (m_bPointCountLimitEnabled)
            {
                loopCount = m_iActualPointCount;
                positionFixed = m_iIndexOfFirstPointInArray;
                if (sweepPageIndex == 0)
                {
                    m_ddErrorBarsX0.DisposeAllAndClear();
                    m_ddErrorBarsY0.DisposeAllAndClear();
                }
                else
                {
                    m_ddErrorBarsX1.DisposeAllAndClear();
                    m_ddErrorBarsY1.DisposeAllAndClear();
                }
                if (!m_bLineVisible)
                {
                    m_stat.XMax = Double.MinValue;
                    m_stat.XMin = Double.MaxValue;
                    m_stat.VisibleYMin = Double.MaxValue;
                    m_stat.VisibleYMax = Double.MinValue;
                }
            }
            else
            {
                // With the limit off, conversion continues from this page's error-bar resume
                // index.
                if (sweepPageIndex == 0)
                {
                    loopCount = m_iActualPointCount - m_iEBLastNonPointCountLimitedUpdateIndex0;
                    positionFixed = m_iEBLastNonPointCountLimitedUpdateIndex0;
                }
                else
                {
                    loopCount = m_iActualPointCount - m_iEBLastNonPointCountLimitedUpdateIndex1;
                    positionFixed = m_iEBLastNonPointCountLimitedUpdateIndex1;
                }
            }

            #region COORDINATE CALCULATION

            // COORDS TO VALUE
            SeriesErrorPoint[] sepArray = null;

            // A single allocation is retried once after a full collection. A second failure is
            // reported and returns null.
            try
            {
                sepArray = new SeriesErrorPoint[loopCount];
            }
            catch (OutOfMemoryException)
            {
                System.GC.Collect();
                try
                {
                    sepArray = new SeriesErrorPoint[loopCount];
                }
                catch (OutOfMemoryException e)
                {
                    if (m_chart.IsValidRef())
                    {
                        m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Unable to convert line points to coordinates.", e.StackTrace, false, e);
                    }
                    return null;
                }
            }

            int indexer = 0, index = 0;
            Double tempX = 0;
            float tempXCoord = 0;
            Double tempPointsArrayY = 0;
            float tempYCoord = 0;
            bool bYLogarithmic = (m_axisY.m_scaleType == ScaleType.Logarithmic);
            bool bXLogarithmic = (m_axisX.m_scaleType == ScaleType.Logarithmic);
            Double dLogBase = m_axisX.m_dLogBase;
            Double dLogRangeMin = m_axisX.LogClamp(xAxisMin);
            Double dLogRangeMax = m_axisX.LogClamp(xAxisMax);
            Double fYGraphArea = fGraphBottomMinusTop - 1.0;

            // Each output holds the point's screen position plus its four error lengths as pixel
            // offsets. Values are read from m_aPointsWithErrors whatever PointsType is.
            for (int i = 0; i < loopCount; i++)
            {
                sepArray[indexer] = new SeriesErrorPoint();

                index = (i + positionFixed) % m_iActualPointCount;
                tempX = m_aPointsWithErrors[index].X;
                // On a logarithmic X axis, the offsets are differences between the screen X of the
                // point and the screen X of X minus or plus the error, because log spacing is
                // uneven.
                if (bXLogarithmic)
                {
                    if (xReversed)
                    {
                        tempXCoord = (float)(fGraphRight - (m_axisX.LogClamp(tempX) - dLogRangeMin) * (fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                        sepArray[indexer].ErrorXMinus = tempXCoord - (float)(fGraphRight - (m_axisX.LogClamp(tempX - m_aPointsWithErrors[index].ErrorXMinus) - dLogRangeMin) * (fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                        sepArray[indexer].ErrorXPlus = (float)(fGraphRight - (m_axisX.LogClamp(tempX + m_aPointsWithErrors[index].ErrorXPlus) - dLogRangeMin) * (fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin)) - tempXCoord;
                    }
                    else
                    {
                        tempXCoord = (float)(fGraphLeft + (m_axisX.LogClamp(tempX) - dLogRangeMin) * (fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                        sepArray[indexer].ErrorXMinus = tempXCoord - (float)(fGraphLeft + (m_axisX.LogClamp(tempX - m_aPointsWithErrors[index].ErrorXMinus) - dLogRangeMin) * (fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin));
                        sepArray[indexer].ErrorXPlus = (float)(fGraphLeft + (m_axisX.LogClamp(tempX + m_aPointsWithErrors[index].ErrorXPlus) - dLogRangeMin) * (fGraphWidth - 1) / (dLogRangeMax - dLogRangeMin)) - tempXCoord;
                    }
                }
                else
                {
                    // On a linear X axis, each offset is the error times fXFactor, negated for a
                    // reversed axis. An error of 2 at 5 pixels per unit gives 10, or -10 when
                    // reversed.
                    if (xReversed)
                    {
                        tempXCoord = (float)(fGraphRight - (tempX - xAxisMin) * fXFactor);
                        sepArray[indexer].ErrorXMinus = (float)(((Double)m_aPointsWithErrors[index].ErrorXMinus) * -fXFactor);
                        sepArray[indexer].ErrorXPlus = (float)(((Double)m_aPointsWithErrors[index].ErrorXPlus) * -fXFactor);
                    }
                    else
                    {
                        tempXCoord = (float)(fGraphLeft + (tempX - xAxisMin) * fXFactor);
                        sepArray[indexer].ErrorXMinus = (float)(m_aPointsWithErrors[index].ErrorXMinus * fXFactor);
                        sepArray[indexer].ErrorXPlus = (float)(m_aPointsWithErrors[index].ErrorXPlus * fXFactor);
                    }
                }
                tempPointsArrayY = m_aPointsWithErrors[index].Y;
                // On a logarithmic Y axis, the offsets are differences between mapped positions.
                // They are ordered so that both come out positive on a non-reversed axis.
                if (bYLogarithmic)
                {
                    if (yReversed)
                    {
                        tempYCoord = fGraphTop + (float)(((m_axisY.LogClamp(tempPointsArrayY) - m_axisY.m_dLogMinimum)) * fYGraphArea / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        sepArray[indexer].ErrorYMinus = fGraphTop + (float)(((m_axisY.LogClamp(tempPointsArrayY - m_aPointsWithErrors[index].ErrorYMinus) - m_axisY.m_dLogMinimum)) * fYGraphArea / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)) - tempYCoord;
                        sepArray[indexer].ErrorYPlus = tempYCoord - (fGraphTop + (float)(((m_axisY.LogClamp(tempPointsArrayY + m_aPointsWithErrors[index].ErrorYPlus) - m_axisY.m_dLogMinimum)) * fYGraphArea / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)));
                    }
                    else
                    {
                        tempYCoord = fGraphTop + fGraphBottomMinusTop - 1 - (float)(((m_axisY.LogClamp(tempPointsArrayY) - m_axisY.m_dLogMinimum)) * fYGraphArea / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum));
                        sepArray[indexer].ErrorYMinus = fGraphTop + fGraphBottomMinusTop - 1 - (float)(((m_axisY.LogClamp(tempPointsArrayY - m_aPointsWithErrors[index].ErrorYMinus) - m_axisY.m_dLogMinimum)) * fYGraphArea / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)) - tempYCoord;
                        sepArray[indexer].ErrorYPlus = tempYCoord - (fGraphTop + fGraphBottomMinusTop - 1 - (float)(((m_axisY.LogClamp(tempPointsArrayY + m_aPointsWithErrors[index].ErrorYPlus) - m_axisY.m_dLogMinimum)) * fYGraphArea / (m_axisY.m_dLogMaximum - m_axisY.m_dLogMinimum)));
                    }
                }
                else
                {
                    // On a linear Y axis, the offsets are the errors scaled by fYFactor, negated
                    // when the axis is reversed.
                    if (yReversed)
                    {
                        tempYCoord = fGraphTop - (float)(((tempPointsArrayY - dYMin) * -fYFactor));
                        sepArray[indexer].ErrorYMinus = m_aPointsWithErrors[index].ErrorYMinus * -fYFactor;
                        sepArray[indexer].ErrorYPlus = m_aPointsWithErrors[index].ErrorYPlus * -fYFactor;
                    }
                    else
                    {
                        tempYCoord = fGraphTop + fGraphBottomMinusTop - 1 - (float)(((tempPointsArrayY - dYMin) * fYFactor));
                        sepArray[indexer].ErrorYMinus = m_aPointsWithErrors[index].ErrorYMinus * fYFactor;
                        sepArray[indexer].ErrorYPlus = m_aPointsWithErrors[index].ErrorYPlus * fYFactor;
                    }
                }
                sepArray[indexer].X = tempXCoord;
                sepArray[indexer++].Y = tempYCoord;

                // The stats grow from the raw X and Y only; the error extents are not included.
                if (tempX < m_stat.XMin)
                {
                    m_stat.XMin = tempX;
                }
                if (tempX > m_stat.XMax)
                {
                    m_stat.XMax = tempX;
                }
                if (tempPointsArrayY < m_stat.VisibleYMin)
                {
                    m_stat.VisibleYMin = tempPointsArrayY;
                }
                if (tempPointsArrayY > m_stat.VisibleYMax)
                {
                    m_stat.VisibleYMax = tempPointsArrayY;
                }
            }

            #endregion COORDINATE CALCULATION

            #region RUNTIME ONLY DATA

            if (m_iActualPointCount > 0)
            {
                m_stat.StatDataValid = true;
            }
            else
            {
                m_stat.StatDataValid = false;
            }
            m_stat.VisiblePointCount += loopCount;
            m_stat.PointCount = m_iActualPointCount;
            // The page's error-bar index is set to the full count after every pass, including when
            // the limit is on and the index is not read.
            if (sweepPageIndex == 0)
            {
                m_iEBLastNonPointCountLimitedUpdateIndex0 = m_iActualPointCount;
            }
            else
            {
                m_iEBLastNonPointCountLimitedUpdateIndex1 = m_iActualPointCount;
            }

            #endregion RUNTIME ONLY DATA

            return sepArray;
        }

        #endregion Coord to value methods

        #region Source data min&max methods

        internal override PointDouble2D GetSeriesDataPointFromIndex(int index)
        {
            // The index is a storage index with no circular offset. A null collection or an
            // out-of-range index falls back to the base implementation. The point's Tag is carried
            // along.
            if (m_pointsType == PointsType.Points)
            {
                if (m_aPoints != null && 0 <= index && index < m_aPoints.Length)
                {
                    return new PointDouble2D(m_aPoints[index].X, m_aPoints[index].Y, m_aPoints[index].Tag);
                }
            }
            else
            {
                if (m_aPointsWithErrors != null && 0 <= index && index < m_aPointsWithErrors.Length)
                {
                    return new PointDouble2D(m_aPointsWithErrors[index].X, m_aPointsWithErrors[index].Y, m_aPointsWithErrors[index].Tag);
                }
            }
            return base.GetSeriesDataPointFromIndex(index);
        }
        #endregion Source data min&max methods

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Non-serialized lists come back null after deserialization because field initializers
            // do not run then, so they are recreated here before any draw uses them.
            m_ddErrorBarsX0 = new List<DrawData>();
            m_ddErrorBarsX1 = new List<DrawData>();
            m_ddErrorBarsY0 = new List<DrawData>();
            m_ddErrorBarsY1 = new List<DrawData>();
        }
        /// <summary>
        /// Returns minimum and maximum y values from series data with the given xRange.
        /// </summary>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        /// <param name="xRangeMin"></param>
        /// <param name="xRangeMax"></param>
        /// <param name="ignoreZeros"></param>
        /// <returns>False, if failed</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            // Only points whose X lies in the inclusive range count. With ignoreZeros, a Y of
            // exactly 0 is skipped. When nothing qualifies, the outputs stay at Double.MaxValue
            // and Double.MinValue while true is still returned, so yMin > yMax signals an empty
            // result.
            double minimum = Double.MaxValue;
            double maximum = Double.MinValue;
            double tempValue;
            double tempX;
            if (m_pointsType == PointsType.Points)
            {
                // A null active collection returns false with the extreme values in both outputs.
                if (this.m_aPoints == null)
                {
                    yMin = minimum;
                    yMax = maximum;
                    return false;
                }

                // Scans storage order from index 0 up to the live count.
                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    tempX = m_aPoints[i].X;
                    if (xRangeMin <= tempX && tempX <= xRangeMax)
                    {
                        tempValue = m_aPoints[i].Y;
                        if (!ignoreZeros || tempValue != 0)
                        {
                            if (tempValue > maximum)
                            {
                                maximum = tempValue;
                            }
                            if (tempValue < minimum)
                            {
                                minimum = tempValue;
                            }
                        }
                    }
                }
            }
            else if (m_pointsType == PointsType.ErrorPoints)
            {
                if (this.m_aPointsWithErrors == null)
                {
                    yMin = minimum;
                    yMax = maximum;
                    return false;
                }

                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    tempX = m_aPointsWithErrors[i].X;
                    if (xRangeMin <= tempX && tempX <= xRangeMax)
                    {
                        tempValue = m_aPointsWithErrors[i].Y;
                        if (!ignoreZeros || tempValue != 0)
                        {
                            if (tempValue > maximum)
                            {
                                maximum = tempValue;
                            }
                            if (tempValue < minimum)
                            {
                                minimum = tempValue;
                            }
                        }
                    }
                }
            }
            yMin = minimum;
            yMax = maximum;
            return true;
        }
        /// <summary>
        /// Returns minimum and maximum Y values from series data with the given xRange.
        /// </summary>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        /// <param name="xRangeMin"></param>
        /// <param name="xRangeMax"></param>
        /// <param name="dIgnoreValue"></param>
        /// <returns>False, if failed</returns>
        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            // Same scan as GetMinMaxFromXRange, but Y values equal to dIgnoreValue are skipped. A
            // NaN ignore value never matches, since NaN compares unequal to everything.
            double minimum = Double.MaxValue;
            double maximum = Double.MinValue;
            double tempValue;
            double tempX;
            if (m_pointsType == PointsType.Points)
            {
                if (this.m_aPoints == null)
                {
                    yMin = minimum;
                    yMax = maximum;
                    return false;
                }

                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    tempX = m_aPoints[i].X; 
                    if (xRangeMin <= tempX && tempX <= xRangeMax)
                    {
                        tempValue = m_aPoints[i].Y;
                        if (tempValue != dIgnoreValue)
                        {
                            if (tempValue > maximum)
                            {
                                maximum = tempValue;
                            }
                            if (tempValue < minimum)
                            {
                                minimum = tempValue;
                            }
                        }
                    }
                }
            }
            else if (m_pointsType == PointsType.ErrorPoints)
            {
                if (this.m_aPointsWithErrors == null)
                {
                    yMin = minimum;
                    yMax = maximum;
                    return false;
                }

                for (int i = 0; i < m_iActualPointCount; i++)
                {
                    tempX = m_aPointsWithErrors[i].X;
                    if (xRangeMin <= tempX && tempX <= xRangeMax)
                    {
                        tempValue = m_aPointsWithErrors[i].Y;
                        if (tempValue != dIgnoreValue)
                        {
                            if (tempValue > maximum)
                            {
                                maximum = tempValue;
                            }
                            if (tempValue < minimum)
                            {
                                minimum = tempValue;
                            }
                        }
                    }
                }
            }
            yMin = minimum;
            yMax = maximum;
            return true;
        }

        #region data cursor

        /// <summary>
        /// Returns nearest data point. 
        /// !! Meant to be called from Main UI thread, if the Chart is realtime this is not guaranteed to return correct data so do not use in realtime
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="screenCoordinates"></param>
        /// <returns></returns>
        internal override PointDouble2D GetNearestDataPoint(Int32 x, Int32 y, out PointFloat screenCoordinates)
        {
            // Checks every point by storage index and returns the one nearest in screen space. If
            // no point qualifies, NaN values and a NaN position are returned.
            PointFloat pos = new PointFloat(x, y);

            float distance = Single.MaxValue;
            PointFloat closestScreenPos = new PointFloat(Single.NaN, Single.NaN);
            PointDouble2D closestValue = new PointDouble2D(Double.NaN, Double.NaN, null);

            int pointCount = m_iActualPointCount;

            PointFloat p = new PointFloat();
            double currentY;
            bool xIsReversed = m_axisX.m_bReversed;
            double miny = m_axisY.m_dMinimum;
            double maxY = m_axisY.m_dMaximum;
            for (Int32 i = 0; i < pointCount; i++) //points may be spread in several data input pages, loop them all
            {
                var mpoint = GetSeriesDataPointFromIndex(i);
                currentY = mpoint.m_Y;
                // When limited to the stack segment, points outside the Y axis range are not
                // candidates.
                if (m_bLimitYToStackSegment)
                {
                    if (currentY < miny || maxY < currentY) //clip paint to stack region
                    {
                        continue;
                    }
                }
                // X gets a half-pixel offset, reduced by one pixel when reversed. Y is rounded to
                // the nearest pixel with floor(y + 0.5), and a NaN X skips the point.
                p.X = xIsReversed ? m_axisX.ValueToCoordNonDPI(mpoint.m_X) + 0.5f - 1f : m_axisX.ValueToCoordNonDPI(mpoint.m_X) + 0.5f;
                if (Single.IsNaN(p.X))
                {
                    continue; //skip, badly behaving data
                }
                p.Y = (Single)Math.Floor(m_axisY.ValueToCoordNonDPI(currentY) + 0.5f);
                float dist = MathRoutines.RelativeDistanceOfPoints(p, pos);
                // Only a strictly smaller distance replaces the current best, so on ties the
                // earlier point wins.
                if (dist < distance)
                {
                    distance = dist;
                    closestScreenPos = p;
                    closestValue = mpoint;
                }
            } // for i
            screenCoordinates = closestScreenPos;
            return closestValue;
        }

        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat refPos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
        {
            // Disabled tracking, a hidden series or no points return NaN values and a NaN
            // position.
            closestDistance = Single.MaxValue;
            if (!m_bEnableCursorTracking || !m_bVisible || m_iActualPointCount < 1)
            {
                screenCoordinates = new PointFloat(Single.NaN, Single.NaN);
                return new PointDouble2D(Double.NaN, Double.NaN, null);
            }

            // Snapping or a hidden line uses the point search. Otherwise the nearest position
            // along line segments is searched within the axis range under the reference position.
            if (cursor.m_bSnapToNearestDataPoint || !m_bLineVisible)
            {
                PointFloat foundLocation;
                var point = GetNearestDataPoint((int)refPos.X, (int)refPos.Y, out foundLocation);
                screenCoordinates = foundLocation;
                return point;
            }

            int pageIndex = m_axisX.GetSweepPageIndexFromCoordinate(refPos.X);
            var axisRange = m_axisX.GetAxisRangeOnPoint((int)refPos.X, (int)refPos.Y, pageIndex);
            // With no axis range under the reference position, there is nothing to measure
            // against, so NaN is returned.
            if (axisRange == null)
            {
                screenCoordinates = new PointFloat(Single.NaN, Single.NaN);
                return new PointDouble2D(Double.NaN, Double.NaN, null);
            }
            // x0 and y0 hold the segment start. They advance to the end point at the end of every
            // iteration, including the skipped ones.
            var point0 = GetSeriesDataPointFromIndex(0);
            double x0 = point0.m_X;
            double y0 = point0.m_Y;

            float fClosestDistance = Single.MaxValue;
            PointFloat screenPosClosest = new PointFloat(Single.NaN, Single.NaN);
            PointDouble2D closestValue = new PointDouble2D(Double.NaN, Double.NaN, null);

            // Local helper that converts a value pair to screen coordinates within the found axis
            // range and keeps it when it is strictly closer. It updates the value but not the data
            // cursor index.
            void UpdateClosestDistance_(double dX_, double dY_)
            {
                float dx = m_axisX.ValueToCoordNonDPI(dX_, false, axisRange);
                float dy = m_axisY.ValueToCoordNonDPI(dY_);
                PointFloat posLine = new PointFloat(dx, dy);
                float dist = MathRoutines.RelativeDistanceOfPoints(refPos, posLine);
                if (dist < fClosestDistance)
                {
                    fClosestDistance = dist;
                    screenPosClosest = posLine;

                    closestValue.m_X = dX_;
                    closestValue.m_Y = dY_;
                }
            }

            double dMiny = m_axisY.m_dMinimum;
            double dMaxY = m_axisY.m_dMaximum;

            // Breaking counts as active only with a non-null, enabled setting. The break value is
            // ignored when breaking is off.
            bool dataBreaking = this.m_dataBreaking != null && this.m_dataBreaking.m_bEnabled;
            bool breakAtNaN = dataBreaking && this.m_dataBreaking.m_bValueIsNaN;
            double breakValue = dataBreaking ? this.m_dataBreaking.m_dValue : 0;

            // Walks each segment from point i - 1 to point i.
            for (int i = 1; i < this.m_iActualPointCount; i++)
            {
                var point = GetSeriesDataPointFromIndex(i);
                double x1 = point.m_X;
                double y1 = point.m_Y;
                if (m_bLimitYToStackSegment)
                {
                    // A segment lying wholly below or wholly above the Y range is skipped when
                    // limited to the stack segment.
                    if ((y0 < dMiny && y1 < dMiny) || (dMaxY < y0 && dMaxY < y1)) //clip to stack page
                    {
                        x0 = x1;
                        y0 = y1;
                        continue; //skip, no need to paint
                    }
                }
                // A segment touching a break marker is not tested as a line. Only its valid end is
                // tested as a single point, so a point next to a break can still be selected.
                if (dataBreaking)
                {
                    if (breakAtNaN)
                    {
                        if (Double.IsNaN(x0) || Double.IsNaN(y0))
                        {
                            if (!Double.IsNaN(x1) && !Double.IsNaN(y1))
                            {
                                UpdateClosestDistance_(x1, y1);
                            }

                            x0 = x1;
                            y0 = y1;
                            continue;
                        }
                        else if (Double.IsNaN(x1) || Double.IsNaN(y1))
                        {
                            if (!Double.IsNaN(x0) && !Double.IsNaN(y0))
                            {
                                UpdateClosestDistance_(x0, y0);
                            }
                            x0 = x1;
                            y0 = y1;
                            continue;
                        }
                    }
                    else if (x0 == breakValue || y0 == breakValue)
                    {
                        if (x1 != breakValue && y1 != breakValue)
                        {
                            UpdateClosestDistance_(x1, y1);
                        }
                        x0 = x1;
                        y0 = y1;
                        continue;
                    }
                    else if (x1 == breakValue || y1 == breakValue)
                    {
                        if (!Double.IsNaN(x0) && !Double.IsNaN(y0))
                        {
                            UpdateClosestDistance_(x0, y0);
                        }
                        x0 = x1;
                        y0 = y1;
                        continue;
                    }
                }

                // The distance is saved before UpdateClosestDistance, which works in rendering
                // types through ref arguments. It is restored if this segment did not come closer.
                float fClosestDistance_ = fClosestDistance;

                bool bCrossedXRangeBreak;
                var screenPosClosestRD = screenPosClosest.ToRenderingType(); UpdateClosestDistance(refPos.ToRenderingType(), ref fClosestDistance, ref screenPosClosestRD, ref closestValue, x0, y0, x1, y1, axisRange, m_bLimitYToStackSegment, out bCrossedXRangeBreak); screenPosClosest = screenPosClosestRD.ToChartType();

                // When this segment came closer, both branches record its start index i - 1 as the
                // data cursor index.
                if (fClosestDistance < fClosestDistance_)
                {
                    if (closestValue.m_X == x0 && closestValue.m_Y == y0)
                    {
                        m_iIndexToClosestDataPointForDataCursor = i - 1;
                    }
                    else
                    {
                        m_iIndexToClosestDataPointForDataCursor = i - 1; // closestValue has changed because PointCountLimit, manual inspection on data needed
                    }
                }
                else
                {
                    fClosestDistance = fClosestDistance_; //reset back
                }

                x0 = x1;
                y0 = y1;
            }//for i

            screenCoordinates = screenPosClosest;
            return closestValue;
        }

        #endregion

        #endregion

        #region static handler for changed dependency properties

        /// <summary>
        /// Handles the change of dependency property SeriesPoints
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The same instance assigned again is invalidated only when its count equals
            // m_iPreviousCount and callbacks are not suppressed. In any other same-instance case,
            // nothing happens.
            var s = d as FreeformPointLineSeries;
            SeriesPointCollection oldValue = e.OldValue as SeriesPointCollection;
            SeriesPointCollection newValue = e.NewValue as SeriesPointCollection;
            bool bNoChange = newValue == oldValue;

            if (bNoChange)
            {
                if (newValue.m_iPreviousCount == newValue.Count && !newValue.m_bIgnoreChangedCallback)
                {
                    s.InvalidateChart();
                    return;
                }
            }
            else
            {
                // A new collection: the old one is detached by clearing its weak owner and
                // unsubscribing, and the new one is attached. SetPoints then resets the counts and
                // stats before the chart is invalidated.
                if (oldValue != null)
                {
                    oldValue.m_ownerWeakReference.Target = null;
                    oldValue.UnsubscribeFromCollectionChanged();
                }
                if (newValue != null)
                {
                    newValue.m_ownerWeakReference.Target = s;
                    newValue.SubscribeToCollectionChanged();
                }
                s.SetPoints(newValue);
                s.InvalidateChart();
            }
        }

        /// <summary>
        /// Handles the change of dependency property SeriesPointsWithErrors
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void PointsWithErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Mirror of PointsChanged for the error collection, ending in SetPointsWithErrors.
            var s = d as FreeformPointLineSeries;
            SeriesErrorPointCollection oldValue = e.OldValue as SeriesErrorPointCollection;
            SeriesErrorPointCollection newValue = e.NewValue as SeriesErrorPointCollection;
            bool bNoChange = newValue == oldValue;
            if (bNoChange)
            {
                if (newValue.m_iPreviousCount == newValue.Count && !newValue.m_bIgnoreChangedCallback)
                {
                    s.InvalidateChart();
                    return;
                }
            }
            else
            {
                // The old error collection stops reporting to this series before the new one is
                // subscribed.
                if (oldValue != null)
                {
                    oldValue.m_ownerWeakReference.Target = null;
                    oldValue.UnsubscribeFromCollectionChanged();
                }
                if (newValue != null)
                {
                    newValue.m_ownerWeakReference.Target = s;
                    newValue.SubscribeToCollectionChanged();
                }
                s.SetPointsWithErrors(newValue);
                s.InvalidateChart();


            }
        }

        /// <summary>
        /// Handles the change of dependency property PointsType
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void PointsTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Changing the type swaps the live count to that collection's remembered count, then
            // redraws.
            var s = (FreeformPointLineSeries)d;
            PointsType newValue = (PointsType)e.NewValue;
            s.SetPointsType(newValue);
            s.InvalidateChart();
        }


        /// <summary>
        /// Handles the change of dependency property SeriesErrorBars
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void ErrorBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as FreeformPointLineSeries;
            ErrorBarSettings errorBarsValue = e.NewValue as ErrorBarSettings;
            // The same instance as the one already stored returns early. This keeps the settings
            // created in Construct from being disposed when they are pushed into the property.
            if (s.m_errorBarSettings == errorBarsValue)
            {
                return;
            }
            s.SetErrorBars(errorBarsValue);
            s.InvalidateChart();
        }

        /// <summary>
        /// Handles the change of dependency property PointCountLimitEnabled
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void PointCountLimitEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only the flag changes here. The circular start index is not rewound when the limit
            // is toggled.
            var s = (FreeformPointLineSeries)d;
            s.SetPointCountLimitEnabled((bool)e.NewValue);
            s.InvalidateChart();
        }

        /// <summary>
        /// Handles the change of dependency property PointCountLimit
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void PointCountLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The value has already been coerced to at least 1 when this callback runs.
            var s = (FreeformPointLineSeries)d;
            var newValue = (int)e.NewValue;
            s.SetPointCountLimit(newValue);
            s.InvalidateChart();
        }

        /// <summary>
        /// Handles the change of the dependency property IndividualPointColoring
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        internal static void IndividualPointColoringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var that = (FreeformPointLineSeries)d;
            var newValue = (PointColoringTarget)e.NewValue;
            // Returns early when the value is unchanged. Otherwise the cached field is updated and
            // the chart is invalidated as a user change.
            if (that.m_eColoringSource == newValue)
            {
                return;
            }
            that.m_eColoringSource = newValue;
            that.InvalidateChart(ChangeTypes.PropertyChangedByUser, null);
        }

        internal static object CoercePointCountLimit(DependencyObject d, object value)
        {
            // Values below 1 become 1, so 0 and -5 both give 1, and larger values pass through
            // unchanged.
            var count = (int)value;
            if (count < 1)
            {
                count = 1;
            }
            return count;
        }

        #endregion

        #region dependency properties and events

        /// <summary>
        /// Defines the value for dependency property PointsProperty
        /// <seealso cref="Points"/>
        /// </summary>   
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points",
        typeof(SeriesPointCollection), //property type
        typeof(FreeformPointLineSeries), //owner type
        new PropertyMetadata(null, PointsChanged));

        /// <summary>
        /// Defines the value for dependency property PointsWithErrorsProperty
        /// <seealso cref="PointsWithErrors"/>
        /// </summary>   
        public static readonly DependencyProperty PointsWithErrorsProperty = DependencyProperty.Register("PointsWithErrors",
        typeof(SeriesErrorPointCollection), //property type
        typeof(FreeformPointLineSeries), //owner type
        new PropertyMetadata(null, PointsWithErrorsChanged));

        /// <summary>
        /// Defines the value for dependency property <see cref="PointsType"/>.
        /// </summary>
        public static readonly DependencyProperty PointsTypeProperty = DependencyProperty.Register(
            "PointsType",
            typeof(PointsType), // property type
            typeof(FreeformPointLineSeries), // owner type
            new PropertyMetadata( PointsType.Points, 
                new PropertyChangedCallback(PointsTypeChanged)
            )
        );


        /// <summary>
        /// Defines the value for dependency property ErrorBarsProperty
        /// <seealso cref="ErrorBars"/>
        /// </summary>   
        public static readonly DependencyProperty ErrorBarsProperty = DependencyProperty.Register("ErrorBars",
        typeof(ErrorBarSettings),
        typeof(FreeformPointLineSeries),
        new PropertyMetadata(null, ErrorBarsChanged));

        /// <summary>
        /// Defines the value for dependency property PointCountLimitEnabled
        /// <seealso cref="PointCountLimitEnabled"/>
        /// </summary>   
        public static readonly DependencyProperty PointCountLimitEnabledProperty = DependencyProperty.Register("PointCountLimitEnabled",
        typeof(Boolean),
        typeof(FreeformPointLineSeries),
        new PropertyMetadata(false, PointCountLimitEnabledChanged));

        /// <summary>
        /// Defines the value for dependency property PointCountLimit
        /// <seealso cref="PointCountLimit"/>
        /// </summary>   
        public static readonly DependencyProperty PointCountLimitProperty = RegisterDependencyProperty<Int32, FreeformPointLineSeries>("PointCountLimit",
        100,
        PointCountLimitChanged,
        CoercePointCountLimit,
        null);


        /// <summary>
        /// Defines value for dependency property OldestPointIndexProperty
        /// <seealso cref="OldestPointIndex"/>
        /// </summary>   
        public static readonly DependencyProperty OldestPointIndexProperty = DependencyProperty.Register("OldestPointIndex",
        typeof(Int32),
        typeof(FreeformPointLineSeries),
        new PropertyMetadata(0, ReadOnlyChanged));

        /// <summary>
        /// This property controls individual data point coloring.
        /// </summary>
        public static readonly DependencyProperty IndividualPointColoringProperty = DependencyProperty.Register("IndividualPointColoring",
            typeof(PointColoringTarget), typeof(FreeformPointLineSeries),
        new PropertyMetadata(PointColoringTarget.Off, IndividualPointColoringChanged));

        /// <summary>
        /// Defines the value for dependency property CursorTrackEnabledProperty
        /// <seealso cref="CursorTrackEnabled"/>
        /// </summary>   
        public static readonly DependencyProperty CursorTrackEnabledProperty = RegisterDependencyProperty<bool, FreeformPointLineSeries>("CursorTrackEnabled",
            true, CursorTrackEnabledChanged);

        /// <summary>
        /// Gets or sets series points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public SeriesPointCollection Points
        {
            get
            {
                return (SeriesPointCollection)GetValue(PointsProperty);
            }
            set
            {
                // Assigning routes through PointsChanged, which attaches the collection to this
                // series and resets the counts.
                SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets series points with error tolerance indicators. This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points with error tolerance indicators. This is a dependency property.")]
        public SeriesErrorPointCollection PointsWithErrors
        {
            get
            {
                return (SeriesErrorPointCollection)GetValue(PointsWithErrorsProperty);
            }
            set
            {
                // Assigning routes through PointsWithErrorsChanged, which attaches the collection
                // and resets the error counts.
                SetValue(PointsWithErrorsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets points type. This is a dependency property.
        /// </summary>
        [Description("Gets or sets points type. This is a dependency property.")]
        public PointsType PointsType
        {
            get
            {
                return (PointsType)GetValue(PointsTypeProperty);
            }
            set
            {
                // Changing the type swaps the live count through PointsTypeChanged, so a later
                // read uses the other collection.
                SetValue(PointsTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets error bars. This is a dependency property.
        /// </summary>
        [Description("Gets or sets error bars. This is a dependency property.")]
        public ErrorBarSettings ErrorBars
        {
            get
            {
                return (ErrorBarSettings)GetValue(ErrorBarsProperty);
            }
            set
            {
                // Setting the same instance again is ignored by ErrorBarsChanged. A null value
                // leads to fresh default settings inside SetErrorBars.
                SetValue(ErrorBarsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if limit point count by dropping oldest points. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if limit point count by dropping oldest points. This is a dependency property.")]
        public Boolean PointCountLimitEnabled
        {
            get
            {
                return (Boolean)GetValue(PointCountLimitEnabledProperty);
            }
            set
            {
                // With the limit on, every draw pass reprocesses the whole buffer starting at
                // OldestPointIndex.
                SetValue(PointCountLimitEnabledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets point count limit. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point count limit. This is a dependency property.")]
        public int PointCountLimit
        {
            get
            {
                return (int)GetValue(PointCountLimitProperty);
            }
            set
            {
                // Values below 1 are coerced to 1 before they are stored.
                SetValue(PointCountLimitProperty, value);
            }
        }

        /// <summary>
        /// When PointCountLimitEnabled is true, this is the starting index of points.
        /// </summary>
        [Description("Index of oldest point in Points array.")]
        public Int32 OldestPointIndex
        {
            get
            {
                // The property has no public setter. Clear is the place in this class that writes
                // it, setting 0.
                return (Int32)GetValue(OldestPointIndexProperty);
            }
        }

        /// <summary>
        /// Controls individual data point coloring basen on data point tag value or Y-value.
        /// </summary>
        public PointColoringTarget IndividualPointColoring
        {
            get
            {
                // The getter returns the cached field rather than calling GetValue.
                // IndividualPointColoringChanged keeps that field in step with the property.
                return m_eColoringSource;
            }
            set
            {
                this.SetValue(IndividualPointColoringProperty, value);
            }
        }

        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }

        #endregion dependency properties and events

        #region WPF functioning methods
        /// <summary>
        /// This class knows how to make a copy of itself. It MUST implement this method.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable copying creates the new object through the default constructor, so the
            // copy also runs Construct.
            return new FreeformPointLineSeries();
        }
        #endregion

    }
}
