/*
 * Lays out the title, color scale, legend text and checkboxes for a series entry in a surfaces
 * legend box, and draws the scale itself. qbulg and qbulh place the lines of a series title either
 * horizontally or rotated 90 degrees, hand the scale to qbuky or qbuli, add legend-text lines and
 * then call qbula for checkboxes. qbuli splits a horizontal color bar into one segment per palette
 * step, sized by each step's value span, and adds separators, value labels and an outline. All
 * three append to the shared textItems and renderItems lists, and each render item takes a ref to
 * the bepha field of the text item added just before it, so the two lists must grow together.
 * Drawing saves the clip rectangle with oapkn.atqeo, narrows it with atqep and restores it
 * afterwards.
 */
using global::System;
using global::System.Windows.Forms;
using global::ElvaRo.RenderingDefinitions;
using global::ElvaRo.WinForms.Charting.Series3D;
using global::ElvaRo.WinForms.Charting.SeriesPolar;
using global::ElvaRo.WinForms.Charting.SeriesSolid;
using global::ElvaRo.WinForms.Charting.SeriesXY;
using global::ElvaRo.WinForms.Charting.Titles;
using global::ElvaRo.WinForms.Charting.Views;
using global::ElvaRo.WinForms.Charting.Axes;
using global::System.ComponentModel;
using global::ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
  public sealed partial class LightningChart : UserControl, IChartNode
  {
    /// <summary>
    /// Returns without adding anything when visible is false. Otherwise it queues one row per title
    /// line, stores the title bounds on the series, queues the scale and legend text when the
    /// surfaces legend box is visible, and adds checkboxes only when m_bShowCheckboxes is set.
    /// </summary>
    private void qbulg(int left, int top, object series, global::tcwut titleFont, int scaleWidth, bool scaleOption, int checkboxX, int checkboxY, bool reserved, bool visible, double scaleGap, ColorRD color, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string legendText, int scaleOffsetY, int titleRowCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt legendTextOffset, global::System.Collections.Generic.List<global::tcwzf> textItems, global::System.Collections.Generic.List<global::tcwui> renderItems, LegendBoxBase legendBox)
    {
      if (!visible)
      {
        return;
      }
      LegendBoxSurfaces lbSurfaces = qbtsz(legendBox);
      // Each newline-separated part of the title becomes its own row. Every row is spaced by the
      // height of the first line measured in titleFont.
      string[] seriesNames = title.m_strTitleText.Split('\n');
      global::tcwut legendFont = legendBox.nvjir;
      // The measured height of the text from tcxcn.pwimw(37937) in the nvjiq font. Half of this
      // value later pushes the legend text down.
      int sizeOfScaleRow = (int)this.oapfv(global::tcxcn.pwimw(37937), legendBox.nvjiq).Height;
      int nTitleMaxHeight = (int)this.oapfv(seriesNames[0], titleFont).Height;
      ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? qbttt(series, legendBox.nvjhp) : legendBox.nvjhp;
      // For intensity, 3D surface and polar point-line series, sizeOfScaleRow drops to zero when
      // tcxas.npyhb returns false for the series palette. The legend text then gets no half-row
      // shift.
      if (series is global::ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase)
      {
        if (!global::tcxas.npyhb((series as global::ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_palette))
          sizeOfScaleRow = 0;
      }
      else if (series is global::ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase)
      {
        if (!global::tcxas.npyhb((series as global::ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase).m_palette))
          sizeOfScaleRow = 0;
      }
      else if (series is global::ElvaRo.WinForms.Charting.SeriesPolar.PointLineSeriesPolar)
      {
        if (!global::tcxas.npyhb((series as global::ElvaRo.WinForms.Charting.SeriesPolar.PointLineSeriesPolar).m_palette))
          sizeOfScaleRow = 0;
      }
      int x = 0, y = 0, w = 0, h = 0;
      // Equivalent to "box hidden or title on top", so the horizontal layout is used. Any other
      // position rotates the title.
      if (!lbSurfaces.m_bVisible || (lbSurfaces.m_bVisible && lbSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
      {
        x = left + titleOffset.X;
        // Rows are bottom-aligned inside titleRowCount slots. Example: titleRowCount 3, a two-line
        // title and a row height of 14 give y = top + 14 + titleOffset.Y, so the two lines fill
        // the last two slots.
        y = top + ((titleRowCount - seriesNames.Length)) * nTitleMaxHeight + titleOffset.Y;
        for (int i = 0; i < seriesNames.Length; i++)
        {
          string seriesName = seriesNames[i];
          RectangleRD rinput2 = this.oapfv(seriesName, titleFont);
          RectangleRD rectPlus = new RectangleRD(x, y, rinput2.Width, rinput2.Height);
          // qbuho may shrink rectPlus by ref, and it decides whether the row is drawn at all. When
          // the width comes back smaller than the measured text, qbuhm shortens seriesName to fit.
          if (this.qbuho(legendBox, ref rectPlus, false))
          {
            if (rectPlus.Width < rinput2.Width)
            {
              this.qbuhm(ref seriesName, titleFont, this.oapfv, ref rectPlus, x);
            }
            // The render item must be created right after its text item, because it binds by ref
            // to that item's bepha field through textItems[Count - 1].
            textItems.Add(new global::tcwzf(seriesName, RectangleRD.Empty, false));
            renderItems.Add(new global::tcwui(lbSurfaces, null, seriesName, new PointFloat(left + titleOffset.X, top + ((i + (titleRowCount - seriesNames.Length))) * nTitleMaxHeight + titleOffset.Y), titleFont, titleColor, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha));

            // Only drawn rows add to h. w becomes the widest drawn row, measured again after any
            // shortening.
            h += nTitleMaxHeight;
            rinput2 = this.oapfv(seriesName, titleFont);
            int newW = (int)rinput2.Width;
            if (w < newW)
              w = newW;
          }
        }
      }
      else
      {
        // Vertical layout. When the scale is shorter than scaleWidth, the checkbox moves down by
        // the difference. Example: scaleWidth 200 and m_iScaleSizeDim1 150 add 50 to checkboxY.
        if (lbSurfaces.m_iScaleSizeDim1 < scaleWidth)
          checkboxY += scaleWidth - lbSurfaces.m_iScaleSizeDim1;
        // Rows advance along x here, one row height per empty slot, and start half a row to the
        // left.
        x = left + ((titleRowCount - seriesNames.Length)) * nTitleMaxHeight + titleOffset.X - nTitleMaxHeight / 2;
        y = top + titleOffset.Y;
        for (int i = 0; i < seriesNames.Length; i++)
        {
          string seriesName = seriesNames[i];
          textItems.Add(new global::tcwzf(seriesName, RectangleRD.Empty, false));
          // Rotated 90 degrees with the ucyjh second alignment, unlike the horizontal branch.
          // These rows are not passed through qbuho.
          renderItems.Add(new global::tcwui(lbSurfaces, null, seriesName, new PointFloat(left + ((i + (titleRowCount - seriesNames.Length))) * nTitleMaxHeight + titleOffset.X - nTitleMaxHeight / 2, top + titleOffset.Y), titleFont, titleColor, global::tcwsy.ucyjj, global::tcwsy.ucyjh, 90.0, ref textItems[textItems.Count - 1].bepha));
          RectangleRD rect = this.oapfv(seriesName, titleFont);
          // For rotated text the roles swap: w sums the row heights, and h keeps the longest text
          // width.
          w += (int)(rect.Height);
          int newWidth = (int)rect.Width;
          if (h < newWidth)
            h = newWidth;
        }
        // Moves y up by h, so the stored rectangle spans the rotated text above the anchor row.
        y -= h;
      }
      // The title bounds go into nvjnw.vakut only for these three series families. Any other
      // series object gets none.
      if (series is global::ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY)
      {
        (series as global::ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY).nvjnw.vakut = new RectangleRD(x, y, w, h);
      }
      else if (series is global::ElvaRo.WinForms.Charting.Series3D.SeriesBase3D)
      {
        (series as global::ElvaRo.WinForms.Charting.Series3D.SeriesBase3D).nvjnw.vakut = new RectangleRD(x, y, w, h);
      }
      else if (series is global::ElvaRo.WinForms.Charting.SeriesPolar.PointLineSeriesPolar)
      {
        (series as global::ElvaRo.WinForms.Charting.SeriesPolar.PointLineSeriesPolar).nvjnw.vakut = new RectangleRD(x, y, w, h);
      }
      // The scale and the legend text are drawn only when the surfaces legend box is visible.
      // qbuky receives scaleOffset by value.
      if (lbSurfaces != null && lbSurfaces.m_bVisible)
      {
        this.qbuky(left, top, scaleOffsetY, series, scaleOption, scaleGap, color, fillStyle, palette, legendBox, scaleOffset, textItems, renderItems);

        if (!string.IsNullOrEmpty(legendText))
        {
          // The legend text is split into lines. Every line advances by the height of the first
          // line, starting half a scale row below legendTextOffset.Y + scaleOffsetY.
          string[] legendTextMaxSeriesNames = legendText.Split('\n');
          RectangleRD legendTextBounds = this.oapfv(legendTextMaxSeriesNames[0], legendFont);
          int legendTextMaxHeight = (int)legendTextBounds.Height;
          int rectangleRDPointFloat2 = legendTextOffset.X;
          int rectangleRDPointFloat22 = legendTextOffset.Y + scaleOffsetY + sizeOfScaleRow / 2;
          for (int i = 0; i < legendTextMaxSeriesNames.Length; i++)
          { 
            string seriesName = legendTextMaxSeriesNames[i];
            textItems.Add(new global::tcwzf(seriesName, RectangleRD.Empty, false));
            global::tcwui item      = new global::tcwui(lbSurfaces, null, seriesName, new PointFloat(left + rectangleRDPointFloat2, top + rectangleRDPointFloat22),  legendFont, legendBox.nvjhr, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
            item.fppvw               = this.oapfv(seriesName, legendFont);
            renderItems.Add(item);
            rectangleRDPointFloat22 += legendTextMaxHeight;
          }
        }
      }

      // Unlike qbulh, the checkboxes here depend on m_bShowCheckboxes.
      if (legendBox.m_bShowCheckboxes)
      {
        this.qbula(series, checkboxX, checkboxY, scaleOffsetY, legendBox);
      }
    }
    /// <summary>
    /// A counterpart of qbulg that passes formatText to qbuli for the scale. It applies a highlight
    /// color to the title, writes no title bounds, does not clip the rows through qbuho, and always
    /// calls qbula at the end.
    /// </summary>
    private void qbulh(int left, int top, int checkboxX, int checkboxY, object series, global::tcwut titleFont, bool reserved, bool visible, double scaleGap, ColorRD color, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string formatText, string legendText, int scaleOffsetY, int titleRowCount, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt legendTextOffset, global::System.Collections.Generic.List<global::tcwzf> textItems, global::System.Collections.Generic.List<global::tcwui> renderItems, LegendBoxBase legendBox)
    {
      if (!visible)
      {
        return;
      }
      LegendBoxSurfaces lbSurfaces = qbtsz(legendBox);
      string[] seriesNames = title.m_strTitleText.Split('\n');
      global::tcwut legendFont = legendBox.nvjir;
      // Row spacing comes from the title's own nvjet font, while the rows themselves are drawn in
      // titleFont.
      int nTitleMaxHeight = (int)this.oapfv(seriesNames[0], title.nvjet).Height;
      // The number of empty row slots before the title lines. Example: titleRowCount 3 with a
      // one-line title gives 2, so the line sits in the third slot.
      int y = titleRowCount - seriesNames.Length;
      ColorRD colPointFloat = legendBox.m_bUseSeriesTitlesColors ? qbttt(series, legendBox.nvjhp) : legendBox.nvjhp;

      // For the three series families, the highlight color nvjhm replaces the title color when the
      // series is explicitly highlighted, or when the mouse is idle over it and highlight-on-hover
      // is enabled.
      if (series is IntensitySeriesBase)
      {
          IntensitySeriesBase s = series as IntensitySeriesBase;
          if ((s.nvjff == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || s.IsHighlighted())
          {
              colPointFloat = legendBox.nvjhm;
          }
      }
      else if (series is SurfaceSeries3DBase)
      {
          SurfaceSeries3DBase s = series as SurfaceSeries3DBase;
          if ((s.nvjff == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || s.IsHighlighted())
          {
              colPointFloat = legendBox.nvjhm;
          }
      }
      else if (series is PointLineSeriesPolar)
      {
          PointLineSeriesPolar s = series as PointLineSeriesPolar;
          if ((s.nvjff == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || s.IsHighlighted())
          {
              colPointFloat = legendBox.nvjhm;
          }
      }

      // The layout here depends only on the title position, not on whether the surfaces box is
      // visible.
      if (lbSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
      {
        for (int i = 0; i < seriesNames.Length; i++)
        {
          string seriesName = seriesNames[i];
          textItems.Add(new global::tcwzf(seriesName, RectangleRD.Empty, false));
          global::tcwui item = new global::tcwui(lbSurfaces, null, seriesName, new PointFloat(left + titleOffset.X, top + ((i + y)) * nTitleMaxHeight + titleOffset.Y), titleFont, colPointFloat, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
          item.fppvw = this.oapfv(seriesName, titleFont);
          renderItems.Add(item);
        }
      }
      else
      {
        for (int i = 0; i < seriesNames.Length; i++)
        {
          string seriesName = seriesNames[i];
          textItems.Add(new global::tcwzf(seriesName, RectangleRD.Empty, false));
          // The vertical rows advance along x by whole row heights, without the half-row offset
          // used in qbulg.
          renderItems.Add(new global::tcwui(lbSurfaces, null, seriesName, new PointFloat(left + ((i + y)) * nTitleMaxHeight + titleOffset.X, top + titleOffset.Y), titleFont, colPointFloat, global::tcwsy.ucyjj, global::tcwsy.ucyjh, 90.0, ref textItems[textItems.Count - 1].bepha));
        }
      }

      if (lbSurfaces != null && lbSurfaces.m_bVisible)
      {
          // qbuli draws the color bar and its value labels into the same lists before the legend
          // text is added.
          this.qbuli(left, top, scaleOffsetY, series, scaleGap, color, fillStyle, formatText, palette, legendBox, scaleOffset, textItems, renderItems);

          if (!string.IsNullOrEmpty(legendText))
          {
            string[] legendTextMaxSeriesNames = legendText.Split('\n');
            int rectangleRDPointFloat2 = legendTextOffset.X;
            int rectangleRDPointFloat22 = legendTextOffset.Y;
            int legendTextMaxHeight2 = (int)(this.oapfv(legendTextMaxSeriesNames[0], legendFont).Height);
            for (int i = 0; i < legendTextMaxSeriesNames.Length; i++)
            {
              // The lines are taken last to first while the anchor moves up one line height per
              // step. The last line therefore sits at legendTextOffset.Y and the first line
              // highest. Example: "a\nb" with height 12 puts "b" at Y and "a" at Y - 12.
              string seriesName = legendTextMaxSeriesNames[legendTextMaxSeriesNames.Length - i - 1];
              textItems.Add(new global::tcwzf(seriesName, RectangleRD.Empty, false));
              global::tcwui item = new global::tcwui(lbSurfaces, null, seriesName, new PointFloat(left + rectangleRDPointFloat2, top + rectangleRDPointFloat22), legendFont, legendBox.nvjhr, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
              item.fppvw = this.oapfv(seriesName, legendFont);
              renderItems.Add(item);
              rectangleRDPointFloat22 -= legendTextMaxHeight2;
            }
          }
      }
      // Called regardless of m_bShowCheckboxes.
      this.qbula(series, checkboxX, checkboxY, scaleOffsetY, legendBox);
    }

    /// <summary>
    /// Draws a horizontal color bar m_iScaleSizeDim1 long and m_iScaleSizeDim2 high at left/top
    /// plus scaleOffset. Each palette step gets a whole-pixel width in proportion to its value
    /// span, and the fractional pixels are carried forward.
    /// </summary>
    private void qbuli(int left, int top, int scaleOffsetY, object series, double scaleGap, ColorRD color, SurfaceFillStyle fillStyle, string formatText, ValueRangePalette palette, LegendBoxBase legendBox, PointInt scaleOffset, global::System.Collections.Generic.List<global::tcwzf> textItems, global::System.Collections.Generic.List<global::tcwui> renderItems)
    {
      LegendBoxSurfaces lbSurfaces = qbtsz(legendBox);
      // The gap between steps starts as scaleGap. For the series types checked below, it becomes
      // zero when their contour setting is 0.
      float vgap = (float)scaleGap;
      float vscale_width = lbSurfaces.m_iScaleBorderWidth;
      float vgridwidth = lbSurfaces.m_iScaleSizeDim1;
      float vgridheight = lbSurfaces.m_iScaleSizeDim2;
      float voffsetx = scaleOffset.X;
      float voffsety = scaleOffset.Y;
      ColorRD legendTextsColorOverride = legendBox.nvjhq;
      global::tcwut vscaleTextFont = legendBox.nvjiq;


      // The grid size from m_sizeGrid is passed to qbulk as scaleX and scaleY.
      SizeDoubleXY vscalesize = lbSurfaces.m_sizeGrid;
      float x1 = left + voffsetx;
      float y1 = top + voffsety;

      // No gaps between the steps when the series draws no contour lines.
      if (series is global::ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D)
        vgap = (float)((int)(series as global::ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : scaleGap);
      else if (series is global::ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D)
        vgap = (float)((int)(series as global::ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : scaleGap);
      else if (series is global::ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
        vgap = (float)((int)(series as global::ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : scaleGap);
      else if (series is global::ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase)
        vgap = (float)((int)(series as global::ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_contourLineType == 0 ? 0 : scaleGap);

      // The step list is rebuilt through ysrip when the count in nvjhk differs from m_listSteps,
      // with a null list counted as 0.
      if (palette.nvjhk.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
        palette.ysrip();

      global::System.Collections.Generic.List<PaletteStep> vsteps = palette.nvjhl;
      int vstepcount = vsteps.Count;

      // With no steps there is nothing to draw.
      if (vstepcount < 1)
        return;

      // The range runs from the palette minimum to the last step's maximum. It is the divisor for
      // every segment width.
      double range      = vsteps[vstepcount - 1].m_dMaxValue - palette.m_dMinValue;
      double vtotalsize = lbSurfaces.m_iScaleSizeDim1;

      string stepNameMaxText                       = string.Empty;
      RectangleRD rinput10                           = RectangleRD.Empty;
      // A bar length of zero or less draws nothing and adds no labels.
      if (vtotalsize <= 0)
        return;

          global::System.Collections.Generic.List<RectangleRD> vseporbounds = new global::System.Collections.Generic.List<RectangleRD>(5);
              global::System.Collections.Generic.List<Fill> vseporfills = new global::System.Collections.Generic.List<Fill>(5);

      int cntEporBounds = 0;

      // The first segment is truncated to whole pixels, and the remainder is kept in
      // ractualdimsize. Example: bar length 10 and four steps of equal span over a range of 4 give
      // 2.5, so width 2 with 0.5 carried.
      double ractualsize     = Math.Abs(vsteps[0].m_dMaxValue - palette.m_dMinValue);
            double ractualdimsize = vtotalsize * ractualsize / range;
            float actualpartwidth = (int)ractualdimsize;
            ractualdimsize -= actualpartwidth;
            RectangleRD boundsOfScale        = new RectangleRD(x1, y1, actualpartwidth, vgridheight);

            LineStyle vseporstyle2 = new LineStyle(null);
            Fill vseporfill2 = null;

            float scaleX = (float)vscalesize.Width;
            float scaleY = (float)vscalesize.Height;

            // Gradient path, for intensity series that are paletted by Y with a gradient palette.
            // The whole bar r2 goes to qbulj together with the separator lists, and the method
            // returns before reaching the per-step code below.
            if (series is global::ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase && fillStyle == SurfaceFillStyle.PalettedByY
                && (series as global::ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_palette.m_type == PaletteType.Gradient)
            {
                RectangleRD r2 = new RectangleRD(x1, y1, vgridwidth, vgridheight);
                RectangleRD gradientsBounds = r2;
                if (qbuho(legendBox, ref gradientsBounds, true))
                {
                    // The clip is saved, narrowed to the visible part of the bar, and restored
                    // after the separators are drawn.
                    RectangleRD rrdclipbounds = this.oapkn.atqeo();
                    this.oapkn.atqep(gradientsBounds);
                    this.qbulj(left, top, scaleOffsetY, series, legendBox, scaleGap, formatText, r2, palette, vsteps, scaleOffset, textItems, renderItems, vseporbounds, vseporfills);

                    if ((series as IntensitySeriesBase).m_wireframeType == SurfaceWireframeType.Wireframe)
                    {
                        // A wireframe draws one qbulk over the full bar. Otherwise qbulk runs per
                        // step with the same pixel carrying used in the solid path.
                        qbulk(series, x1, y1, scaleX, scaleY, vgridwidth, vgridheight, vsteps, 0);
                    }
                    else
                    {
                      for (int i = 0; i < vstepcount; ++i)
                      {
                        if (i == 0) { ractualsize = vsteps[i].m_dMaxValue - palette.m_dMinValue; }
                        else        { ractualsize = vsteps[i].m_dMaxValue - vsteps[i - 1].m_dMaxValue; }
                        // Each step's width is its span from the previous maximum, or from the
                        // palette minimum for step 0, scaled to the bar and truncated.
                        double ractualdimsize2 = ractualsize * vtotalsize / range;
                        actualpartwidth = (int)ractualdimsize2;
                        ractualdimsize2 -= actualpartwidth;
                        ractualdimsize += ractualdimsize2;

                        // adjust sizes
                        if (1 <= ractualdimsize)
                        {
                          actualpartwidth += 1;
                          ractualdimsize -= 1;
                        }
                        // The last segment is cut back so it does not pass the bar's right edge.
                        if ((i == vstepcount - 1) && r2.Right < (left + voffsetx + actualpartwidth))
                        {
                          actualpartwidth = r2.Right - left - voffsetx;
                        }
                        if (0 < actualpartwidth)
                        {
                          this.qbulk(series, left + voffsetx, top + voffsety, scaleX, scaleY, actualpartwidth, vgridheight, vsteps, i);
                        }

                        // move position
                        voffsetx += actualpartwidth + vgap;
                      }
                    }

                    // Fills whatever separator rectangles vseporbounds holds at this point, each
                    // with its matching fill.
                    cntEporBounds = vseporbounds.Count;
                    for (int i2 = 0; i2 < cntEporBounds; i2++)
                    {
                      qbukt(vseporbounds[i2], vseporfills[i2], false);
                    }
                    this.oapkn.atqep(rrdclipbounds);

                    // The border style is rebuilt with the surfaces border color and width, a
                    // solid pattern and no antialiasing.
                    if (vseporstyle2 != null) vseporstyle2.Dispose();
                    vseporstyle2                                          = new LineStyle(null);
                    vseporstyle2.nvjes                                    = lbSurfaces.nvjis;
                    vseporstyle2.m_dWidth                                 = vscale_width;
                    vseporstyle2.m_enumPattern                            = LinePattern.Solid;
                    vseporstyle2.m_enumAntiAliasing                       = LineAntialias.None;
                    vseporstyle2.nvjfe                                    = global::tcwti.fjdce;

                    // The border clip grows by half the border width on each side, plus one pixel.
                    RectangleRD gradientsBorderBounds = new RectangleRD(r2.Left - vscale_width / 2, r2.Top - vscale_width / 2, r2.Right + vscale_width / 2 - (r2.Left - vscale_width / 2) + 1, r2.Bottom + vscale_width / 2 - (r2.Top - vscale_width / 2) + 1);
                    if (qbuho(legendBox, ref gradientsBorderBounds, true))
                    {
                        rrdclipbounds = this.oapkn.atqeo();
                        this.oapkn.atqep(gradientsBorderBounds);
                        this.oapkn.atqeb(this.oapkn.atqef(new PointFloat[] {
                           new PointFloat(r2.Left - vscale_width / 2, r2.Top - vscale_width / 2),
                           new PointFloat(r2.Right + vscale_width / 2, r2.Top - vscale_width / 2),   new PointFloat(r2.Right + vscale_width / 2, r2.Top - vscale_width / 2),
                           new PointFloat(r2.Right + vscale_width / 2, r2.Bottom + vscale_width / 2),new PointFloat(r2.Left - vscale_width / 2, r2.Bottom + vscale_width / 2),
                           new PointFloat(r2.Right + vscale_width / 2, r2.Bottom + vscale_width / 2),new PointFloat(r2.Left - vscale_width / 2, r2.Bottom + vscale_width / 2),
                           new PointFloat(r2.Left - vscale_width / 2, r2.Top - vscale_width / 2)
                        }, true, vseporstyle2, false), true);
                        this.oapkn.atqep(rrdclipbounds);
                    }

                    vseporstyle2.Dispose();
                }
                // The gradient path ends here. No step value labels are added by this method in
                // that case.
                return;
            }
            if (vseporfill2 != null) vseporfill2.Dispose();
            // Solid path: the fill for step 0 comes from qbtzx with index 0.
            vseporfill2 = this.qbtzx(fillStyle, palette, vsteps, color, 0, true, false);
          RectangleRD boundsPartly       = boundsOfScale;
          if (qbuho(legendBox, ref boundsPartly, true))
        {
          // m_viewXY.nvjlz is swapped for the integer visible bounds while qbulr paints, then put
          // back.
          RectangleRD rect2BoundsOld     = m_viewXY.nvjlz;
          m_viewXY.nvjlz = new RectangleRD((int)boundsPartly.X, (int)boundsPartly.Y, (int)boundsPartly.Width, (int)boundsPartly.Height);

          this.qbulr(fillStyle, boundsOfScale, vseporfill2, boundsOfScale);
          m_viewXY.nvjlz = rect2BoundsOld;

          RectangleRD rrdclibbounds = this.oapkn.atqeo();
          this.oapkn.atqep(boundsPartly);
          // The overlay for step 0 is given the full bar length, but the clip keeps it inside the
          // first segment.
          this.qbulk(series, x1, y1, scaleX, scaleY, (float)vtotalsize, vgridheight, vsteps, 0);
          this.oapkn.atqep(rrdclibbounds);
        }

        // Labels sit below the bar at scaleOffsetY plus the bar height plus twice the border
        // width.
        int boundBorder6                 = lbSurfaces.m_iScaleBorderWidth * 2;

        // Index -1 gives the minimum-value label, centered on the bar's left edge. It is added
        // only when m_bShowMinValueLegendLabel is set.
        stepNameMaxText                = global::tcxas.npyhc(series, palette, -1);
        rinput10                       = this.oapfv(stepNameMaxText, vscaleTextFont);
        float nperpY2                       = y1 + scaleOffsetY + vgridheight + boundBorder6;
        float texty2115325P41              = x1 - rinput10.Width / 2;
        rinput10.Location              = new PointFloat((int)(texty2115325P41), (int)(nperpY2));

        if (palette.m_bShowMinValueLegendLabel)
        {
          textItems.Add(new global::tcwzf(stepNameMaxText, rinput10, false));
          global::tcwui item            = new global::tcwui(lbSurfaces, null, stepNameMaxText, new PointFloat(texty2115325P41, nperpY2), vscaleTextFont, legendTextsColorOverride, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
          item.fppvw                    = this.oapfv(stepNameMaxText, vscaleTextFont);
          renderItems.Add(item);

        }

        // voffsetx moves past the first segment, so x2 becomes the boundary between steps 0 and 1.
        voffsetx                        += actualpartwidth;
        float x2                         = left + voffsetx;

        // separator
        if (0 < vgap)
        {
          // The separator takes the last vgap pixels inside the segment and uses that step's color
          // from qbtts. It is only collected here and drawn later under the bar clip.
          RectangleRD vseporbound = new RectangleRD(x2 - vgap, y1, vgap, vgridheight);
          vseporbounds.Add(vseporbound);
          Fill vseporfill                  = new Fill(null);
          vseporfill.nvjes                = this.qbtts(series, vsteps, 0);
          vseporfill.m_enumStyle           = RectFillStyle.ColorOnly;
          vseporfill.m_enumGradientFillType = GradientFill.Solid;
          vseporfills.Add(vseporfill);
        }
        // paint the next step color
        for (int i = 1; i < vstepcount; ++i)
        {
          // The remaining steps repeat the width, carry and fill logic, each starting at the
          // current x2.
          ractualsize                    = vsteps[i].m_dMaxValue - vsteps[i - 1].m_dMaxValue;
          double ractualdimsize4            = ractualsize * vtotalsize / range;
          actualpartwidth                = (int)ractualdimsize4;
          ractualdimsize4                   -= actualpartwidth;
          ractualdimsize                    += ractualdimsize4;

          // adjust sizes
          if (1 <= ractualdimsize)
          {
            actualpartwidth += 1;
            ractualdimsize  -= 1;
          }
          x2                    = left + voffsetx;
          boundsOfScale         = new RectangleRD(x2, y1, actualpartwidth, vgridheight);

          if (vseporfill2 != null) vseporfill2.Dispose();
          vseporfill2     = this.qbtzx(fillStyle, palette, vsteps, color, i, true, false);
          boundsPartly    = boundsOfScale;
          if (qbuho(legendBox, ref boundsPartly, true))
          {
            RectangleRD rect2BoundsOld2     = m_viewXY.nvjlz;
            m_viewXY.nvjlz                = new RectangleRD((int)boundsPartly.X, (int)boundsPartly.Y, (int)boundsPartly.Width, (int)boundsPartly.Height);

            this.qbulr(fillStyle, boundsOfScale, vseporfill2, boundsOfScale);

            m_viewXY.nvjlz = rect2BoundsOld2;

            RectangleRD rrdclibbounds  = this.oapkn.atqeo();
            this.oapkn.atqep(boundsPartly);
            this.qbulk(series, x2, y1, scaleX, scaleY, actualpartwidth, vgridheight, vsteps, i);
            this.oapkn.atqep(rrdclibbounds);
          }

          // No separator follows the last step.
          if (0 < vgap && i < vstepcount - 1)
          {
            RectangleRD vseporbound = new RectangleRD(x2 + actualpartwidth - vgap, y1, vgap, vgridheight);
            vseporbounds.Add(vseporbound);

            Fill vseporfill                = new Fill(null);
            vseporfill.nvjes              = this.qbtts(series, vsteps, i);
            vseporfill.m_enumStyle         = RectFillStyle.ColorOnly;
            vseporfill.m_enumGradientFillType = GradientFill.Solid;
            vseporfills.Add(vseporfill);
          }

          // This label marks the boundary between steps i-1 and i and is centered on x2. It is
          // added only when qbtte returns false for the existing text items and step i-1 has
          // m_bShowLegendLabel set.
          stepNameMaxText               = global::tcxas.npyhc(series, palette, i - 1);
          rinput10                      = this.oapfv(stepNameMaxText, vscaleTextFont);

          float scaleMinY                 = x2 - rinput10.Width / 2;
          rinput10.Location             = new PointFloat((int)(scaleMinY), (int)(nperpY2));
          if ((i < vstepcount - 1) && (false == qbtte(textItems, rinput10)))
          {
            if (vsteps[i - 1].m_bShowLegendLabel)
            {
              textItems.Add(new global::tcwzf(stepNameMaxText, rinput10, false));
              global::tcwui item = new global::tcwui(lbSurfaces, null, stepNameMaxText, new PointFloat(scaleMinY, nperpY2), vscaleTextFont, legendTextsColorOverride, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
              item.fppvw = this.oapfv(stepNameMaxText, vscaleTextFont);
              renderItems.Add(item);
            }
          }
          else if (i == vstepcount - 1)
          {
            // On the last step, the boundary label is also tested against the rectangle of the
            // maximum label, which is placed at the right end of this segment. It is dropped when
            // qbtte reports a hit.
            string sScaleStepMaxText = global::tcxas.npyhc(series, palette, vstepcount - 1);
            RectangleRD vTempRectangle = this.oapfv(sScaleStepMaxText, vscaleTextFont);
            vTempRectangle.Location = new PointFloat((int)(scaleMinY + actualpartwidth), (int)(nperpY2));
            if (vsteps[vstepcount - 1].m_bShowLegendLabel && (false == qbtte(textItems, rinput10)))
            {
              if (false == qbtte(new global::System.Collections.Generic.List<global::tcwzf>() { new global::tcwzf(stepNameMaxText, rinput10, false) }, vTempRectangle))
              {
                textItems.Add(new global::tcwzf(stepNameMaxText, rinput10, false));
                global::tcwui item = new global::tcwui(lbSurfaces, null, stepNameMaxText, new PointFloat(scaleMinY, nperpY2), vscaleTextFont, legendTextsColorOverride, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
                item.fppvw = this.oapfv(stepNameMaxText, vscaleTextFont);
                renderItems.Add(item);
              }
            }
          }

          // Advances to the next boundary. Unlike the gradient loop, vgap is not added here.
          voffsetx += actualpartwidth;
        }

        // x2 is now the right end of the drawn segments.
        x2                              = left + voffsetx;

        // Draw final scale name value 
        if (vsteps[vstepcount - 1].m_bShowLegendLabel)
        {
          // The maximum-value label is centered on x2. Its text item is stored with
          // RectangleRD.Empty rather than its measured bounds.
          stepNameMaxText                        = global::tcxas.npyhc(series, palette, vstepcount - 1);
          rinput10                               = this.oapfv(stepNameMaxText, vscaleTextFont);
          textItems.Add(new global::tcwzf(stepNameMaxText,  RectangleRD.Empty, false));
          global::tcwui item                      = new global::tcwui(lbSurfaces, null, stepNameMaxText, new PointFloat(x2 - rinput10.Width / 2, top + scaleOffset.Y + scaleOffsetY + vgridheight + boundBorder6), vscaleTextFont, legendTextsColorOverride, global::tcwsy.ucyjj, global::tcwsy.ucyjj, 0.0, ref textItems[textItems.Count - 1].bepha);
          item.fppvw                              = this.oapfv(stepNameMaxText, vscaleTextFont);
          renderItems.Add(item);

        }

        // draw separators

        RectangleRD rect2                           = new RectangleRD(x1, y1, vgridwidth, vgridheight);
        // The collected separators are drawn clipped to the bar, and each separator fill is
        // disposed after it is drawn.
        if (qbuho(legendBox, ref rect2, true))
        {
          RectangleRD rrdclibbounds                 = this.oapkn.atqeo();
          this.oapkn.atqep(rect2);

          cntEporBounds                             = vseporbounds.Count;
          for (int i = 0; i < cntEporBounds; i++)
          {
            qbukt(vseporbounds[i], vseporfills[i], false);
                        vseporfills[i].Dispose();
          }
          this.oapkn.atqep(rrdclibbounds);
        }

        // outer limits
        float x1_outline               = x1 - vscale_width / 2;
        float y1_outline               = y1 - vscale_width / 2;
        float x2_outline               = x2 + vscale_width / 2;
        float y2_outline               = y1 + vgridheight + vscale_width / 2;
        // The outline clip covers the nominal bar, vgridwidth long, widened by a full border width
        // on every side.
        RectangleRD colorBarExtraBounds = new RectangleRD(x1 - vscale_width, y1 - vscale_width, vgridwidth + vscale_width * 2, vgridheight + vscale_width * 2);
        if (qbuho(legendBox, ref colorBarExtraBounds, true))
        {
          vseporstyle2.nvjes                        = lbSurfaces.nvjis;
          vseporstyle2.m_dWidth                     = vscale_width;
          vseporstyle2.m_enumPattern                = LinePattern.Solid;
          vseporstyle2.m_enumAntiAliasing           = LineAntialias.None;
          vseporstyle2.nvjfe                        = global::tcwti.fjdce;

          RectangleRD rrdclipbounds                 = this.oapkn.atqeo();
          this.oapkn.atqep(colorBarExtraBounds);
          this.oapkn.atqeb(this.oapkn.atqef(new PointFloat[] {
             new PointFloat(x1_outline - vscale_width / 2, y1_outline),
             new PointFloat(x2_outline + vscale_width / 2, y1_outline),
             new PointFloat(x2_outline,                    y1_outline),
             new PointFloat(x2_outline,                    y2_outline),
             new PointFloat(x1_outline - vscale_width / 2, y2_outline),
             new PointFloat(x2_outline + vscale_width / 2, y2_outline),
             new PointFloat(x1_outline,                    y2_outline),
             new PointFloat(x1_outline,                    y1_outline) }, true, vseporstyle2, false), true);
          this.oapkn.atqep(rrdclipbounds);
        }

        // The last step fill and the border style belong to this method and are disposed here.
        if (vseporfill2 != null)
        {
          vseporfill2.Dispose();
        }

        vseporstyle2.Dispose();
    }
  }
}
