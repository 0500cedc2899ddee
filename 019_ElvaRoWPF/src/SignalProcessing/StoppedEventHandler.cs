namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Delegate for stopped event
    /// </summary>
    public delegate void StoppedEventHandler();
}
