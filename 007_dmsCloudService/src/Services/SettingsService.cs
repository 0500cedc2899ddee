using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using dmsCloudService.Services.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace dmsCloudService.Services
{
	/// <summary>
	/// The settings file (JSON). Every change is written to the file and then put in the export
	/// monitor, where the service reads the settings in effect.
	/// </summary>
	public class SettingsService : ISettingsService
	{
		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			Formatting = Formatting.Indented,
			MissingMemberHandling = MissingMemberHandling.Error,
			Converters = { new StringEnumConverter() }
		};

		private readonly string settingsFilePath;
		private readonly ExportMonitor exportMonitor;
		private readonly SemaphoreSlim fileLock = new SemaphoreSlim(1, 1);

		public SettingsService(string settingsFilePath, ExportMonitor exportMonitor)
		{
			this.settingsFilePath = settingsFilePath;
			this.exportMonitor = exportMonitor;
		}

		public async Task CreateSettingsFileIfEmpty()
		{
			if (!File.Exists(settingsFilePath) || new FileInfo(settingsFilePath).Length == 0)
			{
				await Save(new ExportSettings());
			}
		}

		public async Task<ExportSettings> GetSettingsFromFile()
		{
			return JsonConvert.DeserializeObject<ExportSettings>(await File.ReadAllTextAsync(settingsFilePath), JsonSettings);
		}

		/// <summary>
		/// Returns null, and saves nothing, when the settings are not valid.
		/// </summary>
		public async Task<ExportSettings> SetExportSetting(ExportSettings settings)
		{
			if (!IsValid(settings))
			{
				return null;
			}
			await Save(settings);
			return exportMonitor.GetCurrentExportSetting();
		}

		/// <summary>
		/// Adds units that the settings do not know yet, with all channels selected, and keeps each
		/// unit's base flag; the file is written only when something changed.
		/// </summary>
		public async Task UpdateSettings(IEnumerable<(string Connection, bool IsBase)> units)
		{
			var settings = exportMonitor.GetCurrentExportSetting();
			var isChanged = false;
			foreach (var (connection, isBase) in units)
			{
				var unit = settings.Units.FirstOrDefault(y => y.Connection == connection);
				if (unit == null)
				{
					settings.Units.Add(new ExportUnitSettings { Connection = connection, IsBase = isBase });
					isChanged = true;
				}
				else if (unit.IsBase != isBase)
				{
					settings.Units[settings.Units.IndexOf(unit)] = new ExportUnitSettings
					{
						Connection = connection,
						IsBase = isBase,
						IsAllChannelsSelected = unit.IsAllChannelsSelected,
						Channels = unit.Channels
					};
					isChanged = true;
				}
			}
			if (isChanged)
			{
				await Save(settings);
			}
		}

		public async Task SetLanguage(Language language)
		{
			var settings = exportMonitor.GetCurrentExportSetting();
			settings.Language = language;
			await Save(settings);
		}

		/// <summary>
		/// False when the file is not a settings file of this shape.
		/// </summary>
		public async Task<bool> Import(FileDto file)
		{
			using var reader = new StreamReader(file.ContentStream, Encoding.UTF8);
			ExportSettings settings;
			try
			{
				settings = JsonConvert.DeserializeObject<ExportSettings>(await reader.ReadToEndAsync(), JsonSettings);
			}
			catch (JsonException)
			{
				return false;
			}
			if (!IsValid(settings))
			{
				return false;
			}
			await Save(settings);
			return true;
		}

		public Task<FileDto> Export()
		{
			var content = JsonConvert.SerializeObject(exportMonitor.ExportSettings, JsonSettings);
			return Task.FromResult(new FileDto
			{
				ContentStream = new MemoryStream(Encoding.UTF8.GetBytes(content)),
				ContentType = "application/json"
			});
		}

		public static bool IsValid(ExportSettings settings)
		{
			return settings?.Units != null
			       && Enum.IsDefined(settings.Language)
			       && settings.Units.All(y => y != null && !string.IsNullOrWhiteSpace(y.Connection) && y.Channels != null)
			       && settings.Units.Select(y => y.Connection).Distinct().Count() == settings.Units.Count;
		}

		private async Task Save(ExportSettings settings)
		{
			await fileLock.WaitAsync();
			try
			{
				await File.WriteAllTextAsync(settingsFilePath, JsonConvert.SerializeObject(settings, JsonSettings));
				exportMonitor.ExportSettings = settings;
			}
			finally
			{
				fileLock.Release();
			}
		}
	}
}
