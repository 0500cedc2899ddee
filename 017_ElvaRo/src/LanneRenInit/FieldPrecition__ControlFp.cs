/*
 * Reads and sets the x87 floating-point precision through _controlfp from msvcrt. The mask 0x30000
 * selects the precision-control bits, and SetPrecision changes only those. GetPrecision reads them
 * with mask 0 and returns 64, 53, 24, or -1 for the remaining pattern.
 */
using System.Runtime.InteropServices;

namespace LanneRenInit
{
    class FieldPrecition__ControlFp
    {
        //Precition system
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int _controlfp(int new_value, int mask);

        internal enum PrecisionType
        {
            _64Bit = 0x0,
            _53Bit = 0x10000,
            _24Bit = 0x20000
        };

        internal static void SetPrecision(PrecisionType newPrecision)
        {
            _controlfp((int)newPrecision, 0x30000);
        }

        internal static int GetPrecision()
        {
            int _current = 0;

            _current = _controlfp(0, 0);

            if ((_current & 0x30000) == 0x0)
                return 64;
            else if ((_current & 0x30000) == 0x10000)
                return 53;
            else if ((_current & 0x30000) == 0x20000)
                return 24;
            else
                return -1;
        }
    }
}
