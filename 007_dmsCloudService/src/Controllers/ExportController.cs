/*
 * Exposes HTTP endpoints that start, cancel, stop, pause and report a data export whose state
 * lives in the injected ExportMonitor, which every request reads and changes. Starting checks the
 * license and activation state held on the monitor and validates the request. It then picks which
 * job identifiers to export, finds their exportable channels, registers them on the monitor,
 * fetches an access token and hands the channels to the data export service. The read endpoints
 * map the monitor's Jobs into short job responses with AutoMapper. Errors from several rejected
 * starts are stored on the monitor under "SystemError", where GetErrors exposes them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Requests;
using dmsCloudService.Services.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace dmsCloudService.Controllers
{
	[Route("api/[controller]")]
	[ApiController]
	public class ExportController : Controller
	{
		private readonly IDataExportService dataExportService;
		private readonly IChannelService channelService;
		private readonly ILicenseService licenseService;
		private readonly IAuthService authService;
		private readonly IJobService jobService;
		private readonly ExportMonitor exportMonitor;
		private readonly IMapper mapper;
		private readonly ILogger<ExportController> log;

		public ExportController(IDataExportService dataExportService,
			IChannelService channelService,
			ILicenseService licenseService,
			IAuthService authService,
			IJobService jobService,
			ExportMonitor exportMonitor,
			IMapper mapper,
			ILogger<ExportController> log)
		{
			this.dataExportService = dataExportService;
			this.channelService = channelService;
			this.licenseService = licenseService;
			this.authService = authService;
			this.jobService = jobService;
			this.exportMonitor = exportMonitor;
			this.mapper = mapper;
			this.log = log;
		}

		[HttpPost("start")]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		public async Task<IActionResult> StartExport([FromBody] ExportJobDataRequest request)
		{
			// The license result comes from the monitor and is not fetched here. A failure is
			// recorded in the monitor's errors, so GET errors can show it, and is also returned as
			// a 400.
			if (!exportMonitor.LicenseResponse.IsSuccessful)
			{
				exportMonitor.AddErrorResponse("SystemError", exportMonitor.LicenseResponse.Error);
				return BadRequest(exportMonitor.LicenseResponse.Error);
			}
			if (exportMonitor.IsCompanyNotActivated)
			{
				var error = new ErrorResponse
				{
					Type = ErrorResponseType.Cloud,
					Header = "Export can not be started",
					Messages = new[]
					{
						"The company is not activated"
					}
				};
				
				exportMonitor.AddErrorResponse("SystemError", error);
				return BadRequest(error);
			}

			var jobs = await jobService.GetJobsByIdentifiers(request.JobIdentifiers);
			
			// Validation runs before any monitor state is touched, so a rejected request leaves a
			// running export as it was. Unlike the checks above, this rejection is not added to
			// the monitor's errors.
			var (isRequestValid, messages) = await dataExportService.ValidateExportRequest(request);
			if (!isRequestValid)
			{
				return BadRequest(new ErrorResponse
				{
					Type = ErrorResponseType.BadRequest,
					Header = "Export can not be started",
					Messages = messages
				});
			}

			var identifiersToExport = new List<string>();
			// With no export running, earlier errors are cleared, a new ExportId is issued, every
			// requested identifier is exported and Jobs is replaced. ToDictionary throws on a
			// duplicate key, so the identifiers must be distinct on this path.
			if (!exportMonitor.IsExportStarted())
			{
				exportMonitor.Errors.Clear();
				exportMonitor.ExportId = Guid.NewGuid();
				identifiersToExport = request.JobIdentifiers.ToList();
				exportMonitor.Jobs = new ConcurrentDictionary<string, ExportJobResponse>(request.JobIdentifiers.ToDictionary(y => y, _ => new ExportJobResponse(false, false)));
			}
			else
			{
				// With an export running, an untracked identifier is added, a tracked and
				// completed one is queued again, and a tracked one still in progress is skipped.
				// Example: Jobs {A: running, B: completed} and request [A, B, C] give
				// identifiersToExport [B, C].
				foreach (var identifier in request.JobIdentifiers)
				{
					if (!exportMonitor.Jobs.ContainsKey(identifier))
					{
						exportMonitor.Jobs.TryAdd(identifier, new ExportJobResponse(false, false));
						identifiersToExport.Add(identifier);
					}
					else
					{
						if (exportMonitor.Jobs[identifier].IsCompleted)
						{
							// A completed job is removed here and added back to Jobs below
							// once it has channels to export again.
							exportMonitor.Jobs.Remove(identifier, out _);
							identifiersToExport.Add(identifier);
						}
					}
				}
			}

			// An empty list means the request had no identifiers or every requested job is still
			// exporting.
			if (identifiersToExport.Count == 0)
			{
				var error = new ErrorResponse
				{
					Type = ErrorResponseType.Cloud,
					Header = "Export can not be started",
					Messages = new List<string>
					{
						"There are no identifiers in request or jobs are already exporting"
					}
				};
				log.LogError(JsonConvert.SerializeObject(request.JobIdentifiers)
					+ "\nThere are no identifiers in request or jobs are already exporting");
				exportMonitor.AddErrorResponse("SystemError", error);
				return BadRequest(error);
			}

			// Only the identifiers chosen above are looked up, so jobs that are still running are
			// not exported twice.
			var channelsToExport = await channelService.GetExportChannelsByJobIdentifiers(identifiersToExport);
			if (channelsToExport.Count == 0)
			{
				var error = new ErrorResponse
				{
					Type = ErrorResponseType.BadRequest,
					Header = "Export can not be started",
					Messages = new List<string>
					{
						"There are no channels which can be exported for selected jobs"
					}
				};
				log.LogError(JsonConvert.SerializeObject(request.JobIdentifiers)
					+ "\nThere are no channels which can be exported for selected jobs");
				exportMonitor.AddErrorResponse("SystemError", error);
				return BadRequest(error);
			}
			
			// TryAdd puts back any completed job removed above, with a fresh ExportJobResponse. A
			// channel is appended only when no existing entry has the same job identifier, unit
			// connection and channel name, so requesting a job again does not duplicate its
			// channels.
			foreach (var channelToExport in channelsToExport)
			{
				exportMonitor.Jobs.TryAdd(channelToExport.JobIdentifier, new ExportJobResponse(false, false));
				if (!exportMonitor.ExportChannels.Any(y => y.JobIdentifier == channelToExport.JobIdentifier
				                                           && y.UnitConnection == channelToExport.UnitConnection
				                                           && y.Channel.Name == channelToExport.Channel.Name))
				{
					exportMonitor.ExportChannels.Add(channelToExport);
				}
			}

			if (channelsToExport.Count > 0)
			{
				// The access token is stored on the monitor before the channels are handed to the
				// export service.
				exportMonitor.AccessToken = await authService.GetAccessToken();
				await dataExportService.ExportJobChannelData(channelsToExport, 
					exportMonitor.LicenseId, 
					exportMonitor.CompanyId);
			}

			// The response maps the whole Jobs map, so it also lists jobs from earlier start
			// requests.
			var response = new ExportResponse
			{
				ExportId = exportMonitor.ExportId,
				Jobs = mapper.Map<IDictionary<string, ExportJobResponseShort>>(exportMonitor.Jobs)
			};
			
			exportMonitor.StartExport(response);

			return Ok(response);
		}

		[HttpPost("cancel")]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> CancelExport(Guid? exportId = null)
		{
			// CompleteExport(true) is called without checking whether an export is running. Jobs
			// is mapped after completion, and the response carries a null ExportId.
			exportMonitor.CompleteExport(true);
			
			var response = new ExportResponse
			{
				ExportId = null,
				Jobs = mapper.Map<IDictionary<string, ExportJobResponseShort>>(exportMonitor.Jobs)
			};
			
			exportMonitor.UpdateExportStatus(response);
			
			return Ok(response);
		}
		
		[HttpPost("cancel/by-job-identifier/{jobIdentifier}")]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> StopExportForIdentifier(string jobIdentifier)
		{
			// Returns 200 with an empty body whatever the monitor does for this identifier.
			exportMonitor.StopExport(jobIdentifier);
			
			return Ok();
		}
		
		[HttpPost("pause/{exportId}")]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		[ProducesResponseType(400)]
		public IActionResult PauseExport(Guid exportId)
		{
			// Pausing depends only on the monitor holding a non-empty ExportId. The response is
			// marked paused and passed to PauseExport.
			if (exportMonitor.ExportId != Guid.Empty)
			{
				var response = new ExportResponse
				{
					ExportId = exportMonitor.ExportId,
					Jobs = mapper.Map<IDictionary<string, ExportJobResponseShort>>(exportMonitor.Jobs),
					IsPaused = true
				};
				
				exportMonitor.PauseExport(response);

				return Ok(response);
			}

			return BadRequest();
		}

		[HttpGet]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		[ProducesResponseType(204)]
		public async Task<IActionResult> Get()
		{
			// The response is built before UpdateExportJobs runs, so it shows the jobs as they
			// were before that update. With no export started, the result is 200 with a null
			// ExportId.
			if (exportMonitor.IsExportStarted())
			{
				var response = new ExportResponse
				{
					ExportId = exportMonitor.ExportId,
					Jobs = mapper.Map<IDictionary<string, ExportJobResponseShort>>(exportMonitor.Jobs),
					IsPaused = exportMonitor.AllChannelsPaused()
				};

				exportMonitor.UpdateExportJobs();

				return Ok(response);
			}

			return Ok(new ExportResponse
			{
				ExportId = null
			});
		}
		
		[HttpGet("status")]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		[ProducesResponseType(204)]
		public async Task<IActionResult> GetExportStatus()
		{
			// Returns the same response as Get but does not call UpdateExportJobs.
			if (exportMonitor.IsExportStarted())
			{
				var response = new ExportResponse
				{
					ExportId = exportMonitor.ExportId,
					Jobs = mapper.Map<IDictionary<string, ExportJobResponseShort>>(exportMonitor.Jobs),
					IsPaused = exportMonitor.AllChannelsPaused()
				};

				return Ok(response);
			}

			return Ok(new ExportResponse
			{
				ExportId = null
			});
		}
		
		[HttpGet("errors")]
		[ProducesResponseType(typeof(IEnumerable<ErrorResponse>), 200)]
		[ProducesResponseType(404)]
		public IActionResult GetErrors()
		{
			// Returns 404 while no errors are recorded. Errors are cleared whenever a fresh export
			// starts.
			if (exportMonitor.Errors.Count > 0)
			{
				return Ok(exportMonitor.Errors);
			}
			
			return NotFound();
		}

		/// <summary>
		/// The leading "~" ignores the controller's route prefix, so this action answers at
		/// api/system/database.
		/// </summary>
		[HttpGet("~/api/system/database")]
		[ProducesResponseType(typeof(ExportResponse), 200)]
		[ProducesResponseType(204)]
		public async Task<IActionResult> GetDatabaseInfo()
		{
			var response = await dataExportService.GetDatabaseInfo();
			
			// A null result from the service is returned as 204.
			if (response != null)
			{
				return Ok(response);
			}

			return NoContent();
		}
		
	}
}
