namespace dmsCloudService.Services.Responses
{
	/// <summary>
	/// One job of the export run, worked out from its channels by ExportMonitor.UpdateExportJobs.
	/// </summary>
	public class ExportJobResponse
	{
		public ExportJobResponse(bool isCompleted, bool isPaused)
		{
			IsCompleted = isCompleted;
			IsPaused = isPaused;
		}

		public bool IsCompleted { get; set; }
		public bool IsPaused { get; set; }
		public double Progress { get; set; }
		public int ChannelsCount { get; set; }
		public int CompletedChannelsCount { get; set; }
	}
}
