using System;
using dmsCloudService.Common.Enums;
using dmsCloudService.Services.Enums;

namespace dmsCloudService.Services.Responses
{
	/// <summary>
	/// A cloud job offered for import, with its status here.
	/// </summary>
	public class ImportJobResponse
	{
		public string Identifier { get; set; }
		public string Name { get; set; }
		public JobType JobType { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime? StopTime { get; set; }
		public ImportStatus Status { get; set; }
	}
}
