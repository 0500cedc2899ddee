using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Polygon title horizontal alignment.
    /// </summary>
    [Description("Polygon title horizontal alignment.")]
    public enum PolygonTitleAlignmentHorizontal
    {
        /// <summary>
        /// Align left.
        /// </summary>
        [Description("Align left.")]
        Left = 1,

        /// <summary>
        /// Align center.
        /// </summary>
        [Description("Align center.")]
        Center = 2,

        /// <summary>
        /// Align to center of gravity.
        /// </summary>
        [Description("Align to center of gravity.")]
        CenterOfGravity = 5,

        /// <summary>
        /// Align right.
        /// </summary>
        [Description("Align right.")]
        Right = 3
    }
}
