/*
 * Fits the view's axes to their data and releases the cached drawing resources held by series,
 * axes, annotations, legend boxes, cursors and rendering layers. ZoomToFit takes one of three
 * paths: a map fit, an independent fit of every axis when the aspect ratio is Off, or a fit of one
 * chosen X/Y axis pair whose ranges are then widened so the data ratio matches the plot area.
 * Freeing is driven by a level: ReleaseDrawData stores it in rblok, FreeDrawData reads it to
 * decide how deep rbjki and rblzd go, and then the rendering-engine layer handles are released.
 * Most free paths also set rbemg.rbjed and m_autoLabelLocator.m_bRecalculate so the next pass
 * rebuilds. Dispose releases the owned collections, and OnDeserialized recreates the working lists
 * and stack.
 */
namespace ElvaRo.WPF.Charting.Views.ViewXY {
  public partial class ViewXY : View2D {

    /// <summary>
    /// Does nothing when rbemg is null, because every later step uses it. Otherwise rbhth opens the
    /// work and every path after it, including the early return for bad aspect-ratio axis indexes,
    /// ends with rbhti(true).
    /// </summary>
    [System.ComponentModel.Description("View autoscale. Fits all axes so that all series data is shown.")]
    public void ZoomToFit() {
      if (this.rbemg == null) {
        return;
      }
      this.rbemg.rbhth();
      // Series draw data is freed without the freeAll step, so series are redrawn against the new
      // ranges.
      this.rbjki(false);
      this.rbluc = true;
      // A map with a type other than None takes priority over any aspect-ratio setting. The four
      // stored bounds are passed to Fit as minX, maxX, minY, maxY, which is not the order the
      // fields are read in.
      if (this.m_map != null && this.m_map.m_mapType != ElvaRo.WPF.Charting.Views.ViewXY.MapType.None) {
        double minX = this.m_map.rbosa;
        double minY = this.m_map.rbosb;
        double maxX = this.m_map.rbosc;
        double maxY = this.m_map.rbosd;
        this.m_map.rbosf = true;
        this.m_map.Fit(minX, maxX, minY, maxY);
      }
      else if (this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ElvaRo.WPF.Charting.Views.ViewXY.ViewAspectRatio.Off) {
        if (this.m_listXAxes != null) {
          ElvaRo.WPF.Charting.Axes.AxisXList.AxisXEnumerator axisXEnumerator = this.m_listXAxes.GetEnumerator();
          try {
            while (axisXEnumerator.MoveNext()) {
              ElvaRo.WPF.Charting.Axes.AxisX current = axisXEnumerator.Current;
              // An axis without rbiko gets rbrjb(this) before fitting. GetSeriesOfAxisX and
              // GetSeriesOfAxisY use the same pattern for series.
              if (current.rbiko == null) {
                current.rbrjb(this);
              }
              bool changed;
              current.Fit(out changed, false);
            }
          }
          finally {
            axisXEnumerator.Dispose();
          }
        }
        if (this.m_listYAxes != null) {
          ElvaRo.WPF.Charting.Axes.AxisYList.AxisYEnumerator axisYEnumerator = this.m_listYAxes.GetEnumerator();
          try {
            while (axisYEnumerator.MoveNext()) {
              ElvaRo.WPF.Charting.Axes.AxisY axisY = axisYEnumerator.Current;
              bool changed;
              bool ignoreZeros = this.m_zoomPanOptions.m_bIgnoreZerosInLogFit;
              if (axisY.rbiko == null) {
                axisY.rbrjb(this);
              }
              // Y axes get the pixel margin m_iViewFitYMarginPixels and the log-fit zero option
              // from the zoom options. The other arguments are fixed literals.
              axisY.rbqnx(true, (double) 0, this.m_zoomPanOptions.m_iViewFitYMarginPixels, out changed, false, ignoreZeros, false, (double) 0, (double) 0);
            }
          }
          finally {
            axisYEnumerator.Dispose();
          }
        }
      }
      else {
        ElvaRo.WPF.Charting.Views.ViewXY.AspectRatioOptions aspectRatio = this.m_zoomPanOptions.m_aspectRatio;
        // Either index out of range (negative, or at least the count, where a null list counts as
        // 0) closes the work with rbhti(true) and returns. No axis is changed and the auto-label
        // locator is not touched.
        if (aspectRatio.m_iXAxisIndex < 0 || (this.m_listXAxes != null ? this.m_listXAxes.Count : 0) <= aspectRatio.m_iXAxisIndex || (aspectRatio.m_iYAxisIndex < 0 || (this.m_listYAxes != null ? this.m_listYAxes.Count : 0) <= aspectRatio.m_iYAxisIndex)) {
          this.rbemg.rbhti(true);
          return;
        }
        // Both lists are non-null here, because a null list has count 0 and would have failed the
        // range check above.
        ElvaRo.WPF.Charting.Axes.AxisX axisX = this.m_listXAxes != null ? this.m_listXAxes[aspectRatio.m_iXAxisIndex] : (ElvaRo.WPF.Charting.Axes.AxisX) null;
        ElvaRo.WPF.Charting.Axes.AxisY axisY = this.m_listYAxes != null ? this.m_listYAxes[aspectRatio.m_iYAxisIndex] : (ElvaRo.WPF.Charting.Axes.AxisY) null;
        bool changed;
        bool ignoreZeros = this.m_zoomPanOptions.m_bIgnoreZerosInLogFit;
        // Both axes are fitted to their data first. The code below only widens those fitted
        // ranges.
        axisX.Fit(out changed, true);
        axisY.rbqnx(true, (double) 0, this.m_zoomPanOptions.m_iViewFitYMarginPixels, out changed, true, ignoreZeros, false, (double) 0, (double) 0);
        double yCenter = (axisY.m_dMaximum + axisY.m_dMinimum) / (double) 2;
        // Width over height of the plot area in pixels. For example, rbixd 800 with left and right
        // margins of 50 and 50 gives 700, and rbixc 400 with top and bottom margins of 25 and 75
        // gives 300, so aspect is about 2.33.
        double aspect = (double) (this.rbemg.rbixd - this.m_iMarginLeft - this.m_iMarginRight) / (double) (this.rbemg.rbixc - this.m_iMarginTop - this.m_iMarginBottom);
        ElvaRo.WPF.Charting.Views.ViewXY.ViewAspectRatio ratioMode = aspectRatio.m_aspectRatio;
        // Manual scales the pixel ratio by the user's width/height factor. AutoLatitude replaces
        // it with Map.rbotw of the ratio and the Y center. Any other non-Off mode keeps the plain
        // pixel ratio.
        if (ratioMode == ElvaRo.WPF.Charting.Views.ViewXY.ViewAspectRatio.Manual) {
          aspect = aspectRatio.m_dManualAspectRatioWH * aspect;
        }
        else if (ratioMode == ElvaRo.WPF.Charting.Views.ViewXY.ViewAspectRatio.AutoLatitude) {
          aspect = ElvaRo.WPF.Charting.Maps.Map.rbotw(aspect, yCenter);
        }
        double xRange = axisX.m_dMaximum - axisX.m_dMinimum;
        double yRange = axisY.m_dMaximum - axisY.m_dMinimum;
        double xCenter = (axisX.m_dMaximum + axisX.m_dMinimum) / (double) 2;
        double newXRange = xRange;
        double newYRange = yRange;
        // The new ranges always keep newX/newY equal to aspect. For example, aspect 0.5 with
        // xRange 10 and yRange 4 gives newYRange 20 while X stays at 10.
        if (aspect < (double) 1) {
          newYRange = xRange / aspect;
        }
        else {
          newXRange = yRange * aspect;
        }
        // These two clamps stop either range from shrinking below its fitted size, so all data
        // stays visible. For example, aspect 2 with xRange 30 and yRange 10 first gives newXRange
        // 20, which is below 30, so X becomes 30 and Y becomes 15.
        if (newYRange < yRange) {
          newYRange = yRange;
          newXRange = newYRange * aspect;
        }
        if (newXRange < xRange) {
          newXRange = xRange;
          newYRange = newXRange / aspect;
        }
        // Both axes stay centered on their fitted centers. Minimum is written straight to the
        // field and Maximum through the property, so whatever the Maximum setter does runs once
        // with both ends already updated.
        axisX.m_dMinimum = xCenter - newXRange / (double) 2;
        axisX.Maximum = xCenter + newXRange / (double) 2;
        axisY.m_dMinimum = yCenter - newYRange / (double) 2;
        axisY.Maximum = yCenter + newYRange / (double) 2;
      }
      // Label placement is refreshed after the ranges change and before the closing rbhti(true).
      if (this.m_autoLabelLocator != null) {
        this.m_autoLabelLocator.rblpy();
      }
      this.rbemg.rbhti(true);
    }

    /// <summary>
    /// The result depends on m_axisLayout. With no layout or with Layered, it is the view's own
    /// Y-axis list, not a copy. With Stacked, it is a new list holding only the axis at position
    /// segmentIndex, or an empty list if out of range. With Segmented, it holds the axes whose
    /// m_iSegmentIndex equals segmentIndex. Any other layout gives null. For example, Stacked with
    /// three axes and segmentIndex 1 gives the second axis, and segmentIndex 3 gives an empty list.
    /// </summary>
    public System.Collections.Generic.IList<ElvaRo.WPF.Charting.Axes.AxisY> GetYAxesInSegment(int segmentIndex) {
      if (this.m_axisLayout == null) {
        return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.Axes.AxisY>) this.m_listYAxes;
      }
      if (this.m_axisLayout.m_YAxesLayout == ElvaRo.WPF.Charting.Views.ViewXY.YAxesLayout.Layered) {
        return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.Axes.AxisY>) this.m_listYAxes;
      }
      if (this.m_axisLayout.m_YAxesLayout == ElvaRo.WPF.Charting.Views.ViewXY.YAxesLayout.Stacked) {
        System.Collections.Generic.List<ElvaRo.WPF.Charting.Axes.AxisY> list = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Axes.AxisY>();
        if (segmentIndex >= 0 && segmentIndex < (this.m_listYAxes != null ? this.m_listYAxes.Count : 0)) {
          list.Add(this.m_listYAxes[segmentIndex]);
        }
        return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.Axes.AxisY>) list;
      }
      if (this.m_axisLayout.m_YAxesLayout != ElvaRo.WPF.Charting.Views.ViewXY.YAxesLayout.Segmented) {
        return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.Axes.AxisY>) null;
      }
      System.Collections.Generic.List<ElvaRo.WPF.Charting.Axes.AxisY> axisYList = new System.Collections.Generic.List<ElvaRo.WPF.Charting.Axes.AxisY>();
      if (this.m_listYAxes != null) {
        ElvaRo.WPF.Charting.Axes.AxisYList.AxisYEnumerator axisYEnumerator = this.m_listYAxes.GetEnumerator();
        try {
          while (axisYEnumerator.MoveNext()) {
            ElvaRo.WPF.Charting.Axes.AxisY current = axisYEnumerator.Current;
            // A negative index matches nothing, so a Segmented layout returns an empty list for
            // it.
            if (segmentIndex >= 0 && current.m_iSegmentIndex == segmentIndex) {
              axisYList.Add(current);
            }
          }
        }
        finally {
          axisYEnumerator.Dispose();
        }
      }
      return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.Axes.AxisY>) axisYList;
    }

    /// <summary>
    /// Only X axes carry triggering data. Each axis that has it passes rblgw and rblgv to
    /// tawbn.rbgkz and then drops both references, so a second call finds nothing to hand over
    /// again.
    /// </summary>
    internal void FreeTriggeringDrawData() {
      if (this.m_listXAxes != null) {
        ElvaRo.WPF.Charting.Axes.AxisXList.AxisXEnumerator axisXEnumerator = this.m_listXAxes.GetEnumerator();
        try {
          while (axisXEnumerator.MoveNext()) {
            ElvaRo.WPF.Charting.Axes.AxisX current = axisXEnumerator.Current;
            if (current.m_triggering != null) {
              tawbn.rbgkz(current.m_triggering.rblgw);
              tawbn.rbgkz(current.m_triggering.rblgv);
              current.m_triggering.rblgw = (tawbn) null;
              current.m_triggering.rblgv = (tawbn) null;
            }
          }
        }
        finally {
          axisXEnumerator.Dispose();
        }
      }
    }

    /// <summary>
    /// Returns the live list, not a copy. Changes made through it affect what ReleaseDrawData and
    /// Dispose iterate.
    /// </summary>
    public System.Collections.Generic.List<PersistentSeriesRenderingLayerBase> GetPersistentSeriesRenderingLayers() {
      return this.rblur;
    }

    /// <summary>
    /// After the base work, every series from GetAll2DSeries gets rbobv.
    /// </summary>
    internal override void rbrjr() {
      base.rbrjr();
      System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> all2DSeries = this.GetAll2DSeries();
      for (int index = 0; index < all2DSeries.Count; ++index) {
        all2DSeries[index].rbobv();
      }
    }

    /// <summary>
    /// Only AxisY and AxisX instances are freed. Any other AxisBase, or null, falls through both
    /// type tests and is ignored.
    /// </summary>
    internal void FreeAxisDrawData(ElvaRo.WPF.Charting.Axes.AxisBase axis) {
      if (axis is ElvaRo.WPF.Charting.Axes.AxisY) {
        axis.FreeDrawData();
      }
      else {
        if (!(axis is ElvaRo.WPF.Charting.Axes.AxisX)) {
          return;
        }
        axis.FreeDrawData();
      }
    }

    /// <summary>
    /// Y-axis draw data is kept while rbluv is set, but X-axis draw data is always freed. rbjed is
    /// set only when tawak.rbhtb accepts rbemg, the same guard the per-axis series free methods
    /// use.
    /// </summary>
    internal override void rbjkh() {
      if (!this.rbluv && this.m_listYAxes != null) {
        ElvaRo.WPF.Charting.Axes.AxisYList.AxisYEnumerator axisYEnumerator = this.m_listYAxes.GetEnumerator();
        try {
          while (axisYEnumerator.MoveNext())
            axisYEnumerator.Current.FreeDrawData();
        }
        finally {
          axisYEnumerator.Dispose();
        }
      }
      if (this.m_listXAxes != null) {
        ElvaRo.WPF.Charting.Axes.AxisXList.AxisXEnumerator axisXEnumerator = this.m_listXAxes.GetEnumerator();
        try {
          while (axisXEnumerator.MoveNext())
            axisXEnumerator.Current.FreeDrawData();
        }
        finally {
          axisXEnumerator.Dispose();
        }
      }
      if (!tawak.rbhtb(this.rbemg, false))
        return;
      this.rbemg.rbjed = true;
    }

    /// <summary>
    /// The level must be stored before FreeDrawData runs, because FreeDrawData and the helpers it
    /// calls read rblok instead of taking a parameter.
    /// </summary>
    internal void ReleaseDrawData(tawax freeLevel) {
      this.rblok = freeLevel;
      this.FreeDrawData();
      // Layer handles are released only through a RenderingEngineBase renderer and only when the
      // layer list exists. Otherwise only the draw-data free above happens.
      if (this.rbemg == null || !(this.rbemg.m_rd is ElvaRo.RenderingEngine.RenderingEngineBase) || this.rblur == null)
        return;
      ElvaRo.RenderingEngine.RenderingEngineBase renderingEngineBase = this.rbemg.m_rd as ElvaRo.RenderingEngine.RenderingEngineBase;
      System.Collections.Generic.List<PersistentSeriesRenderingLayerBase>.Enumerator enumerator = this.rblur.GetEnumerator();
      try {
        while (enumerator.MoveNext()) {
          PersistentSeriesRenderingLayerBase current = enumerator.Current;
          // A handle of -1 marks one as already released, so repeated calls do not release it
          // twice. rbeqa is freed at any level, while rbfbk is freed only at tawax.rbhwk.
          if (current.rbeqa >= 0) {
            renderingEngineBase.rbhtj(current.rbeqa);
            current.rbeqa = -1;
          }
          if (freeLevel == tawax.rbhwk && current.rbfbk >= 0) {
            renderingEngineBase.rbhtj(current.rbfbk);
            current.rbfbk = -1;
          }
        }
      }
      finally {
        enumerator.Dispose();
      }
    }

    /// <summary>
    /// The depth comes from rblok, the level from the last ReleaseDrawData, or its current value
    /// when called directly. At tawax.rbhwk, rbjki also releases the four tawbn fields and rblzd is
    /// called with true.
    /// </summary>
    internal override void FreeDrawData() {
      this.FreeBarSeriesDrawData();
      this.rbjki(this.rblok == tawax.rbhwk);
      this.FreeAnnotationsDrawData(this.rblok);
      if (this.m_listLegendBoxes != null) {
        LegendBoxXYList.LegendBoxXYEnumerator listLegendBoxesEnumerator = this.m_listLegendBoxes.GetEnumerator();
        try {
          while (listLegendBoxesEnumerator.MoveNext()) {
            LegendBoxXY current = listLegendBoxesEnumerator.Current;
            if (current != null)
              current.FreeDrawData();
          }
        }
        finally {
          listLegendBoxesEnumerator.Dispose();
        }
      }
      if (this.m_zoomPanOptions != null)
        this.m_zoomPanOptions.rbivg();
      if (this.m_listCursors != null) {
        LineSeriesCursorList.LineSeriesCursorEnumerator cursorsEnumerator = this.m_listCursors.GetEnumerator();
        try {
          while (cursorsEnumerator.MoveNext()) {
            LineSeriesCursor current = cursorsEnumerator.Current;
            // Each cursor's rbfid is disposed and nulled, so it is created again on the next draw.
            if (current.rbfid != null) {
              current.rbfid.Dispose();
              current.rbfid = (tavxd) null;
            }
          }
        }
        finally {
          cursorsEnumerator.Dispose();
        }
      }
      if (this.m_dataCursor != null)
        this.m_dataCursor.FreeDrawData(this.rblok);
      this.rblzd(this.rblok == tawax.rbhwk);
      base.FreeDrawData();
    }

    /// <summary>
    /// The fills of the zoom-out and zoom rectangles are reset with rbivg before the base class
    /// frees its own zoom data.
    /// </summary>
    protected override void FreeZoomDrawData() {
      if (this.m_zoomPanOptions != null) {
        if (this.m_zoomPanOptions.ZoomOutRectFill != null)
          this.m_zoomPanOptions.ZoomOutRectFill.rbivg();
        if (this.m_zoomPanOptions.ZoomRectFill != null)
          this.m_zoomPanOptions.ZoomRectFill.rbivg();
      }
      base.FreeZoomDrawData();
    }

    /// <summary>
    /// Bar series draw data is freed only partially (false), and the label locator is told to
    /// recalculate because bar geometry feeds label placement.
    /// </summary>
    internal void FreeBarSeriesDrawData() {
      if (this.m_listBarSeries != null) {
        ElvaRo.WPF.Charting.SeriesXY.BarSeriesList.BarSeriesEnumerator barSeriesEnumerator = this.m_listBarSeries.GetEnumerator();
        try {
          while (barSeriesEnumerator.MoveNext()) {
            ElvaRo.WPF.Charting.SeriesXY.BarSeries current = barSeriesEnumerator.Current;
            current.FreeDrawData(false);
          }
        }
        finally {
          barSeriesEnumerator.Dispose();
        }
      }
      if (this.m_autoLabelLocator == null)
        return;
      this.m_autoLabelLocator.m_bRecalculate = true;
    }

    /// <summary>
    /// With freeAll false, only per-series, label, marker and list-held resources are released.
    /// With freeAll true, the four tawbn fields are also reset at the end.
    /// </summary>
    internal override void rbjki(bool freeAll = false) {
      System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> all2DSeries = this.GetAll2DSeries();
      for (int index = 0; index < all2DSeries.Count; ++index) {
        if (all2DSeries[index] != null)
          all2DSeries[index].FreeDrawData(freeAll);
      }
      if (this.m_autoLabelLocator != null && this.m_autoLabelLocator.rblpv != null)
        this.m_autoLabelLocator.rblpz();
      // Items are disposed before the lists are cleared, so none are dropped undisposed. The lists
      // themselves are kept for reuse, unlike in Dispose.
      if (this.rbluh != null) {
        System.Collections.Generic.List<tavxd>.Enumerator enumerator = this.rbluh.GetEnumerator();
        try {
          while (enumerator.MoveNext())
            enumerator.Current.Dispose();
        }
        finally {
          enumerator.Dispose();
        }
      }
      if (this.rblug != null) {
        System.Collections.Generic.List<tavxd>.Enumerator enumerator = this.rblug.GetEnumerator();
        try {
          while (enumerator.MoveNext())
            enumerator.Current.Dispose();
        }
        finally {
          enumerator.Dispose();
        }
      }
      if (this.rbluh != null)
        this.rbluh.Clear();
      if (this.rblug != null)
        this.rblug.Clear();
      if (this.rbemg != null)
        this.rbemg.rbjed = true;
      if (this.m_autoLabelLocator != null)
        this.m_autoLabelLocator.m_bRecalculate = true;
      if (this.m_listChartEventMarkers != null) {
        ElvaRo.WPF.Charting.EventMarkers.ChartEventMarkerList.ChartEventMarkerEnumerator enumerator = this.m_listChartEventMarkers.GetEnumerator();
        try {
          while (enumerator.MoveNext())
            enumerator.Current.FreeDrawData(false);
        }
        finally {
          enumerator.Dispose();
        }
      }
      if (!freeAll)
        return;
      // Passed by ref so rbiae can assign the fields themselves, not just act on the objects.
      tawbn.rbiae(ref this.rblty);
      tawbn.rbiae(ref this.rbltz);
      tawbn.rbiae(ref this.rblua);
      tawbn.rbiae(ref this.rblub);
    }

    /// <summary>
    /// Passes the level on unchanged, so each annotation decides how much to free. A null list
    /// means nothing to free.
    /// </summary>
    internal void FreeAnnotationsDrawData(tawax freeLevel) {
      if (this.m_listAnnotations == null)
        return;
      ElvaRo.WPF.Charting.Annotations.AnnotationXYList.AnnotationXYEnumerator annotationsEnumerator = this.m_listAnnotations.GetEnumerator();
      try {
        while (annotationsEnumerator.MoveNext())
          annotationsEnumerator.Current.FreeDrawData(freeLevel);
      }
      finally {
        annotationsEnumerator.Dispose();
      }
    }

    /// <summary>
    /// Frees only the series bound to this Y axis, not the whole view. It then flags a rebuild and
    /// a label recalculation.
    /// </summary>
    private void FreeSeriesDrawDataOfAxisY(ElvaRo.WPF.Charting.Axes.AxisY axisY) {
      System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesOfAxisY = this.GetSeriesOfAxisY(axisY);
      for (int index = 0; index < seriesOfAxisY.Count; ++index)
        seriesOfAxisY[index].FreeDrawData(false);
      if (tawak.rbhtb(this.rbemg, false))
        this.rbemg.rbjed = true;
      if (this.m_autoLabelLocator == null)
        return;
      this.m_autoLabelLocator.m_bRecalculate = true;
    }

    private void FreeSeriesDrawDataOfAxisX(ElvaRo.WPF.Charting.Axes.AxisX axisX, bool skipRealtimeShiftable) {
      System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesOfAxisX = this.GetSeriesOfAxisX(axisX);
      for (int index = 0; index < seriesOfAxisX.Count; ++index) {
        // The non-short-circuit & skips a series only when it is IRealtimeShiftable and
        // skipRealtimeShiftable is true. For example, a shiftable series with the flag false is
        // still freed.
        if (!(seriesOfAxisX[index] is ElvaRo.WPF.Charting.SeriesXY.IRealtimeShiftable & skipRealtimeShiftable))
          seriesOfAxisX[index].FreeDrawData(false);
      }
      if (tawak.rbhtb(this.rbemg, false))
        this.rbemg.rbjed = true;
      if (this.m_autoLabelLocator == null)
        return;
      this.m_autoLabelLocator.m_bRecalculate = true;
    }

    /// <summary>
    /// Any aspect mode other than Off forces HorizontalAndVertical, so a rectangle zoom changes
    /// both axes together instead of only one of the paired axes.
    /// </summary>
    protected ElvaRo.WPF.Charting.Views.ViewXY.RectangleZoomMode GetValidZoomDirection() {
      ElvaRo.WPF.Charting.Views.ViewXY.RectangleZoomMode rectangleZoomMode = this.m_zoomPanOptions.m_rectangleZoomMode;
      if (this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ElvaRo.WPF.Charting.Views.ViewXY.ViewAspectRatio.Off && rectangleZoomMode != ElvaRo.WPF.Charting.Views.ViewXY.RectangleZoomMode.HorizontalAndVertical)
        rectangleZoomMode = ElvaRo.WPF.Charting.Views.ViewXY.RectangleZoomMode.HorizontalAndVertical;
      return rectangleZoomMode;
    }

    [System.ComponentModel.Description("Get list of series having the given Y-axis assigned.")]
    public System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> GetSeriesOfAxisY(ElvaRo.WPF.Charting.Axes.AxisY axisY) {
      // The capacity hint is rbltm + 4. Series with no rbkqf get rbrjb(this) first, so this query
      // can assign axes as a side effect. Matching is by reference.
      System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesBaseXYList = new System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>(this.rbltm + 4);
      System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> all2DSeries = this.GetAll2DSeries();
      for (int index = 0; index < all2DSeries.Count; ++index) {
        ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY seriesBaseXy = all2DSeries[index];
        if (seriesBaseXy != null) {
          if (seriesBaseXy.rbkqf == null)
            seriesBaseXy.rbrjb(this);
          if (seriesBaseXy.rbkqf == axisY)
            seriesBaseXYList.Add(seriesBaseXy);
        }
      }
      return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>) seriesBaseXYList;
    }

    /// <summary>
    /// Same as GetSeriesOfAxisY but keyed on rbkqe, with no capacity hint. A series with no rbkqe
    /// is bound with rbrjb(this) before the comparison.
    /// </summary>
    [System.ComponentModel.Description("Get list of series having the given X-axis assigned.")]
    public System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> GetSeriesOfAxisX(ElvaRo.WPF.Charting.Axes.AxisX axisX) {
      System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> seriesBaseXYList = new System.Collections.Generic.List<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>();
      System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY> all2DSeries = this.GetAll2DSeries();
      for (int index = 0; index < all2DSeries.Count; ++index) {
        ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY seriesBaseXy = all2DSeries[index];
        if (seriesBaseXy != null) {
          if (seriesBaseXy.rbkqe == null)
            seriesBaseXy.rbrjb(this);
          if (seriesBaseXy.rbkqe == axisX)
            seriesBaseXYList.Add(seriesBaseXy);
        }
      }
      return (System.Collections.Generic.IList<ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY>) seriesBaseXYList;
    }

    /// <summary>
    /// rblus is cleared and rblzd runs whatever disposing is. Owned series, axes, annotations and
    /// other objects are disposed only when disposing is true. The field-nulling after the if block
    /// always runs, and base.Dispose comes last.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (this.rblus != null)
        this.rblus.Clear();
      if (disposing) {
        this.rblum = (GraphSegmentInfo) null;
        if (this.m_listBands != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.Band>(this.m_listBands);
        if (this.m_listAreaSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.AreaSeries>(this.m_listAreaSeries);
        if (this.m_listBarSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.BarSeries>(this.m_listBarSeries);
        if (this.m_listConstantLineSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.ConstantLine>(this.m_listConstantLineSeries);
        if (this.m_listFreeformPointLineSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries>(this.m_listFreeformPointLineSeries);
        if (this.m_listHighLowSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.HighLowSeries>(this.m_listHighLowSeries);
        if (this.m_listIntensityGridSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.IntensityGridSeries>(this.m_listIntensityGridSeries);
        if (this.m_listIntensityMeshSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.IntensityMeshSeries>(this.m_listIntensityMeshSeries);
        if (this.m_listLineCollections != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.LineCollection>(this.m_listLineCollections);
        if (this.m_listPointLineSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.PointLineSeries>(this.m_listPointLineSeries);
        if (this.m_listPolygonSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.PolygonSeries>(this.m_listPolygonSeries);
        if (this.m_listSampleDataBlockSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries>(this.m_listSampleDataBlockSeries);
        if (this.m_listLiteLineSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries>(this.m_listLiteLineSeries);
        if (this.m_listLiteFreeformLineSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries>(this.m_listLiteFreeformLineSeries);
        if (this.m_listDigitalLineSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries>(this.m_listDigitalLineSeries);
        if (this.m_listSampleDataSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.SampleDataSeries>(this.m_listSampleDataSeries);
        if (this.m_listStockStickSeries != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.StockSeries>(this.m_listStockStickSeries);
        if (this.m_listImageLayers != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.ImageLayer>(this.m_listImageLayers);
        if (this.m_listXAxes != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.Axes.AxisX>(this.m_listXAxes);
        if (this.m_listYAxes != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.Axes.AxisY>(this.m_listYAxes);
        if (this.m_listAnnotations != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.Annotations.AnnotationXY>(this.m_listAnnotations);
        if (this.m_zoomPanOptions != null)
          this.m_zoomPanOptions.Dispose();
        // Map items are passed to m_map.rboup before the map itself is disposed below. Null inner
        // arrays are skipped, and rbluz is dropped only on this path.
        if (this.m_map != null && this.rbluz != null) {
          for (int index1 = 0; index1 < this.rbluz.Length; ++index1) {
            ElvaRo.WPF.Charting.Maps.MapItem[] mapItemArray = this.rbluz[index1];
            if (mapItemArray != null) {
              for (int index2 = 0; index2 < mapItemArray.Length; ++index2) {
                ElvaRo.WPF.Charting.Maps.MapItem mapItem = mapItemArray[index2];
                this.m_map.rboup(mapItem);
              }
            }
          }
          this.rbluz = (ElvaRo.WPF.Charting.Maps.MapItem[][]) null;
        }
        if (this.m_map != null)
          this.m_map.Dispose();
        if (this.rblur != null)
          tawak.rbhsp<PersistentSeriesRenderingLayerBase>(this.rblur);
        ExtensionsClass.DisposeAllAndClear<LegendBoxXY>(this.m_listLegendBoxes);
        if (this.m_autoLabelLocator != null)
          this.m_autoLabelLocator.Dispose();
        if (this.m_axisLayout != null)
          this.m_axisLayout.Dispose();
        if (this.m_barViewOptions != null)
          this.m_barViewOptions.Dispose();
        if (this.rblui != null)
          ExtensionsClass.DisposeAllAndClear<tavxd>(this.rblui);
        if (this.m_listChartEventMarkers != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.EventMarkers.ChartEventMarker>(this.m_listChartEventMarkers);
        if (this.m_listCursors != null)
          ExtensionsClass.DisposeAllAndClear<LineSeriesCursor>(this.m_listCursors);
        if (this.rbluh != null)
          ExtensionsClass.DisposeAllAndClear<tavxd>(this.rbluh);
        if (this.rblug != null)
          ExtensionsClass.DisposeAllAndClear<tavxd>(this.rblug);
        if (this.rbluf != null)
          ExtensionsClass.DisposeAllAndClear<tavxd>(this.rbluf);
        if (this.rblop != null)
          ExtensionsClass.DisposeAllAndClear<tavxd>(this.rblop);
        if (this.rblty != null)
          this.rblty.Dispose();
        if (this.rbltz != null)
          this.rbltz.Dispose();
        if (this.rblua != null)
          this.rblua.Dispose();
        if (this.rblub != null)
          this.rblub.Dispose();
        if (this.m_dataCursor != null)
          this.m_dataCursor.Dispose();
        if (this.m_listImageLayers != null)
          ExtensionsClass.DisposeAllAndClear<ElvaRo.WPF.Charting.SeriesXY.ImageLayer>(this.m_listImageLayers);
      }
      // Runs for both the managed and finalizer paths, with the flag passed through.
      this.rblzd(disposing);
      this.rblui = (System.Collections.Generic.List<tavxd>) null;
      this.rbluh = (System.Collections.Generic.List<tavxd>) null;
      this.rblug = (System.Collections.Generic.List<tavxd>) null;
      this.rbluf = (System.Collections.Generic.List<tavxd>) null;
      this.m_autoLabelLocator = (AutoLabelLocator) null;
      this.m_axisLayout = (AxisLayout) null;
      this.m_barViewOptions = (BarViewOptions) null;
      this.rblto = (ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY) null;
      this.rbltu = (ElvaRo.WPF.Charting.Axes.AxisX) null;
      this.rbltt = (ElvaRo.WPF.Charting.Axes.AxisY) null;
      this.m_listLegendBoxes = (LegendBoxXYList) null;
      this.m_map = (ElvaRo.WPF.Charting.Maps.Map) null;
      this.m_zoomPanOptions = (ZoomPanOptions) null;
      this.rblue = (eljfk) null;
      this.rblop = (System.Collections.Generic.List<tavxd>) null;
      this.rblty = (tawbn) null;
      this.rbltz = (tawbn) null;
      this.rblua = (tawbn) null;
      this.rblub = (tawbn) null;
      this.m_dataCursor = (ElvaRo.WPF.Charting.DataCursor.DataCursorXY) null;
      this.m_listImageLayers = (ImageLayerList) null;
      base.Dispose(disposing);
    }

    /// <summary>
    /// Clears the list if it is not null. A null list is ignored.
    /// </summary>
    private static void ClearList(System.Collections.IList list) {
      if (list == null)
        return;
      list.Clear();
    }

    /// <summary>
    /// Runs after deserialization and recreates the working state. That is four tavxd lists with
    /// capacity 50, rblue, and a stack of RangeChangeInfo lists with capacity 10. Several of these
    /// are fields that Dispose sets to null. It also sets rbluk and rbluc, which ZoomToFit also
    /// sets.
    /// </summary>
    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(System.Runtime.Serialization.StreamingContext context) {
      this.rbluf = new System.Collections.Generic.List<tavxd>(50);
      this.rblug = new System.Collections.Generic.List<tavxd>(50);
      this.rbluh = new System.Collections.Generic.List<tavxd>(50);
      this.rblui = new System.Collections.Generic.List<tavxd>(50);
      this.rbluk = true;
      this.rblue = new eljfk();
      this.rblun = new System.Collections.Generic.Stack<System.Collections.Generic.List<RangeChangeInfo>>(10);
      this.rbluc = true;
    }
  }
}
