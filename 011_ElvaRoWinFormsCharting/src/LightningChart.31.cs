/*
 * Renders the XY view for one frame and draws each X axis's content and annotations segment by
 * segment, splitting sweeping axes into up to two passes. The main routine checks the axes, lays
 * out margins and graph area, and prepares the renderer and clip. It then draws grids, bands,
 * series and annotations in a fixed order, and a finally block runs the closing call on every exit
 * from its try block. The per-segment loops overwrite the shared margin fields (oapjn, oapjp and
 * the view's m_iMarginLeft/m_iMarginRight) with each segment's bounds and restore them afterwards,
 * so code called inside sees segment-local margins.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Drawing;
using global::System.Drawing.Drawing2D;
using global::System.Windows.Forms;
using global::ElvaRo.WinForms.Charting.Axes;
using global::ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Draws the whole XY view through the given renderer. It returns before any drawing when
		/// there is no view, or when the view lacks at least one X axis and one Y axis.
		/// </summary>
		private void qbuib(global::tcwxf renderer)
		{
			if (m_viewXY == null)
			{
				return;
			}
			// ysrit runs before the axis-count check, so it also runs on frames that are then
			// skipped for missing axes.
			m_viewXY.ysrit(this);
			if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes == null || m_viewXY.m_listYAxes.Count < 1)
			{
				return;
			}
			ChartUpdateTypes updateType;
			qbtuz(out updateType);
			if (m_renderOptions != null)
			{
				m_renderOptions.UpdateType = updateType;
			}
			qbtrr();
			global::tcwxy drawType = oapbv;
			try
			{
				// A new tcwxj wrapper is built on each call and stored in oapkn, which every
				// drawing helper below uses for clipping and transforms.
				oapkn = new global::tcwxj(renderer, this);
				qbtrn(oapkn);
				oapbv = renderer.hxyts;
				if (m_viewXY.m_autoLabelLocator != null)
				{
					m_viewXY.m_autoLabelLocator.m_bRecalculate = true;
				}
				oapkn.qwnde = false;
				// oapkr is reset to empty here and later used as the clip for clearing and for the
				// stages after series drawing.
				oapkr = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				qbuik();
				// The title height is measured only while the cached nvjuc is negative, so a
				// measured value is reused on later frames.
				if (m_title != null && m_title.m_bVisible && !m_title.nvjfy && m_title.nvjuc < 0f)
				{
					m_title.nvjuc = ElvaRo.WinForms.Charting.Axes.AxisBase.rimyq(m_title.m_strTitleText, m_title.nvjet, m_title.m_dAngle, oapfv).Height;
				}
				// The configured margins are copied into the view's working margin fields, which
				// the segment loops later overwrite. The local copies feed the layout call qbucq.
				int marginLeft = m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
				int marginRight = m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
				int marginTop = m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
				int marginBottom = m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;
				// The width argument is the control width minus both working margins, e.g. 800 −
				// 60 − 20 = 720.
				m_viewXY.rovpw(oapci - oapjn - oapjp, oapfv);
				m_viewXY.rovpx(oapci - oapjn - oapjp, oapfv);
				oaphl.npygp(m_viewXY, oapfv, oapci, oapch, 5, oapfa);
				m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
				// rovpt returns a negative value when every Y axis has a valid segment; otherwise
				// it returns the offending axis index, and rendering stops with a ChartException
				// naming it.
				int invalidYAxisIndex = m_viewXY.rovpt();
				if (invalidYAxisIndex >= 0)
				{
					throw new ChartException(this, MessageType.InvalidSegmentForYAxis, "Invalid segment index for Y-axis #" + invalidYAxisIndex, false);
				}
				// Falls back to layered Y axes when no axis layout object is set.
				YAxesLayout yAxesLayout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
				}
				m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
				qbucq(oapjz, oapkf, marginLeft, marginRight, marginTop, marginBottom, yAxesLayout);
				oapbm = true;
				// In fofgu mode the existing transforms are shifted by oapda, with Y truncated to
				// an int. In any other mode the clip is set to oapkr, the device is cleared with
				// m_iColorRenderDeviceClear, and the transforms are reset.
				if (oapbv == global::tcwxy.fofgu)
				{
					if (oapkn.qwncu != null)
					{
						oapkn.qwncu.TranslateTransform(oapda.X, (float)(int)oapda.Y);
					}
					if (oapkn.qwncv != null)
					{
						oapkn.qwncv.qkcdv((float)(int)oapda.X, (float)(int)oapda.Y);
					}
				}
				else
				{
					oapkn.atqep(oapkr);
					oapkn.atqej(m_iColorRenderDeviceClear);
					if (oapkn.qwncu != null)
					{
						oapkn.qwncu.ResetTransform();
					}
					if (oapkn.qwncv != null)
					{
						oapkn.qwncv.qkcdr();
					}
				}
				if (m_viewXY.m_listYAxes != null)
				{
					// Clears per-frame Y axis state. Axes with custom ticks keep their nvkwc.
					foreach (ElvaRo.WinForms.Charting.Axes.AxisY listYAxis in m_viewXY.m_listYAxes)
					{
						listYAxis.nvkvz = false;
						listYAxis.nvkqz = -1;
						if (!listYAxis.m_bCustomTicksEnabled)
						{
							listYAxis.nvkwc = null;
						}
					}
				}
				m_viewXY.rovpx(oapci - oapjn - oapjp, oapfv);
				m_viewXY.rovpv();
				m_viewXY.nvjly = m_viewXY.pchis();
				// The previous objects are disposed before being replaced. oapkp is built from the
				// graph area nvjly, and oapkq from the full control rectangle (0, 0, oapci,
				// oapch).
				oapkp?.Dispose();
				oapkp = oapkn.atqel(m_viewXY.nvjly, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White);
				oapkq?.Dispose();
				oapkq = oapkn.atqel(new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, oapci, oapch), 0.0, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White);
				// A graph area with no width or height ends the frame after optional cleanup. The
				// message is posted only when margins are not auto-adjusted and the control is
				// larger than 1×1 pixel.
				if (m_viewXY.nvjly.Width <= 0f || m_viewXY.nvjly.Height <= 0f)
				{
					if (_featureNumbers[1] > 0)
					{
						qbukv();
					}
					m_viewXY.nvjly = m_viewXY.pchis();
					if (!m_viewXY.m_axisLayout.m_bAutoAdjustMargins && 1 < oapci && 1 < oapch)
					{
						qbtwo(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, "Not enough space for rendering inside margins (add margins or resize the control).");
					}
					qbucp();
					return;
				}
				m_viewXY.nvjlv = m_viewXY.GetGraphSegmentInfo();
				m_viewXY.m_iPreviousTimerRoundYAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0);
				m_viewXY.m_iPreviousTimerRoundXAxisCount = ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0);
				// nvjlz starts as a field-by-field copy of nvjly, the graph area.
				m_viewXY.nvjlz.X = m_viewXY.nvjly.X;
				m_viewXY.nvjlz.Y = m_viewXY.nvjly.Y;
				m_viewXY.nvjlz.Width = m_viewXY.nvjly.Width;
				m_viewXY.nvjlz.Height = m_viewXY.nvjly.Height;
				// When both feature entries 1 and 2 are zero or less, only qbuih(drawType, true)
				// and qbucp run, so qbuih is called twice on this path: here with true and in
				// finally with false.
				byte[] featureNumbers = _featureNumbers;
				qbuks();
				if (featureNumbers[1] <= 0 && featureNumbers[2] <= 0)
				{
					qbuih(drawType, true);
					qbucp();
					return;
				}
				qbukr();
				ElvaRo.RenderingDefinitions.RectangleRD savedGraphArea = m_viewXY.nvjly;
				if (oapbi.m_tbMarginBorder.xgder())
				{
					qbukq();
				}
				// nvjlz is inset by one pixel on every side, while nvjly shifts by one but shrinks
				// by only one, keeping its right and bottom edges. Example: (10,20,100,50) gives
				// nvjlz (11,21,98,48) and nvjly (11,21,99,49).
				m_viewXY.nvjlz.X = m_viewXY.nvjly.X + 1f;
				m_viewXY.nvjlz.Y = m_viewXY.nvjly.Y + 1f;
				m_viewXY.nvjlz.Width = m_viewXY.nvjly.Width - 2f;
				m_viewXY.nvjlz.Height = m_viewXY.nvjly.Height - 2f;
				m_viewXY.nvjly.X = m_viewXY.nvjly.X + 1f;
				m_viewXY.nvjly.Y = m_viewXY.nvjly.Y + 1f;
				m_viewXY.nvjly.Width = m_viewXY.nvjly.Width - 1f;
				m_viewXY.nvjly.Height = m_viewXY.nvjly.Height - 1f;
				oapkn.atqep(m_viewXY.nvjlz);
				Matrix matrix = null;
				matrix = ((oapkm.hxyts != global::tcwxy.fofgy) ? oapkn.qwncu.Transform : oapkn.qwncv.mxlfd);
				if (qbudf())
				{
					qbucp();
					return;
				}
				// ctlmz computes each X axis's segment list in nvkuc.vumsz. If no axis has any
				// segment, nothing further is drawn.
				bool hasSegments = false;
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (ElvaRo.WinForms.Charting.Axes.AxisX listXAxis in m_viewXY.m_listXAxes)
					{
						listXAxis.ctlmz(oapci, oapch, oapjn, oapjo, oapjp, oapjq);
						if (listXAxis.nvkuc.vumsz != null && 0 < listXAxis.nvkuc.vumsz.Count)
						{
							hasSegments = true;
						}
					}
				}
				if (!hasSegments)
				{
					qbucp();
					return;
				}
				bool bRenderIntensity = true;
				if (m_viewXY.m_map != null && _featureNumbers[2] > 0)
				{
					qbudn();
					oapit = true;
					qbudo();
					qbuil(bFirstPass: false);
					if (m_viewXY.m_map.m_iRenderIntensitySeriesBeforeLayerIndex < 0)
					{
						qbuin();
					}
					else
					{
						bRenderIntensity = false;
						qbuit(bDepth: true);
					}
					qbuil(bFirstPass: true);
					qbuim();
					oapit = true;
				}
				if (oapkm.hxyts == global::tcwxy.fofgy)
				{
					oapkn.qwncv.mxlfd = matrix;
				}
				else
				{
					oapkn.qwncu.Transform = matrix;
				}
				oapkn.atqep(m_viewXY.nvjlz);
				if (m_viewXY.m_listXAxes != null)
				{
					foreach (ElvaRo.WinForms.Charting.Axes.AxisX listXAxis2 in m_viewXY.m_listXAxes)
					{
						if (listXAxis2.m_enumScrollMode == XAxisScrollMode.Triggering && listXAxis2.m_triggering.m_staticXGridMajorOptions.m_bVisible)
						{
							if (listXAxis2.m_triggering.m_staticXGridMinorOptions.m_bVisible && listXAxis2.m_triggering.m_staticXGridMinorOptions.m_bBehind)
							{
								qbukp(listXAxis2);
							}
							if (listXAxis2.m_triggering.m_staticXGridMajorOptions.m_bBehind)
							{
								qbuko(listXAxis2);
							}
						}
						if (!bRenderIntensity && _featureNumbers[2] > 0)
						{
							qbuir(listXAxis2);
						}
					}
				}
				// bNoSweeping is cleared if any X axis sweeps. qbuig runs only when no axis
				// sweeps.
				bool bNoSweeping = true;
				int xAxisCount = ((m_viewXY.m_listXAxes != null) ? m_viewXY.m_listXAxes.Count : 0);
				for (int i = 0; i < xAxisCount; i++)
				{
					if (m_viewXY.m_listXAxes[i].m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						bNoSweeping = false;
					}
				}
				if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.BehindSeries)
				{
					if (bNoSweeping)
					{
						qbuig(xAxisCount);
					}
					qbuki(bFront: false, bMajor: true);
				}
				if (m_viewXY.m_listBands != null)
				{
					foreach (ElvaRo.WinForms.Charting.SeriesXY.Band listBand in m_viewXY.m_listBands)
					{
						// nvjun is set on every band and constant line before qbtyo runs.
						listBand.nvjun = true;
					}
				}
				if (m_viewXY.m_listConstantLineSeries != null)
				{
					foreach (ElvaRo.WinForms.Charting.SeriesXY.ConstantLine listConstantLineSerie in m_viewXY.m_listConstantLineSeries)
					{
						listConstantLineSerie.nvjun = true;
					}
				}
				qbtyo();
				// oapcr and oapcs keep the layout margins before the per-axis loops rewrite oapjn
				// and oapjp.
				oapcr = oapjn;
				oapcs = oapjp;
				for (int j = 0; j < xAxisCount; j++)
				{
					ElvaRo.WinForms.Charting.Axes.AxisX axisX = m_viewXY.m_listXAxes[j];
					axisX?.ysrit(m_viewXY);
					bool bSweeping = axisX.m_enumScrollMode == XAxisScrollMode.Sweeping;
					qbuic(bRenderIntensity, bNoSweeping, j, axisX, bSweeping);
					if (axisX.m_triggering != null && axisX.m_triggering.m_staticXGridMajorOptions != null && axisX.m_triggering.m_staticXGridMajorOptions.m_bVisible)
					{
						if (axisX.m_triggering.m_staticXGridMinorOptions.m_bVisible && !axisX.m_triggering.m_staticXGridMinorOptions.m_bBehind)
						{
							qbukp(axisX);
						}
						if (!axisX.m_triggering.m_staticXGridMajorOptions.m_bBehind)
						{
							qbuko(axisX);
						}
					}
				}
				if (m_viewXY.m_axisLayout.m_gridVisibilityOrder == GridVisibilityOrder.FrontOfSeries)
				{
					if (bNoSweeping)
						qbuig(xAxisCount);
					qbuki(bFront: false, bMajor: true);
				}
				qbuix();
				qbuki(bFront: true, bMajor: false);
				// oapkh is a one-shot flag. It is cleared, then umqes runs on the first oapkf
				// entries of oapkd.
				if (oapkh)
				{
					oapkh = false;
					var rankers = oapkd;
					for (int k = 0; k < oapkf; k++)
					{
						rankers[k].umqes();
					}
				}
				oapkn.atqeo();
				// fofgu mode restores the graph area saved before the inset and redraws the margin
				// border around it.
				if (oapbv == global::tcwxy.fofgu)
				{
					m_viewXY.nvjly = savedGraphArea;
					if (oapbi.m_tbMarginBorder.xgder())
					{
						qbukq();
					}
				}
				oapkn.atqep(oapkr);
				if (featureNumbers[1] > 0)
				{
					qbuiw();
					qbuiu();
				}
				for (int l = 0; l < xAxisCount; l++)
				{
					ElvaRo.WinForms.Charting.Axes.AxisX axisX2 = m_viewXY.m_listXAxes[l];
					qbuic(bRenderIntensity, bNoSweeping, l, axisX2, axisX2.m_enumScrollMode == XAxisScrollMode.Sweeping, bFromPaint: true);
				}
				if (m_viewXY.m_listPolygonSeries != null)
				{
					foreach (ElvaRo.WinForms.Charting.SeriesXY.PolygonSeries listPolygonSerie in m_viewXY.m_listPolygonSeries)
					{
						listPolygonSerie.FreeDrawData(false);
					}
				}
				if (featureNumbers[1] > 0)
				{
					oaphl.npygp(m_viewXY, oapfv, oapci, oapch, 5, oapfa);
					qbukv();
					qbuiv(m_viewXY);
				}
				// Status 1 calls qbtup when oapft is set, or else qbtun only if IsAcademic; status
				// 2 calls qbtul; any other status calls none of them.
				if (oapgp.Status == 1)
				{
					if (oapft)
					{
						qbtup();
					}
					else if (oapgp.IsAcademic)
					{
						qbtun();
					}
				}
				else if (oapgp.Status == 2)
				{
					qbtul();
				}
			}
			finally
			{
				// Runs on every exit from the try block, including exceptions and the early
				// returns, always passing false and the earlier drawType.
				qbuih(drawType, false);
			}
		}
		/// <summary>
		/// Draws one X axis in one or two passes. A non-sweeping axis gets one pass clipped to
		/// qbucy's rectangle. A sweeping axis gets two passes once its scroll position enters the
		/// gap before the maximum: pass 0 over nvktx with segments vumsz, pass 1 over nvkty with
		/// vumta.
		/// </summary>
		private void qbuic(bool bRenderIntensity, bool bNoSweeping, int axisIndex, ElvaRo.WinForms.Charting.Axes.AxisX axis, bool bSweeping, bool bFromPaint = false)
		{
			int passCount = 1;
			if (bSweeping)
			{
				// Example: minimum 0, maximum 10 and 10 gap percent give gap 1. Scroll position
				// 9.5 exceeds 10 − 1 = 9, so two passes are used.
				double range = axis.m_dMaximum - axis.m_dMinimum;
				double gap = axis.m_dSweepingGapPercents * range / 100.0;
				if (axis.m_dScrollPos > axis.m_dMaximum - gap)
				{
					passCount = 2;
				}
				if (passCount == 1)
				{
					// In single-pass sweeping, the clip is the inset graph area, grown back by one
					// pixel per side when xgdeq holds.
					axis.nvktx = m_viewXY.nvjlz;
					if (m_viewXY.m_tbMarginBorder.xgdeq())
					{
						axis.nvktx.X -= 1f;
						axis.nvktx.Y -= 1f;
						axis.nvktx.Width += 2f;
						axis.nvktx.Height += 2f;
					}
					int gridSegmentIndex = axis.m_iGridSegmentIndex;
					// A valid grid segment index narrows the clip vertically to that segment's top
					// and bottom, keeping the axis rectangle's horizontal extent.
					if (gridSegmentIndex >= 0 && gridSegmentIndex < m_viewXY.nvjlv.SegmentCount)
					{
						ElvaRo.RenderingDefinitions.RectangleRD segmentClip = new ElvaRo.RenderingDefinitions.RectangleRD(axis.nvktx.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex], axis.nvktx.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex]);
						oapkn.atqep(segmentClip);
					}
					else
					{
						oapkn.atqep(axis.nvktx);
					}
					if (bFromPaint)
					{
						qbuid(axis, 0, 1, axis.nvkuc.vumsz, false, false);
					}
					else
					{
						qbuie(0, 1, bRenderIntensity, bNoSweeping, axisIndex, axis, axis.nvkuc.vumsz);
					}
					return;
				}
				// sweepStart is scrollPos − range + gap; with the example, 9.5 − 10 + 1 = 0.5.
				// nvktx runs from that coordinate to the right margin edge minus one. For a
				// reversed axis it runs from the graph's left edge to that coordinate minus one.
				double sweepStart = axis.m_dScrollPos - range + gap;
				axis.nvktx.X = MathRoutines.RoundToInt(axis.ValueToCoord(sweepStart));
				axis.nvktx.Y = m_viewXY.nvjlz.Y;
				axis.nvktx.Height = m_viewXY.nvjlz.Height;
				axis.nvktx.Width = (float)oapci - (float)m_viewXY.m_iMarginRight - axis.nvktx.X - 1f;
				if (axis.m_bReversed)
				{
					int graphLeft = (int)m_viewXY.nvjlz.X;
					axis.nvktx.X = graphLeft;
					axis.nvktx.Width = MathRoutines.RoundToInt(axis.ValueToCoord(sweepStart)) - graphLeft - 1;
				}
				axis.nvktx.Y = m_viewXY.nvjlz.Y;
				axis.nvktx.Height = m_viewXY.nvjlz.Height;
				if (m_viewXY.m_tbMarginBorder.xgdeq())
				{
					axis.nvktx.Y -= 1f;
					axis.nvktx.Height += 2f;
					axis.nvktx.Width += 1f;
				}
				ElvaRo.RenderingDefinitions.RectangleRD graphArea = m_viewXY.nvjlz;
				// Gap in pixels is the plot width times the percentage, e.g. (800 − 60 − 20) × 10
				// / 100 = 72.
				int gapPixels = MathRoutines.RoundToInt((float)(oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
				if (axis.m_bReversed)
				{
					int scrollCoord = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - range));
					axis.nvkty.X = scrollCoord;
					if (scrollCoord - gapPixels < graphArea.Left)
					{
						axis.nvkty.Width = graphArea.Right - graphArea.Left - (float)gapPixels;
					}
					else
					{
						axis.nvkty.Width = graphArea.Right - (float)scrollCoord;
					}
				}
				else
				{
					// Non-reversed: nvkty starts at the graph's left and ends at the coordinate of
					// scrollPos − range. If that coordinate plus the gap passes the right margin
					// edge, the start moves right by the excess. Example: 750 + 72 − 780 = 42.
					int scrollCoord2 = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - range));
					axis.nvkty.X = graphArea.X;
					if (scrollCoord2 + gapPixels > oapci - m_viewXY.m_iMarginRight)
					{
						axis.nvkty.X += scrollCoord2 + gapPixels - (oapci - m_viewXY.m_iMarginRight);
					}
					axis.nvkty.Width = scrollCoord2 - axis.nvkty.X;
				}
				axis.nvkty.Y = graphArea.Y;
				axis.nvkty.Height = graphArea.Height;
				if (m_viewXY.m_tbMarginBorder.xgdeq())
				{
					axis.nvkty.X -= 1f;
					axis.nvkty.Y -= 1f;
					axis.nvkty.Height += 2f;
					axis.nvkty.Width += 1f;
				}
				int gridSegmentIndex2 = axis.m_iGridSegmentIndex;
				if (gridSegmentIndex2 >= 0 && gridSegmentIndex2 < m_viewXY.nvjlv.SegmentCount)
				{
					ElvaRo.RenderingDefinitions.RectangleRD segmentClip2 = new ElvaRo.RenderingDefinitions.RectangleRD(axis.nvktx.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex2], axis.nvktx.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex2] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex2]);
					oapkn.atqep(segmentClip2);
				}
				else
				{
					oapkn.atqep(axis.nvktx);
				}
				axis.nvktz = 0;
				// A zero-width first rectangle, or a call from the paint loop, sends the pass to
				// qbuid. From the content loop bBehindAxes is then true.
				if (bFromPaint || axis.nvktx.Width <= 0f)
				{
					qbuid(axis, 0, 2, axis.nvkuc.vumsz, false, !bFromPaint);
				}
				else
				{
					qbuie(0, 2, bRenderIntensity, bNoSweeping, axisIndex, axis, axis.nvkuc.vumsz);
				}
				// After pass 0, nvktx is stretched to the full control height and the clip is
				// cleared.
				axis.nvktx.Y = 0f;
				axis.nvktx.Height = oapch;
				oapkn.atqep(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
				// Pass 1 is skipped unless nvkty has positive width.
				if (!(axis.nvkty.Width > 0f))
				{
					return;
				}
				int gridSegmentIndex3 = axis.m_iGridSegmentIndex;
				if (gridSegmentIndex3 >= 0 && gridSegmentIndex3 < m_viewXY.nvjlv.SegmentCount)
				{
					ElvaRo.RenderingDefinitions.RectangleRD segmentClip3 = new ElvaRo.RenderingDefinitions.RectangleRD(axis.nvkty.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex3], axis.nvkty.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex3] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex3]);
					oapkn.atqep(segmentClip3);
				}
				else
				{
					oapkn.atqep(axis.nvkty);
				}
				if (bFromPaint || axis.nvkty.Width <= 0f)
				{
					qbuid(axis, 1, 2, axis.nvkuc.vumta, false, !bFromPaint);
				}
				else
				{
					qbuie(1, 2, bRenderIntensity, bNoSweeping, axisIndex, axis, axis.nvkuc.vumta);
				}
				axis.nvkty.Height = oapch;
				oapkn.atqep(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
				return;
			}
			axis.nvktx = qbucy(axis);
			int gridSegmentIndex4 = axis.m_iGridSegmentIndex;
			if (gridSegmentIndex4 >= 0 && gridSegmentIndex4 < m_viewXY.nvjlv.SegmentCount)
			{
				ElvaRo.RenderingDefinitions.RectangleRD segmentClip4 = new ElvaRo.RenderingDefinitions.RectangleRD(axis.nvktx.Left, m_viewXY.nvjlv.SegmentTops[gridSegmentIndex4], axis.nvktx.Width, m_viewXY.nvjlv.SegmentBottoms[gridSegmentIndex4] - m_viewXY.nvjlv.SegmentTops[gridSegmentIndex4]);
				oapkn.atqep(segmentClip4);
			}
			else
			{
				oapkn.atqep(axis.nvktx);
			}
			// Both sets of margin fields are saved before qbttx/qbttw and the pass, and restored
			// after it.
			if (axis.nvkuc.vumsz != null && 0 < axis.nvkuc.vumsz.Count)
			{
				int oldMarginLeft = oapjn;
				int oldMarginRight = oapjp;
				int oldViewMarginLeft = m_viewXY.m_iMarginLeft;
				int oldViewMarginRight = m_viewXY.m_iMarginRight;
				qbttx();
				qbttw();
				if (bFromPaint)
				{
					qbuid(axis, 0, 1, axis.nvkuc.vumsz, false, false);
				}
				else
				{
					qbuie(0, 1, bRenderIntensity, bNoSweeping, axisIndex, axis, axis.nvkuc.vumsz);
				}
				oapjn = oldMarginLeft;
				oapjp = oldMarginRight;
				m_viewXY.m_iMarginLeft = oldViewMarginLeft;
				m_viewXY.m_iMarginRight = oldViewMarginRight;
			}
		}
		/// <summary>
		/// Draws annotations for one pass of an axis, segment by segment. Only visible annotations
		/// whose m_bBehind and m_bRenderBehindAxes flags match the arguments are drawn. Annotations
		/// bound to an axis are drawn only for that axis, using its range. Unbound ones use the
		/// first X axis's range with no segment and are drawn in every segment iteration of every
		/// call.
		/// </summary>
		private void qbuid(ElvaRo.WinForms.Charting.Axes.AxisX axis, int pass, int passCount, List<global::tcxab> segments, bool bBehind, bool bBehindAxes)
		{
			if (segments == null || 0 >= segments.Count)
			{
				return;
			}
			int oldMarginLeft = oapjn;
			int oldMarginRight = oapjp;
			int oldViewMarginLeft = m_viewXY.m_iMarginLeft;
			int oldViewMarginRight = m_viewXY.m_iMarginRight;
			// The current clip is saved and restored after the loop.
			ElvaRo.RenderingDefinitions.RectangleRD savedClip = oapkn.atqeo();
			bool bSplitSegments = axis.ctlmg(pass);
			for (int i = 0; i < segments.Count; i++)
			{
				global::tcxab segment = segments[i];
				// Margins become the segment's left edge and its distance from the control's right
				// edge. Example: segment 100..500 in an 800-wide control gives 100 and 300.
				oapjn = (m_viewXY.m_iMarginLeft = (int)segment.esqoo.Left);
				oapjp = (m_viewXY.m_iMarginRight = (int)((float)oapci - segment.esqoo.Right));
				ElvaRo.RenderingDefinitions.RectangleRD graphArea;
				// Pass 0 records the segment index in nvktz, pass 1 in nvkua. When ctlmg(pass) is
				// true, the drawing area is the segment's horizontal extent with nvktx's vertical
				// extent.
				if (pass == 0)
				{
					axis.nvktz = i;
					graphArea = ((!bSplitSegments) ? axis.nvktx : new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.esqoo.X, (int)axis.nvktx.Y, (int)segment.esqoo.Width, (int)axis.nvktx.Height));
				}
				else
				{
					axis.nvkua = i;
					graphArea = ((!bSplitSegments) ? axis.nvkty : new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.esqoo.X, (int)axis.nvktx.Y, (int)segment.esqoo.Width, (int)axis.nvktx.Height));
				}
				// The segment handed to axis-bound annotations is the one returned by qbuct, not
				// the list entry.
				segment = qbuct(pass, axis, i);
				IList<ElvaRo.WinForms.Charting.Annotations.AnnotationXY> listAnnotations = m_viewXY.m_listAnnotations;
				if (listAnnotations == null)
				{
					continue;
				}
				foreach (ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation in listAnnotations)
				{
					if (annotation.m_bVisible && annotation.m_bBehind == bBehind && annotation.m_bRenderBehindAxes == bBehindAxes)
					{
						if (annotation.nvjfz != null)
						{
							if ((object)annotation.nvjfz == axis)
							{
								qbujs(annotation.nvjfz.m_dMinimum, annotation.nvjfz.m_dMaximum, pass, passCount, graphArea, annotation, segment);
							}
						}
						else
						{
							qbujs(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, pass, passCount, graphArea, annotation, null);
						}
					}
				}
			}
			oapjn = oldMarginLeft;
			oapjp = oldMarginRight;
			m_viewXY.m_iMarginLeft = oldViewMarginLeft;
			m_viewXY.m_iMarginRight = oldViewMarginRight;
			oapkn.atqep(savedClip);
		}
		/// <summary>
		/// Runs the content pass for every segment of one axis and restores both margin sets
		/// afterwards. Each segment's esqoj is passed to qbuif as both the minimum and the segment
		/// start, and esqok as the maximum. The clip is left to qbuif.
		/// </summary>
		private void qbuie(int pass, int passCount, bool bRenderIntensity, bool bNoSweeping, int axisIndex, ElvaRo.WinForms.Charting.Axes.AxisX axis, List<global::tcxab> segments)
		{
			if (segments == null || 0 >= segments.Count)
			{
				return;
			}
			int oldMarginLeft = oapjn;
			int oldMarginRight = oapjp;
			int oldViewMarginLeft = m_viewXY.m_iMarginLeft;
			int oldViewMarginRight = m_viewXY.m_iMarginRight;
			bool bSplitSegments = axis.ctlmg(pass);
			qbttw();
			qbttx();
			m_viewXY.rovpv();
			for (int i = 0; i < segments.Count; i++)
			{
				global::tcxab segment = segments[i];
				oapjn = (m_viewXY.m_iMarginLeft = (int)segment.esqoo.Left);
				oapjp = (m_viewXY.m_iMarginRight = (int)((float)oapci - segment.esqoo.Right));
				ElvaRo.RenderingDefinitions.RectangleRD graphArea;
				if (pass == 0)
				{
					axis.nvktz = i;
					graphArea = ((!bSplitSegments) ? axis.nvktx : new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.esqoo.X, (int)axis.nvktx.Y, (int)segment.esqoo.Width, (int)axis.nvktx.Height));
				}
				else
				{
					axis.nvkua = i;
					graphArea = ((!bSplitSegments) ? axis.nvkty : new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.esqoo.X, (int)axis.nvktx.Y, (int)segment.esqoo.Width, (int)axis.nvktx.Height));
				}
				qbuif(pass, passCount, bRenderIntensity, bNoSweeping, axisIndex, segment.esqoj, segment.esqok, segment.esqoj, graphArea, axis, i);
			}
			oapjn = oldMarginLeft;
			oapjp = oldMarginRight;
			m_viewXY.m_iMarginLeft = oldViewMarginLeft;
			m_viewXY.m_iMarginRight = oldViewMarginRight;
		}
		/// <summary>
		/// Draws one segment's content back to front. The order is behind annotations, back layers
		/// (jeayy), intensity, series, front layers (jeayz), items clipped to full height, then
		/// front annotations. The width and margins are saved and restored on both exits.
		/// </summary>
		private void qbuif(int pass, int passCount, bool bRenderIntensity, bool bNoSweeping, int axisIndex, double minimum, double maximum, double segmentStart, ElvaRo.RenderingDefinitions.RectangleRD graphArea, ElvaRo.WinForms.Charting.Axes.AxisX axis, int segmentIndex)
		{
			int oldWidth = oapci;
			int oldMarginLeft = oapjn;
			int oldMarginRight = oapjp;
			bool bSplitSegments = axis.ctlmg(pass);
			global::tcxab segment = qbuct(pass, axis, segmentIndex);
			// When any axis sweeps, qbujy runs first and the clip is reset to the graph area after
			// it.
			if (!bNoSweeping)
			{
				qbujy(axis, pass, passCount, minimum, maximum, axisIndex, segment);
				oapkn.atqep(graphArea);
			}
			qbuij(axis, minimum, maximum, pass, passCount, graphArea, bBehind: true, bBack: true, segment);
			// A graph area narrower than one pixel stops after the behind annotations.
			if (graphArea.Width < 1f)
			{
				oapci = oldWidth;
				oapjn = oldMarginLeft;
				oapjp = oldMarginRight;
				m_viewXY.m_iMarginLeft = oapjn;
				m_viewXY.m_iMarginRight = oapjp;
				return;
			}
			qbuij(axis, minimum, maximum, pass, passCount, graphArea, bBehind: false, bBack: true, segment);
			if (_featureNumbers[1] > 0)
			{
				oapkn.atqep(graphArea);
				qbuiy(axis, minimum, maximum, bBack: true, pass);
				oapkn.atqep(graphArea);
				qbukc(axis, global::tcwxu.jeayy, minimum, maximum, pass, graphArea);
				qbugt(bShareGraphArea: false, axis, global::tcwxu.jeayy, minimum, maximum, pass, graphArea, segmentIndex);
				qbujq(axis, global::tcwxu.jeayy, pass, graphArea);
				qbukf(axis, minimum, maximum, pass, graphArea, bBack: true, bSplitSegments);
				// The condition holds only for single-pass drawing, since pass 1 occurs only when
				// passCount is 2.
				if (pass != 1 && passCount != 2)
				{
					qbujm(axis, graphArea, segment);
				}
			}
			oapkn.atqep(graphArea);
			if (bRenderIntensity)
			{
				if (_featureNumbers[1] > 0)
				{
					// Intensity is drawn here only when bRenderIntensity is true. Otherwise it was
					// drawn per axis in the main routine.
					qbulu(axis, minimum, maximum, pass, segmentStart, passCount, bSplitSegments);
				}
				if (_featureNumbers[2] > 0)
				{
					qbuir(axis);
				}
				if (pass != 1 && passCount != 2)
				{
					oapkn.atqep(graphArea);
				}
			}
			if (_featureNumbers[1] > 0)
			{
				qbujh(axis, minimum, maximum, pass, segmentStart, passCount, false);
				qbujc(axis, minimum, maximum, pass, segmentStart, passCount, bBack: true);
				qbujd(axis, minimum, maximum, pass, segmentStart, passCount);
				// Runs qbuje three times, once for each list the tcwxo helpers build from the
				// sample data block, lite line and lite freeform line series.
				qbuje(global::tcwxo.hqdoz(m_viewXY.m_listSampleDataBlockSeries), axis, minimum, maximum, pass, passCount);
				qbuje(global::tcwxo.hqdpa(m_viewXY.m_listLiteLineSeries), axis, minimum, maximum, pass, passCount);
				qbuje(global::tcwxo.hqdpb(m_viewXY.m_listLiteFreeformLineSeries), axis, minimum, maximum, pass, passCount);
				qbucw(axis, minimum, maximum, pass, passCount, true);
				qbujc(axis, minimum, maximum, pass, segmentStart, passCount, bBack: false);
				qbukf(axis, minimum, maximum, pass, graphArea, bBack: false, bSplitSegments);
				qbujq(axis, global::tcwxu.jeayz, pass, graphArea);
				// This clip keeps the graph area's horizontal extent but spans the whole control
				// height, for the qbuiz and qbuiy calls below.
				ElvaRo.RenderingDefinitions.RectangleRD fullHeightClip = new ElvaRo.RenderingDefinitions.RectangleRD(graphArea.X, 0f, graphArea.Width, oapch);
				oapkn.atqep(graphArea);
				qbugt(bShareGraphArea: false, axis, global::tcwxu.jeayz, minimum, maximum, pass, graphArea, segmentIndex);
				qbukc(axis, global::tcwxu.jeayz, minimum, maximum, pass, graphArea);
				foreach (global::tcwui item in m_viewXY.nvjlo)
				{
					qbuke(graphArea, item);
				}
				oapkn.atqep(fullHeightClip);
				qbuiz(axis, minimum, maximum, pass);
				oapkn.atqep(fullHeightClip);
				qbuiy(axis, minimum, maximum, bBack: false, pass);
				qbuij(axis, minimum, maximum, pass, passCount, graphArea, bBehind: true, bBack: false, segment);
			}
			// The clip is cleared on the normal exit, and the saved width and margins are copied
			// back to both margin sets.
			oapkn.atqep(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
			oapci = oldWidth;
			oapjn = oldMarginLeft;
			oapjp = oldMarginRight;
			m_viewXY.m_iMarginLeft = oapjn;
			m_viewXY.m_iMarginRight = oapjp;
		}
	}
}
