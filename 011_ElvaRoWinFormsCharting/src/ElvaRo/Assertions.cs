using System;
using System.Diagnostics;

namespace ElvaRo
{
	/// <summary>
	/// Assertions.
	/// </summary>
	internal static class Assertions
	{
		/// <summary>
		/// Real Assert-function. LanneRent cannot use .NET Trace Assert, because it doesn't work in Release-mode
		/// Throw exception if assertion fails
		/// </summary>
		internal static void Assert( bool bAssertion, string strMessage )
		{
			// Throws in every build configuration, unlike the conditional variants below.
			if( !bAssertion )
				throw new Exception( String.Format( R.Internal_Error_Assert, strMessage ) );
		}

		/// <summary>
		/// Ready Assert-function.
		/// </summary>
		[Conditional("LANNEREN_DEBUG")]
		internal static void AssertReal( bool bAssertion, string strMessage )
		{
			Trace.Assert( bAssertion, strMessage );
		}

		/// ///////////////////////////
		///  Handy functions
		/// ///////////////////////////

		internal static void AssertEqualDbl( double arg1, double arg2, string message = "" )
		{
			// An empty or null message is replaced with one that shows both values. The comparison
			// is exact, with no tolerance.
			if (message == null || (message.Length == 0))
				message = String.Format(  R.C_NOT_EQUAL, arg1, arg2 );

			Assert( arg1 == arg2, message );
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void AssertEqualDblReal( double arg1, double arg2, string message )
		{
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void AssertEqualDblReal( double arg1, double arg2, double arg3, string message )
		{
		}

		internal static void AssertEqualLong( long arg1, long arg2, string message  )
		{
			Assert( arg1 == arg2, message );
		}

		[Conditional("LANNEREN_DEBUG")]
		internal static void AssertEqualLongReal( long arg1, long arg2, string message  )
		{
		}

		internal static void Unimplemented( string arg )
		{
		}
	}
}
