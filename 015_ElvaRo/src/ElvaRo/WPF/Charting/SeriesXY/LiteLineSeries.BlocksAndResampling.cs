using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;

using LCRD = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Lite line series. Uses arrays of points as input data: double[N,2].
	/// Can be only used with Linear axis and DirectX11 engine.
	/// </summary>
	[DescriptionAttribute("Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
	[Serializable]
	public class LiteLineSeries :
		BlockSeriesBase<double[,]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
	{
		/// <summary>
		/// Left x of the bin being built; carried across ResampleToBins calls so a bin left open at
		/// the end of the data can be finished on the next update.
		/// </summary>
		[NonSerialized]
		private double m_dBinRangeStartX;
		/// <summary>
		/// Right x of the bin being built, advanced to the x of each point absorbed into the bin.
		/// </summary>
		[NonSerialized]
		private double m_dBinRangeEndX;
		/// <summary>
		/// True when the last resample closed its bin at a bin boundary, so the next call must
		/// rebuild bin state instead of reopening the stored bin.
		/// </summary>
		[NonSerialized]
		private bool m_bNextBinIsEmpty = true;

		//
		#region Construction  --------------------------------
		public LiteLineSeries()
		{
		}

		public LiteLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
			:
			base(owner, axisX, axisY)
		{
		}

		protected override void Construct()
		{
			base.Construct();
		}

		#endregion


		//
		#region Adding points  --------------------------------------------------------
		public int AddPoints(double[,] data, bool invalidateChart)
		{
			return AddBlockData(data, invalidateChart);
		}
		#endregion


		//
		#region Get/Set Point(s)  ------------------------------------
		public PointDouble2D GetPointAtIndex(int index)
		{
			return this[index];
		}
		public PointDouble2D this[int index]
		{
			get
			{
				// The search walks forward from the first live block, whose global start index
				// comes from m_aSampleIndex.
				int startBlockIndex = m_iStartBlockIndexForAllData;
				int iIndexToBlockStart = m_aSampleIndex[startBlockIndex];
				PointDouble2D dataPoint;
				if(GetPointAtIndex(index, ref startBlockIndex, ref iIndexToBlockStart, out dataPoint))
				{
					return dataPoint;
				}
				// Indexes at or beyond m_iPointCount, or past the last non-empty block, end
				// here.
				throw new IndexOutOfRangeException(string.Format("Can't get value at index: {0}.", index));
			}
		}
		#endregion

		#region ILevelTriggable implementation  ---------------------

		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			if(IsDisposed)
				throw new ObjectDisposedException("LiteLineSeries", "Calling SeekTriggerPos() on disposed item.");

			lock(m_lockPointsChanged)
			{
				// Blocks may be reallocated while being modified, so searching during a modify is
				// refused rather than read torn data.
				if(rbndx)
				{
					throw new Exception("Seeking trigger pos during data point modify is forbidden for BlockSeries. Last called  at: " + rbnes);
				}
				int startBlockIndex, indexAtBlock;
				int indexToStart = GetIndexBelowOrAtX(seekStartX, out startBlockIndex, out indexAtBlock);
				// A negative index means no point lies at or below seekStartX, so no trigger can
				// be found.
				if(indexToStart < 0)
				{
					trigPosX = 0;
					return false;
				}
				return SeekTriggerPosInt(out trigPosX, indexToStart, startBlockIndex, trigLevel, seekStartX, seekEndX, edge);
			}
		}
		#endregion

		#region DeletePointsBeforeX  -------------------

		/// <summary>
		/// Delete points before the specified X. Useful when points are being scrolled in and you want to limit memory consumption.
		/// </summary>
		public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
		{
			// The index of the floor point for xValue doubles as the count of points before it,
			// because indexes start at zero.
			int pointCount = this.CalculatePointsToDelete(xValue);
			DeleteDataBeforeX(xValue, pointCount, compactMemory);
		}
		#endregion

		internal override void UpdatePointCountBindableProperty()
		{
			SetValue(PointCountProperty, m_iPointCount);
		}

		internal override double UpdatePointsPerPixel(double xAxisMin, double xAxisMax, float fAvailWidth)
		{
			int firstIndex = SeriesBaseXY.GetNearestIndex(this, xAxisMin, m_iPointCount);
			int lastIndex = SeriesBaseXY.GetNearestIndex(this, xAxisMax, m_iPointCount);
			PointDouble2D firstPoint;
			GetPointAtIndex(firstIndex, out firstPoint);
			PointDouble2D lastPoint;
			GetPointAtIndex(lastIndex, out lastPoint);
			float lastCoord = m_axisX.ValueToCoordPx(lastPoint.m_X, false, null);
			float firstCoord = m_axisX.ValueToCoordPx(firstPoint.m_X, false, null);
			// Points divided by the pixel span, e.g. 1000 indexes over 250 px gives 4.0. With
			// equal coordinates this divides by zero and yields infinity or NaN.
			double pointsPerPixel = (lastIndex - firstIndex) / (lastCoord - firstCoord);
			// A reversed axis gives a negative coordinate span, so the sign is dropped.
			if(pointsPerPixel < 0)
			{
				pointsPerPixel = -pointsPerPixel;
			}
			int pointsPerPixelInt = (int)pointsPerPixel;
			if(pointsPerPixelInt != m_iPointsPerPixel)
			{
				m_iPointsPerPixel = pointsPerPixelInt;
			}
			return pointsPerPixel;
		}

		[DescriptionAttribute("Occurs when old data samples have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;
		[DescriptionAttribute("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteLineSeriesEventArgs e);

		#region DP documentation

		public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(LiteLineSeries), new PropertyMetadata(0));

		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(double[][,]), typeof(LiteLineSeries), new PropertyMetadata(null, PointsChanged));
		internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteLineSeries owner = (LiteLineSeries)d;
			double[][,] sampleBlocks = (double[][,])e.NewValue;
			// Setting the same array instance again is ignored, so changing contents in place
			// needs a new array to take effect.
			if(owner.m_aaSamples == sampleBlocks)
			{
				return;
			}
			owner.SetSeriesData(sampleBlocks, false);
			// Stats read the first x of block 0 and the last x of the last block, so a non-null
			// array must hold at least one block, each non-empty, with x ascending.
			if(sampleBlocks != null)
			{
				owner.m_stat.XMin = sampleBlocks[0][0, 0];
				owner.m_stat.XMax = sampleBlocks[sampleBlocks.GetLength(0) - 1][sampleBlocks[sampleBlocks.GetLength(0) - 1].GetLength(0) - 1, 0];
			}

			owner.SetCurrentValue(LiteLineSeries.PointCountProperty, owner.m_iPointCount);
			owner.SetProperty(32, null);
		}
		/// <summary>
		/// Sets series points. This is a dependency property.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute(@"Sets series points. This is a dependency property.")]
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
		[DescriptionAttribute("Gets added point count.")]
		public int PointCount
		{
			get
			{
				return (int)GetValue(LiteLineSeries.PointCountProperty);
			}
		}

		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			DependencyProperty.Register("LimitYToStackSegment", typeof(LimitYToSegment), typeof(LiteLineSeries), new PropertyMetadata(LimitYToSegment.None, LimitYToStackSegmentChanged_enum));
		internal static void LimitYToStackSegmentChanged_enum(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteLineSeries series = d as LiteLineSeries;
			LimitYToSegment newValue = (LimitYToSegment)e.NewValue;
			// Repeated equal values skip the chart invalidation.
			if(newValue == series.m_eLimitYToSegment)
			{
				return;
			}
			series.m_eLimitYToSegment = newValue;
			series.SetProperty(0, null);
		}
		[DescriptionAttribute("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
		public LimitYToSegment LimitYToStackSegment
		{
			get
			{
				return (LimitYToSegment)GetValue(LimitYToStackSegmentProperty);
			}
			set
			{
				SetValue(LimitYToStackSegmentProperty, value);
			}
		}
		#endregion DP documentation

		#region Implementing Block API  -------------------------------

		// Abstract impl:
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetPointCountInBlock(int blockIndex)
		{
			// Unused slots of the circular block array are null and count as empty, which ends
			// block walks.
			if(m_aaSamples[blockIndex] != null)
			{
				return m_aaSamples[blockIndex].GetLength(0);
			}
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
			PointDouble2D point = new PointDouble2D(
				m_aaSamples[blockIndex][subIndex, 0],
				m_aaSamples[blockIndex][subIndex, 1]);
			return point;
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockLength(double[,] data)
		{
			return data == null ? 0 : data.GetLength(0);
		}

		internal override void CreateEmptyDataArray()
		{
			base.CreateEmptyDataArray();
			// One slot per block; slots are reused circularly and hold null until filled.
			m_aaSamples = new double[m_iBlockCapacity][,];
		}

		protected override Freezable CreateInstanceCore()
		{
			return new LiteLineSeries();
		}

		internal override double GetSeriesXFromIndex(int index)
		{
			return GetDataPoint(index).m_X;
		}

		internal override void UpdateGDIDrawDataAtEngine(double axisMin, double axisMax, int renderBlockLastIndex)
		{
			base.UpdateGDIDrawDataAtEngine(axisMin, axisMax, renderBlockLastIndex);

#pragma warning disable 168
			var colorRD = m_color;
			if(IsHighlighted())
			{
				if(m_mouseHighlight == Highlight.Blink)
				{
					var color = m_Chart.rbiwi;
				}
				else
				{
					InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
				}
			}
#pragma warning restore 168
		}
		#endregion


		#region Data/x-axis calcs  -------------------------
		internal int FindFloorDataIndexForXValueAtBlock(int blockIndex, double x)
		{
			double[,] data = m_aaSamples[blockIndex];
			// x at or below the first sample, including x below the block, clamps to index 0.
			if(x <= data[0, 0])
			{
				return 0;
			}
			else
			{
				int indexOfLast = data.GetLength(0) - 1;
				// x at or beyond the last sample clamps to the last index, which also keeps the
				// search below in range.
				if(data[indexOfLast, 0] <= x)
				{
					return indexOfLast;
				}

				// Finding floor index for x:

				int lowIndex = 0, highIndex = indexOfLast;
				// Invariant: data[lowIndex, 0] <= x. Rounding mid up guarantees lowIndex moves
				// when it changes, so the range always shrinks.
				while(lowIndex != highIndex)
				{
					// "ceil" gives "too high" low index sometimes when lowindex == highindex - 1
					// eg. 7 --- 8 --- 9
					//      l-----m-----h
					// Shifts lowIndex to "8" always and loops forever
					// But it is of no importance since "highIndex" gets shifted to "8" also
					// loop is finite...
					int midIndex = (int)Math.Ceiling(((double)lowIndex + highIndex) / 2);
					if(x < data[midIndex, 0])
					{
						highIndex = midIndex - 1;
					}
					else // data[midIndex, 0] <= x
					{
						lowIndex = midIndex;
					}
				}
				return lowIndex;
			}
		}

		internal override int GetIndexBelowOrAtX(double x, out int blockIndex, out int indexAtBlock)
		{
			// A null first block means no data; block start and index 0 are returned, the caller
			// must check point count separately.
			indexAtBlock = 0;
			// first block is either partially filled or full:
			if(m_aaSamples[m_iStartBlockIndexForAllData] == null || x <= m_aaSamples[m_iStartBlockIndexForAllData][0, 0])
			{
				blockIndex = m_iStartBlockIndexForAllData;
				return 0;
			}

			int lowIndex = m_iStartBlockIndexForAllData;
			int highIndex = rbnew();
			double[,] data = m_aaSamples[highIndex];
			int indexOfLast = data.GetLength(0) - 1;
			// x beyond the newest sample clamps to the very last point.
			if(data[indexOfLast, 0] < x)
			{
				blockIndex = highIndex;
				indexAtBlock = indexOfLast;
				return GetPointCount() - 1;
			}

			// Binary search begin:
			if(lowIndex > highIndex)
			{
				// Search starts from previous to last added block & goes upwards: Circularity!
				if((m_aaSamples[0][0, 0] <= x)
					&& (x <= m_aaSamples[highIndex][m_aaSamples[highIndex].GetLength(0) - 1, 0]))
				{
					lowIndex = 0;
				}
				else
				{
					highIndex = m_iBlockCapacity - 1;
				}
			}
			while(lowIndex != highIndex)
			{
				// "ceil" gives "too high" low index sometimes when lowindex == highindex - 1
				// eg. 7 --- 8 --- 9
				//      l-----m-----h
				// Shifts lowIndex to "8" always and loops forever
				// But it is of no importance since "highIndex" gets shifted to "8" also
				// loop is finite...
				int midIndex = (int)Math.Ceiling(((double)lowIndex + highIndex) / 2);
				if(x < m_aaSamples[midIndex][0, 0])
				{
					highIndex = midIndex - 1;
				}
				else
				{
					lowIndex = midIndex;
				}
			}
			blockIndex = lowIndex;
			indexAtBlock = FindFloorDataIndexForXValueAtBlock(blockIndex, x);
			// Global index = points before the block + offset inside it.
			return m_aSampleIndex[blockIndex] + indexAtBlock;
		}

		internal override int CalculatePointsToDelete(double xValue)
		{
			int startBlockIndex, indexAtBlock;
			return GetIndexBelowOrAtX(xValue, out startBlockIndex, out indexAtBlock);
		}
		#endregion Data/x-axis calcs

		#region IDataReader --------------------------------
		double IDataReader.getX(int index)
		{
			PointDouble2D dataPoint;
			if(GetPointAtIndex(index, out dataPoint))
			{
				return dataPoint.m_X;
			}
			return double.NaN;
		}
		double IDataReader.getY(int index)
		{
			double value;
			if(GetValueAtIndex(index, out value))
			{
				return value;
			}
			return double.NaN;
		}
		int IDataReader.getPointCount()
		{
			return m_iPointCount;
		}
		#endregion IDataReader

		#region XFactor & XOffset calcs  --------------------------------------------
		/// <summary> Assumes Linear X-Axis and no packing </summary>
		internal override float CalculateXFactorNonPacked(float relativeWidth, double axisRange, float clientWidth)
		{
			return 2f / (clientWidth);
		}

		/// <summary> Assumes Linear X-Axis and non-packing</summary>
		internal override float CalculateXOffsetNonPacked(float clientWidth, float relativeWidth, float xEdge, double axisValue, double axisMin, double axisRange, float xFactor)
		{
			return -1f + (float)(2.0 * (xEdge / clientWidth + ((axisValue - axisMin) / axisRange) * relativeWidth));
		}
		#endregion


		#region Non-vectorized MaxMinYFromXRange  -------------------------------------
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if(IsDisposed)
				throw new ObjectDisposedException("LiteLineSeries", "Calling GetMinMaxFromXRange() on disposed item.");
			// using GetIndexBelowOrAtX inveitably causes one iteration too much
			// because there is conditional test (indexAtBlock <= indexOfLast) in it,
			// but these linewise solvers are not performance critical
			int startBlockIndex, indexAtBlock;
			int relativeBegin = GetIndexBelowOrAtX(xRangeMin, out startBlockIndex, out indexAtBlock);
			// A negative floor index is treated as starting from the first point.
			if(relativeBegin < 0)
			{
				relativeBegin = 0; // No points above
				startBlockIndex = 0;
				indexAtBlock = 0;
			}
			// With no point matched, or with ignoreZeros and all zeros, yMin stays double.MaxValue
			// and yMax double.MinValue while true is still returned.
			double yMinTemp = double.MaxValue;
			double yMaxTemp = double.MinValue;

			double y;
			int startBlockIndexTmp, indexAtBlockTmp;
			int relativeEnd = GetIndexBelowOrAtX(xRangeMax, out startBlockIndexTmp, out indexAtBlockTmp);

			int indexToBlockStart;
			indexToBlockStart = m_aSampleIndex[startBlockIndex];

			// relativeEnd is the floor point of xRangeMax, so the point just after xRangeMax is
			// not included.
			for(int i = relativeBegin; i <= relativeEnd; i += 1)
			{
				if(GetYValueAtIndex(i, ref startBlockIndex, ref indexToBlockStart, out y))
				{
					if(ignoreZeros == false || y != 0)
					{
						if(yMaxTemp < y)
						{
							yMaxTemp = y;
						}
						if(y < yMinTemp)
						{
							yMinTemp = y;
						}
					}
				}
			}
			yMin = yMinTemp;
			yMax = yMaxTemp;
			return true;
		}
		#endregion Non-vectorized MaxMinYFromXRange


		#region GetPointAtIndex  ----------------------------------------------------

		internal override bool GetPointAtIndex(int index, ref int startBlockIndex, ref int indexToBlockStart, out PointDouble2D value)
		{
			value = new PointDouble2D(double.NaN, double.NaN);
			// Rejects indexes past the point count before walking blocks.
			if(m_iPointCount <= index)
			{
				return false;
			}
			int blockIndex = startBlockIndex;
			int blockCount = GetPointCountInBlock(blockIndex);
			// Walks forward from the cached block, wrapping at m_iBlockCapacity. startBlockIndex
			// and indexToBlockStart are updated so sequential callers resume without rescanning;
			// index must not be below indexToBlockStart.
			while(0 < blockCount)
			{
				if(index < (indexToBlockStart + blockCount))
				{
					startBlockIndex = blockIndex;
					value = GetSeriesDataPointFromBlock(blockIndex, (index - indexToBlockStart));
					return true;
				}
				indexToBlockStart = indexToBlockStart + blockCount;
				blockIndex++;
				if(m_iBlockCapacity <= blockIndex)
				{
					blockIndex = 0;
				}
				blockCount = GetPointCountInBlock(blockIndex);
			}
			return false;
		}
		#endregion GetPointAtIndex


		#region ResampleToBins  ---------------------------
		/// <summary> Assumes LinearAxisX ! </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override bool ResampleToBins(double axisMax, ref int srcIndex, ref int dstBinPointIndex, ref bool allPointsRead, int sourceIndexForUpdatedData, int maxBinPointIndex,
			ref double highY, ref double lowY, ref int indexOfHigh, ref int indexOfLow)
		{
			double[] xValues;
			m_axisX.CoordsToValues(
				new int[] { (int)m_axisX.m_activeAxisRange.DrawRectangle.Left, (int)m_axisX.m_activeAxisRange.DrawRectangle.Right }, out xValues, false);

			// x span of one pixel, e.g. axis 0..1000 over 500 px gives 2.0 per bin. Bins are one
			// pixel wide.
			double waveSpanAt1Px = (xValues[1] - xValues[0]) / m_axisX.m_activeAxisRange.DrawRectangle.Width;
			if(waveSpanAt1Px < 0)
			{
				waveSpanAt1Px = -waveSpanAt1Px;
			}
			// StartBin XMax = 110: startBinXMin = 100
			double startX;
			double maxY;
			double minY;
			// The previous bin was left open, so its stored high and low x are restored and
			// filling continues where it stopped.
			if(m_bNextBinIsEmpty == false && !double.IsNaN(rbndh))
			{
				// Column 1 of the stored bin is compared with lowY to tell which of columns 0 and
				// 2 held the low point's x.
				if(lowY == m_aBinPoints[m_iBinIndexActive, 1])
				{
					minY = m_aBinPoints[m_iBinIndexActive, 0]; // XLow
					maxY = m_aBinPoints[m_iBinIndexActive, 2]; // XHigh
				}
				else
				{
					minY = m_aBinPoints[m_iBinIndexActive, 2]; // XLow
					maxY = m_aBinPoints[m_iBinIndexActive, 0]; // XHigh
				}
				startX = rbndh - waveSpanAt1Px;
			}
			else
			{
				// First bin at the end not completed, or mouse highlight
				// reading & resample result in undesired bins => re-computing:
				if(double.IsNaN(rbndh))
				{
					startX = GetSeriesXFromIndex(srcIndex);
					rbndh = startX + waveSpanAt1Px;
				}
				else
				{
					startX = rbndh - waveSpanAt1Px;
				}
				// indexOfHigh/Low may be equal "indexSourceToResample" if new point was the highest so far...
				// eg, getting overwritten...
				if(indexOfLow == srcIndex)
				{
					minY = startX; // XLow
				}
				else
				{
					minY = GetSeriesXFromIndex(indexOfLow); // XLow
				}
				if(indexOfHigh == srcIndex)
				{
					maxY = startX;
				}
				else
				{
					maxY = GetSeriesXFromIndex(indexOfHigh); // XHigh
				}
				m_dBinRangeStartX = startX;
				m_dBinRangeEndX = startX;
				// After an earlier update the previous bin was closed, so writing moves to the
				// next slot, wrapping to 0 past maxBinPointIndex.
				if(0 <= rbneh)
				{
					dstBinPointIndex++;
					if(maxBinPointIndex < dstBinPointIndex)
					{
						dstBinPointIndex = 0;
					}
				}
			}
			allPointsRead = false;
			while((srcIndex < m_iPointCount) && (allPointsRead == false))
			{
				// Loop until reached next bin:
				bool dataEnd = true;
				PointDouble2D tmpPoint = new PointDouble2D();
				// Absorbs points while they fall below the bin boundary, tracking the high and low
				// y and their x.
				while(startX < rbndh)
				{
					if(GetPointAtIndex(srcIndex, ref m_iStartBlockIndexForReader, ref m_iIndexToBlockStartForReader, out tmpPoint))
					{
						if(rbndh <= tmpPoint.m_X)
						{
							break;
						}
						m_dBinRangeEndX = tmpPoint.m_X;
						double y = tmpPoint.m_Y;
						if(highY < y)
						{
							highY = y;
							indexOfHigh = srcIndex;
							maxY = tmpPoint.m_X;
						}
						else if(y < lowY)
						{
							lowY = y;
							indexOfLow = srcIndex;
							minY = tmpPoint.m_X;
						}
						srcIndex++;
					}
					else
					{
						allPointsRead = true;
						dataEnd = false;
						break;
					}
				}
				// No new points since the last update; nothing is written.
				if((allPointsRead == true) && (sourceIndexForUpdatedData == srcIndex))
				{
					return false;
				}
				UpdateBinPointsAndIncreaseIndex(ref dstBinPointIndex, m_dBinRangeStartX, m_dBinRangeEndX, maxBinPointIndex, maxY, highY, minY, lowY, false);
				rbneh = srcIndex;
				// dataEnd false means data ran out mid-bin, so the bin stays open for the next
				// call.
				m_bNextBinIsEmpty = dataEnd;
				if(dataEnd == false)
				{
					break;
				}
				// New bin
				rbndh += waveSpanAt1Px;
				{
					// The point that crossed the boundary opens the new bin and is consumed here.
					highY = lowY = tmpPoint.m_Y;
					double tmpX = tmpPoint.m_X;
					startX = tmpX;
					maxY = tmpX;
					minY = tmpX;
					indexOfLow = indexOfHigh = srcIndex;
					// A gap in x wider than one bin moves the boundary to one pixel past the new
					// point instead of emitting empty bins.
					if(rbndh < startX)
					{
						rbndh = startX + waveSpanAt1Px;
					}
					srcIndex++;
					m_dBinRangeStartX = startX;
					m_dBinRangeEndX = startX;
					// Past the axis maximum no more bins are needed; the opened bin is written and
					// the loop ends.
					if(axisMax < startX)
					{
						// Mouse over can end search at last bin:
						UpdateBinPointsAndIncreaseIndex(ref dstBinPointIndex, m_dBinRangeStartX, m_dBinRangeEndX, maxBinPointIndex, maxY, highY, minY, lowY, false);
						break;
					}
				}
			}
			return (sourceIndexForUpdatedData != srcIndex);
		}
		#endregion ResampleToBins

		internal override void RefreshRenderingData(double minimum, double maximum, int sweepPageIndex, int sweepPageCount, ref LCRD.ColorRD[] aColors, ref float[][] aaOffsetAndFactor, ref double[][,] aaResampledDoubleData,
			ref Single[][][] aaaSeriesOrigDataFloatSampleBlocks, ref Single[][][,] aaaSeriesOrigDataFloatPointBlocks, ref double[][][,] aaaSeriesOrigDataDoublePointBlocks, int availableWidth, bool xReversed, LCRD.MultiSeriesCommonProperties properties, bool isGdi, int seriesIndex, bool grabVisible)
		{
			base.RefreshRenderingData(minimum, maximum, sweepPageIndex, sweepPageCount, ref aColors, ref aaOffsetAndFactor, ref aaResampledDoubleData,
				ref aaaSeriesOrigDataFloatSampleBlocks, ref aaaSeriesOrigDataFloatPointBlocks, ref aaaSeriesOrigDataDoublePointBlocks, availableWidth, xReversed, properties, isGdi, seriesIndex, grabVisible);
			// Packed rendering uses resampled bins, so raw blocks are not passed; unpacked
			// rendering passes the raw blocks directly.
			if(rbneg)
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
				aaaSeriesOrigDataDoublePointBlocks[seriesIndex] = m_aaSamples;
			}
			properties.AxisFactor[seriesIndex, 0] = rbned;
		}

		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			if(0 < m_iPointCount)
			{
				xMin = m_aaSamples[m_iStartBlockIndexForAllData][0, 0];
				// Last live block of the circular array, e.g. start 6, 3 blocks, capacity 8 gives
				// block 0.
				int lastAddedBlockIndex = ((m_iStartBlockIndexForAllData + rbncs) - 1) % m_iBlockCapacity;
				xMax = m_aaSamples[lastAddedBlockIndex][m_aaSamples[lastAddedBlockIndex].GetLength(0) - 1, 0]; // xvalue at last point (y ignored)
				return true;
			}
			xMin = 0;
			xMax = 0;
			return false;
		}

		internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
		{
			if(OldDataDropped != null)
			{
				OldDataDroppedLiteLineSeriesEventArgs args = new OldDataDroppedLiteLineSeriesEventArgs()
				{
					DroppedBeforeX = droppedBeforeX,
					ExistingDataPointMinX = existingDataPointMinX,
					Series = this
				};
				OldDataDropped(this, args);
			}
		}

		/// <summary> Solves the Y coordinate at the specified X coordinate. NaN if no result could be found. </summary>
		/// <param name="useDIP">Sets if the X-Coordinate is in DIP-units (true) or in pixels (false)</param>
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			return SolveYCoordAtXCoordInt(x, -1, useDIP);
		}

		/// <summary> Solves the y value at the specified x value. </summary>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			if(this.IsDisposed)
				throw new ObjectDisposedException("LiteLineSeries", "Calling SolveYValueAtXValue() on disposed item.");

			LineSeriesValueSolveResult res = new LineSeriesValueSolveResult();
			res.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			res.NearestX = double.NaN;

			if(m_axisX == null || m_iPointCount < 1)
			{
				return res;
			}

			lock(this.m_lockPointsChanged)
			{
				if(this.rbndx)
				{
					throw new Exception("SolveYValueAtXValue during data point modify is forbidden for LiteLineSeries. Last called at: " + rbnes);
				}
				// Sample is not a point/bin in non-block series: must be in span of single sample:
				if(x < this.m_aaSamples[this.m_iStartBlockIndexForAllData][0, 0])
				{
					return res;
				}
				else
				{
					int indexOfLastBlock = rbnew();
					if(this.m_aaSamples[indexOfLastBlock][this.m_aaSamples[indexOfLastBlock].GetLength(0) - 1, 0] < x)
					{
						return res;
					}
				}

				// Not on range: the point is relevant for wave series and could be on screen, but
				// it's left out from this point because no guarantee of new points on that direction
				// and target x existong inside wanted min-max span:

				int blockIndex;
				int indexAtBlock;
				int indexBelowOrAtY = GetIndexBelowOrAtX(x, out blockIndex, out indexAtBlock);
				if(indexBelowOrAtY < 0)
				{
					return res;
				}
				PointDouble2D pAtIndex = this.GetSeriesDataPointFromBlock(blockIndex, indexAtBlock);
				if(pAtIndex.m_X == x)
				{
					res.SolveStatus = LineSeriesSolveStatus.OK;
					res.NearestX = pAtIndex.m_X;
					res.NearestDataPointIndex = indexBelowOrAtY;
					res.YMin = res.YMax = pAtIndex.m_Y;
					return res;
				}
				if(indexBelowOrAtY + 1 < m_iPointCount)
				{
					PointDouble2D pNext = this.GetDataPoint(indexBelowOrAtY + 1);
					// A NaN x in the next point is taken as a break in the line, so the left
					// point's y is used unchanged.
					if(double.IsNaN(pNext.m_X))
					{
						res.SolveStatus = LineSeriesSolveStatus.OK;
						res.NearestX = x;
						res.NearestDataPointIndex = indexBelowOrAtY;
						res.YMin = res.YMax = pAtIndex.m_Y;
					}
					else
					{
						double xDelta = pNext.m_X - pAtIndex.m_X;
						double yDelta = pNext.m_Y - pAtIndex.m_Y;
						// Ties go to the next point. The y is still linearly interpolated, e.g.
						// (0,0),(10,20) at x=4 gives 8.
						if(Math.Abs(pAtIndex.m_X - x) < Math.Abs(pNext.m_X - x))
						{
							res.NearestX = pAtIndex.m_X;
							res.NearestDataPointIndex = indexBelowOrAtY;
						}
						else
						{
							res.NearestX = pNext.m_X;
							res.NearestDataPointIndex = indexBelowOrAtY + 1;
						}
						res.YMin = res.YMax = pAtIndex.m_Y + (x - pAtIndex.m_X) / xDelta * yDelta;
						res.SolveStatus = LineSeriesSolveStatus.OK;
					}
				}
				else
				{
					// Exact last point or no successor: its own y is returned.
					res.SolveStatus = LineSeriesSolveStatus.OK;
					res.NearestX = pAtIndex.m_X;
					res.NearestDataPointIndex = indexBelowOrAtY;
					res.YMin = res.YMax = pAtIndex.m_Y;
				}
			}

			return res;
		}
	}
}
