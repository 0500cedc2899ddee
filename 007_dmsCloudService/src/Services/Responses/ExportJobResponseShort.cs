namespace dmsCloudService.Services.Responses
{
	public class ExportJobResponseShort
	{
		public bool IsCompleted { get; set; }
		public bool IsPaused { get; set; }
		public double Progress { get; set; }
	}
}
