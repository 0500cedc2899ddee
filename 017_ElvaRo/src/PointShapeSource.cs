/// <summary>
/// A built-in shape at 0 by default, or a custom one at 1.
/// </summary>
internal enum PointShapeSource
{
    BuiltIn = 0,
    Custom = 1,
}
