/*
 * Stores a line series as a ring of double[N,2] blocks in m_points (column 0 is X, column 1 is Y),
 * walked by global sample index with wrap-around at m_nExpandAmount and starting at
 * m_iStartBlockIndexForAllData. Lookups by X use a binary search over block first-X values, then
 * another inside the chosen block. Rendering first sets m_nRenderingSkip in UpdatePointsPerPixel.
 * ResampleToBins then folds samples into pixel-wide min/max bins, carrying
 * m_nextRenderingTriggerPointX and the m_temp fields between calls so a later pass continues the
 * open bin. Public queries such as SeekTriggerPos and SolveYValueAtXValue check disposal first and
 * then take internalSeriesLockObj.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.
	/// </summary>
	[Serializable]
	[Description("Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
	public class LiteLineSeries : BlockSeriesBase<double[,]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal int m_nLastPoint;
		/// <summary>
		/// Truncated points-per-pixel ratio from UpdatePointsPerPixel, never below 1;
		/// ResampleToBins copies it into m_renderingSegmentDistance before walking samples.
		/// </summary>
		internal int m_nRenderingSkip;
		internal int m_nStartPoint;
		/// <summary>
		/// X value at which the open resampling bin closes; NaN means no bin is open, so
		/// ResampleToBins starts the first bin at the X of segStartSampleIndex.
		/// </summary>
		internal double m_nextRenderingTriggerPointX;
		/// <summary>
		/// Ring of point blocks sized m_nExpandAmount by InitContainers; a null slot counts as zero
		/// points in GetPointCountInBlock and GetBlockLength.
		/// </summary>
		internal double[][,] m_points;
		/// <summary>
		/// Sample index ResampleToBins reached on its last pass; when it is not negative, a fresh
		/// pass advances renderPointIndex by one first.
		/// </summary>
		internal int m_renderingPointsLimitSegmentIndex;
		/// <summary>
		/// Set to m_nRenderingSkip at the start of a resampling pass, to 0 when a bin closes, and
		/// to m_renderingMinDX - 1 when the pass ends.
		/// </summary>
		internal int m_renderingSegmentDistance;

		[NonSerialized]
		private double m_tempSegmentStart;
		[NonSerialized]
		private double m_tempSegmentStartInDx;
		[NonSerialized]
		private bool m_alwaysOffEnsureFirstPoint = true;

		#region Methods

		#region Constructors

		/// <summary>
      /// LiteLineSeries default constructor.
      /// </summary>
      public LiteLineSeries()
			: base()
		{ 
		}

		/// <summary>
		/// LiteLineSeries constructor.
		/// </summary>
		/// <param name="owner">Owner Chart.</param>
		/// <param name="axisX">X axis to use with this Series.</param>
		/// <param name="axisY">Y axis to use with this Series.</param>
		public LiteLineSeries(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner, axisX, axisY)
		{  
		
		}

		#endregion

		/// <summary>
		/// Constructs series.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
		}

		/// <summary>
		/// Only acts on a disposed series whose chart is still reachable, removing the node from
		/// the view's lite line list; node must be a LiteLineSeries or the cast throws.
		/// </summary>
		internal override void rbriy(ChartNode node)
		{
			if (IsDisposed && this.m_chartRD != null && this.m_chartRD.Chart != null)
			{
				if (this.m_chartRD.Chart.m_viewXY.m_listLiteLineSeries != null)
				{
					this.m_chartRD.Chart.m_viewXY.m_listLiteLineSeries.Remove((LiteLineSeries)node);
				}
			}
		}

		/// <summary>
		/// Adds X, Y coordinates as points to the series. Note: Points being added must be X, Y ordered.
		/// </summary>
		/// <param name="data">The points being added.</param>
		/// <param name="invalidateChart">Whether or not ChartXY should be invalidated after the operation.</param>
		/// <returns>Count of points added till now.</returns>
		public int AddPoints(double[,] data, bool invalidateChart)
		{
			return __AddDataBlock(data, invalidateChart);
		}

			/// <summary>
		/// Returns the coordinates from defined index of the series. Functions the same way as the indexer.
		/// </summary>
		/// <param name="index">Wanted samples index.</param>
		/// <returns>PointDouble2D.</returns>
		public PointDouble2D GetPointAtIndex(int index)
		{
			return this[index];
		}

		/// <summary>
		/// Returns the coordinates from desired index of the series.
		/// </summary>
		/// <param name="index">Wanted points index.</param>
		/// <returns>PointDouble2D.</returns>
		public PointDouble2D this[int index]
		{
			get
			{
				PointDouble2D pnt;
				// Unlike IDataReader.getX, which answers NaN, an index that __TryGetPoint rejects
				// throws here.
				if (__TryGetPoint(index, out pnt))
				{
					return pnt;
				}
				else
				{
					throw new IndexOutOfRangeException(string.Format("Index {0} was out of range.", index));
				}
			}
		}

		/// <summary>
		/// Seek for a specific level trigger position.
		/// </summary>
		/// <param name="trigPosX">Found position X.</param>
		/// <param name="trigLevel">Trigger level.</param>
		/// <param name="seekStartX">Seek X start.</param>
		/// <param name="seekEndX">Seek X end.</param>
		/// <param name="edge">Trigger edge.</param>
		/// <returns>True, if a trigger position was found.</returns>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			// Disposal is checked outside the lock, and m_bIsDisposing is checked again inside it,
			// so a clear that begins while this call waits is also refused.
			if (IsDisposed)
			{
				throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "SeekTriggerPos failed since series was disposed.");
			}

			lock (internalSeriesLockObj)
			{
				if (m_bIsDisposing)
				{
					throw new Exception("SeekTriggerPos is not allowed when DataManager is starting to clear data in " + m_assemblyStamp);
				}
				int i, j;
				// Only the global index and block i are passed on; a negative index means no start
				// sample matched seekStartX, so the search ends with trigPosX = 0.
				int nStartPoint = GetPointIndex(seekStartX, out i, out j);
				if (nStartPoint < 0)
				{
					trigPosX = 0;
					return false;
				}
				return __SeekTriggerPos(out trigPosX, nStartPoint, i, trigLevel, seekStartX, seekEndX, edge);
			}
		}

		/// <summary>
		/// Clears points with lower than defined X values, but still preserves the point before (X, Y)
		/// of the first points (X>X-value) for faster processing (the point before defines the beginning
		/// of the series and the rest of the points could be being processed without checking the segments).
		/// </summary>
		/// <param name="xValue">Points with lower than this value are deleted.</param>
		/// <param name="compactMemory">True if Garbage Collector should be forced to free memory.</param>
		public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
		{
			__DeletePointsBeforeX(xValue, compactMemory);
		}

		#endregion

		/// <summary>
		/// Estimates how many samples fall on one pixel between X values from and to, and stores
		/// the truncated ratio as the rendering skip.
		/// </summary>
		internal override double UpdatePointsPerPixel(double from, double to, float thickNess)
		{
			//Get first point
			int fromIndex = SeriesBaseXY.__FindPointIndex(this, from, m_iPointCount);
			int toIndex = SeriesBaseXY.__FindPointIndex(this, to, m_iPointCount);

			// With both ends on the same sample there is no span to measure, so the base estimate
			// is used.
			if (toIndex == fromIndex) return base.UpdatePointsPerPixel(from, to, thickNess);

			if (0 < fromIndex) 
			{
				double fromValueX = GetPointAtIndex(fromIndex).X;
				// Moves fromIndex down while the point read still has the starting X, so runs of
				// equal X at the start of the range are taken into the count; it stops at index 0.
				for (PointDouble2D lastPnt = GetPointAtIndex(fromIndex - 1); lastPnt.X == fromValueX && 0 < fromIndex; fromIndex--, lastPnt = GetPointAtIndex(fromIndex))
				{
				}
			}
			if (toIndex < m_iPointCount - 1)
			{
				double toValueX = GetPointAtIndex(toIndex).X;
				// Same as above for the end: toIndex moves up through equal-X neighbours, stopping
				// at the last point.
				for (PointDouble2D nextPnt = GetPointAtIndex(toIndex + 1); nextPnt.X == toValueX && toIndex < m_iPointCount - 1; toIndex++, nextPnt = GetPointAtIndex(toIndex))
				{
				}
			}

			PointDouble2D fromPnt, toPnt;
			__TryGetPoint(fromIndex, out fromPnt);
			__TryGetPoint(toIndex, out toPnt);
			// Positions are pixel coordinates, so the ratio below is samples per pixel.
			float toX = m_axisX.ValueToPosition(toPnt.X, false, null);
			float fromX = m_axisX.ValueToPosition(fromPnt.X, false, null);

			// Example: fromIndex 100, toIndex 1100, fromX 0, toX 500 gives 1000 / 500 = 2.0, so
			// every second sample per pixel; a reversed axis gives a negative width, hence the
			// sign flip.
			double segLenRatio = (toIndex - fromIndex) / (toX - fromX);
			if (segLenRatio < 0)
			{
				segLenRatio = -segLenRatio;
			}
			// Ratios under 1 (sparse data, such as 0.4) truncate to 0 and are raised to 1 so the
			// skip is always at least one sample.
			int newSkipInd = (int)segLenRatio;
			if (newSkipInd < 1)
			{
				newSkipInd = 1;
			}
			if (newSkipInd != m_nRenderingSkip)
			{
				m_nRenderingSkip = newSkipInd;
			}
			return segLenRatio;
		}

		#region SeriesBase implementation

		/// <summary>
		/// Returns the X (column 0) of the last row in block p, not a Y; a null or empty block
		/// throws.
		/// </summary>
		internal override double GetMinMaxFromLastSegment(int p)
		{
			double[,] dataBlock = m_points[p];
			return dataBlock[dataBlock.GetLength(0) - 1, 0];
		}

		/// <summary>
		/// Returns the size of the oldest block; in rolling mode it also moves m_nLastPoint and
		/// m_nStartPoint down by that size, so each call shifts them again.
		/// </summary>
		internal override int GetOrganizedPointCount()
		{
			int nCount = GetPointCountInBlock(m_iStartBlockIndexForAllData);
			if (m_bRollingMode)
			{
				m_nLastPoint -= nCount;
				m_nStartPoint -= nCount;
			}
			return nCount;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetPointCountInBlock(int block)
		{
			if (m_points[block] != null)
				return m_points[block].GetLength(0);
			return 0;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override double GetYValue(int block, int index)
		{
			// Column 1 of a block row is Y; the index is not checked beyond the array's own
			// bounds.
			return m_points[block][index, 1];
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D GetSeriesDataPointFromBlock(int block, int indexInBlock)
		{
			return new PointDouble2D(m_points[block][indexInBlock, 0], m_points[block][indexInBlock, 1]);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockLength(double[,] oldestData)
		{
			if (oldestData != null)
			{
				return oldestData.GetLength(0);
			}
			return 0;
		}

		internal override void InitContainers()
		{
			base.InitContainers();
			// The base containers are set up first, then all m_nExpandAmount block slots start as
			// null, which drops any earlier blocks.
			m_points = new double[m_nExpandAmount][,];
		}

		internal override double GetSeriesXFromIndex(int index)
		{
			return __GetPoint(index).X;
		}

		internal override void UpdateGDIDrawDataAtEngine(double newFrom, double newTo, int newSeries)
		{
			base.UpdateGDIDrawDataAtEngine(newFrom, newTo, newSeries);
		}

		/// <summary>
		/// Binary search for the last row of block p whose X is at or below x; an x before the
		/// first X also returns 0. Rounding mid up makes nLow = mid always progress. Example: X =
		/// 0,10,20,30 and x = 25 gives mid 2 (nLow 2), then mid 3 (nHigh 2), so the result is 2.
		/// </summary>
		internal int GetRightMostPointIndex(int p, double x)
		{
			double[,] points = m_points[p];
			if (x <= points[0, 0])
			{
				return 0;
			}
			int nHigh = points.GetLength(0) - 1;
			if (points[nHigh, 0] <= x)
			{
				return nHigh; //Equals or after last point
			}
			int nLow = 0;
			while (nLow != nHigh)
			{
				int mid = (int)Math.Ceiling(((double)nLow + (double)nHigh) / 2);
				if (x < points[mid, 0])
				{
					nHigh = mid - 1;
				}
				else
				{
					nLow = mid;
				}
			}

			return nLow;
		}

		/// <summary>
		/// Maps x to the global index of the last sample at or below it, and also returns its block
		/// and row; an x at or before the oldest first X gives 0, and one past the newest last X
		/// gives the final sample.
		/// </summary>
		internal override int GetIndexBelowOrAtX(double x, out int globalBlockIndex, out int localBlockIndex)
		{
			localBlockIndex = 0;
			if (m_points[m_iStartBlockIndexForAllData] == null || x <= m_points[m_iStartBlockIndexForAllData][0, 0])
			{
				globalBlockIndex = m_iStartBlockIndexForAllData;
				return 0;
			}

			int nLow = m_iStartBlockIndexForAllData;
			int nHigh = __GetLastPointBlock();
			int count = m_points[nHigh].GetLength(0);
			if (m_points[nHigh][count - 1, 0] < x)
			{
				globalBlockIndex = nHigh;
				localBlockIndex = count - 1;
				return __GetTotalPointCount() - 1;
			}

			// The ring has wrapped when the newest block sits before the start block; the search
			// is then limited to slots 0..nHigh when x lies in that wrapped part, or to nLow..end
			// of ring otherwise.
			if (nHigh < nLow)
			{
				if (m_points[0][0, 0] <= x && x <= m_points[nHigh][m_points[nHigh].GetLength(0) - 1, 0])
				{
					nLow = 0;
				}
				else
				{
					nHigh = m_nExpandAmount - 1;
				}
			}

			// Same rounding-up binary search as GetRightMostPointIndex, but over each block's
			// first X, so nLow ends on the block whose start is at or below x.
			while (nLow != nHigh)
			{
				int mid = (int)Math.Ceiling(((double)nLow + (double)nHigh) / 2);
				if (x < m_points[mid][0, 0])
				{
					nHigh = mid - 1;
				}
				else
				{
					nLow = mid;
				}
			}

			globalBlockIndex = nLow;
			localBlockIndex = GetRightMostPointIndex(globalBlockIndex, x);
			// m_nPointBlockSampleIndexFirst gives the global index of a block's first sample;
			// adding the row gives the global index.
			return m_nPointBlockSampleIndexFirst[globalBlockIndex] + localBlockIndex;
		}

		/// <summary>
		/// The count to delete is the global index GetPointIndex finds for x; block and row are
		/// discarded.
		/// </summary>
		internal override int CalculatePointsToDelete(double x)
		{
			int p, localInBlock;
			return GetPointIndex(x, out p, out localInBlock);
		}

		/// <summary>
		/// Out-of-range indexes give NaN instead of throwing.
		/// </summary>
		double IDataReader.getX(int index)
		{
			PointDouble2D pnt;
			if (__TryGetPoint(index, out pnt))
			{
				return pnt.X;
			}
			else
			{
				return double.NaN;
			}
		}

		double IDataReader.getY(int index)
		{
			double y;
			if (__TryGetYValue(index, out y))
			{
				return y;
			}
			else
			{
				return double.NaN;
			}
		}

		int IDataReader.getPointCount()
		{
			return m_iPointCount;
		}

		internal override float CalculateXFactorNonPacked(float sizeX, double rangeX, float offset)
		{
			// Only offset is used; offset 0 makes this float division yield infinity.
			return 2 / offset;
		}

		internal override float CalculateXOffsetNonPacked(float x, float sizeX, float offset, double rangeY, double axisYMin, double sizeY, float yMin)
		{
			// Example: offset 10, x 100, rangeY 5, axisYMin 0, sizeY 10, sizeX 2 gives -1 + 2 *
			// (0.1 + 1) = 1.2.
			return -1f + (float)(2d * ((offset / x) + ((rangeY - axisYMin) / sizeY * sizeX)));
		}

		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if (this.IsDisposed)
			{
				throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "GetMinMaxFromXRange failed.");
			}
			else
			{
				int block0, index0 ;
				int totalSamplesAt0 = this.GetPointIndex(xRangeMin, out block0, out index0);
				// A start X that finds no sample is clamped to the first sample of block 0.
				if (totalSamplesAt0 < 0)
				{
					totalSamplesAt0 = 0;
					block0 = 0;
					index0 = 0;
				}

				// Sentinels: if no sample qualifies, or the end index is negative so the loop
				// never runs, the method still returns true with yMin = MaxValue and yMax =
				// MinValue.
				yMin = double.MaxValue;
				yMax = double.MinValue;

				double yValue;

				int index1, block1;
				int totalSamplesAt1 = GetPointIndex(xRangeMax, out block1, out index1);
				// The block and global index act as a read cursor that TryGetYValue moves forward,
				// so each sample is not searched for from scratch.
				int globalSampleIndex = m_nPointBlockSampleIndexFirst[block0] + index0;
				for (int iSample = totalSamplesAt0; iSample <= totalSamplesAt1; iSample++)
				{
					if (this.TryGetYValue(iSample, ref block0, ref globalSampleIndex, out yValue))
					{
						// With ignoreZeros, only values exactly equal to 0 are skipped.
						if (!ignoreZeros || (yValue != 0))
						{
							if (yValue > yMax)
							{
								yMax = yValue;
							}
							if (yValue < yMin)
							{
								yMin = yValue;
							}
						}
					}
				}

				return true;
			}
		}

		#endregion

		#region Rolling overrides

		/// <summary>
		/// Reads sample index with a cursor: block is where to start and indexInBlock is that
		/// block's first global index. The cursor must not be past index, or the local offset goes
		/// negative. Example: blocks of 100, cursor (0, 0), index 250: the cursor moves to (1,
		/// 100), then (2, 200), and the point is row 50 of block 2.
		/// </summary>
		internal override bool GetPointAtIndex(int index, ref int block, ref int indexInBlock, out PointDouble2D pnt)
		{
			pnt = new PointDouble2D(double.NaN, double.NaN);
			// pnt stays NaN,NaN on every false return.
			if (m_iPointCount <= index) return false;

			int iBlock = block;

			//Take the amount of points in current block
			int samplesInBlockCount = GetPointCountInBlock(iBlock);

			// An empty or null block ends the walk, so a gap in the ring is read as the end of
			// data.
			while (0 < samplesInBlockCount)
			{
				if (index < indexInBlock + samplesInBlockCount) //We found block
				{
					block = iBlock;
					pnt = __GetBlockPoint(iBlock, index - indexInBlock);
					return true;
				}
				else //This block doesn't contain sample we need, go to next block.
				{
					indexInBlock = indexInBlock + samplesInBlockCount; //Get ready for next iteration.
					++iBlock;
					// Block numbers wrap to 0 past the end of the ring, following the ring order
					// from the start block.
					if (m_nExpandAmount <= iBlock)
					{
						iBlock = 0;
					}
					samplesInBlockCount = GetPointCountInBlock(iBlock);
				}

			}

			return false;
		}

		/// <summary>
		/// Folds samples into bins one pixel wide in X, tracking the lowest and highest Y in each
		/// bin and the X where each occurred. When a sample reaches m_nextRenderingTriggerPointX,
		/// the bin is emitted through CutOffPointPair and a new one starts at that sample. Returns
		/// whether segStartSampleIndex stopped short of nLastPoint.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override bool ResampleToBins(double visibleMaxX, ref int segStartSampleIndex, ref int renderPointIndex, ref bool needDragReset, int nLastPoint, int nMaxPoint, ref double renderingMaxY, ref double renderingMinY, ref int renderMaxSegmentIndex, ref int renderMinSegmentIndex)
		{
			double[] axisXminMax;
			// The graph area's left and right pixels are turned into axis values; example: 0..1000
			// across 500 px gives an XValueStep of 2 per pixel, and a reversed axis gives a
			// negative step, hence the sign flip.
			m_axisX.CoordsToValues(new int[] { (int)m_axisX.m_ownerView.m_graphArea.Left, (int)m_axisX.m_ownerView.m_graphArea.Right }, out axisXminMax, false);
			double XValueStep = (axisXminMax[1] - axisXminMax[0]) / m_axisX.m_ownerView.m_graphArea.Width;

			if (XValueStep < 0)
			{
				XValueStep = -XValueStep;
			}

			double segmentStart, segmentEnd, segmentEndInDx;

			//Initialize segment and set start position to previous segment or to first point of the cycle.
			if (!m_alwaysOffEnsureFirstPoint && !double.IsNaN(m_nextRenderingTriggerPointX))
			{
				// Comparing renderingMinY with cache column 1 decides whether column 0 or column 2
				// supplies the X for the minimum; the other column supplies the X for the maximum.
				if (renderingMinY == m_renderingPointMinMaxCache[m_nRenderingPointMinMaxCacheIndex, 1])
				{
					segmentEnd = m_renderingPointMinMaxCache[m_nRenderingPointMinMaxCacheIndex, 0];
					segmentEndInDx = m_renderingPointMinMaxCache[m_nRenderingPointMinMaxCacheIndex, 2];
				}
				else
				{
					segmentEnd = m_renderingPointMinMaxCache[m_nRenderingPointMinMaxCacheIndex, 2];
					segmentEndInDx = m_renderingPointMinMaxCache[m_nRenderingPointMinMaxCacheIndex, 0];
				}
				segmentStart = m_nextRenderingTriggerPointX - XValueStep;
			}
			else
			{
				// Fresh path: with no trigger yet, the bin starts at the first sample's X and
				// closes one step later; otherwise the start is taken as one step before the
				// pending trigger.
				if (double.IsNaN(m_nextRenderingTriggerPointX))
				{
					segmentStart = GetSeriesXFromIndex(segStartSampleIndex);
					m_nextRenderingTriggerPointX = segmentStart + XValueStep;
				}
				else
				{
					segmentStart = m_nextRenderingTriggerPointX - XValueStep;
				}

				// When the min or max index is still the start sample, its X is the bin start
				// rather than a lookup.
				if (segStartSampleIndex == renderMinSegmentIndex)
				{
					segmentEnd = segmentStart;
				}
				else
				{
					segmentEnd = GetSeriesXFromIndex(renderMinSegmentIndex);
				}

				if (renderMaxSegmentIndex == segStartSampleIndex)
				{
					segmentEndInDx = segmentStart;
				}
				else
				{
					segmentEndInDx = GetSeriesXFromIndex(renderMaxSegmentIndex);
				}

				m_tempSegmentStart = segmentStart;
				m_tempSegmentStartInDx = segmentStart;

				if (0 <= m_renderingPointsLimitSegmentIndex)
				{
					renderPointIndex = renderPointIndex + 1;

					// renderPointIndex wraps to 0 after nMaxPoint, treating the output as a ring
					// too.
					if (nMaxPoint < renderPointIndex)
					{
						renderPointIndex = 0;
					}
				}
			}

			//This is common codes
			needDragReset = false;

			m_renderingSegmentDistance = m_nRenderingSkip;

			while (segStartSampleIndex < m_iPointCount && !needDragReset)
			{
				bool found = false;
				PointDouble2D point;
				point = new PointDouble2D();

				//Find segment end.
				while (TryGetPointFromBlock(segStartSampleIndex, ref m_nRenderingReadBlock, ref m_nRenderingReadBlockFirstSample, out point))
				{
					double yValue = point.Y;
					if (renderingMaxY < yValue)
					{
						renderingMaxY = yValue;
						renderMaxSegmentIndex = segStartSampleIndex;
						segmentEndInDx = point.X;
					}
					else if (yValue < renderingMinY)
					{
						renderingMinY = yValue;
						renderMinSegmentIndex = segStartSampleIndex;
						segmentEnd = point.X;
					}

					m_tempSegmentStartInDx = point.X;

					// The sample has reached the bin edge: the trigger moves one step ahead, or
					// jumps to point.X + step across a gap; example: trigger 10, step 2, point 17
					// gives 12, still not past 17, so 19.
					if (m_nextRenderingTriggerPointX <= point.X)
					{
						m_nextRenderingTriggerPointX += XValueStep;

						if (m_nextRenderingTriggerPointX <= point.X)
						{
							m_nextRenderingTriggerPointX = point.X + XValueStep;
						}

						found = true;
						break;
					}

					segStartSampleIndex++;
				}
				// Running out of samples before any bin edge stops the outer loop, leaving the bin
				// open for the next call.
				needDragReset = !found; //Force stop if there's nothing to iterate

				// Stopping exactly on nLastPoint with an open bin returns false without emitting
				// it.
				if (needDragReset && segStartSampleIndex == nLastPoint)
				{
					return false;
				}

				// Emits the current bin, including an open one when samples ran out.
				CutOffPointPair(ref renderPointIndex, m_tempSegmentStart, m_tempSegmentStartInDx, nMaxPoint, segmentEndInDx, renderingMaxY, segmentEnd, renderingMinY, false);

				m_renderingPointsLimitSegmentIndex = segStartSampleIndex;

				m_alwaysOffEnsureFirstPoint = found;

				// The sample that crossed the edge starts the next bin, with its own Y as both min
				// and max.
				if (found)
				{
					//Reset current segment
					renderingMinY = renderingMaxY = point.Y;
					double currX = point.X;
					segmentStart = currX; segmentEnd = currX; segmentEndInDx = currX;
					renderMinSegmentIndex = renderMaxSegmentIndex = segStartSampleIndex;
					if (m_nextRenderingTriggerPointX < segmentStart)
					{
						m_nextRenderingTriggerPointX = segmentStart + XValueStep;
					}

					//Initialize the new segment
					m_tempSegmentStart = segmentStart;
					m_tempSegmentStartInDx = segmentStart;

					m_renderingSegmentDistance = 0;

					//if this segment is not visible
					if (visibleMaxX < segmentStart)
					{
						CutOffPointPair(ref renderPointIndex, m_tempSegmentStart, m_tempSegmentStartInDx, nMaxPoint, segmentEndInDx, renderingMaxY, segmentEnd, renderingMinY, false);
						break;
					}
				}

				++segStartSampleIndex;
			}

			m_renderingSegmentDistance = m_renderingMinDX - 1;

			// True means samples remain before nLastPoint.
			return nLastPoint != segStartSampleIndex;
		}

		internal override void PointsToPolySegmentLinePoint(double renderMinPoint, double renderMaxPoint, int segStart, int segEnd, ref ElvaRo.RenderingDefinitions.ColorRD[] renderingColors, ref float[][] renderPolyLinePointsTemp, ref double[][,] renderingPoints, ref float[][][] renderingColorsAtSegment, ref float[][][,] renderingPolyPointsAtSegment, ref double[][][,] renderingPointsAtSegment, int nRenderSegment, bool seriesAttributes, XYRenderInfoData xyParameters, bool renderWithLell, int seriesIndex, bool renderingAmountAdditionalDrawing)
		{
			base.PointsToPolySegmentLinePoint(renderMinPoint, renderMaxPoint, segStart, segEnd, ref renderingColors, ref renderPolyLinePointsTemp, ref renderingPoints, ref renderingColorsAtSegment, ref renderingPolyPointsAtSegment, ref renderingPointsAtSegment, nRenderSegment, seriesAttributes, xyParameters, renderWithLell, seriesIndex, renderingAmountAdditionalDrawing);
			// After the base pass, rolling mode clears this series' per-segment arrays, while
			// non-rolling mode hands the m_points blocks over directly as the segment points and
			// clears the flat point array.
			if (m_bRollingMode)
			{
				renderingColorsAtSegment[seriesIndex] = null;
				renderingPolyPointsAtSegment[seriesIndex] = null;
				renderingPointsAtSegment[seriesIndex] = null;
			}
			else
			{
				renderingPoints[seriesIndex] = null;
				renderingColorsAtSegment[seriesIndex] = null;
				renderingPolyPointsAtSegment[seriesIndex] = null;
				renderingPointsAtSegment[seriesIndex] = m_points;
			}
			// Records the segment byte size for this series in column 0.
			xyParameters.renderEntitySizeBytes[seriesIndex, 0] = m_nRenderingSegmentSizeBytes;
		}

		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			// xMin is the first X of the start block; xMax is the last X of block (start +
			// m_nExpandStep - 1) mod m_nExpandAmount, for example start 6, step 3, ring 8 gives
			// block 0.
			if (0 < m_iPointCount)
			{
				xMin = m_points[m_iStartBlockIndexForAllData][0, 0];
				int nLastPoint = (m_iStartBlockIndexForAllData + m_nExpandStep - 1) % m_nExpandAmount;
				xMax = m_points[nLastPoint][m_points[nLastPoint].GetLength(0) - 1, 0];
				return true;
			}
			// With no points, both ends are 0 and the result is false.
			xMin = xMax = 0;
			return false;
		}

		internal void NotifyOldDataDropped(double existingSampleMinX, double omittedSampleMaxX)
		{

			// Nothing is built when there are no subscribers; DroppedBeforeX carries the largest
			// dropped X and ExistingDataPointMinX the smallest X kept.
			if (OldDataDropped != null)
			{
				OldDataDroppedLiteLineSeriesEventArgs ev = new OldDataDroppedLiteLineSeriesEventArgs();
				ev.DroppedBeforeX = omittedSampleMaxX;
				ev.ExistingDataPointMinX = existingSampleMinX;
				ev.Series = this;
				OldDataDropped(this, ev);
			}
		}

		/// <summary>
		/// Solves Y coordinate at given X coordinate.
		/// </summary>
		/// <param name="x">X coordinate.</param>
		/// <param name="useDIP">Whether the coordinate is given in DIPs.</param>
		/// <returns>Solve result.</returns>
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			// -1 is passed on with the pixel coordinate in place of a series index.
			return __SolveYCoordAtXCoord(x, -1, useDIP);
		}

		/// <summary>
		/// Solves Y value at given X value.
		/// </summary>
		/// <param name="x">X value.</param>
		/// <returns>Solve result.</returns>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			if (IsDisposed)
			{
				throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "SolveYValueAtXValue failed.");
			}

			// NoPointsFound with NearestX NaN is returned when there is no axis, no points, x
			// outside the first..last X range, or no index is found.
			LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = double.NaN;
			if (m_axisX == null || m_iPointCount < 1)
			{
				return result;
			}

			lock (internalSeriesLockObj)
			{
				if (m_bIsDisposing)
				{
					throw new Exception("SolveYValueAtXValue is not allowed when DataManager is starting to clear data in " + m_assemblyStamp);
				}

				if (x < m_points[m_iStartBlockIndexForAllData][0, 0])
				{
					return result;
				}

				int lastBlock = __GetLastPointBlock();
				if (m_points[lastBlock][m_points[lastBlock].GetLength(0) - 1, 0] < x)
				{
					return result;
				}

				int block, indexInBlock;
				int index = GetPointIndex(x, out block, out indexInBlock);
				if (index < 0)
				{
					return result;
				}

				PointDouble2D pnt = __GetBlockPoint(block, indexInBlock);
				// An exact X match returns that point's Y with no interpolation.
				if (pnt.X == x)
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = pnt.X;
					result.NearestDataPointIndex = index;
					result.YMin = result.YMax = pnt.Y;
					return result;
				}

				if (index + 1 < m_iPointCount)
				{
					PointDouble2D nextPnt = __GetPoint(index + 1);
					// A NaN X in the next point stops interpolation; the point's own Y is reported
					// at x.
					if (double.IsNaN(nextPnt.X))
					{
						result.SolveStatus = LineSeriesSolveStatus.OK;
						result.NearestX = x;
						result.NearestDataPointIndex = index;
						result.YMin = result.YMax = pnt.Y;
						return result;
					}

					double dx = nextPnt.X - pnt.X;
					double dy = nextPnt.Y - pnt.Y;
					// The nearer of the two neighbours becomes NearestX; on a tie the next point
					// wins.
					if (Math.Abs(pnt.X - x) < Math.Abs(nextPnt.X - x))
					{
						result.NearestX = pnt.X;
						result.NearestDataPointIndex = index;
					}
					else
					{
						result.NearestX = nextPnt.X;
						result.NearestDataPointIndex = index + 1;
					}
					// Linear interpolation: points (10, 4) and (20, 8) with x 13 give 4 + 3 / 10 *
					// 4 = 5.2, and the nearest index is the first point.
					result.YMin = result.YMax = pnt.Y + (x - pnt.X) / dx * dy;
					result.SolveStatus = LineSeriesSolveStatus.OK;
					return result;
				}

				// x falls after the last point's X only when it equals it within the earlier range
				// check, so that point's Y is returned.
				result.SolveStatus = LineSeriesSolveStatus.OK;
				result.NearestX = pnt.X;
				result.NearestDataPointIndex = index;
				result.YMin = result.YMax = pnt.Y;
			}

			return result;
		}

		#endregion
		#region Points array properties and methods

		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteLineSeriesEventArgs e);

		/// <summary>
		/// Occurs when old data samples have been dropped.
		/// </summary>
		[Description("Occurs when old data samples have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;

		/// <summary>
		/// Series points.
		/// </summary>
		[Description("Series points.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[][,] Points
		{
			set
			{
				if (this.IsDisposed)
				{
					throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "Set Points method failed.");
				}
				else
				{
					//Set new points
					__SetDataBlocks(value, false);

					// Replaces all blocks, then reports the change to the chart with flag 32.
					SeriesHasChanged(this, this, 32u, "");
				}
			}
		}

		/// <summary>
		/// Added point count.
		/// </summary>
		[Description("Added point count.")]
		public int PointCount
		{
			get
			{
				if (this.IsDisposed)
				{
					throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "PointCount method failed.");
				}
				else
				{
					return m_iPointCount;
				}
			}
		}

		/// <summary>
		/// Line rendering limit on y-axis.
		/// </summary>
		[Description("Line rendering limit on y-axis.")]
		public LimitYToSegment LimitYToStackSegment
		{
			get
			{
				if (this.IsDisposed)
				{
					throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "Get LimitYToSegment method failed.");
				}
				else
				{
					return m_eLimitYToSegment;
				}
			}
			set
			{
				if (this.IsDisposed)
				{
					throw new System.ObjectDisposedException(this.GetType().Name.ToString(), "Set LimitYToSegment method failed.");
				}
				else
				{
					// The change notification is raised only when the value actually differs.
					if (value != m_eLimitYToSegment)
					{
						m_eLimitYToSegment = value;
						SeriesHasChanged(this, this, 0u, "");
					}
				}
			}
		}
		#endregion
	}
}
