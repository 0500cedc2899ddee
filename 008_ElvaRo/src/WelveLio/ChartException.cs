/*
 * Defines an exception for chart failures that can carry an integer error code alongside the usual
 * message and inner exception. Only the message-and-code constructor or the internal setter
 * assigns the code, so every other constructor leaves it at zero.
 */
using System;

namespace WelveLio
{
    internal class ChartException : Exception
    {
        private int errorCode;

        public ChartException()
        {
        }

        public ChartException(string message)
            : base(message)
        {
        }

        public ChartException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public ChartException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// The inner exception is optional, so callers can supply just a message and code.
        /// </summary>
        public ChartException(string message, int errorCode, Exception inner = null)
            : base(message, inner)
        {
            this.errorCode = errorCode;
        }

        public int ErrorCode
        {
            get
            {
                return this.errorCode;
            }
            // Code in the same assembly can change the code after construction.
            internal set
            {
                this.errorCode = value;
            }
        }
    }

}
