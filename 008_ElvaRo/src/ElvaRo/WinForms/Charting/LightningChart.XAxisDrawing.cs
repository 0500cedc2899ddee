/*
 * Draws one X axis of the XY view and queues its text. RenderXAxis places the axis line
 * vertically, works out major and minor tick geometry and the axis's active area, converts each
 * tick value to a pixel X, and adds labels that pass the spacing and overlap tests to the caller's
 * labels list. It then fills grid strips, draws minor and major grid lines, the axis bar and its
 * highlight, ticks, scale nibs and a scale break, and finally queues the title and units items.
 * Each drawing step has one branch for hardwareRendering, which uses m_rd and DrawData cached on
 * the axis by cacheSet and axisIndex, and another that uses lmtlq with DrawDataGdi shapes disposed
 * right after drawing. A non-null segment narrows the pixel range and clips output to its
 * rectangle, by clip rect or by stencil; the stencil must be disabled again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// The three lists are shared with the caller and only appended to, so they collect items
		/// from every axis rendered into them. cacheSet selects which tick-value list and which
		/// cached grid and tick shapes are used (0 or 1); segment limits drawing to one part of a
		/// broken scale.
		/// </summary>
		private void RenderXAxis(Axes.AxisX axis, int cacheSet, int groupIndex, float graphTop, float graphHeight, int axisIndex, double minimum, double maximum, bool highlightEnabled, bool drawScaleNibs, bool drawAxis, bool drawGrid, bool drawTitles, ref List<BatchTextDrawItem> labels, ref List<BatchTextDrawItem> titleItems, ref List<BatchTextDrawItem> renderedTitles, bool hardwareRendering = true, Lcal segment = null)
		{
			// state carries the axis, the visible minimum and maximum and drawAxis; it is passed
			// by ref into rpicx for end-point labels, so fields set on it here are also read
			// there.
			var state = new dgjtm();
			state.pwndr = axis;
			state.pwnds = minimum;
			state.pwndt = maximum;
			state.pwndx = drawAxis;
			// A hidden axis returns before UpdateLabelFormat is called, so neither the opening nor
			// the closing call runs for it.
			if (!state.pwndr.m_bVisible)
			{
				return;
			}
			state.pwndr.UpdateLabelFormat(gtbbp.ljpln(85886));
			if (hardwareRendering)
			{
				// Cull mode is only set on the m_rd path; the other branch never touches m_rd
				// state here.
				m_rd.SetRenderState<Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
			}
			Views.ViewXY.AxisLayout axisLayout = m_viewXY.m_axisLayout;
			XAxisAutoPlacement autoPlacement = XAxisAutoPlacement.Off;
			if (axisLayout != null)
			{
				autoPlacement = axisLayout.m_XAxisAutoPlacement;
			}
			// With auto placement Off the axis sits at a percentage of the graph height, cast to
			// whole pixels; for example graphTop 50, graphHeight 400 and position 25 give 50 +
			// 0.25 * 400 = 150. Any other auto placement puts the axis at graphTop.
			float axisY = (int)(autoPlacement == XAxisAutoPlacement.Off ? graphTop + (float)(state.pwndr.m_dPositionInPercents / 100d * graphHeight) : graphTop);
			var majorTickLength = 0;
			var minorTickLength = 0;
			var labelGap = (int)state.pwndr.m_dLabelTickGap;
			double[] tickValues = null;
			bool[] tickGridVisible = null;
			double[] tickLengths = null;
			int[] tickColors = null;
			var customTickMaxLength = 0.0d;
			// The custom tick list is refreshed here so the GetCustomTicksPositions call just below reads current
			// values.
			if (state.pwndr.m_bCustomTicksEnabled && state.pwndr.m_bCustomTicksSortPending)
			{
				state.pwndr.UpdateSortedCustomAxisTickList();
			}
			if (state.pwndr.m_bCustomTicksEnabled)
			{
				// With custom ticks the tick values come from the axis's custom list, clipped to
				// the visible range, and the per-tick grid flags, lengths and colors plus the
				// longest custom tick length are returned through the ref arguments.
				tickValues = state.pwndr.GetCustomTicksPositions(state.pwnds, state.pwndt, ref tickGridVisible, ref tickLengths, ref tickColors, drawGrid, state.pwndx, ref customTickMaxLength);
			}
			// A custom axis uses its longest custom tick as the major tick length so that shorter
			// ticks can be drawn relative to it; a hidden major tick style forces the length to 0
			// either way.
			if (state.pwndr.m_majorTickStyle != null)
			{
				if (state.pwndr.m_bCustomTicksEnabled)
				{
					majorTickLength = (int)customTickMaxLength;
				}
				else
				{
					majorTickLength = state.pwndr.m_majorTickStyle.m_iLineLength;
				}
				if (!state.pwndr.m_majorTickStyle.m_bVisible)
				{
					majorTickLength = 0;
				}
			}
			if (state.pwndr.m_minorTickStyle != null && state.pwndr.m_minorTickStyle.m_bVisible)
			{
				minorTickLength = state.pwndr.m_minorTickStyle.m_iLineLength;
			}
			// The offset shifts tick starts so they align with the axis bar: Top alignment moves
			// them up by the full thickness, Center by half, truncated toward zero. For thickness
			// 3, Top gives -3 and Center gives (int)-1.5 = -1.
			var thicknessOffset = 0;
			if (state.pwndr.m_enumAlignment == AlignmentVertical.Top)
			{
				thicknessOffset = (int)(-state.pwndr.m_dAxisThickness);
			}
			else if (state.pwndr.m_enumAlignment == AlignmentVertical.Center)
			{
				thicknessOffset = (int)(-state.pwndr.m_dAxisThickness / 2d);
			}
			// pwndu is the axis width in pixels; the active area spans it horizontally from lmtkp.
			state.pwndu = ibitf();
			state.pwndr.m_rectAxisActiveArea.X = lmtkp;
			state.pwndr.m_rectAxisActiveArea.Width = state.pwndu;
			if (state.pwndr.m_bLabelsVisible)
			{
				// GetClientSize is called only while nauyw is not positive, before nauyw is read
				// on the next statement.
				if (state.pwndr.nauyw <= 0f)
				{
					state.pwndr.GetClientSize(axisLayout, axisIndex, state.pwnds, state.pwndt, lmtgt, state.pwndu);
				}
				// With labels shown, the active area height is the axis thickness plus a gap on
				// each side of the labels plus nauyw; without labels it is thickness plus one gap.
				state.pwndr.m_rectAxisActiveArea.Height = (int)(state.pwndr.m_dAxisThickness + 2d * state.pwndr.m_dLabelTickGap + state.pwndr.nauyw);
			}
			else
			{
				state.pwndr.m_rectAxisActiveArea.Height = (int)(state.pwndr.m_dAxisThickness + state.pwndr.m_dLabelTickGap);
			}
			// The active area is never shorter than the longest visible tick, so the whole tick
			// stays inside it.
			state.pwndr.m_rectAxisActiveArea.Height = Math.Max(state.pwndr.m_rectAxisActiveArea.Height, majorTickLength);
			state.pwndr.m_rectAxisActiveArea.Height = Math.Max(state.pwndr.m_rectAxisActiveArea.Height, minorTickLength);
			float majorTickStart = axisY + thicknessOffset;
			if (state.pwndr.m_majorTickStyle != null)
			{
				if (state.pwndr.m_majorTickStyle.m_enumAlignment == Alignment.Center)
				{
					// Center alignment centers the tick on the axis bar. Example: axisY 150, tick
					// length 8, thickness 3, offset -1 gives 150 - 4 - 1 + 1 = 146, so the tick
					// runs 146 to 154.
					majorTickStart = axisY - majorTickLength / 2 + thicknessOffset + (int)(state.pwndr.m_dAxisThickness / 2d);
					state.pwndr.m_rectAxisActiveArea.Y = (int)majorTickStart;
				}
				else if (state.pwndr.m_majorTickStyle.m_enumAlignment == Alignment.Near)
				{
					// Near alignment ends the tick at the bar's far edge and puts the active area
					// above axisY. Example: axisY 150, tick length 8, thickness 3, offset -1 gives
					// 150 - 8 - 1 + 3 = 144, ending at 152.
					majorTickStart = axisY - majorTickLength + thicknessOffset + (int)state.pwndr.m_dAxisThickness;
					state.pwndr.m_rectAxisActiveArea.Y = (int)axisY - state.pwndr.m_rectAxisActiveArea.Height;
				}
				else
				{
					state.pwndr.m_rectAxisActiveArea.Y = (int)majorTickStart;
				}
			}
			else
			{
				// Without a major tick style the active area Y is taken from the unshifted start
				// before majorTickStart is moved up by the (zero) tick length.
				state.pwndr.m_rectAxisActiveArea.Y = (int)majorTickStart;
				majorTickStart = axisY - majorTickLength + thicknessOffset;
			}
			var majorTickEnd = majorTickStart + majorTickLength;
			// pwneb is the label baseline: on the axis line by default, labelGap above the tick
			// start for Near, labelGap below the tick end for Far.
			state.pwneb = axisY;
			if (state.pwndr.m_enumLabelsPos == Alignment.Near)
			{
				state.pwneb = majorTickStart - labelGap;
			}
			if (state.pwndr.m_enumLabelsPos == Alignment.Far)
			{
				state.pwneb = majorTickEnd + labelGap;
			}
			// Minor ticks use the same Center and Near rules as the major ticks but with their own
			// length; any other alignment starts at axisY plus the offset.
			float minorTickStart = axisY + thicknessOffset;
			if (state.pwndr.m_minorTickStyle != null)
			{
				if (state.pwndr.m_minorTickStyle.m_enumAlignment == Alignment.Center)
				{
					minorTickStart = axisY - minorTickLength / 2 + thicknessOffset + (int)(state.pwndr.m_dAxisThickness / 2d);
				}
				else if (state.pwndr.m_minorTickStyle.m_enumAlignment == Alignment.Near)
				{
					minorTickStart = axisY - minorTickLength + thicknessOffset + (int)state.pwndr.m_dAxisThickness;
				}
			}
			var minorTickEnd = minorTickStart + minorTickLength;
			gtayv tickCache;
			tickCache = state.pwndr.navbq.yxkhp;
			// Unless custom ticks are on, tick values come from the axis's tick data: set 0
			// indexes yxkhn by navbn, other sets index yxkho by navbo, and only when yxkho is not
			// empty; otherwise tickValues can stay null and no ticks are drawn.
			if (cacheSet == 0)
			{
				if (!state.pwndr.m_bCustomTicksEnabled)
				{
					tickValues = state.pwndr.navbq.yxkhn[state.pwndr.navbn].oqoiv;
				}
			}
			else if (!state.pwndr.m_bCustomTicksEnabled && 0 < state.pwndr.navbq.yxkho.Count)
			{
				tickValues = state.pwndr.navbq.yxkho[state.pwndr.navbo].oqoiv;
			}
			var labelFormat = state.pwndr.navcq;
			state.pwndz = state.pwndr.navcr;
			var logarithmic = state.pwndr.m_scaleType == ScaleType.Logarithmic;
			// pwndv and pwndw are the left and right pixel limits used for coordinate conversion
			// and filtering; by default they span the graph from lmtkp to lmtct - lmtkr.
			state.pwndv = lmtkp;
			state.pwndw = lmtct - lmtkr;
			// A segment moves the left limit to its left edge and keeps the smaller of the current
			// right limit and its right edge plus half a pixel, then recomputes the width.
			// Example: limits 40..600 with a segment 200..350 give 200..350.5, width 150.
			if (segment != null)
			{
				state.pwndv = (int)segment.oqoit.Left;
				state.pwndw = (int)(state.pwndw < segment.oqoit.Right ? state.pwndw : segment.oqoit.Right + 0.5f);
				state.pwndu = (int)(state.pwndw - state.pwndv);
			}
			var tickCount = 0;
			if (tickValues != null)
			{
				tickCount = tickValues.Length;
			}
			// Each tick takes two consecutive points, start then end of its line, so the array
			// holds tickCount * 2 entries and pointIndex advances by 2.
			var majorTickPoints = new RenderingDefinitions.PointFloat[tickCount * 2];
			var reversed = state.pwndr.m_bReversed;
			RenderingDefinitions.PointFloat[] minorTickPoints = null;
			if (tickCount >= 1)
			{
				var labelState = new dgjtn();
				labelState.txyvy = new RenderingDefinitions.PointFloat();
				labelState.txyvz = state.pwndr.nauzl;
				labelState.txywa = state.pwndr.m_labelsFontColor;
				labelState.txywb = RenderingDefinitions.RectangleRD.Empty;
				labelState.txyvw = 0;
				labelState.txyvx = 0;
				var labelCount = 0;
				if (labelFormat != state.pwndr.navcq)
				{
					labelFormat = state.pwndr.navcq;
				}
				if (state.pwndz != state.pwndr.navcr)
				{
					state.pwndz = state.pwndr.navcr;
				}
				// When nnmeg is true the empty pwndz format is filled in automatically; otherwise
				// the empty labelFormat is. Either way CalculateAutolabelsFormat derives the
				// format from nauyq.
				if (state.pwndr.nnmeg())
				{
					if (string.IsNullOrEmpty(state.pwndz))
					{
						string format = "";
						var factor = 1d;
						state.pwndr.CalculateAutolabelsFormat(state.pwndr.nauyq, ref format, ref factor, double.NaN);
						state.pwndz = format;
					}
				}
				else if (string.IsNullOrEmpty(labelFormat))
				{
					string format = "";
					var factor = 1d;
					state.pwndr.CalculateAutolabelsFormat(state.pwndr.nauyq, ref format, ref factor, double.NaN);
					labelFormat = format;
				}
				// GetXLabelsStep returns how many ticks apart labels are placed and writes txyvw
				// and txyvx, which are used below to estimate label width from string length.
				var labelStep = GetXLabelsStep(state.pwndr, state.pwnds, state.pwndt, labelFormat, state.pwndz, tickValues, tickCount, labelState.txyvz, lmtgt, ref labelState.txyvw, ref labelState.txyvx);
				// lastLabelEdge is the pixel edge of the last accepted label. It starts beyond the
				// start side of the axis, the left in normal order and the right edge in reversed
				// order, so the first label always passes the spacing test.
				var lastLabelEdge = -state.pwndr.nauxv / 2;
				if (reversed)
				{
					if (segment != null)
					{
						lastLabelEdge = (int)(segment.oqoit.Right + state.pwndr.nauxv / 2);
					}
					else
					{
						lastLabelEdge = lmtct + state.pwndr.nauxv / 2;
					}
				}
				// Custom ticks without division reduction show every label; the spacing test is
				// skipped for them.
				var showAllLabels = state.pwndr.m_bCustomTicksEnabled && !state.pwndr.m_bDivisionReduction;
				// txyvs is the minimum pixel gap required between neighbouring labels in the
				// spacing tests below.
				labelState.txyvs = 4;
				labelState.txyvu = tickCache.vuomg;
				var pointIndex = 0;
				// The label width list is rebuilt by xqroh whenever it is missing or its count no
				// longer matches the number of ticks.
				if (state.pwndr.m_listLabelWidths == null || state.pwndr.m_listLabelWidths.Count != tickCount)
				{
					state.pwndr.xqroh(tickValues, tickCache);
				}
				var halfLabelWidth = 0;
				// Overlap against rectangles already in navcf is only checked when the axis
				// HasScales.
				var checkOverlap = state.pwndr.HasScales();
				var labelRect = new RenderingDefinitions.RectangleRD();
				var lastLabelRect = new RenderingDefinitions.RectangleRD();
				for (var tickIndex = 0; tickIndex < tickCount; tickIndex++)
				{
					var tickValue = tickValues[tickIndex];
					// The tick value is converted to a pixel X between the left and right limits
					// and rounded, so tick lines and labels land on whole pixels.
					labelState.txyvt = (float)state.pwndr.ValueToCoordConversion(state.pwnds, state.pwndr.nnmeo(state.pwnds), state.pwndr.nnmeo(state.pwndt), tickValue, labelState.txyvu, state.pwndu, state.pwndv, state.pwndw);
					labelState.txyvv = MathRoutines.RoundToInt(labelState.txyvt);
					majorTickPoints[pointIndex].X = labelState.txyvv;
					majorTickPoints[pointIndex].Y = majorTickStart;
					majorTickPoints[pointIndex + 1].X = labelState.txyvv;
					// A custom tick shorter than the longest one ends earlier: with
					// majorTickLength 10 and this tick's length 6 the end moves up by 4, leaving a
					// 6-pixel tick that starts at the shared start.
					if (state.pwndr.m_bCustomTicksEnabled && tickLengths.Length != 0)
					{
						majorTickPoints[pointIndex + 1].Y = majorTickEnd - (majorTickLength - (float)tickLengths[tickIndex]);
					}
					else
					{
						majorTickPoints[pointIndex + 1].Y = majorTickEnd;
					}
					// Labels are considered only when the axis is drawn, labels are visible and
					// the tick lies inside the visible range; labelCount counts these ticks even
					// if the label is later dropped.
					if (state.pwndx && state.pwndr.m_bLabelsVisible && state.pwnds <= tickValue && tickValue <= state.pwndt)
					{
						labelCount++;
						state.pwndy = state.pwndr.DoFormatLabelValue(tickValue, state.pwndz, labelFormat, out var valueFormatted);
						if (!string.IsNullOrEmpty(state.pwndy))
						{
							// Label width is estimated from string length times txyvx over txyvw.
							// Example: a 4-character label with txyvx 28 and txyvw 4 gives 28
							// pixels, half width 14. A zero txyvw yields width 0, and then no
							// label is drawn.
							if (0 < labelState.txyvw)
							{
								state.pwnea = (int)(state.pwndy.Length * (float)labelState.txyvx / labelState.txyvw);
							}
							else
							{
								state.pwnea = 0;
							}
							if (state.pwnea > 0)
							{
								halfLabelWidth = state.pwnea / 2;
								var drawLabel = false;
								// On a custom axis the first tick is always labelled; later ones
								// must clear the previous label by txyvs pixels, with one pixel of
								// tolerance.
								if (state.pwndr.m_bCustomTicksEnabled)
								{
									if (showAllLabels || tickIndex == 0)
									{
										drawLabel = true;
									}
									else if (reversed)
									{
										if (labelState.txyvv + halfLabelWidth + labelState.txyvs < lastLabelEdge + 1)
										{
											drawLabel = true;
										}
									}
									else if (lastLabelEdge - 1 < labelState.txyvv - halfLabelWidth - labelState.txyvs)
									{
										drawLabel = true;
									}
									if (drawLabel)
									{
										if (reversed)
										{
											lastLabelEdge = labelState.txyvv - halfLabelWidth;
										}
										else
										{
											lastLabelEdge = labelState.txyvv + halfLabelWidth;
										}
									}
								}
								else if (showAllLabels || tickIndex % labelStep == 0 || tickIndex == tickCount - 1 && labelStep == 1)
								{
									if (showAllLabels)
									{
										drawLabel = true;
										if (state.pwndr.m_bReversed)
										{
											lastLabelEdge = labelState.txyvv - halfLabelWidth;
										}
										else
										{
											lastLabelEdge = labelState.txyvv + halfLabelWidth;
										}
									}
									else if (state.pwndr.m_bReversed)
									{
										if (labelState.txyvv + halfLabelWidth + labelState.txyvs < lastLabelEdge)
										{
											drawLabel = true;
											lastLabelEdge = labelState.txyvv - halfLabelWidth;
										}
									}
									else if (lastLabelEdge < labelState.txyvv - halfLabelWidth - labelState.txyvs)
									{
										drawLabel = true;
										lastLabelEdge = labelState.txyvv + halfLabelWidth;
									}
								}
								// A passing label is still dropped when its anchor X lies more
								// than one pixel outside the left or right limit.
								if (drawLabel && state.pwndv <= labelState.txyvv + 1 && labelState.txyvv - 1 <= state.pwndw)
								{
									labelState.txyvy.X = labelState.txyvv;
									labelState.txyvy.Y = MathRoutines.RoundToInt(state.pwneb);
									if (state.pwndr.m_bLabelsVisible)
									{
										if (checkOverlap)
										{
											// With overlap checking the label text is measured and
											// its rectangle at the anchor is tested against every
											// rectangle in navcf; any intersection drops the
											// label.
											var textSize = lmtgt.Invoke(state.pwndy, labelState.txyvz);
											labelRect = new RenderingDefinitions.RectangleRD(labelState.txyvy, textSize.Size);
											foreach (var occupied in state.pwndr.navcf)
											{
												if (occupied.IntersectsWith(labelRect))
												{
													drawLabel = false;
													break;
												}
											}
										}
										if (drawLabel)
										{
											labels.Add(new BatchTextDrawItem(state.pwndr.m_majorTickStyle, state.pwndr.m_title, state.pwndy, labelState.txyvy, labelState.txyvz, labelState.txywa, ElvaRo.RenderingDefinitions.Alignment.Center, (ElvaRo.RenderingDefinitions.Alignment)state.pwndr.m_enumLabelsPos, state.pwndr.m_dLabelsAngle, ref labelState.txywb));
											// Only the rectangle of the last drawn label is
											// remembered for adding to navcf after the loop.
											lastLabelRect = labelRect;
										}
									}
								}
							}
						}
					}
					pointIndex += 2;
				}
				// A width above zero means at least one label was measured and drawn during this
				// call.
				if (checkOverlap && 0f < lastLabelRect.Width)
				{
					state.pwndr.navcf.Add(lastLabelRect);
				}
				// A threshold of -1 disables the limit; otherwise end-point labels are allowed
				// only while fewer regular labels than the threshold were considered.
				var endPointLabelsAllowed = state.pwndr.m_iEndPointMajorTickThreshold > -1 ? labelCount < state.pwndr.m_iEndPointMajorTickThreshold : true;
				if (state.pwndx && state.pwndr.m_bLabelsVisible && state.pwndr.m_bEndPointLabelsVisible & endPointLabelsAllowed)
				{
					// A minimum end-point label is added when no regular label was considered or
					// the visible minimum lies before the first tick; rpicx gets the first queued
					// label, or null and -1 when the list is empty.
					if (labelCount == 0 || state.pwnds < tickValues[0])
					{
						var firstIndex = labels.Count > 0 ? 0 : -1;
						var firstLabel = firstIndex >= 0 ? labels[firstIndex] : null;
						labelState.rpicx(state.pwnds, firstLabel, firstIndex, labelState.rpicv, ref labels, ref state);
					}
					// The maximum end-point label mirrors this, using the last tick and the last
					// item in the list.
					if (labelCount == 0 || state.pwndt > tickValues[tickValues.Length - 1])
					{
						var lastIndex = labels.Count - 1;
						var lastLabel = lastIndex >= 0 ? labels[lastIndex] : null;
						labelState.rpicx(state.pwndt, lastLabel, lastIndex, labelState.rpicw, ref labels, ref state);
					}
				}
				double[] minorTickValues = null;
				// Minor tick points are built when either the minor grid or the minor ticks are
				// visible, since both draw from them.
				if (state.pwndr.m_minorGrid != null && state.pwndr.m_minorGrid.m_bVisible
					|| state.pwndr.m_minorTickStyle != null && state.pwndr.m_minorTickStyle.m_bVisible)
				{
					if (tickCount > 0)
					{
						if (logarithmic)
						{
							// Logarithmic axes derive minor ticks from the major tick pixel
							// positions and the log base and also return their values; linear axes
							// compute them from the tick values and the pixel range.
							minorTickPoints = MakeMinorTicksFromMajorTickCoordsLog(majorTickPoints, tickValues, true, state.pwndr.m_iMinorDivCount, (float)minorTickStart, (float)minorTickEnd, state.pwndv, state.pwndw, reversed, state.pwndr.m_dLogBase, state.pwndr, out minorTickValues);
						}
						else
						{
							minorTickPoints = CreateMinorTickPoints(tickValues, state.pwndr, state.pwnds, state.pwndt, labelState.txyvu, state.pwndu, (float)minorTickStart, (float)minorTickEnd, state.pwndv, state.pwndw);
						}
					}
				}
				// labels.Count here counts every item in the shared list, including items added
				// before this call, and is compared to the end-point threshold.
				if (state.pwndx && logarithmic && minorTickPoints != null && minorTickPoints.Length != 0 && labels.Count <= state.pwndr.m_iEndPointMajorTickThreshold && state.pwndr.m_bEndPointLabelsVisible)
				{
					labelState.txyvy.Y = state.pwneb;
					AddEndPointLabel(state.pwndz, labelState.txyvy, labelState.txyvz, labelState.txywa, labelState.txywb, 2, majorTickPoints, minorTickPoints, minorTickValues, labels, state.pwndr, state.pwndr.m_title, ElvaRo.RenderingDefinitions.Alignment.Center, (ElvaRo.RenderingDefinitions.Alignment)state.pwndr.m_enumLabelsPos);
				}
				var majorPointCount = majorTickPoints.Length;
				// Grid strips are drawn only for the axis the layout names as the X grid axis, and
				// only when the layout asks for X or both strip directions.
				if (axisLayout != null && axisIndex == axisLayout.m_iXGridAxisIndex && drawGrid)
				{
					if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both || axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
					{
						if (state.pwndr.m_bCustomTicksEnabled)
						{
							var customTickCount = state.pwndr.nauyg.Count;
							if (customTickCount > 1)
							{
								m_listGridFillRectsX.Clear();
								// Custom ticks are taken in pairs (0,1), (2,3) and so on, the
								// inner increment moving to the end tick of each pair; an odd last
								// tick has no partner and yields no strip.
								for (var customTickIndex = 0; customTickIndex < customTickCount; customTickIndex++)
								{
									var startTick = state.pwndr.nauyg[customTickIndex];
									var startX = MathRoutines.RoundToInt((float)state.pwndr.ValueToCoordConversion(state.pwnds, state.pwndr.nnmeo(state.pwnds), state.pwndr.nnmeo(state.pwndt), startTick.m_dValue, labelState.txyvu, state.pwndu, state.pwndv, state.pwndw));
									customTickIndex++;
									if (customTickIndex < customTickCount)
									{
										var endTick = state.pwndr.nauyg[customTickIndex];
										var endX = MathRoutines.RoundToInt((float)state.pwndr.ValueToCoordConversion(state.pwnds, state.pwndr.nnmeo(state.pwnds), state.pwndr.nnmeo(state.pwndt), endTick.m_dValue, labelState.txyvu, state.pwndu, state.pwndv, state.pwndw));
										var stripStart = 0f;
										var stripEnd = 0f;
										var addStrip = false;
										// When only one tick of a pair is among the visible tick
										// values, the strip runs to the axis maximum or from the
										// axis minimum instead. Example: ticks 10 and 20 with only
										// 10 visible give a strip from 10 to m_dMaximum. When
										// neither is visible no strip is added.
										if (ChartExtensions.ContainsValue(tickValues, startTick.m_dValue) && ChartExtensions.ContainsValue(tickValues, endTick.m_dValue))
										{
											stripStart = startX;
											stripEnd = endX;
											addStrip = true;
										}
										else if (ChartExtensions.ContainsValue(tickValues, startTick.m_dValue) && !ChartExtensions.ContainsValue(tickValues, endTick.m_dValue))
										{
											stripStart = startX;
											stripEnd = MathRoutines.RoundToInt((float)state.pwndr.ValueToCoordConversion(state.pwnds, state.pwndr.nnmeo(state.pwnds), state.pwndr.nnmeo(state.pwndt), state.pwndr.m_dMaximum, labelState.txyvu, state.pwndu, state.pwndv, state.pwndw));
											addStrip = true;
										}
										else if (!ChartExtensions.ContainsValue(tickValues, startTick.m_dValue) && ChartExtensions.ContainsValue(tickValues, endTick.m_dValue))
										{
											stripStart = MathRoutines.RoundToInt((float)state.pwndr.ValueToCoordConversion(state.pwnds, state.pwndr.nnmeo(state.pwnds), state.pwndr.nnmeo(state.pwndt), state.pwndr.m_dMinimum, labelState.txyvu, state.pwndu, state.pwndv, state.pwndw));
											stripEnd = endX;
											addStrip = true;
										}
										if (addStrip)
										{
											var strip = new RenderingDefinitions.RectangleRD();
											// Strips span the plot area vertically, from lmtkq
											// with height lmtcs - lmtks - lmtkq.
											strip.Y = lmtkq;
											strip.Height = lmtcs - lmtks - lmtkq;
											strip.Width = Math.Abs(stripStart - stripEnd);
											strip.X = Math.Min(stripStart, stripEnd);
											m_listGridFillRectsX.Add(strip);
										}
									}
								}
							}
						}
						else if (2 < majorPointCount)
						{
							var valueIndex = 0;
							var valueCount = tickValues.Length;
							// navcs holds the value that anchors the strip pattern between calls;
							// while it is NaN or zero it is set from the first tick value that is
							// neither.
							while ((ChartTools.IsNaN(state.pwndr.navcs) || state.pwndr.navcs == 0d)
								&& valueIndex < valueCount)
							{
								state.pwndr.navcs = tickValues[valueIndex++];
							}
							// The pattern repeats every two tick intervals. When the first tick's
							// phase in that period differs from the anchor's by more than an
							// eighth of it, the strips start one tick later. Example: ticks 10,
							// 20, 30 with anchor 0: period 20, |10 - 0| = 10 > 2.5, so navcs
							// becomes 20 and firstPoint 2.
							var stripPeriod = (tickValues[1] - tickValues[0]) * 2;
							var firstPoint = 0;
							if (stripPeriod / 8d <
								Math.Abs(Math.Abs(tickValues[0] % stripPeriod) -
										 Math.Abs(state.pwndr.navcs % stripPeriod)))
							{
								state.pwndr.navcs = tickValues[1];
								firstPoint = 2;
							}
							else
							{
								state.pwndr.navcs = tickValues[0];
							}
							var strip = new RenderingDefinitions.RectangleRD();
							strip.Y = lmtkq;
							strip.Height = lmtcs - lmtks - lmtkq;
							var pointPos = firstPoint;
							m_listGridFillRectsX.Clear();
							var left = (int)state.pwndv;
							var right = (int)state.pwndw;
							var pointCount = majorTickPoints.Length;
							// The first strip X and the tick spacing come from points 0 and 2, the
							// start points of the first two ticks.
							strip.X = majorTickPoints[2].X;
							var tickSpacing = Math.Abs(majorTickPoints[0].X - majorTickPoints[2].X);
							var direction = reversed ? -1f : 1f;
							// pointPos moves by 4, skipping every other tick interval, and
							// continues up to two points past the end. Strips past the last tick,
							// or before the first, are extrapolated by one tick spacing in the
							// axis direction, which is negated when reversed.
							for (; left <= strip.X + strip.Width &&
								   (right >= strip.X && pointPos <= pointCount + 2); pointPos += 4)
							{
								var stripStartX = 0f;
								var stripEndX = 0f;
								stripEndX = pointPos < pointCount ? majorTickPoints[pointPos].X : strip.X + (strip.Width + 2f * tickSpacing) * direction;
								stripStartX = pointPos < 2 || pointPos > pointCount ? stripEndX - tickSpacing * direction : majorTickPoints[pointPos - 2].X;
								strip.Width = Math.Abs(stripEndX - stripStartX);
								strip.X = Math.Min(stripStartX, stripEndX);
								m_listGridFillRectsX.Add(strip);
							}
						}
						if (0 < m_listGridFillRectsX.Count)
						{
							if (hardwareRendering)
							{
								// The clip rectangle is saved, narrowed to the segment or to the
								// plot area, and restored after the strips are drawn; the strip
								// shape is disposed right after drawing.
								var previousClip = m_rd.GetClipRect();
								if (segment != null)
								{
									m_rd.SetClipRect(segment.oqoit);
								}
								else
								{
									m_rd.SetClipRect(new RenderingDefinitions.RectangleRD(lmtkp, lmtkq, state.pwndu, lmtcs - lmtkq - lmtks));
								}
								var stripShape = m_rd.MakeRectListDrawData(m_listGridFillRectsX.ToArray(), state.pwndr.navcu, state.pwndr.navcu, RenderingDefinitions.Direction.None, 0f, state.pwndr.navcu);
								m_rd.DrawWithDrawData(stripShape);
								m_rd.SetClipRect(previousClip);
								DrawData.Dispose(stripShape);
							}
							else
							{
								var previousClip = lmtlq.dyckz();
								if (segment != null)
								{
									lmtlq.dycla(segment.oqoit);
								}
								else
								{
									lmtlq.dycla(new RenderingDefinitions.RectangleRD(lmtkp, lmtkq, state.pwndu, lmtcs - lmtkq - lmtks));
								}
								var stripShape = lmtlq.dyclj(m_listGridFillRectsX.ToArray(), state.pwndr.navcu, state.pwndr.navcu, Direction.None, 0f, state.pwndr.navcu);
								lmtlq.dyckj(stripShape, true);
								lmtlq.dycla(previousClip);
								DrawData.Dispose(stripShape);
							}
						}
					}
				}
				if (drawGrid)
				{
					if (state.pwndr.m_minorGrid != null && state.pwndr.m_minorGrid.m_bVisible && !state.pwndr.m_bCustomTicksEnabled)
					{
						var minorGridPoints = GetFilteredLinePointsX(minorTickPoints, state.pwndv, state.pwndw);
						if (cacheSet == 0)
						{
							// On a broken scale the cached minor grid for set 0 is discarded, so
							// it is rebuilt for every segment rather than reused.
							if (state.pwndr.IsBrokenScale(cacheSet))
							{
								DrawData.DisposeAndNull(ref state.pwndr.navbf);
							}
							if (hardwareRendering)
							{
								// Grid line shapes are created only while their cache field is
								// null, so later calls redraw the stored shape without rebuilding
								// it from the current points.
								if (state.pwndr.navbf == null)
								{
									m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref state.pwndr.navbf, GenerateDashedGridLinesData(minorGridPoints, true, state.pwndr.m_minorGrid),
										true, 1f, ChartExtensions.ToLineDashAlt(state.pwndr.m_minorGrid.m_enumPattern), state.pwndr.m_minorGrid.m_iPatternScale,
										ElvaRo.RenderingDefinitions.LineAntialias.None, state.pwndr.m_minorGrid.m_color.ToArgb(),
										ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
								}
								// For a segment, its rectangle is written as a stencil before the
								// grid is drawn, limiting the lines to the segment.
								if (segment != null)
								{
									var clipShape = m_rd.MakeRectangleRotatedDrawData(segment.oqoit, 0d, RenderingDefinitions.ColorRD.White);
									m_rd.DrawDataAsStencil(clipShape);
									DrawData.DisposeAndNull(ref clipShape);
								}
								m_rd.DrawWithDrawData(state.pwndr.navbf);
							}
							else
							{
								var gridShape = lmtlq.dycko(GenerateDashedGridLinesData(minorGridPoints, true, state.pwndr.m_minorGrid),
									true, 1f, ChartExtensions.ToLineDash(state.pwndr.m_minorGrid.m_enumPattern), state.pwndr.m_minorGrid.m_iPatternScale, ElvaRo.RenderingDefinitions.LineAntialias.None,
									state.pwndr.m_minorGrid.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
								if (segment != null)
								{
									var clipShape = lmtlq.dyckt(segment.oqoit, 0d, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, 0d);
									lmtlq.dycka(clipShape);
									lmtlq.dycke();
									clipShape.Dispose();
								}
								lmtlq.dyckj(gridShape, true);
								gridShape.Dispose();
							}
						}
						else if (cacheSet == 1)
						{
							if (hardwareRendering)
							{
								if (state.pwndr.navbh == null)
								{
									m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref state.pwndr.navbh, GenerateDashedGridLinesData(minorGridPoints, true, state.pwndr.m_minorGrid), true, 1f, ChartExtensions.ToLineDashAlt(state.pwndr.m_minorGrid.m_enumPattern), state.pwndr.m_minorGrid.m_iPatternScale,
										ElvaRo.RenderingDefinitions.LineAntialias.None, state.pwndr.m_minorGrid.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
								}
								m_rd.DrawWithDrawData(state.pwndr.navbh);
							}
							else
							{
								var gridShape = lmtlq.dycko(GenerateDashedGridLinesData(minorGridPoints, true, state.pwndr.m_minorGrid),
									true, 1f, ChartExtensions.ToLineDash(state.pwndr.m_minorGrid.m_enumPattern), state.pwndr.m_minorGrid.m_iPatternScale, ElvaRo.RenderingDefinitions.LineAntialias.None,
									state.pwndr.m_minorGrid.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
								lmtlq.dyckj(gridShape, true);
								gridShape.Dispose();
							}
						}
						// The stencil is disabled again after the minor grid whenever a segment
						// was given.
						if (segment != null)
						{
							if (hardwareRendering)
							{
								m_rd.DisableStencil();
							}
							else
							{
								lmtlq.dyckg();
							}
						}
					}
					if (state.pwndr.m_majorGrid != null && state.pwndr.m_majorGrid.m_bVisible)
					{
						// Major grid points are filtered with half a pixel of tolerance on each
						// side, so lines on the exact range edges survive rounding.
						var majorGridPoints = GetFilteredLinePointsX(majorTickPoints, state.pwndv - 0.5f, state.pwndw + 0.5f);
						if (cacheSet == 0)
						{
							if (hardwareRendering)
							{
								if (state.pwndr.navbg == null)
								{
									var gridColor = state.pwndr.m_majorGrid.m_color.ToArgb();
									// Custom ticks give each grid line its own color from the
									// per-tick colors and grid flags; the width passed in is the
									// segment width or lmtct.
									if (state.pwndr.m_bCustomTicksEnabled)
									{
										int[] lineColors = null;
										if (segment != null)
										{
											lineColors = state.pwndr.GetGridLineColors(majorGridPoints, tickColors, tickGridVisible, m_viewXY, lmtcs, (int)segment.oqoit.Width, state.pwndr.m_majorGrid);
										}
										else
										{
											lineColors = state.pwndr.GetGridLineColors(majorGridPoints, tickColors, tickGridVisible, m_viewXY, lmtcs, lmtct, state.pwndr.m_majorGrid);
										}
										m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref state.pwndr.navbg,
											GenerateDashedGridLinesData(majorGridPoints, true, state.pwndr.m_majorGrid), true, 1f, ChartExtensions.ToLineDashAlt(state.pwndr.m_majorGrid.m_enumPattern), state.pwndr.m_majorGrid.m_iPatternScale,
											ElvaRo.RenderingDefinitions.LineAntialias.None,
											gridColor, ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, lineColors, true);
									}
									else
									{
										m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref state.pwndr.navbg,
											GenerateDashedGridLinesData(majorGridPoints, true, state.pwndr.m_majorGrid), true, 1f, ChartExtensions.ToLineDashAlt(state.pwndr.m_majorGrid.m_enumPattern), state.pwndr.m_majorGrid.m_iPatternScale,
											ElvaRo.RenderingDefinitions.LineAntialias.None,
											gridColor, ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
									}
								}
								if (segment != null)
								{
									var clipShape = m_rd.MakeRectangleRotatedDrawData(segment.oqoit, 0d, RenderingDefinitions.ColorRD.White);
									m_rd.DrawDataAsStencil(clipShape);
									DrawData.DisposeAndNull(ref clipShape);
								}
								m_rd.DrawWithDrawData(state.pwndr.navbg);
								if (segment != null)
								{
									m_rd.DisableStencil();
								}
							}
							else
							{
								// The non-hardware major grid uses a temporary one-pixel LineStyle
								// from the grid's color and pattern, disposed after drawing.
								var gridLineStyle = new LineStyle(null);
								gridLineStyle.m_enumAntiAliasing = LineAntialias.None;
								gridLineStyle.natja = state.pwndr.m_majorGrid.m_color;
								gridLineStyle.m_enumPattern = state.pwndr.m_majorGrid.m_enumPattern;
								gridLineStyle.m_iPatternScale = state.pwndr.m_majorGrid.m_iPatternScale;
								gridLineStyle.m_dWidth = 1d;
								DrawDataGdi gridShape;
								if (state.pwndr.m_bCustomTicksEnabled)
								{
									var lineColors = state.pwndr.GetGridLineColors(majorTickPoints, tickColors, tickGridVisible, m_viewXY, lmtcs, lmtct, state.pwndr.m_majorGrid);
									gridShape = lmtlq.dyckq(CreateGraphSpanningLinePoints(majorGridPoints, true), true, gridLineStyle, false, lineColors);
								}
								else
								{
									gridShape = lmtlq.dyckn(CreateGraphSpanningLinePoints(majorGridPoints, true), true, gridLineStyle, false);
								}
								if (segment != null)
								{
									var clipShape = lmtlq.dyckt(segment.oqoit, 0d, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, 0d);
									lmtlq.dyckd();
									lmtlq.dycka(clipShape);
									lmtlq.dycke();
									clipShape.Dispose();
								}
								lmtlq.dyckj(gridShape, true);
								if (segment != null)
								{
									lmtlq.dyckg();
								}
								gridLineStyle.Dispose();
							}
						}
						else if (cacheSet == 1)
						{
							if (hardwareRendering)
							{
								if (state.pwndr.navbi == null)
								{
									m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref state.pwndr.navbi, GenerateDashedGridLinesData(majorGridPoints, true, state.pwndr.m_majorGrid),
										true, 1f, ChartExtensions.ToLineDashAlt(state.pwndr.m_majorGrid.m_enumPattern), state.pwndr.m_majorGrid.m_iPatternScale, ElvaRo.RenderingDefinitions.LineAntialias.None,
										state.pwndr.m_majorGrid.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
								}
								if (segment != null)
								{
									var clipShape = m_rd.MakeRectangleRotatedDrawData(segment.oqoit, 0d, RenderingDefinitions.ColorRD.White);
									m_rd.DrawDataAsStencil(clipShape);
									DrawData.DisposeAndNull(ref clipShape);
								}
								m_rd.DrawWithDrawData(state.pwndr.navbi);
								if (segment != null)
								{
									m_rd.DisableStencil();
								}
							}
							else
							{
								var gridShape = lmtlq.dycko(GenerateDashedGridLinesData(majorGridPoints, true, state.pwndr.m_majorGrid),
									true, 1f, ChartExtensions.ToLineDashAlt(state.pwndr.m_majorGrid.m_enumPattern), state.pwndr.m_majorGrid.m_iPatternScale, ElvaRo.RenderingDefinitions.LineAntialias.None,
									state.pwndr.m_majorGrid.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
								if (segment != null)
								{
									DrawData clipShape = null;
									lmtlq.dycks(segment.oqoit, 0d, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, ref clipShape);
									lmtlq.dycka((object)clipShape as DrawDataGdi);
								}
								lmtlq.dyckj(gridShape, true);
								if (segment != null)
								{
									lmtlq.dyckg();
								}
							}
						}
					}
				}
				// After the label loop txyvv is reset to the left pixel limit.
				labelState.txyvv = (int)state.pwndv;
			}
			if (state.pwndx)
			{
				var axisRect = new RenderingDefinitions.RectangleRD();
				var nibY = 0f;
				// Bottom alignment puts the bar below axisY, Center centers bar and nibs on it,
				// Top puts both above it.
				if (state.pwndr.m_enumAlignment == AlignmentVertical.Bottom)
				{
					axisRect.Y = axisY;
					nibY = axisRect.Y;
				}
				else if (state.pwndr.m_enumAlignment == AlignmentVertical.Center)
				{
					axisRect.Y = axisY - (float)state.pwndr.m_dAxisThickness / 2;
					nibY = axisY - (float)state.pwndr.m_scaleNib.m_size.Height / 2;
				}
				else if (state.pwndr.m_enumAlignment == AlignmentVertical.Top)
				{
					axisRect.Y = axisY - (float)state.pwndr.m_dAxisThickness;
					nibY = axisY - (float)state.pwndr.m_scaleNib.m_size.Height;
				}
				axisRect.Width = state.pwndu;
				axisRect.Height = (float)state.pwndr.m_dAxisThickness;
				// For a segment the bar starts at the segment's left edge and is trimmed to end at
				// the right pixel limit; the later ticks are clipped to a rectangle with the
				// segment's X range and the full height from 0 to lmtcs.
				if (segment != null)
				{
					axisRect.X = segment.oqoit.Left;
					if (state.pwndw < axisRect.Right)
					{
						axisRect.Width = state.pwndw - axisRect.Left;
					}
					var clipRect = segment.oqoit;
					clipRect.Y = 0f;
					clipRect.Height = lmtcs;
					if (hardwareRendering)
					{
						var clipShape = m_rd.MakeRectangleRotatedDrawData(clipRect, 0d, RenderingDefinitions.ColorRD.White);
						m_rd.DrawDataAsStencil(clipShape);
						DrawData.DisposeAndNull(ref clipShape);
					}
					else
					{
						var clipShape = lmtlq.dyckt(clipRect, 0d, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, 0d);
						lmtlq.dycka(clipShape);
						lmtlq.dycke();
						clipShape.Dispose();
					}
				}
				else
				{
					axisRect.X = lmtkp;
				}
				// The final bar rectangle is stored on the axis in navah.
				state.pwndr.navah = axisRect;
				if (hardwareRendering)
				{
					m_rd.DrawRect(axisRect, state.pwndr.m_axisColor);
				}
				else
				{
					lmtlq.dyclb(axisRect, state.pwndr.m_axisColor);
				}
				// The bar is highlighted while it is being dragged or the overlap state is
				// RectLine, mouse scrolling is allowed and highlighting is enabled. Simple inserts
				// a rectangle one pixel inside, blended halfway to white; Blink blends toward
				// lmtby and increments lmtcq. Both are drawn only on the m_rd path.
				if (((state.pwndr.nauxu == Axes.AxisXYBase.AxisAction.DraggingAxis || state.pwndr.m_eOverlapState == Axes.AxisXYBase.OverlapState.RectLine) && state.pwndr.m_bAllowMouseScrolling) && highlightEnabled)
				{
					if (state.pwndr.m_mouseHighlight == Highlight.Simple)
					{
						if (hardwareRendering)
						{
							m_rd.DrawRect(new RenderingDefinitions.RectangleRD(axisRect.X + 1, axisRect.Y + 1, axisRect.Width - 2, axisRect.Height - 2),
								state.pwndr.m_axisColor.CalculateGradient(RenderingDefinitions.ColorRD.White, 50d));
						}
					}
					else if (state.pwndr.m_mouseHighlight == Highlight.Blink)
					{
						if (hardwareRendering)
						{
							lmtcq++;
							m_rd.DrawRect(new RenderingDefinitions.RectangleRD(axisRect.X + 1, axisRect.Y + 1, axisRect.Width - 2, axisRect.Height - 2),
								state.pwndr.m_axisColor.CalculateGradient(lmtby, 50d));
						}
					}
				}
				if (minorTickPoints != null && minorTickPoints.Length != 0 && state.pwndr.m_minorTickStyle != null
					&& state.pwndr.m_minorTickStyle.m_bVisible && !state.pwndr.m_bCustomTicksEnabled)
				{
					if (hardwareRendering)
					{
						List<DrawData> minorTickCache;
						if (cacheSet == 0)
						{
							minorTickCache = state.pwndr.navbb;
						}
						else
						{
							minorTickCache = state.pwndr.navbd;
						}
						// The cache list is padded with nulls so axisIndex is a valid index; with
						// Count 1 and axisIndex 2 two nulls are added.
						while (minorTickCache.Count - 1 < axisIndex)
						{
							minorTickCache.Add(null);
						}
						// A cached minor tick shape is reused only without a segment; with a
						// segment the old shape is disposed and rebuilt from the segment's
						// filtered points.
						if (minorTickCache[axisIndex] == null || segment != null)
						{
							var points = GetFilteredLinePointsX(minorTickPoints, state.pwndv, state.pwndw);
							if (minorTickCache[axisIndex] != null)
							{
								DrawData.Dispose(minorTickCache[axisIndex]);
							}
							minorTickCache[axisIndex] = m_rd.MakeLineDrawData(points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
								state.pwndr.m_minorTickStyle.natja.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
						}
						m_rd.DrawWithDrawData(minorTickCache[axisIndex]);
					}
					else
					{
						var points = GetFilteredLinePointsX(minorTickPoints, state.pwndv, state.pwndw);
						var shape = lmtlq.dycko(points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
							state.pwndr.m_minorTickStyle.natja.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
						lmtlq.dyckj(shape, true);
						if (shape != null)
						{
							shape.Dispose();
						}
					}
				}
				if (majorTickPoints != null && majorTickPoints.Length != 0 && state.pwndr.m_majorTickStyle != null && state.pwndr.m_majorTickStyle.m_bVisible)
				{
					if (hardwareRendering)
					{
						List<DrawData> majorTickCache;
						DrawData customTickShape = null;
						if (cacheSet == 0)
						{
							majorTickCache = state.pwndr.navbc;
						}
						else
						{
							majorTickCache = state.pwndr.navbe;
						}
						while (majorTickCache.Count - 1 < axisIndex)
						{
							majorTickCache.Add(null);
						}
						if (majorTickCache[axisIndex] == null)
						{
							var points = GetFilteredLinePointsX(majorTickPoints, state.pwndv, state.pwndw);
							// Custom major ticks get a per-tick colored shape built each call and
							// disposed after drawing; the cache slot is used only for regular
							// ticks.
							if (state.pwndr.m_bCustomTicksEnabled)
							{
								m_rd.MakeLineDrawData(ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref customTickShape, points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, 0, ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false,
									tickColors, true);
							}
							else
							{
								majorTickCache[axisIndex] = m_rd.MakeLineDrawData(points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
									state.pwndr.m_majorTickStyle.natja.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
							}
						}
						if (state.pwndr.m_bCustomTicksEnabled)
						{
							m_rd.DrawWithDrawData(customTickShape);
							ChartExtensions.SafeDispose(customTickShape);
						}
						else
						{
							m_rd.DrawWithDrawData(majorTickCache[axisIndex]);
							DrawData.Dispose(majorTickCache);
						}
					}
					else
					{
						var tickLineStyle = new LineStyle(null);
						tickLineStyle.m_enumAntiAliasing = LineAntialias.None;
						tickLineStyle.natja = state.pwndr.m_majorTickStyle.natja;
						tickLineStyle.m_enumPattern = LinePattern.Solid;
						tickLineStyle.m_iPatternScale = 1;
						tickLineStyle.m_dWidth = 1;
						DrawDataGdi tickShape = null;
						// The non-hardware path filters major ticks against the whole graph range
						// from lmtkp to lmtct - lmtkr, not the segment limits.
						var points = GetFilteredLinePointsX(majorTickPoints, lmtkp, lmtct - lmtkr);
						if (state.pwndr.m_bCustomTicksEnabled)
						{
							lmtlq.dyckp(points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, 0, ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, tickColors,
								ref tickShape);
						}
						else
						{
							tickShape = lmtlq.dycko(points, true, 1f, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None,
								state.pwndr.m_majorTickStyle.natja.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
						}
						lmtlq.dyckj(tickShape, true);
						tickLineStyle.Dispose();
						if (tickShape != null)
						{
							tickShape.Dispose();
						}
					}
				}
				// The stencil or clip set up for the segment at the bar is released after the
				// ticks are drawn.
				if (segment != null)
				{
					if (hardwareRendering)
					{
						m_rd.DisableStencil();
					}
					else
					{
						lmtlq.dyckg();
					}
				}
				// atMinimum is true when the visible minimum equals the axis minimum or minimum
				// plus range; with minimum 0 and maximum 100, a visible minimum of 0 or 100
				// qualifies. atMaximum follows the same rule for the visible maximum.
				var range = state.pwndr.m_dMaximum - state.pwndr.m_dMinimum;
				var atMinimum = state.pwnds == state.pwndr.m_dMinimum || state.pwnds == state.pwndr.m_dMinimum + range;
				var atMaximum = state.pwndt == state.pwndr.m_dMaximum || state.pwndt == state.pwndr.m_dMaximum + range;
				if (drawScaleNibs && (atMinimum || atMaximum))
				{
					var startNib = new RenderingDefinitions.RectangleRD(axisRect.X, nibY, (float)state.pwndr.m_scaleNib.m_size.Width, (float)state.pwndr.m_scaleNib.m_size.Height);
					var endNib = new RenderingDefinitions.RectangleRD(axisRect.X + axisRect.Width - (float)state.pwndr.m_scaleNib.m_size.Width, nibY, (float)state.pwndr.m_scaleNib.m_size.Width, (float)state.pwndr.m_scaleNib.m_size.Height);
					// Nibs sit at the two ends of the bar; on a reversed axis the maximum nib goes
					// at the start end and the minimum nib at the far end. The chosen rectangles
					// are stored on the axis in navaj and navai.
					if (reversed)
					{
						if (atMaximum)
						{
							state.pwndr.navaj = startNib;
						}
						if (atMinimum)
						{
							state.pwndr.navai = endNib;
						}
					}
					else
					{
						if (atMaximum)
						{
							state.pwndr.navaj = endNib;
						}
						if (atMinimum)
						{
							state.pwndr.navai = startNib;
						}
					}
					// The nib inner color defaults to the nib color blended halfway to black and
					// is brightened toward white, or blended toward lmtby for Blink, while that
					// nib is dragged or hovered.
					var nibColor = state.pwndr.m_scaleNib.natja.CalculateGradient(RenderingDefinitions.ColorRD.Black, 50d);
					if (atMaximum)
					{
						if (hardwareRendering)
						{
							m_rd.DrawRect(state.pwndr.navaj, state.pwndr.m_scaleNib.natja);
						}
						else
						{
							lmtlq.dyclb(state.pwndr.navaj, state.pwndr.m_scaleNib.natja);
						}
						if (state.pwndr.nauxu == Axes.AxisXYBase.AxisAction.DraggingMaxNib || state.pwndr.m_eOverlapState == Axes.AxisXYBase.OverlapState.NibMax)
						{
							if (state.pwndr.m_mouseHighlight == Highlight.Simple)
							{
								nibColor = state.pwndr.m_scaleNib.natja.CalculateGradient(RenderingDefinitions.ColorRD.White, 50d);
							}
							else if (state.pwndr.m_mouseHighlight == Highlight.Blink)
							{
								lmtcq++;
								nibColor = state.pwndr.m_scaleNib.natja.CalculateGradient(lmtby, 50d);
							}
						}
						if (hardwareRendering)
						{
							m_rd.DrawRect(new RenderingDefinitions.RectangleRD(state.pwndr.navaj.X + 1, state.pwndr.navaj.Y + 1, state.pwndr.navaj.Width - 2, state.pwndr.navaj.Height - 2), nibColor);
						}
						else
						{
							lmtlq.dyclb(new RenderingDefinitions.RectangleRD(state.pwndr.navaj.X + 1, state.pwndr.navaj.Y + 1, state.pwndr.navaj.Width - 2, state.pwndr.navaj.Height - 2), nibColor);
						}
					}
					if (atMinimum)
					{
						if (hardwareRendering)
						{
							m_rd.DrawRect(state.pwndr.navai, state.pwndr.m_scaleNib.natja);
						}
						else
						{
							lmtlq.dyclb(state.pwndr.navai, state.pwndr.m_scaleNib.natja);
						}
						if (state.pwndr.nauxu == Axes.AxisXYBase.AxisAction.DraggingMinNib || state.pwndr.m_eOverlapState == Axes.AxisXYBase.OverlapState.NibMin)
						{
							if (state.pwndr.m_mouseHighlight == Highlight.Simple)
							{
								nibColor = state.pwndr.m_scaleNib.natja.CalculateGradient(RenderingDefinitions.ColorRD.White, 50d);
							}
							else if (state.pwndr.m_mouseHighlight == Highlight.Blink)
							{
								lmtcq++;
								nibColor = state.pwndr.m_scaleNib.natja.CalculateGradient(lmtby, 50d);
							}
						}
						if (hardwareRendering)
						{
							m_rd.DrawRect(new RenderingDefinitions.RectangleRD(state.pwndr.navai.X + 1, state.pwndr.navai.Y + 1, state.pwndr.navai.Width - 2, state.pwndr.navai.Height - 2), nibColor);
						}
						else
						{
							lmtlq.dyclb(new RenderingDefinitions.RectangleRD(state.pwndr.navai.X + 1, state.pwndr.navai.Y + 1, state.pwndr.navai.Width - 2, state.pwndr.navai.Height - 2), nibColor);
						}
					}
				}
				// A scale break is drawn only on a broken scale with a segment whose index is zero
				// or more, and only when that break's style is not None.
				if (state.pwndr.IsBrokenScale(cacheSet) && segment != null && 0 <= segment.oqois)
				{
					var scaleBreak = state.pwndr.navcc[segment.oqois];
					if (scaleBreak.m_style != AxisRangeGapStyle.None)
					{
						if (hardwareRendering)
						{
							DrawScaleBreakX(state.pwndr, segment, scaleBreak);
						}
						else
						{
							DrawScaleBreakGapGdi(state.pwndr, segment, scaleBreak);
						}
					}
				}
			}
			if (drawTitles)
			{
				var titleY = axisY;
				var autoPlaceTitles = false;
				if (axisLayout != null)
				{
					autoPlaceTitles = axisLayout.m_bXAxisTitleAutoplacement;
				}
				if (state.pwndr.m_title != null && state.pwndr.m_title.m_bVisible)
				{
					state.pwndr.m_title.m_rectDraw = RenderingDefinitions.RectangleRD.Empty;
					var savedDistance = state.pwndr.m_title.m_iDistanceFromAxis;
					// Auto-placed titles are pushed past the bar, ticks, label gap and labels.
					// Example: thickness 2, major extent 6, minor extent 3 give max(2, 6, 5) = 6
					// plus navbx, then the label gap and nauyw are added.
					if (autoPlaceTitles)
					{
						var onTop = false;
						// onTop holds for AllTop, for even axis indexes with TopThenBottom and for
						// odd indexes with BottomThenTop; index 0 with TopThenBottom is on top.
						if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop
							|| (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0)
							|| (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex % 2 == 1))
						{
							onTop = true;
						}
						var majorExtent = GetTickLength(state.pwndr, state.pwndr.m_majorTickStyle, onTop, true);
						var minorExtent = GetTickLength(state.pwndr, state.pwndr.m_minorTickStyle, onTop, false);
						var offset = (int)(Math.Max(Math.Max(state.pwndr.m_dAxisThickness, majorExtent), (double)minorExtent + 2) + state.pwndr.navbx);
						var tickExtent = offset;
						offset += (int)state.pwndr.m_dLabelTickGap;
						var baseY = titleY;
						if (state.pwndr.m_bLabelsVisible)
						{
							offset += (int)state.pwndr.nauyw;
						}
						if (state.pwndr.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							titleY += offset;
						}
						else if (state.pwndr.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
						{
							titleY -= offset;
						}
						// The distance from the axis is zeroed while the item is created, because
						// titleY already holds the offset, and the saved value is put back after
						// CreateXAxisTitleItem.
						state.pwndr.m_title.m_iDistanceFromAxis = 0;
						if (onTop)
						{
							if (tickExtent < minorExtent)
							{
								titleY = baseY - minorExtent - state.pwndr.navbx;
							}
						}
						// The non-hardware path moves the title two more pixels away from the
						// axis.
						if (hardwareRendering == false)
						{
							titleY += onTop ? -2 : 2;
						}
					}
					// The title text size is measured only while the stored rectangle is empty, so
					// later calls reuse it.
					if (state.pwndr.m_title.m_rectText == RenderingDefinitions.RectangleRD.Empty)
					{
						state.pwndr.m_title.m_rectText = lmtgt(state.pwndr.m_title.m_strTitleText, state.pwndr.m_title.m_font);
					}
					BatchTextDrawItem titleItem;
					titleItem = CreateXAxisTitleItem(state.pwndr, state.pwndr.m_title, titleY, ref titleItems, hardwareRendering, false);
					if (hardwareRendering)
					{
						renderedTitles.Add(titleItem);
					}
					state.pwndr.m_title.m_iDistanceFromAxis = savedDistance;
					if (m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == state.pwndr.m_title && state.pwndr.m_title.m_mouseHighlight != Highlight.None)
					{
						titleItem.m_color = ibivs(state.pwndr.m_title);
					}

					var titleCenter = ibimb(titleItem, lmtgt);
					// The title's background rectangle is centered on the point ibimb returns for
					// the item, and its whole-pixel copy is kept in m_rectDraw.
					var titleRect = new RenderingDefinitions.RectangleRD(titleCenter.X - state.pwndr.m_title.m_rectText.Width / 2, titleCenter.Y - state.pwndr.m_title.m_rectText.Height / 2, state.pwndr.m_title.m_rectText.Width, state.pwndr.m_title.m_rectText.Height);
					state.pwndr.m_title.m_rectDraw = new RenderingDefinitions.RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);

					if (hardwareRendering)
					{
						DrawRect(titleRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), state.pwndr.m_title.m_fill, false,
							RenderingDefinitions.RectangleRD.Empty, state.pwndr.m_title.m_dAngle, state.pwndr.m_title.m_border.m_style,
							(float)state.pwndr.m_title.m_border.m_dWidth, state.pwndr.m_title.m_border.m_color1, state.pwndr.m_title.m_border.m_color2, false, false);
					}
					else
					{
						DrawRectFillRotatedBorderedGDI(titleRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), state.pwndr.m_title.m_fill, false,
							RenderingDefinitions.RectangleRD.Empty, state.pwndr.m_title.m_dAngle, ChartExtensions.ToBorderKind(state.pwndr.m_title.m_border.m_style),
							(float)state.pwndr.m_title.m_border.m_dWidth, state.pwndr.m_title.m_border.m_color1, state.pwndr.m_title.m_border.m_color2);
					}
				}
				if (state.pwndr.m_units != null && state.pwndr.m_units.m_bVisible)
				{
					state.pwndr.m_units.m_rectDraw = RenderingDefinitions.RectangleRD.Empty;
					titleY = axisY;
					var savedDistance = state.pwndr.m_units.m_iDistanceFromAxis;
					if (autoPlaceTitles)
					{
						// Units use a simpler offset: the larger of the bar thickness and major
						// tick length, plus the label gap and the units height, plus nauyw when
						// labels are shown.
						var offset = (int)(Math.Max((int)state.pwndr.m_dAxisThickness, majorTickLength) + state.pwndr.m_dLabelTickGap + state.pwndr.m_fUnitsHeight);
						if (state.pwndr.m_bLabelsVisible)
						{
							offset += (int)state.pwndr.nauyw;
						}
						if (state.pwndr.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							titleY += offset;
						}
						else if (state.pwndr.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
						{
							titleY -= offset;
						}
						state.pwndr.m_units.m_iDistanceFromAxis = 0;
					}
					if (state.pwndr.m_units.m_rectText == RenderingDefinitions.RectangleRD.Empty)
					{
						state.pwndr.m_units.m_rectText = lmtgt(state.pwndr.m_units.m_strTitleText, state.pwndr.m_units.m_font);
					}
					BatchTextDrawItem unitsItem;
					unitsItem = CreateXAxisTitleItem(state.pwndr, state.pwndr.m_units, titleY, ref titleItems, hardwareRendering, true);
					if (hardwareRendering)
					{
						renderedTitles.Add(unitsItem);
					}
					state.pwndr.m_units.m_iDistanceFromAxis = savedDistance;

					// The units highlight color is applied only on the hardware path, unlike the
					// title, which is highlighted on both paths.
					if (hardwareRendering && m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == state.pwndr.m_units 
						&& state.pwndr.m_units.m_mouseHighlight != Highlight.None)
					{
						unitsItem.m_color = ibivs(state.pwndr.m_units);
					}
					var unitsCenter = ibimb(unitsItem, lmtgt);
					var unitsRect = new RenderingDefinitions.RectangleRD(unitsCenter.X - state.pwndr.m_units.m_rectText.Width / 2, unitsCenter.Y -
						state.pwndr.m_units.m_rectText.Height / 2, state.pwndr.m_units.m_rectText.Width, state.pwndr.m_units.m_rectText.Height);

					state.pwndr.m_units.m_rectDraw = new RenderingDefinitions.RectangleRD((int)unitsRect.Left, (int)unitsRect.Top, (int)unitsRect.Width, (int)unitsRect.Height);
					if (hardwareRendering)
					{
						DrawRect(unitsRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), state.pwndr.m_units.m_fill,
							false, RenderingDefinitions.RectangleRD.Empty, state.pwndr.m_units.m_dAngle,
							state.pwndr.m_units.m_border.m_style, (float)state.pwndr.m_units.m_border.m_dWidth,
							state.pwndr.m_units.m_border.m_color1, state.pwndr.m_units.m_border.m_color2, false, false);
					}
					else
					{
						DrawRectFillRotatedBorderedGDI(unitsRect, new RenderingDefinitions.PointFloat(0.5f, 0.5f), state.pwndr.m_units.m_fill,
							false, RenderingDefinitions.RectangleRD.Empty, state.pwndr.m_units.m_dAngle,
							ChartExtensions.ToBorderKind(state.pwndr.m_units.m_border.m_style), (float)state.pwndr.m_units.m_border.m_dWidth,
							state.pwndr.m_units.m_border.m_color1, state.pwndr.m_units.m_border.m_color2);
					}
				}
			}
			// UpdateLabelFormat is called again once drawing is finished, with a different
			// argument from the opening call.
			state.pwndr.UpdateLabelFormat(gtbbp.ljpln(85842));
		}
	}
}
