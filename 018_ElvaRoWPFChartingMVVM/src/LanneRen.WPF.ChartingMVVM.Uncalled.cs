// Out of the build: first-commit method bodies of LanneRen.WPF.ChartingMVVM.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using SharpDX;
using SharpDX.Direct3D11;
using SharpDX.DXGI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ChartNode = ElvaRo.WPF.ChartingMVVM.ChartNode;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// Render3DSeries (first commit)
        private void Render3DSeries(out List<BatchTextDrawItem> renderers,
            int effectParam1, int effectParam2, int effectParam3)
        {
            List<SeriesBase3D> seriesList = m_view3D.GetAll3DSeries();
            renderers = new List<BatchTextDrawItem>();
            var lights = this.amxrn(this.m_view3D);
            m_rd.SetRenderState(EffectParams.DepthBufferFunc, DepthBufferFuncMode.LessEqual);
            m_rd.SetRenderState(EffectParams.CameraStatus, CameraStatusMode.ParallelExceptAxisPrimitives);
            foreach (SeriesBase3D series in seriesList)
            {
                series.SetSubNodeOwners(this.m_view3D);
                m_rd.SetLighting(lights, this.m_view3D.m_camera.m_vLocation);
                m_rd.SetRenderState(EffectParams.IsSeriesRendeing, true);

                if (series is PointLineSeries3D)
                {
                    // Highlight mode is switched only when amxez is set, and restored after
                    // drawing.
                    if (m_bClipDrawingOnAxesRange)
                    {
                        m_rd.SetRenderState(EffectParams.HighlightColorMode, HighlightColorMode.ClassicHighlighting);
                    }
                    m_rd.SetRenderState(EffectParams.DepthBufferFunc, DepthBufferFuncMode.LessEqual);
                    amxrs(false);
                    List<BatchTextDrawItem> seriesRenderers = new List<BatchTextDrawItem>();
                    amxsw(series as PointLineSeries3D, out seriesRenderers, effectParam1, effectParam2, effectParam3);
                    renderers.AddRange(seriesRenderers);
                    if (m_bClipDrawingOnAxesRange)
                    {
                        m_rd.SetRenderState(EffectParams.HighlightColorMode, HighlightColorMode.AmbientLightPointCloud);
                    }
                }
                else if (series is SurfaceSeries3DBase)
                {
                    // If angge() is false, a basic effect is loaded first. Shader constants are
                    // set only if that load succeeds.
                    if (!m_rd.CurrentEffectLoaded())
                    {
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BasicEffect,
                            new int[] { effectParam1, effectParam2, effectParam3, 0 }));
                        if (m_rd.CurrentEffectLoaded())
                        {
                            m_rd.CurrentEffectSetTechnique("fEffectTypeCommand");
                            m_rd.CurrentEffectSetValue("vLightDir", m_view3D.m_camera.m_viewAndProjMtx);
                            m_rd.CurrentEffectSetValue("vCamPos", m_view3D.m_camera.m_vLocation);
                            m_rd.CurrentEffectSetValue("bIsStack3DSurfaceSeries", 0);
                            m_rd.CurrentEffectSetValue("fDepth", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
                            m_rd.CurrentEffectSetValue("fHeight", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
                            m_rd.CurrentEffectSetValue("fWidth", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
                            m_rd.CurrentEffectSetValue("bOrtho", m_bClipDrawingOnAxesRange == true ? 1 : 0);
                            m_rd.CurrentEffectCommitChanges();
                            amxrr(m_view3D);
                        }
                    }
                    List<BatchTextDrawItem> seriesRenderers = new List<BatchTextDrawItem>();
                    // Surface series use classic highlighting while drawn; the mode is set back to
                    // AmbientLightPointCloud afterwards.
                    m_rd.SetRenderState(EffectParams.HighlightColorMode, HighlightColorMode.ClassicHighlighting);
                    // Still no effect: an information message is posted, and the lights and
                    // matrices are set directly instead.
                    if (!m_rd.CurrentEffectLoaded())
                    {
                        HandleChartMessage(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, "Shader4 card does not support surface series window resize", "", false, null);
                        m_rd.SetLighting(lights, this.m_view3D.m_camera.m_vLocation);
                        m_rd.SetTransform(MatrixType.WVP, this.m_view3D.m_camera.m_viewMtx);
                        m_rd.SetTransform(MatrixType.Projection, this.m_view3D.m_camera.m_projectionMtx);
                    }
                    SurfaceSeries3DBase chkSurfaceSeries = series as SurfaceSeries3DBase;
                    if (chkSurfaceSeries.m_bDisableZTest)
                    {
                        m_rd.SetRenderState(EffectParams.DepthBufferFunc, DepthBufferFuncMode.DoNotCheck);
                    }
                    else
                    {
                        m_rd.SetRenderState(EffectParams.DepthBufferFunc, DepthBufferFuncMode.LessEqual);
                    }
                    // amxrs receives the series' m_bSuppressLighting, so the false passed
                    // elsewhere is the lighting-on state.
                    amxrs(chkSurfaceSeries.m_bSuppressLighting);
                    RenderSurfaceSeries(chkSurfaceSeries, out seriesRenderers);
                    m_rd.SetRenderState(EffectParams.HighlightColorMode, HighlightColorMode.AmbientLightPointCloud);
                    renderers.AddRange(seriesRenderers);
                }
                // Depth test and lighting go back to their defaults after every series, so the
                // next series does not inherit this one's settings.
                m_rd.SetRenderState(EffectParams.DepthBufferFunc, DepthBufferFuncMode.LessEqual);
                amxrs(false);
            }
            // Bar series are rendered after the other series.
            List<BarSeries3D> barSeries = this.m_view3D.GetAllBar3DSeries();
            if (barSeries.Count > 0)
            {
                if (m_bClipDrawingOnAxesRange)
                {
                    m_rd.SetRenderState(EffectParams.HighlightColorMode, HighlightColorMode.ClassicHighlighting);
                }
                UpdateBarSeriesLayout3D(barSeries);
                amxsy(barSeries);
                if (m_bClipDrawingOnAxesRange)
                {
                    m_rd.SetRenderState(EffectParams.HighlightColorMode, HighlightColorMode.AmbientLightPointCloud);
                }
            }
        }
		// ResetRenderStates (first commit)
        private void ResetRenderStates()
        {
            // Full-size target without transparency approximation, plus default effect states.
            m_rd.PrepareRenderWithBlendOIT(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH), false);
            m_rd.SetRenderState(EffectParams.AA, false);
            m_rd.SetRenderState(EffectParams.IsSeriesRendeing, true);
            m_rd.SetRenderState(EffectParams.CameraStatus, CameraStatusMode.ParallelExceptAxisPrimitives);
            m_rd.SetRenderState(EffectParams.CameraStatusWireframe, CameraStatusMode.ParallelExceptAxisPrimitives);
            m_rd.SetRenderState(EffectParams.PaletteEffectMode, PaletteEffectMode.Classic);
            m_rd.SetRenderState(EffectParams.PaletteEffectModeWireframe, PaletteEffectMode.Classic);
            m_rd.SetRenderState(EffectParams.PaletteEffectBlendingMode, PaletteEffectMode.Disabled);
            m_rd.SetRenderState(EffectParams.PaletteEffectBlendingModeWireframe, PaletteEffectMode.Disabled);
        }
}
}
