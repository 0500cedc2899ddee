using System;
using System.Diagnostics;
using ElvaRo;

namespace ElvaRo
{
	/// <summary>Contains debug asserts.</summary>
	internal static class debug
	{
		#region asserts
		/// <summary>Throws an exception, if the predicate fails.</summary>
		internal static void Assert(bool predicate, string warning)
		{
			// This runs in every build, unlike the Assert32 overloads, and throws a plain
			// Exception carrying the warning.
			if (!predicate)
				throw new Exception(string.Format(global::tawgm.rbqwg(17776), warning));
		}


		/// <summary>Debug-only assert. Used with conditional 'LANNEREN_DEBUG' compiler directive.</summary>
		[System.Diagnostics.Conditional("LANNEREN_DEBUG")]
		internal static void Assert32(bool predicate, string warning)
		{
		}


		/// <summary>Throws an exception, if the actual and expected value do not match.</summary>
		internal static void Assert(double expected, double actual, string warningDetails = "")
		{
			// Null or empty details are replaced with a message built from both values.
			if (warningDetails == null || warningDetails.Length == 0)
				warningDetails = string.Format(global::tawgm.rbqwg(17608), expected, actual);

			// This is exact equality, so values that differ only by rounding, such as 0.1 + 0.2
			// and 0.3, fail.
			Assert(actual == expected, warningDetails);
		}


		/// <summary>Debug-only assert. Used with conditional 'LANNEREN_DEBUG' compiler directive.</summary>
		[System.Diagnostics.Conditional("LANNEREN_DEBUG")]
		internal static void Assert32(double expected, double actual, string errmsg)
		{
		}

		/// <summary>
		/// Because of the Conditional attribute, calls and their argument evaluation are dropped
		/// unless LANNEREN_DEBUG is defined.
		/// </summary>
		[System.Diagnostics.Conditional("LANNEREN_DEBUG")]
		internal static void Assert32(double expected, double actual, double tolerance, string errmsg)
		{
		}


		/// <summary>Throws an exception, if the actual and expected value do not match.</summary>
		internal static void Assert(long expected, long actual, string warningDetails)
		{
			Assert(actual == expected, warningDetails);
		}


		/// <summary>Debug-only assert. Used with conditional 'LANNEREN_DEBUG' compiler directive.</summary>
		[System.Diagnostics.Conditional("LANNEREN_DEBUG")]
		internal static void Assert32(long expected, long actual, string errmsg)
		{
		}


		/// <summary>Receives a warning; does nothing.</summary>
		internal static void Warning(string warning)
		{
		}
		#endregion
	}
}
