using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Hubs;
using dmsCloudService.Services.Responses;
using dmsCloudService.Services.Settings;
using Microsoft.AspNetCore.SignalR;

namespace dmsCloudService.Services.Monitors
{
	/// <summary>
	/// The one export run that every request shares, the licence and company state, the cloud
	/// headers and the settings in effect. Changes to the run are sent over ExportHub.
	/// </summary>
	public class ExportMonitor
	{
		private readonly IHubContext<ExportHub> exportHub;
		private readonly IMapper mapper;

		public ExportMonitor(IHubContext<ExportHub> exportHub, IMapper mapper)
		{
			this.exportHub = exportHub;
			this.mapper = mapper;
		}

		/// <summary>
		/// Refused until JobUpdaterService has asked the licence service.
		/// </summary>
		public Response<LicenseResponse> LicenseResponse { get; set; } = Response<LicenseResponse>.Failure(new ErrorResponse
		{
			Type = ErrorResponseType.License,
			Header = "License is not valid",
			Messages = new[] { "The license has not been validated yet" }
		});

		public bool IsCompanyNotActivated { get; set; }
		public Guid LicenseId { get; set; }
		public Guid CompanyId { get; set; }
		public string AccessToken { get; set; }
		public ConcurrentDictionary<string, string> Headers { get; } = new ConcurrentDictionary<string, string>();

		public Guid ExportId { get; set; }
		public ConcurrentDictionary<string, ExportJobResponse> Jobs { get; set; } = new ConcurrentDictionary<string, ExportJobResponse>();
		public List<ExportChannel> ExportChannels { get; } = new List<ExportChannel>();
		public ConcurrentDictionary<string, List<ErrorResponse>> Errors { get; } = new ConcurrentDictionary<string, List<ErrorResponse>>();

		/// <summary>
		/// Jobs whose export has finished, with the time it did, until the cloud has their stop time.
		/// </summary>
		public ConcurrentDictionary<string, DateTime> CompletedJobs { get; } = new ConcurrentDictionary<string, DateTime>();

		public ExportSettings ExportSettings { get; set; } = new ExportSettings();

		public bool IsInitialized() => LicenseResponse.IsSuccessful && CompanyId != Guid.Empty;

		public void AddHeader(string name, string value) => Headers[name] = value;

		public void AddErrorResponse(string key, ErrorResponse error)
		{
			var errors = Errors.GetOrAdd(key, _ => new List<ErrorResponse>());
			lock (errors)
			{
				errors.Add(error);
			}
		}

		public ExportSettings GetCurrentExportSetting() => mapper.Map<ExportSettings>(ExportSettings);

		/// <summary>
		/// A run is going on while any of its channels, paused ones included, is not done.
		/// </summary>
		public bool IsExportStarted()
		{
			lock (ExportChannels)
			{
				return ExportChannels.Any(y => !y.IsCompleted);
			}
		}

		public bool AllChannelsPaused()
		{
			lock (ExportChannels)
			{
				var running = ExportChannels.Where(y => !y.IsCompleted).ToList();
				return running.Count > 0 && running.All(y => y.IsPaused);
			}
		}

		public void StartExport(ExportResponse response) => Send(response);

		public void UpdateExportStatus(ExportResponse response) => Send(response);

		/// <summary>
		/// Stops sending every channel that is not done; what was sent stays marked in the database.
		/// </summary>
		public void PauseExport(ExportResponse response)
		{
			lock (ExportChannels)
			{
				foreach (var channel in ExportChannels.Where(y => !y.IsCompleted))
				{
					channel.IsPaused = true;
					channel.CancellationTokenSource.Cancel();
				}
			}
			foreach (var job in Jobs.Values.Where(y => !y.IsCompleted))
			{
				job.IsPaused = true;
			}
			Send(response);
		}

		/// <summary>
		/// Ends the run: channels still sending are stopped and the run's channels forgotten; the
		/// jobs stay as they stand.
		/// </summary>
		public void CompleteExport(bool isCancelled)
		{
			lock (ExportChannels)
			{
				foreach (var channel in ExportChannels.Where(y => !y.IsCompleted))
				{
					channel.CancellationTokenSource.Cancel();
				}
				ExportChannels.Clear();
			}
			if (isCancelled)
			{
				foreach (var job in Jobs.Values.Where(y => !y.IsCompleted))
				{
					job.IsPaused = false;
				}
			}
		}

		/// <summary>
		/// Stops one job and drops it from the run.
		/// </summary>
		public void StopExport(string jobIdentifier)
		{
			lock (ExportChannels)
			{
				foreach (var channel in ExportChannels.Where(y => y.JobIdentifier == jobIdentifier))
				{
					channel.CancellationTokenSource.Cancel();
				}
				ExportChannels.RemoveAll(y => y.JobIdentifier == jobIdentifier);
			}
			Jobs.TryRemove(jobIdentifier, out _);
			Send(CurrentResponse());
		}

		/// <summary>
		/// Works out each job from its channels. A job whose channels are all done is completed,
		/// queued for its stop time in CompletedJobs, and its channels leave the run.
		/// </summary>
		public void UpdateExportJobs()
		{
			List<ExportChannel> channels;
			lock (ExportChannels)
			{
				channels = mapper.Map<List<ExportChannel>>(ExportChannels);
			}
			foreach (var group in channels.GroupBy(y => y.JobIdentifier))
			{
				if (!Jobs.TryGetValue(group.Key, out var job))
				{
					continue;
				}
				job.ChannelsCount = group.Count();
				job.CompletedChannelsCount = group.Count(y => y.IsCompleted);
				job.Progress = Math.Round(group.Average(y => y.Progress), 2);
				job.IsPaused = group.Any(y => !y.IsCompleted) && group.Where(y => !y.IsCompleted).All(y => y.IsPaused);
				if (group.All(y => y.IsCompleted))
				{
					job.IsCompleted = true;
					job.Progress = 100;
					CompletedJobs[group.Key] = DateTime.UtcNow;
					lock (ExportChannels)
					{
						ExportChannels.RemoveAll(y => y.JobIdentifier == group.Key);
					}
				}
			}
		}

		public ExportResponse CurrentResponse() => new ExportResponse
		{
			ExportId = IsExportStarted() ? ExportId : null,
			Jobs = mapper.Map<IDictionary<string, ExportJobResponseShort>>(Jobs),
			IsPaused = AllChannelsPaused()
		};

		private void Send(ExportResponse response)
		{
			_ = exportHub.Clients.All.SendAsync(ExportHub.UpdateMethod, response);
		}
	}
}
