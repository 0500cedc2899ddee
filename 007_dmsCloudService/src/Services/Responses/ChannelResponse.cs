using System;
using dmsCloudService.Services.Enums;

namespace dmsCloudService.Services.Responses
{
	public class ChannelResponse
	{
		public int Id { get; set; }
		public string JobIdentifier { get; set; }
		public string UnitConnection { get; set; }
		public string Name { get; set; }
		public string MeasureUnit { get; set; }
		public DateTime? ExportedUntil { get; set; }
		public DateTime? LastValueTime { get; set; }
		public ChannelStatus Status { get; set; }
	}
}
