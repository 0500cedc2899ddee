/*
 * Lays out and styles parts of the chart: it sets one shared material and strip colouring on the
 * six walls of a 3D view, works out where a possibly rotated text label is anchored, and computes
 * bar geometry for the XY view. The bar layout runs in two steps. CalculateBarGroupCenters gives
 * each BarGroupData an m_iCenterCoord and returns the group width for the index groupings.
 * CalculateBarRectangles reads those centres and that width, then appends one rectangle, one value
 * and one data index per bar to the series' m_barRenderingData. The centres must therefore be set
 * before the rectangles are built.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Gives all six walls of the 3D view the same ambient, diffuse, emissive and specular
        /// colours and specular power, plus the two grid strip colours. Each colour is converted
        /// with ToCurrentPlat before it is stored. Walls are handled in pairs by orientation (XY
        /// back/front, YZ left/right, XZ top/bottom), because each orientation exposes different
        /// strip-colour properties.
        /// </summary>
        internal void ApplyWallMaterials(Views.View3D.View3D view, System.Windows.Media.Color ambientColor, System.Windows.Media.Color diffuseColor, System.Windows.Media.Color emissiveColor, System.Windows.Media.Color specularColor, float specularPower, System.Windows.Media.Color primaryStripColor, System.Windows.Media.Color secondaryStripColor)
        {
            // SetCurrentValue changes the effective value without replacing the property's value
            // source, so any binding or style on these material properties stays in place.
            view.m_wallBack.m_material.SetCurrentValue(Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallBack.m_material.SetCurrentValue(Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallBack.m_material.SetCurrentValue(Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallBack.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            // specularPower arrives as float and is passed boxed as double for the SpecularPower
            // dependency property.
            view.m_wallBack.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            // On XY walls the secondary colour goes to the Y strips and the primary colour to the
            // X strips. The YZ and XZ walls below follow the same pattern for their own axis
            // pairs.
            view.m_wallBack.SetCurrentValue(Views.View3D.WallXY.GridStripColorYProperty, secondaryStripColor.ToCurrentPlat());
            view.m_wallBack.SetCurrentValue(Views.View3D.WallXY.GridStripColorXProperty, primaryStripColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallFront.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            view.m_wallFront.SetCurrentValue(Views.View3D.WallXY.GridStripColorYProperty, secondaryStripColor.ToCurrentPlat());
            view.m_wallFront.SetCurrentValue(Views.View3D.WallXY.GridStripColorXProperty, primaryStripColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallLeft.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            // YZ walls have no X strips, so the secondary colour goes to Z and the primary colour
            // to Y.
            view.m_wallLeft.SetCurrentValue(Views.View3D.WallYZ.GridStripColorZProperty, secondaryStripColor.ToCurrentPlat());
            view.m_wallLeft.SetCurrentValue(Views.View3D.WallYZ.GridStripColorYProperty, primaryStripColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallRight.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            view.m_wallRight.SetCurrentValue(Views.View3D.WallYZ.GridStripColorZProperty, secondaryStripColor.ToCurrentPlat());
            view.m_wallRight.SetCurrentValue(Views.View3D.WallYZ.GridStripColorYProperty, primaryStripColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallTop.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            // XZ walls have no Y strips, so the secondary colour goes to Z and the primary colour
            // to X.
            view.m_wallTop.SetCurrentValue(Views.View3D.WallXZ.GridStripColorZProperty, secondaryStripColor.ToCurrentPlat());
            view.m_wallTop.SetCurrentValue(Views.View3D.WallXZ.GridStripColorXProperty, primaryStripColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(Views.View3D.Material3D.AmbientColorProperty, ambientColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(Views.View3D.Material3D.DiffuseColorProperty, diffuseColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(Views.View3D.Material3D.EmissiveColorProperty, emissiveColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularColorProperty, specularColor.ToCurrentPlat());
            view.m_wallBottom.m_material.SetCurrentValue(Views.View3D.Material3D.SpecularPowerProperty, (double)specularPower);
            view.m_wallBottom.SetCurrentValue(Views.View3D.WallXZ.GridStripColorZProperty, secondaryStripColor.ToCurrentPlat());
            view.m_wallBottom.SetCurrentValue(Views.View3D.WallXZ.GridStripColorXProperty, primaryStripColor.ToCurrentPlat());
        }
        /// <summary>
        /// Returns where the centre of the label's text box should go so that the text sits at
        /// m_pnLocation with the requested alignment. Near pulls the centre back by the box's
        /// positive extent, Far pushes it forward by the negative extent, and any other alignment
        /// leaves the centre on the location. For rotated text the extents come from the bounding
        /// box of the rotated rectangle, not from the plain width and height.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.PointFloat GetLabelPosition(global::ElvaRo.RenderingDefinitions.BatchTextDrawItem label, LightningChart.TextMeasureHandler measureText)
        {
            // Measures only when no size is stored yet. The result is written into
            // label.m_rectFTextMeasured, so later calls on the same item can reuse it instead of
            // calling measureText again.
            if (label.m_rectFTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
            {
                label.m_rectFTextMeasured = measureText(label.m_strText, label.m_font);
            }
            ElvaRo.RenderingDefinitions.PointFloat position;
            // Unrotated text takes a fast path where the extents are simply half the width and
            // half the height. This gives the same result as the rotated path at angle 0, where
            // maxX equals width / 2.
            if (label.m_dAngle == 0)
            {
                position = new ElvaRo.RenderingDefinitions.PointFloat(label.m_pnLocation.X, label.m_pnLocation.Y);
                // Near moves the centre left by half the width, so the text ends at the location.
                // Far moves it right, so the text starts there. For example, width 40 and location
                // X 100 give 80 for Near and 120 for Far.
                if (label.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    position.X -= label.m_rectFTextMeasured.Width / 2;
                }
                else if (label.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    position.X += label.m_rectFTextMeasured.Width / 2;
                }
                // The vertical alignment applies the same half-height shift on Y.
                if (label.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
                {
                    position.Y -= label.m_rectFTextMeasured.Height / 2;
                }
                else if (label.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
                {
                    position.Y += label.m_rectFTextMeasured.Height / 2;
                }
                return position;
            }
            // Rotated path: builds the text rectangle around the origin, rotates it, and measures
            // how far the rotated shape reaches on each axis.
            float width = label.m_rectFTextMeasured.Width;
            float height = label.m_rectFTextMeasured.Height;
            // Converts the angle from degrees to radians and negates it, so positive m_dAngle
            // rotates in the opposite sense to SharpDX's RotationZ about the Z axis.
            SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(-(float)(System.Math.PI / 180 * label.m_dAngle));
            int cornerCount = 4;
            SharpDX.Vector2[] corners = new SharpDX.Vector2[cornerCount];
            // The corners are centred on the origin, so after rotation minX and minY are negative
            // and maxX and maxY are positive. That sign pattern is what makes the offsets below
            // push in the right direction.
            corners[0].X = -width / 2;
            corners[0].Y = -height / 2;
            corners[1].X = width / 2;
            corners[1].Y = -height / 2;
            corners[2].X = width / 2;
            corners[2].Y = height / 2;
            corners[3].X = -width / 2;
            corners[3].Y = height / 2;
            // Transforms the four corners in place; the same array is both the source and the
            // destination.
            SharpDX.Vector2.TransformCoordinate(corners, ref rotation, corners);
            // The extremes start at the opposite float limits, so the first corner always replaces
            // all four of them.
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;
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
            // For example, width 40, height 10 and angle 90 give a rotated box spanning ±5 on X
            // and ±20 on Y. Horizontal Near then gives offsetX -5, and vertical Far gives offsetY
            // +20. Any alignment that is neither Near nor Far keeps a zero offset on that axis.
            float offsetX;
            float offsetY;
            offsetX = 0;
            offsetY = 0;
            if (label.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
            {
                offsetX = -maxX;
            }
            else if (label.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
            {
                offsetX = -minX;
            }
            if (label.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
            {
                offsetY = -maxY;
            }
            else if (label.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
            {
                offsetY = -minY;
            }
            // The result is a new point. The label's own m_pnLocation is not changed.
            return new ElvaRo.RenderingDefinitions.PointFloat(label.m_pnLocation.X + offsetX, label.m_pnLocation.Y + offsetY);
        }
        /// <summary>
        /// Builds the screen rectangle of every bar in the first groupCount groups and appends it
        /// to the owning series' m_barRenderingData. The matching value and the source index are
        /// appended together with it, so the three lists stay the same length. How the bars are
        /// placed depends on m_enumStacking: side by side (None), stacked from a running sum
        /// (Stack), or stacked and scaled so each group reaches m_dStackSum (StackStretchToSum).
        /// groupWidth is only used by the ByIndexFitWidth grouping.
        /// </summary>
        private void CalculateBarRectangles(ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis, float screenMin, float screenMax, ElvaRo.WPF.ChartingMVVM.Axes.AxisY yAxis, int groupWidth, int groupCount, float baseLevelY, System.Collections.Generic.List<BarGroupData> groups)
        {
            ElvaRo.RenderingDefinitions.RectangleRD rect;
            rect = new ElvaRo.RenderingDefinitions.RectangleRD();
            int groupIndex = 0;
            int fitBarWidth = 0;
            {
                float positiveHeight;
                float negativeHeight;
                float positiveY;
                float negativeY;
                float barWidth;
                float barX;
                int index = 0;
                for (; index < groupCount; index++)
                {
                    BarGroupData group = groups[index];
                    int barCount = group.m_listBarSeries.Count;
                    // The fitted bar width is computed once, from the first group's bar count, and
                    // reused for every later group. For example, groupWidth 100, 3 bars and
                    // spacing 5 give (100 - 10) / 3 = 30 with integer division, and a thickness
                    // sum of 90.
                    if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && groupIndex == 0)
                    {
                        fitBarWidth = (groupWidth - (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / barCount;
                        group.m_iBarsThicknessSum = fitBarWidth * barCount;
                    }
                    // None: bars sit side by side inside the group, each rising from its own base
                    // level.
                    if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                    {
                        if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                        {
                            // Finds the first bar's left edge. For example, centre 200, three
                            // 30-wide bars and spacing 5 give a cluster 100 wide, so the start is
                            // 150. When reversed, the start is 200 + 50 - 30 = 220, the rightmost
                            // slot, and the loop then walks left.
                            if (xAxis.m_bReversed)
                            {
                                barX = group.m_iCenterCoord + (barCount * fitBarWidth + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - fitBarWidth;
                            }
                            else
                            {
                                barX = group.m_iCenterCoord - (barCount * fitBarWidth + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                            }
                        }
                        else
                        {
                            // Other groupings use the group's stored thickness sum. When reversed,
                            // barX starts at the cluster's right edge, and each bar's width is
                            // subtracted before it is placed.
                            if (xAxis.m_bReversed)
                            {
                                barX = group.m_iCenterCoord + (group.m_iBarsThicknessSum + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                            }
                            else
                            {
                                barX = group.m_iCenterCoord - (group.m_iBarsThicknessSum + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
                            }
                        }

                        // With m_bBaseLevelKeepAxisAtMinimum set, every bar grows from the Y axis
                        // minimum. Otherwise each bar uses its own series' m_dBaseLevel, so the
                        // incoming baseLevelY is overwritten in both cases.
                        float minimumLevelY = baseLevelY;
                        if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                        {
                            minimumLevelY = yAxis.ValueToCoordInternal(yAxis.m_dMinimum, screenMin, screenMax);
                        }
                        for (int barIndex = 0; barIndex < barCount; barIndex++)
                        {
                            if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                            {
                                baseLevelY = minimumLevelY;
                            }
                            else
                            {
                                baseLevelY = yAxis.ValueToCoordInternal(group.m_listBarSeries[barIndex].m_dBaseLevel, screenMin, screenMax);
                            }
                            // In this mode the stored value is an offset from the series' base
                            // level, so the base level is added before converting to a screen
                            // coordinate.
                            double value = group.m_listValues[barIndex].Value + group.m_listBarSeries[barIndex].m_dBaseLevel;
                            float valueY = yAxis.ValueToCoordInternal(value, screenMin, screenMax);
                            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                            {
                                barWidth = fitBarWidth;
                            }
                            else
                            {
                                barWidth = group.m_listBarSeries[barIndex].m_iBarThickness;
                                if (xAxis.m_bReversed)
                                {
                                    // Reversed, non-fit bars move left by their own width first,
                                    // so the rectangle's left edge ends up at the new barX.
                                    barX -= barWidth;
                                }
                            }
                            // Each rectangle spans from the baseline to valueY, whichever of the
                            // two is smaller on screen, with half a pixel added at both ends. For
                            // example, baseline 300 and valueY 200 give top 199.5 and height
                            // 101.5. The negative and positive branches share this geometry and
                            // differ only in how they handle a zero value.
                            if (value < 0)
                            {
                                if (valueY > baseLevelY)
                                {
                                    negativeY = baseLevelY - 0.5f;
                                    negativeHeight = valueY - baseLevelY + 1;
                                }
                                else
                                {
                                    negativeY = valueY - 0.5f;
                                    negativeHeight = baseLevelY - valueY + 1 + 0.5f;
                                }
                                // A raw value of zero gets zero height here. This branch is only
                                // reached when the base level itself is negative.
                                if (group.m_listValues[barIndex].Value == 0)
                                {
                                    negativeHeight = 0;
                                }
                                rect = new ElvaRo.RenderingDefinitions.RectangleRD(barX, negativeY, barWidth, negativeHeight);
                            }
                            else
                            {
                                if (valueY > baseLevelY)
                                {
                                    positiveY = baseLevelY - 0.5f;
                                    positiveHeight = valueY - baseLevelY + 1;
                                }
                                else
                                {
                                    positiveY = valueY - 0.5f;
                                    positiveHeight = baseLevelY - valueY + 1 + 0.5f;
                                }
                                // A zero value is flattened only when bars grow from their own
                                // base level. With the axis-minimum option set, it still draws
                                // from the axis minimum up to its base level.
                                if (group.m_listValues[barIndex].Value == 0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
                                {
                                    positiveHeight = 0;
                                }
                                rect = new ElvaRo.RenderingDefinitions.RectangleRD(barX, positiveY, barWidth, positiveHeight);
                            }
                            // Steps to the next slot. Reversed bars step left by the spacing, plus
                            // the fitted width when fitting (non-fit widths are subtracted at the
                            // top of the loop). Forward bars step right by the spacing plus this
                            // bar's width.
                            if (xAxis.m_bReversed)
                            {
                                barX -= m_viewXY.m_barViewOptions.m_iBarSpacing;
                                if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                                {
                                    barX -= fitBarWidth;
                                }
                            }
                            else
                            {
                                barX += m_viewXY.m_barViewOptions.m_iBarSpacing + barWidth;
                            }
                            // A series without rendering data ends the loop for this group. The
                            // rectangle just computed, and any later bars in the group, are not
                            // stored.
                            if (group.m_listBarSeries[barIndex].m_barRenderingData == null)
                            {
                                break;
                            }
                            // The rectangle, the value (including the base level in this mode) and
                            // the source index are appended together, keeping the three lists
                            // index-aligned.
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_rectangles.Add(rect);
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_values.Add(value);
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_dataIndexs.Add(group.m_listValueIndexes[barIndex]);
                        }
                    }
                    else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                    {
                        // Stack: positive values pile up from the baseline and negative values
                        // pile down from it. Each side keeps its own running sum and its own
                        // moving edge, both starting at the truncated baseline.
                        float positiveTop = (int)baseLevelY;
                        double positiveSum = 0;
                        float negativeBottom = (int)baseLevelY;
                        double negativeSum = 0;
                        for (int barIndex = 0; barIndex < barCount; barIndex++)
                        {
                            // When fitting, each stacked bar fills the whole group width centred
                            // on the group. Reversed axes shift it one pixel left.
                            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                            {
                                barX = group.m_iCenterCoord - groupWidth / 2f;
                                if (xAxis.m_bReversed)
                                {
                                    barX--;
                                }
                                barWidth = groupWidth;
                            }
                            else
                            {
                                // Non-fit bars are centred on the group using their own thickness.
                                // For example, thickness 10 gives barX = centre - 5, or centre - 4
                                // when the X axis is reversed.
                                if (xAxis.m_bReversed)
                                {
                                    barX = group.m_iCenterCoord - (int)(group.m_listBarSeries[barIndex].m_iBarThickness / 2f - 1f);
                                }
                                else
                                {
                                    barX = group.m_iCenterCoord - (int)(group.m_listBarSeries[barIndex].m_iBarThickness / 2f);
                                }
                                barWidth = group.m_listBarSeries[barIndex].m_iBarThickness;
                            }
                            // Here the base level is subtracted rather than added as in None, and
                            // the result is both stacked and recorded.
                            double stackedValue = group.m_listValues[barIndex].Value - group.m_listBarSeries[barIndex].m_dBaseLevel;
                            if (stackedValue < 0)
                            {
                                negativeSum += stackedValue;
                                // Each negative segment starts at the current negative edge and
                                // reaches the coordinate of the running negative sum. The edge
                                // then moves by the segment's height, so the next segment begins
                                // where this one ended.
                                if (!yAxis.m_bReversed)
                                {
                                    negativeY = negativeBottom;
                                    negativeHeight = (int)(yAxis.ValueToCoordInternal(negativeSum, screenMin, screenMax) - negativeY + 1);
                                    negativeBottom += negativeHeight;
                                }
                                else
                                {
                                    negativeY = (int)yAxis.ValueToCoordInternal(negativeSum, screenMin, screenMax);
                                    negativeHeight = (int)(negativeBottom - negativeY + 1);
                                    negativeBottom -= negativeHeight;
                                }
                                rect = new ElvaRo.RenderingDefinitions.RectangleRD(barX, negativeY, barWidth, negativeHeight);
                            }
                            else
                            {
                                positiveSum += stackedValue;
                                float sumY = yAxis.ValueToCoordInternal(positiveSum, screenMin, screenMax);
                                if (!yAxis.m_bReversed)
                                {
                                    // For example, positiveTop 300 and sumY 250 give top 249.5 and
                                    // height (int)51.5 = 51, leaving positiveTop at 249. A next
                                    // sum at 200 then gives top 199.5 and height 50, so the
                                    // segments touch.
                                    positiveY = sumY - 0.5f;
                                    positiveHeight = (int)(positiveTop - positiveY + 1);
                                    positiveTop -= positiveHeight;
                                }
                                else
                                {
                                    // With a reversed Y axis, positive segments grow downward from
                                    // positiveTop instead.
                                    positiveY = positiveTop;
                                    positiveHeight = (int)(yAxis.ValueToCoordInternal(positiveSum, screenMin, screenMax) - positiveY + 1);
                                    positiveTop += positiveHeight;
                                }
                                rect = new ElvaRo.RenderingDefinitions.RectangleRD(barX, positiveY, barWidth, positiveHeight);
                            }
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_rectangles.Add(rect);
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_values.Add(stackedValue);
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_dataIndexs.Add(group.m_listValueIndexes[barIndex]);
                        }
                    }
                    else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
                    {
                        // StackStretchToSum: every segment is drawn on the positive side, starting
                        // one pixel past the truncated baseline, or exactly at it when the Y axis
                        // is reversed.
                        float stretchY = (int)(baseLevelY + 1);
                        if (yAxis.m_bReversed)
                        {
                            stretchY--;
                        }
                        double stretchedSum = 0;
                        double absoluteSum = 0;
                        for (int barIndex = 0; barIndex < barCount; barIndex++)
                        {
                            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
                            {
                                // groupWidth is an int, so the half width here is truncated. Stack
                                // mode uses a float half instead, so odd widths land half a pixel
                                // apart between the two modes.
                                barX = group.m_iCenterCoord - (int)(groupWidth / 2);
                                if (xAxis.m_bReversed)
                                {
                                    barX--;
                                }
                                barWidth = groupWidth;
                            }
                            else
                            {
                                if (xAxis.m_bReversed)
                                {
                                    barX = group.m_iCenterCoord - (int)(group.m_listBarSeries[barIndex].m_iBarThickness / 2f - 1f);
                                }
                                else
                                {
                                    barX = group.m_iCenterCoord - (int)(group.m_listBarSeries[barIndex].m_iBarThickness / 2f);
                                }
                                barWidth = group.m_listBarSeries[barIndex].m_iBarThickness;
                            }
                            // Only the magnitude of each value relative to its base level counts;
                            // negative values are stacked as if they were positive.
                            double barValue = group.m_listValues[barIndex].Value - group.m_listBarSeries[barIndex].m_dBaseLevel;
                            if (barValue < 0)
                            {
                                barValue = -barValue;
                            }
                            absoluteSum += barValue;
                            // A group whose stored absolute total is effectively zero collapses
                            // all its segments to the zero coordinate, which also avoids dividing
                            // by zero.
                            if (group.m_dAbsValuesSum <= double.Epsilon)
                            {
                                stretchedSum = 0;
                            }
                            else
                            {
                                // Scales the running absolute sum so the group's stored total maps
                                // to m_dStackSum. For example, values 2, 3 and 5 with a total of
                                // 10 and m_dStackSum 100 put the segment tops at 20, 50 and 100.
                                stretchedSum = absoluteSum * m_viewXY.m_barViewOptions.m_dStackSum / group.m_dAbsValuesSum;
                            }
                            if (!yAxis.m_bReversed)
                            {
                                // The coordinate is rounded to the nearest pixel by adding 0.5 and
                                // truncating. The height is then measured down to the current
                                // edge, which moves up to this segment's top.
                                positiveY = (int)(yAxis.ValueToCoordInternal(stretchedSum, screenMin, screenMax) + 0.5f);
                                positiveHeight = (int)(stretchY - positiveY + 1);
                                stretchY -= positiveHeight;
                            }
                            else
                            {
                                positiveY = stretchY;
                                positiveHeight = (int)(yAxis.ValueToCoordInternal(stretchedSum, screenMin, screenMax) - positiveY + 1.5f);
                                stretchY += positiveHeight;
                            }
                            rect = new ElvaRo.RenderingDefinitions.RectangleRD(barX, positiveY, barWidth, positiveHeight);
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_rectangles.Add(rect);
                            // The absolute value is recorded, not the stretched one, so the stored
                            // values still reflect the data rather than the scaled stack.
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_values.Add(barValue);
                            group.m_listBarSeries[barIndex].m_barRenderingData.m_dataIndexs.Add(group.m_listValueIndexes[barIndex]);
                        }
                    }
                    // groupIndex only marks the first group, which is the only place the fitted
                    // bar width is computed.
                    groupIndex++;
                }
            }
        }
        /// <summary>
        /// Sets m_iCenterCoord on the first groupCount groups and returns the group width for the
        /// index groupings. It returns -1 for ByLocation or when there are no groups. A segment,
        /// when given, replaces the client area's right edge, and for ByLocation it also supplies
        /// the axis range and drawing rectangle used in the conversion.
        /// </summary>
        private int CalculateBarGroupCenters(ElvaRo.WPF.ChartingMVVM.Axes.AxisX xAxis, int groupCount, System.Collections.Generic.List<BarGroupData> groups, global::tasqq segment = null)
        {
            int groupWidth = -1;
            // rightEdge is only used for reversed X axes, to start placement from the right side.
            int rightEdge = m_iClientSizeW - m_viewXY.m_iMarginRight;
            if (segment != null)
            {
                rightEdge = (int)segment.DrawRectangle.Right;
            }
            // Location grouping sorts the whole list in place with barDataSorterComparerByLocation
            // before computing centres. Callers therefore see groups in the new order afterwards.
            if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
            {
                System.Comparison<BarGroupData> comparison = barDataSorterComparerByLocation;
                groups.Sort(comparison);
                if (segment != null)
                {
                    // With a segment, the location is converted using the segment's range and
                    // drawing rectangle together with the page X factor, then rounded to a whole
                    // pixel.
                    double scaleFactor = xAxis.m_drawingSettings.PageSettings0.XFactor;
                    for (int index = 0; index < groupCount; index++)
                    {
                        groups[index].m_iCenterCoord = MathRoutines.RoundToInt(xAxis.muddv(segment.Minimum, xAxis.LogClamp(segment.Minimum), xAxis.LogClamp(segment.Maximum), groups[index].m_dLocation, scaleFactor, segment.DrawRectangle.Width, segment.DrawRectangle.Left, segment.DrawRectangle.Right));
                    }
                }
                else
                {
                    for (int index = 0; index < groupCount; index++)
                    {
                        // Without a segment, the axis' own conversion is used, then the result is
                        // rounded.
                        groups[index].m_iCenterCoord = MathRoutines.RoundToInt(xAxis.mtyav(groups[index].m_dLocation, false, null));
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex)
            {
                // The width is always taken from the client width minus both margins, even when a
                // segment is given. For example, width 1000, margins 50 and 50, and 4 groups give
                // a width of 225 and centres 162, 387, 612 and 837.
                if (groupCount > 0)
                {
                    groupWidth = (m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) / groupCount;
                    for (int index = 0; index < groupCount; index++)
                    {
                        if (xAxis.m_bReversed)
                        {
                            // Reversed placement mirrors the forward one, counting from rightEdge
                            // leftwards.
                            groups[index].m_iCenterCoord = rightEdge - index * groupWidth - groupWidth / 2;
                        }
                        else
                        {
                            groups[index].m_iCenterCoord = m_viewXY.m_iMarginLeft + index * groupWidth + groupWidth / 2;
                        }
                    }
                }
            }
            else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
            {
                // Removes the gaps between groups and both side margins, divides the rest evenly,
                // then takes off one pixel, which is added back to each step. For example, 900
                // usable pixels, distance 10, side margins 20 and 4 groups give (900 - 30 - 40) /
                // 4 - 1 = 206.
                if (groupCount > 0)
                {
                    groupWidth = (m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1) - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / groupCount - 1;
                    int position = m_viewXY.m_iMarginLeft + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    if (xAxis.m_bReversed)
                    {
                        // Reversed placement starts at rightEdge minus the side margin and moves
                        // left.
                        position = rightEdge - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
                    }
                    for (int index = 0; index < groupCount; index++)
                    {
                        if (xAxis.m_bReversed)
                        {
                            groups[index].m_iCenterCoord = position - groupWidth / 2;
                            position -= groupWidth + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                        else
                        {
                            groups[index].m_iCenterCoord = position + groupWidth / 2;
                            position += groupWidth + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
                        }
                    }
                }
            }
            // This width is what CalculateBarRectangles expects as groupWidth for ByIndexFitWidth.
            return groupWidth;
        }
    }
}
