namespace dmsCloudService.ApiClient.Responses
{
	public class CloudChannelResponse
	{
		public string Name { get; set; }
		public string UnitConnection { get; set; }
		public string MeasureUnit { get; set; }
	}
}
