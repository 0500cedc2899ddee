namespace dmsCloudService.Services.Enums
{
	public enum ErrorResponseType
	{
		BadRequest,
		Cloud,
		License,
		Database
	}
}
