using System;
using System.IO;
using dmsCloudService.ApiClient;
using dmsCloudService.DbLayer;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;

namespace dmsCloudService.Services.Extensions
{
	public static class ServiceCollectionExtensions
	{
		/// <summary>
		/// The service layer: the database, the cloud and auth API clients, the monitors shared by
		/// all requests, and the settings file beside the program.
		/// </summary>
		public static void ConfigureServices(this IServiceCollection services, string dmsDatabaseConnectionString,
			Uri dmsCloudApiCloudUrl, Uri dmsAuthApiUrl)
		{
			services.AddSingleton(new DmsDatabase(dmsDatabaseConnectionString));
			services.AddSingleton<ExportMonitor>();
			services.AddSingleton<ImportMonitor>();

			services.AddHttpClient<IDmsCloudApiClient, DmsCloudApiClient>(y => y.BaseAddress = dmsCloudApiCloudUrl);
			services.AddHttpClient<ILicenseService, LicenseService>(y => y.BaseAddress = dmsAuthApiUrl);
			services.AddHttpClient<IAuthService, AuthService>(y => y.BaseAddress = dmsAuthApiUrl);

			services.AddTransient<IJobService, JobService>();
			services.AddTransient<IChannelService, ChannelService>();
			services.AddTransient<IDataExportService, DataExportService>();
			services.AddTransient<IDataImportService, DataImportService>();
			services.AddTransient<ISettingNotificationsService, SettingNotificationsService>();
			services.AddSingleton<ISettingsService>(y => new SettingsService(
				Path.Combine(AppContext.BaseDirectory, "settings.json"), y.GetRequiredService<ExportMonitor>()));

			// Hub payloads keep dictionary keys (job identifiers) as they are, as the API responses do.
			services.Configure<NewtonsoftJsonHubProtocolOptions>(y => y.PayloadSerializerSettings.ContractResolver =
				new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() });
		}
	}
}
