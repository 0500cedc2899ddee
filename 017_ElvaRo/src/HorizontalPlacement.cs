/// <summary>
/// Left, Center and Right as 0 to 2; Left is the default.
/// </summary>
internal enum HorizontalPlacement
{
    Left = 0,
    Center = 1,
    Right = 2,
}
