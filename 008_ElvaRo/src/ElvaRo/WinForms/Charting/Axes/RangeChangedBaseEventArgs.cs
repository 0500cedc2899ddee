namespace ElvaRo.WinForms.Charting.Axes
{
/// <summary>
/// Event argument class for AxisRangeChangedBase event.
/// </summary>
public abstract class RangeChangedBaseEventArgs : ChartEventArgs
{
    /// <summary>
    /// Boolean parameter that may be used to cancel axis or axesets (where the event handler has been assigned)
    /// range rendering and other rendering operations that follow the axis range set.
    /// </summary>
    public bool CancelRendering;

    /// <summary>
    /// User may change new maximum value.
    /// </summary>
    public double NewMax;
    /// <summary>
    /// User may change new minimum value.
    /// </summary>
    public double NewMin;

    /// <summary>
    /// Structures <see cref="RangeChangedBaseEventArgs"/>
    /// </summary>
    public RangeChangedBaseEventArgs()
    {
        // Rendering goes ahead unless a handler sets this to true.
        CancelRendering = false;
        // NaN marks the limits as unset until the raiser assigns them; handlers may overwrite
        // either one before the range is applied.
        NewMax = double.NaN;
        NewMin = double.NaN;
    }
}
}
