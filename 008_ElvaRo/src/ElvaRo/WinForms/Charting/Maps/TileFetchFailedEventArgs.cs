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
