/*
 * Six bar fields, Open through OpenInterest, numbered zero to five.
 */
namespace ElvaRo.WPF.Trader
{
	public enum OhlcField
	{
		Open,
		High,
		Low,
		Close,
		Volume,
		OpenInterest
	}
}
