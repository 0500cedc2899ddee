namespace ElvaRo.WinForms.Charting.Axes
{
/// <summary>
/// Event argument class for AxisRangeChangedPolar event.
/// </summary>
public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
{
    /// <summary>
    /// Axis reference
    /// </summary>
    public AxisPolarBase Axis;

    /// <summary>
    /// Structures <see cref="RangeChangedPolarEventArgs"/>
    /// </summary>
    public RangeChangedPolarEventArgs()
    {
        // Same pattern as RangeChangedEventArgs, but typed to a polar axis so handlers get it
        // without a cast.
        Axis = null;
    }
}
}
