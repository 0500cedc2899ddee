/*
 * Exception that keeps a caller-supplied text and returns it through Description.
 */
using System;

internal class RequirementValidationException : Exception {
  private string _message;
  /// <summary>
  /// The text isn't passed to the base constructor, so Message won't carry it.
  /// </summary>
  public RequirementValidationException(string message) {
    _message = message;
  }
  public string Description {
    get {
      return _message;
    }
  }
}
