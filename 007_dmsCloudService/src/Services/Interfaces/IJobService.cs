using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Common.Enums;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Services.Interfaces
{
	public interface IJobService
	{
		Task<List<JobResponse>> GetJobs();
		Task<List<JobResponse>> GetJobsByIdentifiers(IEnumerable<string> identifiers);
		Task<List<JobResponse>> GetJobsWithStatuses(IEnumerable<string> identifiers);
		Task<JobResponse> GetByIdentifierWithStatuses(string identifier);
		Task<List<ImportJobResponse>> GetCloudJobWithStatuses();
		Task<List<ImportJobResponse>> GetCloudJobWithStatusesPaged(int skip, int take, IEnumerable<JobType> jobTypes);
		Task<bool> UpdateCloudJobStopTimeOnCompletion(string jobIdentifier, string accessToken);
	}
}
