using ElvaRo.WPF.BindableCharting.SeriesPolar;
using System.Collections.Generic;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// The attribute must be repeated here because subclasses do not inherit it.
	/// </summary>
	[System.Serializable]
	public class IntensityGridSeriesPolarList : List<IntensityGridSeriesPolar>
	{
	}
}
