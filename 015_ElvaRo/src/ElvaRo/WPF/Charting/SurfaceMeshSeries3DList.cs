using ElvaRo.WPF.Charting.Series3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// All <see cref="SurfaceMeshSeries3D"/>s contained in a chart.
    /// </summary>
    [System.Serializable]
	public class SurfaceMeshSeries3DList : List<SurfaceMeshSeries3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it behaves exactly as a List of
        /// SurfaceMeshSeries3D.
        /// </summary>
        public SurfaceMeshSeries3DList()
                : base()
        {
        }
    }
}
