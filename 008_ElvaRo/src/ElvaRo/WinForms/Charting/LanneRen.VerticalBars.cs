/*
 * Draws every vertical bar series bound to one X axis, working through the chart's Y axes one at a
 * time. For each Y axis it gathers the visible series that map to that axis pair and groups their
 * values within the segment's value range. It then lays the groups out in pixels, after which the
 * series' rectangle lists hold the bars to draw. Three passes follow: shadows, then fills together
 * with labels, then a final pass for labels that were held back so they paint over all fills. Each
 * pass changes the renderer's shared clip rectangle and stencil, and restores the clip or turns
 * off the stencil before the next series.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using SharpDX.Mathematics.Interop;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using System.Xml.Xsl;
using SharpDX.DirectWrite;
using System.Security.Cryptography;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using System.Drawing.Drawing2D;

using System.IO.Compression;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;


namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
	{
		/// <summary>
		/// For the given X axis, this walks every Y axis and draws the bar series mapped to that
		/// pair in order: shadows, then fills, then value labels. A non-null segmentRange replaces the
		/// axis minimum and maximum with its own range. When resetSeries is true, each gathered series is
		/// reset with rknua and its stored rectangles and value indices are cleared.
		/// </summary>
		private void DrawBarSeriesVertical(AxisX axisX, RectangleRD graphArea, bool resetSeries, Lcal segmentRange = null)
		{
			// GetGraphSegmentTopAndHeight refills these two values for each Y axis. They feed the
			// value-to-pixel conversion, the per-segment clip rectangles and the StackSegmentTop
			// and StackSegmentBottom label anchors.
			float SingleSegmentStart = 0;
			float SingleSegmentHeight = 0;

			// The X axis range is the default value window for grouping bars and for building clip
			// areas. A non-null segmentRange replaces both ends of it.
			double dSegmentMinimumVal = axisX.m_dMinimum;
			double dSegmentMaximumVal = axisX.m_dMaximum;

			if (segmentRange != null)
			{
				dSegmentMinimumVal = segmentRange.oqoio;
				dSegmentMaximumVal = segmentRange.oqoip;
			}


			// The clip rectangle in force on entry. It is put back after each series' shadow pass
			// and after each series' fill and label pass.
			RectangleRD PrevClipRect = m_rd.GetClipRect();

			// A null Y axis list counts as zero axes, so nothing is drawn.
			int Count = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

			for (int axisY_iter = 0; axisY_iter < Count; ++axisY_iter)
			{
				AxisY y = m_viewXY.m_listYAxes[axisY_iter];

				y.GetGraphSegmentTopAndHeight(out SingleSegmentStart, out SingleSegmentHeight);

				// Gather bar series that map to the AxisX and current AxisY.
				List<BarSeries> Bars = new List<BarSeries>();
				// Count2 ends up as the longest m_aValues length among the gathered series. For
				// example, lengths 5 and 8 give 8, and that bounds how many value positions
				// BuildBarGroupsInRange scans.
				int Count2 = 0;
				// opjyy writes this flag by reference, and a true result keeps the series out of
				// Bars. The flag is not reset between series, so once it turns true, later series
				// on this axis are skipped as well.
				bool DoubleBoolHolder = false;

				// The pixel coordinate of value 0 inside this segment. It is passed to the layout
				// as the baseline that bars grow from.
				float ValueWhenReferenceIs0 = y.GetValueToCoordinatesConversionResult(0, SingleSegmentStart, SingleSegmentHeight);

				int Count1 = m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0;

				for (int series_iter = 0; series_iter < Count1; ++series_iter)
				{
					BarSeries s = m_viewXY.m_listBarSeries[series_iter];

					if (s.m_bVisible)
					{
						// A series whose parent check fails is re-parented to the view before its
						// axis indices are checked.
						if (!s.opjyo(m_viewXY))
						{
							s.ChangeParentChartNode(m_viewXY);
						}

						// This X index check runs for every visible series, including series on
						// other X axes, so a bad X index throws whichever X axis is being drawn.
						// The Y index is checked only for series on this X axis.
						if (!m_viewXY.ContainsXAxisIndex(s))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87105), false);
						}

						if (s.natkp == axisX)
						{
							if (!m_viewXY.ContainsYAxisIndex(s))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87964), false);
							}

							if (s.natkq == y)
							{
								// A series with null m_aValues is left out completely: it is not
								// reset, not grouped and not drawn.
								if (s.m_aValues != null)
								{
									s.opjyy(ref DoubleBoolHolder);
									if (false == DoubleBoolHolder)
									{
										Bars.Add(s);

										if (resetSeries)
										{
											// On reset the rectangle list fbhix and the
											// value-index list fbhja are emptied, so they hold
											// only what the layout below writes for this frame.
											s.ReduceBarRectangles(graphArea);

											s.nauan.fbhix.Clear();
											s.nauan.fbhja.Clear();
										}

										int Length = s.m_aValues.Length;
										if (Count2 < Length)
										{
											Count2 = Length;
										}
									}
								}
							}
						}
					}
				}

				// Append points to stacked values (if necessary)
				List<BarGroup> StackValues = new List<BarGroup>();
				// Returns the number of groups found in the value window. When it is zero, layout
				// is skipped and navbj and navbk stay null.
				int Count3 = BuildBarGroupsInRange(Bars, Count2, ref StackValues, dSegmentMinimumVal, dSegmentMaximumVal);


				// Cleared first so that an axis with no groups in range keeps no first or last
				// group left over from an earlier draw.
				y.navbj = null;
				y.navbk = null;
				if (0 < Count3)
				{
					y.navde = StackValues;

					// SetBarGroupCentersX places the groups along X. Its result goes with the
					// segment geometry and the zero baseline into LayoutVerticalBarGroups, which
					// works out the bar rectangles.
					int iWhichBar = SetBarGroupCentersX(axisX, Count3, StackValues, segmentRange);
					LayoutVerticalBarGroups(axisX, SingleSegmentStart, SingleSegmentHeight, y, iWhichBar, Count3, ValueWhenReferenceIs0, StackValues);

					// The first and last groups of the freshly laid-out list are stored on the Y
					// axis.
					y.navbj = StackValues[0];
					y.navbk = StackValues[StackValues.Count - 1];
				}


				// Figure out cliping region
				float DoubleSingleHolder = graphArea.Left;
				// These graph-area edges, together with DoubleSingleHolder as the left edge, are
				// used to cull shadows and labels that fall wholly outside the area.
				float Right = graphArea.Right;
				float Top = graphArea.Top;
				float Bottom = graphArea.Bottom;


				// The layout defaults to Layered when the view has none. Only Stacked and
				// Segmented turn on the per-segment clip for series with m_bLimitYToStackSegment.
				YAxesLayout ey = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					ey = m_viewXY.m_axisLayout.m_YAxesLayout;
				}

				// With z-ordering on, series are sorted by ascending m_iZIndex, so higher indices
				// paint later and end up on top. OrderBy is stable, so equal indices keep their
				// gathered order.
				IOrderedEnumerable<BarSeries> ids_or_not = m_viewXY.m_bApplyZIndex ? Bars.OrderBy(v => v.m_iZIndex) : null;
				List<BarSeries> sorted_BarSeries = m_viewXY.m_bApplyZIndex ? ids_or_not.ToList() : Bars;

				foreach (BarSeries serie in sorted_BarSeries)
				{
					// First pass: shadows for every gathered series, drawn before any fill on this
					// axis.
					serie.ReduceBarRectangles(graphArea);

					DrawData serieClipArea = null;
					// With clip areas, the stencil is cleared using lmtfs and then lmtke is
					// written into it. Without them, naukf is reset to null.
					bool AreaClipHolder = serie.m_aClipAreas != null;
					if (AreaClipHolder)
					{
						serieClipArea = GetClipAreaForSeriesCache(serie, dSegmentMinimumVal, dSegmentMaximumVal, SingleSegmentStart, SingleSegmentHeight);
						m_rd.ClearStencil(lmtfs, 0);
						m_rd.DrawDataAsStencil(lmtke);
					}
					else {
						serie.naukf = null;
					}

					if (serie.m_shadow.m_bVisible)
					{
						m_rd.SetClipRect(graphArea);


						// A null nauan here ends the whole method, not just this series. Later
						// series, later axes and the fill and label passes are then not drawn.
						if (serie.nauan == null)
						{
							return;
						}


						// RectangleRD elements start zeroed, so any rectangle culled below keeps a
						// width of 0.
						RectangleRD[] offsetRect = new RectangleRD[serie.nauan.fbhix.Count];

						// Get offsets for bars
						for (int iter = 0; iter < serie.nauan.fbhix.Count; ++iter)
						{
							RectangleRD rect = serie.nauan.fbhix[iter];

							// A shadow is culled when the union of the bar and its offset copy
							// lies wholly outside graphArea. For example, a bar with Left 10 and
							// Right 20, shifted by +5, has its right edge at max(25, 20) = 25. If
							// the area's left edge is 30, then 25 < 30 and the shadow gets width
							// 0.
							if (!(Math.Max(rect.Right + serie.m_shadow.m_offset.m_iX, rect.Right) < DoubleSingleHolder
								|| Right < Math.Min(rect.Left, (rect.Left + serie.m_shadow.m_offset.m_iX))
								|| Math.Max(rect.Bottom, (rect.Bottom + serie.m_shadow.m_offset.m_iY)) < Top
								|| Bottom < Math.Min(rect.Top, (rect.Top + serie.m_shadow.m_offset.m_iY))))
							{
								offsetRect[iter].X = rect.X + serie.m_shadow.m_offset.m_iX;
								offsetRect[iter].Y = rect.Y + serie.m_shadow.m_offset.m_iY;
								offsetRect[iter].Width = rect.Width;
								offsetRect[iter].Height = rect.Height;
							}
							else
							{
								offsetRect[iter].Width = 0;
							}
						}

						// Draw shadow
						DrawData.Dispose(serie.nauam); serie.nauam = m_rd.MakeRectListDrawData(offsetRect, serie.m_shadow.color, serie.m_shadow.color, ElvaRo.RenderingDefinitions.Direction.None, 0, serie.m_shadow.color);



						// Chooses the shadow clip. With clip areas, a white rectangle is written
						// into the stencil and the series' clip areas are then cleared from it, so
						// the shadow does not show inside those areas.
						if (serie.m_bLimitYToStackSegment)
						{
							if (YAxesLayout.Stacked == ey || YAxesLayout.Segmented == ey)
							{
								// The segment band spans the full graph width and is intersected
								// with graphArea, so a segment taller than the area cannot widen
								// the clip.
								RectangleRD tmpRect = new RectangleRD(graphArea.Left, SingleSegmentStart, graphArea.Width, SingleSegmentHeight);
								tmpRect.Intersect(graphArea);

								m_rd.SetClipRect(tmpRect);
								if (AreaClipHolder)
								{
									DrawData InverseClip = m_rd.MakeRectListDrawData(new RectangleRD[] { tmpRect }, ColorRD.White,
										ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0, ColorRD.White);
									m_rd.DrawDataAsStencil(InverseClip);
									m_rd.ClearDataFromStencil(serieClipArea);
									DrawData.Dispose(InverseClip);
								}
							}
							else
							{
								m_rd.SetClipRect(graphArea);
								if (AreaClipHolder)
								{
									DrawData InverseClip = m_rd.MakeRectListDrawData(new RectangleRD[] { graphArea }, ColorRD.White,
										ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0, ColorRD.White);
									m_rd.DrawDataAsStencil(InverseClip);
									m_rd.ClearDataFromStencil(serieClipArea);
									DrawData.Dispose(InverseClip);
								}
							}

						}
						else
						{
							m_rd.SetClipRect(graphArea);
							if (AreaClipHolder)
							{
								DrawData InverseClip = m_rd.MakeRectListDrawData(new RectangleRD[] { graphArea }, ColorRD.White,
										ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0, ColorRD.White);
								m_rd.DrawDataAsStencil(InverseClip);
								m_rd.ClearDataFromStencil(serieClipArea);
								DrawData.Dispose(InverseClip);
							}
						}

						// The shadow draw data stays cached on the series in nauam until the
						// shadow is hidden, when the branch below disposes it.
						m_rd.DrawWithDrawData(serie.nauam);
						m_rd.SetClipRect(PrevClipRect);
					}
					else
					{
						DrawData.Dispose(serie.nauam);
						serie.nauam = null;
					}

					if (AreaClipHolder)
					{
						m_rd.DisableStencil();
					}


					// The clip-area data is disposed after each pass. GetClipAreaForSeriesCache is
					// called again in the fill pass and in the deferred label pass.
					DrawData.Dispose(serieClipArea);
				}


				// These five lists run in parallel. Entry i in each describes one held-back label:
				// its text items, its series, its background rectangle, the clip saved for it, and
				// its ForceStackSegmentTop flag.
				List<System.Collections.Generic.List<BatchTextDrawItem>> GradientTextPrimitivesList =
					new System.Collections.Generic.List<System.Collections.Generic.List<BatchTextDrawItem>>();
				List<BarSeries> VisibleBarsGradient = new List<BarSeries>();
				List<RectangleRD> GradientTextClipRects = new List<RectangleRD>();
				List<RectangleRD> ClearClipRects = new List<RectangleRD>();
				List<bool> BarSeriesApplyZIndex = new List<bool>();

				// Second pass: the fills of each series, followed right away by that series'
				// labels.
				foreach (BarSeries serie in sorted_BarSeries)
				{
					DrawData serieClipArea = null;
					bool AreaClipHolder = serie.m_aClipAreas != null;
					if (AreaClipHolder)
					{
						serieClipArea = GetClipAreaForSeriesCache(serie, dSegmentMinimumVal, dSegmentMaximumVal, SingleSegmentStart, SingleSegmentHeight);
					}
					else {
						serie.naukf = null;
					}

					// With no rectangles, fills are skipped and the label loop below runs zero
					// times.
					int RectCount = serie.nauan.fbhix.Count;
					if (0 < RectCount)
					{
						bool IsHighlighted = serie.IsHighlighted();
						serie.natjj = IsHighlighted;


						// A texture is created only for bitmap fill styles that have an image and
						// whose stored texture index is negative or disposed. Otherwise the index
						// stored on the fill is reused.
						if ((serie.m_fill.m_enumStyle == RectFillStyle.Bitmap || serie.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && null != serie.m_fill.m_bitmapFill.m_img && (0 > serie.m_fill.m_bitmapFill.m_iImageSurfaceIx || m_rd.IsTextureDisposed(serie.m_fill.m_bitmapFill.m_iImageSurfaceIx)))
						{
							serie.m_fill.m_bitmapFill.m_iImageSurfaceIx = m_rd.CreateTexture(serie.m_fill.m_bitmapFill.m_IImageFileRef, serie.m_fill.m_bitmapFill.m_iImageAlpha);
						}


						// The per-bar fill list grows to the rectangle count with copies made from
						// m_fill. It is never shrunk here.
						while (serie.nauan.fbhiz.Count < RectCount)
						{
							serie.nauan.fbhiz.Add(Fill.HandleFill(serie.m_fill, true));
						}

						// Every per-bar brush is marked dirty so its vertex data is rebuilt for
						// the current rectangles.
						foreach (Fill fill in serie.nauan.fbhiz)
						{
							if (fill.m_brush != null)
							{
								fill.m_brush.MarkVertexDataDirty();
							}

							if (fill.m_brushGradient != null)
							{
								fill.m_brushGradient.MarkVertexDataDirty();
							}
						}

						// When there are more fills than rectangles, rknub gets the rectangle
						// count and the surplus. For example, 7 fills and 5 rectangles give
						// rknub(5, 2).
						if (serie.nauan.fbhiz.Count > serie.nauan.fbhix.Count)
						{
							for (int bi = serie.nauan.fbhix.Count; bi < serie.nauan.fbhiz.Count; bi++)
							{
								serie.rknub(serie.nauan.fbhix.Count, (serie.nauan.fbhiz.Count - serie.nauan.fbhix.Count));
							}
						}


						// The series' original colours and gradient settings are saved so the
						// highlight tint below can be undone after drawing.
						int BarGraphicsCount = serie.nauan.fbhiz.Count;
						ColorRD OriginalColor1 = serie.m_fill.m_color;
						ColorRD OriginalColor2 = serie.m_fill.m_colorGradient;
						ColorRD OriginalBitmapColor = serie.m_fill.m_bitmapFill.m_imageTintColor;

						double OriginalGradientDirection = serie.m_fill.m_dGradientDirection;
						GradientFill OriginalDirectionType = serie.m_fill.m_enumGradientFillType;

						if (IsHighlighted)
						{
							// Blink advances the lmtcq counter and blends each fill 50 toward
							// lmtby. Simple blends each fill 50 toward the default highlight
							// colour. Any other highlight mode leaves the fills unchanged.
							if (serie.m_mouseHighlight == Highlight.Blink)
							{
								lmtcq++;
								for (int highlighted_fills_iter = 0; highlighted_fills_iter < BarGraphicsCount; ++highlighted_fills_iter)
								{
									serie.nauan.fbhiz[highlighted_fills_iter].m_color = OriginalColor1.CalculateGradient(lmtby, 50);
									serie.nauan.fbhiz[highlighted_fills_iter].m_colorGradient = OriginalColor2.CalculateGradient(lmtby, 50);
									serie.nauan.fbhiz[highlighted_fills_iter].m_bitmapFill.m_imageTintColor = OriginalBitmapColor.CalculateGradient(lmtby, 50);
									serie.nauan.fbhiz[highlighted_fills_iter].m_enumGradientFillType = OriginalDirectionType;
								}
							}
							else if (serie.m_mouseHighlight == Highlight.Simple)
							{
								for (int highlighted_fills_iter = 0; highlighted_fills_iter < BarGraphicsCount; ++highlighted_fills_iter)
								{
									serie.nauan.fbhiz[highlighted_fills_iter].m_color = OriginalColor1.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50);
									serie.nauan.fbhiz[highlighted_fills_iter].m_colorGradient = OriginalColor2.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50);
									serie.nauan.fbhiz[highlighted_fills_iter].m_bitmapFill.m_imageTintColor = OriginalBitmapColor.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50);
									serie.nauan.fbhiz[highlighted_fills_iter].m_enumGradientFillType = OriginalDirectionType;
								}
							}
						}

						int bars_fillscount = serie.nauan.fbhiz.Count;

						// Each fill's gradient direction is saved, then bars whose fbhiy value is
						// negative get their direction mirrored. The mirror is based on the series
						// direction, not the fill's own: 90 becomes 270, and 450 becomes 360 − 90
						// = 270. fbhiy needs at least as many entries as the fill list.
						List<double> OriginalDirections = null;
						if (0 < bars_fillscount)
						{
							OriginalDirections = new List<double>(bars_fillscount);
							for (int fill_iter = 0; fill_iter < bars_fillscount; fill_iter++)
							{
								OriginalDirections.Add(serie.nauan.fbhiz[fill_iter].m_dGradientDirection);
							}
							for (int bar_iter = 0; bar_iter < bars_fillscount; ++bar_iter)
							{
								if (serie.nauan.fbhiy[bar_iter] < 0)
								{
									serie.nauan.fbhiz[bar_iter].m_dGradientDirection = 360 - (OriginalGradientDirection % 360);
								}
							}
						}

						// Chooses the fill clip. With clip areas, the stencil is rebuilt from the
						// bars' own rectangles (including border width) with the series' clip
						// areas cleared out, unlike the shadow pass, which used the whole area.
						if (serie.m_bLimitYToStackSegment)
						{
							if (YAxesLayout.Stacked == ey || YAxesLayout.Segmented == ey)
							{
								RectangleRD tmpRect = new RectangleRD(graphArea.Left, SingleSegmentStart, graphArea.Width, SingleSegmentHeight);
								tmpRect.Intersect(graphArea);

								m_rd.SetClipRect(tmpRect);

								if (AreaClipHolder)
								{
									m_rd.ClearStencil(lmtfs, 0);
									DrawData InverseClip = m_rd.MakeRectListDrawData(serie.nauan.fbhix.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)serie.m_dBorderWidth, ColorRD.White);
									m_rd.DrawDataAsStencil(InverseClip);
									m_rd.ClearDataFromStencil(serieClipArea);
									DrawData.Dispose(InverseClip);
								}
							}
							else
							{
								m_rd.SetClipRect(graphArea);
								if (AreaClipHolder)
								{
									m_rd.ClearStencil(lmtfs, 0);
									DrawData InverseClip = m_rd.MakeRectListDrawData(serie.nauan.fbhix.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)serie.m_dBorderWidth, ColorRD.White);
									m_rd.DrawDataAsStencil(InverseClip);
									m_rd.ClearDataFromStencil(serieClipArea);
									DrawData.Dispose(InverseClip);
								}
							}
						}
						else
						{
							m_rd.SetClipRect(graphArea);
							if (AreaClipHolder)
							{
								m_rd.ClearStencil(lmtfs, 0);
								DrawData InverseClip = m_rd.MakeRectListDrawData(serie.nauan.fbhix.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)serie.m_dBorderWidth, ColorRD.White);
								m_rd.DrawDataAsStencil(InverseClip);
								m_rd.ClearDataFromStencil(serieClipArea);
								DrawData.Dispose(InverseClip);
							}
						}

						// Draws every bar with its own fill, the series border width and the
						// buffered border colour, drawing borders on the inside. It uses the
						// stencil only when clip areas exist.
						DrawRectListColorFilled(serie.nauan.fbhix, serie.nauan.fbhiz, 0, (float)serie.m_dBorderWidth, serie.m_clrBorderBuffered, AreaClipHolder, BorderType.Inner);

						if (AreaClipHolder)
						{
							m_rd.DisableStencil();
						}

						// Restore original gradient directions
						if (OriginalDirections != null)
						{
							// The saved directions are put back so that the mirroring does not
							// build up across frames.
							for (int bar_iter = 0; bar_iter < bars_fillscount; ++bar_iter)
							{
								serie.nauan.fbhiz[bar_iter].m_dGradientDirection = OriginalDirections[bar_iter];
							}
						}

						// Undoes the highlight tint on the series fill and on every per-bar fill,
						// restoring the saved colours.
						if (IsHighlighted)
						{
							serie.m_fill.m_color = OriginalColor1;
							serie.m_fill.m_colorGradient = OriginalColor2;
							for (int bar_iter = 0; bar_iter < BarGraphicsCount; ++bar_iter)
							{
								serie.nauan.fbhiz[bar_iter].m_color = OriginalColor1;
								serie.nauan.fbhiz[bar_iter].m_colorGradient = OriginalColor2;
								serie.nauan.fbhiz[bar_iter].m_bitmapFill.m_imageTintColor = OriginalBitmapColor;
							}
						}
					}


					DrawData.Dispose(serieClipArea);
					// The clip is reset before the labels, and each label then sets its own clip.
					m_rd.SetClipRect(RectangleRD.Empty);
					for (int bar_iter = 0; bar_iter < RectCount; ++bar_iter)
					{
						RectangleRD rect = serie.nauan.fbhix[bar_iter];
						// fbhja maps a rectangle to its value index. A negative entry falls back
						// to the rectangle's own index.
						int ivalues_iter = serie.nauan.fbhja[bar_iter];
						if (ivalues_iter < 0)
						{
							ivalues_iter = bar_iter;
						}

						if (serie.m_labelStyle.m_bVisible)
						{
							if (null != serie.m_aValues[ivalues_iter].Text && 0 < serie.m_aValues[ivalues_iter].Text.Length)
							{

								SharedFont MeasureFont = serie.m_labelStyle.m_font;
								// The text measurement is cached on the value item together with
								// the font size. It is measured again only when the cache is empty
								// or the size differs, because only the size is compared.
								if (serie.m_aValues[ivalues_iter].uuoqx == RectangleRD.Empty
								|| serie.m_aValues[ivalues_iter].uuoqy != MeasureFont.Size)
								{
									serie.m_aValues[ivalues_iter].uuoqx = lmtgt(serie.m_aValues[ivalues_iter].Text, MeasureFont);
									serie.m_aValues[ivalues_iter].uuoqy = MeasureFont.Size;
								}


								RectangleRD MeasuredRectangle = serie.m_aValues[ivalues_iter].uuoqx;


								// When the label angle is not a multiple of 360, the width and
								// height used for placement come from RotateRect's extents for the
								// rotated text.
								if (serie.m_labelStyle.m_dAngle % 360 != 0)
								{
									float l;
									float r;
									float t;
									float b;
									float rotation = SharpDX.MathUtil.DegreesToRadians((float)serie.m_labelStyle.m_dAngle);

									RenderingEngineBase.RotateRect(MeasuredRectangle.Width, MeasuredRectangle.Height, rotation, out l, out r, out t, out b);

									MeasuredRectangle.Width = l - r;
									MeasuredRectangle.Height = t - b;
								}


								double LabelPositionValue = serie.m_aValues[ivalues_iter].Value;

								Alignment horizontal_alignment = Alignment.Center;
								Alignment vertical_alignment = Alignment.Center;
								int X_ToDraw = 0;
								float Y_ToDraw = 0;
								bool ForceStackSegmentTop = false;
								// ThisBarWontBeClipped can become true only in the Automatic and
								// BarBottom branch, and only when stacking is not Overlap. Such
								// labels are held back for the final pass.
								bool ThisBarWontBeClipped = false;


								if (serie.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
								{
									Y_ToDraw = MathRoutines.RoundToInt(rect.Y + (rect.Height / 2));
									vertical_alignment = Alignment.Center;
								}
								else if (BarsTitleVerticalAlign.Automatic == serie.m_labelStyle.m_enumVertAlign
								|| BarsTitleVerticalAlign.BarBottom == serie.m_labelStyle.m_enumVertAlign)
								{
									// Under Overlap or Stack, Automatic anchors at the bar's top
									// edge for values of 0 or more on a normal axis, or below 0 on
									// a reversed axis, and BarBottom does the opposite. Under
									// other stacking modes the sign is ignored. For example,
									// Automatic with value −3 under Stack on a normal axis anchors
									// at the bottom edge.
									bool DrawAbove = false;
									int TitleStyle_m_iDistance = serie.m_labelStyle.m_iDistance;
									float TitleStyle_m_border_m_dWidth = (float)serie.m_labelStyle.m_border.m_dWidth;
									if (BarsStacking.Overlap == m_viewXY.m_barViewOptions.m_enumStacking
									|| BarsStacking.Stack == m_viewXY.m_barViewOptions.m_enumStacking)
									{
										DrawAbove = (BarsTitleVerticalAlign.Automatic == serie.m_labelStyle.m_enumVertAlign
											&& !serie.natkq.m_bReversed && 0 <= LabelPositionValue)
										|| (BarsTitleVerticalAlign.Automatic == serie.m_labelStyle.m_enumVertAlign
											&& serie.natkq.m_bReversed && LabelPositionValue < 0)
										|| (BarsTitleVerticalAlign.BarBottom == serie.m_labelStyle.m_enumVertAlign
											&& serie.natkq.m_bReversed && 0 <= LabelPositionValue)
										|| ((BarsTitleVerticalAlign.BarBottom == serie.m_labelStyle.m_enumVertAlign)
											&& !serie.natkq.m_bReversed && LabelPositionValue < 0);
									}
									else
									{
										DrawAbove = (BarsTitleVerticalAlign.Automatic == serie.m_labelStyle.m_enumVertAlign && !serie.natkq.m_bReversed)
										|| (BarsTitleVerticalAlign.BarBottom == serie.m_labelStyle.m_enumVertAlign && serie.natkq.m_bReversed);
									}
									ThisBarWontBeClipped = (BarsStacking.Overlap != m_viewXY.m_barViewOptions.m_enumStacking);

									if (true == DrawAbove)
									{
										Y_ToDraw = MathRoutines.RoundToInt(rect.Y);
									}
									else
									{
										// At the bottom edge the label moves by its height, up
										// when inside and down when outside, and the distance and
										// border signs flip. For example, with bottom 200, height
										// 14, inside, distance 4: 200 − 14 = 186, then 186 + (−4)
										// = 182.
										Y_ToDraw = MathRoutines.RoundToInt(rect.Y + rect.Height);
										if (false == serie.m_labelStyle.m_bOutside)
										{
											Y_ToDraw -= MeasuredRectangle.Height;
										}
										else
										{
											Y_ToDraw += MeasuredRectangle.Height;
										}

										TitleStyle_m_iDistance = -TitleStyle_m_iDistance;
										TitleStyle_m_border_m_dWidth = -TitleStyle_m_border_m_dWidth;
									}

									// Outside labels use Near alignment and move away from the
									// anchor by distance and outer border width. Inside labels use
									// Far alignment and move the other way.
									if (true == serie.m_labelStyle.m_bOutside)
									{
										vertical_alignment = Alignment.Near;

										Y_ToDraw -= TitleStyle_m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											Y_ToDraw -= TitleStyle_m_border_m_dWidth;
										}
									}
									else
									{
										vertical_alignment = Alignment.Far;

										Y_ToDraw += TitleStyle_m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											Y_ToDraw += TitleStyle_m_border_m_dWidth;
										}
									}
								}
								else if (BarsTitleVerticalAlign.StackSegmentTop == serie.m_labelStyle.m_enumVertAlign)
								{
									// Anchors at the top of the Y segment rather than at the bar.
									// ForceStackSegmentTop makes the label save the current clip
									// and clear it while drawing.
									ForceStackSegmentTop = true;
									Y_ToDraw = SingleSegmentStart;
									if (true == serie.m_labelStyle.m_bOutside)
									{
										vertical_alignment = Alignment.Near;

										Y_ToDraw -= serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											Y_ToDraw -= (float)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
									else
									{
										vertical_alignment = Alignment.Far;

										Y_ToDraw += serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											Y_ToDraw += (float)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
								}
								else if (BarsTitleVerticalAlign.StackSegmentBottom == serie.m_labelStyle.m_enumVertAlign)
								{
									// Same as StackSegmentTop but anchored at the segment bottom,
									// with inside and outside alignments swapped.
									ForceStackSegmentTop = true;
									Y_ToDraw = SingleSegmentStart + SingleSegmentHeight;

									if (true == serie.m_labelStyle.m_bOutside)
									{
										vertical_alignment = Alignment.Far;

										Y_ToDraw += serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											Y_ToDraw += (float)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
									else
									{
										vertical_alignment = Alignment.Near;

										Y_ToDraw -= serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											Y_ToDraw -= (float)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
								}

								// X_ToDraw is an int, so distance and border width are truncated;
								// a width of 1.8 moves the label by 1. A horizontal alignment not
								// handled here leaves X at 0 with Center alignment.
								if (BarsTitleHorizontalAlign.BarLeft == serie.m_labelStyle.m_enumHorizAlign)
								{
									X_ToDraw = MathRoutines.RoundToInt(rect.X);
									if (true == serie.m_labelStyle.m_bOutside)
									{
										horizontal_alignment = Alignment.Near;

										X_ToDraw -= serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											X_ToDraw -= (int)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
									else
									{
										horizontal_alignment = Alignment.Far;

										X_ToDraw += serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											X_ToDraw += (int)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
								}
								else if (BarsTitleHorizontalAlign.BarCenter == serie.m_labelStyle.m_enumHorizAlign)
								{
									X_ToDraw = MathRoutines.RoundToInt(rect.X + (rect.Width / 2));
									horizontal_alignment = Alignment.Center;
								}
								else if (BarsTitleHorizontalAlign.BarRight == serie.m_labelStyle.m_enumHorizAlign)
								{
									X_ToDraw = MathRoutines.RoundToInt(rect.X + rect.Width);
									if (true == serie.m_labelStyle.m_bOutside)
									{
										horizontal_alignment = Alignment.Far;

										X_ToDraw += serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											X_ToDraw += (int)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
									else
									{
										horizontal_alignment = Alignment.Near;

										X_ToDraw -= serie.m_labelStyle.m_iDistance;
										if (BorderType.Outer == serie.m_labelStyle.m_border.m_style)
										{
											X_ToDraw -= (int)serie.m_labelStyle.m_border.m_dWidth;
										}
									}
								}

								// The user's label offset is applied last, after all anchor and
								// distance adjustments.
								X_ToDraw += serie.m_labelStyle.m_offset.m_iX;
								Y_ToDraw += serie.m_labelStyle.m_offset.m_iY;


								// PrevClip stays Empty unless ForceStackSegmentTop is set. For
								// held-back labels it is stored in ClearClipRects for the final
								// pass.
								RectangleRD PrevClip = RectangleRD.Empty;

								if (ForceStackSegmentTop)
								{
									PrevClip = m_rd.GetClipRect();
									m_rd.SetClipRect(RectangleRD.Empty);
								}
								else
								{
									m_rd.SetClipRect(graphArea);
								}


								List<BatchTextDrawItem> GradientTextList = new List<BatchTextDrawItem>();
								RectangleRD ModifiedMeasuredRectangle = serie.m_aValues[ivalues_iter].uuoqx;
								// The item is built from the cached unrotated measurement, passed
								// by reference. The point returned by ibimb is then used as the
								// centre of the label's background rectangle.
								BatchTextDrawItem TextPrimitive = new BatchTextDrawItem(serie, null,
									serie.m_aValues[ivalues_iter].Text, new ElvaRo.RenderingDefinitions.PointFloat(X_ToDraw, Y_ToDraw), MeasureFont, serie.m_labelStyle.m_color,
									(ElvaRo.RenderingDefinitions.Alignment)horizontal_alignment, (ElvaRo.RenderingDefinitions.Alignment)vertical_alignment,
									serie.m_labelStyle.m_dAngle, ref ModifiedMeasuredRectangle);
								ElvaRo.RenderingDefinitions.PointFloat FlippedPoint = ibimb(TextPrimitive, lmtgt);

								RectangleRD DrawRect = new RectangleRD(FlippedPoint.X - ModifiedMeasuredRectangle.Width / 2, FlippedPoint.Y - ModifiedMeasuredRectangle.Height / 2,
									ModifiedMeasuredRectangle.Width, ModifiedMeasuredRectangle.Height);

								// A label is culled when it lies wholly left or right of the graph
								// area, above 0, or below lmtcs. The vertical limits are 0 and
								// lmtcs, not the graph area's top and bottom.
								if (!(DrawRect.Right < DoubleSingleHolder
								|| Right < DrawRect.Left
								|| DrawRect.Bottom < 0
								|| lmtcs < DrawRect.Top))
								{
									// A kept label is recentred on DrawRect with Center alignment
									// on both axes, so the text lines up with its background.
									TextPrimitive.m_pnLocation.X = DrawRect.X + DrawRect.Width / 2;
									TextPrimitive.m_pnLocation.Y = DrawRect.Y + DrawRect.Height / 2;
									TextPrimitive.m_enumHorizontalAlign = ElvaRo.RenderingDefinitions.Alignment.Center;
									TextPrimitive.m_enumVerticalAlign = ElvaRo.RenderingDefinitions.Alignment.Center;

									if (ThisBarWontBeClipped)
									{
										VisibleBarsGradient.Add(serie);
										GradientTextClipRects.Add(DrawRect);
										ClearClipRects.Add(PrevClip);
										BarSeriesApplyZIndex.Add(ForceStackSegmentTop);
									}
									else
									{
										// A label drawn immediately gets its background under the
										// segment band (not intersected) for limited series in
										// Stacked or Segmented layout. Otherwise it uses the clip
										// already set above.
										if (serie.m_bLimitYToStackSegment)
										{
											if (YAxesLayout.Stacked == ey || YAxesLayout.Segmented == ey)
											{
												RectangleRD tmpRect = new RectangleRD(graphArea.Left, SingleSegmentStart, graphArea.Width, SingleSegmentHeight);
												m_rd.SetClipRect(tmpRect);
											}
										}

										this.DrawRect(DrawRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), serie.m_labelStyle.m_fill, !serie.m_labelStyle.m_bOutside, m_viewXY.natrc, serie.m_labelStyle.m_dAngle,
										serie.m_labelStyle.m_border.m_style, (float)serie.m_labelStyle.m_border.m_dWidth, serie.m_labelStyle.m_border.m_color1,
										serie.m_labelStyle.m_border.m_color2, false, false);
									}

									// Shadow text items go in before the text itself so they are
									// drawn underneath it.
									if (serie.m_labelStyle.m_shadow != null)
									{
										GradientTextList.AddRange(serie.m_labelStyle.m_shadow.CreateShadowStackItems(TextPrimitive));
									}
									GradientTextList.Add(TextPrimitive);


									if (ThisBarWontBeClipped)
									{
										GradientTextPrimitivesList.Add(GradientTextList);
									}
									else
									{
										// Immediate text is clipped to the segment band
										// intersected with graphArea, or the clip is cleared for
										// outside labels, so a label can extend past the bars.
										if (serie.m_bLimitYToStackSegment)
										{
											if (YAxesLayout.Stacked == ey || YAxesLayout.Segmented == ey)
											{
												RectangleRD tmpRect = new RectangleRD(graphArea.Left, SingleSegmentStart, graphArea.Width, SingleSegmentHeight);
												tmpRect.Intersect(graphArea);

												m_rd.SetClipRect(tmpRect);
											}
											else
											{
												if (serie.m_labelStyle.m_bOutside)
												{
													m_rd.SetClipRect(RectangleRD.Empty);
												}
											}
										}
										else
										{
											if (serie.m_labelStyle.m_bOutside)
											{
												m_rd.SetClipRect(RectangleRD.Empty);
											}
										}

										m_rd.DrawRotatedStringBatch(GradientTextList, false);
									}
								}

								// Puts back the clip that was saved before a segment-anchored
								// label was drawn.
								if (ForceStackSegmentTop)
								{
									m_rd.SetClipRect(PrevClip);
								}
							}
						}
					}


					// Restores the entry clip after this series' fills and labels.
					m_rd.SetClipRect(PrevClipRect);
				}


				// Final pass: held-back labels are drawn after every series on this Y axis has
				// been filled, so later series' bars cannot cover them.
				if (0 < VisibleBarsGradient.Count)
				{
					int GradientCount = VisibleBarsGradient.Count;

					for (int bar_iter = 0; bar_iter < GradientCount; ++bar_iter)
					{
						BarSeries serie = VisibleBarsGradient[bar_iter];

						RectangleRD rect = GradientTextClipRects[bar_iter];

						List<BatchTextDrawItem> gradient_primitive = GradientTextPrimitivesList[bar_iter];

						bool ForceStackSegmentTop = BarSeriesApplyZIndex[bar_iter];

						RectangleRD prevclip = ClearClipRects[bar_iter];

						DrawData serieClipArea = null;
						bool AreaClipHolder = serie.m_aClipAreas != null;
						if (AreaClipHolder)
						{
							// Builds the stencil from lmtke with the series' clip areas cleared
							// out. The background below is then drawn with its stencil flag set.
							serieClipArea = GetClipAreaForSeriesCache(serie, dSegmentMinimumVal, dSegmentMaximumVal, SingleSegmentStart, SingleSegmentHeight);

							m_rd.ClearStencil(lmtfs, 0);
							m_rd.DrawDataAsStencil(lmtke);
							m_rd.ClearDataFromStencil(serieClipArea);
						}
						else {
							serie.naukf = null;
						}


						// The background is clipped to the segment band for limited series in
						// Stacked or Segmented layout, otherwise to the clip saved when the label
						// was set up.
						if (serie.m_bLimitYToStackSegment)
						{
							if (YAxesLayout.Stacked == ey || YAxesLayout.Segmented == ey)
							{
								RectangleRD tmpRect = new RectangleRD(graphArea.Left, SingleSegmentStart, graphArea.Width, SingleSegmentHeight);
								m_rd.SetClipRect(tmpRect);
							}
							else
							{
								m_rd.SetClipRect(prevclip);
							}
						}
						else
						{
							m_rd.SetClipRect(prevclip);
						}


						DrawData.Dispose(serieClipArea);

						DrawRect(rect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), serie.m_labelStyle.m_fill, !serie.m_labelStyle.m_bOutside, m_viewXY.natrc, serie.m_labelStyle.m_dAngle,
						serie.m_labelStyle.m_border.m_style, (float)serie.m_labelStyle.m_border.m_dWidth,
						serie.m_labelStyle.m_border.m_color1, serie.m_labelStyle.m_border.m_color2,
							AreaClipHolder, false);





						// The text uses the segment band intersected with graphArea, or graphArea
						// itself, so it is clipped more tightly than its background.
						if (serie.m_bLimitYToStackSegment)
						{
							if (YAxesLayout.Stacked == ey || YAxesLayout.Segmented == ey)
							{
								RectangleRD tmpRect = new RectangleRD(graphArea.Left, SingleSegmentStart, graphArea.Width, SingleSegmentHeight);
								tmpRect.Intersect(graphArea);

								m_rd.SetClipRect(tmpRect);
							}
							else
							{
								m_rd.SetClipRect(graphArea);
							}
						}
						else
						{
							m_rd.SetClipRect(graphArea);
						}

						m_rd.DrawRotatedStringBatch(gradient_primitive, false);

						// Segment-anchored labels put back their saved clip after drawing.
						if (ForceStackSegmentTop)
						{
							m_rd.SetClipRect(prevclip);
						}


						// The stencil is turned off after each label so the next label starts
						// without it.
						if (AreaClipHolder)
						{
							m_rd.DisableStencil();
						}
					}
				}
			}
		}
    }

}
