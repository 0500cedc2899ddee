// Stand-in for the cloud API and the auth API that the dms cloud service calls: starts the
// stand-in server; the URL comes from --urls (README: http://127.0.0.1:7010).
namespace DmsCloudApi
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			DmsCloudApiApp.Create(args).Run();
		}
	}
}
