/// <summary>
/// Exposes one read-write string Name for objects that carry a name.
/// </summary>
internal interface INamed
{
    string Name { get; set; }
}
