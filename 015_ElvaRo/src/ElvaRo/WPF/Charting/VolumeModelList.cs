using ElvaRo.WPF.Charting.Views.View3D;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="VolumeModel"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class VolumeModelList : List<VolumeModel>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts exactly as a List of VolumeModel.
        /// </summary>
        public VolumeModelList()
                : base()
        {
        }
    }
}
