// LiteFreeformLineSeries: joined from 018_ElvaRoWPFChartingMVVM/src/SeriesXY/SeriesXY.LiteFreeformLineSeries.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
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

		internal bool m_bPointCountLimitEnabled;

		internal int m_iPointCountLimit = 10000;

		/// <summary>
		/// Gets added point count.
		/// </summary>
		[Description("Gets added point count.")]
		public int PointCount
		{
			get
			{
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
			// The limiter runs only when the total goes above the limit. At exactly the limit,
			// nothing is dropped.
			if (m_bPointCountLimitEnabled && m_iPointCountLimit < natwq)
			{
				ApplyPointCountLimit();
			}
			if (invalidateChart)
			{
				ExecPropertyChanged(this, this, 0u, "");
			}
			return natwq;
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
				int block = nauar;
				int blockStart = naucj[block];
				if (uwnvk(index, ref block, ref blockStart, out PointDouble2D point))
				{
					return point;
				}
				throw new IndexOutOfRangeException("Point index " + index + " is out of range.");
			}
		}


		internal static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
			double[][,] blocks = (double[][,])e.NewValue;
			// Assigning the same array instance again is ignored.
			if (series.lockedBlocks == blocks)
			{
				return;
			}
			series.SetDataBlocks(blocks, false);
			if (blocks != null)
			{
				// The X range is taken from the first X of the first block and the last X of the
				// last block, so every block is expected to be non-empty and the data to run in X
				// order for this to match the real extremes.
				series.nauck.XMin = blocks[0][0, 0];
				// With blocks of lengths 3 and 5, XMax is read from blocks[1][4, 0].
				series.nauck.XMax = blocks[blocks.GetLength(0) - 1][blocks[blocks.GetLength(0) - 1].GetLength(0) - 1, 0];
			}
			// The point count property is kept in step with the new blocks.
			series.SetCurrentValue(PointCountProperty, series.natwq);
			series.MarkDirty(32u, null);
		}

		internal static void OnPointCountLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries series = (LiteFreeformLineSeries)d;
			int limit = (int)e.NewValue;
			// Setting the same limit again is ignored, so no drop is triggered a second time.
			if (series.m_iPointCountLimit == limit)
			{
				return;
			}
			series.m_iPointCountLimit = limit;
			if (series.m_bPointCountLimitEnabled)
			{
				// A new limit takes effect at once only while limiting is enabled.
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
			series.m_bPointCountLimitEnabled = enabled;
			if (series.m_bPointCountLimitEnabled)
			{
				// Turning the limiter on trims existing data right away. Turning it off keeps what
				// is stored.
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
			series.m_eLimitYToSegment = limit;
			// The Y segment mode changes only how the line is drawn, so the series is marked dirty
			// without touching the data.
			series.MarkDirty(0u, null);
		}

		internal override void UpdatePointCountProperty()
		{
			SetValue(PointCountProperty, natwq);
		}

		internal override double uwnvv(double xMin, double xMax, float width)
		{
			// The start X is pinned one unit before the end X, whatever X range is passed in.
			m_dRenderStartX = m_dRenderEndX - 1d;
			return m_dRenderStartX;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int uwnvl(int block)
		{
			if (lockedBlocks[block] == null)
			{
				return 0;
			}
			return lockedBlocks[block].GetLength(0);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override double uwnvm(int block, int index)
		{
			return lockedBlocks[block][index, 1];
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D uwnvp(int block, int index)
		{
			return new PointDouble2D(lockedBlocks[block][index, 0], lockedBlocks[block][index, 1]);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockDataLength(double[,] data)
		{
			if (data == null)
			{
				return 0;
			}
			return data.GetLength(0);
		}

		internal override void CreateBlockStorage()
		{
			base.CreateBlockStorage();
			lockedBlocks = new double[nauaq][,];
		}

		internal override double GetPointY(int index)
		{
			return GetPointAt(index).X;
		}

		internal override void uwnvq(double xMin, double xMax, int segment)
		{
			base.uwnvq(xMin, xMax, segment);
			if (IsHighlighted())
			{
				if (m_mouseHighlight == Highlight.Blink)
				{
					return;
				}
				RenderHelper.ApplyHighlightColor(DefaultColors.Highlight);
			}
		}

		internal override int uwnvu(double x, out int block, out int index)
		{
			block = nauar;
			index = 0;
			return 0;
		}

		internal override float uwnvo(float totalWidth, float scale, float left, double firstX, double rangeMin, double rangeLength, float unused)
		{
			// Maps to device X in the range -1..1. For example, left=50, totalWidth=1000 and
			// firstX equal to rangeMin give -1 + 2*0.05 = -0.9.
			return -1f + (float)(2.0 * ((double)(left / totalWidth) + (firstX - rangeMin) / rangeLength * (double)scale));
		}

		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if (m_bIsDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.GetMinMaxFromXRange", "GetMinMaxFromXRange called on disposed object.");
			}
			double min = double.MaxValue;
			double max = double.MinValue;
			int iNextBlock = 0;
			int index = 0;
			int i = 0;
			while (i < natwq)
			{
				PointDouble2D point;
				if (uwnvk(i, ref iNextBlock, ref index, out point))
				{
					double x = point.X;
					if (xRangeMin <= x && x <= xRangeMax)
					{
						double y = point.Y;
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

		/// <summary>
		/// Walks forward from the block and block start passed in, wrapping to block 0 at
		/// m_iBlockCapacity. Callers that read rising indices reuse the updated block and
		/// blockStart so each call resumes where the last one stopped. The index must not be lower
		/// than blockStart.
		/// </summary>
		internal override bool uwnvk(int index, ref int block, ref int blockStart, out PointDouble2D point)
		{
			point = new PointDouble2D(double.NaN, double.NaN);
			// Indices at or past the total count fail at once, without walking the blocks.
			if (natwq <= index)
			{
				return false;
			}
			int currentBlock = block;
			int length = GetBlockLength(currentBlock);
			// An empty or null block ends the search. The point is then reported as not found and
			// stays NaN.
			while (0 < length)
			{
				if (index < blockStart + length)
				{
					block = currentBlock;
					point = uwnvp(currentBlock, index - blockStart);
					return true;
				}
				blockStart += length;
				currentBlock++;
				if (nauaq <= currentBlock)
				{
					currentBlock = 0;
				}
				length = GetBlockLength(currentBlock);
			}
			return false;
		}

		internal override void CalculateTransform(double xMin, double xMax, bool reversed, out float offset, out float scale, bool unused)
		{
			// Points are sent to rendering as raw double blocks, not screen coordinates.
			// FillRenderBuffers reads this flag.
			m_bRenderFromCoordinates = false;
			float widthRatio = m_graphArea.GraphWidth / m_graphArea.ViewportWidth;
			scale = 2f / m_graphArea.ViewportWidth;
			float left = m_graphArea.MarginLeft;
			if (reversed)
			{
				left = m_graphArea.ViewportWidth - m_graphArea.MarginRight;
				// For a reversed axis, the scale and width ratio are negated, and the origin moves
				// to the right edge minus the right margin.
				scale = 0f - scale;
				widthRatio = 0f - widthRatio;
			}
			// The offset is anchored on the X of the first point in the first block, so that block
			// must hold at least one point.
			offset = uwnvo(m_graphArea.ViewportWidth, widthRatio, left, lockedBlocks[nauar][0, 0], xMin, xMax - xMin, 0f);
			m_iRenderFirstIndex = 0;
			// All points are always rendered, starting from index 0. No visible-range culling is
			// done here.
			m_iRenderCount = natwq;
		}

		internal void FillRenderBuffers(double xMin, double xMax, int firstIndex, int lastIndex, ref ColorRD[] colors, ref float[][] values, ref double[][,] points, ref float[][][] valueBlocks, ref float[][][,] floatPointBlocks, ref double[][][,] doublePointBlocks, int segment, bool reversed, SeriesRenderData renderData, bool highlighted, int slot)
		{
			base.FillRenderBuffers(xMin, xMax, firstIndex, lastIndex, ref colors, ref values, ref points, ref valueBlocks, ref floatPointBlocks, ref doublePointBlocks, segment, reversed, renderData, highlighted, slot);
			// Only one data path is kept per slot, so the renderer does not pick up stale buffers
			// from the other mode.
			if (m_bRenderFromCoordinates)
			{
				valueBlocks[slot] = null;
				floatPointBlocks[slot] = null;
				doublePointBlocks[slot] = null;
			}
			else
			{
				points[slot] = null;
				valueBlocks[slot] = null;
				floatPointBlocks[slot] = null;
				// The live block array is handed over as it is, and the first block index tells
				// the renderer where the ring starts.
				doublePointBlocks[slot] = lockedBlocks;
			}
			renderData.FirstBlockIndices[slot] = nauar;
			renderData.Offsets[slot, 0] = m_dRenderOffset;
		}

		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			if (0 < natwq)
			{
				// Cached statistics are returned when they are valid. Otherwise one full pass
				// computes them and marks them valid.
				if (nauck.StatDataValid)
				{
					xMin = nauck.XMin;
					xMax = nauck.XMax;
					return true;
				}
				if (0 < natwq)
				{
					int iNextBlock = nauar;
					int index = 0;
					PointDouble2D point;
					uwnvk(0, ref iNextBlock, ref index, out point);
					xMin = point.X;
					xMax = point.X;
					double yMin = point.Y;
					double yMax = point.Y;
					for (int i = 1; i < natwq; i++)
					{
						if (!uwnvk(i, ref iNextBlock, ref index, out point))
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
					nauck.XMin = xMin;
					nauck.XMax = xMax;
					// Visible Y is clamped to the Y axis minimum and maximum before it is stored.
					if (yMin < m_axisY.m_dMinimum)
					{
						yMin = m_axisY.m_dMinimum;
					}
					if (m_axisY.m_dMaximum < yMax)
					{
						yMax = m_axisY.m_dMaximum;
					}
					nauck.VisibleYMin = yMin;
					nauck.VisibleYMax = yMax;
					nauck.StatDataValid = true;
					return true;
				}
			}
			xMin = (xMax = 0.0);
			return false;
		}

		internal void OnOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
		{
			// The event is copied to a local variable, so a handler removed between the check and
			// the call does not cause a null invocation.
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
			return SolveYCoordAtXCoordCore(x, -1, useDIP);
		}

		/// <summary>
		/// Tries to solve y-value at x-value.
		/// </summary>
		/// <param name="x">X-value to solve y-value at.</param>
		/// <returns></returns>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			if (m_bIsDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.SolveYValueAtXValue", "SolveYValueAtXValue called on disposed object.");
			}
			LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = double.NaN;
			if (m_axisX == null || natwq < 1)
			{
				return result;
			}
			// The data lock is held for the whole lookup, so blocks cannot be swapped or dropped
			// while they are being read.
			lock (m_dataLock)
			{
				if (m_bCustomDataMode)
				{
					throw new Exception("not implemented!: " + m_strDataModeName);
				}
				// X values before the first stored point or after the last stored point give
				// NoPointsFound.
				if (x < lockedBlocks[nauar][0, 0])
				{
					return result;
				}
				// The block storage is a ring. For example, first block 6, count 3 and capacity 8
				// give 8, which wraps to 0.
				int lastBlock = nauar + m_iBlockCount - 1;
				if (nauaq <= lastBlock)
				{
					lastBlock -= nauaq;
				}
				if (lockedBlocks[lastBlock][lockedBlocks[lastBlock].GetLength(0) - 1, 0] < x)
				{
					return result;
				}
				// In this series, the lookup always yields index 0 in the first block.
				int index = uwnvu(x, out int block, out int blockIndex);
				if (index < 0)
				{
					return result;
				}
				PointDouble2D point = uwnvp(block, blockIndex);
				// An exact X match returns that point's Y without interpolating.
				if (point.X == x)
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = point.X;
					result.NearestDataPointIndex = index;
					result.YMin = (result.YMax = point.Y);
					return result;
				}
				if (index + 1 < natwq)
				{
					PointDouble2D nextPoint = GetPointAt(index + 1);
					// A NaN X in the next point is treated as a gap. The current Y is held, with
					// no interpolation across it.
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
					// The reported index is whichever of the two neighbours lies closer in X. Ties
					// go to the later one.
					if (Math.Abs(point.X - x) < Math.Abs(nextPoint.X - x))
					{
						result.NearestDataPointIndex = index;
					}
					else
					{
						result.NearestDataPointIndex = index + 1;
					}
					// Linear interpolation: between (0,0) and (2,4), x=1 gives 0 + 1*4/2 = 2.
					result.YMin = (result.YMax = point.Y + (x - point.X) * dy / dx);
					result.SolveStatus = LineSeriesSolveStatus.OK;
				}
				else
				{
					// With no next point, the last point's own value is returned.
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
			int iNextBlock = nauar;
			int index = naucj[iNextBlock];
			double nearestDistance = double.MaxValue;
			nearestSampleXValue = (nearestSampleYValue = double.NaN);
			nearestIndex = -1;
			for (int i = 0; i < natwq; i++)
			{
				PointDouble2D point;
				if (!uwnvk(i, ref iNextBlock, ref index, out point))
				{
					break;
				}
				// Squared distance is enough for comparing points, so no square root is taken. X
				// and Y are weighted in their raw value units.
				double distance = (point.X - xValue) * (point.X - xValue) + (point.Y - yValue) * (point.Y - yValue);
				if (distance < nearestDistance)
				{
					nearestDistance = distance;
					nearestSampleXValue = point.X;
					nearestSampleYValue = point.Y;
					nearestIndex = i;
				}
			}
			// The result is false only when no point could be read, for example when the series is
			// empty.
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
			if (m_bIsDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.IsPositionOver", "IsPositionOver called on disposed object.");
			}
			if (useDIP)
			{
				y = (int)DpiHelper.DipToPx((float)y, useVerticalDpi: false);
			}
			if (m_graphArea != null && m_axisX != null && m_axisY != null && m_axisX.CoordToValue(x, out var value, false, useDIP) && 1 < natwq)
			{
				int iNextBlock = nauar;
				int index = 0;
				m_axisY.CoordToValue(y, out var value2, useDIP);
				m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
				PointFloat mousePoint = RenderHelper.RoundToPixels(m_graphArea.m_viewXY.ValueToCoordinate(value, value2, top, height, m_axisX, m_axisY));
				m_axisX.CoordToValuePx(0, out var xAtStart, false);
				m_axisX.CoordToValuePx((int)m_dLineWidth + 2, out var xAtLineWidth, false);
				// The tolerance is the line width plus 2 pixels, converted to X value units. It is
				// made positive so that reversed axes work too.
				double xTolerance = xAtLineWidth - xAtStart;
				if (xTolerance < 0.0)
				{
					xTolerance = 0.0 - xTolerance;
				}
				m_axisY.CoordToValue(0f, out var yAtStart);
				m_axisY.CoordToValue((float)((int)m_dLineWidth + 2), out var yAtLineWidth);
				// The same pixel tolerance is converted to Y value units.
				double yTolerance = yAtLineWidth - yAtStart;
				if (yTolerance < 0.0)
				{
					yTolerance = 0.0 - yTolerance;
				}
				if (uwnvk(0, ref iNextBlock, ref index, out var previous))
				{
					// The Y offset of the series is added, so hit testing matches the shifted line
					// that is drawn.
					PointFloat previousCoord = m_graphArea.m_viewXY.ValueToCoordinate(previous.X, previous.Y + m_dOffset, top, height, m_axisX, m_axisY);
					bool previousCoordValid = true;
					double minX = previous.X;
					double minY = previous.Y;
					for (int i = 1; i < natwq; i++)
					{
						uwnvk(i, ref iNextBlock, ref index, out var current);
						if (!previousCoordValid)
						{
							// The screen coordinate of the previous point is computed again only
							// when the last iteration did not already produce it. This avoids a
							// conversion per segment.
							previousCoord = m_graphArea.m_viewXY.ValueToCoordinate(previous.X, previous.Y + m_dOffset, top, height, m_axisX, m_axisY);
						}
						previousCoordValid = false;
						double maxX = current.X;
						double maxY = current.Y;
						if (maxX < minX)
						{
							ValueUtils.Swap(ref minX, ref maxX);
						}
						// A cheap bounding-box check in value space, widened by the tolerance,
						// filters segments before the exact pixel distance test.
						if (minX - xTolerance <= value && value <= maxX + xTolerance)
						{
							if (maxY < minY)
							{
								ValueUtils.Swap(ref minY, ref maxY);
							}
							if (minY - yTolerance + m_dOffset <= value2 && value2 <= maxY + yTolerance + m_dOffset)
							{
								PointFloat currentCoord = m_graphArea.m_viewXY.ValueToCoordinate(current.X, current.Y + m_dOffset, top, height, m_axisX, m_axisY);
								// The position is over the line when it lies within half the line
								// width of the segment, measured in rounded pixels.
								if (MathRoutines.PointDistanceFromLineSegment(RenderHelper.RoundToPixels(previousCoord), RenderHelper.RoundToPixels(currentCoord), mousePoint) < m_dLineWidth / 2.0)
								{
									return true;
								}
								previousCoord = currentCoord;
								previousCoordValid = true;
							}
						}
						// The current point becomes the start of the next segment, and its
						// unswapped values are restored for the next bounding box.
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
			// The drop count is the overshoot: with 12000 points and a limit of 10000, 2000 old
			// points are requested for removal. Because data is stored in whole blocks, more
			// points than the limit may remain.
			DropOldData(double.NaN, natwq - m_iPointCountLimit, true);
		}

		PointDouble2D IDataCursor<PointDouble2D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat mousePosition, ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, out ElvaRo.WinForms.Charting.PointFloat nearestCoord, out float distance)
		{
			distance = float.MaxValue;
			if (m_bEnableCursorTracking && m_bVisible && natwq >= 1)
			{
				// A position outside every X graph segment yields a NaN point and a NaN
				// coordinate.
				int segmentIndex = m_axisX.GetGraphSegmentIndex(mousePosition.X);
				if (segmentIndex < 0)
				{
					nearestCoord = new PointFloat(float.NaN, float.NaN);
					return new PointDouble2D(double.NaN, double.NaN);
				}
				m_axisY.GetGraphSegmentTopAndHeight(out var top, out var height);
				// Y limiting is applied when either the segment limit mode or the stack segment
				// flag asks for it.
				bool limitY = m_eLimitYToSegment != LimitYToSegment.None || m_bLimitYToStackSegment;
				ViewXY view = m_ownerNode as ViewXY;
				float nearestDistance = float.MaxValue;
				PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
				PointFloat resultCoord = new PointFloat(float.NaN, float.NaN);
				// In snap mode, only actual data points are candidates, compared by screen
				// distance. Otherwise, the nearest position along each line segment is used.
				if (cursor.m_bSnapToNearestDataPoint)
				{
					int pointIndex = 0;
					int block = nauar;
					int blockStart = naucj[pointIndex];
					while (uwnvk(pointIndex, ref block, ref blockStart, out var point))
					{
						PointFloat pointCoord = view.ValueToCoordinate(point.X, point.Y, top, height, m_axisX, m_axisY);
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
					AxisSegmentArea area = m_axisX.GetSegmentArea((int)mousePosition.X, (int)mousePosition.Y, segmentIndex, pbFullX: false);
					if (area == null || natwq < 1)
					{
						nearestCoord = new PointFloat(float.NaN, float.NaN);
						return new PointDouble2D(double.NaN, double.NaN);
					}
					int block = nauar;
					int blockStart = naucj[block];
					int lastIndex = natwq - 1;
					if (uwnvk(0, ref block, ref blockStart, out var first))
					{
						double pdXValue = first.X;
						double pdYValue = first.Y;
						// Each consecutive pair of points forms one segment that is tested against
						// the mouse position.
						for (int j = 1; j <= lastIndex; j++)
						{
							if (!uwnvk(j, ref block, ref blockStart, out var current))
							{
								break;
							}
							double currentX = current.X;
							double currentY = current.Y;
							UpdateNearestOnSegment(mousePosition, ref nearestDistance, ref resultCoord, ref result, pdXValue, pdYValue, currentX, currentY, area, useYLimiting: limitY, out var _, useSnapX: false);
							pdXValue = currentX;
							pdYValue = currentY;
						}
					}
				}
				nearestCoord = resultCoord;
				return result;
			}
			nearestCoord = new PointFloat(float.NaN, float.NaN);
			return new PointDouble2D(double.NaN, double.NaN);
		}
	}
}
