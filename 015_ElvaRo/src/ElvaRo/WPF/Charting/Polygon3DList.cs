using ElvaRo.WPF.Charting.Views.View3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="Polygon3D"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class Polygon3DList : List<Polygon3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of Polygon3D.
        /// </summary>
        public Polygon3DList()
                : base()
        {
        }
    }
}
