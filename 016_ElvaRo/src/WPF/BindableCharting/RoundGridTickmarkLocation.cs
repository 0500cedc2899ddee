using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Round grid mark location in relation to circle.
    /// </summary>
    [Description("Round grid mark location in relation to circle.")]
    public enum RoundGridTickmarkLocation
    {
        /// <summary>
        /// Tick mark is outside circle
        /// </summary>
        [Description("Tick mark is outside circle")]
        Outside,

        /// <summary>
        /// Tick mark is inside circle
        /// </summary>
        [Description("Tick mark is inside circle")]
        Inside
    }
}
