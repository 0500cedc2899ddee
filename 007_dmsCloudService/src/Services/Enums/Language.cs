namespace dmsCloudService.Services.Enums
{
	public enum Language
	{
		English,
		Italian
	}
}
