using ElvaRo.WPF.BindableCharting.Maps;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// This attribute covers only the list; every TileLayer must be serializable too.
	/// </summary>
	[System.Serializable]
	public class TileLayerList : List<TileLayer>
	{
	}
}
