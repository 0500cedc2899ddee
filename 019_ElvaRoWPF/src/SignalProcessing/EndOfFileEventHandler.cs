namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Delegate for end of file event
    /// </summary>
    public delegate void EndOfFileEventHandler();
}
