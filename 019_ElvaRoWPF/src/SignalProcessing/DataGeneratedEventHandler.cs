using System;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Delegate for data generated event
    /// </summary>
    public delegate void DataGeneratedEventHandler(DataGeneratedEventArgs args);
}
