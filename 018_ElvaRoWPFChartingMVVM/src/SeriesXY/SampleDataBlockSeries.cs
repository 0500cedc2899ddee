using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM;
using System.IO;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <remarks>
    /// ===========================
    /// |SampleDataBlockSeries|Y|:|
    /// ===========================
    /// </remarks>
    [Serializable]
    [Description("Block sample data series class.")]
    public class SampleDataBlockSeries : ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase<float[]>,
        ElvaRo.WPF.ChartingMVVM.SeriesXY.ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
    {
        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(System.Object sender, OldDataDroppedSampleDataBlockSeriesEventArgs e);

        /// <summary>
        /// Occurs when old data samples have been dropped.
        /// </summary>
        [Description("Occurs when old data samples have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        #region Private attributes

        private const double cdSamplingFreq = 1.0;

        internal double m_dFirstSampleTimeStamp = 0;

        internal double m_dSamplingFrequency = cdSamplingFreq;		// in Hz

        /// <summary>
        /// Change callback for SamplingFrequency. It mirrors the value into the field used by every
        /// index-to-x conversion, so the field must be updated before XMax is recomputed.
        /// </summary>
        static internal void SamplingFrequencyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries sds = (SampleDataBlockSeries)d;
            double dNewV = (double)e.NewValue;
            if (sds.m_dSamplingFrequency == dNewV)
            {
                return;
            }
            sds.m_dSamplingFrequency = dNewV;
            // Recomputes the last sample's x from the new rate so axis fitting sees the shifted
            // end. Example: first 0, 1000 points, 100 Hz gives XMax 9.99; at 200 Hz it becomes
            // 4.995. Zero points give first minus one interval. A zero rate yields an infinite or
            // NaN XMax here, since nothing rejects it.
            sds.m_stat.XMax = sds.m_dFirstSampleTimeStamp + (sds.m_iActualPointCount - 1) / sds.m_dSamplingFrequency;
            sds.InvalidateChart((int)InvalidateFlags.RefreshView);
        }

        /// <summary>
        /// Change callback for FirstSampleTimeStamp. It shifts every sample's x by the same amount
        /// without touching the sample data.
        /// </summary>
        static internal void FirstSampleTimeStampChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries sds = (SampleDataBlockSeries)d;
            double dNewV = (double)e.NewValue;
            if (sds.m_dFirstSampleTimeStamp == dNewV)
            {
                return;
            }
            sds.m_dFirstSampleTimeStamp = dNewV;
            // XMax moves by the same offset as the first time stamp. Example: first 1, 100 points,
            // 10 Hz gives 1 + 99/10 = 10.9.
            sds.m_stat.XMax = sds.m_dFirstSampleTimeStamp + (sds.m_iActualPointCount - 1) / sds.m_dSamplingFrequency;
            sds.InvalidateChart((int)InvalidateFlags.RefreshView);
        }

        /// <summary>
        /// Change callback for Samples. It replaces all blocks, then derives XMax and the read-only
        /// PointCount from the new actual count.
        /// </summary>
        static internal void SamplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries sds = (SampleDataBlockSeries)d;
            float[][] fSamples = (float[][])e.NewValue;
            // This is a reference comparison. Setting the same jagged array again after editing
            // its contents in place does not reload the data.
            if (sds.m_blocks == fSamples)
            {
                return;
            }
            sds.SetBlockArray(fSamples, false);
            sds.m_stat.XMax = sds.m_dFirstSampleTimeStamp + (sds.m_iActualPointCount - 1) / sds.m_dSamplingFrequency;
            // SetCurrentValue keeps any binding on PointCount in place while publishing the new
            // count.
            sds.SetCurrentValue(PointCountProperty, sds.m_iActualPointCount);
            sds.InvalidateChart((int)InvalidateFlags.RefreshView);
        }

        /// <summary>
        /// Change callback for LimitYToStackSegment. The cast with "as" assumes the owner is always
        /// this series type.
        /// </summary>
        static internal void LimitYToStackSegmentChanged_enum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SampleDataBlockSeries sds = d as SampleDataBlockSeries;
            LimitYToSegment eSeg = (LimitYToSegment)e.NewValue;
            if (eSeg == sds.m_eLimitYToSegment)
            {
                return;
            }
            sds.m_eLimitYToSegment = eSeg;
            // Only a redraw is requested with no flags, because the segment limit does not change
            // the sample data.
            sds.InvalidateChart(0);
        }
        #endregion

        #region DependencyProperty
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
		/// Sets series samples. This is a dependency property.
		/// </summary>
		[Description ("Sets series samples. This is a dependency property.")]
        public float[][] Samples
        {
            set { SetValue(SamplesProperty, value); }
        }
        /// <summary>
        /// Gets added sample count.
        /// </summary>
        [Description("Gets added sample count.")]
        public int PointCount
        {
            get { return (int)GetValue(PointCountProperty); }
        }

        /// <summary>
        /// Gets or sets line y-axis segment rendering style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
        public LimitYToSegment LimitYToStackSegment
        {
            get { return (LimitYToSegment)GetValue(LimitYToStackSegmentProperty); }
            set { SetValue(LimitYToStackSegmentProperty, value); }
        }

        /// <summary>
		/// Register the SamplingFrequency dependency property
		/// </summary>
		public static readonly DependencyProperty SamplingFrequencyProperty = DependencyProperty.Register("SamplingFrequency",
            typeof(double), typeof(SampleDataBlockSeries), new PropertyMetadata(1.0, SamplingFrequencyChanged));

        /// <summary>
        /// Register the FirstSampleTimeStamp dependency property
        /// </summary>
        public static readonly DependencyProperty FirstSampleTimeStampProperty = DependencyProperty.Register("FirstSampleTimeStamp",
            typeof(double), typeof(SampleDataBlockSeries), new PropertyMetadata(0.0, FirstSampleTimeStampChanged));

		/// <summary>
		/// Register the SamplesProperty dependency proeprty
		/// </summary>
		public static readonly DependencyProperty SamplesProperty = DependencyProperty.Register("Samples",
            typeof(float[][]), typeof(SampleDataBlockSeries), new PropertyMetadata(null, SamplesChanged));

        /// <summary>
        /// Register the PointCount dependency property
        /// </summary>
        public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount",
            typeof(Int32), typeof(SampleDataBlockSeries), new PropertyMetadata(0));

        /// <summary>
        /// Register the LimitYToStackSegmentProperty dependency property
        /// </summary>
        public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register("LimitYToStackSegment",
            typeof(LimitYToSegment), typeof(SampleDataBlockSeries), new PropertyMetadata(LimitYToSegment.None, LimitYToStackSegmentChanged_enum));

		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public SampleDataBlockSeries()
        {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">Chart to attach this series to</param>
        /// <param name="axisX">X axis to use for data</param>
        /// <param name="axisY">Y axis to use for data</param>
        public SampleDataBlockSeries(ViewXY owner, AxisX axisX, AxisY axisY):
            base (owner, axisX, axisY)
        {}

        #region Constructor-related methods
        protected override void Construct()
        {
            base.Construct();

            // The base colour and marker list are pushed into the bindable properties so reads
            // through the dependency system match the internal fields.
            SetCurrentValue(BlockSeriesBase<float[]>.ColorProperty, m_colorRef);
            SetCurrentValue(BlockSeriesBase<float[]>.SeriesEventMarkersProperty, m_listSeriesEventMarkers);
        }

        /// <summary>
        /// Freezable cloning calls this; every subclass must return its own type here.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new SampleDataBlockSeries();
        }
        #endregion
        
        #endregion Constructors

        #region Major public methods
        /// <summary>
		/// Adds new block of samples
		/// </summary>
		/// <param name="samples">floating point array of samples</param>
        /// <param name="invalidateChart">true to invalidate the chart</param>
        /// <returns>TheIndex of last sample</returns>
        public int AddSamples(float[] samples, bool invalidateChart)
        {
            return AddDataBlock(samples, invalidateChart);
        }

        /// <summary>
        /// Makes series samples data accessible by index (e.g. for table view purposes)
        /// </summary>
        /// <param name="index">The index</param>
        /// <returns>The corresponding PointDouble2D</returns>           
        public PointDouble2D this[int index]
        {
            get
            {
                // Lookup starts at the first block that holds live data, using that block's stored
                // start index. The walk through blocks wraps around the circular buffer from
                // there.
                int iIndex = m_iStartBlockIndexForAllData;
                int nIndexToBlockStart = m_aSampleIndex[iIndex];
                if (TryGetPoint(index, ref iIndex, ref nIndexToBlockStart, out PointDouble2D value))
                {
                    return value;
                }
                else
                {
                    // An index at or beyond the actual point count throws instead of returning
                    // NaN.
                    throw new IndexOutOfRangeException(string.Format("Can't get value at index: {0}.", index));
                }
            }
        }
        #endregion Major public methods

        #region Protected functions

        internal override void UpdatePointCountBindableProperty()
        {
            SetValue(PointCountProperty, m_iActualPointCount);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockLength(int blockIndex)
        {
            // Precondition: the block slot must be filled; an empty slot throws a
            // NullReferenceException here.
            return m_blocks[blockIndex].GetLength(0);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetBlockY(int blockIndex, int subindex)
        {
            return m_blocks[blockIndex][subindex];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override PointDouble2D GetBlockPoint(int blockIndex, int subIndex)
        {
            // Block start index plus offset gives the global sample index, which the sampling rate
            // converts to x.
            return new PointDouble2D(GetSeriesXFromIndex(m_aSampleIndex[blockIndex] + subIndex), GetBlockY(blockIndex, subIndex));
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override int GetBlockDataPointCount(float[] data)
        {
            // A null block counts as zero samples, so adding null is harmless for length
            // accounting.
            if (data == null)
                return 0;
            return data.Length;
        }
                
        internal override void CreateBlockStorage()
        {
            base.CreateBlockStorage();
            // One slot per block of capacity; slots stay null until data is added.
            m_blocks = new float[m_iBlockCapacity][];
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override double GetSeriesXFromIndex(int index)
        {
            // x = first + index / rate. Example: first 0.5, rate 4 Hz, index 6 gives 2.0. The rate
            // must be non-zero.
            return m_dFirstSampleTimeStamp + ((double)index) / m_dSamplingFrequency;
        }

        internal override void PrepareForRendering(double axisMin, double axisMax, int renderBlockLastIndex)
        {
            if (IsHighlighted())
            {
                if (this.m_mouseHighlight == Highlight.Blink)
                {
                    ColorRD colorRD = this.m_chart.m_colorBlinkGradient;
                }
                else
                {
                    ColorRD colorRD = ChartTools.CalcColor(DefaultColors.SimpleHighlightGradient);
                }
            }
            else
            {
                ColorRD color = base.m_color;
            }
        }

        /// <summary>
        /// Maps x to a global index by truncation, so x values between samples resolve to the
        /// sample at or below. x before the first sample returns 0, and x past the end is clamped
        /// to the last index.
        /// </summary>
        internal override int FindBlockForX(double x, out int blockIndex, out int indexAtBlock)
        {
            blockIndex = m_iStartBlockIndexForAllData;
            indexAtBlock = 0;

            if (x < m_dFirstSampleTimeStamp)
            {
                return 0;
            }
            // Example: first 0, 10 Hz, x 0.37 gives index 3.
            int index = (int)((x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);

            // The count check skips clamping on an empty series, so block lookup decides, and -1
            // results if no block holds the index.
            if (0 < m_iActualPointCount && m_iActualPointCount <= index)
            {
                return m_iActualPointCount - 1;
            }

            if (FindBlockIndexes(index, out blockIndex, out indexAtBlock))
            {
                return index;
            }

            return -1;
        }

        internal override bool TryGetPoint(int index, ref int startBlockIndex, ref int indexToBlockStart, out PointDouble2D value)
        {
            // When the index is out of range the point is NaN,NaN and false is returned, so
            // callers can tell a miss from a real zero.
            if (FindPointBlock(index, ref startBlockIndex, ref indexToBlockStart, out double yValue))
            {
                value = new PointDouble2D(GetSeriesXFromIndex(index), yValue);
                return true;
            }
            else
            {
                value = new PointDouble2D(double.NaN, double.NaN);
                return false;
            }
        }

        /// <summary>
        /// Same formula as GetSeriesXFromIndex, kept separate for the interface. Both must change
        /// together.
        /// </summary>
        double IDataReader.getX(int index)
        {
            return m_dFirstSampleTimeStamp + ((double)index) / m_dSamplingFrequency;
        }

        double IDataReader.getY(int index)
        {
            // The success flag is ignored here, so a missing index reads as whatever
            // GetValueAtIndex outputs.
            mtzsd(index, out double value);
            return value;
        }

        int IDataReader.getPointCount()
        {
            return m_iActualPointCount;
        }

        /// <summary>
        /// Builds the normalised-device scale for unpacked drawing, mapping y values into the -1..1
        /// range of the client height.
        /// </summary>
        internal override void mjlqa(out float yOffset, out float yFactor)
        {
            if (!m_bRenderingDataPacked)
            {
                m_axisY.GetGraphSegmentTopAndHeight(out float fStart, out float fHeight);
                double dMin = m_axisY.Minimum;
                double dMax = m_axisY.Maximum;
                // A segment under one pixel tall is widened to one pixel so the factor stays
                // finite and non-zero.
                if (fHeight < 1) {
                    fHeight = 1;
                }
                float pixelSizeInRange = fHeight / m_chart.m_iClientSizeH;
                // The factor of 2 maps a fraction of the height onto the 2-unit span of device
                // space. The axis range must be non-zero.
                yFactor = 2 * (float)(pixelSizeInRange / (dMax - dMin));
                float fTop = fStart;
				// A reversed axis flips the sign and anchors at the segment top. Otherwise the
				// bottom edge, top plus height, is the anchor for the minimum.
				if (m_axisY.m_bReversed)
				{
					yFactor = -yFactor;
				}
				else
				{
					fTop += fHeight;
				}
                // The series offset is subtracted from the minimum so values shifted by m_dOffset
                // land at the right height.
                yOffset = 1 - ((float)fTop / m_chart.m_iClientSizeH) * 2 - (float)(dMin - m_dOffset) * yFactor;
            }
            else
            {
                base.mjlqa(out yOffset, out yFactor);
            }
        }

        internal override float uwnvn(float relativeWidth, double axisRange, float clientWidth)
        {
            // Each sample step is 1/rate in axis units. Dividing by the rate turns a per-unit
            // factor into a per-sample factor.
            return 2 * (float)((relativeWidth / axisRange) / m_dSamplingFrequency);
        }

        internal override float CalculateDeviceX(float clientWidth, float relativeWidth, float xEdge, double axisValue, 
            double axisMin, double axisRange, float xFactor)
        {
            // The axis distance to the first drawn value is turned into samples by multiplying by
            // the rate, then scaled by the per-sample factor.
            return -1 + ((float)xEdge / (float)clientWidth) * 2.0f +
            (float)((axisValue - axisMin) * m_dSamplingFrequency * xFactor);  
        }

        internal override int mjlpw(double x)
        {
            // x before the first sample maps to the first live bin. No bins yet maps to 0 before
            // the base lookup runs.
            if (x < m_dFirstSampleTimeStamp)
                return m_iBinStartIndexForAllData;
            
            if(m_aBinPoints == null)
                return 0;
            
            return base.mjlpw(x);
        }

        /// <summary>
        /// Returns the real, fractional samples per pixel. The integer part drives binning.
        /// Example: range 10 s, 1000 Hz, 500 px gives 20.
        /// </summary>
        internal override double ComputeRenderStartX(double xAxisMin, double xAxisMax, float fAvailWidth)
        {
            double dXRange = xAxisMax - xAxisMin;
            double dRealPointsPerPixel = dXRange * this.m_dSamplingFrequency / fAvailWidth;
            // Truncation means below one sample per pixel the value becomes 0, so callers must
            // handle the unbinned case.
            int iNewPointsPerPixel = (int)dRealPointsPerPixel;
            if (iNewPointsPerPixel != m_iPointsPerPixel)
            {
                m_iPointsPerPixel = iNewPointsPerPixel;
            }

            return dRealPointsPerPixel;
        }
        #endregion Protected functions

        #region API
        /// <summary>
        /// Gets the sample at index
        /// </summary>
        /// <param name="index">Zero-based index</param>
        /// <returns>The sampled value as float</returns>
        public float GetSampleAtIndex(int index)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling GetSampleAtIndex() on disposed item.");
            }

            mtzsd(index, out double val);
            return (float)val;
        }

        /// <summary>
        /// Returns index of the first point which is at equal or greater x-value
        /// </summary>
        /// <param name="startXValue">X-value to find index for</param>
        /// <returns>Index of point being at or after the given x-value</returns>
        private int SeekVisibleRangeStartPointIndex(double startXValue)
        {
            // Finds the index at or after startXValue. Returns -1 when empty or when the value
            // lies past the last sample. The result is clamped to 0..count-1.
            int iStartIndex = 0;

            if (m_iActualPointCount == 0)
            {
                return -1;
            }

            if (m_dFirstSampleTimeStamp + ((double)m_iActualPointCount - 1) / m_dSamplingFrequency < startXValue)
            {
                return -1;
            }

            // Truncation rounds toward zero. A value between samples therefore yields the sample
            // below it, not the next one at or after.
            iStartIndex = (int)((startXValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);

            if (iStartIndex < 0)
            {
                return 0;
            }
            else if (m_iActualPointCount-1 <= iStartIndex)
            {
                return m_iActualPointCount-1;
            }
            return iStartIndex;
        }

        /// <summary>
        /// Tries to solve x-value where data series crosses a threshold level value at specific direction.
        /// Not to be confused with a arbitrary drawn Level line. This function processes the actual data.
        /// </summary>
        /// <param name="trigPosX">Returns the x value</param>
        /// <param name="trigLevel">Threshold value</param>
        /// <param name="seekStartX">Start x-value of the data range where triggering is calculated</param>
        /// <param name="seekEndX">End x-value of the data range where triggering is calculated</param>
        /// <param name="edge">Either rising or falling curve direction</param>
        /// <returns>True if found, false if not found</returns>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling SeekTriggerPos() on disposed item.");
            }

            trigPosX = 0;

            // The data lock keeps blocks from being swapped mid-seek. A modification in progress
            // throws instead of reading half-updated blocks.
            lock (this.m_lockDataPoints)
            {
                if (m_bModifyingDataPoints)
                {
                    throw new Exception("Seeking trigger pos during data point modify is forbidden for SampleDataBlockSeries. Last called  at: " + m_strUsingDataPointLastUpdate);
                }
                
                // A seek start before the first sample gives a negative index and fails outright
                // rather than clamping to 0.
                int startIndex = (int)((seekStartX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
                if (startIndex < 0)
                {
                    return false;
                }

                int startBlockIndex;
                int indexToBlockStart;

                if(FindBlockIndexes(startIndex, out startBlockIndex, out indexToBlockStart))
                {
                    return mtzsj(out trigPosX, startIndex, startBlockIndex, trigLevel, seekStartX, seekEndX, edge);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Removes old data from the beginning of the series.
        /// 
        /// </summary>
        /// <param name="xValue">X value at which the existing samples are dropped</param>
        /// <param name="compactMemory">Do array compact when drop data</param>
        public void DeleteSamplesBeforeX(double xValue, bool compactMemory = true)
        {
            // Converts x to a whole sample count first. The base then drops blocks and updates the
            // first time stamp through OnDataRemoved.
            RemoveMany(xValue, FindLastBlockIndex(xValue), compactMemory);
        }

        /// <summary>
        /// Gets the data range minimum and maximum value for specified N data range (search samples between xRangeMin and xRangeMax).
        /// </summary>
        /// <param name="yMin">Data minimum</param>
        /// <param name="yMax">Data maximum</param>
        /// <param name="xRangeMin">Range minimum</param>
        /// <param name="xRangeMax">Range maximum</param>
        /// <param name="ignoreZeros">Ignores zero-values</param>
        /// <returns>True if found correctly between the range</returns>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax,
            bool ignoreZeros)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling GetMinMaxFromXRange() on disposed item.");
            }

            // A start past the data returns -1, which becomes 0, so the scan then runs from the
            // first sample.
            int startIndex = SeekVisibleRangeStartPointIndex(xRangeMin);
            if (startIndex < 0)
                startIndex = 0;

            // With no accepted samples, yMin stays Double.MaxValue and yMax stays Double.MinValue,
            // yet true is still returned. Callers must check for those sentinels.
            double minValue = Double.MaxValue;
            double maxValue = Double.MinValue;
            double yvalue;
            // The end is the start plus the range in samples, held in long so a wide range times a
            // high rate cannot overflow int. Example: start 100, range 2 s, 50 Hz gives end 200.
            long endIndex = startIndex + (long)((xRangeMax - xRangeMin) * m_dSamplingFrequency);
            if (m_iActualPointCount - 1 < endIndex)
            {
                endIndex = m_iActualPointCount - 1;
            }
            // The block cursor is carried across iterations so each lookup continues from the
            // previous block instead of rescanning.
            int iBlockIndex = m_iStartBlockIndexForAllData;
            int nIndexToBlockStart = 0; // Irrelevant here

            for (long i = startIndex; i <= endIndex; i++)
            {
                if (FindPointBlock((int)i, ref iBlockIndex, ref nIndexToBlockStart, out yvalue))
                {
                    if (ignoreZeros && yvalue == 0)
                    {
                        continue;
                    }
                    // Both tests run on each sample, so a single accepted sample sets min and max
                    // alike.
                    if (yvalue > maxValue)
                    {
                        maxValue = yvalue;
                    }
                    if (yvalue < minValue)
                    {
                        minValue = yvalue;
                    }
                }
            }
            yMin= minValue;
            yMax = maxValue;
            
            return true;

        }

        /// <summary>
        /// Gets the data range minimum and maximum value for specified N data range (search samples between xRangeMin and xRangeMax).
        /// </summary>
        /// <param name="yMin">Data minimum</param>
        /// <param name="yMax">Data maximum</param>
        /// <param name="xRangeMin">Range minimum</param>
        /// <param name="xRangeMax">Range maximum</param>
        /// <param name="dIgnoreValue">Ignores given value</param>
        /// <returns>True if found correctly between the range</returns>
        public bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax,
            double dIgnoreValue)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling GetMinMaxFromXRangeIgnoreValue() on disposed item.");
            }

            int startIndex = SeekVisibleRangeStartPointIndex(xRangeMin);
            if (startIndex < 0)
                startIndex = 0;

            double minValue = Double.MaxValue;
            double maxValue = Double.MinValue;
            double yvalue;
            long endIndex = startIndex + (long)((xRangeMax - xRangeMin) * m_dSamplingFrequency);
            if (m_iActualPointCount - 1 < endIndex)
            {
                endIndex = m_iActualPointCount - 1;
            }
            int iBlockIndex = m_iStartBlockIndexForAllData;
            int nIndexToBlockStart = 0; // Irrelevant here

            for (long i = startIndex; i <= endIndex; i++)
            {
                if (FindPointBlock((int)i, ref iBlockIndex, ref nIndexToBlockStart, out yvalue))
                {
                    if (yvalue == dIgnoreValue)
                    {
                        continue;
                    }
                    if (yvalue > maxValue)
                    {
                        maxValue = yvalue;
                    }
                    if (yvalue < minValue)
                    {
                        minValue = yvalue;
                    }
                }
            }
            // Unlike GetMinMaxFromXRange, this variant adds the series offset to both results. The
            // sentinels shift too when no sample was accepted.
            yMin = minValue + m_dOffset;
            yMax = maxValue + m_dOffset;

            return true;

        }

        /// <summary>
        /// Returns the screen x of the first drawn sample. Success means the coordinate did not
        /// overflow toward the far side for the axis direction.
        /// </summary>
        internal bool GetDrawDataFirstXCoord(AxisX xAxis, out float firstX)
        {
            if (m_chart == null || m_chart.m_rd == null)
            {
                firstX = float.NaN;
                return false;
            }

            bool bAscending = !xAxis.m_bReversed;
            double dValue = m_dFirstSampleTimeStamp + m_iDrawStartIndex / m_dSamplingFrequency;
            firstX = xAxis.mtyav(dValue);

            if (bAscending)
                return firstX < Single.MaxValue;
            else
                return firstX > Single.MinValue;
        }

        internal override void OnXrangeUpdated()
        {
            m_stat.XMax = m_dFirstSampleTimeStamp + (m_iActualPointCount - 1) / m_dSamplingFrequency;
        }

        internal override int FindLastBlockIndex(double xValue)
        {
            // Zero when the cut lies at or before the first sample or the series is empty.
            // Example: first 2, 10 Hz, x 2.55 gives 5 points.
            int iPointsToDelete = 0;
            if (m_dFirstSampleTimeStamp < xValue && m_iActualPointCount > 0)
            {
                iPointsToDelete = (int)((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            }

            return iPointsToDelete;
        }

        /// <summary>
        /// Series requires its first timestamp to updated.
        /// </summary>
        /// <param name="newAllDataStartBlock">-</param>
        /// <param name="reducedSampleCount">-</param>
        internal override void OnDataRemoved(int newAllDataStartBlock, int reducedSampleCount)
        {
            base.OnDataRemoved(newAllDataStartBlock, reducedSampleCount);
            // The time stamp advances by exactly the dropped samples, keeping x of the remaining
            // samples unchanged. Example: 50 dropped at 25 Hz adds 2.0.
            m_dFirstSampleTimeStamp += reducedSampleCount / m_dSamplingFrequency;

            // Pushed to the dependency property with SetCurrentValue so bindings see the new start
            // without losing their source.
            SetCurrentValue(FirstSampleTimeStampProperty, m_dFirstSampleTimeStamp);

            // Stats are reset when the axis minimum lies before the new first sample, so the old
            // range does not keep spanning dropped data.
            if (m_axisX != null && m_axisX.m_dMinimum < m_dFirstSampleTimeStamp)
            {
                m_stat.Reset();
            }

            if (m_iActualPointCount > 0)
            {
                m_stat.XMin = m_dFirstSampleTimeStamp;
                m_stat.XMax = m_dFirstSampleTimeStamp + (m_iActualPointCount - 1) / m_dSamplingFrequency;
            }
        }
        #endregion
        #region Methods from IDataReader
        /// <summary>
        /// Walks blocks from startBlockIndex, with indexToBlockStart being that block's global
        /// start index. On success both refs point at the hit block, so sequential reads stay near
        /// constant time.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override bool FindPointBlock(int index, ref int startBlockIndex, ref int indexToBlockStart, out double value)
        {
            if (m_iActualPointCount <= index)
            {
                value = 0;
                return false;
            }

            int iBlockIndex = startBlockIndex;
            int iCurrentBlockLength = m_blocks[iBlockIndex].Length;

            // An empty or zero-length block ends the walk, marking the end of live data.
            while (0 < iCurrentBlockLength)
            {
                if (index < indexToBlockStart + iCurrentBlockLength)
                {
                    startBlockIndex = iBlockIndex;
                    value = m_blocks[iBlockIndex][index - indexToBlockStart];
                    return true;
                }
                indexToBlockStart = indexToBlockStart + iCurrentBlockLength;
                iBlockIndex++;

                // The block array is a ring, so the index wraps to 0 past capacity.
                if (m_iBlockCapacity <= iBlockIndex)
                {
                    iBlockIndex = 0;
                }
                iCurrentBlockLength = m_blocks[iBlockIndex].Length;
            }
            value = 0;
            return false;
        }

        /// <summary>
        /// Reduces source samples to per-pixel high/low bin points, resuming from the reader cursor
        /// and the remaining count of the partly filled bin. Returns false only when no new sample
        /// was consumed.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal override bool uwnvr(double axisMax, ref int srcIndex, ref int dstBinPointIndex, ref bool allSamplesRead,
                                      int sourceIndexForUpdatedData,
                                      int maxBinPointIndex, ref double highY, ref double lowY, 
                                      ref int indexOfHigh, ref int indexOfLow)
        {
            double xValue = GetSeriesXFromIndex(srcIndex);
            int remainingPointCountInBin = this.m_iRemainingPointCountInBin;

            // A bin with no remaining count starts fresh with the current points-per-pixel.
            if (remainingPointCountInBin <= 0)
            {
                remainingPointCountInBin = this.m_iRemainingPointCountInBin = this.m_iPointsPerPixel;
            }
            double xFirst = xValue;
            allSamplesRead = false;
            while (xValue <= axisMax && srcIndex < m_iActualPointCount)
            {
                for (int i = 0; i < remainingPointCountInBin; i++)
                {
                    //read Y
                    if (FindPointBlock(srcIndex, ref this.m_iStartBlockIndexForReader, ref this.m_iIndexToBlockStartForReader, out double yValue))
                    {
                        // Because of else-if, a sample that raises the high is never tested as a
                        // new low. This is exact only while high and low start from one shared
                        // sample.
                        if (highY < yValue)
                        {
                            highY = yValue;
                            indexOfHigh = srcIndex;
                        }
                        else if (yValue < lowY)
                        {
                            lowY = yValue;
                            indexOfLow = srcIndex;
                        }
                        srcIndex++;
                        if (0 == --this.m_iRemainingPointCountInBin)
                        {//was the last point in pixel column, step to next index
                            xFirst = GetSeriesXFromIndex(srcIndex - 1);
                            break;
                        }
                    }
                    else
                    {
                        allSamplesRead = true;
                        // When data runs out before any new sample, nothing is emitted. Otherwise
                        // the partial bin is still written below.
                        if (sourceIndexForUpdatedData == srcIndex)
                        {
                            return false;//no more data to sample
                        }
                        else
                        {
                            break;//resample the remaining partial point 
                        }
                    }
                }

                //get X definition points
                double xFirstRaw = GetSeriesXFromIndex(indexOfHigh);
                double xLastRaw = GetSeriesXFromIndex(indexOfLow);

                UpdateBinPointsAndIncreaseIndex(ref dstBinPointIndex, (xValue), xFirst, maxBinPointIndex,
                                                                xFirstRaw, highY, xLastRaw, lowY, false);
                if (this.m_iRemainingPointCountInBin == 0)
                {
                    if (FindPointBlock(srcIndex, ref this.m_iStartBlockIndexForReader, ref this.m_iIndexToBlockStartForReader, out double y))
                    {
                        lowY = highY = y;
                        xValue = GetSeriesXFromIndex(srcIndex);
                        indexOfLow = indexOfHigh = srcIndex;
                        remainingPointCountInBin = this.m_iRemainingPointCountInBin = this.m_iPointsPerPixel;
                        this.m_iBinIndexActive = dstBinPointIndex;
                        srcIndex++;
                        continue;
                    }
                    else
                    {
                        allSamplesRead = true;//we got whole data
                        break;
                    }
                }

                // Stepping back one bin makes the next pass rewrite the unfinished bin when more
                // data arrives.
                dstBinPointIndex--;
                if (allSamplesRead)
                {
                    break; //no points read allSamplesRead == true
                }
            }

            // Success means at least one source sample was consumed in this call.
            return sourceIndexForUpdatedData != srcIndex; //true is success
        }
        #endregion
        #region Methods from BlockSeriesBase
        internal override void RefreshRenderingData(double minimum, double maximum, int sweepPageIndex, int sweepPageCount, ref ElvaRo.RenderingDefinitions.ColorRD[] aColors,
            ref float[][] aaOffsetAndFactor, ref double[][,] aaResampledDoubleData, ref float[][][] aaaSeriesOrigDataFloatSampleBlocks,
            ref float[][][,] aaaSeriesOrigDataFloatPointBlocks, ref double[][][,] aaaSeriesOrigDataDoublePointBlocks,
            int availableWidth, bool xReversed, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties properties, bool isGdi, int seriesIndex)
        {
            base.RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount, ref aColors, ref aaOffsetAndFactor, ref aaResampledDoubleData,
                ref aaaSeriesOrigDataFloatSampleBlocks, ref aaaSeriesOrigDataFloatPointBlocks, ref aaaSeriesOrigDataDoublePointBlocks,
                availableWidth, xReversed, properties, isGdi, seriesIndex);

            // Packed mode hands over resampled bins. Unpacked mode passes the raw float blocks for
            // the renderer to scale itself. Only one source is set per series.
            if (m_bRenderingDataPacked)
            {
                aaResampledDoubleData[seriesIndex] = m_aBinPoints;
                aaaSeriesOrigDataFloatSampleBlocks[seriesIndex] = null;
                aaaSeriesOrigDataFloatPointBlocks[seriesIndex] = null;
                aaaSeriesOrigDataDoublePointBlocks[seriesIndex] = null;
            }
            else
            {
                aaResampledDoubleData[seriesIndex] = null;
                aaaSeriesOrigDataFloatSampleBlocks[seriesIndex] = m_blocks;
                aaaSeriesOrigDataFloatPointBlocks[seriesIndex] = null;
                aaaSeriesOrigDataDoublePointBlocks[seriesIndex] = null;
            }

            properties.AxisFactor[seriesIndex, 0] = this.m_dXFactor;
        }
        #endregion
        #region Methods from ISingleLineSeriesSolveResultReturningSeries
        /// <summary>
        /// Tries to find a Data-point y-value corresponding to a screen x-coordinate. For SampleDataBlockSeries, these parameters relate to data-points and their interpolation,
        /// unlike the solving functions for a PointLineSeries, which relate to sampled outlines.
        /// </summary>
        /// <param name="x">The screen x-coordinate at which to look for the y-value</param>
        /// <param name="useDIP">True if x is in DIPs</param>
        /// <returns>A structure returning at least the best 'solved' screen y and x-coordinates</returns>
        public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
        {
            return muahw(x, -1, useDIP);
        }
        #endregion
        #region Methods in IRealtimeShiftable
        /// <summary>
        /// Tries to solve y-value at given x value interpolating from samples, which are located right before and after the given x-value.
        /// </summary>
        /// <param name="x">X-value to calculate y-value</param>
        /// <returns>LineSeriesQueryResult object</returns>
        public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling SolveYValueAtXValue() on disposed item.");
            }

            LineSeriesValueSolveResult lsqr = new LineSeriesValueSolveResult();
            lsqr.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            lsqr.NearestX = double.NaN;

            if (m_axisX == null)
                return lsqr;//This series was not in a chart - can't solve anything

            // No interpolation is tried outside the first-to-last sample span; NoPointsFound is
            // returned.
            if (m_iActualPointCount < 1 || x < m_dFirstSampleTimeStamp || m_dFirstSampleTimeStamp + ((double)m_iActualPointCount -1) / m_dSamplingFrequency < x)
            {
                return lsqr;//no point match
            }

            lock (this.m_lockDataPoints)
            {
                if (m_bModifyingDataPoints)
                {
                    throw new Exception("SolveYValueAtXValue during data point modify is forbidden for SampleDataBlockSeries. Last called at: " + m_strUsingDataPointLastUpdate);
                }

                // The fractional part is the interpolation weight between two neighbours. Example:
                // first 0, 10 Hz, x 0.34 gives index 3, fraction 0.4.
                double indexDouble = (x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency;
                int index = (int)indexDouble;
                double fraction = indexDouble - index;
                // float.MaxValue marks "not yet read", so the fallback below knows whether to
                // fetch the sample.
                double yVal1 = float.MaxValue;
                int val1 = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + index / m_dSamplingFrequency, true);
                int val2 = (int)m_axisX.ValueToCoord(m_dFirstSampleTimeStamp + (((double)index) + 1.0) / m_dSamplingFrequency, true);

                // When there is zoom in to the data (i.e more than 1 data point per pixel), interpolation is done with sampled data.
                if (System.Math.Abs(val2 - val1) > 0.0f)
                {
                    int indexLocal = index;
                    int indexLocal2 = indexLocal + 1;

                    if (0 <= indexLocal && indexLocal2 < m_iActualPointCount)
                    {
                        int iBlockIndex = m_iStartBlockIndexForAllData;
                        int nIndexToBlockStart = m_aSampleIndex[iBlockIndex];
                        FindPointBlock(indexLocal, ref iBlockIndex, ref nIndexToBlockStart, out yVal1);
                        FindPointBlock(indexLocal2, ref iBlockIndex, ref nIndexToBlockStart, out double yVal2);
                        double deltaY = yVal2 - yVal1;

                        lsqr.NearestX = x;

                        // The nearest index rounds the fraction at 0.5, while the value stays
                        // linearly interpolated.
                        if (fraction < 0.5)
                        {
                            lsqr.NearestDataPointIndex = indexLocal;
                        }
                        else
                        {
                            lsqr.NearestDataPointIndex = indexLocal2;
                        }

                        lsqr.YMin = lsqr.YMax = yVal1 + fraction * deltaY;
                        lsqr.SolveStatus = LineSeriesSolveStatus.OK;

                        return lsqr;
                    }
                }

                // Reached when neighbours share a pixel or when index is the last sample with no
                // successor.
                if (0 <= index && index < m_iActualPointCount)
                {
                    if (yVal1 == float.MaxValue)
                    {
                        yVal1 = GetSampleAtIndex(index);
                    }

                    lsqr.NearestX = x;
                    lsqr.NearestDataPointIndex = index;
                    lsqr.YMin = lsqr.YMax = yVal1;
                    lsqr.SolveStatus = LineSeriesSolveStatus.OK;
                }
            }

            return lsqr;
        }

        /// <summary>
        /// Solves nearest data point at given values.
        /// </summary>
        /// <param name="xValue">X-value</param>
        /// <param name="yValue">Y-value</param>
        /// <param name="nearestSampleXValue">Data sample x-value</param>
        /// <param name="nearestSampleYValue">Data sample y-value</param>
        /// <param name="nearestIndex">Data sample index</param>
        /// <returns>True if nearest point was found, otherwise false</returns>
        public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling SolveNearestSampleByValue() on disposed item.");
            }

            nearestIndex = -1;
            nearestSampleXValue = 0;
            nearestSampleYValue = 0;

            double nearestDistance = double.MaxValue;
            float distanceX;
            float distanceY;
            double nearestDist;

            float[][] aaXYPoints = m_blocks;
            int maxpoints = m_iActualPointCount;

            if (m_axisX == null || m_axisY == null || m_chart == null || m_chart.m_viewXY == null)
            {
                return false;
            }

            // Linear axes use value distances scaled to pixels. Other scales convert each point
            // through the axes so log spacing is measured on screen.
            if (m_axisX.m_scaleType == ScaleType.Linear && m_axisY.m_scaleType == ScaleType.Linear)
            {
                double chartWidthXAxis = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_margins.Left - m_chart.m_viewXY.m_margins.Right;
                // Pixels per x unit across the plot width inside the margins, so x and y distances
                // are comparable.
                double xFactor = chartWidthXAxis / (m_axisX.m_dMaximum - m_axisX.m_dMinimum);

                m_axisY.GetGraphSegmentTopAndHeight(out float clientY, out float clientHeightY);
                
                double chartWidthYAxis = clientHeightY;
                double yFactor = chartWidthYAxis / (m_axisY.m_dMaximum - m_axisY.m_dMinimum);

                float _y;

                // A full linear scan over every sample, so the cost grows with the point count.
                for (int i = 0; i < maxpoints; i++)
                {
                    double dx = ((m_dFirstSampleTimeStamp + i / m_dSamplingFrequency) - xValue) * xFactor;
                    _y = GetSampleAtIndex(i);
                    float dy = (float)((_y - yValue) * yFactor);
                    nearestDist = dx * dx + dy * dy;

                    if (nearestDist < nearestDistance)
                    {
                        nearestDistance = nearestDist;
                        nearestIndex = i;
                    }
                }
            }
            else   // CHANGE CALCULATION areas for logarithmic scaling
            {
                float xValueInCoords = m_axisX.ValueToCoord(xValue, true);
                float yValueInCoords = m_axisY.ValueToCoordNonDPI(yValue);
                float dist;

                float x;
                float y;
                nearestDistance = float.MaxValue;
                for (int i = 0; i < maxpoints; i++)
                {
                    x = m_axisX.ValueToCoord(this.m_dFirstSampleTimeStamp + (i / m_dSamplingFrequency), true);
                    y = GetSampleAtIndex(i);
                    y = m_axisY.ValueToCoordNonDPI(y);
                    distanceX = x - xValueInCoords;
                    distanceY = y - yValueInCoords;
                    dist = distanceX * distanceX + distanceY * distanceY;

                    if (dist < nearestDistance)
                    {
                        nearestDistance = dist;
                        nearestIndex = i;
                    }
                }
            }
            
            if (nearestIndex >= 0)
            {
                float yy = GetSampleAtIndex(nearestIndex);
                nearestSampleYValue = yy;
                nearestSampleXValue = m_dFirstSampleTimeStamp + nearestIndex / m_dSamplingFrequency;

                return true;
            }

            return false;
        }
        #endregion
        #region Methods from IIOSerializable
        /// <summary>
        /// Loads the data from a CSV file. Existing data samples are always dropped.
        /// NOTE: This function does not notify LightningChart Original Owner of old data samples dropped.
        /// Firstly, the X and Y column's separators are detected from the file. One X and Y column-pair may be provided, otherwise only first pair is adopted.
        /// From these values segment's pixel separation and steps are determined. Note that the data needs to be evenly distributed on the X-axis for
        /// the values to be studied correctly.
        /// </summary>
        /// <param name="file">Full path to the file</param>
        /// <param name="separator">Separator type</param>
        /// <returns>True if loaded ok, otherwise false.</returns>
        /// <example>
        /// value1;value2;...;valueN in the CSV file.
        /// </example>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling LoadFromCSV() on disposed item.");
            }

            // A file that cannot be opened returns false before any state changes.
            if (!ChartTools.FileExists(file))
            {
                return false;
            }

            char cValueSepar;
            char cfloatPoint;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cValueSepar, out cfloatPoint);

            double dFirstX = Double.NegativeInfinity;
            bool bFirstSet = false;
            double dLastX = 0;

            var listPointsSingle = new List<float>();
            ChartTools.CsvLineReader helperMethod = (line) =>
            {
                var parts = line.Split(cValueSepar);
                // Only lines with exactly two fields are taken. A header or wider line makes the
                // helper return false for that line.
                if (parts.Length != 2)
                {
                    return false;
                }

                double x = ParseCsvDouble(parts[0]);
                double y = ParseCsvDouble(parts[1]);

                dLastX = x;

                if (!bFirstSet)
                {
                    bFirstSet = true;
                    dFirstX = x;
                }

                listPointsSingle.Add((float)y);
                return true;
            };

            bool bLoadSuccess = ChartTools.ReadCsvFile(file, separator, helperMethod).Item1;

            if (bLoadSuccess)
            {
                // Only time stamp and rate are updated here; the collected values in
                // listPointsSingle are not stored into the blocks in this method.
                m_dFirstSampleTimeStamp = dFirstX;
                // The rate is derived from even spacing. Example: 101 rows from x 0 to 2 gives
                // 100/2 = 50 Hz. One row, or equal first and last x, divides by zero.
                m_dSamplingFrequency = (listPointsSingle.Count - 1) / (dLastX - m_dFirstSampleTimeStamp);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Saves the current data but in type of float only! Does not save the renderable data itself.
        /// </summary>
        /// <param name="file">Full path to the file</param>
        /// <param name="separator">Separator type</param>
        /// <returns>True if saved ok, otherwise false.</returns>
        /// <example>
        /// X1;Y2, X2;Y2, ... ,Xn;Yn in the CSV file.
        /// </example>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling SaveToCSV() on disposed item.");
            }

            float[][] data = m_blocks;
            bool bSaveSuccess = false;
            // The file is deleted first so CreateText starts a new file even when data is empty;
            // only the header-less empty file then results.
            ChartTools.TryDelete(file);

            using (System.IO.StreamWriter sw = System.IO.File.CreateText(file))
            {
                char cValueSepar;
                char cfloatPoint;
                ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cValueSepar, out cfloatPoint);

                if (m_iActualPointCount > 0)
                {
                    sw.WriteLine("X" + cValueSepar + "Y");
                    string line;

                    double x;

                    // Blocks are read from the live start block and the walk wraps around the
                    // ring, so saved order matches the series order.
                    int blockIndex = m_iStartBlockIndexForAllData;
                    int subIndex = m_aSampleIndex[blockIndex];
                    for (int i=0; i < m_iActualPointCount; i++)
                    {
                        x = m_dFirstSampleTimeStamp + i / m_dSamplingFrequency;
                        FindPointBlock(i, ref blockIndex, ref subIndex, out double yValue);
                        line = String.Format("{0}" + cValueSepar + "{1}", ChartTools.DoubleValueToLineCSV(x, cfloatPoint),
                            ChartTools.DoubleValueToLineCSV(yValue, cfloatPoint));

                        sw.WriteLine(line);
                    }
                }

                bSaveSuccess = true;
            }

            return bSaveSuccess;
        }
        #endregion
        #region Events
        internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
        {
            // The delegate is not copied to a local first, so the null test and the call read the
            // event field separately.
            if (OldDataDropped != null)
            {
                OldDataDroppedSampleDataBlockSeriesEventArgs args = new OldDataDroppedSampleDataBlockSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingDataPointMinX;
                args.Series = this;
                OldDataDropped(this, args);
            }
        }
        #endregion
        #region Methods in ITrackable
        /// <summary>
        /// Gets the minimum and maximum value from series corresponding X-value range.
        /// </summary>
        /// <param name="xMin">Minimum x-value</param>
        /// <param name="xMax">Maximum x-value</param>
        /// <returns>False if search is not successful, otherwise true if minimum and maximum values are found.</returns>
        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("SampleDataBlockSeries", "Calling GetMinMax() on disposed item.");
            }

            xMin = 0;
            xMax = 0;

            if (m_iActualPointCount <= 0)
            {
                return false;
            }

            xMin = m_dFirstSampleTimeStamp;
            // Last sample x. Example: first 1, 11 points, 5 Hz gives xMax 3.
            xMax = m_dFirstSampleTimeStamp + (m_iActualPointCount - 1) / m_dSamplingFrequency;

            return true;
        }
        #endregion
    }
}
