/*
 * Renders the XY view one X axis at a time. RenderPage draws the grid, the annotations and every
 * series kind bound to one X axis and one visible range, in a fixed back-to-front order, then
 * writes back three saved fields. DrawBlockSeries and DrawDigitalLineSeries keep only the series
 * whose X axis is that axis, compared by reference. They prepare each series, optionally in
 * parallel, and then either draw each series at once or collect per-series state for one batched
 * call. PrepareSeriesForRendering's render flag chooses between the two. The clip rectangle on the
 * shared renderer is set before each stage and cleared at the end. The visible range index stored
 * on each axis carries state from DrawXAxisGridsInBatch and UpdateAxisSettingsAndActiveAxisRange
 * into the series drawers.
 */
namespace ElvaRo.WPF.Charting
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Threading.Tasks;
  using System.Windows;
  using System.Windows.Controls;

  using ElvaRo.RenderingDefinitions;
  using ElvaRo.WPF.Charting.Annotations;
  using ElvaRo.WPF.Charting.Axes;
  using ElvaRo.WPF.Charting.SeriesXY;
  using ElvaRo.WPF.Charting.Views.ViewXY;

  public sealed partial class LightningChart : ContentControl, IChartNode, IChartNodeInt, IWeakEventListener
  {	
    /// <summary>
    /// Draws one pass for a single X axis. dir picks the page 0 or page 1 range list and rangeIndex
    /// picks the visible range in it, while yMinView and yMaxView go to every drawer. Each stage
    /// paints over the earlier ones, in this order: grid, behind annotations, behind series, bars,
    /// the main series, the OnFront constant lines, bands and polygons, event markers, front
    /// cursors and front annotations. Moving a call changes what ends up on top.
    /// </summary>
    private void RenderPage(int dir, int phase, bool renderExtras, bool axisAlreadyRendered, int xAxisIndex, double yMinView, double yMaxView, double viewValue, RectangleRD renderRect, AxisX xAxis, int rangeIndex)
    {
      // These three fields are saved here and written back on both exit paths. The view's left and
      // right margins are then set to the restored values.
      int savedOffset = this.rbixd;
      int savedMarginLeft = this.rbjex;
      int savedMarginRight = this.rbjez;
      // Worked out once and passed to the point line, polygon, line collection, bar and intensity
      // drawers.
      bool axisFlag = xAxis.HasScaleBreaksInRange(dir);
      // Also stores the active page settings and active range on the axis. DrawBlockSeries and
      // DrawDigitalLineSeries later read m_activeAxisRange, so this call must come before them.
      AxisRange rangeInfo = LightningChart.UpdateAxisSettingsAndActiveAxisRange(dir, xAxis, rangeIndex);
      // When the caller has already drawn this axis's grid, both the grid and the clip reset to
      // renderRect are skipped here.
      if (!axisAlreadyRendered)
      {
        this.DrawXGrid(xAxis, dir, phase, yMinView, yMaxView, xAxisIndex, rangeInfo);
        this.m_rd.SetClipRect(renderRect);
      }
      // First annotations pass, for annotations with both render-behind-axes and behind set. It
      // runs before the width check, so these annotations are drawn even when renderRect is too
      // narrow for series.
      this.DrawAnnotationsOnAxis(xAxis, yMinView, yMaxView, dir, phase, renderRect, true, true, rangeInfo);
      // A rectangle narrower than 1 leaves no room for series. Only the first annotations pass
      // runs, and the saved fields are written back the same way as at the normal end.
      if (renderRect.Width < 1f)
      {
        this.rbixd = savedOffset;
        this.rbjex = savedMarginLeft;
        this.rbjez = savedMarginRight;
        this.m_viewXY.m_iMarginLeft = this.rbjex;
        this.m_viewXY.m_iMarginRight = this.rbjez;
        return;
      }
      // Second behind pass, for annotations with behind set and render-behind-axes clear.
      this.DrawAnnotationsOnAxis(xAxis, yMinView, yMaxView, dir, phase, renderRect, false, true, rangeInfo);
      // Everything in this block needs _featureNumbers[8] to be positive. The same check guards
      // the intensity call and the main series block below.
      if (this._featureNumbers[8] > 0)
      {
        this.RenderPointLineSeries(xAxis, yMinView, yMaxView, dir, viewValue, phase, axisFlag);
        this.DrawHighLowAndAreaSeries(xAxis, yMinView, yMaxView, dir, viewValue, phase);
        // The clip is set to renderRect again before and after the cursors, so each later stage
        // starts from renderRect whatever the previous call left set.
        this.m_rd.SetClipRect(renderRect);
        // The first cursor pass uses true. The second pass, with false, comes near the end after
        // the event markers.
        this.DrawCursors(xAxis, yMinView, yMaxView, true, dir);
        this.m_rd.SetClipRect(renderRect);
        // The Behind-filtered polygons, bands and constant lines are drawn here, under the main
        // series. Their OnFront counterparts follow the front line collections further down.
        this.DrawPolygonSeries(xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind, yMinView, yMaxView, dir, renderRect, axisFlag);
        this.DrawBands(true, xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind, yMinView, yMaxView, dir, renderRect, rangeIndex);
        this.DrawConstantLines(xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind, dir, renderRect);
        this.DrawLineCollections(xAxis, yMinView, yMaxView, dir, renderRect, true, axisFlag);
        // Bars are skipped when dir is 1 or phase is 2. The same condition controls the clip reset
        // after the extras and the intensity GPU reset below.
        if (dir != 1 && phase != 2)
        {
          this.RenderBarSeries(xAxis, renderRect, axisFlag, rangeInfo);
        }
      }
      this.m_rd.SetClipRect(renderRect);
      // The intensity series (needing _featureNumbers[8]) and the map pass (needing
      // _featureNumbers[9]) are drawn only when the caller asks for extras.
      if (renderExtras)
      {
        if (this._featureNumbers[8] > 0)
        {
          this.DrawIntensitySeriesOfAxisX(xAxis, yMinView, yMaxView, dir, viewValue, phase, axisFlag, false);
        }
        if (this._featureNumbers[9] > 0)
        {
          this.DrawMapXAxisBeforeLayers(xAxis);
        }
        // After the extras, the clip goes back to renderRect only when dir is not 1 and phase is
        // not 2.
        if (dir != 1 && phase != 2)
        {
          this.m_rd.SetClipRect(renderRect);
        }
      }
      // Stays empty unless a stock stick series exists while _featureNumbers[22] is not positive.
      // Any non-empty text is drawn as an overlay once all series are done.
      string message = "";
      if (this._featureNumbers[8] > 0)
      {
        if (dir != 1 && phase != 2)
        {
          this.ResetIntensitySizeInGPU(xAxis);
        }
        this.DrawHighLowSeriesOfAxis(xAxis, yMinView, yMaxView, dir, viewValue, phase);
        // Stock series are drawn in two passes, with true here and with false after the digital
        // line series. The blur pass, block series and digital line series come between the two.
        if (this.m_viewXY.m_listStockStickSeries.Count > 0)
        {
          if (this._featureNumbers[22] > 0)
          {
            this.DrawStockSeries(xAxis, yMinView, yMaxView, dir, viewValue, phase, true);
          }
          else
          {
            message = tawgm.rbqwg(75775);
          }
        }
        this.RenderPointLineSeriesWithBlur(xAxis, yMinView, yMaxView, dir, phase);
        // With z-ordering on, each block series list is sorted ascending by m_iZIndex, and orderby
        // is stable, so equal z-indexes keep their list order. Each list has its own DrawData
        // field, passed by ref so DrawBlockSeries can replace the cached geometry.
        if (this.m_viewXY.m_bApplyZIndex)
        {
          this.DrawBlockSeries((from x in this.m_viewXY.m_listSampleDataBlockSeries
                      orderby x.m_iZIndex
                      select x).ToList<SampleDataBlockSeries>().ConvertAll<BlockSeriesBase>((SampleDataBlockSeries x) => x), ref this.m_viewXY.m_ddMultiSeriesSampleDataBlockSeries, xAxis, yMinView, yMaxView, dir, phase);
          this.DrawBlockSeries((from x in this.m_viewXY.m_listLiteLineSeries
                      orderby x.m_iZIndex
                      select x).ToList<LiteLineSeries>().ConvertAll<BlockSeriesBase>((LiteLineSeries x) => x), ref this.m_viewXY.m_ddMultiSeriesLiteLineSeries, xAxis, yMinView, yMaxView, dir, phase);
          this.DrawBlockSeries((from x in this.m_viewXY.m_listLiteFreeformLineSeries
                      orderby x.m_iZIndex
                      select x).ToList<LiteFreeformLineSeries>().ConvertAll<BlockSeriesBase>((LiteFreeformLineSeries x) => x), ref this.m_viewXY.m_ddMultiSeriesFreeformLiteLineSeries, xAxis, yMinView, yMaxView, dir, phase);
        }
        else
        {
          // Without z-ordering the lists keep their stored order. ConvertAll only widens each
          // element to BlockSeriesBase for the shared drawer.
          this.DrawBlockSeries(this.m_viewXY.m_listSampleDataBlockSeries.ConvertAll<BlockSeriesBase>((SampleDataBlockSeries x) => x), ref this.m_viewXY.m_ddMultiSeriesSampleDataBlockSeries, xAxis, yMinView, yMaxView, dir, phase);
          this.DrawBlockSeries(this.m_viewXY.m_listLiteLineSeries.ConvertAll<BlockSeriesBase>((LiteLineSeries x) => x), ref this.m_viewXY.m_ddMultiSeriesLiteLineSeries, xAxis, yMinView, yMaxView, dir, phase);
          this.DrawBlockSeries(this.m_viewXY.m_listLiteFreeformLineSeries.ConvertAll<BlockSeriesBase>((LiteFreeformLineSeries x) => x), ref this.m_viewXY.m_ddMultiSeriesFreeformLiteLineSeries, xAxis, yMinView, yMaxView, dir, phase);
        }
        // Passing false draws on m_rd rather than the GDI renderer.
        this.DrawDigitalLineSeries(xAxis, yMinView, yMaxView, dir, phase, false);
        if (this.m_viewXY.m_listStockStickSeries.Count > 0)
        {
          if (this._featureNumbers[22] > 0)
          {
            this.DrawStockSeries(xAxis, yMinView, yMaxView, dir, viewValue, phase, false);
          }
          else
          {
            message = tawgm.rbqwg(75775);
          }
        }
        // Front line collections, then OnFront constant lines. They mirror the behind calls made
        // before the bars.
        this.DrawLineCollections(xAxis, yMinView, yMaxView, dir, renderRect, false, axisFlag);
        this.DrawConstantLines(xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront, dir, renderRect);
        // A band spanning renderRect's horizontal extent, from y 0 down to rbixc, used as the clip
        // for event markers and front cursors. For renderRect X 40, Width 600 and rbixc 300 it is
        // (40, 0, 600, 300).
        RectangleRD topRect = new RectangleRD(renderRect.X, 0f, renderRect.Width, (float)this.rbixc);
        this.m_rd.SetClipRect(renderRect);
        this.DrawBands(true, xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront, yMinView, yMaxView, dir, renderRect, rangeIndex);
        this.DrawPolygonSeries(xAxis, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront, yMinView, yMaxView, dir, renderRect, axisFlag);
        // Polygon series titles collected in m_listPolygonSeriesTitles are drawn one at a time,
        // still clipped to renderRect.
        foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem layer in this.m_viewXY.m_listPolygonSeriesTitles)
        {
          this.DrawPolygonSeriesTitle(renderRect, layer);
        }
        this.m_rd.SetClipRect(topRect);
        this.RenderChartEventMarkers(xAxis, yMinView, yMaxView, dir, rangeInfo);
        this.m_rd.SetClipRect(topRect);
        this.DrawCursors(xAxis, yMinView, yMaxView, false, dir);
        // Last annotations pass, for render-behind-axes set and behind clear, drawn over
        // everything else. Annotations with both flags clear match none of this method's three
        // passes.
        this.DrawAnnotationsOnAxis(xAxis, yMinView, yMaxView, dir, phase, renderRect, true, false, rangeInfo);
      }
      // The builder only carries the message through unchanged to DrawTextOverlay.
      if (message != "")
      {
        StringBuilder builder = new StringBuilder();
        builder.Append(message);
        this.DrawTextOverlay(builder.ToString());
      }
      // Clears the clip so m_rd is unclipped for whatever draws next.
      this.m_rd.SetClipRect(RectangleRD.Empty);
      this.rbixd = savedOffset;
      this.rbjex = savedMarginLeft;
      this.rbjez = savedMarginRight;
      this.m_viewXY.m_iMarginLeft = this.rbjex;
      this.m_viewXY.m_iMarginRight = this.rbjez;
    }

    /// <summary>
    /// Sets the axis to page 0 settings whatever dir is. It then picks the range from the page 0
    /// list when dir is 0 and from the page 1 list otherwise. A negative rangeIndex stores null as
    /// the active range and returns null.
    /// </summary>
    private static AxisRange UpdateAxisSettingsAndActiveAxisRange(int dir, AxisX xAxis, int rangeIndex)
    {
      AxisRange range = null;
      xAxis.m_activePageSettings = xAxis.m_segments.PageSettings0;
      if (0 <= rangeIndex)
      {
        if (dir == 0)
        {
          range = xAxis.m_segments.ListVisibleRangePage0[rangeIndex];
        }
        else
        {
          range = xAxis.m_segments.ListVisibleRangePage1[rangeIndex];
        }
      }
      xAxis.m_activeAxisRange = range;
      return range;
    }

    /// <summary>
    /// Draws every block series in seriesList that belongs to xAxis through the multi-series path.
    /// RefreshRenderingData fills per-series arrays, and these are uploaded once into geometry. In
    /// immediate mode each series is then drawn with its own clip and stencil. In deferred mode
    /// each series' clip data is stored in rbjft, and one RenderMultiSeriesDrawData call with index
    /// -1 at the end draws them.
    /// </summary>
    private void DrawBlockSeries(List<BlockSeriesBase> seriesList, ref global::ElvaRo.RenderingEngine.DrawData geometry, AxisX xAxis, double yMinView, double yMaxView, int dir, int phase)
    {
      #region ClosureFields
      // Copies of the parameters and of this, captured by the Parallel.For lambda.
      var aa_List = seriesList;
      var aa_EventData = xAxis;
      var aa_dYMinView = yMinView;
      var aa_dYMaxView = yMaxView;
      var aa_iDir = dir;
      var aa_iPhase = phase;
      var aa_This = this;
      #endregion ClosureFields
      // Returns early when no series in the list uses this axis. The check is by reference, so a
      // different axis with equal settings does not match.
      int seriesCount = 0;
      for (int i = 0; i < aa_List.Count; i++)
      {
        if (ReferenceEquals(aa_List[i].m_axisX, aa_EventData))
        {
          seriesCount++;
        }
      }
      if (seriesCount == 0)
      {
        return;
      }
      // From here, arrays are indexed by position in the whole list. With 5 series of which 2 use
      // this axis, seriesCount becomes 5, and the 3 other slots each get a 4-float placeholder
      // segment.
      seriesCount = aa_List.Count;
      bool render = false;
      long processedDataPointsCount;
      // A false return skips all drawing. render then decides the mode: true draws each series
      // right away, false records them for one batched call at the end.
      if (!m_viewXY.PrepareSeriesForRendering(aa_dYMinView, aa_dYMaxView, m_rd, aa_iDir, aa_iPhase, aa_List, out render,
        out processedDataPointsCount))
        return;

      // Starts from the active range's draw rectangle and narrows it to the primary range
      // rectangle for dir 0, or the secondary one otherwise.
      var yAxisRenderingInfo = aa_EventData.m_activeAxisRange.DrawRectangle;
      if (aa_iDir == 0)
      {
        yAxisRenderingInfo.Intersect(aa_EventData.m_rectPrimaryRange);
      }
      else
      {
        yAxisRenderingInfo.Intersect(aa_EventData.m_rectSecondaryRange);
      }

      // Layered is used when the view has no axis layout object.
      var yAxesLayout = YAxesLayout.Layered;
      if (m_viewXY.m_axisLayout != null)
      {
        yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
      }

      int graphWidth = this.GetGraphWidth();
      bool reversed = aa_EventData.m_bReversed;
      aa_This.m_rd.EnableAntiAlias(true);
      // rbjft is kept between calls and rebuilt only when its VbSpace first dimension differs from
      // seriesCount. Adding or removing a series therefore reallocates it.
      if (aa_This.rbjft == null || aa_This.rbjft.VbSpace.GetLength(0) != seriesCount)
      {
        aa_This.rbjft = new ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties(seriesCount);
      }
      aa_This.rbjft.Multithreading = m_viewXY.m_bUseMultithreadingForBlockSeries;
      ColorRD[] colors = new ColorRD[seriesCount];
      float[][] segments = new float[seriesCount][];
      double[][,] yCoords = new double[seriesCount][,];
      float[][][] gpuSegmentGroups = new float[seriesCount][][];
      float[][][,] gpuSegmentGroupsWithThresholds = new float[seriesCount][][,];
      double[][][,] xyMinMaxLines = new double[seriesCount][][,];
      // True when the average number of processed points per series is more than twice the graph
      // width, using integer division. Width 800 with 4 series and 8,000,000 points gives
      // 2,000,000 per series against 1600, so it is true.
      bool bApplyYDataStack = graphWidth * 2 < processedDataPointsCount / seriesCount;
      // Runs in parallel only when there is more than one series. Each iteration handles only its
      // own index i.
      if (m_viewXY.m_bUseMultithreadingForBlockSeries && 1 < seriesCount)
      {
        Parallel.For(0, seriesCount, global::ElvaRo.LCMultiThreading.Options,
          i =>
        {
          if (ReferenceEquals(aa_List[i].m_axisX, aa_EventData))
          {
            aa_List[i].RefreshRenderingData(aa_dYMinView, aa_dYMaxView, aa_iDir, aa_iPhase,
              ref colors, ref segments, ref yCoords,
              ref gpuSegmentGroups, ref gpuSegmentGroupsWithThresholds,
              ref xyMinMaxLines, graphWidth, reversed, aa_This.rbjft, false, i, bApplyYDataStack);
          }
          else
          {
            // Series on other axes still get a 4-element segment array, so their slot is not left
            // null when uploaded.
            segments[i] = new float[4];
          }
        }
          );
      }
      else
      {
        for (int i = 0; i < seriesCount; i++)
        {
          if (ReferenceEquals(aa_List[i].m_axisX, aa_EventData))
            aa_List[i].RefreshRenderingData(aa_dYMinView, aa_dYMaxView, aa_iDir, aa_iPhase,
              ref colors, ref segments, ref yCoords,
              ref gpuSegmentGroups, ref gpuSegmentGroupsWithThresholds,
              ref xyMinMaxLines, graphWidth, reversed, aa_This.rbjft, false, i, bApplyYDataStack);
          else
            segments[i] = new float[4];
        }
      }
      // The upload comes after the loop, and Parallel.For returns only once every iteration has
      // finished, so all slots are filled by then.
      m_rd.UpdateColorOffsetAndFactorConstantBuffers(colors, segments);
      m_rd.UpdateMultiSeriesDrawData(ref geometry, yCoords, gpuSegmentGroups,
        xyMinMaxLines, rbjft);
      for (int i = 0; i < seriesCount; i++)
      {
        BlockSeriesBase series = aa_List[i];
        bool isVisible = series.rbjxe(aa_dYMinView, aa_dYMaxView);
        // In deferred mode every slot starts with an empty clip rectangle. Only series that pass
        // the checks below get a real one.
        if (!render)
          aa_This.rbjft.ClipRects[i] = RectangleRD.Empty;
        // To be drawn, a series must be visible and assigned to X and Y axes. It also needs rbncy
        // of at least 2 or rbjxe true, non-null axes, and xAxis as its own X axis.
        if (series.m_bVisible)
          if (series.m_iAssignXAxisIndex >= 0)
            if (series.m_iAssignYAxisIndex >= 0)
              if (series.rbncy >= 2 || isVisible)
              {
                AxisY yAxis = series.m_axisY;
                if (yAxis != null)
                  if (series.m_axisX != null)
                    if (ReferenceEquals(series.m_axisX, aa_EventData))
                    {
                      aa_This.rbjft.SetupState[i] = isVisible;
                      AxisRange dataRange = aa_EventData.m_segments.ListVisibleRangePage0[aa_EventData.m_iVisibleRangeIndex0];
                      RectangleRD rangeDrawRect = dataRange.DrawRectangle;

                      int ci = aa_EventData.m_segments.ListVisibleRangePage0.Count;
                      if (0 <= aa_EventData.m_iVisibleRangeIndex0 && aa_EventData.m_iVisibleRangeIndex0 < ci)
                      {
                        rangeDrawRect.Intersect(yAxisRenderingInfo);
                      }

                      // The clip and draw steps need rbncy above 1. A series that passes the
                      // checks only through rbjxe still gets SetupState and, in immediate mode,
                      // its event markers.
                      if (1 < series.rbncy)
                      {
                        float rangeTop;
                        float rangeHeight;
                        yAxis.GetGraphSegmentTopAndHeight(out rangeTop, out rangeHeight);
                        var xRenderingRect = this.CreateClipRectForBlockSeries(aa_EventData, aa_iDir, yAxisRenderingInfo,
                          yAxesLayout, series, dataRange, ci, rangeTop, rangeHeight
                          );
                        // A clip with no width skips the rest of this series, including its event
                        // markers.
                        if (xRenderingRect.Width <= 0f)
                          continue;
                        aa_This.rbjft.ClipRects[i] = xRenderingRect;

                        #region CalculateStencilMask
                        if (render)
                        {
                          m_rd.SetClipRect(xRenderingRect);
                        }
                        #endregion CalculateStencilMask

                        #region CalculateClipAreaGeometry
                        global::ElvaRo.RenderingEngine.DrawData clipArea = null;
                        // With clip areas, immediate mode clears the stencil to rbjad, fills it
                        // from rbjem and removes the clip-area geometry from it, then disposes the
                        // geometry. Deferred mode hands the geometry to rbjft.ClipAreas.
                        if (series.m_aClipAreas != null)
                        {
                          clipArea = CreateClipAreaData(series, aa_dYMinView, aa_dYMaxView, rangeTop, rangeHeight);
                          if (render)
                          {
                            m_rd.ClearStencil(rbjad, 0);
                            m_rd.DrawDataAsStencil(rbjem);
                            m_rd.ClearDataFromStencil(clipArea);
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clipArea);
                          }
                        }
                        else
                        {
                          // Without clip areas the series' internal clip-area copy is cleared.
                          series.m_aClipAreasInternal = null;
                        }
                        #endregion CalculateClipAreaGeometry

                        #region RenderingOfSeries
                        // A highlighted series is drawn 2 wider, so a width of 1.5 becomes 3.5.
                        float lineWidth = (float)series.m_dLineWidth;
                        if (series.IsHighlighted())
                        {
                          lineWidth += 2f;
                        }
                        aa_This.rbjft.LineWidth[i] = lineWidth;
                        if (render)
                        {
                          // Draws only slot i of the uploaded geometry.
                          m_rd.RenderMultiSeriesDrawData(geometry, rbjft, i);
                        }
                        else
                        {
                          // Deferred mode records what the batch call needs for slot i. Fill and
                          // StencilClearColor are shared by all slots.
                          aa_This.rbjft.ClipRects[i] = xRenderingRect;
                          aa_This.rbjft.ClipAreas[i] = clipArea;
                          aa_This.rbjft.Fill = aa_This.rbjem;
                          aa_This.rbjft.StencilClearColor = aa_This.rbjad;
                        }
                        // In immediate mode the stencil is turned off after each series that used
                        // one.
                        if (render && series.m_aClipAreas != null)
                        {
                          m_rd.DisableStencil();
                        }
                        #endregion RenderingOfSeries
                      }

                      #region AxisHighlighting
                      if (render)
                      {
                        RenderSeriesEventMarkers(aa_dYMinView, aa_dYMaxView, series, aa_iDir, aa_iPhase);
                      }
                      #endregion AxisHighlighting
                    }
              }
      }

      // Deferred mode makes the single batch call with index -1, using the clip rectangles and
      // clip areas recorded above.
      if (!render)
      {
        m_rd.RenderMultiSeriesDrawData(geometry, rbjft, -1);
      }
      // Restores renderer state: clip cleared, antialiasing off, culling back to
      // counter-clockwise.
      m_rd.SetClipRect(RectangleRD.Empty);
      m_rd.EnableAntiAlias(false);
      m_rd.SetRenderState<Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
    }
    
    /// <summary>
    /// Narrows clipRect for one series. If the series limits Y to its segment and the layout is
    /// Stacked or Segmented, the rectangle becomes the band from segmentTop to segmentTop plus
    /// segmentHeight, intersected with clipRect. Top 100 and height 50 give rows 100 to 150. The
    /// band spans the graph rectangle's width, or the range's width when the border renders behind
    /// series. Layered layouts keep clipRect's vertical extent.
    /// </summary>
    private RectangleRD CreateClipRectForBlockSeries(AxisX xAxis, int dir, RectangleRD clipRect, YAxesLayout yAxesLayout, BlockSeriesBase series, AxisRange axisRange, int visibleRangeCount, float segmentTop, float segmentHeight)
    {
      var xRenderingRect = clipRect;
      if (series.m_eLimitYToSegment == LimitYToSegment.Clip || series.m_bLimitYToStackSegment)
      {
        if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
        {
          RectangleRD segmentRect;
          if (!m_viewXY.Border.m_RenderBehindSeries)
            segmentRect = new RectangleRD(m_viewXY.rblup.Left, segmentTop, m_viewXY.rblup.Width, segmentHeight);
          else
            segmentRect = new RectangleRD(axisRange.DrawRectangle.X, segmentTop, axisRange.DrawRectangle.Width, segmentHeight);
          segmentRect.Intersect(clipRect);
          xRenderingRect = segmentRect;
        }
      }
      // Only dir 0 with a visible range index inside the list is further cut to the range's draw
      // rectangle. Otherwise the rectangle from above is returned unchanged.
      if (dir == 0)
      {
        if (0 <= xAxis.m_iVisibleRangeIndex0)
        {
          if (xAxis.m_iVisibleRangeIndex0 < visibleRangeCount)
          {
            RectangleRD rangeRect = axisRange.DrawRectangle;
            rangeRect.Intersect(xRenderingRect);
            xRenderingRect = rangeRect;
          }
        }
      }

      return xRenderingRect;
    }
    
    /// <summary>
    /// Draws the digital line series of xAxis on m_rd, or on m_rdGDI when isSelection is set. Each
    /// series is prepared with rbnsq, and its bin points, parameters, rect types and color go to
    /// RenderRectangles. In immediate mode that happens once per series, with the lists holding
    /// only that series. In deferred mode it happens once at the end, with every collected series.
    /// </summary>
    private void DrawDigitalLineSeries(AxisX xAxis, double yMinView, double yMaxView, int dir, int phase, bool isSelection = false)
    {
      if (m_viewXY.m_listDigitalLineSeries == null)
        return;
      int seriesCount = 0;
      for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++)
      {
        if (ReferenceEquals(m_viewXY.m_listDigitalLineSeries[i].m_axisX, xAxis))
        {
          seriesCount++;
        }
      }
      if (seriesCount == 0)
      {
        return;
      }
      bool render = false;
      long processedDataPointsCount;
      // For selection the GDI renderer is passed to preparation. render has the same immediate or
      // deferred meaning as in DrawBlockSeries.
      if (!m_viewXY.PrepareSeriesForRendering(yMinView, yMaxView, isSelection ? m_rdGDI : m_rd, dir, phase, m_viewXY.m_listDigitalLineSeries.ConvertAll<BlockSeriesBase>((DigitalLineSeries x) => x), out render,
          out processedDataPointsCount))
        return;

      var yAxisRenderingInfo = xAxis.m_activeAxisRange.DrawRectangle;
      if (dir == 0)
      {
        yAxisRenderingInfo.Intersect(xAxis.m_rectPrimaryRange);
      }
      else
      {
        yAxisRenderingInfo.Intersect(xAxis.m_rectSecondaryRange);
      }

      var yAxesLayout = YAxesLayout.Layered;
      if (m_viewXY.m_axisLayout != null)
      {
        yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
      }

      #region CalculateDataOfSeries
      if (isSelection)
      {
        m_rdGDI.EnableAntiAlias(true);
      }
      else
      {
        m_rd.EnableAntiAlias(true);
      }

      // Recounted as the full list length, since the preparation loop runs over every series and
      // filters inside.
      seriesCount = m_viewXY.m_listDigitalLineSeries.Count;

      // The earlier count was nonzero, so 0 < seriesCount always holds here, and the
      // multithreading flag alone decides.
      if (m_viewXY.m_bUseMultithreadingForBlockSeries && 0 < seriesCount)
      {
        Parallel.For(0, seriesCount, global::ElvaRo.LCMultiThreading.Options,
          i =>
            {
              DigitalLineSeries series = m_viewXY.m_listDigitalLineSeries[i];
              if (
                  series.m_bVisible
                  && (series.m_iAssignXAxisIndex >= 0)
                  && (series.m_iAssignYAxisIndex >= 0)
                  && (series.m_axisY != null)
                  && (series.m_axisX != null)
                && ReferenceEquals(series.m_axisX, xAxis)
                )
              {
                series.rbnsq(yMinView, yMaxView, dir, phase);
              }
            }
          );
      }
      else
      {
        for (int i = 0; i < seriesCount; i++)
        {
          DigitalLineSeries series = m_viewXY.m_listDigitalLineSeries[i];
          if (
              series.m_bVisible
              && (series.m_iAssignXAxisIndex >= 0)
              && (series.m_iAssignYAxisIndex >= 0)
              && (series.m_axisY != null)
              && (series.m_axisX != null)
            && ReferenceEquals(series.m_axisX, xAxis)
            )
          {
            series.rbnsq(yMinView, yMaxView, dir, phase);
          }
        }
      }
      if (!isSelection)
      {
        // Only the m_rd path calls PrepareRenderRectangles before any rectangles are rendered.
        m_rd.PrepareRenderRectangles();
      }
      #endregion CalculateDataOfSeries

      #region RenderingOfSeries
      // In deferred mode each passing series adds one entry to every list, so RenderRectangles
      // gets them aligned by position. In immediate mode the lists hold one series at a time and
      // are cleared after each draw. xRenderingRects stays empty there, because the clip is set on
      // the renderer instead.
      List<double[,]> binPointSegments = new List<double[,]>(seriesCount);
      List<ColorRD> colors = new List<ColorRD>(seriesCount);
      List<double[]> segmentParameters = new List<double[]>(seriesCount);
      List<global::ElvaRo.RenderingDefinitions.RectType[]> segmentInfos = new List<global::ElvaRo.RenderingDefinitions.RectType[]>(seriesCount);
      List<RectangleRD> xRenderingRects = new List<RectangleRD>(seriesCount);
      List<global::ElvaRo.RenderingEngine.DrawData> clipAreaList = new List<global::ElvaRo.RenderingEngine.DrawData>(seriesCount);
      // Rasterizing applies only to selection drawing whose destination is not SVG file output.
      bool rasterize = isSelection && (rbjfw.m_destination != ElvaRo.Common.InternalEnums.Destination.FileSVG);
      // si counts every series in iteration order, skipped ones included. It is passed to
      // RenderRectangles in immediate mode, while the deferred call passes -1.
      int si = -1;
      foreach (DigitalLineSeries series in
        m_viewXY.m_bApplyZIndex ?
          (from x in m_viewXY.m_listDigitalLineSeries orderby x.m_iZIndex select x).ToList() : m_viewXY.m_listDigitalLineSeries
          )
      {
        si++;
        if (series.m_bVisible)
          if (series.m_iAssignXAxisIndex >= 0)
            if (series.m_iAssignYAxisIndex >= 0)
            {
              AxisY yAxis = series.m_axisY;
              if (yAxis != null)
                if (series.m_axisX != null)
                  if (ReferenceEquals(series.m_axisX, xAxis))
                  {
                    var isVisible = series.rbjxe(yMinView, yMaxView);
                    // A series needs at least one bin to render, or rbjxe true.
                    if ((1 <= series.m_iBinCountToRender) || isVisible)
                    {
                      #region xSegmentAndRepeat
                      AxisRange dataRange_ = xAxis.m_segments.ListVisibleRangePage0[xAxis.m_iVisibleRangeIndex0];
                      RectangleRD xYRenderingRectCopy_ = dataRange_.DrawRectangle;

                      int subSegmentCount = xAxis.m_segments.ListVisibleRangePage0.Count;
                      if (0 <= xAxis.m_iVisibleRangeIndex0 && xAxis.m_iVisibleRangeIndex0 < subSegmentCount)
                      {
                        xYRenderingRectCopy_.Intersect(yAxisRenderingInfo);
                      }

                      float rangeTop;
                      float rangeHeight;
                      yAxis.GetGraphSegmentTopAndHeight(out rangeTop, out rangeHeight);
                      // Built the same way as for block series, from the axis-range rectangle and
                      // the Y axis segment band.
                      var xRenderingRect = this.CreateClipRectForBlockSeries(xAxis, dir, yAxisRenderingInfo,
                        yAxesLayout, series, dataRange_, subSegmentCount, rangeTop, rangeHeight
                        );
                      if (xRenderingRect.Width <= 0f)
                        continue;

                      if (render)
                      {
                        if (!isSelection)
                          m_rd.SetClipRect(xRenderingRect);
                        else
                          m_rdGDI.SetClipRect(xRenderingRect);
                      }
                      else
                        xRenderingRects.Add(xRenderingRect);

                      #endregion xSegmentAndRepeat
                      // With rasterizing selection the GDI clip is set before the stencil is
                      // built. Without rasterizing it is set after, at the render & !rasterize
                      // check below.
                      if (render & rasterize)
                      {
                        m_rdGDI.SetClipRect(xRenderingRect);
                      }

                      #region CalculateClipAreaGeometry
                      global::ElvaRo.RenderingEngine.DrawData clipArea = null;
                      if (series.m_aClipAreas != null)
                      {
                        // Selection uses GDI clip-area geometry, and normal drawing uses the
                        // regular clip-area data.
                        if (isSelection)
                          clipArea = MakeClipAreasDrawDataGDI(series, yMinView, yMaxView, rangeTop, rangeHeight);
                        else
                          clipArea = CreateClipAreaData(series, yMinView, yMaxView, rangeTop, rangeHeight);

                        if (render)
                        {
                          if (!isSelection)
                          {
                            m_rd.ClearStencil(rbjad, 0);
                            m_rd.DrawDataAsStencil(rbjem);
                            m_rd.ClearDataFromStencil(clipArea);
                          }
                          else
                          {
                            // The GDI stencil is cleared to rbjad, filled from rbjfz, has the clip
                            // geometry excluded and is then applied. After that the geometry is
                            // disposed.
                            m_rdGDI.ClearStencil(rbjad);
                            m_rdGDI.DrawDataAsStencil(rbjfz);
                            var clipGeometry = clipArea as global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
                            m_rdGDI.ExcludeDrawDataFromStencil(clipGeometry);
                            m_rdGDI.ApplyStencil();
                            object geometryObject = clipArea;
                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref geometryObject);
                          }
                          global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clipArea);
                        }
                        else
                          clipAreaList.Add(clipArea);
                      }
                      else
                      {
                        // A null entry keeps clipAreaList aligned with the other lists for series
                        // without clip areas.
                        series.m_aClipAreasInternal = null;
                        clipAreaList.Add(null);
                      }

                      #endregion CalculateClipAreaGeometry

                      if (render & !rasterize)
                      {
                        m_rdGDI.SetClipRect(xRenderingRect);
                      }

                      ColorRD colorToUse = series.m_color;
                      double lineWidthToUse = series.m_dLineWidth;

                      // Blink highlighting marks the series as drawn highlighted, increments rbixa
                      // and uses rbiwn as the color. Other highlight modes use rbnjt. Either way
                      // the line width grows by 2.
                      if (series.IsHighlighted())
                      {
                        if (series.m_mouseHighlight == ElvaRo.WPF.Charting.Highlight.Blink)
                        {
                          series.m_bIsDrawnHighlighted = true;
                          rbixa++;
                          colorToUse = this.rbiwn;
                        }
                        else
                        {
                          colorToUse = series.rbnjt;
                        }
                        lineWidthToUse = lineWidthToUse + 2;
                      }

                      // Nine values in fixed positions, with yMinView first and the line width
                      // last. The fourth is the Y axis minimum minus the series offset, so minimum
                      // 0 and offset 5 give -5.
                      double[] parameters = new double[]{
                            yMinView,
                            series.rbned,
                            series.rbndt,
                            series.m_axisY.m_dMinimum - series.m_dOffset,
                            series.rbnee,
                            series.rbndu,
                            series.rbncx,
                            series.m_iBinCountToRender,
                            lineWidthToUse
                          };
                      // The bin point array is stored by reference, not copied.
                      binPointSegments.Add(series.m_aBinPoints);
                      segmentParameters.Add(parameters);
                      // The series keeps its bin types as OptimizedRectangleTypeEnum and the engine reads RectType: LeftEdge/MinY/MaxY/None
                      // = Undefined/Low/High/LowHigh.
                      segmentInfos.Add(series.m_rectTypes == null ? null : System.Array.ConvertAll(series.m_rectTypes, t => t == ElvaRo.WPF.Charting.SeriesXY.OptimizedRectangleTypeEnum.LeftEdge ? global::ElvaRo.RenderingDefinitions.RectType.Undefined : t == ElvaRo.WPF.Charting.SeriesXY.OptimizedRectangleTypeEnum.MinY ? global::ElvaRo.RenderingDefinitions.RectType.Low : t == ElvaRo.WPF.Charting.SeriesXY.OptimizedRectangleTypeEnum.MaxY ? global::ElvaRo.RenderingDefinitions.RectType.High : global::ElvaRo.RenderingDefinitions.RectType.LowHigh));
                      colors.Add(colorToUse);

                      // In immediate mode this series is drawn, then the clip goes back to the
                      // axis-wide rectangle, antialiasing is turned off, and the stencil is
                      // disabled if clip areas used it.
                      if (render)
                      {
                        if (isSelection)
                        {
                          m_rdGDI.RenderRectangles(binPointSegments, colors, segmentParameters, segmentInfos, xRenderingRects, clipAreaList, rbjad, rbjfz,
                                    ref m_viewXY.m_ddLiteDigitalLineSeries,
                                    rasterize, si
                                    );
                          m_rdGDI.SetClipRect(yAxisRenderingInfo);
                          m_rdGDI.EnableAntiAlias(false);
                          if (series.m_aClipAreas != null)
                            m_rdGDI.DisableStencil();
                        }
                        else
                        {
                          m_rd.RenderRectangles(binPointSegments, colors, segmentParameters, segmentInfos, xRenderingRects, clipAreaList, rbjad, rbjem,
                            ref m_viewXY.m_ddLiteDigitalLineSeries,
                            si
                            );
                          m_rd.SetClipRect(yAxisRenderingInfo);
                          m_rd.EnableAntiAlias(false);
                          if (series.m_aClipAreas != null)
                            m_rd.DisableStencil();
                        }

                        #region AxisHighlighting
                        RenderSeriesEventMarkers(yMinView, yMaxView, series, dir, phase);
                        #endregion AxisHighlighting

                        // Clearing after each draw stops the next series from redrawing this one's
                        // entries.
                        binPointSegments.Clear();
                        colors.Clear();
                        segmentParameters.Clear();
                        segmentInfos.Clear();
                        xRenderingRects.Clear();
                        clipAreaList.Clear();
                      }
                    }
                  }
            }
      }

      // Deferred mode draws every collected series in one call, with -1 in place of a series
      // index.
      if (!render)
      {
        if (isSelection)
        {
          m_rdGDI.RenderRectangles(binPointSegments, colors, segmentParameters, segmentInfos, xRenderingRects, clipAreaList, rbjad, rbjfz,
                    ref m_viewXY.m_ddLiteDigitalLineSeries,
                    rasterize, -1
                    );
        }
        else
        {
          m_rd.RenderRectangles(binPointSegments, colors, segmentParameters, segmentInfos, xRenderingRects, clipAreaList, rbjad, rbjem,
            ref m_viewXY.m_ddLiteDigitalLineSeries,
            -1
            );
        }
      }
      #endregion RenderingOfSeries

      // Restores state on whichever renderer was used. Only m_rd also gets counter-clockwise
      // culling back.
      if (isSelection)
      {
        m_rdGDI.SetClipRect(RectangleRD.Empty);
        m_rdGDI.EnableAntiAlias(false);
      }
      else
      {
        m_rd.SetClipRect(RectangleRD.Empty);
        m_rd.EnableAntiAlias(false);
        m_rd.SetRenderState<Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
      }
    }
    
    /// <summary>
    /// Draws the grid of the first xAxisCount X axes for page 0, phase 1. If an axis's grid segment
    /// index is within rblum's segment count, the clip is that segment's band: plot-area width,
    /// with height SegmentBottoms minus SegmentTops, so top 120 and bottom 300 give 180. Only that
    /// branch also sets m_rectPrimaryRange. Each visible range draws its grid over its own minimum
    /// and maximum.
    /// </summary>
    private void DrawXAxisGridsInBatch(int xAxisCount)
    {
      for (int axisIndex = 0; axisIndex < xAxisCount; axisIndex++)
      {
        AxisX xAxis = this.m_viewXY.m_listXAxes[axisIndex];
        int segmentIndex = xAxis.m_iGridSegmentIndex;
        bool clipSet = false;
        if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.rblum.SegmentCount)
        {
          xAxis.m_rectPrimaryRange = this.MakeInitialClippingRectangleForXAxis(xAxis);
          RectangleRD segmentRect = new RectangleRD(xAxis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[segmentIndex], xAxis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[segmentIndex] - this.m_viewXY.rblum.SegmentTops[segmentIndex]);
          this.m_rd.SetClipRect(segmentRect);
          clipSet = true;
        }
        // A null or empty list falls back to drawing once over the axis minimum and maximum.
        if (xAxis.m_segments.ListVisibleRangePage0 != null && 0 < xAxis.m_segments.ListVisibleRangePage0.Count)
        {
          for (int rangeIndex = 0; rangeIndex < xAxis.m_segments.ListVisibleRangePage0.Count; rangeIndex++)
          {
            // m_iVisibleRangeIndex0 follows the range being drawn and stays at the last index
            // afterward. The block and digital line drawers read it.
            xAxis.m_iVisibleRangeIndex0 = rangeIndex;
            this.DrawXGrid(xAxis, 0, 1, xAxis.m_segments.ListVisibleRangePage0[rangeIndex].Minimum, xAxis.m_segments.ListVisibleRangePage0[rangeIndex].Maximum, axisIndex, xAxis.m_segments.ListVisibleRangePage0[rangeIndex]);
          }
        }
        else
        {
          // The fallback sets the index to 0 and passes no range object.
          xAxis.m_iVisibleRangeIndex0 = 0;
          this.DrawXGrid(xAxis, 0, 1, xAxis.m_dMinimum, xAxis.m_dMaximum, axisIndex, null);
        }
        // The clip is cleared only when this axis set it.
        if (clipSet)
        {
          this.m_rd.SetClipRect(RectangleRD.Empty);
        }
      }
    }
    
    /// <summary>
    /// Returns the view's rblup rectangle whatever the axis.
    /// </summary>
    private RectangleRD MakeInitialClippingRectangleForXAxis(AxisX xAxis)
    {
      return this.m_viewXY.rblup;
    }
    
    /// <summary>
    /// Draws the visible annotations bound to xAxis whose m_bBehind and m_bRenderBehindAxes match
    /// the two flags. The texts collected from layer-grouped annotations are then drawn in one
    /// batch. The shared text list is cleared at the start so texts from an earlier pass are not
    /// drawn again.
    /// </summary>
    private void DrawAnnotationsOnAxis(AxisX xAxis, double yMinView, double yMaxView, int dir, int phase, RectangleRD renderRect, bool renderBehindAxes, bool behind, AxisRange rangeInfo = null)
    {
      this.m_listTextsDrawAnnotationsXY.Clear();
      foreach (AnnotationXY annotationXY in this.m_viewXY.m_listAnnotations)
      {
        // A null entry is skipped.
        if (annotationXY != null)
        {
          // Every non-null annotation is reparented to this view, even those the next check
          // filters out.
          annotationXY.SetNewParent(this.m_viewXY);
        }
        if (annotationXY != null && annotationXY.m_bVisible && ReferenceEquals(annotationXY.m_axisX, xAxis) && annotationXY.m_bBehind == behind && annotationXY.m_bRenderBehindAxes == renderBehindAxes)
        {
          // The annotation's own text list is emptied before drawing, so it holds only this draw's
          // texts.
          annotationXY.m_listBatchTexts.Clear();
          // An empty returned rectangle counts as not drawn. Its texts are not batched and it is
          // not recorded.
          if (DrawAnnotationXY(yMinView, yMaxView, dir, phase, renderRect, annotationXY, rangeInfo) != RectangleRD.Empty)
          {
            if (annotationXY.m_bLayerGrouping)
            {
              this.m_listTextsDrawAnnotationsXY.AddRange(annotationXY.m_listBatchTexts);
            }
            // m_listDrawedAnnotations holds each drawn annotation once across all passes. Contains
            // is a linear search.
            if (!this.m_listDrawedAnnotations.Contains(annotationXY))
            {
              this.m_listDrawedAnnotations.Add(annotationXY);
            }
          }
        }
      }
      // Layer-grouped texts go out in one call after every annotation of this pass. The call is
      // made even when the list is empty.
      this.m_rd.DrawRotatedStringBatch(this.m_listTextsDrawAnnotationsXY, false);
    }
  }
}
