// ScrollBarBase raises it.
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Event args for scroll events.
	/// </summary>
	public class ScrollEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Defaults to SmallIncrement when the raiser does not assign a scroll type.
		/// </summary>
		public ScrollBarScrollType Type = ScrollBarScrollType.SmallIncrement;

		public double NewValue, OldValue;
	}
}
