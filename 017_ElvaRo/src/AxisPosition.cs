/// <summary>
/// Two axis placements; Inside is 0 and so the default value.
/// </summary>
internal enum AxisPosition
{
    Inside = 0,
    Outside = 1,
}
