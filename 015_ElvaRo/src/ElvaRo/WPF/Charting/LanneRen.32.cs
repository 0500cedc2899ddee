/*
 * Builds the palette scale and wireframe previews shown in a chart legend box, drawing through
 * m_rdGDI and reading ColorSpectrumArray. BuildHorizontalPaletteScale turns a palette's steps into
 * a horizontal GDI+ gradient with stops placed by value (linear or log2) or spaced evenly, and
 * fills it at once. It also appends separator rectangles, their fills and value labels to lists
 * the caller owns. DrawSurfaceWireframeToScale reads the wireframe settings of the given series
 * and passes them through a GetSurfaceWireframeRectangles overload, whose helpers turn grid lines
 * or dot grids into renderable rectangles that are then filled one by one. Those helpers colour by
 * a fixed colour, by a blend from the previous step's colour to the current one, or by sweeping
 * ColorSpectrumArray across the area; FillScaleRectangle paints a rectangle either in spectrum
 * bands or with one fill.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.RenderingDefinitions;
namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.<br />
    /// 1) Chart management: create and delete features (annotations, axes, series, chart views etc.).
    /// <br /> 2) Drawing on chart area.
    /// <br />3) Mouse interaction setup: rubberband zoom, viewport etc.
    /// <br />Chart node hierarchy: chart-(axes,series,annotations) - scale-(axis breaks,grid,tick marks, axis scrollbars) - axis-(title,value ranges, ticks, axis breakes) - axis marker
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Lays out one horizontal palette scale: fills the gradient now and appends separator
        /// rectangles, their fills, label boxes and text legends to the caller's lists. steps must
        /// hold at least one entry, because steps[0] and steps[stepCount - 1] are read before any
        /// check. In the logarithmic mode the minimum and step values must be positive for Math.Log
        /// to give finite results.
        /// </summary>
        private void BuildHorizontalPaletteScale(int posX, int posY, int textOffset, object series, LegendBoxBase legendBox, double contourLineWidth, string valueFormat, RectangleRD scaleRect, ValueRangePalette palette, List<PaletteStep> steps, PointInt scaleOffset, List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.LegendLabelBoxText> labelBoxes, List<TextLegend> textLegends, List<RectangleRD> lineRectangles, List<Fill> lineFills)
        {
            Views.LegendBoxSurfaces surfaces = GetParentLegendSurfaces(legendBox);
            float lineWidth = (float)contourLineWidth;
            // Scale height comes from the parent legend surfaces rather than from scaleRect; it
            // sets both the separator height and how far below the scale the labels go.
            float scaleHeight = surfaces.m_iScaleSizeDim2;
            ColorRD textColor = legendBox.m_textColor;
            TextFont textFont = legendBox.m_textFont;
            // Gap between the scale's bottom edge and the labels: twice the scale border width.
            int textMargin = surfaces.m_iScaleBorderWidth * 2;
            // lineWidth decides whether separators are emitted at all; a value of 0 suppresses
            // every separator and also adds nothing to offsetX below.
            if (series is WaterfallSeries3D)
            {
                lineWidth = (int)(series as WaterfallSeries3D).m_contourLineStyle == 0 ? 0 : (float)contourLineWidth;
            }
            else if (series is SurfaceGridSeries3D)
            {
                lineWidth = (int)(series as SurfaceGridSeries3D).m_contourLineType == 0 ? 0 : (float)contourLineWidth;
            }
            else if (series is SurfaceMeshSeries3D)
            {
                lineWidth = (int)(series as SurfaceMeshSeries3D).m_contourLineType == 0 ? 0 : (float)contourLineWidth;
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
                // Intensity series ignore the contourLineWidth argument. They use 2 when a plain
                // wireframe and contour lines are both on, 1 when only contour lines are on, and 0
                // otherwise.
                if (intensitySeries.m_wireframeType == SurfaceWireframeType.Wireframe && (int)intensitySeries.m_contourLineType != 0)
                {
                    lineWidth = 2;
                }
                else
                {
                    lineWidth = (int)intensitySeries.m_contourLineType == 0 ? 0 : 1;
                }
                IntensityMeshSeries.SetContourFillRectangleFillParam(intensitySeries);
            }
            ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle scaleRectangle = new ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle(ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle.RectangleKind.Gradient);
            // Two corners, top-left and bottom-right, define the gradient rectangle that is filled
            // at the end.
            PointFloat[] corners = new PointFloat[] { new PointFloat(scaleRect.Location.X, scaleRect.Location.Y), new PointFloat(scaleRect.Right, scaleRect.Bottom) };
            scaleRectangle.SetCoordinates(corners);
            int stepCount = steps.Count;
            // Angle 0 makes the gradient run left to right. The two end colours are placeholders,
            // because assigning InterpolationColors later replaces them with the full blend.
            System.Drawing.Drawing2D.LinearGradientBrush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(ConversionHelper.ToRectangle(scaleRect), ConversionHelper.ToColor(steps[0].m_color), ConversionHelper.ToColor(steps[stepCount - 1].m_color), 0.0f);
            // TileFlipX mirrors the gradient for pixels outside the brush rectangle instead of
            // restarting it.
            gradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
            // stepCount + 1 stops: stop 0 sits at the left edge with step 0's colour, and each
            // step adds a stop at the position of its maximum value. Stop 1 also carries step 0's
            // colour, so the first segment is solid and each later segment blends from the
            // previous step's colour to its own.
            System.Drawing.Drawing2D.ColorBlend colorBlend = new System.Drawing.Drawing2D.ColorBlend(stepCount + 1);
            colorBlend.Colors[0] = ConversionHelper.ToColor(steps[0].m_color);
            colorBlend.Positions[0] = 0.0f;
            float offsetX = scaleOffset.X;
            float offsetY = scaleOffset.Y;
            float startX = posX + offsetX;
            float startY = posY + offsetY;
            // Starting value range in value units: maximum of the last step minus the palette
            // minimum.
            double valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double scaleWidth = scaleRect.Width;
            bool isLogarithmic = palette.IsLogarithmic();
            double stepValue = 1.0;
            double stepWidth = 0.0;
            // Picks how wide the first segment is; the loop repeats the same three-way choice for
            // every step, so the two must stay in sync.
            if (palette.m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical && isLogarithmic)
            {
                // Log mode works in log2 units. Example: min 1, step maxima 2, 4, 16 and width 200
                // give valueRange 4, stepValue 1 and a first segment 50 wide.
                valueRange = System.Math.Log(steps[stepCount - 1].m_dMaxValue, 2.0) - System.Math.Log(palette.m_dMinValue, 2.0);
                stepValue = System.Math.Abs(System.Math.Log(steps[0].m_dMaxValue, 2.0) - System.Math.Log(palette.m_dMinValue, 2.0));
                stepWidth = scaleWidth * stepValue / valueRange;
            }
            else if (palette.m_LegendLabelShowMode == LegendLabelShowMode.EquidistantAllocation)
            {
                // Equal widths regardless of values: 3 steps on a 200-wide scale give segments
                // about 66.7 wide.
                stepWidth = scaleWidth / stepCount;
            }
            else
            {
                valueRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
                stepValue = System.Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
                // Linear example: min 0, step maxima 10, 20, 40 and width 200 give valueRange 40,
                // stepValue 10 and a first segment 50 wide.
                stepWidth = scaleWidth * stepValue / valueRange;
            }
            // Holds the first step's width here; inside the loop it is overwritten with the
            // current step's width.
            float segmentWidth = (float)stepWidth;
            if (0 < lineWidth)
            {
                // Separator at the right edge of the first segment, coloured from step 0.
                RectangleRD lineRect = new RectangleRD(startX + segmentWidth, startY, lineWidth, scaleHeight);
                Fill lineFill = new Fill(null);
                lineFill.m_color = GetSurfaceWireframeColor(series, steps, 0);
                lineFill.m_enumGradientFillType = GradientFill.Solid;
                lineFill.m_enumStyle = RectFillStyle.ColorOnly;
                lineRectangles.Add(lineRect);
                lineFills.Add(lineFill);
            }
            // Linear range is kept separately because valueRange is replaced by the log2 range in
            // the logarithmic mode, while the linear stop positions still need value units.
            double linearRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double minValue = palette.m_dMinValue;
            string labelText;
            RectangleRD labelRect;
            // Each pass sets one colour stop, measures one segment, and places the label for that
            // segment's left boundary along with the separator at its right edge.
            for (int stepIndex = 0; stepIndex < stepCount; stepIndex++)
            {
                double segmentSize;
                if (palette.m_LegendLabelShowMode == LegendLabelShowMode.ValueDependedLogarithmical && isLogarithmic)
                {
                    double logValue = System.Math.Log(steps[stepIndex].m_dMaxValue, 2.0);
                    // Stop position as a fraction of the log2 range. With min 1 and maxima 2, 4,
                    // 16 the stops fall at 0.25, 0.5 and 1.0, and the segment widths are 50, 50
                    // and 100 on a 200-wide scale.
                    colorBlend.Positions[stepIndex + 1] = (float)((logValue - System.Math.Log(minValue, 2.0)) / valueRange);
                    stepValue = logValue - System.Math.Log(stepIndex == 0 ? palette.m_dMinValue : steps[stepIndex - 1].m_dMaxValue, 2.0);
                    segmentSize = stepValue * scaleWidth / valueRange;
                }
                else if (palette.m_LegendLabelShowMode == LegendLabelShowMode.EquidistantAllocation)
                {
                    // Even spacing: stop i+1 lies at (i+1) segment widths over the scale width, so
                    // with 3 steps the stops are about 1/3, 2/3 and 1.
                    colorBlend.Positions[stepIndex + 1] = ((float)(segmentWidth * (stepIndex + 1))) / scaleRect.Width;
                    segmentSize = segmentWidth;
                }
                else
                {
                    // Linear stop at (max - min) / range. With min 0 and maxima 10, 20, 40 the
                    // stops are 0.25, 0.5 and 1.0, and the segments are 50, 50 and 100 wide on
                    // 200.
                    colorBlend.Positions[stepIndex + 1] = (float)((steps[stepIndex].m_dMaxValue - minValue) / linearRange);
                    stepValue = steps[stepIndex].m_dMaxValue - (stepIndex == 0 ? palette.MinValue : steps[stepIndex - 1].m_dMaxValue);
                    segmentSize = stepValue * scaleWidth / valueRange;
                }
                colorBlend.Colors[stepIndex + 1] = ConversionHelper.ToColor(steps[stepIndex].m_color);
                segmentWidth = (float)segmentSize;
                // The label marks the segment's left boundary: the palette minimum for step 0,
                // otherwise the text for the previous step, whose maximum is that boundary.
                if (stepIndex == 0)
                {
                    labelText = palette.m_dMinValue.ToString(valueFormat);
                }
                else
                {
                    labelText = LegendLabelHelper.GetPaletteStepLegendLabelText(series, palette, stepIndex - 1);
                }
                // Separators go only between segments, so none follows the last step.
                if (0 < lineWidth && stepIndex < stepCount - 1)
                {
                    // offsetX already holds the widths of earlier segments and separators, so this
                    // lands at the right edge of the current segment.
                    RectangleRD lineRect = new RectangleRD(posX + offsetX + segmentWidth, startY, lineWidth, scaleHeight);
                    Fill lineFill = new Fill(null);
                    lineFill.m_color = GetSurfaceWireframeColor(series, steps, stepIndex);
                    lineFill.m_enumGradientFillType = GradientFill.Solid;
                    lineFill.m_enumStyle = RectFillStyle.ColorOnly;
                    lineRectangles.Add(lineRect);
                    lineFills.Add(lineFill);
                }
                labelRect = rbjbe(labelText, textFont);
                // Centres the label horizontally on the segment's left boundary.
                float labelX = posX + offsetX - (labelRect.Width / 2);
                // Labels sit below the scale: scale top, plus the caller's text offset, the scale
                // height and the border margin.
                float labelY = posY + scaleOffset.Y + textOffset + scaleHeight + textMargin;
                // The stored box position is truncated to whole pixels, while the TextLegend below
                // keeps the unrounded coordinates.
                labelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)labelX, (int)labelY);
                // A boundary label is kept only when its box does not overlap a label already
                // accepted; earlier labels take priority over later ones.
                if (stepIndex < stepCount - 1 && !ContainsOverlapping(labelBoxes, labelRect))
                {
                    // Step 0 follows the palette's minimum-label flag, other steps their own flag.
                    if (stepIndex == 0 ? palette.m_bShowMinValueLegendLabel : steps[stepIndex].m_bShowLegendLabel)
                    {
                        labelBoxes.Add(new ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.LegendLabelBoxText(labelText, labelRect, false));
                        // The box's rectangle field is passed by reference, so the TextLegend
                        // constructor can update the rectangle held in labelBoxes.
                        TextLegend textLegend = new TextLegend(surfaces, null, labelText, new PointFloat(labelX, labelY), textFont, textColor, LCTextOrientation.VerticalRight, LCTextOrientation.VerticalRight, 0.0, ref labelBoxes[labelBoxes.Count - 1].m_textBoxRC);
                        textLegend.m_Size = rbjbe(labelText, textFont);
                        textLegends.Add(textLegend);
                    }
                }
                else if (stepIndex == stepCount - 1)
                {
                    // In the last pass the left-boundary label is measured against the spot where
                    // the final maximum label will go, one segment plus one line width to the
                    // right.
                    string lastLabelText = LegendLabelHelper.GetPaletteStepLegendLabelText(series, palette, stepCount - 1);
                    RectangleRD lastLabelRect = rbjbe(lastLabelText, textFont);
                    lastLabelRect.Location = new ElvaRo.RenderingDefinitions.PointFloat((int)(labelX + segmentWidth + lineWidth), (int)labelY);
                    // Visibility here follows the last step's flag, not the flag of the step whose
                    // value the label shows.
                    if (steps[stepCount - 1].m_bShowLegendLabel && !ContainsOverlapping(labelBoxes, labelRect))
                    {
                        // The left-boundary label is dropped when it would collide with the final
                        // maximum label, so the closing value stays readable.
                        if (!ContainsOverlapping(new List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.LegendLabelBoxText>() { new ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.LegendLabelBoxText(labelText, labelRect, false) }, lastLabelRect))
                        {
                            labelBoxes.Add(new ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.LegendLabelBoxText(labelText, labelRect, false));
                            TextLegend textLegend = new TextLegend(surfaces, null, labelText, new PointFloat(labelX, labelY), textFont, textColor, LCTextOrientation.VerticalRight, LCTextOrientation.VerticalRight, 0.0, ref labelBoxes[labelBoxes.Count - 1].m_textBoxRC);
                            textLegend.m_Size = rbjbe(labelText, textFont);
                            textLegends.Add(textLegend);
                        }
                    }
                }
                // Moves to the next segment's left edge; separators take extra space beyond the
                // segment widths.
                offsetX += segmentWidth + lineWidth;
            }
            // After the loop offsetX points at the right end, where the last step's maximum is
            // labelled. Its box starts empty, so this label is never tested for overlap.
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                labelText = LegendLabelHelper.GetPaletteStepLegendLabelText(series, palette, stepCount - 1);
                labelRect = rbjbe(labelText, textFont);
                labelBoxes.Add(new ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.LegendLabelBoxText(labelText, RectangleRD.Empty, false));
                TextLegend lastLegend = new TextLegend(surfaces, null, labelText, new PointFloat(posX + offsetX - (labelRect.Width / 2), posY + scaleOffset.Y + textOffset + scaleHeight + textMargin), textFont, textColor, LCTextOrientation.VerticalRight, LCTextOrientation.VerticalRight, 0.0, ref labelBoxes[labelBoxes.Count - 1].m_textBoxRC);
                lastLegend.m_Size = rbjbe(labelText, textFont);
                textLegends.Add(lastLegend);
            }
            // The blend is assigned only after every stop is filled; GDI+ requires the positions
            // to begin at 0 and end at 1.
            gradientBrush.InterpolationColors = colorBlend;
            scaleRectangle.m_brushRect = gradientBrush;
            // Only the gradient is drawn here; separators and labels go back to the caller through
            // the lists.
            m_rdGDI.FillRectangle(scaleRectangle, true);
        }

        /// <summary>
        /// Draws the wireframe sample for one palette step inside the given area. It looks up the
        /// series type, builds rectangles with the matching overload, and fills each through
        /// m_rdGDI. Unknown series types and series without a wireframe draw nothing.
        /// </summary>
        private void DrawSurfaceWireframeToScale(object series, float x, float y, float stepX, float stepY, float width, float height, List<PaletteStep> steps, int stepIndex)
        {
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D gridSeries = series as SurfaceGridSeries3D;
                // A zero wireframe type means no wireframe, and the rectangle list stays null.
                if (gridSeries.m_wireframeType != 0)
                {
                    // The overload is chosen by the declared type of the series' wireframe field.
                    // The gradient flag is set only when the series palette is of Gradient type.
                    rectangles = GetSurfaceWireframeRectangles(x, y, width, height, stepX, stepY, (LineStyle)gridSeries.m_lineStyleWireframe, gridSeries.m_wireframeType, steps, stepIndex, gridSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D meshSeries = series as SurfaceMeshSeries3D;
                if (meshSeries.m_wireframeType != 0)
                {
                    rectangles = GetSurfaceWireframeRectangles(x, y, width, height, stepX, stepY, (LineStyle)meshSeries.m_lineStyleWireframe, meshSeries.m_wireframeType, steps, stepIndex, meshSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
                if (waterfallSeries.m_wireframeStyle != 0)
                {
                    rectangles = GetSurfaceWireframeRectangles(x, y, width, height, stepX, stepY, (LineStyle)waterfallSeries.m_lineStyleWireframe, waterfallSeries.m_wireframeStyle, steps, stepIndex, waterfallSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
                if (intensitySeries.m_wireframeType != 0)
                {
                    // The intensity wireframe type is converted to the 3D enumeration before the
                    // call.
                    rectangles = GetSurfaceWireframeRectangles(x, y, width, height, stepX, stepY, intensitySeries.m_lineStyleWireframe, ConversionHelper.ToWireframeType3D(intensitySeries.m_wireframeType), steps, stepIndex, intensitySeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            // rectangles is null when no branch produced any, so nothing is drawn in that case.
            if (rectangles != null)
            {
                foreach (ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle rectangle in rectangles)
                {
                    m_rdGDI.FillRectangle(rectangle, true);
                }
            }
        }

        /// <summary>
        /// Waterfall variant: it maps each waterfall wireframe kind onto the 3D wireframe helpers.
        /// No dot styles exist here, and None returns null.
        /// </summary>
        private List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> GetSurfaceWireframeRectangles(float x, float y, float width, float height, float stepX, float stepY, LineStyle wireframeStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
        {
            // Works on a temporary copy so the series' own line style is never changed by the
            // helpers; the copy is disposed once the rectangles are built.
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.m_color = wireframeStyle.m_color;
            lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
            lineStyle.m_dWidth = wireframeStyle.m_dWidth;
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                // Paletted-by-Y lines take the current step's colour instead of the configured
                // one.
                lineStyle.m_color = steps[stepIndex].m_color;
            }
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe: rectangles = GetSurfaceWireframeRectangleWireframeSimple(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, steps, stepIndex, lineStyle, gradient);
                    break;
                case WaterfallWireframeType.WireframePalettedByY: rectangles = GetSurfaceWireframeRectangleWireframeSimple(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, lineStyle, gradient);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored: rectangles = GetSurfaceWireframeRectangleWireframeSourcePointColored(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyle);
                    break;
                case WaterfallWireframeType.None: break;
            }
            lineStyle.Dispose();
            return rectangles;
        }

        /// <summary>
        /// 3D variant: dispatches dot styles to the dot helpers and line styles to the wireframe
        /// helpers, all on a temporary copy of the line style.
        /// </summary>
        private List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> GetSurfaceWireframeRectangles(float x, float y, float width, float height, float stepX, float stepY, LineStyle wireframeStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
        {
            LineStyle lineStyle = new LineStyle(null);
            lineStyle.m_color = wireframeStyle.m_color;
            lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
            // Antialiasing level is switched off on the copy, so the simple and source-point
            // wireframe helpers inherit None.
            lineStyle.m_enumAntiAliasingLevel = AntiAliasingLevel.None;
            lineStyle.m_dWidth = wireframeStyle.m_dWidth;
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = null;
            switch (wireframeType)
            {
                // Plain dots always use one colour. The height is shortened by half a step so the
                // last row of centred dots stays inside the area.
                case SurfaceWireframeType3D.Dots: rectangles = GetSurfaceWireframeRectangleDots(true, x, y, stepX, stepY, width, height - stepY / 2, wireframeType, lineStyle.m_color, steps, stepIndex, false, false);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                // Both paletted dot styles pass the palette's gradient flag on, but the dot helper
                // keeps the gradient only for DotsPalettedByY.
                case SurfaceWireframeType3D.DotsPalettedByValue: rectangles = GetSurfaceWireframeRectangleDots(true, x, y, stepX, stepY, width, height - stepY / 2, wireframeType, lineStyle.m_color, steps, stepIndex, gradient, false);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored: rectangles = GetSurfaceWireframeRectangleDotsSourcePointColored(true, x, y, width, height, stepX, stepY);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue: rectangles = GetSurfaceWireframeRectangleWireframeSimple(x, y, width, height, stepX, stepY, wireframeType, steps, stepIndex, lineStyle, gradient);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored: rectangles = GetSurfaceWireframeRectangleWireframeSourcePointColored(x, y, width, height, stepX, stepY, wireframeType, lineStyle);
                    break;
                case SurfaceWireframeType3D.None: break;
            }
            lineStyle.Dispose();
            return rectangles;
        }

        /// <summary>
        /// Colours the grid by vertical position: height is split into ColorSpectrumArray.Length -
        /// 1 bands, each blending between two neighbouring spectrum colours. Horizontal lines come
        /// first, then vertical lines cut into stepY-long pieces so their colour can change along
        /// them.
        /// </summary>
        private List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> GetSurfaceWireframeRectangleWireframeSourcePointColored(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle wireframeStyle)
        {
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = new List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle>();
            ColorRD colorFrom = ColorRD.Red;
            ColorRD colorTo = ColorRD.Violet;
            PointFloat[] linePoints = new PointFloat[2];
            int spectrumLength = ColorSpectrumArray.Length;
            // Example: height 100 with a 5-colour spectrum gives bands 25 high.
            float spectrumStep = height / (spectrumLength - 1);
            float spectrumStart = y;
            int spectrumIndex = 0;
            for (float lineY = y; lineY < y + height; lineY += stepY)
            {
                if (spectrumStart + spectrumStep < lineY)
                {
                    spectrumStart += spectrumStep;
                    spectrumIndex++;
                }
                double percent = ((lineY - spectrumStart) / spectrumStep) * 100f;
                colorFrom = ColorSpectrumArray[spectrumIndex];
                colorTo = ColorSpectrumArray[spectrumIndex + 1];
                linePoints[0] = new PointFloat(x, lineY);
                linePoints[1] = new PointFloat(x + width, lineY);
                // Each line gets its own style carrying the blended colour plus the template's
                // pattern, width and antialiasing; it is disposed right after the rectangle is
                // built.
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.m_color = colorFrom.CalculateGradient(colorTo, percent);
                lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
                lineStyle.m_enumAntiAliasingLevel = wireframeStyle.m_enumAntiAliasingLevel;
                lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
                lineStyle.m_dWidth = wireframeStyle.m_dWidth;
                lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
                rectangles.Add(m_rdGDI.ToRectangle(linePoints, true, lineStyle, false));
                lineStyle.Dispose();
            }
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                // The band tracking restarts for every vertical line because the pieces walk top
                // to bottom again.
                spectrumStart = y;
                spectrumIndex = 0;
                for (float segmentY = y; segmentY < y + height; segmentY += stepY)
                {
                    // Pulls the final piece back so it ends exactly at y + height instead of
                    // overshooting; the loop step then ends the column.
                    if (y + height < segmentY + stepY)
                    {
                        segmentY = y + height - stepY;
                    }
                    if (spectrumStart + spectrumStep < segmentY)
                    {
                        spectrumStart += spectrumStep;
                        spectrumIndex++;
                    }
                    double percent = ((segmentY - spectrumStart) / spectrumStep) * 100f;
                    colorFrom = ColorSpectrumArray[spectrumIndex];
                    colorTo = ColorSpectrumArray[spectrumIndex + 1];
                    linePoints[0] = new PointFloat(lineX, segmentY);
                    linePoints[1] = new PointFloat(lineX, segmentY + stepY);
                    LineStyle lineStyle = new LineStyle(null);
                    lineStyle.m_color = colorFrom.CalculateGradient(colorTo, percent);
                    lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
                    lineStyle.m_enumAntiAliasingLevel = wireframeStyle.m_enumAntiAliasingLevel;
                    lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
                    lineStyle.m_dWidth = wireframeStyle.m_dWidth;
                    lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
                    rectangles.Add(m_rdGDI.ToRectangle(linePoints, true, lineStyle, false));
                    lineStyle.Dispose();
                }
            }
            return rectangles;
        }

        /// <summary>
        /// Draws a plain grid for one step: horizontal lines every stepY and vertical lines every
        /// stepX. Lines are either one solid colour, or, when gradient is set, blended from the
        /// previous step's colour to this step's colour from left to right.
        /// </summary>
        private List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> GetSurfaceWireframeRectangleWireframeSimple(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, LineStyle wireframeStyle, bool gradient)
        {
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = new List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle>();
            ColorRD stepColor = steps[stepIndex].m_color;
            // For step 0 there is no previous step, so the blend runs from the step colour to
            // itself and looks solid.
            ColorRD previousColor = 1 <= stepIndex ? steps[stepIndex - 1].m_color : stepColor;
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                // A plain wireframe always uses the configured line colour and never blends.
                gradient = false;
                stepColor = wireframeStyle.m_color;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted styles recolour the passed style, which is the caller's temporary copy.
                wireframeStyle.m_color = stepColor;
            }
            PointFloat[] linePoints = new PointFloat[2];
            double segmentIndex = 0.0;
            // Number of stepX columns. Example: width 40 and stepX 10 give 4, so the segments
            // blend at 0, 25, 50 and 75 percent.
            double segmentCount = width / stepX;
            for (float lineY = y; lineY < y + height; lineY += stepY)
            {
                if (gradient)
                {
                    segmentIndex = 0.0;
                    // In gradient mode each horizontal line is drawn as stepX-long pieces so every
                    // piece can take its own blended colour; the blend restarts at 0 for every
                    // row.
                    for (float segmentX = x; segmentX < x + width - 1; segmentX += stepX)
                    {
                        // The last piece is shifted back so it ends one pixel short of the right
                        // edge rather than past it.
                        if (x + width - 1 < segmentX + stepX)
                        {
                            segmentX = x + width - stepX - 1;
                        }
                        double percent = 100 * segmentIndex / segmentCount;
                        linePoints[0] = new PointFloat(segmentX, lineY);
                        linePoints[1] = new PointFloat(segmentX + stepX, lineY);
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.m_color = previousColor.CalculateGradient(stepColor, percent);
                        lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
                        lineStyle.m_enumAntiAliasingLevel = wireframeStyle.m_enumAntiAliasingLevel;
                        lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
                        lineStyle.m_dWidth = wireframeStyle.m_dWidth;
                        lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
                        rectangles.Add(m_rdGDI.ToRectangle(linePoints, true, lineStyle, false));
                        lineStyle.Dispose();
                        segmentIndex++;
                    }
                }
                else
                {
                    // Without a gradient a whole row is one line in the shared style.
                    linePoints[0] = new PointFloat(x, lineY);
                    linePoints[1] = new PointFloat(x + width, lineY);
                    rectangles.Add(m_rdGDI.ToRectangle(linePoints, true, wireframeStyle, false));
                }
            }
            segmentIndex = 0.0;
            segmentCount = width / stepX;
            // Vertical lines in gradient mode take the blend of their column index, matching the
            // horizontal pieces at the same x.
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                linePoints[0] = new PointFloat(lineX, y);
                linePoints[1] = new PointFloat(lineX, y + height);
                if (gradient)
                {
                    LineStyle lineStyle = new LineStyle(null);
                    lineStyle.m_enumAntiAliasing = wireframeStyle.m_enumAntiAliasing;
                    lineStyle.m_enumAntiAliasingLevel = wireframeStyle.m_enumAntiAliasingLevel;
                    lineStyle.m_enumPattern = wireframeStyle.m_enumPattern;
                    lineStyle.m_dWidth = wireframeStyle.m_dWidth;
                    lineStyle.m_iPatternScale = wireframeStyle.m_iPatternScale;
                    double percent = 100 * segmentIndex / segmentCount;
                    lineStyle.m_color = previousColor.CalculateGradient(stepColor, percent);
                    rectangles.Add(m_rdGDI.ToRectangle(linePoints, true, lineStyle, false));
                    lineStyle.Dispose();
                    segmentIndex++;
                }
                else
                {
                    rectangles.Add(m_rdGDI.ToRectangle(linePoints, true, wireframeStyle, false));
                }
            }
            return rectangles;
        }

        /// <summary>
        /// Builds a dot grid coloured by position across ColorSpectrumArray, vertically by dotY or
        /// horizontally by dotX. It returns a single rectangle built from all dots.
        /// </summary>
        private List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> GetSurfaceWireframeRectangleDotsSourcePointColored(bool vertical, float x, float y, float width, float height, float stepX, float stepY)
        {
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = new List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle>();
            ColorRD colorFrom = ColorRD.Red;
            ColorRD colorTo = ColorRD.Violet;
            // Counts include one extra column and row, and the array holds at least one dot.
            // Example: width 30, stepX 10, height 20 and stepY 10 give 4 × 3 = 12 slots.
            float columnCount = (int)(width / stepX + 1f);
            float rowCount = (int)(height / stepY + 1f);
            int dotCount = (int)(Math.Max(1f, columnCount) * Math.Max(1f, rowCount));
            PointFloat[] dotPoints = new PointFloat[dotCount];
            ColorRD[] dotColors = new ColorRD[dotCount];
            int dotIndex = 0;
            int spectrumLength = ColorSpectrumArray.Length;
            if (vertical)
            {
                // Vertical mode: the spectrum runs top to bottom, and each dot sits at the centre
                // of its stepX × stepY cell.
                float spectrumStep = height / (spectrumLength - 1);
                for (float dotX = 0; dotX < width; dotX += stepX)
                {
                    float spectrumStart = 0;
                    int spectrumIndex = 0;
                    for (float dotY = 0; dotY < height - stepY / 2; dotY += stepY)
                    {
                        if (spectrumStart + spectrumStep < dotY)
                        {
                            spectrumStart += spectrumStep;
                            spectrumIndex++;
                        }
                        double percent = ((dotY - spectrumStart) / spectrumStep) * 100f;
                        colorFrom = ColorSpectrumArray[spectrumIndex];
                        colorTo = ColorSpectrumArray[spectrumIndex + 1];
                        dotColors[dotIndex] = colorFrom.CalculateGradient(colorTo, percent);
                        dotPoints[dotIndex++] = new PointFloat(x + dotX + stepX / 2, y + dotY + stepY / 2);
                    }
                }
            }
            else
            {
                // Horizontal mode: rows go from the bottom up, and the spectrum runs left to right
                // within each row.
                float spectrumStep = width / (spectrumLength - 1);
                for (float dotY = height; 0 < dotY - stepY / 2; dotY -= stepY)
                {
                    float spectrumStart = 0;
                    int spectrumIndex = 0;
                    for (float dotX = 0; dotX < width; dotX += stepX)
                    {
                        if (spectrumStart + spectrumStep < dotX)
                        {
                            spectrumStart += spectrumStep;
                            spectrumIndex++;
                        }
                        double percent = ((dotX - spectrumStart) / spectrumStep) * 100f;
                        colorFrom = ColorSpectrumArray[spectrumIndex];
                        colorTo = ColorSpectrumArray[spectrumIndex + 1];
                        dotColors[dotIndex] = colorFrom.CalculateGradient(colorTo, percent);
                        dotPoints[dotIndex++] = new PointFloat(x + dotX + stepX / 2, y + dotY - stepY / 2);
                    }
                }
            }
            // All dots are handed over together and come back as one rectangle.
            rectangles.Add(m_rdGDI.GetRandomDotsAlgorithm(dotPoints, dotColors));
            return rectangles;
        }

        /// <summary>
        /// Builds a dot grid for one step. The colour is fixed, or, for DotsPalettedByY with
        /// gradient set, blended per column (vertical) or per row from the previous step's colour
        /// to this step's. Each dot is centred in its cell, and all dots become one rectangle.
        /// </summary>
        private List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> GetSurfaceWireframeRectangleDots(bool vertical, float x, float y, float stepX, float stepY, float width, float height, SurfaceWireframeType3D wireframeType, ColorRD wireframeColor, List<PaletteStep> steps, int stepIndex, bool gradient, bool ascending)
        {
            ColorRD stepColor = steps[stepIndex].m_color;
            ColorRD previousColor = 1 <= stepIndex ? steps[stepIndex - 1].m_color : stepColor;
            // The counts are one more than the whole steps that fit. Example: width 30 with stepX
            // 10 gives 4 columns; this count is also the gradient divisor.
            float columnCount = (int)(width / stepX + 1f);
            float rowCount = (int)(height / stepY + 1f);
            int dotCount = (int)(Math.Max(1f, columnCount) * Math.Max(1f, rowCount));
            // Only DotsPalettedByY may blend; every other dot style is forced to a single colour.
            if (wireframeType != SurfaceWireframeType3D.DotsPalettedByY)
            {
                gradient = false;
            }
            PointFloat[] dotPoints = new PointFloat[dotCount];
            ColorRD[] dotColors = new ColorRD[dotCount];
            ColorRD dotColor = stepColor;
            // Plain dots use the configured wireframe colour; paletted dots start from the step
            // colour.
            if (wireframeType == SurfaceWireframeType3D.Dots)
            {
                dotColor = wireframeColor;
            }
            double lineIndex = 0;
            int dotIndex = 0;
            if (vertical)
            {
                // Columns run from the right edge (dotX = width) down to 0 inclusive. The
                // rightmost column gets the previous step's colour, and colours move toward the
                // step colour going left.
                for (float dotX = width; 0 <= dotX; dotX -= stepX)
                {
                    if (gradient)
                    {
                        // Example: 4 columns give percents 0, 25, 50 and 75.
                        double percent = 100 * lineIndex / columnCount;
                        dotColor = previousColor.CalculateGradient(stepColor, percent);
                        lineIndex++;
                    }
                    for (float dotY = 0; dotY < height; dotY += stepY)
                    {
                        dotColors[dotIndex] = dotColor;
                        dotPoints[dotIndex++] = new PointFloat(x + dotX + stepX / 2, y + dotY + stepY / 2);
                    }
                }
            }
            else if (ascending)
            {
                // Ascending mode fills rows from the top down, blending row by row.
                for (float dotY = 0; dotY < height; dotY += stepY)
                {
                    if (gradient)
                    {
                        double percent = 100 * lineIndex / rowCount;
                        dotColor = previousColor.CalculateGradient(stepColor, percent);
                        lineIndex++;
                    }
                    for (float dotX = 0; dotX < width; dotX += stepX)
                    {
                        dotColors[dotIndex] = dotColor;
                        dotPoints[dotIndex++] = new PointFloat(x + dotX + stepX / 2, y + dotY + stepY / 2);
                    }
                }
            }
            else
            {
                // Default mode fills rows from the bottom up while at least half a step remains,
                // placing each dot half a step above its row line.
                for (float dotY = height; 0 < dotY - stepY / 2; dotY -= stepY)
                {
                    if (gradient)
                    {
                        double percent = 100 * lineIndex / rowCount;
                        dotColor = previousColor.CalculateGradient(stepColor, percent);
                        lineIndex++;
                    }
                    for (float dotX = 0; dotX < width; dotX += stepX)
                    {
                        dotColors[dotIndex] = dotColor;
                        dotPoints[dotIndex++] = new PointFloat(x + dotX + stepX / 2, y + dotY - stepY / 2);
                    }
                }
            }
            List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle> rectangles = new List<ElvaRo.WPF.Charting.ChartTools.LegendBoxBuilder.Rectangle>(1);
            rectangles.Add(m_rdGDI.GetRandomDotsAlgorithm(dotPoints, dotColors));
            return rectangles;
        }

        /// <summary>
        /// Fills one rectangle of the scale. FromSurfacePoints splits it vertically into
        /// ColorSpectrumArray.Length - 1 bands, each a gradient between neighbouring spectrum
        /// colours; every other style fills the whole rectangle with the given fill.
        /// </summary>
        private void FillScaleRectangle(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD boundsRect)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // Example: height 100 with a 5-colour spectrum gives 4 bands 25 high.
                float partHeight = rect.Height / (ColorSpectrumArray.Length - 1);
                float partY = rect.Y;
                for (int colorIndex = 0; colorIndex < ColorSpectrumArray.Length - 1; colorIndex++)
                {
                    RectangleRD partRect = new RectangleRD(rect.X, partY, rect.Width, partHeight);
                    // The caller's fill object is changed in place, so after the call it holds the
                    // last band's colours.
                    fill.m_color = ColorSpectrumArray[colorIndex + 1];
                    fill.m_colorGradient = ColorSpectrumArray[colorIndex];
                    RenderFill(partRect, fill, true);
                    partY += partHeight;
                }
                return;
            }
            RenderFill(rect, fill, true);
        }
    }
}
