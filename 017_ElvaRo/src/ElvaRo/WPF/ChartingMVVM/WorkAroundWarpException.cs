/*
 * Plain exception type with the four usual constructors, each passing its arguments straight to
 * System.Exception; the protected one supports runtime serialization.
 */
using System;
using System.Runtime;

namespace ElvaRo.WPF.ChartingMVVM
{
#pragma warning disable 1591
    public class WorkAroundWarpException : System.Exception
    {
        public WorkAroundWarpException()
        { }

        public WorkAroundWarpException(string message)
            : base(message)
        { }

        public WorkAroundWarpException(string message, Exception inner)
            : base(message, inner)
        { }

        protected WorkAroundWarpException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
