/// <summary>
/// Bit flags; Modified is bit 1, so combine with | and test with &amp;.
/// </summary>
[System.Flags]
internal enum UpdateFlags
{
    None = 0,
    Modified = 1,
}
