// ViewFrameBox: the 3D view's frame-box node. View3D creates it under this name (View3D.cs, `new Components.ViewFrameBox(this,
// m_frameBoxInt)`) and as _3dClickTest (View3D.HitTestAndWheel's OnDeserialized), and keeps it in natxx (FrameBoxObject), on SettingsChartNode
// (ChartNode.cs), which follows the FrameBox settings. Its drawing (Draw/MakeDD) is reached from the 3D pass through View3D.dgnex
// (DrawFrameBox): the box edges as one line draw data, rebuilt while the settings are dirty.
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.Components
{
	internal class ViewFrameBox : SettingsChartNode
	{
		internal ViewFrameBox(IChartNode owner, FrameBox settings)
			: base(owner, settings)
		{
		}

		private DrawData m_dd;

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_dd != null)
				m_dd.Dispose();
			m_dd = null;
			base.Dispose(disposing);
		}

		internal void Draw(IRenderingEngine engine)
		{
			if (m_UiSettingsUpdate || m_dd == null)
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
			View3D owner = m_Parent as View3D;
			if (owner == null)
				throw new System.ArgumentException("Bad owner for FrameBox.");
			if (m_dd != null)
				m_dd.Dispose();
			m_dd = null;
			FrameBox settings = UiSettings as FrameBox;
			if (settings == null)
				throw new System.ArgumentException("No settings defined for the FrameBox.");
			if (settings.StyleInt != FrameBox.FrameBoxStyle.Off)
			{
				SizeFloat3D size = new SizeFloat3D((float)owner.m_dimensions.m_dWidth, (float)owner.m_dimensions.m_dHeight, (float)owner.m_dimensions.m_dDepth);
				m_dd = owner.MakeBoxBordersDrawData(new RectFloat3D(new ElvaRo.RenderingDefinitions.PointFloat3D(0f, 0f, 0f), size), settings.LineColorInt);
			}
			m_UiSettingsUpdate = false;
		}

		public override string ToString()
		{
			return "";
		}
	}
}
