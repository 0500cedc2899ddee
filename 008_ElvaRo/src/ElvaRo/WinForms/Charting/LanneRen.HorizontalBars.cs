// DrawBars (DrawBarSeriesHorizontal): its 4th parameter is the axis segment its caller DrawBarSeriesOfAxis passes. Names as the vertical counterpart DrawBarSeriesVertical
// (LanneRen.VerticalBars) and the GDI counterpart DrawBarSeriesHorizontalGdi (LanneRen.HorizontalBarsGdi) use them: BuildBarGroups/SetBarGroupCentersY/LayoutHorizontalBarGroups (group building, width, layout),
// nauan.fbhix/fbhja/fbhiz (rectangles, value indexes, fills), ReduceBarRectangles, GetClipAreaForSeriesCache (clip areas), nauam (shadows), DrawRectListColorFilled (filled
// rectangle list), DrawRect (label background), ibimb (text centre), lmtgt (measure), axis_x.navbj/navbk (first/last group),
// AxisX.ValueToCoordF (= ValueToCoordNonDPI), the segment's oqoio/oqoip/oqoit. The title alignment Legacy is an alias of BarTop, written
// BarTop here (this enum has no Legacy).
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    #region - Chart control -
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws the bar series that belong to the given X axis, one Y axis at a time. For each Y
        /// axis it gathers the matching series, builds and lays out their bar groups, draws all
        /// shadows, then draws each series' bar fills and value labels. Stacked labels are held
        /// back and drawn last. When windowXYaxisesMinMax is given, its oqoio/oqoip range replaces
        /// the axis minimum and maximum for clip areas, and its oqoit rectangle replaces the
        /// margin-based horizontal label limits.
        /// </summary>
        private void DrawBars(AxisX axis_x, RectangleRD paneR_inner, Boolean bPrepareCoords, Lcal windowXYaxisesMinMax = null)
    {
      // Sets the X range that GetClipAreaForSeriesCache receives. It starts as the axis's own
      // minimum and maximum.
      double dMin = axis_x.m_dMinimum;
      double dMax = axis_x.m_dMaximum;

      // A non-null segment replaces that range. For example, a segment holding 10 and 20 makes
      // clip areas be built for 10..20, whatever range the axis itself has.
      if (windowXYaxisesMinMax != null)
      {
        dMin = windowXYaxisesMinMax.oqoio;
        dMax = windowXYaxisesMinMax.oqoip;
      }

      // Layered is the fallback when the view has no axis layout object. Only Stacked and
      // Segmented later narrow clipping to the band of a single Y axis.
      YAxesLayout enumAxesLayout = YAxesLayout.Layered;
      if (m_viewXY.m_axisLayout != null)
        enumAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

      // Each Y axis gets its own series list, groups, shadows and labels. A null Y-axis list gives
      // zero iterations, and nothing is drawn.
      int iCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
      for (int iAxis = 0; iAxis < iCount; iAxis++)
      {
        AxisY axisY = m_viewXY.m_listYAxes[iAxis];

        // Holds the series that pass every filter below, in their m_listBarSeries order. Group
        // building and both drawing passes follow this order.
        var arrayBarSeries = new List<BarSeries>();

        float dAxisTop;
        float dAxisHeight;
        // dAxisTop and dAxisHeight give the vertical pixel band of this Y axis. They feed
        // clip-area geometry, segment-limited clipping and the stack-segment label anchors.
        axisY.GetGraphSegmentTopAndHeight(out dAxisTop, out dAxisHeight);

        int iMaxValueCount = 0;
        // Pixel X of the value 0 on this X axis. It is passed to the layout as the line that the
        // bars grow from.
        float fZeroLinePos = axis_x.ValueToCoordF(0, false);
        // opjyy writes this flag through ref. It is set to false once per Y axis, before the
        // series loop.
        bool dummy_bIsBreak = false;
        int iBarSeriesCount = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;
        for (int iSeries = 0; iSeries < iBarSeriesCount; iSeries++)
        {
            BarSeries barSeries = m_viewXY.m_listBarSeries[iSeries];

            // Hidden series are skipped before the axis checks, so a hidden series with a bad axis
            // index never raises the exception.
            if (!barSeries.m_bVisible)
                continue;

            if (barSeries != null)
                barSeries.ChangeParentChartNode(m_viewXY);

            // A bad X-axis index throws ChartException and stops the whole draw. The check runs
            // before the axis match, so it covers every visible series, not only those on axis_x.
            if (!m_viewXY.ContainsXAxisIndex(barSeries))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for BarSeries in when trying to draw.", false);

            // natkp is compared by reference with axis_x. A series on another X axis is drawn when
            // DrawBars runs for that axis.
            if (barSeries.natkp != axis_x)
                continue;

            // The Y-axis index is checked only for series already matched to axis_x. The exception
            // ends drawing for all remaining Y axes as well.
            if (!m_viewXY.ContainsYAxisIndex(barSeries))
                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for BarSeries in when trying to draw.", false);

            // A series on another Y axis waits for that axis's turn in the outer loop.
            if (barSeries.natkq != axisY)
                continue;
            // A series with no value array adds nothing, not even to iMaxValueCount.
            if (barSeries.m_aValues == null)
                continue;

            // When opjyy sets the flag, the series is left out of this Y axis's groups and
            // drawing.
            barSeries.opjyy(ref dummy_bIsBreak);
            if (dummy_bIsBreak)
              continue;

            arrayBarSeries.Add(barSeries);
            if (bPrepareCoords)
            {
              //Copy the rendering rects to MouseRects so that the user can hit test even if an overlay is drawn above this series.
              barSeries.ReduceBarRectangles(paneR_inner);

              //Clear the rectangles after copy since they are used more than once (often twice if the data is offset)
              if (barSeries.nauan != null)
              {
                // Both lists are emptied together so that rectangle i and value index i keep
                // matching by position when the layout refills them.
                barSeries.nauan.fbhix.Clear();
                barSeries.nauan.fbhja.Clear();
              }
            }

            // iMaxValueCount ends up as the longest value array among the accepted series. For
            // example, series with 3 and 5 values give 5, which is passed to BuildBarGroups.
            int iValueCount = barSeries.m_aValues.Length;
            if (iValueCount > iMaxValueCount)
              iMaxValueCount = iValueCount;
        }

        var barSeriesGroups = new List<BarGroup>();
        // BuildBarGroups fills barSeriesGroups through ref and returns the group count. The list
        // is then stored on the Y axis as navde.
        int iGroupCount = BuildBarGroups(arrayBarSeries, iMaxValueCount, ref barSeriesGroups);
        axisY.navde = barSeriesGroups;

        // Pixel Y of the bottom of the plot area: lmtcs minus the view's bottom margin.
        // SetBarGroupCentersY uses it and returns the base group width that the layout receives.
        int nBarBottom = lmtcs - m_viewXY.m_iMarginBottom;
        int iGroupWidth0 = SetBarGroupCentersY(axisY, iGroupCount, barSeriesGroups, nBarBottom);

        // Places the groups horizontally from the zero line and the base width, passing the
        // segment so the layout can use it when one is given. It runs before both drawing passes,
        // which read each series' rectangle lists.
        LayoutHorizontalBarGroups(axis_x, axisY, iGroupCount, fZeroLinePos, barSeriesGroups, iGroupWidth0, windowXYaxisesMinMax);

        // The first and last groups are stored on the X axis. Both are reset to null first, so an
        // empty group list leaves no references from an earlier draw.
        axis_x.navbj = null;
        axis_x.navbk = null;
        if (barSeriesGroups.Count > 0)
        {
          axis_x.navbj = barSeriesGroups[0];
          axis_x.navbk = barSeriesGroups[barSeriesGroups.Count - 1];
        }

        // Pixel edges of the inner pane, used to cull shadows and to cull labels vertically.
        double dLimitLeft = paneR_inner.Left;
        double dLimitRight = paneR_inner.Right;
        double dLimitTop = paneR_inner.Top;
        double dLimitBottom = paneR_inner.Bottom;

        int iArrayBarSeriesCount = arrayBarSeries.Count;
        // First pass draws shadows only. Every shadow of this Y axis is therefore painted before
        // any bar fill in the second pass, and no shadow covers a bar of another series.
        for (int iBar = 0; iBar < iArrayBarSeriesCount; iBar++)
        {
          BarSeries barSeries = arrayBarSeries[iBar];

          // Reduces the freshly laid-out rectangles against the inner pane before shadows and
          // fills are built from them.
          barSeries.ReduceBarRectangles(paneR_inner);

          if (barSeries.nauan == null)
            return;

          int iRectangleCount = barSeries.nauan.fbhix.Count;

          // Re-reads the band from the series' own Y axis, which is axisY because of the filter
          // above.
          barSeries.natkq.GetGraphSegmentTopAndHeight(out dAxisTop, out dAxisHeight);

          #region Clipping area definition
          DrawData ddClip = null;

          // With clip areas, drawing goes through the stencil: an allowed region is drawn into it,
          // then the clip-area draw data is cleared from it. Without clip areas, naukf is set to
          // null.
          bool hasClipArea = barSeries.m_aClipAreas != null;
          if (hasClipArea)
          {
            // Built from the X range chosen at the top and from this axis band. It belongs to this
            // iteration and is disposed at its end.
            ddClip = GetClipAreaForSeriesCache(barSeries, dMin, dMax, dAxisTop, dAxisHeight);
          }else
            barSeries.naukf = null;
          #endregion

          #region barSeries.m_shadow.m_bVisible
          if (barSeries.m_shadow.m_bVisible)
          {
            // Saves the clip rectangle so it can be put back after the shadows. The shadow clip
            // then does not limit the drawing that follows.
            RectangleRD rectClipSaved = m_rd.GetClipRect();
            m_rd.SetClipRect(paneR_inner);

            // One slot per bar rectangle keeps the shadows aligned by index. A culled bar keeps
            // its slot with zero width instead of being removed.
            var shadowRects = new RectangleRD[iRectangleCount];

            for (int iRect = 0; iRect < iRectangleCount; iRect++)
            {
              RectangleRD rectangle = barSeries.nauan.fbhix[iRect];

              // Culling tests the span covered by both the bar and its offset copy. Example: a bar
              // at X 100..150 with shadow offset +5 spans 100..155 and is culled only if 155 lies
              // left of the pane's left edge or 100 lies right of its right edge. Y is tested the
              // same way.
              if (Math.Max(rectangle.Right + barSeries.m_shadow.m_offset.m_iX, rectangle.Right) < dLimitLeft ||
                dLimitRight < Math.Min(rectangle.Left, rectangle.Left + barSeries.m_shadow.m_offset.m_iX) ||
                Math.Max(rectangle.Bottom, rectangle.Bottom + barSeries.m_shadow.m_offset.m_iY) < dLimitTop ||
                dLimitBottom < Math.Min(rectangle.Top, rectangle.Top + barSeries.m_shadow.m_offset.m_iY)
                )
              {
                // Only the width is set. X, Y and Height keep the default 0 of a new array
                // element.
                shadowRects[iRect].Width = 0;
              }
              else
              {
                shadowRects[iRect].X = rectangle.X + barSeries.m_shadow.m_offset.m_iX;
                shadowRects[iRect].Y = rectangle.Y + barSeries.m_shadow.m_offset.m_iY;
                shadowRects[iRect].Width = rectangle.Width;
                shadowRects[iRect].Height = rectangle.Height;
              }
            }
            
            // The previous shadow draw data is disposed before it is replaced, so each series
            // keeps one shadow DrawData between draws.
            DrawData.Dispose(barSeries.nauam);
            barSeries.nauam = m_rd.MakeRectListDrawData(shadowRects, barSeries.m_shadow.color, barSeries.m_shadow.color,
              ElvaRo.RenderingDefinitions.Direction.None, 0.0f, barSeries.m_shadow.color);

            // When m_bLimitYToStackSegment is set and the layout is Stacked or Segmented, shadows
            // are clipped to this Y axis's horizontal band intersected with the pane. In any other
            // layout, or without the flag, the whole pane is used.
            if (barSeries.m_bLimitYToStackSegment)
            {
              if (enumAxesLayout == YAxesLayout.Stacked ||
                  enumAxesLayout == YAxesLayout.Segmented)
              {
                var rect1 = new RectangleRD(paneR_inner.Left, dAxisTop, paneR_inner.Width, dAxisHeight);
                rect1.Intersect(paneR_inner);
                m_rd.SetClipRect(rect1);

                if (hasClipArea)
                {
                  // The clip rectangle is drawn into the stencil in white, and the clip-area data
                  // is then cleared from it. The shadow draw that follows uses this stencil
                  // together with the clip rectangle.
                  DrawData ddAxisStencil = m_rd.MakeRectListDrawData(new RectangleRD[1] { rect1 },
                  ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f,
                  ColorRD.White);
                  m_rd.DrawDataAsStencil(ddAxisStencil);
                  m_rd.ClearDataFromStencil(ddClip);
                  DrawData.Dispose(ddAxisStencil);
                }
              }
              else
              {
                m_rd.SetClipRect(paneR_inner);
                if (hasClipArea)
                {
                  DrawData ddAxisStencil = m_rd.MakeRectListDrawData(new RectangleRD[1] { paneR_inner },
                  ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f,
                  ColorRD.White);
                  m_rd.DrawDataAsStencil(ddAxisStencil);
                  m_rd.ClearDataFromStencil(ddClip);
                  DrawData.Dispose(ddAxisStencil);
                }
              }
              // Draws the shadows with the clip rectangle and stencil set above.
              m_rd.DrawWithDrawData(barSeries.nauam);
            }
            else
            {
              m_rd.SetClipRect(paneR_inner);
              if (hasClipArea)
              {
                DrawData ddAxisStencil = m_rd.MakeRectListDrawData(new RectangleRD[1] { paneR_inner },
                  ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f,
                  ColorRD.White);
                m_rd.DrawDataAsStencil(ddAxisStencil);
                m_rd.ClearDataFromStencil(ddClip);
                DrawData.Dispose(ddAxisStencil);
              }
              m_rd.DrawWithDrawData(barSeries.nauam);
            }

            // Restores the clip rectangle saved before the shadows.
            m_rd.SetClipRect(rectClipSaved);
          }else
            barSeries.nauam = null;
          #endregion

          if (hasClipArea)
          {
            // The stencil is switched off after each series, so the next series starts without it.
            m_rd.DisableStencil();
          }

          // The fill pass builds its own clip-area data, so this one is released here.
          DrawData.Dispose(ddClip);
        }

        // Stacked-mode labels go into these five lists at the same index each. They are drawn
        // after every series' bars on this Y axis.
        var batchTextDrawItemList = new List<List<BatchTextDrawItem>>();
        var listBarSeries = new List<BarSeries>();
        var listLabelRect = new List<RectangleRD>();
        var listStencilClipRect = new List<RectangleRD>();
        var listNeedsAxisStencil = new List<bool>();
        // Second pass: bar fills first, then value labels, series by series.
        for (int iBar = 0; iBar < iArrayBarSeriesCount; iBar++)
        {
          BarSeries barSeries = arrayBarSeries[iBar];
          float dYBarAxisTop;
          barSeries.natkq.GetGraphSegmentTopAndHeight(out dYBarAxisTop, out dAxisHeight);

          #region Clipping area definition
          DrawData ddClip = null;
          bool hasClipArea = barSeries.m_aClipAreas != null;
          if (hasClipArea)
          {
            ddClip = GetClipAreaForSeriesCache(barSeries, dMin, dMax, dYBarAxisTop, dAxisHeight);
          }
          else
            barSeries.naukf = null;
          #endregion

          #region Draw Bars

          // Saves the clip rectangle so it can be restored when this series' bars and labels are
          // done.
          RectangleRD rectClipSaved = m_rd.GetClipRect();

          bool isHighlighted = barSeries.IsHighlighted();

          // The highlight state is stored on the series in natjj, and the recolouring below uses
          // it too.
          barSeries.natjj = isHighlighted;
          int iBarCount = barSeries.nauan.fbhix.Count;
          if (0 < iBarCount)
          {
            ColorRD colorTint = ColorRD.White;
            // For bitmap fills, the tint is captured so it can be blended and later restored. A
            // texture is created when an image exists and the stored surface index is negative or
            // points to a disposed texture. The new index is kept on the fill.
            if ((barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && barSeries.m_fill.m_bitmapFill != null)
            {
              colorTint = barSeries.m_fill.m_bitmapFill.m_imageTintColor;
              if (barSeries.m_fill.m_bitmapFill.m_img != null && !(barSeries.m_fill.m_bitmapFill.m_iImageSurfaceIx >= 0 && !m_rd.IsTextureDisposed(barSeries.m_fill.m_bitmapFill.m_iImageSurfaceIx)))
                barSeries.m_fill.m_bitmapFill.m_iImageSurfaceIx = m_rd.CreateTexture(barSeries.m_fill.m_bitmapFill.m_IImageFileRef,
                  barSeries.m_fill.m_bitmapFill.m_iImageAlpha);
            }

            #region Prepare Fills
            // Pads fbhiz with fills made from m_fill until there is one fill per rectangle. For
            // example, 3 fills and 5 rectangles add 2.
            while (barSeries.nauan.fbhiz.Count < iBarCount)
            {
              barSeries.nauan.fbhiz.Add(Fill.HandleFill(barSeries.m_fill, true));
            }
            
            // When there are more fills than rectangles, rknub is called with the first surplus
            // position and the surplus count.
            if (barSeries.nauan.fbhiz.Count > barSeries.nauan.fbhix.Count)
            {
              for (int i = barSeries.nauan.fbhix.Count; i < barSeries.nauan.fbhiz.Count; i++)
              {
                barSeries.rknub(barSeries.nauan.fbhix.Count, barSeries.nauan.fbhiz.Count - barSeries.nauan.fbhix.Count);
              }
            }

            //Highlight
            int iFillCount = barSeries.nauan.fbhiz.Count;
            // The series' own colours and gradient type are captured before highlighting so they
            // can be written back after the draw.
            ColorRD color = barSeries.m_fill.m_color;
            ColorRD colorGradient = barSeries.m_fill.m_colorGradient;
            GradientFill gradFillType = barSeries.m_fill.m_enumGradientFillType;
            if (isHighlighted)
            {
              // In Blink mode, lmtcq is incremented on every highlighted draw. Each fill's colour,
              // gradient colour and, for bitmap fills, tint are recomputed with CalculateGradient
              // against lmtby at 50.
              if (barSeries.m_mouseHighlight == Highlight.Blink)
              {
                lmtcq++;
                for (int i = 0; i < iFillCount; i++)
                {
                    barSeries.nauan.fbhiz[i].m_color = color.CalculateGradient(lmtby, 50);
                  barSeries.nauan.fbhiz[i].m_colorGradient = colorGradient.CalculateGradient(lmtby, 50);

                  if (barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                  {
                    barSeries.nauan.fbhiz[i].m_bitmapFill.m_imageTintColor = colorTint.CalculateGradient(lmtby, 50);
                  }

                  // The gradient fill type is reset to the series' own type on every fill.
                  barSeries.nauan.fbhiz[i].m_enumGradientFillType = gradFillType;
                }
              }
              else if (barSeries.m_mouseHighlight == Highlight.Simple)
              {
                // Simple mode does the same blend against DefaultColors.SimpleHighlightGradient
                // instead of lmtby.
                for (int i = 0; i < iFillCount; i++)
                {
                    barSeries.nauan.fbhiz[i].m_color = color.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50);
                  barSeries.nauan.fbhiz[i].m_colorGradient = colorGradient.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50);

                  if (barSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || barSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                  {
                    barSeries.nauan.fbhiz[i].m_bitmapFill.m_imageTintColor = colorTint.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50);
                  }

                  barSeries.nauan.fbhiz[i].m_enumGradientFillType = gradFillType;
                }
              }
            }

            #endregion

            m_rd.SetClipRect(paneR_inner);
            // The bars use the same clip choice as the shadows: the axis band intersected with the
            // pane for segment-limited series in Stacked or Segmented layouts, otherwise the pane.
            if (barSeries.m_bLimitYToStackSegment)
            {
              if (enumAxesLayout == YAxesLayout.Stacked ||
                  enumAxesLayout == YAxesLayout.Segmented)
              {
                var rect1 = new RectangleRD(paneR_inner.Left, dAxisTop, paneR_inner.Width, dAxisHeight);
                rect1.Intersect(paneR_inner);
                m_rd.SetClipRect(rect1);

                if (hasClipArea)
                {
                  // The stencil is cleared with lmtfs. The bar rectangles, widened by the border
                  // width, are drawn into it and the clip-area data is removed, so the fill is
                  // limited to the bars.
                  m_rd.ClearStencil(lmtfs);

                  DrawData dd = m_rd.MakeRectListDrawData(barSeries.nauan.fbhix.ToArray(),
                    ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)barSeries.m_dBorderWidth,
                    ColorRD.White);
                  m_rd.DrawDataAsStencil(dd);
                  m_rd.ClearDataFromStencil(ddClip);
                  DrawData.Dispose(dd);
                }
              }
              else
              {
                m_rd.SetClipRect(paneR_inner);
                if (hasClipArea)
                {
                  m_rd.ClearStencil(lmtfs);

                  DrawData dd = m_rd.MakeRectListDrawData(barSeries.nauan.fbhix.ToArray(),
                    ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)barSeries.m_dBorderWidth,
                    ColorRD.White);
                  m_rd.DrawDataAsStencil(dd);
                  m_rd.ClearDataFromStencil(ddClip);
                  DrawData.Dispose(dd);
                }
              }
            }
            else
            {
              m_rd.SetClipRect(paneR_inner);
              if (hasClipArea)
              {
                m_rd.ClearStencil(lmtfs);

                DrawData dd = m_rd.MakeRectListDrawData(barSeries.nauan.fbhix.ToArray(),
                ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)barSeries.m_dBorderWidth,
                ColorRD.White);
                m_rd.DrawDataAsStencil(dd);
                m_rd.ClearDataFromStencil(ddClip);
                DrawData.Dispose(dd);
              }
            }

            // Draws rectangle i with fill i, which is why fbhiz was padded first. hasClipArea
            // tells the call that a stencil is active.
            DrawRectListColorFilled(barSeries.nauan.fbhix,
              barSeries.nauan.fbhiz,
              0, (float)barSeries.m_dBorderWidth,
              barSeries.m_clrBorderBuffered, hasClipArea);

            if (hasClipArea)
            {
              // Switches off the stencil set for this series' bars.
              m_rd.DisableStencil();
            }

            // Undoes the highlight so it does not carry into the next draw. Each fill gets the
            // captured colours back, and its tint gets colorTint, which stays White unless the
            // series uses a bitmap fill.
            if (isHighlighted)
            {
              barSeries.m_fill.m_color = color;
              barSeries.m_fill.m_colorGradient = colorGradient;
              for (int i = 0; i < iFillCount; i++)
              {
                barSeries.nauan.fbhiz[i].m_color = color;
                barSeries.nauan.fbhiz[i].m_colorGradient = colorGradient;
                barSeries.nauan.fbhiz[i].m_bitmapFill.m_imageTintColor = colorTint;
              }
            }
          }

          // Releases this series' clip-area data once its bars are drawn.
          DrawData.Dispose(ddClip);

          #endregion

          // One label candidate per drawn rectangle. With zero rectangles, no labels are drawn.
          for (int iRectangle = 0; iRectangle < iBarCount; iRectangle++)
          {
            RectangleRD rectangle = barSeries.nauan.fbhix[iRectangle];

            // fbhja maps a rectangle to its index in m_aValues. A negative entry falls back to the
            // rectangle's own position.
            int iValueIndex = barSeries.nauan.fbhja[iRectangle];
            if (iValueIndex < 0)
            {
              iValueIndex = iRectangle;
            }

            #region Draw Bar labels
            // A label is built only when the label style is visible and this value has non-empty
            // text.
            if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[iValueIndex].Text != null && barSeries.m_aValues[iValueIndex].Text.Length > 0)
            {
              double dX = barSeries.m_aValues[iValueIndex].Value;
              Alignment enumAlignX;
              Alignment enumAlignY = Alignment.Center;

              int iCenterX = 0;
              float iCenterY = 0;
              bool specialVAlign = false;

              // BarTop and BarBottom anchor on a bar edge, BarCenter on its middle, and the
              // StackSegment options on the Y axis band edges. Outside moves the anchor away from
              // the bar by m_iDistance, plus the border width for Outer borders; inside moves it
              // in. Example: top at 40, distance 5, Outer border 2, outside gives 33 with Near
              // alignment.
              if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
              {
                iCenterY = MathRoutines.RoundToInt(rectangle.Y);
                if (barSeries.m_labelStyle.m_bOutside)
                {
                  enumAlignY = Alignment.Near;
                  iCenterY -= barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
                else
                {
                  enumAlignY = Alignment.Far;
                  iCenterY += barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
              }
              else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
              {
                iCenterY = MathRoutines.RoundToInt(rectangle.Y + rectangle.Height / 2);
                enumAlignY = Alignment.Center;
              }
              else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
              {
                iCenterY = MathRoutines.RoundToInt(rectangle.Y + rectangle.Height);
                if (barSeries.m_labelStyle.m_bOutside)
                {
                  enumAlignY = Alignment.Far;
                  iCenterY += barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
                else
                {
                  enumAlignY = Alignment.Near;
                  iCenterY -= barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
              }
              else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
              {
                // specialVAlign marks labels anchored on the axis band. For these the clip
                // rectangle is emptied while the label is handled and restored afterwards.
                specialVAlign = true;
                iCenterY = dAxisTop;
                if (barSeries.m_labelStyle.m_bOutside)
                {
                  enumAlignY = Alignment.Near;
                  iCenterY -= barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
                else
                {
                  enumAlignY = Alignment.Far;
                  iCenterY += barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
              }
              else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
              {
                specialVAlign = true;
                iCenterY = dAxisTop + dAxisHeight;
                if (barSeries.m_labelStyle.m_bOutside)
                {
                  enumAlignY = Alignment.Far;
                  iCenterY += barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
                else
                {
                  enumAlignY = Alignment.Near;
                  iCenterY -= barSeries.m_labelStyle.m_iDistance;
                  if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                    iCenterY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                }
              }

              bool bPartitionedLabel = false;
              // BarCenter puts the anchor at the bar's horizontal middle. The other options pick
              // the left or right edge below.
              if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
              {
                iCenterX = MathRoutines.RoundToInt(rectangle.X + rectangle.Width / 2);
                enumAlignX = Alignment.Center;
              }
              else
              {
                bool bLeft = false;
                // Without stacking, the chosen edge depends on BarLeft/BarRight, on whether the
                // series' X axis is reversed, and on the value's sign, so negative bars mirror.
                // Example: BarLeft, not reversed, value -3 sets bLeft to false, and the anchor
                // goes to the rectangle's right edge.
                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                {
                  if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.natkp.m_bReversed == false && 0 <= dX ||
                      barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.natkp.m_bReversed && dX < 0 ||
                      barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.natkp.m_bReversed && 0 <= dX ||
                      barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.natkp.m_bReversed == false && dX < 0)
                  {
                    bLeft = true;
                  }else
                    bLeft = false;
                }else
                {
                  // With stacking, the sign is ignored and the label is marked for deferred
                  // drawing through bPartitionedLabel.
                  if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.natkp.m_bReversed == false ||
                      barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.natkp.m_bReversed)
                  {
                    bLeft = true;
                  }
                  else
                    bLeft = false;
                  bPartitionedLabel = true;
                }

                if (bLeft)
                {
                  // Example on the left edge: bar X 100, distance 4, outside, no Outer border
                  // gives 96 with Near alignment. Inside gives 104 with Far alignment.
                  iCenterX = MathRoutines.RoundToInt(rectangle.X);
                  if (barSeries.m_labelStyle.m_bOutside)
                  {
                    enumAlignX = Alignment.Near;
                    iCenterX -= barSeries.m_labelStyle.m_iDistance;
                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                      iCenterX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                  }
                  else
                  {
                    enumAlignX = Alignment.Far;
                    iCenterX += barSeries.m_labelStyle.m_iDistance;
                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                      iCenterX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                  }
                }
                else
                {
                  iCenterX = MathRoutines.RoundToInt(rectangle.X + rectangle.Width);
                  if (barSeries.m_labelStyle.m_bOutside)
                  {
                    enumAlignX = Alignment.Far;
                    iCenterX += barSeries.m_labelStyle.m_iDistance;
                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                      iCenterX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                  }
                  else
                  {
                    enumAlignX = Alignment.Near;
                    iCenterX -= barSeries.m_labelStyle.m_iDistance;
                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                      iCenterX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                  }
                }
              }

              // The label style's offset is added after all alignment, so it shifts every
              // alignment case alike.
              iCenterX += barSeries.m_labelStyle.m_offset.m_iX;
              iCenterY += barSeries.m_labelStyle.m_offset.m_iY;

              RectangleRD stencilClipRect = RectangleRD.Empty;
              if (specialVAlign)
              {
                stencilClipRect = m_rd.GetClipRect();
                m_rd.SetClipRect(RectangleRD.Empty);
              }
              else
              {
                m_rd.SetClipRect(paneR_inner);
              }

              var arrayDrawItem = new List<BatchTextDrawItem>();

              SharedFont font =barSeries.m_labelStyle.m_font;
              // The text size measured by lmtgt is cached on the value together with the font
              // size. The text is measured again when the cache is empty or the font size has
              // changed.
              if (barSeries.m_aValues[iValueIndex].uuoqx == RectangleRD.Empty ||
                  barSeries.m_aValues[iValueIndex].uuoqy != font.Size)
              {
                barSeries.m_aValues[iValueIndex].uuoqx = lmtgt(barSeries.m_aValues[iValueIndex].Text, font);
                barSeries.m_aValues[iValueIndex].uuoqy = font.Size;
              }

              RectangleRD rectText = barSeries.m_aValues[iValueIndex].uuoqx;

              var textDrawItem = new BatchTextDrawItem(barSeries, null, barSeries.m_aValues[iValueIndex].Text,
                new ElvaRo.RenderingDefinitions.PointFloat(iCenterX, iCenterY),
                font, barSeries.m_labelStyle.m_color,
                (ElvaRo.RenderingDefinitions.Alignment)enumAlignX, (ElvaRo.RenderingDefinitions.Alignment)enumAlignY,
                barSeries.m_labelStyle.m_dAngle, ref rectText);

              // ibimb gives the text centre for the draw item. centerRect is the measured size
              // centred there and is used for culling and as the label background.
              ElvaRo.RenderingDefinitions.PointFloat dCenter = ibimb(textDrawItem, lmtgt);
              RectangleRD centerRect = new RectangleRD(dCenter.X - rectText.Width / 2, dCenter.Y - rectText.Height / 2, rectText.Width, rectText.Height);

              // Horizontal limits for culling: lmtct and the left margin, or the segment
              // rectangle's edges when a segment is given.
              float right = lmtct;
              float left = m_viewXY.m_iMarginLeft;
              if (windowXYaxisesMinMax != null)
              {
                left = windowXYaxisesMinMax.oqoit.Left;
                right = windowXYaxisesMinMax.oqoit.Right;
              }

              bool breakOut = false;
              // A reversed X axis tests the label's right edge against the left limit, so a label
              // partly past it is kept. Otherwise any overhang culls it. Example: left limit 50
              // and label 45..80 is culled normally but kept when reversed.
              if (axis_x.m_bReversed)
              {
                breakOut = centerRect.Right < 0 || right < centerRect.Left ||
                                                            centerRect.Right < left || centerRect.Bottom < dLimitTop ||
                                                            dLimitBottom < centerRect.Top;
              }
              else
              {
                breakOut = centerRect.Right < 0 || right < centerRect.Left ||
                                                            centerRect.Left < left || centerRect.Bottom < dLimitTop ||
                                                            dLimitBottom < centerRect.Top;
              }

              if (!breakOut)
              {
                // Stacked labels are queued here, and their background and text are drawn in the
                // final loop. Other labels are drawn at once.
                if (bPartitionedLabel)
                {
                    listBarSeries.Add(barSeries);
                    listLabelRect.Add(centerRect);
                    listStencilClipRect.Add(stencilClipRect);
                    listNeedsAxisStencil.Add(specialVAlign);
                  }
                  else
                  {
                  #region Use clipping for axis if applicable
                  if (barSeries.m_bLimitYToStackSegment)
                  {
                    if (enumAxesLayout == YAxesLayout.Stacked ||
                        enumAxesLayout == YAxesLayout.Segmented)
                    {
                      // The background clip is the axis band intersected with the label rectangle
                      // itself.
                      var rect1 = new RectangleRD(paneR_inner.Left, dAxisTop, paneR_inner.Width, dAxisHeight);
                      rect1.Intersect(centerRect);

                      m_rd.SetClipRect(rect1);
                    }
                    else
                    {
                      m_rd.SetClipRect(paneR_inner);
                    }
                  }
                  else
                  {
                    m_rd.SetClipRect(paneR_inner);
                  }
                  #endregion

                  // Draws the background before the text so the text lies on top.
                  DrawRect(centerRect,
                    new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                    barSeries.m_labelStyle.m_fill,
                    !barSeries.m_labelStyle.m_bOutside,
                    m_viewXY.natrc,
                    barSeries.m_labelStyle.m_dAngle,
                    barSeries.m_labelStyle.m_border.m_style,
                    (float)barSeries.m_labelStyle.m_border.m_dWidth,
                    barSeries.m_labelStyle.m_border.m_color1,
                    barSeries.m_labelStyle.m_border.m_color2,
                    false, false);
                }

                // Shadow items are added before the text item, so the text follows its shadow in
                // the batch.
                if (barSeries.m_labelStyle.m_shadow != null)
                  arrayDrawItem.AddRange(barSeries.m_labelStyle.m_shadow.CreateShadowStackItems(textDrawItem));
                    
                arrayDrawItem.Add(textDrawItem);

                if (bPartitionedLabel)
                {
                  // The queued text keeps the same index as the entries added to the other four
                  // lists.
                  batchTextDrawItemList.Add(arrayDrawItem);
                }
                else
                {
                  #region Use clipping for axis if applicable
                  // The text is clipped to the axis band intersected with the pane, or to the pane
                  // alone.
                  if (barSeries.m_bLimitYToStackSegment)
                  {
                    if (enumAxesLayout == YAxesLayout.Stacked ||
                        enumAxesLayout == YAxesLayout.Segmented)
                    {
                      var rect2 = new RectangleRD(paneR_inner.Left, dAxisTop, paneR_inner.Width, dAxisHeight);
                      rect2.Intersect(paneR_inner);

                      m_rd.SetClipRect(rect2);
                    }
                    else
                    {
                      m_rd.SetClipRect(paneR_inner);
                    }
                  }
                  else
                  {
                    m_rd.SetClipRect(paneR_inner);
                  }
                  #endregion

                  m_rd.DrawRotatedStringBatch(arrayDrawItem, false);
                    }
              }

              // Puts back the clip rectangle that was emptied for labels anchored on the axis
              // band.
              if (specialVAlign)
              {
                m_rd.SetClipRect(stencilClipRect);
              }
            }
            #endregion
          }
          // Restores the clip rectangle saved at the start of this series' iteration.
          m_rd.SetClipRect(rectClipSaved);
        }
        // Deferred stacked labels are drawn after every series of this Y axis, so bars drawn later
        // cannot cover them. Each label's background is clipped to its own rectangle, or to that
        // rectangle intersected with the axis band.
        if (0 < listBarSeries.Count)
        {
          int count = listBarSeries.Count;
          for (int i = 0; i < count; i++)
          {
            BarSeries barSeries = listBarSeries[i];
            RectangleRD centerRect = listLabelRect[i];
            var arrayDrawItem = batchTextDrawItemList[i];
            bool specialVAlign = listNeedsAxisStencil[i];
            var stencilClipRect = listStencilClipRect[i];
            #region Use clipping for axis if applicable
            if (barSeries.m_bLimitYToStackSegment)
            {
              if (enumAxesLayout == YAxesLayout.Stacked ||
                  enumAxesLayout == YAxesLayout.Segmented)
              {
                var rect2 = new RectangleRD(paneR_inner.Left, dAxisTop, paneR_inner.Width, dAxisHeight);
                rect2.Intersect(centerRect);

                m_rd.SetClipRect(rect2);
              }
              else
              {
                m_rd.SetClipRect(centerRect);
              }
            }
            else
            {
              m_rd.SetClipRect(centerRect);
            }
            #endregion

            // Draws the background first, using the settings of the label's own series.
            DrawRect(centerRect,
                        new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                        barSeries.m_labelStyle.m_fill,
                        !barSeries.m_labelStyle.m_bOutside,
                        m_viewXY.natrc,
                        barSeries.m_labelStyle.m_dAngle,
                        barSeries.m_labelStyle.m_border.m_style,
                        (float)barSeries.m_labelStyle.m_border.m_dWidth,
                        barSeries.m_labelStyle.m_border.m_color1,
                        barSeries.m_labelStyle.m_border.m_color2,
                        false, false);

            #region Use clipping for axis if applicable
            // The text uses the wider pane or band clip, unlike the background, which is limited
            // to the label rectangle.
            if (barSeries.m_bLimitYToStackSegment)
            {
              if (enumAxesLayout == YAxesLayout.Stacked ||
                  enumAxesLayout == YAxesLayout.Segmented)
              {
                var rect2 = new RectangleRD(paneR_inner.Left, dAxisTop, paneR_inner.Width, dAxisHeight);
                rect2.Intersect(paneR_inner);

                m_rd.SetClipRect(rect2);
              }
              else
              {
                m_rd.SetClipRect(paneR_inner);
              }
            }
            else
            {
              m_rd.SetClipRect(paneR_inner);
            }
            #endregion

            m_rd.DrawRotatedStringBatch(arrayDrawItem, false);

            // Restores the clip rectangle saved for labels anchored on the axis band.
            if (specialVAlign)
            {
              m_rd.SetClipRect(stencilClipRect);
            }
          }
        }
      }
    }

    }
    #endregion
}
