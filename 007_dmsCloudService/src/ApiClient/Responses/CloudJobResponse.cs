using System.Collections.Generic;

namespace dmsCloudService.ApiClient.Responses
{
	/// <summary>
	/// One cloud job with its channels.
	/// </summary>
	public class CloudJobResponse : ShortJobResponse
	{
		public List<CloudChannelResponse> Channels { get; set; } = new List<CloudChannelResponse>();
	}
}
