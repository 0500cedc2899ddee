/*
 * Draws the chart title and overlay labels, works out where the chart title sits, and repositions
 * series titles. DrawChartTitle asks GetChartTitlePosition for a location and caches it in
 * m_titlePosition. It then measures and draws the title through m_rd, and for ViewXY it stores the
 * title centre as axis values in m_dragValue. GetChartTitlePosition uses UnscalePaddingsForDpi and
 * RestorePaddings as a pair, so the view's paddings are read in unscaled form and then put back.
 * The drawing methods save m_rd's clip rectangle before they change it and set it back when they
 * finish.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ElvaRo.WinForms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.OverlayElements;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Component for adding Chart to the C# Win Forms application.
	/// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws the title only when a view, m_rd and a visible title all exist. The clip rectangle
        /// is cleared for the duration of the call and restored at the end, so the title can be
        /// drawn outside the graph area.
        /// </summary>
        private void DrawChartTitle( ViewBase view )
        {
            if (view != null && m_rd != null && m_title != null && m_title.m_bVisible)
            {
                if (m_title != null)
                {
                    m_title.ChangeParentChartNode(this);
                }
                // The caller's clip rectangle is kept here and restored as the last step.
                RectangleRD rectangleRD = m_rd.GetClipRect();
                m_rd.SetClipRect(RectangleRD.Empty);
                // m_rectDraw is cleared first, so a failed or partial pass does not keep an old
                // hit rectangle.
                m_title.m_rectDraw = RectangleRD.Empty;
                // The highlight test below reads HighlightedItem from this object, so the
                // interaction state must exist before that test runs.
                if (view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph == null)
                {
                    view.InitInteraction();
                }
                // The cached position is reused from frame to frame. It is recomputed only when
                // none exists yet or when the title is the highlighted item, for example while the
                // user drags it.
                if (this.m_titlePosition == null || (view != null && (m_title == view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)))
                {
                    this.m_titlePosition = this.GetChartTitlePosition(view, this.lmtgt, false);
                }
                List<BatchTextDrawItem> list = new List<BatchTextDrawItem>();
                SharedFont     font = this.m_title.m_font;
                // Measurement is cached in m_rectText and happens only when the rectangle is still
                // empty. The BatchTextDrawItem below takes m_rectText by ref, so it can update the
                // cache.
                if (m_title.m_rectText == RectangleRD.Empty)
                {
                    m_title.m_rectText = this.lmtgt.Invoke(this.m_title.m_strTitleText, font);
                }
                BatchTextDrawItem titleText = new BatchTextDrawItem(m_title, (IChartNodeInt)this.m_title, this.m_title.m_strTitleText, m_titlePosition.Location, font, m_title.m_color, (ElvaRo.RenderingDefinitions.Alignment) m_titlePosition.TextHorizAlign, (ElvaRo.RenderingDefinitions.Alignment) m_titlePosition.TextVertAlign, m_title.m_dAngle, ref m_title.m_rectText);
                ElvaRo.RenderingDefinitions.PointFloat pointFloat = ibimb( titleText, lmtgt );
                // Builds the title box centred on the point from ibimb. For example, a point of
                // (100.7, 20.3) with a 50×10 text gives a box at (75.7, 15.3, 50, 10).
                RectangleRD rectangleRD2 = new RectangleRD( pointFloat.X - m_title.m_rectText.Width / 2f, pointFloat.Y - m_title.m_rectText.Height / 2f + 0f, m_title.m_rectText.Width, m_title.m_rectText.Height );
                // m_rectDraw keeps the same box with each part truncated to int. In the example
                // above it becomes (75, 15, 50, 10).
                m_title.m_rectDraw = new RectangleRD( (float)(int)rectangleRD2.Location.X, (float)(int)rectangleRD2.Location.Y, (float)(int)rectangleRD2.Size.Width, (float)(int)rectangleRD2.Size.Height );
                // The background and border are drawn rotated by the title angle about the box
                // centre, which is the pivot (0.5, 0.5).
                this.DrawRect(rectangleRD2, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle, m_title.m_border.m_style, (float) m_title.m_border.m_dWidth, this.m_title.m_border.m_color1, this.m_title.m_border.m_color2, false, false);
                // Shadow items go into the batch ahead of the title text, which is appended only
                // after its colour and drag value are settled.
                list.AddRange( m_title.m_shadow.CreateShadowStackItems( titleText ) );
                // The highlight colour from ibivs replaces the normal colour only when this title
                // is the highlighted item and its highlight mode is not None.
                if (view != null && ((object) this.m_title == view.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem) && this.m_title.m_mouseHighlight != Highlight.None)
                {
                    titleText.m_color = this.ibivs( m_title );
                }
                // For XY views, the title's assigned axes are used. A missing axis falls back to
                // the first axis in the view's list. Without both an X and a Y axis, m_dragValue
                // is left unchanged.
                if (view != null && view is ViewXY )
                {
                    ViewXY viewXY = (ViewXY)view;
                    AxisX  axisX = this.m_title.m_axisX;
                    AxisY  axisY = this.m_title.m_axisY;
                    if (axisX == null && viewXY.m_listXAxes != null && viewXY.m_listXAxes.Count > 0)
                    {
                        axisX = viewXY.m_listXAxes[0];
                    }
                    if (axisY == null && viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count > 0)
                    {
                        axisY = viewXY.m_listYAxes[0];
                    }
                    if (axisX != null && axisY != null)
                    {
                        // The pixel point passed in is the title position plus half the drawn
                        // size. The axis values that xqrnh and faoyy return for it are stored as
                        // m_dragValue.
                        axisX.xqrnh((int)(this.m_titlePosition.Location.X + this.m_title.m_rectDraw.Width / 2f), out double xValue, false);
                        axisY.faoyy(this.m_titlePosition.Location.Y + this.m_title.m_rectDraw.Height / 2f, out double yValue);
                        m_title.m_dragValue = new PointDouble2D(xValue, yValue);
                    }
                }
                list.Add(titleText);
                m_rd.SetClipRect(RectangleRD.Empty);
                // All queued items are drawn in one batch with no clip. Each item is disposed
                // afterwards, and then the saved clip rectangle is restored.
                m_rd.DrawRotatedStringBatch(list, false);
                foreach (BatchTextDrawItem item in list)
                {
                    item.Dispose();
                }
                m_rd.SetClipRect(rectangleRD);
            }
        }
        /// <summary>
        /// Picks the text colour for a highlighted title. In Blink mode it increments lmtcq and
        /// returns a 50-step gradient towards lmtby. Otherwise it uses white for near-grey colours
        /// whose red part falls in the range set by the two constants, and the RGB inverse for
        /// everything else.
        /// </summary>
        internal ColorRD ibivs(BorderedFilledTitle title)
        {
            int num = title.m_color.R;
            int num2 = title.m_color.G;
            int num3 = title.m_color.B;
            // Blink returns here, before any grey test, so the colour is never inverted in this
            // mode.
            if (title.m_mouseHighlight == Highlight.Blink)
            {
                this.lmtcq++;
                return title.m_color.CalculateGradient( lmtby, 50.0 );
            }
            // A colour counts as grey when G and B are each within 5 of R. It becomes white only
            // if R is also within WM_ENABLE of SWP_HIDEWINDOW.
            if (Math.Abs(num - num2) < 5 && Math.Abs(num - num3) < 5 && Math.Abs(num - LightningChart.SWP_HIDEWINDOW) < LightningChart.WM_ENABLE)
            {
                return ColorRD.White;
            }
            // Inverts each channel and keeps alpha. For example, (A 255, R 10, G 200, B 30)
            // becomes (255, 245, 55, 225).
            return ColorRD.FromArgb(title.m_color.A, 255 - num, 255 - num2, 255 - num3 );
        }
        /// <summary>
        /// Draws one overlay label in a fixed order: shadow box, then fill and border, then text
        /// shadow, then text. The label box is centred on m_pnLocation and rotated by m_dAngle
        /// about m_pnAnchor.
        /// </summary>
        private void DrawOverlayLabel( OverlayLabel label )
        {
            if (label.m_bVisible)
            {
                RectangleRD rectangleRD;
                // The label size comes from the measured text. With no text, the size of the fill
                // bitmap is used instead, which requires label.m_fill.Bitmap to exist.
                if (label.m_strText != "")
                {
                    rectangleRD = this.lmtgt.Invoke(label.m_strText, label.m_textStyle.m_font);
                }
                else
                {
                    rectangleRD = new RectangleRD( 0f, 0f, label.m_fill.Bitmap.m_iImageWidth, label.m_fill.Bitmap.m_iImageHeight);
                }
                // The measured size is written back into label.m_size, and ComputeAlignedPosition
                // reads it from there further down.
                label.m_size.Width = (double)rectangleRD.Width;
                float num = (float)label.m_size.Width;
                label.m_size.Height = (double)rectangleRD.Height;
                float num2 = (float)label.m_size.Height;
                RectangleRD rectangleRD2 = RectangleRD.Empty;
                // The limit rectangle is the natrb rectangle of m_viewXY when a view exists, and
                // otherwise the rectangle from (0, 0) to lmtct by lmtcs.
                RectangleRD rectangleRD3 = new RectangleRD( 0f, 0f, (float)this.lmtct, (float)this.lmtcs );
                if (m_viewXY != null)
                {
                    rectangleRD3 = m_viewXY.natrb;
                }
                // When the label is limited to the graph margins, the current clip is saved and
                // the limit rectangle becomes the clip for the rest of the label.
                if (label.m_bLimitInsideGraphMargins)
                {
                    rectangleRD2 = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectangleRD3);
                }
                ElvaRo.RenderingDefinitions.PointFloat anchor = new ElvaRo.RenderingDefinitions.PointFloat( (float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY );
                if (label.m_shadow.m_bVisible)
                {
                    Fill fillStyle = new Fill(null);
                    fillStyle.m_color = label.m_shadow.color;
                    fillStyle.m_enumGradientFillType = GradientFill.Solid;
                    // The shadow is a solid box of the shadow colour, the label's size, shifted by
                    // the shadow offset from the centred body box.
                    RectangleRD rectangleRD4 = new RectangleRD( (float)(label.m_pnLocation.X - (double)(num / 2f) + label.m_shadow.m_offset.m_iX), (float)(label.m_pnLocation.Y - (double)(num2 / 2f) + label.m_shadow.m_offset.m_iY), num, num2 );
                    this.DrawColoredFill(rectangleRD4, anchor, label.m_dAngle, fillStyle, true, true);
                    // The temporary Fill exists only for this call and is disposed straight after
                    // use.
                    fillStyle.Dispose();
                }
                // The body box is stored in lmtem, so it is still available once this method
                // returns.
                this.lmtem = new RectangleRD( (float)(label.m_pnLocation.m_dX - (double)(num / 2f)), (float)(label.m_pnLocation.m_dY - (double)(num2 / 2f)), num, num2 );
                this.DrawRectFillRotatedBordered(lmtem, anchor, label.m_fill, label.m_bLimitInsideGraphMargins, rectangleRD3, label.m_dAngle, label.m_border.m_style, (float) label.m_border.m_dWidth, label.m_border.m_color1, label.m_border.m_color2, false);
                ElvaRo.RenderingDefinitions.PointFloat pointFloat = default(ElvaRo.RenderingDefinitions.PointFloat);
                ElvaRo.RenderingDefinitions.PointFloat textAnchor = default(ElvaRo.RenderingDefinitions.PointFloat);
                // Gives the text draw point in pointFloat and the text's rotation origin in
                // textAnchor. These come from the label size, location, anchor, text alignment,
                // angle and distance.
                Tools2D.ComputeAlignedPosition( new ElvaRo.RenderingDefinitions.SizeFloat( (float) label.m_size.m_dWidth, (float) label.m_size.m_dHeight ), new ElvaRo.RenderingDefinitions.PointFloat( (float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY ), anchor, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out pointFloat, out textAnchor );
                ElvaRo.RenderingDefinitions.PointFloat pointFloat2 = new ElvaRo.RenderingDefinitions.PointFloat( textAnchor.X, textAnchor.Y );
                // Cutting text at the box edges applies only at right-angle rotations. For
                // example, 180 % 90 is 0 and cutting applies, but 45 % 90 is 45 and it does not.
                // Negative multiples such as -90 also count.
                bool flag = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0.0;
                if (label.m_textStyle.m_bVisible)
                {
                    if (flag)
                    {
                        // The clip becomes the axis-aligned bounds of the rotated box. With a
                        // margin limit already in place, the clip is the intersection of the two,
                        // so the text stays inside both.
                        RectangleRD rectangleRD5 = m_rd.CalcRotatedRectBoundsRect( new ElvaRo.RenderingDefinitions.SizeFloat( num, num2 ), label.m_dAngle, new ElvaRo.RenderingDefinitions.PointFloat( anchor.X, anchor.Y ), new ElvaRo.RenderingDefinitions.PointFloat( (float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY ) );
                        if (label.m_bLimitInsideGraphMargins)
                        {
                            m_rd.SetClipRect(RectangleRD.Intersect( m_rd.GetClipRect(), rectangleRD5 ));
                        }
                        else
                        {
                            m_rd.SetClipRect(rectangleRD5);
                        }
                    }
                    // The same bounds rectangle is passed by ref to every DrawRotatedString call
                    // in this block.
                    RectangleRD rectangleRD6 = default(RectangleRD);
                    SharedFont font = label.m_textStyle.m_font;
                    if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                    {
                        // The drop shadow is drawn once. Its position is the text position moved
                        // by both the text offset and the shadow offset, in the shadow colour, at
                        // the sum of the text angle and the label angle.
                        ElvaRo.RenderingDefinitions.PointFloat pointFloat3 = new ElvaRo.RenderingDefinitions.PointFloat( pointFloat.X + label.m_textStyle.m_offset.m_iX + label.m_textStyle.m_shadow.m_offset.m_iX, pointFloat.Y + label.m_textStyle.m_offset.m_iY + label.m_textStyle.m_shadow.m_offset.m_iY);
                        m_rd.DrawRotatedString(label.m_strText, pointFloat3, pointFloat2, font, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectangleRD6);
                    }
                    else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                    {
                        // The two arrays give the X and Y steps for eight draws that surround the
                        // text by one pixel on every side and diagonal. Paired by index, they run
                        // (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1).
                        int[] array = new int[]
                        {
                            1,
                            1,
                            1,
                            0,
                            -1,
                            -1,
                            -1,
                            0
                        };
                        int[] array2 = new int[]
                        {
                            -1,
                            0,
                            1,
                            1,
                            1,
                            0,
                            -1,
                            -1
                        };
                        for (int i = 0; i < 8; i++)
                        {
                            ElvaRo.RenderingDefinitions.PointFloat pointFloat4 = new ElvaRo.RenderingDefinitions.PointFloat( pointFloat.X + label.m_textStyle.m_offset.m_iX + array[i], pointFloat.Y + label.m_textStyle.m_offset.m_iY + array2[i]);
                            m_rd.DrawRotatedString(label.m_strText, pointFloat4, pointFloat2, font, label.m_textStyle.m_shadow.m_contrastColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectangleRD6);
                        }
                    }
                    // The main text is drawn last, so it lies on top of any shadow or contrast
                    // outline.
                    m_rd.DrawRotatedString(label.m_strText, new ElvaRo.RenderingDefinitions.PointFloat( pointFloat.X + label.m_textStyle.m_offset.m_iX, pointFloat.Y + label.m_textStyle.m_offset.m_iY), pointFloat2, font, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref rectangleRD6);
                }
                // A single test covers both ways the clip may have been changed, and the rectangle
                // saved before clipping is put back.
                if (label.m_bLimitInsideGraphMargins | flag)
                {
                    m_rd.SetClipRect(rectangleRD2);
                }
            }
        }
        /// <summary>
        /// Re-places series titles, only when auto placement is on and there is at least one entry
        /// in m_seriesTitleLocations.
        /// </summary>
        private void RelocateSeriesTitles( bool xAxisScrolling )
        {
            if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && 0 < m_viewXY.m_autoLabelLocator.m_seriesTitleLocations.Count)
            {
                // lmtcg is switched to Form only while CalculateLocations runs, and is restored
                // before anything is drawn.
                global::ElvaRo.Common.InternalEnums.Destination previous = this.lmtcg;
                this.lmtcg = global::ElvaRo.Common.InternalEnums.Destination.Form;
                // The scrolling flag is set first, so the value is in place when
                // CalculateLocations runs.
                m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = xAxisScrolling;
                m_viewXY.m_autoLabelLocator.CalculateLocations();
                this.lmtcg = previous;
                // HandleRenderingNew runs with xwzic set to natrc, and the previous rectangle is restored
                // afterwards.
                RectangleRD rectangleRD = m_rd.GetClipRect();
                m_rd.SetClipRect(m_viewXY.natrc);
                this.m_viewXY.m_autoLabelLocator.HandleRenderingNew();
                m_rd.SetClipRect(rectangleRD);
            }
        }
        /// <summary>
        /// Returns the view's current paddings through the out parameters. When bmtbz is true and
        /// the DPI factor is not 1, it also writes DPI-unscaled, rounded paddings into the view.
        /// The caller must restore the returned values with RestorePaddings. For example, a padding of 30 at
        /// a factor of 1.5 is stored as 20.
        /// </summary>
        private void UnscalePaddingsForDpi( ViewXY view, out int left, out int top, out int right, out int bottom )
        {
            left = view.m_iPaddingLeft;
            top = view.m_iPaddingTop;
            right = view.m_iPaddingRight;
            bottom = view.m_iPaddingBottom;
            // A factor other than 1 is used only for master-slave charts. Otherwise the factor is
            // 1, and the view's paddings are left as they are.
            float num = view.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f;
            if (num != 1f)
            {
                // Adding 0.5 before the int cast rounds non-negative results to the nearest
                // integer. For example, 31 / 1.5 = 20.67, and 21.17 truncates to 21.
                view.m_iPaddingLeft   = (int) (left / num + 0.5f);
                view.m_iPaddingTop    = (int) (top / num + 0.5f);
                view.m_iPaddingRight  = (int) (right / num + 0.5f);
                view.m_iPaddingBottom = (int) (bottom / num + 0.5f);
            }
        }
        /// <summary>
        /// Writes back the four values that UnscalePaddingsForDpi returned. It must follow that
        /// call, or the view keeps the unscaled paddings.
        /// </summary>
        private void RestorePaddings( ViewXY view, int left, int top, int right, int bottom )
        {
            view.m_iPaddingLeft   = left;
            view.m_iPaddingTop    = top;
            view.m_iPaddingRight  = right;
            view.m_iPaddingBottom = bottom;
        }
        /// <summary>
        /// Returns the title's location and text alignment in chart pixels. It returns a default
        /// layout when there is no view or title, and also for an XY view without an axis layout. A
        /// title dragged by the user keeps its data-positioned location. Every other title is
        /// placed from its alignment, its offset, the margins and, when auto-adjust margins is on,
        /// the view's paddings.
        /// </summary>
        private ChartTitlePosition GetChartTitlePosition( ViewBase view, dgjsu measure, bool useAlternate )
        {
            ChartTitlePosition layout = new ChartTitlePosition();
            if (view == null || m_title == null)
            {
                return layout;
            }
            // When natko is set, placement is handed to ibjbl or GetDataPositionedTitleLocation, and none of the margin or
            // padding logic below is applied.
            if (this.m_title.m_bDraggedByUser)
            {
                if (useAlternate)
                {
                    layout.Location = this.GetDataPositionedTitleLocation(this.m_title, ref layout.TextVertAlign, ref layout.TextHorizAlign).PointToPointRD();
                }
                else
                {
                    layout.Location = this.GetDataPositionedTitleLocation(this.m_title, ref layout.TextVertAlign, ref layout.TextHorizAlign).PointToPointRD();
                }
                return layout;
            }
            // Every placed title is vertically centred on its computed Y, whatever the chosen
            // corner or edge.
            layout.TextVertAlign = Alignment.Center;
            float  num = 0f;
            float  num2 = 0f;
            float  num3 = 0f;
            float  num4 = 0f;
            float  num5 = 0f;
            float  num6 = 0f;
            float  num7 = 0f;
            if (view is ViewXY )
            {
                ViewXY viewXY = (ViewXY) view;
                num = viewXY.m_iMarginTop;
                num2 = viewXY.m_iMarginLeft;
                num3 = viewXY.m_iMarginRight;
                // Paddings are read after unscaling and count only when auto-adjust margins is on.
                // Otherwise they count as 0, and the view's own values are restored right away.
                if (viewXY.m_axisLayout != null)
                {
                    int iPaddingLeft, iPaddingTop, iPaddingRight, iPaddingBottom;
                    UnscalePaddingsForDpi(viewXY, out iPaddingLeft, out iPaddingTop, out iPaddingRight, out iPaddingBottom);
                    num4 = (float)(viewXY.m_axisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingTop : 0);
                    num5 = (float)(viewXY.m_axisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingBottom : 0);
                    num6 = (float)(viewXY.m_axisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingLeft : 0);
                    num7 = (float)(viewXY.m_axisLayout.m_bAutoAdjustMargins ? viewXY.m_iPaddingRight : 0);
                    RestorePaddings(viewXY, iPaddingLeft, iPaddingTop, iPaddingRight, iPaddingBottom);
                }
                else
                {
                    return layout;
                }
                num -= this.lmtle;
            }
            else if (view is ViewPolarBase )
            {
                // For polar views only the margins are read, so all four padding terms stay 0.
                ViewPolarBase viewPolar = (ViewPolarBase) view;
                num  = viewPolar.m_iMarginTop;
                num2 = viewPolar.m_iMarginLeft;
                num3 = viewPolar.m_iMarginRight;
            }
            float y = 0f;
            SharedFont font = m_title.m_font;
            // A zero-height cached measurement also counts as missing, so the text is measured
            // again.
            if (m_title.m_rectText == RectangleRD.Empty || m_title.m_rectText.Height == 0f)
            {
                m_title.m_rectText = measure.Invoke(m_title.m_strTitleText, font);
            }
            // Half of the text height truncated to int. For example, a height of 17.6 gives 17 / 2
            // = 8.5.
            float num8 = (int)m_title.m_rectText.Height / 2f;
            ChartTitleAlignment align = m_title.m_enumAlign;
            // Top alignments put Y half a text height below the top edge. Bottom alignments put it
            // half a text height above lmtcs. LeftCenter and RightCenter use lmtcs / 2.
            if (align == ChartTitleAlignment.TopLeft || align == ChartTitleAlignment.TopLeftMargin || align == ChartTitleAlignment.TopCenter || align == ChartTitleAlignment.TopRightMargin || align == ChartTitleAlignment.TopRight)
            {
                y = num8;
            }
            else if (align == ChartTitleAlignment.BottomLeft || align == ChartTitleAlignment.BottomLeftMargin || align == ChartTitleAlignment.BottomCenter || align == ChartTitleAlignment.BottomRightMargin || align == ChartTitleAlignment.BottomRight)
            {
                y = (float) this.lmtcs - num8;
            }
            else
            {
                y = (float) this.lmtcs / 2f;
            }
            float num9 = 0f;
            float g = 0f;
            BorderType enumLineStyle = this.m_title.m_border.m_style;
            // Each case sets X and adds the offset and padding terms to Y. Left-side cases use Far
            // horizontal alignment, right-side cases use Near, and centre cases use Center.
            switch( m_title.m_enumAlign )
            {
                case ChartTitleAlignment.TopLeft:
                    num9 = m_title.m_offset.m_iX + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num6;
                    y += g + m_title.m_offset.m_iY + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num4;
                    layout.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeft:
                    num9 = m_title.m_offset.m_iX + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num6;
                    y += m_title.m_offset.m_iY - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num5;
                    layout.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopLeftMargin:
                    num9 = (float) num2 + m_title.m_offset.m_iX + (float)((enumLineStyle == BorderType.Outer) ? g : 0f);
                    y += g + m_title.m_offset.m_iY + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num4;
                    layout.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.BottomLeftMargin:
                    num9 = (float) num2 + m_title.m_offset.m_iX + (float)((enumLineStyle == BorderType.Outer) ? g : 0f);
                    y += m_title.m_offset.m_iY - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num5;
                    layout.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.TopCenter:
                    // The centre is moved by half the difference of the side paddings. For
                    // example, with lmtct 800, offset 0, left padding 20 and right padding 10, X
                    // is 400 + 10 − 5 = 405.
                    num9 = (float) this.lmtct / 2f + (float) m_title.m_offset.m_iX + num6 / 2f - num7 / 2f;
                    y += g + m_title.m_offset.m_iY + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num4;
                    layout.TextHorizAlign = Alignment.Center;
                    break;
                case ChartTitleAlignment.BottomCenter:
                    num9 = (float) this.lmtct / 2f + (float) m_title.m_offset.m_iX + num6 / 2f - num7 / 2f;
                    y += m_title.m_offset.m_iY - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num5;
                    layout.TextHorizAlign = Alignment.Center;
                    break;
                case ChartTitleAlignment.TopRightMargin:
                    num9 = (float) this.lmtct - (float) num3 + (float) m_title.m_offset.m_iX - (float)((enumLineStyle == BorderType.Outer) ? g : 0f);
                    y += g + m_title.m_offset.m_iY + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num4;
                    layout.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRightMargin:
                    num9 = (float) this.lmtct - (float) num3 + (float) m_title.m_offset.m_iX - (float)((enumLineStyle == BorderType.Outer) ? g : 0f);
                    y += m_title.m_offset.m_iY - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num5;
                    layout.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.TopRight:
                    // The title is placed from the right edge. For example, with lmtct 800, offset
                    // −5 and right padding 10, X is 785.
                    num9 = (float) this.lmtct + (float) m_title.m_offset.m_iX - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num7;
                    y += g + m_title.m_offset.m_iY + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num4;
                    layout.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.BottomRight:
                    num9 = (float) this.lmtct + (float) m_title.m_offset.m_iX - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num7;
                    y += m_title.m_offset.m_iY - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num5;
                    layout.TextHorizAlign = Alignment.Near;
                    break;
                case ChartTitleAlignment.LeftCenter:
                    num9 = m_title.m_offset.m_iX + (float)((enumLineStyle == BorderType.Outer) ? g : 0f) + num6;
                    // Half the top padding is added and half the bottom padding is subtracted, so
                    // the centred title follows the padded area.
                    y += m_title.m_offset.m_iY - num5 / 2f + num4 / 2f;
                    layout.TextHorizAlign = Alignment.Far;
                    break;
                case ChartTitleAlignment.RightCenter:
                    num9 = (float) this.lmtct + (float) m_title.m_offset.m_iX - (float)((enumLineStyle == BorderType.Outer) ? g : 0f) - num7;
                    y += m_title.m_offset.m_iY - num5 / 2f + num4 / 2f;
                    layout.TextHorizAlign = Alignment.Near;
                    break;
            }
            // Both coordinates are truncated to int, so the title lands on whole pixels.
            layout.Location.X = (float)((int)num9);
            layout.Location.Y = (float)((int)y);
            return layout;
        }
        /// <summary>
        /// Maps each alignment to a fraction per axis: Near to 1, Far to 0, and anything else to
        /// 0.5. For example, (Near, Far) gives (1, 0), and (Center, Center) gives (0.5, 0.5).
        /// </summary>
        private PointFloat AlignmentToOrigin( Alignment horizontal, Alignment vertical )
        {
            PointFloat origin = new PointFloat();
            if (horizontal == Alignment.Near)
            {
                origin.X = 1f;
            }
            else if (horizontal == Alignment.Far)
            {
                origin.X = 0f;
            }
            else
            {
                origin.X = 0.5f;
            }
            if (vertical == Alignment.Near)
            {
                origin.Y = 1f;
            }
            else if (vertical == Alignment.Far)
            {
                origin.Y = 0f;
            }
            else
            {
                origin.Y = 0.5f;
            }
            return origin;
        }
    }
}
