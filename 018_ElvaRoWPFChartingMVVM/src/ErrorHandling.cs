using System;
using System.Diagnostics;
using System.Windows;

static class ErrorHandling
{
    /// <summary>
    /// Throws exception if the condition is false.
    /// </summary>
    /// <param name="condition">If true the expression is ok</param>
    /// <param name="message">Message included in the exception</param>
    static internal void Verify(bool condition, string message)
    {
        // The message follows the fixed prefix with no separator; always a plain Exception.
        if (condition == false) throw new Exception( string.Format( "::exception_thrown{0}", message));
    }

    /// <summary>
    /// Asserts the condition in debug builds. No code generation on release build.
    /// </summary>
    /// <param name="condition">The condition expression.</param>
    /// <param name="message">Assertation message.</param>
    [Conditional("LANNEREN_DEBUG")]
    static internal void DebugAssert(bool condition, string message)
    {
        // Calls, and the evaluation of their arguments, are removed unless LANNEREN_DEBUG is
        // defined where they are made.
        Trace.Assert(condition, message);
    }

    static internal void VerifyEqual(double f1, double f2, string cs_a_message = "")
    {
        // A null or empty message gets a default built from both values placed back to back.
        if (cs_a_message == null || cs_a_message.Length == 0)
            cs_a_message = string.Format("::data_tolerance{0}{1}", f1, f2);
        // Exact comparison with no tolerance, so 0.1 + 0.2 against 0.3 fails.
        Verify( f1 == f2, cs_a_message );
    }

    /// <summary>
    /// Empty body; calls are removed anyway unless LANNEREN_DEBUG is defined.
    /// </summary>
    [Conditional("LANNEREN_DEBUG")]
    static internal void DebugVerifyEqual(double f1, double f2, string cs_a_message)
    {
    }

    [Conditional("LANNEREN_DEBUG")]
    static internal void DebugVerifyEqual(double f1, double f2, double f3, string cs_a_message)
    {
    }


    static internal void VerifyEqual(Int64 i64_1, Int64 i64_2, string cs_a_message)
    {
        Verify( i64_1 == i64_2, cs_a_message );
    }

    [Conditional("LANNEREN_DEBUG")]
    static internal void DebugVerifyEqual(Int64 i64_1, Int64 i64_2, string cs_a_message)
    {
    }

    static internal void TraceMessage(string message)
    {
    }
}
