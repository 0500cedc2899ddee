/*
 * Lays out horizontal bars for a bar chart and also holds rendering-device and touch helpers for
 * the chart control. CreateBarGroups or CreateBarGroupsInRange collects series values into
 * BarGroup objects, keyed by location or by value index. ComputeHorizontalBarGroupPositions then
 * sets each group's CenterCoord and returns a group width. ComputeHorizontalBarRectangles reads
 * those centers and that width and appends rectangles, values and data indices to each series'
 * m_BarSeriesDrawData. All three read grouping, stacking and spacing settings from
 * m_viewXY.m_barViewOptions. The remaining members query or recreate the m_rd device, handle
 * headless sizing, invalidation and frame capture, and turn touch input into pan and zoom calls on
 * the active view.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewRound;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

#endregion

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Horizontal bars

		/// <summary>
		/// Computes the rectangles of horizontal bars for every bar group.
		/// </summary>
		private void ComputeHorizontalBarRectangles(AxisX axisX, AxisY axisY, int groupCount, float baseCoord, List<BarGroup> groups, int groupWidth, AxisRange segment = null)
		{
			// fitBarThickness is set only while handling the first group, from that group's series
			// count, and is then reused for every later group.
			int fitBarThickness = 0;
			float barThickness = 0f;
			float barY = 0f;
			var options = m_viewXY.m_barViewOptions;
			bool fitWidth = options.m_enumGrouping == BarsGrouping.ByIndexFitWidth;
			groupCount = groups.Count;
			for (int groupIndex = 0; groupIndex < groupCount; groupIndex++)
			{
				BarGroup group = groups[groupIndex];
				int seriesCount = group.SeriesList.Count;
				if (fitWidth && groupIndex == 0)
				{
					// Splits the group width evenly after removing the gaps between bars. For
					// example, a width of 100 with 3 series and spacing 5 gives (100 - 10) / 3 =
					// 30, so TotalThickness becomes 90.
					fitBarThickness = (groupWidth - (seriesCount - 1) * options.m_iBarSpacing) / seriesCount;
					group.TotalThickness = fitBarThickness * seriesCount;
				}
				// With a segment, bar positions are measured against the segment's own minimum
				// instead of the axis minimum.
				double axisMinimum = axisX.m_dMinimum;
				if (segment != null)
				{
					axisMinimum = segment.Minimum;
				}

				// In unstacked mode the bars of a group sit side by side along Y. barY starts at
				// one edge of the block, which is centred on CenterCoord, and moves one bar per
				// series.
				if (options.m_enumStacking == BarsStacking.None)
				{
					int spacingSum = (seriesCount - 1) * options.m_iBarSpacing;
					if (fitWidth)
					{
						if (axisY.m_bReversed)
						{
							// A reversed Y axis starts at the far edge and steps backwards. With
							// center 200, three 30 px bars and spacing 5, the block is 100 px, so
							// barY starts at 200 + 50 - 30 = 220 and then goes 185 and 150.
							barY = group.CenterCoord + (seriesCount * fitBarThickness + spacingSum) / 2 - fitBarThickness;
						}
						else
						{
							// With the same numbers and a normal axis, barY starts at 200 - 50 =
							// 150 and steps to 185 and 220.
							barY = group.CenterCoord - (seriesCount * fitBarThickness + spacingSum) / 2;
						}
					}
					else if (axisY.m_bReversed)
					{
						barY = group.CenterCoord + (group.TotalThickness + spacingSum) / 2 - group.TotalThickness / group.SeriesList.Count;
					}
					else
					{
						barY = group.CenterCoord - (group.TotalThickness + spacingSum) / 2;
					}

					// When the base level is held at the axis minimum, every bar starts at the
					// pixel of that minimum. Otherwise each series starts from its own
					// m_dBaseLevel.
					if (options.m_bBaseLevelKeepAxisAtMinimum)
					{
						baseCoord = axisX.ValueToCoordPx(axisMinimum, false, null);
					}
					float minimumCoord = baseCoord;
					for (int i = 0; i < seriesCount; i++)
					{
						BarSeries series = group.SeriesList[i];
						if (options.m_bBaseLevelKeepAxisAtMinimum)
						{
							baseCoord = minimumCoord;
						}
						else
						{
							baseCoord = axisX.ValueToCoordPx(series.m_dBaseLevel, false, null);
						}
						// Clamps the start pixel to between -50 and rbixd + 50, so ends that fall
						// far outside the range still give bounded rectangles.
						baseCoord = MathRoutines.Clamp<float>(baseCoord, -50f, rbixd + 50);

						if (fitWidth)
						{
							barThickness = fitBarThickness;
						}
						else
						{
							barThickness = series.m_iBarThickness;
						}

						// In this mode the bar ends at the value plus the series base level. The
						// stacked modes below subtract the base level instead.
						double value = group.Values[i].Value + series.m_dBaseLevel;
						float valueCoord;
						if (segment != null)
						{
							valueCoord = (float)axisX.ValueToCoordInSegment(axisMinimum, segment.LogMinimum, segment.LogMaximum, value,
								axisX.m_activePageSettings.XFactor, segment.DrawRectangle.Width, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
						}
						else
						{
							valueCoord = axisX.ValueToCoordPx(value, false, null);
						}
						valueCoord = MathRoutines.Clamp<float>(valueCoord, -50f, rbixd + 50);

						float left;
						float width;
						// The rectangle always has a positive width, whichever side of the base
						// the value falls on. With base 100 and value pixel 160, left is 99.5 and
						// width 61. With value pixel 40, left is 39.5 and width 61.5.
						if (valueCoord > baseCoord)
						{
							left = baseCoord - 0.5f;
							width = valueCoord - baseCoord + 1f;
						}
						else
						{
							left = valueCoord - 0.5f;
							width = baseCoord - valueCoord + 1f + 0.5f;
						}
						// A value of exactly zero draws no bar, except when bars start at the axis
						// minimum.
						if (group.Values[i].Value == 0d && !options.m_bBaseLevelKeepAxisAtMinimum)
						{
							width = 0f;
						}

						RectangleRD rect = new RectangleRD(left, barY, width, barThickness);
						ClipRectangleHorizontally(ref rect);
						series.m_BarSeriesDrawData.m_rectangles.Add(rect);

						// On a reversed Y axis barY moves toward smaller pixels, matching the
						// start chosen above. The step is one bar thickness plus spacing in either
						// direction.
						if (axisY.m_bReversed)
						{
							if (fitWidth)
							{
								barY -= fitBarThickness + options.m_iBarSpacing;
							}
							else
							{
								barY -= barThickness + options.m_iBarSpacing;
							}
						}
						else
						{
							barY += barThickness + options.m_iBarSpacing;
						}
						// m_values and m_dataIndexs are appended in step with m_rectangles, so
						// entry n of each list describes the same bar.
						series.m_BarSeriesDrawData.m_values.Add(value);
						series.m_BarSeriesDrawData.m_dataIndexs.Add(group.SeriesIndices[i]);
					}
				}
				else if (options.m_enumStacking == BarsStacking.Stack)
				{
					// Stacking keeps separate running sums and pixel cursors for positive and
					// negative values. Positive bars grow away from zero on one side and negative
					// bars on the other, each starting where the previous bar of the same sign
					// ended.
					double positiveSum = 0d;
					double negativeSum = 0d;
					float positiveWidth = 0f;
					float negativeWidth = 0f;
					float negativeCoord;
					float positiveCoord = negativeCoord = axisX.ValueToCoordPx(0d, false, null);
					// If zero has no pixel inside this segment (NaN), both stacks start at
					// whichever segment end, Minimum or Maximum, has the smaller magnitude.
					if (segment != null && float.IsNaN(positiveCoord))
					{
						if (Math.Abs(segment.Minimum) < Math.Abs(segment.Maximum))
						{
							negativeCoord = positiveCoord = axisX.ValueToCoordPx(segment.Minimum, false, null);
						}
						else
						{
							negativeCoord = positiveCoord = axisX.ValueToCoordPx(segment.Maximum, false, null);
						}
					}
					// With fit width, every stacked bar fills the whole group width. Otherwise
					// each series uses its own thickness, centred on CenterCoord.
					if (fitWidth)
					{
						barY = group.CenterCoord - groupWidth / 2f;
						barThickness = groupWidth;
					}
					for (int i = 0; i < seriesCount; i++)
					{
						BarSeries series = group.SeriesList[i];
						if (!fitWidth)
						{
							barY = group.CenterCoord - series.m_iBarThickness / 2f;
							barThickness = series.m_iBarThickness;
						}
						double value = group.Values[i].Value - series.m_dBaseLevel;
						if (0d <= value)
						{
							positiveSum += value;
							if (!axisX.m_bReversed)
							{
								// The width is the pixel of the new running sum minus the current
								// cursor. Truncating it to an int before advancing the cursor
								// keeps neighbouring bars flush.
								positiveWidth = axisX.ValueToCoordPx(positiveSum, false, null) - positiveCoord;
								// A NaN width inside a segment means the sum has no pixel there. A
								// sum at or below the segment minimum gives a zero-width bar at
								// the left edge, and anything else is drawn up to the right edge.
								if (segment != null && float.IsNaN(positiveWidth))
								{
									if (positiveSum <= segment.Minimum)
									{
										positiveWidth = 0f;
										positiveCoord = (int)segment.DrawRectangle.Left;
									}
									else
									{
										positiveWidth = segment.DrawRectangle.Right - positiveCoord;
									}
								}
								positiveWidth = (int)positiveWidth;
								RectangleRD rect = new RectangleRD(positiveCoord, barY, positiveWidth, barThickness);
								ClipRectangleHorizontally(ref rect);
								series.m_BarSeriesDrawData.m_rectangles.Add(rect);
								positiveCoord += positiveWidth;
							}
							else
							{
								// On a reversed X axis the positive stack grows leftward, so the
								// cursor is moved left by the width first and the rectangle starts
								// at the new cursor.
								positiveWidth = positiveCoord - axisX.ValueToCoordPx(positiveSum, false, null);
								if (segment != null && float.IsNaN(positiveWidth))
								{
									if (positiveSum <= segment.Minimum)
									{
										positiveWidth = 0f;
										positiveCoord = segment.DrawRectangle.Right;
									}
									else
									{
										positiveWidth = positiveCoord - segment.DrawRectangle.Left;
									}
								}
								positiveWidth = (int)positiveWidth;
								positiveCoord -= positiveWidth;
								RectangleRD rect = new RectangleRD(positiveCoord, barY, positiveWidth, barThickness);
								ClipRectangleHorizontally(ref rect);
								series.m_BarSeriesDrawData.m_rectangles.Add(rect);
							}
						}
						else
						{
							negativeSum += value;
							if (!axisX.m_bReversed)
							{
								// The negative stack grows leftward on a normal axis, so the
								// cursor moves left before the rectangle is built. Inside a
								// segment, a running sum at or above the segment maximum gives a
								// zero width.
								negativeWidth = negativeCoord - axisX.ValueToCoordPx(negativeSum, false, null);
								if (segment != null)
								{
									if (float.IsNaN(negativeWidth))
									{
										if (negativeSum <= segment.Minimum)
										{
											negativeWidth = 0f;
											negativeCoord = segment.DrawRectangle.Right;
										}
										else
										{
											negativeWidth = negativeCoord - segment.DrawRectangle.Right;
										}
									}
									else if (segment.Maximum <= negativeSum)
									{
										negativeWidth = 0f;
									}
								}
								negativeWidth = (int)negativeWidth;
								negativeCoord -= negativeWidth;
								if (series.m_BarSeriesDrawData == null)
								{
									return;
								}
								RectangleRD rect = new RectangleRD(negativeCoord, barY, negativeWidth, barThickness);
								ClipRectangleHorizontally(ref rect);
								series.m_BarSeriesDrawData.m_rectangles.Add(rect);
							}
							else
							{
								// On a reversed X axis the negative stack grows rightward. The
								// cursor is truncated to an int and moved right after the
								// rectangle is added.
								negativeWidth = axisX.ValueToCoordPx(negativeSum, false, null) - negativeCoord;
								if (segment != null)
								{
									if (float.IsNaN(negativeWidth))
									{
										if (negativeSum <= segment.Minimum)
										{
											negativeWidth = 0f;
											negativeCoord = (int)segment.DrawRectangle.Left;
										}
										else
										{
											negativeWidth = segment.DrawRectangle.Right - negativeCoord;
										}
									}
									else if (segment.Maximum <= negativeSum)
									{
										negativeWidth = 0f;
									}
								}
								negativeWidth = (int)negativeWidth;
								negativeCoord = (int)negativeCoord;
								RectangleRD rect = new RectangleRD(negativeCoord, barY, negativeWidth, barThickness);
								ClipRectangleHorizontally(ref rect);
								series.m_BarSeriesDrawData.m_rectangles.Add(rect);
								negativeCoord += negativeWidth;
							}
						}
						// The stacked value stored here is the value minus the base level, not the
						// raw value.
						series.m_BarSeriesDrawData.m_dataIndexs.Add(group.SeriesIndices[i]);
						series.m_BarSeriesDrawData.m_values.Add(value);
					}
				}
				else if (options.m_enumStacking == BarsStacking.StackStretchToSum)
				{
					// The stretched stack starts one pixel past the base pixel, truncated to an
					// int, or at the truncated base when the Y axis is reversed. It then lays bars
					// end to end.
					float coord = (int)(baseCoord + 1f);
					if (axisY.m_bReversed)
					{
						coord--;
					}
					double scaledSum = 0d;
					double absSum = 0d;
					if (fitWidth)
					{
						barY = group.CenterCoord - groupWidth / 2f;
						barThickness = groupWidth;
					}
					for (int i = 0; i < seriesCount; i++)
					{
						BarSeries series = group.SeriesList[i];
						if (!fitWidth)
						{
							barY = group.CenterCoord - series.m_iBarThickness / 2f;
							barThickness = series.m_iBarThickness;
						}
						// Negative values are taken as magnitudes, so every bar adds to the stack
						// in the same direction.
						double value = group.Values[i].Value - series.m_dBaseLevel;
						if (value < 0d)
						{
							value = -value;
						}
						absSum += value;
						// Each bar ends at the running magnitude scaled so the whole group adds up
						// to m_dStackSum. For example, magnitudes 2 and 6 with a stack sum of 100
						// end at 25 and then 100. A zero AbsSum keeps scaledSum at 0 and avoids
						// dividing by zero.
						if (group.AbsSum <= double.Epsilon)
						{
							scaledSum = 0d;
						}
						else
						{
							scaledSum = absSum * options.m_dStackSum / group.AbsSum;
						}

						float width;
						if (!axisX.m_bReversed)
						{
							width = axisX.ValueToCoordPx(scaledSum, false, null) - coord;
							if (segment != null && float.IsNaN(width))
							{
								if (scaledSum < segment.Minimum)
								{
									width = 0f;
									coord = segment.DrawRectangle.Left;
								}
								else
								{
									width = (int)(segment.DrawRectangle.Right - coord);
								}
							}
							RectangleRD rect = new RectangleRD(coord, barY, width, barThickness);
							ClipRectangleHorizontally(ref rect);
							series.m_BarSeriesDrawData.m_rectangles.Add(rect);
							coord += width;
						}
						else
						{
							// On a reversed X axis the cursor jumps to the new end pixel and the
							// bar spans back to the previous cursor.
							float previousCoord = coord;
							coord = axisX.ValueToCoordPx(scaledSum, false, null);
							width = previousCoord - coord;
							if (segment != null && float.IsNaN(coord))
							{
								if (scaledSum <= segment.Minimum)
								{
									coord = segment.DrawRectangle.Right;
									width = 0f;
								}
								else
								{
									coord = segment.DrawRectangle.Left;
									width = (int)(previousCoord - coord);
								}
							}
							RectangleRD rect = new RectangleRD(coord, barY, width, barThickness);
							ClipRectangleHorizontally(ref rect);
							series.m_BarSeriesDrawData.m_rectangles.Add(rect);
						}
						series.m_BarSeriesDrawData.m_values.Add(value);
						series.m_BarSeriesDrawData.m_dataIndexs.Add(group.SeriesIndices[i]);
					}
				}
			}
		}

		/// <summary>
		/// Computes the center coordinates of horizontal bar groups and returns the group width.
		/// </summary>
		private int ComputeHorizontalBarGroupPositions(AxisY axisY, int groupCount, List<BarGroup> groups, int bottomCoord)
		{
			// groupWidth stays -1 for location grouping and when there are no groups.
			int groupWidth = -1;
			var options = m_viewXY.m_barViewOptions;
			if (options.m_enumGrouping == BarsGrouping.ByLocation)
			{
				// Groups are ordered with CompareAscending before their centers are set. Each
				// center is the rounded Y pixel of the group's Location.
				groups.Sort(new Comparison<BarGroup>(CompareAscending));
				for (int i = 0; i < groupCount; i++)
				{
					groups[i].CenterCoord = MathRoutines.RoundToInt(axisY.ValueToCoord(groups[i].Location));
				}
			}
			else if (options.m_enumGrouping == BarsGrouping.ByIndex)
			{
				if (groupCount > 0)
				{
					// Index grouping splits the space between the margins into equal slots and
					// centres each group in its slot. With rbixc 500, margins of 50 and 4 groups,
					// the width is 100 and the centers are 100, 200, 300 and 400.
					groupWidth = (rbixc - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom) / groupCount;
					for (int i = 0; i < groupCount; i++)
					{
						groups[i].CenterCoord = m_viewXY.m_iMarginTop + i * groupWidth + groupWidth / 2;
					}
				}
			}
			else if (options.m_enumGrouping == BarsGrouping.ByIndexFitWidth && groupCount > 0)
			{
				int coord = m_viewXY.m_iMarginTop + options.m_iIndexGroupFitSideMargins;
				// Fit-width grouping also removes the gaps between groups and the two side
				// margins, then subtracts 1. With rbixc 500, margins of 50, distance 10, side
				// margins 20 and 3 groups, this gives 340 / 3 - 1 = 112. The step below adds that
				// pixel back, so centers come out at 126, 249 and 372.
				groupWidth = (rbixc - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom
					- options.m_iIndexGroupingFitGroupDistance * (groupCount - 1)
					- options.m_iIndexGroupFitSideMargins * 2) / groupCount - 1;
				if (axisY.m_bReversed)
				{
					// On a reversed Y axis the layout starts from bottomCoord and moves upward.
					coord = bottomCoord - options.m_iIndexGroupFitSideMargins;
				}
				for (int i = 0; i < groupCount; i++)
				{
					if (axisY.m_bReversed)
					{
						groups[i].CenterCoord = coord - groupWidth / 2;
						coord -= groupWidth + options.m_iIndexGroupingFitGroupDistance + 1;
					}
					else
					{
						groups[i].CenterCoord = coord + groupWidth / 2;
						coord += groupWidth + options.m_iIndexGroupingFitGroupDistance + 1;
					}
				}
			}
			return groupWidth;
		}

		/// <summary>
		/// Collects the bar series values into groups, by location or by index.
		/// </summary>
		private int CreateBarGroups(List<BarSeries> seriesList, int valueCount, ref List<BarGroup> groups)
		{
			// Location grouping makes one group per distinct location across all series, compared
			// by exact double equality and sorted ascending. Series without a value array are
			// skipped.
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				List<double> locations = new List<double>();
				foreach (BarSeries series in seriesList)
				{
					if (series.m_aValues != null)
					{
						int count = series.m_aValues.Length;
						for (int j = 0; j < count; j++)
						{
							double location = series.m_aValues[j].Location;
							if (locations.IndexOf(location) < 0)
							{
								locations.Add(location);
							}
						}
					}
				}
				locations.Sort();

				int locationCount = locations.Count;
				for (int i = 0; i < locationCount; i++)
				{
					BarGroup group = new BarGroup();
					group.Location = locations[i];
					foreach (BarSeries series in seriesList)
					{
						if (series.m_aValues != null)
						{
							int count = series.m_aValues.Length;
							for (int j = 0; j < count; j++)
							{
								// Only the first value of a series at this location joins the
								// group, because of the break. SeriesIndices records that value's
								// index within its own series.
								if (series.m_aValues[j].Location == group.Location)
								{
									double value = series.m_aValues[j].Value - series.m_dBaseLevel;
									group.Values.Add(series.m_aValues[j]);
									group.SeriesIndices.Add(j);
									group.SeriesList.Add(series);
									// Location grouping sums series thicknesses, like the range
									// variant.
									group.TotalThickness += series.m_iBarThickness;
									// AbsSum adds up the magnitudes of value minus base level. The
									// stretch-to-sum stacking mode divides by it.
									group.AbsSum += Math.Abs(value);
									break;
								}
							}
						}
					}
					groups.Add(group);
				}
			}
			else
			{
				// Index grouping makes one group per value index below valueCount, keyed by the
				// index as a double, so groups come out in index order. This mode reads m_aValues
				// without a null check, so every series here needs an array. Series shorter than
				// the index are left out of that group.
				int seriesCount = seriesList.Count;
				for (int index = 0; index < valueCount; index++)
				{
					bool found = false;
					for (int s = 0; s < seriesCount; s++)
					{
						BarSeries series = seriesList[s];
						if (index < series.m_aValues.Length)
						{
							double key = index;
							found = false;
							int groupCount = groups.Count;
							double value = series.m_aValues[index].Value - series.m_dBaseLevel;
							// A linear search finds the group already created for this index by an
							// earlier series. If none exists yet, a new group is started below.
							for (int g = 0; g < groupCount; g++)
							{
								BarGroup group = groups[g];
								if (group.Location == key)
								{
									found = true;
									group.Values.Add(series.m_aValues[index]);
									group.SeriesIndices.Add(index);
									group.SeriesList.Add(series);
									group.TotalThickness += series.m_iBarThickness;
									group.AbsSum += Math.Abs(value);
									break;
								}
							}
							if (!found)
							{
								BarGroup group = new BarGroup();
								group.Location = key;
								group.Values.Add(series.m_aValues[index]);
								group.SeriesIndices.Add(index);
								group.SeriesList.Add(series);
								group.TotalThickness += series.m_iBarThickness;
								group.AbsSum += Math.Abs(value);
								groups.Add(group);
							}
						}
					}
				}
			}
			return groups.Count;
		}

		/// <summary>
		/// Collects the bar series values into groups, by location within the given range or by index.
		/// </summary>
		private int CreateBarGroupsInRange(List<BarSeries> seriesList, int valueCount, ref List<BarGroup> groups, double rangeMinimum, double rangeMaximum)
		{
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				List<double> locations = new List<double>();
				foreach (BarSeries series in seriesList)
				{
					if (series.m_aValues != null)
					{
						int count = series.m_aValues.Length;
						for (int j = 0; j < count; j++)
						{
							double location = series.m_aValues[j].Location;
							// Identical to CreateBarGroups except that location grouping keeps
							// only locations inside the closed range from rangeMinimum to
							// rangeMaximum. Index grouping ignores the range.
							if (rangeMinimum <= location && location <= rangeMaximum && locations.IndexOf(location) < 0)
							{
								locations.Add(location);
							}
						}
					}
				}
				locations.Sort();

				int locationCount = locations.Count;
				for (int i = 0; i < locationCount; i++)
				{
					BarGroup group = new BarGroup();
					group.Location = locations[i];
					foreach (BarSeries series in seriesList)
					{
						if (series.m_aValues != null)
						{
							int count = series.m_aValues.Length;
							for (int j = 0; j < count; j++)
							{
								if (series.m_aValues[j].Location == group.Location)
								{
									group.Values.Add(series.m_aValues[j]);
									group.SeriesIndices.Add(j);
									group.SeriesList.Add(series);
									group.TotalThickness += series.m_iBarThickness;
									double value = series.m_aValues[j].Value - series.m_dBaseLevel;
									group.AbsSum += Math.Abs(value);
									break;
								}
							}
						}
					}
					groups.Add(group);
				}
			}
			else
			{
				for (int index = 0; index < valueCount; index++)
				{
					bool found = false;
					int seriesCount = seriesList.Count;
					for (int s = 0; s < seriesCount; s++)
					{
						BarSeries series = seriesList[s];
						if (index < series.m_aValues.Length)
						{
							double key = index;
							int groupCount = groups.Count;
							double value = series.m_aValues[index].Value - series.m_dBaseLevel;
							for (int g = 0; g < groupCount; g++)
							{
								BarGroup group = groups[g];
								if (group.Location == key)
								{
									found = true;
									group.Values.Add(series.m_aValues[index]);
									group.SeriesIndices.Add(index);
									group.SeriesList.Add(series);
									group.TotalThickness += series.m_iBarThickness;
									group.AbsSum += Math.Abs(value);
									break;
								}
							}
							if (!found)
							{
								BarGroup group = new BarGroup();
								group.Location = key;
								group.Values.Add(series.m_aValues[index]);
								group.SeriesIndices.Add(index);
								group.SeriesList.Add(series);
								group.TotalThickness += series.m_iBarThickness;
								group.AbsSum += Math.Abs(value);
								groups.Add(group);
							}
						}
					}
				}
			}
			return groups.Count;
		}

		#endregion

		#region Rendering device

		[EditorBrowsable(EditorBrowsableState.Never)]
		public object[] GetAndResetMappingSpeedResults()
		{
			// Results are returned only when m_rd is a RenderingEngine11. Any other case yields an
			// empty array.
			global::ElvaRo.RenderingEngine11.RenderingEngine11 engine = m_rd as global::ElvaRo.RenderingEngine11.RenderingEngine11;
			if (engine != null)
			{
				return global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<object>(engine.GetAndResetMappingMeasData());
			}
			return new object[0];
		}

		/// <summary>
		/// Gets the window handle of the window hosting the chart.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				// If the chart itself has no window, the loop walks up the logical Parent chain,
				// casting each parent to FrameworkElement, and uses the first window found.
				// IntPtr.Zero is returned when none is found.
				Window window = Window.GetWindow(this);
				if (window != null)
				{
					return new WindowInteropHelper(window).Handle;
				}
				for (FrameworkElement parent = (FrameworkElement)Parent; window == null && parent != null; parent = (FrameworkElement)parent.Parent)
				{
					window = Window.GetWindow(parent);
					if (window != null)
					{
						break;
					}
				}
				if (window != null)
				{
					return new WindowInteropHelper(window).Handle;
				}
				return IntPtr.Zero;
			}
		}

		/// <summary>
		/// Gets the number of frames rendered.
		/// </summary>
		public ulong FrameCount
		{
			get
			{
				if (m_rd == null)
				{
					return 0ul;
				}
				return m_rd.FrameCount;
			}
		}

		/// <summary>
		/// Returns whether the rendering device uses hardware rendering.
		/// </summary>
		public bool IsUsingHardwareRendering()
		{
			return m_rd != null && m_rd.IsUsingHardwareRendering();
		}

		/// <summary>
		/// Initializes the rendering device, when forced or when the device type has changed.
		/// Returns true if a new device was created.
		/// </summary>
		public bool InitializeRenderingDevice(bool force = false)
		{
			// Returns false without doing anything until render options exist.
			if (m_renderOptions == null)
			{
				return false;
			}
			IRenderingEngine previousDevice = m_rd;
			// The device is rebuilt when forced, or when IsDeviceTypeIncluded rejects the current
			// device type for the requested one. The result is true only if m_rd is now a
			// different, non-null object.
			if (force || !IsDeviceTypeIncluded(m_renderOptions.m_deviceType, m_currentDeviceType))
			{
				RecreateRenderDevice();
			}
			return m_rd != null && !ReferenceEquals(previousDevice, m_rd);
		}

		internal void SetHeadlessMode(bool headless)
		{
			// The flag is stored even without a device, and it is forwarded to m_rd only when one
			// exists. Setting the same value again does nothing.
			if (m_bHeadlessMode == headless)
			{
				return;
			}
			m_bHeadlessMode = headless;
			if (m_rd != null)
			{
				m_rd.HeadlessMode = headless;
			}
		}

		private static void OnHeadlessSizeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			LightningChart chart = sender as LightningChart;
			// Acts only in headless mode, and skips auto (NaN) sizes. A Width or Height change
			// applies the size in pixels through DpiHelper.DipToPx. Any other property raises
			// ArgumentException.
			if (chart != null && chart.m_bHeadlessMode)
			{
				if (double.IsNaN(chart.Width) || double.IsNaN(chart.Height))
				{
					return;
				}
				if (e.Property == WidthProperty || e.Property == HeightProperty)
				{
					chart.ApplySize(DpiHelper.DipToPx(chart.Width, true), DpiHelper.DipToPx(chart.Height, false), false);
					return;
				}
				throw new ArgumentException(global::tawgm.rbqwg(60557));
			}
		}

		internal void RequestInvalidate()
		{
			// Repeated requests trigger a single InvalidateVisual while m_bInvalidatePending stays
			// set. No request is made while m_iUpdateCount is above zero, which HandleTouchPan3D
			// raises.
			if (m_iUpdateCount == 0 && !m_bInvalidatePending)
			{
				m_bInvalidatePending = true;
				InvalidateVisual();
			}
		}

		private void WriteFrameToOutputStream()
		{
			int width = 0;
			int height = 0;
			global::ElvaRo.WPF.BindableCharting.PixelFormat format = global::ElvaRo.WPF.BindableCharting.PixelFormat.None;
			// Writes a frame only when the chart is ready for capture, a device exists and the
			// stream is writable.
			if (IsChartReadyForImageCapture() && m_rd != null && m_streamOutput != null && m_streamOutput.CanWrite)
			{
				byte[] data = m_rd.CaptureToByteArray(out width, out height, out format);
				m_streamOutput.Write(data, 0, data.Length);
			}
			// The size and format are recorded even when nothing was written, in which case they
			// are 0 by 0 and None.
			m_lastOutputStreamSize = new SizeInt(width, height);
			m_lastOutputStreamFormat = (PixelFormat)format; // the engine enum has the same members in the same order
		}

		#endregion

		#region Touch

		private PointDouble GetTouchPosition(TouchPoint touchPoint)
		{
			PointDouble point = default(PointDouble);
			// Scales the touch position by rbjaj and rbjak. In right-to-left layout X is mirrored
			// against rbixd.
			if (FlowDirection == FlowDirection.RightToLeft)
			{
				point.X = rbixd - touchPoint.Position.X * rbjaj;
			}
			else
			{
				point.X = touchPoint.Position.X * rbjaj;
			}
			point.Y = touchPoint.Position.Y * rbjak;
			return point;
		}

		private void HandleTouchPanXY(int touchCount, ref bool updateStarted, float deltaX, float deltaY)
		{
			// Starts a batch update at most once per gesture pass. The ref flag tells the caller
			// an update was begun.
			if (!updateStarted)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(this);
				updateStarted = true;
			}
			if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled)
			{
				List<AxisX> xAxes = new List<AxisX>(1);
				List<AxisY> yAxes = new List<AxisY>(1);
				// On the first move after a pan start is pending, the current touch center becomes
				// the fixed start point and the offset is reset. Later moves pass false and zeros
				// to PanStart.
				if (m_bTouchPanStartPending)
				{
					m_bTouchPanStartPending = false;
					m_fTouchPanStartX = m_fTouchCenterX;
					m_fTouchPanStartY = m_fTouchCenterY;
					m_viewXY.PanStart(xAxes, yAxes, true, (int)m_fTouchPanStartX, (int)m_fTouchPanStartY);
					m_touchPanOffset.X = 0f;
					m_touchPanOffset.Y = 0f;
				}
				else
				{
					m_viewXY.PanStart(xAxes, yAxes, false, 0, 0);
				}
				// Panning happens only for a non-zero delta. Deltas and the start point are
				// truncated to ints.
				if (deltaX != 0f || deltaY != 0f)
				{
					m_viewXY.PanTouch((int)m_fTouchPanStartX, (int)m_fTouchPanStartY, (int)deltaX, (int)deltaY, false, xAxes, yAxes);
				}
			}
		}

		private void HandleTouchPan3D(ref bool updateStarted, PointInt position, bool moved)
		{
			if (!updateStarted)
			{
				// Raises m_iUpdateCount under m_updateLock directly rather than through
				// BeginUpdateInternal.
				lock (m_updateLock)
				{
					m_iUpdateCount++;
				}
				updateStarted = true;
			}
			// The first call of a gesture only starts the pan at the position. Later calls move
			// only when the touch actually moved.
			if (m_bTouchPanBegin)
			{
				rbiwc.StartPanZoom(position.X, position.Y, UserInteractiveDeviceButtonAction3D.Pan);
				m_bTouchPanBegin = false;
				return;
			}
			if (moved)
			{
				rbiwc.HandlePanZoomMove(position.X, position.Y);
			}
		}

		private void HandleTouchPanRound(ref bool updateStarted, float deltaX, float deltaY)
		{
			ViewRoundBase view = null;
			// Smith charts pan m_viewSmith, and every other chart type falls back to m_viewPolar.
			switch (m_chartType)
			{
				case ActiveView.ViewPolar:
					view = m_viewPolar;
					break;
				case ActiveView.ViewSmith:
					view = m_viewSmith;
					break;
				default:
					view = m_viewPolar;
					break;
			}
			if (!updateStarted)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.BeginUpdateInternal(this);
				updateStarted = true;
			}
			// The touch center is the pan origin for the first move of a gesture, and every call
			// applies the delta.
			if (m_bTouchPanBegin)
			{
				view.StartPan(m_fTouchCenterX, m_fTouchCenterY);
				m_bTouchPanBegin = false;
			}
			view.Pan(deltaX, deltaY);
		}

		private void HandleTouchPinchXY(ref bool zoomed, double zoomFactor, ref bool pinchActive)
		{
			// Before a pinch is active, zoom starts only if the two fingers move in different sign
			// directions on both X and Y. For example, one finger moving right and down while the
			// other moves left and up starts a zoom. A finger that stays still on an axis has sign
			// 0, which also counts as different.
			if (!pinchActive)
			{
				int signX0 = Math.Sign(m_currentTouchPoints[0].X - m_previousTouchPoints[0].X);
				int signX1 = Math.Sign(m_currentTouchPoints[1].X - m_previousTouchPoints[1].X);
				int signY0 = Math.Sign(m_currentTouchPoints[0].Y - m_previousTouchPoints[0].Y);
				int signY1 = Math.Sign(m_currentTouchPoints[1].Y - m_previousTouchPoints[1].Y);
				if (signX0 != signX1 && signY0 != signY1)
				{
					m_viewXY.ZoomMultiTouch(m_currentTouchPoints[0], m_currentTouchPoints[1], zoomFactor);
					zoomed = m_viewXY.rjsev;
				}
			}
			else
			{
				m_viewXY.ZoomMultiTouch(m_currentTouchPoints[0], m_currentTouchPoints[1], zoomFactor);
				zoomed = m_viewXY.rjsev;
			}
			// The current points become the previous points, so the next call compares against
			// this move.
			m_previousTouchPoints[0] = m_currentTouchPoints[0];
			m_previousTouchPoints[1] = m_currentTouchPoints[1];
			// The &= can only clear pinchActive. It stays set only while m_zoomedXAxis and
			// m_zoomedYAxis are both null.
			pinchActive &= m_viewXY.m_zoomedXAxis == null && m_viewXY.m_zoomedYAxis == null;
			m_viewXY.UpdatePanStartAxisMinMax();
		}

		private bool GetMultiTouchOptions(ref bool zoomEnabled, ref bool panEnabled)
		{
			// Returns false when the active view or its zoom and pan options are missing. Polar
			// and Smith charts always allow both zoom and pan. Other chart types leave the ref
			// values unchanged and return true.
			switch (m_chartType)
			{
				case ActiveView.ViewXY:
					if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null)
					{
						return false;
					}
					var zoomPanOptions = m_viewXY.ZoomPanOptions;
					zoomEnabled = zoomPanOptions.m_bMultiTouchZoomEnabled;
					panEnabled = zoomPanOptions.m_bMultiTouchPanEnabled;
					break;
				case ActiveView.View3D:
					if (m_view3D == null || m_view3D.m_zoomPanOptions == null)
					{
						return false;
					}
					zoomEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
					panEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
					break;
				case ActiveView.ViewPie3D:
					if (m_viewPie3D == null || m_viewPie3D.m_zoomPanOptions == null)
					{
						return false;
					}
					zoomEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
					panEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
					break;
				case ActiveView.ViewPolar:
				case ActiveView.ViewSmith:
					zoomEnabled = true;
					panEnabled = true;
					break;
			}
			return true;
		}

		#endregion
	}
}
