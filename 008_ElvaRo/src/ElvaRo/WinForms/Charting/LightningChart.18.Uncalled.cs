// Uncalled members of LightningChart.18.cs, moved here verbatim (kept out of the build): nothing in any part calls ibiyb or
// ibiyc (their scrambled names occur only at these declarations), and both run on names no part declares (ConstantLine.naucv/nauah,
// Line.m_aRenderedStamps, ...).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting;
{
public sealed partial class LightningChart : UserControl
    {
	private void ibiyb(ElvaRo.WinForms.Charting.Axes.AxisX axisX, gtawr layer, int pass, RectangleRD clipRect)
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
		// With z-index ordering on, a sorted copy is drawn in ascending m_iZIndex order. OrderBy
		// is stable, so equal indices keep their list order.
		IEnumerable<ConstantLine> source = ((!m_viewXY.m_bApplyZIndex) ? ((IEnumerable<ConstantLine>)m_viewXY.m_listConstantLineSeries) : ((IEnumerable<ConstantLine>)Enumerable.ToList(Enumerable.OrderBy(m_viewXY.m_listConstantLineSeries, (ConstantLine j) => j.m_iZIndex))));
		foreach (ConstantLine line in source)
		{
			if (line.m_iAssignXAxisIndex < 0 || line.m_iAssignYAxisIndex < 0 || !line.m_bVisible)
			{
				continue;
			}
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
			// Lines with m_bIsBehind are drawn only in layer 0, and the other lines only in layer
			// ayfdc.
			if ((!line.m_bIsBehind || layer != 0) && (line.m_bIsBehind || layer != gtawr.ayfdc))
			{
				continue;
			}
			ElvaRo.WinForms.Charting.Axes.AxisY axisY = line.natkq;
			axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			line.opjyy(ref reverse);
			if (reverse)
			{
				continue;
			}
			// A change in highlight state disposes the cached geometry, so the line is rebuilt
			// with the new width and colour.
			if (((int)line.m_eInteraction != 0 && line.m_mouseHighlight != Highlight.None) || line.m_eInteraction != line.natjq || line.IsHighlighted())
			{
				DrawData.DisposeAndNull(ref line.naucv);
			}
			m_rd.EnableAntiAlias((line.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal) ? true : false);
			// breakGap stays -1 when the axis has no active break.
			float breakGap = -1f;
			bool reversed = axisX.m_bReversed;
			if (0 <= axisX.navbu.oqois)
			{
				breakGap = (float)axisX.navcc[axisX.navbu.oqois].m_dGap;
			}
			float left = ((pass == 0) ? line.natkp.navbl.Left : line.natkp.navbm.Left);
			float right = ((pass == 0) ? line.natkp.navbl.Right : line.natkp.navbm.Right);
			bool rebuild = axisX.IsBrokenScale(pass);
			if (line.naucv == null || rebuild)
			{
				if (line.naucv != null)
				{
					DrawData.DisposeAndNull(ref line.naucv);
				}
				lineY = (float)MathRoutines.RoundToInt(axisY.faoza(line.m_dValue, segmentTop, segmentHeight));
				// With a scale break, the line is drawn only up to the break edge plus the gap.
				// nauah remembers the edge reached, and while nauag is false the next segment
				// continues from it. For example, a break Right of 400 and a gap of 10 give right
				// = 410.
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
					// The hit rectangle is centred on lineY with the line's width. For example,
					// lineY=100 and width 3 give top 98 and height 3.
					line.natzv = new RectangleRD(lmtde, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), lmtct - lmtde - lmtdf, (int)line.m_lineStyle.m_dWidth);
				}
				else
				{
					line.natzv = new RectangleRD(lmtde, (int)(lineY - line.m_lineStyle.m_dWidth / 2.0), lmtct - lmtde - lmtdf, (int)line.m_lineStyle.m_dWidth);
				}
				if (line.IsHighlighted())
				{
					ColorRD color = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
					float widthIncrease = 0f;
					// A highlighted line is drawn 2 px wider and blended 50% toward the highlight
					// colour.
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
					line.naucv = m_rd.MakeLineDrawData(new PointFloat[2]
					{
						new PointFloat(lmtkp, lineY),
						new PointFloat(lmtct - lmtkr, lineY)
					}, close: false, (float)(line.m_lineStyle.m_dWidth + widthIncrease), ChartExtensions.ToLineDash(line.m_lineStyle.m_enumPattern), line.m_lineStyle.m_iPatternScale, (LineAntialias)line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.natja.CalculateGradient(color, 50.0).ToArgb(), line.m_lineStyle.natjn, useShadow: true, round: false, intRound: true);
				}
				else
				{
					line.natjj = false;
					line.naucv = m_rd.MakeLineDrawData(new PointFloat[2]
					{
						new PointFloat(lmtkp, lineY),
						new PointFloat(lmtct - lmtkr, lineY)
					}, close: false, (float)line.m_lineStyle.m_dWidth, ChartExtensions.ToLineDash(line.m_lineStyle.m_enumPattern), line.m_lineStyle.m_iPatternScale, (LineAntialias)line.m_lineStyle.m_enumAntiAliasing, line.m_lineStyle.natja.ToArgb(), line.m_lineStyle.natjn, useShadow: true, round: false, intRound: true);
				}
			}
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
			// The clip area geometry is drawn into the mask and then disposed straight away. The
			// mask is cleared with xwzck only after the line itself has been drawn.
			if (line.m_aClipAreas != null)
			{
				m_rd.ClearStencil(lmtfs, 0);
				m_rd.DrawDataAsStencil(lmtke);
				DrawData clipGeometry = ibitv(line, axisX.m_dMinimum, axisX.m_dMaximum, segmentTop, segmentHeight);
				m_rd.ClearDataFromStencil(clipGeometry);
				DrawData.Dispose(clipGeometry);
			}
			else
			{
				line.naukf = null;
			}
			m_rd.DrawWithDrawData(line.naucv);
			if (line.m_aClipAreas != null)
			{
				m_rd.DisableLights();
			}
			// When the axis forces a rebuild, the geometry is used for this draw only and
			// recreated on the next one.
			if (rebuild)
			{
				DrawData.DisposeAndNull(ref line.naucv);
			}
		}
		// Restores the antialiasing state that was changed for each line above.
		m_rd.EnableAntiAlias(antialiasWas);
	}

	private void ibiyc(bool secondaryPass, ElvaRo.WinForms.Charting.Axes.AxisX axisX, gtawr layer, double rangeMin, double rangeMax, int pass, RectangleRD clipRect, int segmentIndex = -1)
	{
		bool reverse = false;
		// The width and margins are saved so they can be restored on every exit, including the
		// throws below, which also write the margins back to the view.
		int savedWidth = lmtct;
		int savedMarginLeft = lmtkp;
		int savedMarginRight = lmtkr;
		Lcal scaleBreak = null;
		if (segmentIndex >= 0)
		{
			if (pass == 0)
			{
				// segmentIndex selects the scale break segment from the list that belongs to this
				// pass.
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
		bool overlayActive = !secondaryPass && m_dcGDI != null && !(m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
		if (m_viewXY.m_listBands != null)
		{
			IEnumerable<ElvaRo.WinForms.Charting.SeriesXY.Band> source = ((!m_viewXY.m_bApplyZIndex) ? ((IEnumerable<ElvaRo.WinForms.Charting.SeriesXY.Band>)m_viewXY.m_listBands) : ((IEnumerable<ElvaRo.WinForms.Charting.SeriesXY.Band>)Enumerable.ToList(Enumerable.OrderBy(m_viewXY.m_listBands, (ElvaRo.WinForms.Charting.SeriesXY.Band j) => j.m_iZIndex))));
			foreach (ElvaRo.WinForms.Charting.SeriesXY.Band band in source)
			{
				if (!band.m_bVisible || (band.m_bIsBehind && layer == gtawr.ayfdc) || (!band.m_bIsBehind && layer == 0))
				{
					continue;
				}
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
				double valueBegin = band.m_dValueBegin;
				double valueEnd = band.m_dValueEnd;
				// The band limits are put in order, so 5..2 is treated as 2..5.
				if (band.m_dValueEnd < band.m_dValueBegin)
				{
					valueBegin = band.m_dValueEnd;
					valueEnd = band.m_dValueBegin;
				}
				// An X-bound band is skipped unless its range overlaps rangeMin..rangeMax.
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
				// X-bound bands are clipped to clipRect, and Y-bound bands to the whole graph area
				// natrc.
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
					// The secondary pass leaves lmtlq as it is.
					lmtlq.dycla(RectangleRD.Empty);
				}
				if (band.m_enumBinding == AxisBinding.YAxis)
				{
					DrawHorizontalBand(band, secondaryPass, axisX, layer, rangeMin, rangeMax, pass, clipRect, scaleBreak, overlayActive, axisY, drawBounds);
				}
				else
				{
					DrawVerticalBand(band, secondaryPass, axisX, layer, rangeMin, rangeMax, pass, clipRect, scaleBreak, overlayActive, drawBounds);
				}
				// natjj is set only on the highlighted path. Restoring only in that case covers
				// every colour change made above.
				if (band.natjj)
				{
					band.m_fill.m_color = savedColor;
					band.m_fill.m_colorGradient = savedGradientColor;
					band.m_fill.m_bitmapFill.m_imageTintColor = savedBitmapColor;
				}
			}
		}
		lmtct = savedWidth;
		lmtkp = savedMarginLeft;
		lmtkr = savedMarginRight;
		m_viewXY.m_iMarginLeft = lmtkp;
		m_viewXY.m_iMarginRight = lmtkr;
	}
    }
}
