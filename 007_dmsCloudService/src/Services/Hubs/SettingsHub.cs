using Microsoft.AspNetCore.SignalR;

namespace dmsCloudService.Services.Hubs
{
	/// <summary>
	/// Clients only listen here; the services send SettingsUpdated: the export settings after they are saved or imported.
	/// </summary>
	public class SettingsHub : Hub
	{
		public const string UpdateMethod = "SettingsUpdated";
	}
}
