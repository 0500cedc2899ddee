using System;
using System.Collections.Generic;
using System.Linq;

namespace ElvaRo.WPF.ChartingMVVM.Debug
{
    static class DiagnosticOutputs
    {
        /// <summary>
        /// Names checked by WriteIfEnabled. The default comparer makes the match case-sensitive.
        /// </summary>
        static HashSet<string> s_enabledParameters = new HashSet<string>();
        public static HashSet<string> EnabledParameters { get { return s_enabledParameters; } }

        /// <summary>
        /// Compiled only with LANNEREN_DEBUG. It forwards to WriteLine, whose body is empty.
        /// </summary>
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void WriteLineDebug(string strValue)
        {
            WriteLine(strValue);
        }


        internal static void WriteLine(string strValue)
        {
        }
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void WriteFormatDebug(string strValue, params object[] aArgValue)
        {
            WriteFormat(strValue, aArgValue);
        }





        /// <summary>
        /// The call is removed without LANNEREN_DEBUG. When the call is kept, output still happens
        /// only if the parameter name is in EnabledParameters.
        /// </summary>
        [System.Diagnostics.Conditional("LANNEREN_DEBUG")]
        internal static void WriteIfEnabled(string strParameter, string strValue,
            params object[] aArgValue)
        {
            if (s_enabledParameters != null && s_enabledParameters.Contains(strParameter))
            {
                WriteFormat(strValue, aArgValue);
            }
        }

        /// <summary>
        /// Internal diagnostic output function, that is here to separate output code versions
        /// (for example, Visual studio debugger output, console output or showing something on the screen)
        /// </summary>
        internal static void WriteFormat(string strValue, params object[] aArgValue)
        {
        }

        [System.Diagnostics.Conditional("DEBUG_OUT_ZoomToFit_3D")]
        internal static void WriteZoomToFit3D(string strValue)
        {
        }
    }
}
