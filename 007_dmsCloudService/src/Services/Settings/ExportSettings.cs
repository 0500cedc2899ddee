using System.Collections.Generic;
using dmsCloudService.Services.Enums;

namespace dmsCloudService.Services.Settings
{
	/// <summary>
	/// The settings file: the language and which channels of each unit are exported.
	/// </summary>
	public class ExportSettings
	{
		public Language Language { get; set; }
		public List<ExportUnitSettings> Units { get; set; } = new List<ExportUnitSettings>();
	}
}
