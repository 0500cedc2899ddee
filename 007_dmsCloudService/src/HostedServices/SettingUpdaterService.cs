/*
 * Runs a background loop that keeps the settings file in step with the units cache. Before the
 * loop starts, it blocks until the settings file exists and loads its contents into the shared
 * ExportMonitor. Each pass refreshes unit settings in the cache, passes each distinct unit's
 * connection and base flag to the settings service, then waits thirty seconds. Any error is logged
 * as a warning and followed by the longer error delay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using dmsCloudService.Services.Interfaces;
using Microsoft.Extensions.Logging;
using System.Linq;
using dmsCloudService.Caches;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.HostedServices
{
    public class SettingUpdaterService : HostedService
    {
        private readonly ILogger<SettingUpdaterService> log;
        private readonly UnitsCache unitsCache;
        private readonly ISettingsService settingsService;
        private readonly ExportMonitor exportMonitor;
        /// <summary>
        /// Normal wait between passes, thirty seconds; errors wait errorDelay instead.
        /// </summary>
        private readonly TimeSpan refreshDelay = new TimeSpan(0, 0, 30);

        public SettingUpdaterService(ILogger<SettingUpdaterService> log, UnitsCache unitsCache, ISettingsService settingsService, ExportMonitor exportMonitor)
        {
            this.log = log ?? throw new ArgumentNullException(nameof(log));
            this.unitsCache = unitsCache ?? throw new ArgumentNullException(nameof(unitsCache));
            this.settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            this.exportMonitor = exportMonitor ?? throw new ArgumentNullException(nameof(exportMonitor));
        }

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            // These two calls run synchronously inside StartAsync, so host startup waits for them.
            // An exception here fails startup instead of reaching the loop's catch.
            settingsService.CreateSettingsFileIfEmpty().Wait();
            exportMonitor.ExportSettings = settingsService.GetSettingsFromFile().Result;

            return Task.Run(async () =>
            {
                cancellationToken.Register(() =>
                    log.LogDebug("SettingUpdaterService background task is stopping."));

                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        await unitsCache.RefreshUnitSettings();

                        var units = unitsCache.GetUnits();

                        // Distinct relies on the unit type's equality, so it drops only units that
                        // compare equal under it.
                        await settingsService.UpdateSettings(units.Distinct().Select(y => (y.Connection, y.IsBase)));


                        // The delay sits inside the try, so cancellation during it is caught and
                        // logged as a warning. The second, cancellable wait in the catch then
                        // throws at once and ends the task.
                        Task.Delay(refreshDelay, cancellationToken).Wait(cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        log.LogWarning("An error has occurred in SettingUpdaterService: " + ex.Message);
                        Task.Delay(errorDelay, cancellationToken).Wait(cancellationToken);
                    }
                }
            });
        }
    }
}
