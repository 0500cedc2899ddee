/*
 * Assertion helpers: IsTrue throws an Exception when its condition is false, and AreEqual compares
 * with == and then goes through IsTrue. Methods marked Conditional on LANNEREN_DEBUG drop out of
 * their callers, argument evaluation included, when that symbol is undefined.
 */
using System;
using System.Diagnostics;
using ElvaRo.WPF.Charting;

namespace ElvaRo.WPF.Charting.Diag
{
	internal static class  Asserts
	{
	

		internal static void IsTrue(bool condition, string message)
		{
			if (!condition)
				throw new Exception(string.Format("Assert encountered with message '{0}'. This usually indicates a serious problem. Please contact LightningChart support.", message));
		}
	

		/// <summary>
		/// Calls to this method are removed entirely unless LANNEREN_DEBUG is defined, so the
		/// condition expression is not evaluated either.
		/// </summary>
		[Conditional("LANNEREN_DEBUG")]
		internal static void IsTrueDev(bool condition, string message)
		{
			// Trace.Assert is itself conditional on TRACE, so reporting also needs that symbol.
			Trace.Assert(condition, message);
		}

		internal static void AreEqual(double expected, double actual, string message = "")
		{
			if (message == null || message.Length == 0)
			{
				// For example, expected 2 and actual 3 puts both values into the default message.
				message = string.Format("Assert failed, expected value '{0}' does not match actual value '{1}'", expected, actual);
			}
			// The comparison is exact, so 0.1 + 0.2 against 0.3 fails.
			Asserts.IsTrue(expected == actual, message);
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void AreEqualDev(double expected, double actual, string message)
		{
		}
	
		[Conditional("LANNEREN_DEBUG")]
		internal static void AreEqualDev(double expected, double actual, double delta, string message)
		{
		}

		internal static void AreEqual(long expected, long actual, string message)
		{
			Asserts.IsTrue(expected == actual, message);
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void AreEqualDev(long expected, long actual, string message)
		{
		}

		internal static void AssertDev(string message)
		{
		}
	  
	}
}
