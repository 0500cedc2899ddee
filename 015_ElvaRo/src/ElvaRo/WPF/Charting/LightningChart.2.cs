/*
 * Draws a horizontal palette scale inside a legend box for surface, waterfall and intensity
 * series, and builds the wireframe sample drawn over each colour step. DrawPaletteScaleHorizontal
 * walks the sorted palette steps from left to right. For each step it sizes a cell in whole
 * pixels, fills it, draws its wireframe under a clip, adds a spacer strip in the contour colour,
 * and collects value labels into the caller's lists for later batch drawing. Each drawing step
 * picks the m_rd renderer or the m_rdGDI export target from the useRenderer flag, and saves and
 * restores that target's clip rectangle around clipped draws. DrawScaleWireframe and
 * DrawScaleWireframeVertical pick wireframe settings from the concrete series type and pass them
 * to element builders, and IntersectsAny tests labels for overlap.
 */
using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media.Animation;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Series3D;
using System.Windows.Threading;
using System.Windows.Resources;


namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {

        /// <summary>
        /// Lays out the palette steps of one series as a row of coloured cells, sDim1 wide in total
        /// and sDim2 high, starting at the legend's scale offset plus the border. labelEntries and
        /// textLabels are appended to, and trimmed at the end, rather than drawn here, so the
        /// caller owns drawing them. Items are removed from both lists at the same index, so the
        /// two must line up one for one. The method returns early, drawing nothing, when the
        /// palette has no sorted steps or the spacers leave no width for the cells.
        /// </summary>
        private void DrawPaletteScaleHorizontal
            (int offsetX
            , int offsetY
            , int labelOffsetY
            , object series
            , double scaleSpacing
            , ElvaRo.RenderingDefinitions.ColorRD baseColor
            , SurfaceFillStyle fillStyle
            , ValueRangePalette palette
            , LegendBoxBase legend
            , PointInt ptScaleOffset
            , List<global::ElvaRo.RenderingDefinitions.TextWithDimensions> labelEntries
            , List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textLabels
            , bool useRenderer
            )
        {
            LegendBoxSurfaces legendSurf = GetLegendSurfaces(legend);

            // scaleSpace is the width of the contour-coloured strip drawn after each step. It
            // starts from the caller's value and may be forced to zero below.
            float scaleSpace = (float)scaleSpacing;
            float border = legendSurf.m_iScaleBorderWidth;
            float sDim1 = legendSurf.m_iScaleSizeDim1;
            float sDim2 = legendSurf.m_iScaleSizeDim2;
            float startPos_x = ptScaleOffset.X + border;
            float startPos_y = ptScaleOffset.Y + border;
            ElvaRo.RenderingDefinitions.ColorRD colTxt = legend.m_legendTextColor;
            global::ElvaRo.RenderingDefinitions.SharedFont font = legend.m_textFont;
            SizeDoubleXY size = legendSurf.m_sizeGrid;

            float pos_x = offsetX + startPos_x;
            float pos_y = offsetY + startPos_y;

            // For these four series types the spacer appears only when contour lines are on. Any
            // other series keeps scaleSpacing as given.
            if (series is ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D)
            {
                scaleSpace = (float)((series as ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D).m_contourLineStyle == ContourLineType3D.None ? 0.0 : scaleSpacing);
            }
            else if (series is ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D)
            {
                scaleSpace = (float)((series as ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D).m_contourLineType == ContourLineType3D.None ? 0.0 : scaleSpacing);
            }
            else if (series is ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D)
            {
                scaleSpace = (float)((series as ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D).m_contourLineType == ContourLineType3D.None ? 0.0 : scaleSpacing);
            }
            else if (series is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase)
            {
                scaleSpace = (float)((series as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase).m_contourLineType == ContourLineTypeXY.None ? 0.0 : scaleSpacing);
            }
            // Rounds the spacer to the nearest whole pixel for non-negative values, e.g. 2.6
            // becomes 3 and 2.4 becomes 2.
            scaleSpace = (int)(scaleSpace + 0.5f);

            // The cached entry list and the sorted-step list are rebuilt when either is missing or
            // its count no longer matches m_listSteps, so the sorted list read next matches the
            // current steps.
            int numCols = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
            if (palette.m_listPaletteEntries == null || palette.m_listPaletteEntries.Count != numCols || palette.m_listPaletteStepsSorted == null || palette.m_listPaletteStepsSorted.Count != numCols)
            {
                palette.UpdatePaletteData();
            }


            // From here on the sorted steps decide the order and number of cells; cnt is read
            // after any rebuild.
            List<PaletteStep> _steps = palette.m_listPaletteStepsSorted;
            int cnt = _steps.Count;
            if (cnt < 1)
            {
                return;
            }

            // These defaults give one cell filling the whole sDim1 width when m_listSteps is null
            // or empty: dRelSum and dAspectRatio are both 1, so the default branch below yields
            // dRefValue.
            double dRelSum = 1.0;
            double dRefValue = sDim1;
            double dAspectRatio = 1.0;
            if (palette.m_listSteps != null && palette.m_listSteps.Count > 0)
            {
                // dRelSum is the value span from the palette minimum to the top of the last step.
                // dRefValue becomes the pixels left for cells after one spacer per step, e.g.
                // sDim1 200 with 5 steps and spacer 3 leaves 185. dAspectRatio is the first step's
                // own span.
                dRelSum = _steps[cnt - 1].m_dMaxValue - palette.m_dMinValue;

                dRefValue -= cnt * scaleSpace;


                dAspectRatio = Math.Abs(_steps[0].m_dMaxValue - palette.m_dMinValue);
            }

            string szLabel = "";
            RectangleRD lblExt = RectangleRD.Empty;


            // When the spacers use up all of sDim1, or the scale size is zero, no cell can be
            // drawn, so nothing is output: no frame and no labels.
            if (dRefValue <= 0.0)
            {
                return;
            }

            // Computes the first cell's width in pixels as a double. Logarithmic mode uses base-2
            // log spans when CanUseLogarithmicScale allows it and falls back to the linear default
            // otherwise. E.g. a minimum of 1 and step tops 2, 4, 8 give dRelSum 3 and a first cell
            // of dRefValue/3. Equidistant mode gives every cell the same share.
            bool bLog = palette.CanUseLogarithmicScale();
            double dRemainder;
            switch (palette.m_LegendLabelShowMode)
            {
                case LegendLabelShowMode.ValueDependedLogarithmical:
                    if (bLog)
                    {
                        dRelSum = Math.Log(_steps[cnt - 1].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2);
                        dAspectRatio = Math.Abs(Math.Log(_steps[0].m_dMaxValue, 2) - Math.Log(palette.m_dMinValue, 2));

                        dRemainder = dRefValue * dAspectRatio / dRelSum;
                        break;
                    }
                    goto default;
                case LegendLabelShowMode.EquidistantAllocation:
                    dRemainder = dRefValue / cnt;
                    break;
                default:
                    dRemainder = dRefValue * dAspectRatio / dRelSum;
                    break;
            }

            // The cell uses only whole pixels. The fraction is kept in dRemainder and carried into
            // later steps, so the total width is not lost to truncation.
            float stepWidth = (int)dRemainder;
            dRemainder -= stepWidth;

            RectangleRD rect = new RectangleRD(pos_x, pos_y, stepWidth, sDim2);

            // The fill for step 0 is created here and reused: it is recoloured for the spacer
            // strip, then disposed and replaced for each later step.
            Fill fill = CreatePaletteStepFill(fillStyle, palette, _steps, baseColor, 0, true, false);

            // The legend's grid size is passed to the wireframe builders as the spacing of the
            // sample grid drawn over each cell.
            float Value = (float)size.Width;
            float Value2 = (float)size.Height;

            RectangleRD clipRect = rect;
            // A cell is filled and overlaid only when some part of it lies inside the legend
            // content; clipRect then holds the visible part.
            if (ClipToLegendContent(legend, ref clipRect, false))
            {
                // The renderer path fills with DrawLegendBoxHorizontalScaleFillGDI and the export
                // path with FillScaleRectangleExport. Both receive the full cell and its visible
                // part.
                if (useRenderer)
                {
                    DrawLegendBoxHorizontalScaleFillGDI(fillStyle, rect, fill, clipRect);
                }
                else
                {
                    FillScaleRectangleExport(fillStyle, rect, fill, clipRect);
                }
                // The wireframe is drawn with the clip narrowed to the visible cell, so its lines
                // cannot spill into neighbouring cells or outside the legend. The previous clip is
                // put back right after.
                RectangleRD prevClip = RectangleRD.Empty;
                if (useRenderer)
                {
                    prevClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(clipRect);
                }
                else
                {
                    prevClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(clipRect);
                }

                if (useRenderer)
                {
                    DrawScaleWireframe(series, pos_x, pos_y, Value, Value2, stepWidth, sDim2, _steps, 0);
                    m_rd.SetClipRect(prevClip);
                }
                else
                {
                    DrawScaleWireframeExport(series, pos_x, pos_y, Value, Value2, stepWidth, sDim2, _steps, 0);
                    m_rdGDI.SetClipRect(prevClip);
                }
            }

            // Spacer after step 0, at the cell's right edge, painted solid in that step's contour
            // line colour.
            if (scaleSpace > 0.0)
            {
                rect = new RectangleRD((int)(pos_x + stepWidth), (int)pos_y, (float)scaleSpace, sDim2);
                fill.m_color = GetContourLineColor(series, _steps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;

                // The spacer gets its own clip test because its rectangle is separate from the
                // cell's, so one can be visible while the other is not.
                RectangleRD spaceRect = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                if (ClipToLegendContent(legend, ref spaceRect, false))
                {
                    if (useRenderer)
                    {
                        DrawScaleRectangle(rect, fill, true, spaceRect);
                    }
                    else
                    {
                        DrawScaleRectangleExport(rect, fill, true);
                    }
                }
            }

            // Labels sit below the scale, twice the border width under its bottom edge.
            int labelSpacing = legendSurf.m_iScaleBorderWidth * 2;

            // Index -1 asks for the label of the palette minimum. It is centred on the left edge
            // of the first cell and is listed only when m_bShowMinValueLegendLabel is set and the
            // text is not empty.
            szLabel = global::PaletteLabelFormatter.FormatStepLabel(series, palette, -1);

            float labelX = 0, labelY = 0;
            if (!string.IsNullOrEmpty(szLabel))
            {
                lblExt = rbjbe(szLabel, font);
                labelX = offsetX + startPos_x - lblExt.Width / 2.0f;
                labelY = offsetY + ptScaleOffset.Y + labelOffsetY + sDim2 + labelSpacing;
                lblExt.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    labelEntries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(szLabel, lblExt, false));
                    textLabels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendSurf, null, szLabel, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, colTxt, global::TextColorMode.Normal, global::TextColorMode.Normal, 0.0, ref labelEntries[labelEntries.Count - 1].m_rectTextMeasured));
                }
            }

            // startPos_x now points at the left edge of the next cell, past this cell and its
            // spacer.
            startPos_x += stepWidth + scaleSpace;
            // Each later step repeats the cell sizing, fill, wireframe and spacer work of step 0,
            // and adds the label for the boundary between steps i-1 and i.
            for (int i = 1; i < cnt; i++)
            {
                double dStep;
                switch (palette.m_LegendLabelShowMode)
                {
                    case LegendLabelShowMode.ValueDependedLogarithmical:
                        if (bLog)
                        {
                            dAspectRatio = Math.Log(_steps[i].m_dMaxValue, 2) - Math.Log(_steps[i - 1].m_dMaxValue, 2);
                            dStep = dAspectRatio * dRefValue / dRelSum;
                            break;
                        }
                        goto default;
                    case LegendLabelShowMode.EquidistantAllocation:
                        dStep = dRefValue / cnt;
                        break;
                    default:
                        dAspectRatio = _steps[i].m_dMaxValue - _steps[i - 1].m_dMaxValue;
                        dStep = dAspectRatio * dRefValue / dRelSum;
                        break;
                }

                // Carries fractional pixels between cells: when the carried fraction reaches one,
                // the cell grows by a pixel. E.g. dRefValue 10 over 4 equal steps gives 2.5 each,
                // so the widths come out 2, 3, 2, 3 and sum to 10.
                stepWidth = (int)dStep;
                dStep -= stepWidth;
                dRemainder += dStep;
                if (1.0 <= dRemainder)
                {
                    stepWidth++;
                    dRemainder--;
                }

                // Here the offsets are added explicitly, because startPos_x and startPos_y exclude
                // offsetX and offsetY, which pos_x and pos_y already held for step 0.
                rect = new RectangleRD(offsetX + startPos_x, offsetY + startPos_y, stepWidth, sDim2);
                // The previous step's fill, including any spacer recolouring, is released before
                // this step's fill is made.
                if (fill != null)
                {
                    fill.Dispose();
                }
                fill = CreatePaletteStepFill(fillStyle, palette, _steps, baseColor, i, true, false);

                clipRect = rect;
                if (ClipToLegendContent(legend, ref clipRect, false))
                {
                    if (useRenderer)
                    {
                        DrawLegendBoxHorizontalScaleFillGDI(fillStyle, rect, fill, clipRect);
                    }
                    else
                    {
                        FillScaleRectangleExport(fillStyle, rect, fill, clipRect);
                    }

                    RectangleRD prevClip = RectangleRD.Empty;
                    if (useRenderer)
                    {
                        prevClip = m_rd.GetClipRect();
                        m_rd.SetClipRect(clipRect);
                    }
                    else
                    {
                        prevClip = m_rdGDI.GetClipRect();
                        m_rdGDI.SetClipRect(clipRect);
                    }

                    if (useRenderer)
                    {
                        DrawScaleWireframe(series, offsetX + startPos_x, offsetY + startPos_y, Value, Value2, stepWidth, sDim2, _steps, i);
                        m_rd.SetClipRect(prevClip);
                    }
                    else
                    {
                        DrawScaleWireframeExport(series, offsetX + startPos_x, offsetY + startPos_y, Value, Value2, stepWidth, sDim2, _steps, i);
                        m_rdGDI.SetClipRect(prevClip);
                    }
                }

                // Label i-1 is the upper value of step i-1, centred on the left edge of cell i,
                // which is the boundary between the two cells.
                szLabel = global::PaletteLabelFormatter.FormatStepLabel(series, palette, i - 1);
                // The rectangle returned by rbjbe is moved to the rounded label position, so
                // overlap tests compare positions on the scale.
                lblExt = rbjbe(szLabel, font);
                labelX = offsetX + startPos_x - lblExt.Width / 2.0f;
                labelY = offsetY + ptScaleOffset.Y + labelOffsetY + sDim2 + labelSpacing;
                lblExt.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                // Inner boundary labels are kept only when they overlap no label already listed
                // and the step allows its label. Overlapping ones are skipped without notice.
                if (i < cnt - 1 && !IntersectsAny(labelEntries, lblExt))
                {
                    if (_steps[i - 1].m_bShowLegendLabel)
                    {
                        labelEntries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(szLabel, lblExt, false));
                        textLabels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendSurf, null, szLabel, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, colTxt, global::TextColorMode.Normal, global::TextColorMode.Normal, 0.0, ref labelEntries[labelEntries.Count - 1].m_rectTextMeasured));
                    }
                }
                else if (i == cnt - 1)
                {
                    // For the last inner boundary, the label must also leave room for the final
                    // label, which is tested one cell and spacer further right.
                    string szLastLabel = global::PaletteLabelFormatter.FormatStepLabel(series, palette, cnt - 1);
                    RectangleRD lastLblExt = rbjbe(szLastLabel, font);
                    lastLblExt.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)(labelX + stepWidth + scaleSpace), (int)labelY);
                    if (_steps[i - 1].m_bShowLegendLabel && !IntersectsAny(labelEntries, lblExt))
                    {
                        if (!IntersectsAny(new List<global::ElvaRo.RenderingDefinitions.TextWithDimensions> { new global::ElvaRo.RenderingDefinitions.TextWithDimensions(szLabel, lblExt, false) }, lastLblExt))
                        {
                            labelEntries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(szLabel, lblExt, false));
                            textLabels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendSurf, null, szLabel, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, colTxt, global::TextColorMode.Normal, global::TextColorMode.Normal, 0.0, ref labelEntries[labelEntries.Count - 1].m_rectTextMeasured));

                        }
                    }
                }

                // Spacers after inner steps are drawn here; the one after the last step is drawn
                // after the loop.
                if (scaleSpace > 0.0 && i < cnt - 1)
                {
                    rect = new RectangleRD((int)(offsetX + startPos_x + stepWidth), (int)(offsetY + startPos_y), (float)scaleSpace, sDim2);
                    fill.m_color = GetContourLineColor(series, _steps, i);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;

                    RectangleRD spaceRect = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                    if (ClipToLegendContent(legend, ref spaceRect, false))
                    {
                        if (useRenderer)
                        {
                            DrawScaleRectangle(rect, fill, true, spaceRect);
                        }
                        else
                        {
                            DrawScaleRectangleExport(rect, fill, true);
                        }
                    }
                }
                // Advances past the cell and its spacer, so after the loop startPos_x is the right
                // end of the last spacer, or of the last cell when the spacer is zero.
                startPos_x += stepWidth + scaleSpace;
            }
            // Draws the spacer after the last cell, one spacer width back from startPos_x. cnt is
            // at least 1 here because of the earlier return.
            if (scaleSpace > 0.0 && 0 < cnt)
            {
                rect = new RectangleRD((int)(offsetX + startPos_x - scaleSpace), (int)(offsetY + startPos_y), (float)scaleSpace, sDim2);
                fill.m_color = GetContourLineColor(series, _steps, cnt - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;

                RectangleRD spaceRect = new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
                if (ClipToLegendContent(legend, ref spaceRect, false))
                {
                    if (useRenderer)
                    {
                        DrawScaleRectangle(rect, fill, true, spaceRect);
                    }
                    else
                    {
                        DrawScaleRectangleExport(rect, fill, true);
                    }
                }
            }


            // The final label, the top value of the last step, is centred on the scale's right
            // end. Its entry starts with an empty rectangle, which is passed by reference to the
            // batch item.
            if (_steps[cnt - 1].m_bShowLegendLabel)
            {
                szLabel = global::PaletteLabelFormatter.FormatStepLabel(series, palette, cnt - 1);
                lblExt = rbjbe(szLabel, font);

                labelEntries.Add(new global::ElvaRo.RenderingDefinitions.TextWithDimensions(szLabel, RectangleRD.Empty, false));
                int ofsL = (int)(offsetX + startPos_x - lblExt.Width / 2.0f);
                int ofsT = (int)(offsetY + ptScaleOffset.Y + labelOffsetY + sDim2 + labelSpacing);
                textLabels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legendSurf, null, szLabel, new ElvaRo.RenderingDefinitions.PointFloat(ofsL, ofsT), font, colTxt, global::TextColorMode.Normal, global::TextColorMode.Normal, 0.0, ref labelEntries[labelEntries.Count - 1].m_rectTextMeasured));
                RectangleRD ext1 = lblExt;
                ext1.X += ofsL;
                ext1.Y += ofsT;
                // Walks back through earlier text items, including any the caller listed before
                // this call, and drops each one that overlaps the final label, stopping at the
                // first that does not. If the overlap reaches index 0, the item after it is
                // dropped instead; that item is the final label, since every item between was
                // already removed. So the first item in the list wins over the final label.
                for (int idx = textLabels.Count - 2; 0 <= idx; idx--)
                {
                    RectangleRD ext2 = textLabels[idx].m_rLabelArea;
                    if (!ext1.IntersectsWith(ext2))
                    {
                        break;
                    }
                    if (idx == 0)
                    {
                        textLabels.RemoveAt(idx + 1);
                        labelEntries.RemoveAt(idx + 1);
                    }
                    else
                    {
                        textLabels.RemoveAt(idx);
                        labelEntries.RemoveAt(idx);
                    }
                }
            }

            //Init palette display rectangle.
            float pal_t = pos_x - border / 2.0f;
            // With pal_t above, pal_t and pal_u are the left and right x of the frame line
            // centres, and pal_r and pal_b are the top and bottom y. Each lies half a border
            // outside the cells, so a line one border wide just touches them. pal_u uses the right
            // end reached by the loop.
            float pal_r = pos_y - border / 2.0f;
            float pal_u = offsetX + startPos_x + border / 2.0f;
            float pal_b = pos_y + sDim2 + border / 2.0f;



            // The frame is clipped to the full scale area grown by one border on every side.
            rect = new ElvaRo.RenderingDefinitions.RectangleRD(pos_x - border, pos_y - border, sDim1 + border * 2, sDim2 + border * 2);
            if (ClipToLegendContent(legend, ref rect, false))
            {
                if (useRenderer)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD prevClip = m_rd.GetClipRect();
                    // Four line segments: the top and bottom horizontals run half a border past
                    // each end to fill the corners, then the right and left verticals. The
                    // elements are released after drawing and the clip is restored.
                    var drawElements = m_rd.CreateLines(new ElvaRo.RenderingDefinitions.PointFloat[]{new ElvaRo.RenderingDefinitions.PointFloat(pal_t - border / 2.0f, pal_r)
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_u + border / 2.0f, pal_r)
                                                                                                // Vertical line 1.
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_u, pal_r)
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_u, pal_b)
                                                                                                // Horizontal line 2.
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_t - border / 2.0f, pal_b)
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_u + border / 2.0f, pal_b)
                                                                                                // Vertical line 2.
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_t, pal_b)
                                                                                                , new ElvaRo.RenderingDefinitions.PointFloat(pal_t, pal_r)}, true, border, global::LinePatternRD.Solid, 1, global::MiterOptPoints.None, legendSurf.m_theme.GetLineColor(), global::LineThicknessRD.Thin, true, false, true);

                    m_rd.SetClipRect(rect);
                    m_rd.Draw(drawElements);
                    global::RenderElement.Release(drawElements);
                    m_rd.SetClipRect(prevClip);
                }
                else
                {
                    // The same four frame segments are built and drawn on m_rdGDI for export, with
                    // the same clip save and restore.
                    ElvaRo.RenderingDefinitions.RectangleRD prevClip = m_rdGDI.GetClipRect();
                    var drawElements = m_rdGDI.CreateLines(new ElvaRo.RenderingDefinitions.PointFloat[]{new ElvaRo.RenderingDefinitions.PointFloat(pal_t - border / 2.0f, pal_r)
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_u + border / 2.0f, pal_r)
                                                                        // Vertical line 1.
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_u, pal_r)
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_u, pal_b)
                                                                        // Horizontal line 2.
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_t - border / 2.0f, pal_b)
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_u + border / 2.0f, pal_b)
                                                                        // Vertical line 2.
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_t, pal_b)
                                                                        , new ElvaRo.RenderingDefinitions.PointFloat(pal_t, pal_r)}, true, border, global::LinePatternRD.Solid, 1, global::MiterOptPoints.None, legendSurf.m_theme.GetLineColor(), global::LineThicknessRD.Thin, true, false);

                    m_rdGDI.SetClipRect(rect);
                    m_rdGDI.Draw(drawElements, true);
                    global::RenderElement.Release(drawElements);
                    m_rdGDI.SetClipRect(prevClip);
                }
            }


            // Releases the last fill, left from the final step or spacer.
            if (fill != null)
            {
                fill.Dispose();
            }
        }

        /// <summary>
        /// Draws the wireframe sample for one cell of a horizontal scale, on m_rd only; the export
        /// path uses DrawScaleWireframeExport instead. A series that is not one of the four handled
        /// types, or whose wireframe type is None, draws nothing. The gradient flag passed on is
        /// true when the series palette type is Gradient.
        /// </summary>
        private void DrawScaleWireframe(object item, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex)
        {
            List<global::RenderElement> drawElements = null;

            if (item is ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D)
            {
                ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D series = item as ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D;
                if (series.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    // This builder takes the cell size before the grid size, while the vertical
                    // builder takes them in the other order.
                    drawElements = CreateScaleWireframeElements(x, y, width, height, gridWidth, gridHeight, series.m_lineStyleWireframe, series.m_wireframeType, steps, stepIndex, series.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D)
            {
                ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D series = item as ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D;
                if (series.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    drawElements = CreateScaleWireframeElements(x, y, width, height, gridWidth, gridHeight, series.m_lineStyleWireframe, series.m_wireframeType, steps, stepIndex, series.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D)
            {
                ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D series = item as ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D;
                if (series.m_wireframeStyle != SurfaceWireframeType3D.None)
                {
                    drawElements = CreateScaleWireframeElements(x, y, width, height, gridWidth, gridHeight, series.m_lineStyleWireframe, series.m_wireframeStyle, steps, stepIndex, series.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (item is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase)
            {
                ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase series = item as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                if (series.m_wireframeType != SurfaceWireframeType.None)
                {
                    // Intensity series use a 2D wireframe enum, which is converted to the 3D one
                    // so that one builder serves all four series types.
                    drawElements = CreateScaleWireframeElements(x, y, width, height, gridWidth, gridHeight, series.m_lineStyleWireframe, global::WireframeTypeConverter.ToSurfaceWireframeType3D(series.m_wireframeType), steps, stepIndex, series.m_palette.m_type == PaletteType.Gradient);
                }
            }

            // The elements are wrapped in one group, drawn and released together.
            if (drawElements != null)
            {
                var group = m_rd.CreateGroup(drawElements, false, true);
                m_rd.Draw(group);
                global::RenderElement.Release(group);
            }
        }

        /// <summary>
        /// Linear scan: returns true as soon as any entry's measured rectangle intersects rect, and
        /// false for an empty list.
        /// </summary>
        private bool IntersectsAny(List<global::ElvaRo.RenderingDefinitions.TextWithDimensions> entries, RectangleRD rect)
        {
            foreach (global::ElvaRo.RenderingDefinitions.TextWithDimensions entry in entries)
            {
                if (entry.m_rectTextMeasured.IntersectsWith(rect))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Vertical-scale counterpart of DrawScaleWireframe, with the same series dispatch plus the
        /// invert flag passed to the builder. Its builder expects gridWidth and gridHeight after
        /// the steps rather than after the cell size.
        /// </summary>
        private void DrawScaleWireframeVertical(object item, float x, float y, float gridWidth, float gridHeight, float width, float height, List<PaletteStep> steps, int stepIndex, bool invert)
        {

            List<global::RenderElement> drawElements = null;

            if (item is ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D)
            {
                ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D series = item as ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D;
                if (series.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    drawElements = CreateScaleWireframeElementsVertical(x, y, width, height, series.m_lineStyleWireframe, series.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, series.m_palette.m_type == PaletteType.Gradient, invert);
                }
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D)
            {
                ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D series = item as ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D;
                if (series.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    drawElements = CreateScaleWireframeElementsVertical(x, y, width, height, series.m_lineStyleWireframe, series.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, series.m_palette.m_type == PaletteType.Gradient, invert);
                }
            }
            else if (item is ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D)
            {
                ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D series = item as ElvaRo.WPF.Charting.Series3D.WaterfallSeries3D;
                if (series.m_wireframeStyle != SurfaceWireframeType3D.None)
                {
                    drawElements = CreateScaleWireframeElementsVertical(x, y, width, height, series.m_lineStyleWireframe, series.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, series.m_palette.m_type == PaletteType.Gradient, invert);
                }
            }
            else if (item is ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase)
            {
                ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase series = item as ElvaRo.WPF.Charting.SeriesXY.IntensitySeriesBase;
                if (series.m_wireframeType != SurfaceWireframeType.None)
                {
                    drawElements = CreateScaleWireframeElementsVertical(x, y, width, height, series.m_lineStyleWireframe, global::WireframeTypeConverter.ToSurfaceWireframeType3D(series.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, series.m_palette.m_type == PaletteType.Gradient, invert);
                }
            }

            if (drawElements != null)
            {
                var group = m_rd.CreateGroup(drawElements, false, true);
                m_rd.Draw(group);
                global::RenderElement.Release(group);
            }

        }

        /// <summary>
        /// Builds the elements for one cell of a vertical scale from a temporary copy of the series
        /// line style, forced to thin thickness; the copy is disposed before returning. Returns
        /// null for None or unknown types, which the caller treats as nothing to draw.
        /// </summary>
        private List<global::RenderElement> CreateScaleWireframeElementsVertical(float x, float y, float width, float height, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool invert)
        {
            LineStyle lin = new LineStyle(null);
            lin.m_color = lineStyle.m_color;
            lin.m_enumPattern = lineStyle.m_enumPattern;
            lin.m_enumThickness = global::LineThicknessRD.Thin;
            lin.m_dWidth = lineStyle.m_dWidth;

            // In WireframePalettedByY mode the line takes the colour of the step it samples. The
            // index check stops an out-of-range step index from throwing.
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
            {
                lin.m_color = steps[stepIndex].m_color;
            }

            List<global::RenderElement> drawElements = null;
            switch (wireframeType)
            {
                // Dot builders get the cell's top edge (y minus height) and a width reduced by
                // half a grid step. Plain dots pass false for gradient, so gradient shading is
                // requested only for the paletted dot modes.
                case SurfaceWireframeType3D.Dots:
                    {
                        drawElements = CreateScaleDotElements(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2.0f, height, wireframeType, lin.m_color, steps, stepIndex, false, invert);
                    }
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    {
                        drawElements = CreateScaleDotElements(false, x, y - height, gridWidth, gridHeight, width - gridWidth / 2.0f, height, wireframeType, lin.m_color, steps, stepIndex, gradient, invert);
                    }
                    break;
                // Source-coloured dots take no line colour or step data, only the cell and grid
                // sizes.
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    {
                        drawElements = CreateScaleSourceColoredDotElements(false, x, y - height, width - gridWidth / 2.0f, height, gridWidth, gridHeight);
                    }
                    break;
                // Line wireframes get the unshifted cell position and the prepared line style; the
                // source-coloured variant below takes no steps.
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    {
                        drawElements = CreateScaleWireframeLineElements(x, y, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lin, gradient, invert);
                    }
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    {
                        drawElements = CreateScaleSourceColoredWireframeElements(x, y, width, height, gridWidth, gridHeight, wireframeType, lin);
                    }
                    break;
                case SurfaceWireframeType3D.None:
                    break;//does not happen
                default:
                    break;
            }
            lin.Dispose();
            return drawElements;
        }
    }
}
