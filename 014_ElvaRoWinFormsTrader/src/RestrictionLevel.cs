namespace ElvaRo.WinForms.Trader
{
	/// <summary>
	/// The restriction GetLicenseLevel reads from the restriction tags of the licence check:
	/// DemoMenues disables the non-basic menu items under Restrict and all of them under
	/// RevokeFreeze, and the constructor builds nothing on the chart under RevokeFreeze.
	/// </summary>
	internal enum RestrictionLevel
	{
		NoLimitation,
		Restrict,
		RevokeFreeze
	}
}
