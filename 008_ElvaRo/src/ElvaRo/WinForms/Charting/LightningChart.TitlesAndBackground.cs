/*
 * Computes positions and paints decorations for the XY view: where draggable titles go, lines
 * stretched across the plot area, the Y axis mini scale, the margin border, and the graph and
 * chart background fills. Positions come from m_viewXY margins, from lmtct and lmtcs (used as the
 * control's width and height), and from axis value-to-pixel conversions (xqrne on X axes, faozf on
 * Y axes). Drawing goes through lmtlq. Filled and bordered rectangles go through RenderRectangle,
 * which uses FillRectangleGradient for the fill. DrawYAxisMiniScale caches rounded lengths and
 * format strings on the mini scale and reuses them while those strings are non-empty. It adds its
 * label text to a caller-supplied batch list instead of drawing the text itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingDefinitions;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using ElvaRo.RenderingEngines.Gdi;


namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// The LightningChart control, that implements interfaces for
	/// needed functionality.
	/// </summary>
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// Returns the top-left anchor for a title and sets both alignments through the ref
		/// parameters. alignmentX is always Center. alignmentY depends only on the title angle. If
		/// the drag value's X is NaN, the position comes from the stored paddle start plus the
		/// mouse offset.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat CalculateTitlePosition(BorderedFilledTitle title, ref Alignment alignmentX, ref Alignment alignmentY)
		{
			alignmentX = Alignment.Center;
			// Default position: the paddle start plus the accumulated mouse difference. It is kept
			// when the title has no valid drag value.
			ElvaRo.RenderingDefinitions.PointFloat result = new ElvaRo.RenderingDefinitions.PointFloat(title.m_iStartItemPaddleXPos + title.m_iMouseXDiffer, title.m_iStartItemPaddleYPos + title.m_iMouseYDiffer);
			if (!ChartTools.IsNaN(title.m_dragValue.m_X))
			{
				// The fallback Y is a fraction of the plot's bottom edge. With a height of 400, a
				// bottom margin of 50 and m_fMouseYRatioOutsideGraph of 0.5, it gives 175.
				float positionY = (float)((this.lmtcs - this.m_viewXY.m_iMarginBottom) * title.m_fMouseYRatioOutsideGraph);
				// The first X axis is the default. A series parent can replace it with its own
				// natkp.
				AxisX xAxis = null;
				if (this.m_viewXY.m_listXAxes != null && this.m_viewXY.m_listXAxes.Count > 0)
				{
					xAxis = this.m_viewXY.m_listXAxes[0];
				}
				bool lockAutoPosition = false;
				// Series titles take Y from the series' natkq axis and may lock to the data X. If
				// the series has no usable X axis or no natkq, the method returns the default
				// point (0,0).
				if (title.m_Parent is SeriesBaseXY)
				{
					SeriesBaseXY series = title.m_Parent as SeriesBaseXY;
					if (series.natkp != null)
					{
						xAxis = series.natkp;
					}
					if (xAxis == null)
					{
						return default(ElvaRo.RenderingDefinitions.PointFloat);
					}
					if (series.natkq != null)
					{
						positionY = series.natkq.faozf(title.m_dragValue.m_Y);
					}
					else
					{
						return default(ElvaRo.RenderingDefinitions.PointFloat);
					}
					// Only SeriesTitle and PolygonSeriesTitle carry a lock flag. Any other series
					// title keeps lockAutoPosition false.
					if (title is SeriesTitle)
					{
						lockAutoPosition = (title as SeriesTitle).m_bLockAutoPosition;
					}
					else
					{
						if (title is PolygonSeriesTitle)
						{
							lockAutoPosition = (title as PolygonSeriesTitle).m_bLockAutoPosition;
						}
					}
				}
				// A locked title ignores the margin flags. It centres horizontally on the drag X
				// converted to pixels and uses the Y already chosen above.
				if (lockAutoPosition)
				{
					result = new ElvaRo.RenderingDefinitions.PointFloat(xAxis.xqrne(title.m_dragValue.m_X, false, null) - title.m_rectText.Width / 2f, positionY);
				}
				else
				{
					// Margin titles sit at a fraction m_fMouseXRatioOutsideGraph of the margin width, centred. With a
					// left margin of 60, m_fMouseXRatioOutsideGraph of 0.5 and a title width of 40, x = 30 - 20 = 10.
					if (title.m_bMouseXAtLeftOfGraph)
					{
						result = new ElvaRo.RenderingDefinitions.PointFloat(title.m_fMouseXRatioOutsideGraph * this.m_viewXY.m_iMarginLeft - title.m_rectText.Width / 2f, positionY);
					}
					else
					{
						// Right-margin example: with lmtct 800, a right margin of 40, a ratio of
						// 0.5 and a title width of 40, x = 800 - 40 + 20 - 20 = 760.
						if (title.m_bMouseXAtRightOfGraph)
						{
							result = new ElvaRo.RenderingDefinitions.PointFloat(this.lmtct - this.m_viewXY.m_iMarginRight + title.m_fMouseXRatioOutsideGraph * this.m_viewXY.m_iMarginRight - title.m_rectText.Width / 2f, positionY);
						}
						else
						{
							// Inside the graph, the first Y axis overrides any Y taken from the
							// series' natkq axis.
							if (this.m_viewXY.m_listYAxes != null && this.m_viewXY.m_listYAxes.Count > 0)
							{
								positionY = this.m_viewXY.m_listYAxes[0].faozf(title.m_dragValue.m_Y);
							}
							result = new ElvaRo.RenderingDefinitions.PointFloat(xAxis.xqrne(title.m_dragValue.m_X, false, null) - title.m_rectText.Width / 2f, positionY);
						}
					}
				}
			}
			// A rotated title is shifted right by half its width and centred vertically. An
			// unrotated one is anchored at its far vertical edge. Angles of 360 or -360 give 0
			// here and count as unrotated.
			if (title.m_dAngle % 360.0 != 0.0)
			{
				result.X += (float)(title.m_rectText.Width / 2f);
				alignmentY = Alignment.Center;
			}
			else
			{
				alignmentY = Alignment.Far;
			}
			// lmtcq counts the titles that were positioned while in the Drag state during this
			// pass.
			if (title.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
			{
				this.lmtcq++;
			}
			return result;
		}
		/// <summary>
		/// Turns each pair of input points into a line that spans the plot area. For a vertical
		/// line, each point keeps its X and gets the top margin edge or lmtcs minus the bottom
		/// margin as Y. For a horizontal line, the X runs from the left margin to lmtct minus the
		/// right margin. Null input returns null, and so does a single point, because pairCount is
		/// then 0.
		/// </summary>
		private ElvaRo.RenderingDefinitions.PointFloat[] CreateGraphSpanningLinePoints(ElvaRo.RenderingDefinitions.PointFloat[] points, bool vertical)
		{
			if (points == null)
			{
				return null;
			}
			int count = points.Length;
			float start = 0f;
			float end = 0f;
			if (vertical)
			{
				start = this.m_viewXY.m_iMarginTop;
				end = this.lmtcs - this.m_viewXY.m_iMarginBottom;
			}
			else
			{
				start = this.m_viewXY.m_iMarginLeft;
				end = this.lmtct - this.m_viewXY.m_iMarginRight;
			}
			// Example: vertical, top margin 20, bottom margin 30, lmtcs 400, input (10,5),(12,7)
			// gives (10,20),(12,370).
			int pairCount = count / 2;
			ElvaRo.RenderingDefinitions.PointFloat[] result = null;
			if (pairCount != 0)
			{
				result = new ElvaRo.RenderingDefinitions.PointFloat[pairCount * 2];
				int index = 0;
				for (int i = 0; i < count; i += 2)
				{
					if (vertical)
					{
						result[index].X = points[i].X;
						result[index++].Y = start;
						result[index].X = points[i + 1].X;
						result[index++].Y = end;
					}
					else
					{
						result[index].X = start;
						result[index++].Y = points[i].Y;
						result[index].X = end;
						result[index++].Y = points[i + 1].Y;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Draws the mini scale bars and ticks as filled rectangles. For each visible label it adds
		/// shadow items and then the label item to textItems, and paints the label background with
		/// RenderRectangle. offsetX and offsetY apply only when the position comes from alignment,
		/// not from a stored centre coordinate.
		/// </summary>
		private void DrawYAxisMiniScale(AxisY axis, float top, float bottom, int offsetX, int offsetY, ref List<BatchTextDrawItem> textItems)
		{
			AxisX xAxis = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes[0] : null;
			// The rounded lengths and format strings are recomputed only while either cached
			// string is empty. After that the stored values are reused, so clearing a string
			// forces them to be recalculated.
			if (string.IsNullOrEmpty(axis.m_miniScale.m_strOldViewportX) || string.IsNullOrEmpty(axis.m_miniScale.m_strOldViewportY))
			{
				// Half the preferred width and half the preferred height are converted from pixels
				// to value lengths on the X axis and this Y axis. The Y length is made positive,
				// then both are rounded to user-friendly values. The rounding also produces the
				// format strings.
				axis.m_miniScale.m_dOldMinX = this.m_viewXY.ValueCoordTransformationByLength(xAxis, (int)axis.m_miniScale.m_preferredSize.m_dWidth / 2, 0, -1, -1.0);
				axis.m_miniScale.m_dOldMaxX = this.m_viewXY.ValueCoordTransformationByLength(axis, 0, (int)axis.m_miniScale.m_preferredSize.m_dHeight / 2, -1, -1.0);
				if (axis.m_miniScale.m_dOldMaxX < 0.0)
				{
					axis.m_miniScale.m_dOldMaxX = -axis.m_miniScale.m_dOldMaxX;
				}
				axis.m_miniScale.m_dOldMinY = AxisBase.CalculateUserFriendlyScaleRange(axis.m_miniScale.m_dOldMinX, out axis.m_miniScale.m_strOldViewportX, UserFriendlyScaleCalcCondition.Nearest, (ScaleMultipleFlags)3);
				axis.m_miniScale.m_dOldMaxY = AxisBase.CalculateUserFriendlyScaleRange(axis.m_miniScale.m_dOldMaxX, out axis.m_miniScale.m_strOldViewportY, UserFriendlyScaleCalcCondition.Nearest, (ScaleMultipleFlags)3);
			}
			// Pixel size of the scale: the pixel distance from value 0 to the rounded length on
			// each axis, made positive so that a reversed axis still gives a positive size.
			int scaleWidth = (int)(xAxis.xqrne(axis.m_miniScale.m_dOldMinY, false, null) - xAxis.xqrne(0.0, false, null));
			int scaleHeight = (int)(axis.faozf(axis.m_miniScale.m_dOldMaxY) - axis.faozf(0.0));
			if (scaleWidth < 0)
			{
				scaleWidth = -scaleWidth;
			}
			if (scaleHeight < 0)
			{
				scaleHeight = -scaleHeight;
			}
			int x = 0;
			float y = 0f;
			// NaN means no stored centre coordinate. In that case X comes from the horizontal
			// alignment within the plot margins. Centre example: left margin 60, lmtct 800, right
			// margin 40, offset 0, scaleWidth 100 gives (60 + 760) / 2 - 50 = 360.
			if (ChartTools.IsNaN(axis.m_miniScale.m_dOldCenterPixelCoordX))
			{
				if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
				{
					x = this.m_viewXY.m_iMarginLeft + axis.m_miniScale.m_offset.X;
				}
				else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
				{
					x = (this.m_viewXY.m_iMarginLeft + this.lmtct - this.m_viewXY.m_iMarginRight) / 2 + axis.m_miniScale.m_offset.X - scaleWidth / 2;
				}
				else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
				{
					x = this.lmtct - this.m_viewXY.m_iMarginRight + axis.m_miniScale.m_offset.X - scaleWidth;
				}
				x += offsetX;
			}
			else
			{
				x = (int)xAxis.xqrne(axis.m_miniScale.m_dOldCenterPixelCoordX, false, null);
			}
			// The same rule applies vertically, between the caller's top and bottom. Bottom
			// alignment puts the lower end of the scale on bottom.
			if (ChartTools.IsNaN(axis.m_miniScale.m_dOldCenterPixelCoordY))
			{
				if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
				{
					y = top + axis.m_miniScale.m_offset.Y;
				}
				else if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
				{
					y = (top + bottom) / 2f + (float)axis.m_miniScale.m_offset.Y - (float)(scaleHeight / 2);
				}
				else if (axis.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
				{
					y = bottom + axis.m_miniScale.m_offset.Y - scaleHeight;
				}
				y += offsetY;
			}
			else
			{
				y = axis.faozf(axis.m_miniScale.m_dOldCenterPixelCoordY);
			}
			int lineWidth = 1;
			int tickLength = 2;
			// Ticks span the bar thickness plus 2 px on each side. With a thickness of 3, tickSpan
			// is 7, and the tick starts at x - 3 + 1 = x - 2 because of integer division.
			int tickSpan = axis.m_miniScale.m_iThickness + 2 * tickLength;
			if (axis.m_miniScale.m_bShowY)
			{
				// A logarithmic Y axis only raises an information message. The Y bar and its label
				// are then skipped, but the X part still runs.
				if (axis.m_scaleType == ScaleType.Logarithmic)
				{
					this.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "MiniScales on logarithmic scales are not supported. Note: This can be made anyway by creating your own data transformation method. See OnDataPointAdd event, or data adding methods.", "", false, null);
				}
				else
				{
					// The bar starts 1 px below the top tick. The Center direction takes off one
					// more pixel, so the bar does not reach into the end tick.
					int barLength = scaleHeight - lineWidth;
					if (axis.m_miniScale.m_enumDirection == VerticalDirection.Center)
					{
						barLength -= lineWidth;
					}
					this.lmtlq.dyclb(new ElvaRo.RenderingDefinitions.RectangleRD(x, y + lineWidth, axis.m_miniScale.m_iThickness, barLength), axis.m_miniScale.m_c);
					this.lmtlq.dyclb(new ElvaRo.RenderingDefinitions.RectangleRD((float)(x - tickSpan / 2 + axis.m_miniScale.m_iThickness / 2), y, (float)tickSpan, (float)lineWidth), axis.m_miniScale.m_c);
					int endTickWidth = tickLength;
					// The end tick spans the full width when there is no X bar to meet, or when
					// the X bar sits in the middle. Otherwise it is a 2 px stub at the corner
					// where the X bar joins.
					if (!axis.m_miniScale.m_bShowX || axis.m_miniScale.Direction == VerticalDirection.Center)
					{
						endTickWidth = tickSpan;
					}
					this.lmtlq.dyclb(new ElvaRo.RenderingDefinitions.RectangleRD((float)(x - tickSpan / 2 + axis.m_miniScale.m_iThickness / 2), y + (float)scaleHeight - (float)lineWidth, (float)endTickWidth, (float)lineWidth), axis.m_miniScale.m_c);
					if (axis.m_miniScale.m_labelY.m_bVisible)
					{
						// Label text is the rounded Y length, formatted with the cached string,
						// followed by the axis unit title.
						string text = axis.m_miniScale.m_dOldMaxY.ToString(axis.m_miniScale.m_strOldViewportY) + " " + axis.m_units.m_strTitleText;
						Alignment verticalAlignment = Alignment.Center;
						Alignment horizontalAlignment = Alignment.Near;
						int labelX = x - axis.m_miniScale.m_labelY.m_iDistance;
						float labelY = 0f;
						// The label's Near alignment places it at the top of the bar with Far text
						// alignment. Far places it at the bottom with Near text alignment. Center
						// places it at the middle. The label always sits m_iDistance pixels left
						// of x.
						if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
						{
							verticalAlignment = Alignment.Far;
							labelY = y;
						}
						else
						{
							if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
							{
								verticalAlignment = Alignment.Center;
								labelY = y + (float)(scaleHeight / 2);
							}
							else
							{
								if (axis.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
								{
									verticalAlignment = Alignment.Near;
									labelY = y + scaleHeight;
								}
							}
						}
						SharedFont font = axis.m_miniScale.m_labelY.m_font;
						BatchTextDrawItem item = new BatchTextDrawItem(axis.m_miniScale.m_labelY, null, text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, axis.m_miniScale.m_labelY.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizontalAlignment, (ElvaRo.RenderingDefinitions.Alignment)verticalAlignment, axis.m_miniScale.m_labelY.m_dAngle, ref axis.m_miniScale.m_labelY.m_rectText);
						// Shadow items go into the list before the label item. This order lets the
						// batch lay them under the label text.
						textItems.AddRange(axis.m_miniScale.m_labelY.m_shadow.CreateShadowStackItems(item));
						textItems.Add(item);
						// The text is measured again and the rectangle is centred on the point
						// returned by ibimb, so the label fill and border frame the text as it is
						// drawn.
						axis.m_miniScale.m_labelY.m_rectText = this.lmtgt.Invoke(text, axis.m_miniScale.m_labelY.m_font);
						ElvaRo.RenderingDefinitions.PointFloat center = this.ibimb(item, this.lmtgt);
						ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - axis.m_miniScale.m_labelY.m_rectText.Width / 2f, center.Y - axis.m_miniScale.m_labelY.m_rectText.Height / 2f, axis.m_miniScale.m_labelY.m_rectText.Width, axis.m_miniScale.m_labelY.m_rectText.Height);
						this.RenderRectangle(labelRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axis.m_miniScale.m_labelY.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, axis.m_miniScale.m_labelY.m_dAngle, ChartExtensions.ToBorderKind(axis.m_miniScale.m_labelY.m_border.m_style), (float)axis.m_miniScale.m_labelY.m_border.m_dWidth, axis.m_miniScale.m_labelY.m_border.m_color1, axis.m_miniScale.m_labelY.m_border.m_color2);
					}
				}
			}
			if (axis.m_miniScale.m_bShowX)
			{
				// The X part is checked against the first X axis, not against this Y axis.
				if (xAxis.m_scaleType == ScaleType.Logarithmic)
				{
					this.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this, "MiniScales on logarithmic scales are not supported. Note: This can be made anyway by creating your own data transformation method. See OnDataPointAdd event, or data adding methods.", "", false, null);
				}
				else
				{
					float barY = y;
					bool drawStartTick = true;
					// The X bar normally runs along the top (y). With Center direction and a Y bar
					// shown, it moves to mid-height and the start tick is dropped. With Up
					// direction, it sits at the bottom.
					if (axis.m_miniScale.m_enumDirection == VerticalDirection.Center && axis.m_miniScale.m_bShowY)
					{
						barY = y + (float)(scaleHeight / 2 - axis.m_miniScale.m_iThickness / 2);
						drawStartTick = false;
					}
					else
					{
						if (axis.m_miniScale.m_enumDirection == VerticalDirection.Up)
						{
							barY = y + scaleHeight - axis.m_miniScale.m_iThickness;
						}
					}
					// With the Y bar shown, the X bar starts right after the Y bar's thickness.
					// Otherwise it starts 1 px in, and its start tick spans the full tickSpan
					// centred on the bar.
					int barLength = scaleWidth - axis.m_miniScale.m_iThickness - lineWidth;
					int barX = x + axis.m_miniScale.m_iThickness;
					float startTickY = y + scaleHeight;
					int startTickHeight = tickLength;
					if (!axis.m_miniScale.m_bShowY)
					{
						barX = x + lineWidth;
						barLength = scaleWidth - 2 * lineWidth;
						startTickY = barY - (float)(tickSpan / 2) + (float)(axis.m_miniScale.m_iThickness / 2);
						startTickHeight = tickSpan;
					}
					this.lmtlq.dyclb(new ElvaRo.RenderingDefinitions.RectangleRD(barX, barY, barLength, axis.m_miniScale.m_iThickness), axis.m_miniScale.m_c);
					if (drawStartTick)
					{
						this.lmtlq.dyclb(new ElvaRo.RenderingDefinitions.RectangleRD(x, startTickY, lineWidth, startTickHeight), axis.m_miniScale.m_c);
					}
					// The end tick always spans the full tickSpan, centred on the bar, at the last
					// pixel column of the scale.
					this.lmtlq.dyclb(new ElvaRo.RenderingDefinitions.RectangleRD((float)(x + scaleWidth - lineWidth), barY - (float)(tickSpan / 2) + (float)(axis.m_miniScale.m_iThickness / 2), (float)lineWidth, (float)tickSpan), axis.m_miniScale.m_c);
					if (axis.m_miniScale.m_labelX.m_bVisible)
					{
						string text = axis.m_miniScale.m_dOldMinY.ToString(axis.m_miniScale.m_strOldViewportX) + " " + xAxis.m_units.m_strTitleText;
						// The label's vertical text alignment uses the X label's own setting. Near
						// puts the label m_iDistance above the bar, Far puts it m_iDistance below
						// the bar, and Center puts it at the bar's middle.
						Alignment verticalAlignment = axis.m_miniScale.m_labelX.m_enumAlign;
						Alignment horizontalAlignment = Alignment.Center;
						int labelX = x + scaleWidth / 2;
						float labelY = 0f;
						if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
						{
							labelY = barY - axis.m_miniScale.m_labelX.m_iDistance;
						}
						else
						{
							if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
							{
								labelY = barY + (float)(axis.m_miniScale.m_iThickness / 2);
							}
							else
							{
								if (axis.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
								{
									labelY = barY + axis.m_miniScale.m_iThickness + axis.m_miniScale.m_labelX.m_iDistance;
								}
							}
						}
						SharedFont font = axis.m_miniScale.m_labelX.m_font;
						BatchTextDrawItem item = new BatchTextDrawItem(axis.m_miniScale.m_labelX, null, text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, axis.m_miniScale.m_labelX.m_color, (ElvaRo.RenderingDefinitions.Alignment)horizontalAlignment, (ElvaRo.RenderingDefinitions.Alignment)verticalAlignment, axis.m_miniScale.m_labelX.m_dAngle, ref axis.m_miniScale.m_labelX.m_rectText);
						textItems.AddRange(axis.m_miniScale.m_labelX.m_shadow.CreateShadowStackItems(item));
						textItems.Add(item);
						axis.m_miniScale.m_labelX.m_rectText = this.lmtlq.dyclq(text, axis.m_miniScale.m_labelX.m_font);
						ElvaRo.RenderingDefinitions.PointFloat center = this.ibimb(item, this.lmtgt);
						ElvaRo.RenderingDefinitions.RectangleRD labelRect = new ElvaRo.RenderingDefinitions.RectangleRD(center.X - axis.m_miniScale.m_labelX.m_rectText.Width / 2f, center.Y - axis.m_miniScale.m_labelX.m_rectText.Height / 2f, axis.m_miniScale.m_labelX.m_rectText.Width, axis.m_miniScale.m_labelX.m_rectText.Height);
						this.RenderRectangle(labelRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axis.m_miniScale.m_labelX.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, axis.m_miniScale.m_labelX.m_dAngle, ChartExtensions.ToBorderKind(axis.m_miniScale.m_labelX.m_border.m_style), (float)axis.m_miniScale.m_labelX.m_border.m_dWidth, axis.m_miniScale.m_labelX.m_border.m_color1, axis.m_miniScale.m_labelX.m_border.m_color2);
					}
				}
			}
		}
		/// <summary>
		/// Paints an optional fill and an optional border for a rectangle rotated by angle around
		/// origin, given as fractions of the size where (0.5,0.5) is the centre. It returns at once
		/// without a renderer, or when there is no fill and either no border style or a
		/// non-positive border width.
		/// </summary>
		internal void RenderRectangle(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat origin, Fill fill, bool clip, ElvaRo.RenderingDefinitions.RectangleRD clipRect, double angle, ElvaRo.RenderingDefinitions.BorderType borderStyle, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, ElvaRo.RenderingDefinitions.ColorRD borderColor2)
		{
			if (this.lmtlq == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				if (borderStyle == default(ElvaRo.RenderingDefinitions.BorderType) || borderWidth <= 0f)
				{
					return;
				}
			}
			// When clip is set, the current clip is saved through dyckz, replaced by clipRect, and
			// put back after the fill and border.
			ElvaRo.RenderingDefinitions.RectangleRD previousClip = this.lmtlu;
			if (clip)
			{
				previousClip = this.lmtlq.dyckz();
				this.lmtlq.dycla(clipRect);
			}
			if (fill.m_enumStyle != RectFillStyle.None)
			{
				// The angle is cast to int here, so the fill uses whole degrees: 45.7 becomes 45.
				// The border and bitmap calls get the full angle.
				this.FillRectangleGradient(rect, origin, (int)angle, fill, true);
			}
			ElvaRo.RenderingDefinitions.SizeFloat size = new ElvaRo.RenderingDefinitions.SizeFloat(rect.Width, rect.Height);
			if (borderStyle != default(ElvaRo.RenderingDefinitions.BorderType) && 0f < borderWidth)
			{
				this.lmtlq.dyclc(rect, origin, angle, borderStyle, borderWidth, borderColor, borderColor2);
				// With an inner border, a bitmap size smaller than 1 px on either side is raised
				// to 1. A 0.4 × 20 rectangle gives a bitmap size of 1 × 20.
				if (borderStyle == ElvaRo.RenderingDefinitions.BorderType.Inner)
				{
					if (rect.Width < 1f && rect.Height < 1f)
					{
						size = new ElvaRo.RenderingDefinitions.SizeFloat(1f, 1f);
					}
					else
					{
						if (rect.Width < 1f)
						{
							size = new ElvaRo.RenderingDefinitions.SizeFloat(1f, rect.Height);
						}
						else
						{
							if (rect.Height < 1f)
							{
								size = new ElvaRo.RenderingDefinitions.SizeFloat(rect.Width, 1f);
							}
						}
					}
				}
			}
			if (clip)
			{
				this.lmtlq.dycla(previousClip);
			}
			// The bitmap is drawn after the border, with the clip restored, and is inset by the
			// border width only for inner borders.
			if (fill.m_enumStyle == RectFillStyle.Bitmap)
			{
				ElvaRo.RenderingDefinitions.RectangleRD savedClip = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				if (clip)
				{
					savedClip = this.lmtlq.dyckz();
					this.lmtlq.dycla(previousClip);
				}
				float penWidth = 0f;
				if (borderStyle == ElvaRo.RenderingDefinitions.BorderType.Inner)
				{
					penWidth = borderWidth;
				}
				// Centred layout draws the bitmap about the rectangle's centre. The centre is
				// moved by the origin offset rotated by angle, which is what a rotation about
				// origin does to the centre.
				if (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center)
				{
					ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
					PointFloat originOffset = new PointFloat((0.5f - origin.X) * rect.Width, (origin.Y - 0.5f) * rect.Height);
					PointFloat rotatedOffset = MathRoutines.Rotate(new PointFloat(originOffset.X, originOffset.Y), MathRoutines.DegreesAsRadians(angle));
					center.X += (int)rotatedOffset.X;
					center.Y -= (int)rotatedOffset.Y;
					this.lmtlq.dyclt(new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), center, size, fill.m_bitmapFill, angle, penWidth);
				}
				else
				{
					ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
					this.lmtlq.dyclt(origin, center, size, fill.m_bitmapFill, angle, penWidth);
				}
				if (clip)
				{
					this.lmtlq.dycla(savedClip);
				}
			}
		}
		private void PrepareXAxis(AxisX axis)
		{
		}
		private void CompleteXAxis(AxisX axis)
		{
		}
		/// <summary>
		/// Strokes a closed border around natrb with a solid, non-antialiased, mitered line. The
		/// stroke centre is inset by half the width, so a stroke of that width stays inside natrb.
		/// </summary>
		private void DrawMarginBorder()
		{
			LineStyle lineStyle = new LineStyle();
			lineStyle.natja = this.lmtbt.m_tbMarginBorder.anaba;
			lineStyle.m_dWidth = this.m_viewXY.m_tbMarginBorder.m_iWidth;
			lineStyle.m_enumPattern = LinePattern.Solid;
			lineStyle.m_enumAntiAliasing = LineAntialias.None;
			lineStyle.natjn = ElvaRo.RenderingDefinitions.LineJointMitering.Mitered;
			// Example: width 4, with natrb from 0 to 100 across. innerLeft and innerRight are 2
			// and 98, and cornerLeft and cornerRight are 4 and 96. Vertically, cornerTop and
			// cornerBottom fall back on the outer edges.
			float halfWidth = (float)this.m_viewXY.m_tbMarginBorder.m_iWidth * 0.5f;
			float left = this.m_viewXY.natrb.Left;
			float right = this.m_viewXY.natrb.Right;
			float top = this.m_viewXY.natrb.Top;
			float bottom = this.m_viewXY.natrb.Bottom;
			float innerLeft = left + halfWidth;
			float innerRight = right - halfWidth;
			float innerTop = top + halfWidth;
			float innerBottom = bottom - halfWidth;
			float cornerTop = innerTop - halfWidth;
			float cornerBottom = innerBottom + halfWidth;
			float cornerLeft = innerLeft + halfWidth;
			float cornerRight = innerRight - halfWidth;
			this.lmtlq.dyclz(false);
			// Thirteen points trace the border once, ending where it began. The extra corner
			// points split each side, so the horizontal runs stop short of the vertical runs and
			// the vertical runs reach the outer edges.
			ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[]
			{
				new ElvaRo.RenderingDefinitions.PointFloat(cornerLeft, innerTop),
				new ElvaRo.RenderingDefinitions.PointFloat(cornerRight, innerTop),
				new ElvaRo.RenderingDefinitions.PointFloat(innerRight, innerTop),
				new ElvaRo.RenderingDefinitions.PointFloat(innerRight, cornerTop),
				new ElvaRo.RenderingDefinitions.PointFloat(innerRight, cornerBottom),
				new ElvaRo.RenderingDefinitions.PointFloat(innerRight, innerBottom),
				new ElvaRo.RenderingDefinitions.PointFloat(cornerRight, innerBottom),
				new ElvaRo.RenderingDefinitions.PointFloat(cornerLeft, innerBottom),
				new ElvaRo.RenderingDefinitions.PointFloat(innerLeft, innerBottom),
				new ElvaRo.RenderingDefinitions.PointFloat(innerLeft, cornerBottom),
				new ElvaRo.RenderingDefinitions.PointFloat(innerLeft, cornerTop),
				new ElvaRo.RenderingDefinitions.PointFloat(innerLeft, innerTop),
				new ElvaRo.RenderingDefinitions.PointFloat(cornerLeft, innerTop)
			};
			this.lmtlq.dyckj(this.lmtlq.dyckn(points, true, lineStyle, false), true);
			// The line style is disposed only after the drawing data built from it has been passed
			// to dyckj.
			lineStyle.Dispose();
		}
		/// <summary>
		/// Fills the graph area natrb with m_fillGraph.
		/// </summary>
		private void FillGraphBackground()
		{
			this.ibivn(new ElvaRo.RenderingDefinitions.RectangleRD(this.m_viewXY.natrb.X, this.m_viewXY.natrb.Y, this.m_viewXY.natrb.Width, this.m_viewXY.natrb.Height), this.m_viewXY.m_fillGraph, false, default(ElvaRo.RenderingDefinitions.RectangleRD), false, true);
		}
		private void FillChartBackground()
		{
			// A null m_fillBackground leaves the chart background unpainted.
			if (this.m_fillBackground != null)
			{
				ElvaRo.RenderingDefinitions.RectangleRD chartRect = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, (float)this.lmtct, (float)this.lmtcs);
				// The fill starts at (-1,-1) and is one pixel larger, truncated to whole pixels.
				// An 800 × 400 control gives (-1,-1,801,401), covering both edges.
				ElvaRo.RenderingDefinitions.RectangleRD fillRect = new ElvaRo.RenderingDefinitions.RectangleRD(-1f, -1f, (float)((int)(chartRect.Width + 1f)), (float)((int)(chartRect.Height + 1f)));
				// natrc is copied before the fill and written back afterwards, so the view's natrc
				// keeps its value across the fill.
				ElvaRo.RenderingDefinitions.RectangleRD savedRect = new ElvaRo.RenderingDefinitions.RectangleRD(this.m_viewXY.natrc.X, this.m_viewXY.natrc.Y, this.m_viewXY.natrc.Width, this.m_viewXY.natrc.Height);
				// For print output, the fill uses m_rectForVectorPrint with the graphics transform
				// reset, then restores the saved transform.
				if (this.lmtcg == global::ElvaRo.Common.InternalEnums.Destination.Print)
				{
					System.Drawing.Drawing2D.Matrix transform = this.lmtlq.hjsyz.Transform;
					this.lmtlq.hjsyz.ResetTransform();
					this.ibivn(this.m_rectForVectorPrint, this.m_fillBackground, false, default(ElvaRo.RenderingDefinitions.RectangleRD), false, true);
					this.lmtlq.hjsyz.Transform = transform;
				}
				else
				{
					this.ibivn(fillRect, this.m_fillBackground, false, default(ElvaRo.RenderingDefinitions.RectangleRD), false, true);
				}
				this.m_viewXY.natrc = savedRect;
			}
		}
		/// <summary>
		/// Fills a rectangle with a solid or two-colour gradient, rotated about origin when rotate
		/// is set. A Solid fill passes m_color as both colours. The result from lmtlq is passed to
		/// dyckj to be drawn.
		/// </summary>
		private void FillRectangleGradient(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat origin, double angle, Fill fill, bool rotate)
		{
			ElvaRo.RenderingDefinitions.PointFloat center = new ElvaRo.RenderingDefinitions.PointFloat(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
			float width = rect.Width;
			float height = rect.Height;
			ElvaRo.RenderingDefinitions.PointFloat rotationOrigin = origin;
			// The origin offset moves the centre. Example: origin (0,0) on a 100 × 40 rectangle at
			// angle 0 gives an offset of (50,-20), so the centre moves by +50 in X and +20 in Y.
			ElvaRo.RenderingDefinitions.PointFloat originOffset = new ElvaRo.RenderingDefinitions.PointFloat((0.5f - origin.X) * width, (origin.Y - 0.5f) * height);
			PointFloat rotatedOffset = MathRoutines.Rotate(new PointFloat(originOffset.X, originOffset.Y), -MathRoutines.DegreesAsRadians(-angle));
			center.X += (int)rotatedOffset.X;
			center.Y -= (int)rotatedOffset.Y;
			ElvaRo.RenderingDefinitions.PointFloat transformOrigin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			DrawDataGdi gradient = null;
			double direction = fill.m_dGradientDirection % 360.0;
			// The gradient direction is added to the shape's angle. Example: angle 300 with
			// direction 90 gives 30. C# % keeps the sign, so -90 with direction 0 stays -90.
			double gradientAngle = (angle % 360.0 + direction) % 360.0;
			if (rotate)
			{
				// A rotation that is a multiple of 90 degrees about the centre keeps the rectangle
				// axis-aligned, so it goes through dyckt with the rect. Any other rotation goes
				// through dycku with the shifted centre and the size.
				if (angle % 90.0 == 0.0 && rotationOrigin.X == 0.5 && rotationOrigin.Y == 0.5)
				{
					// Solid passes m_color as both colours.
					gradient = this.lmtlq.dyckt(rect, angle, fill.m_color, (fill.m_enumGradientFillType == GradientFill.Solid) ? fill.m_color : fill.m_colorGradient, gradientAngle);
				}
				else
				{
					gradient = this.lmtlq.dycku(transformOrigin, center, width, height, (float)angle, fill.m_color, (fill.m_enumGradientFillType == GradientFill.Solid) ? fill.m_color : fill.m_colorGradient);
				}
			}
			else
			{
				gradient = this.lmtlq.dyckt(rect, 0.0, fill.m_color, (fill.m_enumGradientFillType == GradientFill.Solid) ? fill.m_color : fill.m_colorGradient, gradientAngle);
			}
			this.lmtlq.dyckj(gradient, true);
		}
	}
}
