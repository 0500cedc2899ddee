using System.Diagnostics;

namespace ElvaRo
{
	/// <summary>Used for debugging purposes.</summary>
	internal static class tawen
	{
		/// <summary>Cause program to stop and break in debug mode.</summary>
		[Conditional("DEBUG")]
		public static void Excpt(string comment = null)
		{
			// Either way the call breaks into the debugger. In builds without DEBUG, the call is
			// removed.
			if (string.IsNullOrEmpty(comment))
				Debugger.Break();
			else
				Debugger.Break();
		}

		[Conditional("LANNEREN_DEBUG")]
		public static void WatchdogTimer(string comment = null)
		{
		}
	}
}
