using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Services.Interfaces
{
	public interface IAuthService
	{
		Task<string> GetAccessToken();
		Task<Response<Guid>> GetCompanyIdIfRootUserActivated(string email);
		Task<List<LicenseResponse>> GetLicensesByCompanyId(Guid companyId);
	}
}
