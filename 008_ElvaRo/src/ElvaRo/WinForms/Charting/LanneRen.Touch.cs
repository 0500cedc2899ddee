// The Win32 functions and touch state that the chart's touch and gesture handlers (LanneRen.WindowMessages.cs WndProc/ProcessTouchInput, LanneRen.PropertiesAndGestures.cs,
// LanneRen.BarGroups.cs) and its window set-up (LanneRen.ViewsAndUpdates.cs) use: the user32 touch/gesture calls under the names the callers use
// (EntryPoint gives the user32 function), the window-message and flag constants with their Win32 values, and the touch fields
// (the lmth... fields).
using System;
using System.Runtime.InteropServices;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        private const int WM_ENABLE = 0x000A;
        private const int WM_GETTEXTLENGTH = 0x000E;
        private const int WM_NCPAINT = 0x0085;
        private const int SWP_HIDEWINDOW = 0x0080;
        private const int WM_GESTURE = 0x0119;
        private const int WM_GESTURENOTIFY = 0x011A;
        private const int WM_TOUCHMOVE = 0x0240;
        private const int WM_TOUCHDOWN = 0x0241;
        private const int WM_TOUCHUP = 0x0242;
        private const int WM_DPICHANGED = 0x02E0;
        // WM_UNKNOWN1/2 (LanneRen.WindowMessages WndProc: mark the device for re-creation and redraw, RequestDeviceRecreation): both take the Win32 value of
        // WM_DISPLAYCHANGE, the message on which that step runs.
        private const int WM_UNKNOWN1 = 0x007E;
        private const int WM_UNKNOWN2 = 0x007E;
        private const uint GC_ALLGESTURES = 0x00000001;

        internal PointFloat[] globalTouchIntPointsPrev = new PointFloat[2];
        internal PointFloat[] globalTouchIntPoints_NEW = new PointFloat[2];
        internal int globalTouchCenterXPrev;
        internal int globalTouchCenterYPrev;
        internal int globalTouchCenterXNew;
        internal int globalTouchCenterYNew;
        internal float globalTouchMinDistance;
        internal PointFloat lmthn;
        internal System.Diagnostics.Stopwatch m_touchMoveRefreshTimer = new System.Diagnostics.Stopwatch();
        internal object m_multiTouchLockObj = new object();
        internal int MessageSize;

        [DllImport("user32.dll", EntryPoint = "RegisterTouchWindow", SetLastError = true)]
        private static extern bool RegisterTouchWindowNative(IntPtr hWnd, uint ulFlags);

        [DllImport("user32.dll", EntryPoint = "UnregisterTouchWindow", SetLastError = true)]
        private static extern bool UnregisterTouchWindowNative(IntPtr hWnd);

        // The view switch (LanneRen.ViewsAndUpdates SetActiveView) calls these before it sizes the new view; a user32 without the touch calls (Mono's)
        // leaves the window unregistered instead of throwing past that step.
        private static bool TryRegisterTouchWindow(IntPtr hWnd, uint ulFlags)
        {
            try { return RegisterTouchWindowNative(hWnd, ulFlags); }
            catch (TypeLoadException) { return false; }
        }

        private static bool TryUnregisterTouchWindow(IntPtr hWnd)
        {
            try { return UnregisterTouchWindowNative(hWnd); }
            catch (TypeLoadException) { return false; }
        }

        [DllImport("user32.dll", EntryPoint = "GetTouchInputInfo", SetLastError = true)]
        private static extern bool GetTouchInputInfo(IntPtr hTouchInput, int cInputs, [In, Out] global::gtayp[] pInputs, int cbSize);

        [DllImport("user32.dll", EntryPoint = "CloseTouchInputHandle", SetLastError = true)]
        private static extern bool CloseTouchInputHandle(IntPtr hTouchInput);

        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", EntryPoint = "GetGestureInfo", SetLastError = true)]
        private static extern bool GetGestureInfo(IntPtr hGestureInfo, ref global::gtayn pGestureInfo);

        [DllImport("user32.dll", EntryPoint = "SetGestureConfig", SetLastError = true)]
        private static extern bool SetGestureConfig(IntPtr hWnd, uint dwReserved, uint cIDs, [In] global::gtayo[] pGestureConfig, uint cbSize);

        [DllImport("user32.dll", EntryPoint = "CloseGestureInfoHandle", SetLastError = true)]
        private static extern bool CloseGestureInfoHandleNative(IntPtr hGestureInfo);

        private bool CloseGestureInfoHandle(IntPtr hGestureInfo)
        {
            return CloseGestureInfoHandleNative(hGestureInfo);
        }
    }
}
