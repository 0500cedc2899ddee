/*
 * Draws the palette colour scale of a surface, waterfall or intensity series inside a legend box,
 * plus a legend checkbox for a series. DrawPaletteScale walks the palette steps and turns each
 * step's value span into a whole-pixel band. For each band it fills the band through
 * FillScaleRect, overlays a sample wireframe through DrawScaleWireframe and can draw a solid
 * contour strip; it also appends value labels to lists the caller owns, and finally draws a
 * border. DrawScaleWireframe chooses a line builder by series type; those builders hand off to
 * CreateWireframeGrid or CreateSourcePointColoredWireframe, or to qbulq and qbulp. Each clipped
 * draw saves the current oapkn clip through atqeo, sets a new one through atqep and then restores
 * it.
 */
using System;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
  public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
  {
    /// <summary>
    /// Stacks one band per palette step, either downward from the top (topDown) or upward from the
    /// bottom, inside a scale that is m_iScaleSizeDim1 pixels tall. Each band is sized by its
    /// step's share of the palette's value range. Labels go in a column to the right of the scale.
    /// Each label adds a tcwzf row to labelRows and a tcwui to labels. A palette with no steps, or
    /// contour strips that use up the whole height, returns before anything is drawn or labelled.
    /// </summary>
    private void DrawPaletteScale(int offsetX, int offsetY, int gap, object series, bool topDown, double contourLineWidth, ElvaRo.RenderingDefinitions.ColorRD baseColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, PointInt position, System.Collections.Generic.List<tcwzf> labelRows, System.Collections.Generic.List<tcwui> labels)
    {
      ElvaRo.WinForms.Charting.Views.LegendBoxSurfaces surfaceLegend = qbtsz(legendBox);
      ElvaRo.RenderingDefinitions.ColorRD textColor = legendBox.nvjhq;
      tcwut font = legendBox.nvjiq;
      int scaleBorderWidth = surfaceLegend.m_iScaleBorderWidth;
      SizeDoubleXY gridSize = surfaceLegend.m_sizeGrid;
      // The scale starts gap pixels below position.Y, and the first band starts borderWidth below
      // that, inside the border.
      float top = position.Y + gap;
      float contourGap = (float) contourLineWidth;
      float borderWidth = (float) scaleBorderWidth;
      float scaleWidth = surfaceLegend.m_iScaleSizeDim2;
      float scaleHeight = surfaceLegend.m_iScaleSizeDim1;
      float left = position.X + borderWidth;
      float stepY = top + borderWidth;
      // For these four series types the strip between bands is 1 pixel when contour lines are on
      // and 0 when they are off. For any other series the contourLineWidth argument stays in
      // force.
      if (series is ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D)
        contourGap = (series as ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D).m_contourLineStyle != ContourLineType3D.None ? 1f : 0.0f;
      else if (series is ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D)
        contourGap = (series as ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D).m_contourLineType != ContourLineType3D.None ? 1f : 0.0f;
      else if (series is ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
        contourGap = (series as ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D).m_contourLineType != ContourLineType3D.None ? 1f : 0.0f;
      else if (series is ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase)
        contourGap = (series as ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase).m_contourLineType != ContourLineTypeXY.None ? 1f : 0.0f;
      // When drawing bottom-up, stepY starts at the bottom edge of the scale, and each band's
      // height is subtracted from it before that band is placed.
      if (!topDown)
        stepY += scaleHeight;
      float scaleX = (float) offsetX + left;
      // If the count in nvjhk differs from the count of m_listSteps (0 when the list is null),
      // ysrip is called before the step list is read from nvjhl.
      if (palette.nvjhk.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
        palette.ysrip();
      System.Collections.Generic.List<PaletteStep> steps = palette.nvjhl;
      int stepCount = steps.Count;
      // With no steps there is nothing to scale against, so nothing is drawn and no labels are
      // added.
      if (stepCount < 1)
        return;
      // The bands share availableHeight in proportion to their value spans, measured from the
      // palette minimum up to the last step's maximum.
      double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
      // There is one contour strip between each pair of bands, so one fewer strip than bands.
      // Example: scaleHeight 100, 3 steps and a 1-pixel gap leave 98 pixels for the bands.
      double availableHeight = scaleHeight - (stepCount - 1) * contourGap;
      string labelText = "";
      ElvaRo.RenderingDefinitions.RectangleRD labelBounds = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
      // This also stops a zero or negative height from reaching the proportional division below.
      if (availableHeight <= 0.0)
        return;
      // The first band's height is truncated to whole pixels, and the dropped fraction is kept in
      // remainder. Example: min 0, step maxima 10/20/30, 98 pixels. The exact height is 98*10/30 =
      // 32.667, so the band is 32 pixels and remainder is 0.667.
      double remainder = 0.0;
      double stepValueSpan = System.Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
      remainder = availableHeight * stepValueSpan / valueRange;
      float stepHeight = (float) (int) (availableHeight * stepValueSpan / valueRange);
      remainder -= (double) stepHeight;
      if (!topDown)
        stepY -= stepHeight;
      // In bottom-up mode this is the bottom edge of the first band, which is the bottom of the
      // frame. In topDown mode it is replaced after the loop.
      float frameBottom = (float) offsetY + stepY + stepHeight;
      float frameTop = (float) offsetY + top;
      // Every band rectangle is snapped to integer pixels, so neighbouring bands neither overlap
      // nor leave gaps.
      ElvaRo.RenderingDefinitions.RectangleRD stepRect = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) scaleX, (float) (int) (offsetY + stepY), (float) (int) scaleWidth, (float) (int) stepHeight);
      Fill fill = qbtzx(fillStyle, palette, steps, baseColor, 0, false, topDown);
      float gridWidth = (float) gridSize.Width;
      float gridHeight = (float) gridSize.Height;
      ElvaRo.RenderingDefinitions.RectangleRD clipRect = stepRect;
      float labelX;
      float labelY;
      float borderTop;
      float borderLeft;
      float borderRight;
      float borderBottom;
      // The band is only filled when qbuho returns true. clipRect is passed by ref, and whatever
      // qbuho leaves in it becomes the clip for the fill and the wireframe.
      if (qbuho(legendBox, ref clipRect, true))
      {
        ElvaRo.RenderingDefinitions.RectangleRD roundedClip = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) clipRect.X, (float) (int) clipRect.Y, (float) (int) clipRect.Width, (float) (int) clipRect.Height);
        // m_viewXY.nvjlz is given the integer clip before the fill is drawn. On this path it is
        // not set back afterwards.
        this.m_viewXY.nvjlz = roundedClip;
        FillScaleRect(fillStyle, stepRect, fill, roundedClip);
        // The wireframe is anchored at the band's bottom edge and is one pixel shorter than the
        // band. It is drawn with the oapkn clip narrowed to clipRect, and the previous clip is put
        // back after it.
        ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.oapkn.atqeo();
        this.oapkn.atqep(clipRect);
        DrawScaleWireframe(series, scaleX, (float) offsetY + stepY + stepHeight, gridWidth, gridHeight, scaleWidth, stepHeight - 1f, steps, 0, topDown);
        this.oapkn.atqep(previousClip);
      }
      // The strip after band 0 is drawn here. Bottom-up, stepY moves up by the gap so the strip
      // sits above the band. TopDown, stepY moves below the band and then past the strip.
      if (0.0f < (double) contourGap)
      {
        if (!topDown)
          stepY -= contourGap;
        else
          stepY += stepHeight;
        stepRect = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) scaleX, (float) (int) (offsetY + stepY), (float) (int) scaleWidth, (float) (int) contourGap);
        // The band's fill object is reused for the strip: its colour comes from qbtts for this
        // step, and it is forced to a solid, colour-only fill. The next band's fill replaces this
        // object anyway.
        fill.nvjes = qbtts(series, steps, 0);
        fill.m_enumGradientFillType = GradientFill.Solid;
        fill.m_enumStyle = RectFillStyle.ColorOnly;
        clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
        if (qbuho(legendBox, ref clipRect, true))
        {
          // Here nvjlz is saved and restored around qbukt, so narrowing it only affects the strip.
          ElvaRo.RenderingDefinitions.RectangleRD savedClip = this.m_viewXY.nvjlz;
          this.m_viewXY.nvjlz = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) clipRect.X, (float) (int) clipRect.Y, (float) (int) clipRect.Width, (float) (int) clipRect.Height);
          qbukt(stepRect, fill, true);
          this.m_viewXY.nvjlz = savedClip;
        }
        if (topDown)
          stepY += contourGap;
      }
      else if (topDown)
        stepY += stepHeight;
      // Index -1 asks npyhc for the minimum-value label. It goes at the bottom edge of the scale,
      // or at the top when topDown.
      labelText = tcxas.npyhc(series, palette, -1);
      labelBounds = this.oapfv(labelText, font);
      // All labels share this x: the right edge of the scale, plus gap, plus the border width.
      labelX = scaleX + scaleWidth + gap + borderWidth;
      labelY = (float) offsetY + top + scaleHeight + borderWidth;
      if (topDown)
        labelY = (float) offsetY + top + borderWidth;
      labelBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat((int) labelX, (int) labelY);
      // Each row and its tcwui are added together. The label is given the new row's bepha field by
      // ref.
      if (palette.m_bShowMinValueLegendLabel)
      {
        labelRows.Add(new tcwzf(labelText, labelBounds, false));
        labels.Add(new tcwui(surfaceLegend, null, labelText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, tcwsy.ucyjj, tcwsy.ucyji, 0.0, ref labelRows[labelRows.Count - 1].bepha));
      }
      // Each later band's height comes from the gap between its maximum and the previous step's
      // maximum.
      for (int stepIndex = 1; stepIndex < stepCount; ++stepIndex)
      {
        stepValueSpan = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;
        double exactHeight = stepValueSpan * availableHeight / valueRange;
        stepHeight = (float) (int) exactHeight;
        double fraction = exactHeight - (double) stepHeight;
        // Fractions carry over so that the truncated heights still add up to availableHeight.
        // Continuing the example: band 1 is 32.667 → 32, remainder 1.333 → 33, remainder 0.333.
        // Band 2 is 32, remainder 1.0 → 33. The total is 32+33+33 = 98.
        remainder += fraction;
        if (1.0 <= remainder)
        {
          ++stepHeight;
          --remainder;
        }
        if (!topDown)
          stepY -= stepHeight;
        // Here labelY is the band's top edge on screen, which is reused as the rectangle's y.
        labelY = (float) offsetY + stepY;
        stepRect = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) scaleX, (float) (int) labelY, (float) (int) scaleWidth, (float) (int) stepHeight);
        // Each band gets a new fill from qbtzx for its own step, so the previous fill is disposed
        // first.
        if (fill != null)
          fill.Dispose();
        fill = qbtzx(fillStyle, palette, steps, baseColor, stepIndex, false, topDown);
        clipRect = stepRect;
        if (qbuho(legendBox, ref clipRect, true))
        {
          ElvaRo.RenderingDefinitions.RectangleRD roundedClip = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) clipRect.X, (float) (int) clipRect.Y, (float) (int) clipRect.Width, (float) (int) clipRect.Height);
          this.m_viewXY.nvjlz = roundedClip;
          FillScaleRect(fillStyle, stepRect, fill, roundedClip);
          ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.oapkn.atqeo();
          this.oapkn.atqep(clipRect);
          DrawScaleWireframe(series, scaleX, labelY + (float) stepHeight, gridWidth, gridHeight, scaleWidth, stepHeight - 1f, steps, stepIndex, topDown);
          this.oapkn.atqep(previousClip);
        }
        if (!topDown)
          stepY -= contourGap;
        else
          stepY += stepHeight;
        labelY = (float) offsetY + stepY;
        // Strips are only drawn between bands, never after the last one.
        if (0.0f < (double) contourGap && stepIndex < stepCount - 1)
        {
          stepRect = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) scaleX, (float) (int) labelY, (float) (int) scaleWidth, (float) (int) contourGap);
          fill.nvjes = qbtts(series, steps, stepIndex);
          fill.m_enumStyle = RectFillStyle.ColorOnly;
          fill.m_enumGradientFillType = GradientFill.Solid;
          clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(stepRect.X, stepRect.Y, stepRect.Width, stepRect.Height);
          if (qbuho(legendBox, ref clipRect, true))
          {
            ElvaRo.RenderingDefinitions.RectangleRD savedClip = this.m_viewXY.nvjlz;
            this.m_viewXY.nvjlz = new ElvaRo.RenderingDefinitions.RectangleRD((float) (int) clipRect.X, (float) (int) clipRect.Y, (float) (int) clipRect.Width, (float) (int) clipRect.Height);
            qbukt(stepRect, fill, true);
            this.m_viewXY.nvjlz = savedClip;
          }
        }
        labelY = (float) offsetY + stepY;
        // The label names step stepIndex-1 and marks the boundary between that band and this one.
        // Bottom-up, the offset stepHeight + 1.5*contourGap lands in the middle of the strip below
        // this band. TopDown, the offset -stepHeight + contourGap/2 lands in the middle of the
        // strip above it.
        labelText = tcxas.npyhc(series, palette, stepIndex - 1);
        labelBounds = this.oapfv(labelText, font);
        if (!topDown)
          labelY += contourGap + (float) stepHeight + contourGap / 2f;
        else
          labelY += (float) -stepHeight + contourGap / 2f;
        labelBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat((int) labelX, (int) labelY);
        // A boundary label before the last band is added only if qbtte returns false for the rows
        // gathered so far and that step has m_bShowLegendLabel set. The else branch is reached
        // when either check fails, but it acts only on the last band.
        if (stepIndex < stepCount - 1 && !this.qbtte(labelRows, labelBounds))
        {
          if (steps[stepIndex - 1].m_bShowLegendLabel)
          {
            labelRows.Add(new tcwzf(labelText, labelBounds, false));
            tcwui stepLabel = new tcwui(surfaceLegend, null, labelText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, tcwsy.ucyjj, tcwsy.ucyji, 0.0, ref labelRows[labelRows.Count - 1].bepha);
            stepLabel.fppvw = this.oapfv(labelText, font);
            labels.Add(stepLabel);
          }
        }
        else if (stepIndex == stepCount - 1)
        {
          // For the last boundary, the final maximum label's box is estimated at offsetY + top +
          // gap, shifted by half its height. This lets the boundary label also be tested against
          // that box.
          string lastLabelText = tcxas.npyhc(series, palette, stepCount - 1);
          ElvaRo.RenderingDefinitions.RectangleRD lastLabelBounds = this.oapfv(lastLabelText, font);
          float lastLabelY = (float) offsetY + top + gap;
          if (topDown)
            lastLabelY += lastLabelBounds.Height / 2f;
          else
            lastLabelY -= lastLabelBounds.Height / 2f;
          lastLabelBounds.Location = new ElvaRo.RenderingDefinitions.PointFloat((int) labelX, (int) lastLabelY);
          // The one-element list holds only the current boundary label, so this qbtte call
          // compares that label with the estimated maximum label alone.
          if (steps[stepIndex - 1].m_bShowLegendLabel && !this.qbtte(labelRows, labelBounds) && !this.qbtte(new System.Collections.Generic.List<tcwzf>() { new tcwzf(labelText, labelBounds, false)}, lastLabelBounds))
          {
            labelRows.Add(new tcwzf(labelText, labelBounds, false));
            tcwui stepLabel = new tcwui(surfaceLegend, null, labelText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, tcwsy.ucyjj, tcwsy.ucyji, 0.0, ref labelRows[labelRows.Count - 1].bepha);
            stepLabel.fppvw = this.oapfv(labelText, font);
            labels.Add(stepLabel);
          }
        }
        // In topDown mode stepY moves past the strip even after the last band. The frame bottom
        // below uses stepRect, so this does not affect it.
        if (topDown)
          stepY += contourGap;
      }
      // Bottom-up, the frame top is the last band's top edge and the bottom stays as computed
      // earlier. TopDown, the top is inset by the border width and the bottom is the last band's
      // bottom edge. The maximum label goes at the far edge in each case.
      if (!topDown)
      {
        frameTop = stepRect.Y;
        labelY = frameTop;
      }
      else
      {
        frameTop += borderWidth;
        frameBottom = stepRect.Y + stepRect.Height;
        labelY = frameBottom;
      }
      if (steps[stepCount - 1].m_bShowLegendLabel)
      {
        labelText = tcxas.npyhc(series, palette, stepCount - 1);
        labelBounds = this.oapfv(labelText, font);
        // This row is stored with RectangleRD.Empty instead of the measured labelBounds.
        labelRows.Add(new tcwzf(labelText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
        tcwui maxLabel = new tcwui(surfaceLegend, null, labelText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, tcwsy.ucyjj, tcwsy.ucyji, 0.0, ref labelRows[labelRows.Count - 1].bepha);
        maxLabel.fppvw = this.oapfv(labelText, font);
        labels.Add(maxLabel);
      }
      // The border is centred on a line half a border width outside the band area. The clip is one
      // pixel larger so the far edges are not cut off.
      borderTop = frameTop - borderWidth / 2f;
      borderLeft = scaleX - borderWidth / 2f;
      borderRight = scaleX + scaleWidth + borderWidth / 2f;
      borderBottom = frameBottom + borderWidth / 2f;
      clipRect = new ElvaRo.RenderingDefinitions.RectangleRD(borderLeft, borderTop, borderRight - borderLeft + 1f, borderBottom - borderTop + 1f);
      if (qbuho(legendBox, ref clipRect, true))
      {
        // This is a temporary solid, non-antialiased style whose width equals the border width,
        // and it is disposed once the border is drawn.
        LineStyle borderStyle = new LineStyle((IChartNode) null);
        borderStyle.nvjes = surfaceLegend.nvjis;
        borderStyle.m_dWidth = (double) borderWidth;
        borderStyle.m_enumPattern = LinePattern.Solid;
        borderStyle.m_enumAntiAliasing = LineAntialias.None;
        borderStyle.nvjfe = tcwti.fjdce;
        ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.oapkn.atqeo();
        this.oapkn.atqep(clipRect);
        // Read as consecutive pairs, the points give the top, right, bottom and left edges. The
        // horizontal edges extend half a border width past each corner so the corners are filled
        // in.
        this.oapkn.atqeb(this.oapkn.atqef(new ElvaRo.RenderingDefinitions.PointFloat[] {new ElvaRo.RenderingDefinitions.PointFloat(borderLeft - borderWidth / 2f, borderTop), new ElvaRo.RenderingDefinitions.PointFloat(borderRight + borderWidth / 2f, borderTop), new ElvaRo.RenderingDefinitions.PointFloat(borderRight, borderTop), new ElvaRo.RenderingDefinitions.PointFloat(borderRight, borderBottom), new ElvaRo.RenderingDefinitions.PointFloat(borderLeft - borderWidth / 2f, borderBottom), new ElvaRo.RenderingDefinitions.PointFloat(borderRight + borderWidth / 2f, borderBottom), new ElvaRo.RenderingDefinitions.PointFloat(borderLeft, borderBottom), new ElvaRo.RenderingDefinitions.PointFloat(borderLeft, borderTop)}, true, borderStyle, false), true);
        this.oapkn.atqep(previousClip);
        borderStyle.Dispose();
      }
      // Only the last band's fill is still undisposed at this point, because earlier fills were
      // disposed inside the loop.
      if (fill == null)
        return;
      fill.Dispose();
    }

    /// <summary>
    /// Builds the sample wireframe for one band (from its bottom-left point, width and height) and
    /// draws each line through oapkn.atqeb. No lines are drawn when the series' wireframe type is
    /// None or the series is not one of the four handled types.
    /// </summary>
    private void DrawScaleWireframe(object series, float x, float y, float gridWidth, float gridHeight, float width, float height, System.Collections.Generic.List<PaletteStep> steps, int stepIndex, bool topDown)
    {
      System.Collections.Generic.List<tcwxg> lines = (System.Collections.Generic.List<tcwxg>) null;
      if (series is ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D)
      {
        ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D gridSeries = series as ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D;
        if (gridSeries.m_wireframeType != SurfaceWireframeType3D.None)
          lines = this.CreateSurfaceWireframeLines(x, y, width, height, (LineStyle) gridSeries.m_lineStyleWireframe, gridSeries.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, gridSeries.m_palette.m_type == PaletteType.Gradient, topDown);
      }
      else if (series is ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D)
      {
        ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D meshSeries = series as ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D;
        if (meshSeries.m_wireframeType != SurfaceWireframeType3D.None)
          lines = this.CreateSurfaceWireframeLines(x, y, width, height, (LineStyle) meshSeries.m_lineStyleWireframe, meshSeries.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, meshSeries.m_palette.m_type == PaletteType.Gradient, topDown);
      }
      else if (series is ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D)
      {
        ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D waterfallSeries = series as ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D;
        // Waterfall passes gridWidth and gridHeight for both its grid and its cell size
        // parameters.
        if (waterfallSeries.m_wireframeStyle != WaterfallWireframeType.None)
          lines = this.CreateWaterfallWireframeLines(x, y, width, height, gridWidth, gridHeight, (LineStyle) waterfallSeries.m_lineStyleWireframe, waterfallSeries.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, waterfallSeries.m_palette.m_type == PaletteType.Gradient, topDown);
      }
      else if (series is ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase)
      {
        ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase intensitySeries = series as ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase;
        // The intensity series' SurfaceWireframeType is converted by tcwxo.hqdqf into the 3D enum
        // used by the surface builder.
        if (intensitySeries.m_wireframeType != SurfaceWireframeType.None)
          lines = this.CreateSurfaceWireframeLines(x, y, width, height, intensitySeries.m_lineStyleWireframe, tcwxo.hqdqf(intensitySeries.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, intensitySeries.m_palette.m_type == PaletteType.Gradient, topDown);
      }
      if (lines == null)
        return;
      foreach (tcwxg line in lines)
        this.oapkn.atqeb(line, true);
    }

    /// <summary>
    /// Draws nothing unless the legend box shows checkboxes. The checkbox is a square of side nvjij
    /// at (x, y), and its checked state is the series' m_bVisible.
    /// </summary>
    private void DrawLegendCheckbox(object series, int x, int y, int height, ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox)
    {
      if (!legendBox.m_bShowCheckboxes)
        return;
      bool isChecked = false;
      int left = x;
      int top = y;
      // The checkbox rectangle is stored on the series through nvjnw.vakus before the clip test,
      // so it is set even when qbuho returns false and nothing is drawn. Other series types stay
      // unchecked and record nothing.
      if (series is ElvaRo.WinForms.Charting.Series3D.SeriesBase3D)
      {
        isChecked = (series as ElvaRo.WinForms.Charting.Series3D.SeriesBase3D).m_bVisible;
        (series as ElvaRo.WinForms.Charting.Series3D.SeriesBase3D).nvjnw.vakus = new ElvaRo.RenderingDefinitions.RectangleRD((float) left, (float) top, (float) legendBox.nvjij, (float) legendBox.nvjij);
      }
      else if (series is ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY)
      {
        isChecked = (series as ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY).m_bVisible;
        (series as ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY).nvjnw.vakus = new ElvaRo.RenderingDefinitions.RectangleRD((float) left, (float) top, (float) legendBox.nvjij, (float) legendBox.nvjij);
      }
      ElvaRo.RenderingDefinitions.RectangleRD clipRect = new ElvaRo.RenderingDefinitions.RectangleRD((float) left, (float) top, (float) legendBox.nvjij, (float) legendBox.nvjij);
      if (!this.qbuho(legendBox, ref clipRect, true))
        return;
      // Uses the same save, narrow and restore of the oapkn clip around atqfa.
      ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.oapkn.atqeo();
      this.oapkn.atqep(clipRect);
      this.oapkn.atqfa(left, top, legendBox.nvjij, legendBox.nvjht, isChecked, legendBox.nvjhn, legendBox.nvjho);
      this.oapkn.atqep(previousClip);
    }

    /// <summary>
    /// Builds the lines for a surface-style wireframe type, using a copy of the series' wireframe
    /// style. Returns null for None. The copy is disposed before returning, after the builders have
    /// produced their lines.
    /// </summary>
    private System.Collections.Generic.List<tcwxg> CreateSurfaceWireframeLines(float x, float y, float width, float height, LineStyle wireframeStyle, SurfaceWireframeType3D wireframeType, System.Collections.Generic.List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool topDown)
    {
      LineStyle lineStyle = new LineStyle((IChartNode) null);
      lineStyle.nvjes = wireframeStyle.nvjes;
      lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
      lineStyle.nvjfe = tcwti.fjdce;
      lineStyle.m_dWidth = wireframeStyle.m_dWidth;
      // For WireframePalettedByY the colour becomes the band's own step colour, but only when
      // stepIndex is a valid index. Otherwise the series colour stays.
      if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
        lineStyle.nvjes = steps[stepIndex].nvjes;
      System.Collections.Generic.List<tcwxg> lines = (System.Collections.Generic.List<tcwxg>) null;
      switch (wireframeType)
      {
        case SurfaceWireframeType3D.Dots:
          // Plain dots always pass false for the gradient flag, while paletted dots pass on the
          // palette's gradient setting. The dot builders are given the band's top edge (y -
          // height) and a width half a grid cell narrower.
          lines = this.qbulq(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.nvjes, steps, stepIndex, false, topDown);
          break;
        case SurfaceWireframeType3D.DotsPalettedByY:
        case SurfaceWireframeType3D.DotsPalettedByValue:
          lines = this.qbulq(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.nvjes, steps, stepIndex, gradient, topDown);
          break;
        case SurfaceWireframeType3D.DotsSourcePointColored:
          lines = this.qbulp(false, x, y - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
          break;
        case SurfaceWireframeType3D.Wireframe:
        case SurfaceWireframeType3D.WireframePalettedByY:
        case SurfaceWireframeType3D.WireframePalettedByValue:
          lines = this.CreateWireframeGrid(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, topDown);
          break;
        case SurfaceWireframeType3D.WireframeSourcePointColored:
          lines = this.CreateSourcePointColoredWireframe(x, y, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
          break;
        case SurfaceWireframeType3D.None:
          break;
      }
      lineStyle.Dispose();
      return lines;
    }

    /// <summary>
    /// Maps each waterfall wireframe type to the matching surface wireframe type and builds it with
    /// the shared grid builders. Values with no case, including None, return null. The PalettedByY
    /// branch indexes steps without a bounds check, so stepIndex must be a valid index there.
    /// </summary>
    private System.Collections.Generic.List<tcwxg> CreateWaterfallWireframeLines(float x, float y, float width, float height, float gridWidth, float gridHeight, LineStyle wireframeStyle, WaterfallWireframeType wireframeType, System.Collections.Generic.List<PaletteStep> steps, int stepIndex, float cellWidth, float cellHeight, bool gradient, bool topDown)
    {
      LineStyle lineStyle = new LineStyle((IChartNode) null);
      lineStyle.nvjes = wireframeStyle.nvjes;
      lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
      lineStyle.nvjfe = tcwti.fjdce;
      lineStyle.m_dWidth = wireframeStyle.m_dWidth;
      if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
        lineStyle.nvjes = steps[stepIndex].nvjes;
      System.Collections.Generic.List<tcwxg> lines = (System.Collections.Generic.List<tcwxg>) null;
      switch (wireframeType)
      {
        case WaterfallWireframeType.Wireframe:
          lines = this.CreateWireframeGrid(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient, topDown);
          break;
        case WaterfallWireframeType.WireframePalettedByY:
          lines = this.CreateWireframeGrid(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient, topDown);
          break;
        case WaterfallWireframeType.WireframeSourcePointColored:
          lines = this.CreateSourcePointColoredWireframe(x, y, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
          break;
      }
      lineStyle.Dispose();
      return lines;
    }

    /// <summary>
    /// Draws a full wireframe grid over the band, with each line coloured by its horizontal
    /// position along ColorSpectrumArray. The band width is split into Length-1 equal spans, one
    /// span for each pair of neighbouring colours.
    /// </summary>
    private System.Collections.Generic.List<tcwxg> CreateSourcePointColoredWireframe(float x, float y, float width, float height, float gridWidth, float gridHeight, SurfaceWireframeType3D wireframeType, LineStyle wireframeStyle)
    {
      System.Collections.Generic.List<tcwxg> lines = new System.Collections.Generic.List<tcwxg>();
      ElvaRo.RenderingDefinitions.ColorRD startColor = ElvaRo.RenderingDefinitions.ColorRD.Red;
      ElvaRo.RenderingDefinitions.ColorRD endColor = ElvaRo.RenderingDefinitions.ColorRD.Violet;
      ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2];
      // Lines start one pixel above y so that the bottom line falls inside the band.
      y -= 1f;
      int colorCount = ColorSpectrumArray.Length;
      float colorSpan = width / (float) (colorCount - 1);
      float spanStart = x;
      int colorIndex = 0;
      // A vertical line is drawn every gridWidth. spanStart and colorIndex move forward one span
      // at a time, and percent is how far the line lies into its span (0–100), passed to vhurk.
      // Example with 7 colours and width 120: spans are 20 wide, and a line at x+25 gets
      // colorIndex 1 at 25%.
      for (float lineX = x; (double) lineX < (double) x + (double) width; lineX += gridWidth)
      {
        if ((double) spanStart + (double) colorSpan < (double) lineX)
        {
          spanStart += colorSpan;
          ++colorIndex;
        }
        double percent = (lineX - spanStart) / colorSpan * 100f;
        startColor = ColorSpectrumArray[colorIndex];
        endColor = ColorSpectrumArray[colorIndex + 1];
        points[0] = new ElvaRo.RenderingDefinitions.PointFloat(lineX, y);
        points[1] = new ElvaRo.RenderingDefinitions.PointFloat(lineX, y - height);
        LineStyle lineStyle = new LineStyle((IChartNode) null);
        lineStyle.nvjes = startColor.vhurk(endColor, percent);
        lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
        lineStyle.nvjfe = wireframeStyle.nvjfe;
        lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
        lineStyle.m_dWidth = wireframeStyle.m_dWidth;
        lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
        lines.Add(this.oapkn.atqef(points, true, lineStyle, false));
        lineStyle.Dispose();
      }
      // Horizontal lines are drawn every gridHeight upward and are split into gridWidth segments,
      // each coloured in the same way as the vertical lines.
      for (float lineY = y; (double) y - (double) height < (double) lineY; lineY -= gridHeight)
      {
        spanStart = x;
        colorIndex = 0;
        for (float segmentX = x; (double) segmentX < (double) x + (double) width; segmentX += gridWidth)
        {
          // The last segment is shifted back so that it ends exactly at x+width and does not run
          // past the band.
          if ((double) x + (double) width < (double) segmentX + (double) gridWidth)
            segmentX = x + width - gridWidth;
          if ((double) spanStart + (double) colorSpan < (double) segmentX)
          {
            spanStart += colorSpan;
            ++colorIndex;
          }
          double percent = (segmentX - spanStart) / colorSpan * 100f;
          startColor = ColorSpectrumArray[colorIndex];
          endColor = ColorSpectrumArray[colorIndex + 1];
          points[0] = new ElvaRo.RenderingDefinitions.PointFloat(segmentX, lineY);
          points[1] = new ElvaRo.RenderingDefinitions.PointFloat(segmentX + gridWidth, lineY);
          LineStyle lineStyle = new LineStyle((IChartNode) null);
          lineStyle.nvjes = startColor.vhurk(endColor, percent);
          lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
          lineStyle.nvjfe = wireframeStyle.nvjfe;
          lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
          lineStyle.m_dWidth = wireframeStyle.m_dWidth;
          lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
          lines.Add(this.oapkn.atqef(points, true, lineStyle, false));
          lineStyle.Dispose();
        }
      }
      return lines;
    }

    /// <summary>
    /// Builds the vertical and horizontal lines of a grid over one band. With gradient on, colours
    /// blend from the previous step's colour to this step's colour. Otherwise every line uses the
    /// style colour. Plain Wireframe always turns gradient off.
    /// </summary>
    private System.Collections.Generic.List<tcwxg> CreateWireframeGrid(float x, float y, float width, float height, float gridWidth, float gridHeight, SurfaceWireframeType3D wireframeType, System.Collections.Generic.List<PaletteStep> steps, int stepIndex, LineStyle wireframeStyle, bool gradient, bool topDown)
    {
      System.Collections.Generic.List<tcwxg> lines = new System.Collections.Generic.List<tcwxg>();
      ElvaRo.RenderingDefinitions.ColorRD color = steps[stepIndex].nvjes;
      // Band 0 has no step before it, so its own colour is used at both ends of the blend.
      ElvaRo.RenderingDefinitions.ColorRD previousColor = 1 <= stepIndex ? steps[stepIndex - 1].nvjes : color;
      double lineIndex = 0.0;
      // lineCount is fractional. It spreads the percent values evenly over the band height rather
      // than over a whole number of lines.
      double lineCount = height / gridHeight;
      if (wireframeType == SurfaceWireframeType3D.Wireframe)
      {
        gradient = false;
        color = wireframeStyle.nvjes;
      }
      else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
      {
        // For paletted types the passed-in style is recolored to the step colour, and that colour
        // is used for the non-gradient lines. In topDown mode the two ends are swapped so the
        // blend runs in the same direction as the bands.
        wireframeStyle.nvjes = color;
        if (topDown)
        {
          ElvaRo.RenderingDefinitions.ColorRD swapColor = color;
          color = previousColor;
          previousColor = swapColor;
        }
      }
      ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[2];
      y -= 1f;
      float originalGridHeight = gridHeight;
      for (float lineX = x; (double) lineX < (double) x + (double) width; lineX += gridWidth)
      {
        if (gradient)
        {
          lineIndex = 0.0;
          // A grid cell taller than the band is clamped to the band height for the vertical
          // segments. It is restored before the horizontal lines are built.
          if ((double) height < (double) gridHeight)
            gridHeight = height;
          bool more = true;
          // Each vertical line is split into segments of one grid cell, each coloured by its
          // index. The last segment is pulled back so that it ends at the band's top. Example:
          // height 32, gridHeight 10 gives segments starting at y, y-10, y-20 and then y-22, at
          // 0%, 31.25%, 62.5% and 93.75%.
          for (float segmentY = y; (double) y - (double) height < (double) segmentY & more; segmentY -= gridHeight)
          {
            if ((double) segmentY - (double) gridHeight < (double) y - (double) height)
            {
              segmentY = y - height + gridHeight;
              more = false;
            }
            double percent = 100.0 * lineIndex / lineCount;
            points[0] = new ElvaRo.RenderingDefinitions.PointFloat(lineX, segmentY);
            points[1] = new ElvaRo.RenderingDefinitions.PointFloat(lineX, segmentY - gridHeight);
            LineStyle lineStyle = new LineStyle((IChartNode) null);
            lineStyle.nvjes = previousColor.vhurk(color, percent);
            lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
            lineStyle.nvjfe = wireframeStyle.nvjfe;
            lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
            lineStyle.m_dWidth = wireframeStyle.m_dWidth;
            lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
            lines.Add(this.oapkn.atqef(points, true, lineStyle, false));
            lineIndex += 1.0;
            lineStyle.Dispose();
          }
        }
        else
        {
          // Without a gradient each column is a single line in the style colour.
          points[0] = new ElvaRo.RenderingDefinitions.PointFloat(lineX, y);
          points[1] = new ElvaRo.RenderingDefinitions.PointFloat(lineX, y - height);
          lines.Add(this.oapkn.atqef(points, true, wireframeStyle, false));
        }
      }
      lineIndex = 0.0;
      gridHeight = originalGridHeight;
      // One horizontal line is drawn per grid cell height, from the bottom up. Each line is
      // blended by its index when gradient is on, and uses the style colour otherwise.
      for (float lineY = y; (double) y - (double) height < (double) lineY; lineY -= gridHeight)
      {
        LineStyle lineStyle = new LineStyle((IChartNode) null);
        lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
        lineStyle.nvjfe = wireframeStyle.nvjfe;
        lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
        lineStyle.m_dWidth = wireframeStyle.m_dWidth;
        lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
        points[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, lineY);
        points[1] = new ElvaRo.RenderingDefinitions.PointFloat(x + width, lineY);
        if (gradient)
        {
          double percent = 100.0 * lineIndex / lineCount;
          lineStyle.nvjes = previousColor.vhurk(color, percent);
          lines.Add(this.oapkn.atqef(points, true, lineStyle, false));
          lineIndex += 1.0;
        }
        else
        {
          lineStyle.nvjes = wireframeStyle.nvjes;
          lines.Add(this.oapkn.atqef(points, true, lineStyle, false));
        }
        lineStyle.Dispose();
      }
      return lines;
    }

    /// <summary>
    /// Fills a band rectangle. For FromSurfacePoints the band is split into Length-1 equal vertical
    /// sections, and each section runs from one ColorSpectrumArray colour to the next. After this
    /// the fill object keeps the last pair of colours. Any other style fills the whole rectangle
    /// once with the fill as given.
    /// </summary>
    private void FillScaleRect(SurfaceFillStyle fillStyle, ElvaRo.RenderingDefinitions.RectangleRD rect, Fill fill, ElvaRo.RenderingDefinitions.RectangleRD clipRect)
    {
      if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
      {
        float sectionWidth = rect.Width / (float) (ColorSpectrumArray.Length - 1);
        float sectionX = rect.X;
        for (int index = 0; index < ColorSpectrumArray.Length - 1; ++index)
        {
          ElvaRo.RenderingDefinitions.RectangleRD sectionRect = new ElvaRo.RenderingDefinitions.RectangleRD(sectionX, rect.Y, sectionWidth, rect.Height);
          fill.nvjes = ColorSpectrumArray[index];
          fill.nvjew = ColorSpectrumArray[index + 1];
          this.qbukt(sectionRect, fill, true);
          sectionX += sectionWidth;
        }
      }
      else
        this.qbukt(rect, fill, true);
    }
  }
}
