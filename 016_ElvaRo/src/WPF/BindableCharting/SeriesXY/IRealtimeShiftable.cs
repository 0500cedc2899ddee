namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// A series that keeps its draw data when ViewXY frees the draw data of an X axis' series, so
    /// that it is scrolled instead of rebuilt.
    /// </summary>
    public interface IRealtimeShiftable
    {
    }
}
