// TileFetchFailedEventArgs: joined from 018_ElvaRoWPFChartingMVVM/src/Maps/T.CWMap.cs (the 018_ElvaRoWPFChartingMVVM flavour's copy); 008 and 011 hold none.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Maps
{
	public class TileFetchFailedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// The status code defaults to NotFound when no response code is set.
		/// </summary>
		public System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.NotFound;
	}
}
