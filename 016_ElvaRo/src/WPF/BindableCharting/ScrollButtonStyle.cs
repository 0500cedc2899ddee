using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Scroll bar button style.
    /// </summary>
    [Description("Scroll bar button style.")]
    public enum ScrollButtonStyle
    {
        /// <summary>
        /// Rectangular shape.
        /// </summary>
        [Description("Rectangular shape.")]
        Rectangle,

        /// <summary>
        /// Oval shape.
        /// </summary>
        [Description("Oval shape.")]
        Oval
    }
}
