using ElvaRo.WPF.Charting.Views.View3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="Rectangle3D"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class Rectangle3DList : List<Rectangle3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of Rectangle3D.
        /// </summary>
        public Rectangle3DList()
                : base()
        {
        }
    }
}
