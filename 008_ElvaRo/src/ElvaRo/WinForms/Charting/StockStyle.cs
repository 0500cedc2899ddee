using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Stock style.
	/// </summary>
	[Description("Stock style.")]
	public enum StockStyle : int
	{
		[Description("CandleStick.")]
		CandleStick = 0,
		[Description("OptimizedCandleStick.")]
		OptimizedCandleStick = 1,
		[Description("Bars.")]
		Bars = 2
	}
}
