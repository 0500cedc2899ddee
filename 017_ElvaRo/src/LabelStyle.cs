/// <summary>
/// Auto at 0 as the default, then Style1 to Style7 numbered in order.
/// </summary>
internal enum LabelStyle
{
    Auto = 0,
    Style1 = 1,
    Style2 = 2,
    Style3 = 3,
    Style4 = 4,
    Style5 = 5,
    Style6 = 6,
    Style7 = 7,
}
