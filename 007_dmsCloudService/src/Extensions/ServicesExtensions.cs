/*
 * Registers logging and object mapping on the service collection. ConfigureLogging replaces the
 * global Serilog logger with one at the given minimum level and routes Microsoft logging through
 * it; ConfigureMapping builds a single AutoMapper mapper from MappingProfile.
 */
using AutoMapper;
using dmsCloudService.Mapping;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Serilog.Events;

namespace dmsCloudService.Extensions
{
    public static class ServicesExtensions
    {
        public static void ConfigureLogging(this IServiceCollection services, LogEventLevel minimumLevel)
        {
            Log.Logger = new LoggerConfiguration().MinimumLevel.Is(minimumLevel).Enrich.FromLogContext().CreateLogger();
            services.AddLogging(loggingBuilder =>
            {
                loggingBuilder.AddSerilog(dispose: true);
            });
        }

        public static void ConfigureMapping(this IServiceCollection services)
        {
            var config = new MapperConfiguration(y => y.AddProfile<MappingProfile>());
            var mapper = config.CreateMapper();
            // The mapper is built once above, so this transient registration hands out that same
            // instance on every resolve.
            services.AddTransient(ctx => mapper);
        }
    }
}
