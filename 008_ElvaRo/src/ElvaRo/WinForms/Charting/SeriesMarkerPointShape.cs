using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Point shape.
    /// </summary>
    [Description("Point shape.")]
    public enum SeriesMarkerPointShape : int
    {
        /// <summary>
        /// Members 0 to 14 use the same names and numbers as Shape, so a value cast between the two
        /// enums keeps its meaning only in that range; keep both lists in step when adding or
        /// renumbering.
        /// </summary>
        [Description("Hollow Basic Active.")]
        HollowBasicActive = 0,
        [Description("Hollow Basic.")]
        HollowBasic = 1,
        [Description("Hollow Harmonic.")]
        HollowHarmonic = 2,
        [Description("Hollow Active Sideband.")]
        HollowActiveSideband = 3,
        [Description("Hollow Sideband.")]
        HollowSideband = 4,
        [Description("Hollow Tailed Active.")]
        HollowTailedActive = 5,
        [Description("Hollow Tailed.")]
        HollowTailed = 6,
        [Description("Rectangle.")]
        Rectangle = 7,
        [Description("Triangle.")]
        Triangle = 8,
        [Description("Circle.")]
        Circle = 9,
        [Description("Flag.")]
        Flag = 10,
        [Description("Flag with lightning bolt.")]
        FlagLightning = 11,
        [Description("Cross.")]
        Cross = 12,
        [Description("Aiming cross.")]
        CrossAim = 13,
        [Description("Bitmap graphics.")]
        Bitmap = 14,
        /// <summary>
        /// HollowYAxis and HollowYAxisActive (15, 16) have no counterpart in Shape, so casting them
        /// to Shape gives an unnamed value.
        /// </summary>
        [Description("Hollow Y-axis shape with Cursor.")]
        HollowYAxis = 15,
        [Description("Hollow active Y-axis shape with Cursor.")]
        HollowYAxisActive = 16
    }
}
