/// <summary>
/// Small, Medium and Large as 0 to 2; Small is the default.
/// </summary>
internal enum ShapeSize
{
    Small = 0,
    Medium = 1,
    Large = 2,
}
