/*
 * Renders parts of the chart's XY view by turning the view's margins, axes and object settings
 * into drawing calls on m_rdGDI. CalculateTitlePosition places a bordered title either from its
 * drag start and offset or, when a locked value position is set, by converting axis values to
 * pixels. ExtendLinesToGraphArea stretches pairs of points to the graph's margins. RenderMiniScale
 * works out rounded scale steps, draws the scale bars and queues their labels into a list supplied
 * by the caller. It draws the label backgrounds through RenderBorderedFill, which, like RenderFill
 * and the background and graph-fill routines, ends in RenderFillBrush. Clip rectangles are saved
 * before clipped drawing and set back afterwards, and m_viewXY.rblup is saved and put back around
 * the background and legend passes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.EventMarkers;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region "Internal Routines"
		#pragma warning disable 1591

		#region "Conversions"
		private PointFloat CalculateTitlePosition(BorderedFilledTitle title, ref Alignment horizontalAlignment, ref Alignment verticalAlignment)
		{
			horizontalAlignment = Alignment.Center;
			// This starting point is returned unchanged, apart from the rotation shift below, when
			// the locked X value is NaN.
			PointFloat alignment = new PointFloat(title.m_itemDragStartX + title.m_itemDragOffsetX, title.m_itemDragStartY + title.m_itemDragOffsetY); // result unit
			// A non-NaN locked X value switches placement to axis conversion, so the drag-based
			// point above is discarded.
			if (!ChartTools.IsNaN(title.m_pointLockedValuePosition.X))
			{

				// vertical position
				float axisXPos = (this.rbixc - this.m_viewXY.m_iMarginBottom) * title._itemDragOffsetY0; // pixels
				// get the first axis
                AxisX axis = null;
                // The view's first X axis is the fallback, and it stays null when the list is
                // empty.
                if (this.m_viewXY.m_listXAxes != null && this.m_viewXY.m_listXAxes.Count > 0)
				{
                    axis = this.m_viewXY.m_listXAxes[0];

				}

				bool is_axis_locked = false;

				// For a series parent, the series' own axes take priority. If either axis is
				// missing, the method returns a zero point and the title gets no real position.
				if (title.m_Parent is SeriesBaseXY)
				{
					SeriesBaseXY sb = title.m_Parent as SeriesBaseXY;
					// get x axis
					if (sb.m_axisX != null)
					{
						axis = sb.m_axisX;
					}
					if (axis == null)
					{
						return new PointFloat();
					}
					//get y axis
					if (sb.m_axisY != null)
					{
						// Y comes from the locked Y value through the series' Y axis.
						axisXPos = sb.m_axisY.ValueToCoordNonDPI(title.m_pointLockedValuePosition.Y);
					}
					else
					{
						return new PointFloat();
					}

					// Only SeriesTitle and PolygonSeriesTitle carry the lock flag; any other
					// series title keeps is_axis_locked false.
					if (title is SeriesTitle) {
						is_axis_locked = (title as SeriesTitle).m_bLockAutoPosition;
					}

                    else if (title is PolygonSeriesTitle)
                    {
                        is_axis_locked = (title as PolygonSeriesTitle).m_bLockAutoPosition;
                    }

				}

				if (is_axis_locked)
				{
					// A locked title is centred on the locked X value: if the value maps to 300 px
					// and the text is 40 px wide, X is 280.
					alignment = new PointFloat(axis.ValueToCoordPx(title.m_pointLockedValuePosition.X, false,null) - title.m_rectTextMeasured.Width / 2f, axisXPos);
				}

				else if (title.m_bMouseXAtLeftOfGraph)
				{
					// In the left margin, X is a fraction of the left margin width: 0.5 × 60 −
					// 40/2 gives 10.
					alignment = new PointFloat(title._itemDragOffsetX0 * this.m_viewXY.m_iMarginLeft - title.m_rectTextMeasured.Width / 2f, axisXPos);
				}
				else if (title.m_bMouseXAtRightOfGraph)
				{
					// In the right margin, X starts at rbixd minus the right margin and adds
					// _itemDragOffsetX0 times that margin's width, then subtracts half the text
					// width.
					alignment = new PointFloat(this.rbixd - this.m_viewXY.m_iMarginRight + title._itemDragOffsetX0 * this.m_viewXY.m_iMarginRight - title.m_rectTextMeasured.Width / 2f, axisXPos);
				}
				else
				{
                    // In this branch Y is recomputed from the view's first Y axis. This overrides
                    // any Y taken from the series axis above.
                    if(this.m_viewXY.m_listYAxes != null && m_viewXY.m_listYAxes.Count > 0)
					{
                        axisXPos = m_viewXY.m_listYAxes[0].ValueToCoordNonDPI(title.m_pointLockedValuePosition.Y);
					}
					alignment = new PointFloat(axis.ValueToCoordPx(title.m_pointLockedValuePosition.X, false,null) - title.m_rectTextMeasured.Width / 2f, axisXPos);

				}
			}
			// Any angle that is not a multiple of 360 moves the point right by half the text width
			// and centres it vertically. An angle of 90 therefore gives Center, and 0 or 720 gives
			// Far.
			if (title.m_dAngle % 360.0 != 0.0)
			{
				alignment.X += (float)(title.m_rectTextMeasured.Width / 2f);
				verticalAlignment = Alignment.Center;
			}
			else
			{
				verticalAlignment = Alignment.Far;
			}

			// rbixa is incremented once per call while the title is in the Drag state.
			if (title.m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				this.rbixa++;
			}
			return alignment;
		}

		/// <summary>
		/// Treats the input as start/end pairs and keeps only each point's across-line coordinate.
		/// The along-line coordinate is replaced by the margin edges, so every line spans the graph
		/// area.
		/// </summary>
		private PointFloat[] ExtendLinesToGraphArea(PointFloat[] points, bool vertical)
		{
			if (points == null)
			{
				return null;
			}
			int pointCount = points.Length;
			float lineStart = 0f; // pixel at the start of grid line
			float lineEnd = 0f; // pixel at the end of grid line
			if (vertical)
			{
				lineStart = this.m_viewXY.m_iMarginTop;
				lineEnd = this.rbixc - this.m_viewXY.m_iMarginBottom;
			}
			else
			{
				lineStart = this.m_viewXY.m_iMarginLeft;
				lineEnd = this.rbixd - this.m_viewXY.m_iMarginRight;
			}

			// An odd count drops the last point, so 5 points give 2 lines and 4 output points.
			// Fewer than 2 points leave the result null.
			int lineCount = pointCount / 2;
			PointFloat[] result = null;
			if (lineCount != 0)
			{
				result = new PointFloat[lineCount * 2];
				int index = 0;
				for (int i = 0; i < lineCount * 2; i += 2)
				{
					if (vertical)
					{
						// Each end keeps its own X, so a pair with two different X values yields a
						// slanted line rather than a vertical one.
						result[index].X = points[i].X;
						result[index++].Y = lineStart;
						result[index].X = points[i + 1].X;
						result[index++].Y = lineEnd;
					}
					else
					{
						result[index].X = lineStart;
						result[index++].Y = points[i].Y;
						result[index].X = lineEnd;
						result[index++].Y = points[i + 1].Y;
					}
				}
			}
			return result;
		}

		private void RenderMiniScale(ElvaRo.WPF.Charting.Axes.AxisY axisY, float top, float bottom, int offsetX, int offsetY, ref List<BatchTextDrawItem> labels)
		{
			// The X scale uses the view's first X axis, and the Y scale uses the axisY passed in.
			ElvaRo.WPF.Charting.Axes.AxisX axisX = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes[0] : null;

			// The step values are worked out only when a format string is still empty. Once both
			// format strings are set, the stored steps m_scaleLengthUX and m_scaleLengthUY are reused on later calls.
			if (string.IsNullOrEmpty(axisY.m_miniScale.m_unitsX) || string.IsNullOrEmpty(axisY.m_miniScale.m_unitsY))
			{
				// The raw X step is the value span of half the preferred width in pixels. Integer
				// division makes widths 100 and 101 both give 50 px.
				axisY.m_miniScale.m_scaleLengthX = m_viewXY.PixelRangeToValueRange(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth / 2, 0);
				axisY.m_miniScale.m_scaleLengthY = this.m_viewXY.PixelRangeToValueRange(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight / 2);
				// The Y span can come out negative depending on axis direction, so it is made
				// positive before rounding.
				if (axisY.m_miniScale.m_scaleLengthY < 0.0)
				{
					axisY.m_miniScale.m_scaleLengthY = -axisY.m_miniScale.m_scaleLengthY;
				}
				// Each span is rounded to the nearest value allowed by the Allow2 and Allow5
				// flags. The matching format string is written into m_unitsX or m_unitsY, and a
				// non-empty string is what skips this block later.
				axisY.m_miniScale.m_scaleLengthUX = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_scaleLengthX, out axisY.m_miniScale.m_unitsX, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
				axisY.m_miniScale.m_scaleLengthUY = ElvaRo.WPF.Charting.Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_scaleLengthY, out axisY.m_miniScale.m_unitsY, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
			}
			// The pixel size of each rounded step is the distance between the coordinates of the
			// step and of zero. For example, a step at 250 px and zero at 200 px gives 50; the
			// sign is dropped below.
			int scaleWidth = (int)(axisX.ValueToCoordPx(axisY.m_miniScale.m_scaleLengthUX) - axisX.ValueToCoordPx(0.0));
			int scaleHeight = (int)(axisY.ValueToCoordNonDPI(axisY.m_miniScale.m_scaleLengthUY) - axisY.ValueToCoordNonDPI(0.0));
			if (scaleWidth < 0)
			{
				scaleWidth = -scaleWidth;
			}
			if (scaleHeight < 0)
			{
				scaleHeight = -scaleHeight;
			}
			int scaleX = 0;
			float scaleY = 0f;
			// The alignment margins and offsets are used only when rbimf holds for the stored
			// position. Otherwise the scale is placed at the axis coordinate m_unitsXOnScreen or m_unitsYOnScreen.
			if (ChartTools.IsNaN(axisY.m_miniScale.m_unitsXOnScreen))
			{
				// Alignment places the scale between the left margin and rbixd minus the right
				// margin. Center uses the midpoint minus half the width: margins of 50, with rbixd
				// 700, give 350 + offset − width/2.
				if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					scaleX = this.m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.X;
				}
				else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					scaleX = (this.m_viewXY.m_iMarginLeft + this.rbixd - this.m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.X - scaleWidth / 2;
				}
				else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					scaleX = this.rbixd - this.m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.X - scaleWidth;
				}
				// offsetX is added only in the aligned case, not when the scale is pinned to an
				// axis value.
				scaleX += offsetX;
			}
			else
			{
				scaleX = (int)axisX.ValueToCoordPx(axisY.m_miniScale.m_unitsXOnScreen);
			}
			// Vertical placement works the same way but uses the top and bottom passed in instead
			// of the view margins.
			if (ChartTools.IsNaN(axisY.m_miniScale.m_unitsYOnScreen))
			{
				if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				{
					scaleY = top + axisY.m_miniScale.m_offset.Y;
				}
				else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				{
					scaleY = (top + bottom) / 2f + axisY.m_miniScale.m_offset.Y - scaleHeight / 2;
				}
				else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					scaleY = bottom + axisY.m_miniScale.m_offset.Y - scaleHeight;
				}
				scaleY += offsetY;
			}
			else
			{
				scaleY = axisY.ValueToCoordNonDPI(axisY.m_miniScale.m_unitsYOnScreen);
			}
			int lineWidth = 1;
			int tickGap = 2;
			// Ticks overhang the bar by tickGap on each side: a thickness of 4 gives ticks 8 px
			// long.
			int tickLength = axisY.m_miniScale.m_iThickness + 2 * tickGap;
			if (axisY.m_miniScale.m_bShowY)
			{
				// On a logarithmic Y axis only the vertical part is skipped, after posting a
				// message; the X part below still runs.
				if (axisY.m_scaleType == ScaleType.Logarithmic)
				{
					this.OnChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "AxesMiniScaleMiniScalesAreCurrentlyNotAvailableForLogarithmicAxes", "", false, null);
				}
				else
				{
					// The vertical bar leaves one line width for the top tick. Center direction
					// removes one more line width.
					int barLength = scaleHeight - lineWidth;
					if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
					{
						barLength -= lineWidth;
					}
					this.m_rdGDI.DrawRect(new RectangleRD(scaleX, scaleY + lineWidth, axisY.m_miniScale.m_iThickness, barLength), axisY.m_miniScale.m_color);
					// The tick is centred on the bar: with thickness 4 and tick length 8 it starts
					// at scaleX − 2.
					this.m_rdGDI.DrawRect(new RectangleRD((float)(scaleX - tickLength / 2 + axisY.m_miniScale.m_iThickness / 2), scaleY, (float)tickLength, (float)lineWidth), axisY.m_miniScale.m_color);
					// The bottom tick is a 2 px stub when the horizontal bar also meets it, and
					// full length when the X part is hidden or the direction is Center.
					int bottomTickWidth = tickGap;
					if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
					{
						bottomTickWidth = tickLength;
					}
					this.m_rdGDI.DrawRect(new RectangleRD((float)(scaleX - tickLength / 2 + axisY.m_miniScale.m_iThickness / 2), scaleY + (float)scaleHeight - (float)lineWidth, (float)bottomTickWidth, (float)lineWidth), axisY.m_miniScale.m_color);
					if (axisY.m_miniScale.m_labelY.m_bVisible)
					{
						// The label shows the rounded step formatted with m_unitsY, followed by
						// the Y axis unit title.
						string yLabelText = axisY.m_miniScale.m_scaleLengthUY.ToString(axisY.m_miniScale.m_unitsY) + " " + axisY.m_units.m_strTitleText;
						Alignment enumAlign = Alignment.Center;
						Alignment enumAlign2 = Alignment.Near;
						int yLabelPosX = scaleX - axisY.m_miniScale.m_labelY.m_iDistance;
						float yLabelPosY = 0f;
						// The label sits m_iDistance left of the bar. Near anchors it at the top
						// end with Far, Center at the middle, and Far at the bottom end with Near.
						if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
						{
							enumAlign = Alignment.Far;
							yLabelPosY = scaleY;
						}
						else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
						{
							enumAlign = Alignment.Center;
							yLabelPosY = scaleY + scaleHeight / 2;
						}
						else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
						{
							enumAlign = Alignment.Near;
							yLabelPosY = scaleY + scaleHeight;
						}
						SharedFont fontY = axisY.m_miniScale.m_labelY.m_font;
						BatchTextDrawItem item = new BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, yLabelText, new PointFloat(yLabelPosX, yLabelPosY).ToRenderingType(), fontY, axisY.m_miniScale.m_labelY.m_color, enumAlign2.ToRenderingType(), enumAlign.ToRenderingType(), axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.m_rectTextMeasured);

                        // Shadow items are queued ahead of the label itself. Text is only queued
                        // here, while the background below is drawn at once.
                        labels.AddRange(axisY.m_miniScale.m_labelY.m_shadow.MakeShadowBatchTextDrawItems(item));
						labels.Add(item);
						// The measured size is replaced after queuing, and the background
						// rectangle is centred on the anchor point that rbjol returns for the
						// item.
						axisY.m_miniScale.m_labelY.m_rectTextMeasured = this.rbjbe.Invoke(yLabelText, axisY.m_miniScale.m_labelY.m_font);
						PointFloat alignmentPosition = this.rbjol(item, this.rbjbe).ToChartType();
						RectangleRD rectangleRD = new RectangleRD(alignmentPosition.X - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width / 2f, alignmentPosition.Y - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height / 2f, axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height);
						this.RenderBorderedFill(rectangleRD, new PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth ,axisY.m_miniScale.m_labelY.m_border.m_color1, axisY.m_miniScale.m_labelY.m_border.m_color2);
					}
				}
			}
			if (axisY.m_miniScale.m_bShowX)
			{
				// For a logarithmic X axis the method posts a message and returns, after any Y
				// part has already been drawn.
				if (axisX.m_scaleType == ScaleType.Logarithmic)
				{
					this.OnChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "AxesMiniScaleMiniScalesAreCurrentlyNotAvailableForLogarithmicAxes", "", false, null);
					return;
				}
				float barY = scaleY;
				bool drawStartTick = true;
				// With scaleY 100, height 40 and thickness 4: Center (with Y shown) puts the bar
				// at 118, crossing the vertical bar without a start tick; Up puts it at 136;
				// otherwise it stays at 100.
				if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
				{
					barY = scaleY + scaleHeight / 2 - axisY.m_miniScale.m_iThickness / 2;
					drawStartTick = false;
				}
				else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Up)
				{
					barY = scaleY + scaleHeight - axisY.m_miniScale.m_iThickness;
				}
				// The bar starts after the vertical bar's thickness. Without the Y part it starts
				// one line width in, and its width loses two line widths.
				int barWidth = scaleWidth - axisY.m_miniScale.m_iThickness - lineWidth;
				int barX = scaleX + axisY.m_miniScale.m_iThickness;
				float startTickY = scaleY + scaleHeight;
				int startTickHeight = tickGap;
				if (!axisY.m_miniScale.m_bShowY)
				{
					barX = scaleX + lineWidth;
					barWidth = scaleWidth - 2 * lineWidth;
					// Without the Y part, the start tick is full length and centred on the bar
					// instead of a stub hanging below.
					startTickY = barY - tickLength / 2 + axisY.m_miniScale.m_iThickness / 2;
					startTickHeight = tickLength;
				}
				this.m_rdGDI.DrawRect(new RectangleRD(barX, barY, barWidth, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.m_color);
				if (drawStartTick)
				{
					this.m_rdGDI.DrawRect(new RectangleRD(scaleX, startTickY, lineWidth, startTickHeight), axisY.m_miniScale.m_color);
				}
				// The end tick sits at the right edge and is always full length, centred on the
				// bar.
				this.m_rdGDI.DrawRect(new RectangleRD((float)(scaleX + scaleWidth - lineWidth), barY - tickLength / 2 + axisY.m_miniScale.m_iThickness / 2, (float)lineWidth, (float)tickLength), axisY.m_miniScale.m_color);
				if (axisY.m_miniScale.m_labelX.m_bVisible)
				{
					string xLabelText = axisY.m_miniScale.m_scaleLengthUX.ToString(axisY.m_miniScale.m_unitsX) + " " + axisX.m_units.m_strTitleText;
					Alignment alignment = axisY.m_miniScale.m_labelX.m_enumAlign;
					Alignment enumAlign = Alignment.Center;
					int xLabelPosX = scaleX + scaleWidth / 2;
					float xLabelPosY = 0f;
					// Near puts the label m_iDistance above the bar, Center on the bar's middle,
					// and Far m_iDistance below. The same alignment is passed on as the item's
					// second alignment.
					if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
					{
						xLabelPosY = barY - axisY.m_miniScale.m_labelX.m_iDistance;
					}
					else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
					{
						xLabelPosY = barY + axisY.m_miniScale.m_iThickness / 2;
					}
					else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
					{
						xLabelPosY = barY + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
					}
					SharedFont fontX = axisY.m_miniScale.m_labelX.m_font;
					BatchTextDrawItem item2 = new BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, xLabelText, new PointFloat(xLabelPosX, xLabelPosY).ToRenderingType(), fontX, axisY.m_miniScale.m_labelX.m_color, enumAlign.ToRenderingType(), alignment.ToRenderingType(), axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.m_rectTextMeasured);

                    labels.AddRange(axisY.m_miniScale.m_labelX.m_shadow.MakeShadowBatchTextDrawItems(item2));
					labels.Add(item2);
					// The X label is measured with m_rdGDI.MeasureString, whereas the Y label uses
					// rbjbe.
					axisY.m_miniScale.m_labelX.m_rectTextMeasured = this.m_rdGDI.MeasureString(xLabelText, axisY.m_miniScale.m_labelX.m_font);
					PointFloat alignmentPosition2 = this.rbjol(item2, this.rbjbe).ToChartType();
					RectangleRD rectangleRD2 = new RectangleRD(alignmentPosition2.X - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width / 2f, alignmentPosition2.Y - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height / 2f, axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height);
					this.RenderBorderedFill(rectangleRD2, new PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth ,axisY.m_miniScale.m_labelX.m_border.m_color1, axisY.m_miniScale.m_labelX.m_border.m_color2);
				}
			}
		}

		// renderers: Canvas
		internal void RenderBorderedFill(RectangleRD rect, PointFloat origin, Fill fill, bool clip, RectangleRD clipRect, double angle, BorderType borderType, float borderWidth, ColorRD borderColor1, ColorRD borderColor2)
		{
			// Nothing is drawn without a renderer, or when there is no fill and no border of
			// positive width.
			if (this.m_rdGDI == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				if (borderType == BorderType.None || borderWidth <= 0f)
				{
					return;
				}
			}
			// previousClip starts as rbjgb and is replaced by the current clip only when clipping
			// is requested.
			RectangleRD previousClip = this.rbjgb;
			if (clip)
			{
				previousClip = this.m_rdGDI.GetClipRect();
				this.m_rdGDI.SetClipRect(clipRect);
			}
			// The fill is drawn before the border so that the border lies over it. The angle is
			// truncated to whole degrees for the fill.
			if (fill.m_enumStyle != RectFillStyle.None)
			{
				this.RenderFillBrush(rect, origin, (int)angle, fill, true);
			}
			// For an Inner border, any dimension under 1 px is raised to 1: a 0.5 × 20 rectangle
			// gives a 1 × 20 bitmap size.
			SizeFloat bitmapSize = new SizeFloat(rect.Width, rect.Height);
			if (borderType != BorderType.None && 0f < borderWidth)
			{
				this.m_rdGDI.DrawRotatedBorder(rect, origin.ToRenderingType(), angle, borderType.ToRenderingType(), borderWidth, borderColor1, borderColor2);
				if (borderType == BorderType.Inner)
				{
					if (rect.Width < 1f && rect.Height < 1f)
					{
						bitmapSize = new SizeFloat(1f, 1f);
					}
					else if (rect.Width < 1f)
					{
						bitmapSize = new SizeFloat(1f, rect.Height);
					}
					else if (rect.Height < 1f)
					{
						bitmapSize = new SizeFloat(rect.Width, 1f);
					}
				}
			}
			// The clip is reset before the bitmap step, so the texture handling below manages the
			// clip on its own.
			if (clip)
			{
				this.m_rdGDI.SetClipRect(previousClip);
			}
			// For clipped bitmap fills, the clip in force here is saved, previousClip is applied
			// for the texture draw, and the saved clip is put back afterwards.
			if (fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				RectangleRD currentClip = RectangleRD.Empty;
				if (clip)
				{
					currentClip = this.m_rdGDI.GetClipRect();
					this.m_rdGDI.SetClipRect(previousClip);
				}
				float inset = 0f;
				// With an Inner border, the texture is inset by the border width.
				if (borderType == BorderType.Inner)
				{
					inset = borderWidth;
				}
				if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center)
				{
					// The rectangle's centre is moved by the rotated offset of the origin from the
					// centre, truncated to whole pixels. With origin (0,0), a 100 × 50 rectangle
					// and angle 0, the centre moves by +50, +25.
					PointFloat position = new PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
					PointFloat pointToRotate = new PointFloat((0.5f - origin.X) * rect.Width, (origin.Y - 0.5f) * rect.Height);
					PointFloat rotated = MathRoutines.Rotate(new PointFloat(pointToRotate.X, pointToRotate.Y), MathRoutines.DegreesAsRadians(angle));
					position.X += (int)rotated.X;
					position.Y -= (int)rotated.Y;
					this.m_rdGDI.DrawRotatedTexturedRect(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), position.ToRenderingType(), bitmapSize.ToRenderingType(), fill.m_bitmapFill, angle, inset);
				}
				else
				{
					// Other layouts pass the rectangle's centre and the caller's origin straight
					// through.
					PointFloat position = new PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
					this.m_rdGDI.DrawRotatedTexturedRect(origin.ToRenderingType(), position.ToRenderingType(), bitmapSize.ToRenderingType(), fill.m_bitmapFill, angle, inset);
				}
				if (clip)
				{
					this.m_rdGDI.SetClipRect(currentClip);
				}
			}
		}
		#endregion

		#region "Axes"
		// AxisX extra steps
		private void PreAxisXExtraSteps(ElvaRo.WPF.Charting.Axes.AxisX axis)
		{
		}

		// AxisX extra steps
		private void PostAxisXExtraSteps(ElvaRo.WPF.Charting.Axes.AxisX axis)
		{
		}
		#endregion

		#region "Canvas outputs"
		// renderers: Canvas
		private void RenderMarginBorder()
		{
			// The border pen is solid, mitered and not antialiased. Its colour comes from rbiwd
			// and its width from m_viewXY.
			LineStyle borderPen = new LineStyle();
			borderPen.m_color = rbiwd.m_tbMarginBorder.m_Color;
			borderPen.m_dWidth = m_viewXY.m_tbMarginBorder.m_iWidth;
			borderPen.m_enumPattern = LinePattern.Solid;
			borderPen.m_enumAntiAliasing = LineAntialias.None;
			borderPen.m_dashStyle = global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			
			// With width 2, left 10 and right 110: left2 is 11, left3 is 12, right2 is 109 and
			// right1 is 108.
			var lineWidthHalf = m_viewXY.m_tbMarginBorder.m_iWidth * 0.5f;
			
			var left = m_viewXY.rbluo.Left;
			var right = m_viewXY.rbluo.Right;
			var top = m_viewXY.rbluo.Top;
			var bottom = m_viewXY.rbluo.Bottom;

			// border line centers are moved half the line width inside the graph
			var left2 = left + lineWidthHalf;
			var right2 = right - lineWidthHalf;
			var top2 = top + lineWidthHalf;
			var bottom2 = bottom - lineWidthHalf;

			// top1 and bottom3 return to the outer top and bottom edges, so the corner points can
			// reach the full outer extent.
			var top1 = top2 - lineWidthHalf;
			var bottom3 = bottom2 + lineWidthHalf;

			var left3 = left2 + lineWidthHalf;
			var right1 = right2 - lineWidthHalf;

			// Antialiasing is switched off so that the border stays on exact pixel edges.
			this.m_rdGDI.EnableAntiAlias(false);
			// The 13 points trace the centred border clockwise from the top-left, passing through
			// each corner and the outer top and bottom edges, and the path ends where it started.
			PointFloat[] points = new PointFloat[]
			{
				new PointFloat(left3,top2),
				new PointFloat(right1,top2),
				new PointFloat(right2,top2),
				new PointFloat(right2,top1),
				new PointFloat(right2,bottom3),
				new PointFloat(right2,bottom2),
				new PointFloat(right1,bottom2),
				new PointFloat(left3,bottom2),
				new PointFloat(left2,bottom2),
				new PointFloat(left2,bottom3),
				new PointFloat(left2,top1),
				new PointFloat(left2,top2),
				new PointFloat(left3,top2),
			};
			// The line is drawn closed, and the pen is disposed once it is no longer needed.
			m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(points.ToRenderingType(), true, borderPen, false), true);
			borderPen.Dispose();
		}

		// renderers: Canvas
		private void RenderGraphFill()
		{
			// The graph fill covers rbluo and is clipped to rblup through RenderFill.
			RenderFill(new RectangleRD(m_viewXY.rbluo.X, m_viewXY.rbluo.Y, m_viewXY.rbluo.Width, m_viewXY.rbluo.Height), m_viewXY.m_fillGraph, true);
		}

		// Renderers: Canvas
		// Full control-area background drawing
		private void RenderBackground()
		{
			// Without a background fill nothing is drawn and rblup is left as it is.
			if (this.m_fillBackground != null)
			{
				var canvasRect = new RectangleRD(0, 0, this.rbixd, this.rbixc);
				// The rectangle starts one pixel before the canvas origin, so with rbixd 800 it
				// covers −1 to 800.
				RectangleRD rectangleRD = new RectangleRD(-1, -1, (int)(canvasRect.Width + 1), (int)(canvasRect.Height + 1));
				var tmp = new RectangleRD(m_viewXY.rblup.X, m_viewXY.rblup.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);
				// For printing, the transform is cleared so that m_rectForVectorPrint is used in
				// untransformed coordinates, then the transform is restored.
				if (global::ElvaRo.Common.InternalEnums.Destination.Print == this.rbiwq)
				{
					var transform = m_rdGDI.m_graphics.Transform;
					m_rdGDI.m_graphics.ResetTransform();
					this.RenderFill(this.m_rectForVectorPrint, this.m_fillBackground, false);
					m_rdGDI.m_graphics.Transform = transform;
				}
				else
				{
					this.RenderFill(rectangleRD, this.m_fillBackground, false);
				}
				// rblup is put back so that the background fill cannot leave it changed.
				m_viewXY.rblup = tmp;
			}
		}

		// Renderers: Canvas
		private void RenderFill(RectangleRD rect, Fill fill, bool clipToGraph)
		{
			// A null renderer, a null fill or a None style all return without drawing.
			if (this.m_rdGDI == null || fill == null || fill.m_enumStyle == RectFillStyle.None)
			{
				return;
			}
			RectangleRD rectangleRD = RectangleRD.Empty;
			// With clipToGraph set, drawing is limited to rblup and the previous clip is restored
			// afterwards.
			if (clipToGraph)
			{
				rectangleRD = this.m_rdGDI.GetClipRect();
				this.m_rdGDI.SetClipRect(m_viewXY.rblup);
			}
			PointFloat tmp = new PointFloat(0.5f, 0.5f);
			this.RenderFillBrush(rect, tmp, 0.0, fill, true);
			if (clipToGraph)
			{
				this.m_rdGDI.SetClipRect(rectangleRD);
			}
		}
		#endregion

		#region "Drawing techniques"
		// renderers: Canvas
		private void RenderFillBrush(RectangleRD rect, PointFloat origin, double angle, Fill fill, bool useAngle)
		{
			// The brush is positioned from the rectangle's centre. A centred origin (0.5, 0.5)
			// gives a zero offset, so the centre is used unchanged.
			PointFloat position = new PointFloat(rect.X + rect.Width / 2.0f, rect.Y + rect.Height / 2.0f);
			float width = rect.Width;
			float height = rect.Height;

			PointFloat originalOrigin = origin;
			PointFloat pointToRotate = new PointFloat((0.5f - origin.X) * width, (origin.Y - 0.5f) * height);
			PointFloat rotated = MathRoutines.Rotate(new PointFloat(pointToRotate.X, pointToRotate.Y), -MathRoutines.DegreesAsRadians(-angle));
			position.X = position.X + (int)rotated.X;
			position.Y = position.Y - (int)rotated.Y;

			PointFloat center = new PointFloat(0.5f, 0.5f);
			ElvaRo.RenderingEngines.Gdi.DrawDataGdi brush = null;
			// The gradient angle adds the shape angle to the fill direction: an angle of 30 with a
			// direction of 350 gives 20.
			double gradientDirection = fill.m_dGradientDirection % 360;
			double gradientAngle = (angle % 360 + gradientDirection) % 360;

			if (useAngle)
			{
				// Multiples of 90 with a centred origin use the rectangle overload with the
				// gradient angle. Any other combination uses the rotated overload, which takes no
				// gradient angle.
				if (angle % 90 == 0 && originalOrigin.X == 0.5 && originalOrigin.Y == 0.5)
				{
					// A Solid gradient type passes the fill colour as both colours, giving a flat
					// fill.
					brush = this.m_rdGDI.MakeRectangle(rect, angle, fill.m_color, (fill.m_enumGradientFillType == GradientFill.Solid) ? fill.m_color : fill.m_colorGradient, gradientAngle);
				}
				else
				{
					brush = this.m_rdGDI.MakeRectangle(center.ToRenderingType(), position.ToRenderingType(), width, height, (float)angle, fill.m_color, (fill.m_enumGradientFillType == GradientFill.Solid) ? fill.m_color : fill.m_colorGradient);
				}
			}
			else
			{
				// Without useAngle the shape is drawn unrotated, but gradientAngle still includes
				// the angle passed in.
				brush = this.m_rdGDI.MakeRectangle(rect, 0.0,fill.m_color,(fill.m_enumGradientFillType==GradientFill.Solid)? fill.m_color : fill.m_colorGradient, gradientAngle);
			}
			this.m_rdGDI.DrawWithDrawData(brush, true);
		}
		#endregion
		#region "Legend Box"
		/// <summary>
		/// Draws the legend boxes
		/// </summary>
		private void RenderLegendBoxes()
		{
			// Drawing needs at least one legend box, at least one of them visible, and a renderer.
			if (this.m_viewXY.m_listLegendBoxes == null || this.m_viewXY.m_listLegendBoxes.Count < 1 || this.m_rdGDI == null)
			{
				return;
			}
			bool anyVisible = false;
			if (this.m_viewXY.m_listLegendBoxes != null)
			{
				foreach (ElvaRo.WPF.Charting.Views.ViewXY.LegendBoxXY legendBoxXY in this.m_viewXY.m_listLegendBoxes)
				{
					if (legendBoxXY.m_bVisible)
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
            // rblup is saved here and restored after drawing, so changes made during legend
            // drawing do not persist.
            RectangleRD rectangle = new RectangleRD(m_viewXY.rblup.X, m_viewXY.rblup.Y, m_viewXY.rblup.Width, m_viewXY.rblup.Height);

			// Auto-positioning runs before any box is drawn so that every box is drawn at its
			// updated place.
			this.DoLegendBoxAutoPositioning();
			// DrawLegendBoxXYGDI is called for every index, including hidden boxes. The visibility check above
			// only decides whether the pass runs at all.
			for (int i = 0; i < this.m_viewXY.m_listLegendBoxes.Count; i++)
			{
				this.DrawLegendBoxXYGDI(i);
			}

            m_viewXY.rblup = rectangle;

			// The clip is finally set to rbjgb.
			m_rdGDI.SetClipRect(rbjgb);
		}
		#endregion

		#pragma warning restore 1591
		#endregion
    }
}
