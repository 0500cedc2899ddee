// Out of the build: first-commit members of ViewXY.cs, kept verbatim. Fields typed with BarSeriesWpf (declared in no part) that nothing reads or writes.


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// 50 is the initial capacity of these buffers, not a limit.
        /// </summary>
        [NonSerialized]
        internal List<BarSeriesWpf> m_buffColorOneOfSetPalette = new List<BarSeriesWpf>(50);
        [NonSerialized]
        internal List<BarSeriesWpf> m_bufPointIndexes = new List<BarSeriesWpf>(50);
        [NonSerialized]
        internal List<BarSeriesWpf> m_bufPointOffsetValues = new List<BarSeriesWpf>(50);
        [NonSerialized]
        internal List<BarSeriesWpf> m_bufAnomalyDefinitions = new List<BarSeriesWpf>(50);
        // ViewXY/ViewXY.cs fields on TimerExtended (declared nowhere), read by no file.
        [NonSerialized] internal TimerExtended m_timerRoundXAxisSubdiv;
        [NonSerialized] internal TimerExtended m_timerRoundYAxisSubdiv;
        [NonSerialized] internal TimerExtended m_timerZoom;
        [NonSerialized] internal TimerExtended m_timerPan;
	}
}
