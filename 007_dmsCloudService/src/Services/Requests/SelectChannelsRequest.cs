using System.Collections.Generic;

namespace dmsCloudService.Services.Requests
{
	public class SelectChannelsRequest
	{
		public string Connection { get; set; }
		public bool IsAllChannelsSelected { get; set; }
		public List<string> Channels { get; set; }
	}
}
