/*
 * Gathers axis helpers for the chart: tick lengths, drawing X-axis scale-break gaps, choosing a
 * label step so X-axis labels fit, placing X and Y axis titles, and writing palette steps into
 * shader variables. The title methods first pick an anchor point and alignments from the title's
 * settings. When mtwmu is set, mtvqv or mtvvn replaces that result. Each title then becomes a
 * jjkoa, and its shadow items and then the item itself are appended to the caller's list. The
 * palette methods write indexed threshold and color variables through m_rd, then a count, then
 * call mudvs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Resources;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Linq;
using SharpDX.Mathematics.Interop;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.Licensing;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
        /// <summary>
        /// Custom ticks from mucug take priority only when both m_bCustomTicksEnabled and
        /// useCustomTicks are set. Otherwise the tick style decides: Far gives the full
        /// m_iLineLength, and Center gives half of it by integer division (7 becomes 3). Near gives
        /// the full length only when nearIsFullLength is set, otherwise 0. A null or invisible
        /// style gives 0.
        /// </summary>
        int mtvqq(AxisBase axis, AxisTickStyle tickStyle, bool nearIsFullLength, bool useCustomTicks)
        {
            int length = 0;
            // With custom ticks enabled but useCustomTicks false, control falls through to the
            // style-based length below.
            if (axis.m_bCustomTicksEnabled)
                if (useCustomTicks) return axis.mucug();
            if (tickStyle != null && tickStyle.m_bVisible)
            {
                if (tickStyle.m_enumAlignment == Alignment.Far)
                    length = tickStyle.m_iLineLength;
                else if (tickStyle.m_enumAlignment == Alignment.Center)
                    length = tickStyle.m_iLineLength / 2;
                else if (nearIsFullLength)
                    length = tickStyle.m_iLineLength;
                else
                    length = 0;
            }
            return length;
        }

        /// <summary>
        /// Draws one scale-break gap of an X axis. With no segment, the gap runs from the plot edge
        /// to the pixel of the break's m_dEnd. That edge is the left edge, or the right edge minus
        /// 1 when reversed, so gapWidth is re-derived from pixels rather than taken from m_dGap.
        /// With a segment, the gap sits against the segment rectangle mtwyo: left of it when
        /// reversed, right of it otherwise.
        /// </summary>
        void mtvqr(AxisX axis, jjkut segment, ScaleBreak scaleBreak)
        {
            float top = m_viewXY.mtxxm.Y;
            float bottom = m_viewXY.mtxxm.Bottom;

            float left = 0;
            float right = 0;

            float gapWidth = (float)scaleBreak.m_dGap;

            // The incoming clip is saved so the final step can restore it whichever style branch
            // ran.
            RectangleRD oldClip = m_rd.mttdu();
            // The clip starts at mturn and is mturc - mturn - mturo - 2 wide, spanning the full
            // height mturb.
            RectangleRD clip = new RectangleRD(mturn, 0, mturc - mturn - mturo - 2, mturb);
            m_rd.mttdv(clip);

            if (segment == null)
            {
                if (axis.m_bReversed)
                {
                    right = m_viewXY.mtxxm.Right - 1f;
                    gapWidth = (float)(right - axis.mtyav(scaleBreak.m_dEnd, false));
                    left = right - gapWidth;
                }
                else
                {
                    left = m_viewXY.mtxxm.X;
                    gapWidth = (float)(axis.mtyav(scaleBreak.m_dEnd, false) - left);
                    right = left + gapWidth;
                }
            }
            else
            {
                if (axis.m_bReversed)
                {
                    left = segment.mtwyo.Left - gapWidth;
                    right = segment.mtwyo.Left;
                }
                else
                {
                    left = segment.mtwyo.Right;
                    // Only the non-reversed segment case shrinks the width by one pixel before
                    // computing right.
                    gapWidth--;
                    right = left + gapWidth;
                }
            }

            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                RectangleRD fillRect = new RectangleRD();
                fillRect.X = left;
                fillRect.Width = gapWidth;
                fillRect.Y = m_viewXY.mtxxm.Y;
                fillRect.Height = m_viewXY.mtxxm.Height - 1;

                // A zero or negative width is skipped, for example when the break end maps onto or
                // before the left edge.
                if (0 < fillRect.Width)
                    mtvpt(fillRect, scaleBreak.m_fill, true, clip);
            }
            else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                // Lines start m_dGap above the top so that slanted lines beginning above the plot
                // still cover its upper corner. For DiagonalLineUp the start moves down by
                // gapWidth and each line rises by gapWidth from left to right. For
                // DiagonalLineDown each line falls by gapWidth.
                float spacing = (float)scaleBreak.m_dDiagonalLineSpacing;
                float y = (float)(top - scaleBreak.m_dGap);

                // Two points per line, and the line count is the truncated (bottom - y) / spacing
                // + 1. Example: top 10, gap 20, bottom 110, spacing 10 gives y = -10 and 120 / 10
                // + 1 = 13 lines, so 26 points.
                PointFloat[] points = new PointFloat[(int)((bottom - y) / spacing + 1) * 2];

                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                    y += gapWidth;

                for (int i = 0; i < points.Length / 2; i++)
                {
                    points[i * 2].X = left;
                    points[i * 2].Y = y;

                    points[i * 2 + 1].X = right;
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                        points[i * 2 + 1].Y = y + gapWidth;
                    else
                        points[i * 2 + 1].Y = y - gapWidth;

                    y += spacing;
                }

                // All line pairs go into one m_rd.mudwd call, which takes the break's line width,
                // pattern, pattern scale, anti-aliasing and the style's mtwiz and mtwja values.
                jjksk lines = (jjksk)m_rd.mudwd(
                points,
                true,
                (float)scaleBreak.m_lineStyle.m_dWidth,
                jjkrh.mttmf(scaleBreak.m_lineStyle.m_enumPattern),
                scaleBreak.m_lineStyle.m_iPatternScale,
                (jjkmx)scaleBreak.m_lineStyle.m_enumAntiAliasing,
                scaleBreak.m_lineStyle.mtwiz,
                scaleBreak.m_lineStyle.mtwja,
                false,
                false,
                true);

                // The horizontal range is clamped to the view rectangle mtxxm. The lines are drawn
                // only if a non-empty range remains, under a temporary clip that is restored
                // immediately afterwards.
                if (m_viewXY.mtxxm.Right < right)
                    right = m_viewXY.mtxxm.Right;
                if (left < m_viewXY.mtxxm.Left)
                    left = m_viewXY.mtxxm.Left;

                if (left < right)
                {
                    RectangleRD previousClip = m_rd.mttdu();
                    m_rd.mttdv(new RectangleRD(left, top, right - left, bottom - top - 1));
                    m_rd.mttde(lines);
                    m_rd.mttdv(previousClip);
                }

                // mttrk receives the lines by ref after the draw attempt, whether or not anything
                // was drawn.
                jjksk.mttrk(ref lines);
            }
            else if (scaleBreak.m_style != AxisRangeGapStyle.NoLine)
                mtucv(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(jjkxj.mudtt(84007), scaleBreak.m_style), "", false);

            m_rd.mttdv(oldClip);
        }

        /// <summary>
        /// Returns how many ticks each label advances, so that the widest label fits. Labels
        /// measured are the maximum and minimum end-point labels (only if m_bEndPointLabelsVisible)
        /// and every tick value. Each is measured by measureText and projected with jjkvf.mtxdd at
        /// m_dLabelsAngle along the horizontal direction. If the maximum label is hidden or empty,
        /// the caller's incoming maxLength and maxWidth act as the starting maxima.
        /// </summary>
        int mtvqs(AxisX axis, double minimum, double maximum, string secondaryFormat, string primaryFormat, double[] tickValues, int tickCount, jjkol font, LightningChart.wjugf measureText, ref int maxLength, ref int maxWidth)
        {
            int step = 1;

            double value;
            string text = axis.m_bEndPointLabelsVisible ? axis.FormatAxisValue(maximum, primaryFormat, secondaryFormat, true) : string.Empty;

            bool anyText = false;

            // Understanding here is that if there is rotation, then the longer dimension of the string can occupy any space needed around the sides 
            // (as long as the space is empty and not more important to something else) because the text is rotated and 
            // thus height and width are different than in unrotated version (we are talking both physical pixels and logical pixels). 
            // The text is displayed in a rectangle with rotation, so even more space is free than with simple width and height.
            // So we have to take into consideration only the longer side length when calculating bitmap dimensions fot this label 
            // because that is the part that consumes all the free space around text.
            bool checkSpace = true;
            SharpDX.Vector2 direction = new SharpDX.Vector2(1.0f, 0);

            // Get the longest and widest from before all the axis label strings
            // Get values for the desired width and space for one label 
            if (!String.IsNullOrEmpty(text))
            {
                maxLength = text.Length;
                maxWidth = (int)Math.Ceiling(jjkvf.mtxdd(measureText(text, font), axis.m_dLabelsAngle, direction));
                anyText = true;
            }
            text = axis.m_bEndPointLabelsVisible ? axis.FormatAxisValue(minimum, primaryFormat, secondaryFormat, true) : string.Empty;
            if (!String.IsNullOrEmpty(text))
            {
                maxLength = Math.Max(maxLength, text.Length);
                maxWidth = Math.Max(maxWidth, (int)Math.Ceiling(jjkvf.mtxdd(measureText(text, font), axis.m_dLabelsAngle, direction)));
                anyText = true;
            }
            for (int i = 0; i < tickCount; i++)
            {
                value = tickValues[i];
                text = axis.FormatAxisValue(value, primaryFormat, secondaryFormat, true);
                if (!String.IsNullOrEmpty(text))
                {
                    if (maxLength < text.Length)
                        maxLength = text.Length;
                    int width = (int)Math.Ceiling(jjkvf.mtxdd(measureText(text, font), axis.m_dLabelsAngle, direction));
                    if (maxWidth < width)
                        maxWidth = width;
                    anyText = true;
                }
            }

            // The anyText check keeps the division from running when no label produced text, and
            // step then stays 1. Example: mtvnn() = 298 and maxWidth = 60 give 300 / 60 = 5 labels
            // fitting. With 12 ticks the step is 12 / 5 + 1 = 3.
            if (checkSpace && anyText)
            {
                int labelsFitting = (mtvnn() + 2) / maxWidth;

                if (labelsFitting < 1)
                    labelsFitting = 1;

                if (labelsFitting < tickCount)
                    step = tickCount / labelsFitting + 1;
            }
            return step;
        }

        /// <summary>
        /// Anchors an X-axis title and appends it to textItems. Bottom places it
        /// m_iDistanceFromAxis + 1 below axisPosition with Far alignment, Center places it on the
        /// axis, and any other value places it above with Near. When includeBorder is set, an Outer
        /// border's width pushes the title further out. Left, Center and Right use the plot margins
        /// and mturc; any other horizontal setting centers the title on the pixel of
        /// m_dAlignToValue.
        /// </summary>
        jjkoa mtvqt(AxisX axis, AxisXTitle title, float axisPosition, ref List<jjkoa> textItems, bool freePosition, bool includeBorder = false)
        {
            float y;
            int x;
            Alignment vertAlign;
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                y = axisPosition + title.m_iDistanceFromAxis + 1;
                vertAlign = Alignment.Far;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    y += (float)title.m_border.m_dWidth;
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                y = axisPosition;
                vertAlign = Alignment.Center;
            }
            else
            {
                y = axisPosition - title.m_iDistanceFromAxis - 1;
                vertAlign = Alignment.Near;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    y -= (float)title.m_border.m_dWidth;
            }

            Alignment horizAlign;
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                x = m_viewXY.m_iMarginLeft + 1;
                horizAlign = Alignment.Far;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    x += (int)title.m_border.m_dWidth;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // Midpoint between the margins. Example: left margin 50, right margin 30 and mturc
                // 600 give (50 + 600 - 30) / 2 = 310.
                x = (m_viewXY.m_iMarginLeft + mturc - m_viewXY.m_iMarginRight) / 2;
                horizAlign = Alignment.Center;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                x = mturc - m_viewXY.m_iMarginRight - 1;
                horizAlign = Alignment.Near;
                if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    x -= (int)title.m_border.m_dWidth;
            }
            else
            {
                x = (int)axis.mtyav(title.m_dAlignToValue, false);
                horizAlign = Alignment.Center;
            }

            PointFloat position = new PointFloat(x, MathRoutines.RoundToInt(y));

            // With mtwmu set, both the point and the alignments come from mtvqv in free mode, or
            // from mtvvn otherwise.
            if (title.mtwmu)
            {
                if (freePosition)
                {
                    position = mtvqv(title, ref vertAlign, ref horizAlign);
                }
                else
                {
                    position = mtvvn(title, ref vertAlign, ref horizAlign);
                }
            }

            jjkoa item;
            // Free mode stores the title's location back as axis values in mtwmt. It uses the
            // title's own axes, or falls back to the first X and Y axes of the view. X is
            // converted at the title's horizontal center, position.X plus half of the mtznt width.
            if (freePosition)
            {
                double valueX, valueY;
                AxisX xAxis = title.mtwmv;
                AxisY yAxis = title.mtwmw;

                if (xAxis == null)
                    xAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
                if (yAxis == null)
                    yAxis = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

                xAxis.muddw((int)(position.X + title.mtznt.Width / 2), out valueX, false);
                yAxis.muddw(position.Y, out valueY);
                title.mtwmt = new PointDouble2D(valueX, valueY);
            }

            item = new jjkoa(title, title, title.m_strTitleText, position, title.mtsaa, title.mtsnw, (jjkmq)horizAlign, (jjkmq)vertAlign, title.m_dAngle, ref title.mtsnr);

            // Only the title referenced by mtxni.mtsbb, and only when its mouse highlight is not
            // Nothing, gets its mtsnw replaced by mtvpy.
            if (object.ReferenceEquals(title, m_viewXY.mtxni.mtsbb) && title.m_mouseHighlight != MouseHighlightType.Nothing)
                item.mtsnw = mtvpy(title);

            // Shadow items from mtxcn are added before the title item, so they precede it in the
            // list.
            textItems.AddRange(title.m_shadow.mtxcn(item));
            textItems.Add(item);

            return item;
        }

        /// <summary>
        /// Y-axis counterpart of mtvqt. The vertical anchor is top, the midpoint, bottom, or the
        /// pixel of m_dAlignToValue. The horizontal anchor is axisPosition offset by
        /// m_iDistanceFromAxis to the left or right, or axisPosition itself. Unlike the X version,
        /// it refreshes mtsnr via mtuvd before calling mtvvn. Free titles are also added to
        /// freeTitleItems, and non-free items get their mtsoa size set here.
        /// </summary>
        jjkoa mtvqu(AxisY axis, AxisYTitle title, int axisPosition, float top, float bottom, ref List<jjkoa> textItems, ref List<jjkoa> freeTitleItems, bool freePosition)
        {
            float y;
            int x;
            Alignment vertAlign;
            if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                y = top;
                vertAlign = Alignment.Far;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                y = (top + bottom) / 2;
                vertAlign = Alignment.Center;
            }
            else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                y = bottom;
                vertAlign = Alignment.Near;
            }
            else
            {
                y = axis.mtyav(title.m_dAlignToValue);
                vertAlign = Alignment.Center;
            }

            Alignment horizAlign;
            if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                x = axisPosition - title.m_iDistanceFromAxis;
                horizAlign = Alignment.Near;
            }
            else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                x = axisPosition;
                horizAlign = Alignment.Center;
            }
            else
            {
                x = axisPosition + title.m_iDistanceFromAxis;
                horizAlign = Alignment.Far;
            }

            PointFloat position = new PointFloat(x, MathRoutines.RoundToInt(y));

            if (title.mtwmu)
            {
                if (freePosition)
                {
                    position = mtvqv(title, ref vertAlign, ref horizAlign);
                }
                else
                {
                    title.mtsnr = mtuvd(title.m_strTitleText, title.mtsaa);
                    position = mtvvn(title, ref vertAlign, ref horizAlign);
                }
            }

            jjkoa item;
            if (freePosition)
            {
                double valueX, valueY;
                AxisX xAxis = title.mtwmv;
                // The Y value is converted by the owning axis, so the first-Y-axis fallback below
                // applies only when axis itself is null.
                AxisY yAxis = axis;

                if (xAxis == null)
                    xAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
                if (yAxis == null)
                    yAxis = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

                // Here X is converted at position.X itself, not at the title's horizontal center
                // as in the X-axis version.
                xAxis.muddw((int)position.X, out valueX, false);
                yAxis.muddw(position.Y, out valueY);
                title.mtwmt = new PointDouble2D(valueX, valueY);
            }

            // Unlike the X-axis version, the jjkoa is created with the axis, not the title, as its
            // first argument.
            item = new jjkoa(axis, title, title.m_strTitleText, position, title.mtsaa, title.mtsnw, (jjkmq)horizAlign, (jjkmq)vertAlign, title.m_dAngle, ref title.mtsnr);

            if (freePosition)
            {
                freeTitleItems.Add(item);
            }
            else
            {
                // Set size and postion here as usual.
                // They are not calculated above, since y-axis title sizes don't influence the plotting area size.
                item.mtsoa = mtuvd(title.m_strTitleText, title.mtsaa);
            }

            textItems.AddRange(title.m_shadow.mtxcn(item));
            textItems.Add(item);

            return item;
        }

        /// <summary>
        /// Returns the point position.
        /// vertAlign is set to Alignment.Center.
        /// textAlign is the text alignment, which is calculated in this function.
        /// </summary>
        PointFloat mtvqv(BorderedFilledTitle title, ref Alignment vertAlign, ref Alignment textAlign)
        {
            vertAlign = Alignment.Center;

            // This margin-based point is returned unchanged, apart from the alignment and offset
            // steps at the end, when ChartTools.mtuev holds for mtwmt.m_X. Otherwise the stored
            // values in mtwmt are mapped back to pixels below.
            PointFloat position = new PointFloat(title.mtwmd + title.mtwmf, title.mtwme + title.mtwmg);

            if (!ChartTools.mtuev(title.mtwmt.m_X))
            {
                AxisX xAxis = title.mtwmv;
                AxisY yAxis = title.mtwmw;
                bool isSeriesTitle = false;
                float x = title.mtwmd + title.mtwmf;
                float y = title.mtwme + title.mtwmg;

                // A title owned by a SeriesBaseXY uses that series' axes. Inside the plot, its X
                // is taken from mtwmt.m_X rather than from the margin-based x.
                if (title.mtucu is SeriesBaseXY)
                {
                    SeriesBaseXY series = title.mtucu as SeriesBaseXY;
                    xAxis = series.mtwmv;
                    yAxis = series.mtwmw;
                    isSeriesTitle = true;
                }

                if (yAxis != null)
                {
                    y = yAxis.mtyav(title.mtwmt.m_Y);
                }

                // mtwml stores y as a fraction of the height above the bottom margin. Example: y
                // 150, mturb 400 and bottom margin 100 give 0.5.
                title.mtwml = y / (mturb - m_viewXY.m_iMarginBottom);

                if (xAxis == null && m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                    xAxis = m_viewXY.m_listXAxes[0];

                title.mtwmi = false;
                title.mtwmj = false;
                // A title in the left margin records its fractional position within that margin in
                // mtwmh and sets mtwmi. It is then centered on x by subtracting half of the mtsnr
                // width.
                if (x < m_viewXY.m_iMarginLeft)
                {
                    title.mtwmh = x / m_viewXY.m_iMarginLeft;
                    title.mtwmi = true;
                    position = new PointFloat(title.mtwmh * m_viewXY.m_iMarginLeft - title.mtsnr.Width / 2, y);
                }
                else if (mturc - m_viewXY.m_iMarginRight < x)
                {
                    // Right-margin fraction measured from the plot's right edge. Example: mturc
                    // 600, right margin 50 and x 575 give overRight 25 and mtwmh 0.5, so X = 550 +
                    // 25 - width / 2.
                    float overRight = x - mturc + m_viewXY.m_iMarginRight;
                    title.mtwmh = overRight / m_viewXY.m_iMarginRight;
                    title.mtwmj = true;
                    position = new PointFloat(mturc - m_viewXY.m_iMarginRight + title.mtwmh * m_viewXY.m_iMarginRight - title.mtsnr.Width / 2, y);
                }
                else if (isSeriesTitle)
                {
                    position = new PointFloat(xAxis.mtyav(title.mtwmt.m_X, false) - title.mtsnr.Width / 2, y);
                }
                else
                {
                    position = new PointFloat(x - title.mtsnr.Width / 2, y);
                }
            }

            // Rotated titles, whose angle is not a multiple of 360, shift right by half the width
            // and use Center alignment, so the anchor becomes the text center. Unrotated titles
            // use Far alignment.
            if ((title.m_dAngle % 360) != 0)
            {
                position.X += (float)title.mtsnr.Width / 2;
                textAlign = Alignment.Center;
            }
            else
            {
                textAlign = Alignment.Far;
            }

            // The mtzna and mtznb offsets apply to every returned position, free or not.
            position.X += title.mtzna;
            position.Y += title.mtznb;
            return position;
        }

        /// <summary>
        /// Writes each palette step into the shader as a float threshold from m_dMaxValue and a
        /// color converted by mtsua. Each variable is named by a prefix, the step index and a
        /// suffix. The step count and mudvs follow. halfTransparent halves alpha by integer
        /// division, so 255 becomes 127 while RGB stay unchanged.
        /// </summary>
        void mtvqw(ValueRangePalette palette, bool halfTransparent)
        {
            int count = 0;
            // mtxeh rebuilds mtxec whenever its count differs from m_listSteps, with a null list
            // counting as 0, so the shader gets the current steps.
            if (palette.mtxec.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
                palette.mtxeh();
            // Add defined palette colors and rest of the UINT_MAX color to the shader
            for (int stepCount = palette.mtxec.Count, i = 0; i < stepCount; i++)
            {
                m_rd.mudvr(jjkxj.mudtt(83989) + i + jjkxj.mudtt(84082), (float)palette.mtxec[i].m_dMaxValue);
                ColorRD color = palette.mtxec[i].mtsnw;
                if (halfTransparent)
                {
                    color = ColorRD.FromArgb((int)(color.A / 2), (int)color.R, (int)color.G, (int)color.B);
                }

                m_rd.mudvr<RawColor4>(jjkxj.mudtt(84084) + i + jjkxj.mudtt(84082), color.mtsua());
                count++;
            }
            m_rd.mudvr(jjkxj.mudtt(84062), count);
            m_rd.mudvs();
        }

        /// <summary>
        /// Same upload pattern for an intensity series' wireframe, under its own variable names. It
        /// runs only for WireframePalettedByValue; otherwise nothing is written and mudvs is not
        /// called. Here the palette is not resynchronized and alpha is not changed.
        /// </summary>
        void mtvqx(SeriesXY.IntensitySeriesBase series)
        {
            int count = 0;
            bool usePalette = false;

            // LiveRangePalette is not supported for wireframe colors
            if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
                usePalette = true;

            // Add defined palette colors and rest of the UINT_MAX color to the shader
            if (usePalette)
            {
                for (int stepCount = series.m_palette.mtxec.Count, i = 0; i < stepCount; i++)
                {
                    m_rd.mudvr(jjkxj.mudtt(84135) + i + jjkxj.mudtt(84100), (float)series.m_palette.mtxec[i].m_dMaxValue);
                    m_rd.mudvr<RawColor4>(jjkxj.mudtt(84102) + i + jjkxj.mudtt(84100), series.m_palette.mtxec[i].mtsnw.mtsua());
                    count++;
                }

                m_rd.mudvr(jjkxj.mudtt(84192), count);
                m_rd.mudvs();
            }
        }
    }
}
