/*
 * Lays out and draws pieces of an XY chart's Y axes and of a triggering X axis, all on shared
 * chart state: the view's margins, the right-edge value mturc and the renderer m_rd. Title
 * placement computes a pixel offset from tick and label sizes and then passes it to mtvqu,
 * changing the title's distance field only for the length of that call. The label-step routine
 * measures the formatted minimum, maximum and tick values so labels along an axis do not overlap.
 * The mini-scale routine sizes and places a small Y and X scale bar pair and queues its labels.
 * Static triggering grids are built once into fields on the axis and drawn again from those fields
 * on later calls.
 */
using HelperClasses;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Data;
using ElvaRo.WPF.ChartingMVVM.Interaction;
using ElvaRo.WPF.ChartingMVVM.Navigation;
using ElvaRo.WPF.ChartingMVVM.PlatformGraphics;
using ElvaRo.WPF.ChartingMVVM.Resources;
using ElvaRo.WPF.ChartingMVVM.Rulers;
using ElvaRo.WPF.ChartingMVVM.Scaling;
using ElvaRo.WPF.ChartingMVVM.Services;
using ElvaRo.WPF.ChartingMVVM.Services.DataProcesing;
using ElvaRo.WPF.ChartingMVVM.Tools;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.CustomTick;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Geometry;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Legends;
using ElvaRo.WPF.ChartingMVVM.Highlighting;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, System.Windows.IWeakEventListener, IDisposable, IChartNode, IChartNodeInt
    {
        #region private


        /// <summary>
        /// Returns the report from mtvqu for one Y axis title after shifting dx. A right-aligned
        /// axis gets one extra pixel. When collision handling applies, either alignment gets 5 more
        /// pixels. A top title is moved past the ticks and labels instead of using its own distance
        /// from the axis.
        /// </summary>
        private AddOnReport mtvqe(bool bRenderOutsideAxes, ref List<AddOnReport> listBoundsVisible, ref List<AddOnReport> listBoundsHidden, bool bIsTopTitle, AxisY axisY, AxisYTitle axisTitle, float fLocationY, float height, int dx)
        {
            if (axisY.m_enumAlignment == AlignmentHorizontal.Right)
            {
                dx++;
                // This only applies when drawing inside the axes and mtuzv reports a collision
                // amount other than None; the left branch below applies the same 5-pixel rule.
                if (!bRenderOutsideAxes && mtuzv != null && mtuzv.mttbd != AxisCollisionAmounts.None)
                {
                    dx += 5;
                }
            }
            else if (axisY.m_enumAlignment == AlignmentHorizontal.Left)
            {
                if (!bRenderOutsideAxes && mtuzv != null && mtuzv.mttbd != AxisCollisionAmounts.None)
                {
                    dx += 5;
                }
            }
            // Saved because a top title sets the distance to zero before mtvqu and it must be put
            // back after the call.
            int savedAxisTitleDistance = axisTitle.m_iDistanceFromAxis;
            if (bIsTopTitle)
            {
                YAxisTitleAlignmentHorizontal enumHorizAlign = axisTitle.m_enumHorizAlign;
                int iMaximumTickLength = 0;
                // Starts from the visible major tick length; hidden or missing major tick styles
                // count as 0.
                if (axisY.m_majorTickStyle != null && axisY.m_majorTickStyle.m_bVisible)
                {
                    iMaximumTickLength = axisY.m_majorTickStyle.m_iLineLength;
                }
                int maxCustomTickLength = 0;
                // The larger of the major tick length and the custom tick length (mucug) wins, so
                // the title clears whichever ticks are longer.
                if (axisY.m_bCustomTicksEnabled)
                {
                    maxCustomTickLength = axisY.mucug();
                    if (iMaximumTickLength < maxCustomTickLength)
                    {
                        iMaximumTickLength = maxCustomTickLength;
                    }
                }
                // Distance from the axis to the outer edge of the labels, for example tick 6 + gap
                // 3 = 9, plus label size mucsg 20 = 29 when labels are visible and mudhv is set.
                int dLabelLength = (int)(iMaximumTickLength + axisY.m_dLabelTickGap);
                if (axisY.m_bLabelsVisible && axisY.mudhv)
                {
                    dLabelLength += (int)axisY.mucsg;
                }
                // A right-aligned title moves +29 in that example and a left-aligned one moves
                // -29; any other alignment leaves dx as it is.
                if (enumHorizAlign == YAxisTitleAlignmentHorizontal.Right)
                {
                    dx += dLabelLength;
                }
                else if (enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
                {
                    dx -= dLabelLength;
                }
                // With the distance zeroed, mtvqu places the top title by dx alone.
                axisTitle.m_iDistanceFromAxis = 0;
            }
            AddOnReport ret = mtvqu(axisY, axisTitle, dx, fLocationY, fLocationY + height, ref listBoundsVisible, ref listBoundsHidden, bRenderOutsideAxes);
            // Restored straight after mtvqu so the stored setting is the same when this method
            // returns.
            axisTitle.m_iDistanceFromAxis = savedAxisTitleDistance;

            if (bRenderOutsideAxes)
            {
                // When drawing outside the axes, the rectangle is measured only if it is still
                // empty, so an earlier value is kept.
                if (axisTitle.mtsnr == RectangleRD.Empty)
                {
                    axisTitle.mtsnr = this.mtuvd(axisTitle.m_strTitleText, axisTitle.mtsaa);
                }
            }
            else
            {
                // Inside the axes the rectangle is measured again on every call and also copied
                // into the returned report.
                axisTitle.mtsnr = this.mtuvd(axisTitle.m_strTitleText, axisTitle.mtsaa);
                ret.mtsoa = axisTitle.mtsnr;
            }
            return ret;
        }
        /// <summary>
        /// Fills points[index] and points[index + 1] with one horizontal tick segment at the Y
        /// pixel of value. The caller must size points to hold index + 1. When custom ticks are
        /// enabled, tickLengths must hold tickIndex and the major tick style must be non-null.
        /// </summary>
        private static void mtvqf(int ix0, int ix1, double[] tickLengths, AxisY axisY, float rx0, float rx1, PointFloat[] points, int index, double value, int tickIndex)
        {
            // The Y pixel comes from mucxg between rx0 and rx1, rounded to a whole pixel.
            points[index].Y = MathRoutines.RoundToInt(axisY.mucxg(value, rx0, rx1));

            if (axisY.m_bCustomTicksEnabled)
            {
                // Near anchors the tick at ix1 and extends it left by its own length, for example
                // ix1 = 20 with length 4 spans 16 to 20.
                if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    points[index].X = ix1 - (float)tickLengths[tickIndex];
                    points[index + 1].X = ix1;
                }
                else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center places the tick on the midpoint of ix0 and ix1. For example, 10 and
                    // 20 give a midpoint of 15, so a 4-pixel tick spans 13 to 17.
                    float ax = (ix1 + ix0) / (float)2.0;
                    points[index].X = ax - (float)tickLengths[tickIndex] / (float)2.0;
                    points[index + 1].X = ax + (float)tickLengths[tickIndex] / (float)2.0;
                }
                else
                {
                    // Any other alignment starts the tick at ix0 and extends it right by its
                    // length.
                    points[index].X = ix0;
                    points[index + 1].X = ix0 + (float)tickLengths[tickIndex];
                }
            }
            else
            {
                // Without custom ticks, every tick spans the full ix0 to ix1 range.
                points[index].X = ix0;
                points[index + 1].X = ix1;
            }
            // Both ends share one Y, which makes the segment horizontal.
            points[index + 1].Y = points[index].Y;
        }

        /// <summary>
        /// Returns a new array holding the points whose Y lies in the closed range min to max, in
        /// their original order. The bounds are swapped if they are reversed, so min 50 and max 10
        /// both select Y 10 to 50. An empty input, or one with no match, gives an empty array.
        /// </summary>
        private PointFloat[] mtvqg(PointFloat[] points, float min, float max)
        {
            if (min > max)
            {
                float temp = max;
                max = min;
                min = temp;
            }
            // The array is sized for the worst case, where every point passes, and trimmed to the
            // count of kept points after the loop.
            PointFloat[] result = new PointFloat[points.Length];
            int length = points.Length;
            int count = 0;
            for (int i = 0; i < length; i++)
            {
                if (min <= points[i].Y && points[i].Y <= max)
                {
                    result[count++] = points[i];
                }
            }
            Array.Resize(ref result, count);
            return result;
        }

        /// <summary>
        /// Same filtering as mtvqg, but tested on X instead of Y; bounds are swapped in the same
        /// way and both ends are included.
        /// </summary>
        private PointFloat[] mtvqh(PointFloat[] points, float min, float max)
        {
            if (min > max)
            {
                float temp = max;
                max = min;
                min = temp;
            }
            PointFloat[] result = new PointFloat[points.Length];
            int length = points.Length;
            int count = 0;
            for (int i = 0; i < length; i++)
            {
                if (min <= points[i].X && points[i].X <= max)
                {
                    result[count++] = points[i];
                }
            }
            Array.Resize(ref result, count);
            return result;
        }
        /// <summary>
        /// Returns how many tick labels to step over so labels fit along an axis of length
        /// axisSize. It measures the formatted maximum and minimum with mtuvd, and the first
        /// legSize entries of legX with measurer. It also reports the longest label length through
        /// maxChars and the largest label size, from HelperRoutines.mtxdd at the label angle,
        /// through maxLabelHeight.
        /// </summary>
        private int mtvqi(AxisBase axisScale, double minVal, double maxVal, string formatType, string val3, double[] legX, int legSize, GetTickTextParamsXY guard, wjugf measurer, float axisSize, ref int maxChars, ref int maxLabelHeight)
        {
            int axisDrawLabelStep = 1;  //Start with 1: draw all labels
            double maxLegX;
            string context = axisScale.FormatAxisValue(maxVal, val3, formatType, true);

            bool foundText = false;
            SharpDX.Vector2 v1 = new SharpDX.Vector2(0.0f, 1.0f);

            RectangleRD textSize;
            if (string.IsNullOrEmpty(context) == false)         //not null or empty
            {
                // When the maximum formats to non-empty text, both outputs are overwritten instead
                // of compared, so values the caller passed in are dropped. If the text is empty,
                // the passed-in values take part in the comparisons below.
                maxChars = context.Length;
                textSize = this.mtuvd(context, guard);
                maxLabelHeight = (int)Math.Ceiling(HelperRoutines.mtxdd(textSize, axisScale.m_dLabelsAngle, v1));
                foundText = true;
            }

            context = axisScale.FormatAxisValue(minVal, val3, formatType, true);     //get formatted
            if (string.IsNullOrEmpty(context) == false)
            {
                textSize = this.mtuvd(context, guard);
                maxLabelHeight = Math.Max(maxLabelHeight, (int)Math.Ceiling(HelperRoutines.mtxdd(textSize, axisScale.m_dLabelsAngle, v1)));

                int len = context.Length;
                if (maxChars < len)
                {
                    maxChars = len;
                }
                foundText = true;
            }

            // legX must have at least legSize entries; an empty formatted value is skipped and
            // does not affect the outputs.
            for (int i = 0; i < legSize; i++)
            {
                maxLegX = legX[i];
                context = axisScale.FormatAxisValue(maxLegX, val3, formatType, true); //get formatted

                if (string.IsNullOrEmpty(context) == false)
                {
                    if (maxChars < context.Length)
                    {
                        maxChars = context.Length;
                    }
                    textSize = measurer(context, guard);

                    int labelHeight = (int)Math.Ceiling(HelperRoutines.mtxdd(textSize, axisScale.m_dLabelsAngle, v1));
                    if (maxLabelHeight < labelHeight)
                    {
                        maxLabelHeight = labelHeight;
                    }
                    foundText = true;
                }
            }

            //maxLabelHeight holds height of the biggest of text strings
            if (foundText == true)
            {
                // Counts how many labels of the largest size fit in the axis length plus 2 pixels,
                // for example (98 + 2) / 20 = 5.
                int possibleDrawLabelStep = ((int)axisSize + 2) / maxLabelHeight;

                // Clamped to 1, so an axis shorter than one label still keeps a usable divisor.
                if (possibleDrawLabelStep < 1)
                {
                    possibleDrawLabelStep = 1;
                }
                // With 12 ticks and room for 5, the step is 12 / 5 + 1 = 3, drawing every third
                // label. With 5 or fewer ticks, every label is drawn.
                if (possibleDrawLabelStep < legSize)
                {
                    axisDrawLabelStep = (legSize / possibleDrawLabelStep) + 1;
                }
            }
            return axisDrawLabelStep;
        }
        /// <summary>
        /// Draws the mini scale of a Y axis: a vertical bar scaled in Y axis units and a horizontal
        /// bar scaled in units of the first X axis. Each bar rounds to a user-friendly range and is
        /// placed inside the margins and between fLocationY and fLocationYEnd, shifted by dx and
        /// dy. Label reports and their shadows are appended to listHidden. Nothing happens when the
        /// view has no X axes.
        /// </summary>
        private void mtvqj(AxisY axisY, float fLocationY, float fLocationYEnd, int dx, int dy, ref List<AddOnReport> listHidden)
        {
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
                return;

            AxisX firstXAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            // The raw ranges come from mtybb using the preferred width for X and the preferred
            // height for Y; the Y value is made positive below.
            axisY.m_miniScale.mtxun = m_viewXY.mtybb(firstXAxis, (int)axisY.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1);
            axisY.m_miniScale.mtxuo = m_viewXY.mtybb(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight, -1, -1);

            if (axisY.m_miniScale.mtxuo < 0)
            {
                axisY.m_miniScale.mtxuo = -axisY.m_miniScale.mtxuo;
            }

            // Each raw range is rounded to the nearest user-friendly major value. The out strings
            // mtxur and mtxus are later used as number formats for the label texts.
            axisY.m_miniScale.mtxup = AxisBase.CalculateUserFriendlyScaleRange(
                axisY.m_miniScale.mtxun, out axisY.m_miniScale.mtxur, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Major);
            axisY.m_miniScale.mtxuq = AxisBase.CalculateUserFriendlyScaleRange(
                axisY.m_miniScale.mtxuo, out axisY.m_miniScale.mtxus, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Major);

            // The preferred pixel size is scaled by friendly range over raw range, so the bar
            // matches the rounded value. For example, a raw 37 rounded to 40 over a preferred 100
            // pixels gives 108 pixels.
            int width = (int)Math.Round(axisY.m_miniScale.mtxup / axisY.m_miniScale.mtxun * (double)axisY.m_miniScale.m_preferredSize.m_dWidth);
            int height2 = (int)Math.Round(axisY.m_miniScale.mtxuq / axisY.m_miniScale.mtxuo * (double)axisY.m_miniScale.m_preferredSize.m_dHeight);

            if (width < 0)
                width = -width;

            if (height2 < 0)
                height2 = -height2;

            int locX = 0;
            float locY = 0;

            // Horizontal placement is within the plot area between the left margin and mturc minus
            // the right margin, then the offset is added. Center subtracts half the width and
            // Right subtracts the full width so the bar ends at the anchor.
            if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                locX = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.m_iX;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                locX = (m_viewXY.m_iMarginLeft + mturc - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.m_iX - width / 2;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
            {
                locX = mturc - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.m_iX - width;
            }
            // Vertical placement works the same way between fLocationY and fLocationYEnd. height2
            // / 2 is integer division, so odd heights round down.
            if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
            {
                locY = fLocationY + axisY.m_miniScale.m_offset.m_iY;
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
            {
                locY = (fLocationY + fLocationYEnd) / 2 + axisY.m_miniScale.m_offset.m_iY - height2 / 2;
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
            {
                locY = fLocationYEnd + axisY.m_miniScale.m_offset.m_iY - height2;
            }
            locX += dx;
            locY += dy;
            // The final pixel position is passed to muddw on the first X axis and on the Y axis,
            // and the results are stored in mtxut and mtxuu.
            firstXAxis.muddw(locX, out axisY.m_miniScale.mtxut, false);
            axisY.muddw(locY, out axisY.m_miniScale.mtxuu);

            int lineThickness = 1;
            int miniThickMarg = 2;
            // End caps are the bar thickness plus 2 pixels on each side. For example, a 4-pixel
            // bar gets 8-pixel caps starting at locX - 2, centered on the bar.
            int thickness = axisY.m_miniScale.m_iThickness + 2 * miniThickMarg;
            if (axisY.m_miniScale.m_bShowY == true)
            {
                // A logarithmic Y axis only produces an information message, and no vertical bar
                // or Y label is drawn.
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    mtucv(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "mini scale for y axis can be used only if y axis has lin scale type.", "", false, null);
                }
                else
                {
                    // The vertical bar starts 1 pixel below the top cap. Center direction takes 1
                    // more pixel off its length, which leaves room for the X bar that crosses its
                    // middle.
                    int fltsliderThickness = height2 - lineThickness;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        fltsliderThickness -= lineThickness;
                    }
                    m_rd.mttdw(new RectangleRD(locX, locY + lineThickness, axisY.m_miniScale.m_iThickness, fltsliderThickness), axisY.m_miniScale.mtsnw);
                    m_rd.mttdw(new RectangleRD((locX - thickness / 2) + axisY.m_miniScale.m_iThickness / 2, locY, thickness, lineThickness), axisY.m_miniScale.mtsnw);
                    int lineXR = miniThickMarg;

                    // The bottom cap is only 2 pixels wide when the X bar also starts at that
                    // corner. It is full cap width when the X bar is hidden or centered.
                    if ((axisY.m_miniScale.m_bShowX == false) || (axisY.m_miniScale.Direction == VerticalDirection.Center))
                    {
                        lineXR = thickness;
                    }
                    m_rd.mttdw(new RectangleRD((locX - thickness / 2) + axisY.m_miniScale.m_iThickness / 2, (locY + height2) - lineThickness, lineXR, lineThickness), axisY.m_miniScale.mtsnw);
                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The label text is the rounded Y range, formatted with mtxus, followed by
                        // the Y axis units text.
                        string text = axisY.m_miniScale.mtxuq.ToString(axisY.m_miniScale.mtxus) + " " + axisY.m_units.m_strTitleText;
                        Alignment labelAlignV = Alignment.Center;
                        Alignment labelAlignH = Alignment.Near;
                        int x = locX - axisY.m_miniScale.m_labelY.m_iDistance;
                        float optLocY = 0.0f;
                        // The label sits left of the bar by m_iDistance. Near pins it to the bar's
                        // top and Far to its bottom, with the text alignment flipped so the text
                        // extends away from that end.
                        if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            labelAlignV = Alignment.Far;
                            optLocY = locY;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            labelAlignV = Alignment.Center;
                            optLocY = locY + height2 / 2;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            labelAlignV = Alignment.Near;
                            optLocY = locY + height2;
                        }
                        GetTickTextParamsXY itemParams = axisY.m_miniScale.m_labelY.mtsaa;

                        AddOnReport report = new AddOnReport(axisY.m_miniScale.m_labelY, null,
                            text, new PointFloat(x, optLocY),
                            itemParams, axisY.m_miniScale.m_labelY.mtsnw,
                            (Alignment)labelAlignH, (Alignment)labelAlignV,
                            axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.mtsnr);
                        // Shadow reports are added before the label's own report, so in listHidden
                        // they come ahead of the text.
                        listHidden.AddRange(axisY.m_miniScale.m_labelY.m_shadow.mtxcn(report));
                        listHidden.Add(report);

                        // The text is measured again here so the background rectangle below uses
                        // the current size.
                        axisY.m_miniScale.m_labelY.mtsnr = this.mtuvd(text, itemParams);

                        // The point from mtvij is the center of a rectangle the size of the
                        // measured text. mtvpu draws the label's fill and border there with the
                        // same angle.
                        PointFloat pf = mtvij(report, mtuvd);
                        RectangleRD visualRect = new RectangleRD(
                            pf.X - axisY.m_miniScale.m_labelY.mtsnr.Width / 2.0f,
                            pf.Y - axisY.m_miniScale.m_labelY.mtsnr.Height / 2.0f,
                            axisY.m_miniScale.m_labelY.mtsnr.Width,
                            axisY.m_miniScale.m_labelY.mtsnr.Height);
                        mtvpu(visualRect, new PointFloat(0.5f,0.5f), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.mtubx, axisY.m_miniScale.m_labelY.m_border.mtuby, false);
                    }
                }
            }
            if (axisY.m_miniScale.m_bShowX == true)
            {
                // A logarithmic first X axis also only produces a message, and no horizontal bar
                // or X label is drawn.
                if (firstXAxis.m_scaleType == ScaleType.Logarithmic)
                {
                    mtucv(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "mini scale for x axis can be used only if x axis has lin scale type.", "", false, null);
                }
                else
                {
                    // The X bar runs along the top of the box by default. Near moves it to the
                    // bottom. Center, when the Y bar is shown, moves it to the vertical middle and
                    // drops the left end cap, because it crosses the Y bar there.
                    float lineOptLocY = locY;
                    bool drawLeftEdge = true;
                    if ((axisY.m_miniScale.m_enumDirection == VerticalDirection.Center) && (axisY.m_miniScale.m_bShowY == true))
                    {
                        lineOptLocY = (locY + (height2 / 2)) - (axisY.m_miniScale.m_iThickness / 2);
                        drawLeftEdge = false;
                    }
                    else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Near)
                    {
                        lineOptLocY = (locY + height2) - axisY.m_miniScale.m_iThickness;
                    }
                    // With the Y bar shown, the X bar starts right after it and is shortened by
                    // the Y bar's thickness plus 1 pixel.
                    int fltsliderThickness = width - axisY.m_miniScale.m_iThickness - lineThickness;
                    int lineXR = locX + axisY.m_miniScale.m_iThickness;
                    float lineLocY = locY + height2;
                    int lineLeftLocY = miniThickMarg;
                    // Without a Y bar, the X bar spans the width minus 1 pixel at each end, and
                    // the left cap becomes full cap height centered on the bar.
                    if (axisY.m_miniScale.m_bShowY == false)
                    {
                        lineXR = locX + lineThickness;
                        fltsliderThickness = width - (2 * lineThickness);
                        lineLocY = lineOptLocY - (thickness / 2) + (axisY.m_miniScale.m_iThickness / 2);
                        lineLeftLocY = thickness;

                    }
                    m_rd.mttdw(new RectangleRD(lineXR, lineOptLocY, fltsliderThickness, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.mtsnw);
                    if (drawLeftEdge == true)
                    {
                        m_rd.mttdw(new RectangleRD(locX, lineLocY, lineThickness, lineLeftLocY), axisY.m_miniScale.mtsnw);
                    }
                    // The right end cap is always drawn, at the last pixel column of the width,
                    // with full cap height centered on the bar.
                    m_rd.mttdw(new RectangleRD((locX + width) - lineThickness, (lineOptLocY - (thickness / 2)) + (axisY.m_miniScale.m_iThickness / 2), lineThickness, thickness), axisY.m_miniScale.mtsnw);
                    if (axisY.m_miniScale.m_labelX.m_bVisible == true)
                    {
                        // The label text is the rounded X range, formatted with mtxur, followed by
                        // the first X axis's units text; it is centered horizontally on the bar.
                        string text = axisY.m_miniScale.mtxup.ToString(axisY.m_miniScale.mtxur) + " " + firstXAxis.m_units.m_strTitleText;
                        Alignment labelAlignV = axisY.m_miniScale.m_labelX.m_enumAlign;
                        Alignment labelAlignH = Alignment.Center;
                        int x = locX + (width / 2);
                        float optLocY = 0.0f;
                        // Near places the label above the bar by m_iDistance, Center on the bar's
                        // middle and Far below the bar by the same distance; the alignment setting
                        // is also passed as the text's vertical alignment.
                        if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            optLocY = lineOptLocY - axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            optLocY = lineOptLocY + (axisY.m_miniScale.m_iThickness / 2);
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            optLocY = (lineOptLocY + axisY.m_miniScale.m_iThickness) + axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        GetTickTextParamsXY itemParams = axisY.m_miniScale.m_labelX.mtsaa;

                        AddOnReport report = new AddOnReport(axisY.m_miniScale.m_labelX, null,
                            text, new PointFloat(x, optLocY),
                            itemParams, axisY.m_miniScale.m_labelX.mtsnw,
                            (Alignment)labelAlignH, (Alignment)labelAlignV,
                            axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.mtsnr);
                        listHidden.AddRange(axisY.m_miniScale.m_labelX.m_shadow.mtxcn(report));
                        listHidden.Add(report);

                        axisY.m_miniScale.m_labelX.mtsnr = this.mtuvd(text, itemParams);

                        PointFloat pf = mtvij(report, mtuvd);
                        RectangleRD visualRect = new RectangleRD(
                            pf.X - axisY.m_miniScale.m_labelX.mtsnr.Width / 2.0f,
                            pf.Y - axisY.m_miniScale.m_labelX.mtsnr.Height / 2.0f,
                            axisY.m_miniScale.m_labelX.mtsnr.Width,
                            axisY.m_miniScale.m_labelX.mtsnr.Height);
                        mtvpu(visualRect, new PointFloat(0.5f,0.5f), axisY.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.mtubx, axisY.m_miniScale.m_labelX.m_border.mtuby, false);
                    }
                }
            }
        }
        /// <summary>
        /// Draws the major grid of an X axis for one value by calling mtvqp. When
        /// customTickChanging carries an mtwyn of 0 or more, it then hands the axis's mudck and
        /// mudcm lists to FastObjectListPool.mttrk. Nothing is drawn when the major grid is missing
        /// or hidden.
        /// </summary>
        private void mtvqk(AxisX axisScale, int x0, int x1, double val, double baseVal, int dx, CustomTickChanging customTickChanging)
        {
            if (axisScale.m_majorGrid == null || axisScale.m_majorGrid.m_bVisible == false)
                return;

            bool trigGrid = false;
            bool trigOnly = true;
            List<AddOnReport> notRendered = null;
            List<AddOnReport> shadows1 = null;
            List<AddOnReport> shadows2 = null;

            // m_rd.mtten is called with true and then with false before the grid is drawn.
            m_rd.mtten(true);
            m_rd.mtten(false);
            // The grid spans from the top margin over the height of mtxxm. The output lists start
            // as null and are passed by reference, and the flags select a grid-only pass.
            mtvqp(axisScale, x0, x1, this.m_viewXY.m_iMarginTop, m_viewXY.mtxxm.Height, dx, val, baseVal, false,
                false, trigGrid, trigOnly, false, ref notRendered, ref shadows1, ref shadows2, true, customTickChanging);

            if (customTickChanging != null && customTickChanging.mtwyn >= 0)
            {
                if (axisScale.mudck != null)
                {
                    FastObjectListPool.mttrk(ref axisScale.mudck);
                }
                if (axisScale.mudcm != null)
                {
                    FastObjectListPool.mttrk(ref axisScale.mudcm);
                }
            }
        }
        /// <summary>
        /// Draws the static minor grid of a triggering X axis. Its geometry is built only while
        /// mtxdg is null and is then reused, so later changes to the grid options are not reflected
        /// while mtxdg stays non-null.
        /// </summary>
        private void mtvql(AxisX axisScale)
        {
            if (axisScale.m_triggering.mtxdg == null)
            {
                // There is one line per minor division plus a closing line. For example, 4 major ×
                // 5 minor divisions + 1 = 21 lines.
                int triggerArrayCount = (int)(axisScale.m_triggering.m_staticXGridMajorOptions.m_uiDivCount
                    * axisScale.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;
                // Fewer than 2 lines (a division count of 0) returns before anything is drawn,
                // including the custom tick handling below.
                if (triggerArrayCount < 2)
                {
                    return;
                }
                int triggerTickCount = triggerArrayCount * 2;
                PointFloat[] triggerTicks = new PointFloat[triggerTickCount];
                float start = this.m_viewXY.m_iMarginLeft;
                float locX;
                // Lines are spread evenly from the left margin to mturc minus the right margin.
                // For example, a 400-pixel span over 21 lines gives a spacing of 20.
                float dl = (float)(mturc - (m_viewXY.m_iMarginRight + this.m_viewXY.m_iMarginLeft)) / (float)(triggerArrayCount - 1);
                for (int n = 0; n < triggerTickCount; n += 2)
                {
                    // Each line uses two points with the same X. n steps by 2, so n * dl / 2 is
                    // the line number times the spacing; the Y values are left for mtvth.
                    locX = start + (n * dl / 2.0f);
                    triggerTicks[n].X = locX;
                    triggerTicks[n + 1].X = locX;
                }
                m_rd.mudwd(RenderPassRR.mtsld, ref axisScale.m_triggering.mtxdg, this.mtvth(triggerTicks, true, axisScale.m_triggering.m_staticXGridMinorOptions), true, 1f, StrokePatternRD.mttmg(axisScale.m_triggering.m_staticXGridMinorOptions.m_enumPattern), axisScale.m_triggering.m_staticXGridMinorOptions.m_iPatternScale, ClippingRankRR.mtrbe, axisScale.m_triggering.m_staticXGridMinorOptions.mtsnw.mtssf(), OptimizationControl.mtski, true, false, true);
            }


            bool customTicksExist = false;
            // Each custom tick change becomes a path passed to m_rd.mttdg and then returned to the
            // pool. This happens before the cached grid is drawn.
            if (axisScale.mudcu.mtwxz != null && 0 < axisScale.mudcu.mtwxz.Count)
            {
                customTicksExist = true;
                foreach (CustomTickChanging ct in axisScale.mudcu.mtwxz)
                {
                    var pathCT = m_rd.mudxu(ct.mtwyo, 0, ColorRD.White);
                    m_rd.mttdg(pathCT);
                    FastObjectListPool.mttrk(ref pathCT);
                }
            }

            m_rd.mttde(axisScale.m_triggering.mtxdg);

            // mttdk is called only when at least one mttdg call was made, so the two calls come in
            // pairs around the grid drawing.
            if (customTicksExist)
            {
                m_rd.mttdk();
            }
        }

        /// <summary>
        /// Renders static major grid of the triggering X axis.
        /// </summary>
        private void mtvqm(AxisX axisScale)
        {

            if (axisScale.m_triggering.mtxdh == null)
            {
                int triggerArrayCount = (int)axisScale.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
                if (triggerArrayCount < 2)
                {
                    return;
                }
                int triggerTickCount = triggerArrayCount * 2;

                PointFloat[] triggerTicks = new PointFloat[triggerTickCount];

                float start = this.m_viewXY.m_iMarginLeft;

                float locX;
                float num = (float)(mturc - (m_viewXY.m_iMarginRight + m_viewXY.m_iMarginLeft)) / (float)(triggerArrayCount - 1);
                for (int n = 0; n < triggerTickCount; n += 2)
                {
                    locX = start + (n * num / 2.0f);
                    triggerTicks[n].X = locX;
                    triggerTicks[n + 1].X = locX;
                }
                m_rd.mudwd(RenderPassRR.mtsld, ref axisScale.m_triggering.mtxdh, this.mtvth(triggerTicks, true, axisScale.m_triggering.m_staticXGridMajorOptions), true, 1f, StrokePatternRD.mttmg(axisScale.m_triggering.m_staticXGridMajorOptions.m_enumPattern), axisScale.m_triggering.m_staticXGridMajorOptions.m_iPatternScale, ClippingRankRR.mtrbe, axisScale.m_triggering.m_staticXGridMajorOptions.mtsnw.mtssf(), OptimizationControl.mtski, true, false, true);
            }
            m_rd.mttde(axisScale.m_triggering.mtxdh);
        }
        #endregion private
    }
}
