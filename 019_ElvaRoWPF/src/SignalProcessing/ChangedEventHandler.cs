using System;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Changed event.
    /// </summary>
    /// <param name="sender">Object that is the source of the event.</param>
    /// <param name="args">Event data.</param>
    public delegate void ChangedEventHandler(Object sender, EventArgs args);
}
