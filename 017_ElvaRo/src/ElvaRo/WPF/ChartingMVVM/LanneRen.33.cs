/*
 * Draws the bar series of an XY view along one X axis. For each Y axis it collects the visible,
 * non-excluded bar series bound to that X and Y axis pair and lays them out in groups. It then
 * makes a shadow pass, a bar pass and a label pass over them. The bar and shadow passes read the
 * rectangles held in each series' mtzpf lists, and each series' draw data is freed once its bars
 * and labels are done. Labels for non side-by-side stacking whose horizontal alignment isn't
 * BarCenter are deferred and drawn after every bar of that Y axis. The clip is saved before each
 * pass and restored after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM
{
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.ChartingMVVM.Axes;
	using ElvaRo.WPF.ChartingMVVM.SeriesXY;
	using ElvaRo.WPF.ChartingMVVM.ColorPaletteNS;

	public sealed partial class LanneRen : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// When axisArea is given, its mtwyo left and right edges replace the view's margins as the
		/// horizontal range in which labels are kept.
		/// </summary>
		private void mtvuv(AxisX axisX, RectangleRD graphRect, jjkut axisArea = null)
		{
			float segmentTop;
			float segmentHeight;
			// Layered is used when the view has no axis layout object; the layout later decides
			// whether shadows, bars and labels clip to a Y axis segment.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (this.m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			// The call gets the whole 0,0 to mturc by mturb area with white colors, once before
			// any per-axis work.
			this.mtuzw.mttdq(new RectangleRD(0f, 0f, (float)this.mturc, (float)this.mturb), 0.0, ColorRD.White, ColorRD.White, 0.0);
			int yAxisCount;
			if (this.m_viewXY.m_listYAxes == null)
			{
				yAxisCount = 0;
			}
			else
			{
				yAxisCount = this.m_viewXY.m_listYAxes.Count;
			}
			// This flag sets the order in both passes: when true, the rectangle clip is set before
			// the series clip area is applied; otherwise it is set after.
			bool clipBeforeArea = this.mtuzv.mttbd != jjkrr.mttnl;
			for (int i = 0; i < yAxisCount; i++)
			{
				AxisY axisY = this.m_viewXY.m_listYAxes[i];
				List<BarSeries> barSeriesList = new List<BarSeries>();
				// These segment bounds are reused by the later passes; every collected series has
				// this Y axis, so the later per-series lookups yield the same values.
				axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				int maxValueCount = 0;
				// X coordinate of value 0, passed to the layout as the bars' base.
				float zeroCoord = axisX.ValueToCoord(0.0, true);
				bool excluded = false;
				int seriesCount;
				if (this.m_viewXY.m_listBarSeries == null)
				{
					seriesCount = 0;
				}
				else
				{
					seriesCount = this.m_viewXY.m_listBarSeries.Count;
				}
				int j = 0;
				while (j < seriesCount)
				{
					BarSeries barSeries = this.m_viewXY.m_listBarSeries[j];
					if (barSeries.m_bVisible)
					{
						if (barSeries != null)
						{
							barSeries.muegn(this.m_viewXY);
						}
						// A visible series that fails either axis check aborts the whole render
						// with a ChartException.
						if (!this.m_viewXY.mtybr(barSeries))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(95864), false);
						}
						if (barSeries.mtwmv == axisX)
						{
							if (!this.m_viewXY.mtybs(barSeries))
							{
								throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, jjkxj.mudtt(95910), false);
							}
							if (barSeries.mtwmw == axisY)
							{
								// muaob may set excluded, and an excluded series is neither laid
								// out nor drawn.
								barSeries.muaob(ref excluded);
								if (!excluded)
								{
									// The rectangle list is emptied before layout, so rectangles
									// from a previous render aren't drawn again.
									barSeries.mtzpf.mtwys.Clear();
									barSeriesList.Add(barSeries);
									// maxValueCount ends up as the longest values array, e.g.
									// series with 3 and 5 values give 5.
									int valueCount = barSeries.m_aValues.Length;
									if (valueCount > maxValueCount)
									{
										maxValueCount = valueCount;
									}
								}
							}
						}
					}
					j++;
				}
				List<jjkuc> barGroups = new List<jjkuc>();
				// groupCount of zero skips layout, and the X axis's first and last group
				// references stay null.
				int groupCount = this.mtvit(barSeriesList, maxValueCount, ref barGroups);
				// Reset for each Y axis, so after the loop they hold the groups of the last Y axis
				// that produced any.
				axisX.mudcn = null;
				axisX.mudco = null;
				if (0 < groupCount)
				{
					axisY.mudht = barGroups;
					// Bottom of the plot in pixels, e.g. mturb 400 with a bottom margin of 30
					// gives 370.
					int bottomCoord = this.mturb - this.m_viewXY.m_iMarginBottom;
					int groupSpacing = this.mtvis(axisY, groupCount, barGroups, bottomCoord);
					this.mtvir(axisX, axisY, groupCount, zeroCoord, barGroups, groupSpacing, axisArea);
					axisX.mudcn = barGroups[0];
					axisX.mudco = barGroups[barGroups.Count - 1];
				}
				// Graph bounds used to cull shadows and labels that fall fully outside.
				float left = graphRect.Left;
				float right = graphRect.Right;
				float top = graphRect.Top;
				float bottom = graphRect.Bottom;
				// With z-index on, OrderBy sorts ascending and keeps list order on ties, so lower
				// z-index series are drawn first and end up underneath.
				foreach (BarSeries barSeries in (this.m_viewXY.m_bApplyZIndex ? barSeriesList.OrderBy((BarSeries ls) => ls.m_iZIndex).ToList<BarSeries>() : barSeriesList))
				{
					int rectCount = barSeries.mtzpf.mtwys.Count;
					barSeries.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
					jjkqy clipArea = null;
					if (barSeries.m_aClipAreas != null)
					{
						clipArea = this.mtvvh(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
					}
					if (barSeries.m_shadow.m_bVisible)
					{
						// Clip saved here and restored once this series' shadow is drawn.
						RectangleRD previousClip = this.mtuzw.mttdu();
						RectangleRD[] shadowRects = new RectangleRD[rectCount];
						for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
						{
							RectangleRD barRect = barSeries.mtzpf.mtwys[rectIndex];
							// A shadow covers the bar and its offset copy; if that union is
							// entirely outside graphRect, width 0 marks it empty. Example: Right
							// 10, offset X 5, left 20 gives max(15, 10) = 15 < 20, so it is
							// culled.
							if (Math.Max(barRect.Right + barSeries.m_shadow.m_offset.m_iX, barRect.Right) < left || right < Math.Min(barRect.Left, barRect.Left + barSeries.m_shadow.m_offset.m_iX) || Math.Max(barRect.Bottom, barRect.Bottom + barSeries.m_shadow.m_offset.m_iY) < top || bottom < Math.Min(barRect.Top, barRect.Top + barSeries.m_shadow.m_offset.m_iY))
							{
								shadowRects[rectIndex].Width = 0f;
								continue;
							}
							// The shadow is the bar shifted by the shadow offset at the same size.
							shadowRects[rectIndex].X = barRect.X + (float)barSeries.m_shadow.m_offset.m_iX;
							shadowRects[rectIndex].Y = barRect.Y + (float)barSeries.m_shadow.m_offset.m_iY;
							shadowRects[rectIndex].Width = barRect.Width;
							shadowRects[rectIndex].Height = barRect.Height;
						}

						jjkqy shadowPrimitive = this.mtuzw.mttdz(shadowRects, barSeries.m_shadow.mtsnw, barSeries.m_shadow.mtsnw, jjkmp.mtrbe, 0f, barSeries.m_shadow.mtsnw);
						RectangleRD clipRect;
						// Shadows clip to the Y axis segment only for Stacked layout, while bars
						// and labels also do so for Segmented.
						if (barSeries.m_bLimitYToStackSegment && yAxesLayout == YAxesLayout.Stacked)
						{
							RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
							segmentRect.mtsnm(graphRect);
							clipRect = segmentRect;
						}
						else
						{
							clipRect = graphRect;
						}
						if (clipBeforeArea)
						{
							this.mtuzw.mttdv(clipRect);
						}
						if (clipArea != null)
						{
							this.mtuzw.mttdj(clipArea);
							this.mtuzw.mttdi();
						}
						if (!clipBeforeArea)
						{
							this.mtuzw.mttdv(clipRect);
						}
						this.mtuzw.mttde(shadowPrimitive, true);
						this.mtuzw.mttdv(previousClip);
					}
					else
					{
						// Without a visible shadow the series' mtzpe is cleared.
						barSeries.mtzpe = null;
					}
				}
				List<List<jjkoa>> deferredLabels = new List<List<jjkoa>>();
				List<BarSeries> deferredSeries = new List<BarSeries>();
				List<RectangleRD> deferredLabelRects = new List<RectangleRD>();
				List<RectangleRD> deferredRestoreClips = new List<RectangleRD>();
				List<bool> deferredHasRestoreClip = new List<bool>();
				foreach (BarSeries series in (this.m_viewXY.m_bApplyZIndex ? barSeriesList.OrderBy((BarSeries ls) => ls.m_iZIndex).ToList<BarSeries>() : barSeriesList))
				{
					float seriesSegmentTop;
					series.mtwmw.GetGraphSegmentTopAndHeight(out seriesSegmentTop, out segmentHeight);
					jjkqy clipArea = null;
					if (series.m_aClipAreas != null)
					{
						clipArea = this.mtvvh(series, axisX.m_dMinimum, axisX.m_dMaximum, seriesSegmentTop, segmentHeight);
					}
					// Clip saved for this series and restored after its bars and labels.
					RectangleRD previousClip = this.mtuzw.mttdu();
					bool highlighted = series.IsHighlighted();
					if (highlighted)
					{
						series.mtwny.mtssg(ColorRD.Black, 50.0);
					}
					series.mtups = highlighted;
					int rectCount = series.mtzpf.mtwys.Count;
					if (0 < rectCount)
					{
						// Pads the fill list with copies of the series fill so every rectangle has
						// its own fill.
						while (series.mtzpf.mtwyu.Count < rectCount)
						{
							series.mtzpf.mtwyu.Add(Fill.mtubs(series.m_fill, true));
						}
						// When fills outnumber rectangles, mtzpo gets the rectangle count and the
						// surplus count.
						if (series.mtzpf.mtwyu.Count > series.mtzpf.mtwys.Count)
						{
							for (int n = series.mtzpf.mtwys.Count; n < series.mtzpf.mtwyu.Count; n++)
							{
								series.mtzpo(series.mtzpf.mtwys.Count, series.mtzpf.mtwyu.Count - series.mtzpf.mtwys.Count);
							}
						}
						// The base colors are kept so the highlight tinting below can be undone
						// once the bars are drawn.
						int fillCount = series.mtzpf.mtwyu.Count;
						ColorRD fillColor = series.m_fill.mtsnw;
						ColorRD gradientColor = series.m_fill.mtuot;
						ColorRD bitmapTint = series.m_fill.m_bitmapFill.mtubi;
						GradientFill gradientFill = series.m_fill.m_enumGradientFillType;
						if (highlighted)
						{
							if (series.m_mouseHighlight == Highlight.Blink)
							{
								// mtuqz is incremented once per blinking series drawn.
								this.mtuqz++;
								for (int k = 0; k < fillCount; k++)
								{
									series.mtzpf.mtwyu[k].mtsnw = fillColor.mtssg(this.mtuqh, 50.0);
									series.mtzpf.mtwyu[k].mtuot = gradientColor.mtssg(this.mtuqh, 50.0);
									series.mtzpf.mtwyu[k].m_bitmapFill.mtubi = bitmapTint.mtssg(this.mtuqh, 50.0);
									series.mtzpf.mtwyu[k].m_enumGradientFillType = gradientFill;
								}
							}
							else if (series.m_mouseHighlight == Highlight.Simple)
							{
								for (int k = 0; k < fillCount; k++)
								{
									series.mtzpf.mtwyu[k].mtsnw = fillColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
									series.mtzpf.mtwyu[k].mtuot = gradientColor.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
									series.mtzpf.mtwyu[k].m_bitmapFill.mtubi = bitmapTint.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50.0);
									series.mtzpf.mtwyu[k].m_enumGradientFillType = gradientFill;
								}
							}
						}
						RectangleRD clipRect;
						if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
							segmentRect.mtsnm(graphRect);
							clipRect = segmentRect;
						}
						else
						{
							clipRect = graphRect;
						}
						if (clipBeforeArea)
						{
							this.mtuzw.mttdv(clipRect);
						}
						if (clipArea != null)
						{
							this.mtuzw.mttdj(clipArea);
							this.mtuzw.mttdi();
						}
						if (!clipBeforeArea)
						{
							this.mtuzw.mttdv(clipRect);
						}
						// Bars are drawn with the per-rectangle fills, the series border width and
						// mtwny.
						this.mtvux(series.mtzpf.mtwys, series.mtzpf.mtwyu, 0, (float)series.m_dBorderWidth, series.mtwny, false);
						if (highlighted)
						{
							// Restores the base colors on the series fill and on every
							// per-rectangle copy, so the tint does not build up on the next
							// render.
							series.m_fill.mtsnw = fillColor;
							series.m_fill.mtuot = gradientColor;
							for (int l = 0; l < fillCount; l++)
							{
								series.mtzpf.mtwyu[l].mtsnw = fillColor;
								series.mtzpf.mtwyu[l].mtuot = gradientColor;
								series.mtzpf.mtwyu[l].m_bitmapFill.mtubi = bitmapTint;
							}
						}
					}
					for (int rectIndex = 0; rectIndex < rectCount; rectIndex++)
					{
						RectangleRD barRect = series.mtzpf.mtwys[rectIndex];
						// Bars narrower than one pixel get no label.
						if (barRect.Width < 1f)
						{
							continue;
						}
						// mtwyv maps a rectangle to its value; a negative entry means the
						// rectangle index is the value index.
						int valueIndex = series.mtzpf.mtwyv[rectIndex];
						if (valueIndex < 0)
						{
							valueIndex = rectIndex;
						}
						// A label needs a visible label style and non-empty text.
						if (!series.m_labelStyle.m_bVisible || series.m_aValues[valueIndex].Text == null || series.m_aValues[valueIndex].Text.Length <= 0)
						{
							continue;
						}
						double value = series.m_aValues[valueIndex].Value;
						Alignment horizontalAlignment = Alignment.Center;
						Alignment verticalAlignment = Alignment.Center;
						int labelX = 0;
						float labelY = 0f;
						bool segmentAligned = false;
						// Each vertical mode follows one rule: outside moves the label away from
						// the chosen edge by distance plus an outer border width, inside moves it
						// inward. Example: BarTop with Y 100.4 rounds to 100; outside, distance 4
						// and outer border 2 give 94 with Near alignment.
						if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
						{
							labelY = (float)MathRoutines.RoundToInt(barRect.Y);
							if (series.m_labelStyle.m_bOutside)
							{
								verticalAlignment = Alignment.Near;
								labelY -= (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
							else
							{
								verticalAlignment = Alignment.Far;
								labelY += (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY += (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
						}
						else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
						{
							labelY = (float)MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2f);
							verticalAlignment = Alignment.Center;
						}
						else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
						{
							labelY = (float)MathRoutines.RoundToInt(barRect.Y + barRect.Height);
							if (series.m_labelStyle.m_bOutside)
							{
								verticalAlignment = Alignment.Far;
								labelY += (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY += (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
							else
							{
								verticalAlignment = Alignment.Near;
								labelY -= (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
						}
						else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
						{
							// Segment modes align to the Y axis segment instead of the bar, and
							// the current clip is saved and restored around the label.
							segmentAligned = true;
							labelY = segmentTop;
							if (series.m_labelStyle.m_bOutside)
							{
								verticalAlignment = Alignment.Near;
								labelY -= (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
							else
							{
								verticalAlignment = Alignment.Far;
								labelY += (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY += (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
						}
						else if (series.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
						{
							segmentAligned = true;
							labelY = segmentTop + segmentHeight;
							if (series.m_labelStyle.m_bOutside)
							{
								verticalAlignment = Alignment.Far;
								labelY += (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY += (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
							else
							{
								verticalAlignment = Alignment.Near;
								labelY -= (float)series.m_labelStyle.m_iDistance;
								if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
								{
									labelY -= (float)series.m_labelStyle.m_border.m_dWidth;
								}
							}
						}
						// Only the non side-by-side branch sets this, so side-by-side and centered
						// labels are drawn at once.
						bool deferLabel = false;
						if (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
						{
							labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2f);
							horizontalAlignment = Alignment.Center;
						}
						else
						{
							bool alignToLeftEdge;
							if (this.m_viewXY.m_barViewOptions.m_enumStacking == BarStacking.SideBySide)
							{
								// Side by side, a reversed axis or a negative value each swap the
								// edge, and both together cancel. Example: BarRight, not reversed,
								// value -3 gives the left edge.
								alignToLeftEdge = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.mtwmv.m_bReversed && 0.0 <= value) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && series.mtwmv.m_bReversed && value < 0.0) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.mtwmv.m_bReversed && 0.0 <= value) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && !series.mtwmv.m_bReversed && value < 0.0);
							}
							else
							{
								// For other stacking modes only axis reversal swaps the edge, and
								// the label is deferred.
								alignToLeftEdge = (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !series.mtwmv.m_bReversed) || (series.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && series.mtwmv.m_bReversed);
								deferLabel = true;
							}
							// The same outside and inside rule as the vertical case; the border
							// width is truncated to an int here.
							if (alignToLeftEdge)
							{
								labelX = MathRoutines.RoundToInt(barRect.X);
								if (series.m_labelStyle.m_bOutside)
								{
									horizontalAlignment = Alignment.Near;
									labelX -= series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									horizontalAlignment = Alignment.Far;
									labelX += series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX += (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
							else
							{
								labelX = MathRoutines.RoundToInt(barRect.X + barRect.Width);
								if (series.m_labelStyle.m_bOutside)
								{
									horizontalAlignment = Alignment.Far;
									labelX += series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX += (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
								else
								{
									horizontalAlignment = Alignment.Near;
									labelX -= series.m_labelStyle.m_iDistance;
									if (series.m_labelStyle.m_border.m_style == BorderType.Outer)
									{
										labelX -= (int)series.m_labelStyle.m_border.m_dWidth;
									}
								}
							}
						}
						// The style's offset is added after alignment, so it shifts the final
						// anchor.
						labelX += series.m_labelStyle.m_offset.m_iX;
						labelY += (float)series.m_labelStyle.m_offset.m_iY;
						// Defaults to mtvaa; only segment-aligned labels record the current clip
						// and restore it after the label.
						RectangleRD restoreClip = this.mtvaa;
						if (segmentAligned)
						{
							restoreClip = this.mtuzw.mttdu();
						}
						List<jjkoa> labelPrimitives = new List<jjkoa>();
						// Labels use the style font at 90 percent of its size.
						jjkol font = new jjkol(series.m_labelStyle.mtsaa, series.m_labelStyle.mtsaa.mtpwr * 0.9f);
						// mtsnr temporarily holds the measured text size, is passed by ref to the
						// label, and is put back after a label that passes the visibility check.
						RectangleRD savedLabelRect = series.m_labelStyle.mtsnr;
						series.m_labelStyle.mtsnr = this.mtuvd(series.m_aValues[valueIndex].Text, font);
						jjkoa label = new jjkoa(series, null, series.m_aValues[valueIndex].Text, new PointFloat((float)labelX, labelY), font, series.m_labelStyle.mtsnw, (jjkmq)horizontalAlignment, (jjkmq)verticalAlignment, (double)series.m_labelStyle.m_dAngle, ref series.m_labelStyle.mtsnr);
						label.mtsoa = this.mtuvd(series.m_aValues[valueIndex].Text, font);
						PointFloat labelCenter = this.mtvij(label, this.mtuvd);
						// The label box is centered on mtvij's point, with the measured text size.
						RectangleRD labelRect = new RectangleRD(labelCenter.X - series.m_labelStyle.mtsnr.Width / 2f, labelCenter.Y - series.m_labelStyle.mtsnr.Height / 2f, series.m_labelStyle.mtsnr.Width, series.m_labelStyle.mtsnr.Height);
						// Horizontal limits: left margin to mturc, or the axisArea bounds when
						// given.
						float maxX = (float)this.mturc;
						float minX = (float)this.m_viewXY.m_iMarginLeft;
						if (axisArea != null)
						{
							minX = axisArea.mtwyo.Left;
							maxX = axisArea.mtwyo.Right;
						}
						// The label is kept when its right edge is at least 0, its left edge is
						// within minX to maxX, and it overlaps top to bottom vertically.
						if (0f <= labelRect.Right && labelRect.Left <= maxX && minX <= labelRect.Left && top <= labelRect.Bottom && labelRect.Top <= bottom)
						{
							if (deferLabel)
							{
								deferredSeries.Add(series);
								deferredLabelRects.Add(labelRect);
								deferredRestoreClips.Add(restoreClip);
								deferredHasRestoreClip.Add(segmentAligned);
							}
							else
							{
								// The label background is clipped to the label box, combined via
								// mtsnm with the Y axis segment for Stacked or Segmented layouts.
								if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
								{
									RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
									segmentRect.mtsnm(labelRect);
									this.mtuzw.mttdv(segmentRect);
								}
								else
								{
									this.mtuzw.mttdv(labelRect);
								}
								// mtvvq receives the label box, a centered 0.5 anchor, the style's
								// fill and angle, and its border settings.
								this.mtvvq(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, this.m_viewXY.mtxxn, (double)series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby);
							}
							if (series.m_labelStyle.m_shadow != null)
							{
								// Shadow primitives are placed ahead of the label text in the
								// list.
								labelPrimitives.AddRange(series.m_labelStyle.m_shadow.mtxcn(label));
							}
							labelPrimitives.Add(label);
							if (deferLabel)
							{
								deferredLabels.Add(labelPrimitives);
							}
							else
							{
								// Text is clipped to the graph or its Y axis segment rather than
								// to the label box.
								if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
								{
									RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
									segmentRect.mtsnm(graphRect);
									this.mtuzw.mttdv(segmentRect);
								}
								else
								{
									this.mtuzw.mttdv(graphRect);
								}
								this.mtuzw.mttdr(labelPrimitives);
							}
							series.m_labelStyle.mtsnr = savedLabelRect;
						}
						if (segmentAligned)
						{
							this.mtuzw.mttdv(restoreClip);
						}
					}
					this.mtuzw.mttdv(previousClip);
					// Draw data is freed only after the labels, which read the bar rectangles.
					series.FreeDrawData(false);
				}
				// Deferred labels are drawn after every bar of this Y axis, so later stacked bars
				// cannot cover them.
				if (0 < deferredSeries.Count)
				{
					int deferredCount = deferredSeries.Count;
					for (int index = 0; index < deferredCount; index++)
					{
						BarSeries series = deferredSeries[index];
						// The Y axis is resolved again if missing, and the segment bounds are
						// refreshed from it when present.
						if (series.mtwmw == null)
						{
							series.muegn(this.m_viewXY);
						}
						if (series.mtwmw != null)
						{
							series.mtwmw.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
						}
						RectangleRD labelRect = deferredLabelRects[index];
						List<jjkoa> labelPrimitives = deferredLabels[index];
						bool hasRestoreClip = deferredHasRestoreClip[index];
						RectangleRD restoreClip = deferredRestoreClips[index];
						if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
							segmentRect.mtsnm(labelRect);
							this.mtuzw.mttdv(segmentRect);
						}
						else
						{
							this.mtuzw.mttdv(labelRect);
						}
						// The deferred background and text use the same clip sequence as the
						// immediate path above.
						this.mtvvq(labelRect, new PointFloat(0.5f, 0.5f), series.m_labelStyle.m_fill, !series.m_labelStyle.m_bOutside, this.m_viewXY.mtxxn, (double)series.m_labelStyle.m_dAngle, series.m_labelStyle.m_border.m_style, (float)series.m_labelStyle.m_border.m_dWidth, series.m_labelStyle.m_border.mtubx, series.m_labelStyle.m_border.mtuby);
						if (series.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
						{
							RectangleRD segmentRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
							segmentRect.mtsnm(graphRect);
							this.mtuzw.mttdv(segmentRect);
						}
						else
						{
							this.mtuzw.mttdv(graphRect);
						}
						this.mtuzw.mttdr(labelPrimitives);
						// Only segment-aligned labels recorded a clip to restore.
						if (hasRestoreClip)
						{
							this.mtuzw.mttdv(restoreClip);
						}
					}
				}
			}
		}
	}
}
