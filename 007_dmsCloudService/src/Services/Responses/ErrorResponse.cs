using System.Collections.Generic;
using dmsCloudService.Services.Enums;

namespace dmsCloudService.Services.Responses
{
	public class ErrorResponse
	{
		public ErrorResponseType Type { get; set; }
		public string Header { get; set; }
		public IEnumerable<string> Messages { get; set; }
	}
}
