// ReleaseReason: why a tile layer releases its tiles' draw data (TileLayer.cs: on dispose, and when
// draw data is freed).
namespace ElvaRo.WinForms.Charting.Maps
{
	internal enum ReleaseReason
	{
		/// <summary>The layer is disposed.</summary>
		Dispose,

		/// <summary>The chart frees draw data.</summary>
		FreeDrawData
	}
}
