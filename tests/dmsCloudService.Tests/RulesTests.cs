using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.Common.Enums;
using dmsCloudService.DbLayer.Entities;
using dmsCloudService.Services;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Hubs;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using dmsCloudService.Services.Settings;
using Microsoft.AspNetCore.SignalR;
using Xunit;

namespace dmsCloudService.Tests
{
	/// <summary>
	/// The rules under the jobs: status mapping, paging, the export run and its states, the
	/// settings file, and the licence refusal.
	/// </summary>
	[Collection("service")]
	public class RulesTests
	{
		private readonly ServiceFixture fixture;

		public RulesTests(ServiceFixture fixture)
		{
			this.fixture = fixture;
		}

		private static ChannelResponse Channel(ChannelStatus status) => new ChannelResponse { Status = status };

		[Fact]
		public void Channel_and_job_statuses_follow_the_export_marks_and_the_run()
		{
			var last = new DateTime(2026, 1, 1, 0, 0, 10);
			Assert.Equal(ChannelStatus.NoData, JobService.GetChannelStatus(new Channel()));
			Assert.Equal(ChannelStatus.NotExported, JobService.GetChannelStatus(new Channel { LastValueTime = last }));
			Assert.Equal(ChannelStatus.PartiallyExported, JobService.GetChannelStatus(new Channel { LastValueTime = last, ExportedUntil = last.AddSeconds(-1) }));
			Assert.Equal(ChannelStatus.Exported, JobService.GetChannelStatus(new Channel { LastValueTime = last, ExportedUntil = last }));

			var exported = new[] { Channel(ChannelStatus.Exported), Channel(ChannelStatus.NoData) };
			Assert.Equal(JobStatus.Exporting, JobService.GetJobStatus(new ExportJobResponse(false, false), exported));
			Assert.Equal(JobStatus.Paused, JobService.GetJobStatus(new ExportJobResponse(false, true), exported));
			Assert.Equal(JobStatus.Exported, JobService.GetJobStatus(new ExportJobResponse(true, false), exported));
			Assert.Equal(JobStatus.NoChannels, JobService.GetJobStatus(null, Array.Empty<ChannelResponse>()));
			Assert.Equal(JobStatus.NotExported, JobService.GetJobStatus(null, new[] { Channel(ChannelStatus.NoData) }));
			Assert.Equal(JobStatus.NotExported, JobService.GetJobStatus(null, new[] { Channel(ChannelStatus.NotExported) }));
			Assert.Equal(JobStatus.PartiallyExported, JobService.GetJobStatus(null, new[] { Channel(ChannelStatus.Exported), Channel(ChannelStatus.NotExported) }));
		}

		[Fact]
		public void Paging_filters_by_type_orders_newest_first_and_clamps()
		{
			var start = new DateTime(2026, 1, 1);
			var jobs = Enumerable.Range(0, 6).Select(y => new ImportJobResponse
			{
				Identifier = "J" + y,
				JobType = y % 2 == 0 ? JobType.Cementing : JobType.Fracturing,
				StartTime = start.AddDays(y)
			}).ToList();

			Assert.Equal(new[] { "J4", "J2" }, JobService.Page(jobs, 0, 2, new[] { JobType.Cementing }).Select(y => y.Identifier));
			Assert.Equal(new[] { "J4", "J3" }, JobService.Page(jobs, 1, 2, null).Select(y => y.Identifier));
			Assert.Equal(new[] { "J5" }, JobService.Page(jobs, -3, 1, new JobType[0]).Select(y => y.Identifier));
			Assert.Empty(JobService.Page(jobs, 0, -1, null));
			Assert.Empty(JobService.Page(jobs, 6, 20, null));
		}

		[Fact]
		public void Export_run_moves_through_pause_completion_stop_and_cancel()
		{
			var monitor = fixture.Get<ExportMonitor>();
			ExportChannel Add(string job)
			{
				var channel = new ExportChannel
				{
					JobIdentifier = job,
					UnitConnection = "U",
					Channel = new ExportChannelResponse { Name = job, FirstValueTime = new DateTime(2026, 1, 1), LastValueTime = new DateTime(2026, 1, 1, 0, 0, 10) }
				};
				monitor.ExportChannels.Add(channel);
				monitor.Jobs[job] = new ExportJobResponse(false, false);
				return channel;
			}
			Assert.False(monitor.IsExportStarted());
			var a = Add("A");
			var b = Add("B");
			var c = Add("C");
			Assert.True(monitor.IsExportStarted());

			a.Channel.ExportedUntil = new DateTime(2026, 1, 1, 0, 0, 5);
			monitor.UpdateExportJobs();
			Assert.Equal(50, monitor.Jobs["A"].Progress);
			Assert.False(monitor.Jobs["A"].IsCompleted);

			b.IsCompleted = true;
			monitor.UpdateExportJobs();
			Assert.True(monitor.Jobs["B"].IsCompleted);
			Assert.True(monitor.CompletedJobs.ContainsKey("B"));
			Assert.DoesNotContain(b, monitor.ExportChannels);

			monitor.PauseExport(monitor.CurrentResponse());
			Assert.True(monitor.AllChannelsPaused());
			Assert.True(a.CancellationTokenSource.IsCancellationRequested);
			Assert.True(monitor.Jobs["A"].IsPaused);
			Assert.False(monitor.Jobs["B"].IsPaused);
			Assert.True(monitor.IsExportStarted());

			monitor.StopExport("C");
			Assert.False(monitor.Jobs.ContainsKey("C"));
			Assert.DoesNotContain(c, monitor.ExportChannels);

			monitor.CompleteExport(true);
			Assert.False(monitor.IsExportStarted());
			Assert.False(monitor.Jobs["A"].IsCompleted);
			monitor.CompletedJobs.TryRemove("B", out _);
			monitor.Jobs.Clear();
		}

		[Fact]
		public async Task Export_behind_the_licence_sends_the_selected_channels_and_their_stop_time()
		{
			var unit = ServiceFixture.Unique("EXPUNIT");
			var job = await fixture.SeedLocalJob(unit, 2500);
			var monitor = fixture.Get<ExportMonitor>();
			var channelService = fixture.Get<IChannelService>();
			Assert.Empty(await channelService.GetExportChannelsByJobIdentifiers(new[] { job.Identifier }));

			monitor.ExportSettings = new ExportSettings { Units = { new ExportUnitSettings { Connection = unit } } };
			var channels = await channelService.GetExportChannelsByJobIdentifiers(new[] { job.Identifier });
			monitor.ExportChannels.AddRange(channels);
			monitor.Jobs[job.Identifier] = new ExportJobResponse(false, false);
			await fixture.Get<IDataExportService>().ExportJobChannelData(channels, Guid.NewGuid(), Guid.NewGuid());

			await ServiceFixture.WaitFor(() => Task.FromResult(monitor.Jobs[job.Identifier].IsCompleted), y => y);
			Assert.True(monitor.CompletedJobs.ContainsKey(job.Identifier));
			Assert.False(monitor.IsExportStarted());
			var cloudChannel = fixture.CloudStore.FindChannel(job.Identifier, unit, "Pressure");
			Assert.Equal(2500, cloudChannel.Values.Count);
			Assert.Equal(1249.5, cloudChannel.Values.Last().Value);
			var jobService = fixture.Get<IJobService>();
			Assert.Equal(JobStatus.Exported, (await jobService.GetByIdentifierWithStatuses(job.Identifier)).Status);
			Assert.Empty(await channelService.GetExportChannelsByJobIdentifiers(new[] { job.Identifier }));

			Assert.True(await jobService.UpdateCloudJobStopTimeOnCompletion(job.Identifier, "token"));
			Assert.Equal(job.StopDateTime, fixture.CloudStore.FindJob(job.Identifier).StopTime);
			monitor.CompletedJobs.Clear();
			monitor.Jobs.Clear();
		}

		[Fact]
		public async Task Settings_file_round_trips_and_keeps_unit_choices()
		{
			var folder = Directory.CreateTempSubdirectory().FullName;
			ExportMonitor NewMonitor() => new ExportMonitor(fixture.Get<IHubContext<ExportHub>>(), fixture.Get<IMapper>());
			var monitor = NewMonitor();
			var service = new SettingsService(Path.Combine(folder, "settings.json"), monitor);

			await service.CreateSettingsFileIfEmpty();
			var created = await service.GetSettingsFromFile();
			Assert.Equal(Language.English, created.Language);
			Assert.Empty(created.Units);

			monitor.ExportSettings = created;
			await service.UpdateSettings(new[] { ("COM1", true), ("COM2", false) });
			var selected = monitor.GetCurrentExportSetting();
			selected.Units[1] = new ExportUnitSettings { Connection = "COM2", IsAllChannelsSelected = false, Channels = { "Flow" } };
			selected.Language = Language.Italian;
			Assert.NotNull(await service.SetExportSetting(selected));
			await service.UpdateSettings(new[] { ("COM2", true) });

			var saved = await service.GetSettingsFromFile();
			Assert.Equal(Language.Italian, saved.Language);
			var com2 = saved.Units.Single(y => y.Connection == "COM2");
			Assert.True(com2.IsBase);
			Assert.Equal(new[] { "Flow" }, com2.Channels);

			var copyMonitor = NewMonitor();
			var copy = new SettingsService(Path.Combine(folder, "copy.json"), copyMonitor);
			Assert.True(await copy.Import(await service.Export()));
			Assert.Equal(File.ReadAllText(Path.Combine(folder, "settings.json")), File.ReadAllText(Path.Combine(folder, "copy.json")));

			var duplicate = new ExportSettings { Units = { new ExportUnitSettings { Connection = "X" }, new ExportUnitSettings { Connection = "X" } } };
			Assert.Null(await copy.SetExportSetting(duplicate));
			Assert.False(await copy.Import(new FileDto { ContentStream = new MemoryStream(new byte[] { 0x7b }) }));
			Assert.Equal(2, copyMonitor.ExportSettings.Units.Count);
		}

		[Fact]
		public async Task Licence_refusal_keeps_the_service_uninitialised()
		{
			var monitor = fixture.Get<ExportMonitor>();
			fixture.Factory.CreateClient();
			await ServiceFixture.WaitFor(() => Task.FromResult(monitor.LicenseResponse.Error.Messages.First()), y => !y.Contains("not been validated"));
			Assert.False(monitor.LicenseResponse.IsSuccessful);
			Assert.Equal(ErrorResponseType.License, monitor.LicenseResponse.Error.Type);
			Assert.Equal("The license is not valid for this machine", monitor.LicenseResponse.Error.Messages.Single());
			Assert.False(monitor.IsInitialized());
			Assert.Equal(Guid.Empty, monitor.CompanyId);
			Assert.Null(monitor.AccessToken);

			var unreachable = new LicenseService(new HttpClient { BaseAddress = new Uri("http://127.0.0.1:1/") });
			var response = await unreachable.ValidateLicense();
			Assert.False(response.IsSuccessful);
			Assert.StartsWith("The license server can not be reached", response.Error.Messages.Single());
		}
	}
}
