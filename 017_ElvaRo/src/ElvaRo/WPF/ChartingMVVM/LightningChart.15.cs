/*
 * Renders the chart title, overlay labels and auto-placed series titles for the chart control, and
 * computes where the title sits. PrepareTitleToRender asks CalculateBasicViewport for the title's
 * anchor point, which it caches in mtusf. It then builds the title's box, shadow and text, draws
 * them with clipping cleared, and puts back the renderer's previous clip. CalculateBasicViewport
 * derives the anchor from the title alignment, the view margins, the first visible X axis at the
 * title's edge and any legend on that edge, then clamps it inside the chart height. RenderLabel
 * and SetSeriesTitlePositions also save the renderer clip before changing it and set it back after
 * drawing.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.OverlayElements;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart :
    System.Windows.Controls.ContentControl,
    System.Windows.IWeakEventListener,
    IChartNode,
    IChartNodeInt,
    IDisposable
    {
        /// <summary>
        /// Lays out and draws the title for the given view. The anchor comes from
        /// CalculateBasicViewport, and the title box is centred on the point LabelLocation returns.
        /// On ViewXY the title centre is also converted to axis values for highlighting.
        /// </summary>
        private void PrepareTitleToRender(ViewBase currentView)
        {
            if (currentView != null && m_rd != null && m_title != null && m_title.m_bVisible)
            {
                if (m_title != null)
                {
                    m_title.PrepareForViewSizeChange(this);
                }
                // The caller's clip is saved here and restored at the end, because the title is
                // drawn with clipping cleared.
                var oldClip = m_rd.GetCurrentClip();

                m_rd.SetCurrentClip(RectangleRD.Empty);
                m_title.m_viewclip = RectangleRD.Empty;

                // CalculateViewport fills Viewport, which the condition below reads through
                // labelOrTitle.
                if (currentView.Viewport == null)
                    currentView.CalculateViewport();
                // The anchor in mtusf is reused between calls. It is recomputed only when it is
                // missing or when this title is the viewport's labelOrTitle.
                if (mtusf == null || (currentView != null && m_title == currentView.Viewport.labelOrTitle))
                {
                    mtusf = CalculateBasicViewport(currentView, mtuvd);
                }

                // variables
                List<Drawing> listFilled = new List<Drawing>();
                FontStyle textFontStyle = m_title.m_labelStyle;

                // The text is measured only when no size is stored; CalculateBasicViewport may
                // already have filled it.
                if (m_title.m_labelRect == RectangleRD.Empty)
                {
                    m_title.m_labelRect = mtuvd(m_title.m_strTitleText, textFontStyle);
                }

                // get point
                Drawing fillTitle = new Drawing(m_title, m_title, m_title.m_strTitleText, mtusf.Location, textFontStyle, m_title.m_color, (AlignmentRD)mtusf.horizontalAlignment, (AlignmentRD)mtusf.verticalAlignment,
                    m_title.m_dAngle, ref m_title.m_labelRect);
                // The returned point is used as the centre of the title box built next.
                PointFloat pn = LabelLocation(fillTitle, mtuvd);

                // get rectangle
                RectangleRD titleRect = new RectangleRD(pn.X - m_title.m_labelRect.Width / 2, pn.Y - m_title.m_labelRect.Height / 2,
                                   m_title.m_labelRect.Width, m_title.m_labelRect.Height);
                // The view clip is the title box with each coordinate truncated toward zero. For
                // example, centre (300, 20) with a 120 by 24 label gives a box at (240, 8) of size
                // 120 by 24.
                m_title.m_viewclip = new RectangleRD((float)(int)titleRect.Location.X, (float)(int)titleRect.Location.Y,
                    (float)(int)titleRect.Size.Width, (float)(int)titleRect.Size.Height);

                m_title.PrepareViewportClip();

                // primitive
                RenderShape(titleRect, new PointFloat(0.5f, 0.5f), m_title.m_fill, false, RectangleRD.Empty,
                    m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.m_colorTop,
                    m_title.m_border.ColorBottom, false);

                // Shadow drawings go into the list ahead of the text drawing added at the end, so
                // they reach DrawTextAndShapes first.
                listFilled.AddRange(m_title.m_shadow.ConstructDrawings(fillTitle));

                // The highlight colour replaces the text colour only when this title is the
                // viewport's labelOrTitle and a highlight mode is set.
                if (currentView != null && m_title == currentView.Viewport.labelOrTitle && m_title.m_mouseHighlight != Highlight.None)
                {
                    fillTitle.color = ColorForTitleHighlight(m_title);
                }

                if (currentView != null && (currentView is ViewXY))
                {
                    var viewxy = currentView as ViewXY;

                    double axisIndexX, axisIndexY;
                    // The title's chosen axes are used, falling back to the first X and Y axis of
                    // the view. If either axis is still missing, the stored highlight indices are
                    // left unchanged.
                    AxisX axisX = m_title.m_axisXForSpecificAligment;
                    AxisY axisY = m_title.m_axisYForSpecificAligment;
                    if (axisX == null && viewxy.m_listXAxes != null && viewxy.m_listXAxes.Count > 0)
                        axisX = viewxy.m_listXAxes[0];
                    if (axisY == null && viewxy.m_listYAxes != null && viewxy.m_listYAxes.Count > 0)
                        axisY = viewxy.m_listYAxes[0];
                    if (axisX != null && axisY != null)
                    {
                        // The centre is the anchor plus half the clip size. The X coordinate is
                        // truncated to int before conversion; the Y coordinate is passed as is.
                        axisX.CoordToValue((int)(mtusf.Location.X + m_title.m_viewclip.Width / 2), out axisIndexX, false);
                        axisY.CoordToValue(mtusf.Location.Y + m_title.m_viewclip.Height / 2, out axisIndexY);
                        m_title.m_axisIndicesToHighlight = new PointDouble2D(axisIndexX, axisIndexY);
                    }
                }

                listFilled.Add(fillTitle);
                m_rd.SetCurrentClip(RectangleRD.Empty);
                m_rd.DrawTextAndShapes(listFilled, false);
                // The drawings live only in this local list, so each is disposed right after the
                // draw call.
                foreach (Drawing fill in listFilled)
                {
                    fill.Dispose();
                }
                m_rd.SetCurrentClip(oldClip);
            }
        }
        /// <summary>
        /// Picks the text colour for a highlighted title. Blink mode advances the mtuqz counter and
        /// interpolates the title colour with mtuqh, passing 50. Otherwise each channel is inverted
        /// and alpha is kept, e.g. (200, 30, 30) becomes (55, 225, 225).
        /// </summary>
        internal ColorRD ColorForTitleHighlight(BorderedFilledTitle title)
        {
            int R = title.m_color.R;
            int G = title.m_color.G;
            int B = title.m_color.B;
            if (title.m_mouseHighlight == Highlight.Blink)
            {
                mtuqz++;
                return title.m_color.Interpolate(mtuqh, 50);
            }
            // Inverting a near-mid-grey gives almost the same grey, e.g. (128, 128, 128) becomes
            // (127, 127, 127), so such colours get white instead. The test needs G and B within 5
            // of R, and R within 10 of 128.
            if (Math.Abs(R - G) < 5 && Math.Abs(R - B) < 5 && Math.Abs(R - 128) < 10)
                return ColorRD.White;

            return ColorRD.FromArgb(title.m_color.A, 255 - R, 255 - G, 255 - B);
        }


        /// <summary>
        /// Runs automatic series-title placement only when it is enabled and the locator's X
        /// collection is not empty. bXAxisScrolling is handed to the locator before it calculates.
        /// </summary>
        private void SetSeriesTitlePositions(bool bXAxisScrolling)
        {
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && m_viewXY.m_autoLabelLocator.X.Count > 0)
            {
                // mtuqp is switched to Shape only while CalculateLocations runs, and restored
                // before rendering.
                RenderingType oldType = mtuqp;
                mtuqp = RenderingType.Shape;

                m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = bXAxisScrolling;
                m_viewXY.m_autoLabelLocator.CalculateLocations();
                mtuqp = oldType;
                // Rendering is clipped to the series area, then the previous clip is put back.
                var oldClip = m_rd.GetCurrentClip();
                m_rd.SetCurrentClip(m_viewXY.m_viewportSeriesClip);
                m_viewXY.m_autoLabelLocator.Render();
                m_rd.SetCurrentClip(oldClip);
            }
        }
        /// <summary>
        /// Draws one overlay label: an optional solid shadow box, the filled and bordered box, then
        /// the text with an optional text shadow. All parts are rotated by the label angle around
        /// its anchor.
        /// </summary>
        private void RenderLabel(OverlayLabel label)
        {
            if (label.m_bVisible)
            {
                RectangleRD labelRect;
                // With text, the size comes from measuring it; with empty text, it comes from the
                // fill bitmap's pixel size.
                if(label.m_strText != "")
                    labelRect = mtuvd(label.m_strText, label.m_textStyle.m_fontStyle);
                else
                    labelRect = new RectangleRD(0, 0, label.m_fill.Bitmap.m_width, label.m_fill.Bitmap.m_height);


                // The size is written back to the label, and RotateText below reads it from there.
                label.m_size.Width = labelRect.Width;
                float width = (float)label.m_size.Width;
                label.m_size.Height = labelRect.Height;
                float height = (float)label.m_size.Height;
                // oldClip is taken before any clip change, so the restore at the end returns the
                // caller's clip whichever branches ran.
                RectangleRD oldClip = m_rd.GetCurrentClip();
                // Without a ViewXY, the limiting area is the whole mturc by mturb surface.
                RectangleRD viewportSeries = new RectangleRD(0, 0, Convert.ToSingle(mturc), Convert.ToSingle(mturb));
                if (m_viewXY != null)
                    viewportSeries = m_viewXY.m_viewportSeries;

                // Limited labels clip both box and text to the series area.
                if (label.m_bLimitInsideGraphMargins)
                {
                    oldClip = m_rd.GetCurrentClip();
                    m_rd.SetCurrentClip(viewportSeries);
                }
                PointFloat anchorPoint = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);
                // The shadow is a solid box of the label size shifted by the shadow offset. It is
                // drawn before the label box, so the box is drawn over it.
                if (label.m_shadow.m_bVisible)
                {
                    RectangleRD rect;
                    Fill shadowFill = new Fill((IChartNode)null);
                    shadowFill.m_color = label.m_shadow.m_color;
                    shadowFill.m_enumGradientFillType = GradientFill.Solid;
                    rect = new RectangleRD((float)(label.m_pnLocation.X - width / 2 + label.m_shadow.m_offset.m_iX), (float)(label.m_pnLocation.Y - height / 2 + label.m_shadow.m_offset.m_iY), width, height);
                    RenderShape(rect, anchorPoint, label.m_dAngle, shadowFill, true, true);
                    shadowFill.Dispose();
                }

                // The label box is centred on m_pnLocation and kept in mtusv. For example,
                // location (100, 50) with a 60 by 20 size gives (70, 40, 60, 20).
                mtusv = new RectangleRD((float)(label.m_pnLocation.m_dX - width / 2), (float)(label.m_pnLocation.m_dY - height / 2), width, height);
                RenderShape(mtusv, anchorPoint, label.m_fill, label.m_bLimitInsideGraphMargins, viewportSeries, label.m_dAngle, label.m_border.m_style, (float)label.m_border.m_dWidth,
                    label.m_border.m_colorTop, label.m_border.ColorBottom, false);

                PointFloat labelPosAbsolute = new PointFloat();
                PointFloat labelPosWithOffset = new PointFloat();
                // RotateText yields the text position used below (labelPosAbsolute) and the
                // rotation pivot (labelPosWithOffset). It works from the size, location, anchor,
                // alignments, angle and distance.
                TextRotation.RotateText(new SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight),
                    new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY), anchorPoint,  label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign,
                    label.m_dAngle, label.m_textStyle.m_iDistance, out labelPosAbsolute, out labelPosWithOffset);
                PointFloat textRotateAnchorPoint = new PointFloat(labelPosWithOffset.X, labelPosWithOffset.Y);
                // Edge cutting applies only to angles that are whole multiples of 90, e.g. 0, 90
                // or -180. At 45 degrees the text is not clipped to the box.
                bool rotatedNonePermittedClipping = (label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90 == 0);

                if (label.m_textStyle.m_bVisible)
                {
                    if (rotatedNonePermittedClipping)
                    {
                        // The clip becomes the label box rotated to the label angle. When the
                        // label is also limited, it is intersected with the series clip already in
                        // place.
                        RectangleRD rect = m_rd.SetRotationToClip(new SizeFloat(width, height), label.m_dAngle, new PointFloat(anchorPoint.X, anchorPoint.Y),
                            new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY));

                        if (label.m_bLimitInsideGraphMargins)
                        {
                            m_rd.SetCurrentClip(RectangleRD.Intersect(m_rd.GetCurrentClip(), rect));
                        }
                        else
                        {
                            m_rd.SetCurrentClip(rect);
                        }
                    }
                    RectangleRD textBounds = new RectangleRD();
                    FontStyle fs = label.m_textStyle.m_fontStyle;
                    // A drop shadow is one extra pass at the text offset plus the shadow offset.
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        PointFloat shadowPos = new PointFloat(labelPosAbsolute.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX, labelPosAbsolute.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY);
                        m_rd.RenderText(label.m_strText, shadowPos, textRotateAnchorPoint, fs, label.m_textStyle.m_shadow.m_fillColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref textBounds);
                    }
                    else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        // The two arrays list the eight neighbours one pixel away, so eight passes
                        // in the contrast colour form an outline around the text.
                        int[] offsetXArr = { 1, 1, 1, 0, -1, -1, -1, 0 };
                        int[] offsetYArr = { -1, 0, 1, 1, 1, 0, -1, -1 };
                        for (int i = 0; i < 8; i++)
                        {
                            PointFloat shadowPos = new PointFloat(labelPosAbsolute.X + label.m_textStyle.m_offset.m_iX + offsetXArr[i], labelPosAbsolute.Y + label.m_textStyle.m_offset.m_iY + offsetYArr[i]);
                            m_rd.RenderText(label.m_strText, shadowPos, textRotateAnchorPoint, fs, label.m_textStyle.m_shadow.m_colorWhenHighContrast, label.m_textStyle.m_dAngle + label.m_dAngle, ref textBounds);
                        }
                    }

                    // The main text is drawn last so it lies over any shadow passes. Its angle is
                    // the text style angle plus the label angle.
                    m_rd.RenderText(label.m_strText, new PointFloat(labelPosAbsolute.X + label.m_textStyle.m_offset.m_iX, labelPosAbsolute.Y + label.m_textStyle.m_offset.m_iY), textRotateAnchorPoint, fs, label.m_textStyle.m_fillColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref textBounds);
                }
                // The clip is restored only when one of the two branches above changed it.
                if (label.m_bLimitInsideGraphMargins || rotatedNonePermittedClipping)
                {
                    m_rd.SetCurrentClip(oldClip);
                }
            }
        }

        /// <summary>
        /// Computes the title's anchor point and alignments in chart pixels. y comes from the edge
        /// the alignment names and the space taken by margins, the edge X axis and legends. x and
        /// the horizontal alignment come from the switch; y is then clamped, and a specific
        /// alignment can override everything. With no view or title, a default BasicViewport is
        /// returned.
        /// </summary>
        private BasicViewport CalculateBasicViewport(ViewBase view, MeasureStringHandler measureString)
        {
            BasicViewport viewport = new BasicViewport();
            if (view == null || m_title == null)
                return viewport;

            viewport.verticalAlignment = Alignment.Center;
            float marginTop = 0;
            float marginLeft = 0;
            float marginRight = 0;
            bool bHasMargins = false;
            if (view is ViewXY)
            {
                ViewXY viewXY = view as ViewXY;
                bHasMargins = true;
                marginTop = viewXY.m_iMarginTop;
                marginLeft = viewXY.m_iMarginLeft;
                marginRight = viewXY.m_iMarginRight;
                // For ViewXY the top margin is reduced by mtuzl.
                marginTop -= mtuzl;
            }
            else if (view is ViewPolarBase)
            {
                ViewPolarBase viewPolar = view as ViewPolarBase;
                bHasMargins = true;
                marginTop = viewPolar.m_iMarginTop;
                marginLeft = viewPolar.m_iMarginLeft;
                marginRight = viewPolar.m_iMarginRight;
            }

            float y = 0;
            int axisSpace = 0;
            int tickSpace = 0;
            FontStyle titleFont = m_title.m_labelStyle;
            // The text is measured again when no rectangle is stored or its height is zero.
            if (m_title.m_labelRect == RectangleRD.Empty || m_title.m_labelRect.Height == 0)
                m_title.m_labelRect = measureString(m_title.m_strTitleText, titleFont);
            // The height is truncated before halving, e.g. 15.7 gives 7.5. This half height bounds
            // y at the end.
            float halfTitleHeight = (int)m_title.m_labelRect.Height / 2f;

            ChartTitleAlignment align = m_title.m_enumAlign;
            bool bTop = align == ChartTitleAlignment.TopLeft || align == ChartTitleAlignment.TopLeftMargin || align == ChartTitleAlignment.TopCenter
                || align == ChartTitleAlignment.TopRightMargin || align == ChartTitleAlignment.TopRight;
            bool bBottom = align == ChartTitleAlignment.BottomLeft || align == ChartTitleAlignment.BottomLeftMargin || align == ChartTitleAlignment.BottomCenter
                || align == ChartTitleAlignment.BottomRightMargin || align == ChartTitleAlignment.BottomRight;

            if (bTop || bBottom)
            {
                // Top titles look for X axes at the 0 percent position, bottom titles at 100
                // percent. Ticks count only when aligned to the outer side or centred.
                double axisPosition = bTop ? 0 : 100;
                Alignment outerSide = bTop ? Alignment.Near : Alignment.Far;

                if (bHasMargins)
                {
                    ViewXY viewXY = view as ViewXY;
                    bool bLegendAtEdge = false;
                    if (viewXY != null)
                    {
                        if (viewXY.m_listXAxes != null)
                        {
                            // Only the first visible axis at that position is measured, because
                            // the loop breaks after it.
                            foreach (AxisX axis in viewXY.m_listXAxes)
                            {
                                if (!axis.m_bVisible || axis.m_dPositionInPercents != axisPosition)
                                    continue;

                                // Label height comes from measuring a fixed resource string in the
                                // axis label font.
                                int labelHeight = (int)measureString(TextResources.GetString(84345), axis.m_labelsFont).Height;
                                axisSpace += (int)axis.m_dAxisThickness;
                                if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible
                                    && (axis.m_majorTickStyle.m_enumAlignment == outerSide || axis.m_majorTickStyle.m_enumAlignment == Alignment.Center))
                                {
                                    axisSpace += axis.m_majorTickStyle.m_iLineLength;
                                }
                                // tickSpace keeps the thickness plus tick length before labels are
                                // added. For example, thickness 2 and tick 6 give 8.
                                tickSpace = axisSpace;
                                // Outer labels add the gap and the full label height, e.g. gap 4
                                // and height 14 raise 8 to 26. Centred labels add only the part of
                                // half their height beyond the ticks; half height 7 over tickSpace
                                // 8 adds nothing.
                                if (axis.m_enumLabelsPos == outerSide)
                                    axisSpace += (int)axis.m_dLabelTickGap + labelHeight;
                                else if (axis.m_enumLabelsPos == Alignment.Center && axis.LabelsHeight / 2 > tickSpace)
                                    axisSpace += labelHeight / 2 - tickSpace;
                                break;
                            }
                        }

                        // A visible legend at the same edge makes the title use its own bounds
                        // height instead of margin and axis space.
                        if (viewXY.m_listLegendBoxes != null)
                        {
                            foreach (LegendBoxXY legend in viewXY.m_listLegendBoxes)
                            {
                                if (!legend.m_bVisible)
                                    continue;
                                bool bAtEdge = bTop
                                    ? (legend.m_position == LegendBoxPositionXY.TopCenter || legend.m_position == LegendBoxPositionXY.TopLeft || legend.m_position == LegendBoxPositionXY.TopRight)
                                    : (legend.m_position == LegendBoxPositionXY.BottomCenter || legend.m_position == LegendBoxPositionXY.BottomLeft || legend.m_position == LegendBoxPositionXY.BottomRight);
                                if (bAtEdge)
                                {
                                    bLegendAtEdge = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Top without legend: margin 60 and axis space 26 give y = 4. Bottom without
                    // legend: y starts below mturb, so unless the offset brings it back, the final
                    // clamp sets it to mturb minus half the title height.
                    if (bTop)
                        y = bLegendAtEdge ? m_title.m_boundsRect.Height / 2f : marginTop / 2f - axisSpace;
                    else
                        y = bLegendAtEdge ? mturb - m_title.m_boundsRect.Height / 2f : mturb + axisSpace;
                }
                else
                {
                    // Views without margins place the title half its height from the top or bottom
                    // edge.
                    y = bTop ? m_title.m_labelRect.Height / 2f : mturb - m_title.m_labelRect.Height / 2f;
                }
            }
            else
            {
                // Left- and right-centred titles start at mid height.
                y = mturb / 2f;
            }

            float x = 0;
            float borderWidth = 0;
            BorderType borderType = m_title.m_border.m_style;
            if (borderType != BorderType.None)
                borderWidth = (float)m_title.m_border.m_dWidth;
            // borderWidth counts for any border style and pushes top titles down. outerBorder is
            // non-zero only for Outer borders. It moves the title inward from the left, right and
            // bottom edges, and further down at the top.
            float outerBorder = borderType == BorderType.Outer ? borderWidth : 0f;

            // Left positions use Far horizontal alignment, centred ones Center and right ones
            // Near. Margin variants measure x from the view's left or right margin instead of the
            // chart edge.
            switch (align)
            {
                case ChartTitleAlignment.TopLeft:
                    x = m_title.m_offset.m_iX + outerBorder;
                    y += borderWidth + m_title.m_offset.m_iY + outerBorder;
                    viewport.horizontalAlignment = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeft:
                    x = m_title.m_offset.m_iX + outerBorder;
                    y += m_title.m_offset.m_iY - outerBorder;
                    viewport.horizontalAlignment = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    x = marginLeft + m_title.m_offset.m_iX + outerBorder;
                    y += borderWidth + m_title.m_offset.m_iY + outerBorder;
                    viewport.horizontalAlignment = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    x = marginLeft + m_title.m_offset.m_iX + outerBorder;
                    y += m_title.m_offset.m_iY - outerBorder;
                    viewport.horizontalAlignment = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopCenter:
                    x = mturc / 2f + m_title.m_offset.m_iX;
                    y += borderWidth + m_title.m_offset.m_iY + outerBorder;
                    viewport.horizontalAlignment = Alignment.Center;
                    break;
                case ChartTitleAlignment.BottomCenter:
                    x = mturc / 2f + m_title.m_offset.m_iX;
                    y += m_title.m_offset.m_iY - outerBorder;
                    viewport.horizontalAlignment = Alignment.Center;
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    x = mturc - marginRight + m_title.m_offset.m_iX - outerBorder;
                    y += borderWidth + m_title.m_offset.m_iY + outerBorder;
                    viewport.horizontalAlignment = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    x = mturc - marginRight + m_title.m_offset.m_iX - outerBorder;
                    y += m_title.m_offset.m_iY - outerBorder;
                    viewport.horizontalAlignment = Alignment.Near;
                    break;
                case ChartTitleAlignment.TopRight:
                    x = mturc + m_title.m_offset.m_iX - outerBorder;
                    y += borderWidth + m_title.m_offset.m_iY + outerBorder;
                    viewport.horizontalAlignment = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRight:
                    x = mturc + m_title.m_offset.m_iX - outerBorder;
                    y += m_title.m_offset.m_iY - outerBorder;
                    viewport.horizontalAlignment = Alignment.Near;
                    break;
                case ChartTitleAlignment.LeftCenter:
                    x = m_title.m_offset.m_iX + outerBorder;
                    y += m_title.m_offset.m_iY;
                    viewport.horizontalAlignment = Alignment.Far;
                    break;
                case ChartTitleAlignment.RightCenter:
                    x = mturc + m_title.m_offset.m_iX - outerBorder;
                    y += m_title.m_offset.m_iY;
                    viewport.horizontalAlignment = Alignment.Near;
                    break;
            }

            // y is clamped so the whole title height fits, e.g. mturb 400 and half height 10 keep
            // y within 10 to 390.
            if (y < halfTitleHeight)
                y = halfTitleHeight;
            if (y > mturb - halfTitleHeight)
                y = mturb - halfTitleHeight;

            // Coordinates are truncated to whole pixels.
            viewport.Location.X = (int)x;
            viewport.Location.Y = (int)y;
            // A specific alignment replaces the location and may change both alignments through
            // the ref arguments.
            if (m_title.m_bUseSpecificAlignment)
            {
                PointFloat location = GetSpecificAlignmentLocation(m_title, ref viewport.verticalAlignment, ref viewport.horizontalAlignment);
                viewport.Location.X = location.X;
                viewport.Location.Y = location.Y;
            }
            return viewport;
        }

        /// <summary>
        /// Maps each alignment to a fraction: Near gives 1, Far gives 0 and any other value gives
        /// 0.5. For example, Near horizontally and Center vertically give (1, 0.5).
        /// </summary>
        private PointFloat GetAlignmentReverseCoefficients(Alignment horiz, Alignment vert)
        {
            PointFloat pn = new PointFloat();
            if (horiz == Alignment.Near)
                pn.X = 1;
            else if (horiz == Alignment.Far)
                pn.X = 0;
            else
                pn.X = 0.5f;
            if (vert == Alignment.Near)
                pn.Y = 1;
            else if (vert == Alignment.Far)
                pn.Y = 0;
            else
                pn.Y = 0.5f;
            return pn;
        }
    }
}
