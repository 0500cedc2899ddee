/// <summary>
/// Eleven consecutive values, each number matching its suffix from 0 to 10.
/// </summary>
internal enum ParameterKind
{
    Parameter0 = 0,
    Parameter1 = 1,
    Parameter2 = 2,
    Parameter3 = 3,
    Parameter4 = 4,
    Parameter5 = 5,
    Parameter6 = 6,
    Parameter7 = 7,
    Parameter8 = 8,
    Parameter9 = 9,
    Parameter10 = 10,
}
