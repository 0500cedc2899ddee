namespace ElvaRo.WPF.BindableCharting.Maps
{
	using ElvaRo.RenderingDefinitions;

	/// <summary>
	/// MapItemAction event arguments.
	/// </summary>
	public class MapItemActionEventArgs : ChartEventArgs
	{
		public MapItem MapItem;
		/// <summary>
		/// -1 until a layer index is assigned.
		/// </summary>
		public int Layer = -1;
	}

	/// <summary>
	/// Map changed event arguments.
	/// </summary>
	public class MapChangedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Both names default to empty rather than null.
		/// </summary>
		public string OldMapName = "";
		public string NewMapName = "";
	}

	/// <summary>
	/// Load error event arguments.
	/// </summary>
	public class LoadErrorEventArgs : ChartEventArgs
	{
		/// <summary>
		/// All three strings default to empty rather than null.
		/// </summary>
		public string ShortError = "";
		public string Description = "";
		public string MapName = "";
	}

	/// <summary>
	/// Conversion state changed event arguments.
	/// </summary>
	public class ConversionStateChangedEventArgs : ChartEventArgs
	{
		public int ConversionCounter;
		/// <summary>
		/// Progress defaults to Done. Status has no default and stays null until it is set.
		/// </summary>
		public MapConverter.ConversionProgress Progress = MapConverter.ConversionProgress.Done;
		public string Status;
	}

	/// <summary>
	/// Tile data ready event arguments.
	/// </summary>
	class TileDataReadyEventArgs : ChartEventArgs
	{
		internal bool AddToCache;
		internal Tile Tile;
	}

	/// <summary>
	/// Tile fetch progress event arguments.
	/// </summary>
	public class TileFetchProgressEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Fetch percentage (0 - 100)
		/// </summary>
		public double Percentage;

		/// <summary>
		/// User can alter this to true to cancel a fetch.
		/// </summary>
		public bool Cancel;
	}

	/// <summary>
	/// Tile fetch failure event arguments.
	/// </summary>
	public class TileFetchFailedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// HTTP status code of the failed tile fetch operation.
		/// </summary>
		public System.Net.HttpStatusCode httpStatusCode = System.Net.HttpStatusCode.NotFound;
	}

	/// <summary>
	/// Tile format value event arguments.
	/// </summary>
	public class TileFormatValueEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Layer for which format is used
		/// </summary>
		public TileLayer Layer;
		/// <summary>
		/// Layer value
		/// </summary>
		public double Value = double.NaN;
		/// <summary>
		/// Formatted string
		/// </summary>
		public string ValueAsString = string.Empty;
	}
}
