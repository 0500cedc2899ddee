/*
 * Sets and reads the floating-point precision-control bits through the C runtime's _controlfp. The
 * mask limits each call to those bits only, and the enum values are the bit patterns passed in.
 */
using System.Runtime.InteropServices;

internal class FloatingPointControl
{
    private const int PrecisionMask = 196608;

    [DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
    private static extern int ControlFp(int newControl, int mask);

    internal static void SetPrecision(Precision precision)
    {
        ControlFp((int)precision, PrecisionMask);
    }

    internal static int GetPrecisionBits()
    {
        // A mask of 0 changes nothing and only returns the current control word. For example,
        // masked bits of 65536 give 53.
        int control = ControlFp(0, 0);
        if ((control & PrecisionMask) == 0)
        {
            return 64;
        }
        if ((control & PrecisionMask) == 65536)
        {
            return 53;
        }
        if ((control & PrecisionMask) == 131072)
        {
            return 24;
        }
        return -1;
    }

    internal enum Precision
    {
        Extended64 = 0,
        Double53 = 65536,
        Single24 = 131072,
    }
}
