namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// A series that the line series cursor tracks. The cursor and the series event markers test
    /// for it; the tracking itself goes through the series' own members.
    /// </summary>
    public interface ITrackable
    {
    }
}
