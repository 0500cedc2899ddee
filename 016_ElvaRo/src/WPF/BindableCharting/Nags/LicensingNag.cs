/*
 * A nag whose only change to the base label is setting its text color to red.
 */
namespace ElvaRo.WPF.BindableCharting.Nags
{
	using ElvaRo.Common.InternalExtensions;
	using ElvaRo.RenderingDefinitions;

	using WPF.BindableCharting;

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
