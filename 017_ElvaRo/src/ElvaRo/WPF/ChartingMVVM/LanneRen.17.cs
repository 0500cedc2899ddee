/*
 * Draws the polar view's content through the rendering device m_rd: round items (series and
 * intensity grids) axis by axis, sectors filtered by their behind flag, event markers and
 * annotations. Each pass reads the shared m_viewPolar lists. Each item or sector sets its own clip
 * region, antialiasing and shader state, and undoes them once drawn. Highlighting works by
 * blending colours for the current frame only. Each item's mtyin flag carries its highlight state
 * into the next frame, where it makes mtyqa be called again.
 */
#pragma warning disable 1685

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen : global::System.Windows.Controls.ContentControl, global::System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, global::System.IDisposable
	{
		/// <summary>
		/// Loops over axes, then over the items from mtyon, so items are drawn grouped by axis and
		/// in list order within an axis; an item is drawn only under the axis stored in its mtwmx.
		/// </summary>
		private void mtvmk()
		{
			if (!(this.m_viewPolar == null) && this.m_viewPolar.m_listAxesPolar != null)
			{
				global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase> listSeriesPolar = this.m_viewPolar.mtyon();
				ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase eleHighlighted = null;
				if (this.m_viewPolar.mtxni.mtsbb is ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase roundItem)
				{
					eleHighlighted = roundItem;
				}
				for (int i = 0; i < this.m_viewPolar.m_listAxesPolar.Count; i++)
				{
					ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar = this.m_viewPolar.m_listAxesPolar[i];
					for (int j = 0; j < listSeriesPolar.Count; j++)
					{
						ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase roundItemBase = listSeriesPolar[j];
						if (roundItemBase != null)
						{
							roundItemBase.muegn(this.m_viewPolar);
						}
						if (roundItemBase.m_bVisible && roundItemBase.mtwmx == axisPolar)
						{
							bool bDrawIsHighlight = false;
							// Violet is only a starting value; the highlighted-series branch below
							// is the only place that replaces colorPrev and colorNow.
							ElvaRo.RenderingDefinitions.ColorRD colorPrev = ElvaRo.RenderingDefinitions.ColorRD.Violet;
							bool bIsHighlighted = roundItemBase.IsHighlighted();
							ElvaRo.RenderingDefinitions.ColorRD colorNow = colorPrev;
							if (bIsHighlighted && roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar PolarSeriesBase)
							{
								bDrawIsHighlight = true;
								colorPrev = PolarSeriesBase.m_lineStyle.mtsnw;
								// Blink blends with mtuqh and counts the blinking series in mtuqz,
								// Simple blends with a default colour, and any other mode cancels
								// the highlight for this frame.
								if (roundItemBase.m_mouseHighlight == Highlight.Blink)
								{
									this.mtuqz++;
									roundItemBase.mtups = true;
									colorNow = this.mtuqh;
								}
								else if (roundItemBase.m_mouseHighlight == Highlight.Simple)
								{
									roundItemBase.mtups = true;
									colorNow = global::jjkrh.mttis(DefaultColors.mtujj);
								}
								else
								{
									roundItemBase.mtups = false;
									colorNow = colorPrev;
									bIsHighlighted = false;
								}
								// Area series keep their colour in muasc, not in the line style,
								// so the saved colour and the blend target differ by series type;
								// both get a 50.0 blend toward colorNow.
								if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar areaSeriesPolar2)
								{
									colorPrev = areaSeriesPolar2.muasc;
									if (bIsHighlighted)
									{
										areaSeriesPolar2.muasc = colorPrev.mtssg(colorNow, 50.0);
									}
								}
								else if (bIsHighlighted)
								{
									PolarSeriesBase.m_lineStyle.mtsnw = colorPrev.mtssg(colorNow, 50.0);
								}
							}
							else
							{
								roundItemBase.mtups = false;
							}
							if (roundItemBase.mtyin || (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar seriesPolar && !seriesPolar.muarr) || eleHighlighted != null || bIsHighlighted)
							{
								roundItemBase.mtyqa(0.0);
							}
							if (roundItemBase.ClipInsideGraph || roundItemBase.m_centerClipping == CenterClipping.InnerCircle)
							{
								this.m_viewPolar.mtyjw();
								global::jjksk clipViewport = this.ViewPolar.mtyjy(axisPolar, roundItemBase.ClipInsideGraph, roundItemBase.m_centerClipping == CenterClipping.InnerCircle);
								this.m_rd.mttdh(this.mtuuc, 0);
								if (roundItemBase.ClipInsideGraph)
								{
									this.m_rd.mttdg(clipViewport);
								}
								else
								{
									this.m_rd.mttdg(this.mtuym);
									this.m_rd.mtteq(clipViewport);
								}
							}
							this.m_rd.mtten(bAntialias: true);
							// Palette colouring needs a palette with at least one step, and for
							// series also a ColorStyle other than Same.
							bool bDrawPaletteColoring = roundItemBase.m_palette != null && roundItemBase.m_palette.Steps.Count > 0;
							if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar SeriesPolarBase)
							{
								if (SeriesPolarBase.muarn != null)
								{
									// muarn is drawn before any palette shader is set up and
									// regardless of bIsInShowSpan.
									this.m_rd.mttde(SeriesPolarBase.muarn);
								}
								bDrawPaletteColoring &= SeriesPolarBase.ColorStyle != ColorStyles.Same;
							}
							ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar SeriesPolarIntGrid = roundItemBase as ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar;
							if (SeriesPolarIntGrid != null)
							{
								SeriesPolarIntGrid.muasr();
							}
							if (bDrawPaletteColoring)
							{
								this.m_rd.mueal(true);
								roundItemBase.m_palette.mtxeh();
								// The multi-colour effect is sized by the palette's mtxec entry
								// count, which also bounds the gValues and gColors arrays set
								// below.
								this.m_rd.mudvj(this.m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[1] { roundItemBase.m_palette.mtxec.Count }));
								// Only DirectX 12 with an intensity grid gets the dedicated shader
								// and its geometry parameters; every other case uses
								// PolarIntensityGrid with snippet types 6 or 7 instead of 0 or 1.
								if (this.m_rd.muduu() == ElvaRo.RenderingEngine.RenderingAPIType.DirectX12 && SeriesPolarIntGrid != null)
								{
									this.m_rd.mudvq(ElvaRo.RenderingDefinitions.ShaderType.PolarIntensityGridDX12);
									this.m_rd.mudvr("gSnippetType", (roundItemBase.m_palette.m_type == ElvaRo.RenderingDefinitions.PaletteType.Gradient) ? 0 : 1);
									// Orthographic projection from 0 to mturc horizontally and
									// from mturb at the bottom to 0 at the top, so y grows
									// downward as in screen pixels.
									this.m_rd.mudvr("gProjection", global::SharpDX.Matrix.OrthoOffCenterLH(0f, mturc, mturb, 0f, 0f, 1f));
									this.m_rd.mudvr("gCenterPoint", new global::SharpDX.Vector2(SeriesPolarIntGrid.muasj.X, SeriesPolarIntGrid.muasj.Y));
									this.m_rd.mudvr("gStartDegree", SeriesPolarIntGrid.muasn);
									this.m_rd.mudvr("gDegreeRange", SeriesPolarIntGrid.muaso);
									this.m_rd.mudvr("gResolution", (float)SeriesPolarIntGrid.muasl);
									this.m_rd.mudvr("gCustomData", SeriesPolarIntGrid.muasp);
								}
								else
								{
									this.m_rd.mudvq(ElvaRo.RenderingDefinitions.ShaderType.PolarIntensityGrid);
									this.m_rd.mudvr("gSnippetType", (roundItemBase.m_palette.m_type == ElvaRo.RenderingDefinitions.PaletteType.Gradient) ? 6 : 7);
								}
								// gValues[k] and gColors[k] pair by index. For example, entries
								// with max values 10, 20 and 30 give gValueCount 3 and
								// gValues[0..2] = 10, 20, 30.
								float[] rangeValues = this.mtvml(roundItemBase.m_palette);
								this.m_rd.mudvr("gValueCount", roundItemBase.m_palette.mtxec.Count);
								for (int k = 0; k < roundItemBase.m_palette.mtxec.Count; k++)
								{
									this.m_rd.mudvr("gValues[" + k + "]", rangeValues[k]);
									ElvaRo.RenderingDefinitions.ColorRD colorRd = roundItemBase.m_palette.mtxec[k].mtsnw;
									// A highlighted item tints every palette colour 50.0 toward
									// colorNow, just as its line colour is tinted.
									if (bIsHighlighted)
									{
										colorRd = colorRd.mtssg(colorNow, 50.0);
									}
									this.m_rd.mudvr<global::SharpDX.Mathematics.Interop.RawColor4>("gColors[" + k + "]", global::jjkop.mtsua(colorRd));
								}
								this.m_rd.mudvs();
								this.m_rd.mudvm();
								this.m_rd.mudvo(0);
							}
							if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar seriesAntialias)
							{
								this.m_rd.mtten(seriesAntialias.m_lineStyle.m_enumAntiAliasing == ElvaRo.RenderingEngine.LineAntialias.Normal);
							}
							// The angle bounds are double.MinValue and double.MaxValue, so min and
							// max span the item's whole angle range.
							roundItemBase.GetMinMaxFromAngleRange(out var minValue, out var maxValue, double.MinValue, double.MaxValue);
							double centerX;
							double centerY;
							axisPolar.mucxf(out centerX, out centerY);
							// False when the item lies fully inside a clipped centre. With
							// InnerCircle: max below m_dMinAmplitude, or min above m_dMaxAmplitude
							// on a reversed axis. With Center: the same tests against mucyh / 2 /
							// -centerY + m_dMaxAmplitude, or mucyh / 2 / centerY + m_dMinAmplitude
							// when reversed. Any other clipping mode leaves it true.
							bool bIsInShowSpan = (roundItemBase.m_centerClipping != CenterClipping.InnerCircle || axisPolar.m_bAmplitudeReversed || !(maxValue < axisPolar.m_dMinAmplitude)) && (roundItemBase.m_centerClipping != CenterClipping.InnerCircle || !axisPolar.m_bAmplitudeReversed || !(minValue > axisPolar.m_dMaxAmplitude)) && (roundItemBase.m_centerClipping != CenterClipping.Center || axisPolar.m_bAmplitudeReversed || !(maxValue < axisPolar.mucyh / 2.0 / -centerY + axisPolar.m_dMaxAmplitude)) && !(roundItemBase.m_centerClipping == CenterClipping.Center && axisPolar.m_bAmplitudeReversed && minValue > axisPolar.mucyh / 2.0 / centerY + axisPolar.m_dMinAmplitude);
							if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series2 && series2.muaro != null && bIsInShowSpan)
							{
								this.m_rd.mttde(series2.muaro);
							}
							if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.IntensityGridSeriesPolar SeriesPolarIntGrid2)
							{
								this.m_rd.mueby(ref SeriesPolarIntGrid2.muasi, SeriesPolarIntGrid2.muasj, (float)SeriesPolarIntGrid2.muasn, SeriesPolarIntGrid2.muaso, (float)SeriesPolarIntGrid2.muasl, SeriesPolarIntGrid2.muasp);
							}
							if (bDrawPaletteColoring)
							{
								this.m_rd.mueal(false);
								this.m_rd.mudvp();
								this.m_rd.mudvn();
							}
							if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar series && series.muarp != null && bIsInShowSpan)
							{
								this.m_rd.mttde(series.muarp);
							}
							this.m_rd.mtten(bAntialias: false);
							if (roundItemBase.m_title.m_bVisible && bIsInShowSpan)
							{
								if (roundItemBase.m_title != null)
								{
									roundItemBase.m_title.muegn(roundItemBase);
								}
								this.mtvmv(axisPolar, roundItemBase);
							}
							// Puts back the colour saved before blending, so the next frame starts
							// from the unblended colour instead of blending an already blended
							// one.
							if (bIsHighlighted && roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.SeriesBasePolar PolarSeriesBaseH)
							{
								if (roundItemBase is ElvaRo.WPF.ChartingMVVM.SeriesPolar.AreaSeriesPolar area2)
								{
									area2.muasc = colorPrev;
								}
								else
								{
									PolarSeriesBaseH.m_lineStyle.mtsnw = colorPrev;
								}
							}
							if (roundItemBase.ClipInsideGraph || roundItemBase.m_centerClipping == CenterClipping.InnerCircle)
							{
								this.m_rd.mttdk();
							}
							roundItemBase.mtyin = bDrawIsHighlight;
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects each palette entry's m_dMaxValue as a float in entry order, for the shader's
		/// gValues; a null palette gives an empty array.
		/// </summary>
		private float[] mtvml(ElvaRo.WPF.ChartingMVVM.SeriesPolar.ValueRangePalette palette)
		{
			if (palette == null)
			{
				return new float[0];
			}
			float[] array = new float[palette.mtxec.Count];
			for (int i = 0; i < palette.mtxec.Count; i++)
			{
				array[i] = (float)palette.mtxec[i].m_dMaxValue;
			}
			return array;
		}

		/// <summary>
		/// Draws sectors whose m_bIsBehind equals bBehind, so behind and front sectors can be drawn
		/// in separate passes; per axis, only sectors assigned to that axis are drawn.
		/// </summary>
		private void mtvmm(bool bBehind)
		{
			if (!(this.m_viewPolar == null) && this.m_viewPolar.m_listAxesPolar != null)
			{
				foreach (var axisPolar in this.m_viewPolar.m_listAxesPolar)
				{
					if (this.m_viewPolar.m_listSectors == null)
					{
						continue;
					}
					foreach (ElvaRo.WPF.ChartingMVVM.SeriesPolar.Sector sector in this.m_viewPolar.m_listSectors)
					{
						if (sector != null)
						{
							sector.muegn(this.m_viewPolar);
						}
						// An unassigned sector gets its axis from m_iAssignPolarAxisIndex only
						// when the index is in range. For example, index 2 with two axes leaves it
						// unassigned, and it is skipped.
						if (sector.mtwmx == null && 0 <= sector.m_iAssignPolarAxisIndex && sector.m_iAssignPolarAxisIndex < this.m_viewPolar.m_listAxesPolar.Count)
						{
							sector.mtwmx = this.m_viewPolar.m_listAxesPolar[sector.m_iAssignPolarAxisIndex];
						}
						if (sector.mtwmx == null || sector.mtwmx != axisPolar || !sector.m_bVisible || sector.m_bIsBehind != bBehind)
						{
							continue;
						}
						bool bDrawIsHighlight = false;
						// A sector with nonzero mtwlw becomes the view's mtsbb, but only if no
						// other object has claimed it yet.
						if (sector.mtwlw != 0 && this.m_viewPolar.mtxni.mtsbb == null)
						{
							this.m_viewPolar.mtxni.mtsbb = sector;
						}
						if (sector.IsHighlighted())
						{
							bDrawIsHighlight = true;
							// mtuqw is one shared fill, rewritten for each highlighted sector as
							// its fill colour blended 50.0 toward mtuqk when blinking or toward
							// white otherwise.
							if (sector.m_mouseHighlight == Highlight.Blink)
							{
								sector.mtups = true;
								this.mtuqw.mtsnw = sector.Fill.mtsnw.mtssg(this.mtuqk, 50.0);
							}
							else
							{
								sector.mtups = true;
								this.mtuqw.mtsnw = sector.Fill.mtsnw.mtssg(ElvaRo.RenderingDefinitions.ColorRD.White, 50.0);
							}
						}
						else
						{
							sector.mtups = false;
						}
						if (sector.mtyin || sector.mtwly || bDrawIsHighlight)
						{
							sector.mtyqa();
						}
						if (sector.muatb != null)
						{
							// A solid, non-bitmap fill is drawn by recolouring the sector geometry
							// directly. Other fills clip to the geometry and paint its bounding
							// rectangle muasy with mtvpt, then paint the highlight fill over it.
							bool bSolidFill = sector.m_fill.m_enumStyle != ElvaRo.RenderingDefinitions.RectFillStyle.Bitmap && sector.m_fill.m_enumGradientFillType == ElvaRo.RenderingDefinitions.GradientFill.Solid;
							this.m_rd.mtten(bAntialias: true);
							if (bSolidFill)
							{
								if (sector.IsHighlighted())
								{
									this.m_rd.mudzh(sector.muatb, this.mtuqw.mtsnw.Color);
								}
								else
								{
									this.m_rd.mudzh(sector.muatb, sector.m_fill.mtsnw.Color);
								}
								this.m_rd.mttde(sector.muatb);
							}
							else
							{
								this.m_rd.mttdh(this.mtuuc, 0);
								this.m_rd.mttdg(sector.muatb);
								// The bounds are truncated to ints for the rectangle argument,
								// while the float bounds muasy are passed too.
								var rectSector = new ElvaRo.RenderingDefinitions.RectangleRD((int)sector.muasy.X, (int)sector.muasy.Y, (int)sector.muasy.Width, (int)sector.muasy.Height);
								this.mtvpt(sector.muasy, sector.m_fill, bDraw3D: false, rectSector);
								if (sector.IsHighlighted())
								{
									this.mtvpt(sector.muasy, this.mtuqw, bDraw3D: false, rectSector);
								}
								this.m_rd.mttdk();
							}
						}
						if (sector.muatc != null)
						{
							this.m_rd.mtten(sector.m_lineStyleBorder.m_enumAntiAliasing == ElvaRo.RenderingEngine.LineAntialias.Normal);
							// Only inside-graph clipping clips the border; the viewport is
							// requested without the inner-circle flag.
							bool bIsClippingInner = sector.ClipInsideGraph;
							if (bIsClippingInner)
							{
								this.m_viewPolar.mtyjw();
								global::jjksk viewport = ViewPolar.mtyjy(axisPolar, true, false);
								this.m_rd.mttdh(this.mtuuc, 0);
								this.m_rd.mttdg(viewport);
							}
							this.m_rd.mttde(sector.muatc);
							if (bIsClippingInner)
							{
								this.m_rd.mttdk();
							}
							this.m_rd.mtten(bAntialias: false);
						}
						ElvaRo.WPF.ChartingMVVM.Titles.PolarSectorTitle title = sector.m_title;
						axisPolar.mucxf(out var cx, out var cy);
						axisPolar.mucxg(0.0, sector.m_dMinAmplitude, cx, cy, out var xMin, out var yMin);
						axisPolar.mucxg(0.0, sector.m_dMaxAmplitude, cx, cy, out var xMax, out var yMax);
						// Skips the title when hidden, when inside-graph clipping puts the inner
						// amplitude point (maximum on a reversed axis) past the view (mtsmv()
						// above 1.0), or under the same centre-clipping tests used for series.
						// mtyin is still updated before continuing.
						if (!title.m_bVisible || (sector.ClipInsideGraph && !axisPolar.m_bAmplitudeReversed && axisPolar.m_ViewBase.mtyjr(new ElvaRo.RenderingDefinitions.PointFloat(xMin, yMin), bOnlyView: false).mttkk().mtsmv() > 1.0) || (sector.ClipInsideGraph && axisPolar.m_bAmplitudeReversed && axisPolar.m_ViewBase.mtyjr(new ElvaRo.RenderingDefinitions.PointFloat(xMax, yMax), bOnlyView: false).mttkk().mtsmv() > 1.0) || (sector.CenterClipping == CenterClipping.InnerCircle && !axisPolar.m_bAmplitudeReversed && sector.m_dMaxAmplitude < axisPolar.m_dMinAmplitude) || (sector.CenterClipping == CenterClipping.InnerCircle && axisPolar.m_bAmplitudeReversed && sector.m_dMinAmplitude > axisPolar.m_dMaxAmplitude) || (sector.CenterClipping == CenterClipping.Center && !axisPolar.m_bAmplitudeReversed && sector.m_dMaxAmplitude < axisPolar.mucyh / 2.0 / (double)(0f - cy) + axisPolar.m_dMaxAmplitude) || (sector.CenterClipping == CenterClipping.Center && axisPolar.m_bAmplitudeReversed && sector.m_dMinAmplitude > axisPolar.mucyh / 2.0 / (double)cy + axisPolar.m_dMinAmplitude))
						{
							sector.mtyin = bDrawIsHighlight;
							continue;
						}
						System.Collections.Generic.List<global::jjkoa> titleObjects = this.m_viewPolar.mtyjh;
						global::jjkol titleFont = title.mtsaa;
						// The text size is measured only while mtsnr is empty, then kept on the
						// title for later frames.
						if (title.mtsnr == ElvaRo.RenderingDefinitions.RectangleRD.Empty)
						{
							title.mtsnr = this.mtuvd(title.m_strTitleText, titleFont);
						}
						if (title.mtwmu)
						{
							// When mtwmu is set, the axis recomputes the title position into muasz
							// each frame.
							sector.muasz = axisPolar.muelb(title);
						}
						var titleObject = new global::jjkoa(sector, title, title.m_strTitleText, sector.muasz, titleFont, title.mtsnw, global::jjkmq.mtsix, global::jjkmq.mtsix, title.m_dAngle, ref title.mtsnr);
						if (this.m_viewPolar.mtxni.mtsbb == title && title.m_mouseHighlight != 0)
						{
							titleObject.mtsnw = this.mtvpy(title);
						}
						// Shadow objects are added to the list ahead of the title object itself.
						titleObjects.AddRange((global::System.Collections.Generic.IEnumerable<global::jjkoa>)title.m_shadow.mtxcn(titleObject));
						titleObjects.Add(titleObject);
						ElvaRo.RenderingDefinitions.PointFloat titleCenter = this.mtvij(titleObject, this.mtuvd);
						// Centres a rectangle of the measured size on the computed point. For
						// example, centre (100, 50) and size 40 by 20 give left 80 and top 40;
						// mtznt keeps an integer copy.
						ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD(titleCenter.X - title.mtsnr.Width / 2f, titleCenter.Y - title.mtsnr.Height / 2f, title.mtsnr.Width, title.mtsnr.Height);
						title.mtznt = new ElvaRo.RenderingDefinitions.RectangleRD((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
						this.mtvpu(rect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), title.m_fill, bDraw3D: false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.mtubx, title.m_border.mtuby, bCalcTriangle: false);
						// titleObjects is the view's own mtyjh list, appended to and passed whole
						// to mttdr without being cleared here.
						this.m_rd.mttdr(titleObjects, bDisposeImmutable: false);
						sector.mtyin = bDrawIsHighlight;
					}
				}
			}
		}

		/// <summary>
		/// Gathers every marker's render objects across all axes into one list and draws them in a
		/// single mttdr call, skipped when the list is empty, then disposes each object itself.
		/// </summary>
		private void mtvmn()
		{
			if (this.m_viewPolar.m_listAxesPolar != null)
			{
				var objList = new global::System.Collections.Generic.List<global::jjkoa>();
				for (int i = 0; i < this.m_viewPolar.m_listAxesPolar.Count; i++)
				{
					ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar eleAxisPolar = this.m_viewPolar.m_listAxesPolar[i];
					foreach (ElvaRo.WPF.ChartingMVVM.EventMarkers.PolarEventMarker eventMarker in this.m_viewPolar.m_listEventMarkers)
					{
						if (eventMarker != null)
						{
							eventMarker.muegn(this.m_viewPolar);
						}
						if (!(eventMarker.mtwmx != eleAxisPolar) && eventMarker.m_bVisible)
						{
							var markerObjects = new global::System.Collections.Generic.List<global::jjkoa>();
							this.mtvmo(eventMarker, markerObjects);
							objList.AddRange(markerObjects);
						}
					}
				}
				if (objList.Count > 0)
				{
					this.m_rd.mttdr(objList, bDisposeImmutable: false);
				}
				foreach (global::jjkoa obj in objList)
				{
					obj.Dispose();
				}
			}
		}

		/// <summary>
		/// Places the marker at its angle (radians converted to degrees) and amplitude, shifted by
		/// m_offset. It adds nothing when the marker has no axis or falls in a clipped region,
		/// using the same tests as sector titles.
		/// </summary>
		private void mtvmo(ElvaRo.WPF.ChartingMVVM.EventMarkers.PolarEventMarker eventMarker, global::System.Collections.Generic.List<global::jjkoa> objects)
		{
			ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar = eventMarker.mtwmx;
			if (axisPolar == null)
				return;

			axisPolar.mucxf(out double cx, out double cy);
			axisPolar.mucxg(ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.RadToDeg(eventMarker.mtsnz), eventMarker.m_dAmplitude, cx, cy, out float x, out float y, bCenter: false);
			ElvaRo.RenderingDefinitions.PointFloat markerPoint = new ElvaRo.RenderingDefinitions.PointFloat(x, y) + global::jjkrh.mttkk(eventMarker.m_offset);
			if ((eventMarker.ClipInsideGraph && !(axisPolar.m_ViewBase.mtyjr(markerPoint, bOnlyView: false).mttkk().mtsmv() <= 1.0)) || (eventMarker.m_CenterClipping == CenterClipping.InnerCircle && !axisPolar.m_bAmplitudeReversed && eventMarker.m_dAmplitude < axisPolar.m_dMinAmplitude) || (eventMarker.m_CenterClipping == CenterClipping.InnerCircle && axisPolar.m_bAmplitudeReversed && eventMarker.m_dAmplitude > axisPolar.m_dMaxAmplitude) || (eventMarker.m_CenterClipping == CenterClipping.Center && !axisPolar.m_bAmplitudeReversed && eventMarker.m_dAmplitude < axisPolar.mucyh / 2.0 / (double)(0f - cy) + axisPolar.m_dMaxAmplitude) || (eventMarker.m_CenterClipping == CenterClipping.Center && axisPolar.m_bAmplitudeReversed && eventMarker.m_dAmplitude > axisPolar.mucyh / 2.0 / (double)cy + axisPolar.m_dMinAmplitude))
				return;

			this.mtvsv<PointShapeStyle>(markerPoint.X, markerPoint.Y, eventMarker, 0, ref objects, bInXHair: false, bXHair: true);
			// Stores the marker's drawn position from muccy, truncated to ints, in mucda and
			// mucdb.
			eventMarker.mucda = (int)eventMarker.muccy.X;
			eventMarker.mucdb = (int)eventMarker.muccy.Y;
		}

		/// <summary>
		/// Builds render objects for every visible annotation that has an axis and draws them in
		/// one mttdr call, even when the list is empty; unlike markers, the objects are not
		/// disposed here.
		/// </summary>
		private void mtvmp()
		{
			if (this.m_viewPolar.m_listAnnotations != null)
			{
				var objList = new global::System.Collections.Generic.List<global::jjkoa>();
				foreach (ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase eleAnnot in this.m_viewPolar.m_listAnnotations)
				{
					if (eleAnnot != null)
					{
						eleAnnot.muegn(this.m_viewPolar);
					}
					if (eleAnnot.m_bVisible && eleAnnot.mtwmx != null)
					{
						this.mtvmw(eleAnnot, ref objList);
					}
				}
				this.m_rd.mttdr(objList, bDisposeImmutable: false);
			}
		}
	}
}
