/// <summary>
/// Two turning senses; Clockwise is 0 and the default.
/// </summary>
internal enum RotationDirection
{
    Clockwise = 0,
    CounterClockwise = 1,
}
