using System.Threading.Tasks;
using dmsCloudService.Services.Hubs;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using Microsoft.AspNetCore.SignalR;

namespace dmsCloudService.Services
{
	public class SettingNotificationsService : ISettingNotificationsService
	{
		private readonly IHubContext<SettingsHub> settingsHub;
		private readonly ExportMonitor exportMonitor;

		public SettingNotificationsService(IHubContext<SettingsHub> settingsHub, ExportMonitor exportMonitor)
		{
			this.settingsHub = settingsHub;
			this.exportMonitor = exportMonitor;
		}

		/// <summary>
		/// Sends the settings in effect to every listener.
		/// </summary>
		public Task Notify()
		{
			return settingsHub.Clients.All.SendAsync(SettingsHub.UpdateMethod, exportMonitor.GetCurrentExportSetting());
		}
	}
}
