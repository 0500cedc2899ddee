// FrameBoxHandler: the frame box object of View3D (View3D.Construction :146 `_frameBoxHandler`, created with the view's
// FrameBox). The base is UiSettingsDependentNode: it follows the FrameBox settings and keeps the dirty flag.
// DirtySorting is what View3D.SortingDirty calls: the box is built again at the next draw.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	internal class FrameBoxHandler : UiSettingsDependentNode
	{
		private DrawData m_dd;

		internal FrameBoxHandler(IChartNode owner, FrameBox settings)
			: base(owner, settings) {}

		protected override void Dispose(bool disposing)
		{
			// The draw data is disposed only on an explicit dispose. The reference is dropped
			// either way.
			if (disposing && m_dd != null)
				m_dd.Dispose();
			m_dd = null;
			base.Dispose(disposing);
		}

		internal void DirtySorting()
		{
			FreeDrawData();
		}

		internal void Draw(IRenderingEngine engine)
		{
			if (IsUiSettingsDirty || m_dd == null)
				MakeDD(engine);
			if (m_dd != null)
				engine.DrawWithDrawData(m_dd);
		}

		internal override void FreeDrawData()
		{
			DrawData.Dispose(m_dd);
			m_dd = null;
		}

		private void MakeDD(IRenderingEngine engine)
		{
			if (!(this.m_owner is View3D))
				throw new ArgumentException("Bad owner for FrameBox.");

			// Old draw data is released before any early return, so switching to Off stops drawing
			// the previous box.
			if (m_dd != null)
				m_dd.Dispose();
			m_dd = null;
			FrameBox tSettings = Settings as FrameBox;
			if (tSettings == null)
				throw new ArgumentException("No settings defined for the FrameBox.");
			if (tSettings.StyleBinding == FrameBox.FrameBoxStyle.Off)
			{
				ClearUiSettingsDirty();
				return;
			}
			View3D owner = this.m_owner as View3D;

			ElvaRo.RenderingDefinitions.PointFloat3D pMin = new ElvaRo.RenderingDefinitions.PointFloat3D(0f, 0f, 0f);
			SizeFloat3D size = new SizeFloat3D((float)owner.m_dimensions.m_dWidth, (float)owner.m_dimensions.m_dHeight
				, (float)owner.m_dimensions.m_dDepth);
			RectFloat3D bounds = new RectFloat3D(pMin, size);

			m_dd = owner.MakeBoxBordersDrawData(bounds, tSettings.LineColorIntBinding);

			ClearUiSettingsDirty();
		}
	}
}
