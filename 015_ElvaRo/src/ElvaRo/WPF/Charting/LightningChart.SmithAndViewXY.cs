/*
 * Renders the Smith view and the XY view of the chart control. For the Smith view it draws series
 * lines with temporary highlight tinting and optional stencil clipping, the axis grid labels,
 * event markers, annotations, and a legend box whose entries are placed on a row-by-column grid.
 * For the XY view it runs a whole frame in a fixed order: check the axes, update layout state, lay
 * out or reformat the axes, check the margins, draw the background, map and image layers, grids,
 * series areas and axes, then the zoom rectangles and the data cursor, and finally reset the
 * per-frame flags. Every method reads its items from m_viewSmith or m_viewXY and sends its output
 * to the rendering device m_rd, mostly as batched rotated-string draws. The clip rectangle and
 * stencil on m_rd are shared state that these methods set and then restore or clear. Later passes
 * paint over earlier ones, so the order of the draw calls decides what ends up on top.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.SeriesSmith;
using ElvaRo.WPF.Charting.SeriesXY;
using static ElvaRo.WPF.Charting.Views.View2D;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, 
      IChartNode, 
      IChartNodeInt, 
      IDisposable
    {
        /// <summary>
        /// Draws each visible Smith series whose rbkqh is this view's axis. A highlighted series
        /// has its line colour blended toward a highlight colour inside its style, gets its draw
        /// data rebuilt, is drawn, and then has its original colour written back. rbmdm records
        /// whether this frame drew tinted data, so the frame after a highlight ends still rebuilds
        /// once and the normal colour comes back.
        /// </summary>
        private void DrawSmithSeries()
        {
            // Only a round series under the mouse counts here. While any round series is hovered,
            // every Smith series rebuilds its draw data below.
            SeriesBaseRound hoveredSeries = null;
            if (this.m_viewSmith.mibMouseOn.Item is SeriesBaseRound)
                hoveredSeries = (SeriesBaseRound) this.m_viewSmith.mibMouseOn.Item;
            AxisSmith axis = this.m_viewSmith.Axis;
            // With the axis hidden, m_listRealLabels is emptied so DrawGridLabels draws nothing
            // from it, while m_listImgLabels is left as it is.
            if (!axis.Visible)
                axis.m_listRealLabels.Clear();
            foreach (SeriesBaseSmith smithLineSeries in this.m_viewSmith.m_listSmithLineSeries)
            {
                if (smithLineSeries.m_bVisible && smithLineSeries.rbkqh == axis)
                {
                    if (smithLineSeries != null)
                        smithLineSeries.SetNewParent(this.m_viewSmith);
                    bool markDirty = false;
                    // The value is read back only when isHighlighted is true, and by then it has
                    // been replaced with the series' real line colour.
                    ColorRD originalColor = ColorRD.Violet;
                    bool isHighlighted = smithLineSeries.IsHighlighted();
                    if (isHighlighted)
                    {
                        markDirty = true;
                        originalColor = smithLineSeries.m_lineStyle.m_color;
                        ColorRD blendColor;
                        // Blink mode increments the rbixa counter and blends toward rbiwi. Every
                        // other highlight mode blends toward the default SimpleHighlightGradient
                        // colour.
                        if (smithLineSeries.m_mouseHighlight == Highlight.Blink)
                        {
                            ++this.rbixa;
                            smithLineSeries.m_bIsDrawnHighlighted = true;
                            blendColor = this.rbiwi;
                        }
                        else
                        {
                            smithLineSeries.m_bIsDrawnHighlighted = true;
                            blendColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                        }
                        // The tinted colour is stored in the series' own line style, which is why
                        // the original must be restored once drawing is done.
                        smithLineSeries.m_lineStyle.m_color = originalColor.CalculateGradient(blendColor, 50.0);
                    }
                    else
                        smithLineSeries.m_bIsDrawnHighlighted = false;
                    // Draw data is rebuilt when the series was tinted last frame (rbmdm), when any
                    // round series is hovered, or when it is highlighted now. In any other case
                    // the cached rboas and rboat draw data are drawn as they are.
                    if (smithLineSeries.rbmdm || hoveredSeries != null | isHighlighted)
                        smithLineSeries.UpdateValue(0.0);
                    // The content-area mask is drawn into a freshly cleared stencil, so the series
                    // and its title are limited to the graph area. The stencil is switched off
                    // again after the title.
                    if (smithLineSeries.ClipInsideGraph)
                    {
                        global::ElvaRo.RenderingEngine.DrawData clipArea = this.ViewSmith.GetContentAreaMask(axis, true, false);
                        this.m_rd.ClearStencil(this.rbjad, 0);
                        this.m_rd.DrawDataAsStencil(clipArea);
                    }
                    // Anti-aliasing follows the line style only for the two series draw calls and
                    // is then switched off, so the title and later drawing are not anti-aliased.
                    this.m_rd.EnableAntiAlias(smithLineSeries.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                    if (smithLineSeries.rboas != null)
                        this.m_rd.DrawWithDrawData(smithLineSeries.rboas);
                    if (smithLineSeries.rboat != null)
                        this.m_rd.DrawWithDrawData(smithLineSeries.rboat);
                    this.m_rd.EnableAntiAlias(false);
                    // The title is drawn while the stencil is still active, so a clipped series
                    // has its title clipped as well.
                    if (smithLineSeries.m_title.m_bVisible)
                    {
                        if (smithLineSeries.m_title != null)
                            smithLineSeries.m_title.SetNewParent(smithLineSeries);
                        this.DrawRoundItemTitle(axis, smithLineSeries);
                    }
                    // Writes back the untinted colour so the highlight does not stay in the
                    // series' style between frames.
                    if (isHighlighted)
                        smithLineSeries.m_lineStyle.m_color = originalColor;
                    if (smithLineSeries.ClipInsideGraph)
                        this.m_rd.DisableStencil();
                    // Stored for the next frame: true forces one more rebuild there, which brings
                    // back the untinted colour.
                    smithLineSeries.rbmdm = markDirty;
                }
            }
        }

        /// <summary>
        /// Draws the two label batches held by the Smith axis, m_listRealLabels first and then
        /// m_listImgLabels. A null list is skipped.
        /// </summary>
        private void DrawGridLabels()
        {
            AxisSmith axis = this.m_viewSmith.Axis;
            if (axis.m_listRealLabels != null)
                this.m_rd.DrawRotatedStringBatch(axis.m_listRealLabels, false);
            if (axis.m_listImgLabels == null)
                return;
            this.m_rd.DrawRotatedStringBatch(axis.m_listImgLabels, false);
        }

        /// <summary>
        /// Gathers the shapes of all visible event markers into one list and issues a single batch
        /// draw, or none when nothing was gathered. Marker pixel positions are recomputed first,
        /// but only when the view flags them dirty.
        /// </summary>
        private void DrawSmithChartAxisEventMarkers()
        {
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> allShapes = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            PointFloat center = new PointFloat(0.5f, 0.5f);
            if (this.m_viewSmith.EventMarkerPositionsDirty)
                this.m_viewSmith.UpdateEventMarkerPositions();
            foreach (RoundEventMarkerBase eventMarker in this.m_viewSmith.m_listEventMarkers)
            {
                if (eventMarker != null)
                    eventMarker.SetNewParent(this.m_viewSmith);
                if (eventMarker.m_bVisible)
                {
                    // Each marker fills its own list, which is then appended to the shared batch.
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> markerShapes = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    this.DrawSmithChartAxisEventMarker(eventMarker as SmithEventMarker, markerShapes, center);
                    allShapes.AddRange(markerShapes);
                }
            }
            if (allShapes.Count <= 0)
                return;
            this.m_rd.DrawRotatedStringBatch(allShapes, false);
        }

        /// <summary>
        /// Draws one marker at its pixel position plus its offset. With ClipInsideGraph, the point
        /// is converted with CoordsToUCValue and dropped when its SqSum is above 1.0. For example,
        /// (0.8, 0.7) gives 0.64 + 0.49 = 1.13, so that marker is not drawn.
        /// </summary>
        private void DrawSmithChartAxisEventMarker(
          SmithEventMarker marker,
          List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shapes,
          PointFloat center)
        {
            if (marker.IsDisposed)
                return;
            PointFloat position = marker.m_posPixel + global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPF(marker.m_offset).ToChartType();
            if (marker.ClipInsideGraph && (double) this.ViewSmith.CoordsToUCValue(position, false).ToPointFloat_Internal().SqSum() > 1.0)
                return;
            this.RenderEventMarker<PointShapeStyle>(position.X, position.Y, marker, 0, ref shapes, false, true, null);
            // After rendering, the top-left corner of m_rectSymbolPage0 is cut down to ints and
            // stored in m_iX and m_iY.
            marker.m_iX = (int) marker.m_rectSymbolPage0.X;
            marker.m_iY = (int) marker.m_rectSymbolPage0.Y;
        }

        /// <summary>
        /// Draws an annotation only when it is visible and its m_axisPolar is set. All shapes go
        /// out in one batch call, which is made even when the list is empty.
        /// </summary>
        private void DrawSmithAnnotations()
        {
            if (this.m_viewSmith.m_listAnnotations == null)
                return;
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shapes = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            foreach (AnnotationBase listAnnotation in this.m_viewSmith.m_listAnnotations)
            {
                if (listAnnotation != null)
                    listAnnotation.SetNewParent(this.m_viewSmith);
                if (listAnnotation.m_bVisible && listAnnotation.m_axisPolar != null)
                    this.DrawAnnotation(listAnnotation, ref shapes);
            }
            this.m_rd.DrawRotatedStringBatch(shapes, false);
        }

        /// <summary>
        /// Draws the legend frame first and then one entry per round series. Entries fill a grid of
        /// layout.RowCount by layout.ColumnCount cells: horizontal layouts go row by row and
        /// vertical layouts go column by column, and filling stops once the entries run out. The
        /// entry shapes are clipped to the legend content rectangle, and the clip is set to empty
        /// at the end.
        /// </summary>
        private void DrawSmithViewLegendBox(global::LegendBoxLayout layout)
        {
            // Nothing is drawn without a device, without a legend box, or when the box is hidden.
            if (this.m_rd == null || this.m_viewSmith.m_legendBox == null || !this.m_viewSmith.m_legendBox.m_bVisible)
                return;
            this.m_rd.EnableAntiAlias(false);
            LegendBoxRound legendBox = this.m_viewSmith.m_legendBox;
            if (legendBox != null)
                legendBox.SetNewParent(this.m_viewSmith);
            this.DrawLegendBox(legendBox, layout.X, layout.Y, layout.Width, layout.Height, layout.Padding, false);
            // itemIndex walks the entry texts. seriesIndex walks objectList and moves forward only
            // when an entry reports flag as true, so a category-title entry that sets flag to
            // false does not use up a series.
            int seriesIndex = 0;
            List<ElvaRo.RenderingDefinitions.TextWithDimensions> items = new List<ElvaRo.RenderingDefinitions.TextWithDimensions>();
            List<object> objectList = new List<object>();
            int itemIndex = 0;
            List<RoundItemBase> list = this.m_viewSmith.GetChildsList();
            if (list.Count > 0)
            {
                // Only round series appear in the legend, ordered by their legend order index rather than by
                // their list position. The order of items in objectList must match the order of
                // items in the items list, because both are read by the same counters below.
                foreach (SeriesBaseRound item in ((IEnumerable<RoundItemBase>) list).Where<RoundItemBase>((Func<RoundItemBase, bool>) (roundItem => roundItem is SeriesBaseRound)).OrderBy<RoundItemBase, int>((Func<RoundItemBase, int>) (roundItem => roundItem.m_iLegendBoxOrderIndex)))
                {
                    // A disposed series ends the whole method at once, so only the frame has been
                    // drawn and the clip reset at the end is skipped.
                    if (item.IsDisposed)
                        return;
                    // Each entry starts as plain series text with an empty rectangle. Its position
                    // is worked out later, during the grid walk.
                    items.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(item.m_title.m_strTitleText, RectangleRD.Empty, false));
                    objectList.Add(item);
                }
                PointInt legendPosition = new PointInt();
                if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // The scroll-bar values shift the entry positions. A missing scroll bar counts
                    // as 0.
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int) legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int) legendBox.m_verticalScrollBar.Value : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shapes = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    // Row-major fill. With 2 rows, 3 columns and 4 entries, the cells used are
                    // (0,0), (0,1), (0,2) and (1,0). The break only leaves the current row, so any
                    // later rows break at once.
                    for (int row = 0; row < layout.RowCount; ++row)
                    {
                        for (int column = 0; column < layout.ColumnCount; ++column)
                        {
                            if (itemIndex < items.Count)
                            {
                                bool flag;
                                if (items[itemIndex].m_bCategoryTitle)
                                    this.AddLegendEntryLabel(legendBox, layout.X, layout.Y, column, row, layout.ColumnWidth, layout.ItemHeight, scrollX, scrollY, layout.Padding, layout.TitleFont, legendBox.m_colorCategory, items, itemIndex, out flag, shapes);
                                else {
                                    flag = true;
                                    ColorRD textColor = legendBox.m_colorSeriesTitle;
                                    // The series' own title colour replaces the legend's shared
                                    // colour only when m_bUseSeriesTitlesColors is set and the
                                    // object is a round series.
                                    if (legendBox.m_bUseSeriesTitlesColors)
                                    {
                                        SeriesBaseRound series = objectList[seriesIndex] as SeriesBaseRound;
                                        if (series != null)
                                            textColor = series.m_title.m_color;
                                    }
                                    int iMinX;
                                    int iMaxX;
                                    int iMinY1;
                                    int iMinY2;
                                    int iMaxY1;
                                    int iMaxY2;
                                    int iUnusedA;
                                    int iUnusedB;
                                    // Works out the X and Y bounds for cell (row, column), taking
                                    // padding and scroll into account, for the item draw call
                                    // below, and updates legendPosition.
                                    CalculateLegendEntryLayout(legendBox, layout.X, layout.Y, layout.Padding, scrollX, scrollY, row, column, layout.ItemHeight, layout.ColumnWidth, layout.TextHeight, false, false, out iMinX, out iMaxX, out iMinY1, out iMinY2, out iMaxY1, out iMaxY2, out iUnusedA, out iUnusedB, ref legendPosition);
                                    this.DrawLegendBoxItem(legendBox, objectList[seriesIndex], items[itemIndex].m_strText, textColor, layout.TitleFont, iMinY1, iMinY2, legendBox.m_iCheckBoxSize, iMaxY1, iMaxY2, legendBox.m_iIconWidth, legendBox.m_iIconHeight, iMinX, iMaxX, legendBox.m_bShowCheckboxes, ref shapes);
                                }
                                if (flag)
                                    ++seriesIndex;
                                ++itemIndex;
                            }
                            else
                                break;
                        }
                    }
                    RectangleRD rect = GetLegendContentRectangle(legendBox, false);
                    // The batch is drawn only into a non-empty content rectangle. The previous
                    // clip is restored afterwards so later drawing is not limited to the legend.
                    if ((double) rect.Height > 0.0 && (double) rect.Width > 0.0)
                    {
                        RectangleRD rectangleRd = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(rect);
                        this.m_rd.DrawRotatedStringBatch(shapes, false);
                        this.m_rd.SetClipRect(rectangleRd);
                    }
                }
                else if (legendBox.m_layout == LegendBoxLayout.Vertical || legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int scrollX = legendBox.m_horizontalScrollBar != null ? (int) legendBox.m_horizontalScrollBar.Value : 0;
                    int scrollY = legendBox.m_verticalScrollBar != null ? (int) legendBox.m_verticalScrollBar.Value : 0;
                    List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shapes = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    // Column-major fill. With 2 rows, 3 columns and 4 entries, the order is (0,0),
                    // (1,0), (0,1), (1,1).
                    for (int column = 0; column < layout.ColumnCount; ++column)
                    {
                        for (int row = 0; row < layout.RowCount; ++row)
                        {
                            if (itemIndex < items.Count)
                            {
                                bool flag;
                                if (items[itemIndex].m_bCategoryTitle)
                                    this.AddLegendEntryLabel(legendBox, layout.X, layout.Y, column, row, layout.ColumnWidth, layout.ItemHeight, scrollX, scrollY, layout.Padding, layout.TitleFont, legendBox.m_colorCategory, items, itemIndex, out flag, shapes);
                                else {
                                    flag = true;
                                    ColorRD textColor = legendBox.m_colorSeriesTitle;
                                    if (legendBox.m_bUseSeriesTitlesColors)
                                    {
                                        SeriesBaseRound series = objectList[seriesIndex] as SeriesBaseRound;
                                        if (series != null)
                                            textColor = series.m_title.m_color;
                                    }
                                    int iMinX;
                                    int iMaxX;
                                    int iMinY1;
                                    int iMinY2;
                                    int iMaxY1;
                                    int iMaxY2;
                                    int iUnusedA;
                                    int iUnusedB;
                                    // The vertical branch uses CalculateLegendItemLayout rather
                                    // than the horizontal branch's method. It then widens iMaxX by
                                    // 3 and moves iMinY2 and iMaxY2 down one pixel before drawing.
                                    CalculateLegendItemLayout(legendBox, layout.X, layout.Y, layout.Padding, scrollX, scrollY, row, column, layout.ItemHeight, layout.ColumnWidth, layout.TextHeight, false, false, out iMinX, out iMaxX, out iMinY1, out iMinY2, out iMaxY1, out iMaxY2, out iUnusedA, out iUnusedB, ref legendPosition);
                                    iMaxX += 3;
                                    ++iMinY2;
                                    ++iMaxY2;
                                    this.DrawLegendBoxItem(legendBox, objectList[seriesIndex], items[itemIndex].m_strText, textColor, layout.TitleFont, iMinY1, iMinY2, legendBox.m_iCheckBoxSize, iMaxY1, iMaxY2, legendBox.m_iIconWidth, legendBox.m_iIconHeight, iMinX, iMaxX, legendBox.m_bShowCheckboxes, ref shapes);
                                }
                                if (flag)
                                    ++seriesIndex;
                                ++itemIndex;
                            }
                            else
                                break;
                        }
                    }
                    RectangleRD rect = GetLegendContentRectangle(legendBox, false);
                    if ((double) rect.Height > 0.0 && (double) rect.Width > 0.0)
                    {
                        RectangleRD rectangleRd = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(rect);
                        this.m_rd.DrawRotatedStringBatch(shapes, false);
                        this.m_rd.SetClipRect(rectangleRd);
                    }
                }
            }
            this.m_rd.SetClipRect(RectangleRD.Empty);
        }

        /// <summary>
        /// Draws one complete XY frame. It returns after the background when there is no view, no X
        /// axis or no Y axis. It also stops early, after refreshing the Y axes, when the graph
        /// rectangle is empty, when UpdateZoomPanAspectRatio reports true, or when no X axis has a
        /// visible range. Only a frame that is fully drawn reaches the flag resets at the end, so
        /// the relayout triggers stay set until one succeeds.
        /// </summary>
        private void DrawXYChart()
        {
            this.m_rd.InitializeXYDraw();
            this.DrawBackground();
            if (this.m_viewXY == null)
                return;
            // A view owned by another chart is re-parented to this one before its lists are read.
            if (this.m_viewXY.OwnerChart != this)
                this.m_viewXY.SetNewParent(this);
            if (this.m_viewXY.m_listXAxes == null || this.m_viewXY.m_listXAxes.Count < 1 || this.m_viewXY.m_listYAxes == null || this.m_viewXY.m_listYAxes.Count < 1)
                return;
            // rbjfj and rbjfp are read once here, so both UpdateViewXYState and LayoutViewXYAxes
            // get the same values even if the fields change in between.
            int cachedValueA = this.rbjfj;
            int cachedValueB = this.rbjfp;
            bool marginsChanged = false;
            bool sizeChanged = false;
            YAxesLayout yAxesLayout;
            AxisLayout axisLayout;
            bool autoAdjust;
            bool previousAutoAdjust;
            this.UpdateViewXYState(ref marginsChanged, ref sizeChanged, cachedValueA, cachedValueB, out yAxesLayout, out axisLayout, out autoAdjust, out previousAutoAdjust);
            this.rbjct.rbllo(this.m_viewXY, this.rbjbe, this.rbixd, this.rbixc, 5, this.rbjaj);
            // Because && binds tighter than ||, a full axis relayout happens when the size changed
            // with auto-adjust on, when auto-adjust differs from its previous value, or when rbluc
            // or rblud is set.
            if (sizeChanged && autoAdjust || previousAutoAdjust != autoAdjust || this.m_viewXY.rbluc || this.m_viewXY.rblud)
            {
                this.LayoutViewXYAxes(cachedValueA, cachedValueB, yAxesLayout, axisLayout, autoAdjust, true);
            }
            else
            {
                // Without a relayout, only the Y label formats are recomputed. If rbjex differs
                // afterwards, Debugger.Break is called, which stops an attached debugger.
                int marginBefore = this.rbjex;
                this.UpdateYAxesLabelFormats(this.rbjfn, axisLayout);
                if (marginBefore != this.rbjex)
                    Debugger.Break();
            }
            this.m_rd.SetMargins(this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginTop, this.m_viewXY.m_iMarginRight, this.m_viewXY.m_iMarginBottom);
            this.m_viewXY.rbluo = this.m_viewXY.GetMarginsRectangle();
            // rbluo is the rectangle inside the margins, and a width or height of zero or less
            // leaves no room to draw. The information message is sent only when margins are not
            // auto-adjusted and both rbixd and rbixc are above 1.
            if ((double) this.m_viewXY.rbluo.Width <= 0.0 || (double) this.m_viewXY.rbluo.Height <= 0.0)
            {
                if (this._featureNumbers[8] > (byte) 0)
                    this.rbjyz();
                this.m_viewXY.rbluo = this.m_viewXY.GetMarginsRectangle();
                if (!this.m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < this.rbixd && 1 < this.rbixc)
                    this.OnChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, (object) this, tawgm.rbqwg(76842), "", false, null);
                this.RefreshYAxes();
            }
            else
            {
                this.m_viewXY.rblum = this.m_viewXY.GetGraphSegmentInfo();
                // Saves the current axis counts, using 0 for a null list.
                this.m_viewXY.m_iPreviousTimerRoundYAxisCount = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;
                this.m_viewXY.m_iPreviousTimerRoundXAxisCount = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;
                this.m_viewXY.rblup = this.m_viewXY.rbluo;
                this.DrawGraphBackground();
                // Keeps the graph rectangle so rbluo can be restored to it near the end of the
                // frame.
                RectangleRD rectangleRd = this.m_viewXY.rbluo;
                this.m_viewXY.graphArea = rectangleRd;
                this.m_viewXY.RenderMarginBorder(this.m_rd, true);
                // When this returns true, the frame ends after refreshing the Y axes, before any
                // grid, series or axis drawing.
                if (this.UpdateZoomPanAspectRatio())
                {
                    this.RefreshYAxes();
                }
                else
                {
                    // Every X axis lays out its segments. Drawing goes on only if at least one of
                    // them has a non-empty ListVisibleRangePage0.
                    bool hasTicks = false;
                    if (this.m_viewXY.m_listXAxes != null)
                    {
                        foreach (AxisX listXAxis in this.m_viewXY.m_listXAxes)
                        {
                            listXAxis.LayoutSegments(this.m_viewXY, this.rbixd, this.rbixc, this.rbjex, this.rbjey, this.rbjez, this.rbjfa);
                            if (listXAxis.m_segments.ListVisibleRangePage0 != null && 0 < listXAxis.m_segments.ListVisibleRangePage0.Count)
                                hasTicks = true;
                        }
                    }
                    if (!hasTicks)
                    {
                        this.RefreshYAxes();
                    }
                    else
                    {
                        // Image layers ordered BeforeAxisGrid are drawn first, so everything after
                        // them paints on top.
                        if (this.m_viewXY.m_listImageLayers != null && this._featureNumbers[8] > (byte) 0)
                            this.RenderImageLayers(ImageLayerRenderingOrder.BeforeAxisGrid);
                        bool renderSeriesNormally = true;
                        // The map is refreshed only when its type is not Off, but tiles and
                        // geometry are drawn in either case. A non-negative
                        // m_iRenderIntensitySeriesBeforeLayerIndex draws the geometry mixed with
                        // intensity series and sets renderSeriesNormally to false. That changes
                        // how the X axis areas are rendered and turns on DrawMapXAxisBeforeLayers.
                        if (this.m_viewXY.m_map != null && this._featureNumbers[9] > 0)
                        {
                            if (this.m_viewXY.m_map.m_mapType != global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off)
                            {
                                // The |= keeps rbose set if it already was. It is cleared later in
                                // this frame, but only when the full set of map conditions holds.
                                this.m_viewXY.m_map.rbose |= this.UpdateZoomPanAspectRatio();
                                this.m_viewXY.m_map.UpdateBackgroundList();
                                this.CheckMapDDFreeingStatus();
                                this.RefreshMap();
                            }
                            this.m_viewXY.m_map.CreateTiles(this.rbixd, this.rbixc);
                            this.DrawBackgroundTiledMaps(false);
                            if (this.m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
                                this.DrawMapGeometry();
                            else
                            {
                                renderSeriesNormally = false;
                                this.DrawMapGeometryWithIntensitySeries(true);
                            }
                            this.DrawBackgroundTiledMaps(true);
                            this.DrawMapFooter(true);
                        }
                        // The Y label formats are recomputed again only when at least one axis in
                        // rbjfn is hidden.
                        if (0 < this.rbjfn.Count && !this.rbjfn.TrueForAll((Predicate<AxisY>) (v => v.m_bVisible)))
                            this.UpdateYAxesLabelFormats(this.rbjfn, axisLayout);
                        this.m_viewXY.m_autoLabelLocator.ClearNonMovableItems();
                        // All drawing from here until the clip is cleared is limited to rblup, the
                        // graph rectangle saved for this frame.
                        this.m_rd.SetClipRect(this.m_viewXY.rblup);
                        if (this.m_viewXY.m_listXAxes != null)
                        {
                            foreach (AxisX listXAxis in this.m_viewXY.m_listXAxes)
                            {
                                // Triggering static grids marked m_bBehind are drawn here, before
                                // the series. The others are drawn after each axis area. A minor
                                // grid is drawn only when the major grid is visible.
                                if (listXAxis.m_enumScrollMode == XAxisScrollMode.Triggering && listXAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                                {
                                    if (listXAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && listXAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                                        this.DrawStaticXGridMinor(listXAxis);
                                    if (listXAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                                        this.DrawStaticXGridMajor(listXAxis);
                                }
                                if (!renderSeriesNormally && this._featureNumbers[9] > 0)
                                    this.DrawMapXAxisBeforeLayers(listXAxis);
                            }
                        }
                        // noSweeping stays true only when no X axis uses Sweeping mode. The
                        // batched X-axis grid draw is used only in that case.
                        bool noSweeping = true;
                        int xAxisCount = this.m_viewXY.m_listXAxes?.Count ?? 0;
                        for (int index = 0; index < xAxisCount; ++index)
                        {
                            if (this.m_viewXY.m_listXAxes[index].m_enumScrollMode == XAxisScrollMode.Sweeping)
                                noSweeping = false;
                        }
                        // Grid order decides whether the batched X grids and the DrawYAxes(false,
                        // true) pass come before the series areas (BehindSeries) or after them
                        // (FrontOfSeries).
                        if (this.m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
                        {
                            if (noSweeping)
                                this.DrawXAxisGridsInBatch(xAxisCount);
                            this.DrawYAxes(false, true);
                        }
                        IList<PointLineSeriesBase> allLineSeries = this.m_viewXY.GetAllLineSeries();
                        IList<HighLowSeriesBase> allHighLowSeries = this.m_viewXY.GetAllHighLowSeries();
                        // A line series in Blink mode drops its draw data when it is not idle or
                        // is highlighted, so that data is rebuilt when drawn.
                        foreach (PointLineSeriesBase pointLineSeriesBase in (IEnumerable<PointLineSeriesBase>) allLineSeries)
                        {
                            if (pointLineSeriesBase.m_mouseHighlight == Highlight.Blink && (pointLineSeriesBase.m_interactionState != UserInteractiveObject.InteractionState.Idle || pointLineSeriesBase.IsHighlighted()))
                                pointLineSeriesBase.FreeDrawData(false);
                        }
                        foreach (HighLowSeriesBase highLowSeriesBase in (IEnumerable<HighLowSeriesBase>) allHighLowSeries)
                        {
                            if (highLowSeriesBase.m_mouseHighlight == Highlight.Blink && highLowSeriesBase.m_interactionState != UserInteractiveObject.InteractionState.Idle || highLowSeriesBase.IsHighlighted())
                                highLowSeriesBase.FreeDrawData(false);
                        }
                        // Per-frame resets come before the series areas are rendered: band titles
                        // and band rectangle lists are emptied, m_bDraw2dDataValid is set on each
                        // band, rbnbs is set on each constant line, and each cursor's vertical
                        // line rectangle is set to (-1, -1, 0, 0).
                        this.m_viewXY.m_listBandTitles.Clear();
                        if (this.m_viewXY.m_listBands != null)
                        {
                            foreach (Band listBand in this.m_viewXY.m_listBands)
                            {
                                listBand.m_bDraw2dDataValid = true;
                                if (listBand.m_rectsInActiveRange != null)
                                    listBand.m_rectsInActiveRange.Clear();
                                if (listBand.m_rectsOutOfActiveRange != null)
                                    listBand.m_rectsOutOfActiveRange.Clear();
                            }
                        }
                        if (this.m_viewXY.m_listConstantLineSeries != null)
                        {
                            foreach (ConstantLine constantLine in this.m_viewXY.m_listConstantLineSeries)
                                constantLine.rbnbs = true;
                        }
                        if (this.m_viewXY.m_listCursors != null)
                        {
                            foreach (LineSeriesCursor listCursor in this.m_viewXY.m_listCursors)
                                listCursor.m_rectVerticalLine = new RectangleRD(-1f, -1f, 0.0f, 0.0f);
                        }
                        this.CollectVisibleAnnotations();
                        // The white rbjem rectangle is built from rblup only while it is null,
                        // then kept and reused in later frames.
                        if (this.rbjem == null)
                            this.m_rd.MakeRectangle(this.m_viewXY.rblup, 0.0, ColorRD.White, ColorRD.White, ref this.rbjem);
                        bool anyScrolling = false;
                        // rbixo and rbixp take copies of rbjex and rbjez before the axis areas are
                        // rendered.
                        this.rbixo = this.rbjex;
                        this.rbixp = this.rbjez;
                        if (this.m_viewXY.m_listImageLayers != null && this._featureNumbers[8] > 0)
                            this.RenderImageLayers(ImageLayerRenderingOrder.AfterAxisGrid);
                        // First pass over the X axes, with the last argument false. anyScrolling
                        // becomes true if any axis has a scroll mode other than None, and it is
                        // later passed to the auto-located series titles.
                        for (int index = 0; index < xAxisCount; ++index)
                        {
                            AxisX listXAxis = this.m_viewXY.m_listXAxes[index];
                            bool isSweeping = listXAxis.m_enumScrollMode == XAxisScrollMode.Sweeping;
                            anyScrolling |= listXAxis.m_enumScrollMode != XAxisScrollMode.None;
                            this.RenderXAxisArea(renderSeriesNormally, noSweeping, index, listXAxis, isSweeping, false);
                            if (listXAxis.m_triggering != null && listXAxis.m_triggering.m_staticXGridMajorOptions != null && listXAxis.m_triggering.m_staticXGridMajorOptions.m_bVisible)
                            {
                                if (listXAxis.m_triggering.m_staticXGridMinorOptions.m_bVisible && !listXAxis.m_triggering.m_staticXGridMinorOptions.m_bBehind)
                                    this.DrawStaticXGridMinor(listXAxis);
                                if (!listXAxis.m_triggering.m_staticXGridMajorOptions.m_bBehind)
                                    this.DrawStaticXGridMajor(listXAxis);
                            }
                        }
                        // Second margin border pass, this time with false, drawn after the series.
                        // The first pass, with true, came right after the graph background.
                        this.m_viewXY.RenderMarginBorder(this.m_rd, false);
                        if (this.m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
                        {
                            if (noSweeping)
                                this.DrawXAxisGridsInBatch(xAxisCount);
                            this.DrawYAxes(false, true);
                        }
                        // The X axes and then the Y axes are drawn, and then the clip is cleared
                        // before the series titles and zoom rectangles.
                        this.DrawXAxes(true);
                        this.DrawYAxes(true, false);
                        this.m_rd.SetClipRect(RectangleRD.Empty);
                        this.RefreshYAxes();
                        if (this.m_viewXY.m_listXAxes != null)
                        {
                            // Once the axes are drawn, m_bScrolled is cleared on every X axis.
                            foreach (AxisX listXAxis in this.m_viewXY.m_listXAxes)
                                listXAxis.m_bScrolled = false;
                        }
                        RectangleRD rectangleRd1 = this.m_rd.GetClipRect();
                        this.m_rd.SetClipRect(rectangleRd1);
                        if (this._featureNumbers[8] > 0)
                        {
                            this.DrawSeriesTitles();
                            this.DrawAutoLocatedSeriesTitles(anyScrolling);
                        }
                        // Zoom rectangles are shown only while the view is in RectangleZooming.
                        // The zoom-out rectangle also needs a right-to-left action other than Off.
                        // Both use m_ddZoomRect, and the zoom-out rectangle adds
                        // m_ddZoomRectCross.
                        if (this.m_viewXY.ZoomPanStateInternal == ZoomPanState.RectangleZooming)
                        {
                            if (this.m_viewXY.m_rectZoom != RectangleRD.Empty)
                            {
                                if (this.m_viewXY.m_zoomPanOptions.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                                    this.FillShape(this.m_viewXY.m_rectZoom, this.m_viewXY.m_zoomPanOptions.m_zoomRectFill, true, this.m_viewXY.rbluo);
                                this.m_rd.DrawWithDrawData(this.m_viewXY.m_ddZoomRect);
                            }
                            if (this.m_viewXY.m_rectZoomOut != RectangleRD.Empty && this.m_viewXY.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.Off)
                            {
                                if (this.m_viewXY.m_zoomPanOptions.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                                    this.FillShape(this.m_viewXY.m_rectZoomOut, this.m_viewXY.m_zoomPanOptions.m_zoomOutRectFill, true, this.m_viewXY.rbluo);
                                this.m_rd.DrawWithDrawData(this.m_viewXY.m_ddZoomRect);
                                this.m_rd.DrawWithDrawData(this.m_viewXY.m_ddZoomRectCross);
                            }
                        }
                        // Restores rbluo to the graph rectangle saved earlier in this frame.
                        this.m_viewXY.rbluo = rectangleRd;
                        // rbjed and the map's rbose are cleared only when the device is valid and
                        // the map has its X axis, its Y axis and its layers.
                        if (this.m_rd != null && this.m_rd.IsValidDevice() && this.m_viewXY != null && this.m_viewXY.m_listYAxes != null && this.m_viewXY.m_listXAxes != null && this.m_viewXY.m_map != null && this.m_viewXY.m_map.m_axisX != null && this.m_viewXY.m_map.m_axisY != null && this.m_viewXY.m_map.m_aLayers != null)
                        {
                            this.rbjed = false;
                            this.m_viewXY.m_map.rbose = false;
                        }
                        if (this.m_viewXY.m_listXAxes != null)
                        {
                            // Second pass over the X axis areas, this time with the last argument
                            // true, after the axes, titles and zoom rectangles.
                            for (int index = 0; index < xAxisCount; ++index)
                            {
                                AxisX listXAxis = this.m_viewXY.m_listXAxes[index];
                                this.RenderXAxisArea(renderSeriesNormally, noSweeping, index, listXAxis, listXAxis.m_enumScrollMode == XAxisScrollMode.Sweeping, true);
                            }
                        }
                        if (this._featureNumbers[8] > 0)
                            this.rbjyz();
                        // The data cursor is updated at the mouse point rjped only when it exists
                        // and is visible, rbjdj is set, and the device is valid.
                        if (this.m_rd != null && this.m_rd.IsValidDevice() && this.m_viewXY != null && this.m_viewXY.m_dataCursor != null && this.m_viewXY.m_dataCursor.m_bVisible && this.rbjdj)
                        {
                            PointFloat mouse = new PointFloat((float) this.rjped.X, (float) this.rjped.Y);
                            this.m_viewXY.m_dataCursor.SetNewParent(this.m_viewXY);
                            this.UpdateDataCursor(this.m_viewXY.m_dataCursor, mouse, true);
                        }
                        this.RenderCustomMessage(this.m_viewXY);
                        // End-of-frame state: the resizing flag is cleared and the margins-changed
                        // notification is raised.
                        this.m_viewXY.m_bResizing = false;
                        this.m_viewXY.OnMarginsChanged();
                        this.rbiwh = false;
                        if (this.m_viewXY.m_listXAxes != null)
                        {
                            foreach (AxisX listXAxis in this.m_viewXY.m_listXAxes)
                            {
                                // Each X axis runs rbqcj and has its rbmdm cleared. The Y axes
                                // below get the same treatment.
                                listXAxis.rbqcj();
                                listXAxis.rbmdm = false;
                            }
                        }
                        if (this.m_viewXY.m_listYAxes != null)
                        {
                            foreach (AxisY listYAxis in this.m_viewXY.m_listYAxes)
                            {
                                listYAxis.rbqcj();
                                listYAxis.rbmdm = false;
                            }
                        }
                        // Clearing rbluc and rblud removes two of the triggers that force a full
                        // axis relayout on the next frame.
                        this.m_viewXY.rbluc = false;
                        this.m_viewXY.rblud = false;
                        // Stores this frame's largest Y label width and X label height in rblvk
                        // and rblvj, and this frame's autoAdjust value in axisLayout.rblrm.
                        this.m_viewXY.rblvk = this.m_viewXY.m_iLastYAxisLabelWidthMax;
                        this.m_viewXY.rblvj = this.m_viewXY.m_iLastXAxisLabelHeightMax;
                        if (axisLayout != null)
                            axisLayout.rblrm = autoAdjust;
                    }
                }
            }
        }

        /// <summary>
        /// For each Y axis, stores its positioning settings and recomputes the largest label height
        /// when that value is negative or no major grid has been created yet. It then clears the
        /// cached top and height so the segment height is measured fresh. From that height, the
        /// label text format and major grid values are derived. The tick format starts as "0", and
        /// the time and number formats start from the axis's own settings.
        /// </summary>
        private void UpdateYAxesLabelFormats(AxisYList yAxes, AxisLayout axisLayout)
        {
            foreach (AxisY axisY in yAxes)
            {
                axisY.StorePositioningSettings();
                if (axisY.m_fValueLabelMaxSize < 0.0 || axisY.m_aCreatedMajorGrid == null)
                    axisY.CalculateMaxLabelHeight(true);
                axisY.m_bCachedTopAndHeight = false;
                float segmentTop;
                float segmentHeight;
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                string tickTextFormat = "0", timeFormat = axisY.m_strLabelsTimeFormat, autoLabelsFormat = axisY.m_strLabelsNumberFormat;
                axisY.CalculateLabelTextFormatAndMajorGridValues(segmentHeight, ref tickTextFormat, ref timeFormat, ref autoLabelsFormat, this.rbjbe);
            }
        }
    }
}
