// Used by LanneRen.WindowMessages.cs. The touch handler reads this struct through GetTouchInputInfo (user32 TOUCHINPUT), so it has that
// struct's layout; the fields the handler reads keep the names it uses.
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct gtayp
{
    internal int aocrc; // x, hundredths of a pixel
    internal int aocrd; // y, hundredths of a pixel
    internal IntPtr hSource;
    internal int dwID;
    internal int aocrg; // flags: 1 move, 2 down, 4 up
    internal int dwMask;
    internal int dwTime;
    internal IntPtr dwExtraInfo;
    internal int cxContact;
    internal int cyContact;
}
