/*
 * Break halts an attached debugger only in DEBUG builds and ignores its message; BreakWithMessage
 * does nothing.
 */
using System.Diagnostics;
using System.Security;
using System.Windows;

static class DebugBreaker
{

    [Conditional("DEBUG")]
    static public void Break(string message = null)
    {
        Debugger.Break();
    }


    [Conditional("LANNEREN_DEBUG")]
    static public void BreakWithMessage(string message = null)
    {
    }
}
