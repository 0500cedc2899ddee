using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using dmsCloudService.ApiClient.Responses;
using dmsCloudService.Services.Monitors;
using Newtonsoft.Json;

namespace dmsCloudService.ApiClient
{
	/// <summary>
	/// Calls the cloud API with the headers and access token that the export monitor holds.
	/// </summary>
	public class DmsCloudApiClient : IDmsCloudApiClient
	{
		private readonly HttpClient httpClient;
		private readonly ExportMonitor exportMonitor;

		public DmsCloudApiClient(HttpClient httpClient, ExportMonitor exportMonitor)
		{
			this.httpClient = httpClient;
			this.exportMonitor = exportMonitor;
		}

		public async Task<List<ShortJobResponse>> GetJobs()
		{
			return await Send<List<ShortJobResponse>>(HttpMethod.Get, "api/jobs");
		}

		public async Task<CloudJobResponse> GetJob(string standardIdentifier)
		{
			return await Send<CloudJobResponse>(HttpMethod.Get, JobPath(standardIdentifier));
		}

		public async Task<List<CloudValueResponse>> GetChannelValues(string standardIdentifier, CloudChannelResponse channel, DateTime? after, int take)
		{
			var query = $"{ChannelPath(standardIdentifier, channel)}?take={take}";
			if (after.HasValue)
			{
				query += "&after=" + Uri.EscapeDataString(after.Value.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
			}
			return await Send<List<CloudValueResponse>>(HttpMethod.Get, query);
		}

		public async Task SaveJob(CloudJobResponse job, Guid licenseId, Guid companyId)
		{
			await Send<object>(HttpMethod.Put, JobPath(job.StandardIdentifier) + $"?licenseId={licenseId}&companyId={companyId}", job);
		}

		public async Task AddChannelValues(string standardIdentifier, CloudChannelResponse channel, IEnumerable<CloudValueResponse> values)
		{
			await Send<object>(HttpMethod.Post, ChannelPath(standardIdentifier, channel), values);
		}

		public async Task<bool> UpdateJobStopTime(string standardIdentifier, DateTime stopTime, string accessToken)
		{
			using var request = Request(HttpMethod.Put, JobPath(standardIdentifier) + "/stop-time", new { StopTime = stopTime }, accessToken);
			using var response = await httpClient.SendAsync(request);
			return response.IsSuccessStatusCode;
		}

		private static string JobPath(string standardIdentifier) => "api/jobs/" + Uri.EscapeDataString(standardIdentifier);

		private static string ChannelPath(string standardIdentifier, CloudChannelResponse channel) =>
			$"{JobPath(standardIdentifier)}/units/{Uri.EscapeDataString(channel.UnitConnection)}/channels/{Uri.EscapeDataString(channel.Name)}/values";

		private HttpRequestMessage Request(HttpMethod method, string path, object body, string accessToken)
		{
			var request = new HttpRequestMessage(method, path);
			foreach (var header in exportMonitor.Headers)
			{
				request.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			if (!string.IsNullOrEmpty(accessToken))
			{
				request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			}
			if (body != null)
			{
				request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
			}
			return request;
		}

		/// <summary>
		/// A missing item comes back as null; any other failure throws.
		/// </summary>
		private async Task<T> Send<T>(HttpMethod method, string path, object body = null) where T : class
		{
			using var request = Request(method, path, body, exportMonitor.AccessToken);
			using var response = await httpClient.SendAsync(request);
			if (response.StatusCode == HttpStatusCode.NotFound)
			{
				return null;
			}
			response.EnsureSuccessStatusCode();
			var content = await response.Content.ReadAsStringAsync();
			return JsonConvert.DeserializeObject<T>(content);
		}
	}
}
