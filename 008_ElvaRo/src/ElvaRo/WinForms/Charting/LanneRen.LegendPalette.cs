/*
 * Draws the palette entries of a chart legend box and lays out the items around them: a strip of
 * coloured tones with separators, wireframe or dot patterns over the tones, value labels, units
 * text, a title and a visibility checkbox. Each drawing step goes to the main renderer m_rd, or to
 * lmtlq when useOverlayRenderer is set, and the clip rectangle is saved, replaced and restored
 * around each clipped draw. Text is not drawn here. Labels are queued into textLabels, each with a
 * matching gtayc entry in textRects whose vfljj field the BatchTextDrawItem receives by ref, so
 * the two lists must stay index-aligned. DrawPaletteLegendItem runs the steps in order: title
 * lines, then the tone strip or scale, then units text, then the checkbox.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.Timers;
using System.Drawing.Design;
using System.Resources;
using System.Diagnostics.CodeAnalysis;

using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows;

using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Permissions;

using ElvaRo.RenderingEngine;

using ElvaRo.RenderingDefinitions;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingEngines.Gdi;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Lays palette tones left to right from the item offset. Each tone's width is the
        /// available length split by value span, by log2 span or equally, and is kept to whole
        /// pixels by carrying the fraction forward. A separator of the rounded contour width
        /// follows each tone. Value labels are centred under the tone boundaries and dropped when
        /// they overlap. A border is drawn around the strip last.
        /// </summary>
        void DrawPaletteTonesHorizontal(int x, int y, int labelOffsetY, ILegendBoxItem item, ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, List<gtayc> textRects, List<BatchTextDrawItem> textLabels, bool useOverlayRenderer)
        {
            ElvaRo.WinForms.Charting.Views.LegendBoxSurfaces csurf = legendBox.GetLegendBoxIntensityScales();
            ColorRD clrToneColor = item.ToneColor;
            ValueRangePalette vrp = item.Palette;
            SurfaceFillStyle solidFillStyle = item.SurfaceFillStyle;
            PointInt ptiInnerSurfaceOffset = legendBox.natnk.ItemOffset;
            // DPI scaling is applied only when IsChartMasterSlave is true; otherwise sizes are
            // taken at factor 1.
            float dpiScale = (legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1.0f);
            float fltFrameThickness = (float)item.ContourLineWidth;

            // Despite the name, this is the scale border width, clamped at zero; it only controls
            // the outer border drawn at the end, which is skipped below 1 pixel.
            float fltToneWidth = Math.Max(0, csurf.GetScaleBorderWidth(dpiScale));
            // In this horizontal layout the "height" from the first dimension is the total length
            // of the strip along x, and the "depth" is the vertical size of every tone.
            float fltToneHeight = csurf.Dim1Size_to_pixelSize(dpiScale);
            float fltToneDepth = csurf.Dim2Size_to_pixelSize(dpiScale);

            float fltLocX = ptiInnerSurfaceOffset.X;
            float fltLocY = ptiInnerSurfaceOffset.Y;
            ColorRD clrLegendFrame = legendBox.nvjhq;
            SharedFont flLegendTextLabelFont = legendBox.nvjiq;
            SizeDoubleXY szGrid = csurf.m_sizeGrid;

            float fltLocalX = x + fltLocX;
            float fltLocalY = y + fltLocY;
            // Overwrites the earlier value with the contour width rounded to a whole pixel, for
            // example 1.4 gives 1 and 1.5 gives 2, so separators land on integer positions.
            fltFrameThickness = (int)(item.ContourLineWidth + 0.5);
            // A null step list counts as zero steps, so the cached sorted lists are rebuilt
            // whenever either is missing or its count differs from this number.
            int iStepCount = vrp.m_listSteps == null ? 0 : vrp.m_listSteps.Count;
            if ((vrp.m_listSortedScaledPaletteSteps == null) || (vrp.m_listSortedScaledPaletteSteps.Count != iStepCount) || (vrp.m_listSortedPaletteStepsForLegendBox == null) || (vrp.m_listSortedPaletteStepsForLegendBox.Count != iStepCount))
            {
                // Rebuilds both sorted lists; the legend-box list read next is only trusted after
                // this check.
                vrp.UpdateStepsActual();
            }
            List<PaletteStep> listSteps = vrp.m_listSortedPaletteStepsForLegendBox;
            int iSteps = listSteps.Count;
            // With no steps nothing is drawn, and the return comes before any fill is created, so
            // nothing needs disposing.
            if (iSteps < 1)
                return;

            // The 1.0 defaults give a ratio of 1 when m_listSteps is empty, so the first tone
            // would take the whole available length and no frame space would be subtracted.
            double dValueRangeTotal = 1.0;
            double dAvailableLegendLength = fltToneHeight;
            double dPaletteRangeLength = 1.0;
            if (vrp.m_listSteps != null && vrp.m_listSteps.Count > 0)
            {
                // Total range runs from the palette minimum to the largest step maximum. Example:
                // min 0, step maxima 25, 50, 100, strip length 200 and frame thickness 2 give
                // total 100, available 200 - 3*2 = 194 and first span 25.
                dValueRangeTotal = listSteps[iSteps - 1].m_dMaxValue - vrp.m_dMinValue;
                dAvailableLegendLength -= iSteps * fltFrameThickness;
                dPaletteRangeLength = Math.Abs(listSteps[0].m_dMaxValue - vrp.m_dMinValue);
            }
            string strLabel = "";
            RectangleRD rctTextLabel = RectangleRD.Empty;

            // If the separators use up the whole strip, no tone can get a positive width, so the
            // method returns before drawing.
            if (dAvailableLegendLength <= 0.0)
                return;

            // Log2 spans are used in logarithmic mode only when this returns true; otherwise that
            // mode falls back to the linear span ratio.
            bool bPaletteLimitsDefined = vrp.sbqro();

            double dNextToneHeight = 0;
            // Width of the first tone. Linear example with available 194: 194*25/100 = 48.5. Log
            // example with min 1 and maxima 2, 4, 8: total log2 span 3, first span 1, width 194/3
            // ≈ 64.67. Equidistant mode gives 194/3 ≈ 64.67 for three steps.
            switch (vrp.m_LegendLabelShowMode)
            {
                case LegendLabelShowMode.ValueDependedLogarithmical:
                    if (bPaletteLimitsDefined)
                    {
                        dValueRangeTotal = Math.Log(listSteps[iSteps - 1].m_dMaxValue, 2) - Math.Log(vrp.m_dMinValue, 2);
                        dPaletteRangeLength = Math.Abs(Math.Log(listSteps[0].m_dMaxValue, 2) - Math.Log(vrp.m_dMinValue, 2));
                        dNextToneHeight = dAvailableLegendLength * dPaletteRangeLength / dValueRangeTotal;
                    }
                    else
                        dNextToneHeight = dAvailableLegendLength * dPaletteRangeLength / dValueRangeTotal;
                    break;
                case LegendLabelShowMode.EquidistantAllocation:
                    dNextToneHeight = dAvailableLegendLength / iSteps;
                    break;
                default:
                    dNextToneHeight = dAvailableLegendLength * dPaletteRangeLength / dValueRangeTotal;
                    break;
            }

            // Only the whole pixels are drawn now; 48.5 becomes 48 and 0.5 stays in
            // dNextToneHeight to be added to later tones, so rounding does not shorten the strip.
            float fltToneHeight0 = (int)dNextToneHeight;
            dNextToneHeight -= fltToneHeight0;//fractional part of Height
            // Tone rectangle: x and y at the strip origin, width the whole-pixel tone length,
            // height the tone depth.
            RectangleRD rctTone = new RectangleRD(fltLocalX, fltLocalY, fltToneHeight0, fltToneDepth);
            // Fill for step 0; later steps create their own fill after disposing this one.
            Fill fill = CreateFillFromSurfaceFillStyle(solidFillStyle, vrp, listSteps, clrToneColor, 0, true, false);

            float fltGridWidth = (float)szGrid.Width;
            float fltGridHeight = (float)szGrid.Height;

            item.whdew(rctTone);

            RectangleRD rc = rctTone;
            // The tone is drawn only when ibiqq returns true. rc goes in by ref and is then used
            // as the clip rectangle, so the wireframe cannot spill outside it.
            if (ibiqq(legendBox, ref rc, false))
            {
                if (!useOverlayRenderer)
                {
                    DrawPaletteFillVertical(solidFillStyle, rctTone, fill, rc, false);
                }
                else
                {
                    DrawPaletteFillVertical(solidFillStyle, rctTone, fill, rc, true);
                }

                //Draw Wireframe
                RectangleRD rectClipping = RectangleRD.Empty;
                if (!useOverlayRenderer)
                {
                    rectClipping = m_rd.GetClipRect();
                    m_rd.SetClipRect(rc);
                }
                else
                {
                    rectClipping = lmtlq.dyckz();
                    lmtlq.dycla(rc);
                }
                DrawToneWireframeHorizontal(item, fltLocalX, fltLocalY, fltGridWidth, fltGridHeight, fltToneHeight0, fltToneDepth, 0, useOverlayRenderer);

                if (!useOverlayRenderer)
                {
                    m_rd.SetClipRect(rectClipping);
                }
                else
                {
                    lmtlq.dycla(rectClipping);
                }
            }

            // The separator sits at the integer pixel just after the first tone, one frame
            // thickness wide and as deep as the tone.
            if (fltFrameThickness > 0)
            {
                rctTone = new RectangleRD((float)((int)(fltLocalX + fltToneHeight0)), (float)((int)(fltLocalY)), fltFrameThickness, fltToneDepth);
                // The fill object is reused for the separator, with its colour taken from GetSeriesTitleColor
                // and its style forced to a solid plain colour.
                fill.m_color = GetSeriesTitleColor(item, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;

                RectangleRD rcFrame = new RectangleRD(rctTone.X, rctTone.Y, rctTone.Width, rctTone.Height);
                if (ibiqq(legendBox, ref rcFrame, false))
                {
                    if (!useOverlayRenderer)
                    {
                        ibivn(rctTone, fill, true, rcFrame, false, false);
                    }
                    else
                        ibivn(rctTone, fill, true, default(RectangleRD), false, true);
                }
            }
            // Labels are pushed below the tones by the border width, so they clear the outer
            // border drawn at the end.
            int iBoxHeightIncrease = Math.Max(0, csurf.GetScaleBorderWidth(dpiScale));

            // Index -1 asks for the label at the left end of the strip; it is queued only when
            // m_bShowMinValueLegendLabel is set, centred on the strip's left edge.
            strLabel = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, vrp, -1);
            float fltX = 0f;
            float fltY = 0f;
            if (!string.IsNullOrEmpty(strLabel))
            {
                rctTextLabel = lmtgu(strLabel, flLegendTextLabelFont);

                fltX = x + fltLocX - rctTextLabel.Width / 2f;
                fltY = y + labelOffsetY + ptiInnerSurfaceOffset.Y + fltToneDepth + iBoxHeightIncrease;
                // The stored rectangle is truncated to integers for overlap tests, while the
                // queued draw point keeps the float position.
                rctTextLabel.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)fltX, (int)fltY);
                if (vrp.m_bShowMinValueLegendLabel)
                {
                    // The gtayc entry is added first so its vfljj field can be handed by ref to
                    // the BatchTextDrawItem added right after it.
                    textRects.Add(new gtayc(strLabel, rctTextLabel, false));
                    textLabels.Add(new BatchTextDrawItem(csurf, null, strLabel, new ElvaRo.RenderingDefinitions.PointFloat(fltX, fltY), flLegendTextLabelFont, clrLegendFrame, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textRects[textRects.Count - 1].vfljj));
                }
            }

            // The x cursor moves past the first tone and its separator; every later tone starts
            // where the previous separator ends.
            fltLocX += fltToneHeight0 + fltFrameThickness;
            // Remaining tones, from index 1; each tone's width is the span between its maximum and
            // the previous step's maximum.
            for (int a = 1; a < iSteps; a++)
            {
                double dToneHeight;
                switch (vrp.m_LegendLabelShowMode)
                {
                    case LegendLabelShowMode.ValueDependedLogarithmical:
                        if (bPaletteLimitsDefined)
                        {
                            dPaletteRangeLength = Math.Log(listSteps[a].m_dMaxValue, 2) - Math.Log(listSteps[a - 1].m_dMaxValue, 2);
                            dToneHeight = dPaletteRangeLength * dAvailableLegendLength / dValueRangeTotal;
                        }
                        else
                        {
                            // In logarithmic mode without defined limits, the linear span between
                            // maxima is used against the linear total.
                            dPaletteRangeLength = listSteps[a].m_dMaxValue - listSteps[a - 1].m_dMaxValue;
                            dToneHeight = dPaletteRangeLength * dAvailableLegendLength / dValueRangeTotal;
                        }
                        break;

                    case LegendLabelShowMode.EquidistantAllocation:
                        dToneHeight = dAvailableLegendLength / iSteps;
                        break;

                    default:
                        dPaletteRangeLength = listSteps[a].m_dMaxValue - listSteps[a - 1].m_dMaxValue;
                        dToneHeight = dPaletteRangeLength * dAvailableLegendLength / dValueRangeTotal;
                        break;
                }

                // Fraction carry: with 0.5 carried and a new width of 47.7, the tone gets 47 and
                // the carry becomes 1.2, which passes 1, so the tone grows to 48 and 0.2 is
                // carried on.
                fltToneHeight0 = (int)dToneHeight;
                dToneHeight -= fltToneHeight0;

                dNextToneHeight += dToneHeight;
                if (1.0 <= dNextToneHeight)
                {
                    fltToneHeight0++;
                    dNextToneHeight--;
                }

                rctTone = new RectangleRD(x + fltLocX, y + fltLocY, fltToneHeight0, fltToneDepth);
                // The previous step's fill is disposed before the next is created, so only one
                // fill is alive at a time; the last one is disposed after the loop.
                if (fill != null)
                    fill.Dispose();
                fill = CreateFillFromSurfaceFillStyle(solidFillStyle, vrp, listSteps, clrToneColor, a, true, false);
                rc = rctTone;
                if (ibiqq(legendBox, ref rc, false))
                {
                    if (!useOverlayRenderer)
                        DrawPaletteFillVertical(solidFillStyle, rctTone, fill, rc, false);
                    else
                        DrawPaletteFillVertical(solidFillStyle, rctTone, fill, rc, true);

                    //Draw Wireframe
                    RectangleRD rectClipping = RectangleRD.Empty;
                    if (!useOverlayRenderer)
                    {
                        rectClipping = m_rd.GetClipRect();
                        m_rd.SetClipRect(rc);
                    }
                    else
                    {
                        rectClipping = lmtlq.dyckz();
                        lmtlq.dycla(rc);
                    }

                    if (!useOverlayRenderer)
                    {
                        DrawToneWireframeHorizontal(item, x + fltLocX, y + fltLocY, fltGridWidth, fltGridHeight, fltToneHeight0, fltToneDepth, a, false);
                        m_rd.SetClipRect(rectClipping);
                    }
                    else
                    {
                        DrawToneWireframeHorizontal(item, x + fltLocX, y + fltLocY, fltGridWidth, fltGridHeight, fltToneHeight0, fltToneDepth, a, true);
                        lmtlq.dycla(rectClipping);
                    }
                }

                // Label index a - 1 marks the boundary at the left edge of tone a, i.e. the
                // maximum of the previous step, centred on that edge.
                strLabel = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, vrp, a - 1);
                rctTextLabel = lmtgu(strLabel, flLegendTextLabelFont);

                fltX = x + fltLocX - rctTextLabel.Width / 2.0f;
                fltY = y + labelOffsetY + ptiInnerSurfaceOffset.Y + fltToneDepth + iBoxHeightIncrease;
                rctTextLabel.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)fltX, (int)fltY);

                // For inner boundaries the label is queued only if it overlaps no label queued so
                // far and the previous step has m_bShowLegendLabel set.
                if (a < iSteps - 1 && !IntersectsAnyTextItem(textRects, rctTextLabel))
                {
                    if (listSteps[a - 1].m_bShowLegendLabel)
                    {
                        textRects.Add(new gtayc(strLabel, rctTextLabel, false));
                        textLabels.Add(new BatchTextDrawItem(csurf, null, strLabel, new ElvaRo.RenderingDefinitions.PointFloat(fltX, fltY), flLegendTextLabelFont, clrLegendFrame, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textRects[textRects.Count - 1].vfljj));
                    }
                }
                else if (a == iSteps - 1)
                {
                    string strLabel1 = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, vrp, iSteps - 1);
                    RectangleRD rctTextLabel1 = lmtgu(strLabel1, flLegendTextLabelFont);

                    rctTextLabel1.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)(fltX + fltToneHeight0 + fltFrameThickness), (int)fltY);

                    if (listSteps[a - 1].m_bShowLegendLabel && !IntersectsAnyTextItem(textRects, rctTextLabel))
                    {
                        if (!IntersectsAnyTextItem(new List<gtayc>() { new gtayc(strLabel, rctTextLabel, false) }, rctTextLabel1))
                        {
                            textRects.Add(new gtayc(strLabel, rctTextLabel, false));
                            textLabels.Add(new BatchTextDrawItem(csurf, null, strLabel, new ElvaRo.RenderingDefinitions.PointFloat(fltX, fltY), flLegendTextLabelFont, clrLegendFrame, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textRects[textRects.Count - 1].vfljj));
                        }
                    }
                }

                // Separators are drawn only between tones; the one after the last tone is handled
                // after the loop.
                if (fltFrameThickness > 0f && a < iSteps - 1)
                {
                    rctTone = new RectangleRD((float)((int)(x + fltLocX + fltToneHeight0)), (float)((int)(y + fltLocY)), fltFrameThickness, fltToneDepth);
                    fill.m_color = GetSeriesTitleColor(item, a);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;

                    RectangleRD rcFrame = new RectangleRD(rctTone.X, rctTone.Y, rctTone.Width, rctTone.Height);
                    if (ibiqq(legendBox, ref rcFrame, false))
                    {
                        if (!useOverlayRenderer)
                        {
                            ibivn(rctTone, fill, true, rcFrame, false, false);
                        }
                        else
                        {
                            ibivn(rctTone, fill, false, default(RectangleRD), false, true);
                        }
                    }
                }

                // Advancing by tone width plus frame thickness leaves fltLocX at the end of the
                // strip, including a trailing separator width, once the loop ends.
                fltLocX += fltToneHeight0 + fltFrameThickness;
            }

            // Closing separator at the right end, placed one frame thickness back from the cursor
            // because the cursor already includes that width, and coloured for the last step.
            if (fltFrameThickness > 0f && 0 < iSteps)
            {
                rctTone = new RectangleRD((float)((int)(x + fltLocX - fltFrameThickness)), (float)((int)(y + fltLocY)), fltFrameThickness, fltToneDepth);
                fill.m_color = GetSeriesTitleColor(item, iSteps - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;

                RectangleRD rcFrame = new RectangleRD(rctTone.X, rctTone.Y, rctTone.Width, rctTone.Height);
                if (ibiqq(legendBox, ref rcFrame, false))
                {
                    if (!useOverlayRenderer)
                    {
                        ibivn(rctTone, fill, true, rcFrame, false, false);
                    }
                    else
                    {
                        ibivn(rctTone, fill, false, default(RectangleRD), false, true);
                    }
                }
            }

            // The right-end label is queued without an overlap test and centred on the strip's
            // end; earlier labels that collide with it are then removed.
            if (listSteps[iSteps - 1].m_bShowLegendLabel)
            {
                strLabel = m_legendBoxLayoutCalculator.GetPaletteLabelText(item, vrp, iSteps - 1);
                rctTextLabel = lmtgu(strLabel, flLegendTextLabelFont);

                // Its gtayc entry gets an empty rectangle, so overlap is judged from the measured
                // label rectangle moved to the draw point.
                textRects.Add(new gtayc(strLabel, RectangleRD.Empty, false));
                int ix = (int)(x + fltLocX - rctTextLabel.Width / 2f);
                int iy = (int)(y + labelOffsetY + ptiInnerSurfaceOffset.Y + fltToneDepth + iBoxHeightIncrease);
                textLabels.Add(new BatchTextDrawItem(csurf, null, strLabel, new ElvaRo.RenderingDefinitions.PointFloat(ix, iy), flLegendTextLabelFont, clrLegendFrame, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textRects[textRects.Count - 1].vfljj));

                RectangleRD rc2 = rctTextLabel;
                rc2.X += ix;
                rc2.Y += iy;
                // Walks back from the label just before the new one and stops at the first that
                // does not overlap. Example: with [L0, L1, F], if L1 overlaps it is removed,
                // leaving [L0, F]; if L0 also overlaps, the entry at index 1, now F itself, is
                // removed instead, so the first queued label survives.
                for (int b = textLabels.Count - 2; 0 <= b; b--)
                {
                    RectangleRD rcliRect = textLabels[b].m_rectFTextMeasured;
                    if (!rc2.IntersectsWith(rcliRect))
                    {
                        break;
                    }
                    if (b == 0)
                    {
                        textLabels.RemoveAt(b + 1);
                        textRects.RemoveAt(b + 1);
                    }
                    else
                    {
                        textLabels.RemoveAt(b);
                        textRects.RemoveAt(b);
                    }
                }
            }

            // Disposes whichever fill was created last.
            if (fill != null)
                fill.Dispose();

            // A border under 1 pixel wide is not drawn at all.
            if (fltToneWidth < 1f)
                return;

            // The border line runs half its width outside the strip, so its inner edge touches the
            // tones. The right edge follows the cursor, which is the actual end of the drawn tones
            // rather than the nominal strip length.
            float xborder1 = fltLocalX - (fltToneWidth / 2.0f);
            float yborder1 = fltLocalY - (fltToneWidth / 2.0f);
            float xborder2 = x + fltLocX + (fltToneWidth / 2.0f);
            float yborder2 = fltLocalY + fltToneDepth + (fltToneWidth / 2.0f);

            // The clip rectangle grows by a full border width on every side of the nominal strip,
            // so the whole line width fits inside it.
            rc = new RectangleRD(fltLocalX - fltToneWidth, fltLocalY - fltToneWidth, fltToneHeight + fltToneWidth * 2.0f, fltToneDepth + fltToneWidth * 2.0f);
            if (ibiqq(legendBox, ref rc, false))
            {
                if (!useOverlayRenderer)
                {
                    RectangleRD rectClipping = m_rd.GetClipRect();
                    // Eight points form four segments: top, right, bottom and left. The top and
                    // bottom segments extend half a line width past both sides, so they cover the
                    // square corners where the vertical segments end.
                    global::ElvaRo.RenderingEngine.DrawData tri = m_rd.MakeLineDrawData(new[] { new ElvaRo.RenderingDefinitions.PointFloat(xborder1 - fltToneWidth / 2.0f, yborder1), new ElvaRo.RenderingDefinitions.PointFloat(xborder2 + fltToneWidth / 2.0f, yborder1), new ElvaRo.RenderingDefinitions.PointFloat(xborder2, yborder1), new ElvaRo.RenderingDefinitions.PointFloat(xborder2, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder1 - fltToneWidth / 2.0f, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder2 + fltToneWidth / 2.0f, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder1, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder1, yborder1) }, true, fltToneWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, csurf.m_scaleBorderColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);
                    m_rd.SetClipRect(rc);
                    m_rd.DrawWithDrawData(tri);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(tri);
                    m_rd.SetClipRect(rectClipping);
                    // The clip is restored before returning, and the draw data is freed right
                    // after drawing.
                    return;
                }
                else
                {
                    RectangleRD rectClipping = lmtlq.dyckz();
                    global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi tri = lmtlq.dycko(new[] { new ElvaRo.RenderingDefinitions.PointFloat(xborder1 - fltToneWidth / 2.0f, yborder1), new ElvaRo.RenderingDefinitions.PointFloat(xborder2 + fltToneWidth / 2.0f, yborder1), new ElvaRo.RenderingDefinitions.PointFloat(xborder2, yborder1), new ElvaRo.RenderingDefinitions.PointFloat(xborder2, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder1 - fltToneWidth / 2.0f, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder2 + fltToneWidth / 2.0f, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder1, yborder2), new ElvaRo.RenderingDefinitions.PointFloat(xborder1, yborder1) }, true, fltToneWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, csurf.m_scaleBorderColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
                    lmtlq.dycla(rc);
                    lmtlq.dyckj(tri, true);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(tri);
                    lmtlq.dycla(rectClipping);
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Does nothing when the item has no wireframe. Otherwise it builds the pattern for one
        /// tone: the overlay renderer draws each piece separately, while the main renderer merges
        /// all pieces into one DrawData, draws it once and disposes it.
        /// </summary>
        void DrawToneWireframeHorizontal(ILegendBoxItem item, float x, float y, float gridWidth, float gridHeight, float toneWidth, float toneHeight, int stepIndex, bool useOverlayRenderer = false)
        {
            if (!item.HasWireframeEnabled)
                return;

            // The gradient flag is true only for gradient palettes, and the step colours come from
            // the legend-box sorted list that the caller has already refreshed.
            List<DrawData> list = CreateWireframeHorizontal(x, y, toneWidth, toneHeight, gridWidth, gridHeight, item.WireframeLineWidth, item.WireframeLinePattern, item.WireframeLineColor, item.WireframeType3D, item.Palette.m_listSortedPaletteStepsForLegendBox, stepIndex, item.Palette.m_type == PaletteType.Gradient, useOverlayRenderer);

            if (useOverlayRenderer)
            {
                    foreach (DrawDataGdi tri in list)
                        lmtlq.dyckj(tri, true);
            }
            else
            {
                DrawData triangles = m_rd.CombineDrawData(list, false, true);
                m_rd.DrawWithDrawData(triangles);
                DrawData.Dispose(triangles);
            }

        }

        /// <summary>
        /// Computes checkbox, icon, text and cell positions for one grid cell of the legend box.
        /// Example: left 10, offsetX 0, column 1, columnWidth 100 and spacing 4 give checkboxX 10 +
        /// 104 = 114, plus 8 when categorization is shown. With a 12-pixel checkbox, iconX is 114 +
        /// 16 = 130.
        /// </summary>
        void CalculateItemLayout(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, SharedFont font, int left, int top, int spacing, int offsetX, int offsetY, int column, int row, int columnWidth, int rowHeight, int toneHeight, bool alignToTone, string text, out int textX, out int textY, out int checkboxX, out int checkboxY, out int iconX, out int iconY, out int cellX, out int cellY)
        {
            left -= offsetX;
            top -= offsetY;

            RectangleRD rctTextDims = lmtgu(text, font);

            // The column pitch includes the spacing, so column n starts n*(columnWidth + spacing)
            // from the left.
            columnWidth += spacing;

            int cBoxSize = legendBox.nvjij;
            checkboxX = left + column * columnWidth;
            if (legendBox.LegendBoxCategorizationIsShown())
            {
                checkboxX += spacing * 2;
            }
            iconX = checkboxX;
            if (legendBox.m_bShowCheckboxes)
            {
                iconX += cBoxSize + spacing;
            }

            textX = iconX;
            if (legendBox.m_bShowIcons)
            {
                textX += legendBox.natms + spacing;
            }

            //Calculate the vertical text center position
            int toneheight = Math.Max(toneHeight, legendBox.m_bShowCheckboxes ? cBoxSize : 0);
            // Example: top 5, row 2, rowHeight 20: aligned to a 12-pixel tone gives 5 + 40 + 6 =
            // 51; otherwise the row centre is 5 + 40 + 10 = 55.
            int iy = alignToTone ? (top + row * rowHeight + ((int)(toneheight / 2.0f))) : top + row * rowHeight + (int)(rowHeight / 2.0f);

            // The checkbox is centred on iy by moving up half its size; the icon uses iy directly.
            checkboxY = (iy - cBoxSize / 2);
            iconY = iy;
            // Subtracting the measured X offset of the text makes the visible text start at textX
            // rather than at its left bearing.
            textX -= (int)rctTextDims.X;
            textY = (int)(iy - 1f); //center the text
            // When lmtfo is set and a GDI context exists, the text row is nudged per output: SVG
            // files move up 3, forms and EMF output move down 2, printing moves up 1.
            if (lmtfo && m_dcGDI != null)
            {
                switch (m_dcGDI.botgm)
                {
                    case global::ElvaRo.Common.InternalEnums.Destination.FileSVG:
                        textY -= 3;
                        break;

                    case global::ElvaRo.Common.InternalEnums.Destination.Form:
                    case global::ElvaRo.Common.InternalEnums.Destination.ClipboardEMF:
                    case global::ElvaRo.Common.InternalEnums.Destination.FileEMF:
                        textY += 2;
                        break;

                    case global::ElvaRo.Common.InternalEnums.Destination.Print:
                        textY -= 1;
                        break;

                    default: break;
                }
            }

            // The cell origin uses the plain column pitch, without the categorization indent added
            // to the checkbox.
            cellX = left + column * columnWidth;
            cellY = top + row * rowHeight;
        }

        /// <summary>
        /// Vertical counterpart of the horizontal wireframe drawing. It is skipped when the
        /// wireframe is disabled, passes flip through to the builders and uses the same split
        /// between the overlay renderer and the main renderer.
        /// </summary>
        void DrawToneWireframeVertical(ILegendBoxItem item, float x, float y, float gridWidth, float gridHeight, float toneWidth, float toneHeight, int stepIndex, bool flip, bool useOverlayRenderer = false)
        {
            if (!item.HasWireframeEnabled)
                return;

            List<DrawData> list = CreateWireframeVertical(x, y, toneWidth, toneHeight, item.WireframeLineColor, item.WireframeLinePattern, item.WireframeLineWidth, item.WireframeType3D, item.Palette.m_listSortedPaletteStepsForLegendBox, stepIndex, gridWidth, gridHeight, item.Palette.m_type == PaletteType.Gradient, flip, useOverlayRenderer);

            if (useOverlayRenderer)
            {
                foreach (DrawDataGdi tri in list)
                    lmtlq.dyckj(tri, true);
            }
            else
            {
                DrawData triangles = m_rd.CombineDrawData(list, false, true);
                m_rd.DrawWithDrawData(triangles);
                DrawData.Dispose(triangles);
            }
        }

        /// <summary>
        /// Draws the item's visibility checkbox, checked when item.IsVisible is true, and hands its
        /// rectangle to item.whdev. Nothing happens when the legend box hides checkboxes.
        /// </summary>
        void DrawLegendCheckbox(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, int x, int y, ILegendBoxItem item, bool useOverlayRenderer = false)
        {
            if (!legendBox.m_bShowCheckboxes)
                return;

            bool bState = false;
            int iBoxDim = legendBox.nvjij;
            int iBoxBorderDim = legendBox.natmp;
            RectangleRD rcCheckBox = new RectangleRD(x, y, iBoxDim, iBoxDim);

            if (useOverlayRenderer)
            {
                // The overlay path passes true as the last ibiqq argument and draws with lmtlq;
                // whdev gets the unmodified checkbox rectangle.
                if (ibiqq(legendBox, ref rcCheckBox, true))
                {
                    bState = item.IsVisible;
                    item.whdev(new RectangleRD(x, y, iBoxDim, iBoxDim));
                    RectangleRD rectClipping = lmtlq.dyckz();
                    lmtlq.dycla(rcCheckBox);
                    //Draw checkbox
                    lmtlq.dyclo(x, y, iBoxDim, iBoxBorderDim, bState, legendBox.nvjhn, legendBox.nvjho);

                    lmtlq.dycla(rectClipping);
                }
            }
            else
            {
                if (ibiqq(legendBox, ref rcCheckBox, false))
                {
                    bState = item.IsVisible;
                    item.whdev(rcCheckBox);
                    RectangleRD rectClipping = m_rd.GetClipRect();
                    m_rd.SetClipRect(rcCheckBox);

                    //Draw checkbox
                    m_rd.DrawCheckBox(x, y, iBoxDim, iBoxBorderDim, item.IsVisible, legendBox.nvjhn, legendBox.nvjho);

                    m_rd.SetClipRect(rectClipping);
                }
                else
                {
                    // When the main-renderer path draws nothing, whdev is given an empty rectangle
                    // instead.
                    item.whdev(RectangleRD.Empty);
                }
            }
        }

        /// <summary>
        /// Queues the title text of one legend item at its grid cell; nothing is drawn here.
        /// </summary>
        void AddLegendItemTitle(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, int left, int top, int spacing, int offsetX, int offsetY, int column, int row, int columnWidth, int rowHeight, int itemHeight, int toneHeight, bool alignToTone, string text, out bool truncated, List<BatchTextDrawItem> textLabels)
        {
            truncated = false;
            if (string.IsNullOrEmpty(text))
                return;

            SharedFont gflTextFont = legendBox.natmm;
            ColorRD clrText = legendBox.natnl;
            int cBoxSize = legendBox.nvjij;

            columnWidth += spacing;
            RectangleRD rctTextDims = lmtgu(text, gflTextFont);

            // Example: left 10, column 1, columnWidth 100, spacing 4, offsetX 0 give ix = 10 + 104
            // + 2 = 116. iy is half the text height below the row top, and the label is centred
            // vertically on it.
            int ix = left + column * columnWidth - offsetX + spacing / 2;
            int iy = top + row * rowHeight - offsetY + (int)(rctTextDims.Height / 2f);

            // The rectangle starts at the row top and is as large as the measured text.
            RectangleRD rc = new RectangleRD(ix, iy - rctTextDims.Height / 2f, rctTextDims.Width, rctTextDims.Height);
            // The last ibiqq argument is true whenever the overlay renderer object exists,
            // regardless of which renderer is drawing.
            if (ibiqq(legendBox, ref rc, lmtlq != null))
            {
                // If ibiqq narrowed the rectangle below the text width, TruncateTextToFit shortens
                // the text and adjusts rc through their ref parameters.
                if (rc.Width < rctTextDims.Width)
                {
                    TruncateTextToFit(ref text, gflTextFont, lmtgu, ref rc, ix);
                }
                // Unlike the palette labels, the title is queued against the legend box itself and
                // is centred vertically.
                textLabels.Add(new BatchTextDrawItem(legendBox, null, text, new ElvaRo.RenderingDefinitions.PointFloat(ix, iy), gflTextFont, clrText, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref rc));
            }
        }

        /// <summary>
        /// Builds the wireframe or dot pieces for a vertical tone. A LineStyle is set up from the
        /// arguments, the pattern builder is chosen by wireframe type, and the list is returned; it
        /// is null for None or any unlisted type.
        /// </summary>
        List<DrawData> CreateWireframeVertical(float x, float y, float toneWidth, float toneHeight, ColorRD lineColor, LinePattern linePattern, double lineWidth, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool flip, bool useOverlayRenderer = false)
        {
            LineStyle ls = new LineStyle(null);

            ls.natja = lineColor; ls.m_enumPattern = linePattern; ls.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered; ls.m_dWidth = lineWidth;
            // Only the paletted-by-Y wireframe takes its line colour from the step, and only when
            // stepIndex is within the step list.
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
            {
                ls.natja = steps[stepIndex].m_colorRD;
            }

            List<DrawData> list = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:

                    // Dot layouts start one tone height above y and use the tone width minus half
                    // a grid cell. Plain Dots pass false for gradient, so they ignore the palette
                    // type.
                    list = CreatePalettedDots(false, x, y - toneHeight, gridWidth, gridHeight, toneWidth - gridWidth / 2.0f, toneHeight, wireframeType, ls.natja, steps, stepIndex, false, flip, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    list = CreatePalettedDots(false, x, y - toneHeight, gridWidth, gridHeight, toneWidth - gridWidth / 2.0f, toneHeight, wireframeType, ls.natja, steps, stepIndex, gradient, flip, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    list = CreateSpectrumDots(false, x, y - toneHeight, toneWidth - gridWidth / 2.0f, toneHeight, gridWidth, gridHeight, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    list = CreatePalettedWireframeDownward(x, y, toneWidth, toneHeight, gridWidth, gridHeight, wireframeType, steps, stepIndex, ls, gradient, flip, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    list = CreateSpectrumWireframeColumns(x, y, toneWidth, toneHeight, gridWidth, gridHeight, wireframeType, ls, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.None:
                default:
                    break;
            }
            // The line style is disposed once the builder has returned, on every path including
            // None.
            ls.Dispose();

            return list;
        }

        /// <summary>
        /// Horizontal counterpart. Dot layouts shrink the height by half a grid cell instead of the
        /// width. No step colour is swapped in for paletted-by-Y, and flip is always false.
        /// </summary>
        List<DrawData> CreateWireframeHorizontal(float x, float y, float toneWidth, float toneHeight, float gridWidth, float gridHeight, double lineWidth, LinePattern linePattern, ColorRD lineColor, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient, bool useOverlayRenderer = false)
        {
            LineStyle ls = new LineStyle(null);
            List<DrawData> list = null;
            ls.natja = lineColor; ls.m_enumPattern = linePattern; ls.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered; ls.m_dWidth = lineWidth;

            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    list = CreatePalettedDots(true, x, y, gridWidth, gridHeight, toneWidth, toneHeight - gridHeight / 2.0f, wireframeType, ls.natja, steps, stepIndex, false, false, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    list = CreatePalettedDots(true, x, y, gridWidth, gridHeight, toneWidth, toneHeight - gridHeight / 2.0f, wireframeType, ls.natja, steps, stepIndex, gradient, false, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    list = CreateSpectrumDots(true, x, y, toneWidth, toneHeight, gridWidth, gridHeight, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    list = CreatePalettedWireframe(x, y, toneWidth, toneHeight, gridWidth, gridHeight, wireframeType, steps, stepIndex, ls, gradient, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    list = CreateSpectrumWireframeRows(x, y, toneWidth, toneHeight, gridWidth, gridHeight, wireframeType, ls, useOverlayRenderer);
                    break;
                case SurfaceWireframeType3D.None:
                default:
                    break;
            }
            ls.Dispose();

            return list;
        }

        /// <summary>
        /// Runs one palette legend entry in order: title lines, then the horizontal tone strip or
        /// the vertical scale, then units text and the checkbox. Labels from every stage are
        /// collected in the same two lists, so later overlap checks see earlier labels.
        /// </summary>
        void DrawPaletteLegendItem(bool horizontal, ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, int itemX, int itemY, int x, int y, int checkboxX, int checkboxY, ILegendBoxItem item, int labelOffsetY, List<gtayc> textRects, List<BatchTextDrawItem> textLabels, bool useOverlayRenderer = false)
        {
            LayoutLegendTitleLines(legendBox, x, y, item, textRects, textLabels, useOverlayRenderer);

            if (horizontal)
                DrawPaletteTonesHorizontal(x, y, labelOffsetY, item, legendBox, textRects, textLabels, useOverlayRenderer);
            else
                DrawPaletteScale(x, y, labelOffsetY, item, legendBox, textRects, textLabels, useOverlayRenderer);

            AddUnitsTextLabels(legendBox, x, y, item, textRects, textLabels, useOverlayRenderer);
            DrawLegendCheckbox(legendBox, checkboxX, checkboxY, item, useOverlayRenderer);
        }

        void AddUnitsTextLabels(ElvaRo.WinForms.Charting.Views.LegendBoxBase legendBox, int x, int y, ILegendBoxItem item, List<gtayc> textRects, List<BatchTextDrawItem> textLabels, bool useOverlayRenderer)
        {
            if (!string.IsNullOrEmpty(item.UnitsText))
            {
                PointInt ptiInnerSurfaceOffset = legendBox.natnk.ShadowOffset;
                SharedFont inkTextFont = legendBox.nvjir;
                ElvaRo.WinForms.Charting.Views.LegendBoxSurfaces csurf = legendBox.GetLegendBoxIntensityScales();

                string[] lines = item.UnitsText.Split('\n');
                int ix = ptiInnerSurfaceOffset.X;
                int iy = ptiInnerSurfaceOffset.Y;
                // The line height is measured on the first line only and used for every line.
                int textLineHeight = (int)lmtgu(lines[0], inkTextFont).Height;
                for (int e = 0; e < lines.Length; e++)
                {
                    string strText = lines[lines.Length - e - 1];
                    // Empty gtayc rectangles mean these entries take part in list alignment but
                    // carry no rectangle for the overlap tests above.
                    textRects.Add(new gtayc(strText, RectangleRD.Empty, false));
                    textLabels.Add(new BatchTextDrawItem(csurf, null, strText, new ElvaRo.RenderingDefinitions.PointFloat(x + ix, y + iy), inkTextFont, legendBox.nvjhr, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref textRects[textRects.Count - 1].vfljj));
                    iy -= textLineHeight + 2;
                }
            }
        }
    }
}
