namespace ElvaRo.WPF.Charting.Axes;

/// <summary>
/// Specifies Custom Tick that may be added to a user-defined axis.<br/>
/// </summary>
public class CustomAxisTickCollection : ChildObjectCollection<CustomAxisTick>
{
    /// <summary>
    /// Parameterless constructor with no setup; all collection behaviour comes from
    /// ChildObjectCollection.
    /// </summary>
    public CustomAxisTickCollection()
    {

    }
}
