using System;
using System.Collections.Generic;
using dmsCloudService.Common.Enums;
using dmsCloudService.Services.Enums;

namespace dmsCloudService.Services.Responses
{
	/// <summary>
	/// A local job; Status and Channels are filled only by the with-statuses queries.
	/// </summary>
	public class JobResponse
	{
		public string Identifier { get; set; }
		public string StandardIdentifier { get; set; }
		public string Name { get; set; }
		public JobType JobType { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime? StopTime { get; set; }
		public bool IsDisabled { get; set; }
		public JobStatus? Status { get; set; }
		public List<ChannelResponse> Channels { get; set; }
	}
}
