/*
 * Draws every visible Y axis of the XY view in one pass. For each visible axis that passes its
 * checks, it works out the horizontal position, the tick and label geometry and the active area,
 * then gets tick values (computed, cached or custom) and queues tick labels. It then builds and
 * draws grid strips, minor and major grid lines, the axis line, ticks, scale nibs, title, units
 * and mini scale. bDrawAnnotations gates labels, the axis body and all text, while bUpdateAxisGrid
 * gates strips and grid lines. Text is not drawn per axis: tick labels, titles and mini scale text
 * are gathered in lists, drawn in batches after the loop and registered with the view's auto label
 * locator. Any exception ends the pass with a warning through HandleChartMessage.
 */
using System;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
    {
        /// <summary> Draw Y axes that are different from the 'master' Y axis.</summary>
        /// <param name="bDrawAnnotations">Indicates whether annotations should be drawn.</param>
        /// <param name="bUpdateAxisGrid">Indicates whether axis grid should be updated.</param>
        void DrawYAxes(bool bDrawAnnotations, bool bUpdateAxisGrid)
        {
            // labelState carries label text, formats, color, X position and the shared list of
            // queued tick labels; it is one value for the whole call, so a field set for one axis
            // stays until the next axis overwrites it.
            LightningChart.dcnes labelState = default;
            // drawState.amyjr mirrors bDrawAnnotations and gates every label, axis body, title,
            // units and mini scale step below; it is also passed by ref to amykw when end point
            // labels are added.
            LightningChart.dcner drawState = default;
            drawState.amyjr = bDrawAnnotations;
            // Nothing is drawn without a renderer, a view and its Y axis list; this check is
            // outside the try block, so it returns silently rather than reporting a message.
            if (m_rd == null || m_viewXY == null || m_viewXY.m_listYAxes == null)
            {
                return;
            }
            try
            {
                // An empty axis list ends the call before any clip, effect or list work happens.
                if ((m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count) <= 0) return;
                // Plot height is client height minus the view's top and bottom margins; only a
                // negative result returns, so a zero-height plot still enters the loop, where
                // segments under one pixel are skipped later.
                if (m_iClientSizeH - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0) return;

                //For Axis Grid Strips
                if (bUpdateAxisGrid) this.amxfy.Clear();

                this.m_rd.EnableAntiAlias(true);
                this.m_rd.EnableAntiAlias(false);

                // These locals are reused for every axis and reassigned per iteration before use;
                // the format strings and prefix are passed by ref to GetTickValues, which can
                // replace them.
                string formatLabelsNumber;
                string prefix = "";
                int iTickLength = 0;
                int iTickMinorLength = 0;
                int iTickStartYX = 0;
                int iTickEndYX = 0;
                int iMinorTickStartYX = 0;
                int iMinorTickEndYX = 0;
                // amykg is the X coordinate where tick labels are placed; each tick alignment
                // branch below sets it.
                labelState.amykg = 0;
                int x;
                // Outputs of GetCustomTickValues, filled by ref only for axes with custom ticks:
                // grid line flags, the values handed to FillTickSegment, dash styles for custom
                // grid and tick lines, and the longest custom tick length.
                bool[] bCustomGridLineFlags = null;
                double[] customValuesDummy = null;
                int[] customDashStyles = null;
                double customTickLineLength = 0;
                // amykh collects the tick labels of all axes drawn in this call; nothing is drawn
                // from it until DrawRotatedStringBatch after the loop, and it is disposed at the
                // end.
                labelState.amykh = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                // listAllNecks receives title and units text from CreateYAxisTitleText,
                // listBehindNecks the mini scale text, and listUnionNeck the items copied into
                // m_listMousedYAxisTitles after drawing.
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listAllNecks = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBehindNecks = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listUnionNeck = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                // The pre-pass below scans every Y axis in the view, visible or not, so
                // maxPaletteCount is the largest palette among all axes and the effect loaded
                // later has one size that fits any axis using a palette.
                int maxPaletteCount = 0;
                bool usesPalette = false;

                //Axis deciding if we run through more loops of iteration
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (var axis in m_viewXY.m_listYAxes ?? global::tasph<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>.amsyy)
                    {
                        if (axis.m_bUsePalette)
                        {
                            if (axis.m_paletteSeries != null && axis.m_paletteSeries.m_palette != null && axis.m_paletteSeries.m_palette.m_listSteps != null)
                            {
                                var tempPalette = axis.m_paletteSeries.m_palette;
                                if (tempPalette.m_listSteps.Count > 0)
                                {
                                    // When the number of palette steps differs from the count of
                                    // rblhf, rblhk is called first, so the maximum is taken from
                                    // rblhf's count after that call.
                                    if (tempPalette.m_listSteps.Count != tempPalette.rblhf.Count)
                                    {
                                        tempPalette.rblhk();
                                    }
                                    if (maxPaletteCount < tempPalette.rblhf.Count)
                                    {
                                        maxPaletteCount = tempPalette.rblhf.Count;
                                    }
                                    // This flag is replaced per axis at the axis body step, where
                                    // only the current axis's own palette setting and step count
                                    // decide.
                                    usesPalette = true;
                                }
                            }
                        }
                    }
                }

                // Without an axis layout the defaults apply: no grid strips, automatic placement
                // off, layered axes, grid axis index 0 and no title autoplacement.
                ElvaRo.WPF.ChartingMVVM.Views.ViewXY.AxisLayout temp = m_viewXY.m_axisLayout;
                XYAxisGridStrips axisGridStrips = XYAxisGridStrips.None;
                YAxisAutoPlacement autoPlacement = YAxisAutoPlacement.Off;
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                int iYGridAxisIndex = 0;
                bool bAutoPlaceTitle = false;
                if (temp != null) {
                    axisGridStrips = temp.m_axisGridStrips;
                    autoPlacement = temp.m_YAxisAutoPlacement;
                    yAxesLayout = temp.m_YAxesLayout;
                    iYGridAxisIndex = temp.m_iYGridAxisIndex;
                    bAutoPlaceTitle = temp.m_bYAxisTitleAutoplacement;
                
                }
                // iY indexes the visible axis list, and the same index reads m_aYAxisPosition in
                // automatic placement and is compared with iYGridAxisIndex for grid strips.
                for (int iY = 0; iY < m_iVisibleYAxisCount; iY++)
                {
                    var axisState = new LightningChart.dcnet();
                    axisState.amykj = m_listVisibleYAxes[iY];
                    // Null or hidden entries are skipped, so none of their geometry, grid or
                    // labels is updated in this call.
                    if (axisState.amykj == null || !(axisState.amykj.m_bVisible)) continue; //Skips for loop

                    //Optimization: When recalculating the axis, which is not related to the AxisGrid, this part is skipped.
                    if (bUpdateAxisGrid == true && !drawState.amyjr && !(axisState.amykj.m_majorGrid == null) && (axisState.amykj.m_majorGrid.m_bVisible) == false)
                    {
                        // Strips built from Y ticks are still needed when strips are set to Y or
                        // Both, so the axis is skipped only when strips are off or taken from X.
                        if (axisGridStrips == XYAxisGridStrips.None || axisGridStrips == XYAxisGridStrips.X) continue; //Skips for loop
                    }

                    if (axisState.amykj != null && axisState.amykj.m_bVisible)
                    {
                        //To refresh the value of property m_AxisTickTextDirection.
                        axisState.amykj.SetSubNodeOwners(m_viewXY);

                        // The result of AllowMouseScaling is kept as bRTLAxis and later decides
                        // whether the two scale nibs are drawn and their rectangles stored.
                        bool bRTLAxis = axisState.amykj.AllowMouseScaling(m_viewXY);

                        // Label formats, color, range and font are read from the axis on each
                        // iteration.
                        labelState.amyjt = axisState.amykj.m_strLabelsTimeFormat;
                        formatLabelsNumber = axisState.amykj.m_strLabelsNumberFormat;
                        iTickLength = 0;
                        iTickMinorLength = 0;
                        labelState.amyka = axisState.amykj.m_labelsFontColor;
                        double yAxisMin = axisState.amykj.m_dMinimum;
                        double yAxisMax = axisState.amykj.m_dMaximum;
                        axisState.amyjz = axisState.amykj.m_labelsFont;
                        // amyjx is a fresh label position for this axis; its X is set once from
                        // amykg after the tick geometry, and its Y changes for each label.
                        axisState.amyjx = new ElvaRo.RenderingDefinitions.PointFloat();

                        if (autoPlacement == YAxisAutoPlacement.Off)
                        {
                            // Manual placement maps the percent position onto the width between
                            // the view's left and right margins, then adds the pixel offset.
                            // Example: left margin 50, right margin 30, client width 580 and 25
                            // percent give 50 + round(0.25 × 500) = 175; an offset of 5 makes it
                            // 180.
                            x = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axisState.amykj.m_dPositionInPercents / 100 * (m_iClientSizeW - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft));
                            x += axisState.amykj.m_iPositionOffset;
                        }
                        else
                        {
                            // Automatic placement reads the X precomputed for this visible index
                            // in m_aYAxisPosition, truncated to int.
                            x = (int)m_aYAxisPosition[iY];
                        }
                        // x becomes the left edge of the axis line: Left alignment puts the line
                        // wholly left of the position, Center half of it, Right leaves x. The cast
                        // happens before the division, so thickness 3 gives x - 3 for Left and x -
                        // 1 for Center.
                        if (axisState.amykj.m_enumAlignment == AlignmentHorizontal.Left) x -= (int)axisState.amykj.m_dAxisThickness;
                        else if (axisState.amykj.m_enumAlignment == AlignmentHorizontal.Center) x -= (int)axisState.amykj.m_dAxisThickness / 2;
                        // Pending custom ticks are sorted before their values are read, since
                        // label thinning and custom grid strips below walk them in order.
                        if (axisState.amykj.m_bCustomTicksEnabled && axisState.amykj.m_bCustomTicksSortPending) axisState.amykj.UpdateSortedCustomAxisTickList();

                        // values stays null when custom ticks are off until tick values are
                        // computed or taken from the cache below.
                        double[] values = null;
                        if (axisState.amykj.m_bCustomTicksEnabled)
                        {
                            // For custom ticks the values come back from GetCustomTickValues,
                            // which also fills the shared flag, value and dash style arrays and
                            // the custom tick length through its ref parameters.
                            values = axisState.amykj.GetCustomTickValues(ref bCustomGridLineFlags, ref customValuesDummy, ref customDashStyles,
                                bUpdateAxisGrid, drawState.amyjr, ref customTickLineLength);
                        }

                        // Here iTickStartYX and iTickEndYX bound the major tick, amykg gets the
                        // label X, and the active area's X is set to the leftmost point the axis
                        // occupies.
                        if (axisState.amykj.m_majorTickStyle != null)
                        {
                            if (axisState.amykj.m_bCustomTicksEnabled)
                            {
                                // Custom ticks use the longest length reported by
                                // GetCustomTickValues, truncated to int; a hidden major tick style
                                // then overrides either length with 0.
                                iTickLength = (int)customTickLineLength;
                            }
                            else
                            {
                                iTickLength = axisState.amykj.m_majorTickStyle.m_iLineLength;
                            }
                            if (axisState.amykj.m_majorTickStyle.m_bVisible == false)
                            {
                                iTickLength = 0;
                            }

                            if (axisState.amykj.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                            {
                                // Near ticks end at the axis line's right edge and extend left.
                                // Example: x 175, thickness 3, tick 6 and gap 4 give a tick from
                                // 172 to 178 and labels at 168; with labels visible the active
                                // area starts a further label width to the left.
                                iTickStartYX = x - iTickLength + (int)axisState.amykj.m_dAxisThickness;
                                labelState.amykg = iTickStartYX - (int)axisState.amykj.m_dLabelTickGap;
                                iTickEndYX = iTickStartYX + iTickLength;
                                axisState.amykj.m_rectAxisActiveArea.X = labelState.amykg;
                                if (axisState.amykj.m_bLabelsVisible) axisState.amykj.m_rectAxisActiveArea.X -= axisState.amykj.m_fValueLabelMaxSize;
                            }
                            else if (axisState.amykj.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                            {
                                // Far ticks start at x and extend right, with labels a gap beyond
                                // the tick end; the active area starts at the tick start because
                                // the labels lie to its right.
                                iTickStartYX = x;
                                iTickEndYX = x + iTickLength;
                                labelState.amykg = iTickEndYX + (int)axisState.amykj.m_dLabelTickGap;
                                axisState.amykj.m_rectAxisActiveArea.X = iTickStartYX;
                            }
                            else
                            {
                                // Any other alignment centres the tick on the middle of the axis
                                // line and puts labels at x. Example: x 175, thickness 3 and tick
                                // 6 give a tick from 175 - 3 + 1 = 173 to 179.
                                iTickStartYX = x - iTickLength / 2 + (int)(axisState.amykj.m_dAxisThickness / 2);
                                iTickEndYX = iTickStartYX + iTickLength;
                                labelState.amykg = x;
                                axisState.amykj.m_rectAxisActiveArea.X = iTickStartYX;
                            }
                        }
                        else
                        {
                            // Without a major tick style iTickLength stays 0 from the reset above,
                            // so the tick collapses to x; the active area still reserves the gap
                            // plus the label width to the left when labels are shown.
                            iTickStartYX = x;
                            iTickEndYX = iTickStartYX + iTickLength;
                            labelState.amykg = x;
                            axisState.amykj.m_rectAxisActiveArea.X = iTickStartYX;
                            if (axisState.amykj.m_bLabelsVisible) axisState.amykj.m_rectAxisActiveArea.X -= (float)(axisState.amykj.m_dLabelTickGap + axisState.amykj.m_fValueLabelMaxSize);
                        }

                        // The active width covers tick, gap and widest label, but never less than
                        // the axis line. Example: tick 6, gap 4, labels 30 and thickness 3 give
                        // 40; with labels hidden it is max(6, 3) = 6.
                        if (axisState.amykj.m_bLabelsVisible) axisState.amykj.m_rectAxisActiveArea.Width = (float)Math.Max(
                                                              iTickLength + axisState.amykj.m_dLabelTickGap + axisState.amykj.m_fValueLabelMaxSize,
                                                              axisState.amykj.m_dAxisThickness);
                        else axisState.amykj.m_rectAxisActiveArea.Width = (float)Math.Max(iTickLength, axisState.amykj.m_dAxisThickness);

                        // + label x point = label's tick's x point
                        axisState.amyjx.X = labelState.amykg;

                        // MINOR TICKS
                        if (axisState.amykj.m_minorTickStyle != null)
                        {
                            // The minor tick length and span are computed whenever a style exists,
                            // visible or not; visibility is checked later when minor ticks are
                            // built and drawn. Alignment follows the same three cases as the major
                            // ticks.
                            iTickMinorLength = axisState.amykj.m_minorTickStyle.m_iLineLength;

                            if (axisState.amykj.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                            {
                                iMinorTickStartYX = x - iTickMinorLength + (int)axisState.amykj.m_dAxisThickness;
                                iMinorTickEndYX = iMinorTickStartYX + iTickMinorLength;
                            }
                            else if (axisState.amykj.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                            {
                                iMinorTickStartYX = x;
                                iMinorTickEndYX = iMinorTickStartYX + iTickMinorLength;
                            }
                            else
                            {
                                iMinorTickStartYX = x - iTickMinorLength / 2 + (int)(axisState.amykj.m_dAxisThickness / 2);
                                iMinorTickEndYX = iMinorTickStartYX + iTickMinorLength;
                            }
                        }
                        // The log flag selects CreateDivisionLines over CreateTicks for minor
                        // ticks and enables the log minor end point label step.
                        bool bIsCustomAxisLogScale = axisState.amykj.m_scaleType == ScaleType.Logarithmic;

                        float fTop = 0;
                        float fHeight = 0;
                        // The segment's top and height bound the tick mapping, the active area's
                        // vertical span, the axis line, nibs, title and mini scale.
                        axisState.amykj.GetGraphSegmentTopAndHeight(out fTop, out fHeight);

                        // A segment less than one pixel high skips all remaining work for this
                        // axis, including labels, grid, body, title and mini scale, while the X
                        // geometry already set on the axis above stays.
                        if (fHeight < 1) continue; //Skips the for loop.

                        // Negative sizes mean the label width has not been measured yet;
                        // GetMaxLabelsWidth(true) supplies it, and m_fValueLabelMaxSize takes that
                        // width only when it is itself negative.
                        if (axisState.amykj.m_fValueLabelMaxSize < 0 || axisState.amykj.m_iLabelsDimensionsOnAxis < 0) axisState.amykj.m_iLabelsDimensionsOnAxis = axisState.amykj.GetMaxLabelsWidth(true);
                        if (axisState.amykj.m_fValueLabelMaxSize < 0) axisState.amykj.m_fValueLabelMaxSize = axisState.amykj.m_iLabelsDimensionsOnAxis;

                        // Without a cached array, tick values are computed from the segment height
                        // and may update the number format, time format and prefix. With a cache
                        // and no custom ticks, the cached values and formats are used. With both a
                        // cache and custom ticks, the custom values from above are kept.
                        if (axisState.amykj.m_cachedTickValues == null) //Not in array mode
                        {
                            values = axisState.amykj.GetTickValues(fHeight, ref formatLabelsNumber, ref labelState.amyjt, ref prefix,
                                amxcp);
                        }
                        else if (!axisState.amykj.m_bCustomTicksEnabled) //Array mode.
                        {
                            values = axisState.amykj.m_cachedTickValues;
                            labelState.amyjt = axisState.amykj.m_strCachedTimeFormat;
                            formatLabelsNumber = axisState.amykj.m_strCachedNumberFormat;
                            prefix = axisState.amykj.m_strCachedDivFormat;
                        }
                        // The chosen values and formats are written back to the axis, so they
                        // remain readable from it after this call.
                        axisState.amykj.m_aTickValuesMajor0 = values;
                        axisState.amykj.m_strTimeFormat = labelState.amyjt;
                        axisState.amykj.m_strTickTextFormat = formatLabelsNumber;
                        int nGridTicks = 0;
                        if (values != null) nGridTicks = values.Length;
                        // gridPoints has two slots per tick value and t advances by 2 per tick;
                        // zero ticks give an empty array, and null values leave nGridTicks at 0.
                        PointFloat[] gridPoints = new PointFloat[nGridTicks * 2];
                        int t = 0;
                        // amykb starts empty for this axis and is passed by ref to each
                        // BatchTextDrawItem constructed below.
                        axisState.amykb = RectangleRD.Empty;
                        axisState.amykj.m_rectAxisActiveArea.Y = fTop;
                        axisState.amykj.m_rectAxisActiveArea.Height = fHeight;

                        int y;
                        // With custom ticks and no division reduction every label is queued;
                        // otherwise custom labels are thinned by pixel spacing and normal labels
                        // by iLabelInterval.
                        bool bCustomDrawAll =
                            axisState.amykj.m_bCustomTicksEnabled && !axisState.amykj.m_bDivisionReduction;
                        int divisionReductionIfPositive = 0;
                        axisState.amyki = 0;
                        int nRealVisibleLabels = 0;
                        // CalculateLabelStep returns the label interval, and labels are drawn only on ticks
                        // where y is a multiple of it. It also writes amyki, the gap used for
                        // custom-tick thinning, and divisionReductionIfPositive.
                        int iLabelInterval = CalculateLabelStep(axisState.amykj, axisState.amykj.m_dMinimum,
                            axisState.amykj.m_dMaximum, formatLabelsNumber, labelState.amyjt, values, nGridTicks, axisState.amyjz, amxcp, fHeight,
                            ref divisionReductionIfPositive, ref axisState.amyki);
                        // int.MaxValue marks that no custom label has been kept yet, so the first
                        // custom label is always accepted.
                        int lastDrawnYPosition = int.MaxValue;


                        int maxStringLengthOnAxis = -1;
                        //Main Labels.

                        for (y = 0; y < nGridTicks; y++)
                        {
                            // values is non-null inside this loop, because nGridTicks is 0
                            // whenever values is null.
                            double dm = values[y];
                            // FillTickSegment receives gridPoints and slot t for this tick; the
                            // label Y below is read back from gridPoints[t], so this call must
                            // come first.
                            FillTickSegment(iTickStartYX, iTickEndYX, customValuesDummy, axisState.amykj, fTop, fHeight,
                                gridPoints, t, dm, y);

                            // Labels are made only when annotations are drawn, labels are visible
                            // and the value lies within the inclusive axis range;
                            // nRealVisibleLabels counts those in-range ticks even when thinning
                            // later drops the label.
                            if (drawState.amyjr && axisState.amykj.m_bLabelsVisible && axisState.amykj.m_dMinimum <= dm && dm <= axisState.amykj.m_dMaximum)
                            {
                                nRealVisibleLabels++;
                                // DoFormatLabelValue is tried first; a null or empty result falls
                                // back to FormatAxisValue with the current time and number
                                // formats, and if that is empty too, no label is queued.
                                labelState.amyjs = axisState.amykj.DoFormatLabelValue(dm);
                                if (string.IsNullOrEmpty(labelState.amyjs))
                                {
                                    labelState.amyjs = axisState.amykj.FormatAxisValue(dm, labelState.amyjt, formatLabelsNumber,
                                        true);
                                }

                                // The label's Y is the rounded Y of this tick's first grid slot;
                                // its X was fixed to amykg earlier.
                                axisState.amyjx.Y = MathRoutines.RoundToInt(gridPoints[t].Y);
                                bool bDraw2 = false;
                                if (!string.IsNullOrEmpty(labelState.amyjs))
                                {
                                    
                                    // Custom ticks are thinned by pixel spacing against the last
                                    // kept label; other axes keep every tick whose index is a
                                    // multiple of iLabelInterval, so an interval of 3 labels ticks
                                    // 0, 3, 6 and so on.
                                    if (axisState.amykj.m_bCustomTicksEnabled)
                                    {
                                        //If previous tick or next tick is drawn, do not draw this one.
                                        if (bCustomDrawAll || lastDrawnYPosition == int.MaxValue)
                                        {
                                            bDraw2 = true;
                                        }
                                        else
                                        {
                                            if (axisState.amykj.m_bReversed)
                                            {
                                                // On a reversed axis Y grows with value, so a label
                                                // is kept only if it lies more than amyki pixels
                                                // below the last kept one. Example: last 200 and gap
                                                // 15: Y 210 is dropped because 200 < 195 fails, and
                                                // Y 220 is kept because 200 < 205.
                                                if (lastDrawnYPosition < (axisState.amyjx.Y - axisState.amyki))
                                                    bDraw2 = true;
                                                else
                                                    bDraw2 = false;
                                            }
                                            else
                                            {
                                                // On a normal axis Y falls as value grows, so a
                                                // label is kept only if it lies more than amyki
                                                // pixels above the last kept one. Example: last 200
                                                // and gap 15: Y 190 is dropped because 205 < 200
                                                // fails, and Y 180 is kept because 195 < 200.
                                                if ((axisState.amyjx.Y + axisState.amyki) < lastDrawnYPosition)
                                                    bDraw2 = true;
                                                else
                                                    bDraw2 = false;
                                            }
                                        }

                                        if (bDraw2)
                                        {
                                            // Only kept labels move the reference point, so
                                            // spacing is measured from the last drawn label, not
                                            // from the previous tick.
                                            lastDrawnYPosition = (int)axisState.amyjx.Y;
                                        }
                                    }
                                    else
                                    {
                                        //Normal drawing criteria.
                                        if (bCustomDrawAll || y % iLabelInterval == 0 ||
                                            (y == nGridTicks - 1 && iLabelInterval == 1)
                                        )
                                            bDraw2 = true;
                                    }
                                    // Kept labels take their horizontal alignment from the major
                                    // tick style, Near if there is none, are centred vertically on
                                    // the tick, and are added to the shared batch with the axis
                                    // label angle.
                                    if (bDraw2)
                                    {
                                        global::ElvaRo.RenderingDefinitions.Alignment taso = global::ElvaRo.RenderingDefinitions.Alignment.Near;
                                        if (axisState.amykj.m_majorTickStyle != null)
                                        {
                                            // The cast maps by numeric value, so Alignment and
                                            // global::ElvaRo.RenderingDefinitions.Alignment must keep matching member values.
                                            taso = (global::ElvaRo.RenderingDefinitions.Alignment)axisState.amykj.m_majorTickStyle.m_enumAlignment;
                                        }
                                        if (maxStringLengthOnAxis < labelState.amyjs.Length)
                                        {
                                            //Length comparisons depends on how much space this label needs.
                                            maxStringLengthOnAxis = labelState.amyjs.Length;
                                        }
                                        labelState.amykh.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axisState.amyjx, null, labelState.amyjs, axisState.amyjx,
                                            axisState.amyjz, labelState.amyka, taso, global::ElvaRo.RenderingDefinitions.Alignment.Center, axisState.amykj.m_dLabelsAngle,
                                            ref axisState.amykb));
                                    }
                                }
                            }

                            t += 2;
                        }

                        // A threshold of -1 or lower always allows end point labels; otherwise
                        // they are allowed only while fewer in-range ticks than the threshold were
                        // found. Example: threshold 3 allows them with two in-range ticks but not
                        // with three.
                        bool bEndPointValuesAreNotShown = (axisState.amykj.m_iEndPointMajorTickThreshold > -1)
                            ? nRealVisibleLabels < axisState.
                            amykj.m_iEndPointMajorTickThreshold
                            : true;
                        if (drawState.amyjr && axisState.amykj.m_bLabelsVisible && axisState.amykj.m_bEndPointLabelsVisible &&
                            bEndPointValuesAreNotShown)
                        {
                            // The minimum gets its own label when no tick was in range or the
                            // minimum lies below the first tick value. amykw receives the first
                            // label in amykh, or null with index -1 if it is empty, and amyku as a
                            // two-value predicate; amykh also holds labels of axes drawn earlier
                            // in this call.
                            if (nRealVisibleLabels == 0 || yAxisMin < values[0])
                            {
                                int index = labelState.amykh.Count > 0 ? 0 : -1;
                                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem firstLabel =
                                    index >= 0 ? labelState.amykh[index] : null;
                                axisState.amykw(yAxisMin, firstLabel, index, new Func<double, double, bool>(axisState.amyku),
                                    ref drawState, ref labelState);
                            }
                            // The maximum is handled the same way against the last tick value,
                            // with the last queued label at index Count - 1 (-1 when empty) and
                            // amykv as the predicate.
                            if (nRealVisibleLabels == 0 || yAxisMax > values[values.Length - 1])
                            {
                                int index = labelState.amykh.Count - 1;
                                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem lastLabel =
                                    index >= 0 ? labelState.amykh[index] : null;
                                axisState.amykw(yAxisMax, lastLabel, index, new Func<double, double, bool>(axisState.amykv),
                                    ref drawState, ref labelState);
                            }
                        }

                        // Minor tick points are cleared first, so an axis with custom ticks, or
                        // with neither minor grid nor minor ticks visible, has no minor points and
                        // skips the log minor label step and minor drawing.
                        axisState.amykj.m_tickPoints = null;
                        double[] values2 = null;
                        if ((axisState.amykj.m_minorGrid != null && axisState.amykj.m_minorGrid.m_bVisible) ||
                            (axisState.amykj.m_minorTickStyle != null && axisState.amykj.m_minorTickStyle.m_bVisible
                            ))
                        {
                            if (!axisState.amykj.m_bCustomTicksEnabled)
                            {
                                if (bIsCustomAxisLogScale == false)
                                {
                                    // Linear scales build minor ticks from the major values across
                                    // the full axis range, spanning the minor tick X range and
                                    // given the segment's top and bottom.
                                    axisState.amykj.m_tickPoints = CreateTicks(values, axisState.amykj, axisState.amykj.m_dMinimum,
                                        axisState.amykj.m_dMaximum, 1, 1, iMinorTickStartYX, iMinorTickEndYX,
                                        fTop, (fTop + fHeight)).ToRenderingType();
                                }
                                else
                                {
                                    // Log scales derive minor division lines from the major grid
                                    // points, m_iMinorDivCount and the log base; values2 receives
                                    // values that are passed on to AddEndPointLabel below.
                                    axisState.amykj.m_tickPoints = CreateDivisionLines(gridPoints, values, false,
                                        axisState.amykj.m_iMinorDivCount, iMinorTickStartYX, iMinorTickEndYX,
                                        fTop, (fTop + fHeight), axisState.amykj.m_bReversed, axisState.amykj.m_dLogBase, axisState.amykj,
                                        out values2).ToRenderingType();
                                }
                            }
                        }
                        //
                        // YAxes_Log_Minor
                        //
                        if (drawState.amyjr && bIsCustomAxisLogScale && axisState.amykj.m_tickPoints != null &&
                            axisState.amykj.m_tickPoints.Length > 0
                            && labelState.amykh.Count <= axisState.amykj.m_iEndPointMajorTickThreshold &&
                            axisState.amykj.m_bEndPointLabelsVisible)
                        {
                            global::ElvaRo.RenderingDefinitions.Alignment taso = global::ElvaRo.RenderingDefinitions.Alignment.Near;
                            if (axisState.amykj.m_majorTickStyle != null)
                            {
                                taso = (global::ElvaRo.RenderingDefinitions.Alignment)axisState.amykj.m_majorTickStyle.m_enumAlignment;
                            }
                            var iMidAxisThickness = 2;
                            // The label Y is taken from the middle minor tick point at index
                            // Length / 2; iMidAxisThickness is that divisor and is also passed to
                            // AddEndPointLabel.
                            axisState.amyjx.Y = axisState.amykj.m_tickPoints[axisState.amykj.m_tickPoints.Length / iMidAxisThickness].Y;
                            AddEndPointLabel(labelState.amyjt, axisState.amyjx, axisState.amyjz, labelState.amyka, axisState.amykb,
                                iMidAxisThickness, gridPoints,
                                axisState.amykj.m_tickPoints.ToChartType(), values2, labelState.amykh, axisState.amykj, axisState.amykj.m_title,
                                taso, global::ElvaRo.RenderingDefinitions.Alignment.Center);
                        }

                        // Creating grid.
                        int nGridPoints = gridPoints.Length;
                        PointFloat[] skippedPoints;

                        //  Draw the grid lines that go to the opposite graph side, and clear the axis area.
                        {
                            // The segment bounds are read again for this block, and both strips
                            // and grid lines are clipped to axisArea.
                            float fMainTop = 0;
                            float fMainHeight = 0;
                            axisState.amykj.GetGraphSegmentTopAndHeight(out fMainTop, out fMainHeight);

                            // axisArea is the full width between the chart's margins over the
                            // segment's height, intersected with the view's inner graph rectangle.
                            RectangleRD axisArea = new RectangleRD(m_iMarginLeft, fMainTop,
                                (float)(m_iClientSizeW - m_iMarginLeft - (m_iMarginRight)), fMainHeight);
                            axisArea.Intersect(m_viewXY.m_drawRoundGraphRectInside);
                            if (bUpdateAxisGrid)
                            {
                                // Strips come from Y ticks only when set to Y or Both. In stacked
                                // or segmented layouts each axis strips its own segment; in
                                // layered layout only the visible axis at iYGridAxisIndex does.
                                if (axisGridStrips == XYAxisGridStrips.Both || axisGridStrips == XYAxisGridStrips.Y)
                                {
                                    if ((yAxesLayout == YAxesLayout.Stacked)
                                        || (yAxesLayout == YAxesLayout.Segmented)
                                        || (iY == iYGridAxisIndex))
                                    {
                                        if (axisState.amykj.m_bCustomTicksEnabled == true)
                                        {
                                            // Custom grids are taken two at a time, items 0 and 1,
                                            // then 2 and 3 and so on; each pair becomes one band,
                                            // and an odd last item has no partner and makes none.
                                            // Fewer than two items give no bands.
                                            var list = axisState.amykj.m_listSortedCustomGrids;
                                            int listCount = list.Count;
                                            if (listCount > 1)
                                            {
                                                for (int item1Index = 0; item1Index < listCount; item1Index++)
                                                {
                                                    var item1 = list[item1Index];
                                                    float item1YPosition =
                                                        MathRoutines.RoundToInt(axisState.amykj.ValueToCoordInternal(item1.m_dValue,
                                                            fMainTop, fHeight));
                                                    // This second increment, together with the loop's
                                                    // own, moves two items forward per band.
                                                    item1Index++;
                                                    if (item1Index < listCount)
                                                    {
                                                        var item2 = list[item1Index];
                                                        float item2YPosition = MathRoutines.RoundToInt(
                                                            axisState.amykj.ValueToCoordInternal(item2.m_dValue, fMainTop, fHeight));
                                                        float yRectangleStartValue = 0; //For YValues of the rectangle.
                                                        float yRectangleEndValue = 0; //For YValues of the rectangle.
                                                        bool drawRectangle = false;
                                                        // A pair whose values are both current tick values
                                                        // spans between them; if only the first is a tick
                                                        // value, the band runs to the axis maximum; if only
                                                        // the second, it starts at the axis minimum; if
                                                        // neither, no band is added.
                                                        if (
                                                            ElvaRo.Common.InternalExtensions.InternalExtensions.Contains(values, item1.m_dValue) &&
                                                            ElvaRo.Common.InternalExtensions.InternalExtensions.Contains(values, item2.m_dValue))
                                                        {
                                                            yRectangleStartValue = item1YPosition;
                                                            yRectangleEndValue = item2YPosition;
                                                            drawRectangle = true;
                                                        }
                                                        else if (ElvaRo.Common.InternalExtensions.InternalExtensions.Contains(values, item1.m_dValue) &&
                                                                 !ElvaRo.Common.InternalExtensions.InternalExtensions.Contains(values, item2.m_dValue))
                                                        {
                                                            yRectangleStartValue = item1YPosition;
                                                            yRectangleEndValue = MathRoutines.RoundToInt(
                                                                axisState.amykj.ValueToCoordInternal(axisState.amykj.m_dMaximum, fMainTop,
                                                                    fHeight));
                                                            drawRectangle = true;
                                                        }
                                                        else if (ElvaRo.Common.InternalExtensions.InternalExtensions.Contains(values, item2.m_dValue))
                                                        {
                                                            yRectangleStartValue = MathRoutines.RoundToInt(
                                                                axisState.amykj.ValueToCoordInternal(axisState.amykj.m_dMinimum, fMainTop, fHeight));
                                                            yRectangleEndValue = item2YPosition;
                                                            drawRectangle = true;
                                                        }
                                                        if (drawRectangle)
                                                        {
                                                            RectangleRD rrd;
                                                            rrd = new RectangleRD();
                                                            // Each band spans the full width between margins;
                                                            // its height and Y come from the absolute difference
                                                            // and the smaller coordinate, so the order of the
                                                            // two ends does not matter.
                                                            rrd.X = m_iMarginLeft;
                                                            rrd.Width = (m_iClientSizeW - m_iMarginRight - m_iMarginLeft);
                                                            rrd.Height = Math.Abs(yRectangleStartValue - yRectangleEndValue);
                                                            rrd.Y = Math.Min(yRectangleStartValue, yRectangleEndValue);
                                                            this.amxfy.Add(rrd);
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                        else if (2 < nGridPoints)
                                        {
                                            // Normal ticks reach here only with more than two grid
                                            // points, which means at least two tick values, so
                                            // values[1] - values[0] gives a spacing.
                                            int valuesIndex = 0;
                                            int extremeCount = values.Length;
                                            // A stored fill start of NaN or 0 is replaced by
                                            // scanning forward to the first nonzero tick value;
                                            // the start is kept on the axis between calls.
                                            while ((ChartTools.IsNaN(axisState.amykj.m_dGridFillStartValue) || axisState.amykj.m_dGridFillStartValue == 0) &&
                                                   valuesIndex < extremeCount)
                                            {
                                                axisState.amykj.m_dGridFillStartValue = values[valuesIndex++];
                                            }
                                            // Bands alternate, so one period is two tick steps.
                                            // When the stored start's offset within a period
                                            // differs from values[0]'s by more than an eighth of a
                                            // period, bands start at the second tick. Example:
                                            // values 10, 20, 30 give period 20; a stored start of
                                            // 10 gives |10 - 10| = 0, so bands start at values[0];
                                            // a stored start of 20 gives |10 - 0| = 10 > 2.5, so
                                            // they start at values[1] and foundTwo is 2.
                                            var fdivideSpace = (values[1] - values[0]) * 2;
                                            int foundTwo = 0;
                                            if (fdivideSpace / 8.0 <
                                                Math.Abs(Math.Abs(values[0] % fdivideSpace) -
                                                         Math.Abs(axisState.amykj.m_dGridFillStartValue % fdivideSpace)))
                                            {
                                                // The chosen tick value is written back, so the next
                                                // call compares the new first tick against it.
                                                axisState.amykj.m_dGridFillStartValue = values[1];
                                                foundTwo = 2;
                                            }
                                            else
                                            {
                                                axisState.amykj.m_dGridFillStartValue = values[0];
                                            }

                                            RectangleRD rect;
                                            rect = new RectangleRD();
                                            rect.X = m_iMarginLeft;
                                            rect.Y = m_iMarginTop;
                                            rect.Width = (m_iClientSizeW - m_iMarginRight - m_iMarginLeft);
                                            int i = foundTwo; //which one to draw.
                                            // The strip list is cleared here, so only this axis's
                                            // bands remain in it when the list is drawn below.
                                            this.amxfy.Clear();
                                            int notifyBeforeRedrawPointsLength = nGridPoints;
                                            rect.Y = gridPoints[2].Y;
                                            // length is the pixel distance between the first two
                                            // ticks and is used to extend bands beyond the known
                                            // points; axisPositionDiv is +1 on reversed axes and
                                            // -1 otherwise, the direction in which that extension
                                            // goes.
                                            float length = Math.Abs(gridPoints[0].Y - gridPoints[2].Y);
                                            float axisPositionDiv = axisState.amykj.m_bReversed ? 1f : -1f;
                                            // i indexes grid points and advances by 4, which is
                                            // two ticks, so every other tick interval is filled.
                                            // Bands at the start and past the last point are
                                            // extrapolated by length, and the loop ends once i
                                            // exceeds the point count by more than 2 or the
                                            // previous band leaves the segment.
                                            for (; fMainTop <= rect.Y + rect.Height &&
                                                   ((fMainHeight + fMainTop) >= rect.Y &&
                                                    i <= notifyBeforeRedrawPointsLength + 2);
                                                i = i + 2 * 2) 
                                            {
                                                float len1 = 0;
                                                float len2 = 0;
                                                len2 = i < notifyBeforeRedrawPointsLength
                                                    ? gridPoints[i].Y
                                                    : rect.Y + (rect.Height + 2 * length) *
                                                      axisPositionDiv;
                                                len1 = i > 2 && i <= notifyBeforeRedrawPointsLength
                                                    ? gridPoints[i - 2].Y
                                                    : len2 - length * axisPositionDiv;
                                                // Absolute height and the smaller Y make each band a
                                                // valid rectangle whichever way the axis runs.
                                                rect.Height = Math.Abs(len1 - len2);
                                                rect.Y = Math.Min(len2, len1);
                                                if (bUpdateAxisGrid == true)
                                                    this.amxfy.Add(rect);
                                            }
                                        }
                                        // The current clip is saved and set to axisArea for the
                                        // strips, then restored. global::ElvaRo.RenderingEngine.DrawData.Dispose is called on the
                                        // drawn object once it has been drawn.
                                        if (0 < this.amxfy.Count)
                                        {
                                            // The draw data uses the axis grid color for all three
                                            // color arguments and is built from an array copy of
                                            // the strip list.
                                            RectangleRD rectClippingRectState = this.m_rd.GetClipRect();
                                            this.m_rd.SetClipRect(axisArea);
                                            global::ElvaRo.RenderingEngine.DrawData taso = this.m_rd.MakeRectListDrawData(this.amxfy.ToArray(), axisState.amykj.m_colorGrid,
                                                axisState.amykj.m_colorGrid, global::ElvaRo.RenderingDefinitions.Direction.None, 0, axisState.amykj.m_colorGrid); // draw gridlines
                                            this.m_rd.DrawWithDrawData(taso);
                                            global::ElvaRo.RenderingEngine.DrawData.Dispose(taso);
                                            this.m_rd.SetClipRect(rectClippingRectState);
                                        }
                                    }
                                }
                            }

                            // Major grid lines and ticks use skippedPoints, built by FilterPointsByY from
                            // gridPoints and the segment bounds, not gridPoints itself.
                            skippedPoints = FilterPointsByY(gridPoints, fTop, fTop + fHeight);

                            // Draw.
                            if (bUpdateAxisGrid)
                            {
                                // Grid lines are drawn with the clip set to axisArea, and the
                                // previous clip is restored afterwards; the minor grid is drawn
                                // first, then the major grid over it.
                                RectangleRD rectClippingRectState = this.m_rd.GetClipRect();
                                this.m_rd.SetClipRect(axisArea);

                                //MinorGrid drawing. It's here because the clipping needs to be set while it's drawing.
                                if (axisState.amykj.m_minorGrid != null && axisState.amykj.m_minorGrid.m_bVisible &&
                                    !axisState.amykj.m_bCustomTicksEnabled)
                                {
                                    // Minor grid geometry is built from m_tickPoints only while
                                    // m_drawResource1 is null; later calls reuse the stored draw
                                    // data as long as it stays non-null.
                                    if (axisState.amykj.m_drawResource1 == null)
                                    {
                                        this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisState.amykj.m_drawResource1,
                                            CreateLines(axisState.amykj.m_tickPoints.ToChartType(), false, axisState.amykj.m_minorGrid).ToRenderingType(), true, 1,
                                            global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axisState.amykj.m_minorGrid.m_color.ToArgb(),
                                            global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                    }
                                    // The cached minor grid is drawn on every grid pass, whether
                                    // it was built just now or earlier.
                                    this.m_rd.DrawWithDrawData(axisState.amykj.m_drawResource1);
                                }
                                if (axisState.amykj.m_majorGrid != null && axisState.amykj.m_majorGrid.m_bVisible)
                                {
                                    // The major grid is cached in m_drawResource2 the same way,
                                    // built from the points filtered to the segment.
                                    if (axisState.amykj.m_drawResource2 == null)
                                    {
                                        if (axisState.amykj.m_bCustomTicksEnabled)
                                        {
                                            // GetGridLineColors takes the filtered points, the
                                            // custom dash styles and grid flags, and its result is
                                            // passed as the per-line dash style array with color
                                            // 0, so each custom line carries its own style.
                                            int[] dashStyles = axisState.amykj.GetGridLineColors(
                                                skippedPoints.ToRenderingType(), customDashStyles, bCustomGridLineFlags,
                                                m_viewXY,
                                                m_iClientSizeH, m_iClientSizeW, axisState.amykj.m_majorGrid);
                                            //For custom ticks, the dash styles of each line are set here. Code flow is little weird so that the whole list is processed before, so that if there is lots of gridlines, it won t skip dashstyles.
                                            this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisState.amykj.m_drawResource2,
                                                CreateLines(skippedPoints, false, axisState.amykj.m_majorGrid).ToRenderingType(), true, 1,
                                                global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, 0, global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, dashStyles);
                                        }
                                        else
                                        {
                                            this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisState.amykj.m_drawResource2,
                                                CreateLines(skippedPoints, false, axisState.amykj.m_majorGrid).ToRenderingType(), true, 1,
                                                global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axisState.amykj.m_majorGrid.m_color.ToArgb(),
                                                global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                        }
                                    }
                                    // The cached major grid is drawn on every grid pass, under the
                                    // axisArea clip.
                                    this.m_rd.DrawWithDrawData(axisState.amykj.m_drawResource2);
                                }
                                this.m_rd.SetClipRect(rectClippingRectState);
                            }
                        }

                        // Draw the main part.
                        if (drawState.amyjr)
                        {
                            // tempX and the line rectangle undo the alignment shift applied to x
                            // earlier. Left: tempX is x + thickness, the rectangle starts at x and
                            // the nib X is its right edge minus nib width. Center: thickness 3
                            // gives tempX = x + 1, a rectangle starting at x - 0.5 and a nib
                            // centred on tempX. Right: both start at x.
                            int tempX = x;
                            RectangleRD tempRectangleRD = new RectangleRD();

                            float yNibYCoordinate = 0;

                            if (axisState.amykj.m_enumAlignment == AlignmentHorizontal.Left)
                            {
                                tempX += (int)(axisState.amykj.m_dAxisThickness);
                                tempRectangleRD.X = (tempX - (int)axisState.amykj.m_dAxisThickness);
                                yNibYCoordinate = (float)(tempX - axisState.amykj.m_scaleNib.m_size.m_dWidth);
                            }
                            else if (axisState.amykj.m_enumAlignment == AlignmentHorizontal.Center)
                            {
                                tempX += (int)(axisState.amykj.m_dAxisThickness) / 2;
                                tempRectangleRD.X = tempX - (float)(axisState.amykj.m_dAxisThickness) / 2;
                                yNibYCoordinate = tempX - (float)(axisState.amykj.m_scaleNib.m_size.m_dWidth / 2);
                            }
                            else if (axisState.amykj.m_enumAlignment == AlignmentHorizontal.Right)
                            {
                                tempRectangleRD.X = tempX;
                                yNibYCoordinate = tempX;
                            }
                            tempRectangleRD.Width = (float)axisState.amykj.m_dAxisThickness;
                            tempRectangleRD.Y = fTop;
                            tempRectangleRD.Height = fHeight;
                            // The line rectangle is stored on the axis as m_rectAxisLine and drawn
                            // below in the axis color.
                            axisState.amykj.m_rectAxisLine = tempRectangleRD;
                            int intervalCount = 0;
                            if (axisState.amykj.m_paletteSeries?.m_palette?.m_listSteps != null)
                            {
                                intervalCount = axisState.amykj.m_paletteSeries.m_palette.m_listSteps.Count;
                            }
                            // This replaces the pre-pass flag: the palette effect is used only if
                            // this axis uses a palette and has at least one step.
                            usesPalette = (axisState.amykj.m_bUsePalette && intervalCount > 0);
                            if (usesPalette)
                            {
                                // The effect is loaded with maxPaletteCount from the pre-pass, not
                                // this axis's own count. If it fails to load, continue skips the
                                // rest of this axis: line, ticks, nibs, title, units and mini
                                // scale.
                                m_rd.CurrentEffectSet(
                                    m_rd.LoadEffect(
                                        EffectFlags.MultiColorLineEffect, maxPaletteCount));
                                if (!m_rd.CurrentEffectLoaded())
                                {
                                    continue;
                                }
                                this.m_rd.CurrentEffectSetTechnique(tastd.anfys(77855));
                                SetPaletteShaderParameters(axisState.amykj, axisState.amykj.m_paletteSeries.m_palette);
                                this.m_rd.CurrentEffectBegin();
                                // Only the axis rectangle and its highlight are drawn between
                                // BeginPass and EndPass, so only they go through the palette
                                // effect.
                                this.m_rd.CurrentEffectBeginPass(0);
                            }

                            this.m_rd.DrawRect(tempRectangleRD, axisState.amykj.m_axisColor);
                            if (axisState.amykj.IsHighlighted())
                            {
                                // Simple highlight draws an inner rectangle, one pixel in from
                                // each side, in the axis color moved 50 toward white; Blink moves
                                // it toward m_colorBlinkGradient and adds one to
                                // m_iActiveEffectCount.
                                if (axisState.amykj.m_mouseHighlight == Highlight.Simple)
                                {
                                    this.m_rd.DrawRect(new RectangleRD(tempRectangleRD.X + 1,
                                        tempRectangleRD.Y + 1, tempRectangleRD.Width - 2,
                                        tempRectangleRD.Height - 2),
                                        axisState.amykj.m_axisColor.CalculateGradient(
                                            RenderingDefinitions.ColorRD.White, 50));
                                }
                                else if (axisState.amykj.m_mouseHighlight == Highlight.Blink)
                                {
                                    m_iActiveEffectCount++;
                                    this.m_rd.DrawRect(new RectangleRD(tempRectangleRD.X + 1,
                                        tempRectangleRD.Y + 1, tempRectangleRD.Width - 2,
                                        tempRectangleRD.Height - 2),
                                        axisState.amykj.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50));
                                }
                            }

                            if (usesPalette)
                            {
                                m_rd.CurrentEffectEndPass();
                                m_rd.CurrentEffectEnd();
                            }
                            if (axisState.amykj.m_minorTickStyle != null && axisState.amykj.m_tickPoints != null
                                && axisState.amykj.m_tickPoints.Length > 0 && axisState.amykj.m_minorTickStyle.m_bVisible
                                && !axisState.amykj.m_bCustomTicksEnabled)
                            {
                                // Minor tick lines are built once into m_drawResource3 from minor
                                // tick points filtered to the segment, then reused; axes with
                                // custom ticks draw no minor ticks here.
                                if (axisState.amykj.m_drawResource3 == null)
                                {
                                    PointFloat[] skippedMinorPoints =
                                        FilterPointsByY(axisState.amykj.m_tickPoints.ToChartType(), fTop, fTop + fHeight);
                                    this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisState.amykj.m_drawResource3,
                                        skippedMinorPoints.ToRenderingType(),
                                        true, 1, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                                        axisState.amykj.m_minorTickStyle.m_colorRD.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                }
                                this.m_rd.DrawWithDrawData(axisState.amykj.m_drawResource3);
                            }

                            // Major ticks use the same filtered points as the major grid; unlike
                            // the cached resources above, m_drawResource4 is built on every call,
                            // with per-line dash styles and color 0 for custom ticks.
                            if (axisState.amykj.m_majorTickStyle != null && gridPoints != null &&
                                nGridPoints > 0 && axisState.amykj.m_majorTickStyle.m_bVisible)
                            {
                                if (axisState.amykj.m_bCustomTicksEnabled)
                                {
                                    this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisState.amykj.m_drawResource4,
                                        skippedPoints.ToRenderingType(), true, 1, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                                        0, global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, customDashStyles
                                        );
                                }
                                else
                                {
                                    this.m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisState.amykj.m_drawResource4,
                                        skippedPoints.ToRenderingType(), true, 1, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                                        axisState.amykj.m_majorTickStyle.m_colorRD.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                }

                                this.m_rd.DrawWithDrawData(axisState.amykj.m_drawResource4);
                            }

                            if (bRTLAxis)
                            {
                                // tempRect1 sits at the segment top and tempRect2 at its bottom,
                                // both nib-sized at yNibYCoordinate. The max nib is the top one,
                                // or the bottom one on a reversed axis.
                                RectangleRD tempRect1 = new RectangleRD(yNibYCoordinate, fTop,
                                    (float)axisState.amykj.m_scaleNib.m_size.Width,
                                    (float)axisState.amykj.m_scaleNib.m_size.Height);
                                RectangleRD tempRect2 =
                                    new RectangleRD(yNibYCoordinate,
                                        (float)(fTop +
                                                fHeight -
                                                axisState.amykj.m_scaleNib.m_size.Height),
                                        (float)axisState.amykj.m_scaleNib.m_size.Width,
                                        (float)axisState.amykj.m_scaleNib.m_size.Height);
                                if (axisState.amykj.m_bReversed)
                                {
                                    axisState.amykj.m_rectScaleNibMax = tempRect2;
                                }
                                else
                                {
                                    axisState.amykj.m_rectScaleNibMax = tempRect1;
                                }

                                this.m_rd.DrawRect(axisState.amykj.m_rectScaleNibMax, axisState.amykj.m_scaleNib.m_colorRD);

                                // Each nib is an outer rectangle in the nib color plus an inner
                                // one inset by one pixel, moved 50 toward black by default; while
                                // that nib is dragged or overlapped, Simple uses white, and Blink
                                // uses the blink gradient and adds an active effect.
                                ColorRD
                                    cj = axisState.amykj.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);
                                if (axisState.amykj.m_enumMouseActionState == ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase.AxisAction
                                        .DraggingMaxNib ||
                                    axisState.amykj.m_eOverlapState == ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase.OverlapState.NibMax)
                                {
                                    if (axisState.amykj.m_mouseHighlight == Highlight.Simple)
                                    {
                                        cj = axisState.amykj.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                                    }
                                    else if (axisState.amykj.m_mouseHighlight == Highlight.Blink)
                                    {
                                        m_iActiveEffectCount++;
                                        cj = axisState.amykj.m_scaleNib.m_colorRD.CalculateGradient(m_colorBlinkGradient, 50);
                                    }
                                }

                                this.m_rd.DrawRect(
                                    new RectangleRD(axisState.amykj.m_rectScaleNibMax.X + 1,
                                        axisState.amykj.m_rectScaleNibMax.Y + 1, axisState.amykj.m_rectScaleNibMax.Width - 2,
                                        axisState.amykj.m_rectScaleNibMax.Height - 2), cj);

                                // The min nib takes the opposite rectangle from the max nib, so
                                // the two always sit at opposite ends of the segment.
                                if (axisState.amykj.m_bReversed)
                                {
                                    axisState.amykj.m_rectScaleNibMin = tempRect1;
                                }
                                else
                                {
                                    axisState.amykj.m_rectScaleNibMin = tempRect2;
                                }

                                this.m_rd.DrawRect(axisState.amykj.m_rectScaleNibMin, axisState.amykj.m_scaleNib.m_colorRD);

                                cj = axisState.amykj.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);
                                if (axisState.amykj.m_enumMouseActionState == ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase.AxisAction.DraggingMinNib ||
                                    axisState.amykj.m_eOverlapState == ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase.OverlapState.NibMin)
                                {
                                    if (axisState.amykj.m_mouseHighlight == Highlight.Simple)
                                    {
                                        cj = axisState.amykj.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                                    }
                                    else if (axisState.amykj.m_mouseHighlight == Highlight.Blink)
                                    {
                                        m_iActiveEffectCount++;
                                        cj = axisState.amykj.m_scaleNib.m_colorRD.CalculateGradient(m_colorBlinkGradient, 50);
                                    }
                                }

                                this.m_rd.DrawRect(
                                    new RectangleRD(axisState.amykj.m_rectScaleNibMin.X + 1,
                                        axisState.amykj.m_rectScaleNibMin.Y + 1, axisState.amykj.m_rectScaleNibMin.Width - 2,
                                        axisState.amykj.m_rectScaleNibMin.Height - 2), cj);
                            }

                            // + Title
                            if (axisState.amykj.m_title != null)
                            {
                                // The draw rectangle is cleared first, so a hidden title keeps an
                                // empty rectangle instead of the previous frame's.
                                axisState.amykj.m_title.m_rectDraw = RectangleRD.Empty;
                            }

                            if (axisState.amykj.m_title != null && axisState.amykj.m_title.m_bVisible)
                            {
                                int fTitleX = x;
                                int fTitleDistance = axisState.amykj.m_title.m_iDistanceFromAxis;
                                // Autoplacement pushes the title past ticks, gap and labels on the
                                // side given by its horizontal alignment. Example: tick 6, gap 4
                                // and label width 30 give an offset of 40, so x 175 becomes 215
                                // for Right and 135 for Left; other alignments keep x.
                                if (bAutoPlaceTitle)
                                {
                                    // Set the X value so that when combining with Alignment, it always places outside the axis. 
                                    // Calculated to have 2 m_titleDistanceFromAxis horizontal distance, but depending on label placement.
                                    YAxisTitleAlignmentHorizontal horizAlignment =
                                        axisState.amykj.m_title.m_enumHorizAlign;
                                    int tickLength = 0;
                                    if (axisState.amykj.m_majorTickStyle != null && axisState.amykj.m_majorTickStyle.m_bVisible)
                                    {
                                        tickLength = axisState.amykj.m_majorTickStyle.m_iLineLength;
                                    }

                                    int customTickLength = 0;
                                    if (axisState.amykj.m_bCustomTicksEnabled)
                                    {
                                        // With custom ticks, the longest custom tick length is
                                        // used when it exceeds the major tick style's length.
                                        customTickLength = axisState.amykj.GetCustomAxisMaxTickLength();
                                        if (tickLength < customTickLength)
                                        {
                                            tickLength = customTickLength;
                                        }
                                    }
                                    int labelOffset = (int)(tickLength + axisState.amykj.m_dLabelTickGap);
                                    if (axisState.amykj.m_bLabelsVisible)
                                    {
                                        labelOffset += (int)axisState.amykj.m_fValueLabelMaxSize;
                                    }
                                    if (horizAlignment == YAxisTitleAlignmentHorizontal.Right)
                                    {
                                        //axis x location + tick length + m_dLabelTickGap + m_dDefaultTickLabelWidthOnAxisVertical
                                        //For vertical, it is just a matter of adding these values to X location.
                                        fTitleX += labelOffset;
                                    }
                                    else if (horizAlignment == YAxisTitleAlignmentHorizontal.Left)
                                    {
                                        fTitleX -= (labelOffset);
                                    }

                                    // The distance from axis is forced to 0 only for the
                                    // CreateYAxisTitleText call and put back right after it, so
                                    // autoplacement leaves the stored setting unchanged.
                                    axisState.amykj.m_title.m_iDistanceFromAxis =
                                        0; // Force no distance offset, otherwise Alignment is necessary to set for autplacement of title
                                }
                                // CreateYAxisTitleText gets the title X and the segment top and
                                // bottom and adds to listAllNecks and listUnionNeck; the title
                                // text is drawn from listAllNecks after the loop.
                                var devicePoint = CreateYAxisTitleText(axisState.amykj, axisState.amykj.m_title, fTitleX, fTop, fTop + fHeight, ref listAllNecks, ref listUnionNeck);
                                axisState.amykj.m_title.m_iDistanceFromAxis = fTitleDistance; // Restore the autoplacement distance.

                                ElvaRo.RenderingDefinitions.PointFloat screenPoint = GetLabelPosition(devicePoint, this.amxcp);
                                // The measured text size is computed with amxcp only while it is
                                // still empty, then reused on later calls.
                                if (axisState.amykj.m_title.m_rectTextMeasured == RectangleRD.Empty)
                                {
                                    axisState.amykj.m_title.m_rectTextMeasured =
                                        amxcp(axisState.amykj.m_title.m_strTitleText, axisState.amykj.m_title.m_font);
                                }
                                // rectTitle2 is the measured size centred on the screen position
                                // from GetLabelPosition; m_rectDraw keeps a copy with each field
                                // truncated to int, and m_PaintRectangle paints the fill and
                                // border at the title angle.
                                RectangleRD
                                    rectTitle2 =
                                        new RectangleRD(
                                            screenPoint.X -
                                            axisState.amykj.m_title.m_rectTextMeasured.Width / 2,
                                            screenPoint.Y -
                                            axisState.amykj.m_title.m_rectTextMeasured.Height /
                                            2,
                                            axisState.amykj.m_title.m_rectTextMeasured.Width,
                                            axisState.amykj.m_title.m_rectTextMeasured.Height);


                                axisState.amykj.m_title.m_rectDraw = new RectangleRD(
                                     (float)(int)rectTitle2.Location.X,
                                     (float)(int)rectTitle2.Location.Y,
                                     (float)(int)rectTitle2.Size.Width,
                                     (float)(int)rectTitle2.Size.Height
                                    );
                                axisState.amykj.m_title.UpdateDrawRectWPF();
                                m_PaintRectangle(rectTitle2, new PointFloat(0.5f, 0.5f),
                                    axisState.amykj.m_title.m_fill, false,
                                    RectangleRD.Empty, axisState.amykj.m_title.m_dAngle,
                                    axisState.amykj.m_title.m_border.m_style,
                                    (float)axisState.amykj.m_title.m_border.m_dWidth,
                                    axisState.amykj.m_title.m_border.m_color1,
                                    axisState.amykj.m_title.m_border.m_color2, false);

                                // When the mouse is over this title and highlighting is on, the
                                // item's color is switched to the highlight color; the text lists
                                // are drawn only after the loop, so they are drawn after this
                                // change.
                                if (axisState.amykj.m_title == m_viewXY.m_mousedObject.Item &&
                                    axisState.amykj.m_title.m_mouseHighlight != Highlight.None)
                                {
                                    devicePoint.m_color = GetHighlightColor(axisState.amykj.m_title);
                                }
                            }

                            // + Units
                            if (axisState.amykj.m_units != null)
                            {
                                // Like the title, units get an empty draw rectangle first, so
                                // hidden units keep no stale rectangle.
                                axisState.amykj.m_units.m_rectDraw = RectangleRD.Empty;
                            }

                            if (axisState.amykj.m_units != null && axisState.amykj.m_units.m_bVisible)
                            {
                                int fTitleX = x;
                                int fTitleDistance = axisState.amykj.m_units.m_iDistanceFromAxis;
                                // Units use the same autoplacement as the title with 4 more pixels
                                // and without the custom tick length; with tick 6, gap 4 and
                                // labels 30, x 175 becomes 219 for Right and 131 for Left.
                                if (bAutoPlaceTitle)
                                {
                                    // Set the X value so that when combining with Alignment, it always places outside the axis. 
                                    // Calculated to have 2 m_titleDistanceFromAxis horizontal distance, but depending on label placement.
                                    YAxisTitleAlignmentHorizontal horizAlignment =
                                        axisState.amykj.m_units.m_enumHorizAlign;
                                    int tickLength = 0;
                                    if (axisState.amykj.m_majorTickStyle != null && axisState.amykj.m_majorTickStyle.m_bVisible)
                                    {
                                        tickLength = axisState.amykj.m_majorTickStyle.m_iLineLength;
                                    }

                                    int labelOffset = (int)(tickLength + axisState.amykj.m_dLabelTickGap);
                                    if (axisState.amykj.m_bLabelsVisible)
                                    {
                                        labelOffset += (int)axisState.amykj.m_fValueLabelMaxSize;
                                    }
                                    if (horizAlignment == YAxisTitleAlignmentHorizontal.Left)
                                    {
                                        //axis x location + tick length + m_dLabelTickGap + m_dDefaultTickLabelWidthOnAxisVertical
                                        //For vertical, it is just a matter of adding these values to X location.
                                        fTitleX -= (labelOffset + 4);
                                    }
                                    else if (horizAlignment == YAxisTitleAlignmentHorizontal.Right)
                                    {
                                        fTitleX += (labelOffset + 4);
                                    }
                                    axisState.amykj.m_units.m_iDistanceFromAxis =
                                        0; // Force no distance offset, otherwise Alignment is necessary to set for autplacement of title
                                }
                                var devicePoint = CreateYAxisTitleText(axisState.amykj, axisState.amykj.m_units, fTitleX, fTop, fTop + fHeight, ref listAllNecks, ref listUnionNeck);
                                axisState.amykj.m_units.m_iDistanceFromAxis = fTitleDistance; // Restore the autoplacement distance.
                                // Units are measured before GetLabelPosition, while the title is
                                // measured after it; both cache the size once measured.
                                if (axisState.amykj.m_units.m_rectTextMeasured == RectangleRD.Empty)
                                {
                                    axisState.amykj.m_units.m_rectTextMeasured =
                                        amxcp(axisState.amykj.m_units.m_strTitleText, axisState.amykj.m_units.m_font);
                                }
                                ElvaRo.RenderingDefinitions.PointFloat screenPoint = GetLabelPosition(devicePoint, this.amxcp);

                                RectangleRD
                                rectTitle2 =
                                new RectangleRD(
                                    screenPoint.X -
                                    axisState.amykj.m_units.m_rectTextMeasured.Width / 2,
                                    screenPoint.Y -
                                    axisState.amykj.m_units.m_rectTextMeasured.Height /
                                    2,
                                    axisState.amykj.m_units.m_rectTextMeasured.Width,
                                    axisState.amykj.m_units.m_rectTextMeasured.Height);

                                // The stored draw rectangle is the centred rectangle truncated to
                                // whole pixels, and UpdateDrawRectWPF is called after it is set.
                                axisState.amykj.m_units.m_rectDraw = new RectangleRD(
                                        (float)(int)rectTitle2.Location.X,
                                        (float)(int)rectTitle2.Location.Y,
                                        (float)(int)rectTitle2.Size.Width,
                                        (float)(int)rectTitle2.Size.Height);
                                axisState.amykj.m_units.UpdateDrawRectWPF();
                                m_PaintRectangle(rectTitle2, new PointFloat(0.5f, 0.5f),
                                    axisState.amykj.m_units.m_fill, false,
                                    RectangleRD.Empty, axisState.amykj.m_units.m_dAngle,
                                    axisState.amykj.m_units.m_border.m_style,
                                    (float)axisState.amykj.m_units.m_border.m_dWidth,
                                    axisState.amykj.m_units.m_border.m_color1,
                                    axisState.amykj.m_units.m_border.m_color2, false);

                                // Highlighting of the units text works as for the title, by
                                // changing the color of the item created above.
                                if (axisState.amykj.m_units == m_viewXY.m_mousedObject.Item &&
                                    axisState.amykj.m_units.m_mouseHighlight != Highlight.None)
                                {
                                    devicePoint.m_color = GetHighlightColor(axisState.amykj.m_units);
                                }
                            }
                        }

                        // Axis Miniscale Rectangles
                        if ((axisState.amykj.m_miniScale != null) && (drawState.amyjr == true) &&
                            axisState.amykj.m_miniScale.m_bVisible)
                        {
                            // The clip is cleared while the mini scale is drawn and restored
                            // afterwards, so the mini scale can extend beyond the graph area.
                            RectangleRD tempClippingRectangle = m_rd.GetClipRect();
                            m_rd.SetClipRect(RectangleRD.Empty);
                            
                            int num1 = 0;
                            int offsetVert = 0;
                            // In layered layout, num1 counts the other Y axes whose mini scale has
                            // the same horizontal and vertical alignment, and offsetVert is this
                            // axis's index in the full axis list, visible or not; other layouts
                            // keep both at 0 and draw the mini scale unshifted.
                            if (yAxesLayout == YAxesLayout.Layered)
                            {
                                for (int i = m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count, j = 0; j < i; j++)
                                {
                                    if (m_viewXY.m_listYAxes[j] != axisState.amykj &&
                                        (m_viewXY.m_listYAxes[j].m_miniScale.m_enumHorizAlign == axisState.amykj.m_miniScale.m_enumHorizAlign) &&
                                        (m_viewXY.m_listYAxes[j].m_miniScale.m_enumVertAlign == axisState.amykj.m_miniScale.m_enumVertAlign))
                                    {
                                        num1++;
                                    }
                                    else if (m_viewXY.m_listYAxes[j] == axisState.amykj)
                                    {
                                        offsetVert = j;
                                    }
                                }
                            }
                            //Vertical offset.
                            int offsetHorizontal = 0;
                            int offsetVertical = 0;
                            // Mini scales that share an alignment are spread two preferred widths
                            // apart. Example: width 10, num1 2 and index 1 give Left 20, Center
                            // -30 + 20 + 10 = 0 and Right 20 - 40 = -20; offsetVertical stays 0.
                            if (num1 > 0)
                            {
                                if (axisState.amykj.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                                {
                                    offsetHorizontal = (offsetVert) *
                                                       (int)axisState.amykj.m_miniScale.m_preferredSize.m_dWidth * 2;
                                }
                                else if (axisState.amykj.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                                {
                                    offsetHorizontal = -(num1 + 1) *
                                                       (int)axisState.amykj.m_miniScale.m_preferredSize.m_dWidth *
                                                       2 /
                                                       2 + (offsetVert) *
                                                       (int)axisState.amykj.m_miniScale.m_preferredSize.m_dWidth * 2 +
                                                       (int)axisState.amykj.m_miniScale.m_preferredSize.m_dWidth;
                                }
                                else if (axisState.amykj.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                                {
                                    offsetHorizontal = (offsetVert) *
                                                       (int)axisState.amykj.m_miniScale.m_preferredSize.m_dWidth * 2 -
                                                       (num1) *
                                                       (int)axisState.amykj.m_miniScale.m_preferredSize.m_dWidth * 2;
                                }
                            }
                            // DrawYAxisMiniScale gets the segment bounds and both offsets, and its
                            // text is added to listBehindNecks.
                            DrawYAxisMiniScale(axisState.amykj, fTop, fTop + fHeight, offsetHorizontal, offsetVertical,
                                ref listBehindNecks);
                            this.m_rd.SetClipRect(tempClippingRectangle);
                        }
                    }
                } // For loop ends

                // Tick labels of all axes are drawn in one batch under the current clip, then the
                // label, mini scale and title lists are registered with the auto label locator as
                // non-movable.
                this.m_rd.DrawRotatedStringBatch(labelState.amykh, false);
                m_viewXY.m_autoLabelLocator.AddNonMovableTitle(labelState.amykh);
                m_viewXY.m_autoLabelLocator.AddNonMovableTitle(listBehindNecks);
                m_viewXY.m_autoLabelLocator.AddNonMovableTitle(listAllNecks);
                var defClippingRites = this.m_rd.GetClipRect();
                // Mini scale text and titles are drawn with no clip; the mini scale goes first, so
                // titles and units draw over it.
                this.m_rd.SetClipRect(RectangleRD.Empty);

                if (listBehindNecks.Count > 0)
                {
                    //Draws the unions for mini scales first.
                    this.m_rd.DrawRotatedStringBatch(listBehindNecks, false);
                }

                // m_listMousedYAxisTitles is emptied on each call and refilled from listUnionNeck,
                // so it holds only this pass's items.
                if (this.m_viewXY.m_listMousedYAxisTitles != null) this.m_viewXY.m_listMousedYAxisTitles.Clear();//Resets unions
                if (listAllNecks.Count > 0)
                {
                    this.m_rd.DrawRotatedStringBatch(listAllNecks, false);

                }
                if (0 < listUnionNeck.Count)
                {
                    this.m_viewXY.m_listMousedYAxisTitles.AddRange(listUnionNeck);
                }

                // The clip saved before the text batches is restored before the lists are
                // released.
                this.m_rd.SetClipRect(defClippingRites);
                // All four lists are disposed and emptied at the end of a pass that completes; an
                // exception thrown earlier skips this step.
                ExtensionsClass.DisposeAllAndClear(labelState.amykh);
                ExtensionsClass.DisposeAllAndClear(listAllNecks);
                ExtensionsClass.DisposeAllAndClear(listBehindNecks);
                ExtensionsClass.DisposeAllAndClear(listUnionNeck);
            }
            catch (Exception ex)
            {
                // Any exception inside the try block is reported as a warning with its text and
                // stack trace and is not rethrown, so drawing stops partway for this call.
                HandleChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, ex.ToString(),
                    ex.StackTrace, false, ex);
            }
        }
    }
}
