namespace ElvaRo.WPF.Charting.Views
{
	/// <summary> Contains information about inner chart margins changing. </summary>
	public class MarginsChangedEventArgs : ChartEventArgs
	{
		/// <summary> New left margin size. </summary>
		public int NewMarginLeft;

		/// <summary> Old left margin size. </summary>
		public int OldMarginLeft;

		/// <summary> New top margin size. </summary>
		public int NewMarginTop;

		/// <summary> Old top margin size. </summary>
		public int OldMarginTop;

		/// <summary> New bottom margin size. </summary>
		public int NewMarginBottom;

		/// <summary> Old bottom margin size. </summary>
		public int OldMarginBottom;

		/// <summary> New right margin size. </summary>
		public int NewMarginRight;

		/// <summary> Old right margin size. </summary>
		public int OldMarginRight;
	}
}
