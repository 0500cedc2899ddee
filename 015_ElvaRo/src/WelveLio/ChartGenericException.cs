using System;

namespace WelveLio
{

#nullable enable

/// <summary>
/// Exception that is thrown when a LightningChart .NET feature fails.
/// </summary>
internal class ChartGenericException : Exception
{
    /// <summary>
    /// Separate from the inherited Exception.HResult, which nothing here sets, so the two values
    /// can differ. Stays zero unless the hResult constructor or the setter assigns it.
    /// </summary>
    private int _hResult;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartGenericException"/> class.
    /// </summary>
    public ChartGenericException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartGenericException"/> class.
    /// </summary>
    public ChartGenericException(string message) : base(message)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartGenericException"/> class.
    /// </summary>
    public ChartGenericException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartGenericException"/> class.
    /// </summary>
    public ChartGenericException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ChartGenericException"/> class.
    /// </summary>
    public ChartGenericException(string message, int hResult, Exception? innerException = null) : base(message, innerException)
    {
        _hResult = hResult;
    }

    /// <summary>
    /// Gets the HRESULT value.
    /// </summary>
    public int hResult
    {
        get
        {
            return _hResult;
        }
        // Only code inside this assembly can change the code after the exception is built.
        internal set
        {
            _hResult = value;
        }
    }
}
}
