namespace dmsCloudService.Services.Enums
{
	/// <summary>
	/// How much of a channel's data has reached the cloud, from its exported_until mark.
	/// </summary>
	public enum ChannelStatus
	{
		NoData,
		NotExported,
		PartiallyExported,
		Exported
	}
}
