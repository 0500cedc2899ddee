/// <summary>
/// Auto at 0, then Left, Right and Both for tick sides.
/// </summary>
internal enum TickAlignment
{
    Auto = 0,
    Left = 1,
    Right = 2,
    Both = 3,
}
