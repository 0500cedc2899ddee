namespace dmsCloudService.DbLayer.Entities
{
	/// <summary>
	/// A row of the units table: an acquisition unit, known by its connection.
	/// </summary>
	public class Unit
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Connection { get; set; }
		public bool IsBase { get; set; }
	}
}
