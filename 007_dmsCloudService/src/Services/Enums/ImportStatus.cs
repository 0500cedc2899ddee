namespace dmsCloudService.Services.Enums
{
	/// <summary>
	/// A cloud job's state as seen from this service: in the local database, being imported, or
	/// neither.
	/// </summary>
	public enum ImportStatus
	{
		NotImported,
		Importing,
		Imported
	}
}
