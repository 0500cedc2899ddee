/*
 * Works out where one series' entries go in a legend box that is drawn separately, and draws the
 * palette color scale that belongs to them. drawMultiLegendBoxOneSeries and
 * drawMultiLegendBoxOneSeries3D lay the title lines out either flat or turned 90 degrees,
 * depending on the scale legend box's visibility and title position. They store the rectangle the
 * titles cover on the series through nvjnw.vakut, then hand off to a scale method, add the item
 * texts and draw the series type mark. drawMultiLegendBoxScale stacks one filled band per palette
 * step, sizing each band by its share of the value range, and draws contour strips between bands,
 * value labels and a border. Texts are not drawn here; each one is appended as a tcwzf to
 * legendBoxTitles and a matching tcwui to texts, so the caller owns both lists and they grow in
 * step. Every draw that changes m_rd state through mcroc saves the previous value with mcrjw and
 * puts it back afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl,
        IChartNode, IChartNodeInt, IDisposable
    {
        // Repositions combining of multiple legend boxes, ie determines the positions.
        void drawMultiLegendBoxOneSeries(
            int iPanelLeft,
            int iPanelTop,
            object oSeries, // Used for color and reference.
            global::tcwut titleFont,
            int iRowWidth,
            bool bRotated90Degrees,
            int iSeriesTypeMarkColumn,
            int iBorderColumnWidth,
            bool bGetSizeComponentsOfLegendBoxTexts,
            bool bSeparateLegendBoxes,
            double dLegendBoxDotRadius,
            ColorRD legendBoxColor,
            SurfaceFillStyle surfaceFillStyle,
            BorderedFilledTitle titleSample,
            ValueRangePalette valueRangePalette,
            string strTitleItem,
            int iScaleMargin,
            int iVisibleTitleLinesInLegendBox,
            ref PointInt titleOffsetInChartPixels,
            ref PointInt seriesTypeMarkOffsetInChartPixels,
            ref PointInt paletteSourceOffsetInChartPixels,
            List<global::tcwzf> legendBoxTitles,
            List<global::tcwui> texts,
            LegendBoxBase baseLegendBox
            )
        {
            // Nothing is laid out when the legend boxes are combined: the method leaves both lists
            // and the series rectangle untouched.
            if (!bSeparateLegendBoxes) return;
            // The code below reads m_bVisible from this scale box without a null check, so
            // baseLegendBox must be one of the three legend box types that getScaleLegendBox maps.
            LegendBoxSurfaces scaleLegendBox = getScaleLegendBox(baseLegendBox);
            // Split always yields at least one element, so asTitleLines[0] exists even for a title
            // with no newline; an empty title gives one empty line.
            string[] asTitleLines = titleSample.m_strTitleText.Split('\n');
            global::tcwut isTitleLineFont = baseLegendBox.nvjir;
            int iValueDotRadius;
            {
                // The value dot radius is the height that oapfv gives for the sample "Yy" in the
                // nvjiq font. It is set to zero further down when the series palette fails the
                // npyhb check, and half of it offsets the item texts under the scale.
                RectangleRD size = oapfv(@"Yy", baseLegendBox.nvjiq);
                iValueDotRadius = (int)size.Height;
            }
            int titleLineHeight;
            {
                // Only the first line sets the line height, and every title line is then placed
                // one such height apart.
                RectangleRD size = oapfv(asTitleLines[0], titleFont);
                titleLineHeight = (int)size.Height;
            }
            // Bottom-aligns the title in the visible rows. With 3 visible lines and a 2-line
            // title, iTitleStart is 1, so the lines go in rows 1 and 2. If the title has more
            // lines than are visible, the value is negative and the text starts above the panel
            // top.
            int iTitleStart = iVisibleTitleLinesInLegendBox - asTitleLines.Length;
            // The title color is the series fill color when m_bUseSeriesTitlesColors is set, and
            // nvjhp otherwise. The type checks below can replace it with nvjhm.
            ColorRD isTitleLineColor =
                (baseLegendBox.m_bUseSeriesTitlesColors == true)
                ?
                    GetSeriesFillStyle(oSeries, baseLegendBox.nvjhp)
                :
                    baseLegendBox.nvjhp;
            // The same rule holds for each of the three series kinds handled here. The title takes
            // the highlight color nvjhm when the series is highlighted, or when it is in the
            // IdleOver state and the legend box highlights on mouse-over. Any other object keeps
            // the color chosen above and the full dot radius.
            if (oSeries is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeriesBase = oSeries as IntensitySeriesBase;
                if ((intensitySeriesBase.nvjff == UserInteractiveObject.InteractionState.IdleOver &&
                    baseLegendBox.m_bHighlightSeriesWhenMouseOverTitle) ||
                    intensitySeriesBase.IsHighlighted() == true)
                {
                    isTitleLineColor = baseLegendBox.nvjhm;
                }
                // A palette that fails npyhb sets iValueDotRadius to zero, so the item texts then
                // start exactly one scale margin below the palette source offset.
                if (!global::tcxas.npyhb(intensitySeriesBase.m_palette))
                {
                    iValueDotRadius = 0;
                }
            }
            else if (oSeries is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfaceSeries3DBase = oSeries as SurfaceSeries3DBase;
                if ((surfaceSeries3DBase.nvjff == UserInteractiveObject.InteractionState.IdleOver && baseLegendBox.m_bHighlightSeriesWhenMouseOverTitle) ||
                    surfaceSeries3DBase.IsHighlighted() == true)
                {
                    isTitleLineColor = baseLegendBox.nvjhm;
                }
                if (!global::tcxas.npyhb(surfaceSeries3DBase.m_palette))
                {
                    iValueDotRadius = 0;
                }
            }
            else if (oSeries is PointLineSeriesPolar)
            {
                PointLineSeriesPolar seriesPolar = oSeries as PointLineSeriesPolar;
                if ((seriesPolar.nvjff == UserInteractiveObject.InteractionState.IdleOver && baseLegendBox.m_bHighlightSeriesWhenMouseOverTitle) ||
                    seriesPolar.IsHighlighted() == true)
                {
                    isTitleLineColor = baseLegendBox.nvjhm;
                }
                if (!global::tcxas.npyhb(seriesPolar.m_palette))
                {
                    iValueDotRadius = 0;
                }
            }
            else
            {
                // Undefined series type.
            }
            // All four box values start at zero. If no title line passes isVisible in the flat
            // layout, the stored rectangle has zero width and height at the computed corner.
            int iLegendBoxLeft = 0;
            int iLegendBoxTop = 0;
            int iLegendBoxWidth = 0;
            int iLegendBoxHeight = 0;
            // Flat title lines are used when the scale is hidden or its title sits on top; every
            // other title position uses text turned by 90 degrees.
            if (!scaleLegendBox.m_bVisible || (scaleLegendBox.m_bVisible && scaleLegendBox.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                iLegendBoxLeft = iPanelLeft + titleOffsetInChartPixels.X;
                // Example: panel top 100, iTitleStart 1, line height 14 and offset Y 5 give a box
                // top of 100 + 14 + 5 = 119.
                iLegendBoxTop = iPanelTop + iTitleStart * titleLineHeight + titleOffsetInChartPixels.Y;
                for (int ii = 0; ii < asTitleLines.Length; ++ii)
                {
                    string strTitleLine = asTitleLines[ii];
                    RectangleRD sizeF = oapfv(strTitleLine, titleFont);
                    // Every line is tested with a rectangle anchored at the box's top-left corner
                    // and sized to that line's own width and height.
                    RectangleRD rectSizeF = new RectangleRD(iLegendBoxLeft, iLegendBoxTop, sizeF.Width, sizeF.Height);
                    // isVisible can narrow rectSizeF through the ref. When the result is narrower
                    // than the text, truncateTitleText shortens strTitleLine in place before it is
                    // stored.
                    if (isVisible(baseLegendBox, ref rectSizeF, false))
                    {
                        if (rectSizeF.Width < sizeF.Width)
                        {
                            truncateTitleText(ref strTitleLine, titleFont, oapfv, ref rectSizeF, iLegendBoxLeft);
                        }
                        // The tcwzf entry is added first because the tcwui constructor gets its
                        // bepha field by ref. Taking that ref through the list indexer only
                        // compiles because tcwzf is a reference type, so the field belongs to the
                        // very object held in the list.
                        legendBoxTitles.Add(
                            new global::tcwzf(strTitleLine, RectangleRD.Empty, false));
                        texts.Add(
                            new global::tcwui(
                                scaleLegendBox,
                                null,
                                strTitleLine,
                                new PointFloat(
                                    iPanelLeft + titleOffsetInChartPixels.X,
                                    iPanelTop + (ii + iTitleStart) * titleLineHeight + titleOffsetInChartPixels.Y
                                ),
                                titleFont,
                                isTitleLineColor,
                                global::tcwsy.ucyjj,
                                global::tcwsy.ucyjj,
                                0.0,
                                ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                            )
                        );
                        // Height grows by one line height for each line that is kept, and the
                        // width becomes that of the widest kept line.
                        iLegendBoxHeight += titleLineHeight;
                        // Width is taken again after a possible truncation, so the box matches the
                        // shortened text and not the original.
                        RectangleRD textSize = oapfv(strTitleLine, titleFont);
                        int itextWidth = (int)textSize.Width;
                        if (iLegendBoxWidth < itextWidth)
                        {
                            iLegendBoxWidth = itextWidth;
                        }
                    }
                }
            }
            else
            {
                // When the scale's first size dimension is narrower than the row, the gap widens
                // iBorderColumnWidth. That value only reaches the series type mark call at the
                // end.
                if (scaleLegendBox.m_iScaleSizeDim1 < iRowWidth)
                {
                    iBorderColumnWidth += iRowWidth - scaleLegendBox.m_iScaleSizeDim1;
                }
                // Turned lines are placed side by side along X, one line height apart, and shifted
                // back by half a line height. Example: panel left 10, iTitleStart 1, line height
                // 14 and offset X 0 give 10 + 14 - 7 = 17.
                iLegendBoxLeft = iPanelLeft + iTitleStart * titleLineHeight + titleOffsetInChartPixels.X - titleLineHeight / 2;
                iLegendBoxTop = iPanelTop + titleOffsetInChartPixels.Y;
                for (int ii = 0; ii < asTitleLines.Length; ++ii)
                {
                    string strTitleLine = asTitleLines[ii];
                    legendBoxTitles.Add(
                        new global::tcwzf(strTitleLine, RectangleRD.Empty, false));
                    // These turned texts use angle 90.0 and ucyjh in the second alignment slot,
                    // where the flat texts use 0.0 and ucyjj.
                    texts.Add(
                        new global::tcwui(
                            scaleLegendBox,
                            null,
                            strTitleLine,
                            new PointFloat(
                                iPanelLeft + (ii + iTitleStart) * titleLineHeight + titleOffsetInChartPixels.X - titleLineHeight / 2,
                                iPanelTop + titleOffsetInChartPixels.Y
                            ),
                            titleFont,
                            isTitleLineColor,
                            global::tcwsy.ucyjj,
                            global::tcwsy.ucyjh,
                            90.0,
                            ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                        )
                    );
                    RectangleRD textSize = oapfv(strTitleLine, titleFont);
                    // For turned text the axes swap: the box widens by each line's height, and its
                    // height is the longest line width.
                    iLegendBoxWidth += (int)(textSize.Height);
                    int iTextSide = (int)textSize.Width;
                    if (iLegendBoxHeight < iTextSide)
                    {
                        iLegendBoxHeight = iTextSide;
                    }
                }
                // The top moves up by the box height, so the stored rectangle ends at the anchor
                // point instead of starting there.
                iLegendBoxTop -= iLegendBoxHeight;
            }
            // The title rectangle goes to nvjnw.vakut for XY, 3D and PointLineSeriesPolar series.
            // Objects of any other type get no rectangle.
            if (oSeries is SeriesBaseXY)
            {
                (oSeries as SeriesBaseXY).nvjnw.vakut =
                    new RectangleRD(iLegendBoxLeft, iLegendBoxTop, iLegendBoxWidth, iLegendBoxHeight);
            }
            else if (oSeries is Series3D.SeriesBase3D)
            {
                (oSeries as Series3D.SeriesBase3D).nvjnw.vakut =
                    new RectangleRD(iLegendBoxLeft, iLegendBoxTop, iLegendBoxWidth, iLegendBoxHeight);
            }
            else if (oSeries is PointLineSeriesPolar)
            {
                (oSeries as PointLineSeriesPolar).nvjnw.vakut =
                    new RectangleRD(iLegendBoxLeft, iLegendBoxTop, iLegendBoxWidth, iLegendBoxHeight);
            }
            else
            {
                // Undefined item.
            }
            // Other items that require the area when drawing.
            if (scaleLegendBox != null && scaleLegendBox.m_bVisible == true)
            {
                // The series type mark offset is what this call receives as
                // drawMultiLegendBoxScale's paletteSourceOffsetInChartPixels parameter, so it
                // places the color scale.
                drawMultiLegendBoxScale(
                        iPanelLeft, iPanelTop,
                        iScaleMargin, oSeries, bRotated90Degrees, dLegendBoxDotRadius, legendBoxColor, surfaceFillStyle, valueRangePalette, baseLegendBox,
                        seriesTypeMarkOffsetInChartPixels, legendBoxTitles, texts);
                // The item text is drawn only while the scale is visible. Each of its
                // newline-separated lines goes one item height lower than the one before.
                if (!string.IsNullOrEmpty(strTitleItem))
                {
                    string[] astrTitleItems = strTitleItem.Split('\n');
                    // Item spacing comes from the first item line in the legend box's nvjir font.
                    RectangleRD sizeItem = oapfv(astrTitleItems[0], isTitleLineFont);
                    int itemHeight = (int)sizeItem.Height;
                    int iItemLeft = paletteSourceOffsetInChartPixels.X;
                    // Example: palette offset Y 40, scale margin 4 and dot radius 14 put the first
                    // item line at 40 + 4 + 7 = 51 below the panel top.
                    int iItemTop = paletteSourceOffsetInChartPixels.Y + iScaleMargin + iValueDotRadius / 2;
                    for (int ii = 0; ii < astrTitleItems.Length; ++ii)
                    {
                        string strTitleItemItem = astrTitleItems[ii];
                        legendBoxTitles.Add(
                            new global::tcwzf(strTitleItemItem, RectangleRD.Empty, false));
                        texts.Add(
                            new global::tcwui(
                                scaleLegendBox,
                                null,
                                strTitleItemItem,
                                new PointFloat(
                                    iPanelLeft + iItemLeft,
                                    iPanelTop + iItemTop
                                ),
                                isTitleLineFont,
                                baseLegendBox.nvjhr,
                                global::tcwsy.ucyjj,
                                global::tcwsy.ucyjj,
                                0.0,
                                ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                            )
                        );
                        // Each item line goes one item height below the previous one, and the X
                        // position never changes.
                        iItemTop += itemHeight;
                    }
                }
            }
            // Series type mark below, if any.
            if (baseLegendBox.m_bShowCheckboxes == true)
            {
                // Here the type mark is drawn only when m_bShowCheckboxes is set; the 3D variant
                // calls it every time it lays out.
                drawMultiLegendBoxSeriesSeriesTypeMark(
                    oSeries, iSeriesTypeMarkColumn, iBorderColumnWidth, iScaleMargin, baseLegendBox);
            }
        }

        // Repositions combining of multiple legend boxes, ie determines the positions.
        void drawMultiLegendBoxOneSeries3D(
            int iPanelLeft,
            int iPanelTop,
            int iSeriesTypeMarkColumn,
            int iBorderColumnWidth,
            object oSeries, // Used for color and reference.
            global::tcwut titleSampleFont,
            bool bGetSizeComponentsOfLegendBoxTexts,
            bool bSeparateLegendBoxes,
            double dLegendBoxDotRadius,
            ColorRD legendBoxColor,
            SurfaceFillStyle surfaceFillStyle,
            BorderedFilledTitle titleSample,
            ValueRangePalette valueRangePalette,
            string strTitleItem,
            int iScaleMargin,
            int iVisibleTitleLinesInLegendBox,
            ref PointInt titleOffsetInChartPixels,
            ref PointInt seriesTypeMarkOffsetInChartPixels,
            ref PointInt paletteSourceOffsetInChartPixels,
            List<global::tcwzf> legendBoxTitles,
            List<global::tcwui> texts,
            LegendBoxBase baseLegendBox
            )
        {
            // The 3D variant follows the same steps but has no value dot radius, passes no
            // rotation flag to its scale method, and lists the item lines upward.
            if (!bSeparateLegendBoxes) return;
            LegendBoxSurfaces scaleLegendBox = getScaleLegendBox(baseLegendBox);
            string[] asTitleLines = titleSample.m_strTitleText.Split('\n');
            global::tcwut isTitleLineFont = baseLegendBox.nvjir;
            // Line height comes from the first title line only, measured with the title sample
            // font.
            int titleLineHeight =
                (int)oapfv(asTitleLines[0], titleSampleFont).Height;
            // Same bottom alignment as the 2D method: a negative value means the title has more
            // lines than are visible.
            int iTitleStart = iVisibleTitleLinesInLegendBox - asTitleLines.Length;
            ColorRD isTitleLineColor =
                baseLegendBox.m_bUseSeriesTitlesColors == true
                ?
                GetSeriesFillStyle(oSeries, baseLegendBox.nvjhp)
                :
                baseLegendBox.nvjhp;
            // The highlight rule matches the 2D method, but no palette check is made here, since
            // nothing in this method depends on a dot radius.
            if (oSeries is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeriesBase = oSeries as IntensitySeriesBase;
                if ((intensitySeriesBase.nvjff == UserInteractiveObject.InteractionState.IdleOver &&
                    baseLegendBox.m_bHighlightSeriesWhenMouseOverTitle) ||
                    intensitySeriesBase.IsHighlighted() == true)
                {
                    isTitleLineColor = baseLegendBox.nvjhm;
                }
            }
            else if (oSeries is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfaceSeries3DBase = oSeries as SurfaceSeries3DBase;
                if ((surfaceSeries3DBase.nvjff == UserInteractiveObject.InteractionState.IdleOver && baseLegendBox.m_bHighlightSeriesWhenMouseOverTitle) ||
                    surfaceSeries3DBase.IsHighlighted() == true)
                {
                    isTitleLineColor = baseLegendBox.nvjhm;
                }
            }
            else if (oSeries is PointLineSeriesPolar)
            {
                PointLineSeriesPolar seriesPolar = oSeries as PointLineSeriesPolar;
                if ((seriesPolar.nvjff == UserInteractiveObject.InteractionState.IdleOver && baseLegendBox.m_bHighlightSeriesWhenMouseOverTitle) ||
                    seriesPolar.IsHighlighted() == true)
                {
                    isTitleLineColor = baseLegendBox.nvjhm;
                }
            }
            else
            {
                // Undefined series type.
            }
            int iLegendBoxLeft = 0;
            int iLegendBoxTop = 0;
            int iLegendBoxWidth = 0;
            int iLegendBoxHeight = 0;
            // The same choice between flat and turned titles as the 2D method, keyed on the scale
            // box's visibility and title position.
            if (!scaleLegendBox.m_bVisible || (scaleLegendBox.m_bVisible && scaleLegendBox.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                iLegendBoxLeft = iPanelLeft + titleOffsetInChartPixels.X;
                iLegendBoxTop = iPanelTop + iTitleStart * titleLineHeight + titleOffsetInChartPixels.Y;
                for (int ii = 0; ii < asTitleLines.Length; ++ii)
                {
                    string strTitleLine = asTitleLines[ii];
                    RectangleRD sizeF = oapfv(strTitleLine, titleSampleFont);
                    RectangleRD rectSizeF = new RectangleRD(iLegendBoxLeft, iLegendBoxTop, sizeF.Width, sizeF.Height);
                    if (isVisible(baseLegendBox, ref rectSizeF, false))
                    {
                        if (rectSizeF.Width < sizeF.Width)
                        {
                            truncateTitleText(ref strTitleLine, titleSampleFont, oapfv, ref rectSizeF, iLegendBoxLeft);
                        }
                        legendBoxTitles.Add(
                            new global::tcwzf(strTitleLine, RectangleRD.Empty, false));
                        texts.Add(
                            new global::tcwui(
                                scaleLegendBox,
                                null,
                                strTitleLine,
                                new PointFloat(
                                    iPanelLeft + titleOffsetInChartPixels.X,
                                    iPanelTop + (ii + iTitleStart) * titleLineHeight + titleOffsetInChartPixels.Y
                                ),
                                titleSampleFont,
                                isTitleLineColor,
                                global::tcwsy.ucyjj,
                                global::tcwsy.ucyjj,
                                0.0,
                                ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                                )
                        );
                        // Width comes from rectSizeF as isVisible and truncateTitleText left it,
                        // not from measuring the stored text again.
                        int iTextWidth = (int)rectSizeF.Width;
                        iLegendBoxHeight += titleLineHeight;
                        if (iLegendBoxWidth < iTextWidth)
                        {
                            iLegendBoxWidth = iTextWidth;
                        }
                    }
                }
            }
            else
            {
                // Unlike the 2D method, turned lines here get no half line height shift, and
                // iBorderColumnWidth is not widened from the scale size.
                iLegendBoxLeft = iPanelLeft + iTitleStart * titleLineHeight + titleOffsetInChartPixels.X;
                iLegendBoxTop = iPanelTop + titleOffsetInChartPixels.Y;
                for (int ii = 0; ii < asTitleLines.Length; ++ii)
                {
                    string strTitleLine = asTitleLines[ii];
                    legendBoxTitles.Add(
                        new global::tcwzf(strTitleLine, RectangleRD.Empty, false));
                    texts.Add(
                        new global::tcwui(
                            scaleLegendBox,
                            null,
                            strTitleLine,
                            new PointFloat(
                                iPanelLeft + (ii + iTitleStart) * titleLineHeight + titleOffsetInChartPixels.X,
                                iPanelTop + titleOffsetInChartPixels.Y
                            ),
                            titleSampleFont,
                            isTitleLineColor,
                            global::tcwsy.ucyjj,
                            global::tcwsy.ucyjh,
                            90.0,
                            ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                        )
                    );
                    RectangleRD sizeF = oapfv(strTitleLine, titleSampleFont);
                    // Turned text swaps axes: width adds each line's height, and height keeps the
                    // longest line width.
                    iLegendBoxWidth += (int)(sizeF.Height);
                    int iTextLength = (int)sizeF.Width;
                    if (iLegendBoxHeight < iTextLength)
                    {
                        iLegendBoxHeight = iTextLength;
                    }
                }
                // Moves the top up so the stored rectangle ends at the anchor point.
                iLegendBoxTop -= iLegendBoxHeight;
            }
            // The third case checks SeriesBasePolar here, where the 2D method checks
            // PointLineSeriesPolar.
            if (oSeries is SeriesBaseXY)
            {
                (oSeries as SeriesBaseXY).nvjnw.vakut =
                    new RectangleRD(iLegendBoxLeft, iLegendBoxTop, iLegendBoxWidth, iLegendBoxHeight);
            }
            else if (oSeries is Series3D.SeriesBase3D)
            {
                (oSeries as Series3D.SeriesBase3D).nvjnw.vakut =
                    new RectangleRD(iLegendBoxLeft, iLegendBoxTop, iLegendBoxWidth, iLegendBoxHeight);
            }
            else if (oSeries is SeriesBasePolar)
            {
                (oSeries as SeriesBasePolar).nvjnw.vakut =
                    new RectangleRD(iLegendBoxLeft, iLegendBoxTop, iLegendBoxWidth, iLegendBoxHeight);
            }
            else
            {
                // Undefined item.
            }
            // Height reserved for items that require draw area.
            if (scaleLegendBox != null && scaleLegendBox.m_bVisible == true)
            {
                // The 3D scale method receives no rotation flag, and the series type mark offset
                // again fills its palette source offset parameter.
                drawMultiLegendBoxScale3D(
                    iPanelLeft, iPanelTop,
                    iScaleMargin, oSeries, dLegendBoxDotRadius, legendBoxColor, surfaceFillStyle, valueRangePalette, baseLegendBox,
                    seriesTypeMarkOffsetInChartPixels, legendBoxTitles, texts);
                if (!string.IsNullOrEmpty(strTitleItem))
                {
                    // Item lines are taken from last to first while itemTop moves up. For "a\nb",
                    // "b" lands at the palette offset Y and "a" one item height above it. No scale
                    // margin is added.
                    string[] astrTitleItems = strTitleItem.Split('\n');
                    int itemLeft = paletteSourceOffsetInChartPixels.X;
                    int itemHeight = (int)oapfv(astrTitleItems[0], isTitleLineFont).Height;
                    int itemTop = paletteSourceOffsetInChartPixels.Y;
                    for (int ii = 0; ii < astrTitleItems.Length; ++ii)
                    {
                        string strTitleItemItem = astrTitleItems[astrTitleItems.Length - ii - 1];
                        legendBoxTitles.Add(
                            new global::tcwzf(strTitleItemItem, RectangleRD.Empty, false));
                        texts.Add(
                            new global::tcwui(
                                scaleLegendBox,
                                null,
                                strTitleItemItem,
                                new PointFloat(
                                    iPanelLeft + itemLeft,
                                    iPanelTop + itemTop
                                ),
                                isTitleLineFont,
                                baseLegendBox.nvjhr,
                                global::tcwsy.ucyjj,
                                global::tcwsy.ucyjj,
                                0.0,
                                ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                            )
                        );
                        // Moving up by one item height makes the earlier lines appear above the
                        // later ones, so they still read top to bottom.
                        itemTop -= itemHeight;
                    }
                }
            }
            // Series type mark below, if any.
            drawMultiLegendBoxSeriesSeriesTypeMark(
                oSeries, iSeriesTypeMarkColumn, iBorderColumnWidth, iScaleMargin, baseLegendBox);
        }

        /// <summary>
        /// Draws the color scale for a palette: one band per palette step, contour strips between
        /// bands when contour lines are on, value labels beside the bands and a border. A running
        /// cursor, yAtBottomOfCountour, moves upward from the bottom when the scale is not rotated
        /// and downward from the top when it is. Band lengths are whole pixels, and the fractional
        /// parts are carried from band to band so the total stays close to the available length.
        /// </summary>
        void drawMultiLegendBoxScale(
            int iPanelLeft,
            int iPanelTop,
            int iScaleMargin,
            object oSeries,
            bool bRotated90Degrees,
            double dContourLineThickness,
            ColorRD legendBoxColor,
            SurfaceFillStyle surfaceFillStyle,
            ValueRangePalette valueRangePalette,
            LegendBoxBase baseLegendBox,
            PointInt paletteSourceOffsetInChartPixels,
            List<global::tcwzf> legendBoxTitles,
            List<global::tcwui> texts)
        {
            LegendBoxSurfaces legendBoxSurfaces = getScaleLegendBox(baseLegendBox);
            ColorRD isTitleLineColor = baseLegendBox.nvjhq;
            // The label font is whatever tcwxo.hqdrg returns for the legend box's nvjiq font.
            global::tcwut isTitleLineFont = global::tcwxo.hqdrg(baseLegendBox.nvjiq);
            SizeDoubleXY colorScaleSize = legendBoxSurfaces.m_sizeGrid;
            float top = paletteSourceOffsetInChartPixels.Y + iScaleMargin;
            float contourLineThickness = 0f;
            float scaleBorderWidth = legendBoxSurfaces.m_iScaleBorderWidth;
            // The dimensions cross over. scaleDim1, the band width across the scale, comes from
            // m_iScaleSizeDim2, and scaleDim2, the length the steps are stacked along, comes from
            // m_iScaleSizeDim1.
            float scaleDim1 = legendBoxSurfaces.m_iScaleSizeDim2;
            float scaleDim2 = legendBoxSurfaces.m_iScaleSizeDim1;
            // The band's left edge includes the panel left and one border width, so the bands sit
            // inside the border.
            float left = paletteSourceOffsetInChartPixels.X + iPanelLeft + scaleBorderWidth;
            // The cursor starts one border width below the scale top. The next steps move it to
            // the bottom for the non-rotated layout.
            float yAtBottomOfCountour = top + scaleBorderWidth;
            // Contour strips are drawn only for series whose contour style or type differs from
            // its default value; polar and unlisted series always get thickness zero.
            if (oSeries is WaterfallSeries3D)
            {
                contourLineThickness = (float)((oSeries as WaterfallSeries3D).m_contourLineStyle == default ? 0.0 : dContourLineThickness);
            }
            else if (oSeries is SurfaceGridSeries3D)
            {
                contourLineThickness = (float)((oSeries as SurfaceGridSeries3D).m_contourLineType == default ? 0.0 : dContourLineThickness);
            }
            else if (oSeries is SurfaceMeshSeries3D)
            {
                contourLineThickness = (float)((oSeries as SurfaceMeshSeries3D).m_contourLineType == default ? 0.0 : dContourLineThickness);
            }
            else if (oSeries is IntensitySeriesBase)
            {
                contourLineThickness = (float)((oSeries as IntensitySeriesBase).m_contourLineType == default ? 0.0 : dContourLineThickness);
            }
            else if (oSeries is PointLineSeriesPolar)
            {
                contourLineThickness = 0f;
            }
            // Rounds the thickness to whole pixels: 1.4 becomes 1 and 1.6 becomes 2.
            contourLineThickness = (int)(contourLineThickness + 0.5f);
            if (!bRotated90Degrees)
            {
                // Non-rotated scales stack from the bottom up, so the cursor starts at the bottom
                // edge of the scale length.
                yAtBottomOfCountour += scaleDim2;
            }

            // When nvjhk or nvjhl is null, or has a different count from m_listSteps, ysrip is
            // called before nvjhl is read as the list of steps.
            int paletteColorShadesCount = valueRangePalette.m_listSteps != null ? valueRangePalette.m_listSteps.Count : 0;
            if (valueRangePalette.nvjhk == null || valueRangePalette.nvjhk.Count != paletteColorShadesCount || valueRangePalette.nvjhl == null || valueRangePalette.nvjhl.Count != paletteColorShadesCount)
            {
                valueRangePalette.ysrip();
            }
            List<PaletteStep> stepColors = valueRangePalette.nvjhl;
            int iColorListSize = stepColors.Count;
            // With no steps the method returns before anything is drawn or added to the lists.
            if (iColorListSize < 1)
            {
                return;
            }
            // Include contour line thicknesses.
            double dGridSizePixels = scaleDim2;
            // Space for the contour strips between bands comes off the length first. Example: 200
            // px, 5 steps and thickness 2 leave 200 - 4 × 2 = 192 px for the bands.
            if (0 < iColorListSize)
            {
                dGridSizePixels -= (iColorListSize - 1) * contourLineThickness;
            }
            string valueString = "";
            RectangleRD valueSize = RectangleRD.Empty;
            // If the contour strips use up the whole length, nothing is drawn.
            if (dGridSizePixels <= 0)
            {
                return;
            }
            double precisionRemainder = 0.0;
            double partLengthSum = 1.0;
            double ratioPartLengthPerFull = 1;
            if (0 < iColorListSize)
            {
                // Each step gets a share of the total from the palette minimum to the last step's
                // maximum. The first step's share runs from that minimum to its own maximum.
                partLengthSum = stepColors[iColorListSize - 1].m_dMaxValue - valueRangePalette.m_dMinValue;
                ratioPartLengthPerFull = stepColors[0].m_dMaxValue - valueRangePalette.m_dMinValue;
                ratioPartLengthPerFull = Math.Abs(ratioPartLengthPerFull);
            }
            // Example: 192 px with the first step covering 30 of 100 units gives 57.6. The band
            // gets 57 px, and 0.6 is carried into precisionRemainder for later bands.
            precisionRemainder = dGridSizePixels * ratioPartLengthPerFull / partLengthSum;

            float fgridLengthIntPart = (int)(dGridSizePixels * ratioPartLengthPerFull / partLengthSum);
            precisionRemainder -= fgridLengthIntPart;
            if (!bRotated90Degrees)
            {
                yAtBottomOfCountour -= fgridLengthIntPart;
            }
            // These two values start the border extents; the code after the loop sets the second
            // of them again before the border is drawn.
            float viewXYGridTop = iPanelTop + yAtBottomOfCountour + fgridLengthIntPart;
            float viewXYGridBottom = iPanelTop + top;
            RectangleRD rectGrid = new RectangleRD(left, iPanelTop + yAtBottomOfCountour, scaleDim1, fgridLengthIntPart);
            // m_viewXY.nvjlz gets each band's rectangle with its values cut to whole numbers.
            // Every band overwrites it, so the last band drawn is what remains.
            m_viewXY.nvjlz
                = new RectangleRD((float)(int)rectGrid.X, (float)(int)rectGrid.Y, (float)(int)rectGrid.Width, (float)(int)rectGrid.Height);

            // Fill for step 0. The same Fill object is later changed for contour strips and
            // replaced for each band, so whichever one is current is disposed before it is
            // dropped.
            Fill fill = GetColorSpectrumFill(surfaceFillStyle, valueRangePalette, stepColors, legendBoxColor, 0, false, bRotated90Degrees);
            float contourLineGridWidth = (float)colorScaleSize.Width;
            float contourLineGridHeight = (float)colorScaleSize.Height;
            RectangleRD legendBoxGridFillRect = rectGrid;
            // isVisible can clip legendBoxGridFillRect. The full band rectangle is still what gets
            // filled, with the clipped one passed alongside.
            if (isVisible(baseLegendBox, ref legendBoxGridFillRect, false))
            {
                drawMultiItemLegendFill(surfaceFillStyle, rectGrid, fill, legendBoxGridFillRect);
                {
                    // The current m_rd state is saved with mcrjw and set to the visible band while
                    // the contour pattern is drawn, then put back.
                    RectangleRD prevClientRectangle = m_rd.mcrjw();
                    m_rd.mcroc(legendBoxGridFillRect);
                    // The first band's contour drawing gets its length minus one pixel, where
                    // later bands get their full length. Its bottom edge is at the band's Y plus
                    // that length.
                    drawMultiItemLegendFillCountour(
                        oSeries,
                        left, iPanelTop + yAtBottomOfCountour + fgridLengthIntPart,
                        contourLineGridWidth, contourLineGridHeight,
                        scaleDim1, fgridLengthIntPart - 1, stepColors, 0, bRotated90Degrees);
                    m_rd.mcroc(prevClientRectangle);
                }
            }
            /* First contour line */
            if (0f < contourLineThickness)
            {
                // The first contour strip goes between the first and second bands. Non-rotated,
                // the cursor moves up by the strip thickness; rotated, it first moves down past
                // the first band.
                if (!bRotated90Degrees)
                {
                    yAtBottomOfCountour -= contourLineThickness;
                }
                else
                {
                    yAtBottomOfCountour += fgridLengthIntPart;
                }
                rectGrid = new RectangleRD((int)left, (int)(iPanelTop + yAtBottomOfCountour), scaleDim1, contourLineThickness);
                // The strip reuses the band's fill, switched to a single solid color taken from
                // IndexOfFirstLineStyleToUse for step 0.
                fill.nvjes = IndexOfFirstLineStyleToUse(oSeries, stepColors, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                RectangleRD rectGridF = new RectangleRD(rectGrid.X, rectGrid.Y, rectGrid.Width, rectGrid.Height);
                if (isVisible(baseLegendBox, ref rectGridF, false))
                {
                    fillRect(rectGrid, fill, true, rectGridF);
                }
                if (bRotated90Degrees)
                {
                    // Rotated layouts move the cursor past the strip after drawing it, since it
                    // was placed at the strip's top.
                    yAtBottomOfCountour += contourLineThickness;
                }
            }
            else if (bRotated90Degrees)
            {
                // Without contour strips, a rotated cursor still has to move past the first band.
                yAtBottomOfCountour += fgridLengthIntPart;
            }
            /* Minimum value label */
            string isLabelText = global::tcxas.npyhc(oSeries, valueRangePalette, -1);

            // Labels stand in one column to the right of the bands: band left + band width +
            // margin + border width.
            float isLabelLeft
                = left + scaleDim1 + iScaleMargin + scaleBorderWidth;
            float isLabelTop = 0f;
            // An empty minimum label is skipped. Otherwise it goes under the scale bottom, or at
            // the top when rotated, and only if m_bShowMinValueLegendLabel is set. Its tcwzf keeps
            // the measured rectangle so later labels can be tested for overlap with it.
            if (!string.IsNullOrEmpty(isLabelText))
            {
                valueSize = oapfv(isLabelText, isTitleLineFont);
                isLabelTop
                    = iPanelTop + top + scaleDim2 + scaleBorderWidth;
                if (bRotated90Degrees)
                {
                    isLabelTop = iPanelTop + top + scaleBorderWidth;
                }
                valueSize.Location = new PointFloat((int)isLabelLeft, (int)isLabelTop);
                if (valueRangePalette.m_bShowMinValueLegendLabel)
                {
                    legendBoxTitles.Add(
                        new global::tcwzf(isLabelText, valueSize, false));
                    texts.Add(
                        new global::tcwui(
                            legendBoxSurfaces,
                            null,
                            isLabelText,
                            new PointFloat(isLabelLeft, isLabelTop),
                            isTitleLineFont,
                            isTitleLineColor,
                            global::tcwsy.ucyjj,
                            global::tcwsy.ucyji,
                            0.0,
                            ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                        )
                    );
                }
            }

            /* From here the loop processes the legend box scale size columns, *including* the last one. */
            for (int iColorListIndex = 1; iColorListIndex < iColorListSize; ++iColorListIndex)
            {
                // Each further band's length is its share of the total: this step's maximum minus
                // the previous step's maximum.
                ratioPartLengthPerFull = stepColors[iColorListIndex].m_dMaxValue - stepColors[iColorListIndex - 1].m_dMaxValue;

                double dGridLengthInPixels = ratioPartLengthPerFull * dGridSizePixels / partLengthSum;
                fgridLengthIntPart = (int)dGridLengthInPixels;
                dGridLengthInPixels -= fgridLengthIntPart;
                // Fractions pile up and add one pixel when they reach 1. Example: 0.6 carried plus
                // 0.5 from this band gives 1.1, so this band grows by 1 and 0.1 is kept.
                precisionRemainder += dGridLengthInPixels;
                if (1.0 <= precisionRemainder)
                {
                    fgridLengthIntPart += 1;
                    precisionRemainder -= 1.0;
                }

                if (!bRotated90Degrees)
                {
                    yAtBottomOfCountour -= fgridLengthIntPart;
                }

                isLabelTop = iPanelTop + yAtBottomOfCountour;

                rectGrid = new RectangleRD(left, isLabelTop, scaleDim1, fgridLengthIntPart);
                // Disposes the fill before a new one is made for this step, so only one fill is
                // held at a time.
                if (fill != null)
                {
                    fill.Dispose();
                }
                fill = GetColorSpectrumFill(surfaceFillStyle, valueRangePalette, stepColors, legendBoxColor, iColorListIndex, false, bRotated90Degrees);
                m_viewXY.nvjlz
                    = new RectangleRD((float)(int)rectGrid.X, (float)(int)rectGrid.Y, (float)(int)rectGrid.Width, (float)(int)rectGrid.Height);
                legendBoxGridFillRect = rectGrid;
                if (isVisible(baseLegendBox, ref legendBoxGridFillRect, false))
                {
                    drawMultiItemLegendFill(surfaceFillStyle, rectGrid, fill, legendBoxGridFillRect);
                    {
                        RectangleRD prevClientRectangle = m_rd.mcrjw();
                        m_rd.mcroc(legendBoxGridFillRect);
                        // The contour pattern is drawn from the band's bottom edge (its top plus
                        // its length) over the band's full length.
                        drawMultiItemLegendFillCountour(
                            oSeries,
                            left, isLabelTop + fgridLengthIntPart,
                            contourLineGridWidth, contourLineGridHeight,
                            scaleDim1, fgridLengthIntPart, stepColors, iColorListIndex, bRotated90Degrees);
                        m_rd.mcroc(prevClientRectangle);
                    }
                }
                // The cursor moves past the contour strip when not rotated, or past the band when
                // rotated. A strip is drawn there only when one follows.
                if (!bRotated90Degrees)
                {
                    yAtBottomOfCountour -= contourLineThickness;
                }
                else
                {
                    yAtBottomOfCountour += fgridLengthIntPart;
                }
                isLabelTop = iPanelTop + yAtBottomOfCountour;
                // Strips are drawn only between bands. The strip after the last band is handled
                // once the loop ends.
                if (contourLineThickness > 0 && iColorListIndex < iColorListSize - 1)
                {
                    // Value range texts and markers for lines.
                    rectGrid = new RectangleRD((int)left, (int)isLabelTop, scaleDim1, contourLineThickness);
                    fill.nvjes = IndexOfFirstLineStyleToUse(oSeries, stepColors, iColorListIndex);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    RectangleRD rectGridF = new RectangleRD(rectGrid.X, rectGrid.Y, rectGrid.Width, rectGrid.Height);
                    if (isVisible(baseLegendBox, ref rectGridF, false))
                    {
                        {
                            fillRect(rectGrid, fill, true, rectGridF);
                        }
                    }
                }
                isLabelTop = iPanelTop + yAtBottomOfCountour;
                // This label marks the boundary between step index-1 and step index, and its text
                // comes from npyhc with index-1.
                isLabelText = global::tcxas.npyhc(oSeries, valueRangePalette, iColorListIndex - 1);
                {
                    valueSize = oapfv(isLabelText, isTitleLineFont);
                }
                // Non-rotated, the label moves back down to the boundary plus half a strip.
                // Rotated, it moves up by the band length plus half a strip.
                if (!bRotated90Degrees)
                {
                    isLabelTop += contourLineThickness + fgridLengthIntPart + (contourLineThickness / 2f);
                }
                else
                {
                    isLabelTop += -fgridLengthIntPart + contourLineThickness / 2f;
                }
                valueSize.Location = new PointFloat((int)isLabelLeft, (int)isLabelTop);
                // Middle labels are added only if they do not overlap any label already added and
                // the lower step has m_bShowLegendLabel set.
                if (iColorListIndex < iColorListSize - 1 && !overlapsAny(legendBoxTitles, valueSize))
                {
                    if (stepColors[iColorListIndex - 1].m_bShowLegendLabel)
                    {
                        legendBoxTitles.Add(
                            new global::tcwzf(isLabelText, valueSize, false));
                        texts.Add(
                            new global::tcwui(
                                legendBoxSurfaces,
                                null,
                                isLabelText,
                                new PointFloat(isLabelLeft, isLabelTop),
                                isTitleLineFont,
                                isTitleLineColor,
                                global::tcwsy.ucyjj,
                                global::tcwsy.ucyji,
                                0.0,
                                ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                            )
                        );
                    }
                }
                else if (iColorListIndex == iColorListSize - 1) // Last item (at the top)
                {
                    // For the final boundary, the space reserved for the top label is worked out
                    // first, so the boundary label can yield to it.
                    string strLastLabelText = global::tcxas.npyhc(oSeries, valueRangePalette, iColorListSize - 1);
                    RectangleRD textSize = oapfv(strLastLabelText, isTitleLineFont);
                    // Example: panel top 0, top 20, margin 4 and text height 12 give an edge at 24
                    // - 6 = 18 when not rotated, or 24 + 6 = 30 when rotated.
                    float fLabelTopEdge
                        = iPanelTop + top + iScaleMargin;
                    if (bRotated90Degrees)
                    {
                        fLabelTopEdge += textSize.Height / 2f;
                    }
                    else
                    {
                        fLabelTopEdge -= textSize.Height / 2f;
                    }
                    textSize.Location = new PointFloat((int)isLabelLeft, (int)fLabelTopEdge);
                    // The final boundary label is added only if it is flagged, overlaps no earlier
                    // label and does not collide with the reserved top label spot.
                    if (stepColors[iColorListIndex - 1].m_bShowLegendLabel && !overlapsAny(legendBoxTitles, valueSize))
                    {
                        if (!overlapsAny(
                            new List<global::tcwzf>() { new global::tcwzf(isLabelText, valueSize, false) }, textSize))
                        {
                            legendBoxTitles.Add(
                                new global::tcwzf(isLabelText, valueSize, false));
                            texts.Add(
                                new global::tcwui(
                                    legendBoxSurfaces,
                                    null,
                                    isLabelText,
                                    new PointFloat(isLabelLeft, isLabelTop),
                                    isTitleLineFont,
                                    isTitleLineColor,
                                    global::tcwsy.ucyjj,
                                    global::tcwsy.ucyji,
                                    0.0,
                                    ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                                )
                            );
                        }
                    }
                }
                // After the label, a rotated cursor also moves past the contour strip thickness.
                if (bRotated90Degrees)
                {
                    yAtBottomOfCountour += contourLineThickness;
                }
            }
            /* Last contour line */
            if (contourLineThickness > 0 && 0 < iColorListSize)
            {
                // The closing strip goes at the scale top (not rotated) or bottom (rotated) and
                // uses the last step's line style. When there are no contour strips, rectGrid
                // keeps the last band's rectangle, which the border code below then reads.
                if (!bRotated90Degrees)
                {
                    rectGrid = new RectangleRD((int)left, iPanelTop + top, scaleDim1, contourLineThickness);
                }
                else
                {
                    rectGrid = new RectangleRD((int)left, iPanelTop + top + scaleDim2, scaleDim1, contourLineThickness);
                }
                fill.nvjes = IndexOfFirstLineStyleToUse(oSeries, stepColors, iColorListSize - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                RectangleRD rectGridF = new RectangleRD(rectGrid.X, rectGrid.Y, rectGrid.Width, rectGrid.Height);
                if (isVisible(baseLegendBox, ref rectGridF, false))
                {
                    fillRect(rectGrid, fill, true, rectGridF);
                }
            }
            // Disposes the last fill and clears it, so later code cannot use it.
            if (fill != null)
            {
                fill.Dispose();
                fill = null;
            }

            // The border's far edge comes from rectGrid, which is either the closing strip or the
            // last band. When rotated, the near edge also moves in by one border width.
            if (!bRotated90Degrees)
            {
                viewXYGridBottom = rectGrid.Y;
                isLabelTop = viewXYGridBottom;
            }
            else
            {
                viewXYGridBottom += scaleBorderWidth;
                viewXYGridTop = rectGrid.Y + rectGrid.Height;
                isLabelTop = viewXYGridTop;
            }
            // The top value label is added whenever the last step is flagged, with no overlap
            // test. Its tcwzf carries an empty rectangle.
            if (stepColors[iColorListSize - 1].m_bShowLegendLabel)
            {
                valueString = global::tcxas.npyhc(oSeries, valueRangePalette, iColorListSize - 1);
                valueSize = oapfv(valueString, isTitleLineFont);
                legendBoxTitles.Add(
                    new global::tcwzf(valueString, RectangleRD.Empty, false));
                texts.Add(
                    new global::tcwui(
                        legendBoxSurfaces,
                        null,
                        valueString,
                        new PointFloat(isLabelLeft, isLabelTop),
                        isTitleLineFont,
                        isTitleLineColor,
                        global::tcwsy.ucyjj,
                        global::tcwsy.ucyji,
                        0.0,
                        ref legendBoxTitles[legendBoxTitles.Count - 1].bepha
                    )
                );
            }
            /* Border lines above, below and at the sides of the color scale. */

            float rectLineLeft = left - scaleBorderWidth / 2;
            // Each border edge is pushed out by half the border width, so a line that wide,
            // centred on it, just meets the bands.
            float rectLineTop = viewXYGridBottom - scaleBorderWidth / 2;
            float rectLineRight = left + scaleDim1 + scaleBorderWidth / 2;
            float rectLineBottom = viewXYGridTop + scaleBorderWidth / 2;
            // Width and height include one extra pixel so the visibility test and clipping cover
            // the border's far edges.
            RectangleRD rectLineGridF = new RectangleRD(rectLineLeft, rectLineTop, rectLineRight - rectLineLeft + 1, rectLineBottom - rectLineTop + 1);
            if (isVisible(baseLegendBox, ref rectLineGridF, false))
            {
                // Clips m_rd to the border rectangle while the border is drawn, then puts the
                // previous state back.
                RectangleRD prevClientRectangle = m_rd.mcrjw();
                m_rd.mcroc(rectLineGridF);
                {
                    // The eight points come in four pairs: top, right, bottom and left edges. The
                    // top and bottom edges reach a further half border width past the left and
                    // right sides so the corners are filled in.
                    global::tcwpc pen =
                        m_rd.mcrmc
                        (
                            new PointFloat[]
                            {
                            new PointFloat(rectLineLeft - scaleBorderWidth / 2, rectLineTop),
                            new PointFloat(rectLineRight + scaleBorderWidth / 2, rectLineTop),
                            new PointFloat(rectLineRight, rectLineTop),
                            new PointFloat(rectLineRight, rectLineBottom),
                            new PointFloat(rectLineLeft - scaleBorderWidth / 2, rectLineBottom),
                            new PointFloat(rectLineRight+scaleBorderWidth/2, rectLineBottom),
                            new PointFloat(rectLineLeft, rectLineBottom),
                            new PointFloat(rectLineLeft, rectLineTop)
                        },
                        true,
                        scaleBorderWidth,
                        global::tcwte.lxdup,
                        1,
                        global::tcwtf.qufjx,
                        legendBoxSurfaces.nvjis.vhurj(),
                        global::tcwti.fjdce,
                        true,
                        false
                        );
                    // The pen built from the outline is passed to mcrje and then to tcwpc.fdmrp
                    // before the clip is restored.
                    m_rd.mcrje(pen);
                    global::tcwpc.fdmrp(pen);
                }
                m_rd.mcroc(prevClientRectangle);
            }
        }

        /// <summary>
        /// Picks the scale legend box that goes with each legend box type: m_legendBoxSurfaceScale
        /// for 3D, m_legendBoxIntensityScale for XY and m_scale for polar. Any other type gives
        /// null.
        /// </summary>
        LegendBoxSurfaces getScaleLegendBox(LegendBoxBase baseLegendBox)
        {
            LegendBoxSurfaces result = null;
            if (baseLegendBox is LegendBox3D)
            {
                result = (baseLegendBox as LegendBox3D).m_legendBoxSurfaceScale;
            }
            else if (baseLegendBox is LegendBoxXY)
            {
                result = (baseLegendBox as LegendBoxXY).m_legendBoxIntensityScale;
            }
            else if (baseLegendBox is LegendBoxPolar)
            {
                result = (baseLegendBox as LegendBoxPolar).m_scale;
            }
            return result;
        }

        /// <summary>
        /// With FromSurfacePoints, the rectangle is cut along its width into
        /// ColorSpectrumArray.Length - 1 equal slices. Each slice gets two neighbouring spectrum
        /// colors in nvjes and nvjew; for example, 7 colors over 60 px give six 10 px slices. The
        /// fill keeps the last pair afterwards. Any other style fills the whole rectangle once.
        /// </summary>
        void drawMultiItemLegendFill(
            SurfaceFillStyle surfaceFillStyle,
            RectangleRD scaleRect,
            Fill fill,
            RectangleRD legendBoxGridFillRect)
        {
            if (surfaceFillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float size = scaleRect.Width / (ColorSpectrumArray.Length - 1);
                float left = scaleRect.X;
                for (int ii = 0; ii < ColorSpectrumArray.Length - 1; ++ii)
                {
                    RectangleRD subRect = new RectangleRD(left, scaleRect.Y, size, scaleRect.Height);
                    fill.nvjes = ColorSpectrumArray[ii];
                    fill.nvjew = ColorSpectrumArray[ii + 1];
                    fillRect(subRect, fill, true, legendBoxGridFillRect);
                    left += size;
                }
            }
            else
            {
                fillRect(scaleRect, fill, true, legendBoxGridFillRect);
            }
        }
    }
}
