using System;
using dmsCloudService.Common.Enums;

namespace dmsCloudService.ApiClient.Responses
{
	/// <summary>
	/// A job as the cloud lists it.
	/// </summary>
	public class ShortJobResponse
	{
		public string StandardIdentifier { get; set; }
		public string Name { get; set; }
		public JobType JobType { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime? StopTime { get; set; }
	}
}
