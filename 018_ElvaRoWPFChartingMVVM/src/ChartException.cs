/*
 * Exception type whose text is exposed through Details.
 */
using System;
internal class ChartException : Exception
{
    private string details;

    public ChartException(string text)
    {
        // Text is not passed to base, so Message stays default.
        details = text;
    }

    public string Details => details;
}
