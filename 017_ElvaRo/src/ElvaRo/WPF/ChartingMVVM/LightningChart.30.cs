/*
 * Lays out the legend-box entry for a series colored by a value-range palette: title lines, a
 * color bar or wave, value and unit text, and checkboxes. DrawSurfaceAndComputeLegendBox and
 * DrawSurfaceAndColorValueScale each place the title lines either stacked in rows or rotated 90
 * degrees beside the scale. They then hand the bar to DrawWave or DrawSurfaceAndColorValueScale2,
 * add the unit lines and request checkboxes. Each text line is recorded as a LegendLabel plus a
 * TextBackground, appended to the two caller-supplied lists and tied together through a ref to the
 * label's m_iLabelIndex. The bar segments, separators and outline are drawn directly, each under a
 * scissor rectangle that is saved and restored around the draw.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region View

        /// <summary>
        /// Paints rectSurface either as one fill or, for FromSurfacePoints, as equal-width strips
        /// that each shade from one ColorSpectrumArray color to the next. Example: width 100 and
        /// five colors give four strips of 25, the first running from color 0 to color 1.
        /// </summary>
        private void DrawSurface(SurfaceFillStyle enumStyle
            , RectangleRD rectSurface, Fill fill, RectangleRD rectScreen)
        {
            if (enumStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                var w = rectSurface.Width / (ColorSpectrumArray.Length - 1);
                var x = rectSurface.X;

                for (var i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    var r = new RectangleRD(x, rectSurface.Y, w, rectSurface.Height);
                    // Every strip reuses the same Fill, overwriting its start and gradient colors
                    // before each DrawRect call, so the caller's fill ends up holding the last
                    // strip's colors.
                    fill.m_color = ColorSpectrumArray[i];
                    fill.m_colorGradient = ColorSpectrumArray[i + 1];
                    DrawRect(r, fill, true);

                    x += w;
                }
            }
            else
            {
                DrawRect(rectSurface, fill, true);
            }
        }

    	/// <summary>
    	/// Builds the legend entry for a series whose scale is drawn by DrawWave: title lines, then
    	/// the wave and unit lines, then checkboxes. Nothing happens unless bDrawDiscBorder is set.
    	/// Title lines are bottom-aligned within iWaveHeight line slots, and the resulting title
    	/// rectangle is written back into the series' m_legendBoxInfo for the three series types
    	/// tested below.
    	/// </summary>
    	private void DrawSurfaceAndComputeLegendBox(int iOffsetX, int iOffsetY
            , object dataObject, ChartFont titleFont, int iScaleOffset, bool bShowTitle
            , int iTitleTotalWidth, int iTitleTotalHeight, bool bShowColorValueScale, bool bDrawDiscBorder
            , double dBorderWidth, ColorRD borderColor, SurfaceFillStyle enumSurfaceFillStyle, BorderedFilledTitle titleSurface
            , ValueRangePalette palette, string strUnitLabel, int iWaveWidth, int iWaveHeight
            , ref PointInt titleTextOffset, ref PointInt waveOffset, ref PointInt unitLabelOffset
            , List<LegendLabel> legendBoxTextLowerArray, List<TextBackground> legendBoxTextBackgroundLowerArray
            , LegendBoxBase legendBoxBase )
        {
            if (!bDrawDiscBorder)
                return;

            var lgs = GetLegendBoxSurfaces(legendBoxBase);

            // Multi-line titles are split on '\n', and each piece becomes its own legend line.
            var titleItems = titleSurface.m_strTitleText.Split('\n');
            var unitsFont = legendBoxBase.m_fontUnitsText;

            int w;
            int h;
            int titleItemsCount, sum;
            {
                // w is the height of a sample value label. It later moves the unit text down by w
                // / 2, and it is zeroed when the series palette is invalid so that the offset
                // disappears.
                var rect2 = mtuvd("20x", legendBoxBase.m_fontValueText);
                w = (int)rect2.Height;

                // h is the height of the first title line and serves as the line pitch for every
                // title line.
                var rect = mtuvd(titleItems[0], titleFont);
                h = (int)rect.Height;

                titleItemsCount = titleItems.Length;
                // sum is the number of empty line slots in front of the title, with iWaveHeight
                // treated as a line count. Example: iWaveHeight 3, a two-line title and h of 14
                // put the lines at offsets 14 and 28.
                sum = iWaveHeight - titleItemsCount;
            }
            
            ColorRD textForeColor;
            {
                // The title color comes from the series when m_bUseSeriesTitlesColors is set,
                // otherwise from the legend box.
                textForeColor = legendBoxBase.m_bUseSeriesTitlesColors ? GetSeriesTitle_ForeColor(dataObject, legendBoxBase.m_colorTitlesForeColor) : legendBoxBase.m_colorTitlesForeColor;

                // Only these three series types have their palette checked; for any other
                // dataObject, w keeps its measured height.
                if (dataObject is IntensitySeriesBase)
                {
                    if (!PaletteMethods.IsValid((dataObject as IntensitySeriesBase).m_palette))
                        w = 0;
                }
                else if (dataObject is SurfaceSeries3DBase)
                {
                    if (!PaletteMethods.IsValid((dataObject as SurfaceSeries3DBase).m_palette))
                        w = 0;
                }
                else if (dataObject is PointLineSeriesPolar)
                {
                    if (!PaletteMethods.IsValid((dataObject as PointLineSeriesPolar).m_palette))
                        w = 0;
                }
            }

            int titleX, titleY, titleTotalWidth, titleTotalHeight;
            {
                titleX = titleTotalWidth = titleTotalHeight = 0;
                titleY = 0;

                // Lines are stacked top to bottom when the scale is hidden or its title position
                // is Top; otherwise they are rotated beside the scale.
                if (!lgs.m_bVisible || (lgs.m_bVisible && lgs.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
                {
                    titleX = iOffsetX + titleTextOffset.X;
                    titleY = iOffsetY + sum * h + titleTextOffset.Y;

                    for (var i = 0; i < titleItemsCount; i++)
                    {
                        var from = titleItems[i];

                        var texL = mtuvd(from, titleFont);
                        var rect3 = new RectangleRD(titleX, titleY, texL.Width, texL.Height);

                        // IsInsideApperarea clips rect3 in place and reports whether anything
                        // remains. Lines entirely outside the area are skipped and add no height
                        // or width.
                        if (IsInsideApperarea(legendBoxBase, ref rect3, false))
                        {
                            // A clipped width below the measured width means the line is cut, so
                            // its text is shortened to fit the clipped rectangle.
                            if (rect3.Width < texL.Width)
                            {
                                ShortenLabelText(ref from, titleFont, mtuvd, ref rect3, titleX);
                            }

                            // The label must be added first, because the TextBackground below
                            // takes a ref to m_iLabelIndex on the last list element and so binds
                            // the two entries.
                            legendBoxTextLowerArray.Add(new LegendLabel(from, RectangleRD.Empty, false));

                            // Slot i + sum places line i one line pitch below line i - 1.
                            var v0 = new PointFloat(iOffsetX + titleTextOffset.X, iOffsetY + (i + sum) * h + titleTextOffset.Y);

                            legendBoxTextBackgroundLowerArray.Add(new TextBackground(lgs, null, from, v0,
                                titleFont, textForeColor, LabelAlignment.Near, LabelAlignment.Near, 0,
                                ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex));

                            // The totals count only the lines that were kept: height grows by h
                            // per line, and width is the widest line measured after any
                            // shortening.
                            titleTotalHeight += h;
                            var rect = mtuvd(from, titleFont);
                            var tw = (int)rect.Width;

                            if (titleTotalWidth < tw)
                                titleTotalWidth = tw;
                        }
                    }
                }
                else
                {
                    // When the scale's first dimension is smaller than iScaleOffset, the
                    // difference is added to iTitleTotalHeight. In this method that value only
                    // feeds the DrawCheckboxes call at the end.
                    if (lgs.m_iScaleSizeDim1 < iScaleOffset)
                        iTitleTotalHeight += iScaleOffset - lgs.m_iScaleSizeDim1;

                    // Rotated lines advance along x by h per slot, start half a line earlier, and
                    // are drawn at 90 degrees with far vertical alignment.
                    titleX = iOffsetX + sum * h + titleTextOffset.X - h / 2;
                    titleY = iOffsetY + titleTextOffset.Y;

                    for (var i = 0; i < titleItemsCount; i++)
                    {
                        var from = titleItems[i];

                        legendBoxTextLowerArray.Add(new LegendLabel(from, RectangleRD.Empty, false));

                        var v0 = new PointFloat(iOffsetX + (i + sum) * h
                        + titleTextOffset.X - h / 2, iOffsetY + titleTextOffset.Y);

                        legendBoxTextBackgroundLowerArray.Add(new TextBackground(lgs, null, from, v0,
                            titleFont, textForeColor, LabelAlignment.Near, LabelAlignment.Far,
                            90, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex));

                        // For rotated text, each line's measured height adds to the total width,
                        // and the longest line's width becomes the total height.
                        var rect2 = mtuvd(from, titleFont);
                        titleTotalWidth += (int)rect2.Height;

                        var tw = (int)rect2.Width;
                        if (titleTotalHeight < tw)
                            titleTotalHeight = tw;
                    }

                    // Rotated text extends upward from titleY, so the stored rectangle is moved up
                    // by its height.
                    titleY -= titleTotalHeight;
                }

                // Only XY, 3D and polar point-line series receive the title rectangle; any other
                // dataObject gets none.
                if (dataObject is SeriesBaseXY)
                    (dataObject as SeriesBaseXY).m_legendBoxInfo.m_rectTitle = new RectangleRD(titleX, titleY, titleTotalWidth, titleTotalHeight);
                else if (dataObject is SeriesBase3D)
                    (dataObject as SeriesBase3D).m_legendBoxInfo.m_rectTitle = new RectangleRD(titleX, titleY, titleTotalWidth, titleTotalHeight);
                else if (dataObject is PointLineSeriesPolar)
                    (dataObject as PointLineSeriesPolar).m_legendBoxInfo.m_rectTitle = new RectangleRD(titleX, titleY, titleTotalWidth, titleTotalHeight);
            }

            // The wave and the unit text are produced only when the surface-scale settings are
            // visible.
            if ((object) lgs != null && lgs.m_bVisible)
            {
                DrawWave(iOffsetX, iOffsetY, iWaveWidth, dataObject, bShowTitle, dBorderWidth, borderColor, enumSurfaceFillStyle, palette, legendBoxBase, waveOffset, legendBoxTextLowerArray, legendBoxTextBackgroundLowerArray);

                if (!string.IsNullOrEmpty(strUnitLabel))
                {
                    var unitItems = strUnitLabel.Split('\n');

                    var texL = mtuvd(unitItems[0], unitsFont);
                    var dh = (int)texL.Height;

                    var x = unitLabelOffset.X;
                    // Unit lines start below the wave, at unitLabelOffset.Y plus iWaveWidth plus
                    // half of w. Each further line then steps down by the height of the first unit
                    // line.
                    var y = unitLabelOffset.Y + iWaveWidth + w / 2;

                    var unitItemsCount = unitItems.Length;
                    for (var i = 0; i < unitItemsCount; i++)
                    {
                        var from = unitItems[i];

                        legendBoxTextLowerArray.Add(new LegendLabel(from, RectangleRD.Empty, false));

                        var textBackground = new TextBackground(lgs, null, from, new PointFloat(iOffsetX + x, iOffsetY + y),
                            unitsFont, legendBoxBase.m_colorUnitsTextColor, LabelAlignment.Near,
                            LabelAlignment.Near, 0, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex);

                        textBackground.m_rectTextWH = mtuvd(from, unitsFont);
                        legendBoxTextBackgroundLowerArray.Add(textBackground);
                        y += dh;
                    }
                }
            }

            // Checkboxes are added only when the legend box shows them, and they use the possibly
            // enlarged iTitleTotalHeight.
            if (legendBoxBase.m_bShowCheckboxes)
                DrawCheckboxes(dataObject, iTitleTotalWidth, iTitleTotalHeight, iWaveWidth, legendBoxBase);
        }

		/// <summary>
		/// Follows the same layout as DrawSurfaceAndComputeLegendBox, but for the color value
		/// scale. Nothing happens unless bShowColorValueScale is set. The title block has
		/// iTitleLineCount slots, the bar is drawn by DrawSurfaceAndColorValueScale2, unit lines
		/// grow upward, and checkboxes are requested on every path past the early return. No title
		/// totals or title rectangle are computed.
		/// </summary>
		private void DrawSurfaceAndColorValueScale(int iOffsetX, int iOffsetY, int iTitleTotalWidth, int iTitleTotalHeight
            , object dataObject, ChartFont titleFont, bool bShowTitle, bool bShowColorValueScale
            , double dBorderWidth, ColorRD borderColor, SurfaceFillStyle enumSurfaceFillStyle, BorderedFilledTitle titleSurface
            , ValueRangePalette palette, string strUnitLabel, int iScaleWidth, int iTitleLineCount
            , ref PointInt titleTextOffset, ref PointInt waveOffset, ref PointInt unitLabelOffset
            , List<LegendLabel> legendBoxTextLowerArray, List<TextBackground> legendBoxTextBackgroundLowerArray
            , LegendBoxBase legendBoxBase)
		{
            if (!bShowColorValueScale)
                return;

            var lgs = GetLegendBoxSurfaces(legendBoxBase);

            var titleItems = titleSurface.m_strTitleText.Split('\n');
            var unitsFont = legendBoxBase.m_fontUnitsText;
            // h is measured with titleSurface.m_fontTitle, while the lines themselves are created
            // with titleFont.
            var h = (int)mtuvd(titleItems[0], titleSurface.m_fontTitle).Height;
            var sum = iTitleLineCount - titleItems.Length;

            var textForeColor = legendBoxBase.m_bUseSeriesTitlesColors ? GetSeriesTitle_ForeColor(dataObject, legendBoxBase.m_colorTitlesForeColor) : legendBoxBase.m_colorTitlesForeColor;

            if (dataObject is IntensitySeriesBase)
            {
                var series = dataObject as IntensitySeriesBase;
                // Because && binds tighter than ||, the highlight color applies in two cases: the
                // series is in the mouse-over idle state and the legend highlights on hover, or
                // the series reports itself highlighted regardless of that setting.
                if (series.m_enumInteractionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle || series.IsHighlighted())
                    textForeColor = legendBoxBase.m_colorHighlightedTitleColor;
            }
            else if (dataObject is SurfaceSeries3DBase)
            {
                var series = dataObject as SurfaceSeries3DBase;
                if (series.m_enumInteractionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle || series.IsHighlighted())
                    textForeColor = legendBoxBase.m_colorHighlightedTitleColor;
            }
            else if (dataObject is RoundItemBase)
            {
                var item = dataObject as RoundItemBase;
                if (item.m_enumInteractionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle || item.IsHighlighted())
                    textForeColor = legendBoxBase.m_colorHighlightedTitleColor;
            }

            if (!lgs.m_bVisible || (lgs.m_bVisible && lgs.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top))
            {
                var titleX = iOffsetX + titleTextOffset.X;
                var titleY = iOffsetY + sum * h + titleTextOffset.Y;

                for (var i = 0; i < titleItems.Length; i++)
                {
                    var from = titleItems[i];

                    var texL = mtuvd(from, titleFont);
                    var rect = new RectangleRD(titleX, titleY, texL.Width, texL.Height);

                    // Clipped lines are shortened to fit, and lines wholly outside the area
                    // produce no entries.
                    if (IsInsideApperarea(legendBoxBase, ref rect, false))
                    {
                        if (rect.Width < texL.Width)
                        {
                            ShortenLabelText(ref from, titleFont, mtuvd, ref rect, titleX);
                        }

                        legendBoxTextLowerArray.Add(new LegendLabel(from, RectangleRD.Empty, false));

                        legendBoxTextBackgroundLowerArray.Add(new TextBackground(lgs, null, from,
                            new PointFloat(iOffsetX + titleTextOffset.X, iOffsetY + (i + sum) * h + titleTextOffset.Y),
                            titleFont, textForeColor, LabelAlignment.Near, LabelAlignment.Near, 0,
                            ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex));
                    }
                }
            }
            else
            {
                // Rotated lines are neither clipped nor shortened here, and they start at slot sum
                // without the half-line shift used in DrawSurfaceAndComputeLegendBox.
                for (var i = 0; i < titleItems.Length; i++)
                {
                    var from = titleItems[i];

                    legendBoxTextLowerArray.Add(new LegendLabel(from, RectangleRD.Empty, false));

                    legendBoxTextBackgroundLowerArray.Add(new TextBackground(lgs, null, from,
                        new PointFloat(iOffsetX + (i + sum) * h + titleTextOffset.X, iOffsetY + titleTextOffset.Y),
                        titleFont, textForeColor, LabelAlignment.Near, LabelAlignment.Far, 90,
                        ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex));
                }
            }

            if ((object)lgs != null && lgs.m_bVisible)
            {
                DrawSurfaceAndColorValueScale2(iOffsetX, iOffsetY, iScaleWidth, dataObject, dBorderWidth, borderColor,
                    enumSurfaceFillStyle, palette, legendBoxBase, waveOffset, legendBoxTextLowerArray, legendBoxTextBackgroundLowerArray);

                if (!string.IsNullOrEmpty(strUnitLabel))
                {
                    var unitItems = strUnitLabel.Split('\n');

                    var x = unitLabelOffset.X;
                    var y = unitLabelOffset.Y;
                    // Unit lines are placed bottom-up: the last line sits at unitLabelOffset.Y and
                    // each earlier line one line height above it. So "kg\nm" puts "m" at Y and
                    // "kg" at Y - dh, which keeps the reading order top to bottom.
                    var dh = (int)mtuvd(unitItems[0], unitsFont).Height;

                    for (var i = 0; i < unitItems.Length; i++)
                    {
                        var from = unitItems[unitItems.Length - i - 1];

                        legendBoxTextLowerArray.Add(new LegendLabel(from, RectangleRD.Empty, false));

                        var textBackground = new TextBackground(lgs, null, from, new PointFloat(iOffsetX + x, iOffsetY + y),
                            unitsFont, legendBoxBase.m_colorUnitsTextColor, LabelAlignment.Near,
                            LabelAlignment.Near, 0, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex);

                        textBackground.m_rectTextWH = mtuvd(from, unitsFont);
                        legendBoxTextBackgroundLowerArray.Add(textBackground);
                        y -= dh;
                    }
                }
            }

            DrawCheckboxes(dataObject, iTitleTotalWidth, iTitleTotalHeight, iScaleWidth, legendBoxBase);
		}

        /// <summary>
        /// Draws the palette color bar and records its value labels. The bar length
        /// lgs.m_iScaleSizeDim1 is split into one segment per sorted palette step, sized in one of
        /// three ways: linearly by value, by base-2 logarithm for log-scale palettes in
        /// ValueDependedLogarithmical mode, or equally in EquidistantAllocation mode. Each segment
        /// is filled and overlaid by DrawVisualSurface, separator strips are drawn on top
        /// afterwards, and an outline is drawn last.
        /// </summary>
        private void DrawSurfaceAndColorValueScale2( int iOffsetX, int iOffsetY, int iTotalWidth,
            object dataObject, double dBorderWidth, ColorRD borderColor, SurfaceFillStyle enumSurfaceFillStyle
            , ValueRangePalette palette, LegendBoxBase legendBoxBase, PointInt wavePos
            , List<LegendLabel> legendBoxTextLowerArray, List<TextBackground> legendBoxTextBackgroundLowerArray )
        {
            var lgs = GetLegendBoxSurfaces(legendBoxBase );

            var fSeriesBorderWidth = (float)dBorderWidth;
            var fWidth = lgs.m_iScaleBorderWidth;
            var fSportionWidth = lgs.m_iScaleSizeDim1;
            var fPointHeight = lgs.m_iScaleSizeDim2;
            var fPosX = wavePos.X;
            var fPosY = wavePos.Y;
            var colorValuesText = legendBoxBase.m_colorValuesTextColor;
            var fontValueText = legendBoxBase.m_fontValueText;

            var gridSize = lgs.m_sizeGrid;
            var x = iOffsetX + fPosX;
            var y = iOffsetY + fPosY;
            {
				// Separator strips between segments are drawn only when this width is positive.
				// These four series types zero it when their contour line type is None; any other
				// dataObject keeps dBorderWidth.
				if( dataObject is WaterfallSeries3D ) {
					fSeriesBorderWidth = (float)((dataObject as WaterfallSeries3D ).m_contourLineStyle == ContourLineType3D.None ? 0 : dBorderWidth);
				} else if( dataObject is SurfaceGridSeries3D ) {
					fSeriesBorderWidth = (float)((dataObject as SurfaceGridSeries3D ).m_contourLineType == ContourLineType3D.None ? 0 : dBorderWidth);
				} else if( dataObject is SurfaceMeshSeries3D ) {
					fSeriesBorderWidth = (float)((dataObject as SurfaceMeshSeries3D ).m_contourLineType == ContourLineType3D.None ? 0 : dBorderWidth);
				} else if( dataObject is IntensitySeriesBase ) {
					fSeriesBorderWidth = (float)((dataObject as IntensitySeriesBase ).m_contourLineType == ContourLineTypeXY.None ? 0 : dBorderWidth);
				}
			}

            // Palette sizes are rebuilt when their count no longer matches the step count, with a
            // null step list counting as zero.
            if (palette.m_PaletteSizes.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
            {
                palette.InitializeSizes();
            }

            var l = palette.m_listSortedSteps;
            var lLength = l.Count;
            // An empty palette draws nothing here, not even the outline or the minimum label.
            if (lLength < 1)
                return;

            // d is the palette's full value span, from m_dMinValue to the last sorted step's
            // maximum, and serves as the common denominator for linear segment widths.
            var d = l[lLength - 1].m_dMaxValue - palette.m_dMinValue;
            double f = lgs.m_iScaleSizeDim1;

            var text = "";

            // A zero or negative bar length draws nothing.
            if (f <= 0)
                return;

            var surfaceRectList = new List<RectangleRD>(5);
            var fillList = new List<Fill>(5);
            var itemsCount = 0;
            var fl2 = palette.IsLogScale();

            double m = l[0].m_dMaxValue - palette.m_dMinValue;
            double fSum;

            LegendLabelShowMode legLabelMode = palette.m_LegendLabelShowMode;
            switch (legLabelMode)
            {
                default:
                    // Linear mode: the first step's width is its value span over the whole palette
                    // span, scaled to the bar length f; d of zero divides by zero.
                    fSum = f * m / d;
                    break;
                case LegendLabelShowMode.ValueDependedLogarithmical:
                    // Logarithmic widths use base-2 logs of the step maxima and the minimum, which
                    // needs positive values. Example: minimum 1 and step maxima 4 and 16 give d =
                    // 4 and m = 2, so with f = 100 each of the two segments is 50. Without a
                    // log-scale palette, this mode falls back to the linear width.
                    if (fl2)
                    {
                        d = Math.Log(l[lLength - 1].m_dMaxValue, 2)
                            - Math.Log(palette.m_dMinValue, 2);
                        m = Math.Abs(Math.Log(l[0].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2));

                        fSum = f * m / d;
                    }
                    else
                        fSum = f * m / d;
                    break;
                case LegendLabelShowMode.EquidistantAllocation:
                    // In equidistant mode, each of the l.Count steps gets an equal share of the
                    // bar.
                    fSum = f / l.Count;
                    break;
            }

            // Segments use whole-pixel widths, and fSum keeps the dropped fraction so that later
            // segments can absorb it. Example: minimum 0, maxima 10, 25 and 40 with f = 100 give
            // 25, 37.5 and 37.5, drawn as 25, 37 and 38 pixels once the two carried halves add up
            // to one.
            var w = (int)fSum;
            fSum -= w;
            var r = new RectangleRD(x, y, w, fPointHeight);
            LineStyle penOutline = new LineStyle((IChartNode)null);
            Fill fillOutline = null;
            var contourCountX = (float)gridSize.Width;
            var contourCountY = (float)gridSize.Height;
            {
                // This is the fill for step 0. It is disposed and replaced for each later step,
                // and the last one is disposed at the end.
                fillOutline = SetFill(enumSurfaceFillStyle
                      , palette
                      , l
                      , borderColor
                      , 0
                      , true
                      , false);

                var interseptRect = r;
                // IsInsideApperarea clips interseptRect in place, and a segment lying fully
                // outside the area is skipped.
                if (IsInsideApperarea(legendBoxBase, ref interseptRect, true))
                {
                    // m_viewXY.m_rectValueLimits is swapped for the clipped integer rectangle only
                    // during DrawSurfaceFill and restored right after, so the rest of the view
                    // keeps its own limits.
                    var rate = m_viewXY.m_rectValueLimits;
                    m_viewXY.m_rectValueLimits = new RectangleRD((int)interseptRect.X, (int)interseptRect.Y,
                        (int)interseptRect.Width, (int)interseptRect.Height);

                    DrawSurfaceFill(enumSurfaceFillStyle, r, fillOutline, r);

                    m_viewXY.m_rectValueLimits = rate;

                    // The scissor rectangle is saved, narrowed to the clipped segment for
                    // DrawVisualSurface, and then restored. The first segment passes the full bar
                    // length f as its width and relies on this scissor to confine the drawing.
                    var unChanged = mtuzw.GetScissorRect();

                    mtuzw.SetScissorRect(interseptRect);

                    DrawVisualSurface(dataObject, x, y, contourCountX, contourCountY,
                        (float)f, fPointHeight, l, 0);

                    mtuzw.SetScissorRect(unChanged);
                }
            }

            // Value labels sit below the bar, offset by iTotalWidth, the bar height and twice the
            // scale border width.
            var iBorderWidth = lgs.m_iScaleBorderWidth * 2;
            // Index -1 asks for the minimum-value label, which is centered horizontally on the
            // bar's left edge x.
            text = PaletteMethods.GetLabelTextAtIndex(dataObject, palette, -1);

            var texL = mtuvd(text, fontValueText);
            var dPosY = y + iTotalWidth + fPointHeight + iBorderWidth;
            var dPosX = x - texL.Width / 2f;

            texL.Location = new PointFloat((int)dPosX, (int)dPosY);

            if (palette.m_bShowMinValueLegendLabel)
            {
                legendBoxTextLowerArray.Add(new LegendLabel(text, texL, false));

                var textBackground = new TextBackground(lgs, null, text, new PointFloat(dPosX, dPosY),
                    fontValueText, colorValuesText, LabelAlignment.Near,
                    LabelAlignment.Near, 0, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex);

                textBackground.m_rectTextWH = mtuvd(text, fontValueText);

                legendBoxTextBackgroundLowerArray.Add(textBackground);
            }

            // fPosX now holds the left edge of the next segment, relative to iOffsetX.
            fPosX += w;
            var dPosX_W = iOffsetX + fPosX;

            // This separator sits at the right edge of the first segment, fSeriesBorderWidth wide
            // and colored like step 0. Separators are only collected here and are drawn after all
            // segments.
            if( 0 < fSeriesBorderWidth ) {
                var rtemp = new RectangleRD(dPosX_W - fSeriesBorderWidth, y, fSeriesBorderWidth, fPointHeight);
                surfaceRectList.Add (rtemp);

                var tempFill = new Fill((IChartNode)null);
                tempFill.m_color = GetSeriesOrPaletteColor(dataObject, l, 0);
                tempFill.m_enumStyle = RectFillStyle.ColorOnly;
                tempFill.m_enumGradientFillType = GradientFill.Solid;

                fillList.Add(tempFill);
            }

            // Each later step repeats the width calculation against the previous step's maximum,
            // adds the fractional carry, and draws its segment at the running position fPosX.
            for (var i = 1; i < lLength; i++)
            {
                legLabelMode = palette.m_LegendLabelShowMode;
                double fSumNext;
                switch (legLabelMode)
                {
                    default:
                        m = l[i].m_dMaxValue - l[i - 1].m_dMaxValue;
                        fSumNext = m * f / d;
                        break;
                    case LegendLabelShowMode.ValueDependedLogarithmical:
                        if (fl2)
                        {
                            m = Math.Log(l[i].m_dMaxValue, 2) - Math.Log(l[i - 1].m_dMaxValue, 2);
                            fSumNext = (m) * f / d;
                        }
                        else
                        {
                            m = l[i].m_dMaxValue - l[i - 1].m_dMaxValue;
                            fSumNext = m * f / d;
                        }
                        break;
                    case LegendLabelShowMode.EquidistantAllocation:
                        fSumNext = f / l.Count;
                        break;
                }

                w = (int)fSumNext;
                fSumNext -= w;
                fSum += fSumNext;
                // Once the carried fractions reach a full pixel, this segment becomes one pixel
                // wider and the carry drops by one.
                if (1.0D <= fSum)
                {
                    w++;
                    fSum--;
                }

                dPosX_W = iOffsetX + fPosX;

                r = new RectangleRD(dPosX_W, y, w, fPointHeight);
                {
                    if (fillOutline != null)
                        fillOutline.Dispose();

                    fillOutline = SetFill(enumSurfaceFillStyle
                          , palette
                          , l
                          , borderColor
                          , i
                          , true
                          , false);

                    var interseptRect = r;
                    if (IsInsideApperarea(legendBoxBase, ref interseptRect, true))
                    {
                        var rate = m_viewXY.m_rectValueLimits;
                        m_viewXY.m_rectValueLimits = new RectangleRD((int)interseptRect.X, (int)interseptRect.Y,
                            (int)interseptRect.Width, (int)interseptRect.Height);

                        DrawSurfaceFill(enumSurfaceFillStyle, r, fillOutline, r);

                        m_viewXY.m_rectValueLimits = rate;
						 
                        var unChanged = mtuzw.GetScissorRect();

                        mtuzw.SetScissorRect(interseptRect);

                        DrawVisualSurface(dataObject, dPosX_W, y, contourCountX, contourCountY,
                            w, fPointHeight, l, i);

                        mtuzw.SetScissorRect(unChanged);
                    }
                }

                // No separator follows the last segment, so the bar's right end is left to the
                // outline.
                if (0 < fSeriesBorderWidth && i < lLength - 1)
                {
                    var b3 = new RectangleRD(dPosX_W + w - fSeriesBorderWidth, y, fSeriesBorderWidth, fPointHeight);
                    surfaceRectList.Add(b3);

                    var fill = new Fill((IChartNode)null);
                    fill.m_color = GetSeriesOrPaletteColor(dataObject, l, i);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;

                    fillList.Add(fill);
                }

                // The label for step i - 1's upper bound is centered on this segment's left edge.
                text = PaletteMethods.GetLabelTextAtIndex(dataObject, palette, i - 1);

                texL = mtuvd(text, fontValueText);
                dPosX = dPosX_W - texL.Width / 2f;
                texL.Location = new PointFloat((int)dPosX, (int)dPosY);

                if (i < lLength - 1)
                {
                    // Inner boundary labels are added only when the step allows a label and the
                    // text rectangle overlaps no label already in the list. This test relies on
                    // texL's location having been set just above.
                    if (l[i - 1].m_bShowLegendLabel && (! Overlaps(legendBoxTextLowerArray, texL)))
                    {
                        legendBoxTextLowerArray.Add(new LegendLabel(text, texL, false));

                        var textBackground = new TextBackground(lgs, null, text, new PointFloat(dPosX, dPosY),
                            fontValueText, colorValuesText, LabelAlignment.Near,
                            LabelAlignment.Near, 0, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex);

                        textBackground.m_rectTextWH = mtuvd(text, fontValueText);

                        legendBoxTextBackgroundLowerArray.Add(textBackground);
                    }
                }
                else if (i == lLength - 1)
                {
                    // On the last segment, its left-edge label is kept only if it also clears the
                    // final label texL2, which sits w pixels further right at the end of the bar.
                    var label = PaletteMethods.GetLabelTextAtIndex(dataObject, palette, lLength - 1);
                    var texL2 = mtuvd(label, fontValueText);
                    texL2.Location = new PointFloat((int)(dPosX + w), (int)dPosY);

                    if (l[lLength - 1].m_bShowLegendLabel && (! Overlaps(legendBoxTextLowerArray, texL)))
                    {
                        if (! Overlaps(new List<LegendLabel> { new LegendLabel(text, texL, false) }, texL2))
                        {
                            legendBoxTextLowerArray.Add(new LegendLabel(text, texL, false));

                            var textBackground = new TextBackground(lgs, null, text, new PointFloat(dPosX, dPosY),
                                fontValueText, colorValuesText, LabelAlignment.Near,
                                LabelAlignment.Near, 0, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex);
                            
                            textBackground.m_rectTextWH = mtuvd(text, fontValueText);

                            legendBoxTextBackgroundLowerArray.Add(textBackground);
                        }
                    }
                }

                fPosX += w;
            }

            // dPosX_W now marks the bar's right end, where the final maximum label is centered.
            dPosX_W = iOffsetX + fPosX;

            // The end label is added without an overlap test, and its LegendLabel carries an empty
            // rectangle instead of its measured one.
            if (l[lLength - 1].m_bShowLegendLabel)
            {
                text = PaletteMethods.GetLabelTextAtIndex(dataObject, palette, lLength - 1);
                texL = mtuvd(text, fontValueText);

                legendBoxTextLowerArray.Add(new LegendLabel(text, RectangleRD.Empty, false));

                var textBackground = new TextBackground(lgs, null, text, new PointFloat(dPosX_W - (texL.Width / 2f), iOffsetY + wavePos.Y + iTotalWidth + fPointHeight + iBorderWidth),
                    fontValueText, colorValuesText, LabelAlignment.Near,
                    LabelAlignment.Near, 0, ref legendBoxTextLowerArray[legendBoxTextLowerArray.Count - 1].m_iLabelIndex);

                textBackground.m_rectTextWH = mtuvd(text, fontValueText);

                legendBoxTextBackgroundLowerArray.Add(textBackground);
            }

            // Separators are drawn after all segments so they sit on top, clipped to the bar area,
            // and each separator's Fill is disposed once it is drawn.
            var mainRect = new RectangleRD(x, y, fSportionWidth, fPointHeight);
            if (IsInsideApperarea(legendBoxBase, ref mainRect, true))
            {
                var unChanged = mtuzw.GetScissorRect();

                mtuzw.SetScissorRect(mainRect);

                itemsCount = surfaceRectList.Count;
                for (var i = 0; i < itemsCount; i++)
                {
                    DrawRect(surfaceRectList[i], fillList[i], false);
                    fillList[i].Dispose();
                }

                fillList.Clear();

                mtuzw.SetScissorRect(unChanged);
            }

            // The outline corners lie half the border width outside the bar, so the pen, centered
            // on those points, falls just outside the segments.
            var x1 = x - fWidth / 2f;
            var y1 = y - fWidth / 2f;

            var x2 = dPosX_W + fWidth / 2f;
            var y2 = y + fPointHeight + fWidth / 2f;
            {
                // The scissor area is the bar grown by the full border width on every side, so the
                // outline itself is not clipped away.
                mainRect = new RectangleRD(x - fWidth, y - fWidth, fSportionWidth + fWidth * 2f,
                    fPointHeight + fWidth * 2f);

                if (IsInsideApperarea(legendBoxBase, ref mainRect, true))
                {
                    penOutline.m_color = lgs.m_colorOutline;
                    penOutline.m_dWidth = fWidth;
                    penOutline.m_enumPattern = LinePattern.Solid;
                    penOutline.m_enumAntiAliasing = LineAntialias.None;
                    penOutline.m_enumCornerStyle = CornerStyle.Miter;

                    var rtemp = mtuzw.GetScissorRect();
                    mtuzw.SetScissorRect(mainRect);
                    {
                        // The top and bottom edges extend half the pen width past x1 and x2, so
                        // they cover the corners left open by the vertical edges.
                        mtuzw.DrawLines(mtuzw.ConvertToGraphicsPath(new[]{
                            new PointFloat(x1 - fWidth / 2f, y1),
                            new PointFloat(x2 + fWidth / 2f, y1),
                            new PointFloat(x2, y1),
                            new PointFloat(x2, y2),
                            new PointFloat(x1 - fWidth / 2f, y2),
                            new PointFloat(x2 + fWidth / 2f, y2),
                            new PointFloat(x1, y2),
                            new PointFloat(x1, y1)}
                            , true, penOutline, false), true);
                    }
                    mtuzw.SetScissorRect(rtemp);
                }
            }

            // Releases the fill of the last step drawn and the outline pen.
            if (fillOutline != null)
                fillOutline.Dispose();

            penOutline.Dispose();
        }
        #endregion
    }
}
