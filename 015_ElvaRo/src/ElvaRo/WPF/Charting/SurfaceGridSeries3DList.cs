using ElvaRo.WPF.Charting.Series3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// All <see cref="SurfaceGridSeries3D"/>s contained in a chart.
    /// </summary>
    [System.Serializable]
	public class SurfaceGridSeries3DList : List<SurfaceGridSeries3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it behaves exactly as a List of
        /// SurfaceGridSeries3D.
        /// </summary>
        public SurfaceGridSeries3DList()
                : base()
        {
        }
    }
}
