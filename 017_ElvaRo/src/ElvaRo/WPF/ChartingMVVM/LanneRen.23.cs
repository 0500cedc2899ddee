/*
 * Draws the intensity series and line series bound to one X axis of m_viewXY into one of two
 * buffers, chosen by bufferIndex 0 or 1. DrawIntensitySeries checks that something is visible and
 * sizes a shared color effect from the largest palette. For each series on the axis it then sets
 * the viewport, stencils and clipping, rebuilds draw data when flagged, and picks a triangulation
 * mode from fill style and contour type. It then draws the fill, any highlight passes, the
 * wireframe, contour lines with labels and the mouse hit area. DrawAdditiveStencils,
 * DrawSubtractiveStencils and DrawIntensityData are its helpers, and DrawLineSeries filters line
 * series before handing them to mtvrd.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Represents the most important component - a control for viewing 2D/3D charts.
	/// </summary>
	public sealed partial class LanneRen : ContentControl,
											IWeakEventListener,
											IChartNode,
											IChartNodeInt,
											IDisposable
	{
		#region Methods (Drawing)

		/// <summary>
		/// Renders every intensity series whose X axis is axisX into buffer bufferIndex. minX and
		/// maxX feed the clip stencil and the draw-data rebuild; detailLevel and layerIndex are not
		/// read here. With freeDrawData set, the visibility scan calls FreeDrawData(false) and
		/// muatd on the first visible series it meets and then stops, so later series in the list
		/// are not freed by it.
		/// </summary>
		private void DrawIntensitySeries(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double minX, double maxX, int bufferIndex, double detailLevel, int layerIndex, bool forceUpdate, bool freeDrawData = false)
		{
			// Returns at once when entry 8 of _featureNumbers is zero.
			if (_featureNumbers[8] == 0) { return; }

			if (m_rd == null) { return; }
			if (m_viewXY == null) { return; }
			// Only 0 and 1 are accepted because per-series arrays such as mtzrs are indexed by
			// bufferIndex; any other value returns before any render state is touched.
			if (bufferIndex < 0 || 1 < bufferIndex) { return; }


			System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase> _listIntSeries = m_viewXY.GetIntensitySeriesOfAxisX(axisX);
			// Returning here and after the visibility scan leaves stencil and effect state
			// unchanged, so the reset at the end of the method is not needed in these cases.
			if (_listIntSeries.Count < 1) { return; }


			bool _bExistVisible = false;
			foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intSeries in _listIntSeries)
			{
				if (intSeries.m_bVisible)
				{
					if (freeDrawData)
					{
						intSeries.FreeDrawData(false);
						intSeries.muatd();
					}

					_bExistVisible = true;
					break;
				}
			}
			if (!_bExistVisible) { return; }


			// Scans visible series that have a non-empty palette step list, keeping the largest
			// step count, calling muegn with the view on each, and noting whether any reports
			// muaeg. Example: palettes of 5, 12 and 8 steps leave 12.
			int _iMaxColorsPerAllPaletteSteps = 0;
			bool _bOneOfSeriesIntHasTransColors = false;
			foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intSeries in _listIntSeries)
			{
				if (intSeries.m_bVisible)
				{
					if (intSeries.m_palette != null)
					{
						if (intSeries.m_palette.m_listSteps != null)
						{
							int _iColorsInPalette = intSeries.m_palette.m_listSteps.Count;
							if (0 < _iColorsInPalette)
							{
								if (_iColorsInPalette > _iMaxColorsPerAllPaletteSteps)
								{
									_iMaxColorsPerAllPaletteSteps = _iColorsInPalette;
								}

								if (intSeries != null)
								{
									intSeries.muegn(m_viewXY);
								}

								if (intSeries.muaeg())
								{
									_bOneOfSeriesIntHasTransColors = true;
								}
							}
						}
					}
				}
			}

			object _efIntensityColors2D;

			// A single color effect sized by the largest step count is requested only when some
			// series reports muaeg, so one effect serves every series in this call; otherwise it
			// stays null. With the example above it is created for 12 colors.
			if (_bOneOfSeriesIntHasTransColors)
			{
				_efIntensityColors2D = m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D, new int[] { _iMaxColorsPerAllPaletteSteps });
			}
			else {
				_efIntensityColors2D = null;
			}


			bool _bAnyColorStepIsChanged = false;
			bool _bClipZAxis_NotCurrentSurface = false;
			// The viewport read here is the base for every series; a per-series segment viewport
			// is derived from it and never written back.
			var _rtViewPort = m_rd.mttdu();
			// Layered is the fallback when the view has no axis layout object; only Stacked and
			// Segmented narrow the viewport below.
			YAxesLayout _YAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				_YAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}

			// mtuyl is created on the first call and kept in the field, so later calls reuse it
			// for the plain stencil drawn when clipping or labels need one.
			if (mtuyl == null)
			{
				m_rd.mttdq(m_viewXY.mtxxn, 0, ElvaRo.RenderingDefinitions.ColorRD.White,
					ElvaRo.RenderingDefinitions.ColorRD.White, ref mtuyl);
			}

			// Draw each intensity series.
			foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intSeries in _listIntSeries)
			{
				if (!intSeries.m_intensityGridIsTooBig)
				{
					// An assigned Y index at or past the axis count is reset to 0 and stored on
					// the series, while a negative index makes the series skip. Example: with 2 Y
					// axes, index 3 becomes 0 and index -1 is skipped.
					int _iYAxesCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
					if (_iYAxesCount <= intSeries.m_iAssignYAxisIndex)
					{
						intSeries.m_iAssignYAxisIndex = 0;
					}

					if (0 > intSeries.m_iAssignYAxisIndex) { continue; }
					if (0 > intSeries.m_iAssignXAxisIndex) { continue; }

					// muaob receives the flag by reference; the series is drawn only if it is
					// visible and the flag is false after this call.
					intSeries.muaob(ref _bClipZAxis_NotCurrentSurface);

					if (intSeries.m_bVisible && !(_bClipZAxis_NotCurrentSurface))
					{
						#region Set color mapping effect using state info.

						// Series reporting muaeg bind the shared color effect and set
						// _bAnyColorStepIsChanged, which gates every effect parameter call below;
						// if muebe then returns false the series is skipped. Other series unbind
						// the effect with mudvj(null) and draw without those calls.
						if (intSeries.muaeg())
						{
							_bAnyColorStepIsChanged = true;
							m_rd.mudvj(_efIntensityColors2D);
							if (!m_rd.muebe())
							{
								continue;
							}
						}
						else {
							_bAnyColorStepIsChanged = false;
							m_rd.mudvj(null);
						}

						#endregion


						#region Get/Apply Target Axes

						// Axis objects are looked up from the assigned indexes only while the
						// cached mtwmw or mtwmv is null; a null X axis list or an index out of
						// range skips the series.
						if (intSeries.mtwmw == null)
						{
							if (0 > intSeries.m_iAssignYAxisIndex) { continue; }
							if (_iYAxesCount <= intSeries.m_iAssignYAxisIndex) { continue; }
							intSeries.mtwmw = m_viewXY.m_listYAxes[intSeries.m_iAssignYAxisIndex];
						}

						if (intSeries.mtwmv == null)
						{
							if (0 > intSeries.m_iAssignXAxisIndex) { continue; }
							if (m_viewXY.m_listXAxes != null ? (m_viewXY.m_listXAxes.Count <= intSeries.m_iAssignXAxisIndex) : true) { continue; }
							intSeries.mtwmv = m_viewXY.m_listXAxes[intSeries.m_iAssignXAxisIndex];
						}

						#endregion

						// Only series whose resolved X axis is the requested one are drawn in this
						// call.
						if (axisX == intSeries.mtwmv)
						{
							#region Viewport

							float _fSegmentTop;
							float _fSegmentHeight;

							intSeries.mtwmw.GetGraphSegmentTopAndHeight(out _fSegmentTop, out _fSegmentHeight);

							var _rtNewViewport = _rtViewPort;

							// With m_bLimitYToStackSegment under a Stacked or Segmented layout,
							// the viewport becomes the Y axis segment at the base viewport's left
							// and width, and mtsnm is then called with the base. Example: segment
							// top 100 and height 200 give a rectangle at Left,100 of viewport
							// width and height 200.
							if (intSeries.m_bLimitYToStackSegment)
							{
								if (_YAxesLayout == YAxesLayout.Stacked || _YAxesLayout == YAxesLayout.Segmented)
								{
									_rtNewViewport = new ElvaRo.RenderingDefinitions.RectangleRD(_rtViewPort.Left,
										_fSegmentTop, _rtViewPort.Width, _fSegmentHeight);
									_rtNewViewport.mtsnm(_rtViewPort);
								}
							}

							m_rd.mttdv(_rtNewViewport);

							#endregion


							m_rd.mttdh(mtuuc, 0);

							#region Stenciling

							// Stencil mode is set with jjkly.mtrbe for each drawn series; the
							// final line of the method sets it with jjkly.mtsft after all series.
							m_rd.mtter(global::jjklw.mtsca, global::jjkly.mtrbe);

							// The stencil is invalidated when this buffer's mtzrs flag is set or
							// an update is forced, before any stencil buffer is drawn.
							if (intSeries.mtzrs[bufferIndex] || forceUpdate)
							{
								intSeries.InvalidateStencil();
							}

							// _bExclArea becomes true only when DrawAdditiveStencils found at
							// least one non-empty buffer; it decides how subtractive stencils are
							// drawn and whether mtuyl is drawn before the clip stencil.
							bool _bExclArea = false;
							if (intSeries.m_intensitySeriesStencil != null
								&& intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData != null
								&& 0 < intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
							{
								_bExclArea = DrawAdditiveStencils(intSeries);
							}

							if (intSeries.m_intensitySeriesStencil != null
								&& intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData != null
								&& 0 < intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
							{
								DrawSubtractiveStencils(intSeries, _bExclArea);
							}
							#endregion


							#region Clipping

							// With clip areas, mtvoc builds a stencil from the X range and the
							// segment, which is passed to mtteq and then to jjksk.mtsbk; without
							// them muanm is cleared.
							if (intSeries.m_aClipAreas != null && intSeries.m_aClipAreas.Count > 0)
							{
								var _clipStencil2D = mtvoc(intSeries, minX, maxX, _fSegmentTop, _fSegmentHeight);

								if (!_bExclArea)
								{
									m_rd.mttdg(mtuyl);
								}
								m_rd.mtteq(_clipStencil2D);
								jjksk.mtsbk(_clipStencil2D);
							}
							else {
								intSeries.muanm = null;
							}

							#endregion


							#region Update draw data.

							bool _bWireframeOnly = false;

							// Forcing marks this buffer dirty, so the rebuild runs; it also runs
							// when both draw-data fields for the buffer are null (muaco and muace
							// for 0, muacp and muacf for 1). mtyqa gets the segment of the Y axis
							// looked up by index again.
							if (forceUpdate)
							{
								intSeries.mtzrs[bufferIndex] = true;
							}

							if (intSeries.mtzrs[bufferIndex]
							   || (bufferIndex == 0 && intSeries.muaco == null && intSeries.muace == null)
							   || (bufferIndex == 1 && intSeries.muacp == null && intSeries.muacf == null))
							{
								float _fSegmentTop2;
								float _fSegmentHeight2;
								m_viewXY.m_listYAxes[intSeries.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(out _fSegmentTop2, out _fSegmentHeight2);
								intSeries.mtyqa(minX, maxX, bufferIndex, _fSegmentTop2, _fSegmentHeight2);
							}
							#endregion


							#region Draw

							// Pixel rendering applies only to an IntensityGridSeries with
							// m_bPixelRendering, so _intensityGrid is non-null whenever
							// _bRenderOnScreenBufferStencils is true.
							bool _bRenderOnScreenBufferStencils = false;
							ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries _intensityGrid = null;
							if (intSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
							{
								_intensityGrid = (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)intSeries;
								_bRenderOnScreenBufferStencils = _intensityGrid.m_bPixelRendering;
							}

							// With the color effect bound, mudvq is called and then muacd, the
							// contour line style's mtsnw and half of m_dFastContourZoneRange are
							// set, each keyed by a jjkxj.mudtt lookup. Example: a zone range of 10
							// sets 5.0f.
							if (_bAnyColorStepIsChanged)
							{
								m_rd.mudvq(global::jjkxj.mudtt(84169));
								m_rd.mudvr(global::jjkxj.mudtt(84185), jjkop.mtsua(intSeries.muacd));
								m_rd.mudvr(global::jjkxj.mudtt(84776), jjkop.mtsua(intSeries.m_contourLineStyle.mtsnw));
								m_rd.mudvr(global::jjkxj.mudtt(84793), (float)(intSeries.m_dFastContourZoneRange / 2.0));
							}

							// Cross triangulating adds a second pass, iteration 1, which
							// DrawIntensityData draws from the second set of draw data; pixel
							// rendering forces one pass. Example: cross triangulating on with
							// pixel rendering on gives one pass.
							int _iDrawIterations = 1;
							if (intSeries.m_bUseCrossTriangulating)
							{
								_iDrawIterations++;
							}
							if (intSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
							{
								_bRenderOnScreenBufferStencils = _intensityGrid.m_bPixelRendering;

								if (_bRenderOnScreenBufferStencils)
								{
									_iDrawIterations = 1;
								}
							}

							// The mode carries over between passes and is sent to m_rd as its int
							// value only while the color effect is bound.
							LanneRen.wjugp _eTriangulationMode = LanneRen.wjugp.mtwbk;

							bool _bSourcePtColoredWireframe = false;
							for (int iDraw = 0; iDraw < _iDrawIterations; iDraw++)
							{
								if (_bAnyColorStepIsChanged)
								{
									// mtvqw gets the palette and whether this is the second pass.
									mtvqw(intSeries.m_palette, iDraw == 1);
								}

								// In pixel rendering, Toned and FromSurfacePoints set
								// _bSourcePtColoredWireframe, which drops the mudvo(0) and mudvp
								// calls around the fill draw. TransparentWithWireFrame sets
								// wireframe-only, so no fill is drawn, and Paletted picks mtwcd
								// for a gradient palette, else mtwce. Fill colors muaan and muaao
								// are sent only for other styles.
								if (_bRenderOnScreenBufferStencils)
								{
									bool _bUseFillColors = true;

									// TONE MODE
									if (intSeries.m_fillStyle == IntensityFillStyle.Toned)
									{
										_bSourcePtColoredWireframe = true;
										_bUseFillColors = false;
									}
									else if (intSeries.m_fillStyle == IntensityFillStyle.TransparentWithWireFrame)
									{
										_bWireframeOnly = true;
										_bUseFillColors = false; // No need for fill colors
									}
									else if (intSeries.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
									{
										_bSourcePtColoredWireframe = true;
										_bUseFillColors = false;
									}
									else if (intSeries.m_fillStyle == IntensityFillStyle.Paletted)
									{
										if (intSeries.m_palette.m_type == PaletteType.Gradient)
										{
											_eTriangulationMode = LanneRen.wjugp.mtwcd;
										}
										else {
											_eTriangulationMode = LanneRen.wjugp.mtwce;
										}
									}

									if (_bAnyColorStepIsChanged)
									{
										// Original fill colors
										if (_bUseFillColors)
										{
											m_rd.mudvr(global::jjkxj.mudtt(84751), _intensityGrid.muaan);
											m_rd.mudvr(global::jjkxj.mudtt(84752), _intensityGrid.muaao);
										}
									}
								}
								else
								{
									// Without pixel rendering the mode follows the fill style
									// (and, for FromSurfacePoints, the pass index), then
									// FastColorZones or FastPalettedZones replaces it with their
									// variant. Example: Paletted with a gradient palette and
									// FastPalettedZones gives mtwcc.
									if (intSeries.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
									{
										if (iDraw == 0)
										{
											_eTriangulationMode = LanneRen.wjugp.mtwbo;

											if (intSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) _eTriangulationMode = LanneRen.wjugp.mtwbp;
											else if (intSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) _eTriangulationMode = LanneRen.wjugp.mtwbq;
										}
										else
										{
											_eTriangulationMode = LanneRen.wjugp.mtwbr;

											if (intSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) _eTriangulationMode = LanneRen.wjugp.mtwbs;
											else if (intSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) _eTriangulationMode = LanneRen.wjugp.mtwbt;
										}
									}
									else if (intSeries.m_fillStyle == IntensityFillStyle.Paletted)
									{
										if (intSeries.m_palette.m_type == PaletteType.Gradient)
										{
											_eTriangulationMode = LanneRen.wjugp.mtwca;

											if (intSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) _eTriangulationMode = LanneRen.wjugp.mtwcb;
											else if (intSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) _eTriangulationMode = LanneRen.wjugp.mtwcc;
										}
										else
										{
											_eTriangulationMode = LanneRen.wjugp.mtwbx;

											if (intSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) _eTriangulationMode = LanneRen.wjugp.mtwby;
											else if (intSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) _eTriangulationMode = LanneRen.wjugp.mtwbz;
										}
									}
									else if (intSeries.m_fillStyle == IntensityFillStyle.Toned)
									{
										_eTriangulationMode = LanneRen.wjugp.mtwbu;

										if (intSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) _eTriangulationMode = LanneRen.wjugp.mtwbv;
										else if (intSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) _eTriangulationMode = LanneRen.wjugp.mtwbw;
									}
									else if (intSeries.m_fillStyle == IntensityFillStyle.TransparentWithWireFrame)
									{
										// TransparentWithWireFrame skips the fill unless a fast
										// zone contour type is set, which clears the
										// wireframe-only flag so the fill pass still runs.
										_eTriangulationMode = LanneRen.wjugp.mtwbl;
										_bWireframeOnly = true;

										if (intSeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
										{
											_eTriangulationMode = LanneRen.wjugp.mtwbm;
											_bWireframeOnly = false;
										}
										else if (intSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
										{
											_eTriangulationMode = LanneRen.wjugp.mtwbn;
											_bWireframeOnly = false;
										}
									}
								}

								if (_bAnyColorStepIsChanged)
								{
									m_rd.mudvr(global::jjkxj.mudtt(84833), (int)_eTriangulationMode);
									m_rd.mudvs();
								}

								if (_bWireframeOnly == false)
								{

									// The highlight state is stored in mtups; IntensityMeshSeries
									// switch mtten on for the fill, and mtten(false) after the
									// pass turns it off for every series.
									bool _bHighlighted = intSeries.IsHighlighted();
									intSeries.mtups = _bHighlighted;

									if (intSeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries)
									{
										m_rd.mtten(true);
									}

									if (_bHighlighted && _bRenderOnScreenBufferStencils)
									{
										_bSourcePtColoredWireframe = true;
									}

									// mudvm and mudvn bracket the whole pass and mudvo and mudvp
									// bracket each draw, all only while the color effect is bound;
									// the draw itself runs either way.
									if (_bAnyColorStepIsChanged)
									{
										m_rd.mudvm();

										if (!_bSourcePtColoredWireframe)
										{
											m_rd.mudvo(0);
										}
									}

									DrawIntensityData(intSeries, bufferIndex, iDraw, _bRenderOnScreenBufferStencils);

									if (_bAnyColorStepIsChanged && !_bSourcePtColoredWireframe)
									{
										m_rd.mudvp();
									}

									// Selection highlight
									if (_bHighlighted)
									{
										// The effect number sent for the highlight draw is 1
										// without pixel rendering, 2 for a pixel-rendered gradient
										// palette and 3 for any other pixel-rendered palette.
										int effectNumber = 1;
										if (_bRenderOnScreenBufferStencils)
										{
											if (intSeries.m_palette.m_type == PaletteType.Gradient)
											{
												effectNumber = 2;
											}
											else
											{
												effectNumber = 3;
											}
										}

										// Blink increments mtuqz on every highlighted pass and
										// uses color mtuqh; Simple uses a default color. Both use
										// 0.5f and redraw the same data over the fill, and any
										// other Highlight value adds no draw.
										if (intSeries.m_mouseHighlight == Highlight.Blink) // Blink
										{
											mtuqz++;

											if (_bAnyColorStepIsChanged)
											{
												m_rd.mudvr(global::jjkxj.mudtt(84861), jjkop.mtsua(mtuqh));
												m_rd.mudvr(global::jjkxj.mudtt(84810), 0.5f);
												m_rd.mudvs();
												m_rd.mudvo(effectNumber);
											}

											DrawIntensityData(intSeries, bufferIndex, iDraw, _bRenderOnScreenBufferStencils);

											if (_bAnyColorStepIsChanged)
											{
												m_rd.mudvp();
											}
										}
										else if (intSeries.m_mouseHighlight == Highlight.Simple) // Simple
										{
											if (_bAnyColorStepIsChanged)
											{
												m_rd.mudvr(global::jjkxj.mudtt(84861), jjkop.mtsua(jjkrh.mttis(DefaultColors.mtujj)));
												m_rd.mudvr(global::jjkxj.mudtt(84810), 0.5f);
												m_rd.mudvs();
												m_rd.mudvo(effectNumber);
											}

											DrawIntensityData(intSeries, bufferIndex, iDraw, _bRenderOnScreenBufferStencils);

											if (_bAnyColorStepIsChanged)
											{
												m_rd.mudvp();
											}
										}
									}

									if (_bAnyColorStepIsChanged)
									{
										m_rd.mudvn();
									}

									m_rd.mtten(false);
								}
							}

							#endregion

							#region WireFrame
							// Buffer 0 holds several surfaces indexed by muady; buffer 1 uses
							// single objects such as muacj and muacn.
							int iSurface = 0;
							if (bufferIndex == 0)
							{
								iSurface = intSeries.muady();
							}

							// Plain and source-point-colored wireframe or dot types draw the first
							// element of muaci[iSurface] for buffer 0 or muacj for buffer 1.
							if (intSeries.m_wireframeType == SurfaceWireframeType.Wireframe
							   || intSeries.m_wireframeType == SurfaceWireframeType.Dots)
							{
								if (bufferIndex == 0 && intSeries.muaci != null && 0 < intSeries.muaci.Count
										&& 0 < intSeries.muaci[iSurface].mtwzb.Count)
								{
									m_rd.mttde(intSeries.muaci[iSurface].mtwzb[0]);
								}

								if (bufferIndex == 1 && intSeries.muacj != null)
								{
									m_rd.mttde(intSeries.muacj);
								}
							}
							else if (intSeries.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored
									|| intSeries.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored)
							{
								if (bufferIndex == 0 && intSeries.muaci != null && intSeries.muaci != null && 0 < intSeries.muaci.Count
										&& 0 < intSeries.muaci[iSurface].mtwzb.Count)
								{
									m_rd.mttde(intSeries.muaci[iSurface].mtwzb[0]);
								}

								if (bufferIndex == 1 && intSeries.muacj != null)
								{
									m_rd.mttde(intSeries.muacj);
								}
							}
							else if (intSeries.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue
									|| intSeries.m_wireframeType == SurfaceWireframeType.DotsPaletted)
							{
								// Paletted wireframe types use mode 13 for a gradient palette or
								// 16 otherwise, plus mtvqx, only when muebe is true; otherwise the
								// same objects are drawn without the effect.
								if (m_rd.muebe())
								{
									m_rd.mudvq(global::jjkxj.mudtt(84169));
									if (intSeries.m_palette.m_type == PaletteType.Gradient)
									{
										m_rd.mudvr(global::jjkxj.mudtt(84833), 13);
									}
									else
									{
										m_rd.mudvr(global::jjkxj.mudtt(84833), 16);
									}
									mtvqx(intSeries);

									m_rd.mudvm();
									m_rd.mudvo(0);
									if (bufferIndex == 0 && intSeries.muaci != null && intSeries.muaci.Count > 0 && 0 < intSeries.muaci.Count
											&& 0 < intSeries.muaci[iSurface].mtwzb.Count)
									{
										m_rd.mttde(intSeries.muaci[iSurface].mtwzb[0]);
									}

									if (bufferIndex == 1 && intSeries.muacj != null)
									{
										m_rd.mttde(intSeries.muacj);
									}

									m_rd.mudvp();
									m_rd.mudvn();
								}
								else
								{
									if (bufferIndex == 0 && intSeries.muaci != null && intSeries.muaci.Count > 0 && 0 < intSeries.muaci.Count
											&& 0 < intSeries.muaci[iSurface].mtwzb.Count)
									{
										m_rd.mttde(intSeries.muaci[iSurface].mtwzb[0]);
									}

									if (bufferIndex == 1 && intSeries.muacj != null)
									{
										m_rd.mttde(intSeries.muacj);
									}
								}
							}

							#endregion


							#region Contour

							// Contours for buffer 0 come from muack[iSurface] with labels in
							// muadd; buffer 1 uses muacl and muade. Antialiasing is on only for
							// LineAntialias.Normal.
							if (bufferIndex == 0)
							{
								iSurface = intSeries.muady();
								if (0 < intSeries.muack.Count)
								{
									m_rd.mtten(intSeries.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

									jjksk _confmask = null;
									int _iConfMasCount = 0;
									// mtuyl is drawn as the base stencil only when labels are
									// visible and no additive stencil, subtractive stencil or clip
									// area exists, since each of those already fills the stencil.
									if (intSeries.m_contourLabelsOptions.m_bVisible
									   && intSeries.muadd != null)
									{
										_iConfMasCount = intSeries.muadd.Count;

										if (intSeries.m_intensitySeriesStencil == null
											|| intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData == null
											|| 0 >= intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
										{
											if (intSeries.m_intensitySeriesStencil == null
												|| intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData == null
												|| 0 >= intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
											{
												if (intSeries.m_aClipAreas == null || intSeries.m_aClipAreas.Count == 0)
													m_rd.mttdg(mtuyl);
											}
										}
									}

									// Each label rectangle gets a mask from mudxu, passed to mtteq
									// and then released through mttrk, before the contour lines
									// are drawn.
									for (int i = 0; i < _iConfMasCount; i++)
									{
										ElvaRo.RenderingDefinitions.RectangleRD _rt = intSeries.muadd[i].mtsoa;
										_confmask = m_rd.mudxu(_rt, intSeries.muadd[i].mtsnz, ElvaRo.RenderingDefinitions.ColorRD.White);
										m_rd.mtteq(_confmask);
										jjksk.mttrk(ref _confmask);
									}

									foreach (jjksk item in intSeries.muack[iSurface].mtwzb)
									{
										m_rd.mttde(item);
									}

									// After the contour lines, mttdk is called and the series
									// stencils are drawn again for the labels; mudyp's flag is
									// true only if some stencil was redrawn.
									m_rd.mttdk();
									if (intSeries.m_contourLabelsOptions.m_bVisible && intSeries.muadd != null)
									{
										bool _bLabelStencilling = false;

										if (intSeries.m_intensitySeriesStencil != null
												&& intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData != null
												&& 0 < intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
										{
											_bExclArea = DrawAdditiveStencils(intSeries);
											_bLabelStencilling = true;
										}

										if (intSeries.m_intensitySeriesStencil != null
												&& intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData != null
												&& 0 < intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
										{
											DrawSubtractiveStencils(intSeries, _bExclArea);
											_bLabelStencilling = true;
										}

										if (_bLabelStencilling)
										{
											m_rd.mudyp(intSeries.muadd, true);
										}
										else {
											m_rd.mudyp(intSeries.muadd, false);
										}
									}

									m_rd.mtten(false);
								}
							}
							else
							{
								if (intSeries.muacl != null)
								{
									m_rd.mtten(intSeries.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

									jjksk _confmask = null;
									int _iConfMasCount = 0;
									if (intSeries.m_contourLabelsOptions.m_bVisible
									   && intSeries.muade != null)
									{
										_iConfMasCount = intSeries.muade.Count;

										if (intSeries.m_intensitySeriesStencil == null
											|| intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData == null
											|| 0 >= intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
										{
											if (intSeries.m_intensitySeriesStencil == null
												|| intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData == null
												|| 0 >= intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
											{
												if (intSeries.m_aClipAreas == null || intSeries.m_aClipAreas.Count == 0)
													m_rd.mttdg(mtuyl);
											}
										}
									}

									for (int i = 0; i < _iConfMasCount; i++)
									{
										ElvaRo.RenderingDefinitions.RectangleRD _rt = intSeries.muade[i].mtsoa;
										// The label mask covers only the middle half of the label
										// rectangle's height. Example: Y 10 and Height 8 become Y
										// 12 and Height 4.
										_rt.Y += _rt.Height / 4;
										_rt.Height = _rt.Height / 2;
										_confmask = m_rd.mudxu(_rt, intSeries.muade[i].mtsnz, ElvaRo.RenderingDefinitions.ColorRD.White);
										m_rd.mtteq(_confmask);
										jjksk.mtsbk(_confmask);
									}
									jjksk.mttrk(ref _confmask);

									foreach (jjksk item in intSeries.muacl)
									{
										m_rd.mttde(item);
									}

									m_rd.mttdk();
									if (intSeries.m_contourLabelsOptions.m_bVisible && intSeries.muade != null)
									{
										bool _bLabelStencilling = false;

										if (intSeries.m_intensitySeriesStencil != null
											&& intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData != null
											&& 0 < intSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
										{
											_bExclArea = DrawAdditiveStencils(intSeries);
											_bLabelStencilling = true;
										}

										if (intSeries.m_intensitySeriesStencil != null
											&& intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData != null
											&& 0 < intSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
										{
											DrawSubtractiveStencils(intSeries, _bExclArea);
											_bLabelStencilling = true;
										}

										if (_bLabelStencilling)
										{
											m_rd.mudyp(intSeries.muade, true);
										}
										else
										{
											m_rd.mudyp(intSeries.muade, false);
										}
									}

									m_rd.mtten(false);
								}
							}

							#endregion


							#region Mouse hit area

							// The hit area is drawn with mtten on: the first element of
							// muacm[iSurface] for buffer 0, muacn for buffer 1.
							if (bufferIndex == 0)
							{
								if (0 < intSeries.muacm[iSurface].mtwzb.Count)
								{
									m_rd.mtten(true);
									m_rd.mttde(intSeries.muacm[iSurface].mtwzb[0]);
									m_rd.mtten(false);
								}
							}
							else
							{
								if (intSeries.muacn != null)
								{
									m_rd.mtten(true);
									m_rd.mttde(intSeries.muacn);
									m_rd.mtten(false);
								}
							}

							#endregion


							m_rd.mttdk();
						}
					}
				}
			}


			// Stencil mode is set once after all series, reached only when none of the early
			// returns was taken.
			m_rd.mtter(global::jjklw.mtsca, global::jjkly.mtsft);
		}

		/// <summary>
		/// Walks every additive stencil entry's buffer arrays in mubuo, paired by index with flag
		/// arrays in mubup. With m_bIgnoreHoles every buffer goes to mttdg; otherwise flagged
		/// buffers go to mtteq and unflagged ones to mttdg. Returns true if any non-empty buffer
		/// array was found. Example: buffers [a, b] with flags [false, true] send a to mttdg and b
		/// to mtteq.
		/// </summary>
		private bool DrawAdditiveStencils(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase series)
		{
			bool _bDraw = false;

			var _listAdditiveStencils = series.m_intensitySeriesStencil.m_listAdditiveStencilData;
			int iSize = _listAdditiveStencils.Count;

			for (int i = 0; i < iSize; i++)
			{
				if (_listAdditiveStencils[i].mubuo != null)
				{
					int jSize = _listAdditiveStencils[i].mubuo.Count;
					bool _bHoles = _listAdditiveStencils[i].m_bIgnoreHoles;

					for (int j = 0; j < jSize; j++)
					{
						jjksk[] _aBuf = _listAdditiveStencils[i].mubuo[j];
						if (_aBuf != null && 0 < _aBuf.Length)
						{
							_bDraw = true;
							bool[] _aBoolBuf = _listAdditiveStencils[i].mubup[j];
							int bufLength = _aBuf.Length;

							if (_bHoles)
							{
								for (int k = 0; k < bufLength; k++)
								{
									m_rd.mttdg(_aBuf[k]);
								}
							}
							else
							{
								for (int k = 0; k < bufLength; k++)
								{
									if (_aBoolBuf[k])
									{
										m_rd.mtteq(_aBuf[k]);
									}
									else {
										m_rd.mttdg(_aBuf[k]);
									}
								}
							}
						}
					}
				}
			}

			return _bDraw;
		}

		/// <summary>
		/// Draws subtractive stencils only in the cases set by m_bIgnoreHoles and
		/// exclusionAreaDrawn. Ignoring holes sends unflagged buffers to mtteq, and only when an
		/// exclusion area was drawn. Otherwise, with an exclusion area, flagged buffers go to mttdg
		/// and unflagged ones to mtteq; without one, only flagged buffers go to mttdg. Each flag
		/// array mubup[j] must be at least as long as its buffer array.
		/// </summary>
		private void DrawSubtractiveStencils(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase series, bool exclusionAreaDrawn)
		{
			var _listSubtractiveStencils = series.m_intensitySeriesStencil.m_listSubtractiveStencilData;
			int iSize = _listSubtractiveStencils.Count;

			for (int i = 0; i < iSize; i++)
			{
				if (_listSubtractiveStencils[i].mubuo != null)
				{
					int jSize = _listSubtractiveStencils[i].mubuo.Count;
					bool _bHoles = _listSubtractiveStencils[i].m_bIgnoreHoles;

					for (int j = 0; j < jSize; j++)
					{
						jjksk[] _aBuf = _listSubtractiveStencils[i].mubuo[j];
						if (_aBuf != null && 0 < _aBuf.Length)
						{
							bool[] _aBoolBuf = _listSubtractiveStencils[i].mubup[j];
							int bufLength = _aBuf.Length;

							if (_bHoles)
							{
								if (exclusionAreaDrawn)
								{
									for (int k = 0; k < bufLength; k++)
									{
										if (!_aBoolBuf[k])
										{
											m_rd.mtteq(_aBuf[k]);
										}
									}
								}
							}
							else
							{
								if (exclusionAreaDrawn)
								{
									for (int k = 0; k < bufLength; k++)
									{
										if (_aBoolBuf[k])
										{
											m_rd.mttdg(_aBuf[k]);
										}
										else
										{
											m_rd.mtteq(_aBuf[k]);
										}
									}
								}
								else
								{
									for (int k = 0; k < bufLength; k++)
									{
										if (_aBoolBuf[k])
										{
											m_rd.mttdg(_aBuf[k]);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks what to draw from bufferIndex and the pass: pass 0 uses muaco with muacq (buffer
		/// 0) or muacp with muacr (buffer 1), and pass 1 pairs the same first object with muacs or
		/// muact. When those are null it draws a fallback object directly, and pixel rendering
		/// draws the grid's muaaj or muaak instead. Any bufferIndex other than 0 or 1 draws
		/// nothing.
		/// </summary>
		private void DrawIntensityData(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase series, int bufferIndex, int drawIteration, bool pixelRendering)
		{
			if (bufferIndex == 0)
			{
				if (drawIteration == 0)
				{
					if (pixelRendering)
					{
						if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
						{
							var _intGrid = (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)series;

							global::jjkma _samplerState = global::jjkma.mtsfx;
							global::jjkma _samplerState2 = global::jjkma.mtsfx;
							int _borderColor = 0;

							// The previous address modes and border color of sampler 0 are read
							// only when muduw returns true; otherwise mtsfx and 0 are what gets
							// restored after the grid draw.
							if (m_rd.muduw())
							{
								_samplerState = (global::jjkma)m_rd.muduz(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU);
								_samplerState2 = (global::jjkma)m_rd.muduz(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV);
								_borderColor = m_rd.muduz(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor);
							}

							// Both address modes are set to mtsga with border color 0 just for
							// this draw and restored right after, so later draws see the earlier
							// sampler state.
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, global::jjkma.mtsga);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, global::jjkma.mtsga);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);


							m_rd.mttde(_intGrid.muaaj);

							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, _samplerState);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, _samplerState2);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, _borderColor);
						}
					}
					else
					{
						if (series.muaco != null)
						{
							m_rd.mudyu(series.muaco, series.muacq, 
								series.m_staticSurfaceDrawDataType, series.muacv);
						}
						else
						{
							int iSurface = series.muady();
							if (0 < series.muace[iSurface].mtwzb.Count)
							{
								m_rd.mttde(series.muace[iSurface].mtwzb[0]);
							}
						}
					}
				}
				else
				{
					if (series.muacs != null)
					{
						m_rd.mudyu(series.muaco, series.muacs, 
							series.m_staticSurfaceDrawDataType, series.muacv);
					}
					else
					{
						int iSurface = series.muady();
						if (series.muacg[iSurface].mtwzb.Count > 0)
						{
							m_rd.mttde(series.muacg[iSurface].mtwzb[0]);
						}
					}
				}
			}
			else if (bufferIndex == 1)
			{
				if (drawIteration == 0)
				{
					if (pixelRendering)
					{
						if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
						{
							var _intGrid = (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)series;

							global::jjkma _samplerState = global::jjkma.mtsfx;
							global::jjkma _samplerState2 = global::jjkma.mtsfx;
							int _borderColor = 0;

							if (m_rd.muduw())
							{
								_samplerState = (global::jjkma)m_rd.muduz(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU);
								_samplerState2 = (global::jjkma)m_rd.muduz(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV);
								_borderColor = m_rd.muduz(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor);
							}

							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, global::jjkma.mtsga);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, global::jjkma.mtsga);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);


							m_rd.mttde(_intGrid.muaak);

							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, _samplerState);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, _samplerState2);
							m_rd.mudvb(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, _borderColor);
						}
					}
					else
					{
						if (series.muacp != null)
						{
							m_rd.mudyu(series.muacp, series.muacr, 
								series.m_staticSurfaceDrawDataType, series.muacv);
						}
						else
						{
							// Buffer 1 has no surface index, so muacf is drawn directly when muacp
							// is null.
							m_rd.mttde(series.muacf);
						}
					}
				}
				else
				{
					if (series.muact != null)
					{
						m_rd.mudyu(series.muacp, series.muact, 
							series.m_staticSurfaceDrawDataType, series.muacv);
					}
					else
					{
						m_rd.mttde(series.muach);
					}
				}
			}
		}

		/// <summary>
		/// Returns true as soon as one event marker group is visible; a null list counts as zero
		/// groups and gives false.
		/// </summary>
		private bool HasVisibleEventMarkers(ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series)
		{
			int _iEventMarkerGroups = (series.m_listSeriesEventMarkers != null) ? 
				series.m_listSeriesEventMarkers.Count : 0;

			for (int i = 0; i < _iEventMarkerGroups; i++)
			{
				if (series.m_listSeriesEventMarkers[i].m_bVisible)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Collects line series on axisX that pass the filter and hands them to mtvrd with the
		/// layer, detail level, buffer and X range; detailLevel and layerIndex are used only there.
		/// </summary>
		private void DrawLineSeries(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double minX, double maxX, int bufferIndex, double detailLevel, int layerIndex, bool forceUpdate)
		{
			if (m_rd == null) { return; }
			if (bufferIndex < 0 || 1 < bufferIndex) { return; }


			System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase> _listLine_ofAxis = m_viewXY.GetLineSeriesOfAxisX(axisX);

			var _listLines = new System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase>();
			foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series in _listLine_ofAxis)
			{
				// Because && binds tighter than ||, a series is kept when it is visible and muejz
				// is true, or when it has any visible event marker group even while hidden. muegn
				// is called on every series of the axis whether kept or not.
				if (series.m_bVisible && series.muejz() || HasVisibleEventMarkers(series))
				{
					_listLines.Add(series);
				}

				if (series != null)
				{
					series.muegn(m_viewXY);
				}
			}

			if (0 < _listLines.Count)
			{
				// mtvrd is called only when at least one series was kept.
				mtvrd(_listLines, layerIndex, detailLevel, bufferIndex, minX, maxX, forceUpdate);
			}
		}
		#endregion
	}
}
