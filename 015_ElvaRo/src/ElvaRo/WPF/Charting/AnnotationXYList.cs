using ElvaRo.WPF.Charting.Annotations;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="AnnotationXY"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class AnnotationXYList : List<AnnotationXY>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of AnnotationXY.
        /// </summary>
        public AnnotationXYList()
                : base()
        {
        }
    }
}
