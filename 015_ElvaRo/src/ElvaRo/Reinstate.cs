using System.Windows;
using System.Diagnostics;
namespace ElvaRo
{
	internal static class Reinstate
	{
		#region CHART EXCEPTION HANDLING

		#region debugTrackLC method
		/// <summary>
		/// Calls to these overloads are removed at compile time unless LANNEREN_DEBUG is defined,
		/// so their arguments are not evaluated in other builds.
		/// </summary>
		[Conditional("LANNEREN_DEBUG")]
		internal static void debugTrackLC(bool execute)
		{
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void debugTrackLC(bool execute, string message)
		{
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void debugTrackLC(bool execute, string message, string messageCategory)
		{
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void debugTrackLC(bool execute, string message, string messageCategory, params object[] additionalData)
		{
		}
		#endregion

		#endregion
	}
}
