/*
 * Two argument classes typed on PointSmith: one derives from the before-change arguments and one
 * from the after-change arguments, and neither adds members.
 */
namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
	public class BeforePanningSmithEventArgs : ElvaRo.WPF.Charting.Views.ViewRound.BeforePropChangeEventArgs<PointSmith>
	{
		public BeforePanningSmithEventArgs()
		{
		}
	}

	public class PannedSmithEventArgs : ElvaRo.WPF.Charting.Views.ViewRound.AfterPropChangeEventArgs<PointSmith>
	{
		public PannedSmithEventArgs()
		{
		}
	}

}
