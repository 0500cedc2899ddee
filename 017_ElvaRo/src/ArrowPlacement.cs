/// <summary>
/// Which end of a line gets an arrow; Start is 0 and so the default.
/// </summary>
internal enum ArrowPlacement
{
    Start = 0,
    End = 1,
    Both = 2,
}
