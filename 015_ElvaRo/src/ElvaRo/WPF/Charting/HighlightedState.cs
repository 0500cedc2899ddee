using System;
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// User-over highlighting
    /// </summary>
    [Description("User-over highlighting")]
    public enum Highlight
    {
        /// <summary>
        /// No highlight.
        /// </summary>
        [Description("No highlight." )]
        None,
        /// <summary>
        /// Highlight with brighter color, and possibly thicker object.
        /// </summary>
        [Description("Highlight with brighter color, and possibly thicker object.")]
        Simple,

        /// <summary>
        /// Highlight with blinking color, and possibly thicker object.
        /// </summary>
        [Description("Highlight with blinking color, and possibly thicker object.")]
        Blink,
        // Other names the programs use for the same member.
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)] Off = None,
    }

    /// <summary>
    /// Delegate for item highlighted state changed event.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event data.</param>
    public delegate void HighlightedStateEventHandler(object sender, HighlightedStateEventArgs e);
}
