/*
 * Draws the chart's main title and its overlay labels, and works out where the title sits on the
 * control. RenderChartTitle gets a position from CalculateTitlePlacement and keeps it in
 * m_titlePosition. It then measures the text, paints the bordered fill and sends the shadow texts
 * and the title text to the renderer as one rotated-string batch; in an XY view it also turns the
 * title centre into axis values. RenderOverlayLabel sizes a label from its text, or from its fill
 * bitmap when the text is empty, then paints the shadow, fill and text, optionally clipped to the
 * graph area. UpdateSeriesTitleAutoPlacement runs the XY view's automatic label locator and draws
 * the labels it places.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.OverlayElements;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;
using ViewBase = ElvaRo.WPF.ChartingMVVM.Views.ViewBase;

namespace ElvaRo.WPF.ChartingMVVM;

public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
{
	/// <summary>
	/// Does nothing unless a view, a renderer and a visible title all exist. The renderer's clip
	/// rectangle is cleared while the title draws and is put back at the end.
	/// </summary>
	private void RenderChartTitle(ViewBase view)
	{
		if (view == null || m_rd == null || m_title == null || !m_title.m_bVisible)
		{
			return;
		}
		if (m_title != null)
		{
			m_title.SetSubNodeOwners(this);
		}
		// The caller's clip is saved here and restored on the last line, so later drawing keeps
		// its own clipping.
		RectangleRD previousClip = m_rd.GetClipRect();
		m_rd.SetClipRect(RectangleRD.Empty);
		m_title.m_rectDraw = RectangleRD.Empty;
		if (view.m_mousedObject == null)
		{
			view.Initialize();
		}
		// The cached placement is reused across renders; it is recomputed only when nothing is
		// cached yet or when the title is the view's moused object.
		if (m_titlePosition == null || (view != null && view.m_mousedObject != null && m_title == view.m_mousedObject.Item))
		{
			m_titlePosition = CalculateTitlePlacement(view, amxcp);
		}
		List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> items = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
		global::ElvaRo.RenderingDefinitions.SharedFont font = m_title.m_font;
		// An Empty measured rectangle means the text has not been measured yet; once measured, the
		// size is kept on the title and passed by ref into the batch item.
		if (m_title.m_rectTextMeasured == RectangleRD.Empty)
		{
			m_title.m_rectTextMeasured = amxcp(m_title.m_strTitleText, font);
		}
		global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(m_title, m_title, m_title.m_strTitleText, m_titlePosition.Location, font, m_title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextHorizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)m_titlePosition.TextVertAlign, m_title.m_dAngle, ref m_title.m_rectTextMeasured);
		global::ElvaRo.RenderingDefinitions.PointFloat point = GetLabelPosition(titleItem, amxcp);
		// Centres the measured box on the label point, e.g. point (200,30) with a 120x20
		// measurement gives the rectangle (140,20,120,20).
		RectangleRD titleRect = new RectangleRD(point.X - m_title.m_rectTextMeasured.Width / 2f, point.Y - m_title.m_rectTextMeasured.Height / 2f, m_title.m_rectTextMeasured.Width, m_title.m_rectTextMeasured.Height);
		// The draw rectangle is truncated to whole pixels by the int casts, so 140.7 becomes 140;
		// UpdateDrawRectWPF is called only after this rectangle is set.
		m_title.m_rectDraw = new RectangleRD((float)(int)titleRect.Location.X, (float)(int)titleRect.Location.Y, (float)(int)titleRect.Size.Width, (float)(int)titleRect.Size.Height);
		m_title.UpdateDrawRectWPF();
		// The fill and border are painted before the text batch is drawn, which puts the text over
		// the box.
		m_PaintRectangle(titleRect, new PointFloat(0.5f, 0.5f), m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle, m_title.m_border.m_style, (float)m_title.m_border.m_dWidth, m_title.m_border.m_color1, m_title.m_border.m_color2, bLinePrimitive: false);
		// Shadow texts go into the list ahead of the title item, which is added near the end of
		// the method.
		items.AddRange(m_title.m_shadow.CreateShadowTexts(titleItem));
		// The highlight colour replaces the text colour only while the title is the moused object
		// and its highlight mode is not zero.
		if (view != null && view.m_mousedObject != null && m_title == view.m_mousedObject.Item && m_title.m_mouseHighlight != 0)
		{
			titleItem.m_color = GetHighlightColor(m_title);
		}
		// Uses the title's own axes when set and otherwise falls back to the first X and first Y
		// axis of the view; with no axes available the value position is left unchanged.
		if (view != null && view is ViewXY)
		{
			ViewXY viewXY = view as ViewXY;
			double x = default(double);
			double y = default(double);
			AxisX axisX = m_title.m_axisX;
			AxisY axisY = m_title.m_axisY;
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
				// Converts the centre of the title (location plus half the draw rectangle) into an
				// X value and a Y value, which are stored as the title's value-space position.
				axisX.muddw((int)(m_titlePosition.Location.X + m_title.m_rectDraw.Width / 2f), out x, false);
				axisY.CoordToValue(m_titlePosition.Location.Y + m_title.m_rectDraw.Height / 2f, out y);
				m_title.m_pointMouseMoveValuePosition = new PointDouble2D(x, y);
			}
		}
		items.Add(titleItem);
		// The clip is cleared again just before the batch draw; afterwards every batch item is
		// disposed, because the list is local to this call.
		m_rd.SetClipRect(RectangleRD.Empty);
		m_rd.DrawRotatedStringBatch(items, false);
		foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item in items)
		{
			item.Dispose();
		}
		m_rd.SetClipRect(previousClip);
	}

	/// <summary>
	/// Returns the colour used while the title is highlighted. Blink mode counts one active effect
	/// and blends the title colour 50 toward m_colorBlinkGradient. Other modes invert the colour,
	/// except that a near-mid gray would invert to almost the same gray, so it becomes white
	/// instead.
	/// </summary>
	internal ColorRD GetHighlightColor(BorderedFilledTitle title)
	{
		int red = title.m_color.R;
		int green = title.m_color.G;
		int blue = title.m_color.B;
		if (title.m_mouseHighlight == Highlight.Blink)
		{
			m_iActiveEffectCount++;
			return title.m_color.CalculateGradient(m_colorBlinkGradient, 50.0);
		}
		// Example: (128,130,126) differs by under 5 between channels and red is within 10 of 128,
		// so white is returned; (200,50,10) is not gray and inverts to (55,205,245) with alpha
		// kept.
		if (Math.Abs(red - green) < 5 && Math.Abs(red - blue) < 5 && Math.Abs(red - 128) < 10)
		{
			return ColorRD.White;
		}
		return ColorRD.FromArgb(title.m_color.A, 255 - red, 255 - green, 255 - blue);
	}

	/// <summary>
	/// Runs only when series title auto placement is enabled and the locator has at least one item.
	/// </summary>
	private void UpdateSeriesTitleAutoPlacement(bool xAxisScrolling)
	{
		if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && 0 < m_viewXY.m_autoLabelLocator.m_listItems.Count)
		{
			// The GDI destination is set to Form only around CalculateLocations and then restored,
			// so other drawing keeps the previous destination.
			ElvaRo.Common.InternalEnums.Destination previousState = m_destinationGDI;
			m_destinationGDI = ElvaRo.Common.InternalEnums.Destination.Form;
			m_viewXY.m_autoLabelLocator.m_bXAxisScrolling = xAxisScrolling;
			m_viewXY.m_autoLabelLocator.CalculateLocations();
			m_destinationGDI = previousState;
			RectangleRD previousClip = m_rd.GetClipRect();
			// The placed labels are clipped to the inner graph rectangle, and the caller's clip is
			// restored right after DrawLabels.
			m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			m_viewXY.m_autoLabelLocator.DrawLabels();
			m_rd.SetClipRect(previousClip);
		}
	}

	/// <summary>
	/// An invisible label draws nothing. The measured size is written back into label.m_size, so
	/// this method also updates the label's stored size.
	/// </summary>
	private void RenderOverlayLabel(OverlayLabel label)
	{
		if (!label.m_bVisible)
		{
			return;
		}
		// Empty text means a bitmap-only label, whose box is the image size; otherwise the text is
		// measured in the label's font.
		RectangleRD textBounds = ((!(label.m_strText != "")) ? new RectangleRD(0f, 0f, label.m_fill.Bitmap.m_iImageWidth, label.m_fill.Bitmap.m_iImageHeight) : amxcp(label.m_strText, label.m_textStyle.m_font));
		label.m_size.Width = textBounds.Width;
		float width = (float)label.m_size.Width;
		label.m_size.Height = textBounds.Height;
		float height = (float)label.m_size.Height;
		RectangleRD previousClip = RectangleRD.Empty;
		// The clip area defaults to the whole client area and becomes the XY view's graph
		// rectangle when an XY view exists.
		RectangleRD graphArea = new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH);
		if (m_viewXY != null)
		{
			graphArea = m_viewXY.m_drawRoundGraphRect;
		}
		// The clip is saved here only when the label is limited to the graph margins; the final
		// restore runs when this flag or cutOnEdges is set.
		if (label.m_bLimitInsideGraphMargins)
		{
			previousClip = m_rd.GetClipRect();
			m_rd.SetClipRect(graphArea);
		}
		PointFloat anchor = new PointFloat((float)label.m_pnAnchor.m_dX, (float)label.m_pnAnchor.m_dY);
		// The shadow is a solid rectangle in the shadow colour, the size of the label box and
		// moved by the shadow offset, drawn before the label fill so it sits underneath.
		if (label.m_shadow.m_bVisible)
		{
			Fill fill = new Fill((IChartNode)null);
			fill.m_color = label.m_shadow.m_color;
			fill.m_enumGradientFillType = GradientFill.Solid;
			RectangleRD shadowRect = new RectangleRD((float)((double)label.m_pnLocation.X - (double)width / 2.0 + (double)label.m_shadow.m_offset.m_iX), (float)((double)label.m_pnLocation.Y - (double)height / 2.0 + (double)label.m_shadow.m_offset.m_iY), width, height);
			amxky(shadowRect, anchor, label.m_dAngle, fill, true, true);
			fill.Dispose();
		}
		// The label box is centred on m_pnLocation, e.g. location (100,50) with a 40x10 size gives
		// (80,45,40,10); it is kept in m_rectEvalNag as well as painted.
		m_rectEvalNag = new RectangleRD((float)((double)label.m_pnLocation.m_dX - (double)width / 2.0), (float)((double)label.m_pnLocation.m_dY - (double)height / 2.0), width, height);
		m_PaintRectangle(m_rectEvalNag, anchor, label.m_fill, label.m_bLimitInsideGraphMargins, graphArea, label.m_dAngle, label.m_border.m_style, (float)label.m_border.m_dWidth, label.m_border.m_color1, label.m_border.m_color2, bLinePrimitive: false);
		PointFloat anchorAdjusted = default(PointFloat);
		PointFloat textStart = default(PointFloat);
		// Works out, from the box size, rotation, alignment and text distance, the adjusted anchor
		// point where text is drawn and the text start point used as the rotation anchor.
		Tools2D.CalcLabelTextLocationForRotatedRect(new SizeFloat((float)label.m_size.m_dWidth, (float)label.m_size.m_dHeight), new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY), anchor, label.m_textStyle.m_enumHorizAlign, label.m_textStyle.m_enumVertAlign, label.m_dAngle, label.m_textStyle.m_iDistance, out anchorAdjusted, out textStart);
		PointFloat labelAnchor = new PointFloat(textStart.X, textStart.Y);
		// Text is cut at the box edges only for angles that are multiples of 90, e.g. 0 or 180 but
		// not 45, presumably because only then the bounding rectangle matches the box.
		bool cutOnEdges = label.m_textStyle.m_bCutOnEdges && label.m_dAngle % 90.0 == 0.0;
		if (label.m_textStyle.m_bVisible)
		{
			if (cutOnEdges)
			{
				// Clips the text to the bounds of the rotated box, intersected with the graph-area
				// clip when the label is limited to the margins.
				RectangleRD labelClip = m_rd.CalcRotatedRectBoundsRect(new global::ElvaRo.RenderingDefinitions.SizeFloat(width, height), label.m_dAngle, new PointFloat(anchor.X, anchor.Y).RDConv(), new PointFloat((float)label.m_pnLocation.m_dX, (float)label.m_pnLocation.m_dY).RDConv());
				if (label.m_bLimitInsideGraphMargins)
				{
					m_rd.SetClipRect(RectangleRD.Intersect(m_rd.GetClipRect(), labelClip));
				}
				else
				{
					m_rd.SetClipRect(labelClip);
				}
			}
			RectangleRD outRectangle = default(RectangleRD);
			global::ElvaRo.RenderingDefinitions.SharedFont font = label.m_textStyle.m_font;
			// Drop shadow draws the text once more in the shadow colour, moved by both the text
			// offset and the shadow offset.
			if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
			{
				PointFloat shadowPoint = new PointFloat(anchorAdjusted.X + (float)label.m_textStyle.m_offset.m_iX + (float)label.m_textStyle.m_shadow.m_offset.m_iX, anchorAdjusted.Y + (float)label.m_textStyle.m_offset.m_iY + (float)label.m_textStyle.m_shadow.m_offset.m_iY);
				m_rd.DrawRotatedString(label.m_strText, shadowPoint.RDConv(), labelAnchor.RDConv(), font, label.m_textStyle.m_shadow.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref outRectangle);
			}
			else if (label.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
			{
				// High contrast draws the text eight times in the contrast colour, moved one pixel
				// in each direction around the centre, which outlines the glyphs.
				int[] xOffsets = new int[8] { 1, 1, 1, 0, -1, -1, -1, 0 };
				int[] yOffsets = new int[8] { -1, 0, 1, 1, 1, 0, -1, -1 };
				for (int i = 0; i < 8; i++)
				{
					PointFloat contrastPoint = new PointFloat(anchorAdjusted.X + (float)label.m_textStyle.m_offset.m_iX + (float)xOffsets[i], anchorAdjusted.Y + (float)label.m_textStyle.m_offset.m_iY + (float)yOffsets[i]);
					m_rd.DrawRotatedString(label.m_strText, contrastPoint.RDConv(), labelAnchor.RDConv(), font, label.m_textStyle.m_shadow.m_contrastColor, label.m_textStyle.m_dAngle + label.m_dAngle, ref outRectangle);
				}
			}
			// The main text is drawn last so it lands on top of any shadow passes; its angle is
			// the text style angle plus the label angle.
			m_rd.DrawRotatedString(label.m_strText, new PointFloat(anchorAdjusted.X + label.m_textStyle.m_offset.m_iX, anchorAdjusted.Y + label.m_textStyle.m_offset.m_iY).RDConv(), labelAnchor.RDConv(), font, label.m_textStyle.m_color, label.m_textStyle.m_dAngle + label.m_dAngle, ref outRectangle);
		}
		if (label.m_bLimitInsideGraphMargins || cutOnEdges)
		{
			m_rd.SetClipRect(previousClip);
		}
	}

	/// <summary>
	/// Returns an empty placement when the view or title is missing. Vertical position comes from
	/// the margins, the space taken by the first top or bottom X axis and any legend on that edge.
	/// Horizontal position and text alignment come from the alignment value, border and offset, and
	/// the result is clamped to the client height and rounded down to whole pixels.
	/// </summary>
	private ChartTitlePosition CalculateTitlePlacement(ViewBase view, TextMeasureHandler measureText)
	{
		ChartTitlePosition placement = new ChartTitlePosition();
		if (view == null || m_title == null)
		{
			return placement;
		}
		placement.TextVertAlign = Alignment.Center;
		float marginTop = 0f;
		float marginBottom = 0f;
		float marginLeft = 0f;
		float marginRight = 0f;
		bool hasMargins = false;
		if (view is ViewXY)
		{
			ViewXY viewXY = view as ViewXY;
			hasMargins = true;
			marginTop = viewXY.m_iMarginTop;
			marginBottom = viewXY.m_iMarginBottom;
			marginLeft = viewXY.m_iMarginLeft;
			marginRight = viewXY.m_iMarginRight;
			// In an XY view the top margin is reduced by the total height of the X axes on top.
			marginTop -= m_fTotalHeightOfXAxesOnTop;
		}
		else if (view is ViewPolarBase)
		{
			ViewPolarBase viewPolarBase = view as ViewPolarBase;
			hasMargins = true;
			marginTop = viewPolarBase.m_iMarginTop;
			marginBottom = viewPolarBase.m_iMarginBottom;
			marginLeft = viewPolarBase.m_iMarginLeft;
			marginRight = viewPolarBase.m_iMarginRight;
		}
		float titleY = 0f;
		int axisSpace = 0;
		int tickSpace = 0;
		float halfTitleHeight = 0f;
		global::ElvaRo.RenderingDefinitions.SharedFont font = m_title.m_font;
		// Measures the text when no measurement is stored or its height is zero; the height is
		// cast to int before halving, so 21.6 gives 10.5.
		if (m_title.m_rectTextMeasured == RectangleRD.Empty || m_title.m_rectTextMeasured.Height == 0f)
		{
			m_title.m_rectTextMeasured = measureText(m_title.m_strTitleText, font);
		}
		halfTitleHeight = (int)m_title.m_rectTextMeasured.Height / 2f;
		// Top alignments are picked as the enum range TopLeft to TopRight, so this test depends on
		// the order of ChartTitleAlignment.
		if (m_title.m_enumAlign >= ChartTitleAlignment.TopLeft && m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
		{
			if (hasMargins)
			{
				if (view is ViewXY)
				{
					ViewXY topView = view as ViewXY;
					if (topView.m_listXAxes != null)
					{
						// Only the first visible axis at 0 percent counts. Its thickness, its
						// major tick length when ticks are Near or Center, and its label gap plus
						// height when labels are Near are added to axisSpace.
						foreach (AxisX axis in topView.m_listXAxes ?? Enumerable.Empty<AxisX>())
						{
							if (axis.m_bVisible && axis.m_dPositionInPercents == 0.0)
							{
								// A fixed sample string is measured in the axis label font to get
								// a label height.
								RectangleRD labelBounds = measureText(global::tastd.anfys(77852), axis.m_labelsFont);
								int labelHeight = (int)labelBounds.Height;
								axisSpace += (int)axis.m_dAxisThickness;
								if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
								{
									if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
									{
										axisSpace += axis.m_majorTickStyle.m_iLineLength;
									}
									else if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
									{
										axisSpace += axis.m_majorTickStyle.m_iLineLength;
									}
								}
								tickSpace = axisSpace;
								if (axis.m_enumLabelsPos == Alignment.Near)
								{
									axisSpace += (int)axis.m_dLabelTickGap + labelHeight;
								}
								else if (axis.m_enumLabelsPos == Alignment.Center && axis.m_iLabelsDimensionsOnAxis / 2 > tickSpace)
								{
									axisSpace += labelHeight / 2 - tickSpace;
								}
								break;
							}
						}
					}
					if (topView.m_listLegendBoxes != null && 0 < topView.m_listLegendBoxes.Count)
					{
						bool legendFound = false;
						if (topView.m_listLegendBoxes != null)
						{
							foreach (LegendBoxXY legend in topView.m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
							{
								// A visible legend with position 0 to 2 centres the title in
								// m_fAxisTitleSize; otherwise, e.g. marginTop 60 with axisSpace 12
								// gives 30-12 = 18.
								if (legend.m_bVisible && 0 <= (int)legend.m_position && (int)legend.m_position <= 2)
								{
									titleY = m_title.m_fAxisTitleSize / 2f;
									legendFound = true;
									break;
								}
							}
						}
						if (!legendFound)
						{
							titleY = marginTop / 2f - (float)axisSpace;
						}
					}
					else
					{
						titleY = marginTop / 2f - (float)axisSpace;
					}
				}
				else
				{
					titleY = marginTop / 2f - (float)axisSpace;
				}
			}
			else
			{
				titleY = m_title.m_rectTextMeasured.Height / 2f;
			}
		}
		else if (m_title.m_enumAlign >= ChartTitleAlignment.BottomLeft && m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
		{
			if (hasMargins)
			{
				if (view is ViewXY)
				{
					ViewXY bottomView = view as ViewXY;
					if (bottomView.m_listXAxes != null)
					{
						// Mirrors the top case for the first visible axis at 100 percent, counting
						// Far or Center ticks and Far labels.
						foreach (AxisX axis in bottomView.m_listXAxes ?? Enumerable.Empty<AxisX>())
						{
							if (axis.m_bVisible && axis.m_dPositionInPercents == 100.0)
							{
								RectangleRD labelBounds = measureText(global::tastd.anfys(77852), axis.m_labelsFont);
								int labelHeight = (int)labelBounds.Height;
								axisSpace += (int)axis.m_dAxisThickness;
								if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
								{
									if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
									{
										axisSpace += axis.m_majorTickStyle.m_iLineLength;
									}
									else if (axis.m_majorTickStyle.m_bVisible && axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
									{
										axisSpace += axis.m_majorTickStyle.m_iLineLength;
									}
								}
								tickSpace = axisSpace;
								if (axis.m_enumLabelsPos == Alignment.Far)
								{
									axisSpace += (int)axis.m_dLabelTickGap + labelHeight;
								}
								else if (axis.m_enumLabelsPos == Alignment.Center && axis.m_iLabelsDimensionsOnAxis / 2 > tickSpace)
								{
									axisSpace += labelHeight / 2 - tickSpace;
								}
								break;
							}
						}
					}
					if (bottomView.m_listLegendBoxes != null && 0 < bottomView.m_listLegendBoxes.Count)
					{
						bool legendFound = false;
						if (bottomView.m_listLegendBoxes != null)
						{
							foreach (LegendBoxXY legend in bottomView.m_listLegendBoxes ?? Enumerable.Empty<LegendBoxXY>())
							{
								// A visible legend with position 5 to 7 places the title
								// m_fAxisTitleSize/2 above the bottom; otherwise, e.g. height 400,
								// marginBottom 50 and axisSpace 10 give 400-25+10 = 385.
								if (legend.m_bVisible && 5 <= (int)legend.m_position && (int)legend.m_position <= 7)
								{
									titleY = m_iClientSizeH - m_title.m_fAxisTitleSize / 2f;
									legendFound = true;
									break;
								}
							}
						}
						if (!legendFound)
						{
							titleY = m_iClientSizeH - marginBottom / 2f + axisSpace;
						}
					}
					else
					{
						titleY = m_iClientSizeH - marginBottom / 2f + axisSpace;
					}
				}
				else
				{
					titleY = m_iClientSizeH - marginBottom / 2f + axisSpace;
				}
			}
			else
			{
				titleY = m_iClientSizeH - m_title.m_rectTextMeasured.Height / 2f;
			}
		}
		else
		{
			// Any other alignment starts at half the client height.
			titleY = m_iClientSizeH / 2f;
		}
		float titleX = 0f;
		float borderWidth = 0f;
		BorderType style = m_title.m_border.m_style;
		// Border width counts only when a border style is set; Outer borders add the width once
		// more on the edge side.
		if (style != 0)
		{
			borderWidth = (float)m_title.m_border.m_dWidth;
		}
		// Left alignments use Far text alignment and right alignments use Near;
		// GetAnchorFromAlignment maps these to anchors 0 and 1. Example TopRight: width 800,
		// offset -5, Outer border 2 gives x = 793.
		switch (m_title.m_enumAlign)
		{
		case ChartTitleAlignment.TopLeft:
			titleX = m_title.m_offset.m_iX + ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += borderWidth + m_title.m_offset.m_iY + ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Far;
			break;
		case ChartTitleAlignment.BottomLeft:
			titleX = m_title.m_offset.m_iX + ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += m_title.m_offset.m_iY - ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Far;
			break;
		case ChartTitleAlignment.TopLeftMargin:
			titleX = marginLeft + m_title.m_offset.m_iX + ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += borderWidth + m_title.m_offset.m_iY + ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Far;
			break;
		case ChartTitleAlignment.BottomLeftMargin:
			titleX = marginLeft + m_title.m_offset.m_iX + ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += m_title.m_offset.m_iY - ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Far;
			break;
		case ChartTitleAlignment.TopCenter:
			titleX = m_iClientSizeW / 2f + m_title.m_offset.m_iX;
			titleY += borderWidth + m_title.m_offset.m_iY + ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Center;
			break;
		case ChartTitleAlignment.BottomCenter:
			titleX = m_iClientSizeW / 2f + m_title.m_offset.m_iX;
			titleY += m_title.m_offset.m_iY - ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Center;
			break;
		case ChartTitleAlignment.TopRightMargin:
			titleX = m_iClientSizeW - marginRight + m_title.m_offset.m_iX - ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += borderWidth + m_title.m_offset.m_iY + ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Near;
			break;
		case ChartTitleAlignment.BottomRightMargin:
			titleX = m_iClientSizeW - marginRight + m_title.m_offset.m_iX - ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += m_title.m_offset.m_iY - ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Near;
			break;
		case ChartTitleAlignment.TopRight:
			titleX = m_iClientSizeW + (float)m_title.m_offset.m_iX - ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += borderWidth + m_title.m_offset.m_iY + ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Near;
			break;
		case ChartTitleAlignment.BottomRight:
			titleX = m_iClientSizeW + (float)m_title.m_offset.m_iX - ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += m_title.m_offset.m_iY - ((style == BorderType.Outer) ? borderWidth : 0f);
			placement.TextHorizAlign = Alignment.Near;
			break;
		case ChartTitleAlignment.LeftCenter:
			titleX = m_title.m_offset.m_iX + ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += m_title.m_offset.m_iY;
			placement.TextHorizAlign = Alignment.Far;
			break;
		case ChartTitleAlignment.RightCenter:
			titleX = m_iClientSizeW + (float)m_title.m_offset.m_iX - ((style == BorderType.Outer) ? borderWidth : 0f);
			titleY += m_title.m_offset.m_iY;
			placement.TextHorizAlign = Alignment.Near;
			break;
		}
		// Keeps the whole title inside the client height, e.g. height 400 with half height 10
		// limits y to 10..390.
		if (titleY < halfTitleHeight)
		{
			titleY = halfTitleHeight;
		}
		if (m_iClientSizeH - halfTitleHeight < titleY)
		{
			titleY = m_iClientSizeH - halfTitleHeight;
		}
		placement.Location.X = (int)titleX;
		placement.Location.Y = (int)titleY;
		// A title dragged by the user takes its position from CalculateTitlePosition, which can
		// also change both text alignments through the ref arguments.
		if (m_title.m_bDraggedByUser)
		{
			PointFloat pointFloat = CalculateTitlePosition(m_title, ref placement.TextVertAlign, ref placement.TextHorizAlign);
			placement.Location.X = pointFloat.X;
			placement.Location.Y = pointFloat.Y;
		}
		return placement;
	}

	/// <summary>
	/// Maps text alignment to a fractional anchor: Near gives 1, Far gives 0 and anything else 0.5,
	/// so (Near, Center) gives (1, 0.5).
	/// </summary>
	private PointFloat GetAnchorFromAlignment(Alignment horizontal, Alignment vertical)
	{
		PointFloat result = default(PointFloat);
		if (horizontal == Alignment.Near)
		{
			result.X = 1f;
		}
		else if (horizontal == Alignment.Far)
		{
			result.X = 0f;
		}
		else
		{
			result.X = 0.5f;
		}
		if (vertical == Alignment.Near)
		{
			result.Y = 1f;
		}
		else if (vertical == Alignment.Far)
		{
			result.Y = 0f;
		}
		else
		{
			result.Y = 0.5f;
		}
		return result;
	}
}
