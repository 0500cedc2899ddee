// HEREProvider: TileLayer GetCopyright and Map.GetTileAttributions use it.
namespace ElvaRo.WPF.Charting.Maps
{
	internal struct HEREProvider
	{
		// Member vars.
		public string Name;
		/// <summary>
		/// All strings are null in a default struct. Nothing here requires Text or FullText to be
		/// set.
		/// </summary>
		public string Text;
		public string FullText;
		public string Link;
	}
}
