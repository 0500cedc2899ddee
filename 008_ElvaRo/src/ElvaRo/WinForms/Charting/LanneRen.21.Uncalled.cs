// Uncalled members of LanneRen.21.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (ibjbf, the engine calls qodpd/qodpe, cfdul, thaxy).
using ElvaRo.Common;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvaRo.RenderingEngines.Gdi;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
		/// <summary>
		/// Render a digital lines belonging to an axis.
		/// </summary>
		/// <param name="xAxis">Axis (X) </param>
		/// <param name="minimum">Min value.</param>
		/// <param name="maximum">Max value.</param>
		/// <param name="iType">Type.</param>
		/// <param name="iIndex">Index.</param>
		/// <param name="bSecondary">Render with the secondary rendering context.</param>
		private void ibitr(AxisX xAxis, double minimum, double maximum, int iType, int iIndex, bool bSecondary = false)
		{
			if (m_viewXY.m_listDigitalLineSeries == null) {
				return;
			}
			int seriesOnAxisCount = 0;
			for (int i = 0; i < m_viewXY.m_listDigitalLineSeries.Count; i++) {
				if (m_viewXY.m_listDigitalLineSeries[i].natkp == xAxis) {
					seriesOnAxisCount++;
				}
			}
			// Returns early when no digital line series belongs to this axis, so no renderer state
			// is changed.
			if (seriesOnAxisCount == 0) {
				return;
			}
			bool bUsesVisibilityConnect = false;
			if (!m_viewXY.UpdateXYSeries<BlockSeriesBase>(minimum, maximum, (!bSecondary) ? ((IDisposable)m_rd) : ((IDisposable)lmtlq), iType, iIndex, ChartExtensions.DigitalLineToBlockSeries(m_viewXY.m_listDigitalLineSeries), out bUsesVisibilityConnect, out _)) {
				return;
			}
			RectangleRD clippingBounds = xAxis.navbu.oqoit;
			if (iType == 0) {
				clippingBounds.Intersect(xAxis.navbl);
			} else {
				clippingBounds.Intersect(xAxis.navbm);
			}
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null) {
				yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			if (bSecondary) {
				lmtlq.dyclz(bVisibilityConnect: true);
			} else {
				m_rd.EnableAntiAlias(bVisibilityConnect: true);
			}
			int count = m_viewXY.m_listDigitalLineSeries.Count;
			// The per-series preparation may run in parallel; drawing below always runs
			// sequentially on this thread.
			if (m_viewXY.m_bUseMultithreadingForBlockSeries && 0 < count) {
				Parallel.For(0, count, SM.DefaultParallelOptions, delegate(int i) {
					DigitalLineSeries digitalLineSeries = m_viewXY.m_listDigitalLineSeries[i];
					if (digitalLineSeries.m_bVisible && digitalLineSeries.m_iAssignXAxisIndex >= 0 && digitalLineSeries.m_iAssignYAxisIndex >= 0 && digitalLineSeries.natkq != null && digitalLineSeries.natkp != null && digitalLineSeries.natkp == xAxis) {
						digitalLineSeries.RefreshRenderingData(minimum, maximum, iType, iIndex);
					}
				});
			} else {
				for (int j = 0; j < count; j++) {
					DigitalLineSeries digitalLineSeries = m_viewXY.m_listDigitalLineSeries[j];
					if (digitalLineSeries.m_bVisible && digitalLineSeries.m_iAssignXAxisIndex >= 0 && digitalLineSeries.m_iAssignYAxisIndex >= 0 && digitalLineSeries.natkq != null && digitalLineSeries.natkp != null && digitalLineSeries.natkp == xAxis) {
						digitalLineSeries.RefreshRenderingData(minimum, maximum, iType, iIndex);
					}
				}
			}
			if (!bSecondary) {
				m_rd.qodpd();
			}
			List<double[,]> dataList = new List<double[,]>(count);
			List<ColorRD> colorList = new List<ColorRD>(count);
			List<double[]> parameterList = new List<double[]>(count);
			List<RectType[]> pointList = new List<RectType[]>(count);
			List<RectangleRD> boundsList = new List<RectangleRD>(count);
			List<DrawData> clipList = new List<DrawData>(count);
			bool bSeparateClip = bSecondary && !(m_dcGDI.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG);
			int seriesIndex = -1;
			// When Z-ordering is on, series are drawn in ascending ZIndex order from a sorted
			// copy; seriesIndex counts positions in that drawing order, not in the source list.
			foreach (DigitalLineSeries series in m_viewXY.m_bApplyZIndex ? m_viewXY.m_listDigitalLineSeries.OrderBy((DigitalLineSeries s) => s.ZIndex).ToList() : m_viewXY.m_listDigitalLineSeries) {
				seriesIndex++;
				if (!series.m_bVisible || series.m_iAssignXAxisIndex < 0 || series.m_iAssignYAxisIndex < 0) {
					continue;
				}
				AxisY yAxis = series.natkq;
				if (yAxis == null || series.natkp == null || series.natkp != xAxis) {
					continue;
				}
				bool bHasData = series.inhwj(minimum, maximum);
				// A series is skipped only when it has no points (naubo below one) and nothing in
				// the visible range.
				if (series.naubo < 1 && !bHasData) {
					continue;
				}
				Lcal segment = xAxis.navbq.yxkhn[xAxis.navbn];
				RectangleRD segmentBounds = segment.oqoit;
				int segmentCount = xAxis.navbq.yxkhn.Count;
				// The segment is fetched by navbn before this range check, so navbn must already
				// be a valid segment index.
				if (0 <= xAxis.navbn && xAxis.navbn < segmentCount) {
					segmentBounds.Intersect(clippingBounds);
				}
				yAxis.GetGraphSegmentTopAndHeight(out var fTop, out var fHeight);
				RectangleRD seriesBounds = CreateClipRectForBlockSeries(xAxis, iType, clippingBounds, yAxesLayout, series, segment, segmentCount, fTop, fHeight);
				if (seriesBounds.Width <= 0f) {
					continue;
				}
				// In visibility-connect mode each series is flushed on its own with its own clip
				// rectangle and clip area; otherwise all series are collected and drawn in one
				// batch after the loop.
				if (bUsesVisibilityConnect) {
					if (bSecondary) {
						lmtlq.dycla(seriesBounds);
					} else {
						m_rd.SetClipRect(seriesBounds);
					}
				}
				boundsList.Add(seriesBounds);
				if (bUsesVisibilityConnect && bSeparateClip) {
					lmtlq.dycla(seriesBounds);
				}
				DrawData clipArea = null;
				if (series.m_aClipAreas != null) {
					clipArea = ((!bSecondary) ? ibitv(series, minimum, maximum, fTop, fHeight) : ibjbf(series, minimum, maximum, fTop, fHeight));
					if (bUsesVisibilityConnect) {
						if (bSecondary) {
							lmtlq.dycmc(lmtfs);
							lmtlq.dycka(m_ddFillChartStencilGDI);
							lmtlq.dyckf(clipArea as DrawDataGdi);
							lmtlq.dycke();
							object clipObject = clipArea;
							DrawData.cfdul(ref clipObject);
						} else {
							m_rd.ClearStencil(lmtfs, 0);
							m_rd.DrawDataAsStencil(lmtke);
							m_rd.ClearDataFromStencil(clipArea);
						}
						// The clip area was already handed to the renderer above, so the local
						// reference is released right after use.
						DrawData.DisposeAndNull(ref clipArea);
					}
				} else {
					series.naukf = null;
				}
				clipList.Add(clipArea);
				// In secondary mode without separate clipping, the series bounds are set as the
				// clip again after the clip area setup.
				if (bSecondary && bUsesVisibilityConnect && !bSeparateClip) {
					lmtlq.dycla(seriesBounds);
				}
				ColorRD vfPaletteColor = series.natja;
				double dLineWidth = series.m_dLineWidth;
				if (series.IsHighlighted()) {
					if (series.m_mouseHighlight == Highlight.Blink) {
						series.natjj = true;
						lmtcq++;
						vfPaletteColor = lmtcd;
					} else {
						vfPaletteColor = series.thaxx;
					}
					// Highlighted series are drawn two units wider than their normal line width.
					dLineWidth += 2.0;
				}
				// The nine values must keep this order, since the renderer reads them by position.
				parameterList.Add(new double[9]
				{
					minimum,
					series.nauce,
					series.naubu,
					series.natkq.m_dMinimum - series.m_dOffset,
					series.naucf,
					series.naubv,
					series.nauay,
					series.naubo,
					dLineWidth
				});
				dataList.Add(series.naubk);
				pointList.Add(series.thaxy);
				colorList.Add(vfPaletteColor);
				if (bUsesVisibilityConnect) {
					if (bSecondary) {
						lmtlq.dycmg(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, m_ddFillChartStencilGDI, ref m_viewXY.natqn, bSeparateClip, seriesIndex);
						lmtlq.dycla(clippingBounds);
						lmtlq.dyclz(bVisibilityConnect: false);
						if (series.m_aClipAreas != null) {
							lmtlq.dyckg();
						}
					} else {
						m_rd.qodpe(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, lmtke, ref m_viewXY.natqn, seriesIndex);
						m_rd.SetClipRect(clippingBounds);
						m_rd.EnableAntiAlias(bVisibilityConnect: false);
						if (series.m_aClipAreas != null) {
							m_rd.DisableLights();
						}
					}
					if (bSecondary) {
						DrawSeriesEventMarkers(minimum, maximum, series, iType);
					} else {
						DrawSeriesEventMarkers(minimum, maximum, series, iType, iIndex);
					}
					// Clearing after each flush makes every per-series draw call see exactly one
					// entry in each list.
					dataList.Clear();
					colorList.Clear();
					parameterList.Clear();
					pointList.Clear();
					boundsList.Clear();
					clipList.Clear();
				}
			}
			// Batch mode: every collected series is drawn in one call, and -1 marks that no single
			// series index applies.
			if (!bUsesVisibilityConnect) {
				if (bSecondary) {
					lmtlq.dycmg(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, m_ddFillChartStencilGDI, ref m_viewXY.natqn, bSeparateClip, -1);
				} else {
					m_rd.qodpe(dataList, colorList, parameterList, pointList, boundsList, clipList, lmtfs, lmtke, ref m_viewXY.natqn, -1);
				}
			}
			// Resets the clip and turns visibility-connect off so later drawing is not restricted
			// by the last series' bounds.
			if (bSecondary) {
				lmtlq.dycla(RectangleRD.Empty);
				lmtlq.dyclz(bVisibilityConnect: false);
			} else {
				m_rd.SetClipRect(RectangleRD.Empty);
				m_rd.EnableAntiAlias(bVisibilityConnect: false);
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
			}
		}

    }
}
