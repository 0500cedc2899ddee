/// <summary>
/// Exception that stores the text given at construction and exposes it read-only through
/// Description.
/// </summary>
internal class ChartException : System.Exception
{
    private string description;

    public ChartException(string description)
    {
        this.description = description;
    }

    public string Description
    {
        get
        {
            return description;
        }
    }
}
