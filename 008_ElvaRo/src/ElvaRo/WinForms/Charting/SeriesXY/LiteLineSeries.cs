/*
 * Stores a line series as a ring of double[N,2] blocks, with column 0 holding X and column 1
 * holding Y, and answers index, range and value queries over them. AddPoints, Points and
 * DeletePointsBeforeX pass blocks to the base class. Lookups go through uwnvu, which
 * binary-searches the blocks by their first X and then the rows of one block with uwnvh, turning
 * the result into a global index through the per-block start table naucj. Most queries rely on X
 * ascending both across and within blocks. For drawing, uwnvv picks a points-per-pixel step, and
 * uwnvr collapses points into min/max bins one pixel wide, carrying open-bin state in
 * lastBinClosed, binStartX and binEndX between calls.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.SeriesXY;

/// <summary>
/// Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.
/// </summary>
[Serializable]
[Description("Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
public class LiteLineSeries : BlockSeriesBase<double[,]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable, ILegendBoxItem
{
	/// <summary>
	/// The delegate to use for handlers that receive the OldDataDropped event.
	/// </summary>
	[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
	public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteLineSeriesEventArgs e);

	/// <summary>
	/// True when the previous uwnvr pass ended on a closed bin. False makes the next pass resume
	/// the open bin from its stored extremes instead of starting a fresh one.
	/// </summary>
	[NonSerialized]
	private bool lastBinClosed = true;

	/// <summary>
	/// X where the current min/max bin began. It is passed with binEndX to inhwg when the bin is
	/// emitted, and it is kept across uwnvr calls so an open bin can be continued.
	/// </summary>
	[NonSerialized]
	private double binStartX;

	/// <summary>
	/// X of the last point folded into the current bin, updated for every point uwnvr visits.
	/// </summary>
	[NonSerialized]
	private double binEndX;

	/// <summary>
	/// Backing delegate for OldDataDropped. It is not serialized, so attached handlers do not
	/// survive serialization.
	/// </summary>
	[NonSerialized]
	private OldDataDroppedEventHandler oldDataDropped;

	/// <summary>
	/// Occurs when old data samples have been dropped.
	/// </summary>
	[Description("Occurs when old data samples have been dropped.")]
	public event OldDataDroppedEventHandler OldDataDropped
	{
		add
		{
			// Lock-free add: read the current delegate, build the combined one, and publish it
			// only if no other thread changed the field in between. Otherwise retry with the value
			// CompareExchange returned.
			OldDataDroppedEventHandler handler = oldDataDropped;
			OldDataDroppedEventHandler previous;
			do
			{
				previous = handler;
				OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler)Delegate.Combine(previous, value);
				handler = Interlocked.CompareExchange(ref oldDataDropped, combined, previous);
			}
			while (handler != previous);
		}
		remove
		{
			// Same compare-and-swap retry as add, but with Delegate.Remove. Removing a handler
			// that is not attached leaves the list unchanged.
			OldDataDroppedEventHandler handler = oldDataDropped;
			OldDataDroppedEventHandler previous;
			do
			{
				previous = handler;
				OldDataDroppedEventHandler combined = (OldDataDroppedEventHandler)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange(ref oldDataDropped, combined, previous);
			}
			while (handler != previous);
		}
	}

	/// <summary>
	/// Series points.
	/// </summary>
	[Description("Series points.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public double[][,] Points
	{
		set
		{
			if (m_bDisposeCompleted)
			{
				throw new ObjectDisposedException(global::gtbbp.ljpln(14377), global::gtbbp.ljpln(14440));
			}
			// Replaces every stored block with the given array of double[N,2] blocks, then
			// notifies the chart of the change.
			SetLockedBlocks(value);
			ExecPropertyChanged(this, this, 32, "");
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
			if (m_bDisposeCompleted)
			{
				throw new ObjectDisposedException(global::gtbbp.ljpln(14409), global::gtbbp.ljpln(15288));
			}
			// natwq is the total point count across all blocks. Other methods here use it as the
			// exclusive upper bound for global indices.
			return natwq;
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
			if (m_bDisposeCompleted)
			{
				throw new ObjectDisposedException(global::gtbbp.ljpln(15261), global::gtbbp.ljpln(15351));
			}
			return m_eLimitYToSegment;
		}
		set
		{
			if (m_bDisposeCompleted)
			{
				throw new ObjectDisposedException(global::gtbbp.ljpln(15302), global::gtbbp.ljpln(15160));
			}
			// Only a real change raises the notification, so assigning the current value does
			// nothing.
			if (value != m_eLimitYToSegment)
			{
				m_eLimitYToSegment = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}
	}

	/// <summary>
	/// Initializes a new instance of the LiteLineSeries class.
	/// </summary>
	public LiteLineSeries()
	{
	}

	/// <summary>
	/// Initializes a new instance of the LiteLineSeries class with the
	/// specified owner ViewXY chart, X axis, and Y axis.
	/// </summary>
	/// <param name="owner">Owner ViewXY chart.</param>
	/// <param name="axisX">X axis.</param>
	/// <param name="axisY">Y axis.</param>
	public LiteLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
		: base(owner, axisX, axisY)
	{
	}

	protected override void Construct()
	{
		base.Construct();
	}

	internal override void ImplDispose(ChartNode node)
	{
		ViewXY viewXY = m_Parent as ViewXY;
		// Removes the series from the owning ViewXY list only when disposal has completed, the
		// parent is a ViewXY, and that list exists. In every other case nothing happens.
		if (m_bDisposeCompleted && viewXY != null && viewXY.m_listLiteLineSeries != null)
		{
			viewXY.m_listLiteLineSeries.Remove((LiteLineSeries)node);
		}
	}

	/// <summary>
	/// Adds more points to the series.
	/// </summary>
	/// <param name="data">The points to add.</param>
	/// <param name="invalidateChart">Indicates whether owner chart should be automatically invalidated (Refresh is called).</param>
	/// <returns>Return how many old points were removed because of memory management.</returns>
	public int AddPoints(double[,] data, bool invalidateChart)
	{
		// Hands the whole array to AddBlock as a single block and returns its result.
		return AddBlock(data, invalidateChart);
	}

	/// <summary>
	/// Returns series point at the specified index.
	/// </summary>
	/// <param name="index">Zero-based index of the point to return.</param>
	/// <returns>Point (2D)</returns>
	public PointDouble2D GetPointAtIndex(int index)
	{
		return this[index];
	}

	/// <summary>
	/// Returns series point at the specified index.
	/// </summary>
	public PointDouble2D this[int index]
	{
		get
		{
			// A failed lookup is turned into IndexOutOfRangeException rather than returned as a
			// NaN point.
			if (uwnvk(index, out var point))
			{
				return point;
			}
			throw new IndexOutOfRangeException(string.Format(global::gtbbp.ljpln(13992), index));
		}
	}

	/// <summary>
	/// Seek the first sample with value surpassing the trigger level.
	/// </summary>
	/// <param name="trigPosX">The X coordinate to trigger position (index).</param>
	/// <param name="trigLevel">The trigger level.</param>
	/// <param name="seekStartX">The X coordinate to first point to start seeking from.</param>
	/// <param name="seekEndX">The X coordinate to last point to seek the trigger to.</param>
	/// <param name="edge">The slope of surpassing of trigger level.</param>
	/// <returns>Whether trigger position was found.</returns>
	public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
	{
		if (m_bDisposeCompleted)
		{
			throw new ObjectDisposedException(global::gtbbp.ljpln(13860), global::gtbbp.ljpln(13847));
		}
		// Holding the lock keeps blocks from changing during the search. When nauby is set the
		// read is refused with an exception whose message includes nauct.
		lock (m_lockPointsChanged)
		{
			if (nauby)
			{
				throw new Exception(global::gtbbp.ljpln(13922) + nauct);
			}
			// uwnvu maps seekStartX to the global index of the last point whose X is below it.
			// inhwm then receives that index together with the block that holds it.
			int startIndex = uwnvu(seekStartX, out var block, out var indexInBlock);
			if (startIndex < 0)
			{
				trigPosX = 0.0;
				return false;
			}
			return inhwm(out trigPosX, startIndex, block, trigLevel, seekStartX, seekEndX, edge);
		}
	}

	/// <summary>
	/// Deletes points that are before the given X.
	/// </summary>
	/// <param name="xValue">The maximum X of points to delete.</param>
	/// <param name="compactMemory">Whether to compact data memory, may decelerate operation.</param>
	public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
	{
		// uwnvz maps xValue to the global index of the last point below it. RemoveFromHead
		// receives both the X and that index.
		RemoveFromHead(xValue, uwnvz(xValue), compactMemory);
	}

	/// <summary>
	/// Estimates how many points share one pixel between minX and maxX, and stores the truncated
	/// value, at least 1, in naubw. If both bounds land on the same index, the base class estimate
	/// is returned instead.
	/// </summary>
	internal override double uwnvv(double minX, double maxX, float width)
	{
		int first = SeriesBaseXY.GetMinimumIndexFast(this, minX, natwq);
		int last = SeriesBaseXY.GetMinimumIndexFast(this, maxX, natwq);
		if (last == first)
		{
			return base.uwnvv(minX, maxX, width);
		}
		// Moves first backward and last forward over neighbouring points that share the boundary
		// point's X.
		if (0 < first)
		{
			double firstX = GetPointAtIndex(first).X;
			for (PointDouble2D pointAtIndex = GetPointAtIndex(first - 1); pointAtIndex.X == firstX && 0 < first; first--, pointAtIndex = GetPointAtIndex(first))
			{
			}
		}
		if (last < natwq - 1)
		{
			double lastX = GetPointAtIndex(last).X;
			for (PointDouble2D pointAtIndex2 = GetPointAtIndex(last + 1); pointAtIndex2.X == lastX && last < natwq - 1; last++, pointAtIndex2 = GetPointAtIndex(last))
			{
			}
		}
		uwnvk(first, out var firstPoint);
		uwnvk(last, out var lastPoint);
		// Converts both X values to pixel coordinates through natkp. The point count divided by
		// the pixel span gives points per pixel; for example, 1000 points over 250 pixels gives 4.
		// A negative span is turned positive.
		float lastCoord = natkp.xqrne(lastPoint.m_X);
		float firstCoord = natkp.xqrne(firstPoint.m_X);
		double pointsPerPixel = (double)(last - first) / ((double)lastCoord - (double)firstCoord);
		if (pointsPerPixel < 0.0)
		{
			pointsPerPixel = 0.0 - pointsPerPixel;
		}
		// Truncated to an int with a floor of 1, so 0.6 points per pixel gives a step of 1 and 4.9
		// gives 4. The unrounded value is what the method returns.
		int step = (int)pointsPerPixel;
		if (step < 1)
		{
			step = 1;
		}
		if (step != naubw)
		{
			naubw = step;
		}
		return pointsPerPixel;
	}

	/// <summary>
	/// Returns the X of the block's last row. The block must be non-null and non-empty.
	/// </summary>
	internal override double uwnvw(int block)
	{
		double[,] data = lockedBlocks[block];
		return data[data.GetLength(0) - 1, 0];
	}

	internal override int GetPointCount()
	{
		// Returns the row count of block nauar. When nauch is set, naube and naubd are also
		// lowered by that count.
		int count = uwnvl(nauar);
		if (nauch)
		{
			naube -= count;
			naubd -= count;
		}
		return count;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal override int uwnvl(int block)
	{
		// A null slot counts as an empty block, which ends the block walk in uwnvk.
		if (lockedBlocks[block] != null)
		{
			return lockedBlocks[block].GetLength(0);
		}
		return 0;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal override void uwnwa(int count)
	{
		base.uwnwa(count);
		// nauci holds a global point index set by uwnvr, so it is lowered by the same count as the
		// base adjustment.
		nauci -= count;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal override double uwnvm(int block, int index)
	{
		// Column 1 of a row is Y and column 0 is X.
		return lockedBlocks[block][index, 1];
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal override PointDouble2D uwnvp(int block, int index)
	{
		return new PointDouble2D(lockedBlocks[block][index, 0], lockedBlocks[block][index, 1]);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal override int uwnvy(double[,] data)
	{
		// A null block counts as zero points.
		if (data == null)
		{
			return 0;
		}
		return data.GetLength(0);
	}

	internal override void uwnvt()
	{
		base.uwnvt();
		// After the base reset, allocates a fresh ring of nauaq empty slots, dropping every stored
		// block reference.
		lockedBlocks = new double[nauaq][,];
	}

	internal override double GetPointY(int index)
	{
		// Returns the X of the point at index. uwnvr uses it to place bin edges.
		return GetPoint(index).m_X;
	}

	internal override void uwnvq(double minX, double maxX, int index)
	{
		base.uwnvq(minX, maxX, index);
		_ = natja;
		if (IsHighlighted())
		{
			if (m_mouseHighlight == Highlight.Blink)
			{
				_ = m_Chart.lmtby;
			}
			else
			{
				ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
			}
		}
	}

	/// <summary>
	/// Binary search for the last row whose X is strictly below x. It returns 0 when x is at or
	/// before the first X, and the last row when every X is below x. Example: for X = 1,2,3,4 and x
	/// = 3, the middles are 2 and then 1, ending at index 1 (X = 2). Rows must be sorted by X.
	/// </summary>
	internal int uwnvh(int block, double x)
	{
		double[,] array = lockedBlocks[block];
		if (x <= array[0, 0])
		{
			return 0;
		}
		int high = array.GetLength(0) - 1;
		if (array[high, 0] < x)
		{
			return high;
		}
		int low = 0;
		while (low < high)
		{
			// Rounding the middle up stops low = middle from looping forever when high = low + 1.
			int middle = low + (high - low + 1) / 2;
			if (array[middle, 0] < x)
			{
				low = middle;
			}
			else
			{
				high = middle - 1;
			}
		}
		return low;
	}

	/// <summary>
	/// Maps x to a global index plus the block and row holding it. Blocks from the head nauar to
	/// the last block inhwd() are searched by their first X, and uwnvh then searches inside the
	/// chosen block.
	/// </summary>
	internal override int uwnvu(double x, out int block, out int indexInBlock)
	{
		int low = nauar;
		int high = inhwd();
		// A negative last-block index means there is no data, so index 0 in block 0 is reported.
		if (high < 0)
		{
			block = 0;
			indexInBlock = 0;
			return 0;
		}
		int lastIndex = lockedBlocks[high].GetLength(0) - 1;
		// When x lies beyond the final X, the search is skipped and the last row of the last block
		// is used.
		if (lockedBlocks[high][lastIndex, 0] < x)
		{
			block = high;
			indexInBlock = lastIndex;
			return GetPointCount() - 1;
		}
		// high below low means the live range wraps past the end of the ring. Whether x reaches
		// block 0's first X decides which part is searched: the wrapped part 0..high, or nauar up
		// to the ring's end.
		if (high < low)
		{
			if (lockedBlocks[0][0, 0] <= x)
			{
				low = 0;
			}
			else
			{
				high = nauaq - 1;
			}
		}
		while (low < high)
		{
			int middle = low + (high - low + 1) / 2;
			if (lockedBlocks[middle][0, 0] < x)
			{
				low = middle;
			}
			else
			{
				high = middle - 1;
			}
		}
		block = low;
		indexInBlock = uwnvh(block, x);
		// Global index is the block's start offset plus the row, so start 500 and row 7 give 507.
		return naucj[block] + indexInBlock;
	}

	internal override int uwnvz(double x)
	{
		return uwnvu(x, out var _, out var _);
	}

	/// <summary>
	/// Returns the X at index, or NaN when there is no point there.
	/// </summary>
	double IDataReader.ycjiy(int index)
	{
		if (uwnvk(index, out var point))
		{
			return point.m_X;
		}
		return double.NaN;
	}

	double IDataReader.ycjiz(int index)
	{
		// Returns the Y obtained through inhwe, or NaN when that lookup fails.
		if (inhwe(index, out var value))
		{
			return value;
		}
		return double.NaN;
	}

	int IDataReader.ycjja()
	{
		return natwq;
	}

	/// <summary>
	/// Ignores offset and value and returns the size of one pixel in the -1..1 range. For example,
	/// size 800 gives 0.0025.
	/// </summary>
	internal override float uwnvn(float offset, double value, float size)
	{
		return 2f / size;
	}

	internal override float uwnvo(float viewWidth, float pixelScale, float pixelOffset, double value, double origin, double span, float thickness)
	{
		// Maps a value into the -1..1 range: the pixel offset as a fraction of viewWidth, plus the
		// value's fraction of span scaled by pixelScale, doubled and shifted by -1. With offset 0,
		// origin 0, span 10, scale 1 and value 5, the result is -1 + 2·0.5 = 0. thickness is not
		// used.
		return -1f + (float)(2.0 * ((double)pixelOffset / (double)viewWidth + (value - origin) / span * (double)pixelScale));
	}

	/// <summary>
	/// Gets maximum and minimum values of y coordinate in given x range.
	/// </summary>
	/// <param name="yMin">minimum y value</param>
	/// <param name="yMax">maximum y value</param>
	/// <param name="xRangeMin">minimum x value</param>
	/// <param name="xRangeMax">maximum x value</param>
	/// <param name="ignoreZeros">If true, possible zeros are not taken to account.</param>
	/// <returns>Returns true if found, false if not (there is no Data points in enough small area).</returns>
	public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
	{
		if (m_bDisposeCompleted)
		{
			throw new ObjectDisposedException(global::gtbbp.ljpln(14813), global::gtbbp.ljpln(14796));
		}
		yMin = 0.0;
		yMax = 0.0;
		// Non-finite bounds return false with both outputs set to 0. Reversed bounds are swapped,
		// so either order works.
		if (double.IsNaN(xRangeMin) || double.IsNaN(xRangeMax) || double.IsInfinity(xRangeMin) || double.IsInfinity(xRangeMax))
		{
			return false;
		}
		if (xRangeMax < xRangeMin)
		{
			double swap = xRangeMin;
			xRangeMin = xRangeMax;
			xRangeMax = swap;
		}
		// Each bound maps to the last point whose X is below it, clamped at the ends. The scan can
		// therefore start one point before xRangeMin.
		int firstIndex = uwnvu(xRangeMin, out var block, out var indexInBlock);
		int lastIndex = uwnvu(xRangeMax, out var lastBlock, out var lastIndexInBlock);
		if (firstIndex < 0 || lastIndex < 0)
		{
			return false;
		}
		if (lastIndex < firstIndex)
		{
			return false;
		}
		if (block < 0 || block >= nauaq)
		{
			return false;
		}
		if (lockedBlocks[block] == null)
		{
			return false;
		}
		double min = double.MaxValue;
		double max = double.MinValue;
		bool found = false;
		// block and blockStart are passed by ref so mjlpl can update them as i advances.
		int blockStart = naucj[block];
		for (int i = firstIndex; i <= lastIndex; i++)
		{
			// NaN and infinite Y values are skipped, and so are zeros when ignoreZeros is set. If
			// nothing remains, the method returns false.
			if (mjlpl(i, ref block, ref blockStart, out var y) && !double.IsNaN(y) && !double.IsInfinity(y) && (!ignoreZeros || y != 0.0))
			{
				if (y > max)
				{
					max = y;
				}
				if (y < min)
				{
					min = y;
				}
				found = true;
			}
		}
		if (!found)
		{
			return false;
		}
		yMin = min;
		yMax = max;
		return true;
	}

	/// <summary>
	/// Walks forward from the hint block, adding each block's length to blockStart until index
	/// falls inside a block, and wraps the slot number to 0 at nauaq. The walk stops at the first
	/// empty or null slot. Example: blocks of 100 and 50 rows, hint block 0 with start 0, and index
	/// 120 give block 1, start 100, row 20.
	/// </summary>
	internal override bool uwnvk(int index, ref int block, ref int blockStart, out PointDouble2D point)
	{
		point = new PointDouble2D(double.NaN, double.NaN);
		if (natwq <= index)
		{
			return false;
		}
		int currentBlock = block;
		for (int blockLength = uwnvl(currentBlock); blockLength > 0; blockLength = uwnvl(currentBlock))
		{
			if (index < blockStart + blockLength)
			{
				block = currentBlock;
				point = uwnvp(currentBlock, index - blockStart);
				return true;
			}
			blockStart += blockLength;
			currentBlock++;
			if (nauaq <= currentBlock)
			{
				currentBlock = 0;
			}
		}
		return false;
	}

	/// <summary>
	/// Groups points from index onward into bins one pixel wide in X and tracks each bin's Y
	/// extremes and their X positions. Each bin is emitted through inhwg. naubi holds the X where
	/// the current bin ends, and nauba and naubb are the block hint and start reused by uwnvk.
	/// Returns whether index moved away from startIndex.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	internal override bool uwnvr(double maxX, ref int index, ref int vertexIndex, ref bool finished, int startIndex, int vertexLimit, ref double yMax, ref double yMin, ref int yMaxIndex, ref int yMinIndex)
	{
		natkp.CoordsToValues(new int[2] { (int)natkp.navbu.oqoit.Left, (int)natkp.navbu.oqoit.Right }, out var limits);
		// X span of the plot rectangle per pixel, so 0..1000 over 500 pixels gives 2 per bin.
		double xPerPixel = (limits[1] - limits[0]) / natkp.navbu.oqoit.Width;
		if (xPerPixel < 0.0)
		{
			xPerPixel = 0.0 - xPerPixel;
		}
		double binX;
		double yMaxX;
		double yMinX;
		// Resuming an open bin: row naubn of naubk supplies the X positions of the min and max.
		// The two columns are swapped depending on whether its stored Y equals yMin.
		if (!lastBinClosed && !double.IsNaN(naubi))
		{
			if (yMin == naubk[naubn, 1])
			{
				yMinX = naubk[naubn, 0];
				yMaxX = naubk[naubn, 2];
			}
			else
			{
				yMinX = naubk[naubn, 2];
				yMaxX = naubk[naubn, 0];
			}
			binX = naubi - xPerPixel;
		}
		else
		{
			// Fresh bin: if there is no bin end yet, the bin starts at the current point's X and
			// ends one pixel later. Otherwise it starts one pixel before the stored end.
			if (double.IsNaN(naubi))
			{
				binX = GetPointY(index);
				naubi = binX + xPerPixel;
			}
			else
			{
				binX = naubi - xPerPixel;
			}
			if (yMinIndex == index)
			{
				yMinX = binX;
			}
			else
			{
				yMinX = GetPointY(yMinIndex);
			}
			if (yMaxIndex == index)
			{
				yMaxX = binX;
			}
			else
			{
				yMaxX = GetPointY(yMaxIndex);
			}
			binStartX = binX;
			binEndX = binX;
			// A fresh bin advances vertexIndex, wrapping to 0 past vertexLimit. This is skipped
			// while nauci is negative.
			if (0 <= nauci)
			{
				vertexIndex++;
				if (vertexLimit < vertexIndex)
				{
					vertexIndex = 0;
				}
			}
		}
		finished = false;
		naubf = naubw;
		while (index < natwq && !finished)
		{
			bool binClosed = false;
			PointDouble2D point = default;
			// Consumes points until one reaches the bin end naubi. That point closes the bin and
			// starts the next one. Running out of points leaves the bin open.
			while (uwnvk(index, ref nauba, ref naubb, out point))
			{
				double y = point.m_Y;
				if (yMax < y)
				{
					yMax = y;
					yMaxIndex = index;
					yMaxX = point.m_X;
				}
				else if (y < yMin)
				{
					yMin = y;
					yMinIndex = index;
					yMinX = point.m_X;
				}
				binEndX = point.m_X;
				// Moves the bin end on by one pixel. If the point already lies past the new end,
				// the end is reset to one pixel beyond the point, so a gap in X does not produce a
				// run of empty bins.
				if (naubi <= point.m_X)
				{
					naubi += xPerPixel;
					binX = point.m_X;
					if (naubi <= binX)
					{
						naubi = binX + xPerPixel;
					}
					binClosed = true;
					break;
				}
				index++;
			}
			finished = !binClosed;
			// A pass that closes no bin and consumes no point returns false without emitting
			// anything.
			if (finished && startIndex == index)
			{
				return false;
			}
			// Emits the bin whether open or closed, then records where processing stopped and
			// whether the bin was left open for the next call.
			inhwg(ref vertexIndex, binStartX, binEndX, vertexLimit, yMaxX, yMax, yMinX, yMin);
			nauci = index;
			lastBinClosed = binClosed;
			if (binClosed)
			{
				// The closing point seeds the next bin's extremes and bounds, and naubf is reset
				// to 0 for that bin.
				yMax = (yMin = point.m_Y);
				double x = point.m_X;
				binX = x;
				yMaxX = x;
				yMinX = x;
				yMinIndex = (yMaxIndex = index);
				if (naubi < binX)
				{
					naubi = binX + xPerPixel;
				}
				binStartX = binX;
				binEndX = binX;
				naubf = 0;
				// Past maxX, the seeded one-point bin is emitted at once and the loop ends, so the
				// output includes the first point beyond maxX.
				if (maxX < binX)
				{
					inhwg(ref vertexIndex, binStartX, binEndX, vertexLimit, yMaxX, yMax, yMinX, yMin);
					break;
				}
			}
			index++;
		}
		naubf = naubp - 1;
		return startIndex != index;
	}

	internal override void uwnvs(double minX, double maxX, int first, int last, ref ColorRD[] colors, ref float[][] floatValues, ref double[][,] pointArrays, ref float[][][] floatBlocks, ref float[][][,] floatPointBlocks, ref double[][][,] pointBlocks, int count, bool optionA, MultiSeriesCommonProperties renderData, bool optionB, int seriesIndex, bool optionC)
	{
		// After the base fill, this series' slot keeps pointArrays when nauch is set, and
		// otherwise holds the raw lockedBlocks in pointBlocks. The other representations are
		// cleared, and AxisFactor column 0 receives nauce.
		base.uwnvs(minX, maxX, first, last, ref colors, ref floatValues, ref pointArrays, ref floatBlocks, ref floatPointBlocks, ref pointBlocks, count, optionA, renderData, optionB, seriesIndex, optionC);
		if (nauch)
		{
			floatBlocks[seriesIndex] = null;
			floatPointBlocks[seriesIndex] = null;
			pointBlocks[seriesIndex] = null;
		}
		else
		{
			pointArrays[seriesIndex] = null;
			floatBlocks[seriesIndex] = null;
			floatPointBlocks[seriesIndex] = null;
			pointBlocks[seriesIndex] = lockedBlocks;
		}
		renderData.AxisFactor[seriesIndex, 0] = nauce;
	}

	public override bool GetXMinMax(out double xMin, out double xMax)
	{
		// Reads X from the first row of head block nauar and from the last row of the block nauat
		// - 1 slots after it, wrapping by nauaq. For example, 8 slots, head 6 and 4 used blocks
		// give (6+4-1)%8 = 1. These are the extremes only when X is sorted.
		if (0 < natwq)
		{
			xMin = lockedBlocks[nauar][0, 0];
			int lastBlock = (nauar + nauat - 1) % nauaq;
			xMax = lockedBlocks[lastBlock][lockedBlocks[lastBlock].GetLength(0) - 1, 0];
			return true;
		}
		xMax = (xMin = 0.0);
		return false;
	}

	internal void uwnvi(double existingMinX, double droppedBeforeX)
	{
		// The event is raised only when at least one handler is attached.
		if (oldDataDropped != null)
		{
			OldDataDroppedLiteLineSeriesEventArgs oldDataDroppedLiteLineSeriesEventArgs = new OldDataDroppedLiteLineSeriesEventArgs();
			oldDataDroppedLiteLineSeriesEventArgs.DroppedBeforeX = droppedBeforeX;
			oldDataDroppedLiteLineSeriesEventArgs.ExistingDataPointMinX = existingMinX;
			oldDataDroppedLiteLineSeriesEventArgs.Series = this;
			oldDataDropped(this, oldDataDroppedLiteLineSeriesEventArgs);
		}
	}

	/// <summary>
	/// Solve highlightable Y coordinate at given X coordinate.
	/// </summary>
	/// <returns>LineSeriesCoordinateSolveStatus enum indicating if data was found (ok) or points are not suitable (NoPointsFound).</returns>
	public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
	{
		return inhwv(x, -1, useDIP);
	}

	/// <summary>
	/// Solve highlightable Y value at given X value. Time-efficient.
	/// </summary>
	/// <returns>LineSeriesCoordinateSolveStatus enum indicating if data was found (OK) or points are not suitable (NoPointsFound).</returns>
	public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
	{
		if (m_bDisposeCompleted)
		{
			throw new ObjectDisposedException(global::gtbbp.ljpln(14681), global::gtbbp.ljpln(14664));
		}
		// Defaults to NoPointsFound with NearestX NaN. The default is returned when natkp is
		// missing, the series is empty, or x lies outside the first and last X.
		LineSeriesValueSolveResult result = default(LineSeriesValueSolveResult);
		result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
		result.NearestX = double.NaN;
		if (natkp == null || natwq < 1)
		{
			return result;
		}
		lock (m_lockPointsChanged)
		{
			if (nauby)
			{
				throw new Exception(global::gtbbp.ljpln(14488) + nauct);
			}
			if (x < lockedBlocks[nauar][0, 0])
			{
				return result;
			}
			int lastBlock = inhwd();
			if (lockedBlocks[lastBlock][lockedBlocks[lastBlock].GetLength(0) - 1, 0] < x)
			{
				return result;
			}
			// uwnvu returns the last point strictly below x, so an exact hit is seen here only at
			// a block's first row. Other exact hits reach the interpolation below with (x - X)/dx
			// = 1, which gives the next point's Y.
			int index = uwnvu(x, out var block, out var indexInBlock);
			if (index < 0)
			{
				return result;
			}
			PointDouble2D point = uwnvp(block, indexInBlock);
			if (point.m_X == x)
			{
				result.SolveStatus = LineSeriesSolveStatus.OK;
				result.NearestX = point.m_X;
				result.NearestDataPointIndex = index;
				result.YMin = (result.YMax = point.m_Y);
				return result;
			}
			if (index + 1 < natwq)
			{
				PointDouble2D next = GetPoint(index + 1);
				// With a NaN X in the next point, no interpolation is possible, so the left
				// point's Y is returned with NearestX set to x.
				if (double.IsNaN(next.m_X))
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = x;
					result.NearestDataPointIndex = index;
					result.YMin = (result.YMax = point.m_Y);
					return result;
				}
				// Linear interpolation between the bracketing points: (0,10) and (2,20) at x = 0.5
				// give 10 + 0.25·10 = 12.5. NearestX is the closer of the two points, with ties
				// going to the next point. Equal X values give the midpoint Y.
				double dx = next.m_X - point.m_X;
				double dy = next.m_Y - point.m_Y;
				if (Math.Abs(point.m_X - x) < Math.Abs(next.m_X - x))
				{
					result.NearestX = point.m_X;
					result.NearestDataPointIndex = index;
				}
				else
				{
					result.NearestX = next.m_X;
					result.NearestDataPointIndex = index + 1;
				}
				if (dx != 0.0)
				{
					result.YMin = (result.YMax = point.m_Y + (x - point.m_X) / dx * dy);
				}
				else
				{
					result.YMin = (result.YMax = point.m_Y + dy / 2.0);
				}
				result.SolveStatus = LineSeriesSolveStatus.OK;
				return result;
			}
			// At the last point there is no neighbour, so that point's own Y is returned.
			result.SolveStatus = LineSeriesSolveStatus.OK;
			result.NearestX = point.m_X;
			result.NearestDataPointIndex = index;
			result.YMin = (result.YMax = point.m_Y);
		}
		return result;
	}
}
