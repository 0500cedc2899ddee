/// <summary>
/// Range of indices.
/// </summary>
internal struct IndexRange
{
    /// <summary>
    /// Copies of this struct are independent values.
    /// </summary>
    public int Start;
    public int End;
}
