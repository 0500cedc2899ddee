using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    /// <summary>
    /// Typed base class for block series.
    /// </summary>
    [Serializable]
    [Description("Typed base class for block series.")]
    public abstract class BlockSeriesBase<BLOCKDATATYPE> : BlockSeriesBase
    {
        #region Fields (2).

        [NonSerialized] internal BLOCKDATATYPE[] m_aaSamples = null; // each element is a variable-length input array with next x-index not set; = array of data arrays

        #endregion Fields.


        #region Constructors (3).

        /// <summary>
        /// Initializes new instance without binding.
        /// </summary>
        public BlockSeriesBase()
        {
        }

        /// <summary>
        /// Initializes new instance
        /// </summary>
        /// <param name="owner">The <see cref="ViewXY"/>' to which the series belongs.</param>
        /// <param name="axisX">The horizontal axis.</param>
        /// <param name="axisY">The vertical axis.</param>
        public BlockSeriesBase(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner, axisX, axisY)
        {
        }

        #endregion Constructors.


        #region Protected methods (3).

        /// <summary>
        /// Remove data which has been added to the samples series.
        /// Memory is not freed unless SampleDataSeries is disposed.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            UpdatePointCountBindableProperty();
        }

        /// <summary>Releases the unmanaged resources used by the
        /// <see cref="ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries"/> and optionally releases the managed resources.</summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged
        /// resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Draw data is freed only on an explicit dispose; the sample reference is dropped in
            // both cases.
            if (disposing)
            {
                FreeDrawData(true);
            }

            m_aaSamples = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Constructs the series.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            // Both arrays start at ciSampleBlocksInitCount slots and must always keep the same
            // length, because slot i in one describes slot i in the other.
            m_aaSamples = new BLOCKDATATYPE[ciSampleBlocksInitCount];
            m_aSampleIndex = new int[ciSampleBlocksInitCount];
            m_iBlockCapacity = m_aaSamples.GetLength(0);
        }

        #endregion Protected methods.


        #region Internal methods (7).

        /// <summary>
        /// Directly assign new sample array to this series. All old contents of this series are deleted.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="clearSamplesArray"></param>
        internal void SetSeriesData(BLOCKDATATYPE[] value, bool clearSamplesArray = false)
        {
            ClearInt(clearSamplesArray);

            m_aaSamples = value;

            UpdateActualPointAndBlockInUseCount();

            // The next add position assumes the given blocks are packed from slot 0 with no gaps.
            rbncr = rbncs; // Next block after end of data.
            // A null array leaves zero capacity.
            m_iBlockCapacity = value != null ? value.GetLength(0) : 0;
        }


        /// <summary>
        /// Use this function only after constructing the series if you build the series from scratch.
        /// </summary>
        private void UpdateActualPointAndBlockInUseCount()
        {
            m_iPointCount = 0;
            rbncs = 0;

            if (m_aaSamples != null)
            {
                // The index array is reallocated whenever its length differs from the sample
                // array's.
                if(m_aSampleIndex == null || m_aSampleIndex.Length != m_aaSamples.GetLength(0))     
                {
                    m_aSampleIndex = new int[m_aaSamples.GetLength(0)];
                }
                for (int i = 0; i < m_aaSamples.GetLength(0); i++)
                {
                    // Null slots are skipped, so blocks in use need not be adjacent for this
                    // count.
                    if (m_aaSamples[i] != null)
                    {
                        m_aSampleIndex[i] = m_iPointCount;
                        m_iPointCount += GetPointCountInBlock(i);
                        rbncs++;
                    }
                }
            }

            UpdatePointCountBindableProperty();
        }

        /// <summary> 
        /// Frees SampleDataBlockSeries drawing data pertaining to x-axis coordinates before xValue. 
        /// </summary>
        /// <param name="xAxis">Axis on which xValue resides.</param>
        /// <param name="xValue">Value on x-axis resepective to which graph drawings will be freed.</param>		
        internal void FreeDrawDataBeforeX(AxisX xAxis, double xValue)
        {
            return;
        }

        /// <summary>
        /// Do not use this method, it would not work properly.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal virtual int GetBlockLength(BLOCKDATATYPE data)
        {
            throw new NotSupportedException("Not implemented.");
        }

        internal override void FreeLegendBoxIconData()
        {
            if (rbnek != null)
            {
                rbnek.Dispose();
                rbnek = null;
            }
        }

        /// <summary>
        /// Free draw data. This method is thread safe. 
        /// </summary>
        /// <param name="engineChanged">If the free was called when the rendering engine changed.</param>
        internal override void FreeDrawData(bool engineChanged = false)
        {
            base.FreeDrawData(engineChanged);

            // Statistics are reset together with the draw data.
            m_stat.Reset();
        }

        internal virtual void UpdateStatXMax()
        {
            if (m_aaSamples != null)
            {
                PointDouble2D lastPoint;
                // The modifying flag is cleared only for this read and then restored. This lets
                // the method run from AddBlockData, which has set the flag.
                bool tempModifyLock = rbndx;
                rbndx = false;

                if (GetPointAtIndex(GetPointCount() - 1, out lastPoint))
                {
                    m_stat.XMax = lastPoint.m_X;
                }

                rbndx = tempModifyLock;
            }
        }

        internal virtual int CalculatePointsToDelete(double xValue)
        {
            throw new NotSupportedException();
        }

        // The oldest-block hooks of DigitalLineSeries (GetBlockLastX, GetOldestBlockPointCount, ReindexAfterDrop).
        internal virtual double rbrlo(int blockIndex)
        {
            throw new NotSupportedException();
        }

        internal virtual int rbrlp()
        {
            throw new NotSupportedException();
        }

        internal virtual void rbrlu(int removedCount)
        {
            UpdatePropertiesAfterDeletingBeforeX(m_iStartBlockIndexForAllData, removedCount);
        }

        internal virtual void UpdatePropertiesAfterDeletingBeforeX(int newAllDataStartBlock, int reducedSampleCount)
        {
            int temp = newAllDataStartBlock;

            // Indices are rebased so the new start block begins at point 0. Blocks that started at
            // 300 and 350 become 0 and 50.
            int iIndexOffset = m_aSampleIndex[temp];

            // The walk starts at the new start block and wraps at capacity, covering exactly the
            // blocks still in use.
            for (int i = 0; i < rbncs; i++)
            {
                m_aSampleIndex[temp++] -= iIndexOffset;
                if (m_iBlockCapacity <= temp)
                {
                    temp = 0;
                }
            }

            // The remaining slots, continuing around the ring, are marked -1 as unused.
            for (int i = rbncs; i < m_iBlockCapacity; i++)
            {
                m_aSampleIndex[temp++] = -1;
                if (m_iBlockCapacity <= temp)
                {
                    temp = 0;
                }
            }

            m_iStartBlockIndexForAllData = newAllDataStartBlock;
            rbnct = m_iStartBlockIndexForAllData;
            m_iPointCount -= reducedSampleCount;

            rbnef = true;

            m_stat.PointCount = m_iPointCount;
            // Indices held as absolute point positions are shifted by the number of removed
            // points; a result below zero is clamped to -1.
            rbneh -= reducedSampleCount;

            if (rbneh < 0)
            {
                rbneh = -1; // To make sure.
            }

            if (rbneg)
            {
                rbndc -= reducedSampleCount;
                rbndd -= reducedSampleCount;
            }

            // The reader restarts at the first remaining block, using that block's rebased start
            // index.
            m_iStartBlockIndexForReader = m_iStartBlockIndexForAllData;
            m_iIndexToBlockStartForReader = m_aSampleIndex[m_iStartBlockIndexForReader];
        }

        /// <summary>
        /// Adds the given input data to SampleDataBlockSeries and returns actual data point count handled by object.
        /// </summary>
        /// <param name="samples">Input sample array.</param>
        /// <returns>Actual point count.</returns>
        ///<effects>
        /// Adds input data to SampleDataBlockSeries that can be viewed with Views.   
        /// </effects>  
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal int AddBlockData(BLOCKDATATYPE samples, bool invalidateChart)
        {
            if (IsDisposed)
                throw new ObjectDisposedException("SampleDataBlockSeries", @"Calling AddBlockData() on disposed item.");

            if (samples != null)
            {
                // An empty block returns the current count without taking the lock or changing any
                // state.
                if (GetBlockLength(samples) == 0)
                {
                    return m_iPointCount;
                }
                else
                {
                    lock (m_lockPointsChanged)
                    {
                        // Adding is refused while another data-point modification holds the flag;
                        // the message names the last caller.
                        if (rbndx)
                            throw new Exception("Adding data during data point modifying is forbidden for BlockSeries. Last called at: " + rbnes);

                        ModifyingDataPoints("AddBlockData", true);

                        rbncs++;

                        // Let's make sure we can save data with possibly new last index of sample.
                        int index = m_iBlockCapacity;
                        bool bufferGotIncreased = false;
           
                        if (m_iBlockCapacity < rbncs)
                        {
                            // Increase buffer array size.
                            bufferGotIncreased = true;
                            m_iBlockCapacity += ciSampleBlocksInitCount;

                            // Growth adds ciSampleBlocksInitCount slots at the end. The loop below
                            // moves the wrapped part of the ring (slots 0 to start-1) into the new
                            // tail, so the in-use blocks become one contiguous run from
                            // m_iStartBlockIndexForAllData. For example, with capacity 4, start 2,
                            // blocks in 2,3,0,1 and a step of 4, slots 0 and 1 move to 4 and 5.
                            Array.Resize(ref m_aaSamples, m_iBlockCapacity);
                            Array.Resize(ref m_aSampleIndex, m_iBlockCapacity);

                            // Normalize indices, and move the already-in-use array's position.
                            for (int i = 0; i <= m_iStartBlockIndexForAllData - 1; i++)
                            {
                                // The copy target can run past the end when more slots are in use
                                // before start than were added; it then wraps to slot 0.
                                if (m_iBlockCapacity <= index)
                                {
                                    index = 0;
                                }

                                // A moved block must land on an empty slot; an occupied target
                                // means the ring bookkeeping no longer matches the array.
                                if (m_aaSamples[index] != null)
                                {
                                    throw new Exception(@"Adding data array destination not null.");
                                }
                                else
                                {
                                    if (m_aaSamples[i] == null)
                                    {
                                        // A null source slot ends the wrapped run, so nothing
                                        // after it needs moving.
                                        break;
                                    }

                                    m_aaSamples[index] = m_aaSamples[i];
                                    m_aSampleIndex[index++] = m_aSampleIndex[i];
                                    m_aaSamples[i] = default(BLOCKDATATYPE);
                                    m_aSampleIndex[i] = -1;
                                }
                            }

                            // Adjust pointers.
                            if (rbncr <= m_iStartBlockIndexForAllData)
                            {
                                // A next-add index at or before start pointed into the wrapped
                                // run, which now sits old-capacity slots later. In the example
                                // above, 2 becomes 2 + 4 = 6.
                                rbncr += (m_iBlockCapacity - ciSampleBlocksInitCount);

                                if (m_iBlockCapacity <= rbncr)
                                {
                                    rbncr %= m_iBlockCapacity;
                                }
                            }

                            if (m_iStartBlockIndexForReader < m_iStartBlockIndexForAllData)
                            {
                                // The reader index is shifted by the same old capacity when it
                                // pointed into the moved run.
                                m_iStartBlockIndexForReader += (m_iBlockCapacity - ciSampleBlocksInitCount);

                                if (m_iBlockCapacity <= m_iStartBlockIndexForReader)
                                {
                                    m_iStartBlockIndexForReader %= m_iBlockCapacity;
                                }
                            }

                            // From normalized positions.
                            if (rbnct < m_iStartBlockIndexForAllData)
                            {
                                if (ciSampleBlocksInitCount <= (m_iBlockCapacity - ciSampleBlocksInitCount))
                                {
                                    rbnct += (m_iBlockCapacity - ciSampleBlocksInitCount);

                                    if (m_iBlockCapacity <= rbnct)
                                    {
                                        rbnct %= m_iBlockCapacity;
                                    }
                                }
                            }
                        }

                        // The add position wraps to slot 0 once it reaches the end of the array.
                        if (rbncr == m_iBlockCapacity)
                        {
                            rbncr = 0;
                        }

                        // The block is not stored when the target slot still holds one; -1 tells
                        // the caller it was not added.
                        if (m_aaSamples[rbncr] != null)
                        {
                            rbncs--;
                            ModifyingDataPoints("AddBlockData", false);
                            return -1; 
                        }

                        m_aaSamples[rbncr] = samples;
                        // Each slot records the series-wide index of its block's first point.
                        // Blocks of 100 and 50 points get 0 and 100, and the next block gets 150.
                        m_aSampleIndex[rbncr++] = m_iPointCount;

                        // The ring has closed on the start block while free slots remain, so the
                        // counts and indices disagree. This is logged only.
                        if (rbncr == m_iStartBlockIndexForAllData && rbncs < m_iBlockCapacity)
                        {
                            Console.WriteLine(string.Format("{0} Adding data mismatch.\n buffer size increased: {1},\n rbncr: {2},\n m_iStartBlockIndexForAllData: {3},\n rbncs: {4},\n m_iBlockCapacity: {5}.", DateTime.Now, bufferGotIncreased, rbncr, m_iStartBlockIndexForAllData, rbncs, m_iBlockCapacity));
                        }

                        m_iPointCount += GetBlockLength(samples);

                        UpdateStatXMax();

                        // Both change flags are set so each consumer of them rebuilds from the new
                        // points.
                        rbnem[0] = rbnem[1] = true;

                        rbnen = true;
                        // The flag is only updated when the chart reference is valid and the chart
                        // is not inside a begin/end update.
                        if (m_Chart.IsValidRef() && m_Chart.m_iUpdateCount == 0)
                        {
                            rbneo = !invalidateChart;
                        }

                        UpdatePointCountBindableProperty();

                        ModifyingDataPoints("AddBlockData", false);

                        m_stat.Reset();
                    }

                    // Invalidation runs after the lock has been released.
                    if (invalidateChart)
                    {
                        OnPropertyChanged(this, this, 0u, "");
                    }
                }
            }

            return m_iPointCount;
        }

        [Conditional("DEBUG")]
        private void CheckContinuousDataBlock()
        {
            bool bInUse = m_aaSamples[0] != null;
            int iRangeCount = 0;
            for (int i = 1; i < m_iBlockCapacity; i++)
            {
                if (m_aaSamples[i] != null)
                {
                    if (bInUse == false)
                    {
                        iRangeCount++;
                        bInUse = true;
                    }
                }
                else
                {
                    if (bInUse == true)
                    {
                        iRangeCount++;
                        bInUse = false;
                    }
                }
            }
            if (2 < iRangeCount)
            {
                Debugger.Break();
            }
        }

        [Conditional("DEBUG")]
        private void CheckBlockCountMatch()
        {
            int iBlocksInUse = 0;
            for (int i = 0; i < m_iBlockCapacity; i++)
            {
                if (m_aaSamples[i] != null)
                {
                    iBlocksInUse++;
                }
            }
            if (iBlocksInUse != rbncs)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// Delete points which are before the given value.
        /// </summary>
        /// <param name="xValue"></param>
        /// <param name="pointsToDelete"></param>
        /// <param name="compactMemory"></param>
        internal void DeleteDataBeforeX(double xValue, int pointsToDelete, bool compactMemory = true)
        {
            if (pointsToDelete < 1)
            {
                return;
            }

            if (IsDisposed)
                throw new ObjectDisposedException("SampleDataBlockSeries", @"Calling DeleteDataBeforeX() on disposed item.");

            lock (m_lockPointsChanged)
            {
                if (rbndx)
                    throw new Exception("Deleting samples during data point modify is forbidden for SampleDataBlockSeries. Last called at: " + rbnes);

                ModifyingDataPoints("DeleteDataBeforeX", true);

                if (pointsToDelete > 0)
                {                    
                    int iIndex = m_iStartBlockIndexForAllData;

                    int iPointsDeleted = 0;

                    int iOldBlocksInUseCount = rbncs; // For checking changes.

                    // Only whole blocks are removed, oldest first. A block holding more points
                    // than are left to delete stops the loop. With blocks of 100 and 100 and
                    // pointsToDelete 150, only the first block and 100 points go.
                    while (0 < pointsToDelete)
                    {
                        if (m_aaSamples[iIndex] != null)
                        {
                            int iPointCountInBlock = GetPointCountInBlock(iIndex);
                            if (iPointCountInBlock <= pointsToDelete)
                            {
                                // Delete whole block.
                                m_aaSamples[iIndex] = default(BLOCKDATATYPE);
                                m_aSampleIndex[iIndex] = -1;
                                rbncs--;

                                iPointsDeleted += iPointCountInBlock;
                                pointsToDelete -= iPointCountInBlock;

                                iIndex++;
                                if (iIndex == m_iBlockCapacity)
                                {
                                    iIndex = 0;
                                }
                            }
                            else
                            {
                                // Delete nothing.
                                break;
                            }
                        }
                        else
                        {
                            // All blocks deleted.
                            rbncs = 0;
                            iIndex = 0;
                            rbncr = 0;
                            iPointsDeleted = m_iPointCount; // All points deleted.
                            rbneh = -1;
                            rbndy = xValue;
                            break;
                        }

                        // One full lap around the ring ends the loop even if points remain to
                        // delete.
                        if (iIndex == m_iStartBlockIndexForAllData)
                        {
                            break;
                        }
                    }

                    // When no block was removed, the indices are left untouched and the flag is
                    // released before returning.
                    if (iOldBlocksInUseCount == rbncs)
                    {
                        // Nothing changed.
                        ModifyingDataPoints("DeleteDataBeforeX", false);
                        return;
                    }

                    UpdatePropertiesAfterDeletingBeforeX(iIndex, iPointsDeleted);

                    // Slope calculation last point index might have changed.
                    if (0 <= rbneh)
                    {
                        double dYValueBeforeLast;
                        if (!GetYValueAtIndex(rbneh,
                                            ref m_iStartBlockIndexForReader,
                                            ref m_iIndexToBlockStartForReader,
                                            out dYValueBeforeLast))
                        {
                            rbneh = -1;
                        }
                    }
                }

                ModifyingDataPoints("DeleteDataBeforeX", false);
            }
        }

        #endregion Internal methods.


        #region Public methods (1).

        /// <summary>
        /// Returns the actual point count this SampleDataSeriesAxisXY manages. 
        /// </summary> 
        /// <returns>The actual point count.</returns>
        public int ActualPointCount()
        {
            if (IsDisposed)
                throw new ObjectDisposedException("SampleDataBlockSeries", @"Calling ActualPointCount on disposed item.");

            return m_iPointCount;
        }

        #endregion Public methods.
    }
}
