using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Requests;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Services.Interfaces
{
	public interface IDataExportService
	{
		Task<(bool, IEnumerable<string>)> ValidateExportRequest(ExportJobDataRequest request);
		Task ExportJobChannelData(List<ExportChannel> channels, Guid licenseId, Guid companyId);
		Task<DatabaseInfoResponse> GetDatabaseInfo();
	}
}
