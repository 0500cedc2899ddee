// Out of the build: first-commit method bodies of LanneRenMVVM.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pointf = ElvaRo.RenderingDefinitions.PointFloat;
using pointdd = ElvaRo.RenderingDefinitions.PointDouble2D;
using RenderTitleState = ElvaRo.Common.InternalEnums.RenderTitleState;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// amxws (first commit)
        /// <summary>
        /// Lays out every series and constant-line title of the XY view and registers titles for
        /// mouse interaction and auto placement. The drawn titles go out in three groups, each with
        /// its own clipping.
        /// </summary>
        private void amxws()
        {
            float top;
            float height;
            float titleX;
            float titleY;
            // Declared once for the whole pass, so position, alignment and horizAlignment keep the
            // values left by the previous series unless the current branch assigns them.
            Alignment alignment = Alignment.Center;
            Alignment horizAlignment = Alignment.Center;
            pointf position = new pointf();
            pointf shadowPosition = new pointf();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list_polygonSeriesTitlesAtGraphMargins = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list_titlesInsideGraphMargins = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list_yLimitedStackSegmentTitles = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            // The target list is chosen again for each series, line-collection, block or
            // constant-line title. Band and polygon titles never reassign it, but their label is
            // discarded before any add, so the leftover choice is never used for them.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> currentCreatedTitlesToDraw = list_polygonSeriesTitlesAtGraphMargins;
            // Disposing last pass's labels keeps anacc limited to the labels created in this pass.
            // Each label is added back right after it is registered with the locator.
            m_viewXY.m_listSeriesTitles.DisposeAllAndClear();
            #region "Looping all Y-axis for available series."
            // Going setting titles for all y-axis.
            if (m_viewXY.m_listYAxes != null)
            {
                foreach (AxisY axisY in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                {
                    IList<SeriesBaseXY> list_series = m_viewXY.GetSeriesOfAxisY(axisY);
                    // Top and height belong to the Y axis, so every series on this axis is placed
                    // and clipped within the same vertical band.
                    axisY.GetGraphSegmentTopAndHeight(out top, out height);
                    foreach (SeriesBaseXY currentSeries in list_series)
                    {
                        BorderedFilledTitle currentTitleToDraw = null;
                        // Only series, line-collection, block and constant-line titles overwrite
                        // this. Band and polygon titles keep the default, which has no effect
                        // because they are never drawn here.
                        bool limitToMargins = true;
                        if (currentSeries.m_bVisible)
                        {
                            if (!currentSeries.muant(m_viewXY))
                            {
                                currentSeries.SetSubNodeOwners(m_viewXY);
                            }
                            #region "Series is valid (have non-negative axis-indexes that are valid)"
                            // A series with a negative X or Y axis index gets no title and raises
                            // no error. A non-negative index rejected by anapy or anapz throws
                            // instead.
                            if (currentSeries.m_iAssignXAxisIndex >= 0 && currentSeries.m_iAssignYAxisIndex >= 0)
                            {
                                if (!m_viewXY.CheckAndUpdateSeriesXAxis(currentSeries))
                                {
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(78679));
                                }
                                if (!m_viewXY.CheckAndUpdateSeriesYAxis(currentSeries))
                                {
                                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(77974));
                                }
                                bool isPolygonSeriesTitle = false;
                                RenderTitleState enumPositioningMethod = RenderTitleState.DoNotRender;
                                global::ElvaRo.RenderingDefinitions.SharedFont titleFont;

                                #region "Series title"
                                // series title is in form of line, column & stock
                                if (currentSeries is PointLineSeriesBase || currentSeries is BarSeries || currentSeries is StockSeries
                                    || currentSeries is IntensitySeriesBase || currentSeries is LineCollection || currentSeries is BlockSeriesBase)
                                {
                                    SeriesTitle seriesTitleBase = null;
                                    if (currentSeries is PointLineSeriesBase)
                                        seriesTitleBase = (currentSeries as PointLineSeriesBase).m_title;
                                    else if (currentSeries is BarSeries)
                                        seriesTitleBase = (currentSeries as BarSeries).m_title;
                                    else if (currentSeries is StockSeries)
                                        seriesTitleBase = (currentSeries as StockSeries).m_title;
                                    else if (currentSeries is IntensitySeriesBase)
                                        seriesTitleBase = (currentSeries as IntensitySeriesBase).m_title;
                                    else if (currentSeries is LineCollection)
                                        seriesTitleBase = (currentSeries as LineCollection).m_title;
                                    else if (currentSeries is BlockSeriesBase)
                                        seriesTitleBase = (currentSeries as BlockSeriesBase).m_title;

                                    // A Y-stack-segment limit takes priority over the
                                    // inside-margins flag. Any other title goes to the
                                    // margin-level list.
                                    if (currentSeries.m_bLimitYToStackSegment)
                                        currentCreatedTitlesToDraw = list_yLimitedStackSegmentTitles;
                                    else if (seriesTitleBase.m_bLimitInsideGraphMargins) currentCreatedTitlesToDraw = list_titlesInsideGraphMargins;
                                    else currentCreatedTitlesToDraw = list_polygonSeriesTitlesAtGraphMargins;

                                    // A hidden title is never drawn. With auto placement on,
                                    // point-line, line-collection and block series are still
                                    // passed to anaen, while bar, stock and intensity series are
                                    // skipped. With auto placement off, the series is skipped
                                    // entirely.
                                    if (!seriesTitleBase.m_bVisible)
                                    {
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement == false) continue;

                                        if (currentSeries is PointLineSeriesBase)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddSeriesPoints(currentSeries as PointLineSeriesBase);
                                        }
                                        else if (currentSeries is LineCollection)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddSeriesPoints(currentSeries as LineCollection);
                                        }
                                        else if (currentSeries is BlockSeriesBase)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddSeriesPoints(currentSeries as BlockSeriesBase);
                                        }
                                        continue;
                                    }
                                    currentTitleToDraw = seriesTitleBase;
                                    limitToMargins = seriesTitleBase.m_bLimitInsideGraphMargins;

                                    // Positioning precedence, repeated for every title kind. amzco
                                    // forces amwkj. Otherwise, when the locator's auto placement
                                    // is on and the title asks for it, the method is amwkl if the
                                    // position is locked and amwkm if not. Every other case gets
                                    // amwkk.
                                    if (seriesTitleBase.m_bDraggedByUser)
                                        enumPositioningMethod = RenderTitleState.MovedByUser;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitleBase.m_bAutoPlacement)
                                        {
                                            if (seriesTitleBase.m_bLockAutoPosition)
                                                enumPositioningMethod = RenderTitleState.AutolabelLocked;
                                            else
                                                enumPositioningMethod = RenderTitleState.AutolabelFree;
                                        }
                                        else
                                            enumPositioningMethod = RenderTitleState.Location;
                                    }
                                    else
                                        enumPositioningMethod = RenderTitleState.Location;

                                    // amwkk is the only method whose position is computed here
                                    // from alignment, border and offset. amwkj and amwkl positions
                                    // are set further down, and amwkm titles are not drawn but
                                    // handed to the locator.
                                    if (enumPositioningMethod == RenderTitleState.Location)
                                    {
                                        bool bBorderStyleOuter = seriesTitleBase.m_border.m_style == BorderType.Outer;
                                        float borderWidth = (float)seriesTitleBase.m_border.m_dWidth;
                                        limitToMargins = seriesTitleBase.m_bLimitInsideGraphMargins;

                                        titleX = 0; titleY = 0;
                                        if (seriesTitleBase.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            // One pixel inside the left margin, plus the width of
                                            // an outer border so the border stays off the margin.
                                            // Example: margin 40 with an outer border of 2 gives
                                            // 43.
                                            titleX = m_viewXY.m_iMarginLeft + 1;
                                            if (bBorderStyleOuter) titleX += borderWidth;
                                            horizAlignment = Alignment.Far;
                                        }
                                        else if (seriesTitleBase.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            // Midpoint between the left and right margins.
                                            // Example: left margin 40, amwza 640 and right margin
                                            // 20 give (40 + 620) / 2 = 330.
                                            titleX = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2;
                                            horizAlignment = Alignment.Center;
                                        }
                                        else // Right.
                                        {
                                            // Mirror of the left case: one pixel inside the right
                                            // margin, minus the width of an outer border.
                                            titleX = m_iClientSizeW - m_viewXY.m_iMarginRight - 1;
                                            if (bBorderStyleOuter) titleX -= borderWidth;
                                            horizAlignment = Alignment.Near;
                                        }

                                        if (seriesTitleBase.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            // Top and bottom anchor at the edges of this axis
                                            // segment rather than the whole plot, so titles follow
                                            // stacked Y axes. An outer border width moves Top down
                                            // and Bottom up.
                                            titleY = top;
                                            if (bBorderStyleOuter) titleY += borderWidth;
                                            alignment = Alignment.Far;
                                        }
                                        else if (seriesTitleBase.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            if (!(currentSeries is PolygonSeries && seriesTitleBase.m_enumHorizAlign == AlignmentHorizontal.Center))
                                            {
                                                // Vertical middle of the segment. Example: top 50
                                                // and height 200 give 150.
                                                titleY = (top + top + height) / 2;
                                            }
                                            alignment = Alignment.Center;
                                        }
                                        else // Bottom.
                                        {
                                            titleY = top + height;
                                            if (bBorderStyleOuter) titleY -= borderWidth;
                                            alignment = Alignment.Near;
                                        }

                                        // Offsets are applied after alignment and border
                                        // adjustment, so they shift the title away from its
                                        // aligned anchor.
                                        titleX += seriesTitleBase.m_offset.m_iX;
                                        titleY += seriesTitleBase.m_offset.m_iY;

                                        // A drop shadow sits at the title position plus the shadow
                                        // offset. A high-contrast shadow shares the title
                                        // position.
                                        if (seriesTitleBase.m_shadow.m_style == TextShadowStyle.DropShadow)
                                        {
                                            shadowPosition = new pointf(titleX + seriesTitleBase.m_shadow.m_offset.m_iX, titleY + seriesTitleBase.m_shadow.m_offset.m_iY);
                                        }
                                        else if (seriesTitleBase.m_shadow.m_style == TextShadowStyle.HighContrast)
                                        {
                                            shadowPosition = new pointf(titleX, titleY);
                                        }
                                        position = new pointf(titleX, titleY);
                                    }
                                }
                                #endregion // Series title.

                                #region "Polygon series title".
                                else if (currentSeries is PolygonSeries)
                                {
                                    // Polygon titles only choose a positioning method here.
                                    // isPolygonSeriesTitle later discards their label, so they are
                                    // neither drawn nor added to anacc by this method.
                                    isPolygonSeriesTitle = true;
                                    enumPositioningMethod = RenderTitleState.DoNotRender;
                                    PolygonSeriesTitle polySeriesTitle = (currentSeries as PolygonSeries).m_title;
                                    if (!polySeriesTitle.m_bVisible) continue;
                                    currentTitleToDraw = polySeriesTitle;

                                    if (polySeriesTitle.m_bDraggedByUser)
                                        enumPositioningMethod = RenderTitleState.MovedByUser;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (polySeriesTitle.m_bAutoPlacement)
                                        {
                                            if (polySeriesTitle.m_bLockAutoPosition)
                                                enumPositioningMethod = RenderTitleState.AutolabelLocked;
                                            else
                                                enumPositioningMethod = RenderTitleState.AutolabelFree;
                                        }
                                        else
                                            enumPositioningMethod = RenderTitleState.Location;
                                    }
                                    else
                                        enumPositioningMethod = RenderTitleState.Location;
                                }
                                #endregion // Polygon series title.

                                #region "Constant line title"
                                else if (currentSeries is ConstantLine)
                                {
                                    ConstantLine constantLine = currentSeries as ConstantLine;
                                    SeriesTitle seriesTitleBase = constantLine.m_title;
                                    if (!seriesTitleBase.m_bVisible) continue;
                                    if (currentSeries.m_bLimitYToStackSegment)
                                        currentCreatedTitlesToDraw = list_yLimitedStackSegmentTitles;
                                    else if (seriesTitleBase.m_bLimitInsideGraphMargins) currentCreatedTitlesToDraw = list_titlesInsideGraphMargins;
                                    else currentCreatedTitlesToDraw = list_polygonSeriesTitlesAtGraphMargins;

                                    currentTitleToDraw = seriesTitleBase;
                                    limitToMargins = seriesTitleBase.m_bLimitInsideGraphMargins;

                                    if (seriesTitleBase.m_bDraggedByUser) enumPositioningMethod = RenderTitleState.MovedByUser;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitleBase.m_bAutoPlacement)
                                        {
                                            if (seriesTitleBase.m_bLockAutoPosition)
                                                enumPositioningMethod = RenderTitleState.AutolabelLocked;
                                            else
                                                enumPositioningMethod = RenderTitleState.AutolabelFree;
                                        }
                                        else
                                            enumPositioningMethod = RenderTitleState.Location;
                                    }
                                    else
                                        enumPositioningMethod = RenderTitleState.Location;

                                    if (enumPositioningMethod == RenderTitleState.Location)
                                    {
                                        if (seriesTitleBase.m_enumHorizAlign == AlignmentHorizontal.Left)
                                        {
                                            titleX = m_viewXY.m_iMarginLeft + 1;
                                            if (seriesTitleBase.m_border.m_style == BorderType.Outer)
                                                titleX += (float)seriesTitleBase.m_border.m_dWidth;
                                            horizAlignment = Alignment.Far;
                                        }
                                        else if (seriesTitleBase.m_enumHorizAlign == AlignmentHorizontal.Center)
                                        {
                                            titleX = (m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2;
                                            horizAlignment = Alignment.Center;
                                        }
                                        else
                                        {
                                            titleX = m_iClientSizeW - m_viewXY.m_iMarginRight - 1;
                                            if (seriesTitleBase.m_border.m_style == BorderType.Outer)
                                                titleX -= (float)seriesTitleBase.m_border.m_dWidth;
                                            horizAlignment = Alignment.Near;
                                        }

                                        // The line's value is mapped into this segment and rounded
                                        // to a whole pixel. The horizontal alignment works the
                                        // same way as for series titles.
                                        titleY = MathRoutines.RoundToInt(constantLine.m_axisY.ValueToCoord(constantLine.m_dValue, top, height));
                                        // Here the anchor is the line's own Y rather than a
                                        // segment edge, so Top maps to Near and Bottom to Far, the
                                        // reverse of the series-title mapping. The outer border
                                        // width is added for Top and subtracted for Bottom.
                                        if (seriesTitleBase.m_enumVertAlign == AlignmentVertical.Top)
                                        {
                                            alignment = Alignment.Near;
                                            if (seriesTitleBase.m_border.m_style == BorderType.Outer)
                                                titleY += (float)seriesTitleBase.m_border.m_dWidth;
                                        }
                                        else if (seriesTitleBase.m_enumVertAlign == AlignmentVertical.Center)
                                        {
                                            alignment = Alignment.Center;
                                        }
                                        else
                                        {
                                            alignment = Alignment.Far;
                                            if (seriesTitleBase.m_border.m_style == BorderType.Outer)
                                                titleY -= (float)seriesTitleBase.m_border.m_dWidth;
                                        }

                                        // (Constant line title Y-limited to Y-stack-segment).
                                        if (constantLine.m_bLimitYToStackSegment)
                                        {
                                            titleFont = currentTitleToDraw.m_font;
                                            // amvlr is measured only while it is Empty and reused
                                            // after that. It has to be reset to Empty before
                                            // changed text or font is measured again.
                                            if (currentTitleToDraw.m_rectTextMeasured == RectangleRD.Empty)
                                            {
                                                currentTitleToDraw.m_rectTextMeasured = amxcp(currentTitleToDraw.m_strTitleText, titleFont);
                                            }
                                            float titleBoundsHalfHeight = currentTitleToDraw.m_rectTextMeasured.Height / 2;
                                            if (titleY < top - titleBoundsHalfHeight || top + height + titleBoundsHalfHeight < titleY)
                                                continue;
                                        }

                                        titleX += seriesTitleBase.m_offset.m_iX;
                                        titleY += seriesTitleBase.m_offset.m_iY;

                                        if (seriesTitleBase.m_shadow.m_style == TextShadowStyle.DropShadow)
                                        {
                                            shadowPosition = new pointf(titleX + seriesTitleBase.m_shadow.m_offset.m_iX, titleY + seriesTitleBase.m_shadow.m_offset.m_iY);
                                        }
                                        else if (seriesTitleBase.m_shadow.m_style == TextShadowStyle.HighContrast)
                                        {
                                            shadowPosition = new pointf(titleX, titleY);
                                        }
                                        position = new pointf(titleX, titleY);
                                    }
                                }
                                #endregion // Constant line title.

                                #region "Band title" 
                                else if (currentSeries is Band)
                                {
                                    isPolygonSeriesTitle = true;

                                    SeriesTitle seriesTitleBase = (currentSeries as Band).m_title;
                                    if (!seriesTitleBase.m_bVisible) continue;
                                    currentTitleToDraw = seriesTitleBase;

                                    if (seriesTitleBase.m_bDraggedByUser) enumPositioningMethod = RenderTitleState.MovedByUser;
                                    else if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                    {
                                        if (seriesTitleBase.m_bAutoPlacement)
                                        {
                                            if (seriesTitleBase.m_bLockAutoPosition)
                                                enumPositioningMethod = RenderTitleState.AutolabelLocked;
                                            else
                                                enumPositioningMethod = RenderTitleState.AutolabelFree;
                                        }
                                        else
                                            enumPositioningMethod = RenderTitleState.Location;
                                    }
                                    else
                                        enumPositioningMethod = RenderTitleState.Location;
                                }
                                #endregion // Band title.

                                #region "Create title, calculate graphics path."
                                // Stays null for series kinds not handled above, so those series
                                // get no title.
                                if (currentTitleToDraw != null && currentTitleToDraw.m_bVisible)
                                {
                                    // The title is registered for amwkj, together with point-line,
                                    // line-collection and block series. This happens only while
                                    // auto placement is enabled.
                                    if (enumPositioningMethod == RenderTitleState.MovedByUser)
                                    {
                                        if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement)
                                        {
                                            m_viewXY.m_autoLabelLocator.RemoveTitle(currentTitleToDraw);
                                            if (currentSeries is PointLineSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(currentSeries as PointLineSeriesBase);
                                            }
                                            else if (currentSeries is LineCollection)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(currentSeries as LineCollection);
                                            }
                                            else if (currentSeries is BlockSeriesBase)
                                            {
                                                m_viewXY.m_autoLabelLocator.AddSeriesPoints(currentSeries as BlockSeriesBase);
                                            }
                                        }
                                    }
                                    titleFont = currentTitleToDraw.m_font;
                                    if (currentTitleToDraw.m_rectTextMeasured == RectangleRD.Empty)
                                    {
                                        currentTitleToDraw.m_rectTextMeasured = amxcp(currentTitleToDraw.m_strTitleText, titleFont);
                                    }
                                    // Restores last pass's bounds into anbzg, so anbzg holds them
                                    // until it is overwritten below.
                                    if (currentTitleToDraw.m_rectDraw != RectangleRD.Empty)
                                    {
                                        currentTitleToDraw.m_rectDraw = currentTitleToDraw.m_rectDraw;
                                    }
                                    #region "Mouse-sensitive label."
                                    if (enumPositioningMethod == RenderTitleState.MovedByUser)
                                    {
                                        // amxxp supplies the position and can change both
                                        // alignments through ref. The shadow position is derived
                                        // from that position plus the shadow offset.
                                        position = amxxp(currentTitleToDraw, ref alignment, ref horizAlignment);
                                        shadowPosition = new pointf(position.X + currentTitleToDraw.m_shadow.m_offset.m_iX,
                                            position.Y + currentTitleToDraw.m_shadow.m_offset.m_iY);
                                    }
                                    #endregion // Mouse-sensitive label.
                                    #region "Mouse-insensitive label."
                                    else if (enumPositioningMethod == RenderTitleState.AutolabelLocked)
                                    {
                                        // Locked auto-placed titles return to the stored anbyp
                                        // point, converted through the series' X and Y axes into
                                        // this segment and truncated to whole pixels. They are
                                        // centered on that point both ways.
                                        position.X = (int)currentSeries.m_axisX.mtyav(currentTitleToDraw.m_pointLockedValuePosition.X);
                                        position.Y = (int)currentSeries.m_axisY.ValueToCoord(currentTitleToDraw.m_pointLockedValuePosition.Y, top, height);

                                        horizAlignment = Alignment.Center;
                                        alignment = Alignment.Center;
                                    }
                                    #endregion // Mouse-insensitive label.

                                    // amvlr is passed by ref, so the label works on the title's
                                    // own cached rectangle.
                                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem s = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                                        currentSeries,
                                        currentTitleToDraw,
                                        currentTitleToDraw.m_strTitleText,
                                        new pointf(position.X, position.Y),
                                        titleFont,
                                        currentTitleToDraw.m_color,
                                        (global::ElvaRo.RenderingDefinitions.Alignment)horizAlignment,
                                        (global::ElvaRo.RenderingDefinitions.Alignment)alignment,
                                        currentTitleToDraw.m_dAngle,
                                        ref currentTitleToDraw.m_rectTextMeasured
                                    );

                                    #region "Changed 2017-01-13"
                                    pointf intPosition = GetLabelPosition(s,
                                        amxcp);
                                    // bounds is centered on the position from amxqe and takes the
                                    // cached size. Example: position (200, 100) with size 60 x 20
                                    // gives left 170 and top 90.
                                    RectangleRD bounds = new RectangleRD(intPosition.X - currentTitleToDraw.m_rectTextMeasured.Width / 2,
                                        intPosition.Y - currentTitleToDraw.m_rectTextMeasured.Height / 2,
                                        currentTitleToDraw.m_rectTextMeasured.Width,
                                        currentTitleToDraw.m_rectTextMeasured.Height);
                                    // For non-polygon titles anbzg is replaced by these bounds
                                    // truncated to integers and copied into anbzj, which is read
                                    // back into anbzg on the next pass. Band and polygon titles
                                    // keep whatever anbzg already holds.
                                    if (!isPolygonSeriesTitle)
                                    {
                                        currentTitleToDraw.m_rectDraw = new RectangleRD(
                                            (int)bounds.Left,
                                            (int)bounds.Top,
                                            (int)bounds.Width,
                                            (int)bounds.Height
                                        );

                                        currentTitleToDraw.UpdateDrawRectWPF();
                                        currentTitleToDraw.m_rectDraw = currentTitleToDraw.m_rectDraw;
                                    }
                                    #endregion

                                    RectangleRD graphicsSegmentRect;
                                    // Only non-polygon titles that are not amwkm get a label to
                                    // draw. For the rest s becomes null, so nothing is drawn or
                                    // added to anacc for them here.
                                    if (!isPolygonSeriesTitle && enumPositioningMethod != RenderTitleState.AutolabelFree)
                                    {
                                        RectangleRD memento_ = m_rd.GetClipRect();
                                        graphicsSegmentRect = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, top, m_viewXY.m_drawRoundGraphRectInside.Width, height);

                                        // A stack-segment-limited series is always clipped to its
                                        // own segment across the view's width. Otherwise clipping
                                        // to analy depends on limitToMargins.
                                        if (currentSeries.m_bLimitYToStackSegment)
                                        {
                                            m_PaintRectangle(bounds, new pointf(0.5F, 0.5F), currentTitleToDraw.m_fill,
                                            true, graphicsSegmentRect, currentTitleToDraw.m_dAngle, currentTitleToDraw.m_border.m_style,
                                            (float)currentTitleToDraw.m_border.m_dWidth, currentTitleToDraw.m_border.m_color1, currentTitleToDraw.m_border.m_color2,
                                            false);
                                        }
                                        else
                                        {
                                            m_PaintRectangle(bounds, new pointf(0.5F, 0.5F), currentTitleToDraw.m_fill,
                                                limitToMargins, m_viewXY.m_drawRoundGraphRectInside, currentTitleToDraw.m_dAngle, currentTitleToDraw.m_border.m_style,
                                                (float)currentTitleToDraw.m_border.m_dWidth, currentTitleToDraw.m_border.m_color1, currentTitleToDraw.m_border.m_color2,
                                                false);
                                        }

                                        // Only the title recorded in anaby.amuyx gets amxwu's
                                        // value, and only when its mouse highlight is not None.
                                        if (currentTitleToDraw == m_viewXY.m_mousedObject.Item && currentTitleToDraw.m_mouseHighlight != MouseHighlight.None)
                                        {
                                            s.m_color = GetHighlightColor(currentTitleToDraw);
                                        }
                                        // Shadow labels from amzru are added ahead of s, so they
                                        // precede it in the list that gets drawn.
                                        currentCreatedTitlesToDraw.AddRange(currentTitleToDraw.m_shadow.CreateShadowTexts(s));
                                        currentCreatedTitlesToDraw.Add(s);
                                    }
                                    else // Do not draw!
                                    {
                                        s = null;
                                    }

                                    global::tasrq referenceBounds = null;

                                    // Rebuilt from anbzg, which for non-polygon titles is the
                                    // truncated rectangle set above. It seeds any new reference
                                    // bounds.
                                    bounds = new RectangleRD(currentTitleToDraw.m_rectDraw.X, currentTitleToDraw.m_rectDraw.Y, currentTitleToDraw.m_rectDraw.Width, currentTitleToDraw.m_rectDraw.Height);

                                    #region "Set reference bounds to series title."
                                    if (currentSeries is PointLineSeriesBase || currentSeries is BarSeries || currentSeries is StockSeries
                                        || currentSeries is IntensitySeriesBase || currentSeries is LineCollection || currentSeries is BlockSeriesBase)
                                    {
                                        SeriesTitle sT = null;
                                        if (currentSeries is PointLineSeriesBase)
                                            sT = (currentSeries as PointLineSeriesBase).m_title;
                                        else if (currentSeries is BarSeries)
                                            sT = (currentSeries as BarSeries).m_title;
                                        else if (currentSeries is StockSeries)
                                            sT = (currentSeries as StockSeries).m_title;
                                        else if (currentSeries is IntensitySeriesBase)
                                            sT = (currentSeries as IntensitySeriesBase).m_title;
                                        else if (currentSeries is LineCollection)
                                            sT = (currentSeries as LineCollection).m_title;
                                        else if (currentSeries is BlockSeriesBase)
                                            sT = (currentSeries as BlockSeriesBase).m_title;
                                        // Reference bounds exist only for amwkm and amwkl titles.
                                        // The tasrq is created on the first pass and refreshed in
                                        // place afterwards. Unless the position is locked, anbxv
                                        // is reset to NaN and anbxx cleared, so no placement from
                                        // an earlier pass is kept.
                                        if (enumPositioningMethod == RenderTitleState.AutolabelFree || enumPositioningMethod == RenderTitleState.AutolabelLocked)
                                        {
                                            // Text reference bounds are generated.
                                            if (sT.anbyv == null)
                                            {
                                                sT.anbyv = new global::tasrq(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(currentSeries, sT, sT.m_strTitleText, default(pointf), titleFont,
                                                    sT.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, sT.m_dAngle, ref bounds));
                                            }
                                            else // Optimization - reset reference bounds instead of generating new objects.
                                            {
                                                sT.anbyv.anbxs.m_color = sT.m_color;
                                                sT.anbyv.anbxs.amvlz = sT.m_dAngle;
                                                sT.anbyv.anbxs.m_font = titleFont;
                                                sT.anbyv.anbxs.amvmb = currentSeries;
                                                sT.anbyv.anbxs.amvlq = sT.m_strTitleText;
                                                sT.anbyv.anbxs.m_titleRelated = sT;
                                                if (!sT.m_bLockAutoPosition)
                                                {
                                                    sT.anbyv.anbxv = new pointdd(double.NaN, double.NaN);
                                                    sT.anbyv.anbxx = null;
                                                }
                                            }
                                            referenceBounds = sT.anbyv;
                                        }
                                    }
                                    else if (currentSeries is ConstantLine)
                                    {
                                        SeriesTitle cLTitle = (currentSeries as ConstantLine).m_title;
                                        if (enumPositioningMethod == RenderTitleState.AutolabelFree || enumPositioningMethod == RenderTitleState.AutolabelLocked)
                                        {
                                            if (cLTitle.anbyv == null)
                                            {
                                                cLTitle.anbyv = new global::tasrq(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(currentSeries, cLTitle, cLTitle.m_strTitleText, default(pointf), titleFont,
                                                    cLTitle.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, cLTitle.m_dAngle, ref bounds));
                                            }
                                            else
                                            {
                                                cLTitle.anbyv.anbxs.m_color = cLTitle.m_color;
                                                cLTitle.anbyv.anbxs.amvlz = cLTitle.m_dAngle;
                                                cLTitle.anbyv.anbxs.m_font = titleFont;
                                                cLTitle.anbyv.anbxs.amvmb = currentSeries;
                                                cLTitle.anbyv.anbxs.amvlq = cLTitle.m_strTitleText;
                                                cLTitle.anbyv.anbxs.m_titleRelated = cLTitle;
                                                if (!cLTitle.m_bLockAutoPosition)
                                                {
                                                    cLTitle.anbyv.anbxv = new pointdd(double.NaN, double.NaN);
                                                    cLTitle.anbyv.anbxx = null;
                                                }
                                            }
                                            referenceBounds = cLTitle.anbyv;
                                        }
                                    }
                                    #endregion // Set reference bounds to series title.
                                    // amwkm titles reach the locator only through their reference
                                    // bounds and never enter anacc. All other drawn labels are
                                    // registered with the locator and kept in anacc.
                                    if (enumPositioningMethod == RenderTitleState.AutolabelFree)
                                    {
                                        if (referenceBounds != null)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddItem(referenceBounds);
                                        }
                                    }
                                    else
                                    {
                                        if (s != null)
                                        {
                                            m_viewXY.m_autoLabelLocator.AddNonMovableTitle(s); // 2015-06-02: Register mouse sensitive title!
                                            m_viewXY.m_listSeriesTitles.Add(s); // 2015-06-02
                                        }
                                    }
                                }
                                #endregion // Create title, calculate graphics path.
                            }
                            #endregion // Series is valid (have non-negative axis-indexes that are valid)
                        }
                        #region "Series is not visible".
                        else // Series is not visible.
                        {
                            // Allow mouse sensitive title positioning for invisible series.
                            BorderedFilledTitle titleBase = null;
                            // A hidden series still has its title registered through anafp, for
                            // every title kind including band and polygon. This keeps
                            // mouse-sensitive title positioning working while the series is not
                            // drawn.
                            if (currentSeries is PointLineSeriesBase)
                                titleBase = (currentSeries as PointLineSeriesBase).m_title;
                            else if (currentSeries is BarSeries)
                                titleBase = (currentSeries as BarSeries).m_title;
                            else if (currentSeries is StockSeries)
                                titleBase = (currentSeries as StockSeries).m_title;
                            else if (currentSeries is IntensitySeriesBase)
                                titleBase = (currentSeries as IntensitySeriesBase).m_title;
                            else if (currentSeries is ConstantLine)
                                titleBase = (currentSeries as ConstantLine).m_title;
                            else if (currentSeries is Band)
                                titleBase = (currentSeries as Band).m_title;
                            else if (currentSeries is PolygonSeries)
                                titleBase = (currentSeries as PolygonSeries).m_title;
                            else if (currentSeries is LineCollection)
                                titleBase = (currentSeries as LineCollection).m_title;
                            else if (currentSeries is BlockSeriesBase)
                                titleBase = (currentSeries as BlockSeriesBase).m_title;

                            if (titleBase != null)
                            {
                                m_viewXY.m_autoLabelLocator.RemoveTitle(titleBase);
                            }
                        }
                        #endregion // Series is not visible.
                    }
                }
            }
            #endregion // Looping all Y-axis for available series.

            #region "Between all Y-axes"
            // Draw Series title label for stick that is limited to graph-margins separately, because 
            // those can be drawn quite freely between the axes of the chart 
            // and therefore must be drawn onto whole graph-view, not limited by Y-axis.
            if (list_polygonSeriesTitlesAtGraphMargins.Count > 0)
            {
                // Margin-level titles are drawn in one batch without setting a clip, then
                // disposed.
                m_rd.DrawRotatedStringBatch(list_polygonSeriesTitlesAtGraphMargins, false);
                list_polygonSeriesTitlesAtGraphMargins.DisposeAllAndClear();
            }
            if (list_yLimitedStackSegmentTitles.Count > 0)
            {
                RectangleRD memento_ = m_rd.GetClipRect();
                // Each stack-limited label is clipped to its own series' Y segment across the
                // view's width. The clip saved before the loop is restored after it.
                foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem seriesLabel in list_yLimitedStackSegmentTitles)
                {
                    // A label whose title's amynb is not a SeriesBaseXY is not drawn, but it is
                    // still disposed with the rest of the list.
                    SeriesBaseXY referenceSeries = (seriesLabel.m_titleRelated as SeriesTitle).m_owner as SeriesBaseXY;
                    if(referenceSeries != null)
                    {
                        // Fallback segment for a series without amzcq: the space between the top
                        // and bottom margins. Example: amwyz 480, top margin 30 and bottom margin
                        // 50 give height 400.
                        top = m_viewXY.m_iMarginTop;
                        height = m_iClientSizeH - top - m_viewXY.m_iMarginBottom;
                        if (referenceSeries.m_axisY != null)
                        {
                            referenceSeries.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                        }
                        m_rd.SetClipRect(new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, top, m_viewXY.m_drawRoundGraphRectInside.Width, height));
                        m_rd.DrawRotatedString(seriesLabel);
                    }
                }
                m_rd.SetClipRect(memento_);
                list_yLimitedStackSegmentTitles.DisposeAllAndClear();
            }
            if (list_titlesInsideGraphMargins.Count > 0)
            {
                // Titles limited inside the graph margins share a single clip to analy, which is
                // restored afterwards, and the labels are disposed once drawn.
                RectangleRD memento_ = m_rd.GetClipRect();
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
                m_rd.DrawRotatedStringBatch(list_titlesInsideGraphMargins, false);
                m_rd.SetClipRect(memento_);
                list_titlesInsideGraphMargins.DisposeAllAndClear();
            }
            #endregion // Between all Y-axes.
        }
}
}
