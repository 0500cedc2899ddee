// TileLoadEventArgs: the arguments of a finished tile download (handled in TileCacheWorker.cs, t_LoadComplete): the
// loaded tile, and whether it is saved to the disk cache (the handler clears it when the layer caches no images).
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
	internal class TileLoadEventArgs : EventArgs
	{
		/// <summary>The loaded tile.</summary>
		internal Tile m_tile;

		/// <summary>True when the tile is saved to the disk cache.</summary>
		internal bool m_bSaveToCache = true;
	}
}
