/*
 * Builds the GDI pieces of legend-box entries for palette-colored series: a color-scale fill, a
 * wireframe miniature made of line draw data, and the title, scale and units texts of one item in
 * horizontal or vertical layout. The two item methods do not draw text themselves. For each text
 * row they append a TextWithDimensions placeholder to listItemTexts and a BatchTextDrawItem to
 * listBatchTexts that takes that placeholder's measured-rectangle field by reference. Layout
 * offsets come from the caller. The scale is handed to DrawLegendBoxHorizontalScaleGDI or
 * DrawLegendBoxVerticalScaleGDI and the checkbox to DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI.
 * The vertical method also records the title's bounding rectangle on XY, 3D and polar series.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using Microsoft.Win32;
using Color = System.Windows.Media.Color;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using ContentControl = System.Windows.Controls.ContentControl;
using Font = System.Drawing.Font;
using Point = System.Drawing.Point;
using Rectangle = ElvaRo.RenderingDefinitions.RectangleRD;
using Size = System.Drawing.Size;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Fills a legend-box scale rectangle. For FromSurfacePoints the width is cut into one band
        /// per adjacent pair of ColorSpectrumArray colors, and each band is a gradient from one
        /// spectrum color to the next. Any other style fills the whole rectangle once with fill as
        /// given.
        /// </summary>
        private void DrawLegendBoxVerticalScaleFillGDI(SurfaceFillStyle fillStyle,Rectangle rect,Fill fill, Rectangle clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // Band width. For example, width 120 with 5 spectrum colors gives 4 bands of 30,
                // starting at rect.X, rect.X + 30, rect.X + 60 and rect.X + 90.
                var wdtn = rect.Width/(ColorSpectrumArray.Length-1);
                var curx= rect.X;
                for (var i = 0; i < ColorSpectrumArray.Length-1; i++)
                {
                    var nrect = new Rectangle(curx, rect.Y, wdtn, rect.Height);
                    // The caller's fill object is overwritten for every band, so after the loop it
                    // holds the last pair of spectrum colors.
                    fill.m_color = ColorSpectrumArray[i];
                    fill.m_colorGradient = ColorSpectrumArray[i+1];
                    DrawRectFillGDI(nrect, fill, true);
                    curx += wdtn;
                }
            }
            else
            {
                DrawRectFillGDI(rect, fill, true);
            }
        }
        #region Wireframe Methods
        /// <summary>
        /// Builds line draw data for a wireframe miniature. Vertical lines are placed every fXStep
        /// across fScaleWidth, and horizontal lines every fYStep upward from fBottom through
        /// fScaleH. With gradient on, colors blend from the previous palette step's color to the
        /// selected step's color, by row index over fScaleH / fYStep steps.
        /// </summary>
        private List<DrawDataGdi> MakeWireframeLegendBoxVerticalDDGDI(float fLeft, float fBottom, float fScaleWidth, float fScaleH, float fXStep, float fYStep, SurfaceWireframeType3D wireFrameStyle, List<PaletteStep> listPalettes, int palette, LineStyle lineStyle, bool gradient, bool reversed)
        {
            List<DrawDataGdi> listDds = new List<DrawDataGdi>();
            ColorRD color = listPalettes[palette].m_color;
            // The first palette step has no predecessor, so it blends with itself and gives one
            // uniform color.
            ColorRD colorPrevious = (1 <= palette) ? listPalettes[palette - 1].m_color : color;
            double index = 0.0;
            // Fractional count of vertical steps. For example, height 100 and step 30 give 3.33,
            // so the blend percents run 0, 30, 60, 90.
            double iSteps = fScaleH / fYStep;
            if (wireFrameStyle == SurfaceWireframeType3D.Wireframe)
            {
                // Plain wireframe uses only the line color, whatever gradient was passed in.
                gradient = false;
                color = lineStyle.m_color;
            }
            else if (wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByY || wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted styles overwrite the caller's lineStyle color with the palette color.
                // That color is also what the non-gradient lines below are drawn with.
                lineStyle.m_color = color;
                // Reversed swaps the blend ends, so the bottom starts at the selected step's color
                // and the top moves toward the previous step's color.
                if (reversed)
                {
                    ColorRD temp = color;
                    color = colorPrevious;
                    colorPrevious = temp;
                }
            }

            var points = new PointFloat[2];
            // Every line starts one pixel above the given bottom.
            fBottom -= 1;
            // fYStep may be clamped inside the gradient loop, so the original is kept and restored
            // before the horizontal lines.
            float fYStepO = fYStep;
            // One vertical line per x, starting at fLeft and continuing while x stays left of
            // fLeft + fScaleWidth.
            for (float i = fLeft; i < fLeft + fScaleWidth; i += fXStep)
            {
                if (gradient)
                {
                    index = 0.0;
                    // A step taller than the whole scale is clamped to the scale height, so at
                    // least one segment fits.
                    if (fScaleH < fYStep) fYStep = fScaleH;
                    bool bAccessCorrection = true;
                    // Each vertical line is split into segments of fYStep, walking upward
                    // (decreasing y) from the bottom. Each segment gets its own blend color, and
                    // the flag stops the walk after the top has been reached.
                    for (float j = fBottom; fBottom - fScaleH < j && bAccessCorrection; j -= fYStep)
                    {
                        //check border to avoid palette access outside palette's limits
                        if (j - fYStep < fBottom - fScaleH)
                        {
                            // The last segment is pulled down so it ends exactly at the top, which
                            // can make it overlap the previous one. Example: bottom 200, height
                            // 100, step 30 gives segments 200-170, 170-140 and 140-110; then j =
                            // 110 becomes 130 for a final 130-100 segment.
                            j = fBottom - fScaleH + fYStep; //to be shifted to 1 next step
                            bAccessCorrection = false;
                        }
                        
                        // Blend percent of this segment. index restarts at 0 for every vertical
                        // line, so all vertical lines share the same color sequence.
                        double Percent = (100.0 * index)/(iSteps);
                        points[0] = new PointFloat(i, j);
                        points[1] = new PointFloat(i, j - fYStep);
                        // A fresh style per segment copies lineStyle's drawing attributes but
                        // takes the blended color, leaving lineStyle as it was. It is disposed
                        // once its draw data has been made.
                        var ls = new LineStyle(null);
                        ls.m_color = colorPrevious.CalculateGradient(color, Percent);
                        ls.m_enumAntiAliasing=lineStyle.m_enumAntiAliasing;
                        ls.m_enumJointMitering=lineStyle.m_enumJointMitering;
                        ls.m_enumPattern=lineStyle.m_enumPattern;
                        ls.m_dWidth = lineStyle.m_dWidth;
                        ls.m_iPatternScale = lineStyle.m_iPatternScale;
                        listDds.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, ls, false));
                        index++;
                        ls.Dispose();
                    }
                }
                else
                {
                    // Without gradient, each vertical line is a single full-height line in
                    // lineStyle's color.
                    points[0] = new PointFloat(i, fBottom);
                    points[1] = new PointFloat(i, fBottom - fScaleH);
                    listDds.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, lineStyle, false));
                }
            }
            index = 0.0;
            fYStep = fYStepO;
            //Draw Horizontal lines
            for (float j = fBottom; fBottom - fScaleH < j; j -= fYStep)    //starts  from the bottom  
            {

                // Horizontal rows run from the bottom upward at the original fYStep while strictly
                // below the top edge. Example: bottom 200, height 100, step 30 gives rows at 200,
                // 170, 140 and 110. Each row gets a fresh style copying lineStyle's attributes.
                LineStyle ls = new LineStyle(null);
                ls.m_enumAntiAliasing=lineStyle.m_enumAntiAliasing;
                ls.m_enumJointMitering=lineStyle.m_enumJointMitering;
                ls.m_enumPattern=lineStyle.m_enumPattern;
                ls.m_dWidth = lineStyle.m_dWidth;
                ls.m_iPatternScale = lineStyle.m_iPatternScale;

                points[0] = new PointFloat(fLeft, j);
                points[1] = new PointFloat(fLeft + fScaleWidth, j);
                if (gradient)
                {
                    // Rows use the same percent scheme as the vertical segments, so row n has the
                    // color of the vertical segment that starts at the same y when the step was
                    // not clamped.
                    double Percent = (100.0 * index)/(iSteps);
                    ls.m_color = colorPrevious.CalculateGradient(color, Percent);
                    listDds.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, ls, false));
                    index++;
                }
                else
                {
                    ls.m_color = lineStyle.m_color;
                    listDds.Add(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, ls, false));
                }
                ls.Dispose();
            }
            return listDds;
        }
        #endregion Wireframe Methods

        #region LegendBoxDrawer Work Methods

        /// <summary>
        /// Draws legend box filled item.
        /// </summary>
        /// <param name="posX">X position of the item.</param>
        /// <param name="posY">Y position of the item.</param>
        /// <param name="checkBoxX">X coordinate for checkBox.</param>
        /// <param name="checkBoxY">Y coordinate for checkBox.</param>
        /// <param name="series">Series to draw.</param>
        /// <param name="fontSeriesTitle">Series font to use in title.</param>
        /// <param name="visible">Is series visible or not.</param> 
        /// <param name="showInLegendBox">Is series shows in legendBox or not.</param>
        /// <param name="contourLineWidth">Width of the contour lines.</param>
        /// <param name="colorTone">Point Shape color for the miniature of the point shape if not single point shape.</param>
        /// <param name="fillStyle">Type of the miniature that are drawn in the legendbox item.</param>
        /// <param name="title">Title of the series.</param>
        /// <param name="palette">Palette of the series.</param>
        /// <param name="strLabelFormat">Format of the text for the labels.</param>
        /// <param name="strUnitsText">Text for the units on the legendbox.</param>
        /// <param name="ciSpace">Spacing value.</param>
        /// <param name="iTitleRowMaxCount">Maximum count of the title rows.</param>
        /// <param name="pointTitleStartOffset">Start point for the title.</param>
        /// <param name="pointScaleBoxStartOffset">Start point for the miniature.</param>
        /// <param name="pointUnitTextStartOffset">Start point for the units.</param>
        /// <param name="listItemTexts">texts that are to be drawn in the legendbox.</param>
        /// <param name="listBatchTexts">texts that are to be drawn in the legendbox as batch items.</param>
        /// <param name="legendBox">Legend box to draw in.</param>
        private void DrawLegendBoxFilledItemHorizontalGDI(
            int posX,
            int posY,
            int checkBoxX,
            int checkBoxY,
            Object series,
            SharedFont fontSeriesTitle,
            bool visible,
            bool showInLegendBox,
            double contourLineWidth,
            ColorRD colorTone,
            SurfaceFillStyle fillStyle,
            BorderedFilledTitle title,
            ValueRangePalette palette,
            string strLabelFormat,
            string strUnitsText,
            int ciSpace,
            int iTitleRowMaxCount,
            ref PointInt pointTitleStartOffset,
            ref PointInt pointScaleBoxStartOffset,
            ref PointInt pointUnitTextStartOffset,
            List<TextWithDimensions> listItemTexts,
            List<BatchTextDrawItem> listBatchTexts, 
            LegendBoxBase legendBox)
        {
            // A series hidden from the legend box adds nothing here, not even a checkbox.
            if (!showInLegendBox)
            {
                return;
            }

            var lbSurface = GetLegendBoxSurface(legendBox);
            
            // Each line of the title text becomes its own row.
            string[] strSeriesTitleArray = title.m_strTitleText.Split('\n');

            SharedFont fontUnitsText = legendBox.m_fontUnitsText;

            // Row height is measured from the first title row in the title's own font, while the
            // rows are drawn with fontSeriesTitle.
            int iRowHeightOnTitle = (int) m_measureString(strSeriesTitleArray[0], title.m_font).Height;
            // Rows are offset by the row-count difference from the tallest title, so shorter
            // titles are pushed down to share a bottom line. For example, a maximum of 3 rows and
            // a 2-row title start at row slot 1.
            int iRow = iTitleRowMaxCount - strSeriesTitleArray.Length;
            ColorRD colorTitle = (legendBox.m_bUseSeriesTitlesColors) ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;

            // Intensity, surface and polar series switch the title to the highlight color in two
            // cases: the mouse is over the item while hover highlighting is enabled, or the series
            // reports itself highlighted.
            if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase asIntensitySeries = series as IntensitySeriesBase;
                if ((asIntensitySeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || asIntensitySeries.IsHighlighted())
                {
                    colorTitle = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase asSurfaceSeries = series as SurfaceSeries3DBase;
                if ((asSurfaceSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || asSurfaceSeries.IsHighlighted())
                {
                    colorTitle = legendBox.m_colorHighlightSeriesTitle;
                }
            }
            else if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar asPolarSeries = series as PointLineSeriesPolar;
                if ((asPolarSeries.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBox.m_bHighlightSeriesWhenMouseOverTitle) || asPolarSeries.IsHighlighted())
                {
                    colorTitle = legendBox.m_colorHighlightSeriesTitle;
                }
            }

            //Draw its title

            if (lbSurface.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                #region its title

                // Top position: rows are horizontal and stacked downward one row height apart from
                // the title offset, with Far alignment on both axes.
                for (int iMultipierIndex = 0; iMultipierIndex < strSeriesTitleArray.Length; iMultipierIndex++)
                {
                    string str = strSeriesTitleArray[iMultipierIndex];
                    // The placeholder is added first so the batch item can take a reference to its
                    // measured-rectangle field. The same order is kept for every text in this
                    // file.
                    listItemTexts.Add(new TextWithDimensions(str, Rectangle.Empty, false));
                    BatchTextDrawItem titleItem = new BatchTextDrawItem(lbSurface, null, str,
                        (new PointFloat(posX + pointTitleStartOffset.X, posY + (iMultipierIndex + iRow) * iRowHeightOnTitle + pointTitleStartOffset.Y)).ToRenderingType(), fontSeriesTitle,
                        colorTitle, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                    // Only the horizontal title rows get their float measurement set here; the
                    // rotated rows below do not.
                    titleItem.m_rectFTextMeasured = m_measureString(str, fontSeriesTitle);
                    listBatchTexts.Add(titleItem);
                }
                #endregion its title
            }
            else
            {   
                #region its title
                // Any other position: rows are rotated 90 degrees and laid side by side along x,
                // one row height apart, all at the same y.
                for (int iMultipierIndex = 0; iMultipierIndex < strSeriesTitleArray.Length; iMultipierIndex++)
                {
                    string str = strSeriesTitleArray[iMultipierIndex];
                    listItemTexts.Add(new TextWithDimensions(str, Rectangle.Empty, false));
                    listBatchTexts.Add(new BatchTextDrawItem(lbSurface, null, str,
                        (new PointFloat(posX + (iMultipierIndex + iRow) * iRowHeightOnTitle + pointTitleStartOffset.X,
                        posY + pointTitleStartOffset.Y)).ToRenderingType(), fontSeriesTitle, colorTitle, Alignment.Far.ToRenderingType(), Alignment.Near.ToRenderingType(), 90, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
                }
                #endregion its title
            }

            // The scale and the units are added only when the legend's surface scale is visible;
            // the title above is added either way.
            if (lbSurface != null && lbSurface.m_bVisible)
            {
                DrawLegendBoxHorizontalScaleGDI(posX, posY, ciSpace, series, contourLineWidth, colorTone, fillStyle, strLabelFormat, palette, legendBox, 
                    pointScaleBoxStartOffset, listItemTexts, listBatchTexts);

                #region its units
                if (!string.IsNullOrEmpty(strUnitsText))
                {
                    // Unit rows are placed from the last line upward. The last line sits at the
                    // units offset, and each earlier line is one row height higher, using the
                    // height of the first line. Example: "mV\nRMS" at y 50 with height 12 puts RMS
                    // at 50 and mV at 38.
                    string[] strTextUnitsArray = strUnitsText.Split('\n');
                    
                    int xx = pointUnitTextStartOffset.X;
                    int yy = pointUnitTextStartOffset.Y;
                    int size = (int)m_measureString(strTextUnitsArray[0], fontUnitsText).Height;
                    for (int y = 0; y < strTextUnitsArray.Length; y++)
                    {
                        string str = strTextUnitsArray[strTextUnitsArray.Length - y - 1];
                        listItemTexts.Add(new TextWithDimensions(str, Rectangle.Empty, false));

                        BatchTextDrawItem xandz = new BatchTextDrawItem(lbSurface, null, str, (new PointFloat(posX + xx, posY + yy)).ToRenderingType(), fontUnitsText, legendBox.m_colorUnits, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 
                            0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                        xandz.m_rectFTextMeasured = m_measureString(str, fontUnitsText);
                        listBatchTexts.Add(xandz);
                        yy -= size;
                    }
                }
                #endregion its units
            }



            // This method requests the checkbox without looking at the legend box's checkbox
            // setting.
            DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(series, checkBoxX, checkBoxY, ciSpace, legendBox);
            
        }

        /// <summary>
        /// Draws legend box filled item.
        /// </summary>
        /// <param name="posX">X position of the item.</param>
        /// <param name="posY">Y position of the item.</param>
        /// <param name="series">Series to draw.</param>
        /// <param name="fontSeriesTitle">Series font to use in title.</param>
        /// <param name="titleRowW">Title row width.</param>
        /// <param name="reversed">Legend Box items are placed from down to up.</param>
        /// <param name="checkBoxX">X coordinate for checkBox.</param>
        /// <param name="checkBoxY">Y coordinate for checkBox.</param>
        /// <param name="visible">Is series visible or not.</param> 
        /// <param name="showInLegendBox">Is series shows in legendBox or not.</param>
        /// <param name="contourLineWidth">Width of the contour lines.</param>
        /// <param name="colorTone">Point Shape color for the miniature of the point shape if not single point shape.</param>
        /// <param name="fillStyle">Type of the miniature that are drawn in the legendbox item.</param>
        /// <param name="title">Title of the series.</param>
        /// <param name="palette">Palette of the series.</param>
        /// <param name="strUnitsText">Text for the units on the legendbox.</param>
        /// <param name="ciSpace">Spacing value.</param>
        /// <param name="iTitleRowMaxCount">Maximum count of the title rows.</param>
        /// <param name="pointTitleStartOffset">Start point for the title.</param>
        /// <param name="pointScaleBoxStartOffset">Start point for the miniature.</param>
        /// <param name="pointUnitTextStartOffset">Start point for the units.</param>
        /// <param name="listItemTexts">texts that are to be drawn in the legendbox.</param>
        /// <param name="listBatchTexts">texts that are to be drawn in the legendbox as batch items.</param>
        /// <param name="legendBox">Legend box to draw in.</param>
        private void DrawLegendBoxFilledItemVerticalGDI(
            int posX,
            int posY,
            Object series,
            SharedFont fontSeriesTitle,
            int titleRowW,
            bool reversed, 
            int checkBoxX,
            int checkBoxY,
            bool visible,
            bool showInLegendBox,
            double contourLineWidth,
            ColorRD colorTone,
            SurfaceFillStyle fillStyle,
            BorderedFilledTitle title,
            ValueRangePalette palette,
            string strUnitsText,
            int ciSpace,
            int iTitleRowMaxCount,
            ref PointInt pointTitleStartOffset,
            ref PointInt pointScaleBoxStartOffset,
            ref PointInt pointUnitTextStartOffset,
            List<TextWithDimensions> listItemTexts,
            List<BatchTextDrawItem> listBatchTexts, 
            LegendBoxBase legendBox)
        {
            // A series hidden from the legend box adds nothing, so no title box is recorded for it
            // either.
            if (!showInLegendBox)
            {
                return;
            }

            string[] strSeriesTitleArray = title.m_strTitleText.Split('\n');

            SharedFont fontUnitsText = legendBox.m_fontUnitsText;
            // Here row height is measured with fontSeriesTitle, the same font the rows are drawn
            // with.
            int iRowHeightOnTitle = (int) m_measureString(strSeriesTitleArray[0], fontSeriesTitle).Height;
            int iRow = iTitleRowMaxCount - strSeriesTitleArray.Length;
            ColorRD colorTitle = (legendBox.m_bUseSeriesTitlesColors) ? GetSeriesTitleColor(series, legendBox.m_colorSeriesTitle) : legendBox.m_colorSeriesTitle;
            LegendBoxSurfaces lbSurface = GetLegendBoxSurface(legendBox);
            // Height of one value label, used below to push the units text past the scale's
            // labels. It drops to 0 for intensity, surface and polar series whose palette shows no
            // labels.
            Rectangle sizeMeasure = m_measureString("0", legendBox.m_fontValueText); //tick text label always present
            int heightOfScale = (int) sizeMeasure.Height;

            if (series is IntensitySeriesBase)
            {
                if (!LegendBoxLayoutCalculator.VisibleLabelsOnPalette((series as IntensitySeriesBase).m_palette))
                {
                    heightOfScale = 0;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                if (!LegendBoxLayoutCalculator.VisibleLabelsOnPalette((series as SurfaceSeries3DBase).m_palette))
                {
                    heightOfScale = 0;
                }
            }
            else if (series is PointLineSeriesPolar)
            {
                if (!LegendBoxLayoutCalculator.VisibleLabelsOnPalette((series as PointLineSeriesPolar).m_palette))
                {
                    heightOfScale = 0;
                }
            }

            //check title rows amount
            int iHeight = 0;
            // iScaleX and iScaleY become the corner of the title's bounding box, and
            // iSeriesTitleMaxW and iHeight its size.
            int iSeriesTitleMaxW = 0;
            int iScaleX = 0;
            int iScaleY = 0;


            // Horizontal title rows are used when the scale is hidden or when its title position
            // is Top.
            if (!lbSurface.m_bVisible || (lbSurface.m_bVisible && lbSurface.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                iScaleX = posX + pointTitleStartOffset.X;
                iScaleY = posY + iRow * iRowHeightOnTitle + pointTitleStartOffset.Y;
                for (int iMultipierIndex = 0; iMultipierIndex < strSeriesTitleArray.Length; iMultipierIndex++)
                {

                    string str = strSeriesTitleArray[iMultipierIndex];
                    Rectangle sizeSeriesTitle = m_measureString(str, fontSeriesTitle);

                    Rectangle rectSeriesTitle = new Rectangle(iScaleX, iScaleY, sizeSeriesTitle.Width, sizeSeriesTitle.Height);
                    // Each row is clipped to the legend box client area. Rows lying entirely
                    // outside are skipped and add neither text nor height, but their row slot
                    // stays empty because y still uses the row index.
                    bool visibleSeriesTitle = CheckRectangleAgainstLegendBoxClientArea(legendBox, ref rectSeriesTitle, false);
                    if (visibleSeriesTitle)
                        {
                            // A row narrowed by the clip is shortened by FitTextInRectangle to fit
                            // the clipped width.
                            if (rectSeriesTitle.Width < sizeSeriesTitle.Width)
                            {
                                FitTextInRectangle(ref str, fontSeriesTitle, m_measureString, ref rectSeriesTitle, iScaleX);
                            }

                            listItemTexts.Add(new TextWithDimensions(str, Rectangle.Empty, false));

                            listBatchTexts.Add(new BatchTextDrawItem(GetLegendBoxSurface(legendBox), null, str, 
                                (new PointFloat(posX + pointTitleStartOffset.X, posY + (iMultipierIndex + iRow) * iRowHeightOnTitle + pointTitleStartOffset.Y)).ToRenderingType(), fontSeriesTitle,
                                colorTitle, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));
                            // Height grows by one row height for each kept row, and width tracks
                            // the widest kept row after fitting.
                            iHeight += iRowHeightOnTitle;
                            int k = (int) m_measureString(str, fontSeriesTitle).Width;
                            if (iSeriesTitleMaxW < k)
                            {
                                iSeriesTitleMaxW = k;
                            }
                        }
                    }
            
            }
            else
            {
                
                // When the scale is shorter than the title row width, the checkbox moves down by
                // the difference.
                if(lbSurface.m_iScaleSizeDim1 < titleRowW)
                {
                    checkBoxY +=  (int) (titleRowW - lbSurface.m_iScaleSizeDim1);
                }
                // The box's left edge matches the first rotated row, placed half a row height left
                // of where the row offsets alone would put it.
                iScaleX = posX + (iRow * iRowHeightOnTitle + pointTitleStartOffset.X - iRowHeightOnTitle / 2);
                iScaleY = posY + pointTitleStartOffset.Y;
                
                for (int iMultipierIndex = 0; iMultipierIndex < strSeriesTitleArray.Length; iMultipierIndex++)
                {
                    string str = strSeriesTitleArray[iMultipierIndex];
                    listItemTexts.Add(new TextWithDimensions(str, Rectangle.Empty, false));


                    listBatchTexts.Add(new BatchTextDrawItem(GetLegendBoxSurface(legendBox), null, str, (new PointFloat(posX + (iMultipierIndex + iRow) * iRowHeightOnTitle + 
                        pointTitleStartOffset.X - iRowHeightOnTitle / 2, posY + pointTitleStartOffset.Y)).ToRenderingType(), fontSeriesTitle, colorTitle, Alignment.Far.ToRenderingType(), Alignment.Near.ToRenderingType(), 90, 
                        ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured));

                    Rectangle tempRect = m_measureString(str, fontSeriesTitle);
                    // For rotated rows the box width sums the row heights, and the box height is
                    // the longest row's measured width.
                    iSeriesTitleMaxW += (int)tempRect.Height;
                    int h = (int)tempRect.Width;
                    if (iHeight < h)
                    {
                        iHeight = h;
                    }
                }
                
                // The box top moves up by that height, so the box extends upward from the title
                // anchor.
                iScaleY = iScaleY - iHeight;

            }


            // The title box is stored on the series' legend-box mouse object for XY, 3D and polar
            // series. Other series types get no rectangle.
            if (series is SeriesBaseXY)
            {
                (series as SeriesBaseXY).m_lbMouseObject.m_rectLegendBoxTitleText = new Rectangle(iScaleX, iScaleY, iSeriesTitleMaxW, iHeight);
            }
            else if (series is SeriesBase3D)
            {
                (series as SeriesBase3D).m_lbMouseObject.m_rectLegendBoxTitleText = new Rectangle(iScaleX, iScaleY, iSeriesTitleMaxW, iHeight);
            }
            else if (series is PointLineSeriesPolar)
            {
                (series as PointLineSeriesPolar).m_lbMouseObject.m_rectLegendBoxTitleText = new Rectangle(iScaleX, iScaleY, iSeriesTitleMaxW, iHeight);
            }

            if (lbSurface != null && lbSurface.m_bVisible)
            {
                DrawLegendBoxVerticalScaleGDI(posX, posY, ciSpace, series, reversed, contourLineWidth, colorTone, fillStyle, palette, legendBox, pointScaleBoxStartOffset, 
                    listItemTexts, listBatchTexts);

                #region its units
                if (!string.IsNullOrEmpty(strUnitsText))
                {
                    string[] strTextUnitsArray = strUnitsText.Split('\n');

                    Rectangle rectForTitleUnits = m_measureString(strTextUnitsArray[0], fontUnitsText);
                    int size = (int) rectForTitleUnits.Height;
                    int xx = pointUnitTextStartOffset.X;
                    int yy = pointUnitTextStartOffset.Y + ciSpace + heightOfScale / 2;
                    for (int y = 0; y < strTextUnitsArray.Length; y++)
                    {
                        var str = strTextUnitsArray[y];
                        listItemTexts.Add(new TextWithDimensions(str, Rectangle.Empty, false));

                        BatchTextDrawItem underStandingIndexIsMissing = new BatchTextDrawItem(GetLegendBoxSurface(legendBox), null, str,
                            (new PointFloat(posX + xx, posY + yy)).ToRenderingType(), fontUnitsText, legendBox.m_colorUnits, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref listItemTexts[listItemTexts.Count - 1].m_rectTextMeasured);
                        underStandingIndexIsMissing.m_rectFTextMeasured = m_measureString(str, fontUnitsText);
                        listBatchTexts.Add(underStandingIndexIsMissing);
                        yy += size;
                    }
                }
                #endregion its units
            }


            // Unlike the horizontal item, the checkbox here depends on m_bShowCheckboxes, and its
            // y may already have been shifted for a rotated title.
            if (legendBox.m_bShowCheckboxes)
            {
                DrawCheckBoxForSurfaceSeriesOnLegendBoxGDI(series, checkBoxX, checkBoxY, ciSpace, legendBox);
            }
            
        }
        #endregion LegendBoxDrawer Work Methods
    }
}
