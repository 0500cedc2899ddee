using System;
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
	/// Asks the licence server (on the auth API) whether this machine holds a valid licence.
	/// </summary>
	public class LicenseService : ILicenseService
	{
		private readonly HttpClient httpClient;

		public LicenseService(HttpClient httpClient)
		{
			this.httpClient = httpClient;
		}

		public async Task<Response<LicenseResponse>> ValidateLicense()
		{
			string message;
			try
			{
				var body = new StringContent(JsonConvert.SerializeObject(new { MachineName = Environment.MachineName }), Encoding.UTF8, "application/json");
				using var response = await httpClient.PostAsync("api/licenses/validate", body);
				var content = await response.Content.ReadAsStringAsync();
				if (response.IsSuccessStatusCode)
				{
					return Response<LicenseResponse>.Success(JsonConvert.DeserializeObject<LicenseResponse>(content));
				}
				message = ReadMessage(content) ?? $"The license server answered {(int)response.StatusCode}";
			}
			catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
			{
				message = "The license server can not be reached: " + ex.Message;
			}

			return Response<LicenseResponse>.Failure(new ErrorResponse
			{
				Type = ErrorResponseType.License,
				Header = "License is not valid",
				Messages = new[] { message }
			});
		}

		private static string ReadMessage(string content)
		{
			try
			{
				return JObject.Parse(content).Value<string>("message");
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
