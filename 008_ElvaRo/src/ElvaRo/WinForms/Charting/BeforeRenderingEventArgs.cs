namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Arguments for event raised before <see cref="LightningChart"/> has been rendered.
	/// </summary>
	public class BeforeRenderingEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Public field with no initializer; null until the raiser assigns it.
		/// </summary>
		public LightningChart Chart;

		public int Height;

		public int Width;
	}
}
