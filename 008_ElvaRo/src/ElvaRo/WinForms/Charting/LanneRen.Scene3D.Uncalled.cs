// Uncalled members of LanneRen.Scene3D.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on a name no part declares (View3DBase.natyd, the camera-target draw data).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
		/// <summary>
		/// The marker is created, drawn and disposed in the same call, so it always follows the
		/// current camera target. The cube size is 2 on each axis.
		/// </summary>
		private void RenderCameraTarget()
		{
			if (this.lmtbs.natyd == null)
			{
				this.lmtbs.natyd = this.m_rd.MakeBoxDrawData3D(2f, 2f, 2f, new SharpDX.Vector3((float)this.lmtbs.m_camera.m_target.m_dX, (float)this.lmtbs.m_camera.m_target.m_dY, (float)this.lmtbs.m_camera.m_target.m_dZ), ColorRD.Red);
			}
			RDLight3DList lightList = LightningChart.CreateLightList(this.lmtbs);
			this.m_rd.SetLighting(lightList, this.lmtbs.m_camera.relativeViewPos);
			this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, this.lmtbs.m_camera.matView);
			this.m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, this.lmtbs.m_camera.matProjection);
			this.m_rd.DrawWith3DDrawData(this.lmtbs.natyd);
			this.m_rd.DisableAuxDepthStencilSurface();
			this.lmtbs.natyd.Dispose();
			this.lmtbs.natyd = null;
		}

    }
}
