/// <summary>
/// Which part a tick style applies to; TicksAndGrid at 0 covers both and is the default.
/// </summary>
internal enum TickStyleTarget
{
    [System.ComponentModel.Description("Style Ticks and Grid.")]
    TicksAndGrid = 0,
    [System.ComponentModel.Description("Style Tick.")]
    Tick = 1,
    [System.ComponentModel.Description("Style Grid.")]
    Grid = 2,
}
