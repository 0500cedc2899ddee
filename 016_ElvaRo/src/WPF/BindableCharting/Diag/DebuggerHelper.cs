using System.Diagnostics;

namespace ElvaRo.WPF.BindableCharting.Diag
{
    internal static class DebuggerHelper
    {
        /// <summary>
        /// Compiled only in DEBUG builds; the message is not used.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Break(string message = null)
        {
            Debugger.Break();
        }
        
        /// <summary>
        /// Needs both LANNEREN_DEBUG and DEBUG to break, since it calls the DEBUG-only method.
        /// </summary>
        [Conditional("LANNEREN_DEBUG")]
        public static void ArctionBreak(string message = null)
        {
            Break(message);
        }
    }
}
