using System.Collections.Generic;
using global_tawgm = global::tawgm;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewXY;
namespace ElvaRo.WPF.Charting
{
 public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.Charting.IChartNode, ElvaRo.WPF.Charting.IChartNodeInt, System.IDisposable
 {
  /// <summary>
  /// Renders the visible point line series assigned to the given X axis.
  /// </summary>
  private void RenderPointLineSeries(ElvaRo.WPF.Charting.Axes.AxisX axisX, double y0, double y1, int mode, double graphY, int pass, bool bypassInvisibility)
  {
   if (this.m_rd == null)  return;
   if ((mode != 0) && (mode != 1))  return;
   System.Collections.Generic.IList<PointLineSeriesBase> listPLS = this.m_viewXY.GetLineSeriesOfAxisX(axisX);
   System.Collections.Generic.List<PointLineSeriesBase> listPLS2 = new System.Collections.Generic.List<PointLineSeriesBase>();
   for (int i = 0; i < listPLS.Count; i++)//each series
   {
    if ((listPLS[i].m_bVisible && listPLS[i].HasPoints()) || HasVisibleEventMarkers(listPLS[i]))
     listPLS2.Add(listPLS[i]);
    listPLS[i]?.SetNewParent(this.m_viewXY);
   }
   if (0 < listPLS2.Count) RenderPointLineSeries(listPLS2, pass, graphY, mode, y0, y1, bypassInvisibility);
  }
  /// <summary>
  /// Renders the point line series of the given X axis, smoothing the lines with a blur pass when enhanced anti-aliasing is not used.
  /// </summary>
  private void RenderPointLineSeriesWithBlur(ElvaRo.WPF.Charting.Axes.AxisX axisX, double y0, double y1, int mode, int pass)
  {
   if (this.m_rd == null) return;
   if ((mode != 0) && (mode != 1))  return;
   System.Collections.Generic.IList<PointLineSeriesBase> listPLS = this.m_viewXY.GetLineSeriesOfAxisX(axisX);
   if (listPLS.Count < 1)  return;
   //collect list of series to be drawn
   System.Collections.Generic.List<PointLineSeriesBase> plsTobeDrawn = new System.Collections.Generic.List<PointLineSeriesBase>();
   for (int i = 0; i < listPLS.Count; i++)//each series
   {
    if ((listPLS[i].m_bVisible && listPLS[i].HasPoints()) || HasVisibleEventMarkers(listPLS[i]))
     plsTobeDrawn.Add(listPLS[i]);
    listPLS[i]?.SetNewParent(this.m_viewXY);
   }
   if (plsTobeDrawn.Count < 1) return;
   // The blur path is taken only when enhanced anti-aliasing is On, or when it is
   // IfNotSupportedByHardware and rbqxk reports no hardware support. In all other cases the series
   // are drawn directly.
   if (!((this.m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.On)
    || (this.m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware 
    && !m_rd.IsValidDevice())))
   {
    this.DrawPointLineSeries(plsTobeDrawn, mode, axisX, y0, y1, false, pass, -1);
   }
   else
   {
    int texW = this.rbixd;
    int texH = this.rbixc;
    int renderTarget = this.m_rd.GetRenderTarget();
    // If the offscreen target exists but can no longer take texW by texH, it is released through
    // rbhtj so that the check on the next line creates a new one at the current size.
    if (0 <= this.rbiyb && !this.m_rd.TextureSizeMatch(
     this.rbiyb, texW, texH))
     global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(
      this, ref this.rbiyb);
    if (this.rbiyb < 0)
     this.rbiyb = this.m_rd.CreateRenderTargetTexture(texW, texH);
    this.m_rd.SetRenderTarget(0, ref this.rbiyb, /*clearColor*/false);
    //Graph background
    ElvaRo.RenderingDefinitions.RectangleRD viewXYBackground;
    if (null != this.m_viewXY.m_fillGraph)
    {
     // The graph fill colour is used with alpha 0, so the offscreen target is cleared to a fully
     // transparent copy of the background colour before the lines are blurred over it.
     ElvaRo.RenderingDefinitions.ColorRD color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(0, this.m_viewXY.m_fillGraph.m_color);
     this.m_rd.Clear(color, 0.0f, 0);
    }
    else
    {
     this.m_rd.Clear(ElvaRo.RenderingDefinitions.ColorRD.White, 0.0f, 0);
    }
    this.DrawPointLineSeries(plsTobeDrawn, mode, axisX, y0, y1, false, pass, -1);
    //Set original position and background
    viewXYBackground = this.m_rd.GetClipRect();
    // Mode 1 clips to rbqin and every other mode clips to rbqim. Only modes 0 and 1 can reach this
    // point.
    if (mode == 1)
     this.m_rd.SetClipRect(axisX.m_rectSecondaryRange);
    else
     this.m_rd.SetClipRect(axisX.m_rectPrimaryRange);
    //Render blur effect
    this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect, null));
    // If the blur effect could not be set up, the target and clip are put back and the lines are
    // drawn straight to it.
    if (!this.m_rd.CurrentEffectLoaded())
    {
     this.m_rd.SetRenderTarget(0, ref renderTarget, /*clearColor*/true);
     this.m_rd.SetClipRect(viewXYBackground);
     this.DrawPointLineSeries(plsTobeDrawn, mode, axisX, y0, y1, false, pass, -1);
     this.m_rd.EnableAntiAlias(false);
     return;
    }
    //Go back to rendertarget bitmap width and height
    this.m_rd.SetRenderTarget(0, ref renderTarget, /*clearColor*/true);
    // Once renderTarget has been handed back to the renderer it is set to -1 so the index is not
    // reused or treated as still owned here.
    renderTarget = -1;//mark as not used
    this.m_rd.CurrentEffectSetTechnique(global_tawgm.rbqwg(80791));
    this.m_rd.CurrentEffectBegin();
    // The blur samples by one texel step, so 1/(texW-1) is used. For example, with texW = 1025 the
    // step is 1/1024. A width of 1 would divide by zero, giving an infinite float rather than an
    // exception.
    this.m_rd.CurrentEffectSetValue(global_tawgm.rbqwg(80794), 1.0f / (texW - 1));
    this.m_rd.CurrentEffectSetValue(global_tawgm.rbqwg(80781), 1.0f / (texH - 1));
    this.m_rd.CurrentEffectCommitChanges();
    this.m_rd.CurrentEffectBeginPass(0);
    // When m_iRenderEngine is 9 the blurred texture is drawn one pixel narrower and shorter than texW and
    // texH; every other value uses the full size. The point bitmap further down follows the same
    // split.
    if (this.m_iRenderEngine == 9)
    {
     this.m_rd.DrawTexture(this.rbiyb, 
      0, 0, texW - 1, texH - 1
      );
    }
    else
    {
     this.m_rd.DrawTexture(this.rbiyb,
      0, 0, texW, texH
      );
    }
    this.m_rd.CurrentEffectEndPass();
    this.m_rd.CurrentEffectEnd();
    this.m_rd.SetClipRect(viewXYBackground);//Set view XY background back to what it was
   }
   this.m_rd.EnableAntiAlias(false);
  }
  /// <summary>
  /// Sets the palette step values and colors as effect parameters.
  /// </summary>
  private void SetPaletteStepParameters(ElvaRo.WPF.Charting.Axes.AxisY axisY, ValueRangePalette palette, bool halfTransparent)
  {
   // The cached step list is rebuilt whenever its count no longer matches m_listSteps. A null step
   // list counts as zero steps.
   if (palette.rblhf.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0)) palette.rblhk();
   //Set count
   int n = palette.rblhf.Count;
   for (int i = 0; i < n; i++)
   {
    string i2 = i.ToString();
    float maxValF = axisY.ValueToCoordNonDPI(palette.rblhf[i].m_dMaxValue);
    // Each step i gets its own maximum-value parameter and its own colour parameter, and both
    // names are built from the step index. The step count is written last.
    string paramName = global_tawgm.rbqwg(80816) + i2 + global_tawgm.rbqwg(80724);
    this.m_rd.CurrentEffectSetValue(paramName, maxValF);
    ElvaRo.RenderingDefinitions.ColorRD color = palette.rblhf[i].m_color;
    if (halfTransparent)
     color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb((int)(color.A / 2), (int)(color.R), (int)(color.G), (int)(color.B));
    this.m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(
     global_tawgm.rbqwg(80726) + i2 + global_tawgm.rbqwg(80724),
     global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
   }
   this.m_rd.CurrentEffectSetValue(global_tawgm.rbqwg(80705), n);
  }
  /// <summary>
  /// Renders point line series, in parallel when there is more than one series.
  /// </summary>
  private void RenderPointLineSeries(System.Collections.Generic.List<PointLineSeriesBase> customTargetSeries, int pass
   , double graphY, int mode, double y0, double y1, bool bypassInvisibility)
  {
   int sCount = customTargetSeries.Count;
   if (sCount == 0) return;
   // Several series are rendered on parallel workers, so UpdatePointLineSeriesDrawData must be safe to call concurrently
   // for different series. A single series runs on the calling thread.
   if (1 < sCount)
   {
    System.Threading.Tasks.Parallel.For(0, sCount, global::ElvaRo.LCMultiThreading.Options,
     index => this.UpdatePointLineSeriesDrawData(customTargetSeries[index], mode, y0, y1, graphY, pass, bypassInvisibility));
   }
   else
   {
    for (int i = 0; i < sCount; i++)
    {
     this.UpdatePointLineSeriesDrawData(customTargetSeries[i], mode, y0, y1, graphY, pass, bypassInvisibility);
    }
   }
  }
  /// <summary>
  /// Renders high-low series, in parallel when there is more than one series.
  /// </summary>
  private void RenderHighLowSeries(System.Collections.Generic.IList<HighLowSeriesBase> customTargetSeries, int pass
   , double graphY, int mode, double y0, double y1)
  {
   int sCount = customTargetSeries.Count;
   if (sCount == 0) return;
   if (1 < sCount)
   {
    // Each high-low series is handed to UpdateHighLowSeriesDrawData on its own worker; the same rule about concurrent
    // calls applies as for point line series.
    System.Threading.Tasks.Parallel.For(0, sCount, global::ElvaRo.LCMultiThreading.Options,
     index => this.UpdateHighLowSeriesDrawData(customTargetSeries[index], mode, y0, y1, graphY, pass));
   }
   else
   {
    for (int i = 0; i < sCount; i++)
    {
     this.UpdateHighLowSeriesDrawData(customTargetSeries[i], mode, y0, y1, graphY, pass);
    }
   }
  }
  /// <summary>
  /// Renders stock series, in parallel when there is more than one series.
  /// </summary>
  private void RenderStockSeries(System.Collections.Generic.IList<StockSeries> customTargetSeries, int pass
   , double graphY, int mode, ElvaRo.WPF.Charting.Axes.AxisX axisX, double y0, double y1)
  {
   int sCount = customTargetSeries.Count;
   if (sCount == 0) return;
   if (1 < sCount)
   {
    // Each stock series is handed to UpdateStockSeriesDrawData on its own worker; the same rule about concurrent calls
    // applies.
    System.Threading.Tasks.Parallel.For(0, sCount, global::ElvaRo.LCMultiThreading.Options,
     index => this.UpdateStockSeriesDrawData(customTargetSeries[index], mode, axisX, y0, y1, graphY, pass));
   }
   else
   {
    for (int i = 0; i < sCount; i++)
    {
     this.UpdateStockSeriesDrawData(customTargetSeries[i], mode, axisX, y0, y1, graphY, pass);
    }
   }
  }
  /// <summary>
  /// Render series.
  /// </summary>
  private void DrawPointLineSeries(System.Collections.Generic.List<PointLineSeriesBase> seriesList, int mode,
   ElvaRo.WPF.Charting.Axes.AxisX axisX, double y0, double y1,
    bool bypassInvisibility, int pass, int initialBlurRectHeight = -1)
  {
   ElvaRo.RenderingDefinitions.RectangleRD axisXRect;
   if (mode == 0)
    axisXRect = axisX.m_rectPrimaryRange;
   else
    axisXRect = axisX.m_rectSecondaryRange;
   //Determine can colour palettes be used
   int maxEntryCount = 0;
   bool bUseAnyPalette = false;
   foreach (PointLineSeriesBase pls in seriesList)
   {
    int count = pls.m_palette.m_listSteps != null ? pls.m_palette.m_listSteps.Count : 0;
    // The palette cache is rebuilt before maxEntryCount is read, so the multi-colour effect is
    // sized for the largest current step list among all the series.
    if (pls.m_palette.rblhf == null ||
     count != pls.m_palette.rblhf.Count)
     pls.m_palette.rblhk();
    if (maxEntryCount < pls.m_palette.rblhf.Count) maxEntryCount = pls.m_palette.rblhf.Count;
    // The palette flag uses the count taken before the rebuild, so a series with no steps never
    // turns on the multi-colour effect.
    bUseAnyPalette |= (pls.m_bUsePalette && pls.m_palette != null && count > 0);
   }
   if (bUseAnyPalette)
   {
    this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] { maxEntryCount }));
    // If the multi-colour effect cannot be prepared, no series is drawn at all.
    if (!this.m_rd.CurrentEffectLoaded())  return;
    this.m_rd.CurrentEffectSetTechnique(global_tawgm.rbqwg(80737));
   }
   YAxesLayout yAxesLayout = YAxesLayout.Layered;
   if (this.m_viewXY.m_axisLayout != null)
    yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
   // This toggles the anti-aliasing state from its current value. Each series then sets it again
   // from its own line style.
   this.m_rd.EnableAntiAlias(!this.m_rd.AntiAliasActive());
   for (int i = 0; i < seriesList.Count; i++)//each series
   {
    PointLineSeriesBase pls = seriesList[i];
    if (!(pls.m_bVisible || bypassInvisibility)) continue;
    if (pls.m_iAssignXAxisIndex < 0 || pls.m_iAssignYAxisIndex < 0)
     continue;
    if (!pls.CanHighlight(m_viewXY))
     pls.SetNewParent(m_viewXY);
    // Axis indexes that cannot be resolved are treated as a configuration error and stop
    // rendering. Negative indexes were already skipped above.
    if (!m_viewXY.AssignSeriesXAxis(pls))
     throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global_tawgm.rbqwg(80656), false);
    if (!m_viewXY.AssignSeriesYAxis(pls))
     throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global_tawgm.rbqwg(80594), false);
    ElvaRo.WPF.Charting.Axes.AxisY axisY = pls.m_axisY;
    if (axisY == null)
    {
     int count = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
     // A Y axis index past the end of the list, including the case of an empty or null list, skips
     // the series instead of throwing.
     if (pls.m_iAssignYAxisIndex >= count)
      continue;
     axisY = m_viewXY.m_listYAxes[pls.m_iAssignYAxisIndex];
    }
    if (pls.m_axisX != null && !pls.m_bCancelRendering)
    {
     // bUseAnyPalette is recalculated for each series, so the begin and end calls for the effect
     // below always pair up within the same series.
     bUseAnyPalette = pls.m_bUsePalette && pls.m_palette != null && (pls.m_palette.m_listSteps != null ? pls.m_palette.m_listSteps.Count : 0) > 0;
     if (bUseAnyPalette)
     {
      this.SetPaletteEffectParameters(axisY, pls.m_palette);
      this.m_rd.CurrentEffectBegin();
     }
     this.m_rd.EnableAntiAlias(pls.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
     //On default, render in axis rectangle
     ElvaRo.RenderingDefinitions.RectangleRD yRect = axisXRect;
     float yGraphSegment_Top;
     float yGraphSegment_Height;
     axisY.GetGraphSegmentTopAndHeight(out yGraphSegment_Top, out yGraphSegment_Height);
     // When stacked or segmented Y axes are used, the clip rectangle is limited to the vertical
     // segment that belongs to this series' Y axis.
     if (pls.m_bLimitYToStackSegment &&
      (yAxesLayout == YAxesLayout.Stacked ||
       yAxesLayout == YAxesLayout.Segmented))
     {
      ElvaRo.RenderingDefinitions.RectangleRD tmpRect;
      if (!m_viewXY.Border.m_RenderBehindSeries)
       tmpRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.rblup.Left, yGraphSegment_Top, m_viewXY.rblup.Width, yGraphSegment_Height);
      else //behind series - clip to segment area.
      {
       AxisRange clippingSeg = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
       tmpRect = new ElvaRo.RenderingDefinitions.RectangleRD(clippingSeg.DrawRectangle.X, yGraphSegment_Top, clippingSeg.DrawRectangle.Width, yGraphSegment_Height);
      }
      tmpRect.Intersect(yRect);
      yRect = tmpRect;
     }
     if (mode == 0)
     {
      int axisSegmentCount = axisX.m_segments.ListVisibleRangePage0.Count;
      if (0 <= axisX.m_iVisibleRangeIndex0 && axisX.m_iVisibleRangeIndex0 < axisSegmentCount)
      {
       AxisRange seg = axisX.m_segments.ListVisibleRangePage0[axisX.m_iVisibleRangeIndex0];
       ElvaRo.RenderingDefinitions.RectangleRD tmpRect = seg.DrawRectangle;
       // When the line runs continuously across a scale break, the segment is widened by the break
       // gap. On a reversed axis the segment is also shifted left by that gap, so the widening
       // falls on the other side.
       if (pls.m_bContinuousOverScaleBreak && 0 <= seg.ScaleBreakIndex)
       {
        float gap = (float)axisX.m_listScaleBreaks[seg.ScaleBreakIndex].m_dGap;
        tmpRect.Width = tmpRect.Width + gap;
        if (axisX.m_bReversed) tmpRect.X = tmpRect.X - gap;
       }
       tmpRect.Intersect(yRect);
       yRect = tmpRect;
      }
     }
     // An empty clip rectangle means there is nothing to draw, but an effect pass that has already
     // been started must still be ended before moving on.
     if (yRect.Width <= 0)
     {
      if (bUseAnyPalette)
       this.m_rd.CurrentEffectEnd();
      continue;///continue to next PointLineSeries
     }
     //Clip rectangle for all render operations below.
     this.m_rd.SetClipRect(yRect);
     // A clip geometry built from the series' clip areas is applied on top of the clip rectangle,
     // and it is released as soon as it has been set.
     if (null != pls.m_aClipAreas && 0 < pls.m_aClipAreas.Count)
     {
      this.m_rd.ClearStencil(this.rbjad, 0);
      this.m_rd.DrawDataAsStencil(this.rbjem);
      global::ElvaRo.RenderingEngine.DrawData clipGeometry = CreateClipAreaData(pls, y0, y1, yGraphSegment_Top, yGraphSegment_Height);
      this.m_rd.ClearDataFromStencil(clipGeometry);
      global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clipGeometry);
     }
     else
      pls.m_aClipAreasInternal = null;
     bool showErrorBars = false;
     if (pls is ElvaRo.WPF.Charting.SeriesXY.PointLineSeries asPLS) showErrorBars = asPLS.m_errorBarSettings.m_bShowXError || asPLS.m_errorBarSettings.m_bShowYError;
     else if (pls is ElvaRo.WPF.Charting.SeriesXY.FreeformPointLineSeries fplsr) showErrorBars = fplsr.m_errorBarSettings.m_bShowXError || fplsr.m_errorBarSettings.m_bShowYError;
     if (bUseAnyPalette)
      this.m_rd.CurrentEffectBeginPass(0);
     if (showErrorBars)
      this.DrawErrorBarsOneSeries(pls, mode, 0f, false);
     //draw series line
     this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
     this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AntialiasedLineEnable, pls.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
     int si = pls.rbnlp();
     if (pls.m_bVisible | bypassInvisibility && pls.m_bLineVisible)
     {
      //SERIES LINE. Render from buffer if can
      if (mode == 0)
      {
       // A scrolling X axis draws the buffer directly and does not use the rbnut path.
       if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
       {
        if (pls.rbnug[si].ListDrawData.Count > 0)
        {
         m_rd.DrawWithDrawData(pls.rbnug[si].ListDrawData[0]);
        }
       }
       else
       {
        global::ElvaRo.RenderingEngine.DrawData lineBuffer = null;
        if (pls.rbnug[si].ListDrawData.Count > 0)
        {
         lineBuffer = pls.rbnug[si].ListDrawData[0];
        }
        if (lineBuffer != null)
        {
         if (pls.rbnut != null) this.m_rd.DrawWithVertexBufferData(pls.rbnut, lineBuffer, pls.rbnop);
         else m_rd.DrawWithDrawData(lineBuffer);
        }
       }
      }
      else if (pls.rbnuh.Count > 0)
      {
       m_rd.DrawWithDrawData(pls.rbnuh[0]);
      }
     }
     if (bUseAnyPalette)
     {
      this.m_rd.CurrentEffectEndPass();
      this.m_rd.CurrentEffectEnd();
     }
     ///POINT STYLE LINE & SYMBOL
     if (pls.m_bVisible | bypassInvisibility && pls.m_bPointsVisible)
     {
      if (0 <= pls.rbnur)
      {
       ElvaRo.RenderingDefinitions.RectangleRD fRect;
       if (mode == 0)
        fRect = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(axisX.m_rectPrimaryRange, m_viewXY.rblup);
       else
        fRect = ElvaRo.RenderingDefinitions.RectangleRD.Intersect(axisX.m_rectSecondaryRange, m_viewXY.rblup);
       pls.rbnus = new ElvaRo.RenderingDefinitions.PointFloat((float)fRect.X, (float)fRect.Y);
       // rbizs records whether the point bitmap rbnur is missing or invalid at the moment it is
       // drawn.
       rbizs = !this.m_rd.IsTextureDisposed(pls.rbnur);
       if (m_iRenderEngine == 9)
       {
        this.m_rd.DrawTexture(pls.rbnur, (int)fRect.Left, (int)fRect.Top, (int)fRect.Width, (int)fRect.Height);
       }
       else
        this.m_rd.DrawTexture(pls.rbnur, (int)fRect.Left, (int)fRect.Top, (int)fRect.Width + 1, (int)fRect.Height + 1);
      }
      else
      {
       this.m_rd.EnableAntiAlias(pls.m_pointStyle.m_bAntialiasing);
       if (mode == 0)
       {
        if (pls.rbnuk[si].ListDrawData.Count > 0) m_rd.DrawWithDrawData(pls.rbnuk[si].ListDrawData[0]);
       }
       else if (pls.rbnul.Count > 0) m_rd.DrawWithDrawData(pls.rbnul[0]);
      }
     }
     //RENDER ERRORBARS
     RenderSeriesEventMarkers(y0, y1, pls, mode, pass);
     // This is undone only when m_aClipAreas is not empty, so it pairs with the clip geometry
     // pushed above.
     if (null != pls.m_aClipAreas && 0 < pls.m_aClipAreas.Count)
     {
      this.m_rd.DisableStencil();
     }
    }
   }
  }
  /// <summary>
  /// Sets the palette effect parameters for the given Y axis. 
  /// </summary>
  private void SetPaletteEffectParameters(ElvaRo.WPF.Charting.Axes.AxisY axisY, ValueRangePalette pPalette)
  {
   LightningChart.dkamd orient = LightningChart.dkamd.Undefined;
   if (axisY.m_scaleType == ScaleType.Linear)
   {
    if (pPalette.m_type == PaletteType.Gradient)
     orient = (axisY.m_bReversed) ? LightningChart.dkamd.LinearGradientReversed : LightningChart.dkamd.LinearGradient;
    else //Gradient steps
     orient = (axisY.m_bReversed) ? LightningChart.dkamd.StepsReversed : LightningChart.dkamd.Steps;
   }
   else
   {
    if (pPalette.m_type == PaletteType.Gradient)
     orient = (axisY.m_bReversed) ? LightningChart.dkamd.LogarithmicGradientReversed : LightningChart.dkamd.LogarithmicGradient;
    else //Gradient steps
     orient = (axisY.m_bReversed) ? LightningChart.dkamd.StepsReversed : LightningChart.dkamd.Steps;
   }
   // A palette with no entries leaves the effect parameters as they were. The orientation computed
   // above is then unused.
   if (pPalette.rblhf.Count < 1) return;// There must be atleast one entry. Either gradient palette's default entry, single entry, or gradient steps min and max entry.
   SetPaletteStepParameters(axisY, pPalette, false);
   this.m_rd.CurrentEffectSetValue(global_tawgm.rbqwg(80540), (int)orient);
   this.m_rd.CurrentEffectSetValue(global_tawgm.rbqwg(80512), axisY.ValueToCoordNonDPI(pPalette.m_dMinValue));
   // The top of the range is the last entry's maximum, so entries must be in ascending order for
   // the range to come out right.
   this.m_rd.CurrentEffectSetValue(global_tawgm.rbqwg(80574), axisY.ValueToCoordNonDPI(pPalette.rblhf[pPalette.rblhf.Count - 1].m_dMaxValue));
   this.m_rd.CurrentEffectCommitChanges();
  }
 }
}
