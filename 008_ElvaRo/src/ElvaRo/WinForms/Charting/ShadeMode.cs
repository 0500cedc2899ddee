// ShadeMode: the WinForms chart's public members take this type; the core's one is internal.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Shade mode.
    /// </summary>
    [Description("Shade mode.")]
    public enum ShadeMode : int
    {
        /// <summary>
        /// No explicit numbers, so Flat is 0 and Gouraud is 1; reordering changes any stored or
        /// cast values.
        /// </summary>
        Flat,
        Gouraud
    }
}
