// The Win32 functions the chart's WM_DPICHANGED and touch handlers call (LanneRen.ViewsAndUpdates.cs, LanneRen.WindowMessages.cs, LanneRen.PropertiesAndGestures.cs): user32
// SetWindowPos (LanneRen.ViewsAndUpdates passes the suggested window rectangle and its SWP_* flags) and LoWord (the low word of a
// message's wParam; LanneRen.PropertiesAndGestures's ibjch is its high-word counterpart).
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
