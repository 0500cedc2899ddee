// SunstealerEventArgs: the arguments of a tile that is ready to be written to the cache (handled in TileCacheWriter.cs,
// OnReadyToLoad): the tile.
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
	internal class SunstealerEventArgs : EventArgs
	{
		/// <summary>The tile to write.</summary>
		internal Tile Tile;
	}
}
