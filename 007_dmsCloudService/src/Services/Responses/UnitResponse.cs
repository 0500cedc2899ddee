namespace dmsCloudService.Services.Responses
{
	public class UnitResponse
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string Connection { get; set; }
		public bool IsBase { get; set; }
	}
}
