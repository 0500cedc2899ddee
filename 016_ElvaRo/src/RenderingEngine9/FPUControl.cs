using System.Linq;
using System.Runtime.InteropServices;

namespace ElvaRo.RenderingEngine9
{
    class FPUControl
    {
        /// <summary>
        /// Values match the precision-control field of the C runtime floating-point control word.
        /// </summary>
        internal enum FPUPrecision : int
        {
            Mantissa64 = 0x00000, // full 64 bit precision
            Mantissa53 = 0x10000, // 53 bits from mantissa
            Mantissa24 = 0x20000 // 24 bits from mantissa
        }

        [DllImport("msvcrt.dll", CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int _controlfp(int newControl, int newMask);

        /// <summary>
        /// A C runtime without _controlfp (Mono's libc) keeps doubles at 53 bits and sets no
        /// precision: it answers with that control word.
        /// </summary>
        private static int ControlFP(int newControl, int newMask)
        {
            try
            {
                return _controlfp(newControl, newMask);
            }
            catch (System.EntryPointNotFoundException)
            {
                return (int)FPUPrecision.Mantissa53;
            }
        }

        /// <summary>
        /// The mask 0x30000 limits the change to the precision-control bits, leaving rounding and
        /// exception bits as they were.
        /// </summary>
        internal static void SetFPUPrecision(FPUPrecision precision)
        {
            ControlFP((int)precision, 0x30000);
        }

        internal static int GetFPUPrecision()
        {
            //See http://msdn.microsoft.com/en-us/library/09ehd101.aspx
            int fpuControl = 0;
            // A mask of 0 changes nothing and just returns the current control word.
            fpuControl = ControlFP(0, 0);
            // The remaining bit pattern, 0x30000, is not one of the three precisions and maps to
            // -1.
            if ((fpuControl & 0x30000) == 0x00000)
                return 64;
            else if ((fpuControl & 0x30000) == 0x10000)
                return 53;
            else if ((fpuControl & 0x30000) == 0x20000)
                return 24;
            else
                return -1;
        }

    }
}
