using System;

namespace dmsCloudService.Services.Responses
{
	/// <summary>
	/// A channel as an export run needs it: its row id and the span still to send.
	/// </summary>
	public class ExportChannelResponse
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string MeasureUnit { get; set; }
		public DateTime? ExportedUntil { get; set; }
		public DateTime? FirstValueTime { get; set; }
		public DateTime? LastValueTime { get; set; }
	}
}
