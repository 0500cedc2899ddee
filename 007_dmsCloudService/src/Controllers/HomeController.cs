/*
 * Serves GET home, which returns the app name, the hosting environment name, a fixed "UTC" label
 * and the startup time formatted as day, abbreviated month, year and 24-hour time.
 */
using System;
using dmsCloudService.Helpers;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;

namespace dmsCloudService.Controllers
{
	public class HomeController : Controller
	{
		private readonly IWebHostEnvironment env;

		public HomeController(IWebHostEnvironment env)
		{
			this.env = env ?? throw new ArgumentNullException(nameof(env));
		}

		[HttpGet("home")]
		public IActionResult Ping()
		{
			return Ok(new
			{
				appName = "dms-cloud-service",
				environmentName = env.EnvironmentName,
				timezone = "UTC",
				startupTime = StartupHelper.StartupTime.ToString("dd MMM yyyy HH:mm:ss")
			});
		}
	}
}
