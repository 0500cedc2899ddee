namespace dmsCloudService.Common.Enums
{
	/// <summary>
	/// The kind of work a job recorded; stored as a number in the jobs table and sent as a name by
	/// the API.
	/// </summary>
	public enum JobType
	{
		Cementing,
		Fracturing,
		Stimulation,
		Other
	}
}
