using DrawingColor = System.Drawing.Color;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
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

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Order change action.
    /// </summary>
    [Description("Order change action.")]
    public enum OrderChangeAction
    {
        /// <summary>
        /// Bring object to front.
        /// </summary>
        [Description("Bring object to front.")]
        BringToFront,

        /// <summary>
        /// Send to back.
        /// </summary>
        [Description("Send to back.")]
        SendToBack,

        /// <summary>
        /// Move one step backwards.
        /// </summary>
        [Description("Move one step backwards.")]
        MoveBack,

        /// <summary>
        /// Move one step forward.
        /// </summary>
        [Description("Move one step forward.")]
        MoveFront
    }
}
