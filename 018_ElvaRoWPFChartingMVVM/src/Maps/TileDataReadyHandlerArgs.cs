// TileDataReadyHandlerArgs: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/Maps/TileDataReadyHandlerArgs.cs (no WPF part holds it),
// with this flavour's namespace; its sender here is 018 Tile.cs (the same two fields).
// TileDataReadyHandlerArgs: the arguments of Tile.TileDataReady, declared in no part. Written from
// its sender in Tile.cs: the tile whose data is ready and whether its bitmap must be rebuilt.
using System;

namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	public class TileDataReadyHandlerArgs : EventArgs
	{
		/// <summary>True when the tile's bitmap must be rebuilt.</summary>
		internal bool m_bInvalidateBitmap;

		/// <summary>The tile whose data is ready.</summary>
		internal Tile m_tcMap;
	}
}
