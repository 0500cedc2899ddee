using static ElvaRo.WPF.Charting.UserInteractiveObject; // nested InteractionState
namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
  using System;
  using System.Collections;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Threading.Tasks;
  using System.Windows;

  using ElvaRo.Common.InternalExtensions;
  using ElvaRo.Common.InternalEnums;
  using ElvaRo.RenderingDefinitions;
  using ElvaRo.WPF.Charting;
  using ElvaRo.WPF.Charting.Annotations;
  using ElvaRo.WPF.Charting.EventMarkers;
  using ElvaRo.WPF.Charting.SeriesSmith;
  using ElvaRo.WPF.Charting.SeriesRound;
  using ElvaRo.WPF.Charting.Views.ViewRound;
  using ElvaRo.WPF.Charting.TypeConverters;


  /// <summary>
  /// Smith chart view's base class.
  /// </summary>
  [Serializable]
  [TypeConverter(typeof(GeneralTypeConverter))]
  [Description("Smith chart view's base class.")]
  public abstract class ViewSmithBase : ViewRoundBase
  {
    #region Dependency properties

    /// <summary>
    /// Identifies the PointLineSeries dependency property.
    /// </summary>
    public static readonly DependencyProperty PointLineSeriesProperty =
        DependencyProperty.Register("PointLineSeries", typeof(PointLineSeriesSmithList),
        typeof(ViewSmithBase), new PropertyMetadata(null,
        new PropertyChangedCallback(PointLineSeriesChanged)));

    /// <summary>
    /// Identifies the Markers dependency property.
    /// </summary>
    public static readonly DependencyProperty MarkersProperty =
        DependencyProperty.Register("Markers", typeof(SmithEventMarkerList),
        typeof(ViewSmithBase), new PropertyMetadata(null,
        new PropertyChangedCallback(MarkersChanged)));

    /// <summary>
    /// Identifies the Annotations dependency property.
    /// </summary>
    public static readonly DependencyProperty AnnotationsProperty =
        DependencyProperty.Register("Annotations", typeof(AnnotationSmithList),
        typeof(ViewSmithBase), new PropertyMetadata(null,
        new PropertyChangedCallback(AnnotationsChanged)));

    /// <summary>
    /// Identifies the LegendBox dependency property.
    /// </summary>
    public static readonly DependencyProperty LegendBoxProperty =
        DependencyProperty.Register("LegendBox", typeof(LegendBoxSmith), typeof(ViewSmithBase),
        new PropertyMetadata(null, new PropertyChangedCallback(ZoomScaleChanged)));

    /// <summary>
    /// Identifies the ZoomPanOptions dependency property.
    /// </summary>
    public new static readonly DependencyProperty ZoomPanOptionsProperty =
        DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptionsSmith),
        typeof(ViewSmithBase), new PropertyMetadata(null,
        new PropertyChangedCallback(ZoomPanOptionsChanged)));
    #endregion

    #region Private members

    #region Used in client code manipulation
    #endregion

    /// <summary>
    /// Smith chart view's zooming-panning operation options.
    /// </summary>
    protected ZoomPanOptionsSmith m_zoomPanOptions;

    internal PointLineSeriesSmithList m_listSmithLineSeries;
    internal SmithEventMarkerList     m_listEventMarkers;
    internal AnnotationSmithList      m_listAnnotations;

    #endregion

    #region Construction and destruction

    /// <summary>
    /// Constructor.
    /// </summary>
    internal ViewSmithBase() { }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner"></param>
    internal ViewSmithBase(LightningChart owner)
      : base(owner)
    {
    }

    /// <summary>
    /// Setting the collections through their dependency properties runs the changed handlers, which
    /// take ownership of the new items; this happens before base.Construct so the base sees the
    /// collections already set.
    /// </summary>
    protected override void Construct()
    {
      Annotations = new AnnotationSmithList();
      PointLineSeries             = new PointLineSeriesSmithList();
      Markers = new SmithEventMarkerList();

      base.Construct();
    }

    /// <summary>
    /// Do all freeing and managed objects cleaning values assigned to default.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // The lists dispose their items only on an explicit Dispose; on the finalizer path the
      // fields are just set to null.
      if (disposing)
      { // Dispose managed resources.
        if (m_listEventMarkers != null)
        {
          m_listEventMarkers.DisposeAllAndClear();
        }
        if (m_listSmithLineSeries != null)
        {
          m_listSmithLineSeries.DisposeAllAndClear();
        }
        if (m_zoomPanOptions != null)
        {
          m_zoomPanOptions.Dispose();
        }
        // Unlike the other lists this one is not null-checked; it relies on the Annotations
        // handler, which never leaves the field null after Construct.
        m_listAnnotations.DisposeAllAndClear();
      }//End - Dispose managed resources.

      // Assign default values for value variables.
      m_listEventMarkers = null;
      m_listSmithLineSeries = null;
      m_listAnnotations = null;
      m_zoomPanOptions = null;

      // Call base class's Dispose().
      base.Dispose(disposing);
    }

    /// <summary>
    /// Free pure drawing data.
    /// </summary>
    protected override void FreeZoomDrawData()
    {
      base.FreeZoomDrawData();
    }

    /// <summary>
    /// Sets sub node owners.
    /// </summary>
    /// <param name="ownerNode"></param>
    /// <returns></returns>
    internal override bool SetNewParent(IChartNodeInt ownerNode)
    {
      // The |= keeps a true from the base so a change in any node is reported.
      bool changed = base.SetNewParent(ownerNode);

      if (m_zoomPanOptions != null)
      {
        changed |= m_zoomPanOptions.SetNewParent(this);
      }
      return changed;
    }
    #endregion

    /// <summary>
    /// Creates legend box.
    /// </summary>
    protected override void CreateLegendBox()
    {
      // Any old legend box is disposed before it is replaced, so at most one is live per view.
      if (m_legendBox != null)
      {
        m_legendBox.Dispose();
      }

      m_legendBox = new LegendBoxSmith(this);
      // SetCurrentValue updates the property without removing a binding on it; LegendBoxChanged
      // then runs for the new box.
      SetCurrentValue(LegendBoxProperty, m_legendBox);
    }

    /// <summary>
    /// Creates zoom, pan options.
    /// </summary>
    protected override void CreateZoomPanOptions()
    {
      if (m_zoomPanOptions != null)
      {
        m_zoomPanOptions.Dispose();
      }

      // The field is set before SetCurrentValue so SetZoomPanOptions sees the same instance and
      // does not dispose the new object.
      m_zoomPanOptions = new ZoomPanOptionsSmith(this);
      SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
    }

    /// <summary>
    /// Sets zoom-pan options.
    /// </summary>
    /// <param name="value"></param>
    protected void SetZoomPanOptions(ZoomPanOptionsSmith value)
    {
      // Same instance again: nothing is done, so an object is never disposed while still in use.
      if (value != m_zoomPanOptions)
      {
        if (m_zoomPanOptions != null)
        {
          m_zoomPanOptions.Dispose();
        }
        m_zoomPanOptions = value;
      }
    }

    /// <summary>
    /// Gets all series.
    /// </summary>
    /// <returns>All series.</returns>
    internal override List<RoundItemBase> GetChildsList()
    {
      // A new list is returned each call; only line series are included.
      var siis = new List<RoundItemBase>();

      if (m_listSmithLineSeries != null)
      {
        foreach (RoundItemBase serieSmith in m_listSmithLineSeries)
        {
          siis.Add(serieSmith);
        }//End - foreach (variable in set)

      }//End - series

      return siis;
    }

    /// <summary>
    /// Gets event marker iterator.
    /// </summary>
    /// <param name="Reversed">If reversed is true order of items is from top to bottom.</param>
    /// <returns>Iterator of iterating through event markers.</returns>
    internal override IEnumerator<RoundEventMarkerBase> GetEventMarkerEnumerator(bool Reversed = false)
    {
      if (m_listEventMarkers == null)
      {
        // Callers get null, not an empty enumerator, when no marker list is set.
        return null;
      }
      return new MultiListEnumerator<SmithEventMarker>(m_listEventMarkers, Reversed);
    }

    /// <summary>
    /// Get annotations.
    /// </summary>
    /// <param name="reverse">If reverse is true, add items to the list in the reversed order.</param>
    /// <returns>Annotations.</returns>
    internal override MultiList<AnnotationRound> GetAnnotations(bool reverse = false)
    {
      MultiList<AnnotationRound> anns;
      // Without a list an empty MultiList is returned and ReverseOrder is left at its default.
      if (m_listAnnotations != null)
      {
        anns = new MultiList<AnnotationRound>(m_listAnnotations);
        anns.ReverseOrder = reverse;
      }
      else
      {
        anns = new MultiList<AnnotationRound>();
      }
      return anns;
    }

    /// <summary>
    /// To string.
    /// </summary>
    public override string ToString()
    {
      return "Smith chart view";
    }

    #region UserInteractiveDeviceEvent Handler's Member Functions
    /// <summary>
    /// Series are tried from last to first, so the one drawn on top gets the device first; the
    /// series already handled is skipped so it is not handled twice.
    /// </summary>
    protected override bool HandleDeviceMoved(ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
      bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool front = true)
    {
      if (type == ObjectType.Series)
      {
        //Series, reverse order
        for (int i = m_listSmithLineSeries.Count - 1; 0 <= i; i--)
        {
          SeriesBaseSmith serie = m_listSmithLineSeries[i];
          if (serie != mibHandled)
          {
            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, serie))
            {
              return true;
            }
          }
        }//End - series, reverse order
      }//End - Series

      // The front argument is not passed on, so the base gets its default of true.
      return base.HandleDeviceMoved(type, eventArguments, bIsOutsideGraphArea, mibHandled);
    }

    protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
      bool bIsOutsideGraphArea, bool front = true)
    {
      if (type == ObjectType.Series)
      {
        // go in reverse order
        for (int i = m_listSmithLineSeries.Count - 1; 0 <= i; i--)
        {
          // The list is read directly; the changed handler always leaves it non-null after
          // Construct.
          SeriesBaseRound serie = m_listSmithLineSeries[i];
          if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, serie))
          {
            return true;
          }
        }//End - For About Every Series
      }//End - Series

      return base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea);
    }


    protected override void DeviceButtonUpCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments,
      UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea,
      ref bool bMousedObjectFirst, ref bool bExit, bool front = true)
    {
      if (type == ObjectType.Series)
      {
        // reverse order
        for (int i = m_listSmithLineSeries.Count - 1; 0 <= i; i--)
        {
          SeriesBaseRound serie = m_listSmithLineSeries[i];
          // The loop stops when a handler sets bExit; the base still runs for other object types
          // only when bExit stays false.
          HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea,
            ref bMousedObjectFirst, ref bExit, serie);
          if (bExit)
          {
            return;
          }
        }//End - For About Every Series
      }//End - Series
      base.DeviceButtonUpCheck(type, eventArguments, eventType, bIsOutsideGraphArea,
        ref bMousedObjectFirst, ref bExit);
    }

    protected override bool DeviceButtonClickCheck(ObjectType type,
      UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
      bool bIsOutsideGraphArea, bool front = true)
    {
      if (type == ObjectType.Series)
      {
        int nSeriesCount = m_listSmithLineSeries.Count;
        if (0 < nSeriesCount)
        {
          // for each series, reverse
          for (int index = nSeriesCount - 1; 0 <= index; index--)
          {
            SeriesBaseRound serie = m_listSmithLineSeries[index];
            serie.InteractiveDeviceStateChanged(eventArguments, eventType,
              PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
            // The first series, from the top, that leaves the Unknown state becomes the moused
            // object and stops the search.
            if (serie.m_interactionState != InteractionState.Idle)
            {
              mibMouseOn.Item = serie;
              return true;
            }
          }//End - for
        }//End - series count > 0
      }//End - series

      return base.DeviceButtonClickCheck(type, eventArguments, eventType, bIsOutsideGraphArea, front);
    }
    #endregion

    #region Public event raisers
    #endregion

    #region Static handlers, getters, setter

    #region Property change handlers

    /// <summary>
    /// Event handler.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void PointLineSeriesChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      var view = (ViewSmithBase)d;
      PointLineSeriesSmithList siis = (PointLineSeriesSmithList)e.NewValue;

      // The same non-null list again is ignored; a null value always goes on so an empty list can
      // replace it.
      if ((view.m_listSmithLineSeries == siis) && (siis != null))
      {
        return;
      }

      view.m_listSmithLineSeries = siis;

      if (view.m_listSmithLineSeries != null)
      {
        foreach (PointLineSeriesSmith serieSmith in view.m_listSmithLineSeries)
        {
          // Every series in a new list is given this view as owner before the chart is redrawn.
          serieSmith.SetNewParent(view);
        }//End - series
      }
      else
      {
        // if is null, create empty list
        view.m_listSmithLineSeries = new PointLineSeriesSmithList();
      }

      // Series change passes 32 to SetProperty; markers and annotations pass 0.
      view.SetProperty(32u);
    }

    /// <summary>
    /// Event handler.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void MarkersChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      var view = (ViewSmithBase)d;
      SmithEventMarkerList markers = (SmithEventMarkerList)e.NewValue;

      if ((view.m_listEventMarkers == markers) && (markers != null))
      {
        return;
      }

      view.m_listEventMarkers = markers;

      if (view.m_listEventMarkers != null)
      {
        foreach (SmithEventMarker mark in view.m_listEventMarkers)
        {
          mark.SetNewParent(view);
        }//End - markers
      }
      else
      {
        // if is null, create empty list
        view.m_listEventMarkers =
          new SmithEventMarkerList();
      }

      // Series draw data is freed so it is rebuilt with the new markers on the next render.
      view.FreeAllSeriesDrawData(false);
      view.SetProperty(0u);
    }

    /// <summary>
    /// Event handler.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void AnnotationsChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      var view = (ViewSmithBase)d;
      AnnotationSmithList anns = (AnnotationSmithList)e.NewValue;

      if ((view.m_listAnnotations == anns) && (anns != null))
      {
        return;
      }

      view.m_listAnnotations = anns;

      if (view.m_listAnnotations != null)
      {
        foreach (AnnotationSmith annotation in view.m_listAnnotations)
        {
          annotation.SetNewParent(view);
        }//End - anns
      }
      else
      {
        // if is null, create empty list
        view.m_listAnnotations =
          new AnnotationSmithList();
      }

      view.SetProperty(0u);
    }

    /// <summary>
    /// Event handler.
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    internal static void ZoomPanOptionsChanged(DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
      ((ViewSmithBase)d).SetZoomPanOptions((ZoomPanOptionsSmith)e.NewValue);
    }
    #endregion
    #endregion

    #region Internal functions
    #region Update, calc get

    /// <summary>
    /// Find the closest point.
    /// </summary>
    /// <param name="destPoint">Destination (mouse) point.</param>
    /// <param name="series"></param>
    /// <param name="distSq">Squared nearest distance from dest point to closest point.</param>
    /// <returns>The closest point on view. Coordinate!</returns>
    internal override PointFloat GetNearestDataPointCoord(PointFloat destPoint, SeriesBaseRound series, out double distSq)
    {
      SeriesBaseSmith serieSmith = series as SeriesBaseSmith;
      if (serieSmith == null)
      {
        // Only Smith series have the points and axis used below; any other type or null is
        // rejected.
        throw new ArgumentException(
          "Null series or invalid type of series given to FindClosestPoint.");
      }

      // for all points,
      //  calc distance to dest point and
      //  choose closest one

      #region Find closest point
      double ClosestDist = double.NaN;
      // Stays NaN when no point passes the clip test, so callers get NaN for both the point and
      // the distance.
      var closestPoint = new PointFloat(float.NaN, float.NaN);

      int pointCount = serieSmith.m_aPoints.Length;
      // The loop body runs on many threads, so each candidate goes into a thread-safe bag and the
      // true minimum is picked after the loop.
      var ClosestPoints = new ConcurrentBag<Tuple<double, PointFloat>>();
      var pfCenter = new PointFloat(0, 0);
      bool Clip = serieSmith.ClipInsideGraph;
      try
      {
        // ClosestDist is shared by all threads and is only a rough filter; a point may be added
        // more than once or with a larger value, and the pass after the loop decides.
        Parallel.For(0, pointCount, SM.DefaultParallelOptions, i =>
        {
          SmithSeriesPoint value = serieSmith.m_aPoints[i];
          bool InWindow = true;
          PointFloat ucValue = serieSmith.rbkqh.ValueToUCValue(value).ToRenderingType();
          if (Clip)
          {
            /// <see cref="AxisSmith.AxisScaleCircle"/>.
            InWindow = pfCenter.DistanceCbSquareTo(ucValue.RDConv().ToRenderingType()) < 1.0;
          }

          if (InWindow)
          {
            PointFloat vp = serieSmith.rbkqh.m_View.UCValueToCoord(ucValue).RDConv().ToRenderingType();

            // The distance is squared, so 3 and 4 pixels apart give 25; no square root is taken.
            double dist = destPoint.DistanceCbSquareTo(vp);
            if (double.IsNaN(ClosestDist) || (dist < ClosestDist))
            {
              ClosestDist = dist;
              ClosestPoints.Add(new Tuple<double, PointFloat>(dist, vp));
            }//End - pClosestPoint == null || (dist < pdClosestDist)
          }//End - point within the normalized clipping limits
        });
      }
      catch (Exception)
      {
        System.Diagnostics.Debugger.Break();
      }

      // Reset so the bag is scanned from scratch with no value from the parallel pass.
      ClosestDist = double.NaN;

      foreach (var cp in ClosestPoints)
      {
        // A tie keeps the first tuple found, and the bag order is not fixed, so tied points may
        // differ between calls.
        if (double.IsNaN(ClosestDist) || (cp.Item1 < ClosestDist))
        {
          ClosestDist = cp.Item1;
          closestPoint = cp.Item2;
        }
      }
      #endregion Find closest point

      // assign return
      distSq = ClosestDist;
      return closestPoint;
    }

    /// <summary>
    /// Finds closest point.
    /// </summary>
    /// <param name="srcPoint"></param>
    /// <param name="series"></param>
    /// <param name="distSq">Squared shortest distance from destPt to series and data point values real and img.</param>
    /// <param name="real">Real value.</param>
    /// <param name="img">Imaginary value.</param>
    internal override int GetNearestDataPointIdxCoord(PointFloat srcPoint,
      SeriesBaseRound series, out double distSq, out double real, out double img)
    {
      // All outputs start at NaN so they are assigned even when the series has no points or all
      // are clipped.
      real = double.NaN;
      img = double.NaN;
      distSq = double.NaN;

      // is series a smith series
      SeriesBaseSmith serieSmith = series as SeriesBaseSmith;
      if (serieSmith == null)
      {
        throw new ArgumentException(
          "Null series or invalid type of series given to FindClosestDataPoint.");
      }

      //--------------------
      // for all points,
      //  calc distance to dest point and
      //  choose closest one
      int closestPointIndex = -1;
      // MaxValue, not NaN, is the start here, so the plain less-than test below works for the
      // first point.
      double dClosestDist = double.MaxValue;

      int pointCount = serieSmith.m_aPoints.Length;
      var bagClosestPoints = new ConcurrentBag<Tuple<double, int>>();
      var pfCenter = new PointFloat(0, 0);
      bool bClip = serieSmith.ClipInsideGraph;
      Parallel.For(0, pointCount, SM.DefaultParallelOptions, i =>
      {
        SmithSeriesPoint sspValue = serieSmith.m_aPoints[i];
        bool bInWindow = true;

        // in 2D, this is coordinate
        PointFloat ucValue = serieSmith.rbkqh.ValueToUCValue(sspValue).ToRenderingType();
        if (bClip)
        {
          /// <see cref="AxisSmith.AxisScaleCircle"/>.
          bInWindow = pfCenter.DistanceCbSquareTo(ucValue.RDConv().ToRenderingType()) < 1.0;
        }

        if (bInWindow)
        {
          PointFloat vp = serieSmith.rbkqh.m_View.UCValueToCoord(ucValue).RDConv().ToRenderingType();

          double dist = srcPoint.DistanceCbSquareTo(vp);
          // Shared across threads as in FindClosestPoint; it only prunes, and the scan after the
          // loop picks the minimum.
          if (dist < dClosestDist)
          {
            dClosestDist = dist;
            // The index is stored, not the coordinate, so the real and imaginary values can be
            // read back from the series.
            bagClosestPoints.Add(new Tuple<double, int>(dist, i));
          }
        }//End - point within coordinate limits
      });

      // Poll all results from bag
      dClosestDist = double.MaxValue;

      foreach (var iTuple in bagClosestPoints)
      {
        if (iTuple.Item1 < dClosestDist)
        {
          dClosestDist = iTuple.Item1;
          closestPointIndex = iTuple.Item2;
        }
      }

      //-----------------------
      //Assign return
      if (0 <= closestPointIndex)
      {
        real = serieSmith.m_aPoints[closestPointIndex].RealValue;
        img = serieSmith.m_aPoints[closestPointIndex].ImgValue;
        distSq = dClosestDist;
      }
      else
      {
        distSq = double.NaN;
      }
      return closestPointIndex;
    }

    /// <summary>
    /// Gets legend box objects iterator.
    /// </summary>
    internal override IEnumerator GetLegedBoxObjectContainersIterator()
    {
      return new MultiListEnumerator(m_listSmithLineSeries);
    }

    /// <summary>
    /// Get zoom pan options.
    /// </summary>
    /// <returns></returns>
    internal override ZoomPanOptionsRound GetZoomPanOptions()
    {
      return m_zoomPanOptions;
    }

    /// <summary>
    /// Calculate margin changes by clipping,...
    /// </summary>
    protected override void CalcMarginEffects()
    {
      //Base
      base.CalcMarginEffects();

      // The padding is added inside the margins; for a width of 800, margins 50 and 50 and padding
      // 30 on each side the area is 800-50-50-30-30 = 640 wide, starting at x = 80.
      m_rectZoomPadArea = new RectangleRD(
        (float)(m_margins.Left + m_zoomPanOptions.m_ppZoomPadding.Left),
        (float)(m_margins.Top + m_zoomPanOptions.m_ppZoomPadding.Top),
        (float)(m_pfViewArea.X - m_margins.Right - m_margins.Left -
        m_zoomPanOptions.m_ppZoomPadding.Left - m_zoomPanOptions.m_ppZoomPadding.Right),
        (float)(m_pfViewArea.Y - m_margins.Bottom - m_margins.Top -
        m_zoomPanOptions.m_ppZoomPadding.Top - m_zoomPanOptions.m_ppZoomPadding.Bottom));
    }

    /// <summary>
    /// Gets zoom padding.
    /// </summary>
    /// <returns></returns>
    protected override Thickness GetZoomPadding()
    {
      // Before the options exist this returns zero padding, not the 30 default.
      if (m_zoomPanOptions == null)
      {
        return new Thickness();
      }
      return m_zoomPanOptions.m_ppZoomPadding;
    }

    /// <summary>
    /// Update event marker position(s).
    /// </summary>
    internal override void UpdateEventMarkerPositions()
    {
      if (m_listEventMarkers != null)
      {
        int nNumOfMarkers = m_listEventMarkers.Count;
        if (m_Chart != null)
        {
          // Raising the begin-end count while markers move stops their updates from starting a new
          // update; it must be lowered again after the loop.
          m_Chart.m_iUpdateCount++;   // Avoid recursion
        }

        for (int iMarker = 0; iMarker < nNumOfMarkers; iMarker++)
        {
          m_listEventMarkers[iMarker].SetPosition(true);
        }//End - For About Every Items In m_listEventMarkers

        if (m_Chart != null)
        {
          m_Chart.m_iUpdateCount--;   // Avoid recursion
        }
      }
      base.UpdateEventMarkerPositions();
    }
    #endregion
    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets pan polar point line series list.
    /// This is a dependency property.
    /// </summary>
    [Category("Chart")]
    [Description("Gets or sets pan polar point line series list. This is a dependency property.")]
    public PointLineSeriesSmithList PointLineSeries
    {
      get
      {
        return (PointLineSeriesSmithList)GetValue(PointLineSeriesProperty);
      }
      set
      {
        SetValue(PointLineSeriesProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets pan polar markers.
    /// This is a dependency property. 
    /// </summary>
    [Category("Chart")]
    [Description("Gets or sets pan polar markers. This is a dependency property. ")]
    public SmithEventMarkerList Markers
    {
      get
      {
        return (SmithEventMarkerList)GetValue(MarkersProperty);
      }
      set
      {
        SetValue(MarkersProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets pan annotations list.
    /// This is a dependency property.
    /// </summary>
    [Category("Chart")]
    [Description("Gets or sets pan annotations list. This is a dependency property.")]
    public AnnotationSmithList Annotations
    {
      get
      {
        return (AnnotationSmithList)GetValue(AnnotationsProperty);
      }
      set
      {
        SetValue(AnnotationsProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets pan legend box.
    /// Shows description of series.
    /// This is a dependency property.
    /// </summary>
    [Category("Chart")]
    [Description("Gets or sets pan legend box. Shows description of series. This is a dependency property.")]
    public LegendBoxSmith LegendBox
    {
      get
      {
        return (LegendBoxSmith)GetValue(LegendBoxProperty);
      }
      set
      {
        SetValue(LegendBoxProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets zoom, pan and auto-fit options.
    /// This is a dependency property.
    /// </summary>
    [Category("Chart")]
    [Description("Gets or sets zoom, pan and auto-fit options. This is a dependency property.")]
    public new ZoomPanOptionsSmith ZoomPanOptions
    {
      get
      {
        // Returns the field rather than GetValue, which SetZoomPanOptions keeps equal to the
        // property value.
        return m_zoomPanOptions;
      }
      set
      {
        SetValue(ZoomPanOptionsProperty, value);
      }
    }
    #endregion

    #region Freezable Custom Nodes Cloning Support
    protected override void ClonePrivates(Freezable sourceFreezable)
    {
      base.ClonePrivates(sourceFreezable);
    }
    #endregion
  }
}
