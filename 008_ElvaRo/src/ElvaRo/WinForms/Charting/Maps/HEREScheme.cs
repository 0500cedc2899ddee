// HEREScheme: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/HEREScheme.cs (TileLayer.GetCopyright reads it; 008 and 011 hold none).
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Maps
{
	internal struct HEREScheme
	{
		// Member vars.
		public string Area;
		public string ProviderText;
		/// <summary>
		/// Plain fields; nothing here keeps ZoomMin at or below ZoomMax.
		/// </summary>
		public float ZoomMin;
		public float ZoomMax;
	}
}
