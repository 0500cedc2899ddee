/// <summary>
/// Add, Query and Update numbered from 1; a zero value names none.
/// </summary>
internal enum IndexOperation
{
    Add = 1,
    Query = 2,
    Update = 3,
}
