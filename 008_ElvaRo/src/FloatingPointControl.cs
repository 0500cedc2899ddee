/*
 * Reads and sets the x87 floating-point precision-control bits through the C runtime's _controlfp;
 * the enum values are the bit patterns under the 0x30000 mask.
 */
using System.Runtime.InteropServices;

internal class FloatingPointControl
{
    [DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
    private static extern int ControlFp(int newcw, int mask);
    internal enum PrecisionMode
    {
        Precision64 = 0x0,
        Precision53 = 0x10000,
        Precision24 = 0x20000,
    }

    internal static void SetPrecision(FloatingPointControl.PrecisionMode mode)
    {
        FloatingPointControl.ControlFp((int)mode, 0x30000);
    }

    internal static int GetPrecision()
    {
        int fcw = 0;
        // A zero mask only reads the control word, leaving it unchanged.
        fcw = FloatingPointControl.ControlFp(0, 0);
        // The masked bits map 0 to 64, 0x10000 to 53, 0x20000 to 24, and any other pattern to -1.
        if ((fcw & 0x30000L) == 0)
            return 64;
        if ((fcw & 0x30000L) == 0x10000L)
            return 53;
        if ((fcw & 0x30000L) == 0x20000L)
            return 24;
        return -1;
    }
}
