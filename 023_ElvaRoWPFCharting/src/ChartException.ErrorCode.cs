/*
 * An exception that carries an integer error code with its message; the code stays zero unless the
 * last constructor or same-assembly code sets it.
 */
using System;

internal class ChartException : Exception
{
	private int errorCode;

	public int ErrorCode
	{
		get
		{
			return errorCode;
		}
		internal set
		{
			errorCode = value;
		}
	}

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

	public ChartException(string message, Exception innerException)
		: base(message, innerException)
	{
	}

	/// <summary>
	/// Callers can pass only a message and code, since the inner exception defaults to null.
	/// </summary>
	public ChartException(string message, int code, Exception innerException = null)
		: base(message, innerException)
	{
		errorCode = code;
	}
}
