/*
 * Configures how the chart's renderer blends pixels over the whole client area: one path resets
 * OIT preparation with approximation off and applies fixed alpha blending, the other turns on
 * shader approximation per item and records that it was used.
 */
using System.ComponentModel.Design.Serialization;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Views.View3D;

namespace ElvaRo.WPF.BindableCharting 
{
    public sealed partial class LightningChart : ContentControl
    {
		private void SetDefaultBlendProperties()
		{
			m_rd.PrepareRenderWithBlendOIT(
				new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH),
				false);
			m_rd.SetRenderState(RenderState.SeparateAlphaBlendEnable, false);
			m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
			m_rd.SetRenderState(RenderState.BlendOperation, BlendOperation.Add);
			m_rd.SetRenderState(RenderState.BlendOperationAlpha, BlendOperation.Add);
			// Source weight One with destination weight InverseSourceAlpha is premultiplied-alpha
			// "over" blending: for example, a source alpha of 0.25 keeps 75% of the existing
			// pixel.
			m_rd.SetRenderState(RenderState.SourceBlend, BlendOption.One);
			m_rd.SetRenderState(RenderState.SourceBlendAlpha, BlendOption.One);
			m_rd.SetRenderState(RenderState.DestinationBlendAlpha, BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState(RenderState.DestinationBlend, BlendOption.InverseSourceAlpha);
		}

		private void EnableOITRendering(TransparencyRenderItem chartItem)
		{
			var oitRegion = new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
			var useApproximation = chartItem.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
			m_rd.PrepareRenderWithBlendOIT(oitRegion, useApproximation);
			// The OR keeps the flag set once any item has used approximation, so a later item
			// without it cannot clear it.
			m_bUsedOITBlending |= useApproximation;
		}
	}
}
