/*
 * Runs a background loop that reports completed export jobs to the cloud once a minute. On its
 * first run, if the shared ExportMonitor is not initialized, it validates the license and looks up
 * the company for the license email. It then fills the ExportMonitor with license and company ids,
 * request headers and an access token, and fills the ImportMonitor with the company's licenses. A
 * failed license or company check ends the task before the loop starts. After setup, each pass
 * sends the stop time of every job in ExportMonitor.CompletedJobs and then clears that collection.
 */
using System;
using Microsoft.Extensions.Hosting;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using dmsCloudService.Services.Interfaces;
using Microsoft.Extensions.Logging;
using dmsCloudService.ApiClient;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using System.Collections.Generic;
using dmsCloudService.ApiClient.Responses;
using dmsCloudService.Common.Providers;

namespace dmsCloudService.HostedServices
{
    public class JobUpdaterService : HostedService
    {
        private readonly ILogger<JobUpdaterService> log;
        private readonly IJobService jobService;
        private readonly IAuthService authService;
        private readonly ILicenseService licenseService;
        private readonly IDataImportService dataImportService;
        private readonly IDmsCloudApiClient dmsCloudApiClient;
        private readonly ExportMonitor exportMonitor;
        private readonly ImportMonitor importMonitor;

        /// <summary>
        /// Wait between passes of the loop, one minute.
        /// </summary>
        private readonly TimeSpan refreshDelay = new TimeSpan(0, 1, 0);

        public JobUpdaterService(ILogger<JobUpdaterService> log, IJobService jobService, IAuthService authService, ILicenseService licenseService, IDataImportService dataImportService, ExportMonitor exportMonitor, ImportMonitor importMonitor)
        {
            this.log = log;
            this.jobService = jobService;
            this.authService = authService;
            this.licenseService = licenseService;
            this.dataImportService = dataImportService;
            this.exportMonitor = exportMonitor;
            this.importMonitor = importMonitor;
        }

        protected override Task ExecuteAsync(CancellationToken cancellationToken)
        {
            return Task.Run(async () =>
            {
                // Setup runs only while the monitor reports itself uninitialized. On failure, the
                // failed license response or the company-not-activated flag is left recorded on
                // the monitor.
                if (!exportMonitor.IsInitialized())
                {
                    exportMonitor.LicenseResponse = await licenseService.ValidateLicense();

                    if (!exportMonitor.LicenseResponse.IsSuccessful)
                    {
                        return;
                    }

                    var companyIdResponse = await authService.GetCompanyIdIfRootUserActivated(exportMonitor.LicenseResponse.Item.Email);
                    if (!companyIdResponse.IsSuccessful)
                    {
                        exportMonitor.IsCompanyNotActivated = true;
                        return;
                    }

                    exportMonitor.LicenseId = exportMonitor.LicenseResponse.Item.LicenseId;
                    exportMonitor.CompanyId = companyIdResponse.Item;
                    // These headers are stored on the shared monitor, so later requests that use
                    // the monitor carry the company id and the local time zone's region name.
                    exportMonitor.AddHeader("companyid", companyIdResponse.Item.ToString());
                    exportMonitor.AddHeader("timezone", DateTimeProvider.GetRegionName(TimeZoneInfo.Local));
                    exportMonitor.AccessToken = await authService.GetAccessToken();
                    importMonitor.AvailableLicenses = await authService.GetLicensesByCompanyId(exportMonitor.CompanyId);
                }

                // The callback only logs; it does not stop the loop. Stopping happens through the
                // loop condition or through a cancelled delay throwing.
                cancellationToken.Register(() =>
                    log.LogWarning("JobUpdaterService background task is stopping."));

                while (!cancellationToken.IsCancellationRequested)
                {
                    if (exportMonitor.CompletedJobs.Any())
                    {
                        try
                        {
                            foreach (var completedJob in exportMonitor.CompletedJobs)
                            {
                                var updatedSuccessfully = false;
                                // Keeps retrying the same job once a second until the update
                                // returns true. Only cancellation, which makes the delay throw,
                                // breaks out while a job keeps failing.
                                do
                                {
                                    updatedSuccessfully = await jobService.UpdateCloudJobStopTimeOnCompletion(completedJob.Key, exportMonitor.AccessToken);
                                    await Task.Delay(new TimeSpan(0, 0, 1), cancellationToken);
                                } while (!updatedSuccessfully);
                            }
                            // The list is cleared only after every job has been sent. If an
                            // exception escapes midway, the whole collection is kept and resent on
                            // a later pass, including jobs already updated.
                            exportMonitor.CompletedJobs.Clear();
                        }
                        catch (Exception ex)
                        {
                            log.LogError("An error has occurred in InMemoryStorageUpdaterService. " +
                                       "Message: " + ex.Message + " \n " +
                                       "Stack: " + ex.StackTrace);

                            // This is a blocking wait; cancellation during it throws out of the
                            // catch and ends the task.
                            Task.Delay(errorDelay, cancellationToken).Wait(cancellationToken);
                        }
                    }
                    // If the token is cancelled during this delay, the delay throws, so the task
                    // ends as cancelled rather than through the loop condition.
                    await Task.Delay(refreshDelay, cancellationToken);
                }
            });
        }
    }
}
