using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting.Maps
{
	/// <summary>
	/// Each MapBackground element is serialized along with this list.
	/// </summary>
	[System.Serializable]
	public class MapBackgroundList : List<MapBackground>
	{
	}
}
