/// <summary>
/// Exception carrying caller-supplied text, kept in its own field and read back through
/// ErrorMessage.
/// </summary>
internal class ChartMessageException : System.Exception
{
    private string errorMessage;

    public ChartMessageException(string errorText)
    {
        errorMessage = errorText;
    }

    public string ErrorMessage
    {
        get { return errorMessage; }
    }
}
