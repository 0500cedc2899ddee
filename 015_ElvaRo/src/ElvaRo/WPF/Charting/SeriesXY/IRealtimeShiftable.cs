// IRealtimeShiftable: the XY series whose data scroll with the real-time X axis implement it; ViewXY leaves them
// out when it is told to (ViewXY.PropertyChanged.cs, FreeSeriesDrawDataOfAxisX).
namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Series whose data shift with the real-time X axis.
	/// </summary>
	public interface IRealtimeShiftable
	{
	}
}
