/*
 * Exception that carries an integer period count beside the usual message and inner-exception
 * constructors; the count comes from one constructor or the setter.
 */
using System;
using System.Runtime.Serialization;

internal class TooManyTicksException : Exception {

    private int _periodsCalculated;

    public TooManyTicksException() {
    }

    public TooManyTicksException(string message)
        : base(message) {
    }

    public TooManyTicksException(SerializationInfo info, StreamingContext context)
        : base(info, context) {
    }

    public TooManyTicksException(string message, Exception innerException)
        : base(message, innerException) {
    }

    /// <summary>
    /// The inner exception is optional, so callers may pass only a message and count.
    /// </summary>
    public TooManyTicksException(string message, int periodsCalculated, Exception innerException = null)
        : base(message, innerException) {

        _periodsCalculated = periodsCalculated;
    }

    public int PeriodsCalculated {
        get => _periodsCalculated;
        // Only code in this assembly can change the count.
        internal set => _periodsCalculated = value;
    }
}
