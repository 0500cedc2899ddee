// Used by LanneRen.WindowMessages.cs and LanneRen.PropertiesAndGestures.cs. The gesture handler fills it through GetGestureInfo (user32 GESTUREINFO), so it
// has that struct's layout; the fields the handler reads keep the names it uses.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct gtayn
{
    internal uint ietse; // cbSize
    internal uint dwFlags;
    internal uint ietsg; // gesture id
    internal IntPtr hwndTarget;
    internal Points ietsi; // location, screen coordinates
    internal uint dwInstanceID;
    internal uint dwSequenceID;
    internal ulong ietsl; // gesture arguments
    internal uint cbExtraArgs;

    [StructLayout(LayoutKind.Sequential)]
    internal struct Points
    {
        internal short ahcqf;
        internal short ahcqg;
    }
}
