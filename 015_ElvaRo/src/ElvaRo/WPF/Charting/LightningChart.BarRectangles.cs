/*
 * Turns bar-series values into drawing rectangles and holds two helpers: one sets the material and
 * grid colours of the six walls of a 3D view, the other places a text label by its alignment and
 * rotation. CalculateBarPositions gives each BarGroup a CenterCoord according to the grouping mode
 * in m_viewXY.m_barViewOptions and returns the slot width. CalculateBarRectangles then reads those
 * centres and passes each group to the grouped, stacked or stretched calculation. Each of these
 * appends a rectangle, a value and a data index to the draw data of each series in the group.
 * Every vertical result is limited against 0 and rbixc, and the horizontal helper works against
 * rbixd and rbixc.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Gives all six walls of the view the same ambient, diffuse, emissive and specular colours
        /// and the same specular power, and sets their two grid colours. Back and front put
        /// gridColorA in Dim2 and gridColorB in Dim1. Left, right, top and bottom swap the two
        /// colours.
        /// </summary>
        internal void SetWallColors(ElvaRo.WPF.Charting.Views.View3D.View3D view, System.Windows.Media.Color ambientColor, System.Windows.Media.Color diffuseColor, System.Windows.Media.Color emissiveColor, System.Windows.Media.Color specularColor, float specularPower, System.Windows.Media.Color gridColorA, System.Windows.Media.Color gridColorB)
        {
            // Each call passes both the UI-side field and the matching rendering-side field by
            // reference, so the helper can update the pair together from a single input colour.
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBack.m_material.m_ambientColorUI, ambientColor, ref view.m_wallBack.m_material.m_material.m_ambientColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBack.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallBack.m_material.m_material.m_diffuseColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBack.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallBack.m_material.m_material.m_emissiveColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBack.m_material.m_specularColorUI, specularColor, ref view.m_wallBack.m_material.m_material.m_specularColor);
            // A chained assignment: the rendering material's specular power is assigned first, and
            // that assigned value is then copied into the UI field.
            view.m_wallBack.m_material.m_dSpecularPowerUI = view.m_wallBack.m_material.m_material.m_fSpecularPower = specularPower;
            // For the back wall (and the front wall below), Dim2 gets gridColorA and Dim1 gets
            // gridColorB.
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBack.m_colorWallGridDim2UI, gridColorA, ref view.m_wallBack.m_colorWallGridDim2);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBack.m_colorWallGridDim1UI, gridColorB, ref view.m_wallBack.m_colorWallGridDim1);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallFront.m_material.m_ambientColorUI, ambientColor, ref view.m_wallFront.m_material.m_material.m_ambientColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallFront.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallFront.m_material.m_material.m_diffuseColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallFront.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallFront.m_material.m_material.m_emissiveColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallFront.m_material.m_specularColorUI, specularColor, ref view.m_wallFront.m_material.m_material.m_specularColor);
            view.m_wallFront.m_material.m_dSpecularPowerUI = view.m_wallFront.m_material.m_material.m_fSpecularPower = specularPower;
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallFront.m_colorWallGridDim2UI, gridColorA, ref view.m_wallFront.m_colorWallGridDim2);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallFront.m_colorWallGridDim1UI, gridColorB, ref view.m_wallFront.m_colorWallGridDim1);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallLeft.m_material.m_ambientColorUI, ambientColor, ref view.m_wallLeft.m_material.m_material.m_ambientColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallLeft.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallLeft.m_material.m_material.m_diffuseColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallLeft.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallLeft.m_material.m_material.m_emissiveColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallLeft.m_material.m_specularColorUI, specularColor, ref view.m_wallLeft.m_material.m_material.m_specularColor);
            view.m_wallLeft.m_material.m_dSpecularPowerUI = view.m_wallLeft.m_material.m_material.m_fSpecularPower = specularPower;
            // From here on (left, right, top, bottom) the grid colours are swapped: Dim2 gets
            // gridColorB and Dim1 gets gridColorA.
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallLeft.m_colorWallGridDim2UI, gridColorB, ref view.m_wallLeft.m_colorWallGridDim2);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallLeft.m_colorWallGridDim1UI, gridColorA, ref view.m_wallLeft.m_colorWallGridDim1);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallRight.m_material.m_ambientColorUI, ambientColor, ref view.m_wallRight.m_material.m_material.m_ambientColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallRight.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallRight.m_material.m_material.m_diffuseColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallRight.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallRight.m_material.m_material.m_emissiveColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallRight.m_material.m_specularColorUI, specularColor, ref view.m_wallRight.m_material.m_material.m_specularColor);
            view.m_wallRight.m_material.m_dSpecularPowerUI = view.m_wallRight.m_material.m_material.m_fSpecularPower = specularPower;
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallRight.m_colorWallGridDim2UI, gridColorB, ref view.m_wallRight.m_colorWallGridDim2);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallRight.m_colorWallGridDim1UI, gridColorA, ref view.m_wallRight.m_colorWallGridDim1);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallTop.m_material.m_ambientColorUI, ambientColor, ref view.m_wallTop.m_material.m_material.m_ambientColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallTop.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallTop.m_material.m_material.m_diffuseColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallTop.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallTop.m_material.m_material.m_emissiveColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallTop.m_material.m_specularColorUI, specularColor, ref view.m_wallTop.m_material.m_material.m_specularColor);
            view.m_wallTop.m_material.m_dSpecularPowerUI = view.m_wallTop.m_material.m_material.m_fSpecularPower = specularPower;
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallTop.m_colorWallGridDim2UI, gridColorB, ref view.m_wallTop.m_colorWallGridDim2);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallTop.m_colorWallGridDim1UI, gridColorA, ref view.m_wallTop.m_colorWallGridDim1);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBottom.m_material.m_ambientColorUI, ambientColor, ref view.m_wallBottom.m_material.m_material.m_ambientColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBottom.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallBottom.m_material.m_material.m_diffuseColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBottom.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallBottom.m_material.m_material.m_emissiveColor);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBottom.m_material.m_specularColorUI, specularColor, ref view.m_wallBottom.m_material.m_material.m_specularColor);
            view.m_wallBottom.m_material.m_dSpecularPowerUI = view.m_wallBottom.m_material.m_material.m_fSpecularPower = specularPower;
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBottom.m_colorWallGridDim2UI, gridColorB, ref view.m_wallBottom.m_colorWallGridDim2);
            ChartTools.SetColorAndUpdateColorRD(ref view.m_wallBottom.m_colorWallGridDim1UI, gridColorA, ref view.m_wallBottom.m_colorWallGridDim1);
        }
        /// <summary>
        /// Calculates the drawing location of a string, taking its alignment and rotation into account.
        /// </summary>
        /// <param name="circularString"></param>
        /// <param name="measureString"></param>
        /// <returns></returns>
        internal PointFloat
        GetStringLocation
        (
               global::ElvaRo.RenderingDefinitions.BatchTextDrawItem
            circularString,
               MeasureTextHandler
            measureString
        )
        {
            // Calls measureString only while m_rectFTextMeasured still equals RectangleRD.Empty,
            // and stores the result there. Both branches below need the text's width and height.
            if (circularString.m_rectFTextMeasured == RectangleRD.Empty)
            {
                circularString.m_rectFTextMeasured = measureString(circularString.m_strText, circularString.m_font);
            }
            // Without rotation, the measured box stays axis-aligned, so Near and Far alignment
            // simply shift the location by half the width or half the height. Center alignment
            // leaves the location unchanged.
            if (circularString.m_dAngle == 0)
            {
                PointFloat subtractlocationPF = new PointFloat(
                    circularString.m_pnLocation.X, circularString.m_pnLocation.Y
                );
                // Near moves the point left by half the width and Far moves it right. For example,
                // a 40-wide text at X 100 gives 80 for Near and 120 for Far.
                if (circularString.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    subtractlocationPF.X -= circularString.m_rectFTextMeasured.Width / 2;
                }
                else if (circularString.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    subtractlocationPF.X += circularString.m_rectFTextMeasured.Width / 2;
                }

                if (circularString.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    subtractlocationPF.Y -= circularString.m_rectFTextMeasured.Height / 2;
                }
                else if (circularString.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    subtractlocationPF.Y += circularString.m_rectFTextMeasured.Height / 2;
                }

                return subtractlocationPF;
            }
            else
            {
                // With rotation, the offset comes from the bounding box of the rotated text
                // rectangle instead of from the raw width and height.
                float width = circularString.m_rectFTextMeasured.Width;
                float height = circularString.m_rectFTextMeasured.Height;

                // Converts degrees to radians and negates the angle, so the rotation about Z runs
                // opposite to the sign of m_dAngle.
                Matrix transform = Matrix.RotationZ(-(float)(System.Math.PI / 180.0 * circularString.m_dAngle));

                // Upper left
                int len = 4;
                // The four corners are placed symmetrically around the origin, so the rotation
                // turns the rectangle about its own centre.
                var points = new SharpDX.Vector2[len];
                points[0].X = -width / 2;
                points[0].Y = -height / 2;

                // Upper right
                points[1].X = width / 2;
                points[1].Y = -height / 2;

                // Lower right
                points[2].X = width / 2;
                points[2].Y = height / 2;

                // Lower left
                points[3].X = -width / 2;
                points[3].Y = height / 2;

                // SharpDX transforms the array in place, because the source and the destination
                // are the same array.
                SharpDX.Vector2.TransformCoordinate(points, ref transform, points);

                // Starting values chosen so that the first corner always replaces them; after the
                // loop they hold the extents of the rotated box.
                float maxX = float.MinValue;
                float minX = float.MaxValue;
                float maxY = float.MinValue;
                float minY = float.MaxValue;
                for (int i = 0; i < len; i++)
                {
                    if (points[i].X > maxX)
                    {
                        maxX = points[i].X;
                    }
                    if (points[i].X < minX)
                    {
                        minX = points[i].X;
                    }
                    if (points[i].Y > maxY)
                    {
                        maxY = points[i].Y;
                    }
                    if (points[i].Y < minY)
                    {
                        minY = points[i].Y;
                    }
                }

                // Center alignment keeps a zero offset. Near shifts by minus the maximum and Far
                // by minus the minimum. Example: text 40 wide and 10 high at 90 degrees spans X ±5
                // and Y ±20, so Near/Near returns the location minus (5, 20). At 0 degrees this
                // matches the unrotated branch.
                float x = 0;
                float y = 0;
                if (circularString.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    x = -maxX;
                }
                else if (circularString.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    x = -minX;
                }

                if (circularString.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    y = -maxY;
                }
                else if (circularString.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    y = -minY;
                }

                return new PointFloat(circularString.m_pnLocation.X + x, circularString.m_pnLocation.Y + y);
            }
        }
        /// <summary>
        /// Limits a rectangle vertically to the range 0..rbixc. A rectangle that starts above 0 is
        /// moved to Y 0 and keeps only its part below 0. Then, if the bottom passes rbixc, the
        /// height is set to rbixc.
        /// </summary>
        void ClipRectangleVertically(ref RectangleRD insideRect)
        {
            if (insideRect.Top < 0)
            {
                // Example: Y -10, height 30 gives bottom 20. With rbixc 100 the result is Y 0 and
                // height 20.
                if (insideRect.Bottom < rbixc)
                {
                    insideRect.Height = insideRect.Bottom;
                    insideRect.Y = 0;
                }
                else
                {
                    // Height plus Top is the same as the old Bottom, so both branches keep the
                    // span from 0 down to the original bottom edge.
                    insideRect.Height = insideRect.Height + insideRect.Top;
                    insideRect.Y = 0;
                }
            }
            // The height becomes rbixc itself, not rbixc minus Y.
            if (rbixc < insideRect.Bottom)
            {
                insideRect.Height = rbixc;
            }
        }
        /// <summary>
        /// Handles seriesCount bar groups. Each group goes to one calculation chosen by the
        /// stacking mode. It needs CenterCoord already set on every group, which
        /// CalculateBarPositions does. Results are appended to each series' m_BarSeriesDrawData,
        /// not returned.
        /// </summary>
        void
        CalculateBarRectangles
        (
            Axes.AxisX
               xAxis,
            float
               areaLength,
            float
               startPos,
            Axes.AxisY
               yAxis,
            int
               barWidth,
            int
               seriesCount,
            float
               baseLevelPos,
            List<BarGroup>
               barGroups

        )
        {
            int thickness = 0;
            BarsGrouping groupMode = m_viewXY.m_barViewOptions.m_enumGrouping;
            BarsStacking stackMode = m_viewXY.m_barViewOptions.m_enumStacking;


            // In ByIndexFitWidth mode the slot width barWidth is shared by the series of the first
            // group, less the spacing between them. Example: barWidth 279, three series and
            // spacing 3 give (279 - 6) / 3 = 91, using integer division. This needs barGroups[0]
            // to exist and to hold at least one series.
            if (groupMode == BarsGrouping.ByIndexFitWidth)
            {
                var xy = barGroups[0];
                var groupCount = xy.SeriesList.Count;

                thickness = (barWidth - (groupCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / groupCount;

                // TotalThickness is written only on the first group, as thickness times count (273
                // in the example). In other grouping modes thickness stays 0, and
                // CalculateGroupedBars does not use it there.
                xy.TotalThickness = thickness * groupCount;
            }

            // Grouped bars receive the per-series thickness computed above, while both stacked
            // modes receive the whole barWidth.
            for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++)
            {
                var xy = barGroups[seriesIndex];

                switch (stackMode)
                {
                    case BarsStacking.None:
                        CalculateGroupedBars(xAxis, areaLength, startPos, yAxis, thickness, baseLevelPos, xy, groupMode);
                        break;
                    case BarsStacking.Stack:
                        CalculateStackedBars(xAxis, areaLength, startPos, yAxis, barWidth, baseLevelPos, xy);
                        break;
                    case BarsStacking.StackStretchToSum:
                        CalculateStackStretchedBars(xAxis, areaLength, startPos, yAxis, barWidth, baseLevelPos, xy);
                        break;
                    // Any other stacking value produces no rectangles for the group.
                    default:
                        break;
                }


            }
        }

        /// <summary>
        /// Stacks the absolute values of the series in a group and scales them so that the whole
        /// stack reaches m_dStackSum. Each segment starts where the previous one ended.
        /// </summary>
        void
        CalculateStackStretchedBars
        (
            Axes.AxisX
               xAxis,
            float
               areaLength,
            float
               startPos,
            Axes.AxisY
               yAxis,
            int
               barWidth,
            float
               baseLevelPos,
            BarGroup
               bars
        )
        {
            // The running edge starts one unit past baseLevelPos, passed through rblfn. A reversed
            // Y axis takes that unit back.
            float y = (float)MathRoutines.rblfn(baseLevelPos + 1);

            if (yAxis.m_bReversed)
            {
                y -= 1;
            }


            double prevValue = 0;
            double sum = 0;
            for (int i = 0; i < bars.SeriesList.Count; i++)
            {
                float x;
                float width;
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    // In fit-width mode every segment spans the full barWidth, centred with an
                    // integer half-width. A reversed X axis moves it one unit left.
                    x = bars.CenterCoord - (int)(barWidth / 2);
                    if (xAxis.m_bReversed)
                    {
                        x -= 1;
                    }
                    width = barWidth;
                }
                else
                {
                    // Otherwise each series uses its own thickness. The reversed case subtracts
                    // one before truncating. For thickness 9 the offset is 4 when not reversed and
                    // (int)3.5 = 3 when reversed, one unit to the right.
                    if (xAxis.m_bReversed)
                    {
                        x = bars.CenterCoord - (int)(bars.SeriesList[i].m_iBarThickness / 2f - 1);
                    }
                    else
                    {
                        x = bars.CenterCoord - (int)(bars.SeriesList[i].m_iBarThickness / 2f);
                    }
                    width = bars.SeriesList[i].m_iBarThickness;
                }

                // Only the distance from the series base level counts, so negative and positive
                // values both make the stack taller.
                double value = bars.Values[i].Value - bars.SeriesList[i].m_dBaseLevel;
                if (value < 0)
                {
                    value = -value;
                }

                sum += value;


                // prevValue is the scaled cumulative top of this segment. Example: values 2, 3 and
                // 5 give AbsSum 10; with m_dStackSum 100 the tops are 20, 50 and 100. When AbsSum
                // is not above double.Epsilon, every top stays at 0 and the division is avoided.
                if (bars.AbsSum <= double.Epsilon)
                {
                    prevValue = 0;
                }
                else
                {
                    prevValue = sum * m_viewXY.m_barViewOptions.m_dStackSum / bars.AbsSum;
                }


                RectangleRD rect;
                float y2;
                float height;
                // On a normal axis the segment runs from the coordinate of the cumulative top, y2,
                // to the current edge yc. The extra +1 makes adjacent segments meet.
                if (yAxis.m_bReversed == false)
                {
                    float yc = y;
                    // Half a unit is added before rblfn is applied to the mapped coordinate.
                    y2 = (float)MathRoutines.rblfn(yAxis.ValueToCoord(prevValue, areaLength, startPos) + 0.5f);
                    height = (float)MathRoutines.rblfn(yc - y2 + 1);

                    // The first case leaves the segment as it is. The others limit it to 0..rbixc:
                    // it may cover the whole range, be cut at 0, or be cut at rbixc.
                    if (0 <= yc && 0 <= y2 && yc <= rbixc)
                    {
                    }
                    else if (y2 <= 0 && rbixc <= yc)
                    {
                        y2 = 0;
                        height = rbixc;
                    }
                    else if (y2 <= 0 && 0 <= yc && yc <= rbixc)
                    {
                        y2 = 0;
                        height = yc;
                    }
                    else if (0 <= y2 && y2 < rbixc && rbixc < yc)
                    {
                        height = rbixc - y2;
                    }

                    // The top of this segment becomes the starting edge for the next series.
                    y = y2;
                }
                else
                {
                    // On a reversed axis the segment starts at the current edge and runs to the
                    // coordinate of the cumulative top, y3. The clip cases mirror the normal
                    // branch.
                    y2 = y;
                    float y3 = (float)MathRoutines.rblfn(yAxis.ValueToCoord(prevValue, areaLength, startPos));
                    height = y3 - y2;

                    if (0 <= y2 && y3 <= rbixc)
                    {
                    }
                    else if (y2 <= 0 && rbixc <= y3)
                    {
                        y2 = 0;
                        height = rbixc;
                        y = 0;
                    }
                    else if (y2 <= 0 && 0 < y3 && y3 <= rbixc)
                    {
                        y2 = 0;
                        height = y3;
                        y = 0;
                    }
                    else if (0 <= y2 && y2 < rbixc && rbixc < y3)
                    {
                        y = y2;
                        height = rbixc - y2;
                    }

                    // Moves the edge to the far end of this segment, either y3 or the clipped
                    // limit.
                    y += height;
                }
                // Segments wholly outside 0..rbixc are left out of the draw data, but the running
                // edge has already moved on.
                if (y2 + height < 0 || rbixc <= y2)
                {
                    continue;
                }
                // The value stored is the absolute distance from the base level, not the scaled
                // one.
                rect = new RectangleRD(x, y2, width, height);
                ClipRectangleVertically(ref rect);
                bars.SeriesList[i].m_BarSeriesDrawData.m_rectangles.Add(rect);
                bars.SeriesList[i].m_BarSeriesDrawData.m_values.Add(value);
                bars.SeriesList[i].m_BarSeriesDrawData.m_dataIndexs.Add(bars.SeriesIndices[i]);
            }
        }

        /// <summary>
        /// Stacks the values of a group from the base level. Negative distances from each series
        /// base level build outward from the running edge left. Positive ones build from the
        /// running edge bottom. Each segment is limited to 0..rbixc, and the edge moves past it.
        /// </summary>
        void
        CalculateStackedBars
        (
            Axes.AxisX
               xAxis,
            float
               areaLength,
            float
               startPos,
            Axes.AxisY
               yAxis,
            int
               barWidth,
            float
               baseLevelPos,
            BarGroup
               bars
        )
        {

            float bottom;
            float left;


            //position along one of series' left/bottom boundaries
            //start along value axis
            bottom = (float)MathRoutines.rblfn(baseLevelPos);
            // Both running edges start at the same rounded base level. Later they move apart, in
            // opposite directions.
            left = (float)MathRoutines.rblfn(baseLevelPos);

            double prevValue = 0;
            double sum = 0;

            for (int i = 0; i < bars.SeriesList.Count; i++)
            {
                float width;
                float x;
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    x = bars.CenterCoord - barWidth / 2f;
                    if (xAxis.m_bReversed)
                    {
                        x -= 1;
                    }

                    width = barWidth;
                }
                else
                {
                    if (xAxis.m_bReversed)
                    {
                        x = bars.CenterCoord - (int)(bars.SeriesList[i].m_iBarThickness / 2f - 1);
                    }
                    else
                    {
                        x = bars.CenterCoord - (int)(bars.SeriesList[i].m_iBarThickness / 2f);
                    }
                    width = bars.SeriesList[i].m_iBarThickness;

                }

                // Signed distance from the series base level. Its sign chooses the branch, and it
                // is stored as is.
                double value = bars.Values[i].Value - bars.SeriesList[i].m_dBaseLevel;

                RectangleRD rect;
                // Negative values accumulate in prevValue, so each segment reaches the coordinate
                // of the running negative total.
                if (value < 0)
                {
                    prevValue += value;

                    float y;
                    float height;
                    float y2 = yAxis.ValueToCoord(prevValue, areaLength, startPos);
                    if (yAxis.m_bReversed == false)
                    {
                        // On a normal axis the segment starts at left and runs to y2. Moving left
                        // by the height puts the next negative segment right after this one.
                        y = left;
                        height = (float)MathRoutines.rblfn(y2 - y + 1);
                        if (!(0f <= y && y2 <= rbixc))
                        {
                            if (y <= 0 && rbixc <= y2)
                            {
                                y = 0;
                                height = rbixc;
                            }
                            else if (y <= 0 && y2 <= rbixc)
                            {
                                y = 0;
                                height = y2;
                            }
                            else
                            {
                                height = rbixc;
                            }
                        }
                        left += height;
                    }
                    else
                    {
                        // On a reversed axis the segment runs from y2 back to left, and left moves
                        // to its new start. The clip cases pin y and left to 0 or to y.
                        y = (float)MathRoutines.rblfn(y2);
                        height = (float)MathRoutines.rblfn(left - y + 1);
                        float yOld = left;

                        if (0f <= y && yOld <= rbixc)
                        {
                            left -= height;
                        }
                        else if (y <= 0 && rbixc <= yOld)
                        {
                            y = 0;
                            height = rbixc;
                            left = 0;
                        }
                        else if (y <= 0 && yOld <= rbixc)
                        {
                            y = 0;
                            height = yOld;
                            left = 0;
                        }
                        else
                        {
                            height = rbixc - y;
                            left = y;
                        }
                    }

                    rect = new RectangleRD(x, y, width, height);

                }
                else
                {
                    // Positive values accumulate in sum, independently of the negative total.
                    sum += value;

                    float y;
                    float height;
                    float y2b = yAxis.ValueToCoord(sum, areaLength, startPos);
                    if (!yAxis.m_bReversed)
                    {
                        // On a normal axis the segment runs from the coordinate of the running
                        // total (less half a unit) down to bottom, and bottom moves up by the
                        // height.
                        y = y2b - 0.5f;
                        height = (float)MathRoutines.rblfn(bottom - y + 1);

                        float yOld = bottom;
                        // Clip cases: the segment may cover all of 0..rbixc, be cut at 0 (bottom
                        // reset to 0), or be cut at rbixc (bottom set to y).
                        if (0f <= y && yOld <= rbixc)
                        {
                            bottom -= height;
                        }
                        else if (y <= 0 && rbixc <= yOld)
                        {
                            y = 0;
                            height = rbixc;
                            bottom = 0;
                        }
                        else if (y <= 0 && yOld <= rbixc)
                        {
                            height = yOld;
                            y = 0;
                            bottom = 0;
                        }
                        else
                        {
                            height = rbixc - y;
                            bottom = y;
                        }
                    }
                    else
                    {
                        // On a reversed axis the segment starts at bottom and runs to y2b; yOld is
                        // its far end. After clipping, bottom moves forward by the final height.
                        y = bottom;
                        height = (float)MathRoutines.rblfn(y2b - y + 1);
                        float yOld = y + height;

                        if (!(0f <= y && yOld <= rbixc))
                        {
                            if (y <= 0 && rbixc <= yOld)
                            {
                                y = 0;
                                height = rbixc;
                            }
                            else if (y <= 0 && 0 <= yOld && yOld <= rbixc)
                            {
                                y = 0;
                                height = y2b;
                                bottom = 0;
                            }
                            else if (0 <= y && y <= rbixc && rbixc <= yOld)
                            {
                                height = rbixc;
                            }
                            else if (y < 0)
                            {
                                // Reached only when the whole segment lies before 0. It collapses
                                // to a one-unit rectangle at -rbixc, and bottom moves there.
                                y = -rbixc;
                                height = 1;
                                bottom = y;
                            }
                            else
                            {
                                // Reached only when the whole segment lies past rbixc. It
                                // collapses to a one-unit rectangle at rbixc.
                                y = rbixc;
                                height = 1;
                                bottom = rbixc;
                            }
                        }
                        bottom += height;
                    }
                    rect = new RectangleRD(x, y, width, height);
                }

                // Rectangles entirely outside 0..rbixc are left out.
                if (rect.Bottom < 0 || rbixc < rect.Top)
                {
                    continue;
                }

                ClipRectangleVertically(ref rect);

                // Each series of the group receives at most one rectangle. Its stored value and
                // data index keep the same position in the three lists.
                bars.SeriesList[i].m_BarSeriesDrawData.m_rectangles.Add(rect);
                bars.SeriesList[i].m_BarSeriesDrawData.m_values.Add(value);
                bars.SeriesList[i].m_BarSeriesDrawData.m_dataIndexs.Add(bars.SeriesIndices[i]);

            }
        }

        /// <summary>
        /// Places the bars of one group side by side around CenterCoord. Each bar runs vertically
        /// between its base level and its value. The method returns the x position reached after
        /// the last bar.
        /// </summary>
        float
        CalculateGroupedBars
        (
            Axes.AxisX
               xAxis,
            float
               areaLength,
            float
               startPos,
            Axes.AxisY
               yAxis,
            int
               barWidth,
            float
               baseLevelPos,
            BarGroup
               bars,
            BarsGrouping
               mode
        )
        {
            float x;
            float width;

            int groupCount = bars.SeriesList.Count;
            if (mode == BarsGrouping.ByIndexFitWidth)
            {
                if (xAxis.m_bReversed)
                {
                    // Reversed fit width: x starts at the left edge of the rightmost bar. Example:
                    // centre 209, three bars 91 wide, spacing 3: the half span is 279 / 2 = 139,
                    // so x = 209 + 139 - 91 = 257.
                    x = bars.CenterCoord + (groupCount * barWidth + (groupCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - barWidth;
                }
                else
                {
                    // Same example, not reversed: x = 209 - 139 = 70, so the bars start at 70, 164
                    // and 258.
                    x = bars.CenterCoord - (groupCount * barWidth + (groupCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                }
            }
            else
            {
                // Other modes take the half span from TotalThickness. When reversed, x starts at
                // the right edge, and each bar subtracts its width before it is placed.
                if (xAxis.m_bReversed)
                {
                    x = bars.CenterCoord + (bars.TotalThickness + (groupCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                }
                else
                {
                    x = bars.CenterCoord - (bars.TotalThickness + (groupCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                }
            }

            float bottom = baseLevelPos;
            // With m_bBaseLevelKeepAxisAtMinimum, every bar grows from the coordinate of the axis
            // minimum instead of from its own series base level.
            if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == true)
            {
                bottom = yAxis.ValueToCoord(yAxis.m_dMinimum, areaLength, startPos);
            }

            for (int i = 0; i < groupCount; i++)
            {
                //calculate y position of this bar
                if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum == true)
                {
                    // The parameter is overwritten for each series. After this loop the caller's
                    // baseLevelPos serves only as the default for bottom.
                    baseLevelPos = bottom;
                }
                else
                {
                    // Without the minimum option, each series maps its own m_dBaseLevel.
                    baseLevelPos = yAxis.ValueToCoord(bars.SeriesList[i].m_dBaseLevel, areaLength, startPos);
                }

                // limit position of the bar within range
                baseLevelPos = MathRoutines.Clamp<float>(baseLevelPos, -50f, rbixc + 50);

                //calculate height of this bar
                double barValue = bars.Values[i].Value + bars.SeriesList[i].m_dBaseLevel;
                // The bar end maps the value plus the series base level.
                float y = yAxis.ValueToCoord(barValue, areaLength, startPos);

                // limit height of the bar within range
                y = MathRoutines.Clamp<float>(y, -50f, rbixc + 50);

                // Both coordinates were clamped to -50..rbixc + 50 just above, so the height stays
                // bounded even for values far off the axis.
                float height;
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    width = barWidth;
                }
                else
                {
                    width = bars.SeriesList[i].m_iBarThickness;
                    //subtracted because of next bar position.
                    if (xAxis.m_bReversed)
                    {
                        // Reversed: stepping left by the width before building the rectangle makes
                        // x the bar's left edge.
                        x -= width;
                    }
                }

                float rectX;
                // The rectangle always starts at the smaller of the two coordinates, half a unit
                // early. Example: base 200 and y 120 give Y 119.5 and height 81.5, bottom 201.
                // Base 200 and y 260 give Y 199.5 and height 61.
                if (y > baseLevelPos)
                {
                    rectX = baseLevelPos - 0.5f;
                    height = y - baseLevelPos + 1;
                }
                else
                {
                    rectX = y - 0.5f;
                    //even if acutal rect (not width or height tho) drawn slightly differently, make sure of pixel correct positioning on multicolumn base, so add + 0.5f here.
                    height = baseLevelPos - y + 1 + 0.5f;
                }

                //In case bar has 0 value.
                if (bars.Values[i].Value == 0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                {
                    // A zero value gives a zero-height rectangle. It is still recorded unless it
                    // lies outside.
                    height = 0;
                }

                // rectX is used as the rectangle's Y (its top edge), not as a horizontal position.
                var rect = new RectangleRD(x, rectX, width, height);


                //advance to next bar position.
                if (!xAxis.m_bReversed)
                {
                    // Moves past this bar and the spacing, so the next bar starts right after the
                    // gap.
                    x += m_viewXY.m_barViewOptions.m_iBarSpacing;
                    x += width;
                }
                else
                {
                    // Reversed: the spacing is always subtracted. The width is subtracted here
                    // only in fit-width mode, because other modes already did it before placing
                    // the bar.
                    x -= m_viewXY.m_barViewOptions.m_iBarSpacing;
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        x -= barWidth;
                    }
                }


                // A series without draw data stops the processing of the rest of the group, not
                // just this series.
                if (bars.SeriesList[i].m_BarSeriesDrawData is null)
                {
                    break;
                }



                // Rectangles entirely outside 0..rbixc are skipped, but x has already moved on, so
                // the positions of later bars are unaffected.
                if (rect.Bottom < 0 || rbixc < rect.Top)
                {
                    continue;
                }

                ClipRectangleVertically(ref rect);
                bars.SeriesList[i].m_BarSeriesDrawData.m_rectangles.Add(rect);
                // Unlike the stacked methods, the stored value is the value plus the base level.
                bars.SeriesList[i].m_BarSeriesDrawData.m_values.Add(barValue);
                bars.SeriesList[i].m_BarSeriesDrawData.m_dataIndexs.Add(bars.SeriesIndices[i]);
            }
            // The returned value is x after the last advance, past the final bar and one spacing.
            return x;
        }

        /// <summary>
        /// Writes CenterCoord on the first groupCount groups and returns the slot width for index
        /// modes, or -1 for ByLocation or an empty index layout. rightEdge is the right limit used
        /// by the reversed layouts.
        /// </summary>
        int CalculateBarPositions
        (
            Axes.AxisX
               xAxis,
            int
               groupCount,
            List<BarGroup>
               barGroups,
            AxisRange
               segment = null
        )
        {
            int barSpacing = -1;
            // Without a segment, the right limit is rbixd less the right margin. A segment
            // replaces it with the right edge of its draw rectangle.
            int rightEdge = rbixd - m_viewXY.m_iMarginRight;
            if (segment != null)
            {
                rightEdge = (int)segment.DrawRectangle.Right;
            }

            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                // ByLocation sorts the list in place with CompareAscending, so the list order
                // changes before the centres are assigned.
                Comparison<BarGroup> comp = CompareAscending;
                barGroups.Sort(comp);

                if (segment != null)
                {
                    // Inside a segment, Location is mapped within the segment's range and draw
                    // rectangle, using XFactor from PageSettings0, and rounded to an integer
                    // centre.
                    double wanted = xAxis.m_segments.PageSettings0.XFactor;
                    for (int seriesIndex = 0; seriesIndex < groupCount; seriesIndex++)
                    {
                        barGroups[seriesIndex].CenterCoord = MathRoutines.RoundToInt(xAxis.ValueToCoordInSegment(
                            segment.Minimum,
                            xAxis.LogClamp(segment.Minimum),
                            xAxis.LogClamp(segment.Maximum),

                            barGroups[seriesIndex].Location,
                            wanted,
                            segment.DrawRectangle.Width,
                            segment.DrawRectangle.Left,
                            segment.DrawRectangle.Right
                        ));
                    }
                }
                else
                {
                    for (int seriesIndex = 0; seriesIndex < groupCount; seriesIndex++)
                    {
                        // Without a segment, Location maps across the whole axis and is rounded.
                        barGroups[seriesIndex].CenterCoord = MathRoutines.RoundToInt(xAxis.ValueToCoordPx(barGroups[seriesIndex].Location, false, null));
                    }
                }

            }
            else
            {
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
                {
                    if (groupCount > 0)
                    {
                        // ByIndex splits rbixd less both margins into equal slots and centres each
                        // group in its own slot. Example: rbixd 1000, margins 50, three groups:
                        // slots of 300, centres 200, 500 and 800. The reversed layout counts from
                        // rightEdge 950: 800, 500, 200.
                        barSpacing = (int)((rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) / groupCount);
                        for (int i = 0; i < groupCount; i++)
                        {
                            {
                                if (xAxis.m_bReversed)
                                {
                                    // Reversed centres mirror from rightEdge, so index 0 is the
                                    // rightmost group.
                                    barGroups[i].CenterCoord = rightEdge - i * barSpacing - barSpacing / 2;
                                }
                                else
                                {
                                    barGroups[i].CenterCoord = m_viewXY.m_iMarginLeft + i * barSpacing + barSpacing / 2;
                                }
                            }
                        }

                    }
                }
                else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    if (groupCount > 0)
                    {
                        // The slot width also removes the gaps between groups and both side
                        // margins, then one more unit. Example: rbixd 1000, margins 50, gap 10,
                        // side margin 20, three groups: (1000 - 100 - 20 - 40) / 3 - 1 = 279, with
                        // centres 209, 499 and 789.
                        barSpacing = (rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1) - (m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2)) / groupCount - 1;
                        int nextStartingPos = m_viewXY.m_iMarginLeft + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                        if (xAxis.m_bReversed)
                        {
                            nextStartingPos = rightEdge - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                        }

                        for (int i = 0; i < groupCount; i++)
                        {
                            if (xAxis.m_bReversed)
                            {
                                barGroups[i].CenterCoord = nextStartingPos - barSpacing / 2;
                                // Each step moves by the slot, the gap and the one unit taken off
                                // the slot, so the slots fill the width evenly.
                                nextStartingPos -= barSpacing + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                            }
                            else
                            {
                                barGroups[i].CenterCoord = nextStartingPos + barSpacing / 2;
                                nextStartingPos += barSpacing + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                            }
                        }
                    }
                }
            }
            // Callers receive -1 whenever no index layout ran.
            return barSpacing;
        }

        /// <summary>
        /// Limits a rectangle horizontally. A left edge below -rbixd is pinned there, and the width
        /// grows by Left, so it shrinks by the amount Left is negative. A right edge past twice
        /// rbixc caps the width at rbixd.
        /// </summary>
        void ClipRectangleHorizontally(ref RectangleRD bounds)
        {
            if (bounds.Left < -rbixd)
            {
                bounds.Width += bounds.Left;
                bounds.X = -rbixd;
            }
            // The width is capped only when the part past rbixc is at least rbixd. Smaller
            // overflows leave the rectangle unchanged.
            if (rbixc * 2 < bounds.Right)
            {
                float overflow = bounds.Right - rbixc;
                if (rbixd <= overflow)
                {
                    bounds.Width = rbixd;
                }
            }
        }
    }
}
