// AngleChangedEventArgs: joined from 018_ElvaRoWPFChartingMVVM/src/Axes/EventArgs.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.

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
