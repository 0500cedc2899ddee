// Used by LanneRen.WindowMessages.cs (WM_GESTURENOTIFY). Passed to SetGestureConfig (user32 GESTURECONFIG), so it has that struct's layout;
// pnsin is the field the caller sets (the wanted gestures).
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct gtayo
{
    internal uint dwID;
    internal uint pnsin;
    internal uint dwBlock;
}
