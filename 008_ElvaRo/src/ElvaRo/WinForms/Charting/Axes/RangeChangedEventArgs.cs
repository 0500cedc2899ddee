namespace ElvaRo.WinForms.Charting.Axes
{
/// <summary>
/// Event argument class for AxisRangeChanged event.
/// </summary>
public class RangeChangedEventArgs : RangeChangedBaseEventArgs
{
    /// <summary>
    /// Axis reference
    /// </summary>
    public AxisBase Axis;

    /// <summary>
    /// Structures <see cref="RangeChangedEventArgs"/>
    /// </summary>
    public RangeChangedEventArgs()
    {
        // Only the axis is reset here; the range fields and cancel flag are initialised by the
        // base constructor.
        Axis = null;
    }
}
}
