/*
 * Draws a vertical colour-scale legend for a series palette inside a legend box: a stack of
 * coloured bands, optional separator strips, value labels and a border frame.
 * DrawLegendBoxVerticalScale sizes each band from the palette steps and moves a pixel cursor along
 * the scale, upward by default and downward when reversed. It fills each band through
 * DrawLegendBoxVerticalScaleFill and draws the wireframe overlay. Labels are not drawn here; they
 * are appended to the caller's two lists, which stay paired entry by entry. Each clipped draw
 * saves the m_rd clip rectangle, narrows it and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using RectangleRd = ElvaRo.RenderingDefinitions.RectangleRD;
using SeriesLabel = global::ElvaRo.RenderingDefinitions.TextWithDimensions;
using RectLabelLinear = global::ElvaRo.RenderingDefinitions.BatchTextDrawItem;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Fills the scale for one series and palette at position, shifted by offsetX and offsetY.
        /// It appends label entries to labels and labelItems without clearing them. Earlier entries
        /// in labels are used for overlap tests. It returns without drawing anything when the
        /// palette has no steps, or when separators leave no room for the bands.
        /// </summary>
        private void DrawLegendBoxVerticalScale(int offsetX, int offsetY, int labelGap, object series, bool reversed, double contourLineWidth, ColorRD color, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt position, List<SeriesLabel> labels, List<RectLabelLinear> labelItems)
        {
            // Scale geometry, border width and border colour all come from this object, so
            // legendBox must be one of the three types handled by GetLegendBoxScale.
            LegendBoxSurfaces scale = GetLegendBoxScale(legendBox);
            var labelColor = legendBox.m_colorSeriesValue;
            var labelFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(legendBox.m_fontValueText);
            var sizeDoubleXy = scale.m_sizeGrid;
            // Top edge of the scale area, which starts labelGap pixels below the given position.
            var scaleTop = (float)position.Y + labelGap;
            var elementSpace = 0.0f;
            float iBorderWidth = scale.m_iScaleBorderWidth;
            float scaleSizeDim2 = scale.m_iScaleSizeDim2;
            float iScaleSizeDim = scale.m_iScaleSizeDim1;
            var scaleBoxX = position.X + iBorderWidth;
            var cursorY = scaleTop + iBorderWidth;
            // elementSpace is the thickness of the separator strip between bands. It equals
            // contourLineWidth only for series types whose contour style or type is nonzero. Polar
            // point-line series and any other type get no separators.
            if (series is WaterfallSeries3D)
            {
                var waterfallSeries3D = series as WaterfallSeries3D;
                if (waterfallSeries3D.m_contourLineStyle == 0)
                    elementSpace = 0.0f;
                else
                    elementSpace = (float)contourLineWidth;
            }
            else if (series is SurfaceGridSeries3D)
            {
                var surfaceGridSeries3D = series as SurfaceGridSeries3D;
                if (surfaceGridSeries3D.m_contourLineType == 0)
                    elementSpace = 0.0f;
                else
                    elementSpace = (float)contourLineWidth;
            }
            else if (series is SurfaceMeshSeries3D)
            {
                var surfaceMeshSeries3D = series as SurfaceMeshSeries3D;
                if (surfaceMeshSeries3D.m_contourLineType == 0)
                    elementSpace = 0.0f;
                else
                    elementSpace = (float)contourLineWidth;
            }
            else if (series is IntensitySeriesBase)
            {
                var intensitySeriesBase = series as IntensitySeriesBase;
                if (intensitySeriesBase.m_contourLineType == 0)
                    elementSpace = 0.0f;
                else
                    elementSpace = (float)contourLineWidth;
            }
            else if (series is PointLineSeriesPolar)
            {
                elementSpace = 0.0f;
            }

            // Rounds the separator to whole pixels so the cursor stays on integer rows, e.g. 2.4
            // becomes 2 and 2.5 becomes 3.
            elementSpace = (int)(elementSpace + 0.5f);
            // Not reversed, the cursor starts at the bottom of the scale and moves up, so step 0
            // is lowest. Reversed, it starts at the top and moves down.
            if (!reversed)
                cursorY += iScaleSizeDim;
            var scaleX = offsetX + scaleBoxX;
            var count1 = palette.m_listSteps?.Count ?? 0;
            // The palette's cached lists rblhf and rblhg are rebuilt by rblhk when either is
            // missing or its count differs from m_listSteps. A null m_listSteps counts as zero
            // steps.
            if (palette.rblhf == null || palette.rblhf.Count != count1 || palette.rblhg == null || palette.rblhg.Count != count1)
                palette.rblhk();
            var steps = palette.rblhg;
            var count2 = steps.Count;
            if (1 > count2)
                return;
            // Bands share the scale length left after the separators between them. For example,
            // 200 px with 5 steps and 2 px separators leaves 200 - 4 * 2 = 192 px.
            var totalScaleSize = (double)iScaleSizeDim;
            if (0 < count2)
                totalScaleSize -= (count2 - 1) * elementSpace;
            string input = string.Empty;
            RectangleRd textRect = RectangleRd.Empty;
            if (totalScaleSize <= 0.0)
                return;
            var pendingBandSize = 0.0;
            double stepRange = 1.0;
            var valueRange = 1.0;
            // The logarithmic layout is used only when this result from rblhl is true; otherwise
            // the linear value layout applies.
            var flag = palette.rblhl();
            var showMode = palette.m_LegendLabelShowMode;
            // The first band covers the palette minimum up to the first step's maximum, measured
            // in log2. For example, with a minimum of 1 and step maxima 4 and 16, stepRange is 4
            // and valueRange is 2, so the first band gets half of totalScaleSize.
            if (showMode == LegendLabelShowMode.ValueDependedLogarithmical && flag)
            {
                stepRange = Math.Log(steps[count2 - 1].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0);
                valueRange = Math.Abs(Math.Log(steps[0].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0));
                pendingBandSize = totalScaleSize * valueRange / stepRange;
            }
            else if (showMode == LegendLabelShowMode.EquidistantAllocation)
            {
                // Every band gets the same share, e.g. 192 px over 4 steps gives 48 px each.
                pendingBandSize = totalScaleSize / count2;
            }
            else
            {
                // Linear layout: for example, a minimum of 0, step maxima 10 and 40, and 192 px
                // give stepRange 40, so the first band is 192 * 10 / 40 = 48 px.
                stepRange = steps[count2 - 1].m_dMaxValue - palette.m_dMinValue;
                valueRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
                pendingBandSize = totalScaleSize * valueRange / stepRange;
            }

            // Only whole pixels are drawn. The fractional remainder starts the carry that the loop
            // below adds to.
            var firstBandPixels = (int)pendingBandSize;
            pendingBandSize -= firstBandPixels;
            if (!reversed)
                cursorY -= firstBandPixels;
            // frameBottom is the lower edge of the first band in both directions. In the reversed
            // case it is replaced after the loop.
            var frameBottom = offsetY + cursorY + firstBandPixels;
            float frameTop = offsetY + scaleTop;
            var rectangleRd1 = new RectangleRd(scaleX, (float)(offsetY + cursorY), scaleSizeDim2, firstBandPixels);
            // m_viewXY.rblup receives a copy of the band rectangle with each component truncated
            // to an integer. It is overwritten for every band, so it ends up holding the last one.
            m_viewXY.rblup = new RectangleRd((float)(int)rectangleRd1.X, (float)(int)rectangleRd1.Y,
                (float)(int)rectangleRd1.Width, (float)(int)rectangleRd1.Height);
            // This fill object is reused and recoloured for separators. It is disposed before each
            // replacement and once more at the end.
            var fill = GetSurfaceFill(fillStyle, palette, steps, color, 0, false, reversed);
            var width = (float)sizeDoubleXy.Width;
            var height = (float)sizeDoubleXy.Height;
            var rect = rectangleRd1;
            // ClipToLegendContent narrows rect to the legend content area. When it returns false,
            // the band's fill and wireframe are skipped, but the cursor still advances.
            if (ClipToLegendContent(legendBox, ref rect, false))
            {
                DrawLegendBoxVerticalScaleFill(fillStyle, rectangleRd1, fill, rect);
                // The clip is narrowed to the band while the wireframe is drawn, then the previous
                // clip is restored so later drawing is not limited to this band.
                var rectangleRd2 = m_rd.GetClipRect();
                m_rd.SetClipRect(rect);
                DrawWireframeLegendBoxVertical(series, scaleX, offsetY + cursorY + firstBandPixels, width, height, scaleSizeDim2, firstBandPixels - 1f, steps, 0,
                    reversed);
                m_rd.SetClipRect(rectangleRd2);
            }

            // Draws the separator that follows the first band in a solid colour from step 0. Not
            // reversed, the strip sits just above the band. Reversed, the cursor first moves past
            // the band, the strip is drawn below it, and then the cursor moves past the strip.
            if (0.0f < elementSpace)
            {
                if (!reversed)
                    cursorY -= elementSpace;
                else
                    cursorY += firstBandPixels;
                rectangleRd1 = new RectangleRd((float)(int)scaleX, (float)(int)(offsetY + cursorY), scaleSizeDim2,
                    elementSpace);
                fill.m_color = GetLegendMarkerColor(series, steps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                var rectangleRd2 = new RectangleRd(rectangleRd1.X, rectangleRd1.Y, rectangleRd1.Width,
                    rectangleRd1.Height);
                if (ClipToLegendContent(legendBox, ref rectangleRd2, false))
                    FillShape(rectangleRd1, fill, true, rectangleRd2);
                if (reversed)
                    cursorY += elementSpace;
            }
            else if (reversed)
            {
                cursorY += firstBandPixels;
            }

            // Index -1 asks rblma for the minimum label. It is placed at the bottom edge of the
            // scale, or at the top when reversed. It is kept only when the palette enables the
            // minimum label, and it skips the overlap test.
            input = taweo.rblma(series, palette, -1);
            // Labels start to the right of the scale: its width plus the gap plus the border.
            var labelX = scaleX + scaleSizeDim2 + labelGap + iBorderWidth;
            float labelY = 0f;
            if (!string.IsNullOrEmpty(input))
            {
                textRect = rbjbe(input, labelFont);
                labelY = offsetY + scaleTop + iScaleSizeDim + iBorderWidth;
                if (reversed)
                    labelY = offsetY + scaleTop + iBorderWidth;
                textRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    labels.Add(new SeriesLabel(input, textRect, false));
                    labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont,
                            labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                            ref labels[labels.Count - 1].m_rectTextMeasured));
                }
            }

            // Each later band's height is its share of the value range. The fractional parts
            // accumulate in pendingBandSize, and whenever they reach a full pixel the band grows by one; for
            // example, heights 10.4, 10.4, 10.4 become 10, 10, 11.
            for (var index = 1; index < count2; ++index)
            {
                double bandSize;
                if (palette.m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical && flag)
                {
                    // Each later band spans the log2 distance between consecutive step maxima.
                    // With maxima 4 and 16 and a stepRange of 4, it gets half of totalScaleSize.
                    valueRange = Math.Log(steps[index].m_dMaxValue, 2.0) - Math.Log(steps[index - 1].m_dMaxValue, 2.0);
                    bandSize = valueRange * totalScaleSize / stepRange;
                }
                else if (palette.m_LegendLabelShowMode == LegendLabelShowMode.EquidistantAllocation)
                {
                    bandSize = totalScaleSize / count2;
                }
                else
                {
                    valueRange = steps[index].m_dMaxValue - steps[index - 1].m_dMaxValue;
                    bandSize = valueRange * totalScaleSize / stepRange;
                }

                var bandPixels = (int)bandSize;
                var bandFraction = bandSize - bandPixels;
                pendingBandSize = pendingBandSize + bandFraction;
                // At most one pixel is carried per band. The fraction of a single band is below 1
                // and the carry is kept below 1, so their sum stays below 2.
                if (1.0 <= pendingBandSize)
                {
                    ++bandPixels;
                    pendingBandSize -= 1.0;
                }

                // Moving up, the cursor steps to the band's top before the band rectangle is built
                // from it.
                if (!reversed)
                    cursorY -= bandPixels;
                labelY = offsetY + cursorY;
                rectangleRd1 = new RectangleRd(scaleX, labelY, scaleSizeDim2, bandPixels);
                fill?.Dispose();
                fill = GetSurfaceFill(fillStyle, palette, steps, color, index, false, reversed);
                m_viewXY.rblup = new RectangleRd((float)(int)rectangleRd1.X, (float)(int)rectangleRd1.Y, (float)(int)rectangleRd1.Width,
                    (float)(int)rectangleRd1.Height);
                var rectangleRd2 = rectangleRd1;
                if (ClipToLegendContent(legendBox, ref rectangleRd2, false))
                {
                    DrawLegendBoxVerticalScaleFill(fillStyle, rectangleRd1, fill, rectangleRd2);
                    var rectangleRd3 = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectangleRd2);
                    // The wireframe receives the band's lower edge and its full pixel height.
                    DrawWireframeLegendBoxVertical(series, scaleX, labelY + bandPixels, width, height, scaleSizeDim2, bandPixels, steps, index, reversed);
                    m_rd.SetClipRect(rectangleRd3);
                }

                // Moves past the band and its separator. Not reversed, the cursor subtracts the
                // separator here. Reversed, it adds the band height here and the separator at the
                // end of the loop body.
                if (!reversed)
                    cursorY -= (int)elementSpace;
                else
                    cursorY += bandPixels;
                labelY = offsetY + cursorY;
                // Separators are drawn only between bands. The strip after the last band is drawn
                // after the loop, at the far end of the scale.
                if (0.0 < elementSpace && index < count2 - 1)
                {
                    rectangleRd1 = new RectangleRd((float)(int)scaleX, (float)(int)labelY, scaleSizeDim2, elementSpace);
                    fill.m_color = GetLegendMarkerColor(series, steps, index);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    var rectangleRd3 = new RectangleRd(rectangleRd1.X, rectangleRd1.Y, rectangleRd1.Width,
                        rectangleRd1.Height);
                    if (ClipToLegendContent(legendBox, ref rectangleRd3, false))
                        FillShape(rectangleRd1, fill, true, rectangleRd3);
                }

                labelY = offsetY + cursorY;
                // Label index - 1 marks the boundary value between steps index - 1 and index. Not
                // reversed, it goes at this band's lower edge plus half a separator. Reversed, it
                // goes half a separator below the band's upper edge.
                input = taweo.rblma(series, palette, index - 1);
                textRect = rbjbe(input, labelFont);
                if (!reversed)
                    labelY += elementSpace + bandPixels + elementSpace / 2f;
                else
                    labelY += -bandPixels + elementSpace / 2f;
                textRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                // A boundary label is kept only if its measured rectangle overlaps none of the
                // labels collected so far and its step allows a label. Dropped labels leave gaps
                // rather than moving.
                if (index < count2 - 1 && !Intersect(labels, textRect))
                {
                    if (steps[index - 1].m_bShowLegendLabel)
                    {
                        labels.Add(new SeriesLabel(input, textRect, false));
                        labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont,
                                labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                                ref labels[labels.Count - 1].m_rectTextMeasured));
                    }
                }
                else if (index == count2 - 1)
                {
                    var maxLabel = taweo.rblma(series, palette, count2 - 1);
                    var rectangleRd3 = rbjbe(maxLabel, labelFont);
                    var maxLabelY = offsetY + scaleTop + labelGap;
                    var maxLabelTextY = reversed ? maxLabelY + rectangleRd3.Height / 2f : maxLabelY - rectangleRd3.Height / 2f;
                    rectangleRd3.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)maxLabelTextY);
                    if (steps[index - 1].m_bShowLegendLabel && !Intersect(labels, textRect) &&
                        !Intersect(new List<SeriesLabel> { new SeriesLabel(input, textRect, false) }, rectangleRd3))
                    {
                        labels.Add(new SeriesLabel(input, textRect, false));
                        labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont,
                                labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                                ref labels[labels.Count - 1].m_rectTextMeasured));
                    }
                }

                if (reversed)
                    cursorY += (int)elementSpace;
            }

            // The final separator lies at the far end of the scale. It sits at the top when not
            // reversed, or at scaleTop + iScaleSizeDim when reversed, and is coloured from the
            // last step.
            if (0.0 < elementSpace && 0 < count2)
            {
                rectangleRd1 = !reversed
                    ? new RectangleRd((float)(int)scaleX, offsetY + scaleTop, scaleSizeDim2, elementSpace)
                    : new RectangleRd((float)(int)scaleX, offsetY + scaleTop + iScaleSizeDim, scaleSizeDim2, elementSpace);
                fill.m_color = GetLegendMarkerColor(series, steps, count2 - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                var rectangleRd3 = new RectangleRd(rectangleRd1.X, rectangleRd1.Y, rectangleRd1.Width,
                    rectangleRd1.Height);
                if (ClipToLegendContent(legendBox, ref rectangleRd3, false))
                    FillShape(rectangleRd1, fill, true, rectangleRd3);
            }

            if (fill != null)
            {
                fill.Dispose();
                fill = null;
            }

            // rectangleRd1 is the last rectangle built: the final separator when one exists,
            // otherwise the last band. Its edge closes the frame and anchors the maximum label at
            // the top, or at the bottom when reversed.
            if (!reversed)
            {
                frameTop = rectangleRd1.Y;
                labelY = frameTop;
            }
            else
            {
                frameTop += iBorderWidth;
                frameBottom = rectangleRd1.Y + rectangleRd1.Height;
                labelY = frameBottom;
            }

            // The maximum label skips the overlap test. Its entry in labels carries an empty
            // rectangle, so its position is held only by the paired labelItems entry.
            if (steps[count2 - 1].m_bShowLegendLabel)
            {
                input = taweo.rblma(series, palette, count2 - 1);
                textRect = rbjbe(input, labelFont);
                labels.Add(new SeriesLabel(input, RectangleRd.Empty, false));
                labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), labelFont,
                        labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                        ref labels[labels.Count - 1].m_rectTextMeasured));
            }

            // Each frame edge is pushed half a border width outward so the stroke lies around the
            // bands, not over them. The extra 1 in width and height makes the clip cover the last
            // pixel row and column.
            var frameTopEdge = frameTop - iBorderWidth / 2f;
            var frameLeft = scaleX - iBorderWidth / 2f;
            var frameRight = scaleX + scaleSizeDim2 + iBorderWidth / 2f;
            var frameBottomEdge = frameBottom + iBorderWidth / 2f;
            rectangleRd1 = new RectangleRd(frameLeft, frameTopEdge, frameRight - frameLeft + 1f, frameBottomEdge - frameTopEdge + 1f);
            var rect1 = rectangleRd1;
            // If the frame lies wholly outside the legend content, no border is drawn. The bands
            // and labels above are unaffected.
            if (!ClipToLegendContent(legendBox, ref rect1, false))
                return;
            var rectangleRd5 = m_rd.GetClipRect();
            m_rd.SetClipRect(rect1);
            // The points run along the top edge, right edge, bottom edge and left edge. The
            // horizontal edges extend half a border width past each side so the corners are
            // covered.
            var figParam = m_rd.MakeLineDrawData(new PointFloat[]
                {
                    new PointFloat(frameLeft - iBorderWidth / 2f, frameTopEdge),
                    new PointFloat(frameRight + iBorderWidth / 2f, frameTopEdge),
                    new PointFloat(frameRight, frameTopEdge),
                    new PointFloat(frameRight, frameBottomEdge),
                    new PointFloat(frameLeft - iBorderWidth / 2f, frameBottomEdge),
                    new PointFloat(frameRight + iBorderWidth / 2f, frameBottomEdge),
                    new PointFloat(frameLeft, frameBottomEdge),
                    new PointFloat(frameLeft, frameTopEdge)
                }.ToRenderingType(), true, iBorderWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
                ElvaRo.RenderingDefinitions.LineAntialias.None, scale.m_scaleBorderColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);
            m_rd.DrawWithDrawData(figParam);
            // The draw data is released right after use, and the caller's clip rectangle is
            // restored last.
            global::ElvaRo.RenderingEngine.DrawData.Dispose(figParam);
            m_rd.SetClipRect(rectangleRd5);
        }

        /// <summary>
        /// Picks the scale settings that belong to the legend box type: surface scale for 3D,
        /// intensity scale for XY, and the polar scale. Any other type yields null.
        /// </summary>
        private LegendBoxSurfaces GetLegendBoxScale(LegendBoxBase legendBox)
        {
            LegendBoxSurfaces legendBoxSurfaces = null;
            if (legendBox is LegendBox3D)
                legendBoxSurfaces = (legendBox as LegendBox3D).m_legendBoxSurfaceScale;
            else if (legendBox is LegendBoxXY)
                legendBoxSurfaces = (legendBox as LegendBoxXY).m_legendBoxIntensityScale;
            else if (legendBox is LegendBoxPolar)
                legendBoxSurfaces = (legendBox as LegendBoxPolar).m_scale;
            return legendBoxSurfaces;
        }

        /// <summary>
        /// With FromSurfacePoints, the rectangle is split into ColorSpectrumArray.Length - 1 equal
        /// columns from left to right. Each column is a gradient from one spectrum colour to the
        /// next, e.g. 5 colours over 40 px give four 10 px columns. Other styles use one fill for
        /// the whole rectangle.
        /// </summary>
        private void DrawLegendBoxVerticalScaleFill(SurfaceFillStyle fillStyle, RectangleRd rect, Fill fill, RectangleRd clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                var segmentWidth = rect.Width / (ColorSpectrumArray.Length - 1);
                var x = rect.X;
                for (var index = 0; index < ColorSpectrumArray.Length - 1; ++index)
                {
                    var segmentRect = new RectangleRd(x, rect.Y, segmentWidth, rect.Height);
                    fill.m_color = ColorSpectrumArray[index];
                    fill.m_colorGradient = ColorSpectrumArray[index + 1];
                    FillShape(segmentRect, fill, true, clipRect);
                    x += segmentWidth;
                }
            }
            else
            {
                FillShape(rect, fill, true, clipRect);
            }
        }

        /// <summary>
        /// Horizontal counterpart: rows run from top to bottom. Each row starts from the later
        /// spectrum colour and fades back to the earlier one, so the colour order runs opposite to
        /// the drawing direction.
        /// </summary>
        private void DrawLegendBoxHorizontalScaleFill(SurfaceFillStyle fillStyle, RectangleRd rect, Fill fill, RectangleRd clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                var segmentHeight = rect.Height / (ColorSpectrumArray.Length - 1);
                var segmentY = rect.Y;
                for (var index = 0; index < ColorSpectrumArray.Length - 1; ++index)
                {
                    var segmentRect = new RectangleRd(rect.X, segmentY, rect.Width, segmentHeight);
                    fill.m_color = ColorSpectrumArray[index + 1];
                    fill.m_colorGradient = ColorSpectrumArray[index];
                    FillShape(segmentRect, fill, true, clipRect);
                    segmentY += segmentHeight;
                }
            }
            else
            {
                FillShape(rect, fill, true, clipRect);
            }
        }
    }
}
