/*
 * Builds rendering primitives for wireframe grids and dot grids over a rectangle, picks colours
 * for series objects, and draws a highlighted legend box frame. The waterfall dispatcher mtvdt and
 * the two mtvdu overloads copy the caller's line style into a temporary LineStyle, choose a
 * builder by wireframe type, and dispose the copy once the builder returns. Bottom-anchored
 * builders (mtvdv, mtvdz) walk rows from bottom toward bottom - height, while top-anchored ones
 * (mtvdw, mtvea and the dot builders) work from top over height. Line and dot colours come either
 * from a pair of palette steps or from adjacent ColorSpectrumArray entries, with a 0-100 percent
 * passed to mtssg. mtveb and mtvec choose a colour from a series object's runtime type, and mtved
 * changes a legend box's fill only for the duration of one draw.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

	using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Views;
    using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using ElvaRo.WPF.ChartingMVVM.Series3D;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Bottom-anchored waterfall dispatcher that returns the primitives built by mtvdz or
        /// mtvdv, or null for any wireframe type not matched below, None included.
        /// </summary>
        private List<PrimitiveRD> mtvdt(float left, float bottom, float width, float height, float stepX, float stepY, LineStyle lineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> palette, int paletteIndex, float spareX, float spareY, bool paletteGradient, bool swapGradientColors)
         {
            LineStyle wireframeStyle;
            // The style is copied so that mtvdz can overwrite mtsnw for the paletted type without
            // touching the caller's lineStyle; the copy also has pattern scaling forced to
            // Relative.
            wireframeStyle = new LineStyle(null);
            wireframeStyle.mtsnw = lineStyle.mtsnw;
            wireframeStyle.m_enumPattern = lineStyle.m_enumPattern;
            wireframeStyle.mtwja = PatternScaling.Relative;
            wireframeStyle.m_dWidth = lineStyle.m_dWidth;
            // For the paletted-by-Y type, an in-range paletteIndex replaces the copied colour with
            // that palette step's mtsnw. An index at or past palette.Count keeps the copied colour
            // at this point.
            if ((wireframeType == WaterfallWireframeType.WireframePalettedByY) && (paletteIndex < palette.Count))
            {
                wireframeStyle.mtsnw = palette[paletteIndex].mtsnw;
            }
            List<PrimitiveRD> primitives = null;
            // Plain and paletted-by-Y both go to mtvdz with the matching SurfaceWireframeType3D.
            // Source-point colouring goes to mtvdv, which takes no palette.
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
			            primitives = mtvdz(left, bottom, width, height, stepX, stepY, SurfaceWireframeType3D.Wireframe, palette, paletteIndex, wireframeStyle, paletteGradient, swapGradientColors);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
			            primitives = mtvdz(left, bottom, width, height, stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, palette, paletteIndex, wireframeStyle, paletteGradient, swapGradientColors);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    primitives = mtvdv(left, bottom, width, height,
                                  stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, wireframeStyle);
                    break;
                default:
                    break;
            }

            // The copy lives only for this call and is disposed after the builder has finished
            // reading it.
            wireframeStyle.Dispose();
            return primitives;
        }

        /// <summary>
        /// Surface dispatcher for a top-anchored area. It maps each SurfaceWireframeType3D to a dot
        /// builder or a line builder, and None returns null.
        /// </summary>
        private List<PrimitiveRD> mtvdu(float left, float top, float width, float height, float stepX, float stepY, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> palette, int paletteIndex, bool paletteGradient)
        {
            LineStyle wireframeStyle;
            wireframeStyle = new LineStyle(null);
            wireframeStyle.mtsnw = lineStyle.mtsnw;
            wireframeStyle.m_enumPattern = lineStyle.m_enumPattern;
            wireframeStyle.mtwja = PatternScaling.Relative;
            wireframeStyle.m_dWidth = lineStyle.m_dWidth;
            List<PrimitiveRD> primitives = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.None:
                    break;

                // Plain dots go to mtvdx with the gradient off, so every dot takes
                // wireframeStyle.mtsnw. Height is shortened by half a step so that, with mtvdx
                // adding stepY/2 to each row, every dot centre stays before top + height.
                case SurfaceWireframeType3D.Dots:
                    primitives = mtvdx(true, left, top, stepX, stepY, width, height - (stepY / 2), wireframeType, wireframeStyle.mtsnw,
                               palette, paletteIndex, false, false);
                    break;

                case SurfaceWireframeType3D.DotsPalettedByY:
                // Paletted dots pass paletteGradient through, and mtvdx keeps the gradient only
                // for these two types.
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    primitives = mtvdx(true, left, top, stepX, stepY, width, height - (stepY / 2), wireframeType, wireframeStyle.mtsnw,
                                  palette, paletteIndex, paletteGradient, false);
                    break;

                case SurfaceWireframeType3D.DotsSourcePointColored:
                    // Source-point-coloured dots receive the full height because mtvdy's own row
                    // loop already stops half a step short.
                    primitives = mtvdy(true, left, top, width, height, stepX, stepY);
                    break;

                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    primitives = mtvea(left, top, width, height,
                                  stepX, stepY, wireframeType, palette, paletteIndex, wireframeStyle, paletteGradient);
                    break;

                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    primitives = mtvdw(left, top, width, height,
                                  stepX, stepY, wireframeType, wireframeStyle);
                    break;
            }
            // The temporary copy is disposed after the builder has used it.
            wireframeStyle.Dispose();
            return primitives;
        }

        /// <summary>
        /// Waterfall variant for a top-anchored area. Unlike the other overload it does not force
        /// relative pattern scaling; like it, an out-of-range paletteIndex leaves the style colour.
        /// </summary>
        private List<PrimitiveRD> mtvdu(float left, float top, float width, float height, float stepX, float stepY, LineStyle lineStyle, WaterfallWireframeType wireframeType, List<PaletteStep> palette, int paletteIndex, bool paletteGradient)
        {
            // The copy keeps the caller's lineStyle out of reach of the mtsnw write that mtvea
            // makes for paletted types.
            LineStyle wireframeStyle = new LineStyle(null);
            wireframeStyle.mtsnw = lineStyle.mtsnw;
            wireframeStyle.m_enumPattern = lineStyle.m_enumPattern;
            wireframeStyle.m_dWidth = lineStyle.m_dWidth;
            if ((wireframeType == WaterfallWireframeType.WireframePalettedByY) && (paletteIndex < palette.Count))
            {
                wireframeStyle.mtsnw = palette[paletteIndex].mtsnw;
            }
            List<PrimitiveRD> primitives = null;
            switch (wireframeType)
            {
                case WaterfallWireframeType.Wireframe:
                    primitives = mtvea(left, top, width, height,
                                stepX, stepY, SurfaceWireframeType3D.Wireframe, palette, paletteIndex, wireframeStyle, paletteGradient);
                    break;

                // When paletteIndex is at or past palette.Count, the style colour is not replaced
                // above. mtvea still sets it to ColorRD.Red for this type.
                case WaterfallWireframeType.WireframePalettedByY:
                    primitives = mtvea(left, top, width, height,
                                  stepX, stepY, SurfaceWireframeType3D.WireframePalettedByY, palette, paletteIndex, wireframeStyle, paletteGradient);
                    break;

                case WaterfallWireframeType.WireframeSourcePointColored:
                    primitives = mtvdw(left, top, width, height,
                                  stepX, stepY, SurfaceWireframeType3D.WireframeSourcePointColored, wireframeStyle);
                    break;

                // None, and any value not listed, leaves primitives null.
                case WaterfallWireframeType.None:
                    break;
            }
            wireframeStyle.Dispose();
            return primitives;
        }
        /// <summary>
        /// Builds a bottom-anchored wireframe coloured by horizontal position. Each vertical line
        /// and each horizontal segment is coloured from the pair of ColorSpectrumArray entries
        /// whose segment covers its x.
        /// </summary>
        private List<PrimitiveRD> mtvdv(float left, float bottom, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<PrimitiveRD> primitives;
            primitives = new List<PrimitiveRD>();
            ColorRD fromColor = ColorRD.Red;
            ColorRD toColor = ColorRD.Violet;
            PointFloat[] linePoints = new PointFloat[2];

            // Shifts the starting row one unit toward the top edge, which lies at bottom - height.
            bottom = bottom - 1;
            int spectrumLength = ColorSpectrumArray.Length;
            // Splits the width into spectrumLength - 1 equal segments, one for each adjacent pair
            // of entries, so ColorSpectrumArray needs at least two entries. With 5 entries and a
            // width of 100, segmentWidth is 25.
            float segmentWidth = width / (spectrumLength - 1);
            float segmentStart = left;
            int segmentIndex = 0;
            for (float x = left; x < left + width; x += stepX)
            {
                // The segment index advances at most once per step, and only once x has passed the
                // current segment's end. With the numbers above and left 0, x = 30 moves
                // segmentStart to 25 and segmentIndex to 1, giving percent (30 - 25) / 25 * 100 =
                // 20 between entries 1 and 2.
                if (segmentStart + segmentWidth < x)
                {
                    segmentStart = segmentStart + segmentWidth;
                    segmentIndex++;
                }
                double percent = ((x - segmentStart) / segmentWidth) * 100;
                fromColor = ColorSpectrumArray[segmentIndex];
                toColor = ColorSpectrumArray[segmentIndex + 1];
                // Vertical lines span the full height at each x and are not clamped, so the last
                // one sits at the final step before left + width.
                linePoints[0] = new PointFloat(x, bottom);
                linePoints[1] = new PointFloat(x, bottom - height);
                primitives.Add(m_rd.mudwd(linePoints, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern.mttmf()
                                            , lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing.mtwlj()
                                            , fromColor.mtssg(toColor, percent).mtssf(), lineStyle.mtwja, true, false, true));
            }
            // Rows run from bottom toward bottom - height, exclusive. Each row restarts its
            // segment tracking from left.
            for (float y = bottom; bottom - height < y; y = y - stepY)
            {
                segmentStart = left;
                segmentIndex = 0;
                for (float x = left; x < left + width; x += stepX)
                {
                    // Clamps the last segment so it ends exactly at left + width. With left 0,
                    // width 10 and stepX 4 the segments are 0-4, 4-8 and 6-10, after which x
                    // becomes 10 and the loop ends.
                    if (left + width < x + stepX)
                    {
                        x = left + width - stepX;
                    }
                    if (segmentStart + segmentWidth < x)
                    {
                        segmentStart = segmentStart + segmentWidth;
                        segmentIndex++;
                    }

                    double percent = ((x - segmentStart) / segmentWidth) * 100;
                    fromColor = ColorSpectrumArray[segmentIndex];
                    toColor = ColorSpectrumArray[segmentIndex + 1];
                    linePoints[0] = new PointFloat(x, y);
                    linePoints[1] = new PointFloat(x + stepX, y);
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern.mttmf()
                                                , lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing.mtwlj()
                                                , fromColor.mtssg(toColor, percent).mtssf(), lineStyle.mtwja, true, false, true));
                }
            }

            return primitives;
        }

        /// <summary>
        /// Top-anchored counterpart of mtvdv with the axes swapped. Colours follow y across the
        /// height, horizontal lines span the full width, and vertical segments are clamped to end
        /// at top + height.
        /// </summary>
        private List<PrimitiveRD> mtvdw(float left, float top, float width, float height, float stepX, float stepY, SurfaceWireframeType3D wireframeType, LineStyle lineStyle)
        {
            List<PrimitiveRD> primitives;
            primitives = new List<PrimitiveRD>();
            ColorRD fromColor = ColorRD.Red;
            ColorRD toColor = ColorRD.Violet;

            PointFloat[] linePoints = new PointFloat[2];
            int spectrumLength = ColorSpectrumArray.Length;
            // Splits the height into spectrumLength - 1 segments. The segment index advances as in
            // mtvdv, but by y instead of x.
            float segmentHeight = height / (spectrumLength - 1);
            float segmentStart = top;
            int segmentIndex = 0;
            for (float y = top; y < top + height; y += stepY)
            {
                if (segmentStart + segmentHeight < y)
                {
                    segmentStart = segmentStart + segmentHeight;
                    segmentIndex++;
                }
                double percent = ((y - segmentStart) / segmentHeight) * 100;
                fromColor = ColorSpectrumArray[segmentIndex];
                toColor = ColorSpectrumArray[segmentIndex + 1];
                linePoints[0] = new PointFloat(left, y);
                linePoints[1] = new PointFloat(left + width, y);
                primitives.Add(m_rd.mudwd(linePoints, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern.mttmf()
                                            , lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing.mtwlj()
                                            , fromColor.mtssg(toColor, percent).mtssf(), lineStyle.mtwja, true, false, true));
            }

            for (float x = left; x < left + width; x += stepX)
            {
                segmentStart = top;
                segmentIndex = 0;
                for (float y = top; y < top + height; y += stepY)
                {
                    // The same last-segment clamp as in mtvdv, applied along y, so each column's
                    // final segment ends at top + height.
                    if (top + height < y + stepY)
                    {
                        y = top + height - stepY;
                    }
                    if (segmentStart + segmentHeight < y)
                    {
                        segmentStart = segmentStart + segmentHeight;
                        segmentIndex++;
                    }

                    double percent = ((y - segmentStart) / segmentHeight) * 100;
                    fromColor = ColorSpectrumArray[segmentIndex];
                    toColor = ColorSpectrumArray[segmentIndex + 1];
                    linePoints[0] = new PointFloat(x, y);
                    linePoints[1] = new PointFloat(x, y + stepY);
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)lineStyle.m_dWidth, lineStyle.m_enumPattern.mttmf()
                                                , lineStyle.m_iPatternScale, lineStyle.m_enumAntiAliasing.mtwlj()
                                                , fromColor.mtssg(toColor, percent).mtssf(), lineStyle.mtwja, true, false, true));
                }
            }

            return primitives;
        }

        /// <summary>
        /// Builds one dot primitive from a grid of cell centres. Dots share one colour, or, for the
        /// paletted dot types with gradientRows set, each column or row gets its own colour from
        /// fromColor.mtssg.
        /// </summary>
        private List<PrimitiveRD> mtvdx(bool sourcePointsArrangedAlongX, float left, float top, float stepX, float stepY, float width, float height, SurfaceWireframeType3D graphType, ColorRD wireframeColor, List<PaletteStep> palette, int paletteIndex, bool gradientRows, bool ascendingRows)
        {
            List<PrimitiveRD> primitives;
            primitives = new List<PrimitiveRD>();
            // toColor is the palette step at paletteIndex, or a fixed fallback colour when the
            // index is at or past palette.Count. fromColor is the previous step, or toColor itself
            // when paletteIndex is 0.
            ColorRD toColor = ((paletteIndex < palette.Count) ? new ColorRD((palette[paletteIndex].mtsnw).Color) : new ColorRD((byte)255, (byte)255, (byte)0, (byte)0));
            ColorRD fromColor = 1 <= paletteIndex ? new ColorRD((palette[paletteIndex - 1].mtsnw).Color) : toColor;
            // Counts are truncated to whole numbers but held as float for the percent division.
            // For example, width 10 and stepX 4 give (int)(2.5 + 1) = 3 columns. The product of
            // the counts, each at least 1, sizes both arrays, and any slots the loops do not reach
            // keep default values and are still passed to mudwa.
            float columnCount = (int)((width / stepX) + 1);
            float rowCount = (int)((height / stepY) + 1);
            int pointCount = (int)((Math.Max(1, columnCount) * Math.Max(1, rowCount)));
            // Only the two paletted dot types keep gradientRows; every other type has it cleared.
            switch (graphType)
            {
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    break;
                default:
                    gradientRows = false;
                    break;
            }
            PointFloat[] points = new PointFloat[pointCount];
            ColorRD[] colors = new ColorRD[pointCount];
            ColorRD dotColor = toColor;
            // Plain dots use the supplied wireframeColor; every other type starts from toColor.
            if (graphType == SurfaceWireframeType3D.Dots)
            {
                dotColor = wireframeColor;
            }
            double rowIndex = 0;
            int pointIndex = 0;
            if (sourcePointsArrangedAlongX)
            {
                // Columns are walked from x = width down to 0 inclusive, so the first column
                // visited gets percent 0. With 3 columns the percents are 0, 33.3 and 66.7. Each
                // dot is offset by +stepX/2 and +stepY/2 from (left + x, top + y).
                for (float x = width; 0 <= x; x -= stepX)
                {
                    if (gradientRows)
                    {
                        double percent = ((100 * rowIndex) / columnCount);
                        dotColor = fromColor.mtssg(toColor, percent);
                        rowIndex++;
                    }
                    for (float y = 0; y < height; y += stepY)
                    {
                        colors[pointIndex] = dotColor;
                        points[pointIndex++] = new PointFloat(left + x + (stepX / 2), top + y + (stepY / 2));
                    }
                }
            }
            else if (ascendingRows)
            {
                // Ascending rows walk y up from 0 and place each centre at top + y - stepY/2.
                for (float y = 0; y < height; y += stepY)
                {
                    if (gradientRows)
                    {
                        double percent = ((100 * rowIndex) / rowCount);
                        dotColor = fromColor.mtssg(toColor, percent);
                        rowIndex++;
                    }
                    for (float x = 0; x < width; x += stepX)
                    {
                        colors[pointIndex] = dotColor;
                        points[pointIndex++] = new PointFloat(left + x + (stepX / 2), top + y - (stepY / 2));
                    }
                }
            }
            else
            {
                // Descending rows start at height and stop once y - stepY/2 is no longer positive,
                // so every centre top + y - stepY/2 stays greater than top.
                for (float y = height; 0 < (y - (stepY / 2)); y = y - stepY)
                {
                    if (gradientRows)
                    {
                        double percent = ((100 * rowIndex) / rowCount);
                        dotColor = fromColor.mtssg(toColor, percent);
                        rowIndex++;
                    }
                    for (float x = 0; x < width; x += stepX)
                    {
                        colors[pointIndex] = dotColor;
                        points[pointIndex++] = new PointFloat(left + x + (stepX / 2), top + y - (stepY / 2));
                    }
                }
            }

            // All dots and their colours go into a single primitive.
            primitives.Add(m_rd.mudwa(points, colors));
            return primitives;
        }

        /// <summary>
        /// Builds one dot primitive whose dot colours come from ColorSpectrumArray by position.
        /// When sourcePointsArrangedAlongX is set, colour follows y within each column; otherwise
        /// it follows x within each row.
        /// </summary>
        private List<PrimitiveRD> mtvdy(bool sourcePointsArrangedAlongX, float left, float top, float width, float height, float stepX, float stepY)
        {
            List<PrimitiveRD> primitives;
            primitives = new List<PrimitiveRD>();
            ColorRD fromColor = ColorRD.Red;
            ColorRD toColor = ColorRD.Violet;
            // Arrays are sized exactly as in mtvdx.
            float columnCount = (int)((width / stepX) + 1);
            float rowCount = (int)((height / stepY) + 1);
            int pointCount = (int)((Math.Max(1, columnCount) * Math.Max(1, rowCount)));
            PointFloat[] points = new PointFloat[pointCount];
            ColorRD[] colors = new ColorRD[pointCount];
            int pointIndex = 0;
            int spectrumLength = ColorSpectrumArray.Length;
            if (sourcePointsArrangedAlongX)
            {
                // Segment tracking restarts for each column. Rows stop half a step short of
                // height, so centres at top + y + stepY/2 stay before top + height.
                float segmentLength = height / (spectrumLength - 1);
                for (float x = 0; x < width; x += stepX)
                {
                    float segmentStart = 0;
                    int segmentIndex = 0;
                    for (float y = 0; y < height - (stepY / 2); y += stepY)
                    {
                        if (segmentStart + segmentLength < y)
                        {
                            segmentStart = segmentStart + segmentLength;
                            segmentIndex++;
                        }
                        double percent = ((y - segmentStart) / segmentLength) * 100;
                        fromColor = ColorSpectrumArray[segmentIndex];
                        toColor = ColorSpectrumArray[segmentIndex + 1];
                        colors[pointIndex] = fromColor.mtssg(toColor, percent);
                        points[pointIndex++] = new PointFloat(left + x + (stepX / 2), top + y + (stepY / 2));
                    }
                }
            }
            else
            {
                // Here colour follows x across the width, and rows run down from height while y -
                // stepY/2 stays positive, as in mtvdx's descending branch.
                float segmentLength = width / (spectrumLength - 1);
                for (float y = height; 0 < (y - stepY / 2); y = y - stepY)
                {
                    float segmentStart = 0;
                    int segmentIndex = 0;
                    for (float x = 0; x < width; x += stepX)
                    {
                        if (segmentStart + segmentLength < x)
                        {
                            segmentStart = segmentStart + segmentLength;
                            segmentIndex++;
                        }
                        double percent = ((x - segmentStart) / segmentLength) * 100;
                        fromColor = ColorSpectrumArray[segmentIndex];
                        toColor = ColorSpectrumArray[segmentIndex + 1];
                        colors[pointIndex] = fromColor.mtssg(toColor, percent);
                        points[pointIndex++] = new PointFloat(left + x + (stepX / 2), top + y - (stepY / 2));
                    }
                }
            }

            primitives.Add(m_rd.mudwa(points, colors));
            return primitives;
        }

        /// <summary>
        /// Bottom-anchored wireframe for the plain and paletted types. It draws vertical lines,
        /// optionally split into coloured segments, then full-width horizontal lines, with colours
        /// taken from a pair of palette steps.
        /// </summary>
        private List<PrimitiveRD> mtvdz(float left, float bottom, float width, float height, float stepX, float stepY, SurfaceWireframeType3D graphType, List<PaletteStep> palette, int paletteIndex, LineStyle wireframeStyle, bool paletteGradient, bool swapGradientColors)
        {
            List<PrimitiveRD> primitives;
            primitives = new List<PrimitiveRD>();
            // toColor falls back to ColorRD.Red past the end of the palette. fromColor is the
            // previous step, or toColor when paletteIndex is 0.
            ColorRD toColor = (palette.Count <= paletteIndex) ? ColorRD.Red : palette[paletteIndex].mtsnw;
            ColorRD fromColor = (1 <= paletteIndex) ? palette[paletteIndex - 1].mtsnw : toColor;
            double lineIndex = 0;
            // Gradient percents are 100 * lineIndex / lineCount. With height 10 and stepY 4,
            // lineCount is 2.5 and successive lines get 0, 40 and 80.
            double lineCount = height / stepY;
            if (graphType == SurfaceWireframeType3D.Wireframe)
            {
                // Plain wireframe never uses a gradient and draws in the style's own colour.
                paletteGradient = false;
                toColor = wireframeStyle.mtsnw;
            }
            else if ((graphType == SurfaceWireframeType3D.WireframePalettedByY) ||
               (graphType == SurfaceWireframeType3D.WireframePalettedByValue))
            {//Wireframe with palette, color defined by palette only.
                // The style colour is set before the optional swap. The non-gradient branches
                // therefore still draw in the unswapped palette step at paletteIndex, and the swap
                // only reverses the gradient direction.
                wireframeStyle.mtsnw = toColor;
                if (swapGradientColors)
                {
                    ColorRD swap = toColor;
                    toColor = fromColor;
                    fromColor = swap;
                }
            }

            PointFloat[] linePoints = new PointFloat[2];
            // Rows and segments start one unit inside the bottom edge, as in mtvdv.
            bottom--;
            // stepY may be shrunk to height for the segmented columns. The saved value is restored
            // before the horizontal lines so that their spacing is unaffected.
            float savedStepY = stepY;
            for (float x = left; x < left + width; x += stepX)
            {
                if (paletteGradient)
                {
                    lineIndex = 0;
                    if (height < stepY)
                    {
                        stepY = height;
                    }
                    bool continueColumn = true;
                    // Walks each column from bottom toward bottom - height in stepY segments;
                    // continueColumn ends the walk after the clamped last segment.
                    for (float y = bottom; bottom - height < y && continueColumn; y = y - stepY)
                    {
                        // Clamps the last segment to end exactly at bottom - height. With bottom
                        // 99 after the decrement, height 10 and stepY 4, the segments are 99-95,
                        // 95-91 and 93-89, coloured at 0, 40 and 80 percent.
                        if (y - stepY < bottom - height)
                        {
                            y = bottom - height + stepY;
                            continueColumn = false;
                        }
                        double percent = 100 * lineIndex / lineCount;
                        linePoints[0] = new PointFloat(x, y);
                        linePoints[1] = new PointFloat(x, y - stepY);
                        primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , fromColor.mtssg(toColor, percent).mtssf(), wireframeStyle.mtwja, true, false, true));
                        lineIndex++;
                    }
                }
                else
                {
                    // Without a gradient, each column is a single full-height line in the style
                    // colour.
                    linePoints[0] = new PointFloat(x, bottom);
                    linePoints[1] = new PointFloat(x, bottom - height);
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , wireframeStyle.mtsnw.mtssf(), wireframeStyle.mtwja, true, false, true));
                }
            }
            lineIndex = 0;
            stepY = savedStepY;
            // Horizontal lines are not clamped. They sit at bottom, bottom - stepY and so on, and
            // the strict comparison leaves out a row at exactly bottom - height.
            for (float y = bottom; bottom - height < y; y = y - stepY)
            {
                linePoints[0] = new PointFloat(left, y);
                linePoints[1] = new PointFloat(left + width, y);
                if (paletteGradient)
                {
                    // Each horizontal line's percent advances once per row, using the same
                    // lineCount as the column segments.
                    double percent = 100 * lineIndex / lineCount;
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , fromColor.mtssg(toColor, percent).mtssf(), wireframeStyle.mtwja, true, false, true));
                    lineIndex++;
                }
                else
                {
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , wireframeStyle.mtsnw.mtssf(), wireframeStyle.mtwja, true, false, true));
                }
            }
            return primitives;
        }

        /// <summary>
        /// Top-anchored counterpart of mtvdz with the axes swapped. It draws rows, optionally split
        /// into coloured segments across the width, then full-height vertical lines, and it offers
        /// no colour swap.
        /// </summary>
        private List<PrimitiveRD> mtvea(float left, float top, float width, float height, float stepX, float stepY, SurfaceWireframeType3D graphType, List<PaletteStep> palette, int paletteIndex, LineStyle wireframeStyle, bool paletteGradient)
        {
            List<PrimitiveRD> primitives;
            primitives = new List<PrimitiveRD>();
            // Same palette lookup as mtvdz: Red past the end of the palette, and the previous step
            // or toColor for fromColor.
            ColorRD toColor = (palette.Count <= paletteIndex) ? ColorRD.Red : palette[paletteIndex].mtsnw;
            ColorRD fromColor = (1 <= paletteIndex) ? palette[paletteIndex - 1].mtsnw : toColor;
            if (graphType == SurfaceWireframeType3D.Wireframe)
            {
                paletteGradient = false;
                toColor = wireframeStyle.mtsnw;
            }
            else if ((graphType == SurfaceWireframeType3D.WireframePalettedByY) ||
              (graphType == SurfaceWireframeType3D.WireframePalettedByValue))
            {//Wireframe with palette, color defined by palette only.
                // For paletted types, the style colour becomes toColor, which is ColorRD.Red when
                // paletteIndex is at or past palette.Count.
                wireframeStyle.mtsnw = toColor;
            }
            PointFloat[] linePoints = new PointFloat[2];
            double lineIndex = 0;
            // Percents divide by width / stepX. With width 11 and stepX 4, lineCount is 2.75 and
            // successive segments get 0, 36.4 and 72.7.
            double lineCount = width / stepX;
            for (float y = top; y < top + height; y += stepY)
            {
                if (paletteGradient)
                {
                    lineIndex = 0;
                    // Gradient segments run only up to left + width - 1, one unit short of the
                    // right edge.
                    for (float x = left; x < left + width - 1; x += stepX)
                    {
                        // Clamp example: left 0, width 11 and stepX 4 give segments 0-4, 4-8 and
                        // 6-10. Then x reaches 10 and the loop ends.
                        if (left + width - 1 < x + stepX)
                        {
                            x = left + width - stepX - 1;
                        }
                        double percent = 100 * lineIndex / lineCount;
                        linePoints[0] = new PointFloat(x, y);
                        linePoints[1] = new PointFloat(x + stepX, y);
                        primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                    , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                    , fromColor.mtssg(toColor, percent).mtssf(), wireframeStyle.mtwja, true, false, true));
                        lineIndex++;
                    }
                }
                else
                {
                    // Non-gradient rows are single lines in the style colour and reach the full
                    // left + width.
                    linePoints[0] = new PointFloat(left, y);
                    linePoints[1] = new PointFloat(left + width, y);
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , wireframeStyle.mtsnw.mtssf(), wireframeStyle.mtwja, true, false, true));
                }
            }
            lineIndex = 0;
            lineCount = width / stepX;
            // Columns are full-height lines. With a gradient, each column's percent advances by
            // column index.
            for (float x = left; x < left + width; x += stepX)
            {
                linePoints[0] = new PointFloat(x, top);
                linePoints[1] = new PointFloat(x, top + height);
                if (paletteGradient)
                {
                    double percent = 100 * lineIndex / lineCount;
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , fromColor.mtssg(toColor, percent).mtssf(), wireframeStyle.mtwja, true, false, true));
                    lineIndex++;
                }
                else
                {
                    primitives.Add(m_rd.mudwd(linePoints, true, (float)wireframeStyle.m_dWidth, wireframeStyle.m_enumPattern.mttmf()
                                                , wireframeStyle.m_iPatternScale, wireframeStyle.m_enumAntiAliasing.mtwlj()
                                                , wireframeStyle.mtsnw.mtssf(), wireframeStyle.mtwja, true, false, true));
                }
            }
            return primitives;
        }

        /// <summary>
        /// Picks a colour for a surface, waterfall or intensity series by testing its runtime type
        /// in order. The first match wins, and an object matching none of the tests, null included,
        /// yields ColorRD.White.
        /// </summary>
        private static ColorRD mtveb(object series, List<PaletteStep> palette, int paletteIndex)
        {
            ColorRD color;
            color = ColorRD.White;
            if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D meshSeries;
                meshSeries = series as SurfaceMeshSeries3D;
                // Starts from muayj and switches to the palette step when mueki() returns true.
                // paletteIndex is not range-checked here, so it must be a valid index into palette
                // on that path.
                color = meshSeries.muayj;
                if (meshSeries.mueki())
                {
                    color = palette[paletteIndex].mtsnw;
                }
            }
            else if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D gridSeries;
                gridSeries = series as SurfaceGridSeries3D;
                color = gridSeries.muayj;
                if (gridSeries.mueki())
                {
                    color = palette[paletteIndex].mtsnw;
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries;
                waterfallSeries = series as WaterfallSeries3D;
                color = waterfallSeries.muayj;
                // Waterfall series switch to the palette only for the FastPalettedZones contour
                // line style.
                if (waterfallSeries.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones)
                {
                    color = palette[paletteIndex].mtsnw;
                }
            }
            else if (series is SurfaceSeries3DBase)
            {
                // Any other surface series keeps muayj and never reads the palette.
                SurfaceSeries3DBase surfaceSeries;
                surfaceSeries = series as SurfaceSeries3DBase;
                color = surfaceSeries.muayj;
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries;
                intensitySeries = series as IntensitySeriesBase;
                // Intensity series start from their contour line style colour and use the palette
                // for FastPalettedZones or PalettedLine.
                color = intensitySeries.m_contourLineStyle.mtsnw;
                if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones ||
                    intensitySeries.m_contourLineType == ContourLineTypeXY.PalettedLine)
                {
                    color = palette[paletteIndex].mtsnw;
                }
            }
            return color;
        }

        /// <summary>
        /// Returns a series colour chosen by runtime type: mueie() for XY series, the title's mtsnw
        /// for bar, point-line and surface 3D series, and the title item's mtsnw for the intensity
        /// layer. Any other object, null included, gets defaultColor.
        /// </summary>
        private ColorRD mtvec(object series, ColorRD defaultColor)
        {
            if (series is SeriesBaseXY) 
            {
                return (series as SeriesBaseXY).mueie();
            }
           
            if (series is BarSeries3D)
            {
                return (series as BarSeries3D).m_title.mtsnw;
            }
            
            if (series is PointLineSeries3D)
            {
                return (series as PointLineSeries3D).m_title.mtsnw;
            }
            if (series is SurfaceSeries3DBase)
            {
                return (series as SurfaceSeries3DBase).m_title.mtsnw;
            }

            if (series is PersistentSeriesRenderingIntensityLayer)
            {
                return (series as PersistentSeriesRenderingIntensityLayer).m_titleItem.mtsnw;
            }

            return defaultColor;
        }

        /// <summary>
        /// Draws a legend box frame with a highlight applied only for this draw. The fill colours
        /// are changed, the box is drawn through one of two renderers, and then the saved colours
        /// are put back.
        /// </summary>
        private void mtved(LegendBoxBase legendBox, int x, int y, int width, int height, int cornerRadius, bool useAlternateRenderer = false)
        {
            // Both fill colours are saved because the highlight branches overwrite them in place
            // on the legend box's own fill.
            ColorRD savedColor = legendBox.m_fill.mtsnw;
            ColorRD savedGradientColor = legendBox.m_fill.mtuot;
            if (legendBox.mtwlw != Highlight.None)
            {
                if (legendBox.m_mouseHighlight == Highlight.Blink)
                {
                    // Blink mode increments the mtuqz counter on every call and replaces the fill
                    // colour with mtssg of mtuqh at 50. Only mtsnw changes, so the gradient colour
                    // keeps its value.
                    mtuqz++;
                    legendBox.m_fill.mtsnw = legendBox.m_fill.mtsnw.mtssg(mtuqh, 50);
                }
                else if (legendBox.m_mouseHighlight == Highlight.Simple)
                {
                    // Simple mode passes both fill colours through LegendBoxBase.mtxhe.
                    legendBox.m_fill.mtsnw = LegendBoxBase.mtxhe(legendBox.m_fill.mtsnw);
                    legendBox.m_fill.mtuot = LegendBoxBase.mtxhe(legendBox.m_fill.mtuot);
                }
            }
            // useAlternateRenderer selects mtvwa instead of mtvee. Both receive the same geometry,
            // shadow, border and fill, and they get mtxfx by reference so the callee can update it
            // on the legend box.
            if (useAlternateRenderer)
            {
                mtvwa(x, y, width, height, cornerRadius, ref legendBox.mtxfx, legendBox.m_shadow,
                                                               legendBox.m_iBorderWidth, legendBox.mtwny, legendBox.m_fill);
            }
            else
            {
                mtvee(x, y, width, height, cornerRadius, ref legendBox.mtxfx, legendBox.m_shadow,
                                                            legendBox.m_iBorderWidth, legendBox.mtwny, legendBox.m_fill);
            }
            legendBox.mtxhb(x, y, width, height);
            // Colours are restored after drawing and after mtxhb, so the next call starts again
            // from the box's stored fill rather than compounding the highlight.
            legendBox.m_fill.mtsnw = savedColor;
            legendBox.m_fill.mtuot = savedGradientColor;
            if (useAlternateRenderer)
            {
                // The same rectangle goes to mttdv on whichever renderer drew the box.
                mtuzw.mttdv(new RectangleRD((float)x, (float)y, (float)width, (float)height));
            }
            else
            {
                m_rd.mttdv(new RectangleRD((float)x, (float)y, (float)width, (float)height));
            }

            // Only fixed-size boxes drawn through m_rd get mtxhd and mtvhc. Auto-sized boxes and
            // the alternate-renderer path skip both calls.
            if (!legendBox.m_bAutoSize && !useAlternateRenderer)
            {
                legendBox.mtxhd(m_rd);
                legendBox.mtvhc(m_rd);
            }
        }
    }
}
