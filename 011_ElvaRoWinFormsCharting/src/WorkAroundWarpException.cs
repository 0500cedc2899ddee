/*
 * Exception type with the standard constructor set, adding no members of its own.
 */
using System;
using System.Runtime.Serialization;
namespace ElvaRo.WinForms.Charting
{

    // User defined exception
    public class WorkAroundWarpException : Exception
    {
        public WorkAroundWarpException()
        {
        }

        public WorkAroundWarpException(string message)
            : base(message)
        {
        }

        public WorkAroundWarpException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor, which lets the base Exception restore its state from
        /// SerializationInfo.
        /// </summary>
        protected WorkAroundWarpException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

}
