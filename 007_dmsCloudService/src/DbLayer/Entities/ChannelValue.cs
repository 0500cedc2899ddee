using System;

namespace dmsCloudService.DbLayer.Entities
{
	/// <summary>
	/// A row of the channel_values table.
	/// </summary>
	public class ChannelValue
	{
		public DateTime Time { get; set; }
		public double Value { get; set; }
	}
}
