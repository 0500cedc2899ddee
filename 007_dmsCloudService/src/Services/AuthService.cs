using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace dmsCloudService.Services
{
	/// <summary>
	/// The auth API (DmsAuthApi:BaseUrl): access token, the company of an activated root user,
	/// and the company's licences.
	/// </summary>
	public class AuthService : IAuthService
	{
		private readonly HttpClient httpClient;

		public AuthService(HttpClient httpClient)
		{
			this.httpClient = httpClient;
		}

		public async Task<string> GetAccessToken()
		{
			var body = new StringContent(JsonConvert.SerializeObject(new { ClientId = Environment.MachineName }), Encoding.UTF8, "application/json");
			using var response = await httpClient.PostAsync("api/auth/token", body);
			response.EnsureSuccessStatusCode();
			return JObject.Parse(await response.Content.ReadAsStringAsync()).Value<string>("accessToken");
		}

		public async Task<Response<Guid>> GetCompanyIdIfRootUserActivated(string email)
		{
			using var response = await httpClient.GetAsync("api/companies/activated-root-user?email=" + Uri.EscapeDataString(email ?? ""));
			if (!response.IsSuccessStatusCode)
			{
				return Response<Guid>.Failure(new ErrorResponse
				{
					Type = ErrorResponseType.Cloud,
					Header = "The company is not activated",
					Messages = new[] { $"No activated company for {email}" }
				});
			}
			return Response<Guid>.Success(JObject.Parse(await response.Content.ReadAsStringAsync()).Value<Guid>("companyId"));
		}

		public async Task<List<LicenseResponse>> GetLicensesByCompanyId(Guid companyId)
		{
			using var response = await httpClient.GetAsync($"api/companies/{companyId}/licenses");
			response.EnsureSuccessStatusCode();
			return JsonConvert.DeserializeObject<List<LicenseResponse>>(await response.Content.ReadAsStringAsync());
		}
	}
}
