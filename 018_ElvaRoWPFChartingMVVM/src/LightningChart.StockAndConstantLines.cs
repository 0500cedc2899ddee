/*
 * Draws stock (candlestick) series and horizontal constant lines through the renderer m_rd for the
 * XY view. DrawStockSeriesPass sets the clip rectangle, which can be limited to the series' Y-axis
 * segment. It then draws the cached up/down line data for one pass, followed by either prebuilt
 * fill data or one painted rectangle per candle. DrawConstantLines walks the view's constant lines
 * and keeps those matching the X axis, layer and visibility. For each, it reuses or rebuilds a
 * two-point line, clips it (with a stencil when clip areas exist), and draws it. Both methods
 * raise m_iActiveEffectCount for blinking highlights and change m_rd's clip, stencil and
 * anti-alias state.
 */
using global::ElvaRo.WPF.ChartingMVVM.Axes;
using global::ElvaRo.RenderingDefinitions;
using global::ElvaRo.WPF.ChartingMVVM.SeriesXY;
using global::System;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Markup;
using tasni = ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// LightningChart class.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
	{
		private void DrawStockSeriesPass(int pass, StockSeries series, RectangleRD clipRect)
		{
			// In Stacked or Segmented layout, clipRect is intersected with the axis segment band,
			// and the later candle paints receive that clipRect. The renderer clip gets the
			// full-width segment rectangle instead. In any other layout, or when the flag is off,
			// clipRect is used unchanged.
			if (series.m_bLimitYToStackSegment)
			{
				float segmentTop = 0f;
				float segmentHeight = 0f;
				series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				YAxesLayout yAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}
				if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
				{
					RectangleRD segmentRect = new RectangleRD(clipRect.Left, segmentTop, clipRect.Width, segmentHeight);
					clipRect.Intersect(segmentRect);
					m_rd.SetClipRect(segmentRect);
				}
				else
				{
					m_rd.SetClipRect(clipRect);
				}
			}
			else
			{
				m_rd.SetClipRect(clipRect);
			}
			// dataIndex picks the entry in every pass-0 list; pass-1 lists are always read at
			// index 0. The Count checks only guard against empty outer lists, not against
			// dataIndex being out of range.
			int dataIndex = series.GetAndAddActivePageIndex();
			// Any pass value other than 0 reads the pass-1 lists.
			if (pass == 0)
			{
				if (0 < series.m_ddLineUp0.Count && 0 < series.m_ddLineUp0[dataIndex].ListDrawData.Count)
				{
					m_rd.DrawWithDrawData(series.m_ddLineUp0[dataIndex].ListDrawData[0]);
				}
				if (0 < series.m_ddLineDown0.Count && 0 < series.m_ddLineDown0[dataIndex].ListDrawData.Count)
				{
					m_rd.DrawWithDrawData(series.m_ddLineDown0[dataIndex].ListDrawData[0]);
				}
			}
			else
			{
				if (0 < series.m_ddLineUp1.Count)
				{
					m_rd.DrawWithDrawData(series.m_ddLineUp1[0]);
				}
				if (0 < series.m_ddLineDown1.Count)
				{
					m_rd.DrawWithDrawData(series.m_ddLineDown1[0]);
				}
			}
			// With fixed draw data, CandleStick paints each candle with the series-wide fill
			// colors, and OptimizedCandleStick draws one prebuilt fill. Other styles draw only the
			// lines above. Without fixed data, the else branch applies per-item widths and colors.
			if (series.m_bFixedDrawData)
			{
				if (series.m_style == StockStyle.CandleStick)
				{
					StockSeriesPointCoordinates[] points = null;
					if (pass == 0 && 0 < series.m_aCandleStickCoords0.Count && 0 < series.m_aCandleStickCoords0[dataIndex].Count)
					{
						points = series.m_aCandleStickCoords0[dataIndex][0];
					}
					else if (pass == 1 && 0 < series.m_aCandleStickCoords1.Count)
					{
						points = series.m_aCandleStickCoords1[0];
					}
					// No coordinates for this pass, or a pass other than 0 or 1, leaves points
					// null, so no candles are drawn.
					if (points == null)
					{
						return;
					}
					int count = points.Length;
					for (int i = 0; i < count; i++)
					{
						StockSeriesPointCoordinates point = points[i];
						PointFloat origin = new PointFloat(0.5f, 0.5f);
						Fill fill = (point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown);
						ColorRD oldColor = fill.m_color;
						ColorRD oldGradientColor = fill.m_colorGradient;
						// The series colors are swapped in only for this paint and put back
						// afterwards, so m_fillUp and m_fillDown end with their previous colors.
						fill.m_color = (point.CloseAboveOpen ? series.m_colorFillUpCS : series.m_colorFillDownCS);
						fill.m_colorGradient = (point.CloseAboveOpen ? series.m_colorFillUpCSG : series.m_colorFillDownCSG);
						this.m_PaintRectangle(point.Range, origin, fill, true, clipRect, 0.0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.m_color1, series.m_border.m_color2, series.m_aClipAreas != null);
						fill.m_color = oldColor;
						fill.m_colorGradient = oldGradientColor;
					}
					return;
				}
				if (series.m_style == StockStyle.OptimizedCandleStick)
				{
					if (pass == 0)
					{
						if (0 < series.m_ddOptimizedFill0.Count && 0 < series.m_ddOptimizedFill0[dataIndex].ListDrawData.Count)
						{
							m_rd.DrawWithDrawData(series.m_ddOptimizedFill0[dataIndex].ListDrawData[0]);
						}
					}
					else if (0 < series.m_ddOptimizedFill1.Count)
					{
						m_rd.DrawWithDrawData(series.m_ddOptimizedFill1[0]);
					}
				}
			}
			else
			{
				StockSeriesPointCoordinates[] points = null;
				if (pass == 0 && 0 < series.m_aCandleStickCoords0.Count && 0 < series.m_aCandleStickCoords0[dataIndex].Count)
				{
					points = series.m_aCandleStickCoords0[dataIndex][0];
				}
				else if (pass == 1 && 0 < series.m_aCandleStickCoords1.Count)
				{
					points = series.m_aCandleStickCoords1[0];
				}
				if (points == null)
				{
					return;
				}
				int count = points.Length;
				for (int j = 0; j < count; j++)
				{
					StockSeriesPointCoordinates point = points[j];
					PointFloat origin = new PointFloat(0.5f, 0.5f);
					Fill fill = (point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown);
					ColorRD oldColor = fill.m_color;
					ColorRD oldGradientColor = fill.m_colorGradient;
					RectangleRD range = points[j].Range;
					// The candle is re-centred on its original centre with the custom width.
					// Example: X=100 and Width=10 give centre 105; a custom width of 6 gives X=102
					// and Width=6. The custom arrays are indexed by j, so each needs at least
					// points.Length entries.
					range.X = range.X + range.Width / 2f - series.m_aCustomItemWidths[j] / 2f;
					range.Width = series.m_aCustomItemWidths[j];
					if (point.CloseAboveOpen)
					{
						fill.m_color = ColorRD.FromArgb(series.m_aCustomColorFillUp[j]);
						fill.m_colorGradient = ColorRD.FromArgb(series.m_aCustomColorFillUpGradient[j]);
					}
					else
					{
						fill.m_color = ColorRD.FromArgb(series.m_aCustomColorFillDown[j]);
						fill.m_colorGradient = ColorRD.FromArgb(series.m_aCustomColorFillDownGradient[j]);
					}
					// A highlighted series blends both fill colors 50% toward the blink gradient
					// or the simple highlight gradient. m_bLastTranslation records whether the
					// highlight was applied.
					if (series.IsHighlighted())
					{
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							series.m_bLastTranslation = true;
							// The m_iActiveEffectCount counter goes up once for every candle drawn in blink mode.
							m_iActiveEffectCount++;
							fill.m_color = fill.m_color.CalculateGradient(m_colorBlinkGradient, 50.0);
							fill.m_colorGradient = fill.m_colorGradient.CalculateGradient(m_colorBlinkGradient, 50.0);
						}
						else
						{
							series.m_bLastTranslation = true;
							fill.m_color = fill.m_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
							fill.m_colorGradient = fill.m_colorGradient.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50.0);
						}
					}
					else
					{
						series.m_bLastTranslation = false;
					}
					this.m_PaintRectangle(range, origin, fill, true, clipRect, 0.0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.m_color1, series.m_border.m_color2, series.m_aClipAreas != null);
					fill.m_color = oldColor;
					fill.m_colorGradient = oldGradientColor;
				}
			}
		}

		private void DrawConstantLines(AxisX axisX, tasni layer, int areaIndex, RectangleRD clipRect)
		{
			// With no constant lines, the method returns before touching anti-aliasing or the
			// clip.
			if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1)
			{
				return;
			}
			// Saved so it can be restored at the end, because each line switches anti-aliasing to
			// its own setting.
			bool oldAntialias = m_rd.AntiAliasActive();
			float segmentTop = 0f;
			float segmentHeight = 0f;
			int lineY = 0;
			bool hidden = false;
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			foreach (ConstantLine line in m_viewXY.m_listConstantLineSeries)
			{
				if (line.m_iAssignXAxisIndex < 0 || line.m_iAssignYAxisIndex < 0 || !line.m_bVisible)
				{
					continue;
				}
				if (!line.muant(m_viewXY))
				{
					line.SetSubNodeOwners(m_viewXY);
				}
				// An X axis that cannot be resolved throws instead of skipping. This check runs
				// before the axisX filter, so it applies to lines on other X axes too, while the Y
				// check below runs only for lines on this axis.
				if (!m_viewXY.CheckAndUpdateSeriesXAxis(line))
				{
					throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(76376), false);
				}
				if (line.m_axisX != axisX)
				{
					continue;
				}
				if (!m_viewXY.CheckAndUpdateSeriesYAxis(line))
				{
					throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, tastd.anfys(76702), false);
				}
				// Lines marked behind are drawn only when layer equals 0, and other lines only
				// when layer is OnFront. Every other combination is skipped.
				if ((!line.m_bIsBehind || layer != 0) && (line.m_bIsBehind || layer != tasni.OnFront))
				{
					continue;
				}
				AxisY axisY = line.m_axisY;
				axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
				line.muaob(ref hidden);
				if (hidden)
				{
					continue;
				}
				// The cached line is discarded while the line is being interacted with and
				// highlighting is on, when its state differs from the previous state, or while it
				// is highlighted. It is then rebuilt below with the current colors.
				if ((line.m_interactionState != UserInteractiveObject.InteractionState.Idle && line.m_mouseHighlight != Highlight.None) || line.m_interactionState != line.m_enumPrevState || line.IsHighlighted())
				{
					global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.m_ddLine);
				}
				m_rd.EnableAntiAlias(line.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
				// The gap stays at -1 when anfig.ScaleBreakIndex is negative.
				float gap = -1f;
				bool reversed = axisX.m_bReversed;
				if (0 <= axisX.m_activeAxisRange.ScaleBreakIndex)
				{
					gap = (float)axisX.muddg[axisX.m_activeAxisRange.ScaleBreakIndex].m_dGap;
				}
				// Area 0 takes its horizontal span from mudcp, and any other area from mudcq.
				float left = ((areaIndex == 0) ? line.m_axisX.mudcp.Left : line.m_axisX.mudcq.Left);
				float right = ((areaIndex == 0) ? line.m_axisX.mudcp.Right : line.m_axisX.mudcq.Right);
				bool rebuild;
				// The non-short-circuit | makes axisX.mudds(areaIndex) run, and rebuild get
				// assigned, even when m_ddLine is null. rebuild is read again after drawing.
				if (line.m_ddLine == null | (rebuild = axisX.mudds(areaIndex)))
				{
					if (line.m_ddLine != null)
					{
						global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.m_ddLine);
					}
					// lineY is the value's pixel row within the Y-axis segment, rounded to an
					// integer.
					lineY = MathRoutines.RoundToInt(axisY.ValueToCoordInternal(line.m_dValue, segmentTop, segmentHeight));
					if (axisX.m_activeAxisRange != null && rebuild)
					{
						// On a rebuild after the first render, one end continues from the stored
						// end of the previous render. The other end moves to the draw-rectangle
						// edge, pushed out by gap, or pulled in by it when reversed. Example, not
						// reversed: stored end 300, Right 400 and gap 5 give left=300 and
						// right=405, and 405 is stored.
						if (reversed)
						{
							if (!line.m_bFirstRender)
							{
								right = line.m_fLastRenderRectEndX;
							}
							left = (int)((float)axisX.m_activeAxisRange.DrawRectangle.Left - gap);
							line.m_fLastRenderRectEndX = (int)left;
						}
						else
						{
							if (!line.m_bFirstRender)
							{
								left = line.m_fLastRenderRectEndX;
							}
							right = (float)axisX.m_activeAxisRange.DrawRectangle.Right + gap;
							line.m_fLastRenderRectEndX = (int)right;
						}
					}
					// Both branches build the same hit rectangle. It spans the client width minus
					// the original margins and is centred on lineY. Example: lineY=120 and width 3
					// give top=(int)118.5=118 and height 3.
					line.m_rect = ((areaIndex != 0) ? new RectangleRD(m_iOrigMarginLeft, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight, (int)line.m_lineStyle.m_dWidth) : new RectangleRD(m_iOrigMarginLeft, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), m_iClientSizeW - m_iOrigMarginLeft - m_iOrigMarginRight, (int)line.m_lineStyle.m_dWidth));
					if (line.IsHighlighted())
					{
						ColorRD highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
						float extraWidth = 0f;
						// Highlighting widens the line by 2 and blends its color 50% toward the
						// chosen gradient. Only blink mode counts as an active effect.
						if (line.m_mouseHighlight == Highlight.Blink)
						{
							line.m_bLastTranslation = true;
							highlightColor = m_colorBlinkGradient;
							m_iActiveEffectCount++;
							extraWidth = 2f;
						}
						else
						{
							line.m_bLastTranslation = true;
							highlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
							extraWidth = 2f;
						}
						// The line runs the full width between the current margins; the clip
						// rectangle set below cuts it to the visible span.
						line.m_ddLine = m_rd.MakeLineDrawData(new PointFloat[2]
						{
							new PointFloat(m_iMarginLeft, lineY),
							new PointFloat(m_iClientSizeW - m_iMarginRight, lineY)
						}.ToRenderingType(), false, (float)((double)extraWidth + line.m_lineStyle.m_dWidth), line.m_lineStyle.m_enumPattern.ToRenderingType(), line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing.ToRenderingType(), line.m_lineStyle.m_color.CalculateGradient(highlightColor, 50.0).ToArgb(), line.m_lineStyle.m_lineState, true, false);
					}
					else
					{
						line.m_bLastTranslation = false;
						line.m_ddLine = m_rd.MakeLineDrawData(new PointFloat[2]
						{
							new PointFloat(m_iMarginLeft, lineY),
							new PointFloat(m_iClientSizeW - m_iMarginRight, lineY)
						}.ToRenderingType(), false, (float)line.m_lineStyle.m_dWidth, line.m_lineStyle.m_enumPattern.ToRenderingType(), line.m_lineStyle.m_iPatternScale, line.m_lineStyle.m_enumAntiAliasing.ToRenderingType(), line.m_lineStyle.m_color.ToArgb(), line.m_lineStyle.m_lineState, true, false);
					}
				}
				// The clip keeps clipRect's vertical extent but takes left to right as its
				// horizontal extent.
				RectangleRD rectangle = clipRect;
				rectangle.X = left;
				rectangle.Width = right - left;
				// Cleared after the first draw so that later rebuilds continue from
				// m_fLastRenderRectEndX.
				line.m_bFirstRender = false;
				if (line.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
				{
					RectangleRD segmentRect = new RectangleRD(rectangle.Left, segmentTop, rectangle.Width, segmentHeight);
					segmentRect.Intersect(clipRect);
					m_rd.SetClipRect(segmentRect);
				}
				else
				{
					m_rd.SetClipRect(rectangle);
				}
				// With clip areas, the stencil is reset and filled from m_ddFillChartStencil. The
				// data built from the clip areas is then cleared out of it, and that temporary
				// data is disposed at once. The stencil is disabled again after the draw.
				if (line.m_aClipAreas != null)
				{
					m_rd.ClearStencil(m_colorStencilClear, 0);
					m_rd.DrawDataAsStencil(m_ddFillChartStencil);
					global::ElvaRo.RenderingEngine.DrawData clip = MakeClipAreasDrawData(line, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
					m_rd.ClearDataFromStencil(clip);
					global::ElvaRo.RenderingEngine.DrawData.Dispose(clip);
				}
				else
				{
					line.muanm = null;
				}
				m_rd.DrawWithDrawData(line.m_ddLine);
				if (line.m_aClipAreas != null)
				{
					m_rd.DisableStencil();
				}
				// On a rebuild, the draw data is disposed right after drawing, so it is not kept
				// for the next render.
				if (rebuild)
				{
					global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref line.m_ddLine);
				}
			}
			// Restores the anti-alias state saved before the loop.
			m_rd.EnableAntiAlias(oldAntialias);
		}
	}
}
