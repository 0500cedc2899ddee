namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// On is 0 and Off is 1, so default(StockSeriesPacking) is On, unlike enums whose zero member
	/// means "off".
	/// </summary>
	public enum StockSeriesPacking : int
	{
		On,
		Off
	}
}
