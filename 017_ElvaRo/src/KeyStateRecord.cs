/// <summary>
/// One key event: when it happened, which key, and whether it was pressed; EditorBrowsable hides it
/// from IntelliSense.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct KeyStateRecord
{
    public long Timestamp;
    public bool IsDown;
    public string Key;
}
