// BarSeries: members that nothing sets or calls: moved verbatim from BarSeries.cs. No file in
// 015/023 (nor XAML) starts a loader thread into these fields, and WorkerThread is declared in no part; the Dispose/
// FreeDrawData/FreeLegendBoxIconData statements that cleared them were replaced by the 016 BarSeries bodies (method-level
// join, which hold no thread lines). Kept out of the build (exclude.txt); the README names them as uncalled members on
// names no part declares.
using System;

namespace ElvaRo.WPF.Charting.SeriesXY
{
    public partial class BarSeries
    {
		[NonSerialized]
		internal WorkerThread m_threadLoadValuesFromCSV;
		[NonSerialized]
		internal WorkerThread m_threadLoadValuesFromPointer;
    }
}
