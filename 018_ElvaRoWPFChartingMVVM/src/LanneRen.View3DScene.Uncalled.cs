// Out of the build: first-commit method bodies of LanneRen.View3DScene.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using SharpDX;
using SharpDX.Mathematics.Interop;
using Binding = System.Windows.Data.Binding;
using Color = System.Windows.Media.Color;
using ComponentModel = System.ComponentModel;
using InputDevice = System.Windows.Input.InputDevice;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// amxro (first commit)
		private void amxro()
		{
			List<Polygon3D> listPolygons = new List<Polygon3D>();
			List<Polygon3D> listAlphaPolygons = new List<Polygon3D>();

			if (m_view3D.m_listPolygons != null)
			{
				foreach (var p in m_view3D.m_listPolygons)
				{
					if (p.m_bVisible)
					{
						// A diffuse alpha below 255 marks a polygon as translucent. Only visible
						// polygons are sorted into either list.
						if (p.m_material.matMat.m_uiDiffuseColor.A < byte.MaxValue)
							listAlphaPolygons.Add(p);
						else
							listPolygons.Add(p);
					}
				}
			}

			// With nothing visible, return before any render state is touched, so the engine state
			// stays as the previous step left it.
			if (listPolygons.Count+listAlphaPolygons.Count < 1)
				return;

			//set light states
			List<taskd> listLightPOLs = amxrn(m_view3D);
			m_rd.SetLighting(listLightPOLs, m_view3D.m_camera.m_vecEye);

			m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
			m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.m_bCullNone, true);
			m_rd.SetSamplerState(0, SamplerState.AddressU, tashw.m_texaddrMirror);
			m_rd.SetSamplerState(0, SamplerState.AddressV, tashw.m_texaddrMirror);
			m_rd.SetSamplerState(0, SamplerState.AddressW, tashw.m_texaddrMirror);

			m_rd.EnableAntiAlias(true);

			m_rd.SetTexture(0, -1);

			// Pass 0 draws the opaque list and pass 1 the translucent list, so translucent
			// polygons always blend over opaque ones already drawn.
			for (int bRenderTransparentPolygons = 0; bRenderTransparentPolygons < 2; bRenderTransparentPolygons++)
			{
				IList<Polygon3D> listPolygonsForThisPass;
				if (bRenderTransparentPolygons == 0)
					listPolygonsForThisPass = listPolygons;
				else
					listPolygonsForThisPass = listAlphaPolygons;

				foreach (var p in listPolygonsForThisPass)
				{
					if (p.m_bSetupMatrix)
						p.mtyqa();

					if (p.m_mtxTransform != null)
					{
						p.anbli(m_view3D);


						m_rd.SetTransform(TransformState.World, p.m_mtxWorldFinal);
						if (p.IsHighlighted())
						{
							var temp2 = p.m_material.matMat;
							ColorRD eColor = temp2.m_uiEmissiveColor;
							// Blink advances the m_iActiveEffectCount counter once per highlighted polygon drawn
							// and uses m_colorBlinkGradient. Simple uses a fixed default colour. Any other
							// highlight kind keeps the material's own emissive colour.
							if (p.m_mouseHighlight == Highlight.Blink)
							{
								m_iActiveEffectCount++;
								eColor = m_colorBlinkGradient;
							}
							else if (p.m_mouseHighlight == Highlight.Simple)
							{
								eColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
							}

							// A separate material is built from the stored one, so the highlight
							// affects only this draw call and never writes back into the polygon's
							// material.
							RenderingEngineBase.SharpMateral finalMat = default(RenderingEngineBase.SharpMateral);
							finalMat.m_fSpecularFactor = temp2.m_fSpecularFactor;
							finalMat.m_uiDiffuseColor = temp2.m_uiDiffuseColor;
							finalMat.m_uiEmissiveColor = finalMat.m_uiEmissiveColor.CalculateGradient(eColor, 50d);
							finalMat.m_uiSpecularColor = temp2.m_uiSpecularColor;
							finalMat.m_uiAmbientColor = temp2.m_uiAmbientColor;
							m_rd.SetMaterial(finalMat);
						}
						else
							m_rd.SetMaterial(p.m_material.matMat);


						// The axis part is drawn with depth writes off so it does not hide what
						// follows. Depth writes are switched back on before the main draw, so
						// every polygon leaves depth writing on.
						if (p.m_polyAxis != null)
						{
							m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.m_bDepthWrite, eDepthBufferMode.DepthBufferOff);
							m_rd.DrawWith3DDrawData(p.m_polyAxis);
						}
						if (p.m_mtxTransform != null)
						{
							m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.m_bDepthWrite, eDepthBufferMode.DepthBufferOn);
							m_rd.DrawWith3DDrawData(p.m_mtxTransform);
						}
					}
				}
			}

			// Restore identity world, back-face culling, fog end and the background material, so
			// later drawing starts from a known state.
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.m_bCullNone, false);

			m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.m_fFogEnd, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialBackgound);
            
            m_rd.DisableLights();
		}
}
}
