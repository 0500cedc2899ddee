/*
 * Draws the X-axis-bound parts of the XY view: scale-break gap areas, X axis title texts, polygon
 * series with their titles, and line collections. It also builds clip-area masks and trims fill
 * polygons to the margin rectangle. qbukc and qbukf walk the view's series lists and keep only
 * items bound to the given axis and in the requested layer. They set the clip rectangle on the
 * renderer oapkn, may apply a mask from qbukd, and then draw. Polygon titles are placed in qbukc
 * and queued either to the auto label locator or to m_viewXY.nvjlo; qbuke draws a queued title
 * later. oapci and oapch serve as the chart's horizontal and vertical extents.
 */
#nullable disable
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Colorbar;
using ElvaRo.WinForms.Charting.Grid;
using ElvaRo.WinForms.Charting.Instruments;
using ElvaRo.WinForms.Charting.Instruments.Symbols;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesXY.SeriesCursors;
using ElvaRo.WinForms.Charting.SeriesXY.SeriesMarkers;
using ElvaRo.WinForms.Charting.SeriesXYZ;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
  public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
  {
    /// <summary>
    /// Paints the gap region of one scale break on an X axis. A null segment means the gap runs
    /// from the graph edge (left, or right when reversed) to the pixel of m_dEnd. Otherwise the gap
    /// begins at the segment's right edge (left edge when reversed) and is m_dGap pixels wide. In
    /// every branch right - x equals width, so the diagonal lines below slope at 45 degrees.
    /// </summary>
    private void qbuka(AxisX axis, tcxab segment, ScaleBreak scaleBreak)
    {
      float top = this.m_viewXY.nvjly.Y;
      float bottom = this.m_viewXY.nvjly.Bottom;
      float x = 0.0f;
      float right = 0.0f;
      float width = (float) scaleBreak.m_dGap;
      if (segment == (tcxab) null)
      {
        if (axis.m_bReversed)
        {
          right = this.m_viewXY.nvjly.Right - 1f;
          width = (float) ((double) right - axis.ctlmj(scaleBreak.m_dEnd, false, (tcxbc) null));
          x = right - width;
        }
        else
        {
          x = this.m_viewXY.nvjly.X;
          width = (float) ((double) axis.ctlmj(scaleBreak.m_dEnd, false, (tcxbc) null) - (double) x);
          right = x + width;
        }
      }
      else if (axis.m_bReversed)
      {
        x = segment.esqoo.Left - width;
        right = segment.esqoo.Left;
      }
      else
      {
        x = segment.esqoo.Right;
        // Only the non-reversed segment case is narrowed by one pixel.
        --width;
        right = x + width;
      }
      if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
      {
        RectangleRD rectangle;
        rectangle.X = x;
        rectangle.Width = width;
        rectangle.Y = this.m_viewXY.nvjly.Y;
        rectangle.Height = this.m_viewXY.nvjly.Height - 1f;
        // A break that maps to zero or negative width, for example when m_dEnd falls left of the
        // graph, draws nothing.
        if ((double) rectangle.Width <= 0.0)
          return;
        this.qbukt(rectangle, scaleBreak.m_fill, true);
      }
      else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
      {
        float dDiagonalLineSpacing = (float) scaleBreak.m_dDiagonalLineSpacing;
        // Lines start one gap above the graph top so the first slanted line already covers the top
        // corner. For example, top 10, bottom 110, gap 20 and spacing 10 give lineY = -10 and (120
        // / 10 + 1) = 13 lines, or 26 points.
        float lineY = (float) ((double) top - scaleBreak.m_dGap);
        PointFloat[] points = new PointFloat[(int) ((bottom - lineY) / dDiagonalLineSpacing + 1f) * 2];
        // Up-sloping lines end width pixels above their start, so the start is shifted down by
        // width to keep the same coverage. This shift happens after the array is sized, so the
        // line count is unchanged.
        if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
          lineY += width;
        // Points are stored as start/end pairs: (x, lineY) to (right, lineY ± width), one pair per
        // line.
        for (int index = 0; index < points.Length / 2; ++index)
        {
          points[index * 2].X = x;
          points[index * 2].Y = lineY;
          points[index * 2 + 1].X = right;
          if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
            points[index * 2 + 1].Y = lineY + width;
          else
            points[index * 2 + 1].Y = lineY - width;
          lineY += dDiagonalLineSpacing;
        }
        tcwxg gline = this.oapkn.atqeg(points, true, (float) scaleBreak.m_lineStyle.m_dWidth, (tcwte) scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale, (tcwtf) scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.nvjfd, scaleBreak.m_lineStyle.nvjfe, false, false);
        // The gap may extend past the graph area, so it is trimmed to nvjly horizontally before
        // clipping. If nothing is left, the method returns before the line object is drawn.
        if ((double) this.m_viewXY.nvjly.Right < (double) right)
          right = this.m_viewXY.nvjly.Right;
        if ((double) x < (double) this.m_viewXY.nvjly.Left)
          x = this.m_viewXY.nvjly.Left;
        if ((double) x >= (double) right)
          return;
        // The current clip is saved and restored afterwards so this narrow clip does not leak into
        // later drawing.
        RectangleRD previousClip = this.oapkn.atqeo();
        this.oapkn.atqep(new RectangleRD(x, top, right - x, bottom - top - 1f));
        this.oapkn.atqeb(gline, true);
        gline.Dispose();
        this.oapkn.atqep(previousClip);
      }
      else
      {
        // Style None is silent; any other unhandled style reports an informational
        // InvalidPropertySetting message instead of drawing.
        if (scaleBreak.m_style == AxisRangeGapStyle.None)
          return;
        this.qbtwo(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(tcxcn.pwimw(37483), (object) scaleBreak.m_style), "", false, (object) null);
      }
    }

    /// <summary>
    /// Creates the text item for an X axis title, appends its shadow texts and then the title
    /// itself to texts, and returns the title text. The vertical alignment decides which side of
    /// axisPosition the title sits on. The horizontal alignment either pins it to a margin, centres
    /// it between the margins, or places it at the axis pixel of m_dAlignToValue. With
    /// includeBorder, an outer border's width pushes the text further from the axis or margin.
    /// </summary>
    private tcwui qbukb(
      AxisX axis,
      AxisXTitle title,
      float axisPosition,
      ref List<tcwui> texts,
      bool includeBorder = false)
    {
      float y;
      int x;
      Alignment alignV;
      if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
      {
        // Bottom places the text below the axis line, m_iDistanceFromAxis plus one pixel away,
        // with Far alignment.
        y = axisPosition + (float) title.m_iDistanceFromAxis + 1f;
        alignV = Alignment.Far;
        if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          y += (float) title.m_border.m_dWidth;
      }
      else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
      {
        y = axisPosition;
        alignV = Alignment.Center;
      }
      else
      {
        // Any other vertical alignment mirrors the Bottom case above the axis line, with Near
        // alignment.
        y = axisPosition - (float) title.m_iDistanceFromAxis - 1f;
        alignV = Alignment.Near;
        if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          y -= (float) title.m_border.m_dWidth;
      }
      Alignment alignH;
      if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
      {
        x = this.m_viewXY.m_iMarginLeft + 1;
        alignH = Alignment.Far;
        if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          x += (int) title.m_border.m_dWidth;
      }
      else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
      {
        // Midpoint between the left margin and the right edge of the graph. For example, margins
        // 50 and 30 with oapci 630 give (50 + 630 - 30) / 2 = 325.
        x = (this.m_viewXY.m_iMarginLeft + this.oapci - this.m_viewXY.m_iMarginRight) / 2;
        alignH = Alignment.Center;
      }
      else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
      {
        x = this.oapci - this.m_viewXY.m_iMarginRight - 1;
        alignH = Alignment.Near;
        if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          x -= (int) title.m_border.m_dWidth;
      }
      else
      {
        // The remaining horizontal alignment follows a data value, so the title moves when the
        // axis is scrolled or zoomed.
        x = (int) axis.ValueToCoord(title.m_dAlignToValue, true);
        alignH = Alignment.Center;
      }
      // Y is rounded by adding 0.5 and truncating, for example 12.6 becomes 13. X is already an
      // integer.
      PointFloat position = new PointFloat((float) x, (int) (y + 0.5f));
      // When nvjfy is set, qbukk supplies the position and may rewrite both alignments, overriding
      // everything computed above.
      if (title.nvjfy)
        position = this.qbukk(title, ref alignV, ref alignH);
      tcwui text = new tcwui((object) title, (object) title, title.m_strTitleText, position, title.nvjet, title.nvjes, (tcwsy) alignH, (tcwsy) alignV, title.m_dAngle, ref title.nvjtv);
      // Highlighting applies only to the title held in m_viewXY.nvjjj.njfqu, and only when its
      // m_mouseHighlight is non-zero.
      if ((object) title == (object) this.m_viewXY.nvjjj.njfqu && title.m_mouseHighlight != 0)
        text.fppvs = this.qbuen(title);
      text.fppvw = this.oapfv(title.m_strTitleText, title.nvjet);
      // Shadow texts go into the list before the title, so the title comes after them in draw
      // order.
      texts.AddRange(title.m_shadow.ufraw(text));
      texts.Add(text);
      return text;
    }

    /// <summary>
    /// Draws the polygon series bound to the given X axis for one layer. Pass 0 clears the queued
    /// title list nvjlo and draws only series marked m_bBehind; any other pass draws only the rest.
    /// For each drawn series it sets the clip, optionally masks by clip areas, fills the triangles,
    /// draws the border, and then places the title. Series that are hidden or not drawn report
    /// their title to the label locator's onthw.
    /// </summary>
    private void qbukc(
      AxisX axis,
      tcwxu pass,
      double minimum,
      double maximum,
      int layer,
      RectangleRD clipRect)
    {
      if (pass == 0)
        this.m_viewXY.nvjlo.Clear();
      int count = this.m_viewXY.m_listPolygonSeries != null ? this.m_viewXY.m_listPolygonSeries.Count : 0;
      if (count < 1)
        return;
      RectangleRD graphRect = new RectangleRD(clipRect.Location, clipRect.Size);
      YAxesLayout yaxesLayout = YAxesLayout.Layered;
      if (this.m_viewXY.m_axisLayout != null)
        yaxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
      for (int index = 0; index < count; ++index)
      {
        PolygonSeries series = this.m_viewXY.m_listPolygonSeries[index];
        // Series with a negative X or Y axis index are skipped entirely, without raising an
        // exception.
        if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
        {
          if (!series.fofpu(this.m_viewXY))
            series.ysrit(this.m_viewXY);
          // An index that rovpr or rovps rejects throws ChartException and aborts drawing of all
          // remaining series.
          if (!this.m_viewXY.rovpr(series))
            throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(37445), false);
          if (!this.m_viewXY.rovps(series))
            throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(37627), false);
          if (series.nvjfz != null && series.nvjga != null)
          {
            if (pass == 0)
            {
              if (!series.m_bBehind)
                continue;
            }
            else if (series.m_bBehind)
              continue;
            if (!series.m_bVisible)
            {
              this.m_viewXY.m_autoLabelLocator.onthw(series.m_title);
              continue;
            }
            bool skip = false;
            series.fofqd(ref skip);
            // Draws only when the series' nvjfz is this very axis object and fofqd did not set
            // skip.
            if (!((object) series.nvjfz != (object) axis | skip))
            {
              AxisY axisY = series.nvjga;
              // clipRect is reset from the saved graph rectangle for each series, because a
              // previous series may have narrowed it to its stack segment.
              clipRect = graphRect;
              float segmentTop;
              float segmentHeight;
              axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
              // In Stacked or Segmented Y layouts, a series limited to its segment is clipped to
              // that segment's rows. The segment values are truncated to whole pixels and then
              // adjusted against the graph rectangle by jowis.
              if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
              {
                clipRect = new RectangleRD(graphRect.Left, (float) (int) segmentTop, graphRect.Width, (float) (int) segmentHeight);
                clipRect.jowis(graphRect);
              }
              series.bkkrp(segmentTop, segmentHeight, minimum, maximum, 0, this.m_viewXY.nvjlz);
              series.nvjfh = true;
              int boundsIndex = series.bkkrx();
              if (series.nvkdu)
              {
                // Whether the clip is set before or after the mask depends on the renderer mode in
                // oapkm.hxyts. The later branch at the next if covers the other order.
                bool flag = this.oapkm.hxyts != tcwxy.fofgy;
                if (flag)
                  this.oapkn.atqep(clipRect);
                if (series.nvkdy != null)
                {
                  // With clip areas, the mask from qbukd is applied through the
                  // atqdv/atqdu/atqdx/atqdw sequence, using a white rectangle over the whole chart
                  // as the background. atqdv is called again after drawing.
                  tcwxg clipMask = this.qbukd(series, minimum, maximum, segmentTop, segmentHeight);
                  tcwxg background = this.oapkn.atqel(new RectangleRD(0.0f, 0.0f, (float) this.oapci, (float) this.oapch), 0.0, ColorRD.White, ColorRD.White, 0.0);
                  this.oapkn.atqdv();
                  this.oapkn.atqdu(background);
                  this.oapkn.atqdx(clipMask);
                  this.oapkn.atqdw();
                }
                if (!flag)
                  this.oapkn.atqep(clipRect);
                // nvkdx holds triangle vertices. The fill uses the series fill colour, and the
                // optional border is drawn from the same vertex array.
                if (series.nvkdx != null && series.nvkdx.Length != 0)
                {
                  tcwxg triangleList = new tcwxg(tcwxg.aflnm.krwhw);
                  triangleList.gptgh(series.nvkdx);
                  triangleList.cjsnk = new SolidBrush(tcwxo.hqdsz(series.m_fill.nvjes));
                  this.oapkn.atqeb(triangleList, true);
                  if (series.m_bBorderVisible)
                  {
                    tcwxg gline = this.oapkn.atqef(series.nvkdx, false, series.m_lineStyle, true);
                    this.oapkn.atqeb(gline, true);
                    gline.Dispose();
                  }
                  triangleList.Dispose();
                }
                if (series.nvkdy != null)
                  this.oapkn.atqdv();
                // Title placement uses the series bounds nvkds[boundsIndex], or the point nvkdv
                // for CenterOfGravity. For example, bounds Left 100 and Width 60 with Center give
                // titleX 130, and m_offset.m_iX = 5 then moves it to 135.
                if (series.m_title.m_bVisible)
                {
                  bool autoPlacement = series.m_title.m_bAutoPlacement && this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                  PolygonSeriesTitle title = series.m_title;
                  Alignment alignV = Alignment.Center;
                  Alignment alignH = Alignment.Center;
                  // With an outer border, edge-aligned titles are moved inward by the border width
                  // so the frame stays inside the polygon bounds.
                  bool outerBorder = title.m_border.m_style == BorderType.Outer;
                  float dWidth = (float) title.m_border.m_dWidth;
                  float titleX = 0.0f;
                  float titleY = 0.0f;
                  if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                  {
                    titleX = series.nvkds[boundsIndex].Left;
                    if (outerBorder)
                      titleX += dWidth;
                  }
                  else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                  {
                    titleX = series.nvkds[boundsIndex].Left + series.nvkds[boundsIndex].Width;
                    if (outerBorder)
                      titleX -= dWidth;
                  }
                  else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                  {
                    titleX = series.nvkds[boundsIndex].Left + series.nvkds[boundsIndex].Width / 2f;
                    alignH = Alignment.Center;
                  }
                  else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                  {
                    titleX = series.nvkdv.X;
                    alignH = Alignment.Center;
                  }
                  if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                  {
                    titleY = series.nvkds[boundsIndex].Top;
                    alignV = Alignment.Far;
                    if (outerBorder)
                      titleY += dWidth;
                  }
                  else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                  {
                    titleY = series.nvkds[boundsIndex].Top + series.nvkds[boundsIndex].Height;
                    alignV = Alignment.Near;
                    if (outerBorder)
                      titleY -= dWidth;
                  }
                  else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                  {
                    titleY = series.nvkds[boundsIndex].Top + series.nvkds[boundsIndex].Height / 2f;
                    alignV = Alignment.Center;
                  }
                  else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                  {
                    titleY = series.nvkdv.Y;
                    alignV = Alignment.Center;
                  }
                  float offsetX = titleX + (float) title.m_offset.m_iX;
                  float offsetY = titleY + (float) title.m_offset.m_iY;
                  PointFloat position = new PointFloat(offsetX, offsetY);
                  tcwut nvjet = title.nvjet;
                  // nvjtv is measured with the base font here only when qbuke has emptied it. It
                  // is re-measured with the smaller font a few lines below either way.
                  if (title.nvjtv == RectangleRD.Empty)
                    title.nvjtv = this.oapfv(title.m_strTitleText, nvjet);
                  if (title.nvjfy)
                    position = this.qbukk(title, ref alignV, ref alignH);
                  // Polygon titles are drawn at 90 % of the configured font size. The font is kept
                  // in nvjtx so qbuke draws the shadows with the same font.
                  tcwut titleFont = new tcwut(nvjet, nvjet.lckit * 0.9f);
                  title.nvjtx = titleFont;
                  title.nvjtv = this.oapfv(title.m_strTitleText, titleFont);
                  tcwui titleText = new tcwui((object) series, (object) title, title.m_strTitleText, position, titleFont, title.nvjes, (tcwsy) alignH, (tcwsy) alignV, title.m_dAngle, ref title.nvjtv);
                  titleText.fppvw = this.oapfv(title.m_strTitleText, titleFont);
                  // qbtxw gives the text's centre, and nvjub is the measured box around it
                  // truncated to whole pixels. qbuke later paints the title frame from nvjub.
                  PointFloat center = this.qbtxw(titleText, this.oapfv);
                  RectangleRD titleBounds = new RectangleRD(center.X - title.nvjtv.Width / 2f, center.Y - title.nvjtv.Height / 2f, title.nvjtv.Width, title.nvjtv.Height);
                  title.nvjub = new RectangleRD((float) (int) titleBounds.Left, (float) (int) titleBounds.Top, (float) (int) titleBounds.Width, (float) (int) titleBounds.Height);
                  // Auto placement needs both the title flag and the locator's global switch, and
                  // is bypassed when nvjfy supplies a fixed position.
                  if (autoPlacement && !title.nvjfy)
                    this.m_viewXY.m_autoLabelLocator.ontgc(new tcxba(titleText));
                  else
                    this.m_viewXY.nvjlo.Add(titleText);
                }
                else
                  this.m_viewXY.m_autoLabelLocator.onthw(series.m_title);
              }
              else
                this.m_viewXY.m_autoLabelLocator.onthw(series.m_title);
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds a white mask object from the series' clip areas, or returns null when there are none
    /// or either axis is unbound. Each area kept becomes two corner points. An X area spans the
    /// full graph height and a Y area the full graph width, each one pixel beyond the graph
    /// rectangle nvjly. If every area lies outside the ranges, the mask has an empty point list.
    /// </summary>
    private tcwxg qbukd(
      SeriesBaseXY series,
      double xMinimum,
      double xMaximum,
      float segmentTop,
      float segmentHeight)
    {
      ClipArea[] clipAreas = series.nvkdy;
      if (clipAreas == null || series.nvjfz == null || series.nvjga == null)
        return (tcwxg) null;
      int length = clipAreas.Length;
      if (length == 0)
        return (tcwxg) null;
      // Y areas are tested against the bound Y axis's own range, while X areas use the minimum and
      // maximum passed in.
      double dMinimum = series.nvjga.m_dMinimum;
      double dMaximum = series.nvjga.m_dMaximum;
      tcwxg mask = new tcwxg(tcwxg.aflnm.krwhv);
      double[] xValues = new double[length * 2];
      double[] yValues = new double[length * 2];
      int xCount = 0;
      int yCount = 0;
      float top = this.m_viewXY.nvjly.Top - 1f;
      float bottom = this.m_viewXY.nvjly.Bottom + 1f;
      float left = this.m_viewXY.nvjly.Left - 1f;
      float right = this.m_viewXY.nvjly.Right + 1f;
      for (int index = 0; index < length; ++index)
      {
        double begin = clipAreas[index].Begin;
        double end = clipAreas[index].End;
        switch (clipAreas[index].ClipDirection)
        {
          case ClipDirection.X:
            // An area is dropped only when both ends lie on the same side outside the range. For
            // example, 2..5 in view 0..10 is kept and 12..15 is dropped, while -3..4 is kept even
            // though it starts outside.
            if ((begin < xMinimum && end < xMinimum) || (begin > xMaximum && end > xMaximum))
              break;
            xValues[xCount++] = begin;
            xValues[xCount++] = end;
            break;
          case ClipDirection.Y:
            if ((begin < dMinimum && end < dMinimum) || (begin > dMaximum && end > dMaximum))
              break;
            yValues[yCount++] = begin;
            yValues[yCount++] = end;
            break;
        }
      }
      float[] xCoords = (float[]) null;
      float[] yCoords = (float[]) null;
      // xCount and yCount are both even, so this sizes the array to exactly one point per kept
      // value.
      PointFloat[] points = new PointFloat[(xCount + yCount) / 2 * 2];
      int pointIndex = 0;
      if (xCount > 0)
      {
        // The value arrays are trimmed to their filled length before conversion, so ctlmn and
        // umqeb convert only real entries.
        if (xCount != length * 2)
          Array.Resize<double>(ref xValues, xCount);
        xCoords = series.nvjfz.ctlmn(xValues, xMinimum, xMaximum);
        for (int index = 0; index < xCount; index += 2)
        {
          float low;
          float high;
          // The two coordinates are put in ascending order because reversed axes, or a Begin
          // greater than End, yield them descending.
          if ((double) xCoords[index] < (double) xCoords[index + 1])
          {
            low = xCoords[index];
            high = xCoords[index + 1];
          }
          else
          {
            low = xCoords[index + 1];
            high = xCoords[index];
          }
          this.qbudb(ref low, ref high);
          // An X area becomes the corners (low, top) and (high, bottom). A Y area below becomes
          // (left, low) and (right, high).
          points[pointIndex].X = low;
          points[pointIndex++].Y = top;
          points[pointIndex].X = high;
          points[pointIndex++].Y = bottom;
        }
      }
      if (yCount > 0)
      {
        if (yCount != length * 2)
          Array.Resize<double>(ref yValues, yCount);
        yCoords = series.nvjga.umqeb(yValues, segmentTop, segmentHeight, false);
        for (int index = 0; index < yCount; index += 2)
        {
          float low;
          float high;
          if ((double) yCoords[index] < (double) yCoords[index + 1])
          {
            low = yCoords[index];
            high = yCoords[index + 1];
          }
          else
          {
            low = yCoords[index + 1];
            high = yCoords[index];
          }
          this.qbudb(ref low, ref high);
          points[pointIndex].X = left;
          points[pointIndex++].Y = low;
          points[pointIndex].X = right;
          points[pointIndex++].Y = high;
        }
      }
      mask.cjsnf = new List<PointFloat>((IEnumerable<PointFloat>) points);
      mask.cjsnk = new SolidBrush(Color.White);
      return mask;
    }

    /// <summary>
    /// Draws a polygon title queued in nvjlo by qbukc. text.fppvx must be a PolygonSeries; the
    /// title's fields, including nvjub and nvjtx, must already be filled by qbukc. The frame and
    /// fill are painted first from nvjub, then the shadow copies and the title text are rendered as
    /// one batch.
    /// </summary>
    private void qbuke(RectangleRD clipRect, tcwui text)
    {
      List<tcwui> texts = new List<tcwui>(9);
      PolygonSeries series = text.fppvx as PolygonSeries;
      PointFloat position = text.fppvq;
      PolygonSeriesTitle title = series.m_title;
      tcwsy alignh = text.fppvu;
      tcwsy alignv = text.fppvt;
      RectangleRD rect = title.nvjub;
      float x = position.X;
      float y = position.Y;
      tcwut nvjtx = title.nvjtx;
      this.qbukn(rect, new PointFloat(0.5f, 0.5f), title.m_fill, false, clipRect, title.m_dAngle, title.m_border.m_style, (float) title.m_border.m_dWidth, title.m_border.nvjel, title.m_border.nvjem);
      // A drop shadow is a single copy shifted by the shadow offset, in the title's colour.
      if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
      {
        PointFloat shadowPosition = new PointFloat(x + (float) title.m_shadow.m_offset.m_iX, y + (float) title.m_shadow.m_offset.m_iY);
        if (title.nvjfy)
          shadowPosition = new PointFloat(position.X + (float) title.m_shadow.m_offset.m_iX, position.Y + (float) title.m_shadow.m_offset.m_iY);
        RectangleRD bounds = RectangleRD.Empty;
        tcwui shadow = new tcwui((object) series, (object) title, title.m_strTitleText, shadowPosition, nvjtx, title.nvjes, alignv, alignh, title.m_dAngle, ref bounds);
        shadow.fppvw = this.oapfv(title.m_strTitleText, nvjtx);
        texts.Add(shadow);
      }
      else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
      {
        // A high-contrast shadow is eight copies in the shadow colour nvjhe, shifted one pixel in
        // each of the eight neighbouring directions. The two tables are paired by index, for
        // example (1, -1), (1, 0), (1, 1) and so on around the text.
        RectangleRD bounds;
        bounds = new RectangleRD();
        if (title.nvjfy)
        {
          x = position.X;
          y = position.Y;
        }
        int[] offsetsX = new int[8]
        {
          1,
          1,
          1,
          0,
          -1,
          -1,
          -1,
          0
        };
        int[] offsetsY = new int[8]
        {
          -1,
          0,
          1,
          1,
          1,
          0,
          -1,
          -1
        };
        for (int index = 0; index < 8; ++index)
        {
          PointFloat shadowPosition = new PointFloat(x + (float) offsetsX[index], y + (float) offsetsY[index]);
          tcwui shadow = new tcwui((object) series, (object) title, title.m_strTitleText, shadowPosition, nvjtx, title.m_shadow.nvjhe, alignv, alignh, title.m_dAngle, ref bounds);
          shadow.fppvw = this.oapfv(title.m_strTitleText, nvjtx);
          texts.Add(shadow);
        }
      }
      // The real text is added last, after all its shadow copies.
      texts.Add(text);
      this.oapkn.atqen((IList<tcwui>) texts);
      // Emptying nvjtv makes qbukc measure the title again on the next draw.
      title.nvjtv = RectangleRD.Empty;
    }

    /// <summary>
    /// Draws the line collections of the given layer, selected by behind, that are bound to the
    /// given X axis. bufferIndex 0 uses the prepared line buffer nvkbe and 1 uses nvkbf. For any
    /// other value ntyob is not called and nothing is drawn. The renderer clip is first reset to
    /// oapkr.
    /// </summary>
    private void qbukf(
      AxisX axis,
      double minimum,
      double maximum,
      int bufferIndex,
      RectangleRD clipRect,
      bool behind,
      bool secondaryPass)
    {
      int count = this.m_viewXY.m_listLineCollections != null ? this.m_viewXY.m_listLineCollections.Count : 0;
      if (count < 1)
        return;
      bool skip = false;
      RectangleRD graphRect = new RectangleRD(clipRect.Location, clipRect.Size);
      YAxesLayout yAxesLayout = YAxesLayout.Layered;
      if (this.m_viewXY.m_axisLayout != null)
        yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
      int clipFirst = this.oapkm.hxyts != tcwxy.fofgy ? 1 : 0;
      this.oapkn.atqep(this.oapkr);
      for (int index = 0; index < count; ++index)
      {
        LineCollection lineCollection = this.m_viewXY.m_listLineCollections[index];
        // ysrit runs for every non-null collection before its layer is checked, so all collections
        // refresh their state even when they are not drawn in this call.
        if (lineCollection != null)
          lineCollection.ysrit(this.m_viewXY);
        if (lineCollection.m_bBehind == behind)
        {
          // An axis index rejected by rovpr or rovps throws ChartException, which stops drawing of
          // the remaining collections.
          if (!this.m_viewXY.rovpr(lineCollection))
            throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(37689), false);
          if (!this.m_viewXY.rovps(lineCollection))
            throw new ChartException((object) this, MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(37756), false);
          if (lineCollection.m_bVisible && lineCollection.m_iAssignXAxisIndex >= 0 && lineCollection.m_iAssignYAxisIndex >= 0)
          {
            if (lineCollection.nvjfz == null || lineCollection.nvjga == null)
              lineCollection.ysrit(this.m_viewXY);
            if (!((object) lineCollection.nvjfz != (object) axis | skip))
            {
              AxisY nvjga = lineCollection.nvjga;
              if (nvjga != null)
              {
                clipRect = graphRect;
                float segmentTop;
                float segmentHeight;
                nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                if (lineCollection.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
                {
                  clipRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                  clipRect.jowis(graphRect);
                }
                // While a blinking highlight is active, ntyoc runs for this buffer and oapcf
                // counts the blinking items.
                if (lineCollection.IsHighlighted() && lineCollection.m_mouseHighlight == Highlight.Blink)
                {
                  lineCollection.ntyoc(bufferIndex, false);
                  ++this.oapcf;
                }
                switch (bufferIndex)
                {
                  case 0:
                    lineCollection.ntyob(minimum, maximum, 0);
                    break;
                  case 1:
                    lineCollection.ntyob(minimum, maximum, 1);
                    break;
                }
                bool outOfView = false;
                // With valid statistics, a collection whose visible data box lies wholly outside
                // the X range or the Y axis range is skipped. For example, VisibleXMax 3 with
                // minimum 5 skips it.
                if (lineCollection.m_stat.StatDataValid && (lineCollection.m_stat.VisibleXMax < minimum || lineCollection.m_stat.VisibleXMin > maximum || lineCollection.m_stat.VisibleYMax < nvjga.m_dMinimum || lineCollection.m_stat.VisibleYMin > nvjga.m_dMaximum))
                  outOfView = true;
                if (!outOfView)
                {
                  tcwxg lines = (tcwxg) null;
                  switch (bufferIndex)
                  {
                    case 0:
                      if (lineCollection.nvkbe != null)
                      {
                        lines = lineCollection.nvkbe;
                        break;
                      }
                      break;
                    case 1:
                      if (lineCollection.nvkbf != null)
                      {
                        lines = lineCollection.nvkbf;
                        break;
                      }
                      break;
                  }
                  if (lines != null)
                  {
                    // As with polygons, the renderer mode decides whether the clip is set before
                    // or after the clip-area mask is applied.
                    if (clipFirst != 0)
                      this.oapkn.atqep(clipRect);
                    if (lineCollection.nvkdy != null)
                    {
                      lineCollection.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                      tcwxg mask = this.qbukd(lineCollection, minimum, maximum, segmentTop, segmentHeight);
                      this.oapkn.atqdx(mask);
                      this.oapkn.atqdw();
                    }
                    if (clipFirst == 0)
                      this.oapkn.atqep(clipRect);
                    this.oapkn.atqeb(lines, true);
                    // atqdy is called after drawing only for collections whose mask was applied
                    // above.
                    if (lineCollection.nvkdy != null)
                    {
                      this.oapkn.atqdy();
                      continue;
                    }
                    continue;
                  }
                  continue;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns null for null or empty input. Otherwise the points are passed through qbukh and
    /// turned into a triangle list filled with the solid colour of fill.
    /// </summary>
    private tcwxg qbukg(PointFloat[] points, Fill fill)
    {
      if (points == null || points.Length < 1)
        return (tcwxg) null;
      tcwxg triangleList = new tcwxg(tcwxg.aflnm.krwhw);
      PointFloat[] pointFloatArray = this.qbukh(points);
      triangleList.gptgh(pointFloatArray);
      triangleList.cjsnk = new SolidBrush(tcwxo.hqdsz(fill.nvjes));
      return triangleList;
    }

    /// <summary>
    /// Returns a copy of the polygon points with runs lying beyond one side of the margin rectangle
    /// collapsed to their first and last point. Points inside the rectangle are kept, and
    /// consecutive duplicates are dropped. For example, with a left margin of 0, x values 50, -10,
    /// -20, -30, 60 become 50, -10, -30, 60.
    /// </summary>
    private PointFloat[] qbukh(PointFloat[] points)
    {
      int lastIndex = points.Length - 1;
      PointFloat lastPoint = points[lastIndex];
      List<PointFloat> pointFloatList = new List<PointFloat>(lastIndex + 1);
      int resultIndex = 0;
      int iMarginLeft = this.m_viewXY.m_iMarginLeft;
      int iMarginTop = this.m_viewXY.m_iMarginTop;
      int right = this.oapci - this.m_viewXY.m_iMarginRight;
      int bottom = this.oapch - this.m_viewXY.m_iMarginBottom;
      bool first = true;
      // The final array element is handled only as the end of an outside run. The loop itself
      // stops one short of lastIndex.
      for (int index = 0; index < lastIndex; ++index)
      {
        bool skipped = false;
        PointFloat point = points[index];
        int next = index + 1;
        PointFloat nextPoint = points[next];
        // The sides are tested in the order left, top, right, bottom. Only the first side that
        // matches is used to extend the run.
        if ((double) point.X < (double) iMarginLeft)
        {
          skipped = false;
          while ((double) nextPoint.X < (double) iMarginLeft && next < lastIndex)
          {
            ++next;
            nextPoint = points[next];
            skipped = true;
          }
          // first is cleared after the first point in any branch, so this trimming happens only
          // when point 0 is outside. lastIndex then walks back over trailing points beyond the
          // same side, moves forward by three and is clamped to the array end.
          if (first)
          {
            bool moved = false;
            while ((double) lastPoint.X < (double) iMarginLeft && 0 < lastIndex)
            {
              lastPoint = points[lastIndex--];
              moved = true;
            }
            if (moved)
              lastIndex += 3;
            if (points.Length <= lastIndex)
              lastIndex = points.Length - 1;
            first = false;
          }
        }
        else if ((double) point.Y < (double) iMarginTop)
        {
          skipped = false;
          while ((double) nextPoint.Y < (double) iMarginTop && next < lastIndex)
          {
            ++next;
            nextPoint = points[next];
            skipped = true;
          }
          if (first)
          {
            bool moved = false;
            while ((double) lastPoint.Y < (double) iMarginTop && 0 < lastIndex)
            {
              lastPoint = points[lastIndex--];
              moved = true;
            }
            if (moved)
              lastIndex += 3;
            if (points.Length <= lastIndex)
              lastIndex = points.Length - 1;
            first = false;
          }
        }
        else if ((double) point.X > (double) right)
        {
          skipped = false;
          while ((double) nextPoint.X > (double) right && next < lastIndex)
          {
            ++next;
            nextPoint = points[next];
            skipped = true;
          }
          if (first)
          {
            bool moved = false;
            while ((double) lastPoint.X > (double) right && 0 < lastIndex)
            {
              lastPoint = points[lastIndex--];
              moved = true;
            }
            if (moved)
              lastIndex += 3;
            if (points.Length <= lastIndex)
              lastIndex = points.Length - 1;
            first = false;
          }
        }
        else if ((double) point.Y > (double) bottom)
        {
          skipped = false;
          while ((double) nextPoint.Y > (double) bottom && next < lastIndex)
          {
            ++next;
            nextPoint = points[next];
            skipped = true;
          }
          if (first)
          {
            bool moved = false;
            while ((double) lastPoint.Y > (double) bottom && 0 < lastIndex)
            {
              lastPoint = points[lastIndex--];
              moved = true;
            }
            if (moved)
              lastIndex += 3;
            if (points.Length <= lastIndex)
              lastIndex = points.Length - 1;
            first = false;
          }
        }
        else
        {
          // An inside point is appended unless it equals the last point appended.
          if (resultIndex == 0 || 0 < resultIndex && ((double) pointFloatList[resultIndex - 1].X != (double) point.X || (double) pointFloatList[resultIndex - 1].Y != (double) point.Y))
          {
            pointFloatList.Add(point);
            ++resultIndex;
          }
          first = false;
          continue;
        }
        // When the run was extended, next steps back onto the last outside point, so the point
        // that came back inside is handled by the inside branch.
        if (skipped)
          --next;
        if (index != next)
        {
          if (resultIndex == 0 || 0 < resultIndex && ((double) pointFloatList[resultIndex - 1].X != (double) point.X || (double) pointFloatList[resultIndex - 1].Y != (double) point.Y))
          {
            pointFloatList.Add(point);
            ++resultIndex;
          }
          if (0 < resultIndex && ((double) pointFloatList[resultIndex - 1].X != (double) points[next].X || (double) pointFloatList[resultIndex - 1].Y != (double) points[next].Y))
          {
            pointFloatList.Add(points[next]);
            ++resultIndex;
          }
          // Setting index to next - 1 makes the loop continue at next, skipping the collapsed run.
          index = next - 1;
        }
      }
      return pointFloatList.ToArray();
    }
  }
}
