using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// Measures a legend box item before actual rendering starts, at point where legend box rectangle is known.
        /// </summary>
        internal static void PrerenderLegendBox(
            LegendBox3D legendBox3D,
            MeasureTextHandler measureTextMethod,
            bool shouldShowIcons,
            ref float maxTop,
            ref int actualHeight,
            ref int maxTextWidth,
            ref int maxTextHeight,
            ref int unitsLabelWidth,
            ref int lastLabelWidth,
            ref int maxLabelWidth,
            ref int labelHeight,
            SeriesBase3D objInLegend,
            ref RectangleRD title)
        {
            // The margin passed to the surface scale helper; widths start at 4 pixels of padding.
            const int rightMarginPx = 4;
            int actualWidth = 4;
            // A layout value of zero counts as horizontal, matching the branch choice in
            // __renderLegendBox3DParams.
            bool horizontal = legendBox3D.m_layout == 0 || legendBox3D.m_layout == LegendBoxLayout.HorizontalRowSpan;
            SeriesTitle3DBase seriesTitle = null;
            bool hasPaletteLabels = true;
            LegendBoxSurfaces surfaceScale = null;
            ValueRangePalette paletteValueRange = null;
            // The units string stays empty here; only the measured title and palette labels affect
            // the size.
            string paletteValueUnits = "";

            if(objInLegend is PointLineSeries3D)
            {
                seriesTitle = (objInLegend as PointLineSeries3D).m_title;
            }
            else if(objInLegend is BarSeries3D)
            {
                seriesTitle = (objInLegend as BarSeries3D).m_title;
            }
            else if(objInLegend is SurfaceSeries3DBase)
            {
                var surface = objInLegend as SurfaceSeries3DBase;
                seriesTitle = surface.m_title;
                // Only surface series can use the surface scale, and only while it is visible.
                // Otherwise a surface is sized like a plain item with checkbox and text.
                if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                {
                    surfaceScale = legendBox3D.m_legendBoxSurfaceScale;
                }
                paletteValueRange = surface.m_palette;
                // Palette values are read even when the scale is hidden, so PrerenderPalette still
                // measures the labels.
                hasPaletteLabels = global::taweo.rbllz(paletteValueRange);
            }

            if(seriesTitle != null)
            {
                if(surfaceScale != null)
                {
                    // A title placed beside the scale is drawn rotated, so its height counts
                    // toward width and its width toward height. For example, a 80×14 title gives
                    // at least 14 wide and 80 high.
                    if(legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                    {
                        if(maxTextWidth < title.Width)
                        {
                            maxTextWidth = (int)title.Width;
                        }
                        if(maxTextHeight < title.Height)
                        {
                            maxTextHeight = (int)title.Height;
                        }
                    }
                    else
                    {
                        if(maxTextWidth < title.Height)
                        {
                            maxTextWidth = (int)title.Height;
                        }
                        if(maxTextHeight < title.Width)
                        {
                            maxTextHeight = (int)title.Width;
                        }
                    }
                }
                else
                {
                    if(maxTextWidth < title.Width)
                    {
                        maxTextWidth = (int)title.Width;
                    }
                    if(maxTextHeight < title.Height)
                    {
                        maxTextHeight = (int)title.Height;
                    }
                }
            }

            // Runs before layout so that the label widths and height below are already up to date;
            // these ref values only ever grow.
            PrerenderPalette(
                paletteValueRange,
                objInLegend,
                measureTextMethod,
                legendBox3D.m_fontValueText,
                ref unitsLabelWidth,
                ref lastLabelWidth,
                ref maxLabelWidth,
                ref labelHeight
                );
            if(horizontal == true)
            {
                if(surfaceScale != null)
                {
                    //Palette color steps are drawn.
                    global::taweo.rbllx(legendBox3D, surfaceScale, shouldShowIcons, rightMarginPx, measureTextMethod, ref maxTop, objInLegend, paletteValueRange, paletteValueUnits, ref title);
                }
                else
                {
                    //Checkbox selection is possible for series.
                    if(legendBox3D.m_bShowCheckboxes)
                    {
                        // Each checkbox and each icon adds its scaled size plus a 4-pixel gap. For
                        // example, 4 + (15 + 4) + (16 + 4) + 60 of text gives 103.
                        actualWidth += legendBox3D.m_iCheckBoxSize + 4;
                    }
                    if(legendBox3D.m_bShowIcons)
                    {
                        actualWidth += legendBox3D.m_iIconWidth + 4;
                    }
                    actualWidth += maxTextWidth;
                    if(maxTop < actualWidth)
                    {
                        // maxTop keeps the widest item over all calls, because it is passed by ref
                        // and only grows.
                        maxTop = actualWidth;
                    }
                    actualHeight = (int)title.Height;
                }
            }
            else
            {
                if(surfaceScale != null)
                {
                    //Palette color steps are drawn.
                    global::taweo.rbllx(legendBox3D, surfaceScale, shouldShowIcons, rightMarginPx, measureTextMethod, ref maxTop, objInLegend, paletteValueRange, paletteValueUnits, ref title);
                }
                else
                {
                    //Checkbox selection is possible for series.
                    if(legendBox3D.m_bShowCheckboxes)
                    {
                        actualWidth += legendBox3D.m_iCheckBoxSize + 4;
                    }
                    // In the vertical layout, icon space is added only when shouldShowIcons is
                    // false, the reverse of the horizontal branch.
                    if(legendBox3D.m_bShowIcons && !shouldShowIcons)
                    {
                        actualWidth += legendBox3D.m_iIconWidth + 4;
                    }
                    actualWidth += maxTextWidth;
                    if(maxTop < actualWidth)
                    {
                        maxTop = actualWidth;
                    }
                    actualHeight = (int)title.Height;
                    // A vertical row is never shorter than the checkbox, even when checkboxes are
                    // hidden.
                    if(actualHeight < legendBox3D.m_iCheckBoxSize)
                    {
                        actualHeight = legendBox3D.m_iCheckBoxSize;
                    }
                }
            }
            // Item height becomes the larger of the text-based height and the stacked surface
            // scale height. With the title on top, that is 4 + title height + 4 + scale size + 4 +
            // label height. For example, 4 + 14 + 4 + 20 + 4 + 12 gives 58.
            if(surfaceScale != null)
            {
                //Extra for surface legend box calcs.
                int actualSize = 4;
                if(legendBox3D.m_legendBoxSurfaceScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    //Top.
                    actualSize += maxTextHeight + 4;
                    if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        if(horizontal)
                        {
                            actualSize += surfaceScale.m_iScaleSizeDim2 + 4;
                        }
                        else
                        {
                            actualSize += surfaceScale.m_iScaleSizeDim1 + 4;
                        }
                        if(hasPaletteLabels)
                        {
                            actualSize += labelHeight;
                        }
                    }
                }
                else
                {
                    //Left or right.
                    int maxWidth = 0;
                    if(legendBox3D.m_legendBoxSurfaceScale.m_bVisible)
                    {
                        if(horizontal)
                        {
                            maxWidth = surfaceScale.m_iScaleSizeDim2;
                        }
                        else
                        {
                            maxWidth = surfaceScale.m_iScaleSizeDim1;
                        }
                        if(hasPaletteLabels)
                        {
                            actualSize += labelHeight + 4;
                        }
                    }
                    if(maxWidth < title.Width)
                    {
                        actualSize += (int)title.Width + 4;
                    }
                    else
                    {
                        actualSize += maxWidth + 4;
                    }
                }

                if(actualHeight < actualSize)
                {
                    actualHeight = actualSize;
                }
            }
        }

        /// <summary>
        /// Measures the units label, the last step label and every step label of the palette,
        /// raising only the ref maxima. Nothing is measured when the palette is null or has no
        /// legend steps.
        /// </summary>
        private static void PrerenderPalette(
            ValueRangePalette palette,
            object objInLegend,
            MeasureTextHandler measureTextMethod,
            global::ElvaRo.RenderingDefinitions.SharedFont font,
            ref int unitsLabelWidth,
            ref int lastLabelWidth,
            ref int maxLabelWidth,
            ref int maxLabelHeight)
        {
            if(palette != null && palette.rblhg.Count > 0)
            {
                string paletteValueUnits = global::taweo.rblma(objInLegend, palette, -1);
                RectangleRD rectangle = RectangleRD.Empty;
                if(!string.IsNullOrEmpty(paletteValueUnits))
                {
                    rectangle = measureTextMethod(paletteValueUnits, font);
                    if(unitsLabelWidth < rectangle.Width)
                    {
                        unitsLabelWidth = (int)rectangle.Width;
                    }
                    if(maxLabelHeight < rectangle.Height)
                    {
                        maxLabelHeight = (int)rectangle.Height;
                    }
                }
                // The last step is measured on its own into lastLabelWidth, which is tracked
                // separately from the general maximum.
                int lastIndex = palette.rblhg.Count;
                if(0 < lastIndex)
                {
                    paletteValueUnits = global::taweo.rblma(objInLegend, palette, lastIndex - 1);
                    rectangle = measureTextMethod(paletteValueUnits, font);
                    if(lastLabelWidth < rectangle.Width)
                    {
                        lastLabelWidth = (int)rectangle.Width;
                    }
                    if(maxLabelHeight < rectangle.Height)
                    {
                        maxLabelHeight = (int)rectangle.Height;
                    }

                    for(int i1 = 0; i1 < lastIndex; i1++)
                    {
                        paletteValueUnits = global::taweo.rblma(objInLegend, palette, i1);
                        rectangle = measureTextMethod(paletteValueUnits, font);
                        if(maxLabelWidth < rectangle.Width)
                        {
                            maxLabelWidth = (int)rectangle.Width;
                        }
                        if(maxLabelHeight < rectangle.Height)
                        {
                            maxLabelHeight = (int)rectangle.Height;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the fill for one palette strip. Index 0, a palette of type 0, or a single step
        /// gives a solid color. Any later index gives a linear gradient from the previous step's
        /// color to this step's. A paletted style with a null or empty step list gives a
        /// transparent fill.
        /// </summary>
        private static Fill GetSurfaceFill(
            SurfaceFillStyle fillStyle,
            ValueRangePalette palette,
            List<PaletteStep> userDefinedLegendSteps,
            ColorRD color,
            int paletteValueUnitsIndex,
            bool bX,
            bool reversed)
        {
            Fill fill = new Fill(null);
            if(fillStyle == SurfaceFillStyle.PalettedByY || fillStyle == SurfaceFillStyle.PalettedByValue)
            {
                // The null check on the list must come before the index-based branches, which read
                // steps at paletteValueUnitsIndex and one before it; the index has to be within
                // the list.
                if(userDefinedLegendSteps == null || userDefinedLegendSteps.Count < 1)
                {
                    fill.m_color = RenderingDefinitions.ColorRD.Transparent;
                    fill.m_gradientColor = fill.m_color;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                }
                else if(palette.m_type == 0 || userDefinedLegendSteps.Count < 2 || paletteValueUnitsIndex == 0)
                {
                    //Solid.
                    fill.m_color = userDefinedLegendSteps[paletteValueUnitsIndex].m_color;
                    fill.m_gradientColor = userDefinedLegendSteps[paletteValueUnitsIndex].m_color;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                }
                else
                {
                    fill.m_color = userDefinedLegendSteps[paletteValueUnitsIndex - 1].m_color;
                    fill.m_gradientColor = userDefinedLegendSteps[paletteValueUnitsIndex].m_color;
                    // For a horizontal strip the gradient runs at 0 degrees. For a vertical strip
                    // it runs at 90 degrees, or at 270 when the axis is reversed, so the colors
                    // follow the axis direction.
                    if(bX)
                    {
                        //H
                        fill.m_dGradientDirection = 0;
                    }
                    else
                    {
                        //V
                        fill.m_dGradientDirection = reversed ? 270 : 90;
                        //Vertical.
                    }
                    fill.m_enumGradientFillType = GradientFill.Linear;
                }
                fill.m_enumStyle = RectFillStyle.ColorOnly;
            }
            else if(fillStyle == SurfaceFillStyle.Toned)
            {
                fill.m_color = color;
                fill.m_gradientColor = color;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
            }
            else if(fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // Surface-point coloring has no palette to sample, so a fixed red-to-violet
                // gradient stands in. Its direction is swapped compared with the paletted case: 90
                // degrees for horizontal and 0 for vertical.
                fill.m_color = RenderingDefinitions.ColorRD.Red;
                fill.m_gradientColor = RenderingDefinitions.ColorRD.Violet;
                if(bX == true)
                {
                    //H
                    fill.m_dGradientDirection = 90;
                }
                else
                {
                    //V
                    fill.m_dGradientDirection = 0;
                }
                fill.m_enumGradientFillType = GradientFill.Linear;
            }
            else if(fillStyle == SurfaceFillStyle.None)
            {
                // Other styles keep the fill's default values.
                fill.m_enumStyle = RectFillStyle.None;
            }
            return fill;
        }
    }
}
