/*
 * Lays out and draws the contents of chart legend boxes. It works out the usable area of a legend
 * box inside its scroll bars, draws single entries (icon, text, checkbox) and walks the XY view's
 * legend boxes. It also draws a palette colour scale made of stacked step bands, separator strips,
 * boundary labels and a frame. Each drawing step has two paths chosen by the export flag: one
 * draws through lmtlq, saving and restoring its clip with dyckz/dycla, and the other draws through
 * m_rd with GetClipRect/SetClipRect. Text is not drawn on the spot but queued as BatchTextDrawItem
 * entries in lists the caller owns.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl
    {
        /// <summary>
        /// Returns the legend box's nvjhs rectangle reduced to its usable area. When the box is
        /// neither auto-sized nor being exported, the thickness of each scroll bar the visibility
        /// setting allows is subtracted, counting the bar's border on both sides. The result is
        /// then clipped so its origin is never negative, and its width and height never drop below
        /// zero.
        /// </summary>
        internal static RectangleRD ibiqr(LegendBoxBase legendBox, bool export = false)
        {
            RectangleRD rect = legendBox.nvjhs;

            // Auto-sized boxes and exports keep the full rectangle, so no scroll bar space is
            // taken away in those cases.
            if (!legendBox.m_bAutoSize && !export)
            {
                if ((legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
                        legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal))
                {
                    // A horizontal bar costs height: for a bar 12 high with a border width of 1,
                    // 12 + 2 * 1 = 14 is removed.
                    rect.Height -= (float)(legendBox.m_horizontalScrollBar.m_size.Height + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                }

                if ((legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Both ||
                        legendBox.m_scrollBarVisibility == LegendBoxBase.LegendBoxScrollBarVisibility.Vertical))
                {
                    rect.Width -= (float)(legendBox.m_verticalScrollBar.m_size.Width + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                }
            }

            // A negative origin is cut off rather than shifted: X = -5 with Width = 20 becomes X =
            // 0, Width = 15. With Width = 3 it becomes 0, not -2.
            if (rect.X < 0)
            {
                rect.Width -= -rect.X;
                if (rect.Width < 0)
                {
                    rect.Width = 0;
                }
                rect.X = 0;
            }

            if (rect.Y < 0)
            {
                rect.Height -= -rect.Y;
                if (rect.Height < 0)
                {
                    rect.Height = 0;
                }
                rect.Y = 0;
            }
            return rect;
        }

        /// <summary>
        /// Draws one legend entry and stores its hit areas on the item. Both item rectangles are
        /// first reset with whdeu/whdev. If icons are on, the icon is drawn clipped to the ibiqr
        /// area and its rectangle is stored through whdew. The text is centred vertically on textY,
        /// possibly cut short to fit, and queued in texts, while its clipped rectangle is stored
        /// through whdeu. The checkbox is drawn last.
        /// </summary>
        private void LayoutLegendEntry(LegendBoxBase legendBox, ILegendBoxItem item, string text, ColorRD color, int itemIndex, int checkBoxX, int checkBoxY, int iconX, int iconY, int textX, int textY, ref List<BatchTextDrawItem> texts, bool export = false)
        {
            SharedFont font = legendBox.nvjip;
            int iconWidth = legendBox.natms;
            int iconHeight = legendBox.natmt - 1;

            item.whdeu(RectangleRD.Empty);
            item.whdev(RectangleRD.Empty);
            if (legendBox.m_bShowIcons)
            {
                // The flag is set when the mouse is over any part of either scroll bar. It is
                // passed on to whdex together with m_bDraggedByUser.
                bool scrollBarsShown = false;
                if (legendBox.m_horizontalScrollBar != null &&
                    legendBox.m_horizontalScrollBar.m_eMouseOverItem != ScrollBarBase.MouseOverItem.eMouseOverNone)
                {
                    scrollBarsShown = true;
                }

                if (legendBox.m_verticalScrollBar != null &&
                    legendBox.m_verticalScrollBar.m_eMouseOverItem != ScrollBarBase.MouseOverItem.eMouseOverNone)
                {
                    scrollBarsShown = true;
                }

                RectangleRD clip = ibiqr(legendBox, export);
                // The icon is drawn only when the usable area has a positive size, but its
                // rectangle is still stored through whdew below in every case.
                if (clip.Width > 0 && clip.Height > 0)
                {
                    if (export)
                    {
                        // The earlier clip is saved and put back so the icon clip does not limit
                        // later drawing.
                        RectangleRD previousClip = lmtlq.dyckz();
                        lmtlq.dycla(clip);
                        item.whdey(iconX, iconY, iconWidth, iconHeight, lmtlq, legendBox);
                        lmtlq.dycla(previousClip);
                    }
                    else
                    {
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(clip);
                        item.whdex(iconX, iconY, iconWidth, iconHeight, legendBox.m_bDraggedByUser || scrollBarsShown, m_rd, legendBox);
                        m_rd.SetClipRect(previousClip);
                    }
                }

                item.whdew(new RectangleRD(iconX, iconY, iconWidth, iconHeight));
            }

            RectangleRD textBounds = RectangleRD.Empty;
            // Highlighted entries use the nvjhm colour instead of the colour the caller passed.
            if (item.IsHighlighted)
            {
                color = legendBox.nvjhm;
            }

            RectangleRD textSize = lmtgu(text, font);
            // The text rectangle is centred on textY: with textY = 50 and a measured height of 14,
            // its top is at 43.
            RectangleRD textRect = new RectangleRD(textX, textY - textSize.Height / 2.0F, textSize.Width, textSize.Height);

            // ibiqq can narrow textRect. If it comes back narrower than the measured text, the
            // text is shortened to fit. If ibiqq returns false, nothing is queued and the item's
            // text rectangle stays empty.
            if (ibiqq(legendBox, ref textRect, export))
            {
                if (textRect.Width < textSize.Width)
                {
                    TruncateTextToFit(ref text, font, lmtgt, ref textRect, textX);
                }

                texts.Add(new BatchTextDrawItem(
                    legendBox, null, text, new RenderingDefinitions.PointFloat(textX, textY), font, color, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0D, ref textBounds));

                item.whdeu(textRect);
            }
            else
            {
                item.whdeu(RectangleRD.Empty);
            }

            // The checkbox is drawn whether or not the text was visible.
            DrawLegendCheckbox(legendBox, checkBoxX, checkBoxY, item, export);
        }

        /// <summary>
        /// Draws every XY legend box. It returns early when the list is null or empty, when
        /// exporting without lmtlq, or when no box is visible. Otherwise it turns off
        /// anti-aliasing, fits the boxes to the top through FitLegendBoxToTop, and then positions
        /// every box in the list (visible or not) with the scaled padding before drawing its
        /// entries.
        /// </summary>
        internal void ibiqt(bool export = false)
        {
            if (this.m_viewXY.m_listLegendBoxes == null || this.m_viewXY.m_listLegendBoxes.Count < 1)
            {
                return;
            }

            if (export && lmtlq == null)
            {
                return;
            }

            bool anyVisible = false;
            if (this.m_viewXY.m_listLegendBoxes != null)
            {
                foreach (LegendBoxXY box in this.m_viewXY.m_listLegendBoxes)
                {
                    if (box.m_bVisible)
                    {
                        anyVisible = true;
                        break;
                    }
                }
            }

            if (!anyVisible)
            {
                return;
            }
            m_rd.EnableAntiAlias(false);

            this.m_viewXY.FitLegendBoxToTop(lmtct);
            int drawIndex = GetScaledPadding();
            for (int index = 0; index < this.m_viewXY.m_listLegendBoxes.Count; index++)
            {
                this.m_viewXY.m_listLegendBoxes[index].SetPositionRelativeToGraph(drawIndex);
                DrawLegendBoxEntries(this.m_viewXY.m_listLegendBoxes[index], this.m_viewXY, index, export);
            }

            // After the last box the clip is set to an empty or default rectangle, not to an
            // earlier saved value.
            if (export)
            {
                lmtlq.dycla(default(RectangleRD));
            }
            else
            {
                m_rd.SetClipRect(RectangleRD.Empty);
            }
        }

        /// <summary>
        /// Draws a vertical colour bar for the item's palette, one band per sorted legend step.
        /// When the 3D series' Y axis is not reversed, bands stack upward from the bottom; when it
        /// is reversed, they stack downward from the top. Strips ContourLineWidth wide sit between
        /// bands, labels are placed at band boundaries, and an optional frame goes around the bar.
        /// labels and textItems are shared output lists: each added gtayc's vfljj is passed by ref
        /// to its BatchTextDrawItem, and later labels are skipped when they overlap earlier ones.
        /// </summary>
        private void DrawPaletteScale(int left, int top, int labelOffset, ILegendBoxItem item, LegendBoxBase legendBox, List<gtayc> labels, List<BatchTextDrawItem> textItems, bool export = false)
        {
            SeriesBase3D series3D = item as SeriesBase3D;
            bool reversed = series3D != null ? series3D.m_YAxis.m_bReversed : false;
            ColorRD toneColor = item.ToneColor;
            SurfaceFillStyle fillStyle = item.SurfaceFillStyle;
            ValueRangePalette palette = item.Palette;
            LegendBoxSurfaces surfaces = legendBox.GetLegendBoxIntensityScales();
            PointInt offset = legendBox.natnk.ItemOffset;
            ColorRD textColor = legendBox.nvjhq;
            SharedFont labelFont = ChartExtensions.CloneFont(legendBox.nvjiq);
            SizeDoubleXY gridSize = surfaces.m_sizeGrid;
            // DPI scaling applies only when the chart is in master/slave mode; otherwise the
            // factor is 1.
            float dpiFactor = legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1.0f;
            // The contour width is rounded to a whole pixel: 1.4 gives 1 and 1.5 gives 2.
            float contourWidth = (int)(item.ContourLineWidth + 0.5);
            float borderWidth = Math.Max(0, surfaces.GetScaleBorderWidth(dpiFactor));
            float barWidth = surfaces.Dim2Size_to_pixelSize(dpiFactor);
            float barHeight = surfaces.Dim1Size_to_pixelSize(dpiFactor);
            float offsetX = offset.X;
            float y = offset.Y;
            float baseY = offset.Y;
            // Without reversal, y starts at the bar's bottom edge and moves upward by each band;
            // with reversal it starts at the top and moves down.
            if (!reversed)
            {
                y += barHeight;
            }

            float barX = left + offsetX;

            // The cached sorted step lists are rebuilt with UpdateStepsActual when either one is
            // missing or its count differs from m_listSteps.
            int stepCount = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            if (palette.m_listSortedScaledPaletteSteps == null || palette.m_listSortedScaledPaletteSteps.Count != stepCount ||
                palette.m_listSortedPaletteStepsForLegendBox == null || palette.m_listSortedPaletteStepsForLegendBox.Count != stepCount)
            {
                palette.UpdateStepsActual();
            }

            List<PaletteStep> steps = palette.m_listSortedPaletteStepsForLegendBox;

            int count = steps.Count;
            if (count < 1)
            {
                return;
            }

            // Separator strips come out of the bar height first: a height of 200 with 5 steps and
            // contour width 2 leaves 200 - 4 * 2 = 192 for the bands. If nothing is left, the
            // scale is not drawn.
            double fillHeight = barHeight;
            if (0 < count)
            {
                fillHeight -= (count - 1) * contourWidth;
            }

            string label = "";
            RectangleRD labelRect = RectangleRD.Empty;

            if (fillHeight <= 0)
            {
                return;
            }

            double fraction = 0.0;
            double range = 1;
            double delta = 1;
            bool canLog = palette.sbqro();

            // This sets the height of the first band. Logarithmic mode uses base-2 log distances
            // from m_dMinValue, but only when sbqro returns true; otherwise it falls back to the
            // linear default. Equidistant mode gives every band fillHeight / count. Linear mode
            // scales the first step's share of the value range: with min 0, maxima 10 to 50 and
            // fillHeight 192, the result is 192 * 10 / 50 = 38.4.
            switch (palette.m_LegendLabelShowMode)
            {
                case LegendLabelShowMode.ValueDependedLogarithmical:
                    if (canLog)
                    {
                        range = Math.Log(steps[count - 1].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2);
                        delta = Math.Abs(Math.Log(steps[0].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2));
                        fraction = fillHeight * delta / range;
                        break;
                    }

                    goto default;
                case LegendLabelShowMode.EquidistantAllocation:
                    fraction = fillHeight / count;
                    break;

                default:
                    range = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
                    delta = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
                    fraction = fillHeight * delta / range;
                    break;
            }

            // Only whole pixels are drawn, and the leftover part is carried in fraction. Later
            // bands add their own leftovers, and one extra pixel is added whenever the sum reaches
            // 1, so rounding does not pile up over the bar.
            float rowHeight = (int)fraction;
            fraction -= rowHeight;
            if (!reversed)
            {
                y -= rowHeight;
            }

            // bottom and topY are the first guesses for the frame's vertical extent and are
            // adjusted after all bands are drawn.
            float bottom = top + y + rowHeight;
            float topY = top + baseY;
            RectangleRD rect = new RectangleRD(barX, top + y, barWidth, rowHeight);
            Fill fill = CreateFillFromSurfaceFillStyle(fillStyle, palette, steps, toneColor, 0, false, reversed);
            RectangleRD clipRect = rect;
            float gridWidth = (float)gridSize.Width;
            float gridHeight = (float)gridSize.Height;
            // When exporting, the fill is drawn with the clip rounded down to whole coordinates.
            // Only the screen path stores the band rectangle on the item through whdew.
            if (export)
            {
                if (ibiqq(legendBox, ref clipRect, true))
                {
                    RectangleRD roundedClip = new RectangleRD((int)clipRect.X, (int)clipRect.Y, (int)clipRect.Width, (int)clipRect.Height);
                    DrawPaletteFillHorizontal(fillStyle, rect, fill, roundedClip, true);
                    RectangleRD previousClip = lmtlq.dyckz();
                    lmtlq.dycla(clipRect);
                    // The wireframe is anchored at the band's bottom edge and is one pixel shorter
                    // than the band.
                    DrawToneWireframeVertical(item, barX, top + y + rowHeight, gridWidth, gridHeight, barWidth, rowHeight - 1, 0, reversed, export);
                    lmtlq.dycla(previousClip);
                }
            }
            else
            {
                item.whdew(rect);
                if (ibiqq(legendBox, ref clipRect, export))
                {
                    this.DrawPaletteFillHorizontal(fillStyle, rect, fill, clipRect, false);
                    RectangleRD previousClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(clipRect);
                    DrawToneWireframeVertical(item, barX, top + y + rowHeight, gridWidth, gridHeight, barWidth, rowHeight - 1, 0, reversed, false);
                    m_rd.SetClipRect(previousClip);
                }
            }

            // The first separator goes above the first band, or below it when reversed. It reuses
            // the band's fill object, switched to a solid colour from GetSeriesTitleColor. When
            // reversed, y is moved past the separator so the next band starts after it.
            if (0 < contourWidth)
            {
                if (!reversed)
                {
                    y -= contourWidth;
                }
                else
                {
                    y += rowHeight;
                }

                rect = new RectangleRD((int)barX, (int)(top + y), barWidth, contourWidth);
                fill.m_color = GetSeriesTitleColor(item, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;

                RectangleRD separatorClip = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                if (ibiqq(legendBox, ref separatorClip, export))
                {
                    ibivn(rect, fill, !export, separatorClip);
                }

                if (reversed)
                {
                    y += contourWidth;
                }
            }
            else
            {
                if (reversed)
                {
                    y += rowHeight;
                }
            }

            // Index -1 asks the layout calculator for the label at the start of the bar. That
            // label is queued only when m_bShowMinValueLegendLabel is set; it sits at the bar
            // bottom, or just inside the top border when reversed.
            label = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, palette, -1);

            // Labels start to the right of the bar, past its border, plus the caller's
            // labelOffset.
            float labelX = barX + barWidth + borderWidth + labelOffset;
            float labelY = 0;
            if (!string.IsNullOrEmpty(label))
            {
                labelRect = lmtgu(label, labelFont);

                labelY = reversed ? top + baseY + borderWidth : top + baseY + barHeight;
                labelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    labels.Add(new gtayc(label, labelRect, false));
                    textItems.Add(new BatchTextDrawItem(
                        surfaces, null, label, new RenderingDefinitions.PointFloat(labelX, labelY), labelFont, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref labels[labels.Count - 1].vfljj));
                }
            }

            // The remaining bands use the distance between neighbouring step maxima over the same
            // range as the first band, so all band heights add up to fillHeight before rounding.
            for (int index = 1; index < count; index++)
            {
                double step;
                switch (palette.m_LegendLabelShowMode)
                {
                    case LegendLabelShowMode.ValueDependedLogarithmical:
                        if (canLog)
                        {
                            delta = Math.Log(steps[index].m_dMaxValue, 2) - Math.Log(steps[index - 1].m_dMaxValue, 2);
                            step = delta * fillHeight / range;
                            break;
                        }

                        goto default;
                    case LegendLabelShowMode.EquidistantAllocation:
                        step = fillHeight / count;
                        break;

                    default:
                        delta = steps[index].m_dMaxValue - steps[index - 1].m_dMaxValue;
                        step = delta * fillHeight / range;
                        break;
                }

                // This is the carry from the first band at work: leftovers of 0.4, then 0.4, then
                // 0.4 give heights of 38, 38 and 39, with 0.2 carried forward.
                rowHeight = (int)step;
                step -= rowHeight;
                fraction += step;
                if (1.0 <= fraction)
                {
                    rowHeight++;
                    fraction--;
                }

                if (!reversed)
                {
                    y -= rowHeight + 0;
                }
                labelY = top + y;
                rect = new RectangleRD(barX, labelY, barWidth, rowHeight);
                // The previous band's fill is disposed before the fill for this step is created.
                if (fill != null)
                {
                    fill.Dispose();
                }

                fill = CreateFillFromSurfaceFillStyle(fillStyle, palette, steps, toneColor, index, false, reversed);
                clipRect = rect;
                if (export)
                {
                    if (ibiqq(legendBox, ref clipRect, export))
                    {
                        this.DrawPaletteFillHorizontal(fillStyle, rect, fill, clipRect, export);
                        RectangleRD previousClip = lmtlq.dyckz();
                        lmtlq.dycla(clipRect);
                        DrawToneWireframeVertical(item, barX, labelY + rowHeight, gridWidth, gridHeight, barWidth, rowHeight - 1, index, reversed, export);
                        lmtlq.dycla(previousClip);
                    }
                }
                else
                {
                    if (ibiqq(legendBox, ref clipRect, export))
                    {
                        this.DrawPaletteFillHorizontal(fillStyle, rect, fill, clipRect, false);
                        RectangleRD previousClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                        DrawToneWireframeVertical(item, barX, labelY + rowHeight, gridWidth, gridHeight, barWidth, rowHeight - 1, index, reversed, false);
                        m_rd.SetClipRect(previousClip);
                    }
                }

                // y is moved past the slot for the separator that follows this band. When
                // reversed, the band height is added here and the contour width is added at the
                // end of the iteration.
                if (!reversed)
                {
                    y -= contourWidth;
                }
                else
                {
                    y += rowHeight;
                }

                labelY = top + y;

                if (0 < contourWidth)
                {
                    // Inside the loop a separator is drawn only between two bands. The strip at
                    // the far end of the bar is handled after the loop.
                    if (index < count - 1)
                    {
                        rect = new RectangleRD((int)barX, (int)labelY, barWidth, contourWidth);
                        fill.m_color = GetSeriesTitleColor(item, index);
                        fill.m_enumStyle = RectFillStyle.ColorOnly;
                        fill.m_enumGradientFillType = GradientFill.Solid;

                        RectangleRD separatorClip = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                        if (ibiqq(legendBox, ref separatorClip, export))
                        {
                            ibivn(rect, fill, !export, separatorClip);
                        }
                    }
                }

                labelY = top + y;

                // The label for step index - 1 is placed at the boundary between bands index - 1
                // and index, offset by half a separator width.
                label = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, palette, index - 1);

                labelRect = lmtgu(label, labelFont);

                if (!reversed)
                {
                    labelY += contourWidth + rowHeight + contourWidth / 2;
                }
                else
                {
                    labelY += -rowHeight + contourWidth / 2;
                }

                labelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                // A boundary label is queued only when it overlaps no label queued so far and its
                // step's m_bShowLegendLabel is set.
                if (index < count - 1 && !IntersectsAnyTextItem(labels, labelRect))
                {
                    if (steps[index - 1].m_bShowLegendLabel)
                    {
                        labels.Add(new gtayc(label, labelRect, false));
                        textItems.Add(new BatchTextDrawItem(
                            surfaces, null, label, new RenderingDefinitions.PointFloat(labelX, labelY), labelFont, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref labels[labels.Count - 1].vfljj));
                    }
                }
                else if (index == count - 1)
                {
                    // For the last boundary, the label is also tested against where the end label
                    // would sit, so the end-of-bar label takes priority when the two would
                    // collide.
                    string lastLabel = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, palette, count - 1);
                    RectangleRD lastLabelRect = lmtgu(lastLabel, labelFont);
                    float lastLabelY = (top + baseY + labelOffset);
                    if (reversed)
                    {
                        lastLabelY += lastLabelRect.Height / 2F;
                    }
                    else
                    {
                        lastLabelY -= lastLabelRect.Height / 2F;
                    }


                    lastLabelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)lastLabelY);
                    if (steps[index - 1].m_bShowLegendLabel && !IntersectsAnyTextItem(labels, labelRect))
                    {
                        List<gtayc> candidates = new List<gtayc>();
                        candidates.Add(new gtayc(label, labelRect, false));

                        if (!IntersectsAnyTextItem(candidates, lastLabelRect))
                        {
                            labels.Add(new gtayc(label, labelRect, false));
                            textItems.Add(new BatchTextDrawItem(
                                surfaces, null, label, new RenderingDefinitions.PointFloat(labelX, labelY), labelFont, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref labels[labels.Count - 1].vfljj));
                        }
                    }
                }

                if (reversed)
                {
                    y += contourWidth;
                }
            }

            // In screen mode the closing strip at the far end of the bar is drawn in the last
            // step's title colour, and the fill is disposed here.
            if (!export)
            {
                if (0 < contourWidth && 0 < count)
                {
                    if (!reversed)
                    {
                        rect = new RectangleRD((int)barX, top + baseY, barWidth, contourWidth);
                    }
                    else
                    {
                        rect = new RectangleRD((int)barX, top + baseY + barHeight, barWidth, contourWidth);
                    }

                    fill.m_color = GetSeriesTitleColor(item, count - 1);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;

                    RectangleRD separatorClip = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);

                    if (ibiqq(legendBox, ref separatorClip, export))
                    {
                        ibivn(rect, fill, true, separatorClip);
                    }
                }

                if (fill != null)
                {
                    fill.Dispose();
                    fill = null;
                }
            }

            // The frame's far edge comes from the last rectangle drawn. Without reversal that sets
            // topY and the end label's position; with reversal it sets bottom, and topY moves in
            // by the border width.
            if (!reversed)
            {
                topY = rect.Y;
                labelY = topY;
            }
            else
            {
                topY += +borderWidth;
                bottom = rect.Y + rect.Height;
                labelY = bottom;
            }

            // The label for the last step is queued with an empty rectangle and is not tested for
            // overlap with earlier labels.
            if (steps[count - 1].m_bShowLegendLabel)
            {
                label = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, palette, count - 1);

                labelRect = lmtgu(label, labelFont);

                labels.Add(new gtayc(label, RectangleRD.Empty, false));
                textItems.Add(new BatchTextDrawItem(
                    surfaces, null, label, new RenderingDefinitions.PointFloat(labelX, labelY), labelFont, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0, ref labels[labels.Count - 1].vfljj));
            }

            // A border narrower than one pixel means no frame is drawn.
            if (borderWidth < 1)
            {
                return;
            }

            // The frame grows the bar by the border width on each side, and its rectangle is one
            // pixel larger to include the edge: with barX 100, width 20 and border 2, left is 98,
            // right is 122 and width is 25.
            float frameTop = topY - borderWidth;
            float frameLeft = barX - borderWidth;
            float frameRight = barX + barWidth + borderWidth;
            float frameBottom = bottom + borderWidth;

            rect = new RectangleRD(frameLeft, frameTop, frameRight - frameLeft + 1, frameBottom - frameTop + 1);
            // The export path draws the frame as a mitered solid polyline of width borderWidth
            // through lmtlq.dyckn and dyckj. The top and bottom runs reach half a border past the
            // corners.
            if (export)
            {
                if (ibiqq(legendBox, ref rect, export))
                {
                    LineStyle frameLine = new LineStyle(null);
                    frameLine.natja = surfaces.m_scaleBorderColor;
                    frameLine.m_dWidth = borderWidth;
                    frameLine.m_enumPattern = LinePattern.Solid;
                    frameLine.m_enumAntiAliasing = LineAntialias.None;
                    frameLine.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

                    RectangleRD previousClip = lmtlq.dyckz();
                    lmtlq.dycla(rect);
                    lmtlq.dyckj(lmtlq.dyckn(new RenderingDefinitions.PointFloat[] {
                        new ElvaRo.RenderingDefinitions.PointFloat(frameLeft - borderWidth / 2, frameTop),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameRight + borderWidth / 2, frameTop),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameRight, frameTop),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameRight, frameBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameLeft - borderWidth / 2, frameBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameRight + borderWidth / 2, frameBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameLeft, frameBottom),
                        new ElvaRo.RenderingDefinitions.PointFloat(frameLeft, frameTop)
                    }, true, frameLine, false), true);
                    lmtlq.dycla(previousClip);
                    frameLine.Dispose();
                }

                if (fill != null)
                {
                    fill.Dispose();
                }
            }
            else if (ibiqq(legendBox, ref rect, export))
            {
                RectangleRD previousClip = m_rd.GetClipRect();
                m_rd.SetClipRect(rect);

                global::ElvaRo.RenderingEngine.DrawData frameGeometry = null;
                // The screen path builds the frame as a triangle strip that alternates inner
                // corners (moved in by borderWidth) and outer corners. It repeats the first pair
                // to close a ring of width borderWidth, and the DrawData is disposed right after
                // drawing.
                m_rd.MakeTriangleStripDrawData(
                    ref frameGeometry,
                    new PointFloat[]
                    {
                        new PointFloat(frameLeft + borderWidth, frameTop + borderWidth),
                        new PointFloat(frameLeft, frameTop),
                        new PointFloat(frameRight - borderWidth, frameTop + borderWidth),
                        new PointFloat(frameRight, frameTop),
                        new PointFloat(frameRight - borderWidth, frameBottom - borderWidth),
                        new PointFloat(frameRight, frameBottom),
                        new PointFloat(frameLeft + borderWidth, frameBottom - borderWidth),
                        new PointFloat(frameLeft, frameBottom),
                        new PointFloat(frameLeft + borderWidth, frameTop + borderWidth),
                        new PointFloat(frameLeft, frameTop)
                    }.ToRenderPoints(),
                    surfaces.m_scaleBorderColor.ToArgb());

                m_rd.DrawWithDrawData(frameGeometry);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(frameGeometry);

                m_rd.SetClipRect(previousClip);
            }
        }
        /// <summary>
        /// With FromSurfacePoints, rect is split left to right into ColorSpectrumArray.Length - 1
        /// equal segments, each a gradient between neighbouring spectrum colours: 5 colours across
        /// 80 pixels give four 20-pixel segments. Other styles draw rect once with the fill
        /// unchanged. The fill's m_color and m_colorGradient are overwritten.
        /// </summary>
        private void DrawPaletteFillHorizontal(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clip, bool export = false)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float segmentWidth = rect.Width / (ColorSpectrumArray.Length - 1);
                float x = rect.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD segment = new RectangleRD(x, rect.Y, segmentWidth, rect.Height);
                    fill.m_color = ColorSpectrumArray[i];
                    fill.m_colorGradient = ColorSpectrumArray[i + 1];
                    ibivn(segment, fill, true, clip, false, export);
                    x += segmentWidth;
                }
                return;
            }

            ibivn(rect, fill, true, clip, false, export);
        }

        /// <summary>
        /// Draws the vertical counterpart of DrawPaletteFillHorizontal. The colour pairs are swapped compared with
        /// DrawPaletteFillHorizontal, so the gradient runs in the opposite direction along the axis.
        /// </summary>
        private void DrawPaletteFillVertical(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clip, bool export = false)
        {
            // Segments run from top to bottom: 4 colours over 90 pixels give three 30-pixel bands.
            // The caller's fill has its colours overwritten.
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float segmentHeight = rect.Height / (ColorSpectrumArray.Length - 1);
                float y = rect.Y;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD segment = new RectangleRD(rect.X, y, rect.Width, segmentHeight);
                    fill.m_color = ColorSpectrumArray[i + 1];
                    fill.m_colorGradient = ColorSpectrumArray[i];
                    ibivn(segment, fill, true, clip, false, export);
                    y += segmentHeight;
                }
                return;
            }
            ibivn(rect, fill, true, clip, false, export);
        }
    }
}
