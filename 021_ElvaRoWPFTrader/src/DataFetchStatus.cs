/*
 * Fetch outcomes where OK is the zero value and the other four values name distinct non-OK
 * results.
 */
namespace ElvaRo.WPF.Trader
{
	public enum DataFetchStatus
	{
		OK,
		ConnectionError,
		TooShortData,
		DataContainsErrorMessage,
		WebException
	}
}
