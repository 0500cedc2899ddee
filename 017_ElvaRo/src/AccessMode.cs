/// <summary>
/// Three access modes starting at 1, so a default zero value matches none of them.
/// </summary>
internal enum AccessMode
{
    None = 1,
    Read = 2,
    Write = 3,
}
