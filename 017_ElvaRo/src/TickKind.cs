/// <summary>
/// Values 1 to 11 and 14 to 19; 0, 12 and 13 are unnamed.
/// </summary>
internal enum TickKind
{
    Kind1 = 1,
    Kind2 = 2,
    Kind3 = 3,
    Kind4 = 4,
    Kind5 = 5,
    Kind6 = 6,
    Kind7 = 7,
    Kind8 = 8,
    Kind9 = 9,
    Kind10 = 10,
    Kind11 = 11,
    Kind14 = 14,
    Kind15 = 15,
    Kind16 = 16,
    Kind17 = 17,
    Kind18 = 18,
    Kind19 = 19,
}
