using System;
using ElvaRo.Common.InternalExtensions;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingEngine;
using RD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    #region BlockSeriesBase

    /// <summary>
    /// Typed base class for block series.
    /// </summary>
    [DescriptionAttribute("Typed base class for block series.")]
    [Serializable]
    public abstract class BlockSeriesBase<BLOCKDATATYPE> : BlockSeriesBase
    {

        /// <summary>
        /// Block array. Blocks are stored in a circular list form with "seam" that is shifted when needed.
        /// </summary>
        [NonSerialized]
        internal BLOCKDATATYPE[] m_blocks;

        #region Constructors

        /// <summary>
        /// Default constructor. Needed by presentation framework.
        /// </summary>
        public BlockSeriesBase()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Chart that owns this series.</param>
        /// <param name="axisX">Assigned horizontal axis.</param>
        /// <param name="axisY">Assigned vertical axis.</param>
        public BlockSeriesBase(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
        {
        }

        #endregion

        /// <summary>
        /// Destructor
        /// </summary>
        /// <param name="disposing">If false, called from finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Drawing data is freed only on an explicit dispose, not from the finalizer.
                FreeDrawData(true);
            }

            // The block array is dropped in both paths so that no data stays reachable.
            m_blocks = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Partial class constructor
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Initial blocks.
            m_blocks = new BLOCKDATATYPE[ciSampleBlocksInitCount];

            // Initial items.
            m_aSampleIndex = new int[ciSampleBlocksInitCount];

            // The cached length must follow the array, because the ring code wraps on this value
            // instead of the array's length.
            m_iBlockCapacity = m_blocks.GetLength(0);
        }

        /// <summary>
        /// Replaces the block array and recalculates point and block counts.
        /// The next block is written after the last counted block.
        /// </summary>
        /// <param name="blocks"></param>
        /// <param name="assign"></param>
        internal void SetBlockArray(BLOCKDATATYPE[] blocks, bool assign = false)
        {
            // Earlier block data is released before the array reference is replaced.
            ReleaseBlockData(assign);
            m_blocks = blocks;
            DoRecalculatePointCount();

            // The next block is written right after the counted blocks. This assumes the given
            // array is filled from slot 0 without gaps.
            m_iNextBlockAddIndex = m_iBlocksInUseCount;
            // A null array gives length 0.
            m_iBlockCapacity = (blocks != null) ? blocks.GetLength(0) : 0;
        }

        /// <summary>
        /// Performs visible point count recalculation.
        /// </summary>
        private void DoRecalculatePointCount()
        {
            // Counts are rebuilt from scratch. Empty slots are skipped, so offsets count only the
            // points in non-empty blocks, in array order.
            m_iActualPointCount = 0;
            m_iBlocksInUseCount = 0;
            if (m_blocks != null)
            {
                // The offset array must match the block array length so it can be indexed by the
                // same slot numbers.
                if (m_aSampleIndex == null || m_aSampleIndex.Length != m_blocks.GetLength(0))
                {
                    m_aSampleIndex = new int[m_blocks.GetLength(0)];
                }

                for (int iIndex = 0; iIndex < m_blocks.GetLength(0); iIndex++)
                {
                    if (m_blocks[iIndex] != null)
                    {
                        m_aSampleIndex[iIndex] = m_iActualPointCount;
                        m_iActualPointCount += GetBlockLength(iIndex);
                        m_iBlocksInUseCount++;
                    }
                }
            }
            UpdatePointCountBindableProperty();
        }

        /// <summary>
        /// Does nothing for block series.
        /// </summary>
        internal void UpdateMaxX(AxisX axisX, double maxX)
        {
            // No regular data update.
        }

        /// <summary>
        /// Gets the data point count of a block.
        /// Inlined.
        /// </summary>
        /// <param name="block">Block.</param>
        /// <returns>Number of data points in the block.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        internal virtual int GetBlockDataPointCount(BLOCKDATATYPE block)
        {
            // Each concrete series must override this. The add path calls it to skip empty blocks
            // and to advance the point count.
            throw new NotImplementedException("Virtual member [GetDataBlockPointCount] needs to be overridden in actual series class!");
        }

        /// <summary>
        /// Frees allocated resources used in drawing.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            if (m_ddLegendIconLine != null)
            {
                m_ddLegendIconLine.Dispose();
                m_ddLegendIconLine = null;
            }
        }

        /// <summary>
        /// Used by AllowCache(). Typically frees device dependent resources.
        /// </summary>
        /// <param name="assigned">True, if free to call is assigned.</param>
        internal override void FreeDrawData(bool assigned = false)
        {
            base.FreeDrawData(assigned);
            // The draw data is reset after the base class frees its part.
            m_stat.Reset();
        }

        /// <summary>
        /// Updates the X maximum of the draw data from the last block.
        /// </summary>
        internal virtual void OnXrangeUpdated()
        {
            if (m_blocks != null)
            {
                PointDouble2D pointTemp;
                bool bRenderingActive = m_bModifyingDataPoints;
                // The rendering flag is cleared while the last position is read and then restored
                // to its earlier value, so the caller's rendering state does not change.
                m_bModifyingDataPoints = false;
                if (TryGetPoint(GetPointCount() - 1, out pointTemp))
                {
                    m_stat.XMax = pointTemp.X;
                }
                m_bModifyingDataPoints = bRenderingActive;
            }
        }

        /// <summary>
        /// Finds the last block index based on X value.
        /// </summary>
        /// <param name="valueX"></param>
        /// <returns></returns>
        internal virtual int FindLastBlockIndex(double valueX)
        {
            throw new NotImplementedException();
        }

        // DigitalLineSeries and LiteLineSeries override these.
        internal virtual double GetBlockLastX(int blockIndex)
        {
            throw new NotImplementedException(jjkxj.mudtt(55172));
        }

        internal virtual int GetOldestBlockPointCount()
        {
            throw new NotImplementedException(jjkxj.mudtt(55189));
        }

        /// <summary>
        /// Updates internal states for RemoveMany. Called from RemoveMany.
        /// </summary>
        /// <param name="newStartBlock"></param>
        /// <param name="removedPointCount"></param>
        internal virtual void OnDataRemoved(int newStartBlock, int removedPointCount)
        {
            // Offsets are rebased so the new start block begins at 0. Example: offsets 0, 100, 250
            // with the first block removed become 0, 150 for the remaining blocks.
            int blockIndex = newStartBlock;
            int zeroIndexOffset = m_aSampleIndex[blockIndex];
            for (int i = 0; i < m_iBlocksInUseCount; i++)
            { // Minimum index will be zero. Cannot be less than zero.
                m_aSampleIndex[blockIndex++] -= zeroIndexOffset;
                if (m_iBlockCapacity <= blockIndex)
                { // Cycling positions.
                    blockIndex = 0;
                }
            }
            // Continuing around the ring from the last used block, every unused slot gets index
            // -1.
            for (int i = m_iBlocksInUseCount; i < m_iBlockCapacity; i++)
            { // Rest should be equal to -1.
                m_aSampleIndex[blockIndex++] = -1;
                if (m_iBlockCapacity <= blockIndex)
                { // Cycling positions.
                    blockIndex = 0;
                }
            }
            m_iStartBlockIndexForAllData = newStartBlock;
            // The last rendered block restarts at the new start block.
            m_iFirstNewBlockIndex = m_iStartBlockIndexForAllData;
            m_iActualPointCount -= removedPointCount;

            m_bRefreshAllDDFromBlocks = true;
            m_stat.PointCount = m_iActualPointCount;

            // The buffer offset moves back by the removed points. If it falls below zero, -1 marks
            // that there is no buffered position.
            m_iLinePreviousUpdateLastSampleIndex -= removedPointCount;

            if (m_iLinePreviousUpdateLastSampleIndex < 0)
            {
                m_iLinePreviousUpdateLastSampleIndex = -1;
            }

            // The X-range update markers are in point indexes, so they shift by the same amount
            // when a range update is pending.
            if (m_bRenderingDataPacked)
            {
                m_iLastXIndexOfLow -= removedPointCount;
                m_iLastXIndexOfHigh -= removedPointCount;
            }

            // Keep also other indexes synced...
            m_iStartBlockIndexForReader = m_iStartBlockIndexForAllData;
            // The X-stop tracking is reset to the new start block and its offset, which is 0 after
            // rebasing.
            m_iIndexToBlockStartForReader = m_aSampleIndex[m_iStartBlockIndexForReader];
        }

        /// <summary>
        /// Adds a new data block to the end of the series.
        /// </summary>
        /// <param name="block">New data block.</param>
        /// <param name="updateAxisRange">Set to true if Axis is updated based on the new data.</param>
        /// <returns>Point count after adding, or -1 if the target slot was occupied.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        internal int AddDataBlock(BLOCKDATATYPE block, bool updateAxisRange)
        {
            // Adding is not allowed when disposed.
            if (IsDisposed)
            {
                // Adding is refused after disposal rather than writing into released arrays.
                throw new ObjectDisposedException("BlockSeriesBase", "Tried to add new points after disposal.");
            }

            // Test for points count...
            if (block == null || GetBlockDataPointCount(block) == 0)
            {
                // Null or empty blocks are ignored, and the point count stays the same.
                return m_iActualPointCount;
            }
            lock (m_lockDataPoints)
            {
                // Changing data while rendering is active is refused, because it would change
                // counts that the renderer is reading.
                if (m_bModifyingDataPoints)
                {
                    throw new Exception("Adding of series point is not allowed with dynamic Y axis range during rendering. Called from [" + m_strUsingDataPointLastUpdate);
                }
                TraceSection("blockadd1", true);

                m_iBlocksInUseCount++;
                // The slot after the previous array end, where blocks moved out of the
                // wrapped-around front are placed if the array grows.
                int iBlockIndex = m_iBlockCapacity;
                bool extendArray = false;

                // BLOCKArray extension test.
                if (m_iBlockCapacity < m_iBlocksInUseCount)
                {   // Array resize, if block count exceeds the block array size.
                    // Growing by ciSampleBlocksInitCount slots at the end. The ring is then made
                    // contiguous again by moving the blocks stored before m_iStartBlock behind the
                    // old end. Example: with length 4, start 2 and all slots full, adding a block
                    // resizes to 8 and moves slots 0 and 1 to slots 4 and 5.
                    extendArray = true;
                    m_iBlockCapacity += ciSampleBlocksInitCount;
                    Array.Resize(ref m_blocks, m_iBlockCapacity);
                    Array.Resize(ref m_aSampleIndex, m_iBlockCapacity);

                    // Move the blocks before the start behind the previous end of the array.
                    for (int i = 0; i <= m_iStartBlockIndexForAllData - 1; i++)
                    {
                        if (m_iBlockCapacity <= iBlockIndex)
                        {
                            iBlockIndex = 0;
                        }
                        if (m_blocks[iBlockIndex] != null)
                        {
                            throw new Exception("1. BLOCK was NOT NULL while performing block array extension!");
                        }
                        if (m_blocks[i] == null)
                        {
                            break;
                        }
                        m_blocks[iBlockIndex] = m_blocks[i];
                        m_aSampleIndex[iBlockIndex] = m_aSampleIndex[i];
                        iBlockIndex++;
                        // Vacated slots are set back to empty with index -1, the same state
                        // OnDataRemoved gives unused slots.
                        m_blocks[i] = default(BLOCKDATATYPE);
                        m_aSampleIndex[i] = -1;
                    }

                    // Update other indexes...
                    if (m_iNextBlockAddIndex <= m_iStartBlockIndexForAllData)
                    {
                        m_iNextBlockAddIndex += m_iBlockCapacity - ciSampleBlocksInitCount;
                        if (m_iBlockCapacity <= m_iNextBlockAddIndex)
                        {
                            m_iNextBlockAddIndex %= m_iBlockCapacity;
                        }
                    }
                    // The X-stop block is kept in step with the moved blocks in the same way as
                    // the end block.
                    if (m_iStartBlockIndexForReader < m_iStartBlockIndexForAllData)
                    {
                        m_iStartBlockIndexForReader += m_iBlockCapacity - ciSampleBlocksInitCount;
                        if (m_iBlockCapacity <= m_iStartBlockIndexForReader)
                        {
                            m_iStartBlockIndexForReader %= m_iBlockCapacity;
                        }
                    }
                    if ((m_iFirstNewBlockIndex < m_iStartBlockIndexForAllData) && (ciSampleBlocksInitCount <= (m_iBlockCapacity - ciSampleBlocksInitCount)))
                    {
                        m_iFirstNewBlockIndex += m_iBlockCapacity - ciSampleBlocksInitCount;
                        if (m_iBlockCapacity <= m_iFirstNewBlockIndex)
                        {
                            m_iFirstNewBlockIndex %= m_iBlockCapacity;
                        }
                    }
                }
                // The end index wraps to slot 0 when it reaches the array length, which keeps the
                // storage circular.
                if (m_iNextBlockAddIndex == m_iBlockCapacity)
                {
                    m_iNextBlockAddIndex = 0;
                }

                // An occupied target slot means the ring is full at this position. The block is
                // not stored and -1 is returned.
                if (m_blocks[m_iNextBlockAddIndex] != null)
                {
                    // BLOCK is not NULL.
                    m_iBlocksInUseCount--;
                    TraceSection("blockadd1", false);
                    return -1;
                }
                m_blocks[m_iNextBlockAddIndex] = block;

                // Block beginning index.
                m_aSampleIndex[m_iNextBlockAddIndex++] = m_iActualPointCount;

                // Reaching the start again while free slots remain is only logged. No shifting is
                // done here.
                if (m_iNextBlockAddIndex == m_iStartBlockIndexForAllData && m_iBlocksInUseCount < m_iBlockCapacity)
                {
                    string currTime = DateTime.Now.ToString();
                    Console.WriteLine(currTime + ", round done, extendArray: " + extendArray.ToString() + ", curStartBlock: " + m_iNextBlockAddIndex.ToString() + ", curEndBlock: " + m_iStartBlockIndexForAllData.ToString() + ", m_BlockCount: " + m_iBlocksInUseCount.ToString() + ", blocksLength: " + m_iBlockCapacity.ToString() + ". Not shifting!");
                }

                // Recalculate PointCount.
                m_iActualPointCount += GetBlockDataPointCount(block);

                // Must run after m_iPointCount includes the new block, so the last block's final X
                // becomes the draw data maximum.
                OnXrangeUpdated();

                m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
                m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                m_bPointsAddedSinceCursorResolverFullUpdate = true;

                // A redraw request is flagged only when the chart's fit view setting is 0, and
                // only when the caller did not ask for an axis range update.
                if (m_chart.IsValidRef(false) && m_chart.m_iBeginEndUpdateCount == 0)
                {
                    m_bAddedPointsWithoutInvalidatingChart = !updateAxisRange;
                }
                UpdatePointCountBindableProperty();
                TraceSection("blockadd1", false);
                m_stat.Reset();
            }

            // The view notification is sent after the lock is released.
            if (updateAxisRange)
            {
                ChildPropertyChanged(this, this, 0u, "");
            }
            return m_iActualPointCount;
        }

        /// <summary>
        /// Detects unexpected removal of block data from array.
        /// </summary>
        [Conditional("DEBUG")]
        private void DetectUnexpectedBlockBreak()
        {
            // A valid ring has at most two changes between filled and empty slots: one run of
            // data, possibly wrapping once across the array end. More changes mean a gap inside
            // the data, which breaks in the debugger.
            bool isNext = m_blocks[0] != null;
            int breaks = 0;
            for (int i = 1; i < m_iBlockCapacity; i++)
            {
                if (m_blocks[i] != null)
                {
                    if (!isNext)
                    {
                        breaks++;
                        isNext = true;
                    }
                }
                else
                {
                    if (isNext)
                    {
                        breaks++;
                        isNext = false;
                    }
                }
            }
            if (2 < breaks)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Detects unexpected mismatch of counter and array contents.
        /// </summary>
        [Conditional("DEBUG")]
        private void DetectUnexpectedNumberOfBlocks()
        {
            // The number of non-empty slots must equal m_iBlockCount. A mismatch breaks in the
            // debugger.
            int count = 0;
            for (int i = 0; i < m_iBlockCapacity; i++)
            {
                if (m_blocks[i] != null)
                {
                    count++;
                }
            }
            if (count != m_iBlocksInUseCount)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Function to remove a number of points from the start of the series.
        /// </summary>
        /// <param name="x">X-value used when shifting RectScroll axes</param>
        /// <param name="noOfPoints"></param>
        /// <param name="removingSeries"></param>
        internal void RemoveMany(double x, int noOfPoints, bool removingSeries = true)
        {
            // Zero or a negative count removes nothing.
            if (noOfPoints < 1)
            {
                return;
            }

            if (IsDisposed)
            {
                throw new ObjectDisposedException("BlockSeriesBase", "Tried to remove points after removal.");
            }
            lock (m_lockDataPoints)
            {
                if (m_bModifyingDataPoints)
                {
                    throw new Exception("Removing of data points is not allowed with dynamic Y axis range during rendering. Called from [" + m_strUsingDataPointLastUpdate);
                }

                // BEGIN to remove points...
                TraceSection("RemoveMany", true);
                if (0 < noOfPoints)
                {
                    int block = m_iStartBlockIndexForAllData;
                    int removedPointCount = 0;
                    int blockCount = m_iBlocksInUseCount;
                    double dataStopX;
                    // Only whole blocks are removed. A block larger than the remaining count stops
                    // the loop and stays intact. Example: removing 150 points from blocks of 100
                    // and 100 removes only the first block.
                    while (0 < noOfPoints)
                    {
                        if (m_blocks[block] != null)
                        {
                            // Get count of the block.
                            int blockPointCount = GetBlockLength(block);
                            if (noOfPoints < blockPointCount)
                            {
                                break;
                            }
                            else
                            {
                                m_blocks[block] = default(BLOCKDATATYPE);
                                m_aSampleIndex[block] = -1;

                                // One block less to count with.
                                m_iBlocksInUseCount--;
                                removedPointCount += blockPointCount;
                                noOfPoints -= blockPointCount;

                                // Try next block
                                block++;
                                if (block == m_iBlockCapacity)
                                {
                                    block = 0;
                                }
                            }
                        }
                        else
                        {
                            // No more data: reset to empty.
                            m_iBlocksInUseCount = 0;
                            block = 0;
                            m_iNextBlockAddIndex = 0;
                            removedPointCount = m_iActualPointCount;
                            m_iLinePreviousUpdateLastSampleIndex = -1;
                            m_dColumnPackingXMin = x;
                            break;
                        }
                        // Coming back to the start block means one full circle is done, so the
                        // loop stops.
                        if (block == m_iStartBlockIndexForAllData)
                        {
                            break;
                        }
                    }
                    // If the block count did not change, nothing was removed and no indexes are
                    // touched.
                    if (blockCount == m_iBlocksInUseCount)
                    {
                        TraceSection("RemoveMany", false);
                        return;
                    }

                    OnDataRemoved(block, removedPointCount);

                    // Update last data x-stop position.
                    if (0 <= m_iLinePreviousUpdateLastSampleIndex && !FindPointBlock(m_iLinePreviousUpdateLastSampleIndex, ref m_iStartBlockIndexForReader, ref m_iIndexToBlockStartForReader, out dataStopX))
                    {
                        m_iLinePreviousUpdateLastSampleIndex = -1;
                    }
                }
                TraceSection("RemoveMany", false);
            }

        }

        /// <summary>
        /// Gets PointCount of non-null blocks.
        /// </summary>
        /// <returns>Number of points in all blocks.</returns>
        public int ActualPointCount()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("BlockSeriesBase", "Tried to access disposed object BlockSeriesBase.");
            }
            return m_iActualPointCount;
        }
    }

    #endregion

    /// <summary>
    /// Constant line is a horizontal line attached to a Y-axis value.
    /// </summary>
    [DescriptionAttribute("Constant line is a horizontal line attached to a Y-axis value.")]
    [Serializable]
    public class ConstantLine : SeriesBaseXY
    {
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLine;
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconLine;
        internal bool m_bFirstRender = true;
        internal RD.RectangleRD m_rectDraw;
        internal float m_fLastRenderRectEndX;

        #region Appearances.

        /// <summary>
        /// Title of series.
        /// </summary>
        internal SeriesTitle m_title;

        /// <summary>
        /// LineStyle.
        /// </summary>
        internal LineStyle m_lineStyle;

        #endregion

        #region Series creation.

        /// <summary>
        /// ConstantLine Y-axis value.
        /// </summary>
        internal double m_dValue;

        /// <summary>
        /// ConstantLine state of draw, behind or on front of LineStyle.
        /// </summary>
        internal bool m_bIsBehind;

        /// <summary>
        /// User settable Flag to enable/disable user moving the Constant line.
        /// </summary>
        internal bool m_bMouseMove = true;

        #endregion

        #region Internal states.

        /// <summary>
        /// Title device resources.
        /// </summary>
        [NonSerialized]
        internal DrawData m_pTitle;

        /// <summary>
        /// Shadow of Title device resources.
        /// </summary>
        [NonSerialized]
        internal DrawData m_pTitleShadow;

        /// <summary>
        /// Precalced rect of the actual line position in device independent coordinates. Y position will be updated.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD m_rect;

        /// <summary>
        /// Precalced half coordinate in device independent coordinates.
        /// </summary>
        [NonSerialized]
        internal float m_yHalf;

        /// <summary>
        /// Need to update position.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateDIP = true;

        #endregion

        /// <summary>
        /// Offset between mouse Y position and constant line mouse position on start of drag.
        /// </summary>
        [NonSerialized]
        private int m_iOffset = 0;

        #region Event types

        /// <summary>
        /// The delegate to use for handlers that receive the ValueChanged event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        [DescriptionAttribute("The delegate to use for handlers that receive the ValueChanged event.")]
        public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);

        /// <summary>
        /// Value has been changed.
        /// </summary>
        [DescriptionAttribute("Value has been changed.")]
        [field: NonSerialized]
        public event ValueChangedEventHandler ValueChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConstantLine()
        {
            Construct();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Chart that owns this series.</param>
        /// <param name="axisX">Assigned horizontal axis.</param>
        /// <param name="axisY">Assigned vertical axis.</param>
        public ConstantLine(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY) : base((IChartNode)owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            SetSubNodeOwners(owner);

            Construct();
        }

        #endregion

        /// <summary>
        /// Partial class constructor
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            CreateDefaultLineStyle();
            CreateDefaultTitle();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        /// <param name="disposing">If false, called from finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned title bitmaps, style and title are disposed only on an explicit dispose.
            // References are cleared in both paths.
            if (disposing)
            {
                // free managed resources

                DrawData.Dispose(m_pTitle);
                DrawData.Dispose(m_pTitleShadow);

                m_lineStyle?.Dispose();
                m_title?.Dispose();
            }

            m_pTitle = null;
            m_pTitleShadow = null;
            m_lineStyle = null;
            m_title = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates default line style for the object.
        /// </summary>
        private void CreateDefaultLineStyle()
        {
            if (m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = new LineStyle((IChartNode)this);
            // SetCurrentValue keeps the dependency property in step without replacing a local
            // value set by the user.
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        /// <summary>
        /// Create default title for the object.
        /// </summary>
        private void CreateDefaultTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle(this, FontUsage.SeriesTitle);
            // The default title has no shadow, is aligned right and top, and is black. The
            // matching dependency properties are then set so they show the same state.
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_enumHorizAlign = AlignmentHorizontal.Right;
            m_title.m_enumVertAlign = AlignmentVertical.Top;
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, RD.ColorRD.Black, ref m_title.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.SetCurrentValue(SeriesTitle.HorizontalAlignProperty, m_title.m_enumHorizAlign);
            m_title.SetCurrentValue(SeriesTitle.VerticalAlignProperty, m_title.m_enumVertAlign);
            m_title.SetCurrentValue(TitleBase.ColorProperty, ChartTools.CalcColor(m_title.m_color));
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Gets legend text and whether the series is shown in the legend.
        /// </summary>
        /// <returns></returns>
        internal override bool IsTitleShownInLegendBox(out string text)
        {
            text = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Gets primary color used in legend.
        /// </summary>
        /// <returns>ColorRD</returns>
        internal override RD.ColorRD GetTitleTextColor()
        {
            return m_title.m_color;
        }

        /// <summary>
        /// Gets series title used in legend.
        /// </summary>
        /// <returns>Series title.</returns>
        internal override SeriesTitle GetTitle()
        {
            return m_title;
        }

        /// <summary>
        /// Called when binary deserialization happens.
        /// </summary>
        /// <param name="context">StreamingContext</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_bUpdateDIP = true;
            // The render color is derived again from the UI color after deserialization, and the
            // position is marked for recalculation.
            m_title.m_color = ChartTools.CalcColor(m_title.m_colorUI);
        }

        /// <summary>
        /// Attaches the series to a chart.
        /// </summary>
        /// <param name="owner">To which the series is attached to.</param>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool bChanged = base.SetSubNodeOwners(owner);

            if (m_lineStyle == null)
            {
                CreateDefaultLineStyle();
            }
            else
            {
                bChanged |= m_lineStyle.SetSubNodeOwners(this);
            }

            if (m_title == null)
            {
                CreateDefaultTitle();
            }
            else
            {
                bChanged |= m_title.SetSubNodeOwners(this);
            }

            if (m_chart.IsValidRef(false))
            { // Attach to a chart.
                // Axes not set directly are looked up by their stored index once a valid chart is
                // available. A missing axis list leaves the axis null.
                if (m_axisX == null && m_iAssignXAxisIndex >= 0)
                {
                    m_axisX = (m_chart.m_viewXY.m_listXAxes != null) ? m_chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex] : null;
                }
                if (m_axisY == null && m_iAssignYAxisIndex >= 0)
                {
                    m_axisY = (m_chart.m_viewXY.m_listYAxes != null) ? m_chart.m_viewXY.m_listYAxes[m_iAssignYAxisIndex] : null;
                }
            }
            return bChanged;
        }

        #region Title.

        /// <summary>
        /// Sets a new series title.
        /// </summary>
        /// <param name="title">New title.</param>
        private void SetTitle(SeriesTitle title)
        {
            // The old title is disposed only when it is being replaced by another object. Passing
            // null installs a default title instead of leaving none.
            if (m_title != null && m_title != title)
            {
                m_title.Dispose();
            }
            m_title = title;
            if (m_title != null)
            {
                m_title.SetSubNodeOwners(this);
            }
            else
            {
                CreateDefaultTitle();
            }
        }

        #endregion
        #region Line style.

        /// <summary>
        /// Sets a new line style.
        /// </summary>
        /// <param name="style">LineStyle.</param>
        private void SetLineStyle(LineStyle style)
        {
            // The same ownership rule as for the title: a replaced style is disposed, and null
            // falls back to a default style.
            if (m_lineStyle != null && m_lineStyle != style)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = style;
            if (m_lineStyle != null)
            {
                m_lineStyle.SetSubNodeOwners(this);
            }
            else
            {
                CreateDefaultLineStyle();
            }
        }

        #endregion

        #region Value.

        /// <summary>
        /// Sets Constant line Y-axis values.
        /// </summary>
        /// <param name="value"></param>
        private void SetValue(double value)
        {
            bool bNotify = false;
            // Notification and view update happen only when the value actually changes. The field
            // is still assigned in either case.
            if (m_dValue != value)
            {
                bNotify = true;
            }
            m_dValue = value;

            if (bNotify)
            {
                // View update code 32 is sent for a value change. Bit 32768 is added when a
                // handler sets CancelRendering.
                uint code = 32u;
                bool cancelRendering = false;
                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot cause a null call.
                ValueChangedEventHandler handler = ValueChanged;
                if (handler != null)
                {
                    ValueChangedEventArgs e = new ValueChangedEventArgs() { NewValue = m_dValue, ConstantLine = this, CancelRendering = cancelRendering };
                    handler(this, e);
                    cancelRendering = e.CancelRendering;
                }
                if (cancelRendering)
                {
                    code |= 32768u;
                }
                InvalidateChart(code, null);
            }
        }
        #endregion

        /// <summary>
        /// Free cache that uses device resources.
        /// </summary>
        public override void Clear()
        {
        }

        /// <summary>
        /// Free GPU resources.
        /// </summary>
        /// <param name="assigned"></param>
        internal override void FreeDrawData(bool assigned = false)
        {
            m_title?.FreeDrawData();

            DrawData.DisposeAndNull(ref m_pTitle);

            // Clearing the half coordinate and setting the update flag forces the line position to
            // be recalculated at the next draw.
            m_yHalf = 0;
            m_bUpdateDIP = true;
            base.FreeDrawData(assigned);
        }

        /// <summary>
        /// Used by AllowCache. Typically frees device dependent resources.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            DrawData.DisposeAndNull(ref m_pTitleShadow);
            base.FreeLegendBoxIconData();
        }

        /// <summary>
        /// Checks whether the position (in DIP) is inside the line rectangle.
        /// </summary>
        /// <param name="x">In DIP.</param>
        /// <param name="y">In DIP.</param>
        /// <returns>Boolean</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                // Pixel coordinates are converted to DIP first, because m_rect is kept in DIP.
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }
            return m_rect.Contains(x, y);
        }

        /// <summary>
        /// Set the starting drag point on mouse down event.
        /// </summary>
        protected override void SetItemDragStartPosition()
        {
            base.SetItemDragStartPosition();
            // Stores how far the line was from the grab point, so the line keeps that offset while
            // dragging instead of jumping to the cursor.
            m_iOffset = (int)(m_rect.Y - m_iMouseDownY);
        }

        /// <summary>
        /// Handles an interactive device event.
        /// </summary>
        /// <param name="e">UserInteractiveDeviceEventArgs data</param>
        /// <param name="enumEvent">Interaction event type.</param>
        /// <param name="enumUpDown">Interaction event index info.</param>
        /// <param name="forcedEventProcessing">True: Constant line is dragged, so it requests mouse events forced from chart.</param>
        /// <param name="showCursorIdle"></param>
        /// <param name="ignoreThisZOrder"></param>
        /// <returns>True: If event was handled.</returns>
        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType enumEvent, global::ElvaRo.Common.InternalEnums.PositionOverStatus enumUpDown, bool forcedEventProcessing, bool showCursorIdle, bool ignoreThisZOrder)
        {
            // Hidden lines, or lines with interaction turned off, never handle mouse events.
            if (!m_bVisible || !m_bUserInteraction)
            {
                return false;
            }
            // The base handler is always called with forced processing enabled, whatever this call
            // received.
            bool bHandled = base.InteractiveDeviceStateChanged(e, enumEvent, enumUpDown, true, showCursorIdle, ignoreThisZOrder);
            // Check if interesting...
            if (m_interactionState == UserInteractiveObject.InteractionState.Idle && m_enumPrevState == UserInteractiveObject.InteractionState.Idle)
            {
                // Not interested.
                return false;
            }

            // Mouse is being dragged when intention to drag was noticed?
            if (m_bMouseMove && m_interactionState == UserInteractiveObject.InteractionState.Selecting)
            {
                // A drag starts only after the mouse moves more than 5 units from the press point,
                // measured as the sum of the X and Y distances. Smaller moves stay as selection.
                if (enumEvent == UserInteractiveDeviceEventType.Moved && (Math.Abs(m_iMouseDownX - m_iMouseX) + Math.Abs(m_iMouseDownY - m_iMouseY) > 5))
                {   // Drag it up !!!
                    m_interactionState = UserInteractiveObject.InteractionState.Drag;
                    SetItemDragStartPosition();
                    bHandled = true;
                }
            }
            if (m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                bHandled = true;
                if (m_axisY != null)
                {
                    double dValue = 0;
                    float lineThickness = 0;
                    if (m_lineStyle != null)
                    {
                        lineThickness = (float)(m_lineStyle.m_dWidth / 2.0);
                    }

                    // The mouse Y plus the grab offset, half the line width and one more unit is
                    // converted to an axis value. Example: width 4, mouse 200, offset -3 gives
                    // position 200.
                    if (m_axisY.CoordToValueInternal(m_iMouseY + m_iOffset + lineThickness + 1, out dValue))
                    {
                        Value = dValue;
                    }
                }

                if (enumEvent == UserInteractiveDeviceEventType.ButtonUp)
                {
                    // The cursor is reset only when events are not being forced from the chart.
                    if (!forcedEventProcessing)
                    {
                        SetChartCursor(MouseCursors.Default);
                    }
                    m_interactionState = UserInteractiveObject.InteractionState.IdleOver;
                    bHandled = true;
                }
                else if (m_enumPrevState != UserInteractiveObject.InteractionState.Idle && enumEvent == UserInteractiveDeviceEventType.ButtonUp)
                {
                    m_interactionState = UserInteractiveObject.InteractionState.Release;
                    bHandled = true;
                }
            }

            if (!forcedEventProcessing)
            {
                SetProperCursor();
            }

            return bHandled;
        }

        /// <summary>
        /// Sets proper cursor for user interaction visualization.
        /// </summary>
        public override void SetProperCursor()
        {
            System.Windows.Input.Cursor newcursor = MouseCursors.Default;
            // The split cursor is shown in any interaction state, but only when moving by the user
            // is allowed.
            if (m_bUserInteraction && m_bMouseMove && m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                newcursor = MouseCursors.HSplit;
            }
            else
            {
                newcursor = MouseCursors.Default;
            }

            if (m_chart.IsValidRef(false) && m_chart.m_viewXY != null)
            {
                m_chart.m_viewXY.SetChartCursor(newcursor);    // Sets cursor of chart window.                
            }
        }


        #region DependencyProperties

        /// <summary>
        /// Dependency property for ConstantLine title. 
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(SeriesTitle), typeof(ConstantLine), new PropertyMetadata(null, Title_Changed));

        /// <summary>
        /// Called when title value has changed.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="args"></param>
        internal static void Title_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            SeriesTitle value = (SeriesTitle)args.NewValue;
            // This guard stops re-entry. CreateDefaultTitle sets TitleProperty itself, and that
            // calls back here with the title that is already stored.
            if (series.m_title == value)
            {
                return;
            }
            series.SetTitle(value);
            series.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Gets or sets series title. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle Title
        {
            get
            {
                return (SeriesTitle)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }


        /// <summary>
        /// Dependency property for LineStyle. 
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
            DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(ConstantLine), new PropertyMetadata(null, LineStyle_Changed));

        /// <summary>
        /// Called when line style has changed. 
        /// </summary>
        /// <param name="element"></param>
        /// <param name="args"></param>
        internal static void LineStyle_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            LineStyle value = (LineStyle)args.NewValue;
            if (series.m_lineStyle == value)
            {
                return;
            }
            series.SetLineStyle(value);
            series.InvalidateChart(64u, null);
        }

        /// <summary>
        /// Gets or sets line style. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get
            {
                return (LineStyle)GetValue(LineStyleProperty);
            }
            set
            {
                SetValue(LineStyleProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Value
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ConstantLine), new PropertyMetadata(0.0, Value_Changed));

        /// <summary>
        /// Called when value has changed.
        /// </summary>
        /// <param name="element">Object on which the value was changed.</param>
        /// <param name="args">The event data.</param>
        internal static void Value_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            double newValue = (double)args.NewValue;
            // Returning early when the value is equal avoids a second notification when the value
            // already came from SetValue.
            if (series.m_dValue == newValue)
            {
                return;
            }
            series.SetValue(newValue);
        }

        /// <summary>
        /// Gets or sets constant line value. This is a dependency property.
        /// </summary>
        [DefaultValue(0.0)]
        [DescriptionAttribute("Gets or sets constant line value. This is a dependency property.")]
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for Behind
        /// </summary>
        public static readonly DependencyProperty BehindProperty =
            DependencyProperty.Register("Behind", typeof(bool), typeof(ConstantLine), new PropertyMetadata(false, Behind_Changed));

        /// <summary>
        /// Called when draw value is changed.
        /// </summary>
        /// <param name="element">Object on which the value was changed.</param>
        /// <param name="args">Event data.</param>
        internal static void Behind_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            bool newValue = (bool)args.NewValue;
            if (series.m_bIsBehind == newValue)
            {
                return;
            }
            series.m_bIsBehind = newValue;
            // View code 64 is sent for drawing order changes, the same code used for line style
            // changes.
            series.InvalidateChart(64u, null);
        }

        /// <summary>
        /// Gets or sets is the constant line behind lineseries or on front of it. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionAttribute("Gets or sets is the constant line behind lineseries or on front of it. This is a dependency property.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for AllowMoveByUser. 
        /// </summary>
        public static readonly DependencyProperty AllowMoveByUserProperty =
            DependencyProperty.Register("AllowMoveByUser", typeof(bool), typeof(ConstantLine), new PropertyMetadata(true, AllowMoveByUser_Changed));

        /// <summary>
        /// AllowMoveByUser value has changed.
        /// </summary>
        /// <param name="element">Object on which the value was changed.</param>
        /// <param name="args">The event data.</param>
        internal static void AllowMoveByUser_Changed(DependencyObject element, DependencyPropertyChangedEventArgs args)
        {
            ConstantLine series = (ConstantLine)element;
            bool value = (bool)args.NewValue;
            // No view update is sent here. The setting only affects later drag handling and the
            // cursor.
            series.m_bMouseMove = value;
        }

        /// <summary>
        /// Gets or sets if allows user to move the band. This is a dependency property.
        /// </summary>
        [DefaultValue(false)]
        [DescriptionAttribute("Gets or sets if allows user to move the band. This is a dependency property.")]
        public bool AllowMoveByUser
        {
            get
            {
                return (bool)GetValue(AllowMoveByUserProperty);
            }
            set
            {
                SetValue(AllowMoveByUserProperty, value);
            }
        }

        /// <summary>
        /// Creates new instance of ConstantLine.
        /// </summary>
        /// <returns>ConstantLine</returns>
        protected override Freezable CreateInstanceCore()
        {
            return new ConstantLine();
        }
        #endregion
    }
}
