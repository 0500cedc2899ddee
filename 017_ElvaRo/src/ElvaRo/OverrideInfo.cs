/*
 * Pairs a LightningChart with a PersistableElementInfo, and optionally an override string, so the
 * three travel together as one object.
 */
namespace ElvaRo
{
	internal class OverrideInfo
	{
		internal PersistableElementInfo elemInfo;

		internal ElvaRo.WPF.ChartingMVVM.LightningChart lightningChart;

		/// <summary>
		/// Stays null when the two-argument constructor is used.
		/// </summary>
		internal string overrideString;

		public OverrideInfo(ElvaRo.WPF.ChartingMVVM.LightningChart lightningChart, PersistableElementInfo elemInfo)
		{
			this.elemInfo = elemInfo;
			this.lightningChart = lightningChart;
		}

		public OverrideInfo(ElvaRo.WPF.ChartingMVVM.LightningChart lightningChart, PersistableElementInfo elemInfo, string overrideString)
		{
			this.elemInfo = elemInfo;
			this.lightningChart = lightningChart;
			this.overrideString = overrideString;
		}
	}
}
