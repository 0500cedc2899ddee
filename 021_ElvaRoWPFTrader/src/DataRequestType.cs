/*
 * Request format is either Json, which is the default zero value, or Csv.
 */
namespace ElvaRo.WPF.Trader
{
	public enum DataRequestType
	{
		Json,
		Csv
	}
}
