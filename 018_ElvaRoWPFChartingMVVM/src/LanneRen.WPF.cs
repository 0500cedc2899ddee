/*
 * Builds renderer draw data for the grid lines and dot fields of 3D surface and waterfall plots,
 * picks series colors, and draws legend box frames. The grid and dot routines step across a
 * rectangle of cells and return lists of DrawData made by m_rd. Their colors come from one of
 * three sources: a walk along ColorSpectrumArray blended with CalculateGradient, a palette step
 * picked by waveform index, or a fixed line style color. ShowGridlinesWF maps a waterfall
 * wireframe type onto these routines. MakeLegendBox changes the fill colors for a highlight,
 * frames the box through MakeFramedBox and then restores the colors, leaving the clip rectangle
 * set to the box. The last two methods release cached axis or series draw data on every view
 * object that exists.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
        #region private methods

        /// <summary>
        /// Picks a grid-line routine from the waterfall wireframe type and returns its draw data.
        /// It returns null when the type matches none of the three handled values. It works on a
        /// copy of the line style because ShowGridLinesTrans writes a palette color into the style
        /// it is given.
        /// </summary>
        private List<DrawData> ShowGridlinesWF(float x, float z, float width,
            float depth, float xstep, float zstep, LineStyle lineStyle,
            WaterfallWireframeType enumWfwireframe,
            List<PaletteStep> itemColors, int iWaveformIndex, bool bTransposeGrid)
        {
            // Only color, pattern and width are copied. Pattern scale, antialiasing and joint
            // mitering, which the called routines also read, come from the new style's own values.
            LineStyle aLS = new LineStyle(null);
            aLS.m_color = lineStyle.m_color;
            aLS.m_enumPattern = lineStyle.m_enumPattern;
            aLS.m_dWidth = lineStyle.m_dWidth;

            if (enumWfwireframe == WaterfallWireframeType.WireframePalettedByY)
            {
                // In the Y-paletted mode the copy takes this waveform's palette step color, so
                // iWaveformIndex must be a valid index into itemColors here.
                aLS.m_color = itemColors[iWaveformIndex].m_color;
            }

            List<DrawData> riolList = null;
            if (enumWfwireframe == WaterfallWireframeType.Wireframe)
            {
                // bTransposeGrid is passed as the last parameter of ShowGridLinesTrans, where it
                // selects between segmented gradient lines and single full-length lines.
                riolList = ShowGridLinesTrans(
                    x, z, width, depth, xstep, zstep, SurfaceWireframeType3D.Wireframe,
                    itemColors, iWaveformIndex, aLS, bTransposeGrid);
            }
            else if (enumWfwireframe == WaterfallWireframeType.WireframePalettedByY)
            {
                riolList = ShowGridLinesTrans(
                    x, z, width, depth, xstep, zstep, SurfaceWireframeType3D.WireframePalettedByY,
                     itemColors, iWaveformIndex, aLS, bTransposeGrid);
            }
            else if (enumWfwireframe == WaterfallWireframeType.WireframeSourcePointColored)
            {
                // Source-point colored wireframes ignore the palette and the waveform index. Their
                // colors come from the spectrum walk in ShowGridLinesSurface.
                riolList = ShowGridLinesSurface(
                    x, z, width, depth, xstep, zstep, SurfaceWireframeType3D.WireframeSourcePointColored,
                    aLS);
            }
            // The copy is disposed before returning, after every line has been built from its
            // values.
            aLS.Dispose();
            return riolList;
        }

        /// <summary>
        /// Builds a spectrum-colored wireframe whose color changes along X. It first draws one line
        /// through the full depth at each X step, then draws rows of xstep-long segments at each Z
        /// step. Z runs downward from z-1 to z-1-depth.
        /// </summary>
        private List<DrawData> ShowGridLinesSurfaceWF(
           float x, float z, float width, float depth, float xstep, float zstep,
           SurfaceWireframeType3D enumSurfaceWireframe, LineStyle lineStyle)
        {
            List<DrawData> lines = new List<DrawData>();
            ColorRD c0 = ColorRD.Red;
            ColorRD c1 = ColorRD.Violet;
            PointFloat[] pta = new PointFloat[2];
            // Shifting z down by one unit moves the whole grid, because both loops use the shifted
            // value.
            z--;
            int length = ColorSpectrumArray.Length;
            // dWStep is the X width of one spectrum segment. With 5 spectrum colors and a width of
            // 100 it is 25.
            float dWStep = width / (length - 1);
            float dXTemp = x;
            int k = 0;
            for (float xgr = x; xgr < x + width; xgr += xstep)
            {
                // The segment index moves forward when the position passes the end of the current
                // segment, at most one segment per step. With x 0, dWStep 25 and xgr 30, dXTemp
                // becomes 25 and k becomes 1. dPerc is then (30-25)/25*100 = 20, so the line is
                // 20% of the way from spectrum color 1 to color 2.
                if (dXTemp + dWStep < xgr)
                {
                    dXTemp += dWStep;
                    k++;
                }
                double dPerc = (xgr - dXTemp) / dWStep * 100;
                c0 = ColorSpectrumArray[k];
                c1 = ColorSpectrumArray[k + 1];
                pta[0] = new PointFloat(xgr, z);
                pta[1] = new PointFloat(xgr, z - depth);
                lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, c0.CalculateGradient(c1, dPerc).ToArgb(),
                lineStyle.m_enumJointMitering, true, false));
            }
            // Each Z row restarts the spectrum walk at x, so every row gets the same color
            // sequence along X.
            for (float zgr = z; z - depth < zgr; zgr -= zstep)
            {
                dXTemp = x;
                k = 0;
                for (float xgr = x; xgr < x + width; xgr += xstep)
                {
                    // The last segment is pulled back so it ends exactly at x+width. With x 0,
                    // width 100 and xstep 30, the segments start at 0, 30, 60 and then 70 instead
                    // of 90, after which the loop ends.
                    if (x + width < xgr + xstep) xgr = x + width - xstep;
                    if (dXTemp + dWStep < xgr)
                    {
                        dXTemp += dWStep;
                        k++;
                    }
                    double dPerc = (xgr - dXTemp) / dWStep * 100;
                    c0 = ColorSpectrumArray[k];
                    c1 = ColorSpectrumArray[k + 1];
                    pta[0] = new PointFloat(xgr, zgr);
                    pta[1] = new PointFloat(xgr + xstep, zgr);
                    lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                    (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                    c0.CalculateGradient(c1, dPerc).ToArgb(), lineStyle.m_enumJointMitering, true, false));
                }
            }
            return lines;
        }

        /// <summary>
        /// Builds a spectrum-colored wireframe whose color changes along Z. It draws a full-width
        /// line at each Z step from z up to z+depth. Then, at each X step, it draws a column of
        /// zstep-long segments, each colored by its Z position.
        /// </summary>
        private List<DrawData> ShowGridLinesSurface(
            float x, float z, float width, float depth, float xstep, float zstep,
            SurfaceWireframeType3D enumSurfaceWireframe, LineStyle lineStyle)
        {
            List<DrawData> lines = new List<DrawData>();
            ColorRD c0 = ColorRD.Red;
            ColorRD c1 = ColorRD.Violet;
            PointFloat[] pta = new PointFloat[2];
            int length = ColorSpectrumArray.Length;
            // dWStep is the depth covered by one spectrum segment.
            float dWStep = depth / (length - 1);
            float dXTemp = z;
            int k = 0;

            // The row colors follow the same walk as the X walk in ShowGridLinesSurfaceWF, but
            // along Z. With z 0, depth 40, 5 colors and zstep 5, dWStep is 10. At zgr 15 the index
            // k becomes 1 and dPerc is 50.
            for (float zgr = z; zgr < z + depth; zgr += zstep)
            {
                if (dXTemp + dWStep < zgr)
                {
                    dXTemp += dWStep;
                    k++;
                }
                double dPerc = (zgr - dXTemp) / dWStep * 100;
                c0 = ColorSpectrumArray[k];
                c1 = ColorSpectrumArray[k + 1];
                pta[0] = new PointFloat(x, zgr);
                pta[1] = new PointFloat(x + width, zgr);
                lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, c0.CalculateGradient(c1, dPerc).ToArgb(),
                lineStyle.m_enumJointMitering, true, false));
            }

            for (float xgr = x; xgr < x + width; xgr += xstep)
            {
                // Each column restarts the walk at z, so all columns share the same colors at the
                // same Z positions.
                dXTemp = z;
                k = 0;
                for (float zgr = z; zgr < z + depth; zgr += zstep)
                {
                    // The final segment is pulled back to end at z+depth. With z 0, depth 10 and
                    // zstep 4, the segments are 0–4, 4–8 and 6–10.
                    if (z + depth < zgr + zstep) zgr = z + depth - zstep;
                    if (dXTemp + dWStep < zgr)
                    {
                        dXTemp += dWStep;
                        k++;
                    }
                    double dPerc = (zgr - dXTemp) / dWStep * 100;
                    c0 = ColorSpectrumArray[k];
                    c1 = ColorSpectrumArray[k + 1];
                    pta[0] = new PointFloat(xgr, zgr);
                    pta[1] = new PointFloat(xgr, zgr + zstep);
                    lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                    (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                    (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                    c0.CalculateGradient(c1, dPerc).ToArgb(), lineStyle.m_enumJointMitering, true, false));
                }
            }
            return lines;
        }

        /// <summary>
        /// Builds one point draw data for a dot field over waterfall cells, with each dot at a cell
        /// center. A dot takes generalColor for plain Dots and this waveform's palette color for
        /// the other types. For the two paletted dot types with rightLineTrans set, the color is a
        /// per-line gradient from the previous waveform's palette color to this one. leftDots and
        /// rightLine choose which axis the outer loop walks and in which direction.
        /// </summary>
        private List<DrawData> ShowDepthColoredFieldGridDotsWF(bool leftDots,
           float x, float z, float zstep, float xstep, float depth, float width,
            SurfaceWireframeType3D dotsWireframeType,
            ColorRD generalColor, List<PaletteStep> itemColors, int iWaveformIndex,
            bool rightLineTrans, bool rightLine)
        {
            List<DrawData> dots = new List<DrawData>();
            ColorRD c0;
            ColorRD c1;

            // c0 falls back to a fixed color when the index is past the palette. c1 falls back to
            // c0 for the first waveform, which makes the gradient flat.
            c0 = (iWaveformIndex < itemColors.Count) ?
             new ColorRD(itemColors[iWaveformIndex].m_color.Color) :
             new ColorRD(255, 255, 0, 0);
            c1 = (1 <= iWaveformIndex) ?
             new ColorRD(itemColors[iWaveformIndex - 1].m_color.Color) :
             c0;
            // Each axis count is the whole number of steps plus one. For example, depth 10 with
            // zstep 2 gives 6, and width 4 with xstep 2 gives 3, so 18 slots. The loops below fill
            // these slots in order through i.
            float dTotalCountZ = (int)(depth / zstep + 1);
            float dTotalCountX = (int)(width / xstep + 1);
            int totalCount = (int)((Math.Max(1, dTotalCountZ) * Math.Max(1, dTotalCountX)));
            // Only DotsPalettedByY and DotsPalettedByValue keep the caller's rightLineTrans. Every
            // other type turns the gradient off.
            switch (dotsWireframeType)
            {
                case SurfaceWireframeType3D.DotsPalettedByY:
                    break;
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    break;
                default:
                    {
                        rightLineTrans = false;//waterfall only style
                        break;
                    }
            }
            PointFloat[] vPos = new PointFloat[totalCount];
            ColorRD[] colorA = new ColorRD[totalCount];
            ColorRD dc;
            // Without a gradient, every dot uses this single color.
            dc = c0;
            if (dotsWireframeType == SurfaceWireframeType3D.Dots)
            {
                dc = generalColor;
            }
            double dPerc = 0;
            int i = 0;
            if (leftDots)
            {
                // Left-side dots walk depth from its full value down to 0 inclusive, one row per
                // zstep, and lay each row across width. Depth drives the first coordinate and
                // width the second, each offset by half a step.
                for (float depthTemp = depth; 0 <= depthTemp; depthTemp -= zstep)
                {
                    if (rightLineTrans)
                    {
                        // The gradient moves one step per row. With dTotalCountZ 6, the rows get
                        // 0, 16.7, 33.3 and so on percent from c1 toward c0.
                        double dAlpha = 100.0 * dPerc / dTotalCountZ;
                        dc = c1.CalculateGradient(c0, dAlpha);
                        dPerc++;
                    }
                    for (float xDepthTemp = 0; xDepthTemp < width; xDepthTemp += xstep)
                    {
                        colorA[i] = dc;
                        vPos[i++] = new PointFloat(x + depthTemp + zstep / 2, z + xDepthTemp + xstep / 2);
                    }
                }
            }
            else
            {
                if (rightLine)
                {
                    // The right-line variant walks width columns on the outside and colors each
                    // column by its share of dTotalCountX. Its second coordinate is shifted back
                    // half a step.
                    for (float xDepthTemp = 0; xDepthTemp < width; xDepthTemp += xstep)
                    {
                        if (rightLineTrans)
                        {
                            double dAlpha = 100.0 * dPerc / dTotalCountX;
                            dc = c1.CalculateGradient(c0, dAlpha);
                            dPerc++;
                        }
                        for (float depthTemp = 0; depthTemp < depth; depthTemp += zstep)
                        {
                            colorA[i] = dc;
                            vPos[i++] = new PointFloat(x + depthTemp + zstep / 2, z + xDepthTemp - xstep / 2);
                        }
                    }
                }
                else
                {
                    // Otherwise the columns run from width downward while the half-step-back
                    // center stays above zero. With width 4 and xstep 2 that gives xgr 4 and 2,
                    // with centers at z+3 and z+1.
                    for (float xgr = width; 0 < xgr - xstep / 2; xgr -= xstep)
                    {
                        if (rightLineTrans)
                        {
                            double dAlpha = 100.0 * dPerc / dTotalCountX;
                            dc = c1.CalculateGradient(c0, dAlpha);
                            dPerc++;
                        }
                        for (float zgr = 0; zgr < depth; zgr += zstep)
                        {
                            colorA[i] = dc;
                            vPos[i++] = new PointFloat(x + zgr + zstep / 2, z + xgr - xstep / 2);
                        }
                    }
                }
            }
            // All dots go into one point draw data, together with a color array of the same
            // length.
            dots.Add(m_rd.MakePointDrawData(vPos.ToRenderingType(), colorA));
            return dots;
        }

        /// <summary>
        /// Builds a spectrum-colored dot field over cells, where leftDots chooses whether the
        /// spectrum runs along depth or along width. Width is divided by zstep and depth by xstep,
        /// matching the loops below. Those loops step across width by zstep and across depth by
        /// xstep.
        /// </summary>
        private List<DrawData> ShowDepthColoredFieldGridDots(bool leftDots,
           float x, float z, float width, float depth, float zstep, float xstep)
        {
            List<DrawData> dots = new List<DrawData>();
            ColorRD c0 = ColorRD.Red;
            ColorRD c1 = ColorRD.Violet;
            float dTotalCountZ = (int)(width / zstep + 1);
            float dTotalCountX = (int)(depth / xstep + 1);
            int totalCount = (int)((Math.Max(1, dTotalCountZ) * Math.Max(1, dTotalCountX)));
            PointFloat[] vPos = new PointFloat[totalCount];
            ColorRD[] colorA = new ColorRD[totalCount];
            int c = 0;
            int length = ColorSpectrumArray.Length;
            if (leftDots)
            {
                // For left dots the spectrum spans the depth. Each width column restarts the walk
                // at 0, so every column has the same color sequence.
                float totThick = depth;
                float dWStep = totThick / (length - 1);
                for (float xDepthTemp = 0; xDepthTemp < width; xDepthTemp += zstep)
                {
                    float dXTemp = 0;
                    int k = 0;
                    // The depth loop stops half a step before the end, so a trailing partial cell
                    // gets no dot. With depth 10 and xstep 4, dots sit at depth 2 and 6 only.
                    for (float depthTemp = 0; depthTemp < depth - xstep / 2; depthTemp += xstep)
                    {
                        if (dXTemp + dWStep < depthTemp)
                        {
                            dXTemp += dWStep;
                            k++;
                        }
                        double dPerc = (depthTemp - dXTemp) / dWStep * 100;
                        c0 = ColorSpectrumArray[k];
                        c1 = ColorSpectrumArray[k + 1];
                        colorA[c] = c0.CalculateGradient(c1, dPerc);
                        vPos[c++] = new PointFloat(
                        x + xDepthTemp + zstep / 2, z + depthTemp + xstep / 2);
                    }
                }
            }
            else
            {
                // For the other side the spectrum spans the width. The rows run from depth
                // downward while the half-step-back center stays above zero.
                float totThick = width;
                float dWStep = totThick / (length - 1);
                for (float depthTemp = depth; 0 < depthTemp - xstep / 2; depthTemp -= xstep)
                {
                    float dXTemp = 0;
                    int k = 0;
                    for (float xDepthTemp = 0; xDepthTemp < width; xDepthTemp += zstep)
                    {
                        if (dXTemp + dWStep < xDepthTemp)
                        {
                            dXTemp += dWStep;
                            k++;
                        }
                        double dPerc = (xDepthTemp - dXTemp) / dWStep * 100;
                        c0 = ColorSpectrumArray[k];
                        c1 = ColorSpectrumArray[k + 1];
                        colorA[c] = c0.CalculateGradient(c1, dPerc);
                        vPos[c++] = new PointFloat(
                        x + xDepthTemp + zstep / 2, z + depthTemp - xstep / 2);
                    }
                }
            }
            dots.Add(m_rd.MakePointDrawData(vPos.ToRenderingType(), colorA));
            return dots;
        }

        /// <summary>
        /// Builds a waterfall-slice wireframe in the downward Z frame, from z-1 to z-1-depth. It
        /// draws lines along depth at each X step, then lines across width at each Z step. In
        /// waterfall mode each piece is colored along a gradient from the previous waveform's
        /// palette color c1 to this waveform's c0, by row index. Otherwise every line uses
        /// lineStyle.m_color.
        /// </summary>
        private List<DrawData> ShowGridLinesTransWF(float x, float z, float width,
            float depth, float xstep, float zstep, SurfaceWireframeType3D enumSurfaceWireframe,
            List<PaletteStep> itemColors, int iWaveformIndex, LineStyle lineStyle,
            bool waterfall, bool bTransposeGrid)
        {
            List<DrawData> lines = new List<DrawData>();
            ColorRD c0;
            ColorRD c1;
            // c0 is this waveform's palette color or red when the index is past the palette. c1 is
            // the previous waveform's color, or c0 for the first waveform.
            c0 = (itemColors.Count > iWaveformIndex) ? itemColors[iWaveformIndex].m_color : ColorRD.Red;
            c1 = (1 <= iWaveformIndex) ? itemColors[iWaveformIndex - 1].m_color : c0;

            // Plain Wireframe turns the gradient off, so every line is drawn in the style color.
            if (enumSurfaceWireframe == SurfaceWireframeType3D.Wireframe)
            {
                waterfall = false;
                c0 = lineStyle.m_color;
            }
            else if (enumSurfaceWireframe == SurfaceWireframeType3D.WireframePalettedByY ||
                enumSurfaceWireframe == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // The paletted types write c0 into the given style, so the non-gradient branches
                // also draw in the palette color. The caller's LineStyle object is changed by
                // this.
                lineStyle.m_color = c0;
                // Transposing swaps the gradient ends, so the color runs from this waveform's
                // color toward the previous one.
                if (bTransposeGrid)
                {
                    ColorRD cTemp = c0;
                    c0 = c1;
                    c1 = cTemp;
                }
            }
            double dPerc = 0;
            // alphaY is the row count used to scale the gradient. Depth 5 with zstep 2 gives 2.5,
            // so the rows get dAlpha 0, 40 and 80.
            double alphaY = depth / zstep;
            z--;
            // The waterfall branch may shrink zstep to depth. The saved value is restored before
            // the row loop, so the rows keep the requested spacing.
            float savZStep = zstep;
            for (float xgr = x; xgr < x + width; xgr += xstep)
            {
                if (waterfall)
                {
                    dPerc = 0;
                    if (depth < zstep) zstep = depth;
                    bool bOkLines = true;
                    // Segments run downward in zstep pieces, and the last one is pulled back to
                    // end exactly at z-depth before bOkLines stops the loop. With z 9 after the
                    // decrement, depth 5 and zstep 2, the segments are 9–7, 7–5 and 6–4.
                    for (float zgr = z; z - depth < zgr && bOkLines; zgr -= zstep)
                    {
                        if (zgr - zstep < z - depth)
                        {
                            zgr = z - depth + zstep;
                            bOkLines = false;
                        }
                        double dAlpha = 100 * dPerc / alphaY;
                        PointFloat[] pta = new PointFloat[2];
                        pta[0] = new PointFloat(xgr, zgr);
                        pta[1] = new PointFloat(xgr, zgr - zstep);

                        lines.Add(m_rd.MakeLineDrawData(
                                       pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                       (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern,
                                       lineStyle.m_iPatternScale,
                                       (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                       c1.CalculateGradient(c0, dAlpha).ToArgb(),
                                       lineStyle.m_enumJointMitering, true, false));
                        dPerc++;
                    }
                }
                else
                {
                    PointFloat[] pta = new PointFloat[2];
                    pta[0] = new PointFloat(xgr, z);
                    pta[1] = new PointFloat(xgr, z - depth);
                    lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                   (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                                   (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                   lineStyle.m_color.ToArgb(), lineStyle.m_enumJointMitering, true, false));
                }
            }

            // The row loop restarts the gradient count from 0 and uses the restored step.
            dPerc = 0;
            zstep = savZStep;
            for (float zgr = z; z - depth < zgr; zgr -= zstep)
            {
                PointFloat[] pta = new PointFloat[2];
                pta[0] = new PointFloat(x, zgr);
                pta[1] = new PointFloat(x + width, zgr);
                if (waterfall)
                {
                    double dAlpha = 100 * dPerc / alphaY;
                    lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                   (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern,
                                   lineStyle.m_iPatternScale,
                                   (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                   c1.CalculateGradient(c0, dAlpha).ToArgb(), lineStyle.m_enumJointMitering,
                                   true, false));
                    dPerc++;
                }
                else
                {
                    lines.Add(m_rd.MakeLineDrawData(
                                   pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                   (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern,
                                   lineStyle.m_iPatternScale,
                                   (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                   lineStyle.m_color.ToArgb(), lineStyle.m_enumJointMitering,
                                   true, false));
                }
            }
            return lines;
        }

        /// <summary>
        /// Builds a wireframe in the upward Z frame: lines across width at each Z step from z to
        /// z+depth, then lines through the depth at each X step. In waterfall mode the color goes
        /// along a gradient by X index from c1 to c0. Otherwise lines use lineStyle.m_color, which
        /// the paletted types overwrite with c0.
        /// </summary>
        private List<DrawData> ShowGridLinesTrans(float x, float z,
            float width, float depth, float xstep, float zstep,
            SurfaceWireframeType3D enumSurfaceWireframe, List<PaletteStep> itemColors,
            int iWaveformIndex, LineStyle lineStyle, bool waterfall)
        {
            List<DrawData> lines = new List<DrawData>();
            ColorRD c0;
            ColorRD c1;
            c0 = (itemColors.Count > iWaveformIndex) ? itemColors[iWaveformIndex].m_color : ColorRD.Red;
            c1 = (1 <= iWaveformIndex) ? itemColors[iWaveformIndex - 1].m_color : c0;

            if (enumSurfaceWireframe == SurfaceWireframeType3D.Wireframe)
            {
                waterfall = false;
                c0 = lineStyle.m_color;
            }
            else if (enumSurfaceWireframe == SurfaceWireframeType3D.WireframePalettedByY ||
                enumSurfaceWireframe == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                lineStyle.m_color = c0;
            }
            double dPerc = 0;
            // alphaX scales the gradient by column count. Width 100 with xstep 25 gives 4, so
            // columns at 0, 25, 50 and 75 get dAlpha 0, 25, 50 and 75.
            double alphaX = width / xstep;
            // One two-point buffer is reused, and both of its points are overwritten before each
            // MakeLineDrawData call.
            PointFloat[] pta = new PointFloat[2];
            for (float zgr = z; zgr < z + depth; zgr += zstep)
            {
                if (waterfall)
                {
                    dPerc = 0;
                    // Gradient segments stop one unit short of x+width, and the last is pulled
                    // back to end there. With x 0, width 100 and xstep 30, the segments are 0–30,
                    // 30–60, 60–90 and 69–99.
                    for (float xgr = x; xgr < x + width - 1; xgr += xstep)
                    {
                        if (x + width - 1 < xgr + xstep) xgr = x + width - xstep - 1;
                        double dAlpha = 100 * dPerc / alphaX;
                        pta[0] = new PointFloat(xgr, zgr);
                        pta[1] = new PointFloat(xgr + xstep, zgr);
                        lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                       (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                                       (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                       c1.CalculateGradient(c0, dAlpha).ToArgb(),
                                       lineStyle.m_enumJointMitering, true, false));
                        dPerc++;
                    }
                }
                else
                {
                    pta[0] = new PointFloat(x, zgr);
                    pta[1] = new PointFloat(x + width, zgr);
                    lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                   (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                                   (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                   lineStyle.m_color.ToArgb(), lineStyle.m_enumJointMitering, true, false));
                }
            }

            dPerc = 0;
            alphaX = width / xstep;
            for (float xgr = x; xgr < x + width; xgr += xstep)
            {
                pta[0] = new PointFloat(xgr, z);
                pta[1] = new PointFloat(xgr, z + depth);
                if (waterfall)
                {
                    double dAlpha = 100 * dPerc / alphaX;
                    lines.Add(m_rd.MakeLineDrawData(pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                   (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern, lineStyle.m_iPatternScale,
                                   (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                   c1.CalculateGradient(c0, dAlpha).ToArgb(), lineStyle.m_enumJointMitering,
                                   true, false));
                    dPerc++;
                }
                else
                {
                    lines.Add(m_rd.MakeLineDrawData(
                                   pta.ToRenderingType(), true, (float)lineStyle.m_dWidth,
                                   (RenderingDefinitions.LinePattern)lineStyle.m_enumPattern,
                                   lineStyle.m_iPatternScale,
                                   (RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing,
                                   lineStyle.m_color.ToArgb(), lineStyle.m_enumJointMitering,
                                   true, false));
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns the contour line color of a series. The type checks run in order and the first
        /// match decides, and white is returned when nothing matches. For the palette-based contour
        /// styles the result is the palette step at iWaveformIndex, which must then be a valid
        /// index.
        /// </summary>
        private static ColorRD GetNominalColor(object selObj,
           List<PaletteStep> itemColors, int iWaveformIndex)
        {
            ColorRD c = ColorRD.White;

            if (selObj is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D sen = selObj as SurfaceMeshSeries3D;
                c = (sen.m_colorContourLine);
                if (sen.usesPaletteForContourLinesNonFast())
                {
                    c = itemColors[iWaveformIndex].m_color;
                }
            }
            else if (selObj is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D sen = selObj as SurfaceGridSeries3D;
                c = sen.m_colorContourLine;
                if (sen.usesPaletteForContourLinesNonFast())
                {
                    c = itemColors[iWaveformIndex].m_color;
                }
            }
            else if (selObj is WaterfallSeries3D)
            {
                WaterfallSeries3D sen = selObj as WaterfallSeries3D;
                c = sen.m_colorContourLine;
                if (sen.m_contourLineStyle == WaterfallContourLineType.FastPalettedZones)
                {
                    c = itemColors[iWaveformIndex].m_color;
                }
            }
            else if (selObj is SurfaceSeries3DBase)
            {
                c = (selObj as SurfaceSeries3DBase).m_colorContourLine;
            }
            else if (selObj is IntensitySeriesBase)
            {
                IntensitySeriesBase sen = selObj as IntensitySeriesBase;
                c = sen.m_contourLineStyle.m_color;
                if (sen.m_contourLineType == ContourLineTypeXY.FastPalettedZones ||
                    sen.m_contourLineType == ContourLineTypeXY.PalettedLine)
                {
                    c = itemColors[iWaveformIndex].m_color;
                }
            }
            return c;
        }

        /// <summary>
        /// Returns the title color for the listed series types, checked in order. Any other object
        /// gets defaultColors.
        /// </summary>
        private ColorRD GetColorFromSeries(Object selObj, ColorRD defaultColors)
        {
            ColorRD c;
            if (selObj is SeriesBaseXY)
                c = (selObj as SeriesBaseXY).GetTitleTextColor();
            else if (selObj is BarSeries3D)
                c = (selObj as BarSeries3D).m_title.m_color;
            else if (selObj is PointLineSeries3D)
                c = (selObj as PointLineSeries3D).m_title.m_color;
            else if (selObj is SurfaceSeries3DBase)
                c = (selObj as SurfaceSeries3DBase).m_title.m_color;
            else if (selObj is PersistentSeriesRenderingIntensityLayer)
                c = (selObj as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_color;
            else
            {
                c = defaultColors;
            }
            return c;
        }

        /// <summary>
        /// Draws a legend box frame with any mouse highlight applied, then restores the fill
        /// colors. It ends with the clip rectangle set to the box on the renderer that matches the
        /// screenshot flag.
        /// </summary>
        private void MakeLegendBox(LegendBoxBase legendBox,
            int x, int y, int iWidth, int iHeight, int iMinBorderGap,
            bool forScreenshot = false
            )
        {
            // Both fill colors are saved so that the highlight changes below can be undone once
            // the frame is drawn.
            ColorRD cold = legendBox.m_fill.m_color;
            ColorRD coldEC = legendBox.m_fill.m_colorGradient;
            if (legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle)
            {
                if (legendBox.m_mouseHighlight == Highlight.Blink)
                {
                    // Blink highlighting blends the fill 50% toward m_colorBlinkGradient and
                    // counts itself in m_iActiveEffectCount.
                    m_iActiveEffectCount++;
                    legendBox.m_fill.m_color = legendBox.m_fill.m_color.CalculateGradient(m_colorBlinkGradient, 50);
                }
                else if (legendBox.m_mouseHighlight == Highlight.Simple)
                {
                    // Simple highlighting passes both fill colors through LegendBoxBase.mtxhe.
                    legendBox.m_fill.m_color = LegendBoxBase.mtxhe(legendBox.m_fill.m_color);
                    legendBox.m_fill.m_colorGradient = LegendBoxBase.mtxhe(legendBox.m_fill.m_colorGradient);
                }
            }
            if (forScreenshot)
            {
                // The screenshot path calls amycy with the same arguments MakeFramedBox gets on
                // the screen path.
                amycy(
                    x, y, iWidth, iHeight, iMinBorderGap,
                    ref legendBox.m_borderRect,
                    legendBox.m_shadow, legendBox.m_iBorderWidth,
                    legendBox.mtwny, legendBox.m_fill);
            }
            else
            {
                MakeFramedBox(
                    x, y, iWidth, iHeight, iMinBorderGap,
                    ref legendBox.m_borderRect,
                    legendBox.m_shadow, legendBox.m_iBorderWidth,
                    legendBox.mtwny, legendBox.m_fill);
            }


            // mtxhb gets the box position and size while the highlighted colors are still set. The
            // colors are restored right after it.
            legendBox.mtxhb(x, y, iWidth, iHeight);
            legendBox.m_fill.m_color = cold;
            legendBox.m_fill.m_colorGradient = coldEC;
            // The clip goes to m_rdGDI for screenshots and to m_rd otherwise, using the unclamped
            // box size given to this method.
            if (forScreenshot)
            {
                m_rdGDI.SetClipRect(new RectangleRD(
                    x, y, iWidth, iHeight));
            }
            else
            {
                m_rd.SetClipRect(new RectangleRD(
                    x, y, iWidth, iHeight));
            }

            // mtxhd and mtvhc run on m_rd only when the box is not auto-sized and this is not a
            // screenshot.
            if (!legendBox.m_bAutoSize && !forScreenshot)
            {
                legendBox.mtxhd(m_rd);
                legendBox.mtvhc(m_rd);
            }
        }

        /// <summary>
        /// Paints a box with an optional shadow and an inner border. It returns the final box
        /// rectangle through curRect and leaves m_rd clipped to that rectangle. Width and height
        /// are first raised to the legend box minimums.
        /// </summary>
        internal void MakeFramedBox(int x, int y, int width, int height, int minBorderGap,
            ref RectangleRD curRect, Shadow shadow, int borderWidth, ColorRD borderColor,
            Fill fill)
        {
            // check width
            if (width < LegendBoxBase.MinWidth)
            {
                width = LegendBoxBase.MinWidth;
            }

            // check height
            if (height < LegendBoxBase.MinHeight)
            {
                height = LegendBoxBase.MinHeight;
            }

            // The outer rectangle grows by the gap on each side. A visible shadow also adds the
            // absolute value of its offset.
            int wid = width + minBorderGap * 2;
            int hei = height + minBorderGap * 2;

            int modX = x;
            int modY = y;
            if (shadow.m_bVisible)
            {
                wid += Math.Abs(shadow.m_offset.m_iX);
                hei += Math.Abs(shadow.m_offset.m_iY);
                // Negative shadow offsets move the outer origin so that the shadow stays inside
                // it. For x 10, y 20, size 100×50, gap 2 and offset (-3, 4), the outer rectangle
                // rr is (5, 18, 107, 58). It covers the box at 10–110 by 20–70 and the shadow at
                // 7–107 by 24–74.
                if (shadow.m_offset.m_iX < 0)
                {
                    modX += shadow.m_offset.m_iX;
                }
                if (shadow.m_offset.m_iY < 0)
                {
                    modY += shadow.m_offset.m_iY;
                }
            }

            RectangleRD rr = new RectangleRD(
                (float)(modX - minBorderGap), (float)(modY - minBorderGap),
                wid, hei);

            // create shadow, if necessary
            if (shadow.m_bVisible)
            {
                Fill shadowFill = new Fill(null);
                shadowFill.m_color = shadow.m_color;
                shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
                shadowFill.m_enumGradientFillType = GradientFill.Solid;
                // The shadow is the box rectangle moved by the offset, painted fill-only and
                // clipped to rr. Its temporary Fill is disposed right after painting.
                m_PaintRectangle(new RectangleRD(
                           (float)(x + shadow.m_offset.m_iX),
                           (float)(y + shadow.m_offset.m_iY),
                           width, height), new PointFloat(0.5f, 0.5f), shadowFill, true, rr, 0, BorderType.None, 0, shadowFill.m_color, shadowFill.m_color, false); // fill only, clipped to rr
                shadowFill.Dispose();
            }


            //create clipping frame
            m_rd.SetClipRect(rr);

            // create border, if necessary
            PointFloat alpha = new PointFloat(0.5f, 0.5f);
            RectangleRD area = new RectangleRD(x, y, width, height);
            // The box is painted with the caller's fill and an inner border of borderWidth in
            // borderColor. The clip rectangle passed to the call is empty.
            m_PaintRectangle(area, alpha, fill, true,
                RectangleRD.Empty, 0, BorderType.Inner, borderWidth, borderColor,
                borderColor, false);

            // curRect receives the size after the minimum clamps, and m_rd stays clipped to it
            // after return.
            curRect = new RectangleRD(x, y, width, height);
            m_rd.SetClipRect(curRect);
        }

        /// <summary>
        /// Frees axis draw data on each view that exists: XY, 3D, polar and Smith. Null views are
        /// skipped, and the 3D pie view is not touched.
        /// </summary>
        private void LinkChartEvents()
        {

            if (m_viewXY != null)
            {
                m_viewXY.FreeAxesDrawData();
            }
            if (m_view3D != null)
            {
                m_view3D.FreeAxesDrawData();
            }
            if (m_viewPolar != null)
            {
                m_viewPolar.FreeAxesDrawData();
            }
            if (m_viewSmith != null)
            {
                m_viewSmith.FreeAxesDrawData();
            }
        }

        /// <summary>
        /// Frees series draw data on each view that exists, the 3D pie view included. The 3D pie
        /// call takes no argument, while the other calls pass false.
        /// </summary>
        internal void InitInteract()
        {
            if (m_view3D != null)
            {
                m_view3D.FreeAllSeriesDrawData(false);
            }
            if (m_viewPie3D != null)
            {
                m_viewPie3D.FreeAllSeriesDrawData();
            }
            if (m_viewXY != null)
            {
                m_viewXY.FreeAllSeriesDrawData(false);
            }
            if (m_viewPolar != null)
            {
                m_viewPolar.FreeAllSeriesDrawData(false);
            }
            if (m_viewSmith != null)
            {
                m_viewSmith.FreeAllSeriesDrawData(false);
            }

        }
        #endregion private methods
    }
}
