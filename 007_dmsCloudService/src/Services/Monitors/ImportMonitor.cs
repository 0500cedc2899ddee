using System.Collections.Generic;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Services.Monitors
{
	/// <summary>
	/// The shared state of the import run, read by the import endpoints and hub.
	/// </summary>
	public class ImportMonitor
	{
		public ImportResponse ImportResponse { get; set; } = new ImportResponse();

		/// <summary>
		/// The company's licences, fetched once the service's own licence is valid.
		/// </summary>
		public List<LicenseResponse> AvailableLicenses { get; set; } = new List<LicenseResponse>();
	}
}
