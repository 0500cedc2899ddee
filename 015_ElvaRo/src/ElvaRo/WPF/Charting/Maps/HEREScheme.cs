using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Maps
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
