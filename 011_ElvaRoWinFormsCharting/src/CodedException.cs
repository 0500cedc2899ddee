/*
 * Defines an exception that carries an integer code next to its message, set at construction or
 * later from within the same assembly.
 */
using System.Runtime.Serialization;
using System;

internal class CodedException : Exception
{
    #region internals
    private int code;
    #endregion

    #region constructors
    public CodedException() : base()
    {
    }
    public CodedException(string message) : base(message)
    {
    }
    public CodedException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
    public CodedException(string message, Exception innerException) : base(message, innerException)
    {
    }
    /// <summary>
    /// Only this constructor sets the code; the other constructors leave it at zero.
    /// </summary>
    public CodedException(string message, int code, Exception innerException = null) : base(message, innerException)
    {
        this.code = code;
    }
    public int Code
    {
        get
        {
            return this.code;
        }
        // Only code in this assembly can change the value.
        internal set
        {
            this.code = value;
        }
    }
    #endregion
}
