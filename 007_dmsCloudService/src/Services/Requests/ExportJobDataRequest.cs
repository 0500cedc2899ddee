using System.Collections.Generic;

namespace dmsCloudService.Services.Requests
{
	public class ExportJobDataRequest
	{
		public IEnumerable<string> JobIdentifiers { get; set; }
	}
}
