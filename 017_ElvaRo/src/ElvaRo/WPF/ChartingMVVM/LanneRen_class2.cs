/*
 * Builds, shifts and draws stock-series geometry and draws constant lines and bands for one page
 * of an XY view. The page argument picks between two storage sets: page 0 uses per-layer holders
 * chosen by muady, and other pages use flat lists. UpdateStockSeriesGeometry writes a series' low,
 * high and body geometry and its point-coordinate arrays into the set for the given page.
 * RenderStockSeries later reads entry 0 of each of those lists, so an update must come before the
 * render for the same page and layer. Constant lines and bands are walked in list order or by
 * ZIndex, filtered by render layer and x axis. They both set clip and antialias state on the
 * shared m_rd renderer.
 */
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
  public sealed partial class LanneRen
  {
    /// <summary>
    /// Chooses between a full rebuild of the page's geometry and a shift of the stored geometry by
    /// a pixel scroll offset, then writes the results back. The method ends by storing maximum in
    /// muajn, and the next call measures the shift from that value.
    /// </summary>
    private void UpdateStockSeriesGeometry(StockSeries series, double minimum, double maximum, int page, double startValue)
    {
      // muegn is asked to resolve the axes when either one is missing. The second check returns
      // early if they are still missing, so no later line dereferences a null axis.
      if (series.mtwmv == null || series.mtwmw == null)
        series.muegn(this.m_viewXY);
      if (series.mtwmv == null || series.mtwmw == null)
        return;
      bool shiftOnly = false;
      float scrollOffset = 0.0f;
      Axes.AxisX xAxis = series.mtwmv;
      // The per-page flag in mtzrs is only raised here for page 0. It seeds rebuild and is cleared
      // again once a rebuild runs.
      if (xAxis.mudds(page) && page == 0 && !(0 > xAxis.mudcr))
        series.mtzrs[page] = true;
      bool rebuild = series.mtzrs[page];
      int layer = series.muady();
      // Page 0 also forces a rebuild when the low and high holders are both empty or start with
      // null. When muaqb is set, both style clauses demand a non-empty, non-null body holder, so
      // muaqb alone decides that test.
      if (page == 0)
      {
        if (series.muapm[layer].mtwzb.Count + series.muapl[layer].mtwzb.Count < 1
          || 0 < series.muapm[layer].mtwzb.Count && series.muapm[layer].mtwzb[0] == null
          || 0 < series.muapl[layer].mtwzb.Count && series.muapl[layer].mtwzb[0] == null
          || series.muaqb && series.m_style == StockStyle.OptimizedCandleStick && (series.muapn[layer].mtwzb.Count < 1 || series.muapn[layer].mtwzb[0] == null)
          || series.muaqb && series.m_style != StockStyle.OptimizedCandleStick && (series.muapn[layer].mtwzb.Count < 1 || series.muapn[layer].mtwzb[0] == null))
          rebuild = true;
      }
      else if (series.muapp.Count + series.muapo.Count < 1 || series.muaqb && series.m_style == StockStyle.OptimizedCandleStick && series.muapq.Count < 1)
        rebuild = true;
      // Only an axis with mudct and at least one point enters this test; muapd - 1 indexes the
      // last point. For example, muapx 100 and a last point at 105 set behindLastPoint, and
      // drawing restarts from 100 instead of the caller's startValue.
      double lastPointValue = -1.0;
      bool behindLastPoint = false;
      if (xAxis.mudct && series.muapd > 0)
      {
        lastPointValue = xAxis.DateTimeToAxisValue(series.m_aDataPoints[series.muapd - 1].Date);
        if (series.muapx < lastPointValue)
        {
          behindLastPoint = true;
          startValue = series.muapx;
        }
      }
      series.mtups = series.IsHighlighted();
      if (rebuild || behindLastPoint)
      {
        // The rebuild path records the start value and clears the page flag so the next call can
        // shift instead. firstIndex and offset stay 0 for every page. Any page other than 0 or 1
        // keeps previousEnd at 0.
        series.muaqc = startValue;
        series.mtzrs[page] = false;
        int firstIndex = 0;
        double previousEnd = 0.0;
        if (page == 0)
        {
          firstIndex = 0;
          previousEnd = series.muapx;
        }
        else if (page == 1)
        {
          firstIndex = 0;
          previousEnd = series.muapy;
        }
        double offset = 0.0;
        // previousEnd is captured before mtzzr and currentEnd is read after it, so the scroll
        // offset reflects whatever end value holds once mtzzr returns.
        StockSeriesPointCoordinates[] seriesPointCoordinates = series.mtzzr(minimum, maximum, this.mturc, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, page, startValue, firstIndex, offset);
        double currentEnd = page != 0 ? series.muapy : series.muapx;
        // The offset is the pixel distance between the old and new end values as mapped by mtyav,
        // for example 300 - 280 = 20. When behindLastPoint is set, the previous maximum muajn and
        // the new maximum are used instead.
        if (xAxis.mudct && previousEnd != double.MinValue && xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
          scrollOffset = !behindLastPoint ? xAxis.mtyav(previousEnd, false, (jjkut) null) - xAxis.mtyav(currentEnd, false, (jjkut) null) : xAxis.mtyav(series.muajn, false, (jjkut) null) - xAxis.mtyav(maximum, false, (jjkut) null);
        // A null coordinate array leaves the stored coordinates untouched.
        if (seriesPointCoordinates != null)
          series.mtwyz(page, ref seriesPointCoordinates);
      }
      else if (xAxis.mudct)
      {
        // With no rebuild, a scrolling axis moves by the pixel distance from the last maximum to
        // the new one, passed through mtvrx. shiftOnly is set for every mode on an mudct axis, but
        // it is only read inside the scrolling branch of page 0.
        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
        {
          scrollOffset = xAxis.mtyav(series.muajn, false, (jjkut) null) - xAxis.mtyav(maximum, false, (jjkut) null);
          scrollOffset = this.mtvrx(series, scrollOffset);
        }
        shiftOnly = true;
      }
      // Results start as null, and only non-null ones are written back, so a null return keeps the
      // old holder contents.
      jjksk lowGeometry = (jjksk) null;
      jjksk highGeometry = (jjksk) null;
      jjksk bodyGeometry = (jjksk) null;
      StockSeriesPointCoordinates[] p = (StockSeriesPointCoordinates[]) null;
      if (page == 0)
      {
        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
        {
          // The shift path translates the existing geometry with mudyb. It takes the first
          // coordinate array out of muapr[layer], so that list must hold at least one array,
          // shifts it in place by ref and re-adds it below.
          if (shiftOnly)
          {
            lowGeometry = this.m_rd.mudyb(series.muapl[layer].mtwzb, scrollOffset);
            highGeometry = this.m_rd.mudyb(series.muapm[layer].mtwzb, scrollOffset);
            bodyGeometry = this.m_rd.mudyb(series.muapn[layer].mtwzb, scrollOffset);
            p = series.muapr[layer][0];
            series.muapr[layer].Clear();
            series.muaqx(ref p, scrollOffset);
          }
          else
          {
            // A previous maximum beyond the new one zeroes the offset, so mtqhv applies no
            // horizontal movement in that case.
            if (series.muajn > maximum)
              scrollOffset = 0.0f;
            lowGeometry = this.m_rd.mtqhv(series.muapl[layer].mtwzb, scrollOffset, true);
            highGeometry = this.m_rd.mtqhv(series.muapm[layer].mtwzb, scrollOffset, true);
            bodyGeometry = this.m_rd.mtqhv(series.muapn[layer].mtwzb, scrollOffset, true);
            p = series.muaqy(series.muapr[layer], scrollOffset);
          }
          // muaqw receives the same offset after either scrolling sub-path.
          series.muaqw(scrollOffset);
        }
        else
        {
          // Non-scrolling modes call the mtqhv overload that takes false instead of an offset. The
          // coordinates still go through muaqy with the offset, which is 0 on this path.
          lowGeometry = this.m_rd.mtqhv(series.muapl[layer].mtwzb, false, true);
          highGeometry = this.m_rd.mtqhv(series.muapm[layer].mtwzb, false, true);
          bodyGeometry = this.m_rd.mtqhv(series.muapn[layer].mtwzb, false, true);
          p = series.muaqy(series.muapr[layer], scrollOffset);
        }
        // Page 0 results are written into each layer holder through mtwyz, while other pages
        // append to flat lists.
        if (lowGeometry != null)
          series.muapl[layer].mtwyz(lowGeometry);
        if (highGeometry != null)
          series.muapm[layer].mtwyz(highGeometry);
        if (bodyGeometry != null)
          series.muapn[layer].mtwyz(bodyGeometry);
        if (p != null)
          series.muapr[layer].Add(p);
      }
      else
      {
        // Pages other than 0 mirror the page 0 logic but have no shift-only branch, so the stored
        // geometry is always re-created through mtqhv.
        if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
        {
          lowGeometry = this.m_rd.mtqhv(series.muapo, scrollOffset, true);
          highGeometry = this.m_rd.mtqhv(series.muapp, scrollOffset, true);
          bodyGeometry = this.m_rd.mtqhv(series.muapq, scrollOffset, true);
          series.muaqw(scrollOffset);
          p = series.muaqy(series.muaps, scrollOffset);
        }
        else
        {
          lowGeometry = this.m_rd.mtqhv(series.muapo, false, true);
          highGeometry = this.m_rd.mtqhv(series.muapp, false, true);
          bodyGeometry = this.m_rd.mtqhv(series.muapq, false, true);
          p = series.muaqy(series.muaps, scrollOffset);
        }
        if (lowGeometry != null)
          series.muapo.Add(lowGeometry);
        if (highGeometry != null)
          series.muapp.Add(highGeometry);
        if (bodyGeometry != null)
          series.muapq.Add(bodyGeometry);
        if (p != null)
          series.muaps.Add(p);
      }
      // This maximum becomes the reference for the next call's offset and for the
      // behind-last-point offset.
      series.muajn = maximum;
    }

    /// <summary>
    /// Sets the clip, draws the stored low and high geometry, then draws the bodies. With muaqb
    /// set, CandleStick draws one rectangle per point and OptimizedCandleStick draws the stored
    /// body geometry. With muaqb clear, rectangles are drawn with per-point widths and colors.
    /// </summary>
    private void RenderStockSeries(int page, StockSeries series, RectangleRD clipRect)
    {
      // Segment clipping applies only to Stacked or Segmented layouts. The layout falls back to
      // Layered when the view has no axis layout. The segment rectangle spans the full clip width
      // and the axis segment's top and height.
      if (series.m_bLimitYToStackSegment)
      {
        float yTop = 0.0f;
        float yHeight = 0.0f;
        series.mtwmw.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
        YAxesLayout layout = YAxesLayout.Layered;
        if (this.m_viewXY.m_axisLayout != null)
          layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
        if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
        {
          RectangleRD segmentRect = new RectangleRD(clipRect.Left, yTop, clipRect.Width, yHeight);
          clipRect.mtsnm(segmentRect);
          this.m_rd.mttdv(segmentRect);
        }
        else
          this.m_rd.mttdv(clipRect);
      }
      else
        this.m_rd.mttdv(clipRect);
      // Each draw is guarded by count checks, so a series that was never updated draws nothing
      // here.
      int layer = series.muady();
      if (page == 0)
      {
        if (0 < series.muapl.Count && 0 < series.muapl[layer].mtwzb.Count)
          this.m_rd.mttde(series.muapl[layer].mtwzb[0]);
        if (0 < series.muapm.Count && 0 < series.muapm[layer].mtwzb.Count)
          this.m_rd.mttde(series.muapm[layer].mtwzb[0]);
      }
      else
      {
        if (0 < series.muapo.Count)
          this.m_rd.mttde(series.muapo[0]);
        if (0 < series.muapp.Count)
          this.m_rd.mttde(series.muapp[0]);
      }
      // With muaqb set, any style other than CandleStick and OptimizedCandleStick draws only the
      // low and high geometry.
      if (series.muaqb)
      {
        if (series.m_style == StockStyle.CandleStick)
        {
          // The series Fill objects are shared settings, so their two colors are swapped for the
          // series' up or down colors only for the duration of each point's draw, then restored.
          StockSeriesPointCoordinates[] seriesPointCoordinates = null;
          if (page == 0 && 0 < series.muapr.Count && 0 < series.muapr[layer].Count)
            seriesPointCoordinates = series.muapr[layer][0];
          else if (page == 1 && 0 < series.muaps.Count)
            seriesPointCoordinates = series.muaps[0];
          // Without coordinates the method returns, leaving only the low and high geometry drawn.
          if (seriesPointCoordinates == null)
            return;
          for (int count = seriesPointCoordinates.Length, index = 0; index < count; ++index)
          {
            StockSeriesPointCoordinates seriesPointCoordinate = seriesPointCoordinates[index];
            PointFloat gradientCenter = new PointFloat(0.5f, 0.5f);
            Fill fill = seriesPointCoordinate.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
            ColorRD mtsnw = fill.mtsnw;
            ColorRD mtuot = fill.mtuot;
            fill.mtsnw = seriesPointCoordinate.CloseAboveOpen ? series.muapt : series.muapv;
            fill.mtuot = seriesPointCoordinate.CloseAboveOpen ? series.muapu : series.muapw;
            this.mtvpu(seriesPointCoordinate.Range, gradientCenter, fill, true, clipRect, 0.0, series.m_border.Style, (float) series.m_border.m_dWidth, series.m_border.mtubx, series.m_border.mtuby, series.m_aClipAreas != null);
            fill.mtsnw = mtsnw;
            fill.mtuot = mtuot;
          }
          // The early return keeps the OptimizedCandleStick branch from also running for
          // CandleStick.
          return;
        }
        if (series.m_style == StockStyle.OptimizedCandleStick)
        {
          if (page == 0)
          {
            if (0 < series.muapn.Count && 0 < series.muapn[layer].mtwzb.Count)
              this.m_rd.mttde(series.muapn[layer].mtwzb[0]);
          }
          else if (0 < series.muapq.Count)
            this.m_rd.mttde(series.muapq[0]);
        }
      }
      else
      {
        // With muaqb clear, each body is re-centred on its original rectangle with the per-index
        // width from muaqd. For example, X 10, Width 8 and a stored width of 4 give X 12 and Width
        // 4, keeping the centre at 14. muaqd and the four color arrays must be at least as long as
        // the coordinate array.
        StockSeriesPointCoordinates[] seriesPointCoordinates = null;
        if (page == 0 && 0 < series.muapr.Count && 0 < series.muapr[layer].Count)
          seriesPointCoordinates = series.muapr[layer][0];
        else if (page == 1 && 0 < series.muaps.Count)
          seriesPointCoordinates = series.muaps[0];
        if (seriesPointCoordinates == null)
          return;
        for (int count = seriesPointCoordinates.Length, index = 0; index < count; ++index)
        {
          StockSeriesPointCoordinates seriesPointCoordinate = seriesPointCoordinates[index];
          PointFloat gradientCenter = new PointFloat(0.5f, 0.5f);
          Fill fill = seriesPointCoordinate.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
          ColorRD mtsnw = fill.mtsnw;
          ColorRD mtuot = fill.mtuot;
          RectangleRD range = seriesPointCoordinates[index].Range;
          range.X = range.X + range.Width / 2f - series.muaqd[index] / 2f;
          range.Width = series.muaqd[index];
          if (seriesPointCoordinate.CloseAboveOpen)
          {
            fill.mtsnw = ColorRD.FromArgb(series.muaqg[index]);
            fill.mtuot = ColorRD.FromArgb(series.muaqh[index]);
          }
          else
          {
            fill.mtsnw = ColorRD.FromArgb(series.muaqi[index]);
            fill.mtuot = ColorRD.FromArgb(series.muaqj[index]);
          }
          // When highlighted, both fill colors are blended at 50 with mtuqh for Blink, which also
          // counts up mtuqz, or with the mtujj default color otherwise. mtups is rewritten for
          // every point.
          if (series.IsHighlighted())
          {
            if (series.m_mouseHighlight == Highlight.Blink)
            {
              series.mtups = true;
              ++this.mtuqz;
              fill.mtsnw = fill.mtsnw.mtssg(this.mtuqh, 50.0);
              fill.mtuot = fill.mtuot.mtssg(this.mtuqh, 50.0);
            }
            else
            {
              series.mtups = true;
              fill.mtsnw = fill.mtsnw.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
              fill.mtuot = fill.mtuot.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
            }
          }
          else
            series.mtups = false;
          this.mtvpu(range, gradientCenter, fill, true, clipRect, 0.0, series.m_border.Style, (float) series.m_border.m_dWidth, series.m_border.mtubx, series.m_border.mtuby, series.m_aClipAreas != null);
          // The original colors are restored so the next point and later frames start from the
          // series settings.
          fill.mtsnw = mtsnw;
          fill.mtuot = mtuot;
        }
      }
    }

    /// <summary>
    /// Draws every visible constant line bound to xAxis on the requested layer as a horizontal line
    /// at its value. The line's geometry is cached in mtzsx and rebuilt when it is missing or when
    /// mudds(page) holds. The antialias mode read at the start is put back at the end.
    /// </summary>
    private void RenderConstantLines(Axes.AxisX xAxis, jjkrn renderLayer, int page, RectangleRD graphArea)
    {
      if (this.m_viewXY.m_listConstantLineSeries == null || this.m_viewXY.m_listConstantLineSeries.Count < 1)
        return;
      bool previousAntialias = this.m_rd.mttem();
      float yTop = 0.0f;
      float yHeight = 0.0f;
      bool excluded = false;
      YAxesLayout layout = YAxesLayout.Layered;
      if (this.m_viewXY.m_axisLayout != null)
        layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
      // OrderBy is a stable sort, so lines with equal ZIndex keep their list order.
      foreach (ConstantLine constantLine in this.m_viewXY.m_bApplyZIndex ? this.m_viewXY.m_listConstantLineSeries.OrderBy(line => line.ZIndex) : (IEnumerable<ConstantLine>) this.m_viewXY.m_listConstantLineSeries)
      {
        // Lines without both axis indexes, or hidden lines, are skipped silently. Every other line
        // must pass mtybr, even when it belongs to another x axis, or a ChartException is thrown.
        if (constantLine.m_iAssignXAxisIndex >= 0 && constantLine.m_iAssignYAxisIndex >= 0 && constantLine.m_bVisible)
        {
          if (!constantLine.muant(this.m_viewXY))
            constantLine.muegn(this.m_viewXY);
          if (!this.m_viewXY.mtybr((SeriesBaseXY) constantLine))
            throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(85911), false);
          if (constantLine.mtwmv == xAxis)
          {
            if (!this.m_viewXY.mtybs((SeriesBaseXY) constantLine))
              throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(85973), false);
            // Behind lines are drawn only on the mtmst layer and front lines only on mttmt. This
            // is the same split that RenderBands uses.
            if (constantLine.m_bIsBehind && renderLayer == jjkrn.mtmst || !constantLine.m_bIsBehind && renderLayer == jjkrn.mttmt)
            {
              Axes.AxisY yAxis = constantLine.mtwmw;
              yAxis.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
              constantLine.muaob(ref excluded);
              if (!excluded)
              {
                // A highlight-state change or an active highlight passes the cached geometry to
                // jjksk.mttrk, which is the same call used before a rebuild.
                if (constantLine.mtwlw != jjkrz.mtwep && constantLine.m_mouseHighlight != Highlight.None || constantLine.mtwlw != constantLine.mtwlx || constantLine.IsHighlighted())
                  jjksk.mttrk(ref constantLine.mtzsx);
                this.m_rd.mtten(constantLine.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                // gap stays -1 unless mudcy.mtwyn is a valid index into muddg.
                float gap = -1f;
                bool reversed = xAxis.m_bReversed;
                if (0 <= xAxis.mudcy.mtwyn)
                  gap = (float) xAxis.muddg[xAxis.mudcy.mtwyn].m_dGap;
                float left = page == 0 ? (float) constantLine.mtwmv.mudcp.Left : (float) constantLine.mtwmv.mudcq.Left;
                float right = page == 0 ? (float) constantLine.mtwmv.mudcp.Right : (float) constantLine.mtwmv.mudcq.Right;
                bool flag = xAxis.mudds(page);
                // The non-short-circuit | evaluates both sides. A rebuild happens when no geometry
                // is cached or the page flag from mudds is set.
                if (constantLine.mtzsx == null | flag)
                {
                  if (constantLine.mtzsx != null)
                    jjksk.mttrk(ref constantLine.mtzsx);
                  float y = (float) MathRoutines.mtwlg(yAxis.mucxg(constantLine.m_dValue, yTop, yHeight));
                  if (xAxis.mudcy != null)
                  {
                    if (flag)
                    {
                      // On a flagged page the x extent runs from the edge remembered in mtzon to
                      // the current mtwyo edge plus gap. For example, Right 400 and gap 5 give
                      // right 405, which is stored, and the next call's left starts at 405. When
                      // mtzom is set, the default axis edge is used instead of mtzon.
                      if (reversed)
                      {
                        if (!constantLine.mtzom)
                          right = (float) constantLine.mtzon;
                        left = (int) ((double) xAxis.mudcy.mtwyo.Left - (double) gap);
                        constantLine.mtzon = (int) left;
                      }
                      else
                      {
                        if (!constantLine.mtzom)
                          left = (float) constantLine.mtzon;
                        right = (float) ((double) xAxis.mudcy.mtwyo.Right + (double) gap);
                        constantLine.mtzon = (int) right;
                      }
                    }
                  }
                  // Both branches build the same bounds: the top is y minus half the width,
                  // truncated. For example, y 100 and width 3 give top 98 and height 3. The
                  // horizontal span runs from mturn over mturc - mturn - mturo.
                  if (page == 0)
                    constantLine.mtznt = new RectangleRD((float) this.mturn, (float) (int) ((double) y - constantLine.m_lineStyle.m_dWidth / 2.0), (float) (this.mturc - this.mturn - this.mturo), (float) (int) constantLine.m_lineStyle.m_dWidth);
                  else
                    constantLine.mtznt = new RectangleRD((float) this.mturn, (float) (int) ((double) y - constantLine.m_lineStyle.m_dWidth / 2.0), (float) (this.mturc - this.mturn - this.mturo), (float) (int) constantLine.m_lineStyle.m_dWidth);
                  // A highlighted line is drawn 2 units wider, with its color blended at 50 with
                  // mtuqh for Blink or with the default color otherwise. Both variants span from
                  // mtuyw to mturc - mtuyy.
                  if (constantLine.IsHighlighted())
                  {
                    ColorRD colorRd = jjkrh.mttis(DefaultColors.mtujj);
                    float extraWidth = 0.0f;
                    if (constantLine.m_mouseHighlight == Highlight.Blink)
                    {
                      constantLine.mtups = true;
                      colorRd = this.mtuqh;
                      ++this.mtuqz;
                      extraWidth = 2f;
                    }
                    else
                    {
                      constantLine.mtups = true;
                      colorRd = jjkrh.mttis(DefaultColors.mtujj);
                      extraWidth = 2f;
                    }
                    constantLine.mtzsx = this.m_rd.mudwd(new PointFloat[2]
                    {
                      new PointFloat((float) this.mtuyw, y),
                      new PointFloat((float) (this.mturc - this.mtuyy), y)
                    }, false, (float) ((double) constantLine.m_lineStyle.m_dWidth + (double) extraWidth), jjkrh.mttmf(constantLine.m_lineStyle.m_enumPattern), constantLine.m_lineStyle.m_iPatternScale, (jjkmx) constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.mtsnw.mtssg(colorRd, 50.0).mtssf(), constantLine.m_lineStyle.mtwja, true, false, true);
                  }
                  else
                  {
                    constantLine.mtups = false;
                    constantLine.mtzsx = this.m_rd.mudwd(new PointFloat[2]{ new PointFloat((float) this.mtuyw, y), new PointFloat((float) (this.mturc - this.mtuyy), y) }, false, (float) constantLine.m_lineStyle.m_dWidth, jjkrh.mttmf(constantLine.m_lineStyle.m_enumPattern), constantLine.m_lineStyle.m_iPatternScale, (jjkmx) constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.mtsnw.mtssf(), constantLine.m_lineStyle.mtwja, true, false, true);
                  }
                }
                // The clip keeps graphArea's vertical extent but uses the computed left and right.
                // mtzom is cleared so that later flagged calls continue from mtzon.
                RectangleRD lineArea = graphArea;
                lineArea.X = left;
                lineArea.Width = right - left;
                constantLine.mtzom = false;
                if (constantLine.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                {
                  RectangleRD segmentRect = new RectangleRD(lineArea.Left, yTop, lineArea.Width, yHeight);
                  segmentRect.mtsnm(graphArea);
                  this.m_rd.mttdv(segmentRect);
                }
                else
                  this.m_rd.mttdv(lineArea);
                // With clip areas set, an extra clip geometry from mtvoc is applied and then
                // handed to jjksk.mtsbk. The matching mttdk after the draw only runs in this case.
                if (constantLine.m_aClipAreas != null)
                {
                  this.m_rd.mttdh(this.mtuuc, 0);
                  this.m_rd.mttdg(this.mtuyl);
                  jjksk clipGeometry = this.mtvoc(constantLine, xAxis.m_dMinimum, xAxis.m_dMaximum, yTop, yHeight);
                  this.m_rd.mtteq(clipGeometry);
                  jjksk.mtsbk(clipGeometry);
                }
                else
                  constantLine.muanm = (jjksk) null;
                this.m_rd.mttde(constantLine.mtzsx);
                if (constantLine.m_aClipAreas != null)
                  this.m_rd.mttdk();
                // Geometry built on a flagged page is released right after drawing, so the next
                // flagged call rebuilds it.
                if (flag)
                  jjksk.mttrk(ref constantLine.mtzsx);
              }
            }
          }
        }
      }
      this.m_rd.mtten(previousAntialias);
    }

    /// <summary>
    /// Draws every visible band bound to xAxis on the requested layer. X-bound bands outside the
    /// minimum to maximum range are skipped. The mturc, mtuyw and mtuyy fields are saved and
    /// restored at the end, and the margins are copied back to the view. Two of the throw paths
    /// restore them first as well.
    /// </summary>
    private void RenderBands(bool renderDirect, Axes.AxisX xAxis, jjkrn renderLayer, double minimum, double maximum, int page, RectangleRD graphArea, int segmentIndex = -1)
    {
      bool excluded = false;
      int savedWidth = this.mturc;
      int savedMarginLeft = this.mtuyw;
      int savedMarginRight = this.mtuyy;
      jjkut segment = (jjkut) null;
      // A non-negative segmentIndex picks a segment from mtwxz for page 0 or mtwya otherwise. The
      // default of -1 leaves it null.
      if (0 <= segmentIndex)
        segment = page != 0 ? xAxis.mudcu.mtwya[segmentIndex] : xAxis.mudcu.mtwxz[segmentIndex];
      YAxesLayout layout = YAxesLayout.Layered;
      if (this.m_viewXY.m_axisLayout != null)
        layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
      // The cache is used only for indirect rendering when mtuzv exists and its mttbd state is not
      // mttnl.
      bool useCache = !renderDirect && this.mtuzv != null && !(this.mtuzv.mttbd == jjkrr.mttnl);
      if (this.m_viewXY.m_listBands != null)
      {
        foreach (Band band in this.m_viewXY.m_bApplyZIndex ? this.m_viewXY.m_listBands.OrderBy(item => item.ZIndex) : (IEnumerable<Band>) this.m_viewXY.m_listBands)
        {
          // Behind bands are kept off the mttmt layer and front bands off mtmst.
          if (band.m_bVisible && (!band.m_bIsBehind || renderLayer != jjkrn.mttmt) && (band.m_bIsBehind || renderLayer != jjkrn.mtmst))
          {
            // Only the axis that the band's binding needs is resolved through muegn.
            if (band.mtwmv == null && band.m_enumBinding == AxisBinding.XAxis || band.mtwmw == null && band.m_enumBinding == AxisBinding.YAxis)
              band.muegn(this.m_viewXY);
            if (band.mtwmv == xAxis)
            {
              if (band.m_enumBinding == AxisBinding.XAxis && !this.m_viewXY.mtybr((SeriesBaseXY) band))
              {
                this.mturc = savedWidth;
                this.mtuyw = savedMarginLeft;
                this.mtuyy = savedMarginRight;
                this.m_viewXY.m_iMarginLeft = this.mtuyw;
                this.m_viewXY.m_iMarginRight = this.mtuyy;
                throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(85523), false);
              }
              // Reversed limits are swapped, for example 50 to 20 becomes 20 to 50. An X-bound
              // band is skipped when this range lies wholly outside minimum to maximum, while
              // Y-bound bands always pass.
              double valueBegin = band.m_dValueBegin;
              double valueEnd = band.m_dValueEnd;
              if (band.m_dValueEnd < band.m_dValueBegin)
              {
                valueBegin = band.m_dValueEnd;
                valueEnd = band.m_dValueBegin;
              }
              if (band.m_enumBinding != AxisBinding.XAxis || band.mtwmv == xAxis && !(maximum < valueBegin) && !(valueEnd < minimum))
              {
                if (!this.m_viewXY.mtybr((SeriesBaseXY) band))
                  throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(85618), false);
                if (!this.m_viewXY.mtybs((SeriesBaseXY) band))
                  throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(85683), false);
                if (band.m_enumBinding == AxisBinding.YAxis && !this.m_viewXY.mtybs((SeriesBaseXY) band))
                {
                  this.mturc = savedWidth;
                  this.mtuyw = savedMarginLeft;
                  this.mtuyy = savedMarginRight;
                  this.m_viewXY.m_iMarginLeft = this.mtuyw;
                  this.m_viewXY.m_iMarginRight = this.mtuyy;
                  throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(85748), false);
                }
                Axes.AxisY yAxis = band.mtwmw;
                band.muaob(ref excluded);
                if (!excluded)
                {
                  // Y-bound bands use the view's mtxxn area and X-bound bands use graphArea. In
                  // Stacked or Segmented layouts, the clip is narrowed to the y axis segment when
                  // the band requests it.
                  RectangleRD bandArea = band.m_enumBinding != AxisBinding.XAxis ? this.m_viewXY.mtxxn : graphArea;
                  RectangleRD clipRect;
                  if (yAxis != null && band.m_bLimitYToStackSegment)
                  {
                    float yTop;
                    float yHeight;
                    yAxis.GetGraphSegmentTopAndHeight(out yTop, out yHeight);
                    if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                    {
                      RectangleRD segmentRect = new RectangleRD(this.m_viewXY.mtxxn.Left, yTop, this.m_viewXY.mtxxn.Width, yHeight);
                      segmentRect.mtsnm(bandArea);
                      clipRect = segmentRect;
                    }
                    else
                      clipRect = bandArea;
                  }
                  else
                    clipRect = bandArea;
                  // The three fill colors are saved because highlighting blends them at 40 in
                  // place on the band's shared Fill. They are restored below only when mtups marks
                  // that this happened.
                  ColorRD mtsnw = band.m_fill.mtsnw;
                  ColorRD mtuot = band.m_fill.mtuot;
                  ColorRD colorRd = band.m_fill.m_bitmapFill.mtubi;
                  if (band.IsHighlighted())
                  {
                    band.mtups = true;
                    if (band.m_mouseHighlight == Highlight.Blink)
                    {
                      band.m_fill.mtsnw = band.m_fill.mtsnw.mtssg(this.mtuqh, 40.0);
                      band.m_fill.mtuot = band.m_fill.mtuot.mtssg(this.mtuqh, 40.0);
                      band.m_fill.m_bitmapFill.mtubi = band.m_fill.m_bitmapFill.mtubi.mtssg(this.mtuqh, 40.0);
                      ++this.mtuqz;
                    }
                    else
                    {
                      band.m_fill.mtsnw = band.m_fill.mtsnw.mtssg(jjkrh.mttis(DefaultColors.mtujj), 40.0);
                      band.m_fill.mtuot = band.m_fill.mtuot.mtssg(jjkrh.mttis(DefaultColors.mtujj), 40.0);
                      band.m_fill.m_bitmapFill.mtubi = band.m_fill.m_bitmapFill.mtubi.mtssg(jjkrh.mttis(DefaultColors.mtujj), 40.0);
                    }
                  }
                  else
                    band.mtups = false;
                  // For indirect rendering, the mtuzw renderer's clip is reset to
                  // RectangleRD.Empty before the band helpers run.
                  if (!renderDirect)
                    this.mtuzw.mttdv(RectangleRD.Empty);
                  // Y-bound bands need the resolved y axis, so they go to mtvsf, and all others go
                  // to mtvsg.
                  if (band.m_enumBinding == AxisBinding.YAxis)
                    this.mtvsf(band, renderDirect, xAxis, renderLayer, minimum, maximum, page, graphArea, segment, useCache, yAxis, clipRect);
                  else
                    this.mtvsg(band, renderDirect, xAxis, renderLayer, minimum, maximum, page, graphArea, segment, useCache, clipRect);
                  if (band.mtups)
                  {
                    band.m_fill.mtsnw = mtsnw;
                    band.m_fill.mtuot = mtuot;
                    band.m_fill.m_bitmapFill.mtubi = colorRd;
                  }
                }
              }
            }
          }
        }
      }
      // Restoring here undoes any change the band helpers made to the width and margin fields
      // during this call.
      this.mturc = savedWidth;
      this.mtuyw = savedMarginLeft;
      this.mtuyy = savedMarginRight;
      this.m_viewXY.m_iMarginLeft = this.mtuyw;
      this.m_viewXY.m_iMarginRight = this.mtuyy;
    }
  }
}
