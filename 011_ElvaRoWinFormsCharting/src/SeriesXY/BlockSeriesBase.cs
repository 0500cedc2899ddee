/*
 * Keeps a series' data as a ring of blocks. lockedBlocks holds the blocks, naucj holds the point
 * offset at which each block starts, and nauaq, nauat, nauar and nauas give the capacity, the
 * block count, the head slot and the next write slot. AddBlock writes at the tail, grows the ring
 * when it is full and adds each block's length to the running total natwq. RemoveFromHead drops
 * whole blocks from the head, and RemoveAndShiftBlocks then rebases the offsets so the new head
 * starts at zero. SetLockedBlocks replaces the whole ring and rebuilds the offsets and counts;
 * adding and removing run under m_lockPointsChanged and throw while nauby is set.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using lcXY = ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Typed base class for block series.
    /// </summary>
    [Serializable]
    [Description("Typed base class for block series.")]
    public abstract class BlockSeriesBase<BLOCKDATATYPE> : BlockSeriesBase
    {
        // Hooks that the subclasses override; the base does nothing.
        internal virtual void UpdatePointCountBindableProperty() { }
        internal virtual void uwnwa(int count) { }
        internal virtual void CreateEmptyDataArray() { }
        internal virtual int GetBinIndex(double x) { return default; }
        internal virtual void mjlqe() { }
        internal virtual void CalculateTransform(double xMin, double xMax, bool reversed, out float offset, out float scale, bool unused) { offset = default; scale = default; }
        internal virtual int GetBlockDataLength(double[,] data) { return default; }
        internal virtual int CalculatePointsToDelete(double xValue) { return default; }
        internal virtual int uwnvz(double x) { return default; }
        internal virtual void UpdateStatXMax() { }
        internal virtual void UpdatePointCountProperty() { }
        internal virtual void CreateBlockStorage() { }
        internal virtual void RefreshRenderingData(double minimum, double maximum, int sweepPageIndex, int sweepPageCount, ref ElvaRo.RenderingDefinitions.ColorRD[] aColors, ref float[][] aaOffsetAndFactor, ref double[][,] aaResampledDoubleData, ref float[][][] aaaSeriesOrigDataFloatSampleBlocks, ref float[][][,] aaaSeriesOrigDataFloatPointBlocks, ref double[][][,] aaaSeriesOrigDataDoublePointBlocks, int availableWidth, bool xReversed, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties properties, bool isGdi, int seriesIndex) { }

        /// <summary>
        /// Not serialized, so the block ring exists only at run time and Construct rebuilds it
        /// empty.
        /// </summary>
        [NonSerialized]
        internal BLOCKDATATYPE[] lockedBlocks;
        // The largest X removed when RemoveFromHead emptied the series.
        [NonSerialized]
        internal double m_maxRemovedX;
        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Constructors and destructors
#pragma warning disable 1591
        public BlockSeriesBase() { }
        /// <summary>
        /// Both constructors leave the ring allocation to Construct, which the base chain runs.
        /// </summary>
        public BlockSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Draw data is freed only on an explicit dispose; the reference below is cleared
                // on both paths.
                FreeDrawData(true);
            }

            lockedBlocks = null;

            base.Dispose(disposing);
        }

        protected override void Construct()
        {
            base.Construct();

            // Both arrays start with ciSampleBlocksInitCount slots, and nauaq is taken from the
            // real array length, so capacity and storage agree from the start.
            lockedBlocks = new BLOCKDATATYPE[ciSampleBlocksInitCount];
            naucj = new int[ciSampleBlocksInitCount];
            nauaq = lockedBlocks.GetLength(0);
        }
        /////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Methods

        #region blocks grouping to super-blocks and back
        /// <summary>Sets lockedBlocks array.</summary>
        internal void SetLockedBlocks(BLOCKDATATYPE[] newLockedBlocks, bool disposeStatistics = false)
        {
            // Free previous block data.
            inhxt(disposeStatistics);

            // The new array replaces the ring wholesale; any wrap-around state of the old ring is
            // dropped.
            lockedBlocks = newLockedBlocks;

            // The offsets and counts must be rebuilt before nauas is set, because nauas is copied
            // from the freshly counted nauat.
            RefreshBlockIndices();
            // The next write goes to slot nauat, the count of non-null blocks just found, so
            // appends follow the supplied blocks only when those fill slots from 0 upward.
            nauas = nauat;
            // A null array gives capacity 0.
            nauaq = newLockedBlocks != null ? newLockedBlocks.GetLength(0) : 0;
        }

        private void RefreshBlockIndices()
        {

            // Totals restart from zero because every offset is recomputed from the first slot.
            natwq = 0;
            nauat = 0;

            if (lockedBlocks != null)
            {

                // naucj is reallocated only when its length differs from the block array, so it
                // always has one entry per slot.
                if (naucj == null || naucj.Length != lockedBlocks.GetLength(0))
                {
                    naucj = new int[lockedBlocks.GetLength(0)];
                }

                for (int i = 0; i < lockedBlocks.GetLength(0); i++)
                {
                    // A null slot is skipped and keeps its old naucj value. For example, blocks of
                    // 10, 20, null and 5 points give offsets 0, 10, unchanged and 30, with natwq
                    // 35 and nauat 3.
                    if (lockedBlocks[i] != null)
                    {
                        naucj[i] = natwq;
                        natwq += uwnvl(i);
                        nauat++;
                    }
                }
            }
        }
        #endregion

        #region SetCachedXRange
        internal void SetCachedXRange(ElvaRo.WinForms.Charting.Axes.AxisX x, double inclusion)
        {
        }
        #endregion

        // The length of one block, which each series overrides for its block type (the series override uwnvy(double[,]) / uwnvy(uint[]);
        // GetBlockLength(BLOCKDATATYPE), called at the two steps of AddBlock). A type no series handles still ends in GetPointCount's
        // "unknown block data type".
        internal virtual int uwnvy(BLOCKDATATYPE data) { return GetPointCount(data); }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual int GetPointCount(BLOCKDATATYPE block)
        {
            throw new NotImplementedException("Incorrect/Unknown block data type");
        }
        internal override void DisposeDataStatistics()
        {
            if (naucl != null)
            {
                naucl.Dispose();
                naucl = null;
            }
        }

        internal override void FreeDrawData(bool disposeStatistics = false)
        {
            base.FreeDrawData(disposeStatistics);

            nauck.Reset();
        }

        /// <summary>
        /// Refreshes nauck.XMax from the X of the last point, index GetPointCount() - 1, when uwnvk
        /// can read it.
        /// </summary>
        internal virtual void UpdateValueRectangles()
        {
            if (lockedBlocks != null)
            {
                PointDouble2D prevPt;
                // nauby is cleared during the uwnvk lookup and then restored to its earlier value,
                // so the read is not affected by the invalidation flag and the flag is unchanged
                // afterwards.
                bool bValueRectInvalidationNeeded = this.nauby;
                this.nauby = false;
                if (this.uwnvk((GetPointCount() - 1), out prevPt))
                {
                    nauck.XMax = prevPt.X;
                }
                this.nauby = bValueRectInvalidationNeeded;
            }
        }

        /// <summary>
        /// Subclasses with a nearest-index search override this; the base throws.
        /// </summary>
        internal virtual int TryNearestIndexSpecific(double valueX)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rebases the ring after whole blocks have been removed from the head, so that the block
        /// at ixRun2Block starts at offset 0.
        /// </summary>
        internal virtual void RemoveAndShiftBlocks(int ixRun2Block, int removedPtCount)
        {
            // Update cyclic indexes of all pointing indexes.
            int ixSrc = ixRun2Block;
            // The new head's start offset is subtracted from every live offset. For example,
            // offsets 100, 150 and 200 starting at the head become 0, 50 and 100.
            int ixDst = naucj[ixSrc];
            for (int i = 0; i < nauat; i++)
            {
                // The walk wraps at nauaq because live blocks form one cyclic run
                // starting at ixRun2Block.
                naucj[ixSrc++] -= ixDst;
                if (nauaq <= ixSrc)
                {
                    ixSrc = 0;
                }
            }
            // The remaining nauaq - nauat slots, which follow the live run in ring order, are
            // marked -1 as having no block.
            for (int i = nauat; i < nauaq; i++)
            {
                naucj[ixSrc++] = -1;
                if (nauaq <= ixSrc)
                {
                    ixSrc = 0;
                }
            }

            nauar = ixRun2Block;
            nauau = nauar;
            // The removed point count is taken off the running total, and nauck.PointCount follows
            // the new total.
            natwq -= removedPtCount;
            naucg = true;
            nauck.PointCount = natwq;
            // nauci is kept relative to the first point, and -1 marks a position that was removed.
            nauci -= removedPtCount;
            if (nauci < 0)
            {
                // Takes an invalid value.
                nauci = -1;
            }
            if (nauch)
            {
                // naubd and naube are shifted only while nauch is set.
                naubd -= removedPtCount;
                naube -= removedPtCount;
            }
            // nauba and naubb restart at the new head and its offset, which is 0 when any block
            // remains and -1 when the ring is empty.
            nauba = nauar;
            naubb = naucj[nauba];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal int AddBlock(BLOCKDATATYPE block, bool invalidate)
        {
            // Appends a block at the tail and returns the new point total, the unchanged total for
            // a null or empty block, or -1 when the write slot is occupied.
            if (m_bIsDisposed)
            {
                throw new ObjectDisposedException("BlockXYSeries", "Series has been diposed.");
            }
            // A null or zero-length block is ignored without taking the lock.
            if (block == null || uwnvy(block) == 0)
            {
                return natwq;
            }

            lock (this.m_lockPointsChanged)
            {
                if (this.nauby)
                {
                    throw new Exception("Adding blocks is prohibited when value rectangle is invalidated! Call RefreshGraph() first!" + " " + this.nauct);
                }
                // Paired inhwl calls with true and false bracket the change, and every return
                // after this call makes the matching false call.
                this.inhwl("BlockSeriesBase.AddBlock", true);
                // The count is raised first, so the ring grows when the new block would exceed
                // nauaq.
                nauat++;
                int ixDst = nauaq;
                bool resized = false;
                // Growth adds ciSampleBlocksInitCount slots. Blocks that had wrapped to slots 0 to
                // nauar-1 are moved after the old end, keeping the run contiguous in ring
                // order. For example, with capacity 4, head 2 and blocks in 2,3,0,1, the new
                // capacity is 8 and slots 0 and 1 move to 4 and 5.
                if (nauaq < nauat)
                {
                    // Grow the ring and move the wrapped head blocks after the old end.
                    resized = true;
                    nauaq += ciSampleBlocksInitCount;
                    Array.Resize<BLOCKDATATYPE>(ref lockedBlocks, nauaq);
                    Array.Resize<int>(ref naucj, nauaq);
                    // Only the wrapped part, slots 0 to nauar-1, is moved, and the move stops at
                    // the first empty slot.
                    for (int i = 0; i <= nauar - 1; i++)
                    {
                        if (nauaq <= ixDst)
                        {
                            ixDst = 0;
                        }
                        // A destination slot past the old end must be empty; finding a block there
                        // means the ring state is inconsistent.
                        if (lockedBlocks[ixDst] != null)
                        {
                            throw new Exception("Block buffer is in an inconsistent state.");
                        }
                        if (lockedBlocks[i] == null)
                        {
                            break;
                        }
                        lockedBlocks[ixDst] = lockedBlocks[i];
                        naucj[ixDst] = naucj[i];
                        ixDst++;
                        lockedBlocks[i] = default(BLOCKDATATYPE);
                        naucj[i] = -1;
                    }
                    // Indexes that pointed into the moved wrapped part are shifted by the old
                    // capacity, nauaq - ciSampleBlocksInitCount, and wrapped back into
                    // range.
                    if (nauas <= nauar)
                    {
                        nauas += nauaq - ciSampleBlocksInitCount;
                        if (nauaq <= nauas)
                        {
                            nauas %= nauaq;
                        }
                    }
                    if (nauba < nauar)
                    {
                        nauba += nauaq - ciSampleBlocksInitCount;
                        if (nauaq <= nauba)
                        {
                            nauba %= nauaq;
                        }
                    }
                    if (nauau < nauar && ciSampleBlocksInitCount <= nauaq - ciSampleBlocksInitCount)
                    {
                        nauau += nauaq - ciSampleBlocksInitCount;
                        if (nauaq <= nauau)
                        {
                            nauau %= nauaq;
                        }
                    }
                }
                // The write slot wraps to 0 after the last slot.
                if (nauas == nauaq)
                {
                    nauas = 0;
                }
                // An occupied write slot returns -1 without storing the block.
                if (lockedBlocks[nauas] != null)
                {
                    // Taking back the count keeps nauat equal to the number of stored blocks.
                    nauat--;
                    this.inhwl("BlockSeriesBase.AddBlock", false);
                    return -1;
                }
                lockedBlocks[nauas] = block;
                // The block's start offset is the point total before it is added, and the write
                // slot then moves forward.
                naucj[nauas++] = natwq;
                if (nauas == nauar && nauat < nauaq)
                {
                    Console.WriteLine($"{DateTime.Now} BlockSeriesBase.AddBlock: resized = {resized}, next block = {nauas}, first block = {nauar}, blocks with data = {nauat}, block capacity = {nauaq}");
                }
                // The total grows only after the offset is stored, so each block's offset is the
                // sum of the blocks before it.
                natwq += uwnvy(block);
                UpdateValueRectangles();
                naucn[0] = true;
                naucn[1] = true;
                nauco = true;
                // naucp records whether this add skipped invalidation, and it is set only when the
                // chart is valid and lmtgv is 0.
                if (ChartExtensions.IsValid(m_Chart, false) && m_Chart.lmtgv == 0)
                {
                    naucp = !invalidate;
                }
                this.inhwl("BlockSeriesBase.AddBlock", false);
                nauck.Reset();
            }
            if (invalidate)
            {
                // The change notification is sent after the lock is released.
                ExecPropertyChanged(this, this, 0u, "");
            }
            return natwq;
        }

        /// <summary>
        /// A debug check that occupied slots form at most one run in ring order.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugCheckBlockRuns()
        {
            bool inRun = lockedBlocks[0] != null;
            int runEdges = 0;
            // Edges between empty and occupied slots are counted from slot 1 on. A single run that
            // wraps or touches an end gives at most two edges, so more than two means the blocks
            // are split.
            for (int i = 1; i < nauaq; i++)
            {
                if (lockedBlocks[i] != null)
                {
                    if (!inRun)
                    {
                        runEdges++;
                        inRun = true;
                    }
                }
                else if (inRun)
                {
                    runEdges++;
                    inRun = false;
                }
            }
            if (2 < runEdges)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// A debug check that nauat matches the number of non-null slots.
        /// </summary>
        [Conditional("DEBUG")]
        private void DebugCheckBlockCount()
        {
            int count = 0;
            for (int i = 0; i < nauaq; i++)
            {
                if (lockedBlocks[i] != null)
                {
                    count++;
                }
            }
            if (count != nauat)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Removes whole blocks from the head until removeCount points are used up, then rebases
        /// the ring.
        /// </summary>
        internal void RemoveFromHead(double removeX, int removeCount, bool invalidate = true)
        {
            // Zero or negative counts do nothing, before the disposed check.
            if (removeCount < 1)
            {
                return;
            }
            if (m_bIsDisposed)
            {
                throw new ObjectDisposedException("BlockXYSeries", "Series has been diposed.");
            }

            lock (this.m_lockPointsChanged)
            {
                if (this.nauby)
                {
                    throw new Exception("Removing blocks is prohibited when value rectangle is invalidated! Call RefreshGraph() first!" + " " + this.nauct);
                }
                this.inhwl("BlockSeriesBase.RemoveFromHead", true);
                if (removeCount > 0)
                {
                    int ixRunBlock = nauar;
                    int iRemovePoints = 0;
                    int blockCount = nauat;
                    double pointX;
                    while (0 < removeCount)
                    {
                        // A null head slot means the ring is already empty. All counts are then
                        // reset, and removeX is kept as m_maxRemovedX.
                        if (this.lockedBlocks[ixRunBlock] != null)
                        {
                            // The walk stops at the first block larger than what remains, so fewer
                            // points than asked may be removed. For example, blocks of 100, 100
                            // and 50 points with removeCount 150 lose only the first block, 100
                            // points.
                            int blockPoints = uwnvl(ixRunBlock);
                            // Only whole blocks are removed.
                            if (blockPoints > removeCount)
                            {
                                break;
                            }
                            this.lockedBlocks[ixRunBlock] = default(BLOCKDATATYPE);
                            this.naucj[ixRunBlock] = -1;
                            this.nauat--;
                            iRemovePoints += blockPoints;
                            removeCount -= blockPoints;
                            ixRunBlock++;
                            if (ixRunBlock == nauaq)
                            {
                                ixRunBlock = 0;
                            }
                        }
                        else
                        {
                            this.nauat = 0;
                            ixRunBlock = 0;
                            this.nauas = 0;
                            iRemovePoints = this.natwq;
                            this.nauci = -1;
                            this.m_maxRemovedX = removeX;
                            break;
                        }

                        // The walk stops after a full lap back to the old head slot.
                        if (ixRunBlock == this.nauar)
                        {
                            // Removed all.
                            break;
                        }
                    }

                    // When no block was removed, the ring is left untouched and only the closing
                    // inhwl call is made.
                    if (blockCount == nauat)
                    {
                        this.inhwl("BlockSeriesBase.RemoveFromHead", false);
                        return;
                    }

                    RemoveAndShiftBlocks(ixRunBlock, iRemovePoints);
                    // A valid nauci is looked up again through mjlpl against the rebased offsets;
                    // if the lookup fails, nauci is set to -1.
                    if (0 <= nauci && !mjlpl(nauci, ref nauba, ref naubb, out pointX))
                    {
                        nauci = -1;
                    }
                }
                this.inhwl("BlockSeriesBase.RemoveFromHead", false);
            }
        }

        /// <summary>
        /// Returns the running total natwq that AddBlock and RemoveFromHead maintain; it throws
        /// after dispose.
        /// </summary>
        public int ActualPointCount()
        {
            if (m_bIsDisposed)
            {
                throw new ObjectDisposedException("BlockXYSeries", "Series has been diposed.");
            }
            return natwq;
        }
    }
}
