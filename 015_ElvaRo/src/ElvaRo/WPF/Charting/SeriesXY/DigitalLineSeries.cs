/*
 * Stores a digital signal as blocks of 32-bit words, one bit per sample, and shows it on a chart
 * as a line that steps between DigitalLow and DigitalHigh. A sample's X comes only from its global
 * bit index, FirstSampleTimeStamp and SamplingFrequency. Lookups (TryGetBit, rbnsm, rbnsk, rbney)
 * therefore walk or binary-search the ring of word arrays in rbnff, whose start word offsets sit
 * in m_aSampleIndex. Before drawing, rbnsq turns the bits in the visible X range into rectangle
 * rows in m_aBinPoints at pixel resolution. ProcessSample decides when a row is opened, extended
 * or merged, and rbnsq stores where it stopped so a later pass can continue instead of starting
 * over. Trigger seeking, min/max, value and coordinate solving, hit testing and the data cursor
 * all read bits through these lookups, and three of them hold m_lockPointsChanged while doing so.
 */
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WPF.Charting.SeriesXY
{  
    using PointFloat = ElvaRo.WPF.Charting.PointFloat;
    using PointDouble2D = ElvaRo.WPF.Charting.PointDouble2D;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using ElvaRo.WPF.Charting;
    using ElvaRo.WPF.Charting.DataCursor;
    using ElvaRo.WPF.Charting.Views.ViewXY;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.RenderingDefinitions;

    /// <summary>
    /// Digital line series. 
    /// Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data. 
    /// Can be only used with Linear axis and DirectX11 engine.
    /// </summary>
    [Serializable]
    [Description("Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data. Can be only used with Linear axis and DirectX11 engine.")]
    public class DigitalLineSeries:BlockSeriesBase<UInt32[]>,ILevelTriggable,ISingleLineSeriesSolveResultReturningSeries,IDataReader,IRealtimeShiftable,ITrackable,IDataCursor<PointDouble2D>
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal long m_lSolvedDigitalPointIndex;

        // Message of the ObjectDisposedException that the members throw once the series is disposed.
        internal const string c_szSeriesDisposedErrorMessage = "The series has been disposed and cannot be used.";
        internal long rbnsd;

        // Fields that this class reads and writes and that none of its files declared.
        internal uint[][] rbnff;

        #region --- [Internal] ---
        #region MMOptimizedIndexRectangle
        /// <summary>
        /// Column indexes into the second dimension of m_aBinPoints. Each rectangle row holds left
        /// and right as X values and top and bottom as Y values. CopyRectValues, GetRectValues and
        /// IsPositionOver read the four together.
        /// </summary>
        internal const int RECT_LEFT = 0;
        internal const int RECT_TOP = 1;
        internal const int RECT_RIGHT = 2;
        internal const int RECT_BOTTOM = 3;
        #endregion

        /// <summary>
        /// Default sampling rate of 1, under which a bit's X offset from FirstSampleTimeStamp
        /// equals its bit index. SamplingFrequency replaces it, and every index-to-X conversion in
        /// the class divides by it.
        /// </summary>
        private const double cdSamplingFreq = 1;
        internal double m_dSamplingFrequency = cdSamplingFreq;
        /// <summary>
        /// X of bit 0 of the oldest stored word. rbrlu moves it forward when old words are removed,
        /// so the remaining bits keep their X values.
        /// </summary>
        internal double m_dFirstSampleTimeStamp;
        /// <summary>
        /// Y values used for a cleared bit and a set bit. Every point lookup maps a bit to one of
        /// these two, and trigger seeking compares the trigger level against them. With the
        /// defaults of 0 and 5, a level of 2.5 lies between the two states.
        /// </summary>
        internal double m_dDigitalLow = 0;
        internal double m_dDigitalHigh = 5;
        #endregion

        #region --- [Non Internal] ---
        /// <summary>
        /// Half-transparent white, with alpha 128 of 255.
        /// </summary>
        [NonSerialized] internal ColorRD rbnjt = ColorRD.FromArgb(128, ColorRD.White);
        /// <summary>
        /// Total number of stored bits. Every assignment in this class keeps it a multiple of 32:
        /// AddBits sets it from a word count, rbrlu subtracts whole words and Clear zeroes it.
        /// Lookups treat any index at or past it as missing.
        /// </summary>
        [NonSerialized] internal long m_nMMCount = 0;                     // Count of added bits
        /// <summary>
        /// Kind of each rectangle row, parallel to the rows of m_aBinPoints. rbnsq grows it to the
        /// row count, keeping old entries, and never shrinks it.
        /// </summary>
        [NonSerialized] internal OptimizedRectangleTypeEnum[] m_rectTypes;   // Type of each optimized rectangle
        
        [NonSerialized] private double m_dLastEdgeX = double.NaN;              // X value of the last level change
        [NonSerialized] private double m_dRectStartX = double.NaN;             // X value where the current optimized rect starts
        [NonSerialized] private OptimizedRectangleTypeEnum m_rectType = OptimizedRectangleTypeEnum.None;                // Type of the current optimized rect 
        /// <summary>
        /// m_dRectStartX and m_dMMLastX bound the current run in ProcessSample. A run longer than
        /// one pixel's X width gets its own level rectangle; shorter runs are merged.
        /// </summary>
        [NonSerialized] private double m_dMMLastX = double.NaN;          // Last X value processed with optimization
        /// <summary>
        /// Block, word and bit where the previous rbnsq pass stopped. A block index of -1 means
        /// there is no previous position, which forces the next pass to start again from xMin.
        /// rbrlu, ResetOptimizationState and FreeDrawData set it back to -1.
        /// </summary>
        [NonSerialized] private int m_nLastMMBlockIndex = -1;            // Index of block containing last optimized sample
        [NonSerialized] private int m_nLastMMWordIndex = -1;             // Index of word within block of last optimized sample
        [NonSerialized] private int m_nLastMMBitIndex = -1;              // Index of bit within word of last optimized sample
        [NonSerialized] private int m_nLastRenderedWidth = -1;           // Last width of graph
        /// <summary>
        /// X width of one horizontal pixel that the stored rectangles were built with. NaN forces
        /// rbnsq to rebuild them.
        /// </summary>
        [NonSerialized] private double m_dUsedPixelValueDifference = double.NaN; // Difference between horizontal pixel values last used
        /// <summary>
        /// X up to which rbnsq has already worked while scrollMode is 2 on segment 0.
        /// double.MinValue means none, so the skip test in rbnsq cannot pass.
        /// </summary>
        [NonSerialized] private double m_dLastScrollOptimizedX = double.MinValue; // Last X optimized while scrolling

        /// <summary>
        /// Set once ProcessSample has emitted an edge row, and cleared when a run grows past one
        /// pixel. While it is set, level changes within a pixel are merged into the open row
        /// instead of adding a new edge and level pair.
        /// </summary>
        [NonSerialized] private bool m_bLeftPointDone = false;
        [NonSerialized] private bool m_bLastSegmentValue = false;                     // Value of last optimized sample

        [NonSerialized] internal long m_nLastMMOptimizingIndex = -1;

        /// <summary>The delegate to use for handlers that receive the OldDataDropped event.</summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(Object sender, OldDataDroppedDigitalLineSeriesEventArgs e);		
        /// <summary>Occurs when old data samples have been dropped.</summary>
        [Description("Occurs when old data samples have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        #endregion

        #region Construction

        /// <summary>Constructs a new DigitalLineSeries. You must add at least one y axis and one x axis.</summary>	
        public DigitalLineSeries()	
        {
        }
        /// <summary>
        /// Removes this series from the owning view's digital series list only when it was disposed
        /// by its owner and the parent, the chart and the list all exist. Otherwise it returns
        /// without doing anything.
        /// </summary>
        internal override void rbriy(ChartNode node)
        {
            if (!this.m_bIsDisposedByOwner || this.m_Parent == null || (object)this.m_Parent.Chart == (object)null || this.m_Parent.Chart.m_viewXY.m_listDigitalLineSeries == null)
                return;
            this.m_Parent.Chart.m_viewXY.m_listDigitalLineSeries.Remove((DigitalLineSeries)node);
        }
        /// <summary>Constructs and adds a new DigitalLineSeries.</summary>		
        public DigitalLineSeries(ViewXY owner, AxisX axisX, AxisY axisY):base(owner,axisX,axisY)
		{ 
		}

        /// <summary>
        /// Runs the base construction first and then clears every cached rectangle position, so the
        /// first rbnsq pass of a new series starts from scratch.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();
            ResetOptimizationState();
        }

        /// <summary>Resets the optimized rectangle indexes.</summary>
        private void ResetRectIndexes()
        {
            // An active index of -1 means no rectangle has been written yet. Points per pixel of
            // -1 makes the next UpdatePointsPerPixel store a fresh value, since that method never
            // stores a value below 1.
            m_iBinCountToRender = 0;
            m_iBinIndexActive = -1;
            m_iBinStartIndexForAllData = 0;
            m_iPointsPerPixel = -1;
        }
        /// <summary>
        /// Returns all rbnsq state to "nothing built": no active rectangle, no run start, no stored
        /// stop position and a NaN pixel width. The next rbnsq pass therefore rebuilds from the
        /// start of the visible range.
        /// </summary>
        private void ResetOptimizationState()
        {
            ResetRectIndexes();
            m_dLastEdgeX = double.NaN;
            m_dRectStartX = double.NaN;
            m_rectType = OptimizedRectangleTypeEnum.None;
            m_dMMLastX = double.NaN;
            m_nLastMMBlockIndex = -1;
            m_nLastMMWordIndex = -1;
            m_nLastMMBitIndex = -1;
            m_nLastRenderedWidth = -1;
            rbndl = false;
            m_iBinIndexActive = -1;
            m_dUsedPixelValueDifference = double.NaN;
            m_dLastScrollOptimizedX = double.MinValue;
        }
        #endregion 
        #region Data Input

        /// <summary>Appends data onto the end of the set of sample data.</summary>
        /// <param name="data">Data to add.</param>
        /// <param name="invalidateChart">This parameter has no purpose and is removed in later versions.</param>
        /// <returns></returns>
        public long AddBits(UInt32[] data, bool invalidateChart)
        {
            // AddBlockData's result is multiplied by 32 to give the bit count, so the count moves
            // in whole words; for example, a result of 3 gives 96 bits. The same value is returned
            // to the caller.
            int oldBlockCount = AddBlockData(data, invalidateChart);
            m_nMMCount = ((long)oldBlockCount) * 32;
            return m_nMMCount;
        }

        /// <summary>
        /// Gets the value of Digit at given index. Depending on the set DigitalLow and DigitalHigh values the return value should be trasformed into a bool.
        /// </summary>
        /// <param name="index">Zero-based index of the bit to acquire</param>
        /// <returns>Value at given index</returns>
        public bool GetSampleAtIndex(long index)
        {
            // Reads through the indexer, so an index that is not stored throws
            // IndexOutOfRangeException instead of returning false.
            return this[index];
        }

        /// <summary>
        /// Gets value of bit at specific index. 0 == low, 1 == high.
        /// e.g. var bit7Value = series[7];
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool this[long index]
        {
            get
            {
                // The search starts at the oldest block and its first bit index, because TryGetBit
                // only walks forward through the block ring. For example, an oldest block starting
                // at word 4 gives a starting bit of 128.
                int blockIndex = m_iStartBlockIndexForAllData;
                long blockIndicesStartIndex = m_aSampleIndex[blockIndex] * 32L;
                // Get value
                bool val;
                if (TryGetBit(index, ref blockIndex, ref blockIndicesStartIndex, out val))
                {
                    return val;
                }
                // Reached when the index is at or past BitCount, or when the forward walk meets an
                // empty slot before finding the index.
                throw new IndexOutOfRangeException(string.Format("index is out of range: {0}", index));
            }
        }

        /// <summary>Clears all datapoints.</summary>
        public override void Clear()
        {
            // Besides clearing the base data, resets the bit count and every cached rectangle
            // position, so drawing and lookups start from the empty state.
            base.Clear();
            ResetOptimizationState();
            m_nMMCount = 0;
        }
        #endregion

        #region ILevelTriggable Members
        /// <summary>Seeks for a trigger position at specified level within specified range.</summary>
        /// <returns>Returns true if trigger was found.</returns>
        public bool SeekTriggerPos(
            out double trigPosX,
            double trigLevel,
            double seekStartX,
            double seekEndX,
            TriggeringEdge edge
            )
        {
            if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
            lock (m_lockPointsChanged)
            {
                // Throws a general Exception with rbnes appended to its message as soon as rbndx
                // is set, before any bit is read.
                if (rbndx)
                {
                    throw new Exception("Chart is going to crash after exception: " + rbnes);
                }

                long trigBlockAddition;
                int trigBlockIndex;
                int trigDataArrayIndex;

                // Acquire the first block index of seek start
                trigBlockAddition = rbnsk(seekStartX, out trigBlockIndex, out trigDataArrayIndex);
                // rbnsk turns seekStartX into a global bit index and the block that holds it.
                // rbnfd then starts one bit after that index and compares each bit with the one
                // before it.
                if (trigBlockAddition < 0)
                {
                    trigPosX = 0;
                    return false;
                }
                return rbnfd(
                    out trigPosX,
                    trigBlockAddition,
                    trigBlockIndex,
                    trigLevel,
                    seekStartX,
                    seekEndX,
                    edge
                    );
            }
        }
        #endregion

        #region Internal methods
		/// <summary>Don't use</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal double rbnsg(long index)
        {
            // Converts a global bit index to X: FirstSampleTimeStamp plus the index divided by the
            // sampling frequency. For example, a first stamp of 2.0, frequency 1000 and index 500
            // give 2.5.
            return m_dFirstSampleTimeStamp + index / m_dSamplingFrequency;
        }
        
		/// <summary>Don't use</summary>
		internal bool rbnfd
            (
            out double trigPosX,           
            long trigBlockAddition,
            int trigBlockIndex,
            double trigLevel,
            double seekStartX,
            double seekEndX,
            TriggeringEdge edge
            )
        {
            // Bit index of the first bit of the starting block. TryGetBit advances this value and
            // trigBlockIndex together as the scan crosses blocks, so each lookup continues from
            // the previous one.
            var oldSampleDataArrIndex = m_aSampleIndex[trigBlockIndex] * 32L;

            // Scans bits in order up to BitCount, skipping those whose X is before seekStartX and
            // stopping at the first one past seekEndX. Each step compares bit index-1 with bit
            // index.
            for (var index = trigBlockAddition + 1; index < m_nMMCount; index++)
            {
                var posX = rbnsg(index);
                if (posX >= seekStartX)
                {
                    if (posX > seekEndX)
                    {
                        break;
                    }

                    bool oldSample, newSample;
                    bool oldFound = TryGetBit(index - 1, ref trigBlockIndex, ref oldSampleDataArrIndex, out oldSample);
                    bool newFound = TryGetBit(index, ref trigBlockIndex, ref oldSampleDataArrIndex, out newSample);
                    if (oldFound & newFound)
                    {
                        // Both bits are mapped to DigitalLow or DigitalHigh before the comparison
                        // with the level. With Low 0, High 5 and level 2.5, a 0 followed by a 1 is
                        // a rising edge at the X of the 1 bit, and a 1 followed by a 0 is a
                        // falling edge.
                        var oldValue = oldSample ? m_dDigitalHigh : m_dDigitalLow;
                        var newValue = newSample ? m_dDigitalHigh : m_dDigitalLow;
                        // Any edge value other than Raising uses the falling test below.
                        if (edge == TriggeringEdge.Raising)
                        {
                            if (oldValue < trigLevel && newValue >= trigLevel)
                            {
                                trigPosX = posX;
                                return true;
                            }
                        }
                        else if (oldValue > trigLevel && newValue <= trigLevel)
                        {
                            trigPosX = posX;
                            return true;
                        }
                    }
                }
            }
            // No edge was found inside the range, or the range lies past the stored bits, so the
            // method reports false with X set to 0.
            trigPosX = 0;
            return false;
        }

		/// <summary>Don't use</summary>
		public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
        {
            DeletePointsBeforeX(xValue, compactMemory);
        }

		/// <summary>Don't use</summary>
		override internal double UpdatePointsPerPixel(
            double xMin,
            double xMax,
            float graphWidth
            )
        {
            // The nearest indexes at both axis ends are turned back into pixel positions, and the
            // index difference divided by the pixel difference gives samples per pixel. For
            // example, indexes 100 and 1100 at pixels 50 and 550 give 2.0.
            int index1 = SeriesBaseXY.GetNearestIndex(this, xMin, m_iPointCount);
            int index2 = SeriesBaseXY.GetNearestIndex(this, xMax, m_iPointCount);

            PointDouble2D point1;
            GetPointAtIndex(index1, out point1);
            PointDouble2D point2;
            GetPointAtIndex(index2, out point2);
            float coord2 = m_axisX.ValueToCoordPx(point2.X, false, null);
            float coord1 = m_axisX.ValueToCoordPx(point1.X, false, null);
            double count = (index2 - index1) / (coord2 - coord1);
            // make sure the result count is a non-negative value:
            if (count < 0)
            {
                count = -count;
            }
            // The stored whole-number value is truncated and kept at least 1, while the unrounded
            // absolute value is what the method returns.
            int c = (int)count;
            if (c < 1) c = 1;
            if (c != m_iPointsPerPixel)
            {
                m_iPointsPerPixel = c;
            }
            return count;
        }

		/// <summary>Don't use</summary>
		override internal double rbrlo(int blockIndex)
        {            
            // m_aSampleIndex holds a block's start in words, so multiplying by 32 gives its first
            // bit. A negative start makes the block report double.MaxValue.
            var startindex = m_aSampleIndex[blockIndex] * 32L;
            if (startindex < 0)
            {
                return double.MaxValue;
            }
            // X of the block's last bit. For example, with start word 10 (bit 320), 4 words (128
            // bits), frequency 100 and first stamp 0, the last bit is 447 and lies at 4.47.
            return m_dFirstSampleTimeStamp + (startindex + rbnff[blockIndex].Length * 32L - 1) / m_dSamplingFrequency; 
        }

		/// <summary>Don't use</summary>
		override internal int rbrlp()
        {
            // Length in words of the oldest block.
            return rbnff[m_iStartBlockIndexForAllData].Length;
        }

		/// <summary>Don't use</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal long rbnsh(int blockIndex)
        {
            // A null slot counts as zero bits. TryGetBit and rbnsm end their block walks at the
            // first such slot, so an empty slot marks the end of their search.
            if (rbnff[blockIndex] is null)
                return 0;
            return rbnff[blockIndex].Length * 32L;
        }

		/// <summary>Don't use</summary>
		override internal void rbrlu(int removedCount)
        {            
            // removedCount is treated as a number of words. Each word removes 32 bits from the
            // count and moves the first stamp forward by 32 sample periods, so the remaining bits
            // keep their X. For example, 2 words at 32 Hz remove 64 bits and add 2.0 to the first
            // stamp.
            base.rbrlu(removedCount);
            // Reduce the overall count.
            var bitCountOfRemovedArray = ((long)removedCount) * 32;
            m_nMMCount -= bitCountOfRemovedArray;
            // Increase start time by removed bit count / sampling frequency
            m_dFirstSampleTimeStamp += bitCountOfRemovedArray / m_dSamplingFrequency;
            // Removing words shifts every block and word position. The stored stop position of
            // rbnsq and its pixel width are therefore cleared, and the next pass starts over.
            m_nLastMMBlockIndex = -1;
            m_nLastMMWordIndex = -1;
            m_nLastMMBitIndex = -1;
            m_dUsedPixelValueDifference = double.NaN;
        }

		/// <summary>Don't use</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		override internal double GetYValue(int blockIndex, int wordIndex)
        {
            // Returns the whole 32-bit word as a number, not a single bit mapped to DigitalLow or
            // DigitalHigh.
            return rbnff[blockIndex][wordIndex];
        }

		/// <summary>Don't use</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal PointDouble2D rbnsi(int blockIndex, int wordIndex, long index)
        {
            // Bits within a word are read least significant first: the global index modulo 32
            // selects the bit, which works because every block starts at a multiple of 32. For
            // example, index 37 reads bit 5 of its word.
            bool isHigh = (rbnff[blockIndex][wordIndex] & (1U << (int)(index % 32))) != 0;
            return new PointDouble2D(rbnsg(index), isHigh ? m_dDigitalHigh : m_dDigitalLow);
        }

        /// <summary>
        /// Returns X value of the sample at given index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        override internal double GetSeriesXFromIndex(int index)
        {
            // The int index is widened and looked up through GetDataPoint, so X comes from the
            // bit's index rather than from a stored value.
            return GetDataPoint((long)index).X;
        }

		/// <summary>Don't use</summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		override internal int GetBlockLength(UInt32[] data)
        {
            // A null block counts as length 0.
            if (data is null)
            {
                return 0;
            }
            return data.Length;
        }

		/// <summary>Don't use</summary>
		override internal void CreateEmptyDataArray()
        {
            base.CreateEmptyDataArray();
            // Allocates one slot per block for the word arrays, matching the base block capacity.
            // All slots start null, which rbnsh reads as zero bits.
            rbnff = new UInt32[m_iBlockCapacity][];
        }

        /// <summary>
        /// Returns min value for first sample timestamp.
        /// </summary>
        /// <returns></returns>
		override internal double rbrkw()
        {
            return m_dFirstSampleTimeStamp;
        }

		/// <summary>Don't use</summary>
		override internal double rbrkx()
        {
            // X of the last stored bit, found by a full lookup that starts from the oldest block.
            return GetDataPoint(m_nMMCount - 1).X;
        }

		/// <summary>Don't use</summary>
		override internal void UpdateGDIDrawDataAtEngine(
            double xMin,   // Current minimum value of the horizontal axis
            double xMax,   // Current maximum value of the horizontal axis
            int segmentIndex    // Segment index
            )
        {
            base.UpdateGDIDrawDataAtEngine(xMin, xMax, segmentIndex);

            _ = m_color;
            if (IsHighlighted())
            {
                if (m_mouseHighlight == Highlight.Blink)
                {
                    _ = m_Chart.rbiwi;
                    return;
                }
                DefaultColors.SimpleHighlightGradient.ToColorRD();
            }
        }

        /// <summary>
        /// Gets sample index of given X value in given block.
        /// </summary>
        /// <param name="dataArrayIndex"></param>
        /// <param name="xValue"></param>
        /// <returns></returns>
		internal long rbnsj(int dataArrayIndex, double xValue)
        {
            // Check lower barrier:
            if (xValue <= m_dFirstSampleTimeStamp)
            {
                // At or before the first stamp the result is index 0, whichever block was passed
                // in.
                return 0;
            }
            // Get block start index and time stamp:
            var blockArrayIndison = m_aSampleIndex[dataArrayIndex] * 32L;
            // X of the block's first bit. An X left of it also returns 0 rather than the block
            // start, so callers must pass the block that was found for xValue.
            var blockStartTimestamp = rbnsg(blockArrayIndison);
            // Handle sample time stamps smaller than block start time stamp:
            if (xValue < blockStartTimestamp)
            {
                return 0;
            }

            // Otherwise the index is the block start plus the elapsed time multiplied by the
            // frequency, truncated. For example, a block starting at bit 64 with frequency 10 and
            // first stamp 0 starts at 6.4; an X of 7.05 gives 64 + 6.5 = 70.5, truncated to 70.
            var array = rbnff[dataArrayIndex];
            
            // Last sample time stamp <= X?
            var lastSampleArrayIndex = blockArrayIndison + array.Length * 32L - 1;
            // If X is at or past the block's last bit, the last bit of this block is returned
            // instead of an index in a later block.
            var timeStamp = rbnsg(lastSampleArrayIndex);
            if (timeStamp <= xValue)
            {
                return blockArrayIndison + array.Length * 32 - 1;
            }
            // Return sample index at X:
            return (long)(blockArrayIndison + (xValue - blockStartTimestamp) * m_dSamplingFrequency);
        }

        /// <summary>
        /// Gets start index of samples matching X range 'start'.
        /// Returns index of the data array containing the sample index.
        /// </summary>
		internal long rbnsk(double xValue, out int dataArrayIndex, out int sampleArrayIndex)
        {
            // sampleArrayIndex stays 0 except in the past-the-end case, where it becomes the last
            // word of the last block.
            sampleArrayIndex = 0;
            // fast check if x is invalid:
            if (xValue <= m_dFirstSampleTimeStamp || m_nMMCount < 1)
            {
                // With no bits, or with an X at or before the first stamp, the oldest block and
                // bit 0 are returned.
                dataArrayIndex = m_iStartBlockIndexForAllData;
                return 0;
            }
            // rbnsg(BitCount) is the X one period past the last bit. An X beyond it selects the
            // last bit.
            if (rbnsg(m_nMMCount) < xValue)
            {
                // timestamp is not included anywhere, select the last sample:
                dataArrayIndex = rbnew();
                sampleArrayIndex = rbnff[dataArrayIndex].Length - 1;
                return m_nMMCount - 1;
            }
            // binary search block containing given timestamp: 
            int i1 = m_iStartBlockIndexForAllData, i2 = rbnew();
            // Binary search for the last block whose first-bit X is at most xValue, between the
            // oldest block and the block rbnew returns. It relies on block starts rising over that
            // index range. Rounding the midpoint up makes i1 = half always move forward, so the
            // loop ends when i1 and i2 meet.
            while (i1 != i2)
            {
                var half = (int)(Math.Ceiling((i1 + i2) / 2d));
                var startX = m_dFirstSampleTimeStamp + m_aSampleIndex[half] * 32d / m_dSamplingFrequency;
                if (xValue < startX)
                {
                    i2 = half - 1;
                }
                else
                {
                    i1 = half;
                }
            }
            dataArrayIndex = i1;
            // Within the chosen block, rbnsj converts X into the global bit index.
            return rbnsj(dataArrayIndex, xValue);
        }

		/// <summary>Don't use</summary>
		override internal int CalculatePointsToDelete(double xValue)
        {
            // Always returns -1 for this series type.
            return -1;
        }

        #region IDataReader Members

        /// <summary>
        /// Both readers return NaN instead of throwing when the index is not found.
        /// </summary>
        double IDataReader.getX(int index)
        {
            PointDouble2D pt;
            if (GetPointAtIndex(index, out pt))
            {
                return pt.X;
            }
            else
            {
                return double.NaN;
            }
        }

        double IDataReader.getY(int index)
        {
            double yVal;
            if (GetValueAtIndex(index, out yVal))
            {
                return yVal;
            }
            else
            {
                return double.NaN;
            }
        }

        /// <remarks>For internal use. This is a member of IDataReader</remarks>
        int IDataReader.getPointCount()
        {
            // Reports m_iPointCount, which is a separate value from BitCount.
            return m_iPointCount;
        }
        #endregion

        /// <summary>Don't use</summary>
		override internal float CalculateXFactorNonPacked(
            float angleWidth,
            double valueRange,
            float graphWidth
            )
        {
            // Scales a pixel distance onto a span of 2 units across the graph width. For example,
            // a width of 800 gives 0.0025 per pixel.
            return 2f / graphWidth; 
        }

		/// <summary>Don't use</summary>
		override internal float CalculateXOffsetNonPacked(
            float transStep,
            float angleWidth,
            float graphWidth,
            double value,
            double rangeMin,
            double rangeLength,
            float graphLeft
            )
        {
            // Starts from -1 and adds twice the sum of graphWidth/transStep and the value's
            // fraction of the range scaled by angleWidth.
            return -1f + (float)(2d * (graphWidth / transStep + (value - rangeMin) / rangeLength * angleWidth));
        }

        /// <summary>Calculates from current data Y-axis min and Y-axis max within given X range.</summary>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
            }
            // Check if have data
            if (m_nMMCount < 1)
            {
                // With no bits, both outputs are NaN and the method returns false.
                yMin = double.NaN;
                yMax = double.NaN;
                return false;
            }

            // Get first index of the buffers
            int startBlockIndex, startSampleIndex;
            // rbnsk gives the first bit index at xRangeMin together with its block. A negative
            // result is replaced by bit 0 of block 0.
            long startMMSampleIndex = rbnsk(xRangeMin, out startBlockIndex, out startSampleIndex);
            if (startMMSampleIndex < 0)
            {
                startMMSampleIndex = 0;
                startBlockIndex = 0;
                startSampleIndex = 0;
            }

            var digitLow = false;
            var digitHigh = false;
            bool zeroChangingSample;

            int endBlockIndex, endSampleIndex;
            long endMMSampleIndex = rbnsk(xRangeMax, out endBlockIndex, out endSampleIndex);

            // First bit of the start block. TryGetBit advances it as the scan crosses into later
            // blocks.
            long blockArrayIndex = m_aSampleIndex[startBlockIndex] * 32;
                        
            // Scans inclusively from the start index to the end index and stops once both a
            // cleared and a set bit have been seen, since the result cannot widen further. For
            // example, bits 0, 0, 1 stop the scan at the third bit.
            for(var sampleIndex = startMMSampleIndex; sampleIndex <= endMMSampleIndex ; sampleIndex++)
            {
                if (TryGetBit(sampleIndex, ref startBlockIndex, ref blockArrayIndex, out zeroChangingSample))
                {
                    if (zeroChangingSample)
                    {
                        digitHigh = true;
                    }
                    else
                    {
                        digitLow = true;
                    }
                    if (digitHigh && digitLow)
                        break;
                }
            }

            // Only set bits give yMin = yMax = DigitalHigh, only cleared bits give both
            // DigitalLow, and a mix gives DigitalLow to DigitalHigh.
            yMin = digitLow ? m_dDigitalLow : m_dDigitalHigh;
            yMax = digitHigh ? m_dDigitalHigh : m_dDigitalLow;

            return true;
        }

        /// <summary>
        /// Gets the digit value at given index.
        /// </summary>
        /// <param name="index">Digit index</param>  
        /// <param name="blockIndex">Block index - caller should set this to block index , this will be modified to the correct block if needed</param>
        /// <param name="blockStartBit">Block array index - caller should set this to block array index of currently used block, this will be updated to the new block index, if sample is found inside it</param>
        /// <param name="value">Out: digit value at lookup sample index</param>  
        /// <returns></returns>
        private bool TryGetBit(long index, ref int blockIndex, ref long blockStartBit, out bool value)
        {
            // Precondition: index must not lie before blockStartBit, because the walk only moves
            // forward and a smaller index would produce a negative word offset. Indexes at or past
            // BitCount fail at once.
            value = false;
            if (m_nMMCount <= index)
            {
                return false;
            }
            int dataArrayIndex = blockIndex;
            long blockLengthInBits = rbnsh(dataArrayIndex);
            // Search matching array index from buffer arrays
            while (0 < blockLengthInBits)
            {
                // Each block covers bits from blockStartBit up to blockStartBit + length,
                // excluding the end. Past that range, the start advances by the block's bit length
                // and the slot index moves on, wrapping to 0 at m_iBlockCapacity. The walk ends at
                // a null or empty slot.
                if (index < blockStartBit + blockLengthInBits)
                {
                    // Found data buffer array containing sample index
                    blockIndex = dataArrayIndex;
                    // The word offset is (index - blockStartBit) / 32 and the bit within the word
                    // is index % 32; both line up because block starts are multiples of 32. For
                    // example, a block starting at bit 64 and index 101 give word 1 and bit 5.
                    var sample = rbnff[dataArrayIndex][(index - blockStartBit) / 32L];
                    var bitIndex = (int)(index % 32);
                    value = (sample & (1U << bitIndex)) != 0;
                    return true;
                }
                blockStartBit += blockLengthInBits;
                dataArrayIndex++;
                if (m_iBlockCapacity <= dataArrayIndex)
                    dataArrayIndex = 0;
                blockLengthInBits = rbnsh(dataArrayIndex);
            }
            return false;
        }

		/// <summary>Don't use</summary>
		internal bool rbnsm(
            long index,              // Sample index in the buffer
            ref int dataArrayIndexRef,   // Data array index 
            ref int dataArrayStartIndex,   // Required data array start index
            out PointDouble2D point,        // Found point, or NaN point if not found 
            bool clampToAxisY,
            bool backward = false
            )
        {
            // A NaN point is returned whenever the index is not found.
            point = new PointDouble2D(double.NaN, double.NaN);
            if (!backward)
            { 
                if (m_nMMCount <= index)
                {
                    return false;
                }
                int dataArrayIndex = dataArrayIndexRef;

                // Unlike TryGetBit, this walk counts in words: dataArrayStartIndex is the start
                // word of the current block. Both refs are updated, so a caller stepping the index
                // by 1 resumes from the block it last hit.
                int wordSampleIndex = (int)(index / 32L);
                // Search matching array index from buffer arrays
                long blockLengthInBits = rbnsh(dataArrayIndex);
                while (0 < blockLengthInBits)
                {
                    var wordCountInBlock = (int)(blockLengthInBits / 32L);
                    if (wordSampleIndex < dataArrayStartIndex + wordCountInBlock)
                    {
                        // Found data buffer array containing sample index
                        dataArrayIndexRef = dataArrayIndex;
                        // The word offset inside the block is the global word minus the block's
                        // start word. rbnsi then picks the bit and builds the point with X and
                        // level.
                        point = rbnsi(dataArrayIndex, wordSampleIndex - dataArrayStartIndex, index);
                        // Clamp into range:
                        if (clampToAxisY)
                        {
                            // With clamping on, a level outside the Y axis range is moved to the
                            // nearer axis limit. For example, High 5 on an axis from 0 to 4
                            // becomes 4.
                            if (point.Y < m_axisY.m_dMinimum)
                            {
                                point.Y = m_axisY.m_dMinimum;
                            }
                            else if (point.Y > m_axisY.m_dMaximum)
                            {
                                point.Y = m_axisY.m_dMaximum;
                            }
                        }
                        return true;
                    }
                    dataArrayStartIndex += (int)(blockLengthInBits / 32L);
                    dataArrayIndex++;
                    if (m_iBlockCapacity <= dataArrayIndex)
                        dataArrayIndex = 0;
                    blockLengthInBits = rbnsh(dataArrayIndex);
                }
            }
            else // backward
            {
                // The backward branch walks toward lower slots, subtracting each block's word
                // count from dataArrayStartIndex and wrapping below 0 to slot rbncr - 1. A block
                // is accepted only when the word lies at or after the block's start.
                if (m_nMMCount <= index)
                {
                    return false;
                }
                int dataArrayIndex = dataArrayIndexRef;

                int wordSampleIndex = (int)(index / 32L);
                // Search matching array index from buffer arrays
                long blockLengthInBits = rbnsh(dataArrayIndex);
                while (0 < blockLengthInBits)
                {
                    var wordCountInBlock = (int)(blockLengthInBits / 32L);
                    if (wordSampleIndex < dataArrayStartIndex + wordCountInBlock)
                    {
                        // Found data buffer array containing sample index
                        dataArrayIndexRef = dataArrayIndex;
                        if (0 <= wordSampleIndex - dataArrayStartIndex)
                        {
                            point = rbnsi(dataArrayIndex, wordSampleIndex - dataArrayStartIndex, index);
                            // Clamp into range:
                            if (clampToAxisY)
                            {
                                if (point.Y < m_axisY.m_dMinimum)
                                {
                                    point.Y = m_axisY.m_dMinimum;
                                }
                                else if (point.Y > m_axisY.m_dMaximum)
                                {
                                    point.Y = m_axisY.m_dMaximum;
                                }
                            }
                            return true;
                        }
                    }
                    dataArrayStartIndex -= (int)(blockLengthInBits / 32L);
                    dataArrayIndex--;
                    if (dataArrayIndex < 0)
                        dataArrayIndex = rbncr - 1;
                    blockLengthInBits = rbnsh(dataArrayIndex);
                }
            }
            return false;
        }

        /// <summary>
        /// Gets block array index and word index within that block containing sample of given sample index, or the nearest sample at the left side.
        /// </summary>
		internal bool rbney(
            long index,
            out int blockIndex,
            out int wordIndex)
        {
            // Both outputs stay -1 when the method returns false.
            blockIndex = -1;
            wordIndex = -1;
            int i1 = m_iStartBlockIndexForAllData;
            // Last used block slot: the oldest slot plus rbncs - 1, wrapped by the capacity. For
            // example, capacity 8, oldest slot 6 and rbncs 4 give slot 1, so the used slots are 6,
            // 7, 0 and 1.
            int i2 = i1 + rbncs - 1;
            i2 = i2 % m_iBlockCapacity;
            // When the used slots wrap, the search is limited to the unwrapped half that covers
            // the index: slots 0 to i2, or i1 to capacity-1. An index in neither half returns
            // false.
            if (i2 < i1)
            {
                // Range is across end of buffer arrays
                if (m_aSampleIndex[0] * 32L <= index && index <= m_aSampleIndex[i2] * 32L + rbnsh(i2) - 1)
                {
                    // Range is from start of array
                    i1 = 0;
                }
                else if (m_aSampleIndex[i1] * 32L <= index && index <= m_aSampleIndex[m_iBlockCapacity - 1] * 32L + rbnsh(m_iBlockCapacity - 1) - 1)
                {
                    // Range is until end of array
                    i2 = m_iBlockCapacity - 1;
                }
                else
                {
                    return false;
                }
            }

            // The same upward-rounded binary search as in rbnsk, but on bit starts: it finds the
            // last block that starts at or before the index.
            while (i1 != i2)
            {
                var half = (int)Math.Ceiling((i1 + i2) / 2d);
                if (index < m_aSampleIndex[half] * 32L)
                {
                    i2 = half - 1;
                }
                else
                {
                    i1 = half;
                }
            }
            blockIndex = i1;
            // The word offset is clamped into the block. An index past the block's end becomes its
            // last word, which gives the nearest word to the left.
            wordIndex = (int)((index - m_aSampleIndex[blockIndex] * 32L) / 32);
            if (rbnff[blockIndex].Length <= wordIndex)
            {
                // Sample index is out of block on right.
                wordIndex = rbnff[blockIndex].Length - 1;
            }

            if (wordIndex < 0)
            {
                // Sample index is out of block on left.
                wordIndex = 0;
            }
            return true;
        }

        /// <summary>Don't use</summary>
        private int FindBlockIndexAtX(
            double xValue, 
            out int wordIndex)
        {
            // X is turned into a bit index as (x - first stamp) multiplied by the frequency,
            // truncated. An X before the data returns the oldest block with word 0.
            long index = (long)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            if (index < 0)
            {
                wordIndex = 0;
                return m_iStartBlockIndexForAllData;
            }
            int blockIndex;
            if (rbney(index, out blockIndex, out wordIndex))
            {
                return blockIndex;
            }
            else
            {
                // Both outputs are -1 when rbney finds no block.
                wordIndex = -1;
                return -1;
            }
        }

		/// <summary>Don't use</summary>
		private double[] CopyRectValues(double[] target, int index)
        {
            // Copies one rectangle row, in left, top, right, bottom order, into a caller-supplied
            // array of at least 4 elements, and returns that same array.
            target[0] = m_aBinPoints[index, RECT_LEFT];
            target[1] = m_aBinPoints[index, RECT_TOP];
            target[2] = m_aBinPoints[index, RECT_RIGHT];
            target[3] = m_aBinPoints[index, RECT_BOTTOM];
            return target;
        }

		/// <summary>Don't use</summary>
		private double[] GetRectValues(int index)
        {
            // Returns the same four values as CopyRectValues, in a new array.
            return new double[]
            {
                m_aBinPoints[index,RECT_LEFT], 
                m_aBinPoints[index,RECT_TOP],
                m_aBinPoints[index,RECT_RIGHT], 
                m_aBinPoints[index,RECT_BOTTOM]
            };
        }

        /// <summary>
        /// Upfront calculation of min and max values for rendering nodes.
        /// </summary>
		internal void rbnsq(
            double xMin, 
            double xMax, 
            int segmentIndex, 
            int scrollMode)
        {
            rbneg = true;
            // Nothing is built when rbncs is below 1.
            if (rbncs < 1)
            {
                return;
            }

            // When scale breaks are on, the axis segment under the centre of xMin to xMax supplies
            // the graph width; otherwise the active range supplies it.
            var centerCoord = (int)m_axisX.ValueToCoordPx((xMin + xMax) / 2d, false, null);
            AxisRange gew;
            if (!m_axisX.HasEnabledScaleBreaks() || !m_axisX.FindSegmentAtCoord(centerCoord, segmentIndex, out gew))
            {
                gew = m_axisX.m_activeAxisRange;
            }

            var graphWidth = (int)gew.DrawRectangle.Width;

            // Get unit difference between two adjacent pixel values in horizontal direction
            double[] tmpX;
            m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out tmpX, false);
            // X width of one pixel across the active draw rectangle, made positive for reversed
            // axes. For example, an axis from 0 to 10 over 1000 pixels gives 0.01.
            double pixelValueDifference = (tmpX[1] - tmpX[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width;
            if (pixelValueDifference < 0)
            {
                pixelValueDifference = -pixelValueDifference;
            }
            // Base-10 log of how far the pixel width has moved from the one the stored rows used.
            // Rows are rebuilt when this log is finite and above -6, that is, when the change
            // exceeds 1e-6. For example, 0.01 to 0.0100001 is a change of 1e-7, log -7, so no
            // rebuild happens. An unchanged width gives negative infinity, which also means no
            // rebuild.
            var mnDiffLog = Math.Log10(Math.Abs(pixelValueDifference - m_dUsedPixelValueDifference));

            // Check if previous optimization is fine
            if (m_aBinPoints is null ||
                m_nLastRenderedWidth != graphWidth || 
                double.IsNaN(m_dUsedPixelValueDifference) ||
                ( (double.NegativeInfinity < mnDiffLog) && (-6 < mnDiffLog) )  
                )
            {
                // Reset optimization values
                m_nLastRenderedWidth = graphWidth;
                // A rebuild also happens when there are no rows, the width in pixels changed, or
                // no pixel width is stored. rbnfa gets the new width before any row is read, and
                // the redo flag plus the cleared stop position force a full pass from xMin further
                // down.
                rbnfa(graphWidth);
                rbnef = true;
                m_nLastMMBlockIndex = -1;
                m_dUsedPixelValueDifference = pixelValueDifference;
                m_dLastScrollOptimizedX = double.MinValue;
                // m_rectTypes must have at least one entry per rectangle row, so it grows here
                // with its old entries kept.
                var oldLength = m_aBinPoints.GetLength(0);
                if (m_rectTypes is null)
                {
                    m_rectTypes = new OptimizedRectangleTypeEnum[oldLength];
                }
                else
                {
                    if (m_rectTypes.Length < oldLength)
                    {
                        var temp = new OptimizedRectangleTypeEnum[oldLength];
                        Array.Copy(m_rectTypes, 0, temp, 0, m_rectTypes.Length);
                        m_rectTypes = temp;
                    }
                }
            }
            // Index of the last valid row of m_aBinPoints.
            var mmIndexesIndex = m_aBinPoints.GetLength(0) - 1;

            // Wrap around to the start of the rectangle buffer when it is full
            var mmNextMMIndex = m_iBinIndexActive + 1;
            // Next row to write after the active one. Past the last row it wraps to 0 and rbndl is
            // set, so rows are reused as a ring.
            if (mmIndexesIndex < mmNextMMIndex)
            {
                mmNextMMIndex = 0;
                rbndl = true;
            }
            // Check if we need to redo an optimization part after X axis change.
            var firstMMCheck = xMax <= m_aBinPoints[m_iBinStartIndexForAllData, RECT_LEFT];
            // A redo is also forced when xMax is at or left of the first stored rectangle. The
            // same happens when the width, scroll mode or reversed state differs from the values
            // the last pass stored in rbndq, rbndr and rbnds.
            rbnef |= (graphWidth != rbndq || m_axisX.m_enumScrollMode != rbndr || m_axisX.m_bReversed != rbnds) | firstMMCheck;

            // While scrolling, the already optimized range needs no update
            if (rbnef || scrollMode != 2 || segmentIndex != 0 || !(xMax < m_axisX.m_dScrollPos) || !(xMax < m_dLastScrollOptimizedX))
            {
                // Update required?
                if (rbnen || rbnef)
                {
                    // Building is skipped only when no redo is pending, scrollMode is 2,
                    // segmentIndex is 0, and xMax is below both the axis scroll position and the
                    // last X built while scrolling. Even then, the transform values further down
                    // are refreshed. Inside, building needs rbnen or the redo flag, and the
                    // current axis state is recorded for the next comparison.
                    rbndq = graphWidth;
                    rbndr = m_axisX.m_enumScrollMode;
                    rbnds = m_axisX.m_bReversed;
                    rbneb = xMin;
                    rbnec = xMax;
                    // Starts from the stored stop position; a stored block index of 0 or more
                    // means a previous pass can be continued.
                    var mmIndex = m_nLastMMBlockIndex;
                    var mmIndex2 = m_nLastMMWordIndex;
                    var mmSampleIndex = m_nLastMMBitIndex;
                    var mmLastSegmentValue = m_bLastSegmentValue;
                    var continuePrevious = 0 <= m_nLastMMBlockIndex;
                    if (continuePrevious)
                    {
                        // A continuation is dropped when xMin lies left of the rectangle
                        // GetBinIndex returns for it while the data starts at or before xMin. In
                        // that case the stored rows would not cover the left part of the view.
                        var firstRectIndex = GetBinIndex(xMin);
                        if (0 <= firstRectIndex && xMin < m_aBinPoints[firstRectIndex, RECT_LEFT] && m_dFirstSampleTimeStamp <= xMin)
                        {
                            continuePrevious = false;
                        }
                    }
                    if (!continuePrevious || rbnef)
                    {
                        // Optimize all from the start of the visible range
                        ResetOptimizationState();
                        // For a full pass all positions are reset, and when xMax lies before the
                        // data nothing is rendered.
                        if (xMax < m_dFirstSampleTimeStamp)
                        {
                            m_iBinCountToRender = 0;
                            return;
                        }
                        // The starting block and word come from xMin; -1 means no stored data at
                        // that X.
                        mmIndex = FindBlockIndexAtX(xMin, out mmIndex2);
                        if (mmIndex < 0)
                        {
                            // There is no data in the current range
                            m_iBinCountToRender = 0;
                            return;
                        }
                        // Start bit within the word: compute the X of the word's bit 0, then
                        // multiply (xMin - that X) by the frequency. For example, frequency 100,
                        // first stamp 0, block start word 2 and word 1 give bit 96 at 0.96; an
                        // xMin of 1.05 then gives bit 9.
                        var time = m_dFirstSampleTimeStamp + (m_aSampleIndex[mmIndex] + mmIndex2) * 32L / m_dSamplingFrequency;
                        mmSampleIndex = (int)((xMin - time) * m_dSamplingFrequency);
                        if (mmSampleIndex < 0)
                        {
                            mmSampleIndex = 0;
                        }
                        // The left edge state is cleared, row 0 becomes the active row, and the
                        // next write goes there.
                        m_dLastEdgeX = double.NaN;
                        m_dRectStartX = double.NaN;
                        m_bLeftPointDone = false;
                        m_rectType = OptimizedRectangleTypeEnum.LeftEdge;
                        m_dMMLastX = double.NaN;
                        rbndl = false;
                        m_iBinIndexActive = 0;
                        mmNextMMIndex = m_iBinIndexActive;
                        m_nLastRenderedWidth = graphWidth;
                        m_dUsedPixelValueDifference = pixelValueDifference;
                        continuePrevious = false;
                    }

                    int newBlockElemNdx;
                    // The end position (block, word and bit where the pass stops) comes from xMax.
                    int newBlockArrayIndex = FindBlockIndexAtX(xMax, out newBlockElemNdx);
                    int newEndSampleIndex;

                    if (newBlockArrayIndex < 0) {
                        // When xMax lies past the data, the block before slot rbncr is used,
                        // wrapping to the last slot, with its last word and bit 31.
                        newBlockArrayIndex = rbncr - 1;
                        if (newBlockArrayIndex < 0)
                        {
                            newBlockArrayIndex = m_iBlockCapacity - 1;
                        }
                        newBlockElemNdx = rbnff[newBlockArrayIndex].Length - 1;
                        newEndSampleIndex = 31;
                    }
                    else {
                        // X just past the end word. If that X is at or before xMax, the whole word
                        // is included up to bit 31.
                        var time = m_dFirstSampleTimeStamp + (m_aSampleIndex[newBlockArrayIndex] + newBlockElemNdx + 1) * 32L / m_dSamplingFrequency;
                        if (time <= xMax){
                            newEndSampleIndex = 31;
                        }
                        else { 
                            newEndSampleIndex = (int)((xMax - time) * m_dSamplingFrequency);
                            if (newEndSampleIndex <= 0 || 31 < newEndSampleIndex)
                            {
                                newEndSampleIndex = 31;
                            }
                        }
                    }

                    if (!continuePrevious) {
                        // On a full pass the starting level is read from the start bit itself; a
                        // continuation keeps the level stored by the last pass.
                        mmLastSegmentValue = (rbnff[mmIndex][mmIndex2] & (1U << mmSampleIndex)) != 0;
                    }
                    // X of the start bit. Processing begins one bit after it, carrying into the
                    // next word and block and wrapping the block slot to 0 at capacity. If that
                    // carry lands on slot rbncr, nothing is processed.
                    var lastValT = m_dFirstSampleTimeStamp + ((m_aSampleIndex[mmIndex] + mmIndex2) * 32L + mmSampleIndex) / m_dSamplingFrequency;
                    var dataEndReached = false;
                    mmSampleIndex++;
                    if (31 < mmSampleIndex) {
                        mmSampleIndex = 0;
                        mmIndex2++;
                        if (rbnff[mmIndex].Length <= mmIndex2)
                        {
                            mmIndex2 = 0;
                            mmIndex++;
                            if (m_iBlockCapacity <= mmIndex)
                            {
                                mmIndex = 0;
                            }
                            dataEndReached = mmIndex == rbncr;
                        }
                    }
                    if (!dataEndReached)
                    {
                        if (double.IsNaN(m_dRectStartX))
                        {
                            m_dRectStartX = lastValT;
                        }
                        // On a full pass the left border gets a level row one sample period wide,
                        // at High or Low according to the start bit, so the view starts with the
                        // signal level before any change.
                        if (!continuePrevious) { // Handle left border
                            var lastValT3 = lastValT + (1 / m_dSamplingFrequency);
                            if (mmLastSegmentValue)
                            {
                                m_rectType = OptimizedRectangleTypeEnum.MaxY;
                                UpdateBinPointsAndIncreaseIndex(ref mmNextMMIndex, lastValT, lastValT3, m_iBinMaxIndex, lastValT, m_dDigitalHigh, lastValT3, m_dDigitalHigh, true);
                                m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.MaxY;
                            }
                            else
                            {
                                m_rectType = OptimizedRectangleTypeEnum.MinY;
                                UpdateBinPointsAndIncreaseIndex(ref mmNextMMIndex, lastValT, lastValT3, m_iBinMaxIndex, lastValT, m_dDigitalLow, lastValT3, m_dDigitalLow, true);
                                m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.MinY;
                            }
                        }
                        // First bit to process in the first word; every later word starts at bit
                        // 0.
                        var minYNdx = mmSampleIndex;
                        var blockIndex = mmIndex;
                        for (; ; ){
                            // Walks block slots from the start block to the end block, wrapping at
                            // capacity. In the end block only words up to the end word are read,
                            // and in that word only bits up to the end bit.
                            if (blockIndex == m_iBlockCapacity)
                            {
                                blockIndex = 0;
                            }
                            var blockEndIndex = blockIndex != newBlockArrayIndex ? rbnff[blockIndex].Length - 1 : newBlockElemNdx;
                            for (var wordIndex = mmIndex2; wordIndex <= blockEndIndex; wordIndex++)
                            {
                                var timeOffset = blockIndex == newBlockArrayIndex && wordIndex == newBlockElemNdx ? newEndSampleIndex : 31;
                                var wordStartTime = m_dFirstSampleTimeStamp + (m_aSampleIndex[blockIndex] + wordIndex) * 32d / m_dSamplingFrequency;
                                var sample = rbnff[blockIndex][wordIndex];
                                // A word whose bits are all 0 or all 1, and which is read whole,
                                // is processed as one sample at its start X, with m_dMMLastX set
                                // to the X of its bit 31. This replaces 32 separate calls. For
                                // example, at 1000 Hz a word of all ones starting at 2.0 extends
                                // the run to 2.031.
                                var allValuesSame = sample == uint.MaxValue;
                                // Optimize with 32x bool skip if all bits are equal
                                if (minYNdx == 0 && timeOffset == 31 && (sample == 0u || allValuesSame))
                                {
                                    m_dMMLastX = wordStartTime + timeOffset / m_dSamplingFrequency;
                                    ProcessSample(ref mmLastSegmentValue, ref mmNextMMIndex, pixelValueDifference, wordStartTime, allValuesSame);
                                }
                                else
                                {
                                    // Optimize between begin and end bits
                                    for (var timeOffsetCounter = minYNdx; timeOffsetCounter <= timeOffset; timeOffsetCounter++)
                                    {
                                        // Per-bit path for mixed words and for partial first or
                                        // last words; the local variable holds the single bit's
                                        // value here.
                                        allValuesSame = (sample & (1U << timeOffsetCounter)) != 0;
                                        var time = wordStartTime + timeOffsetCounter / m_dSamplingFrequency;
                                        m_dMMLastX = time;
                                        ProcessSample(ref mmLastSegmentValue, ref mmNextMMIndex, pixelValueDifference, time, allValuesSame);
                                    }
                                    minYNdx = 0;
                                }
                            }
                            mmIndex2 = 0;
                            if (blockIndex == newBlockArrayIndex)
                                break;
                            blockIndex++;
                        }

                        // Records how far this pass reached while scrollMode is 2 on segment 0,
                        // which feeds the skip test near the top.
                        if (scrollMode == 2 && segmentIndex == 0)
                        {
                            m_dLastScrollOptimizedX = m_dMMLastX;
                        }

                        // Stores the end position and level so the next pass can continue from
                        // there, then clears both build flags.
                        m_nLastMMBlockIndex = newBlockArrayIndex;
                        m_nLastMMWordIndex = newBlockElemNdx;
                        m_nLastMMBitIndex = newEndSampleIndex;
                        m_bLastSegmentValue = mmLastSegmentValue;

                        rbnen = false;
                        rbnef = false;
                    }
                }
            }

            // Horizontal transform: XFactor from the active page, negated for a reversed axis. The
            // origin is the draw rectangle's right edge when reversed and its left edge otherwise.
            rbned = m_axisX.m_activePageSettings.XFactor;
            if (m_axisX.m_bReversed) {
                rbned = -rbned;
                rbndt = m_axisX.m_activeAxisRange.DrawRectangle.Right;
            }
            else {
                rbndt = m_axisX.m_activeAxisRange.DrawRectangle.Left;
            }
            m_axisY.GetGraphSegmentTopAndHeight(out float axisYGraphTop, out float axisYGraphHeight);
            // Vertical scale in pixels per Y unit. It is negative for a normal axis, with the
            // origin at the segment bottom (top plus height); for a reversed axis the sign flips
            // and the origin is the segment top. For example, a height of 200 pixels over an axis
            // from 0 to 5 gives -40.
            rbnee = -axisYGraphHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
            rbndu = axisYGraphTop;
            if (m_axisY.m_bReversed)
            {
                rbnee = -rbnee;
            }
            else {
                rbndu += axisYGraphHeight;
            }

            // m_iBinIndexActive is set to the last written rectangle, wrapping to the final slot when the next
            // index is 0.
            if (mmNextMMIndex != m_iBinIndexActive) {
                // The active row becomes the last row written, wrapping to the final row when the
                // next index is 0. Once rows have wrapped, the oldest row is the one after the
                // active row.
                m_iBinIndexActive = mmNextMMIndex - 1;
                if (m_iBinIndexActive < 0) {
                    m_iBinIndexActive = mmIndexesIndex;
                }
                if (rbndl)
                {
                    m_iBinStartIndexForAllData = m_iBinIndexActive + 1;
                    if (mmIndexesIndex < m_iBinStartIndexForAllData)
                    {
                        m_iBinStartIndexForAllData = 0;
                    }
                }
            }

            rbnfb(xMin);

            // Reset rect count if outside of range xMin ... xMax
            if (xMax < m_aBinPoints[rbncx, RECT_LEFT]){
                // Nothing is drawn when xMax is left of row rbncx, or when xMin is right of the
                // active row's right edge.
                m_iBinCountToRender = 0;
            }
            if (m_aBinPoints[m_iBinIndexActive,RECT_RIGHT] < xMin){
                m_iBinCountToRender = 0;
            }
        }

        /// <summary>
        /// Feeds one sample, or one uniform word, into the rectangle rows. A run is the stretch
        /// since m_dRectStartX; runs longer than pixelValueDifference get their own flat row at
        /// High or Low, and shorter ones are merged. Rows are written through
        /// UpdateBinPointsAndIncreaseIndex, which advances nextRectIndex, and each row's kind is
        /// stored in m_rectTypes.
        /// </summary>
        private void ProcessSample(ref bool lastValue, ref int nextRectIndex, double pixelValueDifference, double x, bool value)
        {
            if (value == lastValue)
            {
                // Same level: nothing changes until the run exceeds one pixel. Then, if no level
                // row is open, one is started from the run start to m_dMMLastX; otherwise the open
                // row's right edge moves to m_dMMLastX.
                if (pixelValueDifference < m_dMMLastX - m_dRectStartX)
                {
                    m_bLeftPointDone = false;
                    if (m_rectType == OptimizedRectangleTypeEnum.None)
                    {
                        if (value)
                        {
                            m_rectType = OptimizedRectangleTypeEnum.MaxY;
                            UpdateBinPointsAndIncreaseIndex(ref nextRectIndex, m_dRectStartX, m_dMMLastX, m_iBinMaxIndex, m_dRectStartX, m_dDigitalHigh, m_dMMLastX, m_dDigitalHigh, true);
                            m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.MaxY;
                            return;
                        }
                        m_rectType = OptimizedRectangleTypeEnum.MinY;
                        UpdateBinPointsAndIncreaseIndex(ref nextRectIndex, m_dRectStartX, m_dMMLastX, m_iBinMaxIndex, m_dRectStartX, m_dDigitalLow, m_dMMLastX, m_dDigitalLow, true);
                        m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.MinY;
                        return;
                    }
                    m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = m_dMMLastX;
                    return;
                }
            }
            else
            {
                // Level changed. If no edge is pending, or the run exceeds a pixel, the open row
                // is closed at x, a zero-width row from High to Low marks the edge at x, and a new
                // flat row for the new level starts at x.
                if (!m_bLeftPointDone || pixelValueDifference < m_dMMLastX - m_dRectStartX)
                {
                    m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = x;
                    m_bLeftPointDone = true;
                    m_dLastEdgeX = x;
                    m_rectType = OptimizedRectangleTypeEnum.None;

                    UpdateBinPointsAndIncreaseIndex(ref nextRectIndex, x, x, m_iBinMaxIndex, x, m_dDigitalHigh, x, m_dDigitalLow, true);
                    m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.None;
                    m_dRectStartX = m_dMMLastX;

                    if (value)
                    {
                        m_rectType = OptimizedRectangleTypeEnum.MaxY;
                        UpdateBinPointsAndIncreaseIndex(ref nextRectIndex, x, m_dMMLastX, m_iBinMaxIndex, x, m_dDigitalHigh, m_dMMLastX, m_dDigitalHigh, true);
                        m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.MaxY;
                    }
                    else {
                        m_rectType = OptimizedRectangleTypeEnum.MinY;
                        UpdateBinPointsAndIncreaseIndex(ref nextRectIndex, x, m_dMMLastX, m_iBinMaxIndex, x, m_dDigitalLow, m_dMMLastX, m_dDigitalLow, true);
                        m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.MinY;
                    }
                }
                else if (m_rectType == OptimizedRectangleTypeEnum.MinY || m_rectType == OptimizedRectangleTypeEnum.MaxY) {
                    // A flat row narrower than a pixel is turned in place into a full High-to-Low
                    // block reaching x, so rapid toggling inside one pixel draws as one filled
                    // band instead of many edges. For example, a pixel width of 0.01 at 1000 Hz
                    // lets up to 10 bits share one block.
                    if (m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] - m_aBinPoints[m_iBinIndexActive, RECT_LEFT] < pixelValueDifference)
                    {
                        m_rectType = OptimizedRectangleTypeEnum.None;
                        m_aBinPoints[m_iBinIndexActive, RECT_TOP] = m_dDigitalHigh;
                        m_aBinPoints[m_iBinIndexActive, RECT_BOTTOM] = m_dDigitalLow;
                        m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = x;
                        m_rectTypes[m_iBinIndexActive] = OptimizedRectangleTypeEnum.None;
                    }
                    else {
                        // A flat row at least one pixel wide is closed at x, and an edge row is
                        // added at x.
                        m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = x;
                        UpdateBinPointsAndIncreaseIndex(ref nextRectIndex, x, x, m_iBinMaxIndex, x, m_dDigitalHigh, x, m_dDigitalLow, true);
                    }
                }
                else {
                    // When an edge or block row is open, it just widens to x.
                    m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = x;
                }
                // The run restarts at the last X, and the caller's level takes the new value.
                m_dRectStartX = m_dMMLastX;
                lastValue = value;
            }
        }

        /// <summary>Frees down large memory chunk that holds copies of rendering data from previous rendering pass.</summary>
        internal override void FreeDrawData(bool freeAll = false) {
            // freeAll also clears every cached rectangle position, so the next rbnsq pass starts
            // from xMin.
            base.FreeDrawData(freeAll);
            if (freeAll) {
                ResetOptimizationState();
                m_nLastMMBlockIndex = -1;
                m_nLastMMWordIndex = -1;
                m_nLastMMBitIndex = -1;
            }
        }
        #endregion

        /// <summary>Don't use</summary>
        internal override void UpdateStatXMax()
        {
            if (rbnff != null)
            {
                // rbndx is cleared only while the last bit is read, and then restored.
                bool oldState = rbndx;
                rbndx = false;
                var max = GetDataPoint(m_nMMCount - 1);
                m_stat.XMax = max.X;
                rbndx = oldState;
            }
        }

        #region Mouse Point Solving
        /// <summary>
        /// Determines whether the specified point is within the SeriesAreaRect.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="useDIP">Are the coords in DIPs.</param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
            }

            // y is converted from DIPs here, while x is passed with useDIP to the axis conversion
            // below.
            if (useDIP)
                y = (int)DpiHelper.DipToPx(y, false);


            if (m_Chart != null && m_axisX != null && m_axisY != null && 0 < m_iPointCount &&
                m_axisX.CoordToValue(x, out double valueX, false, useDIP) &&
                m_axisY.CoordToValue(y, out double valueY, false))
            {
                // The hit test checks the rectangle row GetBinIndex returns for the X value first,
                // then its neighbours.
                var dataBlockIndex = GetBinIndex(valueX);
                if (dataBlockIndex < 0) return false;

                // Get unit difference between two adjacent pixel values in horizontal direction
                double[] tmpX;
                m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out tmpX, false);
                // The horizontal tolerance is half of (line width + 2) pixels, expressed in X
                // units. For example, a line width of 1 and 0.01 per pixel give 0.015.
                double dHdelta = ((tmpX[1] - tmpX[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width) * (m_dLineWidth + 2) / 2;
                if (dHdelta < 0) dHdelta = -dHdelta;

                // Get unit difference between two adjacent pixel values in vertical direction
                double[] tmpY;
                // Y units per pixel are measured over a 1000-pixel span.
                m_axisY.CoordsToValues(new float[] { 0, 1000 }, out tmpY, false);
                double dVdelta = ((tmpY[1] - tmpY[0]) / 1000.0) * (m_dLineWidth + 2) / 2;
                if (dVdelta < 0) dVdelta = -dVdelta;

                double left = m_aBinPoints[dataBlockIndex, RECT_LEFT];                 
                // Top and bottom are shifted by m_dOffset before the comparison.
                double top = (m_aBinPoints[dataBlockIndex, RECT_TOP]) + m_dOffset;
                double right = m_aBinPoints[dataBlockIndex, RECT_RIGHT];                
                double bottom = (m_aBinPoints[dataBlockIndex, RECT_BOTTOM]) + m_dOffset;

                if (left - dHdelta <= valueX && valueX <= right + dHdelta && bottom - dVdelta <= valueY && valueY <= top + dVdelta)
                {
                    return true;
                }

                // Check previous rect when hit was on boundary of two rects
                --dataBlockIndex;
                // For the previous row, an index below 0 wraps to the last row only when rows are
                // used as a ring; rows below rbncx are not checked.
                if (dataBlockIndex < 0 && rbndl)
                {
                    dataBlockIndex = m_iBinMaxIndex;
                }
                if (rbncx <= dataBlockIndex)
                {
                    left = m_aBinPoints[dataBlockIndex, RECT_LEFT];
                    top = (m_aBinPoints[dataBlockIndex, RECT_TOP]) + m_dOffset;
                    right = m_aBinPoints[dataBlockIndex, RECT_RIGHT];
                    bottom = (m_aBinPoints[dataBlockIndex, RECT_BOTTOM]) + m_dOffset;
                    if (left - dHdelta <= valueX && valueX <= right + dHdelta && bottom - dVdelta <= valueY && valueY <= top + dVdelta)
                    {
                        return true;
                    }
                }

                // Check next rect when hit was in boundary of two rects
                dataBlockIndex = dataBlockIndex + 2;
                // The next row is the original row plus one, since the previous step subtracted
                // one. Past the active row or the last row, it wraps to 0 only in ring mode;
                // otherwise the result is no hit.
                if (m_iBinIndexActive < dataBlockIndex || m_iBinMaxIndex < dataBlockIndex)
                {
                    if (rbndl && m_iBinMaxIndex < dataBlockIndex)
                    {
                        dataBlockIndex = 0;
                    }
                    else {
                        return false; // No hit in next rect
                    }
                }
                left = m_aBinPoints[dataBlockIndex, RECT_LEFT];
                top = (m_aBinPoints[dataBlockIndex, RECT_TOP]) + m_dOffset;
                right = m_aBinPoints[dataBlockIndex, RECT_RIGHT];
                bottom = (m_aBinPoints[dataBlockIndex, RECT_BOTTOM]) + m_dOffset;
                return left - dHdelta <= valueX && valueX <= right + dHdelta && bottom - dVdelta <= valueY && valueY <= top + dVdelta;
            }
            return false;
        }
        #endregion

        /// <summary>Gets X range of the data.</summary>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            if (0 < m_nMMCount)
            {
                xMin = m_dFirstSampleTimeStamp;
                // xMax is one sample period past the last bit. For example, 64 bits at 32 Hz from
                // 0 give a range of 0 to 2.0, while the last bit sits at 1.96875.
                xMax = xMin + m_nMMCount / m_dSamplingFrequency;
                return true;
            }
            xMin = xMax = 0;
            return false;
        }

        internal void rbncn(double existingMinX, double droppedBeforeX)
        {
            // Raised only when a handler is attached. The args carry both X values and this
            // series.
            if (OldDataDropped != null)
            {
                var args = new OldDataDroppedDigitalLineSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingMinX;
                args.Series = this;
                OldDataDropped(this, args);
            }
        }

        #region Scrolling Data

        /// <summary>Don't use</summary>
        /// <param name="dataArrayIndex"></param>
        /// <param name="sampleArrayIndex"></param>
        /// <returns></returns>
		internal override PointDouble2D GetSeriesDataPointFromBlock(int dataArrayIndex, int sampleArrayIndex)
        {
            // Y is Low only when the whole word is 0; any set bit in the word gives High.
            var time = m_dFirstSampleTimeStamp + m_aSampleIndex[dataArrayIndex] * 32L / m_dSamplingFrequency;
            var val = rbnff[dataArrayIndex][sampleArrayIndex];
            return new PointDouble2D(time, val == 0 ? m_dDigitalLow : m_dDigitalHigh);
        }
        #endregion
        #region Lookup timestamp from index
        // Returns point of sample index. 
		/// <summary>Don't use</summary>
		override internal PointDouble2D GetDataPoint(long index)
        {
            // The lookup starts at the oldest block and its start word; when the bit is not found,
            // the base class handles the call.
            var dataArrayIndex = m_iStartBlockIndexForAllData;
            var sampleArrayIndex = m_aSampleIndex[dataArrayIndex];
            if (rbnsm(index, ref dataArrayIndex, ref sampleArrayIndex, out var point, false, false))
            {
                return point;
            }
            return base.GetDataPoint(index);
        }
        #endregion
        #region Get Number of samples

        /// <remarks>Don't use</remarks>
        internal override long GetPureDataPointCount()
        {
            return m_nMMCount;
        }
        #endregion
        #region Solving 1: Coordinate to value

        /// <summary>
        /// For solving 'coordtovalue' results.
        /// This solves the minimum and maximum Y values in this stacking/reversed
        /// coordinate system.
        /// </summary>
		internal DigitalLineSeriesCoordinateSolveResult rbnss(float x, bool useDIP = false)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);

            //Exit conditions
            if (m_axisX is null || m_axisY is null)
            {
                return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
            }
            if (useDIP) {
                x = DpiHelper.DipToPx(x, true);
            }
            lock (m_lockPointsChanged) {
                // Search matching X from all stacks, because all might contain points near mouse
                List<AxisRange> stacks = m_axisX.m_segments.ListVisibleRangePage1;
                // Looks for the horizontal segment containing x, first among ListVisibleRangePage1
                // and then among ListVisibleRangePage0. If no segment contains it, no result is
                // returned.
                AxisRange usedStack = null;
                for (var stackIndex = 0; stackIndex < stacks.Count; stackIndex++) {
                    if (stacks[stackIndex].DrawRectangle.Left <= x && x <= stacks[stackIndex].DrawRectangle.Right) {
                        usedStack = stacks[stackIndex];
                        break;
                    }
                }
                // if no match, try marginals
                if (usedStack is null)
                {
                    stacks = m_axisX.m_segments.ListVisibleRangePage0;
                    for (var stackIndex = 0; stackIndex < stacks.Count; stackIndex++)
                    {
                        if (stacks[stackIndex].DrawRectangle.Left <= x && x <= stacks[stackIndex].DrawRectangle.Right)
                        {
                            usedStack = stacks[stackIndex];
                            break;
                        }
                    }
                }
                // If still no match, nothing to be solved
                if (usedStack is null)
                {
                    return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }

                // Get logical value of mouse location
                m_axisX.CoordToValue(MathRoutines.RoundToInt(x), out var axisXVal, false, useDIP);
                var dataArrayIndex = m_iStartBlockIndexForAllData;
                var sampleArrayIndex = 0;
                // rbnsk turns the X value into a bit index and its block, and the point at that
                // bit is read.
                var blockIndex = rbnsk(axisXVal, out dataArrayIndex, out sampleArrayIndex);
                var sampleArrayStartIndex = m_aSampleIndex[dataArrayIndex];
                PointDouble2D xy;
                var yCoord = (m_eLimitYToSegment != LimitYToSegment.None) || m_bLimitYToStackSegment;
                // search signal data containing mouse x
                double minAxisYCoord, maxAxisYCoord;
                if (rbnsm(blockIndex, ref dataArrayIndex, ref sampleArrayStartIndex, out xy, yCoord, false))
                {
                    minAxisYCoord = maxAxisYCoord = xy.Y;
                }
                else {
                    return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }
                // Also check next data point. It might be needed as min or max Y value seek.
                PointDouble2D xy2;
                // The next bit is read as well, widening the Y range. If it is missing, a
                // single-point result at the found sample is returned.
                if (rbnsm(blockIndex + 1, ref dataArrayIndex, ref sampleArrayStartIndex, out xy2, yCoord, false))
                {
                    if (xy2.Y < minAxisYCoord)
                    {
                        minAxisYCoord = xy2.Y;
                    }
                    if (maxAxisYCoord < xy2.Y)
                    {
                        maxAxisYCoord = xy2.Y;
                    }
                }
                else {
                    float nearestX = m_axisX.ValueToCoordPx(xy.X, false, null);
                    float coordY = m_axisY.ValueToCoordNonDPI(xy.Y + m_dOffset);
                    return new DigitalLineSeriesCoordinateSolveResult() {
                        SolveStatus = LineSeriesSolveStatus.OK,
                        CoordBottom = coordY,
                        CoordTop = coordY,
                        MinIndex = blockIndex,
                        NearestX = nearestX,
                        PointCount = 1
                    };
                }
                // There are always two points visible
                var val = xy.X;
                var val1 = xy2.X;
                var tempAxisX = m_axisX.ValueToCoord(val, useDIP);
                var tempAxisX1 = m_axisX.ValueToCoord(val1, useDIP);
                var tempAxisY = m_axisY.ValueToCoord(xy.Y + m_dOffset, useDIP);
                var tempAxisY1 = m_axisY.ValueToCoord(xy2.Y + m_dOffset, useDIP);
                var result = new DigitalLineSeriesCoordinateSolveResult();
                result.SolveStatus = LineSeriesSolveStatus.OK;
                result.PointCount = 1;
                // The nearer of the two samples by pixel distance is chosen. When it is more than
                // a pixel away, top and bottom span both levels, with CoordBottom taking the
                // larger coordinate; otherwise both equal the chosen sample's own level.
                var distance = (float)Math.Abs(tempAxisX - x);
                var distance1 = (float)Math.Abs(tempAxisX1 - x);                
                if (distance < distance1)
                {
                    result.NearestX = tempAxisX;
                    result.MinIndex = blockIndex;
                    if (1.0f < distance)
                    {
                        // Distance more than a pixel. Check which is higher
                        if (tempAxisY < tempAxisY1)
                        {
                            result.CoordBottom = tempAxisY1;
                            result.CoordTop = tempAxisY;
                        }
                        else
                        {
                            result.CoordBottom = tempAxisY;
                            result.CoordTop = tempAxisY1;
                        }
                    }
                    else
                    {
                        // Distance is less than a pixel: top = bottom
                        result.CoordBottom = result.CoordTop = tempAxisY;
                    }
                }
                else
                {
                    result.NearestX = tempAxisX1;
                    result.MinIndex = blockIndex + 1;
                    if (1.0f < distance1)
                    {
                        // Distance more than a pixel. Check which is higher
                        if (tempAxisY < tempAxisY1)
                        {
                            result.CoordBottom = tempAxisY1;
                            result.CoordTop = tempAxisY;
                        }
                        else
                        {
                            result.CoordBottom = tempAxisY;
                            result.CoordTop = tempAxisY1;
                        }
                    }
                    else
                    {
                        // Distance is less than a pixel: top = bottom
                        result.CoordBottom = result.CoordTop = tempAxisY1;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Not supported by this series type, use SolveYValueAtXValue.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="useDIP"></param>
        /// <returns></returns>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Always returns NoPointsFound for this series.
            return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
        }
        #endregion
        #region Solving 2: Value to coordinate

        /// <summary>
        /// Solves nearest Y values at X value.
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public DigitalLineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
            
            var result = new DigitalLineSeriesValueSolveResult()
            {
                SolveStatus = LineSeriesSolveStatus.NoPointsFound,
                NearestX = double.NaN
            };
            
            // With no X axis or no points, the result stays NoPointsFound.
            if (m_axisX is null || m_iPointCount < 1)
            {
                return result;
            }
            lock (m_lockPointsChanged)
            {
                if (rbndx)
                {
                    throw new Exception("Chart is going to crash after exception: " + rbnes);
                }
                // Do nothing if x is not at data
                if (x < m_dFirstSampleTimeStamp)
                {
                    // An X before the first stamp, or more than one period past the last bit, lies
                    // outside the data.
                    return result;
                }
                rbnew();
                if (rbnsg(m_nMMCount) < x)
                {
                    return result;
                }

                var yCoord = (m_eLimitYToSegment != LimitYToSegment.None) || m_bLimitYToStackSegment;

                int dataArrayIndex, sampleArrayIndex;
                // rbnsk gives the bit at or before x; if its X matches exactly, that bit is
                // returned directly.
                var blockLengthInBitsAdd = rbnsk(x, out dataArrayIndex, out sampleArrayIndex);
                if(!rbnsm(blockLengthInBitsAdd, ref dataArrayIndex, ref sampleArrayIndex, out var point, yCoord, false))
                {
                    return result;
                }
                if (point.X == x)
                {
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    result.NearestX = point.X;
                    result.NearestDataPointIndex = blockLengthInBitsAdd;
                    result.YMin = result.YMax = point.Y;
                    return result;
                }
                double val2;
                // Otherwise the nearer of that bit and the next one, by X distance, wins, and a
                // tie goes to the next bit. Without a next bit, the found bit is used.
                if (blockLengthInBitsAdd + 1 < m_nMMCount && rbnsm(blockLengthInBitsAdd + 1, ref dataArrayIndex, ref sampleArrayIndex, out var point2, yCoord, false))
                {
                    if (double.IsNaN(point2.X))
                    {
                        result.SolveStatus = LineSeriesSolveStatus.OK;
                        result.NearestX = x;
                        result.NearestDataPointIndex = blockLengthInBitsAdd;
                        result.YMin = result.YMax = point.Y;
                        return result;
                    }

                    // Get the nearer X value:
                    if (Math.Abs(point.X - x) < Math.Abs(point2.X - x))
                    {
                        result.NearestX = point.X;
                        result.NearestDataPointIndex = blockLengthInBitsAdd;
                        val2 = point.Y;
                        result.YMax = val2;
                        result.YMin = val2;
                    }
                    else {
                        result.NearestX = point2.X;
                        result.NearestDataPointIndex = blockLengthInBitsAdd + 1;
                        result.YMin = result.YMax = point2.Y;
                    }
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                }
                else
                {
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    result.NearestX = point.X;
                    result.NearestDataPointIndex = blockLengthInBitsAdd;
                    val2 = point.Y;
                    result.YMax = val2;
                    result.YMin = val2;
                }
            }
            return result;
        }
        #endregion

        #region Data Cursor

        /// <remarks>Don't use</remarks>
        PointDouble2D IDataCursor<PointDouble2D>.rbrkj(
                PointFloat mouse,              // Mouse coordinate
                ElvaRo.WPF.Charting.DataCursor.DataCursor cursor,
                out PointFloat coord,   // Found datapoint X&Y coordinates
                out float distance             // Minimum distance from mouse location to the found datapoint
                )
        {
            distance = float.MaxValue;
            // A NaN point and NaN coordinate are returned when tracking is off, the series is
            // hidden, it holds no bits, or the mouse is outside every horizontal segment.
            if (!m_bEnableCursorTracking || !m_bVisible || m_nMMCount < 1)
            {
                coord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            var mx = mouse.X;    // Mouse x

            // Get right graph segment index from mouse location in the horizontal axis
            var axisSegmentNdx = m_axisX.GetRangeIndexAt(mx);
            if (axisSegmentNdx < 0)
            {
                coord = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }             
            var chart = m_Parent as ViewXY;
            m_axisY.GetGraphSegmentTopAndHeight(out float axisYGraphTop, out float axisYGraphHeight);

            RectangleRD axisRect = m_axisX.FindSegment((int)mx, (int)mouse.Y, axisSegmentNdx, true).DrawRectangle;
            var yCoord = (m_eLimitYToSegment != LimitYToSegment.None) || m_bLimitYToStackSegment;
            // Use only single segment of axis, if wanted.
            if (yCoord) {
                // When Y is limited to a segment, the search rectangle takes that segment's top
                // and height.
                axisRect.Y = axisYGraphTop;
                axisRect.Height = axisYGraphHeight;
            }
            var closest = float.MaxValue;                     // Distance from mouse   
            var closestV = new PointDouble2D(double.NaN, double.NaN);
            var closestC = new PointFloat(float.NaN, float.NaN);
            if ( cursor.m_bSnapToNearestDataPoint ) {
                // Snap Track cursor to nearest data point
                int sampleIndex = 0;
                // Snap mode converts every stored bit from index 0 upward to pixels and keeps the
                // one closest to the mouse, so its work grows with BitCount.
                var waverArrayIndex = m_iStartBlockIndexForAllData;
                var waverArrayStartIndex = m_aSampleIndex[sampleIndex];
                while (rbnsm(sampleIndex, ref waverArrayIndex, ref waverArrayStartIndex, out var point, yCoord, false))
                {
                    var dataPoint = chart.rjsie(point.X, point.Y, axisYGraphTop, axisYGraphHeight, m_axisX, m_axisY);
                    var dataPointDist = MathRoutines.DistanceOfPoints(dataPoint, mouse);
                    if (dataPointDist < closest)
                    {
                        closest = dataPointDist;
                        closestV = point;
                        closestC = dataPoint;
                    }
                    ++sampleIndex;
                }
            }
            else {
                // Track cursor at mouse location
                var reversedHorizontal = m_axisX.m_bReversed;
                double x1;
                if (reversedHorizontal){
                    // The start X is one pixel before the mouse in the axis direction, which is to
                    // the right of it when the axis is reversed.
                    m_axisX.CoordToValuePx((int)(mx + 1f), out x1, false);
                }
                else {
                    m_axisX.CoordToValuePx((int)mx - 1, out x1, false);
                }
                var stack = m_axisX.FindSegment((int)mx, (int)mouse.Y, axisSegmentNdx, false);
                if (stack is null || m_nMMCount < 1) {
                    coord = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }
                var startSampleIndex = rbnsk(x1, out var startDataArrayIndex, out var startSampleArrayIndex);
                var startDataArrayIdx = m_aSampleIndex[startDataArrayIndex];
                var lastSampleIndex = m_nMMCount - 1;
                _ = stack.Maximum;
                if (rbnsm(startSampleIndex, ref startDataArrayIndex, ref startDataArrayIdx, out var point1, yCoord, false))
                {
                    var timeStampLeft = point1.X;
                    var dataPointLeft = point1.Y;

                    // If that sample is the last one, it is picked only when it lies within 2
                    // pixels horizontally; closeness is measured as the squared Y distance.
                    if (lastSampleIndex <= startSampleIndex) {
                        // Current sample is last point
                        var pixelPointLeft = chart.rjsie(timeStampLeft, dataPointLeft, axisYGraphTop, axisYGraphHeight, m_axisX, m_axisY);
                        if (Math.Abs(mx - pixelPointLeft.X) < 2f) {
                            var diffY = mouse.Y - pixelPointLeft.Y;
                            diffY *= diffY;
                            if (diffY < closest) {
                                closest = diffY;
                                coord = pixelPointLeft;
                                closestV.X = timeStampLeft;
                                closestV.Y = dataPointLeft;
                            }
                        }
                    }
                    else {
                        double xm2;
                        m_axisX.CoordToValuePx((int)mx, out xm2, false);
                        float leftCoord = m_axisX.ValueToCoordPx(timeStampLeft, false, stack);
                        // Walks consecutive pairs of samples until the mouse X lies between their
                        // pixel positions, and stops early once the left sample has passed the
                        // mouse.
                        for (long sampleIndex = startSampleIndex + 1; sampleIndex <= lastSampleIndex; sampleIndex++)
                        {
                            if (!rbnsm(sampleIndex, ref startDataArrayIndex, ref startDataArrayIdx, out var pointRight, yCoord, false))
                            {
                                break;
                            }
                            var timeStampRight = pointRight.X;
                            var dataPointRight = pointRight.Y;
                            float rightCoord = m_axisX.ValueToCoordPx(timeStampRight, false, stack);
                            if (reversedHorizontal ? rightCoord <= mx && mx <= leftCoord : leftCoord <= mx && mx <= rightCoord)
                            {
                                var pixelPointLeft = new PointFloat(leftCoord, m_axisY.ValueToCoordNonDPI(dataPointLeft));
                                var pixelPointRight = new PointFloat(rightCoord, pixelPointLeft.Y);
                                // GetClosestPoint works on the horizontal segment between the
                                // pair, at the left sample's level. A NaN result is returned
                                // directly.
                                coord = GetClosestPoint(pixelPointLeft, pixelPointRight, stack, axisRect, axisSegmentNdx, sampleIndex - 1, sampleIndex,
                                    mouse, ref closest, out closestV);
                                if (double.IsNaN(closestV.X)) {
                                    return closestV;
                                }
                                if (leftCoord - 0.5f < mx && mx < leftCoord + 0.5f) {
                                    closestV.X = timeStampLeft;
                                    closestV.Y = dataPointLeft;
                                    closestC.X = leftCoord;
                                }
                                if (rightCoord - 0.5f < mx && mx < rightCoord + 0.5f) {
                                    closestV.X = timeStampRight;
                                    closestV.Y = dataPointRight;
                                    closestC.X = rightCoord;
                                }
                                // Define mouse location to be the cursor location
                                closestC.X = mx;
                                // The returned X is the mouse X in axis units and the returned Y
                                // is the left sample's level, which matches the step shape of the
                                // line.
                                double mouseX;
                                m_axisX.CoordToValuePx((int)mx, out mouseX, false);
                                closestV.X = mouseX;
                                closestV.Y = dataPointLeft;
                                return closestV;
                            }
                            timeStampLeft = timeStampRight;
                            dataPointLeft = dataPointRight;
                            leftCoord = rightCoord;
                            if (reversedHorizontal)
                            {
                                if (leftCoord < mx)
                                {
                                    break;
                                }
                            }
                            else if (mx < leftCoord)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // When Y is limited to a segment, the found level is clamped to the Y axis, and the Y
            // coordinate is then computed from the result.
            if (!double.IsNaN(closestV.Y)) {
                if (yCoord) {
                    if (closestV.Y < m_axisY.m_dMinimum){
                        closestV.Y = m_axisY.m_dMinimum;
                    }
                    else if (m_axisY.m_dMaximum < closestV.Y) {
                        closestV.Y = m_axisY.m_dMaximum;
                    }
                }
                // Solve Y coordinate from found y value:
                closestC.Y = m_axisY.ValueToCoordNonDPI(closestV.Y);
            }
            coord = closestC;
            return closestV;       
        }
        #endregion

        #region Properties

        /// <summary>Sampling frequency in Hz.</summary>
        [Description("Sampling frequency in Hz.")]
        public double SamplingFrequency
        {
            get
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                return m_dSamplingFrequency;
            }
            set
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                // Changing the frequency or the first stamp recomputes m_stat.XMax from
                // m_iPointCount - 1 and raises a property change.
                m_dSamplingFrequency = value;
                m_stat.XMax = m_dFirstSampleTimeStamp + (m_iPointCount - 1) / m_dSamplingFrequency;
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>First sample time stamp.</summary>
        [Description("First sample time stamp.")]
        public double FirstSampleTimeStamp
        {
            get
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                return m_dFirstSampleTimeStamp;
            }
            set
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                m_dFirstSampleTimeStamp = value;
                m_stat.XMax = m_dFirstSampleTimeStamp + (m_iPointCount - 1) / m_dSamplingFrequency;
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Digital Low value.</summary>
        [Description("Digital Low value.")]
        public double DigitalLow
        {
            get
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                return m_dDigitalLow;
            }
            set
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                // A level change notifies only when the new value differs from the old one.
                if (value != m_dDigitalLow)
                {
                    m_dDigitalLow = value;
                    OnPropertyChanged(this, this, 32u, "");
                }
            }
        }

        /// <summary>Digital High value.</summary>
        [Description("Digital High value.")]
        public double DigitalHigh
        {
            get
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                return m_dDigitalHigh;
            }
            set
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                if (value != m_dDigitalHigh)
                {
                    m_dDigitalHigh = value;
                    OnPropertyChanged(this, this, 32u, "");
                }
            }
        }

        /// <summary>Series bools. Each uint contains 32 bits corresponding to bool.</summary>
        [Description("Series bools. Each uint contains 32 bits corresponding to bool.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public uint[][] Digits
        {
            set
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                // Setting Digits replaces the data through SetSeriesData; the property has no
                // getter.
                SetSeriesData(value, false);
                OnPropertyChanged(this, this, 32u, "");
            }
        }

        /// <summary>Added bit count.</summary>
        [Description("Added bit count.")]
        public long BitCount
        {
            get
            {
                if (IsDisposed) throw new ObjectDisposedException("Series is disposed.", c_szSeriesDisposedErrorMessage);
                return m_nMMCount;
            }
        }
        #endregion

    }
}
