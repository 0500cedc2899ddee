// Out of the build: first-commit members of LiteLineSeries.cs, kept verbatim. Overrides of hooks that only 017's own generic BlockSeriesBase half (out of the build; 018's generic half is built) calls; no built base declares them.


namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class LiteLineSeries
	{
    internal override void mueij()
    {
      this.SetCurrentValue(PointsProperty, this.m_blocks);
    }

	}
}
