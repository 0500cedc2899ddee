namespace ElvaRo.WPF.Trader.DrawingTools
{
    /// <summary>
    /// Phase of drawing a tool with the mouse: the first click, then the number of points placed,
    /// then DONE. DrawingTool._drawinPhase holds it.
    /// </summary>
    internal enum UserInputState
    {
        FIRST_LEFT_MOUSE,
        SENT_TWO_POINTS,
        SENT_THREE_POINTS,
        SENT_FOUR_POINTS,
        SENT_FIVE_POINTS,
        SENT_SIX_POINTS,
        SENT_SEVEN_POINTS,
        SENT_EIGHT_POINTS,
        SENT_NINE_POINTS,
        DONE
    }
}
