/*
 * Declares an exception type with the usual four constructors, each passing its arguments straight
 * to Exception; the protected one rebuilds an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.BindableCharting {
    public class WorkAroundWarpException : Exception {
        public WorkAroundWarpException()
        {
        }

        public WorkAroundWarpException(string message) : base(message)
        {
        }

        public WorkAroundWarpException(string message, Exception inner) : base(message, inner)
        {
        }

        protected WorkAroundWarpException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
