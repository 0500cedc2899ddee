using ElvaRo.WPF.Charting.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="Annotation3D"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class Annotation3DList : List<Annotation3D>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of Annotation3D.
        /// </summary>
        public Annotation3DList()
                : base()
        {
        }
    }
}
