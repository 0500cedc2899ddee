/*
 * Exposes settings endpoints: save export settings, read the current ones from ExportMonitor,
 * import them from an uploaded file, export them as a download, list languages and set the
 * language. After a successful save or import, settingNotificationsService.Notify is awaited
 * before the response is sent. A failed save or import returns 400 and sends no notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using dmsCloudService.Services.Settings;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace dmsCloudService.Controllers
{
	[Route("api/[controller]")]
	[ApiController]
	public class SettingsController : Controller
	{
		private readonly ISettingsService settingsService;
		private readonly ISettingNotificationsService settingNotificationsService;
		private readonly ExportMonitor exportMonitor;

		public SettingsController(ISettingsService settingsService,
			ISettingNotificationsService settingNotificationsService,
			ExportMonitor exportMonitor)
		{
			// Each dependency is checked here, so a missing registration fails when the controller
			// is created and not later inside an action.
			this.settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
			this.settingNotificationsService =
				settingNotificationsService ?? throw new ArgumentNullException(nameof(settingNotificationsService));
			this.exportMonitor = exportMonitor ?? throw new ArgumentNullException(nameof(exportMonitor));
		}

		[HttpPost]
		[ProducesResponseType(200)]
		public async Task<IActionResult> SetExportSetting([FromBody] ExportSettings request)
		{
			// A null result from the service means the setting was not saved. In that case the
			// action returns 400 without calling Notify.
			ExportSettings response = await settingsService.SetExportSetting(request);

			if (response != null)
			{
				await settingNotificationsService.Notify();
				
				return Ok(response);
			}

			return BadRequest();
		}

		[HttpGet]
		[ProducesResponseType(200)]
		public IActionResult Get()
		{
			var currentExportSetting = exportMonitor.GetCurrentExportSetting();

			return Ok(currentExportSetting);
		}

		[HttpPost("import")]
		[ProducesResponseType(200)]
		[ProducesResponseType(400)]
		public async Task<IActionResult> Import([FromForm] IFormFile file)
		{
			// A missing or zero-length upload is rejected before any stream is opened.
			if (file == null || file.Length == 0)
			{
				return BadRequest("File was not selected");
			}

			var settingsFile = new FileDto()
			{
				ContentStream = file.OpenReadStream(),
				ContentType = file.ContentType
			};

			// Import reports only whether the file's structure was accepted. The settings returned
			// below are then read back from the monitor.
			var requestHasCorrectStructure = await settingsService.Import(settingsFile);
			if (requestHasCorrectStructure)
			{
				await settingNotificationsService.Notify();
				
				return Ok(exportMonitor.GetCurrentExportSetting());
			}
			
			return BadRequest("Settings file has incorrect format");
		}

		[HttpGet("export/{fileName}")]
		[ProducesResponseType(200)]
		public async Task<IActionResult> Export(string fileName)
		{
			// The fileName from the route only names the download. The content stream and content
			// type both come from the service.
			var file = await settingsService.Export();

			return File(file.ContentStream, file.ContentType, fileName);
		}

		[HttpGet("languages")]
		[ProducesResponseType(typeof(IEnumerable<Language>), 200)]
		public IActionResult GetLanguages(Language language)
		{
			// Lists every value of the Language enum.
			return Ok(Enum.GetValues(typeof(Language)).Cast<Language>());
		}
		
		[HttpPut("languages/{language}")]
		[ProducesResponseType(200)]
		public async Task<IActionResult> SetLanguage(Language language)
		{
			await settingsService.SetLanguage(language);

			return Ok();
		}

	}
}
