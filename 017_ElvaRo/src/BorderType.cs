/// <summary>
/// Where a border lies relative to its object; None is 0 and the default.
/// </summary>
[System.ComponentModel.Description("Border type.")]
internal enum BorderType
{
    [System.ComponentModel.Description("No border")]
    None = 0,
    [System.ComponentModel.Description("Border is inside the object")]
    Inner = 1,
    [System.ComponentModel.Description("Border is outside the object")]
    Outer = 2,
}
