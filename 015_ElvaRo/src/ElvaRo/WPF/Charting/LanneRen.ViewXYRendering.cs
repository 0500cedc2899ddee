/*
 * Prepares and draws the XY view of the chart for a frame. UpdateViewXYState scans axes, series,
 * annotations, cursors and markers, counts the visible ones and folds every detected change into a
 * layout flag. It also releases draw resources when list sizes change. LayoutViewXYAxes resets the
 * margins, measures the X and Y axes, assigns Y axes to graph segments and positions the X axes.
 * The render methods draw image layers, then the series and annotations of each X axis, one
 * visible range segment at a time, clipped to graph segments. UpdateViewXYState fills rbjfn, rbjfj
 * and rbjfp, which LayoutViewXYAxes, UpdateMargins and RefreshYAxes read, so it has to run first.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting;

public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
{
    private void UpdateViewXYState(ref bool hasLogarithmicAxis, ref bool layoutChanged, int previousXAxisCount, int previousYAxisCount, out YAxesLayout yAxesLayout, out AxisLayout axisLayout, out bool autoAdjustMargins, out bool autoAdjustMarginsState)
    {
        // rbjfj counts the visible X axes and is rebuilt from zero on every call, so the
        // comparison with previousXAxisCount reflects the current frame only.
        this.rbjfj = 0;
        // The flag is only ever ORed upward here, so a true passed in by the caller survives the
        // whole method.
        layoutChanged = (layoutChanged | this.m_viewXY.rbluc);
        axisLayout = this.m_viewXY.m_axisLayout;
        // Layered is the fallback Y axes layout when the view has no axis layout object.
        yAxesLayout = YAxesLayout.Layered;
        if (axisLayout != null)
        {
            yAxesLayout = axisLayout.m_YAxesLayout;
        }
        if (this.m_viewXY.m_listXAxes != null)
        {
            foreach (AxisX axisX in this.m_viewXY.m_listXAxes)
            {
                if (axisX != null)
                {
                    axisX.SetNewParent(this.m_viewXY);
                }
                if (axisX.m_bVisible)
                {
                    // A single visible logarithmic axis, X or Y, is enough to force the aspect
                    // ratio off further down.
                    hasLogarithmicAxis = (hasLogarithmicAxis || axisX.m_scaleType == ScaleType.Logarithmic);
                    this.rbjfj++;
                }
                if (axisX.m_listScaleBreaks != null)
                {
                    // The old scale breaks are disposed before the list is replaced, so every
                    // frame works from a freshly merged list.
                    axisX.m_listScaleBreaks.DisposeAllAndClear<ScaleBreak>();
                }
                // The merge covers the full double range, so all breaks of the axis are included
                // whatever its current minimum and maximum are.
                axisX.m_listScaleBreaks = axisX.MergeScaleBreaks(double.MinValue, double.MaxValue, out var _, out var _, true);
                if (axisX.m_listLabelWidths != null)
                {
                    // Label widths are cleared so that the following measuring pass fills them
                    // again for this frame.
                    axisX.m_listLabelWidths.Clear();
                }
                layoutChanged = (layoutChanged | axisX.rbqci());
            }
            // A change in the number of visible X axes since the previous frame sets rblud on the
            // view.
            if (this.rbjfj != previousXAxisCount)
            {
                this.m_viewXY.rblud = true;
            }
        }
        // rbjfp and rbjfn are rebuilt together, so rbjfp always equals rbjfn.Count after the loop;
        // RefreshYAxes depends on that when it indexes rbjfn.
        this.rbjfp = 0;
        this.rbjfn.Clear();
        if (this.m_viewXY.m_listYAxes != null)
        {
            foreach (AxisY yAxis in this.m_viewXY.m_listYAxes)
            {
                if (yAxis != null)
                {
                    yAxis.SetNewParent(this.m_viewXY);
                    if (axisLayout != null)
                    {
                        _ = axisLayout.m_YAxisAutoPlacement;
                        _ = axisLayout.m_bYAxisTitleAutoplacement;
                    }
                    if (yAxis.m_bVisible)
                    {
                        // Only visible Y axes enter rbjfn, so positioning settings are stored and
                        // restored for visible axes alone.
                        this.rbjfn.Add(yAxis);
                        hasLogarithmicAxis = (hasLogarithmicAxis || yAxis.m_scaleType == ScaleType.Logarithmic);
                        this.rbjfp++;
                        // Layout also counts as changed when a visible axis has no major grid
                        // created yet. A first-time axis therefore triggers relayout even if rbqci
                        // reports nothing.
                        layoutChanged = (layoutChanged | (yAxis.rbqci() || (yAxis.m_bVisible && yAxis.m_aCreatedMajorGrid == null)));
                    }
                }
            }
            Dictionary<int, List<int>>.KeyCollection layoutKeys = null;
            this.GetListOfSegmentIndices(yAxesLayout, axisLayout, ref layoutKeys);
            if (this.rbjfp != previousYAxisCount)
            {
                this.m_viewXY.rblud = true;
            }
        }
        // Example: with one logarithmic Y axis and aspect ratio set to anything but Off, the ratio
        // is forced to Off. The check on each nested object skips the step when any of them is
        // null.
        if (hasLogarithmicAxis && this.m_viewXY.m_zoomPanOptions != null && this.m_viewXY.m_zoomPanOptions.m_aspectRatio != null && this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
        {
            this.m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
        }
        int visibleSeriesCount = 0;
        IList<SeriesBaseXY> all2DSeries = this.m_viewXY.GetAll2DSeries();
        int count = all2DSeries.Count;
        foreach (SeriesBaseXY series in all2DSeries)
        {
            if (series.m_bVisible)
            {
                visibleSeriesCount++;
            }
            if (series is PointLineSeriesBase)
            {
                PointLineSeriesBase pointLineSeriesBase = series as PointLineSeriesBase;
                // rbnua holds the event marker count of the series, or 0 when it has no marker
                // list.
                pointLineSeriesBase.rbnua = ((pointLineSeriesBase.m_listSeriesEventMarkers != null) ? pointLineSeriesBase.m_listSeriesEventMarkers.Count : 0);
            }
        }
        // Example: the last frame had 3 series with 2 visible and now has 3 series with 3 visible,
        // so the visible count differs and seriesChanged becomes true.
        bool seriesChanged = this.m_viewXY.rbltm != count || this.m_viewXY.m_iCountVisibleSeries != visibleSeriesCount;
        this.m_viewXY.rbltm = count;
        this.m_viewXY.m_iCountVisibleSeries = visibleSeriesCount;
        // rbltm and rblus are written together on every call, so the element check runs only when
        // the count matches. It then catches reordered or swapped series by reference.
        if (this.m_viewXY.rblus != null && this.m_viewXY.rblus.Count == all2DSeries.Count)
        {
            for (int i = 0; i < this.m_viewXY.rblus.Count; i++)
            {
                if (this.m_viewXY.rblus[i] != all2DSeries[i])
                {
                    seriesChanged = true;
                    break;
                }
            }
        }
        // The current list is kept so that the next call can compare it element by element.
        this.m_viewXY.rblus = all2DSeries;
        // Legend box icon data is freed when the free-draw target flag asks for it or when the
        // series set changed.
        if (this.m_viewXY.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon) || seriesChanged)
        {
            this.m_viewXY.PendingFreeLegendBoxIconData();
        }
        // Counts of annotations, cursors and chart event markers are cached on the view, with 0
        // when a list is null.
        this.m_viewXY.rbltn = ((this.m_viewXY.m_listAnnotations != null) ? this.m_viewXY.m_listAnnotations.Count : 0);
        this.m_viewXY.rbluy = ((this.m_viewXY.m_listCursors != null) ? this.m_viewXY.m_listCursors.Count : 0);
        this.m_viewXY.rblux = ((this.m_viewXY.m_listChartEventMarkers != null) ? this.m_viewXY.m_listChartEventMarkers.Count : 0);
        // The title size is computed only for a visible title that the user has not dragged. A
        // negative width is treated as not yet measured.
        if (this.m_title != null && this.m_title.m_bVisible && !this.m_title.m_bDraggedByUser && this.m_title.rbnbf.Width < 0f)
        {
            this.m_title.rbnbf = AxisBase.CalculateSizeOfString(this.m_title.m_strTitleText, this.m_title.m_font, this.m_title.m_dAngle, this.rbjbe).ToRenderingType();
        }
        bool listsChanged = false;
        // These counts include hidden axes, unlike rbjfj and rbjfp. Adding or removing an axis
        // changes the lists even while the visible count stays the same.
        int yAxisCount = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.Count : 0;
        if (this.m_viewXY.rblut != yAxisCount)
        {
            this.m_viewXY.rblut = yAxisCount;
            listsChanged = true;
            layoutChanged = true;
        }
        int xAxisCount = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0;
        if (this.m_viewXY.rbluu != xAxisCount)
        {
            this.m_viewXY.rbluu = xAxisCount;
            listsChanged = true;
            layoutChanged = true;
        }
        if (this.m_viewXY.UpdateScaleBreakCounts())
        {
            listsChanged = true;
            layoutChanged = true;
        }
        // Toggling data cursor visibility counts as a list change because it affects layout and
        // draw resources.
        if (this.m_viewXY.rblvl != this.m_viewXY.m_dataCursor.m_bVisible)
        {
            this.m_viewXY.rblvl = this.m_viewXY.m_dataCursor.m_bVisible;
            listsChanged = true;
            layoutChanged = true;
        }
        if (listsChanged)
        {
            // Draw resources are released once, however many of the checks above fired.
            this.ReleaseDrawResources(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
        }
        this.UpdateZoomPanAspectRatio();
        // Both margin flags default to false when there is no axis layout, so the comparison below
        // then sees no difference.
        autoAdjustMargins = false;
        autoAdjustMarginsState = false;
        if (axisLayout != null)
        {
            axisLayout.SetNewParent(this.m_viewXY);
            autoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
            autoAdjustMarginsState = axisLayout.rblrm;
        }
        // Layout also changes when the visible axis counts differ from the previous frame or when
        // auto-adjust margins differs from its stored state.
        layoutChanged = (layoutChanged || previousXAxisCount != this.rbjfj || previousYAxisCount != this.rbjfp || autoAdjustMarginsState != autoAdjustMargins);
        if (this.m_viewXY.m_dataCursor.m_bVisible)
        {
            // Example: with the data cursor visible, a left margin of 40 and rblvk of 55 make
            // m_iMarginLeft < rblvk true, so relayout is forced.
            layoutChanged = (layoutChanged || this.m_viewXY.rblvk < this.m_viewXY.m_iLastYAxisLabelWidthMax || this.m_viewXY.rblvj < this.m_viewXY.m_iLastXAxisLabelHeightMax || this.m_viewXY.m_iMarginBottom < this.m_viewXY.rblvj || this.m_viewXY.m_iMarginLeft < this.m_viewXY.rblvk);
        }
    }

    private void LayoutViewXYAxes(int previousXAxisCount, int previousYAxisCount, YAxesLayout yAxesLayout, AxisLayout axisLayout, bool autoAdjustMargins, bool adjustMargins)
    {
        // The current pixel margins are saved before they are overwritten. UpdateMargins compares
        // against them to decide whether axes must be remeasured.
        int iMarginLeft = this.m_viewXY.m_iMarginLeft;
        int iMarginRight = this.m_viewXY.m_iMarginRight;
        int iMarginTop = this.m_viewXY.m_iMarginTop;
        int iMarginBottom = this.m_viewXY.m_iMarginBottom;
        // Pixel margins start again from the configured margins, truncated to int; for example,
        // 12.7 becomes 12.
        this.m_viewXY.m_iMarginLeft = (int)this.m_viewXY.m_margins.Left;
        this.m_viewXY.m_iMarginRight = (int)this.m_viewXY.m_margins.Right;
        this.m_viewXY.m_iMarginTop = (int)this.m_viewXY.m_margins.Top;
        this.m_viewXY.m_iMarginBottom = (int)this.m_viewXY.m_margins.Bottom;
        this.rbixo = this.rbjex;
        this.rbixp = this.rbjez;
        // UpdateLabelFormat is called on the first X axis only, and only when at least one X axis
        // exists.
        if (0 < this.m_viewXY.XAxes.Count)
        {
            this.m_viewXY.XAxes[0].UpdateLabelFormat("Axis.get_BSKIN_IsXAxes(null)");
        }
        _ = this.rbjex;
        _ = this.rbjez;
        _ = ((this.m_viewXY.m_dataCursor != null && (!this.m_viewXY.m_dataCursor.m_bVisible || !this.m_viewXY.m_dataCursor.m_bShowLabels)) ? true : false) && autoAdjustMargins;
        // The X axes are measured a first time with the graph width from the current rbjex and
        // rbjez.
        this.m_viewXY.MeasureXAxes(this.GetGraphWidth(), this.rbjbe);
        if (0 < this.m_viewXY.XAxes.Count)
        {
            this.m_viewXY.XAxes[0].UpdateLabelFormat("IGridLinesProperties.get_BSXSEL_ShowMinorGridLines()");
        }
        foreach (AxisY yAxis in this.rbjfn)
        {
            // Positioning settings of each visible Y axis are stored before measuring, so
            // RefreshYAxes can restore them later.
            yAxis.StorePositioningSettings();
        }
        this.m_viewXY.MeasureYAxes(this.GetGraphWidth(), this.rbjbe);
        // Segment info is read before assigning Y axes, since the assignment works with it, and
        // read again afterward to reflect the assignment.
        this.m_viewXY.rblum = this.m_viewXY.GetGraphSegmentInfo();
        // AssignYAxisSegments returns a negative value when all segments are valid. Otherwise it
        // returns the offending index, which is appended to the exception message.
        int invalidSegmentIndex = this.m_viewXY.AssignYAxisSegments();
        if (invalidSegmentIndex >= 0)
        {
            throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "VRPModelInner.get_RemoteWorkingSetSize" + invalidSegmentIndex, false);
        }
        this.m_viewXY.rblum = this.m_viewXY.GetGraphSegmentInfo();
        this.GetGraphWidth();
        // UpdateMargins receives the margins saved at the top of the method, so it can detect
        // whether this layout pass moved them.
        this.UpdateMargins(previousXAxisCount, previousYAxisCount, iMarginLeft, iMarginRight, iMarginTop, iMarginBottom, adjustMargins);
        // The width is read again after UpdateMargins because the margins may have changed. The X
        // axes are then measured once more and positioned with the configured gap and placement.
        int graphWidth = this.GetGraphWidth();
        this.m_viewXY.MeasureXAxes(graphWidth, this.rbjbe);
        this.PositionXAxes((float)this.m_viewXY.m_axisLayout.m_dAutoAdjustAxisGap, this.m_viewXY.m_axisLayout.m_XAxisAutoPlacement, this.rbjey, this.rbixc - this.rbjfa);
        if (0 < this.m_viewXY.XAxes.Count)
        {
            this.m_viewXY.XAxes[0].UpdateLabelFormat("RenderingSurfaceBase.get_MIRROR_WORLD_READ_TOP_COUNT()");
        }
    }

    /// <summary>
    /// Width left after subtracting rbjex and rbjez from rbixd; for example, 800 - 60 - 20 gives
    /// 720.
    /// </summary>
    internal int GetGraphWidth()
    {
        return this.rbixd - this.rbjex - this.rbjez;
    }

    /// <summary>
    /// Draws the image layers whose rendering order matches the argument and does nothing when the
    /// view has no layer list.
    /// </summary>
    private void RenderImageLayers(ImageLayerRenderingOrder renderingOrder)
    {
        if (this.m_viewXY.m_listImageLayers == null)
        {
            return;
        }
        // With z-index applied, layers are drawn in ascending z-index order. OrderBy is stable, so
        // layers with equal z-index keep their list order. Without it, list order is used.
        foreach (ElvaRo.WPF.Charting.SeriesXY.ImageLayer layer in this.m_viewXY.m_bApplyZIndex ? this.m_viewXY.m_listImageLayers.OrderBy((ElvaRo.WPF.Charting.SeriesXY.ImageLayer imageLayer) => imageLayer.m_iZIndex).ToList() : this.m_viewXY.m_listImageLayers)
        {
            // Null, hidden and non-matching layers are skipped.
            if (layer != null && layer.m_bVisible && layer.m_renderingOrder == renderingOrder)
            {
                this.RenderImageLayer(layer);
            }
        }
    }

    /// <summary>
    /// Rebuilds the layer's draw data, draws it clipped to the graph area rblup, then clears the
    /// clip so later drawing is not limited by it.
    /// </summary>
    private void RenderImageLayer(ElvaRo.WPF.Charting.SeriesXY.ImageLayer layer)
    {
        layer.RebuildDrawData(this.m_rd);
        this.m_rd.SetClipRect(this.m_viewXY.rblup);
        layer.Render(this.m_rd);
        this.m_rd.SetClipRect(RectangleRD.Empty);
    }

    /// <summary>
    /// Draws the series or, with annotationsOnly, the annotations of one X axis. A sweeping axis is
    /// split into two pages when the scroll position enters the sweeping gap; otherwise one page is
    /// drawn through the axis's initial clipping rectangle.
    /// </summary>
    private void RenderXAxisArea(bool renderOption1, bool renderOption2, int renderStage, AxisX xAxis, bool sweeping, bool annotationsOnly = false)
    {
        int pageCount = 1;
        if (sweeping)
        {
            double range = xAxis.m_dMaximum - xAxis.m_dMinimum;
            // Example: minimum 0, maximum 100 and a 10 percent gap give range 100 and gap 10, so a
            // scroll position of 95 (above 90) needs two pages.
            double gap = xAxis.m_dSweepingGapPercents * range / 100.0;
            if (xAxis.m_dScrollPos > xAxis.m_dMaximum - gap)
            {
                pageCount = 2;
            }
            if (pageCount == 1)
            {
                // On a single page, the primary range is the whole graph area.
                xAxis.m_rectPrimaryRange = this.m_viewXY.rblup;
                int gridSegmentIndex = xAxis.m_iGridSegmentIndex;
                // When the axis has a valid grid segment index, clipping narrows vertically to
                // that segment. Otherwise the clip is the full primary range.
                if (gridSegmentIndex >= 0 && gridSegmentIndex < this.m_viewXY.rblum.SegmentCount)
                {
                    RectangleRD segmentRect = new RectangleRD(xAxis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[gridSegmentIndex], xAxis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[gridSegmentIndex] - this.m_viewXY.rblum.SegmentTops[gridSegmentIndex]);
                    this.m_rd.SetClipRect(segmentRect);
                }
                else
                {
                    this.m_rd.SetClipRect(xAxis.m_rectPrimaryRange);
                }
                if (annotationsOnly)
                {
                    this.RenderAnnotationsForSegments(xAxis, 0, 1, xAxis.m_segments.ListVisibleRangePage0, false, false);
                }
                else
                {
                    this.RenderSeriesForSegments(0, 1, renderOption1, renderOption2, renderStage, xAxis, xAxis.m_segments.ListVisibleRangePage0);
                }
            }
            else
            {
                // With the numbers above, gapStart is 95 - 100 + 10 = 5. The primary page runs
                // from the pixel of value 5 to the right edge of the graph, minus one pixel.
                double gapStart = xAxis.m_dScrollPos - range + gap;
                xAxis.m_rectPrimaryRange.X = MathRoutines.RoundToInt(xAxis.ValueToCoordPx(gapStart, false, null));
                xAxis.m_rectPrimaryRange.Y = this.m_viewXY.rblup.Y;
                xAxis.m_rectPrimaryRange.Height = this.m_viewXY.rblup.Height;
                xAxis.m_rectPrimaryRange.Width = (float)this.rbixd - (float)this.m_viewXY.m_iMarginRight - xAxis.m_rectPrimaryRange.X - 1f;
                // On a reversed axis the primary page runs instead from the graph's left edge to
                // the pixel of gapStart, minus one pixel.
                if (xAxis.m_bReversed)
                {
                    float x = this.m_viewXY.rblup.X;
                    xAxis.m_rectPrimaryRange.X = x;
                    xAxis.m_rectPrimaryRange.Width = MathRoutines.RoundToInt(xAxis.ValueToCoordPx(gapStart, false, null)) - x - 1f;
                }
                xAxis.m_rectPrimaryRange.Y = this.m_viewXY.rblup.Y;
                xAxis.m_rectPrimaryRange.Height = this.m_viewXY.rblup.Height;
                RectangleRD graphArea = this.m_viewXY.rblup;
                // The gap width in pixels is the same percentage of the width between margins; for
                // example, 700 * 10 / 100 gives 70.
                int gapWidth = MathRoutines.RoundToInt((float)(this.rbixd - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) * xAxis.m_dSweepingGapPercents / 100.0);
                if (xAxis.m_bReversed)
                {
                    // On a reversed axis the secondary page starts at the pixel of scroll minus
                    // range. If the gap would cross the left edge of the graph, the width becomes
                    // the graph width minus the gap; otherwise it runs to the graph's right edge.
                    int reversedPosition = MathRoutines.RoundToInt(xAxis.ValueToCoordPx(xAxis.m_dScrollPos - range, false, null));
                    xAxis.m_rectSecondaryRange.X = reversedPosition;
                    if (reversedPosition - (float)gapWidth < graphArea.Left)
                    {
                        xAxis.m_rectSecondaryRange.Width = graphArea.Right - graphArea.Left - gapWidth;
                    }
                    else
                    {
                        xAxis.m_rectSecondaryRange.Width = graphArea.Right - reversedPosition;
                    }
                }
                else
                {
                    // On a normal axis the secondary page starts at the graph's left edge and ends
                    // at the pixel of scroll minus range.
                    int position = MathRoutines.RoundToInt(xAxis.ValueToCoordPx(xAxis.m_dScrollPos - range, false, null));
                    xAxis.m_rectSecondaryRange.X = graphArea.X;
                    // If that end pixel plus the gap passes the right margin, the start shifts
                    // right by the overshoot so that the gap stays free.
                    if (position + gapWidth > this.rbixd - this.m_viewXY.m_iMarginRight)
                    {
                        xAxis.m_rectSecondaryRange.X += (float)((float)position + (float)gapWidth - ((float)this.rbixd - (float)this.m_viewXY.m_iMarginRight));
                    }
                    xAxis.m_rectSecondaryRange.Width = position - xAxis.m_rectSecondaryRange.X;
                }
                xAxis.m_rectSecondaryRange.Y = graphArea.Y;
                xAxis.m_rectSecondaryRange.Height = graphArea.Height;
                int gridSegmentIndex2 = xAxis.m_iGridSegmentIndex;
                if (gridSegmentIndex2 >= 0 && gridSegmentIndex2 < this.m_viewXY.rblum.SegmentCount)
                {
                    RectangleRD segmentRect2 = new RectangleRD(xAxis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[gridSegmentIndex2], xAxis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[gridSegmentIndex2] - this.m_viewXY.rblum.SegmentTops[gridSegmentIndex2]);
                    this.m_rd.SetClipRect(segmentRect2);
                }
                else
                {
                    this.m_rd.SetClipRect(xAxis.m_rectPrimaryRange);
                }
                // The visible range index of page 0 is reset before drawing; the segment loops
                // then set it per segment.
                xAxis.m_iVisibleRangeIndex0 = 0;
                // A primary page with no width gets only its annotations. behindAxes is then the
                // opposite of annotationsOnly.
                if (annotationsOnly || xAxis.m_rectPrimaryRange.Width <= 0f)
                {
                    this.RenderAnnotationsForSegments(xAxis, 0, 2, xAxis.m_segments.ListVisibleRangePage0, false, !annotationsOnly);
                }
                else
                {
                    this.RenderSeriesForSegments(0, 2, renderOption1, renderOption2, renderStage, xAxis, xAxis.m_segments.ListVisibleRangePage0);
                }
                // After page 0 is drawn, the primary range is widened vertically to the full
                // height rbixc.
                xAxis.m_rectPrimaryRange.Y = 0f;
                xAxis.m_rectPrimaryRange.Height = this.rbixc;
                this.m_rd.SetClipRect(RectangleRD.Empty);
                int gridSegmentIndex3 = xAxis.m_iGridSegmentIndex;
                if (gridSegmentIndex3 >= 0 && gridSegmentIndex3 < this.m_viewXY.rblum.SegmentCount)
                {
                    RectangleRD segmentRect3 = new RectangleRD(xAxis.m_rectSecondaryRange.Left, this.m_viewXY.rblum.SegmentTops[gridSegmentIndex3], xAxis.m_rectSecondaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[gridSegmentIndex3] - this.m_viewXY.rblum.SegmentTops[gridSegmentIndex3]);
                    this.m_rd.SetClipRect(segmentRect3);
                }
                else if (0f < xAxis.m_rectSecondaryRange.Width)
                {
                    this.m_rd.SetClipRect(xAxis.m_rectSecondaryRange);
                }
                if (annotationsOnly || xAxis.m_rectSecondaryRange.Width <= 0f)
                {
                    this.RenderAnnotationsForSegments(xAxis, 1, 2, xAxis.m_segments.ListVisibleRangePage1, false, !annotationsOnly);
                }
                else if (xAxis.m_rectSecondaryRange.Width > 0f)
                {
                    this.RenderSeriesForSegments(1, 2, renderOption1, renderOption2, renderStage, xAxis, xAxis.m_segments.ListVisibleRangePage1);
                }
                // The secondary range also gets the full height rbixc once drawing is done.
                xAxis.m_rectSecondaryRange.Height = this.rbixc;
                this.m_rd.SetClipRect(RectangleRD.Empty);
            }
        }
        else
        {
            xAxis.m_rectPrimaryRange = this.MakeInitialClippingRectangleForXAxis(xAxis);
            int gridSegmentIndex4 = xAxis.m_iGridSegmentIndex;
            if (gridSegmentIndex4 >= 0 && gridSegmentIndex4 < this.m_viewXY.rblum.SegmentCount)
            {
                RectangleRD segmentRect4 = new RectangleRD(xAxis.m_rectPrimaryRange.Left, this.m_viewXY.rblum.SegmentTops[gridSegmentIndex4], xAxis.m_rectPrimaryRange.Width, this.m_viewXY.rblum.SegmentBottoms[gridSegmentIndex4] - this.m_viewXY.rblum.SegmentTops[gridSegmentIndex4]);
                this.m_rd.SetClipRect(segmentRect4);
            }
            else
            {
                this.m_rd.SetClipRect(xAxis.m_rectPrimaryRange);
            }
            if (xAxis.m_segments.ListVisibleRangePage0 != null && 0 < xAxis.m_segments.ListVisibleRangePage0.Count)
            {
                // The margin fields are saved and restored around the call so this axis leaves
                // them as it found them.
                int savedLeft = this.rbjex;
                int savedRight = this.rbjez;
                int iMarginLeft = this.m_viewXY.m_iMarginLeft;
                int iMarginRight = this.m_viewXY.m_iMarginRight;
                if (annotationsOnly)
                {
                    this.RenderAnnotationsForSegments(xAxis, 0, 1, xAxis.m_segments.ListVisibleRangePage0, false, false);
                }
                else
                {
                    this.RenderSeriesForSegments(0, 1, renderOption1, renderOption2, renderStage, xAxis, xAxis.m_segments.ListVisibleRangePage0);
                }
                this.rbjex = savedLeft;
                this.rbjez = savedRight;
                this.m_viewXY.m_iMarginLeft = iMarginLeft;
                this.m_viewXY.m_iMarginRight = iMarginRight;
            }
        }
        // The clip is cleared on every path, so the next axis or layer starts unclipped.
        this.m_rd.SetClipRect(RectangleRD.Empty);
    }

    /// <summary>
    /// Draws the annotations of one page, one visible range segment at a time. Null or empty
    /// segment lists return at once. Margins, rbjex, rbjez and the clip are restored at the end.
    /// </summary>
    private void RenderAnnotationsForSegments(AxisX xAxis, int pageIndex, int pageCount, List<AxisRange> segments, bool behind, bool behindAxes)
    {
        if (segments == null || 0 >= segments.Count)
        {
            return;
        }
        int savedLeft = this.rbjex;
        int savedRight = this.rbjez;
        int iMarginLeft = this.m_viewXY.m_iMarginLeft;
        int iMarginRight = this.m_viewXY.m_iMarginRight;
        RectangleRD savedClip = this.m_rd.GetClipRect();
        // With scale breaks on this page, each segment gets its own area. Otherwise every segment
        // uses the whole page rectangle.
        bool segmented = xAxis.HasScaleBreaksInRange(pageIndex);
        for (int i = 0; i < segments.Count; i++)
        {
            AxisRange screenwiseAxisSegment = segments[i];
            // Example: with rbixd 800 and a segment from 100 to 500, the left side becomes 100 and
            // the right side 800 - 500 = 300, so coordinate conversion is confined to the segment.
            this.rbjex = (this.m_viewXY.m_iMarginLeft = (int)screenwiseAxisSegment.DrawRectangle.Left);
            this.rbjez = (this.m_viewXY.m_iMarginRight = (int)(this.rbixd - screenwiseAxisSegment.DrawRectangle.Right));
            RectangleRD segmentArea;
            if (pageIndex == 0)
            {
                xAxis.m_iVisibleRangeIndex0 = i;
                segmentArea = ((!segmented) ? xAxis.m_rectPrimaryRange : new RectangleRD((int)screenwiseAxisSegment.DrawRectangle.X, (int)xAxis.m_rectPrimaryRange.Y, (int)screenwiseAxisSegment.DrawRectangle.Width, (int)xAxis.m_rectPrimaryRange.Height));
            }
            else
            {
                xAxis.m_iVisibleRangeIndex1 = i;
                // In the segmented case a page 1 area also takes its vertical extent from the
                // primary range.
                segmentArea = ((!segmented) ? xAxis.m_rectSecondaryRange : new RectangleRD((int)screenwiseAxisSegment.DrawRectangle.X, (int)xAxis.m_rectPrimaryRange.Y, (int)screenwiseAxisSegment.DrawRectangle.Width, (int)xAxis.m_rectPrimaryRange.Height));
            }
            // The axis range returned here is passed only to annotations bound to this axis.
            // Unbound annotations get null.
            screenwiseAxisSegment = UpdateAxisSettingsAndActiveAxisRange(pageIndex, xAxis, i);
            IList<AnnotationXY> listAnnotations = this.m_viewXY.m_listAnnotations;
            if (listAnnotations == null)
            {
                continue;
            }
            foreach (AnnotationXY annotation in listAnnotations)
            {
                // An annotation is drawn only when it is visible and both its behind and
                // behind-axes flags match the requested pass.
                if (annotation.m_bVisible && annotation.m_bBehind == behind && annotation.m_bRenderBehindAxes == behindAxes)
                {
                    if (annotation.m_axisX != null)
                    {
                        if (annotation.m_axisX == xAxis)
                        {
                            this.DrawAnnotationXY(annotation.m_axisX.m_dMinimum, annotation.m_axisX.m_dMaximum, pageIndex, pageCount, segmentArea, annotation, screenwiseAxisSegment);
                        }
                    }
                    else
                    {
                        // Annotations with no X axis are drawn against the minimum and maximum of
                        // the first X axis in the view.
                        this.DrawAnnotationXY(this.m_viewXY.m_listXAxes[0].m_dMinimum, this.m_viewXY.m_listXAxes[0].m_dMaximum, pageIndex, pageCount, segmentArea, annotation, null);
                    }
                    // Every annotation drawn in this frame is recorded in m_listDrawedAnnotations, once each.
                    if (!this.m_listDrawedAnnotations.Contains(annotation))
                    {
                        this.m_listDrawedAnnotations.Add(annotation);
                    }
                }
            }
        }
        this.rbjex = savedLeft;
        this.rbjez = savedRight;
        this.m_viewXY.m_iMarginLeft = iMarginLeft;
        this.m_viewXY.m_iMarginRight = iMarginRight;
        this.m_rd.SetClipRect(savedClip);
    }

    /// <summary>
    /// Restores the stored positioning settings of the visible Y axes, but only when rbjfr is set.
    /// The flag is then cleared, so the restore happens once per request.
    /// </summary>
    private void RefreshYAxes()
    {
        if (!this.rbjfr)
        {
            return;
        }
        this.rbjfr = false;
        for (int i = 0; i < this.rbjfp; i++)
        {
            this.rbjfn[i].RestoreStoredPositioningSettings();
        }
    }

    /// <summary>
    /// Updates the margins, then remeasures when the visible axis counts or any margin differ from
    /// the values saved before layout.
    /// </summary>
    private void UpdateMargins(int previousXAxisCount, int previousYAxisCount, int marginLeft, int marginRight, int marginTop, int marginBottom, bool adjustMargins)
    {
        this.UpdateXYMargins(adjustMargins);
        if (this.rbjfj != previousXAxisCount || this.rbjfp != previousYAxisCount || marginLeft != this.m_viewXY.m_iMarginLeft || marginTop != this.m_viewXY.m_iMarginTop || marginRight != this.m_viewXY.m_iMarginRight || marginBottom != this.m_viewXY.m_iMarginBottom)
        {
            this.m_viewXY.FreeAxesDrawData();
            this.rbiwh = true;
            // The remeasure uses the width from the margins passed in, not from the updated ones.
            this.m_viewXY.MeasureXAxes(this.rbixd - marginLeft - marginRight, this.rbjbe);
        }
        // rbiwh may already be true from elsewhere, or be set just above. Either way axes draw
        // data is freed and the margins are updated again, with segment info refreshed before and
        // after.
        if (this.rbiwh)
        {
            this.m_viewXY.FreeAxesDrawData();
            this.m_viewXY.rblum = this.m_viewXY.GetGraphSegmentInfo();
            this.UpdateXYMargins(adjustMargins);
            this.m_viewXY.rblum = this.m_viewXY.GetGraphSegmentInfo();
        }
    }

    /// <summary>
    /// Draws the series of one page, one visible range segment at a time. The margin sides are
    /// narrowed to each segment as in the annotation pass, and are restored afterward.
    /// </summary>
    private void RenderSeriesForSegments(int pageIndex, int pageCount, bool renderOption1, bool renderOption2, int renderStage, AxisX xAxis, List<AxisRange> segments)
    {
        if (segments == null || 0 >= segments.Count)
        {
            return;
        }
        int savedLeft = this.rbjex;
        int savedRight = this.rbjez;
        int iMarginLeft = this.m_viewXY.m_iMarginLeft;
        int iMarginRight = this.m_viewXY.m_iMarginRight;
        bool segmented = false;
        // With scale breaks on this page, views are updated and their draw data freed while rbluv
        // is raised, since each segment draws with its own area. Otherwise only bar series draw
        // data is freed.
        if (xAxis.HasScaleBreaksInRange(pageIndex))
        {
            this.m_viewXY.rbluv = true;
            this.UpdateViews();
            this.FreeViewsDrawData();
            this.m_viewXY.rbluv = false;
            segmented = true;
        }
        else
        {
            this.m_viewXY.FreeAllBarSeriesDrawData();
        }
        // Y axis positions are updated once before the loop, so every segment uses the same
        // vertical placement.
        this.m_viewXY.UpdateYAxesPositions();
        for (int i = 0; i < segments.Count; i++)
        {
            AxisRange screenwiseAxisSegment = segments[i];
            this.rbjex = (this.m_viewXY.m_iMarginLeft = (int)screenwiseAxisSegment.DrawRectangle.Left);
            this.rbjez = (this.m_viewXY.m_iMarginRight = (int)(this.rbixd - screenwiseAxisSegment.DrawRectangle.Right));
            RectangleRD segmentArea;
            if (pageIndex == 0)
            {
                xAxis.m_iVisibleRangeIndex0 = i;
                segmentArea = ((!segmented) ? xAxis.m_rectPrimaryRange : new RectangleRD((int)screenwiseAxisSegment.DrawRectangle.X, (int)xAxis.m_rectPrimaryRange.Y, (int)screenwiseAxisSegment.DrawRectangle.Width, (int)xAxis.m_rectPrimaryRange.Height));
            }
            else
            {
                xAxis.m_iVisibleRangeIndex1 = i;
                segmentArea = ((!segmented) ? xAxis.m_rectSecondaryRange : new RectangleRD((int)screenwiseAxisSegment.DrawRectangle.X, (int)xAxis.m_rectPrimaryRange.Y, (int)screenwiseAxisSegment.DrawRectangle.Width, (int)xAxis.m_rectPrimaryRange.Height));
            }
            // RenderPage receives the segment's minimum twice, along with its maximum, area, axis
            // and index within the page.
            this.RenderPage(pageIndex, pageCount, renderOption1, renderOption2, renderStage, screenwiseAxisSegment.Minimum, screenwiseAxisSegment.Maximum, screenwiseAxisSegment.Minimum, segmentArea, xAxis, i);
        }
        this.rbjex = savedLeft;
        this.rbjez = savedRight;
        this.m_viewXY.m_iMarginLeft = iMarginLeft;
        this.m_viewXY.m_iMarginRight = iMarginRight;
    }
}
