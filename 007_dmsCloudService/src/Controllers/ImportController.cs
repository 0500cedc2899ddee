/*
 * Exposes endpoints that start an import of cloud jobs through the data import service, read the
 * current import state held by ImportMonitor, and cancel every job in that state.
 */
using System.Threading.Tasks;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Requests;
using dmsCloudService.Services.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace dmsCloudService.Controllers
{
	[Route("api/[controller]")]
	[ApiController]
	public class ImportController : Controller
	{
		private readonly ImportMonitor importMonitor;
		private readonly ExportMonitor exportMonitor;
		private readonly IDataImportService dataImportService;
		private readonly ILogger<ImportController> log;

		public ImportController(ImportMonitor importMonitor,
			ExportMonitor exportMonitor,
			IDataImportService dataImportService,
			ILogger<ImportController> log)
		{
			this.importMonitor = importMonitor;
			this.exportMonitor = exportMonitor;
			this.dataImportService = dataImportService;
			this.log = log;
		}

		[HttpPost("start")]
		[ProducesResponseType(typeof(ImportResponse), 200)]
		public async Task<IActionResult> StartImportMultiple([FromBody] ImportRequest request)
		{
			// The service's response is returned as is. This action does not read the import
			// monitor.
			ImportResponse response = await dataImportService.ImportJobsFromCloudAsync(request.Jobs);
			
			return Ok(response);
		}

		[HttpGet]
		[ProducesResponseType(typeof(ImportResponse), 200)]
		public IActionResult GetImports()
		{
			return Ok(importMonitor.ImportResponse);
		}
		
		[HttpPost("cancel")]
		[ProducesResponseType(typeof(ImportResponse), 200)]
		public async Task<IActionResult> CancelImport()
		{
			// Cancellation is signalled through each job's token source. The handler then waits
			// two seconds before reading ImportResponse, so the returned state includes whatever
			// the jobs updated in that interval.
			foreach (var job in importMonitor.ImportResponse.Jobs.Values)
			{
				job.CancellationTokenSource.Cancel();
			}
			await Task.Delay(2000);

			return Ok(importMonitor.ImportResponse);
		}
	}
}
