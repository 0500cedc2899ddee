/// <summary>
/// Seven directions, with None at 0 as the default. Right, Up, Left and Down run counterclockwise
/// from 1 to 4; Vertical and Horizontal follow as 5 and 6.
/// </summary>
[System.ComponentModel.Description("Directions.")]
internal enum Direction
{
    [System.ComponentModel.Description("None.")]
    None = 0,
    [System.ComponentModel.Description("Right.")]
    Right = 1,
    [System.ComponentModel.Description("Up.")]
    Up = 2,
    [System.ComponentModel.Description("Left.")]
    Left = 3,
    [System.ComponentModel.Description("Down.")]
    Down = 4,
    [System.ComponentModel.Description("Vertical (right).")]
    Vertical = 5,
    [System.ComponentModel.Description("Horizontal (down).")]
    Horizontal = 6,
}
