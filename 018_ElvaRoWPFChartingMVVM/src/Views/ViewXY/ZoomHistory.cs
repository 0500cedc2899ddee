// Written from its caller: ViewXY.Init (first commit) creates a ZoomHistory, declared in no part, and keeps it in
// m_zoomHistory, which nothing reads; no member of it is called, so it has none.
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	internal sealed class ZoomHistory
	{
	}
}
