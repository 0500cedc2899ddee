// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/TileLayerList.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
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
