/*
 * Plots a packed digital signal: each uint word holds 32 consecutive samples, least significant
 * bit first, kept in the base class's ring of blocks. Bit index i sits at X =
 * m_dFirstSampleTimeStamp + i / m_dSamplingFrequency, with Y equal to m_dDigitalLow for a 0 bit or
 * m_dDigitalHigh for a 1 bit. Reads go through two cursor walkers seeded from m_aSampleIndex,
 * which holds each block's first global word index: GetYAtIndex counts in bits and GetPointAtIndex
 * counts in words. GetIndexBelowOrAtX binary-searches the blocks to turn an X value into a bit
 * index. RefreshRenderingData scans the visible bits and, through UpdateBinContent, merges them
 * into Low, High or LowHigh rectangles in m_aBinPoints, keeping a resume cursor so a later pass
 * can continue after the last rendered bit. Dependency property callbacks copy property values
 * into the m_ fields that the rest of the code reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using System.Xaml;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
	/// Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data.
    /// Can be only used with Linear axis and DirectX11 engine.
	/// </summary>
	[DescriptionAttribute("Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data. Can be only used with Linear axis and DirectX11 engine.")]
    [Serializable]
    public class DigitalLineSeries : BlockSeriesBase<UInt32[]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable, IDataCursor<PointDouble2D>
    {
        #region Variables

        /// <summary>
        /// Column indexes into each row of m_aBinPoints, where one row is one rectangle stored as
        /// left X, top Y, right X and bottom Y, all in data units.
        /// </summary>
        internal const int RECT_LEFT = 0;
        internal const int RECT_TOP = 1;
        internal const int RECT_RIGHT = 2;
        internal const int RECT_BOTTOM = 3;
        /// <summary>
        /// Default samples per X unit, also used as the SamplingFrequency property default; with
        /// 1.0 each bit advances X by exactly 1.
        /// </summary>
        private const double cdSamplingFreq = 1.0;
        /// <summary>
        /// Samples per X unit. Every bit-to-X conversion divides a bit index by this value, and
        /// SamplingFrequencyChanged keeps it in step with the SamplingFrequency property.
        /// </summary>
        internal double m_dSamplingFrequency = DigitalLineSeries.cdSamplingFreq;
        /// <summary>
        /// X of bit 0; every other bit's X is measured from here.
        /// </summary>
        internal double m_dFirstSampleTimeStamp;
        /// <summary>
        /// Y plotted for a 0 bit, with m_dDigitalHigh as the Y for a 1 bit; trigger seeking and
        /// min/max compare these two levels rather than the raw bits.
        /// </summary>
        internal double m_dDigitalLow;
        internal double m_dDigitalHigh = 5.0;
        /// <summary>
        /// Number of bits held. AddBits sets it to the value AddBlockData returns times 32, and
        /// both bit walkers treat any index at or above it as absent.
        /// </summary>
        [NonSerialized]
        internal long m_lActualBitCount;
        [NonSerialized]
        internal ColorRD m_colorSimpleHighlight = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// X of the first level change found in the current render pass; reset to NaN whenever
        /// rendering starts over.
        /// </summary>
        [NonSerialized]
        private double m_dFirstDifferentX = double.NaN;
        /// <summary>
        /// X of the last level change, or of the start of the current run. UpdateBinContent takes
        /// m_dXAtEndOfLastBit minus this value as the run length when it decides whether a stable
        /// level is wider than one pixel.
        /// </summary>
        [NonSerialized]
        private double m_dLastDifferentX = double.NaN;
        /// <summary>
        /// Type of the bin written most recently; it decides whether the next change merges into
        /// that bin or opens new bins.
        /// </summary>
        [NonSerialized]
        private RectType m_lastRectType = RectType.LowHigh;
        /// <summary>
        /// Set once a change has produced its own edge bin. It is cleared when a stable run
        /// outgrows a pixel, so the next change draws a separate edge again.
        /// </summary>
        [NonSerialized]
        private bool m_bFirstDifferentXSet = false;
        /// <summary>
        /// X of the bit being processed; for a word that is all zeros or all ones, it is the X of
        /// that word's last bit.
        /// </summary>
        [NonSerialized]
        private double m_dXAtEndOfLastBit = double.NaN;
        /// <summary>
        /// Resume cursor: the block, word and bit where the last render pass ended. A block index
        /// of -1 makes the next RefreshRenderingData locate its start from scratch.
        /// </summary>
        [NonSerialized]
        private int m_iLastRenderedBlockIndex = -1;
        [NonSerialized]
        private int m_iLastRenderedIndexAtBlock = -1;
        [NonSerialized]
        private int m_iLastRenderedBitInValue = -1;
        /// <summary>
        /// Draw width and data units per pixel from the last bin rebuild; a change in either one
        /// triggers a rebuild.
        /// </summary>
        [NonSerialized]
        private int m_iLastBinSizeWidth = -1;
        [NonSerialized]
        private double m_dLastPixelAsXRange = double.NaN;
        /// <summary>
        /// Runs parallel to the rows of m_aBinPoints and gives each bin's type. It grows when the
        /// bins are rebuilt and never shrinks.
        /// </summary>
        [NonSerialized]
        internal RectType[] m_aRectTypes;
        /// <summary>
        /// Level of the last bit processed. It is carried across passes so a resumed pass knows
        /// whether its first bit is a change.
        /// </summary>
        [NonSerialized]
        private bool m_bLastBitValue;
        /// <summary>
        /// X reached on sweep page 0 when two sweep pages are in use; RefreshRenderingData skips
        /// page 0 when its maximum lies before this X.
        /// </summary>
        [NonSerialized]
        private double m_dPrevXAtSweepPage0 = double.MinValue;
        [NonSerialized]
        internal long m_lLastCursoredDataIndex = -1;

        #endregion

        public DigitalLineSeries() : base() { }

        public DigitalLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        /// <summary>
        /// Runs base construction first, then resets the bin counters so a new series starts with
        /// nothing to render.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            InitializeRectangles();
        }

        /// <summary>
        /// Resets bin bookkeeping: nothing to render, no active bin (-1, so the bin after it is 0),
        /// data starting at bin 0, and points-per-pixel unknown.
        /// </summary>
        private void InitializeRectangles()
        {
            m_iBinCountToRender = 0;
            m_iBinIndexActive = -1;
            m_iBinStartIndexForAllData = 0;
            m_iPointsPerPixel = -1;
        }

        /// <summary>
		/// Adds bits directly. First bit is the Least Significant Bit (LSB).
		/// </summary>
        /// <param name="data">Data which is added. First sample is the LSB (least significant bit) of the 0th element.</param>
		/// <returns>Bit count within series.</returns>
		public long AddBits(uint[] data, bool invalidateChart)
        {
            // The returned value times 32 becomes the bit count, so after AddBits the count is
            // always a multiple of 32; for example, a return of 3 gives 96 bits.
            int iBlockIndex = AddBlockData(data, invalidateChart);
            m_lActualBitCount = iBlockIndex * 32L;
            // Pushes the new count into BitCount so bindings see it.
            UpdatePointCountBindableProperty();
            return m_lActualBitCount;
        }

        /// <summary>
		/// Gets sample by index.
		/// </summary>
		/// <param name="index">Index of the sample.</param>
		/// <returns>Sample value in digital.</returns>
		public bool GetSampleAtIndex(long index)
        {
            return this[index];
        }

        /// <summary>
        /// Get sample value at index. Acts like Array[index]. Equal to GetSampleAtIndex(index).
        /// </summary>
        /// <exception cref="IndexOutOfRangeException">When index is out of range.</exception>
        public bool this[Int64 index]
        {
            get
            {
                // Seeds the bit walker at the first block holding data, converting that block's
                // start from words to bits. Every lookup walks forward from there, so the cost
                // grows with the number of blocks before the index.
                int iBlockIndex = m_iStartBlockIndexForAllData;
                long lIndexToBlockStart = m_aSampleIndex[iBlockIndex] * 32L;
                bool bOutValue;
                if (GetYAtIndex(index, ref iBlockIndex, ref lIndexToBlockStart, out bOutValue))
                    return bOutValue;
                // Reached when the index is at or past the bit count, or when no allocated block
                // holds it.
                throw new IndexOutOfRangeException(String.Format("Can't get value at index: {0}.", index));
            }
        }

        /// <summary>
        /// ElvaRo's DigitalLineSeries Clear method differs from the official MSDN explanation but still contains it.
        /// In ElvaRo's implementation this method clears all the data from DigitalLineSeries including the bit count in ElvaRo's DigitalLineSeries.
        /// </summary>
        public override void Clear()
        {
            // The base clears the blocks. The bit count and bin counters then reset, so the next
            // render pass starts from empty bins.
            base.Clear();
            m_lActualBitCount = 0;
            InitializeRectangles();
            UpdatePointCountBindableProperty();
        }

        #region ILevelTriggable Members
        /// <summary>
		/// Seek triggering position.
		/// </summary>
		/// <param name="trigPosX">Outputs the X position of the triggering position.</param>
		/// <param name="trigLevel">Level of triggering value.</param>
		/// <param name="seekStartX">Triggers starting seek position.</param>
		/// <param name="seekEndX">Triggers end seek position.</param>
		/// <param name="edge">Triggering edge.</param>
		/// <returns>True if the desired position is found, otherwise false.</returns>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Calling SeekTriggerPos() on disposed item.");

            // The data lock is held for the whole search, so blocks cannot change between finding
            // the start index and reading the bits.
            lock (m_lockDataPoints)
            {
                // Seeking while data is being modified is refused with an exception instead of
                // waiting.
                if (m_bModifyingDataPoints)
                    throw new Exception("Seeking trigger pos during data point modify is forbidden for BlockSeries. Last called  at: " + m_strUsingDataPointLastUpdate);

                int blockIndex, dummyIndexAtBlock;
                // Finds the bit at or below seekStartX. Edges are then tested between each bit and
                // the one before it, starting with the pair made of this bit and the next one.
                long index = GetIndexBelowOrAtX(seekStartX, out blockIndex, out dummyIndexAtBlock);

                if (index < 0)
                {
                    trigPosX = 0;
                    return false;
                }

                return SeekTriggerPosInt(out trigPosX, index, blockIndex, trigLevel, seekStartX, seekEndX, edge);
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal double GetSeriesXFromIndex(Int64 index)
        {
            // Bit index to X: X = m_dFirstSampleTimeStamp + index / m_dSamplingFrequency. For
            // example, timestamp 1.0, frequency 1000 and index 2000 give 3.0. This is pure
            // arithmetic, so it also answers for indexes past the stored data.
            return this.m_dFirstSampleTimeStamp + (index / m_dSamplingFrequency);
        }

        internal bool SeekTriggerPosInt(out double trigPosX, long seekStartIndex, int startBlockIndex, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            // Walker cursor in bit units, seeded at the start of startBlockIndex. Both reads in
            // each step reuse it, so the walk only moves forward through blocks.
            long lBitPosInStart = m_aSampleIndex[startBlockIndex] * 32L;
            // Each step compares bit i-1 with bit i, so the first pair tested is the start bit and
            // the bit after it.
            for (long i = seekStartIndex + 1; i < m_lActualBitCount; i++)
            {
                double dX = GetSeriesXFromIndex(i);
                // Bits before seekStartX are skipped. The first bit past seekEndX ends the loop,
                // since X grows with i.
                if (dX >= seekStartX)
                {
                    if (dX <= seekEndX)
                    {
                        bool bPrevValue, bValue;
                        bool bGotPrevValue = GetYAtIndex(i - 1, ref startBlockIndex, ref lBitPosInStart, out bPrevValue);
                        bool bGotValue = GetYAtIndex(i, ref startBlockIndex, ref lBitPosInStart, out bValue);

                        if ((bGotPrevValue) && (bGotValue))
                        {
                            // Levels are compared, not bits. With low 0, high 5 and trigLevel 2.5,
                            // a change from 0 to 1 meets the rising test and a change from 1 to 0
                            // meets the falling test.
                            double dPrevValue = bPrevValue ? m_dDigitalHigh : m_dDigitalLow;
                            double dValue = bValue ? m_dDigitalHigh : m_dDigitalLow;

                            if (edge == TriggeringEdge.Rising)
                            {
                                if ((dPrevValue < trigLevel) && (dValue >= trigLevel))
                                {
                                    // The reported position is the X of the bit after the edge,
                                    // the first bit at the new level.
                                    trigPosX = dX;
                                    return true;
                                }
                            }
                            else
                            {
                                if ((dPrevValue > trigLevel) && (dValue <= trigLevel))
                                {
                                    trigPosX = dX;
                                    return true;
                                }
                            }
                        }
                    }
                    else
                        break;
                }
            }
            // No qualifying edge inside the range: position 0 and false.
            trigPosX = 0.0;
            return false;
        }

        public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
        {
            // CalculatePointsToDelete in this class returns -1, so DeleteDataBeforeX receives -1
            // as the count together with xValue.
            int iPointsToDelete = CalculatePointsToDelete(xValue);
            DeleteDataBeforeX(xValue, iPointsToDelete, compactMemory);
        }

        internal override void UpdatePointCountBindableProperty()
        {
            // Writes the bit count, not the base point count, into BitCount.
            SetValue(DigitalLineSeries.BitCountProperty, m_lActualBitCount);
        }

        internal override double UpdatePointsPerPixel(double xAxisMin, double xAxisMax, float fAvailWidth)
        {
            // Takes the indexes nearest both axis ends by the base point count, converts their
            // points to screen X, and divides the index span by the pixel span. For example,
            // indexes 0 and 1000 at pixels 100 and 600 give 2 points per pixel.
            int lFirstIndex = SeriesBaseXY.GetNearestIndex(this, xAxisMin, m_iActualPointCount);
            int lLastIndex = SeriesBaseXY.GetNearestIndex(this, xAxisMax, m_iActualPointCount);

            PointDouble2D first;
            GetPointAtIndex(lFirstIndex, out first);
            PointDouble2D last;
            GetPointAtIndex(lLastIndex, out last);
            float fPointLast = m_axisX.ValueToCoordNonDPI(last.m_X, false, null);
            float fPointFirst = m_axisX.ValueToCoordNonDPI(first.m_X, false, null);

            double dPointsPerPixel = (lLastIndex - lFirstIndex) / (fPointLast - fPointFirst);
            // A reversed axis gives a negative pixel span, so the sign is dropped.
            if (dPointsPerPixel < 0)
                dPointsPerPixel *= -1;

            // The integer part is stored for the base class; the unrounded value is returned.
            int iPointsPerPixel = (int)dPointsPerPixel;
            if (iPointsPerPixel != m_iPointsPerPixel)
                m_iPointsPerPixel = iPointsPerPixel;

            return dPointsPerPixel;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal long GetPointCountInBlock(int blockIndex)
        {
            // Blocks hold whole words, so a block's size in bits is its word count times 32. An
            // empty slot counts as 0, and that 0 is what stops the walkers in GetYAtIndex and
            // GetPointAtIndex.
            return (m_aaSamples[blockIndex] != null) ? m_aaSamples[blockIndex].GetLength(0) * 32L : 0;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetYValue(int blockIndex, int indexAtBlock)
        {
            // Returns the whole packed word as a number, not the level of a single bit.
            return m_aaSamples[blockIndex][indexAtBlock];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal PointDouble2D GetSeriesDataPointFromBlock(int blockIndex, int subIndex, long index)
        {
            // X comes from the global bit index, and Y tests bit index % 32 in word subIndex. This
            // works because blocks start on word boundaries, so a bit's position in its word
            // equals its global index modulo 32.
            return new PointDouble2D(GetSeriesXFromIndex(index),
                                     ((m_aaSamples[blockIndex][subIndex] & (1 << (int)(index % 32))) != 0) ? m_dDigitalHigh : m_dDigitalLow);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockLength(uint[] data)
        {
            // Block length counts words, not bits; a null block counts as 0.
            return (data != null) ? data.Length : 0;
        }

        internal override void CreateEmptyDataArray()
        {
            base.CreateEmptyDataArray();

            // One slot per block of capacity. Slots stay null until data fills them, and a null
            // slot reads as 0 bits.
            m_aaSamples = new uint[m_iBlockCapacity][];
        }

        internal override double GetSeriesXFromIndex(int index)
        {
            // Unlike the long overload, this one goes through the block walker, so an index
            // outside the data yields whatever the base GetSeriesDataPointFromIndex returns.
            return GetSeriesDataPointFromIndex(index).m_X;
        }

        internal override void UpdateGDIDrawDataAtEngine(double axisMin, double axisMax, int renderBlockLastIndex)
        {
            base.UpdateGDIDrawDataAtEngine(axisMin, axisMax, renderBlockLastIndex);

            bool bHighlight = IsHighlighted();

            if (bHighlight && m_mouseHighlight != Highlight.Blink)
            {
                DefaultColors.SimpleHighlightGradient.ToColorRD();
            }
        }

        internal long FindFloorDataArrayIndexForXValueAtBlock(int blockIndex, double x)
        {
            // Returns a global bit index at or below x, limited to blockIndex: 0 before the first
            // sample or before the block, the block's last bit past its end, and otherwise the
            // floored offset into the block.
            if (x <= m_dFirstSampleTimeStamp)
                return 0;

            // Example: a block starting at word 4 has its first bit at 128. With timestamp 0,
            // frequency 1 and 2 words, its bits span X 128 to 191, and x = 150.7 gives 128 + 22 =
            // 150.
            long lBitPosInStartBlock = m_aSampleIndex[blockIndex] * 32L;
            double dBlockStartX = GetSeriesXFromIndex(lBitPosInStartBlock);

            // An x before this block returns 0, which is the series' first bit, not the block's
            // first bit.
            if (x < dBlockStartX)
                return 0;

            uint[] data = m_aaSamples[blockIndex];
            long lBitPosInEndBlock = lBitPosInStartBlock + data.Length * 32L - 1;
            if (GetSeriesXFromIndex(lBitPosInEndBlock) <= x)
                return lBitPosInStartBlock + (data.Length * 32) - 1;

            return (long)(lBitPosInStartBlock + ((x - dBlockStartX) * m_dSamplingFrequency));
        }

        internal long GetIndexBelowOrAtX(double x, out int blockIndex, out int indexAtBlock)
        {
            // indexAtBlock is filled only in the past-the-end case and is 0 otherwise; callers in
            // this class seed their cursors from m_aSampleIndex of the returned block instead.
            indexAtBlock = 0;

            // Before the first sample, or with no data, the answer is bit 0 in the start block.
            if ((x <= m_dFirstSampleTimeStamp) || (m_lActualBitCount < 1))
            {
                blockIndex = m_iStartBlockIndexForAllData;
                return 0;
            }
            // The X one past the last bit still lies below x, so the answer is clamped to the last
            // bit.
            if (GetSeriesXFromIndex(m_lActualBitCount) < x)
            {
                blockIndex = GetLastAddedBlockIndex();
                indexAtBlock = m_aaSamples[blockIndex].Length - 1;
                return m_lActualBitCount - 1;
            }

            // Binary search over blocks by start X. It treats block indexes from the start block
            // to the last added block as rising in X, that is, as not wrapping around the buffer
            // end.
            int iMinBlockIndex = m_iStartBlockIndexForAllData;
            int iMaxBlockIndex = GetLastAddedBlockIndex();

            // find correct block
            while (iMinBlockIndex != iMaxBlockIndex)
            {
                // Rounding the middle up keeps the loop moving when min and max are adjacent: with
                // min 2 and max 3 the middle is 3, so either branch narrows the range.
                int iMiddle = (int)(Math.Ceiling((double)(iMinBlockIndex + iMaxBlockIndex) / 2));

                // Start X of the middle block: its first word index times 32 gives its first bit,
                // which is then converted to X.
                double d1 = m_dFirstSampleTimeStamp + (m_aSampleIndex[iMiddle] * 32.0) / m_dSamplingFrequency;
                if (x < d1)
                    iMaxBlockIndex = iMiddle - 1;
                else
                    iMinBlockIndex = iMiddle;
            }

            blockIndex = iMinBlockIndex;
            return FindFloorDataArrayIndexForXValueAtBlock(blockIndex, x);
        }

        internal override int CalculatePointsToDelete(double xValue)
        {
            // we can not calculate how many points should be deleted so we just return -1.
            return -1;
        }

        #region IDataReader Members

        /// <summary>
		/// Get X value at index.
		/// </summary>
		double IDataReader.GetXAtIndex(int index)
        {
            PointDouble2D point;
            // Uses the two-argument GetPointAtIndex overload; a miss returns NaN instead of
            // throwing.
            if (GetPointAtIndex(index, out point))
                return point.m_X;
            return double.NaN;
        }

        /// <summary>
		/// Get Y value at index.
		/// </summary>
		double IDataReader.GetYAtIndex(int index)
        {
            double yVal;
            if (GetValueAtIndex(index, out yVal))
                return yVal;
            return double.NaN;
        }

        /// <summary>
		/// Get actual point count.
		/// </summary>
		int IDataReader.ActualPointCount()
        {
            // Returns the base point count, not m_lActualBitCount.
            return m_iActualPointCount;
        }

        #endregion

        internal override float CalculateXFactorNonPacked(float relativeWidth, double axisRange, float clientWidth)
        {
            // 2 / clientWidth maps one pixel onto the -1..1 span of width 2 that the offset below
            // also uses; for example, width 800 gives 0.0025 per pixel.
            return 2.0f / clientWidth;
        }

        internal override float CalculateXOffsetNonPacked(float clientWidth, float relativeWidth, float xEdge, double axisValue, double axisMin, double axisRange, float xFactor)
        {
            // Offset in the same -1..1 span, where -1 is the left client edge. For example, width
            // 800, xEdge 400 and axisValue equal to axisMin give -1 + 2 * 0.5 = 0, the center.
            return -1.0f + (float)(2.0 * ((xEdge / clientWidth) + ((axisValue - axisMin) / axisRange * relativeWidth)));
        }

        #region ISeriesGetMinMax Members
        /// <summary>
		/// Gets series minimum and maximum Y values.
		/// </summary>
		/// <param name="yMin">Minimum Y value.</param>
		/// <param name="yMax">Maximum Y value.</param>
		/// <param name="xRangeMin">Minimum range in X.</param>
		/// <param name="xRangeMax">Maximum range in X.</param>
		/// <param name="ignoreZeros">True if values that are equal to zero must be discarded.</param>
		/// <returns>True if successful.</returns>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Calling GetMinMaxFromXRange() on disposed item.");

            // No bits: NaN limits and false.
            if (m_lActualBitCount < 1)
            {
                yMin = double.NaN;
                yMax = double.NaN;
                return false;
            }

            int iStartBlockIndex, iIndexAtBlock;
            // Both range ends are floored to the bit at or below their X, so the bit in effect at
            // xRangeMin is included.
            long lStartBitPos = GetIndexBelowOrAtX(xRangeMin, out iStartBlockIndex, out iIndexAtBlock);

            if (lStartBitPos < 0)
            {
                lStartBitPos = 0;
                iStartBlockIndex = 0;
                iIndexAtBlock = 0;
            }

            // The scan stops as soon as both levels have been seen, since the limits cannot widen
            // any further.
            bool bFalseFoundAlready = false;
            bool bTrueFoundAlready = false;

            bool bValue;

            int dummyBlock;
            long lEndBitPos = GetIndexBelowOrAtX(xRangeMax, out dummyBlock, out iIndexAtBlock);

            // Bit-unit cursor for GetYAtIndex, seeded at the start block's first bit.
            long lIndexToBlockStart = m_aSampleIndex[iStartBlockIndex] * 32L;

            for (long i = lStartBitPos; i <= lEndBitPos; i++)
            {
                if (GetYAtIndex(i, ref iStartBlockIndex, ref lIndexToBlockStart, out bValue))
                {
                    if (bValue != false)
                        bTrueFoundAlready = true;
                    else
                        bFalseFoundAlready = true;

                    if (bTrueFoundAlready && bFalseFoundAlready)
                        break;
                }
            }

            // A range holding both levels gives DigitalLow..DigitalHigh; a range holding only ones
            // gives DigitalHigh for both limits.
            yMin = bFalseFoundAlready ? m_dDigitalLow : m_dDigitalHigh;
            yMax = bTrueFoundAlready ? m_dDigitalHigh : m_dDigitalLow;

            return true;
        }

        /// <summary>
        /// Reads one bit by walking blocks forward from a cursor held by the caller:
        /// startBlockIndex plus indexToBlockStart, which is that block's first bit. Both are ref,
        /// so repeated calls with rising indexes resume where the last hit was found. The index
        /// must not lie before the cursor's block, because the walk never moves backward.
        /// </summary>
        private bool GetYAtIndex(long index, ref int startBlockIndex, ref long indexToBlockStart, out bool value)
        {
            value = false;
            // An index at or past the bit count reads as missing.
            if (m_lActualBitCount <= index)
                return false;

            int iBlockIndex = startBlockIndex;
            long lBitsInBlock = GetPointCountInBlock(iBlockIndex);
            // The loop ends at an empty or unallocated block, which GetPointCountInBlock reports
            // as 0 bits.
            while (0 < lBitsInBlock)
            {
                // Example: blocks of 4 words (128 bits), cursor at block 0 with start 0, index
                // 300. Blocks 0 and 1 are passed, moving the start to 256, and block 2 holds the
                // index: word (300 - 256) / 32 = 1, bit 300 % 32 = 12.
                if (index < indexToBlockStart + lBitsInBlock)
                {
                    startBlockIndex = iBlockIndex;
                    uint uValue = m_aaSamples[iBlockIndex][(index - indexToBlockStart) / 32];
                    // index % 32 equals the offset within the word, because every block start is a
                    // multiple of 32 bits.
                    int iBit = (int)(index % 32);
                    value = (uValue & (1 << iBit)) != 0;
                    return true;
                }

                // indexToBlockStart advances even on a walk that ends in failure, while
                // startBlockIndex moves only on a hit, so after a false return the two no longer
                // describe the same block.
                indexToBlockStart += lBitsInBlock;
                iBlockIndex++;
                // The ring of blocks wraps from the last slot back to slot 0.
                if (m_iBlockCapacity <= iBlockIndex)
                    iBlockIndex = 0;
                lBitsInBlock = GetPointCountInBlock(iBlockIndex);
            }
            return false;
        }

        /// <summary>
        /// Word-level counterpart of GetYAtIndex. Here indexToBlockStart counts words, not bits,
        /// and callers seed it with m_aSampleIndex of the cursor block. It walks forward or, with
        /// towardsBegin, backward, and it can clamp Y into the Y axis range. On a miss the point
        /// stays (NaN, NaN).
        /// </summary>
        internal bool GetPointAtIndex(long index, ref int startBlockIndex, ref int indexToBlockStart, out PointDouble2D value, bool limitToYSegment, bool towardsBegin = false)
        {
            value = new PointDouble2D(double.NaN, double.NaN);
            if (m_lActualBitCount <= index)
                return false;

            // Global word holding the bit; for example, bit 300 lies in word 9.
            int iValueIndex = (int)(index / 32);
            int iBlockIndex = startBlockIndex;
            long lBitsInBlock = GetPointCountInBlock(iBlockIndex);
            while (0 < lBitsInBlock)
            {
                int iValuesInBlock = (int)(lBitsInBlock / 32);
                if (iValueIndex < indexToBlockStart + iValuesInBlock)
                {
                    startBlockIndex = iBlockIndex;
                    // When walking backward, a word before this block's start is not accepted
                    // here; the walk moves on to the previous block instead.
                    if (!towardsBegin || 0 <= iValueIndex - indexToBlockStart)
                    {
                        value = GetSeriesDataPointFromBlock(iBlockIndex, iValueIndex - indexToBlockStart, index);
                        // Clamping keeps Y inside the axis range; for example, DigitalHigh 5 on a
                        // 0..3 axis reads as 3.
                        if (limitToYSegment)
                        {
                            if (value.m_Y < m_axisY.m_dMinimum)
                                value.m_Y = m_axisY.m_dMinimum;
                            else if (m_axisY.m_dMaximum < value.m_Y)
                                value.m_Y = m_axisY.m_dMaximum;
                        }
                        return true;
                    }
                }

                if (towardsBegin)
                {
                    // A backward step before block 0 wraps to m_iNextBlockAddIndex - 1, and the
                    // word offset drops by this block's word count.
                    indexToBlockStart -= iValuesInBlock;
                    iBlockIndex--;
                    if (iBlockIndex < 0)
                        iBlockIndex = m_iNextBlockAddIndex - 1;
                }
                else
                {
                    // A forward step adds this block's word count to the offset and wraps at
                    // capacity.
                    indexToBlockStart += iValuesInBlock;
                    iBlockIndex++;
                    if (m_iBlockCapacity <= iBlockIndex)
                        iBlockIndex = 0;
                }
                lBitsInBlock = GetPointCountInBlock(iBlockIndex);
            }
            return false;
        }

        /// <summary>
        /// Maps a global bit index to its block, and to the word within that block, by binary
        /// search over the blocks' first bits. The blocks in use run from
        /// m_iStartBlockIndexForAllData for m_iBlocksInUseCount slots around the ring, and the
        /// result is reported as found on every path.
        /// </summary>
        internal bool FindBlockIndexes(long index, out int blockIndex, out int indexAtBlock)
        {
            int iMinBlockIndex = m_iStartBlockIndexForAllData;
            // Last block in use, wrapped by capacity. For example, capacity 8, start 6 and 4
            // blocks in use give (6 + 3) % 8 = 1, so the blocks are 6, 7, 0 and 1.
            int iMaxBlockIndex = (iMinBlockIndex + m_iBlocksInUseCount - 1) % m_iBlockCapacity;

            // The binary search below needs min at or below max with rising block starts, which a
            // wrapped range breaks; that is why the range is narrowed to one straight run first.
            if (iMaxBlockIndex < iMinBlockIndex)
            {
                // Blocks wrap around the end of the buffer, search only the part containing the index
                if (m_aSampleIndex[0] * 32L <= index && index < m_aSampleIndex[iMaxBlockIndex] * 32L + GetPointCountInBlock(iMaxBlockIndex))
                    iMinBlockIndex = 0;
                else if (m_aSampleIndex[iMinBlockIndex] * 32L <= index && index < m_aSampleIndex[m_iBlockCapacity - 1] * 32L + GetPointCountInBlock(m_iBlockCapacity - 1))
                    iMaxBlockIndex = m_iBlockCapacity - 1;
            }

            while (iMinBlockIndex != iMaxBlockIndex)
            {
                // Rounding the middle up keeps the loop moving when min and max are adjacent, as
                // in GetIndexBelowOrAtX.
                int iMiddle = (int)Math.Ceiling((iMinBlockIndex + iMaxBlockIndex) / 2.0);
                if (index < m_aSampleIndex[iMiddle] * 32L)
                    iMaxBlockIndex = iMiddle - 1;
                else
                    iMinBlockIndex = iMiddle;
            }

            blockIndex = iMinBlockIndex;
            // Word offset within the block, clamped into 0..length-1: an index past the block end
            // maps to its last word, and one before the block start maps to word 0.
            indexAtBlock = (int)((index - m_aSampleIndex[blockIndex] * 32L) / 32);
            if (m_aaSamples[blockIndex].GetLength(0) <= indexAtBlock)
                indexAtBlock = m_aaSamples[blockIndex].GetLength(0) - 1;
            if (indexAtBlock < 0)
                indexAtBlock = 0;
            return true;
        }

        private int FindBlockIndex(double value, out int indexAtBlock)
        {
            // X to bit index, truncated toward zero; with timestamp 0 and frequency 1, X 70.5
            // gives bit 70, which lies in global word 2.
            long lIndex = (long)((value - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            int iBlockIndex;
            // FindBlockIndexes reports true on every path, so the block it settles on, with its
            // clamped word offset, is what gets returned.
            if (FindBlockIndexes(lIndex, out iBlockIndex, out indexAtBlock))
                return iBlockIndex;

            indexAtBlock = -1;
            return -1;
        }

        private double[] UpdateRectDataFromBinPoints(double[] rect, int index)
        {
            // Copies one bin row into rect in left, top, right, bottom order and returns the same
            // array, so one buffer can be reused.
            rect[RECT_LEFT] = m_aBinPoints[index, RECT_LEFT];
            rect[RECT_TOP] = m_aBinPoints[index, RECT_TOP];
            rect[RECT_RIGHT] = m_aBinPoints[index, RECT_RIGHT];
            rect[RECT_BOTTOM] = m_aBinPoints[index, RECT_BOTTOM];
            return rect;
        }

        private double[] GetBinData(int index)
        {
            // Same four values as UpdateRectDataFromBinPoints, but in a newly allocated array.
            return new double[] { m_aBinPoints[index, RECT_LEFT], m_aBinPoints[index, RECT_TOP], m_aBinPoints[index, RECT_RIGHT], m_aBinPoints[index, RECT_BOTTOM] };
        }

        /// <summary>
        /// Builds or extends the rectangles in m_aBinPoints for the X range minimum..maximum, then
        /// sets the factors and edges that map them to the screen. Bins are rebuilt when the pixel
        /// scale changes; otherwise the resume cursor lets a pass continue after the last rendered
        /// bit. Bits are fed one at a time, or once per uniform word, into UpdateBinContent, which
        /// merges changes closer together than a pixel.
        /// </summary>
        internal void RefreshRenderingData(double minimum, double maximum, int sweepPageIndex, int sweepPageCount)
        {
            // Marks the data as packed bins, even when the method returns at once because no block
            // is in use.
            m_bRenderingDataPacked = true;
            if (m_iBlocksInUseCount < 1)
                return;

            // With scale breaks, the bin width comes from the axis range under the middle of the
            // requested X span; otherwise it comes from the active range.
            int iMiddleCoord = (int)m_axisX.ValueToCoordNonDPI((minimum + maximum) / 2.0, false, null);
            AxisRange range;
            if (!m_axisX.HasEnabledScaleBreaks() || !m_axisX.FindAxisRangeAtCoordinate(iMiddleCoord, sweepPageIndex, out range))
                range = m_axisX.m_activeAxisRange;
            int iBinSizeWidth = (int)range.DrawRectangle.Width;

            double[] aXValues;
            m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out aXValues, false);
            // Data units per pixel over the active draw rectangle; for example, X 0..10 across 500
            // pixels gives 0.02.
            double dPixelAsXRange = (aXValues[1] - aXValues[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width;
            if (dPixelAsXRange < 0)
                dPixelAsXRange = -dPixelAsXRange;

            // An unchanged scale gives log10(0) = -Infinity and a NaN previous scale gives NaN;
            // neither passes the -6 test below, and the NaN case is caught by its own check.
            double dPixelRangeChangeLog = Math.Log10(Math.Abs(dPixelAsXRange - m_dLastPixelAsXRange));

            // Bins are rebuilt from scratch when there are none yet, the draw width changed, no
            // previous scale is stored, or the per-pixel scale changed by a finite amount with a
            // log above -6, meaning more than one millionth.
            if (m_aBinPoints == null || m_iLastBinSizeWidth != iBinSizeWidth || double.IsNaN(m_dLastPixelAsXRange)
                || (double.NegativeInfinity < dPixelRangeChangeLog && -6.0 < dPixelRangeChangeLog))
            {
                // A rebuild clears the resume cursor and the sweep marker, so the pass below
                // starts from the first visible bit.
                m_iLastBinSizeWidth = iBinSizeWidth;
                UpdateBinSize(iBinSizeWidth);
                m_bRefreshAllDDFromBlocks = true;
                m_iLastRenderedBlockIndex = -1;
                m_dLastPixelAsXRange = dPixelAsXRange;
                m_dPrevXAtSweepPage0 = double.MinValue;

                int iBinCount = m_aBinPoints.GetLength(0);
                // Rect types follow the bin count: a missing array is created, and a shorter one
                // is grown with its entries kept.
                if (m_aRectTypes == null)
                {
                    m_aRectTypes = new RectType[iBinCount];
                }
                else if (m_aRectTypes.Length < iBinCount)
                {
                    RectType[] aRectTypes = new RectType[iBinCount];
                    Array.Copy(m_aRectTypes, aRectTypes, m_aRectTypes.Length);
                    m_aRectTypes = aRectTypes;
                }
            }

            int iBinLastIndex = m_aBinPoints.GetLength(0) - 1;
            // New bins go after the active one. Running past the last row wraps back to row 0 and
            // marks the ring as wrapped.
            int iBinIndex = m_iBinIndexActive + 1;
            if (iBinLastIndex < iBinIndex)
            {
                iBinIndex = 0;
                m_bBinDataWrapped = true;
            }

            // A full refresh is also forced when the width, scroll mode or axis direction changed
            // since the last update, or when maximum lies at or before the first stored bin.
            bool bMaximumBeforeData = maximum <= m_aBinPoints[m_iBinStartIndexForAllData, RECT_LEFT];
            m_bRefreshAllDDFromBlocks |= iBinSizeWidth != m_fLastAvailableWidth
                || m_axisX.m_enumScrollMode != m_lastXAxisScrollMode
                || m_axisX.m_bReversed != m_bLastXAxisReverseStatus
                || bMaximumBeforeData;

            // Skip case: two sweep pages, page 0 being drawn, no full refresh pending, and maximum
            // before both the scroll position and the X already reached on page 0, so page 0 has
            // nothing new to show.
            bool bSkipUpdate = !m_bRefreshAllDDFromBlocks && sweepPageCount == 2 && sweepPageIndex == 0
                && maximum < m_axisX.m_dScrollPos && maximum < m_dPrevXAtSweepPage0;

            // Bins change only when points were added, a full refresh is pending, or the X range
            // moved.
            if (!bSkipUpdate && (m_bPointsAddedSinceCursorResolverFullUpdate || m_bRefreshAllDDFromBlocks || minimum != m_dPrevUpdateXMin || maximum != m_dPrevUpdateXMax))
            {
                m_fLastAvailableWidth = iBinSizeWidth;
                m_lastXAxisScrollMode = m_axisX.m_enumScrollMode;
                m_bLastXAxisReverseStatus = m_axisX.m_bReversed;
                m_dPrevUpdateXMin = minimum;
                m_dPrevUpdateXMax = maximum;

                // Starts from the resume cursor; a negative block index means there is no earlier
                // pass to continue.
                int iBlockIndex = m_iLastRenderedBlockIndex;
                int iIndexAtBlock = m_iLastRenderedIndexAtBlock;
                int iBitInValue = m_iLastRenderedBitInValue;
                bool bLastBitValue = m_bLastBitValue;
                bool bContinueFromLastRendered = 0 <= m_iLastRenderedBlockIndex;

                if (bContinueFromLastRendered)
                {
                    // A minimum left of the bin GetBinIndex picks for it, while still inside the
                    // data, means bits before the stored bins are needed, so the pass starts over.
                    int iBinAtMinimum = GetBinIndex(minimum);
                    if (0 <= iBinAtMinimum && minimum < m_aBinPoints[iBinAtMinimum, RECT_LEFT] && m_dFirstSampleTimeStamp <= minimum)
                        bContinueFromLastRendered = false;
                }

                if (!bContinueFromLastRendered)
                {
                    // Starting over empties the bins, and a range that ends before the first
                    // sample has nothing to draw.
                    InitializeRectangles();
                    if (maximum < m_dFirstSampleTimeStamp)
                    {
                        m_iBinCountToRender = 0;
                        return;
                    }

                    iBlockIndex = FindBlockIndex(minimum, out iIndexAtBlock);
                    if (iBlockIndex < 0)
                    {
                        m_iBinCountToRender = 0;
                        return;
                    }

                    // Bit within the word from the gap between minimum and the word's start X. For
                    // example, timestamp 0, frequency 1, global word 2 (X 64) and minimum 70.5
                    // give bit 6. A minimum before the word clamps to bit 0.
                    double dValueStartX = m_dFirstSampleTimeStamp + (m_aSampleIndex[iBlockIndex] + iIndexAtBlock) * 32L / m_dSamplingFrequency;
                    iBitInValue = (int)((minimum - dValueStartX) * m_dSamplingFrequency);
                    if (iBitInValue < 0)
                        iBitInValue = 0;

                    // Span trackers and the wrap flag reset with the bins, so UpdateBinContent
                    // treats the first change as a fresh edge.
                    m_dFirstDifferentX = double.NaN;
                    m_dLastDifferentX = double.NaN;
                    m_bFirstDifferentXSet = false;
                    m_lastRectType = RectType.Undefined;
                    m_dXAtEndOfLastBit = double.NaN;
                    m_bBinDataWrapped = false;
                    // The active bin and the write index both start at bin 0.
                    m_iBinIndexActive = 0;
                    iBinIndex = m_iBinIndexActive;
                }

                int iIndexAtEndBlock;
                // The scan ends at the word holding maximum.
                int iEndBlockIndex = FindBlockIndex(maximum, out iIndexAtEndBlock);
                int iEndBitInValue;
                if (iEndBlockIndex < 0)
                {
                    // Fallback end: the last word of block m_iNextBlockAddIndex - 1, or of the
                    // last slot when that index is 0.
                    iEndBlockIndex = m_iNextBlockAddIndex - 1;
                    if (iEndBlockIndex < 0)
                        iEndBlockIndex = m_iBlockCapacity - 1;
                    iIndexAtEndBlock = m_aaSamples[iEndBlockIndex].GetLength(0) - 1;
                    iEndBitInValue = 31;
                }
                else
                {
                    double dValueEndX = m_dFirstSampleTimeStamp + (m_aSampleIndex[iEndBlockIndex] + iIndexAtEndBlock + 1) * 32L / m_dSamplingFrequency;
                    // The end bit falls back to 31, the word's last bit, when the word ends at or
                    // before maximum or the computed bit lies outside 1..31.
                    if (dValueEndX <= maximum)
                    {
                        iEndBitInValue = 31;
                    }
                    else
                    {
                        iEndBitInValue = (int)((maximum - dValueEndX) * m_dSamplingFrequency);
                        if (iEndBitInValue <= 0 || 31 < iEndBitInValue)
                            iEndBitInValue = 31;
                    }
                }

                // A fresh pass takes its starting level from the first bit; a resumed pass keeps
                // the level saved when the previous pass ended.
                if (!bContinueFromLastRendered)
                    bLastBitValue = (m_aaSamples[iBlockIndex][iIndexAtBlock] & (1 << iBitInValue)) != 0;

                // X of the start bit: the word's start X plus the bit offset divided by the
                // frequency.
                double dBitX = m_dFirstSampleTimeStamp + (m_aSampleIndex[iBlockIndex] + iIndexAtBlock) * 32L / m_dSamplingFrequency + iBitInValue / m_dSamplingFrequency;

                bool bDataEnded = false;
                // Steps to the next bit, carrying into the next word and block. Landing on
                // m_iNextBlockAddIndex means no bit follows, and the pass writes nothing.
                iBitInValue++;
                if (31 < iBitInValue)
                {
                    iBitInValue = 0;
                    iIndexAtBlock++;
                    if (m_aaSamples[iBlockIndex].GetLength(0) <= iIndexAtBlock)
                    {
                        iIndexAtBlock = 0;
                        iBlockIndex++;
                        if (m_iBlockCapacity <= iBlockIndex)
                            iBlockIndex = 0;
                        bDataEnded = iBlockIndex == m_iNextBlockAddIndex;
                    }
                }

                if (!bDataEnded)
                {
                    // A fresh pass measures its first run from the start bit.
                    if (double.IsNaN(m_dLastDifferentX))
                        m_dLastDifferentX = dBitX;

                    if (!bContinueFromLastRendered)
                    {
                        // A fresh pass opens with a flat rectangle one sample wide at the start
                        // bit's level, which gives UpdateBinContent an active bin to extend.
                        double dBitEndX = dBitX + 1.0 / m_dSamplingFrequency;
                        if (bLastBitValue)
                        {
                            m_lastRectType = RectType.High;
                            UpdateBinPointsAndIncreaseIndex(ref iBinIndex, dBitX, dBitEndX, m_iBinMaxIndex, dBitX, m_dDigitalHigh, dBitEndX, m_dDigitalHigh, true);
                            m_aRectTypes[m_iBinIndexActive] = RectType.High;
                        }
                        else
                        {
                            m_lastRectType = RectType.Low;
                            UpdateBinPointsAndIncreaseIndex(ref iBinIndex, dBitX, dBitEndX, m_iBinMaxIndex, dBitX, m_dDigitalLow, dBitEndX, m_dDigitalLow, true);
                            m_aRectTypes[m_iBinIndexActive] = RectType.Low;
                        }
                    }

                    int iFirstBit = iBitInValue;
                    // Blocks are visited by rising index from the cursor block to the end block,
                    // which assumes the range does not wrap around the ring.
                    for (int iBlock = iBlockIndex; iBlock <= iEndBlockIndex; iBlock++)
                    {
                        // Inner blocks are read to their last word; the end block stops at the
                        // word holding maximum.
                        int iLastValueIndex = (iBlock < iEndBlockIndex) ? m_aaSamples[iBlock].GetLength(0) - 1 : iIndexAtEndBlock;
                        for (int iValueIndex = iIndexAtBlock; iValueIndex <= iLastValueIndex; iValueIndex++)
                        {
                            int iLastBit = (iBlock == iEndBlockIndex && iValueIndex == iIndexAtEndBlock) ? iEndBitInValue : 31;
                            // Start X of this word, from its global word index times 32.
                            double dValueX = m_dFirstSampleTimeStamp + (m_aSampleIndex[iBlock] + iValueIndex) * 32.0 / m_dSamplingFrequency;
                            uint uValue = m_aaSamples[iBlock][iValueIndex];
                            bool bAllHigh = uValue == uint.MaxValue;

                            // Fast path: a whole word of zeros or ones has no change inside it, so
                            // one UpdateBinContent call at the word's start X stands for all 32
                            // bits, with the run end set to the X of bit 31.
                            if (iFirstBit == 0 && iLastBit == 31 && (uValue == 0 || bAllHigh))
                            {
                                // All 32 bits share the same state, handle the value at once
                                m_dXAtEndOfLastBit = dValueX + iLastBit / m_dSamplingFrequency;
                                UpdateBinContent(ref bLastBitValue, ref iBinIndex, dPixelAsXRange, dValueX, bAllHigh);
                            }
                            else
                            {
                                // A mixed or partial word is fed bit by bit, and each bit's X is
                                // recorded as the run end before its call.
                                for (int iBit = iFirstBit; iBit <= iLastBit; iBit++)
                                {
                                    bool bValue = (uValue & (1 << iBit)) != 0;
                                    double dX = dValueX + iBit / m_dSamplingFrequency;
                                    m_dXAtEndOfLastBit = dX;
                                    UpdateBinContent(ref bLastBitValue, ref iBinIndex, dPixelAsXRange, dX, bValue);
                                }
                                // Only the first word of a pass can start mid-word; every later
                                // word starts at bit 0.
                                iFirstBit = 0;
                            }
                        }
                        iIndexAtBlock = 0;
                    }

                    // Saves how far page 0 got, for the skip test in later calls.
                    if (sweepPageCount == 2 && sweepPageIndex == 0)
                        m_dPrevXAtSweepPage0 = m_dXAtEndOfLastBit;

                    // Saves the resume cursor, so the next pass starts at the bit after this one.
                    m_iLastRenderedBlockIndex = iEndBlockIndex;
                    m_iLastRenderedIndexAtBlock = iIndexAtEndBlock;
                    m_iLastRenderedBitInValue = iEndBitInValue;
                    m_bLastBitValue = bLastBitValue;
                    m_bPointsAddedSinceCursorResolverFullUpdate = false;
                    m_bRefreshAllDDFromBlocks = false;
                }
            }

            // Screen mapping: a reversed X axis negates the factor and measures from the right
            // edge instead of the left.
            m_dXFactor = m_axisX.m_activePageSettings.XFactor;
            if (m_axisX.m_bReversed)
            {
                m_dXFactor = -m_dXFactor;
                m_fEdgeHorizontal = m_axisX.m_activeAxisRange.DrawRectangle.Right;
            }
            else
            {
                m_fEdgeHorizontal = m_axisX.m_activeAxisRange.DrawRectangle.Left;
            }

            float fAxisTop, fAxisHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out fAxisTop, out fAxisHeight);
            // Y maps by -height / (max - min) from the bottom edge, so larger values go up. For
            // example, height 200 and a 0..5 axis give -40 per unit, with 0 at the bottom and 5 at
            // the top. A reversed Y axis flips the sign and measures from the top.
            m_dYFactor = -fAxisHeight / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);
            m_fEdgeVertical = fAxisTop;
            if (m_axisY.m_bReversed)
                m_dYFactor = -m_dYFactor;
            else
                m_fEdgeVertical += fAxisHeight;

            // If bins were written, the active bin becomes the last one written, wrapping to the
            // last row. Once the ring has wrapped, the oldest data starts in the bin after it.
            if (iBinIndex != m_iBinIndexActive)
            {
                m_iBinIndexActive = iBinIndex - 1;
                if (m_iBinIndexActive < 0)
                    m_iBinIndexActive = iBinLastIndex;

                if (m_bBinDataWrapped)
                {
                    m_iBinStartIndexForAllData = m_iBinIndexActive + 1;
                    if (iBinLastIndex < m_iBinStartIndexForAllData)
                        m_iBinStartIndexForAllData = 0;
                }
            }

            UpdateStartIndexAndColumnCount(minimum);

            // Nothing is drawn if the whole range falls before the first drawn bin or after the
            // last written one.
            if (maximum < m_aBinPoints[m_iDrawStartIndex, RECT_LEFT])
                m_iBinCountToRender = 0;
            if (m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] < minimum)
                m_iBinCountToRender = 0;
        }

        /// <summary>
        /// Merges bits into rectangles so that none is much narrower than a pixel. Flat Low or High
        /// bins hold one level; LowHigh bins span both levels and stand for an edge, or for a burst
        /// of changes closer than dPixelAsXRange. Example with one pixel = 10 X units: toggles
        /// every 2 units widen one LowHigh bin, and a later run of 1s opens a High bin from its
        /// start once the run passes 10 units, then keeps extending it.
        /// </summary>
        private void UpdateBinContent(ref bool bLastBitValue, ref int iBinIndex, double dPixelAsXRange, double dXAtBit, bool bValue)
        {
            // Same level: nothing changes until the run since the last change is wider than a
            // pixel.
            if (bValue == bLastBitValue)
            {
                if (dPixelAsXRange < m_dXAtEndOfLastBit - m_dLastDifferentX)
                {
                    // A run wider than a pixel means the next change gets its own edge bin again.
                    m_bFirstDifferentXSet = false;
                    // After a LowHigh bin, the stable level opens a new flat bin from the run's
                    // start to the current X. The method returns without moving the run start, so
                    // later bits of the run fall into the flat-bin branch and extend it.
                    if (m_lastRectType == RectType.LowHigh)
                    {
                        if (bValue)
                        {
                            m_lastRectType = RectType.High;
                            UpdateBinPointsAndIncreaseIndex(ref iBinIndex, m_dLastDifferentX, m_dXAtEndOfLastBit, m_iBinMaxIndex, m_dLastDifferentX, m_dDigitalHigh, m_dXAtEndOfLastBit, m_dDigitalHigh, true);
                            m_aRectTypes[m_iBinIndexActive] = RectType.High;
                        }
                        else
                        {
                            m_lastRectType = RectType.Low;
                            UpdateBinPointsAndIncreaseIndex(ref iBinIndex, m_dLastDifferentX, m_dXAtEndOfLastBit, m_iBinMaxIndex, m_dLastDifferentX, m_dDigitalLow, m_dXAtEndOfLastBit, m_dDigitalLow, true);
                            m_aRectTypes[m_iBinIndexActive] = RectType.Low;
                        }
                        return;
                    }
                    // After a flat bin, a long run just stretches that bin's right edge.
                    m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = m_dXAtEndOfLastBit;
                }
                return;
            }

            // Level change that is the first since a reset, or that follows a run wider than a
            // pixel: the active bin is closed at this X, a zero-width LowHigh edge is added, then
            // a flat bin at the new level runs to the run end. That bin has zero width for a
            // single bit and reaches bit 31 for a uniform word.
            if (!m_bFirstDifferentXSet || dPixelAsXRange < m_dXAtEndOfLastBit - m_dLastDifferentX)
            {
                m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = dXAtBit;
                m_bFirstDifferentXSet = true;
                m_dFirstDifferentX = dXAtBit;
                m_lastRectType = RectType.LowHigh;
                UpdateBinPointsAndIncreaseIndex(ref iBinIndex, dXAtBit, dXAtBit, m_iBinMaxIndex, dXAtBit, m_dDigitalHigh, dXAtBit, m_dDigitalLow, true);
                m_aRectTypes[m_iBinIndexActive] = RectType.LowHigh;
                m_dLastDifferentX = m_dXAtEndOfLastBit;

                if (bValue)
                {
                    m_lastRectType = RectType.High;
                    UpdateBinPointsAndIncreaseIndex(ref iBinIndex, dXAtBit, m_dXAtEndOfLastBit, m_iBinMaxIndex, dXAtBit, m_dDigitalHigh, m_dXAtEndOfLastBit, m_dDigitalHigh, true);
                    m_aRectTypes[m_iBinIndexActive] = RectType.High;
                }
                else
                {
                    m_lastRectType = RectType.Low;
                    UpdateBinPointsAndIncreaseIndex(ref iBinIndex, dXAtBit, m_dXAtEndOfLastBit, m_iBinMaxIndex, dXAtBit, m_dDigitalLow, m_dXAtEndOfLastBit, m_dDigitalLow, true);
                    m_aRectTypes[m_iBinIndexActive] = RectType.Low;
                }
            }
            else if (m_lastRectType == RectType.Low || m_lastRectType == RectType.High)
            {
                if (m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] - m_aBinPoints[m_iBinIndexActive, RECT_LEFT] < dPixelAsXRange)
                {
                    m_lastRectType = RectType.LowHigh;
                    m_aBinPoints[m_iBinIndexActive, RECT_TOP] = m_dDigitalHigh;
                    m_aBinPoints[m_iBinIndexActive, RECT_BOTTOM] = m_dDigitalLow;
                    m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = dXAtBit;
                    m_aRectTypes[m_iBinIndexActive] = RectType.LowHigh;
                }
                else
                {
                    m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = dXAtBit;
                    UpdateBinPointsAndIncreaseIndex(ref iBinIndex, dXAtBit, dXAtBit, m_iBinMaxIndex, dXAtBit, m_dDigitalHigh, dXAtBit, m_dDigitalLow, true);
                }
            }
            else
            {
                m_aBinPoints[m_iBinIndexActive, RECT_RIGHT] = dXAtBit;
            }

            // The run restarts at this bit, at the new level.
            m_dLastDifferentX = m_dXAtEndOfLastBit;
            bLastBitValue = bValue;
        }

        internal override void FreeDrawData(bool engineChanged = false)
        {
            base.FreeDrawData(engineChanged);

            // Changing the engine discards the bins and the resume cursor, so the next
            // RefreshRenderingData rebuilds from the first visible bit.
            if (engineChanged)
            {
                InitializeRectangles();
                m_iLastRenderedBlockIndex = -1;
                m_iLastRenderedIndexAtBlock = -1;
                m_iLastRenderedBitInValue = -1;
            }
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = true)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Calling IsPositionOver() on disposed item.");

            // Only y is converted here; x is passed on with useDIP to CoordToValue.
            if (useDIP)
                y = (int)DpiHelper.DipToPx(y, false);

            double dX, dY;
            if (m_chart == null || m_axisX == null || m_axisY == null || m_iActualPointCount < 1
                || !m_axisX.CoordToValue(x, out dX, false, useDIP) || !m_axisY.CoordToValue(y, out dY, false))
                return false;

            // Tests the bin under the pointer first, then its neighbours, because an edge drawn at
            // a bin boundary can belong to either side.
            int iBinIndex = GetBinIndex(dX);
            if (iBinIndex < 0)
                return false;

            double[] aXValues;
            m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out aXValues, false);
            // The X tolerance is half of the line width plus 2 pixels, in data units; for example,
            // line width 1 at 0.02 per pixel gives 0.02 * 3 / 2 = 0.03.
            double dXTolerance = (aXValues[1] - aXValues[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width * (m_dLineWidth + 2.0) / 2.0;
            if (dXTolerance < 0)
                dXTolerance = -dXTolerance;

            double[] aYValues;
            // Y data units per pixel are taken over a 1000-pixel span, then scaled like the X
            // tolerance.
            m_axisY.CoordsToValues(new float[] { 0f, 1000f }, out aYValues, false);
            double dYTolerance = (aYValues[1] - aYValues[0]) / 1000.0 * (m_dLineWidth + 2.0) / 2.0;
            if (dYTolerance < 0)
                dYTolerance = -dYTolerance;

            double dLeft = m_aBinPoints[iBinIndex, RECT_LEFT];
            // m_dOffset shifts the drawn Y, so the bin's top and bottom are shifted by the same
            // amount before the test.
            double dTop = m_aBinPoints[iBinIndex, RECT_TOP] + m_dOffset;
            double dRight = m_aBinPoints[iBinIndex, RECT_RIGHT];
            double dBottom = m_aBinPoints[iBinIndex, RECT_BOTTOM] + m_dOffset;
            if (dLeft - dXTolerance <= dX && dX <= dRight + dXTolerance && dBottom - dYTolerance <= dY && dY <= dTop + dYTolerance)
                return true;

            // Check the previous bin
            iBinIndex--;
            // Previous bin: before bin 0 it wraps to the last row only when the ring has wrapped,
            // and it is tested only from the first drawn bin onward.
            if (iBinIndex < 0 && m_bBinDataWrapped)
                iBinIndex = m_iBinMaxIndex;

            if (m_iDrawStartIndex <= iBinIndex)
            {
                dLeft = m_aBinPoints[iBinIndex, RECT_LEFT];
                dTop = m_aBinPoints[iBinIndex, RECT_TOP] + m_dOffset;
                dRight = m_aBinPoints[iBinIndex, RECT_RIGHT];
                dBottom = m_aBinPoints[iBinIndex, RECT_BOTTOM] + m_dOffset;
                if (dLeft - dXTolerance <= dX && dX <= dRight + dXTolerance && dBottom - dYTolerance <= dY && dY <= dTop + dYTolerance)
                    return true;
            }

            // Check the next bin
            iBinIndex += 2;
            // Next bin: past the active bin or the last row there is nothing to test, except that
            // a wrapped ring continues at row 0 after the last row.
            if (m_iBinIndexActive < iBinIndex || m_iBinMaxIndex < iBinIndex)
            {
                if (m_bBinDataWrapped && m_iBinMaxIndex < iBinIndex)
                    iBinIndex = 0;
                else
                    return false;
            }

            dLeft = m_aBinPoints[iBinIndex, RECT_LEFT];
            dTop = m_aBinPoints[iBinIndex, RECT_TOP] + m_dOffset;
            dRight = m_aBinPoints[iBinIndex, RECT_RIGHT];
            dBottom = m_aBinPoints[iBinIndex, RECT_BOTTOM] + m_dOffset;
            return dLeft - dXTolerance <= dX && dX <= dRight + dXTolerance && dBottom - dYTolerance <= dY && dY <= dTop + dYTolerance;
        }

        /// <summary>
		/// Updates series minimum and maximum X range.
		/// </summary>
		/// <param name="xMin">Minimum X value.</param>
		/// <param name="xMax">Maximum X value.</param>
		/// <returns>True if successful.</returns>
		public override bool GetXMinMax(out double xMin, out double xMax)
        {
            // The X span covers every stored bit, from the timestamp to timestamp + count /
            // frequency; for example, timestamp 0, frequency 1000 and 64 bits give 0 to 0.064.
            if (0 < m_lActualBitCount)
            {
                xMin = m_dFirstSampleTimeStamp;
                xMax = xMin + (m_lActualBitCount / m_dSamplingFrequency);
                return true;
            }

            xMin = xMax = 0;
            return false;
        }

        #endregion

        [Description("Occurs when old data samples have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedDigitalLineSeriesEventArgs e);

        internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
        {
            // The event is raised only when a handler is attached, and it carries both X values
            // and this series.
            if (this.OldDataDropped != null)
            {
                OldDataDroppedDigitalLineSeriesEventArgs eventArgs = new OldDataDroppedDigitalLineSeriesEventArgs();
                eventArgs.DroppedBeforeX = droppedBeforeX;
                eventArgs.ExistingDataPointMinX = existingDataPointMinX;
                eventArgs.Series = this;
                this.OldDataDropped(this, eventArgs);
            }
        }

        internal override PointDouble2D GetSeriesDataPointFromBlock(int blockIndex, int subIndex)
        {
            // Word-level point: X is the word's first bit, and Y is DigitalHigh if any of its 32
            // bits is set, or DigitalLow only when the whole word is 0.
            double x = this.m_dFirstSampleTimeStamp + ((this.m_aSampleIndex[blockIndex] + subIndex) * 32.0) / this.m_dSamplingFrequency;
            uint data = m_aaSamples[blockIndex][subIndex];
            double y = (data == 0) ? m_dDigitalLow : m_dDigitalHigh;
            return new PointDouble2D(x, y);
        }

        internal override PointDouble2D GetSeriesDataPointFromIndex(long index)
        {
            // Seeds the word cursor at the first block holding data; a miss falls back to the base
            // implementation.
            int startBlockIndex = m_iStartBlockIndexForAllData;
            // Holds the block's first global word index, which is the unit GetPointAtIndex expects
            // for its offset.
            int indexAtBlock = m_aSampleIndex[startBlockIndex];
            PointDouble2D point;
            if (GetPointAtIndex(index, ref startBlockIndex, ref indexAtBlock, out point, false, false))
                return point;
            return base.GetSeriesDataPointFromIndex(index);
        }

        internal override Int64 GetPointCountLong()
        {
            // This series counts its points in bits.
            return this.m_lActualBitCount;
        }

        /// <summary>
        /// Finds the screen Y span under screen x. It picks the axis range holding x, page 1 before
        /// page 0, reads the bit at or below the X value there along with the bit after it, and
        /// reports either a snap to the nearer bit or the vertical span between the two levels.
        /// </summary>
        internal DigitalLineSeriesCoordinateSolveResult SolveYCoordAtXCoordInt(float x, bool useDIP = false)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Calling SolveYCoordAtXCoord() on disposed item.");

            if (m_axisX == null || m_axisY == null)
                return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

            if (useDIP)
                x = DpiHelper.DipToPx(x, true);

            lock (m_lockDataPoints)
            {
                // Page 1's visible ranges are searched before page 0's.
                List<AxisRange> listRanges = m_axisX.m_drawingSettings.ListVisibleRangePage1;
                AxisRange selectedRange = null;
                for (int i = 0; i < listRanges.Count; i++)
                {
                    if (listRanges[i].DrawRectangle.Left <= x && x <= listRanges[i].DrawRectangle.Right)
                    {
                        selectedRange = listRanges[i];
                        break;
                    }
                }
                if (selectedRange == null)
                {
                    listRanges = m_axisX.m_drawingSettings.ListVisibleRangePage0;
                    for (int i = 0; i < listRanges.Count; i++)
                    {
                        if (listRanges[i].DrawRectangle.Left <= x && x <= listRanges[i].DrawRectangle.Right)
                        {
                            selectedRange = listRanges[i];
                            break;
                        }
                    }
                }
                if (selectedRange == null)
                    return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };

                double xAtMouse;
                m_axisX.CoordToValue(MathRoutines.RoundToInt(x), out xAtMouse, false, useDIP);
                int blockIndex = m_iStartBlockIndexForAllData;
                int indexAtBlock = 0;
                // Bit at or below the pointer; the word cursor is then seeded from its block.
                long dataIndex = GetIndexBelowOrAtX(xAtMouse, out blockIndex, out indexAtBlock);
                int indexToBlockStart = m_aSampleIndex[blockIndex];

                double lowestY;
                double highestY;

                PointDouble2D pointBelowOrInMouse;
                // Either clipping mode clamps the read levels into the Y axis range.
                bool limitToYSegment = ((m_eLimitYToSegment != LimitYToSegment.None) || m_bLimitYToStackSegment);
                if (GetPointAtIndex(dataIndex, ref blockIndex, ref indexToBlockStart, out pointBelowOrInMouse, limitToYSegment, false))
                {
                    lowestY = highestY = pointBelowOrInMouse.m_Y;
                }
                else
                {
                    return new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
                }

                PointDouble2D pointAfter;
                // Without a next bit, the result snaps to this bit, converted without DIP scaling.
                if (GetPointAtIndex(dataIndex + 1, ref blockIndex, ref indexToBlockStart, out pointAfter, limitToYSegment, false))
                {
                    if (pointAfter.m_Y < lowestY)
                        lowestY = pointAfter.m_Y;
                    if (highestY < pointAfter.m_Y)
                        highestY = pointAfter.m_Y;
                }
                else
                {
                    float screenXToSnapTo = m_axisX.ValueToCoordNonDPI(pointBelowOrInMouse.m_X, false, null);
                    float screenYToSnapTo = m_axisY.ValueToCoordNonDPI(pointBelowOrInMouse.m_Y + m_dOffset);

                    return new DigitalLineSeriesCoordinateSolveResult()
                    {
                        SolveStatus = LineSeriesSolveStatus.OK,
                        CoordBottom = screenYToSnapTo,
                        CoordTop = screenYToSnapTo,
                        MinIndex = dataIndex,
                        NearestX = screenXToSnapTo,
                        PointCount = 1
                    };
                }

                xAtMouse = pointBelowOrInMouse.m_X;
                double xNextPoint = pointAfter.m_X;

                // Get positions to x axis units:
                float xPosAtDataPoint = m_axisX.ValueToCoord(xAtMouse, useDIP);
                float xPosAtNextPoint = m_axisX.ValueToCoord(xNextPoint, useDIP);
                float yPosAtDataPoint = m_axisY.ValueToCoord(pointBelowOrInMouse.m_Y + m_dOffset, useDIP);
                float yPosAtNextPoint = m_axisY.ValueToCoord(pointAfter.m_Y + m_dOffset, useDIP);

                var solveResult = new DigitalLineSeriesCoordinateSolveResult();
                solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                solveResult.PointCount = 1;

                // Solve mouse status:
                float diffXToDataPointInScreenUnits = Math.Abs(xPosAtDataPoint - x);
                float diffXToNextdataPointInScreenUnits = Math.Abs(xPosAtNextPoint - x);
                // The nearer bit in screen X wins, and ties go to the next bit. If it is more than
                // 1 pixel away, the result spans both levels, with CoordTop being the smaller
                // screen Y; within 1 pixel, it snaps to that bit's Y.
                if (diffXToDataPointInScreenUnits < diffXToNextdataPointInScreenUnits) // x is closest to datapoint
                {
                    solveResult.NearestX = xPosAtDataPoint;
                    solveResult.MinIndex = dataIndex;
                    if (1.0f < diffXToDataPointInScreenUnits)
                    {
                        if (yPosAtDataPoint < yPosAtNextPoint)
                        {
                            solveResult.CoordBottom = yPosAtNextPoint;
                            solveResult.CoordTop = yPosAtDataPoint;
                        }
                        else
                        {
                            solveResult.CoordBottom = yPosAtDataPoint;
                            solveResult.CoordTop = yPosAtNextPoint;
                        }
                    }
                    else // Do snap:
                    {
                        solveResult.CoordBottom = solveResult.CoordTop = yPosAtDataPoint;
                    }
                }
                else // x is closest to nextdatapoint:
                {
                    solveResult.NearestX = xPosAtNextPoint;
                    solveResult.MinIndex = dataIndex + 1;
                    if (1.0f < diffXToNextdataPointInScreenUnits)
                    {
                        if (yPosAtDataPoint < yPosAtNextPoint)
                        {
                            solveResult.CoordBottom = yPosAtNextPoint;
                            solveResult.CoordTop = yPosAtDataPoint;
                        }
                        else
                        {
                            solveResult.CoordBottom = yPosAtDataPoint;
                            solveResult.CoordTop = yPosAtNextPoint;
                        }
                    }
                    else // Do snap:
                    {
                        solveResult.CoordBottom = solveResult.CoordTop = yPosAtNextPoint;
                    }
                }

                return solveResult;
            }
        }

        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            // Answers NoPointsFound without reading any data; SolveYCoordAtXCoordInt returns the
            // digital result type.
            return new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
        }

        public DigitalLineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("DigitalLineSeries", "Calling SolveYValueAtXValue() on disposed item.");

            // The result starts as NoPointsFound with NaN X. It stays that way when the X axis is
            // missing, the series is empty, or x lies before the first bit or past the X one step
            // after the last bit.
            DigitalLineSeriesValueSolveResult result = new DigitalLineSeriesValueSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound, NearestX = double.NaN };

            if (m_axisX == null || m_iActualPointCount < 1)
            {
                return result;
            }

            lock (m_lockDataPoints)
            {
                if (m_bModifyingDataPoints)
                    throw new Exception("SolveYValueAtXValue during data point modify is forbidden for DigitalLineSeries. Last called at: " + m_strUsingDataPointLastUpdate);

                if (x < m_dFirstSampleTimeStamp)
                    return result;

                GetLastAddedBlockIndex();

                if (GetSeriesXFromIndex(m_lActualBitCount) < x)
                    return result;

                bool limitToYSegment = ((m_eLimitYToSegment != LimitYToSegment.None) || m_bLimitYToStackSegment);
                int startBlockIndex, indexAtBlock;
                // Bit at or below x, with the word cursor seeded from its block.
                long lWantedDataIndex = GetIndexBelowOrAtX(x, out startBlockIndex, out indexAtBlock);
                int indexToBlockStart = m_aSampleIndex[startBlockIndex];
                PointDouble2D dataPointBelow;
                if (!GetPointAtIndex(lWantedDataIndex, ref startBlockIndex, ref indexToBlockStart, out dataPointBelow, limitToYSegment, false))
                {
                    return result;
                }

                // An exact hit on a bit's X answers with that bit alone.
                if (dataPointBelow.m_X == x)
                {
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    result.NearestX = dataPointBelow.m_X;
                    result.NearestDataPointIndex = lWantedDataIndex;
                    result.YMin = result.YMax = dataPointBelow.m_Y;
                    return result;
                }

                PointDouble2D dataPointAbove;
                if (lWantedDataIndex + 1 < m_lActualBitCount && GetPointAtIndex(lWantedDataIndex + 1, ref startBlockIndex, ref indexToBlockStart, out dataPointAbove, limitToYSegment, false))
                {
                    if (double.IsNaN(dataPointAbove.m_X))
                    {
                        result.SolveStatus = LineSeriesSolveStatus.OK;
                        result.NearestX = x;
                        result.NearestDataPointIndex = lWantedDataIndex;
                        result.YMin = result.YMax = dataPointBelow.m_Y;
                        return result;
                    }

                    // The nearer of the two bits in X wins, with ties going to the one above. For
                    // example, with frequency 1, timestamp 0 and x = 10.6, bit 10 is 0.6 away and
                    // bit 11 is 0.4 away, so bit 11 is chosen.
                    if (Math.Abs(dataPointBelow.m_X - x) < Math.Abs(dataPointAbove.m_X - x))
                    {
                        result.NearestX = dataPointBelow.m_X;
                        result.NearestDataPointIndex = lWantedDataIndex;
                        result.YMax = result.YMin = dataPointBelow.m_Y;
                    }
                    else
                    {
                        result.NearestX = dataPointAbove.m_X;
                        result.NearestDataPointIndex = lWantedDataIndex + 1;
                        result.YMin = result.YMax = dataPointAbove.m_Y;
                    }
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    return result;
                }
                else
                {
                    // With no bit after it, the bit below is the answer.
                    result.SolveStatus = LineSeriesSolveStatus.OK;
                    result.NearestX = dataPointBelow.m_X;
                    result.NearestDataPointIndex = lWantedDataIndex;
                    result.YMax = result.YMin = dataPointBelow.m_Y;
                    return result;
                }
            }
        }

        /// <summary>
        /// Finds the data point a data cursor at refPos should show. In snap mode it measures every
        /// bit. Otherwise it finds the two bits whose screen X bracket the pointer and reports the
        /// X under the pointer at the earlier bit's level, since a digital level holds until the
        /// next bit.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat refPos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
        {
            closestDistance = float.MaxValue;
            // Disabled tracking, a hidden series or no data gives NaN for both the point and the
            // screen position.
            if (!m_bEnableCursorTracking || !m_bVisible || m_lActualBitCount < 1)
            {
                screenCoordinates = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            ViewXY owner = m_owner as ViewXY;

            float x = refPos.X;
            // A pointer outside every sweep page gives no point.
            int sweepPageIndex = m_axisX.GetSweepPageIndexFromCoordinate(x);
            if (sweepPageIndex < 0)
            {
                screenCoordinates = new PointFloat(float.NaN, float.NaN);
                return new PointDouble2D(double.NaN, double.NaN);
            }

            float fAxisTop, fAxisHeight;
            m_axisY.GetGraphSegmentTopAndHeight(out fAxisTop, out fAxisHeight);

            AxisRange ar = m_axisX.GetAxisRangeOnPoint((int)x, (int)refPos.Y, sweepPageIndex, true);
            var drawRect = ar.DrawRectangle;

            bool limitToStackSegment = ((m_eLimitYToSegment != LimitYToSegment.None) || m_bLimitYToStackSegment);
            // With segment limiting, the Y extent handed to GetClosestPoint is the Y axis segment
            // rather than the axis range's own.
            if (limitToStackSegment)
            {
                drawRect.Y = fAxisTop;
                drawRect.Height = fAxisHeight;
            }

            float distanceSqr = float.MaxValue;
            PointDouble2D dataPoint = new PointDouble2D(double.NaN, double.NaN);
            PointFloat screenPoint = new PointFloat(float.NaN, float.NaN);
            // Snap mode walks every bit from 0 and keeps the one with the smallest screen distance
            // to refPos, so its cost grows with the bit count.
            if (cursor.m_bSnapToNearestDataPoint)
            {
                int iStartBlockIndex, iStartIndex;
                long lDataPointIndex = 0;

                iStartBlockIndex = m_iStartBlockIndexForAllData;
                // Iteration starts from the start block and seeds the word offset from that
                // block's index.
                iStartIndex = m_aSampleIndex[iStartBlockIndex];
                while (true)
                {
                    PointDouble2D pointTemp;
                    if (!GetPointAtIndex(lDataPointIndex, ref iStartBlockIndex, ref iStartIndex, out pointTemp, limitToStackSegment, false))
                        break;

                    PointFloat screenValue = owner.ValueToCoordNonDPI(pointTemp.m_X, pointTemp.m_Y, fAxisTop, fAxisHeight, m_axisX, m_axisY).ToChartType();
                    float tempDistance = MathRoutines.DistanceOfPoints(screenValue, refPos);

                    if (tempDistance < distanceSqr)
                    {
                        distanceSqr = tempDistance;
                        dataPoint = pointTemp;
                        screenPoint = screenValue;
                    }
                    lDataPointIndex++;
                }
            }
            else
            {
                // The search starts one pixel before the pointer in screen direction, left on a
                // normal axis and right on a reversed one, so a bit just under the pointer is
                // still bracketed.
                bool invertedAxis = m_axisX.m_bReversed;
                double xPrev;
                if (invertedAxis)
                {
                    m_axisX.CoordToValueNonDPI((int)(x + 1), out xPrev, false);
                }
                else
                {
                    m_axisX.CoordToValueNonDPI((int)x - 1, out xPrev, false);
                }

                // The axis range is fetched again with the last argument false; no range means no
                // point.
                ar = m_axisX.GetAxisRangeOnPoint((int)x, (int)refPos.Y, sweepPageIndex, false);
                if (ar == null || m_lActualBitCount < 1)
                {
                    screenCoordinates = new PointFloat(float.NaN, float.NaN);
                    return new PointDouble2D(double.NaN, double.NaN);
                }
                long nearestIndex;


                int startBlockIndex, indexAtBlock;
                // Bit at or below the starting X, with the word cursor seeded from its block.
                nearestIndex = GetIndexBelowOrAtX(xPrev, out startBlockIndex, out indexAtBlock);
                int indexToBlockStart = m_aSampleIndex[startBlockIndex];

                long lastIndex = m_lActualBitCount - 1;

                {
                    PointDouble2D point;
                    if (GetPointAtIndex(nearestIndex, ref startBlockIndex, ref indexToBlockStart, out point, limitToStackSegment, false))
                    {
                        double prevX0 = point.m_X;
                        double prevY0 = point.m_Y;

                        // The last bit has nothing after it to bracket the pointer, so it counts
                        // only within 2 pixels horizontally, judged by vertical distance.
                        if (lastIndex <= nearestIndex) // if last point
                        {
                            PointFloat screenV = owner.ValueToCoordNonDPI(prevX0, prevY0, fAxisTop, fAxisHeight, m_axisX, m_axisY).ToChartType();
                            if (Math.Abs(x - screenV.X) < 2)
                            {
                                float tempDist = refPos.Y - screenV.Y;
                                tempDist *= tempDist;
                                if (tempDist < distanceSqr)
                                {
                                    distanceSqr = tempDist;
                                    screenCoordinates = screenV;
                                    dataPoint.m_X = prevX0;
                                    dataPoint.m_Y = prevY0;
                                }
                            }
                        }
                        else
                        {
                            double xAtMouse;
                            m_axisX.CoordToValueNonDPI((int)x, out xAtMouse, false);

                            float prevDataPointScreenX = m_axisX.ValueToCoordNonDPI(prevX0, false, ar);

                            // Walks the bits after the start until a pair brackets the pointer in
                            // screen X, in the order set by axis reversal.
                            for (long i = nearestIndex + 1; i <= lastIndex; i++)
                            {
                                if (GetPointAtIndex(i, ref startBlockIndex, ref indexToBlockStart, out point, limitToStackSegment, false))
                                {
                                    double x0 = point.m_X;
                                    double y0 = point.m_Y;

                                    float currentDataPointScreenX = m_axisX.ValueToCoordNonDPI(x0, false, ar);

                                    if (invertedAxis
                                        ? (currentDataPointScreenX <= x && x <= prevDataPointScreenX)
                                        : (prevDataPointScreenX <= x && x <= currentDataPointScreenX))
                                    {
                                        // The segment between the pair is horizontal, at the
                                        // earlier bit's level.
                                        var v0 = new PointFloat(prevDataPointScreenX, m_axisY.ValueToCoordNonDPI(prevY0));
                                        var v1 = new PointFloat(currentDataPointScreenX, v0.Y);

                                        screenCoordinates = GetClosestPoint(v0, v1, ar, drawRect, sweepPageIndex, i - 1, i, refPos, ref distanceSqr, out dataPoint);
                                        // A NaN X from GetClosestPoint is returned as it is.
                                        if (double.IsNaN(dataPoint.m_X))
                                            return dataPoint;

                                        if (((prevDataPointScreenX - 0.5f) < x) && (x < (prevDataPointScreenX + 0.5f)))
                                        {
                                            dataPoint.m_X = prevX0;
                                            dataPoint.m_Y = prevY0;

                                            screenPoint.X = prevDataPointScreenX;
                                        }

                                        if (((currentDataPointScreenX - 0.5f) < x) && (x < (currentDataPointScreenX + 0.5f)))
                                        {

                                            dataPoint.m_X = x0;
                                            dataPoint.m_Y = y0;

                                            screenPoint.X = currentDataPointScreenX;
                                        }
                                        // Final result: the X under the pointer at the earlier
                                        // bit's level, returned at once.
                                        screenPoint.X = x;
                                        double xTemp;
                                        m_axisX.CoordToValueNonDPI((int)x, out xTemp, false);

                                        dataPoint.m_X = xTemp;
                                        dataPoint.m_Y = prevY0;
                                        return dataPoint; // Datapoint is now solved, immediately return local variable.
                                    }

                                    prevX0 = x0;
                                    prevY0 = y0;
                                    prevDataPointScreenX = currentDataPointScreenX;

                                    // Once a bit's screen X has passed the pointer without a
                                    // bracket, later bits lie further away and cannot bracket it
                                    // either.
                                    if (invertedAxis)
                                    {
                                        if (prevDataPointScreenX < x)
                                            break;
                                    }
                                    else
                                    {
                                        if (x < prevDataPointScreenX)
                                            break;
                                    }
                                }
                                else
                                {
                                    // A failed read means no more bits, which ends the walk.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            // A found point is clamped into the Y axis range when limiting is on, and its screen Y
            // is taken from the final value.
            if (!double.IsNaN(dataPoint.m_Y))
            {
                if (limitToStackSegment)
                {
                    if (dataPoint.m_Y < m_axisY.m_dMinimum)
                        dataPoint.m_Y = m_axisY.m_dMinimum;
                    else if (m_axisY.m_dMaximum < dataPoint.m_Y)
                        dataPoint.m_Y = m_axisY.m_dMaximum;
                }

                screenPoint.Y = m_axisY.ValueToCoordNonDPI(dataPoint.m_Y);
            }
            screenCoordinates = screenPoint;
            return dataPoint;
        }

        internal static void SamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An unchanged value is ignored. Otherwise the field is updated, the statistics' XMax
            // is recomputed as the X of the last point by the base point count (timestamp 0,
            // frequency 2 and 10 points give 4.5), and a DirectX data update is requested.
            DigitalLineSeries series = (DigitalLineSeries)d;
            double val = (double)e.NewValue;
            if (series.m_dSamplingFrequency == val)
                return;

            series.m_dSamplingFrequency = val;
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + ((series.m_iActualPointCount - 1) / series.m_dSamplingFrequency);
            series.InvalidateChart(UpdateStatus.UpdateDirectXData, null);
        }

        internal static void FirstSampleTimeStampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            double val = (double)e.NewValue;
            if (series.m_dFirstSampleTimeStamp == val)
                return;

            // Same steps as SamplingFrequencyChanged, with the new timestamp shifting XMax.
            series.m_dFirstSampleTimeStamp = val;
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + ((series.m_iActualPointCount - 1) / series.m_dSamplingFrequency);
            series.InvalidateChart(UpdateStatus.UpdateDirectXData, null);
        }

        internal static void DigitalLowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries digitalLineSeries = (DigitalLineSeries)d;
            double val = (double)e.NewValue;
            if (digitalLineSeries.m_dDigitalLow == val)
                return;

            // Only the plotted level changes; stored bits stay as they are, and a DirectX data
            // update is requested.
            digitalLineSeries.m_dDigitalLow = val;
            digitalLineSeries.InvalidateChart(UpdateStatus.UpdateDirectXData, null);
        }

        internal static void DigitalHighChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries digitalLineSeries = (DigitalLineSeries)d;
            double val = (double)e.NewValue;
            if (digitalLineSeries.m_dDigitalHigh == val)
                return;

            // Stores the new level for 1 bits, then requests a DirectX data update.
            digitalLineSeries.m_dDigitalHigh = val;
            digitalLineSeries.InvalidateChart(UpdateStatus.UpdateDirectXData, null);
        }

        internal static void DigitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DigitalLineSeries series = (DigitalLineSeries)d;
            uint[][] val = (uint[][])e.NewValue;
            // The same array reference means nothing to do.
            if (series.m_aaSamples == val)
                return;

            // SetSeriesData replaces the data, and XMax and BitCount then follow the new bit
            // count. SetCurrentValue keeps any binding on BitCount in place.
            series.SetSeriesData(val, false);
            series.m_stat.XMax = series.m_dFirstSampleTimeStamp + ((series.m_lActualBitCount - 1) / series.m_dSamplingFrequency);
            series.SetCurrentValue(BitCountProperty, series.m_lActualBitCount);
            series.InvalidateChart(UpdateStatus.UpdateDirectXData, null);
        }

        internal static void LimitYToStackSegmentChanged_enum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var point = d as DigitalLineSeries;
            var value = (bool)e.NewValue;

            // Only Clip reads as true, so any other enum value counts as false; a change stores
            // Clip or None and redraws.
            bool old = point.m_eLimitYToSegment == LimitYToSegment.Clip;
            if (value != old)
            {
                point.m_eLimitYToSegment = value ? LimitYToSegment.Clip : LimitYToSegment.None;
                point.InvalidateChart();
            }
        }

        #region Bindable properties

        /// <summary>
        /// Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.
        /// </summary>
        [Description("Gets or sets sampling frequency, in Hz. (sample interval is 1/SamplingFrequency). This is a dependency property.")]
        public double SamplingFrequency
        {
            get { return (double)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// <summary>
        /// Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.
        /// </summary>
        [Description("Gets or sets first sample time stamp, usually 1/SamplingFrequency. This is a dependency property.")]
        public double FirstSampleTimeStamp
        {
            get { return (double)GetValue(FirstSampleTimeStampProperty); }
            set { SetValue(FirstSampleTimeStampProperty, value); }
        }

        /// <summary>
        /// Gets or sets DigitalLow value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets DigitalLow value. This is a dependency property.")]
        public double DigitalLow
        {
            get { return (double)GetValue(DigitalLowProperty); }
            set { SetValue(DigitalLowProperty, value); }
        }

        /// <summary>
        /// Gets or sets DigitalHigh value. This is a dependency property.
        /// </summary>
        [Description("Gets or sets DigitalHigh value. This is a dependency property.")]
        public double DigitalHigh
        {
            get { return (double)GetValue(DigitalHighProperty); }
            set { SetValue(DigitalHighProperty, value); }
        }

        /// <summary>
        /// Sets series data. This is a dependency property.
        /// </summary>
        [Description("Sets series data. This is a dependency property.")]
        public uint[][] Digits
        {
            // Write-only; DigitsChanged loads the arrays as the series data.
            set { SetValue(DigitsProperty, value); }
        }

        /// <summary>
        /// Get bit count. This is a dependency property.
        /// </summary>
        [Description("Get bit count. This is a dependency property.")]
        public long BitCount
        {
            // Read-only for callers; UpdatePointCountBindableProperty and DigitsChanged set it
            // from m_lActualBitCount.
            get { return (long)GetValue(BitCountProperty); }
        }

        /// <summary>
        /// Gets or sets whether Y is limited to stack segment. This is a dependency property.
        /// </summary>
        [Description("Gets or sets whether Y is limited to stack segment. This is a dependency property.")]
        public bool LimitYToStackSegment
        {
            get { return (bool)GetValue(DigitalLineSeries.LimitYToStackSegmentProperty); }
            set { SetValue(DigitalLineSeries.LimitYToStackSegmentProperty, value); }
        }

        // DependencyProperty declarations

        public static readonly DependencyProperty SamplingFrequencyProperty
            = DependencyProperty.Register("SamplingFrequency",
                typeof(double), typeof(DigitalLineSeries),
              new PropertyMetadata(cdSamplingFreq, SamplingFrequencyChanged));

        public static readonly DependencyProperty FirstSampleTimeStampProperty
            = DependencyProperty.Register("FirstSampleTimeStamp",
                typeof(double), typeof(DigitalLineSeries),
              new PropertyMetadata(1.0, FirstSampleTimeStampChanged));

        public static readonly DependencyProperty DigitalLowProperty
            = DependencyProperty.Register("DigitalLow",
                typeof(double), typeof(DigitalLineSeries),
                  new PropertyMetadata(0.0, DigitalLowChanged));

        public static readonly DependencyProperty DigitalHighProperty
            = DependencyProperty.Register("DigitalHigh",
                typeof(double), typeof(DigitalLineSeries),
                  new PropertyMetadata(5.0, DigitalHighChanged));

        public static readonly DependencyProperty DigitsProperty
            = DependencyProperty.Register("Digits",
                typeof(uint[][]), typeof(DigitalLineSeries),
              new PropertyMetadata(null, DigitsChanged));

        /// <summary>
        /// No change callback is registered, because the value only mirrors the bit count.
        /// </summary>
        public static readonly DependencyProperty BitCountProperty
            = DependencyProperty.Register("BitCount",
                typeof(long), typeof(DigitalLineSeries),
              new PropertyMetadata(0L));

        /// <summary>
        /// The bool is stored in the series as the Clip or None value of m_eLimitYToSegment.
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty
            = DependencyProperty.Register("LimitYToStackSegment",
                typeof(bool),
                typeof(DigitalLineSeries),
              new PropertyMetadata(false, LimitYToStackSegmentChanged_enum));
        #endregion

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable needs a new blank instance of the same type for cloning, built with the
            // parameterless constructor.
            return new DigitalLineSeries();
        }
        
    }
}
