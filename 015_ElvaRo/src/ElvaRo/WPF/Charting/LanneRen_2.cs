/*
 * Draws polygon series and line collections through the GDI renderer m_rdGDI, builds stencil
 * geometry for clip areas, prunes polygon points that lie outside the margins, and lays out series
 * and Y axis titles as BatchTextDrawItem objects. DrawPolygonSeriesGDI filters the view's polygon
 * series by layer, axis and visibility, masks each one with the rectangles from
 * MakeClipAreasDrawDataGDI, fills and outlines it, and then either hands its title to the auto
 * label locator or adds it to m_listPolygonSeriesTitles. DrawPolygonSeriesTitleGDI later draws
 * such a title item. It reads rbnax and m_rectDraw, which DrawPolygonSeriesGDI sets, and it resets
 * m_rectTextMeasured to empty so that the next frame measures again. DrawLineCollectionsGDI uses
 * the same clip and stencil steps for line collections, whose draw data it rebuilds for pass 0 or
 * 1. AddYAxisTitleToTextBatch places a Y axis title and appends its shadow items and the title
 * itself to a shared text list.
 */
using System.Linq;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region private

        /// <summary>
        /// Draws, for one X axis and one layer, each polygon series bound to that axis and places
        /// its title. The series' Y axis segment limits the clip when the layout is stacked or
        /// segmented, and the series' clip areas are cut out of a stencil before the fill and
        /// border are drawn. Invisible, empty or undrawable series have their titles removed from
        /// the auto label locator. An axis index that cannot be resolved throws ChartException,
        /// which stops drawing for every series after it.
        /// </summary>
        private void DrawPolygonSeriesGDI(ElvaRo.WPF.Charting.Axes.AxisX axisX, global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter layer, double minX, double maxX, int pass, ElvaRo.RenderingDefinitions.RectangleRD graphArea)
        {
            if (layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind)
            {
                // The label list is cleared only on the Behind layer, so titles added on the other
                // layer collect in the same list.
                m_viewXY.m_listPolygonSeriesTitles.Clear();
            }
            // A null or empty series list returns here, after the Behind layer has already cleared
            // the title list.
            if ((m_viewXY.m_listPolygonSeries != null ? m_viewXY.m_listPolygonSeries.Count : 0) < 1)
            {
                return;
            }
            // graphArea is reassigned for each series and may be narrowed to one Y segment, so
            // this copy restores the full area and keeps one series' segment clip from reaching
            // the next series.
            ElvaRo.RenderingDefinitions.RectangleRD fullArea = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Location, graphArea.Size);
            // Layered is the default when the view has no axis layout object, so segment clipping
            // is then never applied.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // With m_bApplyZIndex set, the series are drawn in ascending m_iZIndex, so a higher
            // index paints later and over lower ones. OrderBy is stable, so equal indexes keep
            // their list order. ToList takes a snapshot of that order for the loop.
            foreach (ElvaRo.WPF.Charting.SeriesXY.PolygonSeries series in m_viewXY.m_bApplyZIndex ?
                m_viewXY.m_listPolygonSeries.OrderBy(x => x.m_iZIndex).ToList() :
                m_viewXY.m_listPolygonSeries)
            {
                // A negative axis index is skipped before axis assignment, so such a series never
                // causes the ChartException below.
                if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                // A series for which CanHighlight(m_viewXY) returns false is given this view as
                // its new parent before its axes are assigned.
                if (!series.CanHighlight(m_viewXY))
                {
                    series.SetNewParent(m_viewXY);
                }
                // Assignment resolves the stored axis indexes into m_axisX and m_axisY. A failure
                // throws and ends drawing for all series that follow.
                if (!m_viewXY.AssignSeriesXAxis(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(68971), false);
                }
                if (!m_viewXY.AssignSeriesYAxis(series))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(68821), false);
                }
                if (series.m_axisX == null || series.m_axisY == null)
                {
                    continue;
                }
                // Each series is drawn on exactly one layer: behind series only on Behind, and all
                // others on the other layer.
                if (layer == global::ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.Behind)
                {
                    if (series.m_bBehind == false)
                    {
                        continue;
                    }
                }
                else
                {
                    if (series.m_bBehind == true)
                    {
                        continue;
                    }
                }
                // Removing the title keeps the auto label locator from placing a label for a
                // series that is not drawn.
                if (series.m_bVisible == false)
                {
                    m_viewXY.m_autoLabelLocator.RemoveTitle(series.m_title);
                    continue;
                }
                // The before-rendering event is raised for every visible series on this layer,
                // including series on other X axes, before the axis test. A handler that sets
                // isEmpty to true skips drawing for this series.
                bool isEmpty = false;
                series.RaiseBeforeSeriesRenderingEvent(ref isEmpty);
                if (series.m_axisX != axisX || isEmpty == true)
                {
                    continue;
                }
                ElvaRo.WPF.Charting.Axes.AxisY axisY = series.m_axisY;
                graphArea = fullArea;
                // The segment top and height, in pixels, are used three times: to narrow the clip,
                // in the rbmkd call, and to convert Y clip areas in MakeClipAreasDrawDataGDI.
                axisY.GetGraphSegmentTopAndHeight(out float topPix, out float heightPix);
                // Only the Stacked and Segmented layouts narrow the clip to the axis segment.
                // Example: full area top 40 and height 400, segment top 240.7 and height 200 gives
                // (Left, 240, Width, 200), because the int cast truncates. Intersecting with
                // fullArea keeps the result inside the full area.
                if (series.m_bLimitYToStackSegment)
                {
                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                    {
                        graphArea = new ElvaRo.RenderingDefinitions.RectangleRD(fullArea.Left, (int)topPix, fullArea.Width, (int)heightPix);
                        graphArea.Intersect(fullArea);
                    }
                }
                // rbmkd gets the segment geometry and the visible X range before rbnlp, rbnwq,
                // rbnwt, rbnwo and rbnwr are read below.
                series.rbmkd(topPix, heightPix, minX, maxX, 0, m_viewXY.rblup);
                series.m_bCurrentStateChanged = true;
                // boundsIndex selects the rbnwo rectangle that the title alignment below is
                // measured from.
                int boundsIndex = series.rbnlp();
                // When rbnwq is false, nothing is drawn for the series and its title is removed
                // from the auto label locator.
                if (series.rbnwq)
                {
                    // Depending on rbjfw.m_destination, the graph area clip is set either before or after
                    // the clip-area mask.
                    bool setClipFirst = (rbjfw.m_destination != global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
                    if (setClipFirst)
                    {
                        m_rdGDI.SetClipRect(graphArea);
                    }
                    // The stencil is cleared first so that a mask left by an earlier series does
                    // not apply. A white rectangle from the origin, rbixd wide and rbixc high, is
                    // added to the stencil, and the clip area rectangles are then excluded from
                    // it, so the fill and border are held out of the clip areas.
                    if (series.m_aClipAreas != null)
                    {
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipShape = MakeClipAreasDrawDataGDI(series, minX, maxX, topPix, heightPix);
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi maskRect = m_rdGDI.MakeRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, rbixd, rbixc), 0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, 0);
                        m_rdGDI.ClearStencil();
                        m_rdGDI.AddDrawDataToStencil(maskRect);
                        m_rdGDI.ExcludeDrawDataFromStencil(clipShape);
                        m_rdGDI.ApplyStencil();
                    }
                    if (!setClipFirst)
                    {
                        m_rdGDI.SetClipRect(graphArea);
                    }
                    // With a null or empty point array, neither fill nor border is drawn, but the
                    // title is still laid out.
                    if (series.rbnwt != null && series.rbnwt.Length > 0)
                    {
                        if (series.m_fill.Style != RectFillStyle.None)
                        {
                            // With the None fill style, no fill is drawn; the border may still be
                            // drawn.
                            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi fillShape = new global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi(global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi.DDType.Polygon);
                            // Every style other than None is drawn here as one solid brush of
                            // m_fill.m_color. The draw data is disposed right after use, which
                            // also releases the brush it holds.
                            fillShape.AddPoints(series.rbnwt);
                            fillShape.m_brush = new System.Drawing.SolidBrush(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(series.m_fill.m_color));
                            m_rdGDI.DrawWithDrawData(fillShape, true);
                            fillShape.Dispose();
                        }
                        if (series.m_bBorderVisible)
                        {
                            // The border follows the same points as the fill, using the series
                            // line style.
                            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi borderShape = m_rdGDI.MakeLineDrawData(series.rbnwt, false, series.m_lineStyle, true);
                            m_rdGDI.DrawWithDrawData(borderShape, true);
                            borderShape.Dispose();
                        }
                    }
                    // The stencil is cleared after this series so that the mask does not affect
                    // the next series or later drawing.
                    if (series.m_aClipAreas != null)
                    {
                        m_rdGDI.ClearStencil();
                    }
                    if (series.m_title.m_bVisible)
                    {
                        // Auto placement needs both the title's own flag and the locator-wide
                        // flag.
                        bool autoPlace = (series.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement);
                        ElvaRo.WPF.Charting.Titles.PolygonSeriesTitle title = series.m_title;
                        Alignment verticalAlign = Alignment.Center;
                        Alignment horizAlign = Alignment.Center;
                        ElvaRo.RenderingDefinitions.PointFloat position = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                        bool outerBorder = (series.m_title.m_border.m_style == BorderType.Outer);
                        float borderWidth = (float)series.m_title.m_border.m_dWidth;
                        float posX = 0;
                        float posY = 0;
                        // horizAlign stays Center for every horizontal case, so the text is
                        // centred on the chosen X. With an Outer border, Left and Right are moved
                        // inward by the border width. Example: bounds Left 100 and Width 50 with a
                        // border of 2 gives Left 102, Right 148 and Center 125.
                        if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                        {
                            posX = series.rbnwo[boundsIndex].Left;
                            if (outerBorder == true)
                            {
                                posX += borderWidth;
                            }
                        }
                        else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                        {
                            posX = series.rbnwo[boundsIndex].Left + series.rbnwo[boundsIndex].Width;
                            if (outerBorder == true)
                            {
                                posX -= borderWidth;
                            }
                        }
                        else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                        {
                            posX = series.rbnwo[boundsIndex].Left + (series.rbnwo[boundsIndex].Width / 2);
                            horizAlign = Alignment.Center;
                        }
                        else if (series.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                        {
                            // CenterOfGravity takes its X and Y from rbnwr rather than from the
                            // bounds rectangle.
                            posX = series.rbnwr.X;
                            horizAlign = Alignment.Center;
                        }
                        // Top uses Far and Bottom uses Near vertical alignment, measured from the
                        // bounds edges. Example: Top 60 and Height 80 with an Outer border of 3
                        // gives Top 63, Bottom 137 and Center 100. A value that matches no case
                        // leaves posY at 0.
                        if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                        {
                            posY = series.rbnwo[boundsIndex].Top;
                            verticalAlign = Alignment.Far;
                            if (outerBorder == true)
                            {
                                posY += borderWidth;
                            }
                        }
                        else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                        {
                            posY = series.rbnwo[boundsIndex].Top + series.rbnwo[boundsIndex].Height;
                            verticalAlign = Alignment.Near;
                            if (outerBorder == true)
                            {
                                posY -= borderWidth;
                            }
                        }
                        else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                        {
                            posY = series.rbnwo[boundsIndex].Top + (series.rbnwo[boundsIndex].Height / 2);
                            verticalAlign = Alignment.Center;
                        }
                        else if (series.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                        {
                            posY = series.rbnwr.Y;
                            verticalAlign = Alignment.Center;
                        }
                        // The user offset is added after alignment. A dragged title replaces the
                        // whole position below, offset included.
                        posX += title.m_offset.m_iX;
                        posY += title.m_offset.m_iY;
                        position = new ElvaRo.RenderingDefinitions.PointFloat(posX, posY);
                        global::ElvaRo.RenderingDefinitions.SharedFont font = title.m_font;
                        // The size is measured only when it is empty. DrawPolygonSeriesTitleGDI resets it to empty
                        // after drawing, so each frame measures again.
                        if (title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
                        {
                            title.m_rectTextMeasured = rbjbe(title.m_strTitleText, font);
                        }
                        // For a dragged title, CalculateTitlePosition supplies the position and
                        // may change both alignments through ref. m_rectTextMeasured still holds
                        // the full-size measurement at this point.
                        if (title.m_bDraggedByUser == true)
                        {
                            position = CalculateTitlePosition(title, ref verticalAlign, ref horizAlign).ToRenderingType();
                        }
                        // The title is drawn at 90% of its font size, for example 10 becomes 9.
                        // The scaled font is stored in rbnax so that DrawPolygonSeriesTitleGDI
                        // uses the same font, and the text is measured again with it.
                        global::ElvaRo.RenderingDefinitions.SharedFont scaledFont = new global::ElvaRo.RenderingDefinitions.SharedFont(font, font.Size * 0.9f);
                        title.rbnax = scaledFont;
                        title.m_rectTextMeasured = rbjbe(title.m_strTitleText, scaledFont);
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, position, scaledFont, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)verticalAlign, title.m_dAngle, ref title.m_rectTextMeasured);
                        titleText.m_rectFTextMeasured = rbjbe(title.m_strTitleText, scaledFont);
                        // rbjol receives the item and the measuring function rbjbe. Its result is
                        // used as the centre of the title rectangle.
                        ElvaRo.RenderingDefinitions.PointFloat center = rbjol(titleText, rbjbe);
                        // The rectangle is centred on that point. Example: centre (200, 100) and
                        // measured size 60 by 20 gives (170, 90, 60, 20). m_rectDraw keeps it with
                        // truncated int values for the border fill.
                        ElvaRo.RenderingDefinitions.RectangleRD titleRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - (title.m_rectTextMeasured.Width / 2), center.Y - (title.m_rectTextMeasured.Height / 2), title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
                        title.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);
                        // Auto-placed titles go to the locator, which decides where they land.
                        // Dragged titles and titles with auto placement off are added to the list
                        // for direct drawing.
                        if (autoPlace == true && !title.m_bDraggedByUser)
                        {
                            m_viewXY.m_autoLabelLocator.AddItem(new global::ElvaRo.WPF.Charting.Titles.AutoLabelItem(titleText));
                        }
                        else
                        {
                            m_viewXY.m_listPolygonSeriesTitles.Add(titleText);
                        }
                    }
                    else
                    {
                        m_viewXY.m_autoLabelLocator.RemoveTitle(series.m_title);
                    }
                }
                else
                {
                    m_viewXY.m_autoLabelLocator.RemoveTitle(series.m_title);
                }
            }
        }

        /// <summary>
        /// Builds a RectList draw data item with one rectangle per visible clip area, in pixels. An
        /// X area becomes a strip across the full plot height, and a Y area becomes a band across
        /// the full width, inside the given axis segment. Returns null when there is no internal
        /// clip list, when an axis is missing, or when there are no clip areas. If every area falls
        /// outside the visible range, the item is returned with no points.
        /// </summary>
        private global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi MakeClipAreasDrawDataGDI(ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY series, double minX, double maxX, float segmentTop, float segmentHeight)
        {
            // The internal clip list is refreshed before it is read.
            series.UpdateInternalClipAreaList();
            if (series.m_aClipAreasInternal == null || series.m_axisX == null || series.m_axisY == null)
            {
                return null;
            }
            // The list is copied to an array, so the loop works on a snapshot of the clip areas.
            ClipArea[] clipAreas = series.m_aClipAreasInternal.ToArray();
            if (clipAreas == null || series.m_axisX == null || series.m_axisY == null)
            {
                return null;
            }
            int clipCount = clipAreas.Length;
            if (clipCount == 0)
            {
                return null;
            }
            double minY = series.m_axisY.m_dMinimum;
            double maxY = series.m_axisY.m_dMaximum;
            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawData = new global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi(global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi.DDType.RectList);
            // Both arrays are sized for the worst case, in which every area passes, with a begin
            // and an end value for each area.
            double[] xClip = new double[clipCount * 2];
            double[] yClip = new double[clipCount * 2];
            int i_xclip = 0;
            int i_yclip = 0;
            // The strip and band limits extend one pixel beyond rbluo on every side. Example:
            // rbluo Top 50 and Bottom 450 gives strips from y 49 to y 451.
            float top = m_viewXY.rbluo.Top - 1;
            float bottom = m_viewXY.rbluo.Bottom + 1;
            float left = m_viewXY.rbluo.Left - 1;
            float right = m_viewXY.rbluo.Right + 1;
            // Build new arrays consisting only of clipping areas that are visible
            for (int i = 0; i < clipCount; i++)
            {
                double begin = clipAreas[i].m_Begin;     // NOTE: in Double
                double end = clipAreas[i].m_End;         // NOTE: in Double
                ClipDirection direction = clipAreas[i].m_ClipDirection;
                if (direction == ClipDirection.X)
                {
                    // An area is skipped only when both ends lie on the same side outside the
                    // range. With minX 0 and maxX 10, [-5, -1] is skipped, but [-5, 20] and [12,
                    // 8] are kept.
                    if ((begin < minX && end < minX) || (begin > maxX && end > maxX))
                    {
                        continue;
                    }
                    xClip[i_xclip++] = begin;
                    xClip[i_xclip++] = end;
                }
                else if (direction == ClipDirection.Y)
                {
                    // Y areas use the same rule with the Y axis minimum and maximum.
                    if (begin < minY && end < minY)
                    {
                        continue;
                    }
                    if (begin > maxY && end > maxY)
                    {
                        continue;
                    }
                    yClip[i_yclip++] = begin;
                    yClip[i_yclip++] = end;
                }
            }
            float[] xConv = null;
            float[] yConv = null;
            // Both counters are always even, so the size equals i_xclip + i_yclip, which is two
            // points for each kept area.
            ElvaRo.RenderingDefinitions.PointFloat[] pointList = new ElvaRo.RenderingDefinitions.PointFloat[(((i_xclip + i_yclip) / 2) * 2)];
            int i_pnt = 0;
            if (i_xclip > 0)
            {
                // Trimming the unused tail means the conversion below sees only the kept values.
                if (i_xclip != clipCount * 2)
                {
                    System.Array.Resize(ref xClip, i_xclip);
                }
                // The ends are ordered after conversion, so x1 is never greater than x2, whether
                // begin and end came in reverse or the axis is reversed.
                xConv = series.m_axisX.ValuesToCoordsPx(xClip, minX, maxX);
                float x1, x2;
                for (int j = 0; j < i_xclip; j += 2)
                {
                    if (xConv[j] < xConv[j + 1])
                    {
                        x1 = xConv[j];
                        x2 = xConv[j + 1];
                    }
                    else
                    {
                        x1 = xConv[j + 1];
                        x2 = xConv[j];
                    }
                    ClampToClipLimits(ref x1, ref x2);
                    // Each X area is stored as the pair (x1, top), (x2, bottom), which spans the
                    // strip's full height.
                    pointList[i_pnt].X = x1;
                    pointList[i_pnt++].Y = top;
                    pointList[i_pnt].X = x2;
                    pointList[i_pnt++].Y = bottom;
                }
            }
            if (i_yclip > 0)
            {
                if (i_yclip != clipCount * 2)
                {
                    System.Array.Resize(ref yClip, i_yclip);
                }
                // Y values are converted inside the series' segment top and height, so the bands
                // line up with a stacked segment.
                yConv = series.m_axisY.ValuesToCoords(yClip, segmentTop, segmentHeight, false);
                float y1, y2;
                for (int k = 0; k < i_yclip; k += 2)
                {
                    if (yConv[k] < yConv[k + 1])
                    {
                        y1 = yConv[k];
                        y2 = yConv[k + 1];
                    }
                    else
                    {
                        y1 = yConv[k + 1];
                        y2 = yConv[k];
                    }
                    ClampToClipLimits(ref y1, ref y2);
                    // Each Y area is stored as the pair (left, y1), (right, y2), which spans the
                    // band's full width.
                    pointList[i_pnt].X = left;
                    pointList[i_pnt++].Y = y1;
                    pointList[i_pnt].X = right;
                    pointList[i_pnt++].Y = y2;
                }
            }
            drawData.m_points = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.PointFloat>(pointList);
            drawData.m_brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            return drawData;
        }

        /// <summary>
        /// Draws one polygon series title item: the bordered fill at m_rectDraw, then any shadow
        /// copies, then the text. All the text goes in one batch so that the shadows lie beneath
        /// the text. The item's m_objectRelated must be a PolygonSeries. m_rectTextMeasured is
        /// reset to empty at the end, which makes DrawPolygonSeriesGDI measure again on the next
        /// frame.
        /// </summary>
        private void DrawPolygonSeriesTitleGDI(ElvaRo.RenderingDefinitions.RectangleRD graphArea, global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText)
        {
            // Capacity 9 holds up to eight outline copies plus the main text.
            System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(9);
            ElvaRo.WPF.Charting.SeriesXY.PolygonSeries series = titleText.m_objectRelated as ElvaRo.WPF.Charting.SeriesXY.PolygonSeries;
            ElvaRo.RenderingDefinitions.PointFloat position = titleText.m_pnLocation;
            ElvaRo.WPF.Charting.Titles.PolygonSeriesTitle title = series.m_title;
            global::ElvaRo.RenderingDefinitions.Alignment vertAlign = titleText.m_enumVerticalAlign;
            global::ElvaRo.RenderingDefinitions.Alignment horizAlign = titleText.m_enumHorizontalAlign;
            ElvaRo.RenderingDefinitions.RectangleRD titleRect = title.m_rectDraw;
            float posX = position.X;
            float posY = position.Y;
            // rbnax is the 90% font that DrawPolygonSeriesGDI stored, so the shadows match the
            // main text size.
            global::ElvaRo.RenderingDefinitions.SharedFont font = title.rbnax;
            // The bordered fill is drawn before any text, so the text appears on top of it.
            RenderBorderedFill(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f).ToChartType(), title.m_fill, false, graphArea, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // A drop shadow is one copy of the text, offset by m_shadow.m_offset and drawn in
                // the title colour, added before the main text.
                ElvaRo.RenderingDefinitions.PointFloat shadowPos = new ElvaRo.RenderingDefinitions.PointFloat(posX + title.m_shadow.m_offset.m_iX, posY + title.m_shadow.m_offset.m_iY);
                if (title.m_bDraggedByUser == true)
                {
                    shadowPos = new ElvaRo.RenderingDefinitions.PointFloat(position.X + title.m_shadow.m_offset.m_iX, position.Y + title.m_shadow.m_offset.m_iY);
                }
                ElvaRo.RenderingDefinitions.RectangleRD shadowRect = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem shadowText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, shadowPos, font, title.m_color, horizAlign, vertAlign, title.m_dAngle, ref shadowRect);
                shadowText.m_rectFTextMeasured = rbjbe(title.m_strTitleText, font);
                texts.Add(shadowText);
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                ElvaRo.RenderingDefinitions.RectangleRD outlineRect;
                outlineRect = new ElvaRo.RenderingDefinitions.RectangleRD();
                if (title.m_bDraggedByUser == true)
                {
                    posX = position.X;
                    posY = position.Y;
                }
                // The x and y arrays pair up into the eight neighbouring pixel offsets, (1,-1),
                // (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1) and (0,-1). Drawn in the contrast
                // colour, they form a one-pixel outline around the text. All eight copies share
                // outlineRect by ref.
                int[] x = { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] y = { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int i = 0; i < 8; i++)
                {
                    ElvaRo.RenderingDefinitions.PointFloat outlinePos = new ElvaRo.RenderingDefinitions.PointFloat(posX + x[i], posY + y[i]);
                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem outlineText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title, title.m_strTitleText, outlinePos, font, title.m_shadow.m_contrastColor, horizAlign, vertAlign, title.m_dAngle, ref outlineRect);
                    outlineText.m_rectFTextMeasured = rbjbe(title.m_strTitleText, font);
                    texts.Add(outlineText);
                }
            }
            // The main text is added last, so it is drawn over its shadow or outline.
            texts.Add(titleText);
            m_rdGDI.DrawRotatedStringBatch(texts);
            title.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
        }

        /// <summary>
        /// Draws the line collections on the given layer whose X axis is axisX, using the draw data
        /// built for pass 0 or 1. A pass value other than 0 or 1 neither rebuilds nor selects any
        /// draw data, so nothing is drawn. A collection is also skipped when its statistics show
        /// that all its visible data lies outside the X range or the Y axis range.
        /// </summary>
        private void DrawLineCollectionsGDI(ElvaRo.WPF.Charting.Axes.AxisX axisX, double minX, double maxX, int pass, ElvaRo.RenderingDefinitions.RectangleRD graphArea, bool behind, bool reserved)
        {
            if ((m_viewXY.m_listLineCollections != null ? m_viewXY.m_listLineCollections.Count : 0) < 1)
            {
                return;
            }
            // allAxes stays false, so only collections bound to axisX pass the axis test below.
            bool allAxes = false;
            ElvaRo.RenderingDefinitions.RectangleRD fullArea = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.Location, graphArea.Size);
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            // As with polygon series, the order of the clip rectangle and the stencil depends on
            // rbjfw.m_destination.
            bool setClipFirst = (rbjfw.m_destination != global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
            m_rdGDI.SetClipRect(rbjgb);
            foreach (ElvaRo.WPF.Charting.SeriesXY.LineCollection collection in m_viewXY.m_bApplyZIndex ?
                m_viewXY.m_listLineCollections.OrderBy(x => x.m_iZIndex).ToList() :
                m_viewXY.m_listLineCollections)
            {
                // Assign all series to current View where the series lies
                if (collection != null)
                {
                    collection.SetNewParent(m_viewXY);
                }
                // The layer filter runs before axis assignment, so collections on the other layer
                // never throw here.
                if (collection.m_bBehind != behind)
                {
                    continue;
                }
                // Axis assignment runs before the visibility and index checks, so it is also
                // attempted for hidden collections.
                if (!m_viewXY.AssignSeriesXAxis(collection))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(68759), false);
                }
                if (!m_viewXY.AssignSeriesYAxis(collection))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::tawgm.rbqwg(68690), false);
                }
                if (!collection.m_bVisible
                    || collection.m_iAssignXAxisIndex < 0
                    || collection.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                // Null axes cause another re-parent to the view. A Y axis that is still null is
                // skipped further down.
                if (collection.m_axisX == null || collection.m_axisY == null)
                {
                    collection.SetNewParent(m_viewXY);
                }
                if (collection.m_axisX != axisX && !allAxes)
                {
                    continue;
                }
                ElvaRo.WPF.Charting.Axes.AxisY axisY = collection.m_axisY;
                if (axisY == null)
                {
                    continue;
                }
                graphArea = fullArea;
                axisY.GetGraphSegmentTopAndHeight(out float topPix, out float heightPix);
                // The segment rectangle is built from the float values directly, unlike the
                // int-truncated rectangle used for polygon series.
                if (collection.m_bLimitYToStackSegment)
                {
                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                    {
                        graphArea = new ElvaRo.RenderingDefinitions.RectangleRD(fullArea.Left, topPix, fullArea.Width, heightPix);
                        graphArea.Intersect(fullArea);
                    }
                }
                // A highlighted collection set to Blink has its draw data for this pass freed, and
                // rbixa is incremented once for each such collection.
                if (collection.IsHighlighted() && collection.m_mouseHighlight == Highlight.Blink)
                {
                    collection.FreeDrawData(pass, false);
                    this.rbixa++;
                }
                // Passes 0 and 1 each rebuild the draw data for the same X range. Their results
                // are read back as m_ddLines0GDI and m_ddLines1GDI.
                if (pass == 0)
                {
                    collection.RebuildDrawDataGDI(minX, maxX, 0);
                }
                else if (pass == 1)
                {
                    collection.RebuildDrawDataGDI(minX, maxX, 1);
                }
                bool outsideView = false;
                // The bounding test is used only when the statistics are valid. Otherwise the
                // collection is drawn. Example: VisibleXMax 5 with minX 10 marks it as outside.
                if (collection.m_stat.StatDataValid)
                {
                    if (collection.m_stat.VisibleXMax < minX || collection.m_stat.VisibleXMin > maxX || collection.m_stat.VisibleYMax < axisY.m_dMinimum || collection.m_stat.VisibleYMin > axisY.m_dMaximum)
                    {
                        outsideView = true;
                    }
                }
                if (!outsideView)
                {
                    global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi shape = null;
                    if (pass == 0 && collection.m_ddLines0GDI != null)
                    {
                        shape = collection.m_ddLines0GDI;
                    }
                    else if (pass == 1 && collection.m_ddLines1GDI != null)
                    {
                        shape = collection.m_ddLines1GDI;
                    }
                    if (shape != null)
                    {
                        if (setClipFirst)
                        {
                            m_rdGDI.SetClipRect(graphArea);
                        }
                        // Here the clip areas are excluded from the stencil without first clearing
                        // it or adding a mask rectangle. The stencil is disabled after drawing
                        // rather than cleared.
                        if (collection.m_aClipAreas != null)
                        {
                            // The segment is read again from collection.m_axisY to get the segment
                            // top and height for the clip area conversion.
                            collection.m_axisY.GetGraphSegmentTopAndHeight(out topPix, out heightPix);
                            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clipShape = MakeClipAreasDrawDataGDI(collection, minX, maxX, topPix, heightPix);
                            m_rdGDI.ExcludeDrawDataFromStencil(clipShape);
                            m_rdGDI.ApplyStencil();
                        }
                        if (!setClipFirst)
                        {
                            m_rdGDI.SetClipRect(graphArea);
                        }
                        m_rdGDI.DrawWithDrawData(shape, true);
                        if (collection.m_aClipAreas != null)
                        {
                            m_rdGDI.DisableStencil();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for a null or empty array. Otherwise the points are pruned against the
        /// margins by OptimizePolygon and filled with a solid brush of fill.m_color.
        /// </summary>
        private global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi MakePolygonAreaGDI(ElvaRo.RenderingDefinitions.PointFloat[] points, Fill fill)
        {
            if (points == null || points.Length < 1)
            {
                return null;
            }
            global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi drawData = new global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi(global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi.DDType.Polygon);
            ElvaRo.RenderingDefinitions.PointFloat[] optimizedPoints = OptimizePolygon(points);
            drawData.AddPoints(optimizedPoints);
            drawData.m_brush = new System.Drawing.SolidBrush(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(fill.m_color));
            return drawData;
        }

        /// <summary>
        /// Walks the points against the rectangle inside the view margins. A point inside is kept
        /// unless it equals the last kept point. A run of points beyond one edge collapses to the
        /// run's first and last points. Example: if points 2 to 5 are left of the margin and point
        /// 6 is inside, the result gets 2, 5 and then 6. The loop stops before index last, so the
        /// final point enters the result only as the far end of an outside run.
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat[] OptimizePolygon(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            int last = points.Length - 1;
            ElvaRo.RenderingDefinitions.PointFloat reference = points[last]; // use end point as reference point if we don't have any ok points in beginning
            System.Collections.Generic.List<ElvaRo.RenderingDefinitions.PointFloat> result = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.PointFloat>(last + 1);
            int count = 0;
            // The bounds are the margins, with right and bottom measured back from rbixd and
            // rbixc.
            int left = m_viewXY.m_iMarginLeft;
            int top = m_viewXY.m_iMarginTop;
            int right = rbixd - m_viewXY.m_iMarginRight;
            int bottom = rbixc - m_viewXY.m_iMarginBottom;
            bool atStart = true;
            for (int i = 0; i < last; i++)
            {
                bool skipped = false;
                ElvaRo.RenderingDefinitions.PointFloat point = points[i];
                int next = i + 1;
                ElvaRo.RenderingDefinitions.PointFloat nextPoint = points[next];
                if (point.X < left)
                {
                    skipped = false;
                    // next advances while the following point is beyond the same edge. skipped
                    // records whether it moved at all.
                    while (nextPoint.X < left && next < last)
                    {
                        next++;
                        nextPoint = points[next];
                        skipped = true;
                    }
                    // This runs only when the first examined point is outside. It walks back from
                    // the end over the trailing points that are beyond the same edge, lowering
                    // last, then raises last by 3 and caps it at Length - 1.
                    if (atStart)
                    {
                        {
                            bool moved = false;
                            while (reference.X < left && count < last)
                            {
                                reference = points[last--];
                                moved = true;
                            }
                            if (moved)
                            {
                                last = last + 3;
                            }
                        }
                        if (points.Length <= last)
                        {
                            last = points.Length - 1; // safety
                        }
                        atStart = false;     // DISABLE
                    }
                }
                else if (point.Y < top)
                {
                    skipped = false;
                    while (nextPoint.Y < top && next < last)
                    {
                        next++;
                        nextPoint = points[next];
                        skipped = true;
                    }
                    if (atStart)
                    {
                        {
                            bool moved = false;
                            while (reference.Y < top && count < last)
                            {
                                reference = points[last--];
                                moved = true;
                            }
                            if (moved)
                            {
                                last = last + 3;
                            }
                        }
                        if (points.Length <= last)
                        {
                            last = points.Length - 1; // safety
                        }
                        atStart = false;     // DISABLE
                    }
                }
                else if (right < point.X)
                {
                    skipped = false;
                    while (right < nextPoint.X && next < last)
                    {
                        next++;
                        nextPoint = points[next];
                        skipped = true;
                    }
                    if (atStart)
                    {
                        {
                            bool moved = false;
                            while (right < reference.X && count < last)
                            {
                                reference = points[last--];
                                moved = true;
                            }
                            if (moved)
                            {
                                last = last + 3;
                            }
                        }
                        if (points.Length <= last)
                        {
                            last = points.Length - 1; // safety
                        }
                        atStart = false;     // DISABLE
                    }
                }
                else if (bottom < point.Y)
                {
                    skipped = false;
                    while (bottom < nextPoint.Y && next < last)
                    {
                        next++;
                        nextPoint = points[next];
                        skipped = true;
                    }
                    if (atStart)
                    {
                        {
                            bool moved = false;
                            while (bottom < reference.Y && count < last)
                            {
                                reference = points[last--];
                                moved = true;
                            }
                            if (moved)
                            {
                                last = last + 3;
                            }
                        }
                        if (points.Length <= last)
                        {
                            last = points.Length - 1; // safety
                        }
                        atStart = false;     // DISABLE
                    }
                }
                else
                {
                    // Consecutive duplicates are dropped by comparing with the last point added.
                    if (count == 0 || (count > 0 && (result[count - 1].X != point.X || result[count - 1].Y != point.Y))) /* Not Empty */
                    {
                        result.Add(point);
                        count++;
                    }
                    atStart = false;    // disable start control
                    continue;
                }
                // Pass outside area
                if (skipped)
                {
                    // Stepping back one leaves next on the last point of the outside run, not on
                    // the first point back inside.
                    next--;
                }
                if (i != next)
                {
                    // Middle-point to cut
                    if (count == 0 || (count > 0 && (result[count - 1].X != point.X || result[count - 1].Y != point.Y))) /* Not Empty */
                    {
                        result.Add(point);
                        count++;
                    }
                    if (count > 0 && (result[count - 1].X != points[next].X || result[count - 1].Y != points[next].Y))
                    {
                        result.Add(points[next]);
                        count++;
                    }
                    // Setting i to next - 1 makes the loop resume at next, so the run's last point
                    // is examined again. The duplicate check then stops it from being added twice.
                    i = next - 1;
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Places a Y axis title and adds its shadow items, followed by the title itself, to texts,
        /// then returns the title item. Example: with top 50 and bottom 350, Center gives Y 200.
        /// Left with axisPosX 80 and a distance of 30 gives X 50 with Near alignment.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem AddYAxisTitleToTextBatch(ElvaRo.WPF.Charting.Axes.AxisY axisY, ElvaRo.WPF.Charting.Titles.AxisYTitle title, int axisPosX, float top, float bottom, ref System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
        {
            float posY;
            int posX;
            Alignment vertAlign;
            if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                {
                    posY = top;
                }
                vertAlign = Alignment.Far;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                {
                    posY = (top + bottom) / 2f;
                }
                vertAlign = Alignment.Center;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                {
                    posY = bottom;
                }
                vertAlign = Alignment.Near;
            }
            else
            {
                // Any vertical alignment other than Top, Center or Bottom places the title at the
                // pixel position of m_dAlignToValue on this axis.
                posY = axisY.ValueToCoordNonDPI(title.m_dAlignToValue);
                vertAlign = Alignment.Center;
            }
            Alignment horizAlign;
            if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                posX = axisPosX - title.m_iDistanceFromAxis;
                horizAlign = Alignment.Near;
            }
            else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                posX = axisPosX;
                horizAlign = Alignment.Center;
            }
            else
            {
                posX = axisPosX + title.m_iDistanceFromAxis;
                horizAlign = Alignment.Far;
            }
            // Adding 0.5 before the int cast rounds a positive Y to the nearest pixel. For
            // example, 200.4 becomes 200 and 200.6 becomes 201.
            ElvaRo.RenderingDefinitions.PointFloat position = new ElvaRo.RenderingDefinitions.PointFloat(posX, (int)(posY + 0.5f));
            // A dragged title is measured first, then CalculateTitlePosition replaces the position
            // and may change both alignments through ref.
            if (title.m_bDraggedByUser == true)
            {
                title.m_rectTextMeasured = rbjbe(title.m_strTitleText, title.m_font);
                position = CalculateTitlePosition(title, ref vertAlign, ref horizAlign).ToRenderingType();
            }
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axisY, title, title.m_strTitleText, position, title.m_font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)horizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)vertAlign, title.m_dAngle, ref title.m_rectTextMeasured);
            titleText.m_rectFTextMeasured = rbjbe(title.m_strTitleText, title.m_font);
            // The shadow items come before the title in the batch, so they are drawn beneath it.
            texts.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(titleText));
            texts.Add(titleText);
            return titleText;
        }
        #endregion private
    }
}
