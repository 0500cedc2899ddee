/// <summary>
/// Sixteen marker shapes numbered 0 to 15 with no gaps, each carrying a Description text;
/// HollowBasicActive is 0, so it is what an unset field holds.
/// </summary>
[System.ComponentModel.Description("Point shape.")]
internal enum PointShape
{
    /// <summary>
    /// The Active and plain hollow variants sit on adjacent values (0 and 1, 3 and 4, 5 and 6),
    /// with HollowHarmonic alone at 2.
    /// </summary>
    [System.ComponentModel.Description("Hollow Basic Active.")]
    HollowBasicActive = 0,
    [System.ComponentModel.Description("Hollow Basic.")]
    HollowBasic = 1,
    [System.ComponentModel.Description("Hollow Harmonic.")]
    HollowHarmonic = 2,
    [System.ComponentModel.Description("Hollow Active Sideband.")]
    HollowActiveSideband = 3,
    [System.ComponentModel.Description("Hollow Sideband.")]
    HollowSideband = 4,
    [System.ComponentModel.Description("Hollow tailed Active.")]
    HollowTailedActive = 5,
    [System.ComponentModel.Description("Hollow Tailed.")]
    HollowTailed = 6,
    /// <summary>
    /// Only values 0 to 6 carry the Hollow prefix; from 7 on, the names are plain shapes.
    /// </summary>
    [System.ComponentModel.Description("Rectangle.")]
    Rectangle = 7,
    [System.ComponentModel.Description("Triangle.")]
    Triangle = 8,
    [System.ComponentModel.Description("Circle.")]
    Circle = 9,
    [System.ComponentModel.Description("Flag.")]
    Flag = 10,
    [System.ComponentModel.Description("Flag with lightning bolt.")]
    FlagWithBolt = 11,
    [System.ComponentModel.Description("Cross.")]
    Cross = 12,
    [System.ComponentModel.Description("Aiming cross.")]
    AimingCross = 13,
    [System.ComponentModel.Description("Bitmap graphics.")]
    Bitmap = 14,
    [System.ComponentModel.Description("Hexagon.")]
    Hexagon = 15,
}
