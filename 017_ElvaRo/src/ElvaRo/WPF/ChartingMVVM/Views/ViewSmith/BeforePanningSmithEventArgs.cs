using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	#region BeforePanningSmithEventArgs class

	/// <summary>
	/// Event argument class for BeforePanning event.
	/// </summary>
	public class BeforePanningSmithEventArgs : BeforePropChangeEventArgs<PointSmith>
	{
		#region Construction

		/// <summary>
		/// Constructor.
		/// </summary>
		public BeforePanningSmithEventArgs() : base()
		{
		}

		#endregion

	}
	#endregion

	#region PannedSmithEventArgs class

	/// <summary>
	/// Event argument class for Panned event.
	/// </summary>
	public class PannedSmithEventArgs : AfterPropChangeEventArgs<PointSmith>
	{
		#region Construction

		/// <summary>
		/// Constructor.
		/// </summary>
		public PannedSmithEventArgs() : base()
		{
		}

		#endregion

	}
	#endregion
}
