/*
 * A chart line series that stores its data as a ring of blocks, each a double[N,2] array with x in
 * column 0 and y in column 1. Data comes in two ways: assigning Points replaces the whole block
 * array, and AddPoints appends one block, after which the optional point count limit trims the
 * oldest points through RemoveMany. The indexer, the min/max scans, the solvers, hit testing and
 * the data cursor all read points in order through TryGetPoint, which carries a block index and
 * that block's start sample index from one call to the next. Rendering hands the block array
 * itself to the renderer, along with the start block index and x factor. The X range cached in
 * m_stat is set when Points changes and is rebuilt by GetXMinMax when it is no longer marked
 * valid.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	/// <summary>
	/// Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.
	/// </summary>
	[Serializable]
	[Description("Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
	public class LiteFreeformLineSeries : BlockSeriesBase<double[,]>, IRealtimeShiftable, IDataCursor<PointDouble2D>
	{
		/// <summary>
		/// Occurs when old data samples have been dropped.
		/// </summary>
		[Description("Occurs when old data samples have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;

		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteFreeFormLineSeriesEventArgs e);

		/// <summary>
		/// Dependency property: Series.PointCount property.
		/// </summary>
		public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register("PointCount", typeof(int), typeof(LiteFreeformLineSeries), new PropertyMetadata(0));

		/// <summary>
		/// Dependency property: LiteFreeformLineSeries.Points property.
		/// </summary>
		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(double[][,]), typeof(LiteFreeformLineSeries), new PropertyMetadata(null, new PropertyChangedCallback(OnPointsChanged)));

		/// <summary>
		/// Dependency property: LiteFreeformLineSeries.PointCountLimit property.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitProperty = ChartNode.RegisterDependencyProperty<int, LiteFreeformLineSeries>("PointCountLimit", 10000, new PropertyChangedCallback(OnPointCountLimitChanged), null, null);

		/// <summary>
		/// Dependency property: LiteFreeformLineSeries.PointCountLimitEnabled property.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitEnabledProperty = ChartNode.RegisterDependencyProperty<bool, LiteFreeformLineSeries>("PointCountLimitEnabled", false, new PropertyChangedCallback(OnPointCountLimitEnabledChanged), null, null);

		/// <summary>
		/// Dependency property: LiteFreeformLineSeries.LimitYToStackSegment property.
		/// </summary>
		public static readonly DependencyProperty LimitYToStackSegmentProperty = ChartNode.RegisterDependencyProperty<LimitYToSegment, LiteFreeformLineSeries>("LimitYToStackSegment", LimitYToSegment.None, new PropertyChangedCallback(OnLimitYToStackSegmentChanged), null, null);

		/// <summary>
		/// Copy of PointCountLimitEnabled, written only by its change callback, so AddPoints can
		/// test it without calling GetValue.
		/// </summary>
		internal bool m_bPointCountLimitEnabled;

		/// <summary>
		/// Copy of PointCountLimit, kept in step by OnPointCountLimitChanged; its initial 10000
		/// matches the dependency property default.
		/// </summary>
		internal int m_iPointCountLimit = 10000;

		/// <summary>
		/// Gets added point count.
		/// </summary>
		[Description("Gets added point count.")]
		public int PointCount
		{
			get
			{
				// Callers can only read this; the value is pushed by OnPointsChanged and
				// UpdatePointCountBindableProperty.
				return (int)GetValue(PointCountProperty);
			}
		}

		/// <summary>
		/// Sets series points as data blocks, each a double[N,2] array with x at index 0 and y at index 1. This is a dependency property.
		/// </summary>
		[Description("Sets series points. This is a dependency property.")]
		public double[][,] Points
		{
			set
			{
				// Write-only; each assignment runs OnPointsChanged, which loads the blocks and
				// refreshes PointCount and the cached X range.
				SetValue(PointsProperty, value);
			}
		}

		/// <summary>
		/// ScrollModePointsKeepLevel not applicable for LiteFreeformLineSeries.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("ScrollModePointsKeepLevel not applicable for LiteFreeformLineSeries.")]
		[Browsable(false)]
		public new int ScrollModePointsKeepLevel => base.m_iScrollModePointsKeepLevel;

		/// <summary>
		/// Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks. This is a dependency property.
		/// </summary>
		[Description("Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks. This is a dependency property.")]
		public int PointCountLimit
		{
			get
			{
				return (int)GetValue(PointCountLimitProperty);
			}
			set
			{
				SetValue(PointCountLimitProperty, value);
			}
		}

		/// <summary>
		/// Enable/disable point count limiter. This is a dependency property.
		/// </summary>
		[Description("Enable/disable point count limiter. This is a dependency property.")]
		public bool PointCountLimitEnabled
		{
			get
			{
				return (bool)GetValue(PointCountLimitEnabledProperty);
			}
			set
			{
				SetValue(PointCountLimitEnabledProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets line y-axis segment rendering style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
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

		/// <summary>
		/// Constructor.
		/// </summary>
		public LiteFreeformLineSeries()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Link to owner ViewXY instance.</param>
		/// <param name="axisX">X-axis.</param>
		/// <param name="axisY">Y-axis.</param>
		public LiteFreeformLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner, axisX, axisY)
		{
		}

		/// <summary>
		/// Construct.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
		}

		/// <summary>
		/// Adds a block of points.
		/// </summary>
		/// <param name="data">Points as double[N,2], x at index 0 and y at index 1.</param>
		/// <param name="invalidateChart">Whether to refresh the chart.</param>
		/// <returns>Point count after adding.</returns>
		public int AddPoints(double[,] data, bool invalidateChart)
		{
			AddDataBlock(data, false);
			// Trimming happens only when the limiter is on and the count exceeds the limit; for
			// example, a limit of 10000 and 10500 points asks RemoveMany to drop 500.
			if (m_bPointCountLimitEnabled && m_iPointCountLimit < m_iActualPointCount)
			{
				ApplyPointCountLimit();
			}
			if (invalidateChart)
			{
				ChildPropertyChanged(this, this, 0u, "");
			}
			// The returned count is taken after any trimming, so it can be smaller than the count
			// before the block was added plus the block's length.
			return m_iActualPointCount;
		}

		/// <summary>
		/// Gets point at given index.
		/// </summary>
		/// <param name="index">Point index.</param>
		/// <returns>Point.</returns>
		public PointDouble2D GetPointAtIndex(int index)
		{
			return this[index];
		}

		/// <summary>
		/// Gets point at given index.
		/// </summary>
		/// <param name="index">Point index.</param>
		/// <returns>Point.</returns>
		public PointDouble2D this[int index]
		{
			get
			{
				// The walk starts at the oldest block, seeded with that block's entry in
				// m_aSampleIndex.
				int block = m_iStartBlockIndexForAllData;
				int blockStart = m_aSampleIndex[block];
				if (TryGetPoint(index, ref block, ref blockStart, out PointDouble2D point))
				{
					return point;
				}
				// Reached when the index is at or past the point count, or when the walk meets an
				// empty block first.
				throw new IndexOutOfRangeException("Point index " + index + " is out of range.");
			}
		}

		/// <summary>
		/// Creates a new instance of the series.
		/// </summary>
		/// <returns></returns>
		protected override Freezable CreateInstanceCore()
		{
			return new LiteFreeformLineSeries();
		}

		internal static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
			double[][,] blocks = (double[][,])e.NewValue;
			// The comparison is by reference, so assigning the same array instance again does not
			// reload it, even if its contents have changed.
			if (series.m_blocks == blocks)
			{
				return;
			}
			series.SetBlockArray(blocks, false);
			if (blocks != null)
			{
				// XMin is the x of the first row of the first block, and XMax is the x of the last
				// row of the last block; these are endpoints, not a scan. For blocks {[0,1],[5,2]}
				// and {[3,4],[9,0]}, this gives 0 and 9.
				series.m_stat.XMin = blocks[0][0, 0];
				series.m_stat.XMax = blocks[blocks.GetLength(0) - 1][blocks[blocks.GetLength(0) - 1].GetLength(0) - 1, 0];
			}
			// SetCurrentValue updates PointCount without replacing any binding on it.
			series.SetCurrentValue(PointCountProperty, series.m_iActualPointCount);
			series.InvalidateChart(32u, null);
		}

		internal static void OnPointCountLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
			int limit = (int)e.NewValue;
			// Stops early when the mirror already holds this value, so the trim does not run
			// twice.
			if (series.m_iPointCountLimit == limit)
			{
				return;
			}
			// The mirror must be updated before ApplyPointCountLimit, because that method reads
			// m_iPointCountLimit.
			series.m_iPointCountLimit = limit;
			if (series.m_bPointCountLimitEnabled)
			{
				// While the limiter is on, lowering the limit drops the surplus oldest points at
				// once.
				series.ApplyPointCountLimit();
			}
		}

		internal static void OnPointCountLimitEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
			bool enabled = (bool)e.NewValue;
			if (series.m_bPointCountLimitEnabled == enabled)
			{
				return;
			}
			// Turning the limiter on trims right away; turning it off keeps the data as it is.
			series.m_bPointCountLimitEnabled = enabled;
			if (series.m_bPointCountLimitEnabled)
			{
				series.ApplyPointCountLimit();
			}
		}

		internal static void OnLimitYToStackSegmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries series = d as LiteFreeformLineSeries;
			LimitYToSegment limit = (LimitYToSegment)e.NewValue;
			if (limit == series.m_eLimitYToSegment)
			{
				return;
			}
			// Only the y segment mode changes here, so the chart is redrawn with flag 0 and the
			// data is not reloaded.
			series.m_eLimitYToSegment = limit;
			series.InvalidateChart(0u, null);
		}

		internal override void UpdatePointCountBindableProperty()
		{
			SetValue(PointCountProperty, m_iActualPointCount);
		}

		internal override double ComputeRenderStartX(double xMin, double xMax, float width)
		{
			// Freeform data is never packed: points per pixel stays one below the packing threshold, whatever X range is passed in.
			m_iPointsPerPixel = m_iMinPointPerPixelCountForColumnPacking - 1;
			return m_iPointsPerPixel;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockLength(int block)
		{
			// A null slot counts as length zero, which is what ends TryGetPoint's walk through the
			// ring.
			if (m_blocks[block] == null)
			{
				return 0;
			}
			return m_blocks[block].GetLength(0);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override double GetBlockY(int block, int index)
		{
			// Column 1 of a block row is y.
			return m_blocks[block][index, 1];
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D GetBlockPoint(int block, int index)
		{
			// A row maps to a point as (row[0], row[1]), that is (x, y).
			return new PointDouble2D(m_blocks[block][index, 0], m_blocks[block][index, 1]);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockDataPointCount(double[,] data)
		{
			// A null block adds no points.
			if (data == null)
			{
				return 0;
			}
			return data.GetLength(0);
		}

		internal override void CreateBlockStorage()
		{
			base.CreateBlockStorage();
			// There is one slot per unit of m_iBlockCapacity, the same ring size TryGetPoint uses
			// to wrap back to slot 0.
			m_blocks = new double[m_iBlockCapacity][,];
		}

		internal override double GetSeriesXFromIndex(int index)
		{
			// The x comes from the full point that GetSeriesDataPointFromIndex returns.
			return GetSeriesDataPointFromIndex(index).X;
		}

		internal override void PrepareForRendering(double xMin, double xMax, int segment)
		{
			base.PrepareForRendering(xMin, xMax, segment);
			if (IsHighlighted())
			{
				// In blink highlight mode, nothing is done beyond the base preparation.
				if (m_mouseHighlight == Highlight.Blink)
				{
					return;
				}
				ChartTools.CalcColor(DefaultColors.SimpleHighlightGradient);
			}
		}

		internal override int FindBlockForX(double x, out int block, out int index)
		{
			// Whatever x is passed, this reports the oldest block, element 0 and point index 0.
			block = m_iStartBlockIndexForAllData;
			index = 0;
			return 0;
		}

		internal override float CalculateDeviceX(float totalWidth, float scale, float left, double firstX, double rangeMin, double rangeLength, float unused)
		{
			// Maps to device x in the range -1 to 1. For example, with totalWidth 1000, left 100,
			// scale 0.8 and firstX equal to rangeMin, the result is -1 + 2 × 0.1 = -0.8.
			return -1f + (float)(2.0 * ((double)(left / totalWidth) + (firstX - rangeMin) / rangeLength * (double)scale));
		}

		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.GetMinMaxFromXRange", "GetMinMaxFromXRange called on disposed object.");
			}
			// The sentinels are replaced by the first y that qualifies. If no point falls in the
			// range, yMin stays double.MaxValue and yMax stays double.MinValue, and the method
			// still returns true.
			double min = double.MaxValue;
			double max = double.MinValue;
			// This is walk state for TryGetPoint: the block to resume from and that block's start
			// sample index.
			int iNextBlock = m_iStartBlockIndexForAllData;
			int index = 0;
			int i = 0;
			while (i < m_iActualPointCount)
			{
				PointDouble2D point;
				if (TryGetPoint(i, ref iNextBlock, ref index, out point))
				{
					double x = point.X;
					// Both bounds of the X range are inclusive.
					if (xRangeMin <= x && x <= xRangeMax)
					{
						double y = point.Y;
						// With ignoreZeros set, only y values exactly equal to 0.0 are skipped.
						if (!ignoreZeros || y != 0.0)
						{
							if (y > max)
							{
								max = y;
							}
							if (y < min)
							{
								min = y;
							}
						}
					}
				}
				i++;
			}
			yMin = min;
			yMax = max;
			return true;
		}

		internal override bool TryGetPoint(int index, ref int block, ref int blockStart, out PointDouble2D point)
		{
			// A point of NaN values is what the caller gets back whenever the lookup fails.
			point = new PointDouble2D(double.NaN, double.NaN);
			if (m_iActualPointCount <= index)
			{
				return false;
			}
			// The walk only moves forward from the block passed in, so callers must pass an index
			// no smaller than blockStart. Callers meet this by asking for indices in ascending
			// order with the same ref variables.
			int currentBlock = block;
			int length = GetBlockLength(currentBlock);
			// Each step adds the block's length to blockStart and moves to the next slot, wrapping
			// at the capacity. For example, with capacity 4, the start block at 3 holding 5 points
			// and block 0 holding 4, index 7 from blockStart 0 moves past block 3 (blockStart
			// becomes 5), wraps to block 0, and returns element 2.
			while (0 < length)
			{
				if (index < blockStart + length)
				{
					// The block found is written back through the ref parameter, and blockStart
					// already holds its start, so the next call resumes here.
					block = currentBlock;
					point = GetBlockPoint(currentBlock, index - blockStart);
					return true;
				}
				blockStart += length;
				currentBlock++;
				if (m_iBlockCapacity <= currentBlock)
				{
					currentBlock = 0;
				}
				length = GetBlockLength(currentBlock);
			}
			return false;
		}


		internal override void RefreshRenderingData(double xMin, double xMax, int firstIndex, int lastIndex, ref ColorRD[] colors, ref float[][] values, ref double[][,] points, ref float[][][] valueBlocks, ref float[][][,] floatPointBlocks, ref double[][][,] doublePointBlocks, int segment, bool reversed, MultiSeriesCommonProperties renderData, bool highlighted, int slot)
		{
			base.RefreshRenderingData(xMin, xMax, firstIndex, lastIndex, ref colors, ref values, ref points, ref valueBlocks, ref floatPointBlocks, ref doublePointBlocks, segment, reversed, renderData, highlighted, slot);
			if (m_bRenderingDataPacked)
			{
				// In the packed branch, the points slot filled by the base call is kept and the
				// block slots are cleared.
				valueBlocks[slot] = null;
				floatPointBlocks[slot] = null;
				doublePointBlocks[slot] = null;
			}
			else
			{
				points[slot] = null;
				valueBlocks[slot] = null;
				floatPointBlocks[slot] = null;
				// Unpacked data is handed over as the live block array, not a copy, so the
				// renderer reads the same ring this series writes.
				doublePointBlocks[slot] = m_blocks;
			}
			// The renderer needs the start block index to read the ring oldest-first.
			renderData.AllStartIndex[slot] = m_iStartBlockIndexForAllData;
			renderData.AxisFactor[slot, 0] = m_dXFactor;
		}

		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			if (0 < m_iActualPointCount)
			{
				// When the cache is valid, it answers without scanning any points.
				if (m_stat.StatDataValid)
				{
					xMin = m_stat.XMin;
					xMax = m_stat.XMax;
					return true;
				}
				if (0 < m_iActualPointCount)
				{
					int iNextBlock = m_iStartBlockIndexForAllData;
					int index = 0;
					PointDouble2D point;
					// The scan uses fresh walk state from point 0 and seeds all four extremes with
					// that first point.
					TryGetPoint(0, ref iNextBlock, ref index, out point);
					xMin = point.X;
					xMax = point.X;
					double yMin = point.Y;
					double yMax = point.Y;
					for (int i = 1; i < m_iActualPointCount; i++)
					{
						if (!TryGetPoint(i, ref iNextBlock, ref index, out point))
						{
							break;
						}
						if (point.X < xMin)
						{
							xMin = point.X;
						}
						else if (xMax < point.X)
						{
							xMax = point.X;
						}
						if (point.Y < yMin)
						{
							yMin = point.Y;
						}
						else if (yMax < point.Y)
						{
							yMax = point.Y;
						}
					}
					m_stat.XMin = xMin;
					m_stat.XMax = xMax;
					// The visible Y range is clamped to the Y axis minimum and maximum before it
					// is cached.
					if (yMin < m_axisY.m_dMinimum)
					{
						yMin = m_axisY.m_dMinimum;
					}
					if (m_axisY.m_dMaximum < yMax)
					{
						yMax = m_axisY.m_dMaximum;
					}
					m_stat.VisibleYMin = yMin;
					m_stat.VisibleYMax = yMax;
					m_stat.StatDataValid = true;
					return true;
				}
			}
			// An empty series reports 0 for both ends and returns false.
			xMin = (xMax = 0.0);
			return false;
		}

		internal void OnOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
		{
			// The handler is copied to a local first, so an unsubscribe between the null check and
			// the call cannot leave a null delegate to invoke.
			OldDataDroppedEventHandler oldDataDroppedEventHandler = this.OldDataDropped;
			if (oldDataDroppedEventHandler != null)
			{
				oldDataDroppedEventHandler(this, new OldDataDroppedLiteFreeFormLineSeriesEventArgs
				{
					DroppedBeforeX = droppedBeforeX,
					ExistingDataPointMinX = existingDataPointMinX,
					Series = this
				});
			}
		}

		/// <summary>
		/// Tries to solve y-coord at x-coord.
		/// </summary>
		/// <param name="x">X-coord to solve y-coord at.</param>
		/// <param name="useDIP">Whether to use DIP for Y-coord unit of measurement.</param>
		/// <returns></returns>
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			// The -1 argument is passed through to muahw as it stands.
			return muahw(x, -1, useDIP);
		}

		/// <summary>
		/// Tries to solve y-value at x-value.
		/// </summary>
		/// <param name="x">X-value to solve y-value at.</param>
		/// <returns></returns>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.SolveYValueAtXValue", "SolveYValueAtXValue called on disposed object.");
			}
			LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
			// The result starts as NoPointsFound with NearestX set to NaN, and every early return
			// hands it back unchanged.
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = double.NaN;
			if (m_axisX == null || m_iActualPointCount < 1)
			{
				return result;
			}
			// The bounds checks and the lookup below run under m_lockDataPoints, so the blocks are
			// read as one consistent set.
			lock (m_lockDataPoints)
			{
				if (m_bModifyingDataPoints)
				{
					throw new Exception("not implemented!: " + m_strUsingDataPointLastUpdate);
				}
				// An x before the first row of the oldest block has no solution.
				if (x < m_blocks[m_iStartBlockIndexForAllData][0, 0])
				{
					return result;
				}
				// The index of the newest block wraps around the ring. For example, a start of 6
				// with 3 blocks in use and capacity 8 gives 8, which becomes 0.
				int lastBlock = m_iStartBlockIndexForAllData + m_iBlocksInUseCount - 1;
				if (m_iBlockCapacity <= lastBlock)
				{
					lastBlock -= m_iBlockCapacity;
				}
				// An x past the last row of the newest block has no solution either.
				if (m_blocks[lastBlock][m_blocks[lastBlock].GetLength(0) - 1, 0] < x)
				{
					return result;
				}
				int index = FindBlockForX(x, out int block, out int blockIndex);
				if (index < 0)
				{
					return result;
				}
				PointDouble2D point = GetBlockPoint(block, blockIndex);
				// An exact x match returns that point's y as both YMin and YMax.
				if (point.X == x)
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = point.X;
					result.NearestDataPointIndex = index;
					result.YMin = (result.YMax = point.Y);
					return result;
				}
				if (index + 1 < m_iActualPointCount)
				{
					PointDouble2D nextPoint = GetSeriesDataPointFromIndex(index + 1);
					// A NaN x in the next point marks a gap, so no interpolation is done and the
					// current point's y is used.
					if (double.IsNaN(nextPoint.X))
					{
						result.SolveStatus = LineSeriesSolveStatus.OK;
						result.NearestX = x;
						result.NearestDataPointIndex = index;
						result.YMin = (result.YMax = point.Y);
						return result;
					}
					double dx = nextPoint.X - point.X;
					double dy = nextPoint.Y - point.Y;
					result.NearestX = x;
					// Ties go to the next point. For example, x = 3 between x values 2 and 4 gives
					// a nearest index of index + 1.
					if (Math.Abs(point.X - x) < Math.Abs(nextPoint.X - x))
					{
						result.NearestDataPointIndex = index;
					}
					else
					{
						result.NearestDataPointIndex = index + 1;
					}
					// Linear interpolation: for points (2,10) and (4,20) and x = 3, the result is
					// 10 + 1 × 10 / 2 = 15.
					result.YMin = (result.YMax = point.Y + (x - point.X) * dy / dx);
					result.SolveStatus = LineSeriesSolveStatus.OK;
				}
				else
				{
					// With no following point, the current point is returned unchanged.
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = point.X;
					result.NearestDataPointIndex = index;
					result.YMin = (result.YMax = point.Y);
				}
			}
			return result;
		}

		public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
		{
			int iNextBlock = m_iStartBlockIndexForAllData;
			int index = m_aSampleIndex[iNextBlock];
			// Distances are squared Euclidean distances in value units, which is enough for
			// comparison without a square root. On a tie, the earlier point is kept.
			double nearestDistance = double.MaxValue;
			nearestSampleXValue = (nearestSampleYValue = double.NaN);
			nearestIndex = -1;
			for (int i = 0; i < m_iActualPointCount; i++)
			{
				PointDouble2D point;
				if (!TryGetPoint(i, ref iNextBlock, ref index, out point))
				{
					break;
				}
				double distance = (point.X - xValue) * (point.X - xValue) + (point.Y - yValue) * (point.Y - yValue);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestSampleXValue = point.X;
					nearestSampleYValue = point.Y;
					nearestIndex = i;
				}
			}
			// Returns true exactly when some point was found; nearestIndex stays -1 for an empty
			// series.
			return 0 <= nearestIndex;
		}

		/// <summary>
		/// IsPositionOver.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="useDIP"></param>
		/// <returns></returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = true)
		{
			if (IsDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.IsPositionOver", "IsPositionOver called on disposed object.");
			}
			if (useDIP)
			{
				y = (int)DpiHelper.DipToPx(y, useXDirection: true);
			}
			// At least two points are needed, because the test is made against line segments.
			if (m_chart != null && m_axisX != null && m_axisY != null && m_axisX.CoordToValue(x, out var value, false, useDIP) && 1 < m_iActualPointCount)
			{
				int iNextBlock = m_iStartBlockIndexForAllData;
				int index = 0;
				m_axisY.CoordToValue(y, out var value2, false);
				m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
				PointFloat mousePoint = m_chart.m_viewXY.ValueToCoordNonDPI(value, value2, top, height, m_axisX, m_axisY);
				m_axisX.muddw(0, out var xAtStart, false);
				m_axisX.muddw((int)m_dLineWidth + 2, out var xAtLineWidth, false);
				// The x tolerance is the absolute value span between coordinate 0 and coordinate
				// (int)m_dLineWidth + 2 as returned by muddw; for a line width of 3, that is 5
				// pixels' worth of x.
				double xTolerance = xAtLineWidth - xAtStart;
				if (xTolerance < 0.0)
				{
					xTolerance = 0.0 - xTolerance;
				}
				// The y tolerance is found the same way, from the Y axis value span over the same
				// pixel count.
				m_axisY.CoordToValueInternal(0f, out var yAtStart);
				m_axisY.CoordToValueInternal((float)((int)m_dLineWidth + 2), out var yAtLineWidth);
				double yTolerance = yAtLineWidth - yAtStart;
				if (yTolerance < 0.0)
				{
					yTolerance = 0.0 - yTolerance;
				}
				// Each pass of the loop tests the segment from previous to current.
				if (TryGetPoint(0, ref iNextBlock, ref index, out var previous))
				{
					PointFloat previousCoord = m_chart.m_viewXY.ValueToCoordNonDPI(previous.X, previous.Y + m_dOffset, top, height, m_axisX, m_axisY);
					bool previousCoordValid = true;
					double minX = previous.X;
					double minY = previous.Y;
					for (int i = 1; i < m_iActualPointCount; i++)
					{
						TryGetPoint(i, ref iNextBlock, ref index, out var current);
						// The previous screen coordinate is reused only if the last pass computed
						// it; otherwise it is worked out again here.
						if (!previousCoordValid)
						{
							previousCoord = m_chart.m_viewXY.ValueToCoordNonDPI(previous.X, previous.Y + m_dOffset, top, height, m_axisX, m_axisY);
						}
						previousCoordValid = false;
						double maxX = current.X;
						double maxY = current.Y;
						// The swaps turn the segment's ends into a bounding box, so the box test
						// works whichever way the segment runs.
						if (maxX < minX)
						{
							global::ElvaRo.RenderingEngine.Tools.Swap(ref minX, ref maxX);
						}
						// A cheap test against the widened bounding box comes first; the pixel
						// distance is computed only for segments that pass it.
						if (minX - xTolerance <= value && value <= maxX + xTolerance)
						{
							if (maxY < minY)
							{
								global::ElvaRo.RenderingEngine.Tools.Swap(ref minY, ref maxY);
							}
							// m_dOffset is added to both y bounds, matching the y + m_dOffset used
							// for the screen coordinates.
							if (minY - yTolerance + m_dOffset <= value2 && value2 <= maxY + yTolerance + m_dOffset)
							{
								PointFloat currentCoord = m_chart.m_viewXY.ValueToCoordNonDPI(current.X, current.Y + m_dOffset, top, height, m_axisX, m_axisY);
								// The position is over the line when it lies within half the line
								// width of the segment, measured in pixels.
								if (MathRoutines.PointDistanceFromLineSegment(previousCoord, currentCoord, mousePoint) < m_dLineWidth / 2.0)
								{
									return true;
								}
								previousCoord = currentCoord;
								previousCoordValid = true;
							}
						}
						// The next segment starts at the current point's raw values, undoing any
						// swap made above.
						minX = current.X;
						minY = current.Y;
						previous = current;
					}
				}
			}
			return false;
		}

		private void ApplyPointCountLimit()
		{
			// The number removed is the current count minus the limit; for example, 12000 points
			// with a limit of 10000 drops 2000.
			RemoveMany(double.NaN, m_iActualPointCount - m_iPointCountLimit, true);
		}

		PointDouble2D IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat mousePosition, DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
		{
			distance = float.MaxValue;
			// When cursor tracking is off, the series is hidden or it has no points, the result is
			// NaN for both the point and its coordinate.
			if (m_bEnableCursorTracking && m_bVisible && m_iActualPointCount >= 1)
			{
				// A negative result from muddq means the position matched no segment, so NaN is
				// returned.
				int segmentIndex = m_axisX.muddq(mousePosition.X);
				if (segmentIndex < 0)
				{
					nearestCoord = new PointFloat(float.NaN, float.NaN);
					return new PointDouble2D(double.NaN, double.NaN);
				}
				m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
				// Y limiting applies when either the segment mode is set or
				// m_bLimitYToStackSegment is true.
				bool limitY = m_eLimitYToSegment != LimitYToSegment.None || m_bLimitYToStackSegment;
				ViewXY view = m_owner as ViewXY;
				float nearestDistance = float.MaxValue;
				PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
				PointFloat resultCoord = new PointFloat(float.NaN, float.NaN);
				// Snap mode compares the pixel distance from the mouse to every point and keeps
				// the closest, without interpolating.
				if (cursor.m_bSnapToNearestDataPoint)
				{
					int pointIndex = 0;
					int block = m_iStartBlockIndexForAllData;
					int blockStart = m_aSampleIndex[block];
					// The walk stops when TryGetPoint fails, which happens at the point count or
					// at an empty block.
					while (TryGetPoint(pointIndex, ref block, ref blockStart, out var point))
					{
						PointFloat pointCoord = view.ValueToCoordNonDPI(point.X, point.Y, top, height, m_axisX, m_axisY);
						float pointDistance = MathRoutines.DistanceOfPoints(pointCoord, mousePosition);
						if (pointDistance < nearestDistance)
						{
							nearestDistance = pointDistance;
							result = point;
							resultCoord = pointCoord;
						}
						pointIndex++;
					}
				}
				else
				{
					global::tasqq area = m_axisX.mudej((int)mousePosition.X, (int)mousePosition.Y, segmentIndex, false);
					// If mudej gives no area, there is nothing to search against, so NaN is
					// returned.
					if (area == null || m_iActualPointCount < 1)
					{
						nearestCoord = new PointFloat(float.NaN, float.NaN);
						return new PointDouble2D(double.NaN, double.NaN);
					}
					int block = m_iStartBlockIndexForAllData;
					int blockStart = m_aSampleIndex[block];
					int lastIndex = m_iActualPointCount - 1;
					if (TryGetPoint(0, ref block, ref blockStart, out var first))
					{
						double pdXValue = first.X;
						double pdYValue = first.Y;
						for (int j = 1; j <= lastIndex; j++)
						{
							if (!TryGetPoint(j, ref block, ref blockStart, out var current))
							{
								break;
							}
							double currentX = current.X;
							double currentY = current.Y;
							// Each consecutive pair of points is passed to muaoj together with the
							// running nearest distance, point and coordinate by ref, so the last
							// pair leaves the overall best.
							muaoj(mousePosition, ref nearestDistance, ref resultCoord, ref result, pdXValue, pdYValue, currentX, currentY, area, limitY, out var _, false);
							pdXValue = currentX;
							pdYValue = currentY;
						}
					}
				}
				// If no candidate was ever closer than float.MaxValue, both outputs stay NaN. The
				// out distance is left at float.MaxValue in both modes.
				nearestCoord = resultCoord;
				return result;
			}
			nearestCoord = new PointFloat(float.NaN, float.NaN);
			return new PointDouble2D(double.NaN, double.NaN);
		}
	}
}
