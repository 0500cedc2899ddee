/*
 * Parse outcomes are OK as zero, or TooShortData or DataContainsErrorMessage, which
 * DataFetchStatus also names.
 */
namespace ElvaRo.WPF.Trader
{
	public enum DataParseStatus
	{
		OK,
		TooShortData,
		DataContainsErrorMessage
	}
}
