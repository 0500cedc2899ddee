// HEREArea (TileLayer.GetCopyright reads it).
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Maps
{
	internal struct HEREArea
	{
		// Member vars.
		public string Name;
		/// <summary>
		/// In a default struct this list is null, not empty. Check before enumerating.
		/// </summary>
		public List<RectangleRD> GeoRects;
	}
}
