using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.ApiClient;
using dmsCloudService.DbLayer;
using dmsCloudService.DbLayer.Entities;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Hubs;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace dmsCloudService.Services
{
	/// <summary>
	/// Copies cloud jobs, their channels and values into the database, each job on its own task.
	/// A job that does not finish is removed again.
	/// </summary>
	public class DataImportService : IDataImportService
	{
		public const int BatchSize = 1000;

		private readonly DmsDatabase database;
		private readonly IDmsCloudApiClient dmsCloudApiClient;
		private readonly ImportMonitor importMonitor;
		private readonly IJobService jobService;
		private readonly IHubContext<ImportHub> importHub;
		private readonly IHubContext<JobsHub> jobsHub;
		private readonly IMapper mapper;
		private readonly ILogger<DataImportService> log;

		public DataImportService(DmsDatabase database, IDmsCloudApiClient dmsCloudApiClient, ImportMonitor importMonitor,
			IJobService jobService, IHubContext<ImportHub> importHub, IHubContext<JobsHub> jobsHub, IMapper mapper,
			ILogger<DataImportService> log)
		{
			this.database = database;
			this.dmsCloudApiClient = dmsCloudApiClient;
			this.importMonitor = importMonitor;
			this.jobService = jobService;
			this.importHub = importHub;
			this.jobsHub = jobsHub;
			this.mapper = mapper;
			this.log = log;
		}

		/// <summary>
		/// Queues each job that is not already being imported and returns at once.
		/// </summary>
		public async Task<ImportResponse> ImportJobsFromCloudAsync(IEnumerable<string> jobIdentifiers)
		{
			foreach (var identifier in (jobIdentifiers ?? Enumerable.Empty<string>()).Distinct())
			{
				if (importMonitor.ImportResponse.Jobs.TryGetValue(identifier, out var current)
				    && (current.State == ImportState.Waiting || current.State == ImportState.Importing))
				{
					continue;
				}
				var job = new ImportJobProgressResponse { Identifier = identifier, State = ImportState.Waiting };
				importMonitor.ImportResponse.Jobs[identifier] = job;
				_ = Task.Run(() => ImportJob(job));
			}
			await Publish();
			return importMonitor.ImportResponse;
		}

		private async Task ImportJob(ImportJobProgressResponse job)
		{
			var token = job.CancellationTokenSource.Token;
			var isInserted = false;
			try
			{
				job.State = ImportState.Importing;
				await Publish();
				var cloudJob = await dmsCloudApiClient.GetJob(job.Identifier)
				               ?? throw new InvalidOperationException($"Job {job.Identifier} does not exist in the cloud");
				if ((await database.GetJobs(new[] { job.Identifier })).Count > 0)
				{
					throw new InvalidOperationException($"Job {job.Identifier} is already in the database");
				}
				token.ThrowIfCancellationRequested();
				var jobId = await database.InsertJob(new Job
				{
					Identifier = cloudJob.StandardIdentifier,
					StandardIdentifier = cloudJob.StandardIdentifier,
					Name = cloudJob.Name,
					JobType = cloudJob.JobType,
					StartDateTime = cloudJob.StartTime,
					StopDateTime = cloudJob.StopTime
				});
				isInserted = true;
				for (var i = 0; i < cloudJob.Channels.Count; i++)
				{
					var cloudChannel = cloudJob.Channels[i];
					var channelId = await database.InsertChannel(jobId, mapper.Map<Channel>(cloudChannel));
					DateTime? after = null;
					while (true)
					{
						token.ThrowIfCancellationRequested();
						var values = await dmsCloudApiClient.GetChannelValues(job.Identifier, cloudChannel, after, BatchSize);
						if (values.Count == 0)
						{
							break;
						}
						await database.InsertChannelValues(channelId, values.Select(y => new ChannelValue { Time = y.Time, Value = y.Value }));
						after = values[values.Count - 1].Time;
					}
					// The values came from the cloud, so the channel counts as exported up to its last value.
					if (after.HasValue)
					{
						await database.SetChannelExportedUntil(channelId, after.Value);
					}
					job.Progress = Math.Round((i + 1) * 100.0 / cloudJob.Channels.Count, 2);
					await Publish();
				}
				job.Progress = 100;
				job.State = ImportState.Completed;
			}
			catch (Exception ex)
			{
				// The partial job is removed before the state tells that the import has ended.
				if (isInserted)
				{
					await database.DeleteJob(job.Identifier);
				}
				if (ex is OperationCanceledException)
				{
					job.State = ImportState.Cancelled;
				}
				else
				{
					log.LogError($"Job {job.Identifier} was not imported: {ex.Message}");
					job.State = ImportState.Failed;
					job.Error = ex.Message;
				}
			}
			await Publish();
			if (job.State == ImportState.Completed)
			{
				await jobsHub.Clients.All.SendAsync(JobsHub.UpdateMethod, await jobService.GetJobsWithStatuses(null));
			}
		}

		private Task Publish() => importHub.Clients.All.SendAsync(ImportHub.UpdateMethod, importMonitor.ImportResponse);
	}
}
