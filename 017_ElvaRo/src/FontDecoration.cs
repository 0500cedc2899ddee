/// <summary>
/// Lacks Flags, so Underline | Strikeout gives 3, which is an unnamed value.
/// </summary>
internal enum FontDecoration
{
    None = 0,
    Underline = 1,
    Strikeout = 2,
}
