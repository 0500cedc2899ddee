namespace ElvaRo.WinForms.Charting.Axes
{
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
}
