/*
 * Builds and draws the wireframe box for a View3D's FrameBox settings. RenderDataUpdate rebuilds
 * the draw object when data is dirty or missing and then draws it, while FreeDrawData and Dispose
 * release it.
 */
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    internal class FrameBoxImpl : UiSettingsImpl
    {
        private SimpleDrawImpl m_frameBox;

        public FrameBoxImpl() : this(null, null) { }
        public FrameBoxImpl(IChartNode owner, FrameBox _settings_) : base(owner, _settings_) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_frameBox != null)
            {
                m_frameBox.Dispose();
            }
            m_frameBox = null;
            base.Dispose(disposing);
        }


        internal override void RenderDataUpdate(IRenderingEngine renderer)
        {
            if (m_dataDirty || m_frameBox == null)
            {
                calculateDrawingData(renderer);
            }

            if (m_frameBox != null)
            {
                renderer.InvokeDraw(m_frameBox);
            }
        }

        internal override void FreeDrawData()
        {
            SimpleDrawImpl.Free(m_frameBox);
            m_frameBox = null;
        }

        public override string ToString()
        {
            return "";
        }

        #region Private methods

        /// <summary>
        /// Requires a View3D owner and FrameBox settings and throws otherwise. With Style Off no
        /// draw object is made, so m_frameBox stays null and every RenderDataUpdate comes back
        /// here.
        /// </summary>
        private void calculateDrawingData(IRenderingEngine renderer)
        {
            if (!(m_owner is View3D))
            {
                throw new ArgumentException("Owner must be view 3D");
            }

            // The old draw object is disposed before the style check, so switching to Off also
            // removes what was drawn.
            if (m_frameBox != null)
            {
                m_frameBox.Dispose();
            }
            m_frameBox = null;

            FrameBox framebox = m_uiSettings as FrameBox;
            if (framebox == null)
            {
                throw new ArgumentException("Wrong UI settings type for FrameBox");
            }

            if (framebox.Style == FrameBox.FrameBoxStyle.Off)
            {
                _committNewData();
                return;
            }

            View3D view = (m_owner as View3D);

            RenderingDefinitions.PointFloat3D point = new RenderingDefinitions.PointFloat3D(0, 0, 0);
            // The box starts at the origin with the view's dimensions as its size; for example,
            // width 100, height 50 and depth 80 become the float size 100, 50, 80.
            RenderingDefinitions.SizeFloat3D size = new RenderingDefinitions.SizeFloat3D((float)view.m_dimensions.m_dWidth, (float)view.m_dimensions.m_dHeight, (float)view.m_dimensions.m_dDepth);
            Box3D textBox = new Box3D(point, size);

            // The line color is the ARGB integer that FrameBox keeps in step with its LineColor
            // property.
            SimpleDrawImpl frameBox = view._makeBoxWireframe(textBox, framebox.LineColorIntBinding);
            m_frameBox = frameBox;
            _committNewData();
        }

        #endregion Private methods
    }
}
