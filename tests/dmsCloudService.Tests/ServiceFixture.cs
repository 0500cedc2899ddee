using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DmsCloudApi;
using dmsCloudService.Common.Enums;
using dmsCloudService.DbLayer;
using dmsCloudService.DbLayer.Entities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace dmsCloudService.Tests
{
	/// <summary>
	/// The service's own host (its Program and Startup) on the test server, with the cloud and auth
	/// stand-in on a loopback port and the dms database that start-db.sh prepared.
	/// </summary>
	public class ServiceFixture : IAsyncLifetime
	{
		public static readonly string ConnectionString = Environment.GetEnvironmentVariable("DmsDatabase__ConnectionString")
		                                                 ?? "Host=127.0.0.1;Port=5432;Database=dms;Username=dms;Password=dms";

		public CloudStore CloudStore { get; } = new CloudStore();
		public WebApplication Stub { get; private set; }
		public string StubUrl { get; private set; }
		public WebApplicationFactory<Program> Factory { get; private set; }
		public DmsDatabase Database { get; } = new DmsDatabase(ConnectionString);

		/// <summary>
		/// A unit and a job with 5 values, in the database before the service starts.
		/// </summary>
		public string UnitConnection { get; } = Unique("UNIT");
		public Job LocalJob { get; private set; }

		/// <summary>
		/// A name unique to this run, so runs can share the database.
		/// </summary>
		public static string Unique(string prefix) => $"{prefix}-{Guid.NewGuid():N}".Substring(0, prefix.Length + 13);

		public async Task InitializeAsync()
		{
			LocalJob = await SeedLocalJob(UnitConnection, 5);
			Stub = DmsCloudApiApp.Create(new[] { "--urls", "http://127.0.0.1:0" }, CloudStore);
			await Stub.StartAsync();
			StubUrl = Stub.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
			Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
			{
				builder.UseSetting("DmsDatabase:ConnectionString", ConnectionString);
				builder.UseSetting("DmsCloudApi:CloudUrl", StubUrl);
				builder.UseSetting("DmsAuthApi:BaseUrl", StubUrl);
				builder.UseSetting("Logging:MinimumLevel", "Warning");
			});
		}

		public async Task DisposeAsync()
		{
			await Factory.DisposeAsync();
			await Stub.StopAsync();
		}

		public T Get<T>() => Factory.Services.GetRequiredService<T>();

		/// <summary>
		/// A local job as the acquisition writes it: one channel on the given unit with values one
		/// second apart.
		/// </summary>
		public async Task<Job> SeedLocalJob(string unitConnection, int valueCount, JobType jobType = JobType.Cementing)
		{
			var start = new DateTime(2026, 10, 1, 8, 0, 0, DateTimeKind.Utc);
			var job = new Job
			{
				Identifier = Unique("JOB"),
				Name = "Test job",
				JobType = jobType,
				StartDateTime = start,
				StopDateTime = start.AddSeconds(valueCount)
			};
			job.StandardIdentifier = job.Identifier;
			job.Id = await Database.InsertJob(job);
			var channelId = await Database.InsertChannel(job.Id, new Channel { Name = "Pressure", UnitConnection = unitConnection, MeasureUnit = "bar" });
			await Database.InsertChannelValues(channelId, Enumerable.Range(0, valueCount).Select(y => new ChannelValue { Time = start.AddSeconds(y), Value = y * 0.5 }));
			return job;
		}

		/// <summary>
		/// A cloud job in the stand-in's store: channels of valueCount values each.
		/// </summary>
		public CloudJob SeedCloudJob(int jobType, DateTime start, int channelCount, int valueCount)
		{
			var job = new CloudJob
			{
				StandardIdentifier = Unique("CLOUD"),
				Name = "Cloud job",
				JobType = jobType,
				StartTime = start,
				Channels = Enumerable.Range(0, channelCount).Select(c => new CloudChannel
				{
					Name = "Channel" + c,
					UnitConnection = "CLOUDUNIT",
					MeasureUnit = "bar",
					Values = Enumerable.Range(0, valueCount).Select(v => new CloudValue { Time = start.AddSeconds(v), Value = c + v }).ToList()
				}).ToList()
			};
			CloudStore.Jobs.Add(job);
			return job;
		}

		public static async Task<T> WaitFor<T>(Func<Task<T>> read, Func<T, bool> isDone, int seconds = 20)
		{
			var value = await read();
			for (var i = 0; i < seconds * 10 && !isDone(value); i++)
			{
				await Task.Delay(100);
				value = await read();
			}
			return value;
		}
	}

	[CollectionDefinition("service")]
	public class ServiceCollection : ICollectionFixture<ServiceFixture>
	{
	}
}
