/*
 * Keeps an XY line series whose samples live in a ring of double[N,2] blocks, with column 0
 * holding x and column 1 holding y. Data is appended with AddPoints or replaced wholesale through
 * the Points dependency property. Lookups go from an x value or a global sample index to a block
 * and a row: FindBlockForX binary-searches blocks by their first x and muaif searches inside one,
 * while TryGetPoint walks forward from a caller-held block cursor. SeekTriggerPos and
 * SolveYValueAtXValue run under m_lockDataPoints and refuse to run while m_bModifyingDataPoints is
 * set. For drawing, uwnvr folds samples into per-pixel min/max bins, and RefreshRenderingData
 * hands either packed points or the raw blocks to the renderer.
 */
namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Windows;
  using ElvaRo.RenderingDefinitions;
  using ElvaRo.WPF.ChartingMVVM;
  using ElvaRo.WPF.ChartingMVVM.Axes;
  using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
  using PointDouble2D = ElvaRo.WPF.ChartingMVVM.PointDouble2D;

  /// <summary>
  /// Block series whose block type is double[,]; each block row is one sample, with x in column 0
  /// and y in column 1.
  /// </summary>
  [Serializable]
  [Description("Lite line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
  public class LiteLineSeries : BlockSeriesBase<double[,]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable
  {
    #region Private

    /// <summary>
    /// True when the last pixel bin built by uwnvr was closed at a bin boundary. It starts true, so
    /// the first uwnvr call opens a fresh bin instead of resuming one.
    /// </summary>
    [NonSerialized]
    private bool m_segmentCompleted = true;

    /// <summary>
    /// X where the pixel bin now being built by uwnvr starts; passed to
    /// UpdateBinPointsAndIncreaseIndex as the segment start.
    /// </summary>
    [NonSerialized]
    private double m_segmentStartX;

    /// <summary>
    /// X of the last sample folded into the current pixel bin; uwnvr advances it for every sample
    /// it reads.
    /// </summary>
    [NonSerialized]
    private double m_segmentEndX;

    /// <summary>
    /// Backing delegate for OldDataDropped, changed only through the compare-exchange loops in the
    /// add and remove accessors.
    /// </summary>
    [NonSerialized]
    private OldDataDroppedEventHandler m_oldDataDropped;

    #endregion

    #region Events

    /// <summary>The delegate to use for handlers that receive the OldDataDropped event.</summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">The event arguments.</param>
    [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
    public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteLineSeriesEventArgs e);

    /// <summary>Occurs when old data samples have been dropped.</summary>
    [Description("Occurs when old data samples have been dropped.")]
    public event OldDataDroppedEventHandler OldDataDropped
    {
      // Lock-free subscribe: it builds the combined delegate from a snapshot and installs it only
      // if the field still holds that snapshot. Otherwise it retries with the value another thread
      // just stored, so no concurrent subscription is lost.
      add
      {
        var oldDataDroppedEventHandler = m_oldDataDropped;
        OldDataDroppedEventHandler oldDataDroppedEventHandler2;
        do
        {
          oldDataDroppedEventHandler2 = oldDataDroppedEventHandler;
          OldDataDroppedEventHandler value2 = (OldDataDroppedEventHandler)Delegate.Combine(oldDataDroppedEventHandler2, value);
          oldDataDroppedEventHandler = Interlocked.CompareExchange(ref m_oldDataDropped, value2, oldDataDroppedEventHandler2);
        } while (oldDataDroppedEventHandler != oldDataDroppedEventHandler2);
      }
      // Same compare-exchange retry as add, but with Delegate.Remove, so a concurrent add or
      // remove is never overwritten.
      remove
      {
        var oldDataDroppedEventHandler = m_oldDataDropped;
        OldDataDroppedEventHandler oldDataDroppedEventHandler2;
        do
        {
          oldDataDroppedEventHandler2 = oldDataDroppedEventHandler;
          OldDataDroppedEventHandler value2 = (OldDataDroppedEventHandler)Delegate.Remove(oldDataDroppedEventHandler2, value);
          oldDataDroppedEventHandler = Interlocked.CompareExchange(ref m_oldDataDropped, value2, oldDataDroppedEventHandler2);
        } while (oldDataDroppedEventHandler != oldDataDroppedEventHandler2);
      }
    }

    #endregion

    #region Dependency properties

    /// <summary>Property for PointCount.</summary>
    public static readonly DependencyProperty PointCountProperty = DependencyProperty.Register(jjkxj.mudtt(50922), typeof(Int32), typeof(LiteLineSeries), new PropertyMetadata(0));

    /// <summary>Property for Points.</summary>
    public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(jjkxj.mudtt(50884), typeof(Double[][,]), typeof(LiteLineSeries), new PropertyMetadata(null, OnPointsChanged));

    /// <summary>Property for LimitYToSegment.</summary>
    public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(jjkxj.mudtt(50907), typeof(LimitYToSegment), typeof(LiteLineSeries), new PropertyMetadata(LimitYToSegment.None, OnLimitYToStackSegmentChanged));

    #endregion

    #region Public

    /// <summary>Creates LiteLineSeries instance.</summary>
    public LiteLineSeries()
    {
    }

    /// <summary>Creates LiteLineSeries instance.</summary>
    /// <param name="owner">Chart view.</param>
    /// <param name="axisX">X axis for the series.</param>
    /// <param name="axisY">Y axis for the series.</param>
    public LiteLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
    {
    }

    /// <summary>Sets series points. This is a dependency property.</summary>
    [Description("Sets series points. This is a dependency property.")]
    public Double[][,] Points
    {
      // Write-only; setting goes through the dependency property, so OnPointsChanged installs the
      // new block array.
      set
      {
        this.SetValue(PointsProperty, value);
      }
    }

    /// <summary>Gets added point count.</summary>
    [Description("Gets added point count.")]
    public Int32 PointCount => (Int32)this.GetValue(PointCountProperty);

    /// <summary>Gets or sets line y-axis segment rendering style. This is a dependency property.</summary>
    [Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
    public LimitYToSegment LimitYToStackSegment
    {
      get
      {
        return (LimitYToSegment)this.GetValue(LimitYToStackSegmentProperty);
      }
      set
      {
        this.SetValue(LimitYToStackSegmentProperty, value);
      }
    }

    /// <summary>
    /// Appends supplied points after the last existing data sample and triggers view redraw.
    /// </summary>
    /// <param name="data">Points to add.</param>
    /// <param name="invalidateChart">True: appended data is displayed. False: view redraw must be triggered later by invoking InvalidateChart.</param>
    public Int32 AddPoints(Double[,] data, Boolean invalidateChart)
    {
      // Returns whatever AddDataBlock returns for the appended block.
      return this.AddDataBlock(data, invalidateChart);
    }

    /// <summary>
    /// Gets data sample at given index.
    /// </summary>
    /// <param name="index">Data sample index.</param>
    /// <returns>Data sample.</returns>
    public PointDouble2D GetPointAtIndex(Int32 index)
    {
      return this[index];
    }

    /// <summary>Gets point specified.</summary>
    /// <param name="index">Point index.</param>
    public PointDouble2D this[Int32 index]
    {
      get
      {
        PointDouble2D result;
        // A failed lookup, such as an index at or past the point count, ends in
        // IndexOutOfRangeException instead of a NaN point.
        if (this.TryGetPoint(index, out result))
        {
          return result;
        }

        throw new IndexOutOfRangeException(string.Format(jjkxj.mudtt(50420), index));
      }
    }

    /// <summary>Seeks for x coordinate where the last point is below the trigger level and the first point is above (or equal to) the trigger level.</summary>
    /// <param name="trigPosX">X coordinate of the trigger position, valid when the method returns true.</param>
    /// <param name="trigLevel">Trigger level.</param>
    /// <param name="seekStartX">Seek from this coordinate on.</param>
    /// <param name="seekEndX">Seek until this coordinate.</param>
    /// <param name="edge">Trigger edge (rising or falling).</param>
    public Boolean SeekTriggerPos(out Double trigPosX, Double trigLevel, Double seekStartX, Double seekEndX, TriggeringEdge edge)
    {
      if (this.m_bIsDisposedByOwner)
      {
        throw new ObjectDisposedException(jjkxj.mudtt(50990), jjkxj.mudtt(51005));
      }

      // Holding m_lockDataPoints keeps the blocks from being swapped while the search runs; an
      // update already in progress raises an exception that carries the text of the last update.
      lock (this.m_lockDataPoints)
      {
        if (this.m_bModifyingDataPoints)
        {
          throw new Exception(jjkxj.mudtt(51048) + this.m_strUsingDataPointLastUpdate);
        }

        Int32 blockIndex;
        // Start index is the sample at or just before seekStartX, clamped to the first sample when
        // seekStartX lies before all data.
        var startIndex = this.FindBlockForX(seekStartX, out blockIndex, out _);
        // A negative start index ends the search with trigPosX set to 0 and a false result.
        if (startIndex < 0)
        {
          trigPosX = 0.0;
          return false;
        }

        return this.mtzsj(out trigPosX, startIndex, blockIndex, trigLevel, seekStartX, seekEndX, edge);
      }
    }

    /// <summary>Deletes all points before specified x value.</summary>
    /// <param name="xValue">X value.</param>
    /// <param name="compactMemory">True: resize point memory to fit points. Cannot be used on the fly.</param>
    public void DeletePointsBeforeX(Double xValue, Boolean compactMemory = true)
    {
      this.DeletePointsBeforeX(xValue, compactMemory);
    }

    /// <summary>Solves y-axis value at x-axis value. Use only from the main thread.</summary>
    /// <param name="x"> X value.</param>
    /// <returns>Y value.</returns>
    public override LineSeriesValueSolveResult SolveYValueAtXValue(Double x)
    {
      if (this.m_bIsDisposedByOwner)
      {
        throw new ObjectDisposedException(jjkxj.mudtt(51163), jjkxj.mudtt(50749));
      }

      // The default result reports NoPointsFound with NearestX NaN; every early return below hands
      // this back unchanged.
      LineSeriesValueSolveResult result = default;
      result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
      result.NearestX = double.NaN;
      if (this.m_axisX == null || this.m_iActualPointCount < 1)
      {
        return result;
      }

      lock (this.m_lockDataPoints)
      {
        if (this.m_bModifyingDataPoints)
        {
          throw new Exception(jjkxj.mudtt(50797) + this.m_strUsingDataPointLastUpdate);
        }

        // X before the oldest sample or after the newest one is outside the data, so nothing is
        // interpolated.
        if (x < this.m_blocks[this.m_iStartBlockIndexForAllData][0, 0])
        {
          return result;
        }

        var lastBlockIndex = this.GetLastAddedBlockIndex();
        if (this.m_blocks[lastBlockIndex][this.m_blocks[lastBlockIndex].GetLength(0) - 1, 0] < x)
        {
          return result;
        }

        // index is the global position of the last sample whose x is at or below x; blockIndex and
        // indexInBlock locate it.
        var index = this.FindBlockForX(x, out var blockIndex, out var indexInBlock);
        if (index < 0)
        {
          return result;
        }

        var point = this.GetBlockPoint(blockIndex, indexInBlock);
        // An exact x hit returns that sample's y without interpolating.
        if (point.m_X == x)
        {
          result.SolveStatus = LineSeriesSolveStatus.OK;
          result.NearestX = point.m_X;
          result.NearestDataPointIndex = index;
          result.YMin = result.YMax = point.m_Y;
          return result;
        }

        if (index + 1 < this.m_iActualPointCount)
        {
          var nextPoint = this.GetSeriesDataPointFromIndex(index + 1);
          // A NaN x in the next sample marks a gap, so the line is not continued across it; y is
          // held at the current sample's value.
          if (double.IsNaN(nextPoint.m_X))
          {
            result.SolveStatus = LineSeriesSolveStatus.OK;
            result.NearestX = x;
            result.NearestDataPointIndex = index;
            result.YMin = result.YMax = point.m_Y;
            return result;
          }

          var deltaX = nextPoint.m_X - point.m_X;
          var deltaY = nextPoint.m_Y - point.m_Y;
          // NearestX and NearestDataPointIndex go to whichever neighbour lies closer in x; a tie
          // picks the next sample.
          if (Math.Abs(point.m_X - x) < Math.Abs(nextPoint.m_X - x))
          {
            result.NearestX = point.m_X;
            result.NearestDataPointIndex = index;
          }
          else
          {
            result.NearestX = nextPoint.m_X;
            result.NearestDataPointIndex = index + 1;
          }

          // Linear interpolation between the two samples. For samples (0,10) and (2,20) and x =
          // 1.5: deltaX is 2, deltaY is 10, so y = 10 + 1.5 * 10 / 2 = 17.5, and NearestX is 2
          // because it is 0.5 away versus 1.5.
          result.YMin = result.YMax = point.m_Y + (x - point.m_X) * deltaY / deltaX;
          result.SolveStatus = LineSeriesSolveStatus.OK;
        }
        else
        {
          // Last sample of the series: no right neighbour to interpolate to, so its own y is
          // returned.
          result.SolveStatus = LineSeriesSolveStatus.OK;
          result.NearestX = point.m_X;
          result.NearestDataPointIndex = index;
          result.YMin = result.YMax = point.m_Y;
        }
      }

      return result;
    }

    #endregion

    #region Internal

    /// <summary>
    /// Returns 2 / canvasHeight, the height of one pixel in a vertical span of 2 units; width and
    /// range are ignored. For example, a height of 400 gives 0.005.
    /// </summary>
    internal override float uwnvn(float canvasWidth, Double valueRange, float canvasHeight)
    {
      return 2f / canvasHeight;
    }

    internal override float CalculateDeviceX(float canvasWidth, float scaleFactor, float offset, double value, double minValue, Double valueRange, float pixelSize)
    {
      // Maps value into the -1..+1 device span. With offset 0 and scaleFactor 1, minValue maps to
      // -1 and minValue + valueRange maps to +1. For example, value 5, min 0, range 10 gives -1 +
      // 2 * 0.5 = 0.
      return -1f + (float)(2.0 * (offset / canvasWidth + (value - minValue) / valueRange * scaleFactor));
    }

    internal override void UpdatePointCountBindableProperty()
    {
      // Publishes the current sample count to the read-side PointCount property.
      this.SetValue(PointCountProperty, this.m_iActualPointCount);
    }

    /// <summary>Calculates the number of points per pixel within the given x range, stores it (at least 1) in mtzrb and returns it.</summary>
    /// <param name="startX">Start x value.</param>
    /// <param name="endX">End x value.</param>
    /// <param name="canvasWidth">Canvas width in pixels.</param>
    internal override Double ComputeRenderStartX(Double startX, Double endX, float canvasWidth)
    {
      var startIndex = SeriesBaseXY.GetNearestIndex(this, startX, this.m_iActualPointCount);
      var endIndex = SeriesBaseXY.GetNearestIndex(this, endX, this.m_iActualPointCount);
      // Both ends resolve to the same sample, so there is no spread to measure and the base
      // calculation is used.
      if (endIndex == startIndex)
      {
        return base.ComputeRenderStartX(startX, endX, canvasWidth);
      }

      // Steps startIndex back while the sample it reads repeats the x first found at startIndex,
      // never below index 0.
      if (0 < startIndex)
      {
        var x = this.GetPointAtIndex(startIndex).X;
        for (var point = this.GetPointAtIndex(startIndex - 1); point.X == x && 0 < startIndex; startIndex--, point = this.GetPointAtIndex(startIndex))
        {
        }
      }

      // Mirror of the step above at the far end: endIndex moves forward over samples that repeat
      // its x, never past the last sample.
      if (endIndex < this.m_iActualPointCount - 1)
      {
        var x2 = this.GetPointAtIndex(endIndex).X;
        for (var point2 = this.GetPointAtIndex(endIndex + 1); point2.X == x2 && endIndex < this.m_iActualPointCount - 1; endIndex++, point2 = this.GetPointAtIndex(endIndex))
        {
        }
      }

      PointDouble2D startPoint;
      this.TryGetPoint(startIndex, out startPoint);
      PointDouble2D endPoint;
      this.TryGetPoint(endIndex, out endPoint);
      float endCoord = this.m_axisX.mtyav(endPoint.m_X, false, null);
      float startCoord = this.m_axisX.mtyav(startPoint.m_X, false, null);
      // Samples between the two ends divided by their pixel distance. For example, 1000 samples
      // over 250 pixels gives 4, while 100 samples over 400 pixels gives 0.25, which is returned
      // as is but stored as a step of 1.
      Double pointsPerPixel = (endIndex - startIndex) / (endCoord - startCoord);
      // The sign is dropped so that a reversed axis, where endCoord is left of startCoord, still
      // yields a positive density.
      if (pointsPerPixel < 0.0)
      {
        pointsPerPixel = -pointsPerPixel;
      }

      var step = (Int32)pointsPerPixel;
      if (step < 1)
      {
        step = 1;
      }

      if (step != this.m_iPointsPerPixel)
      {
        this.m_iPointsPerPixel = step;
      }

      return pointsPerPixel;
    }

    internal override Double GetSeriesXFromIndex(Int32 index)
    {
      return this.GetSeriesDataPointFromIndex(index).m_X;
    }

    internal override Double GetBlockLastX(Int32 blockIndex)
    {
      // Last row of the block, column 0, is the block's largest x, given that samples are in
      // ascending x.
      var array = this.m_blocks[blockIndex];
      return array[array.GetLength(0) - 1, 0];
    }

    internal override void PrepareForRendering(Double rangeMin, Double rangeMax, Int32 count)
    {
      base.PrepareForRendering(rangeMin, rangeMax, count);
      _ = this.m_color;
      if (this.IsHighlighted())
      {
        if (this.m_mouseHighlight == Highlight.Blink)
        {
          _ = this.m_chart.m_colorBlinkGradient;
          return;
        }

        ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
      }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override Int32 GetBlockLength(Int32 blockIndex)
    {
      // A block slot that was never filled counts as length 0; TryGetPoint relies on this to stop
      // walking.
      return this.m_blocks[blockIndex]?.GetLength(0) ?? 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override Double GetBlockY(Int32 blockIndex, Int32 index)
    {
      return this.m_blocks[blockIndex][index, 1];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override PointDouble2D GetBlockPoint(Int32 blockIndex, Int32 index)
    {
      return new PointDouble2D(this.m_blocks[blockIndex][index, 0], this.m_blocks[blockIndex][index, 1]);
    }

    /// <summary>
    /// Binary search inside one block for the last row whose x is at or below x, clamped to row 0
    /// and the last row. For x values [0,1,2,3] and x = 2.5, it tries row 2 and then row 3 and
    /// returns 2. The middle is rounded up so that i = middle always moves i forward and the loop
    /// ends.
    /// </summary>
    internal int muaif(Int32 blockIndex, Double x)
    {
      var array = this.m_blocks[blockIndex];
      if (x <= array[0, 0])
      {
        return 0;
      }

      var high = array.GetLength(0) - 1;
      if (array[high, 0] <= x)
      {
        return high;
      }

      var i = 0;
      while (i != high)
      {
        var middle = (Int32)Math.Ceiling((i + (double)high) / 2.0);
        if (x < array[middle, 0])
        {
          high = middle - 1;
        }
        else
        {
          i = middle;
        }
      }

      return i;
    }

    internal override Int32 FindBlockForX(Double x, out Int32 blockIndex, out Int32 indexInBlock)
    {
      indexInBlock = 0;
      // An empty first slot, or x at or before the oldest sample, resolves to global index 0 in
      // the oldest block.
      if (this.m_blocks[this.m_iStartBlockIndexForAllData] == null || x <= this.m_blocks[this.m_iStartBlockIndexForAllData][0, 0])
      {
        blockIndex = this.m_iStartBlockIndexForAllData;
        return 0;
      }

      var low = this.m_iStartBlockIndexForAllData;
      var high = this.GetLastAddedBlockIndex();
      var lastIndex = this.m_blocks[high].GetLength(0) - 1;
      // X beyond the newest sample resolves to the last sample of the newest block.
      if (this.m_blocks[high][lastIndex, 0] < x)
      {
        blockIndex = high;
        indexInBlock = lastIndex;
        return this.GetPointCount() - 1;
      }

      // When the ring has wrapped, the newest block sits at a lower slot than the oldest. The
      // search range is then cut to one contiguous side: slots 0..high if x falls between slot 0's
      // first x and the newest block's last x, otherwise from the oldest slot to the end of the
      // array.
      if (high < low)
      {
        if (this.m_blocks[0][0, 0] <= x && x <= this.m_blocks[high][this.m_blocks[high].GetLength(0) - 1, 0])
        {
          low = 0;
        }
        else
        {
          high = this.m_iBlockCapacity - 1;
        }
      }

      // Binary search over blocks by their first x, giving the last block whose first x is at or
      // below x; the middle is rounded up so the loop always makes progress.
      while (low != high)
      {
        var middle = (Int32)Math.Ceiling((low + (double)high) / 2.0);
        if (x < this.m_blocks[middle][0, 0])
        {
          high = middle - 1;
        }
        else
        {
          low = middle;
        }
      }

      blockIndex = low;
      indexInBlock = this.muaif(blockIndex, x);
      // m_aSampleIndex holds the global index of each block's first sample, so adding the row
      // turns a block position into a series-wide index.
      return this.m_aSampleIndex[blockIndex] + indexInBlock;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override Int32 GetBlockDataPointCount(Double[,] block)
    {
      if (block == null)
      {
        return 0;
      }

      return block.GetLength(0);
    }

    internal override Int32 FindLastBlockIndex(Double x)
    {
      // Despite the name, this returns the global sample index from FindBlockForX, not a block
      // index.
      return this.FindBlockForX(x, out _, out _);
    }

    double IDataReader.getX(Int32 index)
    {
      PointDouble2D result;
      if (this.TryGetPoint(index, out result))
      {
        // Points that cannot be read give NaN for x instead of an exception.
        return result.m_X;
      }

      return double.NaN;
    }

    double IDataReader.getY(Int32 index)
    {
      if (this.mtzsd(index, out var value))
      {
        return value;
      }

      return double.NaN;
    }

    Int32 IDataReader.getPointCount()
    {
      return this.m_iActualPointCount;
    }

    internal override Int32 GetOldestBlockPointCount()
    {
      // Length of the oldest block in the ring.
      var count = this.GetBlockLength(this.m_iStartBlockIndexForAllData);
      if (this.m_bRenderingDataPacked)
      {
        // In packed rendering mode, each call shifts the tracked high and low indices down by the
        // oldest block's length, so calling it twice shifts them twice.
        this.m_iLastXIndexOfHigh -= count;
        this.m_iLastXIndexOfLow -= count;
      }

      return count;
    }

    internal override void CreateBlockStorage()
    {
      base.CreateBlockStorage();
      // Allocated after base.CreateBlockStorage so that m_iBlockCapacity is read once the base has
      // run. Every slot starts null, which GetBlockLength treats as length 0.
      this.m_blocks = new double[this.m_iBlockCapacity][,];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override bool uwnvr(Double endX, ref Int32 index, ref Int32 segmentIndex, ref Boolean dataEnded, Int32 startIndex, Int32 lastSegmentIndex, ref Double yMax, ref Double yMin, ref Int32 yMaxIndex, ref Int32 yMinIndex)
    {
      // Converts the left and right pixel edges of the axis drawing area to x values to find how
      // much x one pixel covers; the sign is dropped below for reversed axes.
      this.m_axisX.CoordsToValues(new Int32[2] { (Int32)this.m_axisX.m_activeAxisRange.DrawRectangle.Left, (Int32)this.m_axisX.m_activeAxisRange.DrawRectangle.Right }, out var values, false);
      var xPerPixel = (values[1] - values[0]) / this.m_axisX.m_activeAxisRange.DrawRectangle.Width;
      if (xPerPixel < 0.0)
      {
        xPerPixel = -xPerPixel;
      }

      Double pixelStartX;
      Double yMaxX;
      Double yMinX;
      // Resume an unfinished bin from the previous call. Row m_iBinIndexActive of m_aBinPoints
      // holds x values in columns 0 and 2: if yMin equals column 1, column 0 is yMin's x and
      // column 2 is yMax's x, otherwise they are swapped.
      if (!this.m_segmentCompleted && !double.IsNaN(this.m_dNextXMaxOnResample))
      {
        if (yMin == this.m_aBinPoints[this.m_iBinIndexActive, 1])
        {
          yMinX = this.m_aBinPoints[this.m_iBinIndexActive, 0];
          yMaxX = this.m_aBinPoints[this.m_iBinIndexActive, 2];
        }
        else
        {
          yMinX = this.m_aBinPoints[this.m_iBinIndexActive, 2];
          yMaxX = this.m_aBinPoints[this.m_iBinIndexActive, 0];
        }

        pixelStartX = this.m_dNextXMaxOnResample - xPerPixel;
      }
      else
      {
        // With no pixel boundary yet, the bin starts at this sample's x and ends one pixel later.
        if (double.IsNaN(this.m_dNextXMaxOnResample))
        {
          pixelStartX = this.GetSeriesXFromIndex(index);
          this.m_dNextXMaxOnResample = pixelStartX + xPerPixel;
        }
        else
        {
          pixelStartX = this.m_dNextXMaxOnResample - xPerPixel;
        }

        if (yMinIndex == index)
        {
          yMinX = pixelStartX;
        }
        else
        {
          yMinX = this.GetSeriesXFromIndex(yMinIndex);
        }

        if (yMaxIndex == index)
        {
          yMaxX = pixelStartX;
        }
        else
        {
          yMaxX = this.GetSeriesXFromIndex(yMaxIndex);
        }

        this.m_segmentStartX = pixelStartX;
        this.m_segmentEndX = pixelStartX;
        // Once an earlier pass has recorded a last sample, each new bin moves to the next segment,
        // wrapping to 0 after lastSegmentIndex.
        if (0 <= this.m_iLinePreviousUpdateLastSampleIndex)
        {
          segmentIndex++;
          if (lastSegmentIndex < segmentIndex)
          {
            segmentIndex = 0;
          }
        }
      }

      dataEnded = false;
      this.m_iRemainingPointCountInBin = this.m_iPointsPerPixel;
      while (index < this.m_iActualPointCount && !dataEnded)
      {
        var found = false;
        PointDouble2D point = default;
        // Reads samples forward through the shared reader cursor, so consecutive samples do not
        // restart the block walk from the oldest block.
        while (this.TryGetPoint(index, ref this.m_iStartBlockIndexForReader, ref this.m_iIndexToBlockStartForReader, out point))
        {
          var y = point.m_Y;
          // The else-if means a single sample updates either the maximum or the minimum, not both.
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

          this.m_segmentEndX = point.m_X;
          // Crossing the boundary closes the bin. If a gap spans several pixels, the boundary
          // jumps to this sample plus one pixel. For example, with 0.5 per pixel, a boundary of
          // 2.0 and a sample at 3.7, it moves to 2.5, is still behind, and becomes 4.2.
          if (this.m_dNextXMaxOnResample <= point.m_X)
          {
            this.m_dNextXMaxOnResample += xPerPixel;
            pixelStartX = point.m_X;
            if (this.m_dNextXMaxOnResample <= pixelStartX)
            {
              this.m_dNextXMaxOnResample = pixelStartX + xPerPixel;
            }

            found = true;
            break;
          }

          index++;
        }

        dataEnded = !found;
        // Running out of data without consuming any sample since startIndex means there is nothing
        // to draw, so false is returned.
        if (dataEnded && startIndex == index)
        {
          return false;
        }

        // Writes the bin built so far, whether it closed at a boundary or ended with the data.
        this.UpdateBinPointsAndIncreaseIndex(ref segmentIndex, this.m_segmentStartX, this.m_segmentEndX, lastSegmentIndex, yMaxX, yMax, yMinX, yMin, false);
        this.m_iLinePreviousUpdateLastSampleIndex = index;
        this.m_segmentCompleted = found;
        if (found)
        {
          // The sample that crossed the boundary seeds the next bin as its minimum, maximum and
          // start.
          yMax = (yMin = point.m_Y);
          var x = point.m_X;
          pixelStartX = x;
          yMaxX = (yMinX = x);
          yMinIndex = (yMaxIndex = index);
          if (this.m_dNextXMaxOnResample < pixelStartX)
          {
            this.m_dNextXMaxOnResample = pixelStartX + xPerPixel;
          }

          this.m_segmentStartX = pixelStartX;
          this.m_segmentEndX = pixelStartX;
          this.m_iRemainingPointCountInBin = 0;
          // Once a new bin starts beyond endX, that single-sample bin is written and the scan
          // stops.
          if (endX < pixelStartX)
          {
            this.UpdateBinPointsAndIncreaseIndex(ref segmentIndex, this.m_segmentStartX, this.m_segmentEndX, lastSegmentIndex, yMaxX, yMax, yMinX, yMin, false);
            break;
          }
        }

        index++;
      }

      this.m_iRemainingPointCountInBin = this.naubp - 1;
      // True when at least one sample was consumed.
      return startIndex != index;
    }

    internal override void RefreshRenderingData(Double xMin, Double xMax, Int32 firstIndex, Int32 lastIndex, ref ColorRD[] colors, ref float[][] coordinates, ref Double[][,] points, ref float[][][] blockCoordinates, ref float[][][,] blockPointCoordinates, ref double[][][,] blockPoints, Int32 pointCount, Boolean fullUpdate, global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties renderData, Boolean highlighted, Int32 seriesIndex)
    {
      base.RefreshRenderingData(xMin, xMax, firstIndex, lastIndex, ref colors, ref coordinates, ref points, ref blockCoordinates, ref blockPointCoordinates, ref blockPoints, pointCount, fullUpdate, renderData, highlighted, seriesIndex);
      // In packed mode only the packed points stay; otherwise the renderer gets this series' block
      // array itself, not a copy, as blockPoints.
      if (this.m_bRenderingDataPacked)
      {
        blockCoordinates[seriesIndex] = null;
        blockPointCoordinates[seriesIndex] = null;
        blockPoints[seriesIndex] = null;
      }
      else
      {
        points[seriesIndex] = null;
        blockCoordinates[seriesIndex] = null;
        blockPointCoordinates[seriesIndex] = null;
        blockPoints[seriesIndex] = this.m_blocks;
      }

      renderData.AxisFactor[seriesIndex, 0] = this.m_dXFactor;
    }

    /// <summary>Gets minimum and maximum y values of the points within the given x range.</summary>
    /// <param name="yMin">Minimum y value.</param>
    /// <param name="yMax">Maximum y value.</param>
    /// <param name="xRangeMin">Start of the x range.</param>
    /// <param name="xRangeMax">End of the x range.</param>
    /// <param name="ignoreZeros">True: zero values are left out.</param>
    public override Boolean GetMinMaxFromXRange(out Double yMin, out Double yMax, Double xRangeMin, Double xRangeMax, Boolean ignoreZeros)
    {
      if (this.m_bIsDisposedByOwner)
      {
        throw new ObjectDisposedException(jjkxj.mudtt(51125), jjkxj.mudtt(51179));
      }

      // The range starts at the sample at or just before xRangeMin, clamped to the first sample
      // when xRangeMin lies before all data.
      var startIndex = this.FindBlockForX(xRangeMin, out var blockIndex, out var indexInBlock);
      if (startIndex < 0)
      {
        startIndex = 0;
        blockIndex = 0;
        indexInBlock = 0;
      }

      // If no sample qualifies, for example when every y is 0 and ignoreZeros is true, yMin stays
      // double.MaxValue and yMax stays double.MinValue, yet the method still returns true.
      var min = double.MaxValue;
      var max = double.MinValue;
      var endIndex = this.FindBlockForX(xRangeMax, out _, out _);
      var blockStartIndex = this.m_aSampleIndex[blockIndex];
      for (var index = startIndex; index <= endIndex; index++)
      {
        // FindPointBlock carries blockIndex and blockStartIndex forward between iterations, so
        // each step continues from the previous block.
        if (this.FindPointBlock(index, ref blockIndex, ref blockStartIndex, out var y))
        {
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

      yMin = min;
      yMax = max;
      return true;
    }

    /// <summary>Gets the smallest and the largest x value of the series.</summary>
    /// <returns>True if the series has points.</returns>
    public override Boolean GetXMinMax(out Double xMin, out Double xMax)
    {
      if (0 < this.m_iActualPointCount)
      {
        xMin = this.m_blocks[this.m_iStartBlockIndexForAllData][0, 0];
        // Newest block slot in the ring. For example, with capacity 8, oldest slot 6 and 4 blocks
        // in use: (6 + 4 - 1) % 8 = 1.
        var lastBlockIndex = (this.m_iStartBlockIndexForAllData + this.m_iBlocksInUseCount - 1) % this.m_iBlockCapacity;
        xMax = this.m_blocks[lastBlockIndex][this.m_blocks[lastBlockIndex].GetLength(0) - 1, 0];
        return true;
      }

      xMin = (xMax = 0.0);
      return false;
    }

    internal override Boolean TryGetPoint(Int32 index, ref Int32 blockIndex, ref Int32 blockStartIndex, out PointDouble2D point)
    {
      // The point is NaN whenever the method returns false.
      point = new PointDouble2D(double.NaN, double.NaN);
      if (this.m_iActualPointCount <= index)
      {
        return false;
      }

      // The walk only moves forward from the caller's cursor, so index must be at or after
      // blockStartIndex. On success the cursor is left on the block that held the point.
      var block = blockIndex;
      var count = this.GetBlockLength(block);
      // A zero-length block, including an empty slot, ends the walk with false.
      while (0 < count)
      {
        if (index < blockStartIndex + count)
        {
          blockIndex = block;
          point = this.GetBlockPoint(block, index - blockStartIndex);
          return true;
        }

        blockStartIndex += count;
        ++block;
        // Wraps from the last slot back to slot 0 to follow the ring order.
        if (this.m_iBlockCapacity <= block)
          block = 0;
        count = this.GetBlockLength(block);
      }

      return false;
    }

    #endregion

    #region Protected

    /// <summary>Creates a new instance of the series.</summary>
    protected override Freezable CreateInstanceCore()
    {
      // Freezable cloning calls this to get a fresh instance of the same type.
      return new LiteLineSeries();
    }

    protected override void Construct()
    {
      base.Construct();
    }

    #endregion

    #region Private

    internal override void muegk(ChartNode node)
    {
      // Unlinking from the view's list happens only once m_bIsDisposedByOwner is set and the owner chain is
      // present.
      if (this.m_bIsDisposedByOwner && this.m_owner != null && this.m_owner.Chart != null && this.m_owner.Chart.m_viewXY.m_listLiteLineSeries != null)
      {
        this.m_owner.Chart.m_viewXY.m_listLiteLineSeries.Remove((LiteLineSeries)node);
      }
    }

    internal static void OnPointsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var liteLineSeries = (LiteLineSeries)sender;
      var array = (Double[][,])e.NewValue;
      // Setting the same array reference again changes nothing.
      if (liteLineSeries.m_blocks == array)
      {
        return;
      }

      liteLineSeries.SetBlockArray(array, false);
      if (array != null)
      {
        // A non-null array needs a non-empty first and last block, since x min and x max are read
        // straight from them. GetLength(0) on the jagged array is the block count.
        liteLineSeries.m_stat.XMin = array[0][0, 0];
        liteLineSeries.m_stat.XMax = array[array.GetLength(0) - 1][array[array.GetLength(0) - 1].GetLength(0) - 1, 0];
      }

      // SetCurrentValue updates the count without replacing any binding on PointCount.
      liteLineSeries.SetCurrentValue(PointCountProperty, liteLineSeries.m_iActualPointCount);
      liteLineSeries.InvalidateChart(32u, null);
    }

    internal static void OnLimitYToStackSegmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      var liteLineSeries = sender as LiteLineSeries;
      var limitYToSegment = (LimitYToSegment)e.NewValue;
      // Redraws only when the value differs from the cached field.
      if (limitYToSegment != liteLineSeries.m_eLimitYToSegment)
      {
        liteLineSeries.m_eLimitYToSegment = limitYToSegment;
        liteLineSeries.InvalidateChart(0u, null);
      }
    }

    /// <summary>Raises the OldDataDropped event.</summary>
    /// <param name="existingDataPointMinX">Smallest x value of the remaining data points.</param>
    /// <param name="droppedBeforeX">Dropped before x value.</param>
    internal void mtzpp(Double existingDataPointMinX, Double droppedBeforeX)
    {
      // No subscribers means no event arguments are built.
      if (this.m_oldDataDropped != null)
      {
        var e = new OldDataDroppedLiteLineSeriesEventArgs
        {
          DroppedBeforeX = droppedBeforeX,
          ExistingDataPointMinX = existingDataPointMinX,
          Series = this
        };
        this.m_oldDataDropped(this, e);
      }
    }
    /// <summary>
    /// Solves series Y axis coordinates where it intersects a vertical line defined by x parameter.
    /// </summary>
    /// <param name="x">X coordinate of the vertical line in pixels or DIPs.</param>
    /// <param name="useDIP">True: the supplied coordinate is in DIPs. False: supplied coordinate is in pixels.</param>
    public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, Boolean useDIP = false)
    {
      return this.muahw(x, -1, useDIP);
    }

    #endregion

  }
}
