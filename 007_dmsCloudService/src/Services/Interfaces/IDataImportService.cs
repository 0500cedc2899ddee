using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Services.Interfaces
{
	public interface IDataImportService
	{
		Task<ImportResponse> ImportJobsFromCloudAsync(IEnumerable<string> jobIdentifiers);
	}
}
