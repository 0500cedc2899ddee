/*
 * Reads and sets the x87 floating-point precision through the C runtime's _controlfp, touching
 * only the precision-control bits selected by the mask 0x30000.
 */
using System.Runtime.InteropServices;


namespace ElvaRo.RenderingEngine9
{
    internal class FPUControl
    {
        internal enum FPUPrecision : int
        {
            Mantissa64 = 0,
            Mantissa53 = 0x10000,
            Mantissa24 = 0x20000
        }

        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int _controlfp(int newControl, int newMask);

        internal static void SetFPUPrecision(FPUPrecision precision)
        {
            int precisionInt = (int)precision;
            _controlfp(precisionInt, 0x30000);
        }

        internal static int GetFPUPrecision()
        {
            int currentValue = 0;
            // A zero mask changes nothing, so this call only reads the control word; the bits map
            // to 64, 53 or 24 mantissa bits, and -1 covers the remaining pattern 0x30000.
            currentValue = _controlfp(0, 0);
            if ((currentValue & 0x30000) == 0)
                return 64;
            else if ((currentValue & 0x30000) == 0x10000)
                return 53;
            else if ((currentValue & 0x30000) == 0x20000)
                return 24;
            else
                return -1;
        }
    }
}
