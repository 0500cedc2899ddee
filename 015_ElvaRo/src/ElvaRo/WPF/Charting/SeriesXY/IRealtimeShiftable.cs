// IRealtimeShiftable: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/SeriesXY/IRealtimeShiftable.cs (the 008_ElvaRo flavour's copy); 015 and 023 hold none.
// IRealtimeShiftable: declared nowhere; written from its callers. The XY series whose data scroll with
// the real-time X axis implement it; ViewXY leaves them out when it is told to (ViewXY.11.cs).
namespace ElvaRo.WPF.Charting.SeriesXY
{
	/// <summary>
	/// Series whose data shift with the real-time X axis.
	/// </summary>
	public interface IRealtimeShiftable
	{
	}
}
