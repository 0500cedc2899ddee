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
        /// Draws a vertical colour scale for the legend: one band per palette step, bottom-up
        /// unless reversed, with optional separator strips between bands, value labels beside the
        /// scale that skip any that would overlap, and finally a frame around it. Labels are
        /// appended to labels and labelItems in step order.
        /// </summary>
        private void DrawLegendBoxVerticalScale(int offsetX, int offsetY, int labelGap, object series, bool reversed, double contourLineWidth, ColorRD color, SurfaceFillStyle fillStyle, ValueRangePalette palette, LegendBoxBase legendBox, PointInt position, List<SeriesLabel> labels, List<RectLabelLinear> labelItems)
        {
            LegendBoxSurfaces scale = GetLegendBoxScale(legendBox);
            var labelColor = legendBox.m_colorSeriesValue;
            var labelFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(legendBox.m_fontValueText);
            var sizeDoubleXy = scale.m_sizeGrid;
            var num1 = (float)position.Y + labelGap;
            var num2 = 0.0f;
            float iBorderWidth = scale.m_iScaleBorderWidth;
            float scaleSizeDim2 = scale.m_iScaleSizeDim2;
            float iScaleSizeDim = scale.m_iScaleSizeDim1;
            var num3 = position.X + iBorderWidth;
            var num4 = num1 + iBorderWidth;
            if (series is WaterfallSeries3D)
            {
                var waterfallSeries3D = series as WaterfallSeries3D;
                if ((int)waterfallSeries3D.m_contourLineStyle == 0)
                    num2 = 0.0f;
                else
                    num2 = (float)contourLineWidth;
            }
            else if (series is SurfaceGridSeries3D)
            {
                var surfaceGridSeries3D = series as SurfaceGridSeries3D;
                if ((int)surfaceGridSeries3D.m_contourLineType == 0)
                    num2 = 0.0f;
                else
                    num2 = (float)contourLineWidth;
            }
            else if (series is SurfaceMeshSeries3D)
            {
                var surfaceMeshSeries3D = series as SurfaceMeshSeries3D;
                if ((int)surfaceMeshSeries3D.m_contourLineType == 0)
                    num2 = 0.0f;
                else
                    num2 = (float)contourLineWidth;
            }
            else if (series is IntensitySeriesBase)
            {
                var intensitySeriesBase = series as IntensitySeriesBase;
                if ((int)intensitySeriesBase.m_contourLineType == 0)
                    num2 = 0.0f;
                else
                    num2 = (float)contourLineWidth;
            }
            else if (series is PointLineSeriesPolar)
            {
                num2 = 0.0f;
            }

            // Rounds the separator thickness to whole pixels so band positions stay integral; for
            // example, 1.4 becomes 1 and 1.6 becomes 2.
            num2 = (int)(num2 + 0.5f);
            // When not reversed, drawing starts at the bottom edge and walks upwards, so the
            // cursor is first moved to the bottom of the scale.
            if (!reversed)
                num4 += iScaleSizeDim;
            var num6 = offsetX + num3;
            var count1 = palette.m_listSteps?.Count ?? 0;
            // Rebuilds the derived step lists when either is missing or its length no longer
            // matches the step list, so later indexing by step stays in range.
            if (palette.rblhf == null || palette.rblhf.Count != count1 || palette.rblhg == null || palette.rblhg.Count != count1)
                palette.rblhk();
            var steps = palette.rblhg;
            var count2 = steps.Count;
            // An empty palette draws nothing, not even the frame.
            if (1 > count2)
                return;
            // Usable band height is the scale length minus one separator between each pair of
            // bands; for example, 200 px with 5 steps and a 2 px separator leaves 200 - 4*2 = 192
            // px.
            var num7 = (double)iScaleSizeDim;
            if (0 < count2)
                num7 -= (count2 - 1) * num2;
            string input = string.Empty;
            RectangleRd textRect = RectangleRd.Empty;
            // Separators that consume the whole scale leave no room for bands, so nothing is
            // drawn.
            if (num7 <= 0.0)
                return;
            var num8 = 0.0;
            double num9 = 1.0;
            var num10 = 1.0;
            // Logarithmic spacing is used only when this check passes; otherwise the linear branch
            // is taken even in logarithmic mode.
            var flag = palette.rblhl();
            var showMode = palette.m_LegendLabelShowMode;
            // The first band spans from the palette minimum to the first step's maximum, in
            // proportion to the full range. For a linear range of 0..100 with the first step
            // ending at 25 and 192 px usable, it gets 48 px.
            if (showMode == LegendLabelShowMode.ValueDependedLogarithmical && flag)
            {
                num9 = Math.Log(steps[count2 - 1].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0);
                num10 = Math.Abs(Math.Log(steps[0].m_dMaxValue, 2.0) - Math.Log(palette.m_dMinValue, 2.0));
                num8 = num7 * num10 / num9;
            }
            else if (showMode == LegendLabelShowMode.EquidistantAllocation)
            {
                num8 = num7 / count2;
            }
            else
            {
                num9 = steps[count2 - 1].m_dMaxValue - palette.m_dMinValue;
                num10 = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
                num8 = num7 * num10 / num9;
            }

            // Bands are drawn at whole-pixel heights and the fractional remainder is carried into
            // the next band, so the bands together still fill the usable height without drift.
            var num11 = (int)num8;
            num8 -= num11;
            if (!reversed)
                num4 -= num11;
            var num12 = offsetY + num4 + num11;
            float num13 = offsetY + num1;
            // The first band's rectangle is also stored, truncated to integers, on the XY view.
            var rectangleRd1 = new RectangleRd(num6, (float)(offsetY + num4), scaleSizeDim2, num11);
            m_viewXY.rblup = new RectangleRd((float)(int)rectangleRd1.X, (float)(int)rectangleRd1.Y,
                (float)(int)rectangleRd1.Width, (float)(int)rectangleRd1.Height);
            var fill = GetSurfaceFill(fillStyle, palette, steps, color, 0, false, reversed);
            var width = (float)sizeDoubleXy.Width;
            var height = (float)sizeDoubleXy.Height;
            var rect = rectangleRd1;
            // Drawing is clipped to the part of the band inside the legend box; a band fully
            // outside is skipped, but the cursor still advances.
            if (ClipToLegendContent(legendBox, ref rect, false))
            {
                DrawLegendBoxVerticalScaleFill(fillStyle, rectangleRd1, fill, rect);
                // Saves the current clip, narrows it to the band for the contour overlay, then
                // restores it, so later drawing is not clipped to this band.
                var rectangleRd2 = m_rd.GetClipRect();
                m_rd.SetClipRect(rect);
                DrawWireframeLegendBoxVertical(series, num6, offsetY + num4 + num11, width, height, scaleSizeDim2, num11 - 1f, steps, 0,
                    reversed);
                m_rd.SetClipRect(rectangleRd2);
            }

            // The separator after the first band takes its colour from step 0. In reversed layout
            // the cursor first skips past the band, then past the separator.
            if (0.0f < num2)
            {
                if (!reversed)
                    num4 -= num2;
                else
                    num4 += num11;
                rectangleRd1 = new RectangleRd((float)(int)num6, (float)(int)(offsetY + num4), scaleSizeDim2,
                    num2);
                fill.m_color = GetLegendMarkerColor(series, steps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                var rectangleRd2 = new RectangleRd(rectangleRd1.X, rectangleRd1.Y, rectangleRd1.Width,
                    rectangleRd1.Height);
                if (ClipToLegendContent(legendBox, ref rectangleRd2, false))
                    FillShape(rectangleRd1, fill, true, rectangleRd2);
                if (reversed)
                    num4 += num2;
            }
            else if (reversed)
            {
                num4 += num11;
            }

            // The minimum-value label (index -1) sits at the scale's start edge: the bottom
            // normally, the top when reversed. It is only added when the palette asks for it.
            input = taweo.rblma(series, palette, -1);
            var num14 = num6 + scaleSizeDim2 + labelGap + iBorderWidth;
            float num15 = 0f;
            if (!string.IsNullOrEmpty(input))
            {
                textRect = rbjbe(input, labelFont);
                num15 = offsetY + num1 + iScaleSizeDim + iBorderWidth;
                if (reversed)
                    num15 = offsetY + num1 + iBorderWidth;
                textRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)num14, (int)num15);
                if (palette.m_bShowMinValueLegendLabel)
                {
                    labels.Add(new SeriesLabel(input, textRect, false));
                    labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(num14, num15), labelFont,
                            labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                            ref labels[labels.Count - 1].m_rectTextMeasured));
                }
            }

            // Each later band's height is its share of the value range. The fractional parts
            // accumulate in num8, and whenever they reach a full pixel the band grows by one; for
            // example, heights 10.4, 10.4, 10.4 become 10, 10, 11.
            for (var index = 1; index < count2; ++index)
            {
                double num16;
                if (palette.m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical && flag)
                {
                    num10 = Math.Log(steps[index].m_dMaxValue, 2.0) - Math.Log(steps[index - 1].m_dMaxValue, 2.0);
                    num16 = num10 * num7 / num9;
                }
                else if (palette.m_LegendLabelShowMode == LegendLabelShowMode.EquidistantAllocation)
                {
                    num16 = num7 / count2;
                }
                else
                {
                    num10 = steps[index].m_dMaxValue - steps[index - 1].m_dMaxValue;
                    num16 = num10 * num7 / num9;
                }

                var num17 = (int)num16;
                var num18 = num16 - num17;
                num8 = num8 + num18;
                if (1.0 <= num8)
                {
                    ++num17;
                    num8 -= 1.0;
                }

                if (!reversed)
                    num4 -= num17;
                num15 = offsetY + num4;
                rectangleRd1 = new RectangleRd(num6, num15, scaleSizeDim2, num17);
                // Each band gets a fresh fill, and the previous one is disposed first so only one
                // is alive at a time.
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
                    DrawWireframeLegendBoxVertical(series, num6, num15 + num17, width, height, scaleSizeDim2, (float)num17, steps, index, reversed);
                    m_rd.SetClipRect(rectangleRd3);
                }

                if (!reversed)
                    num4 -= (int)num2;
                else
                    num4 += num17;
                num15 = offsetY + num4;
                // No separator is drawn after the last band here; the closing separator at the
                // scale's end is drawn after the loop.
                if (0.0 < num2 && index < count2 - 1)
                {
                    rectangleRd1 = new RectangleRd((float)(int)num6, (float)(int)num15, scaleSizeDim2, num2);
                    fill.m_color = GetLegendMarkerColor(series, steps, index);
                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    var rectangleRd3 = new RectangleRd(rectangleRd1.X, rectangleRd1.Y, rectangleRd1.Width,
                        rectangleRd1.Height);
                    if (ClipToLegendContent(legendBox, ref rectangleRd3, false))
                        FillShape(rectangleRd1, fill, true, rectangleRd3);
                }

                num15 = offsetY + num4;
                // Label index-1 marks the boundary between band index-1 and band index. It is
                // centred on the separator between them.
                input = taweo.rblma(series, palette, index - 1);
                textRect = rbjbe(input, labelFont);
                if (!reversed)
                    num15 += num2 + num17 + num2 / 2f;
                else
                    num15 += -num17 + num2 / 2f;
                textRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)num14, (int)num15);
                // Inner boundary labels are added only when they do not overlap a label already
                // placed, and only when the step allows it.
                if (index < count2 - 1 && !Intersect(labels, textRect))
                {
                    if (steps[index - 1].m_bShowLegendLabel)
                    {
                        labels.Add(new SeriesLabel(input, textRect, false));
                        labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(num14, num15), labelFont,
                                labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                                ref labels[labels.Count - 1].m_rectTextMeasured));
                    }
                }
                else if (index == count2 - 1)
                {
                    var maxLabel = taweo.rblma(series, palette, count2 - 1);
                    var rectangleRd3 = rbjbe(maxLabel, labelFont);
                    var num19 = offsetY + num1 + labelGap;
                    var num20 = reversed ? num19 + rectangleRd3.Height / 2f : num19 - rectangleRd3.Height / 2f;
                    rectangleRd3.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)num14, (int)num20);
                    if (steps[index - 1].m_bShowLegendLabel && !Intersect(labels, textRect) &&
                        !Intersect(new List<SeriesLabel> { new SeriesLabel(input, textRect, false) }, rectangleRd3))
                    {
                        labels.Add(new SeriesLabel(input, textRect, false));
                        labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(num14, num15), labelFont,
                                labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                                ref labels[labels.Count - 1].m_rectTextMeasured));
                    }
                }

                if (reversed)
                    num4 += (int)num2;
            }

            // The closing separator sits at the far end of the scale and uses the last step's
            // colour.
            if (0.0 < num2 && 0 < count2)
            {
                rectangleRd1 = !reversed
                    ? new RectangleRd((float)(int)num6, offsetY + num1, scaleSizeDim2, num2)
                    : new RectangleRd((float)(int)num6, offsetY + num1 + iScaleSizeDim, scaleSizeDim2, num2);
                fill.m_color = GetLegendMarkerColor(series, steps, count2 - 1);
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                fill.m_enumGradientFillType = GradientFill.Solid;
                var rectangleRd3 = new RectangleRd(rectangleRd1.X, rectangleRd1.Y, rectangleRd1.Width,
                    rectangleRd1.Height);
                if (ClipToLegendContent(legendBox, ref rectangleRd3, false))
                    FillShape(rectangleRd1, fill, true, rectangleRd3);
            }

            // Disposes the last fill, which is still alive after the loop and the closing
            // separator.
            if (fill != null)
            {
                fill.Dispose();
                fill = null;
            }

            // Takes the frame's far edge from the last rectangle drawn, whether band or closing
            // separator; the near edge is the bottom-edge cursor fixed earlier.
            if (!reversed)
            {
                num13 = rectangleRd1.Y;
                num15 = num13;
            }
            else
            {
                num13 += iBorderWidth;
                num12 = rectangleRd1.Y + rectangleRd1.Height;
                num15 = num12;
            }

            if (steps[count2 - 1].m_bShowLegendLabel)
            {
                input = taweo.rblma(series, palette, count2 - 1);
                textRect = rbjbe(input, labelFont);
                // The maximum label is registered with an empty rectangle, so it never takes part
                // in the overlap tests of labels placed after it.
                labels.Add(new SeriesLabel(input, RectangleRd.Empty, false));
                labelItems.Add(new RectLabelLinear(scale, null, input, new ElvaRo.RenderingDefinitions.PointFloat(num14, num15), labelFont,
                        labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Center, 0.0,
                        ref labels[labels.Count - 1].m_rectTextMeasured));
            }

            // The frame rectangle is grown by half the border width on each side so the stroked
            // line is centred on the scale edges.
            var num21 = num13 - iBorderWidth / 2f;
            var num22 = num6 - iBorderWidth / 2f;
            var num23 = num6 + scaleSizeDim2 + iBorderWidth / 2f;
            var num24 = num12 + iBorderWidth / 2f;
            rectangleRd1 = new RectangleRd(num22, num21, num23 - num22 + 1f, num24 - num21 + 1f);
            var rect1 = rectangleRd1;
            if (!ClipToLegendContent(legendBox, ref rect1, false))
                return;
            var rectangleRd5 = m_rd.GetClipRect();
            m_rd.SetClipRect(rect1);
            // Corner points are pushed out by half the border width along the horizontal edges so
            // the thick strokes close the corners without gaps.
            var figParam = m_rd.MakeLineDrawData(new PointFloat[]
                {
                    new PointFloat(num22 - iBorderWidth / 2f, num21),
                    new PointFloat(num23 + iBorderWidth / 2f, num21),
                    new PointFloat(num23, num21),
                    new PointFloat(num23, num24),
                    new PointFloat(num22 - iBorderWidth / 2f, num24),
                    new PointFloat(num23 + iBorderWidth / 2f, num24),
                    new PointFloat(num22, num24),
                    new PointFloat(num22, num21)
                }.ToRenderingType(), true, iBorderWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1,
                ElvaRo.RenderingDefinitions.LineAntialias.None, scale.m_scaleBorderColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);
            m_rd.DrawWithDrawData(figParam);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(figParam);
            m_rd.SetClipRect(rectangleRd5);
        }

        /// <summary>
        /// Returns the scale settings for the legend box type, or null for any other type; the
        /// caller dereferences the result without a check.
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

        private void DrawLegendBoxVerticalScaleFill(SurfaceFillStyle fillStyle, RectangleRd rect, Fill fill, RectangleRd clipRect)
        {
            // For this fill style the band is split into equal horizontal segments, each a
            // gradient between neighbouring spectrum colours, so the spectrum must hold at least
            // two entries.
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                var num1 = rect.Width / (ColorSpectrumArray.Length - 1);
                var x = rect.X;
                for (var index = 0; index < ColorSpectrumArray.Length - 1; ++index)
                {
                    var segmentRect = new RectangleRd(x, rect.Y, num1, rect.Height);
                    fill.m_color = ColorSpectrumArray[index];
                    fill.m_colorGradient = ColorSpectrumArray[index + 1];
                    FillShape(segmentRect, fill, true, clipRect);
                    x += num1;
                }
            }
            else
            {
                FillShape(rect, fill, true, clipRect);
            }
        }

        /// <summary>
        /// Vertical counterpart: segments run top to bottom with the gradient ends swapped, so
        /// higher colours appear above lower ones.
        /// </summary>
        private void DrawLegendBoxHorizontalScaleFill(SurfaceFillStyle fillStyle, RectangleRd rect, Fill fill, RectangleRd clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                var num1 = rect.Height / (ColorSpectrumArray.Length - 1);
                var num2 = rect.Y;
                for (var index = 0; index < ColorSpectrumArray.Length - 1; ++index)
                {
                    var segmentRect = new RectangleRd(rect.X, num2, rect.Width, num1);
                    fill.m_color = ColorSpectrumArray[index + 1];
                    fill.m_colorGradient = ColorSpectrumArray[index];
                    FillShape(segmentRect, fill, true, clipRect);
                    num2 += num1;
                }
            }
            else
            {
                FillShape(rect, fill, true, clipRect);
            }
        }
    }
}
