/*
 * Draws the chart title, overlay labels and auto-placed series titles through the renderer m_rd,
 * and works out where the title goes. DrawTitle gets its location from CalculateTitlePosition and
 * keeps it in m_titlePosition. It then measures the text, fills and borders the title box and
 * builds the shadow items. It swaps in a highlight colour from MouseTitleHighlightColor when the
 * title is moused, stores the title position as axis values in XY views, and sends all text in one
 * batch. Each drawing method saves the renderer's clip rect, changes it for its own drawing and
 * restores it afterwards, so callers keep their clipping.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.OverlayElements;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using InternalEnums = ElvaRo.Common.InternalEnums;
#endregion

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{	
        /// <summary>
        /// Draws the single chart title m_title for the given view, or does nothing if the view,
        /// renderer or title is missing or the title is hidden.
        /// </summary>
        private void DrawTitle(ElvaRo.WPF.BindableCharting.Views.ViewBase view)
        {
            if (view != null && m_rd != null &&
                m_title != null && m_title.m_bVisible)
            {
                // Set chart sub node owners
                if (m_title != null)
                {
                    // Links the title's sub nodes to this chart before any of its fields are used
                    // for drawing.
                    m_title.SetSubNodeOwners(this);
                }

                // Backup clip rect and clear
                ElvaRo.RenderingDefinitions.RectangleRD rectClipBackup = m_rd.GetClipRect();
                // Clears clipping so the title can be drawn anywhere in the client area, including
                // over margins; the saved rect is put back at the end of this block.
                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

                // Resets the draw rect so that a stale rectangle from the last frame is not used
                // while the new one is being built.
                m_title.m_rectDraw = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

                // Do a pre-calculation for the title because we want mouse detection to work
                if (view.m_mousedObject == null)
                {
                    view.Initialize();
                }

                // Recalculate title position only if null.
                // When the view.m_mousedObject != null then it calls this method for each title
                // so if we calculate this each time we only get the last titles position.
                // Or we can add position field to the ChartTitle class.
                if (m_titlePosition == null ||
                    (view != null && view.m_mousedObject != null && m_title == view.m_mousedObject.Item))
                {
                    // A cached position is reused as is on later calls, so m_titlePosition must be
                    // set back to null for any layout change to move the title, except when this
                    // title is the moused object.
                    m_titlePosition = CalculateTitlePosition(view, m_measureString);
                }

                List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> allShadowComponentDrawItems =
                    new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

                // The same font object is used for measuring and drawing, so the measured box
                // matches the drawn text.
                ElvaRo.RenderingDefinitions.SharedFont sharedFontTitle = m_title.m_font;

                // We don't want to cache rect measured because it doesn't hurt panning performance.
                // And because we are centralizing we can't change the location to maintain distance from axes
                if (m_title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
                {
                    // Measure text bounding box
                    m_title.m_rectTextMeasured = m_measureString(m_title.m_strTitleText, sharedFontTitle);
                }

                // The location and both text alignments come from the computed position. The
                // measured rect is passed by ref, so the batch item can write back into
                // m_title.m_rectTextMeasured.
                ElvaRo.RenderingDefinitions.BatchTextDrawItem mainBatchTitleDrawItem =
                    new ElvaRo.RenderingDefinitions.BatchTextDrawItem(m_title,
                                                                    m_title,
                                                                    m_title.m_strTitleText,
                                                                    m_titlePosition.Location.ToRenderingType(),
                                                                    sharedFontTitle,
                                                                    m_title.m_color,
                                                                    (ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextHorizAlign,
                                                                    (ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextVertAlign,
                                                                    m_title.m_dAngle,
                                                                    ref m_title.m_rectTextMeasured);

                // Evaluate draw rect
                ElvaRo.RenderingDefinitions.PointFloat ptRectCenter =
                    CalcCenterPointOfBatchTextDrawItem(mainBatchTitleDrawItem, m_measureString);
                // Builds the box centred on the text's centre point. For example, centre (300, 20)
                // with a measured 120 x 24 text gives a rect at (240, 8) of size 120 x 24.
                ElvaRo.RenderingDefinitions.RectangleRD rectNag = new ElvaRo.RenderingDefinitions.RectangleRD(
                    ptRectCenter.X - m_title.m_rectTextMeasured.Width / 2,
                    ptRectCenter.Y - m_title.m_rectTextMeasured.Height / 2,
                    m_title.m_rectTextMeasured.Width,
                    m_title.m_rectTextMeasured.Height);

                // Integer copy of the box: fractional coordinates are truncated, so a left edge of
                // 240.6 becomes 240.
                m_title.m_rectDraw = new ElvaRo.RenderingDefinitions.RectangleRD(
                    (int)rectNag.Location.X,
                    (int)rectNag.Location.Y,
                    (int)rectNag.Size.Width,
                    (int)rectNag.Size.Height);

                // Has to be pre-updated because draggable title changes the side of the title.
                m_title.UpdateDrawRectWPF();

                // Fill rectangle
                DrawRectFillRotatedBordered(
                    rectNag, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f),
                    m_title.m_fill,
                    false, ElvaRo.RenderingDefinitions.RectangleRD.Empty,
                    m_title.m_dAngle,
                    m_title.m_border.m_style, (float)m_title.m_border.m_dWidth,
                    m_title.m_border.m_color1, m_title.m_border.m_color2,
                    false);

                // Create shadow shape batch items
                allShadowComponentDrawItems.AddRange(
                    m_title.m_shadow.MakeShadowBatchTextDrawItems(mainBatchTitleDrawItem));


                // Observe mouse status 
                if (view != null && view.m_mousedObject != null &&
                    m_title == view.m_mousedObject.Item &&
                    m_title.m_mouseHighlight != ElvaRo.WPF.BindableCharting.Highlight.None)
                {
                    // The highlight colour is set only on the main item and only after the shadow
                    // items were made from it.
                    mainBatchTitleDrawItem.m_color = MouseTitleHighlightColor(m_title);
                }

                // Store the title position as axis values
                if (view != null && view is ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY)
                {
                    // In XY views the title's position is also stored in axis units, taking the
                    // title's own axes if set and the first X and Y axes of the view otherwise.
                    ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY viewXY =
                        view as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;

                    double dblX, dblY;
                    ElvaRo.WPF.BindableCharting.Axes.AxisX axisX = m_title.m_axisX;
                    ElvaRo.WPF.BindableCharting.Axes.AxisY axisY = m_title.m_axisY;

                    if (axisX == null && viewXY.m_listXAxes != null && viewXY.m_listXAxes.Count > 0)
                    {
                        // Falls back to the first X axis only when the title has none and the view
                        // has at least one.
                        axisX = viewXY.m_listXAxes[0]; // Get default X axis
                    }

                    if (axisY == null && viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count > 0)
                    {
                        // Same fallback for the Y axis.
                        axisY = viewXY.m_listYAxes[0]; // Get default Y axis
                    }

                    // If either axis is still missing, the stored value position is left as it
                    // was.
                    if (axisX != null && axisY != null)
                    {
                        // Converts the title location plus half the draw rect size to axis values.
                        // The X coordinate is truncated to int before conversion, for example 240
                        // + 121 / 2 = 300.5 becomes 300, while Y is passed as a float.
                        axisX.CoordToValueNonDPI((int)(m_titlePosition.Location.X + m_title.m_rectDraw.Width / 2), out dblX, false);
                        axisY.CoordToValueNonDPI(m_titlePosition.Location.Y + m_title.m_rectDraw.Height / 2, out dblY);

                        // The stored point holds the converted X and Y values with null as its
                        // third argument.
                        m_title.m_pointMouseMoveValuePosition = new ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D(
                            dblX, dblY, null);
                    }
                }

                // Start drawing 

                // Finally add the main title to the drawing batch
                allShadowComponentDrawItems.Add(mainBatchTitleDrawItem);

                // Draw title string
                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                // The shadow items and the main title go to the renderer in a single batch call,
                // with clipping cleared again just before.
                m_rd.DrawRotatedStringBatch(allShadowComponentDrawItems, false);

                // Dispose temp BatchTextDrawItems
                foreach (ElvaRo.RenderingDefinitions.BatchTextDrawItem batchTextItem in allShadowComponentDrawItems)
                {
                    // Every batch item was created in this call, so each one is disposed here once
                    // the batch has been drawn.
                    batchTextItem.Dispose();
                }

                // Restore clip rect
                m_rd.SetClipRect(rectClipBackup);
            }
        }

        /// <summary>
        /// Picks the colour a moused title is drawn with. Blink mode returns a gradient towards
        /// m_colorBlinkGradient. A near-mid-grey colour returns white, and any other colour returns
        /// its RGB inverse with the original alpha.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.ColorRD MouseTitleHighlightColor(ElvaRo.WPF.BindableCharting.Titles.BorderedFilledTitle title)
        {
            // Get RGB compound
            int iR = title.m_color.R;
            int iG = title.m_color.G;
            int iB = title.m_color.B;

            // Each call in Blink mode also adds one to m_iActiveEffectCount, so the counter grows
            // once per highlighted draw.
            if (title.m_mouseHighlight == ElvaRo.WPF.BindableCharting.Highlight.Blink)
            {
                m_iActiveEffectCount++;

                // CalculateGradient is given the blink colour and the fixed value 50. The title
                // colour is not inspected further in this branch.
                return title.m_color.CalculateGradient(m_colorBlinkGradient, 50);
            }
            else if (System.Math.Abs(iR - iG) < 5 &&
                System.Math.Abs(iR - iB) < 5 &&
                System.Math.Abs(iR - 128) < 10) // 128 is the real middle
            {
                // Inverting a grey near 128 would give almost the same grey, for example 130
                // becomes 125, so such colours get white instead. All three channels must lie
                // within 5 of each other and red within 10 of 128: (130, 128, 132) qualifies,
                // (130, 128, 140) does not.
                return ElvaRo.RenderingDefinitions.ColorRD.White;
            }
            else
            {
                // Inverts each channel and keeps alpha, for example (A 255, R 200, G 50, B 10)
                // becomes (255, 55, 205, 245).
                return ElvaRo.RenderingDefinitions.ColorRD.FromArgb(
                    (int)(title.m_color.A),
                    (255 - iR),
                    (255 - iG),
                    (255 - iB));
            }
        }

        /// <summary>
        /// Lays out and draws series titles through the XY view's auto label locator, only when
        /// auto placement is on and the locator holds at least one item.
        /// </summary>
        private void DrawAutoLocatedSeriesTitles(bool xAxisScrolling)
        {
            // Check visibility
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && 
                0 < m_viewXY.m_autoLabelLocator.m_listItems.Count)
            {
                // Save active destination
                ElvaRo.Common.InternalEnums.Destination destinationBackup = m_destinationGDI;

                // Calculate sizes etc. on form
                m_destinationGDI = ElvaRo.Common.InternalEnums.Destination.Form;
                // The scrolling flag must reach the locator before CalculateLocations runs,
                // because the calculation reads it.
                m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = xAxisScrolling;
                // Locations are computed while m_destinationGDI is temporarily Form, whatever the
                // current destination is. The saved destination, for example a printer, is
                // restored before drawing.
                m_viewXY.m_autoLabelLocator.CalculateLocations();

                // Draw items on printer or form
                m_destinationGDI = destinationBackup;

                // Draw
                ElvaRo.RenderingDefinitions.RectangleRD rectBackup = m_rd.GetClipRect();
                // Labels are clipped to the inner graph rect so that auto-placed titles cannot
                // draw over the margins.
                m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
                m_viewXY.m_autoLabelLocator.DrawLabels();
                // Puts back the caller's clip rect so later drawing is not limited to the graph
                // area.
                m_rd.SetClipRect(rectBackup); // Restore original
            }
        }

        /// <summary>
        /// Draws one overlay label, in this order: a solid shadow box, the filled and bordered box,
        /// then the text with an optional drop or high-contrast shadow, all rotated by the label
        /// angle around its anchor.
        /// </summary>
        private void DrawOverlayLabel(OverlayLabel label)
        {
            if (label.m_bVisible)
            {
                // Measure width, height
                ElvaRo.RenderingDefinitions.RectangleRD rect;

                // An empty text gives the label the size of its fill bitmap. Otherwise the label's
                // size is taken from the measured text.
                if (label.m_strText != "")
                {
                    rect = m_measureString(label.m_strText, label.m_textStyle.m_font);
                }
                else
                {
                    rect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, label.m_fill.Bitmap.m_iImageWidth, label.m_fill.Bitmap.m_iImageHeight);
                }

                // The measured size is written back into label.m_size, so later reads of the
                // label's size see this frame's values.
                label.m_size.Width = rect.Width;
                float width = (float)label.m_size.Width;
                label.m_size.Height = rect.Height;
                float height = (float)label.m_size.Height;

                ElvaRo.RenderingDefinitions.RectangleRD rectBackup = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                // The limit rect is the whole client area, replaced by the XY view's round graph
                // rect whenever m_viewXY is set.
                ElvaRo.RenderingDefinitions.RectangleRD rectLimitAll = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH);
                if (m_viewXY != null) rectLimitAll = m_viewXY.m_drawRoundGraphRect;

                // With margin limiting on, the current clip is saved and drawing is clipped to the
                // limit rect until the end of the method.
                if (label.m_bLimitInsideGraphMargins)
                {
                    // Verify position
                    rectBackup = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectLimitAll);
                }

                // The anchor comes from label.m_pnAnchor. The same point is used as the rotation
                // anchor for the shadow, the box and the text.
                ElvaRo.RenderingDefinitions.PointFloat ptAnchor = new ElvaRo.RenderingDefinitions.PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

                // Shadow
                if (label.m_shadow.m_bVisible)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rectShadow;
                    // A temporary solid fill in the shadow colour is made for this one draw and
                    // disposed right after it.
                    Fill fillShadow = new Fill(null);
                    fillShadow.m_color = label.m_shadow.m_color;
                    fillShadow.m_enumGradientFillType = GradientFill.Solid;

                    // The shadow box is the label box shifted by the shadow offset. For example,
                    // location (100, 50), size 40 x 20 and offset (3, 3) give (83, 43, 40, 20).
                    rectShadow = new ElvaRo.RenderingDefinitions.RectangleRD(
                        (float)(label.m_pnLocation.X - width / 2 + label.m_shadow.m_offset.m_iX),
                        (float)(label.m_pnLocation.Y - height / 2 + label.m_shadow.m_offset.m_iY),
                        width, height);
                    
                    DrawColoredFill(rectShadow, ptAnchor, label.m_dAngle, fillShadow, true, true);

                    fillShadow.Dispose();
                }

                // Label
                m_rectEvalNag = new ElvaRo.RenderingDefinitions.RectangleRD(
                    (float)(label.m_pnLocation.m_dX - width / 2),
                    (float)(label.m_pnLocation.m_dY - height / 2),
                    width, height);

                // The limit flag and rect are passed on, so the box itself is also kept inside the
                // graph margins when limiting is on.
                DrawRectFillRotatedBordered(m_rectEvalNag, ptAnchor,
                    label.m_fill,
                    label.m_bLimitInsideGraphMargins, rectLimitAll,
                    label.m_dAngle,
                    label.m_border.m_style,
                    (float)label.m_border.m_dWidth,
                    label.m_border.m_color1, label.m_border.m_color2, false);

                // Calculate text anchor point
                ElvaRo.RenderingDefinitions.PointFloat ptTextToGL, ptTextToShow, ptTextAnchor;

                // Computes the text position inside the rotated box from its alignment, angle and
                // distance. ptTextToGL is used as the draw position and ptTextToShow as the text
                // anchor.
                Tools2D.CalcLabelTextLocationForRotatedRect(
                    new ElvaRo.RenderingDefinitions.SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight),
                    new ElvaRo.RenderingDefinitions.PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY),
                    ptAnchor, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle,
                    label.m_textStyle.m_iDistance, out ptTextToGL, out ptTextToShow);
                ptTextAnchor = new ElvaRo.RenderingDefinitions.PointFloat(ptTextToShow.X, ptTextToShow.Y);

                bool bCut = false;
                // Cutting text at the box edges applies only when the label angle is a whole
                // multiple of 90 (0, 90, -180 qualify, 45 does not). Only then does the box stay
                // axis-aligned, so a clip rect can match it.
                if ((label.m_textStyle.m_bCutOnEdges) && ((label.m_dAngle % 90) == 0))
                {
                    bCut = true;
                }

                // Text
                if (label.m_textStyle.m_bVisible)
                {
                    if (bCut)
                    {
                        // Computes the bounding rect of the rotated label box, which is used as
                        // the text clip.
                        ElvaRo.RenderingDefinitions.RectangleRD rectText = m_rd.CalcRotatedRectBoundsRect(
                            new ElvaRo.RenderingDefinitions.SizeFloat(width, height), label.m_dAngle, new ElvaRo.RenderingDefinitions.PointFloat(ptAnchor.X, ptAnchor.Y),
                            new ElvaRo.RenderingDefinitions.PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY));

                        if (label.m_bLimitInsideGraphMargins)
                        {
                            // With margin limiting on, the text clip is the overlap of the graph
                            // limit and the box, so text is cut by whichever edge is closer.
                            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Intersect(m_rd.GetClipRect(), rectText));
                        }
                        else
                        {
                            // Without limiting, the text is clipped to the label box alone. This
                            // replaces the current clip without saving it.
                            m_rd.SetClipRect(rectText);
                        }
                    }

                    ElvaRo.RenderingDefinitions.RectangleRD rectTextOutput = new ElvaRo.RenderingDefinitions.RectangleRD();
                    ElvaRo.RenderingDefinitions.SharedFont sharedFont = label.m_textStyle.m_font;

                    // A drop shadow is one extra copy of the text in the shadow colour, moved by
                    // both the text offset and the shadow offset.
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        ElvaRo.RenderingDefinitions.PointFloat ptShadowOffset = new ElvaRo.RenderingDefinitions.PointFloat(ptTextToGL.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX,
                            ptTextToGL.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY);
                        m_rd.DrawRotatedString(label.m_strText, ptShadowOffset, ptTextAnchor, 
                            sharedFont, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectTextOutput);
                    }
                    else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        // The two arrays give the eight one-pixel neighbours around the text
                        // position, from (1, -1) through (0, -1). The contrast colour is drawn at
                        // each of them to outline the glyphs.
                        int[] iBiasX = { 1, 1, 1, 0, -1, -1, -1, 0 };
                        int[] iBiasY = { -1, 0, 1, 1, 1, 0, -1, -1 };
                        for (int i = 0; i < 8; i++)
                        {
                            ElvaRo.RenderingDefinitions.PointFloat ptShadowOffset = new ElvaRo.RenderingDefinitions.PointFloat(ptTextToGL.X + label.m_textStyle.m_offset.m_iX + iBiasX[i], 
                                ptTextToGL.Y + label.m_textStyle.m_offset.m_iY + iBiasY[i]);
                            m_rd.DrawRotatedString(label.m_strText, ptShadowOffset, ptTextAnchor, 
                                sharedFont, label.m_textStyle.m_shadow.m_contrastColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectTextOutput);
                        }
                    }

                    // The main text is drawn last, after any shadow copies, at the text offset and
                    // rotated by the sum of the text and label angles.
                    m_rd.DrawRotatedString(label.m_strText, new ElvaRo.RenderingDefinitions.PointFloat(ptTextToGL.X + label.m_textStyle.m_offset.m_iX, ptTextToGL.Y + label.m_textStyle.m_offset.m_iY), ptTextAnchor,
                        sharedFont, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectTextOutput);
                }

                // The clip is restored when either clipping path ran. If only cutting was active,
                // rectBackup still holds RectangleRD.Empty, which is the cleared clip that
                // DrawTitle also uses.
                if (label.m_bLimitInsideGraphMargins | bCut)
                {
                    m_rd.SetClipRect(rectBackup);
                }
            }
        }

		/// <summary>
		/// Works out the title's anchor point and text alignments in client pixels. Margins come
		/// from an XY or polar view. The vertical position comes from the alignment group, the axes
		/// and legends, and the horizontal position and padding come from the exact alignment. The
		/// result is kept inside the client height, and a user-dragged location overrides it.
		/// </summary>
		private ChartTitlePosition CalculateTitlePosition(ElvaRo.WPF.BindableCharting.Views.ViewBase view, LightningChart.delegateMeasureString measureString)
        {
            ChartTitlePosition position = new ChartTitlePosition();

            if (view == null || m_title == null)
            {
                // With no view or title, a default position is returned, with nothing filled in
                // here.
                return position;
            }

            position.TextVertAlign = Alignment.Center;

            // Title location
            float fTopMargin = 0f;
            float fBottomMargin = 0f;
            float fLeftMargin = 0f;
            float fRightMargin = 0f;

            bool bViewHasParameters = false;
            if (view is ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY viewXY =
                    view as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;

                bViewHasParameters = true;
                fTopMargin = viewXY.m_iMarginTop;
                fBottomMargin = viewXY.m_iMarginBottom;
                fLeftMargin = viewXY.m_iMarginLeft;
                fRightMargin = viewXY.m_iMarginRight;

                // In XY views the top margin is reduced by the height already taken by top X axes.
                fTopMargin -= m_fTotalHeightOfXAxesOnTop;
            }
            else if (view is ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolarBase)
            {
                ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolarBase viewPolar =
                    view as ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolarBase;

                bViewHasParameters = true;
                fTopMargin = viewPolar.m_iMarginTop;
                fBottomMargin = viewPolar.m_iMarginBottom;
                fLeftMargin = viewPolar.m_iMarginLeft;
                fRightMargin = viewPolar.m_iMarginRight;
            }

            // These sums start at zero. Views that are neither XY nor polar keep zero margins.
            float fTitleHalfHeight = 0;
            int iAddMarginForXaxisShownOn = 0;
            int iLabelTickOnThisAxisSide = 0;
            
            ElvaRo.RenderingDefinitions.SharedFont sharedFontTitle = m_title.m_font;

            // We don't want to cache rect measured because it doesn't hurt panning performance.
            // And because we are centralizing we can't change the location to maintain distance from axes
            if (m_title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty || m_title.m_rectTextMeasured.Height == 0)
            {
                // Measure text bounding box
                m_title.m_rectTextMeasured = measureString(m_title.m_strTitleText, sharedFontTitle);
            }

            // We need half of title height. This prevents clipping of the text.
            // If degree is not 90-degree rotated the text might be clipped.
            fTitleHalfHeight = (int)m_title.m_rectTextMeasured.Height / 2f;

            // Calculated title location
            if ((int)m_title.m_enumAlign >= 0 && (int)m_title.m_enumAlign <= 4)
            {
                if (bViewHasParameters)
                {
                    if (view is ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY)
                    {
                        ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY viewXY =
                            view as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;

                        // Get bottom x axes
                        if (viewXY.m_listXAxes != null)
                        {
                            // Only the first visible X axis at position 0 percent counts, because
                            // of the break below. Its thickness, tick length and labels add up to
                            // the space the title has to keep clear of.
                            foreach (ElvaRo.WPF.BindableCharting.Axes.AxisX axis in viewXY.m_listXAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisX>.Value)
                            {
                                if (axis.m_bVisible &&
                                    axis.m_dPositionInPercents == 0)
                                {
                                    // The height of the string "MM" in the axis label font is used
                                    // as the label height.
                                    ElvaRo.RenderingDefinitions.RectangleRD rect = measureString("MM",
                                        axis.m_labelsFont);
                                    int iLabelHeight = (int)rect.Height;

                                    iAddMarginForXaxisShownOn += (int)(axis.m_dAxisThickness);
                                    if (axis.m_majorTickStyle != null &&
                                        axis.m_majorTickStyle.m_bVisible)
                                    {
                                        // Tick length counts only for Near or Center tick
                                        // alignment; Far ticks add nothing on this side.
                                        if (axis.m_majorTickStyle.m_bVisible &&
                                            axis.m_majorTickStyle.m_enumAlignment == ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType())
                                        {
                                            iAddMarginForXaxisShownOn += (int)(axis.m_majorTickStyle.m_iLineLength);
                                        }
                                        else if (axis.m_majorTickStyle.m_bVisible &&
                                            axis.m_majorTickStyle.m_enumAlignment == ElvaRo.RenderingDefinitions.Alignment.Center.ToChartType())
                                        {
                                            iAddMarginForXaxisShownOn += (int)(axis.m_majorTickStyle.m_iLineLength);
                                        }
                                    }

                                    // Remembers the axis and tick part before the labels are
                                    // added, to compare it with half the label size.
                                    iLabelTickOnThisAxisSide = iAddMarginForXaxisShownOn;
                                    if (axis.m_enumLabelsPos == ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType())
                                    {
                                        // Example: thickness 3 plus Near ticks of 6 gives 9; Near
                                        // labels with gap 2 and height 14 raise it to 25.
                                        iAddMarginForXaxisShownOn += (int)(axis.m_dLabelTickGap) + iLabelHeight;
                                    }
                                    else if (axis.m_enumLabelsPos == ElvaRo.RenderingDefinitions.Alignment.Center.ToChartType() &&
                                        (axis.m_iLabelsDimensionsOnAxis / 2) > iLabelTickOnThisAxisSide)
                                    {
                                        // Centred labels add only the part of half the label
                                        // height that goes past the axis and ticks. This step runs
                                        // only when half of m_iLabelsDimensionsOnAxis exceeds that
                                        // part.
                                        iAddMarginForXaxisShownOn += (int)(iLabelHeight / 2) - iLabelTickOnThisAxisSide;
                                    }

                                    break;
                                }
                            }
                        }

                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool bLegendBoxOnThisSide = false;

                            // Check if legend is on this side.. If so, use center
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY legend in viewXY.m_listLegendBoxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY>.Value)
                                {
                                    // A visible legend at positions 0 to 2 puts the title centre
                                    // at half of m_fAxisTitleSize, ignoring the axis space
                                    // computed above.
                                    if (legend.m_bVisible &&
                                        (int)legend.m_position >= 0 && (int)legend.m_position <= 2)
                                    {
                                        fTopMargin = m_title.m_fAxisTitleSize / 2;
                                        bLegendBoxOnThisSide = true;
                                        break;
                                    }
                                }
                            }

                            if (!bLegendBoxOnThisSide)
                            {
                                // Without such a legend the title sits in the middle of the top
                                // margin, minus the axis space. For example, a margin of 60 and
                                // axis space 25 give 30 - 25 = 5, which the clamp below then
                                // raises to the half title height.
                                fTopMargin = (fTopMargin / 2) - iAddMarginForXaxisShownOn;
                            }
                        }
                        else
                        {
                            fTopMargin = (fTopMargin / 2) - iAddMarginForXaxisShownOn;
                        }
                    }
                    else
                    {
                        // Polar views use half their top margin, minus the axis space, which stays
                        // zero for them.
                        fTopMargin = (fTopMargin / 2) - iAddMarginForXaxisShownOn;
                    }
                }
                else
                {
                    // Without view margins the title centre is half its own height below the top
                    // edge.
                    fTopMargin = (float)m_title.m_rectTextMeasured.Height / 2;
                }
            }
            else if ((int)m_title.m_enumAlign >= 7 && (int)m_title.m_enumAlign <= 11)
            {
                if (bViewHasParameters)
                {
                    if (view is ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY)
                    {
                        ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY viewXY =
                            view as ElvaRo.WPF.BindableCharting.Views.ViewXY.ViewXY;

                        // Get top x axes
                        if (viewXY.m_listXAxes != null)
                        {
                            // Mirrors the upper case for the first visible X axis at 100 percent,
                            // counting Far or Center ticks and Far labels.
                            foreach (ElvaRo.WPF.BindableCharting.Axes.AxisX axis in viewXY.m_listXAxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Axes.AxisX>.Value)
                            {
                                if (axis.m_bVisible &&
                                     axis.m_dPositionInPercents == 100)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD rect = measureString("MM",
                                        axis.m_labelsFont);
                                    int iLabelHeight = (int)rect.Height;

                                    iAddMarginForXaxisShownOn += (int)(axis.m_dAxisThickness);
                                    if (axis.m_majorTickStyle != null &&
                                        axis.m_majorTickStyle.m_bVisible)
                                    {
                                        if (axis.m_majorTickStyle.m_bVisible &&
                                            axis.m_majorTickStyle.m_enumAlignment == ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType())
                                        {
                                            iAddMarginForXaxisShownOn += (int)(axis.m_majorTickStyle.m_iLineLength);
                                        }
                                        else if (axis.m_majorTickStyle.m_bVisible &&
                                            axis.m_majorTickStyle.m_enumAlignment == ElvaRo.RenderingDefinitions.Alignment.Center.ToChartType())
                                        {
                                            iAddMarginForXaxisShownOn += (int)(axis.m_majorTickStyle.m_iLineLength);
                                        }
                                    }

                                    iLabelTickOnThisAxisSide = iAddMarginForXaxisShownOn;
                                    if (axis.m_enumLabelsPos == ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType())
                                    {
                                        iAddMarginForXaxisShownOn += (int)(axis.m_dLabelTickGap) + iLabelHeight;
                                    }
                                    else if (axis.m_enumLabelsPos == ElvaRo.RenderingDefinitions.Alignment.Center.ToChartType() &&
                                        (axis.m_iLabelsDimensionsOnAxis / 2) > iLabelTickOnThisAxisSide)
                                    {
                                        iAddMarginForXaxisShownOn += (int)(iLabelHeight / 2) - iLabelTickOnThisAxisSide;
                                    }

                                    break;
                                }
                            }
                        }

                        if (viewXY.m_listLegendBoxes != null && 0 < viewXY.m_listLegendBoxes.Count)
                        {
                            bool bLegendBoxOnThisSide = false;

                            // Check if legend is on this side.. If so, use center
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY legend in viewXY.m_listLegendBoxes ?? ElvaRo.WPF.BindableCharting.EmptyList<ElvaRo.WPF.BindableCharting.Views.ViewXY.LegendBoxXY>.Value)
                                {
                                    if (legend.m_bVisible &&
                                        (int)legend.m_position >= 5 && (int)legend.m_position <= 7)
                                    {
                                        // A visible legend at positions 5 to 7 puts the title
                                        // centre half of m_fAxisTitleSize above the bottom edge.
                                        fTopMargin = m_iClientSizeH - m_title.m_fAxisTitleSize / 2;
                                        bLegendBoxOnThisSide = true;
                                        break;
                                    }
                                }
                            }

                            if (!bLegendBoxOnThisSide)
                            {
                                // Example: client height 400, bottom margin 60 and axis space 25
                                // give 370 + 25 = 395. With a half title height of 10, the clamp
                                // below brings this to 390.
                                fTopMargin = (m_iClientSizeH - fBottomMargin / 2) + iAddMarginForXaxisShownOn;
                            }
                        }
                        else
                        {
                            fTopMargin = (m_iClientSizeH - fBottomMargin / 2) + iAddMarginForXaxisShownOn;
                        }
                    }
                    else
                    {
                        fTopMargin = (m_iClientSizeH - fBottomMargin / 2) + iAddMarginForXaxisShownOn;
                    }
                }
                else
                {
                    // Without view margins the title centre is half its own height above the
                    // bottom edge.
                    fTopMargin = m_iClientSizeH - (float)m_title.m_rectTextMeasured.Height / 2;
                }
            }
            else
            {
                // For other alignment values the vertical start is the middle of the client
                // height, and the switch adds only offsets to it.
                fTopMargin = m_iClientSizeH / 2f;
            }

            float fPaddingX = 0;
            float fPaddingY = 0;
            BorderType border = m_title.m_border.m_style;
            if (border != ElvaRo.WPF.BindableCharting.BorderType.None)
            {
                // When a border is set, its width serves as padding, used vertically and, for
                // Outer borders, as a horizontal inset as well.
                fPaddingY = (float)m_title.m_border.m_dWidth;
            }

            switch (m_title.m_enumAlign)
            {
                // Left alignments get Far horizontal alignment, right ones Near and centred ones
                // Center. Top cases add padding, Y offset and outer padding; bottom cases add the
                // Y offset and subtract the outer padding.
                case ChartTitleAlignment.TopLeft:
                    fLeftMargin =
                        m_title.m_offset.m_iX +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        fPaddingY +
                        m_title.m_offset.m_iY +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType();
                    break;
                case ChartTitleAlignment.BottomLeft:
                    fLeftMargin =
                       m_title.m_offset.m_iX +
                       (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        m_title.m_offset.m_iY -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType();
                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    // The Margin variants start from the view's left margin, where the plain
                    // TopLeft and BottomLeft start from the client edge.
                    fLeftMargin =
                        fLeftMargin +
                        m_title.m_offset.m_iX +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        fPaddingY +
                        m_title.m_offset.m_iY +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType();
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    fLeftMargin =
                        fLeftMargin +
                        m_title.m_offset.m_iX +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        m_title.m_offset.m_iY -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType();
                    break;
                case ChartTitleAlignment.TopCenter:
                    // Centred titles use half the client width plus the X offset. The border adds
                    // no horizontal inset here.
                    fLeftMargin =
                        m_iClientSizeW / 2f +
                        m_title.m_offset.m_iX;
                    fTopMargin +=
                        fPaddingY +
                        m_title.m_offset.m_iY +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Center.ToChartType();
                    break;
                case ChartTitleAlignment.BottomCenter:
                    fLeftMargin =
                        m_iClientSizeW / 2f +
                        m_title.m_offset.m_iX;
                    fTopMargin +=
                        m_title.m_offset.m_iY -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Center.ToChartType();
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    // Right Margin variants measure from the client width minus the right margin,
                    // pulled in by the outer padding.
                    fLeftMargin =
                        (float)(m_iClientSizeW -
                        fRightMargin +
                        m_title.m_offset.m_iX -
                        (border == BorderType.Outer ? fPaddingY : 0));
                    fTopMargin +=
                        fPaddingY +
                        m_title.m_offset.m_iY +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType();
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    fLeftMargin =
                        (float)(m_iClientSizeW -
                        fRightMargin +
                        m_title.m_offset.m_iX -
                        (border == BorderType.Outer ? fPaddingY : 0));
                    fTopMargin +=
                        m_title.m_offset.m_iY -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType();
                    break;
                case ChartTitleAlignment.TopRight:
                    // Plain right alignments start from the client width itself.
                    fLeftMargin =
                        m_iClientSizeW +
                        m_title.m_offset.m_iX -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        fPaddingY +
                        m_title.m_offset.m_iY +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType();
                    break;
                case ChartTitleAlignment.BottomRight:
                    fLeftMargin =
                        m_iClientSizeW +
                        m_title.m_offset.m_iX -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        m_title.m_offset.m_iY -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType();
                    break;
                case ChartTitleAlignment.LeftCenter:
                    // Side-centred titles add only the Y offset vertically, with no border
                    // padding.
                    fLeftMargin =
                        m_title.m_offset.m_iX +
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        m_title.m_offset.m_iY;
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Far.ToChartType();
                    break;
                case ChartTitleAlignment.RightCenter:
                    fLeftMargin =
                        m_iClientSizeW +
                        m_title.m_offset.m_iX -
                        (border == BorderType.Outer ? fPaddingY : 0);
                    fTopMargin +=
                        m_title.m_offset.m_iY;
                    position.TextHorizAlign = ElvaRo.RenderingDefinitions.Alignment.Near.ToChartType();
                    break;
            }

            // Keeps the title centre at least half a title height from the top and from the
            // bottom. If the client is shorter than the title, the second check wins: height 15
            // and half height 10 give 5.
            if (fTopMargin < fTitleHalfHeight)
            {
                fTopMargin = fTitleHalfHeight;
            }
            if ((m_iClientSizeH - fTitleHalfHeight) < fTopMargin)
            {
                fTopMargin = m_iClientSizeH - fTitleHalfHeight;
            }
            // Coordinates are truncated to whole pixels.
            position.Location.X = (int)fLeftMargin;
            position.Location.Y = (int)fTopMargin;

            if (m_title.m_bDraggedByUser)
            {
                // A title dragged by the user takes its location from
                // CalculateDraggedTitleLocation. That call may also change both text alignments
                // through the ref arguments.
                ElvaRo.RenderingDefinitions.PointFloat ptNewLoc = CalculateDraggedTitleLocation(m_title,
                    ref position.TextVertAlign, ref position.TextHorizAlign).ToRenderingType();
                position.Location.X = ptNewLoc.X;
                position.Location.Y = ptNewLoc.Y;
            }

            return position;
        }

        /// <summary>
        /// Converts text alignments to a relative anchor point.
        /// </summary>
        /// <param name="textAlignHoriz">Horizontal text alignment.</param>
        /// <param name="textAlignVert">Vertical text alignment.</param>
        private ElvaRo.RenderingDefinitions.PointFloat ConvertTextAlignmentToAnchor(ElvaRo.RenderingDefinitions.Alignment textAlignHoriz,
            ElvaRo.RenderingDefinitions.Alignment textAlignVert)
        {
            // Near maps to 1.0, Far to 0.0 and any other value to 0.5 on each axis. For example,
            // Near horizontally with Center vertically gives (1.0, 0.5), and Far with Far gives
            // (0.0, 0.0).
            ElvaRo.RenderingDefinitions.PointFloat ptAnchor = new ElvaRo.RenderingDefinitions.PointFloat();
            if (textAlignHoriz == ElvaRo.RenderingDefinitions.Alignment.Near)
            {
                ptAnchor.X = 1.0f;
            }
            else if (textAlignHoriz == ElvaRo.RenderingDefinitions.Alignment.Far)
            {
                ptAnchor.X = 0.0f;
            }
            else
            {
                ptAnchor.X = 0.5f;
            }

            if (textAlignVert == ElvaRo.RenderingDefinitions.Alignment.Near)
            {
                ptAnchor.Y = 1.0f;
            }
            else if (textAlignVert == ElvaRo.RenderingDefinitions.Alignment.Far)
            {
                ptAnchor.Y = 0.0f;
            }
            else
            {
                ptAnchor.Y = 0.5f;
            }

            return ptAnchor;
        }

    }
}
