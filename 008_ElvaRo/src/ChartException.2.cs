/*
 * Exception that carries an integer error code next to its message and inner exception; the code
 * stays zero unless the code-taking constructor or the setter assigns it.
 */
using System;
using System.Runtime.Serialization;

internal class ChartException : Exception {
  private int errorCode;

  public ChartException() {
  }

  public ChartException(string message) : base(message) {
  }

  public ChartException(SerializationInfo info, StreamingContext context) : base(info,
      context) {
  }

  public ChartException(string message, Exception innerException) : base(message, innerException) {
  }

  public ChartException(string message, int errorCode, Exception innerException = null) : base(message, innerException) {
    this.errorCode = errorCode;
  }

  public int ErrorCode {
    get {
      return this.errorCode;
    }
    // Only code in the same assembly can change the code after construction.
    internal set {
      this.errorCode = value;
    }
  }
}
