using System.Threading;
using dmsCloudService.Services.Enums;
using Newtonsoft.Json;

namespace dmsCloudService.Services.Responses
{
	/// <summary>
	/// One job of the import run; its token is cancelled by the cancel endpoint.
	/// </summary>
	public class ImportJobProgressResponse
	{
		public string Identifier { get; set; }
		public ImportState State { get; set; }
		public double Progress { get; set; }
		public string Error { get; set; }

		[JsonIgnore]
		public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();
	}
}
