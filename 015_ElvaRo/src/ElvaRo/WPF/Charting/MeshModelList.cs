using ElvaRo.WPF.Charting.Views.View3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="MeshModel"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class MeshModelList : List<MeshModel>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of MeshModel.
        /// </summary>
        public MeshModelList()
                : base()
        {
        }
    }
}
