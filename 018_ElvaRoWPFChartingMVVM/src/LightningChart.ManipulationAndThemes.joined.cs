// HandleWMDPIChangedEvent: the WM_DPICHANGED handler that WndProcHook (LightningChart.34) calls; declared in no 017/018 piece (017 LightningChart.32's hook
// calls it CheckHandleNewDPI, declared nowhere either). Joined from 016 LanneRen.cs :19 HandleWMDPIChangedEvent with this flavour's names:
// 016 UpdateDPI = amxku, m_fDPIXCoeff = amxbu (the factor amxku writes), FreeAllDrawData = ReleaseAssets, UpdatePixelOffset =
// applyPixelAlignmentOffset, RequestRenderingWpf = requestUpdate (LanneRen.9, same body; LightningChart.34 calls it on WM_DISPLAYCHANGE
// where 016 LanneRen.30 :462 calls RequestRenderingWpf). The pieces it reads that no part of this flavour declares are declared as 016
// declares them: m_fDPIFromMonitor (016 LightningChart.Fields :85), the OnDPIChanged event of this flavour's public DPIChangedHandler
// delegate (LightningChart.35; 016 LightningChart.Fields :286, 008 LanneRen.2 raises it at the same step), user32 SetWindowPos with the
// SWP_* flags it passes and LoWord (016 LightningChart.Win32.cs; values as 008 LanneRen.2 declares them).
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
