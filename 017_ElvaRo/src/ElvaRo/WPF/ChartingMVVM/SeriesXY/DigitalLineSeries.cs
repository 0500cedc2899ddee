/*
 * Stores a digital signal as blocks of 32-bit words, one bit per sample with bit 0 of each word
 * the earliest, and plots each bit as a DigitalLow or DigitalHigh level against X. AddBits appends
 * a block and recounts the bits. The X of bit n is FirstSampleTimeStamp plus n divided by
 * SamplingFrequency, and m_aSampleIndex holds the number of words before each block of the ring of
 * blocks. The indexer, trigger search, min/max, value and coordinate solving and cursor snapping
 * all find a block by X, then walk bits forward with TryGetBit or TryGetPoint, carrying a block
 * hint and a preceding count. Rendering in muahu walks the visible bits and ProcessSample merges
 * them into rows of m_aBinPoints with matching m_aRectTypes entries, caching where the walk
 * stopped so the next call can resume there.
 */
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

    using Osa = global::tasqq;
    using PIDV_DigitalLineSeriesDrawType = ElvaRo.RenderingDefinitions.RectType;
    using StringTable = global::jjkxj;
    using HighlightUtils = ElvaRo.Common.InternalExtensions.InternalExtensions;
    using PointDouble2D = ElvaRo.WPF.ChartingMVVM.PointDouble2D;

    /// <summary>
    /// Provides a DigitalLineSeries class.
    /// </summary>
    [Serializable]
    [Description("Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data. Can be only used with Linear axis and DirectX11 engine.")]
    public class DigitalLineSeries
        : BlockSeriesBase<uint[]>
        , ILevelTriggable
        , ISingleLineSeriesSolveResultReturningSeries
        , IDataReader
        , IRealtimeShiftable
        , ITrackable
        , ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble2D>
    {
        /// <summary>
        /// Column indices into a row of m_aBinPoints; IsPositionOver reads column 0 as left X, 1 as
        /// top Y, 2 as right X and 3 as bottom Y, the same order as these values.
        /// </summary>
        internal const int RECT_LEFT = 0, RECT_TOP = 1, RECT_RIGHT = 2, RECT_BOTTOM = 3;
        /// <summary>
        /// Default samples per X unit, so by default each bit is one X unit wide.
        /// </summary>
        const double cdSamplingFreq = 1.0;

        /// <summary>
        /// Samples per X unit; every bit's X is m_dFirstSampleTimeStamp + bitIndex / this value, so
        /// at 1000 bit 250 lies 0.25 after the first timestamp.
        /// </summary>
        internal double m_dSamplingFrequency = cdSamplingFreq;
        /// <summary>
        /// X of global bit 0; OnDataRemoved moves it forward by the dropped bits so the bits that
        /// remain keep their X.
        /// </summary>
        internal double m_dFirstSampleTimeStamp;
        /// <summary>
        /// Y values for a 0 bit and a 1 bit; trigger search, min/max and all point lookups map bits
        /// through these two values.
        /// </summary>
        internal double m_dDigitalLow;
        internal double m_dDigitalHigh = 5.0;
        /// <summary>
        /// Total bits held; AddBits sets it to 32 × total words, so it stays a multiple of 32, and
        /// every bit lookup treats indices at or beyond it as missing.
        /// </summary>
        [NonSerialized]
        internal Int64 m_lActualBitCount;
        /// <summary>
        /// Draw kind for the m_aBinPoints row at the same index; muahu grows it to the bin row
        /// count while keeping the entries already stored, and ProcessSample writes the kind of
        /// each row it opens or reshapes.
        /// </summary>
        [NonSerialized]
        internal PIDV_DigitalLineSeriesDrawType[] m_aRectTypes;
        [NonSerialized]
        internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(128, ColorRD.White);
        /// <summary>
        /// X of the latest level change recorded by ProcessSample; reset to NaN with the rest of
        /// the run state.
        /// </summary>
        [NonSerialized]
        double m_dLastTransitionX = double.NaN;
        /// <summary>
        /// X where the current run of equal bits began; ProcessSample compares m_dLastSampleX minus
        /// this with the X width of one pixel to decide whether a run is wide enough for a bin of
        /// its own.
        /// </summary>
        [NonSerialized]
        double m_dRunStartX = double.NaN;
        /// <summary>
        /// Set when ProcessSample records a level change and cleared once a run outlasts one pixel;
        /// while set, further short toggles are folded into the open bin instead of adding rows.
        /// </summary>
        [NonSerialized]
        bool m_bTransitionPending;
        /// <summary>
        /// Kind of the bin row currently open: Low or High for a flat level, LowHigh for a vertical
        /// edge or merged band, Undefined before the first bin of a full rebuild.
        /// </summary>
        [NonSerialized]
        PIDV_DigitalLineSeriesDrawType m_currentDrawType = PIDV_DigitalLineSeriesDrawType.LowHigh;
        /// <summary>
        /// X of the last bit handed to ProcessSample; for an all-equal word it is the X of bit 31
        /// of that word.
        /// </summary>
        [NonSerialized]
        double m_dLastSampleX = double.NaN;
        /// <summary>
        /// Block, word and bit where the previous muahu walk ended, with the bit value there; a
        /// non-negative block index lets the next call resume from that point instead of rebuilding
        /// all bins.
        /// </summary>
        [NonSerialized]
        int m_iCachedEndDataArrayIndex = -1;
        [NonSerialized]
        int m_iCachedEndIndexInBuffer = -1;
        [NonSerialized]
        int m_iCachedEndBitIndex = -1;
        [NonSerialized]
        bool m_bCachedLastBit;
        /// <summary>
        /// Pixel width and X units per pixel the current bins were built for; a change in either
        /// makes muahu rebuild the bins.
        /// </summary>
        [NonSerialized]
        int m_iCachedWidth = -1;
        [NonSerialized]
        double m_dCachedStep = double.NaN;
        /// <summary>
        /// X of the last sample walked in draw pass 2 of segment 0; later such calls whose range
        /// ends before this X and before the scroll position skip the walk.
        /// </summary>
        [NonSerialized]
        double m_dLastDrawnX = double.MinValue;
        [NonSerialized]
        internal Int64 muahh = -1;

        /// <summary>
        /// This event is triggered when old data samples have been dropped from memory.
        /// </summary>
        [field: NonSerialized]
        [Description("Occurs when old data samples have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
        /// The delegate to use for handlers that receive
        /// the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(System.Object sender, OldDataDroppedDigitalLineSeriesEventArgs e);

        /// <summary>
        /// Creates a new instance of the DigitalLineSeries class.
        /// </summary>
        public DigitalLineSeries()
        {
        }

        /// <summary>
        /// Removes this series from the view's digital line series list only when it is marked
        /// disposed by its owner and the owner, its chart and that list all exist; otherwise the
        /// call does nothing.
        /// </summary>
        internal override void muegk(ChartNode node)
        {
            if (m_bIsDisposedByOwner == false || m_owner == null || m_owner.Chart == null || m_owner.Chart.m_viewXY.m_listDigitalLineSeries == null)
                return;
            m_owner.Chart.m_viewXY.m_listDigitalLineSeries.Remove((DigitalLineSeries)node);
        }

        /// <summary>
        /// Creates a new instance of the DigitalLineSeries class with given ViewXY, AxisX, AxisY.
        /// DigitalLine series is added to the view automatically.
        /// </summary>
        /// <param name="owner">owner view</param>
        /// <param name="axisX">the AxisX to connect to the series</param>
        /// <param name="axisY">the AxisY to connect to the series</param>
        public DigitalLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
        }

        /// <summary>
        /// Constructor wrapper.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Run state and render caches start from the same empty values that Clear and a full
            // render rebuild use.
            ResetDigitalState();
        }

        /// <summary>
        /// Puts the render bookkeeping into its not-drawable state: no bins to render, no active
        /// bin, drawing from row 0 and an unknown points-per-pixel count.
        /// </summary>
        void ResetDrawIndices()
        {
            m_iBinCountToRender = 0; //not drawable
            m_iBinIndexActive = -1;
            m_iBinStartIndexForAllData = 0;
            m_iPointsPerPixel = -1;
        }

        /// <summary>
        /// Returns the bit count, run state, resume position and pixel caches to their empty
        /// values. m_bTransitionPending and m_bCachedLastBit are left alone: muahu clears the
        /// former itself on a rebuild and reads the latter only after a walk has stored it.
        /// </summary>
        void ResetDigitalState()
        {
            ResetDrawIndices();
            m_lActualBitCount = 0;
            m_dLastTransitionX = double.NaN;
            m_dRunStartX = double.NaN;
            m_currentDrawType = PIDV_DigitalLineSeriesDrawType.LowHigh;
            m_dLastSampleX = double.NaN;
            m_iCachedEndDataArrayIndex = -1;
            m_iCachedEndIndexInBuffer = -1;
            m_iCachedEndBitIndex = -1;
            m_iCachedWidth = -1;

            // A NaN cached step makes the next muahu call rebuild the bins, and clearing the wrap
            // flag treats the bin buffer as unwrapped.
            m_bBinDataWrapped = false;
            m_iBinIndexActive = -1;
            m_dCachedStep = double.NaN;
            m_dLastDrawnX = double.MinValue;
        }

        #region IDataReader Members

        /// <summary>
        /// Adds bit data assuming it to be the next data in sequence.
        /// </summary>
        /// <param name="data">Array of uints, each holding 32 bits.</param>
        /// <param name="invalidateChart">Request the chart to draw after this.</param>
        /// <returns>Total count of bits in this series.</returns>
        public Int64 AddBits(uint[] data, bool invalidateChart)
        {
            // The stored bit count is always a whole number of words, 32 per uint, taken from the
            // total word count that AddDataBlock returns.
            int dataArrayCount = AddDataBlock(data, invalidateChart);
            m_lActualBitCount = dataArrayCount * 32L;

            // Publishes the new count through the BitCount dependency property.
            UpdatePointCountBindableProperty();// Update dependency property

            return m_lActualBitCount;
        }

        /// <summary>
        /// Retrieves a sample value at specific sample index.
        /// </summary>
        /// <param name="index">value's index</param>
        /// <returns>value stored at given index</returns>
        public bool GetSampleAtIndex(Int64 index)
        {
            // Goes through the indexer, so an index outside the stored bits throws
            // IndexOutOfRangeException instead of returning false.
            return (this[index]);
        }

        /// <summary>
        /// Gets a sample value at particular index.
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>value stored at given index</returns>
        public bool this[Int64 index]
        {
            get
            {
                // Try to use the cached information first.
                int dataArrayIndex = m_iStartBlockIndexForAllData;
                // The search starts at the oldest block in use; m_aSampleIndex holds the words
                // before a block, so × 32 gives the bits before it, which TryGetBit needs as its
                // starting offset.
                Int64 curTotalBits = m_aSampleIndex[dataArrayIndex] * 32L;
                bool bitValAtIndex;
                if (TryGetBit(index, ref dataArrayIndex, ref curTotalBits, out bitValAtIndex))
                    return (bitValAtIndex);

                // Reached when the index is at or beyond the bit count or lies past the last
                // non-empty block reachable from the start block.
                throw new IndexOutOfRangeException(string.Format(StringTable.mudtt(57075), index));
            }
        }

        #endregion

        #region Module member overrides

        /// <summary>
        /// Sets this series to it's default state
        /// </summary>
        public override void Clear()
        {
            // After the base clear, the digital reset zeros the bit count and render state, and
            // BitCount is republished from the zeroed count.
            base.Clear();

            // Clear of digital line series
            ResetDigitalState();

            UpdatePointCountBindableProperty();// Update dependency property
        }

        #endregion

        #region ILevelTriggable interface implementation

        /// <summary>
        /// Level triggering extended method, allows for a trigger position outside the series range to be found.
        /// </summary>
        /// <param name="trigPosX">output of found position</param>
        /// <param name="trigLevel">trigger level</param>
        /// <param name="seekStartX">start of the seek range</param>
        /// <param name="seekEndX">end of the seek range</param>
        /// <param name="edge">triggering edge</param>
        /// <returns>false if not found</returns>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            // A disposed series refuses the search; the data is read under m_lockDataPoints and
            // refused while m_bModifyingDataPoints is set, with the last update's description
            // appended to the message.
            if (m_bIsDisposedByOwner == true)
                throw new ObjectDisposedException(StringTable.mudtt(57042), StringTable.mudtt(49444));

            lock (m_lockDataPoints)
            {
                if (m_bModifyingDataPoints == true)
                    throw new Exception(StringTable.mudtt(49439) + m_strUsingDataPointLastUpdate);
                int dataArrayIndex;
                int indexInDataArray;
                // Finds the bit at or before seekStartX; mtzsj then scans from the bit after it,
                // so a change between the bit before this one and this one is not reported.
                Int64 globalDataIndex = FindBlockForX(seekStartX, out dataArrayIndex, out indexInDataArray);

                // A negative index is treated as nothing found, with the position set to 0.
                if (globalDataIndex < 0)
                {
                    trigPosX = 0;
                    return false;
                }

                return mtzsj(out trigPosX, globalDataIndex, dataArrayIndex, trigLevel, seekStartX, seekEndX, edge);
            }
        }
        #endregion
        /// <summary>
        /// Calculates the X position of a sample from its index.
        /// </summary>
        /// <param name="sampleIndex">Sample position.</param>
        /// <returns>Timestamp of sample.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal double GetSeriesXFromIndex(Int64 sampleIndex)
        {
            // Bit index to X: with first timestamp 2.0 and 1000 Hz, bit 500 lies at 2.5. This long
            // overload is pure arithmetic, while the int override further down goes through a
            // point lookup.
            return m_dFirstSampleTimeStamp + (sampleIndex / m_dSamplingFrequency);
        }

        /// <summary>
        /// Seek trigger position.
        /// </summary>
        /// <param name="trigPosX">trigger position X</param>
        /// <param name="startIndex">start index</param>
        /// <param name="startBufIndex">start buffer index</param>
        /// <param name="trigLevelY">trigger level</param>
        /// <param name="leftX">left edge</param>
        /// <param name="rightX">right edge</param>
        /// <param name="edge">triggering edge</param>
        /// <returns>true on success</returns>
        internal bool mtzsj(out double trigPosX, Int64 startIndex, int startBufIndex, double trigLevelY, double leftX, double rightX, TriggeringEdge edge)
        {
            // Scans bit pairs (i − 1, i) forward from the bit after startIndex, skipping X before
            // leftX and stopping after rightX. Both TryGetBit calls share one block hint and
            // preceding-bit count, so the walk only moves forward through the blocks.
            Int64 totalBitsIfBufIndex = m_aSampleIndex[startBufIndex] * 32L;
            for (Int64 i = startIndex + 1; i < m_lActualBitCount; i++)
            {
                double xPos = GetSeriesXFromIndex(i);
                if (xPos < leftX)
                    continue;
                if (rightX < xPos)
                    break;

                bool curBitVal, lastBitVal;
                bool lastFound = TryGetBit(i - 1, ref startBufIndex, ref totalBitsIfBufIndex, out lastBitVal);
                bool currentFound = TryGetBit(i, ref startBufIndex, ref totalBitsIfBufIndex, out curBitVal);
                if (lastFound && currentFound)
                {
                    double lasty = lastBitVal ? m_dDigitalHigh : m_dDigitalLow;
                    double yval = curBitVal ? m_dDigitalHigh : m_dDigitalLow;

                    // Bits are compared as levels: rising needs the previous level below
                    // trigLevelY and the current at or above it, falling mirrors this. With levels
                    // 0 and 5, a level of 2.5 fires on every matching change, a level of 0 fires
                    // on falling edges (5 > 0, 0 <= 0) but never on rising ones, and 6 never
                    // fires.
                    if (edge == TriggeringEdge.Raising)
                    {
                        if (lasty < trigLevelY && yval >= trigLevelY)
                        {
                            // The reported X is that of the first bit at the new level.
                            trigPosX = xPos;
                            return true;
                        }
                    }
                    else
                    {
                        if (lasty > trigLevelY && yval <= trigLevelY)
                        {
                            trigPosX = xPos;
                            return true;
                        }
                    }
                }
            }
            // No qualifying change before rightX or the end of the data.
            trigPosX = 0;
            return false;
        }

        /// <summary>
        /// Deletes points in series that are before given x-value.
        /// Series's first sample X stamp value will be changed accordingly if there are data to delete.
        /// </summary>
        /// <param name="xValue">cutting point in samples X value</param>
        /// <param name="compactMemory">If true, compacts point memory usage. Usually the data
        /// is compacted automatically when the memory starts to run out, but you can control
        /// the compacting manually with this parameter.</param>
        public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
        {
            DeletePointsBeforeX(xValue, compactMemory);
        }

        internal override void UpdatePointCountBindableProperty()
        {
            // Publishes the bit count, not a word count, as BitCount.
            SetValue(BitCountProperty, m_lActualBitCount);
        }

        #region QRenderable realization

        /// <summary>
        /// Returns the number of points per pixel between the points nearest startX and walkX, not
        /// an X value. Indices 100 and 400 whose X values give 10 and 110 through mtyav yield 300 /
        /// 100 = 3. The integer part, raised to at least 1, is stored in m_iPointsPerPixel.
        /// </summary>
        internal override double ComputeRenderStartX(double startX, double walkX, float walkXPixels)
        {
            int startPointIndex = SeriesBaseXY.GetNearestIndex(this, startX, m_iActualPointCount);
            int walkPointIndex = SeriesBaseXY.GetNearestIndex(this, walkX, m_iActualPointCount);

            PointDouble2D startp, walkp;
            this.TryGetPoint(startPointIndex, out startp);
            this.TryGetPoint(walkPointIndex, out walkp);

            float dpixels = m_axisX.mtyav(walkp.m_X, false);
            float startPixels = m_axisX.mtyav(startp.m_X, false);
            double indexStep = (walkPointIndex - startPointIndex) / (dpixels - startPixels);
            // Taken as an absolute value, so a negative pixel difference still gives a positive
            // ratio.
            if (indexStep < 0)
                indexStep = -indexStep;
            int newCompareindex = (int)indexStep;
            if (newCompareindex < 1)
                newCompareindex = 1;
            if (newCompareindex != m_iPointsPerPixel)
            {
                m_iPointsPerPixel = newCompareindex;
            }

            return indexStep;
        }

        #endregion QRenderable realization

        #region Series public interface

        /// <summary>
        /// X of the last bit in a block: its first bit is 32 × preceding words, and the block adds
        /// 32 × its word count minus one. With 4 preceding words, 2 words in the block and 100 Hz
        /// from timestamp 0, bits 128..191 give 1.91. A negative preceding count gives
        /// double.MaxValue.
        /// </summary>
        internal override double GetBlockLastX(int dataArrayIndex)
        {
            Int64 totalBits = m_aSampleIndex[dataArrayIndex] * 32L;
            if (totalBits < 0)
                return double.MaxValue;

            return (m_dFirstSampleTimeStamp + (totalBits + m_blocks[dataArrayIndex].Length * 32L - 1) / m_dSamplingFrequency);
        }

        /// <summary>
        /// Gets the number of values in the first data array.
        /// </summary>
        /// <returns>number of values on the buffer</returns>
        internal override int GetOldestBlockPointCount()
        {
            // Counts words, not bits, in the oldest block in use.
            return m_blocks[m_iStartBlockIndexForAllData].Length;
        }

        /// <summary>
        /// Gets the number of bits in the data array at given index.
        /// </summary>
        /// <param name="bufIndex">index of the buffer</param>
        /// <returns>number of bits on the buffer</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal Int64 GetBlockLength(int bufIndex)
        {
            // Null slots count as empty; TryGetBit and TryGetPoint stop walking at the first block
            // of length 0, which is how they find the end of the stored blocks.
            if (m_blocks[bufIndex] == null)
                return 0;
            return m_blocks[bufIndex].Length * 32L;
        }

        /// <summary>
        /// Move all series data structures, so that i-th in buffer becomes 0-th.
        /// </summary>
        /// <param name="i">number of buffers by which to shift the series</param>
        internal override void OnDataRemoved(int newStartBlock, int i)
        {
            // After the base call, i is counted in 32-bit words: the bit count drops by i × 32 and
            // the first timestamp moves forward by those bits, so the remaining bits keep their X
            // (i = 3 at 100 Hz removes 96 bits and adds 0.96). The render end position and pixel
            // step caches are dropped because they refer to the old layout.
            base.OnDataRemoved(newStartBlock, i);
            Int64 precededBits = i * 32L;
            m_lActualBitCount -= precededBits;
            m_dFirstSampleTimeStamp += precededBits / m_dSamplingFrequency;
            m_iCachedEndDataArrayIndex = -1;
            m_iCachedEndIndexInBuffer = -1;
            m_iCachedEndBitIndex = -1;
            m_dCachedStep = double.NaN;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetBlockY(int arrayIndex, int sampleIndex)
        {
            // Returns the whole 32-bit word as a number rather than the level of one bit.
            return m_blocks[arrayIndex][sampleIndex];
        }
        /// <summary>
        /// Builds the point of one bit: sampleIndex picks the word in the block and the global bit
        /// index modulo 32 picks the bit, which works because every block starts on a multiple of
        /// 32 bits; for global bit 70, bit 6 is tested. X comes from the global index.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal PointDouble2D GetBlockPoint(int arrayIndex, int sampleIndex, Int64 globalBitIndex)
        {
            bool bitVal = (m_blocks[arrayIndex][sampleIndex] & (1L << (int)(globalBitIndex % 32))) != 0;
            return new PointDouble2D(GetSeriesXFromIndex(globalBitIndex), bitVal ? m_dDigitalHigh : m_dDigitalLow);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockDataPointCount(uint[] arr)
        {
            // A null block counts as zero words.
            return arr == null ? 0 : arr.Length;
        }

        internal override void CreateBlockStorage()
        {
            base.CreateBlockStorage();
            // One slot per block of the ring; slots stay null until data arrives, which
            // GetBlockLength reports as zero bits.
            m_blocks = new uint[m_iBlockCapacity][];
        }

        /// <summary>
        /// Returns the X of the first stored bit.
        /// </summary>
        internal override double mueio()
        {
            return m_dFirstSampleTimeStamp;
        }

        /// <summary>
        /// Returns the X of the last stored bit, found through the point lookup.
        /// </summary>
        internal override double mueip()
        {
            return GetSeriesDataPointFromIndex(m_lActualBitCount - 1).m_X;
        }

        /// <summary>
        /// Resolves an int index through the full point lookup, which walks the blocks, unlike the
        /// inline long overload above.
        /// </summary>
        internal override double GetSeriesXFromIndex(int index)
        {
            return GetSeriesDataPointFromIndex(index).m_X;
        }

        internal override void PrepareForRendering(double isMinX, double isMaxX, int segIndex)
        {
            base.PrepareForRendering(isMinX, isMaxX, segIndex);

            if (IsHighlighted() == true)
            {
                if (m_mouseHighlight == ElvaRo.WPF.ChartingMVVM.Highlight.Blink)
                    return;
                HighlightUtils.ToColorRD(DefaultColors.SimpleHighlightGradient);
            }
        }

        /// <summary>
        /// Converts an X value into a global bit index clamped to one block. X at or before the
        /// first timestamp, or before the block's first bit, gives 0. X at or after the block's
        /// last bit gives that last bit. Otherwise the offset is truncated: with 64 preceding bits
        /// at 10 Hz from 0 the block starts at 6.4, and 7.05 gives 64 + truncate(6.5) = 70.
        /// </summary>
        internal Int64 muahn(int dataArrayIndex, double xValue)
        {
            if (xValue <= m_dFirstSampleTimeStamp)
                return 0;

            Int64 totalBits = m_aSampleIndex[dataArrayIndex] * 32L;
            double dataArrayFirstX = GetSeriesXFromIndex(totalBits);

            if (xValue < dataArrayFirstX)
            {
                return 0;
            }

            uint[] tmpData = m_blocks[dataArrayIndex];

            Int64 arrayLastIndex = totalBits + (tmpData.Length * 32L) - 1;
            double arrayLastX = GetSeriesXFromIndex(arrayLastIndex);
            if (arrayLastX <= xValue)
            {
                return ((totalBits + tmpData.Length * 32) - 1);
            }

            return (Int64)(totalBits + ((xValue - dataArrayFirstX) * m_dSamplingFrequency));
        }

        /// <summary>
        /// Finds the block holding xValue and the bit at or before it. X at or before the first
        /// timestamp, or an empty series, gives bit 0 in the oldest block. X past the end gives the
        /// last bit, the last added block and its last word. Otherwise a binary search over block
        /// indices keeps the last block whose first bit lies at or before xValue; bufferIndex stays
        /// 0 on that path.
        /// </summary>
        internal Int64 FindBlockForX(double xValue, out int dataIndex, out int bufferIndex)
        {
            bufferIndex = 0;
            // xValue before 1st sample
            if (xValue <= m_dFirstSampleTimeStamp || m_lActualBitCount < 1)
            {
                dataIndex = m_iStartBlockIndexForAllData;
                return 0;
            }

            // The end used here is one sample interval past the last bit's X, so X between the
            // last bit and that point still goes through the search.
            double fullAreaXMaxValue = GetSeriesXFromIndex(m_lActualBitCount);
            // xValue after last data sample
            if (fullAreaXMaxValue < xValue)
            {
                dataIndex = GetLastAddedBlockIndex();
                bufferIndex = m_blocks[dataIndex].Length - 1;
                return (m_lActualBitCount - 1);
            }

            int Left = m_iStartBlockIndexForAllData;
            int Right = GetLastAddedBlockIndex();

            while (Left != Right)
            {
                // Rounding the middle up makes Left = midIndex always shrink the range: with Left
                // 2 and Right 3 the middle is 3, whereas rounding down would keep Left at 2
                // forever when xValue lies in block 2 or later.
                int midIndex = (int)Math.Ceiling((Left + Right) / 2.0);

                double minX = m_dFirstSampleTimeStamp + ((double)m_aSampleIndex[midIndex] * 32) / m_dSamplingFrequency;

                if (xValue < minX)
                {
                    Right = midIndex - 1;
                }
                else
                {
                    Left = midIndex;
                }
            }

            dataIndex = Left;
            return muahn(dataIndex, xValue);
        }

        /// <summary>
        /// Not implemented, returns -1.
        /// </summary>
        /// <param name="xValue">x value</param>
        /// <returns>not implemented, returns -1</returns>
        internal override int FindLastBlockIndex(double xValue)
        {
            return -1;
        }

        /// <summary>
        /// Returns NaN instead of throwing when no point exists at the index.
        /// </summary>
        double IDataReader.getX(int sampleIndex)
        {
            PointDouble2D point;
            if (TryGetPoint(sampleIndex, out point))
                return point.m_X;
            return (double.NaN);
        }

        /// <summary>
        /// Returns NaN when mtzsd reports no value for the index.
        /// </summary>
        double IDataReader.getY(int index)
        {
            double dValue;
            if (mtzsd(index, out dValue))
                return dValue;
            return (double.NaN);
        }

        int IDataReader.getPointCount()
        {
            return m_iActualPointCount;
        }

        /// <summary>
        /// Depends only on the final pixel step: a step of 4 pixels gives 0.5.
        /// </summary>
        internal override float uwnvn(float totalXPixels, double totalXRangeAbs, float finalXStepPixels)
        {
            return (2.0f / finalXStepPixels);
        }

        /// <summary>
        /// Starts from -1 and adds twice the sum of the background step as a fraction of the total
        /// pixel width and the X offset from summPreviousSpacesXValue as a fraction of totalXRange,
        /// scaled by stepXPixels; yOffset is not used.
        /// </summary>
        internal override float CalculateDeviceX(float totalXRangeAbsPixels, float stepXPixels, float stepXPixelsParamBG, double min, double summPreviousSpacesXValue, double totalXRange, float yOffset)
        {
            return -1 + (float)(2.0 * ((stepXPixelsParamBG / totalXRangeAbsPixels)
                            + ((min - summPreviousSpacesXValue) / totalXRange) * stepXPixels));
        }

        /// <summary>
        /// Gets the minimum and maximum values in given x range. Data samples are checked one by one
        /// until both digital levels have been found.
        /// </summary>
        /// <param name="yMin">minimum value output</param>
        /// <param name="yMax">maximum value output</param>
        /// <param name="xRangeMin">x range min</param>
        /// <param name="xRangeMax">x range max</param>
        /// <param name="ignoreZeros">ignore zeros or not</param>
        /// <returns>true on success</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if (m_bIsDisposedByOwner == true)
                throw new ObjectDisposedException(StringTable.mudtt(49596), StringTable.mudtt(49550));
            if (m_lActualBitCount < 1)
            {
                yMin = double.NaN; yMax = double.NaN;
                return false;
            }

            int dataIndex, bufferIndex;
            // Both range ends are turned into bit indices with FindBlockForX, so ends outside the
            // data clamp to the first or last bit; the bits between them are read with a block
            // hint that only moves forward.
            Int64 minSampleIndex = FindBlockForX(xRangeMin, out dataIndex, out bufferIndex);

            if (minSampleIndex < 0)
            {
                minSampleIndex = 0;
                dataIndex = 0;
                bufferIndex = 0;
            }

            bool foundZero = false, foundOne = false;
            bool curBit;
            int curDataIndex;
            Int64 curTotalBits;

            int maxDataIndex;
            int maxBufferIndex;
            Int64 maxSampleIndex = FindBlockForX(xRangeMax, out maxDataIndex, out maxBufferIndex);
            curDataIndex = dataIndex;
            curTotalBits = m_aSampleIndex[curDataIndex] * 32;

            // The loop stops as soon as both a 0 and a 1 have been seen, so a range that toggles
            // early costs only a few reads.
            for (Int64 i = minSampleIndex; i <= maxSampleIndex; i++)
            {
                if (TryGetBit(i, ref curDataIndex, ref curTotalBits, out curBit))
                {
                    if (curBit)
                        foundOne = true;
                    else
                        foundZero = true;

                    // Found both extreme values. 
                    if (foundOne && foundZero)
                        break;
                }
            }

            // A range of only ones gives DigitalHigh for both outputs and only zeros gives
            // DigitalLow for both; once the series has bits the method returns true.
            yMin = foundZero ? m_dDigitalLow : m_dDigitalHigh;
            yMax = foundOne ? m_dDigitalHigh : m_dDigitalLow;

            return true;
        }

        /// <summary>
        /// Get boolean value at given global data index.
        /// </summary>
        /// <param name="index">Global data index.</param>
        /// <param name="dataArrayIndex">Suggestion of data array where the data should be searched from.
        /// Contains also the actual index of the data array where the data was found.</param>
        /// <param name="totalBitsPreceding">Number of bits in all the previous data arrays.</param>
        /// <param name="result">Ouput result.</param>
        private bool TryGetBit(Int64 index, ref int dataArrayIndex, ref Int64 totalBitsPreceding, out bool result)
        {
            // Walks forward from the hinted block, adding each block's bits to totalBitsPreceding,
            // until the block holding index is found or an empty block ends the walk; the ring
            // index wraps from m_iBlockCapacity to 0. The hint must not be past the target block
            // and the count must match the hint, because the walk never goes back. On success both
            // are left at the found block, so reads of increasing indices resume cheaply.
            result = false;
            if (m_lActualBitCount <= index)
                return false;

            int i = dataArrayIndex;
            Int64 length = GetBlockLength(i);
            while (length > 0)
            {
                if (index < (totalBitsPreceding + length))
                {
                    dataArrayIndex = i;

                    // With 64 bits before the block, index 70 reads word (70 − 64) / 32 = 0 and
                    // bit 70 % 32 = 6; the modulo works because every block starts on a multiple
                    // of 32.
                    uint curData = m_blocks[i][(index - totalBitsPreceding) / 32];

                    int curBitIndex = (int)(index % 32);
                    result = (curData & (1 << curBitIndex)) != 0;
                    return true;
                }

                totalBitsPreceding += length;
                i += 1;
                if (i >= m_iBlockCapacity)
                    i = 0;

                length = GetBlockLength(i);
            }

            return (false);
        }

        /// <summary>
        /// Gets the index of the sample with given index.
        /// </summary>
        /// <param name="globalBitIndex">global bit index</param>
        /// <param name="dataArrayIndex">suggestion of data array where the data should be searched from.
        /// contains also the actual FIFO index of the data array where the sample was found</param>
        /// <param name="globalSampleIndex">number of samples (not bits) preceding the suggested data array; updated while searching.</param>
        /// <param name="point">a point of the sample if it was found</param>
        /// <param name="clampYtoAxis">clip the samples that are outside the current Y-axis range</param>
        /// <param name="searchBackwards">search through the data arrays in backward direction</param>
        /// <returns>true if the sample with given index was found, false otherwise</returns>
        internal bool TryGetPoint(Int64 globalBitIndex, ref int dataArrayIndex, ref int globalSampleIndex, out PointDouble2D point, bool clampYtoAxis, bool searchBackwards = false)
        {
            // Same walk as TryGetBit but counted in words: globalSampleIndex is the number of
            // words before the hinted block and the target word is globalBitIndex / 32. A found
            // point gets the bit's X and level, and both hint values are updated in place so calls
            // with increasing indices continue from the last block.
            point = new PointDouble2D(double.NaN, double.NaN);

            if (searchBackwards == false)
            {
                if (m_lActualBitCount <= globalBitIndex)
                    return false;

                int globalDataIndex = (int)(globalBitIndex / 32);
                int tempIndex = dataArrayIndex;
                Int64 len = GetBlockLength(tempIndex);
                while (len > 0)
                {
                    if (globalDataIndex < (globalSampleIndex + (len / 32)))
                    {
                        dataArrayIndex = tempIndex;
                        point = GetBlockPoint(tempIndex, globalDataIndex - globalSampleIndex, globalBitIndex);
                        // With clampYtoAxis a level below the Y axis minimum becomes the minimum
                        // and one above the maximum becomes the maximum; DigitalHigh 5 on an axis
                        // 0..3 is returned as 3.
                        if (clampYtoAxis)
                        {
                            if (point.m_Y < m_axisY.m_dMinimum)
                            {
                                point.m_Y = m_axisY.m_dMinimum;
                            }
                            else if (m_axisY.m_dMaximum < point.m_Y)
                            {
                                point.m_Y = m_axisY.m_dMaximum;
                            }
                        }
                        return true;
                    }

                    globalSampleIndex += (int)(len / 32);
                    tempIndex += 1;
                    if (tempIndex >= m_iBlockCapacity)
                        tempIndex = 0;

                    len = GetBlockLength(tempIndex);
                }
            }
            else
            {
                // The backward search moves to lower blocks, subtracting word counts from
                // globalSampleIndex and wrapping below 0 to the block before m_iNextBlockAddIndex;
                // a block is accepted only when the target word does not lie before its start.
                if (m_lActualBitCount <= globalBitIndex)
                    return false;

                int globalDataIndex = (int)(globalBitIndex / 32);
                int tempIndex = dataArrayIndex;
                Int64 len = GetBlockLength(tempIndex);
                while (len > 0)
                {
                    if (globalDataIndex < (globalSampleIndex + (len / 32)))
                    {
                        dataArrayIndex = tempIndex;
                        if (0 <= globalDataIndex - globalSampleIndex)
                        {
                            point = GetBlockPoint(tempIndex, globalDataIndex - globalSampleIndex, globalBitIndex);
                            if (clampYtoAxis)
                            {
                                if (point.m_Y < m_axisY.m_dMinimum)
                                {
                                    point.m_Y = m_axisY.m_dMinimum;
                                }
                                else if (m_axisY.m_dMaximum < point.m_Y)
                                {
                                    point.m_Y = m_axisY.m_dMaximum;
                                }
                            }
                            return true;
                        }
                    }

                    globalSampleIndex -= (int)(len / 32);
                    tempIndex -= 1;
                    if (tempIndex < 0)
                        tempIndex = m_iNextBlockAddIndex - 1;

                    len = GetBlockLength(tempIndex);
                }
            }
            return (false);
        }

        /// <summary>
        /// Gets the FIFO index of data array and sample index inside it of the sample of given index.
        /// </summary>
        /// <param name="index">global bit index</param>
        /// <param name="bufferIndex">data array index [output]</param>
        /// <param name="indexInBuffer">sample (not bit) index inside the found data array [output]</param>
        /// <returns>true iff the sample of given index was found</returns>
        internal bool mtzse(Int64 index, out int bufferIndex, out int indexInBuffer)
        {
            // Maps a global bit index to a ring block and a word offset by binary search over the
            // blocks in use. When those blocks wrap past the end of the ring, the bit ranges
            // decide whether the index lies in the part from slot 0 to the last block or from the
            // start block to the ring end, and the search is limited to that part; outside both it
            // returns false with both outputs -1.
            bufferIndex = indexInBuffer = -1;
            int dataArrayIndex = m_iStartBlockIndexForAllData;
            int lastDataArrayIndex = (dataArrayIndex + m_iBlocksInUseCount - 1) % m_iBlockCapacity;
            if (lastDataArrayIndex < dataArrayIndex)
            {

                if (m_aSampleIndex[0] * 32L <= index && index <= m_aSampleIndex[lastDataArrayIndex] * 32L + GetBlockLength(lastDataArrayIndex) - 1)
                {
                    dataArrayIndex = 0;
                }
                else if (m_aSampleIndex[dataArrayIndex] * 32L <= index && index <= m_aSampleIndex[m_iBlockCapacity - 1] * 32L + GetBlockLength(m_iBlockCapacity - 1) - 1)
                {
                    lastDataArrayIndex = m_iBlockCapacity - 1;
                }
                else
                {
                    return false;
                }
            }

            while (dataArrayIndex != lastDataArrayIndex)
            {
                // Upward rounding again keeps the lower bound moving so the loop ends.
                int midIndex = (int)Math.Ceiling((dataArrayIndex + lastDataArrayIndex) / 2.0);
                if (index < m_aSampleIndex[midIndex] * 32L)
                    lastDataArrayIndex = midIndex - 1;
                else
                    dataArrayIndex = midIndex;
            }
            bufferIndex = dataArrayIndex;

            // The word offset is the bits past the block start divided by 32: 100 bits into a
            // block give word 3.
            indexInBuffer = (int)((index - m_aSampleIndex[bufferIndex] * 32L) / 32);
            // Correct the sample index, it can exceed the data array row index, when index is in between 
            // two data array rows.
            if (m_blocks[bufferIndex].Length <= indexInBuffer)
                indexInBuffer = m_blocks[bufferIndex].Length - 1;
            if (indexInBuffer < 0)
                indexInBuffer = 0;
            return true;
        }

        /// <summary>
        /// Gets the FIFO index of the data array for given x coordinate.
        /// </summary>
        /// <param name="xValue">x coordinate</param>
        /// <param name="indexInBuffer">sample index inside the found data array [output]</param>
        /// <returns>the FIFO index of the data array for given x coordinate or -1 in case of an error</returns>
        private int FindDataArrayIndex(double xValue, out int indexInBuffer)
        {
            // X before the first timestamp maps to the oldest block and word 0; otherwise the
            // truncated bit index goes to mtzse, and a failure there gives -1 for both block and
            // word. At 10 Hz from 0, X 3.27 becomes bit 32.
            Int64 globalBitIndex = (Int64)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            if (globalBitIndex < 0)
            {
                indexInBuffer = 0;
                return m_iStartBlockIndexForAllData;
            }

            int result;
            if (mtzse(globalBitIndex, out result, out indexInBuffer))
                return result;
            indexInBuffer = -1;
            return -1;
        }

        /// <summary>
        /// Prepares the bins for the X range isMinX..isMaxX. It works out the X width of one pixel,
        /// decides whether the bins can be extended from the cached end position or must be rebuilt
        /// from isMinX, walks the bits up to isMaxX through ProcessSample, then stores the pixel
        /// transform factors and bin indices the draw code reads.
        /// </summary>
        internal void muahu(double isMinX, double isMaxX, int segIndex, int drawPass)
        {
            m_bRenderingDataPacked = true;
            if (m_iBlocksInUseCount < 1)
                return;

            // The axis range under the middle of the requested X range supplies the width when
            // muddt allows it and muddr finds one; otherwise the active axis range is used.
            int middleX = (int)m_axisX.mtyav((isMinX + isMaxX) / 2d, false);
            Osa osa;
            if (m_axisX.muddt() == false || m_axisX.muddr(middleX, segIndex, out osa) == false)
            {
                osa = m_axisX.m_activeAxisRange;
            }

            int width = (int)osa.DrawRectangle.Width;
            double[] yAxisXValues;
            m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out yAxisXValues);
            // newStep is the X span of one pixel of the active range: X 0..10 over 500 pixels
            // gives 0.02; runs shorter than this are merged by ProcessSample.
            double newStep = (yAxisXValues[1] - yAxisXValues[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width;
            if (newStep < 0)
                newStep = -newStep;
            // The log10 of the step difference is above -6 when the step moved by more than 1e-6.
            // An exact match gives negative infinity, which is excluded. A NaN cached step is
            // handled by the explicit IsNaN test.
            double pixelStep = Math.Log10(Math.Abs(newStep - m_dCachedStep));
            if ((m_aBinPoints == null) || (m_iCachedWidth != width) || (double.IsNaN(m_dCachedStep)) || ((double.NegativeInfinity < pixelStep) && (-6 < pixelStep)))
            {
                // A rebuild resizes the bins for the new width, forces a full refill from the
                // blocks, drops the resume position and last drawn X, and grows m_aRectTypes to
                // the bin row count while keeping the kinds already stored.
                m_iCachedWidth = width;
                UpdateBinSize(width);
                m_bRefreshAllDDFromBlocks = true;
                m_iCachedEndDataArrayIndex = -1;
                m_dCachedStep = newStep;
                m_dLastDrawnX = double.MinValue;

                int drawTypeCount = m_aBinPoints.GetLength(0);
                if (m_aRectTypes == null)
                    m_aRectTypes = new PIDV_DigitalLineSeriesDrawType[drawTypeCount];
                else if (m_aRectTypes.Length < drawTypeCount)
                {
                    PIDV_DigitalLineSeriesDrawType[] newDrawTypes = new PIDV_DigitalLineSeriesDrawType[drawTypeCount];
                    Array.Copy(m_aRectTypes, 0, newDrawTypes, 0, m_aRectTypes.Length);
                    m_aRectTypes = newDrawTypes;
                }
            }
            // cur0 is the last bin row; the next row to write follows the active one and wraps to
            // 0, which marks the bin buffer as wrapped.
            int cur0 = m_aBinPoints.GetLength(0) - 1;

            int curDrawable = m_iBinIndexActive + 1;
            if (cur0 < curDrawable) //buffer 0 contains (maybe) not yet used buffers
            {
                curDrawable = 0;
                m_bBinDataWrapped = true;
            }
            // When isMaxX is at or before the left X of the oldest bin, the bins lie ahead of the
            // view; this, or a change of width, scroll mode or axis reversal, forces a full
            // refill.
            bool isShiftedData = isMaxX <= m_aBinPoints[m_iBinStartIndexForAllData, 0];
            m_bRefreshAllDDFromBlocks |= ((width != m_fLastAvailableWidth) || (m_axisX.m_enumScrollMode != m_lastXAxisScrollMode) || ((m_axisX.m_bReversed != m_bLastXAxisReverseStatus)) || isShiftedData);

            // In draw pass 2 of segment 0, a range that ends before the scroll position and before
            // the last X already drawn needs no new walk, unless a full refill is pending.
            bool skipUpdate = m_bRefreshAllDDFromBlocks == false && drawPass == 2 && segIndex == 0 && isMaxX < m_axisX.m_dScrollPos && isMaxX < m_dLastDrawnX;

            // The walk runs only when points were added since the last full update or a refill is
            // requested; otherwise only the transform factors below are refreshed.
            if (skipUpdate == false && (m_bPointsAddedSinceCursorResolverFullUpdate || m_bRefreshAllDDFromBlocks))
            {
                m_fLastAvailableWidth = width;
                m_lastXAxisScrollMode = m_axisX.m_enumScrollMode;
                m_bLastXAxisReverseStatus = m_axisX.m_bReversed;

                m_dPrevUpdateXMin = isMinX;
                m_dPrevUpdateXMax = isMaxX;

                // Resume position from the previous walk: the block, word and bit where it stopped
                // and the bit value there.
                int curIndex = m_iCachedEndDataArrayIndex;
                int indexInBuffer = m_iCachedEndIndexInBuffer;
                int indexOfSampleInBuffer = m_iCachedEndBitIndex;
                bool prevBit = m_bCachedLastBit;

                // Resuming needs a stored end position; it is abandoned when the bin row mjlpw
                // returns for isMinX starts to the right of isMinX while isMinX lies inside the
                // data.
                bool restart = 0 <= m_iCachedEndDataArrayIndex;
                if (restart == true)
                {
                    int nearest = mjlpw(isMinX);
                    if (0 <= nearest && isMinX < m_aBinPoints[nearest, 0] && m_dFirstSampleTimeStamp <= isMinX)
                        restart = false;
                }

                // A full rebuild restarts from isMinX: it resets the run state, makes row 0 the
                // active bin and locates the start block, word and bit; a range ending before the
                // first sample, or an X that mtzse cannot place, leaves nothing to render.
                if ((restart == false) || (m_bRefreshAllDDFromBlocks == true))
                {
                    ResetDigitalState();

                    if (isMaxX < m_dFirstSampleTimeStamp)
                    {
                        m_iBinCountToRender = 0;
                        return;
                    }

                    curIndex = FindDataArrayIndex(isMinX, out indexInBuffer);
                    if (curIndex < 0)
                    {
                        m_iBinCountToRender = 0;
                        return;
                    }

                    // Initial conditions.
                    double curDataBeginning = m_dFirstSampleTimeStamp + (((Int64)m_aSampleIndex[curIndex] + indexInBuffer) * 32) / m_dSamplingFrequency;
                    // Bit offset within the start word, floored at 0: at 1000 Hz a word starting
                    // at 2.000 and isMinX 2.0105 give bit 10.
                    indexOfSampleInBuffer = (int)((isMinX - curDataBeginning) * m_dSamplingFrequency);
                    if (indexOfSampleInBuffer < 0)
                        indexOfSampleInBuffer = 0;

                    m_dLastTransitionX = double.NaN;
                    m_dRunStartX = double.NaN;
                    m_bTransitionPending = false;
                    m_currentDrawType = PIDV_DigitalLineSeriesDrawType.Undefined;
                    m_dLastSampleX = double.NaN;
                    m_bBinDataWrapped = false;
                    m_iBinIndexActive = 0;

                    curDrawable = m_iBinIndexActive;

                    m_iCachedWidth = width;
                    m_dCachedStep = newStep;
                    restart = false;
                }

                int endIndex;
                int endIndexInBuffer;
                int endIndexOfSampleInBuffer = 31;
                // The end position comes from isMaxX in the same way; if it cannot be placed, the
                // last word of the block before m_iNextBlockAddIndex is used, wrapping to the last
                // ring slot, and all 32 of its bits are walked.
                endIndex = FindDataArrayIndex(isMaxX, out endIndexInBuffer);
                if (endIndex < 0)
                {
                    endIndex = m_iNextBlockAddIndex - 1;
                    if (endIndex < 0)
                        endIndex = m_iBlockCapacity - 1;
                    endIndexInBuffer = m_blocks[endIndex].Length - 1;
                    endIndexOfSampleInBuffer = 31;
                }
                else
                {
                    // endIndexBufBegin is the X of the word after the end word; if isMaxX reaches
                    // it the whole end word is walked, and a computed end bit outside 1..31 falls
                    // back to 31.
                    double endIndexBufBegin = m_dFirstSampleTimeStamp + (((Int64)m_aSampleIndex[endIndex] + endIndexInBuffer + 1) * 32) / m_dSamplingFrequency;
                    if (endIndexBufBegin <= isMaxX) // All samples in this buffer should be processed.
                        endIndexOfSampleInBuffer = 31;
                    else
                    {
                        endIndexOfSampleInBuffer = (int)((isMaxX - endIndexBufBegin) * m_dSamplingFrequency);
                        if (endIndexOfSampleInBuffer <= 0 || 31 < endIndexOfSampleInBuffer)
                            endIndexOfSampleInBuffer = 31;
                    }
                }

                if (restart == false)
                    prevBit = (m_blocks[curIndex][indexInBuffer] & (1L << indexOfSampleInBuffer)) != 0;

                bool noMoreData = false;
                // firstX is the X of the starting bit; the position then steps one bit on,
                // carrying into the next word and the next ring block, and reaching
                // m_iNextBlockAddIndex means there is no newer block, so nothing more is walked.
                double firstX = m_dFirstSampleTimeStamp + (((Int64)m_aSampleIndex[curIndex] + indexInBuffer) * 32 + indexOfSampleInBuffer) / m_dSamplingFrequency;

                indexOfSampleInBuffer++;
                // Get next buffered data.
                if (indexOfSampleInBuffer > 31)
                {
                    indexOfSampleInBuffer = 0;
                    indexInBuffer += 1;
                    if (m_blocks[curIndex].Length <= indexInBuffer)
                    {
                        indexInBuffer = 0;
                        curIndex += 1;
                        if (m_iBlockCapacity <= curIndex)
                            curIndex = 0;

                        noMoreData = curIndex == m_iNextBlockAddIndex;
                    }
                }

                if (noMoreData == false)
                {
                    // A resumed walk keeps its run start; a rebuild, which cleared it to NaN,
                    // starts the run at the first bit.
                    if (double.IsNaN(m_dRunStartX))
                        m_dRunStartX = firstX;

                    if (restart == false)
                    {
                        // On a rebuild the first bin is a flat span one sample wide at the
                        // starting bit's level, from firstX to firstX + 1 / frequency.
                        double x_1 = firstX + 1.0 / m_dSamplingFrequency;
                        // This is the first sample leftwards in this series.
                        if (prevBit == true)
                        {
                            m_currentDrawType = PIDV_DigitalLineSeriesDrawType.High;
                            UpdateBinPointsAndIncreaseIndex(ref curDrawable, firstX, x_1, m_iBinMaxIndex, firstX, m_dDigitalHigh, x_1, m_dDigitalHigh, true);
                            m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.High;
                        }
                        else
                        {
                            m_currentDrawType = PIDV_DigitalLineSeriesDrawType.Low;
                            UpdateBinPointsAndIncreaseIndex(ref curDrawable, firstX, x_1, m_iBinMaxIndex, firstX, m_dDigitalLow, x_1, m_dDigitalLow, true);
                            m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.Low;
                        }
                    }

                    // Only the first word of the walk starts mid-word; every later word starts at
                    // bit 0.
                    int localIndexOfStartSample = indexOfSampleInBuffer;

                    while (true)
                    {
                        // curIndex can reach m_iBlockCapacity after the increment at the end of
                        // the loop, so it wraps to slot 0 here.
                        if (curIndex == m_iBlockCapacity)
                            curIndex = 0;

                        // j is the last word to walk in this block, the end word in the end block
                        // and the block's last word otherwise; j2 starts at the start word, which
                        // is non-zero only in the first block.
                        for (int j = (curIndex != endIndex) ? m_blocks[curIndex].Length - 1 : endIndexInBuffer, j2 = indexInBuffer; j2 <= j; j2++) // For each value in the data array.
                        {
                            int lastBitIndex = (curIndex == endIndex && j2 == endIndexInBuffer) ? endIndexOfSampleInBuffer : 31;
                            double dataArrayLeftX = m_dFirstSampleTimeStamp + ((Int64)m_aSampleIndex[curIndex] + j2) * 32d / m_dSamplingFrequency;

                            uint tmpData = m_blocks[curIndex][j2];
                            bool bitSet = tmpData == uint.MaxValue;
                            // The shortcut applies only to a word walked from bit 0 to bit 31 that
                            // is all zeros or all ones; m_dLastSampleX is set to bit 31's X before
                            // the call so the run length covers the whole word, 2.031 for a word
                            // at 2.000 at 1000 Hz.
                            if (localIndexOfStartSample == 0 && lastBitIndex == 31 && (tmpData == 0 || bitSet))
                            {
                                // All 32 bits have the same value: process them as one sample.
                                m_dLastSampleX = dataArrayLeftX + lastBitIndex / m_dSamplingFrequency;
                                ProcessSample(ref prevBit, ref curDrawable, newStep, dataArrayLeftX, bitSet);
                                continue;
                            }

                            for (int bitIndex = localIndexOfStartSample; bitIndex <= lastBitIndex; bitIndex++) //FIFO data sample
                            {
                                // Bit 0 is the earliest sample in a word, so bitIndex is also the
                                // X offset in sample intervals.
                                bitSet = (tmpData & (1L << bitIndex)) != 0;
                                double x = dataArrayLeftX + bitIndex / m_dSamplingFrequency;
                                m_dLastSampleX = x;
                                ProcessSample(ref prevBit, ref curDrawable, newStep, x, bitSet);
                            }

                            localIndexOfStartSample = 0;
                        }
                        // Blocks after the first are walked from word 0.
                        indexInBuffer = 0;

                        if (curIndex == endIndex)
                            break;
                        curIndex += 1;
                    }

                    // Only the pass 2, segment 0 walk records the last drawn X read by the skip
                    // test above.
                    if (drawPass == 2 && segIndex == 0)
                        m_dLastDrawnX = m_dLastSampleX;

                    // The end position and last bit are cached so the next call can resume after
                    // them, and both refill flags are cleared.
                    m_iCachedEndDataArrayIndex = endIndex;
                    m_iCachedEndIndexInBuffer = endIndexInBuffer;
                    m_iCachedEndBitIndex = endIndexOfSampleInBuffer;
                    m_bCachedLastBit = prevBit;
                    m_bPointsAddedSinceCursorResolverFullUpdate = false;
                    m_bRefreshAllDDFromBlocks = false;
                }
            }

            // X uses the axis X factor, negated with the right edge as origin when the axis is
            // reversed and taken as is with the left edge otherwise.
            m_dXFactor = m_axisX.mudcx.XFactor;
            if (m_axisX.m_bReversed == true)
            {
                m_dXFactor = -m_dXFactor;
                m_fEdgeHorizontal = m_axisX.m_activeAxisRange.DrawRectangle.Right;
            }
            else
            {
                m_fEdgeHorizontal = m_axisX.m_activeAxisRange.DrawRectangle.Left;
            }

            float viewTop2, viewHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out viewTop2, out viewHeight);
            // Y maps value span to pixel height with a negative factor so larger values go up: a
            // 200-pixel segment for axis 0..5 gives -40 per unit with the origin at the segment
            // bottom; a reversed axis flips the sign and keeps the top as origin.
            m_dYFactor = -viewHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
            m_fEdgeVertical = viewTop2;

            if (m_axisY.m_bReversed == true)
            {
                m_dYFactor = -m_dYFactor;
            }
            else
            {
                m_fEdgeVertical += viewHeight;
            }

            // If rows were added, the active row becomes the last one written, wrapping to cur0
            // when the next row was 0; once the buffer has wrapped, the oldest row is the one
            // after the active row.
            if (curDrawable != m_iBinIndexActive) //something added
            {
                m_iBinIndexActive = curDrawable - 1;
                if (m_iBinIndexActive < 0)
                    m_iBinIndexActive = cur0;
                if (m_bBinDataWrapped == true) //buffer 0 contents shifted but not yet reached
                {
                    m_iBinStartIndexForAllData = m_iBinIndexActive + 1;
                    if (cur0 < m_iBinStartIndexForAllData)
                        m_iBinStartIndexForAllData = 0;
                }
            }

            //indicate we have drawn last added data
            UpdateStartIndexAndColumnCount(isMinX);

            //Try to detect if no points can be drawn ->this helps for ScrollMode::Scope
            if (isMaxX < m_aBinPoints[m_iDrawStartIndex, 0])
                m_iBinCountToRender = 0;//not drawable
            // Nothing is rendered when isMaxX lies before the first drawn bin or the active bin
            // ends before isMinX.
            if (m_aBinPoints[m_iBinIndexActive, 2] < isMinX)
                m_iBinCountToRender = 0;//not drawable
        }

        /// <summary>
        /// Merges one sample into the bins. A run of equal bits gets its own flat bin only once it
        /// is longer than newStep. A level change closes the open bin at x and adds a zero-width
        /// LowHigh edge plus a new flat bin, unless a change was just recorded and the run since is
        /// shorter than a pixel, in which case the toggle is folded into the open bin as a
        /// full-height band.
        /// </summary>
        void ProcessSample(ref bool prevBit, ref int curDrawable, double newStep, double x, bool curBit)
        {
            if (curBit == prevBit)
            {
                // A run wider than one pixel ends any pending transition: after an edge bin a flat
                // bin opens from the run start to this sample at the current level, otherwise the
                // open flat bin is stretched to this sample.
                if (newStep < m_dLastSampleX - m_dRunStartX)
                {
                    m_bTransitionPending = false;

                    if (m_currentDrawType == PIDV_DigitalLineSeriesDrawType.LowHigh)
                    {
                        if (curBit == true)
                        {
                            m_currentDrawType = PIDV_DigitalLineSeriesDrawType.High;
                            UpdateBinPointsAndIncreaseIndex(ref curDrawable, m_dRunStartX, m_dLastSampleX, m_iBinMaxIndex, m_dRunStartX, m_dDigitalHigh, m_dLastSampleX, m_dDigitalHigh, true);
                            m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.High;
                        }
                        else
                        {
                            m_currentDrawType = PIDV_DigitalLineSeriesDrawType.Low;
                            UpdateBinPointsAndIncreaseIndex(ref curDrawable, m_dRunStartX, m_dLastSampleX, m_iBinMaxIndex, m_dRunStartX, m_dDigitalLow, m_dLastSampleX, m_dDigitalLow, true);
                            m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.Low;
                        }
                    }
                    else
                    {
                        m_aBinPoints[m_iBinIndexActive, 2] = m_dLastSampleX;
                    }
                }
            }
            else
            {
                // At 1000 Hz with newStep 0.01, a change at 0.002 with nothing pending closes the
                // open bin at 0.002, adds an edge at 0.002 and a zero-width flat bin, and sets the
                // pending flag; a second change at 0.005, only 0.003 later, finds that flat bin
                // narrower than 0.01 and turns it into a LowHigh band ending at 0.005.
                if (m_bTransitionPending == false || newStep < m_dLastSampleX - m_dRunStartX)
                {
                    m_aBinPoints[m_iBinIndexActive, 2] = x;
                    m_bTransitionPending = true;
                    m_dLastTransitionX = x;
                    m_currentDrawType = PIDV_DigitalLineSeriesDrawType.LowHigh;
                    // The edge row has zero width with DigitalHigh in column 1 and DigitalLow in
                    // column 3, so it is a vertical line at x.
                    UpdateBinPointsAndIncreaseIndex(ref curDrawable, x, x, m_iBinMaxIndex, x, m_dDigitalHigh, x, m_dDigitalLow, true);
                    m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.LowHigh;

                    m_dRunStartX = m_dLastSampleX;

                    if (curBit == true)
                    {
                        m_currentDrawType = PIDV_DigitalLineSeriesDrawType.High;
                        UpdateBinPointsAndIncreaseIndex(ref curDrawable, x, m_dLastSampleX, m_iBinMaxIndex, x, m_dDigitalHigh, m_dLastSampleX, m_dDigitalHigh, true);
                        m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.High;
                    }
                    else
                    {
                        m_currentDrawType = PIDV_DigitalLineSeriesDrawType.Low;
                        UpdateBinPointsAndIncreaseIndex(ref curDrawable, x, m_dLastSampleX, m_iBinMaxIndex, x, m_dDigitalLow, m_dLastSampleX, m_dDigitalLow, true);
                        m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.Low;
                    }
                }
                else if (m_currentDrawType == PIDV_DigitalLineSeriesDrawType.Low || m_currentDrawType == PIDV_DigitalLineSeriesDrawType.High)
                {
                    // Segment narrower than one pixel: turn it into a transition.
                    if (m_aBinPoints[m_iBinIndexActive, 2] - m_aBinPoints[m_iBinIndexActive, 0] < newStep)
                    {
                        m_currentDrawType = PIDV_DigitalLineSeriesDrawType.LowHigh;

                        m_aBinPoints[m_iBinIndexActive, 1] = m_dDigitalHigh;
                        m_aBinPoints[m_iBinIndexActive, 3] = m_dDigitalLow;
                        m_aBinPoints[m_iBinIndexActive, 2] = x;
                        m_aRectTypes[m_iBinIndexActive] = PIDV_DigitalLineSeriesDrawType.LowHigh;
                    }
                    else
                    {
                        // A flat bin already wider than a pixel is closed at x and followed by a
                        // zero-width edge instead.
                        m_aBinPoints[m_iBinIndexActive, 2] = x;
                        UpdateBinPointsAndIncreaseIndex(ref curDrawable, x, x, m_iBinMaxIndex, x, m_dDigitalHigh, x, m_dDigitalLow, true);
                    }
                }
                else
                {
                    // An open edge or band extends to x, so consecutive short toggles stay in one
                    // row.
                    m_aBinPoints[m_iBinIndexActive, 2] = x;
                }

                // Every level change restarts the run at the current sample and records the new
                // level.
                m_dRunStartX = m_dLastSampleX;
                prevBit = curBit;
            }
        }

        internal override void FreeDrawData(bool forceAll = false)
        {
            base.FreeDrawData(forceAll);
            // A forced free also resets the run state and end position, so the next render
            // rebuilds from the blocks.
            if (forceAll)
            {
                ResetDigitalState();
                m_iCachedEndDataArrayIndex = -1;
                m_iCachedEndIndexInBuffer = -1;
                m_iCachedEndBitIndex = -1;
            }
        }

        internal override void OnXrangeUpdated()
        {
            if (m_blocks != null)
            {
                // m_bModifyingDataPoints is cleared around the lookup of the last bit's point and
                // restored afterwards, and m_stat.XMax takes that point's X.
                bool oldValDataChanged = m_bModifyingDataPoints;
                m_bModifyingDataPoints = false;
                PointDouble2D lastPoint = GetSeriesDataPointFromIndex(m_lActualBitCount - 1);
                m_stat.XMax = lastPoint.m_X;
                m_bModifyingDataPoints = oldValDataChanged;
            }
        }

        #endregion

        #region Tracking

        /// <summary>
        /// Checks if given position is over the series.
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="useDIP">true if given coordinates are resolution independent</param>
        /// <returns>true if the position is over the series</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (m_bIsDisposedByOwner == true)
                throw new ObjectDisposedException(StringTable.mudtt(49626), StringTable.mudtt(49917));

            // Only y is converted from DIPs here; x is passed to CoordToValue with useDIP instead.
            if (useDIP)
                y = (int)DpiHelper.DipToPx(y, false);

            double xValue, yValue;
            if (m_chart != null && m_axisX != null && m_axisY != null && 0 < m_iActualPointCount && m_axisX.CoordToValue(x, out xValue, false, useDIP) && m_axisY.CoordToValue(y, out yValue))
            {
                // mjlpw gives the bin row for xValue; a negative result means no row and no hit.
                int index = mjlpw(xValue);
                if (index < 0)
                    return false;

                double[] xyRange;
                m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out xyRange);
                // The hit tolerance is half of line width plus 2 pixels on each axis, converted
                // into values: line width 1 at 0.02 X units per pixel gives 0.02 × 3 / 2 = 0.03.
                // The Y scale comes from pixels 0 and 1000.
                double deltax = (xyRange[1] - xyRange[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width * (m_dLineWidth + 2) / 2;
                if (deltax < 0)
                    deltax = -deltax;
                m_axisY.CoordsToValues(new float[] { 0, 1000 }, out xyRange);
                double deltay = (xyRange[1] - xyRange[0]) / 1000 * (m_dLineWidth + 2) / 2;
                if (deltay < 0)
                    deltay = -deltay;

                // Column 1 is the top and column 3 the bottom of a row, both shifted by m_dOffset;
                // a flat bin has equal top and bottom, so the Y test becomes the tolerance band
                // around its level.
                double left = m_aBinPoints[index, 0];
                double top = m_aBinPoints[index, 1] + m_dOffset;
                double right = m_aBinPoints[index, 2];
                double bottom = m_aBinPoints[index, 3] + m_dOffset;

                if (left - deltax <= xValue && xValue <= right + deltax && bottom - deltay <= yValue && yValue <= top + deltay)
                    return true;
                else
                {
                    // On a miss the previous row is tried, wrapping to the last row when the
                    // buffer has wrapped and skipping rows before m_iDrawStartIndex, then the next
                    // row, wrapping to 0 or giving up past the active row.
                    index -= 1;
                    //circular
                    if (index < 0 && m_bBinDataWrapped)
                        index = m_iBinMaxIndex;
                    if (m_iDrawStartIndex <= index)
                    {
                        double left0 = m_aBinPoints[index, 0];
                        top = m_aBinPoints[index, 1] + m_dOffset;
                        right = m_aBinPoints[index, 2];
                        bottom = m_aBinPoints[index, 3] + m_dOffset;

                        if (left0 - deltax <= xValue && xValue <= right + deltax && bottom - deltay <= yValue && yValue <= top + deltay)
                            return true;
                    }

                    index += 2;
                    if (m_iBinIndexActive < index || m_iBinMaxIndex < index)
                    {
                        if (m_bBinDataWrapped && m_iBinMaxIndex < index)
                            //circular
                            index = 0;
                        else
                            return false;
                    }

                    double left1 = m_aBinPoints[index, 0];
                    top = m_aBinPoints[index, 1] + m_dOffset;
                    right = m_aBinPoints[index, 2];
                    bottom = m_aBinPoints[index, 3] + m_dOffset;

                    return (left1 - deltax <= xValue && xValue <= right + deltax && bottom - deltay <= yValue && yValue <= top + deltay);
                }
            }
            else return false;
        }

        #endregion

        /// <summary>
        /// Gets the x range of the series data.
        /// </summary>
        /// <param name="xMin">minimum x value</param>
        /// <param name="xMax">maximum x value</param>
        /// <returns>true if the series has data</returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            if (0 < m_lActualBitCount)
            {
                xMin = m_dFirstSampleTimeStamp;
                // xMax is one sample interval past the last bit's X: 64 bits at 32 Hz from 0 give
                // 2.0, while the last bit lies at 1.96875.
                xMax = xMin + m_lActualBitCount / m_dSamplingFrequency;
                return true;
            }
            xMin = xMax = 0;
            return false;
        }

        internal void mtzpp(double existingDataPointMinX, double droppedBeforeX)
        {
            // The handler is copied to a local before the null check so the check and the call use
            // the same delegate; the event carries both X values and this series.
            OldDataDroppedEventHandler handler = OldDataDropped;
            if (handler != null)
            {
                OldDataDroppedDigitalLineSeriesEventArgs args = new OldDataDroppedDigitalLineSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingDataPointMinX;
                args.Series = this;
                handler(this, args);
            }
        }

        internal override PointDouble2D GetBlockPoint(int arrayIndex, int sampleIndex)
        {
            // X is the X of the block's first bit, and the level is DigitalLow only when every bit
            // of the chosen word is 0.
            double x = m_dFirstSampleTimeStamp + m_aSampleIndex[arrayIndex] * 32L / m_dSamplingFrequency;
            uint data = m_blocks[arrayIndex][sampleIndex];
            return new PointDouble2D(x, data == 0 ? m_dDigitalLow : m_dDigitalHigh);
        }

        internal override PointDouble2D GetSeriesDataPointFromIndex(Int64 index)
        {
            // Looks up from the oldest block with its preceding word count; when the bit is not
            // found the base implementation supplies the point.
            int dataArrayIndex = m_iStartBlockIndexForAllData;
            int precedingSamples = m_aSampleIndex[dataArrayIndex];
            PointDouble2D point;
            if (TryGetPoint(index, ref dataArrayIndex, ref precedingSamples, out point, false, false))
                return point;
            return base.GetSeriesDataPointFromIndex(index);
        }

        internal override Int64 GetPointCountLong()
        {
            // The long point count is the bit count.
            return m_lActualBitCount;
        }

        #region ISingleLineSeriesSolveResultReturningSeries interface

        /// <summary>
        /// For given x coordinate, finds the nearest points and line y coordinates.
        /// </summary>
        /// <param name="x">absolute x coordinate</param>
        /// <param name="useDIP">true if given coordinate is resolution independent</param>
        /// <returns>solve result</returns>
        internal DigitalLineSeriesCoordinateSolveResult muahw(float x, bool useDIP = false)
        {
            // Solves cursor coordinates at pixel x. It finds the visible axis range containing x
            // (page 1 first, then page 0), converts the rounded pixel to an X value, takes the bit
            // at or before it and the next bit, and returns the pixel position of the nearer one.
            // When that bit is more than one pixel away the top and bottom span both levels;
            // otherwise both equal the nearer bit's level.
            if (m_bIsDisposedByOwner == true)
                throw new ObjectDisposedException(StringTable.mudtt(50472), StringTable.mudtt(50490));

            if (m_axisX == null || m_axisY == null)
                return new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

            if (useDIP)
                x = DpiHelper.DipToPx(x, true);

            lock (m_lockDataPoints)
            {

                var masterBounds = m_axisX.m_drawingSettings.ListVisibleRangePage1;
                Osa osa = null;
                // Find the segment under the coordinate.
                for (int i = 0; i < masterBounds.Count; i++)
                {
                    if ((masterBounds[i].DrawRectangle.Left <= x && x <= masterBounds[i].DrawRectangle.Right) == true)
                    {
                        osa = masterBounds[i];
                        break;
                    }
                }
                if (osa == null)
                {
                    masterBounds = m_axisX.m_drawingSettings.ListVisibleRangePage0;

                    for (int i = 0; i < masterBounds.Count; i++)
                    {
                        if ((masterBounds[i].DrawRectangle.Left <= x && x <= masterBounds[i].DrawRectangle.Right) == true)
                        {
                            osa = masterBounds[i];
                            break;
                        }
                    }
                }
                // 'Unexpected error'
                if (osa == null)
                    return new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

                double minx;
                m_axisX.CoordToValue(MathRoutines.RoundToInt(x), out minx, false, useDIP);

                int curDataIndex = m_iStartBlockIndexForAllData;
                int curBufIndex = 0;
                // X past the data gives the last bit, so the next-bit lookup fails and the
                // single-point result is returned.
                Int64 globalIndex = FindBlockForX(minx, out curDataIndex, out curBufIndex);
                int curDataBufIndex = m_aSampleIndex[curDataIndex];
                bool clampYtoAxis = m_eLimitYToSegment == LimitYToSegment.Clip ? true : false || m_bLimitYToStackSegment;

                PointDouble2D point;
                if (TryGetPoint(globalIndex, ref curDataIndex, ref curDataBufIndex, out point, clampYtoAxis, false) == false)
                    return new DigitalLineSeriesCoordinateSolveResult { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

                PointDouble2D point2;
                if (TryGetPoint(globalIndex + 1, ref curDataIndex, ref curDataBufIndex, out point2, clampYtoAxis, false) == false)
                {
                    // One point only.
                    float minpos = m_axisX.mtyav(point.m_X, false);
                    float p1pos = m_axisY.ValueToCoordNonDPI(point.m_Y + m_dOffset);

                    return new DigitalLineSeriesCoordinateSolveResult
                    {
                        SolveStatus = LineSeriesSolveStatus.OK,
                        CoordBottom = p1pos,
                        CoordTop = p1pos,
                        MinIndex = globalIndex,
                        NearestX = minpos,
                        PointCount = 1
                    };
                }

                minx = point.m_X;
                double maxx = point2.m_X;

                float minpos2 = m_axisX.ValueToCoord(minx, useDIP);
                float maxpos2 = m_axisX.ValueToCoord(maxx, useDIP);

                float firstCoord = m_axisY.ValueToCoord(point.m_Y + m_dOffset, useDIP);
                float secondCoord = m_axisY.ValueToCoord(point2.m_Y + m_dOffset, useDIP);

                var solveResult = new DigitalLineSeriesCoordinateSolveResult()
                {
                    SolveStatus = LineSeriesSolveStatus.OK,
                    PointCount = 1
                };

                float distToMin = (float)Math.Abs(minpos2 - x);
                float distToMax = (float)Math.Abs(maxpos2 - x);

                // Ties go to the next bit. With bits at pixels 100 and 104 and x at 101, the first
                // bit is 1 pixel away, so top and bottom both take its level; at x 102.5 the
                // second bit is 1.5 pixels away and the result spans from the smaller Y pixel as
                // top to the larger as bottom.
                if (distToMin < distToMax)
                {
                    solveResult.NearestX = minpos2;
                    solveResult.MinIndex = globalIndex;

                    if (1 < distToMin)
                    {
                        if (firstCoord < secondCoord)
                        {
                            solveResult.CoordBottom = secondCoord;
                            solveResult.CoordTop = firstCoord;
                        }
                        else
                        {
                            solveResult.CoordBottom = firstCoord;
                            solveResult.CoordTop = secondCoord;
                        }
                    }
                    else
                    {
                        solveResult.CoordBottom = solveResult.CoordTop = firstCoord;
                    }
                }
                else
                {
                    solveResult.NearestX = maxpos2;
                    solveResult.MinIndex = globalIndex + 1;

                    if (1 < distToMax)
                    {
                        if (firstCoord < secondCoord)
                        {
                            solveResult.CoordBottom = secondCoord;
                            solveResult.CoordTop = firstCoord;
                        }
                        else
                        {
                            solveResult.CoordBottom = firstCoord;
                            solveResult.CoordTop = secondCoord;
                        }
                    }
                    else
                    {
                        solveResult.CoordBottom = solveResult.CoordTop = secondCoord;
                    }
                }

                return solveResult;
            }
        }

        /// <summary>
        /// Empty implementation for interface ISingleLineSeriesSolveResultReturningSeries
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="useDIP">true if given coordinate is resolution independent</param>
        /// <returns>solve result</returns>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            return new LineSeriesCoordinateSolveResult
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound
            };
        }

        #endregion

        #region Solve Result

        /// <summary>
        /// Gets solve result at world x value.
        /// </summary>
        /// <param name="x">world-space x-value to solve.</param>
        public DigitalLineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (m_bIsDisposedByOwner == true)
                throw new ObjectDisposedException(StringTable.mudtt(50622), StringTable.mudtt(50576));

            // The result starts as NoPointsFound with NaN X, which every early return keeps,
            // including no X axis and no points.
            DigitalLineSeriesValueSolveResult solveResult = new DigitalLineSeriesValueSolveResult();
            solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            solveResult.NearestX = double.NaN;

            if (m_axisX == null || m_iActualPointCount < 1)
                return solveResult;

            lock (m_lockDataPoints)
            {
                if (m_bModifyingDataPoints == true)
                {
                    throw new Exception(StringTable.mudtt(50624) + m_strUsingDataPointLastUpdate);
                }

                // X before the first timestamp, or beyond one sample interval after the last bit,
                // is reported as NoPointsFound.
                if (x < m_dFirstSampleTimeStamp)
                    return solveResult;

                GetLastAddedBlockIndex();
                if (GetSeriesXFromIndex(m_lActualBitCount) < x)
                    return solveResult;

                bool clampYtoAxis = m_eLimitYToSegment == LimitYToSegment.Clip ? true : false || m_bLimitYToStackSegment;

                int curDataIndex;
                int curBufIndex;

                // The bit at or before x is compared with the next bit and the nearer one wins,
                // ties going to the next: at 10 Hz from 0, x 0.36 gives bit 3 at 0.3 and bit 4 at
                // 0.4, and bit 4 is chosen.
                Int64 minSampleIndex = FindBlockForX(x, out curDataIndex, out curBufIndex);
                int precedingSamples = m_aSampleIndex[curDataIndex];

                PointDouble2D point;
                if (TryGetPoint(minSampleIndex, ref curDataIndex, ref precedingSamples, out point, clampYtoAxis, false) == false)
                    return solveResult;

                if (point.m_X == x)
                {
                    solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                    solveResult.NearestX = point.m_X;
                    solveResult.NearestDataPointIndex = minSampleIndex;
                    solveResult.YMin = solveResult.YMax = point.m_Y;

                    return solveResult;
                }

                // Next point.
                PointDouble2D point2;
                if (minSampleIndex + 1 < m_lActualBitCount && TryGetPoint(minSampleIndex + 1, ref curDataIndex, ref precedingSamples, out point2, clampYtoAxis, false))
                {
                    if (double.IsNaN(point2.m_X))
                    {
                        solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                        solveResult.NearestX = x;
                        solveResult.NearestDataPointIndex = minSampleIndex;
                        solveResult.YMin = solveResult.YMax = point.m_Y;
                        return solveResult;
                    }

                    if (Math.Abs(point.m_X - x) < Math.Abs(point2.m_X - x))
                    {
                        solveResult.NearestX = point.m_X;
                        solveResult.NearestDataPointIndex = minSampleIndex;
                        solveResult.YMin = solveResult.YMax = point.m_Y;
                    }
                    else
                    {
                        solveResult.NearestX = point2.m_X;
                        solveResult.NearestDataPointIndex = minSampleIndex + 1;
                        solveResult.YMin = solveResult.YMax = point2.m_Y;
                    }
                    solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                }
                else
                {
                    // Last sample.
                    solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                    solveResult.NearestX = point.m_X;
                    solveResult.NearestDataPointIndex = minSampleIndex;
                    solveResult.YMin = solveResult.YMax = point.m_Y;
                }

            }
            return (solveResult);
        }
        #endregion

        #region DataCursor

        /// <summary>
        /// Finds the point the data cursor should snap to near pointPixels. Snap-to-nearest mode
        /// compares the pixel distance of every bit with the cursor; otherwise it walks forward
        /// from the bit near the cursor's X until two consecutive bits bracket the cursor pixel and
        /// snaps to the step between them. Disabled tracking, a hidden series, no bits, no segment
        /// under the cursor or no range from mudej give NaN outputs.
        /// </summary>
        PointDouble2D ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble2D>.findNearestSourcePoint(ElvaRo.WPF.ChartingMVVM.PointFloat pointPixels, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.WPF.ChartingMVVM.PointFloat outPointPixels, out float distance)
        {
            distance = float.MaxValue;
            if (m_bEnableCursorTracking == false || m_bVisible == false || m_lActualBitCount < 1)
            {
                outPointPixels = new ElvaRo.WPF.ChartingMVVM.PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float xPixels = pointPixels.X;

            int segmentIndex = m_axisX.muddq(xPixels);
            if (segmentIndex < 0)
            {
                outPointPixels = new ElvaRo.WPF.ChartingMVVM.PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            var view = m_owner as ViewXY;

            float viewTop, viewHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out viewTop, out viewHeight);
            RectangleRD bounds = m_axisX.mudej((int)xPixels, (int)pointPixels.Y, segmentIndex, true).DrawRectangle;
            // With clipping on, the bounds take the full graph segment height and point levels are
            // clamped to the Y axis.
            bool clampYtoStackedSegments = m_eLimitYToSegment == LimitYToSegment.Clip ? true : false || m_bLimitYToStackSegment;
            if (clampYtoStackedSegments == true)
            {
                bounds.Y = viewTop;
                bounds.Height = viewHeight;
            }

            float mindist = float.MaxValue;
            PointDouble2D myRetPnt = new PointDouble2D(double.NaN, double.NaN);
            PointFloat outPoint = new PointFloat(float.NaN, float.NaN);

            // The cursor style is nearest, just find the data point which is the nearest one from all the data samples.
            if (cursor.m_bSnapToNearestDataPoint == true)
            {
                int dataArrayIndex = m_iStartBlockIndexForAllData;
                int precedingSamples = m_aSampleIndex[dataArrayIndex];
                // This loop reads every bit from the oldest block, so its cost grows with the bit
                // count; the hint values carry from one bit to the next.
                for (int i = 0; ; i++)
                {
                    PointDouble2D dataPoint;
                    if (TryGetPoint(i, ref dataArrayIndex, ref precedingSamples, out dataPoint, clampYtoStackedSegments, false) == false)
                        break;

                    PointFloat pixels = HighlightUtils.RDConv(view.ValueToCoordNonDPI(dataPoint.m_X, dataPoint.m_Y, viewTop, viewHeight, m_axisX, m_axisY));
                    float tempdist = MathRoutines.DistanceOfPoints(pixels, HighlightUtils.RDConv(pointPixels));
                    if (tempdist < mindist)
                    {
                        mindist = tempdist;
                        myRetPnt = dataPoint;
                        outPoint = pixels;
                    }
                }
            }
            // The cursor style is fixed or free, find the line between two samples and snap to the line.
            else
            {
                // Choose search direction.
                bool reversedX = m_axisX.m_bReversed;

                double xvalue;
                // The start X is taken one pixel before the cursor, or one pixel to the right on a
                // reversed axis, so the bit at or before the cursor is included.
                if (reversedX == true)
                    m_axisX.muddw((int)(xPixels + 1), out xvalue);
                else
                    m_axisX.muddw((int)xPixels - 1, out xvalue);

                Osa yVis = m_axisX.mudej((int)xPixels, (int)pointPixels.Y, segmentIndex, false);
                if (yVis == null || m_lActualBitCount < 1)
                {
                    outPointPixels = new ElvaRo.WPF.ChartingMVVM.PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }

                int dataArrayIndex;
                int bufferIndex;
                Int64 startIndex = FindBlockForX(xvalue, out dataArrayIndex, out bufferIndex);
                int precedingSamples = m_aSampleIndex[dataArrayIndex];
                Int64 lastIndex = m_lActualBitCount - 1;

                PointDouble2D samplePoint;
                if (TryGetPoint(startIndex, ref dataArrayIndex, ref precedingSamples, out samplePoint, clampYtoStackedSegments, false) == true)
                {
                    double lastValX = samplePoint.m_X;
                    double lastValY = samplePoint.m_Y;

                    // With no bit after the start, the last bit is taken only within 2 pixels of
                    // the cursor horizontally, using the squared Y distance as the measure.
                    if (lastIndex <= startIndex)
                    {
                        // Last sample only: snap to it when the cursor is near enough.
                        PointFloat pixels = HighlightUtils.RDConv(view.ValueToCoordNonDPI(lastValX, lastValY, viewTop, viewHeight, m_axisX, m_axisY));
                        if (Math.Abs(xPixels - pixels.X) < 2f)
                        {
                            float dy = pointPixels.Y - pixels.Y;
                            dy *= dy;
                            if (dy < mindist)
                            {
                                mindist = dy;
                                outPoint = pixels;
                                myRetPnt.m_X = lastValX;
                                myRetPnt.m_Y = lastValY;
                            }
                        }
                    }
                    else
                    {
                        float lastPixels = m_axisX.mtyav(lastValX, false, yVis);
                        for (Int64 i = startIndex + 1; i <= lastIndex; i++)
                        {
                            if (TryGetPoint(i, ref dataArrayIndex, ref precedingSamples, out samplePoint, clampYtoStackedSegments, false) == false)
                                break;

                            double currentValX = samplePoint.m_X;
                            double currentValY = samplePoint.m_Y;
                            float currentPixels = m_axisX.mtyav(currentValX, false, yVis);

                            // The cursor lies between two consecutive bits when its pixel is
                            // between their pixels in the axis direction; the segment passed to
                            // inhwn is horizontal at the earlier bit's level, since a digital
                            // value holds until the next sample.
                            if ((reversedX == true && currentPixels <= xPixels && xPixels <= lastPixels) ||
                                (reversedX == false && lastPixels <= xPixels && xPixels <= currentPixels))
                            {
                                PointFloat p1 = new PointFloat(lastPixels, m_axisY.ValueToCoordNonDPI(lastValY));
                                PointFloat p2 = new PointFloat(currentPixels, p1.Y);
                                outPointPixels = inhwn(p1.ToChartType(), p2.ToChartType(), yVis, bounds, segmentIndex, i - 1, i, pointPixels, ref mindist, out myRetPnt);

                                // Not within segment.
                                if (double.IsNaN(myRetPnt.m_X))
                                    return myRetPnt;

                                // The returned X is the X value at the cursor pixel rather than a
                                // sample X, with the earlier bit's level as Y.
                                double x;
                                m_axisX.muddw((int)xPixels, out x);
                                myRetPnt.m_X = x;
                                myRetPnt.m_Y = lastValY;
                                return myRetPnt;
                            }

                            // Update the start coords using end coords from this iteration.
                            lastValX = currentValX;
                            lastValY = currentValY;
                            lastPixels = currentPixels;

                            // Once the bits pass the cursor pixel no later pair can bracket it, so
                            // the walk stops.
                            if (reversedX == true)
                            {
                                if (lastPixels < xPixels)
                                    break;
                            }
                            else
                            {
                                if (xPixels < lastPixels)
                                    break;
                            }
                        }
                    }
                }
            }

            // A found point has its Y clamped when clipping is on, and its output pixel Y is
            // recomputed from the final value.
            if (!(double.IsNaN(myRetPnt.m_Y)))
            {
                // Clamp point to axis bounds, if enabled.
                if (clampYtoStackedSegments == true)
                {
                    if (myRetPnt.m_Y < m_axisY.m_dMinimum)
                    {
                        myRetPnt.m_Y = m_axisY.m_dMinimum;
                    }
                    else if (m_axisY.m_dMaximum < myRetPnt.m_Y)
                    {
                        myRetPnt.m_Y = m_axisY.m_dMaximum;
                    }
                }

                outPoint.Y = m_axisY.ValueToCoordNonDPI(myRetPnt.m_Y);

            }
            outPointPixels = HighlightUtils.RDConv(outPoint);
            return myRetPnt;
        }

        #endregion

        #region Dependency properties

        internal static void OnSamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            double value = (double)e.NewValue;
            // Equal values are ignored; a new frequency rescales every X, so XMax is recomputed as
            // first + (count − 1) / frequency and the chart is invalidated.
            if (series.m_dSamplingFrequency == value)
                return;
            series.m_dSamplingFrequency = value;
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + (series.m_iActualPointCount - 1) / series.m_dSamplingFrequency;
            series.InvalidateChart(32u, null);
        }

        internal static void OnFirstSampleTimeStampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            double value = (double)e.NewValue;
            if (series.m_dFirstSampleTimeStamp == value)
                return;
            // Moving the first timestamp shifts every bit's X by the same amount, and XMax with
            // it.
            series.m_dFirstSampleTimeStamp = value;
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + (series.m_iActualPointCount - 1) / series.m_dSamplingFrequency;
            series.InvalidateChart(32u, null);
        }

        internal static void OnDigitalLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            double value = (double)e.NewValue;
            if (series.m_dDigitalLow == value)
                return;
            series.m_dDigitalLow = value;
            series.InvalidateChart(32u, null);
        }

        internal static void OnDigitalHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            double value = (double)e.NewValue;
            if (series.m_dDigitalHigh == value)
                return;
            series.m_dDigitalHigh = value;
            series.InvalidateChart(32u, null);
        }

        internal static void OnDigitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            uint[][] value = (uint[][])e.NewValue;
            // The new block array is installed through SetBlockArray and XMax is recomputed from
            // the bit count: 64 bits at 32 Hz from 0 give 1.96875.
            if (series.m_blocks == value)
                return;
            series.SetBlockArray(value, false);
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + (series.m_lActualBitCount - 1) / series.m_dSamplingFrequency;
            series.InvalidateChart(32u, null);
        }

        internal static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = d as DigitalLineSeries;
            bool value = (bool)e.NewValue;
            bool current = series.m_eLimitYToSegment == LimitYToSegment.Clip;
            if (value == current)
                return;
            // The bool is stored as m_eLimitYToSegment, true becoming Clip and false the enum's
            // default value; nothing happens when the value already matches.
            series.m_eLimitYToSegment = value ? LimitYToSegment.Clip : default(LimitYToSegment);
            series.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Gets or sets sampling frequency, in Hz.
        /// </summary>
        [Description("Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.")]
        public double SamplingFrequency
        {
            get { return (double)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// <summary>
        /// Gets or sets first sample time stamp.
        /// </summary>
        [Description("Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.")]
        public double FirstSampleTimeStamp
        {
            get { return (double)GetValue(FirstSampleTimeStampProperty); }
            set { SetValue(FirstSampleTimeStampProperty, value); }
        }

        /// <summary>
        /// Gets or sets DigitalLow value.
        /// </summary>
        [Description("Gets or sets DigitalLow value. This is a dependency property.")]
        public double DigitalLow
        {
            get { return (double)GetValue(DigitalLowProperty); }
            set { SetValue(DigitalLowProperty, value); }
        }

        /// <summary>
        /// Gets or sets DigitalHigh value.
        /// </summary>
        [Description("Gets or sets DigitalHigh value. This is a dependency property.")]
        public double DigitalHigh
        {
            get { return (double)GetValue(DigitalHighProperty); }
            set { SetValue(DigitalHighProperty, value); }
        }

        /// <summary>
        /// Sets series data.
        /// </summary>
        [Description("Sets series data. This is a dependency property.")]
        public uint[][] Digits
        {
            // Write-only: setting it replaces the stored blocks through OnDigitsChanged.
            set { SetValue(DigitsProperty, value); }
        }

        /// <summary>
        /// Gets bit count.
        /// </summary>
        [Description("Get bit count. This is a dependency property.")]
        public Int64 BitCount
        {
            // Read-only from outside; AddBits and Clear write it through
            // UpdatePointCountBindableProperty.
            get { return (Int64)GetValue(BitCountProperty); }
        }

        /// <summary>
        /// Gets or sets whether Y is limited to stack segment.
        /// </summary>
        [Description("Gets or sets whether Y is limited to stack segment. This is a dependency property.")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
        /// Creates a new instance of this freezable type.
        /// </summary>
        /// <returns>new instance</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new DigitalLineSeries();
        }

        /// <summary>
        /// SamplingFrequency dependency property.
        /// </summary>
        public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register(StringTable.mudtt(50333), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(1d, new PropertyChangedCallback(OnSamplingFrequencyChanged)));

        /// <summary>
        /// FirstSampleTimeStamp dependency property.
        /// </summary>
        public static readonly DependencyProperty FirstSampleTimeStampProperty = DependencyProperty.Register(StringTable.mudtt(50415), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(1d, new PropertyChangedCallback(OnFirstSampleTimeStampChanged)));

        /// <summary>
        /// DigitalLow dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitalLowProperty = DependencyProperty.Register(StringTable.mudtt(50387), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(0d, new PropertyChangedCallback(OnDigitalLowChanged)));

        /// <summary>
        /// DigitalHigh dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitalHighProperty = DependencyProperty.Register(StringTable.mudtt(50730), typeof(double), typeof(DigitalLineSeries), new PropertyMetadata(5d, new PropertyChangedCallback(OnDigitalHighChanged)));

        /// <summary>
        /// Digits dependency property.
        /// </summary>
        public static readonly DependencyProperty DigitsProperty = DependencyProperty.Register(StringTable.mudtt(50726), typeof(uint[][]), typeof(DigitalLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(OnDigitsChanged)));

        /// <summary>
        /// BitCount dependency property.
        /// </summary>
        public static readonly DependencyProperty BitCountProperty = DependencyProperty.Register(StringTable.mudtt(50828), typeof(Int64), typeof(DigitalLineSeries), new PropertyMetadata(0L));

        /// <summary>
        /// LimitYToStackSegment dependency property.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(StringTable.mudtt(50821), typeof(bool), typeof(DigitalLineSeries), new PropertyMetadata(false, new PropertyChangedCallback(OnLimitYToStackSegmentChanged)));

        #endregion
    }
}
