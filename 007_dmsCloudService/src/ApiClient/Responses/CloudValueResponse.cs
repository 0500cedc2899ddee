using System;

namespace dmsCloudService.ApiClient.Responses
{
	/// <summary>
	/// One value of a channel, as the cloud sends and takes it.
	/// </summary>
	public class CloudValueResponse
	{
		public DateTime Time { get; set; }
		public double Value { get; set; }
	}
}
