/// <summary>
/// Holds two small types: four long counters and a three-value font style kind.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct CounterData
{
    public long First;
    public long Second;
    public long Third;
    public long Fourth;
}

internal enum FontStyleKind
{
    Normal = 0,
    Oblique = 1,
    Italic = 2,
}
