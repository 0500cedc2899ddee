using System;

namespace dmsCloudService.DbLayer.Entities
{
	/// <summary>
	/// A row of the channels table, with the time span of its values and its export mark.
	/// </summary>
	public class Channel
	{
		public int Id { get; set; }
		public string JobIdentifier { get; set; }
		public string UnitConnection { get; set; }
		public string Name { get; set; }
		public string MeasureUnit { get; set; }
		public DateTime? ExportedUntil { get; set; }
		public DateTime? FirstValueTime { get; set; }
		public DateTime? LastValueTime { get; set; }
	}
}
