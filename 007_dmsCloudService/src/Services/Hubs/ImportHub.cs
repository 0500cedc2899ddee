using Microsoft.AspNetCore.SignalR;

namespace dmsCloudService.Services.Hubs
{
	/// <summary>
	/// Clients only listen here; the services send ImportUpdated: the import run (ImportResponse) as its jobs move.
	/// </summary>
	public class ImportHub : Hub
	{
		public const string UpdateMethod = "ImportUpdated";
	}
}
