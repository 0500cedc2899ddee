namespace ElvaRo.WinForms.Charting.Axes
{
/// <summary>
/// Event argument class for <see cref="Charting.BaseChart.RangeChangedSmith"/> event.
/// </summary>
public class RangeChangedSmithEventArgs : ChartEventArgs
{
    /// <summary>
    /// Smith axis reference
    /// </summary>
    public AxisSmithBase Axis;
    /// <summary>
    /// The new main axis reference value where user makes impedance circles to be circled around
    /// </summary>
    public double NewReferenceValue = double.NaN;
    /// <summary>
    /// May EventHandler cancel Smith axis rendering and other rendering operations that follow the axis range set?
    /// </summary>
    public bool CancelRendering = false;

    //---------------------------------------------
    // Internal constructor
    //---------------------------------------------
    #region RangeChangedSmithEventArgs(AxisSmithBase axis, double newReferenceValue)
    /// <summary>
    /// Instantiating RangeChangedSmithEventArgs
    /// </summary>
    /// <param name="axis">Related axis</param>
    /// <param name="newReferenceValue">New reference value</param>
    internal RangeChangedSmithEventArgs(AxisSmithBase axis, double newReferenceValue)
    {
        // Being internal, this is the only way to build these arguments, so only code inside this
        // assembly can raise the Smith event.
        this.Axis = axis;
        // Stores the value as given, with no range check, so a handler may see NaN or any other
        // double here.
        this.NewReferenceValue = newReferenceValue;
    }
    #endregion
}
}
