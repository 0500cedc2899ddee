// HEREProvider: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/HEREProvider.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none (TileLayer.joined GetCopyright and 023 Map.GetTileAttributions use it).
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
