/*
 * Draws one frame of an XY chart view onto a render device and afterwards puts back the size,
 * margin and clip state it changed for the frame. mtvto is the entry point: it checks that the
 * view has axes, computes layout, sets up the clip and transform, then works out each X axis's
 * segments before anything is drawn. It then draws content below the series, then each X axis
 * through mtvtp, then the content above, and its finally block restores the saved state. mtvtp
 * decides whether an axis is drawn as one page or, when sweeping, as a current page and an old
 * page, and builds their clip rectangles. mtvtr and mtvtq loop over an axis's segments,
 * overwriting mtuyw, mtuyy and the view's margins with each segment's bounds and restoring them at
 * the end. mtvts draws one segment's layers in a fixed back-to-front order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
  public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
  {
    /// <summary>
    /// Nothing is drawn without a view, or when the view has no X axis or no Y axis. Past that
    /// check, all work sits in a try block, so the finally block restores the device type and any
    /// DPI-scaled size even when drawing stops early.
    /// </summary>
    private void mtvto(jjkqx device)
    {
      if (this.m_viewXY == null)
        return;
      this.m_viewXY.muegn((IChartNodeInt) this);
      if (!(this.m_viewXY.m_listXAxes == null || this.m_viewXY.m_listXAxes.Count < 1) && this.m_viewXY.m_listYAxes != null && this.m_viewXY.m_listYAxes.Count >= 1)
      {
        // Both counts are read once and then passed to the layout step (mtvnl) and the margin step
        // (mtvnm), so both steps see the same values.
        int itemCount = this.mtuzi;
        int yAxisCount = this.mtuzo;
        ChartUpdateTypes enUpdateTypes;
        this.mtvfi(out enUpdateTypes);
        if (this.m_renderOptions != null)
          this.m_renderOptions.UpdateType = enUpdateTypes;
        this.mtvcd();
        jjkrr previousDeviceType = this.mtuqp;
        // mturg and mturf keep the unscaled size, and the finally block restores mturc and mturb
        // from them.
        this.mturg = this.mturc;
        this.mturf = this.mturb;
        // Scaling happens only for device type mttnl, and only the X factor is tested; once
        // scaling starts, the height is divided by the Y factor whatever its value. Example: X
        // factor 1.5 and width 900 give 600 for this frame.
        bool scaleForDpi = device.mttbd == jjkrr.mttnl && (double) DpiHelper.DpiXFactor != 1.0;
        if (scaleForDpi)
        {
          // The cast truncates: a width of 901 at factor 1.5 gives 600.67, which becomes 600.
          this.mturc = (int) ((float) this.mturc / DpiHelper.DpiXFactor);
          this.mturb = (int) ((float) this.mturb / DpiHelper.DpiYFactor);
          this.mturd = this.mturc;
          this.mture = this.mturb;
        }
        try
        {
          // A new mtuzw wrapper is created for the device on every call, and it is handed to mtvcb
          // before any drawing.
          this.mtuzw = new jjkrb(device, this);
          this.mtvcb(this.mtuzw);
          this.mtuqp = device.mttbd;
          if (this.m_viewXY.m_autoLabelLocator != null)
            this.m_viewXY.m_autoLabelLocator.m_bRecalculate = true;
          this.mtuzw.mttcr = false;
          this.mtvaa = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
          // The title's mtznu is measured again only when the title is visible and its mtwmu flag
          // is false.
          if (this.m_title != null && this.m_title.m_bVisible && !this.m_title.mtwmu)
            this.m_title.mtznu = Axes.AxisBase.mucuh(this.m_title.m_strTitleText, this.m_title.mtsaa, this.m_title.m_dAngle, this.mtuvd);
          this.mttkt(true);
          bool layoutChanged = false;
          bool layoutValid = true;
          YAxesLayout layout;
          ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout xAxesLayout;
          bool marginsChanged;
          bool axesChanged;
          this.mtvnl(ref layoutChanged, ref layoutValid, itemCount, yAxisCount, out layout, out xAxesLayout, out marginsChanged, out axesChanged);
          this.mtuws.mtxjl((IChartNodeInt) this.m_viewXY, this.mtuvd, this.mturc, this.mturb, 5, this.mtuui);
          this.m_viewXY.mtxxn.Height = 0.0f;
          this.mtvnm(itemCount, yAxisCount, layout, xAxesLayout, marginsChanged, false);
          this.mtuqg = true;
          // For device type mttnh the existing transforms are offset by mturw. For the mttcj
          // transform the Y offset is truncated to an integer and X is not; for mttck both are
          // truncated. Any other device type gets the mtvaa clip, is cleared to
          // m_iColorRenderDeviceClear and has its transforms reset.
          if (this.mtuqp == jjkrr.mttnh)
          {
            if (this.mtuzw.mttcj != null)
              this.mtuzw.mttcj.TranslateTransform(this.mturw.X, (float) (int) this.mturw.Y);
            if (this.mtuzw.mttck != null)
              this.mtuzw.mttck.mueds((float) (int) this.mturw.X, (float) (int) this.mturw.Y);
          }
          else
          {
            this.mtuzw.mttdv(this.mtvaa);
            this.mtuzw.mtsre(this.m_iColorRenderDeviceClear);
            if (this.mtuzw.mttcj != null)
              this.mtuzw.mttcj.ResetTransform();
            if (this.mtuzw.mttck != null)
              this.mtuzw.mttck.muedq();
          }
          // The graph area mtxxm is computed again after layout. The two rectangle objects made
          // next, one from mtxxm and one covering 0,0 to mturc by mturb, replace the previous
          // frame's objects, which are disposed first.
          this.m_viewXY.mtxxm = this.m_viewXY.mtxmp();
          if (this.mtuzy != null)
            this.mtuzy.Dispose();
          this.mtuzy = this.mtuzw.mttdq(this.m_viewXY.mtxxm, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0.0);
          if (this.mtuzz != null)
            this.mtuzz.Dispose();
          this.mtuzz = this.mtuzw.mttdq(new ElvaRo.RenderingDefinitions.RectangleRD(0.0f, 0.0f, (float) this.mturc, (float) this.mturb), 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0.0);
          this.mtvvv();
          // A graph area with zero or negative width or height ends the frame. Before returning,
          // the mtvvy step runs if feature byte 8 is set, and an Information message is logged
          // when margins are not auto-adjusted and the control is larger than 1 by 1.
          if ((double) this.m_viewXY.mtxxm.Width <= 0.0 || (double) this.m_viewXY.mtxxm.Height <= 0.0)
          {
            if (this._featureNumbers[8] > (byte) 0)
              this.mtvvy();
            this.m_viewXY.mtxxm = this.m_viewXY.mtxmp();
            if (!xAxesLayout.m_bAutoAdjustMargins && 1 < this.mturc && 1 < this.mturb)
              this.mtucv(MessageSeverity.Information, MessageType.InvalidPropertySetting, (object) this, jjkxj.mudtt(94860), "", false, (string) null);
            this.mtvns();
            return;
          }
          else
          {
            // The segment info stored here supplies SegmentTops and SegmentBottoms to the
            // per-segment clip rectangles in mtvtp.
            this.m_viewXY.mtxxk = this.m_viewXY.GetGraphSegmentInfo();
            this.m_viewXY.m_iPreviousTimerRoundYAxisCount = this.m_viewXY.m_listYAxes == null ? 0 : this.m_viewXY.m_listYAxes.Count;
            this.m_viewXY.m_iPreviousTimerRoundXAxisCount = this.m_viewXY.m_listXAxes == null ? 0 : this.m_viewXY.m_listXAxes.Count;
            this.m_viewXY.mtxxn.X = this.m_viewXY.mtxxm.X;
            this.m_viewXY.mtxxn.Y = this.m_viewXY.mtxxm.Y;
            this.m_viewXY.mtxxn.Width = this.m_viewXY.mtxxm.Width;
            this.m_viewXY.mtxxn.Height = this.m_viewXY.mtxxm.Height;
            byte[] featureNumbers = this._featureNumbers;
            // When feature bytes 8 and 9 are both zero, only mtvtu(previousDeviceType, true) and
            // mtvns run, and the frame ends.
            if ((int) featureNumbers[8] <= 0 && (int) featureNumbers[9] <= 0)
            {
              this.mtvtu(previousDeviceType, true);
              this.mtvns();
              return;
            }
            else
            {
              this.mtvvu();
              RectangleRD savedGraphArea = this.m_viewXY.mtxxm;
              this.m_viewXY.mtxxn.X = this.m_viewXY.mtxxm.X + 1f;
              this.m_viewXY.mtxxn.Y = this.m_viewXY.mtxxm.Y + 1f;
              this.m_viewXY.mtxxn.Width = this.m_viewXY.mtxxm.Width - 2f;
              this.m_viewXY.mtxxn.Height = this.m_viewXY.mtxxm.Height - 2f;
              this.m_viewXY.mtxxm.X = this.m_viewXY.mtxxm.X + 1f;
              this.m_viewXY.mtxxm.Y = this.m_viewXY.mtxxm.Y + 1f;
              this.m_viewXY.mtxxm.Width = this.m_viewXY.mtxxm.Width - 1f;
              this.m_viewXY.mtxxm.Height = this.m_viewXY.mtxxm.Height - 1f;
              this.mtuzw.mttdv(this.m_viewXY.mtxxn);
              System.Drawing.Drawing2D.Matrix matrix = (System.Drawing.Drawing2D.Matrix) null;
              if (this.mtuzv.mttbd == jjkrr.mttnl)
                matrix = this.mtuzw.mttck.mtsuh;
              else
                matrix = this.mtuzw.mttcj.Transform;
              // A true result from mtvor ends the frame after mtvns.
              if (this.mtvor())
              {
                this.mtvns();
                return;
              }
              else
              {
                // mudec runs on every X axis. The frame continues only if at least one axis ends
                // up with a non-empty mtwxz segment list.
                bool hasSegments = false;
                if (this.m_viewXY.m_listXAxes != null)
                {
                  foreach (Axes.AxisX listXAxis in this.m_viewXY.m_listXAxes)
                  {
                    listXAxis.mudec((IChartNodeInt) this.m_viewXY, this.mturc, this.mturb, this.mtuyw, this.mtuyx, this.mtuyy, this.mtuyz);
                    if (listXAxis.mudcu.mtwxz != null && 0 < listXAxis.mudcu.mtwxz.Count)
                      hasSegments = true;
                  }
                }
                if (!hasSegments)
                {
                  this.mtvns();
                  return;
                }
                else
                {
                  bool drawMapLayers = true;
                  if (this.m_viewXY.m_map != null && (int) featureNumbers[9] > 0)
                  {
                    this.mtvpa();
                    this.mtuyc = true;
                    this.mtvpb();
                    this.mtvtx(false);
                    if (this.m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                    {
                      this.mtvty();
                    }
                    else
                    {
                      drawMapLayers = false;
                      this.mtvue(true);
                    }
                    this.mtvtx(true);
                    this.mtvot(false);
                    this.mtuyc = true;
                  }
                  if (this.mtuzv.mttbd == jjkrr.mttnl)
                    this.mtuzw.mttck.mtsuh = matrix;
                  else
                    this.mtuzw.mttcj.Transform = matrix;
                  this.m_viewXY.mtxnq((Axes.AxisX) null, true);
                  this.mtuzw.mttdv(this.m_viewXY.mtxxn);
                  if (this.m_viewXY.m_listXAxes != null)
                  {
                    foreach (Axes.AxisX listXAxis in this.m_viewXY.m_listXAxes)
                    {
                      if (listXAxis.m_enumScrollMode == XAxisScrollMode.Triggering && listXAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                      {
                        if (listXAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && listXAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                          this.mtvvs(listXAxis);
                        if (listXAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                          this.mtvvr(listXAxis);
                      }
                      if (!drawMapLayers && (int) featureNumbers[9] > 0)
                        this.mtvuc(listXAxis);
                    }
                  }
                  // noSweeping stays true only if no X axis is in Sweeping mode, and mtvtt runs
                  // only in that case.
                  bool noSweeping = true;
                  int xAxisCount = this.m_viewXY.m_listXAxes == null ? 0 : this.m_viewXY.m_listXAxes.Count;
                  for (int index = 0; index < xAxisCount; ++index)
                  {
                    if (this.m_viewXY.m_listXAxes[index].m_enumScrollMode == XAxisScrollMode.Sweeping)
                      noSweeping = false;
                  }
                  if (xAxesLayout.m_gridVisibilityOrder == GridVisibilityOrder.BackOfSeries)
                  {
                    if (noSweeping)
                      this.mtvtt(xAxisCount);
                    this.mtvqd(false, true, false);
                  }
                  // mtzom is set on every band and constant line before the series pass.
                  if (this.m_viewXY.m_listBands != null)
                  {
                    foreach (Band band in this.m_viewXY.m_listBands)
                      band.mtzom = true;
                  }
                  if (this.m_viewXY.m_listConstantLineSeries != null)
                  {
                    foreach (ConstantLine constantLine in this.m_viewXY.m_listConstantLineSeries)
                      constantLine.mtzom = true;
                  }
                  this.mtvjj();
                  // The current mtuyw and mtuyy are copied into mturn and mturo before the
                  // per-segment loops overwrite mtuyw and mtuyy.
                  this.mturn = this.mtuyw;
                  this.mturo = this.mtuyy;
                  // First pass: each X axis draws all of its layers through mtvtp with
                  // annotationsOnly false.
                  for (int dd = 0; dd < xAxisCount; ++dd)
                  {
                    Axes.AxisX axisX = this.m_viewXY.m_listXAxes[dd];
                    if (axisX != null)
                      axisX.muegn(this.m_viewXY);
                    bool sweeping = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
                    this.mtvtp(drawMapLayers, noSweeping, dd, axisX, sweeping, false);
                    if (axisX.m_triggering != null && axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                    {
                      if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                        this.mtvvs(axisX);
                      if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                        this.mtvvr(axisX);
                    }
                  }
                  this.m_viewXY.mtxnq((Axes.AxisX) null, false);
                  if (xAxesLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                  {
                    if (noSweeping)
                      this.mtvtt(xAxisCount);
                    this.mtvqd(false, true, false);
                  }
                  this.mtvqn(false);
                  this.mtvqd(true, false, false);
                  // mtuzq acts as a one-shot request: mudjc runs once on each of the first mtuzo
                  // entries of mtuzm, and the flag is cleared first.
                  if (this.mtuzq)
                  {
                    this.mtuzq = false;
                    for (int index = 0; index < this.mtuzo; ++index)
                      this.mtuzm[index].mudjc();
                  }
                  this.mtuzw.mttdu();
                  // Only for device type mttnh is the pre-inset graph area put back, and then
                  // mtvvt runs if mtuqc's margin border reports muehb.
                  if (this.mtuqp == jjkrr.mttnh)
                  {
                    this.m_viewXY.mtxxm = savedGraphArea;
                    if (this.mtuqc.m_tbMarginBorder.muehb())
                      this.mtvvt();
                  }
                  this.mtuzw.mttdv(this.mtvaa);
                  if ((int) featureNumbers[8] > 0)
                  {
                    this.mtvuh();
                    this.mtvuf();
                  }
                  // Second pass: each axis is drawn again through mtvtp with annotationsOnly true,
                  // after the clip has been reset to mtvaa.
                  for(int j = 0; j < xAxisCount; ++j)
                  {
                    Axes.AxisX axisX = this.m_viewXY.m_listXAxes[j];
                    this.mtvtp(drawMapLayers, noSweeping, j, axisX, axisX.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                  }
                  // Each polygon series frees its draw data with false once both passes are done.
                  if (this.m_viewXY.m_listPolygonSeries != null)
                  {
                    foreach (PolygonSeries polygonSeries in this.m_viewXY.m_listPolygonSeries)
                      polygonSeries.FreeDrawData(false);
                  }
                  if ((int) featureNumbers[8] > 0)
                  {
                    this.mtuws.mtxjl((IChartNodeInt) this.m_viewXY, this.mtuvd, this.mturc, this.mturb, 5, this.mtuui);
                    this.mtvvy();
                    this.mtvug(this.m_viewXY);
                  }
                  // Status 1 selects mtvey or, if IsAcademic is set, mtvew; status 2 selects
                  // mtveu; any other status adds nothing.
                  if (this.mtuvy.Status == 1)
                  {
                    if (this.mtuvb)
                      this.mtvey();
                    else if (this.mtuvy.IsAcademic)
                      this.mtvew();
                  }
                  else if (this.mtuvy.Status == 2)
                    this.mtveu();
                }
              }
            }
          }
        }
        finally
        {
          this.mtvtu(previousDeviceType, false);
          if (scaleForDpi)
          {
            // The restored size, mturd and mture all get the saved values unchanged.
            this.mturc = this.mturg;
            this.mturb = this.mturf;
            this.mturd = this.mturg;
            this.mture = this.mturf;
            // mtuqf is set only when the size was DPI-scaled.
            this.mtuqf = true;
          }
        }
        // These two flags are set only when the try block runs to its end; each early return above
        // skips them.
        this.m_viewXY.mtxxa = true;
        this.m_viewXY.mtxxb = true;
      }
    }

    /// <summary>
    /// Draws one X axis into one or two pages. mudcp holds the current page's clip and mudcq holds
    /// the old page's clip, used only when sweeping. With annotationsOnly the method draws
    /// annotations only; otherwise it draws the full layers through mtvtr.
    /// </summary>
    private void mtvtp(bool drawMapLayers, bool noSweeping, int axisIndex, Axes.AxisX axis, bool sweeping, bool annotationsOnly = false)
    {
      int pageCount = 1;
      if (sweeping)
      {
        // The gap is a percentage of the axis range. Example: min 0, max 100 and 10% give a gap of
        // 10, so a scroll position of 95 (above 90) needs two pages and 85 needs one.
        double range = axis.m_dMaximum - axis.m_dMinimum;
        double gap = axis.m_dSweepingGapPercents * range / 100.0;
        if (axis.m_dScrollPos > axis.m_dMaximum - gap)
          pageCount = 2;
        if (pageCount == 1)
        {
          // A single sweeping page uses the inset graph area, grown back by 1 pixel on each side
          // when the margin border reports mueha.
          axis.mudcp = this.m_viewXY.mtxxn;
          if (this.m_viewXY.m_tbMarginBorder.mueha())
          {
            axis.mudcp.X -= 1f;
            axis.mudcp.Y -= 1f;
            axis.mudcp.Width += 2f;
            axis.mudcp.Height += 2f;
          }
          // When the grid segment index is in range, the clip keeps mudcp's horizontal extent and
          // takes its vertical extent from that segment's top and bottom. An index of -1, or one
          // past the end, uses the whole mudcp.
          int segmentIndex = axis.m_iGridSegmentIndex;
          if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.mtxxk.SegmentCount)
          {
            ElvaRo.RenderingDefinitions.RectangleRD segmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(axis.mudcp.Left, this.m_viewXY.mtxxk.SegmentTops[segmentIndex], axis.mudcp.Width, this.m_viewXY.mtxxk.SegmentBottoms[segmentIndex] - this.m_viewXY.mtxxk.SegmentTops[segmentIndex]);
            this.mtuzw.mttdv(segmentClip);
          }
          else
            this.mtuzw.mttdv(axis.mudcp);
          if (annotationsOnly)
            this.mtvtq(axis, 0, 1, axis.mudcu.mtwxz, false, false);
          else
            this.mtvtr(0, 1, drawMapLayers, noSweeping, axisIndex, axis, axis.mudcu.mtwxz);
        }
        else
        {
          // The current page starts at the coordinate of scroll - range + gap. Example: 95 - 100 +
          // 10 = 5, so mudcp runs from the coordinate of 5 to the right margin minus 1. On a
          // reversed axis it runs instead from the graph's left edge to that coordinate minus 1.
          double oldPageStart = axis.m_dScrollPos - range + gap;
          axis.mudcp.X = (float) MathRoutines.RoundToInt(axis.ValueToCoord(oldPageStart, false));
          axis.mudcp.Y = this.m_viewXY.mtxxn.Y;
          axis.mudcp.Height = this.m_viewXY.mtxxn.Height;
          axis.mudcp.Width = (float) this.mturc - (float) this.m_viewXY.m_iMarginRight - axis.mudcp.X - 1f;
          if (axis.m_bReversed)
          {
            int left = (int) this.m_viewXY.mtxxn.X;
            axis.mudcp.X = (float) left;
            axis.mudcp.Width = (float) (MathRoutines.RoundToInt(axis.ValueToCoord(oldPageStart, false)) - left - 1);
          }
          axis.mudcp.Y = this.m_viewXY.mtxxn.Y;
          axis.mudcp.Height = this.m_viewXY.mtxxn.Height;
          // On the current page the border adds 1 pixel above and below but widens it by only 1
          // pixel in total.
          if (this.m_viewXY.m_tbMarginBorder.mueha())
          {
            axis.mudcp.Y -= 1f;
            axis.mudcp.Height += 2f;
            axis.mudcp.Width += 1f;
          }
          ElvaRo.RenderingDefinitions.RectangleRD graphArea = this.m_viewXY.mtxxn;
          // The gap in pixels is measured on the width between the margins. Example: width 1000,
          // margins 50 and 30 and a 10% gap give round(92.0) = 92.
          int gapWidth = MathRoutines.RoundToInt((double) (this.mturc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
          if (axis.m_bReversed)
          {
            // Reversed: the old page starts at the coordinate of scroll - range. If the gap would
            // run past the graph's left edge, its width becomes the graph width minus the gap;
            // otherwise it reaches the right edge.
            int coord = MathRoutines.RoundToInt(axis.mtyav(axis.m_dScrollPos - range, false, (jjkut) null));
            axis.mudcq.X = (float) coord;
            if ((double) (coord - gapWidth) < (double) graphArea.Left)
              axis.mudcq.Width = graphArea.Right - graphArea.Left - (float) gapWidth;
            else
              axis.mudcq.Width = graphArea.Right - (float) coord;
          }
          else
          {
            // Not reversed: the old page starts at the graph's left edge and ends at the
            // coordinate of scroll - range. Example: left 50, coordinate 900, gap 92 and right
            // edge 970 give an overflow of 22, so X becomes 72 and Width 828.
            int coord = MathRoutines.RoundToInt(axis.mtyav(axis.m_dScrollPos - range, false, (jjkut) null));
            axis.mudcq.X = graphArea.X;
            if ((double) (coord + gapWidth) > (double) (this.mturc - this.m_viewXY.m_iMarginRight))
              axis.mudcq.X = axis.mudcq.X + (float) coord + (float) gapWidth - ((float) this.mturc - (float) this.m_viewXY.m_iMarginRight);
            axis.mudcq.Width = (float) coord - axis.mudcq.X;
          }
          axis.mudcq.Y = graphArea.Y;
          axis.mudcq.Height = graphArea.Height;
          if (this.m_viewXY.m_tbMarginBorder.mueha())
          {
            axis.mudcq.X -= 1f;
            axis.mudcq.Y -= 1f;
            axis.mudcq.Height += 2f;
            axis.mudcq.Width += 1f;
          }
          int segmentIndex = axis.m_iGridSegmentIndex;
          if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.mtxxk.SegmentCount)
          {
            ElvaRo.RenderingDefinitions.RectangleRD segmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(axis.mudcp.Left, this.m_viewXY.mtxxk.SegmentTops[segmentIndex], axis.mudcp.Width, this.m_viewXY.mtxxk.SegmentBottoms[segmentIndex] - this.m_viewXY.mtxxk.SegmentTops[segmentIndex]);
            this.mtuzw.mttdv(segmentClip);
          }
          else
            this.mtuzw.mttdv(axis.mudcp);
          // mudcr is reset before the current page, and mtvtq or mtvtr then set it to each segment
          // index.
          axis.mudcr = 0;
          // The current page gets a full draw only outside annotationsOnly and only when its width
          // is positive. Otherwise only annotations are drawn, with behindAxes set to the opposite
          // of annotationsOnly.
          if (!annotationsOnly && (double) axis.mudcp.Width > 0.0)
            this.mtvtr(0, 2, drawMapLayers, noSweeping, axisIndex, axis, axis.mudcu.mtwxz);
          else
            this.mtvtq(axis, 0, 2, axis.mudcu.mtwxz, false, !annotationsOnly);
          // Once the current page is drawn, mudcp is stretched to the full height and the clip is
          // cleared.
          axis.mudcp.Y = 0.0f;
          axis.mudcp.Height = (float) this.mturb;
          this.mtuzw.mttdv(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
          // The old page is drawn from the axis's mtwya list rather than mtwxz, and only when its
          // width is positive; otherwise the method returns here.
          if ((double) axis.mudcq.Width > 0.0)
          {
            int oldPageSegmentIndex = axis.m_iGridSegmentIndex;
            if (oldPageSegmentIndex >= 0 && oldPageSegmentIndex < this.m_viewXY.mtxxk.SegmentCount)
            {
              ElvaRo.RenderingDefinitions.RectangleRD oldPageClip = new ElvaRo.RenderingDefinitions.RectangleRD(axis.mudcq.Left, this.m_viewXY.mtxxk.SegmentTops[oldPageSegmentIndex], axis.mudcq.Width, this.m_viewXY.mtxxk.SegmentBottoms[oldPageSegmentIndex] - this.m_viewXY.mtxxk.SegmentTops[oldPageSegmentIndex]);
              this.mtuzw.mttdv(oldPageClip);
            }
            else
              this.mtuzw.mttdv(axis.mudcq);
            if (!annotationsOnly && (double) axis.mudcq.Width > 0.0)
              this.mtvtr(1, 2, drawMapLayers, noSweeping, axisIndex, axis, axis.mudcu.mtwya);
            else
              this.mtvtq(axis, 1, 2, axis.mudcu.mtwya, false, !annotationsOnly);
            axis.mudcq.Height = (float) this.mturb;
            this.mtuzw.mttdv(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
          }
          else
            return;
        }
      }
      else
      {
        // A non-sweeping axis always has one page clipped to mtvob(axis), and it is skipped when
        // it has no segments.
        axis.mudcp = this.mtvob(axis);
        int segmentIndex = axis.m_iGridSegmentIndex;
        if (segmentIndex >= 0 && segmentIndex < this.m_viewXY.mtxxk.SegmentCount)
        {
          ElvaRo.RenderingDefinitions.RectangleRD segmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(axis.mudcp.Left, this.m_viewXY.mtxxk.SegmentTops[segmentIndex], axis.mudcp.Width, this.m_viewXY.mtxxk.SegmentBottoms[segmentIndex] - this.m_viewXY.mtxxk.SegmentTops[segmentIndex]);
          this.mtuzw.mttdv(segmentClip);
        }
        else
          this.mtuzw.mttdv(axis.mudcp);
        if (axis.mudcu.mtwxz != null && 0 < axis.mudcu.mtwxz.Count)
        {
          // These four fields are saved before mtveg runs and restored after drawing, so their
          // values for this axis do not carry over to the next axis.
          int savedLeft = this.mtuyw;
          int savedRight = this.mtuyy;
          int savedMarginLeft = this.m_viewXY.m_iMarginLeft;
          int savedMarginRight = this.m_viewXY.m_iMarginRight;
          this.mtveg();
          if (annotationsOnly)
            this.mtvtq(axis, 0, 1, axis.mudcu.mtwxz, false, false);
          else
            this.mtvtr(0, 1, drawMapLayers, noSweeping, axisIndex, axis, axis.mudcu.mtwxz);
          this.mtuyw = savedLeft;
          this.mtuyy = savedRight;
          this.m_viewXY.m_iMarginLeft = savedMarginLeft;
          this.m_viewXY.m_iMarginRight = savedMarginRight;
        }
        else
          return;
      }
    }

    /// <summary>
    /// Draws the visible annotations whose behind and behindAxes flags match the arguments, once
    /// per segment with that segment's margins and clip. An annotation bound to another axis is
    /// skipped. An unbound annotation uses the first X axis's range and null segment info, and is
    /// drawn again for every segment.
    /// </summary>
    private void mtvtq(Axes.AxisX axis, int pageIndex, int pageCount, List<jjkut> segments, bool behind, bool behindAxes)
    {
      if (segments == null || 0 >= segments.Count)
        return;
      int savedLeft = this.mtuyw;
      int savedRight = this.mtuyy;
      int marginLeft = this.m_viewXY.m_iMarginLeft;
      int marginRight = this.m_viewXY.m_iMarginRight;
      // The clip in place on entry is restored at the end, because drawing with each segment's
      // clip would otherwise leave the last segment's clip in place.
      RectangleRD savedClip = this.mtuzw.mttdu();
      bool splitSegments = axis.mudds(pageIndex);
      for (int index = 0; index < segments.Count; ++index)
      {
        jjkut segment = segments[index];
        // Each segment sets the margins to its own bounds. Example: width 1000 and a segment
        // spanning 100 to 400 give a left margin of 100 and a right margin of 600.
        this.mtuyw = this.m_viewXY.m_iMarginLeft = (int) segment.mtwyo.Left;
        this.mtuyy = this.m_viewXY.m_iMarginRight = (int) ((float) this.mturc - segment.mtwyo.Right);
        RectangleRD clipRect;
        // Page 0 records the segment index in mudcr and page 1 records it in mudcs. When mudds
        // splits segments for the page, the clip is the segment's column using mudcp's vertical
        // bounds for both pages; otherwise it is the whole page clip.
        if (pageIndex == 0)
        {
          axis.mudcr = index;
          if (splitSegments)
            clipRect = new RectangleRD((float) (int) segment.mtwyo.X, (float) (int) axis.mudcp.Y, (float) (int) segment.mtwyo.Width, (float) (int) axis.mudcp.Height);
          else
            clipRect = axis.mudcp;
        }
        else
        {
          axis.mudcs = index;
          if (splitSegments)
            clipRect = new RectangleRD((float) (int) segment.mtwyo.X, (float) (int) axis.mudcp.Y, (float) (int) segment.mtwyo.Width, (float) (int) axis.mudcp.Height);
          else
            clipRect = axis.mudcq;
        }
        jjkut segmentInfo = this.mtvnw(pageIndex, axis, index);
        IList<Annotations.AnnotationXY> listAnnotations = this.m_viewXY.m_listAnnotations;
        if (listAnnotations != null)
        {
          foreach (Annotations.AnnotationXY annotationXy in (IEnumerable<Annotations.AnnotationXY>) listAnnotations)
          {
            if (annotationXy.m_bVisible && annotationXy.m_bBehind == behind && annotationXy.m_bRenderBehindAxes == behindAxes)
            {
              if (annotationXy.mtwmv != null)
              {
                if ((object) annotationXy.mtwmv == (object) axis)
                  this.mtvuz(annotationXy.mtwmv.m_dMinimum, annotationXy.mtwmv.m_dMaximum, pageIndex, pageCount, clipRect, annotationXy, segmentInfo);
              }
              else
                this.mtvuz(this.m_viewXY.m_listXAxes[0].m_dMinimum, this.m_viewXY.m_listXAxes[0].m_dMaximum, pageIndex, pageCount, clipRect, annotationXy, (jjkut) null);
            }
          }
        }
      }
      this.mtuyw = savedLeft;
      this.mtuyy = savedRight;
      this.m_viewXY.m_iMarginLeft = marginLeft;
      this.m_viewXY.m_iMarginRight = marginRight;
      this.mtuzw.mttdv(savedClip);
    }

    /// <summary>
    /// Uses the same per-segment margin and clip loop as mtvtq, but draws all layers of each
    /// segment through mtvts, passing the segment's mtsha and mtshb as its minimum and maximum.
    /// mtveg and mtybv run once before the loop. The margins are restored at the end, but the clip
    /// is not.
    /// </summary>
    private void mtvtr(int pageIndex, int pageCount, bool drawMapLayers, bool noSweeping, int axisIndex, Axes.AxisX axis, List<jjkut> segments)
    {
      if (segments == null || 0 >= segments.Count)
        return;
      int savedLeft = this.mtuyw;
      int savedRight = this.mtuyy;
      int marginLeft = this.m_viewXY.m_iMarginLeft;
      int marginRight = this.m_viewXY.m_iMarginRight;
      bool splitSegments = axis.mudds(pageIndex);
      this.mtveg();
      this.m_viewXY.mtybv();
      for (int index = 0; index < segments.Count; ++index)
      {
        jjkut segment = segments[index];
        this.mtuyw = this.m_viewXY.m_iMarginLeft = (int) segment.mtwyo.Left;
        this.mtuyy = this.m_viewXY.m_iMarginRight = (int) ((float) this.mturc - segment.mtwyo.Right);
        RectangleRD clipRect;
        if (pageIndex == 0)
        {
          axis.mudcr = index;
          if (splitSegments)
            clipRect = new RectangleRD((float) (int) segment.mtwyo.X, (float) (int) axis.mudcp.Y, (float) (int) segment.mtwyo.Width, (float) (int) axis.mudcp.Height);
          else
            clipRect = axis.mudcp;
        }
        else
        {
          axis.mudcs = index;
          if (splitSegments)
            clipRect = new RectangleRD((float) (int) segment.mtwyo.X, (float) (int) axis.mudcp.Y, (float) (int) segment.mtwyo.Width, (float) (int) axis.mudcp.Height);
          else
            clipRect = axis.mudcq;
        }
        this.mtvts(pageIndex, pageCount, drawMapLayers, noSweeping, axisIndex, segment.mtsha, segment.mtshb, segment.mtsha, clipRect, axis, index);
      }
      this.mtuyw = savedLeft;
      this.mtuyy = savedRight;
      this.m_viewXY.m_iMarginLeft = marginLeft;
      this.m_viewXY.m_iMarginRight = marginRight;
    }

    /// <summary>
    /// Draws one segment from back to front. On sweeping frames mtvve runs first. Then come the
    /// annotations behind the series and the axes, the width check, the layers for feature byte 8,
    /// the map, the series, and finally the front annotations that sit behind the axes.
    /// </summary>
    private void mtvts(int pageIndex, int pageCount, bool drawMapLayers, bool noSweeping, int axisIndex, double minimum, double maximum, double segmentStart, RectangleRD clipRect, Axes.AxisX axis, int segmentIndex)
    {
      int savedWidth = this.mturc;
      int savedLeft = this.mtuyw;
      int savedRight = this.mtuyy;
      bool splitSegments = axis.mudds(pageIndex);
      jjkut segment = this.mtvnw(pageIndex, axis, segmentIndex);
      if (!noSweeping)
      {
        this.mtvve(axis, pageIndex, pageCount, minimum, maximum, axisIndex, segment);
        this.mtuzw.mttdv(clipRect);
      }
      this.mtvtq(axis, minimum, maximum, pageIndex, pageCount, clipRect, true, true, segment);
      // A clip narrower than 1 pixel ends the segment after the first annotation layer, with width
      // and margins restored.
      if ((double) clipRect.Width < 1.0)
      {
        this.mturc = savedWidth;
        this.mtuyw = savedLeft;
        this.mtuyy = savedRight;
        this.m_viewXY.m_iMarginLeft = this.mtuyw;
        this.m_viewXY.m_iMarginRight = this.mtuyy;
      }
      else
      {
        this.mtvtq(axis, minimum, maximum, pageIndex, pageCount, clipRect, false, true, segment);
        if (this._featureNumbers[8] > (byte) 0)
        {
          this.mtuzw.mttdv(clipRect);
          this.mtvui(axis, minimum, maximum, true, pageIndex);
          this.mtuzw.mttdv(clipRect);
          this.mtvvg(axis, jjkrn.mttms, minimum, maximum, pageIndex, clipRect);
          this.mtvse(false, axis, jjkrn.mttms, minimum, maximum, pageIndex, clipRect, segmentIndex);
          this.mtvuy(axis, jjkrn.mttms, pageIndex, clipRect);
          this.mtvvj(axis, minimum, maximum, pageIndex, clipRect, true, splitSegments);
          // This test holds only for single-page drawing: pageCount 1 with pageIndex 0. With two
          // sweeping pages, mtvuu runs for neither page.
          if (pageIndex != 1 && pageCount != 2)
            this.mtvuu(axis, clipRect, segment);
        }
        this.mtuzw.mttdv(clipRect);
        // Map layers are drawn here only when mtvto did not already draw them per axis.
        if (drawMapLayers)
        {
          if (this._featureNumbers[8] > (byte) 0)
            this.mtvwv(axis, minimum, maximum, pageIndex, segmentStart, pageCount, splitSegments);
          if (this._featureNumbers[9] > (byte) 0)
            this.mtvuc(axis);
          if (pageIndex != 1 && pageCount != 2)
            this.mtuzw.mttdv(clipRect);
        }
        if (this._featureNumbers[8] > (byte) 0)
        {
          this.mtvur(axis, minimum, maximum, pageIndex, segmentStart, pageCount, false);
          this.mtvum(axis, minimum, maximum, pageIndex, segmentStart, pageCount, true);
          this.mtvun(axis, minimum, maximum, pageIndex, segmentStart, pageCount);
          // The three series lists are converted by jjkrh.mttjr and drawn in this fixed order,
          // between the two mtvum calls.
          this.mtvuo(jjkrh.mttjr(this.m_viewXY.m_listSampleDataBlockSeries), axis, minimum, maximum, pageIndex, pageCount);
          this.mtvuo(jjkrh.mttjr(this.m_viewXY.m_listLiteLineSeries), axis, minimum, maximum, pageIndex, pageCount);
          this.mtvuo(jjkrh.mttjr(this.m_viewXY.m_listLiteFreeformLineSeries), axis, minimum, maximum, pageIndex, pageCount);
          this.mtvnz(axis, minimum, maximum, pageIndex, pageCount, true);
          this.mtvum(axis, minimum, maximum, pageIndex, segmentStart, pageCount, false);
          this.mtvvj(axis, minimum, maximum, pageIndex, clipRect, false, splitSegments);
          this.mtvuy(axis, jjkrn.mttmt, pageIndex, clipRect);
          // fullHeightClip keeps the segment's horizontal bounds but spans from 0 to mturb, so
          // mtvuj and mtvui(false) can draw outside the graph's vertical bounds.
          RectangleRD fullHeightClip = new RectangleRD(clipRect.X, 0.0f, clipRect.Width, (float) this.mturb);
          this.mtuzw.mttdv(clipRect);
          this.mtvse(false, axis, jjkrn.mttmt, minimum, maximum, pageIndex, clipRect, segmentIndex);
          this.mtvvg(axis, jjkrn.mttmt, minimum, maximum, pageIndex, clipRect);
          foreach (jjkoa layer in this.m_viewXY.mtxxd)
            this.mtvvi(clipRect, layer);
          this.mtuzw.mttdv(fullHeightClip);
          this.mtvuj(axis, minimum, maximum, pageIndex);
          this.mtuzw.mttdv(fullHeightClip);
          this.mtvui(axis, minimum, maximum, false, pageIndex);
          this.mtvtq(axis, minimum, maximum, pageIndex, pageCount, clipRect, true, false, segment);
        }
        // The clip is cleared. The view margins are set from the restored mtuyw and mtuyy, not
        // from their own saved values.
        this.mtuzw.mttdv(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
        this.mturc = savedWidth;
        this.mtuyw = savedLeft;
        this.mtuyy = savedRight;
        this.m_viewXY.m_iMarginLeft = this.mtuyw;
        this.m_viewXY.m_iMarginRight = this.mtuyy;
      }
    }
  }
}
