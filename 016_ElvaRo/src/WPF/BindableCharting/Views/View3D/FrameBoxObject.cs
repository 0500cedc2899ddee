/*
 * Builds and draws the frame box's line geometry for a View3D owner, using a FrameBox as its
 * settings. Draw rebuilds the cached draw data through MakeDD when the node is dirty or has none,
 * then hands it to the rendering engine. FreeDrawData and Dispose release that cache.
 */
using System;

using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D; // engine-side 3D points (the public PointFloat3D is MeshModel's API type)
	#region class FrameBoxObject
	
	/// <summary>
	/// Describes- and renders the frame box, a border line near the 3D content. 
	/// </summary>
	internal class FrameBoxObject : DrawableBGListenerNode
	{
		private DrawData m_dd;

		public FrameBoxObject()
			: this(null, null) {}

		public FrameBoxObject(IChartNode owner, FrameBox settings)
			: base(owner, settings) {}

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_dd != null)
                m_dd.Dispose();
            m_dd = null;
            base.Dispose(disposing);
        }
        
		internal override void Draw(IRenderingEngine engine)
		{
			// With Style Off, MakeDD leaves m_dd null, so every Draw calls it again; it returns at
			// once and nothing is drawn.
			if (this.Dirty || m_dd == null)
				MakeDD(engine);
			if (m_dd != null)
				engine.DrawWithDrawData(m_dd);
		}
		internal override void FreeDrawData()
		{
			DrawData.Dispose(m_dd);
			m_dd = null;
		}

        public override string ToString()
        {
            return "";
        }

		private void MakeDD(IRenderingEngine engine)
		{
			if (!(this.m_owner is View3D))
				throw new ArgumentException("Bad owner for FrameBox.");

			// Old draw data is released before the style check, so switching Style to Off removes
			// the frame on the next rebuild.
			if (m_dd != null)
				m_dd.Dispose();
			m_dd = null;
			FrameBox tSettings = Settings as FrameBox;
			if (tSettings == null)
				throw new ArgumentException("No settings defined for the FrameBox.");
			if (tSettings.Style == FrameBox.FrameBoxStyle.Off)
			{
				this.UnDirty();
				return;
			}
			View3D owner = this.m_owner as View3D;

			PointFloat3D pMin = new PointFloat3D(0f, 0f, 0f);
			// The box starts at the origin and takes the owner's width, height and depth as its
			// size; for example, dimensions 100, 50, 80 span (0,0,0) to (100,50,80).
			SizeFloat3D size = new SizeFloat3D((float)owner.m_dimensions.m_dWidth, (float)owner.m_dimensions.m_dHeight
				, (float)owner.m_dimensions.m_dDepth);
			RectFloat3D bounds = new RectFloat3D(pMin, size);

			DrawData ddd = owner.MakeBoxBordersDrawData(bounds, tSettings.m_iLineColor);
			this.m_dd = ddd;
			
			// Clearing the dirty flag stops later Draw calls from rebuilding until the node is
			// marked dirty again.
			this.UnDirty();
		}
	}
	#endregion
}
