using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace ElvaRo.WPF.BindableCharting.Diag
{
    //Helper class for debug output and log file generation. Use conditional compilation with a logging flag so production client code is unaffected.
    internal static class DbgOut
    {
        /// <summary>
        /// Keys gate LogFormatIntKey output; the set starts empty, so keyed logging is off until
        /// callers add keys.
        /// </summary>
        static HashSet<string> m_hsEnabledKeys;

        static DbgOut()
        {
            m_hsEnabledKeys = new HashSet<string>();
        }

        /// <summary>
        /// Returns the live set, so callers enable keys by adding to it directly.
        /// </summary>
        public static HashSet<string> EnabledKeys { get { return m_hsEnabledKeys; } }

        /// <summary>
        /// The Int variants exist only under LANNEREN_DEBUG; release builds drop the call and its
        /// argument evaluation.
        /// </summary>
        [Conditional("LANNEREN_DEBUG")]
        internal static void LogInt(string msg)
        {
            Log(msg);
        }

        internal static void Log(string msg)
        {
        }

        [Conditional("LANNEREN_DEBUG")]
        internal static void LogFormatInt(string format, params object[] args)
        {
            LogFormat(format, args);
        }

        [Conditional("LANNEREN_DEBUG")]
        internal static void LogFormatIntKey(string key, string format, params object[] args)
        {
            // Keys are matched case sensitively under the default string comparer.
            if (m_hsEnabledKeys != null && m_hsEnabledKeys.Contains(key))
            {
                LogFormat(format, args);
            }
        }

        internal static void LogFormat(string format,params object[] args)
        {
        }

        /// <summary>
        /// Calls to this method are compiled only with DEBUG_OUT_ZoomToFit_3D.
        /// </summary>
        [Conditional("DEBUG_OUT_ZoomToFit_3D")]
        internal static void ZTFLog(string message)
        {
        }
    }
}
