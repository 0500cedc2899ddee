using DrawingColor = System.Drawing.Color;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using Microsoft.Win32;
using PointF = System.Windows.Point;
using RectangleF = System.Windows.Rect;
using SizeF = System.Windows.Size;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Scale multiple flags.
    /// </summary>
    [Description("Scale multiple flags.")]
    public enum ScaleMultipleFlags
    {
        /// <summary>
        /// Allow values that are 2-based, like 2, 0.2, 0.02...
        /// </summary>
        [Description("Allow values that are 2-based, like 2, 0.2, 0.02...")]
        Allow2 = 1,

        /// <summary>
        /// Allow values that are 5-based, like 5, 0.5, 0.05...
        /// </summary>
        [Description("Allow values that are 5-based, like 5, 0.5, 0.05...")]
        Allow5 = 2,
        /// <summary> The names that the mini scale's range calculation ORs (LanneRen.TicksAndGrids): same values as Allow2 and Allow5. </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        Default = Allow2,
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        AllowFourths = Allow5
    }
}
