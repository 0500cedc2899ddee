/*
 * Event argument types for map tiles: a tile-loaded flag, fetch progress with a cancel flag, an
 * HTTP status for failed fetches defaulting to NotFound, and a layer value with its formatted
 * text.
 */
using System.Windows;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	internal class TileLoadedEventArgs : ChartEventArgs
	{
		internal bool Handled;
		internal Tile Tile;
	}


	public class TileFetchProgressEventArgs : ChartEventArgs
	{
		public double Percentage;
		public bool Cancel;
	}


	public class TileFetchFailedEventArgs : ChartEventArgs
	{
		public System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.NotFound;
	}

	public class TileFormatValueEventArgs : ChartEventArgs
	{
		public TileLayer Layer = null;
		public double Value = double.NaN;
		public string ValueAsString = string.Empty;
	}
}
