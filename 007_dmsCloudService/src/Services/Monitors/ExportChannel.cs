using System;
using System.Threading;
using dmsCloudService.Services.Responses;
using Newtonsoft.Json;

namespace dmsCloudService.Services.Monitors
{
	/// <summary>
	/// One channel of the export run: what has been sent and whether it is paused or done.
	/// </summary>
	public class ExportChannel
	{
		public string JobIdentifier { get; set; }
		public string UnitConnection { get; set; }
		public ExportChannelResponse Channel { get; set; }
		public bool IsPaused { get; set; }
		public bool IsCompleted { get; set; }

		[JsonIgnore]
		public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

		/// <summary>
		/// The share of the channel's time span that the cloud has taken, 0 to 100.
		/// </summary>
		public double Progress
		{
			get
			{
				if (IsCompleted || Channel.LastValueTime == null)
				{
					return IsCompleted || Channel.ExportedUntil != null ? 100 : 0;
				}
				if (Channel.ExportedUntil == null)
				{
					return 0;
				}
				var span = (Channel.LastValueTime.Value - Channel.FirstValueTime.Value).TotalMilliseconds;
				if (span <= 0)
				{
					return Channel.ExportedUntil >= Channel.LastValueTime ? 100 : 0;
				}
				var done = (Channel.ExportedUntil.Value - Channel.FirstValueTime.Value).TotalMilliseconds;
				return Math.Round(Math.Clamp(done / span * 100, 0, 100), 2);
			}
		}
	}
}
