/*
 * Builds and draws a small wireframe preview for a series' entry in a horizontal legend box, using
 * the GDI renderer held in m_rdGDI. DrawWireframeLegendBoxHorizontalGDI reads the wireframe type,
 * line style and palette type from four series kinds. It then calls one of two
 * MakeWireframeLegendBoxHorizontalScaleGDI overloads, which pick a builder for grid lines or for a
 * grid of dots. Each builder returns a list of DrawDataGdi, which the caller draws in order.
 * Colours are solid, blended between two neighbouring palette steps, or taken from the shared
 * ColorSpectrumArray. A separate helper fills the scale rectangle, either plainly or as spectrum
 * bands.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Xml.Serialization;

using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using static ElvaRo.Common.InternalExtensions.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Private

        /// <summary>
        /// Only surface grid, surface mesh, waterfall and intensity series produce a preview; any
        /// other object leaves the list null and nothing is drawn. The gradient flag passed on is
        /// true only when the series palette type is Gradient. iStep selects the palette step whose
        /// colour the builders use.
        /// </summary>
        void DrawWireframeLegendBoxHorizontalGDI(object series, float fLeft, float fTop, float fXStep, float fYStep, float fScaleItemWidth, float fScaleHeight,
            List<PaletteStep> listPalettes, int iStep)
        {
            // Stays null when the series kind is not matched or its wireframe type is None; the
            // null check before drawing relies on this.
            List<DrawDataGdi> lstDrawDatasSurfaceWireframe3D = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D surface = series as SurfaceGridSeries3D;
                if (surface.m_wireframeType != SurfaceWireframeType3D.None)
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalScaleGDI(fLeft, fTop,
                        fScaleItemWidth, fScaleHeight, fXStep, fYStep, surface.m_lineStyleWireframe, surface.m_wireframeType, listPalettes, iStep, surface.m_palette.m_type == PaletteType.Gradient);
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D surface = series as SurfaceMeshSeries3D;
                if (surface.m_wireframeType != SurfaceWireframeType3D.None)
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalScaleGDI(fLeft, fTop,
                        fScaleItemWidth, fScaleHeight, fXStep, fYStep, surface.m_lineStyleWireframe, surface.m_wireframeType, listPalettes, iStep, surface.m_palette.m_type == PaletteType.Gradient);
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfall = series as WaterfallSeries3D;
                // Waterfall series keep their own wireframe enum, so they go through the
                // WaterfallWireframeType overload instead of the SurfaceWireframeType3D one.
                if (waterfall.m_wireframeStyle != WaterfallWireframeType.None)
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalScaleGDI(fLeft, fTop,
                        fScaleItemWidth, fScaleHeight, fXStep, fYStep, waterfall.m_lineStyleWireframe, waterfall.m_wireframeStyle, listPalettes, iStep, waterfall.m_palette.m_type == PaletteType.Gradient);
            }
            else if (series is IntensitySeriesBase)
            {
                // Intensity series use a 2D wireframe enum, which To3DType maps onto
                // SurfaceWireframeType3D so that the same overload and builders serve them.
                IntensitySeriesBase surface = series as IntensitySeriesBase;
                if (surface.m_wireframeType != SurfaceWireframeType.None)
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalScaleGDI(fLeft, fTop,
                        fScaleItemWidth, fScaleHeight, fXStep, fYStep, surface.m_lineStyleWireframe, surface.m_wireframeType.To3DType(), listPalettes, iStep, surface.m_palette.m_type == PaletteType.Gradient);
            }
            // Draw datas are rendered in list order, so segments added later paint over earlier
            // ones where they cross.
            if (lstDrawDatasSurfaceWireframe3D != null)
                foreach (DrawDataGdi drawDataGdi in lstDrawDatasSurfaceWireframe3D)
                    m_rdGDI.DrawWithDrawData(drawDataGdi, true);
        }

        /// <summary>
        /// Waterfall variant: only the three line-based wireframe types have a builder here, so
        /// waterfall series never get a dot preview. The returned list is null for None.
        /// </summary>
        List<DrawDataGdi> MakeWireframeLegendBoxHorizontalScaleGDI(float fLeft, float fTop, float fScaleItemWidth, float fScaleHeight, float fXStep, float fYStep,
            LineStyle lineStyle, WaterfallWireframeType wireFrameStyle,
             List<PaletteStep> listPalettes, int palette,
            bool gradient)
        {
            // The series' own LineStyle is not passed on; a temporary copy of its colour, pattern
            // and width is changed and handed to the builders instead, and it is disposed before
            // returning.
            LineStyle lineStyleWireframe = new LineStyle(null);
            lineStyleWireframe.m_color = lineStyle.m_color;
            lineStyleWireframe.m_enumPattern = lineStyle.m_enumPattern;
            lineStyleWireframe.m_dWidth = lineStyle.m_dWidth;

            // Paletted-by-Y uses the colour of the selected palette step instead of the series
            // line colour.
            if (wireFrameStyle == WaterfallWireframeType.WireframePalettedByY)
            {
                lineStyleWireframe.m_color = listPalettes[palette].m_color;
            }

            List<DrawDataGdi> lstDrawDatasSurfaceWireframe3D = null;
            switch (wireFrameStyle)
            {
                case WaterfallWireframeType.Wireframe:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalDDGDI(fLeft, fTop, fScaleItemWidth, fScaleHeight,
                        fXStep, fYStep, SurfaceWireframeType3D.Wireframe,
                        listPalettes, palette, lineStyleWireframe, gradient);
                    break;
                case WaterfallWireframeType.WireframePalettedByY:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalDDGDI(fLeft, fTop, fScaleItemWidth, fScaleHeight,
                        fXStep, fYStep, SurfaceWireframeType3D.WireframePalettedByY,
                        listPalettes, palette, lineStyleWireframe, gradient);
                    break;
                case WaterfallWireframeType.WireframeSourcePointColored:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalDDSourcePointColoredGDI(fLeft, fTop, fScaleItemWidth, fScaleHeight,
                        fXStep, fYStep, SurfaceWireframeType3D.WireframeSourcePointColored, lineStyleWireframe);
                    break;
                case WaterfallWireframeType.None:
                    break;
            }

            // Disposed only after the builder has produced every draw data that used it.
            lineStyleWireframe.Dispose();
            return lstDrawDatasSurfaceWireframe3D;
        }
        /// <summary>
        /// Surface and intensity variant: maps each SurfaceWireframeType3D value to a line or dot
        /// builder. Any value not matched by a case, and None, leaves the list null, and the caller
        /// then draws nothing.
        /// </summary>
        List<DrawDataGdi> MakeWireframeLegendBoxHorizontalScaleGDI(float fLeft, float fTop, float fScaleItemWidth, float fScaleHeight, float fXStep, float fYStep,
            LineStyle lineStyle, SurfaceWireframeType3D wireFrameStyle,
             List<PaletteStep> listPalettes, int palette,
            bool gradient)
        {
            LineStyle lineStyleWireframe = new LineStyle(null);
            lineStyleWireframe.m_color = lineStyle.m_color;
            lineStyleWireframe.m_enumPattern = lineStyle.m_enumPattern;
            // Unlike the waterfall overload, this copy also forces mitered line joints.
            lineStyleWireframe.m_enumJointMitering = LineJointMitering.Mitered;
            lineStyleWireframe.m_dWidth = lineStyle.m_dWidth;

            List<DrawDataGdi> lstDrawDatasSurfaceWireframe3D = null;
            switch (wireFrameStyle)
            {
                // Plain dots use the series line colour with no blending. The height is reduced by
                // half a step, so the last dot row, centred half a step below its y, stays inside
                // the scale.
                case SurfaceWireframeType3D.Dots:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxFrameDDDotsGDI(true, fLeft, fTop, fXStep, fYStep,
                        fScaleItemWidth, fScaleHeight - fYStep / 2, wireFrameStyle, lineStyleWireframe.m_color,
                        listPalettes, palette, false);
                    break;
                // The gradient flag is passed for both types, but the dot builder keeps it only
                // for DotsPalettedByY, so DotsPalettedByValue dots get one solid palette colour.
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxFrameDDDotsGDI(true, fLeft, fTop, fXStep, fYStep, fScaleItemWidth, fScaleHeight - fYStep / 2,
                        wireFrameStyle,
                        lineStyleWireframe.m_color, listPalettes, palette, gradient);
                    break;
                // Source-point colouring ignores the palette and the line style; dot colours come
                // from ColorSpectrumArray by vertical position.
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxDDDotsSourcePointColoredGDI(true, fLeft, fTop, fScaleItemWidth, fScaleHeight,
                        fXStep, fYStep);
                    break;
                // The line builder decides per type whether to use the line colour or the palette
                // step colour and whether to blend.
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalDDGDI(fLeft, fTop, fScaleItemWidth, fScaleHeight,
                        fXStep, fYStep, wireFrameStyle,
                        listPalettes, palette, lineStyleWireframe, gradient);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    lstDrawDatasSurfaceWireframe3D = MakeWireframeLegendBoxHorizontalDDSourcePointColoredGDI(fLeft, fTop, fScaleItemWidth, fScaleHeight,
                        fXStep, fYStep, wireFrameStyle, lineStyleWireframe);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }

            lineStyleWireframe.Dispose();
            return lstDrawDatasSurfaceWireframe3D;
        }
        /// <summary>
        /// Draws a grid whose colours run through ColorSpectrumArray from top to bottom. First
        /// there is one full-width horizontal line per fYStep, then one column of short vertical
        /// segments per fXStep. The spectrum is split into Length - 1 equal bands over the scale
        /// height, and each line is blended between the two spectrum colours that bound its band.
        /// The spectrum needs at least two entries for the band height and the iPalette + 1 lookup.
        /// </summary>
        List<DrawDataGdi> MakeWireframeLegendBoxHorizontalDDSourcePointColoredGDI(float fLeft, float fTop, float fScaleW, float fScaleHeight, float fXStep, float fYStep,
            SurfaceWireframeType3D wireFrameStyle,
            LineStyle lineStyle)
        {
            List<DrawDataGdi> lstDrawDatasLegendBox = new List<DrawDataGdi>();
            ColorRD colorStart = ColorRD.Red;
            ColorRD colorEnd = ColorRD.Violet;
            PointFloat[] pointsStart = new PointFloat[2];
            int palettes = ColorSpectrumArray.Length;
            // Example: a height of 60 with a 7-entry spectrum gives 6 bands of 10 pixels.
            float fPaletteItemHeight = fScaleHeight / (palettes - 1);
            float fPaletteThreshold = fTop;
            int iPalette = 0;
            // The bottom edge itself is excluded, so no horizontal line is drawn at fTop +
            // fScaleHeight.
            for (float y = fTop; y < fTop + fScaleHeight; y += fYStep)
            {
                // Moves on by at most one band per row, once y has gone past the current band's
                // end.
                if (fPaletteThreshold + fPaletteItemHeight < y)
                {
                    fPaletteThreshold += fPaletteItemHeight;
                    iPalette++;
                }

                // Percent of the way through the current band. With bands of 10 and y at fTop +
                // 25, the threshold has reached fTop + 20, so the value is 50 and the colour is
                // halfway between entries 2 and 3.
                double fGradient = (y - fPaletteThreshold) / fPaletteItemHeight * 100f;
                colorStart = ColorSpectrumArray[iPalette];
                colorEnd = ColorSpectrumArray[iPalette + 1];
                pointsStart[0] = new PointFloat(fLeft, y);
                pointsStart[1] = new PointFloat(fLeft + fScaleW, y);
                // Each line needs its own colour, so a fresh style copies the other settings from
                // lineStyle and is disposed once its draw data is made.
                LineStyle lineStyleStart = new LineStyle(null);
                lineStyleStart.m_color = colorStart.CalculateGradient(colorEnd, fGradient);
                lineStyleStart.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                lineStyleStart.m_enumJointMitering = lineStyle.m_enumJointMitering;
                lineStyleStart.m_enumPattern = lineStyle.m_enumPattern;
                lineStyleStart.m_dWidth = lineStyle.m_dWidth;
                lineStyleStart.m_iPatternScale = lineStyle.m_iPatternScale;
                lstDrawDatasLegendBox.Add(m_rdGDI.MakeLineDrawData(pointsStart.ToRenderingType(), true, lineStyleStart, false));
                lineStyleStart.Dispose();
            }
            // Vertical lines are split into segments one fYStep long, so each segment can take the
            // spectrum colour of its own height.
            for (float x = fLeft; x < fLeft + fScaleW; x += fXStep)
            {
                fPaletteThreshold = fTop;
                iPalette = 0;
                for (float y = fTop; y < fTop + fScaleHeight; y += fYStep)
                {
                    // Pulls the last segment up so it ends exactly at the bottom. With top 0,
                    // height 25 and step 10, y runs 0, 10, 20, and 20 becomes 15, giving a segment
                    // from 15 to 25. The next increment makes y 25, which ends the loop.
                    if (fTop + fScaleHeight < y + fYStep)
                        y = fTop + fScaleHeight - fYStep;

                    if (fPaletteThreshold + fPaletteItemHeight < y)
                    {
                        fPaletteThreshold += fPaletteItemHeight;
                        iPalette++;
                    }

                    double fGradient = (y - fPaletteThreshold) / fPaletteItemHeight * 100f;
                    colorStart = ColorSpectrumArray[iPalette];
                    colorEnd = ColorSpectrumArray[iPalette + 1];
                    pointsStart[0] = new PointFloat(x, y);
                    pointsStart[1] = new PointFloat(x, y + fYStep);
                    LineStyle lineStyleStart = new LineStyle(null);
                    lineStyleStart.m_color = colorStart.CalculateGradient(colorEnd, fGradient);
                    lineStyleStart.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                    lineStyleStart.m_enumJointMitering = lineStyle.m_enumJointMitering;
                    lineStyleStart.m_enumPattern = lineStyle.m_enumPattern;
                    lineStyleStart.m_dWidth = lineStyle.m_dWidth;
                    lineStyleStart.m_iPatternScale = lineStyle.m_iPatternScale;
                    lstDrawDatasLegendBox.Add(m_rdGDI.MakeLineDrawData(pointsStart.ToRenderingType(), true, lineStyleStart, false));
                    lineStyleStart.Dispose();
                }
            }

            return lstDrawDatasLegendBox;
        }
        /// <summary>
        /// Draws the plain or palette wireframe preview as a grid of horizontal lines, one per
        /// fYStep, and vertical lines, one per fXStep. Wireframe uses lineStyle's colour. The
        /// paletted types use the selected palette step colour. If gradient stays on, they blend
        /// from the previous step's colour to this step's colour from left to right.
        /// </summary>
        List<DrawDataGdi> MakeWireframeLegendBoxHorizontalDDGDI(float fLeft, float fTop, float fScaleW, float fScaleHeight, float fXStep, float fYStep,
            SurfaceWireframeType3D wireFrameStyle, List<PaletteStep> listPalettes, int palette, LineStyle lineStyle, bool gradient)
        {
            List<DrawDataGdi> lstLineDrawDatasLegendBox = new List<DrawDataGdi>();
            // For palette step 0 there is no previous step, so both ends of the blend are the same
            // colour and the gradient shows as a solid colour.
            ColorRD colorWireframe = listPalettes[palette].m_color;
            ColorRD colorPalettePrev = (1 <= palette) ? listPalettes[palette - 1].m_color : colorWireframe;

            // Plain wireframe never blends, whatever the series palette type.
            if (wireFrameStyle == SurfaceWireframeType3D.Wireframe)
            {
                gradient = false;
                colorWireframe = lineStyle.m_color;
            }
            else if (wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByY || wireFrameStyle == SurfaceWireframeType3D.WireframePalettedByValue)
            {
                // Changes the style object passed in, which is the temporary copy made by the
                // caller, so the non-gradient lines below use the palette colour.
                lineStyle.m_color = colorWireframe;
            }

            PointFloat[] pointsFoLineDrawData = new PointFloat[2];
            //STEP: Ys / _______
            double fGradient = 0;
            double fRowsMax = fScaleW / fXStep; //IMPORTANT: Used width as length to match with color palette linear scale
            // Example: top 0, height 30, step 10 gives rows at 0, 10 and 20; no row is drawn on
            // the bottom edge.
            for (float y = fTop; y < fTop + fScaleHeight; y += fYStep)
            {
                if (gradient)
                {
                    fGradient = 0;
                    // With gradient on, each row is cut into fXStep-long segments so each segment
                    // can take its own blend position; the position index restarts at 0 on every
                    // row, so all rows carry the same left-to-right blend.
                    for (float x = fLeft; x < fLeft + fScaleW - 1; x += fXStep)
                    {
                        // Example: left 0, width 50, step 10. Segments start at 0, 10, 20 and 30,
                        // then 40 is moved back to 39 so the last segment ends at 49. The next
                        // increment makes x 49, which fails the x < 49 test and ends the row.
                        if (fLeft + fScaleW - 1 < x + fXStep) //Last polygon full matching not possible? => increase last data point by difference
                            x = fLeft + fScaleW - fXStep - 1;

                        // Segment index over the number of steps across the width, in percent.
                        // Width 50 and step 10 give fRowsMax 5, so the segments sit at 0, 20, 40,
                        // 60 and 80 percent.
                        double pos = 100.0 * fGradient / fRowsMax;
                        pointsFoLineDrawData[0] = new PointFloat(x, y);
                        pointsFoLineDrawData[1] = new PointFloat(x + fXStep, y);

                        LineStyle lineStyleStart = new LineStyle(null);
                        lineStyleStart.m_color = colorPalettePrev.CalculateGradient(colorWireframe, pos);
                        lineStyleStart.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                        lineStyleStart.m_enumJointMitering = lineStyle.m_enumJointMitering;
                        lineStyleStart.m_enumPattern = lineStyle.m_enumPattern;
                        lineStyleStart.m_dWidth = lineStyle.m_dWidth;
                        lineStyleStart.m_iPatternScale = lineStyle.m_iPatternScale;
                        lstLineDrawDatasLegendBox.Add(m_rdGDI.MakeLineDrawData(pointsFoLineDrawData.ToRenderingType(), true, lineStyleStart, false));
                        lineStyleStart.Dispose();
                        fGradient++;
                    }
                }
                else
                {
                    // Without blending, a single full-width line in lineStyle covers the whole
                    // row.
                    pointsFoLineDrawData[0] = new PointFloat(fLeft, y);
                    pointsFoLineDrawData[1] = new PointFloat(fLeft + fScaleW, y);
                    lstLineDrawDatasLegendBox.Add(m_rdGDI.MakeLineDrawData(pointsFoLineDrawData.ToRenderingType(), true, lineStyle, false));
                }
            }

            //STEP: Xs / |||||||
            fGradient = 0;
            fRowsMax = fScaleW / fXStep;
            // Each vertical line spans the full height. With gradient on, column k uses the same
            // 100 * k / fRowsMax position as the k-th row segment, so columns and row segments at
            // the same x agree in colour.
            for (float x = fLeft; x < fLeft + fScaleW; x += fXStep)
            {
                pointsFoLineDrawData[0] = new PointFloat(x, fTop);
                pointsFoLineDrawData[1] = new PointFloat(x, fTop + fScaleHeight);
                if (gradient)
                {
                    LineStyle lineStyleStart = new LineStyle(null);
                    lineStyleStart.m_enumAntiAliasing = lineStyle.m_enumAntiAliasing;
                    lineStyleStart.m_enumJointMitering = lineStyle.m_enumJointMitering;
                    lineStyleStart.m_enumPattern = lineStyle.m_enumPattern;
                    lineStyleStart.m_dWidth = lineStyle.m_dWidth;
                    lineStyleStart.m_iPatternScale = lineStyle.m_iPatternScale;
                    double pos = 100.0 * fGradient / fRowsMax;
                    lineStyleStart.m_color = colorPalettePrev.CalculateGradient(colorWireframe, pos);
                    lstLineDrawDatasLegendBox.Add(m_rdGDI.MakeLineDrawData(pointsFoLineDrawData.ToRenderingType(), true, lineStyleStart, false));
                    lineStyleStart.Dispose();
                    fGradient++;
                }
                else
                    lstLineDrawDatasLegendBox.Add(m_rdGDI.MakeLineDrawData(pointsFoLineDrawData.ToRenderingType(), true, lineStyle, false));
            }

            return lstLineDrawDatasLegendBox;
        }

        /// <summary>
        /// Places one dot per grid cell, centred half a step in from the cell's corner, and colours
        /// each dot from ColorSpectrumArray by its position. In horizontal mode the spectrum runs
        /// top to bottom. In vertical mode rows are laid out from the bottom up and the spectrum
        /// runs left to right. All dots go into a single point draw data with one colour per point.
        /// </summary>
        List<DrawDataGdi> MakeWireframeLegendBoxDDDotsSourcePointColoredGDI(bool horizontal, float fLeft, float fTop, float fScaleWidth, float fScaleHeight,
            float fXStep, float fYStep)
        {
            List<DrawDataGdi> lstDrawDatasLegendBox = new List<DrawDataGdi>();
            ColorRD colorStart = ColorRD.Red;
            ColorRD colorEnd = ColorRD.Violet;

            // Sized for floor(size / step) + 1 cells per axis, which covers the ceil(size / step)
            // values each loop visits. For example, width 50 and step 10 give 6 slots for the 5
            // columns at 0 to 40. Each count is at least 1.
            int columns = (int)((float)fScaleWidth / fXStep + 1);
            int rows = (int)((float)fScaleHeight / fYStep + 1);
            int len = (int)(Math.Max(1, columns) * Math.Max(1, rows));
            PointFloat[] points = new PointFloat[len];
            ColorRD[] colorsForPoints = new ColorRD[len];

            int iStep = 0;
            int palettes = ColorSpectrumArray.Length;
            if (horizontal) //HORIZONTAL
            {
                // The spectrum is spread over the height here, so Length - 1 bands each take
                // fScaleHeight / (Length - 1) pixels.
                float fPaletteItemWidth = fScaleHeight / (palettes - 1);
                for (float x = 0; x < fScaleWidth; x += fXStep)
                {
                    float fPaletteThreshold = 0;
                    int iPalette = 0;
                    // Rows stop half a step short of the bottom, so no dot centre falls on or
                    // below the scale's bottom edge.
                    for (float y = 0; y < fScaleHeight - fYStep / 2; y += fYStep)
                    {
                        if (fPaletteThreshold + fPaletteItemWidth < y)
                        {
                            fPaletteThreshold += fPaletteItemWidth;
                            iPalette++;
                        }

                        // Same band-percent blend as the line builder: a dot 25 pixels down, with
                        // 10-pixel bands, gets the midpoint of spectrum entries 2 and 3.
                        double fGradient = (y - fPaletteThreshold) / fPaletteItemWidth * 100f;
                        colorStart = ColorSpectrumArray[iPalette];
                        colorEnd = ColorSpectrumArray[iPalette + 1];
                        colorsForPoints[iStep] = colorStart.CalculateGradient(colorEnd, fGradient);
                        points[iStep++] = new PointFloat(fLeft + x + fXStep / 2f, fTop + y + fYStep / 2f);
                    }
                }
            }
            else //VERTICAL
            {
                float fPaletteItemHeight = fScaleWidth / (palettes - 1);
                // Starts at the bottom and moves up; the y - fYStep / 2 > 0 test keeps every dot
                // centre below the top edge.
                for (float y = fScaleHeight; 0 < (float)y - fYStep / 2; y -= fYStep)
                {
                    float fPaletteThreshold = 0;
                    int iPalette = 0;
                    for (float x = 0; x < fScaleWidth; x += fXStep)
                    {
                        if (fPaletteThreshold + fPaletteItemHeight < x)
                        {
                            fPaletteThreshold += fPaletteItemHeight;
                            iPalette++;
                        }

                        double fGradient = (x - fPaletteThreshold) / fPaletteItemHeight * 100f;
                        colorStart = ColorSpectrumArray[iPalette];
                        colorEnd = ColorSpectrumArray[iPalette + 1];
                        colorsForPoints[iStep] = colorStart.CalculateGradient(colorEnd, fGradient);
                        points[iStep++] = new PointFloat(fLeft + x + fXStep / 2f, fTop + y - fYStep / 2f);
                    }
                }
            }

            // A single draw data holds all dots, with colorsForPoints matched to points by index.
            lstDrawDatasLegendBox.Add(m_rdGDI.MakePointDrawData(points.ToRenderingType(), colorsForPoints));
            return lstDrawDatasLegendBox;
        }

        /// <summary>
        /// Builds the dot preview for the Dots and paletted dot types, as one point draw data with
        /// one dot per cell. Dots uses colorWireframeDots. The paletted types use the selected
        /// palette step colour. DotsPalettedByY may blend column by column (horizontal) or row by
        /// row (vertical) from the previous step's colour toward this step's colour. reversed
        /// affects only the vertical layout.
        /// </summary>
        List<DrawDataGdi> MakeWireframeLegendBoxFrameDDDotsGDI(bool horizontal, float fLeft, float fTop, float fXStep, float fYStep,
            float fScaleWidth, float fScaleHeight, SurfaceWireframeType3D wireFrameStyle,
            ColorRD colorWireframeDots, List<PaletteStep> listPalettes, int palette, bool gradient, bool reversed = false)
        {
            // At palette step 0 there is no previous step, so both blend ends match and the dots
            // stay one colour.
            ColorRD colorWireframe = listPalettes[palette].m_color;
            ColorRD colorPalettePrev = (1 <= palette) ? listPalettes[palette - 1].m_color : colorWireframe;

            int columns = (int)((float)fScaleWidth / fXStep + 1);
            int rows = (int)((float)fScaleHeight / fYStep + 1);
            int len = (int)(Math.Max(1, columns) * Math.Max(1, rows));

            // Only DotsPalettedByY ever blends; every other type draws solid dots even when the
            // series palette is a gradient.
            if (wireFrameStyle != SurfaceWireframeType3D.DotsPalettedByY)
            {
                gradient = false;
            }

            PointFloat[] points = new PointFloat[len];
            ColorRD[] colorsForPoints = new ColorRD[len];

            // The solid colour is decided once here; only the gradient branches below change it.
            ColorRD colorWireframeTemp = colorWireframe;
            if (wireFrameStyle == SurfaceWireframeType3D.Dots)
            {
                colorWireframeTemp = colorWireframeDots;
            }
            //Points
            double fGradient = 0;
            int iStep = 0;
            if (horizontal)
            {
                // Columns go from the right edge to the left, and x = 0 is included. Example:
                // width 40, step 10 gives x = 40, 30, 20, 10, 0, which is 5 columns and matches
                // columns = 5, so the array is filled exactly along this axis.
                for (float x = fScaleWidth; 0 <= x; x -= fXStep)
                {
                    //Points
                    if (gradient)
                    {
                        // The position counts columns from the right. In the 5-column example, the
                        // blend positions are 0, 20, 40, 60 and 80 percent, so the rightmost
                        // column takes the previous step's colour.
                        double pos = 100.0 * fGradient / columns;
                        colorWireframeTemp = colorPalettePrev.CalculateGradient(colorWireframe, pos);
                        fGradient++;
                    }
                    // From the horizontal overload the height passed in is already half a step
                    // short, so the last row's centre stays inside the box.
                    for (float y = 0; y < fScaleHeight; y += fYStep)
                    {
                        colorsForPoints[iStep] = colorWireframeTemp;
                        points[iStep++] = new PointFloat(fLeft + x + fXStep / 2f, fTop + y + fYStep / 2f);
                    }
                }
            }
            else
            {
                // In reversed mode rows go from top to bottom, and dot centres sit half a step
                // below each y.
                if (reversed)
                {
                    for (float y = 0; y < fScaleHeight; y += fYStep)
                    {
                        //Points
                        if (gradient)
                        {
                            double pos = 100.0 * fGradient / rows;
                            colorWireframeTemp = colorPalettePrev.CalculateGradient(colorWireframe, pos);
                            fGradient++;
                        }
                        for (float x = 0; x < fScaleWidth; x += fXStep)
                        {
                            colorsForPoints[iStep] = colorWireframeTemp;
                            points[iStep++] = new PointFloat(fLeft + x + fXStep / 2f, fTop + y + fYStep / 2f);
                        }
                    }
                }
                else
                {
                    // Rows run from the bottom edge upward, and each centre is half a step above
                    // its y. The loop ends before a centre would reach the top edge.
                    for (float y = fScaleHeight; 0 < (float)y - fYStep / 2; y -= fYStep)
                    {
                        //Points
                        if (gradient)
                        {
                            // Blend positions are counted from the bottom row, so the lowest row
                            // takes the previous step's colour.
                            double pos = 100.0 * fGradient / rows;
                            colorWireframeTemp = colorPalettePrev.CalculateGradient(colorWireframe, pos);
                            fGradient++;
                        }
                        for (float x = 0; x < fScaleWidth; x += fXStep)
                        {
                            colorsForPoints[iStep] = colorWireframeTemp;
                            points[iStep++] = new PointFloat(fLeft + x + fXStep / 2f, fTop + y - fYStep / 2f);
                        }
                    }
                }
            }

            // Returns a one-element list so callers can treat dot and line previews the same way.
            return new List<DrawDataGdi>(1) { m_rdGDI.MakePointDrawData(points.ToRenderingType(), colorsForPoints) };
        }
        /// <summary>
        /// Fills the legend scale rectangle. For FromSurfacePoints it stacks Length - 1 equal
        /// gradient bands, one for each pair of neighbouring ColorSpectrumArray entries, from top
        /// to bottom; every other fill style fills the rectangle once with the fill as given.
        /// </summary>
        void DrawLegendBoxHorizontalScaleFillGDI(SurfaceFillStyle fillStyle, RectangleRD rect, Fill fill, RectangleRD rect_4)
        {
            if (fillStyle == SurfaceFillStyle.FromSurfacePoints)
            {
                // Example: a height of 60 with a 7-entry spectrum gives 6 bands of 10 pixels,
                // starting at rect.Y.
                float fPaletteItemH = rect.Height / (ColorSpectrumArray.Length - 1);
                float fY = rect.Y;
                for (int iPalette = 0; iPalette < ColorSpectrumArray.Length - 1; iPalette++)
                {
                    RectangleRD rectPalette = new RectangleRD(rect.X, fY, rect.Width, fPaletteItemH);
                    // These writes change the Fill object passed in, so after the loop it keeps
                    // the last band's two colours. Each band's two colours are the neighbouring
                    // spectrum entries, so together the bands show the whole spectrum.
                    fill.m_color = ColorSpectrumArray[iPalette + 1];
                    fill.m_colorGradient = ColorSpectrumArray[iPalette];
                    DrawRectFillGDI(rectPalette, fill, true);
                    fY += fPaletteItemH;
                }
            }
            else
            {
                // The fill's own colours and gradient settings are used unchanged.
                DrawRectFillGDI(rect, fill, true);
            }
        }
        #endregion
    }
}
