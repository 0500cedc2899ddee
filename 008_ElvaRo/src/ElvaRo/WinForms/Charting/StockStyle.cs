// StockStyle: joined from 018_ElvaRoWPFChartingMVVM/src/Enums.2.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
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
