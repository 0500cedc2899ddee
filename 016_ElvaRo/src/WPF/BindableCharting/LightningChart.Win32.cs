// The Win32 pieces HandleWMDPIChangedEvent (LanneRen.cs) calls: user32 SetWindowPos, the SWP_* flags it
// passes and LoWord (the low word of WM_DPICHANGED's wParam).
using System;
using System.Runtime.InteropServices;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_NOACTIVATE = 0x0010;
        private const int SWP_NOOWNERZORDER = 0x0200;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        private static int LoWord(int value)
        {
            return value & 0xFFFF;
        }
    }
}
