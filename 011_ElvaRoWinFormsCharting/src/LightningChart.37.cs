/*
 * Draws the Y axes of the XY view. For each visible axis among the first oapkf entries of oapkd,
 * it works out the axis X position, the tick geometry, the tick values and the labels. It then
 * draws, through the oapkn renderer, the optional Y grid stripes, the grid lines, the axis line,
 * the ticks, the title, the units and the mini scale. Labels from all axes are collected into
 * three lists and drawn together after the loop, then disposed. renderAxisItems and renderGrid
 * choose which of these parts are drawn. Results such as tick values, formats, minor tick points
 * and the axis line rectangle are written back onto each axis. Any exception is reported as a
 * warning through qbtwo and does not propagate.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// renderGrid controls the Y stripes and the grid lines. renderAxisItems controls the axis
		/// line, ticks, labels, title, units and mini scale. Both may be true in one call.
		/// </summary>
		private void qbuki(bool renderAxisItems, bool renderGrid)
		{
			// Without a renderer, a view or a Y axis list, nothing is drawn.
			if (this.oapkn == null || this.m_viewXY == null || this.m_viewXY.m_listYAxes == null)
			{
				return;
			}
			try
			{
				int axisCount = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.Count : 0;
				if (axisCount <= 0)
				{
					return;
				}
				// This is the plot height between the top and bottom margins. For example, oapch
				// 400 with margins 30 and 20 gives 350. A negative height means there is no room
				// to draw, so the method returns.
				int graphAreaHeight = this.oapch - this.m_viewXY.m_iMarginBottom - this.m_viewXY.m_iMarginTop;
				if (graphAreaHeight < 0)
				{
					return;
				}
				string labelsNumberFormat;
				string labelsTimeFormat;
				string labelText;
				string axisUnit = "";
				// These tick extents are declared outside the axis loop and are reassigned per
				// axis in the alignment branches below.
				int majorTickLength = 0;
				int minorTickLength = 0;
				int majorTickStart = 0;
				int majorTickEnd = 0;
				int minorTickStart = 0;
				int minorTickEnd = 0;
				int labelX = 0;
				int axisX;
				double minimum;
				double maximum;
				bool[] customTickGridVisible = null;
				double[] customTickLengths = null;
				int[] customTickColors = null;
				double customTickMaxLength = 0.0;
				// Labels from every axis pile up in these lists and are submitted in one batch
				// after the loop, so their order follows the axis order.
				List<global::tcwui> tickLabels = new List<global::tcwui>();
				List<global::tcwui> titleLabels = new List<global::tcwui>();
				List<global::tcwui> miniScaleLabels = new List<global::tcwui>();
				if (this.m_viewXY.m_listYAxes != null)
				{
					// Any axis that uses a non-empty palette has ysrip run on that palette
					// whenever its m_listSteps count differs from its nvjhk count.
					foreach (AxisY paletteAxis in this.m_viewXY.m_listYAxes)
					{
						if (paletteAxis.m_bUsePalette && paletteAxis.nvkvj != null && paletteAxis.nvkvj.m_palette != null && ((paletteAxis.nvkvj.m_palette.m_listSteps != null) ? paletteAxis.nvkvj.m_palette.m_listSteps.Count : 0) > 0)
						{
							ValueRangePalette palette = paletteAxis.nvkvj.m_palette;
							if (palette.m_listSteps.Count != palette.nvjhk.Count)
							{
								palette.ysrip();
							}
						}
					}
				}
				// When the view has no axis layout, these defaults apply: no grid strips, auto
				// placement off, layered axes, grid axis 0 and no title auto placement.
				ElvaRo.WinForms.Charting.Views.ViewXY.AxisLayout axisLayout = this.m_viewXY.m_axisLayout;
				XYAxisGridStrips axisGridStrips = XYAxisGridStrips.None;
				YAxisAutoPlacement yaxisAutoPlacement = YAxisAutoPlacement.Off;
				YAxesLayout yAxesLayout = YAxesLayout.Layered;
				int iYGridAxisIndex = 0;
				bool bYAxisTitleAutoplacement = false;
				if (axisLayout != null)
				{
					axisGridStrips = axisLayout.m_axisGridStrips;
					yaxisAutoPlacement = axisLayout.m_YAxisAutoPlacement;
					yAxesLayout = axisLayout.m_YAxesLayout;
					iYGridAxisIndex = axisLayout.m_iYGridAxisIndex;
					bYAxisTitleAutoplacement = axisLayout.m_bYAxisTitleAutoplacement;
				}
				for (int axisIndex = 0; axisIndex < this.oapkf; axisIndex++)
				{
					AxisY axis = this.oapkd[axisIndex];
					if (axis == null || !axis.m_bVisible)
					{
						continue;
					}
					// During a grid pass, an axis whose major grid is hidden is skipped entirely
					// when strips are not drawn for Y (None or X only). This also skips its axis
					// items if renderAxisItems is set.
					if (renderGrid && axis.m_majorGrid != null && !axis.m_majorGrid.m_bVisible && (axisGridStrips == XYAxisGridStrips.None || axisGridStrips == XYAxisGridStrips.X))
					{
						continue;
					}
					axis.ysrit(this.m_viewXY);
					labelsTimeFormat = axis.m_strLabelsTimeFormat;
					labelsNumberFormat = axis.m_strLabelsNumberFormat;
					majorTickLength = 0;
					minorTickLength = 0;
					var labelColor = axis.nvkro;
					minimum = axis.m_dMinimum;
					maximum = axis.m_dMaximum;
					var labelFont = axis.nvksc;
					PointFloat labelPosition = default(PointFloat);
					RectangleRD labelBounds;
					int labelSpacing;
					// With manual placement, the axis sits at a percentage of the plot width plus
					// a pixel offset. For example, left margin 50 and width oapci 800 minus right
					// 20 minus left 50 gives 730; at 50% this is 365, so axisX is 415. With auto
					// placement the precomputed oapkg entry is used.
					if (yaxisAutoPlacement == YAxisAutoPlacement.Off)
					{
						axisX = this.m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axis.m_dPositionInPercents / 100.0 * (double)(this.oapci - this.m_viewXY.m_iMarginRight - this.m_viewXY.m_iMarginLeft)) + axis.m_iPositionOffset;
					}
					else
					{
						axisX = (int)this.oapkg[axisIndex];
					}
					// Left alignment moves the axis left by its whole thickness and Center by half
					// of it, using integer division: thickness 3 moves it by 1. Right leaves it in
					// place.
					if (axis.m_enumAlignment == AlignmentHorizontal.Left)
					{
						axisX -= (int)axis.m_dAxisThickness;
					}
					else if (axis.m_enumAlignment == AlignmentHorizontal.Center)
					{
						axisX -= (int)axis.m_dAxisThickness / 2;
					}
					double[] tickValues = null;
					// With custom ticks, umqeo fills the per-tick grid visibility, lengths and
					// colors and the largest length through refs. It also returns tick values,
					// which may be replaced further down.
					if (axis.m_bCustomTicksEnabled)
					{
						tickValues = axis.umqeo(ref customTickGridVisible, ref customTickLengths, ref customTickColors, renderGrid, renderAxisItems, ref customTickMaxLength);
					}
					// Major tick span by alignment. Near ends at axisX plus the thickness, with
					// labels to its left by the gap. Far starts at axisX, with labels to its
					// right. Center straddles the axis, with labels at axisX. Example Near: axisX
					// 100, length 6, thickness 2 gives a span of 96..102, and a gap of 3 puts
					// labelX at 93.
					if (axis.m_majorTickStyle != null)
					{
						if (axis.m_bCustomTicksEnabled)
						{
							majorTickLength = (int)customTickMaxLength;
						}
						else
						{
							majorTickLength = axis.m_majorTickStyle.m_iLineLength;
						}
						if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
						{
							majorTickStart = axisX - majorTickLength + (int)axis.m_dAxisThickness;
							labelX = majorTickStart - (int)axis.m_dLabelTickGap;
							majorTickEnd = majorTickStart + majorTickLength;
						}
						else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Far)
						{
							majorTickStart = axisX;
							majorTickEnd = axisX + majorTickLength;
							labelX = majorTickEnd + (int)axis.m_dLabelTickGap;
						}
						else
						{
							majorTickStart = axisX - majorTickLength / 2 + (int)(axis.m_dAxisThickness / 2.0);
							majorTickEnd = majorTickStart + majorTickLength;
							labelX = axisX;
						}
					}
					else
					{
						// With no major tick style the tick length is 0. When labels are shown,
						// the label offset nvkur.X is shifted left by the gap plus nvkrq.
						majorTickStart = axisX;
						majorTickEnd = majorTickStart + majorTickLength;
						labelX = axisX;
						if (axis.m_bLabelsVisible)
						{
							axis.nvkur.X -= (float)(axis.m_dLabelTickGap + axis.nvkrq);
						}
					}
					labelPosition.X = labelX;
					if (axis.m_minorTickStyle != null)
					{
						// Minor tick spans follow the same Near, Far and Center rules as the major
						// ticks but never move the labels.
						minorTickLength = axis.m_minorTickStyle.m_iLineLength;
						if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
						{
							minorTickStart = axisX - minorTickLength + (int)axis.m_dAxisThickness;
							minorTickEnd = minorTickStart + minorTickLength;
						}
						else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Far)
						{
							minorTickStart = axisX;
							minorTickEnd = minorTickStart + minorTickLength;
						}
						else
						{
							minorTickStart = axisX - minorTickLength / 2 + (int)(axis.m_dAxisThickness / 2.0);
							minorTickEnd = minorTickStart + minorTickLength;
						}
					}
					bool isLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
					float segmentTop = 0f;
					float segmentHeight = 0f;
					// Axes whose graph segment is less than one pixel tall are not drawn at all.
					axis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
					if (segmentHeight < 1f)
					{
						continue;
					}
					// A negative nvkrq counts as unset and takes the freshly computed nvkqz value.
					axis.nvkqz = axis.umqdw(false);
					if (axis.nvkrq < 0f)
					{
						axis.nvkrq = axis.nvkqz;
					}
					// With no stored nvkwc, umqek generates the tick values and may adjust the
					// formats and unit from the segment height. Otherwise nvkwc is used in both
					// branches, so it also replaces the values umqeo returned. Without custom
					// ticks, the stored formats and unit are restored as well.
					if (axis.nvkwc == null)
					{
						tickValues = axis.umqek(segmentHeight, ref labelsNumberFormat, ref labelsTimeFormat, ref axisUnit, this.oapfv);
					}
					else
					{
						if (!axis.m_bCustomTicksEnabled)
						{
							tickValues = axis.nvkwc;
							labelsTimeFormat = axis.nvkwf;
							labelsNumberFormat = axis.nvkwe;
							axisUnit = axis.nvkwd;
						}
						tickValues = axis.nvkwc;
					}
					// The chosen ticks and formats are kept on the axis for use after this pass.
					axis.nvkre = tickValues;
					axis.nvkrg = labelsTimeFormat;
					axis.nvkrh = labelsNumberFormat;
					int tickCount = 0;
					if (tickValues != null)
					{
						tickCount = tickValues.Length;
					}
					// Each tick uses two points: the start and end of its horizontal tick segment,
					// which share one Y.
					PointFloat[] tickPoints = new PointFloat[tickCount * 2];
					int pointIndex = 0;
					labelBounds = RectangleRD.Empty;
					// Custom ticks without division reduction show every label and skip the
					// spacing test.
					bool showAllCustomLabels = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;
					int labelHeight = 0;
					labelSpacing = 0;
					int visibleLabelCount = 0;
					// qbuew returns the label step for regular ticks and reports the label height
					// and minimum spacing through refs.
					int labelStep = this.qbuew(axis, axis.m_dMinimum, axis.m_dMaximum, labelsNumberFormat, labelsTimeFormat, tickValues, tickCount, labelFont, this.oapfv, segmentHeight, ref labelHeight, ref labelSpacing);
					// int.MaxValue marks that no custom label has been placed yet, so the first
					// one is always accepted.
					int lastLabelY = int.MaxValue;
					for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
					{
						double tickValue = tickValues[tickIndex];
						// umqea maps the tick value to a Y coordinate inside the axis segment.
						tickPoints[pointIndex].Y = axis.umqea(tickValue, segmentTop, segmentHeight);
						if (axis.m_bCustomTicksEnabled)
						{
							// Custom tick lengths are anchored by alignment: Near ends at
							// majorTickEnd, Center is centred on the span, and Far starts at
							// majorTickStart. Example Center: span 96..102 gives centre 99, so a
							// length of 4 draws 97..101.
							if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
							{
								tickPoints[pointIndex].X = majorTickEnd - (float)customTickLengths[tickIndex];
								tickPoints[pointIndex + 1].X = majorTickEnd;
							}
							else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
							{
								float tickCenter = (majorTickEnd + majorTickStart) / 2f;
								tickPoints[pointIndex].X = tickCenter - (float)customTickLengths[tickIndex] / 2f;
								tickPoints[pointIndex + 1].X = tickCenter + (float)customTickLengths[tickIndex] / 2f;
							}
							else
							{
								tickPoints[pointIndex].X = majorTickStart;
								tickPoints[pointIndex + 1].X = majorTickStart + (float)customTickLengths[tickIndex];
							}
						}
						else
						{
							tickPoints[pointIndex].X = majorTickStart;
							tickPoints[pointIndex + 1].X = majorTickEnd;
						}
						tickPoints[pointIndex + 1].Y = tickPoints[pointIndex].Y;
						// Only ticks inside the axis minimum and maximum get labels.
						// visibleLabelCount counts them even if spacing later drops the label.
						if (renderAxisItems && axis.m_bLabelsVisible && axis.m_dMinimum <= tickValue && tickValue <= axis.m_dMaximum)
						{
							visibleLabelCount++;
							// Text from rimyl takes priority; FormatAxisValue is the fallback only
							// when it yields nothing.
							labelText = axis.rimyl(tickValue);
							if (string.IsNullOrEmpty(labelText))
							{
								labelText = axis.FormatAxisValue(tickValue, labelsTimeFormat, labelsNumberFormat, true);
							}
							labelPosition.Y = MathRoutines.RoundToInt(tickPoints[pointIndex].Y);
							bool addLabel = false;
							if (!string.IsNullOrEmpty(labelText))
							{
								// Custom labels are accepted only if they clear the last accepted
								// Y by labelSpacing. For non-reversed axes the new Y plus spacing
								// must be below lastLabelY. Example: last 200, spacing 15; Y 180
								// passes (195 < 200) and Y 190 fails. Reversed axes need
								// lastLabelY below Y minus spacing.
								if (axis.m_bCustomTicksEnabled)
								{
									if (showAllCustomLabels || lastLabelY == int.MaxValue)
									{
										addLabel = true;
									}
									else if (axis.m_bReversed)
									{
										if (lastLabelY < labelPosition.Y - labelSpacing)
										{
											addLabel = true;
										}
										else
										{
											addLabel = false;
										}
									}
									else if (labelPosition.Y + labelSpacing < lastLabelY)
									{
										addLabel = true;
									}
									else
									{
										addLabel = false;
									}
									if (addLabel)
									{
										lastLabelY = (int)labelPosition.Y;
									}
								}
								else if (showAllCustomLabels || tickIndex % labelStep == 0 || (tickIndex == tickCount - 1 && labelStep == 1))
								{
									addLabel = true;
								}
								if (addLabel)
								{
									// The label alignment is cast from the major tick alignment,
									// falling back to ucyjh when there is no tick style.
									global::tcwsy labelAlignment = global::tcwsy.ucyjh;
									if (axis.m_majorTickStyle != null)
									{
										labelAlignment = (global::tcwsy)axis.m_majorTickStyle.m_enumAlignment;
									}
									tickLabels.Add(new global::tcwui((object)labelPosition, null, labelText, labelPosition, labelFont, labelColor, labelAlignment, global::tcwsy.ucyji, axis.m_dLabelsAngle, ref labelBounds));
								}
							}
						}
						pointIndex += 2;
					}
					// A threshold of -1 turns off the limit. Otherwise end-point labels are added
					// only while fewer labels are visible than the threshold.
					bool fewLabels = (axis.m_iEndPointMajorTickThreshold > -1) ? (visibleLabelCount < axis.m_iEndPointMajorTickThreshold) : true;
					if ((renderAxisItems && axis.m_bLabelsVisible && axis.m_bEndPointLabelsVisible) & fewLabels)
					{
						// A minimum label is added if no label is visible or if the minimum lies
						// below the first tick. The same rule applies to the maximum beyond the
						// last tick. Checking visibleLabelCount first keeps tickValues from being
						// indexed when no tick was labelled.
						if (visibleLabelCount == 0 || minimum < tickValues[0])
						{
							int firstLabelIndex = (tickLabels.Count > 0) ? 0 : -1;
							global::tcwui firstLabel = (firstLabelIndex >= 0) ? tickLabels[firstLabelIndex] : null;
							this.pgavt(minimum, firstLabel, firstLabelIndex, new Func<double, double, bool>(this.pgavr), axis, ref labelPosition, labelFont, ref labelBounds, labelSpacing, tickLabels, labelsTimeFormat, labelColor, renderAxisItems);
						}
						if (visibleLabelCount == 0 || maximum > tickValues[tickValues.Length - 1])
						{
							int lastLabelIndex = tickLabels.Count - 1;
							global::tcwui lastLabel = (lastLabelIndex >= 0) ? tickLabels[lastLabelIndex] : null;
							this.pgavt(maximum, lastLabel, lastLabelIndex, new Func<double, double, bool>(this.pgavs), axis, ref labelPosition, labelFont, ref labelBounds, labelSpacing, tickLabels, labelsTimeFormat, labelColor, renderAxisItems);
						}
					}
					// nvkwg is cleared for every axis. It is refilled only when a minor grid or
					// minor ticks are visible on a non-custom axis: by qbuhr for linear scales, or
					// by qbuhs for logarithmic ones, which also returns the minor tick values.
					axis.nvkwg = null;
					double[] minorTickValues = null;
					if ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible) || (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible))
					{
						if (!axis.m_bCustomTicksEnabled)
						{
							if (!isLogarithmic)
							{
								axis.nvkwg = this.qbuhr(tickValues, axis, axis.m_dMinimum, axis.m_dMaximum, 1.0, 1.0, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight);
							}
							else
							{
								axis.nvkwg = this.qbuhs(tickPoints, tickValues, false, axis.m_iMinorDivCount, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight, axis.m_bReversed, axis.m_dLogBase, axis, out minorTickValues);
							}
						}
					}
					// On log axes with few labels, qbufc adds labels from the minor ticks, seeded
					// at the middle minor point. Example: 10 minor points start at index 5.
					if ((renderAxisItems & isLogarithmic) && axis.nvkwg != null && axis.nvkwg.Length != 0 && tickLabels.Count <= axis.m_iEndPointMajorTickThreshold && axis.m_bEndPointLabelsVisible)
					{
						global::tcwsy minorLabelAlignment = global::tcwsy.ucyjh;
						if (axis.m_majorTickStyle != null)
						{
							minorLabelAlignment = (global::tcwsy)axis.m_majorTickStyle.m_enumAlignment;
						}
						int divider = 2;
						labelPosition.Y = axis.nvkwg[axis.nvkwg.Length / divider].Y;
						this.qbufc(labelsTimeFormat, labelPosition, labelFont, labelColor, labelBounds, divider, tickPoints, axis.nvkwg, minorTickValues, tickLabels, axis, axis.m_title, minorLabelAlignment, global::tcwsy.ucyji);
					}
					float clipTop = 0f;
					// The segment top is read again as clipTop. The grid clip then spans the plot
					// width between oapjn and oapjp over this axis segment before jowis is applied
					// with nvjlz.
					axis.GetGraphSegmentTopAndHeight(out clipTop, out segmentHeight);
					RectangleRD gridClip = new RectangleRD((float)this.oapjn, clipTop, (float)(this.oapci - this.oapjn - this.oapjp), segmentHeight);
					gridClip.jowis(this.m_viewXY.nvjlz);
					int tickPointCount = tickPoints.Length;
					bool stripeAllowed = axisGridStrips == XYAxisGridStrips.Both || axisGridStrips == XYAxisGridStrips.Y;
					// Stripes are drawn for every axis in the stacked and segmented layouts, but
					// in the layered layout only for the axis at iYGridAxisIndex.
					if (renderGrid && stripeAllowed && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || axisIndex == iYGridAxisIndex))
					{
						if (axis.m_bCustomTicksEnabled)
						{
							// Custom ticks are taken in pairs (0 and 1, then 2 and 3), because k
							// advances twice per pass. A pair with both values found in tickValues
							// spans between them. If only one is found, the stripe runs to the
							// axis maximum or minimum. If neither is found, no stripe is added,
							// and an unpaired last tick is ignored.
							int customTickCount = axis.nvkrk.Count;
							if (customTickCount > 1)
							{
								for (int k = 0; k < customTickCount; k++)
								{
									CustomAxisTick customAxisTick = axis.nvkrk[k];
									float tickY = MathRoutines.RoundToInt(axis.umqea(customAxisTick.m_dValue, clipTop, segmentHeight));
									k++;
									if (k < customTickCount)
									{
										CustomAxisTick customAxisTick2 = axis.nvkrk[k];
										float tickY2 = MathRoutines.RoundToInt(axis.umqea(customAxisTick2.m_dValue, clipTop, segmentHeight));
										float stripeFrom = 0f;
										float stripeTo = 0f;
										bool hasStripe = false;
										if (global::tcwxo.hqdqc<double>(tickValues, customAxisTick.m_dValue) && global::tcwxo.hqdqc<double>(tickValues, customAxisTick2.m_dValue))
										{
											stripeFrom = tickY;
											stripeTo = tickY2;
											hasStripe = true;
										}
										else if (global::tcwxo.hqdqc<double>(tickValues, customAxisTick.m_dValue) && !global::tcwxo.hqdqc<double>(tickValues, customAxisTick2.m_dValue))
										{
											stripeFrom = tickY;
											stripeTo = MathRoutines.RoundToInt(axis.umqea(axis.m_dMaximum, clipTop, segmentHeight));
											hasStripe = true;
										}
										else if (!global::tcwxo.hqdqc<double>(tickValues, customAxisTick.m_dValue) && global::tcwxo.hqdqc<double>(tickValues, customAxisTick2.m_dValue))
										{
											stripeFrom = MathRoutines.RoundToInt(axis.umqea(axis.m_dMinimum, clipTop, segmentHeight));
											stripeTo = tickY2;
											hasStripe = true;
										}
										if (hasStripe)
										{
											RectangleRD item = default(RectangleRD);
											item.X = this.oapjn;
											item.Width = this.oapci - this.oapjp - this.oapjn;
											item.Height = Math.Abs(stripeFrom - stripeTo);
											item.Y = Math.Min(stripeFrom, stripeTo);
											this.oapjf.Add(item);
										}
									}
								}
							}
						}
						else if (2 < tickPointCount)
						{
							// nvkva is advanced through the tick values while cyjej reports it or
							// it is zero. The stripe period is two tick intervals. If the first
							// tick's phase in that period differs from nvkva's by more than an
							// eighth of the period, the stripes start at the second tick. Example:
							// ticks 0, 10, 20 give period 20; nvkva 10 differs by 10 > 2.5, so
							// firstStripe is 2.
							int valueIndex = 0;
							int valueCount = tickValues.Length;
							while ((ChartTools.cyjej(axis.nvkva) || axis.nvkva == 0.0) && valueIndex < valueCount)
							{
								axis.nvkva = tickValues[valueIndex++];
							}
							double stripePeriod = (tickValues[1] - tickValues[0]) * 2.0;
							int firstStripe = 0;
							if (stripePeriod / 8.0 < Math.Abs(Math.Abs(tickValues[0] % stripePeriod) - Math.Abs(axis.nvkva % stripePeriod)))
							{
								axis.nvkva = tickValues[1];
								firstStripe = 2;
							}
							else
							{
								axis.nvkva = tickValues[0];
							}
							RectangleRD stripe = RectangleRD.Empty;
							stripe.X = this.oapjn;
							stripe.Y = this.oapjo;
							stripe.Width = this.oapci - this.oapjp - this.oapjn;
							int stripeIndex = firstStripe;
							// The stripe list is emptied here before it is rebuilt for this axis.
							this.oapjf.Clear();
							int pointCount = tickPoints.Length;
							stripe.Y = tickPoints[2].Y;
							float tickSpacing = Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
							float direction = axis.m_bReversed ? 1f : -1f;
							// Each stripe covers one tick interval, from point stripeIndex-2 to
							// stripeIndex. Stepping by four points fills every other interval.
							// Past the last point, or at the start, stripes are extended by
							// tickSpacing in the axis direction (-1 when not reversed). The loop
							// ends once a stripe leaves the segment or the index passes
							// pointCount+2.
							while (clipTop <= stripe.Y + stripe.Height && segmentHeight + clipTop >= stripe.Y && stripeIndex <= pointCount + 2)
							{
								float stripeStart = 0f;
								float stripeEnd = 0f;
								stripeEnd = (stripeIndex < pointCount) ? tickPoints[stripeIndex].Y : (stripe.Y + (stripe.Height + 2f * tickSpacing) * direction);
								stripeStart = (stripeIndex <= 2 || stripeIndex > pointCount) ? (stripeEnd - tickSpacing * direction) : tickPoints[stripeIndex - 2].Y;
								stripe.Height = Math.Abs(stripeStart - stripeEnd);
								stripe.Y = Math.Min(stripeEnd, stripeStart);
								this.oapjf.Add(stripe);
								stripeIndex += 4;
							}
						}
						if (0 < this.oapjf.Count)
						{
							// The current region from atqeo is saved, gridClip is set while the
							// stripes are filled with nvkvc, and the saved region is then
							// restored.
							RectangleRD previousClippingRegion = this.oapkn.atqeo();
							this.oapkn.atqep(gridClip);
							global::tcwxg stripePrimitive = this.oapkn.atqeu(this.oapjf.ToArray(), axis.nvkvc, axis.nvkvc, global::tcwsx.kvung, 0f, axis.nvkvc);
							this.oapkn.atqeb(stripePrimitive, true);
							global::tcwpc.fdmrp(stripePrimitive);
							this.oapkn.atqep(previousClippingRegion);
						}
					}
					// qbueu takes the tick points and the segment bounds; its result feeds both
					// the major grid and the major ticks.
					PointFloat[] majorTickPoints = this.qbueu(tickPoints, segmentTop, segmentTop + segmentHeight);
					if (renderGrid)
					{
						RectangleRD previousClippingRegion2 = this.oapkn.atqeo();
						this.oapkn.atqep(gridClip);
						// Minor grid lines are built from nvkwg through qbukl with a width of 1
						// and no antialiasing, and never for custom ticks. Each LineStyle is
						// disposed once its primitive is submitted.
						if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible && !axis.m_bCustomTicksEnabled)
						{
							LineStyle lineStyle = new LineStyle((IChartNode)null);
							lineStyle.m_enumAntiAliasing = LineAntialias.None;
							lineStyle.nvjes = axis.m_minorGrid.nvjes;
							lineStyle.m_enumPattern = axis.m_minorGrid.m_enumPattern;
							lineStyle.m_iPatternScale = axis.m_minorGrid.m_iPatternScale;
							lineStyle.m_dWidth = 1.0;
							global::tcwxg minorGridPrimitive = this.oapkn.atqef(this.qbukl(axis.nvkwg, false), true, lineStyle, false);
							this.oapkn.atqeb(minorGridPrimitive, true);
							lineStyle.Dispose();
						}
						if (axis.m_majorGrid != null && axis.m_majorGrid.m_bVisible)
						{
							LineStyle lineStyle2 = new LineStyle((IChartNode)null);
							lineStyle2.m_enumAntiAliasing = LineAntialias.None;
							lineStyle2.nvjes = axis.m_majorGrid.nvjes;
							lineStyle2.m_enumPattern = axis.m_majorGrid.m_enumPattern;
							lineStyle2.m_iPatternScale = axis.m_majorGrid.m_iPatternScale;
							lineStyle2.m_dWidth = 1.0;
							global::tcwxg majorGridPrimitive = null;
							// With custom ticks, umqep derives per-line colors from the custom
							// colors and visibility, and atqei draws each grid line in its own
							// color.
							if (axis.m_bCustomTicksEnabled)
							{
								int[] gridColors = null;
								gridColors = axis.umqep(tickPoints, customTickColors, customTickGridVisible, this.m_viewXY, this.oapch, this.oapci, axis.m_majorGrid);
								majorGridPrimitive = this.oapkn.atqei(this.qbukl(majorTickPoints, false), true, lineStyle2, false, gridColors);
							}
							else
							{
								majorGridPrimitive = this.oapkn.atqef(this.qbukl(majorTickPoints, false), true, lineStyle2, false);
							}
							this.oapkn.atqeb(majorGridPrimitive, true);
							lineStyle2.Dispose();
						}
						this.oapkn.atqep(previousClippingRegion2);
					}
					if (renderAxisItems)
					{
						// The rectangle's X ends up at the already-shifted axisX, except for
						// Center with an odd thickness. Example: thickness 3 gives axisX+1-1.5,
						// which is axisX-0.5. The rectangle is stored in nvksx even when it is too
						// small to draw.
						int axisLineX = axisX;
						RectangleRD axisLine = default(RectangleRD);
						if (axis.m_enumAlignment == AlignmentHorizontal.Left)
						{
							axisLineX += (int)axis.m_dAxisThickness;
							axisLine.X = axisLineX - (int)axis.m_dAxisThickness;
						}
						else if (axis.m_enumAlignment == AlignmentHorizontal.Center)
						{
							axisLineX += (int)axis.m_dAxisThickness / 2;
							axisLine.X = axisLineX - (float)axis.m_dAxisThickness / 2f;
						}
						else if (axis.m_enumAlignment == AlignmentHorizontal.Right)
						{
							axisLine.X = axisLineX;
						}
						axisLine.Width = (float)axis.m_dAxisThickness;
						axisLine.Y = segmentTop - 0.5f;
						axisLine.Height = segmentHeight;
						axis.nvksx = axisLine;
						if (0f < axisLine.Width && 0f < axisLine.Height)
						{
							this.oapkn.atqeq(axisLine, axis.nvkrn);
						}
						// Minor ticks are drawn solid with a width of 1 from the nvkwg points, and
						// only when custom ticks are off.
						if (axis.m_minorTickStyle != null && axis.nvkwg != null && axis.nvkwg.Length != 0 && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
						{
							LineStyle lineStyle3 = new LineStyle((IChartNode)null);
							lineStyle3.m_enumAntiAliasing = LineAntialias.None;
							lineStyle3.nvjes = axis.m_minorTickStyle.nvjes;
							lineStyle3.m_enumPattern = LinePattern.Solid;
							lineStyle3.m_iPatternScale = 1;
							lineStyle3.m_dWidth = 1.0;
							PointFloat[] minorTickPoints = this.qbueu(axis.nvkwg, segmentTop, segmentTop + segmentHeight);
							global::tcwxg minorTickPrimitive = this.oapkn.atqef(minorTickPoints, true, lineStyle3, true);
							this.oapkn.atqeb(minorTickPrimitive, true);
							lineStyle3.Dispose();
						}
						if (axis.m_majorTickStyle != null && tickPoints != null && tickPointCount > 0 && axis.m_majorTickStyle.m_bVisible)
						{
							LineStyle lineStyle4 = new LineStyle((IChartNode)null);
							lineStyle4.m_enumAntiAliasing = LineAntialias.None;
							lineStyle4.nvjes = axis.m_majorTickStyle.nvjes;
							lineStyle4.m_enumPattern = LinePattern.Solid;
							lineStyle4.m_iPatternScale = 1;
							lineStyle4.m_dWidth = 1.0;
							global::tcwxg majorTickPrimitive = null;
							global::tcwpc.fdmrr(ref axis.nvkvl);
							if (axis.m_bCustomTicksEnabled)
							{
								majorTickPrimitive = this.oapkn.atqei(majorTickPoints, true, lineStyle4, false, customTickColors);
							}
							else
							{
								majorTickPrimitive = this.oapkn.atqef(majorTickPoints, true, lineStyle4, true);
							}
							this.oapkn.atqeb(majorTickPrimitive, true);
							lineStyle4.Dispose();
						}
						if (axis.m_title != null && axis.m_title.m_bVisible)
						{
							// With title auto placement, the offset is the larger of the thickness
							// and the tick length (including rimyp for custom ticks) plus the gap,
							// plus nvkrq when labels show. Example: thickness 2, tick 6, gap 3,
							// nvkrq 40 gives 49. Right adds it and Left subtracts it. The distance
							// is zeroed only for the qbukj call and then restored.
							int titleX = axisX;
							int titleDistance = axis.m_title.m_iDistanceFromAxis;
							if (bYAxisTitleAutoplacement)
							{
								YAxisTitleAlignmentHorizontal titleAlignment = axis.m_title.m_enumHorizAlign;
								int tickLength = 0;
								if (axis.m_majorTickStyle != null)
								{
									tickLength = axis.m_majorTickStyle.m_iLineLength;
								}
								int customTickLength = 0;
								if (axis.m_bCustomTicksEnabled)
								{
									customTickLength = axis.rimyp();
									if (tickLength < customTickLength)
									{
										tickLength = customTickLength;
									}
								}
								int titleOffset = (int)(Math.Max(axis.m_dAxisThickness, (double)tickLength) + axis.m_dLabelTickGap);
								if (axis.m_bLabelsVisible)
								{
									titleOffset += (int)axis.nvkrq;
								}
								if (titleAlignment == YAxisTitleAlignmentHorizontal.Right)
								{
									titleX += titleOffset;
								}
								else if (titleAlignment == YAxisTitleAlignmentHorizontal.Left)
								{
									titleX -= titleOffset;
								}
								axis.m_title.m_iDistanceFromAxis = 0;
							}
							global::tcwui titleLabel = this.qbukj(axis, axis.m_title, titleX, segmentTop, segmentTop + segmentHeight, ref titleLabels);
							axis.m_title.m_iDistanceFromAxis = titleDistance;
							titleLabel.fppvw = this.oapfv.Invoke(axis.m_title.m_strTitleText, axis.m_title.nvjet);
							PointFloat titlePos = this.qbtxw(titleLabel, this.oapfv);
							// The title background is sized by measuring the text at 90% of the
							// font, centred on the position from qbtxw, and drawn by qbukn. nvjtv
							// is put back afterwards so the temporary measurement is not kept.
							RectangleRD savedTitleBounds = axis.m_title.nvjtv;
							global::tcwut titleFont = new global::tcwut(axis.m_title.nvjet, axis.m_title.nvjet.lckit * 0.9f);
							axis.m_title.nvjtv = this.oapfv.Invoke(axis.m_title.m_strTitleText, titleFont);
							RectangleRD titleRect = new RectangleRD(titlePos.X - axis.m_title.nvjtv.Width / 2f, titlePos.Y - axis.m_title.nvjtv.Height / 2f, axis.m_title.nvjtv.Width, axis.m_title.nvjtv.Height);
							this.qbukn(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.nvjel, axis.m_title.m_border.nvjem);
							axis.m_title.nvjtv = savedTitleBounds;
						}
						if (axis.m_units != null)
						{
							// The units bounds are reset on every pass, even when the units are
							// hidden.
							axis.m_units.nvjub = RectangleRD.Empty;
						}
						if (axis.m_units != null && axis.m_units.m_bVisible)
						{
							int unitsX = axisX;
							int unitsDistance = axis.m_units.m_iDistanceFromAxis;
							// The units offset is the larger of the thickness and the major tick
							// length, plus the gap and nvkrq only when labels show, plus 4 pixels.
							// Custom tick lengths are not included. Example with 2, 6, 3 and 40:
							// 49 + 4 = 53.
							if (bYAxisTitleAutoplacement)
							{
								YAxisTitleAlignmentHorizontal unitsAlignment = axis.m_units.m_enumHorizAlign;
								int tickLength2 = 0;
								if (axis.m_majorTickStyle != null)
								{
									tickLength2 = axis.m_majorTickStyle.m_iLineLength;
								}
								int unitsOffset = Math.Max((int)axis.m_dAxisThickness, tickLength2);
								if (axis.m_bLabelsVisible)
								{
									unitsOffset += (int)(axis.m_dLabelTickGap + axis.nvkrq);
								}
								if (unitsAlignment == YAxisTitleAlignmentHorizontal.Left)
								{
									unitsX -= unitsOffset + 4;
								}
								else if (unitsAlignment == YAxisTitleAlignmentHorizontal.Right)
								{
									unitsX += unitsOffset + 4;
								}
								axis.m_units.m_iDistanceFromAxis = 0;
							}
							// The units text is measured at 90% of its font for both its label
							// size and its background rectangle.
							global::tcwut unitsFont = new global::tcwut(axis.m_units.nvjet, axis.m_units.nvjet.lckit * 0.9f);
							global::tcwui unitsLabel = this.qbukj(axis, axis.m_units, unitsX, segmentTop, segmentTop + segmentHeight, ref titleLabels);
							axis.m_units.m_iDistanceFromAxis = unitsDistance;
							unitsLabel.fppvw = this.oapfv.Invoke(axis.m_units.m_strTitleText, unitsFont);
							PointFloat unitsPos = this.qbtxw(unitsLabel, this.oapfv);
							RectangleRD savedUnitsBounds = axis.m_units.nvjtv;
							axis.m_units.nvjtv = this.oapfv.Invoke(axis.m_units.m_strTitleText, unitsFont);
							RectangleRD unitsRect = new RectangleRD(unitsPos.X - axis.m_units.nvjtv.Width / 2f, unitsPos.Y - axis.m_units.nvjtv.Height / 2f, axis.m_units.nvjtv.Width, axis.m_units.nvjtv.Height);
							this.qbukn(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.nvjel, axis.m_units.m_border.nvjem);
							axis.m_units.nvjtv = savedUnitsBounds;
						}
					}
					if (axis.m_miniScale != null && renderAxisItems && axis.m_miniScale.m_bVisible)
					{
						// The mini scale is drawn with an empty region set, and the previous
						// region is restored after qbukm.
						RectangleRD previousClippingRegion3 = this.oapkn.atqeo();
						this.oapkn.atqep(RectangleRD.Empty);
						int sameAlignedCount = 0;
						int ownIndex = 0;
						// Only in the layered layout are other axes counted whose mini scales
						// share both alignments. ownIndex is this axis's position in m_listYAxes.
						// Other layouts get no offset.
						if (yAxesLayout == YAxesLayout.Layered)
						{
							for (int l = 0; l < this.m_viewXY.m_listYAxes.Count; l++)
							{
								if ((object)this.m_viewXY.m_listYAxes[l] != (object)axis)
								{
									if (this.m_viewXY.m_listYAxes[l].m_miniScale.m_enumHorizAlign == axis.m_miniScale.m_enumHorizAlign && this.m_viewXY.m_listYAxes[l].m_miniScale.m_enumVertAlign == axis.m_miniScale.m_enumVertAlign)
									{
										sameAlignedCount++;
									}
								}
								else
								{
									ownIndex = l;
								}
							}
						}
						int offsetX = 0;
						int offsetY = 0;
						// With w as the preferred width and n as the count of other matching axes:
						// Left gives ownIndex*2w, Center gives -(n+1)*w + ownIndex*2w + w, and
						// Right gives ownIndex*2w - n*2w. Example w 20, n 2, ownIndex 1: Left 40,
						// Center 0, Right -40.
						if (sameAlignedCount > 0)
						{
							if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
							{
								offsetX = ownIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2;
							}
							else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
							{
								offsetX = -(sameAlignedCount + 1) * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 / 2 + ownIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 + (int)axis.m_miniScale.m_preferredSize.m_dWidth;
							}
							else if (axis.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
							{
								offsetX = ownIndex * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2 - sameAlignedCount * (int)axis.m_miniScale.m_preferredSize.m_dWidth * 2;
							}
						}
						this.qbukm(axis, segmentTop, segmentTop + segmentHeight, offsetX, offsetY, ref miniScaleLabels);
						this.oapkn.atqep(previousClippingRegion3);
					}
				}
				// Tick labels are drawn under the current region. Mini scale and title labels are
				// drawn with oapkr set, and then the earlier region is restored.
				this.oapkn.atqen(tickLabels);
				RectangleRD previousClippingRegion4 = this.oapkn.atqeo();
				this.oapkn.atqep(this.oapkr);
				if (miniScaleLabels.Count > 0)
				{
					this.oapkn.atqen(miniScaleLabels);
				}
				if (titleLabels.Count > 0)
				{
					this.oapkn.atqen(titleLabels);
				}
				this.oapkn.atqep(previousClippingRegion4);
				// The label objects are disposed and the lists emptied once all drawing is
				// submitted.
				ExtensionsClass.DisposeAllAndClear<global::tcwui>(miniScaleLabels);
				ExtensionsClass.DisposeAllAndClear<global::tcwui>(titleLabels);
				ExtensionsClass.DisposeAllAndClear<global::tcwui>(tickLabels);
			}
			catch (Exception ex)
			{
				// Failures are logged at Warning with the stack trace, and the method returns
				// normally.
				this.qbtwo(MessageSeverity.Warning, MessageType.Unknown, this, ex.ToString(), ex.StackTrace, false, ex);
			}
		}
	}
}
