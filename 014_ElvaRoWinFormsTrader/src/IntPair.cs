/// <summary>
/// Holds two integers as mutable public fields, and assigning it copies both values.
/// </summary>
internal struct IntPair
{
    public int First;
    public int Second;
}
