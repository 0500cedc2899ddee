using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.ApiClient;
using dmsCloudService.Common.Enums;
using dmsCloudService.DbLayer;
using dmsCloudService.DbLayer.Entities;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using Microsoft.Extensions.Logging;

namespace dmsCloudService.Services
{
	/// <summary>
	/// Local jobs from the database with their export statuses, and cloud jobs with their import
	/// statuses.
	/// </summary>
	public class JobService : IJobService
	{
		private readonly DmsDatabase database;
		private readonly IDmsCloudApiClient dmsCloudApiClient;
		private readonly ExportMonitor exportMonitor;
		private readonly ImportMonitor importMonitor;
		private readonly IMapper mapper;
		private readonly ILogger<JobService> log;

		public JobService(DmsDatabase database, IDmsCloudApiClient dmsCloudApiClient, ExportMonitor exportMonitor,
			ImportMonitor importMonitor, IMapper mapper, ILogger<JobService> log)
		{
			this.database = database;
			this.dmsCloudApiClient = dmsCloudApiClient;
			this.exportMonitor = exportMonitor;
			this.importMonitor = importMonitor;
			this.mapper = mapper;
			this.log = log;
		}

		public async Task<List<JobResponse>> GetJobs()
		{
			return mapper.Map<List<JobResponse>>(await database.GetJobs());
		}

		public async Task<List<JobResponse>> GetJobsByIdentifiers(IEnumerable<string> identifiers)
		{
			return mapper.Map<List<JobResponse>>(await database.GetJobs(identifiers ?? Enumerable.Empty<string>()));
		}

		/// <summary>
		/// Null identifiers give every job.
		/// </summary>
		public async Task<List<JobResponse>> GetJobsWithStatuses(IEnumerable<string> identifiers)
		{
			var list = identifiers?.ToList();
			var jobs = mapper.Map<List<JobResponse>>(await database.GetJobs(list));
			var channels = await database.GetChannels(list);
			foreach (var job in jobs)
			{
				job.Channels = channels.Where(y => y.JobIdentifier == job.Identifier).Select(y =>
				{
					var channel = mapper.Map<ChannelResponse>(y);
					channel.Status = GetChannelStatus(y);
					return channel;
				}).ToList();
				exportMonitor.Jobs.TryGetValue(job.Identifier, out var exportJob);
				job.Status = GetJobStatus(exportJob, job.Channels);
			}
			return jobs;
		}

		public async Task<JobResponse> GetByIdentifierWithStatuses(string identifier)
		{
			return (await GetJobsWithStatuses(new[] { identifier })).FirstOrDefault();
		}

		public async Task<List<ImportJobResponse>> GetCloudJobWithStatuses()
		{
			var cloudJobs = await dmsCloudApiClient.GetJobs() ?? new List<ApiClient.Responses.ShortJobResponse>();
			var localIdentifiers = (await database.GetJobs()).Select(y => y.StandardIdentifier).ToHashSet();
			var jobs = mapper.Map<List<ImportJobResponse>>(cloudJobs);
			foreach (var job in jobs)
			{
				importMonitor.ImportResponse.Jobs.TryGetValue(job.Identifier, out var import);
				job.Status = import != null && (import.State == ImportState.Waiting || import.State == ImportState.Importing)
					? ImportStatus.Importing
					: localIdentifiers.Contains(job.Identifier) ? ImportStatus.Imported : ImportStatus.NotImported;
			}
			return jobs;
		}

		public async Task<List<ImportJobResponse>> GetCloudJobWithStatusesPaged(int skip, int take, IEnumerable<JobType> jobTypes)
		{
			return Page(await GetCloudJobWithStatuses(), skip, take, jobTypes);
		}

		/// <summary>
		/// Tells the cloud a job's stop time once its export has finished; a job that is still live
		/// stops at the time its export completed.
		/// </summary>
		public async Task<bool> UpdateCloudJobStopTimeOnCompletion(string jobIdentifier, string accessToken)
		{
			try
			{
				var job = (await database.GetJobs(new[] { jobIdentifier })).FirstOrDefault();
				if (job == null)
				{
					return true;
				}
				exportMonitor.CompletedJobs.TryGetValue(jobIdentifier, out var completedAt);
				return await dmsCloudApiClient.UpdateJobStopTime(job.StandardIdentifier, job.StopDateTime ?? completedAt, accessToken);
			}
			catch (Exception ex)
			{
				log.LogWarning($"Stop time of job {jobIdentifier} was not sent: {ex.Message}");
				return false;
			}
		}

		/// <summary>
		/// Newest first; no job types, or an empty list, means every type. A negative skip or take
		/// counts as 0.
		/// </summary>
		public static List<ImportJobResponse> Page(IEnumerable<ImportJobResponse> jobs, int skip, int take, IEnumerable<JobType> jobTypes)
		{
			var types = jobTypes?.ToList();
			return jobs.Where(y => types == null || types.Count == 0 || types.Contains(y.JobType))
				.OrderByDescending(y => y.StartTime)
				.Skip(Math.Max(skip, 0))
				.Take(Math.Max(take, 0))
				.ToList();
		}

		public static ChannelStatus GetChannelStatus(Channel channel)
		{
			if (channel.LastValueTime == null)
			{
				return ChannelStatus.NoData;
			}
			if (channel.ExportedUntil == null)
			{
				return ChannelStatus.NotExported;
			}
			return channel.ExportedUntil >= channel.LastValueTime ? ChannelStatus.Exported : ChannelStatus.PartiallyExported;
		}

		/// <summary>
		/// A job in the export run that is not done is Exporting or Paused; otherwise its channels
		/// with data tell: all sent, none sent, or some.
		/// </summary>
		public static JobStatus GetJobStatus(ExportJobResponse exportJob, IReadOnlyCollection<ChannelResponse> channels)
		{
			if (exportJob != null && !exportJob.IsCompleted)
			{
				return exportJob.IsPaused ? JobStatus.Paused : JobStatus.Exporting;
			}
			if (channels.Count == 0)
			{
				return JobStatus.NoChannels;
			}
			var withData = channels.Where(y => y.Status != ChannelStatus.NoData).ToList();
			if (withData.Count == 0 || withData.All(y => y.Status == ChannelStatus.NotExported))
			{
				return JobStatus.NotExported;
			}
			return withData.All(y => y.Status == ChannelStatus.Exported) ? JobStatus.Exported : JobStatus.PartiallyExported;
		}
	}
}
