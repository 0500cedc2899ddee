using System;
using System.Collections.Generic;

namespace dmsCloudService.Services.Responses
{
	public class ExportResponse
	{
		public Guid? ExportId { get; set; }
		public IDictionary<string, ExportJobResponseShort> Jobs { get; set; }
		public bool IsPaused { get; set; }
	}
}
