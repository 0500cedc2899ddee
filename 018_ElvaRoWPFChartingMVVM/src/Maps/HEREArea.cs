using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Maps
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
