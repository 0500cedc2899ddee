// HEREArea: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/HEREArea.cs (the 016_ElvaRo flavour's copy); 015 and 023 hold none.
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Maps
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
