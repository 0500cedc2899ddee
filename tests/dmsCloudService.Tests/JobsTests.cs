using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using dmsCloudService.Caches;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace dmsCloudService.Tests
{
	/// <summary>
	/// Each job of the service, asked through its own host as a client asks it.
	/// </summary>
	[Collection("service")]
	public class JobsTests
	{
		private readonly ServiceFixture fixture;
		private readonly HttpClient client;

		public JobsTests(ServiceFixture fixture)
		{
			this.fixture = fixture;
			client = fixture.Factory.CreateClient();
		}

		private async Task<JToken> GetJson(string path)
		{
			var response = await client.GetAsync(path);
			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			return JToken.Parse(await response.Content.ReadAsStringAsync());
		}

		private Task<HttpResponseMessage> PostJson(string path, string json) =>
			client.PostAsync(path, new StringContent(json, Encoding.UTF8, "application/json"));

		[Fact]
		public async Task Home_answers_with_the_service_name()
		{
			var home = await GetJson("/home");
			Assert.Equal("dms-cloud-service", (string)home["appName"]);
		}

		[Fact]
		public async Task Units_come_from_the_database_through_the_cache()
		{
			var units = await ServiceFixture.WaitFor(() => GetJson("/api/units"),
				y => y.Any(u => (string)u["connection"] == fixture.UnitConnection));
			Assert.Contains(units, y => (string)y["connection"] == fixture.UnitConnection && !(bool)y["isBase"]);
		}

		[Fact]
		public async Task Jobs_with_statuses_come_from_the_database()
		{
			var id = fixture.LocalJob.Identifier;
			var jobs = await GetJson("/api/jobs");
			var job = jobs.Single(y => (string)y["identifier"] == id);
			Assert.True((bool)job["isDisabled"]);

			var withStatuses = await GetJson("/api/jobs/with-statuses");
			var listed = withStatuses.Single(y => (string)y["identifier"] == id);
			Assert.Equal("NotExported", (string)listed["status"]);

			var one = await GetJson($"/api/jobs/{id}/with-statuses");
			var channel = one["channels"].Single();
			Assert.Equal(fixture.UnitConnection, (string)channel["unitConnection"]);
			Assert.Equal("NotExported", (string)channel["status"]);
			Assert.Equal(fixture.LocalJob.StartDateTime.AddSeconds(4), (DateTime)channel["lastValueTime"]);
		}

		[Fact]
		public async Task Cloud_jobs_for_import_are_listed_filtered_and_paged()
		{
			var older = fixture.SeedCloudJob(2, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc), 1, 1);
			var newer = fixture.SeedCloudJob(2, new DateTime(2020, 1, 2, 0, 0, 0, DateTimeKind.Utc), 1, 1);

			var all = await GetJson("/api/jobs/import");
			Assert.Equal("NotImported", (string)all.Single(y => (string)y["identifier"] == older.StandardIdentifier)["status"]);

			var page = await GetJson("/api/jobs/import/paged?skip=1&take=1&jobTypes=Stimulation");
			var stimulation = all.Where(y => (string)y["jobType"] == "Stimulation").OrderByDescending(y => (DateTime)y["startTime"]).ToList();
			Assert.Equal((string)stimulation[1]["identifier"], (string)page.Single()["identifier"]);
			Assert.Contains(stimulation.Take(2), y => (string)y["identifier"] == newer.StandardIdentifier);
		}

		[Fact]
		public async Task Import_copies_a_cloud_job_into_the_database()
		{
			var cloudJob = fixture.SeedCloudJob(0, new DateTime(2026, 9, 1, 0, 0, 0, DateTimeKind.Utc), 2, 1500);
			var id = cloudJob.StandardIdentifier;

			var start = await PostJson("/api/import/start", $"{{\"jobs\":[\"{id}\"]}}");
			Assert.Equal(HttpStatusCode.OK, start.StatusCode);
			var import = await ServiceFixture.WaitFor(() => GetJson("/api/import"), y => (string)y["jobs"][id]["state"] == "Completed");
			Assert.Equal(100, (double)import["jobs"][id]["progress"]);

			var job = await GetJson($"/api/jobs/{id}/with-statuses");
			Assert.Equal("Exported", (string)job["status"]);
			Assert.Equal(cloudJob.StartTime.AddSeconds(1499), (DateTime)job["channels"][1]["lastValueTime"]);
			var cloudJobs = await GetJson("/api/jobs/import");
			Assert.Equal("Imported", (string)cloudJobs.Single(y => (string)y["identifier"] == id)["status"]);
		}

		[Fact]
		public async Task Import_cancel_stops_the_job_and_leaves_nothing_behind()
		{
			var id = fixture.SeedCloudJob(0, new DateTime(2026, 9, 2, 0, 0, 0, DateTimeKind.Utc), 4, 20000).StandardIdentifier;

			await PostJson("/api/import/start", $"{{\"jobs\":[\"{id}\"]}}");
			var cancel = await client.PostAsync("/api/import/cancel", null);
			var state = JToken.Parse(await cancel.Content.ReadAsStringAsync())["jobs"][id];

			Assert.Equal("Cancelled", (string)state["state"]);
			Assert.Empty(await fixture.Database.GetJobs(new[] { id }));
		}

		[Fact]
		public async Task Export_start_answers_with_the_licence_refusal()
		{
			var start = await PostJson("/api/export/start", $"{{\"jobIdentifiers\":[\"{fixture.LocalJob.Identifier}\"]}}");
			Assert.Equal(HttpStatusCode.BadRequest, start.StatusCode);
			var error = JToken.Parse(await start.Content.ReadAsStringAsync());
			Assert.Equal("License", (string)error["type"]);
			Assert.Equal("The license is not valid for this machine", (string)error["messages"][0]);

			var errors = await GetJson("/api/export/errors");
			Assert.Contains(errors["SystemError"], y => (string)y["type"] == "License");
			Assert.Equal(JTokenType.Null, (await GetJson("/api/export/status"))["exportId"].Type);
			Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync($"/api/export/pause/{Guid.NewGuid()}", null)).StatusCode);
			Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/api/export/cancel", null)).StatusCode);
		}

		[Fact]
		public async Task Settings_are_saved_exported_imported_and_their_language_set()
		{
			var saved = await PostJson("/api/settings",
				$"{{\"language\":\"Italian\",\"units\":[{{\"connection\":\"{fixture.UnitConnection}\",\"isAllChannelsSelected\":false,\"channels\":[\"Pressure\"]}}]}}");
			Assert.Equal(HttpStatusCode.OK, saved.StatusCode);
			Assert.Equal("Italian", (string)(await GetJson("/api/settings"))["language"]);

			var file = await client.GetAsync("/api/settings/export/settings.json");
			var content = await file.Content.ReadAsStringAsync();
			Assert.Equal("settings.json", file.Content.Headers.ContentDisposition.FileName);

			Assert.Equal(HttpStatusCode.OK, (await client.PutAsync("/api/settings/languages/English", null)).StatusCode);
			Assert.Equal("English", (string)(await GetJson("/api/settings"))["language"]);

			var upload = new MultipartFormDataContent { { new StringContent(content), "file", "settings.json" } };
			var imported = await client.PostAsync("/api/settings/import", upload);
			Assert.Equal(HttpStatusCode.OK, imported.StatusCode);
			var settings = await GetJson("/api/settings");
			Assert.Equal("Italian", (string)settings["language"]);
			Assert.Equal("Pressure", (string)settings["units"][0]["channels"][0]);

			var wrong = new MultipartFormDataContent { { new StringContent("{\"jobs\":[]}"), "file", "other.json" } };
			Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/settings/import", wrong)).StatusCode);
			Assert.Equal(new[] { "English", "Italian" }, (await GetJson("/api/settings/languages")).Select(y => (string)y));
		}

		[Fact]
		public async Task Database_info_counts_the_rows()
		{
			var info = await GetJson("/api/system/database");
			Assert.Equal("dms", (string)info["databaseName"]);
			Assert.True((long)info["valuesCount"] >= 5);
		}

		[Fact]
		public async Task The_four_hubs_send_their_updates()
		{
			var received = new ConcurrentDictionary<string, JToken>();
			var connections = new[] { ("job-updates", "JobsUpdated"), ("export-updates", "ExportUpdated"), ("setting-updates", "SettingsUpdated"), ("import-updates", "ImportUpdated") }
				.Select(hub =>
				{
					var connection = new HubConnectionBuilder()
						.WithUrl(new Uri(fixture.Factory.Server.BaseAddress, "api/" + hub.Item1), options =>
						{
							options.Transports = HttpTransportType.LongPolling;
							options.HttpMessageHandlerFactory = _ => fixture.Factory.Server.CreateHandler();
						})
						.AddNewtonsoftJsonProtocol()
						.Build();
					connection.On<JToken>(hub.Item2, y => received[hub.Item2] = y);
					return connection;
				}).ToList();
			foreach (var connection in connections)
			{
				await connection.StartAsync();
			}

			var id = fixture.SeedCloudJob(1, new DateTime(2026, 9, 3, 0, 0, 0, DateTimeKind.Utc), 1, 3).StandardIdentifier;
			await PostJson("/api/import/start", $"{{\"jobs\":[\"{id}\"]}}");
			await PostJson("/api/settings", "{\"language\":\"English\",\"units\":[]}");
			await client.PostAsync("/api/export/cancel", null);
			await ServiceFixture.WaitFor(() => Task.FromResult(received.Count), y => y == 4);

			Assert.Contains(received["JobsUpdated"], y => (string)y["identifier"] == id);
			Assert.NotNull(received["ImportUpdated"]["jobs"][id]);
			Assert.Empty(received["SettingsUpdated"]["units"]);
			Assert.Equal(JTokenType.Null, received["ExportUpdated"]["exportId"].Type);
			foreach (var connection in connections)
			{
				await connection.DisposeAsync();
			}
		}

		[Fact]
		public async Task OpenApi_document_lists_the_routes()
		{
			var document = await GetJson("/swagger/v1/swagger.json");
			Assert.Equal("Dms Cloud Service", (string)document["info"]["title"]);
			Assert.NotNull(document["paths"]["/api/Jobs/with-statuses"]);
			Assert.NotNull(document["paths"]["/api/system/database"]);
		}
	}
}
