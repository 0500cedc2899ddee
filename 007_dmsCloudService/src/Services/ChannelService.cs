using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.DbLayer;
using dmsCloudService.DbLayer.Entities;
using dmsCloudService.Services.Interfaces;
using dmsCloudService.Services.Monitors;
using dmsCloudService.Services.Responses;
using dmsCloudService.Services.Settings;

namespace dmsCloudService.Services
{
	public class ChannelService : IChannelService
	{
		private readonly DmsDatabase database;
		private readonly ExportMonitor exportMonitor;
		private readonly IMapper mapper;

		public ChannelService(DmsDatabase database, ExportMonitor exportMonitor, IMapper mapper)
		{
			this.database = database;
			this.exportMonitor = exportMonitor;
			this.mapper = mapper;
		}

		/// <summary>
		/// The jobs' channels that the settings select and that hold values not yet sent.
		/// </summary>
		public async Task<List<ExportChannel>> GetExportChannelsByJobIdentifiers(IEnumerable<string> jobIdentifiers)
		{
			var settings = exportMonitor.ExportSettings;
			var channels = await database.GetChannels(jobIdentifiers.ToList());
			return channels.Where(y => IsExportable(settings, y)).Select(y => new ExportChannel
			{
				JobIdentifier = y.JobIdentifier,
				UnitConnection = y.UnitConnection,
				Channel = mapper.Map<ExportChannelResponse>(y)
			}).ToList();
		}

		public static bool IsExportable(ExportSettings settings, Channel channel)
		{
			var unit = settings.Units.FirstOrDefault(y => y.Connection == channel.UnitConnection);
			var isSelected = unit != null && (unit.IsAllChannelsSelected || unit.Channels.Contains(channel.Name));
			return isSelected && channel.LastValueTime != null
			                  && (channel.ExportedUntil == null || channel.ExportedUntil < channel.LastValueTime);
		}
	}
}
