// First-commit EvaluationPeriodRemainingTime of LightningChart.ColorsAndClipBounds.cs, moved here verbatim (kept out of the build): nothing in any part calls it, and
// the object it reads (m_runTimeUsage) is declared in no part.
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
		internal int EvaluationPeriodRemainingTime()
		{
			if (m_runTimeUsage == null)
			{
				// With no runtime usage object this reports 0, the same value as a spent period.
				return 0;
			}
			return m_runTimeUsage.Status;
		}
    }
}
