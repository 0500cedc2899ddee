/*
 * Rebuilds the per-layer draw data of point-line and stock series in the XY view, either renewing
 * it or sliding what was drawn before sideways by a pixel shift. mtvrk checks the series and its
 * axis assignments and decides which layers need renewal. It then works through error bars, the
 * line and the points in that order, passing geometry to m_rd and storing the results on the
 * series. The series fields keep state between calls: the last xMax for line and points (muajn,
 * muajo), the first index and padding (mtzrn, mtzrv) and m_stat.VisibleXMin, written last so the
 * next call can measure how far the view moved. mtvrl resolves and checks the axes of a
 * StockSeries and hands the work to mtvsb.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Works on one layer per call: layer 0 keeps its draw data in the per-index stores muajx
		/// and muakb, and layer 1 in the flat lists muajy and muakc. It returns quietly on
		/// unassigned axes or a missing m_rd, and throws ChartException only when mtybr or mtybs
		/// rejects the series.
		/// </summary>
		private void mtvrk(PointLineSeriesBase series, int layer, double xMin, double xMax, double rangeParameter, int segmentCount, bool forceRefresh)
		{
			series.muajw = false;
			// muaob sets the flag by reference; because it is cleared first, a value left over
			// from an earlier call cannot skip this one.
			series.muaob(ref series.muajw);
			if (series.muajw)
			{
				return;
			}
			if (m_rd == null)
			{
				return;
			}
			// A negative assigned index returns here, before mtybr and mtybs run, so unassigned
			// series never reach the exceptions below.
			if (series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0)
			{
				return;
			}
			if (!series.muant(m_viewXY))
			{
				series.muegn(m_viewXY);
			}
			if (!m_viewXY.mtybr(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(84613), false);
			}

			AxisX xAxis = series.mtwmv;
			if (xAxis == null || series.m_iAssignXAxisIndex < 0)
			{
				return;
			}
			if (!m_viewXY.mtybs(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(84675), false);
			}
			if (series.mtwmw == null || series.m_iAssignYAxisIndex < 0)
			{
				return;
			}
			// mtuct is raised further down when m_rd.mudwd returns a layer kind other than the one
			// already stored; the draw data is freed here, at the start of the next call, and the
			// flag is cleared so this happens once.
			if (series.mtuct)
			{
				series.mtuct = false;
				series.FreeDrawData(false);
			}

			bool renewLayer0 = false;
			bool renewLayer1 = false;
			bool shiftNeeded = false;
			PointLineSeries pointLineSeries = null;
			FreeformPointLineSeries freeformSeries = null;
			bool showErrorBars = false;
			if (series is PointLineSeries)
			{
				pointLineSeries = series as PointLineSeries;
				showErrorBars = pointLineSeries.m_errorBarSettings.m_bShowXError ||
					pointLineSeries.m_errorBarSettings.m_bShowYError;
			}
			else if (series is FreeformPointLineSeries)
			{
				freeformSeries = series as FreeformPointLineSeries;
				showErrorBars = freeformSeries.m_errorBarSettings.m_bShowXError ||
					freeformSeries.m_errorBarSettings.m_bShowYError;
			}
			// forceRefresh only marks layer 0, and only while xAxis.mudcr is not negative; layer 1
			// is renewed only through its own change flag.
			if (forceRefresh && 0 == layer && 0 <= xAxis.mudcr)
			{
				series.m_aHasPointsChangedSinceLastDrawdataUpdate[layer] = true;
			}
			// The per-layer change flag is consumed: it becomes a renewal flag and is reset, so
			// one data change causes one renewal.
			if (series.m_aHasPointsChangedSinceLastDrawdataUpdate[layer])
			{
				if (0 == layer)
				{
					renewLayer0 = true;
				}
				else
				{
					renewLayer1 = true;
				}
				series.m_aHasPointsChangedSinceLastDrawdataUpdate[layer] = false;
			}
			// Records whether layer 0 is renewed because points changed, before the emptiness and
			// scrolling checks below also set renewLayer0; a shift is then added only when the
			// renewal did not come from new points.
			bool pointsAlreadyChanged = renewLayer0;

			if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode && 0 != xAxis.ScrollPosition)
			{
				m_rd.mudwm();
			}
			// Selects the entry of muajx and muakb used for layer 0; it is read again after the
			// points are built.
			int drawDataIndex = series.mtzzx();
			//If first set of points are not ready yet, renew them
			if ((series.m_bLineVisible &&
				null != series.muajx &&
				0 == series.muajx[drawDataIndex].mtwzb.Count)
				||
				(series.m_bPointsVisible &&
				null != series.muakb &&
				0 == series.muakb[drawDataIndex].mtwzb.Count))
			{
				// An empty first set of line or point draw data forces a renewal even when no
				// points changed.
				renewLayer0 = true;
			}
			// A new xMax compared with the value last stored for the line (muajn), the points
			// (muajo) or the error bars (muaik) means the view moved. In scrolling mode mtzru
			// forces one shift and is cleared; otherwise a shift is needed only while the first
			// index has not reached mtrbu - 1.
			if ((series.m_bLineVisible && xMax != series.muajn) ||
				(series.m_bPointsVisible && xMax != series.muajo) ||
				(showErrorBars && null != pointLineSeries && xMax != pointLineSeries.muaik &&
				series.mtzrn < series.mtrbu - 1 &&
				xAxis.mudct))
			{
				if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
				{
					if (series.mtzru)
					{
						shiftNeeded = true;
						renewLayer0 = true;
						series.mtzru = false;
					}
					else if ((series.mtzrn < series.mtrbu - 1 && series.m_bLineVisible) || (series.muajp < series.mtrbu - 1 && series.m_bPointsVisible))
					{
						if (!pointsAlreadyChanged)
						{
							shiftNeeded = true;
							renewLayer0 = true;
						}
					}
				}
			}

			// IndexOf yields -1 when the Y axis is not in the list, and a null list gives -1 as
			// well; either case ends the update.
			int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.mtwmw) : -1;
			if (0 > yAxisIndex)
			{
				return;
			}
			//Y axes layout
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// In the Layered layout every series uses slot 0, so the index passed to mtvry is not
			// the list position.
			if (YAxesLayout.Layered == yAxesLayout)
			{
				yAxisIndex = 0;
			}
			// shift is the pixel offset applied when sliding stored draw data; the line and points
			// sections each compute their own value into it.
			float shift = 0f;
			double previousX = 0d;
			// Read before VisibleXMin is overwritten at the end, so an update without renewal can
			// measure the movement of the visible minimum.
			double previousVisibleXMin = series.m_stat.VisibleXMin;

			if (showErrorBars)
			{
				// Passed to mtvry: 1 when layer 0 has no entries in mtzvv, 2 when layer 1 has none
				// in mtzvw, otherwise 0.
				int errorBarRefreshMode = 0;
				pointLineSeries = series as PointLineSeries;
				freeformSeries = series as FreeformPointLineSeries;
				if ((0 == layer && renewLayer0) || (1 == layer && renewLayer1))
				{
					if (null != pointLineSeries)
					{
						previousX = pointLineSeries.muaii;
						if (0 == layer)
						{
							if (0 == pointLineSeries.mtzvv.Count)
							{
								errorBarRefreshMode = 1;
							}
						}
						else if (0 == pointLineSeries.mtzvw.Count)
						{
							errorBarRefreshMode = 2;
						}
					}
					else if (null != freeformSeries)
					{
						// A freeform series uses 0, so the double.MinValue check below always lets
						// its merge run.
						previousX = 0d;
						if (0 == layer)
						{
							if (0 == freeformSeries.mtzvv.Count)
							{
								errorBarRefreshMode = 1;
							}
						}
						else if (0 == freeformSeries.mtzvw.Count)
						{
							errorBarRefreshMode = 2;
						}
					}

					if (xAxis.mudct && double.MinValue != previousX)
					{
						if (null != pointLineSeries)
						{
							// The shift is the difference of mtyav for the previous and the new
							// xMax; if they give 400 and 430, errorShift is -30.
							float errorShift = xAxis.mtyav(pointLineSeries.muaik, false, null) - xAxis.mtyav(xMax, false, null);
							// The list is copied before mudyb is called, so clearing the original
							// afterwards leaves the input intact; the stored entries collapse into
							// the single merged result.
							global::jjksk shiftedFirst = m_rd.mudyb(new List<global::jjksk>(pointLineSeries.mtzvv), errorShift);
							pointLineSeries.mtzvv.Clear();
							pointLineSeries.mtzvv.Add(shiftedFirst);
							global::jjksk shiftedSecond = m_rd.mudyb(new List<global::jjksk>(pointLineSeries.mtzvx), errorShift);
							pointLineSeries.mtzvx.Clear();
							pointLineSeries.mtzvx.Add(shiftedSecond);
						}
						else if (null != freeformSeries)
						{
							// For a freeform series the entries are merged into one without moving
							// them.
							float errorShift = 0f;
							global::jjksk shiftedFirst = m_rd.mudyb(new List<global::jjksk>(freeformSeries.mtzvv), errorShift);
							freeformSeries.mtzvv.Clear();
							freeformSeries.mtzvv.Add(shiftedFirst);
							global::jjksk shiftedSecond = m_rd.mudyb(new List<global::jjksk>(freeformSeries.mtzvx), errorShift);
							freeformSeries.mtzvx.Clear();
							freeformSeries.mtzvx.Add(shiftedSecond);
						}
					}

					// After any merge, mtvry rebuilds the error bars for this layer with the
					// chosen refresh mode.
					mtvry(series, xMin, xMax, layer, rangeParameter, yAxisIndex, errorBarRefreshMode);
				}
				else
				{
					// Without renewal the error bars follow the line's last xMax when the line is
					// visible, else the points' last xMax, so they move with the data drawn
					// alongside them.
					float errorShift;
					if (series.m_bLineVisible)
					{
						previousX = series.muakf;
						errorShift = xAxis.mtyav(series.muajn, false, null) - xAxis.mtyav(xMax, false, null);
					}
					else
					{
						previousX = series.muajm;
						errorShift = xAxis.mtyav(series.muajo, false, null) - xAxis.mtyav(xMax, false, null);
					}

					if (xAxis.mudct && double.MinValue != previousX)
					{
						if (null != pointLineSeries)
						{
							global::jjksk shiftedFirst = m_rd.mudyb(new List<global::jjksk>(pointLineSeries.mtzvv), errorShift);
							pointLineSeries.mtzvv.Clear();
							pointLineSeries.mtzvv.Add(shiftedFirst);
							global::jjksk shiftedSecond = m_rd.mudyb(new List<global::jjksk>(pointLineSeries.mtzvx), errorShift);
							pointLineSeries.mtzvx.Clear();
							pointLineSeries.mtzvx.Add(shiftedSecond);
						}
						else if (null != freeformSeries)
						{
							global::jjksk shiftedFirst = m_rd.mudyb(new List<global::jjksk>(freeformSeries.mtzvv), errorShift);
							freeformSeries.mtzvv.Clear();
							freeformSeries.mtzvv.Add(shiftedFirst);
							global::jjksk shiftedSecond = m_rd.mudyb(new List<global::jjksk>(freeformSeries.mtzvx), errorShift);
							freeformSeries.mtzvx.Clear();
							freeformSeries.mtzvx.Add(shiftedSecond);
						}
					}
				}
				if (null != pointLineSeries)
				{
					// Storing xMax makes the next call's comparison against muaik see only later
					// movement.
					pointLineSeries.muaik = xMax;
				}
			}

			// Captured before the line is rebuilt; it is written back to muakh when the line is
			// shifted.
			float pixelOffset = series.muakh;

			//Line
			if (series.m_bLineVisible)
			{
				global::jjksk.mttrk(ref series.muajz);
				bool shiftExistingLine = false;
				previousX = series.muakf;
				float previousPadding = series.mtzrv;
				int previousFirstIndex = series.mtzrn;
				bool segmentsChanged = false;
				// True when the previous first index was positive or mtzrn holds -2; passed to
				// mudwd.
				bool continuesPrevious = previousFirstIndex > 0 || -2 == series.mtzrn;
				bool refreshRequested = series.mualb();
				// Per-point coloring applies only to FreeformPointLineSeries for which muakz
				// returns true.
				bool perPointColoring = series.muakz() && (series is FreeformPointLineSeries);
				List<int[]> segmentColorIndices = null;
				if ((0 == layer && renewLayer0) || (1 == layer && renewLayer1))
				{
					// 1 when layer 0's store is empty, 2 when layer 1's list is empty, otherwise
					// 0; passed to muejo.
					int lineRefreshMode = 0;
					if (0 == layer)
					{
						if (0 == series.muajx[drawDataIndex].mtwzb.Count)
						{
							lineRefreshMode = 1;
						}
					}
					else if (0 == series.muajy.Count)
					{
						lineRefreshMode = 2;
					}

					List<PointFloat[]> segments = series.muejo(xMin, xMax, mturc, m_viewXY.m_iMarginLeft,
						m_viewXY.m_iMarginRight, layer, rangeParameter, lineRefreshMode,
						pixelOffset, perPointColoring,
						out segmentColorIndices, true);

					// muejo may move mtzrn, so a difference from the saved index means new
					// segments; a freeform series counts as changed on every renewal.
					segmentsChanged = previousFirstIndex != series.mtzrn || series is FreeformPointLineSeries;

					if (segmentsChanged || (refreshRequested && series.muakt))
					{
						if (xAxis.mudct && double.MinValue != previousX && XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
						{
							// The shift combines mtyav of the previous X with the saved padding,
							// optionally passed through mtvrx.
							shift = xAxis.mtyav(previousX, false, null) - previousPadding; //Add number of pixels scrolled.
							if (series.m_bScrollModeShiftPixelRounding)
							{
								shift = mtvrx(series, shift);
							}
						}
					}

					// Read before the loop replaces muake with the end of the last segment, so the
					// first segment can be joined to the previous end.
					float lastEndX = series.muake;
					if (null != segments && 0 < segments.Count)
					{
						// With mudds set for this layer, two-point segments are drawn even when
						// segmentsChanged is false.
						bool twoPointSegments = xAxis.mudds(layer);
						bool anyDrawn = false;
						for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++)
						{
							PointFloat[] points = segments[segmentIndex];
							if (segmentsChanged || (twoPointSegments && points.Length == 2))
							{
								if (0 == layer)
								{
									if (null != series.muajx && 0 < series.muajx.Count && 0 < series.muajx[drawDataIndex].mtwzb.Count)
									{
										global::jjksk.mttrk(ref series.muajz);
									}
								}
								else if (null != series.muajy && 0 < series.muajy.Count)
								{
									global::jjksk.mttrk(ref series.muajz);
								}

								if (null != points && 1 < points.Length)
								{
									anyDrawn = true;
									if (0 == segmentIndex)
									{
										if ((0 == layer && null != series.muajx && 0 < series.muajx.Count && 0 < series.muajx[drawDataIndex].mtwzb.Count) ||
											(1 == layer && null != series.muajy && 0 < series.muajy.Count))
										{
											float startShift = 0f;
											if (xAxis.mudct && XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode && double.MinValue != previousX)
											{
												// When pixel rounding is on, the shift plus
												// pixelOffset is rounded half away from zero: 2.5
												// gives 3 and -2.5 gives -3, because the int cast
												// truncates toward zero.
												startShift = xAxis.mtyav(series.muajn, false, null) - xAxis.mtyav(xMax, false, null);
												if (series.m_bScrollModeShiftPixelRounding)
												{
													float roundedShift = startShift + pixelOffset;
													if (roundedShift >= 0f)
													{
														startShift = (int)(roundedShift + 0.5f);
													}
													else
													{
														startShift = (int)(roundedShift - 0.5f);
													}
												}
											}
											// The first point snaps to the previous end plus the
											// shift when within one pixel; with lastEndX 120,
											// startShift -30 and points[0].X 90.4, X becomes 90.
											// muakt or forceRefresh turns this off.
											if (!series.muakt && !forceRefresh && Math.Abs(points[0].X - (lastEndX + startShift)) < 1f)
											{
												points[0].X = lastEndX + startShift;
											}
										}
									}
									if (segments.Count - 1 == segmentIndex)
									{
										// Kept for the next call's snap of the first segment.
										series.muake = points[points.Length - 1].X;
									}
									int[] pointColorIndices = null;
									if (null != segmentColorIndices && segmentColorIndices.Count >= segmentIndex + 1)
									{
										pointColorIndices = segmentColorIndices[segmentIndex];
									}
									// muala may replace points and the color indices by reference;
									// when it returns indices and the width exceeds 1, the
									// wide-line form is built through jjkve.mtxcy and jjkve.mtxdb.
									int[] segmentIndices = series.muala(ref points, layer, true, true, ref pointColorIndices);
									bool simpleLine = true;
									if (null != segmentIndices)
									{
										if (series.m_lineStyle.m_dWidth > 1.0)
										{
											simpleLine = false;
										}
										series.muakr = segmentIndices;
										series.muaks = pointColorIndices;
									}
									float lineWidth = (float)series.m_lineStyle.m_dWidth;
									int lineColor = series.m_lineStyle.mtwiz;
									// Blink increments mtuqz and blends with mtuqh; Simple blends
									// with the default color; both blend at 50 and add 2 to the
									// width. mtups records whether highlighted drawing was used.
									if (series.IsHighlighted())
									{
										if (Highlight.Blink == series.m_mouseHighlight)
										{
											mtuqz++;
											lineColor = series.m_lineStyle.mtsnw.mtssg(mtuqh, 50.0).mtssf();
											lineWidth = (float)(series.m_lineStyle.m_dWidth + 2.0);
											series.mtups = true;
										}
										else if (Highlight.Simple == series.m_mouseHighlight)
										{
											lineColor = series.m_lineStyle.mtsnw.mtssg(global::jjkrh.mttis(DefaultColors.mtujj), 50.0).mtssf();
											lineWidth = (float)(series.m_lineStyle.m_dWidth + 2.0);
											series.mtups = true;
										}
										else
										{
											series.mtups = false;
										}
									}
									else
									{
										series.mtups = false;
									}
									global::jjknk layerKind = global::jjknk.mtsld;
									if (0 == layer)
									{
										// The kind comes from the first stored entry through
										// muebv; an empty layer-0 store gives the default, which
										// never triggers the mismatch below.
										layerKind = (0 < series.muajx[drawDataIndex].mtwzb.Count) ? m_rd.muebv(series.muajx[drawDataIndex].mtwzb[0]) : default(global::jjknk);
									}
									else if (null != series.muajy && 0 < series.muajy.Count)
									{
										layerKind = m_rd.muebv(series.muajy[0]);
									}
									if (m_rd.mudwd(layerKind,
										ref series.muajz, simpleLine ? points : global::jjkve.mtxcy(points), refreshRequested,
										lineWidth, global::jjkrh.mttmf(series.m_lineStyle.m_enumPattern),
										series.m_lineStyle.m_iPatternScale,
										(global::jjkmx)series.m_lineStyle.m_enumAntiAliasing,
										lineColor,
										series.m_lineStyle.mtwja,
										!simpleLine,
										continuesPrevious,
										simpleLine ? segmentIndices : global::jjkve.mtxdb(segmentIndices),
										series is FreeformPointLineSeries) != layerKind && layerKind != default(global::jjknk))
									{
										series.mtuct = true;
									}
									// The finished object is handed to the layer's store and the
									// field cleared, so the next segment builds a new one.
									if (0 == layer)
									{
										series.muajx[drawDataIndex].mtwyz(series.muajz);
									}
									else
									{
										series.muajy.Add(series.muajz);
									}
									series.muajz = null;
								}
							}
							else if (xAxis.mudct)
							{
								// A segment that is not redrawn restores the saved index, padding
								// and previous X that muejo may have changed.
								series.mtzrv = previousPadding;
								series.mtzrn = previousFirstIndex;
								series.muakf = previousX;
							}
						}
						// If nothing was drawn, the saved state is restored and segmentsChanged
						// cleared so the stored data is not slid below.
						if (!anyDrawn && !series.muakt)
						{
							series.mtzrn = previousFirstIndex;
							series.muakf = previousX;
							series.mtzrv = previousPadding;
							segmentsChanged = false;
						}
					}
					else if (!series.muakt)
					{
						series.mtzrn = previousFirstIndex;
						series.muakf = previousX;
						series.mtzrv = previousPadding;
						segmentsChanged = false;
					}
				}
				else if (xAxis.mudct)
				{
					if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
					{
						// Without renewal the shift is the pixel distance between the old and new
						// visible minimum, and shiftExistingLine selects mudyb for sliding.
						shift = xAxis.mtyav(previousVisibleXMin, false, null) - xAxis.mtyav(xMin, false, null);
						if (series.m_bScrollModeShiftPixelRounding)
						{
							shift = mtvrx(series, shift);
						}
					}
					shiftNeeded = true;
					shiftExistingLine = true;
				}

				if (shiftNeeded && xAxis.mudct && XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode && double.MinValue != previousX)
				{
					// This replaces any shift computed above with the difference between the last
					// and the new xMax, added to the padding mtzrv; with a single stored entry,
					// muake moves too so the next snap matches the moved data.
					shift = xAxis.mtyav(series.muajn, false, null) - xAxis.mtyav(xMax, false, null);
					series.muakh = pixelOffset;
					if (series.m_bScrollModeShiftPixelRounding)
					{
						shift = mtvrx(series, shift);
					}
					series.mtzrv += shift;
					if (1 == series.muajx[drawDataIndex].mtwzb.Count)
					{
						series.muake += shift;
					}
				}

				// Stored draw data is slid or merged only when segments changed, a shift is due,
				// or a refresh was requested while muakt is set.
				if (segmentsChanged || shiftNeeded || (refreshRequested && series.muakt))
				{
					if (0 == layer)
					{
						global::jjksk slidData = null;
						if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
						{
							if (shiftExistingLine)
							{
								slidData = m_rd.mudyb(series.muajx[drawDataIndex].mtwzb, shift);
								series.mualf(drawDataIndex, shift);
							}
							else
							{
								// For mtskj lines wider than 1, the third mtqhv argument is false
								// while data breaking is enabled; in every other case it is true.
								if (global::jjkna.mtskj == series.m_lineStyle.mtwja && series.m_lineStyle.m_dWidth > 1.0)
								{
									slidData = m_rd.mtqhv(series.muajx[drawDataIndex].mtwzb, shift, !series.m_dataBreaking.m_bEnabled);
								}
								else
								{
									slidData = m_rd.mtqhv(series.muajx[drawDataIndex].mtwzb, shift, true);
								}
								series.mualf(drawDataIndex, shift);
							}

							if (null != slidData)
							{
								series.muajx[drawDataIndex].mtwyz(slidData);
							}
						}
						else
						{
							// The sweep edge is kept only for solid lines in sweeping mode with
							// more than one segment.
							bool keepSweepEdge = LinePattern.Solid == series.m_lineStyle.m_enumPattern && XAxisScrollMode.Sweeping == xAxis.m_enumScrollMode && segmentCount > 1;
							global::jjksk firstData = null;
							if (series.muajx[drawDataIndex].mtwzb.Count > 1)
							{
								// In non-scrolling modes more than one stored entry is merged into
								// one and the store refilled with the result.
								slidData = m_rd.mtqhv(series.muajx[drawDataIndex].mtwzb, false, true);
								series.muajx[drawDataIndex].mtwzb.Clear();
								if (slidData != null)
								{
									series.muajx[drawDataIndex].mtwyz(slidData);
								}
							}
							if (series.muajx[drawDataIndex].mtwzb.Count > 0)
							{
								firstData = series.muajx[drawDataIndex].mtwzb[0];
							}
							// When mudys accepts the first entry, muakk is released through mtqit
							// and cleared instead of rebuilt by mudyt.
							if (keepSweepEdge && m_rd.mudys(firstData))
							{
								keepSweepEdge = false;
								if (series.muakk != null)
								{
									m_rd.mtqit(ref series.muakk);
									series.muakk = null;
								}
							}
							if (keepSweepEdge && series.muajx[drawDataIndex].mtwzb.Count > 0)
							{
								series.muakk = m_rd.mudyt(series.muakk, firstData, true, out series.muacv);
							}
						}
					}
					else
					{
						// Layer 1 merges its whole list, sliding by shift only in scrolling mode,
						// and appends the result.
						global::jjksk slidBackground = null;
						if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
						{
							slidBackground = m_rd.mtqhv(series.muajy, shift, true);
						}
						else
						{
							slidBackground = m_rd.mtqhv(series.muajy, false, true);
						}
						if (slidBackground != null)
						{
							series.muajy.Add(slidBackground);
						}
					}
				}
				series.muajz = null;
				// Stored for the next call's comparison with xMax.
				series.muajn = xMax;
			}

			//Points
			if (series.m_bPointsVisible)
			{
				bool useBitmapCache = false;
				bool shiftExistingPoints = false;
				int previousPointIndex = series.muajp;
				previousX = series.muajm;
				float previousPointsPadding = series.muakg;
				bool pointsChanged = false;
				bool shiftedOnly = false;
				if ((0 == layer && renewLayer0) || (1 == layer && renewLayer1))
				{
					wjugv colorData = new wjugv();
					PointFloat[] pointPositions;
					int pointsRefreshMode = 0;
					if (0 == layer)
					{
						if (0 == series.muakb[drawDataIndex].mtwzb.Count)
						{
							pointsRefreshMode = 1;
						}
					}
					else if (0 == series.muakc.Count)
					{
						// Layer 1 uses refresh mode 3 for points, not the 2 used by the line and
						// the error bars.
						pointsRefreshMode = 3;
					}

					pointPositions = series.mtzzr(xMin, xMax, mturc, m_viewXY.m_iMarginLeft,
						m_viewXY.m_iMarginRight, layer, rangeParameter, pointsRefreshMode,
						pixelOffset, out colorData.mtqng);
					// mtzzr may change the draw data index, so it is read again before the point
					// store is used.
					drawDataIndex = series.mtzzx();
					pointsChanged = !(series.muajp == previousPointIndex);
					if (series is FreeformPointLineSeries)
					{
						pointsChanged = true;
					}
					// The bitmap cache is used only with no scroll mode and the LotsOfPixels
					// optimization.
					if (XAxisScrollMode.None == xAxis.m_enumScrollMode)
					{
						useBitmapCache = series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels;
					}
					if (pointsChanged)
					{
						// Points compute their own scroll shift only when the line is hidden;
						// otherwise the shift from the line section stays in effect.
						if (xAxis.mudct && double.MinValue != previousX && !series.m_bLineVisible && XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
						{
							shift = xAxis.mtyav(previousX, false, null) - previousPointsPadding; //Add number of pixels scrolled.
							if (series.m_bScrollModeShiftPixelRounding)
							{
								shift = mtvrx(series, shift);
							}
						}
						PointColoringTarget coloringTarget = PointColoringTarget.Off;
						if (series is IPerPointColoredSeries)
						{
							coloringTarget = (series as IPerPointColoredSeries).PointColoringTaget;
						}
						if (null != pointPositions)
						{
							if (Shape.Bitmap == series.m_pointStyle.m_enumShape)
							{
								// A bitmap shape rebuilds mtqro through mtqig when it is negative
								// or mtrqc returns true for it.
								if (0 > series.m_pointStyle.mtqro || m_rd.mtrqc(series.m_pointStyle.mtqro))
								{
									series.m_pointStyle.mtqro = m_rd.mtqig(series.m_pointStyle.mtubm, series.m_pointStyle.m_iBitmapAlphaLevel);
								}
							}

							global::jjksk.mttrk(ref series.muaka);
							bool highQuality = series.m_pointsOptimization == PointsRenderOptimization.Pixels ||
								(series.m_pointsOptimization == PointsRenderOptimization.LotsOfPixels && XAxisScrollMode.None != xAxis.m_enumScrollMode);

							if (series.IsHighlighted())
							{
								ColorRD primaryColor = series.m_pointStyle.mtubx;
								ColorRD secondaryColor = series.m_pointStyle.mtuby;
								ColorRD tertiaryColor = series.m_pointStyle.mtwnz;
								series.mtups = true;
								ColorRD highlightColor;
								if (Highlight.Blink == series.m_mouseHighlight)
								{
									mtuqz++;
									highlightColor = mtuqh;
								}
								else
								{
									highlightColor = global::jjkrh.mttis(DefaultColors.mtujj);
								}
								primaryColor = series.m_pointStyle.mtubx.mtssg(highlightColor, 50.0);
								secondaryColor = series.m_pointStyle.mtuby.mtssg(highlightColor, 50.0);
								tertiaryColor = series.m_pointStyle.mtwnz.mtssg(highlightColor, 50.0);
								if (PointColoringTarget.Off != coloringTarget)
								{
									colorData.mtwgr = highlightColor.mtssf();
									// Point colors are blended with the highlight color at 50;
									// above 100000 entries this runs through Parallel.For with
									// colorData.mtwgs as the body, else sequentially.
									if (100000 < colorData.mtqng.Length)
									{
										Parallel.For(0, colorData.mtqng.Length, global::jjkim.mtpwk, colorData.mtwgs);
									}
									else
									{
										for (int colorIndex = 0; colorIndex < colorData.mtqng.Length; colorIndex++)
										{
											colorData.mtqng[colorIndex] = global::jjkrh.mttln(colorData.mtqng[colorIndex], colorData.mtwgr, 50.0);
										}
									}
								}
								// A copy of the point style made by mttlf carries the blended
								// colors, so series.m_pointStyle itself is not changed.
								global::jjkok pointStyle = global::jjkrh.mttlf(series.m_pointStyle);
								pointStyle.mtsrl = primaryColor.mtssf();
								pointStyle.mtsrm = secondaryColor.mtssf();
								pointStyle.mtsrn = tertiaryColor.mtssf();
								m_rd.mttdy(ref series.muaka, pointPositions, pointStyle, !series.m_bUserInteraction, highQuality, colorData.mtqng, coloringTarget);
							}
							else
							{
								series.mtups = false;
								if (useBitmapCache)
								{
									RectangleRD bitmapArea;
									if (0 == layer)
									{
										bitmapArea = RectangleRD.mtsnm(xAxis.mudcp, m_viewXY.mtxxn);
									}
									else
									{
										bitmapArea = RectangleRD.mtsnm(xAxis.mudcq, m_viewXY.mtxxn);
									}

									// The area from mtsnm grows by one in width and height before
									// the points are rendered; muakp keeps the width as an int.
									bitmapArea.Width += 1.0f;
									bitmapArea.Height += 1.0f;
									series.muako = m_rd.muefh(pointPositions, layer, bitmapArea);
									global::jjkrh.mttkn(this, ref series.muaki);
									series.muaki = m_rd.mtqig(series.muako, series.m_pointStyle.mtubx, bitmapArea);
									series.muakp = (int)bitmapArea.Width;
								}
								else
								{
									m_rd.mttdy(ref series.muaka, pointPositions, global::jjkrh.mttlf(series.m_pointStyle), !series.m_bUserInteraction, highQuality, colorData.mtqng, coloringTarget);
								}
							}
						}
					}
					else if (xAxis.mudct)
					{
						// Points that did not change get their saved padding back.
						series.muakg = previousPointsPadding;
					}
				}
				else if (xAxis.mudct)
				{
					if (!series.m_bLineVisible && XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
					{
						// Without renewal and with the line hidden, the padding grows by the
						// unrounded shift between the old and new visible minimum, and shiftedOnly
						// marks this case.
						shift = xAxis.mtyav(series.m_stat.VisibleXMin, false, null) - xAxis.mtyav(xMin, false, null);
						series.muakg += shift;
						if (series.m_bScrollModeShiftPixelRounding)
						{
							shift = mtvrx(series, shift);
						}
						shiftedOnly = true;
					}
					shiftExistingPoints = true;
					shiftNeeded = true;
				}

				if (shiftNeeded && xAxis.mudct && !series.m_bLineVisible && XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
				{
					// The shift becomes the difference between the last and the new xMax for the
					// points; here it passes through mtvrx without checking
					// m_bScrollModeShiftPixelRounding.
					shift = xAxis.mtyav(series.muajo, false, null) - xAxis.mtyav(xMax, false, null);
					if (shiftedOnly)
					{
						series.muakh = pixelOffset;
					}
					shift = mtvrx(series, shift);
				}

				// Runs only while muaki is negative; the points built into muaka are added to the
				// store first, then the store is slid or merged.
				if ((pointsChanged || shiftNeeded) && 0 > series.muaki)
				{
					if (0 == layer)
					{
						global::jjksk slidPoints = null;
						if (null != series.muaka)
						{
							series.muakb[drawDataIndex].mtwyz(series.muaka);
						}
						if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
						{
							if (shiftExistingPoints)
							{
								slidPoints = m_rd.mudyb(series.muakb[drawDataIndex].mtwzb, shift);
							}
							else
							{
								slidPoints = m_rd.mtqhv(series.muakb[drawDataIndex].mtwzb, shift, true);
							}
						}
						else
						{
							slidPoints = m_rd.mtqhv(series.muakb[drawDataIndex].mtwzb, false, true);
						}
						if (null != slidPoints)
						{
							series.muakb[drawDataIndex].mtwyz(slidPoints);
						}
					}
					else
					{
						if (null != series.muaka)
						{
							series.muakc.Add(series.muaka);
						}
						global::jjksk slidBackgroundPoints = null;
						if (XAxisScrollMode.Scrolling == xAxis.m_enumScrollMode)
						{
							slidBackgroundPoints = m_rd.mtqhv(series.muakc, shift, true);
						}
						else
						{
							slidBackgroundPoints = m_rd.mtqhv(series.muakc, false, true);
						}
						if (null != slidBackgroundPoints)
						{
							series.muakc.Add(slidBackgroundPoints);
						}
					}
					series.muaka = null;
				}
				// Stored for the next call's comparison with xMax.
				series.muajo = xMax;
			}

			// Written last, so the next call can compare it with its own xMin.
			series.m_stat.VisibleXMin = xMin;
		}

		/// <summary>
		/// Resolves the X axis from m_iAssignXAxisIndex when it is not yet set and the index is
		/// inside the list, then works only when the series is visible and on the given xAxis. It
		/// returns on a zero muapd, throws ChartException when mtybr or mtybs fails, and finally
		/// calls mtvsb.
		/// </summary>
		private void mtvrl(StockSeries series, int layer, AxisX xAxis, double xMin, double xMax, double rangeParameter, int index)
		{
			if (!series.muant(m_viewXY))
			{
				series.muegn(m_viewXY);
			}
			if (null == series.mtwmv && series.m_iAssignXAxisIndex >= 0)
			{
				if (series.m_iAssignXAxisIndex < (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0))
				{
					series.mtwmv = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
				}
			}
			if (!series.m_bVisible || series.mtwmv != xAxis)
			{
				return;
			}

			if (0 == series.muapd)
			{
				return;
			}
			if (!m_viewXY.mtybr(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(85250), false);
			}
			if (!m_viewXY.mtybs(series))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(85316), false);
			}
			// In the Layered layout the index is forced to 0 before the negative check, so a
			// missing Y axis does not return here; the null check on mtwmw below ends the update
			// in that case.
			int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.mtwmw) : -1;
			//Y axes layout
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			if (YAxesLayout.Layered == yAxesLayout)
			{
				yAxisIndex = 0;
			}
			if (yAxisIndex < 0)
			{
				return;
			}

			// The muajw flag is reset and re-evaluated in every call; a set flag skips the update.
			series.muajw = false;
			series.muaob(ref series.muajw);
			if (!series.m_bVisible || null == series.mtwmw || series.muajw)
			{
				return;
			}
			mtvsb(series, xMin, xMax, layer, rangeParameter);
		}
	}
}
