/*
 * Builds the line and dot primitives that draw wireframe grids and dot grids over rectangular
 * areas of the chart, and also draws legend boxes and refreshes the chart's views.
 * CreateWaterfallWireframe picks between CreateWireframe and CreateSpectrumWireframeY. The other
 * builders take an area, grid steps and either palette steps or ColorSpectrumArray, and return a
 * list of primitives produced by m_rd. Palette-colored variants use the color of step paletteIndex
 * and of the step before it; with gradient on, they pass vhurk a percent that grows from 0 for
 * each line, segment or row. DrawLegendBox draws the box, shadow and clipping through
 * DrawBoxWithShadow, and restores the fill colors it changes for highlighting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Itemization;
using ElvaRo.WinForms.Charting.Legends.TreeLegend;
using ElvaRo.WinForms.Charting.PaletteEditor;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D.DataSeriesTypes;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewXY.DataSeriesTypes;


namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Returns null for WaterfallWireframeType.None, otherwise the primitives of the chosen
        /// builder. It works on a new LineStyle that takes over only lineStyle's nvjes, pattern and
        /// width. CreateWireframe may overwrite nvjes on the style it is given, and that write
        /// lands on this new style; the new style is disposed once the primitives are built.
        /// </summary>
        private List<global::tcwpc> CreateWaterfallWireframe(float x, float y, float width, float height, float stepX, float stepY, LineStyle lineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> paletteSteps, int paletteIndex, bool gradient)
        {
            LineStyle style = new LineStyle(null);
            style.nvjes = lineStyle.nvjes;
            style.m_enumPattern = lineStyle.m_enumPattern;
            style.m_dWidth = lineStyle.m_dWidth;
            // For palette-by-Y the new style starts in the color of palette step paletteIndex, so
            // paletteIndex must then lie within paletteSteps.
            if (wireframeType == WaterfallWireframeType.WireframePalettedByY)
            {
                style.nvjes = paletteSteps[paletteIndex].nvjes;
            }

            List<global::tcwpc> primitives = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    primitives = CreateWireframe(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, paletteSteps, paletteIndex, style, gradient);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    primitives = CreateWireframe(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, paletteSteps, paletteIndex, style, gradient);
                    break;
                // Source-point coloring is drawn with the spectrum colors of
                // CreateSpectrumWireframeY, so paletteSteps, paletteIndex and gradient play no
                // part in that case.
                case WaterfallWireframeType.WireframeSourcePointColored:
                    primitives = CreateSpectrumWireframeY(x, y, width, height, stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, style);
                    break;
                case WaterfallWireframeType.None:
                    break;
            }

            style.Dispose();
            return primitives;
        }

        /// <summary>
        /// Draws vertical lines every stepX across the width, each spanning from y toward y -
        /// height. It then draws rows every stepY toward y - height, each split into segments of
        /// stepX. Colors come from ColorSpectrumArray spread evenly over the width: each line or
        /// segment passes its band's two colors and its percent within that band to vhurk, and the
        /// result goes through vhurj to m_rd.mcrmc.
        /// </summary>
        private List<global::tcwpc> CreateSpectrumWireframeX(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<global::tcwpc> primitives = new List<global::tcwpc>();
            ColorRD startColor = ColorRD.Red;
            ColorRD endColor = ColorRD.Violet;
            PointFloat[] points = new PointFloat[2];
            // Both passes start from this decremented y and run toward y - height.
            y--;
            int spectrumCount = ColorSpectrumArray.Length;
            // N spectrum colors make N - 1 bands of equal width; for example, width 120 and 7
            // colors give bands of 20.
            float spectrumStep = width / (spectrumCount - 1);
            float spectrumStart = x;
            int spectrumIndex = 0;
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                // The band advances at most once per line, and only when lineX is strictly past
                // the band's end. Example with band 20 and stepX 10: offsets 0, 10 and 20 stay in
                // band 0 with percents 0, 50 and 100; offset 30 moves to band 1 at percent 50.
                if (spectrumStart + spectrumStep < lineX)
                {
                    spectrumStart += spectrumStep;
                    spectrumIndex++;
                }

                double percent = (lineX - spectrumStart) / spectrumStep * 100f;
                startColor = ColorSpectrumArray[spectrumIndex];
                endColor = ColorSpectrumArray[spectrumIndex + 1];
                points[0] = new PointFloat(lineX, y);
                points[1] = new PointFloat(lineX, y - height);
                primitives.Add(m_rd.mcrmc(points, true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, startColor.vhurk(endColor, percent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
            }

            // Rows run from y toward y - height. Band tracking restarts at x for every row, so
            // each row gets the same color sequence along X.
            for (float lineY = y; y - height < lineY; lineY -= stepY)
            {
                spectrumStart = x;
                spectrumIndex = 0;
                for (float segmentX = x; segmentX < x + width; segmentX += stepX)
                {
                    // Clamps the last segment so it ends exactly at x + width. For example, width
                    // 25 and stepX 10 give segments at offsets 0 and 10, then 15 to 25 in place of
                    // 20 to 30, after which the increment reaches x + width and the loop stops.
                    if (x + width < segmentX + stepX)
                    {
                        segmentX = x + width - stepX;
                    }

                    if (spectrumStart + spectrumStep < segmentX)
                    {
                        spectrumStart += spectrumStep;
                        spectrumIndex++;
                    }

                    double segmentPercent = (segmentX - spectrumStart) / spectrumStep * 100f;
                    startColor = ColorSpectrumArray[spectrumIndex];
                    endColor = ColorSpectrumArray[spectrumIndex + 1];
                    points[0] = new PointFloat(segmentX, lineY);
                    points[1] = new PointFloat(segmentX + stepX, lineY);
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, startColor.vhurk(endColor, segmentPercent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                }
            }

            return primitives;
        }

        /// <summary>
        /// Mirrors CreateSpectrumWireframeX with X and Y swapped and Y increasing. It draws
        /// horizontal lines every stepY from y up to, but not including, y + height, each in one
        /// spectrum color chosen by its position in the height. It then draws vertical columns
        /// every stepX, split into stepY segments colored the same way. y is not decremented here.
        /// </summary>
        private List<global::tcwpc> CreateSpectrumWireframeY(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<global::tcwpc> primitives = new List<global::tcwpc>();
            ColorRD startColor = ColorRD.Red;
            ColorRD endColor = ColorRD.Violet;
            PointFloat[] points = new PointFloat[2];
            int spectrumCount = ColorSpectrumArray.Length;
            // Spectrum bands are spread over the height, one fewer band than there are colors.
            float spectrumStep = height / (spectrumCount - 1);
            float spectrumStart = y;
            int spectrumIndex = 0;
            for (float lineY = y; lineY < y + height; lineY += stepY)
            {
                // As in the X variant, the band moves on at most once per line, and only once
                // lineY is strictly beyond it.
                if (spectrumStart + spectrumStep < lineY)
                {
                    spectrumStart += spectrumStep;
                    spectrumIndex++;
                }

                double percent = (lineY - spectrumStart) / spectrumStep * 100f;
                startColor = ColorSpectrumArray[spectrumIndex];
                endColor = ColorSpectrumArray[spectrumIndex + 1];
                points[0] = new PointFloat(x, lineY);
                points[1] = new PointFloat(x + width, lineY);
                primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, startColor.vhurk(endColor, percent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
            }

            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                spectrumStart = y;
                spectrumIndex = 0;
                for (float segmentY = y; segmentY < y + height; segmentY += stepY)
                {
                    // Clamps the last segment to end at y + height so a column never runs past the
                    // area; the following increment then ends the loop.
                    if (y + height < segmentY + stepY)
                    {
                        segmentY = y + height - stepY;
                    }

                    if (spectrumStart + spectrumStep < segmentY)
                    {
                        spectrumStart += spectrumStep;
                        spectrumIndex++;
                    }

                    double segmentPercent = (segmentY - spectrumStart) / spectrumStep * 100f;
                    startColor = ColorSpectrumArray[spectrumIndex];
                    endColor = ColorSpectrumArray[spectrumIndex + 1];
                    points[0] = new PointFloat(lineX, segmentY);
                    points[1] = new PointFloat(lineX, segmentY + stepY);
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, startColor.vhurk(endColor, segmentPercent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                }
            }

            return primitives;
        }

        /// <summary>
        /// Collects one dot per grid cell center into a point array and a color array, and returns
        /// them as the only primitive in the list, built by m_rd.mcrmn. The Dots type uses
        /// dotColor; the other types use the color of palette step paletteIndex, or the ColorRD
        /// built from bytes below when the index is past the end. Gradient, kept only for the two
        /// paletted dot types, runs from the previous step's color to this step's color across
        /// columns in horizontal mode, or across rows otherwise.
        /// </summary>
        private List<global::tcwpc> CreateDotPrimitives(bool horizontal, float x, float y, float stepX, float stepY, float width, float height, SurfaceWireframeType3D wireframeType, ColorRD dotColor, List<PaletteStep> paletteSteps, int paletteIndex, bool gradient, bool ascending)
        {
            List<global::tcwpc> primitives = new List<global::tcwpc>();
            ColorRD paletteColor = ((paletteIndex < paletteSteps.Count) ? new ColorRD(paletteSteps[paletteIndex].nvjes.Color) : new ColorRD(byte.MaxValue, byte.MaxValue, 0, 0));
            // For paletteIndex 0 there is no previous step, so the gradient starts from
            // paletteColor itself.
            ColorRD previousColor = ((1 <= paletteIndex) ? new ColorRD(paletteSteps[paletteIndex - 1].nvjes.Color) : paletteColor);
            // The casts truncate: width 100 with stepX 10 gives 11 columns, height 50 with stepY
            // 10 gives 6 rows, and capacity is 66. Math.Max keeps capacity at least 1 when a count
            // is zero or negative.
            float columnCount = (int)(width / stepX + 1f);
            float rowCount = (int)(height / stepY + 1f);
            int capacity = (int)(Math.Max(1f, columnCount) * Math.Max(1f, rowCount));
            switch (wireframeType)
            {
                // Gradient survives only for the two paletted dot types; Dots and any other type
                // give one color to every dot.
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    break;
                default:
                    gradient = false;
                    break;
            }

            PointFloat[] points = new PointFloat[capacity];
            ColorRD[] colors = new ColorRD[capacity];
            ColorRD color = paletteColor;
            if (wireframeType == SurfaceWireframeType3D.Dots)
            {
                color = dotColor;
            }

            double step = 0.0;
            int pointIndex = 0;
            if (horizontal)
            {
                // Horizontal mode walks columns from offsetX = width down to 0 inclusive, so width
                // 100 with stepX 10 visits 11 columns; each column takes rows at offsets from 0 up
                // to below height. The percent grows by one column per step, giving 0, 9.09 up to
                // 90.9 for 11 columns.
                for (float offsetX = width; 0f <= offsetX; offsetX -= stepX)
                {
                    if (gradient)
                    {
                        double percent = 100.0 * step / (double)columnCount;
                        color = previousColor.vhurk(paletteColor, percent);
                        step += 1.0;
                    }

                    for (float offsetY = 0f; offsetY < height; offsetY += stepY)
                    {
                        colors[pointIndex] = color;
                        // Each dot sits half a step inside its cell, at the cell center.
                        points[pointIndex++] = new PointFloat(x + offsetX + stepX / 2f, y + offsetY + stepY / 2f);
                    }
                }
            }
            else if (ascending)
            {
                // Ascending mode walks rows from offset 0 up to below height. For example, height
                // 50 with stepY 10 gives rows centered at y + 5 to y + 45, colored at 0, 16.7 up
                // to 66.7 percent, since rowCount is 6.
                for (float offsetY = 0f; offsetY < height; offsetY += stepY)
                {
                    if (gradient)
                    {
                        double percent = 100.0 * step / (double)rowCount;
                        color = previousColor.vhurk(paletteColor, percent);
                        step += 1.0;
                    }

                    for (float offsetX = 0f; offsetX < width; offsetX += stepX)
                    {
                        colors[pointIndex] = color;
                        points[pointIndex++] = new PointFloat(x + offsetX + stepX / 2f, y + offsetY + stepY / 2f);
                    }
                }
            }
            else
            {
                // Descending mode visits the same row centers in reverse. For height 50 with stepY
                // 10, offsetY runs 50, 40, 30, 20, 10 and stops when offsetY - stepY / 2 is no
                // longer positive; the dots sit at y + 45 down to y + 5, so the gradient starts at
                // the row with the largest Y.
                for (float offsetY = height; 0f < offsetY - stepY / 2f; offsetY -= stepY)
                {
                    if (gradient)
                    {
                        double percent = 100.0 * step / (double)rowCount;
                        color = previousColor.vhurk(paletteColor, percent);
                        step += 1.0;
                    }

                    for (float offsetX = 0f; offsetX < width; offsetX += stepX)
                    {
                        colors[pointIndex] = color;
                        points[pointIndex++] = new PointFloat(x + offsetX + stepX / 2f, y + offsetY - stepY / 2f);
                    }
                }
            }

            // All dots go into one primitive, so the returned list holds exactly one element.
            primitives.Add(m_rd.mcrmn(points, colors));
            return primitives;
        }

        /// <summary>
        /// Uses the same grid and single-primitive result as CreateDotPrimitives, but takes each
        /// dot's color from ColorSpectrumArray by position. In horizontal mode the position is
        /// along Y within each column; otherwise it is along X within each row. Band tracking
        /// restarts for every column or row.
        /// </summary>
        private List<global::tcwpc> CreateSpectrumDotPrimitives(bool horizontal, float x, float y, float width, float height, float stepX, float stepY)
        {
            List<global::tcwpc> primitives = new List<global::tcwpc>();
            ColorRD startColor = ColorRD.Red;
            ColorRD endColor = ColorRD.Violet;
            float columnCount = (int)(width / stepX + 1f);
            float rowCount = (int)(height / stepY + 1f);
            int capacity = (int)(Math.Max(1f, columnCount) * Math.Max(1f, rowCount));
            PointFloat[] points = new PointFloat[capacity];
            ColorRD[] colors = new ColorRD[capacity];
            int pointIndex = 0;
            int spectrumCount = ColorSpectrumArray.Length;
            if (horizontal)
            {
                float spectrumStep = height / (spectrumCount - 1);
                for (float offsetX = 0f; offsetX < width; offsetX += stepX)
                {
                    float spectrumStart = 0f;
                    int spectrumIndex = 0;
                    // Rows stop once offsetY reaches height - stepY / 2, so a final partial row no
                    // taller than half a step gets no dots. For example, height 50 with stepY 10
                    // gives rows at offsets 0 to 40, and height 44 gives rows at 0 to 30.
                    for (float offsetY = 0f; offsetY < height - stepY / 2f; offsetY += stepY)
                    {
                        if (spectrumStart + spectrumStep < offsetY)
                        {
                            spectrumStart += spectrumStep;
                            spectrumIndex++;
                        }

                        double percent = (offsetY - spectrumStart) / spectrumStep * 100f;
                        startColor = ColorSpectrumArray[spectrumIndex];
                        endColor = ColorSpectrumArray[spectrumIndex + 1];
                        colors[pointIndex] = startColor.vhurk(endColor, percent);
                        points[pointIndex++] = new PointFloat(x + offsetX + stepX / 2f, y + offsetY + stepY / 2f);
                    }
                }
            }
            else
            {
                float spectrumStep = width / (spectrumCount - 1);
                // Rows run from height downward with dots at y + offsetY - stepY / 2, the same
                // descending order as CreateDotPrimitives.
                for (float offsetY = height; 0f < offsetY - stepY / 2f; offsetY -= stepY)
                {
                    float spectrumStart = 0f;
                    int spectrumIndex = 0;
                    for (float offsetX = 0f; offsetX < width; offsetX += stepX)
                    {
                        if (spectrumStart + spectrumStep < offsetX)
                        {
                            spectrumStart += spectrumStep;
                            spectrumIndex++;
                        }

                        double percent = (offsetX - spectrumStart) / spectrumStep * 100f;
                        startColor = ColorSpectrumArray[spectrumIndex];
                        endColor = ColorSpectrumArray[spectrumIndex + 1];
                        colors[pointIndex] = startColor.vhurk(endColor, percent);
                        points[pointIndex++] = new PointFloat(x + offsetX + stepX / 2f, y + offsetY - stepY / 2f);
                    }
                }
            }

            primitives.Add(m_rd.mcrmn(points, colors));
            return primitives;
        }

        /// <summary>
        /// Draws a wireframe downward from y - 1 to y - height: vertical lines every stepX, then
        /// horizontal lines every stepY. With gradient on, colors go from previousColor to
        /// paletteColor, and swapColors reverses that direction. An out-of-range paletteIndex falls
        /// back to ColorRD.Red.
        /// </summary>
        private List<global::tcwpc> CreateDescendingWireframe(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps, int paletteIndex, LineStyle lineStyle, bool gradient, bool swapColors)
        {
            List<global::tcwpc> primitives = new List<global::tcwpc>();
            ColorRD paletteColor = ((paletteSteps.Count <= paletteIndex) ? ColorRD.Red : paletteSteps[paletteIndex].nvjes);
            ColorRD previousColor = ((1 <= paletteIndex) ? paletteSteps[paletteIndex - 1].nvjes : paletteColor);
            double step = 0.0;
            // stepCount comes from the full height and stepY before any clamping below, and is the
            // divisor for both passes; for example, height 25 with stepY 10 gives 2.5.
            double stepCount = height / stepY;
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                // Wireframe keeps the style's own color and draws every line whole.
                paletteColor = lineStyle.nvjes;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Paletted types set lineStyle.nvjes to the palette step's color, which is what
                // the non-gradient lines below read.
                lineStyle.nvjes = paletteColor;
                if (swapColors)
                {
                    // Swapping makes the gradient run from this step's color toward the previous
                    // step's color.
                    ColorRD swap = paletteColor;
                    paletteColor = previousColor;
                    previousColor = swap;
                }
            }

            PointFloat[] points = new PointFloat[2];
            y--;
            // stepY may be shrunk to height in the vertical pass, so the original is kept and
            // restored before the horizontal pass.
            float originalStepY = stepY;
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                if (gradient)
                {
                    step = 0.0;
                    // A step larger than the area becomes a single segment spanning the full
                    // height.
                    if (height < stepY)
                    {
                        stepY = height;
                    }

                    bool proceed = true;
                    for (float segmentY = y; y - height < segmentY && proceed; segmentY -= stepY)
                    {
                        // Pulls the last segment up so it ends exactly at y - height, and stops
                        // the loop. Example with height 25, stepY 10 and stepCount 2.5: segments
                        // start at y, y - 10, then y - 15 instead of y - 20, with percents 0, 40
                        // and 80.
                        if (segmentY - stepY < y - height)
                        {
                            segmentY = y - height + stepY;
                            proceed = false;
                        }

                        double percent = 100.0 * step / stepCount;
                        points[0] = new PointFloat(lineX, segmentY);
                        points[1] = new PointFloat(lineX, segmentY - stepY);
                        primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, previousColor.vhurk(paletteColor, percent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                        step += 1.0;
                    }
                }
                else
                {
                    // Without gradient, each vertical line is one primitive in lineStyle's color.
                    points[0] = new PointFloat(lineX, y);
                    points[1] = new PointFloat(lineX, y - height);
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, lineStyle.nvjes.vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                }
            }

            step = 0.0;
            stepY = originalStepY;
            // Horizontal lines run from y toward y - height, each drawn whole. With gradient on,
            // the percent grows by one row per line over the same stepCount: height 25 with stepY
            // 10 gives lines at y, y - 10 and y - 20 with 0, 40 and 80 percent.
            for (float lineY = y; y - height < lineY; lineY -= stepY)
            {
                points[0] = new PointFloat(x, lineY);
                points[1] = new PointFloat(x + width, lineY);
                if (gradient)
                {
                    double percent = 100.0 * step / stepCount;
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, previousColor.vhurk(paletteColor, percent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                    step += 1.0;
                }
                else
                {
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, lineStyle.nvjes.vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                }
            }

            return primitives;
        }

        /// <summary>
        /// Ascending counterpart of CreateDescendingWireframe: horizontal lines every stepY from y
        /// up to below y + height, then vertical lines every stepX from x up to below x + width.
        /// The color rules are the same, except there is no swap and no one-pixel shift of y, and
        /// with gradient on the colors progress along X.
        /// </summary>
        private List<global::tcwpc> CreateWireframe(float x, float y, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, List<PaletteStep> paletteSteps, int paletteIndex, LineStyle lineStyle, bool gradient)
        {
            List<global::tcwpc> primitives = new List<global::tcwpc>();
            ColorRD paletteColor = ((paletteSteps.Count <= paletteIndex) ? ColorRD.Red : paletteSteps[paletteIndex].nvjes);
            ColorRD previousColor = ((1 <= paletteIndex) ? paletteSteps[paletteIndex - 1].nvjes : paletteColor);
            if (wireframeType == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                paletteColor = lineStyle.nvjes;
            }
            else if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Non-gradient lines then draw in the palette step's color, since they read
                // lineStyle.nvjes.
                lineStyle.nvjes = paletteColor;
            }

            PointFloat[] points = new PointFloat[2];
            double step = 0.0;
            // Both passes divide by width / stepX, so the k-th vertical line gets the same percent
            // as the k-th horizontal segment. For example, width 25 with stepX 10 gives 2.5 and
            // percents 0, 40 and 80.
            double stepCount = width / stepX;
            for (float lineY = y; lineY < y + height; lineY += stepY)
            {
                if (gradient)
                {
                    step = 0.0;
                    // Gradient segments stop one pixel short of x + width.
                    for (float segmentX = x; segmentX < x + width - 1f; segmentX += stepX)
                    {
                        // Moves the last segment left to end at x + width - 1. Example with width
                        // 25 and stepX 10: segments start at x, x + 10, then x + 14 instead of x +
                        // 20, ending at x + 24; the increment then reaches the limit and the loop
                        // ends.
                        if (x + width - 1f < segmentX + stepX)
                        {
                            segmentX = x + width - stepX - 1f;
                        }

                        double percent = 100.0 * step / stepCount;
                        points[0] = new PointFloat(segmentX, lineY);
                        points[1] = new PointFloat(segmentX + stepX, lineY);
                        primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, previousColor.vhurk(paletteColor, percent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                        step += 1.0;
                    }
                }
                else
                {
                    points[0] = new PointFloat(x, lineY);
                    points[1] = new PointFloat(x + width, lineY);
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, lineStyle.nvjes.vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                }
            }

            // stepCount is set again to the same width / stepX value for the vertical pass.
            step = 0.0;
            stepCount = width / stepX;
            for (float lineX = x; lineX < x + width; lineX += stepX)
            {
                points[0] = new PointFloat(lineX, y);
                points[1] = new PointFloat(lineX, y + height);
                if (gradient)
                {
                    double percent = 100.0 * step / stepCount;
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, previousColor.vhurk(paletteColor, percent).vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                    step += 1.0;
                }
                else
                {
                    primitives.Add(m_rd.mcrmc(points, isClipped: true, (float)lineStyle.m_dWidth, (global::tcwte)lineStyle.m_enumPattern, lineStyle.m_iPatternScale, (global::tcwtf)lineStyle.m_enumAntiAliasing, lineStyle.nvjes.vhurj(), lineStyle.nvjfe, isStaticLine: true, isFilled: false));
                }
            }

            return primitives;
        }

        /// <summary>
        /// Picks a contour line color: the series' own contour color, or the color of palette step
        /// paletteIndex when the series is in a paletted contour mode. The three specific 3D types
        /// are tested before SurfaceSeries3DBase, so any of them that derives from it takes its own
        /// branch. A null or unmatched series gives ColorRD.White. paletteIndex must lie within
        /// paletteSteps whenever a paletted branch is taken.
        /// </summary>
        private static ColorRD GetContourLineColor(object series, List<PaletteStep> paletteSteps, int paletteIndex)
        {
            ColorRD result = ColorRD.White;
            if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surfaceMeshSeries3D = series as SurfaceMeshSeries3D;
                result = surfaceMeshSeries3D.nvkik;
                // ylsei() decides whether the palette step color replaces nvkik.
                if (surfaceMeshSeries3D.ylsei())
                {
                    result = paletteSteps[paletteIndex].nvjes;
                }
            }
            else if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surfaceGridSeries3D = series as SurfaceGridSeries3D;
                result = surfaceGridSeries3D.nvkik;
                if (surfaceGridSeries3D.ylsei())
                {
                    result = paletteSteps[paletteIndex].nvjes;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries3D = series as WaterfallSeries3D;
                result = waterfallSeries3D.nvkik;
                if (waterfallSeries3D.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones)
                {
                    result = paletteSteps[paletteIndex].nvjes;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                result = (series as SurfaceSeries3DBase).nvkik;
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeriesBase = series as IntensitySeriesBase;
                result = intensitySeriesBase.m_contourLineStyle.nvjes;
                // Both FastPalettedZones and PalettedLine take the palette color; other contour
                // types keep the color of m_contourLineStyle.
                if (intensitySeriesBase.m_contourLineType == ContourLineTypeXY.FastPalettedZones || intensitySeriesBase.m_contourLineType == ContourLineTypeXY.PalettedLine)
                {
                    result = paletteSteps[paletteIndex].nvjes;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the title color of the first matching series type, tested in this order; a null
        /// series or any other type yields defaultColor. XY series get their color from ylsdv(),
        /// the others from their title's nvjes.
        /// </summary>
        private ColorRD GetSeriesTitleColor(object series, ColorRD defaultColor)
        {
            if (series is SeriesBaseXY)
            {
                return (series as SeriesBaseXY).ylsdv();
            }
            if (series is BarSeries3D)
            {
                return (series as BarSeries3D).m_title.nvjes;
            }
            if (series is PointLineSeries3D)
            {
                return (series as PointLineSeries3D).m_title.nvjes;
            }
            if (series is SurfaceSeries3DBase)
            {
                return (series as SurfaceSeries3DBase).m_title.nvjes;
            }
            if (series is PersistentSeriesRenderingIntensityLayer)
            {
                return (series as PersistentSeriesRenderingIntensityLayer).m_titleItem.nvjes;
            }
            return defaultColor;
        }

        /// <summary>
        /// Draws a legend box through qbukx and oapkn when useConverter is set, otherwise through
        /// DrawBoxWithShadow and m_rd. The fill colors are saved first and written back after
        /// drawing, so highlight changes last only for this one draw. nvjhs is passed by ref to the
        /// drawing call; DrawBoxWithShadow sets it to the drawn box rectangle.
        /// </summary>
        private void DrawLegendBox(LegendBoxBase legendBox, int x, int y, int width, int height, int offset, bool useConverter = false)
        {
            ColorRD color = legendBox.m_fill.nvjes;
            ColorRD colorGradient2 = legendBox.m_fill.nvjew;
            // Highlight is applied only when nvjff is nonzero.
            if (legendBox.nvjff != 0)
            {
                if (legendBox.m_mouseHighlight == Highlight.Blink)
                {
                    // Blink increments oapcf on every such draw and replaces the fill's first
                    // color with the result of vhurk on oapbn at 50.
                    oapcf++;
                    legendBox.m_fill.nvjes = legendBox.m_fill.nvjes.vhurk(oapbn, 50.0);
                }
                else if (legendBox.m_mouseHighlight == Highlight.Simple)
                {
                    // Simple highlight passes both fill colors through LegendBoxBase.clpmx.
                    legendBox.m_fill.nvjes = LegendBoxBase.clpmx(legendBox.m_fill.nvjes);
                    legendBox.m_fill.nvjew = LegendBoxBase.clpmx(legendBox.m_fill.nvjew);
                }
            }

            if (useConverter)
            {
                qbukx(x, y, width, height, offset, ref legendBox.nvjhs, legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.nvjge, legendBox.m_fill);
            }
            else
            {
                DrawBoxWithShadow(x, y, width, height, offset, ref legendBox.nvjhs, legendBox.m_shadow, legendBox.m_iBorderWidth, legendBox.nvjge, legendBox.m_fill);
            }

            // clpms receives the requested x, y, width and height, not the minimum-clamped size
            // DrawBoxWithShadow may draw.
            legendBox.clpms(x, y, width, height);
            legendBox.m_fill.nvjes = color;
            legendBox.m_fill.nvjew = colorGradient2;
            if (useConverter)
            {
                oapkn.atqep(new RectangleRD(x, y, width, height));
            }
            else
            {
                m_rd.mcroc(new RectangleRD(x, y, width, height));
            }

            // clpmv and clpmw run only for boxes without auto size on the non-converter path,
            // after the rectangle has gone to mcroc.
            if (!legendBox.m_bAutoSize && !useConverter)
            {
                legendBox.clpmv(m_rd);
                legendBox.clpmw(m_rd);
            }
        }

        /// <summary>
        /// Draws a filled box with border and optional shadow.
        /// </summary>
        /// <param name="x">x</param>
        /// <param name="y">y</param>
        /// <param name="width">w</param>
        /// <param name="height">h</param>
        /// <param name="offset">offset</param>
        /// <param name="boxRect">Receives the box rectangle.</param>
        internal void DrawBoxWithShadow(int x, int y, int width, int height, int offset, ref RectangleRD boxRect, Shadow shadow, int borderWidth, ColorRD borderColor, Fill fill)
        {
            // Width and height below the LegendBoxBase minimums are raised to them; the enlarged
            // size is used for the shadow, the box and boxRect, while the caller's values are
            // unchanged.
            if (width < LegendBoxBase.MinWidth)
            {
                width = LegendBoxBase.MinWidth;
            }

            if (height < LegendBoxBase.MinHeight)
            {
                height = LegendBoxBase.MinHeight;
            }

            // The outer rectangle grows by offset on every side and by the shadow offset
            // magnitudes, and shifts left or up for negative shadow offsets. Example with x 10, y
            // 10, width 100, height 40, offset 2 and shadow (-3, 4): totalWidth 107, totalHeight
            // 48, left 7, top 10. This gives the rectangle (5, 8, 107, 48), which holds both the
            // box and the shadow at (7, 14).
            int totalWidth = width + offset * 2;
            int totalHeight = height + offset * 2;
            int left = x;
            int top = y;
            if (shadow.m_bVisible)
            {
                totalWidth += Math.Abs(shadow.m_offset.m_iX);
                totalHeight += Math.Abs(shadow.m_offset.m_iY);
                if (shadow.m_offset.m_iX < 0)
                {
                    left += shadow.m_offset.m_iX;
                }

                if (shadow.m_offset.m_iY < 0)
                {
                    top += shadow.m_offset.m_iY;
                }
            }

            RectangleRD rectangle = new RectangleRD(left - offset, top - offset, totalWidth, totalHeight);
            if (shadow.m_bVisible)
            {
                // The shadow is a solid box in the shadow's color, shifted by the shadow offset,
                // with the outer rectangle as qbuei's last argument; the temporary Fill is
                // disposed right after.
                Fill shadowFill = new Fill(null);
                shadowFill.nvjes = shadow.nvjes;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                qbuei(new RectangleRD(x + shadow.m_offset.m_iX, y + shadow.m_offset.m_iY, width, height), shadowFill, isSolid: true, rectangle);
                shadowFill.Dispose();
            }

            // mcroc gets the outer rectangle before the box is drawn and boxRect after it.
            m_rd.mcroc(rectangle);
            PointFloat startVector = new PointFloat(0.5f, 0.5f);
            RectangleRD rectangle2 = new RectangleRD(x, y, width, height);
            // The box keeps x and y with the possibly enlarged size, an inner border of
            // borderWidth in borderColor, and RectangleRD.Empty in place of a rectangle; offset
            // only widens the outer rectangle.
            qbuej(rectangle2, startVector, fill, isFilled: true, RectangleRD.Empty, 0.0, BorderType.Inner, borderWidth, borderColor, borderColor, isClipped: false);
            boxRect = new RectangleRD(x, y, width, height);
            m_rd.mcroc(boxRect);
        }

        /// <summary>
        /// Calls yipqa on each of the XY, 3D, polar and Smith views that exist; the pie view is not
        /// included.
        /// </summary>
        private void RefreshViewStates()
        {
            if (m_viewXY != null)
            {
                m_viewXY.yipqa();
            }

            if (m_view3D != null)
            {
                m_view3D.yipqa();
            }

            if (m_viewPolar != null)
            {
                m_viewPolar.yipqa();
            }

            if (m_viewSmith != null)
            {
                m_viewSmith.yipqa();
            }
        }

        /// <summary>
        /// Calls urszq with postponeGrouping false on the 3D, XY, polar and Smith views, and rgrjq
        /// on the pie view. The order is 3D, pie, XY, polar, Smith, and any view that is null is
        /// skipped.
        /// </summary>
        internal void UpdateViewGrouping()
        {
            if (m_view3D != null)
            {
                m_view3D.urszq(postponeGrouping: false);
            }

            if (m_viewPie3D != null)
            {
                m_viewPie3D.rgrjq();
            }

            if (m_viewXY != null)
            {
                m_viewXY.urszq(postponeGrouping: false);
            }

            if (m_viewPolar != null)
            {
                m_viewPolar.urszq(postponeGrouping: false);
            }

            if (m_viewSmith != null)
            {
                m_viewSmith.urszq(postponeGrouping: false);
            }
        }
    }
}
