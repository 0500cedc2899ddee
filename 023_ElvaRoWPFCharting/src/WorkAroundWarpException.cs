/*
 * Declares an exception type with no members of its own; each of its four constructors passes its
 * arguments unchanged to the matching System.Exception constructor, including the protected one
 * used for deserialization.
 */
#region Using directives

using System;
using System.Runtime.Serialization;

#endregion

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Derives directly from Exception, so handlers that catch Exception also catch it.
    /// </summary>
    public class WorkAroundWarpException : Exception
    {
        /// <summary>
        /// Leaves the message to the default that Exception supplies.
        /// </summary>
        public WorkAroundWarpException()
        {
        }

        /// <param name="message"></param>
        public WorkAroundWarpException(string message)
            : base(message)
        {
        }

        /// <param name="message"></param>
        /// <param name="inner"></param>
        public WorkAroundWarpException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <param name="info"></param>
        /// <param name="context"></param>
        protected WorkAroundWarpException(
        SerializationInfo info,
        StreamingContext context)
            : base(info, context)
        {
        }

    }
}
