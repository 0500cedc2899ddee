// Joined from 016_ElvaRo/src/WPF/BindableCharting/ScrollEventArgs.cs (no 008/011 file holds it; ScrollBarBase raises it), in ElvaRo.WinForms.Charting.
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
