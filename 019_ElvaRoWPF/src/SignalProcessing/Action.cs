namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Delegate for action.
    /// </summary>
    public delegate void Action();
}
