// Joined from 016_ElvaRo/src/WPF/BindableCharting/Nags/LicensingNag.cs: the chart's nag fields (LightningChart.Fields.cs) take this class; namespace and names made to fit this flavour.
namespace ElvaRo.WPF.ChartingMVVM.Nags
{
	using ElvaRo.Common.InternalExtensions;
	using ElvaRo.RenderingDefinitions;

	using WPF.ChartingMVVM;

	/// <summary>
	/// Nag whose only change from the base label is red text.
	/// </summary>
	internal class LicensingNag : Nag
	{
		#region construction

		public LicensingNag()
			: base()
		{
			_label.m_textStyle.m_color = ColorRD.Red;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#endregion
	}
}
