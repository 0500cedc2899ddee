/*
 * Exception that carries caller-supplied text, exposed through Detail.
 */
using System;

internal class DetailException : System.Exception
{
    string detail;
    /// <summary>
    /// The text is kept only in Detail and not passed to the base Message.
    /// </summary>
    public DetailException(string text)
    {
        detail = text;
    }

    public string Detail
    {
        get { return detail; }
    }
}
