// AxisPageSettings: the X axis's label format and scale of one page.
namespace ElvaRo.WPF.Charting
{
	/// <summary>
	/// Label settings for one axis page. Clone copies every field, so a new field must be added
	/// there as well or copies will carry its default.
	/// </summary>
	class AxisPageSettings
	{
		public double XFactor;

		public void Clear()
		{
			// double.MinValue marks the minimum step as not yet set; XFactor 1.0 leaves X values
			// unscaled.
			MinStep = double.MinValue;
			XFactor = 1.0;
		}

		public string AutoLabelsFormat = "";
		public string TickTextFormat = "0.0";
		public string TimeFormat = "HH:mm:ss";
		public double MinStep = double.MinValue;

		public AxisPageSettings()
		{
			Clear();
		}

		internal AxisPageSettings Clone()
		{
			return new AxisPageSettings() {
				AutoLabelsFormat = AutoLabelsFormat,
				MinStep = MinStep,
				TickTextFormat = TickTextFormat,
				TimeFormat = TimeFormat,
				XFactor = XFactor
			};
		}
	}
}
