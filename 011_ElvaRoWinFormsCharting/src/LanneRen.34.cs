/*
 * Builds the legend's horizontal value scale and small preview swatches for palette-colored 3D and
 * intensity series. qbulj lays out the colored scale bar, the separator strips between palette
 * steps and the value labels under it, and draws the bar. qbulk picks a wireframe or dot pattern
 * from the series' settings and draws every shape that qbull or qbulm return. Those two route to
 * qbulo (step-colored grid lines), qbuln (spectrum-colored grid lines), qbulp (spectrum-colored
 * dots) or qbulq (step-colored dots). qbulr fills a rectangle either in one pass or as spectrum
 * bands.
 */
namespace ElvaRo.WinForms.Charting
{
    using global::ElvaRo.RenderingDefinitions;
    using global::ElvaRo.WinForms.Charting.Legend;
    using global::ElvaRo.WinForms.Charting.Series3D;
    using global::ElvaRo.WinForms.Charting.SeriesXY;
    using global::ElvaRo.WinForms.Charting.TrackingTools;
    using global::ElvaRo.WinForms.Charting.Views;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Lays out one horizontal scale for a palette. Steps are sized in proportion to their
        /// value ranges, and the bar is drawn with a multi-stop gradient brush. Separator
        /// rectangles and fills, label areas and labels are appended to the caller's lists, which
        /// are shared with qbtte for overlap checks. It reads steps[0] and steps[stepCount - 1], so
        /// steps must hold at least one entry.
        /// </summary>
        private void qbulj(int left, int top, int labelOffsetY, object series, LegendBoxBase legendBox, double contourLineWidth, string valueFormat, RectangleRD scaleRect, ValueRangePalette palette, List<PaletteStep> steps, PointInt offset, List<tcwzf> labelAreas, List<tcwui> labels, List<RectangleRD> separatorRects, List<Fill> separatorFills)
        {
            LegendBoxSurfaces surfaces = qbtsz(legendBox);
            float separatorWidth = (float)(contourLineWidth);
            float scaleHeight = surfaces.m_iScaleSizeDim2;
            ColorRD textColor = legendBox.nvjhq;
            tcwut font = legendBox.nvjiq;
            // The label row starts below the scale plus twice the scale border width, so labels
            // clear the border on both edges.
            int borderOffset = surfaces.m_iScaleBorderWidth * 2;

            // The separator width starts as contourLineWidth, and a series with a contour line
            // setting of 0 gets no separators at all. A series of any other type keeps
            // contourLineWidth unchanged.
            if ((series is WaterfallSeries3D))
            {
                separatorWidth = ((int)((series as WaterfallSeries3D).m_contourLineStyle) == 0) ? (0f) : ((float)contourLineWidth);
            }
            else if ((series is SurfaceGridSeries3D))
            {
                separatorWidth = ((int)((series as SurfaceGridSeries3D).m_contourLineType) == 0) ? (0f) : ((float)contourLineWidth);
            }
            else if ((series is SurfaceMeshSeries3D))
            {
                separatorWidth = ((int)((series as SurfaceMeshSeries3D).m_contourLineType) == 0) ? (0f) : ((float)contourLineWidth);
            }
            else if ((series is IntensitySeriesBase))
            {
                IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
                // For intensity series, a wireframe with contour lines gets 2-pixel separators and
                // contour lines alone get 1 pixel. The caller's contourLineWidth is ignored here.
                if (intensitySeries.m_wireframeType == SurfaceWireframeType.Wireframe && (int)(intensitySeries.m_contourLineType) != 0)
                {
                    separatorWidth = 2f;
                }
                else
                {
                    separatorWidth = (((int)(intensitySeries.m_contourLineType) != 0) ? (1f) : (0f));
                }
                // Called for every intensity series, whatever its contour settings, before the
                // scale geometry is built.
                IntensityMeshSeries.tqefr(intensitySeries);
            }

            // The shape is given the scale's top-left and bottom-right corners. It receives the
            // gradient brush at the end of the method.
            tcwxg scaleShape = new tcwxg(tcwxg.aflnm.krwhv);
            scaleShape.gptgh(new PointFloat[] {
                new PointFloat(scaleRect.Location.X, scaleRect.Location.Y),
                new PointFloat(scaleRect.Right, scaleRect.Bottom)
            });
            int stepCount = steps.Count;
            // Angle 0 makes the gradient run left to right across scaleRect, from the first step's
            // color to the last step's color. The blend assigned later replaces these two end
            // colors.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(tcwxo.hqdsl(scaleRect), tcwxo.hqdsz(steps[0].nvjes), tcwxo.hqdsz(steps[stepCount - 1].nvjes), 0f);
            // TileFlipX mirrors the gradient if anything is painted outside the brush rectangle,
            // rather than restarting it.
            brush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipX;
            System.Drawing.Drawing2D.ColorBlend blend = new System.Drawing.Drawing2D.ColorBlend(stepCount);
            float posX = offset.X;
            float posY = offset.Y;
            float startX = (float)(left) + posX;
            float startY = (float)(top) + posY;
            // Steps are sized in proportion to value. For example, with min 0, step maxima 10, 30,
            // 100 and a width of 200, totalRange is 100 and the steps are 20, 40 and 140 pixels
            // wide.
            double totalRange = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double width = scaleRect.Width;
            double stepRange = Math.Abs(steps[0].m_dMaxValue - palette.m_dMinValue);
            float stepWidth = (float)(width * stepRange / totalRange);
            // Separators are only produced when the width chosen above is positive. The fill color
            // for each one comes from qbtts for that step index.
            if (0f < separatorWidth)
            {
                RectangleRD firstSeparatorRect = new RectangleRD(startX + stepWidth, startY, separatorWidth, scaleHeight);
                Fill firstSeparatorFill = new Fill((IChartNode)null)
                    {
                        nvjes = qbtts(series, steps, 0),
                        m_enumGradientFillType = GradientFill.Solid,
                        m_enumStyle = RectFillStyle.ColorOnly
                    };
                separatorRects.Add(firstSeparatorRect);
                separatorFills.Add(firstSeparatorFill);
            }
            // valueSpan equals totalRange. It maps each step's maximum to a 0..1 blend position.
            double valueSpan = steps[stepCount - 1].m_dMaxValue - palette.m_dMinValue;
            double minValue = palette.m_dMinValue;

            for (int i = 0; i < stepCount; i++)
            {
                blend.Colors[i] = tcwxo.hqdsz(steps[i].nvjes);
                // With the example above, the positions come out as 0.1, 0.3 and 1.0. The last
                // step's maximum always maps to 1, which ColorBlend requires for its final
                // position.
                blend.Positions[i] = (float)((steps[i].m_dMaxValue - minValue) / valueSpan);
                string text = palette.m_dMinValue.ToString(valueFormat);

                // Step i's label marks its left boundary. Step 0 shows the palette minimum in
                // valueFormat, and later steps show the text tcxas.npyhc gives for the previous
                // step. Each later step's width is recomputed from the difference to the previous
                // maximum.
                if (0 < i)
                {
                    text = tcxas.npyhc(series, palette, i - 1);
                    stepRange = steps[i].m_dMaxValue - steps[i - 1].m_dMaxValue;
                    stepWidth = (float)(stepRange * width / totalRange);
                }
                else
                {
                    // ColorBlend needs its first position to be 0, so the computed value for step
                    // 0 (0.1 in the example) is overwritten.
                    blend.Positions[0] = 0f;
                }

                // Separators sit at the right edge of the current step. No separator follows the
                // last step.
                if (0f < separatorWidth && i < stepCount - 1)
                {
                    // For i = 0 this gives the same rectangle as firstSeparatorRect, because posX
                    // still equals offset.X.
                    RectangleRD separatorRect = new RectangleRD((float)left + posX + stepWidth, startY, separatorWidth, scaleHeight);
                    Fill separatorFill = new Fill((IChartNode)null)
                        {
                            nvjes = qbtts(series, steps, i),
                            m_enumGradientFillType = GradientFill.Solid,
                            m_enumStyle = RectFillStyle.ColorOnly
                        };
                    separatorRects.Add(separatorRect);
                    separatorFills.Add(separatorFill);
                }
                RectangleRD labelRect = oapfv(text, font);
                // The label is centered horizontally on the step's left boundary, at the current
                // posX.
                float labelX = (float)left + posX - (float)labelRect.Width / 2f;
                float labelY = (float)top + offset.Y + labelOffsetY + scaleHeight + (float)borderOffset;
                // The stored location is truncated to whole pixels, but the tcwui labels below are
                // placed at the unrounded labelX and labelY.
                labelRect.Location = new PointFloat((float)((int)(labelX)), (float)((int)(labelY)));

                // A label is only kept when qbtte reports no conflict with the areas already in
                // labelAreas. Because labelAreas gains entries as the loop runs, earlier labels
                // take priority over later ones.
                if (i < stepCount - 1 && !qbtte(labelAreas, labelRect))
                {
                    // For the first boundary, the palette's minimum-label flag decides visibility.
                    // Every other boundary uses its own step's flag.
                    if ((i == 0) ? palette.m_bShowMinValueLegendLabel : steps[i].m_bShowLegendLabel)
                    {
                        labelAreas.Add(new tcwzf(text, labelRect, false));
                        // The label takes the area's bepha field by ref, so it must be the area
                        // just appended at the end of labelAreas.
                        tcwui label = new tcwui(surfaces, null, text, new PointFloat(labelX, labelY), font, textColor, tcwsy.ucyjj, tcwsy.ucyjj, 0d, ref labelAreas[labelAreas.Count - 1].bepha);
                        label.fppvw = oapfv(text, font);
                        labels.Add(label);
                    }
                }
                else if (i == stepCount - 1)
                {
                    // For the last step, the maximum label's rectangle is placed one full step
                    // plus a separator to the right. This checks whether the last boundary label
                    // would collide with it.
                    string lastText = tcxas.npyhc(series, palette, stepCount - 1);
                    RectangleRD lastRect = oapfv(lastText, font);
                    lastRect.Location = new PointFloat((float)((int)(labelX + stepWidth + separatorWidth)), (float)((int)(labelY)));

                    // The last boundary label is shown only when the last step's flag is set, the
                    // label clears the existing areas, and it would not overlap the maximum label
                    // placed after the loop.
                    if (steps[stepCount - 1].m_bShowLegendLabel && !qbtte(labelAreas, labelRect))
                    {
                        if (!qbtte(new List<tcwzf> {
                            new tcwzf(text, labelRect, false)
                        }, lastRect))
                        {
                            labelAreas.Add(new tcwzf(text, labelRect, false));
                            tcwui lastLabel = new tcwui(surfaces, null, text, new PointFloat(labelX, labelY), font, textColor, tcwsy.ucyjj, tcwsy.ucyjj, 0d, ref labelAreas[labelAreas.Count - 1].bepha);
                            lastLabel.fppvw = oapfv(text, font);
                            labels.Add(lastLabel);
                        }
                    }
                }
                // Advances to the next step's left edge, including the separator strip.
                posX += stepWidth + separatorWidth;
            }
            // The maximum label is centered on the right end of the scale. It is added without an
            // overlap check, and its area is recorded as RectangleRD.Empty.
            if (steps[stepCount - 1].m_bShowLegendLabel)
            {
                string text3 = tcxas.npyhc(series, palette, stepCount - 1);
                RectangleRD maxLabelRect = oapfv(text3, font);
                labelAreas.Add(new tcwzf(text3, RectangleRD.Empty, false));
                tcwui item = new tcwui(surfaces, null, text3, new PointFloat((float)left + posX - (float)maxLabelRect.Width / 2f, (float)top + offset.Y + labelOffsetY + scaleHeight + (float)borderOffset), font, textColor, tcwsy.ucyjj, tcwsy.ucyjj, 0d, ref labelAreas[labelAreas.Count - 1].bepha);
                item.fppvw = oapfv(text3, font);
                labels.Add(item);
            }
            // The blend is assigned only after every color and position is filled. The brush is
            // then passed to the shape, and this method does not dispose it.
            brush.InterpolationColors = blend;
            scaleShape.cjsnk = brush;
            oapkn.atqeb(scaleShape, true);
        }

        /// <summary>
        /// Chooses the preview pattern from the series type and its wireframe setting. A setting of
        /// 0, or a series of another type, draws nothing. The gradient flag is true when the series
        /// palette type is Gradient.
        /// </summary>
        private void qbulk(object series, float x, float y, float stepX, float stepY, float width, float height, List<PaletteStep> steps, int stepIndex)
        {
            List<tcwxg> shapes = null;
            if ((series is SurfaceGridSeries3D))
            {
                SurfaceGridSeries3D surfaceGridSeries3D = series as SurfaceGridSeries3D;

                if ((int)(surfaceGridSeries3D.m_wireframeType) != 0)
                {
                    shapes = qbulm(x, y, width, height, stepX, stepY, surfaceGridSeries3D.m_lineStyleWireframe, surfaceGridSeries3D.m_wireframeType, steps, stepIndex, (surfaceGridSeries3D.m_palette.m_type == PaletteType.Gradient));
                }
            }
            else if ((series is SurfaceMeshSeries3D))
            {
                SurfaceMeshSeries3D surfaceMeshSeries3D = series as SurfaceMeshSeries3D;

                if ((int)(surfaceMeshSeries3D.m_wireframeType) != 0)
                {
                    shapes = qbulm(x, y, width, height, stepX, stepY, surfaceMeshSeries3D.m_lineStyleWireframe, surfaceMeshSeries3D.m_wireframeType, steps, stepIndex, (surfaceMeshSeries3D.m_palette.m_type == PaletteType.Gradient));
                }
            }
            else if ((series is WaterfallSeries3D))
            {
                WaterfallSeries3D waterfallSeries3D = series as WaterfallSeries3D;

                if ((int)(waterfallSeries3D.m_wireframeStyle) != 0)
                {
                    shapes = qbull(x, y, width, height, stepX, stepY, waterfallSeries3D.m_lineStyleWireframe, waterfallSeries3D.m_wireframeStyle, steps, stepIndex, (waterfallSeries3D.m_palette.m_type == PaletteType.Gradient));
                }
            }
            else if ((series is IntensitySeriesBase))
            {
                IntensitySeriesBase intensitySeriesBase = series as IntensitySeriesBase;

                if ((int)(intensitySeriesBase.m_wireframeType) != 0)
                {
                    // Intensity series keep their own wireframe enum, which tcwxo.hqdqf converts
                    // to the 3D enum that qbulm switches on.
                    shapes = qbulm(x, y, width, height, stepX, stepY, intensitySeriesBase.m_lineStyleWireframe, tcwxo.hqdqf(intensitySeriesBase.m_wireframeType), steps, stepIndex, (intensitySeriesBase.m_palette.m_type == PaletteType.Gradient));
                }
            }
            // Each returned shape is handed to oapkn.atqeb in list order.
            if (shapes != null)
            {
                foreach (tcwxg item in shapes)
                {
                    oapkn.atqeb(item, true);
                }
            }
        }

        /// <summary>
        /// Handles waterfall wireframe settings by mapping each one onto the matching 3D wireframe
        /// mode. A value not listed in the switch returns null.
        /// </summary>
        private List<tcwxg> qbull(float x, float y, float width, float height, float stepX, float stepY, LineStyle sourceStyle, WaterfallWireframeType wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
        {
            // Works on a copy of the color, pattern and width, so qbulo's later color writes never
            // touch the series' own line style.
            LineStyle @lineStyle = new LineStyle(null);
            @lineStyle.nvjes = sourceStyle.nvjes;
            @lineStyle.m_enumPattern = sourceStyle.m_enumPattern;
            @lineStyle.m_dWidth = sourceStyle.m_dWidth;
            // For palette-by-Y, the copy takes the current step's color. qbulo also assigns that
            // color for this mode.
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                @lineStyle.nvjes = steps[stepIndex].nvjes;
            }
            List<tcwxg> result = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    result = qbulo(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, steps, stepIndex, @lineStyle, gradient);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    result = qbulo(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, steps, stepIndex, @lineStyle, gradient);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    result = qbuln(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, @lineStyle);
                    break;
            }
            // The shapes have already been built from this style by the time it is disposed.
            @lineStyle.Dispose();
            return result;
        }

        /// <summary>
        /// Routes a 3D or intensity wireframe setting to a dot or line builder, using a copied line
        /// style. Any unlisted value returns null.
        /// </summary>
        private List<tcwxg> qbulm(float x, float y, float width, float height, float stepX, float stepY, LineStyle sourceStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, bool gradient)
        {
            LineStyle @lineStyle = new LineStyle(null);
            @lineStyle.nvjes = sourceStyle.nvjes;
            @lineStyle.m_enumPattern = sourceStyle.m_enumPattern;
            // The copy's nvjfe is set to tcwti.fjdce rather than copied from the source style.
            @lineStyle.nvjfe = tcwti.fjdce;
            @lineStyle.m_dWidth = sourceStyle.m_dWidth;
            List<tcwxg> result = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    // Plain dots use the line color with no gradient. The height is cut by half a
                    // row so the last row of cell-centered dots stays inside the area.
                    result = qbulq(true, x, y, stepX, stepY, width, height - stepY / 2f, wireframeType, @lineStyle.nvjes, steps, stepIndex, false, false);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    result = qbulq(true, x, y, stepX, stepY, width, height - stepY / 2f, wireframeType, @lineStyle.nvjes, steps, stepIndex, gradient, false);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    // Source-point coloring ignores the line style and uses spectrum colors from
                    // qbulp.
                    result = qbulp(true, x, y, width, height, stepX, stepY);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    result = qbulo(x, y, width, height, stepX, stepY, wireframeType, steps, stepIndex, @lineStyle, gradient);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    result = qbuln(x, y, width, height, stepX, stepY, wireframeType, @lineStyle);
                    break;
            }
            @lineStyle.Dispose();
            return result;
        }

        /// <summary>
        /// Draws a grid whose colors follow ColorSpectrumArray from top to bottom. The area's
        /// height is split into length − 1 bands, and each line interpolates between the two
        /// entries bounding its band. The array must hold at least two entries, because bandIndex +
        /// 1 is read.
        /// </summary>
        private List<tcwxg> qbuln(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle sourceStyle)
        {
            List<tcwxg> list = new List<tcwxg>();
            ColorRD colorFrom = ColorRD.Red;
            ColorRD colorTo = ColorRD.Violet;
            PointFloat[] points = new PointFloat[2];
            int spectrumLength = LanneRen.ColorSpectrumArray.Length;
            // For example, a height of 100 with a five-entry spectrum gives bands of 25. A line at
            // y + 30 is in band 1, which starts at 25, so its ratio is 20, on a 0..100 scale.
            float bandHeight = height / (float)(spectrumLength - 1);
            float bandStart = y;
            int bandIndex = 0;
            float lineY = y;
            while (lineY < y + height)
            {
                // The band advances at most one step per line, so a stepY larger than bandHeight
                // would leave bandIndex behind the true position.
                if (bandStart + bandHeight < lineY)
                {
                    bandStart += bandHeight;
                    bandIndex++;
                }
                double ratio = (lineY - bandStart) / bandHeight * 100f;
                colorFrom = LanneRen.ColorSpectrumArray[bandIndex];
                colorTo = LanneRen.ColorSpectrumArray[bandIndex + 1];
                points[0] = new PointFloat(x, lineY);
                points[1] = new PointFloat(x + width, lineY);
                // Each line gets its own LineStyle so it can carry a distinct color. The style is
                // disposed right after its shape is created.
                LineStyle lineStyle = new LineStyle(null);
                lineStyle.nvjes = colorFrom.vhurk(colorTo, ratio);
                lineStyle.m_enumAntiAliasing = sourceStyle.m_enumAntiAliasing;
                lineStyle.nvjfe = sourceStyle.nvjfe;
                lineStyle.m_enumPattern = sourceStyle.m_enumPattern;
                lineStyle.m_dWidth = sourceStyle.m_dWidth;
                lineStyle.m_iPatternScale = sourceStyle.m_iPatternScale;
                list.Add(oapkn.atqef(points, true, lineStyle, false));
                lineStyle.Dispose();
                lineY += stepY;
            }
            // Vertical lines are split into stepY-long segments so the color can change down each
            // column.
            float lineX = x;
            while (lineX < x + width)
            {
                bandStart = y;
                bandIndex = 0;
                float segmentY = y;
                while (segmentY < y + height)
                {
                    // The final segment is pulled back to end exactly at the bottom edge. After
                    // the increment, segmentY reaches y + height and the inner loop stops.
                    if (y + height < segmentY + stepY)
                    {
                        segmentY = y + height - stepY;
                    }
                    if (bandStart + bandHeight < segmentY)
                    {
                        bandStart += bandHeight;
                        bandIndex++;
                    }
                    double ratio2 = (segmentY - bandStart) / bandHeight * 100f;
                    colorFrom = LanneRen.ColorSpectrumArray[bandIndex];
                    colorTo = LanneRen.ColorSpectrumArray[bandIndex + 1];
                    points[0] = new PointFloat(lineX, segmentY);
                    points[1] = new PointFloat(lineX, segmentY + stepY);
                    LineStyle lineStyle2 = new LineStyle(null);
                    lineStyle2.nvjes = colorFrom.vhurk(colorTo, ratio2);
                    lineStyle2.m_enumAntiAliasing = sourceStyle.m_enumAntiAliasing;
                    lineStyle2.nvjfe = sourceStyle.nvjfe;
                    lineStyle2.m_enumPattern = sourceStyle.m_enumPattern;
                    lineStyle2.m_dWidth = sourceStyle.m_dWidth;
                    lineStyle2.m_iPatternScale = sourceStyle.m_iPatternScale;
                    list.Add(oapkn.atqef(points, true, lineStyle2, false));
                    lineStyle2.Dispose();
                    segmentY += stepY;
                }
                lineX += stepX;
            }
            return list;
        }

        /// <summary>
        /// Draws a grid of horizontal rows every stepY and vertical columns every stepX. With the
        /// gradient flag set, colors blend from the previous palette step's color to the current
        /// one. It writes lineStyleBase.nvjes in palette modes, so callers pass a disposable copy.
        /// </summary>
        private List<tcwxg> qbulo(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> steps, int stepIndex, LineStyle lineStyleBase, bool gradient)
        {
            List<tcwxg> list = new List<tcwxg>();
            ColorRD color = steps[stepIndex].nvjes;
            // For step 0 there is no previous step, so both ends of the gradient are the same
            // color.
            ColorRD previousColor = 1 <= stepIndex ? steps[stepIndex - 1].nvjes : color;
            // Plain wireframe always uses the line's own color with no gradient. Palette modes
            // recolor the base style to the step color for non-gradient lines.
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                color = lineStyleBase.nvjes;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                lineStyleBase.nvjes = color;
            }
            PointFloat[] points = new PointFloat[2];
            double segmentIndex = 0.0;
            // The gradient ratio for segment k is 100·k/segmentCount. For example, a width of 100
            // with stepX 20 gives ratios 0, 20, 40, 60 and 80.
            double segmentCount = width / stepX;
            float lineY = y;
            while (lineY < y + height)
            {
                if (gradient)
                {
                    segmentIndex = 0.0;
                    float segmentX = x;
                    // Row segments stop one pixel short of the right edge. A segment that would
                    // pass it is shifted left to end exactly there, so the loop ends after that
                    // segment.
                    while (segmentX < x + width - 1f)
                    {
                        if (x + width - 1f < segmentX + stepX)
                        {
                            segmentX = x + width - stepX - 1f;
                        }
                        double ratio = 100.0 * segmentIndex / segmentCount;
                        points[0] = new PointFloat(segmentX, lineY);
                        points[1] = new PointFloat(segmentX + stepX, lineY);
                        LineStyle lineStyle = new LineStyle(null);
                        lineStyle.nvjes = previousColor.vhurk(color, ratio);
                        lineStyle.m_enumAntiAliasing = lineStyleBase.m_enumAntiAliasing;
                        lineStyle.nvjfe = lineStyleBase.nvjfe;
                        lineStyle.m_enumPattern = lineStyleBase.m_enumPattern;
                        lineStyle.m_dWidth = lineStyleBase.m_dWidth;
                        lineStyle.m_iPatternScale = lineStyleBase.m_iPatternScale;
                        list.Add(oapkn.atqef(points, true, lineStyle, false));
                        lineStyle.Dispose();
                        segmentIndex += 1.0;
                        segmentX += stepX;
                    }
                }
                else
                {
                    // Without a gradient, each row is one line across the full width in the base
                    // style.
                    points[0] = new PointFloat(x, lineY);
                    points[1] = new PointFloat(x + width, lineY);
                    list.Add(oapkn.atqef(points, true, lineStyleBase, false));
                }
                lineY += stepY;
            }
            segmentIndex = 0.0;
            segmentCount = width / stepX;
            float lineX = x;
            // Vertical lines run the full height. In gradient mode each column's color uses the
            // same ratio as the row segment at that x position.
            while (lineX < x + width)
            {
                points[0] = new PointFloat(lineX, y);
                points[1] = new PointFloat(lineX, y + height);
                if (gradient)
                {
                    LineStyle lineStyle2 = new LineStyle(null);
                    lineStyle2.m_enumAntiAliasing = lineStyleBase.m_enumAntiAliasing;
                    lineStyle2.nvjfe = lineStyleBase.nvjfe;
                    lineStyle2.m_enumPattern = lineStyleBase.m_enumPattern;
                    lineStyle2.m_dWidth = lineStyleBase.m_dWidth;
                    lineStyle2.m_iPatternScale = lineStyleBase.m_iPatternScale;
                    double ratio2 = 100.0 * segmentIndex / segmentCount;
                    lineStyle2.nvjes = previousColor.vhurk(color, ratio2);
                    list.Add(oapkn.atqef(points, true, lineStyle2, false));
                    lineStyle2.Dispose();
                    segmentIndex += 1.0;
                }
                else
                {
                    list.Add(oapkn.atqef(points, true, lineStyleBase, false));
                }
                lineX += stepX;
            }
            return list;
        }

        /// <summary>
        /// Builds one point-cloud shape of dots at cell centers, colored by ColorSpectrumArray.
        /// With columnsFirst true the spectrum runs down the height. Otherwise it runs across the
        /// width, and rows are visited from the bottom up.
        /// </summary>
        private List<tcwxg> qbulp(bool columnsFirst, float x, float y, float width, float height, float stepX, float stepY)
        {
            List<tcwxg> list = new List<tcwxg>();
            ColorRD colorFrom = ColorRD.Red;
            ColorRD colorTo = ColorRD.Violet;

            // The arrays are sized from the grid dimensions plus one cell in each direction, with
            // at least one point. Slots the loops do not reach keep their default values.
            float columns = (float)((int)(width / stepX + 1f));
            float rows = (float)((int)(height / stepY + 1f));
            int pointCount = (int)(Math.Max(1f, columns) * Math.Max(1f, rows));

            PointFloat[] points = new PointFloat[pointCount];
            ColorRD[] colors = new ColorRD[pointCount];
            int pointIndex = 0;
            int spectrumLength = LanneRen.ColorSpectrumArray.Length;
            if (columnsFirst)
            {
                float bandSize = height / (float)(spectrumLength - 1);
                float columnX = 0f;

                while (columnX < width)
                {
                    float bandStart = 0f;
                    int bandIndex = 0;
                    float rowY = 0f;
                    // Stopping half a row short keeps the last row's centers (rowY + stepY/2)
                    // inside the height.
                    float rowLimit = height - stepY / 2f;
                    while (rowY < rowLimit)
                    {
                        if (bandStart + bandSize < rowY)
                        {
                            bandStart += bandSize;
                            bandIndex++;
                        }
                        double ratio = (rowY - bandStart) / bandSize * 100f;
                        colorFrom = LanneRen.ColorSpectrumArray[bandIndex];
                        colorTo = LanneRen.ColorSpectrumArray[bandIndex + 1];
                        colors[pointIndex] = colorFrom.vhurk(colorTo, ratio);
                        // Each dot sits at the center of its cell, offset half a step from the
                        // cell's corner.
                        points[pointIndex++] = new PointFloat(x + columnX + stepX / 2f, y + rowY + stepY / 2f);
                        rowY += stepY;
                    }
                    columnX += stepX;
                }
            }
            else
            {
                // In this branch the bands split the width, so the color changes from left to
                // right along each row.
                float bandSize = width / (float)(spectrumLength - 1);

                // Rows start at the bottom edge and move up. Each center is half a step above
                // rowY, and the loop stops before a center would fall at or above y.
                float rowY = height;
                while (0f < rowY - stepY / 2f)
                {
                    float bandStart = 0f;
                    int bandIndex = 0;
                    float columnX = 0f;
                    while (columnX < width)
                    {
                        if (bandStart + bandSize < columnX)
                        {
                            bandStart += bandSize;
                            bandIndex++;
                        }
                        double ratio2 = (columnX - bandStart) / bandSize * 100f;
                        colorFrom = LanneRen.ColorSpectrumArray[bandIndex];
                        colorTo = LanneRen.ColorSpectrumArray[bandIndex + 1];
                        colors[pointIndex] = colorFrom.vhurk(colorTo, ratio2);
                        points[pointIndex++] = new PointFloat(x + columnX + stepX / 2f, y + rowY - stepY / 2f);
                        columnX += stepX;
                    }
                    rowY -= stepY;
                }
            }
            // Points and colors are passed together as parallel arrays, producing a single shape.
            list.Add(oapkn.atqfh(points, colors));
            return list;
        }

        /// <summary>
        /// Builds one dot-cloud shape colored from the palette. Dots mode uses baseColor.
        /// DotsPalettedByY can shade from the previous step's color to the current one, one color
        /// per column or row, and any other mode uses the step color flat.
        /// </summary>
        private List<tcwxg> qbulq(bool columnsFirst, float x, float y, float stepX, float stepY, float width, float height, SurfaceWireframeType3D wireframeType, ColorRD baseColor, List<PaletteStep> steps, int stepIndex, bool gradient, bool ascendingRows)
        {
            ColorRD color = steps[stepIndex].nvjes;
            ColorRD previousColor = 1 <= stepIndex ? steps[stepIndex - 1].nvjes : color;
            float columns = (float)((int)(width / stepX + 1f));
            float rows = (float)((int)(height / stepY + 1f));
            int pointCount = (int)(Math.Max(1f, columns) * Math.Max(1f, rows));
            // Only palette-by-Y keeps the caller's gradient flag. Palette-by-value dots are always
            // one flat step color.
            if (wireframeType != SurfaceWireframeType3D.DotsPalettedByY)
            {
                gradient = false;
            }
            PointFloat[] points = new PointFloat[pointCount];
            ColorRD[] colors = new ColorRD[pointCount];
            ColorRD dotColor = color;
            if (wireframeType == SurfaceWireframeType3D.Dots)
            {
                dotColor = baseColor;
            }
            double gradientIndex = 0.0;
            int pointIndex = 0;
            if (columnsFirst)
            {
                // Columns run from the right edge down to 0 inclusive. That is floor(width/stepX)
                // + 1 columns, matching the columns count used for the ratio and the array size.
                float columnX = width;
                while (0f <= columnX)
                {
                    if (gradient)
                    {
                        // For example, with 6 columns the ratios are 0, 16.7, 33.3, 50, 66.7 and
                        // 83.3, so the last column stops short of the full current color.
                        double ratio = 100.0 * gradientIndex / (double)columns;
                        dotColor = previousColor.vhurk(color, ratio);
                        gradientIndex += 1.0;
                    }
                    float rowY = 0f;
                    while (rowY < height)
                    {
                        colors[pointIndex] = dotColor;
                        points[pointIndex++] = new PointFloat(x + columnX + stepX / 2f, y + rowY + stepY / 2f);
                        rowY += stepY;
                    }
                    columnX -= stepX;
                }
            }
            else if (ascendingRows)
            {
                // Ascending rows go from the top down, with centers half a step above rowY. This
                // differs from the columns-first branch, which offsets them downward.
                float rowY = 0f;
                while (rowY < height)
                {
                    if (gradient)
                    {
                        double ratio2 = 100.0 * gradientIndex / (double)rows;
                        dotColor = previousColor.vhurk(color, ratio2);
                        gradientIndex += 1.0;
                    }
                    float columnX = 0f;
                    while (columnX < width)
                    {
                        colors[pointIndex] = dotColor;
                        points[pointIndex++] = new PointFloat(x + columnX + stepX / 2f, y + rowY - stepY / 2f);
                        columnX += stepX;
                    }
                    rowY += stepY;
                }
            }
            else
            {
                // Descending rows mirror qbulp's row order, starting at the bottom and stopping
                // before a center would fall at or above y.
                float rowY = height;
                while (0f < rowY - stepY / 2f)
                {
                    if (gradient)
                    {
                        double ratio3 = 100.0 * gradientIndex / (double)rows;
                        dotColor = previousColor.vhurk(color, ratio3);
                        gradientIndex += 1.0;
                    }
                    float columnX = 0f;
                    while (columnX < width)
                    {
                        colors[pointIndex] = dotColor;
                        points[pointIndex++] = new PointFloat(x + columnX + stepX / 2f, y + rowY - stepY / 2f);
                        columnX += stepX;
                    }
                    rowY -= stepY;
                }
            }
            List<tcwxg> list = new List<tcwxg>(1);
            list.Add(oapkn.atqfh(points, colors));
            return list;
        }

        /// <summary>
        /// Fills rect through qbukt. For FromSurfacePoints it paints length − 1 horizontal bands
        /// instead of one fill. Each band takes consecutive ColorSpectrumArray entries as its two
        /// fill colors.
        /// </summary>
        private void qbulr(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD bounds)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // For example, a rect 100 high with a five-entry spectrum gives four bands 25
                // high, starting at rect.Y.
                float bandHeight = rect.Height / (float)(LanneRen.ColorSpectrumArray.Length - 1);
                float bandY = rect.Y;
                for (int i = 0; i < LanneRen.ColorSpectrumArray.Length - 1; i++)
                {
                    RectangleRD bandRect = new RectangleRD(rect.X, bandY, rect.Width, bandHeight);
                    // The caller's Fill is changed in place. After the loop it keeps the last
                    // band's two spectrum colors.
                    fill.nvjes = LanneRen.ColorSpectrumArray[i + 1];
                    fill.nvjew = LanneRen.ColorSpectrumArray[i];
                    qbukt(bandRect, fill, true);
                    bandY += bandHeight;
                }
                return;
            }
            // Any other fill style draws the whole rectangle once with the fill unchanged.
            qbukt(rect, fill, true);
        }
    }
}
