/*
 * Lays out and renders the 3D bar and pie parts of the chart control. UpdateBarSeriesLayout3D
 * resets the bar totals on the 3D view and sums the widths and counts of visible bar series. It
 * then calls CreateBarGroups3D to gather values into groups and gives each value its stack base
 * and its position inside its group; the results live on the values and groups, which are linked
 * through m_status. The IsWireframe helpers classify a surface or waterfall series by its
 * wireframe setting. RenderViewPie3D sets up renderer state in a fixed order, then RenderPieSlices
 * draws sorted slices and their titles and RenderPieLegendBox draws the legend, all sharing the
 * renderer m_rd and the pie view m_viewPie3D.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using SharpDX;

#nullable enable
namespace ElvaRo.WPF.ChartingMVVM;

public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
{
  /// <summary>
  /// Recomputes the bar totals kept on m_view3D.m_barViewOptions and the per-value drawing fields
  /// for the current grouping mode. It works only by side effects: the group list it builds is
  /// local, but every grouped value keeps a reference to its group through m_status. An empty
  /// series list returns at once and leaves the previous totals untouched.
  /// </summary>
  private void UpdateBarSeriesLayout3D(List<BarSeries3D> barSeries)
  {
    if (barSeries.Count < 1)
      return;
    List<Series3D.BarGroupData3D>? list = null;
    // The five totals are zeroed before accumulating, so repeated calls never add onto the
    // previous layout's numbers; hidden series contribute nothing to them.
    this.m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;
    this.m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
    this.m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0.0;
    this.m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0.0;
    this.m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0.0;
    foreach (BarSeries3D barSeries3D in barSeries)
    {
      if (barSeries3D.m_bVisible)
      {
        barSeries3D?.SetSubNodeOwners(this.m_view3D);
        ++this.m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount;
        // A series' width is its bars plus the spacing between neighbours, one gap fewer than
        // bars: 3 points of width 10 with spacing 2 give 30 + 4 = 34, added to the running total.
        this.m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth += barSeries3D.m_dBarWidth * barSeries3D.m_iActualPointCount + (barSeries3D.m_iActualPointCount - 1.0) * this.m_view3D.m_barViewOptions.m_dBarSpacing;
        this.m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += barSeries3D.m_iActualPointCount;
        // Keeps the largest point count among visible series, e.g. series with 3, 7 and 5 points
        // leave 7.
        if (this.m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < barSeries3D.m_iActualPointCount)
          this.m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = barSeries3D.m_iActualPointCount;
      }
    }
    // Grouping modes not listed here leave list null and the values untouched; only the totals
    // above are updated for them.
    switch (this.m_view3D.m_barViewOptions.m_enumViewGrouping)
    {
      case BarViewGrouping3D.StackedIndexed:
      case BarViewGrouping3D.StackedByXValue:
        // Stacked modes put all values of a group in one column: each value starts where the
        // previous one's Y ended, and its group index is forced to 0. Y values 2, 3 and 4 get
        // start heights 0, 2 and 5.
        list = this.CreateBarGroups3D(barSeries);
        for (int index1 = 0; index1 < list.Count; ++index1)
        {
          double num = 0.0;
          for (int index2 = 0; index2 < list[index1].m_listSeriesValues.Count; ++index2)
          {
            BarSeriesValue3D barSeriesValue3D = list[index1].m_listSeriesValues[index2];
            barSeriesValue3D.m_dDrawStartY = num;
            barSeriesValue3D.m_dDrawGroupIndex = 0.0;
            num += barSeriesValue3D.Y;
          }
        }
        break;
      case BarViewGrouping3D.GroupedIndexedFitWidth:
      case BarViewGrouping3D.GroupedIndexed:
      case BarViewGrouping3D.GroupedByXValue:
        // Grouped modes place values side by side from the baseline, so each start Y is 0 and each
        // group index is the value's position in the group; a group of n values adds n - 1 gaps to
        // the total gap count, e.g. 4 values add 3.
        list = this.CreateBarGroups3D(barSeries);
        for (int index1 = 0; index1 < list.Count; ++index1)
        {
          double num = 0.0;
          this.m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += (double) (list[index1].m_listSeriesValues.Count - 1);
          for (int index3 = list[index1].m_listSeriesValues.Count - 1; index3 >= 0; --index3)
          {
            num += list[index1].m_dX;
            list[index1].m_listSeriesValues[index3].m_dDrawGroupIndex = index3;
            list[index1].m_listSeriesValues[index3].m_dDrawStartY = 0.0;
          }
          list[index1].m_dX = num / list[index1].m_listSeriesValues.Count;
        }
        break;
      case BarViewGrouping3D.StackedStretchedToSum:
        // Stacks exactly like the stacked modes above but does not reset m_dDrawGroupIndex, so
        // each value keeps whatever index it already had.
        list = this.CreateBarGroups3D(barSeries);
        for (int index1 = 0; index1 < list.Count; ++index1)
        {
          double num = 0.0;
          for (int index2 = 0; index2 < list[index1].m_listSeriesValues.Count; ++index2)
          {
            BarSeriesValue3D barSeriesValue3D = list[index1].m_listSeriesValues[index2];
            barSeriesValue3D.m_dDrawStartY = num;
            num += barSeriesValue3D.Y;
          }
        }
        break;
      case BarViewGrouping3D.Manhattan:
        // Manhattan builds no groups; visible series get andci values 0, 1, 2 in list order, and
        // hidden series are skipped and keep their old value. With visibility false, true, false,
        // true the second and fourth series get 0 and 1.
        int num1 = 0;
        for (int index = 0; index < barSeries.Count; ++index)
        {
          if (barSeries[index].m_bVisible)
            barSeries[index].andci = num1++;
        }
        break;
    }
  }

  /// <summary>
  /// Builds bar groups from the visible series and links each value to its group through m_status.
  /// Indexed modes group by array position, by-X-value modes group by equal X, and any other mode
  /// returns an empty list.
  /// </summary>
  internal List<Series3D.BarGroupData3D> CreateBarGroups3D(
    List<BarSeries3D> barSeries)
  {
    List<Series3D.BarGroupData3D> list = new List<Series3D.BarGroupData3D>();
    // length is the longest value array among visible series with a non-null array; it bounds the
    // index scan below, while m_iActualPointCount decides which slots actually take part.
    int length = 0;
    foreach (BarSeries3D barSeries3D in barSeries)
    {
      if (barSeries3D.m_bVisible && barSeries3D.m_aValues != null)
        length = length < barSeries3D.m_aValues.Length ? barSeries3D.m_aValues.Length : length;
    }
    int index1 = 0;
    double d = 0.0;
    switch (this.m_view3D.m_barViewOptions.m_enumViewGrouping)
    {
      case BarViewGrouping3D.StackedIndexed:
      case BarViewGrouping3D.StackedStretchedToSum:
      case BarViewGrouping3D.GroupedIndexedFitWidth:
      case BarViewGrouping3D.GroupedIndexed:
        // num counts the groups kept so far, so group X positions run 0, 1, 2 without holes even
        // when some index has no visible values.
        int num = 0;
        for (; index1 < length; ++index1)
        {
          Series3D.BarGroupData3D group = new Series3D.BarGroupData3D();
          for (int index2 = 0; index2 < barSeries.Count; ++index2)
          {
            if (barSeries[index2].m_bVisible && index1 < barSeries[index2].m_iActualPointCount)
            {
              group.m_dX = num;
              // d is the running sum of bar widths already placed in this group, so each value
              // records its offset inside the group: widths 1, 2 and 3 give offsets 0, 1 and 3 and
              // a bar width sum of 6.
              barSeries[index2].m_aValues[index1].m_dDrawCumulativeGroupWidth = d;
              group.m_dYAbsValuesSum += Math.Abs(barSeries[index2].m_aValues[index1].Y);
              group.m_listSeriesValues.Add(barSeries[index2].m_aValues[index1]);
              group.m_dBarWidthSum += barSeries[index2].m_dBarWidth;
              barSeries[index2].m_aValues[index1].m_status = group;
              d += barSeries[index2].m_dBarWidth;
            }
          }
          // A group with no values is dropped and does not advance num; d is reset only after a
          // kept group, since an empty one never added to it.
          if (0 < group.m_listSeriesValues.Count)
          {
            list.Add(group);
            ++num;
            d = 0.0;
          }
        }
        break;
      case BarViewGrouping3D.StackedByXValue:
      case BarViewGrouping3D.GroupedByXValue:
        int index3;
        // Walks visible series in list order and their points up to m_iActualPointCount, so groups
        // appear in the order their X value first occurs.
        for (int index2 = 0; index2 < barSeries.Count; ++index2)
        {
          if (barSeries[index2].m_bVisible)
          {
            for (index1 = 0; index1 < barSeries[index2].m_iActualPointCount; ++index1)
            {
              bool flag = false;
              foreach (Series3D.BarGroupData3D group in list)
              {
                // X values are matched with exact double equality, so 1.0 and 1.0000001 form two
                // groups. A match appends the value, sets its group index to its position in the
                // group, records its owning series and adds its |Y| and bar width to the group
                // totals.
                if (group.m_dX == barSeries[index2].m_aValues[index1].X)
                {
                  flag = true;
                  group.m_dYAbsValuesSum += Math.Abs(barSeries[index2].m_aValues[index1].Y);
                  barSeries[index2].m_aValues[index1].m_dDrawGroupIndex = group.m_listSeriesValues.Count;
                  barSeries[index2].m_aValues[index1].m_series = barSeries[index2];
                  group.m_listSeriesValues.Add(barSeries[index2].m_aValues[index1]);
                  group.m_dBarWidthSum += barSeries[index2].m_dBarWidth;
                  barSeries[index2].m_aValues[index1].m_status = group;
                  break;
                }
              }
              // No group has this X yet, so a new one starts with this value at group index 0.
              if (!flag)
              {
                Series3D.BarGroupData3D group = new Series3D.BarGroupData3D();
                barSeries[index2].m_aValues[index1].m_dDrawGroupIndex = 0.0;
                barSeries[index2].m_aValues[index1].m_series = barSeries[index2];
                group.m_dX = barSeries[index2].m_aValues[index1].X;
                group.m_dYAbsValuesSum = Math.Abs(barSeries[index2].m_aValues[index1].Y);
                group.m_listSeriesValues.Add(barSeries[index2].m_aValues[index1]);
                group.m_dBarWidthSum = barSeries[index2].m_dBarWidth;
                barSeries[index2].m_aValues[index1].m_status = group;
                list.Add(group);
              }
            }
          }
        }
        // Cumulative widths can be set only once every member of a group is known, so a second
        // pass walks the finished groups using each value's own series bar width: widths 2 and 5
        // give offsets 0 and 2.
        int count = list.Count;
        for (index3 = 0; index3 < count; ++index3)
        {
          Series3D.BarGroupData3D group = list[index3];
          d = 0.0;
          for (int index2 = 0; index2 < group.m_listSeriesValues.Count; ++index2)
          {
            group.m_listSeriesValues[index2].m_dDrawCumulativeGroupWidth = d;
            d += group.m_listSeriesValues[index2].m_series.m_dBarWidth;
          }
        }
        break;
    }
    return list;
  }

  /// <summary>
  /// True when a grid or mesh surface uses plain Wireframe or Dots, or a waterfall uses plain
  /// Wireframe; every other series type or setting gives false.
  /// </summary>
  private bool IsWireframeSingleColor(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase series)
  {
    if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.Wireframe || surfaceWireframeType3D == SurfaceWireframeType3D.Dots)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.Wireframe || surfaceWireframeType3D == SurfaceWireframeType3D.Dots)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D && (series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe)
      return true;
    return false;
  }

  /// <summary>
  /// Same check as IsWireframeSingleColor, for the source-point-colored wireframe and dot variants.
  /// </summary>
  private bool IsWireframeSourcePointColored(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase series)
  {
    if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframeSourcePointColored || surfaceWireframeType3D == SurfaceWireframeType3D.DotsSourcePointColored)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframeSourcePointColored || surfaceWireframeType3D == SurfaceWireframeType3D.DotsSourcePointColored)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D && (series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
      return true;
    return false;
  }

  /// <summary>
  /// Same check, for the variants paletted by Y.
  /// </summary>
  private bool IsWireframePalettedByY(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase series)
  {
    if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframePalettedByY || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByY)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframePalettedByY || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByY)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D && (series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
      return true;
    return false;
  }

  /// <summary>
  /// Same check, for the variants paletted by value.
  /// </summary>
  private bool IsWireframePalettedByValue(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase series)
  {
    if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframePalettedByValue || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByValue)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.WireframePalettedByValue || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByValue)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D && (series as ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
      return true;
    return false;
  }

  /// <summary>
  /// True for any of the four dot variants on a grid or mesh surface; waterfall series have no
  /// branch here and always give false.
  /// </summary>
  private bool IsWireframeDots(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase series)
  {
    if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.Dots || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByY || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByValue || surfaceWireframeType3D == SurfaceWireframeType3D.DotsSourcePointColored)
        return true;
    }
    else if (series is ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D)
    {
      SurfaceWireframeType3D surfaceWireframeType3D = (series as ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3D).m_wireframeType;
      if (surfaceWireframeType3D == SurfaceWireframeType3D.Dots || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByY || surfaceWireframeType3D == SurfaceWireframeType3D.DotsPalettedByValue || surfaceWireframeType3D == SurfaceWireframeType3D.DotsSourcePointColored)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Turns specular highlights and lighting on or off together, and passes the opposite flag to
  /// amxrs.
  /// </summary>
  private void SetExportRenderStates(bool enabled)
  {
    this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, enabled);
    this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, enabled);
    this.amxrs(!enabled);
  }

  /// <summary>
  /// Draws the whole 3D pie view in one pass. A missing renderer or pie view is reported as a
  /// recoverable null-reference message and nothing is drawn. Otherwise the background is drawn in
  /// 2D, then margins, viewport and camera are set for the slices, and drawing returns to 2D for
  /// the margin edge, annotations and legend, ending with the margin change event.
  /// </summary>
  internal void RenderViewPie3D()
  {
    if (this.m_rd == null || this.m_viewPie3D == null)
    {
      this.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, this.m_rd, global::tastd.anfys(83494), null, false, null);
    }
    else
    {
      this.m_rd.InitializeXYDraw();
      if (this.m_viewPie3D.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
        this.m_viewPie3D.PendingFreeLegendBoxIconData();
      ElvaRo.RenderingDefinitions.RectangleRD rectangleRd1 = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
      this.m_rd.SetClipRect(rectangleRd1);
      // The background fill is drawn with depth buffering off, and the Z-buffer is switched back
      // on right after so the slices drawn later use depth testing.
      this.m_rd.SetRenderState<ZBufferType>(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
      this.DrawBackgroundFill();
      this.m_rd.SetRenderState<ZBufferType>(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
      // viewportClipRect is computed before the margins and viewport change and is kept for the
      // legend box drawn at the end.
      global::tasql viewportClipRect = this.m_viewPie3D.anazk(this.amxbu, this.amxcp);
      this.m_rd.SetMargins(this.m_viewPie3D.m_iMarginLeft, this.m_viewPie3D.m_iMarginTop, this.m_viewPie3D.m_iMarginRight, this.m_viewPie3D.m_iMarginBottom);
      this.m_viewPie3D?.SetSubNodeOwners(this);
      ElvaRo.RenderingDefinitions.RectangleRD rectangleRd2 = this.m_viewPie3D.m_rectfMarginArea;
      // The rectangle returned when switching to the pie viewport is handed to DrawAnnotations3D after the
      // slices are drawn.
      rectangleRd1 = this.m_rd.SetViewPort(rectangleRd2);
      // Clipping is set to the margin area, the same rectangle the viewport was just set to.
      this.m_rd.SetClipRect(rectangleRd2);
      // The camera projection is recomputed before its view-projection matrix is read, so the
      // matrix matches the current camera.
      this.m_viewPie3D.CalcCameraProjectionScaling();
      this.m_rd.PrepareFor3D(false);
      this.m_rd.SetViewAndProjectionMatrix(this.m_viewPie3D.m_camera.matViewProjection);
      this.m_rd.EnableAntiAlias(true);
      this.RenderPieSlices();
      // After the slices, drawing returns to XY mode for the margin edge, annotations and legend
      // box.
      this.m_rd.InitializeXYDraw();
      this.m_viewPie3D.DrawMarginEdge();
      this.DrawAnnotations3D(rectangleRd1);
      this.m_rd.InitializeXYDraw();
      this.RenderPieLegendBox(viewportClipRect);
      this.m_viewPie3D.FireMarginChangeEvent();
    }
  }

  /// <summary>
  /// Draws the pie slices and then their titles. Slices are sorted with ComparePieSliceDepth and
  /// drawn from the end of the sorted list back to the start; titles are drawn afterwards in screen
  /// space.
  /// </summary>
  private void RenderPieSlices()
  {
    this.m_rd.SetTransform(TransformState.View, this.m_viewPie3D.m_camera.matView);
    this.m_rd.SetTransform(TransformState.Projection, this.m_viewPie3D.m_camera.matProjection);
    // flag records whether the renderer reports DirectX 11; only then is XY drawing reinitialized
    // before the titles.
    bool flag = this.m_rd.GetDirectX() == 11;
    // When FetchPieItemAmount returns true, the pie view's draw data is freed before the pie sum
    // is updated.
    if (this.m_viewPie3D.FetchPieItemAmount())
      this.m_viewPie3D.FreeDrawData();
    this.m_viewPie3D._UpdatePieSum();
    int sliceCount = this.m_viewPie3D.m_iPrevPieItemCount;
    // No slices or a non-positive sum ends the method here, before lighting, the state reset or
    // titles; the sum is used as a divisor below.
    if (sliceCount < 1 || this.m_viewPie3D.m_dPieSum <= 0.0)
      return;
    List<PieSliceDrawData> slices = new List<PieSliceDrawData>(sliceCount);
    double m_dWidth = this.m_viewPie3D.m_dimensions.m_dWidth;
    double m_dHeight = this.m_viewPie3D.m_dimensions.m_dHeight;
    double m_dDepth = this.m_viewPie3D.m_dimensions.m_dDepth;
    double d = 0.0;
    // The start angle is converted from degrees to radians; NaN becomes 0 so the angles derived
    // from it stay numbers.
    double angle1 = MathRoutines.DegreesAsRadians(this.m_viewPie3D.m_dStartAngle);
    if (double.IsNaN(angle1))
      angle1 = 0.0;
    double num = angle1;
    for (int index = 0; index < sliceCount; ++index)
    {
      ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice listPieItem = this.m_viewPie3D.m_listPieItems[index];
      if (listPieItem != null)
        listPieItem.SetSubNodeOwners(this.m_viewPie3D);
      if (!double.IsNaN(listPieItem.m_dValue))
      {
        d += Math.Abs(listPieItem.m_dValue);
        // Each slice ends at the cumulative share of absolute values. With values 1, 1, 2,
        // m_dPieSum 4 and start angle 0, slices end at π/2, π and 2π, each starting where the
        // previous ended (num). A NaN value is skipped entirely and gets no angle or geometry.
        double angle2 = 2.0 * Math.PI * d / this.m_viewPie3D.m_dPieSum + angle1;
        if (double.IsNaN(angle2))
          angle2 = num;
        // The mesh is rebuilt only when flagged, but the distance to the camera is refreshed on
        // every call because the sort below depends on it.
        if (listPieItem.m_mustUpdateMesh)
          listPieItem.UpdateAngles(num, angle2, m_dWidth, m_dHeight, m_dDepth);
        listPieItem.m_vp.CalculateDistanceToCamera(this.m_viewPie3D.m_camera.relativeViewPos);
        slices.Add(listPieItem.m_vp);
        num = angle2;
      }
    }
    slices.Sort(new Comparison<PieSliceDrawData>(this.ComparePieSliceDepth));
    ElvaRo.WPF.BindableCharting.RDLight3DList list = amxrn(this.m_viewPie3D);
    this.m_rd.SetLighting(list, this.m_viewPie3D.m_camera.relativeViewPos);
    this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
    int cl = slices.Count;
    // Drawing from the last sorted element back to the first makes the slices that compare lowest,
    // with fewer positive dot products or nearer the camera, come last.
    for (int index = cl - 1; 0 <= index; --index)
    {
      PieSliceDrawData sliceGeometry = slices[index];
      ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice slice = sliceGeometry.Slice;
      SharpDX.Matrix matrix;
      // An exploded slice is drawn shifted by m_vAfterExplode; all others use the identity world
      // matrix.
      if (slice.m_bExplode)
        matrix = SharpDX.Matrix.Translation(slice.m_vAfterExplode);
      else
        matrix = this.m_mtxIdentity;
      this.m_rd.SetTransform(TransformState.World, matrix);
      ElvaRo.RenderingEngine.RenderingEngineBase.Material material = this.m_viewPie3D.m_material.m_materialData;
      // The emissive color is saved here and put back after the draw call so a highlight blend
      // does not carry over to the next slice.
      ElvaRo.RenderingDefinitions.ColorRD originalColor = material.m_emissiveColor;
      if (slice.IsHighlighted())
      {
        // m_bLastTranslation is true only when m_mouseHighlight differs from its default value.
        slice.m_bLastTranslation = slice.m_mouseHighlight != default;
        ElvaRo.RenderingDefinitions.ColorRD colorRd = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
        if (slice.m_bBlinkOnMouseOver)
        {
          ++this.m_iActiveEffectCount;
          colorRd = this.m_colorBlinkGradient;
        }
        // A highlighted slice is blended 50 toward the highlight color, or toward the blink color
        // when blinking is on. m_iActiveEffectCount advances once for each blinking slice drawn.
        material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(colorRd, 50.0);
      }
      else
        slice.m_bLastTranslation = false;
      this.m_rd.SetMaterial(material);
      this.m_rd.DrawWith3DDrawData(sliceGeometry.Geometry);
      material.m_emissiveColor = originalColor;
    }
    // After the slices, the world transform, specular state, ambient color, material and lights
    // are reset so later drawing is not lit or offset.
    this.m_rd.SetTransform(TransformState.World, this.m_mtxIdentity);
    this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
    this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
    this.m_rd.SetMaterial(this.m_viewPie3D.m_materialDefault);
    this.m_rd.DisableLights();
    if (flag)
      this.m_rd.InitializeXYDraw();
    // Titles are projected against the full client area, so the viewport is widened from the
    // margin area and the projection recomputed before converting to screen coordinates.
    this.m_rd.SetViewPort(new ElvaRo.RenderingDefinitions.RectangleRD(0.0f, 0.0f, (float) this.m_iClientSizeW, (float) this.m_iClientSizeH));
    this.m_viewPie3D.CalcCameraProjectionScaling();
    this.m_rd.SetViewAndProjectionMatrix(this.m_viewPie3D.m_camera.matViewProjection);
    for (int index = 0; index < sliceCount; ++index)
    {
      ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice listPieItem = this.m_viewPie3D.m_listPieItems[index];
      if (listPieItem.m_title.m_bVisible)
      {
        Vector3 titlePosition = Vector3.Zero;
        // Center places the title at the slice midpoint and Outside at m_vTitle; any other
        // alignment leaves it at the world origin before offsets are added.
        switch (listPieItem.m_titleAlign)
        {
          case AlignmentPie3DTitle.Center:
            titlePosition = listPieItem.m_vMidpoint;
            break;
          case AlignmentPie3DTitle.Outside:
            titlePosition = listPieItem.m_vTitle;
            break;
        }
        titlePosition.X += (float) listPieItem.m_title.m_worldOffset.m_dX;
        // Y also gets half the pie height on top of the title's world offset, e.g. +5 for a height
        // of 10.
        titlePosition.Y += (float) (listPieItem.m_title.m_worldOffset.m_dY + this.m_viewPie3D.m_dimensions.m_dHeight / 2.0);
        titlePosition.Z += (float) listPieItem.m_title.m_worldOffset.m_dZ;
        this.m_viewPie3D.CalcCameraProjectionScaling();
        // The offset world position becomes the screen point passed to DrawTitleBox3D.
        Vector2 vector2_1 = this.m_activeView3D.Convert3DWorldCoordToScreenCoordVector(titlePosition, false);
        ElvaRo.WPF.ChartingMVVM.PointFloat pointFloat = new ElvaRo.WPF.ChartingMVVM.PointFloat(vector2_1.X, vector2_1.Y);
        string strTitleText = listPieItem.m_title.m_strTitleText;
        // The title text is swapped for the formatted value or percent only while DrawTitleBox3D draws it,
        // then put back, so the title's own text is kept between frames.
        listPieItem.m_title.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        // Values style shows the slice value formatted with m_strTitlesNumberFormat; styles other
        // than Values and Percents keep the title text as set.
        if (this.m_viewPie3D.m_titlesStyle == PieTitleStyle.Values)
          listPieItem.m_title.m_strTitleText = listPieItem.m_dValue.ToString(this.m_viewPie3D.m_strTitlesNumberFormat);
        else if (this.m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents)
        {
          // The percent is the raw value over the pie sum: a value of 1 with a sum of 4 gives 25,
          // which is formatted and followed by a fixed suffix.
          double percent = listPieItem.m_dValue / this.m_viewPie3D.m_dPieSum * 100.0;
          listPieItem.m_title.m_strTitleText = percent.ToString(this.m_viewPie3D.m_strTitlesNumberFormat) + global::tastd.anfys(83572);
        }
        this.DrawTitleBox3D(pointFloat, listPieItem.m_title);
        listPieItem.m_title.m_strTitleText = strTitleText;
      }
    }
    // The camera matrices are recomputed and set again so the renderer leaves this method with the
    // pie's view-projection in place.
    this.m_viewPie3D.CalcCameraProjectionScaling();
    this.m_rd.SetViewAndProjectionMatrix(this.m_viewPie3D.m_camera.matViewProjection);
  }

  /// <summary>
  /// Orders slices for drawing. Each slice scores 0 to 2, one point for each of its secondary and
  /// tertiary points whose dot product with the camera's relative view position is positive. Lower
  /// scores sort first, so scores 1 and 2 give -1 whatever the distances; equal scores sort by
  /// ascending DistanceToCamera, and equal distances compare as 0.
  /// </summary>
  private int ComparePieSliceDepth(
    PieSliceDrawData first,
    PieSliceDrawData second)
  {
    float num1 = Vector3.Dot(first.SecondaryPoint, this.m_viewPie3D.m_camera.relativeViewPos);
    float num2 = Vector3.Dot(second.SecondaryPoint, this.m_viewPie3D.m_camera.relativeViewPos);
    float num3 = Vector3.Dot(first.TertiaryPoint, this.m_viewPie3D.m_camera.relativeViewPos);
    float num4 = Vector3.Dot(second.TertiaryPoint, this.m_viewPie3D.m_camera.relativeViewPos);
    int num5 = 0.0f < (double) num1 ? 1 : 0;
    int num6 = 0.0f < (double) num3 ? num5 + 1 : num5;
    int num7 = 0.0f < (double) num2 ? 1 : 0;
    int num8 = 0.0f < (double) num4 ? num7 + 1 : num7;
    if (num6 < num8)
      return -1;
    if (num8 < num6)
      return 1;
    if ((double) first.DistanceToCamera < (double) second.DistanceToCamera)
      return -1;
    return (double) second.DistanceToCamera < (double) first.DistanceToCamera ? 1 : 0;
  }

  /// <summary>
  /// Draws the pie legend box using the layout computed by anazk. It does nothing when the renderer
  /// or legend box is missing or the box is hidden; anti-aliasing is off while it draws, and at the
  /// end the clip rectangle is cleared and anti-aliasing turned back on.
  /// </summary>
  private void RenderPieLegendBox(global::tasql layout)
  {
    if (this.m_rd == null || this.m_viewPie3D.m_legendBox3DPie == null || !this.m_viewPie3D.m_legendBox3DPie.m_bVisible)
      return;
    this.m_rd.EnableAntiAlias(false);
    ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox = this.m_viewPie3D.m_legendBox3DPie;
    legendBox?.SetSubNodeOwners(this.m_viewPie3D);
    this.MakeLegendBox(legendBox, layout.amvmf, layout.amzlc, layout.amzld, layout.amzle, layout.amzlf, false);
    int num1 = this.m_viewPie3D.m_listPieItems != null ? this.m_viewPie3D.m_listPieItems.Count : 0;
    for (int index1 = 0; index1 < num1; ++index1)
    {
      int index2 = 0;
      List<TextWithDimensions> legendItems = new List<TextWithDimensions>();
      List<ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice> pieSliceList = new List<ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice>();
      int num2 = 0;
      if (this.m_viewPie3D.m_listPieItems != null)
      {
        IList<ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice> listPieItems = (IList<ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice>) this.m_viewPie3D.m_listPieItems;
        // Only slices with m_bShowInLegendBox enter the legend; legendItems and pieSliceList stay
        // parallel, so index2 picks the same slice's text and color.
        foreach (ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice pieSlice in (IEnumerable<ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice>) listPieItems ?? Array.Empty<ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.PieSlice>())
        {
          ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase title = pieSlice.m_title;
          if (pieSlice.m_bShowInLegendBox)
          {
            legendItems.Add(new TextWithDimensions(title.m_strTitleText, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
            pieSliceList.Add(pieSlice);
          }
        }
      }
      List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleTexts = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
      PointInt A = new PointInt();
      // Horizontal layouts walk index3 up to amzlg in the outer loop and index4 up to amzli
      // inside; vertical layouts swap the loops and the argument order to amxle. Both stop placing
      // items once every legend item is used, and other layouts place none.
      if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
      {
        // Scroll offsets are the scrollbar values truncated to int, or 0 when a scrollbar is
        // absent.
        int scrollX = legendBox.m_horizontalScrollBar != null ? (int) legendBox.m_horizontalScrollBar.Value : 0;
        int scrollY = legendBox.m_verticalScrollBar != null ? (int) legendBox.m_verticalScrollBar.Value : 0;
        for (int index3 = 0; index3 < layout.amzlg; ++index3)
        {
          for (int index4 = 0; index4 < layout.amzli && num2 < legendItems.Count; ++index4)
          {
            // Each item uses the legend box's shared title color unless m_bUseSeriesTitlesColors
            // selects the slice title's own color.
            ElvaRo.RenderingDefinitions.ColorRD copyFrom = legendBox.m_colorSeriesTitle;
            if (legendBox.m_bUseSeriesTitlesColors)
              copyFrom = pieSliceList[index2].m_title.m_color;
            int itemX;
            int itemY;
            int iconX;
            int iconY;
            int textX;
            int textY;
            int endX;
            int endY;
            amxld(legendBox, layout.amvmf, layout.amzlc, layout.amzlf, scrollX, scrollY, index3, index4, layout.amzlh, layout.amzlj, layout.amzlk, false, false, out itemX, out itemY, out iconX, out iconY, out textX, out textY, out endX, out endY, ref A);
            // drawPieLegItem adds the item's text to titleTexts, so all texts go out in one batch
            // after the loops.
            this.drawPieLegItem(pieSliceList[index2], textX, textY, layout.amzmd, layout.amzme, iconX, iconY, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_fontSeriesTitle, itemX, itemY, copyFrom, ref titleTexts);
            ++index2;
            ++num2;
          }
        }
        // The batched texts are clipped to the legend content area and the previous clip is
        // restored afterwards; a zero-width or zero-height area draws no text.
        ElvaRo.RenderingDefinitions.RectangleRD rect = GetLegendBoxContentRect(legendBox, false);
        if ((double) rect.Height > 0.0 && (double) rect.Width > 0.0)
        {
          ElvaRo.RenderingDefinitions.RectangleRD min = this.m_rd.GetClipRect();
          this.m_rd.SetClipRect(rect);
          this.m_rd.DrawRotatedStringBatch(titleTexts, false);
          this.m_rd.SetClipRect(min);
        }
      }
      else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
      {
        int scrollX = legendBox.m_horizontalScrollBar != null ? (int) legendBox.m_horizontalScrollBar.Value : 0;
        int scrollY = legendBox.m_verticalScrollBar != null ? (int) legendBox.m_verticalScrollBar.Value : 0;
        for (int index3 = 0; index3 < layout.amzli; ++index3)
        {
          for (int index4 = 0; index4 < layout.amzlg && num2 < legendItems.Count; ++index4)
          {
            ElvaRo.RenderingDefinitions.ColorRD copyFrom = legendBox.m_colorSeriesTitle;
            if (legendBox.m_bUseSeriesTitlesColors)
              copyFrom = pieSliceList[index2].m_title.m_color;
            int itemX;
            int itemY;
            int iconX;
            int iconY;
            int textX;
            int textY;
            int endX;
            int endY;
            amxle(legendBox, layout.amvmf, layout.amzlc, layout.amzlf, scrollX, scrollY, index4, index3, layout.amzlh, layout.amzlj, layout.amzlk, false, false, out itemX, out itemY, out iconX, out iconY, out textX, out textY, out endX, out endY, ref A);
            this.drawPieLegItem(pieSliceList[index2], textX, textY, layout.amzmd, layout.amzme, iconX, iconY, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_fontSeriesTitle, itemX, itemY, copyFrom, ref titleTexts);
            ++index2;
            ++num2;
          }
        }
        // Same batched, clipped text drawing as for the horizontal layouts.
        ElvaRo.RenderingDefinitions.RectangleRD rect = GetLegendBoxContentRect(legendBox, false);
        if ((double) rect.Height > 0.0 && (double) rect.Width > 0.0)
        {
          ElvaRo.RenderingDefinitions.RectangleRD min = this.m_rd.GetClipRect();
          this.m_rd.SetClipRect(rect);
          this.m_rd.DrawRotatedStringBatch(titleTexts, false);
          this.m_rd.SetClipRect(min);
        }
      }
    }
    this.m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
    this.m_rd.EnableAntiAlias(true);
  }
}
