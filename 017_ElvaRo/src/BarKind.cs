/// <summary>
/// Five consecutive kinds, Bar0 to Bar4, whose numbers match their suffixes.
/// </summary>
internal enum BarKind
{
    Bar0 = 0,
    Bar1 = 1,
    Bar2 = 2,
    Bar3 = 3,
    Bar4 = 4,
}
