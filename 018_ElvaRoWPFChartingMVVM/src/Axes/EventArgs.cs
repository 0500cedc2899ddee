


namespace ElvaRo.WPF.ChartingMVVM.Axes;

#region Axis/ChangedEventArgs

/// <summary>
/// Event argument class for AngleChanged event.
/// </summary>
public sealed class AngleChangedEventArgs : ChartEventArgs
{
	/// <summary>
	/// Axis reference
	/// </summary>
	public AxisRoundBase Axis;
    /// <summary>
    /// New Angle value
    /// </summary>
    public double Angle = double.NaN;

    /// <summary>
    /// Structures <see cref="AngleChangedEventArgs"/>
    /// </summary>
    public AngleChangedEventArgs()
    {
    }
}
#endregion

#region Shared EventArgs

/// <summary>
/// Event arguments for FormatValueLabel event
/// </summary>
public class FormatValueLabelEventArgs : ChartEventArgs
{
    /// <summary>
    /// Axis reference
    /// </summary>
    public AxisBase Axis;
    /// <summary>
    /// Value that is requested to format
    /// </summary>
    public double Value;

    /// <summary>
    /// Structures <see cref="FormatValueLabelEventArgs"/>
    /// </summary>
    public FormatValueLabelEventArgs()
    {
        // Null axis and NaN value mean nothing has been requested until the raiser fills both
        // fields in.
        Axis = null;
        Value = double.NaN;
    }
}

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
#endregion

#region RangeChangedSmithEventArgs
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
#endregion
