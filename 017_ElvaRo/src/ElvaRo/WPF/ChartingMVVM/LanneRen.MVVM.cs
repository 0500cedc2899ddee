/*
 * Draws a list of high-low series through the render device m_rd for one pass over an X axis. A
 * first loop over every series sizes a single multi-color effect for the palettes. The second loop
 * handles each series in turn: it checks the series' axis binding, works out a clip rectangle, and
 * then uploads and draws its fill, line and point buffers. Pass 0 reads per-series buffer lists
 * indexed by mtzzx(), choosing the upload call by scroll mode. Other passes draw from flat lists
 * that receive the new buffer. The render device's antialias flag and clip are shared state, reset
 * at the end.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen : global::System.Windows.Controls.ContentControl, global::System.Windows.IWeakEventListener, global::ElvaRo.RenderingDefinitions.IChartNode, global::ElvaRo.RenderingDefinitions.IChartNodeInt, global::System.IDisposable
	{
		/// <summary>
		/// pass picks the axis rectangle and the drawing path (0 or any other value), drawInvisible
		/// lets hidden series draw, and sweepCount feeds the line-cache choice and mtvsu.
		/// </summary>
		private void DrawHighLowSeries(global::System.Collections.Generic.IList<global::ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase> seriesList, int pass, global::ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double rangeStart, double rangeEnd, bool drawInvisible, int sweepCount)
		{
			// The value read here is handed back to mtten at the end, after the per-series calls
			// have changed it.
			bool previousAntialias = m_rd.mttem();
			global::ElvaRo.RenderingDefinitions.RectangleRD axisArea;
			// Pass 0 draws into mudcp and any other pass into mudcq; this rectangle is also the
			// clip restored when the method finishes.
			if (pass == 0)
			{
				axisArea = axisX.mudcp;
			}
			else
			{
				axisArea = axisX.mudcq;
			}
			// First loop: one effect is set up for the whole list, so it must be sized for the
			// palette with the most colors.
			int maxPaletteColors = 0;
			bool usesPalette = false;
			global::ElvaRo.WPF.ChartingMVVM.Axes.YAxesLayout yAxesLayout;
			foreach (global::ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase paletteSeries in seriesList)
			{
				// stepCount is 0 when m_listSteps is null. mtxeh runs whenever mtxec is null or
				// its count differs from stepCount, and mtxec.Count is read after that call.
				int stepCount = (paletteSeries.m_palette.m_listSteps != null ? paletteSeries.m_palette.m_listSteps.Count : 0);
				if (paletteSeries.m_palette.mtxec == null || stepCount != paletteSeries.m_palette.mtxec.Count)
				{
					paletteSeries.m_palette.mtxeh();
				}
				// Keeps the largest count over all series, e.g. palettes with 3 and 5 colors give
				// 5, passed to mudvl as a one-element int array.
				if (maxPaletteColors < paletteSeries.m_palette.mtxec.Count)
				{
					maxPaletteColors = paletteSeries.m_palette.mtxec.Count;
				}
				// usesPalette becomes true once any series has m_bUsePalette set, a non-null
				// palette and at least one step.
				usesPalette|=(paletteSeries.m_bUsePalette && paletteSeries.m_palette != null && stepCount > 0);
			}
			if (usesPalette)
			{
				m_rd.mudvj(m_rd.mudvl(global::ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] {maxPaletteColors}));
				// If muebe reports false, the method returns here and no series in the list is
				// drawn.
				if(!m_rd.muebe())
				{
					return;
				}
				m_rd.mudvq(global::jjkxj.mudtt(85382));
			}
			// Layered is the default when the view has no axis layout object.
			yAxesLayout = global::ElvaRo.WPF.ChartingMVVM.Axes.YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			foreach (global::ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase series in seriesList)
			{
				if(series!=null)
				{
					// muegn runs for every series before the visibility test.
					series.muegn(m_viewXY);
				}
				if (series.m_bVisible || drawInvisible)
				{
					// Only series bound to a Y axis (mtwmw set) and with muajw false are drawn.
					if (series.mtwmw != null && !series.muajw)
					{
						// If muant reports false for the view, muegn is run a second time before
						// the axis checks.
						if (!series.muant(m_viewXY))
						{
							series.muegn(m_viewXY);
						}
						// Each failed axis check throws a ChartException of type
						// InvalidAxisIndexForSeries instead of skipping the series.
						if (!m_viewXY.mtybr(series))
						{
							throw new global::ElvaRo.WPF.ChartingMVVM.ChartException(this, global::ElvaRo.MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(85397), false);
						}
						if (!m_viewXY.mtybs(series))
						{
							throw new global::ElvaRo.WPF.ChartingMVVM.ChartException(this, global::ElvaRo.MessageType.InvalidAxisIndexForSeries, global::jjkxj.mudtt(85457), false);
						}
						// The index is -1 when the view has no Y-axis list or the series' axis is
						// not in it. Layered forces 0, so only non-layered layouts can skip a
						// series here.
						int yAxisIndex = (m_viewXY.m_listYAxes!=null?m_viewXY.m_listYAxes.IndexOf(series.mtwmw):-1);
						if (yAxesLayout == global::ElvaRo.WPF.ChartingMVVM.Axes.YAxesLayout.Layered)
						{
							yAxisIndex = 0;
						}
						if (yAxisIndex >= 0)
						{
							// The fills use m_bAntialias. Each line gets its own flag from its
							// style being Normal, and the low line's flag stays false when
							// m_lineStyleLow is null.
							bool antialias = series.m_bAntialias;
							bool highLineAntialias = (series.m_lineStyle.m_enumAntiAliasing == global::ElvaRo.LineAntialias.Normal);
							bool lowLineAntialias = false;
							if (series.m_lineStyleLow != null)
							{
								lowLineAntialias = (series.m_lineStyleLow.m_enumAntiAliasing == global::ElvaRo.LineAntialias.Normal);
							}
							// Only this pass's slot of the changed-points flags is cleared.
							series.m_aHasPointsChangedSinceLastDrawdataUpdate[pass] = false;
							bool alternateUpload = series.mtzza;
							float segmentTop;
							float segmentHeight;
							// Segment top and height serve both the stacked clip below and mtvoc's
							// clip mask.
							series.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
							global::ElvaRo.RenderingDefinitions.RectangleRD clipRect = axisArea;
							// The clip is narrowed to the axis segment only when the series asks
							// for it and the layout is Stacked or Segmented. The segment rectangle
							// spans the full axis width and is then passed through mtsnm with the
							// axis area.
							if (series.m_bLimitYToStackSegment)
							{
								if (yAxesLayout == global::ElvaRo.WPF.ChartingMVVM.Axes.YAxesLayout.Stacked || yAxesLayout == global::ElvaRo.WPF.ChartingMVVM.Axes.YAxesLayout.Segmented)
								{
									global::ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new global::ElvaRo.RenderingDefinitions.RectangleRD(axisArea.Left, segmentTop, axisArea.Width, segmentHeight);
									segmentRect.mtsnm(axisArea);
									clipRect=segmentRect;
								}
							}
							// Pass 0 on an axis where mudds(pass) holds, with mudcr a valid index
							// into mudcu.mtwxz, clips to that segment's area.
							if (pass == 0 && axisX.mudds(pass) && 0 <= axisX.mudcr && axisX.mudcr < axisX.mudcu.mtwxz.Count)
							{
								global::jjkut scaleBreakSegment = axisX.mudcu.mtwxz[axisX.mudcr];
								global::ElvaRo.RenderingDefinitions.RectangleRD segmentArea = scaleBreakSegment.mtwyo;
								// For continuous series the area is widened by the gap at mtwyn;
								// reversed axes also shift it left. For example, X=100, Width=50
								// and gap=10 give X=90, Width=60. Otherwise a reversed axis trims
								// 0.5 from the width.
								if (series.m_bContinuousOverScaleBreak && 0<=scaleBreakSegment.mtwyn)
								{
									float gap = (float)axisX.muddg[scaleBreakSegment.mtwyn].m_dGap;
									segmentArea.Width += gap;
									if (axisX.m_bReversed)
									{
										segmentArea.X -= gap;
									}
								}
								else if(axisX.m_bReversed)
								{
									segmentArea.Width -= 0.5f;
								}
								segmentArea.mtsnm(axisArea);
								// A segment under one unit wide ends the whole method, so later
								// series in the list are not drawn.
								if (segmentArea.Width < 1.0f)
								{
									return;
								}
								clipRect = segmentArea;
							}
							m_rd.mttdv(clipRect);
							// Per-series palette setup. mtvrj gets the Y axis and palette, then
							// mudvm and mudvo(0) run; mudvp/mudvn close this after the fills.
							if (series.m_bUsePalette && series.m_palette != null)
							{
								if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
								{
									mtvrj(series.mtwmw, series.m_palette);
									m_rd.mudvm();
									m_rd.mudvo(0);
								}
							}
							if (pass == 0)
							{
								global::jjksk buffer = null;
								// bufferIndex picks the entry used in every per-series list below
								// (mtzyk, mtzym, mtzyg, mtzyi, mtzys, mtzyu).
								int bufferIndex = series.mtzzx();
								// In Scrolling mode alternateUpload chooses mudyb over mtqhv, both
								// given mtzzb. Other modes upload with mtqhv(…, false, true), and
								// only when the list has items.
								if (axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.Axes.XAxisScrollMode.Scrolling)
								{
									if (alternateUpload)
									{
										buffer = m_rd.mudyb(series.mtzyk[bufferIndex].mtwzb, series.mtzzb);
									}
									else
									{
										buffer = m_rd.mtqhv(series.mtzyk[bufferIndex].mtwzb, series.mtzzb, true);
									}
								}
								else
								{
									if (series.mtzyk[bufferIndex].mtwzb.Count > 0)
									{
										buffer = m_rd.mtqhv(series.mtzyk[bufferIndex].mtwzb, false, true);
									}
								}
								// The clip mask comes from mtvoc when the series has clip areas,
								// otherwise muanm is cleared; the mask is released by jjksk.mtsbk
								// at the end of this branch.
								global::jjksk clipMask = null;
								if (series.m_aClipAreas != null)
								{
									clipMask = mtvoc(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
								}
								else
								{
									series.muanm = null;
								}
								// Without stencil the fill buffer is drawn directly with mttde.
								// With it, mttdh(mtuuc, 0), mttdg on the buffer and the optional
								// mask precede mtvtn, called with false for this first fill.
								bool useStencil = series.mtzzf || series.mtzze;
								if (buffer != null)
								{
									// The uploaded buffer is handed back to its list entry through
									// mtwyz.
									series.mtzyk[bufferIndex].mtwyz(buffer);
									m_rd.mtten(antialias);
									object savedState = null;
									if (!useStencil)
									{
										m_rd.mttde(buffer);
									}
									else
									{
										// When drawInvisible and mudzn both hold, the state from
										// mudyn is kept around mudvf and handed back to mudyo
										// after drawing.
										if (drawInvisible && m_rd.mudzn())
										{
											savedState = m_rd.mudyn();
											m_rd.mudvf();
										}
										m_rd.mttdh(mtuuc, 0);
										m_rd.mttdg(buffer);
										if (clipMask != null)
										{
											m_rd.mtteq(clipMask);
										}
										mtvtn(series, false);
										if (drawInvisible && m_rd.mudzn())
										{
											m_rd.mudyo(savedState);
										}
										if (savedState != null)
										{
											m_rd.mueaj(savedState);
										}
									}
									buffer = null;
								}
								// The stencil setup is closed with mttdk after each of the two
								// fills.
								if (useStencil)
								{
									m_rd.mttdk();
								}
								// The second fill comes from mtzym and goes through mtvtn with
								// true. In Scrolling mode it uses mtzzb whenever mtzym has
								// entries.
								if (axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.Axes.XAxisScrollMode.Scrolling && 0 < series.mtzym.Count)
								{
									buffer = m_rd.mtqhv(series.mtzym[bufferIndex].mtwzb, series.mtzzb, true);
								}
								else
								{
									if (series.mtzym.Count > 0)
									{
										buffer = m_rd.mtqhv(series.mtzym[bufferIndex].mtwzb, false, true);
									}
								}
								if (buffer != null)
								{
									series.mtzym[bufferIndex].mtwyz(buffer);
									m_rd.mtten(antialias);
									object savedStateHigh = null;
									if (!useStencil)
									{
										m_rd.mttde(buffer);
									}
									else
									{
										if (drawInvisible && m_rd.mudzn())
										{
											savedStateHigh = m_rd.mudyn();
											m_rd.mudvf();
										}
										m_rd.mttdh(mtuuc, 0);
										m_rd.mttdg(buffer);
										if (clipMask != null)
										{
											m_rd.mtteq(clipMask);
										}
										mtvtn(series, true);
										if (drawInvisible && m_rd.mudzn())
										{
											m_rd.mudyo(savedStateHigh);
										}
									}
									buffer = null;
								}
								// The palette effect ends after both fills, so lines and points
								// are drawn without it.
								if (series.m_bUsePalette && series.m_palette != null)
								{
									if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
									{
										m_rd.mudvp();
										m_rd.mudvn();
									}
								}
								if (useStencil)
								{
									m_rd.mttdk();
								}
								// Lines are drawn when either the high or the low line is visible
								// and has buffers at bufferIndex.
								if ((series.m_bLineVisible && 0 < series.mtzyi.Count && 0 < series.mtzyi[bufferIndex].mtwzb.Count) || (series.m_bLineVisibleLow && 0 < series.mtzyg.Count && 0 < series.mtzyg[bufferIndex].mtwzb.Count))
								{
									// In Scrolling mode the low line (mtzyg) is drawn before the
									// high line (mtzyi). The clip mask is set once with mtuyl
									// before both and closed with mttdk after both.
									if (axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.Axes.XAxisScrollMode.Scrolling)
									{
										if (0 < series.mtzyg.Count)
										{
											if (alternateUpload)
											{
												buffer = m_rd.mudyb(series.mtzyg[bufferIndex].mtwzb, series.mtzzb);
											}
											else
											{
												buffer = m_rd.mtqhv(series.mtzyg[bufferIndex].mtwzb, series.mtzzb, true);
											}
											if (clipMask != null)
											{
												m_rd.mttdh(mtuuc, 0);
												m_rd.mttdg(mtuyl);
												m_rd.mtteq(clipMask);
											}
											if (buffer != null)
											{
												series.mtzyg[bufferIndex].mtwyz(buffer);
												m_rd.mtten(lowLineAntialias);
												m_rd.mttde(buffer);
												buffer = null;
											}
										}
										if (0 < series.mtzyi.Count)
										{
											if (alternateUpload)
											{
												buffer = m_rd.mudyb(series.mtzyi[bufferIndex].mtwzb, series.mtzzb);
											}
											else
											{
												buffer = m_rd.mtqhv(series.mtzyi[bufferIndex].mtwzb, series.mtzzb, true);
											}
											if (buffer != null)
											{
												series.mtzyi[bufferIndex].mtwyz(buffer);
												m_rd.mtten(highLineAntialias);
												m_rd.mttde(buffer);
											}
										}
										if (clipMask != null)
										{
											m_rd.mttdk();
										}
									}
									else
									{
										// The line cache is tried for the low line only when the
										// high line style is Solid and the axis is Sweeping with
										// more than one sweep.
										bool useCachedLine = (series.m_lineStyle.m_enumPattern == global::ElvaRo.LinePattern.Solid && (axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.Axes.XAxisScrollMode.Sweeping && sweepCount > 1));
										global::jjksk lineBuffer = null;
										if (series.mtzyg != null && 0 < series.mtzyg.Count && 0 < series.mtzyg[bufferIndex].mtwzb.Count)
										{
											buffer = m_rd.mtqhv(series.mtzyg[bufferIndex].mtwzb, false, true);
											if (buffer != null)
											{
												series.mtzyg[bufferIndex].mtwyz(buffer);
											}
											// The first element of the list is what is drawn, not
											// the buffer just uploaded.
											lineBuffer = series.mtzyg[bufferIndex].mtwzb[0];
										}
										if (useCachedLine && lineBuffer != null)
										{
											// When mudys reports true, the cached object mtzyo is
											// released through mtqit and cleared. mudyt then
											// rebuilds or updates it, and the cache is used
											// exactly when mtzyo comes back non-null.
											if (m_rd.mudys(lineBuffer))
											{
												useCachedLine = false;
												if (series.mtzyo != null)
												{
													m_rd.mtqit(ref series.mtzyo);
													series.mtzyo = null;
												}
											}
											if (0 < series.mtzyg[bufferIndex].mtwzb.Count)
											{
												series.mtzyo = m_rd.mudyt(series.mtzyo, lineBuffer, true, out series.muacv);
												useCachedLine = (series.mtzyo != null);
											}
										}
										if (clipMask != null)
										{
											m_rd.mttdh(mtuuc, 0);
											m_rd.mttdg(mtuyl);
											m_rd.mtteq(clipMask);
										}
										if (lineBuffer != null)
										{
											m_rd.mtten(lowLineAntialias);
											// Cached lines are drawn with mtqij and muacv;
											// otherwise the buffer is drawn directly.
											if (useCachedLine)
											{
												m_rd.mtqij(series.mtzyo, lineBuffer, series.muacv);
											}
											else
											{
												m_rd.mttde(lineBuffer);
											}
										}
										buffer = null;
										lineBuffer = null;
										if (bufferIndex < series.mtzyi.Count && 0 < series.mtzyi[bufferIndex].mtwzb.Count)
										{
											buffer = m_rd.mtqhv(series.mtzyi[bufferIndex].mtwzb, false, true);
											if (buffer != null)
											{
												series.mtzyi[bufferIndex].mtwyz(buffer);
											}
										}
										if (bufferIndex < series.mtzyi.Count && 0 < series.mtzyi[bufferIndex].mtwzb.Count)
										{
											lineBuffer = series.mtzyi[bufferIndex].mtwzb[0];
										}
										// For the high line the cache is tried without the pattern
										// or sweep condition, using mtzyp and the same mudys/mudyt
										// steps.
										useCachedLine = true;
										if (m_rd.mudys(lineBuffer))
										{
											useCachedLine = false;
											if (series.mtzyp != null)
											{
												m_rd.mtqit(ref series.mtzyp);
												series.mtzyp = null;
											}
										}
										if (bufferIndex < series.mtzyi.Count && 0 < series.mtzyi[bufferIndex].mtwzb.Count)
										{
											series.mtzyp = m_rd.mudyt(series.mtzyp, lineBuffer, true, out series.muacv);
											useCachedLine = (series.mtzyp != null);
										}
										if (lineBuffer != null)
										{
											m_rd.mtten(highLineAntialias);
											if (useCachedLine)
											{
												m_rd.mtqij(series.mtzyp, lineBuffer, series.muacv);
											}
											else
											{
												m_rd.mttde(lineBuffer);
											}
										}
										if (clipMask != null)
										{
											m_rd.mttdk();
										}
									}
								}
								// Low points come from mtzys and high points from mtzyu, each only
								// when its flag is set and its list has entries. Low points take
								// their antialias from m_pointStyleLow; high points take it from
								// m_pointStyleHigh, falling back to m_pointStyle.
								if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
								{
									global::jjksk lowPointsBuffer = null;
									global::jjksk highPointsBuffer = null;
									if (axisX.m_enumScrollMode == global::ElvaRo.WPF.ChartingMVVM.Axes.XAxisScrollMode.Scrolling)
									{
										if (alternateUpload)
										{
											if (series.m_bPointsVisibleLow && 0 < series.mtzys.Count)
											{
												lowPointsBuffer = m_rd.mudyb(series.mtzys[bufferIndex].mtwzb, series.mtzzc);
											}
											if (series.m_bPointsVisibleHigh && 0 < series.mtzyu.Count)
											{
												highPointsBuffer = m_rd.mudyb(series.mtzyu[bufferIndex].mtwzb, series.mtzzc);
											}
										}
										else
										{
											if (series.m_bPointsVisibleLow && 0 < series.mtzys.Count)
											{
												lowPointsBuffer = m_rd.mtqhv(series.mtzys[bufferIndex].mtwzb, series.mtzzc, true);
											}
											if (series.m_bPointsVisibleHigh && 0 < series.mtzyu.Count)
											{
												highPointsBuffer = m_rd.mtqhv(series.mtzyu[bufferIndex].mtwzb, series.mtzzc, true);
											}
										}
									}
									else
									{
										if (series.m_bPointsVisibleLow && 0 < series.mtzys.Count)
										{
											lowPointsBuffer = m_rd.mtqhv(series.mtzys[bufferIndex].mtwzb, false, true);
										}
										if (series.m_bPointsVisibleHigh && 0 < series.mtzyu.Count)
										{
											highPointsBuffer = m_rd.mtqhv(series.mtzyu[bufferIndex].mtwzb, false, true);
										}
									}
									if (series.m_pointStyleLow != null)
									{
										m_rd.mtten(series.m_pointStyleLow.m_bAntialiasing);
									}
									if (clipMask != null)
									{
										m_rd.mttdh(mtuuc, 0);
										m_rd.mttdg(mtuyl);
										m_rd.mtteq(clipMask);
									}
									if (lowPointsBuffer != null)
									{
										series.mtzys[bufferIndex].mtwyz(lowPointsBuffer);
										m_rd.mttde(lowPointsBuffer);
									}
									if (series.m_pointStyleHigh != null)
									{
										m_rd.mtten(series.m_pointStyleHigh.m_bAntialiasing);
									}
									else if (series.m_pointStyle != null)
									{
										m_rd.mtten(series.m_pointStyle.m_bAntialiasing);
									}
									if (highPointsBuffer != null)
									{
										series.mtzyu[bufferIndex].mtwyz(highPointsBuffer);
										m_rd.mttde(highPointsBuffer);
									}
									if (clipMask != null)
									{
										m_rd.mttdk();
									}
								}
								// The pass-0 clip mask is released whether or not it was used.
								global::jjksk.mtsbk(clipMask);
							}
							else
							{
								// Passes other than 0 use the flat lists mtzyl, mtzyn, mtzyh,
								// mtzyj, mtzyt and mtzyv. Each uploaded buffer is appended to the
								// same list it came from.
								global::jjksk overlayClipMask = null;
								if (series.m_aClipAreas != null)
								{
									overlayClipMask = mtvoc(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
								}
								else
								{
									series.muanm = null;
								}
								global::jjksk drawBuffer = null;
								// Both fills here always take the stencil route through mtvtn:
								// false for the first, true for the second.
								drawBuffer = m_rd.mtqhv(series.mtzyl, false, true);
								if (drawBuffer != null)
								{
									series.mtzyl.Add(drawBuffer);
									m_rd.mtten(antialias);
									m_rd.mttdh(mtuuc, 0);
									m_rd.mttdg(drawBuffer);
									if (overlayClipMask != null)
									{
										m_rd.mtteq(overlayClipMask);
									}
									mtvtn(series, false);
								}
								drawBuffer = m_rd.mtqhv(series.mtzyn, false, true);
								if (drawBuffer != null)
								{
									series.mtzyn.Add(drawBuffer);
									m_rd.mtten(antialias);
									m_rd.mttdh(mtuuc, 0);
									m_rd.mttdg(drawBuffer);
									if (overlayClipMask != null)
									{
										m_rd.mtteq(overlayClipMask);
									}
									mtvtn(series, true);
								}
								if (series.m_bUsePalette && series.m_palette != null)
								{
									if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
									{
										m_rd.mudvp();
										m_rd.mudvn();
									}
								}
								// Unlike pass 0, mttdk runs once after both fills, whether or not
								// either buffer was uploaded.
								m_rd.mttdk();
								// The low line is drawn before the high line under one optional
								// clip-mask setup, closed by mttdk.
								if ((series.m_bLineVisible && 0 < series.mtzyj.Count) || (series.m_bLineVisibleLow && 0 < series.mtzyh.Count))
								{
									drawBuffer = m_rd.mtqhv(series.mtzyh, false, true);
									if (overlayClipMask != null)
									{
										m_rd.mttdh(mtuuc, 0);
										m_rd.mttdg(mtuyl);
										m_rd.mtteq(overlayClipMask);
									}
									if (drawBuffer != null)
									{
										series.mtzyh.Add(drawBuffer);
										m_rd.mtten(lowLineAntialias);
										m_rd.mttde(drawBuffer);
									}
									drawBuffer = m_rd.mtqhv(series.mtzyj, false, true);
									if (drawBuffer != null)
									{
										series.mtzyj.Add(drawBuffer);
										m_rd.mtten(highLineAntialias);
										m_rd.mttde(drawBuffer);
									}
									if (overlayClipMask != null)
									{
										m_rd.mttdk();
									}
								}
								// Point antialias follows the same rules as in pass 0.
								if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
								{
									if (overlayClipMask != null)
									{
										m_rd.mttdh(mtuuc, 0);
										m_rd.mttdg(mtuyl);
										m_rd.mtteq(overlayClipMask);
									}
									drawBuffer = m_rd.mtqhv(series.mtzyt, false, true);
									if (drawBuffer != null)
									{
										series.mtzyt.Add(drawBuffer);
										if (series.m_pointStyleLow != null)
										{
											m_rd.mtten(series.m_pointStyleLow.m_bAntialiasing);
										}
										m_rd.mttde(drawBuffer);
									}
									global::jjksk highPoints = m_rd.mtqhv(series.mtzyv, false, true);
									if (highPoints != null)
									{
										series.mtzyv.Add(highPoints);
										if (series.m_pointStyleHigh != null)
										{
											m_rd.mtten(series.m_pointStyleHigh.m_bAntialiasing);
										}
										else if (series.m_pointStyle != null)
										{
											m_rd.mtten(series.m_pointStyle.m_bAntialiasing);
										}
										m_rd.mttde(highPoints);
									}
									if (overlayClipMask != null)
									{
										m_rd.mttdk();
									}
								}
								global::jjksk.mtsbk(overlayClipMask);
							}
							// mtvsu runs after each drawn series with the range, pass and sweep
							// count.
							mtvsu(rangeStart, rangeEnd, series, pass, sweepCount);
						}
					}
				}
			}
			// Restores the antialias flag read at the start and resets the clip to the axis
			// rectangle.
			m_rd.mtten(previousAntialias);
			m_rd.mttdv(axisArea);
		}
	}
}
