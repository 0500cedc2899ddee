namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Delegate for start event
    /// </summary>
    public delegate void StartedEventHandler(StartedEventArgs args);
}
