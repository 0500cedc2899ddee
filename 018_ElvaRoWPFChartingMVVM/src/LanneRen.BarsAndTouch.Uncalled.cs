// (also moved here verbatim, uncalled, on names declared nowhere: isRegeditSetTo64Bit, onHeadlessSizeChanged)
// Out of the build: first-commit method bodies of LanneRen.BarsAndTouch.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// setSeriesStackedHorizAxis (first commit)
		private void setSeriesStackedHorizAxis(Axes.AxisX axisX, Axes.AxisY axisY, int nBarPositions, float minX, List<BarGroupData> stackItems, int nTotalItemThickness, tasqq tempListRects = null)
		{
			int j = 0;
			int nItemWidth = 0;
			float thickness = 0f, offsetX = 0, offsetY = 0, currentY = 0;
			float minSliceY = 0;
			float maxX = 0;
			nBarPositions = stackItems.Count;
			for (int i = 0; i < nBarPositions; i++)
			{
				BarGroupData barData = stackItems[i];
				int nBarSlices = barData.barPointsWithOrder.Count;
				if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
				{
					if (j == 0)
					{
						// Fit-width slice width is computed only for the first bar position and
						// reused for all later ones. Example: total 100, 3 slices, spacing 5 gives
						// (100 - 10) / 3 = 30, so the group spans 90.
						nItemWidth = (nTotalItemThickness - (nBarSlices - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / nBarSlices;
						barData.totalBarThickness = nItemWidth * nBarSlices;
					}
				}

				double minimum = axisX.m_dMinimum;
				if (tempListRects != null)
				{
					minimum = tempListRects.axisMin;
				}

				if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Unstack)
				{
					if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
					{
						if (axisY.m_bReversed)
						{
							// With a reversed Y axis the slices are laid out downwards, so the
							// first one starts one slice width above the far end. Example: centre
							// 200, 3 slices of 30 with spacing 5 span 100, giving 200 + 50 - 30 =
							// 220, then 185 and 150.
							currentY = barData.sortByLocation + ((((nBarSlices * nItemWidth) + ((nBarSlices - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2) - nItemWidth);
						}
						else
						{
							// The first slice starts half the group span before the centre and
							// later slices step forward. Example: centre 200, span 100 gives 150,
							// then 185 and 220.
							currentY = barData.sortByLocation - ((((nBarSlices * nItemWidth) + ((nBarSlices - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2));
						}
					}
					else
					{
						if (axisY.m_bReversed)
						{
							// The average slice width, totalBarThickness divided by the slice
							// count, stands in for one slice when stepping down from the far end.
							currentY = barData.sortByLocation + (((barData.totalBarThickness + ((nBarSlices - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2) - barData.totalBarThickness / barData.barPointsWithOrder.Count);
						}
						else
						{
							currentY = barData.sortByLocation - (((barData.totalBarThickness + ((nBarSlices - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing)) / 2));
						}
					}

					if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
					{
						minX = axisX.mtyav(minimum);
					}

					// The axis-minimum start is kept here because minX is overwritten for each
					// slice below.
					float MinimumOriginalMinX = minX;

					for (int k = 0; k < nBarSlices; k++)
					{
						if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
						{
							minX = MinimumOriginalMinX;
						}
						else
						{
							minX = axisX.mtyav(barData.barPointsWithOrder[k].m_dBaseLevel);
						}

						if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
						{
							thickness = nItemWidth;
						}
						else
						{
							thickness = barData.barPointsWithOrder[k].m_iBarThickness;
						}

						// In unstacked mode the bar end is the value plus its series base level,
						// and valueX records this same value.
						double valX = barData.mapping[k].Value + barData.barPointsWithOrder[k].m_dBaseLevel;
						float currentValX = 0;
						if (tempListRects != null)
						{
							// When a temporary rectangle list is given, mapping uses its axis
							// minimum, offsets and screen rectangle instead of the axis' current
							// screen area.
							currentValX = (float)axisX.normalizedValueToScreenSpaceGen(minimum, tempListRects.offsetSMin, tempListRects.offsetSMax, valX, axisX.datumItems.limitAsPercent, tempListRects.rectangleRD.Width, tempListRects.rectangleRD.Left, tempListRects.rectangleRD.Right);
						}
						else
						{
							currentValX = axisX.mtyav(valX);
						}

						if (0 <= valX)
						{
							if (currentValX > minX)
							{
								offsetX = minX - 0.5f;
								offsetY = currentValX - minX + 1f;
							}
							else
							{
								offsetX = currentValX - 0.5f;
								offsetY = minX - currentValX + 1f + 0.5f;
							}

							// A zero value drawn from its own base level gets zero length, unless
							// bars are kept at the axis minimum.
							if (barData.mapping[k].Value == 0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
							{
								offsetY = 0;
							}
							barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(offsetX, currentY, offsetY, thickness));


							if (axisY.m_bReversed)
							{
								if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
								{
									currentY -= nItemWidth + m_viewXY.m_barViewOptions.m_iBarSpacing;
								}
								else
								{
									currentY -= thickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
								}
							}
							else
							{
								currentY += thickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
							}
						}
						else
						{
							float thicc;
							if (currentValX > minX)
							{
								thicc = minX - 0.5f;
								minSliceY = currentValX - minX + 1f;
							}
							else
							{
								thicc = currentValX - 0.5f;
								minSliceY = minX - currentValX + 1f + 0.5f;
							}

							if (barData.mapping[k].Value == 0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum)
							{
								minSliceY = 0;
							}

							barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(thicc, currentY, minSliceY, thickness));

							if (axisY.m_bReversed)
							{
								if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
								{
									currentY -= nItemWidth + m_viewXY.m_barViewOptions.m_iBarSpacing;
								}
								else
								{
									currentY -= thickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
								}
							}
							else
							{
								currentY += thickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
							}
						}
						barData.barPointsWithOrder[k].rectangleList.valueX.Add(valX);
						barData.barPointsWithOrder[k].rectangleList.xref.Add(barData.indexMapping[k]);
					}
				}
				else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
				{
					// Positive and negative parts are summed separately, so positives grow from
					// the zero position on one side and negatives on the other.
					double stackCountPosi = 0;
					double stackCountNega = 0;
					minSliceY = 0;
					thickness = 0;
					offsetY = 0;

					// offsetX tracks the end of the positive stack and maxX the end of the
					// negative stack; both start at the screen position of zero.
					maxX = offsetX = axisX.mtyav(0);

					if (tempListRects != null)
					{
						// If zero cannot be mapped, the stack starts at whichever end of the
						// temporary axis range has the smaller absolute value.
						if (float.IsNaN(offsetX))
						{
							if (Math.Abs(tempListRects.axisMin) < Math.Abs(tempListRects.axisMax))
							{
								maxX = offsetX = axisX.mtyav(tempListRects.axisMin);
							}
							else
							{
								maxX = offsetX = axisX.mtyav(tempListRects.axisMax);
							}
						}
					}

					if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
					{
						currentY = barData.sortByLocation - nTotalItemThickness / 2f;
						thickness = nTotalItemThickness;
					}
					for (int k = 0; k < nBarSlices; k++)
					{
						if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
						{
							currentY = barData.sortByLocation - barData.barPointsWithOrder[k].m_iBarThickness / 2f;
							thickness = barData.barPointsWithOrder[k].m_iBarThickness;
						}
						// Stacked slices use the distance from the series base level; its sign
						// selects the positive or negative stack.
						double val = barData.mapping[k].Value - barData.barPointsWithOrder[k].m_dBaseLevel;

						if (0 <= val)
						{
							stackCountPosi += val;
							if (!axisX.m_bReversed)
							{
								offsetY = (axisX.mtyav(stackCountPosi)) - offsetX;


								if (tempListRects != null)
								{
									if (float.IsNaN(offsetY))
									{
										// An unmappable running sum is clamped: at or below the
										// range minimum it becomes an empty slice at the left
										// edge, otherwise the slice reaches the right edge.
										if (stackCountPosi <= tempListRects.axisMin)
										{
											offsetY = 0;
											offsetX = (int)tempListRects.rectangleRD.Left;
										}
										else
										{
											offsetY = tempListRects.rectangleRD.Right - offsetX;
										}
									}
								}

								// Lengths are truncated to whole pixels before being added to the
								// running end, so adjacent slices touch without gaps or overlap.
								offsetY = (int)offsetY;
								barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(offsetX, currentY, offsetY, thickness));
								offsetX += offsetY;

							}
							else
							{
								offsetY = offsetX - axisX.mtyav(stackCountPosi);

								if (tempListRects != null)
								{
									if (float.IsNaN(offsetY))
									{
										if (stackCountPosi <= tempListRects.axisMin)
										{
											offsetY = 0;
											offsetX = tempListRects.rectangleRD.Right;
										}
										else
										{
											offsetY = (offsetX - tempListRects.rectangleRD.Left);
										}
									}
								}
								offsetY = (int)offsetY;

								offsetX -= offsetY;

								barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(offsetX, currentY, offsetY, thickness));

							}
						}
						else
						{
							stackCountNega += val;
							if (!axisX.m_bReversed)
							{
								minSliceY = maxX - axisX.mtyav(stackCountNega);


								if (tempListRects != null)
								{
									if (float.IsNaN(minSliceY))
									{
										if (stackCountNega <= tempListRects.axisMin)
										{
											minSliceY = 0;
											maxX = tempListRects.rectangleRD.Right;

										}
										else
										{
											minSliceY = maxX - tempListRects.rectangleRD.Right;
										}
									}
									else if (tempListRects.axisMax <= stackCountNega)
									{
										minSliceY = 0;
									}
								}

								minSliceY = (int)minSliceY;
								maxX -= minSliceY;
								if (barData.barPointsWithOrder[k].rectangleList == null)
								{
									return;
								}
								barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(maxX, currentY, minSliceY, thickness));
							}
							else
							{
								minSliceY = axisX.mtyav(stackCountNega) - maxX;

								if (tempListRects != null)
								{
									if (float.IsNaN(minSliceY))
									{
										if (stackCountNega <= tempListRects.axisMin)
										{
											minSliceY = 0;
											maxX = (int)tempListRects.rectangleRD.Left;
										}
										else
										{
											minSliceY = tempListRects.rectangleRD.Right - maxX;
										}
									}
									else if (tempListRects.axisMax <= stackCountNega)
									{
										minSliceY = 0;
									}

								}

								minSliceY = (int)minSliceY;
								maxX = (int)maxX;
								barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(maxX, currentY, minSliceY, thickness));
								maxX += minSliceY;

							}
						}
						barData.barPointsWithOrder[k].rectangleList.xref.Add(barData.indexMapping[k]);
						barData.barPointsWithOrder[k].rectangleList.valueX.Add(val);
					}
				}
				else if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
				{
					// Stretched stacks start one pixel past minX, truncated, and one pixel less
					// when the Y axis is reversed.
					offsetX = (int)(minX + 1f);
					if (axisY.m_bReversed)
					{
						offsetX--;
					}

					double stackCount = 0;
					double stackCountNormalized = 0;
					if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth)
					{
						currentY = barData.sortByLocation - nTotalItemThickness / 2f;
						thickness = nTotalItemThickness;
					}
					for (int k = 0; k < nBarSlices; k++)
					{
						if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth)
						{
							currentY = barData.sortByLocation - barData.barPointsWithOrder[k].m_iBarThickness / 2f;
							thickness = barData.barPointsWithOrder[k].m_iBarThickness;
						}
						double val = barData.mapping[k].Value - barData.barPointsWithOrder[k].m_dBaseLevel;
						if (val < 0)
						{
							val = -(val);
						}
						stackCount += val;
						// A bar whose values all equal their base levels has a zero denominator,
						// so every slice maps to zero.
						if (barData.totalBarsThickness <= double.Epsilon)
						{
							stackCountNormalized = 0;
						}
						else
						{
							// Cumulative absolute values are scaled so the whole stack ends at the
							// stack sum. Example: values 2, 3 and 5 with a sum of 100 end at 20,
							// 50 and 100.
							stackCountNormalized = stackCount * m_viewXY.m_barViewOptions.m_dStackSum / barData.totalBarsThickness;
						}

						if (!axisX.m_bReversed)
						{
							offsetY = (axisX.mtyav(stackCountNormalized)) - offsetX;
							if (tempListRects != null && float.IsNaN(offsetY))
							{
								if (stackCountNormalized < tempListRects.axisMin)
								{
									offsetY = 0;
									offsetX = tempListRects.rectangleRD.Left;
								}
								else
								{
									offsetY = (int)(tempListRects.rectangleRD.Right - offsetX);
								}
							}

							barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(offsetX, currentY, offsetY, thickness));

							offsetX += offsetY;
						}
						else
						{

							// With a reversed X axis each slice runs from the previous end back to
							// the new end, so its length is begin minus end.
							float offsetXBegin = offsetX;
							offsetX = axisX.mtyav(stackCountNormalized);

							offsetY = offsetXBegin - offsetX;

							if (tempListRects != null && float.IsNaN(offsetX))
							{
								if (stackCountNormalized <= tempListRects.axisMin)
								{
									offsetX = tempListRects.rectangleRD.Right;
									offsetY = 0;
								}
								else
								{
									offsetX = tempListRects.rectangleRD.Left;
									offsetY = (int)(offsetXBegin - offsetX);
								}
							}
							barData.barPointsWithOrder[k].rectangleList.polygozero.Add(new ElvaRo.RenderingDefinitions.RectangleRD(offsetX, currentY, offsetY, thickness));
						}
						barData.barPointsWithOrder[k].rectangleList.valueX.Add(val);
						barData.barPointsWithOrder[k].rectangleList.xref.Add(barData.indexMapping[k]);
					}
				}
				j++;
			}
		}
		// getBarData (first commit)
		/// <summary>
		/// Builds one BarSeriesData per group, appends it to barDataList and returns the list's
		/// total count, including entries already present.
		/// </summary>
		private int getBarData(List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> listAllBarSeries, int nGroups, ref List<BarGroupData> barDataList)
		{
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				List<double> barLocations = new List<double>();
				foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in listAllBarSeries)
				{
					if (series.m_aValues != null)
					{
						int nValues = series.m_aValues.Length;
						for (int i = 0; i < nValues; i++)
						{
							double currentLocation = series.m_aValues[i].Location;
							// Locations are matched by exact double equality, so values that
							// differ only by rounding form separate groups.
							if (barLocations.IndexOf(currentLocation) < 0)
							{
								barLocations.Add(currentLocation);
							}
						}
					}
				}
				barLocations.Sort();
				int barLocationsCount = barLocations.Count;
				for (int i = 0; i < barLocationsCount; i++)
				{
					BarGroupData barData = new BarGroupData();
					barData.location2 = barLocations[i];
					foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in listAllBarSeries)
					{
						if (series.m_aValues != null)
						{
							int nValues = series.m_aValues.Length;
							for (int k = 0; k < nValues; k++)
							{
								// Only the first point of a series at a location is taken, so each
								// series contributes at most one slice per group.
								if (series.m_aValues[k].Location == barData.location2)
								{
									double dVal = series.m_aValues[k].Value - series.m_dBaseLevel;
									{
										barData.mapping.Add(series.m_aValues[k]);
										barData.indexMapping.Add(k);
										barData.barPointsWithOrder.Add(series);
										// Side-by-side bars at a shared location sum their thicknesses.
										barData.totalBarThickness += series.m_iBarThickness;
										if (dVal < 0)
										{
											// totalBarsThickness sums absolute distances from base
											// level; the stretch-to-sum layout divides by it.
											barData.totalBarsThickness += -dVal;
										}
										else
										{
											barData.totalBarsThickness += dVal;
										}
										break;
									}
								}
							}
						}
					}
					barDataList.Add(barData);
				}
			}
			else
			{
				int n = listAllBarSeries.Count;
				for (int i = 0; i < nGroups; i++)
				{
					bool foundGroup = false;
					for (int k = 0; k < n; k++)
					{
						ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries bpwo = listAllBarSeries[k];
						// In index grouping, series shorter than the group index are skipped, and
						// slices keep the series order.
						if (i < bpwo.m_aValues.Length)
						{
							double location2 = i;
							foundGroup = false;
							int nDataList = barDataList.Count;
							double dVal = bpwo.m_aValues[i].Value - bpwo.m_dBaseLevel;
							for (int j = 0; j < nDataList; j++)
							{
								BarGroupData barData = barDataList[j];
								if (barData.location2 == location2)
								{
									foundGroup = true;
									barData.mapping.Add(bpwo.m_aValues[i]);
									barData.indexMapping.Add(i);
									barData.barPointsWithOrder.Add(bpwo);
									barData.totalBarThickness += bpwo.m_iBarThickness;
									if (dVal < 0)
									{
										barData.totalBarsThickness += -dVal;
									}
									else
									{
										barData.totalBarsThickness += dVal;
									}
									break;
								}
							}
							if (!foundGroup)
							{
								BarGroupData barData = new BarGroupData();
								barData.location2 = location2;
								barData.mapping.Add(bpwo.m_aValues[i]);
								barData.indexMapping.Add(i);
								barData.barPointsWithOrder.Add(bpwo);
								barData.totalBarThickness += bpwo.m_iBarThickness;
								if (dVal < 0)
								{
									barData.totalBarsThickness += -dVal;
								}
								else
								{
									barData.totalBarsThickness += dVal;
								}
								barDataList.Add(barData);
							}
						}
					}
				}
			}
			return barDataList.Count;
		}
		// getBarDataStretchToSum (first commit)
		private int getBarDataStretchToSum(List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> listAllBarSeries, int nGroups, ref List<BarGroupData> barDataList, double min, double max)
		{
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
			{
				List<double> barLocations = new List<double>();
				foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in listAllBarSeries)
				{
					if (series.m_aValues != null)
					{
						int nValues = series.m_aValues.Length;
						for (int i = 0; i < nValues; i++)
						{
							double currentLocation = series.m_aValues[i].Location;
							// Only locations inside the inclusive range from min to max become
							// groups.
							if (min <= currentLocation && currentLocation <= max)
							{
								if (barLocations.IndexOf(currentLocation) < 0)
								{
									barLocations.Add(currentLocation);
								}
							}
						}
					}
				}
				barLocations.Sort();
				int barLocationsCount = barLocations.Count;
				for (int i = 0; i < barLocationsCount; i++)
				{
					BarGroupData barData = new BarGroupData();
					barData.location2 = barLocations[i];
					foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in listAllBarSeries)
					{
						if (series.m_aValues != null)
						{
							int nValues = series.m_aValues.Length;
							for (int k = 0; k < nValues; k++)
							{
								if (series.m_aValues[k].Location == barData.location2)
								{
									barData.mapping.Add(series.m_aValues[k]);
									barData.indexMapping.Add(k);
									barData.barPointsWithOrder.Add(series);
									// Here the group thickness is the sum of the series
									// thicknesses, unlike the plain location grouping.
									barData.totalBarThickness += series.m_iBarThickness;
									double dVal = series.m_aValues[k].Value - series.m_dBaseLevel;
									if (dVal < 0)
									{
										barData.totalBarsThickness += -dVal;
									}
									else
									{
										barData.totalBarsThickness += dVal;
									}
									break;
								}
							}
						}
					}
					barDataList.Add(barData);
				}
			}
			else
			{
				for (int i = 0; i < nGroups; i++)
				{
					bool foundGroup = false;
					int n = listAllBarSeries.Count;
					for (int k = 0; k < n; k++)
					{
						ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries bpwo = listAllBarSeries[k];
						if (i < bpwo.m_aValues.Length)
						{
							double location2 = i;
							if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation)
							{
								location2 = bpwo.m_aValues[i].Location;
							}
							foundGroup = false;
							int nDataList = barDataList.Count;
							double dVal = bpwo.m_aValues[i].Value - bpwo.m_dBaseLevel;
							for (int j = 0; j < nDataList; j++)
							{
								BarGroupData barData = barDataList[j];
								if (barData.location2 == location2)
								{
									foundGroup = true;
									barData.mapping.Add(bpwo.m_aValues[i]);
									barData.indexMapping.Add(i);
									barData.barPointsWithOrder.Add(bpwo);
									barData.totalBarThickness += bpwo.m_iBarThickness;
									if (dVal < 0)
									{
										barData.totalBarsThickness += -dVal;
									}
									else
									{
										barData.totalBarsThickness += dVal;
									}
									break;
								}
							}
							if (!foundGroup)
							{
								BarGroupData barData = new BarGroupData();
								barData.location2 = location2;
								barData.mapping.Add(bpwo.m_aValues[i]);
								barData.indexMapping.Add(i);
								barData.barPointsWithOrder.Add(bpwo);
								barData.totalBarThickness += bpwo.m_iBarThickness;
								if (dVal < 0)
								{
									barData.totalBarsThickness += -dVal;
								}
								else
								{
									barData.totalBarsThickness += dVal;
								}
								barDataList.Add(barData);
							}
						}
					}
				}
			}
			return barDataList.Count;
		}

		internal static bool isRegeditSetTo64Bit()
		{
			bool returnValue = false;

			using (Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser)
			{
				Microsoft.Win32.RegistryKey currentUserHkcuSoftware = null;
				try
				{
					if (currentUser != null)
					{
						currentUserHkcuSoftware = currentUser.OpenSubKey(ElvaRo.WPF.ChartingMVVM.Properties.Resources.LanneRen27, false);
						// Only a stored integer equal to 1 gives true; a missing value reads as 0.
						if (currentUserHkcuSoftware != null && ((Int32)currentUserHkcuSoftware.GetValue(ElvaRo.WPF.ChartingMVVM.Properties.Resources.LanneRen29, (int)0)) == 1)
						{
							returnValue = true;
						}
					}
				}
				catch
				{
				}
				finally
				{
					if (currentUserHkcuSoftware != null)
					{
						currentUserHkcuSoftware.Dispose();
					}
				}
			}
			return returnValue;
		}

		private static void onHeadlessSizeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			if (o is LightningChart lc && lc.m_bHeadlessMode)
			{
				// Automatic width or height leaves no pixel size to apply, so the change is
				// ignored.
				if (double.IsNaN(lc.Width) || double.IsNaN(lc.Height))
				{
					return;
				}
				if (e.Property == WidthProperty || e.Property == HeightProperty)
				{
					// Headless sizes are converted from device-independent units to pixels before
					// the rendering is resized.
					lc.OnResizeInternal(
						DpiHelper.DipToPx(lc.Width, true),
						DpiHelper.DipToPx(lc.Height, false),
						false);
				}
				else
				{
					throw new ArgumentException(Properties.Resources.LanneRen7);
				}
			}
		}
}
}
