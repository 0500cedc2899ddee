/*
 * Part of the chart control that measures and draws pieces around the XY graph: tick lengths,
 * X-axis scale-break gaps, the label step that keeps X labels from overlapping, and the batched
 * text items for X and Y axis titles. Drawing code changes the clip rectangle of the renderer m_rd
 * and restores it before returning. The two title builders share GetDataPositionedTitleLocation
 * for titles dragged by the user, and add each title's shadow items to the list ahead of the text
 * item itself. The last two methods copy palette steps into the renderer's current effect and
 * commit them only after every step and the step count are set.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
#pragma warning disable CA1416

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Returns how many pixels the ticks reach from the axis line. With custom ticks enabled
		/// and requested, the longest custom tick wins outright. Otherwise a null or hidden style
		/// gives 0, Far counts the full length, Center half of it, and Near counts the full length
		/// only when countNearAlignment is set.
		/// </summary>
		private int GetTickLength(AxisBase axis, AxisTickStyle tickStyle, bool countNearAlignment, bool useCustomTicks)
		{
			int length = 0;
			// Custom ticks enabled but useCustomTicks false falls through to the tick style below.
			if (axis.m_bCustomTicksEnabled)
			{
				if (useCustomTicks)
				{
					return axis.GetCustomAxisMaxTickLength();
				}
			}
			if ((tickStyle != null) && tickStyle.m_bVisible)
			{
				if (tickStyle.m_enumAlignment == Alignment.Far)
				{
					length = tickStyle.m_iLineLength;
				}
				else if (tickStyle.m_enumAlignment == Alignment.Center)
				{
					// Integer division, so a line length of 7 counts as 3.
					length = tickStyle.m_iLineLength / 2;
				}
				else if (countNearAlignment)
				{
					length = tickStyle.m_iLineLength;
				}
				else
				{
					length = 0;
				}
			}
			return length;
		}

		/// <summary>
		/// Draws one scale-break gap across the graph height. With no segment, the gap runs from
		/// the graph edge (the right edge when reversed) to the pixel of the break's end value. For
		/// example, with natrb.X 50 and the end mapping to 120, the gap is 70 and runs from 50 to
		/// 120. With a segment, m_dGap pixels sit just past the segment's right edge, or just
		/// before its left edge when reversed.
		/// </summary>
		private void DrawScaleBreakX(AxisX axis, Lcal segment, ScaleBreak scaleBreak)
		{
			float top = this.m_viewXY.natrb.Y;
			float bottom = this.m_viewXY.natrb.Bottom;
			float left = 0f;
			float right = 0f;
			float gap = (float)scaleBreak.m_dGap;
			RectangleRD oldClip = this.m_rd.GetClipRect();
			// The whole drawing is clipped to this rectangle, and oldClip is put back at the end.
			RectangleRD clip = new RectangleRD((float)this.lmtde, 0f, (float)(this.lmtct - this.lmtde - this.lmtdf - 2), (float)this.lmtcs);
			this.m_rd.SetClipRect(clip);
			if (segment == null)
			{
				if (axis.m_bReversed)
				{
					right = this.m_viewXY.natrb.Right - 1f;
					gap = (float)((double)right - axis.xqrne(scaleBreak.m_dEnd, false, null));
					left = right - gap;
				}
				else
				{
					left = this.m_viewXY.natrb.X;
					gap = (float)(axis.xqrne(scaleBreak.m_dEnd, false, null) - (double)left);
					right = left + gap;
				}
			}
			else if (axis.m_bReversed)
			{
				left = segment.oqoit.Left - gap;
				right = segment.oqoit.Left;
			}
			else
			{
				left = segment.oqoit.Right;
				// One pixel less than m_dGap when the gap starts at a segment's right edge.
				gap -= 1f;
				right = left + gap;
			}
			if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
			{
				RectangleRD fillRect = default(RectangleRD);
				fillRect.X = left;
				fillRect.Width = gap;
				fillRect.Y = this.m_viewXY.natrb.Y;
				fillRect.Height = this.m_viewXY.natrb.Height - 1f;
				// A zero or negative width, such as a break end left of the graph edge, draws
				// nothing.
				if (fillRect.Width > 0f)
				{
					this.ibivn(fillRect, scaleBreak.m_fill, true, clip, false, false);
				}
			}
			else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
			{
				float spacing = (float)scaleBreak.m_dDiagonalLineSpacing;
				// Starting m_dGap above the top lets the first slanted line still cover the upper
				// corner of the gap. With top 10, bottom 110 and spacing 10, lineY starts at -10
				// when m_dGap is 20, giving (120/10+1)=13 lines, or 26 points.
				float lineY = (float)((double)top - scaleBreak.m_dGap);
				ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[(int)((bottom - lineY) / spacing + 1f) * 2];
				if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
				{
					// For upward lines the start is moved down by gap, because each line then ends
					// gap pixels above where it starts.
					lineY += gap;
				}
				for (int i = 0; i < points.Length / 2; i++)
				{
					points[i * 2].X = left;
					points[i * 2].Y = lineY;
					points[i * 2 + 1].X = right;
					if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
					{
						points[i * 2 + 1].Y = lineY + gap;
					}
					else
					{
						points[i * 2 + 1].Y = lineY - gap;
					}
					lineY += spacing;
				}
				DrawData line = this.m_rd.MakeLineDrawData(points, true, (float)scaleBreak.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(scaleBreak.m_lineStyle.m_enumPattern), scaleBreak.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.natjm, scaleBreak.m_lineStyle.natjn, false, false, true);
				// The line clip is limited to the graph's horizontal extent, so lines cannot spill
				// over the margins.
				if (this.m_viewXY.natrb.Right < right)
				{
					right = this.m_viewXY.natrb.Right;
				}
				if (left < this.m_viewXY.natrb.Left)
				{
					left = this.m_viewXY.natrb.Left;
				}
				if (left < right)
				{
					RectangleRD lineClip = this.m_rd.GetClipRect();
					this.m_rd.SetClipRect(new RectangleRD(left, top, right - left, bottom - top - 1f));
					this.m_rd.DrawWithDrawData(line);
					this.m_rd.SetClipRect(lineClip);
				}
				// The draw data is released whether or not the lines were drawn.
				DrawData.DisposeAndNull(ref line);
			}
			else if (scaleBreak.m_style != AxisRangeGapStyle.None)
			{
				// Any other style besides None is only reported as an informational message, and
				// nothing is drawn for it.
				this.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(gtbbp.ljpln(85830), scaleBreak.m_style), "", false, null);
			}
			this.m_rd.SetClipRect(oldClip);
		}

		/// <summary>
		/// Measures every label that will be shown, and returns every how-many-th value should get
		/// a label. Widths are the text size projected onto the horizontal at m_dLabelsAngle. The
		/// end-value label overwrites the caller's maxLabelLength and maxLabelWidth. Later labels
		/// only raise them, so when end labels are hidden the caller's values act as the starting
		/// floor.
		/// </summary>
		private int GetXLabelsStep(AxisX axis, double rangeStart, double rangeEnd, string valueFormat, string formatString, double[] values, int valueCount, SharedFont font, dgjsu measureText, ref int maxLabelLength, ref int maxLabelWidth)
		{
			int step = 1;
			string label = axis.m_bEndPointLabelsVisible ? axis.FormatAxisValue(rangeEnd, formatString, valueFormat, true) : string.Empty;
			bool hasLabels = false;
			bool checkOverlap = true;
			Vector2 axisAngle = new Vector2(1f, 0f);
			if (!string.IsNullOrEmpty(label))
			{
				maxLabelLength = label.Length;
				maxLabelWidth = (int)Math.Ceiling(Tools3D.MaxProjectedExtent(measureText(label, font), axis.m_dLabelsAngle, axisAngle));
				hasLabels = true;
			}
			label = (axis.m_bEndPointLabelsVisible ? axis.FormatAxisValue(rangeStart, formatString, valueFormat, true) : string.Empty);
			if (!string.IsNullOrEmpty(label))
			{
				maxLabelLength = Math.Max(maxLabelLength, label.Length);
				maxLabelWidth = Math.Max(maxLabelWidth, (int)Math.Ceiling(Tools3D.MaxProjectedExtent(measureText(label, font), axis.m_dLabelsAngle, axisAngle)));
				hasLabels = true;
			}
			for (int i = 0; i < valueCount; i++)
			{
				double dValue = values[i];
				label = axis.FormatAxisValue(dValue, formatString, valueFormat, true);
				if (!string.IsNullOrEmpty(label))
				{
					if (maxLabelLength < label.Length)
					{
						maxLabelLength = label.Length;
					}
					int width = (int)Math.Ceiling(Tools3D.MaxProjectedExtent(measureText(label, font), axis.m_dLabelsAngle, axisAngle));
					if (maxLabelWidth < width)
					{
						maxLabelWidth = width;
					}
					hasLabels = true;
				}
			}
			if (checkOverlap & hasLabels)
			{
				// Example: ibitf() 398 and widest label 50 give (398+2)/50 = 8 labels that fit.
				// With 20 values the step is 20/8+1 = 3.
				int fitCount = (this.ibitf() + 2) / maxLabelWidth;
				if (fitCount < 1)
				{
					fitCount = 1;
				}
				if (fitCount < valueCount)
				{
					step = valueCount / fitCount + 1;
				}
			}
			return step;
		}

		/// <summary>
		/// Builds the text item for an X-axis title and returns it. Vertically the title sits below
		/// the axis line (Bottom), on it (Center) or above it (anything else), in each case
		/// m_iDistanceFromAxis+1 pixels away. An outer border pushes it further out by the border
		/// width when includeBorder is set.
		/// </summary>
		private BatchTextDrawItem CreateXAxisTitleItem(AxisX axis, AxisXTitle title, float axisPosition, ref List<BatchTextDrawItem> items, bool useDataPosition, bool includeBorder = false)
		{
			float y;
			int x;
			Alignment align;
			if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
			{
				y = axisPosition + title.m_iDistanceFromAxis + 1f;
				align = Alignment.Far;
				if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
				{
					y += (float)title.m_border.m_dWidth;
				}
			}
			else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
			{
				y = axisPosition;
				align = Alignment.Center;
			}
			else
			{
				y = axisPosition - title.m_iDistanceFromAxis - 1f;
				align = Alignment.Near;
				if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
				{
					y -= (float)title.m_border.m_dWidth;
				}
			}
			Alignment horizAlign;
			if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
			{
				x = this.m_viewXY.m_iMarginLeft + 1;
				horizAlign = Alignment.Far;
				if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
				{
					x += (int)title.m_border.m_dWidth;
				}
			}
			else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
			{
				// Midpoint between the left and right margins. For example, margins 60 and 40 with
				// lmtct 800 give (60+800-40)/2 = 410.
				x = (this.m_viewXY.m_iMarginLeft + this.lmtct - this.m_viewXY.m_iMarginRight) / 2;
				horizAlign = Alignment.Center;
			}
			else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
			{
				x = this.lmtct - this.m_viewXY.m_iMarginRight - 1;
				horizAlign = Alignment.Near;
				if (includeBorder && title.m_border != null && title.m_border.m_style == BorderType.Outer)
				{
					x -= (int)title.m_border.m_dWidth;
				}
			}
			else
			{
				// Any other horizontal setting places the title at the pixel of m_dAlignToValue on
				// this axis.
				x = (int)axis.xqrne(title.m_dAlignToValue, false, null);
				horizAlign = Alignment.Center;
			}
			PointFloat pointFloat = new PointFloat(x, MathRoutines.RoundToInt(y));
			if (title.m_bDraggedByUser)
			{
				if (useDataPosition)
				{
					pointFloat = this.GetDataPositionedTitleLocation(title, ref align, ref horizAlign);
				}
				else
				{
					pointFloat = this.GetDataPositionedTitleLocation(title, ref align, ref horizAlign);
				}
			}
			// Converts the title's pixel position back to axis values and stores them in
			// m_dragValue. X is read at the centre of m_rectDraw. Missing axes fall back to the
			// first axis in each list.
			if (useDataPosition)
			{
				AxisX axisX = title.m_axisX;
				AxisY axisY = title.m_axisY;
				if (axisX == null)
				{
					axisX = ((this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes[0] : null);
				}
				if (axisY == null)
				{
					axisY = ((this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes[0] : null);
				}
				axisX.xqrnh((int)(pointFloat.X + title.m_rectDraw.Width / 2f), out double dValue, false);
				axisY.faoyy(pointFloat.Y, out double dValue2);
				title.m_dragValue = new PointDouble2D(dValue, dValue2);
			}
			BatchTextDrawItem textItem = new BatchTextDrawItem(title, title, title.m_strTitleText, pointFloat.PointToPointRD(), title.m_font, title.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizAlign, (ElvaRo.RenderingDefinitions.Alignment)align, title.m_dAngle, ref title.m_rectText);
			// A highlighted title is drawn in the colour from ibivs instead of its own colour.
			if (title == this.m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem && title.m_mouseHighlight != Highlight.None)
			{
				textItem.m_color = this.ibivs(title);
			}
			items.AddRange(title.m_shadow.CreateShadowStackItems(textItem));
			items.Add(textItem);
			return textItem;
		}

		/// <summary>
		/// Builds the text item for a Y-axis title. The vertical position comes from the passed top
		/// and bottom, or from the axis pixel of m_dAlignToValue. The horizontal position is
		/// m_iDistanceFromAxis left of, on, or right of axisPosition.
		/// </summary>
		private BatchTextDrawItem CreateYAxisTitleItem(AxisY axis, AxisYTitle title, int axisPosition, float top, float bottom, ref List<BatchTextDrawItem> items, ref List<BatchTextDrawItem> positionedItems, bool useDataPosition)
		{
			float y;
			Alignment align;
			if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
			{
				y = top;
				align = Alignment.Far;
			}
			else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
			{
				y = (top + bottom) / 2f;
				align = Alignment.Center;
			}
			else if (title.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
			{
				y = bottom;
				align = Alignment.Near;
			}
			else
			{
				y = axis.faozf(title.m_dAlignToValue);
				align = Alignment.Center;
			}
			Alignment alignment;
			int x;
			if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
			{
				x = axisPosition - title.m_iDistanceFromAxis;
				alignment = Alignment.Near;
			}
			else if (title.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
			{
				x = axisPosition;
				alignment = Alignment.Center;
			}
			else
			{
				x = axisPosition + title.m_iDistanceFromAxis;
				alignment = Alignment.Far;
			}
			PointFloat pointFloat = new PointFloat(x, MathRoutines.RoundToInt(y));
			if (title.m_bDraggedByUser)
			{
				if (useDataPosition)
				{
					pointFloat = this.GetDataPositionedTitleLocation(title, ref align, ref alignment);
				}
				else
				{
					// The text is measured first so that GetDataPositionedTitleLocation can use
					// its width to centre the title.
					title.m_rectText = this.lmtgt(title.m_strTitleText, title.m_font);
					pointFloat = this.GetDataPositionedTitleLocation(title, ref align, ref alignment);
				}
			}
			if (useDataPosition)
			{
				AxisX axisX = title.m_axisX;
				AxisY axisY = axis;
				if (axisX == null)
				{
					axisX = ((this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes[0] : null);
				}
				if (axisY == null)
				{
					axisY = ((this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes[0] : null);
				}
				// Unlike the X title, X is read at the anchor point itself, not at the centre of
				// the text.
				axisX.xqrnh((int)pointFloat.X, out double dValue, false);
				axisY.faoyy(pointFloat.Y, out double dValue2);
				title.m_dragValue = new PointDouble2D(dValue, dValue2);
			}
			BatchTextDrawItem textItem = new BatchTextDrawItem(axis, title, title.m_strTitleText, pointFloat.PointToPointRD(), title.m_font, title.m_color, (ElvaRo.RenderingDefinitions.Alignment)alignment, (ElvaRo.RenderingDefinitions.Alignment)align, title.m_dAngle, ref title.m_rectText);
			// Data-positioned items are also collected separately; the others get their measured
			// text rectangle here.
			if (useDataPosition)
			{
				positionedItems.Add(textItem);
			}
			else
			{
				textItem.m_rectFTextMeasured = this.lmtgt(title.m_strTitleText, title.m_font);
			}
			items.AddRange(title.m_shadow.CreateShadowStackItems(textItem));
			items.Add(textItem);
			return textItem;
		}

		/// <summary>
		/// Places a dragged title and forces the vertical alignment to Center. By default the point
		/// is the drag start plus the mouse offset. When m_dragValue holds a value, y comes from
		/// the Y axis. X stays in the left or right margin at the same ratio when dragged there.
		/// Inside the graph, a series title follows its series' X axis value. The point is shifted
		/// left by half the text width, so the text is centred on it.
		/// </summary>
		private PointFloat GetDataPositionedTitleLocation(BorderedFilledTitle title, ref Alignment vertAlign, ref Alignment horizAlign)
		{
			vertAlign = Alignment.Center;
			PointFloat result = new PointFloat(title.m_iStartItemPaddleXPos + title.m_iMouseXDiffer, title.m_iStartItemPaddleYPos + title.m_iMouseYDiffer);
			if (!ChartTools.IsNaN(title.m_dragValue.m_X))
			{
				AxisX axisX = title.m_axisX;
				AxisY axisY = title.m_axisY;
				bool isSeriesTitle = false;
				float x = title.m_iStartItemPaddleXPos + title.m_iMouseXDiffer;
				float y = title.m_iStartItemPaddleYPos + title.m_iMouseYDiffer;
				// A title owned by a series uses that series' own axes instead of the title's.
				if (title.m_Parent is SeriesBaseXY)
				{
					SeriesBaseXY seriesBaseXY = title.m_Parent as SeriesBaseXY;
					axisX = seriesBaseXY.natkp;
					axisY = seriesBaseXY.natkq;
					isSeriesTitle = true;
				}
				if (axisY != null)
				{
					y = axisY.faozf(title.m_dragValue.m_Y);
				}
				// Remembers where y falls as a ratio of the height above the bottom margin.
				title.m_fMouseYRatioOutsideGraph = y / (float)(this.lmtcs - this.m_viewXY.m_iMarginBottom);
				if (axisX == null && this.m_viewXY.m_listXAxes != null && this.m_viewXY.m_listXAxes.Count > 0)
				{
					axisX = this.m_viewXY.m_listXAxes[0];
				}
				title.m_bMouseXAtLeftOfGraph = false;
				title.m_bMouseXAtRightOfGraph = false;
				if (x < (float)this.m_viewXY.m_iMarginLeft)
				{
					title.m_fMouseXRatioOutsideGraph = x / (float)this.m_viewXY.m_iMarginLeft;
					title.m_bMouseXAtLeftOfGraph = true;
					// The ratio times marginLeft gives x back, so this is x minus half the text
					// width.
					result = new PointFloat(title.m_fMouseXRatioOutsideGraph * (float)this.m_viewXY.m_iMarginLeft - title.m_rectText.Width / 2f, y);
				}
				else if ((float)(this.lmtct - this.m_viewXY.m_iMarginRight) < x)
				{
					float distance = x - (float)this.lmtct + (float)this.m_viewXY.m_iMarginRight;
					title.m_fMouseXRatioOutsideGraph = distance / (float)this.m_viewXY.m_iMarginRight;
					title.m_bMouseXAtRightOfGraph = true;
					result = new PointFloat((float)(this.lmtct - this.m_viewXY.m_iMarginRight) + title.m_fMouseXRatioOutsideGraph * (float)this.m_viewXY.m_iMarginRight - title.m_rectText.Width / 2f, y);
				}
				else if (isSeriesTitle)
				{
					result = new PointFloat(axisX.xqrne(title.m_dragValue.m_X, false, null) - title.m_rectText.Width / 2f, y);
				}
				else
				{
					result = new PointFloat(x - title.m_rectText.Width / 2f, y);
				}
			}
			// Rotated text is anchored at its centre, so the half-width shift is undone. For
			// example, 45 % 360 = 45 gives Center, while 360 and -360 give 0 and stay Far.
			if (title.m_dAngle % 360.0 != 0.0)
			{
				result.X += title.m_rectText.Width / 2f;
				horizAlign = Alignment.Center;
			}
			else
			{
				horizAlign = Alignment.Far;
			}
			// natzm and natzn are added last, after every other placement step.
			result.X += title.natzm;
			result.Y += title.natzn;
			return result;
		}

		/// <summary>
		/// Pushes each palette step's upper value and colour into indexed parameters of the current
		/// effect, then the step count, then commits. The sorted steps are rebuilt first when their
		/// count differs from m_listSteps, where a null list counts as 0.
		/// </summary>
		private void SetPaletteShaderValues(ValueRangePalette palette, bool halfTransparent)
		{
			int stepCount = 0;
			if (palette.m_listSortedScaledPaletteSteps.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
			{
				palette.UpdateStepsActual();
			}
			for (int count = palette.m_listSortedScaledPaletteSteps.Count, i = 0; i < count; i++)
			{
				this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(85648) + i.ToString() + gtbbp.ljpln(85645), (float)palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
				ColorRD value = palette.m_listSortedScaledPaletteSteps[i].m_colorRD;
				if (halfTransparent)
				{
					// Halving the alpha uses integer division, so 255 becomes 127.
					value = ColorRD.FromArgb(value.A / 2, (int)value.R, (int)value.G, (int)value.B);
				}
				this.m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(85747) + i.ToString() + gtbbp.ljpln(85645), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(value));
				stepCount++;
			}
			this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(85737), stepCount);
			this.m_rd.CurrentEffectCommitChanges();
		}

		/// <summary>
		/// Same upload for the wireframe palette, but only for WireframePalettedByValue; other
		/// wireframe types set and commit nothing. Unlike SetPaletteShaderValues, the sorted steps
		/// are not rebuilt here, so they are used as they stand.
		/// </summary>
		private void SetWireframePaletteShaderValues(IntensitySeriesBase series)
		{
			int stepCount = 0;
			bool palettedByValue = false;
			if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
			{
				palettedByValue = true;
			}
			if (palettedByValue)
			{
				for (int count = series.m_palette.m_listSortedScaledPaletteSteps.Count, i = 0; i < count; i++)
				{
					this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(85702) + i.ToString() + gtbbp.ljpln(85539), (float)series.m_palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
					this.m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(85537) + i.ToString() + gtbbp.ljpln(85539), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_palette.m_listSortedScaledPaletteSteps[i].m_colorRD));
					stepCount++;
				}
				this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(85535), stepCount);
				this.m_rd.CurrentEffectCommitChanges();
			}
		}
	}
}
