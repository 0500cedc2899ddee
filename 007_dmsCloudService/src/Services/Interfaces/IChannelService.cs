using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Services.Monitors;

namespace dmsCloudService.Services.Interfaces
{
	public interface IChannelService
	{
		Task<List<ExportChannel>> GetExportChannelsByJobIdentifiers(IEnumerable<string> jobIdentifiers);
	}
}
