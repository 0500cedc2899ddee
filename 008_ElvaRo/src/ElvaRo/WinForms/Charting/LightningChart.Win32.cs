// The Win32 functions the chart's WM_DPICHANGED and touch handlers call (LanneRen.2.cs, LanneRen.42.cs, LanneRen.43.cs): user32
// SetWindowPos (LanneRen.2 passes the suggested window rectangle and its SWP_* flags) and LoWord (the low word of a
// message's wParam; LanneRen.43's ibjch is its high-word counterpart).
using System;
using System.Runtime.InteropServices;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        private static int LoWord(int value)
        {
            return value & 0xFFFF;
        }
    }
}
