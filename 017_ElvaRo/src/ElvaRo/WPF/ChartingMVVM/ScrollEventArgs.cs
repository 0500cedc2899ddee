using System;
using System.Xml.Serialization;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Event data for a scroll position change; Type defaults to SmallIncrement when the sender
	/// leaves it unset.
	/// </summary>
	public class ScrollEventArgs : ChartEventArgs
	{
		/// <summary>Previous value.</summary>
		public double OldValue;

		/// <summary>New value.</summary>
		public double NewValue;

		/// <summary> Scroller type. </summary>
		public ScrollBarScrollType Type = ScrollBarScrollType.SmallIncrement;
	}
}
