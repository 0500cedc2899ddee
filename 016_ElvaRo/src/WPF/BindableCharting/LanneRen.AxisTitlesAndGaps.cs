/*
 * Draws parts of the XY chart: the fill or diagonal hatching of an X-axis scale-break gap, the
 * step for skipping X labels so they fit, and X and Y axis titles placed into text batch lists. It
 * also works out where a user-dragged title lands and loads a value-range palette into the current
 * shader effect. The gap and title code read the graph rectangle and margins of m_viewXY plus the
 * client size. The gap code changes the clip rectangle of m_rd and restores it before returning.
 * Each title method calls CalculateDraggedTitleLocation for a dragged title before writing
 * title.m_pointMouseMoveValuePosition, so the drag logic reads the value position stored on the
 * previous pass. The palette methods set indexed shader values, set the entry count last, then
 * commit.
 */
using MouseOverHighlightMode = ElvaRo.WPF.BindableCharting.Highlight; // HighlightingItemBase.m_mouseHighlight's type
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using SharpDX;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using Font = ElvaRo.RenderingDefinitions.SharedFont;
using Matrix = SharpDX.Matrix;
using Alignment = ElvaRo.RenderingDefinitions.Alignment;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;

namespace ElvaRo.WPF.BindableCharting
{
  public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
  {
    #region drawimplementation

    /// <summary>
    /// Draws one scale-break strip over the full graph height, either next to an axis range's drawn
    /// rectangle or, when axisRange is null, from the graph edge to the break's end value. gapXPos
    /// ends up as the strip's left X, gapRectWidth as its right X, and gapTotalWidth as its width.
    /// </summary>
    private void DrawXAxisGap(AxisX axisX, AxisRange axisRange, ScaleBreak er)
    {
      var chartTop = m_viewXY.m_drawRoundGraphRect.Y;
      var chartBottom = m_viewXY.m_drawRoundGraphRect.Bottom;


      float gapXPos = 0;
      float gapRectWidth = 0;
      // The break's gap setting is the default width; the null-range branch replaces it with a
      // width derived from the end value.
      float gapTotalWidth = (float)er.m_dGap;

      // Saved so the caller's clip is put back at the end, whatever style is drawn.
      var clipRect = m_rd.GetClipRect();

      // Clips to the client height and to the width inside the original left and right margins,
      // less 2 pixels, so gap drawing stays out of those margins.
      var newClipRect = new RectangleRD(m_iOrigMarginLeft, 0, m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight - 2, m_iClientSizeH);
      m_rd.SetClipRect(newClipRect);

      if (axisRange == null)
      {
        // Reversed axis: the strip runs from the end value's coordinate to one pixel inside the
        // graph's right edge. For example, with Right=500 and the end mapping to 420,
        // gapRectWidth=499, width=79 and gapXPos=420.
        if (axisX.m_bReversed)
        {
          gapRectWidth = m_viewXY.m_drawRoundGraphRect.Right - 1;
          gapTotalWidth = (float)(gapRectWidth - axisX.ValueToCoordNonDPI(er.m_dEnd, false));
          gapXPos = gapRectWidth - gapTotalWidth;
        }
        else
        {
          // Normal axis: the strip runs from the graph's left edge to the end value's coordinate,
          // so gapRectWidth equals that coordinate.
          gapXPos = m_viewXY.m_drawRoundGraphRect.X;
          gapTotalWidth = (float)(axisX.ValueToCoordNonDPI(er.m_dEnd, false) - gapXPos);
          gapRectWidth = gapXPos + gapTotalWidth;
        }
      }
      else
      {
        if (axisX.m_bReversed)
        {
          // Reversed: the strip lies left of the range's drawn rectangle and ends at its left
          // edge.
          gapXPos = axisRange.DrawRectangle.Left - gapTotalWidth;
          gapRectWidth = axisRange.DrawRectangle.Left;
        }
        else
        {
          // Normal: the strip starts at the range's right edge and is one pixel narrower than the
          // gap setting, so a gap of 10 spans 9 pixels.
          gapXPos = axisRange.DrawRectangle.Right;
          gapTotalWidth--;
          gapRectWidth = gapXPos + gapTotalWidth;
        }

      }

      // Fill style is one rectangle of the strip width over the graph height minus one pixel; a
      // zero or negative width draws nothing.
      if (er.m_style == AxisRangeGapStyle.Fill)
      {
        RectangleRD gapRect = new RectangleRD();
        gapRect.X = gapXPos;
        gapRect.Width = gapTotalWidth;
        gapRect.Y = m_viewXY.m_drawRoundGraphRect.Y;
        gapRect.Height = m_viewXY.m_drawRoundGraphRect.Height - 1;

        if (0 < gapRect.Width)
          DrawRectFill(gapRect, er.m_fill, true, newClipRect);

      }
      else if ((er.m_style == AxisRangeGapStyle.DiagonalLineDown) || (er.m_style == AxisRangeGapStyle.DiagonalLineUp))
      {
        // Hatching is a set of separate segments. Each rises or falls by the strip width while
        // crossing the strip width, so each has a 45-degree slope.
        float lineSpacingValue = (float)er.m_dDiagonalLineSpacing;
        // Starts above the graph top by the gap setting, and the count covers the span from there
        // to the bottom. For example, top 50, bottom 250, gap 20 and spacing 10 give a start of 30
        // and (250-30)/10+1 = 23 segments, or 46 points.
        float pointSeparation = (float)(chartTop - er.m_dGap);


        PointFloat[] linePoints = new PointFloat[(int)(((chartBottom - pointSeparation) / lineSpacingValue) + 1) * 2];

        // Up lines end one strip width higher than they start, so their start Y is moved down by
        // that width to keep the top covered.
        if (er.m_style == AxisRangeGapStyle.DiagonalLineUp)
          pointSeparation += gapTotalWidth;

        // Each point pair is one segment from the strip's left X to its right X; every next pair
        // starts one spacing lower.
        for (int i = 0; i < linePoints.Length / 2; i++)
        {
          linePoints[i * 2].X = gapXPos;
          linePoints[i * 2].Y = pointSeparation;

          linePoints[i * 2 + 1].X = gapRectWidth;
          if (er.m_style == AxisRangeGapStyle.DiagonalLineDown)
            linePoints[i * 2 + 1].Y = pointSeparation + gapTotalWidth;
          else
            linePoints[i * 2 + 1].Y = pointSeparation - gapTotalWidth;

          pointSeparation += lineSpacingValue;
        }

        // The segment list is built once with the break's line style and disposed after drawing.
        DrawData lineDrawData = m_rd.MakeLineDrawData(linePoints.ToRenderingType(), true,
          (float)er.m_lineStyle.m_dWidth, (ElvaRo.RenderingDefinitions.LinePattern)er.m_lineStyle.m_enumPattern,
          er.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)er.m_lineStyle.m_enumAntiAliasing,
          er.m_lineStyle.m_colorInt, er.m_lineStyle.m_enumJointMitering);

        // Clamps the strip to the graph's horizontal extent; the segments already built keep their
        // ends and are cut by the clip below.
        if (m_viewXY.m_drawRoundGraphRect.Right < gapRectWidth)
          gapRectWidth = m_viewXY.m_drawRoundGraphRect.Right;
        if (gapXPos < m_viewXY.m_drawRoundGraphRect.Left)
          gapXPos = m_viewXY.m_drawRoundGraphRect.Left;



        // Draws only if clamping leaves a width, clipped to the strip inside the graph height,
        // then restores the gap clip.
        if (gapXPos < gapRectWidth)
        {
          RectangleRD prevClipRect = m_rd.GetClipRect();
          m_rd.SetClipRect(new RectangleRD(gapXPos, chartTop, gapRectWidth - gapXPos, chartBottom - chartTop - 1));
          m_rd.DrawWithDrawData(lineDrawData);
          m_rd.SetClipRect(prevClipRect);
        }

        DrawData.DisposeAndNull(ref lineDrawData);
      }
      else if (er.m_style != AxisRangeGapStyle.None)
      {
        // Any style other than None that has no drawing code is reported as an informational chart
        // message and draws nothing.
        HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this,
          string.Format("ScaleBreak Gap style <{0}> is not implemented", er.m_style), "", false, null);
      }


      // Puts back the clip rectangle captured on entry.
      m_rd.SetClipRect(clipRect);

    }

    /// <summary>
    /// Returns the label step, where 1 shows every major-tick label and N shows every Nth. It
    /// formats the max, the min and each tick value. It keeps the longest label in characters and
    /// the widest in pixels in the ref parameters, the width being the measured text rectangle
    /// projected on the X direction at the label angle.
    /// </summary>
    private int CalculateXAxisLabelDrawProperties(AxisX axisX, double xAxisMin, double xAxisMax,
    string strTickTextFormat, string strTimeFormat, double[] aTickValuesMajor, int iMajorTickCount,
      Font font, delegateMeasureString measureString, ref int iLenOfLastLabelInChars, ref int iLenOfLastLabelInPixels)
    {
      int iLabelsCount = 1; //skipping defaults to one
      double dFPos;

      // A null or empty max label is skipped and does not count as a measured label.
      string lastLabel = axisX.FormatAxisValue(xAxisMax, strTimeFormat, strTickTextFormat, true);
      bool lastLabelValidated = false;

      bool growFromLeft = true;

      Vector2 xUnitVector = new Vector2(1, 0);


      if (!string.IsNullOrEmpty(lastLabel))
      {
        iLenOfLastLabelInChars = lastLabel.Length;
        iLenOfLastLabelInPixels = (int)(Math.Ceiling(
          Tools3D.CalculateRectProjectionOnVector(measureString(lastLabel, font), axisX.m_dLabelsAngle, xUnitVector)));
        lastLabelValidated = true;
      }
      //Min X-label
      string firstLabel = axisX.FormatAxisValue(xAxisMin, strTimeFormat, strTickTextFormat, true);
      if (!string.IsNullOrEmpty(firstLabel))
      {
        // The min label can only raise the stored pixel and character maxima, never lower them.
        int iLenOfLastLabelInPixelsInstance = Math.Max(iLenOfLastLabelInPixels,
          (int)(Math.Ceiling(Tools3D.CalculateRectProjectionOnVector(measureString(firstLabel, font),
          axisX.m_dLabelsAngle, xUnitVector))));
        if (iLenOfLastLabelInPixels < iLenOfLastLabelInPixelsInstance)
          iLenOfLastLabelInPixels = iLenOfLastLabelInPixelsInstance;
        int iLenOfFirstLabelInChars = firstLabel.Length;
        if (iLenOfLastLabelInChars < iLenOfFirstLabelInChars)
          iLenOfLastLabelInChars = iLenOfFirstLabelInChars;
        lastLabelValidated = true;
      }

      // Reads only the first iMajorTickCount entries of aTickValuesMajor.
      for (int i = 0; i < iMajorTickCount; i++)
      {
        dFPos = aTickValuesMajor[i];
        string strLabel = axisX.FormatAxisValue(dFPos, strTimeFormat, strTickTextFormat, true);
        if (!string.IsNullOrEmpty(strLabel))
        {
          int iLenOfLastLabelInCharsInstance = strLabel.Length;
          if (iLenOfLastLabelInChars < iLenOfLastLabelInCharsInstance)
            iLenOfLastLabelInChars = iLenOfLastLabelInCharsInstance;

          int iLenOfLastLabelInPixelsInstance = (int)(Math.Ceiling(
            Tools3D.CalculateRectProjectionOnVector(measureString(strLabel, font), axisX.m_dLabelsAngle, xUnitVector)));
          if (iLenOfLastLabelInPixels < iLenOfLastLabelInPixelsInstance)
            iLenOfLastLabelInPixels = iLenOfLastLabelInPixelsInstance;
          lastLabelValidated = true;
        }
      }

      // With at least one non-empty label, counts how many of the widest labels fit in the client
      // width minus margins, plus 2. For example, 402 pixels and a widest label of 50 give a
      // capacity of 8; with 20 ticks the step is 20/8+1 = 3.
      if (growFromLeft && lastLabelValidated)
      {
        int labelCapacity = (m_iClientSizeW - m_iMarginLeft - m_iMarginRight + 2) / iLenOfLastLabelInPixels;
        // At least one label is taken to fit, so the division below never divides by zero.
        if (labelCapacity < 1)
          labelCapacity = 1;

        // If every tick fits, the step stays 1; otherwise the quotient plus one keeps the shown
        // labels within capacity, e.g. step 3 on 20 ticks shows 7 of at most 8.
        if (labelCapacity < iMajorTickCount)
          iLabelsCount = iMajorTickCount / labelCapacity + 1;
      }

      return iLabelsCount;
    }
    /// <summary>
    /// Finds the anchor point and alignments of an X-axis title or units text relative to the axis
    /// line at lineY, records the anchor as axis values for drag handling, appends shadow items and
    /// then the item to listBatchTitlesAndUnits, and returns the item.
    /// </summary>
    private BatchTextDrawItem DrawXAxisTitle(AxisX axisX, AxisXTitle title, float lineY, ref List<BatchTextDrawItem> listBatchTitlesAndUnits, bool isUnits = false)
    {
      float verticalAlignmentPixelValue;
      int horizontalAlignmentPixelValue;
      Alignment verticalAlignment, horizontalAlignment;

      // Bottom places the anchor below the line by the distance plus one pixel and Top places it
      // above. For units with an outer border, the anchor moves a further border width away.
      if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
      {
        verticalAlignmentPixelValue = lineY + title.m_iDistanceFromAxis + 1;
        verticalAlignment = Alignment.Far;

        if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          verticalAlignmentPixelValue = verticalAlignmentPixelValue + (float)title.m_border.m_dWidth;
      }
      else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
      {
        verticalAlignmentPixelValue = lineY;
        verticalAlignment = Alignment.Center;
      }
      else
      {
        verticalAlignmentPixelValue = lineY - title.m_iDistanceFromAxis - 1;
        verticalAlignment = Alignment.Near;

        if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          verticalAlignmentPixelValue = verticalAlignmentPixelValue - (float)title.m_border.m_dWidth;
      }

      if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
      {
        // Left and Right anchor one pixel inside the view's margins, with units moved further
        // inward by an outer border width; Left pairs with Far alignment and Right with Near.
        horizontalAlignmentPixelValue = m_viewXY.m_iMarginLeft + 1;
        horizontalAlignment = Alignment.Far;
        if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          horizontalAlignmentPixelValue = horizontalAlignmentPixelValue + (int)title.m_border.m_dWidth;
      }
      else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
      {
        // Center is the midpoint between the left margin and the right plot edge.
        horizontalAlignmentPixelValue = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2;
        horizontalAlignment = Alignment.Center;
      }
      else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
      {
        horizontalAlignmentPixelValue = m_iClientSizeW - m_viewXY.m_iMarginRight - 1;
        horizontalAlignment = Alignment.Near;
        if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
          horizontalAlignmentPixelValue = horizontalAlignmentPixelValue - (int)title.m_border.m_dWidth;
      }
      else
      {
        // The remaining mode anchors at the X coordinate of m_dAlignToValue, truncated to int.
        horizontalAlignmentPixelValue = (int)axisX.ValueToCoordNonDPI(title.m_dAlignToValue, false);
        horizontalAlignment = Alignment.Center;
      }

      // Y is rounded to a whole pixel; X is already an int.
      PointFloat textPosition = new PointFloat(horizontalAlignmentPixelValue, MathRoutines.RoundToInt(verticalAlignmentPixelValue));

      // A dragged title replaces the point and both alignments with the dragged location.
      if (title.m_bDraggedByUser)
      {
        var pos = CalculateDraggedTitleLocation(title, ref verticalAlignment, ref horizontalAlignment);

        textPosition.X = pos.X;
        textPosition.Y = pos.Y;
      }

      // Conversion falls back to the view's first X and Y axes when the title sets none.
      AxisX axisXtoUse = title.m_axisX;
      AxisY axisYtoUse = title.m_axisY;
      if (axisXtoUse == null)
        axisXtoUse = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
      if (axisYtoUse == null)
        axisYtoUse = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

      double axisVal;

      // X is converted at the text center, half the draw-rectangle width right of the anchor. The
      // stored pair is what CalculateDraggedTitleLocation reads on a later dragged pass.
      axisXtoUse.CoordToValueNonDPI((int)(textPosition.X + title.m_rectDraw.Width / 2), out axisVal, false);

      double valueY;
      axisYtoUse.CoordToValueNonDPI(textPosition.Y, out valueY);

      title.m_pointMouseMoveValuePosition = new PointDouble2D(axisVal, valueY);

      BatchTextDrawItem item = new BatchTextDrawItem(title, title, title.m_strTitleText, textPosition.ToRenderingType(), title.m_font,
        title.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizontalAlignment,
        (ElvaRo.RenderingDefinitions.Alignment)verticalAlignment, title.m_dAngle, ref title.m_rectTextMeasured);
      // Mouse-over highlighting recolors only the batch item and leaves title.m_color as it is.
      if (title == m_viewXY.m_mousedObject.Item)
      {
        if (title.m_mouseHighlight != MouseOverHighlightMode.None)
          item.m_color = MouseTitleHighlightColor(title);
      }

      // Shadow items are added first, so they precede the main item in the list.
      listBatchTitlesAndUnits.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(item));

      listBatchTitlesAndUnits.Add(item);

      return item;
    }

    /// <summary>
    /// Y-axis counterpart of DrawXAxisTitle. The anchor sits along the axis line between
    /// axisLineTopY and axisLineBottomY, offset left or right of axisLineX. The item goes alone
    /// into batchListPuretitles and after its shadows into batchList.
    /// </summary>
    private BatchTextDrawItem AddYAxisTitleToTextBatch(AxisY axisY, AxisYTitle title,
      int axisLineX, float axisLineTopY, float axisLineBottomY, ref List<BatchTextDrawItem> batchList,
      ref List<BatchTextDrawItem> batchListPuretitles)
    {
      float verticalAlignmentPixelValue;
      int horizontalAlignmentPixelValue;
      Alignment verticalAlignment, horizontalAlignment;

      // Top uses the axis top with Far, Bottom uses the axis bottom with Near, and Center uses the
      // midpoint; any other mode centers on the Y coordinate of m_dAlignToValue.
      if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
      {
        verticalAlignmentPixelValue = axisLineTopY;
        verticalAlignment = Alignment.Far;
      }
      else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
      {
        verticalAlignmentPixelValue = (axisLineTopY + axisLineBottomY) / 2;
        verticalAlignment = Alignment.Center;
      }
      else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
      {
        verticalAlignmentPixelValue = axisLineBottomY;
        verticalAlignment = Alignment.Near;
      }
      else
      {
        verticalAlignmentPixelValue = axisY.ValueToCoordNonDPI(title.m_dAlignToValue);
        verticalAlignment = Alignment.Center;
      }


      if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
      {
        // Left and Right move the anchor m_iDistanceFromAxis pixels from the axis line; Center
        // puts it on the line.
        horizontalAlignmentPixelValue = axisLineX - title.m_iDistanceFromAxis;
        horizontalAlignment = Alignment.Near;
      }
      else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
      {
        horizontalAlignmentPixelValue = axisLineX;
        horizontalAlignment = Alignment.Center;
      }
      else
      {
        horizontalAlignmentPixelValue = axisLineX + title.m_iDistanceFromAxis;
        horizontalAlignment = Alignment.Far;
      }

      PointFloat textPosition = new PointFloat(horizontalAlignmentPixelValue, MathRoutines.RoundToInt(verticalAlignmentPixelValue));

      if (title.m_bDraggedByUser)
      {
        var pos = CalculateDraggedTitleLocation(title, ref verticalAlignment, ref horizontalAlignment);

        textPosition.X = pos.X;
        textPosition.Y = pos.Y;
      }

      AxisX axisXtoUse = title.m_axisX;
      // The given axis converts Y; the view's first Y axis is used only if axisY is null.
      AxisY axisYToUse = axisY;
      if (axisXtoUse == null)
        axisXtoUse = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
      if (axisYToUse == null)
        axisYToUse = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

      double axisVal;

      // Unlike the X title, the X value is taken at the anchor itself, not at the text center.
      axisXtoUse.CoordToValueNonDPI((int)textPosition.X, out axisVal, false);

      double valueY;
      axisYToUse.CoordToValueNonDPI(textPosition.Y, out valueY);

      title.m_pointMouseMoveValuePosition = new PointDouble2D(axisVal, valueY);

      BatchTextDrawItem item = new BatchTextDrawItem(axisY, title, title.m_strTitleText, textPosition.ToRenderingType(), title.m_font,
        title.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizontalAlignment,
        (ElvaRo.RenderingDefinitions.Alignment)verticalAlignment, title.m_dAngle, ref title.m_rectTextMeasured);

      // Only the main item goes to the pure titles list; shadow items go only to batchList.
      batchListPuretitles.Add(item);

      batchList.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(item));

      batchList.Add(item);

      return item;
    }

    /// <summary>
    /// Places a dragged title at the drag start plus the mouse offset. When a value position is
    /// stored, Y follows that value on the Y axis, and X is kept relative to the margin it is in,
    /// to the series X value, or to the dragged X. Drag offsets are then added. Vertical alignment
    /// is always Center, and horizontal alignment is Center or Far depending on the angle.
    /// </summary>
    private PointFloat CalculateDraggedTitleLocation(BorderedFilledTitle title, ref Alignment textVertAlign, ref Alignment textHorizAlign)
    {
      textVertAlign = Alignment.Center;

      //basically if moved text over drawareas, the text should then snap to graph edges and follow it along.
      var position = new PointFloat(title.m_iDragStartItemPositionX + title.m_iMouseMoveOffsetFromDownX, title.m_iDragStartItemPositionY + title.m_iMouseMoveOffsetFromDownY);

      // A NaN stored X skips the value-based placement and keeps the raw dragged point.
      if (!ChartTools.IsNaN(title.m_pointMouseMoveValuePosition.m_X))
      {
        //if the title was originally placed on some axis value, we'll first use this location. (drag movement later)
        AxisX axisXofTitle = title.m_axisX;
        AxisY axisYofTitle = title.m_axisY;
        bool valueBelongsToSeries = false;

        // A title owned by an XY series uses that series' axes instead of its own, and inside the
        // graph its X follows the series X value.
        if (title.m_owner is SeriesBaseXY)
        {
          SeriesBaseXY owningSeries = title.m_owner as SeriesBaseXY;
          axisXofTitle = owningSeries.m_axisX;
          axisYofTitle = owningSeries.m_axisY;
          valueBelongsToSeries = true;
        }


        // Y is re-derived from the stored value when a Y axis exists, then stored as a fraction of
        // client height minus bottom margin; e.g. Y 200 with height 600 and margin 100 gives 0.4.
        if (axisYofTitle != null)
        {
          position.Y = axisYofTitle.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_Y);
        }

        //update value position records
        //value position is used for later move operations:
        title.m_fMouseYRatioOutsideGraph = position.Y / (m_iClientSizeH - m_viewXY.m_iMarginBottom);

        // Uses the view's first X axis if neither the title nor a series supplied one.
        if (axisXofTitle == null)
        {
          if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
            axisXofTitle = m_viewXY.m_listXAxes[0];
        }


        // Both flags are cleared on every call and set only by the branch that finds X inside a
        // margin.
        title.m_bMouseXAtLeftOfGraph = false;
        title.m_bMouseXAtRightOfGraph = false;






        // X in the left margin is stored as a fraction of that margin, e.g. X 40 with margin 80
        // gives 0.5; X is rebuilt as fraction times margin minus half the measured text width.
        if (position.X < m_viewXY.m_iMarginLeft)
        {
          title.m_fMouseXRatioOutsideGraph = position.X / (m_viewXY.m_iMarginLeft);
          title.m_bMouseXAtLeftOfGraph = true;

          position = new PointFloat(title.m_fMouseXRatioOutsideGraph * m_viewXY.m_iMarginLeft - title.m_rectTextMeasured.Width / 2, position.Y);
        }
        else if ((m_iClientSizeW - m_viewXY.m_iMarginRight) < position.X)
        {
          // In the right margin, the distance past the right plot edge is stored as a fraction of
          // the right margin, and X is rebuilt from it minus half the text width.
          float dist = position.X - m_iClientSizeW + m_viewXY.m_iMarginRight;
          title.m_fMouseXRatioOutsideGraph = dist / (m_viewXY.m_iMarginRight);
          title.m_bMouseXAtRightOfGraph = true;

          position = new PointFloat((m_iClientSizeW - m_viewXY.m_iMarginRight) + title.m_fMouseXRatioOutsideGraph * (m_viewXY.m_iMarginRight) - title.m_rectTextMeasured.Width / 2, position.Y);
        }
        else if (valueBelongsToSeries)
        {
          // Inside the graph, a series-owned title goes to the series X value's coordinate,
          // shifted left by half the measured width.
          position = new PointFloat(axisXofTitle.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.m_X) - (title.m_rectTextMeasured.Width / 2/*this accounts the text angle aswell*/), position.Y);
        }
        else
        {
          position = new PointFloat(position.X - title.m_rectTextMeasured.Width / 2, position.Y);
        }

        //now that the text isnt anchored, it's best to anchor from the center
      }


      // For an angle that is not a multiple of 360, the half width is added back and alignment is
      // Center; unrotated text keeps the shift and uses Far alignment.
      if ((title.m_dAngle % 360) != 0)
      {
        //if angle correction actually changes with the orientation, position.X should be written here conditionally
        position.X += title.m_rectTextMeasured.Width / 2;
        textHorizAlign = Alignment.Center;
      }
      else
        textHorizAlign = Alignment.Far;

      // The dragged start offsets are applied last, after both branches.
      position.X += title.m_iDraggedOffsetStartX;
      position.Y += title.m_iDraggedOffsetStartY;

      return position;
    }

    /// <summary>
    /// Sets the palette steps to the current shader effect.
    /// </summary>
    /// <param name="palette">Palette whose sorted, scaled steps are used.</param>
    /// <param name="divideAlpha">If true, the alpha of each step color is halved.</param>
    private void SetIntensityPaletteToShaderByFill(ValueRangePalette palette, bool divideAlpha)
    {
      // Counts the entries written, which becomes the shader's entry count.
      int count = 0;
      // Rebuilds the sorted steps when their count differs from the step list's count, with a null
      // list counting as zero.
      if (palette.m_listSortedScaledPaletteSteps.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
        palette.UpdateSortedScaledPalette();

      int paletteCount = palette.m_listSortedScaledPaletteSteps.Count;
      for (int i = 0; i < paletteCount; i++)
      {
        // Each sorted step fills effect array slot i with its upper bound and color, in sorted
        // order.
        m_rd.CurrentEffectSetValue("ContourPaletteEntryEndValue[" + i.ToString() + "]", (float)palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
        var color = palette.m_listSortedScaledPaletteSteps[i].m_color;
        if (divideAlpha)
        {
          // Alpha is halved by integer division, so 255 becomes 127.
          color = ColorRD.FromArgb(color.A / 2, color.R, color.G, color.B);
        }
        m_rd.CurrentEffectSetValue("ContourPaletteEntryColor[" + i.ToString() + "]", color.ToRawColor4());
        count++;
      }

      // The count is set after the entries, and the effect's changes are committed once at the
      // end.
      m_rd.CurrentEffectSetValue("ContourPaletteEntryCount", count);
      m_rd.CurrentEffectCommitChanges();

    }

    /// <summary>
    /// Loads the series palette into the effect like the fill variant, but only for the
    /// value-paletted wireframe type; other types set and commit nothing. The sorted steps are used
    /// as they are, with no rebuild check and no change to alpha.
    /// </summary>
    private void SetIntensityPaletteToShaderByWireFrame(IntensitySeriesBase series)
    {
      int count = 0; bool usePalette = false;
      if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
        usePalette = true;
      if (usePalette)
      {
        int paletteCount = series.m_palette.m_listSortedScaledPaletteSteps.Count;
        for (int i = 0; i < paletteCount; i++)
        {
          m_rd.CurrentEffectSetValue("ContourPaletteEntryEndValue[" + i.ToString() + "]", (float)series.m_palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
          m_rd.CurrentEffectSetValue("ContourPaletteEntryColor[" + i.ToString() + "]", series.m_palette.m_listSortedScaledPaletteSteps[i].m_color.ToRawColor4());
          count++;
        }

        m_rd.CurrentEffectSetValue("ContourPaletteEntryCount", count);
        m_rd.CurrentEffectCommitChanges();
      }
    }


    #endregion

  }
}   // end of namespace
