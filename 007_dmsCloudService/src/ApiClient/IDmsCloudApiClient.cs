using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.ApiClient.Responses;

namespace dmsCloudService.ApiClient
{
	/// <summary>
	/// The cloud API (DmsCloudApi:CloudUrl): jobs, their channels and values.
	/// </summary>
	public interface IDmsCloudApiClient
	{
		Task<List<ShortJobResponse>> GetJobs();
		Task<CloudJobResponse> GetJob(string standardIdentifier);
		Task<List<CloudValueResponse>> GetChannelValues(string standardIdentifier, CloudChannelResponse channel, DateTime? after, int take);
		Task SaveJob(CloudJobResponse job, Guid licenseId, Guid companyId);
		Task AddChannelValues(string standardIdentifier, CloudChannelResponse channel, IEnumerable<CloudValueResponse> values);
		Task<bool> UpdateJobStopTime(string standardIdentifier, DateTime stopTime, string accessToken);
	}
}
