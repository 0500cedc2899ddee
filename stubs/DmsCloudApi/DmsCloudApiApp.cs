// Stand-in for the cloud API (DmsCloudApi:CloudUrl) and the auth API (DmsAuthApi:BaseUrl) that the
// dms cloud service calls: the routes that the service's ApiClient, AuthService and LicenseService
// call, served from the in-memory CloudStore. Its licence server always refuses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace DmsCloudApi
{
	public static class DmsCloudApiApp
	{
		public static WebApplication Create(string[] args, CloudStore store = null)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Services.ConfigureHttpJsonOptions(y => y.SerializerOptions.PropertyNameCaseInsensitive = true);
			var app = builder.Build();
			store ??= CloudStore.Load(Path.Combine(AppContext.BaseDirectory, "store.json"));
			var gate = new object();

			// Cloud API: jobs, channels, values.
			app.MapGet("/api/jobs", () =>
			{
				lock (gate)
				{
					return Results.Ok(store.Jobs.Select(y => new { y.StandardIdentifier, y.Name, y.JobType, y.StartTime, y.StopTime }).ToList());
				}
			});
			app.MapGet("/api/jobs/{id}", (string id) =>
			{
				lock (gate)
				{
					var job = store.FindJob(id);
					return job == null ? Results.NotFound() : Results.Ok(new
					{
						job.StandardIdentifier, job.Name, job.JobType, job.StartTime, job.StopTime,
						Channels = job.Channels.Select(y => new { y.Name, y.UnitConnection, y.MeasureUnit }).ToList()
					});
				}
			});
			app.MapPut("/api/jobs/{id}", (string id, Guid? licenseId, Guid? companyId, CloudJob job) =>
			{
				lock (gate)
				{
					job.StandardIdentifier = id;
					job.LicenseId = licenseId;
					job.CompanyId = companyId;
					job.Channels?.ForEach(y => y.Values = new List<CloudValue>());
					store.SaveJob(job);
					return Results.Ok();
				}
			});
			app.MapPut("/api/jobs/{id}/stop-time", (string id, CloudJob stop) =>
			{
				lock (gate)
				{
					var job = store.FindJob(id);
					if (job == null)
					{
						return Results.NotFound();
					}
					job.StopTime = stop.StopTime;
					return Results.Ok();
				}
			});
			app.MapGet("/api/jobs/{id}/units/{unit}/channels/{name}/values", (string id, string unit, string name, DateTime? after, int? take) =>
			{
				lock (gate)
				{
					var channel = store.FindChannel(id, unit, name);
					if (channel == null)
					{
						return Results.NotFound();
					}
					var from = after?.ToUniversalTime();
					return Results.Ok(channel.Values.Where(y => from == null || y.Time > from).Take(take ?? 1000).ToList());
				}
			});
			app.MapPost("/api/jobs/{id}/units/{unit}/channels/{name}/values", (string id, string unit, string name, List<CloudValue> values) =>
			{
				lock (gate)
				{
					var channel = store.FindChannel(id, unit, name);
					if (channel == null)
					{
						return Results.NotFound();
					}
					CloudStore.AddValues(channel, values);
					return Results.Ok();
				}
			});

			// Auth API and its licence server.
			app.MapPost("/api/licenses/validate", () =>
				Results.Json(new { message = "The license is not valid for this machine" }, statusCode: StatusCodes.Status403Forbidden));
			app.MapPost("/api/auth/token", () =>
			{
				lock (gate)
				{
					var token = Guid.NewGuid().ToString("N");
					store.Tokens.Add(token);
					return Results.Ok(new { accessToken = token, expiresIn = 3600 });
				}
			});
			app.MapGet("/api/companies/activated-root-user", (string email) =>
			{
				lock (gate)
				{
					var company = store.Companies.FirstOrDefault(y => y.IsActivated && string.Equals(y.RootUserEmail, email, StringComparison.OrdinalIgnoreCase));
					return company == null ? Results.NotFound() : Results.Ok(new { companyId = company.Id });
				}
			});
			app.MapGet("/api/companies/{id:guid}/licenses", (Guid id) =>
			{
				lock (gate)
				{
					var company = store.Companies.FirstOrDefault(y => y.Id == id);
					return company == null ? Results.NotFound() : Results.Ok(company.Licenses);
				}
			});
			return app;
		}
	}
}
