/// <summary>
/// The outcome of a licence operation as ResultFactory.BuildInstallResult builds it: a short
/// title, the message, the packed error code and any further information.
/// </summary>
internal class Results
{
    internal readonly bool IsSuccess;
    internal readonly string Title;
    internal readonly int ErrorCode;
    internal string Message;

    private Results(bool isSuccess, string title, string message, int errorCode)
    {
        this.IsSuccess = isSuccess;
        this.Title = title;
        this.Message = message;
        this.ErrorCode = errorCode;
    }

    internal static Results MakeFailure(string title, string message, int errorCode)
    {
        return new Results(false, title, message, errorCode);
    }

    internal static Results MakeSuccess(string title, string message, int errorCode)
    {
        return new Results(true, title, message, errorCode);
    }

    /// <summary>
    /// Appends further information to the message on a line of its own.
    /// </summary>
    internal void fg(string moreInfo)
    {
        this.Message = string.IsNullOrEmpty(this.Message) ? moreInfo : this.Message + System.Environment.NewLine + moreInfo;
    }
}
