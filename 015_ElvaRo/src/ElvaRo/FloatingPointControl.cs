/*
 * Reads and sets the precision-control field of the floating-point control word through the C
 * runtime's _controlfp, and reports the current setting as a bit count.
 */
using System.Runtime.InteropServices;
namespace ElvaRo
{
	internal class FloatingPointControl
	{
		private const int PrecisionMask = 0x30000;

		internal enum Precision : int
		{
			Bits64 = 0,
			Bits53 = 0x10000,
			Bits24 = 0x20000,
		}

		[DllImport("msvcrt.dll", EntryPoint = "_controlfp", CallingConvention = CallingConvention.Cdecl)]
		private static extern int ControlFP(int newControl, int mask);

		internal static void SetPrecision(Precision precision)
		{
			ControlFP((int)precision, PrecisionMask);
		}

		/// <summary>
		/// A zero mask makes _controlfp return the current word without changing it. Masking with
		/// 0x30000 keeps only the precision field, and the one pattern outside the enum gives -1.
		/// </summary>
		internal static int GetPrecisionBits()
		{
			int precision = ControlFP(0, 0) & PrecisionMask;
			if (precision == (int)Precision.Bits64)
			{
				return 64;
			}
			if (precision == (int)Precision.Bits53)
			{
				return 53;
			}
			if (precision == (int)Precision.Bits24)
			{
				return 24;
			}
			return -1;
		}
	}
}
