// The WinForms licensing notice (the chart names it gtbah).
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Nags
{
	internal class LicensingNag : Nag
	{
		public LicensingNag()
			: base()
		{
			_label.m_textStyle.m_color = ColorRD.Red;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
