/// <summary>
/// Exception carrying the caller's text, stored as given and read back through ErrorText.
/// </summary>
internal class ChartMessageException : System.Exception
{
    private string errorText;
    public ChartMessageException(string text) {
        errorText = text;
    }
    public string ErrorText {
        get {
            return errorText;
        }
    }
}
