/*
 * Exposes read-only job queries that pass straight through to IJobService. They cover all jobs,
 * jobs with statuses, one job with statuses, cloud jobs for import, and a paged version of the
 * import list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using Microsoft.AspNetCore.Mvc;

namespace dmsCloudService.Controllers
{
	[Route("api/[controller]")]
	[ApiController]
	public class JobsController : Controller
	{
		private readonly IJobService jobService;
		private readonly ILicenseService licenseService;
		private readonly IAuthService authService;
		private readonly ExportMonitor exportMonitor;

		public JobsController(IJobService jobService,
			ILicenseService licenseService,
			IAuthService authService,
			ExportMonitor exportMonitor)
		{
			this.jobService = jobService;
			this.licenseService = licenseService;
			this.authService = authService;
			this.exportMonitor = exportMonitor;
		}

		[HttpGet]
		[ProducesResponseType(typeof(IEnumerable<JobResponse>), 200)]
		public async Task<IActionResult> Get()
		{
			var jobs = await jobService.GetJobs();
			return Ok(jobs);
		}
		
		[HttpGet("with-statuses")]
		[ProducesResponseType(typeof(IEnumerable<JobResponse>), 200)]
		public async Task<IActionResult> GetWithStatuses()
		{
			// A null filter gives every job.
			return Ok(await jobService.GetJobsWithStatuses(null));
		}
		
		[HttpGet("{identifier}/with-statuses")]
		[ProducesResponseType(typeof(JobResponse), 200)]
		public async Task<IActionResult> GetByIdentifierWithStatuses(string identifier)
		{
			// There is no not-found branch here; whatever the service returns is passed straight
			// into Ok.
			var job = await jobService.GetByIdentifierWithStatuses(identifier);
			return Ok(job);
		}

		
		[HttpGet("import")]
		[ProducesResponseType(typeof(IEnumerable<ImportJobResponse>), 200)]
		public async Task<IActionResult> GetImportJobs()
		{
			var jobsResponse = await jobService.GetCloudJobWithStatuses();

			return Ok(jobsResponse);
		}
		
		/// <summary>
		/// When omitted, skip defaults to 0 and take defaults to 20. The values of skip, take and
		/// jobTypes reach the service without any range or null checks here.
		/// </summary>
		[HttpGet("import/paged")]
		[ProducesResponseType(typeof(IEnumerable<ImportJobResponse>), 200)]
		public async Task<IActionResult> GetImportJobsPaged([FromQuery] int skip = 0, [FromQuery] int take = 20, [FromQuery] IEnumerable<Common.Enums.JobType> jobTypes = null)
		{
			var jobsResponse = await jobService.GetCloudJobWithStatusesPaged(skip, take, jobTypes);

			return Ok(jobsResponse);
		}
	}
}
