/// <summary>
/// Auto at 0 by default, then Hardware, HardwareLimited and Software.
/// </summary>
[System.ComponentModel.Description("Rendering device type.")]
internal enum RenderingDeviceType
{
    Auto = 0,
    Hardware = 1,
    HardwareLimited = 2,
    Software = 3,
}
