// Out of the build: first-commit members of DigitalLineSeries.cs, kept verbatim. Overrides of hooks that only 017's own generic BlockSeriesBase half (out of the build; 018's generic half is built) calls; no built base declares them.


namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class DigitalLineSeries
	{
        internal override void mueij()
        {
            SetCurrentValue(DigitsProperty, m_blocks);
        }

        internal override void mueik()
        {
            SetValue(FirstSampleTimeStampProperty, m_dFirstSampleTimeStamp);
        }

	}
}
