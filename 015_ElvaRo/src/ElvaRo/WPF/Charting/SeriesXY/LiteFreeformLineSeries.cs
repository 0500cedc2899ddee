/*
 * Draws free-form polylines whose points arrive as double[N,2] blocks, with column 0 holding X and
 * column 1 holding Y, kept in a ring of block slots that begins at m_iRingBufferStart and wraps at
 * m_blocksLength. Data enters through AddPoints or the Points setter via PostNewData. TrimPoints
 * can then null out the oldest whole blocks while the point limiter is on. The point queries
 * (indexer, min/max, solvers, hit testing, cursor tracking) walk points in order by passing
 * GetPointAt a block index and a running count of points in earlier blocks, so each call resumes
 * from the block the previous one reached. The rendering hooks set up the X mapping, hand the
 * renderer either a vertex buffer or the raw block array, and record the ring start.
 */
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.SeriesXY
{
  [Description("Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
  [Serializable]
  public class LiteFreeformLineSeries : BlockSeriesBase<double[,]>, IRealtimeShiftable, IDataCursor<PointDouble2D>
  {
      // Fields that this class reads and writes and that none of its files declared.
      internal bool m_bolBlockRefill;
      /// <summary>
      /// Cleared in inhxw and read in PrepareRenderingData to choose whether the renderer gets the
      /// vertex buffer or the raw blocks.
      /// </summary>
      internal bool m_bolVertexBufferFilled;
      /// <summary>
      /// Set to the whole point count in inhxw and TrimPoints, so the series is handled as a single
      /// range.
      /// </summary>
      internal int m_iBlockLength;
      internal int m_iBlockOffset;
      /// <summary>
      /// Slot of the oldest block in the ring. Every walk over the points starts here, and
      /// TrimPoints advances it past the dropped blocks.
      /// </summary>
      internal int m_iRingBufferStart;
      /// <summary>
      /// One double[N,2] block per ring slot, null where a slot holds no data.
      /// CalculateStatisticsData replaces it with a new empty array.
      /// </summary>
      internal double[][,] m_ptrZoomedDataBlocks;

    /// <summary>
    /// The limiter is off by default, so AddPoints and the setters trim nothing until it is
    /// enabled.
    /// </summary>
    internal bool m_bPointCountLimitEnabled = false;
    [NonSerialized]
    private LiteFreeformLineSeries.OldDataDroppedEventHandler m_OldDataDropped;
    /// <summary>
    /// Default minimum point count that TrimPoints keeps once the limiter is on.
    /// </summary>
    internal int m_iPointCountLimit = 10000;

    [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
    public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteFreeFormLineSeriesEventArgs e);

    public LiteFreeformLineSeries()
    {
    }

    public LiteFreeformLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
      : base(owner, axisX, axisY)
    {
    }

    protected override void Construct()
    {
      base.Construct();
    }

    /// <summary>
    /// Posts the block and then trims only when the limiter is on and the count exceeds the limit.
    /// The return is the count after trimming, which can still be above the limit because only
    /// whole blocks go. Example: with a limit of 10000 and blocks of 4000, the third block gives
    /// 12000 points; dropping the oldest would leave 8000, so nothing is dropped and 12000 is
    /// returned.
    /// </summary>
    public int AddPoints(double[,] data, bool invalidateChart)
    {
      this.PostNewData(data, false);
      if (this.m_bPointCountLimitEnabled && this.m_iPointCountLimit < this.m_iPointCount)
        this.TrimPoints();
      // Raises a change notification only when the caller asks for the chart to be invalidated.
      if (invalidateChart)
        this.OnPropertyChanged((object) this, (object) this, 0U, "");
      return this.m_iPointCount;
    }

    /// <summary>
    /// When the series has been disposed, removes it from the owning view's list of lite freeform
    /// series. Each link of the parent chain is null-checked first.
    /// </summary>
    internal override void rbriy(ChartNode chartNode)
    {
      if (this.IsDisposed && this.m_Parent != null && this.m_Parent.Chart != null && this.m_Parent.Chart.m_viewXY.m_listLiteFreeformLineSeries != null)
        this.m_Parent.Chart.m_viewXY.m_listLiteFreeformLineSeries.Remove((LiteFreeformLineSeries) chartNode);
    }

    public PointDouble2D GetPointAtIndex(int index)
    {
      return this[index];
    }

    /// <summary>
    /// Starts the walk at the ring start and reads that slot's m_iBlockLengthIterativeAdd entry as
    /// the running count. A lookup that fails becomes an IndexOutOfRangeException rather than a NaN
    /// point.
    /// </summary>
    public PointDouble2D this[int index]
    {
      get
      {
        int start = this.m_iRingBufferStart;
        int blockLengthAdd = this.m_iBlockLengthIterativeAdd[start];
        PointDouble2D coords;
        if (this.GetPointAt(index, ref start, ref blockLengthAdd, out coords))
          return coords;
        throw new IndexOutOfRangeException(string.Format("Point with index {0} doesn't exist.", (object) index));
      }
    }

    /// <summary>
    /// Computes no points-per-pixel value. It sets the zoomed index to the last data block index
    /// and returns that index.
    /// </summary>
    internal override double UpdatePointsPerPixel(double minValue, double maxValue, float lengthInPx)
    {
      this.m_zoomedDataIndex = this.m_dataBlockIndex - 1;
      return (double) this.m_zoomedDataIndex;
    }

    /// <summary>
    /// Returns the row count of the block in that ring slot, and 0 for an empty (null) slot.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override int GetPointCountInBlock(int index)
    {
      if (this.m_ptrZoomedDataBlocks[index] != null)
        return this.m_ptrZoomedDataBlocks[index].GetLength(0);
      return 0;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override double GetYValue(int dataBlockIndex, int pointIndex)
    {
      // Column 1 of a block row holds Y.
      return this.m_ptrZoomedDataBlocks[dataBlockIndex][pointIndex, 1];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override PointDouble2D GetSeriesDataPointFromBlock(int dataBlockIndex, int pointIndex)
    {
      // Builds the point from column 0 (X) and column 1 (Y) of the given row.
      return new PointDouble2D(this.m_ptrZoomedDataBlocks[dataBlockIndex][pointIndex, 0], this.m_ptrZoomedDataBlocks[dataBlockIndex][pointIndex, 1]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal override int GetBlockLength(double[,] block)
    {
      if (block == null)
        return 0;
      return block.GetLength(0);
    }

    internal override void CalculateStatisticsData()
    {
      base.CalculateStatisticsData();
      // Runs after the base statistics and allocates a fresh array of empty slots, one per ring
      // position.
      this.m_ptrZoomedDataBlocks = new double[this.m_blocksLength][,];
    }

    internal override double GetSeriesXFromIndex(int index)
    {
      return this.GetCoordAtIndex(index).m_X;
    }

    internal override void UpdateGDIDrawDataAtEngine(double fadePercentage, double alphaPercentage, int rgbShiftRatio)
    {
      base.UpdateGDIDrawDataAtEngine(fadePercentage, alphaPercentage, rgbShiftRatio);
    }

    /// <summary>
    /// Ignores boundsMin and always reports index 0 in the ring start block, so rendering covers
    /// the series from its first point.
    /// </summary>
    internal override int GetIndexBelowOrAtX(double boundsMin, out int boundsBlockStart, out int boundsBlockIndex)
    {
      boundsBlockStart = this.m_iRingBufferStart;
      boundsBlockIndex = 0;
      return 0;
    }

    /// <summary>
    /// Maps a data coordinate to the -1..1 device range as the pixel offset fraction plus the
    /// scaled relative position, doubled and shifted by -1. Example: with offsetInPx 0, scale 1 and
    /// a coordinate halfway through the graph range, the result is -1 + 2 * 0.5 = 0.
    /// </summary>
    internal override float CalculateXOffsetNonPacked(float graphLengthInPx, float scale, float offsetInPx, double coordInGraph, double graphCoordMin, double graphCoordLength, float shift)
    {
      return -1f + (float) (2.0 * (offsetInPx / graphLengthInPx + (coordInGraph - graphCoordMin) / graphCoordLength * scale));
    }

    /// <summary>
    /// Scans every point and keeps only those whose X lies inside the inclusive range, skipping Y
    /// == 0 when ignoreZeros is set. It returns true even when nothing matched; yMin is then
    /// double.MaxValue and yMax double.MinValue, so callers can detect that case by yMin &gt; yMax.
    /// </summary>
    public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
    {
      if (this.IsDisposed)
        throw new ObjectDisposedException("LiteFreeformLineSeries", "GetMinMaxFromXRange method");
      double minY = double.MaxValue;
      double maxY = double.MinValue;
      int pointBlockIndex = this.m_iRingBufferStart;
      // Starting the count at 0 at the ring start matches the walk in GetPointAtIndex, where the
      // count covers only the blocks passed since the start.
      int blockLengthAdd = 0;
      for (int pointIndex = 0; pointIndex < this.m_iPointCount; ++pointIndex)
      {
        PointDouble2D coords;
        if (this.GetPointAt(pointIndex, ref pointBlockIndex, ref blockLengthAdd, out coords))
        {
          double x = coords.X;
          if (xRangeMin <= x && x <= xRangeMax)
          {
            double y = coords.Y;
            if (!ignoreZeros || y != 0.0)
            {
              if (y > maxY)
                maxY = y;
              if (y < minY)
                minY = y;
            }
          }
        }
      }
      yMin = minY;
      yMax = maxY;
      return true;
    }

    /// <summary>
    /// Walks the ring from pointBlockIndex, adding each block's length to blockLengthAdd until the
    /// index falls inside a block, and wraps at m_blocksLength. It gives up on a zero-length block
    /// or when the index is at or past the point count, leaving coords as NaN. The refs are updated
    /// in place, so callers must ask for non-decreasing indices. Example: slots of 100 and 50
    /// points, index 120: 120 is not below 100, so the count becomes 100 and the next block gives
    /// row 20.
    /// </summary>
    internal override bool GetPointAtIndex(int index, ref int pointBlockIndex, ref int blockLengthAdd, out PointDouble2D coords)
    {
      coords = new PointDouble2D(double.NaN, double.NaN);
      if (this.m_iPointCount <= index)
        return false;
      int blockIndex = pointBlockIndex;
      int blockLength = this.GetLength(blockIndex);
      while (0 < blockLength)
      {
        if (index < blockLengthAdd + blockLength)
        {
          pointBlockIndex = blockIndex;
          coords = this.GetCoordAtBlockIndex(blockIndex, index - blockLengthAdd);
          return true;
        }
        blockLengthAdd = blockLengthAdd + blockLength;
        ++blockIndex;
        if (this.m_blocksLength <= blockIndex)
          blockIndex = 0;
        blockLength = this.GetLength(blockIndex);
      }
      return false;
    }

    /// <summary>
    /// Sets up the X mapping for drawing. dim is the device units per pixel (2 / graph pixels), and
    /// an inverted graph flips dim and scale and measures the offset from the other end. origin is
    /// the screen position of the first X in the ring start block, so that block must be non-null
    /// and non-empty here. The call also clears the vertex-buffer flag and treats all points as one
    /// block range from offset 0.
    /// </summary>
    internal override void inhxw(double graphMin, double graphMax, bool isGraphInverted, bool isIndexCoordInvalid, out float origin, out float dim)
    {
      this.m_bolVertexBufferFilled = false;
      float scale = this.m_preCalc.m_fGraphHalfPx / this.m_preCalc.m_fGraphPx;
      dim = 2f / this.m_preCalc.m_fGraphPx;
      float offset = this.m_preCalc.m_fGraphOffsetPx;
      if (isGraphInverted)
      {
        offset = this.m_preCalc.m_fGraphPx - this.m_preCalc.m_fGraphHeightPx;
        dim = -dim;
        scale = -scale;
      }
      origin = this.CoordToScreen(this.m_preCalc.m_fGraphPx, scale, offset, this.m_ptrZoomedDataBlocks[this.m_iRingBufferStart][0, 0], graphMin, graphMax - graphMin, 0.0f);
      this.m_iBlockOffset = 0;
      this.m_iBlockLength = this.m_iPointCount;
    }

    /// <summary>
    /// After the base preparation, gives the renderer exactly one source: the filled vertex buffer,
    /// or the raw block array with the vertex buffer cleared. It then records the ring start and
    /// the last added point count as the pending first block.
    /// </summary>
    internal override void PrepareRenderingData(double xPxMin, double xPxMax, int startIndex, int endIndex, ref ColorRD[] renderPerColor, ref float[][] backgroundIndexCoord, ref double[][,] zoomedVertexBuffer, ref float[][][] zoomedPoints, ref float[][][,] zoomedPointsXY, ref double[][][,] zoomedizedDataBlocks, int renderIndex, bool renderMarkers, DataBlockRenderInfo dataBlockRenderInfo, bool shouldRenderZoomed, int seriesArrayIndex, bool viewPortInsideSeries)
    {
      base.PrepareRenderingData(xPxMin, xPxMax, startIndex, endIndex, ref renderPerColor, ref backgroundIndexCoord, ref zoomedVertexBuffer, ref zoomedPoints, ref zoomedPointsXY, ref zoomedizedDataBlocks, renderIndex, renderMarkers, dataBlockRenderInfo, shouldRenderZoomed, seriesArrayIndex, viewPortInsideSeries);
      if (this.m_bolVertexBufferFilled)
      {
        zoomedPoints[seriesArrayIndex] = null;
        zoomedPointsXY[seriesArrayIndex] = null;
        zoomedizedDataBlocks[seriesArrayIndex] = null;
      }
      else
      {
        zoomedVertexBuffer[seriesArrayIndex] = null;
        zoomedPoints[seriesArrayIndex] = null;
        zoomedPointsXY[seriesArrayIndex] = null;
        zoomedizedDataBlocks[seriesArrayIndex] = this.m_ptrZoomedDataBlocks;
      }
      dataBlockRenderInfo.m_firstDataBlockPending[seriesArrayIndex] = this.m_iRingBufferStart;
      dataBlockRenderInfo.m_firstDataBlockPendingPointCount[seriesArrayIndex, 0] = this.m_lastPointCountAdded;
    }

    /// <summary>
    /// Returns the cached limits while they are valid. Otherwise it scans all points once, caches
    /// the X range and the Y range clamped to the Y axis, and marks the cache valid. The else-if is
    /// enough because min and max both start at the first point. Example: Y values from -5 to 120
    /// on a 0..100 axis cache a visible Y of 0..100. With no points it returns false and 0, 0.
    /// </summary>
    public override bool GetXMinMax(out double xMin, out double xMax)
    {
      if (0 < this.m_iPointCount)
      {
        if (this.m_xyValueLimit.StatDataValid)
        {
          xMin = this.m_xyValueLimit.XMin;
          xMax = this.m_xyValueLimit.XMax;
          return true;
        }
        if (0 < this.m_iPointCount)
        {
          int pointBlockIndex = this.m_iRingBufferStart;
          int blockLengthAdd = 0;
          PointDouble2D coords;
          this.GetPointAt(0, ref pointBlockIndex, ref blockLengthAdd, out coords);
          xMin = coords.X;
          xMax = coords.X;
          double minY = coords.Y;
          double maxY = coords.Y;
          for (int index = 1; index < this.m_iPointCount && this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords); ++index)
          {
            if (coords.X < xMin)
              xMin = coords.X;
            else if (coords.X > xMax)
              xMax = coords.X;
            if (coords.Y < minY)
              minY = coords.Y;
            else if (coords.Y > maxY)
              maxY = coords.Y;
          }
          this.m_xyValueLimit.XMin = xMin;
          this.m_xyValueLimit.XMax = xMax;
          if (minY < this.m_axisY.m_dMinimum)
            minY = this.m_axisY.m_dMinimum;
          if (maxY > this.m_axisY.m_dMaximum)
            maxY = this.m_axisY.m_dMaximum;
          this.m_xyValueLimit.VisibleYMin = minY;
          this.m_xyValueLimit.VisibleYMax = maxY;
          this.m_xyValueLimit.StatDataValid = true;
          return true;
        }
      }
      xMin = xMax = 0.0;
      return false;
    }

    /// <summary>
    /// Raises OldDataDropped only when handlers are attached. The arguments carry the smallest X
    /// still held and the X before which data was dropped.
    /// </summary>
    internal void NotifyOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
    {
      if (this.m_OldDataDropped == null)
        return;
      this.m_OldDataDropped((object) this, new OldDataDroppedLiteFreeFormLineSeriesEventArgs()
      {
        DroppedBeforeX = droppedBeforeX,
        ExistingDataPointMinX = existingDataPointMinX,
        Series = this
      });
    }

    /// <summary>
    /// Works in screen pixels. The x coordinate is converted from DIP when asked, checked against
    /// the limits and mapped to a value, and a NaN value gives an empty list. Each pair of
    /// consecutive points forms a segment. When x lies between the segment's end X values in either
    /// order, the segment is intersected with a vertical line at x, and every hit adds one result
    /// whose MinIndex is the segment's end point. An x on a shared vertex can therefore match two
    /// segments.
    /// </summary>
    public IList<LineSeriesCoordinateSolveResult> SolveYCoordsAtXCoord(float x, bool useDIP = false)
    {
      if (this.IsDisposed)
        throw new ObjectDisposedException("LiteFreeformLineSeries", "SolveYCoordsAtXCoord method");
      IList<LineSeriesCoordinateSolveResult> solveResultList = (IList<LineSeriesCoordinateSolveResult>) new List<LineSeriesCoordinateSolveResult>();
      if (useDIP)
        x = DpiHelper.DipToPx(x, true);
      // The float coordinate is truncated to int for the limit check and the value conversion.
      if (!this.IsCoordinateWithinLimits((int) x, this.m_iPointCount, (double[]) null, false))
        return solveResultList;
      double d;
      this.m_axisX.CoordToValueRaw((int) x, out d, false);
      if (double.IsNaN(d))
        return solveResultList;
      int pointBlockIndex = this.m_iRingBufferStart;
      int blockLengthAdd = 0;
      PointDouble2D coords1;
      if (!this.GetPointAt(0, ref pointBlockIndex, ref blockLengthAdd, out coords1))
        return solveResultList;
      float prevX = this.m_axisX.ValueToCoord(coords1.X, false, (AxisSegmentArea) null);
      float prevY = this.m_axisY.ValueToCoord(coords1.Y);
      for (int index = 1; index < this.m_iPointCount; ++index)
      {
        PointDouble2D coords2;
        if (this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords2))
        {
          float nextX = this.m_axisX.ValueToCoord(coords2.X, false, (AxisSegmentArea) null);
          float nextY = this.m_axisY.ValueToCoord(coords2.Y);
          if (prevX <= x && x <= nextX || nextX <= x && x <= prevX)
          {
            LineSeriesCoordinateSolveResult coordinateSolveResult = new LineSeriesCoordinateSolveResult();
            PointFloat outPoint;
            // The 10-pixel padding above and below the segment's Y span makes the vertical line
            // fully cross the segment, so a horizontal segment still intersects.
            if (MathRoutines.LineIntersection(new PointFloat(prevX, prevY), new PointFloat(nextX, nextY), new PointFloat(x, Math.Min(prevY, nextY) - 10f), new PointFloat(x, Math.Max(prevY, nextY) + 10f), out outPoint))
            {
              coordinateSolveResult.CoordTop = coordinateSolveResult.CoordBottom = outPoint.Y;
              coordinateSolveResult.MinIndex = index;
              coordinateSolveResult.NearestX = x;
              coordinateSolveResult.PointCount = 1;
              coordinateSolveResult.SolveStatus = LineSeriesSolveStatus.OK;
              solveResultList.Add(coordinateSolveResult);
            }
          }
          prevX = nextX;
          prevY = nextY;
        }
      }
      return solveResultList;
    }

    /// <summary>
    /// A freeform line can have several Y values at one X, so only the list-returning variant is
    /// supported.
    /// </summary>
    public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
    {
      throw new NotSupportedException("SolveYValueAtXValue doesn't make sense on freeform series. Use SolveYValuesAtXValue instead.");
    }

    /// <summary>
    /// Works in data values. Every segment whose X span contains x, in either order, adds one
    /// result. A sloped segment gives the interpolated Y, for example (0,0)-(4,8) at x = 1 gives
    /// slope 2 and Y = 2. A vertical segment gives its Y span as YMin..YMax with NearestX at its
    /// own X, for example (3,1)-(3,5) gives 1..5.
    /// </summary>
    public IList<LineSeriesValueSolveResult> SolveYValuesAtXValue(double x)
    {
      if (this.IsDisposed)
        throw new ObjectDisposedException("LiteFreeformLineSeries", "SolveYValuesAtXValue method");
      IList<LineSeriesValueSolveResult> solveResultList = (IList<LineSeriesValueSolveResult>) new List<LineSeriesValueSolveResult>();
      if (!this.IsCoordinateWithinLimits(0.0f, this.m_iPointCount, (double[]) null, true))
        return solveResultList;
      int pointBlockIndex = this.m_iRingBufferStart;
      int blockLengthAdd = 0;
      PointDouble2D coords1;
      if (!this.GetPointAt(0, ref pointBlockIndex, ref blockLengthAdd, out coords1))
        return solveResultList;
      double x1 = coords1.X;
      double y1 = coords1.Y;
      for (int index = 1; index < this.m_iPointCount; ++index)
      {
        PointDouble2D coords2;
        if (this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords2))
        {
          double x2 = coords2.X;
          double y2 = coords2.Y;
          if (x1 <= x && x <= x2 || x2 <= x && x <= x1)
          {
            double yMin;
            double yMax;
            double nearestX = x1;
            if (x2 != x1)
            {
              double slope = (y2 - y1) / (x2 - x1);
              yMin = yMax = y1 + slope * (x - x1);
              nearestX = x;
            }
            else if (y1 < y2)
            {
              yMin = y1;
              yMax = y2;
            }
            else
            {
              yMin = y2;
              yMax = y1;
            }
            LineSeriesValueSolveResult valueSolveResult = new LineSeriesValueSolveResult()
            {
              NearestDataPointIndex = index,
              NearestX = nearestX,
              SolveStatus = LineSeriesSolveStatus.OK,
              YMin = yMin,
              YMax = yMax
            };
            solveResultList.Add(valueSolveResult);
          }
          x1 = x2;
          y1 = y2;
        }
      }
      return solveResultList;
    }

    /// <summary>
    /// Brute-force search for the point with the smallest squared distance in raw value units, so X
    /// and Y units weigh equally whatever the axis scales. A strict comparison keeps the earliest
    /// of equal distances. The loop stops at the first failed lookup, and the method returns true
    /// when any point was found.
    /// </summary>
    public override bool SolveNearestSampleByValue(double xValue, double yValue, out double nearestSampleXValue, out double nearestSampleYValue, out int nearestIndex)
    {
      int pointBlockIndex = this.m_iRingBufferStart;
      int blockLengthAdd = this.m_iBlockLengthIterativeAdd[pointBlockIndex];
      double nearestDistance = double.MaxValue;
      nearestSampleXValue = nearestSampleYValue = double.NaN;
      nearestIndex = -1;
      for (int index = 0; index < this.m_iPointCount; ++index)
      {
        PointDouble2D coords;
        if (this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords))
        {
          double distance = (coords.X - xValue) * (coords.X - xValue) + (coords.Y - yValue) * (coords.Y - yValue);
          if (distance < nearestDistance)
          {
            nearestDistance = distance;
            nearestSampleXValue = coords.X;
            nearestSampleYValue = coords.Y;
            nearestIndex = index;
          }
        }
        else
          break;
      }
      return 0 <= nearestIndex;
    }

    /// <summary>
    /// Hit test in pixels. It returns false without precalculated data or axes, with fewer than 2
    /// points, or when x does not map to a value. The tolerances are the value spans of (line width
    /// + 2) pixels on each axis, made positive for inverted axes. They act as a box pre-filter
    /// before the exact test, which needs the pixel distance from the segment to be under half the
    /// line width.
    /// </summary>
    public override bool IsPositionOver(int x, int y, bool useDIP = true)
    {
      if (this.IsDisposed)
        throw new ObjectDisposedException("Base Series", "IsPositionOver method");
      if (useDIP)
        y = (int) DpiHelper.DipToPx((float) y, false);
      double xValue;
      if (this.m_preCalc == null || this.m_axisX == null || this.m_axisY == null || !this.m_axisX.CoordToValue(x, out xValue, false, useDIP) || this.m_iPointCount <= 1)
        return false;
      if (useDIP)
        x = (int) DpiHelper.DipToPx((float) x, true);
      int pointBlockIndex = this.m_iRingBufferStart;
      int blockLengthAdd = 0;
      double yValue;
      this.m_axisY.CoordToValue(y, out yValue, useDIP);
      float graphTop;
      float graphHeight;
      this.m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
      PointFloat position = this.m_Chart.m_viewXY.ValuesToCoord(xValue, yValue, graphTop, graphHeight, this.m_axisX, this.m_axisY).ToPixelPoint();
      double xStart;
      this.m_axisX.CoordToValueRaw(0, out xStart, false);
      double xEnd;
      this.m_axisX.CoordToValueRaw((int) this.m_dLineWidth + 2, out xEnd, false);
      double xTolerance = xEnd - xStart;
      if (xTolerance < 0.0)
        xTolerance = -xTolerance;
      double yStart;
      this.m_axisY.CoordToValueRaw(0.0f, out yStart);
      double yEnd;
      this.m_axisY.CoordToValueRaw((float) ((int) this.m_dLineWidth + 2), out yEnd);
      double yTolerance = yEnd - yStart;
      if (yTolerance < 0.0)
        yTolerance = -yTolerance;
      PointDouble2D coords1;
      if (!this.GetPointAt(0, ref pointBlockIndex, ref blockLengthAdd, out coords1))
        return false;
      // Y is shifted by m_dOffset everywhere in this test, so hits follow the line where it is
      // drawn.
      PointFloat lineStart = this.m_Chart.m_viewXY.ValuesToCoord(coords1.X, coords1.Y + this.m_dOffset, graphTop, graphHeight, this.m_axisX, this.m_axisY);
      bool lineStartValid = true;
      double x1 = coords1.X;
      double y1 = coords1.Y;
      for (int index = 1; index < this.m_iPointCount; ++index)
      {
        PointDouble2D coords2;
        this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords2);
        // lineStart is recomputed from the previous point unless the previous iteration already
        // carried its segment end over as the new start.
        if (!lineStartValid)
          lineStart = this.m_Chart.m_viewXY.ValuesToCoord(coords1.X, coords1.Y + this.m_dOffset, graphTop, graphHeight, this.m_axisX, this.m_axisY);
        lineStartValid = false;
        double x2 = coords2.X;
        double y2 = coords2.Y;
        // The swaps act only on local copies for the range tests. coords1 keeps the true order, so
        // segment ends stay correct, and x1 and y1 are reset from coords2 below.
        if (x2 < x1)
          GlobalMethods.Swap<double>(ref x1, ref x2);
        if (x1 - xTolerance <= xValue && xValue <= x2 + xTolerance)
        {
          if (y2 < y1)
            GlobalMethods.Swap<double>(ref y1, ref y2);
          if (y1 - yTolerance + this.m_dOffset <= yValue && yValue <= y2 + yTolerance + this.m_dOffset)
          {
            PointFloat lineEnd = this.m_Chart.m_viewXY.ValuesToCoord(coords2.X, coords2.Y + this.m_dOffset, graphTop, graphHeight, this.m_axisX, this.m_axisY);
            if (MathRoutines.PointDistanceFromLineSegment(lineStart.ToPixelPoint(), lineEnd.ToPixelPoint(), position) < this.m_dLineWidth / 2.0)
              return true;
            lineStart = lineEnd;
            lineStartValid = true;
          }
        }
        x1 = coords2.X;
        y1 = coords2.Y;
        coords1 = coords2;
      }
      return false;
    }

    /// <summary>
    /// Drops whole blocks from the ring start for as long as the points left would still meet the
    /// limit. It never splits a block, so the count stays at or above the limit. Example: with a
    /// limit of 10000 and blocks of 4000, 16000 points drop one block to 12000, then stop because
    /// 8000 would be too few. State changes and a block refill is flagged only when at least one
    /// block was dropped.
    /// </summary>
    private void TrimPoints()
    {
      int start = this.m_iRingBufferStart;
      int length = this.m_iPointCount;
      int blocks = this.m_blocks;
      while (this.m_iPointCountLimit <= length)
      {
        int blockLength = this.m_ptrZoomedDataBlocks[start].GetLength(0);
        int remaining = length - blockLength;
        if (this.m_iPointCountLimit <= remaining)
        {
          // The nulled slot frees its block, and GetPointCountInBlock reports 0 for it.
          this.m_ptrZoomedDataBlocks[start] = null;
          length -= blockLength;
          ++start;
          if (this.m_blocksLength <= start)
            start = 0;
          --blocks;
        }
        else
          break;
      }
      if (start == this.m_iRingBufferStart)
        return;
      this.m_iRingBufferStart = start;
      this.m_iPointCount = length;
      this.m_iBlockLength = length;
      this.m_blocks = blocks;
      this.m_bolBlockRefill = true;
    }

    /// <summary>
    /// Cursor tracking. It returns NaN when tracking is off, the series is hidden or empty, or the
    /// cursor X is in no axis segment. In snap mode it picks the data point closest to the cursor
    /// in screen pixels over all points. Otherwise SolveNearestOnLineSegment updates the running
    /// nearest value and screen point for each consecutive segment. The screen point is also
    /// returned through nearestCoord.
    /// </summary>
    PointDouble2D IDataCursor<PointDouble2D>.rbrkj(PointFloat cursorPoint, ElvaRo.WPF.Charting.DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float nearestDistance)
    {
      nearestDistance = float.MaxValue;
      if (!this.m_bEnableCursorTracking || !this.m_bVisible || this.m_iPointCount < 1)
      {
        nearestCoord = new PointFloat(float.NaN, float.NaN);
        return new PointDouble2D(double.NaN, double.NaN);
      }
      int segmentIndex = this.m_axisX.GetSegmentIndex(cursorPoint.X);
      if (segmentIndex < 0)
      {
        nearestCoord = new PointFloat(float.NaN, float.NaN);
        return new PointDouble2D(double.NaN, double.NaN);
      }
      float graphTop;
      float graphHeight;
      this.m_axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);
      // Y is limited when either the segment limit or the stack-segment limit is set, and the flag
      // is passed to the segment solver.
      bool limitY = this.m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment;
      ViewXY view = this.m_Parent as ViewXY;
      float nearest = float.MaxValue;
      PointDouble2D nearestPoint = new PointDouble2D(double.NaN, double.NaN);
      PointFloat nearestScreenPoint = new PointFloat(float.NaN, float.NaN);
      if (cursor.m_bSnapToNearestDataPoint)
      {
        int index = 0;
        int pointBlockIndex = this.m_iRingBufferStart;
        // This takes the start block's offset, as the other branch does.
        int blockLengthAdd = this.m_iBlockLengthIterativeAdd[pointBlockIndex];
        while (true)
        {
          PointDouble2D coords;
          if (!this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords))
            break;
          PointFloat screenPoint = view.ValuesToCoord(coords.X, coords.Y, graphTop, graphHeight, this.m_axisX, this.m_axisY);
          float distance = MathRoutines.DistanceOfPoints(screenPoint, cursorPoint);
          if (distance < nearest)
          {
            nearest = distance;
            nearestPoint = coords;
            nearestScreenPoint = screenPoint;
          }
          ++index;
        }
      }
      else
      {
        AxisSegmentArea segmentArea = this.m_axisX.GetSegmentArea((int) cursorPoint.X, (int) cursorPoint.Y, segmentIndex, false);
        if (segmentArea == null || this.m_iPointCount < 1)
        {
          nearestCoord = new PointFloat(float.NaN, float.NaN);
          return new PointDouble2D(double.NaN, double.NaN);
        }
        int pointBlockIndex = this.m_iRingBufferStart;
        int blockLengthAdd = this.m_iBlockLengthIterativeAdd[pointBlockIndex];
        int lastIndex = this.m_iPointCount - 1;
        PointDouble2D coords;
        if (this.GetPointAt(0, ref pointBlockIndex, ref blockLengthAdd, out coords))
        {
          double prevX = coords.X;
          double prevY = coords.Y;
          for (int index = 1; index <= lastIndex; ++index)
          {
            if (!this.GetPointAt(index, ref pointBlockIndex, ref blockLengthAdd, out coords))
              break;
            double nextX = coords.X;
            double nextY = coords.Y;
            bool found;
            this.SolveNearestOnLineSegment(cursorPoint, ref nearest, ref nearestScreenPoint, ref nearestPoint, prevX, prevY, nextX, nextY, segmentArea, limitY, out found, false);
            prevX = nextX;
            prevY = nextY;
          }
        }
      }
      nearestCoord = nearestScreenPoint;
      return nearestPoint;
    }

    [Description("Occurs when old data samples have been dropped.")]
    public event LiteFreeformLineSeries.OldDataDroppedEventHandler OldDataDropped
    {
      add
      {
        LiteFreeformLineSeries.OldDataDroppedEventHandler dataDroppedEventHandler = this.m_OldDataDropped;
        LiteFreeformLineSeries.OldDataDroppedEventHandler comparand;
        do
        {
          comparand = dataDroppedEventHandler;
          dataDroppedEventHandler = Interlocked.CompareExchange<LiteFreeformLineSeries.OldDataDroppedEventHandler>(ref this.m_OldDataDropped, (LiteFreeformLineSeries.OldDataDroppedEventHandler) Delegate.Combine((Delegate) comparand, (Delegate) value), comparand);
        }
        while (dataDroppedEventHandler != comparand);
      }
      remove
      {
        LiteFreeformLineSeries.OldDataDroppedEventHandler dataDroppedEventHandler = this.m_OldDataDropped;
        LiteFreeformLineSeries.OldDataDroppedEventHandler comparand;
        do
        {
          comparand = dataDroppedEventHandler;
          dataDroppedEventHandler = Interlocked.CompareExchange<LiteFreeformLineSeries.OldDataDroppedEventHandler>(ref this.m_OldDataDropped, (LiteFreeformLineSeries.OldDataDroppedEventHandler) Delegate.Remove((Delegate) comparand, (Delegate) value), comparand);
        }
        while (dataDroppedEventHandler != comparand);
      }
    }

    /// <summary>
    /// Write-only. It posts the given array of blocks and raises a change notification, but unlike
    /// AddPoints it runs no trimming.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Series points.")]
    public double[][,] Points
    {
      set
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "Points property");
        this.PostNewData(value, false);
        this.OnPropertyChanged((object) this, (object) this, 32U, "");
      }
    }

    [Description("Added point count.")]
    public int PointCount
    {
      get
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "PointCount property");
        return this.m_iPointCount;
      }
    }

    /// <summary>
    /// Read-only, and hidden from property grids, editors and designer serialization.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int ScrollModePointsKeepLevel
    {
      get
      {
        return this.m_iScrollModePointsKeepLevel;
      }
    }

    /// <summary>
    /// Setting the current value does nothing. A new value trims at once only while the limiter is
    /// enabled, and raising the limit does not bring back points already dropped.
    /// </summary>
    [Description("Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks.")]
    public int PointCountLimit
    {
      get
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "PointCountLimit property");
        return this.m_iPointCountLimit;
      }
      set
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "PointCountLimit property");
        if (value == this.m_iPointCountLimit)
          return;
        this.m_iPointCountLimit = value;
        if (!this.m_bPointCountLimitEnabled)
          return;
        this.TrimPoints();
      }
    }

    /// <summary>
    /// Enabling trims at once, and setting true again trims again because no equality check is
    /// made. Disabling only stops trimming, and dropped points stay gone.
    /// </summary>
    [Description("Enable/disable point count limiter.")]
    public bool PointCountLimitEnabled
    {
      get
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "PointCountLimitEnabled property");
        return this.m_bPointCountLimitEnabled;
      }
      set
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "PointCountLimitEnabled property");
        this.m_bPointCountLimitEnabled = value;
        if (!this.m_bPointCountLimitEnabled)
          return;
        this.TrimPoints();
      }
    }

    /// <summary>
    /// Backs the segment limit that cursor tracking reads as limitY. Only a changed value raises a
    /// notification.
    /// </summary>
    [Description("Line rendering limit on y-axis.")]
    public LimitYToSegment LimitYToStackSegment
    {
      get
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "LimitYToStackSegment property");
        return this.m_eLimitYToSegment;
      }
      set
      {
        if (this.IsDisposed)
          throw new ObjectDisposedException("LiteFreeformLineSeries", "LimitYToStackSegment property");
        if (value == this.m_eLimitYToSegment)
          return;
        this.m_eLimitYToSegment = value;
        this.OnPropertyChanged((object) this, (object) this, 0U, "");
      }
    }
  }
}
