/*
 * Enumerates named line patterns as 32-bit integer values, each with a Description attribute
 * except SparseDot and DashDotDot.
 */
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Line patterns.")]
    internal enum LinePattern : int
    {
        [Description("Solid line.")]
        Solid = -1,
        [Description("Dot line.")]
        Dot = 0x0F0F0F0F,
        SparseDot = 0x11111111,
        [Description("Dash line.")]
        Dash = 0x0000FFFF,
        [Description("Dash-dot line.")]
        DashDot = 0x03FFC030,
        DashDotDot = 0x33C678CF,
        [Description("Small dot line.")]
        SmallDot = 0x55555555
    }
}
