/*
 * Assertion hooks that check nothing. Each method is conditional, so its calls drop out of builds
 * without the symbol, and the empty bodies do nothing when the symbol is defined.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal static class DebugCheck
{
	[Conditional("LIGHTNINGCHART_DEBUG")]
	internal static void Check(bool condition)
	{
	}

	[Conditional("LIGHTNINGCHART_DEBUG")]
	internal static void CheckMessage(bool condition, string message)
	{
	}

	[Conditional("LIGHTNINGCHART_DEBUG")]
	internal static void CheckDetail(bool condition, string message, string detail)
	{
	}

	[Conditional("LIGHTNINGCHART_DEBUG")]
	internal static void CheckFormat(bool condition, string message, string detail, params object[] args)
	{
	}
}
