using System.Collections.Concurrent;

namespace dmsCloudService.Services.Responses
{
	public class ImportResponse
	{
		public ConcurrentDictionary<string, ImportJobProgressResponse> Jobs { get; set; } = new ConcurrentDictionary<string, ImportJobProgressResponse>();
	}
}
