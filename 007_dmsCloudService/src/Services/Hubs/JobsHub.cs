using Microsoft.AspNetCore.SignalR;

namespace dmsCloudService.Services.Hubs
{
	/// <summary>
	/// Clients only listen here; the services send JobsUpdated: the local jobs with statuses, after an import or an export changes them.
	/// </summary>
	public class JobsHub : Hub
	{
		public const string UpdateMethod = "JobsUpdated";
	}
}
