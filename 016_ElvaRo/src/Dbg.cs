/*
 * Wraps Debug.Assert in overloads marked Conditional on LIGHTNINGCHART_DEBUG. The compiler drops
 * each call, including the evaluation of its arguments, wherever that symbol is undefined at the
 * call site.
 */
#define LIGHTNINGCHART_DEBUG

using System;
using SDC = System.Diagnostics.Contracts;
using System.Diagnostics;

namespace ElvaRo
{
    internal static class Dbg
    {
        /// <summary>
        /// The #define above applies only to this file, so callers in other files need the symbol
        /// defined in their own build for their calls to stay. Calls that do stay still reach
        /// Debug.Assert, which itself only acts when DEBUG is defined.
        /// </summary>
        [Conditional("LIGHTNINGCHART_DEBUG")]
        internal static void Assert(bool condition)
        {
            Debug.Assert(condition);
        }

        [Conditional("LIGHTNINGCHART_DEBUG")]
        internal static void Assert(bool condition, String message)
        {
            Debug.Assert(condition, message);
        }

        [Conditional("LIGHTNINGCHART_DEBUG")]
        internal static void Assert(bool condition, String message, String detailMessage)
        {
            Debug.Assert(condition, message, detailMessage);
        }

        [Conditional("LIGHTNINGCHART_DEBUG")]
        internal static void Assert(bool condition, String message, String detailMessage, params object[] args)
        {
            Debug.Assert(condition, message, detailMessage, args);
        }    
    }
}
