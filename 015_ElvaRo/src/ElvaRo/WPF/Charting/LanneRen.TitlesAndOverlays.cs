/*
 * Draws the chart's overlay elements: the chart title of a view, the automatically placed series
 * titles, and free overlay labels, each with fill, border, shadow and rotated text.
 * DrawViewOverlay asks CalculateChartTitlePosition for the title location, keeps it in rbiyg, and
 * builds a batch of text draw items whose colour rbjwa may replace for mouse highlighting. Text is
 * measured with rbjbe, and the title caches its size in m_rectTextMeasured. Each drawing method
 * changes the clip rectangle of the renderer m_rd around its own drawing and sets it again
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;


using Microsoft.Win32;


using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener
        , IChartNode, IChartNodeInt, IDisposable
    {
        #region private methods
        /// <summary>
        /// Draws the chart title for the given view, only when a view, the renderer m_rd and a
        /// visible title exist. The title background and border are filled directly, while the
        /// shadow texts and the title text go through one batch call; for a ViewXY the title centre
        /// is also converted into axis values.
        /// </summary>
        private void DrawViewOverlay(Views.ViewBase view)
        {
            if (view != null && m_rd != null && m_title != null && m_title.m_bVisible)
            {
                if (m_title != null)
                {
                    // Makes this chart the title's parent before its layout and drawing are worked
                    // out.
                    m_title.SetNewParent(this);
                }
                // The current clip is kept here and set back at the end of the method; while the
                // title is drawn, the clip is set to RectangleRD.Empty.
                RectangleRD rdDrawingArea = m_rd.GetClipRect();
                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                if (m_title != null)
                {
                    // m_rectDraw is cleared first and filled again below from the computed
                    // position, so it holds only the rectangle of this pass.
                    m_title.m_rectDraw = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                }
                // With no object under the mouse, the view's list of user interactive objects is
                // cleared.
                if (view.mibMouseOn == null)
                {
                    view.ClearUserInteractiveObjects();
                }
                // The title position in rbiyg is computed once and reused, except while the title
                // is the object under the mouse, when it is computed again on every draw.
                if (rbiyg == null || (view != null && m_title == view.mibMouseOn.Item))
                {
                    this.rbiyg = this.CalculateChartTitlePosition(view, rbjbe);
                }
  
                List<BatchTextDrawItem> listPaintCommands = new List<BatchTextDrawItem>();

                SharedFont vTextStyle = (m_title.m_font);
              
                // The measured text rectangle is cached on the title and measured again only after
                // it has been reset to Empty.
                if (m_title.m_rectTextMeasured == RenderingDefinitions.RectangleRD.Empty)
                    m_title.m_rectTextMeasured = rbjbe(m_title.m_strTitleText, vTextStyle);

                // The command carries the title text, the position and both alignments from rbiyg,
                // the font, colour and angle; m_rectTextMeasured is passed by reference to the
                // title's own field.
                BatchTextDrawItem titleCommand = new BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText,
                    rbiyg.Location.ToRenderingType(), vTextStyle, m_title.m_color, rbiyg.TextHorizAlign.ToRenderingType(), rbiyg.TextVertAlign.ToRenderingType(), m_title.m_dAngle, ref m_title.m_rectTextMeasured);
            
                // rbjol gives the point the title rectangle is centred on; half the measured size
                // is subtracted, e.g. a point (300, 20) with a 120 by 16 text gives a rectangle at
                // (240, 12) of size 120 by 16.
                RenderingDefinitions.PointFloat pointFloat =  rbjol(titleCommand, rbjbe);

                RenderingDefinitions.RectangleRD rectangleRD = new RenderingDefinitions.RectangleRD(
                 pointFloat.X - (m_title.m_rectTextMeasured.Width / 2),
                 pointFloat.Y - (m_title.m_rectTextMeasured.Height / 2),
                 m_title.m_rectTextMeasured.Width, m_title.m_rectTextMeasured.Height);
                if (m_title != null)
                {
                    // m_rectDraw keeps an integer copy of that rectangle, with fractions cut off
                    // by the casts, e.g. 240.8 becomes 240; the axis conversion below reads its
                    // width and height.
                    m_title.m_rectDraw = new RenderingDefinitions.RectangleRD((int)rectangleRD.Location.X, (int)rectangleRD.Location.Y,
                        (int)rectangleRD.Size.Width, (int)rectangleRD.Size.Height);
                }
                // Fills the title background and draws its border, rotated by the title angle
                // around the centre anchor (0.5, 0.5).
                FillShape(rectangleRD, 
                    new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f),
                    m_title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, m_title.m_dAngle,
                    m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.m_color1, m_title.m_border.m_color2, false);

                // Shadow items are made from the finished title command and put in the list ahead
                // of it, so the batch receives them first.
                IEnumerable<BatchTextDrawItem> shadowCommands = m_title.m_shadow.MakeShadowBatchTextDrawItems(titleCommand);
                listPaintCommands.AddRange(shadowCommands);

                // When the title is under the mouse and has a highlight mode, the command gets the
                // colour rbjwa computes; m_title.m_color itself is left as it is.
                if (view != null && m_title == view.mibMouseOn.Item && m_title.m_mouseHighlight != Highlight.None)
                {
                   titleCommand.m_color = rbjwa(m_title);
                }

                // Chart title`s location pointing
                if (view != null && view is Views.ViewXY.ViewXY)
                {
                    Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
                    double userX;
                    double userY;

                    // The title's own axes are used when set, otherwise the first X axis and first
                    // Y axis of the view; when either kind cannot be found,
                    // m_pointMouseMoveValuePosition keeps its earlier value.
                    Axes.AxisX axisX =  m_title.m_axisX;

                    if (axisX == null && viewXY.m_listXAxes != null  && viewXY.m_listXAxes.Count >0)
	                {
                        axisX = viewXY.m_listXAxes[0];
	                }

                    Axes.AxisY axisY = m_title.m_axisY;
                    if (axisY == null && viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count > 0)
                    {
                        axisY = viewXY.m_listYAxes[0];
                    }

                    if (axisX!=null && axisY!=null)
                    {
                         // The title centre is rbiyg.Location plus half the m_rectDraw size, e.g.
                         // location (240, 12) with a 120 by 16 rectangle gives pixel (300, 20),
                         // which the two axes turn into the user values stored on the title.
                         axisX.CoordToValuePx((int)(rbiyg.Location.X + (m_title.m_rectDraw.Width / 2f)), out userX, false);
                         axisY.CoordToValueNonDPI((rbiyg.Location.Y + (m_title.m_rectDraw.Height / 2f)), out userY);
                        m_title.m_pointMouseMoveValuePosition = new PointDouble2D(userX, userY);
                    }
                }

                // The title command is appended last, after any shadow items.
                listPaintCommands.Add(titleCommand);
                m_rd.SetClipRect(RectangleRD.Empty);
                m_rd.DrawRotatedStringBatch(listPaintCommands, false);

                // Each batch item is disposed once drawing is done, shadow items included.
                foreach (BatchTextDrawItem objPaintCmd in listPaintCommands)
                {
                    objPaintCmd.Dispose();
                }

                //restore the drawing area
                m_rd.SetClipRect(rdDrawingArea);
            }
        }

        /// <summary>
        /// Function calculates the alternative colour for the given chart title. The colour is calculated depending on <see cref="Highlight"/>
        /// </summary>
        internal ColorRD rbjwa (Titles.BorderedFilledTitle objChartTitle)
        {
            // The highlight colour comes from the title colour: blinking titles get a gradient
            // step, near-grey colours get white, and all others get each RGB channel inverted with
            // alpha kept.
            int internalR = objChartTitle.m_color.R;
            int internalG = objChartTitle.m_color.G;
            int internalB = objChartTitle.m_color.B;

            // For Blink, the counter rbixa is advanced on every call and the colour comes from
            // CalculateGradient with rbiwi and 50; the grey test and inversion below are not
            // reached.
            if (objChartTitle.m_mouseHighlight == Highlight.Blink)
            {
                rbixa++;
                return objChartTitle.m_color.CalculateGradient(this.rbiwi, 50);
            }

            // Nearly grey colours, where all channels lie within 5 of each other and near
            // 128, would invert to an almost identical grey, so white is used instead.
            if (Math.Abs(internalR - internalG) < 5 &&
                Math.Abs(internalR - internalB) < 5 &&
                Math.Abs(internalR - 128) < 10)
            {
                // For example (126, 129, 130) passes all three tests and yields white, while (126,
                // 129, 140) fails the second test and is inverted.
                return ColorRD.White;
            }
            // Each channel is subtracted from 255, e.g. (200, 50, 10) becomes (55, 205, 245), and
            // alpha stays as it was.
            return ColorRD.FromArgb(objChartTitle.m_color.A, (0xff - internalR), (0xff - internalG), (0xff - internalB));
        }


        /// <summary>
        /// Calculates the locations of the automatically placed series titles and draws them.
        /// </summary>
        private void DrawAutoLocatedSeriesTitles( bool xAxisScrolling)
        {
            // Nothing happens unless series title auto placement is enabled and the locator has at
            // least one item; xAxisScrolling is handed to the locator before its locations are
            // calculated.
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement  && m_viewXY.m_autoLabelLocator.m_listItems.Count > 0)

            {
                // The destination is swapped to Form only for the location calculation and restored
                // right after, so the other drawing keeps the caller's cache.
                global::ElvaRo.Common.InternalEnums.Destination objCachePad = this.rbiwq;
                this.rbiwq = global::ElvaRo.Common.InternalEnums.Destination.Form;
                this.m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = xAxisScrolling;
                this.m_viewXY.m_autoLabelLocator.CalculateLocations();
                this.rbiwq = objCachePad;

                // Draws the calculated series titles
                RenderingDefinitions.RectangleRD rectangleRD = m_rd.GetClipRect();
                // Labels are drawn clipped to m_viewXY.rblup, and the earlier clip is set back
                // right after.
                m_rd.SetClipRect(m_viewXY.rblup);
                m_viewXY.m_autoLabelLocator.DrawLabels();
                m_rd.SetClipRect(rectangleRD);
            }
        }


        /// <summary>
        /// Draws one overlay label when it is visible: the optional shadow box, the filled and
        /// bordered box, then the text with an optional drop shadow or high contrast outline, all
        /// rotated by the label angle around the anchor.
        /// </summary>
        private void DrawOverlayLabel(Charting.OverlayElements.OverlayLabel label)
          {
              if (label.m_bVisible)
              {
                  RenderingDefinitions.RectangleRD rectangleRD;
                      // Labels with text are sized by the text measured with rbjbe; labels with no
                      // text take the width and height of their fill bitmap.
                      if (label.m_strText != "")
                      {
                          rectangleRD  = this.rbjbe(label.m_strText, label.m_textStyle.m_font);
                      }
                      else
                      {
                          rectangleRD = new RenderingDefinitions.RectangleRD(0, 0, label.m_fill.Bitmap.m_iImageWidth,
                              label.m_fill.Bitmap.m_iImageHeight);
                      }

                      // The computed size is written back to label.m_size, which the placement
                      // calls below read.
                      label.m_size.Width = rectangleRD.Width;

                      float width = (float)label.m_size.Width;

                      label.m_size.Height = rectangleRD.Height;
                      float height = (float)label.m_size.Height;

                      RenderingDefinitions.RectangleRD rdDrawingArea = RenderingDefinitions.RectangleRD.Empty;
                      // The clipping area defaults to (0, 0, rbixd, rbixc) and becomes
                      // m_viewXY.rbluo when a ViewXY exists; it is applied to the renderer only
                      // when the label is limited inside the graph margins, and the earlier clip
                      // is then kept in rdDrawingArea.
                      RenderingDefinitions.RectangleRD rdClippingArea = new RenderingDefinitions.RectangleRD(0, 0, this.rbixd, this.rbixc);
                      if (this.m_viewXY != null)
                      {
                          rdClippingArea = m_viewXY.rbluo;
                      }
                      if (label.m_bLimitInsideGraphMargins)
                      {
                          rdDrawingArea = m_rd.GetClipRect();
                          m_rd.SetClipRect(rdClippingArea);
                      }

                      // The anchor from m_pnAnchor is passed to every fill and rotation call
                      // below.
                      PointFloat anchor = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);

                      ElvaRo.RenderingDefinitions.PointFloat textLocation;
                      ElvaRo.RenderingDefinitions.PointFloat rotationPoint;

                      // The shadow is a solid box of the label size, centred on the label location
                      // shifted by the shadow offset, e.g. location (100, 50), size 40 by 20 and
                      // offset (3, 3) give a box at (83, 43); its temporary Fill is disposed right
                      // after use.
                      if (label.m_shadow.m_bVisible)
                      {
                          RenderingDefinitions.RectangleRD rdArea;
                          Fill fill = new Fill(null);
                          fill.m_color = label.m_shadow.m_color;
                          fill.m_enumGradientFillType = GradientFill.Solid;
                          rdArea = new RenderingDefinitions.RectangleRD(
                              (float)((label.m_pnLocation.X - width / 2) + label.m_shadow.m_offset.m_iX),
                              (float)((label.m_pnLocation.Y - height / 2) + label.m_shadow.m_offset.m_iY), width, height);
                          ApplyGradientFill(rdArea, anchor, label.m_dAngle, fill, true, true);
                          fill.Dispose();
                      }

                      // rbiyw holds the label box centred on m_pnLocation, e.g. (80, 40) for the
                      // same label, and is the rectangle filled and bordered next.
                      this.rbiyw = new RenderingDefinitions.RectangleRD(
                (float)(label.m_pnLocation.m_dX - width / 2d), (float)(label.m_pnLocation.m_dY - height / 2d), width, height);
  
                      FillShape(this.rbiyw
                          , anchor,
                          label.m_fill, label.m_bLimitInsideGraphMargins, rdClippingArea,
                          label.m_dAngle, label.m_border.m_style, (float)label.m_border.m_dWidth, label.m_border.m_color1,
                          label.m_border.m_color2, false);

                      textLocation = new ElvaRo.RenderingDefinitions.PointFloat();
                      rotationPoint = new ElvaRo.RenderingDefinitions.PointFloat();

                      // Tools2D works out where the text starts inside the rotated box, from both
                      // alignments and m_iDistance, and the point the text rotates around.
                      Tools2D.CalcLabelTextLocationForRotatedRect(new RenderingDefinitions.SizeFloat((float)(label.m_size.m_dWidth), (float)(label.m_size.m_dHeight)),
                            new RenderingDefinitions.PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY), 
                            new RenderingDefinitions.PointFloat(anchor.X, anchor.Y),
                          label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign,
                          label.m_dAngle, label.m_textStyle.m_iDistance, out textLocation, out rotationPoint);


                      PointFloat pivot = new PointFloat(rotationPoint.X, rotationPoint.Y);

                      // Text is cut to the box only when cutting is enabled and the angle is a
                      // multiple of 90, e.g. 0, 90 or -180; at 45 degrees no cut is made.
                      bool cutingRectRequired = label.m_textStyle.m_bCutOnEdges && (label.m_dAngle % 90) == 0;

                      if (label.m_textStyle.m_bVisible)
                      {
                          if (cutingRectRequired)
                          {
                              // The cut rectangle bounds the rotated box; with margin limiting on,
                              // it is intersected with the margin clip already set, so the text
                              // stays inside both.
                              RenderingDefinitions.RectangleRD rdClientRect =  m_rd.CalcRotatedRectBoundsRect(
                                  new RenderingDefinitions.SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight), label.m_dAngle, new RenderingDefinitions.PointFloat(anchor.X, anchor.Y),
                                  new RenderingDefinitions.PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY));

                              if (label.m_bLimitInsideGraphMargins)
                              {
                                  m_rd.SetClipRect(RectangleRD.Intersect(m_rd.GetClipRect(), rdClientRect));
                              }
                              else
                              {
                                  m_rd.SetClipRect(rdClientRect);
                              }
                          }


                          RenderingDefinitions.RectangleRD textBounds = new RenderingDefinitions.RectangleRD();
                          SharedFont textStyle = label.m_textStyle.m_font;
                          

                          // Drop shadow text is drawn first, at the text location plus the text
                          // offset plus the shadow offset, so the main text is drawn over it.
                          if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                          {
                              PointFloat shadowLocation = new PointFloat(textLocation.X + label.m_textStyle.m_offset.m_iX +
                                  label.m_textStyle.m_shadow.m_offset.m_iX, textLocation.Y + label.m_textStyle.m_offset.m_iY +
                                  label.m_textStyle.m_shadow.m_offset.m_iY);

                              m_rd.DrawRotatedString(label.m_strText, shadowLocation.ToRenderingType(), pivot.ToRenderingType(), textStyle, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref textBounds);
  
                          }
                          else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                          {
                              // The two tables give the eight neighbour offsets around the text,
                              // in pairs such as (1, -1), (1, 0) and (0, -1); drawing the text in
                              // the contrast colour at each gives a one pixel outline under the
                              // main text.
                              int[] offsetsX = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                              int[] offsetsY = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                              for (int i = 0; i < 8; i++)
                              {
                                  PointFloat outlineLocation = new PointFloat(textLocation.X + label.m_textStyle.m_offset.m_iX +
                                      offsetsX[i], textLocation.Y + label.m_textStyle.m_offset.m_iY +
                                      offsetsY[i]);

                                  m_rd.DrawRotatedString(label.m_strText, outlineLocation.ToRenderingType(), pivot.ToRenderingType(), textStyle, label.m_textStyle.m_shadow.m_contrastColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref textBounds);
                              }
                          }
                          // The main text is drawn last, at the text location plus the text
                          // offset, rotated by the sum of the text angle and the label angle, e.g.
                          // 10 plus 30 gives 40.
                          m_rd.DrawRotatedString(label.m_strText, new PointFloat(textLocation.X + label.m_textStyle.m_offset.m_iX, textLocation.Y + label.m_textStyle.m_offset.m_iY).ToRenderingType(), pivot.ToRenderingType(), textStyle, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref textBounds);


                      }
                      // The clip is set back to rdDrawingArea whenever margin limiting or cutting
                      // changed it above.
                      if (label.m_bLimitInsideGraphMargins|cutingRectRequired)
                      {
                          m_rd.SetClipRect(rdDrawingArea);
                      }
                  
              }
          }


        /// <summary>
        /// Calculates the location and alignment of the chart title.
        /// </summary>
        private ChartTitlePosition CalculateChartTitlePosition(Views.ViewBase view,
            MeasureTextHandler measureText)
        {
            // A default ChartTitlePosition is returned when the view or title is missing.
            // Otherwise a vertical position comes from the alignment group, margins, edge X axes
            // and legend boxes, then a horizontal position and text alignment from the exact
            // alignment, and the vertical value is clamped before both are truncated.
            ChartTitlePosition bounds = new ChartTitlePosition();
            if ((view == null) || (this.m_title == null))
            {
                return bounds;
            }
            // Vertical text alignment is set to Center here; only a dragged title can get another
            // value below.
            bounds.TextVertAlign = Alignment.Center;
            float marginTop = 0f;
            float marginLeft = 0f;
            float marginRight = 0f;
            bool hasMargins = false;
            // Only ViewXY and polar views supply margins; for a ViewXY the top margin is reduced
            // by rbjfm, e.g. 60 minus 10 gives 50.
            if (view is Views.ViewXY.ViewXY)
            {
                Views.ViewXY.ViewXY viewXY = view as Views.ViewXY.ViewXY;
                hasMargins = true;
                marginTop = viewXY.m_iMarginTop ;
                marginLeft = viewXY.m_iMarginLeft ;
                marginRight = viewXY.m_iMarginRight ;
                marginTop = marginTop - this.rbjfm;
            }
            else if (view is Views.ViewPolar.ViewPolarBase)
            {
                Views.ViewPolar.ViewPolarBase viewPolar = view as Views.ViewPolar.ViewPolarBase;
                hasMargins = true;
                marginTop = viewPolar.m_iMarginTop;
                marginLeft = viewPolar.m_iMarginLeft ;
                marginRight = viewPolar.m_iMarginRight;
            }
            float titleY = 0f;
            int axisSpace = 0;
            int tickSpace = 0;
            float halfTitleHeight = 0f;
            SharedFont vTextStyle = this.m_title.m_font;
            // The title is measured again when the cached size is Empty or has zero height.
            if (this.m_title.m_rectTextMeasured == ElvaRo.RenderingDefinitions.RectangleRD.Empty || this.m_title.m_rectTextMeasured.Height == 0)
            {
                this.m_title.m_rectTextMeasured = measureText(this.m_title.m_strTitleText, vTextStyle);
            }

            // The height is truncated before halving, e.g. 17.6 gives 8.5; this half height bounds
            // the title at both ends in the clamp at the end.
            halfTitleHeight = (int)this.m_title.m_rectTextMeasured.Height / 2f;


            // Alignment values 0 to 4 form the top group, 7 to 11 the bottom group, and any other
            // value is centred vertically at rbixc / 2.
            if ((((int)this.m_title.m_enumAlign) >= 0) && (((int)this.m_title.m_enumAlign) <= 4))
            {
                if (hasMargins)
                {
                    if (view is Views.ViewXY.ViewXY)
                    {
                        Views.ViewXY.ViewXY topView = view as Views.ViewXY.ViewXY;
                        if (topView.m_listXAxes != null)
                        {
                            // Only the first visible X axis at 0 percent position counts:
                            // axisSpace adds its thickness, the major tick length when ticks are
                            // Near or Center, and the label gap plus a label height when labels
                            // are Near, e.g. thickness 2, tick 5, gap 3 and label 12 give 22.
                            foreach (ElvaRo.WPF.Charting.Axes.AxisX axisX in topView.m_listXAxes)
                            {
                                if (axisX.m_bVisible && (axisX.m_dPositionInPercents == 0.0))
                                {
                                    SharedFont labelStyle = axisX.m_labelsFont;
                                    // A fixed string from the string table is measured with the
                                    // axis label font to get the label height.
                                    RenderingDefinitions.RectangleRD labelRect = measureText(StringTable.rbqwg(81392), labelStyle);
                                    int labelHeight = (int)labelRect.Height;
                                    axisSpace += (int)axisX.m_dAxisThickness;
                                    if ((axisX.m_majorTickStyle != null) && axisX.m_majorTickStyle.m_bVisible)
                                    {
                                        if (axisX.m_majorTickStyle.m_bVisible && (axisX.m_majorTickStyle.m_enumAlignment == ElvaRo.WPF.Charting.Alignment.Near))
                                        {
                                            axisSpace += axisX.m_majorTickStyle.m_iLineLength;
                                        }
                                        else if (axisX.m_majorTickStyle.m_bVisible && (axisX.m_majorTickStyle.m_enumAlignment == ElvaRo.WPF.Charting.Alignment.Center))
                                        {
                                            axisSpace += axisX.m_majorTickStyle.m_iLineLength;
                                        }
                                    }
                                    tickSpace = axisSpace;
                                    if (axisX.m_enumLabelsPos == ElvaRo.WPF.Charting.Alignment.Near)
                                    {
                                        axisSpace += ((int)axisX.m_dLabelTickGap) + labelHeight;
                                        break;
                                    }
                                    // For Center labels, when rbqar / 2 exceeds the tick space,
                                    // half the label height minus the tick space is added, e.g.
                                    // label 12 and tick space 7 add -1.
                                    if ((axisX.m_enumLabelsPos == ElvaRo.WPF.Charting.Alignment.Center)
                                        && ((axisX.rbqar / 2) > tickSpace))
                                    {
                                        axisSpace += (labelHeight / 2) - tickSpace;
                                    }
                                    break;
                                }
                            }
                        }
                        // A visible legend box with a position from 0 up to TopRight puts the
                        // title at half of rbnbf's height; otherwise the title sits at half the
                        // top margin minus axisSpace, e.g. 50 / 2 - 22 = 3.
                        if ((topView.m_listLegendBoxes != null) && (0 < topView.m_listLegendBoxes.Count))
                        {
                            bool topObstacleFound = false;
                            if (topView.m_listLegendBoxes != null)
                            {
                                foreach (Views.ViewXY.LegendBoxXY boxY in topView.m_listLegendBoxes)
                                {
                                    if (boxY.m_bVisible && ((0 <= boxY.m_position) && (boxY.m_position <= LegendBoxPosition.TopRight)))
                                    {
                                        titleY = (float)(this.m_title.rbnbf.Height / 2f);
                                        topObstacleFound = true;
                                        break;
                                    }
                                }
                            }
                            if (!topObstacleFound)
                            {
                                titleY = (float)(((float)(marginTop / 2f)) - axisSpace);
                            }
                        }
                        else
                        {
                             titleY = (float)(((float)(marginTop / 2f)) - axisSpace);
                        }
                    }
                    else
                    {
                         titleY = (float)(((float)(marginTop / 2f)) - axisSpace);
                    }
                }
                else
                {
                     // Without margins the title sits half its measured height below the top.
                     titleY = this.m_title.m_rectTextMeasured.Height / 2f;
                }
            }
            else if ((((int)this.m_title.m_enumAlign) >= 7) && (((int)this.m_title.m_enumAlign) <= 11))
            {
                if (hasMargins)
                {
                    if (view is Views.ViewXY.ViewXY)
                    {
                        Views.ViewXY.ViewXY bottomView = view as Views.ViewXY.ViewXY;
                        if (bottomView.m_listXAxes != null)
                        {
                            // Mirrors the top case for the first visible X axis at 100 percent
                            // position, counting Far ticks and Far labels instead of Near ones.
                            foreach (ElvaRo.WPF.Charting.Axes.AxisX axisX2 in bottomView.m_listXAxes)
                            {
                                if (axisX2.m_bVisible && (axisX2.m_dPositionInPercents == 100.0))
                                {
                                    SharedFont labelStyle2 = axisX2.m_labelsFont;
                                    RenderingDefinitions.RectangleRD labelRect2 = measureText(StringTable.rbqwg(81392), labelStyle2);
                                    int labelHeight2 = (int)labelRect2.Height;
                                    axisSpace += (int)axisX2.m_dAxisThickness;
                                    if ((axisX2.m_majorTickStyle != null) && axisX2.m_majorTickStyle.m_bVisible)
                                    {
                                        if (axisX2.m_majorTickStyle.m_bVisible && (axisX2.m_majorTickStyle.m_enumAlignment == ElvaRo.WPF.Charting.Alignment.Far))
                                        {
                                            axisSpace += axisX2.m_majorTickStyle.m_iLineLength;
                                        }
                                        else if (axisX2.m_majorTickStyle.m_bVisible && (axisX2.m_majorTickStyle.m_enumAlignment == ElvaRo.WPF.Charting.Alignment.Center))
                                        {
                                            axisSpace += axisX2.m_majorTickStyle.m_iLineLength;
                                        }
                                    }
                                    tickSpace = axisSpace;
                                    if (axisX2.m_enumLabelsPos == ElvaRo.WPF.Charting.Alignment.Far)
                                    {
                                        axisSpace += ((int)axisX2.m_dLabelTickGap) + labelHeight2;
                                        break;
                                    }
                                    if ((axisX2.m_enumLabelsPos == ElvaRo.WPF.Charting.Alignment.Center)
                                        && ((axisX2.rbqar / 2) > tickSpace))
                                    {
                                        axisSpace += (labelHeight2 / 2) - tickSpace;
                                    }

                                    break;
                                }
                            }
                        }
                        if ((bottomView.m_listLegendBoxes != null) && (0 < bottomView.m_listLegendBoxes.Count))
                        {
                            bool botObstacleFound = false;
                            if (bottomView.m_listLegendBoxes != null)
                            {
                                foreach (Views.ViewXY.LegendBoxXY boxY2 in bottomView.m_listLegendBoxes)
                                {
                                    // A visible legend box from BottomLeft to BottomRight puts the
                                    // title half of rbnbf's height above rbixc; otherwise titleY
                                    // is rbixc plus axisSpace, which the clamp below pulls back to
                                    // rbixc minus half the title height.
                                    if (boxY2.m_bVisible && ((LegendBoxPosition.BottomLeft <= boxY2.m_position) && (boxY2.m_position <= LegendBoxPosition.BottomRight)))
                                    {
                                        titleY = (float)(rbixc - (this.m_title.rbnbf.Height / 2));
                                        botObstacleFound = true;
                                        break;
                                    }
                                }
                            }
                            if (!botObstacleFound)
                            {
                                titleY = rbixc + axisSpace;
                            }
                        }
                        else
                        {
                            titleY = rbixc + axisSpace;
                        }
                    }
                    else
                    {
                        titleY = rbixc + axisSpace;
                    }
                }
                else
                {
                    titleY = (float)(rbixc - (this.m_title.m_rectTextMeasured.Height / 2));
                }
            }
            else
            {
                titleY = this.rbixc / 2f;
            }


            float titleX = 0f;
            float borderWidth = 0f;
            BorderType borderType = this.m_title.m_border.m_style;


            // The border width counts only when a border is drawn; in several cases an Outer
            // border adds it a second time.
            if (borderType != BorderType.None)
            {
                borderWidth = (float)this.m_title.m_border.m_dWidth;
            }
            // Left cases start at the X offset, or marginLeft plus it, and align the text Far;
            // right cases start from rbixd, or rbixd minus marginRight, and align Near; TopCenter
            // and BottomCenter use rbixd / 2 and Center. Top cases add the border width to titleY
            // plus one more for Outer, bottom cases subtract it for Outer only, and LeftCenter and
            // RightCenter just add the Y offset.
            switch (this.m_title.m_enumAlign)
            {
                case ChartTitleAlignment.TopLeft:
                    titleX = this.m_title.m_offset.m_iX + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    // For example titleY 3 with an Outer border of width 1 and offset 0 gives 3 +
                    // 1 + 0 + 1 = 5.
                    titleY = ((titleY + borderWidth) + this.m_title.m_offset.m_iY) + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.BottomLeft:
                    titleX = this.m_title.m_offset.m_iX + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = titleY + this.m_title.m_offset.m_iY - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.TopLeftMargin:
                    titleX = ((float)marginLeft) + this.m_title.m_offset.m_iX + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = ((titleY + borderWidth) + this.m_title.m_offset.m_iY) + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.BottomLeftMargin:
                    titleX = ((float)marginLeft) + this.m_title.m_offset.m_iX + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = titleY + this.m_title.m_offset.m_iY - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.TopCenter:
                    titleX = (this.rbixd / 2f) + this.m_title.m_offset.m_iX;
                    titleY = ((titleY + borderWidth) + this.m_title.m_offset.m_iY) + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Center;
                    break;

                case ChartTitleAlignment.BottomCenter:
                    titleX = (this.rbixd / 2f) + this.m_title.m_offset.m_iX;
                    titleY = titleY + this.m_title.m_offset.m_iY - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Center;
                    break;

                case ChartTitleAlignment.TopRightMargin:
                    titleX = ((this.rbixd - marginRight) + this.m_title.m_offset.m_iX) - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = ((titleY + borderWidth) + this.m_title.m_offset.m_iY) + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.BottomRightMargin:
                    titleX = ((this.rbixd - marginRight) + this.m_title.m_offset.m_iX) - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = titleY + this.m_title.m_offset.m_iY - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.TopRight:
                    titleX = (this.rbixd + this.m_title.m_offset.m_iX) - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = ((titleY + borderWidth) + this.m_title.m_offset.m_iY) + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.BottomRight:
                    titleX = (this.rbixd + this.m_title.m_offset.m_iX) - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY = titleY + this.m_title.m_offset.m_iY - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    bounds.TextHorizAlign = Alignment.Near;
                    break;

                case ChartTitleAlignment.LeftCenter:
                    titleX = this.m_title.m_offset.m_iX + ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY += this.m_title.m_offset.m_iY;
                    bounds.TextHorizAlign = Alignment.Far;
                    break;

                case ChartTitleAlignment.RightCenter:
                    titleX = (this.rbixd + this.m_title.m_offset.m_iX) - ((borderType == BorderType.Outer) ? borderWidth : 0f);
                    titleY += this.m_title.m_offset.m_iY;
                    bounds.TextHorizAlign = Alignment.Near;
                    break;
            }
            // The clamp keeps titleY between half the title height and rbixc minus it, e.g. 5 with
            // a half height of 8 becomes 8.
            if (titleY < halfTitleHeight)
            {
                titleY = halfTitleHeight;
            }
            if ((this.rbixc - halfTitleHeight) < titleY)
            {
                titleY = this.rbixc - halfTitleHeight;
            }
            // The casts drop fractions, e.g. 12.7 becomes 12.
            bounds.Location.X = (int)titleX;
            bounds.Location.Y = (int)titleY;

            // A title dragged by the user takes the position GetPropagatedTitlePosition returns,
            // which may also change both text alignments through the ref arguments.
            if (this.m_title.m_bDraggedByUser)
            {
                PointFloat location = GetPropagatedTitlePosition(this.m_title, ref bounds.TextVertAlign, ref bounds.TextHorizAlign);
                bounds.Location.X = location.X;
                bounds.Location.Y = location.Y;
            }
            return bounds;
        }

        /// <summary>
        /// Calculates the origin for the chart title: <see cref="ChartTitle"/>
        /// </summary>
        private PointFloat ConvertTextAlignmentToAnchor(Alignment horizontalAlignment, Alignment verticalAlignment)
        {
            // Each alignment maps to a fraction on its own axis: Near gives 1, Far gives 0 and any
            // other value, such as Center, gives 0.5; e.g. Near horizontally and Far vertically
            // give (1, 0).
            PointFloat origin;
            origin = new PointFloat();
            if (horizontalAlignment == Alignment.Near)
            {
                origin.X = 1f;
            }
            else if (horizontalAlignment == Alignment.Far)
            {
                origin.X = 0f;
            }
            else
            {
                origin.X = 0.5f;
            }
            if (verticalAlignment == Alignment.Near)
            {
                origin.Y = 1f;
            }
            else if (verticalAlignment == Alignment.Far)
            {
                origin.Y = 0f;
            }
            else
            {
                origin.Y = 0.5f;
            }
            return origin;
        }

#endregion //private methods
    }
}
