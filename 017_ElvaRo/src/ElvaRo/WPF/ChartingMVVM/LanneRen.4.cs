/*
 * Draws a legend's colour-palette scale and the legend's checkboxes and labels.
 * DrawPaletteBarSetted splits the scale length among the palette steps and fills each step as a
 * slice. It draws any wireframe over the slices, a contour separator after each slice and a border
 * around the scale. It also appends step value labels to the caller's lists, dropping those that
 * would overlap. The wireframe overlay comes from the series' wireframe settings as combined
 * stroke paths, and every clipped drawing reads the current clip, sets its own and restores the
 * old one afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Series3D;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.ConcurrentMapRD;
using ElvaRo.LicensingRD;
using ElvaRo.PaletteRD;
using ElvaRo.SeriesRD;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingLibInterface;
using ElvaRo.RenderingDefinitions;
using ElvaRo.ReadingBitmapRD;
using ElvaRo.ResettingRD;

using ElvaRo.ChartStructureRD;
using ElvaRo.Numerics;
using ElvaRo.AxesRD;
using ElvaRo.EventsRD.BasicEvents;
using ElvaRo.LicensingRD.LicenseStatus;
using ElvaRo.LicensingRD.LicenseStatus.LicensedLibs;
using ElvaRo.LicensingRD.LicenseStatus.LicensedLibs.Legends;
using ElvaRo.LicensingRD.LicenseStatus.LicensedLibs.SeriesXY;
using Point = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Lays a horizontal or vertical palette bar out from valuePos plus the legend's scale
        /// border. The usable length is the scale's first dimension minus one contour-line width
        /// per step, and each slice gets a share of it by the label show mode. Slice widths are
        /// whole pixels, with fractional remainders carried forward so the slices still add up to
        /// the usable length. Labels are appended to labelList and labelInfoList in pairs at the
        /// same indexes, and the pruning of overlapping labels depends on that pairing.
        /// </summary>
        private void DrawPaletteBarSetted(int iStartX, int iStartY, int iStart, object series, double dContourLineWidth, ColorRD colContourLineColor, SurfaceFillStyle hatchingStyle, ValueRangePalette valuePalette, LegendBoxBase legend, PointInt valuePos, List<LegendLabelRD> labelList, List<LegendLabelInfoRD> labelInfoList, bool bHorizontal)
        {
            LegendBoxSurfaces legendInt = GetLegendBoxSurfaceInt(legend);
            float dContourLineWidthF = (float)dContourLineWidth;
            float borderSize = legendInt.m_iScaleBorderWidth;
            float sizeDim1 = legendInt.m_iScaleSizeDim1;
            float sizeDim2 = legendInt.m_iScaleSizeDim2;
            float xx = valuePos.X + borderSize;
            float yy = valuePos.Y + borderSize;
            ColorRD legendTextColor = legend.m_cTicks;
            FontLogRD legendTextFont = legend.m_fontValueText;
            SizeDoubleXY tabSpace = legendInt.m_sizeGrid;

            float xxx = iStartX + xx;
            float yyy = iStartY + yy;

            // The contour width is forced to 0 when the series' contour-line type is None, so no
            // separators are drawn and no length is reserved for them.
            if (series is WaterfallSeries3D)
                dContourLineWidthF = (float)(((WaterfallSeries3D)series).m_contourLineStyle == ColorPaletteLineStyle3D.None ? 0 : dContourLineWidth);
            else if (series is SurfaceGridSeries3D)
                dContourLineWidthF = (float)(((SurfaceGridSeries3D)series).m_contourLineType == SurfaceWireframeType3D.None ? 0 : dContourLineWidth);
            else if (series is SurfaceMeshSeries3D)
                dContourLineWidthF = (float)(((SurfaceMeshSeries3D)series).m_contourLineType == SurfaceWireframeType3D.None ? 0 : dContourLineWidth);
            else if (series is IntensitySeriesBase)
                dContourLineWidthF = (float)(((IntensitySeriesBase)series).m_contourLineType == IntensityWireframeType.None ? 0 : dContourLineWidth);
            // Rounds to the nearest whole pixel, for example 1.4 becomes 1 and 1.6 becomes 2, so
            // slice positions stay on integer coordinates.
            dContourLineWidthF = (int)(dContourLineWidthF + 0.5f);

            int iStepCount = valuePalette.m_listSteps != null ? valuePalette.m_listSteps.Count : 0;
            // The ordered and corrected step lists are rebuilt with CalculateRange when either one
            // is missing or its count differs from m_listSteps.
            if (valuePalette.m_listStepsOrdereBasedOnValue == null || valuePalette.m_listStepsOrdereBasedOnValue.Count != iStepCount || valuePalette.m_listStepsCorrect == null || valuePalette.m_listStepsCorrect.Count != iStepCount)
                valuePalette.CalculateRange();

            List<PaletteStep> csteps = valuePalette.m_listStepsCorrect;
            int nOfSteps = csteps.Count;
            // Nothing is drawn when the corrected palette has no steps.
            if (nOfSteps < 1)
                return;
            double stepMinLogged = 1;
            double gridLength = legendInt.m_iScaleSizeDim1;
            double maxMinLogged = 1;
            // When m_listSteps is null or empty, both ratio terms stay 1 and no contour length is
            // subtracted, so the default mode gives the first slice the whole length.
            if (valuePalette.m_listSteps != null && valuePalette.m_listSteps.Count > 0)
            {
                stepMinLogged = csteps[nOfSteps - 1].m_dMaxValue - valuePalette.m_dMinValue;
                gridLength = gridLength - (nOfSteps * dContourLineWidthF);
                maxMinLogged = Math.Abs(csteps[0].m_dMaxValue - valuePalette.m_dMinValue);
            }
            string sStepText;
            RectangleRD nextTextRectAngle = RectangleRD.Empty;
            // The reserved contour lines can use up the whole scale, for example 10 steps of
            // 20-pixel lines on a 200-pixel scale leaves 0, and then nothing is drawn.
            if (gridLength <= 0)
                return;

            // Each mode sizes the first slice as a share of gridLength. Value-dependent modes use
            // (first step max minus palette min) over (last step max minus palette min), and
            // equidistant mode uses 1 over the step count.
            bool logarithmicalLegendAllocation = valuePalette.MustApplyLogarithmicalLegendAllocation();
            double actualPartialStep_;
            switch (valuePalette.m_LegendLabelShowMode)
            {
                case LegendLabelShowMode.ValueDependedLogarithmical:
                    if (logarithmicalLegendAllocation)
                    {
                        // In logarithmic allocation the shares use base-2 logarithms. With min 1
                        // and step maxima 2, 4 and 8, the total is 3 and the first slice gets
                        // gridLength/3.
                        stepMinLogged = Math.Log(csteps[nOfSteps - 1].m_dMaxValue, 2) - Math.Log(valuePalette.m_dMinValue, 2);
                        maxMinLogged = Math.Abs(Math.Log(csteps[0].m_dMaxValue, 2) - Math.Log(valuePalette.m_dMinValue, 2));
                        actualPartialStep_ = gridLength * maxMinLogged / stepMinLogged;
                    }
                    else
                        actualPartialStep_ = gridLength * maxMinLogged / stepMinLogged;
                    break;
                case LegendLabelShowMode.EquidistantAllocation:
                    // Example: a gridLength of 196 with 4 steps gives 49 pixels per slice.
                    actualPartialStep_ = gridLength / nOfSteps;
                    break;
                default:
                    actualPartialStep_ = gridLength * maxMinLogged / stepMinLogged;
                    break;
            }

            // Keeps the whole pixels for this slice and the fraction for later slices. With min 0,
            // maxima 10, 20, 50 and 100 and gridLength 196, the first slice is 19.6, so it becomes
            // 19 with 0.6 carried.
            int actualPartialStep = (int)actualPartialStep_;
            actualPartialStep_ -= actualPartialStep; //fractional part
            RectangleRD region = new RectangleRD(xxx, yyy, actualPartialStep, sizeDim2);


            // The fill for step 0 is reused below, recoloured, for the contour line that follows
            // the slice.
            Fill region1Fill = GetFillBarKoloSurface(hatchingStyle, valuePalette, csteps, colContourLineColor, 0, true, false);
            float paletteWidth = (float)tabSpace.Width;
            float paletteHeight = (float)tabSpace.Height;
            RectangleRD region2 = region;
            // EnforceRegionInsideCanvas may shrink region2 to the legend's drawable area. The
            // slice is drawn only when it returns true, with the untouched region and the adjusted
            // one both passed on.
            if (EnforceRegionInsideCanvas(legend, ref region2, false))
            {
                if (bHorizontal)
                    DrawSolidPaletteBar(hatchingStyle, region, region1Fill, region2);
                else
                    DrawSolidPaletteBarVertical(hatchingStyle, region, region1Fill, region2);
                // The wireframe for the slice is clipped to the adjusted slice rectangle.
                // Horizontal bars use m_rd and vertical bars use mtuzw, and each restores the
                // value it read first.
                RectangleRD prevClip = RectangleRD.Empty;
                if (bHorizontal)
                {
                    prevClip = m_rd.mttdu();
                    m_rd.mttdv(region2);
                }
                else
                {
                    prevClip = mtuzw.mttdu();
                    mtuzw.mttdv(region2);

                }
                if (bHorizontal)
                {
                    DrawSeriesPaletteWireframe(series, xxx, yyy, paletteWidth, paletteHeight, actualPartialStep, sizeDim2, csteps, 0);
                    m_rd.mttdv(prevClip);
                }
                else
                {
                    DrawSeriesPaletteWireframeVertical(series, xxx, yyy, paletteWidth, paletteHeight, actualPartialStep, sizeDim2, csteps, 0);
                    mtuzw.mttdv(prevClip);
                }
            }

            // The first contour line sits right after the first slice, at truncated integer
            // coordinates, and is coloured by the series' wireframe colour for step 0.
            if (dContourLineWidthF > 0 && 0 < nOfSteps)
            {
                //after drawing 1st slice with remaining space fraction, 1st contour line is drawn
                region = new RectangleRD((float)(int)(xxx + actualPartialStep), (float)(int)yyy, dContourLineWidthF, sizeDim2);
                region1Fill.m_colorRD = GetSeriesPaletteWireframeColor(series, csteps, 0);
                region1Fill.m_enumStyle = RectFillStyle.ColorOnly;
                region1Fill.m_enumGradientFillType = GradientFill.Solid;
                RectangleRD region3 = new RectangleRD(region.X, region.Y, region.Width, region.Height);
                if (EnforceRegionInsideCanvas(legend, ref region3, false))
                {
                    if (bHorizontal)
                        DrawRectangle(region, region1Fill, true, region3);
                    else
                        DrawRectangleVertical(region, region1Fill, true);
                }
            }

            // A gap of twice the scale border width is kept between the bar's far edge and the
            // value labels.
            int nContourBorderSize = legendInt.m_iScaleBorderWidth * 2;
            float xPnt;
            float yPnt;
            RectangleRD textRect;

            // The text for index -1 is centred on the bar's start edge below the bar. It is listed
            // only when m_bShowMinValueLegendLabel is set and the text is not empty.
            sStepText = ElvaRo.WPF.ChartingMVVM.Internal.PersistentSeriesRenderingImplant.GetValueString(series, valuePalette, -1);
            xPnt = 0;
            yPnt = 0;
            if (!string.IsNullOrEmpty(sStepText))
            {
                textRect = mtuvd.Invoke(sStepText, legendTextFont);
                xPnt = xx + iStartX - textRect.Width / 2;
                yPnt = iStartY + valuePos.Y + iStart + sizeDim2 + nContourBorderSize;
                textRect.Location = new PointFloat((int)xPnt, (int)yPnt);
                if (valuePalette.m_bShowMinValueLegendLabel)
                {
                    labelList.Add(new LegendLabelRD(sStepText, textRect,false));
                    labelInfoList.Add(new LegendLabelInfoRD(legendInt, null, sStepText, new PointFloat(xPnt, yPnt), legendTextFont, legendTextColor, LogScale.Empty, LogScale.Empty, 0, ref labelList[labelList.Count - 1].m_bounds));
                }
            }
            // Moves xx past the first slice and its contour line, so xx now marks where step 1
            // starts.
            xx += actualPartialStep + dContourLineWidthF;
            // Each later step takes the next carried share, draws its slice and wireframe, and
            // tries to place the label for the boundary before it.
            for (int i = 1; i < nOfSteps; i++)
            {
                double stepLoggedGridLenghtMax_;
                switch (valuePalette.m_LegendLabelShowMode)
                {
                    case LegendLabelShowMode.ValueDependedLogarithmical:
                        if (logarithmicalLegendAllocation)
                        {
                            maxMinLogged = Math.Log(csteps[i].m_dMaxValue, 2) - Math.Log(csteps[i - 1].m_dMaxValue, 2);
                            stepLoggedGridLenghtMax_ = maxMinLogged * gridLength / stepMinLogged;
                        }
                        else
                        {
                            maxMinLogged = csteps[i].m_dMaxValue - csteps[i - 1].m_dMaxValue;
                            stepLoggedGridLenghtMax_ = maxMinLogged * gridLength / stepMinLogged;
                        }
                        break;
                    case LegendLabelShowMode.EquidistantAllocation:
                        stepLoggedGridLenghtMax_ = gridLength / nOfSteps;
                        break;
                    default:
                        maxMinLogged = csteps[i].m_dMaxValue - csteps[i - 1].m_dMaxValue;
                        stepLoggedGridLenghtMax_ = maxMinLogged * gridLength / stepMinLogged;
                        break;
                }
                // Continuing the example: step 1 is (20-10)*196/100 = 19.6. Its fraction 0.6 adds
                // to the carried 0.6 to make 1.2, so the slice gets 20 pixels and 0.2 stays
                // carried.
                actualPartialStep = (int)stepLoggedGridLenghtMax_;
                stepLoggedGridLenghtMax_ -= actualPartialStep; //fractional part

                // At most one extra pixel is added per step. That is enough because each added
                // fraction is below 1.
                actualPartialStep_ += stepLoggedGridLenghtMax_; //fractionals sum
                if (1 <= actualPartialStep_)
                {
                    ++actualPartialStep;
                    actualPartialStep_--;
                }

                region = new RectangleRD(iStartX + xx, iStartY + yy, actualPartialStep, sizeDim2);
                // The previous step's fill is disposed before the fill for step i replaces it. The
                // last fill is disposed at the end of the method.
                if (region1Fill != null)
                    region1Fill.Dispose();
                region1Fill = GetFillBarKoloSurface(hatchingStyle, valuePalette, csteps, colContourLineColor, i, true, false);
                RectangleRD region3 = region;
                if (EnforceRegionInsideCanvas(legend, ref region3, false))
                {
                    if (bHorizontal)
                        DrawSolidPaletteBar(hatchingStyle, region, region1Fill, region3);
                    else
                        DrawSolidPaletteBarVertical(hatchingStyle, region, region1Fill, region3);
                    RectangleRD clip3;
                    if (bHorizontal)
                    {
                        clip3 = m_rd.mttdu();
                        m_rd.mttdv(region3);
                    }
                    else
                    {
                        clip3 = mtuzw.mttdu();
                        mtuzw.mttdv(region3);
                    }
                    if (bHorizontal)
                    {
                        DrawSeriesPaletteWireframe(series, iStartX + xx, iStartY + yy, paletteWidth, paletteHeight, actualPartialStep, sizeDim2, csteps, i);
                        m_rd.mttdv(clip3);
                    }
                    else
                    {
                        DrawSeriesPaletteWireframeVertical(series, iStartX + xx, iStartY + yy, paletteWidth, paletteHeight, actualPartialStep, sizeDim2, csteps, i);
                        mtuzw.mttdv(clip3);
                    }
                }
                // The label for boundary i-1 is centred on the start of slice i, which is the end
                // of slice i-1 plus its contour line.
                sStepText = ElvaRo.WPF.ChartingMVVM.Internal.PersistentSeriesRenderingImplant.GetValueString(series, valuePalette, i - 1);
                textRect = mtuvd.Invoke(sStepText, legendTextFont);
                xPnt = xx + iStartX - textRect.Width / 2;
                yPnt = iStartY + valuePos.Y + iStart + sizeDim2 + nContourBorderSize;
                textRect.Location = new PointFloat((int)xPnt, (int)yPnt);
                // Boundaries before the last one get a label only if it does not overlap a label
                // already listed and the step's m_bShowLegendLabel is set.
                if (i < nOfSteps - 1 && !IsIntersecting(labelList, textRect))
                {
                    if (csteps[i - 1].m_bShowLegendLabel)
                    {
                        labelList.Add(new LegendLabelRD(sStepText, textRect, false));
                        labelInfoList.Add(new LegendLabelInfoRD(legendInt, null, sStepText, new PointFloat(xPnt, yPnt), legendTextFont, legendTextColor, LogScale.Empty, LogScale.Empty, 0, ref labelList[labelList.Count - 1].m_bounds));
                    }
                }
                else if (i == nOfSteps - 1)
                {
                    // For the last inner boundary, the maximum label's box is estimated one slice
                    // further along. The boundary label is kept only if it also clears that box,
                    // so the maximum label keeps its room.
                    string maxStepText = ElvaRo.WPF.ChartingMVVM.Internal.PersistentSeriesRenderingImplant.GetValueString(series, valuePalette, nOfSteps - 1);
                    RectangleRD lastTextRectAngle = mtuvd.Invoke(maxStepText, legendTextFont);
                    lastTextRectAngle.Location = new PointFloat((int)(xPnt + actualPartialStep + dContourLineWidthF), (int)yPnt);
                    if (csteps[i - 1].m_bShowLegendLabel && !IsIntersecting(labelList, textRect))
                    {
                        List<LegendLabelRD> tmpLiet = new List<LegendLabelRD>() { new LegendLabelRD(sStepText, textRect, false) };
                        if (!IsIntersecting(tmpLiet, lastTextRectAngle))
                        {
                            labelList.Add(new LegendLabelRD(sStepText, textRect, false));
                            labelInfoList.Add(new LegendLabelInfoRD(legendInt, null, sStepText, new PointFloat(xPnt, yPnt), legendTextFont, legendTextColor, LogScale.Empty, LogScale.Empty, 0, ref labelList[labelList.Count - 1].m_bounds));
                        }
                    }
                }
                // Inside the loop, separators follow only the slices before the last one. The
                // separator after the final slice is drawn after the loop.
                if (dContourLineWidthF > 0 && i < nOfSteps - 1)
                {
                    region = new RectangleRD((float)(int)(iStartX + xx + actualPartialStep), (float)(int)(iStartY + yy), dContourLineWidthF, sizeDim2);
                    region1Fill.m_colorRD = GetSeriesPaletteWireframeColor(series, csteps, i);
                    region1Fill.m_enumStyle = RectFillStyle.ColorOnly;
                    region1Fill.m_enumGradientFillType = GradientFill.Solid;                

                    RectangleRD region1 = new RectangleRD(region.X, region.Y, region.Width, region.Height);
                    if (EnforceRegionInsideCanvas(legend, ref region1, false))
                    {
                        if (bHorizontal)
                            DrawRectangle(region, region1Fill, true, region1);
                        else
                            DrawRectangleVertical(region, region1Fill, true);
                    }
                }
                // Moves xx to the start of the next slice. After the loop, xx minus the contour
                // width is the end of the last slice.
                xx += actualPartialStep + dContourLineWidthF;
            }
            // Draws the contour line right after the last slice in step nOfSteps-1's wireframe
            // colour. Every slice is then followed by one separator.
            if (dContourLineWidthF > 0 && 0 < nOfSteps)
            {
                region = new RectangleRD((float)(int)(iStartX + xx - dContourLineWidthF), (float)(int)(iStartY + yy), dContourLineWidthF, sizeDim2);
                region1Fill.m_colorRD = GetSeriesPaletteWireframeColor(series, csteps, nOfSteps - 1);
                region1Fill.m_enumStyle = RectFillStyle.ColorOnly;
                region1Fill.m_enumGradientFillType = GradientFill.Solid;
                RectangleRD region1 = new RectangleRD(region.X, region.Y, region.Width, region.Height);
                if (EnforceRegionInsideCanvas(legend, ref region1, false))
                {
                    if (bHorizontal)
                        DrawRectangle(region, region1Fill, true, region1);
                    else
                        DrawRectangleVertical(region, region1Fill, true);
                }
            }

            // The maximum label is centred on the bar's end. It is appended with an empty
            // rectangle, and its bounds reference is passed to the new LegendLabelInfoRD.
            if (csteps[nOfSteps - 1].m_bShowLegendLabel)
            {
                sStepText = ElvaRo.WPF.ChartingMVVM.Internal.PersistentSeriesRenderingImplant.GetValueString(series, valuePalette, nOfSteps - 1);
                nextTextRectAngle = mtuvd.Invoke(sStepText, legendTextFont);
                labelList.Add(new LegendLabelRD(sStepText, RectangleRD.Empty, false));
                int nextXPnt = (int)(iStartX + xx - nextTextRectAngle.Width / 2);
                int nextYPnt = (int)(iStartY + valuePos.Y + iStart + sizeDim2 + nContourBorderSize);
                labelInfoList.Add(new LegendLabelInfoRD(legendInt, null, sStepText, new PointFloat(nextXPnt, nextYPnt), legendTextFont, legendTextColor, LogScale.Empty, LogScale.Empty, 0, ref labelList[labelList.Count - 1].m_bounds));
                // r2 is the maximum label's text rectangle moved to its drawn position and is used
                // to find earlier labels it would cover.
                RectangleRD r2 = nextTextRectAngle;
                r2.X += nextXPnt;
                r2.Y += nextYPnt;
                // The walk goes backward from the label just before the maximum one and removes
                // each earlier label that overlaps r2. It stops at the first one that does not
                // overlap.
                for (int i = labelInfoList.Count - 2; 0 <= i; --i)
                {
                    RectangleRD r1 = labelInfoList[i].m_bounds;
                    if (!r2.RectangleIntersects(r1))
                        break;
                    // At index 0 the entry after it is removed instead, so the first entry stays.
                    // With only a start label and the maximum label, an overlap therefore removes
                    // the maximum label.
                    if (i == 0)
                    {
                        labelInfoList.RemoveAt(i + 1);
                        labelList.RemoveAt(i + 1);
                    }
                    else
                    {
                        labelInfoList.RemoveAt(i);
                        labelList.RemoveAt(i);
                    }
                }
            }

            // The border stroke is centred half a border width outside the slices. Its right side
            // uses the actual end of the drawn slices (iStartX + xx), and the clip region uses the
            // full scale size plus the border.
            float pm1 = xxx - borderSize / 2;
            float pm2 = yyy - borderSize / 2;
            float n1 = iStartX + xx + borderSize / 2;
            float n2 = yyy + sizeDim2 + borderSize / 2;
            // The clip rectangle covers the scale plus one border width on every side, so the
            // whole stroke can be drawn. The border is drawn only when EnforceRegionInsideCanvas
            // returns true.
            region = new RectangleRD(xxx - borderSize, yyy - borderSize, sizeDim1 + borderSize * 2, sizeDim2 + borderSize * 2);
            if (EnforceRegionInsideCanvas(legend, ref region, false))
            {                
                if (bHorizontal)
                {
                    RectangleRD clipが = m_rd.mttdu();

                    // The top and bottom edges run half a border width past the left and right
                    // sides, so the flat line ends cover the corners of the border.
                    List<PointFloat> polygon1 = new List<PointFloat> {
                        new PointFloat(pm1 - borderSize / 2,pm2),
                        new PointFloat(n1 + borderSize / 2,pm2),
                        new PointFloat(n1,pm2),
                        new PointFloat(n1,n2),
                        new PointFloat(pm1 - borderSize / 2,n2),
                        new PointFloat(n1 + borderSize / 2,n2),
                        new PointFloat(pm1,n2),
                        new PointFloat(pm1,pm2)
                    };
                    m_rd.mttdv(region);
                    // The path is built with the border width and scale border colour, drawn under
                    // the temporary clip, and then passed to StrokePath.mtsbk.
                    var path1 = m_rd.mudwd(polygon1.ToArray(), true, borderSize, LineStyleType.Solid, 1,
                    LineEndStyle.Flat, legendInt.m_scaleBorderColor.ToColorRD(), LineCap.Round, true, false, true);

                    m_rd.mttde(path1);
                    Drawing.StrokePath.mtsbk(path1);
                    m_rd.mttdv(clipが);
                }
                else
                {
                    RectangleRD oldClip = mtuzw.mttdu();

                    List<PointFloat> polygon = new List<PointFloat>
                    {
                        new PointFloat(pm1 - borderSize / 2,pm2),
                        new PointFloat(n1 + borderSize / 2,pm2),
                        new PointFloat(n1,pm2),
                        new PointFloat(n1,n2),
                        new PointFloat(pm1 - borderSize / 2,n2),
                        new PointFloat(n1 + borderSize / 2,n2),
                        new PointFloat(pm1,n2),
                        new PointFloat(pm1,pm2)
                    };
                    var path = mtuzw.mttdo(polygon.ToArray(), true, borderSize, LineStyleType.Solid, 1,
                        LineEndStyle.Flat, legendInt.m_scaleBorderColor.ToColorRD(), LineCap.Round, true, false);
                    mtuzw.mttdv(region);
                    mtuzw.mttde(path, true);
                    Drawing.StrokePath.mtsbk(path);
                    mtuzw.mttdv(oldClip);
                }
            }

            // Disposes the fill left from the last step, or from step 0 when the palette has a
            // single step.
            if (region1Fill != null)
                region1Fill.Dispose();
        }

        /// <summary>
        /// Picks the wireframe settings of the first matching series type and builds stroke paths
        /// for one step's slice. Nothing is drawn when the type's wireframe is None or the series
        /// is not one of the four types. The gradient flag is true only for gradient palettes, and
        /// intensity wireframe types are first mapped to the 3D wireframe enum.
        /// </summary>
        private void DrawSeriesPaletteWireframe(object series, float paletteXIn, float paletteYIn, float paletteWidth, float paletteHeight, float stepWidth, float stepHeight, List<PaletteStep> csteps, int stepIndex)
        {
            List<Drawing.StrokePath> strokePathList = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D gridSeries = series as SurfaceGridSeries3D;
                if (gridSeries.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    // The slice's position and size and the full palette size are passed through,
                    // along with the step index used to choose colours.
                    strokePathList = GetPaletteStrokePath(paletteXIn, paletteYIn, stepWidth, stepHeight, paletteWidth, paletteHeight, gridSeries.m_lineStyleWireframe,
                        gridSeries.m_wireframeType, csteps, stepIndex, gridSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D meshSeries = series as SurfaceMeshSeries3D;
                if (meshSeries.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    strokePathList = GetPaletteStrokePath(paletteXIn, paletteYIn, stepWidth, stepHeight, paletteWidth, paletteHeight, meshSeries.m_lineStyleWireframe,
                        meshSeries.m_wireframeType, csteps, stepIndex, meshSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
                if (waterfallSeries.m_wireframeStyle != SurfaceWireframeType3D.None)
                {
                    strokePathList = GetPaletteStrokePath(paletteXIn, paletteYIn, stepWidth, stepHeight, paletteWidth, paletteHeight, waterfallSeries.m_lineStyleWireframe,
                        waterfallSeries.m_wireframeStyle, csteps, stepIndex, waterfallSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase heatmapSeries = series as IntensitySeriesBase;
                if (heatmapSeries.m_wireframeType != IntensityWireframeType.None)
                {
                    strokePathList = GetPaletteStrokePath(paletteXIn, paletteYIn, stepWidth, stepHeight, paletteWidth, paletteHeight, heatmapSeries.m_lineStyleWireframe,
                        GetWireframeTypeFromHeatmapWireframeType(heatmapSeries.m_wireframeType), csteps, stepIndex, heatmapSeries.m_palette.m_type == PaletteType.Gradient);
                }
            }
            // All paths for the slice are merged by mtqhv into one path, which is drawn and then
            // passed to StrokePath.mtsbk.
            if (strokePathList != null)
            {
                Drawing.StrokePath gsd = m_rd.mtqhv(strokePathList, false, true);
                m_rd.mttde(gsd);
                Drawing.StrokePath.mtsbk(gsd);
            }
        }

        /// <summary>
        /// Returns true on the first listed label whose bounds intersect newRect, checking in list
        /// order. An empty list gives false.
        /// </summary>
        private bool IsIntersecting(List<LegendLabelRD> companyList, RectangleRD newRect)
        {
            foreach (LegendLabelRD companyObject in companyList)
            {
                if (companyObject.m_bounds.RectangleIntersects(newRect))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Vertical counterpart of DrawSeriesPaletteWireframe with the same type dispatch. It
        /// builds paths with GetPaletteStrokePathVertical and passes bIsOffline through.
        /// </summary>
        private void DrawSeriesPaletteWireframeVertical(object series, float paletteXIn, float paletteYIn, float paletteWidth, float paletteHeight, float stepWidth, float stepHeight, List<PaletteStep> csteps, int stepIndex, bool bIsOffline)
        {
            List<Drawing.StrokePath> strokePathList = null;
            if (series is SurfaceGridSeries3D)
            {
                SurfaceGridSeries3D gridSeries = series as SurfaceGridSeries3D;
                if (gridSeries.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    strokePathList = GetPaletteStrokePathVertical(paletteXIn, paletteYIn, stepWidth, stepHeight, gridSeries.m_lineStyleWireframe,
                        gridSeries.m_wireframeType, csteps, stepIndex, paletteWidth, paletteHeight, gridSeries.m_palette.m_type == PaletteType.Gradient, bIsOffline);
                }
            }
            else if (series is SurfaceMeshSeries3D)
            {
                SurfaceMeshSeries3D meshSeries = series as SurfaceMeshSeries3D;
                if (meshSeries.m_wireframeType != SurfaceWireframeType3D.None)
                {
                    strokePathList = GetPaletteStrokePathVertical(paletteXIn, paletteYIn, stepWidth, stepHeight, meshSeries.m_lineStyleWireframe,
                        meshSeries.m_wireframeType, csteps, stepIndex, paletteWidth, paletteHeight, meshSeries.m_palette.m_type == PaletteType.Gradient, bIsOffline);
                }
            }
            else if (series is WaterfallSeries3D)
            {
                WaterfallSeries3D waterfallSeries = series as WaterfallSeries3D;
                if (waterfallSeries.m_wireframeStyle != SurfaceWireframeType3D.None)
                {
                    strokePathList = GetPaletteStrokePathVertical(paletteXIn, paletteYIn, stepWidth, stepHeight, waterfallSeries.m_lineStyleWireframe,
                        waterfallSeries.m_wireframeStyle, csteps, stepIndex, paletteWidth, paletteHeight, waterfallSeries.m_palette.m_type == PaletteType.Gradient, bIsOffline);
                }
            }
            else if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase heatmapSeries = series as IntensitySeriesBase;
                if (heatmapSeries.m_wireframeType != IntensityWireframeType.None)
                {
                    strokePathList = GetPaletteStrokePathVertical(paletteXIn, paletteYIn, stepWidth, stepHeight, heatmapSeries.m_lineStyleWireframe,
                        GetWireframeTypeFromHeatmapWireframeType(heatmapSeries.m_wireframeType), csteps, stepIndex, paletteWidth, paletteHeight, heatmapSeries.m_palette.m_type == PaletteType.Gradient, bIsOffline);
                }
            }
            if (strokePathList != null)
            {
                Drawing.StrokePath gsd = m_rd.mtqhv(strokePathList, false, true);
                m_rd.mttde(gsd);
                Drawing.StrokePath.mtsbk(gsd);
            }
        }

        /// <summary>
        /// Draws a legend entry's checkbox only when the legend shows checkboxes. Visible
        /// checkboxes have their rectangle, cut to whole pixels, stored in the series' legend item
        /// state, and hidden ones have that rectangle reset to Empty. The tick follows m_bVisible
        /// for 3D, XY and round items.
        /// </summary>
        private void DrawLegendCheckBox(object series, int iX, int iY, int iRowHeight, LegendBoxBase legend)
        {
            if (legend.m_bShowCheckboxes)
            {
                bool bChecked = false;
                int x = iX;
                int y = iY;
                // The checkbox is a square whose side is m_iCheckBoxSize, with its corner at (iX,
                // iY). iRowHeight is not used here.
                RectangleRD checkBoxRect = new RectangleRD((float)x, (float)y, (float)legend.m_iCheckBoxSize, (float)legend.m_iCheckBoxSize);
                if (EnforceRegionInsideCanvas(legend, ref checkBoxRect, false))
                {
                    // The stored rectangle is the one after EnforceRegionInsideCanvas, truncated
                    // to integers. Drawing still uses the unadjusted x, y and size, clipped to the
                    // adjusted rectangle.
                    if (series is SeriesBase3D)
                    {
                        bChecked = (series as SeriesBase3D).m_bVisible;
                        (series as SeriesBase3D).m_legendItemState.m_checkBoxRect = new RectangleRD((float)(int)checkBoxRect.X, (float)(int)checkBoxRect.Y, (float)(int)checkBoxRect.Width, (float)(int)checkBoxRect.Height);
                    }
                    else if (series is SeriesBaseXY)
                    {
                        bChecked = (series as SeriesBaseXY).m_bVisible;
                        (series as SeriesBaseXY).m_legendItemState.m_checkBoxRect = new RectangleRD((float)(int)checkBoxRect.X, (float)(int)checkBoxRect.Y, (float)(int)checkBoxRect.Width, (float)(int)checkBoxRect.Height);
                    }
                    else if (series is RoundItemBase)
                    {
                        RoundItemBase roundItem = series as RoundItemBase;
                        bChecked = roundItem.m_bVisible;
                        roundItem.m_legendItemState.m_checkBoxRect = new RectangleRD((float)(int)checkBoxRect.X, (float)(int)checkBoxRect.Y, (float)(int)checkBoxRect.Width, (float)(int)checkBoxRect.Height);
                    }
                    else if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        // Intensity layers are always drawn checked, and no rectangle is stored
                        // for them. Any other type is drawn unchecked.
                        bChecked = true;
                    }
                    // The checkbox is drawn under a clip set to its own adjusted rectangle, and
                    // the earlier clip is restored before returning.
                    RectangleRD prevClip = m_rd.mttdu();
                    m_rd.mttdv(checkBoxRect);
                    m_rd.mttec(x, y, legend.m_iCheckBoxSize, legend.m_checkBoxBorderColor, bChecked, legend.m_checkBoxColor, legend.m_checkMarkColor, legend.m_checkMarkStyle);
                    m_rd.mttdv(prevClip);
                    return;
                }
                // The checkbox lies outside the drawable area, so the stored rectangle is cleared.
                if (series is SeriesBase3D)
                {
                    (series as SeriesBase3D).m_legendItemState.m_checkBoxRect = RectangleRD.Empty;
                    return;
                }
                if (series is SeriesBaseXY)
                {
                    (series as SeriesBaseXY).m_legendItemState.m_checkBoxRect = RectangleRD.Empty;
                    return;
                }
                if (series is RoundItemBase)
                {
                    (series as RoundItemBase).m_legendItemState.m_checkBoxRect = RectangleRD.Empty;
                    return;
                }
            }
        }

        /// <summary>
        /// Places the label at labelList[index] in a column-and-row grid and adds its draw info to
        /// labelInfoList. It adds nothing for null or empty text or when the label lies outside the
        /// drawable area, and bTruncated is set to false.
        /// </summary>
        private void DrawLegendLabel(LegendBoxBase legend, int iStartX, int iStartY, int iColumn, int iRow, int iColumnWidth, int iRowHeight, int iOffsetX, int iOffsetY, int iMargin, FontLogRD font, ColorRD color, List<LegendLabelRD> labelList, int index, out bool bTruncated, List<LegendLabelInfoRD> labelInfoList)
        {
            bTruncated = false;
            // Both null and empty text end here. The ?? fallback only matters if m_text changes
            // between the two reads.
            if (labelList[index].m_text == null)
                return;
            string text = labelList[index].m_text ?? "";
            if (string.IsNullOrEmpty(text))
                return;
            // Example: start 10, margin 4, column 2, width 80 and offset 0 give x = 10 + 4 + 160 =
            // 174. Rows use the same pattern with iRowHeight.
            int x = iStartX + iMargin + iColumn * iColumnWidth - iOffsetX;
            int y = iStartY + iMargin + iRow * iRowHeight - iOffsetY;
            RectangleRD textRect = mtuvd.Invoke(text, font);
            RectangleRD region = new RectangleRD((float)x, (float)y, textRect.Width, textRect.Height);
            if (EnforceRegionInsideCanvas(legend, ref region, false))
            {
                // Only when the drawable area cut the region narrower than the measured text is
                // the text shortened to fit the region.
                if (region.Width < textRect.Width)
                    TruncateTextToWidth(ref text, font, mtuvd, ref region, x);
                // The draw info takes the possibly shortened text and the unadjusted grid
                // position, with a reference to the label's bounds.
                labelInfoList.Add(new LegendLabelInfoRD(legend, null, text, new PointFloat(x, y), font, color, LogScale.Empty, LogScale.Empty, 0, ref labelList[index].m_bounds));
            }
        }

        /// <summary>
        /// Builds the wireframe paths for one vertical palette step from a copy of lineStyle with a
        /// round line cap. It returns null for None and for types without a case.
        /// </summary>
        private List<Drawing.StrokePath> GetPaletteStrokePathVertical(float paletteX, float paletteY, float stepWidth, float stepHeight, LineStyle lineStyle, SurfaceWireframeType3D wireframeType, List<PaletteStep> csteps, int stepIndex, float paletteWidth, float paletteHeight, bool bGradient, bool bIsOffline)
        {
            LineStyle style = new LineStyle((IChartNode)null);
            style.m_colorRD = lineStyle.m_colorRD;
            style.m_enumPattern = lineStyle.m_enumPattern;
            style.m_lineCap = LineCap.Round;
            style.m_dWidth = lineStyle.m_dWidth;
            // WireframePalettedByY recolours the copied style with the colour of this step, when
            // the index exists in csteps.
            if (wireframeType == SurfaceWireframeType3D.WireframePalettedByY && stepIndex < csteps.Count)
                style.m_colorRD = csteps[stepIndex].m_colorRD;

            List<Drawing.StrokePath> pathList = null;
            switch (wireframeType)
            {
                case SurfaceWireframeType3D.Dots:
                    // The dot helpers get a start moved up by stepHeight and a width of stepWidth
                    // minus half the palette width. Plain dots always pass false for the gradient
                    // flag.
                    pathList = GetPaletteDotsStrokePath(false, paletteX, paletteY - stepHeight, paletteWidth, paletteHeight, stepWidth - paletteWidth / 2, stepHeight, wireframeType, style.m_colorRD, csteps, stepIndex, false, bIsOffline);
                    break;
                case SurfaceWireframeType3D.DotsPalettedByY:
                case SurfaceWireframeType3D.DotsPalettedByValue:
                    pathList = GetPaletteDotsStrokePath(false, paletteX, paletteY - stepHeight, paletteWidth, paletteHeight, stepWidth - paletteWidth / 2, stepHeight, wireframeType, style.m_colorRD, csteps, stepIndex, bGradient, bIsOffline);
                    break;
                case SurfaceWireframeType3D.DotsSourcePointColored:
                    pathList = GetPaletteSourceColoredDotsStrokePath(false, paletteX, paletteY - stepHeight, stepWidth - paletteWidth / 2, stepHeight, paletteWidth, paletteHeight);
                    break;
                case SurfaceWireframeType3D.Wireframe:
                case SurfaceWireframeType3D.WireframePalettedByY:
                case SurfaceWireframeType3D.WireframePalettedByValue:
                    pathList = GetPaletteWireframeStrokePathVertical(paletteX, paletteY, stepWidth, stepHeight, paletteWidth, paletteHeight, wireframeType, csteps, stepIndex, style, bGradient, bIsOffline);
                    break;
                case SurfaceWireframeType3D.WireframeSourcePointColored:
                    pathList = GetPaletteSourceColoredWireframeStrokePathVertical(paletteX, paletteY, stepWidth, stepHeight, paletteWidth, paletteHeight, wireframeType, style);
                    break;
                case SurfaceWireframeType3D.None:
                    break;
            }
            // The copied style is disposed once the helpers have returned their paths.
            style.Dispose();
            return pathList;
        }
    }
}
