/*
 * Builds per-pass render geometry for high-low series and prepares persistent rendering layers on
 * the renderer `m_rd`. `UpdateHighLowSeriesDrawData` checks that the series has usable axes and
 * chooses between a full rebuild, an append, and a scroll-only shift. It turns the series' visible
 * segments and points into fill, line and point geometry; pass 0 results go into a slot chosen by
 * `mtzzx`, and later passes append to lists. `BeginPersistentLayerRendering` sends each layer to
 * `BeginPersistentLayer` or `BeginPersistentIntensityLayer` by type. Those two methods recreate
 * render targets whose indices are negative or rejected by `m_rd.mtrqc`, bind them, and then clear
 * them or copy old texture content into them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode
	{
		/// <summary>
		/// Results are left in series fields for later drawing: the buffer slots and lists, `mtzza`
		/// (shift only), `mtzzb` and `mtzzc` (pixel shift), and `m_stat.VisibleXMin`. The method
		/// returns with no geometry work when the Y axis index is negative, when an axis is
		/// missing, or when `muaob` sets `muajw`.
		/// </summary>
		private void UpdateHighLowSeriesDrawData(HighLowSeriesBase series, int pass, double visibleMin, double visibleMax, double resolution, int reserved)
		{
			// The series is bound to `m_viewXY` first, because the two axis checks below test the
			// series against this same view.
			if (!series.muant(m_viewXY))
			{
				series.muegn(m_viewXY);
			}
			// Each failed axis check throws a `ChartException` with `InvalidAxisIndexForSeries`,
			// so a misassigned series stops the update instead of being skipped.
			if (!m_viewXY.mtybr(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(85020), false);
			}
			if (!m_viewXY.mtybs(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(85073), false);
			}
			// `yAxisIndex` is -1 when the view has no Y axis list or the series' Y axis is not in
			// it.
			int yAxisIndex = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.IndexOf(series.mtwmw) : -1);
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (this.m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// In Layered layout the index is forced to 0, so a Y axis missing from the list does
			// not skip the series. For example, `IndexOf` returns -1, Layered makes it 0, and the
			// update continues; any other layout returns at the next check.
			if (yAxesLayout == YAxesLayout.Layered)
			{
				yAxisIndex = 0;
			}
			if (yAxisIndex < 0)
			{
				return;
			}
			// When the series has no X axis reference, it falls back to `m_iAssignXAxisIndex` and
			// caches the result in `mtwmv`. A null axis list counts as zero entries, so no lookup
			// happens.
			AxisX axisX = series.mtwmv;
			if (axisX == null)
			{
				if (series.m_iAssignXAxisIndex < ((this.m_viewXY.m_listXAxes == null) ? 0 : this.m_viewXY.m_listXAxes.Count))
				{
					axisX = (series.mtwmv = this.m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex]);
				}
			}
			if (axisX == null || series.mtwmw == null)
			{
				return;
			}
			// `muajw` is reset before `muaob` can set it through the ref argument; a true result
			// ends the update with no state changes.
			series.muajw = false;
			series.muaob(ref series.muajw);
			if (series.muajw)
			{
				return;
			}
			bool fullUpdate = false;
			bool appendUpdate = false;
			bool scrolled = false;
			bool reversed = axisX.m_bReversed;
			// For pass 0 only, the points-changed flag is forced on when `mudds(pass)` holds,
			// `muddg` has entries and `mudcr` is non-negative.
			if (axisX.mudds(pass) && axisX.muddg != null && 0 < axisX.muddg.Count && pass == 0 && 0 <= axisX.mudcr)
			{
				series.m_aHasPointsChangedSinceLastDrawdataUpdate[pass] = true;
			}
			// Changed points cause a full rebuild in pass 0 and an append in any other pass.
			if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[pass])
			{
				if (pass == 0)
				{
					fullUpdate = true;
				}
				else
				{
					appendUpdate = true;
				}
			}
			// On an axis with `mudct` set, a count below `mtrbu - 1` or a change between the
			// cached `muajn` and `visibleMax` forces a full rebuild. It also marks `scrolled`, so
			// geometry is regenerated even when the point count stays the same.
			if (((series.mtzrn < series.mtrbu - 1 && axisX.mudct) || series.muajn != visibleMax) && axisX.mudct)
			{
				fullUpdate = true;
				scrolled = true;
			}
			float shift = 0f;
			bool shiftOnly = false;
			float threshold = series.muakh;
			bool shiftComputed = false;
			if (fullUpdate || appendUpdate)
			{
				int bufferIndex = series.mtzzx();
				int mode = 1;
				// `mode` stays 1 except in pass 1 with an empty `mtzyl` list, where it becomes 2.
				// For example, with pass = 1 and `mtzyl.Count` = 0, `mode` is 2; with pass = 0,
				// `mode` is 1 whatever the buffer holds.
				if (pass == 0 && series.mtzyk[bufferIndex].mtwzb.Count == 0 && !series.m_bContinuousOverScaleBreak)
				{
					mode = 1;
				}
				else if (pass == 1 && series.mtzyl.Count == 0)
				{
					mode = 2;
				}
				// `muakf`, `mtzrv` and `mtzrn` are captured before `mtzzp` runs, because `mtzzp`
				// can change `mtzrn`. The old count gives `countChanged`, and the old offset is
				// the base for the shift.
				double firstX = series.muakf;
				float previousOffset = series.mtzrv;
				int previousCount = series.mtzrn;
				bool countChanged = false;
				List<HighLowSeriesBase.jmokf> segments = series.mtzzp(visibleMin, visibleMax, this.mturc, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, pass, resolution, mode, threshold);
				countChanged = previousCount != series.mtzrn;
				bool hasData = series.mualb();
				if (axisX.mudct)
				{
					// `double.MinValue` in `firstX` means no earlier first point, so no shift is
					// computed. Otherwise the shift is the new pixel position minus the old
					// offset: 120 from `mtyav` minus an offset of 100 gives 20. `shiftComputed`
					// stops the points section from overwriting this value.
					if (firstX != double.MinValue)
					{
						shift = axisX.mtyav(firstX, false, null) - previousOffset;
						if (series.m_bScrollModeShiftPixelRounding)
						{
							shift = this.mtvrx(series, shift);
						}
						shiftComputed = true;
					}
				}
				if (segments != null && 0 < segments.Count)
				{
					for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
					{
						global::jjkob[] points = segments[segmentIndex].muaag;
						// Segments flagged by `muaah` use join mode 0. Join mode 1 applies only
						// when the series already has points (`mtzrn` > 0) and `mudds(pass)` is
						// false.
						int joinMode = 0;
						if (segments[segmentIndex].muaah)
						{
							joinMode = 0;
						}
						else if (series.mtzrn > 0 && !axisX.mudds(pass))
						{
							joinMode = 1;
						}
						// Geometry is rebuilt only when the count changed, the view scrolled, or
						// data exists and `muakt` is set. Otherwise an axis with `mudct` set keeps
						// the previous offset.
						if (countChanged || scrolled || (hasData && series.muakt))
						{
							if (points != null)
							{
								// `mttea` writes its fill results through the two ref fields
								// `mtzyx` and `mtzyw`, using the axis reversal and both fill
								// colors.
								this.m_rd.mttea(ref series.mtzyx, points, series.mtzyz, series.mtzyy, reversed, series.mtzzf || series.mtzze, series.m_fill.mtsnw, series.m_fillReverse.mtsnw, ref series.mtzyw);
								// Pass 0 replaces the contents of the current slot. Other passes
								// append, and null results are not appended.
								if (pass == 0)
								{
									series.mtzyk[bufferIndex].mtwyz(series.mtzyx);
									series.mtzym[bufferIndex].mtwyz(series.mtzyw);
								}
								else
								{
									if (series.mtzyx != null)
									{
										series.mtzyl.Add(series.mtzyx);
									}
									if (series.mtzyw != null)
									{
										series.mtzyn.Add(series.mtzyw);
									}
								}
								// The temporaries are cleared so the next segment's `mttea` call
								// starts from null and cannot reuse objects already stored above.
								series.mtzyx = null;
								series.mtzyw = null;
								if (series.m_bLineVisible || series.m_bLineVisibleLow)
								{
									bool lineVisible = series.m_bLineVisible;
									bool lineVisibleLow = series.m_bLineVisibleLow;
									// A highlighted series is drawn with temporary copies of its
									// line styles. Each copy is 2 wider, so width 1.5 becomes 3.5,
									// and its color is blended 50 with either the blink color or
									// `DefaultColors.mtujj`.
									if (series.IsHighlighted())
									{
										series.mtups = true;
										LineStyle highlightStyle = new LineStyle(null);
										highlightStyle.m_dWidth = series.m_lineStyle.m_dWidth + 2.0;
										highlightStyle.m_enumPattern = series.m_lineStyle.m_enumPattern;
										highlightStyle.m_iPatternScale = series.m_lineStyle.m_iPatternScale;
										highlightStyle.mtwja = series.m_lineStyle.mtwja;
										highlightStyle.m_enumAntiAliasing = series.m_lineStyle.m_enumAntiAliasing;
										LineStyle highlightStyleLow = null;
										if (series.m_lineStyleLow != null)
										{
											highlightStyleLow = new LineStyle(null);
											highlightStyleLow.m_dWidth = series.m_lineStyleLow.m_dWidth + 2.0;
											highlightStyleLow.m_enumPattern = series.m_lineStyleLow.m_enumPattern;
											highlightStyleLow.m_iPatternScale = series.m_lineStyleLow.m_iPatternScale;
											highlightStyleLow.mtwja = series.m_lineStyleLow.mtwja;
											highlightStyleLow.m_enumAntiAliasing = series.m_lineStyleLow.m_enumAntiAliasing;
										}
										if (series.m_mouseHighlight == Highlight.Blink)
										{
											// `mtuqz` goes up once for each highlighted segment
											// drawn in Blink mode.
											this.mtuqz++;
											highlightStyle.mtsnw = series.m_lineStyle.mtsnw.mtssg(this.mtuqh, 50.0);
											if (highlightStyleLow != null)
											{
												highlightStyleLow.mtsnw = series.m_lineStyleLow.mtsnw.mtssg(this.mtuqh, 50.0);
											}
										}
										else
										{
											highlightStyle.mtsnw = series.m_lineStyle.mtsnw.mtssg(global::jjkrh.mttis(DefaultColors.mtujj), 50.0);
											if (highlightStyleLow != null)
											{
												highlightStyleLow.mtsnw = series.m_lineStyleLow.mtsnw.mtssg(global::jjkrh.mttis(DefaultColors.mtujj), 50.0);
											}
										}
										// `mudwd` returns two entries. Entry 0 goes to `mtzyg` or
										// `mtzyh` and entry 1 goes to `mtzyi` or `mtzyj`. With no
										// low style, the low line is passed as not visible, with
										// fixed placeholder parameters.
										List<global::jjksk> lineData = null;
										if (highlightStyleLow != null)
										{
											lineData = this.m_rd.mudwd(points, lineVisibleLow, lineVisible, hasData, (float)highlightStyleLow.m_dWidth, global::jjkrh.mttmf(highlightStyleLow.m_enumPattern), highlightStyleLow.m_iPatternScale, (global::jjkmx)highlightStyleLow.m_enumAntiAliasing, highlightStyleLow.mtwja, highlightStyleLow.mtsnw.mtssf(), (float)highlightStyle.m_dWidth, global::jjkrh.mttmf(highlightStyle.m_enumPattern), highlightStyle.m_iPatternScale, (global::jjkmx)highlightStyle.m_enumAntiAliasing, highlightStyle.mtwja, highlightStyle.mtsnw.mtssf(), joinMode);
										}
										else
										{
											lineData = this.m_rd.mudwd(points, false, lineVisible, hasData, 1f, global::jjkmw.mtsiy, 1, global::jjkmx.mtrbe, global::jjkna.mtskj, 0, (float)highlightStyle.m_dWidth, global::jjkrh.mttmf(highlightStyle.m_enumPattern), highlightStyle.m_iPatternScale, (global::jjkmx)highlightStyle.m_enumAntiAliasing, highlightStyle.mtwja, highlightStyle.mtsnw.mtssf(), joinMode);
										}
										// The temporary highlight styles are disposed once `mudwd`
										// has built geometry from them; nothing stored keeps a
										// reference to them.
										if (highlightStyle != null)
										{
											highlightStyle.Dispose();
										}
										if (highlightStyleLow != null)
										{
											highlightStyleLow.Dispose();
										}
										if (pass == 0)
										{
											if (lineData[0] != null)
											{
												series.mtzyg[bufferIndex].mtwyz(lineData[0]);
											}
											if (lineData[1] != null)
											{
												series.mtzyi[bufferIndex].mtwyz(lineData[1]);
											}
										}
										else
										{
											if (lineData[0] != null)
											{
												series.mtzyh.Add(lineData[0]);
											}
											if (lineData[1] != null)
											{
												series.mtzyj.Add(lineData[1]);
											}
										}
									}
									else
									{
										series.mtups = false;
										List<global::jjksk> lineData = null;
										// Without highlighting, the series' own line styles are
										// passed, and the same pass 0 slot versus append rule
										// applies.
										if (series.m_lineStyleLow != null)
										{
											lineData = this.m_rd.mudwd(points, lineVisibleLow, lineVisible, hasData, (float)series.m_lineStyleLow.m_dWidth, global::jjkrh.mttmf(series.m_lineStyleLow.m_enumPattern), series.m_lineStyleLow.m_iPatternScale, (global::jjkmx)series.m_lineStyleLow.m_enumAntiAliasing, series.m_lineStyleLow.mtwja, series.m_lineStyleLow.mtsnw.mtssf(), (float)series.m_lineStyle.m_dWidth, global::jjkrh.mttmf(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (global::jjkmx)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.mtwja, series.m_lineStyle.mtsnw.mtssf(), joinMode);
										}
										else
										{
											lineData = this.m_rd.mudwd(points, false, lineVisible, hasData, 1f, global::jjkmw.mtsiy, 1, global::jjkmx.mtrbe, global::jjkna.mtskj, 0, (float)series.m_lineStyle.m_dWidth, global::jjkrh.mttmf(series.m_lineStyle.m_enumPattern), series.m_lineStyle.m_iPatternScale, (global::jjkmx)series.m_lineStyle.m_enumAntiAliasing, series.m_lineStyle.mtwja, series.m_lineStyle.mtsnw.mtssf(), joinMode);
										}
										if (pass == 0)
										{
											if (lineData[0] != null)
											{
												series.mtzyg[bufferIndex].mtwyz(lineData[0]);
											}
											if (lineData[1] != null)
											{
												series.mtzyi[bufferIndex].mtwyz(lineData[1]);
											}
										}
										else
										{
											if (lineData[0] != null)
											{
												series.mtzyh.Add(lineData[0]);
											}
											if (lineData[1] != null)
											{
												series.mtzyj.Add(lineData[1]);
											}
										}
									}
								}
							}
						}
						else if (axisX.mudct)
						{
							series.mtzrv = previousOffset;
						}
					}
					// Point geometry is built only when high or low points are visible and at
					// least one point style exists.
					if ((series.m_bPointsVisibleHigh || series.m_bPointsVisibleLow) && (series.m_pointStyleHigh != null || series.m_pointStyleLow != null))
					{
						double firstPointX = series.muajm;
						float previousPointOffset = series.muakg;
						int previousPointCount = series.muajp;
						// `pointMode` is 1 only for a pass other than 0 when `muakc` is empty; it
						// is 0 in every other case.
						int pointMode = 0;
						if (pass == 0)
						{
							if (0 < series.muakb.Count && series.muakb[bufferIndex].mtwzb.Count == 0)
							{
								pointMode = 0;
							}
						}
						else if (series.muakc.Count == 0)
						{
							pointMode = 1;
						}
						PointFloat[] lowPoints = null;
						int[] pointColors;
						// `mtzzr` returns the high points and sends out the low points and
						// per-point colors. `muajp` is compared with its earlier value to detect a
						// count change.
						PointFloat[] highPoints = series.mtzzr(visibleMin, visibleMax, this.mturc, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, pass, resolution, pointMode, out lowPoints, threshold, out pointColors);
						bool pointCountChanged = series.muajp != previousPointCount;
						if (pointCountChanged || series.muakt)
						{
							// The shift is recomputed from the point offset only when the line
							// section did not compute one and the axis is in Scrolling mode.
							if (axisX.mudct && firstX != double.MinValue && !shiftComputed && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
							{
								shift = axisX.mtyav(firstPointX, false, null) - previousPointOffset;
								if (series.m_bScrollModeShiftPixelRounding)
								{
									shift = this.mtvrx(series, shift);
								}
							}
							if (highPoints != null)
							{
								// A bitmap point shape gets its bitmap resource created, or
								// created again, when its index `mtqro` is negative or rejected by
								// `mtrqc`.
								if (series.m_bPointsVisibleHigh && series.m_pointStyleHigh != null && series.m_pointStyleHigh.m_enumShape == Shape.Bitmap && (series.m_pointStyleHigh.mtqro < 0 || this.m_rd.mtrqc(series.m_pointStyleHigh.mtqro)))
								{
									series.m_pointStyleHigh.mtqro = this.m_rd.mtqig(series.m_pointStyleHigh.mtubm, series.m_pointStyleHigh.m_iBitmapAlphaLevel);
								}
								if (series.m_bPointsVisibleLow && series.m_pointStyleLow != null && series.m_pointStyleLow.m_enumShape == Shape.Bitmap && (series.m_pointStyleLow.mtqro < 0 || this.m_rd.mtrqc(series.m_pointStyleLow.mtqro)))
								{
									series.m_pointStyleLow.mtqro = this.m_rd.mtqig(series.m_pointStyleLow.mtubm, series.m_pointStyleLow.m_iBitmapAlphaLevel);
								}
								PointColoringTarget pointColoringTarget = PointColoringTarget.Off;
								if (series != null)
								{
									pointColoringTarget = ((IPerPointColoredSeries)series).PointColoringTaget;
								}
								// An `AreaSeries` never draws low points, and hidden high or low
								// points get a null style, which skips that half.
								PointShapeStyle lowStyle = series.m_bPointsVisibleLow ? ((!(series is AreaSeries)) ? series.m_pointStyleLow : null) : null;
								PointShapeStyle highStyle = series.m_bPointsVisibleHigh ? series.m_pointStyleHigh : null;
								if (series.IsHighlighted())
								{
									series.mtups = true;
									// The highlight color is `DefaultColors.mtujj`, or the current
									// blink color in Blink mode, where `mtuqz` is also
									// incremented.
									int highlightColor = DefaultColors.mtujj.mtssf();
									if (series.m_mouseHighlight == Highlight.Blink)
									{
										this.mtuqz++;
										highlightColor = this.mtuqh.mtssf();
									}
									PointShapeStyle highlightHigh = null;
									int[] highColors = null;
									if (highStyle != null)
									{
										highlightHigh = new PointShapeStyle(null, highStyle.m_enumShape, global::jjkrh.mttmc(highStyle.mtubx.mtssg((ColorRD)highlightColor, 50.0)), global::jjkrh.mttmc(highStyle.mtuby.mtssg((ColorRD)highlightColor, 50.0)), global::jjkrh.mttmc(highStyle.mtwnz.mtssg((ColorRD)highlightColor, 50.0)), highStyle.BorderColor, highStyle.m_dWidth + 2.0, highStyle.m_dHeight + 2.0, highStyle.m_dBorderWidth, highStyle.m_dAngle, highStyle.m_dBodyThickness, highStyle.m_enumGradientFill, highStyle.m_enumLinearGradientDirection, null);
										// `highColors` and `lowColors` refer to the same
										// `pointColors` array, so each blend loop writes into that
										// array in place.
										highColors = pointColors;
										if (pointColoringTarget != PointColoringTarget.Off)
										{
											// Above 100000 entries, blending runs through
											// `Parallel.For` with the options in `jjkim.mtpwk`.
											// Each index is independent, so no locking is needed;
											// smaller arrays use a plain loop.
											if (100000 < pointColors.Length)
											{
												Parallel.For(0, pointColors.Length, global::jjkim.mtpwk, index =>
												{
													highColors[index] = global::jjkrh.mttln(highColors[index], highlightColor, 50.0);
												});
											}
											else
											{
												for (int index = 0; index < pointColors.Length; index++)
												{
													highColors[index] = global::jjkrh.mttln(highColors[index], highlightColor, 50.0);
												}
											}
										}
										// The highlight style copies the bitmap fields, including
										// `mtqro`, so it draws with the same bitmap resource as
										// the base style.
										highlightHigh.mtwod = false;
										highlightHigh.m_bitmapImage = highStyle.m_bitmapImage;
										highlightHigh.mtwob = highStyle.mtwob;
										highlightHigh.mtwoc = highStyle.mtwoc;
										highlightHigh.mtqro = highStyle.mtqro;
										highlightHigh.mtwoa = highStyle.mtwoa.mtssg((ColorRD)highlightColor, 50.0);
									}
									int[] lowColors = pointColors;
									PointShapeStyle highlightLow = null;
									if (lowStyle != null)
									{
										highlightLow = new PointShapeStyle(null, lowStyle.m_enumShape, global::jjkrh.mttmc(lowStyle.mtubx.mtssg((ColorRD)highlightColor, 50.0)), global::jjkrh.mttmc(lowStyle.mtuby.mtssg((ColorRD)highlightColor, 50.0)), global::jjkrh.mttmc(lowStyle.mtwnz.mtssg((ColorRD)highlightColor, 50.0)), lowStyle.BorderColor, (double)((float)(lowStyle.m_dWidth + 2.0)), (double)((float)(lowStyle.m_dHeight + 2.0)), (double)((float)lowStyle.m_dBorderWidth), (double)((float)lowStyle.m_dAngle), (double)((float)lowStyle.m_dBodyThickness), lowStyle.m_enumGradientFill, lowStyle.m_enumLinearGradientDirection, null);
										if (pointColoringTarget != PointColoringTarget.Off)
										{
											if (100000 < pointColors.Length)
											{
												Parallel.For(0, pointColors.Length, global::jjkim.mtpwk, index =>
												{
													lowColors[index] = global::jjkrh.mttln(lowColors[index], highlightColor, 50.0);
												});
											}
											else
											{
												for (int index = 0; index < pointColors.Length; index++)
												{
													lowColors[index] = global::jjkrh.mttln(lowColors[index], highlightColor, 50.0);
												}
											}
										}
										highlightLow.mtwod = false;
										highlightLow.m_bitmapImage = lowStyle.m_bitmapImage;
										highlightLow.mtwob = lowStyle.mtwob;
										highlightLow.mtwoc = lowStyle.mtwoc;
										highlightLow.mtqro = lowStyle.mtqro;
										highlightLow.mtwoa = lowStyle.mtwoa.mtssg((ColorRD)highlightColor, 50.0);
									}
									// Pass 0 stores point data in the `bufferIndex` slot of
									// `mtzys` and `mtzyu`, while other passes append to `mtzyt`
									// and `mtzyv`. The `!m_bUserInteraction` flag is passed
									// unchanged to `mttdy`.
									if (pass == 0)
									{
										if (highlightLow != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, lowPoints, global::jjkrh.mttlf(highlightLow), !series.m_bUserInteraction, false, lowColors, pointColoringTarget);
											series.mtzys[bufferIndex].mtwyz(pointData);
										}
										if (highlightHigh != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, highPoints, global::jjkrh.mttlf(highlightHigh), !series.m_bUserInteraction, false, highColors, pointColoringTarget);
											series.mtzyu[bufferIndex].mtwyz(pointData);
										}
									}
									else
									{
										if (highlightLow != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, lowPoints, global::jjkrh.mttlf(highlightLow), !series.m_bUserInteraction, false, lowColors, pointColoringTarget);
											series.mtzyt.Add(pointData);
										}
										if (highlightHigh != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, highPoints, global::jjkrh.mttlf(highlightHigh), !series.m_bUserInteraction, false, highColors, pointColoringTarget);
											series.mtzyv.Add(pointData);
										}
									}
									// The temporary highlight point styles are disposed after
									// `mttdy` has built point data from them.
									if (highlightLow != null)
									{
										highlightLow.Dispose();
									}
									if (highlightHigh != null)
									{
										highlightHigh.Dispose();
									}
								}
								else
								{
									series.mtups = false;
									if (pass == 0)
									{
										if (lowStyle != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, lowPoints, global::jjkrh.mttlf(lowStyle), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
											series.mtzys[bufferIndex].mtwyz(pointData);
										}
										if (highStyle != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, highPoints, global::jjkrh.mttlf(highStyle), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
											series.mtzyu[bufferIndex].mtwyz(pointData);
										}
									}
									else
									{
										if (lowStyle != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, lowPoints, global::jjkrh.mttlf(lowStyle), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
											series.mtzyt.Add(pointData);
										}
										if (highStyle != null)
										{
											global::jjksk pointData = null;
											this.m_rd.mttdy(ref pointData, highPoints, global::jjkrh.mttlf(highStyle), !series.m_bUserInteraction, false, pointColors, pointColoringTarget);
											series.mtzyv.Add(pointData);
										}
									}
								}
							}
						}
						else if (axisX.mudct)
						{
							// When no point rebuild is needed on an axis with `mudct` set, the
							// previous point offset is restored.
							series.muakg = previousPointOffset;
						}
					}
				}
			}
			else if (axisX.mudct)
			{
				// This path handles an unchanged scrolling view. The shift is the pixel position
				// of the last stored `VisibleXMin` minus that of the new `visibleMin`: 300 minus
				// 290 gives 10. It is added to `mtzrv` before any rounding.
				if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					shift = axisX.mtyav(series.m_stat.VisibleXMin, false, null) - axisX.mtyav(visibleMin, false, null);
					series.mtzrv += shift;
					if (series.m_bScrollModeShiftPixelRounding)
					{
						shift = this.mtvrx(series, shift);
					}
				}
				shiftOnly = true;
			}
			// The new `visibleMin` is stored for the next call's shift-only calculation, and the
			// shift and `shiftOnly` flag are published for drawing.
			series.m_stat.VisibleXMin = visibleMin;
			series.mtzza = shiftOnly;
			series.mtzzb = shift;
			series.mtzzc = shift;
		}

		/// <summary>
		/// Nothing happens unless `m_rd` exists and `mtuub` equals `wjugk.mtvzj`. `mttdu` is saved
		/// into `mtuzu` before `mttdv` receives `RectangleRD.Empty`. Plain persistent layers are
		/// checked before intensity layers, and any other layer type gets only this setup.
		/// </summary>
		internal void BeginPersistentLayerRendering(PersistentSeriesRenderingLayerBase layer)
		{
			if (this.m_rd != null && this.mtuub == wjugk.mtvzj)
			{
				if (this.m_rd.muduu() == FeatureNumberViewPie3D)
				{
					this.m_rd.mudye(true);
				}
				this.mtuzu = this.m_rd.mttdu();
				this.m_rd.mttdv(RectangleRD.Empty);
				PersistentSeriesRenderingLayer persistentLayer = layer as PersistentSeriesRenderingLayer;
				if (persistentLayer != null)
				{
					this.BeginPersistentLayer(persistentLayer);
					return;
				}
				PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
				if (intensityLayer != null)
				{
					this.BeginPersistentIntensityLayer(intensityLayer);
				}
			}
		}

		internal void BeginPersistentLayer(PersistentSeriesRenderingLayer layer)
		{
			// A layer whose texture index is negative or rejected by `mtrqc` is rebuilt through
			// `mtxwb` before it is bound.
			if (layer.mtqro < 0 || this.m_rd.mtrqc(layer.mtqro))
			{
				layer.mtxwb();
			}
			if (this.m_rd.muduv())
			{
				// The `mtqgd` resource is created again under the same negative-or-rejected rule,
				// and then `layer.mtqro` is bound as target 0 by ref.
				if (layer.mtqgd < 0 || this.m_rd.mtrqc(layer.mtqgd))
				{
					layer.mtqgd = this.m_rd.mudzi();
				}
				this.m_rd.mtrqk(0, ref layer.mtqro, false);
				if (this.mtuuy == 9)
				{
					this.m_rd.mudye(false);
				}
				// `cleared` records whether `mtsre` already ran, so the branches below do not
				// clear the target a second time.
				bool cleared = false;
				if (layer.m_bClearPending)
				{
					this.m_rd.mtsre(layer.mtxwa, 0f, 0);
					layer.m_bClearPending = false;
					cleared = true;
				}
				// The alpha-multiply path clears the target and draws the old texture through the
				// blur effect, scaled by `m_fAlphaFactor`. If `muebe` fails, the method returns
				// before `m_bAlphaMultiplyPending` is reset, so the work is tried again on the
				// next call.
				if (layer.m_bAlphaMultiplyPending)
				{
					if (!cleared)
					{
						this.m_rd.mtsre(layer.mtxwa, 0f, 0);
					}
					int width = layer.m_iWidth;
					int height = layer.m_iHeight;
					bool applyEffect = layer.m_bAlphaMultiplyPending;
					if (applyEffect)
					{
						this.m_rd.mudvj(this.m_rd.mudvl(EffectFlags.BlurEffect, null));
						if (!this.m_rd.muebe())
						{
							return;
						}
						this.m_rd.mudvq(global::jjkxj.mudtt(85142));
						this.m_rd.mudvm();
						this.m_rd.mudvr(global::jjkxj.mudtt(85220), layer.m_fAlphaFactor);
						this.m_rd.mudvs();
						this.m_rd.mudvo(0);
					}
					// `mtter` is switched off with `jjklw.mtscf` around the texture copy and
					// switched back on afterwards.
					this.m_rd.mtter(global::jjklw.mtscf, false);
					// When `mtuuy` is 9 the copy ends one pixel short: an 800×600 layer is drawn
					// to 799,599 instead of 800,600.
					if (this.mtuuy == 9)
					{
						this.m_rd.mtqhs(layer.m_oldTexture, 0, 0, width - 1, height - 1);
					}
					else
					{
						this.m_rd.mtqhs(layer.m_oldTexture, 0, 0, width, height);
					}
					this.m_rd.mtter(global::jjklw.mtscf, true);
					if (applyEffect)
					{
						this.m_rd.mudvp();
						this.m_rd.mudvn();
					}
					layer.m_bAlphaMultiplyPending = false;
					return;
				}
				// The clone path copies the old texture into the recreated target once and then
				// clears its flag.
				if (layer.m_bTextureRecreatingCloneFromOldTexture)
				{
					if (!cleared)
					{
						this.m_rd.mtsre(layer.mtxwa, 0f, 0);
					}
					this.m_rd.mtter(global::jjklw.mtscf, false);
					int width = layer.m_iWidth;
					int height2 = layer.m_iHeight;
					if (this.mtuuy == 9)
					{
						this.m_rd.mtqhs(layer.m_oldTexture, 0, 0, width - 1, height2 - 1);
					}
					else
					{
						this.m_rd.mtqhs(layer.m_oldTexture, 0, 0, width, height2);
					}
					this.m_rd.mtter(global::jjklw.mtscf, true);
					layer.m_bTextureRecreatingCloneFromOldTexture = false;
					return;
				}
				// When neither path ran and no clear was done, the target is filled with
				// transparent.
				if (!cleared)
				{
					this.m_rd.mttdh(ColorRD.Transparent, 0);
				}
			}
		}

		internal void BeginPersistentIntensityLayer(PersistentSeriesRenderingIntensityLayer layer)
		{
			// A layer with an invalid texture index is cleared while `mtxvm` is false, and `mtxvm`
			// is set back to true afterwards.
			if (layer.mtqro < 0 || this.m_rd.mtrqc(layer.mtqro))
			{
				layer.mtxvm = false;
				layer.Clear();
				layer.mtxvm = true;
			}
			// An existing `mtxvk` that `muefx` rejects for the current `mturc` and `mturb` is
			// passed by ref to `jjkrh.mttkn`. The next check then recreates it if it is -1 or
			// rejected.
			if (0 <= layer.mtxvk && !this.m_rd.mtrqc(layer.mtxvk))
			{
				if (!this.m_rd.muefx(layer.mtxvk, this.mturc, this.mturb))
				{
					global::jjkrh.mttkn(this, ref layer.mtxvk);
				}
			}
			if (layer.mtxvk == -1 || this.m_rd.mtrqc(layer.mtxvk))
			{
				layer.mtxvk = this.m_rd.mudyl(this.mturc, this.mturb);
			}
			if (layer.mtqgd == -1 || this.m_rd.mtrqc(layer.mtqgd))
			{
				layer.mtqgd = this.m_rd.mudzi();
			}
			this.m_rd.mtrqk(0, ref layer.mtxvk, false);
			// `m_bUseBeginSceneEndScene` is reset on every call from `mtuuy` equal to 9, and in
			// that case `mudye(false)` is also called.
			layer.m_bUseBeginSceneEndScene = (this.mtuuy == 9);
			if (layer.m_bUseBeginSceneEndScene)
			{
				this.m_rd.mudye(false);
			}
			// Unlike `BeginPersistentLayer`, this method clears the intensity target with `mtsre`
			// on every call.
			this.m_rd.mtsre(layer.mtxwa, 0f, 0);
		}
	}
}
