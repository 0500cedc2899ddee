namespace ElvaRo.WinForms.Charting.Axes
{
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
}
