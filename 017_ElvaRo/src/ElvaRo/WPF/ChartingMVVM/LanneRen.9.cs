/*
 * Computes how parts of the chart look and where they go. One method gives all six walls of a 3D
 * view a shared material and grid-strip colours, one places a possibly rotated label relative to
 * its anchor, and the rest turn bar groups into clipped screen rectangles. For bars,
 * CalculateGroupCenters writes each group's centre pixel into mtwue and returns a group width.
 * CalculateBarRectangles takes that width and, for each group, calls the side-by-side, stacked or
 * stretched-stack layout chosen by the stacking option. Those layouts read mtwue, so the centres
 * have to be set first; each maps values to pixels with the Y axis's mucxg, cuts rectangles to the
 * vertical range 0 … mturb and appends them to the parallel lists in each bar's mtzpf.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Data.ChartValueProcessing;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries;
using ElvaRo.WPF.ChartingMVVM.SeriesXY.LineSeriesCursors;
using ElvaRo.WPF.ChartingMVVM.SeriesXY.RangeSeries;
using ElvaRo.WPF.ChartingMVVM.SeriesXY.RectSeries;
using ElvaRo.WPF.ChartingMVVM.SeriesXY.Sweeping;
using ElvaRo.WPF.ChartingMVVM.UserInterface;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : ContentControl, System.Windows.IWeakEventListener, ElvaRo.WPF.ChartingMVVM.IChartNode, ElvaRo.WPF.ChartingMVVM.IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Gives every wall of the 3D view the same ambient, diffuse, emissive and specular colour
        /// and specular power, and hands the two strip colours to each wall's own two axes.
        /// SetCurrentValue changes the effective value without replacing a binding or other value
        /// source, as WPF defines it.
        /// </summary>
        internal void SetWallColors(ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D view, System.Windows.Media.Color ambientColor, System.Windows.Media.Color diffuseColor, System.Windows.Media.Color emissiveColor, System.Windows.Media.Color specularColor, float specularPower, System.Windows.Media.Color gridStripColorFirst, System.Windows.Media.Color gridStripColorSecond)
        {
            view.m_wallBack.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallBack.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallBack.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallBack.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            // SpecularPowerProperty takes a double, so the float argument is widened here and for
            // each wall below.
            view.m_wallBack.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            // On the XY walls (back and front) the first strip colour goes to X and the second to
            // Y.
            view.m_wallBack.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXY.GridStripColorYProperty, gridStripColorSecond.ToCurrentPlat());
            view.m_wallBack.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXY.GridStripColorXProperty, gridStripColorFirst.ToCurrentPlat());

            view.m_wallFront.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            view.m_wallFront.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXY.GridStripColorYProperty, gridStripColorSecond.ToCurrentPlat());
            view.m_wallFront.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXY.GridStripColorXProperty, gridStripColorFirst.ToCurrentPlat());

            view.m_wallLeft.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            // On the YZ walls (left and right) the first colour goes to Y and the second to Z, so
            // which axis gets "first" depends on the wall's orientation.
            view.m_wallLeft.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallYZ.GridStripColorZProperty, gridStripColorSecond.ToCurrentPlat());
            view.m_wallLeft.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallYZ.GridStripColorYProperty, gridStripColorFirst.ToCurrentPlat());

            view.m_wallRight.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            view.m_wallRight.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallYZ.GridStripColorZProperty, gridStripColorSecond.ToCurrentPlat());
            view.m_wallRight.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallYZ.GridStripColorYProperty, gridStripColorFirst.ToCurrentPlat());

            view.m_wallTop.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            // On the XZ walls (top and bottom) the first colour goes to X and the second to Z.
            view.m_wallTop.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXZ.GridStripColorZProperty, gridStripColorSecond.ToCurrentPlat());
            view.m_wallTop.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXZ.GridStripColorXProperty, gridStripColorFirst.ToCurrentPlat());

            view.m_wallBottom.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            view.m_wallBottom.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXZ.GridStripColorZProperty, gridStripColorSecond.ToCurrentPlat());
            view.m_wallBottom.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Views.View3D.WallXZ.GridStripColorXProperty, gridStripColorFirst.ToCurrentPlat());
        }

        /// <summary>
        /// Returns the anchor mtsnv shifted by the label's size according to the alignment values
        /// mtsnx (horizontal) and mtsny (vertical). When the rotation mtsnz is not zero, the shift
        /// uses the axis-aligned box around the rotated label instead of its plain width and
        /// height.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat GetLabelPosition(global::jjkoa label, LanneRen.wjugf measure)
        {
            // The measured size is cached in mtsoa: the measure delegate runs only while mtsoa
            // still equals RectangleRD.Empty, and later calls reuse the stored size.
            if (label.mtsoa == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
            {
                label.mtsoa = measure.Invoke(label.mtsnq, label.mtsaa);
            }
            ElvaRo.RenderingDefinitions.PointFloat position;
            // Unrotated path: mtrvw moves the point back by half the size and mtrvx forward by
            // half; any other value leaves that coordinate at the anchor. For example, width 40
            // with mtsnx equal to mtrvw gives X − 20.
            if (label.mtsnz == 0.0)
            {
                position = new ElvaRo.RenderingDefinitions.PointFloat(label.mtsnv.X, label.mtsnv.Y);
                if (label.mtsnx == global::jjkmq.mtrvw)
                {
                    position.X -= label.mtsoa.Width / 2f;
                }
                else if (label.mtsnx == global::jjkmq.mtrvx)
                {
                    position.X += label.mtsoa.Width / 2f;
                }
                if (label.mtsny == global::jjkmq.mtrvw)
                {
                    position.Y -= label.mtsoa.Height / 2f;
                }
                else if (label.mtsny == global::jjkmq.mtrvx)
                {
                    position.Y += label.mtsoa.Height / 2f;
                }
                return position;
            }
            // Rotated path: the four corners of the label box are built around the origin,
            // rotated, and then scanned for their extremes to get the extent of the rotated box.
            float width = label.mtsoa.Width;
            float height = label.mtsoa.Height;
            // The angle is multiplied by π/180 to give the radians RotationZ expects, and is
            // negated before use.
            SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(-(float)(0.017453292519943295 * label.mtsnz));
            int cornerCount = 4;
            SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
            corners[0].X = -width / 2f;
            corners[0].Y = -height / 2f;
            corners[1].X = width / 2f;
            corners[1].Y = -height / 2f;
            corners[2].X = width / 2f;
            corners[2].Y = height / 2f;
            corners[3].X = -width / 2f;
            corners[3].Y = height / 2f;
            // The same array serves as input and output, so the corners are rotated in place.
            SharpDX.Vector2.TransformCoordinate(corners, ref rotation, corners);
            // The extremes start at the opposite float limits, so the first corner always replaces
            // them.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;
            float offsetX, offsetY;
            for (int index = 0; index < cornerCount; index++)
            {
                if (corners[index].X > maxX)
                {
                    maxX = corners[index].X;
                }
                if (corners[index].X < minX)
                {
                    minX = corners[index].X;
                }
                if (corners[index].Y > maxY)
                {
                    maxY = corners[index].Y;
                }
                if (corners[index].Y < minY)
                {
                    minY = corners[index].Y;
                }
            }
            // The offsets match the unrotated case: mtrvw shifts by −maxX or −maxY, and mtrvx by
            // −minX or −minY. For example, a 40×10 label rotated 90° has corners at about X ±5 and
            // Y ±20, so mtrvw on X gives offsetX −5 and mtrvx on Y gives offsetY +20. At angle 0
            // this equals the ±half-size shift of the unrotated path.
            offsetX = 0f;
            offsetY = 0f;
            if (label.mtsnx == global::jjkmq.mtrvw)
            {
                offsetX = -maxX;
            }
            else if (label.mtsnx == global::jjkmq.mtrvx)
            {
                offsetX = -minX;
            }
            if (label.mtsny == global::jjkmq.mtrvw)
            {
                offsetY = -maxY;
            }
            else if (label.mtsny == global::jjkmq.mtrvx)
            {
                offsetY = -minY;
            }
            return new ElvaRo.RenderingDefinitions.PointFloat(label.mtsnv.X + offsetX, label.mtsnv.Y + offsetY);
        }

        /// <summary>
        /// Cuts a rectangle to the vertical range 0 … mturb. A rectangle starting above 0 is moved
        /// to Y = 0 and shortened so its bottom stays in place; for example, Y −10 with height 30
        /// becomes Y 0 with height 20. Both inner branches give that result, since Bottom is Top +
        /// Height.
        /// </summary>
        void ClipRectVertically(ref ElvaRo.RenderingDefinitions.RectangleRD rect)
        {
            if (rect.Top < 0f)
            {
                if (rect.Bottom < this.mturb)
                {
                    rect.Height = rect.Bottom;
                    rect.Y = 0f;
                }
                else
                {
                    rect.Height += rect.Top;
                    rect.Y = 0f;
                }
            }
            // After the top adjustment, a bottom lying beyond mturb makes Height equal to mturb.
            if (this.mturb < rect.Bottom)
            {
                rect.Height = (float)this.mturb;
            }
        }

        /// <summary>
        /// Lays out the bars of the first groupCount groups, choosing the layout method from the
        /// stacking option. Each called method appends the bars' rectangles to their mtzpf lists.
        /// </summary>
        void CalculateBarRectangles(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, float rangeStart, float rangeEnd, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY, int groupWidth, int groupCount, float baseCoord, System.Collections.Generic.List<global::jjkuc> groups)
        {
            int barWidth = 0;
            ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping grouping = this.m_viewXY.m_barViewOptions.m_enumGrouping;
            ElvaRo.WPF.ChartingMVVM.UserInterface.BarsStacking stacking;
            // Only for ByIndexFitWidth is a common bar width derived from the first group: the
            // group width minus the gaps between its bars, divided evenly using integer division.
            // For example, groupWidth 100 with 3 bars and spacing 5 gives (100 − 10) / 3 = 30, and
            // mtwuf becomes 90. In that mode groups needs a first entry with at least one bar, or
            // the indexing or the division throws. For other groupings barWidth stays 0 and the
            // side-by-side layout uses each bar's own thickness.
            if (grouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.ByIndexFitWidth)
            {
                global::jjkuc firstGroup = groups[0];
                int barCount = firstGroup.mtwud.Count;
                barWidth = (groupWidth - (barCount - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / barCount;
                // Only the first group's mtwuf is updated here.
                firstGroup.mtwuf = barWidth * barCount;
            }
            stacking = this.m_viewXY.m_barViewOptions.m_enumStacking;
            for (int index = 0; index < groupCount; index++)
            {
                global::jjkuc group = groups[index];
                // A stacking value outside the three handled cases produces no rectangles for the
                // group.
                switch (stacking)
                {
                    case ElvaRo.WPF.ChartingMVVM.UserInterface.BarsStacking.None:
                        this.CalculateSideBySideBars(axisX, rangeStart, rangeEnd, axisY, barWidth, baseCoord, group, grouping);
                        continue;
                    case ElvaRo.WPF.ChartingMVVM.UserInterface.BarsStacking.Stack:
                        this.CalculateStackedBars(axisX, rangeStart, rangeEnd, axisY, groupWidth, baseCoord, group);
                        continue;
                    case ElvaRo.WPF.ChartingMVVM.UserInterface.BarsStacking.StackStretchToSum:
                        this.CalculateStretchedStackBars(axisX, rangeStart, rangeEnd, axisY, groupWidth, baseCoord, group);
                        continue;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Stacks one group's bars so that the running total of absolute deviations from each bar's
        /// base level is rescaled by m_dStackSum / mtwug before it is mapped to pixels. stackPos
        /// carries the edge where the previous bar ended, so each bar starts there.
        /// </summary>
        void CalculateStretchedStackBars(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, float rangeStart, float rangeEnd, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY, int groupWidth, float baseCoord, global::jjkuc group)
        {
            // The stack begins one pixel beyond baseCoord, passed through mtwlg. A reversed Y axis
            // takes that pixel away again.
            float stackPos = (float)MathRoutines.mtwlg(baseCoord + 1f);
            if (axisY.m_bReversed)
            {
                stackPos -= 1f;
            }
            double scaledSum = 0.0;
            double sum = 0.0;
            {
                float height, top;
                for (int index = 0; index < group.mtwud.Count; index++)
                {
                    float left, width;
                    // With ByIndexFitWidth every bar spans the whole group width around the centre
                    // mtwue; otherwise it uses the bar's own thickness. A reversed X axis moves
                    // the left edge by one pixel: to the left in the fit-width case, and to the
                    // right for thickness-based bars because of the "− 1f" inside the truncation.
                    if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                    {
                        left = (float)group.mtwue - (int)(groupWidth / 2f);
                        if (axisX.m_bReversed)
                        {
                            left -= 1f;
                        }
                        width = groupWidth;
                    }
                    else
                    {
                        if (axisX.m_bReversed)
                        {
                            left = (float)group.mtwue - (int)(group.mtwud[index].m_iBarThickness / 2f - 1f);
                        }
                        else
                        {
                            left = (float)group.mtwue - (int)(group.mtwud[index].m_iBarThickness / 2f);
                        }
                        width = group.mtwud[index].m_iBarThickness;
                    }
                    // The deviation is made positive, so deviations below and above the base level
                    // both grow the stack in the same direction; for example, Value 3 with base
                    // level 5 adds 2.
                    double value = group.mtwub[index].Value - group.mtwud[index].m_dBaseLevel;
                    if (value < 0.0)
                    {
                        value = -value;
                    }
                    sum += value;
                    // A divisor mtwug at or below double.Epsilon would blow up the division, so
                    // scaledSum becomes 0 and the bar maps to the pixel of 0. Otherwise, with
                    // m_dStackSum 100, mtwug 50 and values 10 then 15, the running sums 10 and 25
                    // give scaledSum 20 and 50.
                    if (group.mtwug <= double.Epsilon)
                    {
                        scaledSum = 0.0;
                    }
                    else
                    {
                        scaledSum = sum * this.m_viewXY.m_barViewOptions.m_dStackSum / group.mtwug;
                    }
                    ElvaRo.RenderingDefinitions.RectangleRD rect;
                    // Normal Y axis: the bar's bottom is stackPos and its top is the pixel for
                    // scaledSum plus half a pixel, passed through mtwlg. The next bar's bottom
                    // becomes this top.
                    if (!axisY.m_bReversed)
                    {
                        float bottom = stackPos;
                        top = (float)MathRoutines.mtwlg((float)axisY.mucxg(scaledSum, rangeStart, rangeEnd) + 0.5f);
                        height = (float)MathRoutines.mtwlg(bottom - top + 1f);
                        // A bar leaving 0 … mturb is cut back: if it spans the whole range it
                        // becomes 0 to mturb, if it sticks out past 0 it keeps only 0 to its
                        // bottom, and if it sticks out past mturb it keeps only its top to mturb.
                        // Bars matching none of these cases pass unchanged and are filtered below.
                        if (!(0f <= bottom) || !(0f <= top) || !(bottom <= this.mturb))
                        {
                            if (top <= 0f && (float)this.mturb <= bottom)
                            {
                                top = 0f;
                                height = (float)this.mturb;
                            }
                            else if (top <= 0f && 0f <= bottom && bottom <= (float)this.mturb)
                            {
                                top = 0f;
                                height = bottom;
                            }
                            else if (0f <= top && top < (float)this.mturb && (float)this.mturb < bottom)
                            {
                                height = (float)this.mturb - top;
                            }
                        }
                        stackPos = top;
                    }
                    else
                    {
                        // Reversed Y axis: the bar runs from stackPos to the pixel for scaledSum,
                        // and stackPos moves on by the possibly cut height. Cutting at 0 also
                        // resets stackPos to 0, so the next bar continues from the visible edge.
                        top = stackPos;
                        float end = (float)MathRoutines.mtwlg((float)axisY.mucxg(scaledSum, rangeStart, rangeEnd));
                        height = end - top;
                        if (!(0f <= top) || !(end <= (float)this.mturb))
                        {
                            if (top <= 0f && (float)this.mturb <= end)
                            {
                                top = 0f;
                                height = (float)this.mturb;
                                stackPos = 0f;
                            }
                            else if (top <= 0f && 0f < end && end <= (float)this.mturb)
                            {
                                top = 0f;
                                height = end;
                                stackPos = 0f;
                            }
                            else if (0f <= top && top < (float)this.mturb && (float)this.mturb < end)
                            {
                                stackPos = top;
                                height = (float)this.mturb - top;
                            }
                        }
                        stackPos += height;
                    }
                    // Only rectangles that overlap 0 … mturb are stored. Each stored bar adds one
                    // entry to each of three parallel lists in mtzpf: the cut rectangle, the
                    // absolute value and the matching mtwuc item, so the same index refers to the
                    // same bar in all three.
                    if (!(top + height < 0f) && !((float)this.mturb <= top))
                    {
                        rect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
                        this.ClipRectVertically(ref rect);
                        group.mtwud[index].mtzpf.mtwys.Add(rect);
                        group.mtwud[index].mtzpf.mtwyt.Add(value);
                        group.mtwud[index].mtzpf.mtwyv.Add(group.mtwuc[index]);
                    }
                }
            }
        }

        /// <summary>
        /// Stacks one group's bars with negative and non-negative deviations from the base level
        /// kept in two separate stacks, each with its own running sum and pixel edge, both starting
        /// at baseCoord after mtwlg. The signed deviation is stored, unlike the stretched layout,
        /// which stores absolute values.
        /// </summary>
        void CalculateStackedBars(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, float rangeStart, float rangeEnd, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY, int groupWidth, float baseCoord, global::jjkuc group)
        {
            float positivePos = (float)MathRoutines.mtwlg(baseCoord);
            float negativePos = (float)MathRoutines.mtwlg(baseCoord);
            double positiveSum = 0.0;
            double negativeSum = 0.0;
            for (int index = 0; index < group.mtwud.Count; index++)
            {
                float width, left;
                // Uses the same horizontal placement as the stretched layout, except that the
                // fit-width left edge is not truncated to a whole pixel.
                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                {
                    left = group.mtwue - (float)groupWidth / 2f;
                    if (axisX.m_bReversed)
                    {
                        left -= 1f;
                    }
                    width = groupWidth;
                }
                else
                {
                    if (axisX.m_bReversed)
                    {
                        left = group.mtwue - (int)(group.mtwud[index].m_iBarThickness / 2f - 1f);
                    }
                    else
                    {
                        left = group.mtwue - (int)(group.mtwud[index].m_iBarThickness / 2f);
                    }
                    width = group.mtwud[index].m_iBarThickness;
                }
                double value = group.mtwub[index].Value - group.mtwud[index].m_dBaseLevel;
                ElvaRo.RenderingDefinitions.RectangleRD rect;
                // The sign of the deviation chooses the stack; a deviation of exactly 0 goes to
                // the non-negative stack.
                if (value < 0.0)
                {
                    negativeSum += value;
                    float top, height;
                    float negativeCoord = axisY.mucxg(negativeSum, rangeStart, rangeEnd);
                    // Normal Y axis: a negative bar hangs from negativePos to the pixel for
                    // negativeSum, and negativePos advances by the height so the next negative bar
                    // starts where this one ends. The other branches cut the bar at 0 or mturb.
                    if (!axisY.m_bReversed)
                    {
                        top = negativePos;
                        height = (float)MathRoutines.mtwlg((float)negativeCoord - top + 1f);
                        float bottom = negativeCoord;
                        if (!(0f <= top) || !(bottom <= (float)this.mturb))
                        {
                            if (top <= 0f && (float)this.mturb <= bottom)
                            {
                                top = 0f;
                                height = (float)this.mturb;
                            }
                            else if (top <= 0f && bottom <= (float)this.mturb)
                            {
                                top = 0f;
                                height = negativeCoord;
                            }
                            else
                            {
                                height = (float)this.mturb;
                            }
                        }
                        negativePos += height;
                    }
                    else
                    {
                        // Reversed Y axis: a negative bar spans from the pixel for negativeSum to
                        // negativePos. negativePos then moves back by the height, or is set to the
                        // edge where the bar was cut.
                        top = (float)MathRoutines.mtwlg((float)negativeCoord);
                        height = (float)MathRoutines.mtwlg(negativePos - top + 1f);
                        float start = negativePos;
                        if (0f <= top && start <= (float)this.mturb)
                        {
                            negativePos -= height;
                        }
                        else if (top <= 0f && (float)this.mturb <= start)
                        {
                            top = 0f;
                            height = (float)this.mturb;
                            negativePos = 0f;
                        }
                        else if (top <= 0f && start <= (float)this.mturb)
                        {
                            top = 0f;
                            height = start;
                            negativePos = 0f;
                        }
                        else
                        {
                            height = (float)this.mturb - top;
                            negativePos = top;
                        }
                    }
                    rect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
                }
                else
                {
                    positiveSum += value;
                    float top, height;
                    float positiveCoord = axisY.mucxg(positiveSum, rangeStart, rangeEnd);
                    // Normal Y axis: the top sits half a pixel before the pixel for positiveSum,
                    // and positivePos moves back by the height, so the next non-negative bar sits
                    // on top of this one. The remaining branches cut the bar to 0 … mturb and set
                    // positivePos to the cut edge.
                    if (!axisY.m_bReversed)
                    {
                        top = (float)positiveCoord - 0.5f;
                        height = (float)MathRoutines.mtwlg(positivePos - top + 1f);
                        if (0f <= top && positivePos <= (float)this.mturb)
                        {
                            positivePos -= height;
                        }
                        else if (top <= 0f && (float)this.mturb <= positivePos)
                        {
                            top = 0f;
                            height = (float)this.mturb;
                            positivePos = 0f;
                        }
                        else if (top <= 0f && positivePos <= (float)this.mturb)
                        {
                            height = positivePos;
                            top = 0f;
                            positivePos = 0f;
                        }
                        else
                        {
                            height = (float)this.mturb - top;
                            positivePos = top;
                        }
                    }
                    else
                    {
                        // Reversed Y axis: the bar runs from positivePos to the pixel for
                        // positiveSum, and positivePos then moves on by the height.
                        top = positivePos;
                        height = (float)MathRoutines.mtwlg((float)axisY.mucxg(positiveSum, rangeStart, rangeEnd) - top + 1f);
                        float end = top + height;
                        if (!(0f <= top) || !(end <= (float)this.mturb))
                        {
                            if (top <= 0f && (float)this.mturb <= end)
                            {
                                top = 0f;
                                height = (float)this.mturb;
                            }
                            else if (top <= 0f && 0f <= end && end <= (float)this.mturb)
                            {
                                top = 0f;
                                height = positiveCoord;
                                positivePos = 0f;
                            }
                            else if (0f <= top && top <= (float)this.mturb && (float)this.mturb <= end)
                            {
                                height = (float)this.mturb;
                            }
                            else if (top < 0f)
                            {
                                top = (float)-this.mturb;
                                height = 1f;
                                positivePos = top;
                            }
                            else
                            {
                                top = (float)this.mturb;
                                height = 1f;
                                positivePos = (float)this.mturb;
                            }
                        }
                        positivePos += height;
                    }
                    rect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
                }
                // A rectangle is kept only if it still touches 0 … mturb; it is then cut and
                // stored in the three parallel lists as in the other layouts.
                if (!(rect.Bottom < 0f) && !((float)this.mturb < rect.Top))
                {
                    this.ClipRectVertically(ref rect);
                    group.mtwud[index].mtzpf.mtwys.Add(rect);
                    group.mtwud[index].mtzpf.mtwyt.Add(value);
                    group.mtwud[index].mtzpf.mtwyv.Add(group.mtwuc[index]);
                }
            }
        }

        /// <summary>
        /// Places one group's bars next to each other around the centre mtwue, each reaching from
        /// its base coordinate to the pixel of its value. Returns the left edge reached after the
        /// last bar processed.
        /// </summary>
        float CalculateSideBySideBars(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, float rangeStart, float rangeEnd, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY, int barWidth, float baseCoord, global::jjkuc group, ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping grouping)
        {
            float left, width;
            int count = group.mtwud.Count;
            // Fit-width start, non-reversed: centre minus half the total of bar widths and gaps,
            // using integer division. For example, centre 200, 3 bars of 30 and spacing 5 give a
            // total of 100, so left edges fall at 150, 185 and 220.
            if (grouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.ByIndexFitWidth)
            {
                if (axisX.m_bReversed)
                {
                    // Reversed: starts with the rightmost bar at centre + 50 − 30 = 220 in the
                    // same example, then steps left to 185 and 150.
                    left = group.mtwue + (count * barWidth + (count - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - barWidth;
                }
                else
                {
                    left = group.mtwue - (count * barWidth + (count - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                }
            }
            else if (axisX.m_bReversed)
            {
                // Other groupings centre on mtwuf plus the gaps. With a reversed X axis the start
                // is the right edge, and each bar subtracts its own thickness before it is placed.
                left = group.mtwue + (group.mtwuf + (count - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
            }
            else
            {
                left = group.mtwue - (group.mtwuf + (count - 1) * this.m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
            }
            // With m_bBaseLevelKeepAxisAtMinimum every bar starts at the pixel of the axis
            // minimum; otherwise each bar uses the pixel of its own base level. The incoming
            // baseCoord is replaced in both cases.
            float minimumCoord = baseCoord;
            if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
            {
                minimumCoord = axisY.mucxg(axisY.m_dMinimum, rangeStart, rangeEnd);
            }
            for (int index = 0; index < count; index++)
            {
                if (this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                {
                    baseCoord = minimumCoord;
                }
                else
                {
                    baseCoord = axisY.mucxg((double)group.mtwud[index].m_dBaseLevel, rangeStart, rangeEnd);
                }
                // Both the base pixel and the value pixel go through mtsfz with the bounds −50 and
                // mturb + 50 before top and height are worked out.
                baseCoord = MathRoutines.mtsfz<float>(baseCoord, -50f, mturb + 50);
                // Here the base level is added to Value, and that sum is both mapped to a pixel
                // and stored.
                double value = group.mtwub[index].Value + (double)group.mtwud[index].m_dBaseLevel;
                float valueCoord = axisY.mucxg(value, rangeStart, rangeEnd);
                valueCoord = MathRoutines.mtsfz<float>(valueCoord, -50f, mturb + 50);
                if (this.m_viewXY.m_barViewOptions.m_enumGrouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.ByIndexFitWidth)
                {
                    width = barWidth;
                }
                else
                {
                    width = group.mtwud[index].m_iBarThickness;
                    if (axisX.m_bReversed)
                    {
                        left -= (float)width;
                    }
                }
                float top, height;
                // For example, base 100 and value pixel 300 give top 99.5 and height 201, while
                // base 300 and value pixel 100 give top 99.5 and height 201.5.
                if (valueCoord > baseCoord)
                {
                    top = baseCoord - 0.5f;
                    height = valueCoord - baseCoord + 1f;
                }
                else
                {
                    top = valueCoord - 0.5f;
                    height = baseCoord - valueCoord + 1f + 0.5f;
                }
                // A raw Value of exactly 0 gives a zero-height bar unless bars are kept at the
                // axis minimum.
                if (group.mtwub[index].Value == 0.0 && !this.m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                {
                    height = 0f;
                }
                ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(left, top, width, height);
                // Non-reversed bars advance right by width plus spacing. Reversed fit-width bars
                // move left by spacing plus barWidth. Other reversed bars move left by the spacing
                // here and by the next bar's thickness at the top of the loop.
                if (axisX.m_bReversed)
                {
                    left -= (float)this.m_viewXY.m_barViewOptions.m_iBarSpacing;
                    if (this.m_viewXY.m_barViewOptions.m_enumGrouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.ByIndexFitWidth)
                    {
                        left -= (float)barWidth;
                    }
                }
                else
                {
                    left += (float)this.m_viewXY.m_barViewOptions.m_iBarSpacing + (float)width;
                }
                // A bar without mtzpf ends the loop, so it and all later bars of the group get no
                // rectangle; left has already moved past it.
                if (group.mtwud[index].mtzpf == null)
                {
                    break;
                }
                if (!(rect.Bottom < 0f) && !((float)this.mturb < rect.Top))
                {
                    this.ClipRectVertically(ref rect);
                    group.mtwud[index].mtzpf.mtwys.Add(rect);
                    group.mtwud[index].mtzpf.mtwyt.Add(value);
                    group.mtwud[index].mtzpf.mtwyv.Add(group.mtwuc[index]);
                }
            }
            return left;
        }

        /// <summary>
        /// Writes each group's centre pixel into mtwue according to the grouping mode and returns
        /// the shared group width. It returns −1 for ByLocation, when there are no groups, or for
        /// any other mode. The right edge is mturc minus the right margin, or the segment's right
        /// edge when a segment is given.
        /// </summary>
        int CalculateGroupCenters(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, int groupCount, List<global::jjkuc> groups, global::jjkut segment = null)
        {
            int groupWidth = -1;
            int right = this.mturc - this.m_viewXY.m_iMarginRight;
            if (segment != null)
            {
                right = (int)segment.mtwyo.Right;
            }
            if (this.m_viewXY.m_barViewOptions.m_enumGrouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.ByLocation)
            {
                // ByLocation: groups are sorted with mtvso, and each group's mtwua is converted to
                // a pixel by the X axis. With a segment, muddv does the conversion using the
                // segment's bounds and the axis's mtwyk scale.
                Comparison<global::jjkuc> comparison = new Comparison<global::jjkuc>(mtvso);
                groups.Sort(comparison);
                if (segment != null)
                {
                    double scale = axisX.mudcu.mtwyb.mtwyk;
                    for (int index = 0; index < groupCount; index++)
                    {
                        groups[index].mtwue = MathRoutines.RoundToInt(axisX.muddv(segment.mtsha, axisX.muctq((double)segment.mtsha), axisX.muctq((double)segment.mtshb), (double)groups[index].mtwua, scale, segment.mtwyo.Width, segment.mtwyo.Left, segment.mtwyo.Right));
                    }
                }
                else
                {
                    for (int index = 0; index < groupCount; index++)
                    {
                        groups[index].mtwue = MathRoutines.RoundToInt(axisX.mtyav((double)groups[index].mtwua, false, null));
                    }
                }
            }
            else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.None)
            {
                // None: the width between the margins is split into equal slots using integer
                // division; the groupCount check avoids dividing by zero. For example, mturc 500,
                // margins 50 and 50 and 4 groups give width 100 and centres 100, 200, 300, 400. A
                // reversed X axis with right 450 gives 400, 300, 200, 100.
                if (groupCount > 0)
                {
                    groupWidth = (this.mturc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight) / groupCount;
                    for (int index = 0; index < groupCount; index++)
                    {
                        if (axisX.m_bReversed)
                        {
                            groups[index].mtwue = right - index * groupWidth - groupWidth / 2;
                        }
                        else
                        {
                            groups[index].mtwue = this.m_viewXY.m_iMarginLeft + index * groupWidth + groupWidth / 2;
                        }
                    }
                }
            }
            else if (this.m_viewXY.m_barViewOptions.m_enumGrouping == ElvaRo.WPF.ChartingMVVM.UserInterface.BarsGrouping.ByIndexFitWidth && groupCount > 0)
            {
                // ByIndexFitWidth: group distances and two side margins are taken off, the rest is
                // divided among the groups, and one more pixel is removed; each step advances by
                // width + distance + 1. For example, mturc 500, margins 50 and 50, distance 10,
                // side margins 5 and 3 groups give (500 − 100 − 20 − 10) / 3 − 1 = 122, with
                // centres 116, 249 and 382.
                groupWidth = (this.mturc - this.m_viewXY.m_iMarginLeft - this.m_viewXY.m_iMarginRight - this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1) - this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / groupCount - 1;
                int position = this.m_viewXY.m_iMarginLeft + this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                if (axisX.m_bReversed)
                {
                    position = right - this.m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                }
                for (int index = 0; index < groupCount; index++)
                {
                    if (axisX.m_bReversed)
                    {
                        groups[index].mtwue = position - groupWidth / 2;
                        position -= groupWidth + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                    }
                    else
                    {
                        groups[index].mtwue = position + groupWidth / 2;
                        position += groupWidth + this.m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                    }
                }
            }
            return groupWidth;
        }

        /// <summary>
        /// Limits a rectangle horizontally. A left edge before −mturc becomes −mturc, and the width
        /// is reduced by the size of the negative Left; for example, Left −700, width 1000 and
        /// mturc 500 give X −500 and width 300.
        /// </summary>
        void ClipRectHorizontally(ref ElvaRo.RenderingDefinitions.RectangleRD rect)
        {
            if (rect.Left < -this.mturc)
            {
                rect.Width += rect.Left;
                rect.X = -this.mturc;
            }
            // When the right edge passes twice mturb and its excess over mturb is at least mturc,
            // the width becomes mturc.
            if (this.mturb * 2 < rect.Right)
            {
                float overflow = (float)rect.Right - this.mturb;
                if (this.mturc <= overflow)
                {
                    rect.Width = this.mturc;
                }
            }
        }
    }
}
