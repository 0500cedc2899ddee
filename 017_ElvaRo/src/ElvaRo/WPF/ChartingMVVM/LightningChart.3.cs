/*
 * Turns bar series values into horizontal bar rectangles, and also handles touch pan and zoom,
 * rendering-device state, headless sizing and frame output for the chart. mtvit or mtviu collects
 * the values of each series into groups, keyed by Location or by value index. mtvis then writes
 * each group's centre pixel (mtwue) along the Y axis and returns the group width. mtvir reads
 * those centres, the summed thickness (mtwuf) and the summed absolute deltas (mtwug) to build one
 * rectangle per bar, pass it through mtviq, and store it in the series' mtzpf lists. The remaining
 * members adapt touch input to the active view and expose or change the rendering engine held in
 * m_rd.
 */
namespace ElvaRo.WPF.ChartingMVVM {
	/// <summary>A control for creating 2D and 3D visualizations.</summary>
	public sealed partial class LightningChart 
            : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable {


		/// <summary>
		/// For every group this builds one RectangleRD per bar and appends it to that bar's series
		/// lists mtwys, mtwyt and mtwyv, which stay in step index by index. The three stacking
		/// checks are separate if statements, so only the branch matching m_enumStacking runs. X
		/// comes from axisX values, and Y and thickness come from the group centre mtwue. When
		/// scaleBreak is given, values are mapped within that break segment.
		/// </summary>
		private void mtvir(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY, int groupCount, float baseCoord, System.Collections.Generic.List<global::jjkuc> groups, int groupWidth, global::jjkut scaleBreak = null) {
			int processedGroups = 0;
			int fitBarWidth = 0;
			float thickness = 0.0f;
			float position = 0.0f;
			// The groupCount argument is not used; the loop always runs over groups.Count.
			groupCount = groups.Count;
			for (int groupIndex = 0; groupIndex < groupCount; groupIndex++) {
				global::jjkuc group = groups[groupIndex];
				int barCount = group.mtwud.Count;
				// The fit width is computed from the first group only, and later groups reuse it.
				// Example: groupWidth 100, 3 bars, spacing 5 gives (100 - 10) / 3 = 30 (integer
				// division), and mtwuf becomes 90.
				if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth && processedGroups == 0) {
					fitBarWidth = (groupWidth - (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / barCount;
					group.mtwuf = fitBarWidth * barCount;
				}
				// mtsha serves as the lower value of the break segment wherever a break is
				// present.
				double minimumValue = axisX.m_dMinimum;
				if (scaleBreak != null) {
					minimumValue = scaleBreak.mtsha;
				}
				// In side-by-side mode, bars in a group sit next to each other across a block
				// centred on mtwue. Example, not reversed: mtwue 200, 3 bars of 30 with spacing 5
				// give a block of 100, so the bars start at 150, 185 and 220.
				if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Side) {
					if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) {
						if (axisY.m_bReversed) {
							// Reversed Y starts at the far slot and walks back. With the same
							// numbers, 200 + 50 - 30 = 220, then 185, then 150.
							position = group.mtwue + (barCount * fitBarWidth + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - fitBarWidth;
						} else {
							position = group.mtwue - (barCount * fitBarWidth + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
						}
					} else {
						if (axisY.m_bReversed) {
							position = group.mtwue + (group.mtwuf + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2 - group.mtwuf / group.mtwud.Count;
						} else {
							position = group.mtwue - (group.mtwuf + (barCount - 1) * m_viewXY.m_barViewOptions.m_iBarSpacing) / 2;
						}
					}
					if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum) {
						baseCoord = axisX.mtyav(minimumValue, false);
					}
					float initialBaseCoord = baseCoord;
					for (int barIndex = 0; barIndex < barCount; barIndex++) {
						if (m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum) {
							baseCoord = initialBaseCoord;
						} else {
							baseCoord = axisX.mtyav(group.mtwud[barIndex].m_dBaseLevel, false);
						}
						// Clamping to -50 .. mturc + 50 keeps coordinates far outside the plot at
						// a bounded size.
						baseCoord = MathRoutines.mtsfz<float>(baseCoord, -50f, mturc + 50);
						if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) {
							thickness = (float)fitBarWidth;
						} else {
							thickness = group.mtwud[barIndex].m_iBarThickness;
						}
						// In side mode the drawn end is the value plus the base level, whereas the
						// stack modes below use value minus base level.
						double barValue = group.mtwub[barIndex].Value + group.mtwud[barIndex].m_dBaseLevel;
						float valueCoord = 0;
						if (scaleBreak != null) {
							valueCoord = (float)axisX.muddv(minimumValue, scaleBreak.mtwyl, scaleBreak.mtwym, barValue, axisX.mudcx.mtwyk, scaleBreak.mtwyo.Width, scaleBreak.mtwyo.Left, scaleBreak.mtwyo.Right);
						} else {
							valueCoord = axisX.mtyav(barValue, false);
						}
						valueCoord = MathRoutines.mtsfz<float>(valueCoord, -50f, mturc + 50);
						float rectX;
						float rectWidth;
						// The rectangle always runs from the smaller to the larger coordinate,
						// widened by half a pixel at the start. Example: base 100 and value 160
						// give x 99.5 and width 61.
						if (valueCoord > baseCoord) {
							rectX = baseCoord - 0.5f;
							rectWidth = valueCoord - baseCoord + 1.0f;
						} else {
							rectX = valueCoord - 0.5f;
							rectWidth = baseCoord - valueCoord + 1.0f + 0.5f;
						}
						// A zero value draws no width unless bars are anchored to the axis
						// minimum.
						if (group.mtwub[barIndex].Value == 0 && !m_viewXY.m_barViewOptions.m_bBaseLevelKeepAxisAtMinimum) {
							rectWidth = 0;
						}
						ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(rectX, position, rectWidth, thickness);
						// mtviq may adjust the rectangle in place before it is stored.
						mtviq(ref rect);
						group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
						// The next bar moves by one bar thickness plus spacing: upward in pixels
						// on a reversed Y axis, downward otherwise.
						if (axisY.m_bReversed) {
							if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) {
								position -= fitBarWidth + m_viewXY.m_barViewOptions.m_iBarSpacing;
							} else {
								position -= thickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
							}
						} else {
							position += thickness + m_viewXY.m_barViewOptions.m_iBarSpacing;
						}
						// Side mode records the drawn end value (value plus base) together with
						// the value index.
						group.mtwud[barIndex].mtzpf.mtwyt.Add(barValue);
						group.mtwud[barIndex].mtzpf.mtwyv.Add(group.mtwuc[barIndex]);
					}
				}
				// Stack mode draws all bars of a group on one line. Positive deltas pile up on one
				// side of zero and negative deltas on the other, each with its own running sum and
				// moving edge coordinate.
				if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack) {
					double positiveSum = 0;
					double negativeSum = 0;
					float negativeWidth = 0;
					float positiveWidth = 0;
					float negativeCoord;
					// Both edges start at the pixel of zero.
					float positiveCoord = negativeCoord = axisX.mtyav(0.0, false);
					// If zero falls inside the break gap (NaN), the edges start at whichever break
					// bound is closer to zero in absolute value. Example: mtsha -5 and mtshb 20
					// choose -5.
					if (scaleBreak != null && float.IsNaN(positiveCoord)) {
						if (System.Math.Abs(scaleBreak.mtsha) < System.Math.Abs(scaleBreak.mtshb)) {
							positiveCoord = negativeCoord = axisX.mtyav(scaleBreak.mtsha, false);
						} else {
							positiveCoord = negativeCoord = axisX.mtyav(scaleBreak.mtshb, false);
						}
					}
					if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) {
						position = group.mtwue - groupWidth / 2.0f;
						thickness = groupWidth;
					}
					for (int barIndex = 0; barIndex < barCount; barIndex++) {
						if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth) {
							position = group.mtwue - group.mtwud[barIndex].m_iBarThickness / 2.0f;
							thickness = group.mtwud[barIndex].m_iBarThickness;
						}
						// The sign of value minus base level decides which stack the bar joins.
						double delta = group.mtwub[barIndex].Value - group.mtwud[barIndex].m_dBaseLevel;
						if (0 <= delta) {
							positiveSum += delta;
							if (!axisX.m_bReversed) {
								// Each segment runs from the current edge to the pixel of the new
								// running sum, and the edge then moves to its end. Example: zero
								// at 100, 10 px per unit, deltas 3 then 2 give rectangles 100..130
								// and 130..150.
								positiveWidth = axisX.mtyav(positiveSum, false) - positiveCoord;
								// A NaN width means the sum lies in the break gap. A sum at or
								// below mtsha draws nothing and moves the edge to the segment's
								// left; a larger sum extends to the segment's right.
								if (scaleBreak != null && float.IsNaN(positiveWidth)) {
									if (positiveSum <= scaleBreak.mtsha) {
										positiveWidth = 0;
										positiveCoord = (int)scaleBreak.mtwyo.Left;
									} else {
										positiveWidth = scaleBreak.mtwyo.Right - positiveCoord;
									}
								}
								// Widths are truncated to whole pixels before the edge advances,
								// so adjacent segments meet exactly.
								positiveWidth = (int)positiveWidth;
								ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(positiveCoord, position, positiveWidth, thickness);
								mtviq(ref rect);
								group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
								positiveCoord += positiveWidth;
							} else {
								// On a reversed X axis positive segments grow toward smaller
								// pixels, so the edge moves first and the rectangle starts at the
								// new edge.
								positiveWidth = positiveCoord - axisX.mtyav(positiveSum, false);
								if (scaleBreak != null && float.IsNaN(positiveWidth)) {
									if (positiveSum <= scaleBreak.mtsha) {
										positiveWidth = 0;
										positiveCoord = scaleBreak.mtwyo.Right;
									} else {
										positiveWidth = positiveCoord - scaleBreak.mtwyo.Left;
									}
								}
								positiveWidth = (int)positiveWidth;
								positiveCoord -= positiveWidth;
								ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(positiveCoord, position, positiveWidth, thickness);
								mtviq(ref rect);
								group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
							}
						} else {
							// Negative deltas mirror the positive stack, growing in the opposite
							// pixel direction from the shared zero coordinate.
							negativeSum += delta;
							if (!axisX.m_bReversed) {
								negativeWidth = negativeCoord - axisX.mtyav(negativeSum, false);
								if (scaleBreak != null) {
									if (float.IsNaN(negativeWidth)) {
										if (negativeSum <= scaleBreak.mtsha) {
											negativeWidth = 0;
											negativeCoord = scaleBreak.mtwyo.Right;
										} else {
											negativeWidth = negativeCoord - scaleBreak.mtwyo.Right;
										}
									} else if (scaleBreak.mtshb <= negativeSum) {
										negativeWidth = 0;
									}
								}
								negativeWidth = (int)negativeWidth;
								negativeCoord -= negativeWidth;
								// A series without mtzpf ends the whole method here, so later bars
								// and groups get no rectangles.
								if (group.mtwud[barIndex].mtzpf == null) {
									return;
								}
								ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(negativeCoord, position, negativeWidth, thickness);
								mtviq(ref rect);
								group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
							} else {
								negativeWidth = axisX.mtyav(negativeSum, false) - negativeCoord;
								if (scaleBreak != null) {
									if (float.IsNaN(negativeWidth)) {
										if (negativeSum <= scaleBreak.mtsha) {
											negativeWidth = 0;
											negativeCoord = (int)scaleBreak.mtwyo.Left;
										} else {
											negativeWidth = scaleBreak.mtwyo.Right - negativeCoord;
										}
									} else if (scaleBreak.mtshb <= negativeSum) {
										negativeWidth = 0;
									}
								}
								negativeWidth = (int)negativeWidth;
								negativeCoord = (int)negativeCoord;
								ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(negativeCoord, position, negativeWidth, thickness);
								mtviq(ref rect);
								group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
								negativeCoord += negativeWidth;
							}
						}
						// Stack modes record the index first and then the delta, not the drawn
						// value.
						group.mtwud[barIndex].mtzpf.mtwyv.Add(group.mtwuc[barIndex]);
						group.mtwud[barIndex].mtzpf.mtwyt.Add(delta);
					}
				}
				// Stretch-to-sum stacks absolute deltas and scales them so the group total mtwug
				// maps to m_dStackSum. Example: deltas 2, -3, 5 with mtwug 10 and stack sum 100
				// end at 20, 50 and 100.
				if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum) {
					// The start is baseCoord + 1 truncated to an integer, or one pixel less when
					// the Y axis is reversed.
					float coord = (float)(int)(baseCoord + 1);
					if (axisY.m_bReversed) {
						coord--;
					}
					double stackedValue = 0;
					double cumulativeSum = 0;
					if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) {
						position = group.mtwue - groupWidth / 2.0f;
						thickness = groupWidth;
					}
					for (int barIndex = 0; barIndex < barCount; barIndex++) {
						if (m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByIndexFitWidth) {
							position = group.mtwue - group.mtwud[barIndex].m_iBarThickness / 2.0f;
							thickness = group.mtwud[barIndex].m_iBarThickness;
						}
						double delta = group.mtwub[barIndex].Value - group.mtwud[barIndex].m_dBaseLevel;
						if (delta < 0.0) {
							delta = -delta;
						}
						cumulativeSum += delta;
						// A group whose absolute deltas sum to about zero draws every bar at 0,
						// which avoids dividing by zero.
						if (group.mtwug <= double.Epsilon) {
							stackedValue = 0;
						} else {
							stackedValue = cumulativeSum * m_viewXY.m_barViewOptions.m_dStackSum / group.mtwug;
						}
						float width;
						if (!axisX.m_bReversed) {
							width = axisX.mtyav(stackedValue, false) - coord;
							if (scaleBreak != null && float.IsNaN(width)) {
								if (stackedValue < scaleBreak.mtsha) {
									width = 0;
									coord = scaleBreak.mtwyo.Left;
								} else {
									width = (int)(scaleBreak.mtwyo.Right - coord);
								}
							}
							ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(coord, position, width, thickness);
							mtviq(ref rect);
							group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
							coord += width;
						} else {
							float previousCoord = coord;
							// The new end pixel is assigned to coord inside the expression, so the
							// width is the old coordinate minus the new one and the rectangle
							// starts at the new coordinate.
							width = previousCoord - (coord = axisX.mtyav(stackedValue, false));
							if (scaleBreak != null && float.IsNaN(coord)) {
								if (stackedValue <= scaleBreak.mtsha) {
									coord = scaleBreak.mtwyo.Right;
									width = 0;
								} else {
									coord = scaleBreak.mtwyo.Left;
									width = (int)(previousCoord - coord);
								}
							}
							ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(coord, position, width, thickness);
							mtviq(ref rect);
							group.mtwud[barIndex].mtzpf.mtwys.Add(rect);
						}
						group.mtwud[barIndex].mtzpf.mtwyt.Add(delta);
						group.mtwud[barIndex].mtzpf.mtwyv.Add(group.mtwuc[barIndex]);
					}
				}
				processedGroups++;
			}
		}
		/// <summary>
		/// Writes each group's centre pixel mtwue and returns the group width. The result is -1 for
		/// ByLocation, for zero groups, or for a grouping this method does not handle. groupCount
		/// must not exceed groups.Count.
		/// </summary>
		private int mtvis(ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY, int groupCount, System.Collections.Generic.List<global::jjkuc> groups, int axisEnd) {
			int groupWidth = -1;
			System.Comparison<global::jjkuc> comparison;
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation) {
				// Groups are sorted with mtvso, then centred at the rounded Y pixel of their
				// location.
				comparison = new System.Comparison<global::jjkuc>(mtvso);
				groups.Sort(comparison);
				for (int index = 0; index < groupCount; index++) {
					groups[index].mtwue = MathRoutines.RoundToInt(axisY.mtyav(groups[index].mtwua));
				}
			} else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndex) {
				if (groupCount > 0) {
					// Index grouping splits the height between the margins into equal slots.
					// Example: mturb 500, margins 20 and 30, 3 groups give a width of 150 and
					// centres at 95, 245 and 395.
					groupWidth = (mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom) / groupCount;
					for (int index = 0; index < groupCount; index++) {
						groups[index].mtwue = m_viewXY.m_iMarginTop + index * groupWidth + groupWidth / 2;
					}
				}
			} else if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByIndexFitWidth) {
				if (groupCount > 0) {
					int position = m_viewXY.m_iMarginTop + m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
					// The gaps between groups and both side margins come off first, then one more
					// pixel, which each step adds back. Example: mturb 500, margins 20/30,
					// distance 10, side margin 5, 3 groups give 420 / 3 - 1 = 139, with centres at
					// 94, 244 and 394.
					groupWidth = (mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance * (groupCount - 1) - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins * 2) / groupCount - 1;
					if (axisY.m_bReversed) {
						// On a reversed axis placement starts at axisEnd minus the side margin and
						// walks toward smaller pixels.
						position = axisEnd - m_viewXY.m_barViewOptions.m_iIndexGroupFitSideMargins;
					}
					for (int index = 0; index < groupCount; index++) {
						if (axisY.m_bReversed) {
							groups[index].mtwue = position - groupWidth / 2;
							position -= groupWidth + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
						} else {
							groups[index].mtwue = position + groupWidth / 2;
							position += groupWidth + m_viewXY.m_barViewOptions.m_iIndexGroupingFitGroupDistance + 1;
						}
					}
				}
			}
			return groupWidth;
		}
		/// <summary>
		/// Appends groups to the list passed by ref without clearing it and returns the new total.
		/// Each group holds parallel lists of values (mtwub), value indices (mtwuc) and series
		/// (mtwud), the summed bar thickness mtwuf, and the summed absolute deltas mtwug.
		/// </summary>
		private int mtvit(System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> seriesList, int maxValueCount, ref System.Collections.Generic.List<global::jjkuc> groups) {
			int existingCount, groupIndex;
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation) {
				System.Collections.Generic.List<double> locations = new System.Collections.Generic.List<double>();
				foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in seriesList) {
					if (series.m_aValues != null) {
						int valueCount = series.m_aValues.Length;
						double location;
						for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
							location = series.m_aValues[valueIndex].Location;
							// Locations are compared by exact double equality, so equal locations
							// from different series collapse into one group.
							if (locations.IndexOf(location) < 0) {
								locations.Add(location);
							}
						}
					}
				}
				locations.Sort();
				existingCount = locations.Count;
				for (int locationIndex = 0; locationIndex < existingCount; locationIndex++) {
					global::jjkuc group = new global::jjkuc();
					group.mtwua = locations[locationIndex];
					// Each series contributes at most its first value at a given location because
					// of the break, and series with null values are skipped.
					foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in seriesList) {
						if (series.m_aValues != null) {
							int valueCount = series.m_aValues.Length;
							for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
								if (series.m_aValues[valueIndex].Location == group.mtwua) {
									double delta = series.m_aValues[valueIndex].Value - series.m_dBaseLevel;
									group.mtwub.Add(series.m_aValues[valueIndex]);
									group.mtwuc.Add(valueIndex);
									group.mtwud.Add(series);
									// The group thickness is the sum of all series.
									group.mtwuf += series.m_iBarThickness;
									if (delta < 0) {
										group.mtwug += -delta;
									} else {
										group.mtwug += delta;
									}
									break;
								}
							}
						}
					}
					groups.Add(group);
				}
			} else {
				// Index grouping makes one group per value index below maxValueCount. A series
				// shorter than the index contributes nothing to that group.
				int seriesCount = seriesList.Count;
				for (int valueIndex = 0; valueIndex < maxValueCount; valueIndex++) {
					bool found = false;
					for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++) {
						ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series = seriesList[seriesIndex];
						if (valueIndex < series.m_aValues.Length) {
							double location = valueIndex;
							found = false;
							existingCount = groups.Count;
							double delta = series.m_aValues[valueIndex].Value - series.m_dBaseLevel;
							// The existing group is found by a linear search on mtwua, which holds
							// the index as a double.
							for (groupIndex = 0; groupIndex < existingCount; groupIndex++) {
								global::jjkuc group = groups[groupIndex];
								if (group.mtwua == location) {
									found = true;
									group.mtwub.Add(series.m_aValues[valueIndex]);
									group.mtwuc.Add(valueIndex);
									group.mtwud.Add(series);
									group.mtwuf += series.m_iBarThickness;
									if (delta < 0) {
										group.mtwug += -delta;
									} else {
										group.mtwug += delta;
									}
									break;
								}
							}
							if (!found) {
								global::jjkuc newGroup = new global::jjkuc();
								newGroup.mtwua = location;
								newGroup.mtwub.Add(series.m_aValues[valueIndex]);
								newGroup.mtwuc.Add(valueIndex);
								newGroup.mtwud.Add(series);
								newGroup.mtwuf += series.m_iBarThickness;
								if (delta < 0) {
									newGroup.mtwug += -delta;
								} else {
									newGroup.mtwug += delta;
								}
								groups.Add(newGroup);
							}
						}
					}
				}
			}
			return groups.Count;
		}

		/// <summary>Returns visualization speed when running Highspeed Benchmark and resets the results. The first value of the array is disk transfer speed in samples/s and the second host-to-device transfer speed in samples/s.</summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public object[] GetAndResetMappingSpeedResults() {
			// Only an engine of type jjklj reports speeds; any other engine, or none, yields an
			// empty array.
			if (m_rd is global::jjklj) {
				return global::jjkrh.mttku<object>((m_rd as global::jjklj).mtrsc());
			}
			return new object[] { };
		}
		/// <summary>
		/// Works like mtvit, except that ByLocation keeps only locations within
		/// minLocation..maxLocation inclusive. Index grouping ignores the range.
		/// </summary>
		private int mtviu(System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries> seriesList, int maxValueCount, ref System.Collections.Generic.List<global::jjkuc> groups, double minLocation, double maxLocation) {
			int existingCount, groupIndex;
			if (m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation) {
				System.Collections.Generic.List<double> locations = new System.Collections.Generic.List<double>();
				foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in seriesList) {
					if (series.m_aValues != null) {
						int valueCount = series.m_aValues.Length;
						double location;
						int valueIndex = 0;
						while (valueIndex < valueCount) {
							location = series.m_aValues[valueIndex].Location;
							if (minLocation <= location && location <= maxLocation && locations.IndexOf(location) < 0) {
								locations.Add(location);
							}
							valueIndex++;
						}
					}
				}
				locations.Sort();
				existingCount = locations.Count;
				for (int locationIndex = 0; locationIndex < existingCount; locationIndex++) {
					global::jjkuc group = new global::jjkuc();
					group.mtwua = locations[locationIndex];
					foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series in seriesList) {
						if (series.m_aValues != null) {
							int valueCount = series.m_aValues.Length;
							for (int valueIndex = 0; valueIndex < valueCount; valueIndex++) {
								if (series.m_aValues[valueIndex].Location == group.mtwua) {
									group.mtwub.Add(series.m_aValues[valueIndex]);
									group.mtwuc.Add(valueIndex);
									group.mtwud.Add(series);
									group.mtwuf += series.m_iBarThickness;
									double delta = series.m_aValues[valueIndex].Value - series.m_dBaseLevel;
									if (delta < 0) {
										group.mtwug += -delta;
									} else {
										group.mtwug += delta;
									}
									break;
								}
							}
						}
					}
					groups.Add(group);
				}
			} else {
				for (int valueIndex = 0; valueIndex < maxValueCount; valueIndex++) {
					bool found = false;
					int seriesCount = seriesList.Count;
					for (int seriesIndex = 0; seriesIndex < seriesCount; seriesIndex++) {
						ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries series = seriesList[seriesIndex];
						if (valueIndex < series.m_aValues.Length) {
							double location = valueIndex;
							existingCount = groups.Count;
							double delta = series.m_aValues[valueIndex].Value - series.m_dBaseLevel;
							for (groupIndex = 0; groupIndex < existingCount; groupIndex++) {
								global::jjkuc group = groups[groupIndex];
								if (group.mtwua == location) {
									found = true;
									group.mtwub.Add(series.m_aValues[valueIndex]);
									group.mtwuc.Add(valueIndex);
									group.mtwud.Add(series);
									group.mtwuf += series.m_iBarThickness;
									if (delta < 0) {
										group.mtwug += -delta;
									} else {
										group.mtwug += delta;
									}
									break;
								}
							}
							if (!found) {
								global::jjkuc newGroup = new global::jjkuc();
								newGroup.mtwua = location;
								newGroup.mtwub.Add(series.m_aValues[valueIndex]);
								newGroup.mtwuc.Add(valueIndex);
								newGroup.mtwud.Add(series);
								newGroup.mtwuf += series.m_iBarThickness;
								if (delta < 0) {
									newGroup.mtwug += -delta;
								} else {
									newGroup.mtwug += delta;
								}
								groups.Add(newGroup);
							}
						}
					}
				}
			}
			return groups.Count;
		}

		/// <summary>Returns handle (HWND) to the associated window.</summary>
		/// <returns>Window handle.</returns>
		public nint Handle {
			get {
				// The window comes from this control first and then from each logical parent in
				// turn. Zero is returned when no window is found.
				System.Windows.Window window = System.Windows.Window.GetWindow(this);
				if (window != null) {
					return ((new System.Windows.Interop.WindowInteropHelper(window)).Handle);
				}
				for (System.Windows.FrameworkElement parent = this.Parent as System.Windows.FrameworkElement; window == null && parent != null; parent = parent.Parent as System.Windows.FrameworkElement) {
					window = System.Windows.Window.GetWindow(parent);
					if (window != null) {
						break;
					}
				}
				if (window != null) {
					return ((new System.Windows.Interop.WindowInteropHelper(window)).Handle);
				}
				return System.IntPtr.Zero;
			}
		}
		/// <summary>
		/// Touch coordinates are scaled by mtuui and mtuuj into pixels. Right-to-left layout
		/// mirrors X against mturc. Example: mturc 800, X 100, scale 1.5 give 650.
		/// </summary>
		private PointDouble mtviv(System.Windows.Input.TouchPoint touchPoint) {
			PointDouble point = default(PointDouble);
			if (this.FlowDirection == System.Windows.FlowDirection.RightToLeft) {
				point.X = mturc - touchPoint.Position.X * mtuui;
			} else {
				point.X = touchPoint.Position.X * mtuui;
			}
			point.Y = touchPoint.Position.Y * mtuuj;
			return point;
		}
		/// <summary>
		/// mttkl runs only on the first call of a gesture, because started is set afterward. When
		/// pan is enabled, the first call (mtuwi) anchors the pan at mtuvt/mtuvu and resets mtuvw.
		/// Later calls pan by the deltas truncated to int.
		/// </summary>
		private void mtviw(int touchId, ref bool started, float deltaX, float deltaY) {
			if (started == false) {
				mttkl();
				started = true;
			}
			if (m_viewXY.m_zoomPanOptions.m_bMultiTouchPanEnabled) {
				System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX> xAxes = new System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>(1);
				System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY> yAxes = new System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>(1);
				if (mtuwi) {
					mtuwi = false;
					mtuvr = mtuvt;
					mtuvs = mtuvu;
					m_viewXY.mtxzz(xAxes, yAxes, true, (int)mtuvr, (int)mtuvs);
					mtuvw.X = 0;
					mtuvw.Y = 0;
				} else {
					m_viewXY.mtxzz(xAxes, yAxes, false, 0, 0);
				}
				if (deltaX != 0 || deltaY != 0) {
					m_viewXY.mtxzy((int)mtuvr, (int)mtuvs, (int)deltaX, (int)deltaY, false, xAxes, yAxes);
				}
			}
		}
		/// <summary>
		/// The first call increments mtuvg under the mtutv lock. While mtuvg is non-zero, mtvjd
		/// does not invalidate. A pending mtuwk starts a 3D pan at the position; otherwise only
		/// actual moves are forwarded.
		/// </summary>
		private void mtvix(ref bool started, PointInt position, bool moved) {
			if (started == false) {
				lock (mtutv) {
					mtuvg++;
				}
				started = true;
			}
			if (mtuwk) {
				mtuqb.mueia(position.X, position.Y, UserInteractiveDeviceButtonAction3D.Pan);
				mtuwk = false;
			} else {
				if (moved) {
					mtuqb.mtziw(position.X, position.Y);
				}
			}
		}
		/// <summary>
		/// Any chart type other than Smith uses the polar view. A pending mtuwk first anchors the
		/// gesture at mtuvt/mtuvu, and every call then applies the deltas.
		/// </summary>
		private void mtviy(ref bool started, float deltaX, float deltaY) {
			ElvaRo.WPF.ChartingMVVM.Views.ViewRound.ViewRoundBase view;
			switch (m_chartType) {
				default:
				case ElvaRo.WPF.ChartingMVVM.ActiveView.ViewPolar:
					view = m_viewPolar;
					break;
				case ElvaRo.WPF.ChartingMVVM.ActiveView.ViewSmith:
					view = m_viewSmith;
					break;
			}
			if (started == false) {
				mttkl();
				started = true;
			}
			if (mtuwk) {
				view.mtykb(mtuvt, mtuvu);
				mtuwk = false;
			}
			view.mtykc(deltaX, deltaY);
		}
		/// <summary>
		/// Until zoom has started, a pinch zooms only when the two touches moved in opposite
		/// directions on both X and Y since the previous sample. Example: one finger moving +X,+Y
		/// and the other -X,-Y qualifies. The current points then become the previous ones.
		/// </summary>
		private void mtviz(ref bool zoomed, double factor, ref bool zoomStarted) {
			if (zoomStarted == false) {
				int dx0 = System.Math.Sign(mtuwf[0].X - mtuwg[0].X), dx1 = System.Math.Sign(mtuwf[1].X - mtuwg[1].X);
				int dy0 = System.Math.Sign(mtuwf[0].Y - mtuwg[0].Y), dy1 = System.Math.Sign(mtuwf[1].Y - mtuwg[1].Y);
				if (dx0 != dx1 && dy0 != dy1) {
					m_viewXY.mtyal(mtuwf[0], mtuwf[1], factor);
					zoomed = m_viewXY.mtxxi;
				}
			} else {
				m_viewXY.mtyal(mtuwf[0], mtuwf[1], factor);
				zoomed = m_viewXY.mtxxi;
			}
			mtuwg[0] = mtuwf[0];
			mtuwg[1] = mtuwf[1];
			// zoomStarted can only be cleared here, and it stays true only while mtxws and mtxwr
			// are both null.
			zoomStarted = zoomStarted && (m_viewXY.mtxws == null && m_viewXY.mtxwr == null);
			m_viewXY.mtxze();
		}
		/// <summary>
		/// Fills the multi-touch zoom and pan switches for the active view. It returns false when
		/// that view or its options are missing. Polar and Smith always enable both. Other chart
		/// types leave the switches unchanged and return true.
		/// </summary>
		private bool mtvja(ref bool zoomEnabled, ref bool panEnabled) {
			switch (m_chartType) {
				case ElvaRo.WPF.ChartingMVVM.ActiveView.ViewXY:
				if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null) {
					return false;
				}
				ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ZoomPanOptions viewXYZoomPanOptions = m_viewXY.ZoomPanOptions;
				zoomEnabled = viewXYZoomPanOptions.m_bMultiTouchZoomEnabled;
				panEnabled = viewXYZoomPanOptions.m_bMultiTouchPanEnabled;
				break;
				case ElvaRo.WPF.ChartingMVVM.ActiveView.View3D:
				if (m_view3D == null || m_view3D.m_zoomPanOptions == null) {
					return false;
				}
				zoomEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
				panEnabled = m_view3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
				break;
				case ElvaRo.WPF.ChartingMVVM.ActiveView.ViewPie3D:
				if (m_viewPie3D == null || m_viewPie3D.m_zoomPanOptions == null) {
					return false;
				}
				zoomEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchZoomEnabled;
				panEnabled = m_viewPie3D.m_zoomPanOptions.m_bMultiTouchPanEnabled;
				break;
			case ElvaRo.WPF.ChartingMVVM.ActiveView.ViewPolar:
			case ElvaRo.WPF.ChartingMVVM.ActiveView.ViewSmith:
				zoomEnabled = panEnabled = true;
				break;
			}
			return true;
		}

		/// <summary>Returns count of frames drawn.</summary>
		public ulong FrameCount {
			// Without a rendering engine no frames are counted.
			get {
				if (m_rd == null) {
					return 0;
				}
				return m_rd.FrameCount;
			}
		}

		/// <summary>Returns true if using hardware rendering.</summary>
		/// <returns>True if using hardware rendering.</returns>
		public bool IsUsingHardwareRendering() {
			return m_rd != null && m_rd.mudzl();
		}

		/// <summary>Creates the rendering device specified by the render options' device type.
		/// Set force to recreate it even if the device type has not changed.</summary>
		/// <returns>True if new rendering window has been created and set, false otherwise.</returns>
		public bool InitializeRenderingDevice(bool force = false) {
			// The engine is rebuilt by mtvho when forced or when mttkv reports false for the
			// requested device type against mtuuz. The result is true only if a non-null engine
			// object different from the previous one is now set.
			if (m_renderOptions == null) {
				return false;
			}
			ElvaRo.RenderingEngine.IRenderingEngine engine = m_rd;
			if (force || !global::jjkrh.mttkv(m_renderOptions.m_deviceType, mtuuz)) {
				mtvho();
			}
			return m_rd != null && engine != m_rd;
		}

		/// <summary>
		/// Setting the same mode again does nothing. The flag is kept in mtuuk and also pushed to
		/// an existing engine.
		/// </summary>
		internal void mtvjb(bool headless) {
			if (mtuuk == headless) {
				return;
			}
			mtuuk = headless;
			if (m_rd != null) {
				m_rd.HeadlessMode = headless;
			}
		}

		/// <summary>
		/// Acts only on a chart in headless mode whose Width and Height are both set. Width or
		/// Height changes are converted from DIPs to pixels and passed to mtvgw, and any other
		/// property throws ArgumentException.
		/// </summary>
		private static void mtvjc(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e) {
			LightningChart chart = d as LightningChart;
			if (chart != null && chart.mtuuk == true) {
				if (double.IsNaN(chart.Width) || double.IsNaN(chart.Height)) {
					return;
				}
				if (e.Property == System.Windows.FrameworkElement.WidthProperty || e.Property == System.Windows.FrameworkElement.HeightProperty) {
					chart.mtvgw(DpiHelper.DipToPx(chart.Width, true), DpiHelper.DipToPx(chart.Height, false), false);
				} else {
					throw new System.ArgumentException(global::jjkxj.mudtt(60309));
				}
			}
		}

		internal void mtvjd() {
			// Invalidates only when no touch interaction is counted in mtuvg. mtuxj stops repeated
			// requests until it is cleared.
			if (mtuvg == 0 && !mtuxj) {
				mtuxj = true;
				this.InvalidateVisual();
			}
		}

		/// <summary>
		/// Writes the engine's frame bytes to m_streamOutput only when mtvhv is true, an engine and
		/// stream exist, and the stream is writable. When nothing is written, the stored size is 0
		/// x 0 and the format None.
		/// </summary>
		private void mtvje() {
			int w = 0;
			int h = 0;
			PixelFormat outputFormat = PixelFormat.None;
			if (mtvhv() && m_rd != null && m_streamOutput != null) {
				if (m_streamOutput.CanWrite) {
					byte[] data = m_rd.mudza(out w, out h, out outputFormat);
					m_streamOutput.Write(data, 0, data.Length);
				}
			}
			m_lastOutputStreamSize = new SizeInt(w, h);
			m_lastOutputStreamFormat = outputFormat;
		}

		/// <summary>
		/// Reads a value from a current-user registry subkey and returns true only when it equals
		/// 1. Any exception, such as a value that cannot be cast to int, yields false. Both keys
		/// are disposed in every case.
		/// </summary>
		internal static bool mtvjf() {
			bool isSoftMatrix = false;
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
			Microsoft.Win32.RegistryKey subkey = null;
			try {
				if (key != null) {
					subkey = key.OpenSubKey(global::jjkxj.mudtt(60369), false);
					if (subkey != null) {
						int hardware = (int)subkey.GetValue(global::jjkxj.mudtt(60001), 0);
						if (hardware == 1) {
							isSoftMatrix = true;
						}
					}
				}
			} catch {
			} finally {
				if (subkey != null) {
					subkey.Dispose();
				}
				if (key != null) {
					key.Dispose();
				}
			}
			return isSoftMatrix;
		}
	} // end of LightningChart
} // end of namespace ElvaRo.WPF.ChartingMVVM
