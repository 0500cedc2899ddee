using System.Diagnostics;

namespace ElvaRo.WPF.Charting.Diag
{
	/// <summary>
	/// Helper class to place breakpoints after DEBUG and LANNEREN_DEBUG compiler directives
	/// </summary>
	internal static class DebuggerHelper
	{
		[Conditional("DEBUG")]
		public static void Break(string message = null)
		{
			// The message is written first so it is visible in the output window when execution
			// stops.
			if (!string.IsNullOrEmpty(message)) Debug.WriteLine(message);
			Debugger.Break();
		}

		[Conditional("LANNEREN_DEBUG")]
		public static void ArctionBreak(string message = null)
		{
			// Needs both LANNEREN_DEBUG here and DEBUG on Break for the break to occur.
			Break(message);
		}
	}

}
