/*
 * Draws the line series tied to one X axis, either straight to the current render target or, when
 * enhanced anti-aliasing applies, into an off-screen target of mturc by mturb pixels that is then
 * copied back through a blur effect as a textured quad. mtvre picks the series and the path. mtvri
 * clips and draws each series' error bars, line geometry and points, and mtvrj with mtvrf loads a
 * value-range palette into shader parameters for multicolour lines. The off-screen target index is
 * kept in mtusa between calls and rebuilt when muefx rejects it for the current size. mtvrd, mtvrg
 * and mtvrh only forward each series in a list to a per-series method.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingDefinitions;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LanneRen : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
        /// <summary>
        /// Returns without drawing when m_rd is null, when rangeIndex is not 0 or 1, or when no
        /// series qualify. rangeIndex 1 takes the axis range mudcq and 0 takes mudcp, matching the
        /// choice made in mtvri.
        /// </summary>
        private void mtvre(Axes.AxisX axisX, double minValue, double maxValue, int rangeIndex, int stage)
        {
            if (m_rd == null)
            {
                return;
            }
            if (rangeIndex < 0 || rangeIndex > 1)
            {
                return;
            }
            IList<PointLineSeriesBase> lineSeriesOfAxisX = m_viewXY.GetLineSeriesOfAxisX(axisX);
            if (lineSeriesOfAxisX.Count < 1)
            {
                return;
            }
            List<PointLineSeriesBase> lineSeriesBases = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase pointLineSeriesBase in lineSeriesOfAxisX)
            {
                // A series qualifies if it is visible and muejz() is true, or if mtvrc accepts it
                // regardless of visibility. muegn still runs on every series of the axis, whether
                // it qualifies or not.
                if (pointLineSeriesBase.m_bVisible && pointLineSeriesBase.muejz() || this.mtvrc(pointLineSeriesBase))
                {
                    lineSeriesBases.Add(pointLineSeriesBase);
                }
                pointLineSeriesBase?.muegn(m_viewXY);
            }
            if (lineSeriesBases.Count < 1)
            {
                return;
            }
            // The direct path is taken for Off, or for IfNotSupportedByHardware when mudux() is
            // true. Every other setting goes through the off-screen target and blur.
            if (this.m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.Off ||
                  (this.m_renderOptions.m_renderOptionsViewXY.m_enhancedAA == EnhancedAntiAliasing.IfNotSupportedByHardware && this.m_rd.mudux()))
            {
                this.mtvri(lineSeriesBases, rangeIndex, axisX, minValue, maxValue, false, stage, -1);
            }
            else
            {
                int width = this.mturc;
                int height = this.mturb;
                // The current target is remembered so it can be put back after off-screen drawing,
                // on both the blur path and the fallback path.
                int previousTarget = this.m_rd.mudzi();
                // An existing target in mtusa is kept only if muefx accepts it for this width and
                // height. Otherwise it is handed to jjkrh.mttkn by ref, and if mtusa is then
                // negative, mudyl creates a new one.
                if (0 <= this.mtusa && !this.m_rd.muefx(this.mtusa, width, height))
                {
                    jjkrh.mttkn(this, ref mtusa);
                }
                if (mtusa < 0)
                {
                    this.mtusa = this.m_rd.mudyl(width, height);
                }
                this.m_rd.mtrqk(0, ref mtusa, false);
                // The target is cleared with alpha 0, so pixels that no series covers stay
                // transparent. Only the colour channels depend on the graph fill.
                if (this.m_viewXY.m_fillGraph != null)
                {
                    ColorRD color = ColorRD.FromArgb(0, this.m_viewXY.m_fillGraph.mtsnw);
                    this.m_rd.mtsre(color, 0f, 0);
                }
                else
                {
                    this.m_rd.mtsre(ColorRD.White, 0f, 0);
                }
                this.mtvri(lineSeriesBases, rangeIndex, axisX, minValue, maxValue, false, stage, -1);
                // The clip in force is saved here and restored at the end of both the blur path
                // and the fallback path.
                RectangleRD rectangleRD = this.m_rd.mttdu();
                if (rangeIndex == 1)
                {
                    this.m_rd.mttdv(axisX.mudcq);
                }
                else
                {
                    this.m_rd.mttdv(axisX.mudcp);
                }
                this.m_rd.mudvj(this.m_rd.mudvl(EffectFlags.BlurEffect, null));
                // If the blur effect could not be made current, previousTarget and the saved clip
                // are restored and the series are drawn straight to it.
                if (!this.m_rd.muebe())
                {
                    this.m_rd.mtrqk(0, ref previousTarget, true);
                    this.m_rd.mttdv(rectangleRD);
                    this.mtvri(lineSeriesBases, rangeIndex, axisX, minValue, maxValue, false, stage, -1);
                    this.m_rd.mtten(false);
                    return;
                }
                this.m_rd.mtrqk(0, ref previousTarget, true);
                previousTarget = -1;
                this.m_rd.mudvq("vsQuad");
                this.m_rd.mudvm();
                // Each parameter is the reciprocal of the size minus one: width 801 gives 1/800 =
                // 0.00125 for vsTextureSize, and height 401 gives 0.0025 for vsTextureSizeX1.
                this.m_rd.mudvr("vsTextureSize", 1f / (float)(width - 1));
                this.m_rd.mudvr("vsTextureSizeX1", 1f / (float)(height - 1));
                this.m_rd.mudvs();
                this.m_rd.mudvo(0);
                // When mtuuy is 9 the texture is copied one pixel short in each direction, so an
                // 800 by 400 target is drawn as 799 by 399. Otherwise it is drawn at full size.
                if (this.mtuuy == 9)
                {
                    this.m_rd.mtqhs(this.mtusa, 0, 0, width - 1, height - 1);
                }
                else
                {
                    this.m_rd.mtqhs(this.mtusa, 0, 0, width, height);
                }
                this.m_rd.mudvp();
                this.m_rd.mudvn();
                this.m_rd.mttdv(rectangleRD);
            }
            // Both paths end by passing false to mtten; the fallback does the same itself before
            // it returns early.
            this.m_rd.mtten(false);
        }
        /// <summary>
        /// Writes each palette step as indexed shader parameters whose names are built from the
        /// index. Step 2, for example, sets "fArraySegHeights2[0]" and "aColorArraySegs2[0]".
        /// </summary>
        private void mtvrf(Axes.AxisY axisY, ValueRangePalette palette, bool halfTransparent)
        {
            // The cached steps in mtxec are rebuilt whenever their count differs from the step
            // list, with a null list counting as 0.
            if (palette.mtxec.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
            {
                palette.mtxeh();
            }
            int count = palette.mtxec.Count;
            for (int i = 0; i < count; i++)
            {
                string text = i.ToString();
                // Segment heights are the step maximum values converted by axisY.mtyav, so they
                // follow that axis' scale.
                float value = axisY.mtyav(palette.mtxec[i].m_dMaxValue);
                string name = "fArraySegHeights" + text + "[0]";
                this.m_rd.mudvr(name, value);
                ColorRD color = palette.mtxec[i].mtsnw;
                if (halfTransparent)
                {
                    // Alpha is halved with integer division, so 255 becomes 127 and 1 becomes 0.
                    // The colour channels stay unchanged.
                    color = ColorRD.FromArgb((int)color.A / 2, (int)color.R, (int)color.G, (int)color.B);
                }
                this.m_rd.mudvr<RawColor4>("aColorArraySegs" + text + "[0]", jjkop.mtsua(color));
            }
            // iSegCount is set to the number of entries written above.
            this.m_rd.mudvr("iSegCount", count);
        }
        /// <summary>
        /// Forwards each series to mtvrk. Note that value moves behind minValue and maxValue in the
        /// forwarded argument order. An empty list returns at once.
        /// </summary>
        private void mtvrd(List<PointLineSeriesBase> seriesList, int stage, double value, int rangeIndex, double minValue, double maxValue,
                           bool flag)
        {
            int num = seriesList.Count;
            if (num == 0)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                this.mtvrk(seriesList[i], rangeIndex, minValue, maxValue, value, stage, flag);
            }
        }
        /// <summary>
        /// Forwards each high-low series to mtvrn, with value again placed after the range bounds.
        /// </summary>
        private void mtvrg(IList<HighLowSeriesBase> seriesList, int stage, double value, int rangeIndex, double minValue, double maxValue)
        {
            int num = seriesList.Count;
            if (num == 0)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                this.mtvrn(seriesList[i], rangeIndex, minValue, maxValue, value, stage);
            }
        }
        /// <summary>
        /// Forwards each stock series to mtvrl together with the axis. The argument order is
        /// reordered in the same way as in the two methods above.
        /// </summary>
        private void mtvrh(IList<StockSeries> seriesList, int stage, double value, int rangeIndex, Axes.AxisX axisX, double minValue, double maxValue)
        {
            int num = seriesList.Count;
            if (num == 0)
            {
                return;
            }
            for (int i = 0; i < num; i++)
            {
                this.mtvrl(seriesList[i], rangeIndex, axisX, minValue, maxValue, value, stage);
            }
        }
        /// <summary>
        /// Draws the given series in list order, each clipped to its axis range and segment. If the
        /// multicolour effect cannot be made current, it returns before drawing anything.
        /// includeHidden lets series with m_bVisible false through.
        /// </summary>
        private void mtvri(List<PointLineSeriesBase> seriesList, int rangeIndex, Axes.AxisX axisX, double minValue, double maxValue, bool includeHidden, int stage, int reserved = -1)
		{
			RectangleRD graphCurrentRangeForAxis;
			if (rangeIndex == 0)
			{
				graphCurrentRangeForAxis = axisX.mudcp;
			}
			else
			{
				graphCurrentRangeForAxis = axisX.mudcq;
			}
			int maxStepCount = 0;
			bool usePalette = false;
            YAxesLayout yaxesLayout;
			// The first pass refreshes every palette cache, finds the largest step count to size
			// the multicolour effect, and sets usePalette if any series uses a palette with steps.
			foreach (PointLineSeriesBase paletteSeries in seriesList)
			{
				int stepCount = (paletteSeries.m_palette.m_listSteps != null) ? paletteSeries.m_palette.m_listSteps.Count : 0;
				if (paletteSeries.m_palette.mtxec == null || stepCount != paletteSeries.m_palette.mtxec.Count)
				{
					paletteSeries.m_palette.mtxeh();
				}
                if (maxStepCount < paletteSeries.m_palette.mtxec.Count)
                {
                    maxStepCount = paletteSeries.m_palette.mtxec.Count;
                }
                usePalette |= (paletteSeries.m_bUsePalette && paletteSeries.m_palette != null && stepCount > 0);
			}
			if (usePalette)
			{
				// The effect is created for the largest step count in the list. For example,
				// palettes with 3 and 5 steps give an effect sized 5.
				m_rd.mudvj(m_rd.mudvl(EffectFlags.MultiColorLineEffect, new int[]{maxStepCount}));
				if (!m_rd.muebe())
				{
					return;
				}
				m_rd.mudvq("vsMulti");
			}
			// Layered is the default when the view has no axis layout.
			yaxesLayout = YAxesLayout.Layered;
			if (m_viewXY.m_axisLayout != null)
			{
				yaxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			m_rd.mtten(!m_rd.mttem());
			foreach (PointLineSeriesBase series in seriesList)
			{
				if (series.m_bVisible | includeHidden)
				{
					// A series with a negative axis index is skipped silently. Failing mtybr or
					// mtybs, in contrast, throws a ChartException.
					if (series.m_iAssignXAxisIndex >= 0 && series.m_iAssignYAxisIndex >= 0)
					{
						if (!series.muant(m_viewXY))
						{
							series.muegn(m_viewXY);
						}
						if (!m_viewXY.mtybr(series))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "mudwtz==null", false);
						}
						if (!m_viewXY.mtybs(series))
						{
							throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "mudwuo==null", false);
						}
						Axes.AxisY axisY = series.mtwmw;
						// When mtwmw is null the Y axis is looked up by the assigned index, and an
						// index past the end of m_listYAxes skips the series.
						if (axisY == null)
						{
							int yAxisCount = (m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0;
							if (series.m_iAssignYAxisIndex >= yAxisCount)
							{
								continue;
							}
							axisY = m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
						}
						// Only series with a non-null mtwmv and muajw false are drawn in this
						// pass.
						if (series.mtwmv != null && !series.muajw)
						{
							// usePalette is recomputed per series. A series without palette steps
							// therefore gets no palette parameters and no mudvm, even when the
							// effect was set up for the list.
							usePalette = (series.m_bUsePalette && series.m_palette != null && ((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0);
							if (usePalette)
							{
								mtvrj(axisY, series.m_palette);
								m_rd.mudvm();
							}
							m_rd.mtten(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
							RectangleRD clipBounds = graphCurrentRangeForAxis;
							float segmentTop;
							float segmentHeight;
							axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
							// The vertical clip is limited to the axis segment only for Stacked or
							// Segmented layouts. The horizontal extent comes from mtxxn, or from
							// the X segment when the border is rendered behind the series. mtsnm
							// is then applied with the current clip bounds.
							if (series.m_bLimitYToStackSegment && (yaxesLayout == YAxesLayout.Stacked || yaxesLayout == YAxesLayout.Segmented))
							{
								RectangleRD rectangleRD = default(RectangleRD);
								if (!m_viewXY.Border.m_RenderBehindSeries)
								{
									rectangleRD = new RectangleRD(m_viewXY.mtxxn.Left, segmentTop, m_viewXY.mtxxn.Width, segmentHeight);
								}
								else
								{
									jjkut stackSegment = axisX.mudcu.mtwxz[axisX.mudcr];
									rectangleRD = new RectangleRD(stackSegment.mtwyo.X, segmentTop, stackSegment.mtwyo.Width, segmentHeight);
								}
								rectangleRD.mtsnm(clipBounds);
								clipBounds = rectangleRD;
							}
							// Over a scale break the segment is widened by the break gap. For
							// example, width 200 with gap 10 becomes 210, and on a reversed axis X
							// also moves from 100 to 90, so the extra room lies on the left.
							if (rangeIndex == 0)
							{
								int count = axisX.mudcu.mtwxz.Count;
								if (0 <= axisX.mudcr && axisX.mudcr < count)
								{
									jjkut segment = axisX.mudcu.mtwxz[axisX.mudcr];
									RectangleRD segmentBounds = segment.mtwyo;
									if (series.m_bContinuousOverScaleBreak && 0 <= segment.mtwyn)
									{
										float gap = (float)axisX.muddg[segment.mtwyn].m_dGap;
										segmentBounds.Width += gap;
										if (axisX.m_bReversed)
										{
											segmentBounds.X -= gap;
										}
									}
									segmentBounds.mtsnm(clipBounds);
									clipBounds = segmentBounds;
								}
							}
							// With no width nothing is drawn, but mudvn still runs so that the
							// earlier mudvm is matched.
							if (clipBounds.Width <= 0f)
							{
								if (usePalette)
								{
									m_rd.mudvn();
								}
							}
							else
							{
								m_rd.mttdv(clipBounds);
								// The clip geometry from mtvoc is applied and then released right
								// away through mttrk. The matching mttdk after the points is
								// guarded by the same test.
								if (series.m_aClipAreas != null && 0 < series.m_aClipAreas.Count)
								{
									m_rd.mttdh(mtuuc, 0);
									m_rd.mttdg(mtuyl);
									jjksk clipGeometry = mtvoc(series, minValue, maxValue, segmentTop, segmentHeight);
									m_rd.mtteq(clipGeometry);
									jjksk.mttrk(ref clipGeometry);
								}
								else
								{
									series.muanm = null;
								}
								// Error bars are drawn before the line and points, so those paint
								// over them.
								bool showErrorBars = false;
								if (series is PointLineSeries)
								{
									PointLineSeries pointLineSeries = series as PointLineSeries;
									showErrorBars = (pointLineSeries.m_errorBarSettings.m_bShowXError || pointLineSeries.m_errorBarSettings.m_bShowYError);
								}
								else if (series is FreeformPointLineSeries)
								{
									FreeformPointLineSeries freeformPointLineSeries = series as FreeformPointLineSeries;
									showErrorBars = (freeformPointLineSeries.m_errorBarSettings.m_bShowXError || freeformPointLineSeries.m_errorBarSettings.m_bShowYError);
								}
								if (usePalette)
								{
									m_rd.mudvo(0);
								}
								if (showErrorBars)
								{
									mtvrz(series, rangeIndex, 0f, false);
								}
								m_rd.mtter(jjklw.mtscf, true);
								m_rd.mtter(jjklw.mtsel, series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
								// bufferIndex selects which entry of muajx and muakb is used. Only
								// the first geometry in each list is drawn.
								int bufferIndex = series.mtzzx();
								if ((series.m_bVisible | includeHidden) && series.m_bLineVisible)
								{
									if (rangeIndex == 0)
									{
										// In Scrolling mode the geometry is drawn directly.
										// Otherwise it goes through mtqij with muacv when muakk is
										// set.
										if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
										{
											if (series.muajx[bufferIndex].mtwzb.Count > 0)
											{
												m_rd.mttde(series.muajx[bufferIndex].mtwzb[0]);
											}
										}
										else
										{
											jjksk lineGeometry = null;
											if (series.muajx[bufferIndex].mtwzb.Count > 0)
											{
												lineGeometry = series.muajx[bufferIndex].mtwzb[0];
											}
											if (lineGeometry != null)
											{
												if (series.muakk != null)
												{
													m_rd.mtqij(series.muakk, lineGeometry, series.muacv);
												}
												else
												{
													m_rd.mttde(lineGeometry);
												}
											}
										}
									}
									else if (series.muajy.Count > 0)
									{
										m_rd.mttde(series.muajy[0]);
									}
								}
								// The palette effect is closed before the points, so point markers
								// are drawn without the multicolour parameters.
								if (usePalette)
								{
									m_rd.mudvp();
									m_rd.mudvn();
								}
								if ((series.m_bVisible | includeHidden) && series.m_bPointsVisible)
								{
									// A non-negative muaki draws that bitmap over the area mtsnm
									// gives for the axis range and mtxxn. muakj records its
									// top-left corner, and mtutr is set to the negation of mtrqc.
									if (0 <= series.muaki)
									{
										RectangleRD pointArea = (rangeIndex == 0) ? RectangleRD.mtsnm(axisX.mudcp, m_viewXY.mtxxn) : RectangleRD.mtsnm(axisX.mudcq, m_viewXY.mtxxn);
										series.muakj = new PointFloat(pointArea.X, pointArea.Y);
										mtutr = !m_rd.mtrqc(series.muaki);
										if (this.mtuuy == 9) {
											m_rd.mtqhs(series.muaki, (int)pointArea.Left, (int)pointArea.Top, (int)pointArea.Width, (int)pointArea.Height);
										}
										else {
											// Outside mtuuy 9 the bitmap gets one extra pixel each
											// way, so 500 by 300 is drawn as 501 by 301.
											m_rd.mtqhs(series.muaki, (int)pointArea.Left, (int)pointArea.Top, (int)pointArea.Width + 1, (int)pointArea.Height + 1);
										}
									}
									else
									{
										m_rd.mtten(series.m_pointStyle.m_bAntialiasing);
										if (rangeIndex == 0)
										{
											if (series.muakb[bufferIndex].mtwzb.Count > 0)
											{
												m_rd.mttde(series.muakb[bufferIndex].mtwzb[0]);
											}
										}
										else if (series.muakc.Count > 0)
										{
											m_rd.mttde(series.muakc[0]);
										}
									}
								}
								// mtvsu runs for every series that reached drawing, after its line
								// and points.
								mtvsu(minValue, maxValue, series, rangeIndex, stage);
								if (series.m_aClipAreas != null && 0 < series.m_aClipAreas.Count)
								{
									m_rd.mttdk();
								}
							}
						}
					}
				}
			}
		}
        /// <summary>
        /// Chooses the gradient kind. A linear axis uses Blend for gradient palettes and Hard
        /// otherwise; any other scale uses LogBlend or Hard. A reversed axis takes the Down variant
        /// instead of Up.
        /// </summary>
        private void mtvrj(Axes.AxisY axisY, ValueRangePalette palette)
        {
            BackgroundType backgroundType = BackgroundType.Gradient_Vertical_Up_Blend;
            if (axisY.m_scaleType == AxisScale.Linear)
            {
                if (palette.m_type == PaletteType.Gradient)
                {
                    backgroundType = (axisY.m_bReversed ? BackgroundType.Gradient_Vertical_Down_Blend : BackgroundType.Gradient_Vertical_Up_Blend);
                }
                else
                {
                    backgroundType = (axisY.m_bReversed ? BackgroundType.Gradient_Vertical_Down_Hard : BackgroundType.Gradient_Vertical_Up_Hard);
                }
            }
            else if (palette.m_type == PaletteType.Gradient)
            {
                backgroundType = (axisY.m_bReversed ? BackgroundType.Gradient_Vertical_Down_LogBlend : BackgroundType.Gradient_Vertical_Up_LogBlend);
            }
            else
            {
                backgroundType =
                    (axisY.m_bReversed ? BackgroundType.Gradient_Vertical_Down_Hard : BackgroundType.Gradient_Vertical_Up_Hard);
            }
            // A palette without steps returns before any parameter is written, although mtvri
            // still calls mudvm afterwards.
            if (palette.mtxec.Count < 1)
            {
                return;
            }
            this.mtvrf(axisY, palette, false);
            m_rd.mudvr("iBackGradient", (int)backgroundType);
            // The range runs from the palette minimum to the last step's maximum, both through
            // mtyav. Steps ending at 10, 50 and 100 with minimum 0 span 0 to 100 before
            // conversion.
            m_rd.mudvr("fBackGradientMin", axisY.mtyav(palette.m_dMinValue));
            m_rd.mudvr("fBackGradientMax", axisY.mtyav(palette.mtxec[palette.mtxec.Count - 1].m_dMaxValue));
            m_rd.mudvs();
        }
    }
}
