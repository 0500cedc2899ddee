using System;
using dmsCloudService.Common.Enums;

namespace dmsCloudService.DbLayer.Entities
{
	/// <summary>
	/// A row of the jobs table.
	/// </summary>
	public class Job
	{
		public int Id { get; set; }
		public string Identifier { get; set; }
		public string StandardIdentifier { get; set; }
		public string Name { get; set; }
		public JobType JobType { get; set; }
		public DateTime StartDateTime { get; set; }
		public DateTime? StopDateTime { get; set; }
		public bool IsLive { get; set; }
	}
}
