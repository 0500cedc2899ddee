/*
 * Builds and draws the stored geometry of stock series, and draws constant lines and bands for one
 * X axis, in one of two passes (0 or 1). UpdateStockSeriesGeometry either rebuilds a series'
 * geometry through its own helpers or shifts the existing draw data by a scroll offset. Pass 0
 * results go into per-buffer containers chosen by evlxh(), and other passes use flat lists. It
 * then records rangeMax in nauig for the next call. DrawStockSeriesGeometry sets clipping and
 * draws what the update stored, painting candle and bar rectangles with fill colours that are
 * swapped in and restored afterwards. DrawConstantLines and DrawBands filter items by visibility,
 * layer and axis, optionally sort them by Z index, and put back the renderer state or layout
 * fields they change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting;

public sealed partial class LightningChart : UserControl
{
	/// <summary>
	/// Refreshes one series for one pass. Pass 0 reads and writes the naukx/nauky/naukz/nauld
	/// containers at the buffer index from evlxh(), and other passes use naula/naulb/naulc/naule.
	/// The method returns without drawing anything when the series still has no X or Y axis.
	/// </summary>
	private void UpdateStockSeriesGeometry(StockSeries series, double rangeMin, double rangeMax, int pass, double changeStart)
	{
		if (series.natkp == null || series.natkq == null)
		{
			// ChangeParentChartNode resolves the axes. If they are still missing afterwards, there is nothing to
			// draw.
			series.ChangeParentChartNode(m_viewXY);
		}
		// Checked a second time because ChangeParentChartNode may or may not have filled in the
		// axes.
		if (series.natkp == null || series.natkq == null)
		{
			return;
		}
		bool shiftExisting = false;
		float scrollOffset = 0f;
		ElvaRo.WinForms.Charting.Axes.AxisX axisX = series.natkp;
		// On pass 0 of a broken-scale axis with navbn not negative, the pass flag is set so the
		// rebuild below is forced.
		if (axisX.IsBrokenScale(pass) && pass == 0 && !(0 > axisX.navbn))
		{
			series.naucn[pass] = true;
		}
		bool rebuild = series.naucn[pass];
		int bufferIndex = series.evlxh();
		if (pass == 0)
		{
			// Pass 0 rebuilds when both line containers are empty or either holds a null first
			// entry. When nauln is set, the body container naukz must also be non-empty with a
			// non-null first entry, whatever the style.
			if (series.nauky[bufferIndex].paodn.Count + series.naukx[bufferIndex].paodn.Count < 1 || (0 < series.nauky[bufferIndex].paodn.Count && series.nauky[bufferIndex].paodn[0] == null) || (0 < series.naukx[bufferIndex].paodn.Count && series.naukx[bufferIndex].paodn[0] == null) || (series.nauln && series.m_style == StockStyle.OptimizedCandleStick && (series.naukz[bufferIndex].paodn.Count < 1 || series.naukz[bufferIndex].paodn[0] == null)) || (series.nauln && series.m_style != StockStyle.OptimizedCandleStick && (series.naukz[bufferIndex].paodn.Count < 1 || series.naukz[bufferIndex].paodn[0] == null)))
			{
				rebuild = true;
			}
		}
		else if (series.naulb.Count + series.naula.Count < 1 || (series.nauln && series.m_style == StockStyle.OptimizedCandleStick && series.naulc.Count < 1))
		{
			// Other passes rebuild when naula and naulb are both empty, or when an optimized
			// candlestick with nauln set has no body data in naulc.
			rebuild = true;
		}
		double lastDataValue = -1.0;
		bool restartFromData = false;
		// With navbp set and at least one data point, the last point's date is converted to an
		// axis value. If naulj lies behind it, drawing restarts from naulj and overrides
		// changeStart. For example, naulj 100 and last value 105 give a restart with changeStart
		// 100.
		if (axisX.navbp && series.naukq > 0)
		{
			lastDataValue = axisX.DateTimeToAxisValue(series.m_aDataPoints[series.naukq - 1].Date);
			if (series.naulj < lastDataValue)
			{
				restartFromData = true;
				changeStart = series.naulj;
			}
		}
		series.natjj = series.IsHighlighted();
		if (rebuild || restartFromData)
		{
			// The start is stored in naulo and the pass flag is cleared, so the next call rebuilds
			// only if something sets the flag again or the checks above fail.
			series.naulo = changeStart;
			series.naucn[pass] = false;
			int indexInChangeRange = 0;
			double previousValue = 0.0;
			// previousValue is read before evlxa and currentValue after it. The scroll offset is
			// the pixel distance between these two reads, and it is zero when they are equal.
			if (pass == 0)
			{
				indexInChangeRange = 0;
				previousValue = series.naulj;
			}
			else if (pass == 1)
			{
				indexInChangeRange = 0;
				previousValue = series.naulk;
			}
			double prevPointOffset = 0.0;
			// evlxa gets the visible range, the chart width lmtct and the view margins. A null
			// result skips evlxf but still runs the combine steps below.
			StockSeriesPointCoordinates[] coordinates = series.evlxa(rangeMin, rangeMax, lmtct, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, pass, changeStart, indexInChangeRange, prevPointOffset);
			double currentValue = 0.0;
			currentValue = ((pass == 0) ? series.naulj : series.naulk);
			// For example, previousValue at pixel 300 and currentValue at pixel 280 give an offset
			// of 20. A previousValue of double.MinValue leaves the offset at 0.
			if (axisX.navbp && previousValue != double.MinValue && axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
			{
				if (restartFromData)
				{
					// On a restart from data, the offset is measured from the previous range end
					// kept in nauig to the new rangeMax instead.
					scrollOffset = (float)axisX.xqrne(series.nauig) - (float)axisX.xqrne(rangeMax);
				}
				else
				{
					scrollOffset = (float)axisX.xqrne(previousValue) - (float)axisX.xqrne(currentValue);
				}
			}
			if (coordinates != null)
			{
				series.evlxf(pass, ref coordinates);
			}
		}
		else if (axisX.navbp)
		{
			if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
			{
				// When nothing needs rebuilding, the existing geometry is only shifted by this
				// offset. RoundStockWithCarry may adjust the offset before it is used.
				scrollOffset = (float)axisX.xqrne(series.nauig) - (float)axisX.xqrne(rangeMax);
				scrollOffset = RoundStockWithCarry(series, scrollOffset);
			}
			// shiftExisting is set whenever navbp is true, but only the scrolling branch of pass 0
			// below acts on it.
			shiftExisting = true;
		}
		// Each result stays null unless produced below, and a null result leaves its container
		// untouched.
		DrawData firstGeometry = null;
		DrawData secondGeometry = null;
		DrawData bodyGeometry = null;
		StockSeriesPointCoordinates[] newCoordinates = null;
		if (pass == 0)
		{
			if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
			{
				if (shiftExisting)
				{
					// The existing draw data is moved by the offset. The coordinate array is taken
					// out of nauld, the list is cleared, evlxm shifts the array in place, and the
					// array is added back further down.
					firstGeometry = m_rd.ShiftDataX(series.naukx[bufferIndex].paodn, scrollOffset);
					secondGeometry = m_rd.ShiftDataX(series.nauky[bufferIndex].paodn, scrollOffset);
					bodyGeometry = m_rd.ShiftDataX(series.naukz[bufferIndex].paodn, scrollOffset);
					newCoordinates = series.nauld[bufferIndex][0];
					series.nauld[bufferIndex].Clear();
					series.evlxm(ref newCoordinates, scrollOffset);
				}
				else
				{
					// When the previous range end lies beyond the new rangeMax, the offset is
					// dropped to 0 before combining.
					if (series.nauig > rangeMax)
					{
						scrollOffset = 0f;
					}
					firstGeometry = m_rd.CombineDrawData(series.naukx[bufferIndex].paodn, scrollOffset);
					secondGeometry = m_rd.CombineDrawData(series.nauky[bufferIndex].paodn, scrollOffset);
					bodyGeometry = m_rd.CombineDrawData(series.naukz[bufferIndex].paodn, scrollOffset);
					newCoordinates = series.evlxn(series.nauld[bufferIndex], scrollOffset);
				}
				// evlxl is given the same offset that moved the geometry, in both scrolling
				// branches.
				series.evlxl(scrollOffset);
			}
			else
			{
				firstGeometry = m_rd.CombineDrawData(series.naukx[bufferIndex].paodn);
				secondGeometry = m_rd.CombineDrawData(series.nauky[bufferIndex].paodn);
				bodyGeometry = m_rd.CombineDrawData(series.naukz[bufferIndex].paodn);
				newCoordinates = series.evlxn(series.nauld[bufferIndex], scrollOffset);
			}
			// jdtsm stores each combined result back into its container for
			// DrawStockSeriesGeometry to read.
			if (firstGeometry != null)
			{
				series.naukx[bufferIndex].jdtsm(firstGeometry);
			}
			if (secondGeometry != null)
			{
				series.nauky[bufferIndex].jdtsm(secondGeometry);
			}
			if (bodyGeometry != null)
			{
				series.naukz[bufferIndex].jdtsm(bodyGeometry);
			}
			if (newCoordinates != null)
			{
				series.nauld[bufferIndex].Add(newCoordinates);
			}
		}
		else
		{
			// Pass 1 works the same way on the flat lists, with no buffer index and no shift-only
			// path.
			if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
			{
				firstGeometry = m_rd.CombineDrawData(series.naula, scrollOffset);
				secondGeometry = m_rd.CombineDrawData(series.naulb, scrollOffset);
				bodyGeometry = m_rd.CombineDrawData(series.naulc, scrollOffset);
				series.evlxl(scrollOffset);
				newCoordinates = series.evlxn(series.naule, scrollOffset);
			}
			else
			{
				firstGeometry = m_rd.CombineDrawData(series.naula);
				secondGeometry = m_rd.CombineDrawData(series.naulb);
				bodyGeometry = m_rd.CombineDrawData(series.naulc);
				newCoordinates = series.evlxn(series.naule, scrollOffset);
			}
			if (firstGeometry != null)
			{
				series.naula.Add(firstGeometry);
			}
			if (secondGeometry != null)
			{
				series.naulb.Add(secondGeometry);
			}
			if (bodyGeometry != null)
			{
				series.naulc.Add(bodyGeometry);
			}
			if (newCoordinates != null)
			{
				series.naule.Add(newCoordinates);
			}
		}
		// Kept so the next call can measure how far the range end moved.
		series.nauig = rangeMax;
	}

	/// <summary>
	/// Draws what UpdateStockSeriesGeometry stored for the same pass and buffer index, so it must
	/// run after that update. The clip rectangle is set before anything is drawn.
	/// </summary>
	private void DrawStockSeriesGeometry(int pass, StockSeries series, RectangleRD clipRect)
	{
		// In stacked or segmented layouts, a series limited to its segment has its renderer clip
		// set to the segment band. The intersected clipRect is what later goes to DrawRect. When
		// the view has no axis layout, Layered is assumed and the full clipRect is used.
		if (series.m_bLimitYToStackSegment)
		{
			series.natkq.GetGraphSegmentTopAndHeight(out var topGraphCoord, out var graphHeight);
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
			{
				RectangleRD segmentRect = new RectangleRD(clipRect.Left, topGraphCoord, clipRect.Width, graphHeight);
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
		int bufferIndex = series.evlxh();
		if (pass == 0)
		{
			// Only the first draw data of each line container is drawn, and an empty container is
			// skipped.
			if (0 < series.naukx.Count && 0 < series.naukx[bufferIndex].paodn.Count)
			{
				m_rd.DrawWithDrawData(series.naukx[bufferIndex].paodn[0]);
			}
			if (0 < series.nauky.Count && 0 < series.nauky[bufferIndex].paodn.Count)
			{
				m_rd.DrawWithDrawData(series.nauky[bufferIndex].paodn[0]);
			}
		}
		else
		{
			if (0 < series.naula.Count)
			{
				m_rd.DrawWithDrawData(series.naula[0]);
			}
			if (0 < series.naulb.Count)
			{
				m_rd.DrawWithDrawData(series.naulb[0]);
			}
		}
		// nauln selects candlestick drawing. Otherwise each point is drawn as a bar rectangle.
		if (series.nauln)
		{
			switch (series.m_style)
			{
			case StockStyle.CandleStick:
			{
				StockSeriesPointCoordinates[] coordinates = null;
				if (pass == 0 && 0 < series.nauld.Count && 0 < series.nauld[bufferIndex].Count)
				{
					coordinates = series.nauld[bufferIndex][0];
				}
				else if (pass == 1 && 0 < series.naule.Count)
				{
					coordinates = series.naule[0];
				}
				if (coordinates == null)
				{
					break;
				}
				int count = coordinates.Length;
				for (int i = 0; i < count; i++)
				{
					StockSeriesPointCoordinates point = coordinates[i];
					// The shared up or down Fill is picked by CloseAboveOpen, gets the series'
					// candle colours for this one rectangle, and then gets its own colours back so
					// the series' fill settings are unchanged.
					RenderingDefinitions.PointFloat origo = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
					Fill fill = (point.CloseAboveOpen ? series.m_fillUp : series.m_fillDown);
					ColorRD savedColor = fill.m_color;
					ColorRD savedGradientColor = fill.m_colorGradient;
					fill.m_color = (point.CloseAboveOpen ? series.naulf : series.naulh);
					fill.m_colorGradient = (point.CloseAboveOpen ? series.naulg : series.nauli);
					DrawRect(point.Range, origo, fill, useClip: true, clipRect, 0.0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.m_color1, series.m_border.m_color2, series.m_aClipAreas != null, bUseGDI: false);
					fill.m_color = savedColor;
					fill.m_colorGradient = savedGradientColor;
				}
				break;
			}
			// Optimized candlesticks draw the single prebuilt body draw data instead of one
			// rectangle per point.
			case StockStyle.OptimizedCandleStick:
				if (pass == 0)
				{
					if (0 < series.naukz.Count && 0 < series.naukz[bufferIndex].paodn.Count)
					{
						m_rd.DrawWithDrawData(series.naukz[bufferIndex].paodn[0]);
					}
				}
				else if (0 < series.naulc.Count)
				{
					m_rd.DrawWithDrawData(series.naulc[0]);
				}
				break;
			}
		}
		else
		{
			// Bars use the same coordinate source as candles. Without coordinates for this pass,
			// the method ends here.
			StockSeriesPointCoordinates[] barCoordinates = null;
			if (pass == 0 && 0 < series.nauld.Count && 0 < series.nauld[bufferIndex].Count)
			{
				barCoordinates = series.nauld[bufferIndex][0];
			}
			else if (pass == 1 && 0 < series.naule.Count)
			{
				barCoordinates = series.naule[0];
			}
			if (barCoordinates == null)
			{
				return;
			}
			int barCount = barCoordinates.Length;
			for (int j = 0; j < barCount; j++)
			{
				StockSeriesPointCoordinates barPoint = barCoordinates[j];
				RenderingDefinitions.PointFloat barOrigo = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
				Fill barFill = (barPoint.CloseAboveOpen ? series.m_fillUp : series.m_fillDown);
				ColorRD savedBarColor = barFill.m_color;
				ColorRD savedBarGradientColor = barFill.m_colorGradient;
				RectangleRD range = barCoordinates[j].Range;
				// The bar is narrowed to naulp[j] around its centre. For example, X 10 and Width 8
				// with naulp 4 give X 12 and Width 4. naulp and the colour arrays are indexed by
				// the point index, so they need at least as many entries as the coordinates.
				range.X = range.X + range.Width / 2f - series.naulp[j] / 2f;
				range.Width = series.naulp[j];
				if (barPoint.CloseAboveOpen)
				{
					barFill.m_color = ColorRD.FromArgb(series.nauls[j]);
					barFill.m_colorGradient = ColorRD.FromArgb(series.nault[j]);
				}
				else
				{
					barFill.m_color = ColorRD.FromArgb(series.naulu[j]);
					barFill.m_colorGradient = ColorRD.FromArgb(series.naulv[j]);
				}
				// A highlighted series has each bar colour blended 50 percent toward lmtby in
				// Blink mode, which also counts lmtcq, or toward the default highlight colour
				// otherwise. natjj records the state for every bar.
				if (series.IsHighlighted())
				{
					if (series.m_mouseHighlight == Highlight.Blink)
					{
						series.natjj = true;
						lmtcq++;
						barFill.m_color = barFill.m_color.CalculateGradient(lmtby, 50.0);
						barFill.m_colorGradient = barFill.m_colorGradient.CalculateGradient(lmtby, 50.0);
					}
					else
					{
						series.natjj = true;
						barFill.m_color = barFill.m_color.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
						barFill.m_colorGradient = barFill.m_colorGradient.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
					}
				}
				else
				{
					series.natjj = false;
				}
				DrawRect(range, barOrigo, barFill, useClip: true, clipRect, 0.0, series.m_border.Style, (float)series.m_border.m_dWidth, series.m_border.m_color1, series.m_border.m_color2, series.m_aClipAreas != null, bUseGDI: false);
				barFill.m_color = savedBarColor;
				barFill.m_colorGradient = savedBarGradientColor;
			}
		}
	}


	/// <summary>
	/// Draws the visible constant lines that belong to axisX and to the requested layer. Line draw
	/// data is cached on each line and reused until highlighting, interaction or a broken scale
	/// forces it to be rebuilt.
	/// </summary>
	private void DrawConstantLines(ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter layer, int pass, RectangleRD clipRect)
	{
		if (m_viewXY.m_listConstantLineSeries == null || m_viewXY.m_listConstantLineSeries.Count < 1)
		{
			return;
		}
		bool antialiasWas = m_rd.AntiAliasActive();
		float segmentTop = 0f;
		float segmentHeight = 0f;
		float lineY = 0f;
		bool reverse = false;
		YAxesLayout yAxesLayout = YAxesLayout.Layered;
		if (m_viewXY.m_axisLayout != null)
		{
			yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
		}
		// With Z ordering, the lines are sorted into a new list. OrderBy is stable, so lines with
		// equal Z index keep their list order.
		IEnumerable<ConstantLine> source = ((!m_viewXY.m_bApplyZIndex) ? ((IEnumerable<ConstantLine>)m_viewXY.m_listConstantLineSeries) : ((IEnumerable<ConstantLine>)Enumerable.ToList(Enumerable.OrderBy(m_viewXY.m_listConstantLineSeries, (ConstantLine j) => j.m_iZIndex))));
		foreach (ConstantLine line in source)
		{
			if (line.m_iAssignXAxisIndex < 0 || line.m_iAssignYAxisIndex < 0 || !line.m_bVisible)
			{
				continue;
			}
			// The X index check comes before the axis comparison, so a line with an invalid X
			// index throws even when it belongs to another axis. The Y index is checked only for
			// lines on this axis.
			if (!line.opjyo(m_viewXY))
			{
				line.ChangeParentChartNode(m_viewXY);
			}
			if (!m_viewXY.ContainsXAxisIndex(line))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87318));
			}
			if ((object)line.natkp != axisX)
			{
				continue;
			}
			if (!m_viewXY.ContainsYAxisIndex(line))
			{
				throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87376));
			}
			// Behind lines are drawn only when layer is 0, and front lines only when layer is
			// OnFront.
			if ((!line.m_bIsBehind || layer != 0) && (line.m_bIsBehind || layer != ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront))
			{
				continue;
			}
			ElvaRo.WinForms.Charting.Axes.AxisY axisY = line.natkq;
			axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			// opjyy may set reverse, and a line with reverse set is skipped.
			line.opjyy(ref reverse);
			if (reverse)
			{
				continue;
			}
			// The cached line geometry is discarded while interactive highlighting is on, after
			// the interaction mode changes, or while highlighted, so it is rebuilt with the
			// current colours.
			if (((int)line.m_eInteraction != 0 && line.m_mouseHighlight != Highlight.None) || line.m_eInteraction != line.m_eInteractionPrev || line.IsHighlighted())
			{
				DrawData.DisposeAndNull(ref line.m_lineDrawData);
			}
			m_rd.EnableAntiAlias((line.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal) ? true : false);
			float breakGap = -1f;
			bool reversed = axisX.m_bReversed;
			// The break gap comes from the navcc entry selected by navbu.oqois. When that index is
			// negative, the gap stays at -1.
			if (0 <= axisX.navbu.oqois)
			{
				breakGap = (float)axisX.navcc[axisX.navbu.oqois].m_dGap;
			}
			float left = ((pass == 0) ? line.natkp.navbl.Left : line.natkp.navbm.Left);
			float right = ((pass == 0) ? line.natkp.navbl.Right : line.natkp.navbm.Right);
			// On a broken scale the geometry is rebuilt on every call and disposed after drawing,
			// so no cache outlives the segment.
			bool rebuild = axisX.IsBrokenScale(pass);
			if (line.m_lineDrawData == null || rebuild)
			{
				if (line.m_lineDrawData != null)
				{
					DrawData.DisposeAndNull(ref line.m_lineDrawData);
				}
				lineY = (float)MathRoutines.RoundToInt(axisY.GetValueToCoordinatesConversionResult(line.m_dValue, segmentTop, segmentHeight));
				// With a scale break, one end of the clip span moves to the break rectangle plus
				// the gap, and the other end comes from nauah unless nauag is set. For example,
				// unreversed with oqoit.Right 200 and gap 5, right becomes 205 and nauah becomes
				// 205.
				if (axisX.navbu != null && rebuild)
				{
					if (reversed)
					{
						if (!line.nauag)
						{
							right = line.nauah;
						}
						left = (int)((float)axisX.navbu.oqoit.Left - breakGap);
						line.nauah = left;
					}
					else
					{
						if (!line.nauag)
						{
							left = line.nauah;
						}
						right = axisX.navbu.oqoit.Right + breakGap;
						line.nauah = (int)right;
					}
				}
				if (pass == 0)
				{
					// The rectangle is centred on lineY with the line width as height. For
					// example, lineY 100 and width 3 give top 98 and height 3. Both passes compute
					// it the same way.
					line.m_lineRect = new RectangleRD(lmtde, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), lmtct - lmtde - lmtdf, (int)line.m_lineStyle.m_dWidth);
				}
				else
				{
					line.m_lineRect = new RectangleRD(lmtde, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), lmtct - lmtde - lmtdf, (int)line.m_lineStyle.m_dWidth);
				}
				// A highlighted line is drawn 2 pixels wider, with its colour blended 50 percent
				// toward the highlight colour.
				if (line.IsHighlighted())
				{
					ColorRD color = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
					float widthIncrease = 0f;
					if (line.m_mouseHighlight == Highlight.Blink)
					{
						line.natjj = true;
						color = lmtby;
						lmtcq++;
						widthIncrease = 2f;
					}
					else
					{
						line.natjj = true;
						color = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
						widthIncrease = 2f;
					}
					// The line spans from lmtkp to lmtct minus lmtkr at the rounded lineY, and
					// clipping below trims it.
					line.m_lineDrawData = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[2]
					{
						new ElvaRo.RenderingDefinitions.PointFloat(lmtkp, lineY),
						new ElvaRo.RenderingDefinitions.PointFloat(lmtct - lmtkr, lineY)
					}, false, (float)(line.m_lineStyle.m_dWidth + widthIncrease), ChartExtensions.ToLineDash(line.m_lineStyle.m_enumPattern), line.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.natja.CalculateGradient(color, 50.0).ToArgb(), line.m_lineStyle.natjn);
				}
				else
				{
					line.natjj = false;
					line.m_lineDrawData = m_rd.MakeLineDrawData(new ElvaRo.RenderingDefinitions.PointFloat[2]
					{
						new ElvaRo.RenderingDefinitions.PointFloat(lmtkp, lineY),
						new ElvaRo.RenderingDefinitions.PointFloat(lmtct - lmtkr, lineY)
					}, false, (float)line.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(line.m_lineStyle.m_enumPattern), line.m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.natja.ToArgb(), line.m_lineStyle.natjn);
				}
			}
			// Horizontal clipping uses the pass's left and right, or the break-adjusted ends.
			// nauag is cleared after every drawn line.
			RectangleRD lineClip = clipRect;
			lineClip.X = left;
			lineClip.Width = right - left;
			line.nauag = false;
			if (line.m_bLimitYToStackSegment)
			{
				if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
				{
					RectangleRD segmentClip = new RectangleRD(lineClip.Left, segmentTop, lineClip.Width, segmentHeight);
					segmentClip.Intersect(clipRect);
					m_rd.SetClipRect(segmentClip);
				}
				else
				{
					m_rd.SetClipRect(lineClip);
				}
			}
			else
			{
				m_rd.SetClipRect(lineClip);
			}
			// With clip areas, the stencil is cleared, lmtke is drawn into it and the clip
			// geometry is removed from it before drawing. The stencil is disabled right after
			// drawing.
			if (line.m_aClipAreas != null)
			{
				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DrawDataAsStencil(lmtke);
				DrawData clipGeometry = GetClipAreaForSeriesCache(line, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
				m_rd.ClearDataFromStencil(clipGeometry);
				DrawData.Dispose(clipGeometry);
			}
			else
			{
				line.naukf = null;
			}
			m_rd.DrawWithDrawData(line.m_lineDrawData);
			if (line.m_aClipAreas != null)
			{
				m_rd.DisableStencil();
			}
			if (rebuild)
			{
				DrawData.DisposeAndNull(ref line.m_lineDrawData);
			}
		}
		// Restores the antialias state that was active on entry.
		m_rd.EnableAntiAlias(antialiasWas);
	}

	/// <summary>
	/// Draws the visible bands for axisX and the layer. Y-bound bands go to DrawHorizontalBand and
	/// the rest to DrawVerticalBand. segmentIndex picks a scale-break entry, and the default -1
	/// means none.
	/// </summary>
	private void DrawBands(bool secondaryPass, ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter layer, double rangeMin, double rangeMax, int pass, RectangleRD clipRect, int segmentIndex = -1)
	{
		bool reverse = false;
		// The width and margins saved here are written back at the end and before two of the
		// exceptions.
		int savedWidth = lmtct;
		int savedMarginLeft = lmtkp;
		int savedMarginRight = lmtkr;
		Lcal scaleBreak = null;
		if (segmentIndex >= 0)
		{
			if (pass == 0)
			{
				scaleBreak = axisX.navbq.yxkhn[segmentIndex];
			}
			else
			{
				scaleBreak = axisX.navbq.yxkho[segmentIndex];
			}
		}
		YAxesLayout yAxesLayout = YAxesLayout.Layered;
		if (m_viewXY.m_axisLayout != null)
		{
			yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
		}
		// overlayActive is true only on a primary pass with a GDI context whose destination is not
		// an SVG file, and it is handed to both band drawers.
		bool overlayActive = !secondaryPass && m_dcGDI != null && !(m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
		if (m_viewXY.m_listBands != null)
		{
			IEnumerable<ElvaRo.WinForms.Charting.SeriesXY.Band> source = ((!m_viewXY.m_bApplyZIndex) ? ((IEnumerable<ElvaRo.WinForms.Charting.SeriesXY.Band>)m_viewXY.m_listBands) : ((IEnumerable<ElvaRo.WinForms.Charting.SeriesXY.Band>)Enumerable.ToList(Enumerable.OrderBy(m_viewXY.m_listBands, (ElvaRo.WinForms.Charting.SeriesXY.Band j) => j.m_iZIndex))));
			foreach (ElvaRo.WinForms.Charting.SeriesXY.Band band in source)
			{
				// Hidden bands are skipped, behind bands are not drawn on the OnFront layer, and
				// front bands are not drawn on layer 0.
				if (!band.m_bVisible || (band.m_bIsBehind && layer == ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter.OnFront) || (!band.m_bIsBehind && layer == 0))
				{
					continue;
				}
				// Axes are resolved only when the axis the band is bound to is still missing.
				if ((band.natkp == null && band.m_enumBinding == AxisBinding.XAxis) || (band.natkq == null && band.m_enumBinding == AxisBinding.YAxis))
				{
					band.ChangeParentChartNode(m_viewXY);
				}
				if ((object)band.natkp != axisX)
				{
					continue;
				}
				if (band.m_enumBinding == AxisBinding.XAxis && !m_viewXY.ContainsXAxisIndex(band))
				{
					lmtct = savedWidth;
					lmtkp = savedMarginLeft;
					lmtkr = savedMarginRight;
					m_viewXY.m_iMarginLeft = lmtkp;
					m_viewXY.m_iMarginRight = lmtkr;
					throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87186));
				}
				// The ends are swapped so begin is not greater than end. For example, 10 and 5
				// become 5 and 10.
				double valueBegin = band.m_dValueBegin;
				double valueEnd = band.m_dValueEnd;
				if (band.m_dValueEnd < band.m_dValueBegin)
				{
					valueBegin = band.m_dValueEnd;
					valueEnd = band.m_dValueBegin;
				}
				// X-bound bands outside rangeMin to rangeMax are skipped. With a range of 0 to
				// 100, a band from 120 to 150 is skipped, and one ending exactly at 0 is kept.
				if (band.m_enumBinding == AxisBinding.XAxis && !((object)band.natkp == axisX && !(rangeMax < valueBegin) && !(valueEnd < rangeMin)))
				{
					continue;
				}
				if (!m_viewXY.ContainsXAxisIndex(band))
				{
					throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87181));
				}
				if (!m_viewXY.ContainsYAxisIndex(band))
				{
					throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87090));
				}
				if (band.m_enumBinding == AxisBinding.YAxis && !m_viewXY.ContainsYAxisIndex(band))
				{
					lmtct = savedWidth;
					lmtkp = savedMarginLeft;
					lmtkr = savedMarginRight;
					m_viewXY.m_iMarginLeft = lmtkp;
					m_viewXY.m_iMarginRight = lmtkr;
					throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, gtbbp.ljpln(87155));
				}
				ElvaRo.WinForms.Charting.Axes.AxisY axisY = band.natkq;
				band.opjyy(ref reverse);
				if (reverse)
				{
					continue;
				}
				// X-bound bands use clipRect and Y-bound bands use the view's natrc. In stacked or
				// segmented layouts, a segment-limited band is further cut to its Y axis segment.
				RectangleRD bounds = ((band.m_enumBinding == AxisBinding.XAxis) ? clipRect : m_viewXY.natrc);
				RectangleRD drawBounds;
				if (axisY != null && band.m_bLimitYToStackSegment)
				{
					axisY.GetGraphSegmentTopAndHeight(out var segmentTop, out var segmentHeight);
					if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
					{
						RectangleRD segmentBounds = new RectangleRD(m_viewXY.natrc.Left, segmentTop, m_viewXY.natrc.Width, segmentHeight);
						segmentBounds.Intersect(bounds);
						drawBounds = segmentBounds;
					}
					else
					{
						drawBounds = bounds;
					}
				}
				else
				{
					drawBounds = bounds;
				}
				// Fill colours are saved because highlighting blends them 40 percent toward lmtby
				// or the default highlight colour. They are restored below whenever natjj is set,
				// which happens exactly when the band is highlighted.
				ColorRD savedColor = band.m_fill.m_color;
				ColorRD savedGradientColor = band.m_fill.m_colorGradient;
				ColorRD savedBitmapColor = band.m_fill.m_bitmapFill.m_imageTintColor;
				if (band.IsHighlighted())
				{
					band.natjj = true;
					if (band.m_mouseHighlight == Highlight.Blink)
					{
						band.m_fill.m_color = band.m_fill.m_color.CalculateGradient(lmtby, 40.0);
						band.m_fill.m_colorGradient = band.m_fill.m_colorGradient.CalculateGradient(lmtby, 40.0);
						band.m_fill.m_bitmapFill.m_imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(lmtby, 40.0);
						lmtcq++;
					}
					else
					{
						band.m_fill.m_color = band.m_fill.m_color.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 40.0);
						band.m_fill.m_colorGradient = band.m_fill.m_colorGradient.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 40.0);
						band.m_fill.m_bitmapFill.m_imageTintColor = band.m_fill.m_bitmapFill.m_imageTintColor.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 40.0);
					}
				}
				else
				{
					band.natjj = false;
				}
				if (!secondaryPass)
				{
					lmtlq.dycla(RectangleRD.Empty);
				}
				// The binding decides the shape: Y-bound bands are horizontal, and all others are
				// vertical.
				if (band.m_enumBinding == AxisBinding.YAxis)
				{
					DrawHorizontalBand(band, secondaryPass, axisX, layer, rangeMin, rangeMax, pass, clipRect, scaleBreak, overlayActive, axisY, drawBounds);
				}
				else
				{
					DrawVerticalBand(band, secondaryPass, axisX, layer, rangeMin, rangeMax, pass, clipRect, scaleBreak, overlayActive, drawBounds);
				}
				if (band.natjj)
				{
					band.m_fill.m_color = savedColor;
					band.m_fill.m_colorGradient = savedGradientColor;
					band.m_fill.m_bitmapFill.m_imageTintColor = savedBitmapColor;
				}
			}
		}
		// Width and margins are written back to the control and to the view.
		lmtct = savedWidth;
		lmtkp = savedMarginLeft;
		lmtkr = savedMarginRight;
		m_viewXY.m_iMarginLeft = lmtkp;
		m_viewXY.m_iMarginRight = lmtkr;
	}
}
