using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Palette type.
    /// </summary>
    [Description("Palette type.")]
    public enum PaletteType
    {
        /// <summary>
        /// Uniform colored palette, clear steps.
        /// </summary>
        [Description("Uniform colored palette, clear steps.")]
        Uniform,

        /// <summary>
        /// Gradient palette, smooth steps.
        /// </summary>
        [Description("Gradient palette, smooth steps.")]
        Gradient,
        /// <summary> The name the chart's surface shaders use for Uniform (stepped zones; same value). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Step = Uniform,
        /// <summary> The name ValueRangePalette's colour lookup tests for the clear-step branch (same value as Uniform). </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Default = Uniform
    }
}
