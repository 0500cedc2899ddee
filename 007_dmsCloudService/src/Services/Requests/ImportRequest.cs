using System.Collections.Generic;

namespace dmsCloudService.Services.Requests
{
	/// <summary>
	/// The cloud identifiers of the jobs to import.
	/// </summary>
	public class ImportRequest
	{
		public IEnumerable<string> Jobs { get; set; }
	}
}
