namespace ElvaRo.WinForms.Trader
{
	/// <summary>
	/// What the licence allows, as GetFeatureLevel reads it from the licence's feature lists and
	/// the indicator, drawing-tool and heatmap collections check it: None rejects every item,
	/// Trial takes the basic ones up to the limiter, Full takes all.
	/// </summary>
	internal enum LicenseLevel
	{
		/// <summary>
		/// Zero is the default, so a level that was never read is None.
		/// </summary>
		None,
		Trial,
		Full
	}
}
