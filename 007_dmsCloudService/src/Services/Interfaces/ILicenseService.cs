using System.Threading.Tasks;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Services.Interfaces
{
	public interface ILicenseService
	{
		Task<Response<LicenseResponse>> ValidateLicense();
	}
}
