// Out of the build: the first-commit body of SeriesBasePolar.OnRangeChanged, replaced by 016's (method-level join), kept verbatim.
// It is a rewrite on members declared nowhere (SeriesGraphics, MakeSeriesSurface, GenerateIntensityLines, m_aLineSurfaceGraphicsTransposed, ...);
// the built method of the same name takes 016's body. Kept out of the build; the README lists this file.
// SeriesBasePolar: joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesPolar/SeriesBasePolar.cs (the 017_ElvaRo flavour's copy); 008 and 011 hold none.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting.SeriesPolar
{
    public abstract partial class SeriesBasePolar
    {
        /// <summary>
        /// Converts the points to screen coordinates and rebuilds the area, line and point
        /// graphics. It also fills m_PreCalculatedPF, which the data cursor reads.
        /// </summary>
        internal override void OnRangeChanged(double zoomLevel)
        {
            // Without an axis or styles nothing can be drawn. In that case the previous graphics
            // and m_PreCalculatedPF are left untouched.
            if(m_axisPolar == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
            {
                return;
            }

            if(m_iPointCount < 1)
            {
                return;
            }


            // Release previously generated graphics
            SeriesGraphics.CleanUpSeriesPointGraphics(ref m_aSeriesSurfaceGraphics);
            // Old native graphics are released before new ones are generated, so repeated redraws
            // do not accumulate them.
            SeriesGraphics.CleanUpSeriesPointGraphics(ref m_aLineSurfaceGraphicsTransposed);
            SeriesGraphics.CleanUpSeriesPointGraphics(ref m_aPointGraphicsTransposed);


            // A closed line gets one extra slot that repeats the first point. For example, 4
            // points become 5 vertices, with vertex 4 equal to vertex 0.
            int iPointCountLocal = m_iPointCount;


            RenderingDefinitions.PointFloat[] tempPolarPointsF = null;


            m_axisPolar.GetChartCalculationInfo(out double dXScreenCalcMult, out double dYScreenCalcMult);


            // Check if the line is closed or the series is an area
            bool isClosedLine = false;
            bool isArea = false;

            // An area series is always treated as closed, so its surface polygon returns to the
            // start.
            if(this is PointLineSeriesPolar) isClosedLine = (this as PointLineSeriesPolar).m_bClosedLine;
            else if(this is AreaSeriesPolar)
            {
                isArea = true;
                isClosedLine = true;
            }


            if(isClosedLine)
            {
                iPointCountLocal++;
            }


            PolarColorStyle colorStyle = this.ColorStyle;
            // Paletted colouring needs at least one palette step. With none, drawing falls back to
            // the plain line style.
            if(m_palette == null || m_palette.Steps.Count == 0)
            {
                colorStyle = PolarColorStyle.LineStyle;
            }


            // Allocate memory according to the amount of points
            tempPolarPointsF = new RenderingDefinitions.PointFloat[iPointCountLocal];
            float[] colorMappingInfo = null;
            if(colorStyle != PolarColorStyle.LineStyle)
            {
                colorMappingInfo = new float[iPointCountLocal];
            }


            // Convert polar coordinates to screen coordinates
            int i = 0;
            float fSumX = 0;
            float fSumY = 0;

            // This array is reallocated only when the point count changes. It holds m_iPointCount
            // entries, without the closing duplicate.
            if(m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
            {
                m_PreCalculatedPF = new RenderingDefinitions.PointFloat[m_iPointCount];
            }

            while(i < m_iPointCount)
            {
                PolarSeriesPoint currentPoint = m_aPoints[i];
                float x, y;

                // Center clipping when amplitude is not reversed. Amplitudes below the max
                // amplitude offset by half the plot margin (converted to data units through the
                // screen multiplier) are drawn at that boundary amplitude instead.
                if(m_centerClipping != ElvaRo.WinForms.Charting.CenterClipping.Off && !m_axisPolar.AmplitudeReversed && (currentPoint.Amplitude < (m_axisPolar.m_dGridDiameterMax / 2.0 / -dYScreenCalcMult + m_axisPolar.m_dMaxAmplitude)))
                {
                    // The clipped position goes only into the drawing buffer. m_PreCalculatedPF[i]
                    // keeps its earlier value for clipped points, so the cursor does not track
                    // them at the clipped spot.
                    m_axisPolar.GetAngleAmplitudeInScreenCoordinates(currentPoint.Angle, m_axisPolar.m_dGridDiameterMax / 2.0 / -dYScreenCalcMult + m_axisPolar.m_dMaxAmplitude, dXScreenCalcMult, dYScreenCalcMult, out x, out y, false);
                }
                else if(m_centerClipping != ElvaRo.WinForms.Charting.CenterClipping.Off && m_axisPolar.AmplitudeReversed && currentPoint.Amplitude > (m_axisPolar.m_dGridDiameterMax / 2.0 / dYScreenCalcMult + m_axisPolar.m_dMinAmplitude))
                {
                    m_axisPolar.GetAngleAmplitudeInScreenCoordinates(currentPoint.Angle, m_axisPolar.m_dGridDiameterMax / 2.0 / dYScreenCalcMult + m_axisPolar.m_dMinAmplitude, dXScreenCalcMult, dYScreenCalcMult, out x, out y, false);
                }
                else
                {
                    m_axisPolar.GetAngleAmplitudeInScreenCoordinates(currentPoint.Angle, currentPoint.Amplitude, dXScreenCalcMult, dYScreenCalcMult, out x, out y, false);
                    m_PreCalculatedPF[i].X = x;
                    m_PreCalculatedPF[i].Y = y;
                }
                // The sum uses the drawn (possibly clipped) positions and feeds the title's centre
                // of gravity.
                fSumX = fSumX + x;
                fSumY = fSumY + y;
                tempPolarPointsF[i].X = x;
                tempPolarPointsF[i].Y = y;

                // colorMappingInfo is non-null only in the paletted styles, which matches the
                // allocation above.
                if(colorStyle == ElvaRo.WinForms.Charting.PolarColorStyle.PalettedByAmplitude)
                    colorMappingInfo[i] = (float)currentPoint.Amplitude;
                else if(colorStyle == ElvaRo.WinForms.Charting.PolarColorStyle.PalettedByAngle)
                    colorMappingInfo[i] = (float)currentPoint.Angle;
                else if(colorStyle == ElvaRo.WinForms.Charting.PolarColorStyle.PalettedByValue)
                    colorMappingInfo[i] = (float)currentPoint.Value;

                i++;
            }


            m_bPreCalculatedPF = true;


            // Store the "center of gravity": needed by title position
            if(m_title.m_bVisible)
            {
                // The divisor is m_iPointCount, not iPointCountLocal, so the closing duplicate
                // does not skew the centre. The early return guarantees the count is at least 1.
                m_tfScreenCenter = new PointFloat(fSumX / m_iPointCount, fSumY / m_iPointCount);
            }


            if(isClosedLine)
            {
                // After the loop, i equals m_iPointCount, which is exactly the extra slot reserved
                // for closed lines.
                tempPolarPointsF[i] = tempPolarPointsF[0];
            }


            if(isArea)
            {
                m_aSeriesSurfaceGraphics = m_Chart.m_rd.MakeSeriesSurface(m_axisPolar.m_fZLineCoord, tempPolarPointsF, (this as AreaSeriesPolar).m_bGround, m_axisPolar.m_bReversed);
            }



            // When the series is highlighted, the line is drawn 2 pixels wider. For example, a
            // width of 1.5 becomes 3.5.
            float fSelectionWidthProportion = 0.0f;

            if(IsHighlighted())
            {
                fSelectionWidthProportion = 2.0f;
            }


            if(colorStyle == ElvaRo.WinForms.Charting.PolarColorStyle.LineStyle)
            {
                bool overridePointColorFromTheLinePointsColors = true;
                bool overridePointShapeFromTheLinePointsShapes = true;

                int[] LinePointCustomStyleShape = null;

                if(IsCustomLinePointColorsAndShapingSubscribedTo())
                {
                    // The identity mapping, where entry k is k, lets the hook report which
                    // original vertex each output vertex came from if it inserts or reorders
                    // points.
                    LinePointCustomStyleShape = new int[tempPolarPointsF.Length];
                    for(int linePointIndex = 0; linePointIndex < LinePointCustomStyleShape.Length; linePointIndex++)
                    {
                        LinePointCustomStyleShape[linePointIndex] = linePointIndex;
                    }
                }

                int[] customStyleInfoIndexes = null;

                // The hook may replace tempPolarPointsF, so everything below uses the array as
                // returned.
                customStyleInfoIndexes = MakeCustomLinePointColorAndShaping(ref tempPolarPointsF, overridePointColorFromTheLinePointsColors, overridePointShapeFromTheLinePointsShapes, ref LinePointCustomStyleShape);

                bool unexitigentLine = true;
                // The per-vertex styled path is used only when custom style indexes exist and the
                // line width exceeds 1. Otherwise the simpler intensity-line call is used.
                if(customStyleInfoIndexes != null && m_lineStyle.m_dWidth > 1.0)
                    unexitigentLine = false;

                // Draw line
                if(m_bLineVisible)
                {
                    SeriesGraphics lineGraphics = null;

                    if(unexitigentLine)
                        m_Chart.m_rd.GenerateIntensityLines(RenderingPlace.mainRenderTarget, ref lineGraphics, tempPolarPointsF, false, (float)m_lineStyle.m_dWidth + fSelectionWidthProportion, m_lineStyle.m_enumPattern.ToLocal(), m_lineStyle.m_iPatternScale, (PrimitiveAntialiasing)m_lineStyle.m_enumAntiAliasing, m_lineStyle.Palette.ToLocal(), m_lineStyle.ColorBoost, false, false, customStyleInfoIndexes, false);
                    else
                    {
                        // Both arrays are converted to the renderer's cached format before this
                        // overload is called with per-vertex styling enabled.
                        RenderingDefinitions.PointFloat[] temTress = tempPolarPointsF.ToCachedNetFriendly();
                        int[] netFriendlyIndexes = customStyleInfoIndexes.ToCachedNetFriendly();
                        m_Chart.m_rd.GenerateIntensityLines(RenderingPlace.mainRenderTarget, ref lineGraphics, temTress, false, (float)m_lineStyle.m_dWidth + fSelectionWidthProportion, m_lineStyle.m_enumPattern.ToLocal(), m_lineStyle.m_iPatternScale, (PrimitiveAntialiasing)m_lineStyle.m_enumAntiAliasing, m_lineStyle.Palette.ToLocal(), m_lineStyle.ColorBoost, true, false, netFriendlyIndexes, false);
                    }

                    m_aLineSurfaceGraphicsTransposed = lineGraphics;
                }
            }
            else
            {
                // Draw line:
                if(m_bLineVisible)
                {
                    // In paletted mode, colorMappingInfo holds one amplitude, angle or value per
                    // vertex, and the renderer maps it through the line palette.
                    m_Chart.m_rd.GenerateIntensityLines(ref m_aLineSurfaceGraphicsTransposed, tempPolarPointsF, false, (float)m_lineStyle.m_dWidth + fSelectionWidthProportion, m_lineStyle.m_enumPattern.ToLocal(), m_lineStyle.m_iPatternScale, (PrimitiveAntialiasing)m_lineStyle.m_enumAntiAliasing, m_lineStyle.Palette.ToLocal(), m_lineStyle.ColorBoost, true, false, colorMappingInfo);
                }
            }


            // Draw points:
            if(m_bPointsVisible)
            {

                if(m_pointStyle.Shape == Shape.Bitmap)
                {
                    // If the bitmap handle is missing or was disposed by the renderer, it is
                    // reloaded before the point definition is built.
                    if(m_pointStyle.m_iBitmapImageIndex < 0 || true == m_Chart.m_rd.IsD2DBitmapDisposed(m_pointStyle.m_iBitmapImageIndex))
                    {
                        m_pointStyle.m_iBitmapImageIndex = m_Chart.m_rd.LoadImageBitmap(m_pointStyle.m_bmpImage, m_pointStyle.m_iBitmapAlphaLevel);
                    }
                }


                var info = m_pointStyle.ToLocalPointDefInfo();


                // This is a second chance when the converted info still lacks an image index. It
                // can also apply the image's own size.
                if(m_pointStyle.Shape == Shape.Bitmap && info.imageIndex < 0 && m_pointStyle.m_bmpImage != null)
                {
                    info.imageIndex = m_Chart.m_rd.LoadImageBitmap(m_pointStyle.m_bmpImage, m_pointStyle.m_iBitmapAlphaLevel);

                    if(m_pointStyle.m_bUseImageSize)
                    {
                        info.width = m_pointStyle.m_iImageWidth;
                        info.height = m_pointStyle.m_iImageHeight;
                    }
                }


                if(IsHighlighted())
                {
                    ColorRD hColor;
                    if(m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Blink)
                    {
                        // In blink mode, the shared chart counter advances and the shadow colour
                        // changes on every redraw.
                        m_Chart.m_shadowCounter++;
                        hColor = m_Chart.m_shadow;
                    }
                    else
                    {
                        hColor = RenderingDefinitionConverter.ToRDColorFrom24BitColor(DefaultColors.Orange);
                    }

                    // All three gradient stops get the same boosted highlight colour, so a
                    // highlighted marker is drawn with a single colour.
                    info.colorGradient1 = m_pointStyle.m_fillColor.ToColorGradientWithBoost(hColor, 50.0).Color;
                    info.colorGradient2 = m_pointStyle.m_fillColor.ToColorGradientWithBoost(hColor, 50.0).Color;
                    info.colorGradient3 = m_pointStyle.m_fillColor.ToColorGradientWithBoost(hColor, 50.0).Color;
                    info.borderColorGradient = m_pointStyle.m_borderColor.ToColorGradientWithBoost(hColor, 50.0).Color;

                    // Highlighted markers grow by 2 pixels in each direction.
                    info.width += 2;
                    info.height += 2;
                }

                m_Chart.m_rd.GeneratePoints(ref m_aPointGraphicsTransposed, tempPolarPointsF, info, !m_bUserInteraction, false, null, PointColoringTarget.Off);
            }

            // This is reached only after a full rebuild. Early returns above leave the redraw flag
            // set.
            m_bChartNeedsRedraw = false;
        }
    }
}
