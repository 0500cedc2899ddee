/*
 * Configures the web host. The constructor reads the log level, database connection string and two
 * API base URLs from configuration. ConfigureServices registers SignalR, logging, mapping,
 * application services, the units cache, the two background loops, React static files, MVC and a
 * Swagger document. Configure then builds the request pipeline: static files, loopback-only CORS,
 * four SignalR hubs, the default controller route, OpenAPI and the single-page-app fallback.
 */
using System;
using System.Reflection;
using AutoMapper;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Serilog;
using dmsCloudService.Caches;
using dmsCloudService.Extensions;
using dmsCloudService.HostedServices;
using dmsCloudService.Mapping;
using dmsCloudService.Services.Extensions;
using dmsCloudService.Services.Hubs;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Serilog.Events;
using Microsoft.AspNetCore.SpaServices.ReactDevelopmentServer;

namespace dmsCloudService
{
    public class Startup
    {
        #region Fields

        private readonly LogEventLevel minimumLevel;
        private readonly string dmsDatabaseConnectionString;
        private readonly Uri dmsCloudApiCloudUrl; 
        private readonly Uri dmsAuthApiUrl;

        public Startup(IConfiguration configuration)
        {
            // GetValue returns the type's default when a key is absent: LogEventLevel.Verbose for
            // the level, and null for the connection string and URLs.
            minimumLevel = configuration.GetSection("Logging").GetValue<LogEventLevel>("MinimumLevel");
            dmsDatabaseConnectionString = configuration.GetSection("DmsDatabase").GetValue<string>("ConnectionString");
            dmsCloudApiCloudUrl = configuration.GetSection("DmsCloudApi").GetValue<Uri>("CloudUrl");
            dmsAuthApiUrl = configuration.GetSection("DmsAuthApi").GetValue<Uri>("BaseUrl");
        }

        #endregion

        #region Configure Functions

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            // Detailed errors send exception messages to hub clients; the ten-second keep-alive
            // pings clients between messages.
            services.AddSignalR(options =>
            {
                options.EnableDetailedErrors = true;
                options.KeepAliveInterval = TimeSpan.FromSeconds(10);
            })
                .AddNewtonsoftJsonProtocol();

            services.ConfigureLogging(minimumLevel);
            
            services.ConfigureMapping();

            services.ConfigureServices(dmsDatabaseConnectionString, dmsCloudApiCloudUrl, dmsAuthApiUrl);

            // Registered as a singleton, so the settings loop and every other consumer share one
            // cache.
            services.AddSingleton<UnitsCache>();

            // The host starts hosted services in registration order, so the settings loop's
            // blocking file setup finishes before JobUpdaterService starts.
            services.AddHostedService<SettingUpdaterService>();
            services.AddHostedService<JobUpdaterService>();

            // In production, the React files will be served from this directory
            services.AddSpaStaticFiles(configuration => configuration.RootPath = "ClientApp/build");
            services.AddMvc().SetCompatibilityVersion(CompatibilityVersion.Latest);

            string version = typeof(Startup).Assembly
                                            .GetCustomAttribute<AssemblyInformationalVersionAttribute>()
                                            .InformationalVersion;
            services.AddSwaggerDocument(settings =>
            {
                settings.Title = "Dms Cloud Service";
                settings.Description = "API for managing exports and unit/channel settings";
                settings.Version = version;
            });
            services.AddCors();

            // This second AddMvc call adds Newtonsoft JSON and writes enums as their names instead
            // of numbers.
            services.AddMvc().AddNewtonsoftJson(options => options.SerializerSettings.Converters.Add(new StringEnumConverter()));
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            app.UseStaticFiles();
            app.UseSpaStaticFiles();

            // CORS has to sit between UseRouting and UseEndpoints so that it applies to the
            // matched hub and controller endpoints.
            app.UseRouting();
            
            app.UseCors(builder =>
            {
                builder.AllowAnyHeader();
                builder.AllowAnyMethod();
                // Any scheme and port is accepted when the origin's host is loopback, for example
                // a localhost origin on any port. An origin that does not parse as an absolute URI
                // is refused.
                builder.SetIsOriginAllowed(origin => Uri.TryCreate(origin, UriKind.Absolute, out var uri) && uri.IsLoopback);
            });

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapHub<JobsHub>("/api/job-updates");
                endpoints.MapHub<ExportHub>("/api/export-updates");
                endpoints.MapHub<SettingsHub>("/api/setting-updates");
                endpoints.MapHub<ImportHub>("/api/import-updates");

                // Without a path, requests go to Home/Index; the id segment is optional.
                endpoints.MapControllerRoute(
                    name: "default",
                    pattern: "{controller=Home}/{action=Index}/{id?}"
                    );

            });

            app.UseOpenApi(settings =>
            {
                settings.Path = "/swagger/v1/swagger.json";
            }).UseSwaggerUi();

            // UseSpa comes last, so any request not handled earlier receives the React app's index
            // page. In Development, that request is proxied to the dev server started by the npm
            // start script.
            app.UseSpa(spa =>
            {
                spa.Options.SourcePath = "ClientApp";

                if (env.EnvironmentName == "Development")
                {
                    spa.UseReactDevelopmentServer(npmScript: "start");
                }
            });

            // A scope is created only to resolve a logger, and it is disposed at the end of
            // Configure; the message uses local time.
            using var scope = app.ApplicationServices.GetRequiredService<IServiceScopeFactory>().CreateScope();
            var logger = scope.ServiceProvider.GetService<ILogger<Startup>>();
            logger.LogInformation($"{DateTime.Now} service started with {env.EnvironmentName} environment config...");
        }

        #endregion
    }
}
