/*
 * Draws the colour scale of a surface-type legend: palette steps become stacked coloured bands
 * with optional thin gap bands, wireframe or dot previews, value labels and a border frame.
 * Draw3DSurfaceLegend walks the palette steps from the low-value end, sizing bands in whole
 * pixels. For each band it fills the rectangle with FillLegendScaleRect and overlays the series
 * wireframe through DrawLegendWireframe, which picks CreateLegendWireframe,
 * CreatePalettedWireframe or CreateSourcePointColoredWireframe. Every drawing step first passes
 * its rectangle to AltLegendBoxXY_CalcIntersectedRect, and the renderer clip is set around the
 * draw and restored afterwards. Label rectangles collected in a shared list feed Intersect, which
 * drops labels that would overlap ones already placed.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Linq;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using System.ComponentModel.Design;
using System.Drawing;
using Rectangle = System.Drawing.Rectangle;
using System.Drawing.Imaging;
using System.Collections.Concurrent;

using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using PolygonFillObject3D = global::RenderPrimitive;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region LightningChart CONSTRUCTOR ETC

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener,
    IChartNode, IChartNodeInt

    {

        #region LightningChart FIELDS, PROPERTIES

        #endregion


        #region LightningChart METHODS, FUNCTIONS

        #region LightningChart Draw3D

        /// <summary>
        /// Lays out one series' palette scale inside legendBox at position, shifted by
        /// offsetX/offsetY, and appends its value labels to labelRects and labels rather than
        /// drawing text itself. When reversed is false the bands grow upward from the bottom of the
        /// scale, so step 0 (lowest values) is at the bottom. When reversed is true they grow
        /// downward from the top. Returns early, drawing nothing, when the palette has no steps or
        /// when the gaps leave no height for the bands.
        /// </summary>
        private void Draw3DSurfaceLegend(int offsetX, int offsetY, int margin,
            Object series, bool reversed, double bandGapWidth, ColorRD baseColor, SurfaceFillStyle fillStyle,
            ValueRangePalette palette, LegendBoxBase legendBox, PointInt position, List<TextWithDimensions> labelRects, List<BatchTextDrawItem> labels)
        {
            LegendBoxSurfaces legendBoxSurfaces = GetSurfaceScaleLegend(legendBox);
            ColorRD textColor = legendBox.mtxfv;
            SharedFont font = legendBox.m_fontValueText;
            int scaleBorderWidth = legendBoxSurfaces.m_iScaleBorderWidth;
            SizeDoubleXY sizeGrid = legendBoxSurfaces.m_sizeGrid;
            // Vertical layout starts at the legend position plus the margin. The border width is
            // added again below so that bands sit inside the frame drawn at the end.
            float scaleTop = (float)(position.Y + margin);
            float bandGap = (float)bandGapWidth;
            float borderWidth = scaleBorderWidth;
            float scaleWidth = legendBoxSurfaces.m_iScaleSizeDim2;
            float scaleHeight = legendBoxSurfaces.m_iScaleSizeDim1;
            float scaleLeft = position.X + borderWidth;
            float bandY = scaleTop + borderWidth;
            // For the four series kinds checked here, the bandGapWidth argument is replaced: the
            // gap is 1 pixel when the series has a nonzero contour line style or type, otherwise
            // 0. Any other series keeps the passed width.
            if (series is WaterfallSeries3D)
            {
                bandGap = ((series as WaterfallSeries3D).m_contourLineStyle != 0) ? 1f : 0f;
            }
            else if (series is SurfaceGridSeries3D)
            {
                bandGap = ((series as SurfaceGridSeries3D).m_contourLineType != 0) ? 1f : 0f;
            }
            else if (series is SurfaceMeshSeries3D)
            {
                bandGap = ((series as SurfaceMeshSeries3D).m_contourLineType != 0) ? 1f : 0f;
            }
            else if (series is IntensitySeriesBase)
            {
                bandGap = ((series as IntensitySeriesBase).m_contourLineType != 0) ? 1f : 0f;
            }
            // Without reversal, bandY starts at the bottom edge of the scale, and each band's
            // height is subtracted before it is drawn.
            if (!reversed)
            {
                bandY += scaleHeight;
            }
            float scaleX = offsetX + scaleLeft;
            // The step list rblhf is compared with m_listSteps (a null list counts as 0 steps),
            // and palette.rblhk() is called when the two counts differ, before rblhf is read as
            // the step list.
            if (palette.rblhf.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
            {
                palette.rblhk();
            }
            List<PaletteStep> steps = palette.rblhf;
            int count = steps.Count;
            if (count < 1)
            {
                return;
            }
            // Total value range from the palette minimum to the last step's maximum. For example,
            // a minimum of 0 and step maxima 10, 20, 30 give 30.
            double valueSpan = steps[count - 1].m_dMaxValue - palette.m_dMinValue;
            // Gaps sit only between bands, so count-1 of them are taken off. For example, a
            // 200-pixel scale with 5 steps and a 1-pixel gap leaves 196 pixels for the bands.
            double availableHeight = scaleHeight - (count - 1) * bandGap;
            string labelText = "";
            RectangleRD labelRect = RectangleRD.Empty;
            // The gaps can use up the whole scale, for example 10 steps with 1-pixel gaps on a
            // 9-pixel scale. Nothing is drawn then.
            if (availableHeight <= 0.0)
            {
                return;
            }
            // The first band's height is truncated to whole pixels, and the dropped fraction is
            // kept in remainder. Later bands add their own fractions to it and take one extra
            // pixel each time the sum reaches 1, so the heights add up to availableHeight.
            double remainder = 0.0;
            double stepSpan = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
            remainder = availableHeight * stepSpan / valueSpan;
            float bandHeight = (int)(availableHeight * stepSpan / valueSpan);
            remainder -= bandHeight;
            if (!reversed)
            {
                bandY -= bandHeight;
            }
            // frameBottom is the bottom edge of the first band. It is used for the frame when not
            // reversed, and the reversed branch after the loop replaces it.
            float frameBottom = offsetY + bandY + bandHeight;
            float frameTop = offsetY + scaleTop;


            // Band rectangles are truncated to integer coordinates so neighbouring bands meet on
            // whole pixels.
            RectangleRD bandRect = new RectangleRD((float)(int)scaleX, (float)(int)(offsetY + bandY), (float)(int)scaleWidth, (float)(int)bandHeight);
            // The fill for step 0. The same variable is disposed and recreated for each later
            // step, changed for gap bands, and disposed after the frame is drawn.
            Fill fill = CreateScaleCellFill(fillStyle, palette, steps, baseColor, 0, false, reversed);
            float gridWidth = (float)sizeGrid.Width;
            float gridHeight = (float)sizeGrid.Height;
            
            RectangleRD clipRect = bandRect;
            // AltLegendBoxXY_CalcIntersectedRect gets the rectangle by ref and may change it. Drawing happens only when it
            // returns true, and the changed rectangle is the one used as the clip.
            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
            {
                // The truncated intersection is stored in m_viewXY.m_drawRoundGraphRectInside
                // before filling, and FillRectangle is called with its graph-clip flag set. The
                // renderer clip, by contrast, gets the unrounded clipRect around the wireframe
                // draw and is restored right after.
                RectangleRD clipRectInt = new RectangleRD((float)(int)clipRect.X, (float)(int)clipRect.Y, (float)(int)clipRect.Width, (float)(int)clipRect.Height);
                m_viewXY.m_drawRoundGraphRectInside = clipRectInt;
                FillLegendScaleRect(fillStyle, bandRect, fill, clipRectInt);
                RectangleRD oldClip = this.m_rdGDI.GetClipRect();
                this.m_rdGDI.SetClipRect(clipRect);
                // The wireframe is drawn from the band's bottom edge, one pixel shorter than the
                // band.
                DrawLegendWireframe(series, scaleX, offsetY + bandY + bandHeight, gridWidth, gridHeight, scaleWidth, bandHeight - 1f, steps, 0, reversed);
                this.m_rdGDI.SetClipRect(oldClip);
            }
            // Draw thin band, if needed
            if (0f < bandGap)
            {
                // The gap band goes above the first band when not reversed. When reversed it goes
                // below it, so bandY first moves past the band's height.
                if (!reversed)
                {
                    bandY -= bandGap;
                }
                else
                {
                    bandY += bandHeight;
                }
                bandRect = new RectangleRD((float)(int)scaleX, (float)(int)(offsetY + bandY), (float)(int)scaleWidth, (float)(int)bandGap);
                // The gap band reuses the step fill, switched to a solid ColorOnly fill in the
                // step's nominal colour. This is why the fill is recreated for the next band.
                fill.m_color = GetNominalColor(series, steps, 0);
                fill.m_enumGradientFillType = GradientFill.Solid;
                fill.m_enumStyle = RectFillStyle.ColorOnly;
                clipRect = new RectangleRD(bandRect.X, bandRect.Y, bandRect.Width, bandRect.Height);
                if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
                {
                    // The graph rectangle is replaced only while the gap is filled and is then
                    // restored.
                    RectangleRD oldViewRect = m_viewXY.m_drawRoundGraphRectInside;
                    m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)(int)clipRect.X, (float)(int)clipRect.Y, (float)(int)clipRect.Width, (float)(int)clipRect.Height);
                    FillRectangle(bandRect, fill, true);
                    m_viewXY.m_drawRoundGraphRectInside = oldViewRect;
                }
                // When reversed, bandY moves past the gap so the next band starts below it.
                if (reversed)
                {
                    bandY += bandGap;
                }
            }
            else if (reversed)
            {
                // When reversed with no gap, bandY only needs to move past the first band.
                bandY += bandHeight;
            }
            // End draw the thin band
            labelText = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, -1);
            labelRect = amxcp(labelText, font);
            // All labels share this x, to the right of the scale past the margin and border.
            float labelX = scaleX + scaleWidth + margin + borderWidth;
            float labelY = offsetY + scaleTop + scaleHeight + borderWidth;
            if (reversed)
            {
                labelY = offsetY + scaleTop + borderWidth;
            }
            labelRect.Location = new PointFloat((int)labelX, (int)labelY).RDConv();
            // The minimum label is recorded in labelRects, so later labels are checked against it,
            // only when m_bShowMinValueLegendLabel is set. When the flag is off, nothing is
            // recorded for it.
            if (palette.m_bShowMinValueLegendLabel)
            {
                labelRects.Add(new TextWithDimensions(labelText, labelRect, false));
                // The draw item gets the m_rectTextMeasured field of the entry just added to
                // labelRects by ref, tying the item to that entry.
                labels.Add(new BatchTextDrawItem(legendBoxSurfaces, null, labelText, new PointFloat(labelX, labelY).RDConv(), font, textColor, ElvaRo.RenderingDefinitions.Alignment.Far,
                    ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured));
            }
            // End Label 0

            for (int i = 1; i < count; i++)
            {
                // A step's value span is the distance between its maximum and the previous step's
                // maximum. The pixel height is that span's share of availableHeight.
                stepSpan = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
                double exactHeight = stepSpan * availableHeight / valueSpan;
                bandHeight = (int)exactHeight;
                exactHeight -= bandHeight;

                // Continuing the example of 100 pixels, a 30-unit range and three 10-unit steps:
                // the first band gets 33 (remainder 0.33), the second 33 (0.67), and the third 33
                // plus 1 once the remainder reaches 1.0, for a total of 100.
                remainder += exactHeight;
                if (1.0 <= remainder)
                {
                    bandHeight += 1f;
                    remainder -= 1.0;
                }
                if (!reversed)
                {
                    bandY -= bandHeight;
                }
                float stepY = offsetY + bandY;
                bandRect = new RectangleRD((float)(int)scaleX, (float)(int)stepY, (float)(int)scaleWidth, (float)(int)bandHeight);
                // The previous step's fill is disposed before this step's fill replaces it.
                if (fill != null)
                {
                    fill.Dispose();
                }
                fill = CreateScaleCellFill(fillStyle, palette, steps, baseColor, i, false, reversed);

                clipRect = bandRect;
                if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
                {
                    RectangleRD stepClipRectInt = new RectangleRD((float)(int)clipRect.X, (float)(int)clipRect.Y, (float)(int)clipRect.Width, (float)(int)clipRect.Height);
                    m_viewXY.m_drawRoundGraphRectInside = stepClipRectInt;
                    FillLegendScaleRect(fillStyle, bandRect, fill, stepClipRectInt);
                    RectangleRD stepOldClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(clipRect);
                    // As for the first band, the wireframe is clipped to the band's intersected
                    // rectangle and the earlier renderer clip is restored.
                    DrawLegendWireframe(series, scaleX, stepY + bandHeight, gridWidth, gridHeight, scaleWidth, bandHeight - 1f, steps, i, reversed);
                    m_rdGDI.SetClipRect(stepOldClip);
                }
                // Moves bandY past this band: upward by the gap when not reversed (the band height
                // was subtracted earlier), downward by the band height when reversed.
                if (!reversed)
                {
                    bandY -= bandGap;
                }
                else
                {
                    bandY += bandHeight;
                }
                stepY = offsetY + bandY;
                // No gap band follows the last step, so the scale ends on a coloured band.
                if (0f < bandGap && i < count - 1)
                {
                    bandRect = new RectangleRD((float)(int)scaleX, (float)(int)stepY, (float)(int)scaleWidth, (float)(int)bandGap);
                    fill.m_color = GetNominalColor(series, steps, i);

                    fill.m_enumStyle = RectFillStyle.ColorOnly;
                    fill.m_enumGradientFillType = GradientFill.Solid;
                    clipRect = new RectangleRD(bandRect.X, bandRect.Y, bandRect.Width, bandRect.Height);
                    if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
                    {
                        RectangleRD stepOldViewRect = m_viewXY.m_drawRoundGraphRectInside;
                        m_viewXY.m_drawRoundGraphRectInside = new RectangleRD((float)(int)clipRect.X, (float)(int)clipRect.Y, (float)(int)clipRect.Width, (float)(int)clipRect.Height);
                        FillRectangle(bandRect, fill, true);
                        m_viewXY.m_drawRoundGraphRectInside = stepOldViewRect;
                    }
                }
                stepY = offsetY + bandY;

                // The label for step i-1's maximum goes at the boundary between band i-1 and band
                // i. Each step's label is therefore placed while the next band is drawn.
                labelText = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, i - 1);
                labelRect = amxcp(labelText, font);
                // Not reversed: bandY is now the top of the gap above band i, so adding gap, band
                // height and half a gap lands on the boundary below band i. Reversed: bandY is the
                // bottom of band i, so the band height is taken back off.
                if (!reversed)
                {
                    stepY += bandGap + bandHeight + bandGap / 2f;
                }
                else
                {
                    stepY += -bandHeight + bandGap / 2f;
                }
                labelRect.Location = new PointFloat((int)labelX, (int)stepY).RDConv();
                // A boundary label is skipped when it would overlap a label already in labelRects.
                // This applies to every step except the last.
                if (i < count - 1 && !Intersect(labelRects, labelRect))
                {
                    // Whether the label is shown is governed by the flag of step i-1, whose
                    // maximum it shows.
                    if (steps[i - 1].m_bShowLegendLabel)
                    {
                        labelRects.Add(new TextWithDimensions(labelText, labelRect, false));
                        BatchTextDrawItem labelInfo = new BatchTextDrawItem(legendBoxSurfaces, null,
                            labelText, new PointFloat(labelX, stepY).RDConv(), font, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured);
                        labelInfo.m_rectFTextMeasured = amxcp(labelText, font);
                        labels.Add(labelInfo);
                    }
                }
                else if (i == count - 1)
                {
                    // For the last step, the final label's rectangle is computed near the scale
                    // top (plus margin), shifted by half the text height: down when reversed, up
                    // otherwise.
                    string lastLabelText = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
                    RectangleRD lastLabelRect = amxcp(lastLabelText, font);
                    float lastLabelY = offsetY + scaleTop + margin;
                    if (reversed)
                    {
                        lastLabelY += lastLabelRect.Height / 2f;
                    }
                    else
                    {
                        lastLabelY -= lastLabelRect.Height / 2f;
                    }
                    lastLabelRect.Location = new PointFloat((int)labelX, (int)lastLabelY).RDConv();
                    // The boundary label for the last step is added only if the last step's label
                    // is enabled, the label does not overlap earlier labels, and it does not
                    // overlap the final label's rectangle. The one-item list previousLabel exists
                    // only to run Intersect against that single rectangle.
                    if (steps[count - 1].m_bShowLegendLabel && !Intersect(labelRects, labelRect))
                    {
                        List<TextWithDimensions> previousLabel = new List<TextWithDimensions>();
                        previousLabel.Add(new TextWithDimensions(labelText, labelRect, false));
                        if (!Intersect(previousLabel, lastLabelRect))
                        {
                            labelRects.Add(new TextWithDimensions(labelText, labelRect, false));
                            BatchTextDrawItem labelInfo2 = new BatchTextDrawItem(legendBoxSurfaces, null,
                                labelText, new PointFloat(labelX, stepY).RDConv(), font, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured);
                            labelInfo2.m_rectFTextMeasured = amxcp(labelText, font);
                            labels.Add(labelInfo2);
                        }
                    }
                }
                // When reversed, bandY moves past the gap below the band just drawn.
                if (reversed)
                {
                    bandY += bandGap;
                }
            }
            // The frame spans from the first band to the last band drawn. Not reversed, the last
            // band is at the top, so frameTop comes from it. Reversed, it is at the bottom, so
            // frameBottom comes from it. The final label is placed at that far edge.
            if (!reversed)
            {
                frameTop = bandRect.Y;
                labelY = frameTop;
            }
            else
            {
                frameTop += borderWidth;
                frameBottom = bandRect.Y + bandRect.Height;
                labelY = frameBottom;
            }
            // The final label is added at the frame's far edge whenever the last step's flag is
            // set. Its labelRects entry starts with an empty rectangle, and its m_rectTextMeasured
            // is the field passed by ref to the draw item.
            if (steps[count - 1].m_bShowLegendLabel)
            {
                labelText = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, count - 1);
                labelRect = amxcp(labelText, font);
                labelRects.Add(new TextWithDimensions(labelText, RectangleRD.Empty, false));
                BatchTextDrawItem labelInfo3 = new BatchTextDrawItem(legendBoxSurfaces, null,
                    labelText, new PointFloat(labelX, labelY).RDConv(), font, textColor, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Center, 0.0, ref labelRects[labelRects.Count - 1].m_rectTextMeasured);
                labelInfo3.m_rectFTextMeasured = amxcp(labelText, font);
                labels.Add(labelInfo3);
            }
            // The frame's edges sit half a border width outside the bands, so a line of
            // borderWidth is centred on that edge. The clip rectangle is one pixel wider and
            // taller to keep the far edges.
            float top = frameTop - borderWidth / 2f;
            float left = scaleX - borderWidth / 2f;
            float right = scaleX + scaleWidth + borderWidth / 2f;
            float bottom = frameBottom + borderWidth / 2f;
            clipRect = new RectangleRD(left, top, right - left + 1f, bottom - top + 1f);
            if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref clipRect, true))
            {
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.m_color = legendBoxSurfaces.m_scaleBorderColor;
                lineStyle.m_dWidth = borderWidth;
                lineStyle.m_enumPattern = LinePattern.Solid;
                lineStyle.m_enumAntiAliasing = LineAntialias.None;
                lineStyle.m_lineState = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;

                // The eight points hold the top and bottom edges, widened by half a border width
                // at each end so the corners are covered, and the right and left edges.
                PointFloat[] points = new PointFloat[8]
                {
                    new PointFloat(left - borderWidth / 2f, top),
                    new PointFloat(right + borderWidth / 2f, top),
                    new PointFloat(right, top),
                    new PointFloat(right, bottom),
                    new PointFloat(left - borderWidth / 2f, bottom),
                    new PointFloat(right + borderWidth / 2f, bottom),
                    new PointFloat(left, bottom),
                    new PointFloat(left, top)
                };
                RectangleRD frameOldClip = m_rdGDI.GetClipRect();
                m_rdGDI.SetClipRect(clipRect);
                // The frame is drawn under the intersected clip, and the earlier clip is restored.
                // The line style is disposed after use.
                m_rdGDI.DrawPrimitive(m_rdGDI.CreateLine(points.RDConv(), true, lineStyle, false), true);
                m_rdGDI.SetClipRect(frameOldClip);
                lineStyle.Dispose();
            }

            // Disposes the fill of the last step drawn.
            if (fill != null)
            {
                fill.Dispose();
            }
        }

        /// <summary>
        /// Draws the wireframe preview for one band, given its left x, bottom y, width and height.
        /// The series kind selects which wireframe setting and line style are read. Nothing is
        /// drawn when that setting is zero or the series is of any other kind. The palette being of
        /// Gradient type turns on colour interpolation inside the band.
        /// </summary>
        private void DrawLegendWireframe(Object series, float x, float bottom, float gridWidth, float gridHeight, float width,
            float height, List<PaletteStep> steps, int stepIndex, bool reversed)
        {
            List<PolygonFillObject3D> list = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surfaceGridSeries3D = series as SurfaceGridSeries3D;
                if (surfaceGridSeries3D.m_wireframeType != 0)
                {
                    list = CreateLegendWireframe(x, bottom, width, height, (LineStyle)surfaceGridSeries3D.m_lineStyleWireframe, surfaceGridSeries3D.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceGridSeries3D.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surfaceMeshSeries3D = series as SurfaceMeshSeries3D;
                if (surfaceMeshSeries3D.m_wireframeType != 0)
                {
                    list = CreateLegendWireframe(x, bottom, width, height, (LineStyle)surfaceMeshSeries3D.m_lineStyleWireframe, surfaceMeshSeries3D.m_wireframeType, steps, stepIndex, gridWidth, gridHeight, surfaceMeshSeries3D.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries3D = series as WaterfallSeries3D;
                if (waterfallSeries3D.m_wireframeStyle != 0)
                {
                    // Waterfall series use the overload that takes the waterfall wireframe type.
                    // It receives the grid size twice, once as grid size and once as spacing.
                    list = CreateLegendWireframe(x, bottom, width, height, gridWidth, gridHeight, (LineStyle)waterfallSeries3D.m_lineStyleWireframe, waterfallSeries3D.m_wireframeStyle, steps, stepIndex, gridWidth, gridHeight, waterfallSeries3D.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeriesBase = series as IntensitySeriesBase;
                if (intensitySeriesBase.m_wireframeType != 0)
                {
                    // The intensity wireframe type is converted to the surface wireframe type so
                    // the surface overload can handle it.
                    list = CreateLegendWireframe(x, bottom, width, height, intensitySeriesBase.m_lineStyleWireframe,
                        Extensions.ConversionExtensions.ToWireframeType3D(intensitySeriesBase.m_wireframeType), steps, stepIndex, gridWidth, gridHeight, intensitySeriesBase.m_palette.m_type == PaletteType.Gradient, reversed);
                }
            }
            // A null list means no wireframe is configured. Otherwise each primitive is drawn in
            // list order.
            if (list != null)
            {
                foreach (PolygonFillObject3D item in list)
                {
                    m_rdGDI.DrawPrimitive(item, true);
                }
            }
        }

        /// <summary>
        /// Draws the visibility checkbox only when the legend box shows checkboxes. The series'
        /// anbaz.amzza gets the square even when AltLegendBoxXY_CalcIntersectedRect stops the drawing. Series that are neither
        /// 3D nor XY store nothing and are drawn unchecked.
        /// </summary>
        private void DrawSeriesVisibilityCheckbox(object series, int x, int y, int height, LegendBoxBase legendBox)
        {
            if (legendBox.m_bShowCheckboxes)
            {
                bool isChecked = false;
                int left = x;
                int top = y;
                // Only 3D and XY series have a visibility flag and a stored checkbox rectangle.
                // The rectangle is stored before the intersection test, so it is recorded even
                // when the checkbox is clipped away.
                if (series is SeriesBase3D)
                {
                    isChecked = (series as SeriesBase3D).m_bVisible;
                    (series as SeriesBase3D).m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD(left, top, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxSize);
                }
                else if (series is SeriesBaseXY)
                {
                    isChecked = (series as SeriesBaseXY).m_bVisible;
                    (series as SeriesBaseXY).mtyio.m_rectLegendCheckBox = new RectangleRD(left, top, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxSize);
                }
                // The checkbox is a square of m_iLegendBoxCheckBoxSize pixels. It is drawn at its
                // full position while the clip is narrowed to the intersected part, and the
                // earlier clip is restored after.
                RectangleRD checkboxRect = new RectangleRD(left, top, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxSize);
                if (AltLegendBoxXY_CalcIntersectedRect(legendBox, ref checkboxRect, true))
                {
                    RectangleRD oldClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(checkboxRect);
                    m_rdGDI.DrawCheckBox(left, top, legendBox.m_iLegendBoxCheckBoxSize, legendBox.m_iLegendBoxCheckBoxBorderWidth, isChecked, legendBox.m_colorCheckBox, legendBox.m_colorCheckMark);
                    m_rdGDI.SetClipRect(oldClip);
                }
            }
        }

        /// <summary>
        /// Builds wireframe or dot primitives for a surface wireframe type, working on a private
        /// copy of the series' line style. The copy is always mitered and is disposed before
        /// returning. Unlisted enum values and None return null.
        /// </summary>
        private List<PolygonFillObject3D> CreateLegendWireframe(float x, float bottom, float width, float height, LineStyle wireframeLineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, float gridWidth, float gridHeight, bool gradient, bool reversed)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.m_color = wireframeLineStyle.m_color;
            lineStyle.m_enumPattern = wireframeLineStyle.m_enumPattern;
            lineStyle.m_lineState = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
            lineStyle.m_dWidth = wireframeLineStyle.m_dWidth;
            // For WireframePalettedByY the copy takes this step's colour, provided stepIndex is
            // inside the step list.
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < steps.Count)
            {
                lineStyle.m_color = steps[stepIndex].m_color;
            }
            List<PolygonFillObject3D> list = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    // Plain dots are built by amydp with gradient forced off. The paletted dot
                    // types pass the caller's gradient flag. The dot area's width is reduced by
                    // half a grid cell.
                    list = amydp(false, x, bottom - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.m_color, steps, stepIndex, false, reversed);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    list = amydp(false, x, bottom - height, gridWidth, gridHeight, width - gridWidth / 2f, height, wireframeType, lineStyle.m_color, steps, stepIndex, gradient, reversed);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    // Source-point-coloured dots are built by amydo, which takes the grid size
                    // after the width and height.
                    list = amydo(false, x, bottom - height, width - gridWidth / 2f, height, gridWidth, gridHeight);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    // All three line wireframe types go through CreatePalettedWireframe, which
                    // tells them apart by wireframeType.
                    list = CreatePalettedWireframe(x, bottom, width, height, gridWidth, gridHeight, wireframeType, steps, stepIndex, lineStyle, gradient, reversed);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    list = CreateSourcePointColoredWireframe(x, bottom, width, height, gridWidth, gridHeight, wireframeType, lineStyle);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            lineStyle.Dispose();
            return list;
        }

        /// <summary>
        /// Waterfall version of the wireframe builder. It maps each waterfall wireframe type to the
        /// matching surface type and otherwise behaves like the surface overload. Any waterfall
        /// type not listed in the switch returns null.
        /// </summary>
        private List<PolygonFillObject3D> CreateLegendWireframe(float x, float bottom, float width, float height, float gridWidth, float gridHeight, LineStyle wireframeLineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, float spacingX, float spacingY, bool gradient, bool reversed)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.m_color = wireframeLineStyle.m_color;
            lineStyle.m_enumPattern = wireframeLineStyle.m_enumPattern;
            lineStyle.m_lineState = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
            lineStyle.m_dWidth = wireframeLineStyle.m_dWidth;
            // The paletted-by-Y case indexes steps by stepIndex directly, with no range check as
            // in the surface overload.
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                lineStyle.m_color = steps[stepIndex].m_color;
            }
            List<PolygonFillObject3D> list = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    list = CreatePalettedWireframe(x, bottom, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient, reversed);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    list = CreatePalettedWireframe(x, bottom, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient, reversed);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    list = CreateSourcePointColoredWireframe(x, bottom, width, height, gridWidth, gridHeight, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
                    break;
            }
            lineStyle.Dispose();
            return list;
        }

        /// <summary>
        /// Builds a grid whose colour runs across the band's width through ColorSpectrumArray,
        /// independent of the palette. Vertical lines are spaced stepX apart, and horizontal lines
        /// stepY apart from the bottom upward. Every line gets its own LineStyle, copied from the
        /// wireframe style except for the colour, and disposed once the primitive is created.
        /// </summary>
        private List<PolygonFillObject3D> CreateSourcePointColoredWireframe(float x, float bottom, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle wireframeLineStyle)
        {
            // Draw full wireframe
            List<PolygonFillObject3D> list = new List<PolygonFillObject3D>();
            ColorRD startColor = ColorRD.Red;
            ColorRD endColor = ColorRD.Violet;
            // The grid is drawn one pixel above the passed bottom edge.
            bottom -= 1f;

            // The width is split into colorCount-1 equal segments, each running between two
            // neighbouring spectrum colours. For example, with a 60-pixel width and 7 colours,
            // each segment is 10 pixels.
            int colorCount = ColorSpectrumArray.Length;
            float segmentWidth = width / (colorCount - 1);
            float segmentStart = x;
            int colorIndex = 0;
            PointFloat point = new PointFloat();
            PointFloat point2 = new PointFloat();
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                // When x passes the end of the current segment, the segment start moves one
                // segment right and the colour pair advances.
                if (segmentStart + segmentWidth < lineX)
                {
                    segmentStart += segmentWidth;
                    colorIndex++;
                }
                // The position inside the segment, in percent, picks the colour between the pair.
                // With a segment starting at 20 and 10 pixels wide, x = 25 gives 50, halfway
                // between the two colours.
                double percent = (double)(lineX - segmentStart) / (double)segmentWidth * 100.0;
                startColor = ColorSpectrumArray[colorIndex];
                endColor = ColorSpectrumArray[colorIndex + 1];

                point.X = lineX;
                point2.X = lineX;
                point.Y = bottom;
                point2.Y = bottom - height;

                // Vertical line
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.m_color = startColor.CalculateGradient(endColor, percent);
                lineStyle.m_enumAntiAliasing = wireframeLineStyle.m_enumAntiAliasing;
                lineStyle.m_lineState = wireframeLineStyle.m_lineState;
                lineStyle.m_enumPattern = wireframeLineStyle.m_enumPattern;
                lineStyle.m_dWidth = wireframeLineStyle.m_dWidth;
                lineStyle.m_iPatternScale = wireframeLineStyle.m_iPatternScale;
                list.Add(m_rdGDI.CreateLine(new PointFloat[2] { point, point2 }.RDConv(), true, lineStyle, false));
                lineStyle.Dispose();
            }
            float lineY = bottom;
            // One horizontal line per stepY, starting at the bottom. Each line is made of
            // stepX-long pieces so the colour can change along it.
            while (lineY > bottom - height)
            {
                segmentStart = x;
                colorIndex = 0;
                for (float segmentX = x; segmentX < x + width; segmentX += stepX)
                {
                    // The last piece is pulled back to end exactly at the right edge. For example,
                    // with x = 0, width 50 and stepX 20, the pieces start at 0, 20 and 30, and the
                    // last one ends at 50.
                    if (x + width < segmentX + stepX)
                    {
                        segmentX = x + width - stepX;
                    }
                    // The spectrum segment is restarted for every row and advanced exactly as for
                    // the vertical lines.
                    if (segmentStart + segmentWidth < segmentX)
                    {
                        segmentStart += segmentWidth;
                        colorIndex++;
                    }
                    double segmentPercent = (double)(segmentX - segmentStart) / (double)segmentWidth * 100.0;
                    startColor = ColorSpectrumArray[colorIndex];
                    endColor = ColorSpectrumArray[colorIndex + 1];

                    point.X = segmentX;
                    point2.X = segmentX + stepX;
                    point.Y = lineY;
                    point2.Y = lineY;

                    // Horizontal lines
                    LineStyle lineStyle2 = new LineStyle(null);
                    lineStyle2.m_color = startColor.CalculateGradient(endColor, segmentPercent);
                    lineStyle2.m_enumAntiAliasing = wireframeLineStyle.m_enumAntiAliasing;
                    lineStyle2.m_lineState = wireframeLineStyle.m_lineState;
                    lineStyle2.m_enumPattern = wireframeLineStyle.m_enumPattern;
                    lineStyle2.m_dWidth = wireframeLineStyle.m_dWidth;
                    lineStyle2.m_iPatternScale = wireframeLineStyle.m_iPatternScale;
                    list.Add(m_rdGDI.CreateLine(new PointFloat[2] { point, point2 }.RDConv(), true, lineStyle2, false));
                    lineStyle2.Dispose();
                }
                lineY -= stepY;
            }
            return list;
        }

        /// <summary>
        /// Builds the vertical and horizontal grid lines for one band. With gradient on, colours
        /// are interpolated from the previous step's colour at the bottom to this step's colour at
        /// the top. Without gradient, every line uses one colour. The vertical lines come first in
        /// the returned list, followed by the rows.
        /// </summary>
        private List<PolygonFillObject3D> CreatePalettedWireframe(float x, float bottom, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, LineStyle wireframeLineStyle, bool gradient, bool reversed)
        {
            List<PolygonFillObject3D> list = new List<PolygonFillObject3D>();
            ColorRD topColor = steps[stepIndex].m_color;
            // Step 0 has no previous step, so its gradient runs from its own colour to itself.
            ColorRD bottomColor = ((1 <= stepIndex) ? steps[stepIndex - 1].m_color : topColor);
            double lineIndex = 0.0;
            // The number of row spacings in the band, used as the denominator for gradient
            // percentages. For example, height 30 and stepY 10 give 3, so rows get 0, 33.3 and
            // 66.7 percent.
            double lineCount = (double)height / (double)stepY;
            // The plain Wireframe type ignores the palette: gradient is turned off and the line
            // style's own colour is used.
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                topColor = wireframeLineStyle.m_color;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // The paletted types overwrite the passed style's colour with this step's colour,
                // which the non-gradient lines then use. Reversal swaps the ends so the gradient
                // follows the flipped band order.
                wireframeLineStyle.m_color = topColor;
                if (reversed)
                {
                    ColorRD swapColor = topColor;
                    topColor = bottomColor;
                    bottomColor = swapColor;
                }
            }
            PointFloat[] points = new PointFloat[2];

            // The grid is drawn one pixel above the passed bottom edge.
            bottom -= 1f;
            // stepY may be shortened for the vertical gradient segments below, so its original
            // value is kept for the horizontal rows.
            float originalStepY = stepY;
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                // With gradient on, each vertical line is built from stepY-long pieces so its
                // colour can change with height. Otherwise one line spans the whole band.
                if (gradient)
                {
                    lineIndex = 0.0;

                    // A band shorter than one spacing gets a single piece as tall as the band.
                    if (height < stepY)
                    {
                        stepY = height;
                    }
                    bool hasMore = true;
                    for (float lineY = bottom; bottom - height < lineY && hasMore; lineY -= stepY)
                    {
                        // The last piece is moved down to end exactly at the band top. For
                        // example, with height 25 and stepY 10, the pieces cover 0–10, 10–20 and
                        // 15–25 above the bottom, and the last one overlaps the previous piece.
                        if (lineY - stepY < bottom - height)
                        {
                            lineY = bottom - height + stepY;
                            hasMore = false;
                        }
                        double percent = 100.0 * lineIndex / lineCount;
                        points[0] = new PointFloat(lineX, lineY);
                        points[1] = new PointFloat(lineX, lineY - stepY);
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.m_color = bottomColor.CalculateGradient(topColor, percent);
                        lineStyle.m_enumAntiAliasing = wireframeLineStyle.m_enumAntiAliasing;
                        lineStyle.m_lineState = wireframeLineStyle.m_lineState;
                        lineStyle.m_enumPattern = wireframeLineStyle.m_enumPattern;
                        lineStyle.m_dWidth = wireframeLineStyle.m_dWidth;
                        lineStyle.m_iPatternScale = wireframeLineStyle.m_iPatternScale;
                        list.Add(m_rdGDI.CreateLine(points.RDConv(), true, lineStyle, false));
                        lineIndex += 1.0;
                        lineStyle.Dispose();
                    }
                }
                else
                {
                    points[0] = new PointFloat(lineX, bottom);
                    points[1] = new PointFloat(lineX, bottom - height);
                    list.Add(m_rdGDI.CreateLine(points.RDConv(), true, wireframeLineStyle, false));
                }
            }
            lineIndex = 0.0;
            stepY = originalStepY;
            // Rows are placed every stepY from the bottom while they stay below the band top, so
            // no row lies on the top edge itself.
            for (float rowY = bottom; bottom - height < rowY; rowY -= stepY)
            {
                LineStyle lineStyle2 = new LineStyle(null);
                lineStyle2.m_enumAntiAliasing = wireframeLineStyle.m_enumAntiAliasing;
                lineStyle2.m_lineState = wireframeLineStyle.m_lineState;
                lineStyle2.m_enumPattern = wireframeLineStyle.m_enumPattern;
                lineStyle2.m_dWidth = wireframeLineStyle.m_dWidth;
                lineStyle2.m_iPatternScale = wireframeLineStyle.m_iPatternScale;
                points[0] = new PointFloat(x, rowY);
                points[1] = new PointFloat(x + width, rowY);
                // With gradient, the row colour follows its index over lineCount. Without it,
                // every row takes the wireframe style's colour.
                if (gradient)
                {
                    double rowPercent = 100.0 * lineIndex / lineCount;

                    lineStyle2.m_color = bottomColor.CalculateGradient(topColor, rowPercent);
                    list.Add(m_rdGDI.CreateLine(points.RDConv(), true, lineStyle2, false));
                    lineIndex += 1.0;
                }
                else
                {
                    lineStyle2.m_color = wireframeLineStyle.m_color;
                    list.Add(m_rdGDI.CreateLine(points.RDConv(), true, lineStyle2, false));
                }
                lineStyle2.Dispose();
            }
            return list;
        }

        #endregion

        /// <summary>
        /// FromSurfacePoints fills the band as horizontal slices, one per pair of neighbouring
        /// ColorSpectrumArray colours, each a gradient from one colour to the next. This matches
        /// the colouring of the source-point wireframe. Any other style fills the whole band once
        /// with the fill as given.
        /// </summary>
        private void FillLegendScaleRect(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD clipRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                float segmentWidth = rect.Width / (ColorSpectrumArray.Length - 1);
                float segmentX = rect.X;
                for (int i = 0; i < ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD segmentRect = new RectangleRD(segmentX, rect.Y, segmentWidth, rect.Height);
                    // The passed fill's colours are overwritten for each slice, so after this call
                    // it holds the last pair of spectrum colours.
                    fill.m_color = ColorSpectrumArray[i];
                    fill.m_colorGradient = ColorSpectrumArray[i + 1];
                    FillRectangle(segmentRect, fill, clipToGraph: true);
                    segmentX += segmentWidth;
                }
            }
            else
            {
                FillRectangle(rect, fill, clipToGraph: true);
            }
        }
        #endregion

        // The legend label overlap test that this file and LightningChart.WPF.ChartingMVVM.NET6 call.
        private bool Intersect(List<TextWithDimensions> listItemTexts, RectangleRD rectValue) {
            // Returns true as soon as any recorded label rectangle overlaps rectValue. An empty
            // list gives false.
            foreach (var item in listItemTexts) {
                if (item.m_rectTextMeasured.IntersectsWith(rectValue)) {
                    return true;
                }
            }
            return false;
        }

        #region LightningChart CONSTRUCTOR ETC



        #endregion



    }

    #endregion
}
