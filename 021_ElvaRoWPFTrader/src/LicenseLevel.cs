namespace ElvaRo.WPF.Trader
{
	internal enum LicenseLevel
	{
		/// <summary>
		/// Zero is the default, so an unset level reads as none.
		/// </summary>
		none = 0,
		basic,
		pro,
		/// <summary>
		/// Alias of none, the name that the chart's data paths compare against.
		/// </summary>
		None = none
	}
}
