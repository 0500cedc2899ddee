namespace dmsCloudService.Services.Enums
{
	/// <summary>
	/// The state of one job's import run.
	/// </summary>
	public enum ImportState
	{
		Waiting,
		Importing,
		Completed,
		Cancelled,
		Failed
	}
}
