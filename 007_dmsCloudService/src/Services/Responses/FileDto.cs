using System.IO;

namespace dmsCloudService.Services.Responses
{
	public class FileDto
	{
		public Stream ContentStream { get; set; }
		public string ContentType { get; set; }
	}
}
