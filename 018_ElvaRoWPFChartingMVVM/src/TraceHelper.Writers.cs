/*
 * These trace writers have empty bodies, so trace calls print nothing; TraceZoomToFit calls are
 * also dropped unless DEBUG_OUT_ZoomToFit_3D is defined.
 */
using System.Diagnostics;
using System.Windows;

static partial class TraceHelper
{

    static internal void WriteTrace(string message)
    {
    }

    static internal void WriteTraceFormat(string format, params object[] args)
    {
    }

    [Conditional("DEBUG_OUT_ZoomToFit_3D")]
    static internal void TraceZoomToFit(string message)
    {
        return;
    }
}
