/*
 * Renders one horizontal X axis of an XY view for one grid pass: the axis bar, major and minor
 * ticks, tick labels, alternating grid strips, grid lines, scale nibs, scale break marker, and
 * title and units. DrawXAxisX first works out the vertical layout (area height, tick Y span, label
 * Y) from thickness, tick styles and alignments. It then takes tick values from custom ticks or
 * from the primary or secondary grid divisions and turns them into pixel segments. Labels and
 * titles are collected into the caller's ref lists rather than drawn here, while strips, grid,
 * ticks and nibs are drawn at once through m_rd when bDirectX is true or m_wpfRenderer otherwise.
 * Grid and tick geometry cached on axisX persists between calls, keyed by iGridIndex (0 primary, 1
 * secondary) and by iAxisIndex.
 */
using System;
using System.Collections.Generic;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// iGridIndex 0 uses the primary divisions and primary cached objects, and 1 uses the
        /// secondary ones. With auto placement off, the axis Y is fPosition plus
        /// m_dPositionInPercents of fPositionRange: fPosition 50, range 400 and 25 % give 150. With
        /// auto placement on, fPosition is used as given. A non-null breakInfo limits drawing to
        /// one scale break segment, using its Rect as the horizontal range and clip area.
        /// bDrawAxis, bDrawGrid and bLayoutTitles switch whole stages on or off independently.
        /// </summary>
        private void DrawXAxisX(AxisX axisX, int iGridIndex, int iLabelsOrientation, float fPosition, float fPositionRange, int iAxisIndex
            , double dVisMin, double dVisMax, bool bMouseHighlight, bool bDrawScaleNibs, bool bDrawAxis, bool bDrawGrid, bool bLayoutTitles
            , ref List<AxisTextLabel> scaleLabels, ref List<AxisTextLabel> titleParts, ref List<AxisTextLabel> titles
            , bool bDirectX = true, ScaleBreakSegment breakInfo = null)
        {
            // The state struct carries values shared across the stages; it is later passed by ref
            // to AddEndPointLabel, which may read or change Label, LabelY and the formats.
            XAxisRenderState state = default(XAxisRenderState);
            state.Axis = axisX;
            state.VisibleMin = dVisMin;
            state.VisibleMax = dVisMax;
            state.DrawAxis = bDrawAxis;

            // An invisible axis returns before any render state, layout rectangle or cached object
            // is touched, so m_rectAxisArea keeps whatever it held from an earlier pass.
            if (!axisX.m_bVisible)
                return;

            // Opens this axis' render step; the matching mark at the end of the method closes it,
            // and the invisible-axis return skips both.
            axisX.MarkRenderStep(StringTable.Get(84431));

            // Cull mode is set only for the DirectX renderer; the WPF path needs no render state.
            if (bDirectX)
                m_rd.SetRenderState<Cull>(RenderStateType.CullMode, Cull.CounterClockwise);

            #region Init axis label layout logic

            // The layout object may be null; then auto placement counts as off and title
            // autoplacement stays false further down.
            AxisLayout axisLayout = m_viewXY.m_axisLayout;

            XAxisAutoPlacement autoplacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
            {
                autoplacement = axisLayout.m_XAxisAutoPlacement;
            }

            // The cast to int drops the fraction, so the axis sits on a whole pixel row: fPosition
            // 10, range 333 and 50 % give 176.5, truncated to 176.
            float fXAxisPosY = (int)(autoplacement == XAxisAutoPlacement.Off ? fPosition + (float)(axisX.m_dPositionInPercents / 100.0 * fPositionRange)
                : fPosition);

            #endregion

            int iMajorLineLength = 0;
            int iMinorLineLength = 0;

            //get axis tick vectors
            int iLabelTickGap = (int)axisX.m_dLabelTickGap;
            double[] majorTicks = null;
            bool[] customTickVisible = null;
            double[] customTickLengths = null;
            int[] customTickGridLengths = null;
            double dCustomTickMaxLength = 0.0;
            // Sorted custom ticks are refreshed only when flagged as modified, and before the tick
            // array is fetched, so that the grid strip code later, which reads
            // m_listSortedCustomAxisTicks, sees the current list.
            if (axisX.m_bCustomTicksEnabled && axisX.m_bCustomTicksModified)
            {
                axisX.UpdateSortedCustomTicks();
            }
            if (axisX.m_bCustomTicksEnabled)
            {
                // GetCustomTicksArray fills the visibility, length and grid length arrays by ref
                // and reports the longest tick length, which becomes the major tick length below.
                majorTicks = axisX.GetCustomTicksArray(dVisMin, dVisMax
                    , ref customTickVisible, ref customTickLengths, ref customTickGridLengths, bDrawGrid, bDrawAxis, ref dCustomTickMaxLength);
            }
            // With custom ticks the major length is the largest custom tick length, and otherwise
            // it is the style's fixed length. A hidden major style forces zero, so an invisible
            // tick takes no room in the height or Y math.
            if (axisX.m_majorTickStyle != null)
            {
                if (axisX.m_bCustomTicksEnabled)
                {
                    iMajorLineLength = (int)dCustomTickMaxLength;
                }
                else
                {
                    iMajorLineLength = axisX.m_majorTickStyle.m_iLineLength;
                }
                if (!axisX.m_majorTickStyle.m_bVisible)
                    iMajorLineLength = 0;
            }

            // The minor length stays zero unless a visible minor style exists, so hidden minor
            // ticks do not grow the axis area.
            if (axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible)
                iMinorLineLength = axisX.m_minorTickStyle.m_iLineLength;

            //up down alignment of tick
            int iVerticalOffset = 0;
            // Shifts tick placement by the axis bar's position on the anchor line: Top moves it up
            // by the full thickness, Center by half, Bottom leaves it at 0. Thickness 3 gives -3
            // for Top and -1 for Center, because -1.5 is truncated toward zero.
            if (axisX.m_enumAlignment == AlignmentVertical.Top)
                iVerticalOffset = (int)-axisX.m_dAxisThickness;
            else if (axisX.m_enumAlignment == AlignmentVertical.Center)
                iVerticalOffset = (int)(-axisX.m_dAxisThickness / 2.0);

            // The axis area always starts at the left margin and spans the X axis width, even when
            // a break segment later narrows state.Width.
            state.Width = GetXAxisWidth();
            axisX.m_rectAxisArea.X = m_iMarginLeft;
            axisX.m_rectAxisArea.Width = state.Width;

            #region Height Calculation

            // Label height is measured lazily, only when no positive cached value exists, and the
            // result is kept on the axis for later passes.
            if (axisX.m_bLabelsVisible)
            {
                if (axisX.m_fLabelsMaxHeight <= 0f)
                    axisX.CalculateLabelsMaxHeight(axisLayout, iAxisIndex, dVisMin, dVisMax, m_measureString, state.Width);

                // With labels the area is thickness plus a gap on each side of the labels plus the
                // tallest label: thickness 2, gap 3 and labels 14 give 22. Without labels it is
                // thickness plus one gap.
                axisX.m_rectAxisArea.Height = (int)(axisX.m_dAxisThickness + 2.0 * axisX.m_dLabelTickGap + axisX.m_fLabelsMaxHeight);
            }
            else
                axisX.m_rectAxisArea.Height = (int)(axisX.m_dAxisThickness + axisX.m_dLabelTickGap);

            // The area is at least as tall as the longest tick, so a long tick on an axis without
            // labels still fits inside m_rectAxisArea.
            axisX.m_rectAxisArea.Height = Math.Max(axisX.m_rectAxisArea.Height, (float)iMajorLineLength);
            axisX.m_rectAxisArea.Height = Math.Max(axisX.m_rectAxisArea.Height, (float)iMinorLineLength);

            #endregion

            #region Y Calculation

            // fYAxis and fYAxisMax are the top and bottom of every major tick segment. With anchor
            // 200, tick length 8, offset 0 and thickness 2: Center gives 200-4+1=197 to 205, Near
            // gives 200-8+2=194 to 202, and Far keeps 200 to 208.
            float fYAxis = fXAxisPosY + iVerticalOffset;
            //major ticks
            if (axisX.m_majorTickStyle != null)
            {
                // Center straddles the middle of the axis bar, and the area's top is placed at the
                // tick top.
                if (axisX.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    fYAxis = fXAxisPosY - iMajorLineLength / 2 + iVerticalOffset
                        + (int)(axisX.m_dAxisThickness / 2.0);
                    axisX.m_rectAxisArea.Y = (int)fYAxis;
                }
                else if (axisX.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    // Near ends the tick at the bottom edge of the bar, so it rises above it; the
                    // area is then placed to end at the anchor line.
                    fYAxis = fXAxisPosY - iMajorLineLength + iVerticalOffset
                        + (int)axisX.m_dAxisThickness;
                    axisX.m_rectAxisArea.Y = (int)fXAxisPosY - axisX.m_rectAxisArea.Height;
                }
                else//Alignment.Far
                {
                    axisX.m_rectAxisArea.Y = (int)fYAxis;
                }
            }
            else
            {
                // Without a major style the tick length is zero, so fYAxis keeps its starting
                // value and the area top equals it either way.
                axisX.m_rectAxisArea.Y = (int)fYAxis;
                fYAxis = fXAxisPosY - iMajorLineLength + iVerticalOffset;
            }

            float fYAxisMax = fYAxis + iMajorLineLength;

            //labels
            state.LabelY = fXAxisPosY;
            // Near labels sit one gap above the tick tops and Far labels one gap below the tick
            // bottoms; any other setting leaves LabelY on the anchor line.
            if (axisX.m_enumLabelsPos == Alignment.Near)
                state.LabelY = fYAxis - iLabelTickGap;
            if (axisX.m_enumLabelsPos == Alignment.Far)
                state.LabelY = fYAxisMax + iLabelTickGap;

            #endregion

            #region Minor tick position

            // Minor ticks follow the same alignment rules as the major ones with their own length.
            // Far, or no minor style, starts them at the anchor plus offset.
            float fYminorAxis = fXAxisPosY + iVerticalOffset;
            if (axisX.m_minorTickStyle != null)
            {
                if (axisX.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    fYminorAxis = fXAxisPosY - iMinorLineLength / 2 + iVerticalOffset
                        + (int)(axisX.m_dAxisThickness / 2.0);
                }
                else if (axisX.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    fYminorAxis = fXAxisPosY - iMinorLineLength + iVerticalOffset
                        + (int)axisX.m_dAxisThickness;
                }
            }

            float fYminorAxisMax = fYminorAxis + iMinorLineLength;

            #endregion

            string sLabelsFormat;
            GridSettings gridSettings = axisX.m_gridData.m_settings;
            // Custom ticks keep the array fetched earlier. Otherwise pass 0 reads the primary
            // division chosen by m_iPrimaryGridIndex, and other passes read a secondary division
            // only if one exists. If none applies, majorTicks stays null and the tick, label,
            // strip and grid stage is skipped.
            if (iGridIndex == 0)
            {
                if (!axisX.m_bCustomTicksEnabled)
                    majorTicks = axisX.m_gridData.m_primaryDivisions[axisX.m_iPrimaryGridIndex].m_values;
            }
            else if (!axisX.m_bCustomTicksEnabled && 0 < axisX.m_gridData.m_secondaryDivisions.Count)
                majorTicks = axisX.m_gridData.m_secondaryDivisions[axisX.m_iSecondaryGridIndex].m_values;

            // Both formats are read here, but either may still be replaced by an automatic format
            // once ticks exist.
            sLabelsFormat = axisX.m_sLabelsFormat;
            state.CustomLabelsFormat = axisX.m_sCustomLabelsFormat;
            bool bLogScale = (axisX.m_scaleType == ScaleType.Logarithmic);

            #region set render range

            // The render range defaults to the plot area between the left and right margins.
            state.Left = m_iMarginLeft;
            state.Right = m_iWidth - m_iMarginRight;

            // Inside a break segment the range starts at the segment's left and ends at the
            // smaller of the plot right and the segment right plus half a pixel, truncated.
            // Segment 100..300 with plot right 500 gives 100..300 and Width 200.
            if (breakInfo != null)
            {
                state.Left = (int)breakInfo.Rect.Left;
                state.Right = (int)(state.Right < breakInfo.Rect.Right ? state.Right : breakInfo.Rect.Right + 0.5f);
                state.Width = (int)(state.Right - state.Left);
            }

            #endregion

            int iTickVectorLength = 0;
            if (majorTicks != null)
                iTickVectorLength = majorTicks.Length;

            // Two points per tick (top, then bottom) form a line list; with no ticks the array is
            // empty but not null.
            PointFloat[] MajorTickVector = new PointFloat[iTickVectorLength * 2];

            bool bReversedAxisX = axisX.m_bReversed;

            PointFloat[] PointsMinorTicks = null;

            // Every tick-related stage (labels, minor ticks, strips and grid lines) runs only when
            // at least one major tick exists.
            if (iTickVectorLength >= 1)
            {
                #region Major ticks and labels

                // Label settings are rebuilt on every call; only Bounds is written back by the
                // label constructor through ref.
                XAxisTickLabelsInfo tickLabelsInfo = new XAxisTickLabelsInfo();
                tickLabelsInfo.Position = default(PointFloat);
                tickLabelsInfo.Font = axisX.m_labelsFont;
                tickLabelsInfo.Color = axisX.m_labelsColor;
                tickLabelsInfo.Bounds = RectangleRD.Empty;
                tickLabelsInfo.MaxChars = 0;
                tickLabelsInfo.MaxCharsWidth = 0;
                int iLabelCount = 0;

                // An empty format is replaced by one derived from m_dModeFrequency.
                // Frequency-based custom ticks fill the custom format, and other ticks fill the
                // regular one. The returned offset is not used here.
                if (axisX.IsCustomTickFrequencyBased())
                {
                    if (String.IsNullOrEmpty(state.CustomLabelsFormat))
                    {
                        String autoFormat = "";
                        double autoOffset = 1;
                        axisX.GetCustomLabelsFormattingAndOffset(axisX.m_dModeFrequency, ref autoFormat, ref autoOffset, Double.NaN);
                        state.CustomLabelsFormat = autoFormat;
                    }
                }
                else if (String.IsNullOrEmpty(sLabelsFormat))
                {
                    String autoFormat = "";
                    double autoOffset = 1;
                    axisX.GetCustomLabelsFormattingAndOffset(axisX.m_dModeFrequency, ref autoFormat, ref autoOffset, Double.NaN);
                    sLabelsFormat = autoFormat;
                }

                // The step sets which ticks may carry a label in the non-custom path, and the same
                // call reports MaxChars and MaxCharsWidth, which are used to estimate label
                // widths.
                int iLabelStep = CalculateXLabelStep(axisX, dVisMin, dVisMax, sLabelsFormat, state.CustomLabelsFormat, majorTicks, iTickVectorLength
                    , tickLabelsInfo.Font, m_measureString, ref tickLabelsInfo.MaxChars, ref tickLabelsInfo.MaxCharsWidth);

                // iLastLabelEdge is the pixel edge of the last accepted label. It starts half a
                // maximum label width outside the start side (left, or right for a reversed axis),
                // so the first label always clears it: m_iLabelsMaxWidth 40 gives -20.
                int iLastLabelEdge = -axisX.m_iLabelsMaxWidth / 2;
                if (bReversedAxisX)
                {
                    if (breakInfo != null)
                        iLastLabelEdge = (int)(breakInfo.Rect.Right + axisX.m_iLabelsMaxWidth / 2);
                    else
                        iLastLabelEdge = m_iWidth + axisX.m_iLabelsMaxWidth / 2;
                }

                // True only with custom ticks whose division reduction is off; then every custom
                // label is accepted without the overlap test.
                bool bDivisionReduction = axisX.m_bCustomTicksEnabled && !axisX.m_bDivisionReduction;
                // Labels must be separated by at least this many pixels beyond their estimated
                // half widths.
                tickLabelsInfo.SafetyOffset = 4;
                tickLabelsInfo.Precision = gridSettings.m_precision;
                int iPointIndex = 0;

                // The label cache is rebuilt only when its size differs from the tick count; a
                // change of values with the same count keeps the old cache.
                if (axisX.m_tickLabelCache == null || axisX.m_tickLabelCache.Count != iTickVectorLength)
                {
                    axisX.UpdateTickLabelCache(majorTicks, gridSettings);
                }

                // Half the width of the first non-empty label is stored once and reused as the
                // overlap estimate for every later label.
                int iLengthDiv2 = 0;
                for (int i = 0; i < iTickVectorLength; i++)
                {
                    double tickValue = majorTicks[i];

                    // Each tick value becomes a pixel X through the transformed visible range, so
                    // log scales map correctly, and is then rounded so the tick and its label
                    // share one whole pixel column.
                    tickLabelsInfo.Coordinate = (float)axisX.ValueToCoord(dVisMin, axisX.TransformValue(dVisMin), axisX.TransformValue(dVisMax), tickValue
                        , tickLabelsInfo.Precision, state.Width, state.Left, state.Right);
                    tickLabelsInfo.X = MathRoutines.RoundToInt(tickLabelsInfo.Coordinate);
                    MajorTickVector[iPointIndex].X = tickLabelsInfo.X;
                    MajorTickVector[iPointIndex].Y = fYAxis;
                    MajorTickVector[iPointIndex + 1].X = tickLabelsInfo.X;
                    // A custom tick shorter than the longest one keeps its top at fYAxis and ends
                    // higher up. With longest 10 and this tick 6, the bottom end is 4 px above
                    // fYAxisMax.
                    if (axisX.m_bCustomTicksEnabled && customTickLengths.Length != 0)
                        MajorTickVector[iPointIndex + 1].Y = fYAxisMax - (iMajorLineLength - (float)customTickLengths[i]);
                    else
                        MajorTickVector[iPointIndex + 1].Y = fYAxisMax;

                    // Tick segments are built for all ticks, but labels are only made for values
                    // inside the visible range and only when the axis and labels are drawn.
                    if (bDrawAxis && axisX.m_bLabelsVisible && dVisMin <= tickValue && tickValue <= dVisMax)
                    {
                        iLabelCount++;
                        bool labelIsFromStringSet;
                        state.Label = axisX.FormatTickLabel(tickValue, state.CustomLabelsFormat, sLabelsFormat, out labelIsFromStringSet);
                        if (!String.IsNullOrEmpty(state.Label))
                        {
                            // The label's pixel width is estimated from its length using the
                            // widest measured label's average: 5 chars with MaxChars 10 over 60 px
                            // gives 30 px. With no measured chars the length stays 0 and no label
                            // is placed.
                            if (0 < tickLabelsInfo.MaxChars)
                                state.LabelLength = (int)((float)state.Label.Length * (float)tickLabelsInfo.MaxCharsWidth / tickLabelsInfo.MaxChars);
                            else
                                state.LabelLength = 0;

                            if (state.LabelLength > 0)
                            {
                                if (iLengthDiv2 == 0)
                                    iLengthDiv2 = state.LabelLength / 2;

                                bool DrawLabel = false;
                                // The first custom tick always gets a label; the others need their
                                // near edge to clear the last accepted edge plus the safety gap
                                // with one pixel of slack. Last edge 120, half 15 and X 140 give
                                // 140-15-4=121, which exceeds 119, so the label is accepted.
                                if (axisX.m_bCustomTicksEnabled)
                                {
                                    if (bDivisionReduction || i == 0)
                                    {
                                        DrawLabel = true;
                                    }
                                    else if (bReversedAxisX)
                                    {
                                        if (tickLabelsInfo.X + iLengthDiv2 + tickLabelsInfo.SafetyOffset < iLastLabelEdge + 1)
                                            DrawLabel = true;
                                    }
                                    else if (iLastLabelEdge - 1 < tickLabelsInfo.X - iLengthDiv2 - tickLabelsInfo.SafetyOffset)
                                    {
                                        DrawLabel = true;
                                    }

                                    // An accepted label moves the edge to its far side, so the
                                    // next label is tested against it.
                                    if (DrawLabel)
                                    {
                                        if (bReversedAxisX)
                                            iLastLabelEdge = tickLabelsInfo.X - iLengthDiv2;
                                        else
                                            iLastLabelEdge = tickLabelsInfo.X + iLengthDiv2;
                                    }
                                }
                                else if (bDivisionReduction || i % iLabelStep == 0 || (i == iTickVectorLength - 1 && iLabelStep == 1))
                                {
                                    if (bDivisionReduction)
                                    {
                                        DrawLabel = true;
                                        if (axisX.m_bReversed)
                                            iLastLabelEdge = tickLabelsInfo.X - iLengthDiv2;
                                        else
                                            iLastLabelEdge = tickLabelsInfo.X + iLengthDiv2;
                                    }
                                    else if (axisX.m_bReversed)
                                    {
                                        if (tickLabelsInfo.X + iLengthDiv2 + tickLabelsInfo.SafetyOffset < iLastLabelEdge)
                                        {
                                            DrawLabel = true;
                                            iLastLabelEdge = tickLabelsInfo.X - iLengthDiv2;
                                        }
                                    }
                                    else if (iLastLabelEdge < tickLabelsInfo.X - iLengthDiv2 - tickLabelsInfo.SafetyOffset)
                                    {
                                        DrawLabel = true;
                                        iLastLabelEdge = tickLabelsInfo.X + iLengthDiv2;
                                    }
                                }

                                // A label whose tick lies more than one pixel outside the render
                                // range is dropped, even when it passed the overlap test.
                                if (DrawLabel && state.Left <= tickLabelsInfo.X + 1 && tickLabelsInfo.X - 1 <= state.Right)
                                {
                                    tickLabelsInfo.Position.X = tickLabelsInfo.X;
                                    tickLabelsInfo.Position.Y = MathRoutines.RoundToInt(state.LabelY);
                                    if (axisX.m_bLabelsVisible)
                                    {
                                        // The label goes into the caller's list with centered
                                        // horizontal alignment and vertical alignment from
                                        // m_enumLabelsPos. Its computed bounds come back through
                                        // tickLabelsInfo.Bounds.
                                        scaleLabels.Add(new AxisTextLabel(axisX.m_majorTickStyle, axisX.m_title, state.Label, tickLabelsInfo.Position, tickLabelsInfo.Font
                                            , tickLabelsInfo.Color, LabelAlignment.Center, (LabelAlignment)axisX.m_enumLabelsPos, axisX.m_dLabelsAngle, ref tickLabelsInfo.Bounds));
                                    }
                                }
                            }
                        }
                    }
                    // The write index moves two points per tick whether or not a label was made,
                    // so segment pairs stay aligned with tick indexes.
                    iPointIndex += 2;
                }

                // A threshold of -1 or less means no limit. Otherwise end point labels are
                // considered only while fewer labels than the threshold were made: threshold 3
                // with 2 labels allows them.
                bool bBelowThreshold = axisX.m_iEndPointMajorTickThreshold > -1 ? iLabelCount < axisX.m_iEndPointMajorTickThreshold : true;
                if (bDrawAxis && axisX.m_bLabelsVisible && axisX.m_bEndPointLabelsVisible && bBelowThreshold)
                {
                    // A label at dVisMin is added when no tick labels exist or the first tick lies
                    // right of the visible minimum. The first collected label and its index, or
                    // null and -1, are passed along with it.
                    if (iLabelCount == 0 || dVisMin < majorTicks[0])
                    {
                        int iFirstIndex = scaleLabels.Count > 0 ? 0 : -1;
                        AxisTextLabel firstLabel = iFirstIndex >= 0 ? scaleLabels[iFirstIndex] : null;
                        tickLabelsInfo.AddEndPointLabel(dVisMin, firstLabel, iFirstIndex, tickLabelsInfo.IsBeforeLabel, ref scaleLabels, ref state);
                    }
                    // The matching end label at dVisMax uses the last collected label, and is
                    // added when the last tick lies left of the visible maximum or no labels
                    // exist.
                    if (iLabelCount == 0 || dVisMax > majorTicks[majorTicks.Length - 1])
                    {
                        int iLastIndex = scaleLabels.Count - 1;
                        AxisTextLabel lastLabel = iLastIndex >= 0 ? scaleLabels[iLastIndex] : null;
                        tickLabelsInfo.AddEndPointLabel(dVisMax, lastLabel, iLastIndex, tickLabelsInfo.IsAfterLabel, ref scaleLabels, ref state);
                    }
                }

                #endregion

                #region minor Ticks

                double[] PointsMinorTicksValues = null;
                // Minor tick points are needed by both the minor grid and the minor tick marks, so
                // they are computed if either is visible. Log scales work from the major pixel
                // positions and the log base, and also return the minor values; linear scales work
                // from the tick values.
                if ((axisX.m_minorGrid != null && axisX.m_minorGrid.m_bVisible) || (axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible))
                {
                    if (iTickVectorLength > 0)
                    {
                        if (bLogScale)
                            PointsMinorTicks = GetPointsMinorTicks(MajorTickVector, majorTicks, true
                                , axisX.m_iMinorDivCount, fYminorAxis, fYminorAxisMax, state.Left, state.Right
                                , bReversedAxisX, axisX.m_dLogBase, axisX, out PointsMinorTicksValues);
                        else
                            PointsMinorTicks = GetPointsMinorTicks(majorTicks, axisX, dVisMin, dVisMax
                                , tickLabelsInfo.Precision, state.Width, fYminorAxis, fYminorAxisMax, state.Left, state.Right);
                    }
                }
                // On log scales with few labels, end point labels may also be placed at minor
                // ticks. A negative threshold makes this test fail, since the label count is never
                // below zero.
                if (bDrawAxis && bLogScale && PointsMinorTicks != null && PointsMinorTicks.Length != 0 && scaleLabels.Count <= axisX.m_iEndPointMajorTickThreshold && axisX.m_bEndPointLabelsVisible)
                {
                    tickLabelsInfo.Position.Y = state.LabelY;
                    CalculateEndPointXAxisLabels(state.CustomLabelsFormat, tickLabelsInfo.Position, tickLabelsInfo.Font, tickLabelsInfo.Color
                        , tickLabelsInfo.Bounds, 2, MajorTickVector, PointsMinorTicks, PointsMinorTicksValues, scaleLabels, axisX
                        , axisX.m_title, LabelAlignment.Center, (LabelAlignment)axisX.m_enumLabelsPos);
                }

                #endregion

                int MajorTickVectorLength = MajorTickVector.Length;

                #region Grid strips
                // Strips are drawn only for the one X axis that the layout names as the grid axis,
                // and only when the layout enables strips for X.
                if (axisLayout != null && iAxisIndex == axisLayout.m_iXGridAxisIndex && bDrawGrid)
                {
                    if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both || axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                    {
                        // Custom tick strips pair sorted ticks 0-1, 2-3, 4-5 and so on, because
                        // the index also advances inside the loop; an odd last tick is unpaired.
                        // Each strip spans the full plot height.
                        if (axisX.m_bCustomTicksEnabled)
                        {
                            int tickCount = axisX.m_listSortedCustomAxisTicks.Count;

                            if (tickCount > 1)
                            {
                                m_gridStripRects.Clear();
                                for (int index = 0; index < tickCount; index++)
                                {
                                    CustomAxisTick customAxisTick = axisX.m_listSortedCustomAxisTicks[index];
                                    float fStartX = MathRoutines.RoundToInt((float)axisX.ValueToCoord(dVisMin, axisX.TransformValue(dVisMin), axisX.TransformValue(dVisMax)
                                        , customAxisTick.m_dValue, tickLabelsInfo.Precision, state.Width, state.Left, state.Right));
                                    index++;
                                    if (index < tickCount)
                                    {
                                        CustomAxisTick customAxisTickForTheEnd = axisX.m_listSortedCustomAxisTicks[index];
                                        float fEndX = MathRoutines.RoundToInt((float)axisX.ValueToCoord(dVisMin, axisX.TransformValue(dVisMin), axisX.TransformValue(dVisMax)
                                            , customAxisTickForTheEnd.m_dValue, tickLabelsInfo.Precision, state.Width, state.Left, state.Right));
                                        float fStripStart = 0.0f;
                                        float fStripEnd = 0.0f;
                                        bool bAddStrip = false;
                                        // When both ticks are in the fetched tick array the strip
                                        // runs between them. When only one is, the other end is
                                        // taken from the axis minimum or maximum. When neither is,
                                        // no strip is made.
                                        if (RenderTools.ArrayContains<double>(majorTicks, customAxisTick.m_dValue) && RenderTools.ArrayContains<double>(majorTicks, customAxisTickForTheEnd.m_dValue))
                                        {
                                            fStripStart = fStartX;
                                            fStripEnd = fEndX;
                                            bAddStrip = true;
                                        }
                                        else if (RenderTools.ArrayContains<double>(majorTicks, customAxisTick.m_dValue) && !RenderTools.ArrayContains<double>(majorTicks, customAxisTickForTheEnd.m_dValue))
                                        {
                                            fStripStart = fStartX;
                                            fStripEnd = MathRoutines.RoundToInt((float)axisX.ValueToCoord(dVisMin, axisX.TransformValue(dVisMin), axisX.TransformValue(dVisMax)
                                                , axisX.m_dMaximum, tickLabelsInfo.Precision, state.Width, state.Left, state.Right));
                                            bAddStrip = true;
                                        }
                                        else if (!RenderTools.ArrayContains<double>(majorTicks, customAxisTick.m_dValue) && RenderTools.ArrayContains<double>(majorTicks, customAxisTickForTheEnd.m_dValue))
                                        {
                                            fStripStart = MathRoutines.RoundToInt((float)axisX.ValueToCoord(dVisMin, axisX.TransformValue(dVisMin), axisX.TransformValue(dVisMax)
                                                , axisX.m_dMinimum, tickLabelsInfo.Precision, state.Width, state.Left, state.Right));
                                            fStripEnd = fEndX;
                                            bAddStrip = true;
                                        }
                                        if (bAddStrip)
                                        {
                                            RectangleRD rectF = default(RectangleRD);
                                            rectF.Y = m_iMarginTop;
                                            rectF.Height = m_iHeight - m_iMarginBottom - m_iMarginTop;
                                            rectF.Width = Math.Abs(fStripStart - fStripEnd);
                                            rectF.X = Math.Min(fStripStart, fStripEnd);
                                            m_gridStripRects.Add(rectF);
                                        }
                                    }
                                }
                            }
                        }
                        else if (2 < MajorTickVectorLength)
                        {
                            //Non custom ticks
                            int iStartGainer = 0;
                            int iLengthLocal = majorTicks.Length;
                            while ((ChartTools.IsNaNOrInfinity(axisX.m_dGridStripLinePos) || axisX.m_dGridStripLinePos == 0.0) && iStartGainer < iLengthLocal)
                                axisX.m_dGridStripLinePos = majorTicks[iStartGainer++];
                            // The period is two tick spacings. If the first tick's phase in the
                            // period differs from the anchor's by more than an eighth, the pattern
                            // starts one tick later. Ticks 0,10,20,30 with anchor 10 give phases 0
                            // and 10, which differ by more than 2.5, so strips cover 0-10 and
                            // 20-30 and the anchor becomes 10.
                            double dRefDistLocal = (majorTicks[1] - majorTicks[0]) * 2.0;
                            int iStart = 0;
                            if (dRefDistLocal / 8.0 < Math.Abs(Math.Abs(majorTicks[0] % dRefDistLocal) - Math.Abs(axisX.m_dGridStripLinePos % dRefDistLocal)))
                            {
                                axisX.m_dGridStripLinePos = majorTicks[1];
                                iStart = 2;
                            }
                            else
                            {
                                axisX.m_dGridStripLinePos = majorTicks[0];
                            }

                            // The anchor value always ends up at a tick where a strip ends. With
                            // iStart 0 the first strip runs from one spacing before tick 0 up to
                            // tick 0.
                            RectangleRD Rect = default(RectangleRD);
                            Rect.Y = m_iMarginTop;
                            Rect.Height = m_iHeight - m_iMarginBottom - m_iMarginTop;
                            int iStart2 = iStart;
                            m_gridStripRects.Clear();
                            float fMinX = (int)state.Left;
                            float fMaxX = (int)state.Right;
                            int iPointCount = MajorTickVector.Length;
                            Rect.X = MajorTickVector[2].X;
                            // f2Pixel is the pixel spacing of the first two ticks, and the guard
                            // above ensures that at least two ticks exist. It extrapolates strip
                            // ends before the first tick and past the last one.
                            float f2Pixel = Math.Abs(MajorTickVector[0].X - MajorTickVector[2].X);
                            float fDirSide = bReversedAxisX ? -1.0f : 1.0f;

                            // Each pass moves four points, which is two ticks, and ends once the
                            // last strip leaves the render range or the index runs two points past
                            // the array.
                            for (; fMinX <= Rect.X + Rect.Width && fMaxX >= Rect.X && iStart2 <= iPointCount + 2; iStart2 += 4)
                            {
                                float fStart = 0.0f;
                                float fEnd = 0.0f;
                                fEnd = iStart2 < iPointCount ? MajorTickVector[iStart2].X : Rect.X + (Rect.Width + 2.0f * f2Pixel) * fDirSide;
                                fStart = iStart2 < 2 || iStart2 > iPointCount ? fEnd - f2Pixel * fDirSide : MajorTickVector[iStart2 - 2].X;
                                Rect.Width = Math.Abs(fEnd - fStart);
                                Rect.X = Math.Min(fStart, fEnd);
                                m_gridStripRects.Add(Rect);
                            }
                        }
                        // Strips are clipped to the break segment or to the plot area, and the
                        // previous clip is restored right after, so later drawing is not affected.
                        // The generated geometry is disposed after use.
                        if (0 < m_gridStripRects.Count)
                        {
                            if (bDirectX)
                            {
                                RectangleRD oldClip = m_rd.GetClipRect();
                                if (breakInfo != null)
                                {
                                    m_rd.SetClipRect(breakInfo.Rect);
                                }
                                else
                                {
                                    m_rd.SetClipRect(new RectangleRD((float)m_iMarginLeft, (float)m_iMarginTop, (float)state.Width, (float)(m_iHeight - m_iMarginTop - m_iMarginBottom)));
                                }
                                GObject gobject = m_rd.GenerateRectangles(m_gridStripRects.ToArray(), axisX.m_gridStripColor, axisX.m_gridStripColor
                                    , FillGradient.None, 0f, axisX.m_gridStripColor);
                                m_rd.ApplyVisualObject(gobject);
                                m_rd.SetClipRect(oldClip);
                                GObject.DisposeGObject(gobject);
                            }
                            else
                            {
                                RectangleRD oldClip = m_wpfRenderer.GetClipRect();
                                if (breakInfo != null)
                                {
                                    m_wpfRenderer.SetClipRect(breakInfo.Rect);
                                }
                                else
                                {
                                    m_wpfRenderer.SetClipRect(new RectangleRD((float)m_iMarginLeft, (float)m_iMarginTop, (float)state.Width, (float)(m_iHeight - m_iMarginTop - m_iMarginBottom)));
                                }
                                RenderVisual stripsVisual = m_wpfRenderer.GenerateRectangles(m_gridStripRects.ToArray(), axisX.m_gridStripColor, axisX.m_gridStripColor
                                    , FillGradient.None, 0f, axisX.m_gridStripColor);
                                m_wpfRenderer.ApplyVisualObject(stripsVisual, true);
                                m_wpfRenderer.SetClipRect(oldClip);
                                GObject.DisposeGObject(stripsVisual);
                            }
                        }
                    }
                }
                #endregion

                #region GridLines drawing
                // Grid lines are drawn after the strips so they lie on top of them.
                if (bDrawGrid)
                {
                    #region Minor ticks grid
                    // The minor grid is skipped for custom ticks. Its points are clipped to the
                    // render range before drawing.
                    if (axisX.m_minorGrid != null && axisX.m_minorGrid.m_bVisible && !axisX.m_bCustomTicksEnabled)
                    {
                        PointFloat[] minorGridPoints = ClipVerticalLines(PointsMinorTicks, state.Left, state.Right);
                        if (iGridIndex == 0)
                        {
                            // With scale breaks the cached primary minor grid is released on every
                            // pass, because each segment has different points. Without breaks it
                            // is built once and reused until released elsewhere.
                            if (axisX.HasScaleBreaks(iGridIndex))
                                GObject.ReleaseGObject(ref axisX.m_minorGridObject);

                            if (bDirectX)
                            {
                                if (axisX.m_minorGridObject == null)
                                {
                                    m_rd.DrawLines(GraphicConfiguration.Default, ref axisX.m_minorGridObject, ToGridLines(minorGridPoints, true, axisX.m_minorGrid), true, 1f
                                        , RenderTools.ToPatternKind(axisX.m_minorGrid.m_enumPattern), axisX.m_minorGrid.m_iPatternScale, LineAntialiasMode.None
                                        , axisX.m_minorGrid.m_color.ToArgb(), LineEndCap.Flat, true, false, true);
                                }
                                // Inside a break segment the segment rectangle is first cleared to
                                // white, and only then is the grid applied.
                                if (breakInfo != null)
                                {
                                    GObject clearObject = m_rd.GetForceClearRect(breakInfo.Rect, 0.0, ColorRD.White);
                                    m_rd.ApplyClearObject(clearObject);
                                    GObject.ReleaseGObject(ref clearObject);
                                }
                                m_rd.ApplyVisualObject(axisX.m_minorGridObject);
                            }
                            else
                            {
                                // The WPF path rebuilds the lines on every call and disposes them
                                // once applied; nothing is cached.
                                RenderVisual gridVisual = m_wpfRenderer.DrawLines(ToGridLines(minorGridPoints, true, axisX.m_minorGrid), true, 1f
                                    , RenderTools.ToDashPatternKind(axisX.m_minorGrid.m_enumPattern), axisX.m_minorGrid.m_iPatternScale, LineAntialiasMode.None
                                    , axisX.m_minorGrid.m_color.ToArgb(), LineEndCap.Flat, true, false);
                                if (breakInfo != null)
                                {
                                    RenderVisual clearVisual = m_wpfRenderer.GetForceClearRect(breakInfo.Rect, 0.0, ColorRD.White, ColorRD.White, 0.0);
                                    m_wpfRenderer.ApplyClearObject(clearVisual);
                                    m_wpfRenderer.EndForceClear();
                                    clearVisual.Dispose();
                                }
                                m_wpfRenderer.ApplyVisualObject(gridVisual, true);
                                gridVisual.Dispose();
                            }
                        }
                        else if (iGridIndex == 1)
                        {
                            // The secondary pass caches its minor grid separately and has no break
                            // clear step.
                            if (bDirectX)
                            {
                                if (axisX.m_minorGridObjectSecondary == null)
                                {
                                    m_rd.DrawLines(GraphicConfiguration.Default, ref axisX.m_minorGridObjectSecondary, ToGridLines(minorGridPoints, true, axisX.m_minorGrid), true, 1f
                                        , RenderTools.ToPatternKind(axisX.m_minorGrid.m_enumPattern), axisX.m_minorGrid.m_iPatternScale, LineAntialiasMode.None
                                        , axisX.m_minorGrid.m_color.ToArgb(), LineEndCap.Flat, true, false, true);
                                }
                                m_rd.ApplyVisualObject(axisX.m_minorGridObjectSecondary);
                            }
                            else
                            {
                                RenderVisual gridVisual = m_wpfRenderer.DrawLines(ToGridLines(minorGridPoints, true, axisX.m_minorGrid), true, 1f
                                    , RenderTools.ToDashPatternKind(axisX.m_minorGrid.m_enumPattern), axisX.m_minorGrid.m_iPatternScale, LineAntialiasMode.None
                                    , axisX.m_minorGrid.m_color.ToArgb(), LineEndCap.Flat, true, false);
                                m_wpfRenderer.ApplyVisualObject(gridVisual, true);
                                gridVisual.Dispose();
                            }
                        }
                        // After any break-segment drawing the clipping is cleared, so drawing that
                        // follows is not limited to the segment.
                        if (breakInfo != null)
                        {
                            if (bDirectX)
                            {
                                m_rd.ClearClipping();
                            }
                            else
                            {
                                m_wpfRenderer.ClearClipping();
                            }
                        }
                    }
                    #endregion

                    #region Major ticks grid
                    if (axisX.m_majorGrid != null && axisX.m_majorGrid.m_bVisible)
                    {
                        // Major grid points are clipped with half a pixel of slack on each side,
                        // so a line on the exact range edge survives rounding.
                        PointFloat[] majorGridPoints = ClipVerticalLines(MajorTickVector, state.Left - 0.5f, state.Right + 0.5f);
                        if (iGridIndex == 0)
                        {
                            if (bDirectX)
                            {
                                if (axisX.m_majorGridObject == null)
                                {
                                    // Custom ticks give each grid line its own length, based on
                                    // the break segment width or the chart width. The resulting
                                    // lengths are passed to DrawLines together with a color value
                                    // of 0.
                                    if (axisX.m_bCustomTicksEnabled)
                                    {
                                        int[] lineLengths = null;
                                        if (breakInfo != null)
                                        {
                                            lineLengths = axisX.GetCustomGridLineLengths(majorGridPoints, customTickGridLengths, customTickVisible, m_iHeight, (int)breakInfo.Rect.Width, axisX.m_majorGrid);
                                        }
                                        else
                                        {
                                            lineLengths = axisX.GetCustomGridLineLengths(majorGridPoints, customTickGridLengths, customTickVisible, m_iHeight, m_iWidth, axisX.m_majorGrid);
                                        }
                                        m_rd.DrawLines(GraphicConfiguration.Default, ref axisX.m_majorGridObject, ToGridLines(majorGridPoints, true, axisX.m_majorGrid), true, 1f
                                            , RenderTools.ToPatternKind(axisX.m_majorGrid.m_enumPattern), axisX.m_majorGrid.m_iPatternScale, LineAntialiasMode.None
                                            , 0, LineEndCap.Flat, true, false, lineLengths, true);
                                    }
                                    else
                                    {
                                        m_rd.DrawLines(GraphicConfiguration.Default, ref axisX.m_majorGridObject, ToGridLines(majorGridPoints, true, axisX.m_majorGrid), true, 1f
                                            , RenderTools.ToPatternKind(axisX.m_majorGrid.m_enumPattern), axisX.m_majorGrid.m_iPatternScale, LineAntialiasMode.None
                                            , axisX.m_majorGrid.m_color.ToArgb(), LineEndCap.Flat, true, false, true);
                                    }
                                }

                                // The cached object is applied after the segment clear, so the
                                // grid lies over the white fill; the object itself is kept for
                                // later passes.
                                if (breakInfo != null)
                                {
                                    GObject clearObject = m_rd.GetForceClearRect(breakInfo.Rect, 0.0, ColorRD.White);
                                    m_rd.ApplyClearObject(clearObject);
                                    GObject.ReleaseGObject(ref clearObject);
                                }
                                m_rd.ApplyVisualObject(axisX.m_majorGridObject);
                                if (breakInfo != null)
                                {
                                    m_rd.ClearClipping();
                                }
                            }
                            else
                            {
                                // The WPF path builds a one-pixel non-antialiased style from the
                                // grid settings and disposes it once the grid is applied.
                                LineStyle Style = new LineStyle((IChartNode)null);
                                Style.m_enumAntiAliasing = LineAntialias.None;
                                Style.m_color = axisX.m_majorGrid.m_color;
                                Style.m_enumPattern = axisX.m_majorGrid.m_enumPattern;
                                Style.m_iPatternScale = axisX.m_majorGrid.m_iPatternScale;
                                Style.m_dWidth = 1.0;

                                RenderVisual gridVisual;
                                if (axisX.m_bCustomTicksEnabled)
                                {
                                    // This computes lengths from the same clipped points that are
                                    // drawn.
                                    int[] heights = axisX.GetCustomGridLineLengths(majorGridPoints, customTickGridLengths, customTickVisible, m_iHeight, m_iWidth, axisX.m_majorGrid);
                                    gridVisual = m_wpfRenderer.DrawLines(ToWpfPoints(majorGridPoints, true), true, Style, false, heights);
                                }
                                else
                                {
                                    gridVisual = m_wpfRenderer.DrawLines(ToWpfPoints(majorGridPoints, true), true, Style, false);
                                }
                                // In WPF a force clear needs Begin and End around the clear
                                // object, and it must come before the grid visual is applied.
                                if (breakInfo != null)
                                {
                                    RenderVisual clearVisual = m_wpfRenderer.GetForceClearRect(breakInfo.Rect, 0.0, ColorRD.White, ColorRD.White, 0.0);
                                    m_wpfRenderer.BeginForceClear();
                                    m_wpfRenderer.ApplyClearObject(clearVisual);
                                    m_wpfRenderer.EndForceClear();
                                    clearVisual.Dispose();
                                }
                                m_wpfRenderer.ApplyVisualObject(gridVisual, true);
                                if (breakInfo != null)
                                {
                                    m_wpfRenderer.ClearClipping();
                                }
                                Style.Dispose();
                            }
                        }
                        else if (iGridIndex == 1)
                        {
                            // The secondary major grid is cached like the minor one, and has no
                            // custom length or WPF branch.
                            if (bDirectX)
                            {
                                if (axisX.m_majorGridObjectSecondary == null)
                                {
                                    m_rd.DrawLines(GraphicConfiguration.Default, ref axisX.m_majorGridObjectSecondary, ToGridLines(majorGridPoints, true, axisX.m_majorGrid), true, 1f
                                        , RenderTools.ToPatternKind(axisX.m_majorGrid.m_enumPattern), axisX.m_majorGrid.m_iPatternScale, LineAntialiasMode.None
                                        , axisX.m_majorGrid.m_color.ToArgb(), LineEndCap.Flat, true, false, true);
                                }
                                if (breakInfo != null)
                                {
                                    GObject clearObject = m_rd.GetForceClearRect(breakInfo.Rect, 0.0, ColorRD.White);
                                    m_rd.ApplyClearObject(clearObject);
                                    GObject.ReleaseGObject(ref clearObject);
                                }
                                m_rd.ApplyVisualObject(axisX.m_majorGridObjectSecondary);
                                if (breakInfo != null)
                                {
                                    m_rd.ClearClipping();
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }

            // The bar is drawn only when bDrawAxis is set; the title stage below runs
            // independently of it.
            if (bDrawAxis)
            {
                #region AxisDrawing
                RectangleRD rect = default(RectangleRD);
                float fNibY = 0f;
                // Bottom alignment hangs the bar below the anchor, Center centers it on the anchor
                // and Top puts it above; nibs follow the same rule with their own height.
                // Thickness 4 with anchor 200 gives Y 198 for Center and 196 for Top.
                if (axisX.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    rect.Y = fXAxisPosY;
                    fNibY = rect.Y;
                }
                else if (axisX.m_enumAlignment == AlignmentVertical.Center)
                {
                    rect.Y = fXAxisPosY - (float)axisX.m_dAxisThickness / 2f;
                    fNibY = fXAxisPosY - (float)axisX.m_scaleNib.m_size.Height / 2f;
                }
                else if (axisX.m_enumAlignment == AlignmentVertical.Top)
                {
                    rect.Y = fXAxisPosY - (float)axisX.m_dAxisThickness;
                    fNibY = fXAxisPosY - (float)axisX.m_scaleNib.m_size.Height;
                }
                rect.Width = state.Width;
                rect.Height = (float)axisX.m_dAxisThickness;

                // In a break segment the bar starts at the segment left and is trimmed to the
                // render right. A full-height column of the segment is cleared to white first, so
                // earlier drawing there is wiped.
                if (breakInfo != null)
                {
                    rect.X = breakInfo.Rect.Left;
                    if (state.Right < rect.Right)
                    {
                        rect.Width = state.Right - rect.Left;
                    }
                    RectangleRD clearRect = breakInfo.Rect;
                    clearRect.Y = 0f;
                    clearRect.Height = m_iHeight;
                    if (bDirectX)
                    {
                        GObject clearObject = m_rd.GetForceClearRect(clearRect, 0.0, ColorRD.White);
                        m_rd.ApplyClearObject(clearObject);
                        GObject.ReleaseGObject(ref clearObject);
                    }
                    else
                    {
                        RenderVisual clearVisual = m_wpfRenderer.GetForceClearRect(clearRect, 0.0, ColorRD.White, ColorRD.White, 0.0);
                        m_wpfRenderer.ApplyClearObject(clearVisual);
                        m_wpfRenderer.EndForceClear();
                        clearVisual.Dispose();
                    }
                }
                else
                {
                    rect.X = m_iMarginLeft;
                }

                // The bar rectangle is stored on the axis before drawing, so it reflects exactly
                // what was filled.
                axisX.m_axisRect = rect;
                if (bDirectX)
                {
                    m_rd.FillRectangle(rect, axisX.m_axisColor);
                }
                else
                {
                    m_wpfRenderer.FillRectangle(rect, axisX.m_axisColor);
                }

                // The highlight fills an inset copy of the bar when the mouse is over or dragging
                // the axis and scrolling is allowed: a 50 % blend toward white for Simple, or
                // toward m_blinkColor for Blink, which also advances m_iHighlightStep. Only
                // DirectX draws it.
                if ((axisX.m_mouseOverPart == AxisXYBase.MouseOverPart.Axis || axisX.m_dragPart == AxisXYBase.DragPart.Axis) && axisX.m_bAllowMouseScrolling && bMouseHighlight)
                {
                    if (axisX.m_mouseHighlight == Highlight.Simple)
                    {
                        if (bDirectX)
                        {
                            m_rd.FillRectangle(new RectangleRD(rect.X + 1f, rect.Y + 1f, rect.Width - 2f, rect.Height - 2f)
                                , axisX.m_axisColor.Blend(ColorRD.White, 50.0));
                        }
                    }
                    else if (axisX.m_mouseHighlight == Highlight.Blink)
                    {
                        if (bDirectX)
                        {
                            m_iHighlightStep++;
                            m_rd.FillRectangle(new RectangleRD(rect.X + 1f, rect.Y + 1f, rect.Width - 2f, rect.Height - 2f)
                                , axisX.m_axisColor.Blend(m_blinkColor, 50.0));
                        }
                    }
                }

                // Minor tick marks are drawn only for non-custom ticks and only when minor points
                // were computed.
                if (PointsMinorTicks != null && PointsMinorTicks.Length != 0 && axisX.m_minorTickStyle != null && axisX.m_minorTickStyle.m_bVisible && !axisX.m_bCustomTicksEnabled)
                {
                    if (bDirectX)
                    {
                        List<GObject> minorTickObjects;
                        if (iGridIndex == 0)
                        {
                            minorTickObjects = axisX.m_minorTickObjects;
                        }
                        else
                        {
                            minorTickObjects = axisX.m_minorTickObjectsSecondary;
                        }

                        // The cache list is padded with nulls so iAxisIndex is a valid slot; each
                        // axis index owns its own slot.
                        while (minorTickObjects.Count - 1 < iAxisIndex)
                        {
                            minorTickObjects.Add(null);
                        }

                        // The cached minor ticks are rebuilt when missing, and on every break
                        // segment pass, since the clipped points differ per segment; the old
                        // object is disposed first.
                        if (minorTickObjects[iAxisIndex] == null || breakInfo != null)
                        {
                            PointFloat[] minorTickLines = ClipVerticalLines(PointsMinorTicks, state.Left, state.Right);
                            if (minorTickObjects[iAxisIndex] != null)
                            {
                                GObject.DisposeGObject(minorTickObjects[iAxisIndex]);
                            }
                            minorTickObjects[iAxisIndex] = m_rd.DrawLines(minorTickLines, true, 1f, LinePatternKind.Solid, 1, LineAntialiasMode.None
                                , axisX.m_minorTickStyle.m_color.ToArgb(), LineEndCap.Flat, true, false, true);
                        }
                        m_rd.ApplyVisualObject(minorTickObjects[iAxisIndex]);
                    }
                    else
                    {
                        // The WPF path builds, applies and disposes minor ticks on each call.
                        PointFloat[] minorTickLines = ClipVerticalLines(PointsMinorTicks, state.Left, state.Right);
                        RenderVisual minorTicksVisual = m_wpfRenderer.DrawLines(minorTickLines, true, 1f, LinePatternKind.Solid, 1, LineAntialiasMode.None
                            , axisX.m_minorTickStyle.m_color.ToArgb(), LineEndCap.Flat, true, false);
                        m_wpfRenderer.ApplyVisualObject(minorTicksVisual, true);
                        minorTicksVisual.Dispose();
                    }
                }

                if (MajorTickVector != null && MajorTickVector.Length != 0 && axisX.m_majorTickStyle != null && axisX.m_majorTickStyle.m_bVisible)
                {
                    if (bDirectX)
                    {
                        List<GObject> majorTickObjects;
                        GObject customTicksObject = null;
                        if (iGridIndex == 0)
                        {
                            majorTickObjects = axisX.m_majorTickObjects;
                        }
                        else
                        {
                            majorTickObjects = axisX.m_majorTickObjectsSecondary;
                        }

                        while (majorTickObjects.Count - 1 < iAxisIndex)
                        {
                            majorTickObjects.Add(null);
                        }

                        // Major tick geometry is released after use, so it is rebuilt each pass.
                        // Custom ticks are drawn into a temporary object and released right after
                        // use.
                        if (majorTickObjects[iAxisIndex] == null)
                        {
                            PointFloat[] majorTickLines = ClipVerticalLines(MajorTickVector, state.Left, state.Right);
                            if (axisX.m_bCustomTicksEnabled)
                            {
                                // Custom ticks are drawn with per-tick lengths from
                                // customTickGridLengths and a color value of 0.
                                m_rd.DrawLines(GraphicConfiguration.Default, ref customTicksObject, majorTickLines, true, 1f, LinePatternKind.Solid, 1, LineAntialiasMode.None
                                    , 0, LineEndCap.Flat, true, false, customTickGridLengths, true);
                            }
                            else
                            {
                                majorTickObjects[iAxisIndex] = m_rd.DrawLines(majorTickLines, true, 1f, LinePatternKind.Solid, 1, LineAntialiasMode.None
                                    , axisX.m_majorTickStyle.m_color.ToArgb(), LineEndCap.Flat, true, false, true);
                            }
                        }

                        if (axisX.m_bCustomTicksEnabled)
                        {
                            m_rd.ApplyVisualObject(customTicksObject);
                            RenderTools.Release(customTicksObject);
                        }
                        else
                        {
                            // The non-custom object is disposed and its slot nulled right after
                            // use, so the null check above rebuilds it on the next pass.
                            m_rd.ApplyVisualObject(majorTickObjects[iAxisIndex]);
                            GObject.DisposeGObject(majorTickObjects[iAxisIndex]);
                            majorTickObjects[iAxisIndex] = null;
                        }
                    }
                    else
                    {
                        RenderVisual majorTicksVisual = null;
                        // In WPF the ticks are clipped to the full plot margins rather than to the
                        // break-narrowed render range.
                        PointFloat[] majorTickLines = ClipVerticalLines(MajorTickVector, m_iMarginLeft, m_iWidth - m_iMarginRight);
                        if (axisX.m_bCustomTicksEnabled)
                        {
                            m_wpfRenderer.DrawLines(majorTickLines, true, 1f, LinePatternKind.Solid, 1, LineAntialiasMode.None
                                , 0, LineEndCap.Flat, true, false, customTickGridLengths, ref majorTicksVisual);
                        }
                        else
                        {
                            majorTicksVisual = m_wpfRenderer.DrawLines(majorTickLines, true, 1f, LinePatternKind.Solid, 1, LineAntialiasMode.None
                                , axisX.m_majorTickStyle.m_color.ToArgb(), LineEndCap.Flat, true, false);
                        }
                        m_wpfRenderer.ApplyVisualObject(majorTicksVisual, true);
                        if (majorTicksVisual != null)
                        {
                            majorTicksVisual.Dispose();
                        }
                    }
                }

                // Clipping set for the break segment is cleared once all axis parts are drawn.
                if (breakInfo != null)
                {
                    if (bDirectX)
                    {
                        m_rd.ClearClipping();
                    }
                    else
                    {
                        m_wpfRenderer.ClearClipping();
                    }
                }
                #endregion

                #region Scale nibs at axis end points
                double dXAxisRange = axisX.m_dMaximum - axisX.m_dMinimum;
                // Nibs show only when the visible range touches an end exactly: dVisMin equal to
                // the minimum, or the minimum plus the full range, and the same for dVisMax. Exact
                // double equality is used, so a range differing by rounding gets no nib.
                bool bIsMin = dVisMin == axisX.m_dMinimum || dVisMin == axisX.m_dMinimum + dXAxisRange;
                bool bIsMax = dVisMax == axisX.m_dMaximum || dVisMax == axisX.m_dMaximum + dXAxisRange;

                if (bDrawScaleNibs && (bIsMin || bIsMax))
                {
                    RectangleRD rCloseRect = new RectangleRD(rect.X, fNibY, (float)axisX.m_scaleNib.m_size.Width, (float)axisX.m_scaleNib.m_size.Height);
                    RectangleRD rCloseRectMax = new RectangleRD(rect.X + rect.Width - (float)axisX.m_scaleNib.m_size.Width, fNibY, (float)axisX.m_scaleNib.m_size.Width, (float)axisX.m_scaleNib.m_size.Height);

                    // On a reversed axis the maximum lies at the left, so the left nib rectangle
                    // marks the maximum and the right one the minimum.
                    if (bReversedAxisX)
                    {
                        if (bIsMax)
                            axisX.m_maxNibRect = rCloseRect;
                        if (bIsMin)
                            axisX.m_minNibRect = rCloseRectMax;
                    }
                    else
                    {
                        if (bIsMax)
                            axisX.m_maxNibRect = rCloseRectMax;
                        if (bIsMin)
                            axisX.m_minNibRect = rCloseRect;
                    }

                    // Each nib is filled with its base color, then an inset of one pixel is filled
                    // with nibColor, a 50 % darker blend by default. Hovering or dragging that nib
                    // replaces it with a white or blink blend, and Blink also advances
                    // m_iHighlightStep.
                    ColorRD nibColor = axisX.m_scaleNib.m_color.Blend(ColorRD.Black, 50.0);
                    if (bIsMax)
                    {
                        if (bDirectX)
                        {
                            m_rd.FillRectangle(axisX.m_maxNibRect, axisX.m_scaleNib.m_color);
                        }
                        else
                        {
                            m_wpfRenderer.FillRectangle(axisX.m_maxNibRect, axisX.m_scaleNib.m_color);
                        }
                        if (axisX.m_mouseOverPart == AxisXYBase.MouseOverPart.MaxNib || axisX.m_dragPart == AxisXYBase.DragPart.MaxNib)
                        {
                            if (axisX.m_mouseHighlight == Highlight.Simple)
                                nibColor = axisX.m_scaleNib.m_color.Blend(ColorRD.White, 50.0);
                            else if (axisX.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iHighlightStep++;
                                nibColor = axisX.m_scaleNib.m_color.Blend(m_blinkColor, 50.0);
                            }
                        }

                        if (bDirectX)
                        {
                            m_rd.FillRectangle(new RectangleRD(axisX.m_maxNibRect.X + 1f, axisX.m_maxNibRect.Y + 1f
                                , axisX.m_maxNibRect.Width - 2f, axisX.m_maxNibRect.Height - 2f), nibColor);
                        }
                        else
                        {
                            m_wpfRenderer.FillRectangle(new RectangleRD(axisX.m_maxNibRect.X + 1f, axisX.m_maxNibRect.Y + 1f
                                , axisX.m_maxNibRect.Width - 2f, axisX.m_maxNibRect.Height - 2f), nibColor);
                        }
                    }

                    if (bIsMin)
                    {
                        if (bDirectX)
                        {
                            m_rd.FillRectangle(axisX.m_minNibRect, axisX.m_scaleNib.m_color);
                        }
                        else
                        {
                            m_wpfRenderer.FillRectangle(axisX.m_minNibRect, axisX.m_scaleNib.m_color);
                        }
                        if (axisX.m_mouseOverPart == AxisXYBase.MouseOverPart.MinNib || axisX.m_dragPart == AxisXYBase.DragPart.MinNib)
                        {
                            if (axisX.m_mouseHighlight == Highlight.Simple)
                                nibColor = axisX.m_scaleNib.m_color.Blend(ColorRD.White, 50.0);
                            else if (axisX.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iHighlightStep++;
                                nibColor = axisX.m_scaleNib.m_color.Blend(m_blinkColor, 50.0);
                            }
                        }

                        if (bDirectX)
                        {
                            m_rd.FillRectangle(new RectangleRD(axisX.m_minNibRect.X + 1f, axisX.m_minNibRect.Y + 1f,
                                axisX.m_minNibRect.Width - 2f, axisX.m_minNibRect.Height - 2f), nibColor);
                        }
                        else
                        {
                            m_wpfRenderer.FillRectangle(new RectangleRD(axisX.m_minNibRect.X + 1f, axisX.m_minNibRect.Y + 1f,
                                axisX.m_minNibRect.Width - 2f, axisX.m_minNibRect.Height - 2f), nibColor);
                        }
                    }
                }
                #endregion

                #region Scale breaks
                // A break marker is drawn only for a real break segment (index zero or more) whose
                // style is not the default value.
                if (axisX.HasScaleBreaks(iGridIndex) && breakInfo != null && 0 <= breakInfo.Index)
                {
                    ScaleBreak scaleBreak = axisX.m_scaleBreaks[breakInfo.Index];
                    if (scaleBreak.m_style != default(ScaleBreakStyle))
                    {
                        if (bDirectX)
                        {
                            DrawXAxisBreak(axisX, breakInfo, scaleBreak);
                        }
                        else
                        {
                            DrawXAxisBreakWpf(axisX, breakInfo, scaleBreak);
                        }
                    }
                }
                #endregion
            }

            #region Axis Title
            if (bLayoutTitles)
            {
                // Titles are laid out from the axis anchor line, not from the area rectangle.
                float fTitleYpos = fXAxisPosY;

                bool bXAxisTitleAutoplacement = false;
                if (axisLayout != null)
                {
                    bXAxisTitleAutoplacement = axisLayout.m_bXAxisTitleAutoplacement;
                }
                if (axisX.m_title != null && axisX.m_title.m_bVisible)
                {
                    axisX.m_title.m_rect = RectangleRD.Empty;
                    int iTempTitleDist = axisX.m_title.m_iDistanceFromAxis;
                    AxisTextLabel xAxisTitle;
                    PointFloat vectorPosition;
                    RectangleRD rectF;

                    if (bXAxisTitleAutoplacement)
                    {
                        bool bFirstAxis;
                        // AllTop treats every axis as first, TopThenBottom treats even indexes as
                        // first, BottomThenTop treats odd indexes as first, and any other mode
                        // none.
                        if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && iAxisIndex % 2 == 0))
                            bFirstAxis = true;
                        else if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop)
                            bFirstAxis = (iAxisIndex % 2) == 1;
                        else
                            bFirstAxis = false;

                        int iMajorTickUsed = MajorTickCalculationXAxis(axisX, axisX.m_majorTickStyle, bFirstAxis, true);
                        int iMinorTickUsed = MajorTickCalculationXAxis(axisX, axisX.m_minorTickStyle, bFirstAxis, false);
                        // The title distance is the largest of thickness, major tick use and minor
                        // tick use plus 2, plus the title margin, then the label gap, plus label
                        // height when labels show. Thickness 2, major 8, minor 4 and margin 5 give
                        // 13; gap 3 makes 16 and labels 14 make 30.
                        int iXAxisAutoSeparationDist = (int)(Math.Max(Math.Max(axisX.m_dAxisThickness, (double)iMajorTickUsed), (double)(iMinorTickUsed + 2)) + axisX.m_dChartTitleMargin);
                        int iTickSeparationDist = iXAxisAutoSeparationDist;
                        iXAxisAutoSeparationDist += (int)axisX.m_dLabelTickGap;
                        float ychange = fTitleYpos; //for resetting

                        if (axisX.m_bLabelsVisible)
                        {
                            iXAxisAutoSeparationDist += (int)axisX.m_fLabelsMaxHeight;
                        }

                        // Top alignment moves the title Y down by that distance and Bottom moves
                        // it up; other alignments keep the anchor Y.
                        if (axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            fTitleYpos += iXAxisAutoSeparationDist;
                        }
                        else if (axisX.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            fTitleYpos -= iXAxisAutoSeparationDist;
                        }
                        // The configured distance from the axis is saved, zeroed while the title
                        // is created with the computed Y, and restored after.
                        axisX.m_title.m_iDistanceFromAxis = 0;

                        // A first axis whose tick distance is below the minor tick length has its
                        // title placed from the minor tick length and the margin instead.
                        if (bFirstAxis && iTickSeparationDist < iMinorTickUsed)
                        {
                            fTitleYpos = (float)(ychange - iMinorTickUsed - axisX.m_dChartTitleMargin);
                        }
                        // The WPF path moves the title 2 px further from the axis: up for a first
                        // axis, down otherwise.
                        if (!bDirectX)
                        {
                            fTitleYpos += bFirstAxis ? -2 : 2;
                        }
                    }

                    // The title text is measured only while its measured rectangle is empty, and
                    // the result is cached on the title.
                    if (axisX.m_title.m_measuredRect == RectangleRD.Empty)
                    {
                        axisX.m_title.m_measuredRect = m_measureString.Invoke(axisX.m_title.m_strTitleText, axisX.m_title.m_font);
                    }
                    xAxisTitle = null;

                    // CreateXAxisTitle may add pieces to titleParts; the finished title is added
                    // to titles only on the DirectX path.
                    xAxisTitle = CreateXAxisTitle(axisX, axisX.m_title, fTitleYpos, ref titleParts, bDirectX, false);
                    if (bDirectX)
                    {
                        titles.Add(xAxisTitle);
                    }

                    axisX.m_title.m_iDistanceFromAxis = iTempTitleDist;
                    // When the mouse is over the title and highlighting is on, the label gets the
                    // highlight color.
                    if (m_viewXY.m_mouseInteraction.m_objectUnderMouse == (object)axisX.m_title && axisX.m_title.m_mouseHighlight != Highlight.None)
                    {
                        xAxisTitle.m_color = MouseHighlight(axisX.m_title);
                    }

                    vectorPosition = GetTextPosition(xAxisTitle, m_measureString);
                    // The title rectangle is centered on the text position using the cached
                    // measured size, then stored with its fields truncated to whole pixels.
                    rectF = new RectangleRD(vectorPosition.X - axisX.m_title.m_measuredRect.Width / 2f, vectorPosition.Y - axisX.m_title.m_measuredRect.Height / 2f
                        , axisX.m_title.m_measuredRect.Width, axisX.m_title.m_measuredRect.Height);
                    axisX.m_title.m_rect = new RectangleRD((int)rectF.Left, (int)rectF.Top, (int)rectF.Width, (int)rectF.Height);

                    axisX.m_title.UpdateUIElementOffset();

                    if (bDirectX)
                    {
                        // The title background and border are drawn at once, with a half-pixel
                        // offset and the title's angle.
                        DrawRectangle(rectF, new PointFloat(0.5f, 0.5f), axisX.m_title.m_fill, false, RectangleRD.Empty, axisX.m_title.m_dAngle
                            , axisX.m_title.m_border.m_style, (float)axisX.m_title.m_border.m_dWidth, axisX.m_title.m_border.m_lineColor, axisX.m_title.m_border.m_fillColor, false);
                    }
                    else
                    {
                        DrawRectangleWpf(rectF, new PointFloat(0.5f, 0.5f), axisX.m_title.m_fill, false, RectangleRD.Empty, axisX.m_title.m_dAngle
                            , axisX.m_title.m_border.m_style, (float)axisX.m_title.m_border.m_dWidth, axisX.m_title.m_border.m_lineColor, axisX.m_title.m_border.m_fillColor);
                    }
                }

                if (axisX.m_units != null && axisX.m_units.m_bVisible)
                {
                    axisX.m_units.m_rect = RectangleRD.Empty;
                    // Units are positioned from the anchor line again, independently of where the
                    // title went.
                    fTitleYpos = fXAxisPosY;
                    int iTempUnitsDist = axisX.m_units.m_iDistanceFromAxis;
                    AxisTextLabel unitsTitle;
                    PointFloat vectorPosition2;
                    RectangleRD rectF;

                    if (bXAxisTitleAutoplacement)
                    {
                        // The units distance is the larger of thickness and major tick length,
                        // plus gap and units margin, plus label height when labels show. Thickness
                        // 2, ticks 8, gap 3 and margin 4 give 15, or 29 with 14 px labels.
                        int iUnitsAutoSeparationDist = (int)(Math.Max((int)axisX.m_dAxisThickness, iMajorLineLength) + axisX.m_dLabelTickGap + axisX.m_dChartUnitsMargin);

                        if (axisX.m_bLabelsVisible)
                        {
                            iUnitsAutoSeparationDist += (int)axisX.m_fLabelsMaxHeight;
                        }

                        if (axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            fTitleYpos += iUnitsAutoSeparationDist;
                        }
                        else if (axisX.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            fTitleYpos -= iUnitsAutoSeparationDist;
                        }
                        axisX.m_units.m_iDistanceFromAxis = 0;
                    }

                    if (axisX.m_units.m_measuredRect == RectangleRD.Empty)
                    {
                        axisX.m_units.m_measuredRect = m_measureString.Invoke(axisX.m_units.m_strTitleText, axisX.m_units.m_font);
                    }
                    unitsTitle = null;

                    // Units go through the same title routine with its last flag set to true; the
                    // configured distance is restored afterwards, as for the title.
                    unitsTitle = CreateXAxisTitle(axisX, axisX.m_units, fTitleYpos, ref titleParts, bDirectX, true);
                    if (bDirectX)
                    {
                        titles.Add(unitsTitle);
                    }

                    axisX.m_units.m_iDistanceFromAxis = iTempUnitsDist;
                    // Unlike the title, the units highlight is applied only on the DirectX path.
                    if (bDirectX && m_viewXY.m_mouseInteraction.m_objectUnderMouse == (object)axisX.m_units && axisX.m_units.m_mouseHighlight != Highlight.None)
                    {
                        unitsTitle.m_color = MouseHighlight(axisX.m_units);
                    }

                    vectorPosition2 = GetTextPosition(unitsTitle, m_measureString);
                    rectF = new RectangleRD(vectorPosition2.X - axisX.m_units.m_measuredRect.Width / 2f, vectorPosition2.Y - axisX.m_units.m_measuredRect.Height / 2f
                        , axisX.m_units.m_measuredRect.Width, axisX.m_units.m_measuredRect.Height);
                    axisX.m_units.m_rect = new RectangleRD((int)rectF.Left, (int)rectF.Top, (int)rectF.Width, (int)rectF.Height);

                    axisX.m_units.UpdateUIElementOffset();

                    if (bDirectX)
                    {
                        DrawRectangle(rectF, new PointFloat(0.5f, 0.5f), axisX.m_units.m_fill, false, RectangleRD.Empty, axisX.m_units.m_dAngle,
                            axisX.m_units.m_border.m_style, (float)axisX.m_units.m_border.m_dWidth, axisX.m_units.m_border.m_lineColor, axisX.m_units.m_border.m_fillColor, false);
                    }
                    else
                    {
                        DrawRectangleWpf(rectF, new PointFloat(0.5f, 0.5f), axisX.m_units.m_fill, false, RectangleRD.Empty, axisX.m_units.m_dAngle,
                            axisX.m_units.m_border.m_style, (float)axisX.m_units.m_border.m_dWidth, axisX.m_units.m_border.m_lineColor, axisX.m_units.m_border.m_fillColor);
                    }
                }
            }
            #endregion

            // Closes the render step opened at the start; it is reached only for visible axes.
            axisX.MarkRenderStep(StringTable.Get(84435));
        }
    }
}
