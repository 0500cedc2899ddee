/*
 * Draws band titles, colour-filled rectangle lists and bar series for the XY view, and orders bar
 * groups by location. DrawBandTitle derives an anchor point from the band's geometry, the title's
 * alignments, border widths and pixel offsets. It then either hands the text to the view's auto
 * label locator or draws fill, border, shadow and text itself. While doing so it changes m_rd's
 * clip rectangle and restores it afterwards. State shared with the rest of the chart includes the
 * title's cached measured and draw rectangles, the view's band title list and the locator.
 */
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Fill = ElvaRo.WPF.BindableCharting.Fill;
using MathRoutines = ElvaRo.WPF.BindableCharting.MathRoutines;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using SysColor = System.Drawing.Color;
using System.Windows.Media;
using System.Linq.Expressions;
using MouseHighlight = ElvaRo.WPF.BindableCharting.Highlight; // another name of the item highlight enum

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IChartNode, IChartNodeInt, IDisposable, System.Windows.IWeakEventListener
	{
		#region DrawRectListColorFilled
		/// <summary>
		/// Each rectangle is drawn with the fill at the same index, so listFills must hold at least
		/// as many entries as listRects. The stencil flag handed on is the inverse of
		/// useExternalStencil, and borders are always drawn as Inner.
		/// </summary>
		private void DrawRectListColorFilled(List<RectangleRD> listRects, List<Fill> listFills, double angle, float borderWidth, RenderingDefinitions.ColorRD colorBorder, bool useExternalStencil)
		{
			int count = listRects.Count;
			RectangleRD clipRect = m_rd.GetClipRect();
			float clipLeft = clipRect.Left;
			float clipTop = clipRect.Top;
			float clipRight = clipRect.Right;
			float clipBottom = clipRect.Bottom;

			for (int i = 0; i < count; i++)
			{
				RectangleRD rectangle = listRects[i];

				// The bounds test is skipped when angle is non-zero, since a rotated rectangle can
				// reach the clip area even when its unrotated bounds do not. Because the
				// comparisons are strict, an edge that only touches the clip area still counts as
				// inside. Example: clipRight 100 with rectangle.Left 120 and angle 0 means the
				// rectangle is not drawn.
				bool insideClippingArea = (!(rectangle.Right < clipLeft || clipRight < rectangle.Left ||
											 rectangle.Bottom < clipTop || clipBottom < rectangle.Top) || angle != 0);

				if (insideClippingArea)
				{
					Fill fill = listFills[i];
					PointFloat innerReferenceOffset = new PointFloat(0.5f, 0.5f);

					DrawRectFillRotatedBordered(rectangle, innerReferenceOffset.ToRenderingType(), fill, !useExternalStencil, clipRect, angle,
							BorderType.Inner, borderWidth, colorBorder, colorBorder, useExternalStencil);
				}
			}
		}
		#endregion

		#region DrawBandTitle
		/// <summary>
		/// Position follows the title's alignments, adjusted by border widths and the title offset,
		/// unless the user has dragged it.
		/// </summary>
		private void DrawBandTitle(Band band, int sweepPageIndex, RectangleRD rectClipSweepPage)
		{
			SeriesTitle st = band.m_title;
			// Auto placement needs both the title's own flag and the view-wide locator switch.
			bool autoPlacement = st.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
			
			int drawTitleX = 0;
			int drawTitleY = 0;

			Alignment hAlign = AlignmentHorizontal.Right.ToAlign();
			Alignment vAlign = AlignmentVertical.Top.ToAlign();

			RectangleRD rectDrawBand = RectangleRD.Empty;
			AxisY axisY = band.m_axisY; // default based on the assigned property 
			float graphSegmentTop = 0;
			// The value -1 marks the segment height as not yet fetched; the Y-bound branch below
			// checks it before asking the axis again.
			float graphSegmentHeight = -1;
			// The title border adds to the offset only when it is drawn Outer. Example: band
			// border 2 and an outer title border 1 give an offset of 3.
			double borderOffset = band.m_dBorderWidth + (st.m_border.m_style == BorderType.Outer ? st.m_border.m_dWidth : 0d);

			if (band.m_bLimitYToStackSegment)
			{
				if (axisY == null)
				{
					// y axisIndex based on numeric property
					int count = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
					// An index outside the Y axis list leaves axisY null, which selects the
					// margin-based fallback below.
					if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < count)
					{
						axisY = m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
					}
				}

				if (axisY != null)
				{
					axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
				}
				else
				{
					// failed, fine, progress fast 
					graphSegmentTop = m_viewXY.m_iMarginTop;
					// Example: client height 600, top margin 40 and bottom margin 30 give a
					// segment top of 40 and a height of 530.
					graphSegmentHeight = m_iClientSizeH - graphSegmentTop - m_viewXY.m_iMarginBottom;
				}
			}

			// be sure band rectangle includes all the scales if x is bound to Axis x
			if (band.m_enumBinding == AxisBinding.XAxis)
			{
				// Keeps the widest border rectangle of the chosen sweep page. With an empty list
				// rectDrawBand stays Empty.
				List<RectangleRD> listBorder = sweepPageIndex == 0 ? band.m_rectBorderPage0 : band.m_rectBorderPage1;
				for (int i = 0; i < listBorder.Count; i++)
				{
					RectangleRD rectBorder = listBorder[i];
					if (rectDrawBand.Width < rectBorder.Width)
					{
						rectDrawBand = rectBorder;
					}
				}
			}
			else
			{
				rectDrawBand = band.m_rectDrawWhenBindToYAxis;
				if (band.m_title.m_bLimitInsideGraphMargins)
				{
					// Limits the band to the full client width between the top and bottom margins.
					rectDrawBand.Intersect(new RectangleRD(0, m_iMarginTop, m_iClientSizeW, m_iClientSizeH - m_iMarginBottom - m_iMarginTop));
				}

				// WAS: enable to not allow see band outside stacked segment
				if (band.m_bLimitYToStackSegment)
				{
					// try construct the data again
					// this retrieves views and full data regeneration is bad, so trying just data where the height is checked
					// based on stored information
					// ** => if height is marked as -1 then it has not been done
					// ** => improves performance on continous drawing
					if (graphSegmentHeight == -1 && axisY != null)
					{
						// Runs only while the height still holds the -1 marker, so an earlier
						// fetch is not repeated.
						axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
					}

					rectDrawBand.Intersect(new RectangleRD(0, graphSegmentTop, m_iClientSizeW, graphSegmentHeight));
				}
			}

			// Left anchors to the band's left edge with Far alignment, and Right anchors to its
			// right edge with Near alignment. Both are inset by borderOffset and one pixel.
			switch (st.m_enumHorizAlign)
			{
				case AlignmentHorizontal.Left:
					// prepare to anchor to far border

					if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
					{
						drawTitleX = MathRoutines.RoundToInt(rectDrawBand.X + borderOffset);
					}
					else if (band.m_axisX.m_bReversed)
					{
						// On a reversed X axis the larger band value lies at the left edge, so Max
						// is used here and Min in the Right case.
						double x = band.m_axisX.ValueToCoordNonDPI(Math.Max(band.m_dValueBegin, band.m_dValueEnd), band.m_axisX.HasEnabledScaleBreaks());
						drawTitleX = MathRoutines.RoundToInt(x + borderOffset);
					}
					else
					{
						double x = band.m_axisX.ValueToCoordNonDPI(Math.Min(band.m_dValueBegin, band.m_dValueEnd), band.m_axisX.HasEnabledScaleBreaks());
						drawTitleX = MathRoutines.RoundToInt(x + borderOffset);
					}

					// Adds one more pixel inward, matching the -1 applied in the Right case.
					drawTitleX += 1;
					hAlign = Alignment.Far;

					break;
				case AlignmentHorizontal.Center:

					// anchor center

					drawTitleX = MathRoutines.RoundToInt(rectDrawBand.X + (rectDrawBand.Width / 2f));
					hAlign = Alignment.Center;

					break;
				case AlignmentHorizontal.Right:

					// anchor to far

					if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
					{
						drawTitleX = MathRoutines.RoundToInt(rectDrawBand.X + rectDrawBand.Width - borderOffset) - 1;
					}
					else if (band.m_axisX.m_bReversed)
					{
						// The 0.5 is added before rounding, so the edge coordinate is rounded up
						// at its midpoint.
						drawTitleX = MathRoutines.RoundToInt(band.m_axisX.ValueToCoordNonDPI(Math.Min(band.m_dValueBegin, band.m_dValueEnd), band.m_axisX.HasEnabledScaleBreaks()) + 0.5d - borderOffset);
					}
					else
					{
						drawTitleX = MathRoutines.RoundToInt(band.m_axisX.ValueToCoordNonDPI(Math.Max(band.m_dValueBegin, band.m_dValueEnd), band.m_axisX.HasEnabledScaleBreaks()) + 0.5d - borderOffset);
					}

					hAlign = Alignment.Near;

					break;
			}

			switch (st.m_enumVertAlign)
			{
				case AlignmentVertical.Top:

					vAlign = Alignment.Far;
					int ty = MathRoutines.RoundToInt(rectDrawBand.Y + borderOffset);

					// prepare to anchor to bottom border
					if (band.m_bLimitYToStackSegment)
					{
						// With a stack-segment limit the title starts at the segment top, but
						// never above the band's own top edge (ty).
						drawTitleY = MathRoutines.RoundToInt(graphSegmentTop + borderOffset);

						if (drawTitleY < ty)
						{
							drawTitleY = ty;
						}
					}
					else if (band.m_enumBinding == AxisBinding.YAxis)
					{
						if (band.m_axisY.m_bReversed)
						{
							// On a reversed Y axis the smaller band value is drawn at the top.
							double y = band.m_axisY.ValueToCoordNonDPI(Math.Min(band.m_dValueBegin, band.m_dValueEnd));
							drawTitleY = MathRoutines.RoundToInt(y + 0.5d + borderOffset);
						}
						else
						{
							double y = band.m_axisY.ValueToCoordNonDPI(Math.Max(band.m_dValueBegin, band.m_dValueEnd));
							drawTitleY = MathRoutines.RoundToInt(y + 0.5d + borderOffset);
						}

						// enable to fit inside y axis
						if (band.m_title.m_bLimitInsideGraphMargins)
						{
							// Keeps the anchor between the margins, inset by borderOffset on both
							// sides.
							if (drawTitleY < m_iMarginTop + borderOffset)
							{
								drawTitleY = MathRoutines.RoundToInt(m_iMarginTop + borderOffset);
							}

							if (m_iClientSizeH - m_iMarginBottom - borderOffset < drawTitleY)
							{
								drawTitleY = MathRoutines.RoundToInt(m_iClientSizeH - m_iMarginBottom - borderOffset);
							}
						}
					}
					else
					{
						drawTitleY = ty;
					}

					// Moves the anchor one pixel down, away from the band's top border.
					drawTitleY++;
					break;
				case AlignmentVertical.Center:

					// anchor center
					vAlign = Alignment.Center;
					if (band.m_bLimitYToStackSegment)
					{
						// Truncates instead of rounding. Example: top 40 and height 531 give 40 +
						// 265.5 = 305.5, which becomes 305.
						drawTitleY = (int)(graphSegmentTop + (graphSegmentHeight / 2f));
					}
					else
					{
						drawTitleY = MathRoutines.RoundToInt(rectDrawBand.Y + (rectDrawBand.Height / 2f));
					}

					break;
				case AlignmentVertical.Bottom:

					// anchor to far

					vAlign = Alignment.Near;
					int by = MathRoutines.RoundToInt(rectDrawBand.Y + rectDrawBand.Height - borderOffset);

					// prepare to anchor to bottom border
					if (band.m_bLimitYToStackSegment)
					{
						// With a stack-segment limit the title is anchored to the segment bottom,
						// but never below the band's own bottom edge (by).
						drawTitleY = MathRoutines.RoundToInt(graphSegmentTop + graphSegmentHeight - borderOffset);
						if (by < drawTitleY)
						{
							drawTitleY = by;
						}
					}
					else if (band.m_enumBinding == AxisBinding.YAxis)
					{
						if (band.m_axisY.m_bReversed)
						{
							double y = band.m_axisY.ValueToCoordNonDPI(Math.Max(band.m_dValueBegin, band.m_dValueEnd));
							drawTitleY = MathRoutines.RoundToInt(y + 0.5d - borderOffset);
						}
						else
						{
							double y = band.m_axisY.ValueToCoordNonDPI(Math.Min(band.m_dValueBegin, band.m_dValueEnd));
							drawTitleY = MathRoutines.RoundToInt(y + 0.5d - borderOffset);
						}

						// enable to fit inside y axis
						if (band.m_title.m_bLimitInsideGraphMargins)
						{
							// Unlike the Top case, these clamps do not include borderOffset.
							if (drawTitleY < m_iMarginTop)
							{
								drawTitleY = m_iMarginTop;
							}

							if (m_iClientSizeH - m_iMarginBottom < drawTitleY)
							{
								drawTitleY = m_iClientSizeH - m_iMarginBottom;
							}
						}
					}
					else
					{
						drawTitleY = by;
					}

					// Moves the anchor one pixel up, away from the band's bottom border.
					drawTitleY--;

					break;
			}

			// The user's pixel offset is applied after all alignment logic.
			drawTitleX += st.m_offset.m_iX;
			drawTitleY += st.m_offset.m_iY;

			// use actual title location 
			PointFloat drawLocation = new PointFloat(drawTitleX, drawTitleY);

			SharedFont font = st.m_font;

			// measure title text

			if (st.m_rectTextMeasured == RectangleRD.Empty)
			{
				// Text is measured only while the cached rectangle is Empty; later calls reuse it.
				st.m_rectTextMeasured = m_measureString(st.m_strTitleText, font);
			}

			if (st.m_bDraggedByUser)
			{
				// A dragged title replaces the computed location and may also change both
				// alignments through ref.
				var calcLocation = CalculateDraggedTitleLocation(st, ref vAlign, ref hAlign);
				drawLocation.X = calcLocation.X;
				drawLocation.Y = calcLocation.Y;
			}

			List<BatchTextDrawItem> batchDrawItems = new List<BatchTextDrawItem>();

			//create it
			BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem
					(band, st, st.m_strTitleText, drawLocation.ToRenderingType(), font, st.m_color
					 , ((Alignment)hAlign).ToRenderingType(), ((Alignment)vAlign).ToRenderingType(), st.m_dAngle, ref st.m_rectTextMeasured);

			// The highlight colour applies only while this title is the moused object and its
			// highlight mode is not None.
			if (st == m_viewXY.m_mousedObject.Item && st.m_mouseHighlight != MouseHighlight.None)
			{
				batchTextDrawItem.m_color = MouseTitleHighlightColor(st);
			}

			// The measured size is centred on this point to form the unrotated title rectangle.
			// m_rectDraw then keeps that rectangle with truncated integer coordinates.
			var item = CalcCenterPointOfBatchTextDrawItem(batchTextDrawItem, m_measureString);

			// calculate rectangle with rotation not taken into consideration
			RectangleRD rectangle = new RectangleRD(item.X - st.m_rectTextMeasured.Width / 2f, item.Y - st.m_rectTextMeasured.Height / 2f,
													 st.m_rectTextMeasured.Width, st.m_rectTextMeasured.Height);

			st.m_rectDraw = new RectangleRD((int)rectangle.Location.X, (int)rectangle.Location.Y,
											(int)rectangle.Size.Width, (int)rectangle.Size.Height);


			st.UpdateDrawRectWPF();
			st.m_rectDrawDX = st.m_rectDraw;

			// enable to AUTO-LOCATE all AUTO-PLACED band titles
			if (autoPlacement && st.m_bDraggedByUser == false)
			{
				// perform auto-labeling
				var autoLabelItem = new AutoLabelItem(batchTextDrawItem);
				// Auto-placed, undragged titles are only registered with the locator, and nothing
				// more is drawn here. Any other title is removed from the locator and drawn
				// directly below.
				m_viewXY.m_autoLabelLocator.AddItem(autoLabelItem);
				return; // graphic will be drawn in the AUTO_LOCATOR drawing
			}
			else
			{
				// remove title matching
				m_viewXY.m_autoLabelLocator.RemoveTitle(st);
			}

			// shadow 
			batchDrawItems.AddRange(st.m_shadow.MakeShadowBatchTextDrawItems(batchTextDrawItem));

			// The shadow items are added first, so the text is drawn over them.
			batchDrawItems.Add(batchTextDrawItem);

			#region  border + fill

			// Fill and border use the unrotated rectangle together with the title angle, and they
			// are drawn before the text.
			DrawRectFillRotatedBordered(rectangle, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), st.m_fill, st.m_bLimitInsideGraphMargins,
					m_viewXY.m_drawRoundGraphRectInside, st.m_dAngle, st.m_border.m_style, (float)st.m_border.m_dWidth,
					st.m_border.m_color1, st.m_border.m_color2, false);

			#endregion

			// Saved so that the clip rectangle can be restored once the text has been drawn.
			RectangleRD rectClipOriginal = m_rd.GetClipRect();

			// OPTION Limit drawing?
			if (st.m_bLimitInsideGraphMargins)
			{
				// use round inside rectangle
				var rect = m_viewXY.m_drawRoundGraphRect;

				// Y-bound titles clip to the round graph rect. X-bound titles keep the round
				// rect's vertical extent but take the sweep page's horizontal extent.
				if (band.m_enumBinding == AxisBinding.YAxis)
				{
					// clip to round graph rect
					m_rd.SetClipRect(rect);
				}
				else
				{
					// for X based bands.. limit inside round rect but page rect X size 

					m_rd.SetClipRect(new RectangleRD(rectClipSweepPage.X, rect.Y, rectClipSweepPage.Width, rect.Height));
				}
			}
			// OPTION Limit drawing to page range?
			else if (band.m_enumBinding == AxisBinding.XAxis)
			{

				// page range rectangle
				m_rd.SetClipRect(new RectangleRD(rectClipSweepPage.X, 0, rectClipSweepPage.Width, m_iClientSizeH));

			}
			// DEFAULT inside clip rect
			else
			{
				m_rd.SetClipRect(RectangleRD.Empty);
			}


			// text itself 
			m_rd.DrawRotatedStringBatch(batchDrawItems, false);

			// The drawn items, including any shadow items, are appended to the view's band title
			// list.
			m_viewXY.m_listBandTitles.AddRange(batchDrawItems);

			m_rd.SetClipRect(rectClipOriginal);

			batchDrawItems.DisposeAllAndClear();
		}
		#endregion

		#region CompareBarGroupData
		/// <summary>
		/// Orders bar groups by ascending location. If either location is NaN, all comparisons are
		/// false and the method returns 1.
		/// </summary>
		private static int CompareBarGroupData(BarGroupData bgd1, BarGroupData bgd2) {
			if (bgd1.m_dLocation < bgd2.m_dLocation)
				return -1;
			else if (bgd1.m_dLocation == bgd2.m_dLocation)
				return 0;
			else
				return 1;
		}
		#endregion

		#region CompareBarGroupData2
		/// <summary>
		/// Mirror of CompareBarGroupData, ordering groups by descending location.
		/// </summary>
		private static int CompareBarGroupData2(BarGroupData bgd1, BarGroupData bgd2) {
			if (bgd1.m_dLocation > bgd2.m_dLocation)
				return -1;
			else if (bgd1.m_dLocation == bgd2.m_dLocation)
				return 0;
			else
				return 1;
		}
		#endregion

		#region DrawBarSeries
		/// <summary>
		/// Returns without drawing when the view has no bar series. An orientation other than
		/// Horizontal or Vertical also draws nothing. axisRange is passed through unchanged.
		/// </summary>
		private void DrawBarSeries(ElvaRo.WPF.BindableCharting.Axes.AxisX axisX, RectangleRD clipRect, bool hasOverlappingScaleBreak, AxisRange axisRange = null)
		{
			if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1)
			{
				return;
			}

			if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
			{
				DrawBarSeriesHorizontal(axisX, clipRect, hasOverlappingScaleBreak, axisRange);
			}
			else if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
			{
				DrawBarSeriesVertical(axisX, clipRect, hasOverlappingScaleBreak, axisRange);
			}
		}
		#endregion
	}
}
