using Microsoft.AspNetCore.SignalR;

namespace dmsCloudService.Services.Hubs
{
	/// <summary>
	/// Clients only listen here; the services send ExportUpdated: the export run (ExportResponse) when it starts, moves, pauses or ends.
	/// </summary>
	public class ExportHub : Hub
	{
		public const string UpdateMethod = "ExportUpdated";
	}
}
