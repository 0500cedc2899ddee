/*
 * Pushes one set of material and grid colors onto all six walls of a 3D view, works out where a
 * text item must be drawn given its alignment and rotation, and turns the bar series groups of an
 * XY view into one rectangle per bar. Bar layout has two stages. qbtxy sets each group's center X
 * (yvjxh) for the grouping mode and returns the per-group pixel width used by the index modes.
 * qbtxx then reads those centers and a group width to place bars side by side, stacked, or stacked
 * and stretched. qbtxw stores the text measurement on the item, so measureText runs only while
 * that stored rectangle is RectangleRD.Empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.AuxObjects;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting;

public sealed partial class LanneRen : UserControl
{
    /// <summary>
    /// For each wall, each of the four material colors goes to ChartTools.cyjff by reference,
    /// together with its UI field and the matching field of the material's nvjns block. The back
    /// and front walls put primaryGridColor into the Dim2 grid field and secondaryGridColor into
    /// Dim1.
    /// </summary>
    internal void qbtxv(Views.View3D.View3D view, Color ambientColor, Color diffuseColor, Color emissiveColor, Color specularColor, float specularPower, Color primaryGridColor, Color secondaryGridColor)
    {
        ChartTools.cyjff(ref view.m_wallBack.m_material.m_ambientColorUI, ambientColor, ref view.m_wallBack.m_material.nvjns.cfrui);
        ChartTools.cyjff(ref view.m_wallBack.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallBack.m_material.nvjns.cfruj);
        ChartTools.cyjff(ref view.m_wallBack.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallBack.m_material.nvjns.cfruk);
        ChartTools.cyjff(ref view.m_wallBack.m_material.m_specularColorUI, specularColor, ref view.m_wallBack.m_material.nvjns.cfrum);
        // Chained assignment: cfrul is set first and the assigned value is then also stored in
        // m_dSpecularPowerUI, with no cyjff call as the colors get.
        view.m_wallBack.m_material.m_dSpecularPowerUI = view.m_wallBack.m_material.nvjns.cfrul = specularPower;
        ChartTools.cyjff(ref view.m_wallBack.m_colorWallGridDim2UI, primaryGridColor, ref view.m_wallBack.nvjto);
        ChartTools.cyjff(ref view.m_wallBack.m_colorWallGridDim1UI, secondaryGridColor, ref view.m_wallBack.nvjtn);
        ChartTools.cyjff(ref view.m_wallFront.m_material.m_ambientColorUI, ambientColor, ref view.m_wallFront.m_material.nvjns.cfrui);
        ChartTools.cyjff(ref view.m_wallFront.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallFront.m_material.nvjns.cfruj);
        ChartTools.cyjff(ref view.m_wallFront.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallFront.m_material.nvjns.cfruk);
        ChartTools.cyjff(ref view.m_wallFront.m_material.m_specularColorUI, specularColor, ref view.m_wallFront.m_material.nvjns.cfrum);
        view.m_wallFront.m_material.m_dSpecularPowerUI = view.m_wallFront.m_material.nvjns.cfrul = specularPower;
        ChartTools.cyjff(ref view.m_wallFront.m_colorWallGridDim2UI, primaryGridColor, ref view.m_wallFront.nvjto);
        ChartTools.cyjff(ref view.m_wallFront.m_colorWallGridDim1UI, secondaryGridColor, ref view.m_wallFront.nvjtn);
        ChartTools.cyjff(ref view.m_wallLeft.m_material.m_ambientColorUI, ambientColor, ref view.m_wallLeft.m_material.nvjns.cfrui);
        ChartTools.cyjff(ref view.m_wallLeft.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallLeft.m_material.nvjns.cfruj);
        ChartTools.cyjff(ref view.m_wallLeft.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallLeft.m_material.nvjns.cfruk);
        ChartTools.cyjff(ref view.m_wallLeft.m_material.m_specularColorUI, specularColor, ref view.m_wallLeft.m_material.nvjns.cfrum);
        view.m_wallLeft.m_material.m_dSpecularPowerUI = view.m_wallLeft.m_material.nvjns.cfrul = specularPower;
        // Left, right, top and bottom walls swap the grid roles of the back and front walls:
        // secondaryGridColor goes to Dim2 and primaryGridColor to Dim1.
        ChartTools.cyjff(ref view.m_wallLeft.m_colorWallGridDim2UI, secondaryGridColor, ref view.m_wallLeft.nvjto);
        ChartTools.cyjff(ref view.m_wallLeft.m_colorWallGridDim1UI, primaryGridColor, ref view.m_wallLeft.nvjtn);
        ChartTools.cyjff(ref view.m_wallRight.m_material.m_ambientColorUI, ambientColor, ref view.m_wallRight.m_material.nvjns.cfrui);
        ChartTools.cyjff(ref view.m_wallRight.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallRight.m_material.nvjns.cfruj);
        ChartTools.cyjff(ref view.m_wallRight.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallRight.m_material.nvjns.cfruk);
        ChartTools.cyjff(ref view.m_wallRight.m_material.m_specularColorUI, specularColor, ref view.m_wallRight.m_material.nvjns.cfrum);
        view.m_wallRight.m_material.m_dSpecularPowerUI = view.m_wallRight.m_material.nvjns.cfrul = specularPower;
        ChartTools.cyjff(ref view.m_wallRight.m_colorWallGridDim2UI, secondaryGridColor, ref view.m_wallRight.nvjto);
        ChartTools.cyjff(ref view.m_wallRight.m_colorWallGridDim1UI, primaryGridColor, ref view.m_wallRight.nvjtn);
        ChartTools.cyjff(ref view.m_wallTop.m_material.m_ambientColorUI, ambientColor, ref view.m_wallTop.m_material.nvjns.cfrui);
        ChartTools.cyjff(ref view.m_wallTop.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallTop.m_material.nvjns.cfruj);
        ChartTools.cyjff(ref view.m_wallTop.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallTop.m_material.nvjns.cfruk);
        ChartTools.cyjff(ref view.m_wallTop.m_material.m_specularColorUI, specularColor, ref view.m_wallTop.m_material.nvjns.cfrum);
        view.m_wallTop.m_material.m_dSpecularPowerUI = view.m_wallTop.m_material.nvjns.cfrul = specularPower;
        ChartTools.cyjff(ref view.m_wallTop.m_colorWallGridDim2UI, secondaryGridColor, ref view.m_wallTop.nvjto);
        ChartTools.cyjff(ref view.m_wallTop.m_colorWallGridDim1UI, primaryGridColor, ref view.m_wallTop.nvjtn);
        ChartTools.cyjff(ref view.m_wallBottom.m_material.m_ambientColorUI, ambientColor, ref view.m_wallBottom.m_material.nvjns.cfrui);
        ChartTools.cyjff(ref view.m_wallBottom.m_material.m_diffuseColorUI, diffuseColor, ref view.m_wallBottom.m_material.nvjns.cfruj);
        ChartTools.cyjff(ref view.m_wallBottom.m_material.m_emissiveColorUI, emissiveColor, ref view.m_wallBottom.m_material.nvjns.cfruk);
        ChartTools.cyjff(ref view.m_wallBottom.m_material.m_specularColorUI, specularColor, ref view.m_wallBottom.m_material.nvjns.cfrum);
        view.m_wallBottom.m_material.m_dSpecularPowerUI = view.m_wallBottom.m_material.nvjns.cfrul = specularPower;
        ChartTools.cyjff(ref view.m_wallBottom.m_colorWallGridDim2UI, secondaryGridColor, ref view.m_wallBottom.nvjto);
        ChartTools.cyjff(ref view.m_wallBottom.m_colorWallGridDim1UI, primaryGridColor, ref view.m_wallBottom.nvjtn);
    }

    /// <summary>
    /// Returns the drawing point for the text. It is the anchor fppvq, shifted by the horizontal
    /// (fppvt) and vertical (fppvu) alignment and, when fppvv is nonzero, by the bounding box of
    /// the rotated text rectangle. Alignment values other than ucyjh and ucyjj leave that axis at
    /// the anchor.
    /// </summary>
    internal PointFloat qbtxw(tcwui textItem, kerwn measureText)
    {
        // Measures lazily: the result of measureText(fppvp, fppvr) is written back to fppvw, so
        // later calls for the same item reuse it, and resetting fppvw to Empty forces a new
        // measurement.
        if (textItem.fppvw == RectangleRD.Empty)
        {
            textItem.fppvw = measureText(textItem.fppvp, textItem.fppvr);
        }

        PointFloat location;
        // Only an angle of exactly zero takes this short path; any other value, even 360, goes
        // through the rotation math below.
        if (textItem.fppvv == 0.0)
        {
            location = new PointFloat(textItem.fppvq.X, textItem.fppvq.Y);
            if (textItem.fppvt == tcwsy.ucyjh)
            {
                // ucyjh moves the point left by half the measured width and ucyjj moves it right
                // by half; with anchor X 100 and width 40 the result is 80 or 120.
                location.X -= textItem.fppvw.Width / 2f;
            }
            else if (textItem.fppvt == tcwsy.ucyjj)
            {
                location.X += textItem.fppvw.Width / 2f;
            }

            if (textItem.fppvu == tcwsy.ucyjh)
            {
                location.Y -= textItem.fppvw.Height / 2f;
            }
            else if (textItem.fppvu == tcwsy.ucyjj)
            {
                location.Y += textItem.fppvw.Height / 2f;
            }

            return location;
        }

        var width = textItem.fppvw.Width;
        var height = textItem.fppvw.Height;
        // fppvv is in degrees and the factor is pi/180; the angle is negated before the Z rotation
        // is built.
        var rotation = SharpDX.Matrix.RotationZ((float)(-0.017453292519943295 * textItem.fppvv));
        var cornerCount = 4;
        // The corners of the measured rectangle are centered on the origin, so the rotation turns
        // the text about its own middle.
        var corners = new SharpDX.Vector2[cornerCount];
        corners[0].X = -width / 2f;
        corners[0].Y = -height / 2f;
        corners[1].X = width / 2f;
        corners[1].Y = -height / 2f;
        corners[2].X = width / 2f;
        corners[2].Y = height / 2f;
        corners[3].X = -width / 2f;
        corners[3].Y = height / 2f;
        // Rotates the corners in place, since the source and destination are the same array.
        SharpDX.Vector2.TransformCoordinate(corners, ref rotation, corners);
        // Each sentinel is replaced by the first corner, so the loop leaves the axis-aligned
        // extents of the rotated rectangle.
        var maxX = float.MinValue;
        var minX = float.MaxValue;
        var maxY = float.MinValue;
        var minY = float.MaxValue;
        for (var i = 0; i < cornerCount; i++)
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

        float offsetX;
        float offsetY;
        offsetX = 0f; offsetY = 0f;
        // Uses the rotated extents instead of half the size: ucyjh shifts by -maxX and ucyjj by
        // -minX. At angle 0 with width 40, maxX is 20, which matches the unrotated -20. At 90
        // degrees with width 40 and height 10, the X extents become ±5, so the shift is only 5.
        if (textItem.fppvt == tcwsy.ucyjh)
        {
            offsetX = -maxX;
        }
        else if (textItem.fppvt == tcwsy.ucyjj)
        {
            offsetX = -minX;
        }

        if (textItem.fppvu == tcwsy.ucyjh)
        {
            offsetY = -maxY;
        }
        else if (textItem.fppvu == tcwsy.ucyjj)
        {
            offsetY = -minY;
        }

        return new PointFloat(textItem.fppvq.X + offsetX, textItem.fppvq.Y + offsetY);
    }

    /// <summary>
    /// Builds one rectangle per bar for groups 0 to groupCount-1, so groupCount must not exceed
    /// groups.Count. The stacking mode picks side-by-side, stacked or sum-scaled placement.
    /// ByIndexFitWidth replaces each series' own bar thickness with a width derived from
    /// groupWidth. Y positions come from axisY.umqea applied with axisStart and axisEnd.
    /// </summary>
    private void qbtxx(AxisX axisX, float axisStart, float axisEnd, AxisY axisY, int groupWidth, int groupCount, float baseLevelCoord, List<tcwzk> groups)
    {
        var rectangle = new RectangleRD();
        var groupIndex = 0;
        var fitBarWidth = 0;
        for (var i = 0; i < groupCount; i++)
        {
            var group = groups[i];
            var count = group.yvjxg.Count;
            // groupIndex is 0 only for the first group, so fitBarWidth and yvjxi are computed
            // once, from the first group's bar count, and reused for every later group. Example in
            // integers: groupWidth 100, 3 bars and spacing 5 give (100 - 10) / 3 = 30, and yvjxi
            // becomes 90.
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && groupIndex == 0)
            {
                fitBarWidth = (groupWidth - ((count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / count;
                group.yvjxi = fitBarWidth * count;
            }

            if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Side)
            {
                float x;
                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    // The start x centers the run of bars on yvjxh. With center 200, three bars of
                    // 30 and spacing 5, the run is 100 wide. Forward, x starts at 150 and steps to
                    // 185 and 220. Reversed, it starts at 220 and steps back to 185 and 150, so
                    // both directions cover the same pixels in opposite series order.
                    if (axisX.m_bReversed)
                    {
                        x = group.yvjxh + (((count * fitBarWidth) + ((count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2) - fitBarWidth;
                    }
                    else
                    {
                        x = group.yvjxh - (((count * fitBarWidth) + ((count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2);
                    }
                }
                else if (axisX.m_bReversed)
                {
                    // Without fit width the run width is yvjxi plus the spacings. In reversed
                    // order x starts at the right end, and each bar subtracts its own thickness
                    // before it is placed.
                    x = group.yvjxh + ((group.yvjxi + ((count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2);
                }
                else
                {
                    x = group.yvjxh - ((group.yvjxi + ((count - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2);
                }

                var minimumCoord = baseLevelCoord;
                // With KeepAxisAtMinimum every bar grows from the Y axis minimum. Otherwise each
                // series' own m_dBaseLevel is mapped and overwrites the baseLevelCoord argument.
                if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                {
                    minimumCoord = axisY.umqea(axisY.m_dMinimum, axisStart, axisEnd);
                }

                for (var j = 0; j < count; j++)
                {
                    if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                    {
                        baseLevelCoord = minimumCoord;
                    }
                    else
                    {
                        baseLevelCoord = axisY.umqea(group.yvjxg[j].m_dBaseLevel, axisStart, axisEnd);
                    }

                    // In side mode the mapped and recorded value is Value plus the series' base
                    // level.
                    var value = group.yvjxe[j].Value + group.yvjxg[j].m_dBaseLevel;
                    var valueCoord = axisY.umqea(value, axisStart, axisEnd);
                    float y;
                    float height;
                    float barWidth;
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        barWidth = fitBarWidth;
                    }
                    else
                    {
                        barWidth = group.yvjxg[j].m_iBarThickness;
                        if (axisX.m_bReversed)
                        {
                            x -= barWidth;
                        }
                    }

                    // Both sign branches size the rectangle the same way. The top is the smaller
                    // coordinate minus 0.5, and the height reaches the other coordinate plus one
                    // pixel, with an extra half when the value is on top. Base 300 and value 200
                    // give y 199.5 and height 101.5; base 300 and value 320 give y 299.5 and
                    // height 21.
                    if (value < 0.0)
                    {
                        if (valueCoord > baseLevelCoord)
                        {
                            y = baseLevelCoord - 0.5f;
                            height = valueCoord - baseLevelCoord + 1f;
                        }
                        else
                        {
                            y = valueCoord - 0.5f;
                            height = baseLevelCoord - valueCoord + 1f + 0.5f;
                        }

                        // A raw zero collapses the bar to zero height. The non-negative branch
                        // skips this when the axis-minimum base is kept, so a zero value then
                        // spans from the axis minimum to the series' base level.
                        if (group.yvjxe[j].Value == 0.0) { height = 0f; }
                        rectangle = new RectangleRD(x, y, barWidth, height);
                    }
                    else
                    {
                        if (valueCoord > baseLevelCoord)
                        {
                            y = baseLevelCoord - 0.5f;
                            height = valueCoord - baseLevelCoord + 1f;
                        }
                        else
                        {
                            y = valueCoord - 0.5f;
                            height = baseLevelCoord - valueCoord + 1f + 0.5f;
                        }

                        if (group.yvjxe[j].Value == 0.0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            height = 0f;
                        }

                        rectangle = new RectangleRD(x, y, barWidth, height);
                    }

                    // Moves to the next bar slot. Reversed runs step left by the spacing, and also
                    // by the fit width, because non-fit widths were already subtracted before
                    // placement.
                    if (axisX.m_bReversed)
                    {
                        x -= m_viewXY.m_barViewOptions.m_iBarSpacing;
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            x -= fitBarWidth;
                        }
                    }
                    else
                    {
                        x += m_viewXY.m_barViewOptions.m_iBarSpacing + barWidth;
                    }

                    // A series without nvjuu ends the loop for the rest of this group, so its bar
                    // and all later bars in the group are not recorded.
                    if (group.yvjxg[j].nvjuu == null)
                    {
                        break;
                    }

                    // The three lists grow in step, so the same index in phitv, phitw and phity
                    // refers to the same bar.
                    group.yvjxg[j].nvjuu.phitv.Add(rectangle);
                    group.yvjxg[j].nvjuu.phitw.Add(value);
                    group.yvjxg[j].nvjuu.phity.Add(group.yvjxf[j]);
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
            {
                // Separate running edges for positive and negative parts both start at the
                // truncated base coordinate, so values of both signs stack away from one baseline
                // within a group.
                float positiveCoord = (int)baseLevelCoord;
                var positiveSum = 0.0;
                float negativeCoord = (int)baseLevelCoord;
                var negativeSum = 0.0;
                for (var k = 0; k < count; k++)
                {
                    float barWidth, x;
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        // With fit width, every stacked bar spans the full groupWidth centered on
                        // yvjxh, and a reversed X axis shifts it one pixel left. Without fit
                        // width, each bar is centered using its own half thickness, truncated,
                        // with a one-pixel offset when reversed.
                        x = group.yvjxh - (groupWidth / 2f);
                        if (axisX.m_bReversed)
                        {
                            x--;
                        }

                        barWidth = groupWidth;
                    }
                    else
                    {
                        if (axisX.m_bReversed)
                        {
                            x = group.yvjxh - (int)((group.yvjxg[k].m_iBarThickness / 2f) - 1f);
                        }
                        else
                        {
                            x = group.yvjxh - (int)(group.yvjxg[k].m_iBarThickness / 2f);
                        }

                        barWidth = group.yvjxg[k].m_iBarThickness;
                    }

                    // Stacking measures each value relative to its series' base level, while side
                    // mode adds the base level.
                    var value = group.yvjxe[k].Value - group.yvjxg[k].m_dBaseLevel;
                    float y;
                    float height;
                    if (value < 0.0)
                    {
                        // Negative parts accumulate into negativeSum and grow from negativeCoord,
                        // each segment starting where the previous one ended. On a normal Y axis,
                        // base 300 and a sum that maps to 340 give y 300, height 41, and a next
                        // start of 341.
                        negativeSum += value;
                        if (!axisY.m_bReversed)
                        {
                            y = negativeCoord;
                            height = (int)(axisY.umqea(negativeSum, axisStart, axisEnd) - y + 1f);
                            negativeCoord += height;
                        }
                        else
                        {
                            y = (int)axisY.umqea(negativeSum, axisStart, axisEnd);
                            height = (int)(negativeCoord - y + 1f);
                            negativeCoord -= height;
                        }

                        rectangle = new RectangleRD(x, y, barWidth, height);
                    }
                    else
                    {
                        // Positive parts work the other way. Base 300 and a sum that maps to 250
                        // give y 249.5 and height (int)51.5 = 51, and positiveCoord becomes 249,
                        // the bottom of the next segment.
                        positiveSum += value;
                        var sumCoord = axisY.umqea(positiveSum, axisStart, axisEnd);
                        if (!axisY.m_bReversed)
                        {
                            y = sumCoord - 0.5f;
                            height = (int)(positiveCoord - y + 1f);
                            positiveCoord -= height;
                        }
                        else
                        {
                            y = positiveCoord;
                            height = (int)(axisY.umqea(positiveSum, axisStart, axisEnd) - y + 1f);
                            positiveCoord += height;
                        }

                        rectangle = new RectangleRD(x, y, barWidth, height);
                    }

                    // Stacked modes require every series in the group to have a non-null nvjuu,
                    // because it is used here without a check.
                    group.yvjxg[k].nvjuu.phitv.Add(rectangle);
                    group.yvjxg[k].nvjuu.phitw.Add(value);
                    group.yvjxg[k].nvjuu.phity.Add(group.yvjxf[k]);
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
            {
                // The stack edge starts one pixel past the base coordinate and is pulled back by
                // one when the Y axis is reversed.
                float stackCoord = (int)(baseLevelCoord + 1f);
                if (axisY.m_bReversed) { stackCoord--; }
                var scaledSum = 0.0;
                var absoluteSum = 0.0;
                for (var l = 0; l < count; l++)
                {
                    float x;
                    float barWidth;
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        x = group.yvjxh - (int)(groupWidth / 2f);
                        if (axisX.m_bReversed)
                        {
                            x--;
                        }

                        barWidth = groupWidth;
                    }
                    else
                    {
                        if (axisX.m_bReversed)
                        {
                            x = group.yvjxh - (int)((group.yvjxg[l].m_iBarThickness / 2f) - 1f);
                        }
                        else
                        {
                            x = group.yvjxh - (int)(group.yvjxg[l].m_iBarThickness / 2f);
                        }

                        barWidth = group.yvjxg[l].m_iBarThickness;
                    }

                    // Magnitudes are used regardless of sign, and the absolute value is what gets
                    // recorded in phitw.
                    var value = group.yvjxe[l].Value - group.yvjxg[l].m_dBaseLevel;
                    if (value < 0.0)
                    {
                        value = -value;
                    }

                    absoluteSum += value;
                    // The threshold is double.Epsilon, so a zero or negative yvjxj gives a zero
                    // scaled sum instead of a division. Otherwise the running magnitude is
                    // rescaled so that a total of yvjxj maps to m_dStackSum. Magnitudes 2, 3 and 5
                    // with yvjxj 10 and m_dStackSum 100 give cumulative sums of 20, 50 and 100.
                    if (group.yvjxj <= 4.94065645841247E-324)
                    {
                        scaledSum = 0.0;
                    }
                    else
                    {
                        scaledSum = (absoluteSum * m_viewXY.m_barViewOptions.m_dStackSum) / group.yvjxj;
                    }

                    float y;
                    float height;
                    if (!axisY.m_bReversed)
                    {
                        // On a normal Y axis the segment top is the rounded coordinate of the
                        // scaled sum, and stackCoord decreases by the height. On a reversed axis,
                        // segments grow from stackCoord toward larger coordinates.
                        y = (int)(axisY.umqea(scaledSum, axisStart, axisEnd) + 0.5f);
                        height = (int)(stackCoord - y + 1f);
                        stackCoord -= height;
                    }
                    else
                    {
                        y = stackCoord;
                        height = (int)(axisY.umqea(scaledSum, axisStart, axisEnd) - y + 1.5f);
                        stackCoord += height;
                    }

                    rectangle = new RectangleRD(x, y, barWidth, height);
                    group.yvjxg[l].nvjuu.phitv.Add(rectangle);
                    group.yvjxg[l].nvjuu.phitw.Add(value);
                    group.yvjxg[l].nvjuu.phity.Add(group.yvjxf[l]);
                }
            }

            groupIndex++;
        }
    }

    /// <summary>
    /// Sets each group's center X (yvjxh) for the current grouping mode. It returns the per-group
    /// width used by the index modes, or -1 for ByLocation and when groupCount is zero or less. A
    /// given segment supplies the right edge and the ByLocation mapping.
    /// </summary>
    private int qbtxy(AxisX axisX, int groupCount, List<tcwzk> groups, tcxab segment = null)
    {
        var result = -1;
        // The right edge from which the reversed index modes count leftward; a segment's own right
        // edge replaces it.
        var rightEdge = oapci - m_viewXY.m_iMarginRight;
        if (segment != null)
        {
            rightEdge = (int)segment.esqoo.Right;
        }

        Comparison<tcwzk> comparison;
        switch (m_viewXY.m_barViewOptions.m_enumGrouping)
        {
            case BarsGrouping.ByLocation:
                // Sorts the list in place with qbuhb, so callers see the groups reordered. Each
                // group's yvjxd is then mapped through the axis, using the segment's bounds when
                // one is given, and rounded to an int.
                comparison = qbuhb;
                groups.Sort(comparison);
                if (segment != null)
                {
                    var scaleValue = axisX.nvkuc.vumtb.wpasf;
                    for (var j = 0; j < groupCount; j++)
                    {
                        groups[j].yvjxh = MathRoutines.RoundToInt(axisX.ctlmk(segment.esqoj, axisX.rimyb(segment.esqoj), axisX.rimyb(segment.esqok), groups[j].yvjxd, scaleValue, segment.esqoo.Width, segment.esqoo.Left, segment.esqoo.Right));
                    }
                }
                else
                {
                    for (var k = 0; k < groupCount; k++)
                    {
                        groups[k].yvjxh = MathRoutines.RoundToInt(axisX.ctlmj(groups[k].yvjxd, false, null));
                    }
                }

                break;

            case BarsGrouping.ByIndex:
            {
                if (groupCount <= 0)
                {
                    break;
                }

                // Divides the width between the margins into equal slices. oapci 1000 with margins
                // 50 and 50 and 3 groups gives 300 and centers 200, 500 and 800, or 800, 500 and
                // 200 when reversed without a segment. The slice width ignores the segment even
                // when reversed positions start from its right edge.
                result = (oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) / groupCount;
                for (var i = 0; i < groupCount; i++)
                {
                    if (axisX.m_bReversed)
                    {
                        groups[i].yvjxh = (rightEdge - (i * result)) - (result / 2);
                    }
                    else
                    {
                        groups[i].yvjxh = m_viewXY.m_iMarginLeft + (i * result) + (result / 2);
                    }
                }

                break;
            }

            case BarsGrouping.ByIndexFitWidth:
            {
                if (groupCount <= 0)
                {
                    break;
                }

                // The width between the margins, minus the gaps between groups and the two side
                // margins, is split evenly and reduced by one. With oapci 1000, margins 50 and 50,
                // group distance 10, side margins 20 and 3 groups: (900 - 20 - 40) / 3 - 1 = 279.
                result = (((((oapci - m_viewXY.m_iMarginLeft) - m_viewXY.m_iMarginRight) - (m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1))) - (m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2)) / groupCount) - 1;
                var position = m_viewXY.m_iMarginLeft + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                if (axisX.m_bReversed)
                {
                    position = rightEdge - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                }

                // Each step moves by the width plus the group distance plus one, which gives back
                // the pixel subtracted above. Continuing the example, forward centers from 70 fall
                // at 209, 499 and 789; reversed centers from 930 fall at 791, 501 and 211.
                for (var l = 0; l < groupCount; l++)
                {
                    if (axisX.m_bReversed)
                    {
                        groups[l].yvjxh = position - (result / 2);
                        position -= result + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                    }
                    else
                    {
                        groups[l].yvjxh = position + (result / 2);
                        position += result + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                    }
                }

                break;
            }
        }

        return result;
    }
}
