/*
 * Holds process-wide parallelism settings. CoreLimit stores a flag and mirrors it into s_Input as
 * a degree of 1 or -1, and LCMultiThreadingOptions reads that value each time an options object is
 * built.
 */
using System.Threading.Tasks;
namespace ElvaRo
{
	internal static class LCMultiThreading
	{
		public struct Input
		{
			public int MaxDegreeOfParallelism;
		}

		/// <summary>
		/// Options is built before CoreLimit is assigned, while s_Input still holds 0, so it gets
		/// no limit and later CoreLimit changes never reach it. GetOptions reads the current value
		/// instead.
		/// </summary>
		static LCMultiThreading()
		{
			s_pOptions = new LCMultiThreadingOptions();
			LCMultiThreading.CoreLimit = false;
		}

		private static bool s_CoreLimit;
		public static bool CoreLimit
		{
			get { return s_CoreLimit; }
			set
			{
				s_CoreLimit = value;
				s_Input.MaxDegreeOfParallelism = value ? 1 : -1;
			}
		}

		public static Input s_Input;

		private static ParallelOptions s_pOptions;
		public static ParallelOptions Options { get { return s_pOptions; } }

		public static ParallelOptions GetOptions()
		{
			return new LCMultiThreadingOptions();
		}

		public static ParallelOptions GetOptions(ParallelOptions parentOptions)
		{
			return new LCMultiThreadingOptions(parentOptions);
		}
	}
}
