using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Maps
{
	/// <summary>
	/// Setting Cancel to true asks for the fetch to stop.
	/// </summary>
	public class TileFetchProgressEventArgs : ChartEventArgs
	{
		public double Percentage;
		public bool Cancel;
	}
}
