// First-commit FromActiveScale of LightningChart.BackgroundImages.cs, moved here verbatim (kept out of the build): nothing in any part calls it, and it reads
// ChartTools.ConvertColorFrom and PaletteStep.dwColor, declared in no part.
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
		private PaletteStep FromActiveScale(PaletteStep in_from)
		{
			PaletteStep ps = new PaletteStep();
			ps.m_dMaxValue = in_from.m_dMaxValue;
			// Only the max value and the colour carry over; both colour fields are passed by ref.
			ChartTools.ConvertColorFrom(ref ps.dwColor, in_from.dwColor, ref ps.m_colorUI);
			return ps;
		}
    }
}
