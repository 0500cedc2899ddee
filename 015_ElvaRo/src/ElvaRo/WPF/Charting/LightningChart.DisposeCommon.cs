// DisposeCommon, the release work of the chart's Dispose(bool), which calls it last.
using System.Windows.Interop;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        private void DisposeCommon(bool Disposing)
        {
            m_stopWatchUpdateManipulationDeltaInterval = null;
            if (Disposing)
            {
                lock (rbizw)
                {
                    rbizv = RenderingState.DrawingDisabled;
                }
                StopTimer(ref rbiwa, DelayedDraw);
                StopTimer(ref m_deviceRecreateTimer, OnDeviceRecreateTimerTick);
                StopTimer(ref m_chartCountDownTimeRedErrorTimer, OnCountDownTimeRedErrorTimerTimerTick);
                StopTimer(ref m_effectControllerTimer, m_effectControllerTimer_Tick);
                ReleaseDrawResources(ElvaRo.Common.InternalEnums.FreeDrawDataReason.Disposing);
                FreeDrawData(false);
                if (m_effectStopWatch != null)
                    m_effectStopWatch.Stop();
                if (m_fillBackground != null)
                    m_fillBackground.Dispose();
                if (rbiww != null)
                    rbiww.Dispose();
                if (rbiwx != null)
                    rbiwx.Dispose();
                if (rbiwy != null)
                    rbiwy.Dispose();
                if (m_listHorizontalScrollBars != null)
                {
                    int count = m_listHorizontalScrollBars.Count;
                    for (int j = 0; j < count; j++)
                        m_listHorizontalScrollBars[j].Dispose();
                    m_listHorizontalScrollBars.Clear();
                }
                if (m_listVerticalScrollBars != null)
                {
                    int count = m_listVerticalScrollBars.Count;
                    for (int j = 0; j < count; j++)
                        m_listVerticalScrollBars[j].Dispose();
                    m_listVerticalScrollBars.Clear();
                }
                if (m_renderOptions != null)
                    m_renderOptions.Dispose();
                ResetTitlePosition();
                if (m_title != null)
                    m_title.Dispose();
                if (m_view3D != null)
                    m_view3D.Dispose();
                if (m_viewPie3D != null)
                    m_viewPie3D.Dispose();
                if (m_viewPolar != null)
                    m_viewPolar.Dispose();
                if (m_viewSmith != null)
                    m_viewSmith.Dispose();
                if (m_viewXY != null)
                    m_viewXY.Dispose();
                if (Content is System.IDisposable)
                    (Content as System.IDisposable).Dispose();
                if (m_CustomDynamicTheme != null)
                    m_CustomDynamicTheme.Dispose();
                if (m_DynamicTheme != null)
                    m_DynamicTheme.Dispose();
                if (m_imageWPF != null)
                    m_imageWPF.Source = null;
                if (m_presentationTarget != null)
                {
                    // The engine is detached from the image before the back buffer is cleared, inside Lock/Unlock.
                    if (m_rd != null)
                        m_rd.SetWPFImage(null);
                    m_presentationTarget.Lock();
                    m_presentationTarget.SetBackBuffer(D3DResourceType.IDirect3DSurface9, System.IntPtr.Zero);
                    m_presentationTarget.Unlock();
                }
                if (m_canvas != null)
                    m_canvas.Children.Clear();
                if (m_rd != null)
                    m_rd.SetWPFImage(null);
                DisposeRenderingEngines(Disposing);
                Content = null;
                if (m_chartOptions != null)
                    m_chartOptions.Dispose();
            }
            else
            {
                DisposeRenderingEngines(Disposing);
            }
            m_chartCountDownTimeRedErrorTimer = null;
            m_deviceRecreateTimer = null;
            m_effectControllerTimer = null;
            rbiwd = null;
            m_effectStopWatch = null;
            m_fillBackground = null;
            rbiww = null;
            rbiwx = null;
            rbiwy = null;
            m_listHorizontalScrollBars = null;
            m_listVerticalScrollBars = null;
            m_objTimeredErrorSender = null;
            m_renderOptions = null;
            m_title = null;
            m_CustomDynamicTheme = null;
            m_DynamicTheme = null;
            m_view3D = null;
            m_viewPie3D = null;
            m_viewPolar = null;
            m_viewSmith = null;
            m_viewXY = null;
        }
    }
}
