namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Contains data that is provided with screen captures.
	/// </summary>
	public class CaptureEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Not set by the constructor, so it stays null unless assigned after construction.
		/// </summary>
		public LightningChart Chart;

		/// <summary>
		/// Indicates whether the capture was successful or not.
		/// </summary>
		public bool Success;

		/// <summary>
		/// Contains the name and path of the file if the capture was successfully performed.
		/// </summary>
		public string Filename;

		/// <summary>
		/// Contains the failure reason why the capture was not successfully performed. Use <see cref="CaptureStatus"/> for more detailed information.
		/// </summary>
		public string FailureReason;

		/// <summary>
		/// Stores the arguments unchanged; nothing checks that Filename is set only on success or
		/// FailureReason only on failure.
		/// </summary>
		public CaptureEventArgs(bool success, string fileName, string failureReason)
		{
			Success = success;
			Filename = fileName;
			FailureReason = failureReason;
		}
	}
}
