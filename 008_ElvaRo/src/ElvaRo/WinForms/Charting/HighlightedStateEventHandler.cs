using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Delegate for item highlighted state changed event.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event data.</param>
    public delegate void HighlightedStateEventHandler(object sender, HighlightedStateEventArgs e);
}
