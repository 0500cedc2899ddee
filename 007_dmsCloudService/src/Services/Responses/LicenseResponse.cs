using System;

namespace dmsCloudService.Services.Responses
{
	public class LicenseResponse
	{
		public Guid LicenseId { get; set; }
		public string Email { get; set; }
		public DateTime ExpirationDate { get; set; }
	}
}
