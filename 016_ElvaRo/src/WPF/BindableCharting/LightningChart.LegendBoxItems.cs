/*
 * Lays out and queues legend box entries for series with a colour palette: intensity series, 3D
 * surface series and round-view items. Two static precalculation methods take a grid cell (x, y,
 * border, row, column, cell size, scroll offsets) and return the positions of its checkbox, icon,
 * text and item origin, and may also rewrite a title start offset passed by ref. The two draw
 * methods take an item origin, checkbox coordinates and start offsets of that form. For each
 * visible title or units row they append a TextWithDimensions and then a BatchTextDrawItem that
 * holds a ref to that entry's m_rectTextMeasured, so the two lists stay paired index by index.
 * They also store the title's bounding rectangle on the series' m_lbMouseObject and call the scale
 * and checkbox drawing for the item.
 */
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region PRECALCULATION

        /// <summary>
        /// Horizontal item positions precalculation.
        /// </summary>
        /// <param name="legendBox">Legend box.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="xOffset">The x offset.</param>
        /// <param name="yOffset">The y offset.</param>
        /// <param name="row">The row.</param>
        /// <param name="col">The col.</param>
        /// <param name="rowHeight">Height of the row.</param>
        /// <param name="colWidth">Width of the col.</param>
        /// <param name="textHeight">Height of the text.</param>
        /// <param name="showIntensityScale">if set to <c>true</c> [show intensity scale].</param>
        /// <param name="hasIntensitySeries">if set to <c>true</c> [has intensity series].</param>
        /// <param name="textX">The text X.</param>
        /// <param name="textY">The text Y.</param>
        /// <param name="checkBoxX">The check box X.</param>
        /// <param name="checkBoxY">The check box Y.</param>
        /// <param name="iconX">The icon X.</param>
        /// <param name="iconY">The icon Y.</param>
        /// <param name="posX">The pos X.</param>
        /// <param name="posY">The pos Y.</param>
        /// <param name="pointTitleStartOffset">The point title start offset.</param>
        private static void PrecalculateHorizontalItemPositions(Views.LegendBoxBase legendBox, int x, int y, int bounds, int xOffset, int yOffset,
            int row, int col, int rowHeight, int colWidth, int textHeight, bool showIntensityScale, bool hasIntensitySeries, out int textX, out int textY,
            out int checkBoxX, out int checkBoxY, out int iconX, out int iconY, out int posX, out int posY, ref PointInt pointTitleStartOffset)
        {
            // The checkbox is the left end of a chain: the icon starts after the checkbox and the
            // text starts after the icon. Each element adds its own size plus ciSpace, so a hidden
            // element takes up no room. Example: x=10, bounds=4, col=2, colWidth=100, xOffset=0
            // gives checkBoxX=214.
            checkBoxX = x + bounds + col * colWidth - xOffset;
            // Categorized legend boxes shift checkBoxX by 8. The icon and text positions are
            // derived from it, so they move by the same 8.
            if (legendBox.IsCategorized())
            {
                checkBoxX += 8;
            }
            iconX = checkBoxX;
            // With checkboxes hidden, iconX stays equal to checkBoxX and the icon takes the
            // checkbox's slot.
            if (legendBox.m_bShowCheckboxes)
                iconX += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
            textX = iconX;
            // With checkbox size 12 and icon width 20, textX = 214 + 12 + ciSpace + 20 + ciSpace.
            // With both hidden, textX = checkBoxX.
            if (legendBox.m_bShowIcons)
                textX += legendBox.m_iLegendBoxIconWidth + ciSpace;
            // Rows use the same origin-plus-border scheme as columns, with a further 2 pixels
            // added. Another 2 are added when an intensity scale is shown.
            textY = y + bounds + row * rowHeight - yOffset + 2;
            if (showIntensityScale)
                textY += 2;
            // When the text is shorter than the checkbox, the text moves down by half the
            // difference so both share a midline. Example: textHeight 10 and checkbox size 16 add
            // 3.
            if (legendBox.m_bShowCheckboxes && textHeight < legendBox.m_iLegendBoxCheckBoxSize)
                textY += (legendBox.m_iLegendBoxCheckBoxSize - textHeight) / 2;
            // The checkbox top is derived back from the text, so it is centred on the text's
            // middle. Example: textY=50, textHeight=10, size=16 gives 50 + 5 - 8 = 47.
            checkBoxY = textY + textHeight / 2 - legendBox.m_iLegendBoxCheckBoxSize / 2;
            // iconY is the checkbox's vertical centre, not its top: 47 + 8 = 55 in the example
            // above.
            iconY = checkBoxY + legendBox.m_iLegendBoxCheckBoxSize / 2;
            // posX and posY are the raw cell origin without the border and without the categorized
            // shift. The draw methods add start offsets to this origin.
            posX = x + col * colWidth - xOffset;
            posY = y + row * rowHeight - yOffset;
            // The title offset is written only when no intensity scale is shown. Otherwise the
            // caller's value passed by ref is left as it was.
            if (!showIntensityScale)
            {
                if (legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
                {
                    // X is the distance from checkbox to text. Y is bounds, plus the
                    // textY-to-checkBoxY gap when the text is shorter than the checkbox. Example:
                    // textY=50, checkBoxY=47, bounds=4 gives Y=7.
                    pointTitleStartOffset = new PointInt(textX - checkBoxX, ((textHeight < legendBox.m_iLegendBoxCheckBoxSize) ? textY - checkBoxY + bounds : bounds));
                    // For intensity series the title X is pulled back by one icon width, so the
                    // title starts at the icon's position instead of the text's.
                    if (hasIntensitySeries)
                        pointTitleStartOffset.X -= legendBox.m_iLegendBoxIconWidth;
                }
                else if (legendBox.m_bShowCheckboxes && !legendBox.m_bShowIcons)
                {
                    // Checkbox only: textX - checkBoxX equals checkbox size plus ciSpace, and one
                    // more ciSpace is added on top.
                    pointTitleStartOffset = new PointInt(textX - checkBoxX + ciSpace, ((textHeight < legendBox.m_iLegendBoxCheckBoxSize) ? textY - checkBoxY + bounds : bounds));
                }
                else if (!legendBox.m_bShowCheckboxes && legendBox.m_bShowIcons)
                {
                    // Icon only: horizontal layouts start the title at the border. Other layouts
                    // use the icon-to-text distance, which is the icon width plus ciSpace.
                    if ((legendBox.m_layout == LegendBoxLayout.Horizontal) || (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan))
                        pointTitleStartOffset = new PointInt(bounds, bounds);
                    else
                        pointTitleStartOffset = new PointInt(textX - iconX, bounds);
                }
                else
                {   // no checkbox, no icon
                    // Neither element is shown, so the title starts at the border on both axes.
                    pointTitleStartOffset = new PointInt(bounds, bounds);
                }
                // The differences above cancel the 8 added to checkBoxX, and posX excludes it. The
                // shift is therefore applied to the offset separately, keeping the title aligned
                // with the moved elements.
                if (legendBox.IsCategorized())
                {
                    pointTitleStartOffset.X += 8;
                }
            }
        }

        /// <summary>
        /// Vertical item position precalculation.
        /// </summary>
        /// <param name="legendBox">Legend box.</param>
        /// <param name="posX">The pos X.</param>
        /// <param name="posY">The pos Y.</param>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="bounds">The bounds.</param>
        /// <param name="xOffset">The x offset.</param>
        /// <param name="yOffset">The y offset.</param>
        /// <param name="row">The row.</param>
        /// <param name="col">The col.</param>
        /// <param name="rowHeight">Height of the row.</param>
        /// <param name="colWidth">Width of the col.</param>
        /// <param name="textHeight">Height of the text.</param>
        /// <param name="hasIntensity">if set to <c>true</c> [has intensity].</param>
        /// <param name="hasOnlyIntensity">if set to <c>true</c> [has only intensity].</param>
        /// <param name="textX">The text X.</param>
        /// <param name="textY">The text Y.</param>
        /// <param name="checkBoxX">The check box X.</param>
        /// <param name="checkBoxY">The check box Y.</param>
        /// <param name="iconX">The icon X.</param>
        /// <param name="iconY">The icon Y.</param>
        /// <param name="pointTitleStartOffset">The point title start offset.</param>
        private static void PrecalculateVerticalItemPositions(Views.LegendBoxBase legendBox, int x, int y, int bounds, int xOffset, int yOffset,
            int row, int col, int rowHeight, int colWidth, int textHeight, bool hasIntensity, bool hasOnlyIntensity, out int textX, out int textY,
            out int checkBoxX, out int checkBoxY, out int iconX, out int iconY, out int posX, out int posY, ref PointInt pointTitleStartOffset)
        {
            // When the item has only intensity content, the icon is treated as hidden, and the
            // text moves into the icon slot.
            bool showIcon = legendBox.m_bShowIcons && !hasOnlyIntensity;

            // The same left-to-right chain as the horizontal variant, except that the icon test
            // uses showIcon.
            checkBoxX = x + bounds + col * colWidth - xOffset;
            if (legendBox.IsCategorized())
            {
                checkBoxX += 8;
            }
            iconX = checkBoxX;
            if (legendBox.m_bShowCheckboxes)
                iconX += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
            textX = iconX;
            if (showIcon)
                textX += legendBox.m_iLegendBoxIconWidth + ciSpace;
            // The base vertical padding is 4 here, against 2 in the horizontal variant.
            textY = y + bounds + row * rowHeight - yOffset + 4;
            // The two halves are truncated separately, which can differ by one from halving the
            // difference. Example: size 16 and textHeight 11 give 8 - 5 = 3, while (16 - 11) / 2 =
            // 2.
            if (legendBox.m_bShowCheckboxes && textHeight < legendBox.m_iLegendBoxCheckBoxSize)
                textY += (legendBox.m_iLegendBoxCheckBoxSize / 2 - textHeight / 2);
            // The intensity shift is applied before checkBoxY and iconY are derived, so the
            // checkbox and icon move down with the text.
            if (hasIntensity)
                textY += ciSpace;
            checkBoxY = textY + textHeight / 2 - legendBox.m_iLegendBoxCheckBoxSize / 2;
            iconY = checkBoxY + legendBox.m_iLegendBoxCheckBoxSize / 2;
            posX = x + col * colWidth - xOffset;
            posY = y + row * rowHeight - yOffset;
            // The title offset is left untouched for items that have intensity content.
            if (!hasIntensity)
            {
                if (legendBox.m_bShowCheckboxes && showIcon)
                {
                    pointTitleStartOffset = new PointInt(textX - checkBoxX, ((textHeight < legendBox.m_iLegendBoxCheckBoxSize) ? textY - checkBoxY + bounds : bounds));
                }
                else if (legendBox.m_bShowCheckboxes && !showIcon)
                {
                    // Checkbox without icon adds two ciSpace beyond the checkbox-to-text distance,
                    // one more than in the horizontal variant.
                    pointTitleStartOffset = new PointInt(textX - checkBoxX + 2 * ciSpace, ((textHeight < legendBox.m_iLegendBoxCheckBoxSize) ? textY - checkBoxY + bounds : bounds));
                }
                else if (!legendBox.m_bShowCheckboxes && showIcon)
                {
                    // Icon only: the X offset is fixed at ciSpace + bounds + icon width, whatever
                    // the layout.
                    pointTitleStartOffset = new PointInt(ciSpace + bounds + legendBox.m_iLegendBoxIconWidth, bounds);
                }
                else
                {   // no checkbox, no icon
                    // Neither checkbox nor icon: X is 2 * ciSpace with no border term, and Y is
                    // the border.
                    pointTitleStartOffset = new PointInt(ciSpace + ciSpace, bounds);
                }
                if (legendBox.IsCategorized())
                {
                    pointTitleStartOffset.X += 8;
                }
            }
        }
        #endregion

        #region DRAW

        /// <summary>
        /// Draw method for filled surface series's legend box item in Vertical layout.
        /// </summary>
        /// <param name="posX">Position X of the item.</param>
        /// <param name="posY">Position Y of the item.</param>
        /// <param name="series">Series object.</param>
        /// <param name="fontSeriesTitle">Font for the series title</param>
        /// <param name="titleRowW">Max width of the series title</param>
        /// <param name="reversed">Suggests whether the scale is reversed.</param>
        /// <param name="checkBoxX">Position X of the check box</param>
        /// <param name="checkBoxY">Position Y of the check box</param>
        /// <param name="visible">Indicates whether the series has geometry visible on scene.</param>
        /// <param name="showInLegendBox">Indicates whether the series is showed in legend box.</param>
        /// <param name="contourLineWidth">Width of the contour lines</param>
        /// <param name="colorTone">Color tone. Used with methods that handling contour lines.</param>
        /// <param name="fillStyle">Fillstyle of the surfaceseries</param>
        /// <param name="title">Title object to retrieve title and units text.</param>
        /// <param name="palette">Color palette</param>
        /// <param name="strUnitsText">Units text</param>
        /// <param name="ciSpace">Space constant</param>
        /// <param name="iTitleRowMaxCount">Max value to show in series title</param>
        /// <param name="pointTitleStartOffset">Start offset point for title</param>
        /// <param name="pointScaleBoxStartOffset">Start offset point for scale box item</param>
        /// <param name="pointUnitTextStartOffset">Start offset point for units item</param>
        /// <param name="legendBox">Legend box, which can use precalculated colors for text brush.</param>
        private void DrawLegendBoxFilledItemVertical(int posX, int posY, object series, ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle, int titleRowW,
            bool reversed, int checkBoxX, int checkBoxY, bool visible, bool showInLegendBox, double contourLineWidth, ElvaRo.RenderingDefinitions.ColorRD colorTone,
            SurfaceFillStyle fillStyle, Titles.BorderedFilledTitle title, ValueRangePalette palette, string strUnitsText,
            int ciSpace, int iTitleRowMaxCount, ref PointInt pointTitleStartOffset, ref PointInt pointScaleBoxStartOffset,
            ref PointInt pointUnitTextStartOffset, List<TextWithDimensions> listItemTexts, List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchTexts,
            Views.LegendBoxBase legendBox)
        {
            // Items hidden from the legend add no texts and leave the series' stored title
            // rectangle unchanged.
            if (showInLegendBox == false)
                return;

            // The surface legend box settings decide, through visibility and title position,
            // whether the title is drawn flat or rotated. They also decide whether a scale and
            // units are drawn at all.
            Views.LegendBoxSurfaces legendBoxSurface = GetLegendBoxSurface(legendBox);

            // String.Split always returns at least one element, so titleRows[0] exists even for an
            // empty title.
            string[] titleRows = title.m_strTitleText.Split('\n');
            ElvaRo.RenderingDefinitions.SharedFont fontUnitText = legendBox.m_fontUnitsText;
            // The height of "0" in the value font is used only to push the units text down. It is
            // set to zero further down when the palette shows no labels.
            ElvaRo.RenderingDefinitions.RectangleRD rectBBoxText = m_measureString("0", legendBox.m_fontValueText);
            int textHeight = (int)rectBBoxText.Height;

            ElvaRo.RenderingDefinitions.RectangleRD rectSeriesTitleBBox;
            
            rectSeriesTitleBBox = m_measureString(titleRows[0], fontSeriesTitle);
            // The first row's height is used as the step for every row, so all rows are spaced
            // equally.
            int iRowH = (int)rectSeriesTitleBBox.Height;
            

            // This is the number of unused title rows. Example: iTitleRowMaxCount=3 and a one-row
            // title give 2, which moves the title down by two row heights so shorter titles line
            // up at the bottom. A title with more rows than the maximum gives a negative value and
            // moves up.
            int iRateOfFreedomTitle = iTitleRowMaxCount - titleRows.Length;

            // The series' own title colour is used only when the legend box opts in; otherwise the
            // shared title colour is used. Highlighting below can override either.
            ElvaRo.RenderingDefinitions.ColorRD titleBrush = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;

            // Because && binds tighter than ||, IsHighlighted() alone selects the highlight
            // colour. Mouse-over (IdleOver) selects it only when the legend box enables highlight
            // on hover.
            if (series is SeriesXY.IntensitySeriesBase)
            {
                SeriesXY.IntensitySeriesBase intensitySeries = series as SeriesXY.IntensitySeriesBase;
                if (intensitySeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || intensitySeries.IsHighlighted())
                    titleBrush = legendBox.m_colorHighlightSeriesTitle;

                // With palette labels not visible, textHeight becomes 0, so the units text further
                // down is offset only by ciSpace.
                if (Views.LegendBoxLayoutCalculator.VisibleLabelsOnPalette(intensitySeries.m_palette) == false)
                    textHeight = 0;
            }
            else if (series is Series3D.SurfaceSeries3DBase)
            {
                Series3D.SurfaceSeries3DBase surfaceSeries = series as Series3D.SurfaceSeries3DBase;
                if (surfaceSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surfaceSeries.IsHighlighted())
                    titleBrush = legendBox.m_colorHighlightSeriesTitle;

                if (Views.LegendBoxLayoutCalculator.VisibleLabelsOnPalette(surfaceSeries.m_palette) == false)
                    textHeight = 0;
            }
            else if (series is Views.ViewRound.RoundItemBase)
            {
                Views.ViewRound.RoundItemBase itemSeries = series as Views.ViewRound.RoundItemBase;
                if (itemSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || itemSeries.IsHighlighted())
                    titleBrush = legendBox.m_colorHighlightSeriesTitle;

                if (Views.LegendBoxLayoutCalculator.VisibleLabelsOnPalette(itemSeries.m_palette) == false)
                    textHeight = 0;
            }
            else
            {   // unknown type
            }

            // The title bounds and the accumulated area together form the rectangle stored on the
            // series' m_lbMouseObject.
            int titleBoundsX;
            int titleBoundsY;
            int titleTextBBoxAreaWidth = 0;
            int titleTextBBoxAreaHeight = 0;

            // The condition reduces to the surface legend being hidden or its title position being
            // Top. In that case rows are drawn flat; otherwise they are drawn rotated 90 degrees.
            if (!legendBoxSurface.m_bVisible || (legendBoxSurface.m_bVisible && legendBoxSurface.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                titleBoundsX = posX + pointTitleStartOffset.X;
                // The stored rectangle's top includes the unused-row shift, so it starts at the
                // first drawn row.
                titleBoundsY = posY + iRateOfFreedomTitle * iRowH + pointTitleStartOffset.Y;
                for (int r = 0; r < titleRows.Length; r++)
                {
                    string strRow = titleRows[r];

                    // Every row is tested with a rectangle placed at the title's top-left, not at
                    // the row's own Y position.
                    ElvaRo.RenderingDefinitions.RectangleRD rowBBox = m_measureString(strRow, fontSeriesTitle);
                    ElvaRo.RenderingDefinitions.RectangleRD itemTitleMeasuredResultRow = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, rowBBox.Width, rowBBox.Height);
                    // Rows for which the check fails are skipped completely: no text is queued and
                    // they add nothing to the stored area.
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref itemTitleMeasuredResultRow, false) == true)
                    {
                        // When the check narrowed the rectangle, FitTextInRectangle may replace
                        // strRow by ref, and the replaced text is what gets queued.
                        if (itemTitleMeasuredResultRow.Width < rowBBox.Width)
                            FitTextInRectangle(ref strRow, fontSeriesTitle, m_measureString, ref itemTitleMeasuredResultRow, titleBoundsX);

                        // The text entry must be added before the batch item, because the batch
                        // item takes a ref to the last entry's m_rectTextMeasured.
                        listItemTexts.Add(new TextWithDimensions(strRow, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        // Row r is drawn (r + unused rows) row heights below the title offset.
                        // Example: iRowH=14 with two unused rows places row 0 at posY + offset.Y +
                        // 28.
                        listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurface, null, strRow,
                            new ElvaRo.RenderingDefinitions.PointFloat(posX + pointTitleStartOffset.X, posY + (r + iRateOfFreedomTitle) * iRowH + pointTitleStartOffset.Y), fontSeriesTitle, titleBrush,
	                            ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                        // The area height grows by one row height for each accepted row only.
                        titleTextBBoxAreaHeight += iRowH;

                        // The width is re-measured after fitting, so a shortened row counts at its
                        // shortened width.
                        rectBBoxText = m_measureString(strRow, fontSeriesTitle);
                        int iRowW = (int)rectBBoxText.Width;
                        if (titleTextBBoxAreaWidth < iRowW)
                        {
                            titleTextBBoxAreaWidth = iRowW;
                        }
                    }
                }
            }
            else
            {
                
                // If the scale's first dimension is shorter than titleRowW, the checkbox moves
                // down by the difference. Example: titleRowW 120 and dimension 100 add 20.
                // checkBoxY is a by-value parameter, so only the checkbox call below sees this.
                if (legendBoxSurface.m_iScaleSizeDim1 < titleRowW)
                    checkBoxY += (titleRowW - legendBoxSurface.m_iScaleSizeDim1);


                // Rotated rows are stacked along X: each unused row shifts right by one row
                // height, and the whole title moves back by half a row.
                titleBoundsX = posX + iRateOfFreedomTitle * iRowH + pointTitleStartOffset.X - iRowH / 2;
                titleBoundsY = posY + pointTitleStartOffset.Y;

                for (int r = 0; r < titleRows.Length; r++)
                {
                    string strRow = titleRows[r];

                    listItemTexts.Add(new TextWithDimensions(strRow, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                    // Rotated rows are queued without the client-area check or fitting, and with a
                    // 90 degree angle and Far/Near alignment.
                    listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurface, null, strRow,
                        new ElvaRo.RenderingDefinitions.PointFloat(posX + (r + iRateOfFreedomTitle) * iRowH + pointTitleStartOffset.X - iRowH / 2, posY + pointTitleStartOffset.Y), fontSeriesTitle, titleBrush,
	                        ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Near, 90.0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                    ElvaRo.RenderingDefinitions.RectangleRD rowBBox = m_measureString(strRow, fontSeriesTitle);
                    // For rotated text the axes swap: the area width sums the row heights, and the
                    // area height is the longest row width.
                    titleTextBBoxAreaWidth += (int)rowBBox.Height;
                    int iRowW = (int)rowBBox.Width;
                    if (titleTextBBoxAreaHeight < iRowW)
                    {
                        titleTextBBoxAreaHeight = iRowW;
                    }
                }

                // The stored rectangle ends at posY + offset.Y and extends upward by the longest
                // row's width.
                titleBoundsY -= titleTextBBoxAreaHeight;
            }

            // Only the first matching base type receives the rectangle. A series of any other type
            // keeps no title rectangle.
            if (series is SeriesXY.SeriesBaseXY)
                (series as SeriesXY.SeriesBaseXY).m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, titleTextBBoxAreaWidth, titleTextBBoxAreaHeight);
            else if (series is Series3D.SeriesBase3D)
                (series as Series3D.SeriesBase3D).m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, titleTextBBoxAreaWidth, titleTextBBoxAreaHeight);
            else if (series is Views.ViewRound.RoundItemBase)
                (series as Views.ViewRound.RoundItemBase).m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, titleTextBBoxAreaWidth, titleTextBBoxAreaHeight);
            else
            {   // unknown type
            }

            // The scale and units text are drawn only when the surface legend is visible. The
            // title above is laid out either way.
            if (legendBoxSurface != null && legendBoxSurface.m_bVisible)
            {
                DrawLegendBoxVerticalScale(posX, posY, ciSpace, series, reversed, contourLineWidth, colorTone, fillStyle, palette, legendBox, pointScaleBoxStartOffset, listItemTexts, listBatchTexts);

                // Units rows run downward from the units offset. The first row sits ciSpace +
                // textHeight / 2 below it, which gives just ciSpace when palette labels are
                // hidden.
                if (!string.IsNullOrEmpty(strUnitsText))
                {
                    string[] unitTextRows = strUnitsText.Split('\n');
                    ElvaRo.RenderingDefinitions.RectangleRD rectUnitText = m_measureString(unitTextRows[0], fontUnitText);
                    int unitTextBBoxHeight = (int)rectUnitText.Height;
                    int unitBoundsX = pointUnitTextStartOffset.X;
                    int unitBoundsY = pointUnitTextStartOffset.Y + ciSpace + textHeight / 2;
                    for (int i = 0; i < unitTextRows.Length; i++)
                    {
                        string unitTextRow = unitTextRows[i];
                        listItemTexts.Add(new TextWithDimensions(unitTextRow, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurface, null, unitTextRow,
                            new ElvaRo.RenderingDefinitions.PointFloat(posX + unitBoundsX, posY + unitBoundsY), fontUnitText, legendBox.m_colorUnits,
	                            ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                        // Every units row advances by the first row's measured height, whatever
                        // its own size.
                        unitBoundsY += unitTextBBoxHeight;
                    }
                }
            }
            // The checkbox is drawn only when checkboxes are enabled, using checkBoxY as possibly
            // moved down for the rotated title.
            if (legendBox.m_bShowCheckboxes)
            {
                DrawCheckBoxForSurfaceSeriesOnLegendBox(series, checkBoxX, checkBoxY, ciSpace, legendBox);
            }
        }


        /// <summary>
        /// Draw method for filled surface series's legend box item in Horizontal layout.
        /// </summary>
        /// <param name="posX">Position X of the item.</param>
        /// <param name="posY">Position Y of the item.</param>
        /// <param name="checkBoxX">Position X of the check box</param>
        /// <param name="checkBoxY">Position Y of the check box</param>
        /// <param name="series">Series object.</param>
        /// <param name="fontSeriesTitle">Font for the series title</param>
        /// <param name="visible">Indicates whether the series has geometry visible on scene.</param>
        /// <param name="showInLegendBox">Indicates whether the series is showed in legend box.</param>
        /// <param name="contourLineWidth">Width of the contour lines</param>
        /// <param name="colorTone">Color tone. Used with methods that handling contour lines.</param>
        /// <param name="fillStyle">Fillstyle of the surfaceseries</param>
        /// <param name="title">Title object to retrieve title and units text.</param>
        /// <param name="palette">Color palette</param>
        /// <param name="strUnitsText">Units text</param>
        /// <param name="ciSpace">Space constant</param>
        /// <param name="iTitleRowMaxCount">Max value to show in series title</param>
        /// <param name="pointTitleStartOffset">Start offset point for title</param>
        /// <param name="pointScaleBoxStartOffset">Start offset point for scale box item</param>
        /// <param name="pointUnitTextStartOffset">Start offset point for units item</param>
        /// <param name="legendBox">Legend box, which can use precalculated colors for text brush.</param>        
        private void DrawLegendBoxFilledItemHorizontal(int posX, int posY, int checkBoxX, int checkBoxY, object series, ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle,
            bool visible, bool showInLegendBox, double contourLineWidth, ElvaRo.RenderingDefinitions.ColorRD colorTone, SurfaceFillStyle fillStyle,
            Titles.BorderedFilledTitle title, ValueRangePalette palette, string strUnitsText,
            int ciSpace, int iTitleRowMaxCount, ref PointInt pointTitleStartOffset, ref PointInt pointScaleBoxStartOffset,
            ref PointInt pointUnitTextStartOffset, List<TextWithDimensions> listItemTexts, List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchTexts,
            Views.LegendBoxBase legendBox)
        {
            // Items hidden from the legend add nothing to the lists and keep their previous stored
            // rectangle.
            if (showInLegendBox == false)
                return;

            Views.LegendBoxSurfaces legendBoxSurface = GetLegendBoxSurface(legendBox);

            string[] titleRows = title.m_strTitleText.Split('\n');
            ElvaRo.RenderingDefinitions.SharedFont fontUnitText = legendBox.m_fontUnitsText;
            // Row height comes from the first title row. The unused-row count moves shorter titles
            // down exactly as in the vertical variant.
            int iRowH = (int)m_measureString(titleRows[0], fontSeriesTitle).Height;
            int iRateOfFreedomTitle = iTitleRowMaxCount - titleRows.Length;

            ElvaRo.RenderingDefinitions.ColorRD titleBrush = legendBox.m_bUseSeriesTitlesColors ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;

            // The highlight rule matches the vertical variant. No palette label check is made
            // here, since this method never uses a value-text height.
            if (series is SeriesXY.IntensitySeriesBase)
            {
                SeriesXY.IntensitySeriesBase intensitySeries = series as SeriesXY.IntensitySeriesBase;
                if (intensitySeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || intensitySeries.IsHighlighted())
                    titleBrush = legendBox.m_colorHighlightSeriesTitle;
            }
            else if (series is Series3D.SurfaceSeries3DBase)
            {
                Series3D.SurfaceSeries3DBase surfaceSeries = series as Series3D.SurfaceSeries3DBase;
                if (surfaceSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || surfaceSeries.IsHighlighted())
                    titleBrush = legendBox.m_colorHighlightSeriesTitle;
            }
            else if (series is Views.ViewRound.RoundItemBase)
            {
                Views.ViewRound.RoundItemBase itemSeries = series as Views.ViewRound.RoundItemBase;
                if (itemSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle || itemSeries.IsHighlighted())
                    titleBrush = legendBox.m_colorHighlightSeriesTitle;
            }
            else
            {   // unknown type
            }

            int titleBoundsX;
            int titleBoundsY;
            int titleTextBBoxAreaWidth = 0;
            int titleTextBBoxAreaHeight = 0;

            // Flat rows are used when the surface legend is hidden or its title is on top;
            // otherwise rows are rotated.
            if (!legendBoxSurface.m_bVisible || (legendBoxSurface.m_bVisible && legendBoxSurface.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                titleBoundsX = posX + pointTitleStartOffset.X;
                titleBoundsY = posY + iRateOfFreedomTitle * iRowH + pointTitleStartOffset.Y;
                for (int r = 0; r < titleRows.Length; r++)
                {
                    string strRow = titleRows[r];

                    ElvaRo.RenderingDefinitions.RectangleRD rowBBox = m_measureString(strRow, fontSeriesTitle);
                    ElvaRo.RenderingDefinitions.RectangleRD itemTitleMeasuredResultRow = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, rowBBox.Width, rowBBox.Height);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBox, ref itemTitleMeasuredResultRow, false) == true)
                    {
                        if (itemTitleMeasuredResultRow.Width < rowBBox.Width)
                            FitTextInRectangle(ref strRow, fontSeriesTitle, m_measureString, ref itemTitleMeasuredResultRow, titleBoundsX);

                        listItemTexts.Add(new TextWithDimensions(strRow, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurface, null, strRow,
                            new ElvaRo.RenderingDefinitions.PointFloat(posX + pointTitleStartOffset.X, posY + (r + iRateOfFreedomTitle) * iRowH + pointTitleStartOffset.Y),
	                            fontSeriesTitle, titleBrush, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                        // The width here comes from the rectangle after the client-area check and
                        // fitting, not from re-measuring the row as the vertical variant does.
                        int iRowW = (int)itemTitleMeasuredResultRow.Width;
                        titleTextBBoxAreaHeight += iRowH;
                        if (titleTextBBoxAreaWidth < iRowW)
                        {
                            titleTextBBoxAreaWidth = iRowW;
                        }
                    }
                }
            }
            else
            {
                // Rotated rows shift right by unused rows as in the vertical variant, but without
                // the half-row adjustment and without moving the checkbox.
                titleBoundsX = posX + iRateOfFreedomTitle * iRowH + pointTitleStartOffset.X;
                titleBoundsY = posY + pointTitleStartOffset.Y;

                for (int r = 0; r < titleRows.Length; r++)
                {
                    string strRow = titleRows[r];

                    listItemTexts.Add(new TextWithDimensions(strRow, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                    listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurface, null, strRow,
                        new ElvaRo.RenderingDefinitions.PointFloat(posX + (r + iRateOfFreedomTitle) * iRowH + pointTitleStartOffset.X, posY + pointTitleStartOffset.Y),
	                        fontSeriesTitle, titleBrush, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Near, 90.0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                    ElvaRo.RenderingDefinitions.RectangleRD rowBBox = m_measureString(strRow, fontSeriesTitle);
                    titleTextBBoxAreaWidth += (int)rowBBox.Height;
                    int iRowW = (int)rowBBox.Width;
                    if (titleTextBBoxAreaHeight < iRowW)
                    {
                        titleTextBBoxAreaHeight = iRowW;
                    }
                }
                // The stored rectangle extends upward from posY + offset.Y by the longest row
                // width.
                titleBoundsY -= titleTextBBoxAreaHeight;
            }

            if (series is SeriesXY.SeriesBaseXY)
                (series as SeriesXY.SeriesBaseXY).m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, titleTextBBoxAreaWidth, titleTextBBoxAreaHeight);
            else if (series is Series3D.SeriesBase3D)
                (series as Series3D.SeriesBase3D).m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, titleTextBBoxAreaWidth, titleTextBBoxAreaHeight);
            else if (series is Views.ViewRound.RoundItemBase)
                (series as Views.ViewRound.RoundItemBase).m_lbMouseObject.m_rectLegendBoxTitleText = new ElvaRo.RenderingDefinitions.RectangleRD(titleBoundsX, titleBoundsY, titleTextBBoxAreaWidth, titleTextBBoxAreaHeight);
            else
            {   // unknown type
            }

            // The horizontal scale is drawn without a reversed flag, unlike the vertical scale
            // call.
            if (legendBoxSurface != null && legendBoxSurface.m_bVisible)
            {                
                DrawLegendBoxHorizontalScale(posX, posY, ciSpace, series, contourLineWidth, colorTone, fillStyle, palette, legendBox, pointScaleBoxStartOffset, listItemTexts, listBatchTexts);

                if (!string.IsNullOrEmpty(strUnitsText))
                {
                    // Units rows are queued last-first from the units offset upward. Example:
                    // three rows of height 12 put row 2 at offset.Y, row 1 at offset.Y - 12 and
                    // row 0 at offset.Y - 24, so the last row sits lowest.
                    string[] unitTextRows = strUnitsText.Split('\n');
                    int unitBoundsX = pointUnitTextStartOffset.X;
                    int unitTextBBoxHeight = (int)m_measureString(unitTextRows[0], fontUnitText).Height;
                    int unitBoundsY = pointUnitTextStartOffset.Y;
                    for (int i = 0; i < unitTextRows.Length; i++)
                    {
                        string unitTextRow = unitTextRows[unitTextRows.Length - i - 1];
                        listItemTexts.Add(new TextWithDimensions(unitTextRow, ElvaRo.RenderingDefinitions.RectangleRD.Empty, false));
                        listBatchTexts.Add(new ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendBoxSurface, null, unitTextRow, new ElvaRo.RenderingDefinitions.PointFloat(posX + unitBoundsX, posY + unitBoundsY),
	                        fontUnitText, legendBox.m_colorUnits, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                        unitBoundsY -= unitTextBBoxHeight;
                    }
                }
            }

            // Unlike the vertical variant, this method calls the checkbox drawing without testing
            // m_bShowCheckboxes itself.
            DrawCheckBoxForSurfaceSeriesOnLegendBox(series, checkBoxX, checkBoxY, ciSpace, legendBox);
        }

        #endregion
    }
}
