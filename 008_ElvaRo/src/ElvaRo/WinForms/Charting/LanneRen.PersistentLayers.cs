/*
 * Draws the chart's persistent series layers, error bars and stock series through the renderer
 * m_rd, using the lmtct × lmtcs size for render targets, blur steps and draw extents. For
 * intensity layers, ibixo blends the current texture into a second render target through the
 * encode effect and then swaps the two indices, so the layer keeps alternating between a pair of
 * targets. DrawPersistentLineSeriesLayers passes one palette step count, taken over all intensity
 * layers in m_viewXY.natre, to DrawPersistentLayer for each layer of an axis. DrawPersistentLayer
 * can refill a texture from the layer's m_memCanvas, decode it through the palette and blur it.
 * CreateErrorBarDrawData appends per-pass error-bar geometry to lists on the series, and
 * DrawErrorBars merges and draws those same lists. DrawStockSeriesOfAxis filters stock series,
 * sets clipping and stencil for each one, and draws it.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Does nothing unless m_rd exists, has a valid device and lmtfr equals dgjsz.phltk. For an
		/// intensity layer, the new frame is built in m_iIntensityPixelBufferIndex from the old
		/// m_texture, and the two indices are then swapped. Every path that gets past the guard
		/// finishes by setting the render target to natpx and the clip rectangle to lmtlo.
		/// </summary>
		internal void ibixo(PersistentSeriesRenderingLayerBase layer)
		{
			if (this.m_rd != null && this.m_rd.IsValidDevice() && this.lmtfr == dgjsz.phltk)
			{
				if (layer is PersistentSeriesRenderingIntensityLayer)
				{
					PersistentSeriesRenderingIntensityLayer persistentSeriesRenderingIntensityLayer = (PersistentSeriesRenderingIntensityLayer)layer;
					int x_RenderingTargetWidth = this.lmtct;
					int y_RenderingTargetHeight = this.lmtcs;
					// Any open scene is ended here, so that StartDrawingFrame below can open a new
					// one on the intensity target.
					if (persistentSeriesRenderingIntensityLayer.m_bUseBeginSceneEndScene)
					{
						this.m_rd.EndScene();
					}
					// A target that still exists but fails qodoa for the current lmtct×lmtcs size
					// is handed to ChartExtensions.ReleaseRendererObject first. The next check then creates a new target of
					// that size.
					if (0 <= persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex && !this.m_rd.IsTextureDisposed(persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex) && !this.m_rd.TextureSizeMatch(persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex, this.lmtct, this.lmtcs))
					{
						ChartExtensions.ReleaseRendererObject(this, ref persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex);
					}
					if (persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex < 0 || this.m_rd.IsTextureDisposed(persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex))
					{
						persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex = this.m_rd.CreateNewRenderTarget(this.lmtct, this.lmtcs);
					}
					// Encode path: the effect combines the previous texture and
					// m_iPixelBufferIndexInternal, using the history factor and the new trace
					// intensity, into the freshly cleared target.
					if (persistentSeriesRenderingIntensityLayer.m_bUseEncodeEffect)
					{
						// Using the largest step count of all layers keeps the effect request the
						// same for every layer, the same as in DrawPersistentLayer.
						int stepCount = this.GetMaxPaletteStepCount();
						this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[]
						{
							stepCount
						}));
						// When the effect fails to load, the method leaves before the draw and the
						// swap, so m_texture and the intensity buffer keep their indices. natpx is
						// released only when m_iRenderEngine is 9 and neither the aux nor the save
						// surface is used.
						if (!this.m_rd.CurrentEffectLoaded())
						{
							if (!this.m_rd.UseAuxSurface() && !this.m_rd.UseSaveSurface() && 0 <= layer.natpx)
							{
								if (this.m_iRenderEngine == 9)
								{
									ChartExtensions.ReleaseRendererObject(this, ref layer.natpx);
								}
							}
							this.m_rd.SetClipRect(this.lmtlo);
							return;
						}
						// Order matters: the target is bound first, then the frame is started,
						// then the clear, so the clear reaches the new target rather than the
						// previous one.
						this.m_rd.SetRenderTarget(0, ref persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex, false);
						if (persistentSeriesRenderingIntensityLayer.m_bUseBeginSceneEndScene)
						{
							this.m_rd.StartDrawingFrame(false);
						}
						this.m_rd.Clear(layer.m_sClearColor, 0f, 0);
						this.m_rd.CurrentEffectSetTexture(gtbbp.ljpln(86543), persistentSeriesRenderingIntensityLayer.m_texture);
						this.m_rd.CurrentEffectSetTexture(gtbbp.ljpln(86648), persistentSeriesRenderingIntensityLayer.m_iPixelBufferIndexInternal);
						this.m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(86634));
						this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(86592), (float)persistentSeriesRenderingIntensityLayer.m_dHistoryIntensityFactor);
						// The intensity is divided by the top sorted step's m_dMaxValue and
						// clamped to 0..1. For example, 30 with a maximum of 120 gives 0.25, and
						// 150 gives 1.25, which is clamped to 1. When max equals min the raw
						// intensity is only clamped, so 5 becomes 1.
						double dMaxValue = persistentSeriesRenderingIntensityLayer.m_palette.m_listSortedScaledPaletteSteps[persistentSeriesRenderingIntensityLayer.m_palette.m_listSortedScaledPaletteSteps.Count - 1].m_dMaxValue;
						double dMinValue = persistentSeriesRenderingIntensityLayer.m_palette.m_dMinValue;
						double value = persistentSeriesRenderingIntensityLayer.m_dNewTraceIntensity;
						if (dMaxValue - dMinValue != 0.0)
						{
							value = persistentSeriesRenderingIntensityLayer.m_dNewTraceIntensity / dMaxValue;
						}
						if (value > 1.0)
						{
							value = 1.0;
						}
						if (value < 0.0)
						{
							value = 0.0;
						}
						this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(87457), (float)value);
						// All effect values are committed before Begin and BeginPass, and the pass
						// is closed by EndPass and End after DrawTexture.
						this.m_rd.CurrentEffectCommitChanges();
						this.m_rd.CurrentEffectBegin();
						this.m_rd.CurrentEffectBeginPass(0);
					}
					else
					{
						this.m_rd.SetRenderTarget(0, ref persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex, false);
						if (persistentSeriesRenderingIntensityLayer.m_bUseBeginSceneEndScene)
						{
							this.m_rd.StartDrawingFrame(false);
						}
						this.m_rd.Clear(layer.m_sClearColor, 0f, 0);
					}
					// When m_iRenderEngine is 9 the texture is drawn to width−1 and height−1.
					// Otherwise it is drawn to the full target size, for example 0..800 against
					// 0..799.
					if (this.m_iRenderEngine == 9)
					{
						this.m_rd.DrawTexture(layer.m_texture, 0, 0, x_RenderingTargetWidth - 1, y_RenderingTargetHeight - 1);
					}
					else
					{
						this.m_rd.DrawTexture(layer.m_texture, 0, 0, x_RenderingTargetWidth, y_RenderingTargetHeight);
					}
					if (persistentSeriesRenderingIntensityLayer.m_bUseEncodeEffect)
					{
						this.m_rd.CurrentEffectEndPass();
						this.m_rd.CurrentEffectEnd();
					}
					if (persistentSeriesRenderingIntensityLayer.m_bUseBeginSceneEndScene)
					{
						this.m_rd.EndScene();
					}
					// After the swap, m_texture holds the frame just drawn, and the old texture
					// becomes the buffer that the next call reuses or resizes.
					int previousTarget = persistentSeriesRenderingIntensityLayer.m_texture;
					persistentSeriesRenderingIntensityLayer.m_texture = persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex;
					persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex = previousTarget;
				}
				else if (this.m_iRenderEngine == 9)
				{
					this.m_rd.EndScene();
				}
				// The target goes back to natpx for both layer kinds. For non-intensity layers
				// with m_iRenderEngine 9, the scene was ended just above.
				this.m_rd.SetRenderTarget(0, ref layer.natpx, false);
				// This repeats the release condition of the early-return branch, so natpx is
				// released the same way on both exits.
				if (this.m_iRenderEngine == 9 && !this.m_rd.UseAuxSurface() && !this.m_rd.UseSaveSurface() && 0 <= layer.natpx)
				{
					ChartExtensions.ReleaseRendererObject(this, ref layer.natpx);
				}
				this.m_rd.SetClipRect(this.lmtlo);
			}
		}
		/// <summary>
		/// Splits seriesList into HighLowSeriesBase series and all the others, keeping their order,
		/// and processes and draws each group against axisX's full m_dMinimum..m_dMaximum range.
		/// High-low series are drawn first, so line series end up on top. Does nothing when m_rd or
		/// axisX is null or when lmtfr is not dgjsz.phltk.
		/// </summary>
		internal void ibixp(List<PointLineSeriesBase> seriesList, AxisX axisX)
		{
			if (this.m_rd != null && this.lmtfr == dgjsz.phltk && axisX != null)
			{
				List<HighLowSeriesBase> highLowSeries = new List<HighLowSeriesBase>();
				List<PointLineSeriesBase> otherSeries = new List<PointLineSeriesBase>();
				foreach (PointLineSeriesBase pointLineSeriesBase in seriesList)
				{
					if (pointLineSeriesBase is HighLowSeriesBase)
					{
						highLowSeries.Add((HighLowSeriesBase)pointLineSeriesBase);
					}
					else
					{
						otherSeries.Add(pointLineSeriesBase);
					}
				}
				// An empty group skips both its processing call and its drawing call.
				if (highLowSeries.Count > 0)
				{
					this.ProcessHighLowSeries(highLowSeries, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum);
					this.RenderHighLowSeriesPass(highLowSeries, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1);
				}
				if (otherSeries.Count > 0)
				{
					// The result of IsBrokenScale(0) is passed as the last argument of
					// ProcessLineSeries.
					bool plotFromYZero = axisX.IsBrokenScale(0);
					this.ProcessLineSeries(otherSeries, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum, plotFromYZero);
					this.DrawLineSeriesList(otherSeries, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1, -1);
				}
			}
		}
		/// <summary>
		/// Returns the largest m_listSteps.Count over the intensity layers in natre, counting a
		/// layer with a null palette or null step list as 0. For example, layers with 3 steps, 7
		/// steps and a null palette give 7. With no intensity layers it returns 0.
		/// </summary>
		private int GetMaxPaletteStepCount()
		{
			int maxSteps = 0;
			foreach (PersistentSeriesRenderingLayerBase persistentSeriesRenderingLayerBase in this.m_viewXY.natre)
			{
				if (persistentSeriesRenderingLayerBase is PersistentSeriesRenderingIntensityLayer)
				{
					PersistentSeriesRenderingIntensityLayer persistentSeriesRenderingIntensityLayer = (PersistentSeriesRenderingIntensityLayer)persistentSeriesRenderingLayerBase;
					int steps = 0;
					if (persistentSeriesRenderingIntensityLayer.m_palette != null && persistentSeriesRenderingIntensityLayer.m_palette.m_listSteps != null)
					{
						steps = persistentSeriesRenderingIntensityLayer.m_palette.m_listSteps.Count;
					}
					if (steps > maxSteps)
					{
						maxSteps = steps;
					}
				}
			}
			return maxSteps;
		}
		/// <summary>
		/// The step count is computed once for all layers, so each DrawPersistentLayer call
		/// requests the effect with the same value.
		/// </summary>
		private void DrawPersistentLineSeriesLayers(AxisX axisX)
		{
			if (this.m_viewXY.natre != null)
			{
				int stepCount = this.GetMaxPaletteStepCount();
				foreach (PersistentSeriesRenderingLayerBase persistentSeriesRenderingLayerBase in this.m_viewXY.natre)
				{
					// Only layers tied to this axisX by reference are drawn, in natre order.
					if (persistentSeriesRenderingLayerBase.m_xAxis_lightningChart == axisX)
					{
						this.DrawPersistentLayer(persistentSeriesRenderingLayerBase, stepCount);
					}
				}
			}
		}
		/// <summary>
		/// Draws one layer's texture into the current target in one of three ways. Without
		/// decoding, it draws the texture directly, blurred when anti-aliasing is on. With decoding
		/// and no anti-aliasing, it draws the texture once through the palette decode effect. With
		/// both, it decodes into m_iIntensityPixelBufferIndex and then draws that buffer, blurred,
		/// onto the target that was active before. Any exception ends the method without being
		/// passed on, and then m_bTexturePresentedOnBackbufferAtLeastOnce is not set.
		/// </summary>
		private void DrawPersistentLayer(PersistentSeriesRenderingLayerBase layer, int stepCount)
		{
			try
			{
				bool antiAliasing = layer.m_bAntiAliasing;
				bool useDecode = false;
				if (layer is PersistentSeriesRenderingIntensityLayer)
				{
					PersistentSeriesRenderingIntensityLayer persistentSeriesRenderingIntensityLayer = (PersistentSeriesRenderingIntensityLayer)layer;
					// Decoding needs an intensity layer with m_bUseDecodeEffect set and a
					// non-negative m_iPixelBufferIndexInternal.
					useDecode = (persistentSeriesRenderingIntensityLayer.m_bUseDecodeEffect && 0 <= persistentSeriesRenderingIntensityLayer.m_iPixelBufferIndexInternal);
				}
				int width = layer.m_iWidth;
				int height = layer.m_iHeight;
				int target = layer.m_texture;
				bool loadedFromStream = false;
				// When lmtbu is set, m_memCanvas is written into the texture as a PNG through a
				// memory stream. The texture index is then released after drawing, as shown
				// further down.
				if (this.lmtbu && layer.m_memCanvas != null)
				{
					loadedFromStream = true;
					using (MemoryStream memoryStream = new MemoryStream())
					{
						layer.m_memCanvas.Save(memoryStream, ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png);
						// The stream is rewound after Save, so UpdateTextureFromStream reads from
						// the first byte and not from the end.
						memoryStream.Position = 0L;
						this.m_rd.UpdateTextureFromStream(target, memoryStream);
					}
				}
				bool decodeWithAntiAliasing = useDecode && antiAliasing;
				int previousTarget = -1;
				if (useDecode && 0 <= target)
				{
					PersistentSeriesRenderingIntensityLayer persistentSeriesRenderingIntensityLayer = (PersistentSeriesRenderingIntensityLayer)layer;
					if (decodeWithAntiAliasing)
					{
						// The current target is remembered so the decoded image can be blurred
						// back onto it after the detour through the intensity buffer.
						previousTarget = this.m_rd.GetRenderTarget();
						if (!this.m_rd.TextureSizeMatch(persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex, this.lmtct, this.lmtcs))
						{
							ChartExtensions.ReleaseRendererObject(this, ref persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex);
						}
						if (persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex == -1 || this.m_rd.IsTextureDisposed(persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex))
						{
							persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex = this.m_rd.CreateNewRenderTarget(this.lmtct, this.lmtcs);
						}
						this.m_rd.SetRenderTarget(0, ref persistentSeriesRenderingIntensityLayer.m_iIntensityPixelBufferIndex, false);
						this.m_rd.Clear(layer.m_sClearColor, 0f, 0);
					}
					this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[]
					{
						stepCount
					}));
					this.m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(87431));
					this.SetPaletteShaderValues(persistentSeriesRenderingIntensityLayer.m_palette, false);
					int paletteMode = 1;
					// Gradient palettes send 0 to the effect, and every other palette type sends
					// 1.
					if (persistentSeriesRenderingIntensityLayer.m_palette.m_type == PaletteType.Gradient)
					{
						paletteMode = 0;
					}
					this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(87549), paletteMode);
					this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(87507), (float)persistentSeriesRenderingIntensityLayer.m_palette.m_dMinValue);
					// The effect gets the palette's m_dMinValue and the top sorted step's
					// m_dMaxValue as the decode range. This needs at least one sorted step.
					this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(87488), (float)persistentSeriesRenderingIntensityLayer.m_palette.m_listSortedScaledPaletteSteps[persistentSeriesRenderingIntensityLayer.m_palette.m_listSortedScaledPaletteSteps.Count - 1].m_dMaxValue);
					this.m_rd.CurrentEffectCommitChanges();
					this.m_rd.CurrentEffectBegin();
					this.m_rd.CurrentEffectBeginPass(0);
					// When m_iRenderEngine is 9 the draw extent is one pixel smaller, for example
					// lmtct 800 gives width 799.
					int border = (this.m_iRenderEngine == 9) ? 1 : 0;
					width = this.lmtct - border;
					height = this.lmtcs - border;
					this.m_rd.DrawTexture(target, 0, 0, width, height);
					this.m_rd.CurrentEffectEndPass();
					this.m_rd.CurrentEffectEnd();
					if (decodeWithAntiAliasing)
					{
						// The remembered target is bound again so the blur pass below draws onto
						// it. previousTarget is then reset to -1.
						this.m_rd.SetRenderTarget(0, ref previousTarget, true);
					}
					previousTarget = -1;
				}
				// The blur gets the size of one texel as 1/lmtct and 1/lmtcs. For example, 800×600
				// gives 0.00125 and about 0.00167.
				if (antiAliasing)
				{
					this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(EffectFlags.BlurEffect, null));
					this.m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(87345));
					this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(87356), 1f / (float)this.lmtct);
					this.m_rd.CurrentEffectSetValue(gtbbp.ljpln(87339), 1f / (float)this.lmtcs);
					this.m_rd.CurrentEffectCommitChanges();
					this.m_rd.CurrentEffectBegin();
					this.m_rd.CurrentEffectBeginPass(0);
				}
				int sourceTarget = target;
				if (decodeWithAntiAliasing)
				{
					sourceTarget = ((PersistentSeriesRenderingIntensityLayer)layer).m_iIntensityPixelBufferIndex;
				}
				// When decoding without anti-aliasing, the decode pass above has already drawn the
				// layer, so this second draw is skipped.
				if (decodeWithAntiAliasing || !useDecode)
				{
					int border = (this.m_iRenderEngine == 9) ? 1 : 0;
					width = this.lmtct - border;
					height = this.lmtcs - border;
					this.m_rd.DrawTexture(sourceTarget, 0, 0, width, height);
				}
				if (antiAliasing)
				{
					this.m_rd.CurrentEffectEndPass();
					this.m_rd.CurrentEffectEnd();
				}
				if (loadedFromStream)
				{
					ChartExtensions.ReleaseRendererObject(this, ref target);
				}
				// Set only after a draw sequence that did not throw.
				layer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
			}
			catch
			{
			}
		}
		/// <summary>
		/// Calls ReadTextureToMemCanvas on every layer in natre. DrawPersistentLayer reads a
		/// layer's m_memCanvas back into its texture when lmtbu is set. Does nothing if m_viewXY or
		/// natre is null.
		/// </summary>
		internal void ibixt()
		{
			if (this.m_viewXY != null && this.m_viewXY.natre != null)
			{
				foreach (PersistentSeriesRenderingLayerBase persistentSeriesRenderingLayerBase in this.m_viewXY.natre)
				{
					persistentSeriesRenderingLayerBase.ReadTextureToMemCanvas();
				}
			}
		}
		/// <summary>
		/// Rounds to a whole number, half away from zero, after adding the series' carried
		/// remainder nauja. It keeps the new remainder, so a run of values keeps its total. For
		/// example, 2.4 three times with carry 0 gives 2 (carry 0.4), 3 (2.8, carry −0.2) and 2
		/// (2.2, carry 0.2). That sums to 7 against 7.2.
		/// </summary>
		private float RoundWithCarry(PointLineSeriesBase series, float value)
		{
			float sum = value + series.nauja;
			if (sum >= 0f)
			{
				value = (float)((int)(sum + 0.5f));
			}
			else
			{
				value = (float)((int)(sum - 0.5f));
			}
			// The remainder is always between −0.5 and 0.5, because value is sum rounded to the
			// nearest integer.
			series.nauja = sum - value;
			return value;
		}
		/// <summary>
		/// Same carry rounding as RoundWithCarry, applied to a StockSeries' own nauja field.
		/// </summary>
		private float RoundStockWithCarry(StockSeries series, float value)
		{
			float sum = value + series.nauja;
			if (sum >= 0f)
			{
				value = (float)((int)(sum + 0.5f));
			}
			else
			{
				value = (float)((int)(sum - 0.5f));
			}
			series.nauja = sum - value;
			return value;
		}
		/// <summary>
		/// Only PointLineSeries and FreeformPointLineSeries with PointsType.ErrorPoints and
		/// error-bar settings produce geometry. Each call appends at most one X and one Y DrawData
		/// to the series' lists for this pass, so the lists grow until their owner clears them.
		/// </summary>
		private void CreateErrorBarDrawData(PointLineSeriesBase series, double minimum, double maximum, int pass, double reference, int mode, int index)
		{
			if (series is PointLineSeries || series is FreeformPointLineSeries)
			{
				PointLineSeries pointLineSeries = series as PointLineSeries;
				FreeformPointLineSeries freeformPointLineSeries = series as FreeformPointLineSeries;
				bool isErrorPoints = false;
				ErrorBarSettings errorBarSettings = null;
				List<DrawData> xErrorGeometries = null;
				List<DrawData> yErrorGeometries = null;
				if (pointLineSeries != null)
				{
					isErrorPoints = (pointLineSeries.m_pointsType == PointsType.ErrorPoints);
					errorBarSettings = pointLineSeries.m_errorBarSettings;
					// Pass 0 uses naudm and naudo, and every other pass uses naudn and naudp.
					// DrawErrorBars reads the same lists.
					xErrorGeometries = ((pass == 0) ? pointLineSeries.naudm : pointLineSeries.naudn);
					yErrorGeometries = ((pass == 0) ? pointLineSeries.naudo : pointLineSeries.naudp);
				}
				else if (freeformPointLineSeries != null)
				{
					isErrorPoints = (freeformPointLineSeries.m_pointsType == PointsType.ErrorPoints);
					errorBarSettings = freeformPointLineSeries.m_errorBarSettings;
					xErrorGeometries = ((pass == 0) ? freeformPointLineSeries.naudm : freeformPointLineSeries.naudn);
					yErrorGeometries = ((pass == 0) ? freeformPointLineSeries.naudo : freeformPointLineSeries.naudp);
				}
				if (errorBarSettings != null && isErrorPoints)
				{
					if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
					{
						int iEndLength = errorBarSettings.m_iEndLength;
						SeriesErrorPoint[] errorPoints = null;
						if (pointLineSeries != null)
						{
							// Both sources return error points in screen space, computed from the
							// min/max range, the width lmtct and the view's left and right
							// margins.
							errorPoints = pointLineSeries.GetErrorDrawData(minimum, maximum, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, pass, reference, index);
						}
						else if (freeformPointLineSeries != null)
						{
							errorPoints = freeformPointLineSeries.p_exportAsScreenCoordinatesForError(minimum, maximum, this.lmtct, this.m_viewXY.m_iMarginLeft, this.m_viewXY.m_iMarginRight, pass, reference, index);
						}
						int pointCount = 0;
						if (errorPoints != null)
						{
							pointCount = errorPoints.Length;
						}
						if (errorBarSettings.m_bShowXError && pointCount > 0)
						{
							// Each error point becomes six points, meaning three segments: the
							// horizontal bar, the left end cap and the right end cap. For px 100,
							// minus 10, plus 20, thickness 4 and end length 6, the bar runs from
							// 92 to 118 and the caps stand at x 90 and x 120, from py−3 to py+3.
							ElvaRo.RenderingDefinitions.PointFloat[] xPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 6];
							float halfXThickness = errorBarSettings.m_iXThickness / 2f;
							for (int i = 0; i < pointCount; i++)
							{
								float px = (float)errorPoints[i].X;
								float py = (float)errorPoints[i].Y;
								xPoints[i * 6].X = (float)((double)px - errorPoints[i].ErrorXMinus + (double)halfXThickness);
								xPoints[i * 6].Y = py;
								xPoints[i * 6 + 1].X = (float)((double)px + errorPoints[i].ErrorXPlus - (double)halfXThickness);
								xPoints[i * 6 + 1].Y = py;
								xPoints[i * 6 + 2].X = (float)((double)px - errorPoints[i].ErrorXMinus);
								// iEndLength / 2 is integer division, so an end length of 5 gives
								// a cap from py−2 to py+3.
								xPoints[i * 6 + 2].Y = py - iEndLength / 2;
								xPoints[i * 6 + 3].X = (float)((double)px - errorPoints[i].ErrorXMinus);
								xPoints[i * 6 + 3].Y = xPoints[i * 6 + 2].Y + iEndLength;
								xPoints[i * 6 + 4].X = (float)((double)px + errorPoints[i].ErrorXPlus);
								xPoints[i * 6 + 4].Y = xPoints[i * 6 + 2].Y;
								xPoints[i * 6 + 5].X = (float)((double)px + errorPoints[i].ErrorXPlus);
								xPoints[i * 6 + 5].Y = xPoints[i * 6 + 3].Y;
							}
							ColorRD xColor = errorBarSettings.a_clrXErrorBarColor;
							// A blinking highlight blends toward lmtby by 50 and counts lmtcq up.
							// Any other highlight blends toward
							// DefaultColors.SimpleHighlightGradient.
							if (series.IsHighlighted())
							{
								if (series.m_mouseHighlight == Highlight.Blink)
								{
									series.natjj = true;
									this.lmtcq++;
									xColor = errorBarSettings.a_clrXErrorBarColor.CalculateGradient(this.lmtby, 50.0);
								}
								else
								{
									series.natjj = true;
									xColor = errorBarSettings.a_clrXErrorBarColor.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
								}
							}
							xErrorGeometries.Add(this.m_rd.MakeLineDrawData(xPoints, true, errorBarSettings.m_iXThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, xColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false, true));
						}
						if (errorBarSettings.m_bShowYError && errorPoints != null && 0 < pointCount)
						{
							// Vertical bar from py−ErrorYPlus to py+ErrorYMinus, with horizontal
							// caps of iEndLength at both ends laid out like the X caps.
							ElvaRo.RenderingDefinitions.PointFloat[] yPoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * 6];
							float halfYThickness = errorBarSettings.m_iYThickness / 2f;
							if (series.natkq.m_bReversed)
							{
								halfYThickness = -halfYThickness;
							}
							for (int j = 0; j < pointCount; j++)
							{
								float px = (float)errorPoints[j].X;
								float py = (float)errorPoints[j].Y;
								yPoints[j * 6].X = px;
								yPoints[j * 6].Y = (float)((double)py - errorPoints[j].ErrorYPlus);
								yPoints[j * 6 + 1].X = px;
								yPoints[j * 6 + 1].Y = (float)((double)py + errorPoints[j].ErrorYMinus);
								yPoints[j * 6 + 2].X = px - iEndLength / 2;
								yPoints[j * 6 + 2].Y = (float)((double)py - errorPoints[j].ErrorYPlus);
								yPoints[j * 6 + 3].X = yPoints[j * 6 + 2].X + iEndLength;
								yPoints[j * 6 + 3].Y = (float)((double)py - errorPoints[j].ErrorYPlus);
								yPoints[j * 6 + 4].X = yPoints[j * 6 + 2].X;
								yPoints[j * 6 + 4].Y = (float)((double)py + errorPoints[j].ErrorYMinus);
								yPoints[j * 6 + 5].X = yPoints[j * 6 + 3].X;
								yPoints[j * 6 + 5].Y = (float)((double)py + errorPoints[j].ErrorYMinus);
							}
							ColorRD yColor = errorBarSettings.a_clrYErrorBarColor;
							if (series.IsHighlighted())
							{
								if (series.m_mouseHighlight == Highlight.Blink)
								{
									series.natjj = true;
									this.lmtcq++;
									yColor = yColor.CalculateGradient(this.lmtby, 50.0);
								}
								else
								{
									series.natjj = true;
									yColor = yColor.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
								}
							}
							else
							{
								// The Y branch runs after the X branch, so when both are shown its
								// setting of natjj is the one that remains.
								series.natjj = false;
							}
							yErrorGeometries.Add(this.m_rd.MakeLineDrawData(yPoints, true, errorBarSettings.m_iYThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, yColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false, true));
						}
					}
				}
			}
		}
		/// <summary>
		/// Draws the per-pass X and Y error geometry lists filled by CreateErrorBarDrawData, with
		/// anti-aliasing turned off. If anti-aliasing was on before, it is turned back on at both
		/// exits that follow the switch.
		/// </summary>
		private void DrawErrorBars(PointLineSeriesBase series, int pass, float offset, bool incremental)
		{
			if (series != null)
			{
				series.ChangeParentChartNode(this.m_viewXY);
			}
			// This return comes before anti-aliasing is changed, so there is nothing to restore.
			if (series.natkp == null || series.natkq == null)
			{
				return;
			}
			bool useAntiAliasing = this.m_rd.AntiAliasActive();
			this.m_rd.EnableAntiAlias(false);
			DrawData geometry = null;
			List<DrawData> xErrorGeometries = null;
			List<DrawData> yErrorGeometries = null;
			ErrorBarSettings errorBarSettings = null;
			if (series is PointLineSeries)
			{
				PointLineSeries pointLineSeries = series as PointLineSeries;
				xErrorGeometries = ((pass == 0) ? pointLineSeries.naudm : pointLineSeries.naudn);
				yErrorGeometries = ((pass == 0) ? pointLineSeries.naudo : pointLineSeries.naudp);
				errorBarSettings = pointLineSeries.m_errorBarSettings;
			}
			else if (series is FreeformPointLineSeries)
			{
				FreeformPointLineSeries freeformPointLineSeries = series as FreeformPointLineSeries;
				xErrorGeometries = ((pass == 0) ? freeformPointLineSeries.naudm : freeformPointLineSeries.naudn);
				yErrorGeometries = ((pass == 0) ? freeformPointLineSeries.naudo : freeformPointLineSeries.naudp);
				errorBarSettings = freeformPointLineSeries.m_errorBarSettings;
			}
			if (errorBarSettings == null)
			{
				if (useAntiAliasing)
					this.m_rd.EnableAntiAlias(true);
				return;
			}
			if (errorBarSettings.m_bShowXError && xErrorGeometries != null && 0 < xErrorGeometries.Count)
			{
				// In Scrolling mode, pass 0 in incremental mode shifts the existing geometry by
				// offset. Otherwise the list is merged with that offset. Other scroll modes merge
				// it without an offset.
				if (series.natkp.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					if (incremental && pass == 0)
					{
						geometry = this.m_rd.ShiftDataX(xErrorGeometries, offset);
					}
					else
					{
						geometry = this.m_rd.CombineDrawData(xErrorGeometries, offset, true);
					}
				}
				else
				{
					geometry = this.m_rd.CombineDrawData(xErrorGeometries, false, true);
				}
				if (geometry != null)
				{
					// The merged or shifted geometry is appended to the same list before it is
					// drawn.
					xErrorGeometries.Add(geometry);
					this.m_rd.DrawWithDrawData(geometry);
				}
			}
			if (errorBarSettings.m_bShowYError && yErrorGeometries != null && 0 < yErrorGeometries.Count)
			{
				if (series.natkp.m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					if (incremental && pass == 0)
					{
						geometry = this.m_rd.ShiftDataX(yErrorGeometries, offset);
					}
					else
					{
						geometry = this.m_rd.CombineDrawData(yErrorGeometries, offset, true);
					}
				}
				else
				{
					geometry = this.m_rd.CombineDrawData(yErrorGeometries, false, true);
				}
				if (geometry != null)
				{
					yErrorGeometries.Add(geometry);
					this.m_rd.DrawWithDrawData(geometry);
				}
			}
			if (useAntiAliasing)
			{
				this.m_rd.EnableAntiAlias(true);
			}
		}
		/// <summary>
		/// Does nothing when m_rd is null or there are no stock series. Otherwise it draws, for
		/// this axisX, the visible series whose m_bBehindLineSeries equals behindLineSeries, and
		/// restores the clip to the pass's graph rectangle at the end.
		/// </summary>
		private void DrawStockSeriesOfAxis(AxisX axisX, double minimum, double maximum, int pass, double reference, int mode, bool behindLineSeries)
		{
			if (this.m_rd == null)
			{
				return;
			}
			int count = this.m_viewXY.m_listStockStickSeries.Count;
			if (count < 1)
			{
				return;
			}
			IList<StockSeries> stockSeriesList = new List<StockSeries>(count);
			// The orderby keeps list order for equal m_iZIndex values, so series with the same
			// z-index stay in insertion order.
			if (this.m_viewXY.m_bApplyZIndex)
			{
				foreach (StockSeries stockSeries in from p in this.m_viewXY.m_listStockStickSeries
				orderby p.m_iZIndex
				select p)
				{
					if (behindLineSeries == stockSeries.m_bBehindLineSeries)
					{
						stockSeriesList.Add(stockSeries);
					}
				}
			}
			else
			{
				foreach (StockSeries stockSeries2 in this.m_viewXY.m_listStockStickSeries)
				{
					if (behindLineSeries == stockSeries2.m_bBehindLineSeries)
					{
						stockSeriesList.Add(stockSeries2);
					}
				}
			}
			// ProcessStockSeries receives the whole filtered list before any series is clipped and drawn one by
			// one.
			this.ProcessStockSeries(stockSeriesList, mode, reference, pass, axisX, minimum, maximum);
			// Pass 0 clips to navbl and every other pass clips to navbm.
			RectangleRD graphRect;
			if (pass == 0)
			{
				graphRect = axisX.navbl;
			}
			else
			{
				graphRect = axisX.navbm;
			}
			bool useSubRect = axisX.IsBrokenScale(pass);
			// Layered is used when the view has no axis layout, so stack-segment limiting cannot
			// take effect then.
			YAxesLayout yAxesLayout = YAxesLayout.Layered;
			if (this.m_viewXY.m_axisLayout != null)
			{
				yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
			}
			foreach (StockSeries stockSeries3 in stockSeriesList)
			{
				if (stockSeries3.m_bVisible && stockSeries3.natkp == axisX && stockSeries3.natkq != null)
				{
					float top;
					float height;
					stockSeries3.natkq.GetGraphSegmentTopAndHeight(out top, out height);
					RectangleRD clipRect;
					clipRect = graphRect;
					RectangleRD seriesRect = graphRect;
					// The sub-rectangle is used only on pass 0 with a broken scale, and only when
					// navbn is a valid index into navbq.yxkhn.
					if (pass == 0 && useSubRect && 0 <= axisX.navbn && axisX.navbn < axisX.navbq.yxkhn.Count)
					{
						RectangleRD subRect = axisX.navbq.yxkhn[axisX.navbn].oqoit;
						subRect.Intersect(seriesRect);
						seriesRect = subRect;
					}
					if (this.m_viewXY.m_listYAxes != null)
					{
						this.m_viewXY.m_listYAxes.IndexOf(stockSeries3.natkq);
					}
					// Limiting to the stack segment takes the Y axis's segment band, from top to
					// top+height, across the series rectangle. It applies only for the Stacked and
					// Segmented layouts.
					if (stockSeries3.m_bLimitYToStackSegment && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented))
					{
						clipRect = new RectangleRD(seriesRect.Left, top, seriesRect.Width, height);
						clipRect.Intersect(seriesRect);
						this.m_rd.SetClipRect(clipRect);
					}
					else
					{
						this.m_rd.SetClipRect(seriesRect);
					}
					// xwzau, xwzcs and xwzat come before DrawStockSeriesGeometry and are matched by xwzck after it.
					// The clip geometry is passed to gtanv.cfduk right after it is applied.
					if (stockSeries3.m_aClipAreas != null)
					{
						// The stencil is reset, lmtke is drawn into it as the drawable area, and
						// the series' clip-area geometry is removed from it before the series is
						// drawn.
						this.m_rd.ClearStencil(this.lmtfs, 0);
						this.m_rd.DrawDataAsStencil(this.lmtke);
						DrawData clipGeometry = this.GetClipAreaForSeriesCache(stockSeries3, minimum, maximum, top, height);
						this.m_rd.ClearDataFromStencil(clipGeometry);
						DrawData.Dispose(clipGeometry);
					}
					else
					{
						// With no clip areas, naukf is set to null.
						stockSeries3.naukf = null;
					}
					this.DrawStockSeriesGeometry(pass, stockSeries3, seriesRect);
					if (stockSeries3.m_aClipAreas != null)
					{
						this.m_rd.DisableStencil();
					}
					// ibiys gets clipRect, which stays the full graph rectangle unless the series
					// is limited to its stack segment. The sub-rectangle applies only to DrawStockSeriesGeometry.
					this.m_rd.SetClipRect(clipRect);
					this.DrawSeriesEventMarkers(minimum, maximum, stockSeries3, pass, mode);
				}
			}
			// Every series changes the clip rectangle, so after the loop it is set back to the
			// pass's full graph rectangle.
			this.m_rd.SetClipRect(graphRect);
		}
	}
}
