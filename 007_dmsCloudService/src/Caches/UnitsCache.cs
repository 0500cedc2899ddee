using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using dmsCloudService.DbLayer;
using dmsCloudService.Services.Responses;

namespace dmsCloudService.Caches
{
	/// <summary>
	/// The units from the database, as last read by RefreshUnitSettings.
	/// </summary>
	public class UnitsCache
	{
		private readonly DmsDatabase database;
		private readonly IMapper mapper;
		private List<UnitResponse> units = new List<UnitResponse>();

		public UnitsCache(DmsDatabase database, IMapper mapper)
		{
			this.database = database;
			this.mapper = mapper;
		}

		public async Task RefreshUnitSettings()
		{
			units = mapper.Map<List<UnitResponse>>(await database.GetUnits());
		}

		public IReadOnlyList<UnitResponse> GetUnits() => units;
	}
}
