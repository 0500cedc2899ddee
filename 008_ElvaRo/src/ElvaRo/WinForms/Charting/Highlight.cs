using System.ComponentModel;
using System;

namespace ElvaRo.WinForms.Charting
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
        Off = None,
        Disabled = None,
        On = Simple
    }
}
