/*
 * Keeps a freeform XY line as a ring of double[N,2] blocks, with X in column 0 and Y in column 1.
 * It gives the charting base class point counts, per-point lookups, X/Y extents, render parameters
 * and hit tests over that ring. AddPoints appends a block. When the limiter is enabled,
 * PreserveMaxPointCount then drops whole oldest blocks by moving m_iFirstBlockIndex forward. Most
 * queries read points in order through GetXYValue, which keeps the current block index and the
 * count of points in earlier blocks between calls, so a sequential scan never restarts from the
 * first block. The solvers and hit tests convert between data values and screen coordinates
 * through the series' X and Y axes.
 */
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	using ElvaRo.WPF.ChartingMVVM.Axes;
	using ElvaRo.WPF.ChartingMVVM.DataCursor;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Windows;


	public partial class LiteFreeformLineSeries
	{
		/// <summary>
		/// Adds a block of points to the end of the series.
		/// </summary>
		/// <param name="data">Data to add.</param>
		/// <param name="invalidateChart">Should chart be invalidated after this operation.</param>
		/// <returns>Current point count.</returns>
		/// <remarks>
		/// Use Points property if you need to erase old series and replace them with new one.
		/// </remarks>
		public int AddPoints(double[,] data, bool invalidateChart)
		{
			// Add new block separately
			AddDataBlock(data, false);

			// Pruning runs only after the new block is stored, and only when the count is strictly
			// above the limit. With a limit of 10000 and exactly 10000 points, nothing is dropped.
			if(m_bPointCountLimitEnabled && m_iPointCountLimit < m_iPointCount)
			{
				// Whole blocks are dropped, never single points, so the count can stay above the
				// limit after this call.
				PreserveMaxPointCount();
			}

			if (invalidateChart)
			{
				// Runs only when invalidateChart is true. Callers can pass false on all adds but
				// the last so they share one redraw.
				NotifyChanged(this, this, 0u, "");
			}

			// The returned count already reflects any blocks dropped by the limiter above.
			return m_iPointCount;
		}

		/// <summary>
		/// Removes a disposed series from the owner view's series list.
		/// </summary>
		internal override void UnregisterFromOwner(ChartNode node)
		{
			// Removal happens only for a disposed series, and only when every link from the owner
			// down to the view's lite freeform list exists. Otherwise the call does nothing.
			if (m_bDisposed && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listLiteFreeformLineSeries != null)
			{
				// The cast throws InvalidCastException if node is not a LiteFreeformLineSeries.
				m_owner.Chart.m_viewXY.m_listLiteFreeformLineSeries.Remove((LiteFreeformLineSeries)node);
			}
		}

		/// <summary>
		/// The DependencyProperty for the PointCount property.
		/// </summary>
		public static readonly DependencyProperty PointCountProperty =
			DependencyProperty.Register(nameof(PointCount), typeof(int),
			typeof(LiteFreeformLineSeries), new PropertyMetadata(0));

		/// <summary>
		/// The DependencyProperty for the Points property.
		/// </summary>
		public static readonly DependencyProperty PointsProperty =
			DependencyProperty.Register(nameof(Points), typeof(double[][,]), typeof(LiteFreeformLineSeries),
			new PropertyMetadata(null, OnPointsPropertyChanged));

		/// <summary>
		/// The DependencyProperty for the PointCountLimit property.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitProperty =
			ChartNode.RegisterDependencyProperty<int, LiteFreeformLineSeries>(nameof(PointCountLimit), 10000,
				OnPointCountLimitPropertyChanged, null, null);

		/// <summary>
		/// The DependencyProperty for the PointCountLimitEnabled property.
		/// </summary>
		public static readonly DependencyProperty PointCountLimitEnabledProperty =
			ChartNode.RegisterDependencyProperty<bool, LiteFreeformLineSeries>(nameof(PointCountLimitEnabled), false,
				OnPointCountLimitEnabledPropertyChanged, null, null);

		/// DependencyProperty for the LimitYToStackSegment property.
		public static readonly DependencyProperty LimitYToStackSegmentProperty =
			ChartNode.RegisterDependencyProperty<LimitYToSegment, LiteFreeformLineSeries>(nameof(LimitYToStackSegment),
				LimitYToSegment.None, OnLimitYToStackSegmentPropertyChanged, null, null);

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.UpdatePointAndCountProperties()" />.
		internal override void UpdatePointAndCountProperties()
		{
			// Copies the internal counter into the PointCount dependency property, which is the
			// value that readers of PointCount see.
			SetValue(PointCountProperty, m_iPointCount);
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.UpdatePointsProperty()" />.
		internal override void UpdatePointsProperty()
		{
			// SetCurrentValue leaves any binding on Points in place. OnPointsPropertyChanged
			// returns at once when the new array is the same instance as m_dataBlocks, so this
			// call does not reload the data.
			SetCurrentValue(PointsProperty, m_dataBlocks);
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetRenderEndIndex(double, double, float)" />.
		internal override double GetRenderEndIndex(double rangeMin, double rangeMax, float width)
		{
			// The range and width arguments are ignored, and rendering always runs to the last
			// render point. For example, with m_renderPointCount 500 the end index is 499.
			m_renderEndIndex = m_renderPointCount - 1;
			return m_renderEndIndex;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetPointCount(int)" />.
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetPointCount(int blockIndex)
		{
			// A null slot, whether unused or dropped by the limiter, counts as zero points.
			// GetXYValue treats that zero as the end of its walk.
			if (m_dataBlocks[blockIndex] != null)
				return m_dataBlocks[blockIndex].GetLength(0);
			return 0;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetYValue(int, int)" />.
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override double GetYValue(int blockIndex, int pointIndex)
		{
			// Reads column 1 (Y) directly, with no range check on either index.
			return m_dataBlocks[blockIndex][pointIndex, 1];
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetPointXY(int, int)" />.
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override PointDouble2D GetPointXY(int blockIndex, int pointIndex)
		{
			// Builds the point from column 0 as X and column 1 as Y of the addressed row.
			return new PointDouble2D(m_dataBlocks[blockIndex][pointIndex, 0], m_dataBlocks[blockIndex][pointIndex, 1]);
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetBlockPointCount(TX)" />.
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int GetBlockPointCount(double[,] block)
		{
			// A null block adds no points instead of throwing.
			if(block == null)
			{
				return 0;
			}
			return block.GetLength(0);
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.ClearData()" />.
		internal override void ClearData()
		{
			base.ClearData();
			// Once the base has reset its counters, a new array of m_iBlockCapacity null slots
			// replaces the ring, so the series no longer references any old block.
			m_dataBlocks = new double[m_iBlockCapacity][,];
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetXValue(int)" />.
		internal override double GetXValue(int index)
		{
			return GetPointByIndex(index).m_X;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.SetCoorOffsetAndScale(double, double, int)" />.
		internal override void SetCoorOffsetAndScale(double offset, double scale, int mode)
		{
			base.SetCoorOffsetAndScale(offset, scale, mode);

			// A highlighted series gets the pink gradient after the base has set offset and scale.
			// Blink mode returns first, so the gradient is skipped for it.
			if (IsHighlighted())
			{
				if (m_mouseHighlight == ElvaRo.WPF.ChartingMVVM.Highlight.Blink)
				{
					return;
				}
				RenderConversions.ApplyGradient(DefaultColors.PinkGradient);
			}
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetDataIndexByXYPositionImpl(double, out int, out int)" />.
		internal override int GetDataIndexByXYPositionImpl(double value, out int blockIndex, out int restCount)
		{
			// The value is ignored. The method always reports the oldest live block, a zero rest
			// count and index 0, so any lookup built on it starts from the first point.
			blockIndex = m_iFirstBlockIndex;
			restCount = 0;

			return 0;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.HwCoord(float, float, float, double, double, double, float)" />.
		internal override float HwCoord(float viewportWidth, float scale, float margin, double value, double rangeMin, double rangeLength, float reserved)
		{
			// Maps a value to clip space, where -1 is the left edge of the viewport. Example:
			// viewport 1000, scale 0.8, margin 100. A value at rangeMin gives -1 + 2*(0.1 + 0) =
			// -0.8, and a value at rangeMax gives -1 + 2*(0.1 + 0.8) = 0.8.
			return -1.0f + (float)(2 * (margin / viewportWidth + (value - rangeMin) / rangeLength * scale));
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetMinMaxFromXRange(out double, out double, double, double, bool)" />.
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if (m_bDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries", "Can not call methods on disposed LiteFreeformLineSeries instances");
			}

			// If no point passes the filters, these start values come back unchanged while the
			// method still returns true, so the caller sees yMin greater than yMax.
			double visibleYMin = double.MaxValue;
			double visibleYMax = double.MinValue;

			// Starts the block walk at m_iFirstBlockIndex, so index i is counted from the oldest
			// live block.
			int blockIndex = m_iFirstBlockIndex;
			int restCount = 0;

			// Every point is visited. The X range test sits inside the loop and never ends it
			// early.
			for (int i = 0; i < m_iPointCount; i++)
			{
				PointDouble2D isolated;
				if (GetXYValue(i, ref blockIndex, ref restCount, out isolated))
				{
					double x = isolated.m_X;
					if (xRangeMin <= x && x <= xRangeMax)
					{
						double y = isolated.m_Y;
						// With ignoreZeros set, only a Y of exactly 0 is skipped.
						if (!ignoreZeros || y != 0)
						{
							if (y > visibleYMax)
							{
								visibleYMax = y;
							}
							if (y < visibleYMin)
							{
								visibleYMin = y;
							}

						}
					}
				}
			}
			yMin = visibleYMin;
			yMax = visibleYMax;
			return true;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetXYValue(int, ref int, ref int, out PointDouble2D)" />.
		internal override bool GetXYValue(int index, ref int blockIndexRef, ref int restCount, out PointDouble2D point)
		{
			// The point is set to NaN first, so every false return also leaves a NaN point.
			point = new PointDouble2D(double.NaN, double.NaN);
			// Index is counted from the oldest live point. An index at or past the count fails at
			// once.
			if (m_iPointCount <= index)
				return false;

			int blockIndex = blockIndexRef;
			int blockPointCount = GetPointCount(blockIndex);
			// Walks forward from blockIndexRef, and restCount grows by the size of each block
			// passed. Example: blocks of 100 and 50 points, index 120, starting with restCount 0.
			// The first check, 120 < 100, fails, so restCount becomes 100. In the next block 120 <
			// 150 holds, which gives row 20 of that block.
			while (0 < blockPointCount)
			{
				if (index < restCount + blockPointCount)
				{
					// The block where the point was found is written back, and restCount stays at
					// the count before that block. The next call can therefore resume here, but
					// only if it passes an index no smaller than restCount.
					blockIndexRef = blockIndex;
					point = GetPointXY(blockIndex, index - restCount);
					return true;
				}
				restCount += blockPointCount;
				blockIndex++;
				// Wraps past the end of the ring back to slot 0.
				if (m_iBlockCapacity <= blockIndex) { blockIndex = 0; }
				blockPointCount = GetPointCount(blockIndex);
			}
			// The walk ends at the first null or empty block, so a gap in the ring hides every
			// block after it.
			return false;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GenerateVertices(double, double, bool, bool, out float, out float)" />.
		internal override void GenerateVertices(double rangeMin, double rangeMax, bool reversed, bool option, out float offset, out float scale)
		{
			// Cleared so that AddRenderParametersToList passes the raw data blocks instead of
			// generated vertices.
			m_bVerticesGenerated = false;

			// y is the ratio of graph width to viewport width and serves as the scale inside
			// HwCoord. The returned scale converts pixels to clip units, since the clip range
			// spans 2.
			float y = m_chart.GraphWidth / m_chart.ViewportWidth;
			scale = 2.0f / m_chart.ViewportWidth;
			float yyy = m_chart.MarginLeft;
			if (reversed)
			{
				// For a reversed axis the origin moves to the right margin edge, and both scales
				// are negated so larger values lie further left.
				yyy = m_chart.ViewportWidth - m_chart.MarginRight;
				// Handle reversed axis
				scale = -scale;
				y = -y;
			}
			// The offset is the clip X of the first row of the oldest block. That block must be
			// non-null and hold at least one row, or this indexing throws.
			offset = HwCoord(m_chart.ViewportWidth, y, yyy, m_dataBlocks[m_iFirstBlockIndex][0, 0], rangeMin, rangeMax - rangeMin, 0);

			// The whole series is drawn from its first point.
			m_iDrawStartIndex = 0;
			m_iDrawPointCount = m_iPointCount;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.AddRenderParametersToList(double, double, int, int, ref ColorRD[], ref float[][], ref double[][,], ref float[][][], ref float[][][,], ref double[][][,], int, bool, RDE.Setup, bool, int, bool)" />.
		internal override void AddRenderParametersToList(double rangeMin, double rangeMax, int startIndex, int endIndex, ref ElvaRo.RenderingDefinitions.ColorRD[] colors, ref float[][] values, ref double[][,] points, ref float[][][] vertices, ref float[][][,] vertices2D, ref double[][][,] dataBlocks, int seriesCount, bool visibleOnly, RDE.Setup setup, bool firstPass, int seriesIndex, bool lastPass)
		{
			base.AddRenderParametersToList(rangeMin, rangeMax, startIndex, endIndex, ref colors, ref values, ref points, ref vertices, ref vertices2D, ref dataBlocks, seriesCount, visibleOnly, setup, firstPass, seriesIndex, lastPass);

			// With generated vertices, the points left by the base call are kept. Without them,
			// the raw block ring goes to the renderer with its start slot.
			if (m_bVerticesGenerated)
			{
				vertices[seriesIndex] = null;
				vertices2D[seriesIndex] = null;
				dataBlocks[seriesIndex] = null;
			}
			else
			{
				points[seriesIndex] = null;
				vertices[seriesIndex] = null;
				vertices2D[seriesIndex] = null;
				dataBlocks[seriesIndex] = m_dataBlocks;
			}
			// Both branches need the first block index and data offset to locate the live part of
			// the ring.
			setup.FirstBlockIndices[seriesIndex] = m_iFirstBlockIndex;
			setup.DataOffsets[seriesIndex, 0] = m_renderDataOffset;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.GetXMinMax(out double, out double)" />.
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			if (0 < m_iPointCount)
			{
				// Cached extents are reused until something clears StatDataValid.
				if (m_statData.StatDataValid)
				{
					xMin = m_statData.XMin;
					xMax = m_statData.XMax;
					return true;
				}

				// Loop data to calculate stat data
				if (0 < m_iPointCount)
				{
					int blockIndex = m_iFirstBlockIndex;
					int restCount = 0;

					PointDouble2D isolated;
					GetXYValue(0, ref blockIndex, ref restCount, out isolated);
					xMin = isolated.m_X;
					xMax = isolated.m_X;
					double visibleYMin = isolated.m_Y;
					double visibleYMax = isolated.m_Y;

					// A single pass from the second point finds both X and Y extents, with the
					// first point as the start value.
					for (int i = 1; i < m_iPointCount; i++)
					{
						if (!GetXYValue(i, ref blockIndex, ref restCount, out isolated))
						{
							break;
						}
						// An else-if is enough here because min never exceeds max, so one value
						// can't pass both tests.
						if (isolated.m_X < xMin) { xMin = isolated.m_X; }
						else if (xMax < isolated.m_X) { xMax = isolated.m_X; }

						if (isolated.m_Y < visibleYMin) { visibleYMin = isolated.m_Y; }
						else if (visibleYMax < isolated.m_Y) { visibleYMax = isolated.m_Y; }
					}

					m_statData.XMin = xMin;
					m_statData.XMax = xMax;
					// Visible Y is clipped to the Y axis range. With an axis of 0..100 and data of
					// -5..120, the stored values are 0 and 100.
					if (visibleYMin < m_axisY.m_dMinimum) visibleYMin = m_axisY.m_dMinimum;
					if (m_axisY.m_dMaximum < visibleYMax) visibleYMax = m_axisY.m_dMaximum;
					m_statData.VisibleYMin = visibleYMin;
					m_statData.VisibleYMax = visibleYMax;
					// Only the X extents are returned, but the clipped Y extents are cached too.
					m_statData.StatDataValid = true;
					return true;
				}
			}
			// An empty series reports zero extents and returns false.
			xMin = xMax = 0;
			return false;
		}

		/// <see cref="LiteFreeformLineSeries.OldDataDroppedEventHandler"/>.
		internal void RaiseOldDataDropped(double existingMinX, double droppedBeforeX)
		{
			// Event args are built only when at least one handler is attached.
			if (m_eventOldDataDropped != null)
			{
                OldDataDroppedLiteFreeFormLineSeriesEventArgs e = new OldDataDroppedLiteFreeFormLineSeriesEventArgs();
				e.DroppedBeforeX = droppedBeforeX;
				e.ExistingDataPointMinX = existingMinX;
				e.Series = this;
				m_eventOldDataDropped(this, e);
			}
		}

		/// <summary>
		/// Returns Y-value(s) at given X-coordinate, taking series' current X and Y-ranges into account.<br></br>
		/// In case there is only one Y-value at the required X-coordinate, list will contain a single <see cref="LineSeriesCoordinateSolveResult"/>.<br></br>
		/// If given X-coordinate is between two data-points' X-coordinates, the resulting list will contain two <see cref="LineSeriesValueSolveResult"/>'s.<br></br>
		/// </summary>
		/// <param name="x">X-coordinate</param>
		/// <param name="useDIP">If you wish to give the coordinate in device-independent pixels set this value to True. Default is False</param>
		/// <returns>
		/// List of <see cref="LineSeriesCoordinateSolveResult"/> or <see cref="LineSeriesValueSolveResult"/>
		/// </returns>
		/// <exception cref="ObjectDisposedException">This event chart or series is disposed</exception>
		/// <exception cref="Exception">Chart or series ranges are invalid. Possibly chart doesn't have enough ViewPort area.</exception>
		public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
		{
			if (m_bDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.SolveYCoordsAtXCoord", "Can not call methods on disposed objects.");
			}

			IList<LineSeriesCoordinateSolveResult> result = new List<LineSeriesCoordinateSolveResult>();

			// Only x is converted from device-independent units to pixels. The rest of the search
			// works in pixels.
			if (useDIP)
				x = DpiHelper.DipToPx(x, true);

			// The pixel is truncated to an int for range validation. A failed check returns an
			// empty list, not an exception.
			if (!ValidateSolveRange((int)x, m_iPointCount, null, false))
			{
				return result;
			}

			double doubleX;
			// The converted value is used only for the NaN check. The intersection search below
			// runs in screen coordinates.
			m_axisX.CoordToValueInternal((int)x, out doubleX, false);
			if (double.IsNaN(doubleX))
			{
				return result;
			}

			// At least 2 rows
			// Calc using doubleX
			int blockIndex = m_iFirstBlockIndex;
			int restCount = 0;
			PointDouble2D isolated;
			if (!GetXYValue(0, ref blockIndex, ref restCount, out isolated))
			{
				return result;
			}
			// Each data point is projected to screen pixels, and each pair of neighbouring points
			// forms one segment.
			float xPrev = m_axisX.ValueToCoordInternal(isolated.X, false, (Segment2D)null);
			float yPrev = m_axisY.ValueToCoordInternal(isolated.Y);
			for (int i = 1; i < m_iPointCount; i++)
			{
				PointDouble2D iso;
				if (GetXYValue(i, ref blockIndex, ref restCount, out iso))
				{
					float xNow = m_axisX.ValueToCoordInternal(iso.X, false, (Segment2D)null);
					float yNow = m_axisY.ValueToCoordInternal(iso.Y);

					// Both orders are tested because a freeform line may step left or right in X.
					// A line that crosses the vertical at x several times yields one result per
					// crossing segment.
					if ((xPrev <= x && x <= xNow) || (xNow <= x && x <= xPrev))
					{
						// Intersection found

						LineSeriesCoordinateSolveResult tempResult = default(LineSeriesCoordinateSolveResult);
						PointFloat intersectionCoord;
						// The vertical probe at x reaches 10 px past both Y ends of the segment,
						// so it always spans the segment's height. A result is added only when
						// LineIntersection reports a hit.
						if (MathRoutines.LineIntersection(
							new PointFloat(xPrev, yPrev),
							new PointFloat(xNow, yNow),
							new PointFloat(x, Math.Min(yPrev, yNow) - 10),
							new PointFloat(x, Math.Max(yPrev, yNow) + 10), out intersectionCoord))
						{
							// Top and bottom both hold the single crossing Y. MinIndex is the
							// index of the segment's later point.
							tempResult.CoordBottom = intersectionCoord.Y;
							tempResult.CoordTop = intersectionCoord.Y;
							tempResult.MinIndex = i;
							tempResult.NearestX = x;
							tempResult.PointCount = 1;
							tempResult.SolveStatus = LineSeriesSolveStatus.OK;
							result.Add(tempResult);
						}
					}

					// The current point becomes the start of the next segment even when no
					// crossing was found.
					xPrev = xNow;
					yPrev = yNow;
				}
			}
			return result;
		}

		/// <see cref="LineSeriesCoordinateSolveResult"/>.
		/// <param name="x">X-coordinate</param>
		/// <exception cref="NotSupportedException">Is not supported in this series type. LightningChart lite-series do not have protected memory areas.</exception>
		public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			// Always throws. Values at an X are available through SolveYValuesAtXValue, which
			// returns every crossing.
			throw new NotSupportedException("SolveYValueAtXValue is not supported by this series type.");
		}

		/// <summary>
		/// Returns Y-value(s) at given X-coordinate, taking series' current X and Y-ranges into account.<br></br>
		/// </summary>
		/// <param name="x"></param>
		/// <returns>
		/// List of <see cref="LineSeriesValueSolveResult"/>
		/// </returns>
		/// <exception cref="ObjectDisposedException">This event chart or series is disposed</exception>
		/// <exception cref="InvalidOperationException">Chart or series ranges are invalid. Possibly chart doesn't have enough ViewPort area.</exception>
		public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
		{
			if (m_bDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.SolveYCoordsAtXValue", "Can not call methods on disposed objects.");
			}

			IList<LineSeriesValueSolveResult> result = new List<LineSeriesValueSolveResult>();

			// The range check gets coordinate 0 with the value flag set, since no pixel input
			// exists here.
			if (!ValidateSolveRange(0, m_iPointCount, null, true))
			{
				return result;
			}

			int blockIndex = m_iFirstBlockIndex;
			int restCount = 0;
			PointDouble2D isolated;
			if (!GetXYValue(0, ref blockIndex, ref restCount, out isolated))
			{
				return result;
			}
			// Unlike SolveYCoordsAtXCoord, the search stays in data units with no axis conversion.
			double xPrev = isolated.X;
			double yPrev = isolated.Y;
			for (int i = 1; i < m_iPointCount; i++)
			{
				PointDouble2D iso;
				if (GetXYValue(i, ref blockIndex, ref restCount, out iso))
				{
					double xNow = iso.X;
					double yNow = iso.Y;

					if ((xPrev <= x && x <= xNow) || (xNow <= x && x <= xPrev))
					{
						// Intersection found
						double yMin, yMax;
						double nearestX = xPrev;

						// Linear interpolation along the segment. Example: from (0,10) to (4,30)
						// at x = 1, the slope is 5, so YMin = YMax = 15.
						if (xNow != xPrev)
						{
							double slope = (yNow - yPrev) / (xNow - xPrev);
							double yMinMax = yPrev + slope * (x - xPrev);
							yMin = yMax = yMinMax;
							nearestX = x;
						}
						else
						{
							// A vertical segment has no single Y at x, so its two end Ys form the
							// range and NearestX stays at xPrev.
							if (yPrev < yNow)
							{
								yMin = yPrev;
								yMax = yNow;
							}
							else
							{
								yMin = yNow;
								yMax = yPrev;
							}
						}

						LineSeriesValueSolveResult tempResult = new LineSeriesValueSolveResult()
						{
							NearestDataPointIndex = i,
							NearestX = nearestX,
							SolveStatus = LineSeriesSolveStatus.OK,
							YMin = yMin,
							YMax = yMax
						};
						result.Add(tempResult);
					}
					xPrev = xNow;
					yPrev = yNow;
				}
			}
			return result;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.SolveNearestSampleByValue(double, double, out double, out double, out int)" />.
		public override bool SolveNearestSampleByValue(
			double xValue,
			double yValue,
			out double nearestSampleXValue,
			out double nearestSampleYValue,
			out int nearestIndex)
		{
			int blockIndex = m_iFirstBlockIndex;
			int restCount = m_aBlockRestCounts[blockIndex];

			// A brute-force scan by squared Euclidean distance in data units. The square root is
			// skipped because it does not change which point is nearest. X and Y units are mixed
			// as they stand.
			double nearestDistanceSquared = double.MaxValue;
			nearestSampleXValue = nearestSampleYValue = double.NaN;
			nearestIndex = -1;
			for (int i = 0; i < m_iPointCount; i++)
			{
				PointDouble2D isolated;
				if (!GetXYValue(i, ref blockIndex, ref restCount, out isolated))
					break;
				double distanceSquared = (isolated.m_X - xValue) * (isolated.m_X - xValue) +
					(isolated.m_Y - yValue) * (isolated.m_Y - yValue);
				// The strict less-than keeps the earliest point on ties.
				if (distanceSquared < nearestDistanceSquared)
				{
					nearestDistanceSquared = distanceSquared;
					nearestSampleXValue = isolated.m_X;
					nearestSampleYValue = isolated.m_Y;
					nearestIndex = i;
				}
			}
			// Returns false when not even the first point could be read, and the outputs then stay
			// NaN and -1.
			return 0 <= nearestIndex;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.IsPositionOver(int, int, bool)" />.
		public override bool IsPositionOver(int x, int y, bool useDIP = true)
		{
			if (m_bDisposed)
			{
				throw new ObjectDisposedException("LiteFreeformLineSeries.IsPositionOver", "Can not call methods on disposed objects.");
			}

			// Only y is converted here. x goes to CoordToValue together with the useDIP flag.
			if (useDIP)
				y = (int)(DpiHelper.DipToPx(y, false));

			double valueX;
			if (m_chart != null && m_axisX != null && m_axisY != null && m_axisX.CoordToValue(x, out valueX, false, useDIP))
			{
				// A hit needs a segment, so at least two points are required.
				if (1 < m_iPointCount)
				{
					int blockIndex = m_iFirstBlockIndex;
					int restCount = 0;
					double valueY;
					m_axisY.CoordToValue(y, out valueY, useDIP);

					float graphTop, graphHeight;

					m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

					PointFloat mouseCoord = RenderConversions.ToPointFloat(m_chart.m_viewXY.GetPointCoord(valueX, valueY, graphTop, graphHeight, m_axisX, m_axisY));
					double segmentX;
					// The tolerance is the data-unit width of the line width plus 2 px, measured
					// from coordinate 0. It is made positive because the axis may run reversed.
					m_axisX.CoordToValueInternal(0, out segmentX, false);
					double segmentX2;
					m_axisX.CoordToValueInternal((int)m_dLineWidth + 2, out segmentX2, false);
					double xDistance = segmentX2 - segmentX;
					if (xDistance < 0)
					{
						xDistance = -xDistance;
					}
					double segmentY;
					m_axisY.CoordToValueInternal(0f, out segmentY);
					double segmentY2;
					m_axisY.CoordToValueInternal((float)((int)m_dLineWidth + 2), out segmentY2);
					double yDistance = segmentY2 - segmentY;
					if (yDistance < 0)
					{
						yDistance = -yDistance;
					}
					PointDouble2D isolated;
					// prev holds the screen start of the segment. Each iteration rebuilds it from
					// isolated unless the iteration before already stored next into it.
					if (GetXYValue(0, ref blockIndex, ref restCount, out isolated))
					{
						ElvaRo.RenderingDefinitions.PointFloat prev = m_chart.m_viewXY.GetPointCoord(isolated.m_X, isolated.m_Y + m_dOffset, graphTop, graphHeight, m_axisX, m_axisY);
						ElvaRo.RenderingDefinitions.PointFloat next;

						bool alreadyHit = true;

						double min = isolated.m_X;
						double max = isolated.m_Y;

						for (int i = 1; i < m_iPointCount; i++)
						{
							PointDouble2D nextPoint;
							GetXYValue(i, ref blockIndex, ref restCount, out nextPoint);
							if (!alreadyHit)
							{
								prev = m_chart.m_viewXY.GetPointCoord(isolated.m_X, isolated.m_Y + m_dOffset, graphTop, graphHeight, m_axisX, m_axisY);
							}
							alreadyHit = false;

							double nextX = nextPoint.m_X;
							double nextY = nextPoint.m_Y;

							// The swap orders the X pair so the widened box test below works
							// whichever way the segment runs.
							if (nextX < min)
							{
								MathHelpers.Swap<double>(ref min, ref nextX);
							}

							// A cheap box test in data units, widened by the tolerance, comes
							// before the pixel distance test.
							if (min - xDistance <= valueX && valueX <= nextX + xDistance)
							{
								// The Y pair is ordered the same way, and the offset shifts the
								// box to where the line is drawn.
								if (nextY < max)
								{
									MathHelpers.Swap<double>(ref max, ref nextY);
								}

								if (max - yDistance + m_dOffset <= valueY && valueY <= nextY + yDistance + m_dOffset)
								{
									next = m_chart.m_viewXY.GetPointCoord(nextPoint.m_X, nextPoint.m_Y + m_dOffset, graphTop, graphHeight, m_axisX, m_axisY);

									// Hit when the mouse lies closer to the drawn segment than
									// half the line width, measured in pixels.
									if (MathRoutines.PointDistanceFromLineSegment(RenderConversions.ToPointFloat(prev), RenderConversions.ToPointFloat(next), mouseCoord) < (m_dLineWidth / 2d))
									{
										return true;
									}

									prev = next;
									alreadyHit = true;
								}
							}

							// The next point's raw values become the start of the next segment,
							// which undoes any swap made above.
							min = nextPoint.m_X;
							max = nextPoint.m_Y;
							isolated = nextPoint;
						}
					}
				}
			}
			return false;
		}

		/// <see cref="BlockSeriesBase&lt;PointDouble2D&gt;.PreserveMaxPointCount()" />.
		private void PreserveMaxPointCount()
		{
			// Drops oldest blocks only while the points that remain stay at or above the limit.
			// Example: limit 100 and blocks of 60, 60, 60 (180 points). Dropping the first leaves
			// 120, and dropping another would leave 60 < 100, so the loop stops with 120 points in
			// 2 blocks.
			int removeBlockIndex = m_iFirstBlockIndex;
			int availablePointCount = m_iPointCount;
			int availableBlockCount = m_iBlockCount;
			while (m_iPointCountLimit <= availablePointCount)
			{
				int pointCountInRemovableBlock = m_dataBlocks[removeBlockIndex].GetLength(0);
				int pointCountWhenRemoved = availablePointCount - pointCountInRemovableBlock;
				if (m_iPointCountLimit > pointCountWhenRemoved)
				{
					break;
				}
				// Clearing the slot releases the block and makes GetPointCount see zero there.
				m_dataBlocks[removeBlockIndex] = null;
				availablePointCount -= pointCountInRemovableBlock;

				removeBlockIndex++;
				if (m_iBlockCapacity <= removeBlockIndex) { removeBlockIndex = 0; }
				availableBlockCount--;
			}
			// Series state changes only when at least one block was dropped. The first live block
			// then moves to the slot after the last one removed.
			if (removeBlockIndex != m_iFirstBlockIndex)
			{
				m_iFirstBlockIndex = removeBlockIndex;
				m_iPointCount = availablePointCount;
				m_iDrawPointCount = availablePointCount;
				m_iBlockCount = availableBlockCount;
				m_bBlocksDropped = true;
			}
		}

		/// <summary>
		/// Returns the data point nearest to the cursor position and its screen coordinate, or NaN
		/// for both when nothing qualifies.
		/// </summary>
		PointDouble2D IDataCursor<PointDouble2D>.SolveNearestPoint(ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.RenderingDefinitions.PointFloat coordinate, out float cursorDistance)
		{
			cursorDistance = float.MaxValue;
			// Tracking disabled, a hidden series or no points gives the NaN result at once.
			if (!m_bEnableCursorTracking || !m_bVisible || m_iPointCount < 1)
			{
				coordinate = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}

			// A negative index means no X axis segment lies near the position.
			int nearestXSegmentIndex = m_axisX.GetNearestSegmentIndex(position.X);
			if (nearestXSegmentIndex < 0)
			{
				coordinate = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return new PointDouble2D(double.NaN, double.NaN);
			}
			float defaultYSegmentTop;
			float defaultYSegmentHeight;
			m_axisY.GetGraphSegmentTopAndHeight(out defaultYSegmentTop, out defaultYSegmentHeight);
			ElvaRo.RenderingDefinitions.RectangleRD segmentBounds = m_axisX.GetSegmentAt((int)position.X, (int)position.Y, nearestXSegmentIndex, true).Bounds;

			// Either Y-limit setting confines the segment bounds to the default Y segment.
			bool limitY = m_eLimitYToSegment != LimitYToSegment.None || m_bLimitYToStackSegment;

			if (limitY)
			{
				segmentBounds.Y = defaultYSegmentTop;
				segmentBounds.Height = defaultYSegmentHeight;
			}

			double intersectionX;
			m_axisX.CoordToValueInternal((int)position.X, out intersectionX, false);
			ViewXY viewXY = m_owner as ViewXY;

			float nearestDistanceY = float.MaxValue;

			PointDouble2D nearestPoint = new PointDouble2D(double.NaN, double.NaN);
			ElvaRo.RenderingDefinitions.PointFloat nearestCoord = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
			// Snap mode picks the point with the smallest pixel distance. The loop has no upper
			// bound and ends only when GetXYValue fails.
			if (cursor.m_bSnapToNearestDataPoint)
			{
				int blockIndex = m_iFirstBlockIndex;
				// Uses the rest count of m_iFirstBlockIndex, the block the walk starts from.
				int restCount = m_aBlockRestCounts[blockIndex];
				for (int i = 0; ; i++)
				{
					PointDouble2D isolated;
					if (!GetXYValue(i, ref blockIndex, ref restCount, out isolated))
						break;

					ElvaRo.RenderingDefinitions.PointFloat currentCoord = viewXY.GetPointCoord(isolated.m_X, isolated.m_Y,
						defaultYSegmentTop, defaultYSegmentHeight, m_axisX, m_axisY);
					// YSegment coordinates
					float distance = MathRoutines.PointDistance(currentCoord, position);

					if (distance < nearestDistanceY)
					{
						nearestDistanceY = distance;
						nearestPoint = isolated;
						nearestCoord = currentCoord;
					}
				}
			}
			else
			{
				// Without snapping, each pair of neighbouring points is passed to TestIntersection
				// with this segment, which updates the nearest distance, coordinate and point
				// through its ref arguments.
				Segment2D horizontalSegment = m_axisX.GetSegmentAt((int)position.X, (int)position.Y, nearestXSegmentIndex,
					false);

				if (horizontalSegment == null || m_iPointCount < 1)
				{
					coordinate = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
					return new PointDouble2D(double.NaN, double.NaN);
				}
				PointDouble2D isolated;

				int blockIndex = m_iFirstBlockIndex;
				int restCount = m_aBlockRestCounts[blockIndex];
				int lastPointIndex = m_iPointCount - 1;

				if (GetXYValue(0, ref blockIndex, ref restCount, out isolated))
				{
					double leftX = isolated.m_X;
					double leftY = isolated.m_Y;

					for (int i = 1; i <= lastPointIndex; i++)
					{
						if (!GetXYValue(i, ref blockIndex, ref restCount, out isolated))
							break;

						double rightX = isolated.m_X;
						double rightY = isolated.m_Y;
						TestIntersection(position, ref nearestDistanceY, ref nearestCoord, ref nearestPoint,
									leftX, leftY, rightX, rightY,
									horizontalSegment, limitY, out _, false);
						leftX = rightX;
						leftY = rightY;
					}
				}
			}
			// If no candidate improved on the start values, both outputs remain NaN.
			coordinate = nearestCoord;
			return nearestPoint;
		}
	}
}
