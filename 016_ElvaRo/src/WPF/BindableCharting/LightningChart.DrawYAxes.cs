// DrawYAxes, the Direct3D pass LanneRen.DrawXYChart calls (grids behind or in front of the series, then ticks, labels and
// titles). It follows the GDI twin DrawYAxesGDI (LightningChart.YAxesGdi.cs, same two flags, same walk over the visible
// Y axes) on the engine m_rd, with the Direct3D helpers AddYAxisTitleToTextBatch (its second list is the view's
// m_listMousedYAxisTitles, refilled at the end of the pass and hit-tested by the view), DrawMiniScale,
// DrawRectFillRotatedBordered(.., false) and MakeGridLinesFromTickCoords; the lines are made as the X pass
// (LightningChart.XAxis) makes them, into the axis' own draw data m_ddMinorGrid/m_ddMajorGrid/m_ddMinorTicks/
// m_ddMajorTicks (AxisY.FreeDrawData releases them).
// Beyond the GDI twin, this pass has the palette-axis effect, the custom-tick re-sort, the scale nibs, hidden major
// ticks having no length, the axis active area (X and width per tick side), the label size measured for Direct3D
// only while unknown, stored values kept only without custom ticks, the grid strip list cleared per grid pass, grid
// lines and minor ticks made once per draw-data life, custom grid colours from the in-range points, the axis line at
// the segment top, title/units offsets (visible ticks + gap + labels), their cached measured size, hit rectangles
// (m_rectDraw + UpdateDrawRectWPF), the label/mini scale/title lists handed to the auto label locator, the
// highlighted axis-line inner rect (the X pass' colours) and the moused title/units colour
// (MouseTitleHighlightColor, as LanneRen.PolarAndRound does).
using System;
using System.Collections.Generic;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;

using RD = ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
namespace ElvaRo.WPF.BindableCharting
{
  public sealed partial class LightningChart
  {
    void DrawYAxes
    (
      bool drawTicksAndAxis,
      bool drawGrid
    )
    {
      // return if no gdi
      if
      (
        this.m_rd == null
        || this.m_viewXY == null
        || this.m_viewXY.m_listYAxes == null
      ) return;

      // return if no axes
      try
      {
        if
        (
          (this.m_viewXY.m_listYAxes != null
          ? this.m_viewXY.m_listYAxes.Count
          : 0) <= 0
        ) return;

        // return if no chart size
        if
        (
          this.m_iClientSizeH - this.m_viewXY.m_iMarginBottom - this.m_viewXY.m_iMarginTop
          < 0
        ) return;

        // grid strips of the Y axes are gathered anew in a grid pass
        if (drawGrid)
          this.m_listGridFillRectsY.Clear();

        string strTimeFormat;
        string strNumberFormat;
        string strValueFormat = "";

        int iYAxisTickEnd = 0;
        int iYAxisMinorTickEnd = 0;
        int iYAxisTickStart = 0;
        int iYAxisTickStartNext = 0;
        int iYAxisMinorTickStart = 0;
        int iYAxisMinorTickStartNext = 0;
        int iLabelX = 0;


        double dMinimum = 0, dMaximum = 0;
        string strValue;

        // used in axis grid creation:
        bool[] aRemovedValuesCoincideMajorMinorTicks = null;
        double[] aMajorTickPoints = null;
        int[] aMajorAxisTickPixelWidths = null;

        double dMaxTickLength = 0;

        var batchAxisLabels =
          new List<RD.BatchTextDrawItem>();
        var batchAxisTitle =
          new List<RD.BatchTextDrawItem>();
        var miniScaleItems = new List<RD.BatchTextDrawItem>();
        var listPureTitles = new List<RD.BatchTextDrawItem>();

        // calculate max size palette divisions - for putting axis values correctly and for minimizing point drawing overhead
        int mySeriesPaletteMaxStepCount = 0;

        if (this.m_viewXY.m_listYAxes != null)
        {
          foreach (var axisY in this.m_viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
          {
            if (axisY.m_bUsePalette
                && axisY.m_series != null
                && axisY.m_series.m_palette
                != null
                && (axisY.m_series.m_palette.m_listSteps != null
                ? axisY.m_series.m_palette.m_listSteps.Count
                : 0) > 0)
            {
              ValueRangePalette palette = axisY.m_series.m_palette;

              // The sorted, scaled step list is rebuilt whenever its size no longer matches the
              // palette's step list.
              if (palette.m_listSteps.Count
                  != palette.m_listSortedScaledPaletteSteps.Count)
              {
                palette.UpdateSortedScaledPalette();
              }
              if (mySeriesPaletteMaxStepCount
                  < palette.m_listSortedScaledPaletteSteps.Count)
                mySeriesPaletteMaxStepCount =
                  palette.m_listSortedScaledPaletteSteps.Count;
            }
          }
        }

        var axisLayout = this.m_viewXY.m_axisLayout;

        var axisGridStrips = XYAxisGridStrips.None;
        var yAxesAutoPlacement = YAxisAutoPlacement.Off;
        var yAxesLayout = YAxesLayout.Layered;

        int yAxisIndexForGrid = 0;
        bool bYAxisTitleAutoplacement = false;

        if (axisLayout != null)
        {
          axisGridStrips = axisLayout.m_axisGridStrips;
          yAxesAutoPlacement = axisLayout.m_YAxisAutoPlacement;
          yAxesLayout = axisLayout.m_YAxesLayout;
          yAxisIndexForGrid = axisLayout.m_iYGridAxisIndex;
          bYAxisTitleAutoplacement = axisLayout.m_bYAxisTitleAutoplacement;
        }


        for (int j = 0; j < this.m_iVisibleYAxisCount; j++)
        {

          var drawItem =
            new YAxisDrawItem();

          drawItem.axisY =
            this.m_listVisibleYAxes[j];

          // In a grid-only pass, an axis whose major grid is hidden is skipped, unless Y-direction
          // grid strips are enabled.
          if (drawItem.axisY != null && drawItem.axisY.m_bVisible)
          {
            // xaxis/yaxis grid strips
            if
            (
              !(
                drawGrid
                && (drawItem.axisY.m_majorGrid != null
                && !drawItem.axisY.m_majorGrid.m_bVisible
                && (axisGridStrips
                == XYAxisGridStrips.None
                || axisGridStrips
                == XYAxisGridStrips.X))
              )
            )
            {
              // set for properties that are accessed from merged AxisY
              if (drawItem.axisY != null)
                drawItem.axisY.SetSubNodeOwners(this.m_viewXY);

              strTimeFormat =
                drawItem.axisY.m_strLabelsTimeFormat;
              strNumberFormat =
                drawItem.axisY.m_strLabelsNumberFormat;

              iYAxisTickEnd = 0;
              iYAxisMinorTickEnd = 0;

              drawItem.colorLabels =
                drawItem.axisY.m_labelsFontColor;

              dMinimum =
                drawItem.axisY.m_dMinimum;
              dMaximum =
                drawItem.axisY.m_dMaximum;

              drawItem.font =
                drawItem.axisY.m_labelsFont;
              drawItem.labelLocation =
                new RD.PointFloat();

              int start;

              // A manual position is a percentage of the plot width measured from the left margin.
              // For example, with client width 1080, left margin 50, right margin 30 and 25 %, the
              // start is 50 + round(0.25 * 1000) = 300, plus the offset.
              if (yAxesAutoPlacement == YAxisAutoPlacement.Off)
              {
                // calculate from plot area's width and settings percents start from left

                start =
                  this.m_viewXY.m_iMarginLeft
                  + MathRoutines.RoundToInt
                  (
                    drawItem.axisY.m_dPositionInPercents
                    / 100
                    * (
                      this.m_iClientSizeW
                      - this.m_viewXY.m_iMarginRight
                      - this.m_viewXY.m_iMarginLeft
                    )
                  )
                  + drawItem.axisY.m_iPositionOffset;
              }
              else
              {
                // With auto placement, the precomputed position for this visible axis index is
                // used, truncated to an integer.
                start =
                  (int)this.m_aYAxisPosition[j];
              }

              // start is moved so that the axis line of the given thickness ends at the placement
              // point (left alignment), or is centred on it (centre alignment).
              if
                (drawItem.axisY.m_enumAlignment == AlignmentHorizontal.Left)
              {
                start -=
                  (int)drawItem.axisY.m_dAxisThickness;
              }
              else if
                (drawItem.axisY.m_enumAlignment
                 == AlignmentHorizontal.Center)
              {
                start -=
                  (int)drawItem.axisY.m_dAxisThickness / 2;
              }

              // Custom ticks are re-sorted before they are read when a change asked for it (the X pass,
              // LightningChart.XAxis, does this here too).
              if (drawItem.axisY.m_bCustomTicksEnabled && drawItem.axisY.m_bCustomTicksSortPending)
                drawItem.axisY.UpdateSortedCustomAxisTickList();

              double[] aCustomTickValues = null;
              if (drawItem.axisY.m_bCustomTicksEnabled)
              {
                aCustomTickValues =
                  drawItem.axisY.CalculateTickMajor(
                    ref aRemovedValuesCoincideMajorMinorTicks,
                    ref aMajorTickPoints,
                    ref aMajorAxisTickPixelWidths,
                    drawGrid,
                    drawTicksAndAxis,
                    ref dMaxTickLength);
              }

              if (drawItem.axisY.m_majorTickStyle != null)
              {
                // With custom ticks, the major tick length is the longest custom tick length
                // reported by CalculateTickMajor.
                if
                  (drawItem.axisY.m_bCustomTicksEnabled)
                  iYAxisTickEnd = (int)dMaxTickLength;
                else
                  iYAxisTickEnd =
                    drawItem.axisY.m_majorTickStyle.m_iLineLength;
                if (drawItem.axisY.m_majorTickStyle.m_bVisible == false)
                  iYAxisTickEnd = 0;

                // Near ticks extend to the left of the axis line. With start 100, thickness 3 and
                // length 6, the tick runs from 97 to 103, and the label sits the label-tick gap to
                // the left of 97.
                if
                  (drawItem.axisY.m_majorTickStyle.m_enumAlignment
                   == Alignment.Near)
                {
                  iYAxisTickStart =
                    start - iYAxisTickEnd
                    + (int)drawItem.axisY.m_dAxisThickness;
                  iLabelX =
                    iYAxisTickStart
                    - (int)drawItem.axisY.m_dLabelTickGap;
                  iYAxisTickStartNext =
                    iYAxisTickStart + iYAxisTickEnd;
                  drawItem.axisY.m_rectAxisActiveArea.X = iLabelX;
                  if (drawItem.axisY.m_bLabelsVisible)
                    drawItem.axisY.m_rectAxisActiveArea.X -= drawItem.axisY.m_fValueLabelMaxSize;
                }
                else if
                  (drawItem.axisY.m_majorTickStyle.m_enumAlignment
                   == Alignment.Far)
                {
                  // Far ticks begin at start and extend to the right, and the label follows after
                  // the gap.
                  iYAxisTickStart =
                    start;
                  iYAxisTickStartNext =
                    iYAxisTickStart + iYAxisTickEnd;
                  iLabelX =
                    iYAxisTickStartNext
                    + (int)drawItem.axisY.m_dLabelTickGap;
                  drawItem.axisY.m_rectAxisActiveArea.X = iYAxisTickStart;
                }
                else
                {
                  // Centred ticks straddle the middle of the axis line. With start 100, length 6
                  // and thickness 3, the tick runs from 98 to 104.
                  iYAxisTickStart =
                    start - iYAxisTickEnd / 2
                    + (int)(drawItem.axisY.m_dAxisThickness / 2);
                  iYAxisTickStartNext =
                    iYAxisTickStart + iYAxisTickEnd;
                  iLabelX = start;
                  drawItem.axisY.m_rectAxisActiveArea.X = iYAxisTickStart;
                }
              }
              else
              {
                iYAxisTickStart = start;
                iYAxisTickStartNext = iYAxisTickStart + iYAxisTickEnd;
                iLabelX = start;
                drawItem.axisY.m_rectAxisActiveArea.X = iYAxisTickStart;
                if (drawItem.axisY.m_bLabelsVisible)
                {
                  // Without a major tick style, labels sit directly at the axis, so the active
                  // area is widened to the left by the label gap plus the label size.
                  drawItem.axisY.m_rectAxisActiveArea.X -=
                    (float)
                    (
                      drawItem.axisY.m_dLabelTickGap
                      + drawItem.axisY.m_fValueLabelMaxSize
                    );
                }
              }

              // The active area is as wide as ticks, gap and labels together, or the axis line if that is wider.
              if (drawItem.axisY.m_bLabelsVisible)
                drawItem.axisY.m_rectAxisActiveArea.Width = (float)Math.Max(
                  iYAxisTickEnd + drawItem.axisY.m_dLabelTickGap + drawItem.axisY.m_fValueLabelMaxSize,
                  drawItem.axisY.m_dAxisThickness);
              else
                drawItem.axisY.m_rectAxisActiveArea.Width = (float)Math.Max(iYAxisTickEnd, drawItem.axisY.m_dAxisThickness);

              drawItem.labelLocation.X = iLabelX;

              if (drawItem.axisY.m_minorTickStyle != null)
              {
                iYAxisMinorTickEnd =
                  drawItem.axisY.m_minorTickStyle.m_iLineLength;

                if
                  (drawItem.axisY.m_minorTickStyle.m_enumAlignment
                   == Alignment.Near)
                {
                  iYAxisMinorTickStart =
                    start - iYAxisMinorTickEnd
                    + (int)drawItem.axisY.m_dAxisThickness;
                  iYAxisMinorTickStartNext =
                    iYAxisMinorTickStart + iYAxisMinorTickEnd;
                }
                else if
                  (drawItem.axisY.m_minorTickStyle.m_enumAlignment
                   == Alignment.Far)
                {
                  iYAxisMinorTickStart =
                    start;
                  iYAxisMinorTickStartNext =
                    iYAxisMinorTickStart + iYAxisMinorTickEnd;
                }
                else
                {
                  iYAxisMinorTickStart =
                    start - iYAxisMinorTickEnd / 2
                    + (int)(drawItem.axisY.m_dAxisThickness / 2);
                  iYAxisMinorTickStartNext =
                    iYAxisMinorTickStart + iYAxisMinorTickEnd;
                }
              }

              bool bLogScale =
                drawItem.axisY.m_scaleType == ScaleType.Logarithmic;

              float fGraphSegmentTop = 0;
              float fGraphSegmentHeight = 0;

              drawItem.axisY.GetGraphSegmentTopAndHeight
              (
                out fGraphSegmentTop,
                out fGraphSegmentHeight
              );

              // do not draw if graph area is too small
              if (fGraphSegmentHeight >= 1)
              {
                if (drawItem.axisY.m_fValueLabelMaxSize < 0 || drawItem.axisY.m_iLabelsDimensionsOnAxis < 0)
                  drawItem.axisY.m_iLabelsDimensionsOnAxis =
                    drawItem.axisY.CalculateMaxLabelHeight(true);

                // A negative maximum label size means it has not been measured yet. The measured
                // label dimension along the axis is used instead.
                if (drawItem.axisY.m_fValueLabelMaxSize < 0)
                {
                  //text with the max height must measured...
                  drawItem.axisY.m_fValueLabelMaxSize =
                    drawItem.axisY.m_iLabelsDimensionsOnAxis;
                }

                // user defined ticks will not override the automatically generated...
                if (drawItem.axisY.m_aCreatedMajorGrid == null)
                {
                  aCustomTickValues =
                    drawItem.axisY.CalculateLabelTextFormatAndMajorGridValues
                    (
                      fGraphSegmentHeight,
                      ref strNumberFormat,
                      ref strTimeFormat,
                      ref strValueFormat,
                      this.m_measureString
                    );
                }
                else
                {
                  if (!drawItem.axisY.m_bCustomTicksEnabled)
                  {
                    aCustomTickValues =
                      drawItem.axisY.m_aCreatedMajorGrid;
                    strTimeFormat =
                      drawItem.axisY.m_strCreatedTimeFormat;
                    strNumberFormat =
                      drawItem.axisY.m_strCreatedTickTextFormat;
                    strValueFormat =
                      drawItem.axisY.m_strCreatedLabelFormat;
                  }
                }

                drawItem.axisY.m_aTickValuesMajor0 =
                  aCustomTickValues;
                drawItem.axisY.m_strTimeFormat =
                  strTimeFormat;
                drawItem.axisY.m_strTickTextFormat =
                  strNumberFormat;

                int valuesCount = 0;
                if (aCustomTickValues != null)
                  valuesCount = aCustomTickValues.Length;

                // Each major tick is a line of two points, start and end, so the array holds two
                // entries per tick value.
                RD.PointFloat[] tickPoints =
                  new RD.PointFloat[valuesCount * 2];

                int drawTickIndex = 0;

                drawItem.rectUnknownDim =
                  RD.RectangleRD.Empty;
                drawItem.axisY.m_rectAxisActiveArea.Y = fGraphSegmentTop;
                drawItem.axisY.m_rectAxisActiveArea.Height = fGraphSegmentHeight;

                double value;

                bool bCustomTicksEnabledAndSmallExtents =
                  drawItem.axisY.m_bCustomTicksEnabled
                  && !drawItem.axisY.m_bDivisionReduction;

                int labelPropertiesIndex = 0;
                drawItem.iHeightOfLastLabelInPixels = 0;
                int labelCount = 0;
                // This call also fills iHeightOfLastLabelInPixels, which the overlap test for
                // custom tick labels uses below.
                int tickIndex =
                  CalculateYAxisLabelDrawProperties
                  (
                    drawItem.axisY,
                    drawItem.axisY.m_dMinimum,
                    drawItem.axisY.m_dMaximum,
                    strNumberFormat, strTimeFormat,
                    aCustomTickValues,
                    valuesCount,
                    drawItem.font,
                    m_measureString,
                    fGraphSegmentHeight,
                    ref labelPropertiesIndex,
                    ref drawItem.iHeightOfLastLabelInPixels
                  );

                // iMaxAxisBottom is only read for custom ticks.
                int iMaxAxisBottom = int.MaxValue; // only when using custom values
                for (int i = 0; i < valuesCount; i++)
                {
                  value =
                    aCustomTickValues[i];

                  // ytick coordinate
                  tickPoints[drawTickIndex].Y =
                    drawItem.axisY.ValueToCoord(value
                                                , fGraphSegmentTop,
                                                fGraphSegmentHeight);

                  if (drawItem.axisY.m_bCustomTicksEnabled)
                  {
                    if (drawItem.axisY.m_majorTickStyle.m_enumAlignment
                        == Alignment.Near)
                    {
                      tickPoints[drawTickIndex].X =
                        iYAxisTickStartNext - (float)aMajorTickPoints[i];
                      tickPoints[drawTickIndex + 1].X =
                        iYAxisTickStartNext;
                    }
                    else if
                     (drawItem.axisY.m_majorTickStyle.m_enumAlignment
                      == Alignment.Center)
                    {
                      float centerX =
                        (float)(iYAxisTickStartNext + iYAxisTickStart) / 2;
                      tickPoints[drawTickIndex].X =
                        centerX - (float)
                        aMajorTickPoints[i] / 2;
                      tickPoints[drawTickIndex + 1].X =
                        centerX + (float)
                        aMajorTickPoints[i] / 2;
                    }
                    else
                    {
                      tickPoints[drawTickIndex].X =
                        iYAxisTickStart;
                      tickPoints[drawTickIndex + 1].X =
                        iYAxisTickStart + (float)aMajorTickPoints[i];
                    }
                  }
                  else
                  {
                    tickPoints[drawTickIndex].X = iYAxisTickStart;
                    tickPoints[drawTickIndex + 1].X = iYAxisTickStartNext;
                  }
                  // Tick lines are horizontal, so the end point takes the start point's Y.
                  tickPoints[drawTickIndex + 1].Y = tickPoints[drawTickIndex].Y;

                  if
                    (drawTicksAndAxis
                     && drawItem.axisY.m_bLabelsVisible
                     && drawItem.axisY.m_dMinimum <= value
                     && value <= drawItem.axisY.m_dMaximum)
                  {
                    labelCount++;

                    strValue =
                      drawItem.axisY.DoFormatLabelValue(value);

                    if (string.IsNullOrEmpty(strValue))
                      strValue =
                        drawItem.axisY.FormatAxisValue
                        (
                          value
                          , strTimeFormat
                          , strNumberFormat
                          , true
                        );

                    // Label Y is rounded to a whole pixel so that text is positioned on integer
                    // coordinates.
                    drawItem.labelLocation.Y = MathRoutines.RoundToInt(tickPoints[drawTickIndex].Y);

                    bool drawLabel = false;
                    if (!String.IsNullOrEmpty(strValue))
                    {
                      if (drawItem.axisY.m_bCustomTicksEnabled)
                      {
                        // iMaxAxisBottom holds the Y of the last custom label drawn, and
                        // int.MaxValue means no label has been drawn yet, so the first label is
                        // always drawn. Later labels are drawn only when they clear the previous
                        // one by the last label's height. On a reversed axis the comparison is
                        // made on the opposite side.
                        if (bCustomTicksEnabledAndSmallExtents || iMaxAxisBottom == int.MaxValue)
                          drawLabel = true;
                        else if (drawItem.axisY.m_bReversed)
                        {
                          if (iMaxAxisBottom < (drawItem.labelLocation.Y - drawItem.iHeightOfLastLabelInPixels))
                            drawLabel = true;
                          else
                            drawLabel = false;
                        }
                        else if ((drawItem.labelLocation.Y + drawItem.iHeightOfLastLabelInPixels) < iMaxAxisBottom)
                          drawLabel = true;
                        else
                          drawLabel = false;

                        if (drawLabel)
                          iMaxAxisBottom = (int)drawItem.labelLocation.Y;
                      }
                      else if (bCustomTicksEnabledAndSmallExtents || (i % tickIndex == 0) || (i == valuesCount - 1) && tickIndex == 1)
                      {
                        drawLabel = true;
                      }
                      if (drawLabel)
                      {
                        ElvaRo.RenderingDefinitions.Alignment tickTextAlignment = Alignment.Near.ToRenderingType();

                        if (drawItem.axisY.m_majorTickStyle != null)
                          tickTextAlignment = (RD.Alignment)drawItem.axisY.m_majorTickStyle.m_enumAlignment;

                        batchAxisLabels.Add(new BatchTextDrawItem(drawItem.labelLocation, null,
                        strValue, drawItem.labelLocation, drawItem.font,
                        drawItem.colorLabels, tickTextAlignment,
                        Alignment.Center.ToRenderingType(),
                        drawItem.axisY.m_dLabelsAngle,
                        ref drawItem.rectUnknownDim));
                      }
                    }
                  }
                  drawTickIndex += 2;
                } // major tick drawing

                // A threshold of -1 or lower disables the limit. Otherwise end-point labels are
                // added only while fewer major labels than the threshold were placed.
                bool bEndPointsMajorTickThresholdAllows = drawItem.axisY.m_iEndPointMajorTickThreshold > -1
                   ? labelCount < drawItem.axisY.m_iEndPointMajorTickThreshold
                   : true;

                // Draw extra value at the end points of axis before min and after max value in axis range if there is no end points at the tick values
                if (drawTicksAndAxis
                    && drawItem.axisY.m_bLabelsVisible
                    && drawItem.axisY.m_bEndPointLabelsVisible
                    && bEndPointsMajorTickThresholdAllows)
                {
                  // The minimum end label is added when no major label was drawn, or when the axis
                  // minimum lies below the first tick. With no labels batched yet, the index is -1
                  // and no neighbour label is passed on for overlap checks.
                  if (labelCount == 0 || dMinimum < aCustomTickValues[0])
                  {
                    int nTickPointIndex = batchAxisLabels.Count > 0 ? 0 : -1;
                    ElvaRo.RenderingDefinitions.BatchTextDrawItem textDrawItem =
                      nTickPointIndex >= 0 ? batchAxisLabels[nTickPointIndex]
                      : null;
                    drawItem.DrawEndLabel(dMinimum, textDrawItem, nTickPointIndex,
                      (val, minorTickY) => val < minorTickY, ref drawItem, ref batchAxisLabels);
                  }

                  // The maximum end label mirrors the minimum case. Its neighbour is the last
                  // batched label, and the comparison delegate is reversed.
                  if (labelCount == 0 || dMaximum > aCustomTickValues[aCustomTickValues.Length - 1])
                  {
                    int nTickPointIndex = batchAxisLabels.Count - 1;
                    ElvaRo.RenderingDefinitions.BatchTextDrawItem textDrawItem =
                      nTickPointIndex >= 0 ? batchAxisLabels[nTickPointIndex]
                      : null;
                    drawItem.DrawEndLabel(dMaximum, textDrawItem, nTickPointIndex,
                      (val, minorTickY) => val > minorTickY, ref drawItem, ref batchAxisLabels);
                  }
                }

                // Minor tick points are cleared on every pass, so stale points are not drawn when
                // minor ticks are off.
                drawItem.axisY.m_aMinorTickPoints = null;
                double[] aMinorTickValues = null;

                if
                (
                  (drawItem.axisY.m_minorGrid != null
                   && drawItem.axisY.m_minorGrid.m_bVisible)
                  || (drawItem.axisY.m_minorTickStyle != null
                      && drawItem.axisY.m_minorTickStyle.m_bVisible)
                )
                {
                  // Minor ticks and the minor grid are generated only for automatic ticks. Custom
                  // ticks never produce them.
                  if (!drawItem.axisY.m_bCustomTicksEnabled)
                  {
                    // linear axis
                    if (!bLogScale)
                    {
                      drawItem.axisY.m_aMinorTickPoints =
                        MakeMinorTicksFromMajorTickValuesLinear(
                          aCustomTickValues, drawItem.axisY,
                          drawItem.axisY.m_dMinimum, drawItem.axisY.m_dMaximum, 1, 1
                          , iYAxisMinorTickStart, iYAxisMinorTickStartNext
                          , fGraphSegmentTop
                          , fGraphSegmentTop + fGraphSegmentHeight);
                    }
                    // log axis
                    else
                    {
                      drawItem.axisY.m_aMinorTickPoints =
                        MakeMinorTicksFromMajorTickCoordsLog(
                          tickPoints.ToChartType(), aCustomTickValues, false
                          , drawItem.axisY.m_iMinorDivCount
                          , iYAxisMinorTickStart
                          , iYAxisMinorTickStartNext
                          , fGraphSegmentTop
                          , fGraphSegmentTop + fGraphSegmentHeight
                          , drawItem.axisY.m_bReversed
                          , drawItem.axisY.m_dLogBase
                          , drawItem.axisY,
                          out aMinorTickValues
                        );
                    }
                  }

                }

                // draw min and max values to midpoints of minor ticks -> end points of axis
                if (drawTicksAndAxis
                    && bLogScale
                    && drawItem.axisY.m_aMinorTickPoints != null
                    && drawItem.axisY.m_aMinorTickPoints.Length > 0
                    && batchAxisLabels.Count <= drawItem.axisY.m_iEndPointMajorTickThreshold
                    && drawItem.axisY.m_bEndPointLabelsVisible)
                {
                  ElvaRo.RenderingDefinitions.Alignment tickTextAlignment = Alignment.Near.ToRenderingType();

                  if (drawItem.axisY.m_majorTickStyle != null)
                    tickTextAlignment = (RD.Alignment)drawItem.axisY.m_majorTickStyle.m_enumAlignment;

                  int middleTickIndex = 2;
                  // On a logarithmic axis the end label goes to the middle entry of the minor tick
                  // points (Length / 2). This happens only when the number of batched labels does
                  // not exceed the end-point threshold.
                  drawItem.labelLocation.Y = drawItem.axisY.m_aMinorTickPoints[drawItem.axisY.m_aMinorTickPoints.Length / middleTickIndex].Y;
                  this.AddMinorTickText(strTimeFormat, drawItem.labelLocation,
                    drawItem.font, drawItem.colorLabels, drawItem.rectUnknownDim,
                    middleTickIndex, tickPoints,
                    drawItem.axisY.m_aMinorTickPoints.ToRenderingType(), // start and end points of minor tick
                    aMinorTickValues, // minor tick values
                    batchAxisLabels, drawItem.axisY,
                    drawItem.axisY.m_title,
                    tickTextAlignment,
                    Alignment.Center.ToRenderingType());
                }

                // The segment top is read again here and used for clipping, strips and grid lines.
                float fGraphSegmentTopFloat = 0;

                drawItem.axisY.GetGraphSegmentTopAndHeight
                (
                  out fGraphSegmentTopFloat
                  , out fGraphSegmentHeight
                );

                RD.RectangleRD rdAxisClipRect =
                  new RD.RectangleRD(
                    m_iMarginLeft
                    , fGraphSegmentTopFloat
                    , (float)(this.m_iClientSizeW - m_iMarginLeft - m_iMarginRight)
                    , fGraphSegmentHeight
                  );

                // The clip covers the plot width and this axis's vertical segment, limited to the
                // inner rounded graph rectangle.
                rdAxisClipRect.Intersect(this.m_viewXY.m_drawRoundGraphRectInside);

                int nTickCount = tickPoints.Length;


                // drawing grids
                if (drawGrid)
                {
                  if (axisGridStrips == XYAxisGridStrips.Both
                      || axisGridStrips == XYAxisGridStrips.Y)
                  {
                    bool drawGridStrips = true;

                    // In stacked and segmented layouts every axis fills its own segment. In other
                    // layouts only the axis selected by the grid index draws strips, so several
                    // axes do not paint strips over each other.
                    switch (yAxesLayout)
                    {
                      case YAxesLayout.Stacked:
                      case YAxesLayout.Segmented:
                        break;
                      default:
                        if (j != yAxisIndexForGrid)
                          drawGridStrips = false;
                        break;
                    }

                    if (drawGridStrips)
                    {
                      // create custom tick based strips

                      if (drawItem.axisY.m_bCustomTicksEnabled)
                      {
                        int customTickCount = drawItem.axisY.m_listSortedCustomAxisTicks.Count;
                        if (customTickCount > 1)
                        {
                          for (int customTickIndex = 0; customTickIndex < customTickCount; customTickIndex++)
                          {
                            ElvaRo.WPF.BindableCharting.Axes.CustomAxisTick customTickOdd =
                              drawItem.axisY.m_listSortedCustomAxisTicks[customTickIndex];
                            float customTickOddY =
                              MathRoutines.RoundToInt(drawItem.axisY.ValueToCoord(
                                customTickOdd.m_dValue, fGraphSegmentTopFloat, fGraphSegmentHeight));
                            // The index also advances inside the loop, so custom ticks are
                            // consumed in pairs (0,1), (2,3) and so on, and each pair bounds one
                            // strip. With an odd count the last tick has no partner and adds no
                            // strip.
                            customTickIndex++;
                            if (customTickIndex < customTickCount)
                            {
                              ElvaRo.WPF.BindableCharting.Axes.CustomAxisTick customTickEven =
                                drawItem.axisY.m_listSortedCustomAxisTicks[customTickIndex];
                              float customTickEvenY =
                                MathRoutines.RoundToInt(drawItem.axisY.ValueToCoord(
                                  customTickEven.m_dValue, fGraphSegmentTopFloat, fGraphSegmentHeight));

                              float gridTop = 0;
                              float gridBottom = 0;

                              bool addTick = false;

                              // A pair whose two ends are both among the visible tick values spans
                              // exactly those ticks. If only one end is visible, the missing end
                              // is clamped to the axis maximum or minimum. If neither end is
                              // visible, no strip is added.
                              if (aCustomTickValues.Contains(customTickOdd.m_dValue)
                                  && aCustomTickValues.Contains(customTickEven.m_dValue))
                              {
                                gridTop = customTickOddY;
                                gridBottom = customTickEvenY;
                                addTick = true;
                              }
                              else
                              if (aCustomTickValues.Contains(customTickOdd.m_dValue)
                                  && !aCustomTickValues.Contains(customTickEven.m_dValue))
                              {
                                gridTop = customTickOddY;
                                gridBottom = MathRoutines.RoundToInt(
                                  drawItem.axisY.ValueToCoord(
                                  drawItem.axisY.m_dMaximum, fGraphSegmentTopFloat, fGraphSegmentHeight));
                                addTick = true;
                              }
                              else
                              if (!aCustomTickValues.Contains(customTickOdd.m_dValue)
                                  && aCustomTickValues.Contains(customTickEven.m_dValue))
                              {
                                gridTop = MathRoutines.RoundToInt(
                                  drawItem.axisY.ValueToCoord(
                                  drawItem.axisY.m_dMinimum, fGraphSegmentTopFloat, fGraphSegmentHeight));
                                gridBottom = customTickEvenY;
                                addTick = true;
                              }

                              if (addTick)
                              {
                                RD.RectangleRD gridRect =
                                  new RD.RectangleRD();
                                gridRect.X = m_iMarginLeft;
                                gridRect.Width =
                                  this.m_iClientSizeW - m_iMarginRight - m_iMarginLeft;
                                gridRect.Height = Math.Abs(gridTop - gridBottom);
                                gridRect.Y = Math.Min(gridTop, gridBottom);
                                m_listGridFillRectsY.Add(gridRect);
                              }
                            }
                          }
                        }
                      }
                      else if (2 < nTickCount)
                      {
                        // fix gridstrip starting point

                        int tickRemoveOffset = 0;
                        int ceValuesCount =
                          aCustomTickValues.Length;

                        // A stored start value of NaN or exactly 0 counts as unset, and the first
                        // tick value that is neither replaces it. If every tick value is 0 or NaN,
                        // the loop ends when the tick values run out, leaving the value unchanged.
                        while
                        (
                          (
                            ChartTools.IsNaN(drawItem.axisY.m_dGridFillStartValue)
                            || drawItem.axisY.m_dGridFillStartValue == 0
                          )
                          && tickRemoveOffset < ceValuesCount
                        )
                        {
                          drawItem.axisY.m_dGridFillStartValue =
                            aCustomTickValues[tickRemoveOffset++];
                        }

                        // The phase test works over two major steps, because the strips alternate
                        // one tick step at a time. With ticks 0 and 10, dTick1Miss2 is 20 and the
                        // tolerance is 20 / 8 = 2.5. If the first tick's remainder modulo 20
                        // differs from the stored start value's remainder by more than 2.5, the
                        // first tick is on the other parity. In that case the strips start from
                        // the second tick (upperIndex 2), so the alternation stays tied to
                        // m_dGridFillStartValue.
                        double dTick1Miss2 = (aCustomTickValues[1] - aCustomTickValues[0]) * 2.0;
                        int upperIndex = 0;
                        if ((dTick1Miss2 / 8.0) <
                            Math.Abs(Math.Abs(aCustomTickValues[0] % dTick1Miss2) - Math.Abs(drawItem.axisY.m_dGridFillStartValue % dTick1Miss2)))
                        {
                          drawItem.axisY.m_dGridFillStartValue = aCustomTickValues[1];
                          upperIndex = 2;
                        }
                        else
                        {
                          drawItem.axisY.m_dGridFillStartValue = aCustomTickValues[0];
                        }

                        RD.RectangleRD tickRect =
                          RD.RectangleRD.Empty;
                        tickRect.X = m_iMarginLeft;
                        tickRect.Y = m_iMarginTop;
                        tickRect.Width = m_iClientSizeW - m_iMarginRight - m_iMarginLeft;

                        int iLevel = upperIndex;

                        // The list is emptied before the automatic strips are built.
                        m_listGridFillRectsY.Clear();

                        int yTickCount = tickPoints.Length;

                        // tickPoints holds two points per tick, so index 2 is the first point of
                        // the second tick. dT is the pixel distance between the first two ticks,
                        // and it is used to extend strips past the last computed tick.
                        tickRect.Y = tickPoints[2].Y;
                        float dT = Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
                        // Y grows downward on screen, so on a non-reversed axis higher values lie
                        // at smaller Y. reverse is -1 there, and extrapolated strips move upward.
                        float reverse = !drawItem.axisY.m_bReversed ? -1 : 1;

                        // The loop stops when the rectangle leaves the vertical graph segment, or
                        // when iLevel runs more than one extrapolated step past the ticks. The
                        // second limit bounds the loop even if dT is 0.
                        while
                        (
                          fGraphSegmentTopFloat <= tickRect.Y + tickRect.Height
                          && (
                            ((fGraphSegmentHeight + fGraphSegmentTopFloat) >= tickRect.Y)
                            && iLevel <= yTickCount + 2
                          )
                        )
                        {
                          float tickAdd;
                          float posY;
                          // Once iLevel passes the tick array, each new strip is placed two steps
                          // (2 * dT) beyond the previous rectangle. This lets strips keep covering
                          // the segment when the ticks end before its edge.
                          if (iLevel < yTickCount)
                            posY = tickPoints[iLevel].Y;
                          else
                            posY = tickRect.Y + (tickRect.Height + 2f * dT) * reverse;

                          if (iLevel <= 2 || iLevel > yTickCount)
                            tickAdd = posY - dT * reverse;
                          else
                            tickAdd = tickPoints[iLevel - 2].Y;

                          tickRect.Height = Math.Abs(tickAdd - posY);
                          tickRect.Y = Math.Min(posY, tickAdd);

                          m_listGridFillRectsY.Add(tickRect);

                          // Adding 4 skips one whole tick (two points), so only every other
                          // interval between ticks becomes a filled strip.
                          iLevel = iLevel + 4;


                        }
                      }

                      if (0 < this.m_listGridFillRectsY.Count)
                      {
                        // The clip is narrowed for the strip fill and then restored, so later
                        // drawing is not clipped to this axis.
                        RD.RectangleRD oldClipRect = m_rd.GetClipRect();
                        m_rd.SetClipRect(rdAxisClipRect);

                        ElvaRo.RenderingEngine.DrawData drawData =
                          m_rd.MakeRectListDrawData(m_listGridFillRectsY.ToArray(),
                          drawItem.axisY.m_colorGrid, drawItem.axisY.m_colorGrid
                          , RD.Direction.None, 0, drawItem.axisY.m_colorGrid);
                        m_rd.DrawWithDrawData(drawData);

                        DrawData.Dispose(drawData);

                        m_rd.SetClipRect(oldClipRect);
                      }
                    }

                  } // end of grid strips
                } // end of drawgrid

                RD.PointFloat[] drawPoints;

                // Major tick points outside the vertical segment are dropped before the grid lines
                // and tick lines are drawn.
                drawPoints =
                  RemoveTicksOutOfAxisRangeByY(tickPoints
                                               , fGraphSegmentTopFloat
                                               , fGraphSegmentTopFloat + fGraphSegmentHeight);

                if (drawGrid)
                {
                  RD.RectangleRD oldClip = this.m_rd.GetClipRect();
                  m_rd.SetClipRect(rdAxisClipRect);

                  // The minor grid is drawn before the major grid, so major lines appear on top of
                  // it.
                  if (drawItem.axisY.m_minorGrid != null
                      && drawItem.axisY.m_minorGrid.m_bVisible
                      && !drawItem.axisY.m_bCustomTicksEnabled)
                  {
                    if (drawItem.axisY.m_ddMinorGrid == null)
                    m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref drawItem.axisY.m_ddMinorGrid,
                      MakeGridLinesFromTickCoords(drawItem.axisY.m_aMinorTickPoints, false, drawItem.axisY.m_minorGrid).ToRenderingType(),
                      true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None, drawItem.axisY.m_minorGrid.m_color.ToArgb(), RD.LineJointMitering.Rounded, true);
                    m_rd.DrawWithDrawData(drawItem.axisY.m_ddMinorGrid);
                  }
                  // grids are drawn before axes
                  if (drawItem.axisY.m_majorGrid != null
                      && drawItem.axisY.m_majorGrid.m_bVisible)
                  {
                    // the grid lines are made once and kept until the axis frees its draw data (as the X pass does)
                    if (drawItem.axisY.m_ddMajorGrid == null)
                    {
                    if (drawItem.axisY.m_bCustomTicksEnabled)
                    {
                      int[] colors = null;
                      // With custom ticks each grid line can have its own colour, which is
                      // computed per tick.
                      colors = drawItem.axisY.CalculateGridColors(
                        drawPoints.ToChartType(),
                        aMajorAxisTickPixelWidths,
                        aRemovedValuesCoincideMajorMinorTicks,
                        this.m_viewXY,
                        this.m_iClientSizeH,
                        this.m_iClientSizeW,
                        drawItem.axisY.m_majorGrid);
                      m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref drawItem.axisY.m_ddMajorGrid,
                        MakeGridLinesFromTickCoords(drawPoints.ToChartType(), false, drawItem.axisY.m_majorGrid).ToRenderingType(),
                        true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None, 0, RD.LineJointMitering.Rounded, true, false, colors);
                    }
                    else
                    {
                      m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref drawItem.axisY.m_ddMajorGrid,
                        MakeGridLinesFromTickCoords(drawPoints.ToChartType(), false, drawItem.axisY.m_majorGrid).ToRenderingType(),
                        true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None, drawItem.axisY.m_majorGrid.m_color.ToArgb(), RD.LineJointMitering.Rounded, true);
                    }
                    }

                    m_rd.DrawWithDrawData(drawItem.axisY.m_ddMajorGrid);
                  }
                  m_rd.SetClipRect(oldClip);
                } // end of draw grid

                if (drawTicksAndAxis)
                {
                  int x = start;
                  RD.RectangleRD rectAxis;
                  rectAxis = new RD.RectangleRD();
                  if (drawItem.axisY.m_enumAlignment
                      == AlignmentHorizontal.Left)
                  {
                    x += (int)drawItem.axisY.m_dAxisThickness;
                    rectAxis.X =
                      x - (int)drawItem.axisY.m_dAxisThickness;
                  }
                  else if
                  (drawItem.axisY.m_enumAlignment
                   == AlignmentHorizontal.Center)
                  {
                    x += (int)drawItem.axisY.m_dAxisThickness / 2;
                    rectAxis.X = x - (float)
                    drawItem.axisY.m_dAxisThickness / 2;
                  }
                  else if
                  (drawItem.axisY.m_enumAlignment
                   == AlignmentHorizontal.Right)
                  {
                    rectAxis.X = x;
                  }

                  rectAxis.Width = (float)
                  drawItem.axisY.m_dAxisThickness;
                  rectAxis.Y = fGraphSegmentTop;
                  rectAxis.Height = fGraphSegmentHeight;

                  drawItem.axisY.m_rectAxisLine = rectAxis;

                  // A zero or negative width or height draws no axis line, but the rectangle is
                  // still stored as m_rectAxisLine.
                  if
                  (
                    0 < rectAxis.Width
                    && 0 < rectAxis.Height
                  )
                  {
                    // A palette axis draws its line through the multi-colour line effect (the
                    // largest step count of all Y axes sizes the effect, as mySeriesPaletteMaxStepCount
                    // above is gathered for). If the effect does not load, this axis is not drawn.
                    bool usesPalette = drawItem.axisY.m_bUsePalette && drawItem.axisY.m_series != null
                      && drawItem.axisY.m_series.m_palette != null && drawItem.axisY.m_series.m_palette.m_listSteps != null
                      && drawItem.axisY.m_series.m_palette.m_listSteps.Count > 0;
                    if (usesPalette)
                    {
                      m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.MultiColorLineEffect, new int[] { mySeriesPaletteMaxStepCount }));
                      if (!m_rd.CurrentEffectLoaded())
                        continue;
                      m_rd.CurrentEffectSetTechnique("MultiColorLine");
                      InitializeMultiColorPaletteShader(drawItem.axisY, drawItem.axisY.m_series.m_palette);
                      m_rd.CurrentEffectBegin();
                      m_rd.CurrentEffectBeginPass(0);
                    }
                    m_rd.DrawRect
                    (
                      rectAxis
                      , drawItem.axisY.m_axisColor
                    );
                    // a highlighted axis line gets an inner rectangle one pixel in (the X pass' colours)
                    if (drawItem.axisY.IsHighlighted())
                    {
                      if (drawItem.axisY.m_mouseHighlight == Highlight.Simple)
                        m_rd.DrawRect(new RD.RectangleRD(rectAxis.X + 1, rectAxis.Y + 1, rectAxis.Width - 2, rectAxis.Height - 2),
                          drawItem.axisY.m_axisColor.CalculateGradient(RD.ColorRD.White, 50));
                      else if (drawItem.axisY.m_mouseHighlight == Highlight.Blink)
                      {
                        m_iActiveEffectCount++;
                        m_rd.DrawRect(new RD.RectangleRD(rectAxis.X + 1, rectAxis.Y + 1, rectAxis.Width - 2, rectAxis.Height - 2),
                          drawItem.axisY.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50));
                      }
                    }
                    if (usesPalette)
                    {
                      m_rd.CurrentEffectEndPass();
                      m_rd.CurrentEffectEnd();
                    }
                  }

                  // minor ticks

                  if
                  (
                    drawItem.axisY.m_minorTickStyle != null
                    && drawItem.axisY.m_aMinorTickPoints != null
                    && drawItem.axisY.m_aMinorTickPoints.Length > 0
                    && drawItem.axisY.m_minorTickStyle.m_bVisible
                    && !drawItem.axisY.m_bCustomTicksEnabled
                  )
                  {
                    if (drawItem.axisY.m_ddMinorTicks == null)
                    {
                    RD.PointFloat[] minorTickPoints =
                      RemoveTicksOutOfAxisRangeByY(drawItem.axisY.
                                                   m_aMinorTickPoints.ToRenderingType(), fGraphSegmentTopFloat
                                                   , fGraphSegmentTopFloat + fGraphSegmentHeight);

                    m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref drawItem.axisY.m_ddMinorTicks,
                      minorTickPoints, true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None,
                      drawItem.axisY.m_minorTickStyle.m_color.ToArgb(), RD.LineJointMitering.Rounded, true);
                    }
                    m_rd.DrawWithDrawData(drawItem.axisY.m_ddMinorTicks);

                  } // Minor tick drawing


                  // start of major ticks drawing
                  if
                  (
                    drawItem.axisY.m_majorTickStyle != null
                    && tickPoints != null
                    && nTickCount > 0
                    && drawItem.axisY.m_majorTickStyle.m_bVisible
                  )
                  {
                    if (drawItem.axisY.m_bCustomTicksEnabled)
                    {
                      m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref drawItem.axisY.m_ddMajorTicks,
                        drawPoints, true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None,
                        0, RD.LineJointMitering.Rounded, true, false, aMajorAxisTickPixelWidths);
                    }
                    else
                    {
                      m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref drawItem.axisY.m_ddMajorTicks,
                        drawPoints, true, 1.0f, RD.LinePattern.Solid, 1, RD.LineAntialias.None,
                        drawItem.axisY.m_majorTickStyle.m_color.ToArgb(), RD.LineJointMitering.Rounded, true);
                    }

                    m_rd.DrawWithDrawData(drawItem.axisY.m_ddMajorTicks);
                  } // end of major ticks drawing

                  // Scale nibs (in the X pass' names, LightningChart.XAxis): drawn at both segment ends
                  // while mouse scaling is allowed; the top one is the maximum unless the axis is reversed.
                  if (drawItem.axisY.AllowMouseScaling(this.m_viewXY))
                  {
                    float nibX = x;
                    if (drawItem.axisY.m_enumAlignment == AlignmentHorizontal.Left)
                      nibX = (float)(x - drawItem.axisY.m_scaleNib.m_size.m_dWidth);
                    else if (drawItem.axisY.m_enumAlignment == AlignmentHorizontal.Center)
                      nibX = x - (float)(drawItem.axisY.m_scaleNib.m_size.m_dWidth / 2);
                    RD.RectangleRD rectNibTop = new RD.RectangleRD(nibX, fGraphSegmentTop,
                      (float)drawItem.axisY.m_scaleNib.m_size.Width, (float)drawItem.axisY.m_scaleNib.m_size.Height);
                    RD.RectangleRD rectNibBottom = new RD.RectangleRD(nibX,
                      (float)(fGraphSegmentTop + fGraphSegmentHeight - drawItem.axisY.m_scaleNib.m_size.Height),
                      (float)drawItem.axisY.m_scaleNib.m_size.Width, (float)drawItem.axisY.m_scaleNib.m_size.Height);

                    drawItem.axisY.m_rectScaleNibMax = drawItem.axisY.m_bReversed ? rectNibBottom : rectNibTop;
                    m_rd.DrawRect(drawItem.axisY.m_rectScaleNibMax, drawItem.axisY.m_scaleNib.m_color);
                    RD.ColorRD nibInnerColor = drawItem.axisY.m_scaleNib.m_color.CalculateGradient(RD.ColorRD.Black, 50);
                    if (drawItem.axisY.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib
                        || drawItem.axisY.m_eOverlapState == AxisXYBase.OverlapState.NibMax)
                    {
                      if (drawItem.axisY.m_mouseHighlight == Highlight.Simple)
                        nibInnerColor = drawItem.axisY.m_scaleNib.m_color.CalculateGradient(RD.ColorRD.White, 50);
                      else if (drawItem.axisY.m_mouseHighlight == Highlight.Blink)
                      {
                        m_iActiveEffectCount++;
                        nibInnerColor = drawItem.axisY.m_scaleNib.m_color.CalculateGradient(m_colorBlinkGradient, 50);
                      }
                    }
                    m_rd.DrawRect(new RD.RectangleRD(drawItem.axisY.m_rectScaleNibMax.X + 1, drawItem.axisY.m_rectScaleNibMax.Y + 1,
                      drawItem.axisY.m_rectScaleNibMax.Width - 2, drawItem.axisY.m_rectScaleNibMax.Height - 2), nibInnerColor);

                    drawItem.axisY.m_rectScaleNibMin = drawItem.axisY.m_bReversed ? rectNibTop : rectNibBottom;
                    m_rd.DrawRect(drawItem.axisY.m_rectScaleNibMin, drawItem.axisY.m_scaleNib.m_color);
                    nibInnerColor = drawItem.axisY.m_scaleNib.m_color.CalculateGradient(RD.ColorRD.Black, 50);
                    if (drawItem.axisY.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib
                        || drawItem.axisY.m_eOverlapState == AxisXYBase.OverlapState.NibMin)
                    {
                      if (drawItem.axisY.m_mouseHighlight == Highlight.Simple)
                        nibInnerColor = drawItem.axisY.m_scaleNib.m_color.CalculateGradient(RD.ColorRD.White, 50);
                      else if (drawItem.axisY.m_mouseHighlight == Highlight.Blink)
                      {
                        m_iActiveEffectCount++;
                        nibInnerColor = drawItem.axisY.m_scaleNib.m_color.CalculateGradient(m_colorBlinkGradient, 50);
                      }
                    }
                    m_rd.DrawRect(new RD.RectangleRD(drawItem.axisY.m_rectScaleNibMin.X + 1, drawItem.axisY.m_rectScaleNibMin.Y + 1,
                      drawItem.axisY.m_rectScaleNibMin.Width - 2, drawItem.axisY.m_rectScaleNibMin.Height - 2), nibInnerColor);
                  }


                  // axis title

                  if (drawItem.axisY.m_title != null)
                    drawItem.axisY.m_title.m_rectDraw = RD.RectangleRD.Empty;

                  if (drawItem.axisY.m_title != null
                      && drawItem.axisY.m_title.m_bVisible)
                  {
                    int titlePos = start;
                    int distanceFromAxis =
                      drawItem.axisY.m_title.m_iDistanceFromAxis;

                    if (bYAxisTitleAutoplacement)
                    {
                      YAxisTitleAlignmentHorizontal horizontalAlignmentForTitle =
                        drawItem.axisY.m_title.m_enumHorizAlign;

                      int majorTickLength = 0;
                      if (drawItem.axisY.m_majorTickStyle != null && drawItem.axisY.m_majorTickStyle.m_bVisible)
                      {
                        majorTickLength = drawItem.axisY.m_majorTickStyle.m_iLineLength;
                      }
                      int customTickLength = 0;
                      if (drawItem.axisY.m_bCustomTicksEnabled)
                      {
                        customTickLength = drawItem.axisY.GetCustomAxisMaxTickLength();
                        if (majorTickLength < customTickLength)
                          majorTickLength = customTickLength;
                      }

                      // The title offset clears the longest tick, then the gap, then the labels if
                      // visible. For example, tick 6, gap 4 and label size 30 give 40 pixels.
                      int titleDistance = (int)(majorTickLength + drawItem.axisY.m_dLabelTickGap);

                      if (drawItem.axisY.m_bLabelsVisible)
                      {
                        titleDistance += (int)drawItem.axisY.m_fValueLabelMaxSize;
                      }

                      if (horizontalAlignmentForTitle
                          == YAxisTitleAlignmentHorizontal.Right)
                      {
                        titlePos += titleDistance;
                      }
                      else if
                      (
                        horizontalAlignmentForTitle
                        == YAxisTitleAlignmentHorizontal.Left
                      )
                      {
                        titlePos -= titleDistance;
                      }

                      // internal distance separator could be used because auto placement is set already
                      drawItem.axisY.m_title.m_iDistanceFromAxis = 0;
                    }


                    RD.BatchTextDrawItem batchItem =
                    AddYAxisTitleToTextBatch(
                      drawItem.axisY,
                      drawItem.axisY.m_title,
                      titlePos,
                      fGraphSegmentTop,
                      fGraphSegmentTop + fGraphSegmentHeight,
                      ref batchAxisTitle,
                      ref listPureTitles
                    );
                    drawItem.axisY.m_title.m_iDistanceFromAxis = distanceFromAxis;

                    batchItem.m_rectFTextMeasured =
                      m_measureString(
                        drawItem.axisY.m_title.m_strTitleText,
                        drawItem.axisY.m_title.m_font);
                    RD.PointFloat centerPoint = CalcCenterPointOfBatchTextDrawItem(batchItem,
                      this.m_measureString);

                    // The title size is measured once and kept until the title frees its draw data.
                    if (drawItem.axisY.m_title.m_rectTextMeasured == RD.RectangleRD.Empty)
                      drawItem.axisY.m_title.m_rectTextMeasured =
                        m_measureString(drawItem.axisY.m_title.m_strTitleText, drawItem.axisY.m_title.m_font);

                    RD.RectangleRD centeredMeasureRect =
                      new RD.RectangleRD(
                        centerPoint.X - drawItem.axisY.m_title.m_rectTextMeasured.Width / 2,
                        centerPoint.Y - drawItem.axisY.m_title.m_rectTextMeasured.Height / 2,
                        drawItem.axisY.m_title.m_rectTextMeasured.Width,
                        drawItem.axisY.m_title.m_rectTextMeasured.Height
                      );

                    // the title's bounds (hit test) in whole pixels; the fill uses the unrounded rectangle
                    drawItem.axisY.m_title.m_rectDraw = new RD.RectangleRD((float)(int)centeredMeasureRect.X,
                      (float)(int)centeredMeasureRect.Y, (float)(int)centeredMeasureRect.Width, (float)(int)centeredMeasureRect.Height);
                    drawItem.axisY.m_title.UpdateDrawRectWPF();

                    DrawRectFillRotatedBordered
                    (
                      centeredMeasureRect,
                      new RD.PointFloat(0.5f, 0.5f),
                      drawItem.axisY.m_title.m_fill,
                      false,
                      RD.RectangleRD.Empty,
                      drawItem.axisY.m_title.m_dAngle,
                      drawItem.axisY.m_title.m_border.m_style
                      , (float)drawItem.axisY.m_title.m_border.m_dWidth
                      ,
                      drawItem.axisY.m_title.m_border.m_color1
                      ,
                      drawItem.axisY.m_title.m_border.m_color2
                      , false
                    );

                    // the moused title is drawn in its highlight colour (as LanneRen.PolarAndRound does)
                    if (this.m_viewXY.m_mousedObject.Item == drawItem.axisY.m_title
                        && drawItem.axisY.m_title.m_mouseHighlight != Highlight.None)
                      batchItem.m_color = MouseTitleHighlightColor(drawItem.axisY.m_title);

                  } // title

                  // units for axis

                  if (drawItem.axisY.m_units != null)
                  {
                    drawItem.axisY.m_units.m_rectDraw = RD.RectangleRD.Empty;
                  }

                  if (drawItem.axisY.m_units != null
                      && drawItem.axisY.m_units.m_bVisible)
                  {
                    int titleX = start;
                    int distanceFromAxis =
                      drawItem.axisY.m_units.m_iDistanceFromAxis;

                    if (bYAxisTitleAutoplacement)
                    {
                      YAxisTitleAlignmentHorizontal horizAlignmentForTitle =
                        drawItem.axisY.m_units.m_enumHorizAlign;

                      int bgTickHeight = 0;
                      if (drawItem.axisY.m_majorTickStyle != null && drawItem.axisY.m_majorTickStyle.m_bVisible)
                      {
                        bgTickHeight = drawItem.axisY.m_majorTickStyle.m_iLineLength;
                      }

                      int titlePosition =
                        (int)(bgTickHeight + drawItem.axisY.m_dLabelTickGap);

                      if (drawItem.axisY.m_bLabelsVisible)
                      {
                        titlePosition += (int)drawItem.axisY.m_fValueLabelMaxSize;
                      }

                      if
                      (
                        horizAlignmentForTitle
                        == YAxisTitleAlignmentHorizontal.Left
                      )
                      {
                        // Units are pushed 4 pixels further than the computed title position on
                        // the chosen side.
                        titleX -= (titlePosition + 4);
                      }
                      else if
                      (
                        horizAlignmentForTitle
                        == YAxisTitleAlignmentHorizontal.Right
                      )
                      {
                        titleX += (titlePosition + 4);
                      }

                      // internal distance separator could be used because auto placement is set already
                      drawItem.axisY.m_units.m_iDistanceFromAxis = 0;
                    }

                    RD.BatchTextDrawItem batchItem =
                    AddYAxisTitleToTextBatch(
                      drawItem.axisY
                      , drawItem.axisY.m_units
                      , titleX
                      , fGraphSegmentTop
                      , fGraphSegmentTop + fGraphSegmentHeight
                      , ref batchAxisTitle
                      , ref listPureTitles
                    );
                    drawItem.axisY.m_units.m_iDistanceFromAxis = distanceFromAxis;

                    if (drawItem.axisY.m_units.m_rectTextMeasured == RD.RectangleRD.Empty)
                      drawItem.axisY.m_units.m_rectTextMeasured =
                        m_measureString(drawItem.axisY.m_units.m_strTitleText, drawItem.axisY.m_units.m_font);
                    batchItem.m_rectFTextMeasured = drawItem.axisY.m_units.m_rectTextMeasured;
                    RD.PointFloat centerPoint = CalcCenterPointOfBatchTextDrawItem(batchItem,
                      this.m_measureString);


                    RD.RectangleRD centeredMeasureRect =
                      new RD.RectangleRD(
                        centerPoint.X - drawItem.axisY.m_units.m_rectTextMeasured.Width / 2,
                        centerPoint.Y - drawItem.axisY.m_units.m_rectTextMeasured.Height / 2,
                        drawItem.axisY.m_units.m_rectTextMeasured.Width,
                        drawItem.axisY.m_units.m_rectTextMeasured.Height
                      );

                    drawItem.axisY.m_units.m_rectDraw = new RD.RectangleRD((float)(int)centeredMeasureRect.X,
                      (float)(int)centeredMeasureRect.Y, (float)(int)centeredMeasureRect.Width, (float)(int)centeredMeasureRect.Height);
                    drawItem.axisY.m_units.UpdateDrawRectWPF();

                    DrawRectFillRotatedBordered
                    (
                      centeredMeasureRect,
                      new RD.PointFloat(0.5f, 0.5f),
                      drawItem.axisY.m_units.m_fill,
                      false,
                      RD.RectangleRD.Empty,
                      drawItem.axisY.m_units.m_dAngle,
                      drawItem.axisY.m_units.m_border.m_style
                      , (float)drawItem.axisY.m_units.m_border.m_dWidth
                      ,
                      drawItem.axisY.m_units.m_border.m_color1
                      ,
                      drawItem.axisY.m_units.m_border.m_color2
                      , false
                    );

                    // the moused title is drawn in its highlight colour (as LanneRen.PolarAndRound does)
                    if (this.m_viewXY.m_mousedObject.Item == drawItem.axisY.m_units
                        && drawItem.axisY.m_units.m_mouseHighlight != Highlight.None)
                      batchItem.m_color = MouseTitleHighlightColor(drawItem.axisY.m_units);


                  } // units



                } // end of drawticksandaxis


                // mini scales

                if // miniscale?
                (
                  drawItem.axisY.m_miniScale
                  != null
                  && drawTicksAndAxis
                  && drawItem.axisY.m_miniScale.m_bVisible
                )
                {
                  RD.RectangleRD oldClipRect = m_rd.GetClipRect();
                  // Mini scales are drawn with an empty clip rectangle, and the previous clip is
                  // restored afterwards.
                  m_rd.SetClipRect(RD.RectangleRD.Empty);

                  int groupSameAsThisInHorizontalLayout = 0;
                  int indexOfThisInLayout = 0;

                  // In a layered layout, the code counts the other axes whose mini scale has the
                  // same alignment. indexOfThisInLayout is the index in the full axis list, not
                  // among the visible axes.
                  if (yAxesLayout == YAxesLayout.Layered)
                  {
                    for (int i = 0; i < this.m_viewXY.m_listYAxes.Count; i++)
                    {
                      if (this.m_viewXY.m_listYAxes[i] != drawItem.axisY)
                      {
                        if
                        (
                          this.m_viewXY.m_listYAxes[i].m_miniScale.m_enumHorizAlign
                          == drawItem.axisY.m_miniScale.m_enumHorizAlign
                          && this.m_viewXY.m_listYAxes[i].m_miniScale.m_enumVertAlign
                          == drawItem.axisY.m_miniScale.m_enumVertAlign
                        )
                        {
                          groupSameAsThisInHorizontalLayout++;
                        }
                      }
                      else
                      {
                        indexOfThisInLayout = i;
                      }
                    }
                  }

                  int offsetLeftOrCenter = 0;
                  int offsetBottom = 0;

                  // group many scales (only with YAxesLayout.Layered) closer to each other
                  if (groupSameAsThisInHorizontalLayout > 0)
                  {
                    // Grouped mini scales are spaced two preferred widths apart. For centre
                    // alignment with width 20, two others and index 1, the offset is -(3 * 20 * 2
                    // / 2) + 1 * 40 + 20 = 0.
                    if (drawItem.axisY.m_miniScale.m_enumHorizAlign
                        == AlignmentHorizontal.Left)
                      offsetLeftOrCenter = indexOfThisInLayout
                        * (int)drawItem.axisY.m_miniScale.m_preferredSize.m_dWidth * 2;
                    else if (drawItem.axisY.m_miniScale.m_enumHorizAlign
                             == AlignmentHorizontal.Center)
                      offsetLeftOrCenter =
                        -(groupSameAsThisInHorizontalLayout + 1)
                        * (int)drawItem.axisY.m_miniScale.m_preferredSize.m_dWidth * 2 / 2
                        + indexOfThisInLayout
                        * (int)drawItem.axisY.m_miniScale.m_preferredSize.m_dWidth * 2
                        + (int)drawItem.axisY.m_miniScale.m_preferredSize.m_dWidth;
                    else if (drawItem.axisY.m_miniScale.m_enumHorizAlign
                             == AlignmentHorizontal.Right)
                      offsetLeftOrCenter =
                        indexOfThisInLayout
                        * (int)drawItem.axisY.m_miniScale.m_preferredSize.m_dWidth * 2
                        - groupSameAsThisInHorizontalLayout
                        * (int)drawItem.axisY.m_miniScale.m_preferredSize.m_dWidth * 2;
                  }

                  this.DrawMiniScale(drawItem.axisY,
                    fGraphSegmentTopFloat,
                    fGraphSegmentTopFloat + fGraphSegmentHeight,
                    offsetLeftOrCenter, offsetBottom
                    , ref miniScaleItems);

                  m_rd.SetClipRect(oldClipRect);
                }


              } // drawing tickvalues; draw max height of label



            } // draw axis grid


          } // end of y axis

        } // End y-axisdraw



        // Draw the batched titles of yaxes on top of the rest
        // to dispatch axes overlapping...
        m_rd.DrawRotatedStringBatch
        (
          batchAxisLabels
        );
        // The labels, mini scale texts and titles of the Y axes are obstacles the automatic label placement
        // keeps clear of; the three lists are registered here.
        this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(batchAxisLabels);
        this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(miniScaleItems);
        this.m_viewXY.m_autoLabelLocator.AddNonMovableTitle(batchAxisTitle);

        // Titles and mini scales are drawn unclipped. The earlier clip is restored afterwards.
        RD.RectangleRD oldClipRect2 = m_rd.GetClipRect();
        // no clipping for axis titles; viewport is managed
        m_rd.SetClipRect(RD.RectangleRD.Empty);

        // miniscales on top of the axis titles in case they overlap each other
        if (miniScaleItems.Count > 0)
        {
          m_rd.DrawRotatedStringBatch(
            miniScaleItems
          );
        }


        if (batchAxisTitle.Count > 0)
        {
          m_rd.DrawRotatedStringBatch(
            batchAxisTitle
          );
        }

        m_rd.SetClipRect(oldClipRect2);

        // The titles and units of this pass are the ones the view hit-tests for the mouse.
        if (this.m_viewXY.m_listMousedYAxisTitles != null)
          this.m_viewXY.m_listMousedYAxisTitles.Clear();
        if (0 < listPureTitles.Count)
          this.m_viewXY.m_listMousedYAxisTitles.AddRange(listPureTitles);

        // The text batches are disposed only on the normal path. If an exception occurs earlier,
        // the catch does not reach these calls.
        ExtensionsClass.DisposeAllAndClear(miniScaleItems);
        ExtensionsClass.DisposeAllAndClear(batchAxisTitle);
        ExtensionsClass.DisposeAllAndClear(batchAxisLabels);

      }
      catch (Exception exc)
      {
        // Any failure while drawing axes is reported as a warning and not rethrown, so the rest of
        // the frame still renders.
        this.HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, exc.ToString(), exc.StackTrace, false, exc);
      }
    } // end of existing yaxes check
  }
}
