/*
 * An exception that carries an integer error code alongside the standard message and inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

internal class ChartException : Exception
{
    private int errorCode = default;

    public ChartException() { }

    public ChartException(string message) : base(message) { }

    public ChartException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    public ChartException(string message, Exception innerException) : base(message, innerException) { }

    /// <summary>
    /// Only this constructor sets the code; all the others leave it at zero.
    /// </summary>
    public ChartException(string message, int code, Exception innerException = null) : base(message, innerException)
    {
        errorCode = code;
    }

    /// <summary>
    /// Code in the same assembly can still change the code after construction.
    /// </summary>
    public int ErrorCode { get => errorCode; internal set => errorCode = value; }
}
