/// <summary>
/// Five camera views numbered from 1; a zero value names none.
/// </summary>
internal enum ViewportMode
{
    Front = 1,
    Top = 2,
    Side = 3,
    Perspective = 4,
    Orthographic = 5,
}
