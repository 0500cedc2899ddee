/*
 * Provides the shared behaviour of Smith chart views on top of the round view base. It owns the
 * Smith line series, event markers, annotations and zoom-pan options, attaches newly assigned
 * items to this view through their Init calls and disposes items it replaces. Mouse move,
 * button-down, button-up and click handling walk the series list from last to first before
 * deferring to the base class. Nearest-point searches map each series point to screen coordinates
 * in a Parallel.For loop, gather candidates in a ConcurrentBag and then pick the smallest distance
 * serially. Margin calculation adds the zoom padding to derive the zoom scope rectangle.
 */
namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
  using System;
  using System.ComponentModel;
  using System.Collections;
  using System.Collections.Generic;
  using System.Windows;
  using System.Threading.Tasks;
  using System.Collections.Concurrent;
  using System.Diagnostics;
  using ElvaRo.WPF.Charting;

  /// <summary>
  /// Smith chart view's base class.
  /// </summary>
  [Serializable]
  [Description("Smith chart view's base class.")]
  public abstract class ViewSmithBase : ViewRound.ViewRoundBase
  {
    #region Data

    /// <summary>
    /// Line series shown in the view; the setters below replace a null assignment with an empty
    /// list, so it is normally non-null while the view is alive.
    /// </summary>
    internal PointLineSeriesSmithList m_listSmithLineSeries = new PointLineSeriesSmithList();

    /// <summary>
    /// Created by CreateZoomPanOptions or assigned through SetZoomPanOptions, which both dispose
    /// the previous instance first.
    /// </summary>
    protected ZoomPanOptionsSmith m_zoomPanOptions;

    /// <summary>
    /// Event markers, re-initialised against this view whenever the list is reassigned.
    /// </summary>
    internal SmithEventMarkerList m_listEventMarkers = new SmithEventMarkerList();

    /// <summary>
    /// Annotations, disposed and cleared when replaced by a different list.
    /// </summary>
    internal AnnotationSmithList m_listAnnotations = new AnnotationSmithList();

    #endregion Data

    #region Constructors

    /// <summary>
    /// Both constructors are internal, so views can only be created inside this assembly.
    /// </summary>
    internal ViewSmithBase()
    {
    }

    internal ViewSmithBase(LightningChart bse)
      : base(bse)
    {
    }

    /// <summary>
    /// Any instance constructor code to run serparately.
    /// </summary>
    protected override void Construct()
    {
      base.Construct();
    }

    #endregion Constructors

    #region Destructors and releasing

    /// <summary>
    /// Releases the managed and unmanaged resources, allocated to this object.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Owned child objects are disposed only on an explicit Dispose; the references are nulled in
      // both paths so that later calls see null lists.
      if (disposing)
      {
        if (this.m_listEventMarkers != null)
          m_listEventMarkers.DisposeAllAndClear();

        if (this.m_listSmithLineSeries != null)
          m_listSmithLineSeries.DisposeAllAndClear();

        if (this.m_zoomPanOptions != null)
          this.m_zoomPanOptions.Dispose();

        m_listAnnotations.DisposeAllAndClear();
      }

      this.m_listEventMarkers = null;
      this.m_listSmithLineSeries = null;
      this.m_listAnnotations = null;
      this.m_zoomPanOptions = null;

      // The base class is released last, after this class has let go of its own children.
      base.Dispose(disposing);   // Call the base class to release its unmanaged resources.
    }

    protected override void FreeZoomDrawData()
    {
      base.FreeZoomDrawData();
    }

    #endregion Destructors and releasing

    #region Initing

    internal override bool SetNewParent(IChartNodeInt newParent)
    {
      // Changes reported by the base and by re-initialising the zoom-pan options are OR-combined,
      // so a change in either reports true.
      bool bChanged = base.SetNewParent(newParent);

      if (this.m_zoomPanOptions != null)
        bChanged |= this.m_zoomPanOptions.Init(this);

      return bChanged;
    }

    protected override void CreateLegendBox()
    {
      if (this.m_legendBox != null)
        this.m_legendBox.Dispose();

      // The old legend box is disposed above before the Smith-specific one replaces it.
      this.m_legendBox = new LegendBoxSmith(this as IChartNode);
    }

    protected override void CreateZoomPanOptions()
    {
      if (this.m_zoomPanOptions != null)
        this.m_zoomPanOptions.Dispose();

      this.m_zoomPanOptions = new ZoomPanOptionsSmith(this);
    }

    protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
    {
      // Assigning the current instance again is a no-op; a different value, null included,
      // disposes the old options first.
      if (value != this.m_zoomPanOptions)
      {
        if (this.m_zoomPanOptions != null)
          this.m_zoomPanOptions.Dispose();

        this.m_zoomPanOptions = value;
      }
    }

    internal override List<ViewRound.RoundItemBase> GetChildsList()
    {
      // Returns a fresh copy, so callers may modify it without touching the series list; a null
      // series list yields an empty list.
      List<ViewRound.RoundItemBase> items = new List<ViewRound.RoundItemBase>();
      if (this.m_listSmithLineSeries != null)
        foreach (ViewRound.RoundItemBase item in this.m_listSmithLineSeries)
          items.Add(item);

      return items;
    }

    internal override IEnumerator<EventMarkers.RoundEventMarkerBase> GetEventMarkerEnumerator(bool reverse = false)
    {
      // Returns null rather than an empty enumerator once the marker list is gone, so callers must
      // check for null.
      if (this.m_listEventMarkers == null)
        return null;

      return new MultiListEnumerator<EventMarkers.SmithEventMarker>(this.m_listEventMarkers, reverse);
    }

    internal override MultiList<ElvaRo.WPF.Charting.Annotations.AnnotationRound> GetAnnotations(bool reverse = false)
    {
      MultiList<ElvaRo.WPF.Charting.Annotations.AnnotationRound> enumerator;
      // The reverse flag is applied only when there is a list; otherwise an empty MultiList is
      // returned.
      if (this.m_listAnnotations != null)
      {
        enumerator = new MultiList<ElvaRo.WPF.Charting.Annotations.AnnotationRound>(this.m_listAnnotations);
        enumerator.ReverseOrder = reverse;
      }
      else
      {
        enumerator = new MultiList<ElvaRo.WPF.Charting.Annotations.AnnotationRound>();
      }

      return enumerator;
    }

    #endregion Initing

    public override string ToString()
    {
      // Wraps the base text in brackets, e.g. a base result of "X" becomes "[X]".
      return "[" + base.ToString() + "]";
    }

    #region Objects actions

    protected override bool HandleDeviceMoved(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
    {
      if (type == View2D.ObjectType.Series)
      {
        // Walks from the last series to the first and stops at the first one that handles the
        // move, so when several overlap, the later list entry wins; the series that already holds
        // the mouse (mibHandled) is skipped.
        for (int i = this.m_listSmithLineSeries.Count - 1; 0 <= i; i--)
        {
          SeriesSmith.SeriesBaseSmith series = this.m_listSmithLineSeries[i];
          if (series != mibHandled)
            if (this.HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
              return true;
        }
      }

      return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled, true);
    }

    protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
    {
      if (type == View2D.ObjectType.Series)
      {
        // Same last-to-first order as move handling; the first series that accepts the button-down
        // ends the check with true.
        for (int i = this.m_listSmithLineSeries.Count - 1; 0 <= i; i--)
        {
          SeriesRound.SeriesBaseRound series = this.m_listSmithLineSeries[i];
          if (this.HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
            return true;
        }
      }

      return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, true);
    }

    protected override void DeviceButtonUpCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
    {
      if (type == View2D.ObjectType.Series)
      {
        for (int i = this.m_listSmithLineSeries.Count - 1; 0 <= i; i--)
        {
          SeriesRound.SeriesBaseRound series = this.m_listSmithLineSeries[i];
          // Each series may set bExit through the ref flags, and that ends both this loop and the
          // whole check without calling the base.
          this.HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
          if (bExit)
            return;
        }
      }

      base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, true);
    }

    protected override bool DeviceButtonClickCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool front = true)
    {
      if (type == View2D.ObjectType.Series)
      {
        int count = this.m_listSmithLineSeries.Count;
        if (0 < count)
        {
          for (int i = count - 1; 0 <= i; i--)
          {
            SeriesRound.SeriesBaseRound series = this.m_listSmithLineSeries[i];
            // A click hit is judged by the series' LastMouseActionResult after MouseActionCheck;
            // anything other than Nofit records the series as the clicked item and stops.
            series.MouseActionCheck(eventArguments, eventType, Globals.HitMouseActionType.MouseClick, false, bIsOutsideGraphArea, false);
            if (series.LastMouseActionResult != RoundHitTestResult.Nofit)
            {
              Util.clickedItem = series;
              return true;
            }
          }
        }
      }

      // Unlike the other handlers, this one forwards the caller's front flag to the base instead
      // of always passing true.
      return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
    }

    #endregion Objects actions

    #region Defaults and auto

    internal override void PerformAutoValues()
    {
      if (this.m_listEventMarkers != null)
      {
        int count = this.m_listEventMarkers.Count;
        // The build-recursion counter of the series being built is raised by one while markers
        // compute their auto values and lowered afterwards, so it is back at its old value before
        // the base runs.
        if (this.m_seriesToBeBuilt != null)
          this.m_seriesToBeBuilt.m_recursionLevel++;

        for (int i = 0; i < count; i++)
          this.m_listEventMarkers[i].PerformAutoValues(true);

        if (this.m_seriesToBeBuilt != null)
          this.m_seriesToBeBuilt.m_recursionLevel--;
      }

      base.PerformAutoValues();
    }
    
    #endregion Defaults and auto

    #region Scales and points

    #region Nearest point search
    
    internal override ElvaRo.RenderingDefinitions.PointFloat GetNearestDataPointCoord(ElvaRo.RenderingDefinitions.PointFloat mouseCoord, SeriesRound.SeriesBaseRound series, out double fdist)
    {
      // Per-call state shared by all Parallel.For workers; Select reads the series and writes
      // candidates into the bag.
      PointSelectObject data = new PointSelectObject();
      data.mouseCoord = mouseCoord;
      data.seriesSmith = series as SeriesSmith.SeriesBaseSmith;
      // Only Smith series carry the point array and axis used below; any other series type throws.
      if (data.seriesSmith == null)
        throw new ArgumentException(this.GetType().Name + ".GetNearestDataPointCoord");

      data.dClosestDist = double.NaN;
      ElvaRo.RenderingDefinitions.PointFloat dClosestCoord = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
      int len = data.seriesSmith.m_aPoints.Length;

      // Workers add a tuple whenever their distance beats the shared running minimum they see, so
      // the bag can hold several candidates, not just the winner.
      data.closestBag = new ConcurrentBag<Tuple<double, ElvaRo.RenderingDefinitions.PointFloat>>();
      // The proximity limit is the origin: with clipping on, Select keeps only points whose UC
      // value lies within distance 1 of (0,0).
      data.pfProximityLimit = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
      data.bClipInsideGraph = data.seriesSmith.ClipInsideGraph;
      try
      {
        Parallel.For(0, len, Util.DefaultParallelOptions, data.Select);
      }
      catch (Exception)
      {
        // A failure in the parallel loop breaks into the debugger and is then swallowed; the
        // result is built from whatever candidates the bag already holds.
        Debugger.Break();
      }

      data.dClosestDist = double.NaN;
      // Serial pass that picks the smallest candidate distance. Example: mouse at (100,100) with
      // candidates at (110,100) distance 10 and (103,104) distance 5 returns (103,104) and fdist
      // 5. An empty series or no inside points leave (NaN,NaN) and fdist NaN.
      foreach (var item in data.closestBag)
        if (double.IsNaN(data.dClosestDist) || item.Item1 < data.dClosestDist)
        {
          data.dClosestDist = item.Item1;
          dClosestCoord = item.Item2;
        }

      fdist = data.dClosestDist;

      return dClosestCoord;
    }
    
    internal override int GetNearestDataPointIdxCoord(ElvaRo.RenderingDefinitions.PointFloat mouseCoord, SeriesRound.SeriesBaseRound series, out double dist, out double dx, out double dy)
    {
      PointSelectObject2 data = new PointSelectObject2();
      data.mouseCoord = mouseCoord;

      dx = double.NaN;
      dy = double.NaN;
      dist = double.NaN;

      data.seriesSmith = series as SeriesSmith.SeriesBaseSmith;
      if (data.seriesSmith == null)
        throw new ArgumentException(this.GetType().Name + ".GetNearestDataPointIdxCoord");

      // Starts at double.MaxValue instead of NaN, so the comparisons need no NaN test; bag items
      // store the point index instead of the coordinate.
      data.dClosestDist = double.MaxValue;
      int len = data.seriesSmith.m_aPoints.Length;

      data.closestBag = new ConcurrentBag<Tuple<double, int>>();
      data.pfProximityLimit = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
      data.bClipInsideGraph = data.seriesSmith.ClipInsideGraph;
      Parallel.For(0, len, Util.DefaultParallelOptions, data.Select);

      data.dClosestDist = double.MaxValue;
      int iBestBagIdx = -1;
      foreach (var item in data.closestBag)
        if (item.Item1 < data.dClosestDist)
        {
          data.dClosestDist = item.Item1;
          iBestBagIdx = item.Item2;
        }

      // Index -1 means no candidate was found (an empty series or every point clipped); dist, dx
      // and dy then stay NaN.
      if (0 <= iBestBagIdx)
      {
        // dx and dy report the real and imaginary values of the chosen data point, not its screen
        // position.
        dx = data.seriesSmith.m_aPoints[iBestBagIdx].RealValue;
        dy = data.seriesSmith.m_aPoints[iBestBagIdx].ImgValue;

        dist = data.dClosestDist;
      }

      return iBestBagIdx;
    }

    #endregion Nearest point search

    internal override System.Collections.IEnumerator GetLegedBoxObjectContainersIterator()
    {
      // Only the line series list is offered to the legend box as an item container.
      return new ReadOnlyEnumeratorMulti(new System.Collections.IList[] { this.m_listSmithLineSeries }, false);
    }

    internal override ViewRound.ZoomPanOptionsRound GetZoomPanOptions()
    {
      return this.m_zoomPanOptions;
    }

    #endregion Scales and points

    #region Paint

    protected override void CalcMarginEffects()
    {
      base.CalcMarginEffects();

      // Zoom scope is the chart area inside the margins and then inside the zoom padding. Example:
      // 800x600 chart, margins 10 and padding 5 on every side gives x=15, y=15, width 770, height
      // 570.
      this.RectZoomScope = new ElvaRo.RenderingDefinitions.RectangleRD((float)(this.m_margins.Left + this.m_zoomPanOptions.m_ppZoomPadding.Left),
              (float)(this.m_margins.Top + this.m_zoomPanOptions.m_ppZoomPadding.Top),
              (float)(this.m_actualChartSize.X - this.m_margins.Right - this.m_margins.Left - this.m_zoomPanOptions.m_ppZoomPadding.Left - this.m_zoomPanOptions.m_ppZoomPadding.Right),
              (float)(this.m_actualChartSize.Y - this.m_margins.Bottom - this.m_margins.Top - this.m_zoomPanOptions.m_ppZoomPadding.Top - this.m_zoomPanOptions.m_ppZoomPadding.Bottom));
    }
    
    protected override Thickness GetZoomPadding()
    {
      // Without zoom-pan options the padding is an all-zero Thickness.
      if (this.m_zoomPanOptions == null)
        return new Thickness();

      return this.m_zoomPanOptions.m_ppZoomPadding;
    }
    
    #endregion Paint

    #region Properties

    /// <summary>
    /// Smith point line series list
    /// </summary>
    [Category("ChartSeriesSmith")]
    [Description("Smith point line series list")]
    public PointLineSeriesSmithList PointLineSeries
    {
      get
      {
        return this.m_listSmithLineSeries;
      }

      set
      {
        // A different list disposes each old series and clears the old list; assigning the same
        // list skips disposal but still re-initialises its series below.
        if (value != this.m_listSmithLineSeries)
        {
          foreach (SeriesRound.SeriesBaseRound oldSeries in this.m_listSmithLineSeries)
            if (oldSeries != null)
              oldSeries.Dispose();

          this.m_listSmithLineSeries.Clear();
        }
        this.m_listSmithLineSeries = value;
        if (this.m_listSmithLineSeries != null)
        {
          foreach (SeriesSmith.PointLineSeriesSmith newSeries in this.m_listSmithLineSeries)
            if (newSeries != null)
              newSeries.Init(this);
        }
        else
          this.m_listSmithLineSeries = new PointLineSeriesSmithList();


        OnPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Smith markers
    /// </summary>
    [Category("Smith chart")]
    [Description("Smith markers")]
    public SmithEventMarkerList Markers
    {
      get
      {
        return this.m_listEventMarkers;
      }

      set
      {
        // Old markers are disposed only when a different list arrives; the new ones are attached
        // and the draw order is marked dirty so it is rebuilt.
        if (this.m_listEventMarkers != null && value != this.m_listEventMarkers)
          this.m_listEventMarkers.DisposeAllAndClear();

        this.m_listEventMarkers = value;
        if (this.m_listEventMarkers != null)
        {
          foreach (EventMarkers.SmithEventMarker marker in this.m_listEventMarkers)
            if (marker != null)
              marker.Init(this);
        }
        else
          this.m_listEventMarkers = new SmithEventMarkerList();

        this.SetDrawOrderDirty(false);
        OnPropertyChanged(this, this, 0, "");
      }
    }


    /// <summary>
    /// Annotations list.
    /// </summary>
    [Description("Annotations list.")]
    public AnnotationSmithList Annotations
    {
      get
      {
        return this.m_listAnnotations;
      }

      set
      {
        // Same replace, dispose and attach rule as the marker list, without the draw-order reset.
        if (m_listAnnotations != null && value != m_listAnnotations)
          m_listAnnotations.DisposeAllAndClear();

        this.m_listAnnotations = value;
        if (this.m_listAnnotations != null)
        {
          foreach (ElvaRo.WPF.Charting.Annotations.AnnotationSmith annotation in m_listAnnotations)
            if (annotation != null)
              annotation.Init(this);
        }
        else
          this.m_listAnnotations = new AnnotationSmithList();

        OnPropertyChanged(this, this, 0, "");
      }
    }

    /// <summary>
    /// Legend box
    /// </summary>
    [Category("Chart")]
    [Description("Legend box")]
    public LegendBoxSmith LegendBox
    {
      // Yields null if the current legend box is not a LegendBoxSmith.
      get { return this.m_legendBox as LegendBoxSmith; }

      set
      {
        this.SetLegendBox(value);
        OnPropertyChanged(this, this, 0, "");
      }

    }

    /// <summary>
    /// Zoom, pan and auto-fit options
    /// </summary>
    [Category("Chart")]
    [Description("Zoom, pan and auto-fit options")]
    public ZoomPanOptionsSmith ZoomPanOptions
    {
      get
      {
        return this.m_zoomPanOptions;
      }

      set
      {
        // Delegates to SetZoomPanOptions, which disposes replaced options; no property-changed
        // notification is raised here.
        this.SetZoomPanOptions(value);
      }
    }

    #endregion

    #region Nearest point search helpers

    /// <summary>
    /// State for the coordinate-returning nearest-point search; Select runs once per point index on
    /// a worker thread.
    /// </summary>
    private sealed class PointSelectObject
    {
      public SeriesSmith.SeriesBaseSmith seriesSmith;
      public bool bClipInsideGraph;
      public ElvaRo.RenderingDefinitions.PointFloat pfProximityLimit;
      public ElvaRo.RenderingDefinitions.PointFloat mouseCoord;
      public double dClosestDist;
      public ConcurrentBag<Tuple<double, ElvaRo.RenderingDefinitions.PointFloat>> closestBag;

      internal void Select(int index)
      {
        IPointSmith point = this.seriesSmith.m_aPoints[index];
        bool bInside = true;
        PointFloat ucValue = this.seriesSmith.m_axis.ValueToUCValue(point);
        if (this.bClipInsideGraph)
          bInside = this.pfProximityLimit.DistanceTo(PointConverter.ToRenderingPointFloat(ucValue)) < 1d;

        if (bInside)
        {
          // Converts the UC value to screen coordinates through the axis' view so the distance is
          // measured in the same space as the mouse.
          ElvaRo.RenderingDefinitions.PointFloat coord = PointConverter.ToRenderingPointFloat(this.seriesSmith.m_axis.m_View.UCValueToCoord(ucValue, false));
          double dist = this.mouseCoord.DistanceTo(coord);
          // The NaN check lets the first point seen become a candidate, since comparisons with NaN
          // are false.
          if (double.IsNaN(this.dClosestDist) || dist < this.dClosestDist)
          {
            this.dClosestDist = dist;
            this.closestBag.Add(new Tuple<double, ElvaRo.RenderingDefinitions.PointFloat>(dist, coord));
          }
        }
      }
    }

    /// <summary>
    /// Same search as PointSelectObject, but candidates carry the point index so the caller can
    /// read the data values.
    /// </summary>
    private sealed class PointSelectObject2
    {
      public SeriesSmith.SeriesBaseSmith seriesSmith;
      public bool bClipInsideGraph;
      public ElvaRo.RenderingDefinitions.PointFloat pfProximityLimit;
      public ElvaRo.RenderingDefinitions.PointFloat mouseCoord;
      public double dClosestDist;
      public ConcurrentBag<Tuple<double, int>> closestBag;

      internal void Select(int index)
      {
        IPointSmith point = this.seriesSmith.m_aPoints[index];
        bool bInside = true;
        PointFloat ucValue = this.seriesSmith.m_axis.ValueToUCValue(point);
        if (this.bClipInsideGraph)
          bInside = this.pfProximityLimit.DistanceTo(PointConverter.ToRenderingPointFloat(ucValue)) < 1d;

        if (bInside)
        {
          ElvaRo.RenderingDefinitions.PointFloat coord = PointConverter.ToRenderingPointFloat(this.seriesSmith.m_axis.m_View.UCValueToCoord(ucValue, false));
          double dist = this.mouseCoord.DistanceTo(coord);
          // Strict less-than: a point that only ties the running minimum is not added.
          if (dist < this.dClosestDist)
          {
            this.dClosestDist = dist;
            this.closestBag.Add(new Tuple<double, int>(dist, index));
          }
        }
      }
    }

    #endregion Nearest point search helpers

  }

}
