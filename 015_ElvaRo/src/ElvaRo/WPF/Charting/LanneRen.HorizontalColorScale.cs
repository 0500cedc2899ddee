/*
 * Lays out legend-box entries for series that carry a value palette: a multi-line title, a colour
 * scale of one segment per palette step with value labels, units text and a checkbox. Text is not
 * drawn here; each text line is appended to two parallel lists, textItems and textEntries, for
 * later batch drawing. Scale fills, wireframes, contour markers and the border are rendered at
 * once through m_rdGDI, with clip rectangles saved and restored around each call. The two entry
 * methods first place the title, then call a scale method, then the checkbox method. The scale
 * method uses Intersect against everything already in textItems to drop labels that would overlap,
 * so text added earlier takes precedence over later labels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.Titles;



namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Lays out one series' entry in the surface legend for a horizontal scale: wrapped title,
        /// colour scale with labels, optional units text and checkboxes. Does nothing when the
        /// entry is not visible. Text goes into textItems and textEntries, which are filled
        /// together so each global::ElvaRo.RenderingDefinitions.BatchTextDrawItem can hold a ref to the matching ElvaRo.RenderingDefinitions.TextWithDimensions's rbgwz.
        /// </summary>
        private void DrawLegendBoxFilledItemVertical(int left, int top, object item, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, int requiredScaleWidth, bool scaleOption, int checkboxX, int checkboxY, bool unusedFlag, bool visible, double contourLineWidth, ColorRD fillColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int labelSpacing, int titleRows, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<ElvaRo.RenderingDefinitions.TextWithDimensions> textItems, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textEntries, LegendBoxBase legendBox)
        {
            // Returning before anything is measured means a hidden entry adds nothing to textItems
            // or textEntries and leaves the series' stored title rectangle as it was.
            if (!visible)
            {
                return;
            }
            LegendBoxSurfaces surfaces = GetLegendBoxScale(legendBox);
            // The title is split on line feed (character 10) and each piece becomes its own row; a
            // title without line feeds yields one piece, so titleLines[0] exists for any non-null
            // title.
            string[] titleLines = title.m_strTitleText.Split(new char[1] { Convert.ToChar(10) });
            global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legendBox.m_fontUnitsText;
            // scaleLabelHeight is the height of the rectangle rbjbe returns for the string from
            // tawgm.rbqwg in the value-label font; it is used only to push the units text down by
            // half a label.
            int scaleLabelHeight = (int)rbjbe(tawgm.rbqwg(68511), legendBox.m_fontValueText).Height;
            RectangleRD lineBounds = rbjbe(titleLines[0], titleFont);
            int lineHeight = (int)lineBounds.Height;
            // Example: titleRows 3 and a two-line title give firstRow 1, so the lines occupy rows
            // 1 and 2 and end on the same bottom row as a three-line title would.
            int firstRow = titleRows - titleLines.Length;
            // GetSeriesTitleColor returns m_colorSeriesTitle itself for item types it does not
            // handle, so the fallback is the same in both branches.
            ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(item, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            // For these three series types, scaleLabelHeight drops to zero when taweo.rbllz
            // returns false for the series' palette, which removes the half-label shift from the
            // units text; other item types keep the height computed above.
            if (item is IntensitySeriesBase)
            {
                if (!taweo.rbllz((item as IntensitySeriesBase).m_palette))
                {
                    scaleLabelHeight = 0;
                }
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
            {
                if (!taweo.rbllz((item as ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase).m_palette))
                {
                    scaleLabelHeight = 0;
                }
            }
            else if (item is ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar)
            {
                if (!taweo.rbllz((item as ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar).m_palette))
                {
                    scaleLabelHeight = 0;
                }
            }
            int boundsX = 0;
            int boundsY = 0;
            int boundsWidth = 0;
            int boundsHeight = 0;
            // Text runs horizontally when the scale is hidden or its title position is Top; any
            // other position with a visible scale takes the else branch, where lines are rotated
            // by 90 degrees.
            if (!surfaces.m_bVisible || (surfaces.m_bVisible &&
                surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                // Vertical placement of the surface legend box title positions.
                boundsX = left + titleOffset.X;
                // Example: top 10, titleOffset.Y 2, firstRow 1 and lineHeight 14 give boundsY 26,
                // the top of the first drawn row.
                boundsY = top + firstRow * lineHeight + titleOffset.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    RectangleRD lineSize = rbjbe(line, titleFont);
                    // lineRect uses boundsY for every line, so ClipToLegendContent and
                    // TruncateTextToFit see each line at the vertical position of the first drawn
                    // row.
                    RectangleRD lineRect = new RectangleRD(boundsX, boundsY,
                        lineSize.Width, lineSize.Height);
                    // A line the legend box rejects is not added at all. A line whose rectangle
                    // was narrowed is shortened by TruncateTextToFit to fit.
                    if (ClipToLegendContent(legendBox, ref lineRect, false))
                    {
                        if (lineRect.Width < lineSize.Width)
                        {
                            TruncateTextToFit(ref line, titleFont, rbjbe, ref lineRect, boundsX);
                        }
                        // The TextWithDimensions must be added before the BatchTextDrawItem is
                        // built, because the entry takes a ref to textItems[Count -
                        // 1].m_rectTextMeasured; swapping the two adds would bind the ref to the
                        // previous item's rectangle.
                        textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(line, RectangleRD.Empty, false));
                        // The draw position uses the unclipped left edge and row lineIndex +
                        // firstRow, so a line rejected by the clip leaves an empty row instead of
                        // pulling later lines up.
                        textEntries.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, line,
                            new ElvaRo.RenderingDefinitions.PointFloat(left + titleOffset.X,
                            top + (lineIndex + firstRow) * lineHeight + titleOffset.Y),
                            titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0,
                            ref textItems[textItems.Count - 1].m_rectTextMeasured));
                        // Only accepted lines add to boundsHeight, so the stored title rectangle
                        // can be shorter than titleLines.Length rows.
                        boundsHeight += lineHeight;
                        // The width is taken from the text after any truncation, so boundsWidth is
                        // the widest line as it will actually appear.
                        lineBounds = rbjbe(line, titleFont);
                        int lineWidth = (int)lineBounds.Width;
                        if (boundsWidth < lineWidth)
                        {
                            boundsWidth = lineWidth;
                        }
                    }
                }
            }
            else
            {
                // Horizontal placement of the surface legend box title positions.
                if (surfaces.m_iScaleSizeDim1 < requiredScaleWidth)
                {
                    // A scale shorter than requiredScaleWidth moves the checkbox down by the
                    // difference: required 120 with a scale of 100 adds 20 to checkboxY.
                    checkboxY += requiredScaleWidth - surfaces.m_iScaleSizeDim1;
                }
                // Rotated lines are laid out as columns one lineHeight wide, shifted left by half
                // a line; example left 0, firstRow 1, lineHeight 14 and offset 0 put the first
                // column at x 7.
                boundsX = left +
                    firstRow * lineHeight + titleOffset.X - lineHeight / 2;
                boundsY = top + titleOffset.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(line, RectangleRD.Empty, false));
                    textEntries.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, line,
                        new ElvaRo.RenderingDefinitions.PointFloat(left + (lineIndex + firstRow) * lineHeight + titleOffset.X - lineHeight / 2, top + titleOffset.Y),
                        titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Near, 90.0,
                        ref textItems[textItems.Count - 1].m_rectTextMeasured));
                    RectangleRD lineSize = rbjbe(line, titleFont);
                    boundsWidth += (int)lineSize.Height;
                    int lineWidth = (int)lineSize.Width;
                    if (boundsHeight < lineWidth)
                    {
                        boundsHeight = lineWidth;
                    }
                }
                // Moving boundsY up by the longest line makes the stored rectangle end at top +
                // titleOffset.Y and extend upward from there.
                boundsY -= boundsHeight;
            }
            // The title rectangle is kept on the series' legend object, which for polar series is
            // reached through rbmdn; item types other than these three get no rectangle stored.
            if (item is SeriesBaseXY)
            {
                (item as SeriesBaseXY).m_legendBoxObject.m_rectLegendBoxTitleText
                    = new RectangleRD(boundsX, boundsY,
                    boundsWidth, boundsHeight);
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.SeriesBase3D)
            {
                (item as ElvaRo.WPF.Charting.Series3D.SeriesBase3D).m_legendBoxObject.m_rectLegendBoxTitleText
                    = new RectangleRD(boundsX, boundsY,
                    boundsWidth, boundsHeight);
            }
            else if (item is ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar)
            {
                (item as ElvaRo.WPF.Charting.SeriesPolar.PointLineSeriesPolar).rbmdn.m_rectLegendBoxTitleText
                    = new RectangleRD(boundsX, boundsY,
                    boundsWidth, boundsHeight);
            }
            // Add the surface scale and its units text.
            if (surfaces != null && surfaces.m_bVisible)
            {
                // The scale method appends its value labels to the same textItems and textEntries
                // lists, so they go into the same batch as the title lines.
                DrawLegendBoxVerticalScaleGDI(left, top, labelSpacing, item, scaleOption, contourLineWidth, fillColor, fillStyle, palette, legendBox, scaleOffset, textItems, 
                    textEntries);
                if (!string.IsNullOrEmpty(unitsText))
                {
                    // Units text is split on line feeds like the title, and the height of the
                    // first line is used as the step between all units lines.
                    string[] unitsLines = unitsText.Split(new char[1] { Convert.ToChar(10) });
                    RectangleRD unitsBounds = rbjbe(unitsLines[0], unitsFont);
                    int unitsLineHeight = (int)unitsBounds.Height;
                    int unitsX = unitsOffset.X;
                    // Example: unitsOffset.Y 40, labelSpacing 4 and scaleLabelHeight 12 put the
                    // first units line at top + 50 and each later line one unitsLineHeight lower.
                    int unitsY = unitsOffset.Y + labelSpacing + scaleLabelHeight / 2;
                    for (int unitsIndex = 0; unitsIndex < unitsLines.Length; unitsIndex++)
                    {
                        string unitsLine = unitsLines[unitsIndex];
                        textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(unitsLine, RectangleRD.Empty, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem entry = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, unitsLine,
                                    new ElvaRo.RenderingDefinitions.PointFloat(left + unitsX, top + unitsY),
                                    unitsFont, legendBox.m_colorUnits, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0,
                                    ref textItems[textItems.Count - 1].m_rectTextMeasured);
                        // Units entries get m_rectFTextMeasured from the rbjbe rectangle of their
                        // own text, which the title entries above do not set.
                        entry.m_rectFTextMeasured = rbjbe(unitsLine, unitsFont);
                        textEntries.Add(entry);
                        unitsY += unitsLineHeight;
                    }
                }
            }
            // Add checkboxes.
            if (legendBox.m_bShowCheckboxes)
            {
                // checkboxY may already have been moved down above when the scale is shorter than
                // requiredScaleWidth.
                DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(item, checkboxX, checkboxY, labelSpacing, legendBox);
            }
        }
        /// <summary>
        /// Same layout as DrawLegendBoxFilledItemVertical, with two differences: the title colour switches to the highlight
        /// colour on hover or highlight, and units lines stack upward. Checkboxes are always added
        /// here, without checking m_bShowCheckboxes.
        /// </summary>
        private void DrawLegendBoxFilledItemHorizontal(int left, int top, int checkboxX, int checkboxY, object item, global::ElvaRo.RenderingDefinitions.SharedFont titleFont, bool unusedFlag, bool visible, double contourLineWidth, ColorRD fillColor, SurfaceFillStyle fillStyle, BorderedFilledTitle title, ValueRangePalette palette, string unitsText, int labelSpacing, int titleRows, ref PointInt titleOffset, ref PointInt scaleOffset, ref PointInt unitsOffset, List<ElvaRo.RenderingDefinitions.TextWithDimensions> textItems, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textEntries, LegendBoxBase legendBox)
        {
            if (!visible)
            {
                return;
            }
            LegendBoxSurfaces surfaces = GetLegendBoxScale(legendBox);
            string[] titleLines = title.m_strTitleText.Split(new char[1] { Convert.ToChar(10) });
            global::ElvaRo.RenderingDefinitions.SharedFont unitsFont = legendBox.m_fontUnitsText;
            int lineHeight = (int)rbjbe(titleLines[0], title.m_font).Height;
            int firstRow = titleRows - titleLines.Length;
            // This is only the starting colour; the type checks below can replace it with the
            // highlight colour.
            ColorRD titleColor = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(item, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            if (item is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries = item as IntensitySeriesBase;
                // && binds tighter than ||, so the highlight colour applies when the series is
                // hovered and m_bHighlightSeriesWhenMouseOverTitle is on, or whenever
                // IsHighlighted() is true regardless of that setting.
                if (intensitySeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || intensitySeries.IsHighlighted())
                {
                    titleColor = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
            {
                ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase surfaceSeries =
                    item as ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase;
                if (surfaceSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surfaceSeries.IsHighlighted())
                {
                    titleColor = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            else if (item is RoundItemBase)
            {
                // Round items follow the same hover-or-highlight rule; any item type not matched
                // here keeps titleColor.
                RoundItemBase roundItem = item as RoundItemBase;
                if (roundItem.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || roundItem.IsHighlighted())
                {
                    titleColor = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            int boundsX = 0;
            int boundsY = 0;
            int boundsWidth = 0;
            int boundsHeight = 0;
            // The same choice as in DrawLegendBoxFilledItemVertical: horizontal rows when the
            // scale is hidden or titled at Top, rotated columns otherwise.
            if (!surfaces.m_bVisible || (surfaces.m_bVisible &&
                surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                // Vertical placement of the surface legend box title positions.
                boundsX = left + titleOffset.X;
                boundsY = top + firstRow * lineHeight + titleOffset.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    RectangleRD lineSize = rbjbe(line, titleFont);
                    RectangleRD lineRect = new RectangleRD(boundsX, boundsY,
                        lineSize.Width, lineSize.Height);
                    if (ClipToLegendContent(legendBox, ref lineRect, false))
                    {
                        if (lineRect.Width < lineSize.Width)
                        {
                            TruncateTextToFit(ref line, titleFont, rbjbe, ref lineRect, boundsX);
                        }
                        // As in the other method, the TextWithDimensions goes in before the entry
                        // that holds a ref to its m_rectTextMeasured.
                        textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(line, RectangleRD.Empty, false));
                        // Here the width comes from the rectangle after clipping. DrawLegendBoxFilledItemVertical measures
                        // the shortened text instead.
                        int lineWidth = (int)lineRect.Width;
                        textEntries.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, line,
                            new ElvaRo.RenderingDefinitions.PointFloat(left + titleOffset.X,
                            top + (lineIndex + firstRow) * lineHeight + titleOffset.Y),
                            titleFont, titleColor,
                            global::ElvaRo.RenderingDefinitions.Alignment.Far,
                            global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0,
                            ref textItems[textItems.Count - 1].m_rectTextMeasured));
                        boundsHeight += lineHeight;
                        if (boundsWidth < lineWidth)
                        {
                            boundsWidth = lineWidth;
                        }
                    }
                }
            }
            else
            {
                // Columns start at left + firstRow * lineHeight, without the half-line left shift
                // that DrawLegendBoxFilledItemVertical applies.
                boundsX = left + firstRow * lineHeight + titleOffset.X;
                boundsY = top + titleOffset.Y;
                for (int lineIndex = 0; lineIndex < titleLines.Length; lineIndex++)
                {
                    string line = titleLines[lineIndex];
                    textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(line, RectangleRD.Empty, false));
                    textEntries.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, line,
                        new ElvaRo.RenderingDefinitions.PointFloat(left + (lineIndex + firstRow) * lineHeight + titleOffset.X,
                        top + titleOffset.Y),
                        titleFont, titleColor,
                        global::ElvaRo.RenderingDefinitions.Alignment.Far,
                        global::ElvaRo.RenderingDefinitions.Alignment.Near, 90.0, ref textItems[textItems.Count - 1].m_rectTextMeasured));
                    // As in the rotated branch of the other method, line heights sum into the
                    // block width and the longest line sets its height.
                    RectangleRD lineSize = rbjbe(line, titleFont);
                    boundsWidth += (int)lineSize.Height;
                    int lineWidth = (int)lineSize.Width;
                    if (boundsHeight < lineWidth)
                    {
                        boundsHeight = lineWidth;
                    }
                }
                boundsY -= boundsHeight;
            }
            // Add the surface scale and its units text.
            if (surfaces != null && surfaces.m_bVisible)
            {
                // Scale segments run left to right along the x axis and their labels go into the
                // same text lists.
                DrawLegendBoxHorizontalScaleGDI(left, top, labelSpacing, item, contourLineWidth, fillColor, fillStyle, palette, legendBox, scaleOffset, textItems, 
                    textEntries);
                if (!string.IsNullOrEmpty(unitsText))
                {
                    string[] unitsLines = unitsText.Split(new char[1] { Convert.ToChar(10) });
                    int unitsX = unitsOffset.X;
                    int unitsY = unitsOffset.Y;
                    int unitsLineHeight = (int)rbjbe(unitsLines[0], unitsFont).Height;
                    for (int unitsIndex = 0; unitsIndex < unitsLines.Length; unitsIndex++)
                    {
                        // Lines are taken last first while unitsY decreases, so the last line sits
                        // at unitsOffset.Y and earlier lines stack above it; "mV\nrange" puts
                        // "range" at unitsOffset.Y and "mV" one line higher, keeping the reading
                        // order top to bottom.
                        string unitsLine = unitsLines[unitsLines.Length - unitsIndex - 1];
                        textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(unitsLine, RectangleRD.Empty, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem entry = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, unitsLine,
                                    new ElvaRo.RenderingDefinitions.PointFloat(left + unitsX, top + unitsY), unitsFont,
                                    legendBox.m_colorUnits, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0,
                                    ref textItems[textItems.Count - 1].m_rectTextMeasured);
                        entry.m_rectFTextMeasured = rbjbe(unitsLine, unitsFont);
                        textEntries.Add(entry);
                        unitsY -= unitsLineHeight;
                    }
                }
            }
            // Add checkboxes.
            DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(item, checkboxX, checkboxY, labelSpacing, legendBox);
        }
        /// <summary>
        /// Draws a horizontal colour scale: one filled segment per palette step laid out left to
        /// right, wireframe overlays, contour markers at step boundaries, value labels centred on
        /// boundaries below the scale, and a border. Segment widths depend on the palette's label
        /// mode, and rounding remainders are carried so the integer widths add up to the scale
        /// length.
        /// </summary>
        private void DrawLegendBoxHorizontalScaleGDI(int left, int top, int labelSpacing, object item, double contourLineWidth, ColorRD fillColor, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt scaleOffset, List<ElvaRo.RenderingDefinitions.TextWithDimensions> textItems, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textEntries)
        {
            LegendBoxSurfaces surfaces = GetLegendBoxScale(legendBox);
            float contourWidth = (float)contourLineWidth;
            float borderWidth = surfaces.m_iScaleBorderWidth;
            // The scale length m_iScaleSizeDim1 runs along x and is split among the steps;
            // m_iScaleSizeDim2 is the thickness along y.
            float scaleLength = surfaces.m_iScaleSizeDim1;
            float scaleThickness = surfaces.m_iScaleSizeDim2;
            float offsetX = scaleOffset.X;
            float offsetY = scaleOffset.Y;
            ColorRD labelColor = legendBox.m_colorSeriesValue;
            global::ElvaRo.RenderingDefinitions.SharedFont labelFont = legendBox.m_fontValueText;
            SizeDoubleXY gridSize = surfaces.m_sizeGrid;
            // scaleX and scaleY are the top-left corner of the scale; offsetX later advances along
            // it as segments are placed.
            float scaleX = left + offsetX;
            float scaleY = top + offsetY;
            // The contour width becomes zero when the series' contour line style or type is 0,
            // which turns off the contour markers below; other item types keep contourLineWidth.
            if (item is WaterfallSeries3D)
            {
                contourWidth = (float)((item as WaterfallSeries3D).m_contourLineStyle == 0 ? 0.0 : contourLineWidth);
            }
            else if (item is SurfaceGridSeries3D)
            {
                contourWidth = (float)((item as SurfaceGridSeries3D).m_contourLineType == 0 ? 0.0 : contourLineWidth);
            }
            else if (item is SurfaceMeshSeries3D)
            {
                contourWidth = (float)((item as SurfaceMeshSeries3D).m_contourLineType == 0 ? 0.0 : contourLineWidth);
            }
            else if (item is IntensitySeriesBase)
            {
                contourWidth = (float)((item as IntensitySeriesBase).m_contourLineType == 0 ? 0.0 : contourLineWidth);
            }
            // When the count of rblhf differs from the count of m_listSteps (taken as 0 when the
            // list is null), palette.rblhk() runs before rblhg is read into steps.
            if (palette.rblhf.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
            {
                palette.rblhk();
            }
            List<PaletteStep> steps = palette.rblhg;
            int stepCount = steps.Count;
            // With no steps the method returns before drawing anything or adding any label.
            if (stepCount < 1)
            {
                return;
            }
            // By default valueRange is the linear span from m_dMinValue to the last step's
            // maximum, for example 0 to 100 gives 100.
            double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double pixelLength = surfaces.m_iScaleSizeDim1;
            string labelText = "";
            RectangleRD labelRect = RectangleRD.Empty;
            // A zero or negative scale length returns before any fill, label or border is drawn.
            if (pixelLength <= 0.0)
            {
                return;
            }
            // Contour rectangles and fills are collected during the segment loop and rendered only
            // after every segment, so they are drawn over the segment fills.
            List<RectangleRD> contourRects = new List<RectangleRD>(5);
            List<Fill> contourFills = new List<Fill>(5);
            int contourCount = 0;
            bool isLogarithmic = palette.rblhl();
            double stepValue = 1.0;
            double fraction;
            // fraction first holds the first segment's pixel width as a double; its integer part
            // becomes the width and the remainder is carried forward.
            switch (palette.m_LegendLabelShowMode)
            {
                case LegendLabelShowMode.ValueDependedLogarithmical:
                    {
                        if (isLogarithmic)
                        {
                            // In log2 units: min 1 and step maxima 2, 4 and 8 on 90 px give
                            // valueRange 3 and stepValue 1, so the first segment is 30 px, and
                            // later steps (log2 4 - log2 2 = 1) are also 30 px each.
                            valueRange = Math.Log(steps[stepCount - 1].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2);
                            stepValue = Math.Abs(Math.Log(steps[0].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2));
                            fraction = pixelLength * stepValue / valueRange;
                        }
                        else
                        {
                            fraction = pixelLength * stepValue / valueRange;
                        }
                        break;
                    }
                case LegendLabelShowMode.EquidistantAllocation:
                    {
                        // Equidistant mode gives every step the same share of the length
                        // regardless of its values.
                        fraction = pixelLength / stepCount;
                        break;
                    }
                default:
                    {
                        fraction = pixelLength * stepValue / valueRange;
                        break;
                    }
            }
            // Example: 100 px and three equidistant steps of 33.33 give widths 33 and 33; on the
            // third step the carried remainder reaches 1.0, so it gets 34, and the total is
            // exactly 100.
            float segmentWidth = (int)fraction;
            fraction -= segmentWidth;
            RectangleRD segmentRect = new RectangleRD(scaleX, scaleY, segmentWidth, scaleThickness);
            LineStyle borderLine = new LineStyle(null);
            Fill segmentFill = null;
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;
            // Step 0's fill; the same variable is disposed and replaced for each later step, and
            // the last one is disposed at the end.
            segmentFill = GetSurfaceFill(fillStyle, palette, steps, fillColor, 0, true, false);
            RectangleRD clipRect = segmentRect;
            // A segment is drawn only when ClipToLegendContent accepts its rectangle; the fill
            // gets the unclipped segmentRect, while m_viewXY.rblup is set to the clipped rectangle
            // in whole pixels for the duration of the call and then restored.
            if (ClipToLegendContent(legendBox, ref clipRect, true))
            {
                RectangleRD savedRect = m_viewXY.rblup;
                m_viewXY.rblup = new RectangleRD((int)clipRect.X,
                    (int)clipRect.Y, (int)clipRect.Width, (int)clipRect.Height);
                DrawLegendBoxHorizontalScaleFillGDI(fillStyle, segmentRect, segmentFill, segmentRect);
                m_viewXY.rblup = savedRect;
                // The GDI clip is narrowed to the segment for the wireframe and then restored, so
                // drawing after this is not limited to this segment.
                RectangleRD savedClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(clipRect);
                DrawWireframeLegendBoxHorizontalGDI(item, scaleX, scaleY,
                    gridWidth, gridHeight,
                    scaleLength, scaleThickness,
                    steps, 0);
                m_rdGDI.SetClipRect(savedClip);
            }
            // Labels sit below the scale by labelSpacing, the scale thickness and twice the border
            // width, so they clear the border drawn on both the top and the bottom edges.
            int doubleBorder = surfaces.m_iScaleBorderWidth * 2;
            // taweo.rblma with index -1 gives the text for the scale's start; each label is
            // centred horizontally on its boundary x.
            labelText = taweo.rblma(item, palette, -1);
            labelRect = rbjbe(labelText, labelFont);
            float labelY = scaleY + labelSpacing + scaleThickness + doubleBorder;
            float labelX = scaleX - labelRect.Width / 2;
            labelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
            // The start label is added first when m_bShowMinValueLegendLabel is set, so later
            // labels that overlap it are the ones dropped.
            if (palette.m_bShowMinValueLegendLabel)
            {
                textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(labelText, labelRect, false));
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem entry = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, labelText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY),
                    labelFont, labelColor,
                    global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textItems[textItems.Count - 1].m_rectTextMeasured);
                entry.m_rectFTextMeasured = rbjbe(labelText, labelFont);
                textEntries.Add(entry);
            }
            // After this step segmentX is the right edge of the first segment, which is also the
            // boundary with step 1.
            offsetX += segmentWidth;
            float segmentX = left + offsetX;
            // Drawing the first color range
            if (0 < contourWidth)
            {
                // The marker lies inside the first segment against its right edge and uses step
                // 0's colour from GetLegendMarkerColor.
                RectangleRD contourRect = new RectangleRD(segmentX - contourWidth, scaleY, contourWidth, scaleThickness);
                contourRects.Add(contourRect);
                Fill contourFill = new Fill(null);
                contourFill.m_color = GetLegendMarkerColor(item, steps, 0);
                contourFill.m_enumStyle = RectFillStyle.ColorOnly;
                contourFill.m_enumGradientFillType = GradientFill.Solid;
                contourFills.Add(contourFill);
            }
            for (int stepIndex = 1; stepIndex < stepCount; stepIndex++)
            {
                double stepWidth;
                switch (palette.m_LegendLabelShowMode)
                {
                    case LegendLabelShowMode.ValueDependedLogarithmical:
                        {
                            if (isLogarithmic)
                            {
                                // In logarithmic mode a step's width is proportional to the log2
                                // ratio of its maximum to the previous maximum, in the same units
                                // as valueRange.
                                stepValue = Math.Log(steps[stepIndex].m_dMaxValue, 2) - Math.Log(steps[stepIndex - 1].m_dMaxValue, 2);
                            }
                            else
                            {
                                stepValue = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;
                            }
                            stepWidth = stepValue * pixelLength / valueRange;
                            break;
                        }
                    case LegendLabelShowMode.EquidistantAllocation:
                        {
                            stepWidth = pixelLength / stepCount;
                            break;
                        }
                    default:
                        {
                            // Linear mode: width proportional to the difference of consecutive
                            // maxima; example range 100 on 200 px with maxima 20 and 50 gives 30 *
                            // 200 / 100 = 60 px.
                            stepValue = steps[stepIndex].m_dMaxValue - steps[stepIndex - 1].m_dMaxValue;
                            stepWidth = stepValue * pixelLength / valueRange;
                            break;
                        }
                }
                // The integer part is the width; the carried fraction adds one extra pixel
                // whenever it reaches 1, and that pixel is subtracted from the carry.
                segmentWidth = (int)stepWidth;
                stepWidth -= segmentWidth;
                fraction += stepWidth;
                if (1 <= fraction)
                {
                    segmentWidth++;
                    fraction--;
                }
                // segmentX is now the left edge of step stepIndex, which is the boundary between
                // it and the previous step.
                segmentX = left + offsetX;
                segmentRect = new RectangleRD(segmentX, scaleY, segmentWidth, scaleThickness);
                if (segmentFill != null)
                {
                    // The previous step's fill is disposed before it is replaced, so only one
                    // segment Fill is held at a time.
                    segmentFill.Dispose();
                }
                segmentFill = GetSurfaceFill(fillStyle, palette, steps, fillColor, stepIndex, true, false);
                clipRect = segmentRect;
                if (ClipToLegendContent(legendBox, ref clipRect, true))
                {
                    RectangleRD savedRect = m_viewXY.rblup;
                    m_viewXY.rblup = new RectangleRD((int)clipRect.X,
                        (int)clipRect.Y, (int)clipRect.Width, (int)clipRect.Height);
                    DrawLegendBoxHorizontalScaleFillGDI(fillStyle, segmentRect, segmentFill, segmentRect);
                    m_viewXY.rblup = savedRect;
                    RectangleRD savedClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(clipRect);
                    DrawWireframeLegendBoxHorizontalGDI(item, segmentX, scaleY,
                        gridWidth, gridHeight,
                        segmentWidth, scaleThickness,
                        steps, stepIndex);
                    m_rdGDI.SetClipRect(savedClip);
                }
                // Draw the intersection color range
                if (0 < contourWidth && stepIndex < stepCount - 1)
                {
                    RectangleRD contourRect = new RectangleRD(segmentX + segmentWidth -
                        contourWidth, scaleY, contourWidth, scaleThickness);
                    contourRects.Add(contourRect);
                    Fill contourFill = new Fill(null);
                    contourFill.m_color = GetLegendMarkerColor(item, steps, stepIndex);
                    contourFill.m_enumStyle = RectFillStyle.ColorOnly;
                    contourFill.m_enumGradientFillType = GradientFill.Solid;
                    contourFills.Add(contourFill);
                }
                // The boundary at segmentX is labelled with index stepIndex - 1, the value that
                // closes the previous step.
                labelText = taweo.rblma(item, palette, stepIndex - 1);
                labelRect = rbjbe(labelText, labelFont);
                labelX = segmentX - labelRect.Width / 2;
                labelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                // An inner boundary label is added only when it overlaps no text already in
                // textItems (titles and earlier labels included) and the previous step's
                // m_bShowLegendLabel is set.
                if (stepIndex < stepCount - 1 && !Intersect(textItems, labelRect))
                {
                    if (steps[stepIndex - 1].m_bShowLegendLabel)
                    {
                        textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(labelText, labelRect, false));
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem entry = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, labelText,
                            new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY),
                            labelFont, labelColor,
                            global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far,
                            0.0, ref textItems[textItems.Count - 1].m_rectTextMeasured);
                        entry.m_rectFTextMeasured = rbjbe(labelText, labelFont);
                        textEntries.Add(entry);
                    }
                }
                else if (stepIndex == stepCount - 1)
                {
                    string lastText = taweo.rblma(item, palette, stepCount - 1);
                    RectangleRD lastRect = rbjbe(lastText, labelFont);
                    lastRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)(labelX + segmentWidth), (int)labelY);
                    if (steps[stepCount - 1].m_bShowLegendLabel && !Intersect(textItems, labelRect))
                    {
                        // Check whether it overlaps its previous legend item.
                        if (!Intersect(new List<ElvaRo.RenderingDefinitions.TextWithDimensions>() {
                            new ElvaRo.RenderingDefinitions.TextWithDimensions(labelText, labelRect, false)
                            }, lastRect))
                        {
                            textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(labelText, labelRect, false));
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem entry = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, labelText,
                                new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont, labelColor,
                                global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0,
                                ref textItems[textItems.Count - 1].m_rectTextMeasured);
                            entry.m_rectFTextMeasured = rbjbe(labelText, labelFont);
                            textEntries.Add(entry);
                        }
                    }
                }
                // After the loop left + offsetX is the right end of the scale, the sum of all
                // rounded segment widths.
                offsetX += segmentWidth;
            }
            segmentX = left + offsetX;
            // The end label is centred on the scale's right end and added whenever the last step's
            // m_bShowLegendLabel is set, with no overlap test; its TextWithDimensions is created
            // with RectangleRD.Empty rather than labelRect.
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                labelText = taweo.rblma(item, palette, stepCount - 1);
                labelRect = rbjbe(labelText, labelFont);
                textItems.Add(new ElvaRo.RenderingDefinitions.TextWithDimensions(labelText, RectangleRD.Empty, false));
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem lastEntry = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(surfaces, null, labelText,
                    new ElvaRo.RenderingDefinitions.PointFloat(segmentX - labelRect.Width / 2, top +
                    offsetY + labelSpacing + scaleThickness + doubleBorder),
                    labelFont, labelColor,
                    global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textItems[textItems.Count - 1].m_rectTextMeasured);
                lastEntry.m_rectFTextMeasured = rbjbe(labelText, labelFont);
                textEntries.Add(lastEntry);
            }
            // Contour markers are clipped to the whole scale so markers at the ends do not spill
            // past it; each fill is disposed right after it is rendered.
            segmentRect = new RectangleRD(scaleX, scaleY, scaleLength, scaleThickness);
            if (ClipToLegendContent(legendBox, ref segmentRect, true))
            {
                RectangleRD savedClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(segmentRect);
                contourCount = contourRects.Count;
                for (int contourIndex = 0; contourIndex < contourCount; contourIndex++)
                {
                    RenderFill(contourRects[contourIndex], contourFills[contourIndex], false);
                    contourFills[contourIndex].Dispose();
                }
                contourFills.Clear();
                m_rdGDI.SetClipRect(savedClip);
            }
            // The border corners lie half a border width outside the scale; the right edge follows
            // segmentX, the rounded segment total, while the clip rectangle uses scaleLength.
            float borderLeft = scaleX - borderWidth / 2;
            float borderTop = scaleY - borderWidth / 2;
            float borderRight = segmentX + borderWidth / 2;
            float borderBottom = scaleY + scaleThickness + borderWidth / 2;
            clipRect = new RectangleRD(scaleX - borderWidth, scaleY - borderWidth, scaleLength + borderWidth * 2, scaleThickness + borderWidth * 2);
            if (ClipToLegendContent(legendBox, ref clipRect, true))
            {
                borderLine.m_color = surfaces.m_scaleBorderColor;
                borderLine.m_dWidth = borderWidth;
                borderLine.m_enumPattern = LinePattern.Solid;
                borderLine.m_enumAntiAliasing = LineAntialias.None;
                borderLine.m_dashStyle = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
                RectangleRD savedClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(clipRect);
                // The eight points read as four pairs for the top, right, bottom and left edges;
                // the top and bottom pairs extend by another half width on each side so the
                // corners are covered.
                m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(new PointFloat[] {
                    new PointFloat(borderLeft - borderWidth/2, borderTop),
                    new PointFloat(borderRight + borderWidth/2, borderTop),
                    new PointFloat(borderRight, borderTop),
                    new PointFloat(borderRight, borderBottom),
                    new PointFloat(borderLeft - borderWidth/2, borderBottom),
                    new PointFloat(borderRight + borderWidth/2, borderBottom),
                    new PointFloat(borderLeft, borderBottom),
                    new PointFloat(borderLeft, borderTop)
                }.ToRenderingType(), true, borderLine, false), true);
                m_rdGDI.SetClipRect(savedClip);
            }
            // The last step's Fill, left over from the loop, and the border LineStyle are released
            // here.
            if (segmentFill != null)
            {
                segmentFill.Dispose();
            }
            borderLine.Dispose();
        }

        /// <summary>
        /// True if the rectangle overlaps the measured rectangle of any listed text (the scale label placement
        /// above calls it); an empty list gives false.
        /// </summary>
        private bool Intersect(List<ElvaRo.RenderingDefinitions.TextWithDimensions> textItems, RectangleRD rect)
        {
            // A linear scan that returns true on the first hit, so the cost grows with the number
            // of texts already added.
            foreach (ElvaRo.RenderingDefinitions.TextWithDimensions item in textItems)
            {
                if (item.m_rectTextMeasured.IntersectsWith(rect))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The title colour of a legend item (the legend drawing calls it when UseSeriesTitlesColors is on):
        /// the series' own title colour, or colorText when the item type has none.
        /// </summary>
        private ColorRD GetSeriesTitleColor(object series, ColorRD colorText)
        {
            // Types are tested in order and the first match wins; XY series get their colour from
            // GetLegendBoxColor, while the 3D types read m_title.m_color.
            if (series is SeriesBaseXY)
            {
                return (series as SeriesBaseXY).GetLegendBoxColor();
            }
            if (series is ElvaRo.WPF.Charting.Series3D.BarSeries3D)
            {
                return (series as ElvaRo.WPF.Charting.Series3D.BarSeries3D).m_title.m_color;
            }
            if (series is ElvaRo.WPF.Charting.Series3D.PointLineSeries3D)
            {
                return (series as ElvaRo.WPF.Charting.Series3D.PointLineSeries3D).m_title.m_color;
            }
            if (series is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
            {
                return (series as ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase).m_title.m_color;
            }
            // The intensity layer keeps its title in m_titleItem rather than m_title.
            if (series is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
            {
                return (series as ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
            }
            // Any other type, including null, falls through to colorText.
            return colorText;
        }
    }
}
