namespace dmsCloudService.Services.Enums
{
	/// <summary>
	/// A local job's export state: taken from the running export first, else from its channels'
	/// statuses in the database.
	/// </summary>
	public enum JobStatus
	{
		NoChannels,
		NotExported,
		PartiallyExported,
		Exported,
		Exporting,
		Paused
	}
}
