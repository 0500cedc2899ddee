// IGridOptions. The color type is System.Drawing.Color, as its WinForms implementers take.
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Grid options.
    /// </summary>
    [Description("Grid options.")]
    public interface IGridOptions
    {
        /// <summary>
        /// Grid color.
        /// </summary>
        [Description("Grid color.")]
        Color Color { get; set; }

        /// <summary>
        /// Grid pattern.
        /// </summary>
        [Description("Grid pattern.")]
        LinePattern Pattern { get; set; }

        /// <summary>
        /// Pattern scale.
        /// </summary>
        [Description("Pattern scale.")]
        int PatternScale { get; set; }

        /// <summary>
        /// Text presentation of the options.
        /// </summary>
        string ToString();

        /// <summary>
        /// Grid visible.
        /// </summary>
        [Description("Grid visible.")]
        bool Visible { get; set; }
    }
}
