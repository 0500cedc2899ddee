/*
 * Turns the XY chart's titles, backgrounds, mini scale, graph border and legend boxes into drawing
 * work for the renderer held in m_rdGDI. Text is not drawn directly: Y axis titles and mini scale
 * labels become BatchTextDrawItem entries, appended to a renderInfos list that the caller owns,
 * with shadow copies placed ahead of each item. Rectangles, bars and borders are drawn at once,
 * with fills going through FillRectangle or DrawRectangle into RenderFill. Positions come from the
 * client size, the view margins and axis value-to-pixel conversions. Several methods save
 * m_drawRoundGraphRectInside or the clip rectangle and restore it after drawing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using System.Timers;

using System.Drawing;

using System.Drawing.Drawing2D;
using System.Windows.Media.Effects;

using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>   Main chart control. Use this control for adding displayable content into a WPF based interface. </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Picks an anchor and two text alignments from the title's settings, builds one text item,
        /// and appends its shadow items and then the item itself to renderInfos. The vertical
        /// alignment passed on is the opposite of the setting's name: Top anchors at the top edge
        /// with Far, and Bottom anchors at the bottom edge with Near. A dragged title takes its
        /// position and alignments from CalculateTitlePosition instead.
        /// </summary>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem CreateYAxisTitleRenderInfo(AxisY axis, AxisYTitle title, int axisPosition, float top, float bottom, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderInfos)
		{
			float titleY;
			int titleX;
			Alignment alignVertical;
			if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
			{
				titleY = top;
				alignVertical = Alignment.Far;
			}
			else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
			{
				titleY = (top + bottom) / 2.0f;
				alignVertical = Alignment.Center;
			}
			else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
			{
				titleY = bottom;
				alignVertical = Alignment.Near;
			}
			else
			{
				// Any vertical setting other than Top, Center or Bottom anchors the title at
				// m_dAlignToValue, converted to a pixel coordinate on this axis.
				titleY = axis.ValueToCoordNonDPI(title.m_dAlignToValue);
				alignVertical = Alignment.Center;
			}
			Alignment alignHorizontal;
			if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
			{
				// Left places the anchor before the axis line, e.g. axisPosition 80 and distance
				// 10 give x 70 with Near alignment.
				titleX = axisPosition - title.m_iDistanceFromAxis;
				alignHorizontal = Alignment.Near;
			}
			else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
			{
				titleX = axisPosition;
				alignHorizontal = Alignment.Center;
			}
			else
			{
				// Any horizontal setting other than Left or Center falls through to this branch
				// and places the title after the axis.
				titleX = axisPosition + title.m_iDistanceFromAxis;
				alignHorizontal = Alignment.Far;
			}
			// Y is rounded by adding 0.5 and truncating, so 123.6 becomes 124, while x is already
			// a whole pixel.
			PointFloat position = new PointFloat(titleX, (int)(titleY + 0.5f));
			if (title.m_bDraggedByUser)
			{
				// The text is measured first because CalculateTitlePosition uses
				// m_rectTextMeasured.Width to centre the text on its target.
				title.m_rectTextMeasured = amxcp(title.m_strTitleText, title.m_font);
				position = CalculateTitlePosition(title, ref alignVertical, ref alignHorizontal);
			}
			global::ElvaRo.RenderingDefinitions.BatchTextDrawItem renderInfo = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis, title, title.m_strTitleText,
			position.RDConv(),
			title.m_font, title.m_color,
			(global::ElvaRo.RenderingDefinitions.Alignment)alignHorizontal, 
			(global::ElvaRo.RenderingDefinitions.Alignment)alignVertical, 
			title.m_dAngle, ref title.m_rectTextMeasured);
            // After construction, the item's float measurement is filled from a fresh amxcp call
            // on the same text and font.
            renderInfo.m_rectFTextMeasured = amxcp(title.m_strTitleText, title.m_font);
			// Shadows are added before the main item so that they come first in the list.
			renderInfos.AddRange(title.m_shadow.CreateShadowTexts(renderInfo));
			renderInfos.Add(renderInfo);
			return renderInfo;
		}

		/// <summary>
		/// Places a dragged title. It starts from the drag start point plus the mouse offset. When
		/// a value position exists, it converts that value to pixels through the axes instead. It
		/// returns default(PointFloat) when a series-owned title has no usable X or Y axis.
		/// Vertical alignment is always reset to Center, and horizontal alignment depends on the
		/// rotation angle.
		/// </summary>
		private PointFloat CalculateTitlePosition(BorderedFilledTitle title, ref Alignment alignVertical, ref Alignment alignHorizontal)
		{
			alignVertical = Alignment.Center;
			PointFloat position;
			// For example, a drag start X of 200 and a mouse offset of 15 give x 215.
			position = new PointFloat(title.m_iDragStartItemPositionX + title.m_iMouseMoveOffsetFromDownX, 
			                        title.m_iDragStartItemPositionY + title.m_iMouseMoveOffsetFromDownY);
			if (!ChartTools.IsNaN(title.m_pointMouseMoveValuePosition.X))
			{
			  	// The default y is a fraction of the height above the bottom margin. For example,
			  	// height 600, bottom margin 50 and fraction 0.5 give 275. Series titles overwrite
			  	// this value from their Y axis.
			  	float positionY = (m_iClientSizeH - m_viewXY.m_iMarginBottom) * title._itemDragOffsetY0;
            	AxisX axisX = null;
				// The view's first X axis is the fallback when the owner brings no axis of its
				// own.
				if (m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
				{
				    axisX = m_viewXY.m_listXAxes[0];
				}
				bool lockAutoPosition = false;
				// Series-owned titles use the series' own X and Y axes. A missing Y axis stops the
				// method with a default point.
				if (title.m_owner is SeriesBaseXY)
				{
				    SeriesBaseXY series = (title.m_owner as SeriesBaseXY);
					if (series.m_axisX != null)
					{
					    axisX = series.m_axisX;
					}
					if (axisX == null)
					{
					    return default(PointFloat);
					}
					if (series.m_axisY != null)
					{
					    positionY = series.m_axisY.ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.Y);
					}
					else
					{
					    return default(PointFloat);
					}
					// The lock flag is read only from SeriesTitle and PolygonSeriesTitle; every
					// other owner keeps it false.
					if (title is SeriesTitle)
					{
					    lockAutoPosition = ((title as SeriesTitle).m_bLockAutoPosition);
					}
					else if (title is PolygonSeriesTitle)
					{
					    lockAutoPosition = ((title as PolygonSeriesTitle).m_bLockAutoPosition);
					}
				}
				if (lockAutoPosition)
				{
				    // A locked title is centred horizontally on the X value by subtracting half of
				    // its measured width from the axis coordinate.
				    position = new PointFloat(axisX.mtyav(title.m_pointMouseMoveValuePosition.X, false, null) - title.m_rectTextMeasured.Width / 2, positionY);
				}
				else if (title.amzcc)
				{
				    // With amzcc set, x is a fraction of the left margin minus half the text
				    // width. For example, fraction 0.5, margin 60 and width 40 give 10.
				    position = new PointFloat(title._itemDragOffsetX0 * m_viewXY.m_iMarginLeft - title.m_rectTextMeasured.Width / 2, positionY);
				}
				else if (title.amzcd)
				{
					// With amzcd set, x lies inside the right margin: client width minus right
					// margin, plus the fraction times the right margin, minus half the text width.
					position = new PointFloat(m_iClientSizeW - m_viewXY.m_iMarginRight 
					                        + title._itemDragOffsetX0 * m_viewXY.m_iMarginRight - title.m_rectTextMeasured.Width / 2, 
					                        positionY);
				}
				else
				{
					// In this last branch, y is taken from the view's first Y axis whenever one
					// exists, which replaces a value computed from the series' Y axis.
					if (m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
				    {
				        positionY = m_viewXY.m_listYAxes[0].ValueToCoordNonDPI(title.m_pointMouseMoveValuePosition.Y);
				    }
				    position = new PointFloat(axisX.mtyav(title.m_pointMouseMoveValuePosition.X, false, null) - title.m_rectTextMeasured.Width / 2, positionY);

				}
			}
			
			// For rotated text, half of the width is added back and the text is centred. For
			// value-based positions, which subtracted half the width, this puts the anchor back on
			// the value's pixel. Under C# remainder rules, angles such as -360 or 720 count as
			// unrotated, while 450 does not.
			if (title.m_dAngle % 360 != 0)
			{
				position.X += (float)(title.m_rectTextMeasured.Width / 2);
				alignHorizontal = Alignment.Center;
			}
			else
			{
				alignHorizontal = Alignment.Far;
			}
			// m_iActiveEffectCount grows by one for each title being dragged in this pass.
			if (title.m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				m_iActiveEffectCount++;
			}
			return position;
		}
		
		/// <summary>
		/// Stretches point pairs across the plot area. Each pair becomes one full-span segment
		/// between the margins. Vertical lines keep their two X values and get the top and bottom
		/// plot edges; horizontal lines keep their two Y values and get the left and right edges. A
		/// null input returns null, and fewer than two points also returns null.
		/// </summary>
		private PointFloat[] CreateFullSpanLinePoints(PointFloat[] points, bool vertical)
		{
			if (points == null)
			{
				return null;
			}
			int count = points.Length;
			float start = 0, end = 0;
			if (vertical)
			{
				// Vertical lines span from the top margin down to the client height minus the
				// bottom margin. For example, top 20, height 500 and bottom 40 give 20 to 460.
				start = m_viewXY.m_iMarginTop;
				end = m_iClientSizeH - m_viewXY.m_iMarginBottom;
			}
			else
			{
				start = m_viewXY.m_iMarginLeft;
				end = m_iClientSizeW - m_viewXY.m_iMarginRight;
			}
			int lineCount = count / 2;
			PointFloat[] result = null;
			if (lineCount != 0)
			{
				result = new PointFloat[lineCount * 2];
				int resultIndex = 0; 
				for (int index = 0; index < count; index += 2)
				{
					if (vertical)
					{
						// Each input pair (p0, p1) becomes (p0.X, start) and (p1.X, end); the
						// input Y values are ignored.
						result[resultIndex].X = points[index].X;
						result[resultIndex++].Y = start;
						result[resultIndex].X = points[index + 1].X;
						result[resultIndex++].Y = end;
					}
					else
					{
						result[resultIndex].X = start;
						result[resultIndex++].Y = points[index].Y;
						result[resultIndex].X = end;
						result[resultIndex++].Y = points[index + 1].Y;
					}
				}
			}
			return result;
		}
		

		

		/// <summary>
		/// Draws the mini scale, a pair of bars whose lengths stand for round X and Y value ranges.
		/// The bars and ticks are filled at once through m_rdGDI. The labels are queued in
		/// renderInfos, and their background boxes are drawn through DrawRectangle. offsetX and
		/// offsetY apply only when the scale is placed by alignment, not when it is pinned by
		/// value.
		/// </summary>
		private void RenderMiniScale(AxisY axisY, float graphTop, float graphBottom, int offsetX, int offsetY, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderInfos)
		{
			AxisX axisX = (m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes[0] : null;
            
            // The ranges are recalculated only while a format string is empty.
            // CalculateUserFriendlyScaleRange writes both formats through out parameters, so later
            // calls reuse the stored ranges.
            if (string.IsNullOrEmpty(axisY.m_miniScale.m_strXValueFormat) || string.IsNullOrEmpty(axisY.m_miniScale.m_strYValueFormat))
			{ // One of them is not properly set. 
			  // Start user friendly calculation of the mini scale, so that it covers the optimal range but has nice user-friendly values. 
				axisY.m_miniScale.m_dXGoalValueRange = m_viewXY.anapi(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth / 2, (int)(0), -1, -1);
				axisY.m_miniScale.m_dYGoalValueRange = m_viewXY.anapi(axisY, (int)(0), (int)axisY.m_miniScale.m_preferredSize.m_dHeight / 2, -1, -1);
				// Only the size of the Y goal range matters, so a negative result from anapi is
				// made positive.
				if (axisY.m_miniScale.m_dYGoalValueRange < 0)
				{
				    axisY.m_miniScale.m_dYGoalValueRange = -axisY.m_miniScale.m_dYGoalValueRange;
				}
				// Each goal is rounded to the nearest user-friendly value, with multiples of 2 and
				// 5 allowed.
				axisY.m_miniScale.m_dValueRangeX = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dXGoalValueRange, out axisY.m_miniScale.m_strXValueFormat, UserFriendlyScaleCalcCondition.Nearest, (ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5));
				axisY.m_miniScale.m_dValueRangeY = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dYGoalValueRange, out axisY.m_miniScale.m_strYValueFormat, UserFriendlyScaleCalcCondition.Nearest, (ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5));
			}
			// The pixel length of each bar is the coordinate of the range minus the coordinate of
			// zero. For example, with 0 at 100 px and 5 at 150 px, the width is 50.
			int scaleWidth = (int)(axisX.mtyav(axisY.m_miniScale.m_dValueRangeX, false, null) - axisX.mtyav(0, false, null));
			int scaleHeight = (int)(axisY.ValueToCoordNonDPI(axisY.m_miniScale.m_dValueRangeY) - axisY.ValueToCoordNonDPI(0));

            // The sign is removed so that axes where larger values map to smaller pixels still
            // give a positive size.
            if (scaleWidth < 0)
			{
			    scaleWidth = -scaleWidth;
			}
			if (scaleHeight < 0)
			{
			    scaleHeight = -scaleHeight;
			}
			int scaleX = 0; float scaleY = 0;
			// A NaN top-left value means the scale is placed by alignment within the plot area;
			// otherwise it is pinned at that axis value.
			if (ChartTools.IsNaN(axisY.m_miniScale.m_dTopLeftX))
			{
				if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					scaleX = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.X;
				}
				else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					// Center places the scale at the plot area's midpoint minus half its width.
					// For example, left margin 50, width 900 and right margin 50 give 450, and a
					// width of 100 gives 400.
					scaleX = (m_viewXY.m_iMarginLeft+ m_iClientSizeW - m_viewXY.m_iMarginRight) / 2 
					    + axisY.m_miniScale.m_offset.X - scaleWidth / 2;
				}
				else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					scaleX = m_iClientSizeW - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.X - scaleWidth;
				}
				scaleX += offsetX;
			}
			else
			{
				scaleX = (int)axisX.mtyav(axisY.m_miniScale.m_dTopLeftX, false, null);
			}
			if (ChartTools.IsNaN(axisY.m_miniScale.m_dTopLeftY))
			{
				if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				{
					scaleY = graphTop + axisY.m_miniScale.m_offset.Y;
				}
				else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				{
					scaleY = (graphTop + graphBottom) / 2 + axisY.m_miniScale.m_offset.Y - scaleHeight / 2;
				}
				else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					scaleY = graphBottom + axisY.m_miniScale.m_offset.Y - scaleHeight;
				}
				scaleY += offsetY;
			}
			else
			{
				scaleY = axisY.ValueToCoordNonDPI(axisY.m_miniScale.m_dTopLeftY);
			}

			// Ticks extend tickLength on each side of the bar, so a thickness of 3 gives a
			// tickSize of 7.
			int lineWidth = 1,
			    tickLength = 2,
			    tickSize = axisY.m_miniScale.m_iThickness + 2 * tickLength;
			if (axisY.m_miniScale.m_bShowY)
			{
				// On a logarithmic Y axis, only an information message is raised, and the Y bar
				// and its label are skipped.
				if (axisY.m_scaleType == ScaleType.Logarithmic)
				{
					HandleChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, tastd.anfys(74028));
				}
				else
				{
					// The bar starts below the one-pixel top tick, and the Center direction
					// removes one more pixel for the bottom tick.
					int barHeight = scaleHeight - lineWidth;
					if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
					{
						barHeight -= lineWidth;
					}
					m_rdGDI.FillRectangle(new RectangleRD(scaleX, scaleY + lineWidth, axisY.m_miniScale.m_iThickness, barHeight), axisY.m_miniScale.m_rdColor);
					// The top tick is centred on the bar. For example, thickness 3 and tickSize 7
					// give x - 3 + 1 = x - 2 under integer division.
					m_rdGDI.FillRectangle(new RectangleRD(scaleX - tickSize / 2 + axisY.m_miniScale.m_iThickness / 2, scaleY, tickSize, lineWidth), axisY.m_miniScale.m_rdColor);
					// The bottom tick is short when an X bar is also drawn, and full width when no
					// X bar is shown or the direction is Center.
					int endTickWidth = tickLength;
					if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
					{
						endTickWidth = tickSize;
					}
					m_rdGDI.FillRectangle(new RectangleRD(scaleX - tickSize / 2 + axisY.m_miniScale.m_iThickness / 2, scaleY + scaleHeight - lineWidth, endTickWidth, lineWidth), axisY.m_miniScale.m_rdColor);
					
					if (axisY.m_miniScale.m_labelY.m_bVisible)
					{
						// The label is the range formatted with the stored format, then the string
						// from tastd.anfys(74092), then the axis units text.
						String labelText = axisY.m_miniScale.m_dValueRangeY.ToString(axisY.m_miniScale.m_strYValueFormat) + tastd.anfys(74092) + axisY.m_units.m_strTitleText;
						Alignment labelAlignVertical = Alignment.Center;
						Alignment labelAlignHorizontal = Alignment.Near;
						int labelX = scaleX - axisY.m_miniScale.m_labelY.m_iDistance;
						float labelY = 0;
						// Near anchors the label at the bar's top with Far, Center anchors it at
						// the middle, and Far anchors it at the bottom with Near.
						if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
						{
							labelAlignVertical = Alignment.Far;
							labelY = scaleY;
						}
						else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
						{
							labelAlignVertical = Alignment.Center;
							labelY = scaleY + scaleHeight / 2;
						}
						else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
						{
							labelAlignVertical = Alignment.Near;
							labelY = scaleY + scaleHeight;
						}
						global::ElvaRo.RenderingDefinitions.SharedFont labelFont = axisY.m_miniScale.m_labelY.m_font;
						global::ElvaRo.RenderingDefinitions.BatchTextDrawItem labelInfo = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, labelText,
						                                               new PointFloat(labelX, labelY).RDConv(), labelFont,
						                                               axisY.m_miniScale.m_labelY.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)labelAlignHorizontal, (global::ElvaRo.RenderingDefinitions.Alignment)labelAlignVertical,
						                                               axisY.m_miniScale.m_labelY.m_dAngle,
						                                               ref axisY.m_miniScale.m_labelY.m_rectTextMeasured);
						renderInfos.AddRange(axisY.m_miniScale.m_labelY.m_shadow.CreateShadowTexts(labelInfo));
						renderInfos.Add(labelInfo);
						// The measurement is refreshed after the item is built. The background box
						// is centred on GetLabelPosition's result and rotated with the label.
						axisY.m_miniScale.m_labelY.m_rectTextMeasured = amxcp(labelText, axisY.m_miniScale.m_labelY.m_font);
                        ElvaRo.RenderingDefinitions.PointFloat labelCenter = GetLabelPosition(labelInfo, amxcp);
					    RectangleRD labelRect = new RectangleRD(labelCenter.X - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width / 2, labelCenter.Y - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height / 2, axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height);
					    DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.m_color1, axisY.m_miniScale.m_labelY.m_border.m_color2);
					}
				}
			}
			if (axisY.m_miniScale.m_bShowX)
			{
			    if (axisX.m_scaleType == ScaleType.Logarithmic)
			    {
			        HandleChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, tastd.anfys(74094));
			    }
			    else
			    {
			        // By default, the X bar lies along scaleY. With the Center direction and a Y
			        // bar, it sits mid-height and the start tick is skipped; with the Up
			        // direction, it sits at the bottom edge.
			        float barY = scaleY;
			        bool drawStartTick = true;
			        if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
			        {
			            barY = scaleY + scaleHeight / 2 - axisY.m_miniScale.m_iThickness / 2;
						drawStartTick = false;
			        }
			        else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Up)
			        {
			            barY = scaleY + scaleHeight - axisY.m_miniScale.m_iThickness;
			        }
			        // With a Y bar present, the X bar starts after the Y bar's thickness. For
			        // example, scaleX 100, thickness 3 and width 50 give barX 103 and barWidth 46.
			        int barWidth = scaleWidth - axisY.m_miniScale.m_iThickness - lineWidth;
			        int barX = scaleX + axisY.m_miniScale.m_iThickness;
			        float startTickY = scaleY + scaleHeight;
			        int startTickHeight = tickLength;
			        // Without a Y bar, the X bar sits between two one-pixel ticks, and the start
			        // tick gets full height, centred on the bar.
			        if (!axisY.m_miniScale.m_bShowY)
			        {
			            barX = scaleX + lineWidth;
			            barWidth = scaleWidth - 2 * lineWidth;
			            startTickY = barY - tickSize / 2 + axisY.m_miniScale.m_iThickness / 2;
			            startTickHeight = tickSize;
			        }
			        m_rdGDI.FillRectangle(new RectangleRD(barX, barY, barWidth, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.m_rdColor);
			        if (drawStartTick)
			        {
			            m_rdGDI.FillRectangle(new RectangleRD(scaleX, startTickY, lineWidth, startTickHeight), axisY.m_miniScale.m_rdColor);
			        }
			        // The end tick is always full tickSize height and centred on the bar.
			        m_rdGDI.FillRectangle(new RectangleRD(scaleX + scaleWidth - lineWidth, barY - tickSize / 2 + axisY.m_miniScale.m_iThickness / 2, lineWidth, tickSize), axisY.m_miniScale.m_rdColor);
			        
			        if (axisY.m_miniScale.m_labelX.m_bVisible)
			        {
			            String labelText = axisY.m_miniScale.m_dValueRangeX.ToString(axisY.m_miniScale.m_strXValueFormat) + tastd.anfys(74092) + axisX.m_units.m_strTitleText;
			            Alignment labelAlignVertical = axisY.m_miniScale.m_labelX.m_enumAlign;
			            Alignment labelAlignHorizontal = Alignment.Center;
			            int labelX = scaleX + scaleWidth / 2;
			            float labelY = 0;
			            // Near puts the label above the bar by the set distance, Center puts it at
			            // the bar's middle, and Far puts it below the bar's far edge. The text's
			            // vertical alignment equals the setting itself.
			            if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
			            {
			                labelY = barY - axisY.m_miniScale.m_labelX.m_iDistance;
			            }
			            else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
			            {
			                labelY = barY + axisY.m_miniScale.m_iThickness / 2;
			            }
			            else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
			            {
			                labelY = barY + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
			            }
			            global::ElvaRo.RenderingDefinitions.SharedFont labelFont = axisY.m_miniScale.m_labelX.m_font;
			            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem labelInfo = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, labelText,
			                                                           new PointFloat(labelX, labelY).RDConv(), labelFont,
			                                                           axisY.m_miniScale.m_labelX.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)labelAlignHorizontal, (global::ElvaRo.RenderingDefinitions.Alignment)labelAlignVertical,
			                                                           axisY.m_miniScale.m_labelX.m_dAngle,
			                                                           ref axisY.m_miniScale.m_labelX.m_rectTextMeasured);
			            renderInfos.AddRange(axisY.m_miniScale.m_labelX.m_shadow.CreateShadowTexts(labelInfo));
			            renderInfos.Add(labelInfo);
			            // This label's size comes from m_rdGDI.MeasureText and is then used for
			            // its background box.
			            axisY.m_miniScale.m_labelX.m_rectTextMeasured = m_rdGDI.MeasureText(labelText, axisY.m_miniScale.m_labelX.m_font);
                        ElvaRo.RenderingDefinitions.PointFloat labelCenter = GetLabelPosition(labelInfo, amxcp);
					    RectangleRD labelRect = new RectangleRD(labelCenter.X - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width / 2, labelCenter.Y - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height / 2, axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height);
					    DrawRectangle(labelRect, new PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.m_color1, axisY.m_miniScale.m_labelX.m_border.m_color2);
					}
				}
			}
		}
		
		/// <summary>
		/// Draws a filled, bordered and possibly rotated rectangle. It does nothing without a
		/// renderer or when there is neither a fill nor a visible border. The clip is set only
		/// around the fill and border. A bitmap fill is drawn last, sized by the rectangle, or by
		/// at least 1 px per side for inner borders.
		/// </summary>
		internal void DrawRectangle(RectangleRD rect, PointFloat rotationCenter, Fill fill, bool useClip, RectangleRD clipRect, double angle, BorderType borderType, float borderWidth, ColorRD borderColor, ColorRD borderColor2)
		{
			if (m_rdGDI == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.None && (borderType == BorderType.None || borderWidth <= 0))
			{
				return;
			}
			// When no clip is used, previousClip stays GDIRectFEmpty and is never applied.
			RectangleRD previousClip = GDIRectFEmpty;
			if (useClip)
			{
				previousClip = m_rdGDI.GetClipRect();
				m_rdGDI.SetClipRect(clipRect);
			}
			if (fill.m_enumStyle != RectFillStyle.None)
			{
				// The angle is truncated to whole degrees here, so 30.7 becomes 30.
				RenderFill(rect, rotationCenter, (int)angle, fill, true);
			}
			SizeFloat size = new SizeFloat(rect.Width, rect.Height);
			if (borderType != BorderType.None && 0 < borderWidth)
			{
				m_rdGDI.DrawBorder(rect, 
				            rotationCenter.RDConv(),
                            angle,
				            borderType, 
				            borderWidth, 
				            borderColor, 
				            borderColor2);
				if (borderType == BorderType.Inner)
				{
					// For inner borders, any side below one pixel is raised to 1 for the bitmap
					// size.
					if (rect.Width < 1 && rect.Height < 1)
					{
						size = new SizeFloat(1, 1);
					}
					else if (rect.Width < 1)
					{
						size = new SizeFloat(1, rect.Height);
					}
					else if (rect.Height < 1)
					{
						size = new SizeFloat(rect.Width, 1);
					}
				}
			}
			if (useClip)
			{
				m_rdGDI.SetClipRect(previousClip);
			}
			// This step runs after the clip restore. With useClip, the current clip is saved in
			// bitmapClip, previousClip is applied again, and bitmapClip is put back at the end.
			if (fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				RectangleRD bitmapClip = RectangleRD.Empty;
				if (useClip)
				{
					bitmapClip = m_rdGDI.GetClipRect();
					m_rdGDI.SetClipRect(previousClip);
				}
				float borderInset = 0;
				// An inner border passes its width as an inset, so the bitmap is drawn inside the
				// border.
				if (borderType == BorderType.Inner)
				{
				    borderInset = borderWidth;
				}
				// Center layout moves the centre by the rotation centre's offset from the middle,
				// rotated by the angle, and then draws about (0.5, 0.5). For example, a rotation
				// centre of (0, 0.5), width 100 and angle 0 move the centre 50 px to the right.
				if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center)
				{
					PointFloat rectCenter = new PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
					PointFloat offset = new PointFloat((0.5f - rotationCenter.X) * rect.Width, (rotationCenter.Y - 0.5f) * rect.Height);
					PointFloat rotatedOffset = MathRoutines.Rotate(new PointFloat(offset.X, offset.Y), 
					                                       MathRoutines.DegreesAsRadians(angle));
                    rectCenter.X += (int)rotatedOffset.X;
                    rectCenter.Y -= (int)rotatedOffset.Y;
                    m_rdGDI.DrawBitmapFill(new PointFloat(0.5f, 0.5f).RDConv(), 
					                         rectCenter.RDConv(),
					                         size.ToRenderingType(),
                                             fill.m_bitmapFill, angle, borderInset);
				}
				else
				{
                 	PointFloat rectCenter = new PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
					m_rdGDI.DrawBitmapFill(rotationCenter.RDConv(),
					                     rectCenter.RDConv(),
					                     size.ToRenderingType(),
                                         fill.m_bitmapFill,
                                         angle, borderInset); 
				}
			    if (useClip)
			    {
			        m_rdGDI.SetClipRect(bitmapClip);
			    }
			}
		}


        /// <summary>
        /// Has an empty body, so calling it has no effect.
        /// </summary>
        private void PrepareXAxis(AxisX axis)
		{
			
		}

		/// <summary>
		/// Has an empty body, so calling it has no effect.
		/// </summary>
		private void CompleteXAxis(AxisX axis)
		{
		}

		/// <summary>
		/// Draws a one-pixel solid, mitered outline of the graph rectangle in the margin border
		/// colour. The eight points form four start-end pairs for the top, bottom, left and right
		/// sides. The right and bottom sides use -1 so that they stay inside the rectangle. The
		/// line style is disposed after drawing.
		/// </summary>
		private void DrawGraphBorder()
		{
		    LineStyle lineStyle = new LineStyle(null);
		    lineStyle.m_color = m_activeView.m_tbMarginBorder.anaba;
			lineStyle.m_dWidth = 1; 
			lineStyle.m_enumPattern = LinePattern.Solid;
			lineStyle.m_enumAntiAliasing = LineAntialias.None;
			lineStyle.m_lineState = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			
			PointFloat[] points = new PointFloat[] 
			{
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Right - 1, m_viewXY.m_drawRoundGraphRect.Top),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom - 1),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Right - 1, m_viewXY.m_drawRoundGraphRect.Bottom - 1),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Top),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Left, m_viewXY.m_drawRoundGraphRect.Bottom - 1),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Right - 1, m_viewXY.m_drawRoundGraphRect.Top),
				new PointFloat(m_viewXY.m_drawRoundGraphRect.Right - 1, m_viewXY.m_drawRoundGraphRect.Bottom - 1),
			};
		    m_rdGDI.DrawPrimitive(m_rdGDI.CreateLine(points.RDConv(), true, lineStyle, false), true);
            lineStyle.Dispose();
		}

		private void DrawGraphBackground()
		{
			// The graph fill is clipped to the inside graph rectangle through FillRectangle's
			// clipToGraph flag.
			FillRectangle(new RectangleRD(m_viewXY.m_drawRoundGraphRect.X, m_viewXY.m_drawRoundGraphRect.Y, m_viewXY.m_drawRoundGraphRect.Width, m_viewXY.m_drawRoundGraphRect.Height), m_viewXY.m_fillGraph, true);
		}

		/// <summary>
		/// Fills the whole control when a background fill is set. For printing, the graphics
		/// transform is reset and m_rectForVectorPrint is filled. Afterwards the transform and
		/// m_drawRoundGraphRectInside are restored.
		/// </summary>
		private void DrawChartBackground()
		{
			if (m_fillBackground != null)
			{
				RectangleRD chartRect = new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH); 
				// The fill starts at -1 and is one pixel larger than the client, so client 800x600
				// gives (-1, -1, 801, 601).
				RectangleRD fillRect = new RectangleRD(-1, -1, (int)(chartRect.Width + 1), (int)(chartRect.Height + 1));
				RectangleRD savedGraphRect = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, m_viewXY.m_drawRoundGraphRectInside.Y, m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);
				if (m_destinationGDI == ElvaRo.Common.InternalEnums.Destination.Print)
				{
					System.Drawing.Drawing2D.Matrix transform = m_rdGDI.m_graphics.Transform;
					m_rdGDI.m_graphics.ResetTransform();
					FillRectangle(m_rectForVectorPrint, m_fillBackground, false);
					m_rdGDI.m_graphics.Transform = transform;
				}
				else
				{
					FillRectangle(fillRect, m_fillBackground, false);
				}
				m_viewXY.m_drawRoundGraphRectInside = savedGraphRect;
			}
		}

		/// <summary>
		/// Fills a rectangle without rotation, about its centre. It returns on a null renderer, a
		/// null fill or the None style. With clipToGraph, the clip is set to the inside graph
		/// rectangle and the previous clip is restored afterwards.
		/// </summary>
		private void FillRectangle(RectangleRD rect, Fill fill, bool clipToGraph)
		{
			if (m_rdGDI == null || fill == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}
			RectangleRD previousClip = GDIRectFEmpty;
			if (clipToGraph)
			{
				previousClip = m_rdGDI.GetClipRect();
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
			}
			PointFloat center = new PointFloat(0.5f, 0.5f);
			RenderFill(rect, center, 0, fill, true);
			if (clipToGraph)
			{
				m_rdGDI.SetClipRect(previousClip);
			}
		}

		/// <summary>
		/// The brush centre is moved the same way as a bitmap with Unchanged layout. Solid
		/// passes m_color as both colours, which gives a single-colour brush.
		/// </summary>
		private void RenderFill(RectangleRD rect, PointFloat rotationCenter, double angle, Fill fill, bool rotated)
		{
			PointFloat rectCenter = new PointFloat(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
			float width = rect.Width;
			float height = rect.Height;
			PointFloat anchor = rotationCenter;
			// The offset of the rotation centre from the middle is in pixels. For example, (0,
			// 0.5) on a width of 100 gives (50, 0).
			PointFloat offset = new PointFloat((0.5f - rotationCenter.X) * width, (rotationCenter.Y - 0.5f) * height);
			PointFloat rotatedOffset = MathRoutines.Rotate(new PointFloat(offset.X, offset.Y),
			                                       -MathRoutines.DegreesAsRadians(-angle));
			// The rotated offset is truncated to whole pixels before it moves the centre, and Y is
			// subtracted because pixel Y grows downward.
			rectCenter.X += (int)rotatedOffset.X;
			rectCenter.Y -= (int)rotatedOffset.Y;
			PointFloat gradientCenter = new PointFloat(0.5f, 0.5f);
			RenderPrimitive brush = null;
			double gradientDirection = fill.m_dGradientDirection % 360;
			// Both angles are reduced modulo 360 and added. For example, angle 30 with gradient
			// 400 gives 30 + 40 = 70.
			double totalDirection = (angle % 360 + gradientDirection) % 360;
			if (rotated)
			{
				// Right-angle rotations about the middle use the rectangle overload, which takes
				// the combined direction. Other cases use the centre-based overload, which takes
				// no gradient direction.
				if (angle % 90 == 0 && anchor.X == 0.5 && anchor.Y == 0.5)
				{
					brush = m_rdGDI.CreateRectangle(rect, angle, fill.m_color, fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient, totalDirection);
				}
				else
				{
					brush = m_rdGDI.CreateRectangle(gradientCenter.ToRenderingType(), rectCenter.ToRenderingType(), width, height, (float)angle, fill.m_color, fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient);
				}
			}
			else
			{
				// Unrotated fills pass angle 0, yet the direction still includes the angle.
				brush = m_rdGDI.CreateRectangle(rect, 0, fill.m_color, fill.m_enumGradientFillType == GradientFill.Solid ? fill.m_color : fill.m_colorGradient, totalDirection);
			}
			m_rdGDI.DrawPrimitive(brush, true);
		}

		
		/// <summary>
		/// Draws every legend box by index after AlignMarginLegendBoxes has laid them out. It
		/// returns early when the list is empty or no box is visible. Afterwards it restores
		/// m_drawRoundGraphRectInside and resets the clip to GDIRectFEmpty.
		/// </summary>
		private void DrawLegendBoxes()
		{
			if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1 || m_rdGDI == null)
			{
				return;
			}
			bool anyVisible = false;
			if (m_viewXY.m_listLegendBoxes != null)
			{
				foreach (LegendBoxXY legendBox in m_viewXY.m_listLegendBoxes)
				{
					if (legendBox.m_bVisible)
					{
						anyVisible = true;
						break;	
					}
				}
			}
			if (!anyVisible)
			{
				return;
			}
			RectangleRD savedGraphRect = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.X, m_viewXY.m_drawRoundGraphRectInside.Y, m_viewXY.m_drawRoundGraphRectInside.Width, m_viewXY.m_drawRoundGraphRectInside.Height);
			AlignMarginLegendBoxes();
			for (int index = 0; index < m_viewXY.m_listLegendBoxes.Count; index++)
			{
				DrawLegendBoxGDI(index);
			}
			m_viewXY.m_drawRoundGraphRectInside = savedGraphRect;
			m_rdGDI.SetClipRect(GDIRectFEmpty);
		}
    }
}
