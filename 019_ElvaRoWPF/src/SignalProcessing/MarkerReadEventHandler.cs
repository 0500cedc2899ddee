using System;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Delegate for marker read event
    /// </summary>
    public delegate void MarkerReadEventHandler(MarkerReadEventArgs args);
}
