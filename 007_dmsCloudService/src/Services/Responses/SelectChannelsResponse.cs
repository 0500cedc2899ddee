using System.Collections.Generic;

namespace dmsCloudService.Services.Responses
{
	public class SelectChannelsResponse
	{
		public string Connection { get; set; }
		public bool IsAllChannelsSelected { get; set; }
		public List<string> Channels { get; set; }
	}
}
