using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Scrolling types.
    /// </summary>
    [Description("Scrolling types.")]
    public enum XAxisScrollMode
    {
        /// <summary>
        /// None is 0, so by default the X axis does not scroll by itself.
        /// </summary>
        [Description("X-axis is not automatically scrolled.")]
        None = 0,
        [Description("X-axis will be scrolled when scroll position approaches end of the graph.")]
        Scrolling = 1,
        [Description("Steps the view with Step when scroll position reaches end of the graph.")]
        Stepping = 2,
        [Description("Previous trace will be left in the background and new trace will be swept over it.")]
        Sweeping = 3,
        [Description("The X axis minimum and maximum are set by detected level trigging position.")]
        Triggering = 4,
        Off = None
    }
}
