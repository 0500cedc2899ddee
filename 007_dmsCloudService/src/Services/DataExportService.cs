using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.ApiClient;
using dmsCloudService.ApiClient.Responses;
using dmsCloudService.DbLayer;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Hubs;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Requests;
using dmsCloudService.Services.Responses;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;

namespace dmsCloudService.Services
{
	/// <summary>
	/// Sends channel values from the database to the cloud, a batch at a time, each channel on its
	/// own task; the export mark in the database moves with every batch, so a stopped channel goes
	/// on from there next time.
	/// </summary>
	public class DataExportService : IDataExportService
	{
		public const int BatchSize = 1000;

		private readonly DmsDatabase database;
		private readonly IDmsCloudApiClient dmsCloudApiClient;
		private readonly ExportMonitor exportMonitor;
		private readonly IJobService jobService;
		private readonly IHubContext<JobsHub> jobsHub;
		private readonly IMapper mapper;
		private readonly ILogger<DataExportService> log;

		public DataExportService(DmsDatabase database, IDmsCloudApiClient dmsCloudApiClient, ExportMonitor exportMonitor,
			IJobService jobService, IHubContext<JobsHub> jobsHub, IMapper mapper, ILogger<DataExportService> log)
		{
			this.database = database;
			this.dmsCloudApiClient = dmsCloudApiClient;
			this.exportMonitor = exportMonitor;
			this.jobService = jobService;
			this.jobsHub = jobsHub;
			this.mapper = mapper;
			this.log = log;
		}

		public async Task<(bool, IEnumerable<string>)> ValidateExportRequest(ExportJobDataRequest request)
		{
			var identifiers = request?.JobIdentifiers?.ToList() ?? new List<string>();
			if (identifiers.Count == 0)
			{
				return (false, new[] { "There are no job identifiers in request" });
			}
			var existing = (await database.GetJobs(identifiers)).Select(y => y.Identifier).ToHashSet();
			var messages = identifiers.Where(y => !existing.Contains(y)).Distinct().Select(y => $"Job {y} does not exist").ToList();
			return (messages.Count == 0, messages);
		}

		/// <summary>
		/// Creates or updates each job in the cloud, then starts its channels' tasks and returns.
		/// </summary>
		public async Task ExportJobChannelData(List<ExportChannel> channels, Guid licenseId, Guid companyId)
		{
			var jobs = await database.GetJobs(channels.Select(y => y.JobIdentifier).Distinct().ToList());
			foreach (var job in jobs)
			{
				var jobChannels = channels.Where(y => y.JobIdentifier == job.Identifier).ToList();
				var cloudJob = new CloudJobResponse
				{
					StandardIdentifier = job.StandardIdentifier,
					Name = job.Name,
					JobType = job.JobType,
					StartTime = job.StartDateTime,
					StopTime = job.StopDateTime,
					Channels = jobChannels.Select(CloudChannel).ToList()
				};
				try
				{
					await dmsCloudApiClient.SaveJob(cloudJob, licenseId, companyId);
				}
				catch (Exception ex)
				{
					Fail(jobChannels, ex);
					continue;
				}
				foreach (var channel in jobChannels)
				{
					_ = Task.Run(() => ExportChannel(channel, job.StandardIdentifier));
				}
			}
		}

		public async Task<DatabaseInfoResponse> GetDatabaseInfo()
		{
			try
			{
				return await database.GetDatabaseInfo();
			}
			catch (Exception ex)
			{
				log.LogWarning("Database info could not be read: " + ex.Message);
				return null;
			}
		}

		private async Task ExportChannel(ExportChannel channel, string standardIdentifier)
		{
			var token = channel.CancellationTokenSource.Token;
			var cloudChannel = CloudChannel(channel);
			try
			{
				while (!token.IsCancellationRequested)
				{
					var values = await database.GetChannelValues(channel.Channel.Id, channel.Channel.ExportedUntil, BatchSize);
					if (values.Count == 0)
					{
						channel.IsCompleted = true;
						break;
					}
					await dmsCloudApiClient.AddChannelValues(standardIdentifier, cloudChannel,
						values.Select(y => new CloudValueResponse { Time = y.Time, Value = y.Value }));
					var exportedUntil = values[values.Count - 1].Time;
					await database.SetChannelExportedUntil(channel.Channel.Id, exportedUntil);
					channel.Channel.ExportedUntil = exportedUntil;
					Publish();
				}
			}
			catch (Exception ex)
			{
				Fail(new[] { channel }, ex);
			}
			Publish();
			if (channel.IsCompleted)
			{
				await jobsHub.Clients.All.SendAsync(JobsHub.UpdateMethod, await jobService.GetJobsWithStatuses(null));
			}
		}

		/// <summary>
		/// A channel that failed stops as a paused one, and the error is kept under its job.
		/// </summary>
		private void Fail(IEnumerable<ExportChannel> channels, Exception ex)
		{
			foreach (var channel in channels)
			{
				channel.IsPaused = true;
				log.LogError($"Channel {channel.Channel.Name} of job {channel.JobIdentifier} was not exported: {ex.Message}");
				exportMonitor.AddErrorResponse(channel.JobIdentifier, new ErrorResponse
				{
					Type = ErrorResponseType.Cloud,
					Header = $"Channel {channel.Channel.Name} was not exported",
					Messages = new[] { ex.Message }
				});
			}
		}

		private void Publish()
		{
			exportMonitor.UpdateExportJobs();
			exportMonitor.UpdateExportStatus(exportMonitor.CurrentResponse());
		}

		private static CloudChannelResponse CloudChannel(ExportChannel channel) => new CloudChannelResponse
		{
			Name = channel.Channel.Name,
			UnitConnection = channel.UnitConnection,
			MeasureUnit = channel.Channel.MeasureUnit
		};
	}
}
