namespace dmsCloudService.Services.Responses
{
	public class DatabaseInfoResponse
	{
		public string DatabaseName { get; set; }
		public string ServerVersion { get; set; }
		public long SizeInBytes { get; set; }
		public long JobsCount { get; set; }
		public long ChannelsCount { get; set; }
		public long ValuesCount { get; set; }
	}
}
