/*
 * Defines an exception carrying a caller-supplied reason string, readable afterwards through the
 * Reason property.
 */
using System;

/// <summary>
/// LanneRen Exception class.
/// </summary>
internal class LanneRenException : Exception
{
    private string reason;

    public LanneRenException(string reason)
    {
        this.reason = reason;
    }

    /// <summary>
    /// No setter exists, so the reason stays as given to the constructor.
    /// </summary>
    public string Reason
    {
        get
        {
            return this.reason;
        }
    }
}
