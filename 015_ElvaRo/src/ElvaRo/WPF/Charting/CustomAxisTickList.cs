using ElvaRo.WPF.Charting.Axes;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="CustomAxisTick"/>s contained in an axis.
	/// </summary>
	[System.Serializable]
	public class CustomAxisTickList : List<CustomAxisTick>
	{
        /// <summary>
        /// Starts empty with no members added, so it acts exactly as List of CustomAxisTick.
        /// </summary>
        public CustomAxisTickList()
                : base()
        {
        }
    }
}
