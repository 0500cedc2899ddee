/*
 * Event data naming an axis and a value for label formatting. Axis starts null and Value starts
 * NaN.
 */
namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	#region FormatValueLabelEventArgs

	public class FormatValueLabelEventArgs : ChartEventArgs
	{
		#region Public fields

		public	AxisBase		Axis;
		public	double			Value;

		#endregion


		#region Constructor

		public FormatValueLabelEventArgs() : base()
		{
			Axis = null;
			Value = double.NaN;
		}

		#endregion
	}


	#endregion
}
