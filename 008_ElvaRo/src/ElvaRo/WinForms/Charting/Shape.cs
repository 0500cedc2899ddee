// Shape: the WinForms chart's public members take this type; the core's one is internal.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    ///  Point shape.
    /// </summary>
    [Description("Point shape.")]
    public enum Shape : int
    {
        /// <summary>
        /// Mirrors SeriesMarkerPointShape 0 to 14 value for value; a new member here must take the
        /// same number there.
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
        Bitmap = 14
    }
}
