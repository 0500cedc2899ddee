/*
 * Private drawing helpers of the chart control: they build and draw the cached render data of
 * stock series and draw the constant lines of the XY view. qbugq works on one part of a stock
 * series, indexed 0 or 1. It either rebuilds the point coordinates through dlklx or moves the
 * primitives it already holds by a horizontal shift in scrolling mode. It stores the results back
 * into the series lists and ends by writing maxX into nvkcd. qbugr reads those same lists and
 * draws them through m_rd inside a clip rectangle. qbugs walks the constant lines of the view,
 * validates their axes, caches each line primitive in nvjxb, and clips and draws it for one axis,
 * layer and part.
 */
using System;
using System.Windows.Forms;

#region LightningChart

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        #region Private methods

		/// <summary>
		/// For part 0, results go into the holder at index dlkme() of nvker, nvkes and nvket, with
		/// coordinates in nvkex[index]. Any other part uses the flat lists nvkeu, nvkev, nvkew and
		/// nvkey. maxX is stored in nvkcd at the end so that the next call can measure the shift
		/// from it.
		/// </summary>
		private void qbugq(ElvaRo.WinForms.Charting.SeriesXY.StockSeries series, double minX, double maxX, int part, double scrollX)
		{
			// ysrit is asked to resolve the axes first. If either axis is still null afterwards,
			// the method returns without building anything.
			if (series.nvjfz == null || series.nvjga == null)
			{
                series.ysrit(m_viewXY);
			}
			if (series.nvjfz == null || series.nvjga == null)
			{
				return;
			}
			bool shiftExisting = false;
			float shift = 0f;
			ElvaRo.WinForms.Charting.Axes.AxisX axisX = series.nvjfz;
			// The negated comparison is true when nvktz is zero, positive or NaN. It only marks a
			// rebuild for part 0.
			if (axisX.ctlmg(part) && part == 0 && !(0.0 > axisX.nvktz))
			{
				series.nvjwu[part] = true;
			}
			bool rebuild = series.nvjwu[part];
			// index selects which holder of the part-0 lists is read and written throughout the
			// method.
			int index = series.dlkme();
			// Part 0 forces a rebuild when both holders are empty or either holds a null first
			// entry. It also does so when nvkfh is set and the nvket holder is empty or starts
			// with null; the two nvkfh clauses together cover every m_style. Other parts rebuild
			// when nvkev and nvkeu are both empty, or when nvkfh is set with OptimizedCandleStick
			// and nvkew is empty.
			if (part == 0)
			{
				if (series.nvkes[index].mvwjx.Count + series.nvker[index].mvwjx.Count < 1 || (0 < series.nvkes[index].mvwjx.Count && series.nvkes[index].mvwjx[0] == null) || (0 < series.nvker[index].mvwjx.Count && series.nvker[index].mvwjx[0] == null) || (series.nvkfh && series.m_style == StockStyle.OptimizedCandleStick && ((series.nvket[index].mvwjx.Count < 1 || series.nvket[index].mvwjx[0] == null))) || (series.nvkfh && series.m_style != StockStyle.OptimizedCandleStick && (series.nvket[index].mvwjx.Count < 1 || series.nvket[index].mvwjx[0] == null)))
				{
					rebuild = true;
				}
			}
			else if (series.nvkev.Count + series.nvkeu.Count < 1 || (series.nvkfh && series.m_style == StockStyle.OptimizedCandleStick && series.nvkew.Count < 1))
			{
				rebuild = true;
			}
			double lastDataX = -1.0;
			bool beforeLastData = false;
			// lastDataX is only computed with nvkub set and at least one point (nvkej > 0), from
			// the date of point nvkej - 1. If nvkfd lies before it, the build uses nvkfd as
			// scrollX instead of the caller's value.
			if (axisX.nvkub && series.nvkej > 0)
			{
				lastDataX = axisX.DateTimeToAxisValue(series.m_aDataPoints[series.nvkej - 1].Date);
				if (series.nvkfd < lastDataX)
				{
					beforeLastData = true;
					scrollX = series.nvkfd;
				}
			}
			series.nvjfa = series.IsHighlighted();
			tcwpc primitiveA = null; tcwpc primitiveB = null; tcwpc primitiveC = null; ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
			// The non-short-circuit | evaluates both flags. Clearing nvjwu[part] means the next
			// call reuses the data unless something marks the part again.
			if (rebuild | beforeLastData)
			{
				series.nvkfi = scrollX;
				series.nvjwu[part] = false;
				// startIndex is 0 for every part. previousX stays 0.0 for parts other than 0 and
				// 1.
				int startIndex = 0;
				double previousX = 0.0;
				if (part == 0)
				{
					startIndex = 0;
					previousX = series.nvkfd;
				}
				else if (part == 1)
				{
					startIndex = 0;
					previousX = series.nvkfe;
				}
				double offset = 0.0;
				ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] newCoordinates = series.dlklx(minX, maxX, this.oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, part, scrollX, startIndex, offset);
				// currentX is read after dlklx returns, so it is compared against the value held
				// before the build.
				double currentX = 0.0;
				if (part == 0)
				{
					currentX = series.nvkfd;
				}
				else
				{
					currentX = series.nvkfe;
				}
				// shift is the difference of two ctlmj results. For example, ctlmj(previousX) =
				// 500 and ctlmj(currentX) = 480 give a shift of 20. Outside Scrolling mode shift
				// stays 0.
				if (axisX.nvkub && previousX != double.MinValue && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					if (beforeLastData)
					{
						shift = (float)(axisX.ctlmj(series.nvkcd, false, null) - axisX.ctlmj(maxX, false, null));
					}
					else
					{
						shift = (float)(axisX.ctlmj(previousX, false, null) - axisX.ctlmj(currentX, false, null));
					}
				}
				if (newCoordinates != null)
				{
					series.dlkmc(part, ref newCoordinates);
				}
			}
			else if (axisX.nvkub)
			{
				// No rebuild is needed here. The shift runs from the previous call's maxX (nvkcd)
				// to the current maxX and is then adjusted by qbugm. shiftExisting makes part 0
				// move its stored primitives instead of regenerating them.
				if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					shift = (float)(axisX.ctlmj(series.nvkcd, false, null) - axisX.ctlmj(maxX, false, null));
					shift = this.qbugm(series, shift);
				}
				shiftExisting = true;
			}
			if (part == 0)
			{
				if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					if (shiftExisting)
					{
						// mcroy derives primitives from the existing holder contents. The first
						// coordinate array is taken out, the list is cleared and the array is
						// shifted in place by dlkmj, then re-added below as the only entry.
						primitiveA = m_rd.mcroy(series.nvker[index].mvwjx, shift);
						primitiveB = m_rd.mcroy(series.nvkes[index].mvwjx, shift);
						primitiveC = m_rd.mcroy(series.nvket[index].mvwjx, shift);
						coordinates = series.nvkex[index][0];
						series.nvkex[index].Clear();
						series.dlkmj(ref coordinates, shift);
                    }
                    else
                    {
						// A previous maxX beyond the current one cancels the shift.
						if (series.nvkcd > maxX)
						{
							shift = 0f;
						}
						primitiveA = m_rd.mcrgn(series.nvker[index].mvwjx, shift, true);
						primitiveB = m_rd.mcrgn(series.nvkes[index].mvwjx, shift, true);
						primitiveC = m_rd.mcrgn(series.nvket[index].mvwjx, shift, true);
						coordinates = series.dlkmk(series.nvkex[index], shift);
					}
					series.dlkmi(shift);
				}
                else
                {
					// Without scrolling, shift is still 0, so dlkmk receives no offset.
					primitiveA = m_rd.mcrgn(series.nvker[index].mvwjx, false, true);
					primitiveB = m_rd.mcrgn(series.nvkes[index].mvwjx, false, true);
					primitiveC = m_rd.mcrgn(series.nvket[index].mvwjx, false, true);
					coordinates = series.dlkmk(series.nvkex[index], shift);
				}
				// Only non-null results replace holder contents through ewjtf; a null result
				// leaves the holder as it was.
				if (primitiveA != null)
				{
					series.nvker[index].ewjtf(primitiveA);
				}
				if (primitiveB != null)
				{
					series.nvkes[index].ewjtf(primitiveB);
				}
				if (primitiveC != null)
				{
					series.nvket[index].ewjtf(primitiveC);
				}
				if (coordinates != null)
				{
					series.nvkex[index].Add(coordinates);
				}
			}
            else
            {
				if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					// Unlike part 0, dlkmi runs here before dlkmk.
					primitiveA = m_rd.mcrgn(series.nvkeu, shift, true);
					primitiveB = m_rd.mcrgn(series.nvkev, shift, true);
					primitiveC = m_rd.mcrgn(series.nvkew, shift, true);
					series.dlkmi(shift);
					coordinates = series.dlkmk(series.nvkey, shift);
				}
				else
				{
					primitiveA = m_rd.mcrgn(series.nvkeu, false, true);
					primitiveB = m_rd.mcrgn(series.nvkev, false, true);
					primitiveC = m_rd.mcrgn(series.nvkew, false, true);
					coordinates = series.dlkmk(series.nvkey, shift);
				}
				// These lists are appended to, and qbugr draws only their first element.
				if (primitiveA != null)
				{
					series.nvkeu.Add(primitiveA);
				}
				if (primitiveB != null)
				{
					series.nvkev.Add(primitiveB);
				}
				if (primitiveC != null)
				{
					series.nvkew.Add(primitiveC);
				}
				if (coordinates != null)
				{
					series.nvkey.Add(coordinates);
				}
			}
			// Must stay last: the shift calculations of the next call read nvkcd as the previous
			// maximum.
			series.nvkcd = maxX;
		}
		/// <summary>
		/// Draws what qbugq stored for the same part and series: the two line primitives first,
		/// then candle bodies according to nvkfh and m_style.
		/// </summary>
		private void qbugr(int part, ElvaRo.WinForms.Charting.SeriesXY.StockSeries series, ElvaRo.RenderingDefinitions.RectangleRD clipRect)
		{
			int index;
			// With the Y limit on a Stacked or Segmented layout, clipping is narrowed to the Y
			// axis segment band, keeping clipRect's horizontal extent. A missing m_axisLayout
			// counts as Layered.
			if (series.m_bLimitYToStackSegment)
			{
				float top = 0f;
				float height = 0f;
				series.nvjga.GetGraphSegmentTopAndHeight(out top, out height);
				YAxesLayout yAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}
				if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
				{
					ElvaRo.RenderingDefinitions.RectangleRD newDrawingRect = new ElvaRo.RenderingDefinitions.RectangleRD(clipRect.Left, top, clipRect.Width, height);
					clipRect.jowis(newDrawingRect);
					m_rd.mcroc(newDrawingRect);
				}
				else
				{
					m_rd.mcroc(clipRect);
				}
			}
			else
			{
				m_rd.mcroc(clipRect);
			}
			index = series.dlkme();
			if (part == 0)
			{
				// Each list's Count is checked before element access, so an empty list is skipped
				// rather than drawn.
				if (0 < series.nvker.Count && 0 < series.nvker[index].mvwjx.Count)
				{
					m_rd.mcrje(series.nvker[index].mvwjx[0]);
				}
				if (0 < series.nvkes.Count && 0 < series.nvkes[index].mvwjx.Count)
				{
					m_rd.mcrje(series.nvkes[index].mvwjx[0]);
				}
			}
			else
			{
				if (0 < series.nvkeu.Count)
				{
					m_rd.mcrje(series.nvkeu[0]);
				}
				if (0 < series.nvkev.Count)
				{
					m_rd.mcrje(series.nvkev[0]);
				}
			}
			// With nvkfh set, CandleStick draws each point separately and OptimizedCandleStick
			// draws one prebuilt primitive. Other styles draw nothing more.
			if (series.nvkfh)
			{
				if (series.m_style == StockStyle.CandleStick)
				{
					ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
					if (part == 0 && 0 < series.nvkex.Count && 0 < series.nvkex[index].Count)
					{
						coordinates = series.nvkex[index][0];
					}
					else if (part == 1 && 0 < series.nvkey.Count)
					{
						coordinates = series.nvkey[0];
					}
					if (coordinates == null)
					{
						return;
					}
					// The shared up or down Fill gets the series colors for this point only. Its
					// two colors are restored after qbuej, so the Fill object is unchanged when
					// the loop ends.
					for (int count = coordinates.Length, i = 0; i < count; i++)
					{
						ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates pointCoordinates = coordinates[i];
						ElvaRo.RenderingDefinitions.PointFloat pointFloat = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
						Fill fill = pointCoordinates.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
						ElvaRo.RenderingDefinitions.ColorRD savedColor = fill.nvjes;
						ElvaRo.RenderingDefinitions.ColorRD savedColor2 = fill.nvjew;
						fill.nvjes = (pointCoordinates.CloseAboveOpen ? series.nvkez : series.nvkfb);
						fill.nvjew = (pointCoordinates.CloseAboveOpen ? series.nvkfa : series.nvkfc);
						this.qbuej(pointCoordinates.Range, pointFloat, fill, true, clipRect, 0.0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.nvjel, series.m_border.nvjem, series.nvkdy != null);
						fill.nvjes = savedColor;
						fill.nvjew = savedColor2;
					}
					return;
				}
				// If the OptimizedCandleStick lists are empty, control falls through to the end
				// without drawing bodies.
				if (series.m_style == StockStyle.OptimizedCandleStick)
				{
					if (part == 0)
					{
						if (0 < series.nvket.Count && 0 < series.nvket[index].mvwjx.Count)
						{
							m_rd.mcrje(series.nvket[index].mvwjx[0]);
							return;
						}
					}
					else if (0 < series.nvkew.Count)
					{
						m_rd.mcrje(series.nvkew[0]);
						return;
					}
				}
			}
			else
			{
				// Without nvkfh, each body gets its own width from nvkfj and ARGB colors from
				// nvkfm to nvkfp. These arrays are indexed by i, so they need at least
				// coordinates.Length entries.
				ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates[] coordinates = null;
				if (part == 0 && 0 < series.nvkex.Count && 0 < series.nvkex[index].Count)
				{
					coordinates = series.nvkex[index][0];
				}
				else if (part == 1 && 0 < series.nvkey.Count)
				{
					coordinates = series.nvkey[0];
				}
				if (coordinates == null)
				{
					return;
				}
				for (int count = coordinates.Length, i = 0; i < count; i++)
				{
					ElvaRo.RenderingDefinitions.StockSeriesPointCoordinates pointCoordinates = coordinates[i];
					ElvaRo.RenderingDefinitions.PointFloat pointFloat = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
					Fill fill = pointCoordinates.CloseAboveOpen ? series.m_fillUp : series.m_fillDown;
					ElvaRo.RenderingDefinitions.ColorRD savedColor = fill.nvjes;
					ElvaRo.RenderingDefinitions.ColorRD savedColor2 = fill.nvjew;
					ElvaRo.RenderingDefinitions.RectangleRD range = coordinates[i].Range;
					// Re-centres the body. For X = 100, Width = 10 and nvkfj[i] = 4, X becomes 103
					// and Width becomes 4, so the centre stays at 105.
					range.X += range.Width / 2f - series.nvkfj[i] / 2f;
					range.Width = series.nvkfj[i];
					if (pointCoordinates.CloseAboveOpen)
					{
						fill.nvjes = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.nvkfm[i]);
						fill.nvjew = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.nvkfn[i]);
					}
					else
					{
						fill.nvjes = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.nvkfo[i]);
						fill.nvjew = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.nvkfp[i]);
					}
					// Blink blends with oapbn and increments oapcf once per drawn point. Otherwise
					// the simple highlight gradient is blended in at 50.
					if (series.IsHighlighted())
					{
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							series.nvjfa = true;
							this.oapcf++;
							fill.nvjes = fill.nvjes.vhurk(this.oapbn, 50.0);
							fill.nvjew = fill.nvjew.vhurk(this.oapbn, 50.0);
						}
						else
						{
							series.nvjfa = true;
							fill.nvjes = fill.nvjes.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50.0);
							fill.nvjew = fill.nvjew.vhurk(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50.0);
						}
					}
					else
					{
						series.nvjfa = false;
					}
					this.qbuej(range, pointFloat, fill, true, clipRect, 0.0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.nvjel, series.m_border.nvjem, series.nvkdy != null);
					fill.nvjes = savedColor;
					fill.nvjew = savedColor2;
				}
			}
		}
		/// <summary>
		/// Draws constant lines tied to axisX on the given layer. The antialias state read by mcrfy
		/// is restored by mcrjl after the loop.
		/// </summary>
		private void qbugs(ElvaRo.WinForms.Charting.Axes.AxisX axisX, tcwxu layer, int part, ElvaRo.RenderingDefinitions.RectangleRD clipRect)
		{
			if (this.m_viewXY.m_listConstantLineSeries == null || this.m_viewXY.m_listConstantLineSeries.Count < 1)
			{
				return;
			}
			bool antialiasing = m_rd.mcrfy();
			float top = 0f;
			float verticalLength = 0f;
			float lineY;
			bool skip = false;
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			foreach (ElvaRo.WinForms.Charting.SeriesXY.ConstantLine constantLine in this.m_viewXY.m_listConstantLineSeries)
			{
				// Only visible lines with both axis indices non-negative are handled. An axis
				// check that fails after ysrit throws ChartException.
				if (constantLine.m_iAssignXAxisIndex >= 0 && constantLine.m_iAssignYAxisIndex >= 0 && constantLine.m_bVisible)
				{
					if (!constantLine.fofpu(this.m_viewXY))
					{
                        constantLine.ysrit(m_viewXY);
					}
					if (!this.m_viewXY.rovpr(constantLine))
					{
						throw new ChartException(this, ElvaRo.WinForms.Charting.MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(45418), false);
					}
					if (constantLine.nvjfz == axisX)
					{
						if (!this.m_viewXY.rovps(constantLine))
						{
							throw new ChartException(this, ElvaRo.WinForms.Charting.MessageType.InvalidAxisIndexForSeries, tcxcn.pwimw(45492), false);
						}
						// Lines marked m_bIsBehind draw on layer gojpt and all others on jeayz, so
						// each line is drawn in only one of the two layer passes.
						if ((constantLine.m_bIsBehind && layer == tcwxu.gojpt) || (!constantLine.m_bIsBehind && layer == tcwxu.jeayz))
						{
							ElvaRo.WinForms.Charting.Axes.AxisY axisY = constantLine.nvjga;
							axisY.GetGraphSegmentTopAndHeight(out top, out verticalLength);
							constantLine.fofqd(ref skip);
							if (!skip)
							{
								// The cached primitive is released when highlighting can apply,
								// the highlight state differs, or the line is highlighted now.
								// This forces the rebuild below.
								if ((constantLine.nvjff != tcxch.msvou && constantLine.m_mouseHighlight != Highlight.None) || constantLine.nvjff != constantLine.nvjfg || constantLine.IsHighlighted())
								{
									tcwpc.fdmrr(ref constantLine.nvjxb);
								}
								m_rd.mcrjl(constantLine.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
								// gap stays -1 unless esqon is a valid index. Part 0 bounds come
								// from nvktx and other parts from nvkty.
								float gap = -1f;
								bool reversed = axisX.m_bReversed;
								if (0 <= axisX.nvkug.esqon)
								{
									gap = (float)axisX.nvkuo[axisX.nvkug.esqon].m_dGap;
								}
								float leftX = (part == 0) ? constantLine.nvjfz.nvktx.Left : constantLine.nvjfz.nvkty.Left;
								float rightX = (part == 0) ? constantLine.nvjfz.nvktx.Right : constantLine.nvjfz.nvkty.Right;
								bool rebuild = axisX.ctlmg(part);
								// The non-short-circuit | rebuilds when there is no cached
								// primitive or when ctlmg reports the part changed.
								if (constantLine.nvjxb == null | rebuild)
								{
									if (constantLine.nvjxb != null)
									{
										tcwpc.fdmrr(ref constantLine.nvjxb);
									}
									lineY = (float)MathRoutines.RoundToInt((double)axisY.umqea(constantLine.m_dValue, (double)top, (double)verticalLength));
									if (axisX.nvkug != null)
									{
										// One bound follows the axis range plus or minus gap and
										// is saved in nvjuo. The other takes the previous nvjuo
										// unless nvjun is set. For example, non-reversed with
										// nvjuo = 300, esqoo.Right = 420 and gap = 5 gives 300 to
										// 425 and stores 425.
										if (rebuild)
										{
											if (reversed)
											{
												if (!constantLine.nvjun)
												{
													rightX = (float)constantLine.nvjuo;
												}
												leftX = (int)(axisX.nvkug.esqoo.Left - gap);
												constantLine.nvjuo = leftX;
											}
											else
											{
												if (!constantLine.nvjun)
												{
													leftX = (float)constantLine.nvjuo;
												}
												rightX = axisX.nvkug.esqoo.Right + gap;
												constantLine.nvjuo = (int)rightX;
											}
										}
									}
									// Both branches build the same rectangle, centred on lineY.
									// For lineY = 200 and width 3, top is (int)198.5 = 198 and
									// height is 3.
									if (part == 0)
									{
										constantLine.nvjub = new ElvaRo.RenderingDefinitions.RectangleRD((float)this.oapcr, (float)(int)((double)lineY - constantLine.m_lineStyle.m_dWidth / 2.0), (float)(this.oapci - this.oapcr - this.oapcs), (float)(int)constantLine.m_lineStyle.m_dWidth);
									}
									else
									{
										constantLine.nvjub = new ElvaRo.RenderingDefinitions.RectangleRD((float)this.oapcr, (float)(int)((double)lineY - constantLine.m_lineStyle.m_dWidth / 2.0), (float)(this.oapci - this.oapcr - this.oapcs), (float)(int)constantLine.m_lineStyle.m_dWidth);
									}
									// Highlighting widens the line by 2 and blends its color 50
									// with the highlight color. Blink uses oapbn and increments
									// oapcf.
									if (constantLine.IsHighlighted())
									{
										ElvaRo.RenderingDefinitions.ColorRD highlightColor = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
										float extraWidth = 0f;
										if (constantLine.m_mouseHighlight == Highlight.Blink)
										{
											constantLine.nvjfa = true;
											highlightColor = this.oapbn;
											this.oapcf++;
											extraWidth = 2f;
										}
										else
										{
											constantLine.nvjfa = true;
											highlightColor = tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient);
											extraWidth = 2f;
										}
										constantLine.nvjxb = m_rd.mcrmc(new ElvaRo.RenderingDefinitions.PointFloat[]
										{
											new ElvaRo.RenderingDefinitions.PointFloat((float)this.oapjn, lineY),
											new ElvaRo.RenderingDefinitions.PointFloat((float)(this.oapci - this.oapjp), lineY)
										}, false, (float)((double)extraWidth + constantLine.m_lineStyle.m_dWidth), (tcwte)constantLine.m_lineStyle.m_enumPattern, constantLine.m_lineStyle.m_iPatternScale, (tcwtf)constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.nvjes.vhurk(highlightColor, 50.0).vhurj(), constantLine.m_lineStyle.nvjfe, true, false);
									}
									else
									{
										constantLine.nvjfa = false;
										constantLine.nvjxb = m_rd.mcrmc(new ElvaRo.RenderingDefinitions.PointFloat[]
										{
											new ElvaRo.RenderingDefinitions.PointFloat((float)this.oapjn, lineY),
											new ElvaRo.RenderingDefinitions.PointFloat((float)(this.oapci - this.oapjp), lineY)
										}, false, (float)constantLine.m_lineStyle.m_dWidth, (tcwte)constantLine.m_lineStyle.m_enumPattern, constantLine.m_lineStyle.m_iPatternScale, (tcwtf)constantLine.m_lineStyle.m_enumAntiAliasing, constantLine.m_lineStyle.nvjes.vhurj(), constantLine.m_lineStyle.nvjfe, true, false);
									}
								}
								// Clipping takes the horizontal bounds computed above and keeps
								// clipRect's vertical extent. nvjun is cleared after every draw.
								ElvaRo.RenderingDefinitions.RectangleRD newDrawingRect = clipRect;
								newDrawingRect.X = leftX;
								newDrawingRect.Width = rightX - leftX;
								constantLine.nvjun = false;
								if (!constantLine.m_bLimitYToStackSegment || (yAxesLayout != YAxesLayout.Stacked && yAxesLayout != YAxesLayout.Segmented))
								{
									m_rd.mcroc(newDrawingRect);
								}
								else
								{
									ElvaRo.RenderingDefinitions.RectangleRD segmentRect = new ElvaRo.RenderingDefinitions.RectangleRD(newDrawingRect.Left, top, newDrawingRect.Width, verticalLength);
									segmentRect.jowis(clipRect);
									m_rd.mcroc(segmentRect);
								}
								// With nvkdy set, extra render data is built from the axis range
								// and segment, drawn, and released at once. mcrid closes the
								// sequence after the line is drawn.
								if (constantLine.nvkdy != null)
								{
									m_rd.mcrgk(this.oapeu, 0);
									m_rd.mcrim(this.oapjc);
									tcwpc renderData = this.qbuda(constantLine, axisX.m_dMinimum, axisX.m_dMaximum, top, verticalLength);
									m_rd.mcrgj(renderData);
                                    tcwpc.fdmrp(renderData);
								}
								else
								{
									constantLine.nvkdz = null;
								}
								m_rd.mcrje(constantLine.nvjxb);
								if (constantLine.nvkdy != null)
								{
									m_rd.mcrid();
								}
								// Releasing after a rebuild leaves nvjxb null, so the next call
								// builds the primitive again.
								if (rebuild)
								{
									tcwpc.fdmrr(ref constantLine.nvjxb);
								}
							}
						}
					}
				}
			}
			m_rd.mcrjl(antialiasing);
		}

		#endregion
    }
} 
#endregion
