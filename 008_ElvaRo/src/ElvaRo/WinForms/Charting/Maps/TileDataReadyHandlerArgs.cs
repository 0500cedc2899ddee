// TileDataReadyHandlerArgs: the arguments of Tile.TileDataReady (sent in Tile.cs): the tile whose data is ready and
// whether its bitmap must be rebuilt.
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
	public class TileDataReadyHandlerArgs : EventArgs
	{
		/// <summary>True when the tile's bitmap must be rebuilt.</summary>
		internal bool m_bInvalidateBitmap;

		/// <summary>The tile whose data is ready.</summary>
		internal Tile m_tcMap;
	}
}
