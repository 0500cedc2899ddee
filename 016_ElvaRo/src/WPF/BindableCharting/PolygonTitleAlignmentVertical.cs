using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Polygon title vertical alignment.
    /// </summary>
    [Description("Polygon title vertical alignment.")]
    public enum PolygonTitleAlignmentVertical
    {
        /// <summary>
        /// Align top.
        /// </summary>
        [Description("Align top.")]
        Top = 3,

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
        /// Align bottom.
        /// </summary>
        [Description("Align bottom.")]
        Bottom = 1
    }
}
