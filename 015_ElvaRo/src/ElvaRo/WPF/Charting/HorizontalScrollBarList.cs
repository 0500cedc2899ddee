using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="HorizontalScrollBar"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class HorizontalScrollBarList : List<HorizontalScrollBar>
	{
        /// <summary>
        /// Adds no members, so it behaves exactly as a List of HorizontalScrollBar items.
        /// </summary>
        public HorizontalScrollBarList()
                : base()
        {
        }
    }
}
