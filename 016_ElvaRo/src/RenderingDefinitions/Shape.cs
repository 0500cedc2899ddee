/*
 * Lists the point shapes. Members 0–6 are hollow markers, 7–13 are geometric or flag and cross
 * markers, and 14 is a bitmap. The engine-facing names follow, with values numbered implicitly.
 */
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Description("Point shape.")]
    internal enum Shape
    {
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
        [Description("Hollow tailed Active.")]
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

        // Names the engines use.
        Basic,
        /// <summary>
        /// Values continue implicitly from Bitmap = 14, so Basic is 15, None_Active 16,
        /// UserCursorActive 17 and Hexagon 18. Inserting a member above any of these shifts every
        /// later value. These last four carry no Description attribute.
        /// </summary>
        None_Active,
        UserCursorActive,
        // The hexagon point that the GDI device and the Direct3D 11 engine draw (CreateHexagons).
        Hexagon
    }
}
