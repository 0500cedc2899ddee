using System;
using System.Collections.Generic;

/// <summary>
/// A collection of methods to output debug trace and messages.
/// </summary>
static partial class TraceHelper
{
    static System.Collections.Generic.HashSet<string> traceVariables;

    static TraceHelper()
    {
        traceVariables = new System.Collections.Generic.HashSet<string>();
    }

    /// <summary>
    /// Returns the live set; adding a name enables TraceVariable output for that name.
    /// </summary>
    static public System.Collections.Generic.HashSet<string> TraceVariables
    {
        get { return traceVariables; }
    }

    /// <summary>
    /// Writes a trace message in debug builds.
    /// </summary>
    /// <param name="message">The message.</param>
    [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
    static internal void TraceExpression(string message)
    {
        WriteTrace(message);
    }

    [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
    static internal void TraceFormat(string format, params object[] args)
    {
        WriteTraceFormat(format, args);
    }

    [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
    static internal void TraceVariable(string traceVariable, string format, params object[] args)
    {
        // Writes only for names present in TraceVariables.
        if (traceVariables != null)
        {
            if (traceVariables.Contains(traceVariable))
            {
                WriteTraceFormat(format, args);
            }
        }
    }
}
