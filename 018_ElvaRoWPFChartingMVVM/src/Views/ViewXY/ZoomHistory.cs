// ViewXY.Init creates a ZoomHistory and keeps it in m_zoomHistory, which nothing reads; no member of it is called,
// so it has none.
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	internal sealed class ZoomHistory
	{
	}
}
