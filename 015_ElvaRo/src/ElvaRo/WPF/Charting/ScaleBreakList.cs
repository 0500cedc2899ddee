using ElvaRo.WPF.Charting.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="ScaleBreak"/>s contained in an axis.
	/// </summary>
	[System.Serializable]
	public class ScaleBreakList : List<ScaleBreak>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of ScaleBreak.
        /// </summary>
        public ScaleBreakList()
                : base()
        {
        }
    }
}
