namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Color themes.
	/// </summary>
	public enum ColorTheme
	{
		/// <summary>
		/// Dark theme.
		/// </summary>
		Dark,
		/// <summary>
		/// Light gray theme.
		/// </summary>
		LightGray,
		/// <summary>
		/// Sky blue theme.
		/// </summary>
		SkyBlue,
		/// <summary>
		/// Turquoise hexagon theme.
		/// </summary>
		TurquoiseHexagon,
		/// <summary>
		/// Magma theme.
		/// </summary>
		Magma,
		/// <summary>
		/// Auroras theme.
		/// </summary>
		Auroras,
		/// <summary>
		/// Brushed metal theme.
		/// </summary>
		BrushedMetal,
		/// <summary>
		/// Red carbon theme.
		/// </summary>
		RedCarbon,
		/// <summary>
		/// Paper theme.
		/// </summary>
		Paper,
		/// <summary>
		/// World cyber space theme.
		/// </summary>
		WorldCyberSpace,
		/// <summary>
		/// Custom dynamic theme.
		/// </summary>
		CustomDynamicTheme,
		CyberSpace = WorldCyberSpace
	}
}
