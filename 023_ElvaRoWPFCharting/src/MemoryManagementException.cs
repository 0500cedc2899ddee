/*
 * An exception that carries an integer error code besides the usual message and optional inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

class MemoryManagementException : Exception
{
    private int errorCode;

    public MemoryManagementException() { }

    public MemoryManagementException(string message) : base(message) { }

    public MemoryManagementException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    public MemoryManagementException(string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// Only this constructor sets the code; the others leave it at zero.
    /// </summary>
    public MemoryManagementException(string message, int code, Exception innerException = null) : base(message, innerException)
    {
        errorCode = code;
    }

    public int ErrorCode
    {
        get { return errorCode; }
        // Code outside this assembly can read the code but not change it.
        internal set { errorCode = value; }
    }
}
