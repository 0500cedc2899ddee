namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// Smith chart, amplitude value event arguments class.
	/// </summary>
	public class SupplyCustomAmplitudeStringEventArgs : ChartEventArgs
	{
		#region Public properties

        public double Value;

		public string ValueAsString;

		#endregion


		#region Constructor

		public SupplyCustomAmplitudeStringEventArgs() : base()
		{
			// NaN means no value has been supplied yet.
			Value = double.NaN;
			ValueAsString = jjkxj.mudtt(86393);
		}

		#endregion
	}
}
