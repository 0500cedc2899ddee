using ElvaRo.WPF.Charting.Views.ViewXY;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="YAxisSegment"/>s contained in a <see cref="ViewXY"/>.
	/// </summary>
	[System.Serializable]
	public class YAxisSegmentList : List<YAxisSegment>
	{
        /// <summary>
        /// Starts empty and adds no members, so it acts as a List of YAxisSegment.
        /// </summary>
        public YAxisSegmentList()
                : base()
        {
        }
    }
}
