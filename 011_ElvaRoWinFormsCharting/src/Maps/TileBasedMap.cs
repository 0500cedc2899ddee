// TileBasedMap: a map that shows a tile layer, as a TileCache sees it. TileCache.cs reads the map's tile
// layer (its type, owner and view) to place the cache's folders and to find the layer that the cache serves.
namespace ElvaRo.WinForms.Charting.Maps
{
	public class TileBasedMap
	{
		/// <summary>The map's tile layer.</summary>
		internal TileLayer m_tileLayer;

		/// <summary>Makes a map that shows the given tile layer.</summary>
		public TileBasedMap(TileLayer tileLayer)
		{
			m_tileLayer = tileLayer;
		}
	}
}
