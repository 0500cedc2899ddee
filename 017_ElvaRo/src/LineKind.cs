/// <summary>
/// Sparse values 2–3, 16–23 and 256–259; any other integer cast here matches no name.
/// </summary>
internal enum LineKind
{
    Kind2 = 2,
    Kind3 = 3,
    Kind16 = 16,
    Kind17 = 17,
    Kind18 = 18,
    Kind19 = 19,
    Kind20 = 20,
    Kind21 = 21,
    Kind22 = 22,
    Kind23 = 23,
    Kind256 = 256,
    Kind257 = 257,
    Kind258 = 258,
    Kind259 = 259,
}
