/*
 * Entry point that records the UTC start time, builds a web host serving Startup on localhost port
 * 7001, and runs it as a Windows service.
 */
using System;
using System.Diagnostics;
using System.IO;
using dmsCloudService.Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace dmsCloudService
{
    public class Program
    {
        #region Public Functions

        public static void Main(string[] args)
        {
            StartupHelper.StartupTime = DateTime.UtcNow;
            var builder = CreateHostBuilder(args);

            // The content root is set to the executable's folder, so relative paths such as
            // configuration and static files resolve there rather than in the current working
            // directory. If the main module is unavailable, the default root is kept.
            var mainModule = Process.GetCurrentProcess().MainModule;
            if (mainModule != null)
            {
                var runningPath = mainModule.FileName;
                var pathToContentRoot = Path.GetDirectoryName(runningPath);
                builder.UseContentRoot(pathToContentRoot);
            }

            builder.UseWindowsService().Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => webBuilder
                    .ConfigureKestrel(serverOptions => { })
                    .UseStartup<Startup>()
                    .UseUrls("http://localhost:7001/")
                );

        #endregion
    }
}
