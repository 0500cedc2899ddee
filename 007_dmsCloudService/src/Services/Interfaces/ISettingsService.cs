using System.Collections.Generic;
using System.Threading.Tasks;
using dmsCloudService.Services.Enums;
using dmsCloudService.Services.Responses;
using dmsCloudService.Services.Settings;

namespace dmsCloudService.Services.Interfaces
{
	public interface ISettingsService
	{
		Task CreateSettingsFileIfEmpty();
		Task<ExportSettings> GetSettingsFromFile();
		Task<ExportSettings> SetExportSetting(ExportSettings settings);
		Task UpdateSettings(IEnumerable<(string Connection, bool IsBase)> units);
		Task SetLanguage(Language language);
		Task<bool> Import(FileDto file);
		Task<FileDto> Export();
	}
}
