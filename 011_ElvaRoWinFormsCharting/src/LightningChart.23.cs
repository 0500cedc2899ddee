/*
 * Renders a list of high-low series for one draw pass of an X axis through the render device m_rd.
 * It first scans every series' palette to size a shared multi-color line effect. Then, for each
 * visible or forced-hidden series, it chooses a clip rectangle and hands the series' fill, line
 * and point buffer lists to m_rd in a fixed order: low fill, high fill, low line, high line, low
 * points, high points. Pass 0 reads the buffer set chosen by bdplj and branches on the X axis
 * scroll mode. Any other pass uses flat buffer lists. Both passes end each series with qbuhh.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;


using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingViews;

using System.Collections;
using System.Xml.Serialization;
using System.Linq;
using System.CodeDom;
using System.Linq.Expressions;
using System.ComponentModel.Design.Serialization;
using System.Windows.Media.TextFormatting;

using ElvaRo.RenderingEngine.LCGLE;



namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		#region Misc private methods

		/// <summary>
		/// drawPass picks the plot rectangle and the buffer layout, and it also indexes
		/// m_aHasPointsChangedSinceLastDrawdataUpdate, so it must be a valid index there.
		/// drawHidden also processes series whose m_bVisible is false. sweepPageCount only matters
		/// in Sweeping mode, where a value above 1 allows the cached low line path.
		/// </summary>
		private void qbuga(IList<ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase> seriesList, int drawPass, ElvaRo.WinForms.Charting.Axes.AxisX axisX, double rangeStart, double rangeEnd, bool drawHidden, int sweepPageCount)
		{
			// The value read here goes back to mcrjl at the end, the same call each series uses
			// for its own antialias flags. The device therefore leaves this method with the
			// setting it entered with.
			bool previousAntialias = m_rd.mcrfy();

			// Pass 0 clips to nvktx and every other pass clips to nvkty. This rectangle is also
			// the clip restored at the very end.
			RectangleRD plotRect;
			if (drawPass == 0)
				plotRect = axisX.nvktx;
			else
				plotRect = axisX.nvkty;
		
			// maxPaletteColors is the largest nvjhk count over all series, including series that
			// do not use a palette. The single effect created below is sized by it.
			int maxPaletteColors = 0;
			bool anyPalette = false;
			foreach (ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase paletteSeries in seriesList)
			{
				int stepCount = paletteSeries.m_palette.m_listSteps != null ? paletteSeries.m_palette.m_listSteps.Count : 0;
				// The palette is rebuilt by ysrip whenever its color list is missing or its count
				// differs from the step count. For example, 4 steps with 3 cached colors triggers
				// a rebuild.
				if (paletteSeries.m_palette.nvjhk == null || stepCount != paletteSeries.m_palette.nvjhk.Count)
					paletteSeries.m_palette.ysrip();
				if (maxPaletteColors < paletteSeries.m_palette.nvjhk.Count)
					maxPaletteColors = paletteSeries.m_palette.nvjhk.Count;

				// A palette only counts when the series enables it and has at least one step. An
				// empty step list leaves anyPalette false.
				anyPalette |= paletteSeries.m_bUsePalette && paletteSeries.m_palette != null && stepCount > 0;
			}
			if (anyPalette)
			{	
				m_rd.mcrhq( m_rd.mcrlg( EffectFlags.MultiColorLineEffect, new int[] { maxPaletteColors } ) );
				// When mcrho reports false after the effect is set, the method returns before any
				// series is processed or any state is reset.
				if (!m_rd.mcrho()) { return; }
				m_rd.mcrhp("ColorLines");
			}

			// With no axis layout object, Layered is assumed. Layered maps every series to Y axis
			// index 0, even when its axis is not in m_listYAxes.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			foreach (ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase series in seriesList)
			{
				if(series != null)
					series.ysrit(m_viewXY);
				if (series.m_bVisible || drawHidden)
				{
					// Series with no nvjga axis, or with nvkcm set, are skipped entirely,
					// including qbuhh. Axis indexes are repaired once through ysrit and then
					// validated; a failed check throws instead of drawing.
					if (series.nvjga != null && !series.nvkcm)
					{
						//Makes sure that the series axis index points are within bounds.
						if (!series.fofpu(m_viewXY))
							series.ysrit(m_viewXY);
						if (!m_viewXY.rovpr(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "YAxis", false);
						if(!m_viewXY.rovps(series))
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "XAxis", false);

						// In Stacked or Segmented layouts, an axis missing from m_listYAxes gives
						// -1, so the series is silently skipped.
						int yAxisIndex = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf(series.nvjga) : -1;
						if (yAxesLayout == YAxesLayout.Layered)
							yAxisIndex = 0;
						if (yAxisIndex >= 0)
						{
							bool antialias = series.m_bAntialias;
							bool antialiasHigh =  series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							bool antialiasLow = false;
							if (series.m_lineStyleLow != null)
								antialiasLow = series.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal;

							// The changed-points flag is cleared only for this pass's slot, so the
							// other pass still sees its own pending change.
							series.m_aHasPointsChangedSinceLastDrawdataUpdate[drawPass] = false;

							bool useDynamicBuffer = series.nvjyq;
							
							float segmentTop, segmentHeight;
							series.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
							RectangleRD clipRect = plotRect;
							// The segment rectangle only replaces the plot clip in Stacked or
							// Segmented layouts. In Layered layout, m_bLimitYToStackSegment has no
							// effect.
							if (series.m_bLimitYToStackSegment)
							{
								if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
								{
									RectangleRD segmentRect = new RectangleRD(plotRect.Left, segmentTop, plotRect.Width, segmentHeight);
									segmentRect.jowis(plotRect);
									clipRect = segmentRect;
								}
							}
							if (drawPass == 0)
							{
								// In pass 0, a scale break at index nvktz replaces any segment
								// clip with the break's rectangle. The index must fall inside
								// vumsz.
								if (axisX.ctlmg(drawPass) && axisX.nvktz >= 0 && axisX.nvktz < axisX.nvkuc.vumsz.Count)
								{
									tcxab breakInfo = axisX.nvkuc.vumsz[axisX.nvktz];
									RectangleRD breakRect = breakInfo.esqoo;
									// A continuous series extends the break rectangle by the gap
									// of the neighbouring break. With X=100, Width=50 and gap=10,
									// the width becomes 60. On a reversed axis X also moves to 90,
									// so the extension lies on the lower-X side.
									if (series.m_bContinuousOverScaleBreak && breakInfo.esqon >= 0)
									{
										float gap = (float)axisX.nvkuo[breakInfo.esqon].m_dGap;
										breakRect.Width += gap;
										if (axisX.m_bReversed)
											breakRect.X -= gap;
									}
									else
									{
										// Without continuation, a reversed axis trims half a pixel
										// from the width.
										if (axisX.m_bReversed)
											breakRect.Width -= 0.5f;
									}
									breakRect.jowis(plotRect);
									// This skips the series. Later series are still drawn, and
									// the antialias and clip resets at the end still run.
									if (breakRect.Width < 1)
										continue;
									clipRect = breakRect;
								}
							}
							// The clip is set before any buffer is handed to the device. It is
							// reset to plotRect only after the loop, so a later series with a
							// narrower clip does not inherit it.
							m_rd.mcroc(clipRect);
							// The palette set here through qbufx, mcrhj and mcrhk brackets only
							// the two fill buffers. mcrhn and mcrhm undo it before the lines and
							// points.
							if (series.m_bUsePalette && series.m_palette != null)
							{
								if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
								{
									qbufx(series.nvjga, series.m_palette);
								
									m_rd.mcrhj();
									m_rd.mcrhk(0);
								}
							}

							if (drawPass == 0)
							{
								tcwpc buffer = null;

								// bufferIndex selects one entry in each of the per-index lists
								// nvjya, nvjyc, nvjxw, nvjxy, nvjyi and nvjyk.
								int bufferIndex = series.bdplj();

								// Scrolling mode passes nvjyr to mcrgn or mcroy, even for an empty
								// list. Other modes create a buffer only when the list has items,
								// and they pass false.
								if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
								{
									if (useDynamicBuffer)
										buffer = m_rd.mcroy(series.nvjya[bufferIndex].mvwjx, series.nvjyr);
									else
										buffer = m_rd.mcrgn(series.nvjya[bufferIndex].mvwjx, series.nvjyr, true);
								}
								else if (series.nvjya[bufferIndex].mvwjx.Count > 0)
									buffer = m_rd.mcrgn(series.nvjya[bufferIndex].mvwjx, false, true);


								// Without nvkdy, no mask is built and nvkdz is cleared, so no
								// stale mask is left on the series.
								tcwpc clipMask = null;
								if (series.nvkdy != null)
									clipMask = qbuda(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
								else
									series.nvkdz = null;

								// Either stencil flag routes both fills through mcrgk/mcrim plus
								// qbuia instead of a direct mcrje.
								bool useStencil = series.nvjyv || series.nvjyu;

								if (buffer != null)
								{
									series.nvjya[bufferIndex].ewjtf(buffer);
									m_rd.mcrjl(antialias);

									object savedState = null;

									// ewjtf on the list entry happens before the buffer is used,
									// for both the direct and the stencil route.
									if (!useStencil)
										m_rd.mcrje(buffer);
									else
									{
										// For hidden series on a device where mcrpb holds, state
										// is saved with mcrjx and handed back to mcrod and mcrig
										// after qbuia.
										if (drawHidden && m_rd.mcrpb())
										{
											savedState = m_rd.mcrjx();
											m_rd.mcrjm();
										}										

										// The mask from qbuda is applied after the fill buffer via
										// mcrgj. qbuia receives false for the low fill and true
										// for the high fill.
										m_rd.mcrgk(oapeu, 0);
										m_rd.mcrim(buffer);
										if (clipMask != null)
											m_rd.mcrgj(clipMask);
										qbuia(series, false);
										if (drawHidden && m_rd.mcrpb())
											m_rd.mcrod(savedState);

										if (savedState != null)
											m_rd.mcrig(savedState);
									}

									buffer = null;
								}


								// The stencil state is reset with mcrid after each fill, so the
								// high fill starts from a clear state.
								if (useStencil)
								{
									m_rd.mcrid();
								}

								// Unlike the low fill, the high fill never uses the dynamic mcroy
								// path.
								if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < series.nvjyc.Count)
									buffer = m_rd.mcrgn(series.nvjyc[bufferIndex].mvwjx, series.nvjyr, true);
								else if (series.nvjyc.Count > 0)
									buffer = m_rd.mcrgn(series.nvjyc[bufferIndex].mvwjx, false, true);

								if (buffer != null)
								{
									series.nvjyc[bufferIndex].ewjtf(buffer);
									m_rd.mcrjl(antialias);

									object highSavedState = null;

									if (!useStencil)
										m_rd.mcrje(buffer);
									else
									{
										if (drawHidden && m_rd.mcrpb())
										{
											highSavedState = m_rd.mcrjx();
											m_rd.mcrjm();
										}

										m_rd.mcrgk(oapeu, 0);
										m_rd.mcrim(buffer);
										if (clipMask != null)
											m_rd.mcrgj(clipMask);
										qbuia(series, true);

										if (drawHidden && m_rd.mcrpb())
											m_rd.mcrod(highSavedState);
									}

									buffer = null;
								}

								// The palette is removed here, after both fills and before lines,
								// whether or not any fill buffer existed.
								if (series.m_bUsePalette && series.m_palette != null)
								{
									if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
									{
										m_rd.mcrhn();
										m_rd.mcrhm();
									}
								}


								if (useStencil)
								{
									m_rd.mcrid();
								}


								// The line section runs when either line is enabled and its list
								// at bufferIndex is non-empty. Inside, both the low and high lists
								// are processed, regardless of which flag triggered it.
								if (
										(series.m_bLineVisible && 0 < series.nvjxy.Count && 0 < series.nvjxy[bufferIndex].mvwjx.Count)
										|| (series.m_bLineVisibleLow && 0 < series.nvjxw.Count && 0 < series.nvjxw[bufferIndex].mvwjx.Count)
									)
								{
									// In scrolling mode the low line is handled before the high
									// line. The mask stencil uses oapjc and is set once before the
									// low line and cleared after the high line.
									if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
									{
										if (0 < series.nvjxw.Count)
										{
											if (useDynamicBuffer)
												buffer = m_rd.mcroy(series.nvjxw[bufferIndex].mvwjx, series.nvjyr);
											else
												buffer = m_rd.mcrgn(series.nvjxw[bufferIndex].mvwjx, series.nvjyr, true);

											if (clipMask != null)
											{
												m_rd.mcrgk(oapeu, 0);
												m_rd.mcrim(oapjc);
												m_rd.mcrgj(clipMask);
											}

											if (buffer != null)
											{
												series.nvjxw[bufferIndex].ewjtf(buffer);
												m_rd.mcrjl(antialiasLow);
												m_rd.mcrje(buffer);
												buffer = null;
											}
										}

										if (0 < series.nvjxy.Count)
										{
											if (useDynamicBuffer)
												buffer = m_rd.mcroy(series.nvjxy[bufferIndex].mvwjx, series.nvjyr);
											else
												buffer = m_rd.mcrgn(series.nvjxy[bufferIndex].mvwjx, series.nvjyr, true);

											if (buffer != null)
											{
												series.nvjxy[bufferIndex].ewjtf(buffer);
												m_rd.mcrjl(antialiasHigh);
												m_rd.mcrje(buffer);
											}
										}

										if (clipMask != null)
										{
											m_rd.mcrid();
										}
									}
									else
									{
										// Caching for the low line requires a solid pattern and
										// Sweeping mode with more than one page. firstBuffer is
										// always element 0 of the list, whichever buffer mcrgn
										// returned.
										bool useCache = series.m_lineStyle.m_enumPattern == LinePattern.Solid && (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping && sweepPageCount > 1);
										tcwpc firstBuffer = null;
										if (series.nvjxw != null && 0 < series.nvjxw.Count && 0 < series.nvjxw[bufferIndex].mvwjx.Count)
										{
											buffer = m_rd.mcrgn(series.nvjxw[bufferIndex].mvwjx, false, true);
											if (buffer != null)
												series.nvjxw[bufferIndex].ewjtf(buffer);
											firstBuffer = series.nvjxw[bufferIndex].mvwjx[0];
										}
										// When mcrkt(firstBuffer) holds, the old cache nvjye is
										// released first. mcrpe then runs whenever the list is
										// non-empty, so useCache ends up meaning only that nvjye
										// exists.
										if (useCache && firstBuffer != null)
										{
											if (m_rd.mcrkt(firstBuffer))
											{
												useCache = false;
												if (series.nvjye != null)
												{
													m_rd.mcrij(ref series.nvjye);
													series.nvjye = null;
												}
											}

											if (0 < series.nvjxw[bufferIndex].mvwjx.Count)
											{
												series.nvjye = m_rd.mcrpe(series.nvjye, firstBuffer, true, out series.nvkam);
												useCache = series.nvjye != null;
											}
										}


										// The mask stencil is applied after the caches are rebuilt
										// and before either line is drawn, then cleared after the
										// high line.
										if (clipMask != null)
										{
											m_rd.mcrgk(oapeu, 0);
											m_rd.mcrim(oapjc);
											m_rd.mcrgj(clipMask);
										}

										if (firstBuffer != null)
										{
											m_rd.mcrjl(antialiasLow);
											if (useCache)
												m_rd.mcrjj(series.nvjye, firstBuffer, series.nvkam);
											else
												m_rd.mcrje(firstBuffer);
										}

										buffer = null;
										firstBuffer = null;

										// The high line ignores the pattern and sweep checks and
										// always tries its own cache nvjyf. It shares nvkam with
										// the low line, so nvkam holds the value from the last
										// mcrpe call.
										if (bufferIndex < series.nvjxy.Count && 0 < series.nvjxy[bufferIndex].mvwjx.Count)
										{
											buffer = m_rd.mcrgn(series.nvjxy[bufferIndex].mvwjx, false, true);
											if (buffer != null)
												series.nvjxy[bufferIndex].ewjtf(buffer);
										}
										if(bufferIndex < series.nvjxy.Count && 0 < series.nvjxy[bufferIndex].mvwjx.Count)
											firstBuffer = series.nvjxy[bufferIndex].mvwjx[0];
										useCache = true;
										if (m_rd.mcrkt(firstBuffer))
										{
											useCache = false;
											if (series.nvjyf != null)
											{
												m_rd.mcrij(ref series.nvjyf);
												series.nvjyf = null;
											}
										}

										if (bufferIndex < series.nvjxy.Count && 0 < series.nvjxy[bufferIndex].mvwjx.Count)
										{
											series.nvjyf = m_rd.mcrpe(series.nvjyf, firstBuffer, true, out series.nvkam);
											useCache = series.nvjyf != null;
										}

										if (firstBuffer != null)
										{
											m_rd.mcrjl(antialiasHigh);
											if (useCache)
												m_rd.mcrjj(series.nvjyf, firstBuffer, series.nvkam);
											else
												m_rd.mcrje(firstBuffer);
										}

										if (clipMask != null)
										{
											m_rd.mcrid();
										}
									}
								}



								// Points only take the buffer list for a side whose flag is on.
								// Scrolling mode passes nvjys where the fills pass nvjyr.
								if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
								{
									tcwpc lowPoints = null;
									tcwpc highPoints = null;

									if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
									{
										if (useDynamicBuffer)
										{
											if (series.m_bPointsVisibleLow && 0 < series.nvjyi.Count)
												lowPoints = m_rd.mcroy(series.nvjyi[bufferIndex].mvwjx, series.nvjys);
											if(series.m_bPointsVisibleHigh && 0 < series.nvjyk.Count)
												highPoints = m_rd.mcroy(series.nvjyk[bufferIndex].mvwjx, series.nvjys);
										}
										else
										{
											if (series.m_bPointsVisibleLow && 0 < series.nvjyi.Count)
												lowPoints = m_rd.mcrgn(series.nvjyi[bufferIndex].mvwjx, series.nvjys, true);
											if (series.m_bPointsVisibleHigh && 0 < series.nvjyk.Count)
												highPoints = m_rd.mcrgn(series.nvjyk[bufferIndex].mvwjx, series.nvjys, true);
										}
									}
									else
									{
										if(series.m_bPointsVisibleLow && 0 < series.nvjyi.Count)
											lowPoints = m_rd.mcrgn(series.nvjyi[bufferIndex].mvwjx, false, true);
										if (series.m_bPointsVisibleHigh && 0 < series.nvjyk.Count)
											highPoints = m_rd.mcrgn(series.nvjyk[bufferIndex].mvwjx, false, true);
									}


									// Low points use m_pointStyleLow's antialias flag. High points
									// prefer m_pointStyleHigh and fall back to m_pointStyle. If
									// both are null, the last setting carries over.
									if(series.m_pointStyleLow != null)
										m_rd.mcrjl(series.m_pointStyleLow.m_bAntialiasing);

									if (clipMask != null)
									{
										m_rd.mcrgk(oapeu, 0);
										m_rd.mcrim(oapjc);
										m_rd.mcrgj(clipMask);
									}

									if(lowPoints != null)
									{
										series.nvjyi[bufferIndex].ewjtf(lowPoints);
										m_rd.mcrje(lowPoints);
									}
									
									if (series.m_pointStyleHigh != null)
										m_rd.mcrjl(series.m_pointStyleHigh.m_bAntialiasing);
									else if(series.m_pointStyle != null)
										m_rd.mcrjl(series.m_pointStyle.m_bAntialiasing);
									
									if (highPoints != null)
									{
										series.nvjyk[bufferIndex].ewjtf(highPoints);
										m_rd.mcrje(highPoints);
									}

									if (clipMask != null)
										m_rd.mcrid();
								}

								
								// fdmrp receives the mask even when it is null.
								tcwpc.fdmrp(clipMask);
							}
							else
							{
								// Any pass other than 0 works on flat lists instead of the
								// bufferIndex entries. It takes no account of scroll mode, scale
								// breaks or caches.
								tcwpc clipMask = null;
								
								if (series.nvkdy != null)
									clipMask = qbuda(series, rangeStart, rangeEnd, segmentTop, segmentHeight);
								else
									series.nvkdz = null;

								tcwpc buffer = null;
							
								// Each buffer returned by mcrgn is appended to the same list it
								// was built from.
								buffer = m_rd.mcrgn(series.nvjyb, false, true);
								if (buffer != null)
								{
									// Both fills always take the stencil route here, whatever
									// nvjyv and nvjyu say.
									series.nvjyb.Add( buffer );
									m_rd.mcrjl(antialias);
									
									m_rd.mcrgk(oapeu, 0);
									m_rd.mcrim(buffer);
									if (clipMask != null)
										m_rd.mcrgj(clipMask);
									qbuia(series, false);
								}
								
								buffer = m_rd.mcrgn(series.nvjyd, false, true);
								if (buffer != null)
								{
									series.nvjyd.Add( buffer );
									m_rd.mcrjl(antialias);

									m_rd.mcrgk(oapeu, 0);
									m_rd.mcrim(buffer);
									if (clipMask != null)
										m_rd.mcrgj(clipMask);
									qbuia(series, true);

								}

								if (series.m_bUsePalette && series.m_palette != null)
								{
									if ((series.m_palette.m_listSteps != null ? series.m_palette.m_listSteps.Count : 0) > 0)
									{
										m_rd.mcrhn();
										m_rd.mcrhm();
									}
								}


								// Unlike pass 0, mcrid runs here unconditionally, once after both
								// fills.
								m_rd.mcrid();

								// This mirrors pass 0, with nvjxx for the low line and nvjxz for
								// the high line, each with its own antialias flag.
								if (
									(series.m_bLineVisible && 0 < series.nvjxz.Count)
									|| (series.m_bLineVisibleLow && 0 < series.nvjxx.Count))
								{
									buffer = m_rd.mcrgn(series.nvjxx, false, true);
									if (clipMask != null)
									{
										m_rd.mcrgk(oapeu, 0);
										m_rd.mcrim(oapjc);
										m_rd.mcrgj(clipMask);
									}
									if (buffer != null)
									{
										series.nvjxx.Add(buffer);
										m_rd.mcrjl(antialiasLow);
										m_rd.mcrje(buffer);
									}

									buffer = m_rd.mcrgn(series.nvjxz, false, true);
									if (buffer != null)
									{
										series.nvjxz.Add(buffer);
										m_rd.mcrjl(antialiasHigh);
										m_rd.mcrje(buffer);
									}

									if (clipMask != null)
									{
										m_rd.mcrid();
									}
								}

								// The mask stencil is set once around both point lists, nvjyj for
								// low and nvjyl for high.
								if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
								{
									if (clipMask != null)
									{
										m_rd.mcrgk(oapeu, 0);
										m_rd.mcrim(oapjc);
										m_rd.mcrgj(clipMask);
									}

									buffer = m_rd.mcrgn(series.nvjyj, false, true);
									if (buffer != null)
									{
										series.nvjyj.Add( buffer );
										if (series.m_pointStyleLow != null)
											m_rd.mcrjl( series.m_pointStyleLow.m_bAntialiasing );
										m_rd.mcrje(buffer);
									}


									tcwpc highPointsBuffer = m_rd.mcrgn(series.nvjyl, false, true);
									if (highPointsBuffer != null)
									{
										series.nvjyl.Add(highPointsBuffer);
										if (series.m_pointStyleHigh != null)
											m_rd.mcrjl( series.m_pointStyleHigh.m_bAntialiasing );
										else if (series.m_pointStyle != null)
											m_rd.mcrjl( series.m_pointStyle.m_bAntialiasing );
										m_rd.mcrje(highPointsBuffer);
									}

									if (clipMask != null)
										m_rd.mcrid();
								}
								
								tcwpc.fdmrp(clipMask);
							}
							
							// qbuhh runs for every drawn series in either pass, after all its
							// buffers, with the same range and page values passed in.
							qbuhh(rangeStart, rangeEnd, series, drawPass, sweepPageCount);
						}
					}
				}
			}
	
			// If this method returns early, both of these resets are skipped. They also run after
			// a series skipped by a zero-width scale break.
			m_rd.mcrjl(previousAntialias);

			// The final clip returns to the pass's plot rectangle, undoing any segment or break
			// clip left by the last series.
			m_rd.mcroc( plotRect );
		}
		#endregion
	}
}
