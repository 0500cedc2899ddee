/*
 * Draws the outline box of a 3D view, caching the rendering engine's draw data between draws. Draw
 * rebuilds the data through MakeDD when the settings changed or no data exists. MakeDD requires
 * the parent to be a View3D and the settings to be a FrameBox. It spans a box from the origin to
 * the view's width, height and depth and uses the settings' line color. Dispose and FreeDrawData
 * release the cached data.
 */
using System;
using ElvaRo.WPF.Charting.Views;
using System.Windows.Media.Media3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Item for drawing FrameBox
    /// </summary>
    internal class FrameBoxObject : DrawableBGListenerNode
    {
        /// <summary>
        /// Passes null owner and settings to the main constructor.
        /// </summary>
        public FrameBoxObject() : this(null, null) { }

        //DirectX draw data.
        ElvaRo.RenderingEngine.DrawData m_dd = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner for this frame box item.</param>
        /// <param name="settings">Settings for this frame box item.</param>
        public FrameBoxObject(IChartNode owner, FrameBox settings) : base(owner, settings)
        {
        }

        /// <summary>
        /// Free allocated Direct3D resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Draw data is disposed only on the disposing path, but the reference is cleared on
            // both paths.
            if (disposing)
            {
                //Free managed resources here.
                if (m_dd != null) m_dd.Dispose();
            }

            //Free unmanaged resources here.
            m_dd = null;

            //Call base class.
            base.Dispose(disposing);
        }

        // Draw.
        internal override void Draw(ElvaRo.RenderingEngine.IRenderingEngine engine)
        {
            //Check the DATA and process it if necessary.
            if (SettingsChanged || m_dd == null) MakeDD(engine);

            // With style Off, MakeDD leaves no data, so nothing is drawn and the next Draw calls
            // MakeDD again.
            if (m_dd != null)
                engine.DrawWithDrawData(m_dd);
        }

        internal override void FreeDrawData()
        {
            ElvaRo.RenderingEngine.DrawData.Dispose(m_dd);
            m_dd = null;
        }

        public override string ToString()
        {
            return string.Format("FrameBoxObject");
        }

        // Generate DrawData for FrameBox.
        private void MakeDD(ElvaRo.RenderingEngine.IRenderingEngine engine)
        {
            if (!(m_Parent is View3D)) throw new ArgumentException("Bad owner for FrameBox.");

            // The previous draw data is disposed before being replaced.
            if (m_dd != null) m_dd.Dispose();
            m_dd = null;

            FrameBox settings = UiSettings as FrameBox;
            if (settings == null) throw new ArgumentException("No settings defined for the FrameBox.");

            switch (settings.Style)
            {
                case FrameBox.FrameBoxStyle.Off:
                    {
                        // Style Off clears the changed flag and returns without building any data.
                        ClearSettingsChanged();
                        return;
                    }
            }

            View3D view3D = m_Parent as View3D;

            ElvaRo.RenderingDefinitions.PointFloat3D o = new ElvaRo.RenderingDefinitions.PointFloat3D(0.0f, 0.0f, 0.0f);
            // The box runs from the origin to the view's dimensions, cast from double to float.
            SizeFloat3D size = new SizeFloat3D((float)view3D.m_dimensions.m_dWidth, (float)view3D.m_dimensions.m_dHeight, (float)view3D.m_dimensions.m_dDepth);
            ElvaRo.RenderingDefinitions.RectFloat3D rectBox = new ElvaRo.RenderingDefinitions.RectFloat3D(o, size);

            ElvaRo.RenderingEngine.DrawData dd = view3D.MakeBoxBordersDrawData(rectBox, settings.m_iLineColor);

            m_dd = dd;

            // Clearing the flag after the rebuild lets later Draw calls reuse the cached data
            // until the settings change again.
            ClearSettingsChanged();
        }
    }
}
