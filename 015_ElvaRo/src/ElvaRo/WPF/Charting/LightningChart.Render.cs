/*
 * Renders the 3D parts of the chart. It builds highlighted materials, draws 3D-anchored titles as
 * flat overlays, sets fade-away shader constants, lays out 3D bar series, classifies surface
 * wireframe modes and renders the 3D pie. RenderPie3D drives a pie frame: it draws the background
 * without depth testing, lays out the legend, sets viewport and camera, then calls
 * RenderPieSlices. RenderPieSlices sorts and draws the slices and then their titles through
 * RenderTitle3D. CalculateBarLayout first calls CreateBarGroups, which writes X offsets and group
 * links into every bar value, and then fills bottoms and group indices for the chosen grouping
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;

using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewPie3D;

using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using SharpDX;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener
	{
		#region Render

		/// <summary>
		/// Returns idrMaterial itself unless mesh m is the item under the mouse and its highlight
		/// mode is not None. In that case a new Material is built that copies ambient, diffuse and
		/// specular values and mixes the highlight colour 50 into the emissive one. Blink takes
		/// rbiwi as the highlight colour, Simple takes the default highlight gradient, and any
		/// other mode mixes the emissive colour with itself. idrMaterial's own fields are never
		/// written.
		/// </summary>
		RenderingEngineBase.Material GetHighlightedMaterial(RenderingEngineBase.Material idrMaterial, MeshModel m)
		{
			if (this.m_view3D.mibMouseOn.Item == m && m.m_mouseHighlight != Highlight.None)
			{
				ColorRD colorNew = idrMaterial.m_emissiveColor;
				if (m.m_mouseHighlight == Highlight.Blink)
				{
					// rbixa is incremented on every blinking evaluation, so each rendered
					// highlighted mesh advances it once.
					rbixa++;
					colorNew = this.rbiwi;
				}
				else if (m.m_mouseHighlight == Highlight.Simple)
				{
					colorNew = DefaultColors.SimpleHighlightGradient.ToColorRD();
				}

				RenderingEngineBase.Material rem = new RenderingEngineBase.Material();
				rem.m_ambientColor = idrMaterial.m_ambientColor;
				rem.m_diffuseColor = idrMaterial.m_diffuseColor;
				// The highlight colour is mixed into the source material's emissive colour.
				rem.m_emissiveColor = idrMaterial.m_emissiveColor.CalculateGradient(colorNew, 50);
				rem.m_fSpecularPower = idrMaterial.m_fSpecularPower;
				rem.m_specularColor = idrMaterial.m_specularColor;

				return rem;
			}
			return idrMaterial;
		}

		private void RenderTitle3D(PointFloat posn, SeriesTitle3DBase title)
		{
			// The measured text rectangle is a cache: an Empty value forces a new measurement,
			// which RenderPieSlices uses after it swaps the title text.
			if (title.m_rectTextMeasured == RectangleRD.Empty)
			{ title.m_rectTextMeasured = rbjbe(title.m_strTitleText, title.m_font); }

			List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> rtd = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();

			// move text onto given position
			RenderingDefinitions.PointFloat p = new RenderingDefinitions.PointFloat(posn.X, posn.Y);
			// The measured rectangle is passed by reference, so the constructor can write back to
			// the title's cached size.
			ElvaRo.RenderingDefinitions.BatchTextDrawItem lc = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(title, title, title.m_strTitleText, p, 
				title.m_font, title.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, title.m_dAngle, ref title.m_rectTextMeasured);

			// Hover highlighting is decided against rbiwc.mibMouseOn, and only the text colour
			// changes here.
			if (title == rbiwc.mibMouseOn.Item && title.m_mouseHighlight != Highlight.None)
			{
				lc.m_color = this.rbjwa(title);
			}

			// Shadow items go into the batch before the main item, so they are drawn first and end
			// up beneath the text.
			rtd.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(lc));
			rtd.Add(lc);

			RenderingDefinitions.PointFloat pf = this.rbjol(lc, rbjbe);
			// The rectangle is centred on pf with the cached text size, e.g. pf (200,100) and size
			// 80x20 give the rectangle (160,90,80,20).
			RectangleRD rect = new RectangleRD(pf.X - title.m_rectTextMeasured.Width / 2, pf.Y - title.m_rectTextMeasured.Height / 2,  title.m_rectTextMeasured.Width,  title.m_rectTextMeasured.Height);

			// for tooltip checking
			title.m_rectDraw.X = (int)rect.Location.X;
			// The draw rectangle is truncated to ints for hit testing, so a location of 160.7 is
			// stored as 160.
			title.m_rectDraw.Y = (int)rect.Location.Y;
			title.m_rectDraw.Width = (int)rect.Size.Width;
			title.m_rectDraw.Height = (int)rect.Size.Height;

			// When GetDirectX returns FeatureNumberViewPie3D, the XY draw state is initialised
			// before the overlay is drawn.
			if (m_rd.GetDirectX() == FeatureNumberViewPie3D)
			{ m_rd.InitializeXYDraw(); }


			// Depth testing is off while the fill and text are drawn, so 3D geometry cannot hide
			// the title. It is switched back on afterwards, and PrepareFor3D restores the 3D state
			// for the next mesh.
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);


			this.FillShape(rect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty,
				title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth,
				title.m_border.m_color1, title.m_border.m_color2, false);
			m_rd.DrawRotatedStringBatch(rtd, false);

			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);

			m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
		}

		/// <summary>
		/// Sets the shader constants for two fade planes at minus and plus half the view depth. The
		/// front plane always has alpha 1, and the back plane gets 1 - m_dFadeAway/100, clamped to
		/// 0..1. For example, 30 gives 0.7 and 150 gives 0. A fade of zero or less writes alpha 1
		/// to both planes. Nothing is written when no effect is loaded.
		/// </summary>
		private void SetFadeWalls(SurfaceSeries3DBase surface)
		{
			// Prepare Fading
			bool fadeAway = false;
			float fFade = 0;

			if (surface.m_dFadeAway > 0d)
			{
				fadeAway = true;

				fFade = 1 - (float)surface.m_dFadeAway / 100;
				if (fFade > 1) fFade = 1;
				if (fFade < 0) fFade = 0;
			}


			// set fade wall

			if (m_rd.CurrentEffectLoaded())
			{
				if (fadeAway)
				{
					// front wall
					m_rd.CurrentEffectSetValue("FadeawayZ1", (float)(-m_view3D.m_dimensions.m_dDepth / 2));
					m_rd.CurrentEffectSetValue("FadeawayA1", 1.0f);

					// back wall
					m_rd.CurrentEffectSetValue("FadeawayZ2", (float)(m_view3D.m_dimensions.m_dDepth / 2));
					m_rd.CurrentEffectSetValue("FadeawayA2", fFade);
					m_rd.CurrentEffectCommitChanges();
				}
				else
				{
					m_rd.CurrentEffectSetValue("FadeawayZ1", (float)(-m_view3D.m_dimensions.m_dDepth / 2));
					m_rd.CurrentEffectSetValue("FadeawayA1", 1.0f);

					m_rd.CurrentEffectSetValue("FadeawayZ2", (float)(m_view3D.m_dimensions.m_dDepth / 2));
					m_rd.CurrentEffectSetValue("FadeawayA2", 1.0f);

					m_rd.CurrentEffectCommitChanges();
				}
			}
		}

		/// <summary>
		/// Recomputes the bar totals in m_barViewOptions from the visible series, then positions
		/// the values for the current grouping mode. An empty list returns before anything is
		/// reset, so the old totals stay in place. Grouping modes not listed in the switch only get
		/// the totals.
		/// </summary>
		private void CalculateBarLayout(List<BarSeries3D> listBarSeries)
		{
			// Calculate visible series, bar gaps and so on

			if (listBarSeries.Count < 1)
			{
				return;
			}

			List<BarGroup3D> listBarGroup = null;

			m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount = 0;

			m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = 0;
			m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth = 0;
			m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount = 0;
			m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount = 0;

			foreach (BarSeries3D bs in listBarSeries)
			{
				if (bs.m_bVisible)
				{
					if (bs != null)
					{ bs.SetNewParent(this.m_view3D); }


					m_view3D.m_barViewOptions.m_iBarSeriesVisibleCount++;

					// For a series with bar width 2, 5 points and spacing 0.5 this adds 2*5 +
					// 4*0.5 = 12.
					m_view3D.m_barViewOptions.m_dBarSeriesTotalWidth +=
						(bs.m_dBarWidth * bs.m_iActualPointCount)	// = Width of the bar series
						+ ((bs.m_iActualPointCount - 1) * m_view3D.m_barViewOptions.m_dBarSpacing); // Space between the individual bars


					m_view3D.m_barViewOptions.m_dBarSeriesTotalBarCount += bs.m_iActualPointCount;

					// Track the BarSeries which has max bars
					if (m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount < bs.m_iActualPointCount)
					{ m_view3D.m_barViewOptions.m_iBarSeriesMaxValueCount = bs.m_iActualPointCount; }
				}
			}


			switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
			{
				// Grouped
				case BarViewGrouping3D.GroupedIndexedFitWidth:

				case BarViewGrouping3D.GroupedIndexed:

				case BarViewGrouping3D.GroupedByXValue:
					{
						listBarGroup = this.CreateBarGroups(listBarSeries);


						// Indexed Positions
						int cGroups = listBarGroup.Count;
						for (int i = 0; i < cGroups; i++)
						{

							double sumWidth = 0;

							// A group of n side-by-side bars adds n-1 gaps to the total gap count.
							m_view3D.m_barViewOptions.m_dBarSeriesTotalBarGapCount += (listBarGroup[i].Values.Count - 1);

							int c = listBarGroup[i].Values.Count;
							for (int j = 0; j < c; j++)
							{
								sumWidth += listBarGroup[i].Location;

								BarSeriesValue3D val = listBarGroup[i].Values[j];
								// Grouped bars stand next to each other, so each keeps its slot
								// index within the group and starts at bottom 0.
								val.m_iIndexGroup = j;
								val.m_dPositionBottom = 0;
							}

							listBarGroup[i].Location = (sumWidth) / c;
						}

						break;
					}
				// Stacked
				case BarViewGrouping3D.StackedIndexed:

				case BarViewGrouping3D.StackedByXValue:
					{
						// Similar as in Grouped, but the bars are stacked instead of placed next to each other
						listBarGroup = this.CreateBarGroups(listBarSeries);

						// Indexed Positions
						int cGroups = listBarGroup.Count;

						for (int i = 0; i < cGroups; i++)
						{
							double dBottom = 0;

							for (int j = 0, c = listBarGroup[i].Values.Count; j < c; j++)
							{
								// Update all
								BarSeriesValue3D val = listBarGroup[i].Values[j];

								// Bottoms accumulate the signed Y values, e.g. 3, 5, 2 give
								// bottoms 0, 3, 8, and 3, -1, 2 give 0, 3, 2. Every value gets
								// group index 0, so all of them share one slot.
								val.m_dPositionBottom = dBottom;

								val.m_iIndexGroup = 0;

								dBottom += val.Y;
							}
						}

						break;
					}
				case BarViewGrouping3D.StackedStretchedToSum:
					{
						// Similar as in Grouped, but the bars are stacked instead of placed next to each other
						listBarGroup = this.CreateBarGroups(listBarSeries);

						// Indexed Positions
						int cGroups = listBarGroup.Count;

						for (int i = 0; i < cGroups; i++)
						{
							double dBottom = 0;

							for (int j = 0, c = listBarGroup[i].Values.Count; j < c; j++)
							{
								// Update all
								BarSeriesValue3D val = listBarGroup[i].Values[j];

								// Same stacking of bottoms as above, but m_iIndexGroup is not
								// written in this branch.
								val.m_dPositionBottom = dBottom;

								dBottom += val.Y;
							}
						}

						break;
					}

				// Manhattan needs no groups. Visible series get depth layers 0, 1, 2... in list
				// order, and hidden series keep whatever layer they had.
				case BarViewGrouping3D.Manhattan:
					{
						// Set depth positions

						// Re-number
						int iBarDepthPosition = 0;

						for (int i = 0, c = listBarSeries.Count; i < c; i++)
						{
							if (listBarSeries[i].m_bVisible)
							{ listBarSeries[i].m_iDepthLayer = iBarDepthPosition++; }
						}

						break;
					}
			}
		}

		/// <summary>
		/// Builds one BarGroup3D per shared index or per shared X value. For each value it sets
		/// m_dXPosition as the running sum of the widths of the earlier bars in its group and links
		/// m_barGroup back to the group. Each group sums its bar widths and the absolute Y values
		/// of its bars. Groups with no values are never added.
		/// </summary>
		internal List<BarGroup3D> CreateBarGroups(List<BarSeries3D> listBarSeries)
		{
			List<BarGroup3D> listBarGroup = new List<BarGroup3D>();

			int llc = 0;

			for (int i = 0, c = listBarSeries.Count; i < c; i++)
			{
				var bs = listBarSeries[i];

				if (bs.m_bVisible && bs.m_aValues != null)
				{
					// Find the biggest value list (ignoring null arrays)
					llc = (llc < bs.m_aValues.Length) ? bs.m_aValues.Length : llc;
				}
			}


			int j = 0;
			double currentX = 0;
			switch (m_view3D.m_barViewOptions.m_enumViewGrouping)
			{
				case BarViewGrouping3D.GroupedIndexedFitWidth:
				case BarViewGrouping3D.GroupedIndexed:
				case BarViewGrouping3D.StackedStretchedToSum:
				case BarViewGrouping3D.StackedIndexed:
					{
						// Use index groups
						int indGroup = 0;

						// Location counts only non-empty groups, so an index where no visible
						// series has a value leaves no gap. With series A (width 1) and B (width
						// 2) both holding index 0, A gets offset 0, B gets offset 1, and the group
						// width is 3.
						for (; j < llc; j++)
						{
							BarGroup3D barGroup = new BarGroup3D();

							double widthSum = 0;
							for (int i = 0, c = listBarSeries.Count; i < c; i++)
							{
								if (listBarSeries[i].m_bVisible && j < listBarSeries[i].m_iActualPointCount)
								{
									// Bar preparation
									barGroup.Location = indGroup;
									widthSum += listBarSeries[i].m_dBarWidth * 0.5f;

									listBarSeries[i].m_aValues[j].m_dXPosition = currentX;

									barGroup.m_dSumValue += Math.Abs(listBarSeries[i].m_aValues[j].Y);

									barGroup.Values.Add(listBarSeries[i].m_aValues[j]);
									barGroup.m_dWidth += listBarSeries[i].m_dBarWidth;

									listBarSeries[i].m_aValues[j].m_barGroup = barGroup;


									widthSum += (listBarSeries[i].m_dBarWidth * 0.5f) + m_view3D.m_barViewOptions.m_dBarSpacing;

									currentX += listBarSeries[i].m_dBarWidth;
								}
							}

							if (0 < barGroup.Values.Count)
							{
								listBarGroup.Add(barGroup);
								indGroup++;

								currentX = 0;
							}
						}

						break;
					}
				case BarViewGrouping3D.StackedByXValue:
				case BarViewGrouping3D.GroupedByXValue:
					{
						// Add by X-Value
						// Over all series
						for (int indSeries = 0, cSeries = listBarSeries.Count; indSeries < cSeries; indSeries++)
						{
							if (listBarSeries[indSeries].m_bVisible)
							{
								// Add data to groups
								double widthSum = 0;
								for (j = 0; j < listBarSeries[indSeries].m_iActualPointCount; j++)
								{

									// Was the value added to an existing group?
									bool bIsNew = false;

									// Find existing group

									foreach (BarGroup3D barGroup in listBarGroup)
									{
										// X values are matched with exact double equality by a
										// linear scan of all groups. bIsNew is set true when an
										// existing group matches.
										if (barGroup.Location == listBarSeries[indSeries].m_aValues[j].X)
										{
											bIsNew = true;
											widthSum += listBarSeries[indSeries].m_dBarWidth * 0.5f;

											// Add value
											barGroup.m_dSumValue += Math.Abs(listBarSeries[indSeries].m_aValues[j].Y);

											// The value's slot index is the group's size before
											// the value is added, and m_series is set so the
											// positioning loop below can read the bar width.
											listBarSeries[indSeries].m_aValues[j].m_iIndexGroup = barGroup.Values.Count;
											// parent of current value
											listBarSeries[indSeries].m_aValues[j].m_series = listBarSeries[indSeries];

											barGroup.Values.Add(listBarSeries[indSeries].m_aValues[j]);
											barGroup.m_dWidth += listBarSeries[indSeries].m_dBarWidth;

											listBarSeries[indSeries].m_aValues[j].m_barGroup = barGroup;


											widthSum += (listBarSeries[indSeries].m_dBarWidth * 0.5f) + m_view3D.m_barViewOptions.m_dBarSpacing;
											break; // Added to the group
										}
									}

									// Otherwise, make a new group
									if (!bIsNew)
									{
										BarGroup3D barGroup = new BarGroup3D();

										listBarSeries[indSeries].m_aValues[j].m_iIndexGroup = 0;
										listBarSeries[indSeries].m_aValues[j].m_series = listBarSeries[indSeries];


										barGroup.Location = listBarSeries[indSeries].m_aValues[j].X;

										barGroup.m_dSumValue += Math.Abs(listBarSeries[indSeries].m_aValues[j].Y);


										barGroup.Values.Add(listBarSeries[indSeries].m_aValues[j]);
										barGroup.m_dWidth += listBarSeries[indSeries].m_dBarWidth;

										listBarSeries[indSeries].m_aValues[j].m_barGroup = barGroup;


										listBarGroup.Add(barGroup);
									}
								}
							}
						}

						// Position bar groups and bars horizontally
						for (int i = 0, cGroups = listBarGroup.Count; i < cGroups; i++)
						{
							BarGroup3D barGroup = listBarGroup[i];

							currentX = 0;
							for (j = 0; j < barGroup.Values.Count; j++)
							{
								barGroup.Values[j].m_dXPosition = currentX;
								currentX += barGroup.Values[j].m_series.m_dBarWidth;
							}
						}
						break;
					}
			}
			return listBarGroup;
		}

		/// <summary>
		/// The wireframe predicates below share one shape: grid and mesh series test
		/// m_wireframeType, waterfall series test m_wireframeStyle, and any other series type gives
		/// false. This one is true for the plain Wireframe or Dots style.
		/// </summary>
		private bool IsWireframeSingleColor(SurfaceSeries3DBase surfaceSeries)
		{
			if (surfaceSeries is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceGridSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.Wireframe || 
					m_wrtype == SurfaceWireframeType3D.Dots)
				{
					return true;
				}
			}
			else if (surfaceSeries is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceMeshSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.Wireframe || 
					m_wrtype == SurfaceWireframeType3D.Dots)
				{
					return true;
				}
			}
			else if (surfaceSeries is WaterfallSeries3D)
			{
				if (((surfaceSeries) as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.Wireframe)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True for the wireframe or dots styles coloured from source points.
		/// </summary>
		private bool IsWireframeSourcePointColored(SurfaceSeries3DBase surfaceSeries)
		{
			if (surfaceSeries is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceGridSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.WireframeSourcePointColored || 
					m_wrtype == SurfaceWireframeType3D.DotsSourcePointColored)
				{
					return true;
				}
			}
			else if (surfaceSeries is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceMeshSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.WireframeSourcePointColored || 
					m_wrtype == SurfaceWireframeType3D.DotsSourcePointColored)
				{
					return true;
				}
			}
			else if (surfaceSeries is WaterfallSeries3D)
			{
				if (((surfaceSeries) as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframeSourcePointColored)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True for the wireframe or dots styles paletted by Y.
		/// </summary>
		private bool IsWireframePalettedByY(SurfaceSeries3DBase surfaceSeries)
		{
			if (surfaceSeries is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceGridSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.WireframePalettedByY || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByY)
				{
					return true;
				}
			}
			else if (surfaceSeries is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceMeshSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.WireframePalettedByY || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByY)
				{
					return true;
				}
			}
			else if (surfaceSeries is WaterfallSeries3D)
			{
				if (((surfaceSeries) as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByY)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True for the wireframe or dots styles paletted by value.
		/// </summary>
		private bool IsWireframePalettedByValue(SurfaceSeries3DBase surfaceSeries)
		{
			if (surfaceSeries is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceGridSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.WireframePalettedByValue || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByValue)
				{
					return true;
				}
			}
			else if (surfaceSeries is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceMeshSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.WireframePalettedByValue || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByValue)
				{
					return true;
				}
			}
			else if (surfaceSeries is WaterfallSeries3D)
			{
				if (((surfaceSeries) as WaterfallSeries3D).m_wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True for any of the four Dots styles. It has no waterfall branch, so a WaterfallSeries3D
		/// always gives false.
		/// </summary>
		private bool IsDotsWireframe(SurfaceSeries3DBase surfaceSeries)
		{
			if (surfaceSeries is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceGridSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.Dots || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByY || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByValue || 
					m_wrtype == SurfaceWireframeType3D.DotsSourcePointColored)
				{
					return true;
				}
			}
			else if (surfaceSeries is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D m_wrtype = ((surfaceSeries) as SurfaceMeshSeries3D).m_wireframeType;
				if (m_wrtype == SurfaceWireframeType3D.Dots || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByY || 
					m_wrtype == SurfaceWireframeType3D.DotsPalettedByValue || 
					m_wrtype == SurfaceWireframeType3D.DotsSourcePointColored)
				{
					return true;
				}
			}
			return false;
		}
		// Zero threshold of the angle test below: the same value as AxisBase.m_cdDIT (protected there).
		private const double cdDIT = 1e-301;
        /// <summary>
        /// Finds a label edge point: it takes the offset from posnMargin to posnInMargin, turns it
        /// into the label's frame, and asks for the ellipse point inscribed in rect for the slope
        /// -p.X/p.Y. The sign follows p.Y, the result is turned back, and it is subtracted from
        /// posnMargin. A p.Y of zero gives an infinite slope, or NaN when both points coincide.
        /// </summary>
        RenderingDefinitions.PointFloat GetLabelEdgePosition(RenderingDefinitions.PointFloat posnMargin, RenderingDefinitions.PointFloat posnInMargin, RectangleRD rect, double angleInRadians)
		{
			// Rotation is skipped when the angle's remainder modulo 2π is within cdDIT of zero,
			// e.g. for 0 or 2π.
			bool b = Math.Abs(angleInRadians % (2 * System.Math.PI)) > cdDIT;
			RenderingDefinitions.PointFloat p = posnInMargin - posnMargin;
			if (b)
			{ p = MathRoutines.Rotate(p, (float)angleInRadians); }

			RenderingDefinitions.PointFloat p2 = MathRoutines.CalcEllipseClosestPointToLine(rect.Width / 2, rect.Height / 2, -p.X / p.Y) * (p.Y < 0 ? -1 : 1);
			if (b)
			{ p2 = MathRoutines.Rotate(p2, (float)-angleInRadians); }

			return posnMargin - p2;
		}
		/// <summary>
		/// Specular highlights and environment mapping are switched together, and the opposite
		/// value is passed to SetUseDirectLightOnly.
		/// </summary>
		private void SetSpecularEnabled(bool enabled)
		{
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, enabled);
			// The Lighting render state follows the same flag as specular.
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, enabled);

			SetUseDirectLightOnly(!enabled);
		}

		#region Pie3D Rendering

		/// <summary>
		/// Renders one 3D pie frame in a fixed order: background, legend layout, margins and
		/// viewport, camera, slices, margin border, annotations, legend box, then the custom
		/// message. A missing m_rd or pie view is reported as a recoverable error and nothing is
		/// drawn.
		/// </summary>
		internal void RenderPie3D()
		{
			if (m_rd == null || m_viewPie3D == null)
			{
				OnChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "Errors while rendering pie chart", null, false, null);
				return;
			}


			m_rd.InitializeXYDraw();


			if (m_viewPie3D.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
			{
				m_viewPie3D.PendingFreeLegendBoxIconData();
			}

			// Reset scissor
			RectangleRD rectCurrent = RectangleRD.Empty;

			// An Empty clip rectangle removes any scissor left from the previous frame before the
			// background is drawn.
			m_rd.SetClipRect(rectCurrent);


			// The background is drawn without depth testing so it does not occlude the slices
			// drawn later.
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);


			DrawBackground();


			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);

			// The legend layout comes before SetMargins, and its returned offset is kept for
			// RenderPie3DLegendBox at the end of the frame.
			var pointLcOffset = m_viewPie3D.CalculateLegendBoxLayout(rbjaj, rbjbe);

			// Set ViewPort
			m_rd.SetMargins(m_viewPie3D.m_iMarginLeft, m_viewPie3D.m_iMarginTop, m_viewPie3D.m_iMarginRight, m_viewPie3D.m_iMarginBottom);


			// Prepare Render Data
			if (m_viewPie3D != null)
			{ m_viewPie3D.SetNewParent(this); }


			// Determine chart view's rectangle
			RectangleRD rectChartView = m_viewPie3D.graphArea;


			// Set Scissor
			rectCurrent = m_rd.SetViewPort(rectChartView);

			// Apply (Extern) ViewPort
			m_rd.SetClipRect(rectChartView);


			// Set camera & light
			m_viewPie3D.CalcCameraProjectionScaling();


			// 3D state is prepared and the camera matrices set only after
			// CalcCameraProjectionScaling has updated the camera for the new viewport.
			m_rd.PrepareFor3D(false);
			m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.rbmls);


			// Enable test
			m_rd.EnableAntiAlias(true);


			this.RenderPieSlices();


			// Clear z-buffer
			m_rd.InitializeXYDraw();

			// The margin border is drawn after the XY draw state is initialised again, so it is
			// layered over the slices.
			m_viewPie3D.RenderMarginBorder(m_rd, false);


			// Render chart at current ViewPort (on its rectangle)
			DrawAnnotations3D(rectCurrent);
			// The XY state is initialised once more before the legend box, after the annotations
			// have used the viewport rectangle returned by SetViewPort.
			m_rd.InitializeXYDraw();


			RenderPie3DLegendBox(pointLcOffset);

			m_viewPie3D.OnMarginsChanged();

			RenderCustomMessage(m_viewPie3D);
		}

		#region 3D Pie

		/// <summary>
		/// Rebuilds changed slice meshes, sorts them by CompareBackToFront and draws them from the
		/// last sorted entry to the first. It then resets lighting and viewport, draws each visible
		/// slice title at its projected pivot, and restores the camera matrices. It returns early
		/// when there are no items or the value sum is not positive.
		/// </summary>
		private void RenderPieSlices()
		{
			m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_viewPie3D.m_camera.viewMatrix);
			m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_viewPie3D.m_camera.projMatrix);

			bool wireFrame = (m_rd.GetDirectX() == FeatureNumberViewPie3D) ? true : false;

			// If UpdatePieItemCount reports a change, the cached draw data is freed before the
			// angles are recomputed.
			if (m_viewPie3D.UpdatePieItemCount())
			{
				m_viewPie3D.FreePieDrawData();
			}

			// update active PieItems
			m_viewPie3D.CalculateValueSum();


			int cItems = m_viewPie3D.m_iPieItemCount;

			if ((cItems < 1) || m_viewPie3D.m_dValueSum <= 0)
			{
				return;
			}


			// to sort them into back-to-front order
			List<PieDrawData> listDistanceSorter = new List<PieDrawData>(cItems);


			double width = m_viewPie3D.m_dimensions.m_dWidth;
			double height = m_viewPie3D.m_dimensions.m_dHeight;
			double depth = m_viewPie3D.m_dimensions.m_dDepth;

			double sum = 0;


			// start angle
			double angle = MathRoutines.DegreesAsRadians(m_viewPie3D.m_dStartAngle);
			if (double.IsNaN(angle)) { angle = 0; }

			// Slice angles are cumulative over absolute values, starting at m_dStartAngle. With a
			// 90° start, values 1 and 3 and an m_dValueSum of 4, the first slice spans π/2..π and
			// the second π..5π/2. A NaN value is skipped and takes no angle or draw slot.
			double sumAngle = angle;

			for (int i = 0; i < cItems; i++)
			{
				PieSlice itemPie = m_viewPie3D.m_listPieItems[i];

				if (itemPie != null)
				{ itemPie.SetNewParent(m_viewPie3D); }

				if (double.IsNaN(itemPie.m_dValue))
				{ continue; }

				sum += System.Math.Abs(itemPie.m_dValue);

				// new end angle
				double angleEnd = (((2 * System.Math.PI) * sum) / m_viewPie3D.m_dValueSum) + angle;

				if (double.IsNaN(angleEnd)) { angleEnd = sumAngle; }

				// Only slices flagged m_bUpdateMesh rebuild their mesh, but every slice gets a
				// fresh camera distance before sorting.
				if (itemPie.m_bUpdateMesh)
				{ itemPie.RecalculatePie(sumAngle, angleEnd, width, height, depth); }

				itemPie.m_drawData.CalculateDistanceToCamera(m_viewPie3D.m_camera.cameraLocation);
				listDistanceSorter.Add(itemPie.m_drawData);

				// end angle is new start angle
				sumAngle = angleEnd;
			}

			listDistanceSorter.Sort(new Comparison<PieDrawData>(CompareBackToFront));

			global::ElvaRo.WPF.BindableCharting.RDLight3DList lights = CreateLightList(m_viewPie3D);
			m_rd.SetLighting(lights, m_viewPie3D.m_camera.cameraLocation);
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);

			int cSorted = listDistanceSorter.Count;
			SharpDX.Matrix mtxSlice = m_mtxIdentity;
			// The loop walks the sorted list backwards, so the entry that sorts last is drawn
			// first.
			for (int i = cSorted - 1; 0 <= i; i--)
			{
				PieDrawData assistData = listDistanceSorter[i];
				PieSlice itemPie = assistData.m_pieSlice;

				// Exploded slices are moved by their focal-centre vector through the world matrix,
				// and all others use identity.
				if (itemPie.m_bExplode)
				{ mtxSlice = SharpDX.Matrix.Translation(itemPie.m_vecFocalCenter); }
				else
				{ mtxSlice = m_mtxIdentity; }

				m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, mtxSlice);

				RenderingEngineBase.Material materialDraw = m_viewPie3D.m_material.m_materialRD;

				// The emissive colour is saved and written back after the draw, so a highlight
				// tint never carries over to the next slice.
				ColorRD colorOld = materialDraw.m_emissiveColor;

				if (itemPie.IsHighlighted())
				{
					itemPie.m_bIsDrawnHighlighted = (itemPie.m_mouseHighlight != Highlight.None);

					ColorRD colorFrame = DefaultColors.SimpleHighlightGradient.ToColorRD();
					if (itemPie.m_bBlinkOnMouseOver)
					{
						rbixa++;
						colorFrame = this.rbiwi;
					}

					materialDraw.m_emissiveColor = materialDraw.m_emissiveColor.CalculateGradient(colorFrame, 50);
				}
				else
				{
					itemPie.m_bIsDrawnHighlighted = false;
				}

				m_rd.SetMaterial(materialDraw);

				m_rd.DrawWith3DDrawData(assistData.m_ddDrawData);

				// Undo-Modification
				materialDraw.m_emissiveColor = colorOld;
			}


			// Reset ModelView Matrix on Device
			m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);


			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			// fill lines between sectors in black
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.ToArgb());


			m_rd.SetMaterial(m_viewPie3D.m_materialDefault);

			m_rd.DisableLights();


			if (wireFrame)
			{ m_rd.InitializeXYDraw(); }


			// The viewport is set to a rectangle at the origin with rbixd width and rbixc height,
			// so titles can be placed in full-control screen coordinates.
			m_rd.SetViewPort(new RectangleRD(0f, 0f, this.rbixd, this.rbixc));


			// Reset camera-specifics
			m_viewPie3D.CalcCameraProjectionScaling();
			m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.rbmls);


			// Titles
			for (int i = 0; i < cItems; i++)
			{
				PieSlice itemPie = m_viewPie3D.m_listPieItems[i];

				if (itemPie.m_title.m_bVisible == false)
				{
					continue;
				}

				Vector3 vecTranslation; vecTranslation = default(Vector3);

				switch (itemPie.m_titleAlign)
				{
					case AlignmentPie3DTitle.Center:
						{
							vecTranslation = itemPie.m_vecPivotPoint;
							break;
						}

					case AlignmentPie3DTitle.Outside:
						{
							vecTranslation = itemPie.m_vecTitlePivotPoint;
							break;
						}
				}

				// apply title offset
				vecTranslation.X += (float)itemPie.m_title.m_worldOffset.m_dX;
				// Half the pie height is added to Y, so a zero offset puts the title at pivot
				// height plus height/2.
				vecTranslation.Y += (float)(itemPie.m_title.m_worldOffset.m_dY
									+ m_viewPie3D.m_dimensions.m_dHeight / 2);
				vecTranslation.Z += (float)itemPie.m_title.m_worldOffset.m_dZ;



				m_viewPie3D.CalcCameraProjectionScaling();
				Vector2 vecPointSCIPanel = rbiwc.Convert3DWorldCoordToScreenCoordVector(vecTranslation, false);

				PointFloat pointSCIPanelIn = new PointFloat(vecPointSCIPanel.X, vecPointSCIPanel.Y);

				// The title text is replaced only for this render and restored afterwards, so
				// m_strTitleText keeps the user's text between frames.
				String strTitleText = itemPie.m_title.m_strTitleText;

				// recalculate title size
				itemPie.m_title.m_rectTextMeasured = RectangleRD.Empty;


				if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Values)
				{
					itemPie.m_title.m_strTitleText = itemPie.m_dValue.ToString(m_viewPie3D.m_strTitlesNumberFormat);
				}
				else if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents)
				{
					double dPercent;
					// Percent uses the signed value, e.g. 25 of a sum of 200 gives 12.5 formatted
					// and then "%".
					dPercent = ((itemPie.m_dValue / m_viewPie3D.m_dValueSum) * 100);
					itemPie.m_title.m_strTitleText = dPercent.ToString(m_viewPie3D.m_strTitlesNumberFormat) + "%";
				}

				RenderTitle3D(pointSCIPanelIn, itemPie.m_title);

				itemPie.m_title.m_strTitleText = strTitleText;
			}


			// The camera is recomputed and the matrices set again, so drawing after this method
			// uses the pie camera rather than the state left by the title pass.
			m_viewPie3D.CalcCameraProjectionScaling();
			m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.rbmls);
		}

		/// <summary>
		/// Scores each slice by how many of its start and end directions have a positive dot
		/// product with the camera location (0, 1 or 2). A lower score sorts first, and an equal
		/// score falls back to ascending camera distance. For example, a slice scoring 2 sorts
		/// after one scoring 1, so the backward draw loop renders it first.
		/// </summary>
		int CompareBackToFront(PieDrawData idrPieItemAD, PieDrawData idrPieItemAD2)
		{
			// scalar product: dot-product
			float scalar1, scalar2;
			int iBack1, iBack2 = 0;

			float scalar3, scalar4;
			int iFront1, iFront2 = 0;


			scalar1 = Vector3.Dot(idrPieItemAD.m_directionStart, m_viewPie3D.m_camera.cameraLocation);
			scalar2 = Vector3.Dot(idrPieItemAD2.m_directionStart, m_viewPie3D.m_camera.cameraLocation);

			scalar3 = Vector3.Dot(idrPieItemAD.m_directionEnd, m_viewPie3D.m_camera.cameraLocation);
			scalar4 = Vector3.Dot(idrPieItemAD2.m_directionEnd, m_viewPie3D.m_camera.cameraLocation);

			iBack1 = (0 < scalar1) ? 1 : 0;
			iBack2 = (0 < scalar2) ? 1 : 0;

			iFront1 = (0 < scalar3) ? 1 : 0;
			iFront2 = (0 < scalar4) ? 1 : 0;

			// Add
			iBack1 += iFront1;
			iBack2 += iFront2;


			if (iBack1 < iBack2)
			{
				return -1;
			}
			else if (iBack2 < iBack1)
			{
				return 1;
			}


			if (idrPieItemAD.m_dDistanceToCamera < idrPieItemAD2.m_dDistanceToCamera)
			{ return -1; }
			if (idrPieItemAD2.m_dDistanceToCamera < idrPieItemAD.m_dDistanceToCamera)
			{ return 1; }


			return 0;
		}


		#endregion
		#endregion


		#endregion
	}
}
