/*
 * Exception that can carry an integer error code besides its message and inner exception; the code
 * stays zero unless the extended constructor or the internal setter assigns it.
 */
using System;
using System.Runtime.Serialization;

namespace kaejello {
    class ChartException : Exception {
        private int errorCode;
        public ChartException() { }
        public ChartException(string message) : base(message) { }
        public ChartException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public ChartException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Inner exception is optional, so a message and code alone suffice.
        /// </summary>
        public ChartException(string message, int code, Exception innerException = null) : base(message, innerException) { // Extended exception constructor to provide err no
            errorCode = code;
        }
        public int ErrorCode {
            get {
                return errorCode;
            }
            internal set {
                errorCode = value;
            }
        }
    }
}
