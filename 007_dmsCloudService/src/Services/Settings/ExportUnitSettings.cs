using System.Collections.Generic;

namespace dmsCloudService.Services.Settings
{
	/// <summary>
	/// A unit's export choice: all of its channels, or the named ones.
	/// </summary>
	public class ExportUnitSettings
	{
		public string Connection { get; set; }
		public bool IsBase { get; set; }
		public bool IsAllChannelsSelected { get; set; } = true;
		public List<string> Channels { get; set; } = new List<string>();
	}
}
