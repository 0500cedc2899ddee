// amxit: the WM_DPICHANGED handler that WndProcHook (LightningChart.ManipulationAndThemes) calls. amxku updates the DPI and amxbu is the
// factor it writes; ReleaseAssets frees the draw data, applyPixelAlignmentOffset updates the pixel offset and
// requestUpdate (LanneRen.BarsAndTouch) requests a render (LightningChart.ManipulationAndThemes also calls it on WM_DISPLAYCHANGE). It reads
// m_fDPIFromMonitor, the OnDPIChanged event of the public DPIChangedHandler delegate (LightningChart.NestedTypes), user32
// SetWindowPos with the SWP_* flags it passes, and LoWord.
using System;
using System.Runtime.InteropServices;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal float m_fDPIFromMonitor;

        /// <summary>
        /// Occurs when the monitor DPI of the chart's window changes.
        /// </summary>
        public event DPIChangedHandler OnDPIChanged;

        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_NOACTIVATE = 0x0010;
        private const int SWP_NOOWNERZORDER = 0x0200;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        private static int LoWord(int value)
        {
            return value & 0xFFFF;
        }

        private unsafe void HandleWMDPIChangedEvent(IntPtr hWnd, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            float oldDpi = amxbu;
            float oldMonitorDpi = m_fDPIFromMonitor;

            // The low word of wParam carries the new DPI. It is stored before the DPI update so the
            // coefficient is recomputed from it.
            m_fDPIFromMonitor = LoWord(wParam.ToInt32());
            amxku();

            bool allowDpiChangeInduceWindowResize = false;
            if (m_chartOptions != null)
            {
                allowDpiChangeInduceWindowResize = m_chartOptions.m_bAllowDPIChangeInduceWindowResize;
            }
            // The layout must be refreshed if either the raw monitor value or the derived
            // coefficient moved.
            bool dpiChanged = m_fDPIFromMonitor != oldMonitorDpi || oldDpi != amxbu;

            // Cached draw data is sized for the old DPI, so it is always freed here.
            ReleaseAssets(true);
            applyPixelAlignmentOffset();

            // It stays true unless the window is resized below. Only then is the render request
            // skipped, because the resize leads to a redraw anyway.
            bool dpiChangeHandled = true;
            if (dpiChanged)
            {
                if (OnDPIChanged != null)
                {
                    // The handler gets the monitor DPI as both its X and its Y DPI. It can clear
                    // allowDpiChangeInduceWindowResize to stop the resize below.
                    OnDPIChanged(this, m_fDPIFromMonitor, m_fDPIFromMonitor, ref allowDpiChangeInduceWindowResize);
                }
                if (allowDpiChangeInduceWindowResize)
                {
                    // lParam points to the suggested window rectangle in screen coordinates.
                    RECT* newSize = (RECT*)lParam;
                    if (newSize != null)
                    {
                        SetWindowPos(hWnd, 0, newSize->left, newSize->top, newSize->right - newSize->left, newSize->bottom - newSize->top, (uint)(SWP_NOZORDER | SWP_NOACTIVATE | SWP_NOOWNERZORDER));
                        dpiChangeHandled = false;
                    }
                    handled = true;
                }
            }

            if (dpiChangeHandled)
            {
                requestUpdate();
            }
        }
    }
}
