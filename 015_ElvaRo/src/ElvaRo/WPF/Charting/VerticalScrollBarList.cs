using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// All <see cref="VerticalScrollBar"/>s contained in a chart.
	/// </summary>
	[System.Serializable]
	public class VerticalScrollBarList : List<VerticalScrollBar>
	{
        /// <summary>
        /// Adds no members, so it behaves exactly as a List of VerticalScrollBar items.
        /// </summary>
        public VerticalScrollBarList()
                : base()
        {
        }
    }
}
