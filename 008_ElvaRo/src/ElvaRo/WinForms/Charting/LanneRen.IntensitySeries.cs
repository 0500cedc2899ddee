/*
 * Draws the intensity series (grid and mesh) that belong to one X axis of the XY view, for one of
 * two passes, and gathers the line series of an X axis for ProcessLineSeries.
 * DrawIntensitySeriesOfAxisX first scans the visible series to load one shared paletted effect.
 * Then, for each series on the axis, it sets a clip rectangle and builds a stencil mask from
 * additive stencils, subtractive stencils and clip areas. It fills the surface through
 * DrawIntensitySurfaceData and then draws wireframe, contour lines with label cut-outs, and the
 * naugh/naugi data. The renderer m_rd, the lmtke mesh and the stencil buffer are shared across all
 * of these steps. Cull mode and the clip rectangle are changed per series and put back at the end.
 */
namespace ElvaRo.WinForms.Charting {

	public sealed partial class LightningChart {

		/// <summary>
		/// iPass is 0 or 1 and selects the pass-specific members throughout: naucn[iPass], the ...0
		/// or ...1 buffers, naugd/naugf/naugh for pass 0 and nauge/naugg/naugi for pass 1.
		/// dAuxValue and iAuxIndex are not read in this method. When bFreeDrawData is true, only
		/// the first visible series of the axis has FreeDrawData(false) and whdfa called, because
		/// the visibility scan stops at that series.
		/// </summary>
		private void DrawIntensitySeriesOfAxisX(ElvaRo.WinForms.Charting.Axes.AxisX axisX, double dMin, double dMax, int iPass, double dAuxValue, int iAuxIndex, bool bForceRebuild, bool bFreeDrawData = false) {
			// Nothing is drawn while the second entry of _featureNumbers is zero.
			if (_featureNumbers[1] == 0) {
				return;
			}

			// A renderer and an XY view are required; every later step goes through them.
			if (m_rd == null || m_viewXY == null) {
				return;
			}

			// Other pass values return early, because they would index past the two-element naucn
			// array.
			if (iPass < 0 || iPass > 1) {
				return;
			}

			System.Collections.Generic.IList<ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase>
				listIntensityGridSeries = m_viewXY.GetIntensitySeriesOfAxisX(axisX);
			if (listIntensityGridSeries.Count < 1) {
				return;
			}
			// Only checks whether at least one series is visible. The loop breaks at the first
			// visible series, so an axis whose series are all hidden draws nothing.
			bool bAnyVisibleSeries = false;
			foreach (ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase sIntensityGridSeries in listIntensityGridSeries) {
				if (sIntensityGridSeries.m_bVisible) {
					if (bFreeDrawData) {
						sIntensityGridSeries.FreeDrawData(false);
						sIntensityGridSeries.whdfa();
					}
					bAnyVisibleSeries = true;
					break;
				}
			}
			if (!bAnyVisibleSeries) {
				return;
			}
			// Pre-scan over visible series with a non-empty palette. It keeps the largest palette
			// step count (palettes of 3 and 7 steps give 7) and notes whether any of them needs an
			// effect. Series with a null palette, a null step list or zero steps are ignored here,
			// both for the count and for NeedsAnEffect.
			int iMaxDataValueCount = 0;
			bool bIsPalettedTextureNeeded = false;
			int i;
			for (i = 0; i < listIntensityGridSeries.Count; i++) {
				ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase intensityGridSeries = listIntensityGridSeries[i];
				if (intensityGridSeries.m_bVisible) {
					ElvaRo.WinForms.Charting.ValueRangePalette cValueRangePalette = intensityGridSeries.m_palette;

					if (cValueRangePalette != null && cValueRangePalette.m_listSteps != null) {
						int iDataValueCount = cValueRangePalette.m_listSteps.Count;
						if (iDataValueCount >= 1) {
							if (iDataValueCount > iMaxDataValueCount) {
								iMaxDataValueCount = iDataValueCount;
							}

							if (intensityGridSeries != null) {
								intensityGridSeries.ChangeParentChartNode(m_viewXY);
							}
							if (intensityGridSeries.NeedsAnEffect()) {
								bIsPalettedTextureNeeded = true;
							}
						}
					}
				}
			}

			// One effect instance, sized by the largest step count, serves every series in the
			// loop below. It stays null when no series asked for one.
			var oPalettedTexture = bIsPalettedTextureNeeded ? this.m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D, new int[] { iMaxDataValueCount }) : null;

			bool bRebuildSurfaceDrawData = false;
			bool bDrawingSuppressed = false;
			// The incoming clip rectangle is kept so it can be restored after the loop, since each
			// series replaces it with its own area.
			ElvaRo.RenderingDefinitions.RectangleRD oGraphArea = this.m_rd.GetClipRect();
			// Layered is used when the view has no axis layout. Only Stacked and Segmented affect
			// clipping below.
			YAxesLayout oYAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) {
				oYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			//We must ALWAYS create this mesh, because it is used as STENCIL DATA ALSO.
			if (lmtke == null) {
				// The mesh is created from m_viewXY.natrc only while the field is null, so later
				// calls reuse the same mesh.
				this.m_rd.MakeRectangle(m_viewXY.natrc, 0d, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ref lmtke);
			}
			foreach (ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase intensityGridSeries in listIntensityGridSeries) {
				// Series flagged as too big are skipped entirely, including axis resolution.
				if (!intensityGridSeries.m_intensityGridIsTooBig) {
					int yAxesCount = 0;
					if (m_viewXY.m_listYAxes != null) {
						yAxesCount = m_viewXY.m_listYAxes.Count;
					}
					// An assigned Y axis index past the end falls back to the first axis. With 2 Y
					// axes, index 3 becomes 0. A negative index is left as it is and fails the
					// check that follows.
					if (yAxesCount <= intensityGridSeries.m_iAssignYAxisIndex) {
						intensityGridSeries.m_iAssignYAxisIndex = 0;
					}
					if (intensityGridSeries.m_iAssignYAxisIndex >= 0 && intensityGridSeries.m_iAssignXAxisIndex >= 0) {
						// bDrawingSuppressed is declared outside the loop and passed by ref, so
						// whatever value opjyy leaves in it is still there when the next series is
						// examined.
						intensityGridSeries.opjyy(ref bDrawingSuppressed);
						if (intensityGridSeries.m_bVisible && !bDrawingSuppressed) {
							// Effect series make the shared effect current and are skipped if it
							// did not load. Other series clear the current effect.
							// bRebuildSurfaceDrawData records which case applies and gates every
							// effect call for this series below.
							if (intensityGridSeries.NeedsAnEffect()) {
								bRebuildSurfaceDrawData = true;
								this.m_rd.CurrentEffectSet(oPalettedTexture);
								if (!this.m_rd.CurrentEffectLoaded()) {
									continue;
								}
							}
							else {
								bRebuildSurfaceDrawData = false;
								this.m_rd.CurrentEffectSet(null);
							}
							// natkq is filled from m_listYAxes on first use. It is left unset, and
							// the series skipped, when the index is out of range.
							if (intensityGridSeries.natkq == null) {
								if (intensityGridSeries.m_iAssignYAxisIndex < 0 || yAxesCount <= intensityGridSeries.m_iAssignYAxisIndex) {
									continue;
								}
								intensityGridSeries.natkq = m_viewXY.m_listYAxes[intensityGridSeries.m_iAssignYAxisIndex];
							}
							// natkp is filled from m_listXAxes in the same way. A negative index,
							// a missing list or an index past the end skips the series.
							if (intensityGridSeries.natkp == null) {
								if (intensityGridSeries.m_iAssignXAxisIndex < 0) {
									continue;
								}
								int iXAxesCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
								if (iXAxesCount <= intensityGridSeries.m_iAssignXAxisIndex) {
									continue;
								}
								intensityGridSeries.natkp = m_viewXY.m_listXAxes[intensityGridSeries.m_iAssignXAxisIndex];
							}

							// Only series bound to the axis passed in are drawn here. The effect
							// selection and axis caching above still run for every series of the
							// list.
							if (( axisX ) == ( intensityGridSeries.natkp )) {
								float fTop, fBottom;
								// The two out values are the segment's top and height. The second
								// is used as a height when the clip rectangle is built.
								intensityGridSeries.natkq.GetGraphSegmentTopAndHeight(out fTop, out fBottom);
								ElvaRo.RenderingDefinitions.RectangleRD oLocalGraphArea = oGraphArea;
								// The clip is narrowed to the series' Y segment only for Stacked
								// or Segmented layouts. Intersecting keeps it inside the graph
								// area. With a graph area 0–400 high and a segment at top 200,
								// height 300, the clip becomes 200–400.
								if (intensityGridSeries.m_bLimitYToStackSegment) {
									if (( oYAxesLayout == YAxesLayout.Stacked ) ||
										( oYAxesLayout == YAxesLayout.Segmented )) {
										oLocalGraphArea = new ElvaRo.RenderingDefinitions.RectangleRD(oGraphArea.Left, fTop, oGraphArea.Width, fBottom);
										oLocalGraphArea.Intersect(oGraphArea);
									}
								}
								this.m_rd.SetClipRect(oLocalGraphArea);
								// The stencil is reset to 0 for every series, so masks written for
								// one series do not carry into the next.
								m_rd.ClearStencil(lmtfs, 0);

								// Culling is turned off so surface triangles draw whatever their
								// winding. The end of the method sets it back to Counterclockwise.
								this.m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);

								// A pending rebuild for this pass, or a forced one, invalidates
								// the series stencil before the masks are applied.
								if (intensityGridSeries.naucn[iPass] | bForceRebuild) {
									intensityGridSeries.InvalidateStencil();
								}

								// bDrawedClipEnd becomes true once any additive polygon has
								// written to the stencil. In that case the full-area lmtke mesh is
								// not drawn for clip areas, and subtractive stencils switch to
								// their combined mode.
								bool bDrawedClipEnd = false;
								if (( intensityGridSeries.m_intensitySeriesStencil != null ) && ( intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData != null ) && 0 < ( intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count )) {
									bDrawedClipEnd = ApplyAdditiveStencils(intensityGridSeries);
								}
								if (intensityGridSeries.m_intensitySeriesStencil != null && ( intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData != null ) && 0 < intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count) {
									ApplySubtractiveStencils(intensityGridSeries, bDrawedClipEnd);
								}

								// With clip areas, the whole area is marked through lmtke (unless
								// additive stencils already marked it). The clip-area mesh is then
								// cleared out of the stencil and disposed right away. Without clip
								// areas, naukf is cleared.
								if (intensityGridSeries.m_aClipAreas != null && intensityGridSeries.m_aClipAreas.Count > 0) {
									global::ElvaRo.RenderingEngine.DrawData oMesh = GetClipAreaForSeriesCache(intensityGridSeries, dMin, dMax, fTop, fBottom);
									if (!bDrawedClipEnd) {
										this.m_rd.DrawDataAsStencil(lmtke);
									}
									this.m_rd.ClearDataFromStencil(oMesh);
									global::ElvaRo.RenderingEngine.DrawData.Dispose(oMesh);
								}
								else {
									intensityGridSeries.naukf = null;
								}

								bool bSkipFill = false;

								// Setting the pass flag here makes the rebuild condition below
								// true on a forced rebuild.
								if (bForceRebuild) {
									intensityGridSeries.naucn[iPass] = true;
								}
								// Draw data is rebuilt when the pass flag is set, or when this
								// pass has neither a static vertex buffer nor intensity draw data
								// yet. The rebuild uses the segment of the assigned Y axis.
								if (intensityGridSeries.naucn[iPass] ||
									( ( iPass == 0 ) && ( intensityGridSeries.m_vbStaticSurface0 == null ) && ( intensityGridSeries.m_ddIntensity0 == null ) ) ||
									( ( iPass == 1 ) && ( intensityGridSeries.m_vbStaticSurface1 == null ) && ( intensityGridSeries.m_ddIntensity1 == null ) )) {
									float fSegmentTop, fSegmentHeight;
									m_viewXY.m_listYAxes[intensityGridSeries.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(out fSegmentTop, out fSegmentHeight);
									intensityGridSeries.RebuildDrawData(dMin, dMax, iPass, fSegmentTop, fSegmentHeight);
								}
								// Pixel rendering applies only to IntensityGridSeries with
								// m_bPixelRendering set. Mesh series always take the
								// vertex/draw-data path.
								bool bHasToRelaseMesh = false;
								ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries cIntensityGridSeries = null;
								if (intensityGridSeries is ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries) {
									cIntensityGridSeries = ( ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries )( intensityGridSeries );
									bHasToRelaseMesh = cIntensityGridSeries.m_bPixelRendering;
								}

								// Effect series get their technique and tone color, the contour
								// line color, and half the fast contour zone range. A range of 10
								// is sent as 5.
								if (bRebuildSurfaceDrawData) {
									this.m_rd.CurrentEffectSetTechnique(global::gtbbp.ljpln(85620));
									this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(85604), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(intensityGridSeries.m_toneColor));
									this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(85591), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(intensityGridSeries.m_contourLineStyle.natja));
									this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(85572), ( float )( intensityGridSeries.m_dFastContourZoneRange / 2.0 ));
								}

								// Cross triangulation draws the surface twice: k = 0 for the
								// normal triangulation and k = 1 for the cross one. Pixel
								// rendering always draws once.
								int nDrawCount = 1;
								if (intensityGridSeries.m_bUseCrossTriangulating) {
									nDrawCount++;
								}
								if (intensityGridSeries is ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries) {
									bHasToRelaseMesh = cIntensityGridSeries.m_bPixelRendering;
									if (bHasToRelaseMesh) {
										nDrawCount = 1;
									}
								}

								// Declared outside the k loop, so once a pass sets it, it stays
								// true for the remaining draws of this series.
								bool bAggressiveRectClipping = false;
								for (int k = 0; k < nDrawCount; k++) {
									if (bRebuildSurfaceDrawData) {
										// The second draw (k == 1) gets the palette values for the
										// cross variant.
										SetPaletteShaderValues(intensityGridSeries.m_palette, k == 1);
									}

									// oRebuildNeeded is sent to the effect as an integer mode. It
									// starts at iyneb and is chosen below from pixel rendering,
									// fill style, palette type, draw index and contour line type.
									LightningChart.dgjtf oRebuildNeeded = LightningChart.dgjtf.iyneb;
									// In pixel rendering, Toned and FromSurfacePoints set
									// aggressive clipping, which later skips BeginPass(0)/EndPass,
									// and None skips the fill. Paletted picks iyneu for a Steps
									// palette and iynev otherwise. Only Paletted keeps
									// bReconstructMesh true, so it alone sends the pixel-map min
									// and max.
									if (bHasToRelaseMesh) {
										bool bReconstructMesh = true;
										if (intensityGridSeries.m_fillStyle == IntensityFillStyle.Toned) {
											bAggressiveRectClipping = true;
											bReconstructMesh = false;
										}
										else
											if (intensityGridSeries.m_fillStyle == IntensityFillStyle.None) {
											bSkipFill = true;
											bReconstructMesh = false;
										}
										else
											if (intensityGridSeries.m_fillStyle == IntensityFillStyle.FromSurfacePoints) {
											bAggressiveRectClipping = true;
											bReconstructMesh = false;
										}
										else
											if (intensityGridSeries.m_fillStyle == IntensityFillStyle.Paletted) {
											if (intensityGridSeries.m_palette.m_type == PaletteType.Steps) {
												oRebuildNeeded = LightningChart.dgjtf.iyneu;
											}
											else {
												oRebuildNeeded = LightningChart.dgjtf.iynev;
											}
										}
										// The pixel-map min and max are only sent when an effect
										// is in use and the fill style did not clear
										// bReconstructMesh.
										if (bRebuildSurfaceDrawData) {
											if (bReconstructMesh) {
												this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86462), cIntensityGridSeries.m_fPixelMapMinValue);
												this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86447), cIntensityGridSeries.m_fPixelMapMaxValue);
											}
										}
									}
									else {
										// For FromSurfacePoints, k chooses the normal variant
										// (iynef/iyneg/iyneh) or the cross variant
										// (iynei/iynej/iynek). In each, FastColorZones and
										// FastPalettedZones replace the base mode.
										if (intensityGridSeries.m_fillStyle == IntensityFillStyle.FromSurfacePoints) {
											if (k == 0) {
												oRebuildNeeded = LightningChart.dgjtf.iynef;
												if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) {
													oRebuildNeeded = LightningChart.dgjtf.iyneg;
												}
												else
													if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) {
													oRebuildNeeded = LightningChart.dgjtf.iyneh;
												}
											}
											else {
												oRebuildNeeded = LightningChart.dgjtf.iynei;
												if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) {
													oRebuildNeeded = LightningChart.dgjtf.iynej;
												}
												else
													if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) {
													oRebuildNeeded = LightningChart.dgjtf.iynek;
												}
											}
										}
										else
											if (intensityGridSeries.m_fillStyle == IntensityFillStyle.Paletted) {
											if (intensityGridSeries.m_palette.m_type == PaletteType.Gradient) {
												oRebuildNeeded = LightningChart.dgjtf.iyner;
												if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) {
													oRebuildNeeded = LightningChart.dgjtf.iynes;
												}
												else
													if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) {
													oRebuildNeeded = LightningChart.dgjtf.iynet;
												}
											}
											else {
												oRebuildNeeded = LightningChart.dgjtf.iyneo;
												if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) {
													oRebuildNeeded = LightningChart.dgjtf.iynep;
												}
												else
													if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) {
													oRebuildNeeded = LightningChart.dgjtf.iyneq;
												}
											}
										}
										else
											if (intensityGridSeries.m_fillStyle == IntensityFillStyle.Toned) {
											oRebuildNeeded = LightningChart.dgjtf.iynel;
											if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) {
												oRebuildNeeded = LightningChart.dgjtf.iynem;
											}
											else
												if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) {
												oRebuildNeeded = LightningChart.dgjtf.iynen;
											}
										}
										else
											if (intensityGridSeries.m_fillStyle == IntensityFillStyle.None) {
											// Fill style None skips the surface fill unless the
											// contour type is FastColorZones or FastPalettedZones.
											// With either of those, the fill runs with the iyned
											// or iynee mode.
											oRebuildNeeded = LightningChart.dgjtf.iynec;
											bSkipFill = true;
											if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastColorZones) {
												oRebuildNeeded = LightningChart.dgjtf.iyned;
												bSkipFill = false;
											}
											else
												if (intensityGridSeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones) {
												oRebuildNeeded = LightningChart.dgjtf.iynee;
												bSkipFill = false;
											}
										}
									}

									// The mode is committed before CurrentEffectBegin so the fill
									// below uses it.
									if (bRebuildSurfaceDrawData) {
										this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86428), ( int )oRebuildNeeded);
										this.m_rd.CurrentEffectCommitChanges();
									}

									if (!bSkipFill) {
										// The highlight state read now is stored in natjj and
										// decides whether the highlight overlay is drawn after the
										// fill.
										bool bOldHL = intensityGridSeries.IsHighlighted();
										intensityGridSeries.natjj = bOldHL;
										if (intensityGridSeries is ElvaRo.WinForms.Charting.SeriesXY.IntensityMeshSeries) {
											// Mesh series fill with anti-aliasing on. It is
											// switched off again once the fill and highlight are
											// done.
											m_rd.EnableAntiAlias(true);
										}

										// A highlighted pixel-rendered series also draws without
										// pass 0.
										if (bOldHL && bHasToRelaseMesh) {
											bAggressiveRectClipping = true;
										}
										// With aggressive clipping, the effect is begun but no
										// pass is opened around the first fill.
										if (bRebuildSurfaceDrawData) {
											this.m_rd.CurrentEffectBegin();
											if (!bAggressiveRectClipping) {
												this.m_rd.CurrentEffectBeginPass(0);
											}
										}
										DrawIntensitySurfaceData(intensityGridSeries, iPass, k, bHasToRelaseMesh);
										if (( bRebuildSurfaceDrawData ) && !( bAggressiveRectClipping )) {
											this.m_rd.CurrentEffectEndPass();
										}
										// A highlighted series is drawn a second time through pass
										// iIndex with an overlay color and a value of 0.5. iIndex
										// is 1 for the mesh path, 2 for a pixel-rendered gradient
										// palette and 3 for a pixel-rendered steps palette. Blink
										// advances lmtcq and uses the lmtby color. Simple uses the
										// default highlight gradient color.
										if (bOldHL) {
											int iIndex = 1;
											if (bHasToRelaseMesh) {
												if (intensityGridSeries.m_palette.m_type == PaletteType.Gradient) {
													iIndex = 2;
												}
												else {
													iIndex = 3;
												}
											}
											if (intensityGridSeries.m_mouseHighlight == Highlight.Blink) {
												lmtcq++;
												if (bRebuildSurfaceDrawData) {
													this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86408), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(lmtby));
													this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86517), 0.5f);
													this.m_rd.CurrentEffectCommitChanges();
													this.m_rd.CurrentEffectBeginPass(iIndex);
												}
												DrawIntensitySurfaceData(intensityGridSeries, iPass, k, bHasToRelaseMesh);
												if (bRebuildSurfaceDrawData) {
													this.m_rd.CurrentEffectEndPass();
												}
											}
											else
												if (intensityGridSeries.m_mouseHighlight == Highlight.Simple) {
												if (bRebuildSurfaceDrawData) {
													this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86408), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient)));
													this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86517), 0.5f);
													this.m_rd.CurrentEffectCommitChanges();
													this.m_rd.CurrentEffectBeginPass(iIndex);
												}
												DrawIntensitySurfaceData(intensityGridSeries, iPass, k, bHasToRelaseMesh);
												if (bRebuildSurfaceDrawData) {
													this.m_rd.CurrentEffectEndPass();
												}
											}
										}
										if (bRebuildSurfaceDrawData) {
											this.m_rd.CurrentEffectEnd();
										}
										m_rd.EnableAntiAlias(false);
									}
								}

								//WIREFRAME
								int iIndx = 0;
								// Pass 0 reads the page index used for the paged naugd wireframe
								// data. Pass 1 draws the single nauge draw data instead.
								if (iPass == 0) {
									iIndx = intensityGridSeries.GetAndAddActivePageIndex();
								}
								// Plain and source-point-colored wireframes and dots draw the same
								// data without an effect. Only the paletted variants set up the
								// effect.
								if (intensityGridSeries.m_wireframeType == SurfaceWireframeType.Wireframe || intensityGridSeries.m_wireframeType == SurfaceWireframeType.Dots) {
									if (iPass == 0 && intensityGridSeries.naugd != null && 0 < intensityGridSeries.naugd.Count && 0 < intensityGridSeries.naugd[iIndx].paodn.Count) {
										this.m_rd.DrawWithDrawData(intensityGridSeries.naugd[iIndx].paodn[0]);
									}
									if (iPass == 1 && intensityGridSeries.nauge != null) {
										this.m_rd.DrawWithDrawData(intensityGridSeries.nauge);
									}
								}
								else
									if (intensityGridSeries.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored || intensityGridSeries.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored) {
									if (iPass == 0 && intensityGridSeries.naugd != null && intensityGridSeries.naugd != null && 0 < intensityGridSeries.naugd.Count && 0 < intensityGridSeries.naugd[iIndx].paodn.Count) {
										this.m_rd.DrawWithDrawData(intensityGridSeries.naugd[iIndx].paodn[0]);
									}
									if (iPass == 1 && intensityGridSeries.nauge != null) {
										this.m_rd.DrawWithDrawData(intensityGridSeries.nauge);
									}
								}
								else
									if (intensityGridSeries.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue || intensityGridSeries.m_wireframeType == SurfaceWireframeType.DotsPaletted) {
									// The paletted wireframe uses the effect's technique with the
									// Steps mode WM_GETTEXTLENGTH or mode 16, plus the wireframe
									// palette values. If no effect is loaded, the same data is
									// drawn unshaded.
									if (this.m_rd.CurrentEffectLoaded()) {
										this.m_rd.CurrentEffectSetTechnique(global::gtbbp.ljpln(85620));
										if (intensityGridSeries.m_palette.m_type == PaletteType.Steps) {
											this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86428), WM_GETTEXTLENGTH);
										}
										else {
											this.m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(86428), 16);
										}
										SetWireframePaletteShaderValues(intensityGridSeries);
										this.m_rd.CurrentEffectBegin();
										this.m_rd.CurrentEffectBeginPass(0);
										if (iPass == 0 && intensityGridSeries.naugd != null && intensityGridSeries.naugd.Count > 0 && 0 < intensityGridSeries.naugd.Count && 0 < intensityGridSeries.naugd[iIndx].paodn.Count) {
											this.m_rd.DrawWithDrawData(intensityGridSeries.naugd[iIndx].paodn[0]);
										}
										if (iPass == 1 && intensityGridSeries.nauge != null) {
											this.m_rd.DrawWithDrawData(intensityGridSeries.nauge);
										}
										this.m_rd.CurrentEffectEndPass();
										this.m_rd.CurrentEffectEnd();
									}
									else {
										if (iPass == 0 && intensityGridSeries.naugd != null && intensityGridSeries.naugd.Count > 0 && 0 < intensityGridSeries.naugd.Count && 0 < intensityGridSeries.naugd[iIndx].paodn.Count) {
											this.m_rd.DrawWithDrawData(intensityGridSeries.naugd[iIndx].paodn[0]);
										}
										if (iPass == 1 && intensityGridSeries.nauge != null) {
											this.m_rd.DrawWithDrawData(intensityGridSeries.nauge);
										}
									}
								}
								// Contour lines for pass 0 come from naugf at a freshly read page
								// index. Pass 1 uses the flat naugg list.
								if (iPass == 0) {
									iIndx = intensityGridSeries.GetAndAddActivePageIndex();
									if (0 < intensityGridSeries.naugf.Count) {
										m_rd.EnableAntiAlias(intensityGridSeries.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
										global::ElvaRo.RenderingEngine.DrawData oClippingRegion = null;
										int iCount = 0;
										// When labels are visible and no additive stencil,
										// subtractive stencil or clip area has marked the stencil,
										// the full lmtke mesh is marked first. Without that,
										// clearing the label rectangles below would have no marked
										// area to cut from. The lines are then kept out of the
										// label boxes.
										if (intensityGridSeries.m_contourLabelsOptions.m_bVisible && intensityGridSeries.naugz != null) {
											iCount = intensityGridSeries.naugz.Count;
											if (( intensityGridSeries.m_intensitySeriesStencil == null ) ||
												( intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData == null ) ||
												( 0 >= intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count )) {
												if (( intensityGridSeries.m_intensitySeriesStencil == null ) ||
													( intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData == null ) ||
													( 0 >= intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count )) {
													if (intensityGridSeries.m_aClipAreas == null || intensityGridSeries.m_aClipAreas.Count == 0)
														this.m_rd.DrawDataAsStencil(lmtke);
												}
											}
										}
										// Each measured label rectangle is rotated by its label
										// angle, cleared from the stencil and disposed
										// immediately.
										for (int i1 = 0; i1 < iCount; i1++) {
											ElvaRo.RenderingDefinitions.RectangleRD oRect = intensityGridSeries.naugz[i1].m_rectFTextMeasured;
											oClippingRegion = m_rd.MakeRectangleRotatedDrawData(oRect, intensityGridSeries.naugz[i1].m_dAngle, ElvaRo.RenderingDefinitions.ColorRD.White);
											m_rd.ClearDataFromStencil(oClippingRegion);
											global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref oClippingRegion);
										}
										foreach (global::ElvaRo.RenderingEngine.DrawData cList in intensityGridSeries.naugf[iIndx].paodn) {
											this.m_rd.DrawWithDrawData(cList);
										}
										// The stencil is turned off before labels are drawn. The
										// labels then re-apply the series stencils so that they
										// are masked like the surface; true is passed when any
										// mask was applied.
										m_rd.DisableStencil();
										if (intensityGridSeries.m_contourLabelsOptions.m_bVisible && intensityGridSeries.naugz != null) {
											bool bFirstMaskingHasBeenDone = false;
											if (( intensityGridSeries.m_intensitySeriesStencil != null ) &&
											( intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData != null ) &&
											( 0 < intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count )) {
												bDrawedClipEnd = ApplyAdditiveStencils(intensityGridSeries);
												bFirstMaskingHasBeenDone = true;
											}
											if (( intensityGridSeries.m_intensitySeriesStencil != null ) &&
												( intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData != null ) &&
												( 0 < intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count )) {
												ApplySubtractiveStencils(intensityGridSeries, bDrawedClipEnd);
												bFirstMaskingHasBeenDone = true;
											}
											if (bFirstMaskingHasBeenDone) {
												this.m_rd.DrawRotatedContourStringBatch(intensityGridSeries.naugz, true);
											}
											else {
												this.m_rd.DrawRotatedContourStringBatch(intensityGridSeries.naugz, false);
											}
										}
										m_rd.EnableAntiAlias(false);
									}
								}
								else
									if (intensityGridSeries.naugg != null) {
									m_rd.EnableAntiAlias(intensityGridSeries.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
									global::ElvaRo.RenderingEngine.DrawData oClippingRegion = null;
									int iCount = 0;
									if (intensityGridSeries.m_contourLabelsOptions.m_bVisible && intensityGridSeries.nauha != null) {
										iCount = intensityGridSeries.nauha.Count;
										if (( intensityGridSeries.m_intensitySeriesStencil == null ) ||
											( intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData == null ) ||
											( 0 >= intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count )) {
											if (( intensityGridSeries.m_intensitySeriesStencil == null ) ||
												( intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData == null ) ||
												( 0 >= intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count )) {
												if (intensityGridSeries.m_aClipAreas == null || intensityGridSeries.m_aClipAreas.Count == 0)
													this.m_rd.DrawDataAsStencil(lmtke);
											}
										}
									}
									for (int i2 = 0; i2 < iCount; i2++) {
										ElvaRo.RenderingDefinitions.RectangleRD oRect = intensityGridSeries.nauha[i2].m_rectFTextMeasured;
										// Pass 1 cuts only the middle half of each label height. A
										// rectangle at Y 10 with height 20 becomes Y 15 with
										// height 10. Pass 0 cuts the full measured rectangle.
										oRect.Y = oRect.Y + oRect.Height / 4f;
										oRect.Height = oRect.Height / 2f;
										oClippingRegion = m_rd.MakeRectangleRotatedDrawData(oRect, intensityGridSeries.nauha[i2].m_dAngle, ElvaRo.RenderingDefinitions.ColorRD.White);
										m_rd.ClearDataFromStencil(oClippingRegion);
										global::ElvaRo.RenderingEngine.DrawData.Dispose(oClippingRegion);
									}
									global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref oClippingRegion);
									foreach (global::ElvaRo.RenderingEngine.DrawData cList in intensityGridSeries.naugg) {
										this.m_rd.DrawWithDrawData(cList);
									}
									m_rd.DisableStencil();
									if (intensityGridSeries.m_contourLabelsOptions.m_bVisible && intensityGridSeries.nauha != null) {
										bool bFirstMaskingHasBeenDone = false;
										if (( intensityGridSeries.m_intensitySeriesStencil != null ) &&
										( intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData != null ) &&
										( 0 < intensityGridSeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count )) {
											bDrawedClipEnd = ApplyAdditiveStencils(intensityGridSeries);
											bFirstMaskingHasBeenDone = true;
										}
										if (( intensityGridSeries.m_intensitySeriesStencil != null ) &&
										( intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData != null ) &&
										( 0 < intensityGridSeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count )) {
											ApplySubtractiveStencils(intensityGridSeries, bDrawedClipEnd);
											bFirstMaskingHasBeenDone = true;
										}
										if (bFirstMaskingHasBeenDone) {
											this.m_rd.DrawRotatedContourStringBatch(intensityGridSeries.nauha, true);
										}
										else {
											this.m_rd.DrawRotatedContourStringBatch(intensityGridSeries.nauha, false);
										}
									}
									m_rd.EnableAntiAlias(false);
								}
								// The naugh (pass 0, paged) or naugi (pass 1) data is drawn last
								// with anti-aliasing on, still under the series stencil.
								if (iPass == 0) {
									if (0 < intensityGridSeries.naugh[iIndx].paodn.Count) {
										this.m_rd.EnableAntiAlias(true);
										this.m_rd.DrawWithDrawData(intensityGridSeries.naugh[iIndx].paodn[0]);
										this.m_rd.EnableAntiAlias(false);
									}
								}
								else
										if (intensityGridSeries.naugi != null) {
									this.m_rd.EnableAntiAlias(true);
									this.m_rd.DrawWithDrawData(intensityGridSeries.naugi);
									this.m_rd.EnableAntiAlias(false);
								}
								// The stencil is disabled at the end of each series so the next
								// one starts unmasked.
								this.m_rd.DisableStencil();
							}
						}
					}
				}
			}
			// Restores back-face culling and the clip rectangle saved before the loop.
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
			this.m_rd.SetClipRect(oGraphArea);
		}

		/// <summary>
		/// Writes the additive stencil areas of a series into the stencil buffer. naurp holds mesh
		/// arrays per polygon, and naurq holds a parallel bool per mesh. With m_bIgnoreHoles every
		/// mesh is drawn in. Otherwise a true flag clears that mesh and a false flag draws it.
		/// Areas with null naurp are skipped. Returns true once any polygon has a non-empty mesh
		/// array.
		/// </summary>
		private bool ApplyAdditiveStencils(ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase series) {
			bool bHasClipped = false;
			System.Collections.Generic.IList<ElvaRo.WinForms.Charting.Maps.StencilArea>
				listAdditiveStencilData = series.m_intensitySeriesStencil.m_listAdditiveStencilData;
			for (int iAreaCount = ( listAdditiveStencilData ).Count, iArea = 0; iArea < iAreaCount; iArea++) {
				if (listAdditiveStencilData[iArea].naurp != null) {
					int iPolygonCount = listAdditiveStencilData[iArea].naurp.Count;
					bool bIgnoreHoles = listAdditiveStencilData[iArea].m_bIgnoreHoles;
					for (int iPolygon = 0; iPolygon < iPolygonCount; iPolygon++) {
						global::ElvaRo.RenderingEngine.DrawData[] oMesh = listAdditiveStencilData[iArea].naurp[iPolygon];
						if (oMesh != null && oMesh.Length != 0) {
							bHasClipped = true;
							bool[] oAdd = listAdditiveStencilData[iArea].naurq[iPolygon];
							int iLen = oMesh.Length;
							if (bIgnoreHoles) {
								for (int iMesh = 0; iMesh < iLen; iMesh++) {
									m_rd.DrawDataAsStencil(oMesh[iMesh]);
								}
							}
							else {
								for (int iMesh = 0; iMesh < iLen; iMesh++) {
									if (oAdd[iMesh])
										m_rd.ClearDataFromStencil(oMesh[iMesh]);
									else
										m_rd.DrawDataAsStencil(oMesh[iMesh]);
								}
							}
						}
					}
				}
			}
			return bHasClipped;
		}

		/// <summary>
		/// Applies the subtractive areas, using bAdditiveApplied (the result of
		/// ApplyAdditiveStencils) to pick the mode. With m_bIgnoreHoles, false-flagged meshes are
		/// cleared only after an additive pass, and nothing is done otherwise. Without it, after an
		/// additive pass true-flagged meshes are drawn and false-flagged ones cleared. Without an
		/// additive pass only true-flagged meshes are drawn.
		/// </summary>
		private void ApplySubtractiveStencils(ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase series, bool bAdditiveApplied) {
			System.Collections.Generic.IList<ElvaRo.WinForms.Charting.Maps.StencilArea>
				listSubtractiveStencilData = series.m_intensitySeriesStencil.m_listSubtractiveStencilData;
			for (int iAreaCount = ( listSubtractiveStencilData ).Count, iArea = 0; iArea < iAreaCount; iArea++) {
				if (listSubtractiveStencilData[iArea].naurp != null) {
					int iPolygonCount = listSubtractiveStencilData[iArea].naurp.Count;
					bool bIgnoreHoles = listSubtractiveStencilData[iArea].m_bIgnoreHoles;
					for (int iPolygon = 0; iPolygon < iPolygonCount; iPolygon++) {
						global::ElvaRo.RenderingEngine.DrawData[] oMesh = listSubtractiveStencilData[iArea].naurp[iPolygon];
						if (oMesh != null && oMesh.Length != 0) {
							bool[] oAdd = listSubtractiveStencilData[iArea].naurq[iPolygon];
							int iLen = oMesh.Length;
							if (bIgnoreHoles) {
								if (bAdditiveApplied) {
									for (int iMesh = 0; iMesh < iLen; iMesh++) {
										if (!oAdd[iMesh]) {
											m_rd.ClearDataFromStencil(oMesh[iMesh]);
										}
									}
								}
							}
							else {
								if (bAdditiveApplied) {
									for (int iMesh = 0; iMesh < iLen; iMesh++) {
										if (oAdd[iMesh]) {
											m_rd.DrawDataAsStencil(oMesh[iMesh]);
										}
										else {
											m_rd.ClearDataFromStencil(oMesh[iMesh]);
										}
									}
								}
								else {
									for (int iMesh = 0; iMesh < iLen; iMesh++) {
										if (oAdd[iMesh]) {
											m_rd.DrawDataAsStencil(oMesh[iMesh]);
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
		/// Draws one surface fill chosen by pass (0 or 1) and draw index (0 normal, else cross).
		/// Pixel rendering draws the grid's m_ddPixelMap0/1. Otherwise the static vertex and index
		/// buffers are used when present, and draw data is used if not. The cross draw reuses the
		/// pass's vertex buffer with the cross index buffer. bPixelRendering is only read for draw
		/// index 0.
		/// </summary>
		private void DrawIntensitySurfaceData(ElvaRo.WinForms.Charting.SeriesXY.IntensitySeriesBase series, int iPass, int iDrawIndex, bool bPixelRendering) {
			if (iPass == 0) {
				if (iDrawIndex == 0) {
					if (bPixelRendering) {
						if (series is ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries) {
							ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries cIntensityGridSeries = (ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries)series;
							ElvaRo.RenderingDefinitions.TextureAddress oAddressU_old = ElvaRo.RenderingDefinitions.TextureAddress.Wrap;
							ElvaRo.RenderingDefinitions.TextureAddress oAddressV_old = ElvaRo.RenderingDefinitions.TextureAddress.Wrap;
							int iBorderColor_old = 0;
							// Sampler state is read back only where the renderer supports it.
							// Otherwise Wrap, Wrap and 0 are what gets restored afterwards.
							if (this.m_rd.SupportGettingSamplerState()) {
								oAddressU_old = (ElvaRo.RenderingDefinitions.TextureAddress)this.m_rd.GetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU);
								oAddressV_old = (ElvaRo.RenderingDefinitions.TextureAddress)this.m_rd.GetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV);
								iBorderColor_old = this.m_rd.GetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor);
							}
							// Clamp addressing with border color 0 is set only around the
							// pixel-map draw, and the previous state is set again right after.
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, ElvaRo.RenderingDefinitions.TextureAddress.Clamp);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, ElvaRo.RenderingDefinitions.TextureAddress.Clamp);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
							this.m_rd.DrawWithDrawData(cIntensityGridSeries.m_ddPixelMap0); // Draw shading

							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, oAddressU_old);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, oAddressV_old);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, iBorderColor_old);
						}
					}
					else {
						if (series.m_vbStaticSurface0 != null) {
							this.m_rd.DrawWithVertexAndIndexBufferData(series.m_vbStaticSurface0, series.m_ibStaticSurface0, series.m_staticSurfaceDrawDataType, series.naugr);
						}
						else {
							// Pass 0 draw data is paged: the active page index selects the list,
							// and only its first entry is drawn.
							int iIndx = series.GetAndAddActivePageIndex();
							if (0 < series.m_ddIntensity0[iIndx].paodn.Count) {
								this.m_rd.DrawWithDrawData(series.m_ddIntensity0[iIndx].paodn[0]);
							}
						}
					}
				}
				else {
					if (series.m_ibStaticSurfaceCross0 != null) {
						this.m_rd.DrawWithVertexAndIndexBufferData(series.m_vbStaticSurface0, series.m_ibStaticSurfaceCross0, series.m_staticSurfaceDrawDataType, series.naugr);
					}
					else {
						int iIndx = series.GetAndAddActivePageIndex();
						if (series.m_ddIntensityCross0[iIndx].paodn.Count > 0) {
							this.m_rd.DrawWithDrawData(series.m_ddIntensityCross0[iIndx].paodn[0]);
						}
					}
				}
			}
			else
				if (iPass == 1) {
				if (iDrawIndex == 0) {
					if (bPixelRendering) { // shading
						if (series is ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries) {
							ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries cIntensityGridSeries = (ElvaRo.WinForms.Charting.SeriesXY.IntensityGridSeries)series;
							ElvaRo.RenderingDefinitions.TextureAddress oAddressU_old = ElvaRo.RenderingDefinitions.TextureAddress.Wrap;
							ElvaRo.RenderingDefinitions.TextureAddress oAddressV_old = ElvaRo.RenderingDefinitions.TextureAddress.Wrap;
							int iBorderColor_old = 0;
							// The same save, clamp and restore sequence as pass 0, around the pass
							// 1 pixel map.
							if (this.m_rd.SupportGettingSamplerState()) {
								oAddressU_old = (ElvaRo.RenderingDefinitions.TextureAddress)this.m_rd.GetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU);
								oAddressV_old = (ElvaRo.RenderingDefinitions.TextureAddress)this.m_rd.GetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV);
								iBorderColor_old = this.m_rd.GetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor);
							}
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, ElvaRo.RenderingDefinitions.TextureAddress.Clamp);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, ElvaRo.RenderingDefinitions.TextureAddress.Clamp);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
							this.m_rd.DrawWithDrawData(cIntensityGridSeries.m_ddPixelMap1); // Draw shading

							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, oAddressU_old);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, oAddressV_old);
							this.m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, iBorderColor_old);
						}
					}
					else {
						if (series.m_vbStaticSurface1 != null) {
							this.m_rd.DrawWithVertexAndIndexBufferData(series.m_vbStaticSurface1, series.m_ibStaticSurface1, series.m_staticSurfaceDrawDataType, series.naugr);
						}
						else {
							// Pass 1 draw data is a single object rather than a paged list.
							this.m_rd.DrawWithDrawData(series.m_ddIntensity1);
						}
					}
				}
				else {
					if (series.m_ibStaticSurfaceCross1 != null) {
						this.m_rd.DrawWithVertexAndIndexBufferData(series.m_vbStaticSurface1, series.m_ibStaticSurfaceCross1, series.m_staticSurfaceDrawDataType, series.naugr);
					}
					else {
						this.m_rd.DrawWithDrawData(series.m_ddIntensityCross1);
					}
				}
			}
		}
		/// <summary>
		/// Returns true as soon as one event marker of the series is visible. A null marker list
		/// counts as none.
		/// </summary>
		private bool HasVisibleEventMarkers(ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase series) {
			int iCount = series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0;
			for (int i = 0; i < iCount; i++) {
				if (series.m_listSeriesEventMarkers[i].m_bVisible) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Filters the line series of the axis and passes the qualifying ones on in their original
		/// order. dMin, dMax, iPass, the aux values and bForceRebuild go to ProcessLineSeries
		/// unchanged.
		/// </summary>
		private void DrawLineSeriesOfAxisX(ElvaRo.WinForms.Charting.Axes.AxisX axisX, double dMin, double dMax, int iPass, double dAuxValue, int iAuxIndex, bool bForceRebuild) {
			if (m_rd == null) {
				return;
			}

			// Only passes 0 and 1 are drawn.
			if (iPass < 0 || iPass > 1) {
				return;
			}
			System.Collections.Generic.IList<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase>
				listLineSeries = m_viewXY.GetLineSeriesOfAxisX(axisX);
			System.Collections.Generic.List<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase>
				listValidLineSeries = new System.Collections.Generic.List<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase>();
			foreach (ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase sLineSeries in listLineSeries) {
				// && binds tighter than ||, so a series qualifies when it is visible and has
				// points, or when it has any visible event marker, even if it is hidden or empty.
				if (sLineSeries.m_bVisible && sLineSeries.HasPoints() || HasVisibleEventMarkers(sLineSeries)) {
					listValidLineSeries.Add(sLineSeries);
				}

				// ChangeParentChartNode runs for every series of the axis, not only for the series passed on.
				if (sLineSeries != null) {
					sLineSeries.ChangeParentChartNode(m_viewXY);
				}
			}
			// ProcessLineSeries is called only when at least one series qualifies.
			if (0 < listValidLineSeries.Count) {
				ProcessLineSeries(listValidLineSeries, iAuxIndex, dAuxValue, iPass, dMin, dMax, bForceRebuild);
			}
		}
	}
}
