/*
 * Turns the values of bar series into pixel rectangles, and also holds two helpers: one copies a
 * single material and grid colour set onto all six walls of a 3D view, and one finds the draw
 * point of a label. SetBarGroupCentersX writes each group's centre into FirstIndex and returns the
 * group width. LayoutVerticalBarGroups then places every group side by side, stacked, or stacked
 * and stretched to a fixed sum, all of which read FirstIndex. Each placement method appends a
 * rectangle, a value and a series index to three lists on the series' nauan object. lmtcs bounds
 * the vertical clipping, lmtct feeds the horizontal layout, and m_viewXY.m_barViewOptions supplies
 * spacing, grouping and stacking to all of them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    // LanneRen.cs
    // is a continuation of LanneRen.cs partial class

    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Writes each colour through ChartTools.AssignColorUI into both its UI field and its 3D
        /// material field, so the two stay equal on every wall. The grid colours are not applied
        /// the same way on every wall: back and front give gridColorA to dimension 2 and gridColorB
        /// to dimension 1, while left, right, top and bottom swap them.
        /// </summary>
        internal void ibima(View3D view, Color ambientColor, Color diffuseColor, Color emissiveColor, Color specularColor, float specularPower, Color gridColorA, Color gridColorB)
        {
            ChartTools.AssignColorUI(ref view.m_wallBack.m_material.m_ambientColorUI, ambientColor, ref view.m_wallBack.m_material.m_3DMaterial.m_ambientColor);
            ChartTools.AssignColorUI(ref view.m_wallBack.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallBack.m_material.m_3DMaterial.m_diffuseColor);
            ChartTools.AssignColorUI(ref view.m_wallBack.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallBack.m_material.m_3DMaterial.m_emissiveColor);
            ChartTools.AssignColorUI(ref view.m_wallBack.m_material.m_specularColorUI, specularColor, ref view.m_wallBack.m_material.m_3DMaterial.m_specularColor);
            // The chained assignment stores the same power in the double UI field and in the float
            // material field.
            view.m_wallBack.m_material.m_dSpecularPowerUI = view.m_wallBack.m_material.m_3DMaterial.m_fSpecularPower = specularPower;

            ChartTools.AssignColorUI(ref view.m_wallBack.m_colorWallGridDim2UI, gridColorA, ref view.m_wallBack.m_colorWallGridDim2);
            ChartTools.AssignColorUI(ref view.m_wallBack.m_colorWallGridDim1UI, gridColorB, ref view.m_wallBack.m_colorWallGridDim1);

            ChartTools.AssignColorUI(ref view.m_wallFront.m_material.m_ambientColorUI, ambientColor, ref view.m_wallFront.m_material.m_3DMaterial.m_ambientColor);
            ChartTools.AssignColorUI(ref view.m_wallFront.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallFront.m_material.m_3DMaterial.m_diffuseColor);
            ChartTools.AssignColorUI(ref view.m_wallFront.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallFront.m_material.m_3DMaterial.m_emissiveColor);
            ChartTools.AssignColorUI(ref view.m_wallFront.m_material.m_specularColorUI, specularColor, ref view.m_wallFront.m_material.m_3DMaterial.m_specularColor);
            view.m_wallFront.m_material.m_dSpecularPowerUI = view.m_wallFront.m_material.m_3DMaterial.m_fSpecularPower = specularPower;

            ChartTools.AssignColorUI(ref view.m_wallFront.m_colorWallGridDim2UI, gridColorA, ref view.m_wallFront.m_colorWallGridDim2);
            ChartTools.AssignColorUI(ref view.m_wallFront.m_colorWallGridDim1UI, gridColorB, ref view.m_wallFront.m_colorWallGridDim1);

            ChartTools.AssignColorUI(ref view.m_wallLeft.m_material.m_ambientColorUI, ambientColor, ref view.m_wallLeft.m_material.m_3DMaterial.m_ambientColor);
            ChartTools.AssignColorUI(ref view.m_wallLeft.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallLeft.m_material.m_3DMaterial.m_diffuseColor);
            ChartTools.AssignColorUI(ref view.m_wallLeft.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallLeft.m_material.m_3DMaterial.m_emissiveColor);
            ChartTools.AssignColorUI(ref view.m_wallLeft.m_material.m_specularColorUI, specularColor, ref view.m_wallLeft.m_material.m_3DMaterial.m_specularColor);
            view.m_wallLeft.m_material.m_dSpecularPowerUI = view.m_wallLeft.m_material.m_3DMaterial.m_fSpecularPower = specularPower;

            // Swapped compared with the back and front walls: here gridColorB goes to dimension 2
            // and gridColorA to dimension 1.
            ChartTools.AssignColorUI(ref view.m_wallLeft.m_colorWallGridDim2UI, gridColorB, ref view.m_wallLeft.m_colorWallGridDim2);
            ChartTools.AssignColorUI(ref view.m_wallLeft.m_colorWallGridDim1UI, gridColorA, ref view.m_wallLeft.m_colorWallGridDim1);

            ChartTools.AssignColorUI(ref view.m_wallRight.m_material.m_ambientColorUI, ambientColor, ref view.m_wallRight.m_material.m_3DMaterial.m_ambientColor);
            ChartTools.AssignColorUI(ref view.m_wallRight.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallRight.m_material.m_3DMaterial.m_diffuseColor);
            ChartTools.AssignColorUI(ref view.m_wallRight.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallRight.m_material.m_3DMaterial.m_emissiveColor);
            ChartTools.AssignColorUI(ref view.m_wallRight.m_material.m_specularColorUI, specularColor, ref view.m_wallRight.m_material.m_3DMaterial.m_specularColor);
            view.m_wallRight.m_material.m_dSpecularPowerUI = view.m_wallRight.m_material.m_3DMaterial.m_fSpecularPower = specularPower;

            ChartTools.AssignColorUI(ref view.m_wallRight.m_colorWallGridDim2UI, gridColorB, ref view.m_wallRight.m_colorWallGridDim2);
            ChartTools.AssignColorUI(ref view.m_wallRight.m_colorWallGridDim1UI, gridColorA, ref view.m_wallRight.m_colorWallGridDim1);

            ChartTools.AssignColorUI(ref view.m_wallTop.m_material.m_ambientColorUI, ambientColor, ref view.m_wallTop.m_material.m_3DMaterial.m_ambientColor);
            ChartTools.AssignColorUI(ref view.m_wallTop.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallTop.m_material.m_3DMaterial.m_diffuseColor);
            ChartTools.AssignColorUI(ref view.m_wallTop.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallTop.m_material.m_3DMaterial.m_emissiveColor);
            ChartTools.AssignColorUI(ref view.m_wallTop.m_material.m_specularColorUI, specularColor, ref view.m_wallTop.m_material.m_3DMaterial.m_specularColor);
            view.m_wallTop.m_material.m_dSpecularPowerUI = view.m_wallTop.m_material.m_3DMaterial.m_fSpecularPower = specularPower;

            ChartTools.AssignColorUI(ref view.m_wallTop.m_colorWallGridDim2UI, gridColorB, ref view.m_wallTop.m_colorWallGridDim2);
            ChartTools.AssignColorUI(ref view.m_wallTop.m_colorWallGridDim1UI, gridColorA, ref view.m_wallTop.m_colorWallGridDim1);

            ChartTools.AssignColorUI(ref view.m_wallBottom.m_material.m_ambientColorUI, ambientColor, ref view.m_wallBottom.m_material.m_3DMaterial.m_ambientColor);
            ChartTools.AssignColorUI(ref view.m_wallBottom.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallBottom.m_material.m_3DMaterial.m_diffuseColor);
            ChartTools.AssignColorUI(ref view.m_wallBottom.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallBottom.m_material.m_3DMaterial.m_emissiveColor);
            ChartTools.AssignColorUI(ref view.m_wallBottom.m_material.m_specularColorUI, specularColor, ref view.m_wallBottom.m_material.m_3DMaterial.m_specularColor);
            view.m_wallBottom.m_material.m_dSpecularPowerUI = view.m_wallBottom.m_material.m_3DMaterial.m_fSpecularPower = specularPower;

            ChartTools.AssignColorUI(ref view.m_wallBottom.m_colorWallGridDim2UI, gridColorB, ref view.m_wallBottom.m_colorWallGridDim2);
            ChartTools.AssignColorUI(ref view.m_wallBottom.m_colorWallGridDim1UI, gridColorA, ref view.m_wallBottom.m_colorWallGridDim1);
        }

        /// <summary>
        /// Returns the point at which a label is drawn, offset from m_pnLocation by its alignments
        /// and its angle. Center, or any value other than Near and Far, adds no offset on that
        /// axis.
        /// </summary>
        internal RenderingDefinitions.PointFloat ibimb(BatchTextDrawItem label, dgjsu measureText)
        {
            // The measured box is cached on the label. Only an Empty box triggers a call to
            // measureText, so later calls reuse the stored size.
            if (label.m_rectFTextMeasured == RenderingDefinitions.RectangleRD.Empty)
            {
                label.m_rectFTextMeasured = measureText(label.m_strText, label.m_font);
            }

            RenderingDefinitions.PointFloat position;
            // An angle of exactly zero skips the rotation. The offsets are then half the unrotated
            // width and height, which is what the rotated path gives at 0 degrees. Example:
            // location (100, 50) and width 40 move X to 80 for Near and to 120 for Far.
            if (label.m_dAngle == 0)
            {
                position = new RenderingDefinitions.PointFloat(label.m_pnLocation.X, label.m_pnLocation.Y);

                if (label.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    position.X -= label.m_rectFTextMeasured.Width / 2;
                }
                else if (label.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    position.X += label.m_rectFTextMeasured.Width / 2;
                }
                if (label.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    position.Y -= label.m_rectFTextMeasured.Height / 2;
                }
                else if (label.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    position.Y += label.m_rectFTextMeasured.Height / 2;
                }
                return position;
            }

            float width = label.m_rectFTextMeasured.Width;
            float height = label.m_rectFTextMeasured.Height;

            // The angle is taken in degrees, negated and converted to radians before building a
            // rotation about Z.
            SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ((float)((Math.PI / 180.0f) * (-label.m_dAngle)));

            int cornerCount = 4;
            // The four corners of the measured box, centred on the origin, so the rotation turns
            // the box about its own centre.
            SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
            corners[0].X = -width / 2.0f;
            corners[0].Y = -height / 2.0f;
            corners[1].X = width / 2.0f;
            corners[1].Y = -height / 2.0f;
            corners[2].X = width / 2.0f;
            corners[2].Y = height / 2.0f;
            corners[3].X = -width / 2.0f;
            corners[3].Y = height / 2.0f;
            // Rotated in place: the same array is both source and destination.
            SharpDX.Vector2.TransformCoordinate(corners, ref rotation, corners);

            // Axis-aligned bounds of the rotated box. Example: a 40 by 10 box at 90 degrees gives
            // X from -5 to 5 and Y from -20 to 20.
            float maxX = float.MinValue, minX = float.MaxValue, maxY = float.MinValue, minY = float.MaxValue;
            for (int i = 0; i < cornerCount; i++)
            {
                if (corners[i].X > maxX)
                {
                    maxX = corners[i].X;
                }

                if (corners[i].X < minX)
                {
                    minX = corners[i].X;
                }

                if (corners[i].Y > maxY)
                {
                    maxY = corners[i].Y;
                }

                if (corners[i].Y < minY)
                {
                    minY = corners[i].Y;
                }
            }

            // Near uses the negated maximum and Far the negated minimum. In the 90 degree example,
            // Near moves X by -5 and Far by +5, so the offset follows the rotated box and not the
            // unrotated width.
            float offsetX, offsetY;
            offsetX = offsetY = 0;
            if (label.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
            {
                offsetX = -maxX;
            }
            else if (label.m_enumHorizontalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
            {
                offsetX = -minX;
            }

            if (label.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Near)
            {
                offsetY = -maxY;
            }
            else if (label.m_enumVerticalAlign == ElvaRo.RenderingDefinitions.Alignment.Far)
            {
                offsetY = -minY;
            }

            return new RenderingDefinitions.PointFloat(label.m_pnLocation.X + offsetX, label.m_pnLocation.Y + offsetY);
        }

        /// <summary>
        /// Moves a rectangle that starts above 0 down to Y 0. If it ends before lmtcs its height
        /// becomes its old Bottom; otherwise the part above 0 is cut off. Example: Y -10 and Height
        /// 30 with lmtcs 100 become Y 0 and Height 20.
        /// </summary>
        private void ClipRectVertically(ref RenderingDefinitions.RectangleRD rect)
        {
            if (rect.Top < 0.0f)
            {
                if (rect.Bottom < this.lmtcs)
                {
                    rect.Height = rect.Bottom; rect.Y = 0.0f;
                }
                else
                {
                    rect.Height += rect.Top;
                    rect.Y = 0.0f;
                }
            }

            // Bottom is read again after the changes above. If it still passes lmtcs, the height
            // is set to lmtcs itself rather than lmtcs minus Y. Example: Y -10 and Height 150 end
            // as Y 0 and Height 100.
            if (this.lmtcs < rect.Bottom)
            {
                rect.Height = this.lmtcs;
            }
        }

        /// <summary>
        /// Lays out the first groupCount groups with the chosen stacking. Only ByIndexFitWidth
        /// computes a shared barWidth; the others leave it at 0, and PlaceBarsSideBySide uses each series
        /// m_iBarThickness.
        /// </summary>
        private void LayoutVerticalBarGroups(Axes.AxisX axisX, float rangeStart, float rangeEnd, AxisY axisY, int groupWidth, int groupCount, float baseY, List<BarGroup> groups)
        {
            // Stays 0 for every grouping except ByIndexFitWidth, and only PlaceBarsSideBySide
            // receives it.
            int barWidth = 0;

            var grouping = this.m_viewXY.m_barViewOptions.m_enumGrouping;
            if (grouping == BarsGrouping.ByIndexFitWidth)
            {
                // The bar count comes from the first group and is applied to every group. That
                // group must exist and hold at least one bar, or the division throws. Example:
                // groupWidth 100, 3 bars and spacing 5 give (100 - 10) / 3 = 30 and LastIndex 90.
                var firstGroup = groups[0];
                int barCount = firstGroup.Series.Count;
                barWidth = (groupWidth - (barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / barCount;
                // Written only on the first group, as the total width of its bars without the
                // spacing.
                firstGroup.LastIndex = barWidth * barCount;
            }

            var stacking = this.m_viewXY.m_barViewOptions.m_enumStacking;
            // Only the first groupCount entries are laid out, so groupCount must not exceed
            // groups.Count. A stacking value outside the three cases places nothing. The two
            // stacked modes get groupWidth instead of barWidth and read the grouping from the
            // options themselves.
            for (int i = 0; i < groupCount; i++)
            {
                var group = groups[i];
                switch (stacking)
                {
                    case BarsStacking.None:
                        this.PlaceBarsSideBySide(axisX, rangeStart, rangeEnd, axisY, barWidth, baseY, group, grouping);
                        break;

                    case BarsStacking.Stack:
                        this.StackBars(axisX, rangeStart, rangeEnd, axisY, groupWidth, baseY, group);
                        break;

                    case BarsStacking.StackStretchToSum:
                        this.StackBarsToSum(axisX, rangeStart, rangeEnd, axisY, groupWidth, baseY, group);
                        break;
                }
            }
        }

        /// <summary>
        /// Stacks absolute values and rescales each running total by m_dStackSum / Width. Example:
        /// values 2, 3 and 5 with Width 10 and stack sum 100 put the bar ends at 20, 50 and 100 on
        /// the Y axis.
        /// </summary>
        private void StackBarsToSum(Axes.AxisX axisX, float rangeStart, float rangeEnd, AxisY axisY, int groupWidth, float baseY, BarGroup group)
        {
            // The running edge starts one pixel past the rounded base line, and a reversed Y axis
            // takes that pixel back. Each bar starts at this edge and the edge then moves to the
            // bar's far end, so the bars of a group touch.
            float stackEdge = MathRoutines.RoundToInt(baseY + 1.0f);
            if (axisY.m_bReversed)
            {
                stackEdge--;
            }
            double scaledSum = 0.0;
            double cumulativeSum = 0.0;
            for (int i = 0; i < group.Series.Count; i++)
            {
                float x, width;
                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    // A fit-width bar covers the whole group centred on FirstIndex. A reversed X axis
                    // moves it one pixel left.
                    x = group.FirstIndex - (int)(groupWidth / 2.0f);
                    if (axisX.m_bReversed)
                    {
                        x -= 1;
                    }
                    width = groupWidth;
                }
                else
                {
                    // Half the bar thickness is truncated. A reversed X axis subtracts one less,
                    // so the bar starts one pixel further right. Example: thickness 10 puts x at
                    // FirstIndex - 5, or FirstIndex - 4 when reversed; thickness 7 gives
                    // FirstIndex - 3 or FirstIndex - 2.
                    if (axisX.m_bReversed)
                    {
                        x = group.FirstIndex - (int)((group.Series[i].m_iBarThickness) / 2.0f - 1);
                    }
                    else
                    {
                        x = group.FirstIndex - (int)((group.Series[i].m_iBarThickness) / 2.0f);
                    }
                    width = group.Series[i].m_iBarThickness;
                }
                // Only the size of the deviation from the series base level counts, so a value
                // below its base level still grows the stack. Example: value 3 with base level 5
                // adds 2.
                double value = group.Values[i].Value - group.Series[i].m_dBaseLevel;
                if (value < 0)
                    value = -value;
                cumulativeSum += value;
                // When Width is at or below double.Epsilon, every bar maps to 0 rather than
                // dividing by it.
                if (group.Width <= double.Epsilon)
                {
                    scaledSum = 0;
                }
                else
                {
                    scaledSum = cumulativeSum * this.m_viewXY.m_barViewOptions.m_dStackSum / group.Width;
                }
                float top, height;
                // Not reversed: the bar runs from the current edge to the coordinate of the scaled
                // total. The +0.5 before rounding and the +1 on the height make the bar include
                // both end pixels.
                if (!axisY.m_bReversed)
                {
                    float bottom = stackEdge;
                    top = MathRoutines.RoundToInt(axisY.GetValueToCoordinatesConversionResult(scaledSum, rangeStart, rangeEnd) + 0.5f);
                    height = MathRoutines.RoundToInt(bottom - top + 1);

                    // When either end leaves 0..lmtcs, the bar is cut to that range, and a bar
                    // spanning the whole range becomes Y 0 with height lmtcs. Combinations not
                    // matched here keep their unclipped values and are left to the tests below.
                    if (!(0 <= bottom && (0 <= top && bottom <= this.lmtcs)))
                    {
                        if (top <= 0 && this.lmtcs <= bottom)
                        {
                            top = 0; height = this.lmtcs;
                        }
                        else if (top <= 0 && (0 <= bottom && bottom <= this.lmtcs))
                        {
                            top = 0; height = bottom;
                        }
                        else if ((0 <= top && top < this.lmtcs) && this.lmtcs < bottom)
                        {
                            height = this.lmtcs - top;
                        }
                    }
                    // The next bar starts where this one ends, at its top.
                    stackEdge = top;
                }
                else
                {
                    // Reversed: the bar grows from the edge toward larger coordinates. The edge
                    // then advances by the final height, after the clipping cases have reset it to
                    // 0 or to top.
                    top = stackEdge;
                    float bottom = MathRoutines.RoundToInt(axisY.GetValueToCoordinatesConversionResult(scaledSum, rangeStart, rangeEnd));
                    height = bottom - top;
                    if (!(0 <= top && bottom <= this.lmtcs))
                    {
                        if (top <= 0 && this.lmtcs <= bottom)
                        {
                            top = 0; height = this.lmtcs; stackEdge = 0;
                        }
                        else if (top <= 0 && (0 < bottom && bottom <= this.lmtcs))
                        {
                            top = 0; height = bottom; stackEdge = 0;
                        }
                        else if ((0 <= top && top < this.lmtcs) && this.lmtcs < bottom)
                        {
                            stackEdge = top; height = this.lmtcs - top;
                        }
                    }
                    stackEdge += height;
                }

                // Bars wholly outside 0..lmtcs are skipped and nothing is recorded for them, so
                // the three lists hold only bars that are kept.
                if (top + height < 0 || this.lmtcs <= top)
                    continue;

                RenderingDefinitions.RectangleRD bar = new RenderingDefinitions.RectangleRD(x, top, width, height);
                this.ClipRectVertically(ref bar);
                // Rectangle, value and series index are appended together, which keeps fbhix,
                // fbhiy and fbhja the same length and aligned by index. The value stored is the
                // absolute deviation, not the scaled sum.
                group.Series[i].nauan.fbhix.Add(bar);

                group.Series[i].nauan.fbhiy.Add(value);
                group.Series[i].nauan.fbhja.Add(group.SeriesIndices[i]);
            }
        }

        /// <summary>
        /// Stacks signed deviations from each series' base level. Positive and negative values keep
        /// separate running sums and separate edges, both starting at the rounded base line, so
        /// positives pile up on one side and negatives on the other. A zero deviation goes to the
        /// positive stack.
        /// </summary>
        private void StackBars(Axes.AxisX axisX, float rangeStart, float rangeEnd, AxisY axisY, int groupWidth, float baseY, BarGroup group)
        {
            float positiveEdge = MathRoutines.RoundToInt(baseY);
            float negativeEdge = MathRoutines.RoundToInt(baseY);
            double positiveSum = 0;
            double negativeSum = 0;
            for (int i = 0; i < group.Series.Count; i++)
            {
                float width, x;
                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    // Unlike StackBarsToSum, half the group width is not truncated here. Example:
                    // groupWidth 31 gives x = FirstIndex - 15.5, where StackBarsToSum uses
                    // FirstIndex - 15.
                    x = group.FirstIndex - groupWidth / 2.0f;
                    if (axisX.m_bReversed)
                    {
                        x--;
                    }
                    width = groupWidth;
                }
                else
                {
                    if (axisX.m_bReversed)
                    {
                        x = group.FirstIndex - (int)((group.Series[i].m_iBarThickness) / 2.0f - 1);
                    }
                    else
                    {
                        x = group.FirstIndex - (int)((group.Series[i].m_iBarThickness) / 2.0f);
                    }
                    width = group.Series[i].m_iBarThickness;
                }
                // Signed here, whereas StackBarsToSum takes its absolute value.
                double value = group.Values[i].Value - group.Series[i].m_dBaseLevel;
                RenderingDefinitions.RectangleRD bar;
                if (value < 0)
                {
                    // negativeSum only decreases, so each negative bar reaches further from the
                    // base line than the one before it.
                    negativeSum += value;

                    float top, height;
                    float sumY = axisY.GetValueToCoordinatesConversionResult(negativeSum, rangeStart, rangeEnd);
                    // Not reversed: the bar starts at the negative edge and extends to the sum's
                    // coordinate, and the edge then advances by the final height. Clipping pins
                    // the top to 0 and limits the height to lmtcs or to sumY; in the remaining
                    // case only the height is set to lmtcs.
                    if (!axisY.m_bReversed)
                    {
                        top = negativeEdge;
                        height = MathRoutines.RoundToInt(sumY - top + 1);
                        float bottom = sumY;
                        if (!(0 <= top && bottom <= this.lmtcs))
                        {
                            if (top <= 0 && this.lmtcs <= bottom)
                            {
                                top = 0; height = this.lmtcs;
                            }
                            else if (top <= 0 && bottom <= this.lmtcs)
                            {
                                top = 0; height = sumY;
                            }
                            else
                            {
                                height = this.lmtcs;
                            }
                        }
                        negativeEdge += height;
                    }
                    else
                    {
                        // Reversed: the sum's coordinate becomes the top and the edge is the
                        // bottom, so the edge moves back by the height. The clipped cases set the
                        // edge to 0 or to top instead.
                        top = MathRoutines.RoundToInt(sumY);
                        height = MathRoutines.RoundToInt(negativeEdge - top + 1);
                        float bottom = negativeEdge;
                        if (0 <= top && bottom <= this.lmtcs)
                        {
                            negativeEdge -= height;
                        }
                        else if (top <= 0 && this.lmtcs <= bottom)
                        {
                            top = 0; height = this.lmtcs; negativeEdge = 0;
                        }
                        else if (top <= 0 && bottom <= this.lmtcs)
                        {
                            top = 0; height = bottom; negativeEdge = 0;
                        }
                        else
                        {
                            height = this.lmtcs - top; negativeEdge = top;
                        }
                    }

                    bar = new RenderingDefinitions.RectangleRD(x, top, width, height);
                }
                else
                {
                    positiveSum += value;
                    float top, height;
                    float sumY = axisY.GetValueToCoordinatesConversionResult(positiveSum, rangeStart, rangeEnd);
                    if (!axisY.m_bReversed)
                    {
                        // Not reversed: the bar spans from half a pixel before the sum's
                        // coordinate to the positive edge, and the edge then moves back by the
                        // height so the next positive bar sits on this one. Example: edge 300 and
                        // sumY 250 give top 249.5, height 52 after rounding and a new edge of 248.
                        top = sumY - 0.5f;
                        height = MathRoutines.RoundToInt(positiveEdge - top + 1);

                        if (0 <= top && positiveEdge <= this.lmtcs)
                        {
                            positiveEdge -= height;
                        }
                        else if (top <= 0 && this.lmtcs <= positiveEdge)
                        {
                            top = 0; height = this.lmtcs; positiveEdge = 0;
                        }
                        else if (top <= 0 && positiveEdge <= this.lmtcs)
                        {
                            height = positiveEdge; top = 0; positiveEdge = 0;
                        }
                        else
                        {
                            height = this.lmtcs - top; positiveEdge = top;
                        }
                    }
                    else
                    {
                        // Reversed: the bar starts at the edge, and its height comes from a second
                        // conversion of positiveSum, which is the same input as sumY.
                        top = positiveEdge;
                        height = MathRoutines.RoundToInt(axisY.GetValueToCoordinatesConversionResult(positiveSum, rangeStart, rangeEnd) - top + 1);
                        float bottom = top + height;

                        if (!(0 <= top && bottom <= this.lmtcs))
                        {
                            if (top <= 0 && this.lmtcs <= bottom)
                            {
                                top = 0; height = this.lmtcs;
                            }
                            else if (top <= 0 && (0 <= bottom && bottom <= this.lmtcs))
                            {
                                top = 0; height = sumY; positiveEdge = 0;
                            }
                            else if (0 <= top && top <= this.lmtcs && this.lmtcs <= bottom)
                            {
                                height = this.lmtcs;
                            }
                            else
                            {
                                // Remaining cases, with the bar wholly below 0 or starting past
                                // lmtcs: it shrinks to one pixel at -lmtcs or lmtcs, and the edge
                                // follows it there.
                                if (top < 0)
                                {
                                    top = -this.lmtcs; height = 1; positiveEdge = top;
                                }
                                else
                                {
                                    top = this.lmtcs; height = 1; positiveEdge = this.lmtcs;
                                }
                            }
                        }

                        // Advances by the height after clipping. In the one-pixel case the edge
                        // ends one pixel past the pinned top.
                        positiveEdge += height;
                    }

                    bar = new RenderingDefinitions.RectangleRD(x, top, width, height);
                }

                // Unlike StackBarsToSum, a bar whose top equals lmtcs is kept and passed on to
                // clipping.
                if (bar.Bottom < 0 || this.lmtcs < bar.Top)
                {
                    continue;
                }
                this.ClipRectVertically(ref bar);

                // The same three parallel lists as in StackBarsToSum, but the value recorded here
                // is the signed deviation.
                group.Series[i].nauan.fbhix.Add(bar);

                group.Series[i].nauan.fbhiy.Add(value);
                group.Series[i].nauan.fbhja.Add(group.SeriesIndices[i]);
            }
        }

        /// <summary>
        /// Places a group's bars next to each other, left to right, or right to left on a reversed
        /// X axis. Each bar runs from its base line to its value. Returns the x the next bar would
        /// have used.
        /// </summary>
        private float PlaceBarsSideBySide(Axes.AxisX axisX, float rangeStart, float rangeEnd, AxisY axisY, int barWidth, float baseY, BarGroup group, BarsGrouping grouping)
        {
            float x, width;
            int barCount = group.Series.Count;
            // With fit width, bars and gaps span barCount * barWidth + (barCount - 1) * spacing,
            // centred on FirstIndex with integer halving. Example: FirstIndex 200, three bars of
            // 30 and spacing 5 give a span of 100 and x 150, so bars sit at 150, 185 and 220.
            // Reversed starts at 220, the left edge of the rightmost bar, and steps down.
            if (grouping == BarsGrouping.ByIndexFitWidth)
            {
                if (axisX.m_bReversed)
                {
                    x = (group.FirstIndex + (barCount * barWidth + (barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - barWidth);
                }
                else
                {
                    x = (group.FirstIndex - (barCount * barWidth + (barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                }
            }
            else
            {
                if (axisX.m_bReversed)
                {
                    // The other groupings start from LastIndex. On a reversed axis x begins at the
                    // right edge, and each bar subtracts its own width below before it is placed.
                    x = (group.FirstIndex + (group.LastIndex + (barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                }
                else
                {
                    // Here LastIndex plays the part of the total bar width that the fit-width
                    // branch computes from barWidth.
                    x = (group.FirstIndex - (group.LastIndex + (barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2);
                }
            }

            float minimumY = baseY;

            // With m_bBaseLevelKeepAxisAtMinimum, every bar starts at the Y axis minimum,
            // converted once before the loop. Otherwise each series' own base level is converted
            // per bar, overwriting the baseY argument.
            if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
            {
                minimumY = axisY.GetValueToCoordinatesConversionResult(axisY.m_dMinimum, rangeStart, rangeEnd);
            }
            for (int i = 0; i < barCount; i++)
            {
                if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                {
                    baseY = minimumY;
                }
                else
                {
                    baseY = axisY.GetValueToCoordinatesConversionResult(group.Series[i].m_dBaseLevel, rangeStart, rangeEnd);
                }
                baseY = MathRoutines.npnzx(baseY, -50, this.lmtcs + 50);
                // The base level is added to the value here, whereas both stacking methods
                // subtract it. This sum is also what gets recorded in fbhiy.
                double value = group.Values[i].Value + group.Series[i].m_dBaseLevel;
                float valueY = axisY.GetValueToCoordinatesConversionResult(value, rangeStart, rangeEnd);
                valueY = MathRoutines.npnzx(valueY, -50, this.lmtcs + 50);
                // The grouping is read from the options here, while the start position above used
                // the parameter. LayoutVerticalBarGroups passes the options value, so for that
                // caller the two agree.
                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    width = barWidth;
                }
                else
                {
                    width = group.Series[i].m_iBarThickness;
                    // Reversed bars that are not fit width move left by their own width before
                    // being placed, so x is each bar's left edge.
                    if (axisX.m_bReversed)
                    {
                        x -= width;
                    }
                }
                float top, height;

                // The end with the smaller coordinate becomes the top, shifted back by half a
                // pixel. In the first branch the bottom lands at valueY + 0.5; in the second, with
                // the extra 0.5, it lands at baseY + 1.
                if (valueY > baseY)
                {
                    top = baseY - 0.5f;
                    height = valueY - baseY + 1;
                }
                else
                {
                    top = valueY - 0.5f;
                    height = baseY - valueY + 1 + 0.5f;
                }
                // A zero value gives a zero-height bar that is still recorded, unless bars are
                // kept at the axis minimum, where it keeps its computed height.
                if (group.Values[i].Value == 0 && !this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                {
                    height = 0;
                }
                var bar = new RenderingDefinitions.RectangleRD(x, top, width, height);

                // x advances before the null and range checks below, so a skipped bar still takes
                // up its slot.
                if (axisX.m_bReversed)
                {
                    x -= this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                    if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        x -= barWidth;
                    }
                }
                else { x += this.m_viewXY.m_barViewOptions.m_iBarSpacing + width; }

                // A series without nauan ends the loop for the rest of the group. Later bars are
                // not placed, and the returned x stops at this point.
                if (group.Series[i].nauan == null)
                {
                    break;
                }
                // Bars wholly outside 0..lmtcs are not recorded.
                if (bar.Bottom < 0 || this.lmtcs < bar.Top)
                {
                    continue;
                }

                this.ClipRectVertically(ref bar);

                group.Series[i].nauan.fbhix.Add(bar);

                group.Series[i].nauan.fbhiy.Add(value);
                group.Series[i].nauan.fbhja.Add(group.SeriesIndices[i]);
            }

            return x;
        }

        /// <summary>
        /// Sets each group's centre FirstIndex and returns the group width. It returns -1 for ByLocation
        /// or when groupCount is 0. A given area's right edge replaces lmtct minus the right
        /// margin.
        /// </summary>
        private int SetBarGroupCentersX(Axes.AxisX axisX, int groupCount, List<BarGroup> groups, Lcal area = null)
        {
            int groupWidth = -1;
            // right is used only when an index grouping runs on a reversed axis. The widths always
            // come from lmtct and the margins, even when an area is given.
            int right = this.lmtct - this.m_viewXY.m_iMarginRight;
            if (area != null)
            {
                right = (int)area.oqoit.Right;
            }
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                // ByLocation converts each group's Position to an X pixel, through the area's own
                // conversion when an area is given and through the axis otherwise. groupWidth
                // stays -1.
                Comparison<BarGroup> comparison = CompareBarGroupsByPosition;
                // The sort works in place, so callers see the groups in CompareBarGroupsByPosition order afterwards.
                groups.Sort(comparison);
                if (area != null)
                {
                    double axisValue = axisX.navbq.yxkhp.vuomg;
                    for (int i = 0; i < groupCount; i++)
                    {
                        groups[i].FirstIndex = MathRoutines.RoundToInt(axisX.ValueToCoordConversion(area.oqoio, axisX.nnmeo(area.oqoio), axisX.nnmeo(area.oqoip), groups[i].Position, axisValue, area.oqoit.Width, area.oqoit.Left, area.oqoit.Right));
                    }
                }
                else
                {
                    for (int i = 0; i < groupCount; i++)
                    {
                        groups[i].FirstIndex = MathRoutines.RoundToInt(axisX.xqrne(groups[i].Position, false, null));
                    }
                }
            }
            else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
            {
                if (groupCount > 0)
                {
                    // ByIndex splits the space between the margins into equal slots and centres
                    // each group in its slot. Example: lmtct 1000, margins 50 and 50 and three
                    // groups give width 300 and centres 200, 500 and 800; reversed with right 950
                    // they become 800, 500 and 200.
                    groupWidth = (this.lmtct - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) / groupCount;
                    for (int i = 0; i < groupCount; i++)
                    {
                        if (axisX.m_bReversed)
                        {
                            groups[i].FirstIndex = right - (i * groupWidth) - groupWidth / 2;
                        }
                        else
                        {
                            groups[i].FirstIndex = this.m_viewXY.m_iMarginLeft + (i * groupWidth) + groupWidth / 2;
                        }
                    }
                }
            }
            else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
                if (groupCount > 0)
                {
                    // Fit width subtracts the gaps and both side margins before dividing, then
                    // removes one more pixel, which the step below adds back. Example: lmtct 1000,
                    // margins 50 and 50, distance 10, side margins 20 and three groups give (900 -
                    // 20 - 40) / 3 - 1 = 279 and centres 209, 499 and 789.
                    groupWidth = (this.lmtct - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight - this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1) - this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / groupCount - 1;
                    int position = this.m_viewXY.m_iMarginLeft + this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    if (axisX.m_bReversed)
                    {
                        position = right - this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    }
                    for (int i = 0; i < groupCount; i++)
                    {
                        if (axisX.m_bReversed)
                        {
                            groups[i].FirstIndex = position - groupWidth / 2;
                            position -= groupWidth + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                        else
                        {
                            groups[i].FirstIndex = position + groupWidth / 2;
                            position += groupWidth + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                    }
                }
            }
            // Only ByIndex and ByIndexFitWidth with at least one group return a real width. Any
            // other grouping value also returns -1.
            return groupWidth;
        }

        /// <summary>
        /// Moves a rectangle that starts left of -lmtct to X -lmtct, and shrinks the width by the
        /// whole of -Left. Example: X -1200 and Width 1500 with lmtct 1000 become X -1000 and Width
        /// 300.
        /// </summary>
        private void ClipRectHorizontally(ref RenderingDefinitions.RectangleRD rect)
        {
            if (rect.Left < -this.lmtct)
            {
                rect.Width += rect.Left;
                rect.X = -this.lmtct;
            }

            // The right-hand test uses twice lmtcs. The width changes only when Right exceeds
            // lmtcs by at least lmtct, and it then becomes lmtct whatever X is.
            if (this.lmtcs * 2 < rect.Right)
            {
                float overflow = rect.Right - this.lmtcs;
                if (this.lmtct <= overflow)
                {
                    rect.Width = this.lmtct;
                }
            }
        }
    }
}
