/*
 * Debugger break helpers; calls compile only when DEBUG or LANNEREN_DEBUG is defined.
 */
using System.Diagnostics;

namespace ElvaRo.WPF.ChartingMVVM.Debug
{
    static class DiagnosticWarning
    {

        [Conditional("DEBUG")]
        public static void Break(string message = null)
        {
            Debugger.Break();
        }

        /// <summary>
        /// Its body is empty, so kept calls do nothing.
        /// </summary>
        [Conditional("LANNEREN_DEBUG")]
        public static void BreakDebug(string message = null)
        {
        }
    }
}
