using System;
using System.Linq;
using System.ComponentModel;

using ElvaRo;
using ElvaRo.WPF.Charting;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using RC = ElvaRo.RenderingDefinitions;
using System.Windows;
using ElvaRo.WPF.Charting.DataCursor;
using CommonInternalExtension = ElvaRo.Common.InternalExtensions.InternalExtensions;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// Bindable Lite freeform line series. Uses arrays of points as input data—double[N,2]. Can be only used with Linear axes and DirectX11 engine.
    /// </summary>
    [Description("Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
    [Serializable]
    public class LiteFreeformLineSeries : BlockSeriesBase<double[,]>,
        IRealtimeShiftable,
        IDataCursor<PointDouble2D>
    {

        #region Dependency properties

        /// <summary>
        /// Property containing current value of PointCount
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(LiteFreeformLineSeries), new PropertyMetadata(0));

        /// <summary>
        /// The points dependency property definition. Use this to bind a array of points to the series with MVVM.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(double[][,]), typeof(LiteFreeformLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(PointsChanged)));

        /// <summary>
        /// The point count limit dependency property.
        /// </summary>
        public static readonly DependencyProperty PointCountLimitProperty = ChartNode.RegisterDependencyProperty<int, LiteFreeformLineSeries>
            ("PointCountLimit", 10000, new PropertyChangedCallback(PointCountLimitChanged));

        /// <summary>
        /// The enable point count limiter dependency property.
        /// </summary>
        public static readonly DependencyProperty PointCountLimitEnabledProperty = ChartNode.RegisterDependencyProperty<bool, LiteFreeformLineSeries>
            ("PointCountLimitEnabled", false, new PropertyChangedCallback(PointCountLimitEnabledChanged));

        /// <summary>
        /// The line y-axis segment rendering style dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = ChartNode.RegisterDependencyProperty<LimitYToSegment, LiteFreeformLineSeries>
            ("LimitYToStackSegment", LimitYToSegment.None,
            new PropertyChangedCallback(LimitYToStackSegmentChanged_enum));

        #endregion

        #region Private fields

        internal bool m_bPointCountLimitEnabled = false;
        internal int m_iPointCountLimit = 10000;

        #endregion

        #region Construction and destruction
        /// <summary>
        /// The default constructor.
        /// </summary>
        public LiteFreeformLineSeries()
        {

        }

        /// <summary>
        /// The constructor that links a series to a certain owner and set of axes.
        /// </summary>
        /// <param name="owner">The view where the series will belong.</param>
        /// <param name="axisX">The X-axis for series.</param>
        /// <param name="axisY">The Y-axis for series.</param>
        public LiteFreeformLineSeries(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
        }

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
        }

        /// <summary>
        /// Occurs when old data samples have been dropped.
        /// </summary>
        [Description("Occurs when old data samples have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        /// <param name="sender">The object where the event handler is attached.</param>
        /// <param name="e">the event data</param>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(
             object sender,
             OldDataDroppedLiteFreeFormLineSeriesEventArgs e);

        #endregion

        #region Methods


        /// <summary>
        /// Adds a block of points to the series.
        /// 
        /// </summary>
        /// <param name="data">The array of points (double[N,2]) to add. First dimension of the array defines count of the points, second dimension defines X and Y values of the point.</param>
        /// <param name="invalidateChart">Define here whether the chart will invalidate afterwards or not. It's faster to set the chart to be invalidated during the last call to AddPoints.</param>
        public int AddPoints(double[,] data, bool invalidateChart)
        {
            AddBlockData(data, false);

            // Trimming runs only once the live count has passed the limit, and only while the
            // limiter is on; points added while it is off stay until it is switched on.
            if (m_bPointCountLimitEnabled && m_iPointCountLimit < m_iPointCount)
                ResizeBlocksArrayAsLimited();

            // Passing false lets several AddPoints calls share one redraw, triggered by the last
            // call.
            if (invalidateChart)
                OnPropertyChanged(this, this, 0, string.Empty);

            return m_iPointCount;
        }



        /// <summary>
        /// Gets a data point.
        /// </summary>
        /// <param name="index">Index of the data point.</param>
        /// <returns>The data point.</returns>
        public PointDouble2D GetPointAtIndex(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Gets a certain data point.
        /// </summary>
        /// <param name="index">The index of the data point.</param>
        
        public PointDouble2D this[int index]
        {
            get
            {
                int blockIndex = m_iStartBlockIndexForAllData;
                // The scan starts at the first block still holding data; its entry in
                // m_aSampleIndex seeds the running index, and GetPointAtIndex walks forward from
                // there.
                int indexToBlockStart = m_aSampleIndex[blockIndex];

                PointDouble2D retVal;
                // A false result means index is at or beyond m_iPointCount, or the walk
                // reached an empty block before covering it; both surface as
                // IndexOutOfRangeException rather than a NaN point.
                if (GetPointAtIndex(index, ref blockIndex, ref indexToBlockStart, out retVal) != true)
                    throw new IndexOutOfRangeException(string.Format("Can't get point at index: {0}.", index));

                return retVal;
            }


        }

        /// <summary>
        /// Updates the PointCountProperty after data has been added or removed.
        /// </summary>
        internal override void UpdatePointCountBindableProperty()
        {             
                this.SetValue(PointCountProperty, m_iPointCount);
        }

        internal override double UpdatePointsPerPixel(double xAxisMin, double xAxisMax, float fAvailWidth)
        {
            // 1 point doesn't require decimation, so it's filtered out as earlier.
            m_iPointsPerPixel = rbndw - 1;
            return m_iPointsPerPixel;

        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetPointCountInBlock(int blockIndex)
        {
            if (m_aaSamples[blockIndex] != null)
                return m_aaSamples[blockIndex].GetLength(0);
            else
                return 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetYValue(int blockIndex, int subindex)
        {
            return m_aaSamples[blockIndex][subindex, 1];
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override PointDouble2D GetSeriesDataPointFromBlock(int blockIndex, int subIndex)
        {
            return new PointDouble2D(m_aaSamples[blockIndex][subIndex, 0], m_aaSamples[blockIndex][subIndex, 1]);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockLength(double[,] data)
        {
            if (data == null)
                return 0;
            else
                return data.GetLength(0);
        }

        internal override void CreateEmptyDataArray()
        {
            base.CreateEmptyDataArray();
            // The array of sample blocks is recreated at the block capacity set by the base call,
            // so the base call must run first.
            m_aaSamples = new double[m_iBlockCapacity][,];
        }

        internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
        {
            // Handlers are invoked synchronously on the calling thread; with no subscribers no
            // event args are allocated.
            if (OldDataDropped != null)
            {
                var args = new OldDataDroppedLiteFreeFormLineSeriesEventArgs();

                args.DroppedBeforeX = droppedBeforeX;

                args.ExistingDataPointMinX = existingDataPointMinX;

                args.Series = this;

                OldDataDropped(this, args);

            }
                
        }

        internal override double GetSeriesXFromIndex(int index)
        {
            return GetDataPoint(index).m_X;
        }

        internal override void UpdateGDIDrawDataAtEngine(double axisMin, double axisMax, int renderBlockLastIndex)
        {
            base.UpdateGDIDrawDataAtEngine(axisMin, axisMax, renderBlockLastIndex);
        }

        internal override int GetIndexBelowOrAtX(double x, out int blockIndex, out int indexAtBlock)
        {
            // This always reports index 0 in the first block with data, so callers that depend on
            // it (SolveYValueAtXValue) treat the first point as the point below or at x.
            blockIndex = m_iStartBlockIndexForAllData;
            indexAtBlock = 0;
            return 0;
        }

        internal override float CalculateXOffsetNonPacked(float clientWidth, float relativeWidth, float xEdge, double axisValue, double axisMin, double axisRange, float xFactor)
        {
            // Maps an axis value to normalized device X in the range -1..1; for xEdge 0,
            // clientWidth 100, relativeWidth 1 and a value at mid-axis, the result is -1 + 2*0.5 =
            // 0.
            return -1 + (float)(2 * (xEdge / clientWidth + ((axisValue - axisMin) / axisRange) * ((double)relativeWidth)));
        }

        /// <summary>
        /// This method returns min/max values of points which are in the region of interest defined by xMin and xMax.
        /// </summary>
        /// <param name="yMin">Y min</param>
        /// <param name="yMax">Y max</param>
        /// <param name="xRangeMin">Min x defining the region of interest</param>
        /// <param name="xRangeMax">Max x defining the region of interest</param>
        /// <param name="ignoreZeros">Ignore points of which Y position are zero</param>
        /// <returns>True if operation was successfull</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {

            if (IsDisposed)
            {
                throw new ObjectDisposedException("LiteFreeformLineSeries",
                    "Calling GetMinMaxFromXRange() on disposed item.");
            }

            double retValMin = double.MaxValue;
            // Double.MinValue is the most negative double, so any finite Y raises the maximum.
            double retValMax = Double.MinValue;
            int blockIndex = m_iStartBlockIndexForAllData;
            int indexToBlockStart = 0;

            // The scan covers every point because freeform X values need not be sorted, so no
            // binary search over X is possible.
            for (int i = 0; i < m_iPointCount; i++)
            {
                PointDouble2D d;
                if (GetPointAtIndex(i, ref blockIndex, ref indexToBlockStart, out d) == true)
                {
                    double aX = d.m_X;

                    if (xRangeMin <= aX && aX <= xRangeMax)
                    {
                        double y = d.m_Y;
                        // With ignoreZeros, Y exactly 0 is skipped; NaN fails both comparisons and
                        // is never taken as min or max.
                        if ((ignoreZeros == false) || (y != 0))
                        {
                            if (retValMax < y)
                                retValMax = y;
                            if (y < retValMin)
                                retValMin = y;
                        }
                    }

                }

            }

            // When no point falls in the range, yMin stays double.MaxValue and yMax
            // double.MinValue, yet the method still returns true.
            yMin = retValMin;
            yMax = retValMax;

            return true;
        }


        internal override bool GetPointAtIndex(int index, ref int startBlockIndex, ref int indexToBlockStart, out PointDouble2D value)
        {
            value = new PointDouble2D(double.NaN, double.NaN);
            // An index at or above the live point count is rejected before any block is read, so
            // value stays (NaN, NaN) and the caller sees false.
            if (m_iPointCount <= index)
                return false;
            // Blocks form a ring of m_iBlockCapacity slots, so the walk starts at the caller's
            // block and wraps to slot 0 at the end.
            int blockIndex = startBlockIndex;
            int blockLength = GetPointCountInBlock(blockIndex);
            while (blockLength > 0)
            {
                // indexToBlockStart is the global index of the current block's first point; with a
                // block starting at 100 and holding 50 points, index 120 maps to subindex 20 of
                // this block.
                if (index < indexToBlockStart + blockLength)
                {
                    // Writing back the block and its start index lets a caller walking ascending
                    // indexes resume here instead of rescanning from the first block, which keeps
                    // sequential loops linear.
                    startBlockIndex = blockIndex;
                    value = GetSeriesDataPointFromBlock(blockIndex, index - indexToBlockStart);
                    return true;
                }
                // The running start index only moves forward, so a caller reusing the ref values
                // must ask for indexes in ascending order; a smaller index after a larger one is
                // never found again.
                indexToBlockStart += blockLength;
                blockIndex++;
                if (blockIndex >= m_iBlockCapacity)
                    blockIndex = 0;
                // An empty or null block has length 0 and ends the loop, so a gap in the ring
                // stops the search and the method returns false.
                blockLength = GetPointCountInBlock(blockIndex);
            }

            return false;
        }

        internal override void inhxw(double xAxisMin, double xAxisMax, bool xReversed, bool gdi, out float xOffset, out float xFactor)
        {
            rbneg = false;

            // graphWidth is the graph width as a fraction of the client width, later scaled into
            // the -1..1 device range by CalculateXOffsetNonPacked.
            float graphWidth = (float)m_Chart.GetGraphWidth() / m_Chart.rbixd;
            xFactor = 2.0f / ((float)m_Chart.rbixd);
            float xEdge = m_Chart.rbjex;

            // With a reversed axis the offset is measured from the right margin and factor and
            // width are negated so X grows leftward.
            if (xReversed == true)
            {
                xEdge = m_Chart.rbixd - m_Chart.rbjez;
                xFactor = -xFactor;
                graphWidth = -graphWidth;
            }


            // The offset is anchored at the X of the first stored point; this reads block
            // m_iStartBlockIndexForAllData directly, so that block must hold at least one point
            // when rendering.
            xOffset = CalculateXOffsetNonPacked(m_Chart.rbixd, graphWidth, xEdge, m_aaSamples[m_iStartBlockIndexForAllData][0, 0], xAxisMin, xAxisMax - xAxisMin, 0);


            // Every point is rendered from index 0, consistent with UpdatePointsPerPixel disabling
            // packing.
            rbncx = 0; // No downsampling for this Lite series
            rbncy = m_iPointCount;


        }

        internal override void RefreshRenderingData(double minimum, double maximum, int sweepPageIndex, int sweepPageCount, ref RenderingDefinitions.ColorRD[] aColors, ref float[][] aaOffsetAndFactor, ref double[][,] aaResampledDoubleData, ref float[][][] aaaSeriesOrigDataFloatSampleBlocks, ref float[][][,] aaaSeriesOrigDataFloatPointBlocks, ref double[][][,] aaaSeriesOrigDataDoublePointBlocks, int availableWidth, bool xReversed, RenderingDefinitions.MultiSeriesCommonProperties properties, bool isGdi, int seriesIndex, bool grabVisible)
        {
            base.RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount, ref aColors, ref aaOffsetAndFactor, ref aaResampledDoubleData, ref aaaSeriesOrigDataFloatSampleBlocks, ref aaaSeriesOrigDataFloatPointBlocks, ref aaaSeriesOrigDataDoublePointBlocks, availableWidth, xReversed, properties, isGdi, seriesIndex, grabVisible);

            // When data is unpacked the renderer receives the raw double point blocks directly,
            // and the other buffers are cleared so only one source is used for this series.
            if (rbneg)
            {
                aaaSeriesOrigDataFloatSampleBlocks[seriesIndex] = null;
                aaaSeriesOrigDataFloatPointBlocks[seriesIndex] = null;
                aaaSeriesOrigDataDoublePointBlocks[seriesIndex] = null;
            }
            else
            {
                aaResampledDoubleData[seriesIndex] = null;
                aaaSeriesOrigDataFloatSampleBlocks[seriesIndex] = null;
                aaaSeriesOrigDataFloatPointBlocks[seriesIndex] = null;
                // The renderer gets the live block array itself, so block contents must not change
                // while a frame is being built from it.
                aaaSeriesOrigDataDoublePointBlocks[seriesIndex] = this.m_aaSamples;
            }

            // The renderer needs the ring start block to read the blocks in order.
            properties.AllStartIndex[seriesIndex] = m_iStartBlockIndexForAllData;
            properties.AxisFactor[seriesIndex, 0] = rbned;
        }

        /// <summary>
        /// Gets the minimum and maximum values of all points.
        /// </summary>
        /// <param name="xMin">Output variable for minimum X axis value</param>
        /// <param name="xMax">Output variable for maximum X axis value</param>
        /// <returns>True if operation was successful.</returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {

            if (m_iPointCount > 0)
            {
                // Cached min/max is reused until something marks the statistics invalid; the first
                // call after a change scans all points.
                if (m_stat.StatDataValid == false)
                {
                    if (m_iPointCount > 0)
                    {
                        int startBlockIndex = m_iStartBlockIndexForAllData;
                        int indexToBlockStart = 0;

                        PointDouble2D firstPoint;
                        GetPointAtIndex(0, ref startBlockIndex, ref indexToBlockStart, out firstPoint);

                        xMin = firstPoint.m_X;
                        xMax = firstPoint.m_X;
                        double yMin = firstPoint.m_Y;
                        double yMax = firstPoint.m_Y;

                        for (int i = 1; i < m_iPointCount; i++)
                        {
                            PointDouble2D info;
                            bool valid = GetPointAtIndex(i, ref startBlockIndex, ref indexToBlockStart, out info);
                            if (!valid)
                            {
                                break;
                            }

                            // The else-if is valid because xMin and xMax both start at the first
                            // point, so a value cannot be both a new minimum and a new maximum.
                            if (info.m_X < xMin)
                            {
                                xMin = info.m_X;
                            }
                            else if (xMax < info.m_X)
                            {
                                xMax = info.m_X;
                            }

                            if (info.m_Y < yMin)
                                yMin = info.m_Y;
                            else if (info.m_Y > yMax)
                                yMax = info.m_Y;
                        }

                        m_stat.XMin = xMin;
                        m_stat.XMax = xMax;
                        // The cached Y range is clamped to the Y axis range, so it describes the
                        // visible part only; the X range is not clamped.
                        if (yMin < m_axisY.m_dMinimum)
                            yMin = m_axisY.m_dMinimum;
                        if (m_axisY.m_dMaximum < yMax)
                            yMax = m_axisY.m_dMaximum;
                        m_stat.VisibleYMin = yMin;
                        m_stat.VisibleYMax = yMax;
                        m_stat.StatDataValid = true;


                        return true;
                    }
                }
                else
                {
                    xMin = m_stat.XMin;
                    xMax = m_stat.XMax;

                    return true;
                }
            }
            // With no points, or when the statistics are invalid yet the count check fails, both
            // outputs are 0 and false is returned.
            xMin = 0;
            xMax = 0;
            return false;

        }



        /// <summary>
        /// Calculates the Y coordinate of the position where X coordinate equals parameter x.
        /// </summary>
        /// <param name="x">The X coordinate of the position.</param>
        /// <param name="useDIP">Whether to use device-independent pixels. If true, the x must also be in device-independent pixels. Coordinate system's origin (0, 0) is at the top-left corner of the client area.</param>
        public ElvaRo.WPF.Charting.LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // -1 passes no explicit sweep page or index preference to the shared solver.
            return SolveYCoordAtXCoordInt(x, -1, useDIP);
        }

        /// <summary>
        /// Calculates the Y value of the position where the X value equals parameter x.
        /// </summary>
        /// <param name="x">The X value of the position.</param>
        /// <exception cref="System.ObjectDisposedException">When this resource has already been disposed.</exception>
        public override ElvaRo.WPF.Charting.LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("LiteFreeformLineSeries",
                    "Calling SolveYValueAtXValue() on disposed item.");
            }

            ElvaRo.WPF.Charting.LineSeriesValueSolveResult solveResult = new ElvaRo.WPF.Charting.LineSeriesValueSolveResult();

            solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            solveResult.NearestX = Double.NaN;

            if (m_axisX == null)
                return solveResult;

            // NoPointsFound with NearestX NaN is the result for every early exit.
            if (m_iPointCount < 1)
                return solveResult;

            lock (m_lockPointsChanged)
            {
                // Reading while another thread is replacing blocks could index stale arrays, so a
                // call during modification throws instead of returning partial data.
                if (rbndx == true)
                {
                    throw new Exception("SolveYValueAtXValue during data point modify is forbidden for LiteFreeformLineSeries. Last called at: " + rbnes);
                }

                // X below the first stored point's X is outside the data; this compares only the
                // first point and assumes X grows with index.
                if (x < m_aaSamples[m_iStartBlockIndexForAllData][0, 0])
                    return solveResult;

                // The last block in use is start + count - 1, wrapped round the ring; with
                // capacity 8, start 6 and 3 blocks, it is 8 - 8 = 0.
                int blockIndex = m_iStartBlockIndexForAllData + rbncs - 1;
                if (m_iBlockCapacity <= blockIndex)
                    blockIndex -= m_iBlockCapacity;

                // X beyond the last stored point's X is likewise outside the data.
                if (m_aaSamples[blockIndex][(m_aaSamples[blockIndex]).GetLength(0) - 1, 0] < x)
                    return solveResult;

                // Find closest point index.
                int blockIndexAtCoord;
                int indexOfCoord;
                int nIndex = GetIndexBelowOrAtX(x, out blockIndexAtCoord, out indexOfCoord);
                if (nIndex < 0)
                {
                    return solveResult;
                }

                PointDouble2D pointBelow = GetSeriesDataPointFromBlock(blockIndexAtCoord, indexOfCoord);

                // Point is exactly over a line start point?
                if (pointBelow.m_X == x)
                {
                    solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                    solveResult.NearestX = pointBelow.m_X;
                    solveResult.NearestDataPointIndex = nIndex;
                    solveResult.YMin = solveResult.YMax = pointBelow.m_Y;
                    return solveResult;
                }


                if (nIndex + 1 < m_iPointCount)
                {

                        PointDouble2D pointAbove = GetDataPoint(nIndex + 1);
                        // A NaN X in the next point marks a line break, so the value is held at
                        // the point below instead of interpolating across the gap.
                        if (double.IsNaN(pointAbove.m_X))
                        {
                            solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                            solveResult.NearestX = x;
                            solveResult.NearestDataPointIndex = nIndex;
                            solveResult.YMin = solveResult.YMax = pointBelow.m_Y;
                            return solveResult;
                        }
                        else
                        {


                            double dValueDeltaX = pointAbove.m_X - pointBelow.m_X;
                            double dValueDeltaY = pointAbove.m_Y - pointBelow.m_Y;

                            solveResult.NearestX = x;


                            // These measure X distance despite their names; the nearer of the two
                            // neighbours by X becomes NearestDataPointIndex, with ties going to
                            // the upper point.
                            double dDeltaY_below = Math.Abs(pointBelow.m_X - x);
                            double dDeltaY_above = Math.Abs(pointAbove.m_X - x);

                            if (dDeltaY_below < dDeltaY_above)
                            {
                                solveResult.NearestDataPointIndex = nIndex;
                            }
                            else
                            {
                                solveResult.NearestDataPointIndex = nIndex + 1;
                            }

                            // Linear interpolation between neighbours; for (0,10) and (4,30) at x
                            // = 1 it gives 10 + 1/4 * 20 = 15.
                            solveResult.YMin = solveResult.YMax = pointBelow.m_Y + (x - pointBelow.m_X) / dValueDeltaX * dValueDeltaY;

                            solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                            return solveResult;
                        }
                }
                else
                {
                    // At the last point there is no segment to interpolate, so its own Y is
                    // returned.
                    solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                    solveResult.NearestX = pointBelow.m_X;
                    solveResult.NearestDataPointIndex = nIndex;
                    solveResult.YMin = solveResult.YMax = pointBelow.m_Y;
                    return solveResult;
                }
            }


        }

        /// <summary>
        /// Finds the nearest data point from the series according to the given X and Y value. Brute force.
        /// </summary>
        /// <param name="xValue">X value of the target data point.</param>
        /// <param name="yValue">Y value of the target data point.</param>
        /// <param name="nearestSampleXValue">If a data is found, the x value of the data will be returned here.</param>
        /// <param name="nearestSampleYValue">If a data is found, the y value of the data will be returned here.</param>
        /// <param name="nearestIndex">If a data is found, the index of the data will be returned here.</param>
        /// <returns>True if a data point is found.</returns>
        public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            int blockIndex = m_iStartBlockIndexForAllData;
            int indexToBlockStart = m_aSampleIndex[blockIndex];
            double shortestDistance = double.MaxValue;
            nearestSampleXValue = nearestSampleYValue = double.NaN;
            nearestIndex = -1;

            // Distance is compared squared in data units, so X and Y scales mix directly and no
            // square root is needed to rank points; ties keep the earlier index.
            for (int i = 0; i < m_iPointCount; i++)
            {
                PointDouble2D d;
                if (GetPointAtIndex(i, ref blockIndex, ref indexToBlockStart, out d) != true)
                    break;

                var distance = (d.m_X - xValue) * (d.m_X - xValue) + (d.m_Y - yValue) * (d.m_Y - yValue);

                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    nearestSampleXValue = d.m_X;
                    nearestSampleYValue = d.m_Y;
                    nearestIndex = i;
                }
            }
            // -1 is left only when no point could be read, giving false with NaN outputs.
            return nearestIndex >= 0;
        }

        /// <summary>
        /// Tells if the coordinate x, y is over this LineSeries.
        /// </summary>
        /// <param name="x">The x-coordinate telling the position.</param>
        /// <param name="y">The y-coordinate telling the position.</param>
        /// <param name="useDIP">Use device-independent pixels. If true, the x and y must also be in device-independent pixels. Coordinate system's origin (0, 0) is at the top-left corner of the client area.</param>
        /// <returns>True, if the coordinate tells that the line is over, otherwise false.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {

            if (IsDisposed)
            {
                throw new ObjectDisposedException("BlockSeriesBase",
                    "Calling IsPositionOver() on disposed item.");
            }

            // Y is converted to pixels here but X only after CoordToValue, which takes the DIP
            // flag itself.
            if (useDIP)
                y = (int)global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(y, false);
            double xValue;

            if (m_Chart != null && m_axisX != null && m_axisY != null)
            {
                if (m_axisX.CoordToValue(x, out xValue, false, useDIP) == false)
                    return false;

                // At least two points are needed to form a segment to test.
                if (m_iPointCount <= 1)
                    return false;

                // The hit tolerance is half the line width in pixels, measured from the segment.
                double lineWidth = m_dLineWidth / 2.0;

                if (useDIP)
                    x = (int)global::ElvaRo.WPF.BindableCharting.DpiHelper.DipToPx(x, true);

                float graphSegmentTop;
                float graphSegmentHeight;

                m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

                int blockIndex = m_iStartBlockIndexForAllData;
                int indexToBlockStart = 0;

                double yValue;
                m_axisY.CoordToValue(y, out yValue, false);

                // Convert test point to internal coordinates.
                PointFloat pFloatInternal = m_Chart.m_viewXY.rjsie(xValue, yValue, graphSegmentTop, graphSegmentHeight, m_axisX, m_axisY);

                // Create rect for boundary check (value space).
                double vMinX, vMinY, vMaxX, vMaxY;
                m_axisX.CoordToValuePx(0, out vMinX, false);
                // vDX and vDY are the line width plus 2 pixels expressed in axis units, used as a
                // cheap value-space margin before the exact pixel test; abs covers reversed axes.
                m_axisX.CoordToValuePx((int)m_dLineWidth + 2, out vMaxX, false);
                double vDX = vMaxX - vMinX;
                if (vDX < 0)
                    vDX = -vDX;

                m_axisY.CoordToValueNonDPI(0, out vMinY);
                m_axisY.CoordToValueNonDPI((float)((int)m_dLineWidth + 2), out vMaxY);
                double vDY = vMaxY - vMinY;
                if (vDY < 0)
                    vDY = -vDY;

                PointDouble2D dataPoint;



                if (GetPointAtIndex(0, ref blockIndex, ref indexToBlockStart, out dataPoint))
                {
                    var offs = m_dOffset;
                    ElvaRo.RenderingDefinitions.PointFloat pFloatInternal1 = m_Chart.m_viewXY.rjsie(dataPoint.m_X, dataPoint.m_Y + offs, graphSegmentTop, graphSegmentHeight, m_axisX, m_axisY).ToRenderingType();
                    ElvaRo.RenderingDefinitions.PointFloat pFloatInternal2;
                    bool bNotInView = true;

                    // This will check if the first and second point make an edge that crosses the
                    // vale space boundary.
                    double prevX = dataPoint.m_X;
                    double prevY = dataPoint.m_Y;

                    for (int i = 1; i < m_iPointCount; i++)
                    {
                        PointDouble2D data;
                        GetPointAtIndex(i, ref blockIndex, ref indexToBlockStart, out data);
                        // After a rejected segment the start point's screen position is stale, so
                        // it is recomputed from dataPoint; after a tested segment pFloatInternal2
                        // is already carried over.
                        if (bNotInView == false)
                        {
                            pFloatInternal1 = m_Chart.m_viewXY.rjsie(dataPoint.m_X, dataPoint.m_Y + offs, graphSegmentTop, graphSegmentHeight, m_axisX, m_axisY).ToRenderingType();
                        }
                        bNotInView = false;

                        // Check if this line segment is really worth checking.
                        // "Reverse" order ok as prevX/prevY has been calculated.
                        {
                            var currentX = data.m_X;
                            var currentY = data.m_Y;

                            // Convert order if wrong.
                            if (currentX < prevX)
                                ElvaRo.RenderingEngine.Tools.Swap(ref prevX, ref currentX);

                            if (!(prevX - vDX <= xValue && xValue <= currentX + vDX))
                            {
                                prevX = data.m_X;
                                prevY = data.m_Y;
                                dataPoint = data;
                                continue;
                            }


                            // Convert order if wrong.
                            if (currentY < prevY)
                                ElvaRo.RenderingEngine.Tools.Swap(ref prevY, ref currentY);

                            // Y bounds include the series offset m_dOffset, matching how points
                            // are shifted when converted to screen coordinates.
                            if (!(prevY - vDY + offs <= yValue && yValue <= currentY + vDY + offs))
                            {
                                prevX = data.m_X;
                                prevY = data.m_Y;
                                dataPoint = data;
                                continue;
                            }
                        }

                        pFloatInternal2 = m_Chart.m_viewXY.rjsie(data.m_X, data.m_Y + offs, graphSegmentTop, graphSegmentHeight, m_axisX, m_axisY).ToRenderingType();

                        // The exact test runs in unscaled pixel space, the same space the test
                        // point was converted to.
                        if (MathRoutines.PointDistanceFromLineSegment(CommonInternalExtension.ToPointFloat(pFloatInternal1), CommonInternalExtension.ToPointFloat(pFloatInternal2), pFloatInternal) < lineWidth)
                            return true;

                        pFloatInternal1 = pFloatInternal2;
                        bNotInView = true;
                        prevX = data.m_X;
                        prevY = data.m_Y;
                        dataPoint = data;

                    }
                }

            }
            return false;

        }

        #endregion

        internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
            var newData = (double[][,])e.NewValue;

            // Skip if we are setting the internal property.
            if (series.m_aaSamples == newData)
                return;

            series.SetSeriesData(newData, false);
            if (newData != null)
            {
                // The cached X range is taken from the first point of the first block and the last
                // point of the last block, which is correct only when X increases across the data;
                // this assumes non-empty first and last blocks.
                series.m_stat.XMin = newData[0][0, 0];
                series.m_stat.XMax = newData[newData.GetLength(0) - 1][newData[newData.GetLength(0) - 1].GetLength(0) - 1, 0];
            }
            // SetCurrentValue updates the count without replacing an existing binding on
            // PointCount.
            series.SetCurrentValue(LiteFreeformLineSeries.PointCountProperty, series.m_iPointCount);
            series.SetProperty(32, null);
        }

        #region Properties

        /// <summary>
        /// The points.
        /// </summary>
        [Description("Sets series points. This is a dependency property.")]
        public double[][,] Points
        {
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// Gets added point count.
        /// </summary>
        [Description("Gets added point count.")]
        public int PointCount
        {
            get { return (int)GetValue(PointCountProperty); }
        }

        /// <summary>
        /// Not applicable for LiteFreeformLineSeries.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("ScrollModePointsKeepLevel not applicable for LiteFreeformLineSeries.")]
        public int ScrollModePointsKeepLevel => m_iScrollModePointsKeepLevel;

        /// <summary>
        /// Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks.
        /// </summary>
        [Description("Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks. This is a dependency property.")]
        public int PointCountLimit
        {
            get { return (int)GetValue(PointCountLimitProperty); }
            set { SetValue(PointCountLimitProperty, value); }
        }

        internal static void PointCountLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
            var newPointCountLimit = (int)e.NewValue;

            // Equal values return early so setting the same limit never triggers a trim.
            if (series.m_iPointCountLimit == newPointCountLimit)
                return;

            series.m_iPointCountLimit = newPointCountLimit;

            // A new limit is applied at once only while the limiter is enabled.
            if (series.m_bPointCountLimitEnabled)
                series.ResizeBlocksArrayAsLimited();
        }

        /// <summary>
        /// Enable/disable point count limiter.
        /// </summary>
        [Description("Enable/disable point count limiter. This is a dependency property.")]
        public bool PointCountLimitEnabled
        {
            get { return (bool)GetValue(PointCountLimitEnabledProperty); }
            set { SetValue(PointCountLimitEnabledProperty, value); }
        }

        internal static void PointCountLimitEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
            var newPointCountLimitEnabled = (bool)e.NewValue;

            if (series.m_bPointCountLimitEnabled == newPointCountLimitEnabled)
                return;

            series.m_bPointCountLimitEnabled = newPointCountLimitEnabled;

            // Enabling the limiter trims immediately; disabling keeps existing data.
            if (series.m_bPointCountLimitEnabled)
                series.ResizeBlocksArrayAsLimited();
        }

        /// <summary>
        /// The line y-axis segment rendering style.
        /// </summary>
        [Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
        public LimitYToSegment LimitYToStackSegment
        {
            get { return (LimitYToSegment)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        internal static void LimitYToStackSegmentChanged_enum(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {

            LiteFreeformLineSeries series = (d as LiteFreeformLineSeries);
            var newVal = (LimitYToSegment)e.NewValue;

            if (newVal == series.m_eLimitYToSegment)
                return;

            series.m_eLimitYToSegment = newVal;
            series.SetProperty(0, null);

        }
        #endregion

        private void ResizeBlocksArrayAsLimited()
        {
            // Requests removal of the oldest (count - limit) points; the property text says whole
            // blocks are kept, so more than the limit may remain.
            DeleteDataBeforeX(Double.NaN, m_iPointCount - m_iPointCountLimit, true);
        }

        #region PLUMBING

        /// <summary>
        /// Creates a new instance of the <see cref="LiteFreeformLineSeries" /> class.
        /// </summary>
        /// <returns>A new instance of the "<see cref="LiteFreeformLineSeries" />" class.</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new LiteFreeformLineSeries();
        }

        #endregion

        /// <summary>
        /// Finds the data point and the its screen coordinates which is nearest to the specified reference coordinates. 
        /// Data cursor class uses this method to get the coordinates and nearest data point to place the data cursor and pointer on.
        /// This method is meant for internal use and should not be used separately.
        /// </summary>
        /// <param name="refPos">Coordinates of the reference, i.e. mouse pointer.</param>
        /// <param name="cursor">Cursor to use to find the data point.</param>
        /// <param name="screenCoordinates">If found, screen coordinates of the data point are set to this parameter.</param>
        /// <param name="closestDistance">Set to the maximum float value.</param>
        /// <returns>The data point if found, otherwise structure containing NaNs.</returns>
        /// 
        PointDouble2D IDataCursor<PointDouble2D>.rbrkj(
    PointFloat refPos,
    DataCursor.DataCursor cursor,
    out PointFloat screenCoordinates,
    out float closestDistance
)
        {
            closestDistance = float.MaxValue;

            if (m_bEnableCursorTracking != true)
            {
                screenCoordinates = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }


            if (m_bVisible == false)
            {
                screenCoordinates = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            if (m_iPointCount < 1)
            {
                screenCoordinates = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            // A negative page index means the reference X is outside any sweep page, so no point
            // is reported.
            int pageIndex = m_axisX.GetRangeIndexAt(refPos.X);

            if (pageIndex < 0)
            {
                screenCoordinates = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }


            float y, height;
            m_axisY.GetGraphSegmentTopAndHeight(out y, out height);



            RenderingDefinitions.RectangleRD graphRect = m_axisX.FindSegment((int)refPos.X, (int)refPos.Y, pageIndex, true).DrawRectangle;
            // The search rectangle is narrowed to the Y segment when either limit setting is
            // active.
            bool limitYToSegment = m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment;



            if (limitYToSegment)
            {
                graphRect.Y = y;
                graphRect.Height = height;
            }


            double xValue;
            m_axisX.CoordToValuePx((int)(refPos.X), out xValue, false);


            var viewXY = m_Parent as ElvaRo.WPF.Charting.Views.ViewXY.ViewXY;

            float px = float.MaxValue;

            var closestPointInDataSpace = new PointDouble2D(double.NaN, double.NaN); // The closest data point in data space.

            var ss = new PointFloat(float.NaN, float.NaN); // Closest screen position.

            if (cursor.m_bSnapToNearestDataPoint)
            {

                // These names are swapped relative to GetPointAtIndex's parameters:
                // indexToBlockStart here is passed as the start block and blockLength as the
                // block's starting index.
                int indexToBlockStart = m_iStartBlockIndexForAllData;
                int blockLength = m_aSampleIndex[indexToBlockStart];






                // Snapping compares every point by on-screen distance, so the result follows pixel
                // geometry rather than data units.
                for (int i = 0; i < m_iPointCount; i++)
                {
                    PointDouble2D dataPoint;
                    if (GetPointAtIndex(i, ref indexToBlockStart, ref blockLength, out dataPoint) != true)
                        break;

                    // Calculate where the data point is in screen coordinates.
                    var screenPosCurrent = viewXY.rjsie(dataPoint.m_X, dataPoint.m_Y, y, height, m_axisX, m_axisY);

                    // Distance from cursor to this data point.
                    var distCurrent = MathRoutines.DistanceOfPoints(screenPosCurrent, refPos);


                    // If shortest distance found so far, save screen position and data point.
                    if (distCurrent < px)
                    {
                        px = distCurrent;
                        closestPointInDataSpace = dataPoint;
                        ss = screenPosCurrent;
                    }

                }




            }

            else
            {

                // Without snapping, each consecutive segment is passed to UpdateClosestDistance,
                // which can report a position along the line rather than only at stored points.
                AxisRange axisRange = m_axisX.FindSegment((int)(refPos.X), (int)(refPos.Y), pageIndex, false);

                if (axisRange == null || m_iPointCount < 1)
                {
                    screenCoordinates = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }




                int indexToBlockStart = m_iStartBlockIndexForAllData;
                int blockLength = m_aSampleIndex[indexToBlockStart];
                int blockIndexMax = m_iPointCount - 1;

                PointDouble2D cPrev;
                if (GetPointAtIndex(0, ref indexToBlockStart, ref blockLength, out cPrev))
                {
                    double prevX = cPrev.m_X;
                    double prevY = cPrev.m_Y;

                    for (int cIndex = 1; cIndex <= blockIndexMax; cIndex++)
                    {
                        PointDouble2D c;
                        if (GetPointAtIndex(cIndex, ref indexToBlockStart, ref blockLength, out c) != true)
                            break;

                        double currentX = c.m_X;
                        double currentY = c.m_Y;
                        bool rayCrossedRange;

                        SolveNearestPointOnLine(refPos, ref px, ref ss, ref closestPointInDataSpace, prevX, prevY, currentX, currentY, axisRange, limitYToSegment, out rayCrossedRange, false);

                        prevX = currentX;
                        prevY = currentY;
                    }
                }



            }


            // If no candidate beat float.MaxValue, both outputs remain NaN.
            screenCoordinates = ss;
            return closestPointInDataSpace;
        }
    }






}
