/*
 * An exception type that carries an integer error code along with the usual message and optional
 * inner exception.
 */
using System;
using System.Runtime.Serialization;
internal class ExceptionCS : Exception
{
    private int _ErrorCode;
    public ExceptionCS() : base() { }
    public ExceptionCS(string message) : base(message) { }
    public ExceptionCS(SerializationInfo info, StreamingContext context) : base(info, context) { }
    public ExceptionCS(string message, Exception inner) : base(message, inner) { }
    /// <summary>
    /// Only this constructor sets the code; the others leave it at zero.
    /// </summary>
    public ExceptionCS(string message, int errorcode, Exception inner = null) : base(message, inner) => _ErrorCode = errorcode;
    public int ErrorCode { get => _ErrorCode; internal set => _ErrorCode = value; }
}
