using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Polar line coloring style.
    /// </summary>
    [Description("Polar line coloring style.")]
    public enum PolarColorStyle
    {
        /// <summary>
        /// Colored by color from line style.
        /// </summary>
        [Description("Colored by color from line style.")]
        LineStyle,

        /// <summary>
        /// Paletted by Angle, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Angle, various colors set by the palette, applied over base color.")]
        PalettedByAngle,

        /// <summary>
        /// Paletted by Amplitude, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Amplitude, various colors set by the palette, applied over base color.")]
        PalettedByAmplitude,

        /// <summary>
        /// Paletted by Value, various colors set by the palette, applied over base color.
        /// </summary>
        [Description("Paletted by Value, various colors set by the palette, applied over base color.")]
        PalettedByValue,

        /// <summary> The single-colour name DataCursorSmith tests. </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Single = LineStyle
    }
}
