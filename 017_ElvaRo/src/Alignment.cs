/// <summary>
/// Places content before, around or after a position; numbering starts at 1, so a zeroed field
/// names no member.
/// </summary>
[System.ComponentModel.Description("General alignment.")]
internal enum Alignment
{
    [System.ComponentModel.Description("Towards negative side from the position.")]
    Near = 1,
    [System.ComponentModel.Description("Center in relation to the position.")]
    Center = 2,
    [System.ComponentModel.Description("Towards positive coordinates from the position.")]
    Far = 3,
}
